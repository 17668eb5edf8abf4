namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Off is 0, so it is the default; Port2 is 1 and Port4 is 2.
	/// </summary>
	public enum VFDeEmbeddingStateE {
		Off,
		Port2,
		Port4
	}
}
