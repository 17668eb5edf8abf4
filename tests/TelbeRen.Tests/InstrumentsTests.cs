/*
 * Exercises the instrument layer against an in-process SCPI device server and temporary files: the
 * instrument manager loading drivers from a settings document, the VISA socket driver, calibration
 * tables, specifications, HDMI coding, MIPI timing files and switch-matrix routing. Each test
 * instance gets its own temp folder, created in the constructor and deleted with its contents in
 * Dispose, so emitted driver DLLs, calibration files and XML files from different tests never
 * meet. The manager tests replace the static settings mode and settings document and restore both
 * in finally blocks. Driver DLLs are emitted at run time with a single creator type derived from
 * one of the nested component classes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using ScpiDevice;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Instruments.Hdmi;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 031: its jobs and the rules they rest on. The manager test changes
	/// SettingsMode and the settings document (restored), hence the collection.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class InstrumentsTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a fresh instance for every test, so the Guid suffix gives each test its own
		/// folder.
		/// </summary>
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "InstrumentsTests_" + Guid.NewGuid().ToString("N"));

		public InstrumentsTests() { Directory.CreateDirectory(m_Dir); }

		/// <summary>
		/// Recursive delete, so everything a test wrote below m_Dir goes with it.
		/// </summary>
		public void Dispose() { Directory.Delete(m_Dir, true); }

		private static string AddressOf(ScpiDeviceServer device)
		{
			return "TCPIP0::127.0.0.1::" + device.Port + "::SOCKET";
		}

		/// <summary>
		/// What a VISA driver's VFInstanceCreator does. The name holds no "VFInstanceCreator":
		/// TelbeRen.Tests.dll has its plug-in already (BaseTests), and the loader takes one per DLL.
		/// </summary>
		public class ScpiDriverComponent : VFComponent
		{
			/// <summary>
			/// Reports OnCreate's result, so an instance that fails OnCreate makes creation fail.
			/// </summary>
			public override bool CreateInstance(out IVFComponentClass instance)
			{
				instance = new VFVisaInstrument("SCPI Device");
				return instance.OnCreate();
			}

			/// <summary>
			/// Offline entries get the same instrument type as online ones.
			/// </summary>
			public override bool CreateOfflineInstance(out IVFComponentClass instance) { return CreateInstance(out instance); }
		}

		/// <summary>
		/// A driver whose GetSettings fails while its stored address is empty.
		/// </summary>
		public class AddressRequiredDriverComponent : VFComponent
		{
			/// <summary>
			/// Lets a test make exactly one instrument of a list fail to load by leaving its
			/// address empty.
			/// </summary>
			private class AddressRequiredInstrument : VFVisaInstrument
			{
				public AddressRequiredInstrument() : base("SCPI Device") { }

				/// <summary>
				/// The base call runs first, so Address has been read from the settings before it
				/// is checked; with "" stored the result is false even when the base call
				/// succeeded.
				/// </summary>
				public override bool GetSettings(string registryParentKey) { return base.GetSettings(registryParentKey) && Address != ""; }
			}

			public override bool CreateInstance(out IVFComponentClass instance)
			{
				instance = new AddressRequiredInstrument();
				return instance.OnCreate();
			}

			public override bool CreateOfflineInstance(out IVFComponentClass instance) { return CreateInstance(out instance); }
		}

		/// <summary>
		/// A driver DLL as the manager finds one: its VFInstanceCreator derives from ScpiDriverComponent,
		/// or from the component given.
		/// </summary>
		private string WriteDriverDll(Type component = null)
		{
			// The assembly is saved into m_Dir so the manager finds it as a file on disk; the Guid
			// keeps each assembly's identity distinct while the file name stays VFScpiDevice.dll.
			AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(
				new AssemblyName("VFScpiDevice" + Guid.NewGuid().ToString("N")), AssemblyBuilderAccess.Save, m_Dir);
			TypeBuilder creator = assembly.DefineDynamicModule("VFScpiDevice", "VFScpiDevice.dll")
				.DefineType("VFInstanceCreator", TypeAttributes.Public, component ?? typeof(ScpiDriverComponent));
			// A public parameterless constructor that chains to the base class's parameterless
			// one.
			creator.DefineDefaultConstructor(MethodAttributes.Public);
			// The type must be completed before Save writes the module.
			creator.CreateType();
			assembly.Save("VFScpiDevice.dll");
			// Full path, which is what the settings' Dll property holds and what DllName is
			// compared against.
			return Path.Combine(m_Dir, "VFScpiDevice.dll");
		}

		private static string InstrumentFolder(string name, string dll, bool offline, string address)
		{
			// The bool is concatenated as True or False and all values go in unescaped, so names
			// and addresses must not contain quotes or angle brackets; Timeout 00:00:02 is read
			// back as two seconds.
			return "<Folder name='" + name + "'><Property name='Dll'>" + dll + "</Property><Property name='Offline'>" + offline
				+ "</Property><Property name='Address'>" + address + "</Property><Property name='Timeout'>00:00:02</Property></Folder>";
		}

		// Job 1: the instrument manager
		[Fact]
		public void Manager_LoadsDriversFromSettingsConnectsInUseAndSavesListAgain()
		{
			// Static settings mode and document are captured here and put back in finally,
			// whatever the asserts do.
			SettingsModeE oldMode = VFComponent.SettingsMode;
			string oldSettings = VFPropertyOwner.Settings.OuterXml;
			string dll = WriteDriverDll();
			try
			{
				// Port 0 is passed to the server, and the port it actually listens on is read back
				// through AddressOf.
				using (ScpiDeviceServer device = new ScpiDeviceServer("TelbeRen,VF1000,SN42,1.2.3", 0))
				{
					// The settings file of the products (XmlDocument2); the offline entry points at the
					// same device, so connecting it by mistake shows instead of hanging on a dialog.
					VFComponent.SettingsMode = SettingsModeE.XmlDocument2;
					VFPropertyOwner.ClearSettings();
					// The nested Folder names form the backslash path given to LoadInstruments;
					// entries become instruments in document order.
					VFPropertyOwner.Settings.LoadXml("<ValiFrame><Folder name='Stations'><Folder name='Test Station'><Folder name='Instruments'>"
						+ InstrumentFolder("Instrument0", dll, false, AddressOf(device))
						+ InstrumentFolder("Instrument1", dll, true, AddressOf(device)) + "</Folder></Folder></Folder></ValiFrame>");

					VFInstrumentManager manager = new VFInstrumentManager();
					Assert.True(manager.LoadInstruments(@"Stations\Test Station\Instruments"));
					Assert.Equal(2, manager.InstrumentList.Count);
					IVFInstrument online = manager.InstrumentList[0], offline = manager.InstrumentList[1];
					Assert.Equal(new[] { false, true }, manager.InstrumentList.Select(i => i.Offline));
					Assert.All(manager.InstrumentList, i => Assert.Equal(dll, i.DllName));
					Assert.Equal(TimeSpan.FromSeconds(2), online.TimeOut);

					// One instrument is marked by type with index 0 and the other by instance;
					// only the online one ends up connected.
					manager.AddInstrumentInUse(typeof(VFVisaInstrument), 0);
					manager.AddInstrumentInUse(offline);
					// ConnectInstruments still returns true although the offline entry is left
					// unconnected.
					Assert.True(manager.ConnectInstruments());
					Assert.True(online.Connected);
					// Model is the second comma field of the identity string.
					Assert.Equal("VF1000", online.Model);
					Assert.False(offline.Connected);
					Assert.True(manager.DisconnectInstruments());
					Assert.False(online.Connected);

					// With the settings cleared, the reload below can only see what
					// SaveInstruments wrote; saving under the station folder puts the list into
					// its Instruments subfolder.
					VFPropertyOwner.ClearSettings();
					Assert.True(manager.SaveInstruments(@"Stations\Test Station"));
					VFInstrumentManager reloaded = new VFInstrumentManager();
					Assert.True(reloaded.LoadInstruments(@"Stations\Test Station\Instruments"));
					// Dll, Offline, Address and TimeOut are joined per instrument and compared in
					// order, so a reordered or dropped entry fails.
					Assert.Equal(manager.InstrumentList.Select(i => i.DllName + i.Offline + i.Address + i.TimeOut),
						reloaded.InstrumentList.Select(i => i.DllName + i.Offline + i.Address + i.TimeOut));
				}
			}
			finally
			{
				VFComponent.SettingsMode = oldMode;
				VFPropertyOwner.ClearSettings();
				VFPropertyOwner.Settings.LoadXml(oldSettings);
			}
		}

		[Fact]
		public void Manager_LoadThatFailedOnOneInstrumentsSettingsLoadsAllOnTheNextCall()
		{
			SettingsModeE oldMode = VFComponent.SettingsMode;
			string oldSettings = VFPropertyOwner.Settings.OuterXml;
			// Both entries use the driver whose GetSettings needs a non-empty address.
			string dll = WriteDriverDll(typeof(AddressRequiredDriverComponent));
			try
			{
				VFComponent.SettingsMode = SettingsModeE.XmlDocument2;
				VFPropertyOwner.ClearSettings();
				// Both entries are offline and nothing is connected, so the two addresses are
				// never dialled.
				VFPropertyOwner.Settings.LoadXml("<ValiFrame><Folder name='Stations'><Folder name='Test Station'><Folder name='Instruments'>"
					+ InstrumentFolder("Instrument0", dll, true, "TCPIP0::127.0.0.1::5025::SOCKET")
					+ InstrumentFolder("Instrument1", dll, true, "") + "</Folder></Folder></Folder></ValiFrame>");
				VFInstrumentManager manager = new VFInstrumentManager();
				// One instrument's failing GetSettings makes the whole load return false.
				Assert.False(manager.LoadInstruments(@"Stations\Test Station\Instruments"));

				// The missing address is entered and the station connects again.
				VFPropertyOwner.Settings.SelectSingleNode("//Folder[@name='Instrument1']/Property[@name='Address']").InnerText = "TCPIP0::127.0.0.1::5026::SOCKET";
				// The second call on the same manager must yield exactly the two configured
				// instruments, nothing left over from the failed call.
				Assert.True(manager.LoadInstruments(@"Stations\Test Station\Instruments"));
				Assert.Equal(new[] { "TCPIP0::127.0.0.1::5025::SOCKET", "TCPIP0::127.0.0.1::5026::SOCKET" }, manager.InstrumentList.Select(i => i.Address));
			}
			finally
			{
				VFComponent.SettingsMode = oldMode;
				VFPropertyOwner.ClearSettings();
				VFPropertyOwner.Settings.LoadXml(oldSettings);
			}
		}

		[Fact]
		public void Manager_DriverFileThatCannotBeLoadedGivesNoInstrument()
		{
			// A path to a file that does not exist yields null rather than an exception.
			Assert.Null(new VFInstrumentManager().GetInstrumentFromDllFileName(Path.Combine(m_Dir, "NoDriver.dll"), true));
		}

		// Job 2: a VISA driver on the SCPI device stand-in
		[Fact]
		public void Visa_SendsSettingsReadsThemBackAndReportsDeviceError()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("TelbeRen,VF1000,SN42,1.2.3", 0))
			{
				VFVisaInstrument instrument = new VFVisaInstrument("SCPI Device");
				instrument.Connect(AddressOf(device), TimeSpan.FromSeconds(5), true, true);
				Assert.True(instrument.Connected);
				// The fourth comma field of the identity becomes InstrumentRevision.
				Assert.Equal("1.2.3", instrument.InstrumentRevision);

				instrument.SendCommand(":SOURce1:VOLTage 0.35");
				// Set with long mnemonics and queried with short ones, so the server accepts both
				// forms; the value is compared to 12 digits.
				Assert.Equal(0.35, instrument.QueryDouble("Amplitude", ":SOUR1:VOLT?"), 12);
				instrument.SendCommand(":OUTP1 ON");
				Assert.True(instrument.QueryBool("Output", ":OUTPut1?"));
				// A negative value and short.MinValue check the sign handling of the binary block
				// in both directions.
				short[] samples = { 1, -2, 300, short.MinValue };
				instrument.SendBlock(":TRAC1:DATA ", samples);
				Assert.Equal(samples, instrument.QueryInt16Array("Trace", ":TRAC1:DATA?"));

				// The queued error surfaces on the next command, and the exception message carries
				// both the code and the text.
				device.QueueError("-222,\"Data out of range\"");
				VFInstrumentException error = Assert.Throws<VFInstrumentException>(() => instrument.SendCommand(":SOUR1:VOLT 99"));
				Assert.Contains("-222,\"Data out of range\"", error.Message);

				instrument.Disconnect();
				Assert.False(instrument.Connected);
			}
		}

		[Fact]
		public void Visa_UnsupportedAddressFailsAndUnconnectedInstrumentDoesNoIo()
		{
			VFVisaInstrument instrument = new VFVisaInstrument("SCPI Device");
			// An INSTR resource string throws and leaves the instrument unconnected.
			Assert.Throws<VFInstrumentException>(() => instrument.Connect("TCPIP0::127.0.0.1::inst0::INSTR", TimeSpan.FromSeconds(1), true, false));
			Assert.False(instrument.Connected);

			// While unconnected, commands, blocks and error checks do nothing and queries return
			// defaults: "", 0, false and an empty array.
			instrument.SendCommand("*RST");
			instrument.SendBlock(":TRAC1:DATA ", new byte[] { 1 });
			instrument.CheckForError();
			Assert.Equal("", instrument.QueryString("*IDN?"));
			Assert.Equal(0, instrument.QueryDouble("Amplitude", ":VOLT?"));
			Assert.False(instrument.QueryBool("Output", ":OUTP?"));
			Assert.Empty(instrument.QueryInt16Array("Trace", ":TRAC1:DATA?"));
		}

		[Fact]
		public void Visa_TimeoutSetOnOpenSessionEndsSilentQuery()
		{
			// The OS backlog accepts the TCP connection without AcceptTcpClient ever being called,
			// so queries on it get no answer.
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			try
			{
				VFVisaInstrument instrument = new VFVisaInstrument("SCPI Device");
				// Connected with 30 s; lowering to 300 ms on the open session must take effect,
				// and the 10 s bound is well under 30 s, so a pass shows the new value was
				// applied.
				instrument.Connect("TCPIP0::127.0.0.1::" + ((IPEndPoint)silent.LocalEndpoint).Port + "::SOCKET", TimeSpan.FromSeconds(30), false, false);
				instrument.TimeOut = TimeSpan.FromMilliseconds(300);
				Stopwatch watch = Stopwatch.StartNew();
				Assert.Throws<VFInstrumentException>(() => instrument.QueryString("*IDN?"));
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "took " + watch.Elapsed);
				instrument.Disconnect();
			}
			finally
			{
				// Stopping the listener releases its port.
				silent.Stop();
			}
		}

		[Fact]
		public void Visa_UndefinedHeaderIsCommandNotSupportedAndQueueIsReadEmpty()
		{
			using (ScpiDeviceServer device = new ScpiDeviceServer("TelbeRen,VF1000,SN42,1.2.3", 0))
			{
				VFVisaInstrument instrument = new VFVisaInstrument("SCPI Device");
				instrument.Connect(AddressOf(device), TimeSpan.FromSeconds(5), false, false);
				// Two errors are queued ahead of the command.
				device.QueueError("-113,\"Undefined header\"");
				device.QueueError("-222,\"Data out of range\"");
				// Code -113 maps to the command-not-supported exception.
				Assert.Throws<VFInstrumentCommandNotSupportedException>(() => instrument.SendCommand(":SOUR1:JITT 1"));
				// This command raises nothing, so the whole queue, including -222, was read during
				// the first failure.
				instrument.SendCommand(":SOUR1:VOLT 0.2");
				instrument.Disconnect();
			}
		}

		// Job 3: calibration tables and CalData
		[Fact]
		public void CalTables_ExportedToFolderLoadedByCalDataAndInterpolated()
		{
			// Tables are written below m_Dir\Calibrations.
			CalData saved = new CalData { CalTablesRootPath = Path.Combine(m_Dir, "Calibrations") };
			VFCalTable0dim levels = new VFCalTable0dim("Levels");
			levels.Append(0.1);
			levels.Append(0.4);
			VFCalTable1dim gain = new VFCalTable1dim("Gain");
			// Gain points (0,0), (1,100) and (2,150) feed the interpolation checks below.
			Assert.True(gain.Append(0, 0) && gain.Append(1, 100) && gain.Append(2, 150));
			gain.AddParameter("Instrument", "M8190A: SN42");
			VFCalTable2dim skew = new VFCalTable2dim("Skew");
			// Row 0 has columns 0 and 1 with values 0 and 10; row 1 at the same columns holds 100
			// and 110.
			Assert.True(skew.AppendFirstRow(0, new List<double> { 0, 1 }, new List<double> { 0, 10 }));
			Assert.True(skew.AppendFurtherRow(1, new List<double> { 100, 110 }));
			// Levels only exist offline: loading falls back to Calibrations/Offline/DPhy.
			Assert.True(saved.SaveCalTable(levels, "DPhy", true));
			// Online tables go to Calibrations\DPhy, with no Offline folder in the path.
			Assert.True(saved.SaveCalTable(gain, "DPhy", false));
			Assert.True(saved.SaveCalTable(skew, "DPhy", false));
			Assert.True(File.Exists(Path.Combine(m_Dir, "Calibrations", "Offline", "DPhy", "Levels.txt")));

			CalData loaded = new CalData { CalTablesRootPath = Path.Combine(m_Dir, "Calibrations"), CalTablesSubDirectory = "DPhy" };
			// Empty tables are registered under the saved names; LoadCalTables fills each one from
			// its file.
			loaded.CalTables = new List<VFCalTable> { new VFCalTable0dim("Levels"), new VFCalTable1dim("Gain"), new VFCalTable2dim("Skew") };
			Assert.True(loaded.LoadCalTables());

			VFCalTable0dim levelsIn = (VFCalTable0dim)loaded.GetCalTable("Levels");
			double x, y, z;
			Assert.Equal(2, levelsIn.Count);
			// Index 1 is the second value appended, 0.4.
			Assert.True(levelsIn.Get(1, out x));
			Assert.Equal(0.4, x, 12);
			VFCalTable1dim gainIn = (VFCalTable1dim)loaded.GetCalTable("Gain");
			Assert.Equal("M8190A: SN42", gainIn.GetParameter("Instrument").Value);
			// 1.5 lies midway between (1,100) and (2,150): 100 + 0.5 × 50 = 125.
			Assert.True(gainIn.GetInitialY(1.5, out y));
			Assert.Equal(125, y, 9);
			// The inverse lookup: y 50 lies midway between (0,0) and (1,100), so x is 0.5.
			Assert.True(gainIn.GetInitialX(50, out x));
			Assert.Equal(0.5, x, 9);
			Assert.True(gainIn.IsValid());
			VFCalTable2dim skewIn = (VFCalTable2dim)loaded.GetCalTable("Skew");
			// At row 0.5 and column 0.5: row 0 gives 5, row 1 gives 105, and their midpoint is 55.
			Assert.True(skewIn.Get(0.5, 0.5, out z));
			Assert.Equal(55, z, 9);
		}

		[Theory]
		[InlineData("ID:", "4 (\"FLOAT_VALUES\")")]
		[InlineData("Used size:", "4")]
		[InlineData("Values:", "5, 0")]
		[InlineData("Temperature at calibration:", "warm")]
		public void CalTable_BadTextFileIsRefused(string label, string badLine)
		{
			VFCalTable1dim gain = new VFCalTable1dim("Gain");
			Assert.True(gain.Append(0, 0) && gain.Append(1, 100) && gain.Append(2, 150));
			string file = Path.Combine(m_Dir, "Gain.txt");
			// A valid file is written first, so each case differs from it in one line only.
			Assert.True(gain.ExportToTextFile(file));
			List<string> lines = File.ReadAllLines(file).ToList();
			lines[lines.IndexOf(label) + 1] = badLine;
			File.WriteAllLines(file, lines);
			// A fresh table, so nothing from the exported one can make the import pass.
			Assert.False(new VFCalTable1dim("Gain").ImportFromTextFile(file));
		}

		[Fact]
		public void CalTable_EntryBreakingMonotonyOrDacRangeIsRefused()
		{
			VFCalTable1dim gain = new VFCalTable1dim("Gain") { MonotonyY = MonotonyType.Increasing };
			Assert.True(gain.Append(0, 0) && gain.Append(1, 100));
			// Y 50 after 100 breaks increasing monotony and is refused.
			Assert.False(gain.Append(2, 50));
			Assert.True(gain.RemoveAt(2));
			Assert.False(gain.Append(0.5, 150));
			// MaxDAC 1000 makes 1001 out of range.
			VFCalTable1dim dac = new VFCalTable1dim("Delay DAC") { TableType = CalTableType.DAC_CAL1, MaxDAC = 1000 };
			Assert.False(dac.Append(0, 1001));
			// The refused entry leaves the table empty.
			Assert.Equal(0, dac.Count);
		}

		// The string form is what the instrument exchanges: dot decimals on any culture.
		[Fact]
		public void CalTable_StringFormRoundTripsOnCommaCulture()
		{
			// The asserts inside run while a comma-decimal culture is set.
			TestUi.InCommaCulture(() =>
			{
				VFCalTable0dim levels = new VFCalTable0dim("Levels");
				levels.Append(0.25);
				levels.Append(1.5);
				VFCalTable1dim gain = new VFCalTable1dim("Gain");
				Assert.True(gain.Append(0.5, 2.5) && gain.Append(1.5, 7.25));
				// Values are written with a dot and an f suffix, not as 0,25 or 1,5.
				Assert.EndsWith(",0.25f,1.5f)", levels.ToString());

				VFCalTable0dim levelsIn = new VFCalTable0dim("Levels");
				VFCalTable1dim gainIn = new VFCalTable1dim("Gain");
				Assert.True(levelsIn.FromString(levels.ToString()) && gainIn.FromString(gain.ToString()));
				double x, y;
				Assert.True(levelsIn.Get(1, out x));
				Assert.Equal(1.5, x, 6);
				// Point 1 is the second appended pair, (1.5, 7.25).
				Assert.True(gainIn.Get(1, out x, out y));
				Assert.Equal(1.5, x, 6);
				Assert.Equal(7.25, y, 6);
			});
		}

		// Job 4: specifications
		[Fact]
		public void Specifications_CheckValuesAgainstLimits()
		{
			// An absolute 0.01 V plus 5 % of the set value: at 1.0 V the allowed deviation is 0.01
			// + 0.05 = 0.06, so the band is 0.94 to 1.06 V.
			VFSpecification level = new VFSpecification("Level", new VFValue(0.01, UnitType.Voltage), new VFValue(5, UnitType.Percentage));
			VFValue set = new VFValue(1.0, UnitType.Voltage);
			// A reading of 1.05 V lies inside the band.
			Assert.True(level.IsWithin(new VFUncertainValue("Level", 1.05, 0, UnitType.Voltage), set));
			// A reading of 0.93 V falls below 0.94 V.
			Assert.False(level.IsWithin(new VFUncertainValue("Level", 0.93, 0, UnitType.Voltage), set));
			// 1.05 with uncertainty 0.02 can reach 1.07, above 1.06, so it fails.
			Assert.False(level.IsWithin(new VFUncertainValue("Level", 1.05, 0.02, UnitType.Voltage), set));
			// The specification is stored as row 0 and rebuilt from that row.
			System.Data.DataTable table = VFSpecification.GetNewDataTable();
			level.SaveToDataTable(table);
			VFSpecification stored = VFSpecification.LoadFromDataTable(table, 0);
			// Limits are deviations around the set value, not absolute levels.
			Assert.Equal(0.06, stored.GetUpperLimit(set), 9);
			Assert.Equal(-0.06, stored.GetLowerLimit(set), 9);

			// Limits 0 to 0.2 at 1e9 and 0 to 0.4 at 2e9; at 1.5e9 the interpolated upper limit is
			// 0.3.
			VFUserDefinedSpecification jitter = new VFUserDefinedSpecification("Jitter", new double[] { 1e9, 2e9 }, new double[] { 0, 0 }, new double[] { 0.2, 0.4 });
			VFValue rate = new VFValue(1.5e9, UnitType.Frequency);
			// 0.25 is under the interpolated 0.3.
			Assert.True(jitter.IsWithin(new VFUncertainValue("Jitter", 0.25, 0, UnitType.NoUnit), rate));
			// 0.35 is over the interpolated 0.3.
			Assert.False(jitter.IsWithin(new VFUncertainValue("Jitter", 0.35, 0, UnitType.NoUnit), rate));
		}

		[Fact]
		public void Specifications_NonFiniteReadingOrUncertaintyFails()
		{
			// No relative part, only the absolute 1 V.
			VFSpecification level = new VFSpecification("Level", new VFValue(1.0, UnitType.Voltage), null);
			VFUserDefinedSpecification jitter = new VFUserDefinedSpecification("Jitter", new double[] { 1e9 }, new double[] { -1 }, new double[] { 1 });
			// A NaN or infinite reading and a NaN uncertainty each fail against both kinds of
			// specification.
			foreach (VFUncertainValue reading in new[] { new VFUncertainValue(double.NaN, 0, UnitType.Voltage),
				new VFUncertainValue(double.PositiveInfinity, 0, UnitType.Voltage), new VFUncertainValue(0, double.NaN, UnitType.Voltage) })
			{
				Assert.False(level.IsWithin(reading));
				Assert.False(jitter.IsWithin(reading, 1e9));
			}
		}

		// Job 5: HDMI coding
		[Fact]
		public void Hdmi_TmdsTerc4AndScramblerCodeAndDecode()
		{
			HdmiCoding coding = new HdmiCoding();
			int balance = 0;
			// One coder encodes all 256 bytes, so disparity carries from word to word; each word
			// must decode back to its byte.
			for (int b = 0; b < 256; b++)
			{
				string code = coding.Code8_10(false, false, b);
				Assert.Equal(b, coding.DecodeTmds(code));
				// Each 10-bit word adds ones minus zeros, 2 × ones − 10, to the running total.
				balance += 2 * code.Count(c => c == '1') - 10;
			}
			// The running disparity is the DC balance of everything sent so far.
			Assert.Equal(balance, 2 * coding.Disparity);
			// Bit 0 first: 0x00 is sent as q_m with the XOR flag (bit 8) set.
			Assert.Equal("0000000010", new HdmiCoding().Code8_10(false, false, 0));
			// Terc4Coding returns a 10-character bit string, and the word for 0 is pinned here.
			Assert.Equal("0011100101", coding.Terc4Coding(0));
			// All 16 TERC4 values and all 4 control codes must round-trip.
			for (int d = 0; d < 16; d++)
			{
				Assert.Equal(d, coding.Terc4Decoding(coding.Terc4Coding(d)));
			}
			for (int c = 0; c < 4; c++)
			{
				Assert.Equal(c, coding.DecodeControlPeriod(coding.ControlPeriodCoding(c)));
			}

			// x^16+x^5+x^4+x^3+1 is maximal: the lane seed comes back after 65535 steps, not before.
			coding.InitScrambler(1);
			// The step cap of 70000 stops the loop if the register never returns to the seed.
			int steps = 0;
			do
			{
				coding.NextLfsr();
				steps++;
			}
			while (coding.m_Lfsr != coding.seed[1] && steps < 70000);
			// A maximal 16-bit register cycles through 2^16 − 1 = 65535 states.
			Assert.Equal(65535, steps);
			// Each scrambling starts from the same re-seeded state, so applying the sequence a
			// second time restores the byte.
			coding.InitScrambler(1);
			string sent = coding.ScrambledByte("10110010");
			Assert.NotEqual("10110010", sent);
			coding.InitScrambler(1);
			Assert.Equal("10110010", coding.ScrambledByte(sent));
		}

		[Fact]
		public void Hdmi_SourceProductDescriptionPacketLabelsChecksumBeforeItsPayload()
		{
			// Header 0x83, version 1, length 25: body byte 0 is the checksum, as in the other
			// InfoFrames, and the 25 payload bytes follow it.
			DataPacket packet = new DataPacket(new byte[] { 0x83, 0x01, 0x19 }.Concat(new byte[28]).ToArray());
			Assert.Equal(DataPacketE.SPD, packet.PacketType);
			Assert.Equal("Checksum", packet.DataDescription[0]);
			Assert.Equal("Vendor Name Character 1", packet.DataDescription[1]);
			// Eight vendor-name characters occupy indexes 1 to 8, so the product description
			// starts at 9.
			Assert.Equal("Product Description Character 1", packet.DataDescription[9]);
			Assert.Equal("Source Information", packet.DataDescription[25]);
			Assert.Equal("Null Byte", packet.DataDescription[26]);
		}

		// Job 6: MIPI timings and levels
		[Fact]
		public void MipiTimings_SavedToFileAndLoadedBack()
		{
			// Fields are set through an object reference, so for a value type they land in one
			// boxed copy that the cast below unboxes.
			object boxed = new MipiTimings { Mode = MipiModeE.Burst };
			double value = 1;
			foreach (FieldInfo field in typeof(MipiTimings).GetFields().Where(f => f.FieldType == typeof(double)))
			{
				// Each double gets a distinct value (1e-9, 2e-9, ...), so swapped fields after a
				// reload would be caught.
				field.SetValue(boxed, value++ * 1e-9);
			}
			MipiTimings timings = (MipiTimings)boxed;
			string file = Path.Combine(m_Dir, "Timings.xml");
			timings.Save(file);
			MipiTimings loaded = new MipiTimings();
			loaded.Load(file);
			Assert.Equal(timings, loaded);

			MipiLevels levels = new MipiLevels();
			// Each argument sets both the p and n member of its pair.
			levels.SetLevels(-0.05, 1.2, 0.2, 0.25);
			Assert.Equal(new[] { -0.05, -0.05, 1.2, 1.2, 0.2, 0.2, 0.25, 0.25 }, new[] { levels.V_OLp, levels.V_OLn,
				levels.V_OHp, levels.V_OHn, levels.V_ODp, levels.V_ODn, levels.V_CMTXp, levels.V_CMTXn });
		}

		[Fact]
		public void MipiTimings_MissingFileOrOtherTypeThrowsVFException()
		{
			string file = Path.Combine(m_Dir, "Timings.xml");
			new MipiTimings().Save(file);
			// Renaming the type in the file makes it describe a type other than MipiTimings.
			File.WriteAllText(file, File.ReadAllText(file).Replace("MipiTimings", "MipiTimingsV2"));
			MipiTimings timings = new MipiTimings();
			Assert.Throws<VFException>(() => timings.Load(Path.Combine(m_Dir, "Missing.xml")));
			// A file naming another type is refused with VFException.
			Assert.Throws<VFException>(() => timings.Load(file));
			File.WriteAllText(file, "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body>"
				+ "<a1:Version id=\"ref-1\" xmlns:a1=\"http://schemas.microsoft.com/clr/ns/System\"><_Major>1</_Major><_Minor>2</_Minor><_Build>-1</_Build><_Revision>-1</_Revision></a1:Version>"
				+ "</SOAP-ENV:Body></SOAP-ENV:Envelope>");
			// A file holding a System.Version object is refused, and the message names the type it
			// found.
			Assert.Contains("System.Version", Assert.Throws<VFException>(() => timings.Load(file)).Message);
		}

		[Fact]
		public void CmidEeprom_EveryFieldIsCopiedWithTheList()
		{
			VFCMID_EEPROM source = new VFCMID_EEPROM("Board");
			source.AssyNumber = "A-1234";
			source.ManufacturerCode = "M7";
			source.AssyID = 3;
			VFCMID_EEPROM copy = new VFCMID_EEPROM("Board");
			// The three assigned fields must all reach the copy.
			source.CopyTo(copy);
			Assert.Equal(new object[] { "A-1234", "M7", 3 }, new object[] { copy.AssyNumber, copy.ManufacturerCode, copy.AssyID });
		}

		// Job 7: switch matrix routing
		private class SwitchRecorder : IVFSwitch
		{
			/// <summary>
			/// Each SetSwitch call is recorded as "slot:path", in call order.
			/// </summary>
			public readonly List<string> Settings = new List<string>();

			public void SetSwitch(int slot, int path) { Settings.Add(slot + ":" + path); }
		}

		/// <summary>
		/// Slot 3 holds switches 1 and 3, each joining c_n to o1_n or o2_n.
		/// </summary>
		private SwitchSupport ReadMatrix(SwitchRecorder recorder)
		{
			string file = Path.Combine(m_Dir, "Matrix.xml");
			// A Connection joins two endpoints, each an instrument or switch name plus a
			// connector.
			Func<string, string, string, string, string> cable = (i1, c1, i2, c2) => "<Connection><InstrumentOrSwitch>" + i1 + "</InstrumentOrSwitch><InstrumentOrSwitchConnector>"
				+ c1 + "</InstrumentOrSwitchConnector><InstrumentOrSwitch>" + i2 + "</InstrumentOrSwitch><InstrumentOrSwitchConnector>" + c2 + "</InstrumentOrSwitchConnector></Connection>";
			Func<string, string, string> instrument = (name, connectors) => "<Instrument><Name>" + name + "</Name>"
				+ string.Concat(connectors.Split(' ').Select(c => "<Connector><Name>" + c + "</Name></Connector>")) + "</Instrument>";
			// Possible paths inside the slot: c_1 to o1_1 or o2_1, and c_3 to o1_3 or o2_3.
			string possible = string.Concat(new[] { "1", "3" }.SelectMany(n => new[] { "o1_" + n, "o2_" + n },
				(n, o) => "<PossibleConnection><Conn1>c_" + n + "</Conn1><Conn2>" + o + "</Conn2></PossibleConnection>"));
			// The generator reaches only the scope's In1 (via o2_1); the clock reaches the scope's
			// In2 via o2_3 or the counter via o1_3.
			File.WriteAllText(file, "<Switches><ArrayOfInstruments>" + instrument("Generator", "Out") + instrument("Clock", "Out")
				+ instrument("Scope", "In1 In2") + instrument("Counter", "In")
				+ instrument("MatrixSlot3", "c_1 o1_1 o2_1 c_3 o1_3 o2_3").Replace("</Instrument>", possible + "</Instrument>")
				+ "</ArrayOfInstruments><ArrayOfConnections>" + cable("Generator", "Out", "MatrixSlot3", "c_1") + cable("MatrixSlot3", "o2_1", "Scope", "In1")
				+ cable("Clock", "Out", "MatrixSlot3", "c_3") + cable("MatrixSlot3", "o2_3", "Scope", "In2") + cable("MatrixSlot3", "o1_3", "Counter", "In")
				+ "</ArrayOfConnections></Switches>");
			SwitchSupport support = new SwitchSupport();
			support.ReadConfigFile(file);
			// The recorder takes the place of the switch driver, so every setting that is applied
			// can be checked.
			support.SetSwitch(recorder);
			return support;
		}

		[Fact]
		public void Switch_RoutesFromXmlFileSetSlotPathMask()
		{
			SwitchRecorder recorder = new SwitchRecorder();
			SwitchSupport support = ReadMatrix(recorder);
			// Routes are collected inside the transaction and applied only at EndTransaction, as a
			// single setting.
			support.BeginTransaction();
			support.MakeConnectionNew("Generator", "Out", "Scope", "In1");
			support.MakeConnectionNew("Clock", "Out", "Scope", "In2");
			support.EndTransaction();
			// Path 2 on switches 1 and 3 of slot 3: mask 0b101 for driver slot index 2.
			Assert.Equal(new[] { "2:5" }, recorder.Settings);
			Assert.Equal(new[] { "Slot 3; Path 5" }, support.SwitchPathStrings);
		}

		[Fact]
		public void Switch_UnknownRouteOrConflictingPathsThrow()
		{
			SwitchRecorder recorder = new SwitchRecorder();
			SwitchSupport support = ReadMatrix(recorder);
			support.BeginTransaction();
			// No cable path links the generator to the counter.
			Assert.Throws<Exception>(() => support.MakeConnectionNew("Generator", "Out", "Counter", "In"));
			support.MakeConnectionNew("Clock", "Out", "Scope", "In2");
			// The clock to the counter needs o1_3, while the route already made needs o2_3 on the
			// same switch.
			support.MakeConnectionNew("Clock", "Out", "Counter", "In");
			// The conflict is found at EndTransaction, and no setting reaches the switch.
			Assert.Throws<Exception>(() => support.EndTransaction());
			Assert.Empty(recorder.Settings);
		}
	}
}
