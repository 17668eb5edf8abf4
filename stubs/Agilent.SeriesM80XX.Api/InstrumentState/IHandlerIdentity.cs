// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IHandlerIdentity (not
// served): the physical location a state handler serves.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IHandlerIdentity
    {
        string Location { get; }
    }
}
