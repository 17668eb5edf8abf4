namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Represents the options that can be applied to a Keysight Precision Probe
	/// </summary>
	public interface IVFPrecisionProbeOptions
	{
		/// <summary>
		/// Returns or sets the Precision Probe bandwidth value.  
		/// Should be finite, non-zero, positive and in hertz.
		/// Also sets the BandwidthCorrectionMethod property.  
		/// </summary>
		double Bandwidth { get; set; }

		/// <summary>
		/// Sets the method to use for adjusting the Precision Probe bandwidth. 
		/// If Automatic or LimitBoosting are chosen, the Bandwidth property will be ignored.
		/// If SpecifyBandwidth is chosen, the value in the Bandwidth property will be used.
		/// </summary>
		IVFBandwidthCorrectionMethod BandwidthCorrection { set; }

		/// <summary>
		/// Returns whether the BandwidthCorrection property contains a valid value.
		/// </summary>
		bool BandwidthCorrectionValid { get; }

		/// <summary>
		/// Returns wether the bandwidth property actually contains a valid value.
		/// </summary>
		bool BandwidthValid { get; }

		/// <summary>
		/// Returns or sets the calibration path of the Precision Probe for the ScopeChannel given.  
		/// This property specifies the channel to use the positive half of the differential pair.
		/// Specifies the calibration path as a local file path
		/// </summary>
		string Calibration { get; set; }

		/// <summary>
		/// Returns or sets the calibration path of the Precision Probe for the ScopeChannel given.  
		/// This property specifies the channel to use the negative half of the differential pair. 
		/// Specifies the calibration path as a local file path
		/// </summary>
		string CalibrationNegative { get; set; }

		/// <summary>
		/// Returns whether the CalibrationNegative property contains a valid value.
		/// </summary>
		bool CalibrationNegativeValid { get; }

		/// <summary>
		/// Returns whether the Calibration property contains a valid value.
		/// </summary>
		bool CalibrationValid { get; }

		/// <summary>
		/// Returns or sets whether or not to include the cable delay described by the calibration file.
		/// </summary>
		bool IncludeCableDelay { get; set; }

		/// <summary>
		/// Returns whether the IncludeCableDelay property contains a valid value.
		/// </summary>
		bool IncludeCableDelayValid { get; }

		/// <summary>
		/// Returns or sets the limit boost value to use if bandwidth correction method is LimitBoosting or Automatic. Value should be
		/// greater than zero but less then three, and have no units.  Default value is 1.0 .
		/// </summary>
		double LimitBoost { get; set; }

		/// <summary>
		/// Returns whether the LimitBoost property contains a valid value.
		/// </summary>
		bool LimitBoostValid { get; }

		/// <summary>
		/// Returns or sets the encapsulation mode of the Pricision Probe.
		/// </summary>
		IVFPrecisionProbeMode Mode { get; set; }

		/// <summary>
		/// Returns whether the Mode property contains a valid value.
		/// </summary>
		bool ModeValid { get; }

		/// <summary>
		/// Returns or sets the on/off statue of the property.
		/// </summary>
		bool On { get; set; }

		/// <summary>
		/// Returns whether the On property contains a valid value.
		/// </summary>
		bool OnValid { get; }
	}
}
