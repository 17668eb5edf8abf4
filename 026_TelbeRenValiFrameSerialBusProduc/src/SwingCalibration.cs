/*
 * Calibrates the high-speed differential amplitude of one MIPI channel's generator: it sweeps a
 * set amplitude down from the maximum and measures the normal and complement outputs on an
 * oscilloscope. OnCreate loads the stored DiffAmplHs and LowLevelHs tables and derives a history
 * state from them. Init checks the prerequisite output amplifier calibration, clears those tables
 * and configures the scope, and SetupSystem programs the generator. Each Step applies the current
 * set value, measures both outputs, appends rows, and then either lowers the set value and
 * requests another step or validates and stores the tables. The swing centers, m_MeasValue and
 * m_MeasAmplitude carry state from one measurement to the next.
 */
namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    using System;
    using System.Windows.Forms; 
    using TelbeRen.ValiFrame.Base;
    using TelbeRen.ValiFrame.Log2;
    using TelbeRen.ValiFrame.Sequence;
    using TelbeRen.ValiFrame.Instruments;
    using TelbeRen.ValiFrame.Data;

    // PUBLIC CLASSES *********************************************************

    public class SwingCalibration : MipiProcedure
    {

        // PUBLIC METHODS *****************************************************

        // initializing constructor

        public SwingCalibration(int procedureID, MipiChannelE testedChannel)
            : base(procedureID, testedChannel)
        {
            Name = "Differential Amplitude Cal " + testedChannel;
            Description = "This procedure does the calibration of amplitude for the data and clock generators.";

            m_AppendDateToName = true;
            // Marks the procedure as a calibration procedure.
            m_IsCalibrationProcedure.Value = true;
        }




        // protected methods **************************************************

        // Called when user interface object is created or re-init
        // Returns true if success

        public override bool OnCreate()
        {
            // Base creation must succeed first; on failure, none of the properties below are
            // registered.
            if (!base.OnCreate())
                return false;

            string channelName = this.ChannelName;
            m_ChannelName = this.ChannelName;
            // Splits the channel name into module and generator names, which GetConnectionName and
            // the log messages use later.
            GetModuleAndGeneratorString(channelName, out m_ModuleName, out m_GeneratorName);

            // Initialize settable parameters
            Properties.Add(m_MinValue);
            // Max is the sweep start, Step Size the decrement and Min the amplitude at or below
            // which the sweep ends.
            Properties.Add(m_MaxValue);
            Properties.Add(m_StepSize);

            m_UseSwingCalibration.SetValueAndDefault(false);

            // Each array holds two tables; Step writes index 0 from the normal output and index 1
            // from the complement output.
            m_SwingCalTables = (VFCalTable1dim[])Station.GetCalibrationTable(this.ChannelName, MipiCalibrationTypeE.DiffAmplHs);
            m_OffsetCalTables = (VFCalTable1dim[])Station.GetCalibrationTable(this.ChannelName, MipiCalibrationTypeE.LowLevelHs);

            // Only the normal table decides the state: null or empty gives Failed, exactly two
            // rows gives IncompleteHistory, otherwise the decreasing-monotony check picks Passed
            // (offline or online) or Failed.
            if (m_SwingCalTables[0] != null && m_SwingCalTables[0].Count > 0)
            {
                if (m_SwingCalTables[0].Count == 2)
                    State = SequenceTargetStateE.IncompleteHistory;
                else
                {
                    //Last Calibration Date = current calibration date of the normal and complement

                    m_LastCalibrationDate.Value = (m_SwingCalTables[0] as VFCalTable).TimeStamp;
                    // The stored calibration timestamp is appended to the displayed name after a
                    // semicolon.
                    Name += "; " + m_LastCalibrationDate.ToString();

                    // The monotony direction is set before CheckMonotony so the check tests for
                    // decreasing Y values.
                    m_SwingCalTables[0].MonotonyY = MonotonyType.Decreasing;

                    if ((m_SwingCalTables[0] as VFCalTable).CheckMonotony())
                    {
                        if ((m_SwingCalTables[0] as VFCalTable).IsOffline())
                            State = SequenceTargetStateE.PassedOfflineHistory;
                        else
                            State = SequenceTargetStateE.PassedHistory;
                    }
                    else
                        State = SequenceTargetStateE.Failed;
                }
            }
            else
                State = SequenceTargetStateE.Failed;

            // Returns true even when the state is Failed; a bad history does not stop the
            // procedure from being created.
            return true;
        }

        /// Get the description of the required connection
        /// Return null If no connection is required

        public override string GetConnectionName()
        {
            // The connection label names the channel for the M8190A configuration and the module
            // and generator for any other configuration.
            string connections = "HS Levels Calibration ";
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                connections += ChannelName;
                connections += " M8190A";        
            }
            else {
                connections += m_ModuleName + " " + m_GeneratorName;
                connections += " M8195A";
            }
            return connections;
        }

        /// <summary>
        /// Applies only outside the M8190A configuration. It returns true when the output amplifier
        /// table has fewer than 4 rows, or when the third-row X value is 0 and CheckM8195Config
        /// accepts the module. For example, a 3-row table returns true at once.
        /// </summary>
        private bool CheckConfigurationChanged(double calTableCount,double thirdRowValue)
        {
            if (m_ParBertConfiguration != MipiParBERTConfigE.M8190A)
            {
                if (calTableCount < 4)
                    return true;
                if (thirdRowValue == 0)
                {
                    if (CheckM8195Config(m_ModuleName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The output amplifier table is looked up by the module's channel index as a string, not
        /// by this channel's name. Each of the three failure paths logs a critical message and
        /// returns false.
        /// </summary>
        private bool CheckRequiredCalibration()
        {
            VFCalTable1dim[] tables = (VFCalTable1dim[])Station.GetCalibrationTable(GetChannelIndexFromModule(m_ModuleName).ToString(), MipiCalibrationTypeE.OutputAmplifier);

            if (tables[0] == null)
            {
                // Module and generator names are re-derived from the channel name before logging,
                // so the message names this channel's module.
                GetModuleAndGeneratorString(ChannelName, out m_ModuleName, out m_GeneratorName);
                Log(VFLogSeverityTypeE.Critical, "Output Amplifier Calibration missing for " + m_ModuleName + " " + m_GeneratorName);
                return false;
            }
            double x, y,x1=0,y1=0;

            tables[0].Get(0, out x, out y);

            // x1 stays 0 unless the configuration is M8195A and the table has more than two rows.
            // With 0, CheckConfigurationChanged falls through to CheckM8195Config.
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8195A && tables[0].Count > 2)
                tables[0].Get(2, out x1, out y1);

            // An empty-capacity table, or one that no longer matches the configuration, counts as
            // missing.
            if (tables[0].MaxSize == 0 || CheckConfigurationChanged(tables[0].Count, x1))
            {
                GetModuleAndGeneratorString(ChannelName, out m_ModuleName, out m_GeneratorName);
                Log(VFLogSeverityTypeE.Critical, "Output Amplifier Calibration missing for " + m_ModuleName + " " + m_GeneratorName);
                return false;
            }
            // An offline output amplifier table cannot serve an online run, but an online table is
            // accepted offline.
            if((tables[0] as VFCalTable).IsOffline() && !Offline)
            {
                GetModuleAndGeneratorString(ChannelName, out m_ModuleName, out m_GeneratorName);
                Log(VFLogSeverityTypeE.Critical, "Online Output Amplifier Calibration missing for " + m_ModuleName + " " + m_GeneratorName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites the connection text to name the chosen scope channels instead of the defaults.
        /// </summary>
        protected override void ModifyConnectionSetupText(VFConnectionSetup cs)
        {
            string description = cs.Description;

            // The split expects at least two occurrences of the marker, because s[2] is indexed
            // below; fewer occurrences throw.
            string[] s = description.Split(new string[] { " Oscilloscope, Channel " }, StringSplitOptions.None);

            // Substring(1) drops the one character after each marker and inserts the configured
            // channel number. For example, "A Oscilloscope, Channel 1 B Oscilloscope, Channel 2 C"
            // with channels 3 and 4 becomes "A Oscilloscope, Channel 3 B Oscilloscope, Channel 4
            // C".
            description = s[0] + " Oscilloscope, Channel " + m_DsoChannelNormal.Value + s[1].Substring(1) + " Oscilloscope, Channel " + m_DsoChannelComplement.Value + s[2].Substring(1);

            if (m_DsoChannelNormal.Value != (int)CalibrationChannelE.Channel1 || m_DsoChannelComplement.Value != (int)CalibrationChannelE.Channel2)
            {
                // The Contains check keeps the warning from being appended twice when this method
                // runs on the same text again.
                if (!description.Contains("The default calibration channels are changed"))
                {
                    description += " \\par The default calibration channels are changed. Connection diagram doesn't correspond to the changes. Pleae connect to the proper oscilloscope channels based on the text described above.";
                }
            }
            cs.Description = description;
        }

        protected override bool Init()
        {
            // This table name is the key for all SetX, AddY and AddEntry calls in Step, and the
            // graph table is created under it.
            TableName = "Amplitude Calibration " + this.m_ChannelName;
            // The scope channels come from the user's calibration channel settings, replacing the
            // field defaults of 1 and 2.
            m_DsoChannelNormal.Value = (int)m_CalibrationChannel1.Value;
            m_DsoChannelComplement.Value = (int)m_CalibrationChannel2.Value;
            // The prerequisite and channel checks run before base.Init, so a failing run never
            // reaches hardware setup.
            if (!CheckRequiredCalibration() || m_DsoChannelNormal.Value == m_DsoChannelComplement.Value)
            {
                if (m_DsoChannelNormal.Value == m_DsoChannelComplement.Value)
                {
                    Log(VFLogSeverityTypeE.Critical, "Calibration channels for normal and complement need to be different.");
                }
                InitResults();
                // Sets the log context to the result name's text before the first semicolon plus
                // its final character; for example "Cal;B" gives "CalB".
                VFLog2.Instance.SetLogContext(Result.Name.Split(';')[0] + Result.Name[Result.Name.Length - 1]);
                return false;
            }
            if (!base.Init())
                return false;
            if (Abort)
                return false;
            InitGraphTable();
            // The sweep always starts at the maximum set amplitude.
            m_MeasValue.Value = m_MaxValue.Value;
            m_UpperIntervalMeasured = false;

            // Clears the tables loaded in OnCreate so the sweep refills them from its first point;
            // OnCreate must therefore have run before Init.
            m_SwingCalTables[0].Clear();
            m_SwingCalTables[1].Clear();
            m_OffsetCalTables[0].Clear();
            m_OffsetCalTables[1].Clear();

            // Zero centers make the first coarse measurement of each output start with a scope
            // offset of 0 V.
            m_SwingCenterNormal.Value = 0;
            m_SwingCenterComplement.Value = 0;
            // One retry after any exception; a second failure propagates out of Init.
            try
            {
                InitDso();
            }
            catch (Exception)
            {
                InitDso();
            }
            // Shows the starting set value as the first step message.
            GenerateStepMessage();
            return true;
        }


        protected override void SetupSystem()
        {
            // Stops the systems and resets the editor before anything is reprogrammed, and marks
            // the clock-data skew as invalid.
            StopSystems();
            m_DPhyEditor.ResetParameters();
            Product.ClockDataSkewValid = false;

            m_DPhyEditor.SetBurstLpData("");
            // A fixed 16-byte HS burst is sent on all lanes, with no LP data.
            m_DPhyEditor.SetBurstHsData("0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F, 0x0F");
            m_DPhyEditor.SetSignalLane("All");

            MipiTimings sTiming = new MipiTimings();
            sTiming = this.Product.DefaultTiming;
            // Uses the first configured HS frequency; InitDso sets its timebase from the same
            // value.
            sTiming.HsFrequency = Product.HsFrequencies.Value[0];
            sTiming.LpFrequency = Product.LpFrequency.Value;
            sTiming.Mode = MipiModeE.SSC_DSC;

            // Timings are passed to the editor here and take effect only when Apply runs below.
            m_DPhyEditor.SetTimings(sTiming);

            MipiLevels mLevels = new MipiLevels();
            mLevels.SetLevels(0.0, 1.2, 0.3, 0.3);

            m_DPhyEditor.SetLevels("All", mLevels, false);

            // If alignment fails, the procedure aborts before Apply, so the levels set above are
            // never applied.
            if (!AlignClockData())
            {
                Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
                FireAbortRequest();
                return;
            }

            // A failed Apply requests an abort, but the settle delay and the InitHWSetting flag
            // below still run.
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Setup System failed");
                FireAbortRequest();
            }

            // 500 ms settling time before the hardware is marked as initialized.
            System.Threading.Thread.Sleep(500);
            Product.InitHWSetting = true;
        }

        private void InitDso()
        {
            // Reset first so earlier scope settings cannot affect the measurement.
            m_Dso.Reset();

            ScopeSourceE calibrationChannel1DSO;

            double frequency = Product.HsFrequencies.Value[0];

            DsoTriggerSourceE scopeSource;
            // The trigger source is the scope input of calibration channel 1, triggering on its
            // rising edge.
            GetTriggerSource(m_CalibrationChannel1.Value, out scopeSource);

            ScopeSourceE scopeChannel;
            GetScopeSource(m_CalibrationChannel1.Value, out scopeChannel);

            // Despite its name, this variable holds the scope source of calibration channel 2.
            GetScopeSource(m_CalibrationChannel2.Value, out calibrationChannel1DSO);

            m_Dso.DisplaySource(ScopeSourceE.FUNCtion1, false);
            // Each input is displayed by itself while it is centered and scaled to 0.15 V per
            // division.
            m_Dso.DisplaySource(scopeChannel, true);

            VFTriggerEdgeSetup tSetup = new VFTriggerEdgeSetup(scopeSource, DsoTriggerSlopeE.POSitive);

            m_Dso.SetTriggerEdgeMode(tSetup);
            m_Dso.SetTriggerLevel(scopeChannel, 0.25);

            CenterWaveForm(m_DsoChannelNormal.Value);
            m_Dso.GetChannel(m_DsoChannelNormal.Value).SetScale(0.15);

            m_Dso.SetTimeBasePosition(0.3e-6);
            // The time scale is 0.8 of one bit period; for example 1e9 Hz gives 0.8 ns.
            m_Dso.SetTimeBaseScale(0.8 / frequency);

            m_Dso.DisplaySource(scopeChannel, false);
            m_Dso.DisplaySource(calibrationChannel1DSO, true);

            CenterWaveForm(m_DsoChannelComplement.Value);
            m_Dso.GetChannel(m_DsoChannelComplement.Value).SetScale(0.15);

            m_Dso.SetHistogramAxis(HistogramAxisE.HORizontal);

            // A horizontal histogram with a 2.0 to 0 V window; MeasureAmplitude later changes this
            // window for each reading.
            m_Dso.SetHistogramVerticalLimits(2.0, 0);
            m_Dso.SetHistogramHorizontalLimits(-1e-6, 1e-6);

            m_Dso.SetTriggerSweep(DsoTriggerSweepE.AUTO);

            // If the scope rejects a rate of 40e9, it falls back to 20e9 with the same first
            // argument.
            try
            {
                m_Dso.SetSampling(65e3, 40e9);
            }
            catch (Exception)
            {
                m_Dso.SetSampling(65e3, 20e9);
            }

            // On instrument revision 5 or later, the display switches back to calibration channel
            // 1.
            if (m_Dso.Connected && m_Dso.InstrumentRevisionObject.Major >= 5)
            {
                m_Dso.DisplaySource(scopeChannel, true);
                m_Dso.DisplaySource(calibrationChannel1DSO, false);
            }

            m_Dso.SetMaskEyeFolding(true, ScopeSourceE.CHANnel1);
            m_Dso.SetColorGrade(true, ScopeSourceE.CHANnel1);

            m_Dso.SetHistogramMode(HistogramModeE.WAVeforms | HistogramModeE.MEASurement);

            // Stopping and clearing leaves an empty display for the single acquisitions in
            // MeasureAmplitude.
            m_Dso.StopAcquiring();
            m_Dso.ClearDisplay();

            SetupEmbedding();
        }

        
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            // A base failure ends the sequence with false; an abort returns true without
            // measuring.
            if (!base.Step(sequenceStepInfo))
                return false;

            if (Abort)
                return true;

            MipiLevels mLevels = new MipiLevels();

            // The current set amplitude goes into both of the last two level arguments.
            mLevels.SetLevels(0.0, 1.0, m_MeasValue.Value, 0.0 + m_MeasValue.Value);
            m_DPhyEditor.SetLevels("All", mLevels, false);

            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Measurement values cannot be applied");
                return false;
            }

            // One row per step: X is the set amplitude, and the Y plots and extra columns follow
            // from the two measurements.
            SetX(TableName, new VFValue(m_MeasValue));

            // Both outputs get a coarse centering pass (initSwingCenter true) before the fine
            // histogram peaks are read.
            double amplitude = MeasureAmplitude(true,true);

            m_SwingCalTables[0].Append(m_MeasValue.Value, amplitude);
            // The offset tables store the low level measured at each set amplitude, taken from
            // m_LowLevel, which MeasureAmplitude just wrote.
            m_OffsetCalTables[0].Append(m_MeasValue.Value, m_LowLevel.Value);

            AddY(TableName, "Measured Normal Amplitude", new VFValue(amplitude, UnitType.Voltage));
            AddEntry(TableName, "Measured Normal Low Level", m_LowLevel.Value);

            amplitude = MeasureAmplitude(true,false);

            m_SwingCalTables[1].Append(m_MeasValue.Value, amplitude);
            m_OffsetCalTables[1].Append(m_MeasValue.Value, m_LowLevel.Value);

            AddY(TableName, "Measured Complement Amplitude", new VFValue(amplitude, UnitType.Voltage));
            AddEntry(TableName, "Measured Complement Low Level", m_LowLevel.Value);

            // Holds the complement amplitude; MeasureAmplitude uses it in the next step to size
            // the scope scale.
            m_MeasAmplitude.Value = amplitude;

            // Only the complement amplitude decides whether the sweep goes on: it continues while
            // that amplitude exceeds Min.
            if (amplitude > m_MinValue.Value)
            {
                // The allowed deviation is a fifth of Max; with Max 0.5 V that is 0.1 V, so
                // setting 0.5 and measuring 0.38 fails.
                if (Math.Abs(m_MeasValue.Value - amplitude) > (m_MaxValue.Value / 5.0))
                {
                    Log(VFLogSeverityTypeE.Critical, "Signal deviates from expected value. Please check connections.");
                    Log(VFLogSeverityTypeE.Critical, "Amplitude expected {0}, measured {1}", Math.Round(m_MeasValue.Value, 3), Math.Round(amplitude, 3));
                    // The expected low level is minus half the set amplitude, for example -0.25 V
                    // for 0.5 V.
                    Log(VFLogSeverityTypeE.Critical, "Low Level expected {0}, measured {1}", Math.Round(m_MeasValue.Value / 2 * (-1), 3), Math.Round(m_LowLevel.Value, 3));
                    AddResult(TableName, false);
                    Result.Value = ProcedureResultType.Failed;
                    // A zeroed row records the failure; no next step is requested, so the sweep
                    // stops here.
                    SetX(TableName, new VFValue(0.0, UnitType.Voltage));
                    AddY(TableName, "Measured Normal Amplitude", new VFValue(0.0, UnitType.Voltage));
                    AddY(TableName, "Measured Complement Amplitude", new VFValue(0.0, UnitType.Voltage));
                    AddEntry(TableName, "Measured Normal Low Level", 0.0);
                    AddEntry(TableName, "Measured Complement Low Level", 0.0);
                    AddResult(TableName, false);
                }
                else
                {
                    // Steps are full above 0.18 V and halved below it. With the defaults and
                    // amplitudes near the set value, the set values run 0.5, 0.325, 0.15, 0.0625
                    // and then 0.02, clamped from -0.025.
                    if (amplitude > 0.18)
                        this.m_MeasValue.Value = this.m_MeasValue.Value - this.m_StepSize.Value;
                    else
                        this.m_MeasValue.Value = this.m_MeasValue.Value - this.m_StepSize.Value / 2;
                    // The 0.02 V floor keeps the set amplitude positive.
                    if (this.m_MeasValue.Value < 0.02)
                        this.m_MeasValue.Value = 0.02;
                    AddResult(TableName, true);
                    FireNextStepRequest();
                    GenerateStepMessage();
                }
            }
            else
            {
                // The final row, measured at or below Min, still counts as passed.
                AddResult(TableName, true);
                
                // A (0, 0) anchor row is appended only when Min is positive and the last amplitude
                // was positive. In the default sweep above this gives six rows.
                if (m_MinValue.Value > 0 && amplitude > 0)
                {
                    m_SwingCalTables[0].Append(0,0);
                    m_SwingCalTables[1].Append(0, 0);
                }
                // Any failed check returns true with a Failed result and skips saving, so the
                // station keeps its previous tables.
                if (!m_SwingCalTables[0].CheckMonotony())
                {
                    Result.Value = ProcedureResultType.Failed;
                    Log(VFLogSeverityTypeE.Critical, "Array is not monotonic. Please check measurement data.");
                    return true;
                }
                // At least five rows are required; the default sweep just meets this limit.
                if (m_SwingCalTables[0].Count < 5)
                {
                    Result.Value = ProcedureResultType.Failed;
                    Log(VFLogSeverityTypeE.Critical, "Not enough data. Please check measurement data.");
                    return true;
                }
                if (!m_SwingCalTables[1].CheckMonotony())
                {
                    Result.Value = ProcedureResultType.Failed;
                    Log(VFLogSeverityTypeE.Critical, "Array is not monotonic. Please check measurement data.");
                    return true;
                }
                if (m_SwingCalTables[1].Count < 5)
                {
                    Result.Value = ProcedureResultType.Failed;
                    Log(VFLogSeverityTypeE.Critical, "Not enough data. Please check measurement data.");
                    return true;
                }
                Result.Value = ProcedureResultType.Passed;

                // The direction is set again before the tables are copied and stored, so a later
                // reload can check monotony the same way.
                m_SwingCalTables[0].MonotonyY = MonotonyType.Decreasing;
                m_SwingCalTables[0].CopyToInitialCalTable();
                (m_SwingCalTables[0] as VFCalTable).TimeStamp = DateTime.Now;
                m_SwingCalTables[1].MonotonyY = MonotonyType.Decreasing;
                m_SwingCalTables[1].CopyToInitialCalTable();
                (m_SwingCalTables[1] as VFCalTable).TimeStamp = DateTime.Now;
                // The tables are stored under the same channel name and type that OnCreate reads
                // back.
                Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.DiffAmplHs, m_SwingCalTables, Offline);
                Station.SaveCalibrationTable(m_SwingCalTables[0] as VFCalTable, Offline, "");
                Station.SaveCalibrationTable(m_SwingCalTables[1] as VFCalTable, Offline, "");

                // The offset tables are saved without any monotony or row-count check.
                m_OffsetCalTables[0].CopyToInitialCalTable();
                (m_OffsetCalTables[0] as VFCalTable).TimeStamp = DateTime.Now;
                m_OffsetCalTables[1].CopyToInitialCalTable();
                (m_OffsetCalTables[1] as VFCalTable).TimeStamp = DateTime.Now;

                Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.LowLevelHs, m_OffsetCalTables, Offline);
                Station.SaveCalibrationTable(m_OffsetCalTables[0] as VFCalTable, Offline, "");
                Station.SaveCalibrationTable(m_OffsetCalTables[1] as VFCalTable, Offline, "");
            }
            return true;
        }

        private void GenerateStepMessage()
        {
            // The set value is rounded to 3 decimals and shown in mV; 0.325 V reads "325 mV".
            this.StepMessage = "Calibrating differential amplitude for " + (Math.Round(m_MeasValue.Value, 3) * 1e3) + " mV";
        }
        /// <summary>
        /// Measures one output as the difference between its most frequent high and low levels. It
        /// also updates that output's swing center and m_LowLevel.
        /// </summary>
        protected double MeasureAmplitude(bool initSwingCenter,bool normal)
        {
            double measure;

            ScopeSourceE calibrationChannel1DSO, calibrationChannel2DSO;
            GetScopeSource(m_CalibrationChannel1.Value, out calibrationChannel1DSO);
            GetScopeSource(m_CalibrationChannel2.Value, out calibrationChannel2DSO);
            
            
            if (m_Dso.Connected)
            {
                // The vertical scale is a sixth of the larger of the set value and the last
                // measured amplitude, capped at 0.3 V. For example, 0.5 V gives about 0.083 V.
                double scopeScale = m_MeasValue.Value / 6.0;
                double scopeScale2 = m_MeasAmplitude.Value / 6.0;

                if (scopeScale2 > scopeScale)
                    scopeScale = scopeScale2;
                if (scopeScale > 0.3)
                    scopeScale = 0.3;

                IVFAgDsoChannel scopeChannel;

                if (normal)
                {
                    scopeChannel = m_Dso.GetChannel(m_DsoChannelNormal.Value);
                    // The scope is started only in the normal branch; the complement measurement
                    // relies on the scope still running from the normal call before it.
                    m_Dso.Run();
                    m_Dso.DisplaySource(calibrationChannel1DSO, true);
                    m_Dso.DisplaySource(calibrationChannel2DSO, false);
                    m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, m_DsoChannelNormal.Value);
                    m_Dso.SetMaskEyeFolding(true, ScopeSourceE.CHANnel1);
                    // On revision 5 or later the graticule count is reduced to one; errors here
                    // are ignored.
                    if (m_Dso.InstrumentRevisionObject.Major >= 5)
                    {
                        try
                        {
                            int oldValue = m_Dso.GetNumberOfGraticule();
                            if (oldValue > 1)
                                m_Dso.SetNumberOfGraticule(1);
                        }
                        catch
                        { }
                    }

                    // The offset starts at the center found in the previous call, or 0 after Init.
                    scopeChannel.SetOffset(m_SwingCenterNormal.Value);
                }
                else
                {
                    scopeChannel = m_Dso.GetChannel(m_DsoChannelComplement.Value);
                    m_Dso.DisplaySource(calibrationChannel2DSO, true);
                    m_Dso.DisplaySource(calibrationChannel1DSO, false);
                    m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, m_DsoChannelComplement.Value);
                    m_Dso.SetMaskEyeFolding(true, ScopeSourceE.CHANnel1);
                    if (m_Dso.InstrumentRevisionObject.Major >= 5)
                    {
                        try
                        {
                            int oldValue = m_Dso.GetNumberOfGraticule();
                            if (oldValue > 1)
                                m_Dso.SetNumberOfGraticule(1);
                        }
                        catch
                        { }
                    }

                    scopeChannel.SetOffset(m_SwingCenterComplement.Value);
                }

                // The coarse pass uses a scale five times wider and a ±2 V histogram window, then
                // centers on the midpoint of the histogram extremes. For example, a max of 0.25
                // and a min of -0.25 give a center of 0 and a scale of about 0.083.
                if (initSwingCenter)
                {
                    scopeChannel.SetScale(scopeScale * 5.0);

                    m_Dso.SetHistogramVerticalLimits(2.0, -2.0);
                    m_Dso.ClearDisplay();
                    m_Dso.AcquireOnce();

                    // The 800 ms wait gives the single acquisition time to fill the histogram
                    // before it is read.
                    System.Threading.Thread.Sleep(800);

                    double histogramMax = m_Dso.GetHistogramMax();
                    double histogramMin = m_Dso.GetHistogramMin();

                    scopeScale = (histogramMax - histogramMin) / 6.0;

                    if (normal)
                    {
                        m_SwingCenterNormal.Value = (histogramMax + histogramMin) / 2.0;
                        scopeChannel.SetOffset(m_SwingCenterNormal.Value);
                    }
                    else
                    {
                        m_SwingCenterComplement.Value = (histogramMax + histogramMin) / 2.0;
                        scopeChannel.SetOffset(m_SwingCenterComplement.Value);
                    }                   
                }

                // The scale never drops below 0.01 V per division, even for very small swings.
                scopeChannel.SetScale(Math.Max(scopeScale, 0.01));
                
                System.Threading.Thread.Sleep(500);

                // A window from the center up to 2.0 V isolates the high level, so the most
                // frequent value is the high peak.
                if(normal)
                    m_Dso.SetHistogramVerticalLimits(2.0, m_SwingCenterNormal.Value);
                else
                    m_Dso.SetHistogramVerticalLimits(2.0, m_SwingCenterComplement.Value);

                m_Dso.ClearDisplay();
                m_Dso.AcquireOnce();

                System.Threading.Thread.Sleep(800);

                double higherPeak = m_Dso.GetHistogramMostFrequentlyValue();

                // A window from -2.0 V up to the center isolates the low level in the same way.
                // The display is not cleared or re-acquired for this reading.
                if (normal)
                    m_Dso.SetHistogramVerticalLimits(m_SwingCenterNormal.Value, -2.0);
                else
                    m_Dso.SetHistogramVerticalLimits(m_SwingCenterComplement.Value, -2.0);

                double lowerPeak = m_Dso.GetHistogramMostFrequentlyValue();

                // For example, a high of 0.24 and a low of -0.26 give 0.5 V, and the stored center
                // becomes -0.01 V for the next call.
                measure = higherPeak - lowerPeak;
                if (normal)
                    m_SwingCenterNormal.Value = (higherPeak + lowerPeak) / 2.0;
                else
                    m_SwingCenterComplement.Value = (higherPeak + lowerPeak) / 2.0;
                
                m_LowLevel.Value = lowerPeak;

            }
            else
            {
                // Without a scope connection, a simulated value is returned: the set value × 0.95
                // − 0.005, plus 0.015 for the complement. Setting 0.5 gives 0.47 and 0.485.
                m_LowLevel.Value = 0;
                measure = m_MeasValue.Value * 0.95 - 0.005;
                if (!normal)
                    measure += 0.015;

                System.Threading.Thread.Sleep(1000);
            }

            return measure;
        }

        protected override bool CleanUp(bool sequenceComplete)
        {
            // Invalidates the clock-data skew, as SetupSystem also does, before the base clean-up
            // runs.
            this.Product.ClockDataSkewValid = false;
            return base.CleanUp(sequenceComplete);
        }

        /*****Init graphcal table***/
        private bool InitGraphTable()
        {
            // The table's name matches TableName, so the rows written in Step land in this table.
            m_GraphTable = new VFGraphTable(TableName);

            m_GraphTable.Caption = this.TableName;

            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Calibrates the Generator Amplitude";

            m_GraphTable.DefineXAxis("Set Amplitude", new VFValue(0.0, UnitType.Voltage), m_MaxValue, -3, ScaleType.Linear);
            // The Y axis reaches just under Max + 0.1 V, leaving room for amplitudes somewhat
            // above the largest set value.
            m_GraphTable.DefineY1Axis("Measured Amplitude", new VFValue(0.0, UnitType.Voltage), new VFValue(m_MaxValue.Value + 0.1 - 0.00000000001, UnitType.Voltage), -3, ScaleType.Linear);

            m_GraphTable.AddXColumn("Set Amplitude", 0, 8);
            // These plot and column names must match the strings passed to AddY and AddEntry in
            // Step exactly.
            m_GraphTable.AddY1Plot("Measured Normal Amplitude", 0, 10, false);
            m_GraphTable.AddY1Plot("Measured Complement Amplitude", 0, 10, false);
            m_GraphTable.AddFurtherColumn("Measured Normal Low Level", UnitType.Voltage, -3, 0, 10, true);
            m_GraphTable.AddFurtherColumn("Measured Complement Low Level", UnitType.Voltage, -3, 0, 10, true);
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            // On failure this logs and returns false.
            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }
            AttachViewer(false);

            return true;
        }

        // protected members **************************************************

        protected VFValue m_MinValue = new VFValue("Min Swing Value", 0.05, 0, 0.2, UnitType.Voltage);
        /// <summary>
        /// Min defaults to 0.05 V (range 0–0.2) and Max to 0.5 V (range 0.2–0.8). Max is also the
        /// sweep start, and a fifth of it is the deviation limit.
        /// </summary>
        protected VFValue m_MaxValue = new VFValue("Max Swing Value", 0.5, 0.2, 0.8, UnitType.Voltage);
        /// <summary>
        /// Default 0.175 V, range 0.05–0.5; Step uses half of it once the amplitude is 0.18 V or
        /// lower.
        /// </summary>
        protected VFValue m_StepSize = new VFValue("Step Size", 0.175, 0.05, 0.5, UnitType.Voltage);

        /// <summary>
        /// Index 0 holds the normal output and index 1 the complement; both arrays are loaded in
        /// OnCreate and refilled by the sweep.
        /// </summary>
        protected VFCalTable1dim[] m_SwingCalTables;
        protected VFCalTable1dim[] m_OffsetCalTables;

        /// <summary>
        /// The current set amplitude, which starts at Max in Init and falls with each successful
        /// step.
        /// </summary>
        protected VFValue m_MeasValue = new VFValue("Set Value", 0.0, UnitType.Voltage);
        /// <summary>
        /// The low level of the most recent measurement, copied into the offset tables.
        /// </summary>
        protected VFValue m_LowLevel = new VFValue("Low Level", 0.0, UnitType.Voltage);
        protected VFValue m_MeasAmplitude = new VFValue("Meas Value",0.0,UnitType.Voltage);

        protected bool m_UpperIntervalMeasured;

        /// <summary>
        /// Per-output scope centers, refined on every measurement and reused as the next starting
        /// offset.
        /// </summary>
        protected VFValue m_SwingCenterNormal= new VFValue("Center of normal Swing", 0.0, UnitType.Voltage);
        protected VFValue m_SwingCenterComplement = new VFValue("Center of complement Swing", 0.0, UnitType.Voltage);

        /// <summary>
        /// The defaults 1 and 2 are overwritten in Init; ModifyConnectionSetupText adds its warning
        /// when the chosen values differ from Channel1 and Channel2.
        /// </summary>
        protected VFInteger m_DsoChannelNormal = new VFInteger("DSO channel Dp", 1);
        protected VFInteger m_DsoChannelComplement = new VFInteger("DSO channel Dn", 2);

        /// <summary>
        /// Set in OnCreate and used to build TableName in Init.
        /// </summary>
        protected string m_ChannelName;
        /// <summary>
        /// Filled from the channel name and refreshed before log messages that name them.
        /// </summary>
        private string m_ModuleName;
        private string m_GeneratorName;
    }
}
