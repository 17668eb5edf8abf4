/*
 * Describes a frequency and power window as four named values: start and end frequency plus
 * minimum and maximum power, each registered in the inherited Properties collection. One
 * constructor builds each value from a caller's VFValue and then renames it; the other builds them
 * from plain numbers. Both constructors register the same four properties in the same order. The
 * accessors return the stored objects, so callers edit the registered values in place.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
	public class VFFrequencyDomainWindow : VFPropertyOwner
	{
		private VFValue m_startFrequency;
		private VFValue m_endFrequency;
		private VFValue m_minPower;
		private VFValue m_maxPower;

		public VFFrequencyDomainWindow(string name, VFValue startFrequency, VFValue endFrequency, VFValue minPower, VFValue maxPower)
			: base(name)
		{
			// The name is set after the value is built, so these properties get fixed names
			// whatever the argument was called.
			m_startFrequency = new VFValue(startFrequency);
			m_startFrequency.Name = "Start Frequency";

			m_endFrequency = new VFValue(endFrequency);
			m_endFrequency.Name = "End Frequency";

			m_minPower = new VFValue(minPower);
			m_minPower.Name = "Min Power";

			m_maxPower = new VFValue(maxPower);
			m_maxPower.Name = "Max Power";
			
			Properties.Add(m_startFrequency);
			Properties.Add(m_endFrequency);
			Properties.Add(m_minPower);
			Properties.Add(m_maxPower);
		}

		/// <summary>
		/// Frequencies always use UnitType.Frequency, while both power limits share the one
		/// powerUnit given by the caller.
		/// </summary>
		public VFFrequencyDomainWindow(string name, double startFrequency, double endFrequency, double minPower, double maxPower, UnitType powerUnit)
			: base(name)
		{
			m_startFrequency = new VFValue("Start Frequency", startFrequency, UnitType.Frequency);
			m_endFrequency = new VFValue("End Frequency", endFrequency, UnitType.Frequency);
			m_minPower = new VFValue("Min Power", minPower, powerUnit);
			m_maxPower = new VFValue("Max Power", maxPower, powerUnit);

			Properties.Add(m_startFrequency);
			Properties.Add(m_endFrequency);
			Properties.Add(m_minPower);
			Properties.Add(m_maxPower);
		}

		/// <summary>
		/// Returns the stored object rather than its number, so a change made through it is seen by
		/// Properties too.
		/// </summary>
		public VFValue StartFrequency
		{
			get { return m_startFrequency; }
		}

		public VFValue EndFrequency
		{
			get { return m_endFrequency; }
		}

		public VFValue MinPower
		{
			get { return m_minPower; }
		}

		public VFValue MaxPower
		{
			get { return m_maxPower; }
		}
	}
}
