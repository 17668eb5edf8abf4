/*
 * Adds uniform random noise to every raw sample. GetFilteredData seeds a fresh Random and reads
 * the Bandwidth parameter into m_RenewValue. It then calls ApplyFilter once per index and collects
 * the results in order. Null or empty raw data yields null rather than an empty list.
 */
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
    internal class NoiseFilter : Filter, IFilter
    {
        private int m_RawDataCount;
        private Random m_Random;
        private double jValueActual;
        private int m_RenewValue = 10000;
        public NoiseFilter()
        {
            m_Parameters = new[]
                                    {
                                        new Parameter("Amplitude", 0.1),
                                        new Parameter("Bandwidth", 20000d)
                                    };
        }

        public override List<float> GetFilteredData()
        {
            if (m_RawData == null || m_RawData.Count == 0)
            {
                return null;
            }
            m_RawDataCount = m_RawData.Count;
            var data = new List<float>(m_RawDataCount);
            var d = m_RawData[0];    
            jValueActual = 0;
            // Bandwidth is rounded to an integer, so 20000.4 becomes 20000. This sets the weight
            // 1/m_RenewValue of the running average in ApplyFilter.
            m_RenewValue = (int)Math.Round(m_Parameters[1].Value);

            m_Random = new Random();
            for (var i = 0; i < m_RawDataCount; i++)
            {
                data.Add(ApplyFilter(i));
            }
            return data;
        }

        protected override void RecalculateFilter()
        {
            m_Random = new Random();
        }
        protected override float ApplyFilter(int index)
        {
            // Maps the [0, 1) range of NextDouble onto [-1, 1). With Amplitude 0.1, a draw of 0.75
            // gives q = 0.5, which scales to an added offset of 0.05.
            float q = (float)(2 * m_Random.NextDouble() - 1);
            if(q == 0)
            {
                q = 0;
            }
            else
            {
                q = (float)(m_Parameters[0].Value * q);
            }

            jValueActual = ((jValueActual * (m_RenewValue - 1)) + q) / m_RenewValue;

            var v = m_RawData[index] + q;
            return v;
        }
    }
}
