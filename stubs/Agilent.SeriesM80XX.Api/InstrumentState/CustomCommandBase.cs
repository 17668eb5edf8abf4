// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.CustomCommandBase (not served):
// a plug-in's own command; executing it runs Go.
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public abstract class CustomCommandBase : ICommandBase
    {
        public abstract IExecutionState Go();
    }
}
