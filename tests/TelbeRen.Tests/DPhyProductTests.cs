using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Agilent.TMFramework.InstrumentDriverInterop.VxipnpWrappers;
using ScpiDevice;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.SerialBusProducts.Mipi;
using TelbeRen.ValiFrame.Stations;
using TelbeRen.ValiFrame.UserInterface;
using Xunit;
using K = Keysight.DigitalTestApps.Framework.Remote;
using Action = System.Action;
using ButtonE = TelbeRen.ValiFrame.UserInterface.ButtonE;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 026 (DPhyProduct.dll): the family loads it by the D-PHY station's name as the start joins them,
	/// with the start's settings mode and folders of its own. The station is offline by default (the virtual run).
	/// </summary>
	[Collection("TelbeRen static state")]
	public class DPhyProductTests : IDisposable
	{
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "DPhyProductTests_" + Guid.NewGuid().ToString("N"));
		private readonly SettingsModeE m_OldMode = VFComponent.SettingsMode;
		private readonly string m_OldSettings = VFPropertyOwner.Settings.OuterXml;
		private readonly List<string> m_Log = new List<string>();
		private Form m_Form;

		public DPhyProductTests()
		{
			VFComponent.SettingsMode = SettingsModeE.XmlDocument2;
			VFPropertyOwner.ClearSettings();
			foreach (string name in new[] { "Root", "Temp", "Calibrations" })
			{
				Directory.CreateDirectory(Path.Combine(m_Dir, name));
				Assert.True(VFDirectories.SetDirectory(name, Path.Combine(m_Dir, name)));
			}
			Directory.CreateDirectory(Path.Combine(m_Dir, "Root", "Settings", "DPhy"));
			foreach (string pattern in new[] { "*.html", "StyleSheet.css" })
				foreach (string file in Directory.GetFiles(VFComponentLoader.DllFolder, pattern))
					File.Copy(file, Path.Combine(m_Dir, "Root", Path.GetFileName(file)));
			VFLog2.Instance.NewLogEntryInsert += OnLog;
		}

		public void Dispose()
		{
			TestUi.Operator = null;
			if (m_Form != null) TestUi.Invoke(m_Form.Close);
			VFLog2.Instance.NewLogEntryInsert -= OnLog;
			VFComponent.SettingsMode = m_OldMode;
			VFPropertyOwner.ClearSettings();
			VFPropertyOwner.Settings.LoadXml(m_OldSettings);
			try { Directory.Delete(m_Dir, true); } catch (IOException) { }
		}

		private void OnLog(object sender, VFLogEntryEventArgs e) { lock (m_Log) m_Log.Add(e.LogEntry.Text); }
		private bool Logged(string text) { lock (m_Log) return m_Log.Any(l => l.Contains(text)); }

		// Station (DPhyStation.dll) and family (SerialBusFamily.dll) by file name; the family loads DPhyProduct.dll.
		private static MipiProduct Create(params KeyValuePair<string, object>[] settings)
		{
			VFComponent component;
			IVFComponentClass station = null, family = null;
			Assert.True(new VFComponentLoader().Load("DPhyStation.dll", out component) && component.CreateInstance(out station));
			Assert.True(TestUi.Invoke(() => ((VFStation)station).OnCreate()));
			Assert.True(new VFComponentLoader().Load("SerialBusFamily.dll", out component) && component.CreateInstance(out family));
			((VFStation)station).Families.Add((VFFamily)family);
			Assert.True(((VFFamily)family).OnCreate());
			MipiProduct product = (MipiProduct)((VFFamily)family).Products.Cast<object>().Single();
			product.ShowConfigDialog = false;
			((VFValue)product.Properties.GetProperty("LA Wait Time")).Value = 0;
			foreach (KeyValuePair<string, object> setting in settings)
				((VFObject)product.ProductInfo.ProductProperties[setting.Key]).FromString(setting.Value.ToString());
			return product;
		}

		private static KeyValuePair<string, object> Setting(string name, object value) { return new KeyValuePair<string, object>(name, value); }

		// Connects the scope to its stand-in and hands it to the procedure as its oscilloscope.
		private static void UseScope(MipiProcedure procedure, VFAgDso dso, ScpiDeviceServer scope)
		{
			dso.Connect("TCPIP0::127.0.0.1::" + scope.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
			typeof(MipiProcedure).GetField("m_Dso", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(procedure, dso);
			procedure.SetRequiredInstruments(dso);
		}

		private static IEnumerable<VFSequenceTarget> All(VFSequenceTarget target)
		{
			foreach (VFSequenceTarget child in target.Children)
				foreach (VFSequenceTarget item in new[] { child }.Concat(All(child)))
					yield return item;
		}

		private static VFSequenceTarget[] Tree(MipiProduct product) { return All(product.CurrentProcedureSet).ToArray(); }

		private static T Find<T>(Form form, string name) where T : Control { return form.Controls.Find(name, true).OfType<T>().Single(); }

		// The operator: each dialog type is answered once, after the timer tick that found it (its steps may open dialogs).
		private static void Answer(Dictionary<string, Action<Form>> steps)
		{
			TestUi.Operator = f =>
			{
				Action<Form> step;
				if (f.Tag == null && steps.TryGetValue(f.GetType().Name, out step))
				{
					f.Tag = "answered";
					f.BeginInvoke(new Action(() => step(f)));
				}
			};
		}

		private static void Click(Form form, string button) { Find<Button>(form, button).PerformClick(); }

		// The tree shows the station on the UI thread with only the procedures named checked; the sequencer runs it. Each
		// procedure closes its own result viewer when it cleans up: closed earlier, while the run still writes to it, the
		// viewer's thread may end between 030's IsAlive check and its Invoke, which then waits for ever (Mono).
		private void Run(MipiProduct product, params string[] names) { Run(product, new Dictionary<string, Action<Form>>(), names); }

		// The same, with the operator answering the dialogs of the given types as well.
		private void Run(MipiProduct product, Dictionary<string, Action<Form>> answers, params string[] names)
		{
			answers["ConnectionSetupDialog"] = f => Click(f, "m_okButton");
			Answer(answers);
			TestUi.Invoke(() =>
			{
				m_Form = new Form { ShowInTaskbar = false };
				TreeView tree = new TreeView();
				m_Form.Controls.Add(tree);
				m_Form.Show();
				new VFSequenceTreeView(tree).Init(product.Station);
				((VFTreeNode)product.TreeNodeState.Node).RecursiveChecked = false;
				foreach (VFProcedure procedure in Tree(product).OfType<VFProcedure>().Where(p => names.Any(n => p.Name.StartsWith(n))))
				{
					((VFTreeNode)procedure.TreeNodeState.Node).RecursiveChecked = true;
					((VFTreeNode)procedure.TreeNodeState.Node.Parent).UpdateCheckBoxState();
				}
			});
			VFSequencer sequencer = new VFSequencer();
			VFSequenceTarget.Sequencer = sequencer;
			ManualResetEvent complete = new ManualResetEvent(false);
			sequencer.StatusChanged += (s, e) => { if (e.ChangeType == ChangeType.Complete && e.Target == null) complete.Set(); };
			sequencer.Begin(product.Station);
			Assert.True(complete.WaitOne(120000), "sequence did not complete");
		}

		// The page the HTML viewer wrote for the procedure (named after it), or null.
		private string Result(string procedure)
		{
			string dir = Path.Combine(m_Dir, "Temp", "Results", "D-Phy Station");
			string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Regex.Replace(procedure, "[^A-Za-z0-9]", "_") + "*.html") : new string[0];
			return files.Length == 1 ? File.ReadAllText(files[0]) : null;
		}

		// Job 2, without the dialog: the tree follows the lanes, data rate and spec version of the product settings.
		[Fact]
		public void Job2_ConfiguredWithoutDialog_TreeFollowsLanesRateAndSpec()
		{
			MipiProduct product = Create(Setting("Number of Channels", 1), Setting("Spec Version", "1.20"));
			product.HsFrequencies.FromString("2 GHz");
			Assert.True(product.Configured = product.Configure());
			VFSequenceTarget[] tree = Tree(product);
			Assert.Equal(new[] { "Clock", "Data0" }, tree.Single(t => t.Name == "HS Tests").Children.Cast<VFSequenceTarget>().Select(t => t.Name));
			Assert.Contains(tree, t => t is HsVcmrxToleranceProcedure && t.Name.EndsWith("Clock"));
			Assert.Contains(tree, t => t is HsClkDataTimingProcedureHigherDataRates);
			Assert.DoesNotContain(tree, t => t.GetType() == typeof(HsClkDataTimingProcedure) || t.Name.StartsWith("Intrinsic Jitter"));
			Assert.Contains(tree, t => t.Name == "Sinusoidal Jitter Calibration 2000 MBps");
			Assert.True(Logged("Can't find Spec file 1.20"));
		}

		// Multi-bus on: the layout gives the lanes. One active bus of three lanes is its clock and three data lanes.
		[Fact]
		public void Job2_MultiBusLayout_TreeAndLanesFollowTheLayout()
		{
			MipiProduct product = Create(Setting("MultiBus Enabled", true), Setting("MultiBus Layout", "3"));
			Assert.True(product.Configured = product.Configure());
			Assert.Equal(3, product.NumberOfChannels);
			Assert.Equal(new[] { "Clock0", "Data0", "Data1", "Data2" }, Tree(product).Single(t => t.Name == "HS Tests").Children.Cast<VFSequenceTarget>().Select(t => t.Name));
		}

		// The sequence files that the product and its procedures name ship in Pattern\DPhy of the program folder,
		// the start's Root, and read there as sequences (a name without a folder is looked up there, as LoadSequenceFromAnyFile does).
		[Fact]
		public void SequenceFilesOfProductAndProcedures_ShipUnderRootAndRead()
		{
			Assert.True(VFDirectories.SetDirectory("Root", VFComponentLoader.DllFolder));
			MipiProduct product = Create();
			Assert.True(product.Configured = product.Configure());
			string[] files = new[] { product.HsSequenceFile, product.LpSequenceFile, product.UlpSequenceFile, product.BehavioralSequenceFile }
				.Concat(Tree(product).OfType<VFProcedure>().SelectMany(p => p.Properties.OfType<VFString>())).Select(s => s.Value).Where(v => v.EndsWith(".seq")).Distinct().ToArray();
			foreach (string file in files)
				Assert.NotEmpty(new PatternParser(1).ReadSequence(false, false, file.Contains("\\") ? file : Path.Combine(VFComponentLoader.DllFolder, "Pattern\\DPhy", file), -1, -1, null).BlockNumber);
		}

		// Job 2, with ConfigureDialog: lanes and rates typed in, the timing and level dialogs opened and edited.
		[Fact]
		public void Job2_ConfigureDialogWithTimingAndLevelDialogs()
		{
			MipiProduct product = Create();
			product.ShowConfigDialog = true;
			Answer(new Dictionary<string, Action<Form>>
			{
				{ "ConfigureDialog", f =>
					{
						Find<ComboBox>(f, "ChannelCountComboBox").SelectedIndex = 3;
						Find<TextBox>(f, "hsFrequencyTextBox").Text = "800 MHz;1.5 GHz";
						Click(f, "defaultTimingButton");
						Click(f, "defaultLevelsButton");
						Click(f, "Ok_Button");
					} },
				{ "MipiTimingDialog", f => { Find<ListView>(f, "timingListView").Items[0].SubItems[1].Text = "120 ns"; Click(f, "okButton"); } },
				{ "MipiLevelDialog", f => { Find<ListView>(f, "levelsListView").Items[2].SubItems[1].Text = "250 mV"; Click(f, "okButton"); } },
			});
			Assert.True(product.Configured = TestUi.Invoke(() => product.Configure()));
			Assert.Equal(120e-9, product.DefaultTiming.T_HsPrepare, 12);
			Assert.Equal(2, product.HsFrequencies.Count);
			Assert.Equal(0.25, product.DefaultLevels.V_ODp, 6);
			VFSequenceTarget[] tree = Tree(product);
			Assert.Contains(tree, t => t.Name == "Data3");
			Assert.Contains(tree, t => t.Name == "e-Spike Calibration 1500 MBps");
		}

		// Made with the parameterless constructor, without a product, the dialog still has its controls.
		[Fact]
		public void ConfigureDialogWithoutProduct_IsMade()
		{
			TestUi.Invoke(() => { using (ConfigureDialog dialog = new ConfigureDialog()) Assert.NotNull(Find<Button>(dialog, "Ok_Button")); });
		}

		// Job 3: an HS and an LP receiver test and a calibration run offline; tables go to the HTML viewer's pages and the
		// calibration table to <Calibrations>\Offline\DPhy.
		[Fact]
		public void Job3_ReceiverTestsAndCalibrationRunOffline()
		{
			MipiProduct product = Create();
			Assert.True(product.Configured = product.Configure());
			Run(product, "Test 2.3.2/3 V_IDTH/V_IDTL Sensitivity Data0", "Test 2.1.2 V_IL Sensitivity Data0", "Amplifier Level Calibration Module 1");
			Assert.Matches("Min Passed V_IDTH/V_IDTL(.|\n)*>70<", Result("Test 2.3.2/3 V_IDTH/V_IDTL Sensitivity Data0"));
			// The fifth cell, Min Tested, is the lowest V_OD the sweep applied, not its start.
			Assert.Matches("<tr>\\s*(<td[^>]*>[^<]*</td>){4}<td[^>]*>70</td>", Result("Test 2.3.2/3 V_IDTH/V_IDTL Sensitivity Data0"));
			Assert.Matches("Max Passed V_IL(.|\n)*>550<", Result("Test 2.1.2 V_IL Sensitivity Data0"));
			Assert.Matches("Target Amplitude(.|\n)*>850<", Result("Amplifier Level Calibration Module 1"));
			Assert.True(File.Exists(Path.Combine(m_Dir, "Calibrations", "Offline", "DPhy", "OutputAmplifierm1.txt")));
		}

		// Job 5: a Tx procedure created directly (the Tx tree itself is licensed) runs its test in the compliance
		// application stand-in through the station's framework and fills its table.
		[Fact]
		public void Job5_TxProcedureRunsThroughTheComplianceApplication()
		{
			MipiProduct product = Create(Setting("Product Type", "Transmitter"));
			using (ScpiDeviceServer scope = new ScpiDeviceServer("Keysight Technologies,DSO91304A,MY1234,05.71.0000", 0))
			using (K.RemoteAte app = new K.RemoteAte("MIPI D-PHY Test App", new Version(3, 10, 0, 0), Path.Combine(m_Dir, "Disk")))
			{
				app.AddTest(813, "Data HS Differential Voltage", "1.3.4", "VODHS", "V", 0.14, 0.27);
				VFDvdFramework framework = ((DPhyStation)product.Station).DvdFramework;
				framework.Offline = false;
				framework.RemoteLibCompanyName = VFDvdFramework.RemoteLibCompanyNameE.Keysight;
				framework.Connect("TCPIP0::127.0.0.1::" + scope.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
				framework.SetConfig("VODHS", "0.2");
				// What AddTxTests does behind its licence check: the product's HS data subset.
				product.ClearProcedureSets();
				VFProcedureSubset subset = product.AddProcedureSet("Tx").AddProcedureSubset("HS Data TX");
				typeof(MipiProduct).GetField("m_HsDataProcedureSubset", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(product, subset);
				Assert.True(subset.AddProcedure(new Tx134HSDataTXDifferentialVoltageVod(5001002)));
				product.Configured = true;
				Run(product, "1.3.4");
				framework.Disconnect();
			}
			string table = Result("1.3.4 HS Data TX Differential Voltage(VOD)");
			Assert.Contains("VODHS", table);
			Assert.Contains("0.2", table);
		}

		// Job 6: the sequence selection dialog from ConfigureDialog, and the alignment dialog moving the clock edge.
		[Fact]
		public void Job6_SequenceSelectionAndAlignmentDialogs()
		{
			MipiProduct product = Create();
			product.ShowConfigDialog = true;
			Answer(new Dictionary<string, Action<Form>>
			{
				{ "ConfigureDialog", f => { Find<RadioButton>(f, "FrameRadioButton").Checked = true; Click(f, "selectSequencButton"); Click(f, "Ok_Button"); } },
				{ "SequenceSelectionDialog", f =>
					{
						Find<TextBox>(f, "hsSequenceTextBox").Text = "Burst.seq";
						Find<CheckBox>(f, "reInitSequenceAfterResetCheckBox").Checked = true;
						Click(f, "okButton");
					} },
			});
			Assert.True(TestUi.Invoke(() => product.Configure()));
			Assert.Equal("Burst.seq", ((VFString)product.ProductInfo.ProductProperties["HS Sequence File"]).Value);
			Assert.True(product.ReInitSequenceAfterReset.Value);

			// The alignment dialog moves the clock edge of a ParBERT generator (three systems on the driver stand-in).
			string prefix = Guid.NewGuid().ToString("N");
			string[] generators = { "\"E4861A\", 7000 GENERATOR", "\"E4861A\", 7000 GENERATOR" };
			foreach (string name in new[] { "Clock", "HsData", "LpData" })
				Hp81200.AddSystem("127.0.0.1", "2203", prefix + name, "81250 7000", "DE41A00123", "5.90", new[] { new[] { "\"E4805B\", 7000 CLOCK" }, generators, generators });
			MipiSystem system = new MipiSystem();
			system.Connect(new MipiSystemConnectionInfo { ParBERTConfig = MipiParBERTConfigE.Lane_1, Channels = 1, ParBertHost = "127.0.0.1",
				ClockBertSystem = prefix + "Clock", HsDataBertSystem = prefix + "HsData", LpDataBertSystem = prefix + "LpData" });
			system.ClockSystem.CreatePort(2, false);
			system.HsDataSystem.CreatePort(2, false);
			MipiPatternGenerator generator = new MipiPatternGenerator();
			generator.SetInstruments(system.ClockSystem, system.HsDataSystem, system.LpDataSystem, null, null, null, 1.0, false, null);
			generator.SetTimings(MipiPatternGenerator.CalculateDefaultTimings(1e9, 10e6));
			Answer(new Dictionary<string, Action<Form>>
			{
				{ "AlignmentDialog", f =>
					{
						TrackBar bar = Find<TrackBar>(f, "clockDataAlignmentTrackBar");
						bar.Value = 50;
						typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { EventArgs.Empty });
						Click(f, "okButton");
					} },
			});
			Assert.Equal(DialogResult.OK, TestUi.Invoke(() => new AlignmentDialog(generator).ShowDialog(TestUi.Main)));
			double delay, alignment;
			generator.GetAlignment(out delay, out alignment);
			Assert.Equal(0.5e-9, alignment, 15);
			system.Disconnect();
		}

		// The Tx tree is licensed: with the licence front end refusing every feature, a transmitter is not configured.
		[Fact]
		public void TransmitterWithoutTheTxFeature_IsNotConfigured()
		{
			Assert.False(Create(Setting("Product Type", "Transmitter")).Configure());
		}

		// A transmitter with a differential clock: the differential channel sent to the compliance application can be
		// edited, the P/N channels (sent only as single-ended probes) are read-only.
		[Fact]
		public void TransmitterWithDifferentialClock_OnlyTheDifferentialChannelIsEditable()
		{
			MipiProduct product = Create(Setting("Product Type", "Transmitter"), Setting("Clk Connection Type", "Differential"));
			product.Configure();
			Assert.Equal(VFVisibilityE.Editable, product.ClkChannel.Visibility);
			Assert.Equal(VFVisibilityE.ReadOnly, product.ClkpChannel.Visibility);
			Assert.Equal(VFVisibilityE.ReadOnly, product.ClknChannel.Visibility);
		}

		// No BER reader: the custom reader is selected but no DPhyCustomBerReader.dll sits beside the product.
		[Fact]
		public void CustomBerReaderSelectedButMissing_RunStopsBeforeAnyTest()
		{
			MipiProduct product = Create();
			product.BerReader.Value = VFMipiBerReaderE.Custom_BER_Reader;
			Assert.Null(product.SelectedBerReader);
			Assert.True(product.Configured = product.Configure());
			Run(product, "Test 2.1.2 V_IL Sensitivity Data0");
			Assert.True(Logged("Custom BER reader was not loaded properly"));
			Assert.Null(Result("Test 2.1.2 V_IL Sensitivity Data0"));
		}

		// The station setting "Use Graphics" off, beside the test's folders: no result viewer where the checks need no page.
		private const string NoGraphics = "<Folder name=\"Stations\"><Folder name=\"D-Phy Station\"><Folder name=\"Properties\">" +
			"<Property name=\"Use Graphics\">False</Property></Folder></Folder></Folder>";

		// The e-Spike energy falls as the threshold difference rises (the sweep stops once the lowest energy
		// measures zero): the offline calibration passes, saves its table, and the procedure after it runs.
		[Fact]
		public void ESpikeCalibration_EnergyFallingWithThresholdPassesAndRunGoesOn()
		{
			VFPropertyOwner.Settings.DocumentElement.InnerXml += NoGraphics;
			MipiProduct product = Create();
			Assert.True(product.Configured = product.Configure());
			VFProcedure eSpike = Tree(product).OfType<VFProcedure>().Single(p => p.Name.StartsWith("e-Spike Calibration"));
			// Two threshold columns are enough for the rule along the threshold axis.
			((VFValue)eSpike.Properties.GetProperty("Max Threshold Difference")).Value = 0.13;
			Run(product, "Amplifier Level Calibration Module", "LP Level Calibration Data0", "V_ILHS Calibration Data0", "e-Spike Calibration", "Intrinsic Jitter Calibration");
			Assert.Equal(ProcedureResultType.Passed, eSpike.Result.Value);
			Assert.True(File.Exists(Path.Combine(m_Dir, "Calibrations", "Offline", "DPhy", "MipiESpike.txt")));
			Assert.Equal(ProcedureResultType.Passed, Tree(product).OfType<VFProcedure>().Single(p => p.Name.StartsWith("Intrinsic Jitter Calibration")).Result.Value);
		}

		// The LP level sweep fills its tables downward (InitCalTables makes them decreasing): the saved table
		// re-loads, and a new start takes it as calibrated.
		[Fact]
		public void LpLevelsCalibration_DownwardTablesReloadAndCountInANewStart()
		{
			VFPropertyOwner.Settings.DocumentElement.InnerXml += NoGraphics;
			MipiProduct product = Create();
			Assert.True(product.Configured = product.Configure());
			Run(product, "Amplifier Level Calibration Module 1", "LP Level Calibration Clock");
			Assert.Equal(ProcedureResultType.Passed, Tree(product).OfType<VFProcedure>().Single(p => p.Name == "LP Level Calibration Clock").Result.Value);
			Assert.False(Logged("Could not re-load calibration data after saving it"));
			product = Create();
			Assert.True(product.Configure());
			Assert.Contains(Tree(product), t => t.Name.StartsWith("LP Level Calibration Clock; "));
			Assert.False(Logged("Cal table y values show an unexpected monotonic behavior"));
		}

		// The V_ILHS sweep steps the level down into the decreasing tables: they re-load after saving, and in a
		// later start the calibration is listed with its date, not as failed.
		[Fact]
		public void VilhsCalibration_DownwardTablesReloadAndCountInANewStart()
		{
			VFPropertyOwner.Settings.DocumentElement.InnerXml += NoGraphics;
			MipiProduct product = Create();
			Assert.True(product.Configured = product.Configure());
			Run(product, "Amplifier Level Calibration Module 2", "V_ILHS Calibration Data0");
			Assert.Equal(ProcedureResultType.Passed, Tree(product).OfType<VFProcedure>().Single(p => p.Name == "V_ILHS Calibration Data0").Result.Value);
			Assert.False(Logged("Could not re-load calibration data after saving it"));
			product = Create();
			Assert.True(product.Configure());
			Assert.NotEqual(SequenceTargetStateE.FailedHistory, Tree(product).Single(t => t.Name.StartsWith("V_ILHS Calibration Data0; ")).State);
			Assert.False(Logged("Cal table y values show an unexpected monotonic behavior"));
		}

		// A failed 2.4.3 T_HS-Settle (it fails offline) writes a fail row on its page, not a pass row.
		[Fact]
		public void HsSettleFailed_PageShowsFailRow()
		{
			MipiProduct product = Create();
			Assert.True(product.Configured = product.Configure());
			VFProcedure settle = Tree(product).OfType<VFProcedure>().Single(p => p.Name.StartsWith("Test 2.4.3 T_HS-Settle - Data0"));
			// Coarser steps that still reach the first failing value (92.5 ns at 800 MBps).
			((VFInteger)settle.Properties.GetProperty("Step Size in UI")).Value = 4;
			Run(product, "Test 2.4.3 T_HS-Settle - Data0");
			Assert.Equal(ProcedureResultType.Failed, settle.Result.Value);
			string page = Result("Test 2.4.3 T_HS");
			Assert.Contains("*** FAIL ***", page);
			Assert.DoesNotContain(">pass<", page);
		}

		// A calibration table missing: the LP level calibration needs both modules' output amplifier tables.
		[Fact]
		public void CalibrationTableMissing_CalibrationNeedingItIsNotRun()
		{
			VFPropertyOwner.Settings.DocumentElement.InnerXml += NoGraphics;
			MipiProduct product = Create();
			Assert.True(product.Configured = product.Configure());
			Run(product, "LP Level Calibration Data0");
			Assert.True(Logged("Output Amplifier Calibration missing for Module"));
			Assert.False(Directory.Exists(Path.Combine(m_Dir, "Calibrations", "Offline", "DPhy")));
		}

		// On the M8190A bench (the default) the Data1 LP and HS level calibrations find their wiring in the station,
		// with the two scope channels their ModifyConnectionSetupText sets (the "not found" placeholder has none).
		[Fact]
		public void Data1LevelCalibrations_FindTheirM8190AWiring()
		{
			MipiProduct product = Create();
			Assert.True(product.Configured = product.Configure());
			MipiProcedure[] calibrations = Tree(product).OfType<MipiProcedure>().Where(p => (p is LpLevelsCalibration || p is SwingCalibration) && p.ChannelName == "Data1").ToArray();
			Assert.Equal(2, calibrations.Length);
			foreach (MipiProcedure calibration in calibrations)
				Assert.Equal(3, product.Station.GetConnection(calibration.GetConnectionName()).Description.Split(new[] { " Oscilloscope, Channel " }, StringSplitOptions.None).Length);
		}

		// The eye-opening calibration on a scope whose width histogram shows no data transition: the width reads 0,
		// which stops the calibration, not a huge negative width that the jitter would be adjusted by.
		[Fact]
		public void EyeOpeningCalibration_NoDataTransition_WidthReadsZero()
		{
			MipiProduct product = Create(Setting("Spec Version", "1.20"));
			product.HsFrequencies.FromString("2 GHz");
			Assert.True(product.Configured = product.Configure());
			EyeOpeningCalibration calibration = Tree(product).OfType<EyeOpeningCalibration>().Single();
			using (ScpiDeviceServer scope = new ScpiDeviceServer("Keysight Technologies,DSO91304A,MY1234,05.71.0000", 0))
			{
				scope.Configure(":MEAS:HIST:MIN 100;:MEAS:HIST:MAX 100");
				VFAgDso dso = new VFAgDso();
				UseScope(calibration, dso, scope);
				VFSequenceTarget.Sequencer = new VFSequencer();
				Assert.Equal(0.0, typeof(EyeOpeningCalibration).GetMethod("MeasureEyeWidth", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(calibration, new object[] { false }));
				dso.Disconnect();
			}
		}

		// The eye height at a lowered swing on a scope whose horizontal histogram shows no hits: the crossing
		// searches stop at the screen's five divisions and the height is measured, instead of searching for ever.
		[Fact]
		public void EyeOpeningCalibration_HeightSearchWithoutHits_EndsAtTheScreenEdge()
		{
			MipiProduct product = Create(Setting("Spec Version", "1.20"));
			product.HsFrequencies.FromString("2 GHz");
			Assert.True(product.Configured = product.Configure());
			EyeOpeningCalibration calibration = Tree(product).OfType<EyeOpeningCalibration>().Single();
			((VFValue)calibration.Properties.GetProperty("Differential Voltage Amplitude")).Value = 0.16;
			using (ScpiDeviceServer scope = new ScpiDeviceServer("Keysight Technologies,DSO91304A,MY1234,05.71.0000", 0))
			{
				scope.Configure(":MEAS:HIST:MIN 9.99E37;:MEAS:HIST:MAX 9.99E37");
				VFAgDso dso = new VFAgDso();
				UseScope(calibration, dso, scope);
				dso.SetTimeBaseScale(1e-10);
				VFSequenceTarget.Sequencer = new VFSequencer();
				Exception error = null;
				Thread measure = new Thread(() =>
				{
					try { typeof(EyeOpeningCalibration).GetMethod("MeasureEyeHeight", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(calibration, null); }
					catch (Exception e) { error = e; }
				}) { IsBackground = true };
				measure.Start();
				Assert.True(measure.Join(60000), "the eye height measurement did not end");
				Assert.Null(error);
				dso.Disconnect();
			}
		}

		// The eye-opening calibration's set-up with the variable ISI channel in use and no variable-ISI calibration table
		// (the lookup returns null): no variable ISI is taken, instead of a null reference that fails its creation.
		[Fact]
		public void EyeOpeningCalibration_VariableIsiChannelWithoutTable_TakesNoVariableIsi()
		{
			MipiProduct product = Create(Setting("Spec Version", "1.20"));
			product.HsFrequencies.FromString("2 GHz");
			Assert.True(product.Configured = product.Configure());
			EyeOpeningCalibration calibration = Tree(product).OfType<EyeOpeningCalibration>().Single();
			DPhyStation station = (DPhyStation)product.Station;
			station.UseVariableIsiChannel = true;
			typeof(MipiPatternGenerator).GetField("m_VariableISICalibration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(station.MipiFrameGenerator, null);
			Assert.Null(station.GetCalibrationTable(calibration.ChannelName, MipiCalibrationTypeE.VariableIsi));
			typeof(EyeOpeningCalibration).GetMethod("OnTestConfiguration", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(calibration, null);
			foreach (string field in new[] { "m_VariableISIPercentage", "m_VariableISIFromMiritroBox" })
				Assert.Equal(0.0, ((VFValue)typeof(EyeOpeningCalibration).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(calibration)).Value);
		}

		// Module 1's skew calibration on the M8190A bench, aborted by the user in its last step while the scope still
		// reads a skew of 50 ps (tolerance 10 ps): the unrefined skew is not saved as the calibration table.
		[Fact]
		public void IntraPairSkewCalibration_AbortedInTheLastStep_SavesNoTable()
		{
			MipiProduct product = Create();
			Assert.True(product.Configured = product.Configure());
			IntraPairSkewCalibration calibration = Tree(product).OfType<IntraPairSkewCalibration>().First();
			using (ScpiDeviceServer scope = new ScpiDeviceServer("Keysight Technologies,DSO91304A,MY1234,05.71.0000", 0))
			{
				scope.Configure(":MEAS:RES Time(1-2),50E-12,50E-12,50E-12,50E-12,1E-12,100");
				VFAgDso dso = new AbortingDso();
				UseScope(calibration, dso, scope);
				Run(product, "Skew Calibration Module 1");
				dso.Disconnect();
			}
			Assert.False(File.Exists(Path.Combine(m_Dir, "Calibrations", "DPhy", "IntraModuleSkewm1.txt")));
		}

		// A scope at which the user aborts the run when a step resets it.
		private class AbortingDso : VFAgDso
		{
			public override bool Reset() { VFSequenceTarget.Sequencer.RequestAbort(); return base.Reset(); }
		}

		// The setup procedure takes lane Data1 of two lanes; its reader counts no bits, so they are estimated from the
		// wait of one second at 800 MBps: 10,000 errors fail the BER limit of 1e-6.
		[Fact]
		public void SetupProcedureOnLastLane_ReaderWithoutBitCountFailsOnItsErrors()
		{
			VFPropertyOwner.Settings.DocumentElement.InnerXml += NoGraphics;
			MipiProduct product = Create(Setting("Number of Channels", 2));
			product.BerReader.Value = VFMipiBerReaderE.Custom_BER_Reader;
			typeof(MipiProduct).GetField("m_CustomBerReader", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(product, new QueuedErrorsReader { BitCount = -1, ErrorsOnceEmpty = 1e4 });
			Assert.True(product.Configured = product.Configure());
			VFProcedure setup = Tree(product).OfType<VFProcedure>().Single(p => p.Name == "Setup Procedure Full");
			((VFEnum<MipiChannelE>)setup.Properties.GetProperty("Voltages for lane")).Value = MipiChannelE.Data1;
			Run(product, "Setup Procedure Full");
			Assert.False(Logged("Invalid Lane Specified"));
			Assert.Equal(ProcedureResultType.Failed, setup.Result.Value);
		}

		// The amplifier table that Module 2's calibration saved in one start counts in a later start (a new
		// station and product): the product reloads the tables from the Calibrations folder they were saved to.
		[Fact]
		public void AmplifierCalibrationSavedInOneStart_CountsInALaterStart()
		{
			MipiProduct product = Create();
			Assert.True(product.Configured = product.Configure());
			Run(product, "Amplifier Level Calibration Module 2");
			TestUi.Invoke(m_Form.Close);
			product = Create();
			Assert.True(product.Configured = product.Configure());
			Run(product, "LP Level Calibration Data0");
			Assert.False(Logged("Output Amplifier Calibration missing"));
			Assert.NotNull(Result("LP Level Calibration Data0"));
		}

		// A reader that counts BitCount bits (1e8 unless set) with the errors queued, ErrorsOnceEmpty (none unless set)
		// once the queue is empty.
		private class QueuedErrorsReader : IBerReader
		{
			public readonly Queue<double> Errors = new Queue<double>();
			public double BitCount = 1e8;
			public double ErrorsOnceEmpty;
			public void Connect(string address) { }
			public void Disconnect() { }
			public void Init(string mode) { }
			public void ResetDut() { }
			public void Start() { }
			public void Stop() { }
			public void GetCounter(out double bitCounter, out double errorCounter) { bitCounter = BitCount; errorCounter = Errors.Count > 0 ? Errors.Dequeue() : ErrorsOnceEmpty; }
			public bool GetReadCounterWithoutStopSupported() { return false; }
			public double BitsPerFrame { get; set; }
			public double CountedBitsPerFrame { get; set; }
		}

		// The V_IDTL sweep (no single scan) with every level after the sanity check failing: neither spec limit is
		// reached, so the test fails.
		[Fact]
		public void VidtlSweepFailingAtBothSpecLimits_FailsTheTest()
		{
			VFPropertyOwner.Settings.DocumentElement.InnerXml += NoGraphics;
			MipiProduct product = Create();
			QueuedErrorsReader reader = new QueuedErrorsReader { ErrorsOnceEmpty = 1e8 };
			reader.Errors.Enqueue(0);
			product.BerReader.Value = VFMipiBerReaderE.Custom_BER_Reader;
			typeof(MipiProduct).GetField("m_CustomBerReader", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(product, reader);
			Assert.True(product.Configured = product.Configure());
			HsVidtlSensitivityProcedure test = new HsVidtlSensitivityProcedure(5000990, MipiChannelE.Data0);
			Assert.True(Tree(product).OfType<VFProcedureSubset>().First(s => s.Children.Cast<object>().Any(p => p is HsVidthSensitivityProcedure)).AddProcedure(test));
			Run(product, test.Name);
			Assert.Equal(ProcedureResultType.Failed, test.Result.Value);
		}

		// The LP interference test run a second time, where the first amplitude (150 mV) fails at 450 MHz: no amplitude
		// passed there, so the test fails, whatever amplitude the first run ended on (250 mV, above the 200 mV spec).
		[Fact]
		public void LpInterferenceRunAgain_FirstAmplitudeFailingFailsTheTest()
		{
			VFPropertyOwner.Settings.DocumentElement.InnerXml += NoGraphics;
			MipiProduct product = Create();
			QueuedErrorsReader reader = new QueuedErrorsReader();
			product.BerReader.Value = VFMipiBerReaderE.Custom_BER_Reader;
			typeof(MipiProduct).GetField("m_CustomBerReader", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(product, reader);
			Assert.True(product.Configured = product.Configure());
			VFProcedure test = Tree(product).OfType<VFProcedure>().Single(p => p is LpCmInterferenceHighFreqProcedure && p.Name.EndsWith("Data0"));
			Run(product, test.Name);
			Assert.Equal(ProcedureResultType.Passed, test.Result.Value);
			TestUi.Invoke(m_Form.Close);
			reader.Errors.Enqueue(0);
			reader.Errors.Enqueue(1e8);
			Run(product, test.Name);
			Assert.Equal(ProcedureResultType.Failed, test.Result.Value);
		}

		// Compliance mode with a V_INT spec rising to 233 mV at 1.33 GHz (200 mV at the lower frequencies) and a DUT
		// without errors: each frequency is tested at its own spec amplitude, so the test passes.
		[Fact]
		public void LpInterferenceComplianceSpecPerFrequency_EachFrequencyTestedAtItsSpec()
		{
			VFPropertyOwner.Settings.DocumentElement.InnerXml += NoGraphics;
			MipiProduct product = Create();
			product.BerReader.Value = VFMipiBerReaderE.Custom_BER_Reader;
			typeof(MipiProduct).GetField("m_CustomBerReader", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(product, new QueuedErrorsReader());
			Assert.True(product.Configured = product.Configure());
			product.ComplianceMode = true;
			product.GetUserSpec("V_INT").MaxSpecList[2] = 300e-3;
			product.GetUserSpec("V_INT").MaxSpecList[3] = 300e-3;
			VFProcedure test = Tree(product).OfType<VFProcedure>().Single(p => p is LpCmInterferenceHighFreqProcedure && p.Name.EndsWith("Data0"));
			Run(product, test.Name);
			Assert.Equal(ProcedureResultType.Passed, test.Result.Value);
		}

		// The offline reader asked twice: Yes, then the decision form closed without Yes or No, which reads as the
		// failure default (100 errors in 100 bits), not as the earlier Yes.
		[Fact]
		public void OfflineReaderFormClosedWithoutAnswer_ReadsTheFailureDefault()
		{
			int asked = 0;
			TestUi.Operator = f =>
			{
				if (!(f is VFSynchronizedUserDecisionForm) || f.Tag != null) return;
				f.Tag = "answered";
				f.VisibleChanged += (s, e) => { if (!f.Visible) f.Tag = null; };
				if (asked++ == 0) ((VFSynchronizedUserDecisionForm)f).PerformClick(ButtonE.Green);
				else f.BeginInvoke(new Action(f.Close));
			};
			MipiOfflineBerReader reader = TestUi.Invoke(() => new MipiOfflineBerReader());
			double bits, errors;
			reader.GetCounter(out bits, out errors);
			Assert.Equal(0, errors);
			reader.GetCounter(out bits, out errors);
			Assert.Equal(100, errors);
		}

		// The LP contention detector test run offline (the scope offline: the set level falls 18 mV a step from 1 V in the
		// LP-11 states, rises 18 mV a step from 30 mV in LP-00); 'triggered' answers the operator's n-th question (from 1).
		private VFProcedure RunLpContention(System.Func<int, bool> triggered, out int asked)
		{
			VFPropertyOwner.Settings.DocumentElement.InnerXml += NoGraphics;
			MipiProduct product = Create();
			Assert.True(product.Configured = product.Configure());
			VFProcedure test = Tree(product).OfType<VFProcedure>().Single(p => p.Name == "Test 2.1.8 LP CD Thresholds");
			int step = 0;
			Run(product, new Dictionary<string, Action<Form>>
			{
				{ "VFSynchronizedUserActionForm", f => ((VFSynchronizedUserActionForm)f).PerformActionButtonClick() },
				{ "VFSynchronizedUserDecisionForm", f => ((VFSynchronizedUserDecisionForm)f).PerformClick(triggered(++step) ? ButtonE.Green : ButtonE.Red) },
			}, test.Name);
			asked = step;
			return test;
		}

		// "Not triggered" ten times, then "triggered", in each of the three states: the levels searched meet the spec.
		[Fact]
		public void LpContentionNotTriggered_SearchGoesOnToTheThreshold()
		{
			int asked;
			VFProcedure test = RunLpContention(n => n % 11 == 0, out asked);
			Assert.Equal(33, asked);
			Assert.Equal(ProcedureResultType.Passed, test.Result.Value);
		}

		// The LP-11 states as above, then "not triggered" at every LP-00 level up to the highest (516 mV, above the
		// 450 mV of V_IHCD): no LP-00 threshold was found, so the test fails.
		[Fact]
		public void LpContentionNeverTriggeredInLp00_TestFails()
		{
			int asked;
			VFProcedure test = RunLpContention(n => n == 11 || n == 22, out asked);
			Assert.Equal(50, asked);
			Assert.Equal(ProcedureResultType.Failed, test.Result.Value);
		}
	}
}
