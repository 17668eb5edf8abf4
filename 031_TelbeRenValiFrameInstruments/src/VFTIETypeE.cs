namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Filter kinds numbered 0 to 2, with BANDpass as the default.
	/// </summary>
	public enum VFTIETypeE {
		BANDpass,
		LOWPass,
		HIGHpass
	}
}
