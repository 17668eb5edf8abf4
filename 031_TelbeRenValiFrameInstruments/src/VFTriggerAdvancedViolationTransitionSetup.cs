/*
 * Holds the fields of a transition violation trigger; LessThan is false in a default instance.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments {
	public struct VFTriggerAdvancedViolationTransitionSetup {
		public bool LessThan;
		public double Time;
		public DsoTriggerSourceE Source;
		public DsoTriggerTransitionviolationTypeE Type;

		/// <summary>
		/// Each threshold is paired with a Channel-prefixed int, as in the setup violation struct.
		/// </summary>
		public double HighThreshold;
		public int ChannelHighThreshold;
		public double LowThreshold;
		public int ChannelLowThreshold;
	}
}
