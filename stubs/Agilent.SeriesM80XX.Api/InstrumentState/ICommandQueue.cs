// Stands in for the host API's command queue of the instrument state (not served): runs a client's
// command, then signals the synchronization with the result.
namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface ICommandQueue
    {
        void Enqueue(System.Guid ticket, ICommandBase command, CommandExecutionSynchronization synchronization);
    }
}
