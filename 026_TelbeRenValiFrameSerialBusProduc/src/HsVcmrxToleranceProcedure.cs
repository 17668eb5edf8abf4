/*
 * Runs an HS common-mode receive tolerance test as a series of states, one per row of a two-column
 * table. Column 0 is the differential amplitude applied in that state, and the sign of column 1
 * picks the sweep. A positive sign sweeps the common mode from the upper spec limit toward
 * m_MaxValue; otherwise it sweeps from the lower limit toward m_MinValue. Within a state, NextStep
 * walks the range while steps pass and SetLevels applies the voltages. AddResults writes one row
 * per state, and NextState moves to the next row or turns the latched m_TestPassed into the final
 * result.
 */
using TelbeRen.ValiFrame.Sequence;
using System;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    public class HsVcmrxToleranceProcedure : MipiVoltageMeasurementProcedure
    {
        /// <summary>
        /// Current row of m_Voltages. AddResults reads its direction column and NextState advances
        /// it, so it must stay below NumberOfRows while a state is active.
        /// </summary>
        protected int m_TestIndex;
        protected VFValue m_HsAmplitudeValue = new VFValue("V_OD", 0.14, -2.0, 2.0, UnitType.Voltage);
        protected VFValue m_HsVcmrx = new VFValue("Vcmrx", 0.2, -2.0, 2.0, UnitType.Voltage);
        protected VFNumberArray2D m_Voltages = new VFNumberArray2D("V_OD Array", 6, 2);

        public HsVcmrxToleranceProcedure(int procedureID, MipiChannelE testedChannel)
            : base(procedureID, testedChannel, "V_CMRX")
        {
            Name = "Test 2.3.1 Vcmrx Tolerance " + ChannelName;
            Description = "This procedure test the HS common mode voltage tolerance.";
        }

        public override bool OnCreate()
        {
            // The table is hidden from the user, and its description explains the two columns. If
            // base.OnCreate fails after this, creation stops before any row is filled or the table
            // is registered.
            m_Voltages.Visibility = VFVisibilityE.NotVisible;
            m_Voltages.SetValueAndDefault(m_Voltages.Value);

            m_Voltages.Description = "Each test point have two parameters. The V_CMRX start value and a test direction. Test direction 1 means the test is with a maximum V_OD value, and -1 with a minimum V_OD value.";

            if (!base.OnCreate())
            {
                return false;
            }
            m_TestMode = MipiTestModeE.HS;
            // Any spec version other than 1.00 and 1.10 gets a fresh four-row table, two rows per
            // direction, with defaults saved from those rows. Versions 1.00 and 1.10 fill the
            // six-row table instead, three rows per direction.
            if ((Product.SpecVersion != "1.00") && (Product.SpecVersion != "1.10"))
            {
                m_Voltages = new VFNumberArray2D("V_OD Array", 4, 2);
                m_Voltages.SetRow(0, new double[] { 0.26, 1.0 });
                m_Voltages.SetRow(1, new double[] { 0.07, 1.0 });
                m_Voltages.SetRow(2, new double[] { 0.22, -1.0 });
                m_Voltages.SetRow(3, new double[] { 0.07, -1.0 });
                m_Voltages.SetValueAndDefault(m_Voltages.Value);
            }
            else
            {
                m_Voltages.SetRow(0, new double[] { 0.22, 1.0 });
                m_Voltages.SetRow(1, new double[] { 0.26, 1.0 });
                m_Voltages.SetRow(2, new double[] { 0.07, 1.0 });
                m_Voltages.SetRow(3, new double[] { 0.18, -1.0 });
                m_Voltages.SetRow(4, new double[] { 0.22, -1.0 });
                m_Voltages.SetRow(5, new double[] { 0.07, -1.0 });
            }
            // The table is registered only after the version-dependent rows are in place, so the
            // property holds the chosen table. m_Steps is made editable so the sweep step count
            // can be changed.
            Properties.Add(m_Voltages);
            m_Steps.Visibility = VFVisibilityE.Editable;
            return true;
        }

        protected override bool Init()
        {
            // Both limit sides are enabled because the table holds rows of both directions.
            // base.Init runs with these flags, the pattern files and the 0.2 V amplitude set here.
            m_TestMaxLimit = true;
            m_TestMinLimit = true;
            m_SingleScan = false;

            m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
            m_ComplianceLpPatternFile.Value = "";
            m_HsAmplitudeValue.Value = 0.2;
            m_HsVcmrx.Value = 0.2;

            if (!base.Init())
            {
                return false;
            }

            // When online, a true return from LevelsCalTablesOffline aborts initialisation for
            // this channel.
            if (!Offline)
            {
                if (LevelsCalTablesOffline(ChannelName, true, true))
                {
                    return false;
                }
            }

            // Starts at row 0 and replaces the 0.2 V amplitude with that row's V_OD. This method
            // does not set the sweep range or m_MeasValue for row 0; NextState sets them up only
            // for later rows.
            m_TestIndex = 0;
            m_HsAmplitudeValue.Value = m_Voltages.Get(m_TestIndex, 0);
            StepMessage = "Testing Vcmrx = " + m_MeasValue.Value.ToString("0.###") + " V, V_OD = " + m_HsAmplitudeValue.Value.ToString("0.###") + " V";
            return true;
        }

        protected override bool InitGraphTable()
        {
            TableName = m_ParameterName + "_" + ChannelName;
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the " + m_ParameterName + " tolerance";
            // Both the Min and Max column groups are added because Init enables both flags. For
            // each row, AddResults fills the side not being tested with NotApplicable.
            m_GraphTable.AddFurtherColumn("V_OD", UnitType.Voltage, -3, 0, 8, true);
            if (m_TestMinLimit)
            {
                m_GraphTable.AddFurtherColumn("Min Passed " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Min Tested " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Min Spec " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
            }
            if (m_TestMaxLimit)
            {
                m_GraphTable.AddFurtherColumn("Max Passed " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Max Tested " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Max Spec " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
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

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }
            return true;
        }

        protected override bool NextStep(bool previousTestResult)
        {
            // A failed step, or a range with no next value, returns false and ends the sweep for
            // this state.
            if (previousTestResult)
            {
                double localValue;
                if (m_TestRange.GetNext(out localValue))
                {
                    // If the next value lies on the other side of an absolute spec limit from the
                    // current m_MeasValue, the range is stepped back by one and the limit itself
                    // is tested instead. Example: MinAbsolute 0.04, current 0.05, next 0.03 gives
                    // 0.04.
                    if ((localValue > m_Spec.MinAbsolute.Value) && (m_MeasValue.Value < m_Spec.MinAbsolute.Value) ||
                        (localValue < m_Spec.MinAbsolute.Value) && (m_MeasValue.Value > m_Spec.MinAbsolute.Value))
                    {
                        m_TestRange.GetPrevious(out localValue);
                        localValue = m_Spec.MinAbsolute.Value;
                    }
                    else if ((localValue > m_Spec.MaxAbsolute.Value) && (m_MeasValue.Value < m_Spec.MaxAbsolute.Value) ||
                             (localValue < m_Spec.MaxAbsolute.Value) && (m_MeasValue.Value > m_Spec.MaxAbsolute.Value))
                    {
                        m_TestRange.GetPrevious(out localValue);
                        localValue = m_Spec.MaxAbsolute.Value;
                    }
                    m_MeasValue.Value = localValue;
                    StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue.Value.ToString("0.###") + " V, V_OD = " + m_HsAmplitudeValue.Value.ToString("0.###");
                    FireNextStepRequest();
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The sign of the current row's direction column picks the side reported. A positive sign
        /// passes when the upper limit is at or below m_MaxPassed; otherwise the row passes when
        /// the lower limit is at or above m_MinPassed. Example: upper limit 0.33 passes with
        /// m_MaxPassed 0.35 and fails with 0.30.
        /// </summary>
        protected override void AddResults()
        {
            double lowLimit = m_Spec.GetLowerLimit(new VFValue(0.0, UnitType.Voltage));
            double upLimit = m_Spec.GetUpperLimit(new VFValue(0.0, UnitType.Voltage));

            AddEntry(m_TableName, "V_OD", m_HsAmplitudeValue.Value);
            if (m_Voltages.Get(m_TestIndex, 1) > 0)
            {
                AddEntry(m_TableName, "Min Passed " + m_ParameterName, VFNumber.NotApplicable);
                AddEntry(m_TableName, "Min Tested " + m_ParameterName, VFNumber.NotApplicable);
                AddEntry(m_TableName, "Min Spec " + m_ParameterName, lowLimit);
                AddEntry(m_TableName, "Max Passed " + m_ParameterName, m_MaxPassed);
                AddEntry(m_TableName, "Max Tested " + m_ParameterName, m_MaxTested);
                AddEntry(m_TableName, "Max Spec " + m_ParameterName, upLimit);
                if (upLimit <= m_MaxPassed)
                {
                    AddResult(m_TableName, true);
                    return;
                }
                // A failure latches m_TestPassed false. Nothing here sets it back to true, so one
                // failing row fails the whole procedure.
                m_TestPassed = false;
                AddResult(m_TableName, false);
                return;
            }
            AddEntry(m_TableName, "Min Passed " + m_ParameterName, m_MinPassed);
            AddEntry(m_TableName, "Min Tested " + m_ParameterName, m_MinTested);
            AddEntry(m_TableName, "Min Spec " + m_ParameterName, lowLimit);
            AddEntry(m_TableName, "Max Passed " + m_ParameterName, VFNumber.NotApplicable);
            AddEntry(m_TableName, "Max Tested " + m_ParameterName, m_MaxTested);
            AddEntry(m_TableName, "Max Spec " + m_ParameterName, upLimit);

            if (lowLimit >= m_MinPassed)
            {
                AddResult(m_TableName, true);
                return;
            }
            m_TestPassed = false;
            AddResult(m_TableName, false);
        }

        protected override void NextState()
        {
            // With four rows, states 0 to 3 run; when the index reaches 4, the sequence ends with
            // the final result.
            m_TestIndex++;
            if (m_TestIndex < m_Voltages.NumberOfRows)
            {
                m_HsAmplitudeValue.Value = m_Voltages.Get(m_TestIndex, 0);
                double localValue;

                // A positive direction starts at the upper spec limit and resets m_MaxPassed to
                // m_StartValue; the other branch mirrors this with the lower limit and
                // m_MinPassed. In compliance mode start and end coincide, so only the limit itself
                // is tested.
                if (m_Voltages.Get(m_TestIndex, 1) > 0.0)
                {
                    m_TestMaxLimit = true;

                    m_TestRange.Start = m_Spec.GetUpperLimit(new VFValue(0.0, UnitType.Voltage));
                    if (m_ComplianceMode)
                    {
                        m_TestRange.End = m_TestRange.Start;
                    }
                    else
                    {
                        m_TestRange.End = m_MaxValue.Value;
                    }

                    // A zero-length range gets exactly one step; otherwise the user's m_Steps
                    // count is used.
                    if (m_TestRange.Start == m_TestRange.End)
                    {
                        m_TestRange.NumberOfSteps = 1;
                    }
                    else
                    {
                        m_TestRange.NumberOfSteps = m_Steps.Value;
                    }
                    m_TestRange.GetFirst(out localValue);

                    m_MeasValue.Value = localValue;
                    m_MaxPassed = m_StartValue.Value;
                }
                else
                {
                    m_TestMinLimit = true;

                    m_TestRange.Start = m_Spec.GetLowerLimit(new VFValue(0.0, UnitType.Voltage));
                    if (m_ComplianceMode)
                    {
                        m_TestRange.End = m_TestRange.Start;
                    }
                    else
                    {
                        m_TestRange.End = m_MinValue.Value;
                    }

                    if (m_TestRange.Start == m_TestRange.End)
                    {
                        m_TestRange.NumberOfSteps = 1;
                    }
                    else
                    {
                        m_TestRange.NumberOfSteps = m_Steps.Value;
                    }
                    m_TestRange.GetFirst(out localValue);

                    m_MeasValue.Value = localValue;
                    m_MinPassed = m_StartValue.Value;
                }
                StepMessage = "Testing Vcmrx = " + m_MeasValue.Value.ToString("0.###") + " V, V_OD = " + m_HsAmplitudeValue.Value.ToString("0.###") + " V";
                FireNextStepRequest();
                return;
            }
            // After the last row, the latched m_TestPassed decides the procedure result.
            if (m_TestPassed)
            {
                Result.Value = ProcedureResultType.Passed;
                return;
            }
            Result.Value = ProcedureResultType.Failed;
        }

        /// <summary>
        /// The default levels get the row's V_OD on both p and n, with the swept Vcmrx in
        /// m_MeasValue as common mode on both. They are then set under "All" through the D-PHY
        /// editor.
        /// </summary>
        protected override void SetLevels()
        {
            var levels = m_DefaultLevels;
            levels.V_ODp = m_HsAmplitudeValue.Value;
            levels.V_CMTXp = m_MeasValue.Value;
            levels.V_ODn = m_HsAmplitudeValue.Value;
            levels.V_CMTXn = m_MeasValue.Value;
            m_DPhyEditor.SetLevels("All", levels, true);
        }

        protected override bool CleanUp(bool sequenceComplete)
        {
            bool completed = base.CleanUp(sequenceComplete);
            return completed;
        }
    }
}
