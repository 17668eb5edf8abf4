/*
 * Exercises the VFAgM8190A driver against a local ScpiDeviceServer that reports an M8190A
 * identity, together with the AgDrivers helpers that the M8195A tests also use. Each test starts a
 * server, connects a driver to its loopback socket address and drives it through its public
 * methods. It then reads the server state back with raw SCPI queries such as :TRAC2:DATA? or
 * :OUTP1:ROUT?, so the assertions check the commands the driver really sent. The settings helper
 * writes a uniquely named registry key and removes it in a finally block, and the last test needs
 * no server at all.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using ScpiDevice;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// What the instrument manager does with the driver DLLs that the stations name, and the
	/// settings every driver keeps (used by the M8000, M8190A, M8195A and M8197A tests).
	/// </summary>
	internal static class AgDrivers
	{
		public static string Address(ScpiDeviceServer device)
		{
			// Builds a raw-socket VISA address on loopback from the port the server reports, so
			// any number of servers can run side by side.
			return "TCPIP0::127.0.0.1::" + device.Port + "::SOCKET";
		}

		public static IVFInstrument Create(string dll)
		{
			VFComponent component;
			// Each step is asserted, so a DLL that fails to load or instantiate stops the test
			// here; the cast below throws if the component is not an instrument.
			Assert.True(new VFComponentLoader().Load(dll, out component));
			IVFComponentClass instance;
			Assert.True(component.CreateInstance(out instance));
			return (IVFInstrument)instance;
		}

		public static void AssertSettingsStoredAndReadBack(VFBaseInstrument stored, VFBaseInstrument loaded)
		{
			// A fresh GUID-based key keeps repeated or concurrent runs from reading each other's
			// stored settings.
			string key = "UnitTest" + Guid.NewGuid().ToString("N");
			try
			{
				Assert.True(stored.StoreSettings(key));
				Assert.True(loaded.GetSettings(key));
				// Concatenating Address, Offline and TimeOut lets one assertion compare all three
				// values read back by the second driver.
				Assert.Equal(stored.Address + stored.Offline + stored.TimeOut, loaded.Address + loaded.Offline + loaded.TimeOut);
			}
			finally
			{
				// Runs even when an assertion above fails, so no test key is left under the
				// registry root.
				if (Registry.LocalMachine.OpenSubKey(VFObject.RegistryRootKey + "\\" + key) != null)
					Registry.LocalMachine.DeleteSubKeyTree(VFObject.RegistryRootKey + "\\" + key);
			}
		}

		/// <summary>A waveform of the 041 generator for the AWG's parameters.</summary>
		public static float[] Waveform(AwgParameter awg, double dataRate)
		{
			WaveformGenerator generator = new WaveformGenerator();
			generator.Awg = awg;
			// Two 16-bit halves form a 32-bit serial pattern at the given data rate.
			generator.SetSerialData(dataRate, "0011010111001010" + "1111000010100101", "");
			int rollOut;
			return generator.GetWaveForm(out rollOut);
		}
	}

	/// <summary>
	/// Part 012: the M8190A AWG on the SCPI device stand-in.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class M8190ATests
	{
		private static VFAgM8190A Connect(ScpiDeviceServer dev)
		{
			VFAgM8190A awg = new VFAgM8190A();
			// Unlike the first test, this helper passes false as the last argument.
			awg.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, false);
			return awg;
		}

		// Job 1
		[Fact]
		public void Driver_LoadedConnectsIdentifiesResetsAndStoresSettings()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8190A,SN1,1.0", 0))
			{
				VFAgM8190A awg = (VFAgM8190A)AgDrivers.Create("VFAgM8190A.dll");
				// A driver created through the loader stays offline until Connect is called.
				Assert.True(awg.Offline);
				awg.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, true);
				Assert.False(awg.Offline);
				Assert.Equal("M8190A", awg.Model);
				Assert.Equal("WSP", awg.QueryString(":TRAC2:DWID?"));
				// Channel 1 is switched to the AC route so that the Reset below has something to
				// undo: it must read back DC and the default trace width again.
				awg.Channels[0].SetOutputRoute(OutputRouteE.AC);
				Assert.True(awg.Reset());
				Assert.Equal("DC", awg.QueryString(":OUTP1:ROUT?"));
				Assert.Equal("WSP", awg.QueryString(":TRAC1:DWID?"));
				AgDrivers.AssertSettingsStoredAndReadBack(awg, new VFAgM8190A());
				awg.Disconnect();
				Assert.False(awg.Connected);
			}
		}

		// Job 2
		[Fact]
		public void Awg_LevelsRateCouplingGeneratedWaveformAsBlockSequenceAndStart()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8190A,SN1,1.0", 0))
			{
				// Configured before connecting, so the driver finds this raster answer from its
				// first query.
				dev.Configure(":FREQ:RAST MAX,12e9");
				VFAgM8190A awg = Connect(dev);
				Assert.True(awg.QueryBool("Coupling", ":INST:COUP:STAT?"));
				awg.SetFrequency(8e9);
				Assert.Equal(8e9, awg.GetFrequency());
				awg.SetLevels(0.5, 0.1, 0.2);
				VFAgM8190AChannel channel = (VFAgM8190AChannel)awg.GetChannel(1);
				// GetChannel(1) is the second channel (its data is read from :TRAC2 below), and
				// the instrument-wide SetLevels must reach it as amplitude, offset and
				// termination.
				Assert.Equal(new[] { 0.5, 0.1, 0.2 }, new[] { channel.GetAmplitude(), channel.GetOffset(), channel.GetTermination() });

				float[] wave = AgDrivers.Waveform(awg.GetAwgParameter(), 1e9);
				channel.SetSegment(1, wave.Length, 0, 0, wave);
				// Little-endian 16-bit samples, the low two bits left for the markers
				byte[] block = awg.QueryUInt8Array("Trace", ":TRAC2:DATA? 1,0," + wave.Length);
				// Each sample is scaled to 16 bits with the two lowest bits cleared; for example w
				// = 0.5 gives 16383, then 16383 & ~3 = 16380.
				Assert.Equal(wave.Select(w => (short)((int)(w * 32767) & ~3)),
					Enumerable.Range(0, wave.Length).Select(i => BitConverter.ToInt16(block, 2 * i)));

				// One block looped three times; the third 32-bit word of the entry read back below
				// holds that count of 3.
				channel.SetSequence(new DataSequence { BlockNumber = new[] { 1 }, Loops = new[] { new Loop(3) }, LoopTo = 0 });
				byte[] table = awg.QueryUInt8Array("Sequence table", ":STAB2:DATA? 0,6");
				Assert.Equal(new uint[] { 0x71100000u, 1, 3, 1, 0, uint.MaxValue }, Enumerable.Range(0, 6).Select(i => BitConverter.ToUInt32(table, 4 * i)));
				// Loading a sequence must also switch the channel into sequence mode.
				Assert.Equal("STSC", awg.QueryString(":SOUR:FUNC2:MODE?"));
				awg.Start();
				awg.Disconnect();
			}
		}

		[Fact]
		public void Levels_AmplitudeClampedToRangeAndDeviceErrorRaised()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8190A,SN1,1.0", 0))
			{
				VFAgM8190A awg = Connect(dev);
				awg.SetAmplitude(2.0);
				// An amplitude of 2.0 reads back as 0.7 on the second channel, and 0.1 reads back
				// as 0.65 on the first.
				Assert.Equal(0.7, awg.Channels[1].GetAmplitude());
				awg.SetAmplitude(0.1);
				Assert.Equal(0.65, awg.Channels[0].GetAmplitude());

				// The queued error is what the server reports on the next error query, so
				// SetOffset(5) must turn it into a VFInstrumentException that carries the code
				// -222.
				dev.QueueError("-222,\"Data out of range\"");
				VFInstrumentException error = Assert.Throws<VFInstrumentException>(() => awg.Channels[0].SetOffset(5));
				Assert.Contains("-222", error.Message);
				// Assert.Throws needs the exact type, so the 16-bit resolution must be refused
				// with a plain Exception.
				Assert.Throws<Exception>(() => awg.Channels[0].SetDacResolution(DacResolutionE._16Bit));
				awg.Disconnect();
			}
		}

		[Fact]
		public void SequenceLoops_UntilEventFlaggedAndOtherConditionsRefused()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8190A,SN1,1.0", 0))
			{
				VFAgM8190A awg = Connect(dev);
				awg.Channels[0].SetSequence(new DataSequence { BlockNumber = new[] { 1, 2 }, Loops = new[] { new Loop(2), new Loop(LoopConditionE.UntilEvent, 0) }, LoopTo = 1 });
				// Two entries of six words each; words 0 and 6 are the entries' control words and
				// words 2 and 8 their loop counts, so the UntilEvent entry carries a count of 1.
				byte[] table = awg.QueryUInt8Array("Sequence table", ":STAB1:DATA? 0,12");
				Assert.Equal(new uint[] { 0x51000000u, 2, 0x70110000u, 1 },
					new[] { 0, 2, 6, 8 }.Select(i => BitConverter.ToUInt32(table, 4 * i)));
				// Loop conditions other than a count or UntilEvent are refused.
				Assert.Throws<NotImplementedException>(() => awg.Channels[0].SetSequence(new DataSequence { BlockNumber = new[] { 1 }, Loops = new[] { new Loop(LoopConditionE.UntilHighLevel, 1) } }));
				awg.Disconnect();
			}
		}

		[Fact]
		public void ForceToZero_NonzeroAmplitudeLoadsTheWaveformAgain()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8190A,SN1,1.0", 0))
			{
				VFAgM8190A awg = Connect(dev);
				VFAgM8190AChannel channel = awg.Channels[0];
				float[] wave = Enumerable.Range(0, 1000).Select(i => (float)Math.Sin(i / 10.0)).ToArray();
				channel.SetUserFunctionData(wave);
				// The trace is captured before force-to-zero mode, so the comparison below proves
				// that a nonzero amplitude restores the original samples byte for byte.
				byte[] loaded = awg.QueryUInt8Array("Trace", ":TRAC1:DATA? 1,0," + wave.Length);
				channel.ForceAmplitudeToZeroMode = true;
				channel.SetAmplitude(0);
				channel.SetAmplitude(0.5);
				Assert.Equal(loaded, awg.QueryUInt8Array("Trace", ":TRAC1:DATA? 1,0," + wave.Length));
				awg.Disconnect();
			}
		}

		[Fact]
		public void DecimalCommaCulture_LevelsSentWithDecimalPoint()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8190A,SN1,1.0", 0))
			{
				VFAgM8190A awg = Connect(dev);
				// Only the setters run under the decimal-comma culture; the queries afterwards
				// show that the values were sent with a decimal point.
				TestUi.InCommaCulture(() =>
				{
					awg.Channels[0].SetLevels(0.5, 0.1, 0.2);
					awg.Channels[0].SetSampleMarkerLevels(0.3, 0.05);
				});
				Assert.Equal("0.5 0.1 0.2 0.05", string.Join(" ", new[] { ":DC1:VOLT:AMPL?", ":DC1:VOLT:OFFS?", ":DC1:VOLT:TERM?", ":MARK1:SAMP:VOLT:OFFS?" }.Select(q => awg.QueryString(q))));
				awg.Disconnect();
			}
		}

		[Fact]
		public void HiSlipAddress_GetsDataSocketPortAndOfflineDriverSendsNothing()
		{
			VFAgM8190A awg = new VFAgM8190A();
			awg.Address = "TCPIP0::127.0.0.1::hislip2::INSTR";
			// A HiSLIP address yields a data socket port, while a plain socket address yields -1.
			Assert.Equal(60005, awg.GetSocketPort());
			awg.Address = "TCPIP0::127.0.0.1::5025::SOCKET";
			Assert.Equal(-1, awg.GetSocketPort());

			// The offline driver takes its sampling rate from the argument and answers the calls
			// below from its own state.
			awg.ConnectOffline(8e9);
			Assert.Equal(8e9, awg.GetAwgParameter().SamplingRate);
			Assert.Equal(2, awg.NumberOfChannels);
			awg.SetSynthesizerClock(1e9);
			Assert.False(awg.GetOutputProtectionState());
			Assert.True(awg.Channels[1].IsFrequencyOk());
		}
	}
}
