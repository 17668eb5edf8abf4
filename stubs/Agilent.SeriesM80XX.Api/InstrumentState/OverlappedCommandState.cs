// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.OverlappedCommandState (not
// served): state of a command that runs overlapped with others.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public enum OverlappedCommandState
    {
        Ready,
        Running,
        Cancelling,
        Cancelled,
        Complete
    }
}
