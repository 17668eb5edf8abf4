namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Measure of spread used by VFMath.RemoveMeasurementErrors to reject outliers.
	/// </summary>
	public enum DispersionMeasureE
	{
		StandardDeviation,
		MedianAbsoluteDeviation,
	}
}
