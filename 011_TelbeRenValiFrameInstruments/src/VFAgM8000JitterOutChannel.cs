/*
 * Controls jitter injection on one M8000 output channel. This covers high-frequency jitter
 * (periodic 1 and 2, random, bounded uncorrelated, spectral, external), low-frequency jitter
 * (periodic and residual SSC), and the units of both. Every command addresses the channel by its
 * quoted Identifier. Setters build one command and pass it to SendCommand, and getters read
 * through QueryString, QueryBool or QueryDouble. Getters check Connected first and, when it is
 * false, return a fixed fallback without querying. Only SetLowFrequencyPeriodicJitter queries the
 * instrument before writing, using the current amplitude and frequency to choose the order of its
 * two commands.
 */
namespace TelbeRen.ValiFrame.Instruments
{
	using System;
	using System.Diagnostics.Contracts;

	public class VFAgM8000JitterOutChannel : VFAgM8000OutChannel
	{
		public VFAgM8000JitterOutChannel(VFAgM8000 parent, string identifier, bool isGroup = false)
			: base(parent, identifier, isGroup)
		{
		}

		public void SetHighFrequencyJitterUnit(M8000JitterUnitE jitterUnit)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:UNIT '{0}',{1}", Identifier, jitterUnit));
		}

		public M8000JitterUnitE GetHighFrequencyJitterUnit()
		{
			if (Connected)
			{
				string tempStr = QueryString(string.Format(":SOUR:JITT:HFR:UNIT? '{0}'", Identifier));
				// A reply containing UINT maps to UINterval, then TIME maps to TIME; any other
				// reply, or no connection, also yields UINterval.
				if (tempStr.Contains("UINT"))
					return M8000JitterUnitE.UINTerval;
				if (tempStr.Contains("TIME"))
					return M8000JitterUnitE.TIME;
			}
			return M8000JitterUnitE.UINTerval;
		}

		public void SetLowFrequencyJitterUnit(M8000JitterUnitE jitterUnit)
		{
			SendCommand(string.Format(":SOUR:JITT:LFR:UNIT '{0}',{1}", Identifier, jitterUnit));
		}

		public M8000JitterUnitE GetLowFrequencyJitterUnit()
		{
			if (Connected)
			{
				string tempStr = QueryString(string.Format(":SOUR:JITT:LFR:UNIT? '{0}'", Identifier));
				// Same mapping as the high-frequency unit: UINT, then TIME, otherwise UINterval.
				if (tempStr.Contains("UINT"))
					return M8000JitterUnitE.UINTerval;
				if (tempStr.Contains("TIME"))
					return M8000JitterUnitE.TIME;
			}
			return M8000JitterUnitE.UINTerval;

		}

		/// <summary>
		/// Each state setter in this class writes the boolean as ON or OFF after the quoted
		/// Identifier.
		/// </summary>
		public void SetHighFrequencyBoundedUncorrelatedJitterState(bool enable)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:BUNC '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		public void SetHighFrequencyBoundedUncorrelatedFilter(M8000BUJFilterTypeE filterType)
		{
			// Filter, PRBS and data-rate setters write the enum member name as the command
			// argument.
			SendCommand(string.Format(":SOUR:JITT:HFR:BUNC:FILT '{0}',{1}", Identifier, filterType));
		}

		public void SetHighFrequencyBoundedUncorrelatedPRBS(M8000BUJPrbsTypeE prbsType)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:BUNC:PRBS '{0}',{1}", Identifier, prbsType));
		}

		public void SetHighFrequencyBoundedUncorrelatedPRBSDataRate(M8000BUJPRBSDataRateTypeE prbsDataRate)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:BUNC:DRAT '{0}',{1}", Identifier, prbsDataRate));
		}

		public void SetHighFrequencyExternalJitterState(bool enable)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:EXT '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		public void SetHighFrequencyPeriodicJitter1State(bool enable)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:PER1 '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		public void SetHighFrequencyPeriodicJitter2State(bool enable)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:PER2 '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		public void SetHighFrequencyRandomJitterState(bool enable)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:RAND '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		public void SetHighFrequencyRandomJitterHighPassFilter(M8000RjHighPassFilterTypeE hpFilterType)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:RAND:FILT:HPAS '{0}',{1}", Identifier, hpFilterType));
		}

		public void SetHighFrequencyRandomJitterLowPassFilter(M8000RjLowPassFilterTypeE lpFilterType)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:RAND:FILT:LPAS '{0}',{1}", Identifier, lpFilterType));
		}

		/// <summary>
		/// Sends the same :SOUR:JITT:HFR:SPEC command as SetHighFrequencySpectralJitterState.
		/// </summary>
		public void SetHighFrequencySpectralRandomlJitterState(bool enable)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:SPEC '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		public void SetLowFrequencyJitterResidualSscState(bool enable)
		{
			// Residual SSC is switched under the low-frequency jitter branch, LFR, not under the
			// SSC clocking commands.
			SendCommand(string.Format(":SOUR:JITT:LFR:RSSC '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		public void SetLowFrequencyPeriodicJitterState(bool enable)
		{
			SendCommand(string.Format(":SOUR:JITT:LFR:PER '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		public void SetHighFrequencySpectralJitterState(bool enable)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:SPEC '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		public void SetHighFrequencySpectralJitterLowPassFilterState(bool enable)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:SPEC:FILT:LPAS '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
		}

		/// <summary>
		/// Boolean getters written as Connected &amp;&amp; QueryBool return false without querying
		/// when disconnected.
		/// </summary>
		public bool GetHighFrequencyExternalJitterState()
		{
			return Connected && QueryBool("External Jitter Enabled?", string.Format(":SOUR:JITT:HFR:EXT? '{0}'", Identifier));
		}

		public double GetLowFrequencySinusoidalJitterMaxAmplitude()
		{
			// Limit queries append MAX or MIN after the Identifier to ask for a range bound
			// instead of the present value; disconnected, this one returns 1.0.
			return Connected ? QueryDouble("Max SJ Amplitude", string.Format(":SOUR:JITT:LFR:PER:AMPL? '{0}', MAX", Identifier)) : 1.0;
		}

		public double GetLowFrequencySinusoidalJitterMinFrequency()
		{
			// Disconnected, the low-frequency range falls back to 0.0 through 1.0e9.
			return Connected ? QueryDouble("Min SJ Frequency", string.Format(":SOUR:JITT:LFR:PER:FREQ? '{0}', MIN", Identifier)) : 0.0;
		}

		public double GetLowFrequencySinusoidalJitterMaxFrequency()
		{
			return Connected ? QueryDouble("Max SJ Frequency", string.Format(":SOUR:JITT:LFR:PER:FREQ? '{0}', MAX", Identifier)) : 1.0e9;
		}

		public double GetHighFrequencyPeriodicJitterMaxAmplitude()
		{
			return Connected ? QueryDouble("Max PJ1 Amplitude", string.Format(":SOUR:JITT:HFR:PER1:AMPL? '{0}', MAX", Identifier)) : 1.0;
		}

		public double GetHighFrequencyPeriodicJitterMinFrequency()
		{
			// Disconnected, both this minimum and the matching maximum return 1.0e9, so the
			// fallback range has zero width; the PJ2 minimum and maximum behave the same.
			return Connected ? QueryDouble("MAX PJ1 Frequency", string.Format(":SOUR:JITT:HFR:PER1:FREQ? '{0}', Min", Identifier)) : 1.0e9;
		}

		public double GetHighFrequencyPeriodicJitterMaxFrequency()
		{
			return Connected ? QueryDouble("MAX PJ1 Frequency", string.Format(":SOUR:JITT:HFR:PER1:FREQ? '{0}', MAX", Identifier)) : 1.0e9;
		}

		public double GetHighFrequencyPeriodicJitter2MaxAmplitude()
		{
			return Connected ? QueryDouble("Max PJ2 Amplitude", string.Format(":SOUR:JITT:HFR:PER2:AMPL? '{0}', MAX", Identifier)) : 1.0;
		}

		public double GetHighFrequencyPeriodicJitter2MinFrequency()
		{
			return Connected ? QueryDouble("Min PJ2 Frequency", string.Format(":SOUR:JITT:HFR:PER2:FREQ? '{0}', MIN", Identifier)) : 1.0e9;
		}

		public double GetHighFrequencyPeriodicJitter2MaxFrequency()
		{
			return Connected ? QueryDouble("MAX PJ2 Frequency", string.Format(":SOUR:JITT:HFR:PER2:FREQ? '{0}', MAX", Identifier)) : 1.0e9;
		}

		public double GetHighFrequencyRandomJitterMaxAmplitude()
		{
			// Disconnected, amplitude limits fall back to 1.0, while the present random jitter
			// amplitude below falls back to 0.0.
			return Connected
				       ? QueryDouble("Random Jitter Max Amplitude",
				                     string.Format(":SOUR:JITT:HFR:RAND:AMPL? '{0}', MAX", Identifier))
				       : 1.0;
		}

		public double GetHighFrequencyBoundedUncorrelatedJitterMaxAmplitude()
		{
			return Connected
				       ? QueryDouble("Bounded Uncorrelated Jitter Max Amplitude",
				                     string.Format(":SOUR:JITT:HFR:BUNC:AMPL? '{0}', MAX", Identifier))
				       : 1.0;
		}

		public double GetHighFrequencyRandomJitterAmplitude()
		{
			return Connected
				       ? QueryDouble("Random Jitter Amplitude",
				                     string.Format(":SOUR:JITT:HFR:RAND:AMPL? '{0}'", Identifier))
				       : 0.0;
		}

		public bool GetHighFrequencyRandomJitterState() 
		{
			// Unlike the Connected && QueryBool getters, this one reports true when disconnected;
			// GetHighFrequencyBoundedUncorrelatedJitterState does the same.
			return Connected
				       ? QueryBool("Random Jitter",
				                     string.Format(":SOUR:JITT:HFR:RAND? '{0}'", Identifier))
				       : true;
		}

		public double GetResidualSscAmplitude()
		{
			return Connected
				       ? QueryDouble("Residual SSC Amplitude",
				                     string.Format(":SOUR:JITT:LFR:RSSC:AMPL? '{0}'", Identifier))
				       : 0.0;
		}

		public double GetLowFrequencyPeriodicJitterAmplitude()
		{
			// Disconnected, this returns 1.0, not 0.0 as the residual SSC amplitude does.
			return Connected ? QueryDouble("PJ Amplitude", string.Format(":SOUR:JITT:LFR:PER:AMPL? '{0}'", Identifier)) : 1.0;
		}

		public bool GetHighFrequencyPeriodicJitter2State()
		{
			return Connected && QueryBool("Periodic Jitter 2 Enabled", string.Format(":SOUR:JITT:HFR:PER2? '{0}'", Identifier));
		}

		public bool GetHighFrequencyPeriodicJitter1State()
		{
			return Connected && QueryBool("Periodic Jitter Enabled", string.Format(":SOUR:JITT:HFR:PER1? '{0}'", Identifier));
		}

		public bool GetResidualSscState()
		{
			return Connected && QueryBool("Residual SSC Enabled", string.Format(":SOUR:JITT:LFR:RSSC? '{0}'", Identifier));
		}

		public void SetHighFrequencyBoundedUncorrelatedJitterAmplitude(double amplitude)
		{
			// Unlike the other setters in this class, this one sends nothing while Connected is
			// false.
			if (Connected)
				SendCommand(string.Format(":SOUR:JITT:HFR:BUNC:AMPL '{0}',{1}", Identifier, amplitude));
		}

		public double GetHighFrequencyBoundedUncorrelatedJitterAmplitude()
		{
			return Connected ? QueryDouble("Bounded Uncorrelated Jitter", string.Format(":SOUR:JITT:HFR:BUNC:AMPL? '{0}'", Identifier)) : 0.0;
		}

		public bool GetHighFrequencyBoundedUncorrelatedJitterState()
		{
			return Connected ? QueryBool("Bounded Uncorrelated Jitter State", string.Format(":SOUR:JITT:HFR:BUNC? '{0}'", Identifier)) : true;
		}

		/// <summary>
		/// Builds the amplitude and frequency commands for periodic jitter number index (1 by
		/// default) and sends them, amplitude first, joined by a semicolon in one SendCommand call.
		/// For index 2, amplitude 0.1 and frequency 1e6, in a culture with a decimal point, the
		/// text is :SOUR:JITT:HFR:PER2:AMPL 'id',0.1;:SOUR:JITT:HFR:PER2:FREQ 'id',1000000, where
		/// id is the Identifier.
		/// </summary>
		public void SetHighFrequencyPeriodicJitter(double amplitude, double frequency, int index = 1)
		{

			string strSetAmplitude = string.Format(":SOUR:JITT:HFR:PER{0}:AMPL '{1}',{2}", index, Identifier, amplitude);
			string strSetFrequency = string.Format(":SOUR:JITT:HFR:PER{0}:FREQ '{1}',{2}", index, Identifier, frequency);
			SendCommand(string.Format("{0};{1}", strSetAmplitude, strSetFrequency));
		}

		public void SetHighFrequencyPeriodicJitter1Amplitude(double amplitude)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:PER1:AMPL '{0}',{1}", Identifier, amplitude));
		}

		public void SetHighFrequencyPeriodicJitter1Frequency(double frequency)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:PER1:FREQ '{0}',{1}", Identifier, frequency));
		}

		public void SetHighFrequencyPeriodicJitter2Amplitude(double amplitude)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:PER2:AMPL '{0}',{1}", Identifier, amplitude));
		}

		public void SetHighFrequencyPeriodicJitter2Frequency(double frequency)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:PER2:FREQ '{0}',{1}", Identifier, frequency));
		}

		public void SetHighFrequencyRandomJitterAmplitude(double amplitudeRms)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:RAND:AMPL '{0}',{1}", Identifier, amplitudeRms));
		}

		/// <summary>
		/// Residual SSC amplitude and frequency are separate commands with no ordering check,
		/// unlike SetLowFrequencyPeriodicJitter.
		/// </summary>
		public void SetResidualSSCAmplitude(double amplitude)
		{
			SendCommand(string.Format(":SOUR:JITT:LFR:RSSC:AMPL '{0}',{1}", Identifier, amplitude));
		}

		public void SetResidualSSCFrequency(double frequency)
		{
			SendCommand(string.Format(":SOUR:JITT:LFR:RSSC:FREQ '{0}',{1}", Identifier, frequency));
		}

		/// <summary>
		/// Reads the current amplitude and frequency to pick the order of the two writes. When the
		/// new amplitude is higher and the new frequency lower, frequency is set first, so the
		/// larger amplitude is written with the lower frequency already in place; otherwise
		/// amplitude goes first.
		/// </summary>
		public void SetLowFrequencyPeriodicJitter(double amplitude, double frequency)
		{
			double currentAmplitude = GetLowFrequencyPeriodicJitterAmplitude();
			double currentFrequency = GetLowFrequencyPeriodicJitterFrequency();

			// Example: from 0.5 at 1e6, a request for 2.0 at 1e5 sets frequency then amplitude,
			// while 2.0 at 2e6 sets amplitude then frequency. Disconnected, both reads return 1.0,
			// so 2.0 at 0.5 still takes the frequency-first branch.
			if ((amplitude > currentAmplitude) && (frequency < currentFrequency))
			{
				SetLowFrequencyPeriodicJitterFrequency(frequency);
				SetLowFrequencyPeriodicJitterAmplitude(amplitude);
			}
			else
			{
				SetLowFrequencyPeriodicJitterAmplitude(amplitude);  
				SetLowFrequencyPeriodicJitterFrequency(frequency);
			}
		}

		public void SetLowFrequencyPeriodicJitterAmplitude(double amplitude)
		{
			SendCommand(string.Format(":SOUR:JITT:LFR:PER:AMPL '{0}',{1}", Identifier, amplitude));
		}

		public void SetLowFrequencyPeriodicJitterFrequency(double frequency)
		{
			SendCommand(string.Format(":SOUR:JITT:LFR:PER:FREQ '{0}',{1}", Identifier, frequency));
		}

		public double GetLowFrequencyPeriodicJitterFrequency()
		{
			// Disconnected, this returns 1.0, which SetLowFrequencyPeriodicJitter then uses in its
			// comparison.
			return Connected ? QueryDouble("Max PJ Frequency", string.Format(":SOUR:JITT:LFR:PER:FREQ? '{0}'", Identifier)) : 1.0;
		}

		/// <summary>
		/// Spectral jitter has two amplitude headers, AMPL1 and AMPL2, each set by its own command.
		/// </summary>
		public void SetHighFrequencySpectralJitterAmplitude1(double amplitude)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:SPEC:AMPL1 '{0}',{1}", Identifier, amplitude));
		}

		public void SetHighFrequencySpectralJitterAmplitude2(double amplitude)
		{
			SendCommand(string.Format(":SOUR:JITT:HFR:SPEC:AMPL2 '{0}',{1}", Identifier, amplitude));
		}

		public bool GetLowFrequencyPeriodicJitterState()
		{
			return Connected && QueryBool("LF Periodic Jitter Enabled?", string.Format(":SOUR:JITT:LFR:PER? '{0}'", Identifier));
		}
	}
}
