/*
 * Stores the acquisition and search settings for a scope pattern search as named properties:
 * sample rate, sample count, source and trigger channels, trigger offset and level, data rate,
 * threshold and bit pattern. Each typed property reads and writes the value of one VF property
 * object, and the constructor registers all nine in Properties. SetAcquisition validates the
 * source before assigning the six acquisition values. SetSearchPattern sets the remaining three
 * without checks.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFScopePatternSearchSetup : VFPropertyOwner
    {
        /// <summary>
        /// The default is 20e9 in SampleRate units with 4096 samples, which equals the limit
        /// SetAcquisition enforces for function sources.
        /// </summary>
        private VFValue m_SampleRate = new VFValue("Sample Rate", 20000000000.0D, UnitType.SampleRate);
        private VFInteger m_NrOfSamples = new VFInteger("Number of Samples", 4096);
        private VFValue m_TriggerOffset = new VFValue("Trigger Offset", 0.0, UnitType.Time);
        /// <summary>
        /// Channels are kept as strings holding an enum member name. The Source and TriggerSource
        /// properties convert between that string and ScopeSourceE.
        /// </summary>
        private VFString m_Source = new VFString("Source", "CHAN1");
        private VFString m_TriggerSource = new VFString("Trigger Source", "CHAN4");
        private VFValue m_TriggerLevel = new VFValue("Trigger Level", 0.0, UnitType.Voltage);

        private VFValue m_DataRate = new VFValue("Data Rate", 2500000000, UnitType.DataRate);
        private VFValue m_Threshold = new VFValue("Threshold", 0.0, UnitType.Voltage);
        private VFString m_Pattern = new VFString("Pattern", "01010101");

        public VFScopePatternSearchSetup(string name)
            : base(name)
        {
            Properties.Add(m_SampleRate);
            Properties.Add(m_NrOfSamples);
            Properties.Add(m_Source);
            Properties.Add(m_TriggerSource);
            Properties.Add(m_TriggerOffset);
            Properties.Add(m_TriggerLevel);
            Properties.Add(m_DataRate);
            Properties.Add(m_Threshold);
            Properties.Add(m_Pattern);
        }

        public double SampleRate
        {
            get => m_SampleRate.Value;
            set => m_SampleRate.Value = value;
        }
        
        public int NrOfSamples
        {
            get => m_NrOfSamples.Value;
            set => m_NrOfSamples.Value = value;
        }

        public ScopeSourceE Source
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException if the stored string
            // does not name a ScopeSourceE member.
            get => (ScopeSourceE)Enum.Parse(typeof(ScopeSourceE), m_Source.Value);
            // Stores the enum's ToString text, so a value written through this setter can be
            // parsed back by the getter.
            set => m_Source.Value = value.ToString();
        }

        public ScopeSourceE TriggerSource
        {
            get => (ScopeSourceE)Enum.Parse(typeof(ScopeSourceE), m_TriggerSource.Value);
            set => m_TriggerSource.Value = value.ToString();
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

        public string Pattern
        {
            get => m_Pattern.Value;
            set => m_Pattern.Value = value;
        }

        public void SetAcquisition(double sampleRate, int nrOfSamples, ScopeSourceE source, ScopeSourceE triggerSource, double triggerOffset)
        {
            // Convenience overload that passes 0.0 as the trigger level.
            SetAcquisition(sampleRate, nrOfSamples, source, triggerSource, triggerOffset, 0.0D);
        }

        public void SetAcquisition(double sampleRate, int nrOfSamples, ScopeSourceE source, ScopeSourceE triggerSource, double triggerOffset, double triggerLevel)
        {
            // The four function sources accept at most 4096 samples, so FUNCtion2 with 8192 throws
            // while 4096 passes. AUX always throws. Every other source passes with no sample
            // limit.
            if (source == ScopeSourceE.FUNCtion1 | source == ScopeSourceE.FUNCtion2 | source == ScopeSourceE.FUNCtion3 | source == ScopeSourceE.FUNCtion4)
            {
                if (nrOfSamples > 4096)
                    throw new Exception("The maximum nrOfSamples for Pattern Search for " + source.ToString() + " is 4096");
            }
            else if (source == ScopeSourceE.AUX)
            {
                throw new Exception("Pattern Search for " + source.ToString() + " is not supported");

            }

            // Assignment starts only after validation, so a rejected call leaves all six stored
            // values unchanged.
            SampleRate = sampleRate;
            NrOfSamples = nrOfSamples;
            Source = source;
            TriggerSource = triggerSource;
            TriggerOffset = triggerOffset;
            TriggerLevel = triggerLevel;
        }

        public void SetSearchPattern(double datarate, double threshold, string pattern)
        {
            // Values are stored as given, with no range or format check on the data rate,
            // threshold or pattern string.
            DataRate = datarate;
            Threshold = threshold;
            Pattern = pattern;
        }
    }
}
