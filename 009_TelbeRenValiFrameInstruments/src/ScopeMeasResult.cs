namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// One record of the oscilloscope's measurement results (:MEASure:RESults?): current value
    /// and statistics. A record not found keeps the defaults.
    /// </summary>
    public class ScopeMeasResult
    {
        public double Current;      // Current value
        public int ResultState;     // Result state of the current value, -1 if not sent
        public double Min;          // Minimum
        public double Max;          // Maximum
        public double Mean;         // Mean value
        public double StdDev;       // Standard deviation
        public int NoOfMeas;        // Number of measurements, -1 if not sent
    }
}
