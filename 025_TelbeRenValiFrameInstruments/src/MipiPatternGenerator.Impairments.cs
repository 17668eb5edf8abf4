/*
 * Applies signal impairments and timing offsets on the MIPI pattern generator: HS disturbance bit
 * patterns, sinusoidal and random jitter, ISI filters, transition times, and clock/data skews and
 * delays. Some settings go straight to instruments (the arb, the clock and data signal generators,
 * the HS data and clock delay systems). Others are only stored in the per-generator
 * m_AwgChannelSettings entries and mirrored into m_Setting. Jitter amplitudes in UI become seconds
 * by dividing by the HS frequency, optionally pass through a calibration table, and are then
 * scaled to a modulation voltage. The AWG delay methods add a shared m_DefaultAwgDelay to each
 * channel's delay minus skew, and recompute that shared value whenever a channel leaves the 0..10
 * ns window.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        // set disturbance pattern for HS data transmission
        public void SetHsDisturbance(string channel, string init, string exit)
        {
            // Replace removes every "0x" in the string, not only a leading one, so the parser
            // receives bare hex digits.
            init = init.Replace("0x", "");
            exit = exit.Replace("0x", "");

            // The parser is only used for the hex-to-binary conversion below; its constructor
            // argument is passed unchanged.
            PatternParser p = new PatternParser(1);

            m_DisturbanceChannel = channel;
            // Each hex value becomes 8-bit binary groups, with bit order chosen by m_LsbFirst. Any
            // ", " separators in the parser output are removed, so the stored pattern is one
            // continuous string of bits.
            m_InitDisturbance = p.ConvertHexToBinary(m_LsbFirst, 8, init).Replace(", ", "");
            m_ExitDisturbance = p.ConvertHexToBinary(m_LsbFirst, 8, exit).Replace(", ", "");
            
            // The same channel and bit strings are copied into m_Setting so the stored setting
            // matches the working fields.
            m_Setting.DisturbanceChannel = channel;
            m_Setting.InitDisturbance = m_InitDisturbance;
            m_Setting.ExitDisturbance = m_ExitDisturbance;
        }

        /// <summary>
        /// Takes init and exit patterns that are already binary and stores them unchanged, with no
        /// prefix stripping or hex conversion. It writes the same six fields as SetHsDisturbance,
        /// so whichever of the two is called last wins.
        /// </summary>
        public void SetBinaryHsDisturbance(string channel, string init, string exit)
        {
            m_DisturbanceChannel = channel;
            m_InitDisturbance = init;
            m_ExitDisturbance = exit;

            m_Setting.DisturbanceChannel = channel;
            m_Setting.InitDisturbance = init;
            m_Setting.ExitDisturbance = exit;
        }

        /// <summary>
        /// Change AWG combine channels state, only for an 81150A setup.
        /// </summary>
        public void SetChannelAdd(bool p)
        {
            // Silently does nothing when there is no arb or when the arb is not a VFAg81150A.
            if (m_Arb != null)
            {
                if (m_Arb is VFAg81150A)
                {
                    ((VFAg81150A)m_Arb).CombineChannels(p);
                }
            }
        }

        /// <summary>
        /// Set sinus jitter through the external modulation input of the DCG
        /// </summary>
        /// <param name="isClock">True to set on clock generator, data if false</param>
        /// <param name="jAmplitude1">Amplitude UIpp</param>
        /// <param name="jFrequency1">Frequency Hz</param>
        public void SetSJThroughModulation(bool isClock, double jAmplitude1, double jFrequency1)
        {
            // Output is stopped before the generator is touched and restarted only after a fixed
            // 1000 ms pause. The stop, pause and restart happen even when no generator is changed,
            // for example when the needed generator is null.
            Stop();

            if (isClock)
            {
                if (m_ClockSignalGenerator != null)
                {
                    // The UIpp amplitude is scaled by HsBitMultiplicator before it is sent. For
                    // example, 0.2 UI with a multiplicator of 2 is sent as 0.4. The frequency is
                    // passed unchanged.
                    m_ClockSignalGenerator.SetSJitter(
                        jAmplitude1 * m_InstrumentParameter.HsBitMultiplicator, jFrequency1);
                }
            }
            else
            {
                // Save to assume that with Configuration == ConstClockConstDataAwgDelayLP, no data SignalGenerator is installed.
                if (m_DataSignalGenerator != null && Configuration != MipiParBERTConfigE.ConstClockConstDataAwgDelayLP)
                {
                    // The data path is skipped in the ConstClockConstDataAwgDelayLP configuration
                    // as well as when no data generator exists. In either case nothing is set, but
                    // the generator is still stopped and restarted.
                    m_DataSignalGenerator.SetSJitter(
                        jAmplitude1 * m_InstrumentParameter.HsBitMultiplicator, jFrequency1);
                }
            }

            System.Threading.Thread.Sleep(1000);
            Start();
        }

        /// <summary>
        /// Programs a two-component delay jitter: arb channel 0 carries the first component and arb
        /// channel 1 the second. The method throws unless an arb with at least two channels is
        /// present.
        /// </summary>
        public void SetDelayJitter(
            JitterE jitterType1, double amp1, double freq1,
            JitterE jitterType2, double amp2, double freq2)
        {
            // please check hardware setup before using this function.
            if (m_Arb == null || m_Arb.GetNumberOfChannels() < 2)
            {
                throw new Exception("Could not set two component delay jitter.");
            }

            IVFArbChannel channel = m_Arb.GetChannel(0);
            // Periodic jitter uses a sine at freq1. Any other type selects the modulated function,
            // and freq1 is not applied.
            if (jitterType1 == JitterE.Periodic)
            {
                channel.SetFunction(SignalFunctionE.Sine);
                channel.SetFrequency(freq1);
            }
            else
            {
                channel.SetFunction(SignalFunctionE.Modulated);
            }
            double tmp = amp1;
            // Amplitudes below 0.025 are treated as zero: the channel is put into zero-amplitude
            // mode at 120 MHz with amplitude 0, which overrides any frequency set just above. For
            // example, 0.02 gives no output, while 0.025 is passed through as is.
            if (tmp < 0.025)
            {
                channel.ForceAmplitudeToZeroMode = true;
                channel.SetFrequency(120.0E6);
                channel.SetAmplitude(0.0);
            }
            else
            {
                channel.SetAmplitude(tmp);
            }

            // The second component is programmed on channel 1 with exactly the same rules as
            // channel 0.
            channel = m_Arb.GetChannel(1);
            if (jitterType2 == JitterE.Periodic)
            {
                channel.SetFunction(SignalFunctionE.Sine);
                channel.SetFrequency(freq2);
            }
            else
            {
                channel.SetFunction(SignalFunctionE.Modulated);
            }
            tmp = amp2;
            if (tmp < 0.025)
            {
                channel.ForceAmplitudeToZeroMode = true;
                channel.SetFrequency(120.0E6);
                channel.SetAmplitude(0.0);
            }
            else
            {
                channel.SetAmplitude(tmp);
            }
        }

        /// <summary>
        /// Switches the delay control input on every HS data port and on port 1 of the clock
        /// system. Disabling always writes false. Enabling first reads the state and writes true
        /// only where the input is currently off. Each system is skipped when it is null.
        /// </summary>
        public void EnableDelayJitter(bool enable)
        {
            if (m_HsDataSystem != null)
            {
                // Ports are numbered from 1 up to and including GetNumberOfDataPorts().
                for (int i = 1; i <= m_HsDataSystem.GetNumberOfDataPorts(); i++)
                {
                    if (!enable)
                    {
                        m_HsDataSystem.SetDelayControlInputState(i, false);
                    }
                    else if (enable && (!m_HsDataSystem.GetDelayControlInputState(i)))
                    {
                        m_HsDataSystem.SetDelayControlInputState(i, true);
                    }
                }
            }

            if (m_ClockSystem != null)
            {
                // Only port 1 of the clock system is switched.
                if (!enable)
                {
                    m_ClockSystem.SetDelayControlInputState(1, false);
                }
                else if (enable && (!m_ClockSystem.GetDelayControlInputState(1)))
                {
                    m_ClockSystem.SetDelayControlInputState(1, true);
                }
            }
        }

        /// <summary>
        /// Set sinus jitter in UI on the given channel.
        /// </summary>
        public void SetSJAwg(bool UseCalibratedValues, string channel, double amplitudeUI, double jFrequency)
        {
            // Does not program hardware directly; it only updates m_AwgChannelSettings. Every
            // channel is first reset to zero SJ at jFrequency, then only the generators mapped to
            // channel get the amplitude. As a result, at most the requested channel carries SJ
            // after the call.
            double amplitude = amplitudeUI;
            if (UseCalibratedValues)
            {
                // tabellenaufruf 
                if (m_SJCalibrationSingleLane[0].CountInitial == 2)
                {
                    throw new Exception("No SJ calibration data available.");
                }
                // The UI amplitude is turned into seconds for the table lookup, for example 0.1 UI
                // at an HS frequency of 1e9 gives 1e-10. If the lookup fails, a critical message
                // is logged and the code carries on with whatever value GetInitialX wrote to
                // amplitude.
                if (!m_SJCalibrationSingleLane[0].GetInitialX(
                    (amplitudeUI / m_MipiTimings.HsFrequency), out amplitude))
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Can't load valid jitter calibration data");
                }

                // Multiplying by the HS frequency converts the calibrated time back into UI,
                // matching what SetSJ receives in the uncalibrated case.
                amplitude = amplitude * m_MipiTimings.HsFrequency;
            }
            // get actual settings of all AWG channels.
            int i;
            // Every channel keeps the requested frequency but gets zero amplitude, so SJ set on
            // earlier calls for other channels is cleared.
            for (i = 0; i < m_AwgChannelSettings.Count; i++)
            {
                m_AwgChannelSettings[i].SetSJ(0.0, jFrequency);
            }
            // ... and set the requested parameter to corresponding AWGs
            int[] generator = GetAwgGenerators(channel);
            for (int j = 0; j < generator.Length; j++)
            {
                m_AwgChannelSettings[generator[j]].SetSJ(amplitude, jFrequency);
            }
        }

        /// <summary>
        /// Set random jitter on given channel through the AWG.
        /// </summary>
        public void SetRJAwg(bool UseCalibratedValues, string channel, double amplitudeUIrms)
        {
            // Calibrated random jitter always throws NotSupportedException. The uncalibrated
            // branch uses the same zero-everything-then-set pattern as SetSJAwg.
            if (UseCalibratedValues)
            {
                throw new NotSupportedException("RJ Calibration not implemented");
            }
            else
            {
                // get actual settings of all AWG channels.
                int x;
                for (x = 0; x < m_AwgChannelSettings.Count; x++)
                {
                    // RJ from earlier calls is cleared on every channel before the requested
                    // generators get the new RMS value.
                    m_AwgChannelSettings[x].SetRJ(0.0);
                }
                // ... and set the requested parameter to corresponding AWGs
                int[] generator = GetAwgGenerators(channel);
                for (int i = 0; i < generator.Length; i++)
                {
                    m_AwgChannelSettings[generator[i]].SetRJ(amplitudeUIrms);
                }
            }

        }

        /// <summary>
        /// Set ISI on the given channels through the AWG.
        /// </summary>
        public void SetIsi(string path, double attenuation, double skale)
        {
            // A null or empty path passes a null filter to every channel setting. Otherwise the
            // file is read and the attenuation and skale arguments are written to the filter's
            // "Scaling factor" and "Time Scaling" parameters.
            SparamFilter sFilter;
            if (path == null || path == "")
            {
                sFilter = null;
            }
            else
            {
                sFilter = new SparamFilter();
                sFilter.ReadFile(path);
                sFilter.SetParameter("Scaling factor", attenuation);
                sFilter.SetParameter("Time Scaling", skale);
            }
            int x;
            // Every AWG channel setting receives the same filter instance, whatever channels the
            // caller has in mind.
            for (x = 0; x < m_AwgChannelSettings.Count; x++)
            {
                    m_AwgChannelSettings[x].SetIsi(sFilter);
            }
        }

        /// <summary>
        /// Chooses one delay-modulation source. With a connected HS data system in the
        /// ClockDataAwgDelay configuration, the data signal generator gets the voltage and the
        /// method returns without touching the arb. Otherwise an arb, if present, gets it on
        /// channel 0, and also on channel 1 when it has exactly two channels. With neither source
        /// available, nothing happens.
        /// </summary>
        public void SetSJThroughDelay(bool useCalibration, int testedChannel, double jAmplitude1,
                                      double jFrequency1, double attenuationFactor = 6.0)
        {
            // There are setups that are only fitted with an ArbConvertor (and an LPF), so
            // the HSDataGenerator is also connected to the delay Ctrl. This setup uses
            // much faster/wider Arbs for the delay modulation.
            // We also have to setup a jitter on SelectIsiThroughDelay == false, as of the missing
            // AWG
            if (m_HsDataSystem != null && m_HsDataSystem.Connected &&
                Configuration == MipiParBERTConfigE.ClockDataAwgDelay)
            {
                // The UI amplitude becomes a modulation voltage through ConvertSJAmplitude, which
                // includes calibration or attenuation and the 1.5 V clip.
                double delayModulationAmplitude = ConvertSJAmplitude(useCalibration,
                    testedChannel, jAmplitude1, jFrequency1, attenuationFactor);

                m_DataSignalGenerator.SetAmplitude(delayModulationAmplitude);
                m_DataSignalGenerator.SetFrequency(jFrequency1);

                return;
            }

            if (m_Arb != null)
            {
                double delayModulationAmplitude = ConvertSJAmplitude(useCalibration,
                    testedChannel, jAmplitude1, jFrequency1, attenuationFactor);

                // Voltages below 0.025 put the channel into zero-amplitude mode at 120 MHz, but
                // the output is still switched on.
                if (delayModulationAmplitude < 0.025)
                {
                    m_Arb.GetChannel(0).ForceAmplitudeToZeroMode = true;
                    m_Arb.GetChannel(0).SetFrequency(120.0E6);
                    m_Arb.GetChannel(0).SetAmplitude(0.0);
                    m_Arb.GetChannel(0).SetOutput(true);

                    // The second channel is mirrored only when the arb reports exactly two
                    // channels.
                    if (m_Arb.GetNumberOfChannels() == 2)
                    {
                        m_Arb.GetChannel(1).ForceAmplitudeToZeroMode = true;
                        m_Arb.GetChannel(1).SetAmplitude(0.0);
                        m_Arb.GetChannel(1).SetFrequency(120.0E6);
                        m_Arb.GetChannel(1).SetOutput(true);
                    }
                }
                else
                {
                    // A sine is used here regardless of jitter type, at the requested SJ frequency
                    // and with the same amplitude on both channels.
                    m_Arb.GetChannel(0).SetFunction(SignalFunctionE.Sine);
                    m_Arb.GetChannel(0).SetAmplitude(delayModulationAmplitude);
                    m_Arb.GetChannel(0).SetFrequency(jFrequency1);
                    m_Arb.GetChannel(0).SetOutput(true);
                    
                    if (m_Arb.GetNumberOfChannels() == 2)
                    {
                        m_Arb.GetChannel(1).SetFunction(SignalFunctionE.Sine);
                        m_Arb.GetChannel(1).SetAmplitude(delayModulationAmplitude);
                        m_Arb.GetChannel(1).SetFrequency(jFrequency1);
                        m_Arb.GetChannel(1).SetOutput(true);
                    }
                }
            }
        }

        /// <summary>
        /// Converts a UI jitter amplitude into a delay-modulation voltage. The steps are: UI to
        /// seconds, an optional calibration lookup, seconds to volts by the configuration's delay
        /// sensitivity, a clip at 1.5 V, and finally multiplication by a linear attenuation factor.
        /// </summary>
        public double ConvertSJAmplitude(bool useCalibration, int testedChannel,
                                         double amplitudeUI, double jFrequency, 
                                         double attenuationFactor)
        {
            // calculate the volt amount for the delay modulation signal.
            // convert the amplitudeUI in time value and do a table search
            // for the amplitude voltage.
            double amp = amplitudeUI / m_MipiTimings.HsFrequency;

            double voltage = 0.0;
            // This stays at 1 (no scaling) when calibration is requested but no usable table is
            // found, so then only the time-to-volt conversion applies.
            double directDelayAttenuation = 1.0;

            if (useCalibration)
            {
                // Data or All channels use the all-lanes table when it has more than two entries.
                // Any other case, including Data when that table is unusable, falls back to the
                // single-lane table.
                if ((((MipiChannelE)testedChannel).ToString().Equals("Data")
                    || ((MipiChannelE)testedChannel).ToString().Equals("All"))
                    && m_SJCalibrationAllLanes != null && m_SJCalibrationAllLanes[0].CountInitial > 2)
                {
                    // The lookup replaces amp, in seconds, with the calibrated time. If it fails,
                    // a critical message is logged and the value written to amp is used anyway.
                    if (!m_SJCalibrationAllLanes[0].GetInitialX(amp,
                        out amp))
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Wrong SJ calibration data, please rerun calibration");
                    }

                    // The calibration stores an attenuation in dB. Quote characters are removed
                    // and the value is converted to a linear voltage factor of 10^(dB/20), for
                    // example 6 dB gives about 1.995.
                    VFString atten = m_SJCalibrationAllLanes[0].GetParameter("Attenuation");
                    if (atten != null && atten.Value != "")
                    {
                        VFValue a = new VFValue(atten.Value.Replace("'", ""));
                        // dB to decimal
                        directDelayAttenuation = Math.Pow(10.0, a.Value / 20.0);
                    }
                    else
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Could not read attenuation data from SJ calibration, please rerun calibration");
                    }
                }
                else if (m_SJCalibrationSingleLane != null && m_SJCalibrationSingleLane[0].CountInitial > 2)
                {
                    if (!m_SJCalibrationSingleLane[0].GetInitialX(amp,
                        out amp))
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,
                            "Wrong SJ calibration data, please rerun calibration");
                    }
                    // some old cal data (summer 2009) has no attenuation value, so eventually switch on here.
                    if (!m_SwitchAvailable)
                    {
                        directDelayAttenuation = 2;
                    }
                }
            }
            else
            {
                // Without calibration, attenuationFactor is taken as dB; the default of 6 gives a
                // factor of about 1.995.
                directDelayAttenuation = Math.Pow(10, attenuationFactor / 20);
            }

            // convert time to voltage value for the delay modulation signal.
            if (Configuration == MipiParBERTConfigE.ClockDataAwgDelay)
            {
                // The sensitivity is 400 ps per volt in ClockDataAwgDelay and 500 ps per volt
                // otherwise. For example, 0.2 UI at an HS frequency of 2e9 is 1e-10 s, which gives
                // 0.25 V or 0.2 V respectively.
                voltage = amp / 4E-10;
            }
            else
            {
                voltage = amp / 5E-10;
            }

            // The clip is applied before attenuation, so the largest value returned is 1.5 V times
            // the factor, about 2.99 V at 6 dB.
            if (voltage > 1.5)
            {
                voltage = 1.5;
                VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Invalid jitter amplitude,clipped");
            }
            voltage *= directDelayAttenuation;

            // In ClockDataAwgDelay the result is never zero or negative; a zero amplitude returns
            // 0.001 instead.
            if ((Configuration == MipiParBERTConfigE.ClockDataAwgDelay) && voltage <= 0.0)
            {
                voltage = 1E-3;
            }
            return voltage;
        }

        /// <summary>
        /// Sets one delay-jitter channel. The arb is used when m_DelayJitterSourceIsArb is set or
        /// when channel is above 0, and it returns silently if the arb is missing or has too few
        /// channels. Otherwise an ESG is used: the clock generator in EsgClockAwgData, or else the
        /// data generator. It throws when that generator is missing, and in this path the jitter
        /// type is ignored and the amplitude is sent unchanged.
        /// </summary>
        public void SetDelayJitter(int channel, JitterE jitterType,
                                   double amplitude, double frequency)
        {
            // if no SelectIsiThroughDelay was set, the delay is set in this fast AWG.
            // this option was set because with a 300ps delay max a SJ of 0.3UI can
            // be set @ 4Gbps.
            if (m_DelayJitterSourceIsArb || channel > 0)
            {
                // Single instrument handling
                if ((m_Arb != null) && (m_Arb.GetNumberOfChannels() > channel))
                {
                    IVFArbChannel c = m_Arb.GetChannel(channel);
                    if (jitterType == JitterE.Periodic)
                    {
                        c.SetFunction(SignalFunctionE.Sine);
                        c.SetFrequency(frequency);
                    }
                    else
                    {
                        c.SetFunction(SignalFunctionE.Modulated);
                    }
                    double tmp = amplitude;
                    // This uses the same below-0.025 zero-amplitude rule at 120 MHz as the
                    // two-component overload.
                    if (tmp < 0.025)
                    {
                        c.ForceAmplitudeToZeroMode = true;
                        c.SetFrequency(120.0E6);
                        c.SetAmplitude(0.0);
                    }
                    else
                    {
                        c.SetAmplitude(tmp);
                    }
                }
                return;
            }

            // the esg is now used for delay modulation.
            if (Configuration == MipiParBERTConfigE.EsgClockAwgData)
            {
                if (m_ClockSignalGenerator == null)
                {
                    throw new Exception("Could not set delay jitter. No ESG found.");
                }
                m_ClockSignalGenerator.SetFrequency(frequency);
                m_ClockSignalGenerator.SetAmplitude(amplitude);
            }
            else
            {
                if (m_DataSignalGenerator == null)
                {
                    throw new Exception("Could not set delay jitter. No ESG found.");
                }
                m_DataSignalGenerator.SetFrequency(frequency);
                m_DataSignalGenerator.SetAmplitude(amplitude);
            }
        }

        public void SetVariableISI(double valuePercent)
        {
            // Ignored silently unless variable ISI is in use.
            if (m_UseVariableISI)
            {
                m_VariableISI.SetIsi(valuePercent);
            }
        }

        public void SetIsiChannelAndSkew(double skew, string channel)
        {
            // Only stores the channel and skew; no instrument is programmed here.
            m_IsiSkewChannel = channel;
            m_IsiSkew = skew;
        }

        public double GetMaxDelayJitter(double jitterFrequency)
        {
            // Returns the largest delay jitter in UI: 220 ps in ClockDataAwgDelay, 550 ps
            // otherwise, multiplied by the HS frequency. For example, at 2e9 this gives 0.44 UI or
            // 1.1 UI.
            if (Configuration == MipiParBERTConfigE.ClockDataAwgDelay)
            {
                return 2.2E-10 * m_InstrumentParameter.HsFrequency;
            }
            return 5.5E-10 * m_InstrumentParameter.HsFrequency;
        }

        public double TransitionTime
        {
            // Setting the value stores it, mirrors it into m_Setting.SpikeRiseTime, and then calls
            // ProgramTransitionTime, which applies it. The order means ProgramTransitionTime
            // already sees the new value.
            set
            {
                m_SpikeCalParameter = value;
                m_Setting.SpikeRiseTime = m_SpikeCalParameter;
                ProgramTransitionTime();
            }
            get { return m_SpikeCalParameter; }
        }

        /// <summary>
        /// Set transition time of all awgs with one call.
        /// </summary>
        public void SetHsTransitionTime(double ttime)
        {
            // Outside AWG mode this is a silent no-op; in AWG mode a null settings list throws.
            // The value is only stored in every channel setting.
            if (!m_AwgMode)
            {
                return;
            }
            if (m_AwgChannelSettings == null)
            {
                throw new Exception("The AWGChannelSettings is null!");
            }
            for (int i = 0; i < m_AwgChannelSettings.Count; i++)
            {
                m_AwgChannelSettings[i].HsTransitionTime = ttime;
            }
        }

        /// <summary>
        /// Set transition time of all awgs with one call.
        /// </summary>
        public void SetLpTransitionTime(double ttime)
        {
            // This follows the same rules as SetHsTransitionTime, but for the LP transition time.
            if (!m_AwgMode)
            {
                return;
            }
            if (m_AwgChannelSettings == null)
            {
                throw new Exception("The AWGChannelSettings is null!");
            }
            for (int i = 0; i < m_AwgChannelSettings.Count; i++)
            {
                m_AwgChannelSettings[i].LpTransitionTime = ttime;
            }
        }

        /// <summary>
        /// Set transition time of one AWGs with one call. THe AWG is addressed by
        /// its order number as configured at the beginning of the program.
        /// </summary>
        public void SetGeneratorHsTransitionTime(int generatorNo, double ttime)
        {
            if (!m_AwgMode)
            {
                return;
            }
            // generatorNo is used directly as the index into m_AwgChannelSettings, the flat order
            // of all AWG generators.
            m_AwgChannelSettings[generatorNo].HsTransitionTime = ttime;
        }

        /// <summary>
        /// Set transition time of one AWGs with one call. THe AWG is addressed by
        /// its order number as configured at the beginning of the program.
        /// </summary>
        public void SetGeneratorLpTransitionTime(int generatorNo, double ttime)
        {
            if (!m_AwgMode)
            {
                return;
            }
            m_AwgChannelSettings[generatorNo].LpTransitionTime = ttime;
        }

        public void SetClockDataDelays(double[] delay)
        {
            // This only works in AWG mode and needs exactly one delay per data channel. The clock
            // is always reset to 0 first, and delay[i] goes to "Data" + i.
            if (!m_AwgMode)
            {
                throw new Exception("This method is only suitable for an AWG setup.");
            }
            if (delay == null || delay.Length != m_Channels)
            {
                throw new Exception("Number of skews does not match with number of channels.");
            }
            SetDelay("Clock", 0.0);
            for (int i = 0; i < delay.Length; i++)
            {
                SetDelay("Data" + i, delay[i]);
            }
        }

        /// <summary>
        /// Sets crosstalk delays on the delay systems and returns false when a required system is
        /// missing. A negative skew is turned into an extra delay (percdelay) on the clock and on
        /// notSkewedChannel, and the other data channels get no skew. For example, skew = -1e-10
        /// gives the clock and notSkewedChannel hsDelay + 1e-10 and the others hsDelay. A positive
        /// skew instead adds skew to every data channel except notSkewedChannel.
        /// </summary>
        public bool SetXTalkDelay(string notSkewedChannel, double hsDelay, double skew)
        {
            double skew1 = skew;
            double percdelay = 0.0;
            if (skew < 0.0)
            {
                skew1 = 0.0;
                percdelay = -skew;
            }

            // In the single-system layout port 1 is the clock and ports 2..m_Channels+1 are
            // Data0..Data(m_Channels-1). The second delay index is written only when no switch is
            // available.
            if (SingleHsSystem) // Only one port for all channels avaiable
            {
                if (m_HsDataSystem != null)
                {
                    // The clock-data compensation always enters as a non-negative addition: on the
                    // clock port when positive, or negated onto every data port when zero or
                    // negative.
                    if (m_InstrumentParameter.ClockDataSkew > 0.0)
                    {
                        SetDelay(m_HsDataSystem, 1, 1, 0.0, 
                            percdelay + hsDelay + m_InstrumentParameter.ClockDataSkew);
                        if (!m_SwitchAvailable)
                        {
                            SetDelay(m_HsDataSystem, 1, 2, 0.0, 
                                percdelay + hsDelay + m_InstrumentParameter.ClockDataSkew);
                        }

                        for (int i = 1; i <= m_Channels; i++)
                        {
                            // Port i + 1 belongs to "Data" + (i - 1), so the comparison finds the
                            // one channel that is left unskewed.
                            if (!notSkewedChannel.Equals("Data" + (i - 1)))
                            {
                                SetDelay(m_HsDataSystem, 1 + i, 1, 0.0, skew1 + hsDelay);
                                if (!m_SwitchAvailable)
                                {
                                    SetDelay(m_HsDataSystem, 1 + i, 2, 0.0, skew1 + hsDelay);
                                }
                            }
                            else
                            {
                                SetDelay(m_HsDataSystem, 1 + i, 1, 0.0, percdelay + hsDelay);
                                if (!m_SwitchAvailable)
                                {
                                    SetDelay(m_HsDataSystem, 1 + i, 2, 0.0, percdelay + hsDelay);
                                }
                            }
                        }
                    }
                    else
                    {
                        SetDelay(m_HsDataSystem, 1, 1, 0.0, percdelay + hsDelay);
                        for (int j = 1; j <= m_Channels; j++)
                        {
                            if (!notSkewedChannel.Equals("Data" + (j - 1)))
                            {
                                SetDelay(m_HsDataSystem, j + 1, 1, 0.0, skew1 + hsDelay + -1.0 * m_InstrumentParameter.ClockDataSkew);
                                if (!m_SwitchAvailable)
                                {
                                    SetDelay(m_HsDataSystem, 1 + j, 2, 0.0, skew1 + hsDelay + -1.0 * m_InstrumentParameter.ClockDataSkew);
                                }
                            }
                            else
                            {
                                SetDelay(m_HsDataSystem, j + 1, 1, 0.0,
                                         percdelay + hsDelay + -1.0 * m_InstrumentParameter.ClockDataSkew);
                                if (!m_SwitchAvailable)
                                {
                                    SetDelay(m_HsDataSystem, 1 + j, 2, 0.0,
                                         percdelay + hsDelay + -1.0 * m_InstrumentParameter.ClockDataSkew);
                                }
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Independent HS Channels
                if (m_HsDataSystem != null)
                {
                    // In the independent layout data ports start at 1. Data delays are written
                    // before the clock system is checked, so a false return from a missing clock
                    // system comes after the data ports were already set.
                    for (int k = 1; k <= m_Channels; k++)
                    {
                        if (!notSkewedChannel.Equals("Data" + (k - 1)))
                        {
                            SetDelay(m_HsDataSystem, k, 1, 0.0, skew1 + hsDelay);
                            if (!m_SwitchAvailable)
                            {
                                SetDelay(m_HsDataSystem, k, 2, 0.0, skew1 + hsDelay);
                            }
                        }
                        else
                        {
                            SetDelay(m_HsDataSystem, k, 1, 0.0, percdelay + hsDelay);
                            if (!m_SwitchAvailable)
                            {
                                SetDelay(m_HsDataSystem, k, 2, 0.0, percdelay + hsDelay);
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }

                if (m_ClockSystem != null)
                {
                    // Here ClockDataSkew is added to the clock with its sign, unlike the
                    // single-system branch.
                    SetDelay(m_ClockSystem, 1, 1, 0.0, percdelay + hsDelay + m_InstrumentParameter.ClockDataSkew);
                    if (!m_SwitchAvailable)
                    {
                        SetDelay(m_ClockSystem, 1, 2, 0.0, percdelay + hsDelay + m_InstrumentParameter.ClockDataSkew);
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public Boolean SetClockDataSkewDelay(string skewedChannel, double skew)
        {
            // Uses the currently stored ClockDataSkew; the three-argument overload does the work
            // and also rejects AWG mode.
            if (m_AwgMode)
            {
                throw new Exception("not supported for AWG.");
            }
            return SetClockDataSkewDelay(skewedChannel, skew, m_InstrumentParameter.ClockDataSkew);
        }

        public Boolean SetClockDataSkewDelay(string skewedChannel, double skew, double clockDataSkew)
        {
            if (m_AwgMode)
            {
                throw new Exception("not supported for AWG.");
            }

            // Overwrites the stored compensation, so later calls to the two-argument overload and
            // to SetXTalkDelay use this value.
            m_InstrumentParameter.ClockDataSkew = clockDataSkew;

            if (SingleHsSystem) // Only one port for all channels avaiable
            {
                if (m_HsDataSystem != null)
                {
                    // When "Clock" is the skewed channel, the skew is added on top of the clock
                    // compensation. Otherwise the clock gets the compensation only, the named data
                    // port gets -skew, and all others get 0. For example, skew 5e-11 on "Data1"
                    // puts -5e-11 on port 3.
                    if (skewedChannel.Equals("Clock"))
                    {
                        SetDelay(m_HsDataSystem, 1, 1, 0.0, m_InstrumentParameter.ClockDataSkew + skew);
                        if (!m_SwitchAvailable)
                        {
                            SetDelay(m_HsDataSystem, 1, 2, 0.0, m_InstrumentParameter.ClockDataSkew + skew);
                        }
                    }
                    else
                    {
                        SetDelay(m_HsDataSystem, 1, 1, 0.0, (m_InstrumentParameter.ClockDataSkew));
                        if (!m_SwitchAvailable)
                        {
                            SetDelay(m_HsDataSystem, 1, 2, 0.0, (m_InstrumentParameter.ClockDataSkew));
                        }
                    }
                    for (int i = 1; i <= m_Channels; i++)
                    {
                        if (skewedChannel.Equals("Data" + (i - 1)))
                        {
                            SetDelay(m_HsDataSystem, 1 + i, 1, 0.0, -skew);
                            if (!m_SwitchAvailable)
                            {
                                SetDelay(m_HsDataSystem, 1 + i, 2, 0.0, -skew);
                            }
                        }
                        else
                        {
                            SetDelay(m_HsDataSystem, 1 + i, 1, 0.0, 0.0);
                            if (!m_SwitchAvailable)
                            {
                                SetDelay(m_HsDataSystem, 1 + i, 2, 0.0, 0.0);
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Independent clock channel
                if (m_ClockSystem != null)
                {
                    // Only port numbers 1..BusLayout.ActiveBusses of the clock system are written.
                    // A missing clock system does not make this branch return false; only a
                    // missing data system does.
                    if (skewedChannel.Equals("Clock"))
                    {
                        for (int i = 1; i <= BusLayout.ActiveBusses; i++)
                        {
                            SetDelay(m_ClockSystem, i, 1, 0.0, m_InstrumentParameter.ClockDataSkew + skew);
                            if (!m_SwitchAvailable)
                            {
                                SetDelay(m_ClockSystem, i, 2, 0.0, m_InstrumentParameter.ClockDataSkew + skew);
                            }
                        }
                    }
                    else if (skewedChannel.StartsWith("Clock"))
                    {
                        // Names such as "Clock1" are rejected with a log entry. The clock ports
                        // are left unchanged, but the data ports below are still written.
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Can't skew individual clock channels");
                    }
                    else
                    {
                        for (int i = 1; i <= BusLayout.ActiveBusses; i++)
                        {
                            SetDelay(m_ClockSystem, i, 1, 0.0, m_InstrumentParameter.ClockDataSkew);
                            if (!m_SwitchAvailable)
                            {
                                SetDelay(m_ClockSystem, i, 2, 0.0, m_InstrumentParameter.ClockDataSkew);
                            }
                        }
                    }
                }

                if (m_HsDataSystem != null)
                {
                    // LP + Full Data Delay
                    // In this measurement setup, the both LP high states need a 400ns delay
                    // compared to the HS transmission.
                    double percLpDelay = 0.0;
                    if (Configuration == MipiParBERTConfigE.ConstClockConstDataAwgDelayLP)
                    {
                        percLpDelay = 400.0E-9;
                    }

                    // Data ports 1..m_Channels each get the LP offset; the named channel
                    // additionally gets -skew.
                    for (int i = 1; i <= m_Channels; i++)
                    {
                        if (skewedChannel.Equals("Data" + (i - 1)))
                        {
                            SetDelay(m_HsDataSystem, i, 1, 0.0, percLpDelay + -skew);
                            if (!m_SwitchAvailable)
                            {
                                SetDelay(m_HsDataSystem, i, 2, 0.0, percLpDelay + -skew);
                            }
                        }
                        else
                        {
                            SetDelay(m_HsDataSystem, i, 1, 0.0, percLpDelay);
                            if (!m_SwitchAvailable)
                            {
                                SetDelay(m_HsDataSystem, i, 2, 0.0, percLpDelay);
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public void SetSkew(int generatorNo, double skew)
        {
            // Keeps the generator's current delay and changes only its skew.
            if (generatorNo > m_AwgChannelSettings.Count)
            {
                throw new Exception("SetSkew: Generator Index out of range.");
            }
            CheckAndSetAwgSkewDelay(generatorNo, m_AwgChannelSettings[generatorNo].Delay, skew);
        }

        /// <summary>
        /// Set the delay and skew for the generator channel genernatorNo. Also it
        /// checks whether the resulting additional delay would be less the minimum to be set as
        /// specified in the instruments datasheet or differs to much from the other channel settings
        /// which would result in individual delay values for each awg that would to be >10ns
        /// in the sum of all delay paramters. If so, a common default delay for all awgs
        /// is re-calculated and all awg delays are set accordingly.
        /// Only for awgs supporting this functionallity.
        /// </summary>
        /// <param name="generatorNo"></param>
        /// <param name="delay"></param>
        /// <param name="skew"></param>
        private void CheckAndSetAwgSkewDelay(int generatorNo, double delay, double skew)
        {
            // Maps the flat generator index onto an AWG and its channel by adding up channel
            // counts. For example, with two 2-channel AWGs, generatorNo 3 gives num 1 and subNo 1.
            // The new delay and skew are always stored, but hardware is only written when the
            // first AWG is an M8190A.
            if (generatorNo > m_AwgChannelSettings.Count)
            {
                throw new Exception("SetSkew: Generator Index out of range.");
            }
            int num;
            int subNo = -1;
            int generatorStart = 0;
            for (num = 0; num < m_Awgs.Length; num++)
            {
                if (m_Awgs[num].GetNumberOfChannels() + generatorStart > generatorNo)
                {
                    subNo = generatorNo - generatorStart;
                    break;
                }
                generatorStart += m_Awgs[num].GetNumberOfChannels();
            }

            if (subNo < 0)
            {
                throw new Exception("CheckAndSetAwgSkewDelay: Skew or delay index out of range.");
            }

            // These values are stored before the range checks, so they remain in the settings even
            // when the method later throws.
            m_AwgChannelSettings[generatorNo].SetDelay(delay);
            m_AwgChannelSettings[generatorNo].SetSkew(skew);

            if (m_Awgs[0] is VFAgM8190A)
            {

                double tmp;
                for (int i = 0; i < m_AwgChannelSettings.Count; i++)
                {
                    // sum up the delay value for this channels output
                    tmp = m_DefaultAwgDelay - m_AwgChannelSettings[i].Skew + m_AwgChannelSettings[i].Delay;
                    // Generators 0 and 1 also carry ClockDataSkew, both here and in every other
                    // delay sum in this file.
                    if (i < 2)
                    {
                        tmp = tmp + m_InstrumentParameter.ClockDataSkew;
                    }

                    // check this delay to be more than 10ns and more than the minimum
                    // delay defined by hardware (min 0)
                    if (tmp < 0.0 || tmp > 10E-9)
                    {
                        // re-calculate m_DefaultAwgDelay
                        double maximum = 1000.0, minimum = -1000.0;
                        for (int j = 0; j < m_AwgChannelSettings.Count; j++)
                        {
                            double tmp2 = -m_AwgChannelSettings[j].Skew + m_AwgChannelSettings[j].Delay;
                            if (j < 2)
                            {
                                tmp2 = tmp2 + m_InstrumentParameter.ClockDataSkew;
                            }
                            if (tmp2 < maximum)
                            {
                                maximum = tmp2;
                            }
                            if (tmp2 > minimum)
                            {
                                minimum = tmp2;
                            }
                        }
                        // A spread above 10 ns cannot be fitted into the window, so the method
                        // throws.
                        if ((minimum - maximum) > 10.0E-9)
                        {
                            throw new Exception("CheckAndSetAwgSkewDelay: Skew + Delay out of range");
                        }

                        // This centres all channel totals within 0..10 ns. For example, a smallest
                        // value of 1 ns and a largest of 3 ns give a default of 3 ns, so the
                        // totals become 4 ns and 6 ns around the 5 ns midpoint.
                        m_DefaultAwgDelay = (10.0E-9 - minimum - maximum) / 2.0;

                        // ok, we have defaultDelay and skew and all delays...
                        // set them.
                        SetAllAwgDelays();
                        return;
                    }
                }
                // the code below only is reached, when we don't have to re-calculate the m_defaultAwgDelay
                tmp = m_DefaultAwgDelay - m_AwgChannelSettings[generatorNo].Skew + m_AwgChannelSettings[generatorNo].Delay;
                if (generatorNo < 2)
                {
                    tmp = tmp + m_InstrumentParameter.ClockDataSkew;
                }
                m_Awgs[num].GetChannel(subNo).SetDelay(tmp);
                m_AwgChannelSettings[generatorNo].HwSkew = -m_AwgChannelSettings[generatorNo].Skew +
                                                           m_AwgChannelSettings[generatorNo].Delay;
            }
        }

        /// <summary>
        /// Recalculate the delays and store the values as computed in the M8195A channels as well
        /// as the AwgChannelSettings. Only to be called when all parameters are defined in the channels
        /// (only called for MIPI ST test).
        /// </summary>
        public bool RecalculatAndSetM8195ADelays()
        {
            // Recomputes every AWG delay from the stored settings and returns false if any
            // channel's delay could not be placed within the hardware limits. The limits are fixed
            // at 0..10 ns for an M8190A, or read from the first M8195A channel, skipping a leading
            // M8197A. The default delay is set to their midpoint, per-AWG common delays are
            // derived, and the remaining part goes to each channel.
            bool ret = true;
            double min = 0.0, max = 0.0;
            if (m_Awgs[0] is VFAgM8190A)
            {
                // limits for M8190A
                min = 0.0;
                max = 10E-9;
            }
            else
            {
                int awgIndex = 0;
                if (m_Awgs[awgIndex] is VFAgM8197A)
                {
                    awgIndex++;
                }
                // limits for M8195A the interval set in the driver.
                VFAgM8195AChannel c = (VFAgM8195AChannel)m_Awgs[awgIndex].GetChannel(0);
                c.GetDelayLimits(out min, out max);
            }

            // find the middle of the delay range
            m_DefaultAwgDelay = (min + max) / 2.0;

            // the externally/individually settable delays
            List<List<double>> dList = new List<List<double>>();
            // the externally set delays for each of the M8195A
            double[] dExtList = new double[m_Awgs.Length];

            // create the table
            for (int i = 0; i < m_Awgs.Length; i++)
            {
                dList.Add(new List<double>());
            }

            // fill the table with the individual delay values for DefaultAwgDelay = 0.0;
            int awg, awgChannel, generator;
            // Logical channels run from 0 through m_Channels inclusive, and each one is a pair:
            // first the true half, then the false half. Channel 0 also gets ClockDataSkew, and
            // every entry includes the generator's SoftwareDelay.
            for (int channel = 0; channel <= m_Channels; channel++)
            {
                // For the clock channel (and data 0 for RND/M8195) the default channel is
                // the generator after CalCh collection. The Delay for all awgs is set
                // afterwars by SetAllAwgDelays().
                GetAwgGeneratorFromChannel(channel, true, out awg, out awgChannel, out generator);
                // The list is padded so awgChannel is a valid index. Padded slots that are never
                // filled stay at 0 and still take part in the minimum and maximum search below.
                while (dList[awg].Count <= awgChannel)
                {
                    dList[awg].Add((Double)0.0);
                }
                // programm -skrew + delay into the particular list.
                dList[awg][awgChannel] = -m_AwgChannelSettings[generator].Skew +
                                          m_AwgChannelSettings[generator].Delay;
                if (channel == 0)
                {
                    dList[awg][awgChannel] = dList[awg][awgChannel] +
                        m_InstrumentParameter.ClockDataSkew;
                }
                dList[awg][awgChannel] = dList[awg][awgChannel] +
                    m_AwgChannelSettings[generator].SoftwareDelay;

                // get the second part (!HS) of the complementary pair.
                GetAwgGeneratorFromChannel(channel, false, out awg, out awgChannel, out generator);
                while (dList[awg].Count <= awgChannel)
                {
                    dList[awg].Add((Double)0.0);
                }
                // package -skrew + delay into the particular list.
                dList[awg][awgChannel] = -m_AwgChannelSettings[generator].Skew +
                                          m_AwgChannelSettings[generator].Delay;
                if (channel == 0)
                {
                    dList[awg][awgChannel] = dList[awg][awgChannel] +
                        m_InstrumentParameter.ClockDataSkew;
                }
                dList[awg][awgChannel] = dList[awg][awgChannel] +
                    m_AwgChannelSettings[generator].SoftwareDelay;
            }

            // figure out external delays for all awgs
            for (awg = 0; awg < dList.Count; awg++)
            {
                double mim = 1000.0, mam = -1000.0;
                // mim and mam collect the smallest and largest entry of this AWG, starting from
                // +1000 and -1000.
                for (int channel = 0; channel < dList[awg].Count; channel++)
                {
                    if (dList[awg][channel] < mim)
                    {
                        mim = dList[awg][channel];
                    }
                    if (dList[awg][channel] > mam)
                    {
                        mam = dList[awg][channel];
                    }
                }
                // Each AWG's common delay is its smallest channel value plus the default, clamped
                // to 0..10 ns. For example, values of 1 ns and 3 ns with a default of 5 ns give 6
                // ns. Without clamping, the channel delays are then 0 and 2 ns. An AWG without a
                // common delay (M8190A) keeps 0 here, so its channels carry the whole delay.
                dExtList[awg] = (m_Awgs[awg] is VFAgM8195A) ? mim + m_DefaultAwgDelay : 0.0;
                // bordercheck...
                if (dExtList[awg] < 0.0)
                {
                    dExtList[awg] = 0.0;
                }
                else if (dExtList[awg] > 10E-9)
                {
                    dExtList[awg] = 10E-9;
                }
            }

            // set all AWG delays and HW skews into AwgChannelSettings.
            for (int channel = 0; channel <= m_Channels; channel++)
            {
                GetAwgGeneratorFromChannel(channel, true, out awg, out awgChannel, out generator);

                // set external delays of all AWGs...
                if (awgChannel == 0 && m_Awgs[awg] is VFAgM8195A)
                {
                    ((VFAgM8195A)m_Awgs[awg]).SetDelay(dExtList[awg]);
                }
                // ... followed by the individual delays
                double tmpDelayi = dList[awg][awgChannel]
                    - dExtList[awg] +
                    m_DefaultAwgDelay;

                // The bounds are strict, so a value exactly at min or max is rejected. A rejected
                // channel is set to 0 and its HwSkew is reduced by tmpDelayi, so HwSkew reflects
                // what the hardware actually did.
                if ((tmpDelayi > min) && (tmpDelayi < max))
                {
                    m_Awgs[awg].GetChannel(awgChannel).SetDelay(tmpDelayi);
                    m_AwgChannelSettings[generator].HwSkew = -m_AwgChannelSettings[generator].Skew +
                                          m_AwgChannelSettings[generator].Delay;
                }
                else
                {
                    m_Awgs[awg].GetChannel(awgChannel).SetDelay(0.0);
                    m_AwgChannelSettings[generator].HwSkew = -m_AwgChannelSettings[generator].Skew +
                                          m_AwgChannelSettings[generator].Delay - tmpDelayi;
                    ret = false;
                }

                // ... accordingly
                GetAwgGeneratorFromChannel(channel, false, out awg, out awgChannel, out generator);
                // The false half of the pair is placed by the same rule, using its own AWG's
                // common delay.
                tmpDelayi = dList[awg][awgChannel] -
                            dExtList[awg] +
                            m_DefaultAwgDelay;
                if ((tmpDelayi > min) && (tmpDelayi < max))
                {
                    m_Awgs[awg].GetChannel(awgChannel).SetDelay(tmpDelayi);
                    m_AwgChannelSettings[generator].HwSkew = -m_AwgChannelSettings[generator].Skew +
                                          m_AwgChannelSettings[generator].Delay;
                }
                else
                {
                    m_Awgs[awg].GetChannel(awgChannel).SetDelay(0.0);
                    m_AwgChannelSettings[generator].HwSkew = -m_AwgChannelSettings[generator].Skew +
                                          m_AwgChannelSettings[generator].Delay - tmpDelayi;
                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Writes default delay plus delay minus skew to every channel of each M8190A, adding
        /// ClockDataSkew for generators 0 and 1. The counter c walks m_AwgChannelSettings in order
        /// and advances only over M8190A channels.
        /// </summary>
        private void SetAllAwgDelays()
        {
            int c = 0;
            for (int awg = 0; awg < m_Awgs.Length; awg++)
            {
                if (m_Awgs[awg] is VFAgM8190A)
                {
                    for (int channel = 0; channel < m_Awgs[awg].GetNumberOfChannels(); channel++)
                    {
                        // The common default delay is added to the individual
                        // delay and skew of each channel.
                        double tmp = m_DefaultAwgDelay + m_AwgChannelSettings[c].Delay -
                                      m_AwgChannelSettings[c].Skew;
                        if (c < 2)
                        {
                            tmp = tmp + m_InstrumentParameter.ClockDataSkew;
                        }

                        // Disconnected AWGs get no write and keep their old HwSkew, but c still
                        // advances so the following channels stay aligned.
                        if (m_Awgs[awg].Connected)
                        {
                            m_Awgs[awg].GetChannel(channel).SetDelay(tmp);
                            m_AwgChannelSettings[c].HwSkew = m_AwgChannelSettings[c].Delay -
                                                             m_AwgChannelSettings[c].Skew;
                        }
                        c++;
                    }
                }
            }
        }
    }
}
