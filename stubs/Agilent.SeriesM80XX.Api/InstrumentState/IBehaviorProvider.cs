// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IBehaviorProvider<T> (not
// served): marks a class the state core creates for a handler of kind T.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IBehaviorProvider<T>
    {
    }
}
