using System;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Contains information about the results of a single measurement.
	/// </summary>
	public interface IVFDvdMeasurementResult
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
		/// Returns an array of any extra data that is part of this measurement
		/// </summary>
		IVFDvdExtraDataPoint[] ExtraData { get; }
		/// <summary>
		/// Returns a list of any images created by the measurement.
		/// </summary>
		String[] ImageFiles { get; }
		/// <summary>
		/// Returns the known test ID
		/// </summary>
		int TestId { get; }
		/// <summary>
		/// Returns the name of the measurement
		/// </summary>
		string ParameterName { get; }
		/// <summary>
		/// Returns whether the measurement passed or failed its specification
		/// </summary>
		bool Passed { get; }
		/// <summary>
		/// Returns the units (e.g. "V") of the measurement
		/// </summary>
		string Units { get; }
	}
}
