/*
 * Sets and reads the electrical output of one M8000 channel: termination model, amplitude, offset,
 * output on/off and termination voltage. Each goes through a command carrying the quoted
 * Identifier. Getters check Connected first and return a fallback of 0.0, false or BALanced when
 * it is false. The SetLevels overloads chain together: the VFLevels form sets termination mode,
 * then offset, amplitude and termination voltage, in that order.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	using System;
	using System.Diagnostics.Contracts;

	public class VFAgM8000OutChannel : VFAgM8000Channel, IVFStimulusChannel
	{
		public VFAgM8000OutChannel(VFAgM8000 parent, string identifier, bool isGroup = false)
			: base(parent, identifier, isGroup)
		{
		}

		public void SetOutputTerminationModel(M8000TerminationModelE model)
		{
			SendCommand(string.Format(":OUTP:TCON '{0}',{1}", Identifier, model));
		}

		public void SetTerminationMode(TerminationModeE mode)
		{
			// Middle maps to BALanced and Ground to UNBalanced. Open throws System.Exception
			// before anything is sent, and any other value falls through and sends nothing.
			switch (mode)
			{
			case TerminationModeE.Middle:
				SendCommand(string.Format(":OUTP:TCON '{0}',{1}", Identifier, M8000TerminationModelE.BALanced.ToString()));
				break;
			case TerminationModeE.Ground:
				SendCommand(string.Format(":OUTP:TCON '{0}',{1}", Identifier, M8000TerminationModelE.UNBalanced.ToString()));
				break;
			case TerminationModeE.Open:
				throw new System.Exception("Termination mode Into Open is not supported.");
			}
		}

		public M8000TerminationModelE GetTerminationModel()
		{

			if (!Connected)
				return M8000TerminationModelE.BALanced;

			string temp = QueryString(string.Format(":OUTP:TCON? '{0}'", Identifier));
			// A reply containing UNB maps to UNBalanced; any other reply, such as BAL, maps to
			// BALanced.
			if (temp.Contains("UNB"))
				return M8000TerminationModelE.UNBalanced;
			return M8000TerminationModelE.BALanced;
		}

		public void SetAmplitude(double amplitude)
		{
			// Formatted with the invariant culture so the value always carries a decimal point;
			// SetOffset and SetTerminationVoltage do the same.
			SendCommand(string.Format(System.Globalization.CultureInfo.InvariantCulture, ":SOUR:VOLT '{0}',{1}", Identifier, amplitude));
		}

		public double GetMaxAmplitude()
		{
			// Appending ,Max or ,Min to a query asks for the bound instead of the present value;
			// all these fall back to 0.0 when disconnected.
			return Connected ? QueryDouble("Get Max Amplitude", string.Format(":SOUR:VOLT? '{0}',Max", Identifier)) : 0.0;
		}

		public double GetMinAmplitude()
		{
			return Connected ? QueryDouble("Get Min Amplitude", String.Format(":SOUR:VOLT? '{0}',Min", Identifier)) : 0.0;
		}

		public double GetAmplitude()
		{
			return Connected ? QueryDouble("Get Amplitude", String.Format(":SOUR:VOLT? '{0}'", Identifier)) : 0.0;
		}

		public void SetOffset(double offset)
		{
			SendCommand(string.Format(System.Globalization.CultureInfo.InvariantCulture, ":SOUR:VOLT:OFFS '{0}',{1}", Identifier, offset));
		}

		public double GetOffset()
		{
			return Connected ? QueryDouble("Get Output Offset", String.Format(":SOUR:VOLT:OFFS? '{0}'", Identifier)) : 0.0;
		}

		public double GetMaxOffset()
		{
			return Connected ? QueryDouble("Get Max Output Offset", String.Format(":SOUR:VOLT:OFFS? '{0}',Max", Identifier)) : 0.0;
		}

		public double GetMinOffset()
		{
			return Connected ? QueryDouble("Get Min Output Offset", String.Format(":SOUR:VOLT:OFFS? '{0}',Min", Identifier)) : 0.0;
		}

		public void SetLevels(double amplitude, double offset)
		{
			SetOffset(offset);
			SetAmplitude(amplitude);
		}

		public void SetOutput(bool enable)
		{
			SendCommand(string.Format(":OUTP:STAT '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		public bool GetOutput()
		{
			if (!Connected)
				return false;

			string state = QueryString(string.Format(":OUTP:STAT? '{0}'", Identifier));
			// True when the reply contains ON or 1. OFF contains neither, so it and 0 give false.
			if (state.Contains("ON") || state.Contains("1"))
				return true;
			
			return false;
		}

		public double GetTerminationVoltage()
		{
			return Connected ? QueryDouble("Get Termination", string.Format(":OUTP:TVOL? '{0}'", Identifier)) : 0.0;
		}

		public double GetMaxTerminationVoltage()
		{
			return Connected ? QueryDouble("Get Min Termination", string.Format(":OUTP:TVOL? '{0}',Max", Identifier)) : 0.0;
		}

		public double GetMinTerminationVoltage()
		{
			return Connected ? QueryDouble("Get Min Termination", string.Format(":OUTP:TVOL? '{0}',Min", Identifier)) : 0.0;
		}

		public void SetTerminationVoltage(double dcTermAmplitude)
		{
			SendCommand(string.Format(System.Globalization.CultureInfo.InvariantCulture, ":OUTP:TVOL '{0}',{1}", Identifier, dcTermAmplitude));
		}

		public void SetLevels(double amplitude, double offset, double termination)
		{
			SetLevels(amplitude, offset);
			SetTerminationVoltage(termination);
		}

		public void SetLevels(VFLevels level)
		{
			// Termination mode goes first, so a VFLevels whose TerminationMode is Open throws
			// before any level command is sent.
			SetTerminationMode(level.TerminationMode);
			SetLevels(level.OutDifferentialAmplitude, level.OutOffset, level.TerminationVoltage);
		}
	}
}
