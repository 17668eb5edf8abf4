namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// AC is 0, so it is the default; DC is 1.
	/// </summary>
	public enum VRMSOptionE {
		AC, DC
	}
}
