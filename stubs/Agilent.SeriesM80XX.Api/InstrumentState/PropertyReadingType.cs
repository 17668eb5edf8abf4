// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.PropertyReadingType (not
// served): what a reading asks for: the present value, the default, or the value held locally in
// the state core (here the same as the present value).
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public enum PropertyReadingType
    {
        Value,
        Default,
        Local
    }
}
