using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// An instrument reported an error or could not be talked to.
    /// </summary>
    public class VFInstrumentException : VFException
    {
        public VFInstrumentException(string message)
            : base(message)
        {
        }

        public VFInstrumentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
