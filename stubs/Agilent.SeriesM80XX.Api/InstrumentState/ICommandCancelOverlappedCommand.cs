// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.ICommandCancelOverlappedCommand
// (not served): cancels the running command; it is executed at once, not queued.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface ICommandCancelOverlappedCommand : ICommandBase
    {
        bool AbortActiveCommandExecution { get; set; }

        bool DiscardPendingCommands { get; set; }
    }
}
