/*
 * Runs an LP contention-threshold test on one MIPI channel by sweeping the driven common-mode
 * level twice. OnCreate fixes the LP pattern mode, the minimum timing and the exposed parameters.
 * Init loads the turnaround sequence and captures the DUT reply with the oscilloscope through
 * DigitizeLPSequence. It stores that reply and its time window as the reference, and raises the
 * level while the reply starts with "XX". Each Step applies m_Levels, reloads the pattern,
 * digitizes the reply inside the stored window and, through NextStep, moves the level while the
 * reply still equals the reference. NextState records a table row, switches from the upward sweep
 * (m_StepCount 0) to a downward sweep (m_StepCount 1), and after the second sweep sets the result;
 * CleanUp restores the pattern mode saved in OnCreate.
 */
namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    using System;
    using System.Threading;
    using Base;
    using TelbeRen.ValiFrame.Data;
    using TelbeRen.ValiFrame.Instruments;
    using TelbeRen.ValiFrame.Sequence;
    using TelbeRen.ValiFrame.Log2;

    /// <summary>
    /// Procedure that tests the Enhanced Low Power Contention Threshold Tests
    /// </summary>
    internal class LpBTAContentionDetection : MipiMeasurementProcedure
    {
        /// <summary>
        /// The measured data
        /// </summary>
        protected int m_ActualValue;

        /// <summary>
        /// The MIPI timings
        /// </summary>
        protected MipiTimings m_Timings;

        /// <summary>
        /// The default mode
        /// </summary>
        protected MipiModeE m_DefaultMode;

        /// <summary>
        /// The Sequence filename
        /// </summary>
        protected VFString m_BTASeqFile = new VFString("BTA-CD Sequence File", "Lp.seq");

        /// <summary>
        /// The maximum pattern time
        /// </summary>
        protected VFValue m_MaxPatternTime = new VFValue("Maximum Search Interval", 2, UnitType.Time);

        /// <summary>
        /// The start offset
        /// </summary>
        protected VFValue m_StartOffset = new VFValue("Start Offset Voltage", 200e-3, UnitType.Voltage);

        /// <summary>
        /// The offset step size
        /// </summary>
        protected VFValue m_OffsetStepSize = new VFValue("Offset Voltage Step Size", 20e-3, UnitType.Voltage);

        /// <summary>
        /// The maximum offset
        /// </summary>
        protected VFValue m_MaxOffset = new VFValue("Maximum Offset Voltage", 1200e-3, UnitType.Voltage);

        /// <summary>
        /// The minimum offset
        /// </summary>
        protected VFValue m_MinOffset = new VFValue("Minimum Offset Voltage", 0, UnitType.Voltage);

        /// <summary>
        /// The BTA position
        /// </summary>
        protected double m_BTAPosition;

        /// <summary>
        /// The BTA response start
        /// </summary>
        protected double m_BTAResponseStart;

        /// <summary>
        /// The BTA response end
        /// </summary>
        protected double m_BTAResponseEnd;

        /// <summary>
        /// The original BTA reply of the DUT
        /// </summary>
        protected string m_DutBtaOriginalReply;

        /// <summary>
        /// The BTA reply of the DUT at the current offset
        /// </summary>
        protected string m_DutBtaCDReply;

        /// <summary>
        /// The step count
        /// </summary>
        protected int m_StepCount;

        /// <summary>
        /// The levels
        /// </summary>
        protected MipiLevels m_Levels;

        /// <summary>
        /// Initializes an instance of the <see cref="T:TelbeRen.ValiFrame.SerialBusProducts.Mipi.LpBTAContentionDetection" /> class.
        /// </summary>
        public LpBTAContentionDetection(int procedureID, MipiChannelE testedChannel) : base(procedureID, testedChannel, "T_Clk-Miss")
        {
        }

        /// <summary>
        /// Called after properties have been defined. Use this method to predefine properties and parameters.
        /// </summary>
        public override bool OnCreate()
        {
            // The base creation must succeed first; on failure nothing below is configured and
            // creation reports false.
            if (!base.OnCreate())
            {
                return false;
            }

            // Keeps the pattern mode that was active before it is overridden with LpmDpsi, so
            // CleanUp can put it back when the procedure ends.
            m_DefaultMode = m_PatternMode;
            m_PatternMode = MipiModeE.LpmDpsi;
            // Init later sets the test mode to Behavioral before base.Init, so this LP setting
            // only holds until a run starts.
            m_TestMode = MipiTestModeE.LP;
            Name = "Test 2.1.8 LP-CD Logic Contention Thresholds (VIHCD and VILCD) " + ChannelName;
            
            Description =
                "Verify that the LP Contention Detector detects the proper high and low contention voltage thresholds.";

            // The timings are built once at creation; SetTiming reuses m_Timings on every Init and
            // every Step.
            InitAndSetTimingToMinimum();

            m_Steps.Visibility = VFVisibilityE.EditableInExpertMode;

            m_BerLimit.Visibility = VFVisibilityE.EditableInExpertMode;
            m_SetupFile.SetValueAndDefault(ChannelName + "BTA");
            
            // These four settings are exposed as procedure properties.
            Properties.Add(m_BTASeqFile);
            Properties.Add(m_MaxPatternTime);
            Properties.Add(m_OffsetStepSize);
            Properties.Add(m_MaxOffset);

            m_Levels = m_DefaultLevels;
            // The default ceiling is the default levels' V_OHp. Init's "XX" search stops at half
            // of it, Step bounds the level by default V_CMTXp plus it, and the downward sweep
            // starts at it.
            m_MaxOffset.SetValueAndDefault(m_DefaultLevels.V_OHp);

            return true;
        }

        /// <summary>
        /// Gets the name of the connection.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string GetConnectionName()
        {
            // The name is the prefix plus the generator model, with " Separate" appended for the
            // M8195A when the clock is on its own module, e.g. "BTA Test M8195A Separate".
            var connectionName = "BTA Test ";
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                connectionName += "M8190A";
            }
            else
            {
                connectionName += "M8195A";
                if (Product.ClockOnSeparateModule)
                    connectionName += " Separate";
            }

            return connectionName;
        }

        /// <summary>
        /// Called when the procedure begins execution. Used to reset measurement results in preparation for the test, if necessary.
        /// </summary>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        protected override bool Init()
        {
            m_TestMode = MipiTestModeE.Behavioral;
            // Resets the sweep state so every run starts with the upward sweep at the default
            // levels and a passing verdict.
            m_StepCount = 0;
            m_Levels = m_DefaultLevels;
            m_TestPassed = true;
            m_ActualValue = 0;
            
            // The compliance pattern file names are forced to these values on every run, before
            // base.Init.
            m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
            m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";

            // Stops the systems before base initialization and before SetTiming reloads the
            // pattern.
            StopSystems();

            if (!base.Init())
            {
                return false;
            }

            // Loads and starts the BTA sequence so the DUT is driven before the scope captures.
            SetTiming();

            m_TestPassed = true;
            m_ComplianceMode = Product.ComplianceMode;

            // The message shows m_StepCount and the current V_CMTXp; see GenerateStepMessage.
            GenerateStepMessage();
            
            Thread.Sleep(1000);

            // The first capture searches for the five two-character state codes "1110001000" as
            // DigitizeLPSequence produces them. The end time of the match becomes m_BTAPosition,
            // and not finding it within m_MaxPatternTime fails Init.
            if (!DigitizeLPSequence("1110001000", m_MaxPatternTime.Value, out m_BTAPosition, out m_DutBtaOriginalReply))
            {
                return false;
            }

            m_BTAResponseStart = m_BTAPosition;
            // The window spans eight half-periods, i.e. four LP periods, after the match; e.g.
            // LpFrequency 10e6 gives 1/10e6/2*8 = 400 ns.
            m_BTAResponseEnd = m_BTAResponseStart + 1 / Product.LpFrequency.Value / 2 * 8;
            
            // With an empty search string only samples inside the window are digitized. That
            // string overwrites m_DutBtaOriginalReply and becomes the reference that NextStep
            // compares each later reply against.
            if (!DigitizeLPSequence("", m_MaxPatternTime.Value, out m_BTAPosition, out m_DutBtaOriginalReply, m_BTAResponseStart, m_BTAResponseEnd))
            {
                return false;
            }

            // A reply starting with "XX" (both lines low with a wide spread, see
            // DigitizeLPSequence) starts a search for a level at which the DUT answers
            // differently.
            if (m_DutBtaOriginalReply.StartsWith("XX"))
            {
                // Each pass raises both common-mode levels by one step and re-digitizes. It ends
                // once V_CMTXp reaches half the maximum offset or the reply no longer starts with
                // "XX". E.g. from 0.2 V with 20 mV steps and a 1.2 V maximum, it raises about 20
                // times, up to 0.6 V.
                while (m_Levels.V_CMTXp < m_MaxOffset.Value / 2 && m_DutBtaOriginalReply.StartsWith("XX"))
                {
                    {
                        m_Levels.V_CMTXp += m_OffsetStepSize.Value;
                        m_Levels.V_CMTXn += m_OffsetStepSize.Value;
                        
                        m_DPhyEditor.SetLevels("All", m_Levels, true);
                        Log("Looking for BTA response with offset value {0}", m_Levels.V_CMTXp);

                        // The return value is not checked; only the reply string decides whether
                        // the loop goes on.
                        DigitizeLPSequence("", m_MaxPatternTime.Value, out m_BTAPosition, out m_DutBtaOriginalReply, m_BTAResponseStart, m_BTAResponseEnd);
                    }
                }
                
                // On success m_Levels stays at the raised level, so the upward sweep in Step
                // starts there and the reference is the reply captured at it.
                if (!m_DutBtaOriginalReply.StartsWith("XX"))
                {
                    return true;
                }
                
                // Reaching the cap while the reply still starts with "XX" fails Init.
                Log("Error, DUT did not perform BTA");
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Initializes and set to minimum timing.
        /// </summary>
        private void InitAndSetTimingToMinimum()
        {
            // Starts from the product default timing; in compliance mode each field set below is
            // replaced by a minimum derived from the specs.
            var t = Product.DefaultTiming;
            var hsPrepareSpec = Product.GetSpec("T_HS-Prepare");
            var hsPrepareZeroSpec = Product.GetSpec("T_HS-Prepare+Zero");
            var hsSkipSpec = Product.GetSpec("T_HS-Skip");
            var hsTrailSpec = Product.GetSpec("T_HS-Trail");
            var clkPreSpec = Product.GetSpec("T_Clk-Pre");
            var clkPrepareSpec = Product.GetSpec("T_Clk-Prepare");
            var clkPrepareZeroSpec = Product.GetSpec("T_Clk-Prepare+Zero");
            var clkTrailSpec = Product.GetSpec("T_Clk-Trail");
            var clkPostSpec = Product.GetSpec("T_Clk-Post");
            var eotSpec = Product.GetSpec("T_EOT");
            var tInitSpec = Product.GetSpec("T_Init");
            var tWakeUpSpec = Product.GetSpec("T_Wakeup");

            if (Product.ComplianceMode)
            {
                // Only the first configured HS frequency is used.
                t.HsFrequency = Product.HsFrequencies.Value[0];
                t.LpFrequency = Product.LpFrequency.Value;
                // Minima combine the absolute part in seconds with the relative part divided by
                // the HS frequency; e.g. absolute 60e-9, relative 52 and frequency 1e9 give 60 ns
                // + 52 ns = 112 ns.
                t.T_ClockPost = clkPostSpec.MinAbsolute.Value + clkPostSpec.MinRelative.Value / t.HsFrequency;
                t.T_ClockPre = clkPreSpec.MinRelative.Value / t.HsFrequency;
                t.T_ClockPrepare = clkPrepareSpec.MinAbsolute.Value;
                t.T_ClockTrail = clkTrailSpec.MinAbsolute.Value;
                // Clock zero is what remains of the minimum prepare+zero time after the clock
                // prepare time just set is subtracted.
                t.T_ClockZero = clkPrepareZeroSpec.MinAbsolute.Value - t.T_ClockPrepare;
                t.T_HsPrepare = hsPrepareSpec.MinAbsolute.Value + hsPrepareSpec.MinRelative.Value / t.HsFrequency;
                t.T_HsTrail = hsTrailSpec.MinAbsolute.Value + hsTrailSpec.MinRelative.Value / t.HsFrequency;
                t.T_HsZero = clkPrepareZeroSpec.MinAbsolute.Value + clkPrepareZeroSpec.MinRelative.Value / t.HsFrequency - t.T_HsPrepare;
            }
            else
            {
                t = Product.DefaultTiming;
            }

            // The stored timings are forced to LpmDpsi; SetTiming sets the same mode again on its
            // working copy.
            m_Timings = t;
            m_Timings.Mode = MipiModeE.LpmDpsi;
        }

        /// <summary>
        /// Sets up the system.
        /// </summary>
        protected override void SetupSystem()
        {
            // The systems are stopped before the generator is reinitialized; StartSystems at the
            // end runs them again.
            StopSystems();

            // Initialize the PPG, DSO and TX-Test-Board
            InitMipiPatternGenerator();
            // On abort the systems stay stopped and the sequence store, levels and outputs are
            // skipped.
            if (Abort)
            {
                return;
            }

            // Store the current sequence in the internal memory
            m_MipiPatternGenerator.StoreSequence("@ParBERT");

            // Set Dut data output initial levels
            m_DPhyEditor.SetLevels("All", m_DefaultLevels, true);

            // Enable the outputs of the modules
            m_MipiPatternGenerator.SetOutputs("All+", true);

            // Half a second passes between enabling the outputs and starting the systems.
            Thread.Sleep(500);

            StartSystems();
        }

        /// <summary>
        /// Initializes the graph table of this procedure
        /// </summary>
        /// <returns></returns>
        protected override bool InitGraphTable()
        {
            // AddResults writes its rows into the table under this TableName.
            TableName = "LP-CD Contention Thresholds";
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = Description;
            // AddResults fills one row per sweep with the test label, the two measured levels and
            // the spec limits, writing NaN into whichever limit does not apply.
            m_GraphTable.AddFurtherColumn("Test", 16, true);
            m_GraphTable.AddFurtherColumn("First Triggered", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Last Not Triggered", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Min Spec", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Max Spec", UnitType.Voltage, -3, 0, 8, true);

            // add the pass-fail column
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            // If the table cannot be initialized, a critical entry is logged and the procedure
            // reports failure.
            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }

            AttachViewer(false);

            return true;
        }

        /// <summary>
        /// Called to perform one step of this procedure.
        /// </summary>
        /// <param name="sequenceStepInfo">The sequence step info.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            // The base step must succeed before any level is changed.
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            // Result stays Incomplete until NextState sets Passed or Failed after the second
            // sweep.
            Result.Value = ProcedureResultType.Incomplete;

            // On abort the step returns true without moving the level or requesting another step.
            if (Abort)
            {
                return true;
            }

            // The current sweep level is applied before the pattern is reloaded and captured.
            m_DPhyEditor.SetLevels("All", m_Levels, true);

            // The pattern is reloaded and restarted on every step, and a failed upload ends the
            // step with false.
            if (!SetTiming())
            {
                return false;
            }
            
            // Captures the reply only inside the window stored by Init into m_DutBtaCDReply.
            // NextStep compares it with the reference, and the return value is not checked.
            DigitizeLPSequence("", m_MaxPatternTime.Value, out m_BTAPosition, out m_DutBtaCDReply, m_BTAResponseStart, m_BTAResponseEnd);
            
            if (Abort)
            {
                return true;
            }

            var ber = TestBer(m_BerLimit.Value, StepMessage);

            // A BER result of 2 is treated as 0, so it counts as within the limit.
            if (ber == 2)
            {
                ber = 0;
            }

            // Stepping continues only while the BER is within its limit and the driven common-mode
            // level stays inside the default level plus the maximum offset and, on the downward
            // sweep, not below the minimum offset.
            if (ber <= m_BerLimit.Value && Math.Abs(m_Levels.V_CMTXp) <= m_DefaultLevels.V_CMTXp + m_MaxOffset.Value &&
                (m_StepCount == 0 || m_Levels.V_CMTXp >= m_MinOffset.Value))
            {
                // NextStep moves the level and returns true only while the reply is unchanged, and
                // then another step is requested. A changed reply means the threshold was crossed:
                // NextState records the row and either starts the downward sweep or ends the test.
                if (NextStep())
                {
                    FireNextStepRequest();
                }
                else
                {
                    NextState();
                }
            }
            else
            {
                // Only a BER over the limit marks the test failed here; leaving the level range
                // ends the sweep through NextState, whose AddResults can still fail it.
                if (ber > m_BerLimit.Value)
                {
                    m_TestPassed &= false;
                }

                NextState();
            }

            return true;
        }

        /// <summary>
        /// Digitize LPstate Sequence
        /// </summary>
        /// <returns></returns>
        protected bool DigitizeLPSequence(string searchSequence, double maxPatternTime, out double sequenceEndPosition, out string digitizedSequence, double startTime = 0, double endTime = 0)
        {
            // The outputs are set first so every return path leaves them defined.
            sequenceEndPosition = 0.0;
            digitizedSequence = "";
            var sequenceFound = false;

            if (Abort) return false;

            // With an offline scope no capture is made and the reply is synthesized. When V_CMTXp
            // is below V_IL max in pass 0, or above V_IHCD min in pass 1, the reply is the search
            // string, else "offline". With an empty search string the reply stays "" until the
            // level crosses that spec value, and the resulting mismatch with the reference ends
            // the sweep. This path always returns true.
            if (m_Dso.Offline)
            {
                var expectedCMTempLevel = m_StepCount == 0 
                    ? ((VFParameter<double>)Product.GetSpec("V_IL").MaxAbsolute).Value 
                    : ((VFParameter<double>)Product.GetSpec("V_IHCD").MinAbsolute).Value;
         
                if (m_StepCount == 0 && m_Levels.V_CMTXp < expectedCMTempLevel ||
                    m_StepCount > 0 && m_Levels.V_CMTXp > expectedCMTempLevel)
                      digitizedSequence = searchSequence;
                else
                    digitizedSequence = "offline";
                
                return true;
            }

            // Without loaded LP data in the generator the method returns false before touching the
            // scope.
            if (m_MipiPatternGenerator.LpData == null || m_MipiPatternGenerator.LpData[0] == null ||
                m_MipiPatternGenerator.LpData[0].Length == 0)
            {
                return false;
            }

            if (m_Dso.Offline)
            {
                return false;
            }

            m_Dso.Reset();

            // Set the channels 1 and 2 to on
            m_Dso.DisplaySource(ScopeSourceE.CHANnel1, true);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel2, true);

            // One million samples are requested at up to 200 MS/s, and the same 200e6 turns sample
            // counts into time when the window advances.
            var desiredNumberOfSamples = 1000000;
            const double sampleRateLimit = 200e6;

            m_Dso.SetSampling(desiredNumberOfSamples, sampleRateLimit);
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.AUTO);

            // The scope triggers on a rising edge of the station's trigger source, with AUTO sweep
            // so a capture happens even without a trigger.
            var dsoEdgeTrigger = new VFTriggerEdgeSetup(Station.ScopeTriggerSource, DsoTriggerSlopeE.POSitive);

            m_Dso.SetTriggerEdgeMode(dsoEdgeTrigger);

            // S-Parameter mode does not have an external trigger so let the board set the dso trigger level
            if (Station.ScopeTriggerSource == DsoTriggerSourceE.AUX)
            {
                m_Dso.SetTriggerLevel(ScopeSourceE.AUX, 0);
            }

            // The time base is 10 µs per division.
            m_Dso.SetTimeBaseScale(10e-6);

            double scale, offset, max, min;

            // Channel 1 is autoscaled and its scale and offset go to channel object 2; channel 2
            // is then autoscaled and its values go to channel object 3.
            AutoScaleChannel(ScopeSourceE.CHANnel1, 1, out scale, out offset, out max, out min);
            m_Dso.GetChannel(2).SetScale(scale);
            m_Dso.GetChannel(2).SetOffset(offset);

            AutoScaleChannel(ScopeSourceE.CHANnel2, 1, out scale, out offset, out max, out min);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel1, true);
            m_Dso.GetChannel(3).SetScale(scale);
            m_Dso.GetChannel(3).SetOffset(offset);

            // Without a window the scan starts at time base position 0.45 and advances until it
            // passes maxPatternTime.
            double startPosition = 0.45;

            var channel1BitValues = new double[1];
            var channel2samples = 0;

            // The offset from the second autoscale is the voltage threshold for both lines, and a
            // third of it separates the "00" state from "XX".
            var actualOffset = offset;

            // A run must span more than three samples to be recorded as a state, so short
            // fragments between states add nothing.
            var hysteresis = 3;

            // With an empty search string and a window, the scan starts at startTime and endTime
            // replaces maxPatternTime.
            if (searchSequence == "") //find single sequence
            {
                if (startTime != 0 || endTime != 0)
                {
                    startPosition = startTime;
                    maxPatternTime = endTime;
                }
            }

            do
            {
                // Each capture sets the position, waits, then reads channel 2 and channel 1
                // voltages and the channel 1 sample times, pausing between reads.
                m_Dso.SetTimeBasePosition(startPosition);
                Thread.Sleep(2000);

                int startVal;
                int endVal;
                var channel2Data = m_Dso.GetWaveFormYData(ScopeSourceE.CHANnel2, true);

                Thread.Sleep(800);
                var channel1Data = m_Dso.GetWaveFormYData(ScopeSourceE.CHANnel1, true);

                Thread.Sleep(800);

                // These times share one index with both voltage arrays.
                channel1BitValues = m_Dso.GetWaveFormXData(ScopeSourceE.CHANnel1, desiredNumberOfSamples);

                if (searchSequence == "")
                {
                    if (startTime != 0 || endTime != 0)
                    {
                        //only use values from startTime to endTime
                        for (startVal = 0; channel1BitValues[startVal] < startTime; startVal++)
                        {
                        }
                        // startVal is the first sample at or after startTime and endVal the first
                        // at or after endTime; the copies keep [startVal, endVal). E.g. times
                        // 0,1,2,3,4 µs with a 1–3 µs window keep the samples at 1 and 2 µs.
                        for (endVal = startVal; channel1BitValues[endVal] < endTime; endVal++)
                        {
                        }

                        var timeSubList = new double[endVal - startVal];
                        var cmTimeData = new double[endVal - startVal];
                        var dpTimeData = new double[endVal - startVal];
                        Array.Copy(channel2Data, startVal, dpTimeData, 0, endVal - startVal);
                        Array.Copy(channel1Data, startVal, cmTimeData, 0, endVal - startVal);
                        Array.Copy(channel1BitValues, startVal, timeSubList, 0, endVal - startVal);

                        channel2Data = dpTimeData;
                        channel1Data = cmTimeData;
                        channel1BitValues = timeSubList;

                        // The trimmed length becomes the sample count, so the end clamps and the
                        // inner loop's exit condition refer to the trimmed arrays.
                        desiredNumberOfSamples = channel1BitValues.Length;
                    }
                }

                // The end position defaults to the capture's first sample time and is what is
                // returned if no match is found.
                sequenceEndPosition = channel1BitValues[0];

                if (Abort)
                {
                    return false;
                }

                // The scan restarts at sample 0 for each capture, but digitizedSequence is not
                // cleared, so states accumulate and a match can span two captures.
                channel2samples = 0;
                var previousPosition = channel2samples;

                // Each pass consumes runs in the fixed order "00", "XX", "01", "10", "11". A class
                // whose condition fails at the current index consumes nothing and appends nothing,
                // so states are recorded in the order they occur.
                do
                {
                    if (Abort)
                    {
                        return false;
                    }

                    // skip waveforms that are pure low since they can be varying from sample to sample, 
                    // so make some statistic about how long it is and find the transition point.
                    while (channel2samples < channel2Data.Length && channel1Data[channel2samples] < actualOffset &&
                           channel2Data[channel2samples] < actualOffset &&
                           Math.Abs(channel1Data[channel2samples]) - channel2Data[channel2samples] < offset / 3)
                    {
                        // This "00" run has both lines below the threshold and |ch1| − ch2 under
                        // offset/3; e.g. threshold 0.3 V, ch1 0.05, ch2 0.02 gives 0.03 < 0.1, so
                        // the samples are "00".
                        channel2samples++;
                    }
                    
                    // Clamping holds the index at most at the last sample, which also lets the
                    // inner loop end.
                    channel2samples = channel2samples < desiredNumberOfSamples ? channel2samples : desiredNumberOfSamples - 1;

                    // check if the sequence is a lp-expression and not any random 0 fraction
                    if (channel2samples - previousPosition > hysteresis)
                        digitizedSequence += "00";

                    // previousPosition marks where the next run starts, so each run's length is
                    // measured from it.
                    previousPosition = channel2samples;

                    // if we are looking for a particular sequence then see if we have found there
                    if (searchSequence != "" && CheckLpSequence(digitizedSequence, searchSequence))
                    {
                        // The end position is the time of the last sample of the run that
                        // completed the match.
                        sequenceEndPosition = channel1BitValues[channel2samples - 1];
                        sequenceFound = true;
                        break;
                    }
                    
                    // skip waveforms that are pure high
                    while (channel2samples < channel2Data.Length && channel1Data[channel2samples] < actualOffset &&
                           channel2Data[channel2samples] < actualOffset &&
                           Math.Abs(channel1Data[channel2samples]) - channel2Data[channel2samples] >= offset / 3)
                    {
                        // An "XX" run has both lines below the threshold but a spread of at least
                        // offset/3.
                        channel2samples++;
                    }

                    channel2samples = channel2samples < desiredNumberOfSamples ? channel2samples : desiredNumberOfSamples - 1;

                    // check if the sequence is a lp-expression and not any random 0 fraction
                    if (channel2samples - previousPosition > hysteresis)
                        digitizedSequence += "XX";

                    previousPosition = channel2samples;

                    // if we are looking for a particular sequence then see if we have found there
                    if (searchSequence != "" && CheckLpSequence(digitizedSequence, searchSequence))
                    {
                        sequenceEndPosition = channel1BitValues[channel2samples - 1];
                        sequenceFound = true;
                        break;
                    }

                    // skip the first high value
                        while (channel2samples < channel2Data.Length && channel1Data[channel2samples] > actualOffset &&
                               (channel2Data[channel2samples] < actualOffset))
                        {
                            // A "01" run has channel 1 above the threshold and channel 2 below it.
                            channel2samples++;
                        }

                        // Stepping back one sample keeps the index inside the arrays when a run
                        // reaches the end of the data.
                        if (channel2samples >= channel2Data.Length) channel2samples--;
                        
                        channel2samples = channel2samples < desiredNumberOfSamples
                            ? channel2samples
                            : desiredNumberOfSamples - 1;

                        // Then skip the '0' value
                        if (channel2samples - previousPosition > hysteresis) digitizedSequence += "01";

                        previousPosition = channel2samples;

                        // if we are looking for a particular sequence then see if we have found there
                        if (searchSequence != "" && CheckLpSequence(digitizedSequence, searchSequence))
                        {
                            sequenceEndPosition = channel1BitValues[channel2samples - 1];
                            sequenceFound = true;
                            break;
                        }

                        // Skip further '0's
                        while (channel2samples < channel2Data.Length && channel1Data[channel2samples] < actualOffset &&
                               (channel2Data[channel2samples] > actualOffset))
                        {
                            // A "10" run has channel 1 below the threshold and channel 2 above it.
                            channel2samples++;
                        }

                        if (channel2samples >= channel2Data.Length) channel2samples--;

                        channel2samples = channel2samples < desiredNumberOfSamples
                            ? channel2samples
                            : desiredNumberOfSamples - 1;


                        if (channel2samples - previousPosition > hysteresis) digitizedSequence += "10";

                        previousPosition = channel2samples;

                        // if we are looking for a particular sequence then see if we have found there
                        if (searchSequence != "" && CheckLpSequence(digitizedSequence, searchSequence))
                        {
                            sequenceEndPosition = channel1BitValues[channel2samples - 1];
                            sequenceFound = true;
                            break;
                        }

                        // then skip the '1'
                        while (channel2samples < channel2Data.Length && channel1Data[channel2samples] > actualOffset &&
                               (channel2Data[channel2samples] > actualOffset))
                        {
                            // An "11" run has both lines above the threshold.
                            channel2samples++;
                        }

                        if (channel2samples >= channel2Data.Length) channel2samples--;

                        channel2samples = channel2samples < desiredNumberOfSamples
                            ? channel2samples
                            : desiredNumberOfSamples - 1;

                        if (channel2samples - previousPosition > hysteresis) digitizedSequence += "11";

                        previousPosition = channel2samples;

                        // if we are looking for a particular sequence then see if we have found there
                        if (searchSequence != "" && CheckLpSequence(digitizedSequence, searchSequence))
                        {
                            sequenceEndPosition = channel1BitValues[channel2samples - 1];
                            sequenceFound = true;
                            break;
                        }
                } while (channel2samples < desiredNumberOfSamples - 1);
                
                // The && binds first: a scan without a search string stops after one full capture,
                // and a found match stops at once.
                if (channel2samples >= desiredNumberOfSamples - 1 && searchSequence.Equals("") || sequenceFound)
                {
                    break;
                }

                // The window advances by (samples − 3 × states searched) / 200e6. For 1,000,000
                // samples and "1110001000" (five states) that is 999,985 / 200e6 ≈ 5 ms, slightly
                // less than one capture at the capped rate.
                startPosition = startPosition + (desiredNumberOfSamples - hysteresis * (searchSequence.Length / 2)) /
                                sampleRateLimit;
            } while (startPosition <= maxPatternTime);

            if (Abort)
            {
                return false;
            }

            // The final time base center and scale are kept on Station.
            Station.dso_timeBaseCenter = m_Dso.GetTimeBasePosition();
            Station.dso_timeBaseScale = m_Dso.GetTimeBaseScale();

            // The method succeeds when the search string was found, or whenever the search string
            // was empty.
            return sequenceFound || searchSequence == "";
        }

        /// <summary>
        /// Checks the lp sequence.
        /// </summary>
        /// <param name="lpStates">The lp states.</param>
        /// <param name="lpSequence">The lp sequence.</param>
        /// <returns><c>true</c> if found, <c>false</c> otherwise.</returns>
        private bool CheckLpSequence(string lpStates, string lpSequence)
        {
            // The search matches at any character offset in the whole accumulated string, not only
            // at two-character boundaries.
            return lpStates.Contains(lpSequence);
        }

        /// <summary>
        /// Datas the is in range.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="xData">The x data.</param>
        /// <returns><c>true</c> if in range, <c>false</c> otherwise.</returns>
        private bool DataIsInRange(double startTime, double endTime, double xData)
        {
            // Both ends of the range count as inside.
            return xData >= startTime && xData <= endTime;
        }

        /// <summary>
        /// Averages the value.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="pos">The position.</param>
        /// <returns>System.Double.</returns>
        private double AverageValue(double[] dataArray, int pos)
        {
            double average = 0;

            // The mean is taken over the nine samples pos−4 to pos+4, so pos must be at least 4
            // and at most the array length minus 5.
            for (var sampleNdx = -4; sampleNdx < 5; sampleNdx++)
            {
                average += dataArray[pos + sampleNdx];
            }

            average /= 9;

            return average;
        }

        /// <summary>
        /// Sets the timing.
        /// </summary>
        private bool SetTiming()
        {
            var basePatternFile = VFDirectories.GetDirectory("Root") + "\\Pattern\\";

            // The working copy of the timings is forced to LpmDpsi; the sync word and bit order
            // come from the product settings.
            var actualMipiTiming = m_Timings;
            actualMipiTiming.Mode = MipiModeE.LpmDpsi;

            m_DPhyEditor.SetSyncWord(Product.SyncWord.Value);
            m_DPhyEditor.LSBFirst(Product.LsbFirst.Value);
            
            // Pattern parameters are calculated both before and after the sequence file from
            // m_BTASeqFile is loaded, and the upload follows the second calculation.
            m_MipiPatternGenerator.CalculatePatternParameter(actualMipiTiming, false);


            LoadSequenceFromAnyFile(m_BTASeqFile.Value, true);
            m_MipiPatternGenerator.CalculatePatternParameter(actualMipiTiming, false);

            // A failed upload returns false, and the generator is not started.
            if (!m_MipiPatternGenerator.UploadPattern())
            {
                return false;
            }

            var realMipiTiming = m_MipiPatternGenerator.RealMipiTiming;

            m_MipiPatternGenerator.Start();

            return true;
        }

        /// <summary>
        /// Nexts the step.
        /// </summary>
        private bool NextStep()
        {
            // The reply must equal the reference exactly; any extra, missing or changed state ends
            // the sweep.
            if (m_DutBtaCDReply.Equals(m_DutBtaOriginalReply))
            {
                // Pass 0 raises both common-mode levels by one step, pass 1 lowers them.
                if (m_StepCount == 0)
                {
                    m_Levels.V_CMTXn += m_OffsetStepSize.Value;
                    m_Levels.V_CMTXp += m_OffsetStepSize.Value;
                }
                else
                {
                    m_Levels.V_CMTXn -= m_OffsetStepSize.Value;
                    m_Levels.V_CMTXp -= m_OffsetStepSize.Value;
                }

                // The message is refreshed to show the new level.
                GenerateStepMessage();
                return true;
            }

            // The level is left unchanged, so AddResults reports the level at which the reply
            // first differed.
            return false;
        }

        /// <summary>
        /// Generates the step message.
        /// </summary>
        private void GenerateStepMessage()
        {
            // m_StepCount is the sweep index (0 or 1), not the number of level steps, e.g.
            // "Testing Step 1 Offset = 0.9".
            StepMessage = "Testing Step " + m_StepCount +
                          " Offset = " + m_Levels.V_CMTXp;
        }

        /// <summary>
        /// Add result for this state
        /// </summary>
        private void AddResults()
        {
            bool result;
            // Pass 0 passes only if the triggering level is above V_IL max and the previous level
            // is at or below it. E.g. with V_IL max 0.55 and step 0.02, 0.56 passes (0.54 ≤ 0.55),
            // while 0.58 fails (0.56 > 0.55).
            if (m_StepCount == 0) //LP HIGH FAULT
            {
                var expectedValue = ((VFParameter<double>) Product.GetSpec("V_IL").MaxAbsolute).Value;
                
                AddEntry(TableName, "Test", "LP High Fault");
                AddEntry(TableName, "First Triggered", m_Levels.V_CMTXp);
                AddEntry(TableName, "Last Not Triggered", m_Levels.V_CMTXp - m_OffsetStepSize.Value);
                AddEntry(TableName, "Min Spec", double.NaN);
                AddEntry(TableName, "Max Spec",expectedValue);
                result = m_Levels.V_CMTXp > expectedValue && m_Levels.V_CMTXp - m_OffsetStepSize.Value <= expectedValue;
                AddResult(TableName, result);
            }
            else //LP LOW FAULT
            {
                // Pass 1 records the previous level as one step higher and only requires the
                // triggering level to be below V_IHCD min.
                var expectedValue = ((VFParameter<double>) Product.GetSpec("V_IHCD").MinAbsolute).Value;
                
                AddEntry(TableName, "Test", "LP Low Fault");
                AddEntry(TableName, "First Triggered", m_Levels.V_CMTXp);
                AddEntry(TableName, "Last Not Triggered", m_Levels.V_CMTXp + m_OffsetStepSize.Value);
                AddEntry(TableName, "Min Spec", (double) expectedValue);
                AddEntry(TableName, "Max Spec", double.NaN);
                result = m_Levels.V_CMTXp < expectedValue;
                AddResult(TableName, result);
            }

            // Each row's verdict combines with any earlier BER failure.
            m_TestPassed = m_TestPassed && result;
        }

        /// <summary>
        /// Moves to the next state determining what the next action should be.
        /// </summary>
        private void NextState()
        {
            // A row is added for the sweep that just ended.
            AddResults();
            if (m_StepCount == 0)
            {
                // The downward sweep starts from the default levels with both common-mode levels
                // at the maximum offset. m_StepCount 1 then switches NextStep's direction, Step's
                // lower bound, the offline spec level and the AddResults row.
                m_Levels = m_DefaultLevels;
                m_Levels.V_CMTXp = m_MaxOffset.Value;
                m_Levels.V_CMTXn = m_MaxOffset.Value;
                m_StepCount++;
                // The first step of the downward sweep is requested at once.
                FireNextStepRequest();
            }
            else
            {
                // After the second sweep no further step is requested; passing needs both rows to
                // pass and no BER failure.
                if (m_TestPassed == true)
                {
                    Result.Value = ProcedureResultType.Passed;
                }
                else
                {
                    Result.Value = ProcedureResultType.Failed;
                }
            }
        }

        /// <summary>
        /// Called to cleanup this procedure.
        /// </summary>
        /// <param name="sequenceComplete">If <c>true</c>, this procedure and entire sequence were executed. If <c>false</c>, this procedure or the sequence terminated prematurely.</param>
        protected override bool CleanUp(bool sequenceComplete)
        {
            // The base cleanup runs first, and the pattern mode saved in OnCreate is restored
            // whatever its result.
            var result = base.CleanUp(sequenceComplete);

            m_PatternMode = m_DefaultMode;

            return result;
        }
    }
}
