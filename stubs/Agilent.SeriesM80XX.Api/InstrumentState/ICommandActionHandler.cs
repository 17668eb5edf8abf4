// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler (not
// served): handler of a command action, which runs when its command is executed; it may execute
// further commands.
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface ICommandActionHandler : IGroupHandler, IHandlerIdentity
    {
        ICommandFactory CommandFactory { get; }

        IExecutionState PostCommandAndWait(ICommandBase command);

        IExecutionState ExecuteCommand(ICommandBase command);
    }
}
