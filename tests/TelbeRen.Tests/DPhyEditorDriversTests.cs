/*
 * Checks the D-PHY editor drivers three ways: the SCPI driver talking to an instrument session
 * opened on a local SCPI device server, the host plug-in driver bound to a plug-in environment,
 * and the direct driver created by reflection. Each test builds its own device or environment
 * through the helpers below, drives the editor through its public setters, then reads the effect
 * back, either as SCPI queries or as property values read from the plug-in. The plug-in tests
 * share one temporary folder, which Dispose removes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Presentation.Shell;
using ScpiDevice;
using TelbeRen.DPhyEditor.DPhy;
using TelbeRen.ValiFrame.Instruments;
using Xunit;
using ScpiDPhyEditor = TelbeRen.ValiFrame.Instruments.DPhyEditor;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 024: the D-PHY editor drivers: over SCPI through the M8000 (on the SCPI device
	/// stand-in), in the host (the 004 plug-in on the host API stand-in) and directly on the 025
	/// pattern generator.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class DPhyEditorDriversTests : IDisposable
	{
		/// <summary>
		/// Takes the plug-in module's menu registrations and drops them, because these tests only
		/// need the module initialised.
		/// </summary>
		private class Menu : IMenuService
		{
			public void RegisterViewOpenMenu(MenuEntry menuEntry, OpenViewArgs openViewArgs) { }

			public void RegisterViewOpenValidation(string viewModelName, ViewOpenValidation validation) { }
		}

		/// <summary>
		/// A new GUID per test-class instance, so runs never share a plug-in environment folder.
		/// </summary>
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "DPhyDrivers" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(m_Dir))
				Directory.Delete(m_Dir, true);
		}

		private static ScpiDeviceServer Bert()
		{
			ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8020A,SN1,1.0", 0);
			// Lists two editor instances on the device; the queries below always address 'DPhy1',
			// so the driver's commands are expected to land there.
			dev.Configure(":PLUG:DPHY:CAT 'DPhy1','DPhy2'");
			return dev;
		}

		private static VFAgM8000 M8000(ScpiDeviceServer dev)
		{
			VFAgM8000 m8000 = new VFAgM8000 { Offline = false };
			m8000.Connect(AgDrivers.Address(dev), TimeSpan.FromSeconds(5), true, false);
			return m8000;
		}

		private static string Query(VFAgM8000 m8000, string header)
		{
			return m8000.QueryString(header + "? 'DPhy1'").Trim();
		}

		private static MipiLevels Levels()
		{
			return new MipiLevels { V_OHp = 1.1, V_OLp = 0.05, V_ODp = 0.2, V_CMTXp = 0.25 };
		}

		private PlugInDPhyEditor PlugIn()
		{
			PluginEnvironment host = new PluginEnvironment(m_Dir);
			new DPhyPlugInModule(host, new Menu()).Initialize();
			PlugInDPhyEditor editor = new PlugInDPhyEditor();
			editor.SetM8000StateCore(host, "CTS D-PHY Editor 1");
			return editor;
		}

		private static object Read(PlugInDPhyEditor editor, string group, string name)
		{
			ICommandGetProperty cmd;
			editor.GetPropertyValues(out cmd, new PropertyReading(null, null, group, name, PropertyReadingType.Value));
			// The reply's first query-set entry carries the single value asked for.
			return ((PropertySetting)cmd.QuerySet[0]).Value;
		}

		// Job: plug-in entry, bind, levels, rates, jitter, pattern, apply, start over SCPI
		[Fact]
		public void ScpiEditor_LoadedBoundToTheM8000SendsLevelsRatesJitterPatternAppliesAndStarts()
		{
			using (ScpiDeviceServer dev = Bert())
			{
				VFAgM8000 m8000 = M8000(dev);
				ScpiDPhyEditor editor = (ScpiDPhyEditor)AgDrivers.Create("TelbeRen.ValiFrame.Instruments.DPhyEditor.dll");
				editor.SetM8000(m8000);
				Assert.True(editor.Connected);
				// Inside a transaction settings are held back: the data-rate query still answers
				// "0" until EndTransaction sends the batch.
				editor.StartTransaction();
				editor.SetLevels("data0", Levels(), true);
				editor.SetHsDataRate(1.5e9);
				Assert.Equal("0", Query(m8000, ":PLUG:DPHY:HSM:DAT"));
				editor.EndTransaction();
				editor.SetLpDataRate(1e7);
				editor.EnableSJ(true);
				editor.SetSJChannel("Clock");
				editor.SetSJ(0.1, 2e6);
				editor.SetPatternMode(MipiModeE.dphBurstContinuous);
				Assert.True(editor.Apply());
				editor.Start();

				// Traces each setter to its header, e.g. "data0" becomes dphLaneData0, V_OHp 1.1
				// becomes LPMode:HIGH, V_CMTXp 0.25 becomes the HS offset, 1.5e9 is sent as
				// 1500000000, and SetSJ(0.1, 2e6) gives amplitude 0.1 and frequency 2000000.
				Assert.Equal(new[] { "dphLaneData0", "1.1", "0.25", "1", "1500000000", "10000000", "1", "dphLaneClock", "0.1", "2000000", "BCHC", "0" },
					new[] { "LEVELs:LANe", "LEVELs:LPMode:HIGH", "LEVELs:HSMode:OFFSet", "LEVELs:CALibrated", "HSMode:DATarate", "LPMode:DATarate",
						"SJitter:ENABled", "SJitter:LANe", "SJitter:AMPlitude", "SJitter:FREQuency", "PATTern:MODe", "DIAGnostic:PATTern:STMode" }.Select(h => Query(m8000, ":PLUG:DPHY:" + h)));
				// Both queries name 'DPhy1', showing Apply and Start were sent to that instance.
				Assert.Equal(new[] { "'DPhy1'", "'DPhy1'" }, new[] { m8000.QueryString(":PLUG:DPHY:APPL?").Trim(), m8000.QueryString(":PLUG:DPHY:STAR?").Trim() });
			}
		}

		[Fact]
		public void ScpiEditor_StateFollowsTheRunAndApplyFailsWhenTheRunEndsWithoutFinished()
		{
			using (ScpiDeviceServer dev = Bert())
			{
				ScpiDPhyEditor editor = new ScpiDPhyEditor();
				Assert.Equal(DPhyRunStateE.Stopped, editor.State);
				editor.SetM8000(M8000(dev));
				dev.Configure(":PLUG:DPHY:RUN:STAT 'DPhy1',1");
				Assert.Equal(DPhyRunStateE.Running, editor.State);

				// Apply blocks while the run state is Running, so it runs on a task; after 500 ms
				// it must still be waiting.
				Task<bool> apply = Task.Run(() => editor.Apply());
				Thread.Sleep(500);
				Assert.False(apply.IsCompleted);
				// A message followed by state 0 ends the run without it finishing, which makes the
				// waiting Apply return false.
				dev.Configure(":PLUG:DPHY:RUN:MESS 'DPhy1',\"Sequence too long\"");
				dev.Configure(":PLUG:DPHY:RUN:STAT 'DPhy1',0");
				Assert.True(apply.Wait(10000));
				Assert.False(apply.Result);
			}
		}

		// A reply with tables of different dimensions comes back as the last table's kind; the other table's slot stays empty.
		[Fact]
		public void ScpiEditor_CalibrationReplyWithTablesOfDifferentDimensionsIsRead()
		{
			using (ScpiDeviceServer dev = Bert())
			{
				ScpiDPhyEditor editor = new ScpiDPhyEditor();
				editor.SetM8000(M8000(dev));
				VFCalTable0dim offset = new VFCalTable0dim("Offset");
				offset.Append(0.01);
				VFCalTable1dim swing = new VFCalTable1dim("Swing");
				swing.Append(0.2, 0.21);
				swing.Append(0.4, 0.42);
				dev.Configure(":PLUG:DPHY:DIAG:CALT:CONT 'DPhy1'," + offset + "$" + swing);

				VFCalTable[] tables = editor.GetCalibrationTable("Clock", "DiffAmplHs");
				Assert.IsType<VFCalTable1dim[]>(tables);
				Assert.Null(tables[0]);
				double[] x, y;
				Assert.True(((VFCalTable1dim)tables[1]).Get(out x, out y));
				// x holds {0.2, 0.4} and y {0.21, 0.42}; rounding to six places keeps the
				// comparison independent of floating-point parsing.
				Assert.Equal(new[] { 0.2, 0.4, 0.21, 0.42 }, x.Concat(y).Select(v => Math.Round(v, 6)));
			}
		}

		// Job: the host plug-in driven through its command actions
		[Fact]
		public void PlugInEditor_AttachedToTheHostConnectsSetsPropertiesCalibratesAndRuns()
		{
			PlugInDPhyEditor editor = PlugIn();
			editor.SetAWGModel("M8195");
			editor.SetAWGOfflineMode(true);
			editor.SetInstruments(new[] { "TCPIP0::127.0.0.1::hislip1::INSTR" }, "", "");
			Assert.True(editor.Connect());
			editor.SetLevels("Data0", Levels(), false);
			editor.SetHsDataRate(2e9);
			editor.SetSJChannel("Data1");
			editor.SetPatternMode(MipiModeE.dphFrame);
			editor.BlockTriggeredStart(SequenceStartBlockE.Hs10);
			editor.SetSkew(3, 4, 1e-12);
			// Maps each setter to its property: "Data0" to DATA0, V_OHp 1.1 to LowPowerHighLevel,
			// 2e9 to DataRate, "Data1" to DATA1, dphFrame to Frames, Hs10 to HS10, and SetSkew(3,
			// 4, 1e-12) to AwgMod3Channel4 = 1e-12.
			Assert.Equal(new object[] { CompleteLaneType.DATA0, 1.1, 2e9, ReducedLaneType.DATA1, PatternModeType.Frames, SequenceStartBlockType.HS10, 1e-12 },
				new[] { Read(editor, "Signal Levels", "Lane"), Read(editor, "Signal Levels", "LowPowerHighLevel"), Read(editor, "High Speed Mode", "DataRate"),
					Read(editor, "Jitter", "SinusoidalJitterLane"), Read(editor, "Pattern", "PatternMode"), Read(editor, "Pattern", "SequenceStartBlock"), Read(editor, "Skew", "AwgMod3Channel4") });
			Assert.True(editor.DeskewAWG());
			editor.Start();
			editor.SendAWGTrigger();
			editor.Stop();
			Assert.Equal(DPhyRunStateE.Stopped, editor.State);
			editor.Dispose();
		}

		[Fact]
		public void PlugInEditor_ApplyAndResetRefusedWithoutLicenceUnknownSkewModuleAndActionRefused()
		{
			PlugInDPhyEditor editor = PlugIn();
			editor.SetAWGModel("M8195");
			editor.SetAWGOfflineMode(true);
			Assert.True(editor.Connect());
			editor.SetPatternMode(MipiModeE.dphFrame);
			Assert.False(editor.Apply());
			// The defaults are written before the reset applies them.
			Assert.Contains("license is missing", Assert.Throws<Exception>(() => editor.Reset()).Message);
			// The Frame mode set before Reset has gone back to Burst, although the reset itself
			// threw.
			Assert.Equal(PatternModeType.Burst, Read(editor, "Pattern", "PatternMode"));
			// Module 4 is refused with this exact message, while module 3 was accepted in the test
			// above.
			Assert.Equal("The module number is not correct. Skew not set.", Assert.Throws<Exception>(() => editor.SetSkew(4, 1, 0)).Message);
			// Reset is not among the System group's command actions, so calling it directly is
			// refused.
			Assert.Contains("Command Reset does not exist!", Assert.Throws<Exception>(() => editor.ExecuteCommandAction(null, null, "System", "Reset")).Message);
			editor.Dispose();
		}

		// Job: the direct editor on the 025 pattern generator
		[Fact]
		public void DirectEditor_CalibrationTablesAndSkewGoToThePatternGenerator()
		{
			// The direct editor type is not public, so it is created by reflection with non-public
			// constructors allowed.
			IVFDPhyEditor editor = (IVFDPhyEditor)Activator.CreateInstance(typeof(PlugInDPhyEditor).Assembly.GetType("TelbeRen.ValiFrame.Instruments.DPhyEditorDirect"), true);
			editor.SetAWGModel("M8195");
			editor.SetAWGOfflineMode(true);
			editor.SetDSOOffline(true);
			Assert.True(editor.Connect());
			// Default timings are calculated for 1e9 and 10e6 and passed to the editor before
			// levels and rates are set.
			editor.SetTimings(MipiPatternGenerator.CalculateDefaultTimings(1e9, 10e6));
			editor.SetLevels("All", Levels(), false);
			editor.SetHsDataRate(2e9);
			editor.SetDelayUI("Clock", 0.5);
			VFCalTable[] tables = editor.GetCalibrationTable("Clock", "DiffAmplHs");
			((VFCalTable1dim)tables[0]).Append(0.5, 0.55);
			editor.SetCalibrationTable("Clock", "DiffAmplHs", tables);
			Assert.Equal(tables[0].ToString(), editor.GetCalibrationTable("Clock", "DiffAmplHs")[0].ToString());
			editor.SetSkew(1, 2, 1e-12);
			// The direct editor refuses module 9 with its own out-of-range message, unlike the
			// plug-in's wording.
			Assert.Contains("out of range", Assert.Throws<Exception>(() => editor.SetSkew(9, 1, 0)).Message);
			editor.Dispose();
			// Dispose leaves the editor disconnected.
			Assert.False(editor.Connected);
		}

		// A batch the plug-in refuses ends the transaction: the next setting is sent at once.
		[Fact]
		public void PlugInEditor_RefusedBatchEndsTheTransaction()
		{
			PlugInDPhyEditor editor = PlugIn();
			editor.StartTransaction();
			editor.SetPropertyValues(new PropertySetting(null, null, "Pattern", "NoSuchProperty", 1));
			// The unknown property is only rejected when the batch is sent at EndTransaction.
			Assert.Throws<Exception>(() => editor.EndTransaction());
			editor.SetPatternMode(MipiModeE.dphFrame);
			// Frames reads back at once, so the refused batch did not leave a transaction open
			// that would hold this setting back.
			Assert.Equal(PatternModeType.Frames, Read(editor, "Pattern", "PatternMode"));
			editor.Dispose();
		}
	}
}
