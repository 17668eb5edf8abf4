// Stands in for the compliance application's remote API (not served): test results.
using System;

#if AGILENT
namespace Agilent.Infiniium.AppFW.Remote
#else
namespace Keysight.DigitalTestApps.Framework.Remote
#endif
{
    [Serializable]
    public class MeasurementResult
    {
        public int TestId { get; set; }
        public string ParameterName { get; set; }
        public double ActualValue { get; set; }
        public string ActualText { get; set; }
        public string Units { get; set; }
        public bool Passed { get; set; }
        public string[] ImageFiles { get; set; }
        public ExtraDataPoint[] ExtraData { get; set; }
    }

    [Serializable]
    public class ExtraDataPoint
    {
        public string Name { get; set; }
        public double ActualValue { get; set; }
        public string ActualText { get; set; }
        public string Units { get; set; }
    }

    [Serializable]
    public class ResultContainer
    {
#if AGILENT
        public MeasurementResult[] WorstResults { get; set; }
#else
        public MeasurementResult[] ExtremeResults { get; set; }
#endif
        /// <summary>ComplianceReporter XML of the results, when asked for.</summary>
        public string XmlResults { get; set; }
    }

    [Serializable]
    public class ResultOptions
    {
        public bool IncludeXmlData { get; set; }
        /// <summary>null for all tests.</summary>
        public int[] TestIds { get; set; }
    }
}
