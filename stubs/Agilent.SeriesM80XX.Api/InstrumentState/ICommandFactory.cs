// Stands in for the host API's command factory of the instrument state (not served): makes a new
// command of the asked interface.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface ICommandFactory
    {
        T GetCommand<T>() where T : class, ICommandBase;
    }
}
