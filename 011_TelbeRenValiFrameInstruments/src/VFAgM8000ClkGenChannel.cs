/*
 * Drives the clock-generator settings of one M8000 channel. It builds command strings that carry
 * the channel's quoted Identifier and passes them to SendCommand, or reads replies through
 * QueryString, QueryBool and QueryDouble. It covers spread-spectrum clocking, trigger and
 * reference-clock source, system data rate, and the clock-multiplier divider, multiplier and loop
 * bandwidth. Getters check Connected first and return a fixed fallback when it is false. Enum
 * arguments are written into commands by their member names, for example CENTerspread.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	using System;
	using System.Diagnostics.Contracts;

	public class VFAgM8000ClkGenChannel : VFAgM8000Channel
	{
		public VFAgM8000ClkGenChannel(VFAgM8000 parent, string identifier, bool isGroup = false)
			: base(parent, identifier, isGroup)
		{
		}

		public void SetSscState(bool enable)
		{
			// Reads the current state first and sends only on a change. While disconnected,
			// GetSscState reports false, so a request to disable sends nothing and a request to
			// enable still sends ON.
			var sscEnabled = GetSscState();
			if (sscEnabled == enable)
				return;

			SendCommand(string.Format(":SOUR:SSCL '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		public bool GetSscState()
		{
			return Connected && QueryBool("SSC Enabled?", string.Format(":SOUR:SSCLocking? '{0}'", Identifier));
		}

		public void SetSscFrequency(double frequency)
		{
			SendCommand(string.Format(":SOUR:SSCL:FREQ '{0}',{1}", Identifier, frequency));
		}

		public void SetSscDeviation(double deviationPerCent)
		{
			SendCommand(string.Format(":SOUR:SSCL:DEV '{0}',{1}", Identifier, deviationPerCent));
		}

		public M8000SscTypeE GetSscType()
		{
			if (!Connected)
				return M8000SscTypeE.DOWNspread;

			string sscType = QueryString(string.Format(":SOUR:SSCL:TYPE? '{0}'", Identifier));
			// Matched by substring in this order: DOWN is checked before CENT, and any other
			// reply, including an empty one, maps to UPSPread.
			if (sscType.Contains("DOWN"))
				return M8000SscTypeE.DOWNspread;
			if (sscType.Contains("CENT"))
				return M8000SscTypeE.CENTerspread;

			return M8000SscTypeE.UPSPread;
		}

		public void SetSscType(M8000SscTypeE SSCtype)
		{
			SendCommand(string.Format(":SOUR:SSCL:TYPE '{0}',{1}", Identifier, SSCtype));
		}

		public void GetClockMeasurement()
		{
			SendCommand(string.Format(":TRIG:CMUL:FREQ:DET '{0}'", Identifier));
		}

		public void SetGeneratorRefClockSourceBitrate(RefClkFrequencyE refClkDR)
		{
			SendCommand(string.Format(":TRIG:REF:FREQ '{0}', {1}", Identifier, refClkDR));
		}

		public void SetTriggerSource(M8000TriggerSourceE triggerSource)
		{
			SendCommand(string.Format(":TRIG:SOUR '{0}',{1}", Identifier, triggerSource));
		}

		public M8000SscProfileE GetSSCProfile()
		{
			if (!Connected)
				return M8000SscProfileE.TRIangular;
	
			string sscProfile = QueryString(string.Format(":SOUR:SSCL:PROF? '{0}'", Identifier));
			// Only a reply exactly equal to the enum name TRIangular maps to triangular; every
			// other reply maps to ARBitrary.
			if (sscProfile == M8000SscProfileE.TRIangular.ToString())
				return M8000SscProfileE.TRIangular;

			return M8000SscProfileE.ARBitrary;
		}

		public void SetSSCProfile(M8000SscProfileE sscProfile)
		{
			SendCommand(string.Format(":SOUR:SSCL:PROF '{0}',{1}", Identifier, sscProfile));
		}

		public string GetSSCArbitraryShape()
		{
			string arbitraryShapeFilePath = "Factory/Triangular.tx";

			if (Connected)
			{
				arbitraryShapeFilePath = QueryString(string.Format(":SOUR:SSCL:SHAP? '{0}'", Identifier));
			}

			return arbitraryShapeFilePath;
		}

		public void SetSSCArbitraryShape(string sscShapeFilePath)
		{
			SendCommand(string.Format(":SOUR:SSCL:SHAP '{0}','{1}'", Identifier, sscShapeFilePath));
		}

		public M8000TriggerSourceE GetTriggerSource()
		{
			if (!Connected)
				return M8000TriggerSourceE.INTernal;
			string triggerSource = QueryString(string.Format(":TRIG:SOUR? '{0}'", Identifier));
			// Checked in the order INT, REF, DIR, CMUL; a reply matching none falls back to
			// INTernal, the same value used when disconnected.
			if(triggerSource.Contains("INT"))
				return M8000TriggerSourceE.INTernal;
			if (triggerSource.Contains("REF"))
				return M8000TriggerSourceE.REFerence;
			if (triggerSource.Contains("DIR"))
				return M8000TriggerSourceE.DIRect;
			if (triggerSource.Contains("CMUL"))
				return M8000TriggerSourceE.CMULtiplier;
			return M8000TriggerSourceE.INTernal;
		}

		public void SetSystemDataRate(double bitRate)
		{
			if (!Connected)
				return;

			// Compared with ==, so the command and Parent.WaitForRunning are both skipped when the
			// instrument already reports exactly this rate, e.g. asking for 8e9 while 8e9 is set
			// sends nothing.
			var currentbitRate = GetSystemDataRate();
			if (currentbitRate == bitRate)
				return;

			SendCommand(string.Format(":SOUR:FREQ '{0}',{1}", Identifier, bitRate));
			Parent.WaitForRunning();
		}

		public double GetSystemDataRate()
		{
			return Connected ? QueryDouble("System Data Rate", string.Format(":SOUR:FREQ? '{0}'", Identifier)) : 0.0;
		}

		public void SetSystemClkMultFrequencyDivider(int divider)
		{
			SendCommand(string.Format(":TRIG:CMUL:FREQ:DIV '{0}',{1}", Identifier, divider));
		}

		public void SetSystemClkMultFrequencyMultiplier(int multiplier)
		{
			SendCommand(string.Format(":TRIG:CMUL:FREQ:MULT '{0}',{1}", Identifier, multiplier));
		}

		public void SetSystemClkMultLoopBandWidth(ClkMultLoopBandwidthE lbw)
		{
			SendCommand(string.Format(":TRIG:CMUL:LBW '{0}',{1}", Identifier, lbw));
		}

		/// <summary>
		/// Sends the same command text as GetClockMeasurement.
		/// </summary>
		public void DetectSystemClkMultFrequency()
		{
			SendCommand(string.Format(":TRIG:CMUL:FREQ:DET '{0}'", Identifier));
		}
	}
}
