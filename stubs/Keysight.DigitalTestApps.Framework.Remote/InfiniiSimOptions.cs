// Stands in for the compliance application's remote API (not served): InfiniiSim de-embedding
// settings of a scope channel or switch path. Each value has a ...Valid flag, set once the value is.
using System;

#if AGILENT
namespace Agilent.Infiniium.AppFW.Remote
#else
namespace Keysight.DigitalTestApps.Framework.Remote
#endif
{
    [Serializable]
    public class InfiniiSimOptions
    {
        public enum InfiniiSimState { Off, TwoPort, FourPort, FourPortOneChannel }

        public enum InfiniiSimPortExtraction { CommonMode, Differential, Ports12, Ports14, Ports32, Ports34 }

        public enum InfiniiSimDelay { IncludeFilterDelay, IncludeTriggerCorrectedDelay, RemoveFilterDelay }

        private InfiniiSimState m_State;
        private InfiniiSimPortExtraction m_PortExtraction;
        private InfiniiSimDelay m_Delay;
        private bool m_BandwidthLimitEnabled;
        private double m_Bandwidth;
        private double m_Span;
        private string m_TransferFunction;
        private int m_ResponseCorrection;

        public InfiniiSimState State { get { return m_State; } set { m_State = value; StateValid = true; } }
        public InfiniiSimPortExtraction PortExtraction { get { return m_PortExtraction; } set { m_PortExtraction = value; PortExtractionValid = true; } }
        public InfiniiSimDelay Delay { get { return m_Delay; } set { m_Delay = value; DelayValid = true; } }
        public bool BandwidthLimitEnabled { get { return m_BandwidthLimitEnabled; } set { m_BandwidthLimitEnabled = value; BandwidthLimitEnabledValid = true; } }
        public double Bandwidth { get { return m_Bandwidth; } set { m_Bandwidth = value; BandwidthValid = true; } }
        public double Span { get { return m_Span; } set { m_Span = value; SpanValid = true; } }
        public string TransferFunction { get { return m_TransferFunction; } set { m_TransferFunction = value; TransferFunctionValid = true; } }
        public int ResponseCorrection { get { return m_ResponseCorrection; } set { m_ResponseCorrection = value; ResponseCorrectionValid = true; } }

        public bool StateValid { get; private set; }
        public bool PortExtractionValid { get; private set; }
        public bool DelayValid { get; private set; }
        public bool BandwidthLimitEnabledValid { get; private set; }
        public bool BandwidthValid { get; private set; }
        public bool SpanValid { get; private set; }
        public bool TransferFunctionValid { get; private set; }
        public bool ResponseCorrectionValid { get; private set; }
    }
}
