// Stands in for the compliance application's remote API (not served): PrecisionProbe/cable
// correction settings of a switch path. Each value has a ...Valid flag, set once the value is.
using System;

#if AGILENT
namespace Agilent.Infiniium.AppFW.Remote
#else
namespace Keysight.DigitalTestApps.Framework.Remote
#endif
{
    [Serializable]
    public class PrecisionProbeOptions
    {
        public enum BandwidthCorrectionMethod { Automatic, LimitBoosting, SpecifyBandwidth }

        public enum PrecisionProbeMode { Cable, Probe }

        private bool m_On;
        private PrecisionProbeMode m_Mode;
        private string m_Calibration;
        private string m_CalibrationNegative;
        private BandwidthCorrectionMethod m_BandwidthCorrection;
        private double m_Bandwidth;
        private double m_LimitBoost;
        private bool m_IncludeCableDelay;

        public bool On { get { return m_On; } set { m_On = value; OnValid = true; } }
        public PrecisionProbeMode Mode { get { return m_Mode; } set { m_Mode = value; ModeValid = true; } }
        public string Calibration { get { return m_Calibration; } set { m_Calibration = value; CalibrationValid = true; } }
        public string CalibrationNegative { get { return m_CalibrationNegative; } set { m_CalibrationNegative = value; CalibrationNegativeValid = true; } }
        public BandwidthCorrectionMethod BandwidthCorrection { get { return m_BandwidthCorrection; } set { m_BandwidthCorrection = value; BandwidthCorrectionValid = true; } }
        public double Bandwidth { get { return m_Bandwidth; } set { m_Bandwidth = value; BandwidthValid = true; } }
        public double LimitBoost { get { return m_LimitBoost; } set { m_LimitBoost = value; LimitBoostValid = true; } }
        public bool IncludeCableDelay { get { return m_IncludeCableDelay; } set { m_IncludeCableDelay = value; IncludeCableDelayValid = true; } }

        public bool OnValid { get; private set; }
        public bool ModeValid { get; private set; }
        public bool CalibrationValid { get; private set; }
        public bool CalibrationNegativeValid { get; private set; }
        public bool BandwidthCorrectionValid { get; private set; }
        public bool BandwidthValid { get; private set; }
        public bool LimitBoostValid { get; private set; }
        public bool IncludeCableDelayValid { get; private set; }
    }
}
