/*
 * Tests the VFAgM8195A driver on a local ScpiDeviceServer, both alone and as a slave of a
 * VFAgM8197A master on a second server. Device() preloads a characterisation of two frequency,
 * magnitude and phase points on each of the four channels, plus a raster frequency. The tests then
 * check what the driver reads from it and what it writes for channel modes, levels, traces,
 * sequences, markers and jitter, again through raw SCPI queries. One test starts the server
 * assembly as a separate mono process, feeds it a settings file and reads the chosen port from its
 * standard output. The last test also covers an offline driver.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ScpiDevice;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 013: the M8195A AWG on the SCPI device stand-in, alone and as slave of an M8197A.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class M8195ATests
	{
		/// <summary>
		/// An M8195A keeps its characterisation (frequency, magnitude, phase per channel) and
		/// starts at 64 GSa/s after *RST.
		/// </summary>
		private static ScpiDeviceServer Device()
		{
			ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8195A,SN1,1.0", 0);
			// Each channel gets the same two points: 1 GHz with magnitude 0.9 and phase 0.1, and 2
			// GHz with 0.8 and 0.2.
			for (int channel = 1; channel <= 4; channel++)
				dev.Configure(":CHAR" + channel + " \"1e9,0.9,0.1,2e9,0.8,0.2\"");
			dev.Configure(":FREQ:RAST 64e9");
			return dev;
		}

		private static VFAgM8195A Connect(ScpiDeviceServer dev)
		{
			VFAgM8195A awg = new VFAgM8195A();
			awg.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, false);
			return awg;
		}

		// Job 1
		[Fact]
		public void Driver_LoadedConnectsReadsCharacterisationResetsAndStoresSettings()
		{
			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8195A awg = (VFAgM8195A)AgDrivers.Create("VFAgM8195A.dll");
				awg.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, true);
				Assert.False(awg.Offline);
				Assert.Equal("M8195A", awg.Model);
				Assert.Equal("Keysight M8195A AWG", awg.Name);
				// The fourth channel's characterisation is read; its frequencies are those
				// configured in Device().
				VFsParameter[] characterisation = awg.Channels[3].ReadChannelsParameters();
				Assert.Equal(new[] { 1e9, 2e9 }, characterisation.Select(p => p.frequency));
				// The first point (magnitude 0.9, phase 0.1) appears in sr[1,0] as 0.9·cos(-0.1),
				// compared to 12 decimal places.
				Assert.Equal(0.9 * Math.Cos(-0.1), characterisation[0].sr[1, 0], 12);
				Assert.Equal("USER", awg.QueryString(":OUTP1:FILT:FRAT:TYPE?"));

				// DUAL mode is set before Reset and must still be in place after it, with an
				// extended memory divider of 2.
				awg.SetChannelMode(VFAgM8195AChannelModeE.DUAL);
				Assert.True(awg.Reset());
				Assert.Equal(VFAgM8195AChannelModeE.DUAL, awg.GetChannelMode());
				Assert.Equal("DUAL", awg.QueryString(":INST:DACM?"));
				Assert.Equal(2, awg.GetExtendedMemoryDivider());
				AgDrivers.AssertSettingsStoredAndReadBack(awg, new VFAgM8195A());
				awg.Disconnect();
				Assert.False(awg.Connected);
			}
		}

		// Job 2, with the M8197A as synchronisation master
		[Fact]
		public void Awg_SlaveOfM8197A_LevelsRateCouplingGeneratedWaveformSequenceAndStart()
		{
			using (ScpiDeviceServer dev = Device())
			using (ScpiDeviceServer masterDev = new ScpiDeviceServer("Keysight Technologies,M8197A,SN2,1.0", 0))
			{
				VFAgM8197A master = new VFAgM8197A();
				master.Connect(AgDrivers.Address(masterDev), TimeSpan.FromSeconds(5), true, false);
				VFAgM8195A awg = Connect(dev);
				master.Stop();
				// The master is stopped and put in config mode before trigger, start mode and
				// slave list change; SetSlave registers the AWG by its own address, which the
				// master reports in quotes.
				master.SetConfigMode(true);
				master.SetTriggerParameters(0, ArmSlopeE.POSitive, ArmOperationE.SYNChronous);
				master.SetStartMode(ArmSourceE.IMMediate);
				master.DeleteAllSlaves();
				master.SetSlave(awg.Address);
				Assert.Equal("\"" + awg.Address + "\"", master.QueryString(":INST:SLAV:ADD?"));
				Assert.Equal("SELF", master.QueryString(":INIT:CONT:ENAB?"));

				awg.Stop();
				awg.SetChannelCoupling(true);
				Assert.True(awg.QueryBool("Coupling", ":INST:COUP:STAT?"));
				awg.SetLevels(0.4, 0.05, 0.1);
				VFAgM8195AChannel channel = (VFAgM8195AChannel)awg.GetChannel(2);
				// GetChannel(2) is the third channel, so its amplitude is queried directly as
				// :VOLT3? while offset and termination come through the channel object.
				Assert.Equal(new[] { 0.4, 0.05, 0.1 }, new[] { awg.QueryDouble("Amplitude", ":VOLT3?"), channel.GetOffset(), channel.GetTermination() });
				// Config mode is left before the master's frequency is set and read back.
				master.SetConfigMode(false);
				master.SetFrequency(60e9);
				Assert.Equal(60e9, master.GetFrequency());

				float[] wave = AgDrivers.Waveform(awg.GetAwgParameter(), 5e9);
				channel.SetSegment(1, wave.Length, 0, 0, wave);
				// Samples are 8-bit: w·127 is truncated, clamped to -128..127 and cast to byte;
				// for example w = -0.5 gives -63, sent as byte 193.
				Assert.Equal(wave.Select(w => (byte)Math.Max(-128, Math.Min(127, (int)(w * 127)))),
					awg.QueryUInt8Array("Trace", ":TRAC3:DATA? 1,0," + wave.Length));
				channel.SetSequence(new DataSequence { BlockNumber = new[] { 1 }, Loops = new[] { new Loop(4) }, LoopTo = 0 });
				// No channel suffix here, unlike :STAB2 on the M8190A; the third word holds the
				// loop count of 4.
				byte[] table = awg.QueryUInt8Array("Sequence table", ":STAB:DATA? 0,6");
				Assert.Equal(new uint[] { 0x71100000u, 1, 4, 1, 0, uint.MaxValue }, Enumerable.Range(0, 6).Select(i => BitConverter.ToUInt32(table, 4 * i)));
				Assert.Equal("STSC", awg.QueryString(":SOUR:FUNC:MODE?"));
				// The master starts the run; the slave is disconnected before the master.
				master.Start();
				awg.Disconnect();
				master.Disconnect();
			}
		}

		// The stand-in started as a program (README) with a settings file of the data it keeps
		[Fact]
		public void Device_StartedWithSettingsFile_DriverConnectsAndReadsCharacterisation()
		{
			string file = Path.GetTempFileName();
			File.WriteAllLines(file, Enumerable.Range(1, 4).Select(c => ":CHAR" + c + " \"1e9,0.9,0.1,2e9,0.8,0.2\""));
			// Starts the server assembly under mono with port 0, the identity string and the
			// settings file, redirecting its output so that the chosen port can be read.
			ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" 0 \"Keysight Technologies,M8195A,SN1,1.0\" \"{1}\"",
				typeof(ScpiDeviceServer).Assembly.Location, file)) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true };
			using (Process device = Process.Start(start))
			{
				try
				{
					// The port is the text after the last colon of the first output line.
					string port = device.StandardOutput.ReadLine().Split(':').Last();
					VFAgM8195A awg = new VFAgM8195A();
					awg.Connect("TCPIP0::127.0.0.1::" + port + "::SOCKET", TimeSpan.FromSeconds(5), true, true);
					// ChannelsParameters is already filled in by Connect, without a call to
					// ReadChannelsParameters.
					Assert.Equal(new[] { 1e9, 2e9 }, awg.Channels[3].ChannelsParameters.Select(p => p.frequency));
					awg.Disconnect();
				}
				finally
				{
					// Kill and delete happen in finally, so neither the process nor the temporary
					// file outlives a failed assertion.
					device.Kill();
					File.Delete(file);
				}
			}
		}

		[Fact]
		public void ChannelModes_ChannelsFollowModeAndDuplicatesRefuseSegments()
		{
			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8195A awg = Connect(dev);
				// MARKer mode leaves one data channel, moves channels 3 and 4 to markers and drops
				// the memory divider to 1; DUAL then exposes channels 1 and 4.
				awg.SetChannelMode(VFAgM8195AChannelModeE.MARKer);
				Assert.Equal(1, awg.NumberOfChannels);
				Assert.Equal(new[] { 3, 4 }, awg.GetMarkerChannels().Select(c => c.Channel));
				Assert.Equal(1, awg.GetExtendedMemoryDivider());
				awg.SetChannelMode(VFAgM8195AChannelModeE.DUAL);
				Assert.Equal(new[] { 1, 4 }, awg.Channels.Select(c => c.Channel));
				awg.SetChannelMode(VFAgM8195AChannelModeE.DCDuplicate);
				// In DCDuplicate mode the third channel refuses segments, markers on 2 are refused
				// and the instrument-wide GetAmplitude is not supported.
				Assert.Throws<VFInstrumentCommandNotSupportedException>(() => awg.Channels[2].SetSegment(1, 256, 0, 0, new float[256]));
				Assert.Throws<ArgumentException>(() => awg.EnableMarkers(2));
				Assert.Throws<NotSupportedException>(() => awg.GetAmplitude());
				awg.Disconnect();
			}
		}

		[Fact]
		public void UserWaveform_MarkerWrapsPastEndAndJitterPlaysAtItsSampleRate()
		{
			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8195A awg = Connect(dev);
				VFAgM8195AChannel channel = awg.Channels[0];
				channel.SetMarkerDelay(10);
				channel.SetUserFunctionData(new float[1000]);
				byte[] block = awg.QueryUInt8Array("Trace", ":TRAC" + channel.Channel + ":DATA? 1,0,1000");
				// The data is all zeros, so any sample whose two bytes are not both zero is taken
				// as marked.
				int[] marked = Enumerable.Range(0, 1000).Where(i => block[2 * i] != 0 || block[2 * i + 1] != 0).ToArray();
				// With a marker delay of 10 on 1000 samples, samples 990 to 999 and 0 to 117 are
				// marked; OrderBy sorts them the same way as the ascending indexes in marked.
				Assert.Equal(Enumerable.Range(990, 10).Concat(Enumerable.Range(0, 118)).OrderBy(i => i), marked);

				channel.SetSJitterByWaveform(0.1, 1e7, 0.1, 1);
				// The sampling rate the driver selects follows the jitter frequency and the last
				// argument: 4e9 for the first call and 1.2e10 for the second.
				Assert.Equal(4e9, awg.QueryDouble("Rate", ":FREQ:RAST?"));
				channel.SetSJitterByWaveform(0.1, 1e6, 0.1, 1.5e6);
				Assert.Equal(1.2e10, awg.QueryDouble("Rate", ":FREQ:RAST?"));
				awg.Disconnect();
			}
		}

		[Fact]
		public void ForceToZero_NonzeroAmplitudeLoadsTheWaveformAgain()
		{
			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8195A awg = Connect(dev);
				VFAgM8195AChannel channel = awg.Channels[0];
				channel.SetUserFunctionData(Enumerable.Range(0, 1000).Select(i => (float)Math.Sin(i / 10.0)).ToArray());
				// Captured before force-to-zero mode; after amplitude 0 and then 0.5 the same
				// bytes must be back.
				byte[] loaded = awg.QueryUInt8Array("Trace", ":TRAC" + channel.Channel + ":DATA? 1,0,1000");
				channel.ForceAmplitudeToZeroMode = true;
				channel.SetAmplitude(0);
				channel.SetAmplitude(0.5);
				Assert.Equal(loaded, awg.QueryUInt8Array("Trace", ":TRAC" + channel.Channel + ":DATA? 1,0,1000"));
				awg.Disconnect();
			}
		}

		[Fact]
		public void DecimalCommaCulture_TerminationAndFilterScaleSentWithDecimalPoint()
		{
			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8195A awg = Connect(dev);
				TestUi.InCommaCulture(() =>
				{
					awg.Channels[0].SetTermination(0.5);
					awg.Channels[0].SetFirFilterScale(0.25);
				});
				// Termination and FIR filter scale set under the comma culture must read back with
				// a decimal point.
				Assert.Equal("0.5", awg.QueryString(":VOLT1:TERM?"));
				Assert.Equal("0.25", awg.QueryString(":OUTP1:FILT:FRAT:SCALe?"));
				awg.Disconnect();
			}
		}

		[Fact]
		public void DeviceErrorOnLevelRaisedAndOfflineChannelKeepsDefaultRate()
		{
			using (ScpiDeviceServer dev = Device())
			{
				VFAgM8195A awg = Connect(dev);
				dev.QueueError("-222,\"Data out of range\"");
				// The queued error makes this call throw, and the next SetAmplitude, with no error
				// queued, goes through.
				Assert.Throws<VFInstrumentException>(() => awg.Channels[0].SetAmplitude(3));
				awg.Channels[0].SetAmplitude(0.5);
				awg.Disconnect();
			}
			VFAgM8195A offline = new VFAgM8195A();
			offline.ConnectOffline(32e9);
			Assert.Equal(32e9, offline.GetAwgParameter().SamplingRate);
			// Offline at 32 GSa/s, a channel reports 1.6e10, half the sampling rate, and still
			// accepts SetAmplitude.
			Assert.Equal(1.6e10, offline.Channels[0].GetFrequency());
			offline.Channels[0].SetAmplitude(0.5);
		}
	}
}
