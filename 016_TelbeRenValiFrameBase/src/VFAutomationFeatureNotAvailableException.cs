/*
 * Declares an exception subtype of VFAutomationException whose constructors forward a message, and
 * optionally an inner exception, to the base.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    public class VFAutomationFeatureNotAvailableException : VFAutomationException
    {
        /// <summary>
        /// The parameterless form supplies a fixed default message.
        /// </summary>
        public VFAutomationFeatureNotAvailableException() : base("ValiFrame Feature not available exception") { }

        public VFAutomationFeatureNotAvailableException(string message) : base(message) { }
        public VFAutomationFeatureNotAvailableException(string message, Exception innerException) : base(message, innerException) { }
    }
}
