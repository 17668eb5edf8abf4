// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.ICommandSetToDefault (not
// served): sets every property to its default.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface ICommandSetToDefault : ICommandBase
    {
    }
}
