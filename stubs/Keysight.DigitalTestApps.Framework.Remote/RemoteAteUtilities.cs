// Stands in for the compliance application's remote API (not served): the client's way to the
// application, a .NET Remoting proxy of the RemoteAte it serves at
// tcp://<scope>:9950/<namespace>.RemoteAte.
// A failing connection comes out of the proxy's calls as RemoteException.
using System;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
#if AGILENT
using Agilent.Infiniium.AppFW.Remote.Exceptions;
#else
using Keysight.DigitalTestApps.Framework.Remote.Exceptions;
#endif

#if AGILENT
namespace Agilent.Infiniium.AppFW.Remote
#else
namespace Keysight.DigitalTestApps.Framework.Remote
#endif
{
    public static class RemoteAteUtilities
    {
        internal const int Port = 9950;
        internal static readonly string ObjectUri = typeof(RemoteAte).FullName;

        public static IRemoteAte GetRemoteAte(string host)
        {
            RemoteAte remoteAte = (RemoteAte)Activator.GetObject(typeof(RemoteAte), "tcp://" + host + ":" + Port + "/" + ObjectUri);
            return (IRemoteAte)new ConnectionProxy(remoteAte).GetTransparentProxy();
        }

        private class ConnectionProxy : RealProxy
        {
            private readonly RemoteAte m_RemoteAte;

            public ConnectionProxy(RemoteAte remoteAte)
                : base(typeof(RemoteAte))
            {
                m_RemoteAte = remoteAte;
            }

            public override IMessage Invoke(IMessage message)
            {
                IMethodCallMessage call = (IMethodCallMessage)message;
                object[] args = call.Args;
                try
                {
                    object result = call.MethodBase.Invoke(m_RemoteAte, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    Exception error = e.InnerException;
                    if (error is RemotingException || error is SocketException)
                    {
                        error = new RemoteException("Lost the connection to the application: " + error.Message, error);
                    }
                    return new ReturnMessage(error, call);
                }
            }
        }
    }
}
