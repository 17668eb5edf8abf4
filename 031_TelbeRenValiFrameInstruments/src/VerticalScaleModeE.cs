namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// AUTO is 0, so it is the default; MANual is 1.
	/// </summary>
	public enum VerticalScaleModeE {
		AUTO, MANual
	}
}
