/*
 * Turns a bit pattern string into a sampled voltage waveform for an arbitrary waveform generator,
 * and provides eye-diagram helpers. SetDataRate or CalculateSampleRate first fixes m_SbRatio
 * (samples per bit) and the AWG sampling rate. SetSerialData then turns the pattern and its
 * preceding bits into ±1 values and passes them through VFMath.ResampleData, using the transition
 * time and skew set beforehand. GetWaveForm copies those lists, runs them through a chain of
 * filter stages that stored settings switch on, and scales the result by DacScale.
 * SetTransitionTimes reads the current rate and ratio, so it must follow the rate setup, and its
 * result reaches the samples only at the next SetSerialData call.
 */
using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public delegate double ShiftedIndex(double index);

    /// <summary>
    /// Summary description for WaveformGenerator. This class takes
    /// input data values as bits and transforms them in voltage
    /// values. The base is a rectangular input. The class adds 
    /// some transition time and helps to simulate serial data. 
    /// Additionaly it offers some effect to be added to the 
    /// serial data, including ISI and Spikes. 
    /// </summary>
    public class WaveformGenerator
    {
        /// <summary>
        /// Returns the voltage data of the pattern to transform.
        /// </summary>
        private List<float> m_Data;
        /// <summary>
        /// Returns the voltage data of preceding bits
        /// (no waveform after transformation).
        /// </summary>
        private List<float> m_PreData;
        /// <summary>
        /// the sampling ratio used for signal generation
        /// </summary>
        private double m_SbRatio = 5.1;
        /// <summary>
        /// With m_Deemphasis at 0, this default of 1 keeps the deemphasis stage out of GetWaveForm;
        /// changing either value turns the stage on.
        /// </summary>
        private double m_DeemphasisAttenuation = 1;
        /// <summary>
        /// Follows the same rule as m_DeemphasisAttenuation, for the equalization stage;
        /// GetTotalLevelIntervalFilter checks only m_Equalization.
        /// </summary>
        private double m_EqualizationAttenuation = 1;
        /// <summary>
        /// The parameters of the awg for output calculation.
        /// </summary>
        private AwgParameter m_Awg;

        /// <summary>
        /// Sinusoidal jitter amplitudes, paired by index with m_SJFrequency. GetWaveForm reads the
        /// frequency list by the amplitude index, so both lists must stay the same length, and
        /// SetSJitter updates them together.
        /// </summary>
        private List<float> m_SJAmplitude;
        private List<float> m_SJFrequency;
        /// <summary>
        /// Interference settings; a positive amplitude switches the interference stage on in
        /// GetWaveForm.
        /// </summary>
        private float m_InterferenceFrequency;
        private float m_InterferenceAmplitude;
        /// <summary>
        /// Transition time in UI as stored by SetTransitionTimes. GetWaveForm and
        /// GetTotalLevelIntervalFilter multiply it by m_SbRatio to get a width in samples, and
        /// SetSerialData passes it to VFMath.ResampleData.
        /// </summary>
        private double m_TransitionTime;
        /// <summary>
        /// A positive value selects SkewFilter instead of TTcFilter for the transition stage.
        /// </summary>
        private double m_DeemphasisSkew;
        private double m_Deemphasis;
        private double m_Equalization;
        /// <summary>
        /// Amplitude for the NoiseFilter stage, which runs only when this value is positive.
        /// </summary>
        private double m_Noise;
        /// <summary>
        /// DSO simulation settings. SetDsoSimulation writes them only while enabling, so these
        /// defaults apply until then.
        /// </summary>
        private double m_DsoNoise;
        private double m_DsoRj;
        private int m_DsoQuantification = 256;
        private bool m_DsoSimulate = false;
        private double m_DsoBandwidth = 10;
        /// <summary>
        /// Value returned by VFMath.ResampleData in SetSerialData; GetWaveForm removes twice this
        /// value from the transition time in quadrature.
        /// </summary>
        private double m_SampleSigma;
        /// <summary>
        /// ISI amount; GetWaveForm and GetTotalLevelIntervalFilter scale it by m_SbRatio, and a
        /// positive value turns the ISI stage on.
        /// </summary>
        private double m_Isi;
        /// <summary>
        /// SetSerialData passes this value negated to VFMath.ResampleData.
        /// </summary>
        private double m_SkewUI;
        /// <summary>
        /// Factor applied to every output sample as the last step of GetWaveForm.
        /// </summary>
        private float m_DacScale = 1;
        /// <summary>
        /// Random jitter amplitudes. SetRj keeps a single entry, and GetWaveForm skips entries that
        /// are not positive.
        /// </summary>
        private List<float> m_RJAmplitude;
        /// <summary>
        /// Optional user filter. GetWaveForm applies it only when it is a StepResponseFilter or
        /// SparamFilter, while GetTotalLevelIntervalFilter and AbortCalculation use any non-null
        /// filter.
        /// </summary>
        private IFilter m_Filter = null;
        /// <summary>
        /// De-embedding stage set by the SetDeembedding overloads; null turns it off. Its sample
        /// rate is refreshed before each use.
        /// </summary>
        private Filter m_DeembeddingFilter = null;
        private int m_MinimumPatternLength = 1;
        /// <summary>
        /// Count of steps SetSerialData needed to meet the AWG memory minimum and granularity;
        /// GetWaveForm hands it out through its out parameter.
        /// </summary>
        private int m_RollOutMultiplier = 1;
        /// <summary>
        /// Chooses between an integer (synchronous) and a non-integer sample ratio in SetDataRate
        /// and CalculateSampleRate.
        /// </summary>
        private bool m_TrySynchronous = true;
        /// <summary>
        /// Fraction below MaxSamplingRate that the synchronous search in CalculateSampleRate may
        /// reach. At 0.25 it can go down to 75% of the maximum, but never below MinSamplingRate.
        /// </summary>
        private double m_MaxSampleBitOptimizationDeviation = 0.25;

        /// <summary>
        /// initialize the class with default values.
        /// </summary>
        public WaveformGenerator()
        {
            // The lists are created here because the setters and GetWaveForm read their Count
            // without null checks.
            m_Data = new List<float>();
            m_PreData = new List<float>();
            m_SJAmplitude = new List<float>();
            m_SJFrequency = new List<float>();
            m_RJAmplitude = new List<float>();

            m_SbRatio = 5.1;	// not an integer -> force asynchronous calculation
            // Default AWG: DAC codes from 0 to 65535, a fixed 2e9 samples/s rate (minimum equals
            // maximum), and a granularity of 1 so that any memory length is accepted.
            m_Awg.MaxDacValue = 65535;
            m_Awg.MinDacValue = 0;
            m_Awg.DacVoltageRatio = 1.0 / 1000;
            m_Awg.MinSamplingRate = 2000000000.0;
            m_Awg.MaxSamplingRate = 2000000000.0;
            m_Awg.SamplingRate = m_Awg.MaxSamplingRate;
            m_Awg.MaxMemorySize = 514288;
            m_Awg.FixedSampleRate = true;
            m_Awg.MinGranularity = 1;
            m_Awg.SubsegmentGranularity = 1;
            m_Awg.MinMemorySize = 1;
            m_MinimumPatternLength = 1;
            m_MaxSampleBitOptimizationDeviation = 0.25;
        }

        /// <summary>
        /// set and get the awg parameters.
        /// </summary>
        public AwgParameter Awg
        {
            get { return m_Awg; }
            set { m_Awg = value; }
        }

        public bool TrySynchronous
        {
            set { m_TrySynchronous = value; }
        }
        public float DacScale
        {
            get {
                return m_DacScale; 
            }
            set {
                m_DacScale = value; 
            }
        }

        public double MaxSampleBitOptimizationDeviation
        {
            set { m_MaxSampleBitOptimizationDeviation = value; }
        }
        /// <summary>
        /// Last value computed by SetSerialData; it is 1 until then.
        /// </summary>
        public int RollOutMultiplier
        {
            get { return m_RollOutMultiplier; }
        }
        
        /// <summary>
        /// Set the data rate of the transmission.
        /// </summary>
        /// <param name="dataRate">the datarate in bits per second as double</param>
        public void SetDataRate(double dataRate)
        {
            // With a fixed sample rate the ratio is the maximum rate divided by the data rate and
            // may be non-integer; for example, 2e9 / 1.5e9 gives 1.333 samples per bit.
            if (Awg.FixedSampleRate)
            {
                m_SbRatio = m_Awg.MaxSamplingRate / dataRate;
                m_Awg.SamplingRate = m_Awg.MaxSamplingRate;
                return;
            }

            double ratioDouble = m_Awg.MaxSamplingRate / dataRate;
            // Synchronous attempt: take the largest whole number of samples per bit that fits
            // under the maximum rate, then lower the sampling rate to match it exactly.
            if (m_TrySynchronous)
            {
                m_SbRatio = Math.Floor(m_Awg.MaxSamplingRate / dataRate);
                // If the whole-number ratio pushes the rate below the AWG minimum, fall back to
                // the exact non-integer ratio at full rate. Example: max 2e9, min 1.9e9 and 300e6
                // bit/s give floor(6.67) = 6; 6·300e6 = 1.8e9 is too low, so 6.67 is used.
                if (m_SbRatio * dataRate < m_Awg.MinSamplingRate)
                {
                    m_SbRatio = ratioDouble;
                    m_Awg.SamplingRate = m_Awg.MaxSamplingRate;
                    return;
                }
                m_Awg.SamplingRate = m_SbRatio * dataRate;
            }
            else
            {
                // asynchronous generation
                if (ratioDouble > 1000)
                    ratioDouble = 1000;
                m_SbRatio = Math.Floor(ratioDouble);
                // Scanning from 29 downwards, the first listed prime p that does not divide the
                // floored ratio scales it by (p−1)/p, which makes it non-integer. Example: 29 does
                // not divide 100, giving 100·28/29 ≈ 96.55. 29 does divide 58 but 23 does not,
                // giving 58·22/23 ≈ 55.48.
                int[] nonResonanceFigures = { 5, 7, 11, 13, 17, 19, 23, 29 };
                for (int i = nonResonanceFigures.Length - 1; i >= 0; i--)
                {
                    if (m_SbRatio % nonResonanceFigures[i] != 0)
                    {
                        m_SbRatio *= (nonResonanceFigures[i] - 1) / (double)(nonResonanceFigures[i]);
                        break;
                    }
                }
                m_Awg.SamplingRate = m_SbRatio * dataRate;
            }
        }

        /// <summary>
        /// Set data rate and sampling ratio. Used to generate simulation data.
        /// </summary>
        /// <param name="dataRate">Data rate in bits per second</param>
        /// <param name="sbRatio">Ratio between data points and data rate</param>
        public void SetDataRate(double dataRate, double sbRatio)
        {
            // The explicit ratio is accepted only if the resulting rate lies within the AWG
            // limits; for example, 1e9 bit/s with ratio 2 needs exactly 2e9 under the default
            // limits. Nothing is changed when it throws.
            double samplingRate = dataRate * sbRatio;

            if (samplingRate < m_Awg.MinSamplingRate || samplingRate > m_Awg.MaxSamplingRate)
                throw new Exception("Sample Rate out of range.");
            
            m_Awg.SamplingRate = samplingRate;
            m_SbRatio = sbRatio;
        }

        /// <summary>
        /// Calculate minimum transition time with given dataRate and number of points between
        /// two bits.
        /// </summary>
        /// <param name="dataRate">bits per seconds</param>
        /// <param name="noOfPoints">number of points needed between bits</param>
        /// <returns>the minimum time for a transition</returns>
        public double GetMinimumTransitionTime(double dataRate, int noOfPoints)
        {
            // Returns the length of one sample at the current rate; neither argument is read.
            return 1 / m_Awg.SamplingRate;
        }

        public float[] GetWaveForm(out int rollOutMultiplier)
        {
            // Works on copies so that the stored bit data stays unchanged and repeated calls start
            // from the same input.
            List<float> data = new List<float>(m_Data);
            List<float> pre_data = new List<float>(m_PreData);
            rollOutMultiplier = m_RollOutMultiplier;

            if (m_TransitionTime > 0)
            {
                double ttc;
                // Twice m_SampleSigma is removed from the wanted transition time in quadrature.
                // Example: 0.3 UI wanted with m_SampleSigma 0.1 gives √(0.09 − 0.04) ≈ 0.224.
                // Below 2·m_SampleSigma nothing more is added.
                if (m_TransitionTime < 2 * m_SampleSigma)
                    ttc = 0;
                else
                    ttc = Math.Sqrt(Math.Abs(m_TransitionTime * m_TransitionTime - m_SampleSigma * m_SampleSigma * 4));
                if (m_DeemphasisSkew > 0)
                {
                    SkewFilter filter = new SkewFilter();
                    // Filter widths are converted from UI to samples by multiplying by m_SbRatio.
                    filter.SetParameter("Sigma", ttc * m_SbRatio);
                    filter.SetParameter("Time Interval", 3);
                    filter.SetParameter("Skew", m_DeemphasisSkew * m_SbRatio);
                    // Each stage filters data with pre_data as its history, then filters pre_data
                    // alone with no history, so the next stage receives matching preceding bits.
                    data = filter.GetFilteredData(data, pre_data);
                    pre_data = filter.GetFilteredData(pre_data, null);
                }
                else
                {
                    if (ttc > 0)
                    {
                        // Only data is filtered here, with the stored m_PreData as its history.
                        TTcFilter filter = new TTcFilter();
                        filter.SetParameter("Sigma", ttc * m_SbRatio);
                        filter.SetParameter("Time Interval", 3);
                        data = filter.GetFilteredData(data, m_PreData);
                    }
                }
            }

            // Runs unless the deemphasis duration is 0 and the attenuation is exactly 1.
            if (m_Deemphasis != 0 || m_DeemphasisAttenuation != 1)
            {
                DeEmphasisFilter filter = new DeEmphasisFilter(m_SbRatio, m_DeemphasisAttenuation, m_Deemphasis);
                data = filter.GetFilteredData(data, pre_data);
                pre_data = filter.GetFilteredData(pre_data, null);
            }

            // One TimingFilter carries all jitter. SJ amplitudes go from UI to samples and
            // frequencies from Hz to cycles per sample; for example, 10 MHz at 2e9 samples/s gives
            // 0.005. RJ is scaled by m_SbRatio·√m_SbRatio, so 0.01 at ratio 4 becomes 0.08, and
            // 2·m_SbRatio is passed as the second argument.
            TimingFilter timingFilter = new TimingFilter();
            timingFilter.SetData(data, pre_data);
            for (int i = 0; i < m_SJAmplitude.Count; i++)
                timingFilter.AddSJ(m_SJAmplitude[i] * m_SbRatio, m_SJFrequency[i] / m_Awg.SamplingRate);
            for (int i = 0; i < m_RJAmplitude.Count; i++)
                if (m_RJAmplitude[i] > 0)
                    timingFilter.AddRJ(m_RJAmplitude[i] * m_SbRatio * Math.Sqrt(m_SbRatio), 2 * m_SbRatio);

            data = timingFilter.GetFilteredData();
            // The same filter object is reloaded with the preceding bits and no history, so they
            // are processed the same way.
            timingFilter.SetData(pre_data, null);
            pre_data = timingFilter.GetFilteredData();
            if (m_Noise > 0)
            {
                NoiseFilter filter = new NoiseFilter();
                filter.SetParameter("Amplitude", m_Noise);
                data = filter.GetFilteredData(data, pre_data);
                pre_data = filter.GetFilteredData(pre_data, null);
            }

            // The sampling rate may have changed since the filter was set, so it is passed again
            // before filtering.
            if (m_DeembeddingFilter != null)
            {
                Parameter[] param = {new Parameter("Sample Rate", m_Awg.SamplingRate)};
                m_DeembeddingFilter.SetParameter(param);
                data = m_DeembeddingFilter.GetFilteredData(data, pre_data);
                pre_data = m_DeembeddingFilter.GetFilteredData(pre_data, null);
            }

            // The frequency is given to the filter in cycles per sample.
            if (m_InterferenceAmplitude > 0)
            {
                InterferenceFilter ifilter = new InterferenceFilter();
                ifilter.SetParameter("Amplitude", m_InterferenceAmplitude);
                ifilter.SetParameter("Frequency", m_InterferenceFrequency / m_Awg.SamplingRate);
                data = ifilter.GetFilteredData(data, pre_data);
                pre_data = ifilter.GetFilteredData(pre_data, null);
            }

            if (m_Isi > 0)
            {
                IsiFilter isifilter = new IsiFilter();
                isifilter.SetParameter("Isi", m_Isi * m_SbRatio);
                data = isifilter.GetFilteredData(data, pre_data);
                pre_data = isifilter.GetFilteredData(pre_data, null);
            }

            // Null and every other IFilter type fail both checks, in which case the user filter
            // stage is skipped.
            if (m_Filter is StepResponseFilter)
            {
                Parameter[] param = { new Parameter("Sample Rate", m_Awg.SamplingRate) };
                m_Filter.SetParameter(param);
                data = m_Filter.GetFilteredData(data, pre_data);
                pre_data = m_Filter.GetFilteredData(pre_data, null);
            }
            else
                if (m_Filter is SparamFilter)
                {
                    Parameter[] param = { new Parameter("Sample Rate", m_Awg.SamplingRate) };
                    m_Filter.SetParameter(param);
                    data = m_Filter.GetFilteredData(data, pre_data);
                    pre_data = m_Filter.GetFilteredData(pre_data, null);
                }
            
            // The DSO bandwidth is divided by m_SbRatio before it is passed to the filter.
            if (m_DsoSimulate == true)
            {
                OszilloscopeFilter dsofilter = new OszilloscopeFilter(m_DsoQuantification, m_DsoNoise, m_DsoRj, m_DsoBandwidth / m_SbRatio);
                data = dsofilter.GetFilteredData(data, pre_data);
                pre_data = dsofilter.GetFilteredData(pre_data, null);
            }

            // Equalization is the last filter, so pre_data is no longer needed and is left
            // unfiltered.
            if (m_Equalization != 0 || m_EqualizationAttenuation != 1)
            {
                EqualizationFilter filter = new EqualizationFilter(m_SbRatio, m_EqualizationAttenuation, m_Equalization);
                data = filter.GetFilteredData(data, pre_data);
            }


            GC.Collect();       // collecting garbage to free memory!

            // DacScale is applied after all filters.
            for (int i = 0; i < data.Count; i++)
                data[i] *= m_DacScale;

            return data.ToArray();
        }

        /// <summary>
        /// Collects the FilterPoints of each enabled stage into one LevelIntervalFilter, with some
        /// differences from GetWaveForm: the raw m_TransitionTime is used without removing
        /// m_SampleSigma, the skew filter also receives deemphasis and attenuation, equalization
        /// depends on m_Equalization alone, and m_Filter is included whenever it is non-null.
        /// </summary>
        public LevelIntervalFilter GetTotalLevelIntervalFilter()
        {
            LevelIntervalFilter levInt = new LevelIntervalFilter();
           
    
            if (m_Isi > 0)
            {
                IsiFilter filter = new IsiFilter();
                filter.SetParameter("Isi", m_Isi * m_SbRatio);
                levInt.AddFilter(filter.FilterPoints);
            }

            if (m_Filter != null)
            {
                // The user filter's sample rate is set to the current AWG rate before its points
                // are read.
                m_Filter.SetParameter("Sample Rate", m_Awg.SamplingRate);
                levInt.AddFilter(m_Filter.FilterPoints);
            }

            if (m_DeembeddingFilter != null)
            {
                m_DeembeddingFilter.SetParameter("Sample Rate", m_Awg.SamplingRate);
                levInt.AddFilter(m_DeembeddingFilter.FilterPoints); 
            }
      
            if (m_Equalization != 0)
            {
                EqualizationFilter filter = new EqualizationFilter(m_SbRatio, m_EqualizationAttenuation, m_Equalization);
                levInt.AddFilter(filter.FilterPoints);
            }

            if (m_DeemphasisSkew > 0)
            {
                SkewFilter filter = new SkewFilter();
                filter.SetParameter("Sigma", m_TransitionTime * m_SbRatio);
                filter.SetParameter("Time Interval", 3);
                filter.SetParameter("Skew", m_DeemphasisSkew * m_SbRatio);
                filter.SetParameter("Deemphasis", m_Deemphasis);
                filter.SetParameter("Attenuation", m_DeemphasisAttenuation);
                levInt.AddFilter(filter.FilterPoints);
            }
            else
            {
                if (m_TransitionTime > 0)
                {

                    TTcFilter filter = new TTcFilter();
                    filter.SetParameter("Sigma", m_TransitionTime * m_SbRatio);
                    filter.SetParameter("Time Interval", 3);
                    levInt.AddFilter(filter.FilterPoints);
                }
            }
          
            return levInt;
        }

        /// <summary>
        /// Sets the shared VFMath.AbortCalculation flag, which this method does not clear, and
        /// passes the abort on to the user filter if one is set.
        /// </summary>
        public void AbortCalculation()
        {
            VFMath.AbortCalculation = true;
            if (m_Filter != null)
                m_Filter.AbortCalculation();
        }

        /// <summary>
        /// Adds two weighted waveforms sample by sample. The output takes the longer length and the
        /// shorter input repeats from its start. Example: lengths 4 and 6 give 6 samples, and
        /// sample 5 uses data1[1] with data2[5]. An empty input makes the modulo throw.
        /// </summary>
        public float[] MixWaveform(float[] data1, float[] data2, float factor1, float factor2)
        {
            int size = data1.Length;
            if (size < data2.Length)
                size = data2.Length;
            float[] output = new float[size];

            for (int i = 0; i < size; i++)
            {
                int a = i % data1.Length;
                int b = i % data2.Length;
                output[i] = data1[a] * factor1 + data2[b] * factor2;
            }
            return output;
        }

        public void SetSkew(double skewUI)
        {
            m_SkewUI = skewUI;
        }
        public void SetIsi(double isi)
        {
            m_Isi = isi;
        }
        /// <summary>
        /// Keeps a single RJ entry, adding it on first use and overwriting it afterwards; a value
        /// of 0 stays stored, but GetWaveForm skips it.
        /// </summary>
        public void SetRj(double rj)
        {
            if (m_RJAmplitude.Count == 0)
                m_RJAmplitude.Add((float)rj);
            else
                m_RJAmplitude[0] = (float)rj;
        }
        /// <summary>
        /// Creates the waveform based on input data.
        /// </summary>
        /// <param name="dataRate">the data rate in bits per seconds</param>
        /// <param name="data">the pattern of bits to transform</param>
        /// <param name="preData">the preceeding bits of the pattern.</param>
        public int SetSerialData(double dataRate, string data, string preData )
        { 
            // With a fixed rate the ratio comes from SetDataRate; otherwise CalculateSampleRate
            // picks the ratio and rate for this pattern length. Its returned roll-out factor is
            // not used here, because the other SetSerialData overload computes its own.
            if(Awg.FixedSampleRate) {
                SetDataRate(dataRate);
                return SetSerialData(data, preData);
            }
            CalculateSampleRate(data.Length, dataRate);
            return SetSerialData(data, preData);
        }

        /// <summary>
        /// Chooses m_SbRatio and the AWG sampling rate so that the pattern, repeated a roll-out
        /// number of times, fits the AWG memory and granularity, and returns that repetition count.
        /// One of three strategies sets the first ratio: a power-of-two search when max2Factors is
        /// set, a synchronous integer search, or a fixed offset below the maximum rate. The ratio
        /// is then rounded and the length adjusted.
        /// </summary>
        public int CalculateSampleRate(int dataLength, double dataRate, bool max2Factors=false)
        {
            // check for "normal" synchronous generation
            if (dataLength == 0)
            {
                throw new Exception("no data found");
            }
            double patternLength = dataLength;
             
            double SbRatio = 1;
            bool trySynchronous = m_TrySynchronous;
            if (max2Factors == true)
            {
                // require only 2 factors in formula for sample ratio:
                SbRatio = 1;
                // Doubles the ratio while twice the resulting rate is still below the maximum,
                // which ends with a rate in [max/2, max). Example: 100e6 bit/s with a 2e9 maximum
                // gives 16, that is 1.6e9.
                while (m_Awg.MaxSamplingRate > SbRatio * dataRate * 2)
                    SbRatio *= 2;

                // If that rate is below the AWG minimum, a search with halving steps, started at
                // twice the ratio, moves up or down until the rate is in range. Example: min 1.8e9
                // starting from 16: 32 is too high, 24 is too high, and 20 gives exactly 2e9 and
                // stops. It throws once the step falls below 1.
                if (SbRatio * dataRate < m_Awg.MinSamplingRate)
                {
                    double halfDelta = Math.Floor(SbRatio / 2);
                    SbRatio *= 2;
                    while (SbRatio * dataRate < m_Awg.MinSamplingRate || m_Awg.MaxSamplingRate < SbRatio * dataRate)
                    {
                        if (halfDelta < 1)
                            throw new Exception("Could not find sample ratio fitting into instrument requirements!");

                        if (SbRatio * dataRate < m_Awg.MinSamplingRate)
                        {
                            SbRatio += halfDelta;
                        }
                        else
                            if (m_Awg.MaxSamplingRate < SbRatio * dataRate)
                            {
                                SbRatio -= halfDelta;
                            }
                        halfDelta /= 2;
                    }
                }
            }
            else if (trySynchronous)
            {
                // Starts from the largest integer ratio under the maximum rate and walks
                // downwards, keeping the ratio with the smallest scale. Scale is VFMath.kgV of the
                // pattern's sample count and MinGranularity, divided by that sample count; a scale
                // of 1 ends the search at once.
                SbRatio = Math.Floor(m_Awg.MaxSamplingRate / dataRate);
                // Lowest sampling rate the walk may reach: MaxSamplingRate reduced by
                // m_MaxSampleBitOptimizationDeviation, but not below MinSamplingRate. With 2e9 and
                // 0.25 this is 1.5e9.
                double maxDataRate = Math.Floor(m_Awg.MaxSamplingRate * (1.0 - m_MaxSampleBitOptimizationDeviation));
                maxDataRate = Math.Max(maxDataRate, m_Awg.MinSamplingRate);
                // Because minScale starts at MinGranularity, a ratio is taken only when its scale
                // is below the granularity.
                int minScale = m_Awg.MinGranularity;
                for (double testSbRatio = SbRatio; ; testSbRatio--)
                {
                    int scale = (int)(VFMath.kgV((int)Math.Round(patternLength * testSbRatio), m_Awg.MinGranularity) / (patternLength * testSbRatio));
                    if (scale < minScale)
                    {
                        minScale = scale;
                        SbRatio = testSbRatio;
                        if (minScale == 1)
                            break;
                    }
                    // Stops before a ratio whose rate would fall below that floor.
                    if ((testSbRatio - 1) * dataRate < maxDataRate) // do not go below certain sample rates!
                        break;
                }

                // If no acceptable ratio was found, switch to non-synchronous generation at 200
                // MHz below the maximum rate, the same formula the else branch uses.
                if (SbRatio * dataRate < maxDataRate)
                {
                    SbRatio = (m_Awg.MaxSamplingRate - 200000000) / dataRate;
                    trySynchronous = false;
                }
            }
            else
            {
                SbRatio = (m_Awg.MaxSamplingRate - 200000000) / dataRate;
            }
            // A ratio below 1 would mean fewer than one sample per bit.
            if (SbRatio < 1)
                throw new Exception("Invalid Data Rate. The data rate is higher then the sampling rate.");

            // Largest fractional part of the ratio that the search below accepts; for example, 1e9
            // bit/s gives 0.004.
            double minDeviation = 4e6 / dataRate;

            SbRatio = Math.Round(SbRatio);
            
            // Memory length in samples. It and the roll-out factor double together until there are
            // at least 12000 samples; for example, 100 bits at ratio 20 go from 2000 to 16000 with
            // a roll-out of 8.
            double len = patternLength * SbRatio;
            int rollOutMultiplier = 1;
            
            // fast algorithm (increasing length till memory limit is fullfilled)
            while (len < 12000)
            {
                len *= 2;
                rollOutMultiplier *= 2;
            }


            // When the synchronous length fits in memory, it is multiplied by scale so it becomes
            // a multiple of the granularity, and the roll-out grows by the same factor.
            if (trySynchronous && len < m_Awg.MaxMemorySize / m_Awg.MinGranularity)
            {
                SbRatio *= (Math.Floor(len) / len);
                int scale = (int)(VFMath.kgV((int)Math.Floor(len), m_Awg.MinGranularity) / len);
                len *= scale;
                rollOutMultiplier *= scale;
            }
            else
            {
                // Otherwise the length is rounded down to a multiple of the granularity, or set to
                // MinMemorySize if that gives 0.
                len = Math.Floor(len / m_Awg.MinGranularity) * m_Awg.MinGranularity;
                if (len == 0)
                    len = m_Awg.MinMemorySize;
                // Grows the length one granule at a time while the next candidate ratio keeps a
                // fractional part of at most minDeviation and a rate within the maximum. The first
                // candidate that fails ends the loop, and the current length sets the ratio.
                while(true)
                {
                    SbRatio = (len + m_Awg.MinGranularity) / patternLength / rollOutMultiplier;
                    if (VFMath.Frac(SbRatio) > minDeviation || (SbRatio * dataRate) > m_Awg.MaxSamplingRate)
                    {
                        SbRatio = len / patternLength / rollOutMultiplier;
                        break;
                    }
                    len += m_Awg.MinGranularity;
                }
                // Shortens the length one granule at a time until the rate is no longer above the
                // maximum.
                while ((SbRatio * dataRate) > m_Awg.MaxSamplingRate)
                {
                    len -= m_Awg.MinGranularity;
                    SbRatio = len / patternLength / rollOutMultiplier;
                }
            }

            m_SbRatio = SbRatio;
            m_Awg.SamplingRate = m_SbRatio * dataRate;
            return rollOutMultiplier;
        }

        /// <summary>
        /// Builds m_Data and m_PreData by mapping '0' to −1 and every other character to +1,
        /// repeats each bit bitDoubling times, and resamples them. The pattern itself is repeated
        /// until its sample count is a whole number.
        /// </summary>
        public int SetSerialData(string data, string preData, int bitDoubling = 1)
        {
            if (data.Length == 0)
                throw new Exception("Pattern length is zero");

            // Finds the smallest repetition that makes the pattern's sample count whole to within
            // 0.001. Example: 10 bits at ratio 5.15 give 51.5 samples, so 2 repetitions (103
            // samples) are needed; at ratio 5.1 a single repetition gives 51.
            double val = data.Length * m_SbRatio * bitDoubling;
            int rollOutMultiplier = 1;
            for (; VFMath.Frac(rollOutMultiplier * val) > 0.001 && VFMath.Frac(rollOutMultiplier * val) < 0.999; rollOutMultiplier++) { }
            int rollOutMultiplierInc = rollOutMultiplier;
            double dataticks = data.Length*m_SbRatio * bitDoubling;
            m_RollOutMultiplier = 1;
            // Adds further multiples of that repetition until the length reaches MinMemorySize and
            // its rounded value is a multiple of MinGranularity, counting the steps in
            // m_RollOutMultiplier.
            while (dataticks * rollOutMultiplier < m_Awg.MinMemorySize
                || Math.Round(dataticks * rollOutMultiplier) % m_Awg.MinGranularity != 0)
            {
                rollOutMultiplier += rollOutMultiplierInc;
                m_RollOutMultiplier++;
            }
            // The loop always leaves rollOutMultiplier equal to rollOutMultiplierInc times
            // m_RollOutMultiplier, so this division returns the base repetition. Example: base 2
            // with two extra steps goes 2→4→6 while the count goes 1→2→3, and 6/3 = 2.
            rollOutMultiplier /= m_RollOutMultiplier;

            // Sample count after resampling; it must fit in AWG memory and stay at or below 2e9
            // samples.
            long memoryLength = (long)Math.Round(data.Length * m_SbRatio * rollOutMultiplier * bitDoubling);
            if (memoryLength > m_Awg.MaxMemorySize || memoryLength > 2000000000)
                throw new Exception("Too many bits. Reduce pattern length or modify data rate to be a divider of " + m_Awg.SamplingRate);
          
            // Capacity is reserved for the resampled length, although one value per bit is added
            // first.
            m_Data = new List<float>((int)memoryLength);
            GC.Collect();

            long len =  (long)(data.Length * rollOutMultiplier * bitDoubling);

            for (long k = 0; k < len; k++)
            {
                // k / bitDoubling repeats each bit, and the modulo restarts the pattern for each
                // repetition. Example: "10" with bitDoubling 2 gives +1, +1, −1, −1.
                long j = k / bitDoubling % data.Length;
                if (data[(int)j] == '0') 
                    m_Data.Add(-1);
                else
                    m_Data.Add(1);
                
            }

            m_PreData.Clear();
            // Preceding bits are doubled the same way but never repeated; null or empty leaves
            // m_PreData empty.
            if (preData != null && preData != "")
            {
                for (int i = 0; i < preData.Length * bitDoubling; i ++)
                {
                    if (preData[i / bitDoubling] == '0')
                        m_PreData.Add(-1);
                    else
                        m_PreData.Add(1);
                }
            }

            // Resampling uses the current ratio, transition time and negated skew. The main data
            // gets m_PreData as history and its return value is kept for GetWaveForm; the
            // preceding bits are resampled without history and their return value is dropped.
            m_SampleSigma = VFMath.ResampleData(m_SbRatio, m_TransitionTime, -m_SkewUI, m_Data, m_PreData.ToArray());
            if (m_PreData.Count > 0)
                VFMath.ResampleData(m_SbRatio, m_TransitionTime, -m_SkewUI, m_PreData, null);
            return rollOutMultiplier;
        }

        /// <summary>
        /// Sums several waveforms of equal length, each with its own scale and offset. The active
        /// string decides per bit which waveforms contribute: it holds one character per waveform
        /// for each bit, and a '1' includes that waveform.
        /// </summary>
        public float[] MixWaveforms(float[] scale, float[] offset, float[][] wave, string active)
        {
            if (scale.Length != offset.Length || scale.Length != wave.GetLength(0))
                throw new Exception("Number of waveform parameters do not match!");

            for (int i = 0; i < wave.GetLength(0); i++)
            {
                if (wave[0].Length != wave[i].Length)
                    throw new Exception("Mixing waveforms require to have exactly the same lenght at all waveforms");
            }

            int patternNo = 0;

            float[] output = new float[wave[0].Length];
            for (int i = 0; i < wave[0].Length; i++)
            {
                // Index of the active group: bit b ≥ 1 uses the group for bit b−1, and bit 0 uses
                // group 0. Example: 2 waveforms at ratio 4 put sample 9 in bit 2, giving index 2,
                // so active[2] and active[3] apply. The string must be long enough for the last
                // bit reached.
                patternNo = (int)Math.Floor(i / m_SbRatio) * scale.Length - scale.Length;
                if (patternNo < 0)
                    patternNo = 0;
                for (int j = 0; j < scale.Length; j++)
                {
                    if (active[patternNo + j] == '1')
                        output[i] += wave[j][i] * scale[j] + offset[j];
                }
            }
            return output;
        }

        /// <summary>
        /// Builds a Gaussian pulse of about 6·sigma samples whose samples sum to area.
        /// </summary>
        public float[] CalculateSpike(float sigma, float area)
        {
            float spikeGauss;

            float spikeArea = 0;

            const float sFactor = 3;

            float[] spikeData = new float[(int)(2 * sigma * sFactor)];

            // Centers the curve in the array; for sigma 2 the array has 12 samples and x runs from
            // −6 to 5.
            double center = spikeData.Length / 2 - sigma * sFactor;

            for (int i = 0; i < spikeData.Length; i++)
            {
                double x = i - sigma * sFactor + center;
                // The exponent divides x² by sigma² alone.
                spikeGauss = (float)Math.Exp(-(x * x / (sigma * sigma)));
                spikeArea += spikeGauss;
                spikeData[i] = spikeGauss;
            }

            // normalize area
            spikeArea /= area;
            // Dividing by the raw total over area makes the samples sum to area; for example, a
            // raw total of 3.5 with area 7 doubles each sample.
            for (int i = 0; i < spikeData.Length; i++)
            {
                spikeData[i] = spikeData[i] / spikeArea;
            }

            return spikeData;
        }

        /// <summary>
        /// Adds or subtracts a spike centered at a bit position, converted to a sample index by
        /// m_SbRatio. It acts only where the signal has the opposite polarity: positive spikes go
        /// only on negative samples and negative spikes only on positive ones. The converted index
        /// must lie inside data.
        /// </summary>
        public void AddSpike(float[] data, float[] peak, int position, bool positive)
        {
            int j = 0;
            position = (int)(position * m_SbRatio);
            if ((positive && data[position] < 0) || ((!positive) && data[position] > 0))
                for (int i = position - peak.Length / 2; i < position + peak.Length / 2; i++)
                {
                    // Samples beyond either end are skipped, but j still advances so the spike
                    // stays aligned.
                    if (i < 0 || i >= data.Length)
                    {
                        j++;
                        continue;
                    }
                    if (positive)
                        data[i] += peak[j];
                    else
                        data[i] -= peak[j];

                    j++;
                }
        }

        /// <summary>
        /// Prepends a delay given in seconds, converted to samples, truncated down to a multiple of
        /// MinGranularity and filled with the first sample. Example: 3 ns at 2e9 samples/s is 6
        /// samples, which becomes 4 with a granularity of 4.
        /// </summary>
        public float[] DelayWaveform(float[] data, double delay)
        {
            int delay2 = (int)(delay * m_Awg.SamplingRate / m_Awg.MinGranularity) * m_Awg.MinGranularity;
            
            float[] output = new float[data.Length + delay2];

            for (int i = 0; i < delay2; i++)
                output[i] = data[0];

            for (int i = 0; i < data.Length; i++)
                output[i + delay2] = data[i];

            return output;
        }

        /// <summary>
        /// Folds the waveform into a two-UI window for eye display. Row 0 holds the x position in
        /// UI and row 1 the value; every sample is stored twice, the second copy one UI later.
        /// </summary>
        public float[,] GetFoldedWaveform(float[] input)
        {
            float[,] output = new float[2, input.Length * 2];
            double offset = -0.5;

            for (int i = 0; i < input.Length; i++)
            {
                // i/m_SbRatio modulo 2, minus 0.5, gives a position in [−0.5, 1.5), and negative
                // positions wrap by adding 2. Example: at ratio 4, sample 1 sits at 0.25 UI, which
                // gives 1.75, and its copy lands at 0.75.
                output[0, i] = (float)(i / m_SbRatio - Math.Floor((0.5 * i / m_SbRatio)) * 2 + offset);
                output[0, input.Length + i] = output[0, i] + 1;
                if (output[0, i] < 0)
                    output[0, i] += 2;
                if (output[0, input.Length + i] > 2)
                    output[0, input.Length + i] -= 2;
                output[1, i] = input[i];
                output[1, input.Length + i] = input[i];
            }
            return output;
        }

        /// <summary>
        /// Counts the resampled folded trace into an xSize by ySize grid spanning 0 to 2 UI and
        /// −1.5 to 1.5 in value, then scales the grid so the fullest cell is 1.
        /// </summary>
        public float[,] Get2DimHistogram(float[,] foldedData, int xSize, int ySize)
        {
            float[,] output = new float[xSize, ySize];

            // Interpolates 50 points per input point before binning.
            float[,] resampled = ResampleData(50, foldedData);

            float max = 0;

            int lastxPos = -1;

            for (int i = 0; i < resampled.Length / 2; i++)
            {
                int xPos = (int)Math.Floor(resampled[0, i] / 2 * xSize);
                if (xPos >= xSize) xPos = xSize - 1;
                if (xPos < 0) xPos = 0;
                int yPos = (int)Math.Floor(((resampled[1, i] + 1.5) / 3 * ySize));
                if (yPos >= ySize) yPos = ySize - 1;
                if (yPos < 0) yPos = 0;

                // A point is counted only when its column lies to the right of the previous
                // point's column, so a trace adds at most one count per column per pass, and a
                // point that wraps back to the left is not counted.
                if (lastxPos < xPos)
                {
                    output[xPos, yPos]++;
                    if (output[xPos, yPos] > max)
                        max = output[xPos, yPos];
                }

                lastxPos = xPos;
            }



            for (int i = 0; i < ySize; i++)
                for (int j = 0; j < xSize; j++)
                    output[j, i] /= max;

            return output;


        }

        /// <summary>
        /// Builds a histogram over xSize columns of where the folded trace meets the given level,
        /// scaled so the largest column is 1.
        /// </summary>
        public float[] GetVerticalHistogram(float[,] foldedData, double voltage, int xSize)
        {

            float[] output = new float[xSize];
            float max = 0;
            double derrivative_significance = 0.01;
            for (int i = 0; i < foldedData.GetLength(1) - 1; i++)
            {
                // Only segments that move forward in x are used, which leaves out the jumps where
                // the fold wraps around.
                if (foldedData[0, i] < foldedData[0, i + 1])
                {
                    // Prüfung aller Signalstrecken welche den Pegel voltage überqucren.
                    if ((foldedData[1, i] <= voltage && foldedData[1, i + 1] >= voltage) || (foldedData[1, i] >= voltage && foldedData[1, i + 1] <= voltage) || (foldedData[1, i] >= voltage - derrivative_significance && foldedData[1, i] < voltage + derrivative_significance))
                    {


                        // Slope of the segment, and the x where its line meets the level,
                        // converted to a column index.
                        double derrivative = (foldedData[1, i] - foldedData[1, i + 1]) / (foldedData[0, i] - foldedData[0, i + 1]);
                        double num = foldedData[0, i] + (voltage - foldedData[1, i]) / derrivative;
                        num = num / 2 * xSize;



                        int iStart = (int)Math.Floor((double)(foldedData[0, i] / 2 * xSize)) + 1;
                        int iEnd = (int)Math.Floor((double)(foldedData[0, i + 1] / 2 * xSize));
                        int crossing = (int)Math.Floor(num);
                        // Every other column the segment spans is counted when the line lies
                        // within 0.01 of the level at that column's left edge.
                        for (int j = iStart; j <= iEnd; j++)
                        {
                            if (crossing != j)
                            {
                                // Checks for Signals and derivatives where Y = voltage is not in X bin.
                                double xTest = j * 2.0 / xSize;
                                double yTest = derrivative * (xTest - foldedData[0, i]) + foldedData[1, i];
                                if (yTest >= voltage - derrivative_significance && yTest <= voltage + derrivative_significance)
                                {
                                    // Steep slopes, where slope·0.01 reaches 0.5, add |1/slope|
                                    // instead of 1, so they weigh less; negative slopes always add
                                    // 1.
                                    if (derrivative * derrivative_significance < 0.5)
                                        output[j % xSize]++;
                                    else
                                        output[j % xSize] += (float)Math.Abs(1 / derrivative);

                                    if (output[j % xSize] > max)
                                        max = output[j % xSize];
                                }
                            }
                        }

                        // The crossing column itself is counted once, with the same weighting, if
                        // it lies within the segment's span.
                        crossing %= xSize;
                        if (crossing <= iEnd && crossing >= iStart)
                        {
                            if (derrivative * derrivative_significance < 0.5)
                                output[(int)crossing % xSize]++;
                            else
                                output[crossing] += (float)Math.Abs(1 / derrivative);
                            if (output[crossing] > max)
                                max = output[crossing];
                        }
                    }
                }
            }

            for (int i = 0; i < xSize; i++)
            {
                output[i] = output[i] / max;
            } 

            return output;
        }


        /// <summary>
        /// Set the sinusoidal jitter.
        /// 
        /// Additional sinusoidal jitter can be added with second SJ.
        /// </summary>
        /// <param name="amplitude">amplitude of the jitter as unit interval (UI)</param>
        /// <param name="frequency">frequency in Hz</param>
        /// <param name="amplitude2">use only non zero values for an optional second source of jitter</param>
        /// <param name="frequency2">use only non zero values for an optional second source of jitter</param>
        public void SetSJitter(double amplitude, double frequency, double amplitude2 = 0, double frequency2 = 0)
        {
            // A non-positive first amplitude removes all SJ entries, including a second source.
            if(amplitude <= 0) {
                m_SJAmplitude.Clear();
                m_SJFrequency.Clear();
            } else { 
                // The second pair is written only when amplitude2 and frequency2 are both
                // non-zero; otherwise an earlier second pair stays in place.
                if (m_SJAmplitude.Count == 0) {
                    m_SJAmplitude.Add((float)amplitude);
                    if (amplitude2 != 0 && frequency2 != 0)
                        m_SJAmplitude.Add((float)amplitude2);
                } else {
                  m_SJAmplitude[0] = (float)amplitude;
                  if (amplitude2 != 0 && frequency2 != 0) {
                    if (m_SJAmplitude.Count <= 1) {
                      m_SJAmplitude.Add((float)amplitude2);
                    } else {
                      m_SJAmplitude[1] = (float)amplitude2;
                    }
                  }
                }
                if (m_SJFrequency.Count == 0) {
                    m_SJFrequency.Add((float)frequency);
                    if(amplitude2 != 0 && frequency2 != 0)
                        m_SJFrequency.Add((float)frequency2);
                } else {
                  m_SJFrequency[0] = (float)frequency;
                  if (amplitude2 != 0 && frequency2 != 0) {
                    if (m_SJFrequency.Count <= 1) {
                      m_SJFrequency.Add((float)frequency2);
                    } else {
                      m_SJFrequency[1] = (float)frequency2;
                    }
                  }
                }
            }        
        }

        /// <summary>
        /// Set the interference.
        /// </summary>
        /// <param name="amplitude">amplitude of the interference in Volt</param>
        /// <param name="frequency">frequency of the interference in Hz</param>
        public void SetInterference(double amplitude, double frequency)
        {
            m_InterferenceAmplitude = (float)amplitude;
            m_InterferenceFrequency = (float)frequency;
        }

        /// <summary>
        /// Set Deemphasis.
        /// </summary>
        /// <param name="attenuation">Attenuation value as 0..1</param>
        /// <param name="deemphasis">Duration of deemphasis i.p., value >= 0</param>
        public void SetDeemphasis(double attenuation, double deemphasis)
        {
            // The stage stays off only with attenuation 1 and deemphasis 0.
            m_DeemphasisAttenuation = attenuation;
            m_Deemphasis = deemphasis;
        }

        /// <summary>
        /// Set Equalization.
        /// </summary>
        /// <param name="attenuation">Attenuation value as 0..1</param>
        /// <param name="equalization">Duration of equalization i.p., value >= 0</param>
        public void SetEqualization(double attenuation, double equalization)
        {
            m_EqualizationAttenuation = attenuation;
            m_Equalization = equalization;
        }

        /// <summary>
        /// Set the noise
        /// </summary>
        /// <param name="noise">the noise as 3 sigma value at the output</param>
        public void SetNoise(double noise)
        {
            m_Noise = noise;
        }

        /// <summary>
        /// Set the transition times required between bits.
        /// </summary>
        /// <param name="width">the value for the transition time in seconds.</param>
        public void SetTransitionTimes(double width)
        {
            Console.WriteLine("TTC_wanted: " + width);
            // A zero width does not return here; it falls through and is stored as 0 by the
            // minimum check below.
            if (width == 0)
            {
                m_TransitionTime = 0;
            }
            // The data rate is derived from the current sampling rate and ratio, so the rate must
            // be set up before this call.
            double dataRate = m_Awg.SamplingRate / m_SbRatio;
            // Values below 1e-5 are taken as seconds and turned into UI, and larger values are
            // used as UI; for example, 30 ps at 10 Gbit/s becomes 0.3 UI.
            if (width < 1e-5)
                width = width * dataRate;
            Console.WriteLine("TTC_wanted [ps]: " + width / dataRate * 1e12);
            Console.WriteLine("datarate: " + dataRate + "; samplingRate: " + m_Awg.SamplingRate + "; SbRatio: " + m_SbRatio);
            // taking into account remote measurement
            double ttcRM = -0.2; // UI
            // The smallest transition is 0.636 sample periods, which is 0.636/m_SbRatio in UI;
            // narrower requests are stored unchanged.
            double minttc = 0.636 / m_Awg.SamplingRate;
            double minTtcSample = dataRate * minttc;
            width = width + 0.0;
            if (width < minTtcSample)
            {
                m_TransitionTime = width;
                return;
            }
            // Otherwise the minimum is removed in quadrature after both values are shifted by
            // −ttcRM. At ratio 4 the minimum is 0.159, so 0.3 UI becomes √(0.5² − 0.359²) ≈ 0.348.
            width = Math.Sqrt((width - ttcRM) * (width - ttcRM) - (minTtcSample - ttcRM) * (minTtcSample - ttcRM));
            m_TransitionTime = width;
            Console.WriteLine("TTC_Set: " + width);
        }

        /// <summary>
        /// A positive skew routes the transition stage through SkewFilter.
        /// </summary>
        public void SeSkewParameter(double skew)
        {
            m_DeemphasisSkew = skew;
        }

        /// <summary>
        /// Resamples the input data at a new sampling rate. Data will be stretched or compresses
        /// in both directions (value and time).
        /// </summary>
        /// <param name="sampleFactor"> the relation between new sampling rate and old. </param>
        /// <param name="data">the original data.</param>
        /// <returns>the resampled data</returns>
        internal float[,] ResampleData(double sampleFactor, float[,] data)
        {
            // Interpolates the folded data to sampleFactor times as many points, treating the
            // input as circular so the last point pairs with the first.
            int oldSize = data.GetLength(1);
            if (oldSize * sampleFactor > 1000000)
                sampleFactor = 10000000.0 / oldSize;
            int newSize = (int)(oldSize * sampleFactor);
            float[,] returnData = new float[2, newSize];

            for (int i = 0; i < newSize; i++)
            {
                float oldI = (float)(i / sampleFactor);
                int iStart = (int)Math.Floor(oldI);
                float rest = oldI - iStart;
                int iEnd = iStart + 1;
                if (iEnd >= oldSize)
                    iEnd -= oldSize;

                float vstart = data[0, iStart];
                float vend = data[0, iEnd];
                float ustart = data[1, iStart];
                float uend = data[1, iEnd];

                // When x wraps from the end of the window to its start, vend is raised by 2 so
                // interpolation runs forward; if the estimate passes 2, both ends drop by 2 to
                // keep the result inside the window.
                if (vend < vstart)
                {
                    vend += 2;
                    float val = vstart * (1 - rest) + (vend + 2) * rest;
                    if (val > 2)
                    {
                        vstart -= 2;
                        vend -= 2;
                    }
                }

                float val1 = vstart * (1 - rest) + vend * rest;
                returnData[0, i] = val1;
                // The value is interpolated linearly against the interpolated x.
                returnData[1, i] = (float)(ustart + (uend - ustart) / (vend - vstart) * (val1 - vstart));
            }
            return returnData;
        }

        public void SetFilter(IFilter filter)
        {
            m_Filter = filter;
        }

        public void SetDeembedding(VFsParameter[] sparams)
        {
            // Null or an empty array removes de-embedding; otherwise an SparamFilter in
            // de-embedding mode is built from the parameters.
            if (sparams == null || sparams.Length == 0)
            {
                m_DeembeddingFilter = null;
                return;
            }

            SparamFilter filter = new SparamFilter();
            filter.Deembedd = true;
            filter.ConvertToTimeDomain(new List<VFsParameter>(sparams),null);
            SetDeembedding(filter);
        }

        public void SetDeembedding(SparamFilter filter)
        {
            m_DeembeddingFilter = filter;
        }

        public void SetDeembedding(StepResponseFilter filter)
        {
            m_DeembeddingFilter = filter;
        }

        public double GetSampleRatio()
        {
            // Samples per bit, which may be non-integer.
            return m_SbRatio;
        }

        public void SetMinimumPatternLength(int patternLength)
        {
            m_MinimumPatternLength = patternLength;
        }

        /// <summary>
        /// Enables/Disables DSO Simulation
        /// </summary>
        public void SetDsoSimulation(bool simulateDso, double noise, int quantificationSteps, double rj_rms, double bandwidth)
        {
            // The other arguments are stored only when enabling; disabling ignores them and keeps
            // the earlier values.
            m_DsoSimulate = simulateDso;
            if (simulateDso == true)
            {
                m_DsoNoise = noise;
                m_DsoQuantification = quantificationSteps;
                m_DsoRj = rj_rms;
                m_DsoBandwidth = bandwidth;
            }
        }

    }
}
