namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Holds the state trigger settings; DontCare is false by default, and PatternLogic and
	/// ThresholdLevel each have a paired int field prefixed Channel.
	/// </summary>
	public struct VFTriggerAdvancedStateSetup {
		public DsoTriggerSourceE ClockSource;
		public bool DontCare;
		public DsoPatternE PatternLogic;
		public int ChannelPatternLogic;
		public DsoTriggerStateLTypeE LogicType;
		public DsoTriggerSlopeE Slope;
		public double ThresholdLevel;
		public int ChannelThreshold;

	}
}
