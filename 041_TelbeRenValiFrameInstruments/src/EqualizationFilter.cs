/*
 * Builds an equalization kernel: a Gaussian pulse one sample-ratio long, followed by the same
 * pulse negated and scaled. All taps are then rescaled so their absolute values sum to the
 * attenuation. The three-argument constructor fixes Sharpness at 1 and computes the taps at once.
 * The parameterless constructor leaves the taps empty until SetParameter runs.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    public class EqualizationFilter : Filter, IFilter
    {

        public EqualizationFilter()
        {
            m_Parameters = new Parameter[] { new Parameter("SampleRatio", 1), new Parameter("Attenuation", 1), new Parameter("Sharpness", 1), new Parameter("Equalization", 1) };
        }

        public EqualizationFilter(double sbRatio, double attenuation, double equalization)
        {
            m_Parameters = new Parameter[] { new Parameter("SampleRatio", sbRatio), new Parameter("Attenuation", attenuation), new Parameter("Sharpness", 1), new Parameter("Equalization", equalization) };
            RecalculateFilter();
        }

     
     
        protected override void RecalculateFilter()
        {
            m_IntervalData.Clear();

            float integral = 0;
            float newData;
            float ratio = (float)m_Parameters[0].Value;
            float attenuation = (float)m_Parameters[1].Value;
            float equalization = (float)m_Parameters[3].Value;
            // Dividing Sharpness by 8 makes the Gaussian width ratio*sharpness an eighth of the
            // ratio at Sharpness 1. With ratio 4, the window values at i = 0..4 are about 0.0003,
            // 0.135, 1, 0.135, 0.0003 before they are normalised to sum 1.
            float sharpness = (float)m_Parameters[2].Value / 8;
            float[] sampleData = new float[(int)ratio + 1];
            // Uses the same d/(2-d) mapping as the de-emphasis kernel, so 1 gives a weight of 1.
            equalization = equalization / (2 - equalization);
            for (int i = 0; i <= (int)ratio; i++)
            {                
                newData = (float)Math.Exp(-(i - ratio / 2) * (i - ratio / 2) / (2 * ratio * ratio * sharpness* sharpness));
                integral += newData;
                sampleData[i] = newData;
            }
            for (int i = 0; i < sampleData.Length; i++)
            {
                sampleData[i] /= integral;
            }
            integral = 0;
            // Produces 2*ratio taps: the first ratio of them copy the pulse, and the rest repeat
            // it from its start, multiplied by -equalization.
            for (double i = 0; i < 2 * ratio; i++)
            {                
                if (i < ratio)
                {
                    newData = sampleData[(int)i];
                }
                else if (i >= ratio)
                {
                    newData = -equalization * sampleData[(int)(i - ratio)];
                }
                else
                {
                    newData = 0;
                }
                integral += Math.Abs(newData);
                m_IntervalData.Add(newData);
            }

            integral = integral / attenuation;
            for (int i = 0; i < m_IntervalData.Count; i++)
            {
                m_IntervalData[i] = m_IntervalData[i] / integral;
            }
        }
    }
}
