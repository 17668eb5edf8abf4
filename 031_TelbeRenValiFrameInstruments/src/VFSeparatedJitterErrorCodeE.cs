namespace TelbeRen.ValiFrame.Instruments 
{
	/// <summary>
	/// Status codes are numbered implicitly from Result_Correct at 0, so a zeroed value reads as
	/// correct. A member added anywhere but the end shifts every later number, which affects any
	/// place that keeps or compares these codes as integers.
	/// </summary>
	public enum VFSeparatedJitterErrorCodeE
	{
		Result_Correct,
		Result_Questionable,
		Result_Less_Eq,
		Result_Gtr_Eq,
		Result_Invalid,
		Edge_Not_Found,
		Max_Not_Found,
		Min_Not_Found,
		Time_Not_Found,
		Volt_NotFound,
		Top_Equals_Base,
		Meas_Zone_Small,
		Lower_Invalid,
		Upper_Invalid,
		Upper_Lower_Invalid,
		Top_Invalid,
		Base_Invalid,
		Incomplete,
		Invalid_Signal,
		Signal_Not_Displayed,
		Clipped_High,
		Clipped_Low,
		Clipped_High_Low,
		All_Holes,
		No_Data,
		Cursor_Off_Screen,
		Measure_Canceled,
		Measure_Timeout,
		No_Meas,
		Peak_Not_Found,
		Bad_Eye,
		Bad_Nrz,
		Bad_Er_Cal,
		Not_1_Channel,
		Not_Display_Meas,
		Samll_Signal,
		Result_Averaging,
		Edge_Ignored,
		Long_Meas_Aborted,
		Need_Jitter_Mode,
		No_Current_Mode,
		Too_Few_Points,
		Bad_Loop_Bandwidth,
		No_Pattern_Found,
		Calculating,
		Bad_Clock_Recovery,
		Too_Much_Jitter,
		Turn_On_Interp,
		/// <summary>
		/// These last two members take values 48 and 49.
		/// </summary>
		FewerTransitionsThanExpected,
		LargeDutyDistortionMayProduceInaccurateResult,
	}
}
