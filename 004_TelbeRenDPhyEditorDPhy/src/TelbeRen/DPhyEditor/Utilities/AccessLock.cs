using System;
using System.Threading;

namespace TelbeRen.DPhyEditor.Utilities
{
    /// <summary>
    /// Holds a mutex for the lifetime of a using block: waits for it when created and releases it
    /// when disposed.
    /// </summary>
    public class AccessLock : IDisposable
    {
        private readonly Mutex m_Mutex;

        public AccessLock(Mutex mutex)
        {
            m_Mutex = mutex;
            m_Mutex.WaitOne();
        }

        public void Dispose()
        {
            m_Mutex.ReleaseMutex();
        }
    }
}
