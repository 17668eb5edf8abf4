/*
 * Builds a de-emphasis kernel for the base Filter convolution: a unit tap at position 0 and a
 * negative tap one sample-ratio later, rescaled so the absolute tap values sum to the attenuation.
 * The parameterless constructor leaves the taps empty, so filtering yields zeros until
 * SetParameter triggers RecalculateFilter.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    public class DeEmphasisFilter : Filter, IFilter
    {

        public DeEmphasisFilter()
        {
            m_Parameters = new Parameter[] { new Parameter("SampleRatio", 1), new Parameter("Attenuation", 1), new Parameter("Deemphasis", 1) };
        }

        public DeEmphasisFilter(double sbRatio, double attenuation, double deemphasis)
        {
            m_Parameters = new Parameter[] { new Parameter("SampleRatio", sbRatio), new Parameter("Attenuation", attenuation), new Parameter("Deemphasis", deemphasis) };
            RecalculateFilter();
        }

    

        protected override void RecalculateFilter()
        {
            m_IntervalData.Clear();

            float integral = 0;
            float newData;
            float ratio = (float)m_Parameters[0].Value;
            float attenuation = (float)m_Parameters[1].Value;
            float deemphasisDb = (float)m_Parameters[2].Value;
            float deemphasis;
            // Maps the parameter d to a tap weight of d/(2-d): 1 gives 1, and 0.5 gives 0.333.
            deemphasis = deemphasisDb / (2 - deemphasisDb);
            // i is a double, so with a fractional ratio such as 2.5 only i = 2 falls in (1.5, 2.5]
            // and takes the negative tap.
            for (double i = 0; i <= 2 * ratio; i++)
            {
                if (i == 0)
                {
                    newData = 1;
                }
                else if (i > ratio - 1 && i <= ratio)
                {
                    newData = -deemphasis;
                }
                else
                {
                    newData = 0;
                }
                integral += Math.Abs(newData);
                m_IntervalData.Add(newData);
            }

            // Dividing by sum/attenuation makes the absolute taps sum to the attenuation: ratio 2
            // and deemphasis 1 give taps 1,0,-1,0,0 with sum 2, so attenuation 1 turns them into
            // 0.5,0,-0.5,0,0.
            integral = integral / attenuation;
            for (int i = 0; i < m_IntervalData.Count; i++)
            {
                m_IntervalData[i] = m_IntervalData[i] / integral;
            }
        }
    }
}
