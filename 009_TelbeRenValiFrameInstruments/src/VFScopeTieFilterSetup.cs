namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Time interval error (TIE) filter of the oscilloscope's jitter analysis.
    /// </summary>
    public class VFScopeTieFilterSetup
    {
        public VFTIETypeE FilterType;   // Filter type, sent by name
        public double StartFrequency;   // [Hz]
        public double StopFrequency;    // [Hz]
        public bool State;              // Filter on
    }
}
