// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IOverlappedCommand (not
// served): a command that can be cancelled while it runs.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IOverlappedCommand
    {
        OverlappedCommandState Status { get; }

        void Cancel();
    }
}
