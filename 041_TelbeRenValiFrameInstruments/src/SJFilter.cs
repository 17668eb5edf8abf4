/*
 * Applies sinusoidal jitter to the raw data. Each output sample is read at its index displaced by
 * a sine of m_AdjustedFrequency cycles per sample, using linear interpolation. Before sampling,
 * CalculateAdjustedFrequency picks an upsampling factor and stores a frequency that fits a whole
 * number of cycles into the output. The output length is the raw count times that factor.
 */
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
    public class SJFilter : Filter, IFilter
    {
        private double m_AdjustedFrequency;
        private int m_RawDataCount;
        public SJFilter()
        {
            m_Parameters = new[]
                                    {
                                        new Parameter("Amplitude", 0.1),
                                        new Parameter("Frequency", 1e6)
                                    };

        }

        public override List<float> GetFilteredData()
        {
            if (m_RawData == null || m_RawData.Count == 0)
            {
                return null;
            }
            m_RawDataCount = m_RawData.Count;

            var intervalMultiplier = CalculateAdjustedFrequency();

            var data = new List<float>(m_RawDataCount * intervalMultiplier);
            var d = m_RawData[0];
            // Indices run past the raw count whenever the factor exceeds 1. ApplyFilter wraps them
            // back with a modulo, so the raw data repeats.
            for (var i = 0; i < m_RawDataCount * intervalMultiplier; i++)
            {
                data.Add(ApplyFilter(i));
            }
            return data;
        }

        private int CalculateAdjustedFrequency()
        {
            var unadjustedFrequency = m_Parameters[1].Value;
            // m is the number of cycles across the raw data, and the first loop raises the factor
            // until at least 10 cycles fit. For a frequency of 0.003 and 1000 samples, factors 1
            // to 3 give 3, 6 and 9 cycles, and factor 4 gives 12.
            var m = unadjustedFrequency * m_RawDataCount;
            //adjust frequency to avoid beat frequencies with data array length
            //max upmapling of 100times
            var intervalMultiplier = 1;
            // Upsampling stops at the 100 times cap, also for zero or negative frequencies.
            while (m < 10 && intervalMultiplier < 100)//frequency down to 10Hz
            {
                intervalMultiplier += 1;
                m = unadjustedFrequency * m_RawDataCount * intervalMultiplier;
            }
            do
            {
                // Rounds to a whole number of cycles over count*factor samples. In the example,
                // 4000*0.003 = 12 leaves the frequency unchanged, so 4 is returned. A relative
                // change above 1% tries the next factor instead.
                m_AdjustedFrequency = Math.Round(m_RawDataCount * intervalMultiplier * unadjustedFrequency) / (m_RawDataCount * intervalMultiplier); //available frequencies within time window with upmapling
                if (Math.Abs(m_AdjustedFrequency - unadjustedFrequency) / unadjustedFrequency > 0.01)
                {
                    intervalMultiplier++;
                }
                else
                {
                    return intervalMultiplier;
                }
            } while (intervalMultiplier <= 100);
            // If factor 100 also fails, the loop exits at 101 and steps back to 100, keeping the
            // frequency computed for 100.
            intervalMultiplier--;
            return intervalMultiplier;
        }

        /// <summary>
        /// The displacement peaks at Amplitude/2 on either side, so the default 0.1 moves positions
        /// by at most 0.05 samples.
        /// </summary>
        protected override float ApplyFilter(int index)
        {
            //sinus between two data points with steps = frequency
            var jPos = (float)(index + (m_Parameters[0].Value / 2) * Math.Sin(2 * Math.PI * index * m_AdjustedFrequency));
           
            var jFloor = (int)Math.Floor(jPos);
            var c = jPos - jFloor;            
            if (jFloor < 0)
            {
                jFloor = m_RawDataCount + jFloor;
            }
            jFloor = jFloor % m_RawDataCount;
            var jCeiling = jFloor + 1;           
            if (jCeiling >= m_RawDataCount)
            {
                jCeiling = jCeiling - m_RawDataCount;
            }

            var v = m_RawData[jFloor] * (1 - c) + m_RawData[jCeiling] * c;
            
            return v;
        }
    }
}
