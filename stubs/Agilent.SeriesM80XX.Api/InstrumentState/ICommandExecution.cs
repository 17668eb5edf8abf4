// Stands in for the host API's command execution of the instrument state (not served): clients,
// queue and command factory.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface ICommandExecution
    {
        IClientTracking Clients { get; }

        ICommandQueue CommandQ { get; }

        ICommandFactory CommandFactory { get; }
    }
}
