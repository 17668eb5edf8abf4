/*
 * Keeps the settings for turning one oscilloscope record into bits: sample rate, record length,
 * data source, trigger source, offset, level and sweep, data rate and threshold. Each is a named
 * property object in a VFPropertyOwner's list with a typed accessor over the same object. At the
 * defaults, 20e9 samples per second against 2.5e9 bits per second gives 8 samples per bit, so 4096
 * samples cover 512 bits.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Acquisition and threshold settings for turning one scope record into a bit pattern.
    /// </summary>
    public class VFScopeDigitizeSetup : VFPropertyOwner
    {
        private VFValue m_SampleRate = new VFValue("Sample Rate", 20000000000.0D, UnitType.SampleRate);
        private VFInteger m_NrOfSamples = new VFInteger("Number of Samples", 4096);
        private VFEnum<ScopeSourceE> m_Source = new VFEnum<ScopeSourceE>("Source", ScopeSourceE.CHANnel1);
        /// <summary>
        /// The trigger defaults to CHANnel4 while the data source defaults to CHANnel1, so by
        /// default the record is triggered from a different input than it is taken from.
        /// </summary>
        private VFEnum<ScopeSourceE> m_TriggerSource = new VFEnum<ScopeSourceE>("Trigger Source", ScopeSourceE.CHANnel4);
        private VFValue m_TriggerOffset = new VFValue("Trigger Offset", 0.0, UnitType.Time);
        private VFValue m_TriggerLevel = new VFValue("Trigger Level", 0.0, UnitType.Voltage);
        private VFEnum<DsoTriggerSweepE> m_TriggerSweep = new VFEnum<DsoTriggerSweepE>("Trigger Sweep", DsoTriggerSweepE.TRIG);
        private VFValue m_DataRate = new VFValue("Data Rate", 2500000000, UnitType.DataRate);
        private VFValue m_Threshold = new VFValue("Threshold", 0.0, UnitType.Voltage);

        public VFScopeDigitizeSetup(string name)
            : base(name)
        {
            // The Add calls set the order in which the nine settings stand in Properties; a
            // setting that is not added here is left out of that list.
            Properties.Add(m_SampleRate);
            Properties.Add(m_NrOfSamples);
            Properties.Add(m_Source);
            Properties.Add(m_TriggerSource);
            Properties.Add(m_TriggerOffset);
            Properties.Add(m_TriggerLevel);
            Properties.Add(m_TriggerSweep);
            Properties.Add(m_DataRate);
            Properties.Add(m_Threshold);
        }

        public double SampleRate
        {
            get => m_SampleRate.Value;
            set => m_SampleRate.Value = value;
        }

        /// <summary>
        /// The record length is an integer count of samples, unlike the rate settings, which are
        /// doubles with units.
        /// </summary>
        public int NrOfSamples
        {
            get => m_NrOfSamples.Value;
            set => m_NrOfSamples.Value = value;
        }

        public ScopeSourceE Source
        {
            get => m_Source.Value;
            set => m_Source.Value = value;
        }

        public ScopeSourceE TriggerSource
        {
            get => m_TriggerSource.Value;
            set => m_TriggerSource.Value = value;
        }

        public double TriggerOffset
        {
            get => m_TriggerOffset.Value;
            set => m_TriggerOffset.Value = value;
        }

        public double TriggerLevel
        {
            get => m_TriggerLevel.Value;
            set => m_TriggerLevel.Value = value;
        }

        public DsoTriggerSweepE TriggerSweep
        {
            get => m_TriggerSweep.Value;
            set => m_TriggerSweep.Value = value;
        }

        /// <summary>
        /// Data rate and sample rate are independent settings; nothing here keeps the sample rate
        /// above the data rate.
        /// </summary>
        public double DataRate
        {
            get => m_DataRate.Value;
            set => m_DataRate.Value = value;
        }

        public double Threshold
        {
            get => m_Threshold.Value;
            set => m_Threshold.Value = value;
        }
    }
}
