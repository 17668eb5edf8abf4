/*
 * Runs a low-power sensitivity sweep that steps the output-high level downward from a high voltage
 * toward 0.6 V. Init builds the range and seeds m_MeasValue. Each Step copies the current point
 * into m_LpVoh before base.Step. SetLevels writes m_LpVoh into both the positive and negative
 * output-high levels.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi {
    public class LpVohSensitivityProcedure : MipiVoltageMeasurementProcedure {
        /// <summary>
        /// Holds the swept output-high level, bounded to -2..+2 V; Init resets it to the default
        /// V_OHp.
        /// </summary>
        protected VFValue m_LpVoh = new VFValue("V_OH", 1.0, -2.0, +2.0, UnitType.Voltage);

        public LpVohSensitivityProcedure(int procedureID, MipiChannelE testedChannel) : base(procedureID, testedChannel, "V_IH") {
            Name = "Test 2.1.1 V_IH Sensitivity " + ChannelName;
            this.Description = "This procedure test the LP Input High Voltage Sensitivity.";
        }

        public override bool OnCreate() {
            // Default sweep settings are 7 steps between 0.6 V and 1.2 V, used only outside
            // compliance mode.
            m_Steps.SetValueAndDefault(7);
            m_MinValue.SetValueAndDefault(0.6);
            m_MaxValue.SetValueAndDefault(1.2);

            m_TestHsBer = false;
            m_TestMode = MipiTestModeE.LP;

            if (!base.OnCreate()) {
                return false;
            }
            return true;
        }

        protected override bool Init() {
            m_TestMode = MipiTestModeE.LP;
            m_SingleScan = true;
            // The upper limit is not checked here; this override leaves m_TestMinLimit unchanged.
            m_TestMaxLimit = false;
            m_ComplianceHsPatternFile.Value = "";
            m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";
            m_LpVoh.Value = m_DefaultLevels.V_OHp;

            if (!base.Init()) {
                return false;
            }

            if (!Offline) {
                // When this check returns true, Init fails before the range is built; the check is
                // skipped when Offline.
                if (LevelsCalTablesOffline(ChannelName, true, true)) {
                    return false;
                }
            }

            if (((VFProduct)Product).ComplianceMode) {
                // The sweep descends from the spec's upper limit down to a fixed 0.6 V end.
                m_TestRange.Start = m_Spec.GetUpperLimit(new VFValue(0, UnitType.Voltage));
                m_TestRange.End = 0.6;
            }
            else {
                // Start and End are swapped relative to min and max, so with the defaults the
                // sweep runs from 1.2 V down to 0.6 V.
                m_TestRange.Start = m_MaxValue.Value;
                m_TestRange.End = m_MinValue.Value;
            }

            // Equal endpoints force a single-point sweep.
            if (m_TestRange.Start == m_TestRange.End) {
                m_TestRange.NumberOfSteps = 1;
            }
            else {
                m_TestRange.NumberOfSteps = m_Steps.Value;
            }

            double level;
            m_TestRange.GetFirst(out level);
            m_MeasValue.Value = level;
            StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue.ToString();

            return true;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo) {
            // The point is copied into m_LpVoh before base.Step so that SetLevels sees the current
            // value.
            m_LpVoh.Value = m_MeasValue.Value;

            if (!base.Step(sequenceStepInfo)) {
                return false;
            }

            return true;
        }

        protected override void SetLevels() {
            // Only V_OHp and V_OHn are changed from the default levels before they are applied
            // with the "All" target.
            MipiLevels levels = m_DefaultLevels;

            levels.V_OHp = m_LpVoh.Value;
            levels.V_OHn = m_LpVoh.Value;
            m_DPhyEditor.SetLevels("All", levels, true);
        }
    }
}
