namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Four formats numbered 0 to 3, with ASCii as the default.
	/// </summary>
	public enum WaveFormFormatE {
		ASCii,
		BINary,
		BYTE,
		WORD
	}
}
