namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Standard TV trigger settings; LineNumber is a plain int, and no range is enforced here.
	/// </summary>
	public struct VFTriggerAdvancedStandardTVSetup {
		public DsoTriggerSTVModedE Mode;
		public DsoTriggerSTVFieldE Field;
		public int LineNumber;
		public DsoTriggerSourceE Source;
		public DsoTriggerSlopeE Polarity;
	}
}
