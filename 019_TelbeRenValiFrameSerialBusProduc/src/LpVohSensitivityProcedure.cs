/*
 * Scans the LP high input level downward over a range and applies each value to all three lines at
 * once. The scan itself runs in the base Step. This class sets the range, the first value and the
 * generator levels.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    public class LpVohSensitivityProcedure : CPhyVoltageMeasurementProcedure
    {
        protected VFValue                m_LpVoh = new VFValue("V_OH", 1.0, -2.0, 2.0, UnitType.Voltage);

        public LpVohSensitivityProcedure(int procedureID, CPhyChannelE testedChannel)
            :
            base(procedureID, testedChannel, "V_IH")
        {

            Name = "Test 2.1.1 V_IH Sensitivity " + ChannelName;
            Description = "This procedure test the LP Input High Voltage Sensitivity.";
        }

        public override bool OnCreate()
        {
            // The defaults give 7 points between 0.6 V and 1.2 V.
            m_Steps.SetValueAndDefault(7);
            m_MinValue.SetValueAndDefault(0.6);
            m_MaxValue.SetValueAndDefault(1.2);
            m_TestHsBer = false;
            m_TestMode = MipiTestModeE.LP;
            if (!base.OnCreate())
                return false;

            return true;
        }

        protected override bool Init()
        {
            m_TestMode = MipiTestModeE.LP;
            m_SingleScan = true;
            m_TestMaxLimit = false;
            m_LpVoh.Value = m_DefaultLevels.V_LPHighA;

            if (!base.Init())
                return false;

            if (CheckLevelsCalibrations(ChannelName, true, true).Count > 0)
            {
                Log(VFLogSeverityTypeE.Warning, "Missing levels calibration. Please run the levels calibrations first.");
                return false;
            }

            if (Product.ComplianceMode)
            {
                // In compliance mode the scan runs from the spec's upper limit down to 0.6 V.
                m_TestRange.Start = m_Spec.GetUpperLimit(new VFValue(0.0, UnitType.Voltage));
                m_TestRange.End = 0.6;
            }
            else
            {
                // Start takes the max and End takes the min, so the scan descends from the high
                // level.
                m_TestRange.Start = m_MaxValue.Value;
                m_TestRange.End = m_MinValue.Value;
            }

            // When both ends are equal, the scan uses one point instead of m_Steps copies of the
            // same level.
            if (m_TestRange.Start == m_TestRange.End)
            {
                m_TestRange.NumberOfSteps = 1;
            }
            else
            {
                m_TestRange.NumberOfSteps = m_Steps.Value;
            }

            double firstValue;
            m_TestRange.GetFirst(out firstValue);
            m_MeasValue.Value = firstValue;

            StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue;

            return true;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            // Copied before base.Step because SetLevels reads m_LpVoh, not m_MeasValue.
            m_LpVoh.Value = m_MeasValue.Value;
            if (!base.Step(sequenceStepInfo))
                return false;

            return true;
        }

        protected override void SetLevels()
        {
            // Starts from the generator's current levels, so only the three LP high levels change.
            CPhyLevels levels = m_CPhyPatternGenerator.CPhyLevels;
            levels.V_LPHighA = m_LpVoh.Value;
            levels.V_LPHighB = m_LpVoh.Value;
            levels.V_LPHighC = m_LpVoh.Value;

            m_CPhyPatternGenerator.SetLevels("All", levels, true);
        }
    }
}
