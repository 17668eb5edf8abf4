namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Trigger sources are numbered 0 to 4 in declaration order, so MainTrigger is the default.
	/// </summary>
	public enum TriggerSourceType {
		MainTrigger,
		LeftTrigger,
		RightTrigger,
		FreeRun,
		HighPrecisionTimeBase
	}
}
