namespace TelbeRen.ValiFrame.Instruments {
	/// <summary>
	/// Members are numbered in declaration order across the blank-line groups, from _1131A at 0,
	/// with AutoProbe at 12; the leading underscore is there because a C# identifier cannot begin
	/// with a digit.
	/// </summary>
	public enum VFDsoProbeAmplifierE {
		_1131A,
		_1132A,
		_1134A,
		_1152A,
		_1154A,
		_1156A,
		_1157A,
		_1158A,
		_1159A,
		_1163A,
		_1168A,
		_1169A,

		AutoProbe,
		E2621A,
		E2622A,
		E2695A,
		E2697A,
		N2800A,
		N2801A,
		N2802A,
		N2803A,
		N5380A,
		N5381A,
		N5382A,

		No_Probe,
		Unknown,
		User_Defined_Probe,
		Im52
	}
}
