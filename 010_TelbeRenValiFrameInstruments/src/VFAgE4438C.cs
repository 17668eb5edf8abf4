using System;
using System.Globalization;
using System.Linq;
using System.Threading;

using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
	// Communicates with the Agilent E4438C signal generator.
    public class VFAgE4438C : VFVisaInstrument, IVFSignalGenerator
    {
        protected double m_JitterPhaseOffset;
        protected double m_JitterPhase;
        private double m_JitterAmplitudePeakPeak;
        private double m_JitterFrequency;

        protected int m_SettleTime = 1000;			// Idle time in [ms] after a parameter change.
        protected double m_ArbMaxClockRate = 100e6;	// Maximal rate in [S/s] of the arbitrary waveform.
        protected double m_ArbRfBw = 80e6;			// RF output bandwidth with arbitrary waveform.
        protected double m_MaxFrequency;			// Maximal RF output frequency.
        protected double m_MinFrequency;			// Minimal RF output frequency.
        protected double m_Frequency = -1;			// Current frequency value.
        protected bool m_ModulationState = true;			// Current modulation state
        protected double m_MinAmplitudeVoltage;
        protected double m_MaxAmplitudeVoltage;

        public VFAgE4438C()
            : base("Agilent Signal Generator")
        {
            m_model.Value = "E4438C/N5182A";
            m_company.Value = "Agilent Technologies";
            m_MaxFrequency = 6e9;
            m_MinFrequency = 0.1e6;
            m_MinAmplitudeVoltage = 1e-6;
            m_MaxAmplitudeVoltage = 2.85;
        }


        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            base.Connect(address, timeOut, queryIdentity, performReset);

            // Reset instrument, all settings are reset to defaults
            //
            if(performReset)
            {
                base.SendCommand(":SYSTem:PRESet");
            }

            if (this.Model.Contains("N5182") || this.Model.Contains("N5182"))
            {
                try
                {
                    // Set PSG language to VSG.
                    base.SendCommand(":SYSTem:PRESet:LANGuage \"E4438C\"");
                    base.SendCommand(":SYSTem:LANGuage \"E4438C\"");
                }
                catch
                {
                    //  Support for PSG emulation not installed, skip...
                };
                m_ArbMaxClockRate = 125e6;
                m_ArbRfBw = 100e6;
            }
        }

        public override bool Reset()
        {
            m_Frequency = -1;
            return base.Reset();
        }

        public override VFVersion GetVersion()
        {
            return new VFVersion(1, 3, GetBuildDateTime(), "");
        }

        public void SetOutput(bool OutputOn)
        {
            if (!Connected)
                return;

            if (OutputOn)
            {
                base.SendCommand(":OUTPut ON");
            }
            else
            {
                base.SendCommand(":OUTPut OFF");
            }
        }

        public void SetOutputNormal(bool enable)
        {
            SetOutput(enable);
        }

        public void SetOutputComplement(bool enable)
        {
            SetOutput(enable);
        }

        public bool GetOutput()
        {
            if (!Connected)
                return false;

            // Read status from instrument.
            string result = QueryString(":OUTPut? ");

            if (result == "1" || result == "ON")
            {
                return true;
            }

            return false;
        }

        public void SetFrequency(double frequency)
        {
            if (Connected)
            {
                SendCommand(":FREQuency " + frequency.ToString(CultureInfo.InvariantCulture) + "Hz");
                Thread.Sleep(m_SettleTime);
                m_Frequency = frequency;
            }
        }

        public double GetFrequency()
        {
            if (Connected)
            {
                double frequency = QueryDouble("Frequency", ":FREQ?");

                // The cached frequency is replaced only when the read-back value differs by more
                // than a relative 1e-12.
                if (Math.Abs(frequency - m_Frequency) > m_Frequency * 1e-12)
                {
                    m_Frequency = frequency;
                }

                return m_Frequency;
            }

            return 0;
        }

        public double GetMaxFrequency()
        {
            return QueryDouble("Min Amplitude", "FREQ? MAX");
        }

        public double GetMinFrequency()
        {
            return QueryDouble("Min Amplitude", "FREQ? MIN");
        }

        public void SetTriggerMode(SgTriggerModeE mode)
        {
            if (Connected)
            {
                switch (mode)
                {
                    case SgTriggerModeE.FreeRun:
                        SendCommand(":RADio:ARB:TRIGger:TYPE:CONT FREE");
                        break;
                    case SgTriggerModeE.SingleGatedTTL:
                        SendCommand(":RADio:ARB:TRIGger:TYPE:CONT TRIG");
                        break;
                    case SgTriggerModeE.Closed:
                        SendCommand(":RADio:ARB:TRIGger:TYPE:CONT RES");
                        break;
                    default:
                        break;
                }
            }
        }

        public void SetVoltage(double voltagePeakPeak)
        {
            if (Connected)
            {
                // The peak-to-peak value is turned into sine RMS before it is sent in volts.
                // Example: 1 Vpp gives about 0.354 V RMS.
                double voltageRms = voltagePeakPeak/2.0/Math.Sqrt(2);
                SendCommand(":POWer " + voltageRms.ToString(CultureInfo.InvariantCulture) + "V");
            }
        }
        
        public void SetAmplitude(double voltagePeakPeak)
        {
            if (Connected)
            {
                double voltageRms = voltagePeakPeak / 2.0 / Math.Sqrt(2);
                SendCommand(":POWer " + voltageRms.ToString(CultureInfo.InvariantCulture) + "V");
            }
        }

        public double GetAmplitude()
        {
            if (Connected)
            {
                double dBm = QueryDouble("Power", ":POWer?");
                double voltsRms = ConvertdBmToVolt(dBm);
                double voltage = voltsRms * Math.Sqrt(2) * 2;
                return voltage;
            }

            return 0;
        }

        public double GetMaxAmplitude()
        {
            double dBm = QueryDouble("Min Amplitude", "POW? MAX");
            double voltsRms = ConvertdBmToVolt(dBm);
            double voltage = voltsRms * Math.Sqrt(2) * 2;
            return voltage;
        }

        public double GetMinAmplitude()
        {
            double dBm = QueryDouble("Min Amplitude", "POW? MIN");
            double voltsRms = ConvertdBmToVolt(dBm);
            double voltage = voltsRms * Math.Sqrt(2) * 2;
            return voltage;
        }

        public double GetOffset()
        {
            return 0;
        }

        public double GetMaxOffset()
        {
            return 0;
        }

        public double GetMinOffset()
        {
            return 0;
        }

        public void SetOffset(double offset)
        {
            if (offset != 0)
                throw new Exception("Offset!=0 is not supported!");
        }
        
        public void SetLevels(double voltagePeakPeak, double offset)
        {
            if (offset != 0)
                throw new Exception("Offset!=0 is not supported!");

            double voltageRms = voltagePeakPeak / 2.0 / Math.Sqrt(2);
            SendCommand(":POWer " + voltageRms.ToString(CultureInfo.InvariantCulture) + "V");
        }

        public void SetModulation(bool state)
        {
            // The command is skipped when the requested state matches m_ModulationState, which
            // holds the last modulation state sent.
            if (Connected && m_ModulationState != state)
            {
                m_ModulationState = state;
                if(state)
                {
                    SendCommand(":OUTPut:MODulation ON");
                }
                else
                {
                    SendCommand(":OUTPut:MODulation OFF");
                }
            }
        }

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

        public void SetLevels(double amplitude, double offset, double termination)
        {
            throw new NotImplementedException("SetLevels with 3 parameters (amplitude, offset, termination) is not implemented");
        }

        public void SetAnalogFMCoupling(SgAnFMCouplingE coupling)
        {
            if (Model.Contains("E44"))
            {
                SendCommand(":FM1:EXTernal1:COUPling " + coupling);
            }
            else if (Model.Contains("N51"))
            {
                SendCommand(":FM:EXTernal:COUPling " + coupling);
            }
        }

        public void SetAnalogFMSource(SgAnFMSource source)
        {
            if (Model.Contains("E44"))
            {
                SendCommand(":FM1:SOURce " + source + "1");
            }
            else if (Model.Contains("N51"))
            {
                SendCommand(":FM:SOURce " + source);
            }
        }

        public void SetAnalogFMState(bool state)
        {
            string stateString = "0";
            if(state)
            {
                stateString = "1";
            }

            if (Model.Contains("E44"))
            {
                SendCommand(":FM1:STATe " + stateString);
            }
            else if (Model.Contains("N51"))
            {
                SendCommand(":FM:STATe " + stateString);
            }
        }

        public void SetAnalogFMDeviation(double dev)
        {
            if (Model.Contains("E44"))
            {
                SendCommand(":FM1 " + dev);
            }
            else if (Model.Contains("N51"))
            {
                SendCommand(":FM " + dev);
            }
        }

        public void SetSJitter(double amplitudePeakPeak, double frequency)
        {
            SetSJitter(amplitudePeakPeak, frequency, 0);
        }

        public void SetSJitter(double amplitudePeakPeak, double frequency, double phase)
        {
            m_JitterAmplitudePeakPeak = amplitudePeakPeak;
            m_JitterFrequency = frequency;
            m_JitterPhase = phase;
            if (frequency <= 0)
            {
                if (Connected)
                {
                    SendCommand(":OUTPut:MODulation OFF");
                    m_ModulationState = false;
                }
                return;
            }

            double clockRate = m_ArbMaxClockRate;           // Arb clock rate to use.
            // The sample count per jitter cycle is truncated, so the arb clock is then rescaled so
            // that exactly one jitter cycle fits. Example: 100e6 / 3e6 gives 33 samples, so the
            // arb clock becomes 99e6 S/s. A jitter frequency above the arb clock gives 0 here, and
            // is rejected below.
            int jitterFundPeriod = (int)(clockRate / frequency);       // Number of samples per Jitter cycle (approx).
            if (jitterFundPeriod == 0)
            {
                throw new Exception("Jitter frequency too high for ESG.");
            }
            double realClockRate = frequency * jitterFundPeriod;	// Actual Arb clock rate that will be used		
            int nSamples = jitterFundPeriod;						// Number of samples to be output as arb point.
            // The sample count grows in whole jitter periods until it is at least 60 and even, so
            // the waveform still holds an integer number of cycles. Example: with a period of 33,
            // the count goes 33, 66, and stops at 66.
            while (nSamples < 60 || ((nSamples % 2) != 0))
            {
                // Number of arbitrary points < 60 or odd not allowed.
                nSamples += jitterFundPeriod;
            }
            int nPoints = nSamples * 4;								// I and Q values are short int (2 bytes each).
            short[] cos = new short[nSamples];
            short[] sin = new short[nSamples];
            byte[] block = new byte[nPoints];						// Byte array allocation for sending block to generator
            // The peak-to-peak jitter is taken in unit intervals, and pi times it gives the peak
            // phase in radians. Example: 0.5 UI gives about 1.571 rad peak.
            double peakPhaseDeviation = (Math.PI) * amplitudePeakPeak;			// Calculate amplitude of Angle Modulation from given values

            double fullScale = 22936.9;		// Full scale value of Arb points
            string waveform = "\"WFM1:JitterWaveform\"";			// Name of waveform
            // The stored phase offset is scaled by the ratio of the actual arb clock to the
            // maximum arb clock, so it follows any rounding of the clock rate. The phase is
            // counted in cycles, not radians.
            double phase2 = phase + m_JitterPhaseOffset * realClockRate/ m_ArbMaxClockRate;

            for (int i = 0; i < nSamples; i++)
            {
                // I and Q computation for given jitter frequency and amplitude
                cos[i] = (short)(fullScale * Math.Cos(peakPhaseDeviation * Math.Sin((2.0 * Math.PI) * ((i % jitterFundPeriod)/(double)jitterFundPeriod + phase2))));
                sin[i] = (short)(fullScale * (-1) * Math.Sin(peakPhaseDeviation * Math.Sin((2.0 * Math.PI) * ((i % jitterFundPeriod)/(double)jitterFundPeriod + phase2))));
                // Truncating each value to short makes the magnitude drift slightly away from
                // fullScale. A warning is logged when a sample is more than 0.1% off.
                var amplitude = Math.Sqrt(cos[i] * cos[i] + sin[i] * sin[i]);

                var error = Math.Abs(1 - amplitude / fullScale);
                if (error > 0.001)
                {
                    Log(VFLogSeverityTypeE.Warning, "Jitter " + amplitudePeakPeak + "@" + frequency + ": Sample: " + i + "; Amplitude: " + amplitude);
                }
            }

            for (int i = 0; i < nSamples; i++)
            {
                // I and Q arrangement in block (4-byte arrangement, [ShortInt(I)|ShortInt(Q)])
                block[4 * i] = (byte)((cos[i] >> 8) & 0x00ff);
                block[4 * i + 1] = (byte)(cos[i] & 0x00ff);
                block[4 * i + 2] = (byte)((sin[i] >> 8) & 0x00ff);
                block[4 * i + 3] = (byte)(sin[i] & 0x00ff);
            }

            // When no instrument is connected, the waveform is still computed and checked but
            // never sent. Only the state fields keep the new values.
            if (!Connected)
            {
                return;
            }

            // Download the I and Q values to the generator using block command, "#HXXYYYYYY ... data", H denotes a class of block data, XX denotes the number of Ys, YYYYYY denotes the number of data values in block
            SendBlock(":MEM:DATA " + waveform + ",", block);
            SendCommand(":RADio:ARB:WAVeform " + waveform);
            // Set the number of points per second for I/Q pairs to be output from Arb playback.
            SendCommand(":RADio:ARB:SCLock:RATE " + realClockRate.ToString(CultureInfo.InvariantCulture));
            // Designate marker points which can trigger an internal sweep routine
            SendCommand(":RADio:ARB:MARKer " + waveform + ",1,1,1,0");
            // Turn on Arb and turn off I/Q Arb for playback of above generated Arb
            SendCommand(":RADio:ARB ON");
            // Modulation source selection
            if (Model.StartsWith("E4438"))
                SendCommand(":DM:SOURce BBG1");
            else
                SendCommand(":DM:SOURce INT");
            SendCommand(":OUTPut:MODulation ON");
            // Wait until 'opc' is returned from the generator indicating that all the previous commands are finished
            QueryString("*OPC?");
            m_ModulationState = true;
            Thread.Sleep(m_SettleTime);
        }

        public void SetSJitter(double amplitudePeakPeak1, double frequency1, double amplitudePeakPeak2, int freqMultiplier)
        {
            m_JitterAmplitudePeakPeak = amplitudePeakPeak1;
            m_JitterFrequency = frequency1;
            SetSJitter(amplitudePeakPeak1, frequency1, 0, amplitudePeakPeak2, freqMultiplier, 0);
        }

        public void SetSJitter(double amplitudePeakPeak1, double frequency1, double phase1, double amplitudePeakPeak2, int freqMultiplier, double phase2)
        {
            m_JitterAmplitudePeakPeak = amplitudePeakPeak1;
            m_JitterFrequency = frequency1;
            if (!Connected)
            {
                return;
            }

            // A negative amplitude or a non-positive frequency turns the modulation off and leaves
            // the stored waveform in place.
            if (amplitudePeakPeak1 < 0 || frequency1 <= 0)
            {
                SendCommand(":OUTPut:MODulation OFF");
                m_ModulationState = false;
                return;
            }

            // If the second tone has zero amplitude, the work goes to the single-tone overload,
            // which also applies the phase offset.
            if (amplitudePeakPeak2 == 0)
            {
                SetSJitter(amplitudePeakPeak1, frequency1, phase1);
                return;
            }

            if (freqMultiplier == 0)
            {
                throw new Exception("Frequency multiplier = 0 is not allowed.");
            }
            double clockRate = m_ArbMaxClockRate;
            // The sample count is first made a multiple of freqMultiplier, so the second tone also
            // completes whole cycles. Example: 100e6 / (1e6 * 3) gives 33, then times 3 gives 99
            // samples and a 99e6 S/s arb clock.
            int jitterFundPeriod = (int)(clockRate / (frequency1 * freqMultiplier));    // Number of samples per Jitter cycle (approx).

            // A zero here means one sample per cycle is already too few at the maximum arb clock.
            if (jitterFundPeriod == 0)
            {
                throw new Exception("Jitter frequency too high for ESG.");
            }
            jitterFundPeriod *= freqMultiplier;
            double realClockRate = frequency1 * jitterFundPeriod;	// Actual Arb clock rate that will be used		
            int nSamples = jitterFundPeriod;						// Number of samples to be output as arb point.
            while (nSamples < 60 || ((nSamples % 2) != 0))
            {
                // Number of arbitrary points < 60 or odd not allowed.
                nSamples += jitterFundPeriod;
            }

            int nPoints = nSamples * 4;								// I and Q values are short int (2 bytes each).
            short[] cos = new short[nSamples];
            short[] sin = new short[nSamples];
            byte[] block = new byte[nPoints];						// Byte array allocation for sending block to generator
            double peakPhaseDeviation1 = (Math.PI) * amplitudePeakPeak1;			// Calculate amplitude of Angle Modulation from given values
            double peakPhaseDeviation2 = (Math.PI) * amplitudePeakPeak2;			// Calculate amplitude of Angle Modulation from given values

            double fullScale = 22936.9;		// Full scale value of Arb points
            string waveform = "\"WFM1:JitterWaveform\"";			// Name of waveform
            double phase = m_JitterPhaseOffset * realClockRate / m_ArbMaxClockRate;
            for (int i = 0; i < nSamples; i++)
            {
                // I and Q computation for given jitter frequency and amplitude
                cos[i] = (short)(fullScale * Math.Cos(peakPhaseDeviation1 * Math.Sin((2.0 * Math.PI) * ((i % jitterFundPeriod) / (double)jitterFundPeriod + phase1 + phase)) + peakPhaseDeviation2 * Math.Sin((2.0 * Math.PI) * ((i * freqMultiplier % jitterFundPeriod) / (double)jitterFundPeriod + phase2 + phase))));
                sin[i] = (short)(fullScale * (-1) * Math.Sin(peakPhaseDeviation1 * Math.Sin((2.0 * Math.PI) * ((i % jitterFundPeriod) / (double)jitterFundPeriod + phase1 + phase)) + peakPhaseDeviation2 * Math.Sin((2.0 * Math.PI) * ((i * freqMultiplier % jitterFundPeriod) / (double)jitterFundPeriod + phase2 + phase))));
            }
            for (int i = 0; i < nSamples; i++)
            {
                // I and Q arrangement in block (4-byte arrangement, [ShortInt(I)|ShortInt(Q)])
                block[4 * i] = (byte)((cos[i] >> 8) & 0x00ff);
                block[4 * i + 1] = (byte)(cos[i] & 0x00ff);
                block[4 * i + 2] = (byte)((sin[i] >> 8) & 0x00ff);
                block[4 * i + 3] = (byte)(sin[i] & 0x00ff);
            }

            // Download the I and Q values to the generator using block command, 
            // "#HXXYYYYYY ... data", H denotes a class of block data, XX denotes the number of Ys, YYYYYY denotes the number of data values in block

            SendBlock(":MEM:DATA " + waveform + ",", block);
            SendCommand(":RADio:ARB:WAVeform " + waveform);
            // Set the number of points per second for I/Q pairs to be output from Arb playback.
            SendCommand(":RADio:ARB:SCLock:RATE " + realClockRate.ToString(CultureInfo.InvariantCulture));
            // Designate marker points which can trigger an internal sweep routine
            SendCommand(":RADio:ARB:MARKer " + waveform + ",1,1,1,0");
            // Turn on Arb and turn off I/Q Arb for playback of above generated Arb
            SendCommand(":RADio:ARB ON");
            // Modulation source selection
            if (Model.StartsWith("E4438"))
                SendCommand(":DM:SOURce BBG1");
            else
                SendCommand(":DM:SOURce INT");
            SendCommand(":OUTPut:MODulation ON");
            // Wait until 'opc' is returned from the generator indicating that all the previous commands are finished
            QueryString("*OPC?");
            m_ModulationState = true;
            Thread.Sleep(m_SettleTime);
        }

        public void SetSJitterPhase(double jitterPhase)
        {
            m_JitterPhase = jitterPhase;
            SetSJitter(m_JitterAmplitudePeakPeak, m_JitterFrequency, m_JitterPhase);
        }

        public double GetSJitterPhase()
        {
            return m_JitterPhase;
        }

        public void SetJitterPhaseOffset(double jitterPhaseOffset)
        {
            m_JitterPhaseOffset = jitterPhaseOffset;
            SetSJitter(m_JitterAmplitudePeakPeak, m_JitterFrequency, m_JitterPhase);
        }

        public double GetJitterPhaseOffset()
        {
            return m_JitterPhaseOffset;
        }

        /// <summary>
        /// This is the largest jitter amplitude, in unit intervals, that keeps the modulation
        /// within the arb RF bandwidth. Example: with 80e6 bandwidth and a 1e6 frequency, (40 - 1)
        /// / pi gives about 12.4 UI.
        /// </summary>
        public double GetMaxSinusoidalJitter(double frequency)
        {
            return ((m_ArbRfBw / (2.0 * ((double)(frequency))) - 1) / Math.PI);
        }

        /// <summary>
        /// The conversion assumes a 50 ohm load and returns RMS volts. Example: 0 dBm gives 1 mW,
        /// which is about 0.224 V RMS.
        /// </summary>
        private double ConvertdBmToVolt(double powerdBm)
        {
            double power = Math.Pow(10, (double)powerdBm / 10) / 1000; // dBm->W
            return Math.Sqrt(power * 50);
        }

        private double ConvertVoltTodBm(double volt)
        {
            double power = Math.Pow(volt, 2) / 50 * 1000;
            return Math.Log10(power) * 10;
        }

        public void SetSscModulation(double SscAmplitudePeakPeak, double SscFrequency, double generatorFrequency)
        {
            if (!Connected)
            {
                return;
            }

            if (SscAmplitudePeakPeak < 0 || SscFrequency <= 0)
            {
                SendCommand(":OUTPut:MODulation OFF");
                m_ModulationState = false;
                return;
            }

            double clockRate = m_ArbMaxClockRate;           // Arb clock rate to use.
            // One SSC period is split into a rising half and a falling half, so the sample period
            // sets the SSC profile length.
            int SscPeriod = (int)(clockRate / SscFrequency);       // Number of samples per Jitter cycle (approx).
            double realClockRate = SscFrequency * SscPeriod;	// Actual Arb clock rate that will be used		
            int nSamples = SscPeriod;						// Number of samples to be output as arb point.
            while (nSamples < 60 || ((nSamples % 2) != 0))
            {
                // Number of arbitrary points < 60 or odd not allowed.
                nSamples += SscPeriod;
            }

            int nPoints = nSamples * 4;								// I and Q values are short int (2 bytes each).
            
            
            short[] cos = new short[nSamples];
            short[] sin = new short[nSamples];
            byte[] block = new byte[nPoints];						// Byte array allocation for sending block to generator

            var iqData = new double[nSamples];

            double fullScale = 22936.9;		// Full scale value of Arb points
            string waveform = "\"WFM1:JitterWaveform\"";			// Name of waveform

            CreateSscIQdata(SscAmplitudePeakPeak, SscPeriod, SscFrequency, generatorFrequency, ref iqData);

            for (int i = 0; i < nSamples; i++)
            {
                // I and Q computation for given Ssc modulation
                cos[i] = (short)(fullScale * Math.Cos(iqData[i]));
                sin[i] = (short)(fullScale * (-1) * Math.Sin(iqData[i]));
            }
            for (int i = 0; i < nSamples; i++)
            {
                // I and Q arrangement in block (4-byte arrangement, [ShortInt(I)|ShortInt(Q)])
                block[4 * i] = (byte)((cos[i] >> 8) & 0x00ff);
                block[4 * i + 1] = (byte)(cos[i] & 0x00ff);
                block[4 * i + 2] = (byte)((sin[i] >> 8) & 0x00ff);
                block[4 * i + 3] = (byte)(sin[i] & 0x00ff);
            }

            // Download the I and Q values to the generator using block command, "#HXXYYYYYY ... data", 
            // H denotes a class of block data, XX denotes the number of Ys, YYYYYY denotes the number of data values in block

            SendBlock(":MEM:DATA " + waveform + ",", block);
            SendCommand(":RADio:ARB:WAVeform " + waveform);
            // Set the number of points per second for I/Q pairs to be output from Arb playback.
            SendCommand(":RADio:ARB:SCLock:RATE " + realClockRate.ToString(CultureInfo.InvariantCulture));
            // Designate marker points which can trigger an internal sweep routine
            SendCommand(":RADio:ARB:MARKer " + waveform + ",1,1,1,0");
            // Turn on Arb and turn off I/Q Arb for playback of above generated Arb
            SendCommand(":RADio:ARB ON");
            // Modulation source selection
            if (Model.StartsWith("E4438"))
                SendCommand(":DM:SOURce BBG1");
            else
                SendCommand(":DM:SOURce INT");

            // The carrier is moved down by half the spread. Example: at 10e9 with 0.005 spread,
            // the carrier becomes 9.975e9. A settle delay follows inside SetFrequency.
            var modFreq = generatorFrequency - 0.5 * SscAmplitudePeakPeak * generatorFrequency;
            SetFrequency(modFreq);
            
            SendCommand(":OUTPut:MODulation ON");
            m_ModulationState = true;

            // Wait until 'opc' is returned from the generator indicating that all the previous commands are finished
            QueryString("*OPC?");
            Thread.Sleep(m_SettleTime);
        }

        public void SetSscAndSJModulation(double SscAmplitudePeakPeak, double SscFrequency, double SjAmplitudePeakPeak, int multipierToSscFrequency, double SjPhase, double generatorFrequency)
        {
            if (!Connected)
            {
                return;
            }

            // A zero SJ amplitude turns the modulation off here instead of falling back to SSC
            // alone.
            if (SscAmplitudePeakPeak < 0 || SscFrequency <= 0 || SjAmplitudePeakPeak == 0)
            {
                SendCommand(":OUTPut:MODulation OFF");
                m_ModulationState = false;
                return;
            }

            if (multipierToSscFrequency == 0)
            {
                throw new Exception("Frequency multiplier = 0 is not allowed.");
            }
            double clockRate = m_ArbMaxClockRate;
            int jitterFundPeriod = (int)(clockRate / (SscFrequency * multipierToSscFrequency));    // Number of samples per Jitter cycle (approx).
            if (jitterFundPeriod == 0)
            {
                throw new Exception("Jitter frequency too high for ESG.");
            }

            // As in the two-tone jitter, the period is rounded to a multiple of the multiplier so
            // that both components wrap cleanly.
            jitterFundPeriod *= multipierToSscFrequency;
            double realClockRate = SscFrequency * jitterFundPeriod;	// Actual Arb clock rate that will be used		
            int nSamples = jitterFundPeriod;						// Number of samples to be output as arb point.
            while (nSamples < 60 || ((nSamples % 2) != 0))
            {
                // Number of arbitrary points < 60 or odd not allowed.
                nSamples += jitterFundPeriod;
            }

            int nPoints = nSamples * 4;								// I and Q values are short int (2 bytes each).
            short[] cos = new short[nSamples];
            short[] sin = new short[nSamples];
            byte[] block = new byte[nPoints];						// Byte array allocation for sending block to generator
            
            var SscIQdata = new double[nSamples];
            var SjIQdata = new double[nSamples];
            
            double peakPhaseDeviation = (Math.PI) * SjAmplitudePeakPeak;			// Calculate amplitude of Angle Modulation from given values

            double fullScale = 22936.9;		// Full scale value of Arb points
            string waveform = "\"WFM1:JitterWaveform\"";			// Name of waveform
            double phaseOffset = m_JitterPhaseOffset * realClockRate / m_ArbMaxClockRate;

            CreateSjIQdata(peakPhaseDeviation, multipierToSscFrequency, jitterFundPeriod, SjPhase, phaseOffset, ref SjIQdata);
            CreateSscIQdata(SscAmplitudePeakPeak, jitterFundPeriod, SscFrequency, generatorFrequency, ref SscIQdata);
            for (int i = 0; i < nSamples; i++)
            {
                // I and Q computation for given jitter and Ssc modulation
                cos[i] = (short)(fullScale * (Math.Cos(SjIQdata[i] + SscIQdata[i])));
                sin[i] = (short)(fullScale * (-1) * Math.Sin(SjIQdata[i] + SscIQdata[i]));
            }

            for (int i = 0; i < nSamples; i++)
            {
                // I and Q arrangement in block (4-byte arrangement, [ShortInt(I)|ShortInt(Q)])
                block[4 * i] = (byte)((cos[i] >> 8) & 0x00ff);
                block[4 * i + 1] = (byte)(cos[i] & 0x00ff);
                block[4 * i + 2] = (byte)((sin[i] >> 8) & 0x00ff);
                block[4 * i + 3] = (byte)(sin[i] & 0x00ff);
            }

            // Download the I and Q values to the generator using block command, 
            // "#HXXYYYYYY ... data", H denotes a class of block data, XX denotes the number of Ys, YYYYYY denotes the number of data values in block

            SendBlock(":MEM:DATA " + waveform + ",", block);
            SendCommand(":RADio:ARB:WAVeform " + waveform);
            // Set the number of points per second for I/Q pairs to be output from Arb playback.
            SendCommand(":RADio:ARB:SCLock:RATE " + realClockRate.ToString(CultureInfo.InvariantCulture));
            // Designate marker points which can trigger an internal sweep routine
            SendCommand(":RADio:ARB:MARKer " + waveform + ",1,1,1,0");
            // Turn on Arb and turn off I/Q Arb for playback of above generated Arb
            SendCommand(":RADio:ARB ON");
            // Modulation source selection
            if (Model.StartsWith("E4438"))
                SendCommand(":DM:SOURce BBG1");
            else
                SendCommand(":DM:SOURce INT");

            SendCommand(":OUTPut:MODulation ON");
            m_ModulationState = true;

            // Wait until 'opc' is returned from the generator indicating that all the previous commands are finished
            QueryString("*OPC?");
            
            // Unlike the SSC-only path, the frequency is shifted after modulation is on and after
            // *OPC?, so SetFrequency's settle delay adds to the final sleep.
            var modFreq = generatorFrequency - 0.5 * SscAmplitudePeakPeak * generatorFrequency;
            SetFrequency(modFreq);

            Thread.Sleep(m_SettleTime);
        }

        private void CreateSjIQdata (double peakPhaseDeviation2, int multipierToSscFrequency, int samplesPerPeriod, double SjPhase, double phaseOffset, ref double[] iqData)
        {
            // This gives the SJ phase in radians for each sample. The phases are in cycles, and
            // the tone runs multipierToSscFrequency times per period.
            for (int i = 0; i < iqData.Length; i++)
                iqData[i] = peakPhaseDeviation2 * Math.Sin((2 * Math.PI) * 
                    (i * multipierToSscFrequency % samplesPerPeriod / (double)samplesPerPeriod + SjPhase + phaseOffset));
        }

        private void CreateSscIQdata(double amplitude, int samplesPerPeriod, double SscFrequency, double generatorFrequency, ref double[] iqData)
        {
            for (int i = 0; i < iqData.Length; i++)
            {
                // The phase scale is the carrier frequency divided by the realised arb clock rate.
                double initPhase = generatorFrequency / (samplesPerPeriod * SscFrequency);

                // Compensate SSC main amplitude.  In SSC signal the R and L clock component has amplitude of half of the spread amplitude, the middle component has amplitude of 1 - spread amplitude.
                // This requires compensation in order to get correct resulting amplitude. Phase at R and L clocks need to compensated because of data dependency.
                // Compensation rule: keep middle component phase correct, set R and L clock phase to maximum allowed deviation (180 deg with that modulation config)
                // So it has been divided with the amplitude of central component..
                initPhase = (1 - amplitude / 2) / 1 * initPhase;

                // The first Arb function section is for first part of SSC period.
                // In that section the instantaneous frequency (Ssc RClk) is oscillating from lower to higher. So the base frequency should be adjusted so that the middle frequency of
                // generator with Ssc modulation is equal with generator frequency config.
                // In other Arb function section the instantaneous frequency (Ssc LClk) is oscillating from high to low. Similarly, the base frequency should be adjusted so that the middle
                // frequency of generator with Ssc modulation is equal to generator frequency config.
                if (i % samplesPerPeriod < samplesPerPeriod / 2.0)
                    iqData[i] = (2 * Math.PI) * SscFunction1(i, amplitude, samplesPerPeriod) * initPhase;
                else
                    iqData[i] = (2 * Math.PI) * SscFunction2(i, amplitude, samplesPerPeriod) * initPhase;
            }
        }
        private double SscFunction1(int sample, double amplitude, int samplesPerPeriod)
        {
            // This is a quadratic phase over the first half-period, which makes the instantaneous
            // frequency a linear ramp across the spread.
            var function = ( amplitude * ((sample % samplesPerPeriod) * (sample % samplesPerPeriod)) / samplesPerPeriod - 0.5 * amplitude * (sample % samplesPerPeriod));
            return function;
        }

        private double SscFunction2(int sample, double amplitude, int samplesPerPeriod)
        {
            // The second half mirrors the first, shifted by half a period and negated, so the
            // frequency ramps back down and the phase returns toward its start.
            var function = (-SscFunction1(sample - samplesPerPeriod / 2, amplitude, samplesPerPeriod));
            return function;
        }
    };
}
