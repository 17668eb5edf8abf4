using System;
using System.Linq;
using ScpiDevice;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 010: the E4438C vector signal generator as jittered clock source, on the SCPI device
	/// stand-in. Every frequency or jitter change waits the driver's settle time of 1 s.
	/// </summary>
	public class AgE4438CTests
	{
		private static VFAgE4438C Connect(ScpiDeviceServer dev)
		{
			VFAgE4438C generator = new VFAgE4438C();
			generator.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, true);
			return generator;
		}

		/// <summary>The I/Q waveform as downloaded: I and Q interleaved, high byte first.</summary>
		private static short[] Waveform(VFAgE4438C generator)
		{
			return generator.QueryInt16Array("Waveform", ":MEM:DATA? \"WFM1:JitterWaveform\"");
		}

		private static string Playback(VFAgE4438C generator)
		{
			return string.Join(" ", new[] { ":RAD:ARB:SCL:RATE?", ":RAD:ARB?", ":DM:SOUR?", ":OUTP:MOD?" }.Select(generator.QueryString));
		}

		// Job 2
		[Fact]
		public void Generator_FrequencyLevelJitterAndSscSetIqWaveformUploaded()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Agilent Technologies,E4438C,SN1,C.05.83", 0))
			{
				VFAgE4438C generator = Connect(dev);
				generator.SetFrequency(2.5e9);
				generator.SetAmplitude(1.0);
				generator.SetOutput(true);
				Assert.Equal(2.5e9, generator.GetFrequency());
				// 1 Vpp of a sine is sent as its rms value
				Assert.Equal(0.5 / Math.Sqrt(2), generator.QueryDouble("Level", ":POW?"), 12);
				Assert.True(generator.GetOutput());
				generator.SetOutputNormal(false);
				Assert.False(generator.GetOutput());

				// 0.2 UI at 3 MHz: 33 samples per cycle at 99 MSa/s, repeated to 66 (at least 60, even)
				generator.SetSJitter(0.2, 3e6);
				short[] iq = Waveform(generator);
				Assert.Equal(2 * 66, iq.Length);
				Assert.Equal(new short[] { 22936, 0 }, iq.Take(2));
				// phase modulation only: every sample at full scale
				Assert.All(Enumerable.Range(0, 66), i => Assert.InRange(Math.Sqrt(iq[2 * i] * iq[2 * i] + iq[2 * i + 1] * iq[2 * i + 1]), 22913.0, 22937.0));
				Assert.Equal("99000000 ON BBG1 ON", Playback(generator));

				// 0.5 % spread at 33 kHz: one SSC period of 3030 samples, carrier down by half the spread
				generator.SetSscModulation(0.005, 33e3, 2.5e9);
				Assert.Equal(2 * 3030, Waveform(generator).Length);
				Assert.Equal(2.49375e9, generator.GetFrequency());
				Assert.Equal("99990000 ON BBG1 ON", Playback(generator));
			}
		}

		[Fact]
		public void Jitter_TwoTonesWrapWholeCyclesNoFrequencySwitchesModulationOff()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Agilent Technologies,E4438C,SN1,C.05.83", 0))
			{
				VFAgE4438C generator = Connect(dev);
				// 1 MHz and 3 MHz: 33 samples times the multiplier, 99 MSa/s, doubled to an even 198
				generator.SetSJitter(0.1, 1e6, 0.05, 3);
				Assert.Equal(2 * 198, Waveform(generator).Length);
				Assert.Equal("99000000 ON BBG1 ON", Playback(generator));
				Assert.Equal("Frequency multiplier = 0 is not allowed.", Assert.Throws<Exception>(() => generator.SetSJitter(0.1, 1e6, 0.05, 0)).Message);

				generator.SetSJitter(0.1, 0);
				Assert.Equal("OFF", generator.QueryString(":OUTP:MOD?"));
				generator.SetModulation(true);
				Assert.Equal("ON", generator.QueryString(":OUTP:MOD?"));
				Assert.Equal(2 * 198, Waveform(generator).Length);
				Assert.Throws<Exception>(() => generator.SetOffset(0.1));
			}
		}

		[Fact]
		public void Model_N5182SwitchesToE4438CLanguageAndUsesItsOwnFmCommandsAndBandwidth()
		{
			using (ScpiDeviceServer e4438c = new ScpiDeviceServer("Agilent Technologies,E4438C,SN1,C.05.83", 0))
			using (ScpiDeviceServer n5182 = new ScpiDeviceServer("Agilent Technologies,N5182A,SN2,A.01.80", 0))
			{
				VFAgE4438C esg = Connect(e4438c);
				VFAgE4438C mxg = Connect(n5182);
				Assert.Equal("0", esg.QueryString(":SYST:LANG?"));
				Assert.Equal("\"E4438C\"", mxg.QueryString(":SYST:LANG?"));

				esg.SetAnalogFMSource(SgAnFMSource.EXTernal);
				esg.SetAnalogFMCoupling(SgAnFMCouplingE.DC);
				mxg.SetAnalogFMSource(SgAnFMSource.EXTernal);
				mxg.SetAnalogFMCoupling(SgAnFMCouplingE.DC);
				Assert.Equal("EXTernal1 DC", esg.QueryString(":FM1:SOUR?") + " " + esg.QueryString(":FM1:EXT1:COUP?"));
				Assert.Equal("EXTernal DC", mxg.QueryString(":FM:SOUR?") + " " + mxg.QueryString(":FM:EXT:COUP?"));

				// 80 MHz against 100 MHz of RF bandwidth under the arb
				Assert.Equal((40 - 1) / Math.PI, esg.GetMaxSinusoidalJitter(1e6), 12);
				Assert.Equal((50 - 1) / Math.PI, mxg.GetMaxSinusoidalJitter(1e6), 12);
			}
		}
	}
}
