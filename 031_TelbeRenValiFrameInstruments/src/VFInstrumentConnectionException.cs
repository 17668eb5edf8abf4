namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// No connection to the instrument could be made.
    /// </summary>
    public class VFInstrumentConnectionException : VFInstrumentException
    {
        public VFInstrumentConnectionException(string message)
            : base(message)
        {
        }
    }
}
