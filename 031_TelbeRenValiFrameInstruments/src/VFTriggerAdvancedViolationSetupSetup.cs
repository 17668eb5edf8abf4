namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Holds the settings for a setup or hold violation trigger: a mode, a clock source with edge
	/// and level, a data source with high and low thresholds, and the setup and hold times.
	/// </summary>
	public struct VFTriggerAdvancedViolationSetupSetup {
		public DsoTriggerSetupViolationModeE Mode;
		public DsoTriggerSourceE ClockSource;
		public DsoTriggerViolationEdgeE ClockEdge;
		/// <summary>
		/// ClockSourceLevel, HighThreshold and LowThreshold each sit beside an int field whose name
		/// adds the prefix Channel.
		/// </summary>
		public double ClockSourceLevel;
		public int ChannelClockSourceLevel;
		public DsoTriggerSourceE DataSource;
		public double HighThreshold;
		public int ChannelHighThreshold;
		public double LowThreshold;
		public int ChannelLowThreshold;
		public double HoldTime;
		public double SetupTime;
	}
}
