namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Represents the two de-embedding methods available for the Keysight Tx Switch
	/// </summary> 
	public enum IVFSwitchMatrixNormalizationMode
	{
		/// <summary>
		/// use InfiniiSim filters for signal de-embedding
		/// </summary> 
		InfiniiSim,
		/// <summary>
		/// signal de-embedding off
		/// </summary> 
		None,
		/// <summary>
		/// use Precision Probe filters for signal de-embedding
		/// </summary> 
		PrecisionProbe
	}
}
