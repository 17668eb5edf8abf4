// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IProxy (not served): a value
// bound to a property of the instrument state.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IProxy
    {
        object Value { get; set; }
    }
}
