/*
 * Drives one output channel of a signal generator by building SCPI command strings with the
 * channel number appended, for example ":VOLT1:OFFS 0.5", and passing them to the inherited
 * SendCommand, Query and SendBlock helpers. The channel stores the last requested frequency,
 * function and noise crest factor. When ForceAmplitudeToZeroMode is on, SetAmplitude(0) can
 * replace the output with a flat user waveform, and a later non-zero amplitude puts those stored
 * settings back. While the output is forced this way, SetFrequency and SetFunction only record
 * their values. The jitter methods compute sample arrays, scale them to DAC codes through
 * SetUserFunctionData, and select them through SetFunction, SetFrequency and SetAmplitude. The
 * pattern methods address the ":DIG" subsystem of the same channel.
 */
using System;
using System.Linq;
using System.Text;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Besides the SCPI wrappers, the class holds a small state machine for the forced-zero
    /// amplitude feature. Several of its interface members throw instead of sending commands.
    /// </summary>
    public class VFAg81150AChannel : VFVisaInstrumentChannel, IVFArbChannel, IVFNoise, IVFFunctionGenerator, IVFStimulus, IVFInstrument, IVFSequencing, IVFAg81150APatternOption
    {
        /// <summary>
        /// Frequency to restore after a forced-zero period. It starts at 5E6, the same value
        /// SetAmplitude programs while forcing zero, so restoring before any SetFrequency call
        /// changes nothing.
        /// </summary>
        private double m_CurrentFrequency = 5E6;
        /// <summary>
        /// Function to restore after a forced-zero period. SetFunction and
        /// SetPatternModeState(true) update it. Until one of them runs, it holds the enum's default
        /// value.
        /// </summary>
        private SignalFunctionE m_CurrentFunction;
        /// <summary>
        /// Crest factor that SetNoiseCrestFactor last applied successfully. It is reapplied on
        /// restore when the stored function is Noise.
        /// </summary>
        private VFCrestFactorE m_CurrentCrestFactor;
        /// <summary>
        /// When true, SetAmplitude treats 0 as "force the output flat" and any other value as
        /// "restore the stored function and frequency".
        /// </summary>
        private bool m_ForceAmplitudeToZeroMode;
        /// <summary>
        /// True between a forced SetAmplitude(0) and the next non-zero SetAmplitude. While it is
        /// set, SetFrequency and SetFunction skip the instrument and only record their values.
        /// </summary>
        private bool m_ForcedToZero;

        public VFAg81150AChannel(VFAg81150A parent, int channel):base(parent,channel)
		{
		}
        /// <summary>
        /// Casts the base class's parent reference, so the cast throws if the channel was built
        /// with a parent of another type.
        /// </summary>
        public VFAg81150A Parent
        {
            get
            {
                return (VFAg81150A)m_Parent;
            }
        }

        /// <summary>
        /// Returns this channel itself, so pattern-option calls go to the same channel number as
        /// every other command.
        /// </summary>
        public IVFAg81150APatternOption PatternGenerator
        {
            get
            {
                return this;
            }
        }

        #region "IVFStimulus"

        /// <summary>
        /// The min and max getters all append " MAX" or " MIN" to the plain query. For channel 2
        /// this one sends ":VOLT2:OFFS? MAX".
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
            return QueryDouble("Max Amplitude", ":VOLT" + m_Channel + "? MAX");
        }

        public double GetMinAmplitude()
        {
            return QueryDouble("Min Amplitude", ":VOLT" + m_Channel + "? MIN");
        }

        public double GetMaxFrequency()
        {
            return QueryDouble("Max Frequency", ":FREQ" + m_Channel + "? MAX");
        }

        public double GetMinFrequency()
        {
            return QueryDouble("Min Frequency", ":FREQ" + m_Channel + "? MIN");
        }

        /// <summary>
        /// While the output is forced to zero, the value is only stored. The non-zero branch of
        /// SetAmplitude sends it later.
        /// </summary>
        public void SetFrequency(double frequency)
        {
            if(!m_ForcedToZero)
            {
                SetFrequencyInternal(frequency);
            }
            m_CurrentFrequency = frequency;
        }

        private void SetFrequencyInternal(double frequency)
        {
            SendCommand(":FREQ" + m_Channel + " " + frequency);
        }

        public double GetFrequency()
        {
            return QueryDouble("Frequency", ":PULS:FREQ" + m_Channel + "?");
        }

        /// <summary>
        /// In forced-zero mode, amplitude 0 uploads two zero samples as the volatile user waveform,
        /// selects it, and programs 5E6. This happens even when the output is already forced. A
        /// non-zero amplitude resends the stored function, then either the stored crest factor (for
        /// Noise) or the stored frequency. It does this on every call in the mode, not only after a
        /// forced zero.
        /// </summary>
        public void SetAmplitude(double amplitude)
        {
            if (m_ForceAmplitudeToZeroMode)
            {
                if (amplitude == 0)
                {
                    // force to zero
                    SetFrequencyInternal(5E6); // min freq
                    // A two-element float array is all zeros, which SetUserFunctionData scales to
                    // DAC code 0 for both samples.
                    SetUserFunctionData(new float[2]);
                    SetUserFunction("VOLATILE");
                    SetFunctionInternal(SignalFunctionE.User);
                    m_ForcedToZero = true;
                }
                else
                {
                    // restore previous frequency and function
                    SetFunctionInternal(m_CurrentFunction);
                    // Noise takes no frequency, so the noise distribution is restored instead.
                    if (m_CurrentFunction == SignalFunctionE.Noise)
                        SetNoiseCrestFactor(m_CurrentCrestFactor);
                    else
                        SetFrequencyInternal(m_CurrentFrequency);
                    m_ForcedToZero = false;
                }
            }

            // Requests below the instrument's reported minimum are raised to it. This costs two
            // MIN queries. In forced-zero mode, a request of 0 therefore ends up as the minimum
            // amplitude on top of the flat waveform.
            if (amplitude < GetMinAmplitude())
                amplitude = GetMinAmplitude();

            SendCommand(":VOLT" + m_Channel + " " + amplitude);

        }

        public double GetAmplitude()
        {
            return QueryDouble("Amplitude", ":VOLT" + m_Channel + "?");
        }

        public void SetOffset(double offset)
        {
            SendCommand(":VOLT" + m_Channel + ":OFFS " + offset);
        }

        public double GetOffset()
        {
            return QueryDouble("Offset", ":VOLT" + m_Channel + ":OFFS?");
        }

        /// <summary>
        /// Sends the offset before the amplitude, so the zero-forcing and minimum clamping in
        /// SetAmplitude run as the last step.
        /// </summary>
        public void SetLevels(double amplitude, double offset)
        {
            SetOffset(offset);
            SetAmplitude(amplitude);
        }

        public void SetHighLevel(double voltage)
        {
            SendCommand("VOLT" + m_Channel + ":HIGH " + voltage);
        }

        public double GetHighLevel()
        {
            return QueryDouble("High Level", "VOLT" + m_Channel + ":HIGH?");
        }

        public void SetLowLevel(double voltage)
        {
            SendCommand("VOLT" + m_Channel + ":LOW " + voltage);
        }


        /// <summary>
        /// Switches the normal and the complement output together, normal first.
        /// </summary>
        public void SetOutput(bool enable)
        {
            SetOutputNormal(enable);
            SetOutputComplement(enable);
        }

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

        #endregion

        #region IVFArbChannel Members

        /// <summary>
        /// The enum value is appended through its ToString, so the member name itself becomes the
        /// SCPI parameter.
        /// </summary>
        public void SetAmplifierMode(ArbChAmplifierModeE mode)
        {
            SendCommand(":OUTP" + m_Channel + ":ROUTe " + mode);
        }

        public void SetDelay(double seconds)
        {
            SendCommand(":PULS:DEL" + m_Channel + " " + seconds);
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
            return QueryBool("Outut State", ":OUTP" + m_Channel + "?"); 
        }

        public bool GetComplementOutput()
        {
            return QueryBool("Comp. Outut State", ":OUTP" + m_Channel + ":COMP?"); 
        }

        /// <summary>
        /// Same rule as SetFrequency. While forced to zero, the function is only recorded, and
        /// SetAmplitude applies it on restore.
        /// </summary>
        public void SetFunction(SignalFunctionE function)
        {
            if(!m_ForcedToZero)
            {
                SetFunctionInternal(function);
            }
            m_CurrentFunction = function;
        }

        /// <summary>
        /// Maps the enum to the instrument's function keyword. Any value not listed falls back to a
        /// sine.
        /// </summary>
        private void SetFunctionInternal(SignalFunctionE function)
        {
            switch (function)
            {
                case SignalFunctionE.Noise:
                    SendCommand("FUNCtion" + m_Channel + " NOISe");
                    break;
                case SignalFunctionE.Sine:
                    SendCommand("FUNCtion" + m_Channel + " SINusoid");
                    break;
                case SignalFunctionE.Square:
                    SendCommand("FUNCtion" + m_Channel + " SQUare");
                    break;
                case SignalFunctionE.Ramp:
                    SendCommand("FUNCtion" + m_Channel + " RAMP");
                    break;
                case SignalFunctionE.User:
                    SendCommand("FUNCtion" + m_Channel + " USER");
                    break;
                case SignalFunctionE.Pulse:
                    SendCommand("FUNCtion" + m_Channel + " PULSe");
                    break;
                case SignalFunctionE.DC:
                    SendCommand("FUNCtion" + m_Channel + " DC");
                    break;
                default:
                    SendCommand("FUNCtion" + m_Channel + " SINusoid");
                    break;
            }
        }

        /// <summary>
        /// The substring tests run in order and the first match wins. A reply that matches none of
        /// them yields Sine.
        /// </summary>
        public SignalFunctionE GetFunction()
        {
            string r = QueryString("FUNCtion" + m_Channel + "?");

            SignalFunctionE f = SignalFunctionE.Sine;

            if (r.Contains("NOI"))
                f = SignalFunctionE.Noise;
            else if (r.Contains("SQU"))
                f = SignalFunctionE.Square;
            else if (r.Contains("RAMP"))
                f = SignalFunctionE.Ramp;
            else if (r.Contains("USER"))
                f = SignalFunctionE.User;
            else if (r.Contains("SIN"))
                f = SignalFunctionE.Sine;
            else if (r.Contains("PULS"))
                f = SignalFunctionE.Pulse;
            else if (r.Contains("DC"))
                f = SignalFunctionE.DC;

            return f;
        }

        public void SetUserFunction(string name)
        {
            SendCommand("FUNC" + m_Channel + ":USER " + name);
        }

        /// <summary>
        /// Delegates to the pattern-option bit-shape interpolation command on the same channel.
        /// </summary>
        public void SetInterpolation(bool enable)
        {
            SetBitShapInterPolationState(enable);
        }

        /// <summary>
        /// The value gets a "PCT" suffix. For example, 50 on channel 1 sends ":FUNC1:RAMP:SYMM
        /// 50PCT".
        /// </summary>
        public void SetTriangleSymmetry(double sym)
        {
            SendCommand(":FUNC" + m_Channel + ":RAMP:SYMM " + sym + "PCT");
        }

        /// <summary>
        /// The crest factor is stored only after its command has been sent. An unlisted value
        /// throws before anything is sent or stored.
        /// </summary>
        public void SetNoiseCrestFactor(VFCrestFactorE factor)
        {
            switch (factor)
            {
                case VFCrestFactorE.Crest_31:
                    SendCommand("FUNC" + m_Channel + ":NOISe:PDFunction PDF1");
                    break;
                case VFCrestFactorE.Crest_48:
                    SendCommand("FUNC" + m_Channel + ":NOISe:PDFunction PDF2");
                    break;
                case VFCrestFactorE.Crest_60:
                    SendCommand("FUNC" + m_Channel + ":NOISe:PDFunction PDF3");
                    break;
                case VFCrestFactorE.Crest_70:
                    SendCommand("FUNC" + m_Channel + ":NOISe:PDFunction PDF4");
                    break;
                case VFCrestFactorE.UserDefinedPdf:
                    SendCommand("FUNC" + m_Channel + ":NOISe:PDFunction USER");
                    break;
                default:
                    throw new NotImplementedException("Implement logic for this enum value in VFAg81150A");
            }
            m_CurrentCrestFactor = factor;
        }

        /// <summary>
        /// Each sample is multiplied by 16383/2 and truncated toward zero, then clipped to ±8191
        /// (16383/2 in integer division). For example, 1.0 gives 8191.5, which truncates to 8191,
        /// and 0.5 gives 4095.75, which truncates to 4095. Inputs within ±1 therefore span the full
        /// clipped range. The codes are sent as one block to the volatile user waveform.
        /// </summary>
        public void SetUserFunctionData(float[] data)
        {
            short max_del = 16383;
            
            // Scale data[] into Sdata[] and clip
            short[] sdata = new short[data.Length];
            for (int i=0; i<data.Length; i++)
            {
                // Scaling
                short sval = (short)((data[i] * (max_del))/(2.0f));

                // Clipping
                if (sval < -(max_del/2))
                    sval = (short)(-(max_del / 2));
                // Values above +8191 (possible only for inputs beyond +1) are pinned to 8191.
                if (sval >  (max_del/2))
                    sval = (short)(max_del / 2);

                sdata[i] = sval;
            };

            SendBlock(":DATA" + m_Channel + ":DAC VOLATILE, ", sdata);
        }

        /// <summary>
        /// Builds a two-tone cosine waveform. Tone 1 has 4E9/frequency1 samples per period,
        /// truncated to an integer. Tone 2 always has 1000. The pattern length comes from
        /// VFMath.kgV applied to the two counts. For example, frequency1 = 1E6 gives 4000 samples
        /// for tone 1.
        /// </summary>
        public void SetSJitterByWaveform(double amplitude1, double frequency1, double amplitude2, int freqMultiplier)
        {
            int samplesForF1ForOnePeriod = (int)(4E9 / frequency1);
            int samplesForF2ForOnePeriod = 1000;

            // The result sizes the sample array and also sets the repetition frequency below, so a
            // large value means a long upload.
            int pattern_length = TelbeRen.ValiFrame.Base.VFMath.kgV(samplesForF1ForOnePeriod, samplesForF2ForOnePeriod);

            float[] uData = new float[pattern_length];

            // The weights add up to 1, so the sum stays within ±1, the range SetUserFunctionData
            // maps without clipping. Both cosines are 1 at i = 0, so the peak reaches 1. Without
            // any amplitude both weights are 0 and the waveform is flat.
            double factor1 = (amplitude1 + amplitude2) == 0 ? 0 : amplitude1 / (amplitude1 + amplitude2);
            double factor2 = (amplitude1 + amplitude2) == 0 ? 0 : amplitude2 / (amplitude1 + amplitude2);

            for (int i = 0; i < pattern_length; i++)
            {
                uData[i] = (float)(factor1 * System.Math.Cos(2.0 * System.Math.PI * (((double)i) / samplesForF1ForOnePeriod))
                                 + factor2 * System.Math.Cos(2.0 * System.Math.PI * (((double)i) / samplesForF2ForOnePeriod)));
            };

            // use set arb function
            SetUserFunctionData(uData);
            SetUserFunction("VOLATILE");
            SetFunction(SignalFunctionE.User);
            // Sets the repetition frequency to 4E9 divided by the pattern length. If the output is
            // forced to zero, this and the function above are only recorded.
            SetFrequency(4E9 / pattern_length);
            // The total amplitude scales the ±1 waveform. In forced-zero mode, a total of 0
            // replaces the uploaded waveform with the flat one.
            SetAmplitude(amplitude1 + amplitude2);
        }

        /// <summary>
        /// Starts from default limits for the minimum sample rate, the maximum segment frequency
        /// and the sample count. When the parent's Model string contains "81160", other limits
        /// apply.
        /// </summary>
        public void SetSJitterByWaveform(double amplitude1, double frequency1, double amplitude2, double frequency2)
        {
            double minSamplerate = 1000000000.0;
            double maxSegmentFreq = 120E6;
            int maxSamples = 512 * 1000;

            if (Parent.Model.Contains("81160"))
            {
                minSamplerate = 1250000000.0;
                maxSegmentFreq = 330E6;
                maxSamples = 4 * 64 * 1000;
            }

            // as we may need the jitter generator for general pattern genration (e.g. random jitter amplitude = 0), we avoid using 0 in any of the frequncies
            if (frequency1 <= 0 && frequency2 <= 0)
            {
                // With both frequencies unusable, both become a hundredth of the minimum sample
                // rate, 1E7 with the defaults, and both amplitudes are zeroed, so the waveform is
                // flat.
                frequency1 = frequency2 = minSamplerate / 100;
                amplitude1 = 0;
                amplitude2 = 0;
            }
            // A single unusable frequency copies the other one and its amplitude is zeroed, so
            // only the valid tone contributes.
            if (frequency1 <=0)
            {
                frequency1 = frequency2;
                amplitude1 = 0;
            }
            if (frequency2 <= 0)
            {
                frequency2 = frequency1;
                amplitude2 = 0;
            }

            // calculate sample rate, number of samples
            double samplerate;
            double sampleFreq1;
            double sampleFreq2;
            int numberOfSamples;
            // Fills numberOfSamples, samplerate, sampleFreq1 and sampleFreq2 from the two tones,
            // the minimum sample rate and the value 64000. The loop below uses sampleFreq1 and
            // sampleFreq2 as samples per period of each tone.
            TelbeRen.ValiFrame.Base.VFMath.CalculateTwoToneSinusParameters(frequency1, frequency2, minSamplerate, 64000, out numberOfSamples, out samplerate, out sampleFreq1, out sampleFreq2);

            double segmentFreq = 1 / samplerate;

            // the segment repetition frequency must not exceed the maximum allowed segment repetition frequency
            while (segmentFreq > maxSegmentFreq)
            {
                // Each pass doubles the sample count and the sample rate, which halves
                // segmentFreq, until segmentFreq is no longer above the limit.
                numberOfSamples *= 2;
                samplerate *= 2;
                segmentFreq = 1 / samplerate;
            }

            // The check runs after the doubling, so the doubling itself can push the sample count
            // past the model's limit and end in this exception.
            if (numberOfSamples > maxSamples)
                throw new VFInstrumentException("Cannot generate this pattern with AWG");

            // create waveform
            float[] uData = new float[numberOfSamples];

            // Tone 1 uses sine and tone 2 cosine. The weights add up to 1, which keeps the sum
            // within ±1. Without any amplitude both weights are 0 and the waveform is flat.
            double sinFactor = (amplitude1 + amplitude2) == 0 ? 0 : amplitude1 / (amplitude1 + amplitude2);
            double cosFactor = (amplitude1 + amplitude2) == 0 ? 0 : amplitude2 / (amplitude1 + amplitude2);

            // Tone 1 completes one sine period every sampleFreq1 samples, and tone 2 one cosine
            // period every sampleFreq2 samples.
            for (int i = 0; i < numberOfSamples; i++)
            {
                uData[i] = (float)(sinFactor * System.Math.Sin(2.0 * System.Math.PI * (((double)i) / sampleFreq1))
                                 + cosFactor * System.Math.Cos(2.0 * System.Math.PI * (((double)i) / sampleFreq2)));
            };

            // use set arb function
            SetUserFunctionData(uData);
            SetUserFunction("VOLATILE");
            SetFunction(SignalFunctionE.User);
            // Like the other overload, this goes through SetFunction, SetFrequency and
            // SetAmplitude, so the forced-zero rules apply to the result.
            SetFrequency(segmentFreq);
            SetAmplitude(amplitude1 + amplitude2);
        }
        #endregion

        /// <summary>
        /// Only programs the start, stop, time and spacing. The sweep stays in its current on or
        /// off state until EnableFrequencySweep is called.
        /// </summary>
        public void SetupFrequencySweep(double startFrequ, double stopFrequ,double sweeptime, bool logarithmic)
        {
            SendCommand(":FREQuency" + m_Channel + ":STARt " + startFrequ);
            SendCommand(":FREQuency" + m_Channel + ":STOP " + stopFrequ);
            SendCommand(":SWEep" + m_Channel + ":TIME " + sweeptime);
            if (logarithmic)
                SendCommand(":SWEep" + m_Channel + ":SPAC LOGarithmic");
            else
                SendCommand(":SWEep" + m_Channel + ":SPAC LINear");
        }

        public void EnableFrequencySweep(bool enable)
        {
            if (enable)
                SendCommand(":SWEep" + m_Channel + ":STAT ON");
            else
                SendCommand(":SWEep" + m_Channel + ":STAT OFF");
        }

        #region IVFNoise Members

        /// <summary>
        /// Selects noise before setting amplitude 0, so m_CurrentFunction is already Noise. In
        /// forced-zero mode, the next non-zero amplitude therefore restores noise and its crest
        /// factor. Both outputs are then switched on.
        /// </summary>
        public void InitNoise()
        {
            SetFunction(SignalFunctionE.Noise);
            SetAmplitude(0);
            SetOutput(true);
        }

        /// <summary>
        /// Returns the requested value, not the amplitude after SetAmplitude raises it to the
        /// minimum.
        /// </summary>
        public double SetNoiseAmplitude(double amplitude)
        {
            SetAmplitude(amplitude);
            return amplitude;
        }

        public void SetPmState(bool state)
        {
            if (state)
                SendCommand(":PM" + m_Channel + ":STAT ON");
            else
                SendCommand(":PM" + m_Channel + ":STAT OFF");
        }

        /// <summary>
        /// Maps the shape to its keyword. Any other value leaves stype empty, and the command goes
        /// out with no parameter.
        /// </summary>
        public void SetPmShape(VFAg81150AFmCarrierShapeE shape)
        {
            string stype = "";
            switch (shape)
            {
                case VFAg81150AFmCarrierShapeE.Arbitrary:
                    stype = "USER";
                    break;
                case VFAg81150AFmCarrierShapeE.Ramp:
                    stype = "RAMP";
                    break;
                case VFAg81150AFmCarrierShapeE.NegativeRamp:
                    stype = "NRAM";
                    break;
                case VFAg81150AFmCarrierShapeE.Triangle:
                    stype = "TRI";
                    break;
                case VFAg81150AFmCarrierShapeE.Noise:
                    stype = "NOIS";
                    break;
                case VFAg81150AFmCarrierShapeE.Sine:
                    stype = "SIN";
                    break;
                case VFAg81150AFmCarrierShapeE.Square:
                    stype = "SQU";
                    break;

            }

            SendCommand(":PM" + m_Channel + ":INT:FUNC " + stype);
        }

        public void SetPmFrequency(double freq)
        {
            SendCommand(":PM" + m_Channel + ":INT:FREQ " + freq);
        }

        public void SetPmDeviation(double deviation)
        {
            SendCommand(":PM" + m_Channel + ":DEV " + deviation);
        }

        public void SetFmState(bool state)
        {
            if (state)
                SendCommand(":FM" + m_Channel + ":STAT ON");
            else
                SendCommand(":FM" + m_Channel + ":STAT OFF");
        }

        /// <summary>
        /// Same mapping as SetPmShape, sent to the FM subsystem. An unlisted value also sends an
        /// empty parameter.
        /// </summary>
        public void SetFmShape(VFAg81150AFmCarrierShapeE shape)
        {
            string stype = "";
            switch (shape)
            {
                case VFAg81150AFmCarrierShapeE.Arbitrary:
                    stype = "USER";
                    break;
                case VFAg81150AFmCarrierShapeE.Ramp:
                    stype = "RAMP";
                    break;
                case VFAg81150AFmCarrierShapeE.NegativeRamp:
                    stype = "NRAM";
                    break;
                case VFAg81150AFmCarrierShapeE.Triangle:
                    stype = "TRI";
                    break;
                case VFAg81150AFmCarrierShapeE.Noise:
                    stype = "NOIS";
                    break;
                case VFAg81150AFmCarrierShapeE.Sine:
                    stype = "SIN";
                    break;
                case VFAg81150AFmCarrierShapeE.Square:
                    stype = "SQU";
                    break;

            }

            SendCommand(":FM" + m_Channel + ":INT:FUNC " + stype);
        }

        public void SetFmDeviationFrequency(double frequency)
        {
            SendCommand(":FM" + m_Channel + ":DEV " + frequency);
        }

        public void SetFmFrequency(double frequency)
        {
            SendCommand(":FM" + m_Channel + ":INT:FREQ " + frequency);
        }

        /// <summary>
        /// For example, channel 1 with state true sends ":TRAC:CHAN1 ON".
        /// </summary>
        public void SetCouplingState(bool state)
        {
            if (state)
                SendCommand(":TRAC:CHAN" + m_Channel + " ON");
            else
                SendCommand(":TRAC:CHAN" + m_Channel + " OFF");
        }

        /// <summary>
        /// Only four trigger modes are mapped. Any other value sends no command and leaves the arm
        /// source unchanged.
        /// </summary>
        public void SelectTriggerMode(VFAg81150ATriggerModeE mode)
        {
            // ARM:SOURce IMMediate | INTernal1 | INTernal2 | EXTernal | BUS | MANual
            switch (mode)
            {
                case VFAg81150ATriggerModeE.Immediate:
                    SendCommand(":ARM:SOUR" + m_Channel + " IMM");
                    break;

                case VFAg81150ATriggerModeE.Internal2:
                    SendCommand(":ARM:SOUR" + m_Channel + " INT2");
                    break;

                case VFAg81150ATriggerModeE.External:
                    SendCommand(":ARM:SOUR" + m_Channel + " EXT");
                    break;

                case VFAg81150ATriggerModeE.Manual:
                    SendCommand(":ARM:SOUR" + m_Channel + " MAN");
                    break;
            }
        }

        public void SetBurstModeState(bool state)
        {
            if (state)
                SendCommand(":BURS" + m_Channel + ":STAT ON");
            else
                SendCommand(":BURS" + m_Channel + ":STAT OFF");
        }

        /// <summary>
        /// The cycle count goes to the trigger count setting of this channel.
        /// </summary>
        public void SetBurstCycles(int cycles)
        {
            SendCommand(":TRIG" + m_Channel + ":COUN " + cycles);
        }
        
        #endregion


        #region IVFPatternGenerator Members

        /// <summary>
        /// Turning pattern mode on also records Pulse as the current function without sending a
        /// function command, so a later forced-zero restore selects Pulse. Turning it off leaves
        /// the recorded function as it was.
        /// </summary>
        [InstrumentOption("PAT Pattern Option")]
        public void SetPatternModeState(bool state)
        {
            if (state)
            {
                SendCommand(":DIG" + m_Channel + " ON");
                m_CurrentFunction = SignalFunctionE.Pulse;
            }
            else
            {
                SendCommand(":DIG" + m_Channel + " OFF");
            }
        }

        [InstrumentOption("PAT Pattern Option")]
        public bool GetPatternModeState()
        {
            return QueryBool("Pattern Mode", ":DIG" + m_Channel + "?");
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SetUpdateMode(VFAg81150AUpdateModeE mode)
        {
            switch (mode)
            {
                case VFAg81150AUpdateModeE.Off:
                    SendCommand(":DIG" + m_Channel + ":UPD OFF");
                    break;
                case VFAg81150AUpdateModeE.On:
                    SendCommand(":DIG" + m_Channel + ":UPD ON");
                    break;
                case VFAg81150AUpdateModeE.Once:
                    SendCommand(":DIG" + m_Channel + ":UPD ONCE");
                    break;
                default:
                    break;
            }
        }

        [InstrumentOption("PAT Pattern Option")]
        public VFAg81150AUpdateModeE GetUpdateMode()
        {
            // Enum.Parse throws ArgumentException when the reply is not a member name.
            string r = QueryString(":DIG" + m_Channel + ":UPD?");
            // The instrument answers in upper case (ON, OFF, ONCE), so the case is ignored.
            return (VFAg81150AUpdateModeE)Enum.Parse(typeof(VFAg81150AUpdateModeE), r, true);
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SetBitShapeMode(VFAg81150ABitShapeE mode)
        {
            switch (mode)
            {
                case VFAg81150ABitShapeE.NRZ:
                    SendCommand(":DIG" + m_Channel + ":SIGN:FORM NRZ");
                    break;
                case VFAg81150ABitShapeE.RZ:
                    // Reads the current level count to pick the matching built-in shape. For
                    // example, 2 levels selects "RZ_2". The shape is selected before the signal
                    // form is switched to USER.
                    int levels = GetNumberOfPatternLevels();
                    SelectBitShape("RZ_" + levels);
                    SendCommand(":DIG" + m_Channel + ":SIGN:FORM USER");
                    break;
                // Switches to the user shape that is currently selected, without changing the
                // selection.
                case VFAg81150ABitShapeE.User:
                    SendCommand(":DIG" + m_Channel + ":SIGN:FORM USER");
                    break;
                default:
                    break;
            }
        }

        [InstrumentOption("PAT Pattern Option")]
        public VFAg81150ABitShapeE GetBitShapeMode()
        {
            // Enum.Parse throws ArgumentException for a reply that matches no member name.
            string r = QueryString(":DIG" + m_Channel + ":SIGN:FORM?");
            // Same rule as GetUpdateMode: the reply (NRZ, USER) is a member name in any case.
            return (VFAg81150ABitShapeE)Enum.Parse(typeof(VFAg81150ABitShapeE), r, true);
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SetPrbsPattern(int polynomial)
        {
            SendCommand(":DIG" + m_Channel + ":PRBS " + polynomial);
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SetClockPattern(int multiplier)
        {
            SendCommand(":DIG" + m_Channel + ":PRES " + multiplier);
        }

        /// <summary>
        /// Each '-' is replaced by '2' before the length is taken. The data is sent as a
        /// definite-length block: '#', the digit count of the length, the length, then the data.
        /// For example, "0101-" becomes "01012" and is sent as "#1501012".
        /// </summary>
        [InstrumentOption("PAT Pattern Option")]
        public void SetVolatilePattern(string data)
        {
            data = data.Replace('-', '2');
            string l = data.Length.ToString();
            SendCommand(":DIG" + m_Channel + ":DATA #" + l.Length + l + data);
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SetPatternFormat(int format)
        {
            SendCommand(":DIG" + m_Channel + ":FORM PACKED," + format);
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SelectPattern(string name)
        {
            SendCommand(":DIG" + m_Channel + ":SEL " + name);
        }

        [InstrumentOption("PAT Pattern Option")]
        public void CopyVolatilePatternToMemory(string name)
        {
            SendCommand(":DIG" + m_Channel + ":COPY " + name);
        }

        [InstrumentOption("PAT Pattern Option")]
        public void DeletePattern(string name)
        {
            SendCommand(":DIG" + m_Channel + ":DEL " + name);
        }

        [InstrumentOption("PAT Pattern Option")]
        public int GetNumberOfFreePatternSlots()
        {
            return QueryInt("Number of free pattern slots", ":DIG" + m_Channel + ":NVOL:FREE?");
        }

        [InstrumentOption("PAT Pattern Option")]
        public int GetPatternLength(string name)
        {
            return QueryInt("Pattern Length", ":DIG" + m_Channel + ":LENG? " + name);
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SetNumberOfPatternLevels(int number)
        {
            SendCommand(":DIG" + m_Channel + ":NLEV " + number);
        }

        [InstrumentOption("PAT Pattern Option")]
        public int GetNumberOfPatternLevels()
        {
            return QueryInt("Number of Pattern Levels", ":DIG" + m_Channel + ":NLEV?");
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SetLoopIndex(int index)
        {
            SendCommand(":DIG" + m_Channel + ":LOFF " + index);
        }

        /// <summary>
        /// Joins the values with commas and drops the trailing comma. An empty array makes the
        /// length -1, which StringBuilder.ToString rejects with ArgumentOutOfRangeException.
        /// </summary>
        [InstrumentOption("PAT Pattern Option")]
        public void SetUserBitShape(double[] values)
        {
            StringBuilder sb = new StringBuilder();
            foreach (double v in values)
            {
                sb.Append(v + ",");
            }
            SendCommand(":DIG" + m_Channel + ":TRAN VOLATILE," + sb.ToString(0, sb.Length - 1));
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SetBitShapInterPolationState(bool state)
        {
            if (state)
                SendCommand(":DIG" + m_Channel + ":TRAN:INT ON");
            else
                SendCommand(":DIG" + m_Channel + ":TRAN:INT OFF");
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SelectBitShape(string name)
        {
            SendCommand(":DIG" + m_Channel + ":TRAN:SEL " + name);
        }

        [InstrumentOption("PAT Pattern Option")]
        public void CopyVolatileBitShapeToMemory(string name)
        {
            SendCommand(":DIG" + m_Channel + ":TRAN:COPY " + name);
        }

        [InstrumentOption("PAT Pattern Option")]
        public void DeleteBitShape(string name)
        {
            SendCommand(":DIG" + m_Channel + ":TRAN:DEL " + name);
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SetTriggerType(VFAg81150ATriggerTypeE mode)
        {
            switch (mode)
            {
                case VFAg81150ATriggerTypeE.Bit:
                    SendCommand(":DIG" + m_Channel + ":TRIG BIT");
                    break;
                case VFAg81150ATriggerTypeE.Block:
                    SendCommand(":DIG" + m_Channel + ":TRIG BLOCK");
                    break;
                case VFAg81150ATriggerTypeE.Block2:
                    SendCommand(":DIG" + m_Channel + ":TRIG BLOCK2");
                    break;
                default:
                    break;
            }
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SetPatternSourceInternalState(bool state)
        {
            if (state)
                SendCommand(":DIG" + m_Channel + ":SOUR INT");
            else
                SendCommand(":DIG" + m_Channel + ":SOUR EXT");
        }

        /// <summary>
        /// True selects the 5 V input range, false the 2.5 V range.
        /// </summary>
        [InstrumentOption("PAT Pattern Option")]
        public void SetExternalPatternRange5V(bool state)
        {
            if (state)
                SendCommand(":DIG" + m_Channel + ":EXT:RANG 5");
            else
                SendCommand(":DIG" + m_Channel + ":EXT:RANG 2.5");
        }

        [InstrumentOption("PAT Pattern Option")]
        public void SetExternalPatternImpedance(int ohm)
        {
            SendCommand(":DIG" + m_Channel + ":EXT:IMP " + ohm);
        }

        /// <summary>
        /// Sends the lower threshold before the upper threshold, as two separate commands.
        /// </summary>
        [InstrumentOption("PAT Pattern Option")]
        public void SetExternalPatternThresholds(double lower, double upper)
        {
            SendCommand(":DIG" + m_Channel + ":EXT:THR:LOW " + lower);
            SendCommand(":DIG" + m_Channel + ":EXT:THR:UPP " + upper);
        }

        /// <summary>
        /// True selects automatic sampling of the external pattern, false fixed sampling.
        /// </summary>
        [InstrumentOption("PAT Pattern Option")]
        public void SetExtenalSamplingAutomaticState(bool state)
        {
            if (state)
                SendCommand(":DIG" + m_Channel + ":EXT:SAMP AUT");
            else
                SendCommand(":DIG" + m_Channel + ":EXT:SAMP FIX");
        }

        /// <summary>
        /// The file name is sent in double quotes, and the target is always the volatile pattern.
        /// </summary>
        [InstrumentOption("PAT Pattern Option")]
        public void LoadPattern(string filename)
        {
            SendCommand(":MMEM:LOAD:PATT VOLATILE, \"" + filename + "\"");
        }

        [InstrumentOption("PAT Pattern Option")]
        public void LoadBitShape(string filename)
        {
            SendCommand(":MMEM:LOAD:TRAN VOLATILE, \"" + filename + "\"");
        }

        [InstrumentOption("PAT Pattern Option")]
        public void StorePattern(string filename)
        {
            SendCommand(":MMEM:STOR:PATT VOLATILE, \"" + filename + "\"");
        }

        [InstrumentOption("PAT Pattern Option")]
        public void StoreBitShape(string filename)
        {
            SendCommand(":MMEM:STOR:TRAN VOLATILE, \"" + filename + "\"");
        }
        #endregion

        #region IVFFunctionGenerator Members


        /// <summary>
        /// Without a suffix this sets the leading-edge transition time. The trailing edge uses the
        /// ":TRAiling" form below.
        /// </summary>
        public void SetLeadingEdgeTime(double time)
        {
            SendCommand(":PULS:TRAN" + m_Channel + " " + time);
        }

        public void SetTrailingEdgeTime(double time)
        {
            SendCommand(":PULS:TRAN" + m_Channel + ":TRAiling " + time);
        }

        /// <summary>
        /// Any other mode value leaves sMode empty, and the command is sent with no parameter.
        /// </summary>
        public void SetTrailingEdgeAutoMode(VFag81150ATrailingEdgeAutoModeE mode)
        {
            string sMode = "";
            switch (mode)
            {
                case VFag81150ATrailingEdgeAutoModeE.OFF:
                    sMode = "OFF";
                    break;
                case VFag81150ATrailingEdgeAutoModeE.ON:
                    sMode = "ON";
                    break;
                case VFag81150ATrailingEdgeAutoModeE.ONCE:
                    sMode = "ONCE";
                    break;
                default:
                    break;
            }
            SendCommand(":PULSe:TRANsition" + m_Channel + ":TRAiling:AUTO " + sMode);
        }


        #endregion

        #region IVFSequencing Members


        /// <summary>
        /// Only segment id 0 is accepted. Its data becomes the volatile user waveform through
        /// SetUserFunctionData, with the same ±1 to DAC-code scaling.
        /// </summary>
        public void SetSegment(int id, int length, int markerPos, int markerLength, float[] data)
        {
            if (id != 0)
                throw new Exception("only id 0 is supported.");
            SetUserFunctionData(data);
        }

        /// <summary>
        /// Same id rule and upload path as SetSegment.
        /// </summary>
        public void SetSegmentRepeated(int id, int markerPos, int markerLength, float[] data, int repetition)
        {
            if (id != 0)
                throw new Exception("only id 0 is supported.");
            SetUserFunctionData(data);
        }
        
        /// <summary>
        /// This and the remaining sequencing members always throw, so callers need to catch or
        /// avoid them on this channel.
        /// </summary>
        public void SetSubSegment(int id, int offset, int markerPos, int markerLength, float[] data)
        {
            // not supported
            throw new Exception("Not supported");
        }

        public void DeleteAllSegments()
        {
            // not supported
            throw new Exception("Not supported");
        }

        public void DeleteSegment(int id)
        {
            // not supported
            throw new Exception("Not supported");
        }

        public void SetSequence(TelbeRen.ValiFrame.Base.DataSequence sequence)
        {
            // not supported
            throw new Exception("Not supported");
        }

        #endregion

        #region IVFInstrument Members


        /// <summary>
        /// Always throws NotImplementedException.
        /// </summary>
        public bool GetOutputProtectionState()
        {
            // not supported
            throw new NotImplementedException("GetOutputProtectionActivated is not implemented");
        }

        #endregion

        #region IVFStimulus Members


        /// <summary>
        /// The termination getters and setters all throw NotImplementedException.
        /// </summary>
        public double GetTermination()
        {
            throw new NotImplementedException("GetTermination is not implemented");
        }

        public double GetMaxTermination()
        {
            throw new NotImplementedException("GetMaxTermination is not implemented");
        }

        public double GetMinTermination()
        {
            throw new NotImplementedException("GetMinTermination is not implemented");
        }

        public void SetTermination(double dcTermAmplitude)
        {
            throw new NotImplementedException("SetTermination is not implemented");
        }

        /// <summary>
        /// The three-argument overload always throws. The two-argument SetLevels is the one that
        /// sends commands.
        /// </summary>
        public void SetLevels(double amplitude, double offset, double termination)
        {
            throw new NotImplementedException("SetLevels with 3 parameters (amplitude, offset, termination) is not implemented");
        }

        /// <summary>
        /// These four-argument segment overloads throw NotImplementedException. Only the overloads
        /// with marker length accept data.
        /// </summary>
        public void SetSegment(int id, int length, int markerPos, float[] data)
        {
            throw new NotImplementedException("SetSegment with 4 parameters is not implemented");
        }

        public void SetSubSegment(int id, int offset, int markerPos, float[] data)
        {
            throw new NotImplementedException("SetSubSegment with 4 parameters is not implemented");
        }

		/// <summary>
		/// Always throws. SetDelay has no readback here.
		/// </summary>
		public double GetDelay()
		{
			throw new System.NotImplementedException();
		}
		#endregion
    }

}
