// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IDynamicLimitHandler (not
// served): handler of a limit handler, which sets the allowed ranges of the first property it
// attached to.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IDynamicLimitHandler : IGroupHandler, IHandlerIdentity
    {
        DynamicLimits Limits { get; }
    }
}
