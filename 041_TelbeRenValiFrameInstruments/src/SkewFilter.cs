/*
 * Builds a sampled bell-shaped kernel in m_IntervalData. Its width is set by Sigma, its length by
 * Time Interval and its centre by Skew. It is optionally scaled so that its entries sum to the
 * Normalize value.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
 public   class SkewFilter : Filter, IFilter
    {
        public SkewFilter()
            : base()
        {
            m_Parameters = new[]
                                    {
                                        new Parameter("Sigma", 2.0),
                                        new Parameter("Time Interval", 32.0),                                        
                                        new Parameter("Skew", 0.0),
                                        new Parameter("Normalize", 1.0)
                                    };
        }

        protected override void RecalculateFilter()
        {
            // The kernel is rebuilt from scratch on each recalculation; without clearing, entries
            // from earlier calls would accumulate.
            m_IntervalData.Clear();
            float sum = 0;
            float val;
            var m = (float)m_Parameters[2].Value;
            var sig = (float)m_Parameters[0].Value; //sigma
            if (sig < 1) sig = 1;
            // Time Interval 32 gives offsets -32 through 31, which is 64 entries.
            for (var d = -m_Parameters[1].Value; d < m_Parameters[1].Value; d++)
            {
                val = (float)Math.Exp(-(d - m) * (d - m) / (2 * Math.PI * sig * sig));   
                sum += val;
                m_IntervalData.Add(val);
            }
            //normalize total filter to 1
            if (m_Parameters[3].Value <= 0) return;
            // Dividing by the sum makes the entries total the Normalize value, 1 by default. A
            // Normalize value of zero or less returned earlier and left the values unscaled.
            for (var i = 0;  i < m_IntervalData.Count; i++)
            {
                m_IntervalData[i] = m_IntervalData[i] / sum * (float)m_Parameters[3].Value;
            }
            return;
        }
        
    }
}
