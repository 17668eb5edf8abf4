/*
 * Scans the LP low input level upward over a range and applies each value to all three lines at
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
    public class LpVilSensitivityProcedure : CPhyVoltageMeasurementProcedure
    {
        protected VFValue                m_LpVol = new VFValue("V_OL", 0.0, -2.0, 2.0, UnitType.Voltage);

        public LpVilSensitivityProcedure(int procedureID, CPhyChannelE testedChannel)
            :
            base(procedureID, testedChannel, "V_IL")
        {

            Name = "Test 2.1.2 V_IL Sensitivity " + ChannelName;
            Description = "This procedure test the LP Input Low Voltage Sensitivity.";
        }

        public override bool OnCreate()
        {
            // The defaults give 7 points from 0 V to 0.6 V.
            m_Steps.SetValueAndDefault(7);
            m_MinValue.SetValueAndDefault(0.0);
            m_MaxValue.SetValueAndDefault(0.6);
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
            m_TestMaxLimit = true;
            m_TestMinLimit = false;
            m_LpVol.Value = m_DefaultLevels.V_LPLowA;

            if (!base.Init())
                return false;

            if (CheckLevelsCalibrations(ChannelName, true, true).Count > 0)
            {
                Log(VFLogSeverityTypeE.Warning, "Missing levels calibration. Please run the levels calibrations first.");
                return false;
            }

            if (Product.ComplianceMode)
            {
                // In compliance mode the user bounds are ignored, and the scan runs from 0 V up to
                // the spec's upper limit.
                m_TestRange.Start = 0;
                m_TestRange.End = m_Spec.GetUpperLimit(new VFValue(0.0, UnitType.Voltage));
            }
            else
            {
                m_TestRange.Start = m_MinValue.Value;
                m_TestRange.End = m_MaxValue.Value;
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
            // The found extremes are reset to -1 before each run, so values from an earlier run
            // don't carry over.
            m_MinPassed = -1;
            m_MaxPassed = -1;
            m_MinFailedValue = -1;
            m_MaxFailedValue = -1;

            StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue;

            return true;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            // Copied before base.Step because SetLevels reads m_LpVol, not m_MeasValue.
            m_LpVol.Value = m_MeasValue.Value;
            if (!base.Step(sequenceStepInfo))
                return false;

            return true;
        }

        protected override void SetLevels()
        {
            // Starts from the generator's current levels, so only the three LP low levels change.
            CPhyLevels levels = m_CPhyPatternGenerator.CPhyLevels;
            levels.V_LPLowA = m_LpVol.Value;
            levels.V_LPLowB = m_LpVol.Value;
            levels.V_LPLowC = m_LpVol.Value;

            m_CPhyPatternGenerator.SetLevels("All", levels, true);
        }
    }
}
