/*
 * Holds one channel's timing, level, AWG amplifier and impairment settings as public fields that
 * are changed through internal setters. The jitter and interference setters build a new
 * JitterPoint on every call rather than changing the existing one, so a reference taken earlier
 * keeps the old values.
 */
using System;



namespace TelbeRen.ValiFrame.Instruments
{
    public class MipiChannelSettings
    {
        public double Skew;
        public double SoftwareDelay;
        public double Delay;
        public double HwSkew;
        public MipiLevels CorrectedLevels;
        public double AwgAmplitude;
        public double AwgOffset;
        public JitterPoint SJ;
        public JitterPoint RJ;
        public JitterPoint HsInterference;
        public JitterPoint LpInterference;
        public IFilter Isi;
        public double LpTransitionTime;
        public double HsTransitionTime;

        public double SpikeEnergy;
        public double SpikeThreshold;
        public bool SpikePositive;

        internal void SetCorrectedLevels(MipiLevels correctedLevels)
        {
            CorrectedLevels = correctedLevels;
        }

		internal void SetAwgAmplifier(double amplitude, double offset)
		{
            AwgAmplitude = amplitude;
            AwgOffset = offset;
		}

        internal void SetDelay(double delay)
        {
            Delay = delay;
        }

        internal void SetSkew(double skew)
        {
            Skew = skew;
        }

        internal void SetSJ(double amplitudeUI, double jFrequency)
        {
            SJ = new JitterPoint(JitterE.Periodic, amplitudeUI, jFrequency);
        }

        /// <summary>
        /// Random jitter carries an RMS amplitude and a frequency of 0.
        /// </summary>
        internal void SetRJ(double amplitudeUiRms)
        {
            RJ = new JitterPoint(JitterE.Random, amplitudeUiRms, 0);
        }

        internal void SetHsInterference(double amplitude, double frequency)
        {
            HsInterference = new JitterPoint(JitterE.Periodic, amplitude, frequency);
        }

        internal void SetLpInterference(double amplitude, double frequency)
        {
            LpInterference = new JitterPoint(JitterE.Periodic, amplitude, frequency);
        }

        /// <summary>
        /// The parameter must be a SparamFilter, though the field stores any IFilter.
        /// </summary>
        internal void SetIsi(SparamFilter filter)
        {
            Isi = filter;
        }
    }
}
