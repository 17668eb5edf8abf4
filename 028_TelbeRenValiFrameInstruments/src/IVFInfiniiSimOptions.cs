namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Represents the options that can be applied to infiniiSim.
	/// </summary>
	public interface IVFInfiniiSimOptions
	{
		/// <summary>
		/// Returns or sets the infiniiSim bandwidth value.  
		/// Should be finite, non-zero, positive and in hertz
		/// </summary>
		double Bandwidth { get; set; }

		/// <summary>
		/// Returns whether the BandwidthLimit checkbox is enabled.
		/// </summary>
		bool BandwidthLimitEnabled { get; }

		/// <summary>
		/// Returns whether the BandwidthLimitEnabled property actually contains a valid value.
		/// </summary>
		bool BandwidthLimitEnabledValid { get; }

		/// <summary>
		/// Returns whether the bandwidth property actually contains a valid value.
		/// </summary>
		bool BandwidthValid { get; }

		/// <summary>
		/// Returns or sets the <see cref="IVFInfiniiSimDelay"/> parameter.
		/// </summary>
		IVFInfiniiSimDelay Delay { get; set; }

		/// <summary>
		/// Returns wether the delay property actually contains a valid value.
		/// </summary>
		bool DelayValid { get; }

		/// <summary>
		/// Returns or sets the <see cref="IVFInfiniiSimPortExtraction"/> parameter.
		/// </summary>
		IVFInfiniiSimPortExtraction PortExtraction { get; set; }

		/// <summary>
		/// Returns wether the port extraction property actually contains a valid value.
		/// </summary>
		bool PortExtractionValid { get; }

		/// <summary>
		/// Returns or sets the infiniiSim response correction value.  
		/// Should be between 0 and 10.
		/// </summary>
		int ResponseCorrection { get; set; }

		/// <summary>
		/// Returns whether the response correction property actually contains a valid value.
		/// </summary>
		bool ResponseCorrectionValid { get; }

		/// <summary>
		/// Returns or sets the frequency span value for infiniiSim.  
		/// Should be finite, non-zero and in hertz
		/// </summary>
		double Span { get; set; }

		/// <summary>
		/// Returns whether the span property actually contains a valid value.
		/// </summary>
		bool SpanValid { get; }

		/// <summary>
		/// Returns or sets the infiniiSim state.
		/// </summary>
		IVFInfiniiSimState State { get; set; }

		/// <summary>
		/// Returns whether the state property actually contains a valid value.
		/// </summary>
		bool StateValid { get; }

		/// <summary>
		/// Returns or sets the infiniiSim transfer function path. Specify a user-defined file. 
		/// </summary>
		string TransferFunction { get; set; }

		/// <summary>
		/// Returns whether the TransferFunction property actually contains a valid value.
		/// </summary>
		bool TransferFunctionValid { get; }
	}
}
