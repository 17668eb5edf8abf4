namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// The instrument does not know a command (SCPI error -113), e.g. because an option is missing.
    /// </summary>
    public class VFInstrumentCommandNotSupportedException : VFInstrumentException
    {
        public VFInstrumentCommandNotSupportedException(string message)
            : base(message)
        {
        }
    }
}
