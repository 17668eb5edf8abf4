namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// The four available infiniiSim states.
	/// </summary>
	public enum IVFInfiniiSimState
	{
		/// <summary>
		/// The given four ports are used for both reflection and transmission measurements.
		/// </summary>
		FourPort,

		/// <summary>
		/// The given one port with the differential probe connected is used for both reflection and transmission measurements.
		/// </summary>
		FourPortOneChannel,

		/// <summary>
		/// infiniiSim is Off.
		/// </summary>
		Off,

		/// <summary>
		/// The given two ports are used for transmission measurements.
		/// </summary>
		TwoPort
	}
}
