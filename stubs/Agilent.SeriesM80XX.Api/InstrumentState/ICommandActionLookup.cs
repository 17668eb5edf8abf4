// Stands in for the host API's command action lookup of the instrument state (not served): the
// commands of the command actions attached to a property, keyed by the actions' names.
using System.Collections.Generic;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface ICommandActionLookup
    {
        IReadOnlyDictionary<string, ICommandBase> GetCommandActionCommand(string location, string group, string functionalBlock, string name);
    }
}
