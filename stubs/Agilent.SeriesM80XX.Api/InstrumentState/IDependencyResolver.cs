// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IDependencyResolver (not
// served): handler of an eval handler, which runs when a property it attached to changes.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IDependencyResolver : IGroupHandler, IHandlerIdentity
    {
    }
}
