namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// NumberOfEvents and MinPulseWidth have no bounds here and are both 0 in a zeroed struct.
	/// </summary>
	public struct VFTriggerAdvancedUserDefinedTVSetup {
		public int NumberOfEvents;
		public double MinPulseWidth;
		public DsoTriggerSourceE Source;
		public DsoTriggerSlopeE Polarity;
	}
}
