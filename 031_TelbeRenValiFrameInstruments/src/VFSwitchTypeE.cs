namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Empty is 0 and the default value; Unknown comes last, at 6.
	/// </summary>
	public enum VFSwitchTypeE {
		Empty,
		SP6T,
		SP4T,
		HexSPDT,
		QuadSPDT,
		BiSPDT,
		Unknown
	}
}
