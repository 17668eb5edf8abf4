/*
 * Adds a sine wave of the given amplitude to each raw sample, taking the frequency in cycles per
 * sample index. It overrides GetFilteredData without checking the abort flag, so AbortCalculation
 * does not stop it, and it uses no taps.
 */
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments
{
    internal class InterferenceFilter : Filter, IFilter
    {

        int m_RawDataCount;
        double m_AdjustedFrequency;

        public InterferenceFilter()
        {
            m_Parameters = new Parameter[] { new Parameter("Amplitude", 0.1), new Parameter("Frequency", 20000) };
        }

        public override List<float> GetFilteredData()
        {
                if (m_RawData == null || m_RawData.Count == 0)
                {
                    return null;
                }

                m_RawDataCount = m_RawData.Count;
                // RecalculateFilter is not overridden in this class, so the empty base version
                // runs here.
                RecalculateFilter();
                CalculateAdjustedFrequency();
                List<float> newData = new List<float>(m_RawDataCount);
                float firstVal = m_RawData[0];

                // This is very naive
                for (int i = 0; i < m_RawDataCount; i++)
                {
                    newData.Add(ApplyFilter(i));
                }
                return newData;
        }

        private void CalculateAdjustedFrequency()
        {
            double frequency = m_Parameters[1].Value;
            // Rounds the frequency so the record holds a whole number of cycles: 1000 samples at
            // 0.0123 give round(12.3)/1000 = 0.012.
            m_AdjustedFrequency = Math.Round(m_RawDataCount * frequency) / (m_RawDataCount); // Round any weird frequency to a more acurate one
        }

        protected override float ApplyFilter(int index)
        {
            float noise = (float)(m_Parameters[0].Value * Math.Sin(2 * Math.PI * index * (m_AdjustedFrequency)));
            float newVal = m_RawData[index] + noise;    
                
            return newVal;
        }
    }
}
