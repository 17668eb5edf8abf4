namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Represents the two encabsulation modes of the Keysight Precision Probe
	/// </summary> 
	public enum IVFPrecisionProbeMode
		{
		/// <summary>
		/// Precision Probe Cable encapsulation mode.
		/// </summary> 
		Cable,
		/// <summary>
		/// Precision Probe Probe encapsulation mode.
		/// </summary> 
		Probe
		}
}
