using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// The signal an instrument is expected to see: period, amplitude and average power, each
    /// with its uncertainty. The simulated instruments derive their readings from it.
    /// </summary>
    public class VFSignal : VFPropertyOwner
    {
        private VFUncertainValue m_period = new VFUncertainValue("Period", 1.0, 0, UnitType.Time);
        private VFUncertainValue m_amplitude = new VFUncertainValue("Amplitude", 1.0, 0, UnitType.Voltage);
        private VFUncertainValue m_averagePower = new VFUncertainValue("Average Power", 1.0, 0, UnitType.Power);

        public VFSignal(string name)
            : base(name)
        {
            Properties.Add(m_period);
            Properties.Add(m_amplitude);
            Properties.Add(m_averagePower);
        }

        public VFUncertainValue Period
        {
            get { return m_period; }
        }

        public VFUncertainValue Amplitude
        {
            get { return m_amplitude; }
        }

        public VFUncertainValue AveragePower
        {
            get { return m_averagePower; }
        }

        /// <summary>
        /// Copies the name and the three values into obj, which must be a VFSignal.
        /// </summary>
        public override void CopyTo(VFObject obj)
        {
            VFSignal signal = (VFSignal)obj;
            signal.Name = Name;
            m_period.CopyTo(signal.m_period);
            m_amplitude.CopyTo(signal.m_amplitude);
            m_averagePower.CopyTo(signal.m_averagePower);
        }
    }
}
