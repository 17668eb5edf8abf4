// Stands in for the compliance application's remote API (not served): its exceptions. A lost
// connection to the application is reported as RemoteException, a stopped run as
// TestCancelledException.
using System;
using System.Runtime.Serialization;

#if AGILENT
namespace Agilent.Infiniium.AppFW.Remote.Exceptions
#else
namespace Keysight.DigitalTestApps.Framework.Remote.Exceptions
#endif
{
    [Serializable]
    public class RemoteException : Exception
    {
        public RemoteException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected RemoteException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class TestCancelledException : Exception
    {
        public TestCancelledException(string message)
            : base(message)
        {
        }

        protected TestCancelledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
