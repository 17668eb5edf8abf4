// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.ICommandSetToFactoryDefault
// (not served): sets every property to its factory default, which here is its default.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface ICommandSetToFactoryDefault : ICommandSetToDefault
    {
    }
}
