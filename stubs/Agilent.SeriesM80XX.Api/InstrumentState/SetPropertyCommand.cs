// Stands in for the host's set-property command behind the API's ICommandSetProperty (not served);
// the state core executes it.
using System.Collections.Generic;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    internal class SetPropertyCommand : ICommandSetProperty
    {
        private readonly List<PropertySetting> m_ChangeSet = new List<PropertySetting>();

        public IList<PropertySetting> ChangeSet
        {
            get { return m_ChangeSet; }
        }
    }
}
