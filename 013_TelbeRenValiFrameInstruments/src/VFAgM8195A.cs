/*
 * Drives a four-output arbitrary waveform generator by sending SCPI text commands through the
 * inherited VISA connection. It also keeps a shared AwgParameter object of sampling-rate, memory
 * and granularity limits that the channel objects can read. The channel array is rebuilt by the
 * constructor, Connect, ConnectOffline and SetChannelMode, and its size and output numbers follow
 * the stored channel mode. Most level and output setters are passed on to each active channel
 * object, while the matching instrument-wide getters throw. Named diagnostic registers can be read
 * or written only after Connect has loaded the register list.
 */
using TelbeRen.ValiFrame.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFAgM8195A : VFVisaInstrument, IVFArb
    {

        /// <summary>
        /// Active output channels. The whole array is replaced whenever the mode changes, so any
        /// channel reference held from before a mode change points to an object no longer in use.
        /// </summary>
        private VFAgM8195AChannel[] m_Channels;
        /// <summary>
        /// Assigned only in the MARKer branch of SetChannelMode. It stays null until then and is
        /// not cleared when another mode is chosen later.
        /// </summary>
        private VFAgM8195AChannel[] m_MarkerChannels;
        /// <summary>
        /// Sampling-rate, memory and granularity limits for the current memory divider.
        /// SetExtendedMemoryDivider, SetFrequency, Connect and ConnectOffline overwrite them.
        /// </summary>
        internal AwgParameter m_Awg;
        /// <summary>
        /// Maps register names to numeric ids. It is built by SetupRegisterList during Connect and
        /// read by the string overloads of ReadRegister and WriteRegister.
        /// </summary>
        private Dictionary<string, int> m_Registers;
        /// <summary>
        /// Segment ids known to the instrument object. AddSegmentIdDefinition keeps them unique.
        /// </summary>
        List<int> m_DefinedSegments = new List<int>();
        /// <summary>
        /// Decides the channel count in GetNumberOfChannels. Reset replays it through
        /// SetChannelMode.
        /// </summary>
        internal VFAgM8195AChannelModeE m_ChannelMode;
        /// <summary>
        /// The last filter type passed to SetFirFilterType. SetChannelMode applies it again to the
        /// newly built channel objects.
        /// </summary>
        internal VFAgM8195AFirFilterTypeE m_FirMode = VFAgM8195AFirFilterTypeE.USER;
        /// <summary>
        /// 95 by default and 350 while SetExtendedDelayRange(true) is in effect.
        /// </summary>
        internal int MaxBarrelSample = 95;


        /// <summary>
        /// Starts offline in FOUR mode, so four channel objects are created without any instrument
        /// query.
        /// </summary>
        public VFAgM8195A()
        {
            Name = "Keysight M8195A AWG";
            m_company.Value = "Keysight Technologies";
            m_model.Value = "M8195A";
            m_instrumentType = InstrumentType.ArbitraryWaveGenerator;

            m_offline.Value = true;

            // The defaults set MinGranularity and MinMemorySize to 128. These are replaced by the
            // per-divider values once SetExtendedMemoryDivider runs.
            m_Awg = GetAwgParameters();
            m_ChannelMode = VFAgM8195AChannelModeE.FOUR;

            m_Channels = new VFAgM8195AChannel[GetNumberOfChannels()];
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i] = new VFAgM8195AChannel(this, i + 1);
            }
        }
        /// <summary>
        /// Static, so default limits can be read without an instance. Each call returns a new
        /// object.
        /// </summary>
        public static AwgParameter GetAwgParameters()
        {
            AwgParameter awgParameter = new AwgParameter();
            awgParameter.MaxDacValue = 127;
            awgParameter.MinDacValue = -128;
            awgParameter.DacVoltageRatio = 0.001;
            awgParameter.MinSamplingRate = 53760000000;
            awgParameter.MaxSamplingRate = 65000000000;
            awgParameter.SamplingRate = awgParameter.MaxSamplingRate;
            awgParameter.MaxMemorySize = 16000000000;
            awgParameter.MinMemorySize = 128;
            awgParameter.MinGranularity = 128;
            // Twice the minimum granularity, which is 256 with these defaults.
            awgParameter.SubsegmentGranularity = awgParameter.MinGranularity * 2;
            awgParameter.FixedSampleRate = false;
            awgParameter.MinOutputAmplitude = 0.075;
            awgParameter.MaxOutputAmplitude = 1;
            awgParameter.SampleRateDivider = 1;

            return awgParameter;
        }

        public VFAgM8195AChannel[] Channels
        {
            get { return m_Channels; }
        }

        /// <summary>
        /// Returns 0 only when no channel array exists.
        /// </summary>
        public int NumberOfChannels
        {
            get
            {
                if (m_Channels != null)
                {
                    return m_Channels.Length;
                }
                return 0;
            }
        }
        public override VFVersion GetVersion()
        {
            return new VFVersion(1, 0, GetBuildDateTime(), "");
        }

        /// <summary>
        /// Identity is handled by the base Connect, and Name is then chosen from the reported
        /// company string. Channels are rebuilt for the current mode and read their settings from
        /// the instrument. The register list is loaded, the USER FIR filter is applied to every
        /// channel, and the sampling rate is set back to whatever MaxSamplingRate currently holds.
        /// </summary>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            base.Connect(address, timeOut, queryIdentity, performReset);
            if (Company.Contains("Agilent"))
                Name = "Agilent M8195A AWG";
            else if (Company.Contains("Keysight"))
                Name = "Keysight M8195A AWG";

            // Unlike the constructor, these channel objects query the instrument for their current
            // parameters.
            m_Channels = new VFAgM8195AChannel[GetNumberOfChannels()];
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i] = new VFAgM8195AChannel(this, i + 1);
                m_Channels[i].ReadChannelsParameters();
            }
            Offline = false;
            SetupRegisterList();
            SetFirFilterType(VFAgM8195AFirFilterTypeE.USER);
            m_Awg.SamplingRate = m_Awg.MaxSamplingRate;
        }

        /// <summary>
        /// Uses the given rate as both the maximum and the current rate, then builds channel
        /// objects for the stored mode without reading anything from the instrument.
        /// </summary>
        public void ConnectOffline(double sampleRate)
        {
           m_Awg.MaxSamplingRate = sampleRate;
            m_Awg.SamplingRate = sampleRate;
            Offline = true;
            m_Channels = new VFAgM8195AChannel[GetNumberOfChannels()];
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i] = new VFAgM8195AChannel(this, i + 1);
            }
        }

        public override void Disconnect()
        {
            base.Disconnect();
        }


        /// <summary>
        /// The order of steps matters. DAC mode goes first, then the memory divider and its limits,
        /// then new channel objects, and only after that the sample memory source, FIR filter and
        /// delays, which all act on the new channels. For example, FOUR sets divider 4, which gives
        /// MaxSamplingRate 16.25e9 and granularity 64.
        /// </summary>
        public void SetChannelMode(VFAgM8195AChannelModeE mode)
        {
            m_ChannelMode = mode;
            SetDacMode(mode);
            switch (mode)
            {
                case VFAgM8195AChannelModeE.SINGle:
                    SetExtendedMemoryDivider(1);
                    m_Channels = new VFAgM8195AChannel[1];
                    m_Channels[0] = new VFAgM8195AChannel(this, 1);
                    m_Channels[0].ReadChannelsParameters();
                    break;
                // DUAL uses physical outputs 1 and 4, so GetChannel(1) returns output 4.
                case VFAgM8195AChannelModeE.DUAL:
                    SetExtendedMemoryDivider(2);
                    m_Channels = new VFAgM8195AChannel[2];
                    m_Channels[0] = new VFAgM8195AChannel(this, 1);
                    m_Channels[0].ReadChannelsParameters();
                    m_Channels[1] = new VFAgM8195AChannel(this, 4);
                    m_Channels[1].ReadChannelsParameters();
                    break;
                case VFAgM8195AChannelModeE.DCDuplicate:
                    SetExtendedMemoryDivider(2);
                    m_Channels = new VFAgM8195AChannel[4];
                    for (int i = 0; i < m_Channels.Length; i++)
                    {
                        m_Channels[i] = new VFAgM8195AChannel(this, i + 1);
                        m_Channels[i].ReadChannelsParameters();
                    }
                    break;
                case VFAgM8195AChannelModeE.FOUR:
                    SetExtendedMemoryDivider(4);
                    m_Channels = new VFAgM8195AChannel[4];
                    for (int i = 0; i < m_Channels.Length; i++)
                    {
                        m_Channels[i] = new VFAgM8195AChannel(this, i + 1);
                        m_Channels[i].ReadChannelsParameters();
                    }
                    break;
                // One data channel on output 1, with outputs 3 and 4 kept apart as marker
                // channels. These marker channels are not touched by the instrument-wide setters.
                case VFAgM8195AChannelModeE.MARKer:
                    SetExtendedMemoryDivider(1);
                    m_Channels = new VFAgM8195AChannel[1];
                    m_Channels[0] = new VFAgM8195AChannel(this, 1);
                    m_Channels[0].ReadChannelsParameters();
                    m_MarkerChannels = new VFAgM8195AChannel[2];
                    m_MarkerChannels[0] = new VFAgM8195AChannel(this, 3);
                    m_MarkerChannels[0].ReadChannelsParameters();
                    m_MarkerChannels[1] = new VFAgM8195AChannel(this, 4);
                    m_MarkerChannels[1].ReadChannelsParameters();
                    break;
            }
            // Selects external sample memory on the new channels. The FIR type stored in m_FirMode
            // is then pushed to them, and each delay is set to zero.
            SetSampleMemorySource(true);
            SetFirFilterType(m_FirMode );
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetDelay(0);
            }   
        }

        public VFAgM8195AChannelModeE GetChannelMode()
        {
            return m_ChannelMode;
        }

        /// <summary>
        /// Sends the stored mode's DAC, divider, filter and delay settings again after the base
        /// reset. It always reports true.
        /// </summary>
        public override bool Reset()
        {
            base.Reset();
            SetChannelMode(m_ChannelMode);
            return true;
        }

        public void Stop()
        {
            SendCommand(":ABOR");
        }

        public void Start()
        {
            SendCommand(":INIT:IMM");
        }

        public void SetDisplayState(bool state)
        {
            throw new NotImplementedException();
        }

        public void SetDisplayText(string text)
        {
            throw new NotImplementedException();
        }

        public void ClearDisplay()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes a zero-based array index, not an output number. An out-of-range index returns null
        /// rather than throwing.
        /// </summary>
        public IVFArbChannel GetChannel(int no)
        {
            if (no >= 0 && no < m_Channels.Length)
            {
                return m_Channels[no];
            }
            return null;
        }

        public VFAgM8195AChannel[] GetMarkerChannels()
        {
            return m_MarkerChannels;
        }
        
        /// <summary>
        /// MARKer falls through to the default case, so its count is 1, which matches the single
        /// data channel built for it.
        /// </summary>
        public int GetNumberOfChannels()
        {
            switch (m_ChannelMode)
            {
                case VFAgM8195AChannelModeE.SINGle:
                    return 1;
                case VFAgM8195AChannelModeE.DUAL:
                    return 2;
                case VFAgM8195AChannelModeE.DCDuplicate:
                    return 4;
                case VFAgM8195AChannelModeE.FOUR:
                    return 4;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Tests the low four bits of the voltage condition register. If the first read is clear,
        /// it waits 500 ms and reads again, so a flag that appears late still counts. For example,
        /// a reading of 16 gives 16 &amp; 15 = 0, which means not protected for that read.
        /// </summary>
        public bool GetOutputProtectionState()
        {
            int result = QueryInt("Output Protection Status", ":STAT:QUES:VOLT:COND?");
            if ((result & 15) != 0)
            {
                return true;
            }

            Thread.Sleep(500);
            result = QueryInt("Output Protection Status", ":STAT:QUES:VOLT:COND?");
            if ((result & 15) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// INTernal is sent as AXI. Any other enum value is sent by its name.
        /// </summary>
        public void SetClockSource(ClockSourceE source)
        {
            if (source == ClockSourceE.INTernal)
                SendCommand("SOUR:ROSC:SOUR AXI");
            else
                SendCommand("SOUR:ROSC:SOUR " + source);
        }

        public void SetExternalClockRange(int range)
        {
            // The range number is appended to the keyword, so 1 gives "RANG1".
            SendCommand(":ROSC:RANG RANG" + range);
        }

        public void SetExternalClockFrequency(double frequency)
        {
            // Invariant culture keeps the decimal point a period whatever the local settings are.
            SendCommand(":ROSC:FREQ " + frequency.ToString(CultureInfo.InvariantCulture));
        }

        public void SetChannelCoupling(bool enable)
        {
            if (enable)
                SendCommand(":INST:COUP:STAT 1");

            else
                SendCommand(":INST:COUP:STAT 0");
        }

        public void SetSampleClockSource(ClockSourceE source)
        {
            SendCommand(":OUTP:SCLK:SOUR " + source);
        }

        /// <summary>
        /// Slope and operation are sent as their enum names.
        /// </summary>
        public void SetTriggerParameters(double threshold, ArmSlopeE slope, ArmOperationE operation)
        {
            SendCommand(":ARM:TRIG:LEV " + threshold.ToString(CultureInfo.InvariantCulture));
            SendCommand(":ARM:TRIG:SLOP " + slope);
            SendCommand("ARM:TRIG:OPER " + operation);
        }

        /// <summary>
        /// Any mode other than Continuous or Triggered is treated as gated.
        /// </summary>
        public void SetTriggerMode(TriggerModeE mode)
        {
            switch (mode)
            {
                case TriggerModeE.Continuous:
                    SendCommand("INIT:CONT 1");
                    break;
                case TriggerModeE.Triggered:
                    SendCommand("INIT:CONT 0");
                    SendCommand(":INIT:GATE 0");
                    break;
                default:
                    SendCommand("INIT:CONT 0");
                    SendCommand(":INIT:GATE 1");
                    break;
            }
        }

        /// <summary>
        /// TRIGger3 arms from EVEN. Every source sets advance and enable to EVEN.
        /// </summary>
        public void SetTriggerSource(TriggerSourceE source)
        {
            switch (source)
            {
                case TriggerSourceE.TRIGger3:
                    SendCommand(":ARM:TRIG:SOUR EVEN");
                    SendCommand(":TRIG:SOUR:ADV EVEN");
                    SendCommand(":TRIG:SOUR:ENAB EVEN");
                    break;
                default:
                    SendCommand(":ARM:TRIG:SOUR " + source);
                    SendCommand(":TRIG:SOUR:ADV EVEN");
                    SendCommand(":TRIG:SOUR:ENAB EVEN");
                    break;
            }
        }

        public void ForceTrigger()
        {
            SendCommand(":TRIG:ADV");
        }

        /// <summary>
        /// Switches the instrument setting and also MaxBarrelSample, so the two stay in step.
        /// </summary>
        public void SetExtendedDelayRange(bool enable)
        {
            if (enable)
            {
                SendCommand(":NONofficial:SYSTem:EDELay ON");
                MaxBarrelSample = 350;
                return;
            }

            SendCommand(":NONofficial:SYSTem:EDELay OFF");
            MaxBarrelSample = 95;
        }

        public void SetDelay(double seconds)
        {
            string command = ":ARM:MDEL";
            SendCommand(command + " " + seconds.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Stores the type before the loop so that a later SetChannelMode can apply it again. Only
        /// channels in m_Channels are updated, not marker channels.
        /// </summary>
        public void SetFirFilterType(VFAgM8195AFirFilterTypeE filterType)
        {
            m_FirMode = filterType;
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetFirFilterType(filterType);
            }
        }

        public void SetFirFilterScale(double scale)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetFirFilterScale(scale);
            }
        }

        /// <summary>
        /// Maps the memory divider 1, 2 or 4 to a subsystem keyword. Any other value throws.
        /// </summary>
        internal string GetSampleRateDividerSubSystemName()
        {
            string rrg = "";
            switch (m_Awg.SampleRateDivider)
            {
                case 1:
                    rrg = "FRAT";
                    break;

                case 2:
                    rrg = "HRAT";
                    break;

                case 4:
                    rrg = "QRAT";
                    break;

                default:
                    throw new Exception("Subsystem does not exist for a sample memory divider of " + m_Awg.SampleRateDivider);
            }

            return rrg;

        }

        public void CombineChannels(bool combine)
        {

        }

        /// <summary>
        /// Builds one command line: the DAC mode name followed by the memory mode for the relevant
        /// traces, joined by semicolons. For example, DUAL sends ":INST:DACM DUAL;:TRAC1:MMOD
        /// INT;:TRAC4:MMOD INT". DCDuplicate sends the DAC mode alone, and FOUR takes the default
        /// branch.
        /// </summary>
        private void SetDacMode(VFAgM8195AChannelModeE dacMode)
        {
            string command = "";
            switch (dacMode)
            {
                case VFAgM8195AChannelModeE.SINGle:
                    command = ";:TRAC1:MMOD INT";
                    break;
                case VFAgM8195AChannelModeE.DUAL:
                    command = ";:TRAC1:MMOD INT;:TRAC4:MMOD INT";
                    break;
                case VFAgM8195AChannelModeE.MARKer:
                    command = ";:TRAC1:MMOD EXT";
                    break;
                case VFAgM8195AChannelModeE.DCDuplicate:
                    command = "";
                    break;
                default:
                    command = ";:TRAC1:MMOD INT;:TRAC2:MMOD INT;:TRAC3:MMOD INT;:TRAC4:MMOD INT";
                    break;
            }

            SendCommand(":INST:DACM " + dacMode + command);
        }

        /// <summary>
        /// Only outputs 3 and 4 are accepted. Any other number throws before a command is sent.
        /// </summary>
        public void EnableMarkers(int channel)
        {
            if (channel != 3 && channel != 4)
                throw new ArgumentException("Only outputs 3 and 4 can be markers");
            SendCommand(":TRAC" + channel + ":MARK 1");
        }

        /// <summary>
        /// Each divider sends its command and then replaces the rate range, granularity and minimum
        /// memory size. The current rate is set to the new maximum. For example, divider 2 gives
        /// 26.88 to 32.5 GS/s, granularity 128, subsegment granularity 256, and a maximum memory of
        /// 16e9 / 2 = 8e9. An invalid value throws before anything is sent or changed.
        /// </summary>
        public void SetExtendedMemoryDivider(int divider)
        {
            switch (divider)
            {
                case 1:
                    SendCommand(":INST:MEM:EXT:RDIV DIV1");
                    m_Awg.MinSamplingRate = 53760000000;
                    m_Awg.MaxSamplingRate = 65000000000;
                    m_Awg.SamplingRate = m_Awg.MaxSamplingRate;
                    m_Awg.MinGranularity = 256;
                    m_Awg.SubsegmentGranularity = m_Awg.MinGranularity * 2;
                    m_Awg.MinMemorySize = 1280;
                    break;

                case 2:
                    SendCommand(":INST:MEM:EXT:RDIV DIV2");
                    m_Awg.MinSamplingRate = 26880000000;
                    m_Awg.MaxSamplingRate = 32500000000;
                    m_Awg.SamplingRate = m_Awg.MaxSamplingRate;
                    m_Awg.MinGranularity = 128;
                    m_Awg.SubsegmentGranularity = m_Awg.MinGranularity * 2;
                    m_Awg.MinMemorySize = 640;
                    break;

                case 4:
                    SendCommand(":INST:MEM:EXT:RDIV DIV4");
                    m_Awg.MinSamplingRate = 13440000000;
                    m_Awg.MaxSamplingRate = 16250000000;
                    m_Awg.SamplingRate = m_Awg.MaxSamplingRate;
                    m_Awg.MinGranularity = 64;
                    m_Awg.SubsegmentGranularity = m_Awg.MinGranularity * 2;
                    m_Awg.MinMemorySize = 320;
                    break;

                default:
                    throw new ArgumentException("Not allowed to set memory divider to a value different then 1, 2 or 4");
            }

            m_Awg.SampleRateDivider = divider;
            // The long literal keeps the division out of int range, because 16e9 would overflow an
            // int.
            m_Awg.MaxMemorySize = 16000000000L / divider;
        }

        /// <summary>
        /// Reads the single character at index 3 of the reply, so "DIV4" gives 4. A shorter or
        /// differently shaped reply throws.
        /// </summary>
        public int GetExtendedMemoryDivider()
        {
            string value = QueryString(":INST:MEM:EXT:RDIV?");
            return int.Parse(value.Substring(3, 1));
        }

        /// <summary>
        /// DCDuplicate limits the call to the first two channels. Enabling goes in ascending
        /// channel order and disabling goes in descending order.
        /// </summary>
        public void SetSampleMemorySource(bool external)
        {
            int numOfChannels = m_Channels.Length;
            if (m_ChannelMode == VFAgM8195AChannelModeE.DCDuplicate && numOfChannels > 2)
                numOfChannels = 2;

            if (external)
            {
                for (int i = 0; i < numOfChannels; i++)
                {
                    m_Channels[i].SetSampleMemorySource(external);
                }
            }
            else
            {
                for (int i = numOfChannels - 1; i >= 0; i--)
                {
                    m_Channels[i].SetSampleMemorySource(external);
                }
            }
        }

        public void SetStartMode(ArmSourceE mode)
        {
            if (mode == ArmSourceE.IMMediate)
            {
                SendCommand(":INIT:CONT:ENAB SELF");
            }
            else
            {
                SendCommand(":INIT:CONT:ENAB ARM");
            }
        }

        public void SetFrequencyCouplingState(bool enabled)
        {
        }

        /// <summary>
        /// Returns an empty string when not connected instead of querying.
        /// </summary>
        public string GetOptions()
        {
            if (!Connected)
                return "";
            return QueryString("*OPT?");
        }

        public string GetLicenseInfo(string optionName)
        {
            return "";
        }

        public AwgParameter GetAwgParameter()
        {
            return m_Awg;
        }

        public override void SendBlock(string command, short[] data)
        {
            base.SendBlock(command, data);
        }

        /// <summary>
        /// Sends through the SendBlock override above.
        /// </summary>
        internal void SendBlockViaSocket(string command, short[] data)
        {
            SendBlock(command, data);
        }

        public double GetMaxOffset()
        {
            return QueryDouble("Max Offset", ":VOLT1:OFFS? MAX");
        }

        public double GetMinOffset()
        {
            return QueryDouble("Min Offset", ":VOLT1:OFFS? MIN");
        }

        public double GetMaxAmplitude()
        {
            return QueryDouble("Max Amplitude", ":VOLT1:AMPL? MAX");
        }

        public double GetMinAmplitude()
        {
            return QueryDouble("Min Amplitude", ":VOLT1:AMPL? MIN");
        }

        public double GetMaxFrequency()
        {
            return QueryDouble("Max Frequency", ":FREQ:RAST? MAX");
        }

        public double GetMinFrequency()
        {
            return QueryDouble("Min Frequency", ":FREQ:RAST? MIN");
        }

        /// <summary>
        /// The stored sampling rate is the requested frequency divided by the memory divider. For
        /// example, 64e9 with divider 4 stores 16e9.
        /// </summary>
        public void SetFrequency(double frequency)
        {
            SendCommand(":FREQ:RAST " + frequency.ToString(CultureInfo.InvariantCulture));
            m_Awg.SamplingRate = frequency / m_Awg.SampleRateDivider;
        }

        public double GetFrequency()
        {
            return QueryDouble("Frequency", ":FREQ:RAST?");
        }

        /// <summary>
        /// Sets the amplitude on each active channel in turn.
        /// </summary>
        public void SetAmplitude(double amplitude)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetAmplitude(amplitude);
            }
        }

        public double GetTermination()
        {
            throw new NotSupportedException("Channel specific command, please use method of channel object instead!");
        }

        public double GetMaxTermination()
        {
            throw new NotSupportedException("Channel specific command, please use method of channel object instead!");
        }

        public double GetMinTermination()
        {
            throw new NotSupportedException("Channel specific command, please use method of channel object instead!");
        }

        /// <summary>
        /// Passes the termination voltage to each active channel.
        /// </summary>
        public void SetTermination(double dcTermAmplitude)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetTermination(dcTermAmplitude);
            }
        }

        public void SetLevels(double amplitude, double offset, double termination)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetLevels(amplitude, offset, termination);
            }
        }

        public double GetAmplitude()
        {
            throw new NotSupportedException("Channel specific command, please use method of channel object instead!");
        }

        public void SetOffset(double offset)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetOffset(offset);
            }
        }

        public double GetOffset()
        {
            throw new NotSupportedException("Channel specific command, please use method of channel object instead!");
        }

        /// <summary>
        /// Sets the offset on all channels before the amplitude.
        /// </summary>
        public void SetLevels(double amplitude, double offset)
        {
            SetOffset(offset);
            SetAmplitude(amplitude);
        }

        public void SetHighLevel(double voltage)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetHighLevel(voltage);
            }
        }

        public double GetHighLevel()
        {
            throw new NotSupportedException("Channel specific command, please use method of channel object instead!");
        }

        public void SetLowLevel(double voltage)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetLowLevel(voltage);
            }
        }

        /// <summary>
        /// Turns each active channel on or off. Marker channels are not included.
        /// </summary>
        public void SetOutput(bool on)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetOutput(on);
            }
        }

        public void SetOutputNormal(bool on)
        {
            throw new NotSupportedException();
        }

        public void SetOutputComplement(bool on)
        {
            throw new NotSupportedException();
        }

        public bool GetOutput()
        {
            throw new NotSupportedException("Channel specific command, please use method of channel object instead!");
        }

        /// <summary>
        /// Checks membership in the local list only, with no instrument query.
        /// </summary>
        internal bool SegmentIdIsDefined(int id)
        {
            if (m_DefinedSegments.Contains(id))
                return true;

            return false;
        }

        /// <summary>
        /// Throws on a duplicate id, so each id can be registered once until it is deleted.
        /// </summary>
        internal void AddSegmentIdDefinition(int id)
        {
            if (m_DefinedSegments.Contains(id))
                throw new Exception("Id is already defined");

            m_DefinedSegments.Add(id);
        }

        /// <summary>
        /// Removing an id that is not present does nothing.
        /// </summary>
        internal void DeleteSegmentDefinition(int id)
        {
            m_DefinedSegments.Remove(id);
        }

        internal void DeleteSegmentDefinitions()
        {
            m_DefinedSegments.Clear();
            // Setting Capacity to 0 after Clear releases the list's storage.
            m_DefinedSegments.Capacity = 0;

        }



        /// <summary>
        /// Skips the first line of the reply. Each later line is split on ':' and '/'. When there
        /// are at least two fields, the second is the key, and the first, with its first two
        /// characters dropped, is parsed as a hex id. A line with no separator is stored whole with
        /// id -1. A repeated name makes Dictionary.Add throw, which stops Connect.
        /// </summary>
        private void SetupRegisterList()
        {
            // Get all register names
            string regList = QueryString(":DIAG:REG:LIST?");

            string[] temp = regList.Split('\n');
            m_Registers = new Dictionary<string, int>(temp.Length);
            for (int i = 1; i < temp.Length; i++)
            {
                string[] temp2 = temp[i].Split(':', ('/'));
                if (temp2.Length >= 2) // @ xx:/name
                {
                    m_Registers.Add(temp2[1].Trim(), int.Parse(temp2[0].Trim().Substring(2), NumberStyles.HexNumber));
                }
                else
                {
                    m_Registers.Add(temp[i], -1);
                }
            }
        }

        /// <summary>
        /// Sends the id and the value in decimal.
        /// </summary>
        private void WriteRegister(int id, int value)
        {
            SendCommand(":DIAG:REG " + id + "," + value.ToString());
        }

        /// <summary>
        /// Does nothing when offline. A name missing from m_Registers throws KeyNotFoundException.
        /// </summary>
        private void WriteRegister(string registerName, int value)
        {
            if (!Connected)
                return;

            int id = m_Registers[registerName];
            WriteRegister(id, value);
        }

        /// <summary>
        /// Returns 0 when not connected, which looks the same as a register that reads 0.
        /// </summary>
        private int ReadRegister(int id)
        {
            if (Connected)
            { 
                return QueryInt("ReadRegister " + id, ":DIAG:REG? " + id);
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 offline before any name lookup, so an unknown name throws only when connected.
        /// </summary>
        private int ReadRegister(string registerName)
        {
            if (!Connected)
                return 0;
            int id = m_Registers[registerName];
            return ReadRegister(id);
        }

        /// <summary>
        /// Writes 192 to the same named interrupt-clear register four times in a row.
        /// </summary>
        private void DisableInterrupts()
        {
            WriteRegister("MBd.MFPGA.IRQ_EN_CLR", 192);
            WriteRegister("MBd.MFPGA.IRQ_EN_CLR", 192);
            WriteRegister("MBd.MFPGA.IRQ_EN_CLR", 192);
            WriteRegister("MBd.MFPGA.IRQ_EN_CLR", 192);
        }

        public void SetExternalFrequency(double frequency)
        {
            throw new NotImplementedException();
        }

        public void SetTriggerParameters(double threshold, ArmSlopeE slope, bool terminated)
        {
        }

        public void SetTriggerSource(ArmSourceE source)
        {
            throw new NotImplementedException();
        }
    }
}
