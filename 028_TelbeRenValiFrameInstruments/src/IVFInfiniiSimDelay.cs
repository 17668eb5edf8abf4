namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Filter delay setting for infiniiSim
	/// </summary> 
	public enum IVFInfiniiSimDelay
	{
		/// <summary>
		/// no filter delay tuning
		/// </summary> 
		IncludeFilterDelay,
		/// <summary>
		/// tune filter for trigger time correction
		/// </summary> 
		IncludeTriggerCorrectedDelay,
		/// <summary>
		/// filter delay should be removed
		/// </summary> 
		RemoveFilterDelay
	}
}
