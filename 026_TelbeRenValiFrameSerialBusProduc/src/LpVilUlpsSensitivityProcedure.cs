/*
 * Runs an ultra-low-power sensitivity sweep in which a low voltage is driven on the outputs and
 * stepped across a range. Init builds that range and seeds m_MeasValue with its first point.
 * Before delegating to base.Step, each Step copies the current point into m_LpVil. SetLevels then
 * writes m_LpVil into both the positive and negative output-low levels.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi {
    public class LpVilUlpsSensitivityProcedure : MipiVoltageMeasurementProcedure {
        /// <summary>
        /// Holds the swept output-low level, bounded to -2..+2 V.
        /// </summary>
        protected VFValue m_LpVil = new VFValue("V_IL-ULPS", 0.0, -2.0, +2.0, UnitType.Voltage);

        public LpVilUlpsSensitivityProcedure(int procedureID, MipiChannelE testedChannel) : base(procedureID, testedChannel, "V_IL-ULPS") {
            Name = "Test 2.1.3 V_ILULPS Sensitivity " + ChannelName;
            this.Description = "This procedure test the LP Input Ultra Low Voltage Sensitivity.";
        }

        public override bool OnCreate() {
            // Default sweep settings are 5 steps from 0.0 V to 0.4 V; Init uses them only outside
            // compliance mode.
            m_Steps.SetValueAndDefault(5);
            m_MinValue.SetValueAndDefault(0.0);
            m_MaxValue.SetValueAndDefault(0.4);

            m_TestMode = MipiTestModeE.ULP;

            if (!base.OnCreate()) {
                return false;
            }
            return true;
        }

        protected override bool Init() {
            m_SingleScan = true;
            // Only the upper limit is checked for this parameter, not the lower one.
            m_TestMaxLimit = true;
            m_TestMinLimit = false;
            m_TestHsBer = false;
            m_ComplianceHsPatternFile.Value = "";
            m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";
            m_LpVil.Value = 0.0;
            m_PatternMode = MipiModeE.Alt8B8B;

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
                // In compliance mode, m_MinValue and m_MaxValue are ignored and the sweep runs
                // from 0 V up to the spec's upper limit.
                m_TestRange.Start = 0.0;
                m_TestRange.End = m_Spec.GetUpperLimit(new VFValue(0, UnitType.Voltage));
            }
            else {
                m_TestRange.Start = m_MinValue.Value;
                m_TestRange.End = m_MaxValue.Value;
            }

            // Equal endpoints force a single-point sweep whatever m_Steps holds.
            if (m_TestRange.Start == m_TestRange.End) {
                m_TestRange.NumberOfSteps = 1;
            }
            else {
                m_TestRange.NumberOfSteps = m_Steps.Value;
            }

            double level;
            // The first range point seeds m_MeasValue and the step message.
            m_TestRange.GetFirst(out level);
            m_MeasValue.Value = level;
            StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue.ToString();

            return true;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo) {
            // The sweep point must be copied into m_LpVil before base.Step, because SetLevels
            // reads it from there.
            m_LpVil.Value = m_MeasValue.Value;

            if (!base.Step(sequenceStepInfo)) {
                return false;
            }

            return true;
        }

        protected override void SetLevels() {
            // Only V_OLp and V_OLn are changed from the defaults, both to the same swept value,
            // before the levels are applied with the "All" target.
            MipiLevels levels = m_DefaultLevels;

            levels.V_OLp = m_LpVil.Value;
            levels.V_OLn = m_LpVil.Value;
            m_DPhyEditor.SetLevels("All", levels, true);
        }

        protected override bool CleanUp(bool sequenceComplete) {
            return base.CleanUp(sequenceComplete);
        }
    }
}
