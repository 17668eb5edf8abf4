namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Pulse-width violation trigger fields; no unit for Width is fixed here.
	/// </summary>
	public struct VFTriggerAdvancedViolationPWidthSetup {
		public DsoTriggerPWViolationDirE Direction;
		public DsoTriggerSlopeE Polarity;
		public DsoTriggerSourceE Source;
		public double Width;
	}
}
