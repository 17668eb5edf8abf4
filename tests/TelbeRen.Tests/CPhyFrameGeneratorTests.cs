/*
 * Drives the C-PHY frame generator and its editors and checks what they leave behind. Most tests
 * build a CPhyFrameGenerator and give it an M8000 connected to a local SCPI device server, an
 * M8195A with a plug-in host environment, or no instrument at all. Results are then read back from
 * pattern files in Documents, from SCPI queries naming the 'CPHY1' editor instance, or from the
 * host model's property proxies. Documents() changes USERPROFILE for the whole process. The class
 * therefore sits in a named xUnit collection, and tests in that collection do not run in parallel
 * with each other.
 */
using System;
using System.IO;
using System.Linq;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Mipi.CPhy;
using ScpiDevice;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Parts 017 and 018: the C-PHY frame generator and its editors, over SCPI on the device
	/// stand-in and as the host's plug-in on the host API stand-in.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class CPhyFrameGeneratorTests
	{
		/// <summary>
		/// Init block: LP111 three times, LP001 twice; loop block (played twice): HS data, LP000.
		/// </summary>
		private const string Sequence = "<DataSequence><HsFrequency>2.5E9</HsFrequency>"
			+ "<BlockNumber><int>0</int><int>1</int></BlockNumber><Blocks>"
			+ "<DataBlock><Name>Init</Name><Descriptions>"
			+ "<DataBlockDescription><DescriptionType>LP111</DescriptionType><Number>3</Number></DataBlockDescription>"
			+ "<DataBlockDescription><DescriptionType>LP001</DescriptionType><Number>2</Number></DataBlockDescription>"
			+ "</Descriptions></DataBlock><DataBlock><Name>Loop</Name><Descriptions>"
			+ "<DataBlockDescription><DescriptionType>HS0</DescriptionType><Data>01234</Data></DataBlockDescription>"
			+ "<DataBlockDescription><DescriptionType>LP000</DescriptionType><Number>1</Number></DataBlockDescription>"
			+ "</Descriptions></DataBlock></Blocks><Loops><Loop><Count>1</Count></Loop><Loop><Count>2</Count></Loop></Loops>"
			+ "<LoopTo>1</LoopTo><LpFrequency>1E7</LpFrequency></DataSequence>";

		/// <summary>
		/// A folder standing for %USERPROFILE%, with the Documents folder the patterns go to.
		/// </summary>
		private static string Documents()
		{
			// The profile folder is fixed, not unique, so every test that calls this shares the
			// same Documents folder and overwrites the pattern files there.
			string profile = Path.Combine(Path.GetTempPath(), "CPhyProfile");
			// This sets the variable for the whole process, so the generator resolves Documents
			// under the temp profile instead of the real user's.
			Environment.SetEnvironmentVariable("USERPROFILE", profile);
			return Directory.CreateDirectory(Path.Combine(profile, "Documents")).FullName;
		}

		private static string WriteFile(string text)
		{
			// GetTempFileName creates an empty file with a unique name, so each call gets its own
			// sequence file.
			string file = Path.GetTempFileName();
			File.WriteAllText(file, text);
			return file;
		}

		private static CPhyLevels Levels()
		{
			CPhyLevels levels = new CPhyLevels();
			// Lane Data1 has no calibration table, so its wire 2 mid level goes out unchanged as
			// the seventh argument, 0.31 (see the levels test).
			levels.SetLevels(1.2, 0.0, 0.4, 0.3, 0.2, 0.41, 0.31, 0.21, 0.42, 0.32, 0.22, 50, 1e6);
			return levels;
		}

		/// <summary>
		/// An M8000 on the device stand-in, with a C-PHY editor instance whose frames are generated.
		/// </summary>
		private static VFAgM8000JBert M8000(ScpiDeviceServer dev)
		{
			// The catalog and run-program entries must exist before connecting, because every
			// Query names the editor instance 'CPHY1'.
			dev.Configure(":PLUG:CPHY:CAT 'CPHY1'");
			dev.Configure(":PLUG:CPHY:RUN:PROG 'CPHY1',1");
			VFAgM8000JBert m8000 = new VFAgM8000JBert { Offline = false };
			m8000.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, false);
			return m8000;
		}

		private static string Query(VFAgM8000 m8000, string header)
		{
			// The reply's line ending is trimmed so it can be compared with a plain string.
			return m8000.QueryString(header + "? 'CPHY1'").Trim();
		}

		// Job 1
		[Fact]
		public void Sequence_FileReadAndTurnedIntoInitAndLoopPatterns()
		{
			string documents = Documents();
			CPhyFrameGenerator generator = new CPhyFrameGenerator();
			// The cast picks the M8000 overload; with no instrument, only the file work is
			// exercised.
			generator.SetInstruments((VFAgM8000)null, null, null, null);
			Assert.True(generator.LoadSequenceFromFile(WriteFile(Sequence), true));
			Assert.Equal(CPhyDataTypeE.LP001, generator.Sequence.Blocks[0].Descriptions[1].DescriptionType);
			Assert.Equal(2, generator.Sequence.Loops[1].Count);
			Assert.Equal(2.5e9, generator.CPhyTiming.HsFrequency);
			Assert.Equal(1e7, generator.CPhyTiming.LpFrequency);

			generator.StoreSequence();
			// The init block becomes one character per LP state: LP111 three times gives HHH and
			// LP001 twice gives CC.
			Assert.Equal("HHHCC", File.ReadAllText(Path.Combine(documents, "VFCPhyPatternInit.ptrn")));
			// The loop block is HS data 01234 followed by LP000 (L), and it is written twice
			// because its loop count is 2.
			Assert.Equal("01234L01234L", File.ReadAllText(Path.Combine(documents, "VFCPhyPatternLoop.ptrn")));
		}

		// Job 2
		[Fact]
		public void Timings_MinimumAndDefaultForASymbolRateSavedAndLoaded()
		{
			CPhyTimings minimum = CPhyFrameGenerator.CalculateMinimumTimings(2.5e9, 1e7);
			CPhyTimings timings = CPhyFrameGenerator.CalculateDefaultTimings(2.5e9, 1e7);
			// Each default timing must be at least the minimum for the same HS and LP rates.
			Assert.True(minimum.T_3Prepare <= timings.T_3Prepare && minimum.T_HsExit <= timings.T_HsExit && minimum.T_Request <= timings.T_Request);
			Assert.Equal(7, minimum.T_3PreBegin);
			Assert.Equal(5e-8, timings.T_Lpx);

			string file = Path.GetTempFileName();
			timings.Save(file);
			CPhyTimings loaded = new CPhyTimings();
			loaded.Load(file);
			// A save followed by a load must give back equal timings.
			Assert.Equal(timings, loaded);
		}

		// Job 3
		[Fact]
		public void ScpiEditor_SetsUpStoresSequenceStartsStopsAndAligns()
		{
			Documents();
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8020A,SN1,1.0", 0))
			{
				VFAgM8000JBert m8000 = M8000(dev);
				CPhyFrameGenerator generator = new CPhyFrameGenerator();
				generator.SetInstruments(m8000, null, null, null);
				generator.SetLevels("Data0", Levels(), false);
				generator.SetHsDataRate(2.5e9);
				generator.SetFrequency();
				generator.SetSJitter(false, 0.1, 1e6);
				generator.SetISI("a.s4p", "b.s4p", "c.s4p");
				generator.SetSkewB(1e-11);
				// Wire B is addressed as WIRE2, as it is for the ISI and e-Spike commands further
				// down.
				Assert.Equal("1E-11", Query(m8000, ":PLUG:CPHY:IMP:SKEW:WIRE2"));
				Assert.True(generator.LoadSequenceFromFile(WriteFile(Sequence), false));
				generator.StoreSequence();
				Assert.True(generator.Start(false, CPhyStartTriggerE.LPL));
				Assert.True(generator.Stop());
				Assert.True(generator.AdjustAlignment(1e-9, 2e-10));
				double delay, skew;
				generator.GetAlignment(out delay, out skew);

				Assert.Equal("0.31", Query(m8000, ":PLUG:CPHY:HSM:VOLT:WIRE2:MID"));
				// The termination voltage is compared numerically, because its text form may
				// differ from "0.31".
				Assert.Equal(0.31, double.Parse(Query(m8000, ":PLUG:CPHY:HSM:TERM:VOLT")), 9);
				Assert.Equal("2500000000", Query(m8000, ":PLUG:CPHY:HSM:SYMR"));
				// 15 GHz is six times the 2.5 GHz symbol rate.
				Assert.Equal("15000000000", Query(m8000, ":PLUG:CPHY:LINK:SAMP"));
				// The jitter amplitude is given in UI: 0.1 × (1 / 2.5e9 s = 400 ps) = 40 ps =
				// 4e-11 s.
				Assert.Equal(4e-11, double.Parse(Query(m8000, ":PLUG:CPHY:IMP:JIT:SIN:AMP")), 15);
				Assert.Equal("\"c.s4p\"", Query(m8000, ":PLUG:CPHY:ISI:PATH:WIRE3"));
				// Only the file name is sent, quoted, not the full Documents path.
				Assert.Equal("\"VFCPhyPatternInit.ptrn\"", Query(m8000, ":PLUG:CPHY:PATT:INIT:PATH"));
				Assert.Equal("PATT", Query(m8000, ":PLUG:CPHY:PATT:LOOP:TYPE"));
				Assert.Equal("IMM", Query(m8000, ":PLUG:CPHY:LINK:STAM"));
				// Wire 1 skew is the aligned delay plus skew: 1e-9 + 2e-10 = 1.2e-9 s.
				Assert.Equal(1.2e-9, double.Parse(Query(m8000, ":PLUG:CPHY:IMP:SKEW:WIRE1")), 15);
				Assert.Equal(1e-9 + 2e-10, delay + skew);
			}
		}

		// Job 4
		[Fact]
		public void PlugInEditor_AttachedPropertiesSetAndStartedInTheHost()
		{
			PluginEnvironment host = new PluginEnvironment(Path.Combine(Path.GetTempPath(), "CPhyHost"));
			// The host must know the plug-in kind before the generator can find its model, or it
			// is not attached (see the editor test below).
			host.PluginAdministration.RegisterPluginKind("C-Phy Frame Generator", typeof(FrameGeneratorModel), null);
			CPhyFrameGenerator generator = new CPhyFrameGenerator();
			generator.SetInstruments(new VFAgM8195A { Offline = false }, null, null);
			generator.SetPlugInEnvironment(host);
			generator.SetLevels("Data0", Levels(), false);
			generator.SetTimings(CPhyFrameGenerator.CalculateDefaultTimings(2.5e9, 1e7));
			generator.ApplyTimingsToInstrument();
			generator.DeskewAWGs();
			Assert.True(generator.Start(false, CPhyStartTriggerE.LPH));

			IPluginModel model = host.PluginAdministration.GetPluginModel("C-Phy Frame Generator", "CTSMODEL1");
			Assert.Equal(RunStatus.Running, ((IRunnable)model).RunStatus);
			IPropertyProxyProvider properties = ((IHasPublicStateCore)model).PublicStateCore.PropertyProxies;
			// Through the host, wire B's HS mid level shows the same 0.31 that SCPI reads on
			// WIRE2.
			Assert.Equal(0.31, properties.GetPropertyProxiesByFullName("HighSpeedMidLevelPHY_B$").Single().Value);
			Assert.Equal("3444443", properties.GetPropertyProxiesByFullName("TxHsSyncWord$").Single().Value);
			Assert.Equal(StartupMode.OnStart, properties.GetPropertyProxiesByFullName("StartupMode$").Single().Value);
		}

		// 1234.5 MSps has no multiple in 10 MHz steps up to 16.25 GHz: the AWG keeps the default sample rate.
		[Fact]
		public void ScpiEditor_SymbolRateWithoutAMultipleKeepsTheDefaultSampleRate()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8020A,SN1,1.0", 0))
			{
				VFAgM8000JBert m8000 = M8000(dev);
				CPhyFrameGenerator generator = new CPhyFrameGenerator();
				generator.SetInstruments(m8000, null, null, null);
				generator.SetHsDataRate(1.2345e9);
				generator.SetFrequency();
				// No multiple of 1.2345 GHz on a 10 MHz grid is at or below 16.25 GHz, so the
				// sample rate stays at 16.25 GHz.
				Assert.Equal("16250000000", Query(m8000, ":PLUG:CPHY:LINK:SAMP"));
			}
		}

		// A full path (backslashes, as the user enters it) is copied to Documents under its file name and given to the editor.
		[Fact]
		public void ScpiEditor_IsiFileGivenByFullPathCopiedToDocumentsAndSent()
		{
			string documents = Documents();
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "CPhySParams")).FullName;
			File.WriteAllText(Path.Combine(folder, "Board.s6p"), "! six port");
			// Backslashes make the path look the way the user enters it. The query below expects
			// exactly this text, quoted.
			string file = Path.Combine(folder, "Board.s6p").Replace('/', '\\');
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8020A,SN1,1.0", 0))
			{
				VFAgM8000JBert m8000 = M8000(dev);
				CPhyFrameGenerator generator = new CPhyFrameGenerator();
				generator.SetInstruments(m8000, null, null, null);
				Assert.True(generator.SetISI(file));
				// The copy keeps its file name and content.
				Assert.Equal("! six port", File.ReadAllText(Path.Combine(documents, "Board.s6p")));
				Assert.Equal("\"" + file + "\"", Query(m8000, ":PLUG:CPHY:ISI:PATH"));
			}
		}

		[Fact]
		public void Sequence_MalformedFileAndPrbsInTheInitBlockAreRefused()
		{
			CPhyFrameGenerator generator = new CPhyFrameGenerator();
			generator.SetInstruments((VFAgM8000)null, null, null, null);
			// A truncated document throws instead of making the load return false.
			Assert.Throws<InvalidOperationException>(() => generator.LoadSequenceFromFile(WriteFile("<DataSequence><LoopTo>x"), false));

			Assert.True(generator.LoadSequenceFromFile(WriteFile(Sequence.Replace("LP111", "PRBS9")), false));
			// Loading accepts PRBS in the init block; only StoreSequence refuses it, with exactly
			// this message text.
			Assert.Equal("can's use PRBS in init block", Assert.Throws<Exception>(() => generator.StoreSequence()).Message);
		}

		[Fact]
		public void Levels_IsiScaleOutOfRangeClippedAndUncalibratedChannelSentAsGiven()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8020A,SN1,1.0", 0))
			{
				VFAgM8000JBert m8000 = M8000(dev);
				CPhyFrameGenerator generator = new CPhyFrameGenerator();
				generator.SetInstruments(m8000, null, null, null);
				generator.SetISIScaling(false, 12);
				// A scale of 12 is sent as 10.
				Assert.Equal("10", Query(m8000, ":PLUG:CPHY:ISI:SCALE"));

				// The calibration tables are created before one of them is replaced.
				generator.InitCalTables();
				VFCalTable1dim table = new VFCalTable1dim("HSLevelCalibrationB0") { MonotonyX = MonotonyType.Increasing, MonotonyY = MonotonyType.Increasing };
				// Output is input + 0.1, so driving 0.31 needs 0.31 − 0.1 = 0.21 at the input,
				// which is what the query reads back.
				table.Append(0.0, 0.1);
				table.Append(1.0, 1.1);
				table.CopyToInitialCalTable();
				generator.SetCalibrationTable("Data0", CPhyCalibrationTypeE.HSLevelB, table);
				generator.SetLevels("Data0", Levels(), true);
				Assert.Equal(0.21, double.Parse(Query(m8000, ":PLUG:CPHY:HSM:VOLT:WIRE2:MID")), 9);
				// Data1 has no table, so its level goes out uncalibrated.
				generator.SetLevels("Data1", Levels(), true);
				Assert.Equal("0.31", Query(m8000, ":PLUG:CPHY:HSM:VOLT:WIRE2:MID"));
			}
		}

		[Fact]
		public void Editor_NotAttachedWithoutThePlugInInTheHostOrAnEnvironment()
		{
			PlugInCPhyEditor editor = new PlugInCPhyEditor { Offline = false };
			editor.SetM8000StateCore(new PluginEnvironment(Path.Combine(Path.GetTempPath(), "CPhyHost")), "C-PHY Editor 1");
			// A fresh host has no C-Phy Frame Generator kind registered, so Attach reports that
			// message.
			Assert.Contains("C-Phy Frame Generator is not registered", editor.Attach().ListAllMessages());

			CPhyFrameGenerator generator = new CPhyFrameGenerator();
			generator.SetInstruments(new VFAgM8195A { Offline = false }, null, null);
			// Without a plug-in environment, alignment returns false instead of throwing.
			Assert.False(generator.AdjustAlignment(1e-9, 0));
		}

		// Offline in the host, the start trigger does nothing, as the settings do.
		[Fact]
		public void PlugInEditor_OfflineStartTriggerDoesNothing()
		{
			PluginEnvironment host = new PluginEnvironment(Path.Combine(Path.GetTempPath(), "CPhyHost"));
			CPhyFrameGenerator generator = new CPhyFrameGenerator();
			generator.SetInstruments(new VFAgM8195A(), null, null);
			generator.SetPlugInEnvironment(host);
			generator.SetHsDataRate(2.5e9);
			// The test has no assertion: it passes as long as the start trigger on an offline
			// instrument does not throw.
			generator.SendAWGStartTrigger();
		}

		[Fact]
		public void ScpiEditor_NumbersSentWithADecimalPointUnderACommaCulture()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8020A,SN1,1.0", 0))
			{
				VFAgM8000JBert m8000 = M8000(dev);
				CPhyEditor editor = new CPhyEditor();
				editor.SetM8000(m8000);
				// The calls run under a comma decimal culture, yet the values read back use a
				// decimal point and plain or E notation.
				TestUi.InCommaCulture(() =>
				{
					editor.SetHsHighLevel(CPhyLineE.All, 0.4);
					editor.SetSJ(0.05, 1.5e6);
					editor.SetESpikeArea(CPhyLineE.B, 2.5e-12);
				});
				// The All line's high level reads back on WIRE3.
				Assert.Equal("0.4", Query(m8000, ":PLUG:CPHY:HSM:VOLT:WIRE3:HIGH"));
				Assert.Equal("0.05", Query(m8000, ":PLUG:CPHY:IMP:JIT:SIN:AMP"));
				Assert.Equal("1500000", Query(m8000, ":PLUG:CPHY:IMP:JIT:SIN:FREQ"));
				// Line B's e-Spike area goes to WIRE2.
				Assert.Equal("2.5E-12", Query(m8000, ":PLUG:CPHY:ESP:AREA:WIRE2"));
			}
		}
	}
}
