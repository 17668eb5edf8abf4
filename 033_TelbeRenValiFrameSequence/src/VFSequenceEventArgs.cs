using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Sequence
{
	/// <summary>
	/// Event arguments for sequence events, which is fired every time a change is detected in the
	/// sequence structure.
	/// </summary>
	public class VFSequenceEventArgs : EventArgs
	{
		/// <summary>
		/// Only the step info is held, not the step itself; resolving the actual step is left to
		/// the step info.
		/// </summary>
		private VFSequenceStepInfo m_SequenceStepInfo;  // <we want the step information to be responsible for acquiring the real sequenceStep from ID, since this is practical later on.
		private VFSequenceTarget m_Target;
		private ChangeType m_ChangeType;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sequenceStepInfo"></param>
		/// <param name="target"></param>
		/// <param name="changeType"></param>
		public VFSequenceEventArgs(VFSequenceStepInfo sequenceStepInfo, VFSequenceTarget target, ChangeType changeType)
		{
			// The values are fixed at construction; the properties are read-only, so handlers all
			// see the same data.
			m_SequenceStepInfo = sequenceStepInfo;
			m_Target = target;
			m_ChangeType = changeType;
		}

		/// <summary>
		/// Returns the stepInfo
		/// </summary>
		public VFSequenceStepInfo SequenceStepInfo
		{
			get
			{
				return m_SequenceStepInfo;
			}
		}

		/// <summary>
		/// Returns the sequenceTarget
		/// </summary>
		public VFSequenceTarget Target
		{
			get
			{
				return m_Target;
			}
		}

		/// <summary>
		/// Returns the changeType
		/// </summary>
		public ChangeType ChangeType
		{
			get
			{
				return m_ChangeType;
			}
		}
	}
}
