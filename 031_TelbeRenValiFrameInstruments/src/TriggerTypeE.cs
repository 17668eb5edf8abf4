namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Rising, Falling, High and Low are numbered 0 to 3, so Rising is the default.
	/// </summary>
	public enum TriggerTypeE {
		Rising,
		Falling,
		High,
		Low
	}
}
