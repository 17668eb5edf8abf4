// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.IClientTracking (not served):
// the clients of a command queue, each with its ticket.
using System;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public interface IClientTracking
    {
        IExecutionState RegisterClient(string name);

        Guid GetTicket(string name);

        IExecutionState UnregisterClient(Guid ticket);
    }
}
