/*
 * Keeps a set of frequency-domain measurement settings as named objects with units and registers
 * each one in the inherited Properties collection, so the settings can be reached there as well as
 * through the typed accessors. Channel, ReferenceLevel, Averages and AutomaticBandWidthResolution
 * read and write the value inside their object. ChannelAttenuation and BandWidthResolution return
 * the object itself, so callers edit the same instance that Properties holds.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
	public class VFFrequencyDomainSetup : VFPropertyOwner
	{
		private VFInteger m_channel = new VFInteger("Channel", 1);
		private VFValue m_channelAttenuation = new VFValue("Channel Attenuation", 0.0, UnitType.Decibel);
		private VFValue m_referenceLevel = new VFValue("Reference Level", 0.0, UnitType.LogPower);
		private VFInteger m_averages = new VFInteger("Averages", 10);
		private VFBoolean m_automaticBandWidthResolution = new VFBoolean("Automatic Bandwidth Resolution", true);
		private VFValue m_bandWidthResolution = new VFValue("Bandwidth Resolution", -1.0, UnitType.Frequency);

		public VFFrequencyDomainSetup(string name)
			: base(name)
		{
			// Registration is what exposes a field through Properties; a field left out would be
			// reachable only through its accessor.
			Properties.Add(m_channel);
			Properties.Add(m_channelAttenuation);
			Properties.Add(m_referenceLevel);
			Properties.Add(m_averages);
			Properties.Add(m_automaticBandWidthResolution);
			Properties.Add(m_bandWidthResolution);
		}

		public int Channel
		{
			get { return m_channel.Value; }
			// The setter writes into the registered VFInteger, so the new value also shows through
			// Properties.
			set { m_channel.Value = value;}
		}

		public VFValue ChannelAttenuation
		{
			get { return m_channelAttenuation; }
		}

		public double ReferenceLevel
		{
			get { return m_referenceLevel.Value; }
			set { m_referenceLevel.Value = value; }
		}

		public int Averages
		{
			get { return m_averages.Value; }
			set { m_averages.Value = value; }
		}

		public bool AutomaticBandWidthResolution
		{
			get { return m_automaticBandWidthResolution.Value; }
			set { m_automaticBandWidthResolution.Value = value;}
		}

		public VFValue BandWidthResolution
		{
			get { return m_bandWidthResolution; }
		}

	}
}
