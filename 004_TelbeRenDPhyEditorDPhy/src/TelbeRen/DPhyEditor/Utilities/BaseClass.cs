/*
 * Provides a reusable disposal base: Dispose() runs the virtual Dispose(bool) at most once under a
 * lock on the instance, and the finalizer calls Dispose(false) for objects that were never
 * disposed.
 */
using System;

namespace TelbeRen.DPhyEditor.Utilities
{
    public class BaseClass : IDisposable
    {
        private bool m_Disposed = false;
        private bool m_Disposing;
        protected bool Disposed
        {
            get
            {
                lock(this)
                {
                    return this.m_Disposed;
                }
            }
        }

        protected virtual bool Disposing
        {
            get
            {
                return this.m_Disposing;
            }
        }

        protected void CheckDisposed()
        {
            if (this.Disposed)
            {
                // Uses the runtime type's full name, so the message names the derived class.
                throw new ObjectDisposedException(this.GetType().FullName);
            }
        }

        public void Dispose()
        {
            // True only while Dispose() is running, and it is set outside the lock.
            this.m_Disposing = true;
            lock(this)
            {
                if(!this.m_Disposed)
                {
                    this.Dispose(true);
                    this.m_Disposed = true;
                    // After a successful dispose the finalizer is suppressed, so Dispose(false)
                    // never follows Dispose(true).
                    GC.SuppressFinalize(this);
                }
            }
            this.m_Disposing = false;
        }

        protected virtual void Dispose(bool disposeManagedResources)
        {
            
        }

        ~BaseClass()
        {
            this.WhoAmI();
            this.Dispose(false);
        }

        private void WhoAmI()
        {
            for (var type = GetType(); type != null; type = type.BaseType)
            {
            }
        }
    }
}
