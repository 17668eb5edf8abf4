/*
 * Tests the serial bus family as loaded from its DLL, covering how it finds a product from the
 * station name, sequencer runs of a small in-test product against the offline database, the
 * workbook written at clean-up, the compliance-report XML reader, and the result XML converter.
 * Each instance works in its own temporary folder, registered as the Root and Temp directories in
 * Run settings mode. The constructor captures the global settings mode and settings XML, and
 * Dispose puts them back. Build prepares a station, family and checked product tree on the UI
 * thread, and Run then drives a fresh sequencer until the whole sequence reports completion.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using ScpiDevice;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.DataBase;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Stations;
using Xunit;
using Action = System.Action;
using K = Keysight.DigitalTestApps.Framework.Remote;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 035 (SerialBusFamily.dll), loaded by file name as the program does. The products 019/026 are not in yet: a
	/// product DLL is compiled by the test, and a small product of the test's own runs two procedures in the sequencer.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class SerialBusFamilyTests : IDisposable
	{
		/// <summary>
		/// The GUID in "N" format gives each test instance its own folder, so tests never share
		/// files; Dispose deletes the whole tree.
		/// </summary>
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "SerialBusFamilyTests_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Field initializers run before the constructor body, so this captures the mode before the
		/// constructor switches it to Run.
		/// </summary>
		private readonly SettingsModeE m_OldMode = VFComponent.SettingsMode;
		/// <summary>
		/// The settings XML is captured here so that Dispose can clear any settings a test stored
		/// (the database test stores some) and reload this text.
		/// </summary>
		private readonly string m_OldSettings = VFPropertyOwner.Settings.OuterXml;
		/// <summary>
		/// OnLog fills this list and Logged searches it, both under a lock on the list, because log
		/// events can be raised while a test thread is reading.
		/// </summary>
		private readonly List<string> m_Log = new List<string>();
		/// <summary>
		/// Holds the titles of forms that the Operator callback closed; the licence test looks for
		/// its message box title here.
		/// </summary>
		private readonly List<string> m_Forms = new List<string>();
		/// <summary>
		/// The window holding the sequence tree; it is created and later closed through
		/// TestUi.Invoke, never directly from the test thread.
		/// </summary>
		private Form m_Form;

		public SerialBusFamilyTests()
		{
			// Both folders are created before they are registered, and a false result from
			// SetDirectory fails the test at once.
			Directory.CreateDirectory(Path.Combine(m_Dir, "Root"));
			Directory.CreateDirectory(Path.Combine(m_Dir, "Temp"));
			VFComponent.SettingsMode = SettingsModeE.Run;
			Assert.True(VFDirectories.SetDirectory("Root", Path.Combine(m_Dir, "Root")));
			Assert.True(VFDirectories.SetDirectory("Temp", Path.Combine(m_Dir, "Temp")));
			// Copies every file matching these patterns from the component DLL folder into the
			// test Root; a pattern with no match copies nothing.
			foreach (string pattern in new[] { "*.html", "StyleSheet.css", "jscript.js", "logo*.png" })
				foreach (string file in Directory.GetFiles(VFComponentLoader.DllFolder, pattern))
					File.Copy(file, Path.Combine(m_Dir, "Root", Path.GetFileName(file)));
			// The subscription is removed in Dispose; otherwise later tests' log entries would
			// pile into this instance's list.
			VFLog2.Instance.NewLogEntryInsert += OnLog;
		}

		public void Dispose()
		{
			// The callback is cleared first, so forms that appear during teardown are not handled
			// by this instance.
			TestUi.Operator = null;
			if (m_Form != null) TestUi.Invoke(m_Form.Close);
			VFLog2.Instance.NewLogEntryInsert -= OnLog;
			VFComponent.SettingsMode = m_OldMode;
			// The settings are cleared before the captured XML is loaded, so nothing stored by the
			// test survives alongside the restored document.
			VFPropertyOwner.ClearSettings();
			VFPropertyOwner.Settings.LoadXml(m_OldSettings);
			// Deletion is best effort: if a file in the folder is still open, the folder stays
			// behind but the test does not fail.
			try { Directory.Delete(m_Dir, true); } catch (IOException) { }
		}

		private void OnLog(object sender, VFLogEntryEventArgs e) { lock (m_Log) m_Log.Add(e.LogEntry.Text); }
		/// <summary>
		/// This is a substring match over every entry collected since the constructor, so a message
		/// from any earlier run in the same test also counts.
		/// </summary>
		private bool Logged(string text) { lock (m_Log) return m_Log.Any(l => l.Contains(text)); }

		/// <summary>
		/// The Framework setter writes the base class's protected framework field, which lets a
		/// test inject a framework object it has connected itself.
		/// </summary>
		private class Station : SerialBusStation
		{
			public Station(string name) : base(name) { ViewerDll.Value = "VFHtmlGraphTableViewer.dll"; }
			public VFDvdFramework Framework { set { m_DvdFramework = value; } }
		}

		/// <summary>
		/// Init builds a two-column graph table, and Step marks the result Passed and adds one row,
		/// for example name "swing" and value 0.2 × 2 = 0.4 for Eye 2. Because of the &amp;&amp;,
		/// the value is not added if the name entry fails.
		/// </summary>
		private class Eye : SerialBusProcedure
		{
			public Eye(int id) : base(id) { Name = "Eye " + id; TableName = "Eye table " + id; }
			protected override bool Init()
			{
				if (!base.Init()) return false;
				GraphTable = new VFGraphTable(TableName);
				GraphTable.AddFurtherColumn("name", 25, true);
				GraphTable.AddFurtherColumn("value", UnitType.Voltage, -3, 2, 12, true);
				return InitTableData(GraphTable);
			}
			protected override bool Step(VFSequenceStepInfo info)
			{
				Result.Value = ProcedureResultType.Passed;
				return AddEntry(TableName, "name", "swing") && AddEntry(TableName, "value", 0.2 * ProcedureID);
			}
		}

		private class Product : SerialBusProduct
		{
			private readonly SerialBusProcedure[] m_Procs;
			/// <summary>
			/// A Build call with no procedures passes an empty params array, and the product then
			/// uses Eye 1 and Eye 2.
			/// </summary>
			public Product(SerialBusProcedure[] procs) : base("ZQ-1") { AutoConfigure = true; m_Procs = procs.Length > 0 ? procs : new[] { new Eye(1), new Eye(2) }; }
			public override bool PreInit()
			{
				// The chain short-circuits: if base PreInit fails, no procedure set is added, and
				// All stops at the first AddProcedure that returns false. Configured records the
				// combined outcome.
				return Configured = base.PreInit() && AddProcedureSet("Standard") != null && m_Procs.All(p => AddProcedure(p, "Eyes"));
			}
		}

		// The family as the program gets it: SerialBusFamily.dll by file name, through its VFInstanceCreator.
		private static VFFamily LoadFamily(VFStation station)
		{
			VFComponent component;
			IVFComponentClass family = null;
			// Both calls sit in one assertion, so a failed Load skips CreateInstance and fails the
			// test.
			Assert.True(new VFComponentLoader().Load("SerialBusFamily.dll", out component) && component.CreateInstance(out family));
			// The family joins the station before callers run family.OnCreate, which reads the
			// station's name.
			station.Families.Add((VFFamily)family);
			return (VFFamily)family;
		}

		// A one-word station name loads no product DLL: the test's product joins the family, the tree shows the
		// station on the UI thread (where the operator closes viewer windows and message boxes), and the sequencer
		// runs it.
		private Product Build(Station station, params SerialBusProcedure[] procs)
		{
			TreeView tree = null;
			// Forms already tagged are skipped, so the same form is handled once; the test's own
			// tree window is never closed. The close is posted with BeginInvoke, so it runs after
			// the callback returns instead of inside it.
			TestUi.Operator = f =>
			{
				if (f == m_Form || f.Tag != null) return;
				f.Tag = "closed";
				lock (m_Forms) m_Forms.Add(f.Text);
				f.BeginInvoke(new Action(f.Close));
			};
			// On the UI thread, where the station's message box (if any) is answered.
			Assert.True(TestUi.Invoke(() => { m_Form = new Form { ShowInTaskbar = false }; m_Form.Controls.Add(tree = new TreeView()); m_Form.Show(); return station.OnCreate(); }));
			VFFamily family = LoadFamily(station);
			Product product = new Product(procs);
			// The family is created before the product is added, so the product is attached by
			// hand rather than found by the family.
			Assert.True(family.OnCreate());
			family.Products.Add(product);
			Assert.True(product.OnCreate() && product.Configure());
			TestUi.Invoke(() =>
			{
				// This runs on the UI thread because it builds nodes in the tree view. Checking
				// the product's node recursively covers every procedure below it.
				new VFSequenceTreeView(tree).Init(station);
				((VFTreeNode)product.TreeNodeState.Node).RecursiveChecked = true;
			});
			return product;
		}

		private static void Run(Station station)
		{
			VFSequencer sequencer = new VFSequencer();
			// A new sequencer is created for each run and published through the static Sequencer
			// property before Begin is called.
			VFSequenceTarget.Sequencer = sequencer;
			ManualResetEvent complete = new ManualResetEvent(false);
			// Complete events that carry a target are ignored; only the one with no target, for
			// the sequence as a whole, releases the wait.
			sequencer.StatusChanged += (s, e) => { if (e.ChangeType == ChangeType.Complete && e.Target == null) complete.Set(); };
			sequencer.Begin(station);
			Assert.True(complete.WaitOne(60000), "sequence did not complete");
			Thread.Sleep(200);
		}

		[Fact]
		public void Job1_FamilyLoadsTheProductDllNamedAfterTheStation()
		{
			// The DLL is written into the component folder next to the family DLL and is deleted
			// in the finally block, even when an assertion fails.
			string dll = Path.Combine(VFComponentLoader.DllFolder, "ZqTestProduct.dll");
			CompilerParameters parameters = new CompilerParameters(new[] { "System.dll",
				typeof(VFComponent).Assembly.Location, typeof(VFProduct).Assembly.Location, typeof(SerialBusProduct).Assembly.Location }, dll);
			// The source defines a product and a VFInstanceCreator that returns it, the same entry
			// point LoadFamily uses for the family itself.
			CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
				"public class ZqProduct : TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily.SerialBusProduct { public ZqProduct() : base(\"ZQ-1\") { } }" +
				"public class VFInstanceCreator : TelbeRen.ValiFrame.Base.VFComponent { public override bool CreateInstance(out TelbeRen.ValiFrame.Base.IVFComponentClass i) { i = new ZqProduct(); return true; } }");
			Assert.False(compiled.Errors.HasErrors);
			try
			{
				// Traced against the plug-in test below, the family drops the last word and the
				// hyphen and appends Product.dll, so "Zq-Test Station" leads to ZqTestProduct.dll.
				Station station = new Station("Zq-Test Station");
				Assert.True(station.OnCreate());
				VFFamily family = LoadFamily(station);
				Assert.Equal("Serial Bus Family", family.Name);
				Assert.True(family.OnCreate());
				Type product = family.Products.Cast<VFProduct>().Single().GetType();
				// The assembly name is the output file name without its extension, which shows the
				// product came from the compiled DLL.
				Assert.Equal("ZqTestProduct:ZqProduct", product.Assembly.GetName().Name + ":" + product.Name);
			}
			finally { File.Delete(dll); }
		}

		[Fact]
		public void FamilyNameRules_PlugInPrefixAndOneWordNames()
		{
			Station station = new Station("Cq-Phy Station");
			Assert.True(station.OnCreate());
			VFFamily family = LoadFamily(station);
			// In plug-in mode the file name gains a PlugIn prefix, for example "Cq-Phy Station"
			// becomes PlugInCqPhyProduct.dll. A missing file is only logged: OnCreate still
			// returns true and no product is added.
			family.PlugInMode = true;
			Assert.True(family.OnCreate());
			Assert.True(Logged("Could not load product assembly PlugInCqPhyProduct.dll"));
			Assert.Empty(family.Products);

			station = new Station("Bench");
			Assert.True(station.OnCreate());
			family = LoadFamily(station);
			Assert.True(family.OnCreate());
			Assert.Empty(family.Products);
			// A one-word name triggers no lookup at all, so no log entry names a file built from
			// it.
			Assert.False(Logged("BenchProduct"));
		}

		[Fact]
		public void Job2_OfflineDatabaseKeepsResultsAsHistory()
		{
			Station station = new Station("Bench");
			Product product = Build(station);
			Assert.IsType<VFOfflineDataBase>(station.DataBase);
			Assert.True(station.DataBaseOffline);

			// After two runs, each procedure's history holds exactly one earlier result, which
			// Single checks. ReloadResults must bring back the table named after the procedure's
			// TableName.
			Run(station);
			Run(station);
			foreach (VFProcedure procedure in product.Procedures)
			{
				Assert.Equal(SequenceTargetStateE.Passed, procedure.State);
				VFProcedureResult stored = (VFProcedureResult)procedure.ResultHistory.Cast<object>().Single();
				Assert.IsType<VFSerialBusProcedureResult>(stored);
				Assert.True(procedure.ReloadResults());
				Assert.Equal(((SerialBusProcedure)procedure).TableName, ((VFTableData)procedure.Result.ResultData[0]).Name);
			}
			Assert.True(Logged("Procedure result successfully stored in database"));
		}

		[Fact]
		public void Job4_WorkbookOfTheResultsWrittenAtCleanUp()
		{
			Station station = new Station("Bench");
			Build(station);
			// The user parameter appears as "Lot=7" in the workbook file name, which the search
			// pattern below matches.
			station.UserParameter = new[] { new VFString("Lot", "7") };
			Run(station);
			string workbook = Directory.GetFiles(VFDirectories.GetDirectory("Temp"), "ValiFrame_*_Lot=7.xls*").Single();
			// The spaces in the table names show up as underscores in the sheet names ("Eye table
			// 1" becomes Eye_table_1), alongside the summary sheets and the product-name sheet.
			foreach (string sheet in new[] { "Eye_table_1", "Eye_table_2", "Instrument Summary", "Test result summary", "ZQ-1" })
				Assert.Contains(sheet, File.ReadAllText(workbook));
			Assert.True(Logged("Workbook saved."));
		}

		// A run whose procedure gave no table skips the workbook, and the sequence ends without error.
		[Fact]
		public void CleanUpWithoutResultsSkipsTheWorkbook()
		{
			Station station = new Station("Bench");
			// A plain procedure adds no table, so the run has nothing to write.
			Build(station, new SerialBusProcedure(1) { Name = "Idle" });
			station.UserParameter = new[] { new VFString("Lot", "7") };
			Run(station);
			Assert.True(Logged("No results to save in workbook!"));
			Assert.False(Logged("Error occurred"));
		}

		[Fact]
		public void WorkbookSaveLeavesTheCallersCulture()
		{
			// The save runs under the comma culture, and the assertion checks that the thread
			// still has that culture afterwards.
			VFSerialBusProcedureResult result = new VFSerialBusProcedureResult("Result") { Procedure = new Eye(1) };
			TestUi.InCommaCulture(() =>
			{
				Assert.True(result.SaveResultsInOneWorkbook(Path.Combine(m_Dir, "Results.html")));
				Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
			});
		}

		private class Unreadable : Eye
		{
			public Unreadable(int id) : base(id) { }
			/// <summary>
			/// Always reports that reloading failed, which drives the workbook's skip path for this
			/// procedure.
			/// </summary>
			public override bool ReloadResults() { return false; }
		}

		// A procedure whose results cannot be reloaded is left out of the workbook; the procedures after it stay in.
		[Fact]
		public void WorkbookKeepsTheProceduresAfterOneThatCannotBeReloaded()
		{
			Station station = new Station("Bench");
			Build(station, new Eye(1), new Unreadable(2), new Eye(3));
			station.UserParameter = new[] { new VFString("Lot", "7") };
			Run(station);
			string workbook = File.ReadAllText(Directory.GetFiles(VFDirectories.GetDirectory("Temp"), "ValiFrame_*_Lot=7.xls*").Single());
			Assert.Contains("Eye_table_1", workbook);
			Assert.DoesNotContain("Eye_table_2", workbook);
			Assert.Contains("Eye_table_3", workbook);
		}

		[Fact]
		public void StationRule_OnlineDatabaseWithoutLicenceFallsBackToOffline()
		{
			// This stores Offline=false under Database, so the station starts out online. Without
			// a licence, Build's station creation must fall back to offline and show a "Missing
			// license" box, which the Operator callback closes.
			VFPropertyOwner settings = new VFPropertyOwner("Database");
			settings.Properties.Add(new VFBoolean("Offline", false));
			Assert.True(settings.Properties.Save(@"Database\"));
			Station station = new Station("Bench");
			Assert.False(station.DataBaseOffline);
			Build(station);
			Assert.IsType<VFOfflineDataBase>(station.DataBase);
			Assert.True(station.DataBaseOffline);
			lock (m_Forms) Assert.Contains("Missing license", m_Forms);
		}

		/// <summary>
		/// The first Result holds only a summary named Old. The default root reads the second
		/// Result, whose trimmed descriptor is Swing, and setting ResultRoot to Result[1] reads the
		/// first.
		/// </summary>
		private const string Report = @"<?xml version='1.0'?>
<ComplianceReporter><TestResults>
 <Result><TrialSummary><SummaryActualDescriptor>Old</SummaryActualDescriptor><SummaryActualValue>1 V</SummaryActualValue></TrialSummary></Result>
 <Result>
  <TestDescription><TestDescriptor>0.2 V &lt; VALUE &lt; 0.8 V</TestDescriptor><ShortTestDescriptor>0.2 V &lt; VALUE &lt; 0.8 V</ShortTestDescriptor><TestReference>CTS 1.1.1</TestReference></TestDescription>
  <TrialSummary><SummaryActualDescriptor> Swing </SummaryActualDescriptor><SummaryActualValue>0.5 V</SummaryActualValue><Margin>37.5 %</Margin><Pass>true</Pass></TrialSummary>
  <ReportedTestTrials><TrialResults><Reference><TrialNum>0</TrialNum>
   <ReportedTestTrialComplianceItems><Item><DoubleActualValue>0.5</DoubleActualValue><Units>mV</Units><ImageFile>eye.png</ImageFile><ImageCaption>Eye</ImageCaption></Item></ReportedTestTrialComplianceItems>
   <ReportedTestTrialItems><Item><ActualDescriptor>Lane</ActualDescriptor><ActualValue>0</ActualValue><ImageFile>hist.png</ImageFile><ImageCaption>Histogram</ImageCaption></Item></ReportedTestTrialItems>
  </Reference></TrialResults></ReportedTestTrials>
  <TrialSummaryTables><TrialSummaryTable><Header><Column><Name>Trial</Name></Column><Column><Name>Actual Value</Name></Column></Header>
   <Rows><Row Type='DATA_ROW'><Columns><Column><Name>T1</Name></Column><Column><Name>0.4 V(pk)</Name></Column></Columns></Row>
    <Row Type='DATA_ROW'><Columns><Column><Name>T2</Name></Column><Column><Name>0.6 V</Name></Column></Columns></Row></Rows></TrialSummaryTable>
   <TrialSummaryTable Type='IMAGE_SUMMARY'><Rows><Row><Columns><Column><Name>T1</Name></Column><Column><Name>t1.png</Name></Column></Columns></Row></Rows></TrialSummaryTable>
  </TrialSummaryTables>
 </Result>
</TestResults></ComplianceReporter>";

		[Fact]
		public void Job5_XmlReportReaderReadsTheComplianceReport()
		{
			string file = Path.Combine(m_Dir, "report.xml");
			File.WriteAllText(file, Report);
			XmlReportReader reader = new XmlReportReader(TxAppE.Generic);
			reader.ReadXmlFile(file);
			Assert.Equal("Swing", reader.GetParameterName());
			// The mV unit gives a prefix factor of 1e-3. The limits are read from "0.2 V < VALUE <
			// 0.8 V" in the descriptor.
			Assert.Equal(0.5, reader.GetResult().Value, 9);
			Assert.Equal(0.5, reader.GetResultValue());
			Assert.Equal(1e-3, reader.GetPrefixFactor(), 12);
			Assert.Equal(0.2, reader.GetMinSpec(), 9);
			Assert.Equal(0.8, reader.GetMaxSpec(), 9);
			Assert.Equal("37.5 %", reader.GetMargin());
			Assert.True(reader.GetProcedureResult());
			Assert.Equal("CTS 1.1.1", reader.GetHeaderData()["Reference"]);
			Assert.Equal("0", reader.GetReferences().Single(r => r.Description == "Lane").Value);
			Assert.Equal("eye.png", reader.GetImageFilenames()["Eye"]);
			Assert.Equal("hist.png", reader.GetImageFilenames()["Histogram"]);
			string[,] trials = reader.GetMultiTrialTestResults("Trial");
			// The trial table flattens row by row to T1, value, T2, value, and the "(pk)" suffix
			// is dropped from "0.4 V(pk)".
			Assert.Equal(new[] { "T1", "0.4 V", "T2", "0.6 V" }, trials.Cast<string>());
			Assert.Equal(new[] { "t1.png" }, reader.GetMultiTrialImageFiles());
		}

		[Fact]
		public void XmlReportReaderRules_RootsMissingItemsLimitsAndInfinity()
		{
			// Without a Margin element the reader returns a fixed text, and an INF actual value
			// reads as positive infinity.
			XmlReportReader reader = new XmlReportReader(Report.Replace("<Margin>37.5 %</Margin>", "").Replace("<DoubleActualValue>0.5", "<DoubleActualValue>INF"), TxAppE.Generic);
			Assert.Equal("No margin available", reader.GetMargin());
			Assert.Equal(double.PositiveInfinity, reader.GetResultValue());
			reader.ResultRoot = "ComplianceReporter/TestResults/Result[1]";
			Assert.Equal("Old", reader.GetParameterName());
			// With the lower bound removed, the minimum is NotApplicable while the maximum is
			// still read.
			reader = new XmlReportReader(Report.Replace("0.2 V &lt; VALUE", "VALUE"), TxAppE.Generic);
			Assert.Equal(VFNumber.NotApplicable, reader.GetMinSpec());
			Assert.Equal(0.8, reader.GetMaxSpec(), 9);
			// Truncated XML throws in the constructor, before any getter is called.
			Assert.Throws<System.Xml.XmlException>(() => new XmlReportReader("<ComplianceReporter>", TxAppE.Generic));
		}

		[Fact]
		public void XmlReportReaderGivesTheShortTestDescriptionOfTheResult()
		{
			// The XML entities in the descriptor come back decoded as < characters.
			Assert.Equal("0.2 V < VALUE < 0.8 V", new XmlReportReader(Report, TxAppE.Generic).GetShortTestDecription());
		}

		// A result that cannot be written (a parameter without a value) is left out; the results after it stay readable.
		[Fact]
		public void ResultXmlKeepsTheResultsAfterOneThatCannotBeWritten()
		{
			VFSerialBusProcedureResult[] results = new[] { 1, 2 }.Select(id =>
			{
				VFSerialBusProcedureResult result = new VFSerialBusProcedureResult("Eye " + id) { ProcedureName = "Eye " + id, ProcedureID = id, Value = ProcedureResultType.Passed };
				VFTableData table = new VFTableData("Eye table " + id, false, false);
				// The first result's parameter has a null value, so only "Eye 2" survives the
				// round trip and keeps Lot = 7.
				table.AddParameter("Lot", id == 1 ? null : "7");
				result.ResultData.Add(table);
				return result;
			}).ToArray();
			VFProcedureResultXmlConverter converter = new VFProcedureResultXmlConverter();
			VFSerialBusProcedureResult[] read = converter.ConvertXmlToProcedureResult(converter.ConvertProcedureResultsToXml(results));
			Assert.Equal(new[] { "Eye 2" }, read.Select(r => r.ProcedureName));
			Assert.Equal("7", ((VFTableData)read[0].TableDataList[0]).ParameterHashTable["Lot"]);
		}

		// A result XML written under a decimal-point culture reads back under a decimal-comma culture, and the other way round.
		[Fact]
		public void ResultXmlReadsBackUnderTheOtherDecimalSeparator()
		{
			VFSerialBusProcedureResult result = new VFSerialBusProcedureResult("Eye 1") { ProcedureName = "Eye 1", ProcedureID = 1, Value = ProcedureResultType.Passed };
			result.TimeStamp = new DateTime(2024, 3, 5, 14, 7, 0);
			result.Duration = TimeSpan.FromSeconds(1.5);
			VFTableData table = new VFTableData("Eye table 1", false, false);
			table.AddColumn(new VFColumnData("value", UnitType.Voltage));
			Assert.True(table.AddEntry("value", new VFValue(0.25, UnitType.Voltage)));
			result.ResultData.Add(table);
			VFProcedureResultXmlConverter converter = new VFProcedureResultXmlConverter();
			string pointXml = converter.ConvertProcedureResultToXml(result);
			string commaXml = null;
			VFSerialBusProcedureResult[] readUnderComma = null;
			TestUi.InCommaCulture(() =>
			{
				commaXml = converter.ConvertProcedureResultToXml(result);
				readUnderComma = converter.ConvertXmlToProcedureResult(pointXml);
			});
			// Both crossings are checked: point-written XML read under the comma culture, and
			// comma-written XML read under the default culture.
			foreach (VFSerialBusProcedureResult read in new[] { readUnderComma.Single(), converter.ConvertXmlToProcedureResult(commaXml).Single() })
			{
				Assert.Equal(0.25, ((VFColumnData)((VFTableData)read.TableDataList[0]).ColumnList[0]).EntryList[0]);
				Assert.Equal(result.TimeStamp, read.TimeStamp);
				Assert.Equal(result.Duration, read.Duration);
			}
		}

		[Fact]
		public void XmlReportReaderReadsTheReportsDecimalPointUnderACommaCulture()
		{
			TestUi.InCommaCulture(() => Assert.Equal(0.5, new XmlReportReader(Report, TxAppE.Generic).GetResultValue()));
		}

		// The D-PHY compliance application (014) run through the Tx procedures' path.
		[Fact]
		public void DvdFrameworkProcedureRunsATestOfTheComplianceApplication()
		{
			// The port is given as 0, and the port actually used is read back from scope.Port for
			// the connection address.
			using (ScpiDeviceServer scope = new ScpiDeviceServer("Keysight Technologies,DSO91304A,MY1234,05.71.0000", 0))
			using (K.RemoteAte app = new K.RemoteAte("MIPI D-PHY Test App", new Version(3, 10, 0, 0), Path.Combine(m_Dir, "Scope")))
			{
				// Test 1000 has limits of 0.14 to 0.27. The value 0.3 configured below falls
				// outside them, so the procedure must fail while the table records 0.3.
				app.AddTest(1000, "Data HS Differential Voltage", "MIPI D-PHY CTS 1.1 Test 1.3.1", "VODHS", "V", 0.14, 0.27);
				VFAgU7238A framework = new VFAgU7238A(false) { RemoteLibCompanyName = VFDvdFramework.RemoteLibCompanyNameE.Keysight };
				framework.Connect("TCPIP0::127.0.0.1::" + scope.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
				framework.SetConfig("VODHS", "0.3");
				Station station = new Station("Bench") { Framework = framework };
				DvdFrameworkProcedure vod = new DvdFrameworkProcedure(3, 1000, "VOD HS", "1.3.1", "default") { TableName = "VODHS", Unit = UnitType.Voltage };
				Build(station, vod);
				Run(station);
				Assert.Equal(ProcedureResultType.Failed, vod.Result.Value);
				VFTableData table = (VFTableData)vod.Result.ResultData[0];
				VFValue value;
				Assert.True(table.GetEntry("value", 0, out value));
				Assert.Equal(0.3, value.Value, 9);
				// Single with a predicate requires exactly one listed image file to exist on disk.
				Assert.Single(table.ImageFilenames.Cast<string>(), File.Exists);
			}
		}
	}
}
