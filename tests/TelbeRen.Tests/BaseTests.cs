/*
 * Tests the base library's values with units, settings storage, storage of object lists, the log,
 * the plug-in loader, numerics, the 8b/10b table, connection drawings and the support bundle
 * through their public calls. Each test runs on a fresh instance. The field initialisers capture
 * the static settings mode, the settings document, the log file name and the Info filter before
 * the test body runs, and Dispose puts them back and deletes the temporary folder and any registry
 * key the test made. Work goes to a unique temp folder and a unique registry key name, so runs
 * never see each other's data. Shared helpers build a settings tree and a two-instrument drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Ionic.Zip;
using Microsoft.Win32;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Log2;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 016: its jobs and the rules they rest on. The tests change static state
	/// (SettingsMode, the settings document, the log), which Dispose restores; classes that touch
	/// it join this collection so that they do not run in parallel.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class BaseTests : IDisposable
	{
		/// <summary>
		/// A unique folder for each test instance; the constructor creates it and Dispose deletes
		/// it with everything in it.
		/// </summary>
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "BaseTests_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// A unique settings key, so a registry save never meets a key left over from another run.
		/// </summary>
		private readonly string m_Key = "UnitTest" + Guid.NewGuid().ToString("N");
		/// <summary>
		/// This and the next three are read when the instance is built, before the test changes
		/// them, and are what Dispose restores.
		/// </summary>
		private readonly SettingsModeE m_OldMode = VFComponent.SettingsMode;
		private readonly string m_OldSettings = VFPropertyOwner.Settings.OuterXml;
		private readonly string m_OldLogFile = VFLog2.Instance.Filename;
		private readonly bool m_OldInfoHidden = VFLog2.Instance.LogFilter[VFLogSeverityTypeE.Info];
		/// <summary>
		/// Texts of the entries raised by NewLogEntryInsertFiltered; the handler and the log test
		/// both lock it while touching it.
		/// </summary>
		private readonly List<string> m_Shown = new List<string>();

		public BaseTests()
		{
			Directory.CreateDirectory(m_Dir);
		}

		public void Dispose()
		{
			VFComponent.SettingsMode = m_OldMode;
			// The serializer is first pointed at no file; the document is then cleared and
			// reloaded from the saved XML, so it ends up as it was before the test.
			VFXml2Serializer.Instance.LoadSettingFile("");
			VFPropertyOwner.ClearSettings();
			VFPropertyOwner.Settings.LoadXml(m_OldSettings);
			// Deleted only when a test created it, since DeleteSubKeyTree throws for a missing
			// key.
			if (Registry.LocalMachine.OpenSubKey(VFObject.RegistryRootKey + "\\" + m_Key) != null)
				Registry.LocalMachine.DeleteSubKeyTree(VFObject.RegistryRootKey + "\\" + m_Key);
			// Unsubscribing does no harm when the log test never subscribed, and it keeps later
			// tests from filling this instance's list.
			VFLog2.Instance.NewLogEntryInsertFiltered -= OnLogEntryShown;
			VFLog2.Instance.LogFilter[VFLogSeverityTypeE.Info] = m_OldInfoHidden;
			try
			{
				// Restored only when a test changed it.
				if (VFLog2.Instance.Filename != m_OldLogFile)
					VFLog2.Instance.Filename = m_OldLogFile;
			}
			catch (ArgumentException) when (m_OldLogFile == "")
			{
				// Back to no file: the setter closes the file, then cannot open "".
			}
			Directory.Delete(m_Dir, true);
		}

		private void OnLogEntryShown(object sender, VFLogEntryEventArgs e)
		{
			lock (m_Shown)
				m_Shown.Add(e.LogEntry.Text);
		}

		// The plug-in type VFComponentLoader finds in TelbeRen.Tests.dll.
		public class TestPlugInVFInstanceCreator : VFComponent { }

		// Job 1: values with units
		[Fact]
		public void Values_ParseFormatConvertAndCalculate()
		{
			// Prefix and unit are both parsed: 10 mV is 0.01 V and formats back to the same text,
			// and adding 5 mV keeps the unit.
			VFValue level = VFValue.Parse("10 mV");
			Assert.Equal(0.01, level.Value, 12);
			Assert.True(level.Unit == UnitType.Voltage);
			Assert.Equal("10 mV", level.ToFormattedNumberString());
			Assert.Equal("15 mV", (level + VFValue.Parse("5 mV")).ToFormattedNumberString());
			// Dividing two voltages gives a unitless ratio: 0.01 / 0.002 = 5.
			VFValue ratio = level / VFValue.Parse("2 mV");
			Assert.Equal(5, ratio.Value, 12);
			Assert.True(ratio.Unit == UnitType.Ratio);
			// 2 ns converted to a frequency is its reciprocal, 1 / 2e-9 = 5e8 Hz.
			Assert.Equal("500 MHz", VFValue.Parse("2 ns").ConvertTo("Rate", UnitType.Frequency).ToFormattedNumberString());

			VFValue amplitude = new VFValue("Amplitude", 0.2, 0, 1, UnitType.Voltage);
			// The text is checked against the 0 to 1 V limits given to the constructor; 0.35 V
			// lies inside them, and the implicit conversion gives the value in volts.
			amplitude.StringValue = "350 mV";
			double volts = amplitude;
			Assert.Equal(0.35, volts, 12);
		}

		[Fact]
		public void Values_RefuseMixedUnits()
		{
			// Adding volts to seconds throws, while converting between such units returns null.
			Assert.Throws<ApplicationException>(() => VFValue.Parse("1 V") + VFValue.Parse("1 s"));
			Assert.Null(VFValue.Parse("1 s").ConvertTo("Level", UnitType.Voltage));
		}

		[Fact]
		public void Values_TextKeepsItsUnitAndOnlyRequestedLimitsApply()
		{
			Assert.True(new VFValue("10 mV").Unit == UnitType.Voltage);
			VFValue ber = new VFValue("BER", 1e-12, UnitType.BER);
			// The BER value's own text must parse back and keep the BER unit.
			Assert.True(ber.FromString(ber.ToString()) && ber.Unit == UnitType.BER);
			VFUncertainValue jitter = new VFUncertainValue("Jitter", 0, 0, UnitType.Time);
			Assert.True(jitter.FromString("5 ps +- 1 ps"));
			Assert.Equal(1e-12, jitter.Uncertainty, 15);
			Assert.Equal(double.PositiveInfinity, VFValue.Parse("Infinity").Value);
			// -6 dB as a percentage is expected as 10^(-6/20) ≈ 0.501, that is 50.1 %.
			Assert.Equal(50.1, new VFValue("Loss", -6, UnitType.Decibel).ConvertTo("Loss", UnitType.Percentage).Value, 1);
			VFValue rate = new VFValue("Rate", 1e9, UnitType.Frequency);
			// This value was built without limits, so 2 THz is taken as given.
			rate.StringValue = "2 THz";
			Assert.Equal(2e12, rate.Value);
		}

		[Fact]
		public void Enum_CopyShowsTheSameValues()
		{
			VFEnum<VFLogSeverityTypeE> severity = new VFEnum<VFLogSeverityTypeE>("Severity", VFLogSeverityTypeE.Info);
			Assert.Equal(severity.GetVisibleEnumValues(), new VFEnum<VFLogSeverityTypeE>(severity).GetVisibleEnumValues());
		}

		[Fact]
		public void DateTime_TextIsUsFormatAndThreadKeepsItsCulture()
		{
			// Inside a decimal-comma culture the date still formats and parses in US month/day
			// order with AM/PM, and the thread's culture stays as it was.
			TestUi.InCommaCulture(() =>
			{
				VFDateTime date = new VFDateTime("Issue Date", new DateTime(2021, 3, 4, 14, 5, 0));
				Assert.Equal("3/4/2021 2:05:00 PM", date.ToString());
				Assert.True(date.FromString("12/1/2020 8:00:00 AM"));
				Assert.Equal(new DateTime(2020, 12, 1, 8, 0, 0), date.Value);
				Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
			});
		}

		[Theory]
		[InlineData("2 V", 1.0)]
		[InlineData("-1 V", 0.0)]
		public void Values_OutOfRangeEntryIsClampedAndReported(string text, double clamped)
		{
			VFValue amplitude = new VFValue("Amplitude", 0.2, 0, 1, UnitType.Voltage);
			// With limits of 0 to 1 V the entry is refused with VFOutOfRangeException, yet the
			// value is clamped to the nearer limit: 2 V to 1 and -1 V to 0.
			Assert.Throws<VFOutOfRangeException>(() => amplitude.StringValue = text);
			Assert.Equal(clamped, amplitude.Value);
		}

		/// <summary>
		/// Each case pairs a parameter with text it must refuse: no number, an unknown unit, a
		/// fraction for an integer, and 11, above the integer's limit of 10.
		/// </summary>
		public static IEnumerable<object[]> BadTexts()
		{
			yield return new object[] { new VFValue("Level", 0.1, UnitType.Voltage), "abc" };
			yield return new object[] { new VFValue("Level", 0.1, UnitType.Voltage), "10 mX" };
			yield return new object[] { new VFInteger("Count", 3), "1.5" };
			yield return new object[] { new VFInteger("Count", 3, 0, 10), "11" };
		}

		[Theory]
		[MemberData(nameof(BadTexts))]
		public void Values_BadTextIsRefusedAndLeavesValue(VFObject parameter, string text)
		{
			// The text must be the same before and after, so a refused entry changes nothing.
			string before = parameter.ToString();
			Assert.False(parameter.FromString(text));
			Assert.Equal(before, parameter.ToString());
		}

		// Job 2: settings
		private static VFObjectList CreateSettingsTree(double amplitude, bool enabled, string user, int repetitions, double delay)
		{
			// The nested Timing list checks that a sub-list is stored and restored too.
			VFObjectList timing = new VFObjectList("Timing");
			timing.Add(new VFValue("Delay", delay, UnitType.Time));
			VFObjectList tree = new VFObjectList("Station Settings");
			tree.AddRange(new object[] { new VFValue("Amplitude", amplitude, 0, 1, UnitType.Voltage), new VFBoolean("Enabled", enabled),
				new VFString("User", user), new VFInteger("Repetitions", repetitions), timing });
			return tree;
		}

		[Theory]
		[InlineData(SettingsModeE.XmlDocument)]
		[InlineData(SettingsModeE.XmlDocument2)]
		[InlineData(SettingsModeE.Registry)]
		public void Settings_ParameterTreeIsSavedAndLoadedAgain(SettingsModeE mode)
		{
			// The file lies in the fresh test folder, so every run starts without it.
			string file = Path.Combine(m_Dir, "Station.xml");
			VFComponent.SettingsMode = mode;
			// The file does not exist yet: the settings stay, and SaveSettingFile writes this file.
			VFXml2Serializer.Instance.LoadSettingFile(file);
			VFPropertyOwner.ClearSettings();
			Assert.True(CreateSettingsTree(0.35, true, "Alice", 7, 2e-9).Save(m_Key));
			// Registry mode has no file step; the XML modes write the document to the file, clear
			// it and read it back, so the load below has to come from the file.
			if (mode != SettingsModeE.Registry)
			{
				VFXml2Serializer.Instance.SaveSettingFile();
				VFPropertyOwner.ClearSettings();
				Assert.True(VFPropertyOwner.LoadSettingsFile(file));
			}

			// Built with different values, so each assertion below passes only if Load replaced
			// them.
			VFObjectList loaded = CreateSettingsTree(0.1, false, "", 1, 1e-9);
			Assert.True(loaded.Load(m_Key));
			Assert.Equal(0.35, ((VFValue)loaded[0]).Value, 12);
			Assert.True(((VFBoolean)loaded[1]).Value);
			Assert.Equal("Alice", ((VFString)loaded[2]).Value);
			Assert.Equal(7, ((VFInteger)loaded[3]).Value);
			// Scaled to nanoseconds so that the 12-place precision applies to 2.0 rather than to a
			// number close to zero.
			Assert.Equal(2.0, ((VFValue)((VFObjectList)loaded[4])[0]).Value * 1e9, 12);
		}

		[Fact]
		public void Settings_MissingOrCorruptFileIsRefused()
		{
			string corrupt = Path.Combine(m_Dir, "Corrupt.xml");
			File.WriteAllText(corrupt, "<ValiFrame><Station>");
			VFPropertyOwner.ClearSettings();
			// The marker element shows that loading a missing file leaves the current settings in
			// place.
			VFPropertyOwner.Settings.DocumentElement.AppendChild(VFPropertyOwner.Settings.CreateElement("Kept"));
			VFXml2Serializer.Instance.LoadSettingFile(Path.Combine(m_Dir, "Missing.xml"));
			Assert.NotNull(VFPropertyOwner.Settings.SelectSingleNode("/ValiFrame/Kept"));
			// The file has unclosed elements, so loading it must fail.
			Assert.False(VFPropertyOwner.LoadSettingsFile(corrupt));
		}

		// Types that a list without CreateItem cannot create when it loads them.
		public class TestLeaf : VFObject { public TestLeaf(string name) : base(name) { SubscribeType(2000, typeof(TestLeaf).ToString()); } }
		public class TestList : VFObjectList { public TestList(string name) : base(name) { SubscribeType(2001, typeof(TestList).ToString()); } }

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Storage_ChildThatCannotBeCreatedIsPassedOverAndLaterChildrenLoad(bool binary)
		{
			TestList unknownList = new TestList("Gone List");
			unknownList.Add(new VFString("Inner", "x"));
			VFObjectList saved = new VFObjectList("Saved");
			// An unknown leaf, then an unknown list with a child, then a string that must still
			// load after both.
			saved.AddRange(new object[] { new TestLeaf("Gone"), unknownList, new VFString("Kept", "after") });
			VFObjectList loaded = new VFObjectList("Saved");
			// Only the string is built in advance; the loaded list must end with just that item,
			// holding the saved value.
			loaded.Add(new VFString("Kept", ""));
			if (binary)
			{
				// Binary storage goes to memory and is rewound before loading; the other case goes
				// through a DataSet.
				MemoryStream stream = new MemoryStream();
				Assert.True(saved.SaveBinaryTo(stream));
				stream.Position = 0;
				Assert.True(loaded.LoadBinaryFrom(stream));
			}
			else
				Assert.True(loaded.FromDataSet(saved.ToDataSet()));
			Assert.Equal(1, loaded.Count);
			Assert.Equal("after", ((VFString)loaded[0]).Value);
		}

		// Job 3: the log
		[Fact]
		public void Log_EntriesReachFileAndListAndSeveritiesFilter()
		{
			string file = Path.Combine(m_Dir, "CPhy_2024_01_01_00_00_00_Logfile.txt");
			// A fresh tag picks this test's entries out of the shared log.
			string tag = Guid.NewGuid().ToString("N");
			VFLog2.Instance.NewLogEntryInsertFiltered += OnLogEntryShown;
			// Filtering Info hides it only from the filtered event; the full list and the file
			// below still get both entries.
			VFLog2.Instance.LogFilter[VFLogSeverityTypeE.Info] = true;
			VFLog2.Instance.Filename = file;
			VFObject sender = new VFObject("Sender");
			sender.Log(VFLogSeverityTypeE.Info, "info {0}", tag);
			sender.Log(VFLogSeverityTypeE.Warning, "warning {0}", tag);

			Assert.Equal(new[] { VFLogSeverityTypeE.Info, VFLogSeverityTypeE.Warning },
				VFLog2.Instance.GetAllLogEntries().Where(e => e.Text.Contains(tag)).Select(e => e.Severity).ToArray());
			lock (m_Shown)
				Assert.Equal(new[] { "warning " + tag }, m_Shown.Where(t => t.Contains(tag)).ToArray());
			// The file's lines are parsed back with VFLogEntry.FromString, so this also checks the
			// line format.
			VFLogEntry[] written = File.ReadAllLines(file).Where(l => l.Contains(tag)).Select(VFLogEntry.FromString).ToArray();
			Assert.Equal(new[] { VFLogSeverityTypeE.Info, VFLogSeverityTypeE.Warning }, written.Select(e => e.Severity).ToArray());
			Assert.Equal("warning " + tag, written[1].Text);
		}

		// A message may hold commas and may equal a part of the severity name or be empty.
		[Theory]
		[InlineData(VFLogSeverityTypeE.Warning, "Limit 1,5 V, reached", "", "Sender")]
		[InlineData(VFLogSeverityTypeE.Info, "Limit 1,5 V, reached", "step 2, lane 1", "Sender")]
		[InlineData(VFLogSeverityTypeE.Critical, "Limit 1,5 V, reached", "", "Sender")]
		[InlineData(VFLogSeverityTypeE.Warning, "Limit 1,5 V, reached", "", "Bench.Step(String name, Int32 lane)")]
		[InlineData(VFLogSeverityTypeE.Progress, "Progress", "", "Sender")]
		[InlineData(VFLogSeverityTypeE.Info, "", "", "Sender")]
		public void LogEntry_LineRoundTripsMessageAndSender(VFLogSeverityTypeE severity, string text, string details, string sender)
		{
			VFLogEntry entry = VFLogEntry.FromString(new VFLogEntry(sender, text, details, severity).ToString());
			Assert.Equal(new[] { text, sender, details }, new[] { entry.Text, entry.Sender, entry.Details });
		}

		[Fact]
		public void Log_UnopenableFileIsReportedAndListStillFills()
		{
			string tag = Guid.NewGuid().ToString("N");
			// The folder does not exist, so setting the file name fails with an IOException;
			// logging must still fill the in-memory list.
			Assert.ThrowsAny<IOException>(() => VFLog2.Instance.Filename = Path.Combine(m_Dir, "Missing", "x_Logfile.txt"));
			VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "after {0}", tag);
			Assert.Contains(VFLog2.Instance.GetAllLogEntries(), e => e.Text == "after " + tag);
		}

		// Job 4: plug-in loading
		[Fact]
		public void PlugIn_LoadedFromBinByFileNameAndCreated()
		{
			VFComponent component;
			// Loading by file name finds the nested TestPlugInVFInstanceCreator type in this test
			// assembly.
			Assert.True(new VFComponentLoader().Load("TelbeRen.Tests.dll", out component));
			Assert.Equal(typeof(TestPlugInVFInstanceCreator).FullName, component.GetType().FullName);
			IVFComponentClass instance;
			Assert.True(component.CreateInstance(out instance));
			Assert.Equal("Component Class", instance.Name);
		}

		[Theory]
		[InlineData("NoSuchPlugIn.dll")]
		[InlineData("TelbeRen.ValiFrame.Instruments.Helpers.dll")]
		public void PlugIn_MissingFileOrNoInstanceCreatorIsRefused(string dll)
		{
			VFComponent component;
			// A refusal leaves component null, and TryLoad refuses the same file as well.
			Assert.False(new VFComponentLoader().Load(dll, out component));
			Assert.Null(component);
			Assert.False(new VFComponentLoader().TryLoad(dll, out component));
		}

		// Job 5: numerics and the 8b/10b table
		[Fact]
		public void Numerics_InterpolateFitStatisticsPrbsAndCrc()
		{
			int left, right;
			double yi, a, b;
			// x runs downward, so 2.5 lies between 3 and 2 and interpolates to 25.
			double[] x = { 4, 3, 2, 1 }, y = { 40, 30, 20, 10 };
			Assert.True(VFMath.FindNextNeighbors(2.5, x, out left, out right));
			Assert.True(VFMath.LinearInterpolation(x[left], x[right], 2.5, y[left], y[right], out yi));
			Assert.Equal(25, yi, 12);
			// Points on y = 2x + 1 give slope a = 2 and intercept b = 1.
			Assert.True(VFMath.CalculateStraightLineParameters(new double[] { 0, 1, 2, 3 }, new double[] { 1, 3, 5, 7 }, out a, out b));
			Assert.Equal(2, a, 9);
			Assert.Equal(1, b, 9);

			double[] samples = { 2, 4, 4, 4, 5, 5, 7, 9 };
			Assert.Equal(5, VFMath.CalculateMean(samples), 12);
			// Squared deviations from the mean 5 add up to 32, and the expected value divides by n
			// - 1 = 7; the median of the eight sorted values averages the middle pair 4 and 5.
			Assert.Equal(Math.Sqrt(32.0 / 7), VFMath.CalculateStandardDeviation(samples), 12);
			Assert.Equal(4.5, VFMath.CalculateMedian(samples), 12);
			// Nine values near 10 and one at 50: the outlier must be dropped.
			Assert.DoesNotContain(50.0, VFMath.RemoveMeasurementErrors(new double[] { 10, 10.1, 9.9, 10, 10.2, 9.8, 10, 10.1, 9.9, 50 }));

			uint polynomial = 0;
			string prbs = VFMath.GeneratePrbs(7, ref polynomial);
			// The polynomial goes in as 0 and comes back set for order 7; below, doubling the
			// string lets the 7-bit windows wrap past the end, so all 127 start points are
			// counted.
			Assert.Equal(0x60u, polynomial);
			// A maximal-length sequence: 127 bits that show every non-zero 7-bit word once.
			Assert.Equal(127, Enumerable.Range(0, prbs.Length).Select(i => (prbs + prbs).Substring(i, 7)).Distinct().Count());
			Assert.Equal(127, prbs.Length);

			// CRC-16 (0x8408 LSB first, start 0xFFFF) check value of "123456789".
			Assert.Equal(0x6F91, VFMath.CalculateCRC16(Encoding.ASCII.GetBytes("123456789")));
		}

		[Fact]
		public void Numerics_HyperbolaFitGivesTheCurveParameters()
		{
			// y = 2 * sqrt((x - 15)^2 + 3^2) + 1, sampled on [10, 20].
			double[] x = Enumerable.Range(0, 21).Select(i => 10 + i * 0.5).ToArray();
			// The true curve has a = 2, c = 3 and d = 1, so its vertex at x = 15 is 2 * 3 + 1 = 7.
			double[] y = x.Select(v => 2 * Math.Sqrt((v - 15) * (v - 15) + 9) + 1).ToArray();
			double a, b, c, d;
			Assert.True(VFMath.CalculateHyperbolaFitParameters(x, y, out a, out b, out c, out d));
			// The optimiser retries at random, so the fitted vertex lies near 7 (with c squared it lies above 10).
			Assert.InRange(a * Math.Sqrt(c * c) + d, 6.0, 8.0);
		}

		[Fact]
		public void Numerics_DegenerateInputIsRefused()
		{
			double result, a, b;
			int left, right;
			uint polynomial = 0;
			// Equal x endpoints leave no slope to interpolate with.
			Assert.False(VFMath.LinearInterpolation(1, 1, 1, 0, 1, out result));
			// x is not in order here, and two x values are given with only one y value below; both
			// are refused, as are PRBS orders 24 and 2.
			Assert.False(VFMath.FindNextNeighbors(2, new double[] { 1, 3, 2 }, out left, out right));
			Assert.False(VFMath.CalculateStraightLineParameters(new double[] { 1, 2 }, new double[] { 1 }, out a, out b));
			Assert.ThrowsAny<Exception>(() => VFMath.GeneratePrbs(24, ref polynomial));
			Assert.ThrowsAny<Exception>(() => VFMath.GeneratePrbs(2, ref polynomial));
		}

		[Fact]
		public void CodingTable8b10b_EncodesAndDecodesWithRunningDisparity()
		{
			// Running disparity starts negative, and each call updates it through ref.
			int rd = -1;
			// K28.5 at negative disparity has six ones, which turns the disparity positive, so the
			// next K28.5 (0xBC) comes out inverted with four ones and turns it negative again;
			// D0.0 then takes its negative-disparity form.
			Assert.Equal("0011111010", CodingTable8b10b.Get10bBinary("K28.5", ref rd));
			Assert.Equal("1100000101", CodingTable8b10b.Get10bBinaryKCode(0xBC, ref rd));
			Assert.Equal("1001110100", CodingTable8b10b.Get10bBinary("D0.0", ref rd));
			Assert.Equal(0xBC, CodingTable8b10b.GetKCode("K28.5", CodingTable8b10b.KCodeType.Comma));

			int disparity = 0;
			foreach (string symbol in new[] { "K28.5", "D21.5", "D7.7", "K23.7", "D31.7", "D3.0", "D28.3" })
			{
				string word = CodingTable8b10b.Get10bBinary(symbol, ref rd), name;
				int value, wordDisparity;
				Assert.True(CodingTable8b10b.Get8bSymbol(word, out name, out value, out wordDisparity));
				Assert.Equal(symbol, name);
				disparity += word.Count(c => c == '1') * 2 - 10;
				Assert.InRange(disparity, -2, 2);
			}
		}

		[Fact]
		public void CodingTable8b10b_UnknownSymbolsAndWordsAreRefused()
		{
			int rd = -1, value, disparity;
			string name;
			// D32.0 lies outside the 0 to 31 range of its first number, 0x00 is not a K code, and
			// K28.5 is not a non-comma K code, hence -1.
			Assert.Null(CodingTable8b10b.Get10bBinary("D32.0", ref rd));
			Assert.Null(CodingTable8b10b.Get10bBinaryKCode(0x00, ref rd));
			Assert.Equal(-1, CodingTable8b10b.GetKCode("K28.5", CodingTable8b10b.KCodeType.NonComma));
			// Ten ones is not a valid word, and 0000011111 must be refused as well.
			Assert.False(CodingTable8b10b.IsValid10bWord("1111111111"));
			Assert.False(CodingTable8b10b.Get8bSymbol("0000011111", out name, out value, out disparity));
		}

		// Job 6: connection-setup drawings
		private static VFDrawingInstrument CreateInstrument(string name, float x, float pointX)
		{
			// Each instrument is an 80 by 40 box with one port at half height, at the x given.
			VFDrawingInstrument instrument = new VFDrawingInstrument(name);
			instrument.DrawingObjects.Add(new VFRectangleOutline("Body", new RectangleF(0, 0, 80, 40)));
			instrument.DrawingObjects.Add(new VFText("Label", name));
			instrument.AddConnectionPoint(new VFConnectionPoint(new PointF(pointX, 20), "Port"));
			instrument.SetLocation(x, 0);
			return instrument;
		}

		private string SaveAwgToScopeDrawing()
		{
			VFDrawingObjectList drawing = new VFDrawingObjectList();
			// The AWG's port is on its right edge at x = 80, and the scope, placed at x = 200, has
			// its port on its left edge, so the wire runs from 80 to 200.
			VFDrawingInstrument awg = CreateInstrument("AWG", 0, 80), scope = CreateInstrument("Scope", 200, 0);
			drawing.Add(awg);
			drawing.Add(scope);
			drawing.AddConnection(awg, awg.OwnConnectionPoints[0], scope, scope.OwnConnectionPoints[0]);
			string file = Path.Combine(m_Dir, "Setup.xml");
			drawing.Save(file);
			return file;
		}

		[Fact]
		public void Drawing_SavedLoadedAndRendered()
		{
			string file = SaveAwgToScopeDrawing();

			VFConnectionSetup setup = new VFConnectionSetup("Receiver Test", "Connect the AWG to the scope.", null, file);
			// The setup loads the drawing from the file and finds both instruments in order, with
			// one connection from the AWG to the scope.
			Assert.Equal(new[] { "AWG", "Scope" }, setup.DrawingObjects.OfType<VFDrawingInstrument>().Select(i => i.Name).ToArray());
			VFConnection connection = VFDrawingObjectList.LookForAllConnectionsIn(setup.DrawingObjects).Single();
			Assert.Equal("AWG", connection.Start.InstIntName);
			Assert.Equal("Scope", connection.End.InstIntName);
			using (Bitmap picture = setup.GetPicture())
			{
				// The scope ends at 200 + 80 = 280, so the picture must be at least that wide plus
				// padding on both sides, and must hold at least one dark pixel.
				Assert.True(picture.Width >= 280 + 2 * setup.PicturePadding);
				Assert.Contains(Enumerable.Range(0, picture.Width * picture.Height),
					i => picture.GetPixel(i % picture.Width, i / picture.Width).GetBrightness() < 0.5f);
			}
		}

		[Fact]
		public void ConnectionSetup_KeepsItsNameThroughTheXmlSerializer()
		{
			// The remote interface hands the active connection out in this form.
			XmlSerializer serializer = new XmlSerializer(typeof(VFConnectionSetup));
			StringWriter xml = new StringWriter();
			serializer.Serialize(xml, new VFConnectionSetup("Receiver Test", "Connect the AWG to the scope.", "Receiver.png"));
			VFConnectionSetup read = (VFConnectionSetup)serializer.Deserialize(new StringReader(xml.ToString()));
			Assert.Equal(new[] { "Receiver Test", "Connect the AWG to the scope." }, new[] { read.PureName, read.Description });
		}

		[Fact]
		public void Drawing_RenamesMoveOnlyTheWireEndOfTheRenamedPoint()
		{
			string file = SaveAwgToScopeDrawing();

			// The renames are made on the loaded copy; the connection must follow both new names
			// at the scope end while the AWG end keeps its own.
			VFDrawingObjectList loaded = VFDrawingObjectList.Load(file);
			VFDrawingInstrument scope = loaded.DrawingObjects.OfType<VFDrawingInstrument>().Single(i => i.Name == "Scope");
			scope.OwnConnectionPoints[0].Name = "Input";
			scope.Name = "DSO";
			VFConnection connection = VFDrawingObjectList.LookForAllConnectionsIn(loaded).Single();
			Assert.Equal(new[] { "AWG", "Port", "DSO", "Input" },
				new[] { connection.Start.InstIntName, connection.Start.ConnPtName, connection.End.InstIntName, connection.End.ConnPtName });
		}

		// Job 7: the support bundle
		[Fact]
		public void InformationCollector_WritesZipWithTheCollectedFiles()
		{
			string logDir = Path.Combine(m_Dir, "Temp"), zip = Path.Combine(m_Dir, "Support.zip");
			// XML mode with cleared settings lets SetDirectory point Temp, Root and Calibrations
			// into the test folder.
			VFComponent.SettingsMode = SettingsModeE.XmlDocument;
			VFPropertyOwner.ClearSettings();
			Assert.True(VFDirectories.SetDirectory("Temp", logDir));
			Directory.CreateDirectory(logDir);
			File.WriteAllText(Path.Combine(logDir, "CPhy_2024_01_01_00_00_00_Logfile.txt"), "log");
			// The calibration tables are zipped from the Calibrations folder they are saved to, wherever Root is.
			string calDir = Path.Combine(m_Dir, "Calibrations");
			Assert.True(VFDirectories.SetDirectory("Root", Path.Combine(m_Dir, "Root")) && VFDirectories.SetDirectory("Calibrations", calDir));
			Directory.CreateDirectory(Path.Combine(calDir, "DPhy"));
			File.WriteAllText(Path.Combine(calDir, "DPhy", "VicmCalibrationLpm2g1.txt"), "table");
			// The exception passed in must show up in ExceptionInfo.txt inside the zip.
			new VFInformationCollector().SaveInformationToFiles(Path.Combine(m_Dir, "Staging"), new InvalidOperationException("Broken"), zip);

			using (ZipFile archive = ZipFile.Read(zip))
			{
				// The archive's entry names must include these four; other entries are allowed.
				Assert.Subset(new HashSet<string>(archive.Entries.Select(e => e.FileName)), new HashSet<string> {
					"ExceptionInfo.txt", "System_Information.txt", "Version_Information.txt", "CPhy_2024_01_01_00_00_00_Logfile.txt" });
				using (StreamReader reader = new StreamReader(archive["ExceptionInfo.txt"].OpenReader()))
					Assert.Contains("Broken", reader.ReadToEnd());
				MemoryStream calibrationsZip = new MemoryStream();
				// The calibrations come as a nested zip, extracted to memory and read again; its
				// entry names use forward slashes.
				archive["Calibrations.zip"].Extract(calibrationsZip);
				calibrationsZip.Position = 0;
				using (ZipFile calibrations = ZipFile.Read(calibrationsZip))
					Assert.Contains("DPhy/VicmCalibrationLpm2g1.txt", calibrations.EntryFileNames);
			}
		}
	}
}
