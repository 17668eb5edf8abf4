// Stands in for the host API's Agilent.SeriesM80XX.Api.InstrumentState.CommandExecutionSynchronization
// (not served): SyncEvent is signalled once the queued command ran, and ExecState then holds its
// result.
using System;
using System.Threading;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public class CommandExecutionSynchronization : IDisposable
    {
        private readonly ManualResetEvent m_SyncEvent = new ManualResetEvent(false);

        public WaitHandle SyncEvent
        {
            get { return m_SyncEvent; }
        }

        public IExecutionState ExecState { get; private set; }

        internal void Complete(IExecutionState state)
        {
            ExecState = state;
            m_SyncEvent.Set();
        }

        public void Dispose()
        {
            m_SyncEvent.Close();
        }
    }
}
