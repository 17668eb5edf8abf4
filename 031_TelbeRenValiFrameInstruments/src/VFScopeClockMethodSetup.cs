/*
 * Holds clock recovery settings as named property objects in a VFPropertyOwner's list. Each
 * setting also has a typed accessor that reads and writes that same object. One method turns an
 * edge type into the SCPI keyword sent for it.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Clock recovery settings of an oscilloscope. Which of them are sent depends on the clock
    /// method they are used with.
    /// </summary>
    public class VFScopeClockMethodSetup : VFPropertyOwner
    {
        /// <summary>
        /// Each field pairs a label with a typed value and its default, so the same object serves
        /// the property list and the accessor below.
        /// </summary>
        private VFEnum<ScopeSourceE> m_Source = new VFEnum<ScopeSourceE>("Source", ScopeSourceE.CHANnel1);
        private VFEnum<TransitionType> m_ClockEdges = new VFEnum<TransitionType>("Clock Edges", TransitionType.Rising);
        private VFInteger m_ClockMultiplier = new VFInteger("Clock Multiplier", 1);
        private VFValue m_Frequency = new VFValue("Frequency", 1e9, UnitType.Frequency);
        private VFValue m_LoopBandwidth = new VFValue("Loop Bandwidth", 1.5e6, UnitType.Frequency);
        private VFValue m_DampingFactor = new VFValue("Damping Factor", 0.707, UnitType.NoUnit);
        private VFEnum<FixedModeE> m_FixedMode = new VFEnum<FixedModeE>("Fixed Mode", FixedModeE.AUTO);

        public VFScopeClockMethodSetup(string name)
            : base(name)
        {
            // Only objects added here enter Properties; a new setting needs both a field and an
            // Add call.
            Properties.Add(m_Source);
            Properties.Add(m_ClockEdges);
            Properties.Add(m_ClockMultiplier);
            Properties.Add(m_Frequency);
            Properties.Add(m_LoopBandwidth);
            Properties.Add(m_DampingFactor);
            Properties.Add(m_FixedMode);
        }

        /// <summary>
        /// The accessors hold no state of their own and pass straight through to the Value of the
        /// field objects, so both views always agree.
        /// </summary>
        public ScopeSourceE Source
        {
            get => m_Source.Value;
            set => m_Source.Value = value;
        }

        public TransitionType ClockEdges
        {
            get => m_ClockEdges.Value;
            set => m_ClockEdges.Value = value;
        }

        public int ClockMultiplier
        {
            get => m_ClockMultiplier.Value;
            set => m_ClockMultiplier.Value = value;
        }

        public double Frequency
        {
            get => m_Frequency.Value;
            set => m_Frequency.Value = value;
        }

        public double LoopBandwidth
        {
            get => m_LoopBandwidth.Value;
            set => m_LoopBandwidth.Value = value;
        }

        public double DampingFactor
        {
            get => m_DampingFactor.Value;
            set => m_DampingFactor.Value = value;
        }

        public FixedModeE FixedMode
        {
            get => m_FixedMode.Value;
            set => m_FixedMode.Value = value;
        }

        /// <summary>
        /// SCPI edge keyword of a transition, as in VFScopeMeasurementSetup.
        /// </summary>
        public string GetSCPIforTransitions(TransitionType transition)
        {
            // Falling gives FALL and CrossOver gives EITH. Rising and any other value give RIS, so
            // an unlisted TransitionType is sent as a rising edge.
            switch (transition)
            {
                case TransitionType.Falling:
                    return "FALL";
                case TransitionType.CrossOver:
                    return "EITH";
                default:
                    return "RIS";
            }
        }
    }
}
