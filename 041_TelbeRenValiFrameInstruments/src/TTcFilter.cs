/*
 * Builds a Gaussian smoothing kernel for the base filter. It samples exp(-x²) from -Time Interval
 * to +Time Interval in steps of 1/Sigma, then scales the coefficients so they sum to 1.
 */
using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class TTcFilter : Filter, IFilter
    {
        public TTcFilter() :
            base()
        {
            m_Parameters = new[] {
                new Parameter("Sigma", 45.0),
                new Parameter("Time Interval", 5.0)
            };
        }

        protected override void RecalculateFilter()
        {
            // undo the last filter operation
            m_IntervalData.Clear();

            float sum = 0;
            float expval;
            // With the defaults (Sigma 45, Time Interval 5), x steps by 1/45 across [-5, 5],
            // giving about 451 samples.
            for (double x = -m_Parameters[1].Value; x <= m_Parameters[1].Value; x += 1.0 / m_Parameters[0].Value) {
                expval = (float)Math.Exp(-x * x);
                sum += expval;
                m_IntervalData.Add(expval);
            }
            // Dividing by the sum keeps a constant input at the same level wherever the whole
            // kernel fits inside the data.
            for (int i = 0; i < m_IntervalData.Count; i++) {
                m_IntervalData[i] /= sum;
            }
        }
    }
}
