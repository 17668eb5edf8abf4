// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.ICommandGetProperty (not
// served): reads the properties of its query set; each reading gets its value.
using System.Collections.Generic;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface ICommandGetProperty : ICommandBase
    {
        IList<PropertyReading> QuerySet { get; }
    }
}
