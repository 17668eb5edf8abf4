// Stands in for the limits object of the host API's IDynamicLimitHandler (not served): the allowed
// ranges of a numeric property. Without ranges the property's own min and max apply.
using System.Collections.Generic;
using System.Linq;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public class DynamicLimits
    {
        private readonly List<KeyValuePair<double, double>> m_Ranges = new List<KeyValuePair<double, double>>();

        internal StateProperty Property { get; set; }

        public double Minimum
        {
            get
            {
                lock (m_Ranges) return m_Ranges.Count > 0 ? m_Ranges.Min(r => r.Key) : Property != null && Property.Minimum.HasValue ? Property.Minimum.Value : double.MinValue;
            }
        }

        public double Maximum
        {
            get
            {
                lock (m_Ranges) return m_Ranges.Count > 0 ? m_Ranges.Max(r => r.Value) : Property != null && Property.Maximum.HasValue ? Property.Maximum.Value : double.MaxValue;
            }
        }

        public void ClearRanges()
        {
            lock (m_Ranges) m_Ranges.Clear();
        }

        public void AddRange(double minimum, double maximum)
        {
            lock (m_Ranges) m_Ranges.Add(new KeyValuePair<double, double>(minimum, maximum));
        }

        internal bool HasRanges
        {
            get { lock (m_Ranges) return m_Ranges.Count > 0; }
        }

        internal bool Allows(double value)
        {
            lock (m_Ranges) return m_Ranges.Any(r => value >= r.Key && value <= r.Value);
        }
    }
}
