// Stands in for the compliance application's remote API (not served): the client's receiver of
// the application's prompts. While RedirectMessagesToClient is set, the application passes its
// prompts to it instead of showing them, and takes the answer the event handlers give.
using System;

#if AGILENT
namespace Agilent.Infiniium.AppFW.Remote.Advanced
#else
namespace Keysight.DigitalTestApps.Framework.Remote.Advanced
#endif
{
    public class AteEventSink : MarshalByRefObject, IDisposable
    {
        private readonly RemoteAte m_RemoteAte;
        private bool m_RedirectMessagesToClient;

        public event EventHandler<MessageEventArgs> SimpleMessageEvent;
        public event EventHandler<MessageEventArgs> DataInputMessageEvent;

        /// <summary>remoteAte: the application, as RemoteAteUtilities.GetRemoteAte gives it.</summary>
        public AteEventSink(IRemoteAte remoteAte)
        {
            m_RemoteAte = (RemoteAte)remoteAte;
        }

        public bool RedirectMessagesToClient
        {
            get { return m_RedirectMessagesToClient; }
            set
            {
                m_RemoteAte.SetMessageSink(value ? this : null);
                m_RedirectMessagesToClient = value;
            }
        }

        /// <summary>Called by the application: raises the event of the prompt's kind.</summary>
        public MessageEventArgs Deliver(MessageEventArgs args)
        {
            EventHandler<MessageEventArgs> handler = args.DataRequired ? DataInputMessageEvent : SimpleMessageEvent;
            if (handler != null)
            {
                handler(this, args);
            }
            return args;
        }

        public void Dispose()
        {
            if (m_RedirectMessagesToClient)
            {
                RedirectMessagesToClient = false;
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
