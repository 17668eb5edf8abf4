/*
 * Runs a manual, operator-in-the-loop sweep of the LP contention detector thresholds in three
 * phases tracked by m_StepType: LP11, then LP11 with an HS amplitude, then LP00. Init applies the
 * starting levels and asks the operator to drive the DUT. Each Step applies the current levels,
 * asks whether the contention event fired, and records the level the scope measured, or a
 * simulated level when the scope is offline. NextStep either moves the level by one step and lets
 * Step request another call, or returns false. NextState then scores the phase against the product
 * specs, writes a table row, resets the levels for the next phase and prompts the operator again.
 */
using System;
using System.Threading;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;


namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    internal class LpBTAManualProcedure : MipiMeasurementProcedure
    {
        /// <summary>
        /// Timings sent to the editor by InitAndSetTimingToMinimum, with Mode forced to SYNC_HS.
        /// </summary>
        protected MipiTimings m_Timings;
        /// <summary>
        /// Pattern mode saved in OnCreate before it is overwritten with SYNC_HS, and restored in
        /// CleanUp.
        /// </summary>
        protected MipiModeE m_DefaultMode;
        /// <summary>
        /// Steps taken within the current phase. NextStep increments it before NextState reads it,
        /// and NextState resets it to 0.
        /// </summary>
        protected int m_StepCount;
        /// <summary>
        /// Phase index: 0 is LP11, 1 is LP11 + HS, and 2 or more is LP00. GenerateStepMessage,
        /// NextStep and NextState all branch on it.
        /// </summary>
        protected int m_StepType;
        /// <summary>
        /// Working copy of the levels. NextStep moves it by one step at a time and pushes it to the
        /// editor, and NextState resets it for each phase.
        /// </summary>
        protected MipiLevels m_Levels;

        /// <summary>
        /// Gap between the last two measured levels. When offline, it is first set to 0.9 times the
        /// configured step size.
        /// </summary>
        protected double m_RealStepSize;
        /// <summary>
        /// Level measured at the latest step of the current phase. A value of 0 means no sample
        /// yet, so Step skips the step-size update on the first sample of each phase.
        /// </summary>
        private double m_RealLevel;

        #region Constructors

        protected VFValue m_StartOffset = new VFValue("Initial Offset Voltage", 1.00, UnitType.Voltage);
        protected VFValue m_OffsetStepSize =
            new VFValue("Offset Voltage Step Size", 0.02, UnitType.Voltage);
        /// <summary>
        /// Upper and lower limits on the measured level, checked by NextStep: the LP00 sweep stops
        /// above the maximum and the LP11 sweeps stop below the minimum.
        /// </summary>
        protected VFValue m_MaxOffset =
            new VFValue("Maximum Offset Voltage", 0.5, UnitType.Voltage);
        protected VFValue m_MinOffset =
            new VFValue("Minimum Offset Voltage", 0.5, UnitType.Voltage);
        protected VFValue m_HsAmplitude =
            new VFValue("HS Amplitude", 0.2, UnitType.Voltage);

        /// <summary>
        /// The base class receives a fixed "T_Clk-Miss" string alongside the procedure ID and
        /// channel.
        /// </summary>
        public LpBTAManualProcedure(int procedureID, MipiChannelE testedChannel) :
            base(procedureID, testedChannel, "T_Clk-Miss")
        { }

        #endregion

        #region Initialization, Setup and Cleanup

        public override bool OnCreate()
        {
            if (!base.OnCreate())
                return false;

            // The mode is saved before it is overwritten, so CleanUp can put back the value the
            // base class set.
            m_DefaultMode = m_PatternMode;
            m_PatternMode = MipiModeE.SYNC_HS;

            m_TestMode = MipiTestModeE.HS;
            Name = "Test 2.1.8 LP CD Thresholds";
            Description = "Verify that the LP Contention Detector detects the proper high and low contention voltage thresholds.";

            InitAndSetTimingToMinimum();

            m_Steps.Visibility = VFVisibilityE.Editable;
            m_BerLimit.Visibility = VFVisibilityE.Editable;

            // SetValueAndDefault on the next line replaces this value, so both the value and the
            // default end up as ChannelName + "BTA".
            m_SetupFile.Value = ChannelName;
            m_SetupFile.SetValueAndDefault(ChannelName + "BTA");

            // The five sweep parameters are exposed to the user as properties in this order.
            Properties.Add(m_StartOffset);
            Properties.Add(m_OffsetStepSize);
            Properties.Add(m_MinOffset);
            Properties.Add(m_MaxOffset);
            Properties.Add(m_HsAmplitude);

            m_Levels = m_DefaultLevels;

            return true;
        }

        /// <summary>
        /// Resets the per-run state and applies the starting LP11 levels before the first Step. It
        /// returns false when the base Init fails or the levels can't be applied.
        /// </summary>
        protected override bool Init()
        {
            m_TestPassed = true;
            m_StepType = 0;
            // These are sentinels meaning no trigger has been recorded yet. A phase-0 sweep that
            // never triggers keeps m_MaxPassed at -1000, which NextState then fails and reports
            // with "First Triggered" as not applicable.
            m_MaxPassed = -1000;
            m_MinPassed = 1000;
            m_RealLevel = 0;

            // The pattern file names are assigned before base.Init() runs, so they are already in
            // place during that call.
            m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
            m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";

            if (!base.Init())
                return false;

            m_ComplianceMode = ((VFProduct)Product).ComplianceMode;

            StopSystems();

            m_Levels = m_DefaultLevels;
            // Phase 0 starts with both LP high levels at the initial offset, and NextStep lowers
            // them from there.
            m_Levels.V_OHn = m_StartOffset.Value;
            m_Levels.V_OHp = m_StartOffset.Value;
            m_DPhyEditor.SetLevels("All", m_Levels, true);

            InitDso();

            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Levels couldn't be applied");
                return false;
            }

            GenerateStepMessage();
            Result.Value = ProcedureResultType.Incomplete;

            // Ask the user to drive a LP11 state
            AutoResetEvent resetEvent = new AutoResetEvent(false);
            VFSynchronizedUserActionForm form = new VFSynchronizedUserActionForm(resetEvent);
            form.SetText("Drive a LP-11 state with the DUT");
            form.SetTitle("User action required");
            form.SetButtonText("Ok");
            // ShowDialog is modal, so Init does not return until the operator confirms the DUT is
            // driving LP-11.
            form.ShowDialog();

            return true;
        }


        /// <summary>
        /// Resets the scope and sets a window two LP periods per division wide. For example, an LP
        /// frequency of 10 MHz gives 2.0 / 10e6 = 0.2 µs per division. It also selects waveform
        /// histograms and clears the display.
        /// </summary>
        private void InitDso()
        {
            m_Dso.Reset();
            double hsFreq = Product.DefaultTiming.HsFrequency;
            double lpFreq = Product.DefaultTiming.LpFrequency;
            VFTriggerEdgeSetup trigSetup = new VFTriggerEdgeSetup(Station.ScopeTriggerSource,
                DsoTriggerSlopeE.POSitive);
            m_Dso.SetTimeBaseScale(2.0/lpFreq);
            m_Dso.SetTimeBasePosition(0.5e-6);
            m_Dso.SetSampling(40e3, 10e9);
            m_Dso.SetHistogramMode(HistogramModeE.WAVeforms);
            m_Dso.ClearDisplay();
        }

        /// <summary>
        /// Builds the DUT timings and sends them to the editor. In compliance mode each timing is
        /// taken at its spec minimum. Otherwise the product defaults are kept.
        /// </summary>
        private void InitAndSetTimingToMinimum()
        {
            MipiTimings temp = Product.DefaultTiming;

            VFSpecification specHSPre = ((VFProduct)Product).GetSpec("T_HS-Prepare");
            VFSpecification specHSPreAndZero = ((VFProduct)Product).GetSpec("T_HS-Prepare+Zero");
            VFSpecification specHSSkip = ((VFProduct)Product).GetSpec("T_HS-Skip");
            VFSpecification specHSTrail = ((VFProduct)Product).GetSpec("T_HS-Trail");
            VFSpecification specCLKPre = ((VFProduct)Product).GetSpec("T_Clk-Pre");
            VFSpecification specCLKPre2 = ((VFProduct)Product).GetSpec("T_Clk-Prepare");
            VFSpecification specCLKPre3 = ((VFProduct)Product).GetSpec("T_Clk-Prepare+Zero");
            VFSpecification specCLKTrail = ((VFProduct)Product).GetSpec("T_Clk-Trail");
            VFSpecification specCLKPost = ((VFProduct)Product).GetSpec("T_Clk-Post");
            VFSpecification specEOT = ((VFProduct)Product).GetSpec("T_EOT");
            VFSpecification specInit = ((VFProduct)Product).GetSpec("T_Init");
            VFSpecification specWakeUp = ((VFProduct)Product).GetSpec("T_WakeUp");

            // If the compliance mode is on, change the timings to the minimum timings according 
            // to the standard.
            if (((VFProduct)Product).ComplianceMode)
            {
                // The first entry of the product's HS frequency list sets the rate used to convert
                // relative minimums.
                temp.HsFrequency = (double)Product.HsFrequencies.Value[0];
                temp.LpFrequency = Product.LpFrequency.Value;

                // Change all the timings to their minimum levels, according to the specs.
                temp.T_ClockPost = specCLKPost.MinAbsolute.Value + specCLKPost.MinRelative.Value / temp.HsFrequency;
                temp.T_ClockPre = specCLKPre.MinRelative.Value / temp.HsFrequency;
                temp.T_ClockPrepare = specCLKPre2.MinAbsolute.Value;
                temp.T_ClockTrail = specCLKTrail.MinAbsolute.Value;
                // Zero times are derived as the combined Prepare+Zero minimum minus the Prepare
                // minimum, so Prepare plus Zero equals the combined spec minimum.
                temp.T_ClockZero = specCLKPre3.MinAbsolute.Value - temp.T_ClockPrepare;
                temp.T_HsPrepare = specHSPre.MinAbsolute.Value + specHSPre.MinRelative.Value / temp.HsFrequency;
                temp.T_HsTrail = specHSTrail.MinAbsolute.Value + specHSTrail.MinRelative.Value / temp.HsFrequency;
                temp.T_HsZero = specHSPreAndZero.MinAbsolute.Value + specHSPreAndZero.MinRelative.Value / temp.HsFrequency - temp.T_HsPrepare;
            }
            else
            {
                temp = Product.DefaultTiming;
            }


            // Set the local variable and set the timings that will be sent to the ASIC.
            m_Timings = temp;
            m_Timings.Mode = MipiModeE.SYNC_HS; 
            
            m_DPhyEditor.SetTimings(temp);
        }


        /// <summary>
        /// Creates the result table with one row per phase: the test name, the first triggered
        /// level, the last non-triggered level, and the spec bounds. A single pass/fail column
        /// covers all Y values. It returns false if the table data can't be initialized.
        /// </summary>
        protected override bool InitGraphTable()
        {
            TableName = "LP CD Contention Thresholds M";
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = Description;
            m_GraphTable.AddFurtherColumn("Test", 16, true);
            m_GraphTable.AddFurtherColumn("First Triggered", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Last Not Triggered", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Min Spec", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Max Spec", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;
            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }
            AttachViewer(false);
            return true;
        }


        #endregion

        #region Test Procedures

        /// <summary>
        /// Handles one sweep point. It applies the levels, asks the operator whether contention
        /// fired, measures the level, updates the pass bounds, and then either requests another
        /// Step or closes the phase through NextState.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            // When aborted, Step returns true without applying levels or prompting.
            if (Abort)
            {
                return true;
            }

            m_DPhyEditor.SetLevels("All", m_Levels, true);
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Levels couldn't be applied");
                return false;
            }

            // Ask the user if the contention event was triggered
            m_SynchronizedUserDecisionForm = new VFSynchronizedUserDecisionForm(SynchronizedUserDecisionDialog_ButtonPressed);
            m_SynchronizedUserDecisionForm.SetTitle("D-Phy Test DUT");
            m_SynchronizedUserDecisionForm.SetOkButtonText("&Yes");
            m_SynchronizedUserDecisionForm.SetNotOkButtonText("&No");
            m_SynchronizedUserDecisionForm.SetText("Was the contention event triggered?");
            // Cleared first, so a form closed without an answer does not reuse an earlier one.
            m_PressedButton = ButtonE.None;
            // The button the operator pressed is read from m_PressedButton once this modal dialog
            // returns.
            m_SynchronizedUserDecisionForm.ShowDialog();

            bool result = false;
            
            double triggeredOffset = 0;

            // The scope's offline state chooses between a measured level and a simulated one.
            if (!m_Dso.Offline)
            {
                triggeredOffset = MeasureLevel(2, m_Levels.V_OHp, -1e-7, 1e-7);
            }
            else
            {
                // Offline levels are simulated with 90% of the configured step. With a start of
                // 1.00 and a step of 0.02, the real step is 0.018, and step 3 of an LP11 phase
                // gives 1.00 - 3 × 0.018 = 0.946.
                m_RealStepSize = m_OffsetStepSize.Value * 0.9;
                if (m_StepType < 2)
                {
                    triggeredOffset = m_StartOffset.Value - m_StepCount * m_RealStepSize;
                }
                else
                {
                    // triggeredOffset is still 0 here, so the LP00 simulation reduces to 0.03 +
                    // count × step. For example, step 3 gives 0.03 + 0.054 = 0.084.
                    triggeredOffset = (triggeredOffset * 0.9 + 0.03) + (m_StepCount * m_RealStepSize);
                }
            }


            // If the contention event was triggered, the threshold is found: go to the next state
            if (m_PressedButton == ButtonE.Green)
            {
                // When the first point already triggers, there is no earlier level, so both bounds
                // take the level just measured.
                if (m_StepCount == 0)
                {
                    m_MaxPassed = triggeredOffset;
                    m_MinPassed = triggeredOffset;
                }
                else
                {
                    if (m_StepType < 2)
                    {
                        // m_RealLevel still holds the previous point's level here, so the bound
                        // records the last level that did not trigger. The triggered level itself
                        // is stored in m_RealLevel just below.
                        m_MaxPassed = m_RealLevel;
                    }
                    else
                    {
                        m_MinPassed = m_RealLevel;
                    }
                }
                result = true;
            }
            // If the contention event was not triggered, go on to the next level
            else if (m_PressedButton == ButtonE.Red)
            {
                // A dialog closed without Yes or No also leaves result false, so the sweep
                // continues as though No had been pressed.
                result = false;
            }

            // The step size is updated from the last two levels only when a previous sample exists
            // in this phase.
            if (m_RealLevel != 0)
            {
                m_RealStepSize = System.Math.Abs(m_RealLevel - triggeredOffset);
            }
            m_RealLevel = triggeredOffset;

            // If next step was successfully prepared
            if (NextStep(result))
            {
                FireNextStepRequest();
            }
            // If not, go to the next step
            else
            {
                NextState();
            }

            // The message is regenerated after any phase change, so it describes the phase that
            // will run next.
            GenerateStepMessage();

            return true;
        }

        /// <summary>
        /// Increments the step count, then moves the levels by one configured step when the
        /// previous point did not trigger. A triggered point, or any phase index above 2, returns
        /// false.
        /// </summary>
        private bool NextStep(bool prevResult)
        {  
            m_StepCount++;

            if (m_StepType < 2 && prevResult == false)
            {
                // LP11 phases lower both high levels. The level is already lowered even when the
                // check below ends the phase, and NextState then resets it.
                m_Levels.V_OHn -= m_OffsetStepSize.Value;
                m_Levels.V_OHp -= m_OffsetStepSize.Value;

                // Step changes if are in the expected range
                if (m_RealLevel >= m_MinOffset.Value &&
                    m_Levels.V_OHp > m_Levels.V_OLp)
                {
                    m_DPhyEditor.SetLevels("All", m_Levels, true);
                }
                else
                {
                    return false;
                }
                return true;
            }
            else if (m_StepType == 2 && prevResult == false)
            {
                // The LP00 phase raises both low levels, and continues while the measured level
                // stays at or below the maximum offset.
                m_Levels.V_OLn += m_OffsetStepSize.Value;
                m_Levels.V_OLp += m_OffsetStepSize.Value;

                if (m_RealLevel <= m_MaxOffset.Value)
                {
                    m_DPhyEditor.SetLevels("All", m_Levels, true);
                }
                else
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the level being swept: the high level in the LP11 phases and the low level in the
        /// LP00 phase.
        /// </summary>
        private void GenerateStepMessage()
        {
            if (m_StepType == 0)
            {
                StepMessage = "Testing LP11 Set Offset = " + m_Levels.V_OHp;
            }
            else if (m_StepType == 1)
            {
                StepMessage = "Testing LP11 + HS Set Offset = " + m_Levels.V_OHp;
            }
            else
            {
                StepMessage = "Testing LP00 Set Offset = " + m_Levels.V_OLp;
            }
        }
        /// <summary>
        /// Closes the current phase. It scores the phase, adds its table row and folds it into
        /// Result. For phases 0 and 1 it then sets up the next phase and prompts the operator. The
        /// final phase requests no further step.
        /// </summary>
        private void NextState()
        {
            if (m_StepType == 0)
            {
                m_StepType++;

                m_Spec = ((VFProduct)Product).GetSpec("V_IL");
                double specVIH = ((VFProduct)Product).GetSpec("V_IH").MinAbsolute.Value;
                // LP11 passes only when the last non-triggered level lies between the V_IL maximum
                // and the V_IH minimum, inclusive.
                if (m_MaxPassed < m_Spec.MaxAbsolute.Value || m_MaxPassed > specVIH)
                {
                    m_TestPassed = false;
                }
                else
                {
                    m_TestPassed = true;
                }

                // Add parameters to graph table
                AddEntry(m_TableName, "Test", "LP11");
                // A recorded trigger is assumed when m_MaxPassed is positive. Otherwise "First
                // Triggered" is not applicable and the last measured level is reported as not
                // triggered.
                if (m_MaxPassed > 0)
                {
                    AddEntry(m_TableName, "First Triggered", m_RealLevel);

                    // A trigger on the very first point leaves m_StepCount at 1, so there is no
                    // earlier non-triggered level to report.
                    if (m_StepCount > 1)
                    {
                        AddEntry(m_TableName, "Last Not Triggered", m_MaxPassed);
                    }
                    else
                    {
                        AddEntry(m_TableName, "Last Not Triggered", VFNumber.NotApplicable);
                    }
                }
                else
                {
                    AddEntry(m_TableName, "First Triggered", VFNumber.NotApplicable);
                    AddEntry(m_TableName, "Last Not Triggered", m_RealLevel);
                }
                AddEntry(m_TableName, "Min Spec", m_Spec.MaxAbsolute.Value); // Min spec = Maximum Tollerable
                AddEntry(m_TableName, "Max Spec", specVIH); // Max spec = Minimum Allowed Logic High
                AddResult(m_TableName, m_TestPassed);

                // Reset levels and step size
                m_Levels.V_OHn = m_StartOffset.Value;
                m_Levels.V_OHp = m_StartOffset.Value;
                // Phase 1 repeats the LP11 sweep from the start offset, with the HS amplitude
                // applied to both differential levels.
                m_Levels.V_ODn = m_HsAmplitude.Value;
                m_Levels.V_ODp = m_HsAmplitude.Value;

                if (m_TestPassed)
                {
                    Result.Value = ProcedureResultType.Passed;
                }
                else
                {
                    Result.Value = ProcedureResultType.Failed;
                }

                // m_RealLevel is cleared so the first sample of the next phase does not compute a
                // step size from the old phase. m_MaxPassed restarts at 0.0 rather than -1000.
                m_RealStepSize = 0.0;
                m_MaxPassed = 0.0;
                m_RealLevel = 0.0;

                // Another Step is requested before the new levels are applied and the operator is
                // prompted for the next phase.
                FireNextStepRequest();
                m_DPhyEditor.SetLevels("All", m_Levels, true);
                Apply();
                // Ask the user to drive a LP11 + HS state
                AutoResetEvent resetEvent = new AutoResetEvent(false);
                VFSynchronizedUserActionForm form = new VFSynchronizedUserActionForm(resetEvent);
                form.SetText("Drive a LP-11 state with the DUT");
                form.SetTitle("User action required");
                form.SetButtonText("Ok");
                form.ShowDialog();
            }
            else if (m_StepType == 1)
            {
                m_StepType++;

                m_Spec = ((VFProduct)Product).GetSpec("V_IL");
                double specVIH = ((VFProduct)Product).GetSpec("V_IH").MinAbsolute.Value;
                if (m_MaxPassed < m_Spec.MaxAbsolute.Value || m_MaxPassed > specVIH)
                {
                    m_TestPassed = false;
                }
                else
                {
                    m_TestPassed = true;
                }

                // Add parameters to graph table
                AddEntry(m_TableName, "Test", "LP11 + HS");
                // In this phase m_MaxPassed restarts at 0.0, so a sweep with no trigger goes to
                // the not-applicable branch.
                if (m_MaxPassed > 0)
                {
                    AddEntry(m_TableName, "First Triggered", m_RealLevel);

                    if (m_StepCount > 1)
                    {
                        AddEntry(m_TableName, "Last Not Triggered", m_MaxPassed);
                    }
                    else
                    {
                        AddEntry(m_TableName, "Last Not Triggered", VFNumber.NotApplicable);
                    }
                }
                else
                {
                    AddEntry(m_TableName, "First Triggered", VFNumber.NotApplicable);
                    AddEntry(m_TableName, "Last Not Triggered", m_RealLevel);
                }
                AddEntry(m_TableName, "Min Spec", m_Spec.MaxAbsolute.Value); // Min spec = Maximum Tollerable
                AddEntry(m_TableName, "Max Spec", specVIH); // Max spec = Minimum Allowed Logic High
                AddResult(m_TableName, m_TestPassed);


                StopSystems();
                // Systems are stopped before the LP00 sequence and default SYNC_HS timings are
                // loaded for the last phase.
                LoadSequenceFromAnyFile("LP00.seq", false);

                MipiTimings timings = Product.DefaultTiming;
                timings.Mode = MipiModeE.SYNC_HS;
                m_DPhyEditor.SetTimings(timings);

                // LP00 sweeps the low levels upward from 0.0, with the high levels held at 1.0.
                m_Levels.V_OHn = 1.0;
                m_Levels.V_OHp = 1.0;
                m_Levels.V_OLn = 0.0;
                m_Levels.V_OLp = 0.0;

                // Result stays Passed only if this phase passed and every earlier phase did too.
                if (m_TestPassed && ((ProcedureResultType)Result.Value).Equals(ProcedureResultType.Passed))
                {
                    Result.Value = ProcedureResultType.Passed;
                }
                else
                {
                    Result.Value = ProcedureResultType.Failed;
                }

                // -10 marks that LP00 has not triggered yet. The final branch treats it as a
                // failure and reports "First Triggered" as not applicable.
                m_MinPassed = -10;
                m_RealStepSize = 0.0;
                m_RealLevel = 0.0;

                FireNextStepRequest();
                m_DPhyEditor.SetLevels("All", m_Levels, true);
                Apply();
                // Ask the user to drive a LP00 state
                AutoResetEvent resetEvent = new AutoResetEvent(false);
                VFSynchronizedUserActionForm form = new VFSynchronizedUserActionForm(resetEvent);
                form.SetText("Drive a LP-00 state with the DUT");
                form.SetTitle("User action required");
                form.SetButtonText("Ok");
                form.ShowDialog();
            }
            else
            {
                m_Spec = ((VFProduct)Product).GetSpec("V_ILCD");
                double specVIHCD = ((VFProduct)Product).GetSpec("V_IHCD").MinAbsolute.Value;
                // LP00 is checked against the contention-detector limits V_ILCD and V_IHCD, not
                // V_IL and V_IH. It fails as well when no level triggered (m_MinPassed still -10).
                if (m_MinPassed == -10 || m_RealLevel < m_Spec.MaxAbsolute.Value || m_MinPassed > specVIHCD)
                {
                    m_TestPassed = false;
                }
                else
                {
                    m_TestPassed = true;
                }

                // Add parameters to graph table
                AddEntry(m_TableName, "Test", "LP00");
                if (m_MinPassed != -10)
                {
                    AddEntry(m_TableName, "First Triggered", m_RealLevel);
                }
                else
                {
                    AddEntry(m_TableName, "First Triggered", VFNumber.NotApplicable);
                }

                if (m_StepCount > 1)
                {
                    AddEntry(m_TableName, "Last Not Triggered", m_MinPassed);
                }
                else
                {
                    AddEntry(m_TableName, "Last Not Triggered", VFNumber.NotApplicable);
                }
                // The lower bound is compared with m_RealLevel, the first triggered level, while
                // the upper bound is compared with m_MinPassed.
                AddEntry(m_TableName, "Min Spec", m_Spec.MaxAbsolute.Value); // Min spec = Maximum Tollerable
                AddEntry(m_TableName, "Max Spec", specVIHCD); // Max spec = Minimum Allowed Logic High
                AddResult(m_TableName, m_TestPassed);

                if (m_TestPassed && ((ProcedureResultType)Result.Value).Equals(ProcedureResultType.Passed))
                {
                    Result.Value = ProcedureResultType.Passed;
                }
                else
                {
                    Result.Value = ProcedureResultType.Failed;
                }
            }
            // Every branch ends by restarting the step count, so the next phase counts from 0.
            m_StepCount = 0;
        }

        #endregion

        /// <summary>
        /// Stops the systems before the base cleanup runs, then restores the pattern mode saved in
        /// OnCreate. It returns the base result.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            StopSystems();
            bool retVal = base.CleanUp(sequenceComplete);
            m_PatternMode = m_DefaultMode;
            return retVal;
        }
    }
}
