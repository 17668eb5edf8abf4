// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.PropertySetting (not served): a
// value for a property, named by its element or by location, group, functional block and name
// (null matches any).
using System.Xml.Linq;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public class PropertySetting
    {
        public PropertySetting(XElement ppnEntry, object value)
        {
            PpnEntry = ppnEntry;
            Value = value;
        }

        public PropertySetting(string location, string group, string functionalBlock, string name, object value)
        {
            Location = location;
            Group = group;
            FunctionalBlock = functionalBlock;
            Name = name;
            Value = value;
        }

        public XElement PpnEntry { get; set; }

        public object Value { get; set; }

        public string Location { get; private set; }

        public string Group { get; private set; }

        public string FunctionalBlock { get; private set; }

        public string Name { get; private set; }
    }
}
