/*
 * Checks MIPI D-PHY LP-to-HS timing on a data lane (HS-Prepare plus HS-Zero) or on the clock lane
 * (Clk-Prepare plus Clk-Zero) by walking a fixed table of prepare and prepare+zero pairs. OnCreate
 * fills the table, derives the starting timing set and spec limits, and registers the editable
 * properties. Init resets the row counter, loads row 0 into m_HsPrepare and m_HsPrepareZero, and
 * pushes the timing to the pattern editor. Each Step applies the current row, runs a BER test,
 * records one result row and advances through NextStep and GetNextValues. After the last row,
 * NextState turns the shared m_TestPassed flag into the procedure result.
 */
using System;
using System.Collections;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    class HsLpPrepareZeroComplianceProcedure : MipiMeasurementProcedure
    {
        #region Variables
        /// <summary>
        /// Working timing set that Init and SetTiming edit and hand to m_DPhyEditor. It is first
        /// filled in InitAndSetTimingToMinimum.
        /// </summary>
        protected MipiTimings m_Timings;
        /// <summary>
        /// Index of the table row under test. Init resets it to 0 and NextStep advances it.
        /// </summary>
        protected int m_ArrayCounter;
        /// <summary>
        /// Prepare time of the current row, with m_LpHsCorrection added by GetNextValues.
        /// </summary>
        protected VFValue m_HsPrepare = new VFValue("T_Clk/HS-Prepare", 60.0e-9, UnitType.Time);
        /// <summary>
        /// Prepare+zero total of the current row. The zero part is always derived as this value
        /// minus m_HsPrepare.
        /// </summary>
        protected VFValue m_HsPrepareZero = new VFValue("T_Clk/HS-Prepare + Clk/HS-Zero", 145.0e-9, UnitType.Time);
        /// <summary>
        /// Each row holds {prepare, prepare+zero} in seconds, and each row is one step of the run.
        /// </summary>
        protected VFNumberArray2D m_PrepareZeroTimes = new VFNumberArray2D("T_Prepare; T_Prepare-Zero");
        protected VFValue m_HsTrail = new VFValue("T_Clk/HS-Trail", 60.0e-9, UnitType.Time);
        protected VFValue m_ClkPre = new VFValue("T_Clk-Pre", 10.0e-9, UnitType.Time);
        protected VFValue m_ClkPost = new VFValue("T_Clk-Post", 60.0e-9, UnitType.Time);
        /// <summary>
        /// Minimum limit filled by SetSpecLimit from the channel's prepare+zero specification.
        /// </summary>
        protected VFValue m_MinSpec = new VFValue("Minimum Specification", 0.0, UnitType.Time);
        protected VFValue m_MaxSpec = new VFValue("Maximum Specifictation", 0.3e-6, UnitType.Time);
        #endregion

        #region Constructors
        public HsLpPrepareZeroComplianceProcedure(int procedureID, MipiChannelE testedChannel, String type)
            : base(procedureID, testedChannel, type)
        {
            // Clock and data lanes get different test numbers. Only the data-lane name carries the
            // channel.
            if (testedChannel == MipiChannelE.Clock)
            {
                Name = "Test 2.4.7 T_Clk-Prepare+Zero Compliance Procedure";
            }
            else
            {
                Name = "Test 2.4.2 T_HS-Prepare+Zero Compliance Procedure-" + ChannelName;
            }
            Description = "This procedure test timing parameters for the LP-HS-LP transitions.";
        }
        #endregion

        #region OnCreate
        public override bool OnCreate()
        {
            // Base creation must succeed first, because the table rows below read Product.
            if (!base.OnCreate()) return false;

            //The test is hardcoded acording to the specification v1.2
            ArrayList detailedTimes;
            double lpToHsUi;
            ArrayList fullTimes;
            // Clock-lane rows are absolute times that do not depend on the HS rate.
            if (m_TestedChannel.Value == MipiChannelE.Clock)
            {
                detailedTimes = new ArrayList(new double[] { 70.0e-9, 370.0e-9 });
                m_PrepareZeroTimes.AddRow(detailedTimes);
                detailedTimes = new ArrayList(new double[] { 38.0e-9, 370.0e-9 });
                m_PrepareZeroTimes.AddRow(detailedTimes);
                detailedTimes = new ArrayList(new double[] { 38.0e-9, 300.0e-9 });
                m_PrepareZeroTimes.AddRow(detailedTimes);
                detailedTimes = new ArrayList(new double[] { 95.0e-9, 370.0e-9 });
                m_PrepareZeroTimes.AddRow(detailedTimes);
                detailedTimes = new ArrayList(new double[] { 95.0e-9, 300.0e-9 });
                m_PrepareZeroTimes.AddRow(detailedTimes);
            }
            else
            {
                // One HS unit interval in seconds. At an HsFrequency of 1.0e9 this is 1 ns, so the
                // first data row becomes {64 ns, 170 ns}.
                lpToHsUi = (1.0 / Product.DefaultTiming.HsFrequency);
                fullTimes = new ArrayList(new double[] { 60.0e-9 + 4 * lpToHsUi, 160.0e-9 + 10 * lpToHsUi });
                m_PrepareZeroTimes.AddRow(fullTimes);
                fullTimes = new ArrayList(new double[] { 40.0e-9 + 4 * lpToHsUi, 160.0e-9 + 10 * lpToHsUi });
                m_PrepareZeroTimes.AddRow(fullTimes);
                fullTimes = new ArrayList(new double[] { 40.0e-9 + 4 * lpToHsUi, 145.0e-9 + 10 * lpToHsUi });
                m_PrepareZeroTimes.AddRow(fullTimes);
                fullTimes = new ArrayList(new double[] { 85.0e-9 + 6 * lpToHsUi, 160.0e-9 + 10 * lpToHsUi });
                m_PrepareZeroTimes.AddRow(fullTimes);
                fullTimes = new ArrayList(new double[] { 85.0e-9 + 6 * lpToHsUi, 145.0e-9 + 10 * lpToHsUi });
                m_PrepareZeroTimes.AddRow(fullTimes);
            }
            // Stores the filled table as both value and default, so a reset restores these rows.
            m_PrepareZeroTimes.SetValueAndDefault(m_PrepareZeroTimes.Value);

            //Set the state of the Protocol.
            m_TestMode = MipiTestModeE.HS;

            // Sets m_Timings, the spec limits and the shown defaults for trail, pre and post
            // before those properties are registered.
            InitAndSetTimingToMinimum();

            // The table is fixed by the code, so it is read-only. Only the step count stays
            // editable.
            m_PrepareZeroTimes.Visibility = VFVisibilityE.ReadOnly;
            m_Steps.Visibility = VFVisibilityE.Editable;
            Properties.Add(m_PrepareZeroTimes);
            Properties.Add(m_HsTrail);
            Properties.Add(m_ClkPre);
            Properties.Add(m_ClkPost);

            return true;
        }
        #endregion

        #region Init/Setup
        protected override Boolean Init()
        {
            // Restarts the walk at the first table row and clears any failure from an earlier run.
            m_ArrayCounter = 0;
            m_TestPassed = true;

            m_Timings.T_ClockPost = m_ClkPost.Value;
            m_Timings.T_ClockPre = m_ClkPre.Value;
            // Loads row 0 so the prepare and zero values below come from the table.
            GetNextValues();
            if (m_TestedChannel.Value == MipiChannelE.Clock)
            {
                m_Timings.T_ClockPrepare = m_HsPrepare.Value + m_LpHsCorrection;
                m_Timings.T_ClockTrail = m_HsTrail.Value;
                m_Timings.T_ClockZero = m_HsPrepareZero.Value - m_HsPrepare.Value;
            }
            else
            {
                m_Timings.T_HsPrepare = m_HsPrepare.Value + m_LpHsCorrection;
                m_Timings.T_HsTrail = m_HsTrail.Value;
                m_Timings.T_HsZero = m_HsPrepareZero.Value - m_HsPrepare.Value;
            }

            m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
            m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";

            // Make sure neither AWG not the station are running
            StopSystems();

            // Runs the base initialisation only after both systems are stopped.
            if (!base.Init()) return false;

            // Sends the timing again after base.Init, so the editor holds this procedure's values.
            m_DPhyEditor.SetTimings(m_Timings);
            m_TestMaxLimit = true;
            m_TestPassed = true;

            m_ComplianceMode = Product.ComplianceMode;

            // A range whose start equals its end collapses to a single step.
            if (m_TestRange.Start == m_TestRange.End)
            {
                m_TestRange.NumberOfSteps = 1;
            }
            else
            {
                m_TestRange.NumberOfSteps = m_Steps.Value;
            }

            // Sentinels chosen so that the first recorded value replaces each of them.
            m_MinPassed = Double.MaxValue;
            m_MaxPassed = Double.MinValue;

            // m_ArrayCounter is still 0 here, so this reloads row 0 for the first Step.
            GetNextValues();
            return true;
        }

        /// <summary>
        /// In compliance mode, each time is built as the absolute minimum plus the relative minimum
        /// in UIs divided by the first HS frequency. For example, 40 ns plus 4 UI at 1.0e9 Hz gives
        /// 44 ns. Otherwise the product's default timing is used unchanged.
        /// </summary>
        private void InitAndSetTimingToMinimum()
        {
            MipiTimings defaultTiming = Product.DefaultTiming;
            VFSpecification hsPrepareSpec = Product.GetSpec("T_HS-Prepare");
            VFSpecification hsPrepareZeroSpec = Product.GetSpec("T_HS-Prepare+Zero");
            VFSpecification hsSkipSpec = Product.GetSpec("T_HS-Skip");
            VFSpecification hsTrailSpec = Product.GetSpec("T_HS-Trail");
            VFSpecification clkPreSpec = Product.GetSpec("T_Clk-Pre");
            VFSpecification clkPrepareSpec = Product.GetSpec("T_Clk-Prepare");
            VFSpecification clkPrepareZeroSpec = Product.GetSpec("T_Clk-Prepare+Zero");
            VFSpecification clkTrailSpec = Product.GetSpec("T_Clk-Trail");
            VFSpecification clkPostSpec = Product.GetSpec("T_Clk-Post");
            VFSpecification eotSpec = Product.GetSpec("T_EOT");
            //if compliance mode, set timing to compliance minimum, else set to default.
            if (Product.ComplianceMode)
            {
                defaultTiming.HsFrequency = Product.HsFrequencies.Value[0];
                defaultTiming.LpFrequency = Product.LpFrequency.Value;
                defaultTiming.T_ClockPost = clkPostSpec.MinAbsolute.Value + clkPostSpec.MinRelative.Value / (defaultTiming.HsFrequency);
                defaultTiming.T_ClockPre = clkPreSpec.MinRelative.Value / defaultTiming.HsFrequency;
                defaultTiming.T_ClockPrepare = clkPrepareSpec.MinAbsolute.Value;
                defaultTiming.T_ClockTrail = clkTrailSpec.MinAbsolute.Value;
                defaultTiming.T_ClockZero = clkPrepareZeroSpec.MinAbsolute.Value - defaultTiming.T_ClockPrepare;

                defaultTiming.T_HsPrepare = hsPrepareSpec.MinAbsolute.Value + hsPrepareSpec.MinRelative.Value / (defaultTiming.HsFrequency);
                defaultTiming.T_HsTrail = hsTrailSpec.MinAbsolute.Value + hsTrailSpec.MinRelative.Value / (defaultTiming.HsFrequency);
                defaultTiming.T_HsZero = clkPrepareZeroSpec.MinAbsolute.Value + clkPrepareZeroSpec.MinRelative.Value / defaultTiming.HsFrequency - defaultTiming.T_HsPrepare;
            }
            else
            {
                defaultTiming = Product.DefaultTiming;
            }

            //Update the timing.
            m_Timings = defaultTiming;
            // Chooses the trail default and the limit spec for the lane under test. Pre and post
            // are set for both lanes.
            if (m_TestedChannel.Value == MipiChannelE.Clock)
            {
                m_HsTrail.SetValueAndDefault(defaultTiming.T_ClockTrail);
                SetSpecLimit(clkPrepareZeroSpec);
            }
            else
            {
                m_HsTrail.SetValueAndDefault(defaultTiming.T_HsTrail);
                SetSpecLimit(hsPrepareZeroSpec);
            }
            m_ClkPre.SetValueAndDefault(defaultTiming.T_ClockPre);
            m_ClkPost.SetValueAndDefault(defaultTiming.T_ClockPost);
        }

        /// <summary>
        /// Converts a spec into seconds at the current HS frequency, using absolute plus relative
        /// divided by frequency. An infinite absolute maximum becomes Double.MaxValue, so no
        /// relative term is added to it.
        /// </summary>
        private void SetSpecLimit(VFSpecification spec)
        {
            m_MinSpec.Value = spec.MinAbsolute.Value + spec.MinRelative.Value / m_Timings.HsFrequency;
            if (Double.IsPositiveInfinity(spec.MaxAbsolute.Value))
            {
                m_MaxSpec.Value = Double.MaxValue;
            }
            else
            {
                m_MaxSpec.Value = spec.MaxAbsolute.Value + spec.MaxRelative.Value / m_Timings.HsFrequency;
            }
        }

        /// <summary>
        /// Stops the systems, prepares the pattern generator, sets the levels and aligns clock and
        /// data. A failed alignment logs a critical message and requests an abort instead of
        /// returning a failure.
        /// </summary>
        protected override void SetupSystem()
        {
            StopSystems();

            InitMipiPatternGenerator();

            // Skips the level and alignment work if the generator setup led to an abort.
            if (Abort) return;
            m_DPhyEditor.SetLevels("All", m_DefaultLevels, true);
            if (!AlignClockData())
            {
                Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
                FireAbortRequest();
            }
        }

        protected override Boolean InitGraphTable()
        {
            // The table name joins the parameter name, "C_" and the channel name.
            TableName = m_ParameterName + "C_" + ChannelName;

            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the timing tolerance";
            // Three time columns are shown in ns: prepare, zero and their sum.
            if (m_TestedChannel.Value == MipiChannelE.Clock)
            {
                m_GraphTable.AddFurtherColumn("T_Clk-Prepare", UnitType.Time, -9, 2, 8, true);
                m_GraphTable.AddFurtherColumn("T_Clk-Zero", UnitType.Time, -9, 2, 8, true);
                m_GraphTable.AddFurtherColumn("T_Clk-Prepare+Zero", UnitType.Time, -9, 2, 16, true);
            }
            else
            {
                m_GraphTable.AddFurtherColumn("T_HS-Prepare", UnitType.Time, -9, 2, 8, true);
                m_GraphTable.AddFurtherColumn("T_HS-Zero", UnitType.Time, -9, 2, 8, true);
                m_GraphTable.AddFurtherColumn("T_HS-Prepare+Zero", UnitType.Time, -9, 2, 16, true);
            }
            // A single pass/fail column covers all Y columns of a row.
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }
            // The viewer is attached only after the table data has been initialised.
            AttachViewer(false);
            return true;
        }
        #endregion Init/Setup

        #region Step
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            //base.Step call always changes results but here it is a measuring procedure not a checking procedure. Therefore it is not
            //changed here but in NextState.
            Result.Value = ProcedureResultType.Incomplete;

            // An abort ends the step without measuring and without reporting a step failure.
            if (Abort) return true;

            // A failed timing apply returns false and stops this step.
            if (!SetTiming()) return false;
            if (Abort) return true;

            // A return of 2.0 is mapped to 0.0, so it passes the limit check below.
            double ber = TestBer(m_BerLimit.Value, StepMessage);
            if (ber == 2.0)
            {
                ber = 0.0;
            }

            // A row passes when BER is at or below the limit. One failing row marks the whole run
            // as failed.
            if (ber <= m_BerLimit.Value)
            {
                AddResults(true);
            }
            else
            {
                m_TestPassed = false;
                AddResults(false);
            }
            // Requests another step while rows remain. After the last row, the final result is set
            // instead.
            if (NextStep(true))
            {
                FireNextStepRequest();
            }
            else
            {
                NextState();
            }
            return true;


        }

        /// <summary>
        /// m_HsPrepare already includes the correction, so the zero time shrinks by the same amount
        /// and the sum stays at the table value. For example, with row {70, 370} ns and a
        /// correction of 5 ns, prepare is 75 ns and zero is 295 ns.
        /// </summary>
        private bool SetTiming()
        {
            if (m_TestedChannel.Value == MipiChannelE.Clock)
            {
                m_Timings.T_ClockZero = m_HsPrepareZero.Value - m_HsPrepare.Value;
                m_Timings.T_ClockPrepare = m_HsPrepare.Value;
            }
            else
            {
                m_Timings.T_HsZero = m_HsPrepareZero.Value - m_HsPrepare.Value;
                m_Timings.T_HsPrepare = m_HsPrepare.Value;
            }
            m_DPhyEditor.SetTimings(m_Timings);
            // The timing must actually reach the instrument before the BER test, or the step would
            // measure stale timing.
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Timing was not applied");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Advances to the next row and loads it. With five rows, calls at counter values 1 to 4
        /// return true and the fifth call returns false, so the run has five steps.
        /// </summary>
        private bool NextStep(bool previousTestResult)
        {
            m_ArrayCounter++;
            if (m_ArrayCounter < m_PrepareZeroTimes.NumberOfRows)
            {
                GetNextValues();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the current row and adds the correction to prepare only. The step message shows
        /// the uncorrected table values, with prepare rounded to whole nanoseconds.
        /// </summary>
        private void GetNextValues()
        {
            ArrayList values = m_PrepareZeroTimes.GetRow(m_ArrayCounter);
            m_HsPrepare.Value = (double)values[0];
            m_HsPrepareZero.Value = (double)values[1];
            // The zero time is taken before the correction, so it shows the table's zero value.
            VFValue hsZero = new VFValue("T-Clk_Zero", m_HsPrepareZero.Value - m_HsPrepare.Value, UnitType.Time);
            m_HsPrepare.Value += m_LpHsCorrection;
            if (m_TestedChannel.Value == MipiChannelE.Clock)
            {
                StepMessage = "Testing T_Clk-Prepare+Zero = " + m_HsPrepareZero.ToFormattedNumberString()
                + ", T_Clk-Zero=" + hsZero.ToFormattedNumberString()
                + ", T_Clk-Prepare=" + (Math.Round((m_HsPrepare.Value - m_LpHsCorrection) * 1.0e9) + " ns");
            }
            else
            {
                StepMessage = "Testing T_HS-Prepare+Zero = " + m_HsPrepareZero.ToFormattedNumberString()
                + ", T_HS-Zero=" + hsZero.ToFormattedNumberString()
                + ", T_HS-Prepare=" + (Math.Round((m_HsPrepare.Value - m_LpHsCorrection) * 1.0e9) + " ns");
            }
        }
        #endregion Step

        #region Results

        /// <summary>
        /// Removing the correction from prepare and adding it back to zero reports the table
        /// values. With the example above, this gives 70 ns, 300 ns and a sum of 370 ns.
        /// </summary>
        private void AddResults(Boolean passed)
        {
            if (m_TestedChannel.Value == MipiChannelE.Clock)
            {
                AddEntry(m_TableName, "T_Clk-Prepare", m_Timings.T_ClockPrepare - m_LpHsCorrection);
                AddEntry(m_TableName, "T_Clk-Zero", m_Timings.T_ClockZero + m_LpHsCorrection);
                AddEntry(m_TableName, "T_Clk-Prepare+Zero", m_Timings.T_ClockPrepare + m_Timings.T_ClockZero);
            }
            else
            {
                // Data-lane time columns are filled only for this parameter name. For any other
                // name, only the pass/fail entry is written.
                if (m_ParameterName == "T_HS-Prepare+Zero")
                {
                    AddEntry(m_TableName, "T_HS-Prepare", m_Timings.T_HsPrepare - m_LpHsCorrection);
                    AddEntry(m_TableName, "T_HS-Zero", m_Timings.T_HsZero + m_LpHsCorrection);
                    AddEntry(m_TableName, "T_HS-Prepare+Zero", m_Timings.T_HsPrepare + m_Timings.T_HsZero);
                }
            }
            // A pass/fail entry is written on every call, whichever branch ran.
            AddResult(m_TableName, passed);
        }
        #endregion Results

        #region Finals
        /// <summary>
        /// Sets the final result from m_TestPassed. Init sets the flag to true and any failing row
        /// clears it.
        /// </summary>
        private void NextState()
        {
            if (m_TestPassed == true)
            {
                Result.Value = ProcedureResultType.Passed;
            }
            else
            {
                Result.Value = ProcedureResultType.Failed;
            }
        }
        #endregion Finals
    }
}
