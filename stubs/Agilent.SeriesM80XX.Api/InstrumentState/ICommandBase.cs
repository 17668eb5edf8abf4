// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.ICommandBase (not served): a
// command for the state core's command queue.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface ICommandBase
    {
    }
}
