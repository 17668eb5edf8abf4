/*
 * Resamples the raw data at time-shifted positions to inject timing jitter. Each registered
 * ShiftedIndex delegate returns an offset for an output index. ApplyFilter adds all the offsets to
 * the index and linearly interpolates between neighbouring raw samples, treating the data as
 * periodic. AddSJ snaps its frequency to the length of the current raw data, so SetRawData must
 * come before AddSJ for that adjustment to happen.
 */
using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class TimingFilter : Filter
    {
        /// <summary>
        /// The offsets are summed in registration order for every output sample.
        /// </summary>
        List<ShiftedIndex> m_Filter;
        /// <summary>
        /// Raw length that ApplyFilter wraps against; GetFilteredData sets it before any
        /// ApplyFilter call.
        /// </summary>
        int m_RawDataCount;

        public TimingFilter() :
            base()
        {
            m_Filter = new List<ShiftedIndex>();
        }

        public void AddTimingFilter(ShiftedIndex si)
        {
            m_Filter.Add(si);
        }

        public void ClearTimingFilter()
        {
            m_Filter.Clear();
        }

        public void AddSJ(double amplitude, double frequency)
        {
            // The frequency is given in cycles per sample and is converted to radians per sample.
            // Halving the amplitude makes the peak-to-peak shift equal the given amplitude.
            frequency = 2 * Math.PI * AdjustFrequency(frequency);
            amplitude /= 2;
            AddTimingFilter(new ShiftedIndex((index) => {
                return amplitude * Math.Sin(frequency * index);
            }));
        }

        public void AddRJ(double amplitude, double bandwidth)
        {
            double jValue;
            var rndgen = new Random();
            var jValueActual = 0.0;
            if (bandwidth < 1.0) {
                bandwidth = 1.0;
            }
            AddTimingFilter(new ShiftedIndex((index) => {
                // amplitude*sqrt(-ln u), with u uniform, is Rayleigh-shaped and never negative. A
                // u of 0 would make the log infinite, so that case is capped at amplitude*15.
                jValue = rndgen.NextDouble();
                if (jValue == 0) {
                    jValue = amplitude * 15;
                } else {
                    jValue = amplitude * Math.Sqrt(-Math.Log(jValue));
                }
                // Moving average with weight 1/bandwidth, kept in the captured jValueActual, which
                // persists across calls and across GetFilteredData runs. Bandwidth 4 gives
                // 0.75*old + 0.25*new, and bandwidth 1 applies no smoothing.
                jValueActual = (jValueActual * (bandwidth - 1) + jValue) / bandwidth;
                return jValueActual;
            }));
        }

        private double AdjustFrequency(double frequency)
        {
            if ((m_RawData == null) || (m_RawData.Count == 0)) {
                return frequency;
            }
            m_RawDataCount = m_RawData.Count;
            // Rounds to a whole number of cycles. E.g. 1000 samples at 0.0123 gives round(12.3123)
            // = 12, so f = 0.012, which is within 11% and accepted; 0.0004 rounds to 0 cycles and
            // throws.
            var f = Math.Round((m_RawDataCount + 1) * frequency) / m_RawDataCount;                
            if (frequency > 0.0 && Math.Abs(f / frequency - 1.0) > 0.11) {
                throw new Exception("Cannot inject jitter at the desired frequency, " +
                    "because the block is too short for the given frequency");
            }
            return f;
        }

        public override List<float> GetFilteredData()
        {
            if ((m_RawData == null) || (m_RawData.Count==0)) {
                return null;
            }
            m_RawDataCount = m_RawData.Count;
            List<float> result = new List<float>(m_RawDataCount);
            for (int i = 0; i < m_RawDataCount; i++) {
                result.Add(ApplyFilter(i));
            }
            return result;
        }

        protected override float ApplyFilter(int index)
        {
            var indexFiltered = (double)index;
            foreach (var f in m_Filter) {
                // Each delegate is called exactly once per sample, in index order, which drives
                // the random-jitter delegate's running state.
                indexFiltered += f(index);
            }
            int idx = (int)Math.Floor(indexFiltered);
            var t = (float)(indexFiltered - idx);
            // Floor splits the shifted position into a sample index and a fraction t. Adding the
            // length once wraps positions down to minus the length, and the modulo wraps any
            // overshoot; e.g. with 10 samples, position 9.4 mixes 0.6*raw[9] with 0.4*raw[0].
            if (idx < 0) {
                idx = m_RawDataCount + idx;
            }
            idx = idx % m_RawDataCount;
            int idx2 = idx + 1;
            if (idx2 >= m_RawDataCount) {
                idx2 -= m_RawDataCount;
            }
            return (float)(m_RawData[idx] * (1 - t) + m_RawData[idx2] * t);
        }
    }
}
