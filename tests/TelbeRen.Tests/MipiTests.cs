using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Agilent.TMFramework.InstrumentDriverInterop.VxipnpWrappers;
using ScpiDevice;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 025: the MIPI D-PHY pattern generator with its sequence parser, driving M8195A AWGs on
	/// the SCPI device stand-in or three ParBERT systems on the stand-in of their driver wrapper.
	/// Sequence, data and calibration files are written into a temporary folder.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class MipiTests : IDisposable
	{
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "MipiTests" + Guid.NewGuid().ToString("N"));

		public MipiTests()
		{
			Directory.CreateDirectory(m_Dir);
		}

		public void Dispose()
		{
			Directory.Delete(m_Dir, true);
		}

		private string Write(string name, string text)
		{
			string path = Path.Combine(m_Dir, name);
			File.WriteAllText(path, text);
			return path;
		}

		private static string Numbers(params double[] values)
		{
			return string.Join(" ", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
		}

		/// <summary>
		/// LP init states, a long packet (data type 0x2C) with the payload "123456789", the short
		/// packet 05 29 00 (display on), and lane data; looped from entry 2.
		/// </summary>
		private string WriteSequence()
		{
			Write("payload.txt", "# payload\n31 32 33\n34 35 36 37 38 39\n");
			Write("lane.txt", "AA BB\nCCN2\n");
			return Write("seq.txt", "# D-PHY sequence\nHsFreq: 1e9\nLpFreq: 10e6\nBlocks:\nInit: LP11N20, LP01, LP00, LPHS;\n"
				+ "Long: C2C\"payload.txt\";\nShort: C052900;\nLane: B\"lane.txt\";\nSequence:\n1.Init,1;\n2.Long,2;\n3.Short,1;\n4.Lane,1;\nLoopTo 2\n");
		}

		/// <summary>
		/// The M8195A channel step response the generator de-embeds (shipped with the calibration
		/// data) and a 2-port channel with 1 ns delay and a 2 GHz pole for ISI.
		/// </summary>
		private void WriteAwgFiles(string calibrationFolder)
		{
			File.WriteAllLines(Path.Combine(calibrationFolder, "Mipi_M8195ADeembedding.dat"), new[] { "#Version=1.0" }.Concat(Enumerable.Range(0, 301).Select(i =>
				Numbers(i * 20e-12, 0.5 * (1 + Math.Tanh((i * 20e-12 - 3e-9) / 4e-10))))));
			File.WriteAllLines(Path.Combine(m_Dir, "Channel.s2p"), new[] { "# Hz S RI R 50" }.Concat(Enumerable.Range(0, 101).Select(i =>
			{
				double f = i * 1e8, phase = -2 * Math.PI * f * 1e-9 - Math.Atan(f / 2e9), magnitude = 1 / Math.Sqrt(1 + f * f / 4e18);
				return Numbers(f, 0, 0, magnitude * Math.Cos(phase), magnitude * Math.Sin(phase), magnitude * Math.Cos(phase), magnitude * Math.Sin(phase), 0, 0);
			})));
		}

		private static MipiLevels Levels()
		{
			MipiLevels levels = new MipiLevels();
			levels.V_CMTXp = levels.V_CMTXn = 0.2;
			levels.V_ODp = levels.V_ODn = 0.2;
			levels.V_OHp = levels.V_OHn = 1.2;
			levels.V_OLp = levels.V_OLn = 0;
			return levels;
		}

		private static MipiBusLayout OneLane()
		{
			return new MipiBusLayout { Active = new[] { true }, NumberOfLanes = new[] { 1 } };
		}

		private static ScpiDeviceServer M8195A()
		{
			ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8195A,SN1,1.0", 0);
			for (int channel = 1; channel <= 4; channel++)
				dev.Configure(":CHAR" + channel + " \"1e9,0.9,0.1,2e9,0.8,0.2\"");
			dev.Configure(":FREQ:RAST 64e9");
			return dev;
		}

		/// <summary>
		/// As the D-PHY editor connects one lane on one M8195A: the AWG list of MipiSystem (unused
		/// modules stay unconnected), calibration data from the folder, the AWGs initialised.
		/// </summary>
		private static MipiPatternGenerator AwgGenerator(ScpiDeviceServer dev, string calibrationFolder, out VFAgM8195A awg)
		{
			awg = new VFAgM8195A();
			awg.Connect("TCPIP0::127.0.0.1::" + dev.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.BusLayout = OneLane();
			generator.SetInstruments(new IVFArb[] { awg, new VFAgM8195A(), new VFAgM8195A(), new VFAgM8195A() }, false, new VFAgDso());
			generator.SetChannels(1);
			generator.CalibrationTablePath = calibrationFolder;
			generator.LoadCalibrationData(calibrationFolder);
			MipiTimings timings = MipiPatternGenerator.CalculateDefaultTimings(1e9, 10e6);
			timings.Mode = MipiModeE.SequenceFile;
			generator.InitAwgSetting(timings);
			generator.SetTimings(timings);
			generator.CalculatePatternParameter(timings, false);
			return generator;
		}

		/// <summary>
		/// Three ParBERT systems (clock, HS data, LP data) for one lane on the stand-in of their driver wrapper.
		/// </summary>
		private static MipiSystemConnectionInfo ParBertSystems()
		{
			string prefix = Guid.NewGuid().ToString("N");
			string[] generator2 = { "\"E4861A\", 7000 GENERATOR", "\"E4861A\", 7000 GENERATOR" };
			foreach (string system in new[] { "Clock", "HsData", "LpData" })
				Hp81200.AddSystem("127.0.0.1", "2203", prefix + system, "81250 7000", "DE41A00123", "5.90",
					new[] { new[] { "\"E4805B\", 7000 CLOCK" }, generator2, generator2 });
			return new MipiSystemConnectionInfo { ParBERTConfig = MipiParBERTConfigE.Lane_1, Channels = 1, ParBertHost = "127.0.0.1",
				ClockBertSystem = prefix + "Clock", HsDataBertSystem = prefix + "HsData", LpDataBertSystem = prefix + "LpData" };
		}

		/// <summary>
		/// The generator on the connected systems, with the ports that the ParBERT setting files set up (the stand-in
		/// keeps setting text as it is), in sequence file mode.
		/// </summary>
		private static MipiPatternGenerator ParBertGenerator(MipiSystem system)
		{
			system.ClockSystem.CreatePort(2, false);
			system.HsDataSystem.CreatePort(2, false);
			system.LpDataSystem.CreatePort(4, false);
			system.LpDataSystem.CreatePort(4, false);
			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.SetInstruments(system.ClockSystem, system.HsDataSystem, system.LpDataSystem, system.ClockSignalGenerator, null, null, 1.0, false, null);
			generator.BusLayout = system.BusLayout;
			generator.SetChannels(1);
			MipiTimings timings = MipiPatternGenerator.CalculateDefaultTimings(1e9, 10e6);
			timings.Mode = MipiModeE.SequenceFile;
			generator.SetTimings(timings);
			generator.CalculatePatternParameter(timings, false);
			return generator;
		}

		/// <summary>Peak-to-peak of the 8-bit samples in a block "#&lt;n&gt;&lt;length&gt;&lt;samples&gt;".</summary>
		private static int Swing(string block)
		{
			sbyte[] samples = Encoding.GetEncoding(28591).GetBytes(block.Substring(2 + block[1] - '0')).Select(b => (sbyte)b).ToArray();
			return samples.Max() - samples.Min();
		}

		// Job 1
		[Fact]
		public void SequenceFile_ParsedIntoBlocksWithPacketEccAndCrc()
		{
			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.BusLayout = OneLane();
			Assert.True(generator.LoadSequenceFromFile(WriteSequence(), true));
			MipiSequence sequence = generator.Sequence;

			Assert.Equal(new[] { 1e9, 10e6 }, new[] { sequence.HsFrequency, sequence.LpFrequency });
			Assert.Equal(new[] { "Init", "Long", "Short", "Lane" }, sequence.Blocks.Select(b => b.Name));
			Assert.Equal(new[] { 1, 2, 1, 1 }, sequence.LoopCounter);
			Assert.Equal(1, sequence.LoopTo);
			Assert.False(sequence.PureHs);
			// 22 LP states of 100 HS bits each.
			Assert.Equal(2200, sequence.Blocks[0].TotalLength);
			// Header 2C 09 00 with ECC 0x29, payload, CRC-16 0x6F91 low byte first.
			Assert.Equal(new byte[] { 0x2C, 0x09, 0x00, 0x29, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x91, 0x6F }, sequence.Blocks[1].Descriptions[0].Data);
			Assert.Equal(new byte[] { 0x05, 0x29, 0x00, 0x1C }, sequence.Blocks[2].Descriptions[0].Data);
			Assert.Equal(new byte[] { 0xAA, 0xBB, 0xCC, 0xCC }, sequence.Blocks[3].Descriptions[0].Data);
			Assert.Equal(1e9, generator.MipiTiming.HsFrequency);
		}

		// Job 2
		[Fact]
		public void Timings_MinimumAndDefaultForDataRatePatternParameterAnd8b9bCoding()
		{
			// At 1 Gb/s (UI 1 ns): HS-PREPARE 40 ns + 4 UI, HS-PREPARE + HS-ZERO 145 ns + 10 UI,
			// HS-TRAIL 60 ns + 4 UI, CLK-POST 60 ns + 52 UI.
			MipiTimings minimum = MipiPatternGenerator.CalculateMinimumTimings(1e9, 10e6);
			Assert.Equal(new[] { 44e-9, 111e-9, 64e-9, 112e-9 }, new[] { minimum.T_HsPrepare, minimum.T_HsZero, minimum.T_HsTrail, minimum.T_ClockPost }.Select(t => Math.Round(t, 15)));
			MipiTimings timings = MipiPatternGenerator.CalculateDefaultTimings(1e9, 10e6);
			Assert.Equal(new[] { 55e-9, 105e-9, 68e-9, 120e-9 }, new[] { timings.T_HsPrepare, timings.T_HsZero, timings.T_HsTrail, timings.T_ClockPost }.Select(t => Math.Round(t, 15)));

			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.SetTimings(timings);
			generator.CalculatePatternParameter(timings, false);
			InstrumentParameter parameter = generator.ParBertParameter;
			Assert.Equal(1e9, parameter.HsFrequency);
			// LP bits of the LP system: 500 MHz / 25 / 2 = 10 MHz.
			Assert.Equal(new[] { 500e6, 25 }, new[] { parameter.LpFrequency, parameter.LpBitMultiplicator });

			string coded = generator.Code89("0001110100000000");
			Assert.Equal("011000101" + "001100010", coded);
			Assert.Equal("0001110100000000", generator.Decode89(coded));
		}

		// A repeated HS pattern that starts at bit 4 of 00 FF wraps around to the whole pattern.
		[Fact]
		public void RepeatedHsPatternFromABit_WrapsToTheWholePattern()
		{
			MipiPatternGenerator generator = new MipiPatternGenerator();
			MipiTimings timings = MipiPatternGenerator.CalculateDefaultTimings(1e9, 10e6);
			generator.SetTimings(timings);
			generator.CalculatePatternParameter(timings, false);
			StringBuilder hs = new StringBuilder();
			typeof(MipiPatternGenerator).GetMethod("AddHsDataRepeated", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(generator, new object[] { new byte[] { 0x00, 0xFF }, 4, 24, new StringBuilder(), hs });
			Func<string, int, string> bits = (state, count) => string.Concat(Enumerable.Repeat(state, count));
			Assert.Equal(bits("10", 4) + bits("01", 8) + bits("10", 8) + bits("01", 4), hs.ToString());
		}

		// Job 3
		[Fact]
		public void AwgMode_LevelsTimingsImpairmentsSequenceUploadedStartedStoppedAndSettingsSaved()
		{
			string sequenceFile = WriteSequence();
			WriteAwgFiles(m_Dir);
			using (ScpiDeviceServer dev = M8195A())
			{
				VFAgM8195A awg;
				MipiPatternGenerator generator = AwgGenerator(dev, m_Dir, out awg);
				double progress = 0;
				generator.Progress += (sender, status) => progress = status.Progress;
				generator.Stop();
				generator.SetLevels("All", Levels(), false);
				generator.SetSyncByte("1D");
				Assert.True(generator.LoadSequenceFromFile(sequenceFile, false));
				generator.SetHsTransitionTime(50e-12);
				generator.SetSJAwg(false, "All", 0.1, 10e6);
				generator.SetRJAwg(false, "All", 0.01);
				generator.SetInterferenceAwg("All", MipiInterferenceE.HS, 0.05, 100e6);
				generator.SetIsi(Path.Combine(m_Dir, "Channel.s2p"), 1, 1);
				generator.SetDelay("Clock", 1e-9);
				generator.SetAwgTiming();
				Assert.False(generator.ApplyDelays());
				generator.StoreSequence("@Instrument");

				Assert.Equal(1, progress);
				Assert.Equal("FOUR", awg.QueryString(":INST:DACM?"));
				Assert.StartsWith("#", awg.QueryString(":STAB:DATA?"));
				for (int channel = 1; channel <= 4; channel++)
				{
					Assert.StartsWith("#3512", awg.QueryString(":TRAC" + channel + ":DATA?"));
					Assert.Equal("ON", awg.QueryString(":OUTP" + channel + "?"));
				}
				generator.Stop();

				generator.SaveSetting(Path.Combine(m_Dir, "Generator"));
				MipiPatternGenerator loaded = new MipiPatternGenerator();
				loaded.LoadSetting(Path.Combine(m_Dir, "Generator.mset"));
				Assert.Equal(sequenceFile, loaded.Setting.SequenceFileName);
				Assert.Equal(MipiModeE.SequenceFile, loaded.MipiTiming.Mode);
				Assert.Equal(1e9, loaded.MipiTiming.HsFrequency);
			}
		}

		// Two M8190A (clock, one data lane): the recalculated delays go onto their channels, the
		// clock 1 ns later than the data.
		[Fact]
		public void AwgMode_M8190ADelaysRecalculatedOnTheChannels()
		{
			using (ScpiDeviceServer clockDev = new ScpiDeviceServer("Keysight Technologies,M8190A,SN1,1.0", 0))
			using (ScpiDeviceServer dataDev = new ScpiDeviceServer("Keysight Technologies,M8190A,SN2,1.0", 0))
			{
				VFAgM8190A clock = new VFAgM8190A(), data = new VFAgM8190A();
				clock.Connect("TCPIP0::127.0.0.1::" + clockDev.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
				data.Connect("TCPIP0::127.0.0.1::" + dataDev.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
				MipiPatternGenerator generator = new MipiPatternGenerator();
				generator.BusLayout = OneLane();
				generator.SetInstruments(new IVFArb[] { clock, data }, false, new VFAgDso());
				generator.SetChannels(1);
				generator.SetDelay("Clock", 1e-9);

				Assert.True(generator.RecalculatAndSetM8195ADelays());
				Assert.Equal(new[] { 6e-9, 6e-9, 5e-9, 5e-9 }, new[] { clock.GetChannel(0), clock.GetChannel(1), data.GetChannel(0), data.GetChannel(1) }.Select(c => Math.Round(c.GetDelay(), 15)));
			}
		}

		// Continuous clock at 250 Mb/s (4 AWG bits per HS bit): 9 HS bits of LP11 leave the clock
		// lane as long as the data lane.
		[Fact]
		public void AwgMode_ContinuousClockLaneAsLongAsTheDataLane()
		{
			WriteAwgFiles(m_Dir);
			using (ScpiDeviceServer dev = M8195A())
			{
				VFAgM8195A awg;
				MipiPatternGenerator generator = AwgGenerator(dev, m_Dir, out awg);
				generator.CalculatePatternParameter(MipiPatternGenerator.CalculateDefaultTimings(250e6, 10e6), false);
				var lp = new[] { new StringBuilder(), new StringBuilder() }.ToList();
				var hs = new[] { new StringBuilder(), new StringBuilder() }.ToList();

				generator.AddLpHsState(MipiLpCodingE.Lp11, MipiChannelE.All, true, 9, lp, hs);
				Assert.Equal(new[] { 18, 18 }, hs.Select(h => h.Length));
			}
		}

		// Calibrated eSpike in AWG mode: the spike parameter is the one the calibration table
		// gives for the requested energy (x 0..300 against energy 0..30 at threshold 0).
		[Fact]
		public void AwgMode_CalibratedSpikeEnergy_ParameterTakenFromTheTable()
		{
			WriteAwgFiles(m_Dir);
			using (ScpiDeviceServer dev = M8195A())
			{
				VFAgM8195A awg;
				MipiPatternGenerator generator = AwgGenerator(dev, m_Dir, out awg);
				VFCalTable2dim table = new VFCalTable2dim("MipiESpike");
				table.AppendFirstColumn(0, new ArrayList(new double[] { 0, 300 }), new ArrayList(new double[] { 0, 30 }));
				table.AppendFurtherColumn(1, new ArrayList(new double[] { 0, 60 }));
				table.CopyToInitialCalTable();
				generator.SetCalibrationTable("Clock", MipiCalibrationTypeE.ESpike, new VFCalTable[] { table });

				generator.SetSpikeEnergy(10, 0, 15, true);
				Assert.Equal(150, generator.TransitionTime, 9);
			}
		}

		// Raw LP states for data lane 0 alone at 250 Mb/s (every HS bit sent four times), no
		// continuous clock: the clock lane's LP11 filler is as long as the data lane.
		[Fact]
		public void RawLpStatesOnADataLane_ClockLaneFillerAsLongAsTheDataLane()
		{
			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.SetChannels(1);
			generator.CalculatePatternParameter(MipiPatternGenerator.CalculateDefaultTimings(250e6, 10e6), false);
			Assert.Equal(4, generator.ParBertParameter.HsBitMultiplicator);
			var lp = new[] { new StringBuilder(), new StringBuilder() }.ToList();
			var hs = new[] { new StringBuilder(), new StringBuilder() }.ToList();

			typeof(MipiPatternGenerator).GetMethod("AddLpStates", BindingFlags.NonPublic | BindingFlags.Instance, null,
				new[] { typeof(string), typeof(MipiChannelE), typeof(bool), typeof(List<StringBuilder>), typeof(List<StringBuilder>) }, null)
				.Invoke(generator, new object[] { "11011000", MipiChannelE.Data0, false, lp, hs });
			Assert.Equal(hs[1].Length, hs[0].Length);
			Assert.Equal(lp[1].Length, lp[0].Length);
		}

		// Job 4
		[Fact]
		public void ParBertMode_SystemConnectedLevelsTimingsJitterSequenceUploadedStartedStopped()
		{
			string sequenceFile = WriteSequence();
			using (ScpiDeviceServer signalGenerator = new ScpiDeviceServer("Agilent Technologies, E4438C, SN9, C.05", 0))
			{
				MipiSystemConnectionInfo info = ParBertSystems();
				info.ClockSignalGeneratorAvailable = true;
				info.ClockSignalGenerator = "TCPIP0::127.0.0.1::" + signalGenerator.Port + "::SOCKET";
				MipiSystem system = new MipiSystem();
				system.Connect(info);
				system.SaveConnectionInfo(Path.Combine(m_Dir, "Connection.xml"));
				MipiSystem stored = new MipiSystem();
				stored.LoadConnectionInfo(Path.Combine(m_Dir, "Connection.xml"));
				Assert.Equal(info.LpDataBertSystem, stored.ConnectionInfo.LpDataBertSystem);

				MipiPatternGenerator generator = ParBertGenerator(system);
				generator.SetLevels("All", Levels(), false);
				Assert.True(generator.LoadSequenceFromFile(sequenceFile, false));
				generator.SetDelay("Clock", 1e-9);
				generator.SetParBertTiming();
				Assert.True(generator.UploadPattern());
				generator.SetSJThroughModulation(true, 0.2, 1e6);

				Assert.Equal(BertSystemStateE.RUNNing, system.HsDataSystem.GetState());
				Assert.Equal(new[] { 1e9, 500e6 }, new[] { system.HsDataSystem.GetFrequency(), system.LpDataSystem.GetFrequency() });
				Assert.Contains("\"HS_Long0\"", system.HsDataSystem.GetSequence());
				Assert.Contains("\"LP_Init0\"", system.LpDataSystem.GetSequence());
				Assert.Contains(":name: HS_DataIntro", system.HsDataSystem.GetSegment("HS_DataIntro"));
				Assert.Equal("ON", ((VFAgE4438C)system.ClockSignalGenerator).QueryString(":OUTPut:MODulation?"));
				generator.Stop();
				Assert.Equal(BertSystemStateE.FINished, system.HsDataSystem.GetState());
				system.Disconnect();
			}
		}

		// An upload whose worker fails (the AWG has gone from the network) reports the failure.
		[Fact]
		public void AwgMode_UploadToAwgGone_Fails()
		{
			WriteAwgFiles(m_Dir);
			VFAgM8195A awg;
			MipiPatternGenerator generator;
			using (ScpiDeviceServer dev = M8195A())
				generator = AwgGenerator(dev, m_Dir, out awg);
			Assert.False(generator.UploadPattern());
		}

		// PRBS on all HS channels without a switch: output 2 of the HS data ports is inverted, as
		// for the clock or data channels alone.
		[Fact]
		public void ParBertMode_PrbsOnAllChannelsWithoutSwitch_Output2Inverted()
		{
			MipiSystem system = new MipiSystem();
			system.Connect(ParBertSystems());
			MipiPatternGenerator generator = ParBertGenerator(system);
			generator.SetPrbs("All", true);
			Func<object, string, object> field = (o, name) => o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
			object setting = field(field(field(system.HsDataSystem, "m_PnP"), "m_System"), "Setting");
			object polarity;
			((Dictionary<string, object>)field(((IList)field(((IList)field(setting, "Children"))[0], "Children"))[1], "Values")).TryGetValue("OutputPolarity", out polarity);
			Assert.Equal("INV", polarity);
			system.Disconnect();
		}

		// A sequence that uses one block twice; each ParBERT segment is named after its entry's block.
		[Fact]
		public void ParBertMode_BlockUsedTwice_SegmentsNamedAfterTheEntrysBlock()
		{
			MipiSystem system = new MipiSystem();
			system.Connect(ParBertSystems());
			MipiPatternGenerator generator = ParBertGenerator(system);
			Assert.True(generator.LoadSequenceFromFile(Write("Twice.txt", "Blocks:\nStop: LP11N20;\nHs: C052900;\nSequence:\n1.Stop,1;\n2.Hs,1;\n3.Stop,1;\n"), false));
			generator.StoreSequence("@Instrument");
			Assert.Contains(":name: LP_Stop0", system.LpDataSystem.GetSegment("LP_Stop0"));
			system.Disconnect();
		}

		// A ULP exit block placed at another position than its block number: the wake-up loop is
		// set on its own sequence entry.
		[Fact]
		public void ParBertMode_UlpExitLoopedForTheWakeupTime()
		{
			MipiSystem system = new MipiSystem();
			system.Connect(ParBertSystems());
			MipiPatternGenerator generator = ParBertGenerator(system);
			MipiTimings timings = generator.MipiTiming;
			timings.T_Wakeup = 1e-3;
			generator.SetTimings(timings);
			Assert.True(generator.LoadSequenceFromFile(Write("Ulp.txt", "Blocks:\nExit: ULPExit;\nStop: LP11N20;\nSequence:\n1.Stop,1;\n2.Exit,1;\n"), false));
			generator.StoreSequence("@Instrument");
			// 1 ms at 1 Gb/s: 3906 loops of 256 bits.
			Assert.Contains("(LOOP3,0,3906,\"00\",(BLOCK,0,128,0,\"00\",(),\"LP_ClockExit\",0,0,\"LP_Exit0\",0,0))", system.LpDataSystem.GetSequence());
			system.Disconnect();
		}

		// Continuous HS on two busses, with the pattern lengths of a forced-init burst: the clock
		// of the busses loops in blocks as long as the data loop.
		[Fact]
		public void ParBertMode_TwoBussesContinuousHs_ClockLoopAsLongAsTheDataLoop()
		{
			MipiSystem system = new MipiSystem();
			system.Connect(ParBertSystems());
			MipiPatternGenerator generator = ParBertGenerator(system);
			system.ClockSystem.CreatePort(2, false);
			system.HsDataSystem.CreatePort(2, false);
			system.LpDataSystem.CreatePort(4, false);
			system.LpDataSystem.CreatePort(4, false);
			generator.BusLayout = new MipiBusLayout { Active = new[] { true, true }, NumberOfLanes = new[] { 1, 1 } };
			generator.SetChannels(2);
			generator.SetHsData("AA BB CC DD");
			MipiTimings timings = generator.MipiTiming;
			timings.Mode = MipiModeE.Forced_Init;
			generator.CalculatePatternParameter(timings, false);
			timings.Mode = MipiModeE.ContHs;
			generator.SetTimings(timings);
			generator.StoreSequence("@Instrument");
			Assert.Contains("(BLOCK,0,1024,0,\"00\",(),\"HS_Data0_Loop\"", system.HsDataSystem.GetSequence());
			Assert.Contains("(BLOCK,0,1024,0,\"00\",(),\"Clock_Loop\"", system.ClockSystem.GetSequence());
			system.Disconnect();
		}

		// No-burst sequence without HS data on one bus with its own clock system: the clock loop
		// block is as long as the first HS pattern, as on every other no-burst system.
		[Fact]
		public void ParBertMode_NoBurstWithoutHsData_ClockLoopAsLongAsTheHsPattern()
		{
			MipiSystem system = new MipiSystem();
			system.Connect(ParBertSystems());
			MipiPatternGenerator generator = ParBertGenerator(system);
			MipiTimings timings = generator.MipiTiming;
			timings.Mode = MipiModeE.Forced_Init;
			generator.CalculatePatternParameter(timings, false);
			timings.Mode = MipiModeE.NoBurst;
			generator.SetTimings(timings);
			typeof(MipiPatternGenerator).GetField("m_SendToInstrument", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(generator, true);
			typeof(MipiPatternGenerator).GetMethod("GenerateSequences", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(generator, null);
			int length = generator.ParBertParameter.HsPatternLength;
			Assert.True(length > 0);
			Assert.Contains("(BLOCK,0," + length + ",0,\"00\",(),\"Clock_Loop\"", system.ClockSystem.GetSequence());
			system.Disconnect();
		}

		// A 70 GHz clock system (the speed class a real one reports) without an HS data system:
		// the configuration is the 4-lane one.
		[Fact]
		public void ParBertMode_FastClockSystemWithoutHsDataSystem_Lane4()
		{
			VFAg81200 clock = new VFAg81200();
			typeof(VFAg81200).GetField("m_SpeedClass", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(clock, BertSpeedClassE.P70GHz);
			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.SetInstruments(clock, null, null, null, null, null, 1.0, false, null);
			Assert.Equal(MipiParBERTConfigE.Lane_4, generator.Configuration);
		}

		// Two busses: the one active bus is found ahead of an inactive one; with two active
		// busses the calibration tables load and calibrated levels are set on each bus.
		[Fact]
		public void TwoBusses_ActiveBusFoundAndCalibrationLoaded()
		{
			MipiBusLayout layout = new MipiBusLayout();
			layout.Parse("2,2n");
			int bus, lane;
			layout.GetBusChannelIndex("Data1", out bus, out lane);
			Assert.Equal(new[] { 0, 1 }, new[] { bus, lane });
			Assert.Equal(3, layout.GetCalibrationIndex("Data1"));

			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.BusLayout = new MipiBusLayout { Active = new[] { true, true }, NumberOfLanes = new[] { 1, 1 } };
			generator.SetChannels(2);
			generator.LoadCalibrationData(m_Dir);
			generator.SetLevels("Clock", Levels(), true);
			generator.SetLevels("Data1", Levels(), true);
		}

		// Job 5
		[Fact]
		public void CalibrationTables_LoadedFromFolderCorrectTheLevels()
		{
			string calibrationFolder = Path.Combine(m_Dir, "Calibration");
			Directory.CreateDirectory(calibrationFolder);
			WriteAwgFiles(calibrationFolder);
			string sequenceFile = Write("Hs.txt", "Blocks:\nHs: C052900, C052900, C052900;\nSequence:\n1.Hs,1;\n");
			using (ScpiDeviceServer dev = M8195A())
			{
				Func<bool, int> clockSwing = useCalibration =>
				{
					VFAgM8195A awg;
					MipiPatternGenerator generator = AwgGenerator(dev, calibrationFolder, out awg);
					generator.SetLevels("All", Levels(), useCalibration);
					generator.LoadSequenceFromFile(sequenceFile, false);
					generator.SetAwgTiming();
					generator.StoreSequence("@Instrument");
					return Swing(awg.QueryString(":TRAC1:DATA?"));
				};
				int uncalibrated = clockSwing(false);
				// The clock outputs deliver half the programmed differential amplitude.
				foreach (string output in new[] { "m1g1", "m1g2" })
				{
					VFCalTable1dim table = new VFCalTable1dim("DiffAmplitudeCalibrationHs" + output);
					table.Append(1, 0.5);
					table.Append(0, 0);
					Assert.True(table.ExportToTextFile(Path.Combine(calibrationFolder, table.Name + ".txt")));
				}
				Assert.InRange(clockSwing(true), 2 * uncalibrated - 2, 2 * uncalibrated + 2);
				Assert.Equal(uncalibrated, clockSwing(false));
			}
		}

		[Theory]
		[InlineData(null, "not found")]
		[InlineData("Blocks:\nA: XYZ;\nSequence:\n1.A,1;\n", "invalid block description was found (\"XYZ\")")]
		[InlineData("Blocks:\nA: LP11;\nSequence:\n1.B,1;\n", "Sequence block definition not found")]
		[InlineData("Blocks:\nA: LP11;\nSequence:\n1.A;\n", "Sequence block incomplete")]
		[InlineData("Blocks:\nA: LP11;\nSequence:\nLoop 1,2;\n1.A,1;\n", "Syntax Error in Loop definition")]
		[InlineData("Blocks:\nA: LPDx11;\nSequence:\n1.A,1;\n", "Invalid channel for lpStates selected in LPDx11")]
		[InlineData("Blocks:\nA: C2C\"missing.txt\";\nSequence:\n1.A,1;\n", "because it does not exist")]
		[InlineData("Blocks:\nA: LP11, ULPExit;\nSequence:\n1.A,1;\n", "ULP Exit is not allowed to be combined")]
		public void MalformedSequenceFile_IsRefusedWithTheReason(string text, string reason)
		{
			string file = text == null ? Path.Combine(m_Dir, "None.txt") : Write("Bad.txt", text);
			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.BusLayout = OneLane();
			Assert.Contains(reason, Assert.ThrowsAny<Exception>(() => generator.LoadSequenceFromFile(file, false)).Message);
		}

		[Fact]
		public void DataRate_BelowParBertRangeIsMultipliedAndZeroIsRefused()
		{
			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.CalculatePatternParameter(MipiPatternGenerator.CalculateDefaultTimings(200e6, 10e6), false);
			// 200 Mb/s runs at 800 MHz with every bit sent four times.
			Assert.Equal(800e6, generator.ParBertParameter.HsFrequency);
			Assert.Equal(4, generator.ParBertParameter.HsBitMultiplicator);

			MipiTimings timings = MipiPatternGenerator.CalculateDefaultTimings(1e9, 10e6);
			timings.HsFrequency = 0;
			Assert.Contains("Invalid HS Frequency", Assert.ThrowsAny<Exception>(() => generator.CalculatePatternParameter(timings, false)).Message);
		}

		[Fact]
		public void UnknownChannel_IsRefused()
		{
			MipiPatternGenerator generator = new MipiPatternGenerator();
			Assert.Equal("Set Delay for Lane7 not implemented.", Assert.ThrowsAny<Exception>(() => generator.SetDelay("Lane7", 1e-9)).Message);
			Assert.Equal("Invalid channel name: Lane7", Assert.ThrowsAny<Exception>(() => OneLane().GetCalibrationIndex("Lane7")).Message);
		}

		[Theory]
		[InlineData(false, "00011101", "00101111")]
		[InlineData(true, "10111000", "11110100")]
		public void HsDisturbance_HexPatternsStoredAsBitsInWireOrder(bool lsbFirst, string init, string exit)
		{
			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.LsbFirst = lsbFirst;
			generator.SetHsDisturbance("Data0", "0x1D", "0x2F");
			Assert.Equal(new[] { init, exit }, new[] { generator.Setting.InitDisturbance, generator.Setting.ExitDisturbance });
		}

		// Settings saved by the program load again; a file holding another type is refused.
		[Fact]
		public void SettingsFiles_SavedOnesLoadOthersAreRefused()
		{
			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.SetSyncByte("1D");
			generator.SaveSetting(Path.Combine(m_Dir, "Generator"));
			MipiPatternGenerator loaded = new MipiPatternGenerator();
			loaded.LoadSetting(Path.Combine(m_Dir, "Generator.mset"));
			Assert.Equal(generator.Setting.SyncByte, loaded.Setting.SyncByte);
			MipiSystem system = new MipiSystem();
			system.SaveConnectionInfo(Path.Combine(m_Dir, "Connection.xml"));
			system.LoadConnectionInfo(Path.Combine(m_Dir, "Connection.xml"));

			string other = Write("Other.xml", "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body>"
				+ "<a1:Version id=\"ref-1\" xmlns:a1=\"http://schemas.microsoft.com/clr/ns/System\"><_Major>1</_Major><_Minor>2</_Minor><_Build>-1</_Build><_Revision>-1</_Revision></a1:Version>"
				+ "</SOAP-ENV:Body></SOAP-ENV:Envelope>");
			Assert.Contains("System.Version", Assert.Throws<VFException>(() => loaded.LoadSetting(other)).Message);
			Assert.Throws<System.Runtime.Serialization.SerializationException>(() => system.LoadConnectionInfo(other));
		}

		[Fact]
		public void CPhySequenceFile_ReadIntoDataSequence()
		{
			string file = Write("CPhy.xml", "<?xml version=\"1.0\"?>\n<DataSequence>\n  <HsFrequency>2.5E9</HsFrequency>\n"
				+ "  <BlockNumber><int>0</int><int>1</int></BlockNumber>\n  <Blocks>\n"
				+ "    <DataBlock><Name>Init</Name><Descriptions><DataBlockDescription><DescriptionType>LP111</DescriptionType><Number>100</Number></DataBlockDescription></Descriptions></DataBlock>\n"
				+ "    <DataBlock><Name>Data</Name><Descriptions><DataBlockDescription><DescriptionType>HS0</DescriptionType><Number>1</Number><Data>0123401234</Data></DataBlockDescription></Descriptions></DataBlock>\n"
				+ "  </Blocks>\n  <Loops><Loop><Count>1</Count></Loop><Loop><Count>5</Count></Loop></Loops>\n  <LoopTo>1</LoopTo>\n  <LpFrequency>1E7</LpFrequency>\n</DataSequence>\n");
			DataSequence sequence = new PatternParser(3).ReadSequence(file);
			Assert.Equal(new[] { 2.5e9, 10e6 }, new[] { sequence.HsFrequency, sequence.LpFrequency });
			Assert.Equal(new[] { "Init", "Data" }, sequence.Blocks.Select(b => b.Name));
			Assert.Equal(CPhyDataTypeE.LP111, sequence.Blocks[0].Descriptions[0].DescriptionType);
			Assert.Equal("0123401234", sequence.Blocks[1].Descriptions[0].Data);
			Assert.Equal(new long[] { 1, 5 }, sequence.Loops.Select(l => l.Count));
			Assert.Equal(1, sequence.LoopTo);
		}
	}
}
