namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Jitter trend display of the oscilloscope's jitter analysis.
    /// </summary>
    public class VFScopeJitterTrendSetup
    {
        public bool Smoothing;          // Smoothing on
        public int SmoothingPoints;     // Number of points smoothed
        public bool ManualScaling;      // Vertical scaling manual (else automatic)
        public double Offset;           // Vertical offset in manual scaling
        public double Range;            // Vertical range in manual scaling
        public bool State;              // Jitter trend on
    }
}
