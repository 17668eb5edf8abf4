/*
 * Runs a C-PHY high-speed input threshold sensitivity test. It drives the same high and low levels
 * on wires A, B and C, placed symmetrically about a common mode, and sweeps the differential swing
 * from a start value toward an end value, either point by point or by binary search. OnCreate sets
 * the mode and the exposed properties. Init checks calibration and builds the sweep range and
 * first levels, SetLevels applies m_testedHigh and m_testedLow to the generator, and NextStep
 * picks each following swing. AddResults writes the values into the table built by InitGraphTable
 * and can mark the run as failed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    public class HsVidthSensitivityProcedure : CPhyVoltageMeasurementProcedure
    {
        /// <summary>
        /// m_HsOffset is never added to Properties, and Init replaces it with the mean of the high
        /// and low levels, so its 0.25 V default is not what gets driven.
        /// </summary>
        protected VFValue m_HsOffset = new VFValue("V_CMTX", 0.25, -2, 2, Base.UnitType.Voltage);
        /// <summary>
        /// Only the mid level is driven exactly as configured; the high and low levels set the
        /// starting swing and the common mode.
        /// </summary>
        protected VFValue m_HighLevel = new VFValue("V_IHHS", 0.325, -2, 2, Base.UnitType.Voltage);
        protected VFValue m_MidLevel = new VFValue("V_MID", 0.25, -2, 2, Base.UnitType.Voltage);
        protected VFValue m_LowLevel = new VFValue("V_ILHS", 0.175, -2, 2, Base.UnitType.Voltage);

        /// <summary>
        /// These are the levels SetLevels drives. Init and NextStep keep them at the common mode
        /// plus and minus a quarter of the swing under test.
        /// </summary>
        private double m_testedHigh;
        private double m_testedLow;

        #region public functions
        public HsVidthSensitivityProcedure(int procedureID, CPhyChannelE testedChannel)
            : base(procedureID, testedChannel, "V_IDTH/V_IDTL")
        {
            this.Name = $"Test 2.3.2 V_IDTH/V_IDTL Sensitivity {ChannelName}"; 
            Description = "This procedure test the HS Differential Input High and Low Threshold Voltage.";
        }

        /// <summary>
        /// Returns false without further changes if the base creation fails.
        /// </summary>
        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }
            m_TestMode = MipiTestModeE.HS;

            m_MaxValue.SetValueAndDefault(0.200); //200mV

            // The base minimum and maximum are delisted and a 70 mV minimum takes m_MinValue's
            // place. m_MaxValue keeps its 200 mV default but is no longer listed.
            this.Properties.Remove(m_MinValue);
            this.Properties.Remove(m_MaxValue);
            m_MinValue = new VFValue("Minimum Tested Vppd", 0.070, -2, 2, Base.UnitType.Voltage);

            this.Properties.Add(m_MinValue);
            this.Properties.Add(m_HighLevel);
            this.Properties.Add(m_MidLevel);
            this.Properties.Add(m_LowLevel);

            // Only the minimum limit is checked from here on, which shapes both the table columns
            // and the verdict.
            m_TestMaxLimit = false;

            m_testedHigh = m_HighLevel.Value;
            m_testedLow = m_LowLevel.Value;

            return true;
        }

        protected override bool Init()
        {
            TableName = m_ParameterName + "_" + ChannelName;

            m_SingleScan = true;

            // The baseline check in base.Init drives the configured levels, not those left by an
            // earlier sweep.
            m_testedHigh = m_HighLevel.Value;
            m_testedLow = m_LowLevel.Value;

            if (!base.Init())
            {
                return false;
            }

            // check available calibration
            List<string> uncalibrated = CheckLevelsCalibrations(ChannelName, true, true);
            // A level not calibrated for this channel aborts Init with a critical log.
            if (uncalibrated.Count > 0)
            {
                Log(VFLogSeverityTypeE.Critical, "Missing levels calibration. Please run the levels calibrations first.");
                return false;
            }

            m_MinPassed = 1000;
            // With the defaults the starting swing is 2 * (0.325 - 0.175) = 0.3 V and the common
            // mode is (0.325 + 0.175) / 2 = 0.25 V.
            m_MeasValue.Value = 2 * (m_HighLevel.Value - m_LowLevel.Value);
            m_HsOffset.Value = (m_HighLevel.Value + m_LowLevel.Value) / 2;

            #region generate test range
            // In compliance mode the spec limits at 0 V set the range: the upper limit becomes the
            // start and twice the lower limit becomes the end. If a limit is 1000 or more in size,
            // the computed swing or m_MinValue is used instead.
            if (Product.ComplianceMode)
            {
                double lower = m_Spec.GetUpperLimit(new VFValue(0, Base.UnitType.Voltage));

                if (lower < 1000)
                {
                    m_TestRange.Start = lower;
                }
                else
                {
                    m_TestRange.Start = Math.Round(m_MeasValue.Value, 3);
                }

                lower = 2 * m_Spec.GetLowerLimit(new VFValue(0, Base.UnitType.Voltage));

                if (lower > -1000)
                {
                    m_TestRange.End = lower;
                }
                else
                {
                    m_TestRange.End = m_MinValue.Value;
                }

                // Equal ends get a single step instead of m_Steps.
                if (m_TestRange.Start == m_TestRange.End)
                {
                    m_TestRange.NumberOfSteps = 1;
                }
                else
                {
                    m_TestRange.NumberOfSteps = m_Steps.Value;
                }

                double val;
                // The sweep begins at the range's first point, which replaces the swing computed
                // above.
                m_TestRange.GetFirst(out val);
                m_MeasValue.Value = val;
            }
            else
            {
                // Outside compliance mode the sweep runs from the configured swing to m_MinValue,
                // both rounded to millivolts; with the defaults that is 0.3 V to 0.07 V.
                m_TestRange.Start = Math.Round(m_MeasValue.Value, 3);
                m_TestRange.End = Math.Round(m_MinValue.Value, 3);

                if (m_TestRange.Start == m_TestRange.End)
                {
                    m_TestRange.NumberOfSteps = 1;
                }
                else
                {
                    m_TestRange.NumberOfSteps = m_Steps.Value;
                }

                double val;
                m_TestRange.GetFirst(out val);
                m_MeasValue.Value = val;
            }
            #endregion

            // The first step drives the levels of the first swing about the common mode, as
            // NextStep does for the later steps.
            m_testedHigh = m_HsOffset.Value + m_MeasValue.Value / 4;
            m_testedLow = m_HsOffset.Value - m_MeasValue.Value / 4;

            // Both tested limits start at the first swing, so with binary search the initial step
            // size m_MaxTested - m_MinTested is zero.
            m_MinTested = m_MeasValue.Value;
            m_MaxTested = m_MeasValue.Value;
            m_SingleScan = true;

            if (m_BinarySearch.Value)
            {
                m_ActualStepSize = m_MaxTested - m_MinTested;
            }

            // V_OD in the message is the swing and V_CM is the common mode; Step and NextStep
            // refresh it the same way.
            StepMessage = $"Testing V_OD = {m_MeasValue.ToFormattedNumberString()}, V_CM = {m_HsOffset.ToFormattedNumberString()}";

            return true;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            // A failed base step is passed on before the message is refreshed.
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            StepMessage = $"Testing V_OD = {m_MeasValue.ToFormattedNumberString()}, V_CM = {m_HsOffset.ToFormattedNumberString()}";

            return true;
        }


        #endregion

        #region protected functions
        protected override bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable(m_TableName);

            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = $"Verify the {m_ParameterName} tolerance";

            m_GraphTable.AddFurtherColumn("V_CM", Base.UnitType.Voltage, -3, 0, 8, true);
            // The min and max column groups follow m_TestMinLimit and m_TestMaxLimit, which
            // AddResults checks the same way so its entries match these columns.
            if (m_TestMinLimit)
            {
                m_GraphTable.AddFurtherColumn($"Min Passed {m_ParameterName}", Base.UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn($"Min Tested {m_ParameterName}", Base.UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn($"Min Spec {m_ParameterName}", Base.UnitType.Voltage, -3, 0, 8, true);
            }
            if (m_TestMaxLimit)
            {
                m_GraphTable.AddFurtherColumn($"Max Passed {m_ParameterName}", Base.UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn($"Max Tested {m_ParameterName}", Base.UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn($"Max Spec {m_ParameterName}", Base.UnitType.Voltage, -3, 0, 8, true);
            }
            
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            // A failed table setup is logged as critical and returns false.
            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }

            return true;
        }

        protected override void AddResults()
        {
            // Spec limits are read at 0 V. The table shows them doubled, beside the passed and
            // tested swings.
            double lowerMinSpec = m_Spec.GetLowerLimit(new VFValue(0, Base.UnitType.Voltage));
            double lowerMaxSpec = m_Spec.GetUpperLimit(new VFValue(0, Base.UnitType.Voltage));

            // add results row into the table
            AddEntry(m_TableName, "V_CM", m_HsOffset);
            if (m_TestMaxLimit)
            {
                AddEntry(m_TableName, $"Max Passed {m_ParameterName}", m_MaxPassed);
                AddEntry(m_TableName, $"Max Tested {m_ParameterName}", m_MaxTested);
                AddEntry(m_TableName, $"Max Spec {m_ParameterName}", 2 * lowerMaxSpec);
            }
            if (m_TestMinLimit)
            {
                AddEntry(m_TableName, $"Min Passed {m_ParameterName}", m_MinPassed);
                AddEntry(m_TableName, $"Min Tested {m_ParameterName}", m_MinTested);
                AddEntry(m_TableName, $"Min Spec {m_ParameterName}", 2 * lowerMinSpec);
            }

            // The verdict can only be turned to fail here, never to pass. For the minimum, the
            // passed swing rounded to millivolts is divided by four and fails if it is above the
            // lower limit; for example, 0.1 V becomes 0.025 V. For the maximum, a passed swing
            // below the upper limit fails.
            if (m_SingleScan)
            {
                if ((m_TestMinLimit && ((Math.Round(m_MinPassed, 3) / 4) > lowerMinSpec)) || (m_TestMaxLimit && (Math.Round(m_MaxPassed, 3) < lowerMaxSpec)))
                {
                    m_TestPassed = false;
                }
            }
        }

        protected override void SetLevels()
        {
            // All three wires get the same tested high and low, and the mid level stays at its
            // configured value.
            CPhyLevels levels = m_CPhyPatternGenerator.CPhyLevels;
            levels.V_AHigh = m_testedHigh;
            levels.V_BHigh = m_testedHigh;
            levels.V_CHigh = m_testedHigh;
            levels.V_AMid = m_MidLevel.Value;
            levels.V_BMid = m_MidLevel.Value;
            levels.V_CMid = m_MidLevel.Value;
            levels.V_ALow = m_testedLow;
            levels.V_BLow = m_testedLow;
            levels.V_CLow = m_testedLow;
            m_CPhyPatternGenerator.SetLevels("All", levels, true);
        }

        protected override bool NextStep(bool previousTestResult)
        {
            // override the default method since this test procedure automatically sets the next voltage level depending on the specification

            // binary search
            if (m_SingleScan && m_BinarySearch.Value)
            {
                if (previousTestResult)
                {
                    // increase the voltage
                    m_MeasValue.Value = m_MeasValue.Value + m_ActualStepSize;
                    m_ActualStepSize = m_ActualStepSize / 2.0;
                }
                else
                {
                    // decrease the voltage
                    m_MeasValue.Value = m_MeasValue.Value - m_ActualStepSize;
                    m_ActualStepSize = m_ActualStepSize / 2.0;
                }
                return true;
            }

            // In range mode only a pass moves on. The end of the range or a failure returns false.
            if (previousTestResult)
            {
                double val;
                if (m_TestRange.GetNext(out val))
                {
                    // If the next point would cross MinAbsolute * 4 in either direction, the range
                    // moves back one point and the boundary itself is tested. For example, with
                    // MinAbsolute at 0.02 V, a step from 0.1 V to 0.06 V tests 0.08 V.
                    if ((val > m_Spec.MinAbsolute.Value * 4) && (m_MeasValue.Value < m_Spec.MinAbsolute.Value * 4) ||
                        (val < m_Spec.MinAbsolute.Value * 4) && (m_MeasValue.Value > m_Spec.MinAbsolute.Value * 4))
                    {
                        m_TestRange.GetPrevious(out val);

                        val = (m_Spec.MinAbsolute.Value * 4);
                    }
                    else if ((val > m_Spec.MaxAbsolute.Value) && (m_MeasValue.Value < m_Spec.MaxAbsolute.Value))
                    {
                        m_TestRange.GetPrevious(out val);

                        val = m_Spec.MaxAbsolute.Value;
                    }
                    else if ((val < m_Spec.MaxAbsolute.Value) && (m_MeasValue.Value > m_Spec.MaxAbsolute.Value))
                    {
                        m_TestRange.GetPrevious(out val);

                        val = m_Spec.MaxAbsolute.Value;
                    }

                    // The levels are rebuilt about the common mode from the chosen swing. For
                    // example, 0.08 V about 0.25 V gives 0.27 V high and 0.23 V low.
                    m_testedHigh = m_HsOffset.Value + val / 4;
                    m_testedLow = m_HsOffset.Value - val / 4;
                    m_MeasValue.Value = val;



                    StepMessage = $"Testing V_OD = {m_MeasValue.ToFormattedNumberString()}, V_CM = {m_HsOffset.ToFormattedNumberString()}";

                    // The next step is requested only after the levels, swing and message have
                    // been updated.
                    FireNextStepRequest();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // test failed, stop the test
                return false;
            }
        }

        #endregion
    }
}
