/*
 * Measures the HS differential input threshold by sweeping the applied differential amplitude
 * while holding the common mode at the editable m_HsOffset. Outside compliance mode the sweep runs
 * from m_MaxValue down to m_MinValue; in compliance mode it runs between the spec limits. Only the
 * min side is judged, because OnCreate disables the max limit. Init builds the range and seeds the
 * passed and tested markers, and Step refreshes the status text. SetLevels applies the swept value
 * as V_OD, and AddResults writes one table row and clears m_TestPassed when the lowest passing
 * amplitude is too far above the lower limit.
 */
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    public class HsVidthSensitivityProcedure : MipiVoltageMeasurementProcedure
    {
        /// <summary>
        /// Common-mode level applied to both lines in SetLevels. OnCreate registers it as a
        /// property so it can be edited.
        /// </summary>
        protected VFValue m_HsOffset = new VFValue("V_CMTX", 0.2, -2.0, 2.0, UnitType.Voltage);

        public HsVidthSensitivityProcedure(int procedureID, MipiChannelE testedChannel)
            : base(procedureID, testedChannel, "V_IDTH/V_IDTL")
        {
            Name = "Test 2.3.2/3 V_IDTH/V_IDTL Sensitivity " + ChannelName;
            Description = "This procedure test the HS Differential Input High and Low Threshold Voltage.";
        }

        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }
            m_TestMode = MipiTestModeE.HS;
            // The sweep starts at 0.2 V by default. Spec versions other than 1.00 and 1.10 also
            // lower the default sweep end to 0.04 V.
            m_MaxValue.SetValueAndDefault(0.2);
            Properties.Add(m_HsOffset);
            // With the max limit off, InitGraphTable adds no Max columns, and AddResults neither
            // writes nor judges the max side.
            m_TestMaxLimit = false;
            if ((Product.SpecVersion != "1.00") && (Product.SpecVersion != "1.10"))
            {
                m_MinValue.SetValueAndDefault(0.04);
            }
            return true;
        }

        protected override bool Init()
        {
            TableName = m_ParameterName + "_" + ChannelName;
            m_SingleScan = true;
            m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
            m_ComplianceLpPatternFile.Value = "";
            if (!base.Init())
            {
                return false;
            }
            if (!Offline)
            {
                if (LevelsCalTablesOffline(ChannelName, true, true))
                {
                    return false;
                }
            }
            // In compliance mode the sweep runs between the spec limits, but a limit at or beyond
            // ±1000 is not used and the user range supplies that end. Example: an upper limit of
            // 5000 with a lower limit of 0.04 sweeps from m_MaxValue down to 0.04.
            double spec;
            if (Product.ComplianceMode)
            {
                spec = m_Spec.GetUpperLimit(new VFValue(0.0, UnitType.Voltage));
                if (spec < 1000.0)
                {
                    m_TestRange.Start = spec;
                }
                else
                {
                    m_TestRange.Start = m_MaxValue.Value;
                }
                spec = m_Spec.GetLowerLimit(new VFValue(0.0, UnitType.Voltage));
                if (spec > -1000)
                {
                    m_TestRange.End = spec;
                }
                else
                {
                    m_TestRange.End = m_MinValue.Value;
                }
                // Equal ends give a single step; otherwise m_Steps sets the count.
                if (m_TestRange.Start == m_TestRange.End)
                {
                    m_TestRange.NumberOfSteps = 1;
                }
                else
                {
                    m_TestRange.NumberOfSteps = m_Steps.Value;
                }
                m_TestRange.GetFirst(out spec);
                m_MeasValue.Value = spec;
            }
            else
            {
                m_TestRange.Start = m_MaxValue.Value;
                m_TestRange.End = m_MinValue.Value;
                if (m_TestRange.Start == m_TestRange.End)
                {
                    m_TestRange.NumberOfSteps = 1;
                }
                else
                {
                    m_TestRange.NumberOfSteps = m_Steps.Value;
                }
                m_TestRange.GetFirst(out spec);
                m_MeasValue.Value = spec;
            }
            // All markers start at the first swept value, so before any step runs the passed and
            // tested extremes equal the start of the range.
            m_MinPassed = m_MeasValue.Value;
            m_MinTested = m_MeasValue.Value;
            m_MaxTested = m_MeasValue.Value;
            m_SingleScan = true;
            if (m_BinarySearch.Value)
            {
                m_ActualStepSize = m_MaxTested - m_MinTested;
            }
            // Both the parameter text and V_OD show m_MeasValue, because the swept parameter is
            // the applied amplitude.
            StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue.ToString() + ", V_OD = " + m_MeasValue.ToFormattedNumberString() + ", V_CM = " + m_HsOffset.ToFormattedNumberString();
            return true;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }
            // After each successful base step, the status text is rebuilt with the new swept
            // value.
            StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue.ToString() + ", V_OD = " + m_MeasValue.ToFormattedNumberString() + ", V_CM = " + m_HsOffset.ToFormattedNumberString();
            return true;
        }

        protected override bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the " + m_ParameterName + " tolerance";
            m_GraphTable.AddFurtherColumn("V_OD", UnitType.Voltage, -3, 0, 8, true);
            // A V_CM column records the held common mode alongside the swept amplitude in every
            // row.
            m_GraphTable.AddFurtherColumn("V_CM", UnitType.Voltage, -3, 0, 8, true);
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
            return true;
        }

        protected override void AddResults()
        {
            double lowLimit = m_Spec.GetLowerLimit(new VFValue(0.0, UnitType.Voltage));
            double upLimit = m_Spec.GetUpperLimit(new VFValue(0.0, UnitType.Voltage));

            AddEntry(m_TableName, "V_OD", m_MeasValue);
            AddEntry(m_TableName, "V_CM", m_HsOffset);
            if (m_TestMaxLimit)
            {
                AddEntry(m_TableName, "Max Passed " + m_ParameterName, m_MaxPassed);
                AddEntry(m_TableName, "Max Tested " + m_ParameterName, m_Max);
                AddEntry(m_TableName, "Max Spec " + m_ParameterName, upLimit);
            }
            if (m_TestMinLimit)
            {
                AddEntry(m_TableName, "Min Passed " + m_ParameterName, m_MinPassed);
                AddEntry(m_TableName, "Min Tested " + m_ParameterName, m_Min);
                AddEntry(m_TableName, "Min Spec " + m_ParameterName, lowLimit);
            }
            if (m_SingleScan)
            {
                // The result is judged here only in single-scan mode, with a 1 mV margin. Example:
                // with a lower limit of 0.04, m_MinPassed 0.0408 passes because 0.0398 is not
                // above 0.04, while 0.0415 fails.
                if ((m_TestMinLimit && (m_MinPassed - 0.001 > lowLimit)) || (m_TestMaxLimit && (m_MaxPassed + 0.001 < upLimit)))
                {
                    m_TestPassed = false;
                }
            }
        }

        protected override void SetLevels()
        {
            // The swept m_MeasValue is applied as V_OD to both p and n, and m_HsOffset as common
            // mode on both, set under "All" through the D-PHY editor.
            var levels = m_DefaultLevels;
            levels.V_ODp = m_MeasValue.Value;
            levels.V_ODn = m_MeasValue.Value;
            levels.V_CMTXp = m_HsOffset.Value;
            levels.V_CMTXn = m_HsOffset.Value;
            m_DPhyEditor.SetLevels("All", levels, true);
        }
    }
}
