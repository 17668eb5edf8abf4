/*
 * Applies random timing jitter to the raw data. Each output sample is read from the raw data at a
 * position shifted by a smoothed random offset. The value is found by linear interpolation,
 * wrapping around the end of the array. The Bandwidth parameter sets how strongly successive
 * offsets are averaged.
 */
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
    internal class RjFilter : Filter, IFilter
    {
        private int m_RawDataCount;
        private Random m_Random;
        private float jValueActual;
        private int m_RenewValue = 10;
        public RjFilter()
        {
            m_Parameters = new[]
                                    {
                                        new Parameter("Amplitude", 0.1),
                                        new Parameter("Bandwidth", 20d)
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
            float q = (float)m_Random.NextDouble();
            // A zero draw would make the logarithm infinite, so it is replaced by a fixed offset
            // of 15 times Amplitude.
            if (q == 0)
            {
                q = (float)m_Parameters[0].Value*15; //Insert maximum jitter value
            }
            else
            {
                q = (float)(m_Parameters[0].Value * Math.Sqrt(-Math.Log(q)));
            }
            // Running average with weight 1/m_RenewValue, reset to 0 at the start of each
            // GetFilteredData call. With Bandwidth 20, each new offset contributes a twentieth.
            jValueActual = ((jValueActual * (m_RenewValue - 1)) + q) / m_RenewValue;
            var jPos = index + jValueActual;
            var jFloor = (int)Math.Floor(jPos);
            // With index 5 and offset 0.3, jFloor is 5 and c is 0.3, so the result is 0.7*raw[5] +
            // 0.3*raw[6].
            var c = jPos - jFloor;
            if (jFloor < 0)
            {
                jFloor = m_RawDataCount + jFloor;
            }
            jFloor = jFloor % m_RawDataCount;
            var jCeiling = jFloor + 1;
            // At the last index the upper neighbour wraps to element 0, so interpolation treats
            // the data as circular.
            if (jCeiling >= m_RawDataCount)
            {
                jCeiling = jCeiling - m_RawDataCount;
            }
            var v = (float)(m_RawData[jFloor] * (1 - c) + m_RawData[jCeiling] * c);
            return v;
        }
    }
}
