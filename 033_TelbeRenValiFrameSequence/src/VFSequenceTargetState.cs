using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Sequence
{
	/// <summary>
	/// VFObject object for containing sequence target states
	/// </summary>
	public class VFSequenceTargetState : VFObject
	{
		private SequenceTargetStateE m_value;

		/// <summary>
		/// Constructor with state provided
		/// </summary>
		/// <param name="state"></param>
		public VFSequenceTargetState(SequenceTargetStateE state)
		{
			Name = "SequenceTarget State";
			Value = state;
		}

		/// <summary>
		/// The sequence target state value
		/// </summary>
		public SequenceTargetStateE Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		/// <summary>
		/// Generates text describing the sequence target status
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Value.ToString();
		}

		/// <summary>
		/// Converts string to sequence target status
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public override bool FromString(string str)
		{
			// Matching is exact and case-sensitive against the enum names; an unknown string
			// returns false and leaves Value unchanged.
			foreach (SequenceTargetStateE state in Enum.GetValues(typeof(SequenceTargetStateE)))
			{
				if (str == state.ToString())
				{
					Value = state;
					return true;
				}
			}
			return false;
		}
	}
}
