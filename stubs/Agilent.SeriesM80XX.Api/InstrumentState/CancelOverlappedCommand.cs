// Stands in for the host's cancel command behind the API's ICommandCancelOverlappedCommand (not
// served); the state core executes it at once.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    internal class CancelOverlappedCommand : ICommandCancelOverlappedCommand
    {
        public bool AbortActiveCommandExecution { get; set; }

        public bool DiscardPendingCommands { get; set; }
    }
}
