// Stands in for the compliance application's remote API (not served): descriptions of its tests
// and configuration variables.
using System;

#if AGILENT
namespace Agilent.Infiniium.AppFW.Remote
#else
namespace Keysight.DigitalTestApps.Framework.Remote
#endif
{
    [Serializable]
    public class TestInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    [Serializable]
    public class ConfigInfo
    {
        public string Variable { get; set; }
        public string Label { get; set; }
        public string[] Values { get; set; }
        public string Description { get; set; }
    }
}
