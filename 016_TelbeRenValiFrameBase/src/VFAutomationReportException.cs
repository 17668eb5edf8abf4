/*
 * Declares another VFAutomationException subtype, and each constructor hands its message, or
 * message and inner exception, straight to the base.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    public class VFAutomationReportException : VFAutomationException
    {
        /// <summary>
        /// Without arguments, a fixed default message is passed instead.
        /// </summary>
        public VFAutomationReportException():
            base("ValiFrame Automation Report Exception")
        {}

        public VFAutomationReportException(string message) :
            base(message)
        {   }

        public VFAutomationReportException(string message, Exception innerException) :
            base(message, innerException)
        { }
    }
}
