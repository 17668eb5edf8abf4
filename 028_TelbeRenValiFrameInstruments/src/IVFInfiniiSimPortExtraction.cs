namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Available port extraction options for infiniiSim.
	/// </summary> 
	public enum IVFInfiniiSimPortExtraction
	{
		/// <summary>
		/// common mode differential Port-Extraction option
		/// </summary> 
		CommonMode,
		/// <summary>
		/// differential Port-Extraction option
		/// </summary> 
		Differential,
		/// <summary>
		/// port 1-2 differential Port-Extraction option
		/// </summary> 
		Ports12,
		/// <summary>
		/// port 1-4 differential Port-Extraction option
		/// </summary> 
		Ports14,
		/// <summary>
		/// port 3-2 differential Port-Extraction option.
		/// </summary> 
		Ports32,
		/// <summary>
		/// port 3-4 differential Port-Extraction option.
		/// </summary> 
		Ports34
	}
}
