using System;
using System.IO;
using System.Text;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Class for programming the MBERT or AWG4 using the current MIPI settings.
    /// </summary>
    public partial class MipiPatternGenerator
    {
        private String GenerateNoBurstSequence(bool isLP, String[][] blockName, int[] blockLength)
        {
            if (m_AwgMode)
                throw new Exception("Method only valid for ParBERT");

            String sequenceString;
            int blk = 0;
            if (m_SendToInstrument)
                sequenceString = "(3.0,\"\",";
            else
                sequenceString = "SGEN:GLOB:SEQ (3.0,\"\",";

            sequenceString = sequenceString + "(SEQ,";
            //  sequence definition, outer Loop Block #1
            //
            int i;

            if (isLP)
            {
                //  inner Loop Block #1
                //
                int cycles = (int)(m_InstrumentParameter.HsFrequency / blockLength[0]);
                
                // Limits for Cycles defined by Instrument
                if (cycles < 1)
                {
                    cycles = 1;
                }
                if (cycles > 1000000)
                {
                    cycles = 1000000;
                }
                sequenceString += "(LOOP4,0," + cycles + ",\"00\",(BLOCK,0," + blockLength[blk] + ",0,\"00\",(),";
                for (i = 0; i < blockName[blk].Length; i++)
                {
                    if (blockName[blk][i].StartsWith("PAUSE"))
                    {
                        sequenceString = sequenceString + blockName[blk][i] + ",0,0";
                    }
                    else
                    {
                        sequenceString = sequenceString + "\"" + blockName[blk][i] + "\",0,0";
                    }

                    if (i < blockName[blk].Length - 1)
                    {
                        sequenceString += ",";
                    }
                    else
                    {
                        sequenceString += ")),\"\",";
                    }
                }
            }
            else // Not LP
            {
                //  Block #1
                //
                sequenceString = sequenceString +
                    "(BLOCK,0," + blockLength[blk] + ",0,\"00\",(),";

                for (i = 0;
                          i < blockName[blk].Length;
                          i++)
                {
                    if (blockName[blk][i].StartsWith("PAUSE"))
                    {
                        sequenceString = sequenceString + blockName[blk][i] + ",0,0";
                    }
                    else
                    {
                        sequenceString = sequenceString + "\"" + blockName[blk][i] + "\",0,0";
                    }

                    if (i < blockName[blk].Length - 1)
                    {
                        sequenceString += ",";
                    }
                    else
                    {
                        sequenceString += "),\"\",";
                    }
                }
            }
            blk++;
            if (isLP)
            {
                //  inner Loop Block #2
                //
                sequenceString = sequenceString +
                    "(LOOP4,1,1,\"00\",(" +
                    "BLOCK,0," + blockLength[blk] + ",0,\"00\",(),";

                for (i = 0;
                          i < blockName[blk].Length;
                          i++)
                {
                    if (blockName[blk][i].StartsWith("PAUSE"))
                    {
                        sequenceString = sequenceString + blockName[blk][i] + ",0,0";
                    }
                    else
                    {
                        sequenceString = sequenceString + "\"" + blockName[blk][i] + "\",0,0";
                    }

                    if (i < blockName[blk].Length - 1)
                    {
                        sequenceString += ",";
                    }
                    else
                    {
                        sequenceString += ")),\"\",";
                    }
                }
                blk++;
            }
            sequenceString += "(LOOP5,1,INF,\"00\",";
            //  Block #2

            sequenceString = sequenceString +
                "(BLOCK,0," + blockLength[blk] + ",0,\"00\",(),";

            for (i = 0;
                      i < blockName[blk].Length;
                      i++)
            {
                if (blockName[blk][i].StartsWith("PAUSE"))
                {
                    sequenceString = sequenceString + blockName[blk][i] + ",0,0";
                }
                else
                {
                    sequenceString = sequenceString + "\"" + blockName[blk][i] + "\",0,0";
                }

                if (i < blockName[blk].Length - 1)
                {
                    sequenceString += ",";
                }
                else
                {
                    sequenceString += "))";
                }
            }
            sequenceString += "))";

            return sequenceString;
        }

        /// <summary>
        /// Stop both ParBERT/AWG units, so no data is written and the output level is set to zero.
        /// </summary>
        public void Stop()
        {
            if (m_AwgMode)
            {
                for (int i = 0; i < m_Awgs.Length; i++)
                {
                    if (m_Awgs[i] == null) return;
                    m_Awgs[i].Stop();
                }
                return;
            }

            if (m_ClockSystem != null)
            {
                m_ClockSystem.Stop();
            }

            if (m_HsDataSystem != null)
            {
                m_HsDataSystem.Stop();
            }

            if (m_LpDataSystem != null)
            {
                m_LpDataSystem.Stop();
            }
        }

        /// <summary>
        /// Start both ParBERT/AWG units, so the data is written/played and the output level is set according to the current setting.
        /// </summary>
        public void Start()
        {
           

                bool startTrigger = true;
                if (m_MipiTimings.Mode == MipiModeE.SequenceFile ||
                    m_MipiTimings.Mode == MipiModeE.SchemeFile ||
                    m_MipiTimings.Mode == MipiModeE.BitstreamHs)
                {
                    if (m_Sequence.Triggered)
                    {
                        startTrigger = false;
                    }
                }
                bool lpStarted = false;
                if (m_AwgMode)
                {
                    if (m_Awgs[0] is VFAgM8197A)
                    {
                        ((VFAgM8197A)m_Awgs[0]).SetConfigMode(false);
                        m_Awgs[0].Start();
                        return;
                    }

                    for (int i = m_Awgs.Length - 1; i >= 0; i--)
                    {
                    
                            m_Awgs[i].Start();
                    }
                    return;
                }

                if (m_LpDataSystem != null)
                {
                    lpStarted = (m_LpDataSystem.GetState() == BertSystemStateE.RUNNing);
                }

                if (m_LpDataSystem != null && lpStarted == false)
                {
                    int maxPort = m_Channels + 1;
                    for (int port = 1; port <= maxPort; port++)
                    {
                        if (m_SwitchAvailable)
                        {
                            m_LpDataSystem.SetOutputState(port, 2, ConnectorE.Both, true);
                            m_LpDataSystem.SetOutputState(port, 4, ConnectorE.Both, true);
                        }
                        else
                        {

                            m_LpDataSystem.SetOutputState(port, 1, ConnectorE.Both, true);
                            m_LpDataSystem.SetOutputState(port, 2, ConnectorE.Both, true);
                        }
                    }
                    m_LpDataSystem.SequenceControl(0);
                }

                if (m_ClockSystem != null)
                {
                    if (!SingleHsSystem)
                    {
                        if (m_ClockSystem.SpeedClass == BertSpeedClassE.ED || m_ClockSystem.SpeedClass == BertSpeedClassE.ET)
                        {
                            m_ClockSystem.SetOutputState(1, 1, ConnectorE.Both, true);
                            m_ClockSystem.SetOutputState(1, 2, ConnectorE.Both, true);
                        }

                    }

                    if (startTrigger)
                    {
                        m_ClockSystem.Start(false);
                    }
                }

                if (m_HsDataSystem != null)
                {
                    if (startTrigger)
                    {
                        m_HsDataSystem.Start(false);
                    }
                    if (m_HsDataSystem.SpeedClass == BertSpeedClassE.ED || m_HsDataSystem.SpeedClass == BertSpeedClassE.ET)
                    {
                        int maxPort = m_Channels;
                        if (SingleHsSystem)
                        {
                            maxPort++;
                        }
                        for (int port = 1; port <= maxPort; port++)
                        {
                            if (m_SwitchAvailable)
                            {                               
                                m_HsDataSystem.SetOutputState(port, 1, ConnectorE.Both, true);
                                
                            }
                            else
                            {
                                m_HsDataSystem.SetOutputState(port, 1, ConnectorE.Both, true);
                                m_HsDataSystem.SetOutputState(port, 2, ConnectorE.Both, true);
                            }
                        }
                    }
                }
                if (m_LpDataSystem != null && lpStarted == false)
                {
                    m_LpDataSystem.Start();
                }
                if (startTrigger)
                {
                    if (m_ClockSystem != null)
                    {
                        m_ClockSystem.WaitForRun();
                    }

                    if (m_HsDataSystem != null)
                    {
                        m_HsDataSystem.WaitForRun();
                    }
                }
           
        }

        private String LpCoding(MipiLpCodingE coding)
        {
            string lpCoding = "";
            switch (coding)
            {
                case MipiLpCodingE.Lp00:
                    lpCoding = "00";
                    break;
                case MipiLpCodingE.Lp01:
                    lpCoding = "01";
                    break;
                case MipiLpCodingE.Lp10:
                    lpCoding = "10";
                    break;
                case MipiLpCodingE.Lp11:
                    lpCoding = "11";
                    break;
                case MipiLpCodingE.LpVm:
                    lpCoding = "Vm";
                    break;
                default:
                    lpCoding = "00";
                    break;
            }

            return lpCoding;
        }

        /// <summary>
        /// Generate a block. WRite it to a file and return an optimized string
        /// </summary>
        /// <param name="filename">Filename in which to write. Start with @ (@ParBERT, @Instrument) for no file.</param>
        /// <param name="blockName">Name of the ParBERT block.</param>
        /// <param name="data">String with data in Hex (without <code>0x</code>).</param>
        /// <param name="vectors">Vectorwitdh (8 x number of streams).</param>
        /// <param name="append">Append to the open file.</param>
        /// <returns>Modified string for the sequence command.</returns>
        public String GenerateBlock(String filename, String blockName, string data, int vectors, bool append)
        {
            if (m_AwgMode)
                throw new Exception("Method only valid for ParBERT");

            TextWriter stream;
            string retVal = "";
            if (filename.StartsWith("@"))
            {
                stream = new StringWriter(new StringBuilder(data.Length + 1000));
                stream.Write("(");
            }
            else
            {
                stream = new StreamWriter(filename, append);
            }
            try
            {
                stream.WriteLine(":vectorVariablesDefinitions:");
                stream.WriteLine("{");
                stream.WriteLine("  :paraPatternVar:");
                stream.WriteLine("  {");
                stream.WriteLine("    :name: " + blockName);
                stream.WriteLine("    :statePar: {  {A \"01\"}  }");
                stream.WriteLine("    :stateSet: A");
                stream.WriteLine("    :vectorWidth: " + vectors.ToString());
                stream.WriteLine("    :vectors:");
                stream.WriteLine("    {");
                for (int i = 0; i < data.Length; i += vectors)
                {
                    string vector = "     " + data.Substring(i, vectors);
                    stream.WriteLine(vector);
                }
                stream.WriteLine("    }");
                stream.WriteLine("    :parameters:");
                stream.WriteLine("    {");
                stream.WriteLine("      { _Type (MEMORY) }");
                stream.WriteLine("    }");
                stream.WriteLine("  }");
                stream.WriteLine("}");
                if (filename.StartsWith("@"))
                {
                    stream.Write(")");
                    retVal = ((StringWriter)stream).GetStringBuilder().ToString();
                }
                stream.Close();
            }
            catch (OutOfMemoryException )
            {
                stream.Close();
                m_LpDataSystem.Log(Log2.VFLogSeverityTypeE.Critical, "Out of memory exception. Select a sequence with less LP States or use a higher LP Data Rate");
                throw new Exception("Out of memory");
            }
            return retVal;
        }

        /// <summary>
        /// Generate an 8 bit izm3mm coded word.
        /// </summary>
        /// <param name="bytes">String with bits. Only length of 8 allowed.</param>
        /// <returns></returns>
        public string Code89(string bytes)
        {
            if ((bytes.Length % 8) != 0)
            {
                throw new Exception("Only 8 bit words are allowed. Please check length of string.");
            }
            int wordCount = bytes.Length / 8;
            string codedBytes = "";
            for (int i = 0; i < wordCount; i++)
            {
                string sub8 = bytes.Substring(i * 8, 8);
                string sub9 = "";
                for (int k = 0; k < m_Coding89.Length / 2; k++)
                {
                    if (m_Coding89[k, 0] == sub8)
                    {
                        sub9 = m_Coding89[k, 1];
                        break;
                    }
                }
                codedBytes += sub9;
            }

            return codedBytes;
        }

        /// <summary>
        /// Decode a string into an 8 bit word.
        /// </summary>
        /// <param name="bytes9">Izm3mm coded string with bits. Only length of 9 allowed.</param>
        /// <returns></returns>
        public string Decode89(string bytes9)
        {
            if ((bytes9.Length % 9) != 0)
            {
                throw new Exception("Only 9 bit words are allowed. Please check length of string.");
            }
            int wordCount = bytes9.Length / 9;
            string codedBytes = "";
            for (int i = 0; i < wordCount; i++)
            {
                string sub9 = bytes9.Substring(i * 9, 9);
                string sub8 = "";
                for (int k = 0; k < m_Coding89.Length / 2; k++)
                {
                    if (m_Coding89[k, 1] == sub9)
                    {
                        sub8 = m_Coding89[k, 0];
                        break;
                    }
                }
                codedBytes += sub8;
            }

            return codedBytes;
        }

        /// <summary>
        /// Conert a byte into a string of 8 bits.
        /// </summary>
        /// <param name="b8"></param>
        /// <returns></returns>
        public string Byte2Binary(int b8)
        {
            string byteString = "";

            while (byteString.Length < 8)
            {
                if ((b8 % 2) == 0)
                {
                    byteString += "0";
                }
                else
                {
                    byteString += "1";
                }
                b8 = b8 / 2;
            }
            return byteString;
        }

        /// <summary>
        /// Conert string of 8 bits into a byte
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public uint Binary2Byte(string b)
        {
            uint pow2 = 1;
            uint value = 0;
            for (int i = 0; i < b.Length; i++)
            {
                if (b[i] == '1')
                {
                    value += pow2;
                }

                pow2 = pow2 << 1;
            }
            return value;
        }

        /// <summary>
        /// Revert a string (first char in last position, ... last char in first position)
        /// <para>"0001" becomes "1000"</para>
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public string RevertString(string s)
        {
            string retVal = "";
            for (int i = s.Length - 1; i >= 0; i--)
            {
                retVal += s[i];
            }
            return retVal;
        }

        /// <summary>
        /// DEPRECATED: No longer required to change the timing between LP and Hs. This function now sets an InstrumentParameter item
        /// <para>Set the System Timing Adjustment for LP to Hs.</para>
        /// </summary>
        public void SetLpHsTimingAdjustment(double time)
        {
            m_InstrumentParameter.LpHsTimingAdjustment = time;
        }

        /// <summary>
        /// Get the delay from PdataP3 to PclockP. DEPRECATED
        /// </summary>
        /// <returns></returns>
        public double GetHsDelay()
        {
            double d = 0;
            if (m_HsDataSystem != null)
            {
                if (SingleHsSystem)
                {
                    d = m_HsDataSystem.GetDelay(2, 1);
                }
                else
                {
                    d = m_HsDataSystem.GetDelay(1, 1);
                    if (Configuration == MipiParBERTConfigE.Split)
                    {
                        d = d - 400e-9;
                    }
                }
            }
            return d;
        }

        public double GetHsPortDelay(int port)
        {
            if (m_AwgMode)
                throw new Exception("Method only valid for ParBERT");

            double d = 0;
            if (m_HsDataSystem != null)
            {
                d = m_HsDataSystem.GetDelay(port);
                if (!SingleHsSystem)
                {
                    if (Configuration == MipiParBERTConfigE.Split)
                    {
                        d = d - 400e-9;
                    }
                }
            }
            return d;
        }

        /// <summary>
        /// Return the alignment between clock and data on the AWG, the highest skew on the AWG. 
        /// The skew of the ParBERT is used as way to adjust the Data-Clock (instead of LP-Hs) on the MIPI bus.
        /// If the ParBERT is not used, the setting value of the skew (External Interference) is returned.
        /// </summary>
        /// <returns></returns>
        public double GetClockDataSkew()
        {
            if (m_AwgMode)
            {
                return m_InstrumentParameter.ClockDataSkew;
            }

            if (SingleHsSystem == false)
            {
                if (m_ClockSystem != null)
                {
                    m_InstrumentParameter.ClockDataSkew = m_ClockSystem.GetDelay(1) - GetHsPortDelay(1);
                }
            }
            return m_InstrumentParameter.ClockDataSkew;
        }

        /// <summary>
        /// Return the delays for the AWGs in ns.
        /// </summary>
        /// <returns></returns>
        public double[] GetAwgDelays()
        {
            if (!m_AwgMode)
                throw new Exception("Method only valid for AWG Mode");

            double[] delays = new double[m_Channels + 1];

            for (int i = 0; i <= m_Channels; i++)
            {
                int awg = 0, gen = 0, genIndex = 0;
                this.GetAwgGeneratorFromChannel(i, true, out awg, out gen, out genIndex);
                delays[i] = m_AwgChannelSettings[genIndex].Delay;
            }

            return delays;
        }

        /// <summary>
        /// Return the skews for the AWGs in ns.
        /// </summary>
        /// <returns></returns>
        public double[] GetAwgSkews()
        {
            if (!m_AwgMode)
                throw new Exception("Method only valid for AWG Mode");

            double[] skews = new double[m_AwgChannelSettings.Count];
            for (int i = 0; i < m_AwgChannelSettings.Count; i++)
            {
                skews[i] = m_AwgChannelSettings[i].Skew;
            }

            return skews;
        }

        /// <summary>
        /// Recommended for Split Channels and Hs and Clock: Get the delay for Hs and the skew for Clock. This requires all 4 channels to be enabled and the required clock system available. The resulting values can be put in <seealso cref="AdjustAlignment"/>.
        /// </summary>
        /// <param name="hsDelay"></param>
        /// <param name="clockDataSkew"></param>
        public void GetAlignment(out double hsDelay, out double clockDataSkew)
        {
            if (m_AwgMode)
                throw new Exception("Method only valid for ParBERT");

            if (m_ClockSystem == null)
            {
                hsDelay = m_HsDataSystem.GetDelay(2);
                clockDataSkew = m_HsDataSystem.GetDelay(2) - GetHsPortDelay(1);
            }
            else
            {
                hsDelay = GetHsPortDelay(1);
                clockDataSkew = m_ClockSystem.GetDelay(1) - hsDelay;
            }
        }

        /// <summary>
        /// Set the delay for Hs and the skew for Clock on the ParBERT. This method does not work with AWGs.
        /// <para>Single Hs and Clock Sytem: Set the delay on Hs Port 1/Clock Port 3 and the same skew on all other ports (Hs 2-6 and Clock 1/2). Both systems are synchronous in phase.</para>
        /// <para>2 Hs/Clock Systems: Set the delay on the requested Hs port and the skew only Clock. Setting the trigger on Clock P4 will set Hs P6 ag the same time. This method is not (yet) required as all values are based on P1 Hs.</para>
        /// <para>If Split Channels are enabled it must be assured that the lane signal clock signals are toggeling simultaneousely. Calculation for 400 ps skew is internal.</para>
        /// </summary>
        /// <param name="lpHsDelay"></param>
        /// <param name="clockDataSkew"></param>
        /// <returns>The value is true if the adjustment could be completed, false if there is a problem</returns>
        public bool AdjustAlignment(double lpHsDelay, double clockDataSkew)
        {
            m_InstrumentParameter.ClockDataSkew = clockDataSkew;

            if (m_AwgMode)
            {
                int[] gens = GetAwgGenerators("Clock");
                for (int i = 0; i < gens.Length; i++)
                {
                    CheckAndSetAwgSkewDelay(gens[i], m_AwgChannelSettings[gens[i]].Delay, m_AwgChannelSettings[gens[i]].Skew);
                }

                return true;
            }

            if (this.SingleHsSystem)
            {
                // One System for LP-Hs and one for Clock. Both systems are synchronous
                if (m_HsDataSystem != null)
                {

                    //Data first, clock second
                    if (m_InstrumentParameter.ClockDataSkew > 0)
                    {
                        SetDelay(m_HsDataSystem, 1, 0, lpHsDelay + m_InstrumentParameter.ClockDataSkew);
                        for (int i = 1; i <= m_Channels; i++)
                        {
                            SetDelay(m_HsDataSystem, i + 1, 0, lpHsDelay);
                        }
                    }
                    else// clock first, data second
                    {
                        SetDelay(m_HsDataSystem, 1, 0, lpHsDelay);
                        for (int i = 1; i <= m_Channels; i++)
                        {
                            SetDelay(m_HsDataSystem, i + 1, 0, lpHsDelay - m_InstrumentParameter.ClockDataSkew);
                        }
                    }
                }
                else return false;
            }
            else
            {
                // Two Systems for Clock and the other for LP-Hs. These two systems are independent and a factor 2 can be expected.
                if (m_HsDataSystem != null)
                {
                    for (int i = 1; i <= m_Channels; i++)
                    {
                        if (Configuration == MipiParBERTConfigE.Split)
                        {
                            SetDelay(m_HsDataSystem, i, 0, lpHsDelay + 400e-9);
                        }
                        else
                        {
                            SetDelay(m_HsDataSystem, i, 0, lpHsDelay);
                        }
                    }
                }
                else return false;

                if (m_ClockSystem != null)
                {
                    for (int i = 1; i <= m_MipiBusLayout.ActiveBusses; i++)
                    {
                        SetDelay(m_ClockSystem, i, 0, lpHsDelay + m_InstrumentParameter.ClockDataSkew);
                    }
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Create a low level block with the current LP00 Pattern and store it in a segment.
        /// </summary>
        public void SetLP00Segment()
        {
            if (m_AwgMode)
            {
                throw new Exception("This method \"SetLP00Segment\" is not suitable for an AWG setup.");
            }
            string data = "";
            for (int ii = 0; ii < 512; ii++)
            {
                data += this.LP00;
            }
            m_LpDataSystem.SetSegment(GenerateBlock("@ParBERT", "LowLevelBlock", data, 4, false));
        }

        public bool TestAllLanesSimultaneously
        {
            set
            {
                m_TestAllLaneSimultaneously = value;
            }
        }

        /// <summary>
        /// Set the Hs Data in the format 0xAA, 0xAA ... Numbers must NOT have the leading byte type, bute each value must be seperated by a comma. FF is not allowed.
        /// </summary>
        /// <param name="data"></param>
        public void SetHsData(String data)
        {
            m_Setting.HsData = data;
            PatternParser p = new PatternParser(this.m_Channels);
            HsData = p.ParseDataFormat1(m_Channels, data);
        }

        public void SetSyncByte(String syncByte)
        {
            m_Setting.SyncByte = syncByte;
            m_HsSyncByte = ParseHex(syncByte);
        }

        private byte ParseHex(string hexString)
        {
            if (hexString.StartsWith("0x"))
            {
                hexString = hexString.Substring(2);
            }

            byte b = byte.Parse(hexString, System.Globalization.NumberStyles.HexNumber);

            return b;

        }

        /// <summary>
        /// Set the order of bits to LSB First.
        /// </summary>
        public bool LsbFirst
        {
            get { return m_LsbFirst; }
            set { m_Setting.LsbFirst = value; m_LsbFirst = value; }
        }

        /// <summary>
        /// Set the Hs Data in the format 0xAA, 0xAA ... Numbers must NOT have the leading byte type, bute each value must be seperated by a comma
        /// </summary>
        /// <param name="data"></param>
        public void SetLpData(string data)
        {
            m_Setting.LpData = data;
            PatternParser p = new PatternParser(this.m_Channels);
            if (m_ManualLpFraming)
                m_LpRawData = p.ParseLpDataFormat(m_LsbFirst, data);
            else
                LpData = p.ParseDataFormat1(m_Channels, data);
        }

        /// <summary>
        /// Load Hs/Lp data from a file.
        /// <para> The file is in ASCII Format with one bit per line.</para>
        /// </summary>
        /// <param name="filename">Name of the data file</param>
        /// <param name="isHsData">true for HS file or false for LP file</param>
        public void LoadDataFromFile(bool isHsData, string filename)
        {
            PatternParser p = new PatternParser(this.m_Channels);
            p.ReadFile(filename);
            if (p.IsSimpleFile)
            {
                if (isHsData)
                    m_HsDataString = p.GetHsDataString();
                else
                    m_LpDataString = p.GetLpDataString();
            }
            else
            {
                m_HsDataString = p.GetHsDataString();
                m_LpDataString = p.GetLpDataString();
            }
        }

        /// <summary>
        /// Calculate the timings on the basis of the higher and the lower frequency. The timings according to MIPI DSI specification v1.2 are used as basis.
        /// </summary>
        /// <param name="hsFrequency"></param>
        /// <param name="lpFrequency"></param>
        /// <returns></returns>
        public static MipiTimings CalculateMinimumTimings(double hsFrequency, double lpFrequency)
        {
            MipiTimings mt = new MipiTimings();
            mt.HsFrequency = hsFrequency;
            mt.LpFrequency = lpFrequency;
            mt.T_HsPrepare = 40e-9 + 4 * 1 / hsFrequency;
            mt.T_HsZero = 145e-9 + 10 * 1 / hsFrequency - mt.T_HsPrepare;
            mt.T_HsTrail = Math.Max(8 / hsFrequency, 60e-9 + 4 * (1 / hsFrequency));

            mt.T_ClockPrepare = 80e-9;
            mt.T_ClockZero = 300e-9 - mt.T_ClockPrepare; //use of 300 ns as recomended by specification (262 minimum)
            mt.T_ClockPre = 8 * 1 / hsFrequency;
            mt.T_ClockPost = 60e-9 + 52 * (1 / hsFrequency);
            mt.T_ClockTrail = 60e-9;

            mt.T_HsExit = 100e-9;

            mt.T_InitialSkewCal = Math.Pow(2, 15) * 1 / hsFrequency;
            mt.T_PeriodicSkewCal = Math.Pow(2, 10) * 1 / hsFrequency;

            mt.T_Wakeup = 1e-3;
            mt.T_Init = 100e-6;
            return mt;
        }

        /// <summary>
        /// Calculate the timings on the basis of the higher and the lower frequency.
        /// </summary>
        /// <param name="hsFrequency"></param>
        /// <param name="lpFrequency"></param>
        /// <returns></returns>
        public static MipiTimings CalculateDefaultTimings(double hsFrequency, double lpFrequency)
        {
            MipiTimings mt = new MipiTimings();
            mt.HsFrequency = hsFrequency;
            mt.LpFrequency = lpFrequency;
            mt.T_ClockPost = 60e-9 + 60 * 1 / hsFrequency;
            mt.T_ClockPre = 1 / hsFrequency * 10;
            mt.T_ClockPrepare = 50e-9;
            mt.T_ClockTrail = 80e-9;
            mt.T_ClockZero = 300e-9;
            mt.T_HsPrepare = 50e-9 + 5 * 1 / hsFrequency;
            mt.T_HsTrail = 60e-9 + 8 * 1 / hsFrequency;
            mt.T_HsZero = 150e-9 + 10 * 1 / hsFrequency - mt.T_HsPrepare;
            mt.T_HsExit = 100e-9;

            return mt;
        }

        /// <summary>
        /// Set the values for the MIPI timings. Alternatively s instance of MipiTimings can be created with the <seealso cref="CalculateMinimumTimings"/> or <seealso cref="CalculateDefaultTimings"/> methods.
        /// </summary>
        /// <param name="mt"></param>
        public void SetTimings(MipiTimings mt)
        {
            m_MipiTimings = mt;
        }

        /// <summary>
        /// Load the sequence defined by the current setting.
        /// </summary>
        public void LoadSequenceFromSetting()
        {
            if (m_MipiTimings.Mode == MipiModeE.SchemeFile || m_MipiTimings.Mode == MipiModeE.SequenceFile || m_MipiTimings.Mode == MipiModeE.BitstreamHs)
                this.LoadSequenceFromFile(m_Setting.SequenceFileName, false);
        }

        /// <summary>
        /// Load a *.mseq or *.mpat file and calculate the parameters for the current setting.
        /// </summary>
        /// <param name="sequenceFileName"></param>
        /// <param name="useFreqFromSeqFile"></param>
        /// <returns></returns>
        public bool LoadSequenceFromFile(string sequenceFileName, bool useFreqFromSeqFile)
        {
            if (sequenceFileName == null || sequenceFileName == "")
            {
                return false;
            }
            PatternParser p = new PatternParser(this.m_MipiBusLayout.NumberOfLanes);

            bool wasTriggered = false;
            wasTriggered = m_Sequence.Triggered;
            m_Sequence = p.ReadSequence(m_LsbFirst, m_ManualLpFraming, sequenceFileName, -1, -1, this.m_MipiBusLayout.NumberOfLanes);
            m_Sequence.Triggered = wasTriggered;

            m_Sequence.Filename = sequenceFileName;

            if (m_Sequence.Blocks == null || m_Sequence.Blocks.Length == 0)
            {
                return false;
            }
            if (useFreqFromSeqFile)
            {
                m_MipiTimings.HsFrequency = m_Sequence.HsFrequency / m_Channels;
                m_MipiTimings.LpFrequency = m_Sequence.LpFrequency;
            }
            this.CalculatePatternParameter(m_MipiTimings, false); 

            m_InstrumentParameter.HsPatternLength = m_Sequence.Blocks[0].TotalLength * m_InstrumentParameter.HsBitMultiplicator / m_Channels;
            m_InstrumentParameter.LpPatternLength = m_InstrumentParameter.HsPatternLength * m_InstrumentParameter.LpBitMultiplicator / m_InstrumentParameter.LpDivider;
            
            m_Setting.SequenceFileName = sequenceFileName;

            return true;
        }

        private byte[][] DivideBytesToChannels(int channels, byte[] p)
        {
            byte[][] divided = new byte[channels][];
            int channelByteCount = p.Length / channels;
            int extraBytes = p.Length % channels;
            channelByteCount++; //Add one byte for seperator
            int i;
         
            for (i = 0; i < channels; i++)
            {
                if (i < extraBytes)
                {
                    divided[i] = new byte[channelByteCount];
                }
                else
                {
                    divided[i] = new byte[channelByteCount - 1];
                }
            }

            int bytesMax = p.Length;

            for (int k = 0; k < channelByteCount; k++)
            { //row
                int startByte = k * channels;
                for (int l = 0; l < channels; l++)
                { //col
                    if (startByte + l < bytesMax)
                    {
                        divided[l][k] = p[startByte + l];
                    }
                }
            }
            return divided;
        }
              
        private byte RevertByte(byte inByte)
        {
            byte retByte = 0;
            byte mask = 128;
            for(int i=0; i<8;i++)
            {
                retByte = (byte)(retByte >> 1);
                if ((mask & inByte) != 0)
                {
                    retByte = (byte)(retByte | 128);
                }
                mask = (byte)(mask >> 1);
            }
            return retByte;
        }

        /// <summary>
        /// Enable a trigger for the sequence. The start of the sequence depends on the SequenceStartBlockE
        /// </summary>
        /// <param name="p"></param>
        public void SetTriggeredStart(bool p)
        {
            m_Sequence.Triggered = p;
        }

        public void SetTriggeredSequenceStart(SequenceStartBlockE p)
        {
            this.TriggeredSequenceStart = p;
        }

        /// <summary>
        /// Start pattern and wait for an event.
        /// </summary>
        public void SendTrigger()
        {
            if (m_AwgMode)
            {
                if (m_Awgs[0] is VFAgM8195A)
                {
                    ((VFAgM8195A)m_Awgs[0]).ForceTrigger();
                    return; // Always start all at the same time, no sync necessary for M8195 and M8197
                }
                else if(m_Awgs[0] is VFAgM8197A)
                {
                    ((VFAgM8197A)m_Awgs[0]).ForceTrigger();
                    return;
                }
                else if (m_Awgs[0] is VFAgM8190A)
                {
                    ((VFAgM8190AChannel)m_Awgs[0].GetChannel(0)).ForceEvent();
                    return;
                }
            }
            else
            {
                if (m_ClockSystem != null)
                {
                    m_ClockSystem.Start(false);
                }

                if (m_HsDataSystem != null)
                {
                    m_HsDataSystem.Start(false);
                }

                if (m_LpDataSystem != null)
                {
                    m_LpDataSystem.Start();
                    m_LpDataSystem.SequenceControl(1);
                }

                if (m_ClockSystem != null)
                {
                    m_ClockSystem.WaitForRun();
                }

                if (m_HsDataSystem != null)
                {
                    m_HsDataSystem.WaitForRun();
                }
            }
            
        }

        /// <summary>
        /// Calculate the peak tp peak voltage of the noise spike (on top of VOH or under VOL) for LP00 to LP01 or LP10 to LP11 transitions.
        /// <para>OH and OL values should be defined for 50 Ohm termination (DPhy spec does not differ between OH and CM levels, so by definition use 50 Ohm load).</para>
        /// </summary>
        /// <param name="pulseWidth">LP pulse with to adjust the VS. 0: VS=0; 1: VS=1/LP-Frequency</param>
        /// <param name="lpFrequency">LP Frequncy, not MIPI corrected</param>
        /// <param name="v_OH">Level MPH in a ordinary LP-sequence</param>
        /// <param name="v_OL">Level MPL in a ordinary LP-sequence</param>
        /// <returns>Level in Volts</returns>
        public double CalculateVs(int pulseWidth, double lpFrequency, double v_OH, double v_OL)
        {
            if (pulseWidth == 0)
            {
                return 0;
            }

            double tLp = 1 / lpFrequency * pulseWidth;
            double tRise = 2500e-12;
            double dV = (v_OH - v_OL);
            double slewRate = dV / tRise;
            double v_IH = 0.88;
            double v_IL = 0.55;


            double vp;
            double vs;

            if (m_SpikeCount < 0)
            {
                vp = (v_OH - v_IH); //Check on LP Rx Spec
            }
            else
            {
                vp = (v_IL - v_OL);
            }


            if (tLp * slewRate < vp)
                return 0;
            else
            {
                if (tLp < tRise)
                {
                    vs = tLp * tLp * slewRate - 2 * vp * tLp + vp * vp / slewRate;
                }
                else
                {
                    vs = (tLp - vp / slewRate) * (dV - vp);
                }
            }
            return vs;
        }

        /// <summary>
        /// Set the current Frequency stored in the m_InstrumentParameter. AWG is set with the value multiplied by m_InstrumentParameter.AwgMultiplier (default is 2). AWG M81x6 is also rounded to the next available frequency.
        /// </summary>
        public void SetFrequency()
        {
            if (m_AwgMode)
            {
                for (int i = 0; i < m_Awgs.Length; i++)
                {
                    if (m_Awgs[i] == null) return;
                    if (m_Awgs[i].Connected)
                    {
                      
                        if (m_Awgs[i] is VFAgM8195A)
                        {
                            if (i == 0)
                            {
                                double f=m_InstrumentParameter.HsFrequency * m_InstrumentParameter.AwgMultiplier;
                                while (f * 2 <= 6.5e10)
                                {
                                    f = f*2;
                                }
                                m_Awgs[i].SetFrequency(f);
                            }
                            else
                            {
                                m_Awgs[i].SetExternalFrequency(m_InstrumentParameter.HsFrequency * m_InstrumentParameter.AwgMultiplier);
                            }
                        }
                        else if (m_Awgs[0] is VFAgM8197A)
                        {
                            double f = m_InstrumentParameter.HsFrequency * m_InstrumentParameter.AwgMultiplier;
                            while (f * 2 <= 6.5e10)
                            {
                                f = f * 2;
                            }
                            ((VFAgM8197A)m_Awgs[0]).SetConfigMode(true);
                            m_Awgs[0].SetFrequency(f);
                            ((VFAgM8197A)m_Awgs[0]).SetConfigMode(false);
                            return;
                        }
                        else
                        {
                            if (i == 0)
                            {
                                m_Awgs[i].SetFrequency(m_InstrumentParameter.HsFrequency * m_InstrumentParameter.AwgMultiplier);
                            }
                            else
                            {
                                m_Awgs[i].SetExternalFrequency(m_InstrumentParameter.HsFrequency * m_InstrumentParameter.AwgMultiplier);
                            }
                        }
                    }
                }
                return;
            }

            if (Configuration == MipiParBERTConfigE.Single || Configuration == MipiParBERTConfigE.Split)
            {
                if (m_ClockSignalGenerator != null)
                {
                    if (m_InterferenceGenerator == null || m_ClockSignalGenerator.Address!=((IVFInstrument)m_InterferenceGenerator).Address)
                    {
                        if (m_ClockSignalGenerator.GetFrequency() != ParBertParameter.HsFrequency)
                        {
                            m_ClockSignalGenerator.SetFrequency(ParBertParameter.HsFrequency);
                        }
                    }
                }
                if (m_DataSignalGenerator != null)
                {
                    if(m_InterferenceGenerator==null || m_DataSignalGenerator.Address != ((IVFInstrument)m_InterferenceGenerator).Address)
                    {
                        if (m_DataSignalGenerator.GetFrequency() != ParBertParameter.HsFrequency)
                        {
                            m_DataSignalGenerator.SetFrequency(ParBertParameter.HsFrequency);
                            try
                            {
                                Math.Round(m_HsDataSystem.MeasureExternalClock() / 1e6);
                            }
                            catch (Exception )
                            {
                            }

                        }
                    }
                }
            }
        }

        public void SetToDefault()
        {
            for (int i = 0; i < m_Setting.Levels.Length; i++)
            {
                m_Setting.SetLevels(i, 0, 1.2, 0.2, 0.2);
            }
            m_Setting.Timing.HsFrequency = 1e9;
            m_Setting.Timing.LpFrequency = 10e6;
            m_Setting.Timing.Mode = MipiModeE.Default;
            m_Setting.Timing.T_ClockPost = 50e-9;
            m_Setting.Timing.T_ClockPre = 80e-9;
            m_Setting.Timing.T_ClockPrepare = 80e-9;
            m_Setting.Timing.T_ClockTrail = 50e-9;
            m_Setting.Timing.T_ClockZero = 300e-9;
            m_Setting.Timing.T_HsPrepare = 40e-9;
            m_Setting.Timing.T_HsTrail = 50e-9;
            m_Setting.Timing.T_HsZero = 100e-9;
            m_Setting.Timing.T_HsExit = 100e-9;
            m_Setting.HsData = "0xE7, 0xE7, 0xE7, 0xE7";
            m_Setting.LpData = "0xE7, 0xE7, 0xE7, 0xE7";
            m_Setting.LpHsAlignmentBits = 10;
            m_Setting.LpHsAlignment = 32e-9;
            m_Setting.ClockDataAlignment = 500e-12;
            m_Setting.LpBalancing = true;
            m_Setting.LPPulseWidth = 50e-9;
            m_Setting.LpMode = MipiLpModeE.LpMode;
            m_Setting.SpikeCount = 0;
            m_Setting.SpikeWidth = 0;
            m_Setting.SpikeRiseTime = 500e-12;
            m_Setting.SyncByte = "0xB8";
            m_Setting.LsbFirst = true;
            m_Setting.HsDisturbance = false;
            m_Setting.StartSequenceBlock = SequenceStartBlockE.LpMode;
        }


        public void SaveSetting(string filename)
        {
            try
            {
                if (!filename.ToLower().EndsWith(".mset"))
                {
                    filename = filename + ".mset";
                }
                m_Setting.Timing = m_MipiTimings;
                System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
                System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Create);
                try
                {
                    formatter.Serialize(stream, m_Setting);
                }
                catch (System.Runtime.Serialization.SerializationException ex)
                {
                    throw new VFException("Failed to serialize setting. Reason: " + ex.Message);
                }
                finally
                {
                    stream.Close();
                }

            }
            catch (System.IO.IOException ex)
            {
                throw new VFException("Failed to save Settings. Reason: " + ex.Message);
            }
        }

        public void LoadSetting(string filename)
        {
            try
            {
                System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open);

                try
                {
                    System.Runtime.Serialization.Formatters.Soap.SoapFormatter formatter = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
                    formatter.SurrogateSelector = new SettingTypeFilter(typeof(FrameGeneratorSetting), typeof(MipiTimings), typeof(MipiModeE), typeof(MipiLevels[]), typeof(MipiLevels), typeof(MipiLpModeE), typeof(SequenceStartBlockE), typeof(string), typeof(double), typeof(int), typeof(bool));

                    m_Setting = (FrameGeneratorSetting)formatter.Deserialize(fs);
                    m_MipiTimings = m_Setting.Timing;
                }
                catch (System.Runtime.Serialization.SerializationException ex)
                {
                    throw new VFException("Failed to de-serialize setting. Reason: " + ex.Message);
                }
                finally
                {
                    fs.Close();
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new VFException("Failed to load setting. Reason: " + ex.Message);
            }
        }
    }
}
