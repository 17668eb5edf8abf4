/*
 * Measures the LP input hysteresis of one C-PHY line with two searches that share the pass/fail
 * extremes kept in fields. Each Step sets the line's LP high level to m_MeasValue, runs a BER test
 * and updates those extremes. NextStep moves the level, and NextState changes the search phase.
 * The first phase lowers the level from the max value, first in coarse steps and then in fine
 * ones, until the receiver fails, and it records the lowest passing level. The second phase raises
 * the level from the min value until the receiver passes again. AddResults then computes V_HYST
 * from the two levels and compares it with the spec minimum.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;
namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    public class LpVhystSensitivityProcedure : CPhyMeasurementProcedure
    {
        protected VFValue                m_MaxValue = new VFValue("Max Tested Value", 1.200, -2, 2, UnitType.Voltage);
        protected VFValue                m_MinValue = new VFValue("Min Tested Value", 0.500, -2, 2, UnitType.Voltage);
        protected VFValue                m_FineStepSize = new VFValue("Voltage Step Size", 0.005, -2, 2, UnitType.Voltage);
        protected VFValue                m_StepSize = new VFValue("Initial Voltage Step Size", 0.05, -2, 2, UnitType.Voltage);
        protected VFValue                m_StartValue = new VFValue("Start Voltage", 1.2, -2, 2, UnitType.Voltage);
        protected VFValue                m_MeasValue = new VFValue("Measured Value", 0.0, -2, 2, UnitType.Voltage);
        /// <summary>
        /// Holds the lowest passing level from the first phase. AddResults subtracts it from
        /// m_LpVohUl.
        /// </summary>
        protected VFValue                m_LpVoh = new VFValue("V_OH Start", 1.2, -2.0, 2.0, UnitType.Voltage);
        /// <summary>
        /// Holds the level at which the second phase passed again, the "V_IH Recover" value.
        /// </summary>
        protected VFValue                m_LpVohUl = new VFValue("V_OH lower start", 0.55, -2.0, 2.0, UnitType.Voltage);
        protected VFBoolean              m_ResetDevice = new VFBoolean("Reset Device", true, "Reset Device each time a new V_OH is tested.");
        /// <summary>
        /// True while the search moves by m_FineStepSize. It starts true when both step sizes are
        /// equal, and then no coarse pass is made.
        /// </summary>
        protected bool                   m_FineSteps = false;
        /// <summary>
        /// Line letter that SetLevels compares. Any value other than "A" or "B" drives line C.
        /// </summary>
        protected string                 m_Line;

        public LpVhystSensitivityProcedure(int procedureID, CPhyChannelE testedChannel, CPhyLineE line)
            :
            base(procedureID, testedChannel, "V_HYST")
        {

            Name = "Test 2.1.3 V_HYST Sensitivity " + ChannelName + " " + line + " Static";
            Description = "This procedure test the LP V_OH Input Hysterisis Voltage of Line " + line + ".";
            m_Line = line.ToString();
        }

        public override bool OnCreate()
        {
            m_Steps.Value = 8;
            m_MinValue.Value = 0.500;
            m_MaxValue.Value = 1.200;
            m_TestHsBer = false;
            m_TestMode = MipiTestModeE.LP;

            TableName = "V_HYST " + ChannelName + " " + m_Line + " Static";

            if (!base.OnCreate())
                return false;

            VFSpecification spec = Product.GetSpec("V_IH");
            VFSpecification lpvilMin = Product.GetSpec("V_IL");

            // After base.OnCreate succeeds, the defaults become the V_IH spec minimum at the top
            // and the V_IL spec maximum at the bottom.
            m_MaxValue.SetValueAndDefault(spec.MinAbsolute.Value);
            m_MinValue.SetValueAndDefault(lpvilMin.MaxAbsolute.Value);

            // The point count is removed from the properties because this search is set by the two
            // step sizes instead.
            Properties.Remove(m_Steps);
            Properties.Add(m_MaxValue);
            Properties.Add(m_MinValue);
            Properties.Add(m_StepSize);
            Properties.Add(m_FineStepSize);


            return true;
        }

        protected override bool Init()
        {
            m_TestMode = MipiTestModeE.LP;
            m_TestMinLimit = true;
            m_TestMaxLimit = false;
            if (m_FineStepSize.Value == m_StepSize.Value)
            {
                m_FineSteps = true;
            }
            else
            {
                m_FineSteps = false;
            }
            m_TestPassed = true;

            // This value is only used while base.Init runs. It is replaced by m_MaxValue further
            // down.
            m_MeasValue.Value = m_DefaultLevels.V_LPHighA;

            if (!base.Init())
                return false;

            if (CheckLevelsCalibrations(ChannelName, true, true).Count > 0)
            {
                Log(VFLogSeverityTypeE.Warning, "Missing levels calibration. Please run the levels calibrations first.");
                return false;
            }

            // In compliance mode the user's bounds are replaced by the spec limits.
            if (Product.ComplianceMode)
            {
                VFSpecification vih = Product.GetSpec("V_IH");
                VFSpecification vil = Product.GetSpec("V_IL");
                m_MaxValue.Value = vih.MinAbsolute.Value;
                m_MinValue.Value = vil.MaxAbsolute.Value;
            }

            // Makes the Default equal to the value in use, because NextState clips the fine
            // restart against m_MaxValue.Default.
            m_MaxValue.SetValueAndDefault(m_MaxValue.Value);

            m_MeasValue.Value = m_MaxValue.Value;
            // Both passed extremes start at the start level and m_MaxFailed starts at 0, so the
            // first pass or failure can only move them outward.
            m_MinPassed = m_MeasValue.Value;
            m_MaxPassed = m_MeasValue.Value;
            m_MaxFailed = 0;

            m_ComplianceMode = Product.ComplianceMode;

            GenerateStepMessage();

            return true;
        }

        private void GenerateStepMessage()
        {
            StepMessage = "Testing V_OH =" + m_MeasValue;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
                return false;

            Result.Value = ProcedureResultType.Incomplete;
            if (Abort)
                return true;

            // Writes m_MeasValue to the tested line before the BER test reads the receiver.
            SetLevels();

            double ber;
            if (m_TestMinLimit)
                ber = TestBer(m_BerLimit.Value, StepMessage, false);
            else
                ber = TestBer(m_BerLimit.Value, StepMessage, false);

            // A BER equal to the limit updates the passed extremes here, and in the first phase it
            // also counts as the stop condition below.
            if (ber <= m_BerLimit.Value)
            {
                if (m_MeasValue.Value < m_MinPassed)
                {
                    m_MinPassed = m_MeasValue.Value;
                }
                if (m_MeasValue.Value > m_MaxPassed)
                {
                    m_MaxPassed = m_MeasValue.Value;
                }

                Log(VFLogSeverityTypeE.Internal, "->Device BER <= " + m_BerLimit);
            }
            else
            {
                if (m_MeasValue.Value > m_MaxFailed)
                {
                    m_MaxFailed = m_MeasValue.Value;
                }
                if (m_MeasValue.Value < m_MinFailed)
                {
                    m_MinFailed = m_MeasValue.Value;
                }

                Log(VFLogSeverityTypeE.Internal, "->Device BER > " + m_BerLimit);
            }

            // The first phase stops at a failure. Results are written only after the fine descent,
            // because a coarse failure is followed by a fine retry from just above it.
            if ((m_TestMinLimit == true) && (ber >= m_BerLimit.Value))
            {
                if (m_FineSteps == true)
                {
                    AddResults();
                }

                NextState();
            }
            else if ((m_TestMaxLimit == true) && (ber <= m_BerLimit.Value))
            {
                AddResults();
                NextState();
            }
            else if (m_TestMinLimit == true)
            {
                if (!NextStep(ber <= m_BerLimit.Value))
                {
                    AddResults();
                    NextState();
                }
            }
            else if (m_TestMaxLimit == true)
            {
                if (!NextStep(ber > m_BerLimit.Value))
                {
                    AddResults();
                    NextState();
                }
                // After a coarse step up, the new level is normally above m_MaxFailed, so
                // NextState runs after each coarse failure and may start a fine scan.
                if (m_MeasValue.Value >= m_MaxFailed)
                {
                    if (m_FineSteps == false)
                    {
                        NextState();
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Moves m_MeasValue one coarse or fine step up in the second phase, or down in the first,
        /// and requests another step. Returns false when the previous result gives no reason to go
        /// on or the range is left.
        /// </summary>
        protected virtual bool NextStep(bool previousTestResult)
        {
            if (previousTestResult)
            {
                double step = m_MeasValue.Value;

                if (m_TestMaxLimit)
                {
                    if (m_FineSteps == true)
                    {
                        step += m_FineStepSize.Value;
                    }
                    else
                    {
                        step += m_StepSize.Value;
                    }

                    if (step > m_MaxValue.Value)
                    {
                        if (m_FineSteps == true)
                        {
                            // The warning is logged only for the fine scan. A coarse overshoot
                            // ends the phase without a warning.
                            Log(VFLogSeverityTypeE.Warning, "Testing above the 'Max Tested Value' is not possible. Please change the property limit if required.");
                        }
                        return false;
                    }
                }
                else if (m_TestMinLimit)
                {
                    if (m_FineSteps == true)
                    {
                        step -= m_FineStepSize.Value;
                    }
                    else
                    {
                        step -= m_StepSize.Value;
                    }

                    if (m_MeasValue.Value < m_MinValue.Value)
                    {
                        return false;
                    }
                }

                m_MeasValue.Value = step;
                GenerateStepMessage();
                FireNextStepRequest();
                return true;
            }

            return false;
        }

        protected virtual void NextState()
        {
            if (m_TestMinLimit)
            {                
                // The fine descent is done, so the second phase starts from m_MinValue.
                // m_MaxPassed is cleared so that the first pass sets it.
                if (m_FineSteps)
                {
                    // Restores the flag to its Init rule, so the second phase starts coarse unless
                    // both step sizes are equal.
                    if (m_FineStepSize.Value == m_StepSize.Value)
                    {
                        m_FineSteps = true;
                    }
                    else
                    {
                        m_FineSteps = false;
                    }
                        

                    m_TestMaxLimit = true;
                    m_TestMinLimit = false;

                    m_MeasValue.Value = m_MinValue.Value;
                    m_MaxPassed = 0;
                }
                else
                {                    
                    m_FineSteps = true;
                    // Backs up one coarse step less one fine step and then descends finely. For
                    // example, a failure at 0.900 V with steps of 0.05 and 0.005 restarts at 0.945
                    // V.
                    m_MeasValue.Value = (m_MeasValue.Value + m_StepSize.Value) - m_FineStepSize.Value;

                    if (m_MeasValue.Value > m_MaxValue.Default)
                    {
                        m_MeasValue.Value = m_MaxValue.Default;
                    }
                }

                GenerateStepMessage();
                FireNextStepRequest();
            }
            else
            {
                // In the second phase, a finished fine scan, or a coarse scan that can't be
                // refined, writes the verdict that AddResults set.
                if (m_FineSteps)
                {
                    AddResult(m_TableName, m_TestPassed);
                    if (m_TestPassed)
                    {
                        Result.Value = ProcedureResultType.Passed;
                    }
                    else
                    {
                        Result.Value = ProcedureResultType.Failed;
                    }
                }
                else
                {
                    // A fine retry starts only while the lowest passing level lies above the
                    // highest failure. It begins one fine step below that failure.
                    if (m_MinPassed > m_MaxFailed)
                    {
                        m_FineSteps = true;
                        m_MeasValue.Value = m_MaxFailed - m_FineStepSize.Value;
                        GenerateStepMessage();
                        FireNextStepRequest();

                    }
                    else
                    {
                        AddResult(m_TableName, m_TestPassed);
                        if (m_TestPassed)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }
                        else
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }
                    }
                }
            }
        }

        protected virtual void AddResults()
        {
            if (m_TestMinLimit)
            {
                VFSpecification spec = Product.GetSpec("V_IH");
                // The entry names must match the columns that InitGraphTable creates.
                AddEntry(m_TableName, "Min Passed V_IH", m_MinPassed);
                AddEntry(m_TableName, "Min Spec V_IH", spec.MinAbsolute);
                m_LpVoh.Value = m_MinPassed;
            }
            else if (m_TestMaxLimit)
            {
                VFSpecification spec = Product.GetSpec("V_HYST");
                AddEntry(m_TableName, "V_IH Recover", m_MaxPassed);
                m_LpVohUl.Value = m_MaxPassed;
                // Example: lowest pass 0.800 V and recover at 0.850 V give V_HYST = 0.050 V. The
                // test passes if that value is at least the spec minimum.
                double vhyst = m_LpVohUl.Value - m_LpVoh.Value;
                AddEntry(m_TableName, "V_HYST", vhyst);
                AddEntry(m_TableName, "Min Spec V_HYST", spec.MinAbsolute);

                if (vhyst >= spec.MinAbsolute.Value)
                {
                    m_TestPassed = true;
                }
                else
                {
                    m_TestPassed = false;
                }
            }
        }

        protected override bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the LP high level hysteresis, " + Name;

            // One column for each entry written by AddResults. With OneForAllY, a single pass/fail
            // value covers the row.
            m_GraphTable.AddFurtherColumn("Min Passed V_IH", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Min Spec V_IH", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("V_IH Recover", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("V_HYST", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Min Spec V_HYST", UnitType.Voltage, -3, 0, 8, true);


            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;


            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Warning, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }

            return true;
        }

        protected override void SetLevels()
        {
            // Starts from the default levels and changes only the LP high level of the tested
            // line.
            CPhyLevels levels = m_DefaultLevels;
            if (m_Line == "A")
            {
                levels.V_LPHighA = m_MeasValue.Value;
            }
            else if (m_Line == "B")
            {
                levels.V_LPHighB = m_MeasValue.Value;
            }
            else
            {
                levels.V_LPHighC = m_MeasValue.Value;
            }

            m_CPhyPatternGenerator.SetLevels("All", levels, true);
        }
    }
}
