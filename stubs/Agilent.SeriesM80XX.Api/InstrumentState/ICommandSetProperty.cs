// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.ICommandSetProperty (not
// served): writes the properties of its change set as one transaction.
using System.Collections.Generic;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface ICommandSetProperty : ICommandBase
    {
        IList<PropertySetting> ChangeSet { get; }
    }
}
