/*
 * Declares the shared value types for the M8000 instrument layer: enums for modes, filters,
 * presets, options and states, two plain structs for a pattern-capture request and its result, and
 * one interface for writing link-training settings as XML. None of these types holds logic or
 * state of its own. Three jitter and interference enums sit in the global namespace, and the rest
 * are in TelbeRen.ValiFrame.Instruments.
 */
using System.Xml;

/// <summary>
/// rSSC and PJ have ordinals 6 and 7 here but 0 and 1 in LF_JitterSourceE, so map between the two
/// enums by name, not by casting the integer.
/// </summary>
public enum HF_JitterSourceE
{
	Ext,
	sRJ,
	PJ1,
	PJ2,
	RJ,
	BUJ,
	rSSC,
	PJ
}

public enum InterferenceModeE
{
	CMI,
	DMI
}

public enum LF_JitterSourceE
{
	rSSC,
	PJ
}

namespace TelbeRen.ValiFrame.Instruments
{
	public enum ClkMultLoopBandwidthE
	{
		BW100,
		BW2,
		BW5
	}

	public interface ILinkTrainingConfiguration
	{
		/// <summary>
		/// Implementers add their content under parentNode and build nodes through doc, because an
		/// XmlNode created by another document cannot be appended there without importing it.
		/// </summary>
		void ToXml(XmlDocument doc, XmlNode parentNode);
	}

	public enum M8000AlignTypeE
	{
		Full,
		Time,
		Voltage
	}

	public enum M8000AutoAlignStateE
	{
		InProgress,
		Aborted,
		Failed,
		Successful
	}

	public enum M8000BUJFilterTypeE
	{
		LP50,
		LP100,
		LP200
	}

	public enum M8000BUJPRBSDataRateTypeE
	{
		RATE625,
		RATE1250,
		RATE2500
	}

	public enum M8000BUJPrbsTypeE
	{
		PRBS7,
		PRBS8,
		PRBS9,
		PRBS10,
		PRBS11,
		PRBS15,
		PRBS23,
		PRBS31
	}

	public enum M8000CdrControlE
	{
		MANual,
		SEQuence
	}

	public enum M8000CdrLoopOrderE
	{
		FIRSt,
		SECond
	}

	public enum M8000CdrParameterDomainE
	{
		TIME,
		FREQuency
	}

	public enum M8000ChannelTypeE
	{
		DataOut,
		SysOut,
		CtrlOut,
		ClkOut,
		TrigOut,
		DataIn,
		SysIn,
		CtrlIn,
		ClkGen,
		System,
		Simulation
	}

	/// <summary>
	/// Members have implicit values 0 to 14, so casting gives an ordinal and not the divisor; for
	/// example, (int)DIV10 is 4.
	/// </summary>
	public enum M8000ClkOutputDividerE
	{
		DIV1,
		DIV2,
		DIV4,
		DIV8,
		DIV10,
		DIV16,
		DIV20,
		DIV24,
		DIV30,
		DIV32,
		DIV40,
		DIV50,
		DIV64,
		DIV66,
		DIV80
	}

	public enum M8000CouplingE
	{
		DC,
		AC
	}

	/// <summary>
	/// Explicit values 1 to 8 make the integer equal to the range number, and
	/// default(M8000DataOutAmpRangeE) is 0, which matches no member.
	/// </summary>
	public enum M8000DataOutAmpRangeE
	{
		R1_150mV = 1,
		R2_300mV = 2,
		R3_450mV = 3,
		R4_600mV = 4,
		R5_750mV = 5,
		R6_900mV = 6,
		R7_1050mV = 7,
		R8_1200mV = 8
	}

	public enum M8000DeEmphasisSignE
	{
		pos,
		neg
	}

	public enum M8000DeEmphasisUnitE
	{
		DB,
		PCT
	}

	public enum M8000ErrorAddRatio
	{
		RM1,
		RM2,
		RM3,
		RM4,
		RM5,
		RM6,
		RM7,
		RM8,
		RM9,
		RM10,
		RM11,
		RM12
	}

	/// <summary>
	/// Each value equals the number in its name, so (int)_130 yields 130 directly.
	/// </summary>
	public enum M8000GranularityE
	{
		_64 = 64,
		_66 = 66,
		_80 = 80,
		_130 = 130,
		_132 = 132
	}

	public enum M8000InputCompareModeE
	{
		SENormal,
		SEComplement,
		DIFFerential
	}

	public enum M8000InputEqualizationE
	{
		OFF,
		P1,
		P2,
		P3,
		P4
	}

	public enum M8000InterferenceFrequenceSourceE
	{
		LFRequency,
		HFRequency
	}

	public enum M8000IsiModeE
	{
		PONE,
		PTWO
	}

	public enum M8000IsiPresetE
	{
		CUSTom,
		PCIe3Short,
		PCIe3Long,
		MPHY_G3A_Ch1,
		MPHY_G3A_Ch2,
		MPHY_G3B_Ch1,
		MPHY_G3B_Ch2,
		M8048A_7_7inch,
		M8048A_9_4inch,
		M8048A_11_1inch,
		M8048A_12_8inch,
		M8048A_14_4inch,
		M8048A_16_1inch,
		M8048A_24_4inch,
		SAS3_12Gbps,
		MIPI_Short,
		MIPI_Standard,
		MIPI_Long
	}

	public enum M8000JitterSweepAmplitudeModeE
	{
		CONStant,
		VARiable
	}

	public enum M8000JitterSweepDistanceE
	{
		EQUidistant,
		AUTOmatic
	}

	public enum M8000JitterUnitE
	{
		UINTerval,
		TIME
	}

	public enum M8000OptionE
	{
		DemoLicence,
		Generator8G,
		Generator16G,
		Analyzer8G,
		Analyzer16G,
		SecondGeneratorChannel,
		SecondAnalyzerChannel,
		JitterSources,
		MultiTapDeEmphasis,
		AdjustableIsi,
		ClockMultiplier,
		InterferenceSources,
		IntactiveLinktraingPCIe,
		SerFer,
		AnalyzerEqualization
	}

	public enum M8000OutTrigModeE
	{
		CLOCk,
		SEQuencer
	}

	public enum M8000PolarityE
	{
		NORMal,
		INVerted
	}

	/// <summary>
	/// Shares names with M8000BUJPrbsTypeE but not ordinals: PRBS10 is 1 here and 3 there, so
	/// convert between them by name.
	/// </summary>
	public enum M8000PrbsTypeE
	{
		PRBS7,
		PRBS10,
		PRBS11,
		PRBS15,
		PRBS23,
		PRBS31
	}

	public enum M8000RjHighPassFilterTypeE
	{
		OFF,
		HP10
	}

	public enum M8000RjLowPassFilterTypeE
	{
		OFF,
		LP100,
		LP500
	}

	public enum M8000SensitivityE
	{
		NORMal,
		HIGH
	}

	public enum M8000SequenceTypeE
	{
		Generator,
		Analyzer
	}

	public enum M8000SscProfileE
	{
		TRIangular,
		ARBitrary
	}

	public enum M8000SscTypeE
	{
		DOWNspread,
		UPSPread,
		CENTerspread
	}

	public enum M8000SyncModeE
	{
		NORMal,
		BURSt
	}

	public enum M8000SyncTypeE
	{
		AUTO,
		MANual
	}

	public enum M8000TerminationModelE
	{
		BALanced,
		UNBalanced
	}

	public enum M8000TransitionTimeE
	{
		STEep,
		MODerate,
		SMOoth
	}

	public enum M8000TriggerSourceE
	{
		INTernal,
		REFerence,
		DIRect,
		CMULtiplier
	}

	/// <summary>
	/// A default instance has null ids, trigger Immediately, slope POSitive, and zero hold-off and
	/// depth.
	/// </summary>
	public struct PatternCaptureConfig
	{
		public string MeasurementId;
		public string LocationId;
		public PatternCaptureTrigger Trigger;
		public PatternCaptureSlope Slope;
		public ulong HoldOff;
		public ulong CaptureDepth;
	}

	/// <summary>
	/// HoldOff and CaptureDepth are int here but ulong in PatternCaptureConfig, so values above
	/// int.MaxValue need an explicit narrowing cast when copied across.
	/// </summary>
	public struct PatternCaptureResult
	{
		public PatternCaptureStatus Status;
		public int FirstError;
		public int LastError;
		public int ErrorCount;
		public int HoldOff;
		public int CaptureDepth;
	}

	public enum PatternCaptureSlope
	{
		POSitive,
		NEGative
	}

	public enum PatternCaptureStatus
	{
		Stopped,
		Starting,
		Armed,
		Triggered,
		Uploading,
		Finished
	}

	public enum PatternCaptureTrigger
	{
		Immediately,
		Error,
		CtrlInA,
		CtrlInB
	}

	public enum RefClkFrequencyE
	{
		REF100,
		REF10
	}
}
