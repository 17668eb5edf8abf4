namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Contains information about a secondary value of a <see cref="IVFDvdMeasurementResult"/>.
	/// </summary>
	public interface IVFDvdExtraDataPoint
	{
		/// <summary>
		/// Returns the actual value as text
		/// </summary>
		string ActualText { get; }
		/// <summary>
		/// Returns the actual value
		/// </summary>
		double ActualValue { get; }
		/// <summary>
		/// Returns the name of the measurement
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Returns the units (e.g. "V") of the measurement
		/// </summary>
		string Units { get; }
	}
}
