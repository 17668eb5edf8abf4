namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Holds the pattern trigger's condition, logic, comparison mode, three times and a threshold
	/// level.
	/// </summary>
	public struct VFTriggerAdvancedPatternSetup {
		public DsoTriggerPatternCondition PatternCondition;

		public DsoPatternGTModeE GtMode;
		public DsoPatternE PatternLogic;
		
		public double GtTime;
		public double LtTime;
		public double Time;
		
		public double ThresholdLevel;

		/// <summary>
		/// Each of these ints pairs by name with PatternLogic or ThresholdLevel, the pattern used
		/// by the other trigger structs.
		/// </summary>
		public int ChannelPatternLogic;
		public int ChannelThreshold;
	}
}
