namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Glitch trigger fields: source, polarity and Width, all zero by default.
	/// </summary>
	public struct VFTriggerGlitchSetup {
		public DsoTriggerSourceE Source;
		public DsoTriggerSlopeE Polarity;
		public double Width;
	}
}
