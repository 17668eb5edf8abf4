/*
 * Builds a decaying inter-symbol interference kernel exp(-sqrt(c)/Isi) for c = 0, 1, ...,
 * normalised to sum 1. The taps stay empty until SetParameter recomputes them.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    public class IsiFilter : Filter, IFilter
    {

        public IsiFilter()
        {
            m_Parameters = new Parameter[] { new Parameter("Data Rate", 2e6), new Parameter("Isi", 45) };
        }
        

        protected override void RecalculateFilter()
        {
            m_IntervalData.Clear();

            float integral = 0;
            float newData = 1;
            double c = 0;
            // The first tap that falls to 0.001 or below is still kept. With Isi 45 this takes
            // about 96,600 taps.
            while (newData > 0.001)            
            {
                newData = (float)(Math.Exp(-Math.Sqrt(c) / m_Parameters[1].Value));
                integral += newData;
                m_IntervalData.Add(newData);
                c++;
            }                 

            for (int i = 0; i < m_IntervalData.Count; i++)
            {
                m_IntervalData[i] = m_IntervalData[i] / integral;
            }
        }
    }
}
