/*
 * Defines one test-procedure class for each transmitter measurement. Each class derives from
 * MipiDvdFrameworkProcedure, and its constructor only passes the caller's procedureID and one
 * MipiTestInfoE member to the base. It then fills in Name, Description, TableName, Unit and
 * Exponent. None of the classes adds fields, methods or overrides, so any measuring, limit
 * checking or result storage must come from the base class. The classes form numbered families
 * (1.1.x data lane, 1.2.x clock lane, 1.3.x HS data), with plain, escape-mode, ULPS-mode,
 * first/last-pulse and min/max/margin variants. Only the 1.3.12 class takes a second argument,
 * which changes its Name.
 */
using System;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	/// <summary>
	/// The base constructor runs before this body, so it receives only procedureID and the enum
	/// member. Name, Description, TableName, Unit and Exponent are assigned afterwards, so anything
	/// the base does during its own construction cannot see these values yet.
	/// </summary>
	public class Tx111LPTXTheveninOutputHighVoltageLevelVoh : MipiDvdFrameworkProcedure
	{
		/// <summary>
		/// procedureID is forwarded unchanged. This class does no range or uniqueness check on it,
		/// so any such rule depends on the caller or the base class.
		/// </summary>
		public Tx111LPTXTheveninOutputHighVoltageLevelVoh(int procedureID)
			: base(procedureID, MipiTestInfoE._111_LP_TX_Thevenin_Output_High_Voltage_Level_VOH)
		{
			// The numbered prefix of Name matches the digits in the class name and in the enum
			// member: "1.1.1" here goes with Tx111 and _111_. When one of the three is edited, the
			// other two need the same change to stay in step.
			Name = "1.1.1 LP TX Thevenin Output High Voltage Level (VOH)";
			Description = "Thevenin output high level.";

			// Every TableName in this file is at most 29 characters long. This one is exactly 29:
			// the three section digits plus 26 letters, with words cut short partway, so it cannot
			// be rebuilt from Name by simple rules.
			TableName = @"111TheveOutpuHighVoltaLevelVO";

			// Unit follows the quantity: level tests like this one use UnitType.Voltage, while
			// rise, fall, pulse-width and period tests use UnitType.Time. Exponent is 1 in every
			// class in this file.
			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	/// <summary>
	/// Escape-mode twin of the class above. It differs only in its enum member, Name suffix,
	/// Description and TableName, while Unit and Exponent stay the same. The same pattern serves
	/// for any further mode variant.
	/// </summary>
	public class Tx111LPTXTheveninOutputHighVoltageLevelVohEscapemode : MipiDvdFrameworkProcedure
	{
		public Tx111LPTXTheveninOutputHighVoltageLevelVohEscapemode(int procedureID)
			: base(procedureID, MipiTestInfoE._111_LP_TX_Thevenin_Output_High_Voltage_Level_VOH_ESCAPEMODE)
		{
			Name = "1.1.1 LP TX Thevenin Output High Voltage Level (VOH) ESCAPEMODE";
			Description = "Thevenin output high level using Escape Mode.";

			// The ESCAPEMODE suffix is clipped to ESCAPEMOD here, and the earlier words are
			// abbreviated harder than in the plain VOH table. The total length is 29 characters,
			// and the name still differs from the plain variant's table.
			TableName = @"111ThOutHigVolLevVOHESCAPEMOD";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The VOL pair mirrors the VOH pair above. Only the level word and the 112 section number
	/// change, and Unit stays Voltage.
	/// </summary>
	public class Tx112LPTXTheveninOutputLowVoltageLevelVol : MipiDvdFrameworkProcedure
	{
		public Tx112LPTXTheveninOutputLowVoltageLevelVol(int procedureID)
			: base(procedureID, MipiTestInfoE._112_LP_TX_Thevenin_Output_Low_Voltage_Level_VOL)
		{
			Name = "1.1.2 LP TX Thevenin Output Low Voltage Level (VOL)";
			Description = "Thevenin output low level.";

			TableName = @"112TheveOutpuLowVoltagLevelVO";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	public class Tx112LPTXTheveninOutputLowVoltageLevelVolEscapemode : MipiDvdFrameworkProcedure
	{
		public Tx112LPTXTheveninOutputLowVoltageLevelVolEscapemode(int procedureID)
			: base(procedureID, MipiTestInfoE._112_LP_TX_Thevenin_Output_Low_Voltage_Level_VOL_ESCAPEMODE)
		{
			Name = "1.1.2 LP TX Thevenin Output Low Voltage Level (VOL) ESCAPEMODE";
			Description = "Thevenin output low level using Escape Mode.";

			TableName = @"112ThOutLowVolLevVOLESCAPEMOD";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The rise-time classes switch Unit to Time. The 15%-85% in Name appears as the digits 1585 in
	/// the class name, the enum member and the TableName.
	/// </summary>
	public class Tx113LPTX1585RiseTimeTrlp : MipiDvdFrameworkProcedure
	{
		public Tx113LPTX1585RiseTimeTrlp(int procedureID)
			: base(procedureID, MipiTestInfoE._113_LP_TX_15_85_Rise_Time_TRLP)
		{
			Name = "1.1.3 LP TX 15%-85% Rise Time (TRLP)";
			Description = "15%-85% rise time of LP signal.";

			// "1131585RiseTimeTRLP" is the section digits 113 followed by 1585 from the 15%-85%
			// thresholds. It is short enough to need no clipping, while the escape-mode twin below
			// reaches exactly 29 characters.
			TableName = @"1131585RiseTimeTRLP";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx113LPTX1585RiseTimeTrlpEscapemode : MipiDvdFrameworkProcedure
	{
		public Tx113LPTX1585RiseTimeTrlpEscapemode(int procedureID)
			: base(procedureID, MipiTestInfoE._113_LP_TX_15_85_Rise_Time_TRLP_ESCAPEMODE)
		{
			Name = "1.1.3 LP TX 15%-85% Rise Time (TRLP) ESCAPEMODE";
			Description = "15%-85% rise time of LP signal. (Escape Mode)";

			TableName = @"1131585RiseTimeTRLPESCAPEMODE";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The fall-time pair is built the same way as the rise-time pair, with Fall/TFLP in place of
	/// Rise/TRLP and Unit still Time.
	/// </summary>
	public class Tx114LPTX1585FallTimeTflp : MipiDvdFrameworkProcedure
	{
		public Tx114LPTX1585FallTimeTflp(int procedureID)
			: base(procedureID, MipiTestInfoE._114_LP_TX_15_85_Fall_Time_TFLP)
		{
			Name = "1.1.4 LP TX 15%-85% Fall Time (TFLP)";
			Description = "15%-85% fall time of LP signal.";

			TableName = @"1141585FallTimeTFLP";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx114LPTX1585FallTimeTflpEscapemode : MipiDvdFrameworkProcedure
	{
		public Tx114LPTX1585FallTimeTflpEscapemode(int procedureID)
			: base(procedureID, MipiTestInfoE._114_LP_TX_15_85_Fall_Time_TFLP_ESCAPEMODE)
		{
			Name = "1.1.4 LP TX 15%-85% Fall Time (TFLP) ESCAPEMODE";
			Description = "15%-85% fall time of LP signal in Escape Mode.";

			TableName = @"1141585FallTimeTFLPESCAPEMODE";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The three 1.1.5 slew-rate classes share the Name prefix and the whole Description. They
	/// differ only by the (Margin), (Max) or (Min) tag in Name, the enum member and the TableName.
	/// </summary>
	public class Tx115LPTXSlewRateVsCloadMargin : MipiDvdFrameworkProcedure
	{
		public Tx115LPTXSlewRateVsCloadMargin(int procedureID)
			: base(procedureID, MipiTestInfoE._115_LP_TX_Slew_Rate_Vs_CLoad_Margin)
		{
			Name = "1.1.5 LP TX Slew Rate Vs. CLoad (Margin)";
			// The Cload note lives only in the Description text. Nothing in this constructor
			// reads, checks or requires a Cload setting, so the description is the only reminder
			// this class gives the operator.
			Description = "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test.";

			TableName = @"115SlewRateVsCLoadMargin";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	public class Tx115LPTXSlewRateVsCloadMax : MipiDvdFrameworkProcedure
	{
		public Tx115LPTXSlewRateVsCloadMax(int procedureID)
			: base(procedureID, MipiTestInfoE._115_LP_TX_Slew_Rate_Vs_CLoad_Max)
		{
			Name = "1.1.5 LP TX Slew Rate Vs. CLoad (Max)";
			Description = "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test.";

			TableName = @"115SlewRateVsCLoadMax";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	public class Tx115LPTXSlewRateVsCloadMin : MipiDvdFrameworkProcedure
	{
		public Tx115LPTXSlewRateVsCloadMin(int procedureID)
			: base(procedureID, MipiTestInfoE._115_LP_TX_Slew_Rate_Vs_CLoad_Min)
		{
			Name = "1.1.5 LP TX Slew Rate Vs. CLoad (Min)";
			Description = "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test.";

			TableName = @"115SlewRateVsCLoadMin";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The 1.1.6 family has a clock-lane set ("LP Clock TX") and a data-lane set ("LP TX"). Each
	/// set has three pulse selections: all middle pulses (this class), the first pulse (Initial)
	/// and the last pulse (Last).
	/// </summary>
	public class Tx116LPClockTXPulseWidthofLPTXExclusiveORClockTlpPulseTX : MipiDvdFrameworkProcedure
	{
		public Tx116LPClockTXPulseWidthofLPTXExclusiveORClockTlpPulseTX(int procedureID)
			: base(procedureID, MipiTestInfoE._116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX)
		{
			Name = "1.1.6 LP Clock TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX)";
			Description = "Pulse width measurement for all pulses of the LP exclusive-OR clock excluding the first pulse and last pulse for clock lane.";

			// This string is identical to the TableName of the data-lane middle-pulse class below.
			// The Initial pair, the Last pair and the two 1.1.7 classes also share their strings,
			// so TableName alone does not tell the clock lane from the data lane; only the enum
			// member and Name do.
			TableName = @"116PuWidLPTXExcORCloTLPPULSET";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx116LPClockTXPulseWidthofLPTXExclusiveORClockTlpPulseTXInitial : MipiDvdFrameworkProcedure
	{
		public Tx116LPClockTXPulseWidthofLPTXExclusiveORClockTlpPulseTXInitial(int procedureID)
			: base(procedureID, MipiTestInfoE._116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Initial)
		{
			Name = "1.1.6 LP Clock TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Initial]";
			Description = "Pulse width measurement for first pulse of the LP exclusive-OR clock for clock lane.";

			// The Initial and Last tables are abbreviated in two different ways ("PWLPTXEORC…" and
			// "PWiLPTXExORCl…"), which keeps the two strings distinct from each other and from the
			// middle-pulse table.
			TableName = @"116PWLPTXEORCTLPPULSETX";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx116LPClockTXPulseWidthofLPTXExclusiveORClockTlpPulseTXLast : MipiDvdFrameworkProcedure
	{
		public Tx116LPClockTXPulseWidthofLPTXExclusiveORClockTlpPulseTXLast(int procedureID)
			: base(procedureID, MipiTestInfoE._116_LP_Clock_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Last)
		{
			Name = "1.1.6 LP Clock TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Last]";
			Description = "Pulse width measurement for last pulse of the LP exclusive-OR clock for clock lane.";

			TableName = @"116PWiLPTXExORClTLPPULSETX";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	/// <summary>
	/// Data-lane counterpart of the clock-lane class above. The enum member drops "Clock" and the
	/// Description drops "for clock lane", while the TableName is reused unchanged.
	/// </summary>
	public class Tx116LPTXPulseWidthofLPTXExclusiveORClockTlpPulseTX : MipiDvdFrameworkProcedure
	{
		public Tx116LPTXPulseWidthofLPTXExclusiveORClockTlpPulseTX(int procedureID)
			: base(procedureID, MipiTestInfoE._116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX)
		{
			Name = "1.1.6 LP TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX)";
			Description = "Pulse width measurement for all pulses of the LP exclusive-OR clock excluding the first pulse and last pulse.";

			TableName = @"116PuWidLPTXExcORCloTLPPULSET";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx116LPTXPulseWidthofLPTXExclusiveORClockTlpPulseTXInitial : MipiDvdFrameworkProcedure
	{
		public Tx116LPTXPulseWidthofLPTXExclusiveORClockTlpPulseTXInitial(int procedureID)
			: base(procedureID, MipiTestInfoE._116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Initial)
		{
			Name = "1.1.6 LP TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Initial]";
			Description = "Pulse width measurement for first pulse of the LP exclusive-OR clock.";

			TableName = @"116PWLPTXEORCTLPPULSETX";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx116LPTXPulseWidthofLPTXExclusiveORClockTlpPulseTXLast : MipiDvdFrameworkProcedure
	{
		public Tx116LPTXPulseWidthofLPTXExclusiveORClockTlpPulseTXLast(int procedureID)
			: base(procedureID, MipiTestInfoE._116_LP_TX_Pulse_Width_of_LP_TX_Exclusive_OR_Clock_TLP_PULSE_TX_Last)
		{
			Name = "1.1.6 LP TX Pulse Width of LP TX Exclusive-OR Clock (TLP-PULSE-TX) [Last]";
			Description = "Pulse width measurement for last pulse of the LP exclusive-OR clock.";

			TableName = @"116PWiLPTXExORClTLPPULSETX";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The 1.1.7 period classes come as one clock-lane and one data-lane class with no Initial or
	/// Last split. Both write the same TableName, "117PeriLPTXExclORClockTLPPERT".
	/// </summary>
	public class Tx117LPClockTXPeriodofLPTXExclusiveORClockTlpPerTX : MipiDvdFrameworkProcedure
	{
		public Tx117LPClockTXPeriodofLPTXExclusiveORClockTlpPerTX(int procedureID)
			: base(procedureID, MipiTestInfoE._117_LP_Clock_TX_Period_of_LP_TX_Exclusive_OR_Clock_TLP_PER_TX)
		{
			Name = "1.1.7 LP Clock TX Period of LP TX Exclusive-OR Clock (TLP-PER-TX)";
			Description = "Period of the LP exclusive-OR clock for clock lane.";

			TableName = @"117PeriLPTXExclORClockTLPPERT";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx117LPTXPeriodofLPTXExclusiveORClockTlpPerTX : MipiDvdFrameworkProcedure
	{
		public Tx117LPTXPeriodofLPTXExclusiveORClockTlpPerTX(int procedureID)
			: base(procedureID, MipiTestInfoE._117_LP_TX_Period_of_LP_TX_Exclusive_OR_Clock_TLP_PER_TX)
		{
			Name = "1.1.7 LP TX Period of LP TX Exclusive-OR Clock (TLP-PER-TX)";
			Description = "Period of the LP exclusive-OR clock.";

			TableName = @"117PeriLPTXExclORClockTLPPERT";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The 1.2.x section covers the clock lane. Each level, rise and fall test comes in up to three
	/// modes: plain LP, ESCAPEMODE and ULPSMODE, each with its own enum member and TableName.
	/// </summary>
	public class Tx121LPClockTXTheveninOutputHighVoltageLevelVoh : MipiDvdFrameworkProcedure
	{
		public Tx121LPClockTXTheveninOutputHighVoltageLevelVoh(int procedureID)
			: base(procedureID, MipiTestInfoE._121_LP_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH)
		{
			Name = "1.2.1 LP Clock TX Thevenin Output High Voltage Level (VOH)";
			Description = "Thevenin output high level for Clock lane.";

			TableName = @"121TheveOutpuHighVoltaLevelVO";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	public class Tx121LPClockTXTheveninOutputHighVoltageLevelVohEscapemode : MipiDvdFrameworkProcedure
	{
		public Tx121LPClockTXTheveninOutputHighVoltageLevelVohEscapemode(int procedureID)
			: base(procedureID, MipiTestInfoE._121_LP_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH_ESCAPEMODE)
		{
			Name = "1.2.1 LP Clock TX Thevenin Output High Voltage Level (VOH) ESCAPEMODE";
			Description = "Thevenin output high level for clock lane using Escape Mode.";

			TableName = @"121ThOutHigVolLevVOHESCAPEMOD";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The ULPS variant takes its "ULPS Clock TX" prefix and ULPSMODE suffix from the enum member
	/// name. Its TableName clips the suffix to ULPSMOD to stay at 29 characters.
	/// </summary>
	public class Tx121UlpsClockTXTheveninOutputHighVoltageLevelVohUlpsmode : MipiDvdFrameworkProcedure
	{
		public Tx121UlpsClockTXTheveninOutputHighVoltageLevelVohUlpsmode(int procedureID)
			: base(procedureID, MipiTestInfoE._121_ULPS_Clock_TX_Thevenin_Output_High_Voltage_Level_VOH_ULPSMODE)
		{
			Name = "1.2.1 ULPS Clock TX Thevenin Output High Voltage Level (VOH) ULPSMODE";
			Description = "Thevenin output high level for clock lane using ULPS Mode.";

			TableName = @"121TheOutHigVolLeveVOHULPSMOD";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	public class Tx122LPClockTXTheveninOutputLowVoltageLevelVol : MipiDvdFrameworkProcedure
	{
		public Tx122LPClockTXTheveninOutputLowVoltageLevelVol(int procedureID)
			: base(procedureID, MipiTestInfoE._122_LP_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL)
		{
			Name = "1.2.2 LP Clock TX Thevenin Output Low Voltage Level (VOL)";
			Description = "Thevenin output low level for clock lane.";

			TableName = @"122TheveOutpuLowVoltagLevelVO";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	public class Tx122LPClockTXTheveninOutputLowVoltageLevelVolEscapemode : MipiDvdFrameworkProcedure
	{
		public Tx122LPClockTXTheveninOutputLowVoltageLevelVolEscapemode(int procedureID)
			: base(procedureID, MipiTestInfoE._122_LP_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL_ESCAPEMODE)
		{
			Name = "1.2.2 LP Clock TX Thevenin Output Low Voltage Level (VOL) ESCAPEMODE";
			Description = "Thevenin output low level for clock lane using Escape Mode.";

			TableName = @"122ThOutLowVolLevVOLESCAPEMOD";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The ULPS low-level class follows the same scheme as the ULPS high-level class, with VOL in
	/// place of VOH and 122 in place of 121 in every identifier.
	/// </summary>
	public class Tx122UlpsClockTXTheveninOutputLowVoltageLevelVolUlpsmode : MipiDvdFrameworkProcedure
	{
		public Tx122UlpsClockTXTheveninOutputLowVoltageLevelVolUlpsmode(int procedureID)
			: base(procedureID, MipiTestInfoE._122_ULPS_Clock_TX_Thevenin_Output_Low_Voltage_Level_VOL_ULPSMODE)
		{
			Name = "1.2.2 ULPS Clock TX Thevenin Output Low Voltage Level (VOL) ULPSMODE";
			Description = "Thevenin output low level for clock lane using Escape Mode.";

			TableName = @"122TheOutLowVolLeveVOLULPSMOD";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The clock-lane rise-time trio repeats the 1.1.3 scheme under section 1.2.3. The ULPSMODE
	/// TableName fits unclipped at 27 characters.
	/// </summary>
	public class Tx123LPClockTX1585RiseTimeTrlp : MipiDvdFrameworkProcedure
	{
		public Tx123LPClockTX1585RiseTimeTrlp(int procedureID)
			: base(procedureID, MipiTestInfoE._123_LP_Clock_TX_15_85_Rise_Time_TRLP)
		{
			Name = "1.2.3 LP Clock TX 15%-85% Rise Time (TRLP)";
			Description = "15%-85% rise time of LP signal on clock lane.";

			TableName = @"1231585RiseTimeTRLP";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx123LPClockTX1585RiseTimeTrlpEscapemode : MipiDvdFrameworkProcedure
	{
		public Tx123LPClockTX1585RiseTimeTrlpEscapemode(int procedureID)
			: base(procedureID, MipiTestInfoE._123_LP_Clock_TX_15_85_Rise_Time_TRLP_ESCAPEMODE)
		{
			Name = "1.2.3 LP Clock TX 15%-85% Rise Time (TRLP) ESCAPEMODE";
			Description = "15%-85% rise time of LP signal on clock lane using Escape Mode.";

			TableName = @"1231585RiseTimeTRLPESCAPEMODE";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx123UlpsClockTX1585RiseTimeTrlpUlpsmode : MipiDvdFrameworkProcedure
	{
		public Tx123UlpsClockTX1585RiseTimeTrlpUlpsmode(int procedureID)
			: base(procedureID, MipiTestInfoE._123_ULPS_Clock_TX_15_85_Rise_Time_TRLP_ULPSMODE)
		{
			Name = "1.2.3 ULPS Clock TX 15%-85% Rise Time (TRLP) ULPSMODE";
			Description = "15%-85% rise time of LP signal on clock lane using Escape Mode.";

			TableName = @"1231585RiseTimeTRLPULPSMODE";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The clock-lane fall-time trio mirrors the rise-time trio, with Fall/TFLP in place of
	/// Rise/TRLP.
	/// </summary>
	public class Tx124LPClockTX1585FallTimeTflp : MipiDvdFrameworkProcedure
	{
		public Tx124LPClockTX1585FallTimeTflp(int procedureID)
			: base(procedureID, MipiTestInfoE._124_LP_Clock_TX_15_85_Fall_Time_TFLP)
		{
			Name = "1.2.4 LP Clock TX 15%-85% Fall Time (TFLP)";
			Description = "15%-85% fall time of LP signal for clock lane.";

			TableName = @"1241585FallTimeTFLP";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx124LPClockTX1585FallTimeTflpEscapemode : MipiDvdFrameworkProcedure
	{
		public Tx124LPClockTX1585FallTimeTflpEscapemode(int procedureID)
			: base(procedureID, MipiTestInfoE._124_LP_Clock_TX_15_85_Fall_Time_TFLP_ESCAPEMODE)
		{
			Name = "1.2.4 LP Clock TX 15%-85% Fall Time (TFLP) ESCAPEMODE";
			Description = "15%-85% fall time of LP signal for clock lane using Escape Mode.";

			TableName = @"1241585FallTimeTFLPESCAPEMODE";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx124UlpsClockTX1585FallTimeTflpUlpsmode : MipiDvdFrameworkProcedure
	{
		public Tx124UlpsClockTX1585FallTimeTflpUlpsmode(int procedureID)
			: base(procedureID, MipiTestInfoE._124_ULPS_Clock_TX_15_85_Fall_Time_TFLP_ULPSMODE)
		{
			Name = "1.2.4 ULPS Clock TX 15%-85% Fall Time (TFLP) ULPSMODE";
			Description = "15%-85% fall time of LP signal for clock lane using Escape Mode.";

			TableName = @"1241585FallTimeTFLPULPSMODE";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The 1.2.5 enum members are not uniform: Margin and Min use "_LP_CLK_" and "_ULPS_CLK_",
	/// while Max uses "_LP_Clock_TX_" and "_ULPS_Clock_TX_". Anyone looking up these members by
	/// pattern needs the exact spelling used here.
	/// </summary>
	public class Tx125LPClkSlewRateVsCloadMargin : MipiDvdFrameworkProcedure
	{
		public Tx125LPClkSlewRateVsCloadMargin(int procedureID)
			: base(procedureID, MipiTestInfoE._125_LP_CLK_Slew_Rate_Vs_CLoad_Margin)
		{
			Name = "1.2.5 LP CLK Slew Rate Vs. CLoad (Margin)";
			Description = "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test.";

			TableName = @"125SlewRateVsCLoadMargin";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	public class Tx125LPClkSlewRateVsCloadMin : MipiDvdFrameworkProcedure
	{
		public Tx125LPClkSlewRateVsCloadMin(int procedureID)
			: base(procedureID, MipiTestInfoE._125_LP_CLK_Slew_Rate_Vs_CLoad_Min)
		{
			Name = "1.2.5 LP CLK Slew Rate Vs. CLoad (Min)";
			Description = "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test.";

			TableName = @"125SlewRateVsCLoadMin";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	public class Tx125LPClockTXSlewRateVsCloadMax : MipiDvdFrameworkProcedure
	{
		public Tx125LPClockTXSlewRateVsCloadMax(int procedureID)
			: base(procedureID, MipiTestInfoE._125_LP_Clock_TX_Slew_Rate_Vs_CLoad_Max)

		{
			Name = "1.2.5 LP Clock TX Slew Rate Vs. CLoad (Max)";
			Description = "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test.";

			TableName = @"125SlewRateVsCLoadMax";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The ULPS slew-rate classes keep the same Description as the LP ones, including the Cload
	/// note. Their TableNames add ULPSMODE, clipped to ULPSMOD only where the total would pass 29
	/// characters.
	/// </summary>
	public class Tx125UlpsClkSlewRateVsCloadMarginUlpsmode : MipiDvdFrameworkProcedure
	{
		public Tx125UlpsClkSlewRateVsCloadMarginUlpsmode(int procedureID)
			: base(procedureID, MipiTestInfoE._125_ULPS_CLK_Slew_Rate_Vs_CLoad_Margin_ULPSMODE)
		{
			Name = "1.2.5 ULPS CLK Slew Rate Vs. CLoad (Margin) ULPSMODE";
			Description = "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test.";

			TableName = @"125SlewRateVsCLoadMargULPSMOD";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	public class Tx125UlpsClkSlewRateVsCloadMinUlpsmode : MipiDvdFrameworkProcedure
	{
		public Tx125UlpsClkSlewRateVsCloadMinUlpsmode(int procedureID)
			: base(procedureID, MipiTestInfoE._125_ULPS_CLK_Slew_Rate_Vs_CLoad_Min_ULPSMODE)
		{
			Name = "1.2.5 ULPS CLK Slew Rate Vs. CLoad (Min) ULPSMODE";
			Description = "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test.";

			TableName = @"125SlewRateVsCLoadMinULPSMODE";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	public class Tx125UlpsClockTXSlewRateVsCloadMaxUlpsmode : MipiDvdFrameworkProcedure
	{
		public Tx125UlpsClockTXSlewRateVsCloadMaxUlpsmode(int procedureID)
			: base(procedureID, MipiTestInfoE._125_ULPS_Clock_TX_Slew_Rate_Vs_CLoad_Max_ULPSMODE)
		{
			Name = "1.2.5 ULPS Clock TX Slew Rate Vs. CLoad (Max) ULPSMODE";
			Description = "Slew rate at different capacitance load condition. Note: Please set the value of Cload in the configuration tab before running the test.";

			TableName = @"125SlewRateVsCLoadMaxULPSMODE";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The 1.3.x classes cover the HS data transmitter. This one measures a voltage variation, so
	/// Unit is Voltage, while the remaining 1.3.x classes in this file use Time.
	/// </summary>
	public class Tx1310HSDataTXCommonLevelVariationsAbove450mhzVcmtxHF : MipiDvdFrameworkProcedure
	{
		public Tx1310HSDataTXCommonLevelVariationsAbove450mhzVcmtxHF(int procedureID)
			: base(procedureID, MipiTestInfoE._1310_HS_Data_TX_Common_Level_Variations_Above_450MHz_VCMTX_HF)
		{
			Name = "1.3.10 HS Data TX Common-Level Variations Above 450MHz (VCMTX(HF))";
			Description = "Common-level variations above 450MHz.";

			TableName = @"1310ComLevVarAbov450MHzVCMTXH";

			Unit = UnitType.Voltage;
			Exponent = 1;
		}
	}

	public class Tx1311HSDataTX2080RiseTimetR : MipiDvdFrameworkProcedure
	{
		public Tx1311HSDataTX2080RiseTimetR(int procedureID)
			: base(procedureID, MipiTestInfoE._1311_HS_Data_TX_20_80_Rise_Time_tR)
		{
			Name = "1.3.11 HS Data TX 20%-80% Rise Time (tR)";
			// With UI taken as one bit time, 1 Gbps gives UI = 1 ns, so the text's 0.3*UI is 0.3
			// ns. At 2 Gbps UI = 0.5 ns, and 0.35*UI is 0.175 ns. The text only states the limit;
			// nothing here computes it.
			Description = "20%-80% rise time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps.";

			TableName = @"13112080RiseTimetR";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx1312HSDataTX2080FallTimetF : MipiDvdFrameworkProcedure
	{
		/// <summary>
		/// This is the only constructor in the file with a second argument. frameworkVersion is
		/// used once, for the Name choice below, and is not stored.
		/// </summary>
		public Tx1312HSDataTX2080FallTimetF(int procedureID, string frameworkVersion)
			: base(procedureID, MipiTestInfoE._1312_HS_Data_TX_20_80_Fall_Time_tF)
		{
			// The choice is a plain prefix test. "3.9" and "3.9.2" produce the 80%-20% wording,
			// while "3.10" or "4.0" produce the 20%-80% wording, and any version string beginning
			// with "3.9" counts. A null frameworkVersion throws NullReferenceException here,
			// before Name is set.
			if (!frameworkVersion.StartsWith("3.9"))
                Name = "1.3.12 HS Data TX 20%-80% Fall Time (tF)";
            else
                Name = "1.3.12 HS Data TX 80%-20% Fall Time (tF)";

            // Only Name depends on frameworkVersion. Description, TableName, Unit and Exponent are
            // the same in both branches, so both wordings share one result table.
            Description = "20%-80% fall time of the HS differential signal. ComplianceTranTimeMax is 0.3*UI for Datarate = 1Gbps and 0.35*UI for Datarate > 1Gbps.";

			TableName = @"13122080FallTimetF";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The three HS Exit classes (1.3.13 to 1.3.15) all use Unit Time and TableNames short enough
	/// to need no clipping.
	/// </summary>
	public class Tx1313HSExitDataTXThsTrail : MipiDvdFrameworkProcedure
	{
		public Tx1313HSExitDataTXThsTrail(int procedureID)
			: base(procedureID, MipiTestInfoE._1313_HS_Exit_DATA_TX_THS_TRAIL)
		{
			Name = "1.3.13 HS Exit: DATA TX THS-TRAIL";
			// The 60ns+n*4*UI bound appears only as text in the Description. Neither n nor UI is
			// read or computed by this class.
			Description = "Time to drive flipped differential state after last payload data bit of a HS transmission burst. ComplianceTimingMin is based on 60ns+n*4*UI.";

			TableName = @"1313HSExitDATATXTHSTRAIL";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	public class Tx1314HSExitDataTXTreot : MipiDvdFrameworkProcedure
	{
		public Tx1314HSExitDataTXTreot(int procedureID)
			: base(procedureID, MipiTestInfoE._1314_HS_Exit_DATA_TX_TREOT)
		{
			Name = "1.3.14 HS Exit: DATA TX TREOT";
			Description = "30%-85% rise time and fall time";

			TableName = @"1314HSExitDATATXTREOT";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}

	/// <summary>
	/// The 105ns+n*12*UI bound in the Description, like the THS-TRAIL one, is text only. Adding a
	/// class after this one means following the same constructor pattern and choosing an unused
	/// enum member and TableName.
	/// </summary>
	public class Tx1315HSExitDataTXTeot : MipiDvdFrameworkProcedure
	{
		public Tx1315HSExitDataTXTeot(int procedureID)
			: base(procedureID, MipiTestInfoE._1315_HS_Exit_DATA_TX_TEOT)
		{
			Name = "1.3.15 HS Exit: DATA TX TEOT";
			Description = "Time from start of THS-TRAIL period to start of LP-11 state. ComplianceTimingMax is based on 105ns+n*12*UI.";

			TableName = @"1315HSExitDATATXTEOT";

			Unit = UnitType.Time;
			Exponent = 1;
		}
	}
}
