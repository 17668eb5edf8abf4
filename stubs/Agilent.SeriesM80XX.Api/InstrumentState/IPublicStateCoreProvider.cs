// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IPublicStateCoreProvider (not
// served): the public face of a model's instrument state.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IPublicStateCoreProvider
    {
        IPropertyProxyProvider PropertyProxies { get; }

        ICommandExecution CommandExecution { get; }

        ICommandActionLookup CommandActionHandler { get; }
    }
}
