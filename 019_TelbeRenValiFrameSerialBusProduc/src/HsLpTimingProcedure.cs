/*
 * Sweeps one LP-HS-LP transition timing parameter of a C-PHY channel over a range and runs a bit
 * error rate test at each value, then records the passing range against the specification in a
 * results table. The constructor chooses the test name from the type string. OnCreate builds the
 * properties and the per-type sweep defaults. Init sends all timings to the pattern generator,
 * checks prerequisites and loads the first value. Each Step call applies the current value through
 * SetTiming, measures BER, updates the passed and failed extremes and advances with NextStep. When
 * no step is left, AddResults writes the row and NextState sets the procedure result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    /// <summary>
    /// The tested parameter is one of the four string constants below; any other type string throws
    /// in the constructor, in OnCreate and in SetTiming.
    /// </summary>
    internal class HsLpTimingProcedure : CPhyMeasurementProcedure
    {
        /// <summary>
        /// The five timing values below are written to the pattern generator in Init. For every
        /// type except ProgSeq, OnCreate removes the swept one from Properties, and it then keeps
        /// its default value.
        /// </summary>
        protected VFValue m_HsPrepare;

        protected VFValue m_HsPreBeging;

        /// <summary>
        /// Added to Properties for every type but made editable only for ProgSeq; in compliance
        /// mode Init requires its length to be exactly 14.
        /// </summary>
        protected VFString m_ProgSeq;

        protected VFValue m_HsPreEnd;

        protected VFValue m_HsSync;

        protected VFValue m_HsPost;

        /// <summary>
        /// Value under test in the current step, in time units for Prepare and in points for the
        /// others.
        /// </summary>
        protected double m_ActualValue;

        /// <summary>
        /// The start and end objects are replaced in OnCreate for the point-based types, so only
        /// the objects assigned there are added to Properties and read by Init.
        /// </summary>
        protected VFValue m_StartValue;

        protected VFValue m_EndValue;

        /// <summary>
        /// Min and max limits are seeded in OnCreate from the absolute spec and recomputed with the
        /// relative part in SetSpecLimit.
        /// </summary>
        protected VFValue m_MinSpec;

        protected VFValue m_MaxSpec;

        /// <summary>
        /// Timing object taken from the pattern generator in Init; SetTiming changes it and
        /// reapplies it on every step.
        /// </summary>
        protected CPhyTimings m_Timings;

        private const string PrepareString = "T_HS-Prepare";

        private const string PreBeginString = "T_HS-PreBegin";

        private const string ProgSeqString = "T_HS-ProgSeq";

        private const string PostString = "T_HS-Post";

        /// <summary>
        /// Set by any failing step and reset in Init; it alone decides the verdict for Prepare and
        /// ProgSeq.
        /// </summary>
        private bool m_stepFailed;

        /// <summary>
        /// The name is built from the type, e.g. type "T_HS-Post" on a channel gives "Test 2.4.5
        /// T_HS-Post - &lt;channel&gt; Procedure".
        /// </summary>
        public HsLpTimingProcedure(int procedureID, CPhyChannelE testedChannel, string type)
          : base(procedureID, testedChannel, type)
        {
            m_HsPrepare = new VFValue(PrepareString, 7e-08, 0.0, 5e-07, UnitType.Time);
            m_HsPreBeging = new VFValue(PreBeginString, 112, 0.0, 1000, UnitType.Points);
            m_ProgSeq = new VFString("HS-ProgSeq", "");
            m_HsPreEnd = new VFValue("T_HS-PreEnd", 7, 0.0, 1000, UnitType.Points);
            m_HsSync = new VFValue("T_HS-Sync", 7, 0.0, 1000, UnitType.Points);
            m_HsPost = new VFValue("T_HS-Post", 112, 0.0, 1000, UnitType.Points);
            m_StartValue = new VFValue("Start Value", 0.0, 0.0, 1.0, UnitType.Time);
            m_EndValue = new VFValue("End Value", 1e-07, 0.0, 1.0, UnitType.Time);
            m_MinSpec = new VFValue("Minimum Specification", 0.0, 0.0, 1.0, UnitType.Time);
            m_MaxSpec = new VFValue("Maximum Specifictation", 3e-07, 0.0, 1.0, UnitType.Time);

            switch (type)
            {
                case PrepareString:
                    {
                        Name = "Test 2.4.2 " + type + " - " + ChannelName + " Procedure";
                        break;
                    }
                case PreBeginString:
                    {
                        Name = "Test 2.4.3 " + type + " - " + ChannelName + " Procedure";
                        break;
                    }
                case ProgSeqString:
                    {
                        Name = "Test 2.4.4 " + type + " - " + ChannelName + " Procedure";
                        break;
                    }
                case PostString:
                    {
                        Name = "Test 2.4.5 " + type + " - " + ChannelName + " Procedure";
                        break;
                    }
                default:
                    {
                        throw new Exception("Invalid Test Type");
                    }
            }

            Description = "This procedure test timing parameters for the LP-HS-LP transitions.";
        }

        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }

            m_ComplianceMode = ((VFProduct)Product).ComplianceMode;
            m_TestMode = MipiTestModeE.HS;

            // These still hold the constructor defaults, 0 to 100 ns, because the per-type values
            // are set further down; Init reads the range again.
            m_TestRange.Start = m_StartValue.Value;

            m_TestRange.End = m_EndValue.Value;

            // Equal start and end collapse the sweep to one step; otherwise m_Steps sets the
            // count.
            if (m_TestRange.Start == m_TestRange.End)
            {
                m_TestRange.NumberOfSteps = 1;
            }
            else
            {
                m_TestRange.NumberOfSteps = m_Steps.Value;
            }

            // All five timings are listed first so that the switch can remove only the one being
            // swept.
            Properties.Add(m_HsPrepare);
            Properties.Add(m_HsPreBeging);
            Properties.Add(m_HsPreEnd);
            Properties.Add(m_HsSync);
            Properties.Add(m_HsPost);

            switch (m_ParameterName)
            {
                case PrepareString:
                    {
                        // Prepare keeps the time-based objects and sweeps from 38 ns to 95 ns.
                        m_StartValue.SetValueAndDefault(3.8e-08);
                        m_EndValue.SetValueAndDefault(9.5e-08);
                        Properties.Remove(m_HsPrepare);
                        break;
                    }
                case PreBeginString:
                    {
                        // New point-based objects replace the time-based ones. Because they are
                        // added to Properties only after this switch, these are the objects the
                        // user edits.
                        m_StartValue = new VFValue("Start Value", 7, 0.0, 1000, UnitType.Points);
                        m_EndValue = new VFValue("End Value", 448, 0.0, 1000, UnitType.Points);
                        Properties.Remove(m_HsPreBeging);
                        break;
                    }
                case ProgSeqString:
                    {
                        // ProgSeq starts and ends at 14, so it runs one step unless the user edits
                        // the range or the step count; no timing property is removed.
                        m_StartValue = new VFValue("Start Value", 14, 0.0, 1000, UnitType.Points);
                        m_EndValue = new VFValue("End Value", 14, 0.0, 1000, UnitType.Points);
                        m_StartValue.Visibility = VFVisibilityE.Editable;
                        m_EndValue.Visibility = VFVisibilityE.Editable;
                        m_ProgSeq.SetValueAndDefault(Product.HsSequenceProgSeqFile.Value);
                        m_ProgSeq.Visibility = VFVisibilityE.Editable;
                        m_Steps.Visibility = VFVisibilityE.Editable;
                        break;
                    }
                case PostString:
                    {
                        m_StartValue = new VFValue("Start Value", 7, 0.0, 1000, UnitType.Points);
                        m_EndValue = new VFValue("End Value", 224, 0.0, 1000, UnitType.Points);
                        Properties.Remove(m_HsPost);
                        break;
                    }
                default:
                    {
                        throw new Exception("Invalid Test Type");
                    }
            }

            // The spec is looked up by parameter name; only its absolute limits are used here.
            m_Spec = ((VFProduct)Product).GetSpec(m_ParameterName);

            m_MinSpec.SetValueAndDefault(m_Spec.MinAbsolute.Value);
            m_MaxSpec.SetValueAndDefault(m_Spec.MaxAbsolute.Value);

            // Added after the switch so the per-type start and end objects are the ones shown.
            Properties.Add(m_ProgSeq);
            Properties.Add(m_StartValue);
            Properties.Add(m_EndValue);

            return true;
        }

        protected override bool Init()
        {
            // Every timing is written, including the swept one, so the generator starts from the
            // property values before the first step overrides one of them.
            m_Timings = m_CPhyPatternGenerator.CPhyTiming;

            m_Timings.T_3Prepare = m_HsPrepare.Value;
            m_Timings.T_3PreBegin = (int)m_HsPreBeging.Value;
            m_Timings.T_3PreEnd = (int)m_HsPreEnd.Value;
            m_Timings.T_Sync = (int)m_HsSync.Value;
            m_Timings.T_3Post = (int)m_HsPost.Value;

            SetAndApplyTimings(m_Timings);

            // Must follow the m_Timings assignment because the limits divide by
            // m_Timings.HsFrequency.
            SetSpecLimit(m_Spec);

            m_stepFailed = false;

            if (m_ParameterName.Equals(ProgSeqString))
            {
                // An empty pattern is always rejected; in compliance mode a length other than 14
                // is rejected too. The user is shown a dialog and results are reset before
                // base.Init runs.
                if (m_ProgSeq.Value.Equals("") ||
                    (((VFProduct)Product).ComplianceMode && m_ProgSeq.Value.Length != 14))
                {
                    Log(VFLogSeverityTypeE.Critical, "Please set an appropriate value for the ProgSeq Pattern");
                    VFMessageBox msgBox = new VFMessageBox("Please set an appropriate value for the ProgSeq Pattern",
                      "ProgSeq Missing", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    msgBox.ShowDialog();
                    InitResults();
                    return false;
                }
            }

            if (!base.Init())
            {
                return false;
            }

            // Any channel returned by the calibration check makes Init fail.
            List<string> channels = CheckLevelsCalibrations(ChannelName, true, true);
            if (channels.Count > 0)
            {
                Log(VFLogSeverityTypeE.Critical, "Missing levels calibration. Please run the levels calibrations first.");
                return false;
            }

            // m_TestPassed starts true; only AddResults sets it to false.
            m_TestMaxLimit = true;
            m_TestPassed = true;

            m_ComplianceMode = ((VFProduct)Product).ComplianceMode;

            // The range is read again here because OnCreate built it before the per-type values
            // and any later user edits.
            m_TestRange.Start = m_StartValue.Value;

            m_TestRange.End = m_EndValue.Value;

            if (m_TestRange.Start == m_TestRange.End)
            {
                m_TestRange.NumberOfSteps = 1;
            }
            else
            {
                m_TestRange.NumberOfSteps = m_Steps.Value;
            }

            double temp;
            // The first value is used as returned; unlike NextStep, it is not rounded to a
            // multiple of 7.
            m_TestRange.GetFirst(out temp);

            m_ActualValue = temp;

            // The extremes start inverted so the first passing step replaces both.
            m_MinPassed = double.MaxValue;
            m_MaxPassed = double.MinValue;
            GenerateStepMessage();

            return true;
        }

        private void SetSpecLimit(VFSpecification spec)
        {
            // Each limit is the absolute value plus the relative value divided by HsFrequency,
            // e.g. absolute 38e-9, relative 4 and frequency 1e9 give 42e-9.
            m_MinSpec.Value = spec.MinAbsolute.Value + spec.MinRelative.Value / m_Timings.HsFrequency;

            if (double.IsPositiveInfinity(spec.MaxAbsolute.Value))
            {
                // An infinite maximum is stored as double.MaxValue, which AddResults writes as not
                // applicable.
                m_MaxSpec.Value = double.MaxValue;
            }
            else
            {
                m_MaxSpec.Value = spec.MaxAbsolute.Value + spec.MaxRelative.Value / m_Timings.HsFrequency;
            }
        }

        /// <summary>
        /// Column names must match the names AddEntry uses in AddResults. Prepare adds failed
        /// columns in time units with exponent -9, PreBegin and Post add Max Tested, and ProgSeq
        /// has only the passed and spec columns.
        /// </summary>
        protected override bool InitGraphTable()
        {
            TableName = m_ParameterName + "_" + ChannelName;

            m_GraphTable = new VFGraphTable(m_TableName);

            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the timing tolerance";

            m_GraphTable.AddFurtherColumn("Parameter", 16, true);

            if (m_ParameterName.Equals(PrepareString))
            {
                m_GraphTable.AddFurtherColumn("Min Passed", UnitType.Time, -9, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Min Failed", UnitType.Time, -9, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Min Spec", UnitType.Time, -9, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Max Passed", UnitType.Time, -9, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Max Failed", UnitType.Time, -9, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Max Spec", UnitType.Time, -9, 2, 8, true);
            }
            else if (m_ParameterName.Equals(PreBeginString) || m_ParameterName.Equals(PostString))
            {
                m_GraphTable.AddFurtherColumn("Min Passed", UnitType.Points, 0, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Min Spec", UnitType.Points, 0, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Max Passed", UnitType.Points, 0, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Max Tested", UnitType.Points, 0, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Max Spec", UnitType.Points, 0, 2, 8, true);
            }
            else
            {
                m_GraphTable.AddFurtherColumn("Min Passed", UnitType.Points, 0, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Min Spec", UnitType.Points, 0, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Max Passed", UnitType.Points, 0, 2, 8, true);
                m_GraphTable.AddFurtherColumn("Max Spec", UnitType.Points, 0, 2, 8, true);
            }

            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }

            AttachViewer(false);

            return true;
        }

        /// <summary>
        /// Called once per range point; the result stays Incomplete until the last step calls
        /// NextState.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            Result.Value = ProcedureResultType.Incomplete;

            // Abort is checked both before and after programming the hardware and returns true
            // with no result recorded.
            if (Abort)
            {
                return true;
            }

            if (!SetTiming())
            {
                return false;
            }

            if (Abort)
            {
                return true;
            }

            // A return of exactly 2.0 is mapped to 0, so it counts as a pass against the limit.
            double ber = TestBer(m_BerLimit.Value, StepMessage);

            if (ber == 2.0)
            {
                ber = 0;
            }

            // A BER at or below the limit passes and widens the passed range.
            if (ber <= m_BerLimit.Value)
            {
                // pass
                if (m_ActualValue > m_MaxPassed)
                {
                    m_MaxPassed = m_ActualValue;
                }

                if (m_ActualValue < m_MinPassed)
                {
                    m_MinPassed = m_ActualValue;
                }

                // True requests another Step call; false ends the sweep, writes the results row
                // and sets the final verdict.
                if (NextStep(true))
                {
                    FireNextStepRequest();
                }
                else
                {
                    AddResults();
                    NextState();
                }
            }
            else
            {
                // A failing step marks the run and widens the failed range, and the sweep then
                // continues in the same way.
                m_stepFailed = true;
                // fail
                if (m_ActualValue < m_MinFailed)
                {
                    m_MinFailed = m_ActualValue;
                }

                if (m_ActualValue > m_MaxFailed)
                {
                    m_MaxFailed = m_ActualValue;
                }

                if (NextStep(false))
                {
                    FireNextStepRequest();
                }
                else
                {
                    AddResults();
                    NextState();
                }
            }
            return true;
        }

        /// <summary>
        /// Only the field for the swept parameter changes. PreBegin and Post also record the
        /// applied integer as m_MaxTested. ProgSeq loads the pattern string and does not use
        /// m_ActualValue. The method returns true whenever it returns.
        /// </summary>
        private bool SetTiming()
        {
            switch (m_ParameterName)
            {
                case PrepareString:
                    {
                        m_Timings.T_3Prepare = m_ActualValue;
                        break;
                    }
                case PreBeginString:
                    {
                        int intValue;
                        intValue = (int)m_ActualValue;
                        m_Timings.T_3PreBegin = intValue;
                        m_MaxTested = intValue;
                        break;
                    }
                case ProgSeqString:
                    {
                        m_CPhyPatternGenerator.HsProgSecPattern = m_ProgSeq.Value;
                        break;
                    }
                case PostString:
                    {
                        int intValue;
                        intValue = (int)m_ActualValue;
                        m_Timings.T_3Post = intValue;
                        m_MaxTested = intValue;
                        break;
                    }
                default:
                    {
                        throw new Exception("Invalid Test Type");
                    }
            }

            // The changed timings must be applied before the systems start, or the BER test would
            // run with the previous value.
            SetAndApplyTimings(m_Timings);
            StartSystems(true);

            return true;
        }

        /// <summary>
        /// Moves to the next range point and returns false when the range is used up.
        /// </summary>
        private bool NextStep(bool previousTestResult)
        {
            double temp;
            if (m_TestRange.GetNext(out temp))
            {
                if (m_ParameterName.Equals(PrepareString))
                {
                    m_ActualValue = temp;
                }
                else
                {
                    if (m_ParameterName.Equals(PreBeginString) || m_ParameterName.Equals(PostString))
                    {
                        // For PreBegin and Post the sweep stops early once the previous step
                        // passed at a value at or above the minimum spec. The check uses the value
                        // before it is updated.
                        if (previousTestResult && m_ActualValue >= m_MinSpec.Value)
                        {
                            return false;
                        }
                    }
                    // Point values are truncated down to a multiple of 7, e.g. 100 gives
                    // (int)(14.28) = 14 and then 98.
                    m_ActualValue = 7 * (int)(temp / 7.0);
                }
                GenerateStepMessage();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the progress text for the current value, formatted as time for Prepare and as
        /// points for the others.
        /// </summary>
        private void GenerateStepMessage()
        {
            VFValue inverseValue;

            if (m_ParameterName.Equals(PrepareString))
            {
                inverseValue = new VFValue("parameter", m_ActualValue, UnitType.Time);
            }
            else
            {
                inverseValue = new VFValue("parameter", m_ActualValue, UnitType.Points);
            }

            StepMessage = "Testing " + ChannelName + " - " + m_ParameterName + " = " + inverseValue.ToFormattedNumberString();
        }

        /// <summary>
        /// Writes one table row for the sweep and then adds the row verdict and updates
        /// m_TestPassed.
        /// </summary>
        private void AddResults()
        {
            AddEntry(m_TableName, "Parameter", m_ParameterName);
            AddEntry(m_TableName, "Min Passed", m_MinPassed);
            // double.MinValue and double.MaxValue act as markers for a spec side that does not
            // apply and are shown as not applicable.
            if (m_MinSpec.Value == double.MinValue)
            {
                AddEntry(m_TableName, "Min Spec", VFNumber.NotApplicable);
            }
            else
            {
                AddEntry(m_TableName, "Min Spec", m_MinSpec.Value);
            }

            AddEntry(m_TableName, "Max Passed", m_MaxPassed);
            if (m_MaxSpec.Value == double.MaxValue)
            {
                AddEntry(m_TableName, "Max Spec", VFNumber.NotApplicable);
            }
            else
            {
                AddEntry(m_TableName, "Max Spec", m_MaxSpec.Value);
            }

            // Failed columns exist only in the Prepare table, so they are written only for
            // Prepare.
            if (m_ParameterName.Equals(PrepareString))
            {
                if (m_stepFailed)
                {
                    AddEntry(m_TableName, "Min Failed", m_MinFailed);
                    AddEntry(m_TableName, "Max Failed", m_MaxFailed);
                }
                else
                {
                    AddEntry(m_TableName, "Min Failed", VFNumber.NotApplicable);
                    AddEntry(m_TableName, "Max Failed", VFNumber.NotApplicable);
                }
            }

            if (m_ParameterName.Equals(PreBeginString) || m_ParameterName.Equals(PostString))
            {
                AddEntry(m_TableName, "Max Tested", m_MaxTested);
            }

            // if failed it has priority 

            if (m_ParameterName.Equals(PrepareString))
            {
                // For Prepare, any failed step fails the row.
                if (m_stepFailed)
                {
                    m_TestPassed = false;
                    AddResult(m_TableName, false);
                    return;
                }

                // A row with no failures passes when both sides reach their spec. The max side
                // needs an unbounded max, a max passed at or above the max spec after VFMath.Round
                // with 4 and AwayFromZero, or m_MinFailed equal to 1000. The min side uses the
                // mirrored tests.
                if (m_MaxSpec.Value == double.MaxValue || 
                    VFMath.Round(m_MaxPassed, 4, MidpointRounding.AwayFromZero) >= VFMath.Round(m_MaxSpec.Value, 4, MidpointRounding.AwayFromZero) ||
                    m_MinFailed == 1000)
                {
                    if (m_MinSpec.Value == double.MinValue || 
                        VFMath.Round(m_MinPassed, 4, MidpointRounding.AwayFromZero) <= VFMath.Round(m_MinSpec.Value, 4, MidpointRounding.AwayFromZero) || 
                        m_MaxFailed == -1000)
                    {
                        AddResult(m_TableName, true);
                    }
                }
                return;
            }
            else if (m_ParameterName.Equals(PreBeginString) || m_ParameterName.Equals(PostString))
            {
                // PreBegin and Post pass when both the maximum failed value and the minimum passed
                // value are at or below the maximum spec.
                if (m_MaxFailed <= m_MaxSpec.Value && m_MinPassed <= m_MaxSpec.Value)
                {
                    AddResult(m_TableName, true);
                    return;
                }
            }
            else if (m_ParameterName.Equals(ProgSeqString))
            {
                // ProgSeq passes only when no step failed.
                if (!m_stepFailed)
                {
                    AddResult(m_TableName, true);
                    return;
                }
            }

            // Any PreBegin, Post or ProgSeq row that did not pass above is recorded as failed
            // here.
            m_TestPassed = false;
            AddResult(m_TableName, false);
        }

        /// <summary>
        /// Turns the overall m_TestPassed flag into the procedure result after the last step.
        /// </summary>
        private void NextState()
        {
            if (m_TestPassed)
            {
                Result.Value = ProcedureResultType.Passed;
            }
            else
            {
                Result.Value = ProcedureResultType.Failed;
            }
        }

        /// <summary>
        /// Only delegates to the base cleanup.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            bool result = base.CleanUp(sequenceComplete);

            return result;
        }
    }
}
