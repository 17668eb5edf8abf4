/*
 * Wraps a SequenceEndSoundType enum value as a named VFObject. It converts the value to and from
 * its enum name text and lists every enum name as allowed input.
 */
using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// VFObject representing the sequence end sound type.
	/// </summary>
	public class VFSequenceEndSound : VFObject, IVFEnum
	{
		private SequenceEndSoundType m_value;

		public VFSequenceEndSound( SequenceEndSoundType sequenceEndSound)
		{
			Name = "Sequence End Sound";
			Value = sequenceEndSound;
		}

		/// <summary>
		/// obj must be a VFSequenceEndSound, otherwise the cast throws.
		/// </summary>
		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFSequenceEndSound)obj).Value = Value;
		}

		public SequenceEndSoundType Value
		{
			get{ return m_value; }
			set{ m_value = value; }
		}

		public override string ToString()
		{
			return Value.ToString();
		}


		/// <summary>
		/// Matches str case-sensitively against each enum name; if nothing matches, it returns
		/// false and leaves the value unchanged.
		/// </summary>
		public override bool FromString(String str)
		{
			foreach (SequenceEndSoundType soundType in Enum.GetValues(typeof(SequenceEndSoundType)))
			{
				if (str == soundType.ToString())
				{
					m_value = soundType;
					return true;
				}
			}
			return false;
		}

		public string AllowedValues
		{
			get 
			{
				string s = "Allowed values:";
				foreach (SequenceEndSoundType soundType in Enum.GetValues(typeof(SequenceEndSoundType)))
				{
					s += "\n" + soundType.ToString();
				}
				return s;
			}
		}



	}
}
