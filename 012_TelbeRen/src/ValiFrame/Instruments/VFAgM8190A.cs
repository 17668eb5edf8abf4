/*
 * Drives a two-channel arbitrary waveform generator through SCPI commands sent with the
 * VFVisaInstrument base class. Most level and output setters are passed on to each channel object,
 * while several level queries read channel 1 only. Connect opens the session and rebuilds the
 * channel objects. For a HiSLIP TCPIP address it also opens a raw TCP socket, so SendBlock can
 * stream waveform data as a binary block instead of going through the base class. It then loads
 * the instrument's diagnostic register list into a name-to-address map, which the register helpers
 * and the synthesizer clock setup rely on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFAgM8190A : VFVisaInstrument, IVFArb, IVFStimulus, IVFInstrument
    {
        #region internal fields

        /// <summary>
        /// Rebuilt by Connect and ConnectOffline, which both create two entries numbered from 1,
        /// while GetChannel indexes it from 0.
        /// </summary>
        private VFAgM8190AChannel[] m_Channels = null;
        /// <summary>
        /// Limits and current sampling rate. Seeded by GetAwgParameters, then SamplingRate is
        /// overwritten by Connect, ConnectOffline and SetExternalFrequency.
        /// </summary>
        internal AwgParameter m_Awg;
        /// <summary>
        /// Maps register names to numeric addresses. It stays null until Connect runs
        /// SetupRegisterList, so the named register helpers depend on a prior Connect.
        /// </summary>
        private Dictionary<String, int> m_Registers = null;
        /// <summary>
        /// Raw data socket, set only for HiSLIP addresses. Disconnect does not null it, so
        /// SendBlock also checks Connected before using it.
        /// </summary>
        private Socket m_Socket = null;

        #endregion

        /// <summary>
        /// Starts offline with the default limits and two channel objects, so the channels can be
        /// used before any connection exists.
        /// </summary>
        public VFAgM8190A()
        {
            Name = "Agilent M8190A AWG";
            m_company.Value = "Agilent Technologies";
            m_model.Value = "M8190A";
            m_instrumentType = InstrumentType.ArbitraryWaveGenerator;
            m_offline.Value = true;
            m_Awg = GetAwgParameters();

            m_Channels = new VFAgM8190AChannel[GetNumberOfChannels()];
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i] = new VFAgM8190AChannel(this, i + 1);
            }
        }

        /// <summary>
        /// Builds a new struct on each call, so callers can change their copy without touching
        /// m_Awg. SamplingRate starts at the maximum of 12e9, and both granularities are 64
        /// samples.
        /// </summary>
        public static AwgParameter GetAwgParameters()
        {
            AwgParameter _awgParameter = default(AwgParameter);
            _awgParameter.MaxDacValue = 32767;
            _awgParameter.MinDacValue = -32767;
            _awgParameter.DacVoltageRatio = 1E-3;
            _awgParameter.MinSamplingRate = 6.5E9;
            _awgParameter.MaxSamplingRate = 12e9;
            _awgParameter.SamplingRate = _awgParameter.MaxSamplingRate;
            _awgParameter.MaxMemorySize = 2147483616L;
            _awgParameter.MinMemorySize = 16384;
            _awgParameter.MinGranularity = 64;
            _awgParameter.SubsegmentGranularity = _awgParameter.MinGranularity;
            _awgParameter.FixedSampleRate = false;
            _awgParameter.MinOutputAmplitude = 0.15;
            _awgParameter.MaxOutputAmplitude = 1.0;
            _awgParameter.SampleRateDivider = 1;

            return _awgParameter;
        }


        public VFAgM8190AChannel[] Channels
        {
            get { return m_Channels; }
        }

        public int NumberOfChannels
        {
            get { return m_Channels == null ? 0 : m_Channels.Length; }
        }

        public override VFVersion GetVersion()
        {
            return new VFVersion(1, 0, GetBuildDateTime(), "");
        }

        /// <summary>
        /// The order matters: the base session must be open before coupling and DAC resolution are
        /// sent, and Offline must be cleared before the register list and the maximum frequency are
        /// queried.
        /// </summary>
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            base.Connect(address, timeOut, queryIdentity, performReset);

            SetChannelCoupling(true);

            m_Channels = new VFAgM8190AChannel[GetNumberOfChannels()];
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i] = new VFAgM8190AChannel(this, i + 1);
                m_Channels[i].SetDacResolution(DacResolutionE._12Bit);
            }

            // For example, "TCPIP0::host::hislip0::INSTR" split on ':' gives 7 parts, with the
            // host at index 2 and "hislip0" at index 4.
            if (address.StartsWith("TCPIP"))
            {
                string[] tmp = address.Split(':');
                if (tmp.Length == 7 && tmp[4].StartsWith("hislip"))
                {
                    int socketPort = GetSocketPort();
                    IPAddress[] addresses = Dns.GetHostAddresses(tmp[2]);
                    IPAddress ip = null;
                    // Takes the first IPv4 address returned by DNS, because the socket is created
                    // for AddressFamily.InterNetwork.
                    foreach (IPAddress a in addresses)
                    {
                        if (a.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ip = a;
                            break;
                        }
                    }
                    m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    IPEndPoint remoteEP = new IPEndPoint(ip, socketPort);
                    m_Socket.Connect(remoteEP);
                    if (!m_Socket.Connected)
                    {
                        m_Socket = null;
                    }
                }
            }
            Offline = false;
            SetupRegisterList();
            // Replaces the default 12e9 with the instrument's reported raster maximum, and starts
            // the current sampling rate there too.
            m_Awg.MaxSamplingRate = GetMaxFrequency();
            m_Awg.SamplingRate = m_Awg.MaxSamplingRate;
        }

        /// <summary>
        /// Asks the instrument when Connected is true. Otherwise it derives the port from the
        /// HiSLIP index in Address. For example, "hislip0" gives 0*2+60001 = 60001 and "hislip3"
        /// gives 60007. Any other address returns -1.
        /// </summary>
        public int GetSocketPort()
        {
            if (Connected)
            {
                return QueryInt("Socket", ":SYST:COMM:SOCK?");
            }
            else
            {
                if (Address.StartsWith("TCPIP"))
                {
                    string[] tmp = Address.Split(':');
                    if (tmp.Length == 7 && tmp[4].StartsWith("hislip"))
                    {
                        int cnt = int.Parse(tmp[4].Substring("hislip".Length));
                        cnt = cnt * 2 + 60000 + 1;
                        return cnt;
                    }
                }
            }
            return -1;
        }

        #region IVFInstrument members

        /// <summary>
        /// Sets up a session with no instrument: both the maximum and the current sampling rate
        /// take the given value, and two channels are created. No socket is opened and no register
        /// list is loaded.
        /// </summary>
        public void ConnectOffline(double sampleRate)
        {
            m_Awg.MaxSamplingRate = sampleRate;
            m_Awg.SamplingRate = sampleRate;
            Offline = true;
            m_Channels = new VFAgM8190AChannel[2];
            for (int ch = 0; ch < m_Channels.Length; ch++)
            {
                m_Channels[ch] = new VFAgM8190AChannel(this, ch + 1);
            }
        }

        /// <summary>
        /// Closes the VISA session first, then closes the data socket only if it is still
        /// connected.
        /// </summary>
        public override void Disconnect()
        {
            base.Disconnect();
            if (m_Socket != null && m_Socket.Connected)
            {
                m_Socket.Disconnect(false);
            }
        }

        /// <summary>
        /// Returns true whatever the base reset reports. It then puts every channel back to 12-bit
        /// resolution and the DC output route.
        /// </summary>
        public override bool Reset()
        {
            base.Reset();
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetDacResolution(DacResolutionE._12Bit);
                m_Channels[i].SetOutputRoute(OutputRouteE.DC);
            }
            return true;
        }

        #endregion

        #region IVFArb members

        /// <summary>
        /// Channel 1 is always aborted, and channel 2 only when more than one channel is reported.
        /// Start follows the same pattern.
        /// </summary>
        public void Stop()
        {
            SendCommand(":ABOR1");
            if (GetNumberOfChannels() > 1)
            {
                SendCommand(":ABOR2");
            }
        }

        public void Start()
        {
            SendCommand(":INIT:IMM1");
            if (GetNumberOfChannels() > 1)
            {
                SendCommand(":INIT:IMM2");
            }
        }

        public void SetDisplayState(bool state)
        {
        }

        public void SetDisplayText(string text)
        {
        }

        public void ClearDisplay()
        {
        }

        /// <summary>
        /// The index starts at 0, so GetChannel(0) returns the channel numbered 1. An index outside
        /// the array returns null instead of throwing.
        /// </summary>
        public IVFArbChannel GetChannel(int no)
        {
            if (no >= 0 && no < m_Channels.Length)
                return m_Channels[no];
            return null;
        }

        /// <summary>
        /// Returns 2 whether connected or not.
        /// </summary>
        public int GetNumberOfChannels()
        {
            return Connected ? 2 : 2;
        }

        #endregion

        /// <summary>
        /// A nonzero condition register means protection is active. A zero reading is checked again
        /// after 500 ms before false is returned. Offline it returns false without sending
        /// anything.
        /// </summary>
        public bool GetOutputProtectionState()
        {
            if (Offline)
                return false;
            if (QueryInt("Output Protection Status", ":STAT:QUES:VOLT:COND?") != 0)
                return true;

            //wait 500 ms and ask again
            System.Threading.Thread.Sleep(500);
            if (QueryInt("Output Protection Status", ":STAT:QUES:VOLT:COND?") != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Offline the method returns before the AUTO check, so AUTO raises an exception only when
        /// connected. The enum name is sent as the command argument.
        /// </summary>
        public void SetClockSource(ClockSourceE source)
        {
            if (!Connected)
                return;
            if (source == ClockSourceE.AUTO)
                throw new System.Exception("Auto Clock Mode not supported.");
            SendCommand(":FREQ:RAST:SOUR1 " + source);
            if (GetNumberOfChannels() > 1)
            {
                SendCommand(":FREQ:RAST:SOUR2 " + source);
            }
        }

        /// <summary>
        /// INTernal is sent as "AXI". Every other source is sent by its enum name.
        /// </summary>
        public void SetReferenceClockSource(ClockSourceE source)
        {
            if (source == ClockSourceE.INTernal)
            {
                SendCommand("SOUR:ROSC:SOUR AXI");
            }
            else
                SendCommand("SOUR:ROSC:SOUR " + source);
        }

        /// <summary>
        /// Sends a fixed sequence of named register writes after disabling interrupts. The sequence
        /// must be kept in order. The PowerEnable write reads the current value and combines it
        /// with a fixed mask and bit. Offline, each named write is skipped and each read returns 0,
        /// so nothing reaches the instrument.
        /// </summary>
        public void SetSequencerClockPath(bool external)
        {
            this.DisableInterrupts();
            this.WriteRegister("SBd.ClockCpld.SequencerClockControl", 13107);
            int num = this.ReadRegister("SBd.ClockCpld.PowerEnable");
            this.WriteRegister("SBd.ClockCpld.PowerEnable", num & 65529 | 2);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 2);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 18);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 2);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 6);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 22);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 6);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 10);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 26);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 10);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 14);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 30);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 14);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 46);
            this.WriteRegister("SBd.ClockCpld.SequencerClockXPointSwitchControl", 14);
            this.WriteRegister("SBd.ClockCpld.SampleClockSelect", 62493);
        }

        /// <summary>
        /// Dividers 2, 4, 8, 16, 32 and 64 each write their own control value. Divider 1, divider 3
        /// and any other value fall through to the final write of 768.
        /// </summary>
        private void SetSequencerClockDivider(int divider)
        {
            int num = divider;
            switch (num)
            {
                case 2:
                    {
                        this.WriteRegister("SBd.ClockCpld.PrescalerAndFeedbackDividerControl", 769);
                        return;
                    }
                case 3:
                    {
                        break;
                    }
                case 4:
                    {
                        this.WriteRegister("SBd.ClockCpld.PrescalerAndFeedbackDividerControl", 771);
                        return;
                    }
                default:
                    {
                        if (num == 8)
                        {
                            this.WriteRegister("SBd.ClockCpld.PrescalerAndFeedbackDividerControl", 775);
                            return;
                        }
                        else
                        {
                            if (num == 16)
                            {
                                this.WriteRegister("SBd.ClockCpld.PrescalerAndFeedbackDividerControl", 783);
                                return;
                            }
                            else
                            {
                                if (num == 32)
                                {
                                    this.WriteRegister("SBd.ClockCpld.PrescalerAndFeedbackDividerControl", 799);
                                    return;
                                }
                                else
                                {
                                    if (num == 64)
                                    {
                                        this.WriteRegister("SBd.ClockCpld.PrescalerAndFeedbackDividerControl", 831);
                                        return;
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
            this.WriteRegister("SBd.ClockCpld.PrescalerAndFeedbackDividerControl", 768);
        }

        /// <summary>
        /// Multiplies the rate by 8, then doubles it and the divider until the result reaches 6e9.
        /// One more divider doubling is added if the result is below 6.5e9. For example, 1e9 gives
        /// 8e9 with divider 1. 5e8 gives 4e9, then 8e9 with divider 2. 4e8 gives 3.2e9, then 6.4e9,
        /// then divider 4.
        /// </summary>
        public void SetSynthesizerClock(double clockRate)
        {
            if (clockRate <= 0)
            {
                throw new ArgumentException("Not allowed to set SynthesizerClock with a clockrate of <= 0");
            }

            double PllInputFrequency = 6e9;

            int SequencerClockDivider = 1; // (2, 3, 4, 8...)

            clockRate = 8 * clockRate;

            // Increase sequencer clock frequency until it reaches the PLL input
            // frequency 
            while (clockRate < PllInputFrequency)
            {
                SequencerClockDivider = SequencerClockDivider*2;
                clockRate = clockRate*2;
            }
            if (clockRate < 6.5e9)
            {
                SequencerClockDivider = SequencerClockDivider*2;
            }
            
            // The raster is set to 12e9 before the computed rate is sent. Coupling is turned off
            // before the external frequency and clock sources are changed per channel. The
            // external frequency uses the stored sampling rate, not clockRate.
            this.SetClockSource(ClockSourceE.INTernal);
            this.SetFrequency(12000000000.0);
            this.SetFrequency(clockRate);
            this.SetChannelCoupling(false);
            this.SetExternalFrequency(m_Awg.SamplingRate);
            this.SetClockSource(ClockSourceE.EXTernal);
            this.SetSampleClockSource(ClockSourceE.INTernal);
            this.SetReferenceClockSource(ClockSourceE.EXTernal);
            this.SetSequencerClockPath(true);
            this.SetSequencerClockDivider(SequencerClockDivider);
            System.Threading.Thread.Sleep(1);
        }

        public void SetChannelCoupling(bool enable)
        {
            if (enable)
            {
                SendCommand(":INST:COUP:STAT 1");
            }
            else
            {
                SendCommand(":INST:COUP:STAT 0");
            }
        }

        /// <summary>
        /// Set sample clock source
        /// </summary>
        /// <param name="source">Clock source to use</param>
        public void SetSampleClockSource(ClockSourceE source)
        {
            SendCommand(":OUTP:SCLK:SOUR " + source);
        }

        /// <summary>
        /// The threshold uses invariant culture, so the decimal separator stays '.' on any locale.
        /// terminated selects LOW impedance and false selects HIGH.
        /// </summary>
        public void SetTriggerParameters(double threshold, ArmSlopeE slope, bool terminated)
        {
            SendCommand(":ARM:TRIG:LEV " + threshold.ToString(CultureInfo.InvariantCulture));
            SendCommand(":ARM:TRIG:SLOP " + slope);
            if (terminated)
            {
                SendCommand("ARM:TRIG:IMP LOW");
            }
            else
            {
                SendCommand("ARM:TRIG:IMP HIGH");
            }
        }

        /// <summary>
        /// EXTernal only turns the hardware delay on and leaves the arm source as it was. Every
        /// other source is sent as the arm source, and the hardware delay is turned off.
        /// </summary>
        public void SetTriggerSource(ArmSourceE source)
        {
            // if source is trigger settings have to be modified
            if (source == ArmSourceE.EXTernal)
            {
                SendCommand(":TRIG:BEG1:HWD ON");
            }
            else
            {
                SendCommand(":ARM:TRIG:SOUR " + source);
                SendCommand(":TRIG:BEG1:HWD OFF");
            }
        }

        public void SetAdvancedTriggerSource(AdvancedArmSourceE source)
        {
            SendCommand(":TRIG:SOUR:ADV " + source);
        }

        #region IVFStimulus Members

        public void CombineChannels(bool combine)
        {
            // does nothing at the moment
        }

        public void SetFrequencyCouplingState(bool enabled)
        {
        }

        /// <summary>
        /// Offline it returns an empty string instead of querying.
        /// </summary>
        public string GetOptions()
        {
            if (!Connected)
                return "";
            return QueryString("*OPT?");
        }

        public string GetLicenseInfo(string optionName)
        {
            if (!Connected)
                return "";
            return "";
        }

        public AwgParameter GetAwgParameter()
        {
            return m_Awg;
        }

        #endregion

        // This overrides the default method from VFVisaInstrument
        // Uses a faster data transfer mechanism
        public override void SendBlock(string command, short[] data)
        {
            if (m_Socket == null || !m_Socket.Connected)
            {
                base.SendBlock(command, data);
                return;
            }
            SendBlockViaSocket(command, data);
        }

        #region internal methods

        /// <summary>
        /// With no socket it calls the SendBlock override, which takes the base path because
        /// m_Socket is null.
        /// </summary>
        internal void SendBlockViaSocket(string command, short[] data)
        {
            if (m_Socket == null)
            {
                this.SendBlock(command, data);
                return;
            }

            short[] shortArray = data;
            byte[] rawData = new byte[shortArray.Length * 2];
            // Samples are written high byte first. For example, -2 (0xFFFE) becomes 0xFF then
            // 0xFE.
            for (int i = 0; i < shortArray.Length; i++)
            {
                rawData[i * 2] = (byte)((shortArray[i] >> 8) & 0xff);    // Hi Byte
                rawData[i * 2 + 1] = (byte)(shortArray[i] & 0xff);      // Lo Byte

            }

            List<byte> rawBuffer = new List<byte>();
            // Builds a definite-length block header: '#', the digit count of the byte length, then
            // the length. For example, 3460 samples make 6920 bytes and the header " #46920".
            int rawLen = (Int32)rawData.Length;
            string strlen = rawLen.ToString();
            string len = strlen.Length.ToString();
            // Add space, '#' and the segment length to the command, ex. "MyCommand #16920000"
            command = command + " #" + len + strlen;
            ASCIIEncoding aSCIIEncoding = new ASCIIEncoding();

            rawBuffer.AddRange(aSCIIEncoding.GetBytes(command));
            rawBuffer.AddRange(rawData);

            // Number of sent bytes
            int nb;

            try
            {
                // The header and the data go out in one Send call, followed by a separate two-byte
                // terminator.
                nb = m_Socket.Send(rawBuffer.ToArray(), SocketFlags.None);
                m_Socket.Send(new byte[] { 0x0A, 0x0D });
            }
            catch (VFInstrumentException e)
            {
                throw new VFInstrumentException("Could not write data bytes!" + e.Message);
            }
            // A partial send, where fewer bytes were accepted than the buffer holds, is reported
            // as an exception.
            if (nb < rawBuffer.Count)
                throw new VFInstrumentException("Too many data for command " + command);
        }

        

        public double GetMaxOffset()
        {
            return QueryDouble("Max Offset", ":VOLT1:OFFS? MAX");
        }

        public double GetMinOffset()
        {
            return QueryDouble("Min Offset", ":VOLT1:OFFS? MIN");
        }

        /// <summary>
        /// Returns a fixed value without querying. SetAmplitude uses it together with
        /// GetMinAmplitude as its clamp range.
        /// </summary>
        public double GetMaxAmplitude()
        {
            return 0.7;
        }

        public double GetMinAmplitude()
        {
            return 0.65;
        }

        public double GetMaxFrequency()
        {
            return QueryDouble("Max Frequency", ":FREQ:RAST? MAX");
        }

        public double GetMinFrequency()
        {
            return QueryDouble("Min Frequency", ":FREQ:RAST? MIN");
        }

        public void SetFrequency( double frequency )
        {
            SendCommand( ":FREQ:RAST " + frequency.ToString(CultureInfo.InvariantCulture));
        }
        
        /// <summary>
        /// Also records the frequency as the current sampling rate, so later calls that read
        /// m_Awg.SamplingRate see this value.
        /// </summary>
        public void SetExternalFrequency(double frequency)
        {
            SendCommand(":FREQ:RAST:EXT " + frequency.ToString(CultureInfo.InvariantCulture));
            m_Awg.SamplingRate=frequency;
        }

        public double GetFrequency()
        {
            return QueryDouble("Frequency", ":FREQ:RAST?");
        }

        /// <summary>
        /// Clamps the amplitude to [0.65, 0.7] before passing it to each channel. For example, 1.0
        /// is sent as 0.7 and 0.5 as 0.65.
        /// </summary>
        public void SetAmplitude(double amplitude)
        {
            if (amplitude < GetMinAmplitude())
                amplitude = GetMinAmplitude();
            if (amplitude > GetMaxAmplitude())
                amplitude = GetMaxAmplitude();
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetAmplitude(amplitude);
            }
        }

        /// <summary>
        /// Gets the DC termination value V T .
        /// </summary>
        public double GetTermination()
        {
            // Reads channel 0 only. The other termination getters below do the same, while
            // SetTermination writes to every channel.
            return m_Channels[0].GetTermination();
        }

        /// <summary>
        /// Gets the maximum DC termination value V T (max) .
        /// </summary>
        public double GetMaxTermination()
        {
            return m_Channels[0].GetMaxTermination();
        }

        /// <summary>
        /// Gets the minimum DC termination value V T (min) .
        /// </summary>
        public double GetMinTermination()
        {
            return m_Channels[0].GetMinTermination();
        }

        /// <summary>
        /// Sets the DC termination value V T in V.
        /// </summary>
        /// <param name="dcTermAmplitude">DC Term Amplitude in Volts</param>
        public void SetTermination(double dcTermAmplitude)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetTermination(dcTermAmplitude);
            }
        }
        /// <summary>
        /// Sets the output amplitude, DC offset, and DC termination.
        /// </summary>
        /// <param name="amplitude">Amplitude in Volt</param>
        /// <param name="offset">Offset in Volt</param>
        /// <param name="termination">Term in Volt</param>
        public void SetLevels(double amplitude, double offset, double termination)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetLevels(amplitude, offset, termination);
            }
        }

        #endregion internal methods

        public double GetAmplitude()
        {
            return QueryDouble("Amplitude", ":VOLT1?");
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
            return QueryDouble("Offset", ":VOLT1:OFFS?");
        }

        /// <summary>
        /// Sets the offset before the amplitude, and the amplitude goes through the same clamp as
        /// SetAmplitude.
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
            return QueryDouble("High Level", "VOLT1:HIGH?");
        }

        public void SetLowLevel( double voltage )
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetLowLevel(voltage);
            }
        }

        public void SetOutput(bool on)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetOutput(on);
            }
        }

        public void SetOutputNormal(bool on)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetOutputNormal(on);
            }
        }

        public void SetOutputComplement(bool on)
        {
            for (int i = 0; i < m_Channels.Length; i++)
            {
                m_Channels[i].SetOutputComplement(on);
            }
        }

        public bool GetOutput()
        {
            return QueryBool("Output State", ":OUTP1?");
        }


        #region Register Methods

        /// <summary>
        /// Skips the first reply line. Each later line is split on ':' or '/'. The first part has
        /// its first two characters removed and the rest is parsed as hex to give the address, and
        /// the trimmed second part becomes the key. A line without a separator is stored whole with
        /// address -1. Dictionary.Add throws on a duplicate key.
        /// </summary>
        private void SetupRegisterList()
        {
            string[] tmpReg = QueryString(":DIAG:REG:LIST?").Split('\n');
            m_Registers = new Dictionary<string, int>(tmpReg.Length);
            for (int i = 1; i < tmpReg.Length; i++)
            {
                string[] tmp = tmpReg[i].Split(':', '/');
                if (tmp.Length>=2)
                {
                    m_Registers.Add(tmp[1].Trim(), Int32.Parse(tmp[0].Trim().Substring(2), NumberStyles.HexNumber));
                }
                else
                {
                    m_Registers.Add(tmpReg[i], -1);
                }
            }
        }

        private void WriteRegister(int  id, int value)
        {
            SendCommand(":DIAG:REG " + id + "," + value.ToString());
        }

        /// <summary>
        /// Offline it returns before the lookup, so the map is not touched. When connected, an
        /// unknown name makes the indexer throw KeyNotFoundException.
        /// </summary>
        private void WriteRegister(string registerName, int value)
        {
            if (!Connected)
                return;
            int tmp = m_Registers[registerName];
            WriteRegister(tmp, value);

        }

        /// <summary>
        /// Returns 0 when not connected, so a read-modify-write done offline works from a value of
        /// 0.
        /// </summary>
        private int ReadRegister(int  id)
        {
            if (Connected)
            {
                return QueryInt("ReadRegister " + id, ":DIAG:REG? " + id);
            }
            return 0;
        }

        private int ReadRegister(string registerName)
        {
            if (!Connected)
                return 0;
            int tmp = m_Registers[registerName];
            return ReadRegister(tmp);
        }

        #endregion

        /// <summary>
        /// Uses the named register map, so offline nothing is sent.
        /// </summary>
        private void DisableInterrupts()
        {
            // Utility routine to clear and disable all possible interrupt sources.
            this.WriteRegister("MBd.MFPGA.IRQ_EN_CLR", 192);
            this.WriteRegister("MBd.MFPGA.IRQ_EN_CLR", 192);
            this.WriteRegister("MBd.MFPGA.IRQ_EN_CLR", 192);
            this.WriteRegister("MBd.MFPGA.IRQ_EN_CLR", 192);
        }

    }
}
