/*
 * Observable collection whose change notifications reach WPF listeners on their own thread.
 * Subscribers are kept in one delegate field that is updated without locks. OnCollectionChanged
 * looks among the subscribers for the first one whose target is a DispatcherObject. When it is
 * called off that object's thread, it re-enters itself there through a synchronous Invoke;
 * otherwise it calls each subscriber in turn.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace TelbeRen.ValiFrame.PlugInGraphTableViewer
{
    public class MultiThreadObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Holds every subscriber. The add and remove accessors replace it as a whole and never
        /// edit it in place.
        /// </summary>
        private NotifyCollectionChangedEventHandler m_CollectionChanged;

        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                NotifyCollectionChangedEventHandler current = m_CollectionChanged;
                NotifyCollectionChangedEventHandler previous;
                do
                {
                    previous = current;
                    var combined = (NotifyCollectionChangedEventHandler)Delegate.Combine(previous, value);
                    // CompareExchange stores the new list only if the field still holds the one
                    // read, and it returns what it found. If another thread subscribed in between,
                    // the two differ and the loop retries on the newer list, so no subscription is
                    // lost.
                    current = Interlocked.CompareExchange(ref m_CollectionChanged, combined, previous);
                } while (!ReferenceEquals(current, previous));
            }
            remove
            {
                NotifyCollectionChangedEventHandler current = m_CollectionChanged;
                NotifyCollectionChangedEventHandler previous;
                do
                {
                    previous = current;
                    var reduced = (NotifyCollectionChangedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref m_CollectionChanged, reduced, previous);
                } while (!ReferenceEquals(current, previous));
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (m_CollectionChanged is null)
            {
                return;
            }

            // This query is lazy, and FirstOrDefault below stops at the first handler with a
            // DispatcherObject target. All handlers are then called on that one object's thread.
            var dispatcherDelegatePair = m_CollectionChanged.GetInvocationList().Cast<NotifyCollectionChangedEventHandler>().Select(notifyHandler =>
            {
                return new
                {
                    notifyHandler,
                    dispatcherObject = notifyHandler.Target as System.Windows.Threading.DispatcherObject
                };
            }).Where(ddp =>
            {
                return !(ddp.dispatcherObject is null);
            });

            var dispatcher = dispatcherDelegatePair.Select(ddp =>
            {
                return ddp.dispatcherObject.Dispatcher;
            }).FirstOrDefault();

            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                // Invoke blocks until the handlers have run on the dispatcher thread. There the
                // recursive call passes CheckAccess and takes the else branch.
                dispatcher.Invoke(DispatcherPriority.DataBind, (Action)(() => OnCollectionChanged(e)));
            }
            else
            {
                foreach (var d in m_CollectionChanged.GetInvocationList())
                {
                    var handler = (NotifyCollectionChangedEventHandler)d;
                    handler(this, e);
                }
            }
        }
    }
}
