namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Three members with implicit values 0 to 2, so FLO is the default.
	/// </summary>
	public enum VFDsoProbeHeadTerminationE {
		FLO, EXT, INT
	}
}
