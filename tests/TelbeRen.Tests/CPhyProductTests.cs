using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ScpiDevice;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.SerialBusProducts.CPhy;
using TelbeRen.ValiFrame.Stations;
using TelbeRen.ValiFrame.UserInterface;
using Xunit;
using ButtonE = TelbeRen.ValiFrame.UserInterface.ButtonE;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 019 (CPhyProduct.dll), loaded by the serial bus family from the C-PHY station's name as the program does.
	/// Root, Temp and Calibrations point at the test's folder, which also stands for %USERPROFILE%; a small C-PHY
	/// sequence is the HS, LP and behavioural sequence. The operator on the UI thread answers the offline BER reader
	/// (no errors unless told otherwise) and the connection dialogs, and closes the viewer windows.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class CPhyProductTests : IDisposable
	{
		private const string Sequence = "<DataSequence><HsFrequency>2.5E9</HsFrequency><BlockNumber><int>0</int><int>1</int></BlockNumber><Blocks>"
			+ "<DataBlock><Name>Init</Name><Descriptions><DataBlockDescription><DescriptionType>LP111</DescriptionType><Number>3</Number></DataBlockDescription>"
			+ "</Descriptions></DataBlock><DataBlock><Name>Loop</Name><Descriptions><DataBlockDescription><DescriptionType>HS0</DescriptionType><Data>01234</Data></DataBlockDescription>"
			+ "</Descriptions></DataBlock></Blocks><Loops><Loop><Count>1</Count></Loop><Loop><Count>2</Count></Loop></Loops><LoopTo>1</LoopTo><LpFrequency>1E7</LpFrequency></DataSequence>";

		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "CPhyProductTests_" + Guid.NewGuid().ToString("N"));
		private readonly SettingsModeE m_OldMode = VFComponent.SettingsMode;
		private readonly string m_OldSettings = VFPropertyOwner.Settings.OuterXml;
		private readonly List<string> m_Log = new List<string>();
		private readonly List<ScpiDeviceServer> m_Devices = new List<ScpiDeviceServer>();
		private readonly Queue<ButtonE> m_Answers = new Queue<ButtonE>();
		private Form m_Form;

		public CPhyProductTests()
		{
			foreach (string dir in new[] { "Root", "Temp", "Calibrations", "Documents", Path.Combine("Root", "Pattern", "CPhy") })
				Directory.CreateDirectory(Path.Combine(m_Dir, dir));
			foreach (string name in new[] { "CPhyCompliance.seq", "CPhyLsCompliance.seq", "CPhyBehavioral.seq", "Other.seq", "ULPEntry.seq", "ULP.seq", "CPhyJitterCalibration.seq", "Init.seq" })
				File.WriteAllText(Path.Combine(m_Dir, "Root", "Pattern", "CPhy", name), Sequence);
			foreach (string pattern in new[] { "*.html", "StyleSheet.css", "jscript.js", "logo*.png" })
				foreach (string file in Directory.GetFiles(VFComponentLoader.DllFolder, pattern))
					File.Copy(file, Path.Combine(m_Dir, "Root", Path.GetFileName(file)));
			VFComponent.SettingsMode = SettingsModeE.Run;
			foreach (string dir in new[] { "Root", "Temp", "Calibrations" })
				Assert.True(VFDirectories.SetDirectory(dir, Path.Combine(m_Dir, dir)));
			Environment.SetEnvironmentVariable("USERPROFILE", m_Dir);
			VFLog2.Instance.NewLogEntryInsert += OnLog;
		}

		public void Dispose()
		{
			TestUi.Operator = null;
			if (m_Form != null) TestUi.Invoke(m_Form.Close);
			VFLog2.Instance.NewLogEntryInsert -= OnLog;
			m_Devices.ForEach(d => d.Dispose());
			VFComponent.SettingsMode = m_OldMode;
			VFPropertyOwner.ClearSettings();
			VFPropertyOwner.Settings.LoadXml(m_OldSettings);
			try { Directory.Delete(m_Dir, true); } catch (IOException) { }
		}

		private void OnLog(object sender, VFLogEntryEventArgs e) { lock (m_Log) m_Log.Add(e.LogEntry.Text); }
		private bool Logged(string text) { lock (m_Log) return m_Log.Any(l => l.Contains(text)); }

		private static IEnumerable<Control> All(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))); }
		private static void Click(Form f, string name) { Button b = All(f).OfType<Button>().First(x => x.Name == name); f.BeginInvoke(new System.Action(b.PerformClick)); }

		// The operator: the offline BER reader gets the next of m_Answers (else no errors), action forms and connection dialogs their button, other
		// forms (viewers, message boxes) are closed; forms that 'special' handles are left to it.
		private void Operate(System.Func<Form, bool> special = null)
		{
			TestUi.Operator = f =>
			{
				if (f == m_Form || (special != null && special(f)) || f.Tag as string == "done") return;
				f.Tag = "done";
				// The reader's decision form is shown again for every reading.
				f.VisibleChanged += (s, e) => { if (!f.Visible) f.Tag = null; };
				if (f is VFSynchronizedUserDecisionForm) ((VFSynchronizedUserDecisionForm)f).PerformClick(m_Answers.Count > 0 ? m_Answers.Dequeue() : ButtonE.Green);
				else if (f is VFSynchronizedUserActionForm) ((VFSynchronizedUserActionForm)f).PerformActionButtonClick();
				else if (f is ConnectionSetupDialog) Click(f, "m_okButton");
				else f.BeginInvoke(new System.Action(f.Close));
			};
		}

		// The station (instruments offline unless 'online' connects some), the family it loads and its C-PHY product.
		private CPhyProduct Create(CPhyStation station, System.Action online = null)
		{
			Operate();
			Assert.True(TestUi.Invoke(() => station.OnCreate()));
			online?.Invoke();
			VFComponent component;
			IVFComponentClass family = null;
			Assert.True(new VFComponentLoader().Load("SerialBusFamily.dll", out component) && component.CreateInstance(out family));
			station.Families.Add((VFFamily)family);
			Assert.True(((VFFamily)family).OnCreate());
			return (CPhyProduct)((VFFamily)family).Products.Cast<VFProduct>().Single();
		}

		// Configured as the program does it without the dialog (Configured = Configure()).
		private CPhyProduct Configured(CPhyStation station, System.Action online = null)
		{
			CPhyProduct product = Create(station, online);
			product.ShowConfigDialog = false;
			Assert.True(product.Configured = product.Configure());
			return product;
		}

		private ScpiDeviceServer Device(string identity)
		{
			ScpiDeviceServer device = new ScpiDeviceServer(identity, 0);
			m_Devices.Add(device);
			return device;
		}

		private static void Connect(IVFInstrument instrument, ScpiDeviceServer device)
		{
			instrument.Offline = false;
			instrument.Connect("TCPIP0::127.0.0.1::" + device.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
		}

		// The tree shows the station with only the named procedures checked; the sequencer runs it.
		private void Run(CPhyStation station, CPhyProduct product, params string[] names)
		{
			TestUi.Invoke(() =>
			{
				TreeView tree = new TreeView();
				m_Form = new Form { ShowInTaskbar = false };
				m_Form.Controls.Add(tree);
				m_Form.Show();
				new VFSequenceTreeView(tree).Init(station);
				((VFTreeNode)product.TreeNodeState.Node).RecursiveChecked = true;
				foreach (VFProcedure procedure in product.Procedures)
					if (!names.Any(n => procedure.Name.StartsWith(n)))
						((VFTreeNode)procedure.TreeNodeState.Node).RecursiveChecked = false;
			});
			VFSequencer sequencer = new VFSequencer();
			VFSequenceTarget.Sequencer = sequencer;
			ManualResetEvent complete = new ManualResetEvent(false);
			sequencer.StatusChanged += (s, e) => { if (e.ChangeType == ChangeType.Complete && e.Target == null) complete.Set(); };
			sequencer.Begin(station);
			Assert.True(complete.WaitOne(240000), "sequence did not complete");
			Thread.Sleep(200);
		}

		private VFProcedure Procedure(CPhyProduct product, string name)
		{
			return product.Procedures.First(p => p.Name.StartsWith(name));
		}

		// Level tables of three points for lane Data0, as the level calibrations store them (offline).
		private void StoreLevelCalibrations(CPhyStation station)
		{
			foreach (CPhyCalibrationTypeE type in new[] { CPhyCalibrationTypeE.LPHighLevelA, CPhyCalibrationTypeE.LPHighLevelB, CPhyCalibrationTypeE.LPHighLevelC,
				CPhyCalibrationTypeE.LPLowLevelA, CPhyCalibrationTypeE.LPLowLevelB, CPhyCalibrationTypeE.LPLowLevelC,
				CPhyCalibrationTypeE.HSLevelA, CPhyCalibrationTypeE.HSLevelB, CPhyCalibrationTypeE.HSLevelC })
			{
				VFCalTable1dim table = (VFCalTable1dim)station.CPhyFrameGenerator.GetCalibrationTable("Data0", type, true);
				table.Clear();
				foreach (double level in new[] { 1.5, 0.5, 0.0 }) table.Append(level, level);
				table.CopyToInitialCalTable();
				Assert.True(station.CalData.SaveCalTable(table, Path.Combine(m_Dir, "Calibrations", "CPhy"), true));
			}
		}

		// Job 2: configured without the dialog, the tree holds the receiver subsets and the calibrations of the lane.
		[Fact]
		public void Job2_ConfiguredWithoutDialogTreeHoldsCalibrationsAndReceiverTests()
		{
			CPhyProduct product = Configured(new CPhyStation());
			Assert.Equal(new[] { "Calibration", "HS Tests", "Semi-Automated Tests", "LP Tests", "Behavioral Tests", "Manual Test" },
				product.CurrentProcedureSet.Children.Cast<VFProcedureSubset>().Select(s => s.Name));
			foreach (int id in new[] { 5110001, 5110041, 5110091, 5110092, 5110093, 5110094, 5110099, 5100100, 5100541, 5100600, 5000225 })
				Assert.Contains(id, product.Procedures.Select(p => p.ProcedureID));
			Assert.Equal("Test 2.1.1 V_IH Sensitivity Data0", Procedure(product, "Test 2.1.1").Name);
			Assert.IsType<JitterCalibration>(Procedure(product, "Sinusoidal Jitter Calibration"));
		}

		// The operator of the configuration dialog: each of its buttons in turn (one edit in each dialog it opens), then OK.
		private void OperateConfigureDialog(params string[] buttons)
		{
			Queue<string> next = new Queue<string>(buttons.Concat(new[] { "okButton" }));
			Operate(f =>
			{
				if (f is ConfigureDialog)
				{
					if (f.Tag as string != "busy" && next.Count > 0) { f.Tag = "busy"; Click(f, next.Dequeue()); }
					return true;
				}
				if (!(f is CPhyLevelDialog || f is CPhyTimingDialog || f is SequenceSelectionDialog) || f.Tag != null) return false;
				f.Tag = "done";
				f.FormClosed += (s, e) => { if (f.Owner != null) f.Owner.Tag = null; };
				ListView list = All(f).OfType<ListView>().FirstOrDefault();
				if (f is CPhyLevelDialog) list.Items.Cast<ListViewItem>().First(i => i.Text == "HS High Level A").SubItems[1].Text = "333 mV";
				else if (f is CPhyTimingDialog) list.Items.Cast<ListViewItem>().First(i => i.Text == "T_HS-Prepare").SubItems[1].Text = "120 ns";
				else All(f).OfType<TextBox>().First(t => t.Name == "behavioralSequenceTextBox").Text = "Other.seq";
				Click(f, "okButton");
				return true;
			});
		}

		// Job 2: through the dialog; its level and timing dialogs change the product's defaults.
		[Fact]
		public void Job2_ConfigureDialogWithLevelAndTimingDialogs()
		{
			CPhyProduct product = Create(new CPhyStation());
			Assert.True(product.ShowConfigDialog);
			OperateConfigureDialog("defaultLevelsButton", "defaultTimingButton");
			Assert.True(TestUi.Invoke(() => product.Configure()));
			Assert.Equal(0.333, product.DefaultLevels.V_AHigh, 6);
			Assert.Equal(120e-9, product.DefaultTiming.T_3Prepare, 12);
			Assert.Contains("Calibration", product.CurrentProcedureSet.Children.Cast<VFProcedureSubset>().Select(s => s.Name));
		}

		// Job 2: the levels and timings accepted in the dialog's own dialogs stay through the next Configure (dialog shown again, OK).
		[Fact]
		public void Job2_DialogLevelsAndTimingsKeptByTheNextConfigure()
		{
			CPhyProduct product = Create(new CPhyStation());
			OperateConfigureDialog("defaultLevelsButton", "defaultTimingButton");
			Assert.True(TestUi.Invoke(() => product.Configure()));
			OperateConfigureDialog();
			TestUi.Invoke(() => product.ConfigDialog.Tag = null);
			Assert.True(TestUi.Invoke(() => product.Configure()));
			Assert.Equal(0.333, product.DefaultLevels.V_AHigh, 6);
			Assert.Equal(120e-9, product.DefaultTiming.T_3Prepare, 12);
		}

		// Job 2: the stored levels (as a remote client edits them after the product is created) become the defaults at Configure.
		[Fact]
		public void Job2_StoredLevelsRestoredByConfigure()
		{
			CPhyProduct product = Create(new CPhyStation());
			product.SavedLevels.Value[0] = 0.444;
			product.SavedLevels.Value[9] = 1.1;
			product.ShowConfigDialog = false;
			Assert.True(product.Configure());
			Assert.Equal(0.444, product.DefaultLevels.V_AHigh, 6);
			Assert.Equal(1.1, product.DefaultLevels.V_LPHighA, 6);
			Assert.Equal(50, product.DefaultLevels.HSTermResistor, 6);
		}

		// Job 3: a level calibration and a receiver test in the offline run: graph tables, results and HTML pages.
		[Fact]
		public void Job3_OfflineRunOfCalibrationAndReceiverTestFillsTablesAndHtmlViewer()
		{
			CPhyStation station = new CPhyStation();
			CPhyProduct product = Configured(station);
			StoreLevelCalibrations(station);
			Run(station, product, "TRTF Calibration", "Test 2.1.3 V_HYST Sensitivity Data0 A");
			foreach (string table in new[] { "TRTF_Cal__Data0_2500MBit", "V_HYST_Data0_A_Static" })
				Assert.NotEmpty(Directory.GetFiles(Path.Combine(m_Dir, "Temp"), table + "*.html"));
			Assert.True(Logged("BitCounter: 100; ErrorCounter: 0"));
			Assert.Equal(ProcedureResultType.Passed, Procedure(product, "TRTF Calibration").Result.Value);
			Assert.True(File.Exists(Path.Combine(m_Dir, "Calibrations", "Offline", "CPhy", "HS2500LP10000", "TRTFCalibration.txt")));
		}

		// Job 4: the AWGs and the scope on device stand-ins (the M8000 offline, so no licence check); the operator
		// reports bit errors at the first sweep step, which stops the run.
		[Fact]
		public void Job4_OnlineReceiverTestGetsItsErrorsFromTheOfflineBerReader()
		{
			CPhyStation station = new CPhyStation();
			CPhyProduct product = Configured(station, () =>
			{
				Connect(station.M8190_1System, Device("Keysight Technologies,M8190A,SN1,1.0"));
				Connect(station.M8190_2System, Device("Keysight Technologies,M8190A,SN2,1.0"));
				Connect(station.Dso, Device("KEYSIGHT TECHNOLOGIES,DSOV254A,SN3,06.00"));
			});
			Assert.True(station.M8190_1System.Connected && station.Dso.Connected && !station.M8000System.Connected);
			StoreLevelCalibrations(station);
			m_Answers.Enqueue(ButtonE.Green);
			m_Answers.Enqueue(ButtonE.Red);
			Run(station, product, "Test 2.1.3 V_HYST Sensitivity Data0 A");
			Assert.True(Logged("BitCounter: 100; ErrorCounter: 0"));
			Assert.True(Logged("Aborting"));
			Assert.NotEqual(ProcedureResultType.Passed, Procedure(product, "Test 2.1.3 V_HYST").Result.Value);
		}

		// Job 5: the sequence selection dialog (through the configuration dialog) picks the behavioural sequence the
		// behavioural test then plays.
		[Fact]
		public void Job5_SequenceSelectionDialogAndBehavioralTest()
		{
			CPhyStation station = new CPhyStation();
			CPhyProduct product = Create(station);
			OperateConfigureDialog("selectSequenceButton");
			Assert.True(product.Configured = TestUi.Invoke(() => product.Configure()));
			Assert.Equal("Other.seq", product.BehavioralSequenceFile.Value);
			Operate();
			Run(station, product, "Test 2.2.3");
			Assert.NotEmpty(Directory.GetFiles(Path.Combine(m_Dir, "Temp"), "Invalid_Escape_Mode_Entry*.html"));
		}

		// The receiver licence check: with the M8000 connected (a stand-in reports no host licences) Configure refuses.
		[Fact]
		public void Licence_ReceiverTestsRefusedWhenTheConnectedM8000HasNoLicence()
		{
			CPhyStation station = new CPhyStation();
			CPhyProduct product = Create(station, () => Connect(station.M8000System, Device("Keysight Technologies,M8020A,SN1,1.0")));
			product.ShowConfigDialog = false;
			Assert.False(product.Configure());
			Assert.True(Logged("No License installed for MIPI C-Phy Rx Tests."));
		}

		// The sequence files that the product and its procedures name, and the ISI calibration's S-parameter file, ship
		// under the program folder (Root\Pattern\CPhy, Root\SParameter\CPhy) and load through the procedures.
		[Fact]
		public void ShippedSequenceAndSParameterFilesLoadFromTheProgramFolder()
		{
			CPhyStation station = new CPhyStation();
			CPhyProduct product = Configured(station);
			Assert.True(VFDirectories.SetDirectory("Root", VFComponentLoader.DllFolder));
			CPhyProcedure procedure = (CPhyProcedure)Procedure(product, "ISI Calibration");
			foreach (string name in new[] { product.HsSequenceFile.Value, product.LpSequenceFile.Value, product.BehavioralSequenceFile.Value,
				"CPhyJitterCalibration.seq", "ULPEntry.seq", "ULP.seq", "Init.seq" })
				Assert.True(procedure.LoadSequenceFromFile(name, false), name);
			Assert.True(station.CPhyFrameGenerator.SetISI("SParam.s6p"));
		}

		// The LP and HS level sweeps run downward (InitCalTables makes the tables decreasing): the offline calibrations pass and store
		// their tables (HS after the LP calibrations of the lane).
		[Fact]
		public void LevelCalibrations_DownwardSweepsPassAndStoreTheirTables()
		{
			CPhyStation station = new CPhyStation();
			CPhyProduct product = Configured(station);
			string dir = Path.Combine(m_Dir, "Calibrations", "Offline", "CPhy");
			Run(station, product, "LP Level Calibration High Data0 A", "LP Level Calibration Low Data0 A");
			Assert.Equal(ProcedureResultType.Passed, Procedure(product, "LP Level Calibration High Data0 A").Result.Value);
			Assert.True(File.Exists(Path.Combine(dir, "LPHighLevelCalibrationA0.txt")));
			// Wires B and C take A's tables, so that the HS calibration finds the lane's LP calibrations.
			foreach (string table in new[] { "LPHighLevelCalibration", "LPLowLevelCalibration" })
				foreach (string wire in new[] { "B0.txt", "C0.txt" })
					File.Copy(Path.Combine(dir, table + "A0.txt"), Path.Combine(dir, table + wire));
			// A coarser step than the default that still ends on the minimum level.
			((VFValue)Procedure(product, "HS Level Calibration Data0 A").Properties.Cast<VFObject>().First(p => p.Name == "Step Size")).Value = 0.13;
			Run(station, product, "HS Level Calibration Data0 A");
			Assert.Equal(ProcedureResultType.Passed, Procedure(product, "HS Level Calibration Data0 A").Result.Value);
			Assert.True(File.Exists(Path.Combine(dir, "HSLevelCalibrationA0.txt")));
		}

		// The e-Spike calibration is lane Data0's (the only lane the product adds it for): it passes and stores ESpikeA0, and its
		// connection is the station's LP levels connection of the line (it ran for "Automatic", which the generator refuses).
		[Fact]
		public void ESpikeCalibration_Data0PassesStoresItsTableAndFindsItsConnection()
		{
			CPhyStation station = new CPhyStation();
			CPhyProduct product = Configured(station);
			StoreLevelCalibrations(station);
			CPhyProcedure espike = (CPhyProcedure)product.Procedures.First(p => p.ProcedureID == 5110080);
			// Two energies at two thresholds.
			foreach (var p in new[] { Tuple.Create("Max Energy Value", 3e-10), Tuple.Create("Max Threshold Difference", 0.1) })
				((VFValue)espike.Properties.Cast<VFObject>().First(o => o.Name == p.Item1)).Value = p.Item2;
			Run(station, product, espike.Name);
			Assert.Equal(ProcedureResultType.Passed, espike.Result.Value);
			Assert.True(File.Exists(Path.Combine(m_Dir, "Calibrations", "Offline", "CPhy", "ESpikeA0.txt")));
			Assert.DoesNotContain("not found", station.GetConnection(espike.GetConnectionName()).Description);
		}

		// 2.1.5 takes the e-Spike tables stored offline in an offline run (as CheckLevelsCalibrations does; refused only online).
		[Fact]
		public void PulseRejection_OfflineRunTakesOfflineESpikeTables()
		{
			CPhyStation station = new CPhyStation();
			CPhyProduct product = Configured(station);
			StoreLevelCalibrations(station);
			foreach (CPhyCalibrationTypeE type in new[] { CPhyCalibrationTypeE.ESpikeA, CPhyCalibrationTypeE.ESpikeB, CPhyCalibrationTypeE.ESpikeC })
			{
				VFCalTable2dim table = (VFCalTable2dim)station.CPhyFrameGenerator.GetCalibrationTable("Data0", type, true);
				table.Clear();
				List<double> energies = new List<double> { 2e-10, 4e-10, 6e-10 };
				table.AppendFirstColumn(0.05, energies, energies.Select(e => e - 0.05 * 2e-10).ToList());
				foreach (double threshold in new[] { 0.1, 0.15 })
					table.AppendFurtherColumn(threshold, new System.Collections.ArrayList(energies.Select(e => e - threshold * 2e-10).ToList()));
				table.CopyToInitialCalTable();
				table.AddParameter("Logic1", "0.74");
				table.AddParameter("Logic0", "0.55");
				Assert.True(station.CalData.SaveCalTable(table, Path.Combine(m_Dir, "Calibrations", "CPhy"), true));
			}
			Run(station, product, "Test 2.1.5 LP-RX Input pos.");
			Assert.False(Logged("One or more of the e-Spike calibration is missing"));
			Assert.Equal(ProcedureResultType.Passed, Procedure(product, "Test 2.1.5 LP-RX Input pos.").Result.Value);
		}

		// 2.2.1 in compliance mode (the default) tests T_INIT at the spec minimum alone, and passes there.
		[Fact]
		public void TInit_ComplianceModePassesAtTheSpecMinimum()
		{
			CPhyStation station = new CPhyStation();
			CPhyProduct product = Configured(station);
			Assert.True(product.ComplianceMode);
			Run(station, product, "Test 2.2.1");
			Assert.Equal(ProcedureResultType.Passed, Procedure(product, "Test 2.2.1").Result.Value);
		}

		// 2.3.2 with V_IHHS edited after the product was created: the first step (it fails) drives the edited
		// levels, those of the swing it reports.
		[Fact]
		public void Vidth_FirstStepDrivesTheLevelsEditedAfterCreation()
		{
			CPhyStation station = new CPhyStation();
			CPhyProduct product = Configured(station);
			StoreLevelCalibrations(station);
			((VFValue)Procedure(product, "Test 2.3.2").Properties.Cast<VFObject>().First(p => p.Name == "V_IHHS")).Value = 0.35;
			m_Answers.Enqueue(ButtonE.Green);
			m_Answers.Enqueue(ButtonE.Red);
			Run(station, product, "Test 2.3.2");
			Assert.True(Logged("Testing V_OD = 350 mV, V_CM = 262.5 mV"));
			Assert.Equal(0.35, station.CPhyFrameGenerator.CPhyLevels.V_AHigh, 6);
			Assert.Equal(0.175, station.CPhyFrameGenerator.CPhyLevels.V_ALow, 6);
		}

		// A BER limit typed into the configuration dialog is kept (the maximum was below the default).
		[Fact]
		public void BerLimit_TypedValueKept()
		{
			CPhyProduct product = Create(new CPhyStation());
			((VFValue)product.Properties.Cast<VFObject>().First(p => p.Name == "BER Limit")).StringValue = "1E-9";
			Assert.Equal(1e-9, product.BerLimit);
		}

		[Fact]
		public void JitterCalibration_UnknownTypeRefused()
		{
			Assert.Throws<NotImplementedException>(() => new JitterCalibration(1, CPhyChannelE.Channel_0, 2.5e9, "RJ"));
		}

		// The offline reader asked twice: Yes, then the decision form closed without Yes or No, which reads as the
		// failure default (100 errors in 100 bits), not as the earlier Yes.
		[Fact]
		public void OfflineReaderFormClosedWithoutAnswer_ReadsTheFailureDefault()
		{
			Operate(f =>
			{
				if (!(f is VFSynchronizedUserDecisionForm)) return false;
				if (f.Tag as string == "asked") f.BeginInvoke(new System.Action(f.Close));
				else { f.Tag = "asked"; ((VFSynchronizedUserDecisionForm)f).PerformClick(ButtonE.Green); }
				return true;
			});
			CPhyOfflineBerReader reader = TestUi.Invoke(() => new CPhyOfflineBerReader());
			double bits, errors;
			reader.GetCounter(out bits, out errors);
			Assert.Equal(0, errors);
			reader.GetCounter(out bits, out errors);
			Assert.Equal(100, errors);
		}
	}
}
