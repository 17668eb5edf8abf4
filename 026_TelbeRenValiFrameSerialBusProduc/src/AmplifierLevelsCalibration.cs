/*
 * Calibrates the output amplitude and offset of each generator on one named module against scope
 * measurements. The results go into a one-dimensional calibration table as one amplitude/offset
 * pair per generator. OnCreate loads the stored table and derives a history state from it. Init
 * clears the table, picks the module's first generator, computes the target levels and prepares
 * the scope, and SetupSystem programs a low-power pattern with default amplifier values. Each Step
 * adjusts one generator until its measured levels hit the target, appends the pair, and moves on
 * to the next scope channel and generator while NextStep allows. The last Step stamps the table
 * and stores it through Station.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    public class AmplifierLevelsCalibration : MipiProcedure
    {
        /// <summary>
        /// Only element 0 is read or written here; it holds the amplitude/offset pairs in generator
        /// order.
        /// </summary>
        protected VFCalTable1dim[] m_CalTable;
        /// <summary>
        /// Index of the generator being calibrated: set by Init from the module number and
        /// incremented once per completed Step.
        /// </summary>
        protected int m_GeneratorNumber;
        private string m_ModuleName;
        private double m_Offset;
        private double m_Amplitude;
        /// <summary>
        /// Scope input for the current generator. It is editable, but Init resets it to 1 and each
        /// Step moves it up by one, so generator k of the module is expected on scope channel k.
        /// </summary>
        protected VFInteger m_DsoChannel = new VFInteger("DSO channel Dp", 1);
        /// <summary>
        /// These two levels are private and never changed here, so the targets derived in Init stay
        /// fixed at 1.0 V and -0.2 V.
        /// </summary>
        private readonly VFValue m_Voh = new VFValue("LP High Level", 1.0, UnitType.Voltage);
        private readonly VFValue m_Vol = new VFValue("LP Low Level", -0.2, UnitType.Voltage);
        /// <summary>
        /// Both defaults are the starting point of every adjustment loop and the reference for its
        /// drift limit.
        /// </summary>
        private readonly double m_DefaultAmplitude = MipiPatternGenerator.DefaultAwgAmplitude;
        private readonly double m_DefaultOffset = MipiPatternGenerator.DefaultAwgOffset;

        public AmplifierLevelsCalibration(int procedureID, string module)
            : base(procedureID, MipiChannelE.All)
        {
            Name = "Amplifier Level Calibration " + module;
            m_ModuleName = module;
            Description = "This procedure does the calibration of levels for the generators.";
            m_AppendDateToName = true;
            m_IsCalibrationProcedure.Value = true;
        }

        public override bool OnCreate()
        {
            if (!base.OnCreate())
                return false;
            // The tested channel follows from the module name, so ChannelName below resolves to
            // this module's channel before the calibration table is fetched.
            m_TestedChannel.Value = GetChannelIndexFromModule(m_ModuleName);
            string channelName = ChannelName;
            Name = "Amplifier Level Calibration " + m_ModuleName;
            m_DsoChannel.Visibility = VFVisibilityE.Editable;
            Properties.Add(m_DsoChannel);
            m_UseSwingCalibration.SetValueAndDefault(false);
            m_CalTable = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.OutputAmplifier);
            // A table with fewer than two points counts as never calibrated. Otherwise its time
            // stamp is shown in the name, and the state depends on whether the stored layout still
            // fits the current configuration and whether it was made offline.
            if (m_CalTable[0] != null && m_CalTable[0].Count >= 2)
            {
                m_LastCalibrationDate.Value = m_CalTable[0].TimeStamp;
                Name += "; " + m_LastCalibrationDate;
                if (CheckConfiguration())
                {
                    State = SequenceTargetStateE.FailedHistory;
                }
                else if (m_CalTable[0].IsOffline())
                    State = SequenceTargetStateE.PassedOfflineHistory;
                else
                    State = SequenceTargetStateE.PassedHistory;
            }
            else
                State = SequenceTargetStateE.FailedHistory; 
            return true;
        }

        /// <summary>
        /// Returns true when the stored table does not fit the current setup, which OnCreate turns
        /// into a failed history state.
        /// </summary>
        private bool CheckConfiguration()
        {
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8195A)
            {
                // In the four-generator configuration a valid table holds four pairs, so anything
                // shorter is rejected.
                if (m_CalTable[0].Count < 4)
                    return true;
                double clock;
                double clock2;
                // Index 2 is the third generator's pair. A zero amplitude there is what
                // CheckM8195Channels writes as padding, and it only fails the table when
                // CheckM8195Config also reports true for this module.
                m_CalTable[0].Get(2, out clock, out clock2);
                if (clock == 0 && CheckM8195Config(m_ModuleName))
                    return true;
            }
            else if (m_CalTable[0].MaxSize == 0)
                return true;
            return false;
        }

        /// <summary>
        /// The two-generator configuration names the connection after the channel, and the other
        /// configuration names it after the module.
        /// </summary>
        public override string GetConnectionName()
        {
            string name = "IntraModule Skew Calibration ";
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                name += ChannelName;
                name += " M8190A";
            }
            else
            {
                name += m_ModuleName;
                name += " M8195A";
            }
                return name;
        }

        protected override bool Init()
        {
            // The table name is set before base.Init runs, and InitGraphTable later reads the same
            // TableName.
            TableName = "Amplifier Calibration " + m_ModuleName;
            if (!base.Init())
                return false;
            if (Abort)
                return false;
            InitGraphTable();
            // Earlier pairs are dropped so that Step can append the new ones in generator order
            // from index 0.
            m_CalTable[0].Clear();
            m_DsoChannel.Value = 1;
            // The module number is the text after "Module " (seven characters), so "Module 3"
            // gives 3. A name whose tail is not an integer throws FormatException here.
            m_GeneratorNumber = GetGeneratorNumber(int.Parse(m_ModuleName.Substring(7)));
            // With the fixed levels the target offset is (0.5 + (-0.1)) / 2 = 0.2 V and the target
            // amplitude is (1.0 - (-0.2)) / 2 = 0.6 V.
            m_Offset = (m_Voh.Value / 2 + m_Vol.Value / 2) / 2;
            m_Amplitude = (m_Voh.Value - m_Vol.Value) / 2;
            // Any exception from scope setup, including centering, ends Init with a critical log
            // instead of propagating.
            try
            {
                InitDso();
            }
            catch (Exception)
            {
                Log(VFLogSeverityTypeE.Critical, "Waveforms on all channels cannot be centered. Please check if all channels are connected correctly");
                return false;
            }
            GenerateStepMessage();
            return true;
        }

        /// <summary>
        /// Programs the generators with a fixed low-power pattern at default amplifier values, so
        /// the first measurement in Step starts from a known state.
        /// </summary>
        protected override void SetupSystem() 
        {
            StopSystems();
            m_DPhyEditor.ResetParameters();
            byte[] burstData = new byte[0];
            for (int x = 0; x < burstData.Length; x++)
                burstData[x] = 0xFF;
            byte[][] hsBurstArray = new byte[Product.NumberOfChannels][];
            for (int i = 0; i < Product.NumberOfChannels; i++)
                hsBurstArray[i] = burstData;
            m_DPhyEditor.SetBurstLpData("");
            byte[][] lpBurstArray = new byte[Product.NumberOfChannels][];
            for (int i = 0; i < Product.NumberOfChannels; i++)
                lpBurstArray[i] = new [] { (byte)0xAA, (byte)0xAA};
            m_DPhyEditor.SetBurstHsData("0xAA, 0xAA");
            // Each module sets the defaults on its own generator indices. These are the same
            // indices GetGeneratorNumber returns as starting points: 0, then 2 or 4, then 8.
            if (m_ModuleName == "Module 1")
            {
                m_DPhyEditor.SetAmplifierValues(0, m_DefaultAmplitude, m_DefaultOffset);
                m_DPhyEditor.SetAmplifierValues(1, m_DefaultAmplitude, m_DefaultOffset);
                if (m_ParBertConfiguration == MipiParBERTConfigE.M8195A)
                {
                    m_DPhyEditor.SetAmplifierValues(2, m_DefaultAmplitude, m_DefaultOffset);
                    m_DPhyEditor.SetAmplifierValues(3, m_DefaultAmplitude, m_DefaultOffset);
                }
            }
            else if (m_ModuleName == "Module 2")
            {
                if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
                {
                    m_DPhyEditor.SetAmplifierValues(2, m_DefaultAmplitude, m_DefaultOffset);
                    m_DPhyEditor.SetAmplifierValues(3, m_DefaultAmplitude, m_DefaultOffset);
                }
                else
                {
                    m_DPhyEditor.SetAmplifierValues(4, m_DefaultAmplitude, m_DefaultOffset);
                    m_DPhyEditor.SetAmplifierValues(5, m_DefaultAmplitude, m_DefaultOffset);
                    m_DPhyEditor.SetAmplifierValues(6, m_DefaultAmplitude, m_DefaultOffset);
                    m_DPhyEditor.SetAmplifierValues(7, m_DefaultAmplitude, m_DefaultOffset);
                }
            }
            else if (m_ModuleName == "Module 3")
            {
                // The two-generator configuration has no third module. The message is logged, but
                // setup still continues.
                if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
                    Log(VFLogSeverityTypeE.Critical, "Configuration not supported. Please check");
                else
                {
                    m_DPhyEditor.SetAmplifierValues(8, m_DefaultAmplitude, m_DefaultOffset);
                    m_DPhyEditor.SetAmplifierValues(9, m_DefaultAmplitude, m_DefaultOffset);
                    m_DPhyEditor.SetAmplifierValues(10, m_DefaultAmplitude, m_DefaultOffset);
                    m_DPhyEditor.SetAmplifierValues(11, m_DefaultAmplitude, m_DefaultOffset);
                }
            }
            // Only the frequencies from the product are used; Mode is set to Off.
            MipiTimings t = new MipiTimings
                            {
                                HsFrequency = (double)Product.HsFrequencies.Value[0],
                                LpFrequency = Product.LpFrequency.Value,
                                Mode = MipiModeE.Off
                            };
            m_DPhyEditor.SetTimings(t);

            // LP 0/1 Level
            Product.ClockDataSkewValid = false;
            // The low and high levels become the Vol and Voh values whose midpoint and half-swing
            // Init uses as targets.
            MipiLevels levels = new MipiLevels();
            levels.SetLevels(m_Vol.Value, m_Voh.Value, 0.0, 0.0);
            m_DPhyEditor.SetLevels("All", levels, false);
            // The skew flag is cleared just before alignment. If alignment fails, the method
            // returns before Apply, so no levels are applied.
            if (!AlignClockData())
            {
                Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
                FireAbortRequest();
                return;
            }
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Setup System failed");
                FireAbortRequest();
            }
            Product.InitHWSetting = true;
        }

        private void InitDso()
        {
            m_Dso.Reset();
            double hsFrq = Product.HsFrequencies[0];
            double lpFrq = Product.LpFrequency.Value;

            VFTriggerEdgeSetup edgeSetup = new VFTriggerEdgeSetup(DsoTriggerSourceE.CHANnel1, DsoTriggerSlopeE.POSitive); 
            // Two low-power periods per division; for example, a 10 MHz LP frequency gives 200 ns
            // per division.
            m_Dso.SetTimeBaseScale(2 / lpFrq);
            m_Dso.SetTimeBasePosition(0);
            m_Dso.SetTriggerEdgeMode(edgeSetup);
            m_Dso.GetChannel(1).SetScale(0.3);
            // A fixed 0.25 V trigger level lets channel 1 trigger before centering. The threshold
            // returned by centering, scaled by 1.2, then replaces it.
            m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel1, 0.25);
            double triggerThreshold = CenterWaveForm(1);
            m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel1, triggerThreshold * 1.2);
            m_Dso.GetChannel(2).SetScale(0.3);
            CenterWaveForm(2);
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);
            // Scopes whose series name contains "50000_Series" get half the second sampling
            // argument that other scopes get.
            if (m_Dso.DsoSeries.ToString().Contains("50000_Series"))
                m_Dso.SetSampling(800000, 2000000000);
            else
                m_Dso.SetSampling(800000, 4000000000);
            m_Dso.SetHistogramMode(HistogramModeE.MEASurement);
            m_Dso.ClearDisplay();
            SetupEmbedding();
        }

        /// <summary>
        /// Maps a module number to the index of its first generator. Module 1 always gives 0. Any
        /// other module gives 2 in the two-generator configuration, and 4 or 8 for modules 2 or 3
        /// in the other one. Other numbers log a critical entry and return 0.
        /// </summary>
        protected int GetGeneratorNumber(int awgModuleNumber)
        {
            int number = 0;
            if (awgModuleNumber == 1)
                number = 0;
            else
            {
                if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
                    number = 2;
                else if (awgModuleNumber == 2)
                    number = 4;
                else if (awgModuleNumber == 3)
                    number = 8;
                else
                    Log(VFLogSeverityTypeE.Critical, "");
            }
            return number;
        }

        /// <summary>
        /// Only values 1 to 4 select a scope input; any other value falls back to channel 1.
        /// </summary>
        private ScopeSourceE GetChannel(int channel)
        {
            ScopeSourceE source = ScopeSourceE.CHANnel1;
            switch (channel)
            {
                case 1:
                    source = ScopeSourceE.CHANnel1;
                    break; 
                case 2:
                    source = ScopeSourceE.CHANnel2;
                    break;
                case 3:
                    source = ScopeSourceE.CHANnel3;
                    break;
                case 4:
                    source = ScopeSourceE.CHANnel4;
                    break;
            }
            return source;
        }

        private bool CheckMeasuredLevels(double offset, double amplitude)
        {
            // Passes when the offset is within 5 mV of 0.2 V and the amplitude is within 1 % of
            // 0.6 V, that is 0.594 V to 0.606 V.
            if ((Math.Abs(offset - m_Offset) < 0.005) && (Math.Abs(amplitude - m_Amplitude) / m_Amplitude < 0.01))
                return true;
            return false;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
                return false;
            if (Abort)
                return true;
            double tmp = 0;
            double maxLo =0;
            double offset;
            double amplitude;
            double gauss;
            // Offline runs skip the measurement loop and record these defaults unchanged.
            double newOffset = m_DefaultOffset;
            double newAmplitude = m_DefaultAmplitude;
            if (!Offline)
            {
                ScopeSourceE channel = GetChannel(m_DsoChannel.Value);

                // The first vertical scale hint is 2. Later passes use the swing measured in the
                // previous pass.
                double scale = 2;
                do
                {
                    // The amplitude sent to the generator is capped at 1.
                    if (newAmplitude > 1)
                        newAmplitude = 1;
                    m_DPhyEditor.SetAmplifierValues(m_GeneratorNumber, newAmplitude, newOffset);
                    AutoScaleChannelMeasureLevels(channel, scale, out gauss, out offset, out maxLo, out tmp);
                    // The measured swing is the difference of the two measured levels; it serves
                    // both as the amplitude checked against the target and as the next scale hint.
                    scale = maxLo - tmp;
                    if (CheckMeasuredLevels(offset, maxLo - tmp))
                        break;
                    double deltaOffset = offset - m_Offset;
                    double deltaAmplitude = scale - m_Amplitude;
                    newOffset -= deltaOffset;
                    // The amplitude error is rescaled from measured volts to setting units by
                    // default/target. For example, a measured swing of 0.66 V (10 % high) lowers
                    // the setting by 10 % of the default amplitude, and an offset of 0.23 V lowers
                    // the offset setting by 0.03.
                    newAmplitude -= deltaAmplitude * m_DefaultAmplitude / m_Amplitude;
                    // The loop ends only on convergence or here. The run fails and the defaults
                    // are restored once the offset drifts more than 0.1 from its default or the
                    // amplitude moves more than 35 % from its default.
                    if ((Math.Abs(newOffset - m_DefaultOffset) > 0.1) || (Math.Abs(newAmplitude - m_DefaultAmplitude) / m_DefaultAmplitude > 0.35))
                    {
                        Log(VFLogSeverityTypeE.Critical, "Measured amplitude or offset deviates too much from the expected values. Check the setup."); 
                        m_DPhyEditor.SetAmplifierValues(m_GeneratorNumber, m_DefaultAmplitude, m_DefaultOffset);
                        return false;
                    }
                } while (true);
            }
            // The column labelled "Generator Number" actually receives the scope channel, which
            // counts 1, 2, 3 and so on per step.
            AddEntry(m_TableName, "Generator Number", m_DsoChannel.Value);
            AddEntry(m_TableName, "Target Offset", m_DefaultOffset);
            AddEntry(m_TableName, "Target Amplitude", m_DefaultAmplitude);
            AddEntry(m_TableName, "Offset", newOffset);
            AddEntry(m_TableName, "Amplitude", newAmplitude);
            AddResult(m_TableName, true);
            // One pair per step, stored as (amplitude, offset); CheckConfiguration later reads
            // index 2 in the same order.
            m_CalTable[0].Append(newAmplitude, newOffset);
            if (NextStep(sequenceStepInfo))
            {
                // Channel and generator advance together, and the step message is rebuilt after
                // the increment, so it names the next generator.
                m_DsoChannel.Value++;
                m_GeneratorNumber++;
                FireNextStepRequest();
                GenerateStepMessage();
                return true;
            }
            // The table is stored with no monotony requirement in either direction.
            m_CalTable[0].MonotonyY = MonotonyType.None;
            m_CalTable[0].MonotonyX = MonotonyType.None;
            m_CalTable[0].CopyToInitialCalTable();
            m_CalTable[0].TimeStamp = DateTime.Now;
            // MaxSize records the expected number of pairs for the configuration;
            // CheckConfiguration checks it on the next load.
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
                m_CalTable[0].MaxSize = 2;
            else
                m_CalTable[0].MaxSize = 4;
            Result.Value = ProcedureResultType.Passed;
            Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.OutputAmplifier, m_CalTable, Offline);
            Station.SaveCalibrationTable(m_CalTable[0], Offline, "");
            return true;
        }

        /// <summary>
        /// Returns false when the module has no further generators to calibrate for the current
        /// clock placement and channel count. Before returning false it appends two zero pairs, so
        /// the table still reaches its expected length.
        /// </summary>
        public bool CheckM8195Channels()
        {
            if (m_ModuleName == "Module 1" && Product.ClockOnSeparateModule)
            {
                m_CalTable[0].Append(0, 0);
                m_CalTable[0].Append(0, 0);
                return false;
            }
            if (m_ModuleName == "Module 2" && Product.ClockOnSeparateModule && Product.NumberOfChannels == 1)
            {
                m_CalTable[0].Append(0, 0);
                m_CalTable[0].Append(0, 0);
                return false;
            }
            if (m_ModuleName == "Module 2" && !Product.ClockOnSeparateModule && Product.NumberOfChannels == 2)
            {
                m_CalTable[0].Append(0, 0);
                m_CalTable[0].Append(0, 0);
                return false;
            }
            if (m_ModuleName == "Module 3" && Product.ClockOnSeparateModule && Product.NumberOfChannels == 3)
            {
                m_CalTable[0].Append(0, 0);
                m_CalTable[0].Append(0, 0);
                return false;
            }
            if (m_ModuleName == "Module 3" && !Product.ClockOnSeparateModule && Product.NumberOfChannels == 4)
            {
                m_CalTable[0].Append(0, 0);
                m_CalTable[0].Append(0, 0);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether another generator follows the one just stored. The two-generator
        /// configuration allows one extra step. The other configuration always allows the second
        /// step, and the third and fourth only while CheckM8195Channels returns true.
        /// </summary>
        protected virtual bool NextStep(VFSequenceStepInfo sequenceStepInfo)
        {
            
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8195A)
            {
                if (sequenceStepInfo.StepCount == 0)
                    return true;
                if (sequenceStepInfo.StepCount < 3 && CheckM8195Channels())
                    return true;
            }
            else if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A && (sequenceStepInfo.StepCount < 1))
                return true;
            return false;
        }

        protected override bool CleanUp(bool sequenceComplete)
        {
            // The skew flag is invalidated whether or not the sequence completed, because
            // SetupSystem's alignment changed the hardware.
            Product.ClockDataSkewValid = false;
            return base.CleanUp(sequenceComplete);
        }

        private bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable(TableName)
                {
                    Title = "Amplifier Offset and Amplitude",
                    SubTitle = "Calibrates the amplifier offset and amplitude"
                };
            m_GraphTable.AddFurtherColumn("Generator Number", UnitType.NoUnit, 0, 0, 1, true);
            m_GraphTable.AddFurtherColumn("Target Amplitude", UnitType.Voltage, -3, 0, 5, true);
            m_GraphTable.AddFurtherColumn("Amplitude", UnitType.Voltage, -3, 0, 5, true);
            m_GraphTable.AddFurtherColumn("Target Offset", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Offset", UnitType.Voltage, -3, 0, 8, true);
            // The column names here must match the names passed to AddEntry in Step.
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;
            if (!InitTableData(m_GraphTable))
            {
                Log("VFGraphTable", VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", Name);
                return false;
            }
            AttachViewer(false);
            return true;
        }

        /// <summary>
        /// Uses the current scope channel as the generator label, the same number written to the
        /// "Generator Number" column.
        /// </summary>
        private void GenerateStepMessage()
        {
            StepMessage = "Calibrating offset and amplitude for " + m_ModuleName + " - Generator " +
                          m_DsoChannel.Value;
        }
    }
}
