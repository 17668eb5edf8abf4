/*
 * Holds one jitter or interference component as type, amplitude and frequency. The internal
 * SetJitter overloads change the amplitude, and optionally the frequency, while keeping the type
 * chosen at construction.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public class JitterPoint
    {
        public JitterE JitterType;
        public double Frequency;
        public double Amplitude;

        public JitterPoint() 
        { 
        }

        public JitterPoint(JitterE jitterE, double amplitudeUI, double jFrequency)
        {
            JitterType = jitterE;
            Amplitude = amplitudeUI;
            Frequency = jFrequency;
        }

        internal void SetJitter(double amplitudeUI, double jFrequency)
        {
            Amplitude = amplitudeUI;
            Frequency = jFrequency;
        }

        internal void SetJitter(double amplitudeUI)
        {
            Amplitude = amplitudeUI;
        }
    }

}
