// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.PropertyReading (not served): a
// property to read; executing the get command fills in its element and value.
using System.Xml.Linq;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public class PropertyReading : PropertySetting
    {
        public PropertyReading(XElement ppnEntry, PropertyReadingType readingType)
            : base(ppnEntry, null)
        {
            ReadingType = readingType;
        }

        public PropertyReading(string location, string group, string functionalBlock, string name, PropertyReadingType readingType)
            : base(location, group, functionalBlock, name, null)
        {
            ReadingType = readingType;
        }

        public PropertyReadingType ReadingType { get; private set; }
    }
}
