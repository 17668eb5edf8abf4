using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ScpiDevice;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Stations;
using TelbeRen.ValiFrame.UserInterface;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Parts 027 (DPhyStation.dll) and 020 (CPhyStation.dll), loaded by file name as the start loads them, with the
	/// start's settings mode (XmlDocument2) and folders of their own: with no instruments stored, the stations fill in
	/// their offline defaults; stored instruments point at 127.0.0.1.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class StationsTests : IDisposable
	{
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "StationsTests_" + Guid.NewGuid().ToString("N"));
		private readonly SettingsModeE m_OldMode = VFComponent.SettingsMode;
		private readonly string m_OldSettings = VFPropertyOwner.Settings.OuterXml;
		private readonly List<string> m_Log = new List<string>();
		private Form m_Form;

		public StationsTests()
		{
			VFComponent.SettingsMode = SettingsModeE.XmlDocument2;
			VFPropertyOwner.ClearSettings();
			foreach (string name in new[] { "Root", "Temp", "Calibrations" })
			{
				Directory.CreateDirectory(Path.Combine(m_Dir, name));
				Assert.True(VFDirectories.SetDirectory(name, Path.Combine(m_Dir, name)));
			}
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

		// The station as the start gets it: its DLL by file name, through its VFInstanceCreator, created on the UI thread.
		private static T Create<T>(string dll, out bool created) where T : VFStation
		{
			VFComponent component;
			IVFComponentClass station;
			Assert.True(new VFComponentLoader().Load(dll, out component));
			Assert.True(component.CreateInstance(out station));
			created = TestUi.Invoke(() => ((VFStation)station).OnCreate());
			return (T)station;
		}

		// The configuration panel shown in a window; the system combo box set as the operator sets it.
		private void ChooseSystem(VFStation station, int index)
		{
			TestUi.Invoke(() =>
			{
				m_Form = new Form { ShowInTaskbar = false };
				m_Form.Controls.Add(station.ConfigurationPanel);
				m_Form.Show();
				((ComboBox)station.ConfigurationPanel.Controls.Find("SystemConfigurationComboBox", true).Single()).SelectedIndex = index;
			});
		}

		// Job 1
		[Fact]
		public void DPhyJob1_CreatedOfflineWithSetupsCalTablesEditorAndPanel()
		{
			bool created;
			DPhyStation station = Create<DPhyStation>("DPhyStation.dll", out created);
			Assert.True(created);
			Assert.Equal("D-Phy Station", station.Name);
			Assert.True(station.Dso.Offline && station.M8190_1System.Offline && station.M8190_2System.Offline && station.M8000System.Offline);
			Assert.True(station.AWGsOffline);
			Assert.IsType<ValiFrame.Instruments.DPhyEditor>(station.DPhyEditor);
			Assert.NotNull(station.MipiFrameGenerator);
			Assert.Contains("DUT, Clock P.", station.GetConnection("Receiver Test M8190A").Description);
			Assert.IsType<VFCalTable0dim>(station.CalData.GetCalTable("Mipi_WorstCaseSkew"));

			ChooseSystem(station, 1);
			Assert.Equal(MipiParBERTConfigE.M8195A, station.MipiConfiguration);
			Assert.Contains(station.InstrumentManager.GetInstrument(typeof(VFAgM8195A), 2), station.InstrumentManager.InstrumentInUseList);
			Assert.DoesNotContain(station.InstrumentManager.GetInstrument(typeof(VFAgM8190A), 0), station.InstrumentManager.InstrumentInUseList);
		}

		// The C-PHY station's first job
		[Fact]
		public void CPhyJob1_CreatedOfflineWithFrameGeneratorSetupsAndPanel()
		{
			bool created;
			CPhyStation station = Create<CPhyStation>("CPhyStation.dll", out created);
			Assert.True(created);
			Assert.Equal("C-Phy Station", station.Name);
			Assert.True(station.Dso.Offline && station.M8190_1System.Offline && station.M8190_2System.Offline && station.M8000System.Offline);
			Assert.NotNull(station.CPhyFrameGenerator);
			Assert.Contains("CPhy", station.GetConnection("Receiver Test M8195A").ImageName);

			ChooseSystem(station, 1);
			Assert.Equal(CPhyConfigE.M8195A, station.CPhyConfiguration);
			Assert.Contains(station.InstrumentManager.GetInstrument(typeof(VFAgM8195A), 0), station.InstrumentManager.InstrumentInUseList);
		}

		// With no set-up active, the wiring shown is the receiver test of the configured AWG set.
		[Fact]
		public void CPhyShow_WithoutActiveSetupShowsTheReceiverTestOfTheConfiguration()
		{
			bool created;
			CPhyStation station = Create<CPhyStation>("CPhyStation.dll", out created);
			station.CPhyConfiguration = CPhyConfigE.M8195A;
			VFConnectionSetup shown = TestUi.Invoke(() =>
			{
				station.Show();
				ConnectionSetupDialog dialog = Application.OpenForms.OfType<ConnectionSetupDialog>().Single();
				station.Hide();
				return dialog.GetConnection();
			});
			Assert.Equal("Receiver Test M8195A", shown.Name);
			Assert.Contains("DUT", shown.Description);
		}

		// An instrument stored online at a port where nothing listens: the operator is asked to retry, cancels, and
		// the station is not created.
		[Fact]
		public void InstrumentThatFailsToConnect_OperatorCancelsAndCreationFails()
		{
			VFAgDso dso = new VFAgDso { Offline = false, Address = "TCPIP0::127.0.0.1::1::SOCKET", DllName = "VFAgDso.dll", TimeOut = TimeSpan.FromSeconds(2) };
			Assert.True(dso.StoreSettings(@"Stations\D-Phy Station\Instruments\Instrument0"));
			List<string> asked = new List<string>();
			TestUi.Operator = f => { lock (asked) asked.Add(f.Text); f.Close(); };
			bool created;
			Create<DPhyStation>("DPhyStation.dll", out created);
			Assert.False(created);
			lock (asked) Assert.Contains("Error", asked);
			Assert.True(Logged("Could not connect instruments"));
		}

		// With the M8070 software online (a SCPI device on 127.0.0.1) the editor takes over from the local generator
		// and is told the AWG model cut from the configuration's name; the host reports no licence.
		[Fact]
		public void OnlineM8000_EditorGetsTheAwgModelAndNoLicenceIsInstalled()
		{
			using (ScpiDeviceServer dev = new ScpiDeviceServer("Keysight Technologies,M8020A,SN1,1.0", 0))
			{
				VFAgM8000 m8000 = new VFAgM8000 { Offline = false, Address = AgDrivers.Address(dev), DllName = "VFAgM8000.dll" };
				Assert.True(m8000.StoreSettings(@"Stations\D-Phy Station\Instruments\Instrument0"));
				bool created;
				DPhyStation station = Create<DPhyStation>("DPhyStation.dll", out created);
				Assert.True(created);
				Assert.False(station.M8000System.Offline);
				Assert.Null(station.MipiFrameGenerator);
				Assert.Empty(station.GetInstalledLicenses());
				Assert.Equal("M8190", station.M8000System.QueryString(":PLUG:DPHY:LINK:AWG:MOD? 0"));
				station.InstrumentManager.DisconnectInstruments();
			}
		}

		// The generator's tables come from <Calibrations>\DPhy: a missing table is the neutral one, a stored one is read.
		[Fact]
		public void CalibrationTableMissing_NeutralDefaultUntilStoredInTheDPhyFolder()
		{
			bool created;
			VFCalTable1dim table = (VFCalTable1dim)Create<DPhyStation>("DPhyStation.dll", out created).GetCalibrationTable("Clock", MipiCalibrationTypeE.DiffAmplHs)[0];
			double[] x, y;
			Assert.True(created);
			Assert.True(table.Get(out x, out y));
			Assert.Equal("True", table.GetParameter("Offline").Value);
			Assert.Equal(new double[] { 100, 0 }, y);

			VFCalTable1dim stored = new VFCalTable1dim(table.Name);
			stored.Append(1, 0.5);
			stored.Append(0, 0);
			Directory.CreateDirectory(Path.Combine(m_Dir, "Calibrations", "DPhy"));
			Assert.True(stored.ExportToTextFile(Path.Combine(m_Dir, "Calibrations", "DPhy", table.Name + ".txt")));
			table = (VFCalTable1dim)Create<DPhyStation>("DPhyStation.dll", out created).GetCalibrationTable("Clock", MipiCalibrationTypeE.DiffAmplHs)[0];
			Assert.True(table.Get(out x, out y));
			Assert.Equal(new double[] { 0.5, 0 }, y);
		}
	}
}
