/*
 * Gives subclasses a dispose pattern. The public Dispose runs the virtual Dispose(true) once,
 * under a lock on the instance, then marks the instance disposed and suppresses finalization. The
 * finalizer calls Dispose(false) instead. Subclasses override Dispose(bool) and call CheckDisposed
 * to reject use after disposal.
 */
namespace TelbeRen.DPhyConformanceTests.ConfigureModel
{
    using System;

    public class BaseClass : IDisposable
    {
        private bool m_Disposed;
        protected bool Disposed
        {
            get
            {
                lock (this)
                {
                    return m_Disposed;
                }
            }
        }
        private bool m_Disposing;
        /// <summary>
        /// Is true only while the public Dispose is running. It is set and cleared outside the
        /// lock.
        /// </summary>
        protected virtual bool Disposing
        {
            get
            {
                return m_Disposing;
            }
        }
        protected void CheckDisposed()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }
        public void Dispose()
        {
            m_Disposing = true;
            lock (this)
            {
                // The flag is checked under the lock, so a second or concurrent call does no
                // cleanup.
                if (!m_Disposed)
                {
                    Dispose(true);
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
            m_Disposing = false;
        }
        protected virtual void Dispose(bool disposeManagedResources)
        {
        }
        /// <summary>
        /// Destructor for the instance.
        /// </summary>
        ~BaseClass()
        {
            WhoAmI();
            // Passing false tells overrides not to touch other managed objects.
            Dispose(false);
        }
        /// <summary>
        /// Walks the type hierarchy of the instance.
        /// </summary>
        private void WhoAmI()
        {
            for (Type runningType = this.GetType(); runningType != null; runningType = runningType.BaseType)
            {
            }
        }
    }
}
