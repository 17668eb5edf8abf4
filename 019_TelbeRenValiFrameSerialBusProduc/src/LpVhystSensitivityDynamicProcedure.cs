/*
 * Measures how much low-power interference a C-PHY receiver input tolerates before its bit error
 * rate exceeds the limit, first with the high level set to the tested VIH and then with the low
 * level set to the tested VIL. Init sets the levels for the VIH phase. Each Step applies one
 * interference amplitude, measures BER and raises the amplitude until a failure or the configured
 * maximum. NextStep, NextState and AddResults then switch to the VIL phase or close the test.
 * m_TestVIH, m_MeasValue and m_MaxPassed/m_MinFailed carry the phase, the current amplitude and
 * the limits found between these calls.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;
using System;
using System.Threading;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    public class LpVhystSensitivityDynamicProcedure : CPhyMeasurementProcedure
    {
        #region protected members

        /// <summary>
        /// Tested levels come in through SetParameter; the defaults of 0 V for both are rejected by
        /// the VIH &gt; VIL check in Init.
        /// </summary>
        protected VFValue m_VIH;
        protected VFValue m_VIL;
        /// <summary>
        /// VIHc and VILc are the opposite-side levels held fixed while the other side is tested.
        /// </summary>
        protected VFValue m_VIHc;
        protected VFValue m_VILc;
        protected VFValue m_StepSize;
        protected VFValue m_InterferenceAmplitude;
        /// <summary>
        /// Current peak interference amplitude, stepped from 0 up to m_InterferenceAmplitude in
        /// each phase.
        /// </summary>
        protected VFValue m_MeasValue;
        /// <summary>
        /// True during the VIH phase; AddResults clears it after the VIH results are recorded.
        /// </summary>
        protected bool m_TestVIH;
        protected CPhyLineE m_Line;

        #endregion

        #region ctors
        public LpVhystSensitivityDynamicProcedure(int procedureID, CPhyChannelE testedChannel, CPhyLineE line)
            : base (procedureID, testedChannel, "V_HYST")
        {

            m_VIH = new VFValue("Tested VIH", 0.0, UnitType.Voltage);
            m_VIL = new VFValue("Tested VIL", 0.0, UnitType.Voltage);
            m_VIHc = new VFValue("VIH during VIL test", 1.2, UnitType.Voltage);
            m_VILc = new VFValue("VIL during VIH test", 0.0, UnitType.Voltage);
            m_StepSize = new VFValue("Interference Step Size", 0.005, UnitType.Voltage);
            m_InterferenceAmplitude = new VFValue("Max Interference Amplitude", 0.1, UnitType.Voltage);
            m_MeasValue = new VFValue("Measured Value", 0.0, UnitType.Voltage);
            m_TestVIH = true;

            Name = "Test 2.1.3b V_HYST Sensitivity " + ChannelName + " " + line + " Dynamic";
            Description = "This procedure tests the LP Input Hysterisis Voltage Dynamic method.";
            m_Line = line;
        }
        #endregion

        #region overrides

        #region VFProcedure overrides methods
        public override bool OnCreate()
        {
            // These are set before base.OnCreate so they are already in place when the base runs.
            this.m_TestHsBer = false;
            this.m_TestMode = MipiTestModeE.LP;

            if (!base.OnCreate())
                return false;

            TableName = "V_HYST " + ChannelName + " " + m_Line + " Dynamic"; // this table will have the detailed info

            #region Test Limits
            // Both specs are fetched here but the return values are not used.
            Product.GetSpec("V_IH");
            Product.GetSpec("V_IL");
            #endregion

            // Only these six values are added as properties; the step-count property is hidden
            // because the sweep length comes from step size and amplitude.
            Properties.Add(m_StepSize);
            Properties.Add(m_InterferenceAmplitude);
            Properties.Add(m_VIH);
            Properties.Add(m_VILc);
            Properties.Add(m_VIL);
            Properties.Add(m_VIHc);
            m_Steps.Visibility = VFVisibilityE.NotVisible;
            return true;
        }

        protected override bool Init()
        {
            m_TestMode = MipiTestModeE.LP;
            m_TestMinLimit = true;
            m_TestMaxLimit = false;
            m_TestPassed = true;

            // external levels cal needed since BER will be measured
            // note: this only checks the stuff that is really needed
            if (CheckLevelsCalibrations(ChannelName, true, true).Count > 0)
            {
                base.Log(VFLogSeverityTypeE.Critical, "Missing levels calibration. Please run the levels calibrations first.");
                return false;
            }

            m_MeasValue.Value = 0;
            // Interference is zeroed so that base.Init runs with a clean signal.
            m_CPhyPatternGenerator.SetLPInterference(m_Line, m_MeasValue.Value);

            CPhyLevels saveLevels = m_DefaultLevels;
            CPhyLevels testLevels = m_DefaultLevels;
            testLevels.V_LPLowA = m_VILc.Value;
            testLevels.V_LPLowB = m_VILc.Value;
            testLevels.V_LPLowC = m_VILc.Value;
            testLevels.V_LPHighA = m_VIHc.Value;
            testLevels.V_LPHighB = m_VIHc.Value;
            testLevels.V_LPHighC = m_VIHc.Value;
            // base.Init runs with these compliance levels as m_DefaultLevels, and the saved levels
            // are put back on both its success and failure paths.
            m_CPhyPatternGenerator.SetLevels("All", testLevels, true);
            m_DefaultLevels = testLevels;
            m_TestVIH = true;

            if (!base.Init())
            {
                m_DefaultLevels = saveLevels;

                return false;
            }

            m_DefaultLevels = saveLevels;

            // This also catches values that were never set, since both tested levels default to 0
            // V.
            if (m_VIH.Value <= m_VIL.Value)
            {
                AutoResetEvent autoEvent = new AutoResetEvent(false);
                VFSynchronizedUserActionForm messageForm = new VFSynchronizedUserActionForm(autoEvent);
                messageForm.SetText("Mimimum VIH smaller than maximum VIL or values not set, please check given values.");
                messageForm.SetTitle("Error");
                messageForm.SetButtonText("OK");
                messageForm.ShowDialog();
                return false;
            }

            m_TestPassed = true;
            // Only the high levels change to the tested VIH; the low levels stay at VILc from the
            // earlier setup.
            testLevels.V_LPHighA = m_VIH.Value;
            testLevels.V_LPHighB = m_VIH.Value;
            testLevels.V_LPHighC = m_VIH.Value;
            m_CPhyPatternGenerator.SetLevels("All", testLevels, true);
            m_ComplianceMode = Product.ComplianceMode;
            GenerateStepMessage();
            // NaN marks that no amplitude has passed yet in this phase.
            m_MaxPassed = double.NaN;
            m_MinPassed = double.NaN;

            return true;
        }

        /// <summary>
        /// Builds the progress text from the current phase and amplitude, so it is rebuilt every
        /// time either one changes.
        /// </summary>
        void GenerateStepMessage()
        {
            this.StepMessage = "Testing ";

            if (m_TestVIH)
                StepMessage += "VHYST-VIH with ";
            else
                StepMessage += "VHYST-VIL with ";

            StepMessage += m_MeasValue.ToString();
            StepMessage += " (pk) interference";
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            // Step must be called from the base class
            if (!base.Step(sequenceStepInfo))
                return false;

            Result.Value = ProcedureResultType.Incomplete;

            if (Abort)
                return true;

            // divided by two because we are on the half voltage
            m_CPhyPatternGenerator.SetLPInterference(m_Line, m_MeasValue.Value / 2);

            double testBer = TestBer(m_BerLimit.Value, StepMessage, true);

            // A result above 1 is the pattern-error case. At 0.05 V or less it counts as a pass
            // (0). Above that it becomes 0.5, which counts as a failure whenever the BER limit is
            // below 0.5.
            if (testBer > 1)        // pattern error read in VFCphyProduct, this might be a problem, try again
            {
                if (m_MeasValue.Value <= 0.05)
                    testBer = 0;
                else
                    testBer = 0.5;                  // send pattern error over dual actuator so that all tests are retaken as soon one throws an error
            }

            if (testBer <= m_BerLimit.Value)
            {
                // Each pass raises the recorded maximum because amplitudes only increase within a
                // phase.
                m_MaxPassed = m_MeasValue.Value;

                if (NextStep(true))
                    FireNextStepRequest();
                else
                    AddResults();
            }
            else
            {
                // The first failure ends the phase, so this is the lowest failing amplitude.
                m_MinFailed = m_MeasValue.Value;

                if (NextStep(false))
                    FireNextStepRequest();
                else
                {
                    AddResults();
                    // After a failure the passed value is reset and the message rebuilt, because
                    // m_TestVIH is now false and the VIL phase starts from scratch.
                    m_MaxPassed = double.NaN;
                    GenerateStepMessage();
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only when another amplitude should be tried in the same phase. Otherwise it
        /// calls NextState and returns false, and Step then records results through AddResults.
        /// </summary>
        protected virtual bool NextStep(bool previousTestResult)
        {
            if (previousTestResult)
            {
                // Rounding to 4 digits keeps accumulated floating-point error from adding an extra
                // step. With 0.005 V steps and 0.1 V maximum, passes run through 0, 0.005 … 0.1,
                // which is 21 amplitudes.
                if (Math.Round(m_MeasValue.Value, 4) < m_InterferenceAmplitude.Value)
                {
                    m_MeasValue += m_StepSize;
                    GenerateStepMessage();
                    return true;
                }
                NextState();
            }
            else
            {
                NextState();
            }
            return false;
        }

        /// <summary>
        /// Runs before AddResults, while m_TestVIH is still true during the VIH phase. It sets up
        /// the VIL phase and requests its first step. In the VIL phase it returns at once, so the
        /// sequence ends.
        /// </summary>
        protected virtual void NextState()
        {
            if (!m_TestVIH)     // only do VIL if VIH was tested
                return;

            m_MeasValue.Value = 0;
            // levels for VIL test
            CPhyLevels testLevels = m_DefaultLevels;
            testLevels.V_LPLowA = m_VIL.Value;
            testLevels.V_LPLowB = m_VIL.Value;
            testLevels.V_LPLowC = m_VIL.Value;

            m_CPhyPatternGenerator.SetLevels("All", testLevels, true);

            GenerateStepMessage();
            FireNextStepRequest();
        }

        protected virtual void AddResults()
        {
            // The VIH branch logs its limits and marks a failure early. Only the VIL branch sets
            // the final verdict and writes the pass/fail result.
            if (m_TestVIH)
            {
                m_TestVIH = false;

                AddEntry(m_TableName, "Max Passed Interference VIH", m_MaxPassed);
                AddEntry(m_TableName, "Min Failed Interference VIH", m_MinFailed);

                // When nothing passed, m_MaxPassed is NaN; the comparison is false and no failure
                // is set here.
                if (Math.Round(m_MaxPassed, 3) < Product.GetSpec("V_HYST").MinAbsolute.Value)
                {
                    Result.Value = ProcedureResultType.Failed;
                    return;
                }
            }
            else
            {
                AddEntry(m_TableName, "Max Passed Interference VIL", m_MaxPassed);
                AddEntry(m_TableName, "Min Failed Interference VIL", m_MinFailed);

                // A NaN maximum (nothing passed) makes this false, so the phase fails. Rounding to
                // 3 digits means, for example, 0.0249 V becomes 0.025 V before comparison.
                if (Math.Round(m_MaxPassed, 3) >= Product.GetSpec("V_HYST").MinAbsolute.Value && Result.Value != ProcedureResultType.Failed)
                {
                    m_TestPassed = true;
                    Result.Value = ProcedureResultType.Passed;
                }
                else
                {
                    m_TestPassed = false;
                    Result.Value = ProcedureResultType.Failed;
                }
                AddEntry(m_TableName, "Min Spec", (Product.GetSpec("V_HYST").MinAbsolute.Value));
                AddResult(m_TableName, m_TestPassed);
            }
        }

        protected override bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = Name;
            // Column names must exactly match the names used in AddResults.
            m_GraphTable.AddFurtherColumn("Max Passed Interference VIH", UnitType.Voltage, -3, 0, 12, true);
            m_GraphTable.AddFurtherColumn("Min Failed Interference VIH", UnitType.Voltage, -3, 0, 12, true);
            m_GraphTable.AddFurtherColumn("Max Passed Interference VIL", UnitType.Voltage, -3, 0, 12, true);
            m_GraphTable.AddFurtherColumn("Min Failed Interference VIL", UnitType.Voltage, -3, 0, 12, true);
            m_GraphTable.AddFurtherColumn("Min Spec", UnitType.Voltage, -3, 0, 12, true);
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Accepts only "V_IH" or "V_IL" and throws for any other name; the value also becomes the
        /// property default.
        /// </summary>
        internal void SetParameter(string paramName, double value)
        {
            switch (paramName)
            {
                case "V_IH":
                    m_VIH.SetValueAndDefault(value);
                    break;
                case "V_IL":
                    m_VIL.SetValueAndDefault(value);
                    break;
                default:
                    throw new Exception("Wrong parameter");
            }
        }

        protected override bool CleanUp(bool sequenceComplete)
        {
            // Puts back the default levels and zeroes interference on line C before the base
            // cleanup runs.
            m_CPhyPatternGenerator.SetLevels("All", m_DefaultLevels, true);
            m_CPhyPatternGenerator.SetLPInterference(CPhyLineE.C, 0);

            return base.CleanUp(sequenceComplete);
        }

        #endregion
    }
}
