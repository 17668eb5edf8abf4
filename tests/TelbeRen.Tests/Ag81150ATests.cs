/*
 * Tests drive the VFAg81150A driver against a ScpiDeviceServer that stores each set command under
 * its short-form header and answers queries from what it stored. Every assertion therefore reads
 * back what the driver actually sent, not a scripted reply. Each test creates its own server on
 * port 0, so the tests never share a port or any settings.
 */
using System;
using ScpiDevice;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 007: the 81150A pulse/function/arbitrary generator with its pattern option, on the SCPI
	/// device stand-in.
	/// </summary>
	public class Ag81150ATests
	{
		private static VFAg81150A Connect(ScpiDeviceServer dev)
		{
			VFAg81150A generator = new VFAg81150A();
			generator.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, false);
			return generator;
		}

		/// <summary>The volatile user waveform as the instrument holds it: DAC codes, high byte first.</summary>
		private static short[] DacCodes(VFAg81150AChannel channel)
		{
			return channel.Parent.QueryInt16Array("DAC", ":DATA" + channel.Channel + ":DAC? VOLATILE");
		}

		// Job 1
		[Fact]
		public void Generator_PulseAndPatternPerChannelArbUploadedOutputsOn()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Agilent Technologies,81150A,SN1,2.0", 0))
			{
				VFAg81150A generator = Connect(dev);
				Assert.False(generator.Offline);
				Assert.Equal(2, generator.NumberOfChannels);
				VFAg81150AChannel pulse = (VFAg81150AChannel)generator.GetChannel(0);
				VFAg81150AChannel arb = (VFAg81150AChannel)generator.GetChannel(1);

				pulse.SetFunction(SignalFunctionE.Pulse);
				pulse.SetFrequency(100e6);
				pulse.SetLevels(0.8, 0.2);
				IVFAg81150APatternOption pattern = pulse.PatternGenerator;
				pattern.SetPatternModeState(true);
				pattern.SetVolatilePattern("0101-10");
				pattern.SetUpdateMode(VFAg81150AUpdateModeE.Once);
				pattern.SetBitShapeMode(VFAg81150ABitShapeE.NRZ);
				Assert.Equal(SignalFunctionE.Pulse, pulse.GetFunction());
				Assert.Equal("100000000 0.8 0.2", pulse.QueryString(":FREQ1?") + " " + pulse.GetAmplitude() + " " + pulse.GetOffset());
				Assert.True(pattern.GetPatternModeState());
				// '-' goes out as '2', the data as a definite length block
				Assert.Equal("#170101210", pulse.QueryString(":DIG1:DATA?"));
				// the instrument answers ONCE and NRZ
				Assert.Equal(VFAg81150AUpdateModeE.Once, pattern.GetUpdateMode());
				Assert.Equal(VFAg81150ABitShapeE.NRZ, pattern.GetBitShapeMode());

				// +-1 gives +-8191, beyond is clipped
				arb.SetUserFunctionData(new float[] { 1f, 0.5f, 0f, -1f, 2f });
				arb.SetUserFunction("VOLATILE");
				arb.SetFunction(SignalFunctionE.User);
				// 0.5 times 8191 is 4095.5 and reads back as 4095, 0 stays 0, and 2 is clipped to
				// 8191 just like 1.
				Assert.Equal(new short[] { 8191, 4095, 0, -8191, 8191 }, DacCodes(arb));
				Assert.Equal(SignalFunctionE.User, arb.GetFunction());

				generator.SetState(true);
				// A single SetState(true) is expected to turn on the normal and the complement
				// output of both channels.
				Assert.True(pulse.GetOutput() && pulse.GetComplementOutput() && arb.GetOutput() && arb.GetComplementOutput());
				generator.Disconnect();
				Assert.False(generator.Connected);
			}
		}

		[Fact]
		public void ForceAmplitudeToZero_PlaysFlatWaveformThenRestoresFunctionAndFrequency()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Agilent Technologies,81150A,SN1,2.0", 0))
			{
				VFAg81150AChannel channel = (VFAg81150AChannel)Connect(dev).GetChannel(0);
				channel.SetFunction(SignalFunctionE.Square);
				channel.SetFrequency(10e6);
				channel.ForceAmplitudeToZeroMode = true;
				// In this mode, amplitude 0 replaces the square with a user waveform of two zero
				// DAC codes instead of sending a zero amplitude.
				channel.SetAmplitude(0);
				Assert.Equal(SignalFunctionE.User, channel.GetFunction());
				Assert.Equal(new short[] { 0, 0 }, DacCodes(channel));
				// The flat waveform plays at 5 MHz, half of the 10 MHz that was set.
				Assert.Equal("5000000", channel.QueryString(":FREQ1?"));
				// while forced to zero a new frequency is only remembered
				channel.SetFrequency(20e6);
				Assert.Equal("5000000", channel.QueryString(":FREQ1?"));

				channel.SetAmplitude(0.5);
				Assert.Equal(SignalFunctionE.Square, channel.GetFunction());
				// Leaving zero restores the square and applies the 20 MHz that was remembered
				// while the output was forced to zero.
				Assert.Equal("20000000 0.5", channel.QueryString(":FREQ1?") + " " + channel.GetAmplitude());
			}
		}
	}
}
