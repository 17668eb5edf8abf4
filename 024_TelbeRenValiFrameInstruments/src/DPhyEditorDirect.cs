using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    internal class DPhyEditorDirect : VFVisaInstrument, IVFDPhyEditor
    {
        #region Variables

        private MipiPatternGenerator m_PatternGenerator;
        private bool m_Transaction;

        // Set-up kept until Connect builds the instruments from it.
        private string[] m_AwgAddresses;
        private string m_SyncAddress;
        private string m_DsoAddress;
        private string m_AwgModel = "M8195";
        private int m_Channels = 1;
        private bool m_AwgOffline;
        private bool m_DsoOffline;
        private bool m_ClockSeparated;
        private IVFArb[] m_Awgs;
        private VFAgDso m_Dso;

        private DPhyRunStateE m_State = DPhyRunStateE.Stopped;
        private double m_Progress;
        private MipiLevels m_Levels;
        private bool m_CalibratedLevels;

        // Impairments are sent whole to the generator whenever one of their values changes.
        private bool m_SJEnabled;
        private string m_SJChannel = "All";
        private double m_SJAmplitude;
        private double m_SJFrequency = 10000000;
        private bool m_CalibratedSJ;
        private bool m_RJEnabled;
        private string m_RJChannel = "All";
        private double m_RJRms;
        private bool m_CalibratedRJ;
        private bool m_IsiEnabled;
        private string m_IsiFile = "";
        private double m_IsiScale = 1;
        private double m_IsiAttenuation = 1;
        private bool m_InterferenceEnabled;

        #endregion

        #region ValiFrame instrument methods

        /// <summary>
        /// Both constructors set the same model, company and a new generator; keep them in step.
        /// </summary>
        public DPhyEditorDirect() : base("DPhy PlugIn")
        {
            m_model.Value = "D-Phy Frame Generator";
            m_company.Value = "TelbeRen";

            m_PatternGenerator = new MipiPatternGenerator();
            m_PatternGenerator.Progress += OnProgress;
        }

        public DPhyEditorDirect(string name) : base(name)
        {
            m_model.Value = "D-Phy Frame Generator";
            m_company.Value = "TelbeRen";

            m_PatternGenerator = new MipiPatternGenerator();
            m_PatternGenerator.Progress += OnProgress;
        }

        private void OnProgress(object sender, ProgressStatusArg status)
        {
            m_Progress = status.Progress;
        }

        /// <summary>
        /// Disconnects the generators and the scope that Connect opened.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        public override void Disconnect()
        {
            if (m_Awgs != null)
            {
                foreach (IVFArb awg in m_Awgs)
                {
                    awg.Disconnect();
                }
                m_Awgs = null;
            }
            if (m_Dso != null)
            {
                m_Dso.Disconnect();
                m_Dso = null;
            }
            m_Connected = false;
        }
        #endregion

        #region IVFDPhyEditor methods

        /// <summary>
        /// Calls do not nest: a second start just sets the flag again, and one end clears it.
        /// </summary>
        public void StartTransaction()
        {
            m_Transaction = true;
        }

        public void EndTransaction()
        {
            m_Transaction = false;
        }

        /// <summary>
        /// Only clears the transaction flag; the pattern generator is left as is, and the method
        /// always returns true.
        /// </summary>
        public override bool Reset()
        {
            if (m_Transaction)
                m_Transaction = false;
            return true;
        }

        /// <summary>
        /// Always reports success; the result does not depend on how the deskew went, so callers
        /// cannot detect a failed deskew from it.
        /// </summary>
        public bool DeskewAWG()
        {
            m_PatternGenerator.DeskewAWGs();
            return true;
        }
        #endregion

        #region Instrument set-up

        public DPhyRunStateE State
        {
            get { return m_State; }
        }

        /// <summary>
        /// The last progress the generator reported while it computed or uploaded a pattern.
        /// </summary>
        public double SystemFrameGenerationProgress()
        {
            return m_Progress;
        }

        public void SetAWGOfflineMode(bool awgOfflineMode)
        {
            m_AwgOffline = awgOfflineMode;
        }

        public void SetNumberOfChannels(int channelCount)
        {
            m_Channels = channelCount;
        }

        /// <summary>
        /// "M8190" selects M8190A modules; anything else M8195A modules with the M8197A sync
        /// module in front.
        /// </summary>
        public void SetAWGModel(string model)
        {
            m_AwgModel = model;
        }

        public void SetInstruments(string[] awgAdresses, string awgSyncModuleAddress, string dsoAdress)
        {
            m_AwgAddresses = awgAdresses;
            m_SyncAddress = awgSyncModuleAddress;
            m_DsoAddress = dsoAdress;
        }

        public void GetInstruments(out string[] awgAdresses, out string dsoAdress)
        {
            awgAdresses = m_AwgAddresses;
            dsoAdress = m_DsoAddress;
        }

        /// <summary>
        /// The generator derives the AWG sample rate from the data rates itself, so nothing is set.
        /// </summary>
        public void SetAWGSampleRate(double samplingValue)
        {
        }

        public void SetDSOOffline(bool scopeOffline)
        {
            m_DsoOffline = scopeOffline;
        }

        public void SetClockOnSeparateModule(bool separated)
        {
            m_ClockSeparated = separated;
        }

        /// <summary>
        /// Builds the AWG modules as MipiSystem does (the sync module first when one is given),
        /// connects those with an address unless offline, and hands them with the scope to the
        /// generator, which then loads the "DPhy" calibration data and initialises the AWGs.
        /// </summary>
        public bool Connect()
        {
            List<string> addresses = new List<string>();
            if (!String.IsNullOrEmpty(m_SyncAddress))
            {
                addresses.Add(m_SyncAddress);
            }
            if (m_AwgAddresses != null)
            {
                addresses.AddRange(m_AwgAddresses);
            }
            m_Awgs = new IVFArb[Math.Max(4, addresses.Count)];
            for (int n = 0; n < m_Awgs.Length; n++)
            {
                if (m_AwgModel == "M8190")
                {
                    m_Awgs[n] = new VFAgM8190A();
                }
                else if (n == 0 && !String.IsNullOrEmpty(m_SyncAddress))
                {
                    m_Awgs[n] = new VFAgM8197A();
                }
                else
                {
                    m_Awgs[n] = new VFAgM8195A();
                }
                if (!m_AwgOffline && n < addresses.Count && !String.IsNullOrEmpty(addresses[n]))
                {
                    m_Awgs[n].Connect(addresses[n], new TimeSpan(0, 0, 15), false, false);
                }
            }
            m_Dso = new VFAgDso();
            if (!m_DsoOffline && !String.IsNullOrEmpty(m_DsoAddress))
            {
                m_Dso.Connect(m_DsoAddress, new TimeSpan(0, 0, 30), false, false);
            }

            MipiBusLayout busLayout = new MipiBusLayout();
            busLayout.Active = new bool[] { true };
            busLayout.NumberOfLanes = new int[] { m_Channels };
            m_PatternGenerator.BusLayout = busLayout;
            m_PatternGenerator.SetInstruments(m_Awgs, m_ClockSeparated, m_Dso);
            m_PatternGenerator.SetChannels(m_Channels);
            m_PatternGenerator.CalibrationTablePath = "DPhy";
            m_PatternGenerator.LoadCalibrationData("DPhy");
            m_PatternGenerator.InitAwgSetting(m_PatternGenerator.MipiTiming);
            m_Connected = true;
            return true;
        }
        #endregion

        #region Pattern

        public void SetSyncWord(string syncWord)
        {
            m_PatternGenerator.SetSyncByte(syncWord);
        }

        public void LSBFirst(bool lsbFirst)
        {
            m_PatternGenerator.LsbFirst = lsbFirst;
        }

        /// <summary>
        /// Changes the timings last given to SetTimings, which must come first: the generator
        /// works the pattern out from complete timings. The data rate setters do the same.
        /// </summary>
        public void SetPatternMode(MipiModeE mode)
        {
            MipiTimings timings = m_PatternGenerator.MipiTiming;
            timings.Mode = mode;
            SetTimings(timings);
        }

        public void SetBurstHsData(string hsdata)
        {
            m_PatternGenerator.SetHsData(hsdata);
        }

        public void SetBurstLpData(string lpdata)
        {
            m_PatternGenerator.SetLpData(lpdata);
        }

        public void SetBurstHsDataFile(string hsdata)
        {
            m_PatternGenerator.LoadDataFromFile(true, hsdata);
        }

        public void SetBurstLpDataFile(string lpdata)
        {
            m_PatternGenerator.LoadDataFromFile(false, lpdata);
        }

        /// <summary>
        /// Loads the sequence file; the data rates set here stay in force.
        /// </summary>
        public void SetSequence(string sequence)
        {
            m_PatternGenerator.LoadSequenceFromFile(sequence, false);
        }

        public void SetLPFraming(bool lpFraming)
        {
            m_PatternGenerator.ManualLpFraming = lpFraming;
        }

        public void SetTriggeredStart(bool trigStart)
        {
            m_PatternGenerator.SetTriggeredStart(trigStart);
        }

        public void BlockTriggeredStart(SequenceStartBlockE sequenceStartBlock)
        {
            m_PatternGenerator.TriggeredSequenceStart = sequenceStartBlock;
        }

        public bool ModifySequenceBlockLength(string blockName, int blockLength)
        {
            m_PatternGenerator.ModifySequenceBlockLength(blockName, blockLength);
            return true;
        }

        public bool ModifyBlockPayload(string lane, string blockName, string blockPayLoad)
        {
            m_PatternGenerator.ModifyBlockPayload(lane, blockName, blockPayLoad);
            return true;
        }
        #endregion

        #region Timing and levels

        public void SetHsDataRate(double hsDataRate)
        {
            MipiTimings timings = m_PatternGenerator.MipiTiming;
            timings.HsFrequency = hsDataRate;
            SetTimings(timings);
        }

        public void SetLpDataRate(double lpDataRate)
        {
            MipiTimings timings = m_PatternGenerator.MipiTiming;
            timings.LpFrequency = lpDataRate;
            SetTimings(timings);
        }

        public void SetHsTransitionTime(double timeValue)
        {
            m_PatternGenerator.SetHsTransitionTime(timeValue);
        }

        public void SetLpTransitionTime(double timeValue)
        {
            m_PatternGenerator.SetLpTransitionTime(timeValue);
        }

        /// <summary>
        /// The pattern parameters are recalculated from the timings, as the editor does before it
        /// applies levels, pattern and impairments.
        /// </summary>
        public void SetTimings(MipiTimings timings)
        {
            m_PatternGenerator.SetTimings(timings);
            m_PatternGenerator.CalculatePatternParameter(timings, false);
        }

        /// <summary>
        /// The generator takes the lane with each level setting, so there is nothing to select.
        /// </summary>
        public void SetSignalLane(string signalLane)
        {
        }

        public void SetSignalType(MipiSignalType signalType)
        {
        }

        public void SetLevels(string channel, MipiLevels ml, bool useCalibration)
        {
            m_Levels = ml;
            m_CalibratedLevels = useCalibration;
            m_PatternGenerator.SetLevels(channel, ml, useCalibration);
        }

        public void EnableCalibratedLevels(bool enable)
        {
            m_CalibratedLevels = enable;
        }

        public void SetAmplifierValues(int generatorNumber, double amplitude, double offset)
        {
            m_PatternGenerator.SetAwgOutputLevels(generatorNumber, amplitude, offset);
        }
        #endregion

        #region Impairments

        private void ApplySJ()
        {
            m_PatternGenerator.SetSJAwg(m_CalibratedSJ, m_SJChannel, m_SJEnabled ? m_SJAmplitude : 0, m_SJFrequency);
        }

        public void EnableSJ(bool enable)
        {
            m_SJEnabled = enable;
            ApplySJ();
        }

        public void SetSJChannel(string channel)
        {
            m_SJChannel = channel;
            ApplySJ();
        }

        public void SetSJ(double amplitude, double frequency)
        {
            m_SJAmplitude = amplitude;
            m_SJFrequency = frequency;
            ApplySJ();
        }

        public void EnableCalibratedSJ(bool enable)
        {
            m_CalibratedSJ = enable;
            ApplySJ();
        }

        private void ApplyRJ()
        {
            m_PatternGenerator.SetRJAwg(m_CalibratedRJ, m_RJChannel, m_RJEnabled ? m_RJRms : 0);
        }

        public void EnableRJ(bool enable)
        {
            m_RJEnabled = enable;
            ApplyRJ();
        }

        public void SetRJChannel(string channel)
        {
            m_RJChannel = channel;
            ApplyRJ();
        }

        public void SetRJRms(double rmsValue)
        {
            m_RJRms = rmsValue;
            ApplyRJ();
        }

        public void EnableCalibratedRJ(bool enable)
        {
            m_CalibratedRJ = enable;
            ApplyRJ();
        }

        /// <summary>
        /// Attenuation and scaling are always sent; the file only while ISI is enabled.
        /// </summary>
        private void ApplyIsi()
        {
            m_PatternGenerator.SetIsi(m_IsiEnabled ? m_IsiFile : "", m_IsiAttenuation, m_IsiScale);
        }

        public void SetIsiState(bool enable)
        {
            m_IsiEnabled = enable;
            ApplyIsi();
        }

        public void SetIsi(string file)
        {
            m_IsiFile = file;
            ApplyIsi();
        }

        public void SetIsiScale(double isiScale)
        {
            m_IsiScale = isiScale;
            ApplyIsi();
        }

        public void SetIsiAttn(double attenuation)
        {
            m_IsiAttenuation = attenuation;
            ApplyIsi();
        }

        /// <summary>
        /// As the editor does: the spike energy is the distance between the threshold and the LP
        /// level last set with SetLevels (low level for LLEV, high level for HLEV); OFF clears it.
        /// </summary>
        public void SetESpikeArea(string line, DPhyESpikeModeE eSpikeMode, double eSpikeArea, double highThreshold, double lowThreshold)
        {
            switch (eSpikeMode)
            {
                case DPhyESpikeModeE.LLEV:
                    m_PatternGenerator.SetSpikeEnergy(10, lowThreshold - m_Levels.V_OLp, eSpikeArea, m_CalibratedLevels);
                    break;
                case DPhyESpikeModeE.HLEV:
                    m_PatternGenerator.SetSpikeEnergy(-10, m_Levels.V_OHp - highThreshold, eSpikeArea, m_CalibratedLevels);
                    break;
                case DPhyESpikeModeE.OFF:
                    m_PatternGenerator.SetSpikeEnergy(0, 0, 0, false);
                    break;
            }
        }

        public void SetLpPulseWidth(double value)
        {
            m_PatternGenerator.LpPulseWidth = value;
        }

        public void SetHsDisturbance(bool enabled, string lane, string initPattern, string exitPattern)
        {
            m_PatternGenerator.HsDisturbance = enabled;
            m_PatternGenerator.SetHsDisturbance(lane, initPattern, exitPattern);
        }

        /// <summary>
        /// Disabling sends zero interference to the clock and data lanes, as the editor does.
        /// </summary>
        public void EnableSignalInterference(bool enable)
        {
            m_InterferenceEnabled = enable;
            if (!enable)
            {
                m_PatternGenerator.SetInterferenceAwg("Clock", MipiInterferenceE.Both, 0, 10000000);
                m_PatternGenerator.SetInterferenceAwg("Data", MipiInterferenceE.Both, 0, 10000000);
            }
        }

        /// <summary>
        /// COMMON disturbs both wires of the lane, DIFFERENTIAL the positive and INVERTED the
        /// negative one; BOTH interferes in LP and HS mode. Nothing is sent while interference is
        /// disabled.
        /// </summary>
        public void SetSignalInterference(string lane, MipiSignalType pair, DPhyModeE mode, double amplitudePK, double frequency, bool useCalibration)
        {
            if (!m_InterferenceEnabled)
            {
                return;
            }
            string wire = lane;
            if (pair == MipiSignalType.DIFFERENTIAL)
            {
                wire = lane + "p";
            }
            else if (pair == MipiSignalType.INVERTED)
            {
                wire = lane + "n";
            }
            MipiInterferenceE interference = MipiInterferenceE.Both;
            if (mode == DPhyModeE.HSpeed)
            {
                interference = MipiInterferenceE.HS;
            }
            else if (mode == DPhyModeE.LPower)
            {
                interference = MipiInterferenceE.LP;
            }
            m_PatternGenerator.SetInterferenceAwg(wire, interference, amplitudePK, frequency);
        }

        /// <summary>
        /// Module and generator give the generator's channel index: two channels per M8190A
        /// module, four per M8195A module.
        /// </summary>
        public void SetSkew(int module, int generator, double skew)
        {
            int channelsPerModule = m_AwgModel == "M8190" ? 2 : 4;
            m_PatternGenerator.SetSkew((module - 1) * channelsPerModule + generator - 1, skew);
        }

        /// <summary>
        /// The delay in UI is turned into seconds at the present HS data rate.
        /// </summary>
        public void SetDelayUI(string line, double valueUI)
        {
            m_PatternGenerator.SetDelay(line, valueUI / m_PatternGenerator.MipiTiming.HsFrequency);
        }
        #endregion

        #region Run

        /// <summary>
        /// As the editor applies: AWG timing, then the delays; the sequence is stored on the AWGs
        /// unless the delays already brought it there.
        /// </summary>
        public bool Apply()
        {
            m_PatternGenerator.SetAwgTiming();
            if (!m_PatternGenerator.ApplyDelays())
            {
                m_PatternGenerator.StoreSequence("@Instrument");
            }
            return true;
        }

        public bool ApplyDelays()
        {
            m_PatternGenerator.ApplyDelays();
            return true;
        }

        public void Start()
        {
            m_PatternGenerator.Start();
            m_State = DPhyRunStateE.Running;
        }

        public void Stop()
        {
            m_PatternGenerator.Stop();
            m_State = DPhyRunStateE.Stopped;
        }

        public void Abort()
        {
            m_PatternGenerator.Abort();
            m_State = DPhyRunStateE.Stopped;
        }

        public void ResetParameters()
        {
            m_PatternGenerator.SetToDefault();
        }

        public void SendAWGTrigger()
        {
            m_PatternGenerator.SendTrigger();
        }

        public void SaveSetting(string settingName)
        {
            m_PatternGenerator.SaveSetting(settingName);
        }
        #endregion

        #region Calibration tables

        /// <summary>
        /// type must be a MipiCalibrationTypeE member name.
        /// </summary>
        public VFCalTable[] GetCalibrationTable(string channel, string type)
        {
            return m_PatternGenerator.GetCalibrationTable(channel, (MipiCalibrationTypeE)Enum.Parse(typeof(MipiCalibrationTypeE), type));
        }

        public void SetCalibrationTable(string channel, string type, VFCalTable[] calData)
        {
            m_PatternGenerator.SetCalibrationTable(channel, (MipiCalibrationTypeE)Enum.Parse(typeof(MipiCalibrationTypeE), type), calData);
        }

        public void SaveCalibrationTable(VFCalTable table, bool offline, string calPath)
        {
            m_PatternGenerator.LoadCalTable(table, calPath, offline);
        }
        #endregion
    }
}
