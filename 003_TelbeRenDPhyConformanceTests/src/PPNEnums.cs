namespace TelbeRen.DPhyConformanceTests {
	using System;
	using System.Security.Cryptography;
	using Agilent.SeriesM80XX.Api;
	using System.CodeDom.Compiler;
	using System.Reflection;

	// Enumerations
	#region NumberOfAwgsType Enum
	/// <summary>
	/// The NumberOfAwgsType Enum describes the number of AWGs
	/// to be use in measurement.
	/// <seealso cref="NumberOfAwgsType">Number Of Awgs</seealso>
	/// </summary> 
	[Obfuscation(Feature = "renaming", Exclude = true), GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
	public enum NumberOfAwgsType {
		/// <summary>
		/// Enum values equal the AWG count, so a cast to int gives the number of instruments.
		/// </summary>
		[UINameAttribute("1 AWG")]
		AWG1 = 1,

		[UINameAttribute("2 AWGs")]
		AWG2 = 2,

		[UINameAttribute("3 AWGs")]
		AWG3 = 3,

	};
	#endregion

	#region NumberOfDataLanesType Enum
	/// <summary>
	/// The NumberOfDataLanesType Enum describes the number of device lanes
	/// to be use in measurement.
	/// <seealso cref="NumberOfDataLanesType">Number Of DataLanes</seealso>
	/// </summary> 
	[Obfuscation(Feature = "renaming", Exclude = true), GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
	public enum NumberOfDataLanesType {
		/// <summary>
		/// Enum values equal the lane count, so (int)LANE4 is 4.
		/// </summary>
		[UINameAttribute("1 Lane")]
		LANE1 = 1,

		[UINameAttribute("2 Lanes")]
		LANE2 = 2,

		[UINameAttribute("3 Lanes")]
		LANE3 = 3,

		[UINameAttribute("4 Lanes")]
		LANE4 = 4,

	};
	#endregion

	#region BerReaderType Enum
	/// <summary>
	/// The BerReaderType Enum describes the BER reader type
	/// to be use in measurement.
	/// <seealso cref="BerReaderType">Ber Reader</seealso>
	/// </summary> 
	[Obfuscation(Feature = "renaming", Exclude = true), GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
	public enum BerReaderType {
		/// <summary>
		/// Offline BER reader interface
		/// </summary>
		[UserDescriptionAttribute("Offline BER reader interface")]
		[UINameAttribute("Offline BER Reader")]
		OFFline = 0,

		/// <summary>
		/// Custom BER reader interface
		/// </summary>
		[UserDescriptionAttribute("Custom BER reader interface")]
		[UINameAttribute("Custom BER Reader")]
		CUStom = 1,

	};
	#endregion

	#region AwgModelType Enum
	/// <summary>
	/// The AwgModelType Enum describes the Awg Model Type
	/// to be use in measurement.
	/// <seealso cref="AwgModelType">Awg Model</seealso>
	/// </summary> 
	[Obfuscation(Feature = "renaming", Exclude = true), GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
	public enum AwgModelType {
		/// <summary>
		/// M8190A AWG Model
		/// </summary>
		[UserDescriptionAttribute("M8190A AWG Model")]
		[UINameAttribute("M8190A")]
		M8190 = 0,

		/// <summary>
		/// M8195A AWG Model
		/// </summary>
		[UserDescriptionAttribute("M8195A AWG Model")]
		[UINameAttribute("M8195A")]
		M8195 = 1,

		/// <summary>
		/// UXG AWG Model
		/// </summary>
		[UserDescriptionAttribute("UXG AWG Model")]
		[UINameAttribute("UXG")]
		UXG = 2,

	};
	#endregion

	#region BerLimitType Enum
	/// <summary>
	/// The BerLimitType Enum describes the BER limit for measurement.
	/// <seealso cref="BerLimitType">Ber Limit</seealso>
	/// </summary> 
	[Obfuscation(Feature = "renaming", Exclude = true), GeneratedCode("PPNEnumCodeGenerator", "1.0.0.0")]
	public enum BerLimitType {
		/// <summary>
		/// The values count up from 0 while the exponent runs from 6 to 12, so exponent = value +
		/// 6, e.g. _1_09 = 3. Inserting a member changes stored values.
		/// </summary>
		[UINameAttribute("10e-6")]
		[UserDescriptionAttribute("")]
		_1_06 = 0,

		/// <summary>
		/// Each step down the list makes the limit ten times stricter.
		/// </summary>
		[UINameAttribute("10e-7")]
		[UserDescriptionAttribute("")]
		_1_07 = 1,

		[UINameAttribute("10e-8")]
		[UserDescriptionAttribute("")]
		_1_08 = 2,

		[UINameAttribute("10e-9")]
		[UserDescriptionAttribute("")]
		_1_09 = 3,

		[UINameAttribute("10e-10")]
		[UserDescriptionAttribute("")]
		_1_10 = 4,

		[UINameAttribute("10e-11")]
		[UserDescriptionAttribute("")]
		_1_11 = 5,

		/// <summary>
		/// Last and strictest limit. A stored value above 6 matches no member.
		/// </summary>
		[UINameAttribute("10e-12")]
		[UserDescriptionAttribute("")]
		_1_12 = 6,

	};
	#endregion
}
