/*
 * Controls one output channel of an arbitrary waveform generator by building command strings and
 * passing them to the inherited SendCommand, SendBlock and Query helpers. The parent instrument
 * supplies the sample-rate divider, DAC range, segment bookkeeping and channel mode. Amplitude,
 * offset, marker delay and the current function are cached in fields, so the high/low level
 * setters and the forced-zero amplitude mode work from the last values set here rather than from
 * queries. A requested delay is split into whole samples for the barrel shifter and a fractional
 * remainder for the FIR filter; with the USER filter type that remainder is sent as computed
 * filter coefficients. Waveforms are scaled from floats to DAC codes and written whole, as
 * segments, or in granularity-sized sub-segments, and sequences are packed into little-endian
 * 32-bit words for the sequence table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// One channel object per output; channel-specific commands append m_Channel to the command
    /// keyword, while sample rate and sequence-table commands act on the whole instrument.
    /// </summary>
    public class VFAgM8195AChannel : VFVisaInstrumentChannel, IVFArbChannel, IVFNoise, IVFFunctionGenerator, IVFStimulus, IVFInstrument, IVFSequencing
    {
        private const int MinBarrelSample = 0;
        /// <summary>
        /// Function last passed to SetFunction; SetAmplitude re-applies it when a forced zero
        /// amplitude ends.
        /// </summary>
        private SignalFunctionE m_CurrentFunction;
        /// <summary>
        /// When set, SetAmplitude(0) replaces the waveform with zeros instead of relying on a zero
        /// level.
        /// </summary>
        private bool m_ForceAmplitudeToZeroMode;
        /// <summary>
        /// Waveform last loaded by SetUserFunctionData; loaded again when a forced zero amplitude ends.
        /// </summary>
        private float[] m_UserFunctionData;
        /// <summary>
        /// True only between SetAmplitude(0) in forced-zero mode and the next SetUserFunctionData,
        /// which clears it.
        /// </summary>
        private bool m_ForcedToZero;
        /// <summary>
        /// Decides whether fractional delays go out as coefficients or as a delay value, and which
        /// limit GetFirFilterLimit returns; this cached value is sent to the instrument only by
        /// SetFirFilterType.
        /// </summary>
        private VFAgM8195AFirFilterTypeE m_CurrentFirFilterType = VFAgM8195AFirFilterTypeE.USER;
        /// <summary>
        /// Amplitude and offset are updated only by the setters, never by queries, so SetHighLevel
        /// and SetLowLevel start from 0 until a setter has run.
        /// </summary>
        private double m_Amplitude = 0;
        private double m_DCTermAmplitude = 0;
        private double m_Offset = 0;
        /// <summary>
        /// Samples by which the marker block in SetUserFunctionData is moved back from the end of
        /// the waveform; it takes effect only on the next waveform load.
        /// </summary>
        private int m_MarkerDelay = 0;

        /// <summary>
        /// Taps per unit of sample-rate divider; GetUserDefinedFirFilterCoefficientsFirTapCount
        /// multiplies it by the divider.
        /// </summary>
        private const int FirTabs = 16;
        /// <summary>
        /// Result of the last successful ReadChannelsParameters; stays null until that method is
        /// first called.
        /// </summary>
        System.Collections.Generic.List<VFsParameter> m_ChannelsParameters;
        private string m_Description;
        private const int m_MaximumBarrelShifterSampleDelay = 95;

        /// <summary>
        /// The description defaults to "Channel " plus the channel number, e.g. "Channel 2", and
        /// can be replaced through Description.
        /// </summary>
        public VFAgM8195AChannel(VFAgM8195A parent, int channel) : base(parent, channel)
        {
            m_Description = "Channel " + channel;
        }
        public VFAgM8195A Parent
        {
            get
            {
                // The cast throws InvalidCastException if the base class holds a parent of another
                // type.
                return (VFAgM8195A)m_Parent;
            }
        }
        public void SetDacResolution(DacResolutionE resolution)
        {
            throw new Exception("Not Supported.");
        }

        /// <summary>
        /// While connected, saves the current amplitude, offset and termination, switches to 0.5, 0
        /// and 0, reads the channel characterization and restores the saved values. While
        /// disconnected it returns the cached list, which is empty on the first call. If the query
        /// or the parsing throws, the saved levels are not restored.
        /// </summary>
        public VFsParameter[] ReadChannelsParameters()
        {
            if (m_ChannelsParameters == null)
            {
                m_ChannelsParameters = new List<VFsParameter>();
            }

            if (Connected)
            {
                double dAmplitude = GetAmplitude();
                double dOffset = GetOffset();
                double dDCTermAmplitude = GetTermination();

                // This overload also overwrites m_Amplitude and m_Offset; the restore at the end
                // puts the queried values back into those fields.
                SetLevels(0.5, 0, 0.0);

                string sParams = QueryString(":CHAR" + m_Channel + "?");

                m_ChannelsParameters = ConvertChannelParameterString(sParams);

                SetLevels(dAmplitude, dOffset, dDCTermAmplitude);
            }
            return m_ChannelsParameters.ToArray();

        }
        /// <summary>
        /// Static, so a saved response string can be parsed without an instrument. Each triple
        /// becomes a symmetric 2x2 matrix whose diagonal (reflection) entries are 0 and whose
        /// off-diagonal entries hold magnitude times e^(-j*phase), with the real part in sr and the
        /// imaginary part in si.
        /// </summary>
        public static List<VFsParameter> ConvertChannelParameterString( string sparams)
        {
            List<VFsParameter> lParams = new List<VFsParameter>();
            sparams = sparams.Trim('\"');
            string[] lsParams = sparams.Split(',');
               // The response is a flat list of frequency, magnitude and phase triples. Any count
               // that is not a multiple of 3 throws IndexOutOfRange. Parsing uses the invariant
               // culture.
               for (int nRow = 0; nRow < lsParams.Length; nRow += 3)
            {
                VFsParameter freqPoint = new VFsParameter();

                freqPoint.frequency = double.Parse(lsParams[nRow], CultureInfo.InvariantCulture);
                double dMag =  double.Parse(lsParams[nRow + 1], CultureInfo.InvariantCulture);
                // The last value of a triple may carry the response's line ending or closing
                // quote, so those characters are trimmed before parsing.
                double dPhase =  double.Parse(lsParams[nRow + 2].Trim(new char[] {'\n', '\r', '"'}), CultureInfo.InvariantCulture);

                freqPoint.si = new double[2, 2];
                freqPoint.sr = new double[2, 2];

                freqPoint.si[0, 0] = 0;
                // The phase goes to Math.Sin and Math.Cos, so it is taken in radians and negated:
                // magnitude 2 with phase π/2 gives sr[1,0] ≈ 0 and si[1,0] = -2.
                freqPoint.si[1, 0] = dMag  * Math.Sin(-dPhase);
                freqPoint.si[0, 1] = freqPoint.si[1, 0];
                freqPoint.si[1, 1] = 0.0;
                freqPoint.sr[0, 0] = 0.0;
                freqPoint.sr[1, 0] = dMag * Math.Cos(-dPhase);
                freqPoint.sr[0, 1] = freqPoint.sr[1, 0];
                freqPoint.sr[1, 1] = 0.0;


                lParams.Add(freqPoint);

            }

            return lParams;

        }

        /// <summary>
        /// Returns a copy of the cached list without contacting the instrument, and null if
        /// ReadChannelsParameters has never run.
        /// </summary>
        public VFsParameter[] ChannelsParameters
        {
            get
            {
                if (m_ChannelsParameters != null)
                {
                    return m_ChannelsParameters.ToArray();
                }
                return null;
            }
        }

       /// <summary>
       /// Only stores the value; SetUserFunctionData applies it when it places the marker block.
       /// </summary>
       public void SetMarkerDelay(int delayInSamples)
        {
            m_MarkerDelay = delayInSamples;
        }

        /// <summary>
        /// Offset, amplitude and termination limits are read per channel with a MAX or MIN suffix
        /// on the query.
        /// </summary>
        public double GetMaxOffset()
        {
            return QueryDouble("Max Offset", ":VOLT" + m_Channel + ":OFFS? MAX");
        }

        public double GetMinOffset()
        {
            return QueryDouble("Min Offset", ":VOLT" + m_Channel + ":OFFS? MIN");
        }

        public double GetMaxAmplitude()
        {
            return QueryDouble("Max Amplitude", ":VOLT" + m_Channel + ":AMPL? MAX");
        }

        public double GetMinAmplitude()
        {
            return QueryDouble("Min Amplitude", ":VOLT" + m_Channel + ":AMPL? MIN");
        }

        public double GetTermination()
        {
            return QueryDouble("DC Termination Amplitude", ":VOLT" + m_Channel + ":TERM?");
        }
        public double GetMaxTermination()
        {
            return QueryDouble("Maximal DC Termination Amplitude", ":VOLT" + m_Channel + ":TERM? MAX");
        }
        public double GetMinTermination()
        {
            return QueryDouble("Minimum DC Termination Amplitude", ":VOLT" + m_Channel + ":TERM? MIN");
        }

        /// <summary>
        /// The value is sent with invariant culture so the decimal separator is always a point,
        /// whatever the thread culture.
        /// </summary>
        public void SetTermination(double dcTermAmplitude)
        {
            SendCommand(":VOLT" + m_Channel + ":TERM " + dcTermAmplitude.ToString(CultureInfo.InvariantCulture));
            m_DCTermAmplitude = dcTermAmplitude;
        }

        /// <summary>
        /// The raster frequency commands carry no channel number, so setting the sample rate from
        /// one channel affects every channel.
        /// </summary>
        public double GetMaxFrequency()
        {
            return QueryDouble("Max Frequency", ":FREQ:RAST? MAX");
        }

        public double GetMinFrequency()
        {
            return QueryDouble("Min Frequency", ":FREQ:RAST? MIN");
        }

        public void SetFrequency(double frequency)
        {
            SendCommand(":FREQ:RAST " + frequency.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns a fixed 1.6e10 while disconnected, so the delay calculations that divide by this
        /// value still get a positive rate.
        /// </summary>
        public double GetFrequency()
        {
            if (!Connected)
            {
                return 1.6e10;
            }
            return QueryDouble("Frequency", ":FREQ:RAST?");
        }

        public void SetAmplitude(double amplitude)
        {
            // In this mode, an amplitude of 0 is produced with a two-sample all-zero waveform
            // rather than a zero level. Any nonzero value restores the remembered function and the
            // waveform the zeros replaced first.
            if (m_ForceAmplitudeToZeroMode)
            {
                if (amplitude==0)
                {
                    var data = new float[2];
                    // SetUserFunctionData overwrites m_UserFunctionData with the zeros and clears
                    // m_ForcedToZero, so the previous waveform is saved around the call and the
                    // flag is set only afterwards.
                    var userData = m_UserFunctionData;
                    SetUserFunctionData(data);
                    m_UserFunctionData = userData;
                    m_ForcedToZero = true;
                    SetUserFunction("VOLATILE");
                    SetFunctionInternally(SignalFunctionE.User);
                }
                else
                {
                    // Leaving the forced zero first re-applies the remembered function and then
                    // reloads the saved waveform, but only if zeros were actually loaded and a
                    // waveform had been stored.
                    SetFunction(m_CurrentFunction);
                    if (m_ForcedToZero && m_UserFunctionData != null)
                        SetUserFunctionData(m_UserFunctionData);
                }
            }
            // The amplitude command is sent in every case, including 0 in forced-zero mode after
            // the zero waveform has been loaded.
            SendCommand(":VOLT" + m_Channel + ":AMPL " + amplitude.ToString(CultureInfo.InvariantCulture));
            m_Amplitude = amplitude;
        }

        public double GetAmplitude()
        {
            return QueryDouble("Amplitude", ":VOLT" + m_Channel + ":AMPL?");
        }

        public void SetOffset(double offset)
        {
            SendCommand(":VOLT" + m_Channel + ":OFFS " + offset.ToString(CultureInfo.InvariantCulture));
            m_Offset = offset;
        }

        public double GetOffset()
        {
            return QueryDouble("Offset", ":VOLT" + m_Channel + ":OFFS?");
        }

        public void SetLevels(double amplitude, double offset)
        {
            // Amplitude and offset go out as one command line joined by ';', so both are set in a
            // single write.
            SendCommand(":VOLT" + m_Channel + " " + amplitude.ToString(CultureInfo.InvariantCulture) + ";:VOLT" + m_Channel + ":OFFS " + offset.ToString(CultureInfo.InvariantCulture));
            m_Amplitude = amplitude;
            m_Offset = offset;
        }

        public void SetLevels(double amplitude, double offset, double termination)
        {
            // Same single-write form with termination appended; only amplitude and offset are
            // cached here.
            SendCommand(":VOLT" + m_Channel + " " + amplitude.ToString(CultureInfo.InvariantCulture) + ";:VOLT" + m_Channel + ":OFFS " + offset.ToString(CultureInfo.InvariantCulture) + ";:VOLT" + m_Channel + ":TERM " + termination.ToString(CultureInfo.InvariantCulture));
            m_Amplitude = amplitude;
            m_Offset = offset;
        }

        /// <summary>
        /// Keeps the low level from the cached values and moves the high level. Example: offset 0
        /// and amplitude 1 give low -0.5; SetHighLevel(0.8) then sets amplitude 1.3 and offset
        /// 0.15.
        /// </summary>
        public void SetHighLevel(double voltage)
        {
            double lowLevel = m_Offset - m_Amplitude / 2;

            SetLevels(voltage - lowLevel, (voltage + lowLevel) / 2);
        }

        public double GetHighLevel()
        {
            return QueryDouble("High Level", "VOLT" + m_Channel + ":HIGH?");
        }

        public double GetLowLevel()
        {
            return QueryDouble("High Level", "VOLT" + m_Channel + ":LOW?");
        }

        public bool GetOutputProtectionState()
        {
            if (!Connected)
            {
                return false;
            }
            // Channel 1 tests bit value 1; every other channel number tests bit value 2.
            int nBit = m_Channel == 1 ? 1 : 2;

            // Returns true as soon as either read shows the bit set; a clear result costs two
            // queries and a 500 ms wait.
            int nState =  QueryInt("Output Protection Status", ":STAT:QUES:VOLT:COND?");
            if ((nState & nBit) != 0)
            {
                return true;
            }
            // Read twice due to concern of wether read is with or without averaging.
            Thread.Sleep(500);
            nState =  QueryInt("Output Protection Status", ":STAT:QUES:VOLT:COND?");
            if ((nState & nBit) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the cached high level and moves the low level. Example: offset 0 and amplitude 1
        /// give high 0.5; SetLowLevel(-0.2) sets amplitude 0.7 and offset 0.15.
        /// </summary>
        public void SetLowLevel(double voltage)
        {
            double highLevel = m_Offset + m_Amplitude / 2;

            SetLevels(highLevel - voltage, (voltage + highLevel) / 2);
        }

        public void SetOutput(bool enable)
        {
            if (enable)
            {
                SendCommand(":OUTP" + m_Channel + " ON");
            }
            else
            {
                SendCommand(":OUTP" + m_Channel + " OFF");
            }
        }

        /// <summary>
        /// Read only by SetAmplitude; switching it on or off does not change the output by itself.
        /// </summary>
        public bool ForceAmplitudeToZeroMode
        {
            get { return m_ForceAmplitudeToZeroMode; }
            set { m_ForceAmplitudeToZeroMode = value; }
        }



        public void SetAmplifierMode(ArbChAmplifierModeE mode)
        {
            // do nothing
        }
        
        /// <summary>
        /// The field is updated before the command is sent, and the enum member's name is written
        /// into the command text. The filter subsystem name comes from the parent and depends on
        /// the sample-rate divider.
        /// </summary>
        public void SetFirFilterType(VFAgM8195AFirFilterTypeE filterType)
        {
            m_CurrentFirFilterType = filterType;

            var sSetFilterTypeCommand = ":OUTP" + m_Channel + ":FILT:" + Parent.GetSampleRateDividerSubSystemName() + ":TYPe";
            SendCommand(sSetFilterTypeCommand + " "+ m_CurrentFirFilterType);
        }

        public void SetFirFilterScale(double scale)
        {
            // Accepts the half-open range (0, 1]: 0 is rejected, 1.0 is accepted.
            if (scale <= 0 || scale > 1.0)
            {
                throw new Exception("FIR filter scale is not valid. Scale range is between 0 and 1");
            }

            var sSetScaleCommand = ":OUTP" + m_Channel + ":FILT:" + Parent.GetSampleRateDividerSubSystemName() + ":SCALe";
            SendCommand(sSetScaleCommand +" "+scale.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Converts seconds into samples at the current sample rate, checks the total range, then
        /// sends the whole-sample part to the barrel shifter and the remainder to the FIR filter.
        /// Example: at 1.6e10 Sa/s, 100 ps is 1.6 samples, giving a barrel delay of 1 and a FIR
        /// share of the fractional part.
        /// </summary>
        public void SetDelay(double seconds)
        {
            double dFreq = GetFrequency();
            if (dFreq <= 0.0)
            {
                throw new Exception("Frequency query returned invalid value");
            }

            double dDelayInSamples = dFreq * seconds;

            double totalMinDelay;
            double totalMaxDelay;
            GetDelayLimits(out totalMinDelay, out totalMaxDelay);

            if (seconds < totalMinDelay || seconds > totalMaxDelay)
            {
                var dRequiredDelayInPs = Math.Floor(seconds * Math.Pow(10, 12));
                var dMaximumPsDelayAvailable = Math.Floor(totalMaxDelay * Math.Pow(10, 12));
                var dMinimumPsDelayAvailable = Math.Floor(totalMinDelay * Math.Pow(10, 12));

                throw new Exception("Required delay amount (" + dRequiredDelayInPs + " ps) cannot be set using hardware delaying functionality! Current settings allow" +
                    " a maximum of " + dMaximumPsDelayAvailable + " ps and a minimum of " + dMinimumPsDelayAvailable + " ps.");
            }

            double dFirDelay = VFMath.Frac(dDelayInSamples);
            int nBarrelSamples = Convert.ToInt32(Math.Floor(dDelayInSamples));

            // A negative whole-sample count is folded into the FIR share and the barrel shifter is
            // set to 0, so the FIR filter carries the negative delay.
            if (nBarrelSamples < 0)
            {
                dFirDelay -= -nBarrelSamples;
                nBarrelSamples = 0;
            }
            else if (nBarrelSamples > Parent.MaxBarrelSample)
            {
                // Whole samples beyond the barrel shifter maximum are added to the FIR share, and
                // the barrel shifter is set to its maximum.
                dFirDelay +=  nBarrelSamples - Parent.MaxBarrelSample;
                nBarrelSamples = Parent.MaxBarrelSample;
            }

            SetBarrelShifterDelay(nBarrelSamples);
            // Called after the barrel shifter; it receives samples and converts them back to
            // seconds with a fresh frequency query.
            SetFirFilterDelay(dFirDelay);
        }

        /// <summary>
        /// The barrel shifter covers 0 to MaxBarrelSample samples, and the FIR filter extends both
        /// ends by its limit. Example: USER filter, divider 1, 1.6e10 Sa/s gives a limit of 437.5
        /// ps, so the minimum is -437.5 ps.
        /// </summary>
        public void GetDelayLimits(out double totalMinDelay, out double totalMaxDelay)
        {
            double dFreq = GetFrequency();
            double dFilterLimit= GetFirFilterLimit(dFreq);
            totalMinDelay = (0 / dFreq) - dFilterLimit;
            totalMaxDelay = (Parent.MaxBarrelSample / dFreq) + dFilterLimit;
        }

        private double GetFirFilterLimit(double freq)
        {
            if (freq <= 0.0)
            {
                throw new Exception("Frequency query returned invalid value");
            }
            double dFirLimit = 0;
            if (m_CurrentFirFilterType == VFAgM8195AFirFilterTypeE.USER)
            {
                // USER limit is 7 * divider samples converted to seconds: 14 * 1 / 1.6e10 = 875
                // ps, halved to 437.5 ps.
                dFirLimit = 14 * Parent.m_Awg.SampleRateDivider / freq;
                dFirLimit = dFirLimit / 2; // Delay filter now symmetrical
            }
            else
            {
                // Other filter types allow 50 ps per divider step, e.g. 100 ps with a divider of
                // 2, independent of the sample rate.
                dFirLimit = Parent.m_Awg.SampleRateDivider * 5e-11;
            }
            return dFirLimit;
        }

        private void SetFirFilterDelay(double delayInSamples)
        {
            double dFreq = GetFrequency();
            double dDelayInSeconds = delayInSamples / dFreq;
            
            var commandString = ":OUTP" + m_Channel + ":FILT:" + Parent.GetSampleRateDividerSubSystemName();
            // The USER type appends the coefficient list directly to the filter path; other types
            // use the :DEL subcommand with the delay in seconds and an "s" suffix.
            if (m_CurrentFirFilterType ==VFAgM8195AFirFilterTypeE.USER)
            {
                var coefficientsString = GetUserDefinedFirFilterCoefficients(dDelayInSeconds);
                commandString = commandString + " " + coefficientsString;
            }
            else
            {
                commandString = commandString + ":DEL " + dDelayInSeconds.ToString(CultureInfo.InvariantCulture) + "s";
            }
            
            SendCommand(commandString);
        }
        
        private void SetBarrelShifterDelay(int delayInSamples)
        {
            // Accepts 0 to MaxBarrelSample inclusive; SetDelay clamps before calling, so this
            // throw is reached only by out-of-range direct input.
            if (delayInSamples > Parent.MaxBarrelSample || delayInSamples < 0)
            {
                double dFreq = GetFrequency();
                var dMaximumPsDelayAvailable = Math.Floor(Parent.MaxBarrelSample / dFreq  * Math.Pow(10, 12));
                var dRequiredDelayInPs = Math.Floor(delayInSamples / dFreq * Math.Pow(10, 12));

                throw new Exception("Required delay amount (" + dRequiredDelayInPs + " ps) cannot be set using the barrel shifter functionality! Current settings allow" +
                    " a maximum of ±" + dMaximumPsDelayAvailable + " ps and a minimum of 0 ps.");
            }

            SendCommand(":ARM:SDEL" + m_Channel + " " + delayInSamples.ToString(CultureInfo.InvariantCulture));
        }

        private string GetUserDefinedFirFilterCoefficients(double seconds)
        {
            double dFreq = GetFrequency();
            // The sign is flipped here, so a positive delay becomes a negative skew in samples
            // before the limit check.
            double dSamples = (-dFreq) * seconds;
            int numOfTabs = GetUserDefinedFirFilterCoefficientsFirTapCount();
            int nMidTab = numOfTabs / 2;
            // check filter limits
            if (nMidTab + dSamples > numOfTabs || nMidTab + dSamples < 0)
            {
                var dMaximumPsDelayAvailable = Math.Floor(GetFirFilterLimit(dFreq) * Math.Pow(10, 12));
                var dRequiredDelayInPs = Math.Floor(seconds * Math.Pow(10, 12));

                throw new Exception("Required delay amount (" + dRequiredDelayInPs + " ps) cannot be set using the FIR filter functionality! Current settings allow" +
                    " a maximum of ±" + dMaximumPsDelayAvailable + " ps.");
            }

            // The skew filter is configured with sigma 1, a time interval of half the tap count,
            // the skew in samples and the divider for normalization; its points are joined with
            // commas in invariant culture.
            SkewFilter skewFilter = new SkewFilter();
            skewFilter.SetParameter("Sigma", 1);
            skewFilter.SetParameter("Time Interval", (double)(numOfTabs / 2));
            skewFilter.SetParameter("Skew", dSamples); // in samples!
            skewFilter.SetParameter("Normalize", Parent.m_Awg.SampleRateDivider);
            var coefficientsString = skewFilter.FilterPoints[0].ToString(CultureInfo.InvariantCulture);
            for (int i = 1; i < skewFilter.FilterPoints.Length; ++i)
            {
                coefficientsString = coefficientsString + "," + skewFilter.FilterPoints[i].ToString(CultureInfo.InvariantCulture);
            }

            return coefficientsString;
        }

        private int GetUserDefinedFirFilterCoefficientsFirTapCount()
        {
            // Example: a divider of 4 gives 16 * 4 = 64 taps.
            int numOfTabs = FirTabs * Parent.m_Awg.SampleRateDivider;
            return numOfTabs;
        }

        /// <summary>
        /// Returns 0 while disconnected and throws for the USER filter type, because coefficients
        /// cannot be read back as a delay. Otherwise it adds the instrument's FIR delay in seconds
        /// to the barrel samples divided by the rate; 3 samples at 1.6e10 Sa/s add 187.5 ps.
        /// </summary>
        public double GetDelay()
        {
            if (!Connected)
            {
                return 0.0;
            }

            if (m_CurrentFirFilterType == VFAgM8195AFirFilterTypeE.USER)
            {
                throw new NotImplementedException("Returning current delay amount while using user-defined Fir filter is currently not supported");
            }
            
            double dFreq = GetFrequency();
            var dFirDelayInsaSeconds = QueryDouble("FIR delay", ":OUTP" + m_Channel + ":FILT:" + Parent.GetSampleRateDividerSubSystemName() + ":DEL?");
            var dBarrelDelayInsaSeconds = QueryDouble("Barrel shifter delay", ":ARM:SDEL" + m_Channel + "?");
            var dBarrelDelayInSaSeconds = dBarrelDelayInsaSeconds / dFreq;
            
            return dFirDelayInsaSeconds + dBarrelDelayInSaSeconds;
        }

        public void SetOutputNormal(bool enable)
        {
            throw new Exception("Not supported. Outputs can be enabled/disabled only differentially");
        }

        public void SetOutputComplement(bool enable)
        {
            throw new Exception("Not supported. Outputs can be enabled/disabled only differentially");
        }

        public bool GetOutput()
        {
            return QueryBool("Output State", ":OUTP" + m_Channel + "?");
        }

        public bool GetComplementOutput()
        {
            // Queries the same output state as GetOutput, since the outputs can only be switched
            // as a pair, as SetOutputNormal reports.
            return QueryBool("Comp. Output State", ":OUTP" + m_Channel + "?");
        }

        /// <summary>
        /// The device-side call runs first and the remembered function is updated afterwards;
        /// SetAmplitude uses that remembered value to leave a forced zero.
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
            var s=QueryString("FUNCtion" + m_Channel + "?");
            return default(SignalFunctionE);
        }

        public void SetUserFunction(String name)
        {
        }

        /// <summary>
        /// Deletes every sequence on the channel, requests a new sequence ID sized to the step
        /// count, and sends that ID, a 0 and then six values per step. Any step whose loop is not
        /// Counted throws before anything is sent. The new sequence is then selected.
        /// </summary>
        public void SetSequenceBasic(DataSequence sequence)
        {
            SendCommand(":SEQ" + m_Channel + ":DEL:ALL");
            int nAddress = QueryInt("Sequence ID", ":SEQ" + m_Channel + ":DEF:NEW? " + sequence.BlockNumber.Length);
            string ser = nAddress.ToString() + ", 0";
            for (int i = 0; i < sequence.BlockNumber.Length; i++)
            {
                if (sequence.Loops[i].Condition != LoopConditionE.Counted)
                {
                    throw new NotImplementedException();
                }
                ser += ", " + sequence.BlockNumber[i] + ", " + sequence.Loops[i].Count + ", 0, 0, 0, 4294967295";
            }

            SendCommand(":SEQ" + m_Channel + ":DATA " + ser);
            SelectSequence(nAddress);
        }

        /// <summary>
        /// Rebuilds the whole sequence table: each step adds six 32-bit words, which are a control
        /// word, a flush count of 1, a loop count (1 for until-event steps), the block number, a
        /// reserved 0 and 0xFFFFFFFF.
        /// </summary>
        public void SetSequence(DataSequence sequence)
        {
            SendCommand(":STAB:RES");
            var liSequence = new List<uint>();

            // Index of the last step, which gets the end-of-sequence flag bits.
            int nLastSequenceId = sequence.BlockNumber.Length - 1;
            for (int sequencePosition = 0; sequencePosition < sequence.BlockNumber.Length; sequencePosition++)
            {
                uint uiSeqProgLine = 0x00;

                // The control word's bits depend on the step's role. Example with three steps and
                // LoopTo 0: step 0 gets 0x11100000, step 1 gets 0, and step 2, being last, gets
                // 0x60000000.
                if (sequencePosition == 0 || sequence.LoopTo == sequencePosition)
                    uiSeqProgLine |= 0x11000000u;
                if (sequence.LoopTo == sequencePosition)
                    uiSeqProgLine |= 0x00100000u;
                if (sequencePosition == nLastSequenceId || sequence.LoopTo == sequencePosition + 1)
                    uiSeqProgLine |= 0x40000000u;
                if (sequencePosition == nLastSequenceId)
                    uiSeqProgLine |= 0x20000000u;
                if (sequence.Loops[sequencePosition].Condition != LoopConditionE.Counted)
                {
                    if (sequence.Loops[sequencePosition].Condition == LoopConditionE.UntilEvent)
                        uiSeqProgLine |= 0x00010000u;
                    else
                        throw new NotImplementedException();
                }

                // Add program element
                liSequence.Add(uiSeqProgLine);

                // Add flush count
                liSequence.Add(1); // This will make the barrel shifter work properly. One flush instead of no flush count.

                // Add loops
                if (sequence.Loops[sequencePosition].Condition == LoopConditionE.Counted)
                    liSequence.Add((uint)sequence.Loops[sequencePosition].Count);
                else if (sequence.Loops[sequencePosition].Condition == LoopConditionE.UntilEvent)
                    liSequence.Add(1);
                else
                    throw new NotImplementedException();

                // Add sequence ID
                liSequence.Add((uint)sequence.BlockNumber[sequencePosition]); //bloc numbers must start from 1

                // Add 4 reserved bits
                liSequence.Add(0);

                // Add addess control information
                liSequence.Add(0xFFFFFFFF);
            }

            // Transform collections to byte[]
            byte[] ser = new byte[liSequence.Count * 4];
            // Each word is written least significant byte first, so 0x11100000 becomes the bytes
            // 00 00 10 11.
            for (int i = 0; i < liSequence.Count; i++)
            {
                ser[i * 4] = (byte)(liSequence[i] & 0xFF);
                ser[i * 4 + 1] = (byte)((liSequence[i] >> 8) & 0xFF);
                ser[i * 4 + 2] = (byte)((liSequence[i] >> 16) & 0xFF);
                ser[i * 4 + 3] = (byte)((liSequence[i] >> 24) & 0xFF);
            }

            // Send ser to m_Awg
            WriteSequence(ser);

            // Advanced Sequence Self mode
            SendCommand(":SOUR:FUNC:MODE STSC");
        }

        /// <summary>
        /// Sequences larger than 30000 words * 6 * 4 = 720000 bytes are sent in chunks of that
        /// size. Each chunk's start index is its byte offset divided by 24, the size of one
        /// six-word step. Example: 1,000,000 bytes go out as 720000 bytes at index 0 and 280000
        /// bytes at index 30000.
        /// </summary>
        private void WriteSequence(byte[] bSeq)
        {
            int nMaximumDigits = 6;
            int nBytePerWord = 4;
            int nMaximumSequenceWordCount = 30000; // according to debugging
            int nMaximumSequenceSize = nMaximumSequenceWordCount * nMaximumDigits * nBytePerWord;

            // Write Sequence
            if (bSeq.Length > nMaximumSequenceSize)
            {
                byte[] bSequenceChunk = new byte[nMaximumSequenceSize];
                for (int byteStream = 0; byteStream < bSeq.Length;)
                {
                    if (bSeq.Length < (byteStream + nMaximumSequenceSize))
                    {
                        int remainingStreamLength = bSeq.Length - byteStream;
                        // The last partial chunk gets a new array of the exact remaining length,
                        // so no stale bytes from the previous chunk are sent.
                        bSequenceChunk = new byte[remainingStreamLength];
                        Array.Copy(bSeq, byteStream, bSequenceChunk, 0, remainingStreamLength);
                    }
                    else
                    {
                        Array.Copy(bSeq, byteStream, bSequenceChunk, 0, nMaximumSequenceSize);
                    }
                    SendBlock(":STAB:DATA " + byteStream / (nMaximumDigits * nBytePerWord) + ",", bSequenceChunk);
                    byteStream += nMaximumSequenceSize;
                }

            }
            else
            {
                SendBlock(":STAB:DATA 0,", bSeq);
            }
        }

        /// <summary>
        /// The trigger command uses the channel number as a suffix on :TRIG:BEG.
        /// </summary>
        public void ForceTrigger()
        {
            SendCommand(":TRIG:BEG" + m_Channel);
        }

        /// <summary>
        /// Reports true while disconnected. Otherwise channel 1 checks bit value 1 and other
        /// channels check bit value 2, and a clear bit means the frequency is in range.
        /// </summary>
        public bool IsFrequencyOk()
        {
            if (!Connected)
            {
                return true;
            }

            var nState = QueryInt("Sequence Status", ":STAT:QUES:FREQ:COND?");
            bool bRetVal;
            if (m_Channel == 1)
            {
                bRetVal = (nState & 1) == 0;

            }
            else
            {
                bRetVal = (nState & 2) == 0;
            }
            return bRetVal;
        }

        public bool IsRunning()
        {
            var opSteState = QueryInt("Sequence State", ":STAB" + m_Channel + ":SEQ:STAT?");
            // Takes the two bits starting at bit 19 and counts the channel as playing only when
            // they equal 2, i.e. bit 20 set and bit 19 clear.
            bool playing = (((opSteState >> 19) & 3) == 2);
            return playing;
        }

        public void SelectSequence(int id)
        {
            // The function mode is switched before the sequence ID is selected.
            SendCommand(":SOUR:FUNC" + m_Channel + ":MODE STS");
            SendCommand(":STAB" + m_Channel + ":SEQ:SEL " + id);
        }

        public void SetInterpolation(bool enable)
        {
        }

        public void SetTriangleSymmetry(double sym)
        {
        }

        public void SetNoiseCrestFactor(VFCrestFactorE factor)
        {
        }

        /// <summary>
        /// Scales each sample by MaxDacValue, truncates toward zero and clamps to the DAC range,
        /// then puts the code's low byte in the high byte of a 16-bit word. The low bits stay free
        /// for markers. Example: with a maximum of 127, 0.5 gives 63 and the word 0x3F00.
        /// </summary>
        public void SetUserFunctionData(float[] data)
        {
            int nMin = Parent.m_Awg.MinDacValue;
            int nMax = Parent.m_Awg.MaxDacValue;
            short[] lsData = new short[data.Length];
            for (int i = 0; i < data.Length; ++i)
            {
                int val = (int)(data[i] * nMax);
                if (val < nMin)
                    val = nMin;
                else
                    if (val > nMax)
                    val = nMax;
                lsData[i] = (short)((val & 0xff) << 8);
            }

            // The marker start is length minus marker delay, wrapped into the array. Example: 1000
            // samples with delay 10 start at 990, so the 128 marked samples are 990 to 999 and 0
            // to 117.
            int nIdx =  lsData.Length - m_MarkerDelay;
            while (nIdx >= lsData.Length)
            {
                nIdx = nIdx - lsData.Length;
            }
            while (nIdx < 0)
            {
                nIdx = nIdx + lsData.Length;
            }
            // Markers are set only when the waveform is longer than 128 samples; each marked
            // sample gets both low bits, the value 3.
            if (128 < lsData.Length )
            {
                for (int i = nIdx; i < nIdx + 128; ++i)
                {
                    lsData[i % lsData.Length] |= 3;
                }
            }

            // Playback is aborted and every segment on the channel is deleted before segment 1 is
            // defined with the new length and written; playback is then restarted.
            SendCommand(":ABOR");

            SendCommand(":TRAC" + m_Channel + ":DEL:ALL");
            SendCommand(":TRAC"+ m_Channel + ":DEF 1," + lsData.Length);

            SendBlock(":TRAC" + m_Channel + ":DATA 1,0,", lsData);

            SendCommand(":INIT:IMM");
            // Keeps a reference to the caller's array, not a copy, so later changes to that array
            // show up when SetAmplitude reloads it after a forced zero.
            m_UserFunctionData = data;
            m_ForcedToZero = false;
        }

        public void SetSegment(int id, int length, int markerPos, int markerLength, float[] data)
        {
            // In duplicate channel mode, channels 3 and 4 follow 1 and 2 and reject segment
            // writes.
            if (Parent.GetChannelMode() == VFAgM8195AChannelModeE.DCDuplicate && m_Channel > 2)
            {
                throw new VFInstrumentCommandNotSupportedException("Cannot set segments to duplicated channels while M8195A is in duplicate mode. Channel 3 and 4 are duplicates of 1 and 2!");
            }

            // The segment is defined only the first time the parent sees this ID; later calls
            // write into the existing segment at offset 0 without changing its length.
            if (!Parent.SegmentIdIsDefined(id))
            {
                SendCommand(":TRAC" + m_Channel + ":DEF " + id + "," + length);
                Parent.AddSegmentIdDefinition(id);
            }

            SetSubSegment(id, 0, markerPos, markerLength, data);
        }

        public void SetSubSegment(int id, int offset, int markerPos, int markerLength, float[] data)
        {
            if (Parent.GetChannelMode() == VFAgM8195AChannelModeE.DCDuplicate && m_Channel > 2)
            {
                throw new VFInstrumentCommandNotSupportedException("Cannot set segments to duplicated channels while M8195A is in duplicate mode. Channel 3 and 4 are duplicates of 1 and 2!");
            }

            // Marker mode sends 16-bit words with the sample in the high byte and marker bits in
            // the low bits; other modes send one byte per sample with no markers.
            if (Parent.m_ChannelMode == VFAgM8195AChannelModeE.MARKer)
            {
                int nMin = Parent.m_Awg.MinDacValue;
                int nMax = Parent.m_Awg.MaxDacValue;
                short[] lsData = new short[data.Length];
                for (int i = 0; i < data.Length; ++i)
                {
                    int val = (int)(data[i] * nMax);
                    if (val < nMin)
                        val = nMin;
                    else
                        if (val > nMax)
                        val = nMax;
                    lsData[i] = (short)((val & 0xff) << 8);
                }
                // Add markers
                if (markerPos + markerLength > offset)
                {
                    int nRelativeMarkerPosition = markerPos - offset;
                    for (int nSample = nRelativeMarkerPosition; nSample < nRelativeMarkerPosition + markerLength && nSample < lsData.Length; ++nSample)
                    {
                        if (nSample > 0)
                        {
                            lsData[nSample] |= 3;
                        }
                    }
                }

                SendBlock(":TRAC" + m_Channel + ":DATA " + id + ", " + offset + ", ", lsData);
            }
            else
            {
                int nMin = Parent.m_Awg.MinDacValue;
                int nMax = Parent.m_Awg.MaxDacValue;
                byte[] bData = new byte[data.Length];
                for (int i = 0; i < data.Length; ++i)
                {
                    int val = (int)(data[i] * nMax);
                    if (val < nMin)
                        val = nMin;
                    else
                        if (val > nMax)
                        val = nMax;
                    bData[i] = (byte)(val & 0xff);
                }

                SendBlock(":TRAC" + m_Channel + ":DATA " + id + ", " + offset + ", ", bData);
            }
        }

        /// <summary>
        /// Writes a waveform repeated many times into one segment, in sub-segments whose length is
        /// a multiple of the instrument granularity.
        /// </summary>
        public void SetSegmentRepeated(int id, int markerPos, int markerLength, float[] data, int repetitions)
        {
            if (Parent.GetChannelMode() == VFAgM8195AChannelModeE.DCDuplicate && m_Channel > 2)
            {
                throw new VFInstrumentCommandNotSupportedException("Cannot set segments to duplicated channels while M8195A is in duplicate mode. Channel 3 and 4 are duplicates of 1 and 2!");
            }

            int nLength = data.Length;

            // A repetition count below 1 is replaced by VFMath.kgV of length and granularity
            // divided by length.
            if (repetitions < 1)
            {
                repetitions = VFMath.kgV(nLength, Parent.m_Awg.SubsegmentGranularity) / nLength;
            }

            if (!Parent.SegmentIdIsDefined(id))
            {
                SendCommand(":TRAC" + m_Channel + ":DEF " + id + "," + (nLength * repetitions));
                Parent.AddSegmentIdDefinition(id);
            }

            // The chunk length is the data length rounded down to a granularity multiple, or one
            // granularity if the data is shorter than that. Example: 100 samples with granularity
            // 64 give 64-sample chunks.
            int nChunkLen = nLength - (nLength % Parent.m_Awg.SubsegmentGranularity);
            if (nChunkLen <= 0)
            {
                nChunkLen = Parent.m_Awg.SubsegmentGranularity;
            }
            int nChunks = (nLength * repetitions) / nChunkLen;
            int bit = 0;
            int nOffset = 0;
            var vData = new float[nChunkLen];
            for (int x = 0; x < nChunks; ++x)
            {
                // The data index carries over between chunks, so the chunks continue the waveform
                // cyclically rather than restarting at sample 0.
                for (int i = 0; i < nChunkLen; ++i)
                {
                    if (bit >= nLength)
                        bit = 0;
                    vData[i] = data[bit];
                    ++bit;
                }
                SetSubSegment(id, nOffset, markerPos, markerLength, vData);
                nOffset += nChunkLen;
            }

            // Remaining part...
            vData = new float[nLength * repetitions - nChunkLen * nChunks];
            if (vData.Length > 0)
            {
                // The remainder is taken from the tail of the data. Example: 100 samples, 3
                // repetitions, 64-sample chunks give 4 chunks (256 samples) and a 44-sample
                // remainder from data[56..99], which matches the cyclic position 256 mod 100.
                bit = nLength - vData.Length;
                for (int i = 0; i < vData.Length; ++i)
                {
                    vData[i] = data[bit + i];
                }
                SetSubSegment(id, nOffset, markerPos, markerLength, vData);
            }
            if (nOffset + vData.Length != (nLength * repetitions))
            {
                throw new Exception("Pattern does not have the right granularity.");
            }

        }

        public void DeleteSegment(int id)
        {
            if (Parent.GetChannelMode() == VFAgM8195AChannelModeE.DCDuplicate && m_Channel > 2)
            {
                throw new VFInstrumentCommandNotSupportedException("Cannot set segments to duplicated channels while M8195A is in duplicate mode. Channel 3 and 4 are duplicates of 1 and 2!");
            }

            // Any exception from the delete is swallowed; if the command fails, the parent keeps
            // the segment ID as defined.
            try
            {
                SendCommand(":TRAC" + m_Channel + ":DEL " + id);
                Parent.DeleteSegmentDefinition(id);
            }
            catch (Exception)
            {
            }
        }

        public void DeleteAllSegments()
        {
            SendCommand(":TRAC" + m_Channel + ":DEL:ALL");
            // Clears the parent's segment IDs too, so the next SetSegment defines its segment
            // again.
            Parent.DeleteSegmentDefinitions();
        }

        public void SetSJitterByWaveform(double amplitude1, double frequency1, double amplitude2, int freqMultiplier)
        {
            // Tone one repeats every 4e9 / frequency1 samples, truncated to an integer; tone two
            // is fixed at 1000 samples, which is 4 MHz at the 4e9 rate set below. Example:
            // frequency1 1e6 gives a period of 4000 samples.
            int nPeriod3 = (int)(4e9 / frequency1); 
            int nPeriod16 = 1000; // fixed frequency combination with the sample rate
            int nLength = VFMath.kgV(nPeriod3, nPeriod16);

            var lData = new float[nLength];
            // The two tones are weighted by their share of the total amplitude, so the sum stays
            // within ±1. Without any amplitude both weights are 0 and the waveform is flat.
            double dPercent1 = (amplitude1 + amplitude2) == 0 ? 0 : amplitude1 / (amplitude1 + amplitude2);
            double dPercent2 = (amplitude1 + amplitude2) == 0 ? 0 : amplitude2 / (amplitude1 + amplitude2);

            double dOmega1 = 2.0 * Math.PI / nPeriod3;
            double dOmega2 = 2.0 * Math.PI / nPeriod16;
            for (int prc = 0; prc < nLength; ++prc)
            {
                lData[prc] = (float)(dPercent1 * Math.Cos(dOmega1 * prc) + dPercent2 * Math.Cos(dOmega2 * prc));
            }

            SetUserFunctionData(lData);
            SetUserFunction("VOLATILE");

            SetFunction(SignalFunctionE.User);

            // The sample rate is set after loading so the periods counted in samples match the
            // intended frequencies.
            this.SetFrequency(4e9);
            // The amplitude is set to the sum, which is the peak of the weighted waveform.
            this.SetAmplitude(amplitude1 + amplitude2);
        }

        public void SetSJitterByWaveform(double amplitude1, double frequency1, double amplitude2, double frequency2)
        {
            // With no positive frequency both tones fall back to 1.2e8 with zero amplitude, giving
            // a flat waveform. With one missing, it copies the other tone's frequency and has its
            // own amplitude set to 0.
            if (frequency1 <= 0 && frequency2 <= 0)
            {
                frequency1 = frequency2 = 1.2e8;
                amplitude1 = amplitude2 = 0.0;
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

            double dToneSpacing = 0, dPeriod1 = 0, dPeriod2 = 0;
            int nLength = 0;
            // The two-tone length and periods are derived for a 12e9 rate and at most 64000
            // samples. nLength samples span one combined period of dToneSpacing seconds.
            VFMath.CalculateTwoToneSinusParameters(frequency1, frequency2, 1.2e10/*12G sa^m-1 */, 64000, out nLength, out dToneSpacing, out dPeriod1, out dPeriod2);

            var lData = new float[nLength];
            double dPercent1 = (amplitude1 + amplitude2) == 0 ? 0 : amplitude1 / (amplitude1 + amplitude2);
            double dPercent2 = (amplitude1 + amplitude2) == 0 ? 0 : amplitude2 / (amplitude1 + amplitude2);

            double dOmega1 = 2.0 * Math.PI / dPeriod1;
            double dOmega2 = 2.0 * Math.PI / dPeriod2;
            for (int prc = 0; prc < nLength; ++prc)
            {
                // Tone one uses sine and tone two cosine, so at sample 0 only tone two
                // contributes.
                lData[prc] = (float)(dPercent1 * Math.Sin(dOmega1 * prc) + dPercent2 * Math.Cos(dOmega2 * prc));
            }

            SetUserFunctionData(lData);
            SetUserFunction("VOLATILE");
            SetFunction(SignalFunctionE.User);
            
            SetFrequency(nLength / dToneSpacing);
            // Since the weights sum to 1, the amplitude sum is the peak scale; in forced-zero mode
            // a sum of 0 loads the zero waveform.
            SetAmplitude(amplitude1 + amplitude2);
        }

        public void SetupFrequencySweep(double startFrequ, double stopFrequ, double sweeptime, bool logarithmic)
        {
            // do nothing
        }

        public void EnableFrequencySweep(bool enable)
        {
            // do nothing
        }

        /// <summary>
        /// Chooses external or internal sample memory with the MMOD subcommand.
        /// </summary>
        public void SetSampleMemorySource(bool external)
        {
            if (external)
            {
                SendCommand(":TRACE" + m_Channel + ":MMOD EXT");
            }
            else
            {
                SendCommand(":TRACE" + m_Channel + ":MMOD INT");
            }
        }

        #region IVFControlable members

        public override string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }


        #endregion

        
        #region IVFNoise members

        /// <summary>
        /// SetFunction records Noise before SetAmplitude(0), so in forced-zero mode the zeros are
        /// loaded and Noise is the function restored on the next nonzero amplitude. The output is
        /// enabled afterwards.
        /// </summary>
        public void InitNoise()
        {
            SetFunction(SignalFunctionE.Noise);
            SetAmplitude(0);
            SetOutput(true);
        }

        /// <summary>
        /// Returns the requested value unchanged rather than reading the set amplitude back.
        /// </summary>
        public double SetNoiseAmplitude(double amplitude)
        {
            SetAmplitude(amplitude);
            return amplitude;
        }

        #endregion

    }
}
