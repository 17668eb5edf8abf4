// Stands in for Agilent TM Framework's VxipnpException (not served): a VXIplug&play driver call
// that returned an error status.
using System;

namespace Agilent.TMFramework.InstrumentDriverInterop
{
    public class VxipnpException : Exception
    {
        public VxipnpException(int statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        /// <summary>The driver's status, e.g. -1074000633 (0xBFFC0D07): instrument error, read the error queue.</summary>
        public int StatusCode { get; private set; }
    }
}
