namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Holds the arm, trigger and event sources, each with its own slope, plus TimeDelay and
	/// EventNoOfEdges; a default instance has every field zero.
	/// </summary>
	public struct VFTriggerAdvancedDelaySetup {
		public DsoTriggerSourceE ArmSource;
		public DsoTriggerSlopeE ArmSlope;
		public DsoTriggerSourceE TriggerSource;
		public DsoTriggerSlopeE TriggerSlope;
		public double TimeDelay;
		public DsoTriggerSourceE EventSource;
		public DsoTriggerSlopeE EventSlope;
		public int EventNoOfEdges;
	}
}
