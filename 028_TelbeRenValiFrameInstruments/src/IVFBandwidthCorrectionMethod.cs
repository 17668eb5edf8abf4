namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Selects the type of Bandwidth Correction to apply to the Precision Probe.
	/// </summary> 
	public enum IVFBandwidthCorrectionMethod
		{
		/// <summary>
		/// Prefer to use limit boosting to extend the bandwidth. Otherwise, specify bandwidth via the Bandwidth property.
		/// </summary> 
		Automatic,
		/// <summary>
		/// Attempt to boost the limit to extend the bandwidth. If this cannot be accomplished, specify bandwidth via the Bandwidth property.
		/// </summary> 
		LimitBoosting,
		/// <summary>
		/// Specify the bandwidth via the Bandwidth property.
		/// </summary> 
		SpecifyBandwidth
		}
}
