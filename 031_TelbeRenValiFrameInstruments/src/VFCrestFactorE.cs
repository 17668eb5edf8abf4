namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Five choices numbered 0 to 4: the four Crest_ members come first and UserDefinedPdf is 4.
	/// </summary>
	public enum VFCrestFactorE {
		Crest_31, Crest_48, Crest_60, Crest_70, UserDefinedPdf
	}
}
