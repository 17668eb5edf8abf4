// Stands in for the host's get-property command behind the API's ICommandGetProperty (not served);
// the state core executes it.
using System.Collections.Generic;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    internal class GetPropertyCommand : ICommandGetProperty
    {
        private readonly List<PropertyReading> m_QuerySet = new List<PropertyReading>();

        public IList<PropertyReading> QuerySet
        {
            get { return m_QuerySet; }
        }
    }
}
