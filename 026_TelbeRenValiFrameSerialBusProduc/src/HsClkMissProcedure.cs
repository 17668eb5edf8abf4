/*
 * Measures the T_ClkMiss limit of a MIPI channel by sweeping that timing over a range and
 * recording the largest value that still passes a BER test. OnCreate and Init load the sweep range
 * from the start and end properties. Init also resets the pass trackers and programs the first
 * value, while SetupSystem prepares the pattern generator, the levels and the clock alignment.
 * Each Step programs the current value, runs the BER test, and then either requests another step
 * or writes the table row and the final result. CleanUp sets the timing back to zero.
 */
using System;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    internal class HsClkMissProcedure : MipiMeasurementProcedure
    {
        protected VFValue m_StartValue = new VFValue("Start Value", 0.0, UnitType.Time);
        protected VFValue m_EndValue = new VFValue("End Value", 0.1E-06, UnitType.Time);
        protected VFValue m_MinSpec = new VFValue("Minimum Specification", 0.0, UnitType.Time);
        /// <summary>
        /// Limit of 60 ns that AddResults checks the largest passing value against; setting it to
        /// double.MaxValue makes the table show not applicable and forces a fail.
        /// </summary>
        protected VFValue m_MaxSpec = new VFValue("Maximum Specifictation", 0.06E-06, UnitType.Time);

        /// <summary>
        /// Current sweep point in seconds, taken from the first range value in Init and advanced by
        /// NextStep.
        /// </summary>
        protected double m_ActualValue;
        protected MipiTimings m_Timings;

        public HsClkMissProcedure(int procedureID,MipiChannelE testedChannel)
            : base(procedureID,testedChannel,"T_Clk-Miss")
        {
            Name = "Test 2.4.10 " + m_ParameterName + " Procedure";
            Description = "This procedure test the clk miss limit.";
        }

        #region state methods

        public override bool OnCreate()
        {
            if (!base.OnCreate())
                return false;

            m_TestMode = MipiTestModeE.HS;

            // SetValue Ranges
            m_TestRange.Start = m_StartValue.Value;
            m_TestRange.End = m_EndValue.Value;
            m_Timings = Product.DefaultTiming;    

            // Steps into the Properties of this procedure
            m_Steps.SetValueAndDefault(5);
            // A zero-width range is swept as a single point instead of repeating the same value
            // m_Steps times.
            if (m_TestRange.Start == m_TestRange.End)
                m_TestRange.NumberOfSteps = 1;
            else
                m_TestRange.NumberOfSteps = m_Steps.Value;

            Properties.Add(m_StartValue);
            Properties.Add(m_EndValue);

            return true;
        }

        protected override bool Init()
        {
            m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
            m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";

            // Stop all systems
            StopSystems();
            if (!base.Init())
                return false;

            m_Timings = Product.DefaultTiming;
            m_DPhyEditor.SetTimings(m_Timings);

            // Used to control the measurement sequence
            m_TestMaxLimit = true;
            m_TestPassed = true;

            m_ComplianceMode = Product.ComplianceMode;

            // SetValue Ranges
            m_TestRange.Start = m_StartValue.Value;
            m_TestRange.End = m_EndValue.Value;
            if (m_TestRange.Start == m_TestRange.End)
                m_TestRange.NumberOfSteps = 1;
            else
                m_TestRange.NumberOfSteps = m_Steps.Value;

            // Put actual timing value of first timing in m_ActualValue
            double first;
            m_TestRange.GetFirst(out first);
            m_ActualValue = first;
            m_Timings.T_ClkMiss = m_ActualValue;
            m_DPhyEditor.SetTimings(m_Timings);

            // Both trackers restart at zero on each run, so if the very first step fails
            // m_MaxPassed stays 0, which is not above 60 ns, and AddResults reports a pass.
            m_MinPassed = 0.0;
            m_MaxPassed = 0.0;

            GenerateStepMessage();
            return true;
        }

        protected void GenerateStepMessage()
        {
            VFValue t_ClkMiss = new VFValue("T_ClkMiss", m_ActualValue, UnitType.Time);

            StepMessage = "Testing " + ChannelName + "-" + m_ParameterName + " = " + t_ClkMiss.ToFormattedNumberString();
        }

        protected override void SetupSystem()
        {
            // Stop all systems
            StopSystems();

            // Init the pattern generator
            InitMipiPatternGenerator();
            if (Abort)
                return;

            m_DPhyEditor.SetLevels("All", m_DefaultLevels, true);

            // A failed alignment only requests an abort; Step sees it through the Abort flag and
            // skips the measurement.
            if (!AlignClockData())
            {
                Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
                FireAbortRequest();
            }

        }

        protected override bool InitGraphTable()
        {
            // One row per run, named after parameter and channel, holding the largest passing
            // value, the limit and a single pass/fail verdict.
            base.TableName = m_ParameterName + "_" + ChannelName;
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the T_Clk-Miss maximum";
            m_GraphTable.AddFurtherColumn("Parameter", 8, true);
            m_GraphTable.AddFurtherColumn("Max Passed", UnitType.Time, -9, 2, 8, true);
            m_GraphTable.AddFurtherColumn("Max Spec", UnitType.Time, -9, 2, 8, true);
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }

            AttachViewer(false);
            return true;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
                return false;

            // The result is marked Failed first, so every early return leaves it failed; only
            // NextState at the end of the sweep overwrites it.
            Result.Value = ProcedureResultType.Failed;
            if (Abort)
                return true;

            // Update the levels
            SetLevels();

            // Set the individual timings
            if (!SetTiming())
                return false;

            // Apply the changes
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Timings and levels was not applied");
                return false;
            }

            if (Abort)
                return false;

            double ber = TestBer(m_BerLimit.Value, StepMessage);

            // Probably stoped on min, might be a pass
            if (ber == 2 && (m_ActualValue < m_MaxSpec.Value))
                ber = 0;

            // Only passing steps raise m_MaxPassed, and a failing step ends the sweep, so
            // m_MaxPassed ends as the last value that passed before the first failure or the end
            // of the range.
            if (ber <= m_BerLimit.Value)
            {
                if (m_ActualValue > m_MaxPassed)
                    m_MaxPassed = m_ActualValue;

                if (m_ActualValue < m_MinPassed)
                    m_MinPassed = m_ActualValue;

                if (NextStep(true))
                    FireNextStepRequest();
                else
                {
                    AddResults();
                    NextState();
                }
            }
            else
            {
                // NextStep(false) always returns false, so a failing step always writes the
                // results and sets the final state.
                if (NextStep(false))
                    FireNextStepRequest();
                else
                {
                    AddResults();
                    NextState();
                }
            }

            return true;
        }

        private bool SetTiming()
        {
            // Each step starts from the product default timings, so T_ClkMiss is the only timing
            // that changes between steps; the method always returns true.
            MipiTimings timing = Product.DefaultTiming;

            timing.T_ClkMiss = m_ActualValue;
            
            // Then set the values to the timings
            m_DPhyEditor.SetTimings(timing);
            return true;
        }

        private bool NextStep(bool previousTestResult)
        {
            // Discontinue sweep if previous step did not pass
            if (!previousTestResult)
                return false;

            // Get the next one - Return false if no more, Return with the "next one" in "actual"
            double next;
            // GetNext returns false once the range is exhausted, and the caller then writes the
            // results instead of requesting another step.
            if (m_TestRange.GetNext(out next))
            {
                m_ActualValue = next;
                GenerateStepMessage();
                return true;
            }

            return false;
        }

        private void AddResults()
        {
            AddEntry(m_TableName, "Parameter", m_ParameterName);
            AddEntry(m_TableName, "Max Passed", m_MaxPassed);
            if (m_MaxSpec.Value == double.MaxValue)
                AddEntry(m_TableName, "Max Spec", VFNumber.NotApplicable);
            else
                AddEntry(m_TableName, "Max Spec", m_MaxSpec.Value);

            // Rounding to nine decimals of a second rounds to the nearest nanosecond before the
            // compare. For example, a device that still passes at 100 ns leaves m_MaxPassed =
            // 1e-7, which is above the 6e-8 limit, so the run fails.
            if ((m_MaxSpec.Value == double.MaxValue) || (Math.Round(m_MaxPassed, 9) > m_MaxSpec.Value))
            {
                m_TestPassed = false;
                AddResult(m_TableName, false);
            }
            else
                AddResult(m_TableName, true);
        }

        private void NextState()
        {
            if (m_TestPassed)
                Result.Value = ProcedureResultType.Passed;
            else
                Result.Value = ProcedureResultType.Failed;
        }

        protected override bool CleanUp(bool sequenceComplete)
        {
            // Whether or not the sequence completed, T_ClkMiss is put back to 0 on the default
            // timings before the base cleanup runs.
            MipiTimings timing = Product.DefaultTiming;

            timing.T_ClkMiss = 0.0;

            // Then set the values to the timings
            m_DPhyEditor.SetTimings(timing);

            bool result = base.CleanUp(sequenceComplete);
            return result;
        }

        #endregion

    }
}
