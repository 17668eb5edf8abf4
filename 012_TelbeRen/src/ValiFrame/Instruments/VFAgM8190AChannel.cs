/*
 * Drives one output channel of an M8190A arbitrary waveform generator by sending text commands
 * built from the channel number, and for voltage settings the current output route, through the
 * inherited SendCommand, SendBlock and Query helpers. Waveform data is scaled to DAC codes, packed
 * into 16-bit words with marker bits, and written as segments, whole waveforms or sequence-table
 * entries. Amplitude and offset are also cached locally, and SetHighLevel and SetLowLevel derive
 * new levels from that cache without querying the instrument. A force-to-zero mode links
 * SetAmplitude, SetFunction and SetUserFunctionData through shared fields, so it can swap in an
 * all-zero waveform and later reload the real one.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using TelbeRen.ValiFrame.Base;
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public class VFAgM8190AChannel : VFVisaInstrumentChannel, IVFArbChannel, IVFNoise, IVFFunctionGenerator, IVFStimulus, IVFInstrument, IVFSequencing
    {
        /// <summary>
        /// Function last chosen through SetFunction; the force-to-zero path in SetAmplitude
        /// restores it when a non-zero amplitude follows.
        /// </summary>
        private SignalFunctionE m_CurrentFunction;
        /// <summary>
        /// When true, SetAmplitude(0) loads a zero waveform instead of only sending amplitude 0.
        /// </summary>
        private bool m_ForceAmplitudeToZeroMode;
        /// <summary>
        /// Waveform last loaded by SetUserFunctionData; loaded again when a forced zero amplitude ends.
        /// </summary>
        private float[] m_UserFunctionData;
        /// <summary>
        /// True only while the zero waveform from SetAmplitude is loaded; SetUserFunctionData
        /// clears it, so SetAmplitude sets it after that call.
        /// </summary>
        private bool m_ForcedToZero;
        /// <summary>
        /// Prefix for all voltage commands, defaulting to "DC"; with channel 1 it yields commands
        /// such as ":DC1:VOLT:AMPL 0.5".
        /// </summary>
        private string m_Route = OutputRouteE.DC.ToString();
        /// <summary>
        /// Amplitude and offset as last sent, not as read back; both start at 0 until a level
        /// setter runs.
        /// </summary>
        private double m_Amplitude;
        private double m_DCTermAmplitude;
        private double m_Offset;
        /// <summary>
        /// Samples by which SetUserFunctionData moves its marker block back from the end of the
        /// waveform.
        /// </summary>
        private int m_MarkerDelay;

        public VFAgM8190AChannel(VFAgM8190A parent, int channel)
            : base(parent, channel)
        {
        }

        /// <summary>
        /// Exposes the parent as VFAgM8190A so the channel can read and update the shared m_Awg
        /// limits.
        /// </summary>
        public new VFAgM8190A Parent
        {
            get
            {
                return (VFAgM8190A)m_Parent;
            }
        }

        /// <summary>
        /// Select between 12 bit and 14 bit operation
        /// </summary>
        public void SetDacResolution(DacResolutionE resolution)
        {
            // The chosen width also sets the parent's MaxSamplingRate, which the parent shares
            // across channels.
            switch (resolution)
            {
                case DacResolutionE._12Bit:
                    SendCommand(":TRAC" + m_Channel + ":DWID WSP");
                    Parent.m_Awg.MaxSamplingRate = 12e9;
                    break;

                case DacResolutionE._14Bit:
                    SendCommand(":TRAC" + m_Channel + ":DWID WPR");
                    Parent.m_Awg.MaxSamplingRate = 8e9;
                    break;

                default:
                    throw new Exception("Invalid DAC resolution selected. Only 12 and 14 bit is available.");
            }
        }

        /// <summary>
        /// Select between DC output and AC output
        /// </summary>
        public void SetOutputRoute(OutputRouteE route)
        {
            // Changing the route does not resend levels; later level commands address the new
            // route through m_Route.
            SendCommand(":OUTP" + m_Channel + ":ROUT " + route.ToString());
            m_Route = route.ToString();
        }

        /// <summary>
        /// Define marker delay compensation
        /// </summary>
        public void SetMarkerDelay(int delayInSamples)
        {
            m_MarkerDelay = delayInSamples;
        }

        /// <summary>
        /// Returns the maximum possible output offset.
        /// </summary>
        public double GetMaxOffset()
        {
            // The MAX, MIN and plain queries below all go to the route stored in m_Route, so
            // results follow the last SetOutputRoute call.
            return QueryDouble("Max Offset", ":" + m_Route + "" + m_Channel + ":VOLT:OFFS? MAX");
        }

        /// <summary>
        /// Returns the minimum possible output offset.
        /// </summary>
        public double GetMinOffset()
        {
            return QueryDouble("Min Offset", ":" + m_Route + "" + m_Channel + ":VOLT:OFFS? MIN");
        }

        /// <summary>
        /// Returns the maximum possible peak-to-peak amplitude 
        /// </summary>
        public double GetMaxAmplitude()
        {
            return QueryDouble("Max Amplitude", ":" + m_Route + "" + m_Channel + ":VOLT:AMPL? MAX");
        }

        /// <summary>
        /// Returns the minimum possible peak-to-peak amplitude
        /// </summary>
        public double GetMinAmplitude()
        {
            return QueryDouble("Min Amplitude", ":" + m_Route + "" + m_Channel + ":VOLT:AMPL? MIN");
        }

        /// <summary>
        /// Returns the volatage of a constant termination that is added 
        /// to all output signals.
        /// </summary>
        public double GetTermination()
        {
            return QueryDouble("DC Termination Amplitude", ":" + m_Route + "" + m_Channel + ":VOLT:TERM?");
        }

        /// <summary>
        /// Returns the maximum acceptable value
        /// of a constant termination voltage that is added 
        /// to all output signals.
        /// </summary>
        public double GetMaxTermination()
        {
            return QueryDouble("Maximal DC Termination Amplitude", ":" + m_Route + "" + m_Channel + ":VOLT:TERM? MAX");
        }

        /// <summary>
        /// Returns the minimum acceptable value
        /// of a constant termination voltage that is added 
        /// to all output signals.
        /// </summary>
        public double GetMinTermination()
        {
            return QueryDouble("Minimum DC Termination Amplitude", ":" + m_Route + "" + m_Channel + ":VOLT:TERM? MIN");
        }

        /// <summary>
        /// Defines a constant termination voltage that is added 
        /// to all output signals on the selected output route.
        /// </summary>
        /// <param name="dcTermAmplitude">termination voltage</param>
        public void SetTermination(double dcTermAmplitude)
        {
            // Invariant culture keeps a decimal point in the number regardless of the host locale;
            // the instrument command text relies on that.
            SendCommand(":" + m_Route + "" + m_Channel + ":VOLT:TERM " + dcTermAmplitude.ToString(CultureInfo.InvariantCulture));
            m_DCTermAmplitude = dcTermAmplitude;
        }

        /// <summary>
        /// Returns the maximum supported frequency
        /// </summary>
        public double GetMaxFrequency()
        {
            return QueryDouble("Max Frequency", ":FREQ:RAST? MAX");
        }

        /// <summary>
        /// Returns the minimum supported frequency
        /// </summary>
        public double GetMinFrequency()
        {
            return QueryDouble("Min Frequency", ":FREQ:RAST? MIN");
        }

        /// <summary>
        /// Sets the sampling frequency of the instrument
        /// </summary>
        /// <param name="frequency">sampling frequency</param>
        public void SetFrequency(double frequency)
        {
            // The same value is written to both the internal and the external sample-clock
            // settings.
            SendCommand(":FREQ:RAST " + frequency.ToString(CultureInfo.InvariantCulture));
            SendCommand(":FREQ:RAST:EXT " + frequency.ToString(CultureInfo.InvariantCulture));
        }

        public double GetFrequency()
        {
            return QueryDouble("Frequency", ":FREQ:RAST?");
        }

        /// <summary>
        /// Set the amplitude of the output signal
        /// </summary>
        /// <param name="amplitude">amplitude in Vpk-pk</param> 
        public void SetAmplitude(double amplitude)
        {
            // In force-to-zero mode, amplitude 0 loads a two-sample all-zero waveform instead of
            // relying on the amplitude setting, and any other amplitude restores the remembered
            // function and the waveform the zeros replaced.
            if (m_ForceAmplitudeToZeroMode)
            {
                // Entering: the current waveform reference is saved before SetUserFunctionData
                // overwrites it with zeros, then put back so that leaving can reload it.
                if (amplitude == 0)  // enter 0 amplitude mode
                {
                    float[] data = new float[2];// 2 samples are a minimum
                    float[] userData = m_UserFunctionData;
                    // send array for all "zero" conditions to force the instrument to an DC output
                    SetUserFunctionData(data);
                    m_UserFunctionData = userData;
                    m_ForcedToZero = true;
                    SetUserFunction("VOLATILE");
                    // The internal setter is used so that m_CurrentFunction keeps the function
                    // that was active before zeroing.
                    SetFunctionInternally(SignalFunctionE.User);
                }
                else
                {
                    // Leaving: the remembered function is restored, and the saved waveform is
                    // reloaded only if zeros were actually loaded.
                    SetFunction(m_CurrentFunction);
                    if (m_ForcedToZero && m_UserFunctionData != null)
                        SetUserFunctionData(m_UserFunctionData);
                }
            }

            // Sent in every case, including amplitude 0 after the zero waveform has been loaded.
            SendCommand(":" + m_Route + "" + m_Channel + ":VOLT:AMPL " + amplitude.ToString(CultureInfo.InvariantCulture));
            m_Amplitude = amplitude;
        }

        public double GetAmplitude()
        {
            return QueryDouble("Amplitude", ":" + m_Route + "" + m_Channel + ":VOLT:AMPL?");
        }

        public void SetOffset(double offset)
        {
            SendCommand(":" + m_Route + "" + m_Channel + ":VOLT:OFFS " + offset.ToString(CultureInfo.InvariantCulture));
            m_Offset = offset;
        }

        public double GetOffset()
        {
            return QueryDouble("Offset", ":" + m_Route + "" + m_Channel + ":VOLT:OFFS?");
        }

        public void SetLevels(double amplitude, double offset)
        {
            // Amplitude and offset go in one command line, joined by ";:", and are both cached
            // afterwards.
            SendCommand(":" + m_Route + "" + m_Channel + ":VOLT:AMPL " + amplitude.ToString(CultureInfo.InvariantCulture) + ";:" + m_Route + "" + m_Channel + ":VOLT:OFFS " + offset.ToString(CultureInfo.InvariantCulture));
            m_Amplitude = amplitude;
            m_Offset = offset;
        }

        public void SetSampleMarkerLevels(double amplitude, double offset)
        {
            SendCommand(":MARK" + m_Channel + ":SAMP:VOLT:AMPL " + amplitude.ToString(CultureInfo.InvariantCulture) + ";:MARK" + m_Channel + ":SAMP:VOLT:OFFS " + offset.ToString(CultureInfo.InvariantCulture));
        }

        public void SetSyncMarkerLevels(double amplitude, double offset)
        {
            SendCommand(":MARK" + m_Channel + ":SYNC:VOLT:AMPL " + amplitude.ToString(CultureInfo.InvariantCulture) + ";:MARK" + m_Channel + ":SYNC:VOLT:OFFS " + offset.ToString(CultureInfo.InvariantCulture));
        }

        public void SetLevels(double amplitude, double offset, double termination)
        {
            // The termination is sent, but only amplitude and offset update the local cache.
            SendCommand(":" + m_Route + "" + m_Channel + ":VOLT:AMPL " + amplitude.ToString(CultureInfo.InvariantCulture) + ";:" + m_Route + "" + m_Channel + ":VOLT:OFFS " + offset.ToString(CultureInfo.InvariantCulture) + ";:" + m_Route + "" + m_Channel + ":VOLT:TERM " + termination.ToString(CultureInfo.InvariantCulture));
            m_Amplitude = amplitude;
            m_Offset = offset;
        }

        public void SetHighLevel(double voltage)
        {
            // The low level comes from the cache. Example: amplitude 1 and offset 0 give a low
            // level of -0.5, so SetHighLevel(0.8) sends amplitude 1.3 and offset 0.15.
            double low = m_Offset - m_Amplitude / 2;
            SetLevels(voltage - low, (voltage + low) / 2);
        }

        public double GetHighLevel()
        {
            return QueryDouble("High Level", "VOLT" + m_Channel + ":HIGH?");
        }

        /// <summary>
        /// Returns the current state of the output protection system.
        /// For AGM8190A the Output Protection is reached in ac output route, if the switching frequency is too high
        /// </summary>
        public bool GetOutputProtectionState()
        {
            if (Offline)
                return false;

            // Channel 1 checks bit value 1 of the condition register, and any other channel checks
            // bit value 2.
            int errorFlag = (m_Channel == 1) ? 1 : 2;
            if ((QueryInt("Output Protection Status", ":STAT:QUES:VOLT:COND?") & errorFlag) != 0)
                return true;
            // The register is read a second time after 500 ms, and either read showing the bit
            // returns true.
            System.Threading.Thread.Sleep(500); // there is a delay in the protection value
            if ((QueryInt("Output Protection Status", ":STAT:QUES:VOLT:COND?") & errorFlag) != 0)
                return true;
            return false;
        }

        public void SetLowLevel(double voltage)
        {
            // Example: amplitude 1 and offset 0 give a high level of 0.5, so SetLowLevel(-0.2)
            // sends amplitude 0.7 and offset 0.15.
            double high = m_Offset + m_Amplitude / 2;
            SetLevels(high - voltage, (voltage + high) / 2);
        }

        public void SetOutput(bool enable)
        {
            // The normal and complement outputs are always switched together.
            SetOutputNormal(enable);
            SetOutputComplement(enable);
        }

        /// <summary>
        /// if true forces amplitude to zero
        /// </summary>
        public bool ForceAmplitudeToZeroMode
        {
            get
            {
                return m_ForceAmplitudeToZeroMode;
            }
            set
            {
                m_ForceAmplitudeToZeroMode = value;
            }
        }

        public void SetAmplifierMode(ArbChAmplifierModeE mode)
        {
            //not supported by AWG
        }

        public void SetDelay(double seconds)
        {
            // The delay is split on a 10 ps grid. Example: 25e-12 s gives coarse 20e-12 and fine
            // 5e-12; fine is rounded to 12 decimals to drop floating-point residue.
            double stepSize = 10e-12;
            double fineDelay = Math.Round(seconds % stepSize, 12);
            double coarseDelay = Math.Floor(seconds / stepSize) * stepSize;

            SendCommand(":ARM:CDEL" + m_Channel + " " + coarseDelay.ToString(CultureInfo.InvariantCulture) + ";:ARM:DEL" + m_Channel + " " + fineDelay.ToString(CultureInfo.InvariantCulture));
        }

        public double GetDelay()
        {
            // When not connected it returns 0 without querying; otherwise it returns the sum of
            // fine and coarse delay.
            if (!Connected)
                return 0;
            double fine = QueryDouble("fine delay", ":ARM:DEL" + m_Channel + "?");
            double coarse = QueryDouble("coarse delay", ":ARM:CDEL" + m_Channel + "?");
            return fine + coarse;
        }

        public void SetOutputNormal(bool enable)
        {
            if (enable)
                SendCommand(":OUTP" + m_Channel + " ON");
            else
                SendCommand(":OUTP" + m_Channel + " OFF");
        }

        public void SetOutputComplement(bool enable)
        {
            if (enable)
                SendCommand(":OUTP" + m_Channel + ":COMP ON");
            else
                SendCommand(":OUTP" + m_Channel + ":COMP OFF");
        }

        public bool GetOutput()
        {
            return QueryBool("Output State", ":OUTP" + m_Channel + "?");
        }

        public bool GetComplementOutput()
        {
            return QueryBool("Comp. Output State", ":OUTP" + m_Channel + ":COMP?");
        }

        /// <summary>
        /// The function is recorded after it is applied, for the force-to-zero restore in
        /// SetAmplitude.
        /// </summary>
        public void SetFunction(SignalFunctionE function)
        {
            SetFunctionInternally(function);
            m_CurrentFunction = function;
        }

        private void SetFunctionInternally(SignalFunctionE function)
        {
        }

        public SignalFunctionE GetFunction()
        {
            // The query reply is read but not used for the returned value.
            QueryString("FUNCtion" + m_Channel + "?");
            SignalFunctionE function = SignalFunctionE.Sine;
            return function;
        }

        public void SetUserFunction(string name)
        {
            // no need to select a function for this AWG
        }

        /// <summary>
        /// All sequences are deleted first. The new sequence is defined with one step per block,
        /// and the returned id starts the data string, followed by one group of six values per
        /// step. Example: id 7 and blocks 3 and 5 with counts 1 and 2 give "7, 0, 3, 1, 0, 0, 0,
        /// 4294967295, 5, 2, 0, 0, 0, 4294967295".
        /// </summary>
        public void SetSequenceBasic(DataSequence sequence)
        {
            SendCommand(":SEQ" + m_Channel + ":DEL:ALL");
            int id = QueryInt("Sequence ID", ":SEQ" + m_Channel + ":DEF:NEW? " + sequence.BlockNumber.Length);
            string cmdData = id + ", 0";
            for (int i = 0; i < sequence.BlockNumber.Length; i++)
            {
                // Only counted loops are accepted here, and the exception is raised after the
                // delete and define commands have already been sent.
                if (sequence.Loops[i].Condition != LoopConditionE.Counted)
                    throw new NotImplementedException();

                cmdData += ", " + sequence.BlockNumber[i] + ", " + sequence.Loops[i].Count + ", 0, 0, 0, 4294967295";
            }
            SendCommand(":SEQ" + m_Channel + ":DATA " + cmdData);
            // Selecting the id also switches the function mode to STS.
            SelectSequence(id);
        }

        public void SetSequence(DataSequence sequence)
        {
            // Each table entry is six 32-bit words: flags, the value 1, loop count, segment
            // number, 0, and uint.MaxValue.
            SendCommand(":STAB" + m_Channel + ":RES");
            List<uint> list = new List<uint>();
            int lastSeg = sequence.BlockNumber.Length - 1;
            for (int i = 0; i < sequence.BlockNumber.Length; i++)
            {
                uint flags = 0;
                // Flag bits depend on position: the first entry, the LoopTo entry, the last entry,
                // and the entry just before LoopTo each get their own constants. MarkerOn and
                // UntilEvent add further bits.
                if (i == 0)
                    flags |= 0x11000000u;
                if (sequence.LoopTo == i)
                    flags |= 0x10000000u;
                if (sequence.Loops[i].MarkerOn)
                    flags |= 0x01000000u;
                if (sequence.LoopTo == i)
                    flags |= 0x00100000u;
                if (i == lastSeg || sequence.LoopTo == i + 1)
                    flags |= 0x40000000u;
                if (i == lastSeg)
                    flags |= 0x20000000u;
                if (sequence.Loops[i].Condition != LoopConditionE.Counted)
                    switch (sequence.Loops[i].Condition)
                    {
                        case LoopConditionE.UntilEvent:
                            flags |= 0x00010000u;
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                list.Add(flags);
                list.Add(1);    // next branch mode
                if (sequence.Loops[i].Condition == LoopConditionE.Counted)
                    list.Add((uint)sequence.Loops[i].Count);    // loopCount
                else if (sequence.Loops[i].Condition == LoopConditionE.UntilEvent)
                    list.Add(1);    // loopCount
                else
                    throw new NotImplementedException();
                list.Add((uint)sequence.BlockNumber[i]);    // segment number
                list.Add(0);    // segment offset
                list.Add(uint.MaxValue);    // segment length
            }
            // Each word is written least significant byte first. Example: 0x11000000 becomes bytes
            // 00 00 00 11.
            byte[] bytes = new byte[list.Count * 4];
            for (int i = 0; i < list.Count; i++)
            {
                bytes[i * 4 + 0] = (byte)((list[i] >> 0) & 0xff);
                bytes[i * 4 + 1] = (byte)((list[i] >> 8) & 0xff);
                bytes[i * 4 + 2] = (byte)((list[i] >> 16) & 0xff);
                bytes[i * 4 + 3] = (byte)((list[i] >> 24) & 0xff);
            }
            // The whole table is written from index 0, then the function mode is set to STSC.
            SendBlock(":STAB" + m_Channel + ":DATA 0,", bytes);
            SendCommand(":SOUR:FUNC" + m_Channel + ":MODE STSC");
        }

        public uint[] GetSequence()
        {
            // Requests 60 values from table index 0, which is ten six-word entries. Quotes and
            // spaces are trimmed, and each comma-separated field is parsed, so a non-numeric field
            // throws a FormatException.
            string str = QueryString(":STAB" + m_Channel + ":DATA? 0,60").Trim(new char[] { '\'', ' ', '"', });
            var strArr = str.Split(',');
            var data = new uint[strArr.Length];
            for (int i = 0; i < strArr.Length; i++)
                data[i] = uint.Parse(strArr[i]);
            return data;
        }

        public void SetStartMode(ArmSourceE mode)
        {
            // IMMediate selects SELF, and every other arm source selects ARM.
            if (mode == ArmSourceE.IMMediate)
                SendCommand(":INIT:CONT" + m_Channel + ":ENAB SELF");
            else
                SendCommand(":INIT:CONT" + m_Channel + ":ENAB ARM");
        }

        public void SetTriggerMode(VFAgM8190ATriggerModeE mode)
        {
            // Continous runs freely, Triggered turns off continuous mode and gating, and any other
            // value turns off continuous mode and enables gating.
            switch (mode)
            {
                case VFAgM8190ATriggerModeE.Continous:
                    SendCommand("INIT:CONT" + m_Channel + " 1");
                    break;
                case VFAgM8190ATriggerModeE.Triggered:
                    {
                        SendCommand("INIT:CONT" + m_Channel + " 0");
                        SendCommand(":INIT:GATE" + m_Channel + " 0");
                    }
                    break;
                default:
                    {
                        SendCommand("INIT:CONT" + m_Channel + " 0");
                        SendCommand(":INIT:GATE" + m_Channel + " 1");
                    }
                    break;
            }
        }

        /// <summary>
        /// Forces an immediate trigger event.
        /// </summary>
        public void ForceTrigger()
        {
            SendCommand(":TRIG:BEG" + m_Channel);
        }

        /// <summary>
        /// Forces an immediate event (ARM).
        /// </summary>
        public void ForceEvent()
        {
            SendCommand(":TRIG:ADV" + m_Channel);
        }

        public bool IsFrequencyOk()
        {
            if (Offline) // skip sample rate check if offline
                return true;

            int quesStat = QueryInt("Sequence Status", ":STAT:QUES:FREQ:COND?");
            bool statusBit;
            // Channel 1 reads bit value 1 and other channels read bit value 2; a clear bit means
            // the frequency is reported as fine.
            if (m_Channel == 1)
                statusBit = (quesStat & 1) == 0;
            else
                statusBit = (quesStat & 2) == 0;
            return statusBit;
        }

        public bool IsRunning()
        {
            int status = QueryInt("Sequence State", ":STAB" + m_Channel + ":SEQ:STAT?");
            // Bits 19 and 20 of the status must equal 2. Example: status 0x100000 shifts to 2 and
            // returns true.
            bool statusBit = ((status >> 19) & 0x3) == 2;
            return statusBit;
        }

        public void SelectSequence(int id)
        {
            SendCommand(":SOUR:FUNC" + m_Channel + ":MODE STS");
            SendCommand(":STAB" + m_Channel + ":SEQ:SEL " + id);
        }

        public void SetInterpolation(bool enable)
        {
            //AWG type has no interpolation option
        }

        public void SetTriangleSymmetry(double sym)
        {
            //AWG type has no triangle function
        }

        public void SetNoiseCrestFactor(VFCrestFactorE factor)
        {
            //AWG type has no noise function yet
        }

        // Sends user defined memory arb data to the instrument.
        public void SetUserFunctionData(float[] data)
        {
            // Each sample is scaled by the DAC maximum and clamped to [min, max]. The two bytes
            // are then swapped, and the low two bits of the original low byte are cleared.
            // Example: 0x1234 becomes 0x3412.
            short max = (short)Parent.m_Awg.MaxDacValue;
            short min = (short)Parent.m_Awg.MinDacValue;
            short[] arbData = new short[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                short sVal = (short)(data[i] * max);
                if (sVal < min)
                    sVal = min;
                else if (sVal > max)
                    sVal = max;
                arbData[i] = (short)(((sVal >> 8) & 0xff) | ((sVal & 0xFC) << 8));
            }
            // Bits 8 and 9 of the packed word are the two bits cleared during packing, so the
            // marker does not alter the sample value.
            int markerBit = 3 << 8;
            // The start is normalized into [0, length). Example: length 1000 and delay 10 give a
            // start at 990, and the block then covers 990–999 and 0–117. A delay of -5 gives 1005,
            // which wraps to 5.
            int marker = arbData.Length - m_MarkerDelay;
            // The marker block is 128 samples long and wraps past the end to the start; data with
            // 128 samples or fewer gets no marker.
            while (marker >= arbData.Length) //wrap + DDC overhang
                marker -= arbData.Length;
            while (marker < 0)
                marker += arbData.Length;
            if (128 < arbData.Length)
            {
                for (int i = marker; i < marker + 128; i++)
                    arbData[i % arbData.Length] |= (short)markerBit;
            }
            // Output is aborted, all segments on this channel are deleted, segment 1 is defined at
            // the data length and written from offset 0, and output is then restarted.
            SendCommand(":ABOR");
            SendCommand(":TRAC" + m_Channel + ":DEL:ALL");
            SendCommand(":TRAC" + m_Channel + ":DEF 1," + arbData.Length);
            SendBlock(":TRAC" + m_Channel + ":DATA 1,0,", arbData);
            SendCommand(":INIT:IMM");
            // The unscaled input is kept so that a forced zero amplitude can later reload it.
            m_UserFunctionData = data;
            m_ForcedToZero = false;
        }

        public void SetSegment(int id, int length, int markerPos, int markerLength, float[] data)
        {
            SetSegment(id, length, true, true, markerPos, markerLength, data);
        }

        public void SetSegment(int id, int length, bool sampleMarkerEnable, bool syncMarkerEnable,
                                int markerPos, int markerLength, float[] data)
        {
            // The segment is defined at full length and the data is written at offset 0, so data
            // shorter than length leaves the rest unwritten by this call.
            DefineSegment(id, length);
            SetSubSegment(id, 0, sampleMarkerEnable, syncMarkerEnable, markerPos, markerLength, data);
        }

        public void DefineSegment(int id, int length)
        {
            SendCommand(":TRAC" + m_Channel + ":DEF " + id + "," + length);
        }

        public void SetSubSegment(int id, int offset, int markerPos, int markerLength, float[] data)
        {
            SetSubSegment(id, offset, true, true, markerPos, markerLength, data);
        }
        public void SetSubSegment(int id, int offset, bool sampleMarkerEnable, bool syncMarkerEnable,
                                int markerPos, int markerLength, float[] data)
        {
            // Samples are clamped symmetrically to ±max, unlike SetUserFunctionData, and are
            // packed the same way.
            ushort max = (ushort)Parent.m_Awg.MaxDacValue;
            short[] arbData = new short[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                int val = (int)(data[i] * max);
                if (val < -max)
                    val = -max;
                else if (val > max)
                    val = max;
                arbData[i] = (short)(((val >> 8) & 0xff) | ((val & 0xfc) << 8));
            }
            // The marker is applied only if it ends after this chunk's offset. startPos is
            // relative to the chunk, and writing stops at the chunk end; indices not above 0 are
            // skipped by the i > 0 test. Example: markerPos 100, length 50, offset 64 and a
            // 64-sample chunk mark indices 36–63.
            if (markerPos + markerLength > offset)
            {
                short markerBits = 0;
                // Bit 9 marks the sample marker and bit 8 the sync marker.
                if (sampleMarkerEnable) markerBits |= 1 << 9;
                if (syncMarkerEnable) markerBits |= 1 << 8;
                int startPos = markerPos - offset;
                for (int i = startPos; i < startPos + markerLength && i < arbData.Length; i++)
                {
                    if (i > 0)
                        arbData[i] |= markerBits;
                }
            }
            SendBlock(":TRAC" + m_Channel + ":DATA " + id + ", " + offset + ", ", arbData);
        }

        public void SetSegmentRepeated(int id, int markerPos, int markerLength, float[] data, int repetitions)
        {
            int dataLength = data.Length;
            // With no repetition count given, it is derived from VFMath.kgV of the data length and
            // the granularity, divided by the data length.
            if (repetitions < 1) // use the best repetitions value
            {
                repetitions = VFMath.kgV(dataLength, Parent.m_Awg.MinGranularity) / dataLength;
            }

            // The segment is defined once at its total length, and the chunks and the tail are
            // then written into it at increasing offsets.
            SendCommand(":TRAC" + m_Channel + ":DEF " + id + "," + (dataLength * repetitions));
            // build long sample array with a granularity
            int samples = dataLength - dataLength % Parent.m_Awg.MinGranularity;
            if (samples <= 0)
                samples = Parent.m_Awg.MinGranularity;

            // Chunks keep cycling through the data through dataIndex. Example: length 100,
            // granularity 48 and 3 repetitions give a total of 300, chunks of 96 and 3 packs
            // covering 288 samples.
            int packs = dataLength * repetitions / samples;
            int dataIndex = 0;
            int offset = 0;
            float[] longData = new float[samples];
            for (int i = 0; i < packs; i++)
            {
                // fill
                for (int j = 0; j < samples; j++)
                {
                    if (dataIndex >= dataLength)
                        dataIndex = 0;
                    longData[j] = data[dataIndex++];
                }

                // write
                SetSubSegment(id, offset, markerPos, markerLength, longData);
                offset += samples;
            }
            // fill tail
            longData = new float[dataLength * repetitions - samples * packs];
            if (longData.Length > 0)
            {
                dataIndex = dataLength - longData.Length;
                for (int i = 0; i < longData.Length; i++)
                    longData[i] = data[dataIndex + i];

                SetSubSegment(id, offset, markerPos, markerLength, longData);
            }

            if (offset + longData.Length != dataLength * repetitions)
                throw new Exception("Pattern does not have the right granularity.");
        }

        public void DeleteSegment(int id)
        {
            // Any failure to delete, such as for an unknown id, is caught and ignored.
            try
            {
                SendCommand(":TRAC" + m_Channel + ":DEL " + id);
            }
            catch (System.Exception)
            {
            }
        }

        public void DeleteAllSegments()
        {
            SendCommand(":TRAC" + m_Channel + ":DEL:ALL");
        }

        public void SetSJitterByWaveform(double amplitude1, double frequency1, double amplitude2, int freqMultiplier)
        {
            // Period of the first tone in samples at 4 GS/s; for example, 1 MHz gives 4000
            // samples.
            int patternLength = (int)(4.0e9 / frequency1);

            // Jitter source 2 (product of these two values should be less than half the sampling rate)
            int freq2 = 1000;

            // Multiply arb length so that arb frequency match given values
            int arbLength = VFMath.kgV(patternLength, freq2);
            float[] data = new float[arbLength];

            // The two tones are normalized by the total amplitude so their sum stays within ±1;
            // without any amplitude both levels are 0 and the waveform is flat.
            double jitterLevel1 = (amplitude1 + amplitude2) == 0 ? 0 : amplitude1 / (amplitude1 + amplitude2);
            // Example: amplitudes 0.3 and 0.1 give levels 0.75 and 0.25, and the output amplitude
            // is then set to 0.4.
            double jitterLevel2 = (amplitude1 + amplitude2) == 0 ? 0 : amplitude2 / (amplitude1 + amplitude2);

            double step1 = 2 * Math.PI / patternLength;
            double step2 = 2 * Math.PI / freq2;

            for (int i = 0; i < arbLength; i++)
                data[i] = (float)(jitterLevel1 * Math.Cos(step1 * i) + jitterLevel2 * Math.Cos(step2 * i));

            SetUserFunctionData(data);
            SetUserFunction("VOLATILE");
            SetFunction(SignalFunctionE.User);
            // The sample rate is the assumed 4 GS/s that patternLength was computed for.
            SetFrequency(4.0E9);
            SetAmplitude(amplitude1 + amplitude2);
        }

        public void SetSJitterByWaveform(double amplitude1, double frequency1, double amplitude2, double frequency2)
        // first drives phase jitter and second drives pulse width modulation
        {
            // prevent div 0
            if (frequency1 <= 0 && frequency2 <= 0)
            {
                frequency1 = frequency2 = 120e6;
                amplitude1 = 0;
                amplitude2 = 0;
            }
            if (frequency1 <= 0)
            {
                frequency1 = frequency2;
                amplitude1 = 0;
            }
            if (frequency2 <= 0)
            {
                frequency2 = frequency1;
                amplitude2 = 0;
            }

            double rate, f1, f2;
            int len;
            // Limits are a 12 GS/s rate and 64000 samples; f1 and f2 come back as periods in
            // samples, which is why 2π is divided by them, and len samples span rate seconds.
            VFMath.CalculateTwoToneSinusParameters(frequency1, frequency2, 12.0e9, 64000,
                                                out len, out rate, out f1, out f2);
            float[] data = new float[len];
            double jitterLevel1 = (amplitude1 + amplitude2) == 0 ? 0 : amplitude1 / (amplitude1 + amplitude2);
            double jitterLevel2 = (amplitude1 + amplitude2) == 0 ? 0 : amplitude2 / (amplitude1 + amplitude2);
            double step1 = 2 * Math.PI / f1;
            double step2 = 2 * Math.PI / f2;
            for (int i = 0; i < len; i++)
                data[i] = (float)(jitterLevel1 * Math.Sin(step1 * i) + jitterLevel2 * Math.Cos(step2 * i));

            SetUserFunctionData(data);
            SetUserFunction("VOLATILE");
            SetFunction(SignalFunctionE.User);
            SetFrequency(len / rate);
            SetAmplitude(amplitude1 + amplitude2);
        }

        public void SetupFrequencySweep(double startFrequ, double stopFrequ, double sweeptime, bool logarithmic)
        {
        }

        public void EnableFrequencySweep(bool enable)
        {
        }

        /// <summary>
        /// Uses the Noise function at amplitude 0 and enables both outputs; in force-to-zero mode
        /// the amplitude 0 also loads the zero waveform.
        /// </summary>
        public void InitNoise()
        {
            SetFunction(SignalFunctionE.Noise);
            SetAmplitude(0.0);      // noise offset is already on
            SetOutput(true);
        }

        public double SetNoiseAmplitude(double amplitude)
        {
            // Returns the requested amplitude as given, without reading it back.
            SetAmplitude(amplitude);    // noise offset is already on
            return amplitude;
        }
    }
}
