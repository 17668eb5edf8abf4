/*
 * Tests the HTML viewer plug-in, loaded by file name through VFComponentLoader. It writes table
 * pages, renders graph tables with PNG images, shows and prints them in VFHtmlForm windows, builds
 * workbooks of several sheets, and handles converter edge cases and broken templates. The
 * constructor switches settings to XmlDocument mode and points "Root" at the plug-in folder for
 * templates and "Temp" at a per-test folder where pages are written. Dispose restores the mode,
 * reloads the captured settings XML and deletes the folder. The tests read the written files back
 * and look for exact HTML fragments.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.HtmlGraphTableViewer;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 030 (VFHtmlGraphTableViewer): its jobs and their error paths. VFDirectories "Root" (templates) and
	/// "Temp" (pages) point at the test's folders; the settings are restored afterwards.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class HtmlGraphTableViewerTests : IDisposable
	{
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "HtmlViewerTests_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Field initializers run before the constructor body, so these capture the settings before
		/// the test changes them.
		/// </summary>
		private readonly SettingsModeE m_OldMode = VFComponent.SettingsMode;
		private readonly string m_OldSettings = VFPropertyOwner.Settings.OuterXml;

		public HtmlGraphTableViewerTests()
		{
			Directory.CreateDirectory(m_Dir);
			VFComponent.SettingsMode = SettingsModeE.XmlDocument;
			// The templates are copied beside the plug-in, in the test's bin folder.
			Assert.True(VFDirectories.SetDirectory("Root", VFComponentLoader.DllFolder));
			// Pages written while entries are added land in this folder, which is where Job3 looks
			// for them.
			Assert.True(VFDirectories.SetDirectory("Temp", m_Dir));
		}

		public void Dispose()
		{
			VFComponent.SettingsMode = m_OldMode;
			// Cleared first so that nothing this test added survives before the captured XML is
			// loaded back.
			VFPropertyOwner.ClearSettings();
			VFPropertyOwner.Settings.LoadXml(m_OldSettings);
			Directory.Delete(m_Dir, true);
		}

		// The viewer as the station gets it: the plug-in loaded by file name through VFComponentLoader.
		private static IVFGraphTableViewer CreateViewer()
		{
			VFComponent loader;
			// Asserted because a failed load leaves loader unusable for CreateInstance.
			Assert.True(new VFComponentLoader().Load("VFHtmlGraphTableViewer.dll", out loader));
			IVFComponentClass factory;
			loader.CreateInstance(out factory);
			// Each call builds a fresh viewer from the plug-in's factory.
			return ((IVFGraphTableViewerFactory)factory).CreateViewer();
		}

		private static VFTableData BuildPlainTable(string name)
		{
			VFTableData td = new VFTableData(name, false, true);
			td.Title = name + " summary";
			td.AddColumn(new VFColumnData("Test name"));
			// Exponent -12 gives the header "Rise Time [ps]", and precision 1 shows 95e-12 +
			// 7.5e-12 as 102.5.
			td.AddColumn(new VFColumnData("Rise Time", UnitType.Time));
			((VFColumnData)td.ColumnList[1]).Exponent = -12;
			((VFColumnData)td.ColumnList[1]).DisplayedPrecision = 1;
			td.AddColumn(new VFColumnData("Result"));
			// "<Header>" becomes the page's header div, other parameters become label and value
			// rows, and the leading apostrophe of "'SN0001" is dropped.
			td.AddParameter("<Header>", "TelbeRen ValiFrame");
			td.AddParameter("Serial Number: ", "'SN0001");
			// Two rows: Rise at 95 ps passing, and Fall at 102.5 ps failing with the colour
			// 255,0,0, which the page writes as #FF0000.
			for (int i = 0; i < 2; i++)
			{
				Assert.True(td.AddEntry("Test name", i == 0 ? "HS-TX Rise" : "HS-TX Fall"));
				Assert.True(td.AddEntry("Rise Time", new VFValue(95e-12 + i * 7.5e-12, UnitType.Time)));
				Assert.True(td.AddEntry("Result", i == 1 ? "*** FAIL ***" : "pass", i == 1 ? 255 : 0, 0, 0));
			}
			return td;
		}

		[Fact]
		public void Job2_PlainTableIsConvertedToHtmlAndSaved()
		{
			VFTableData td = BuildPlainTable("Summary");
			td.ColourList.Clear();
			// The colour list is replaced by six entries, of which only the last differs.
			for (int i = 0; i < 6; i++) td.ColourList.Add(i == 5 ? 0x0000FF : 0xFFFFFF);
			IVFGraphTableViewer viewer = CreateViewer();
			IVFGraphTableView view;
			// A row added after attaching still appears; its unset cells come out empty and its
			// colour is written as "background-color:;".
			Assert.True(td.AttachViewer(viewer, true, out view));
			Assert.True(td.AddEntry("Test name", "added after attach"));

			// The path has no extension; the saved page is summary.html with StyleSheet.css
			// written beside it.
			Assert.True(viewer.SaveTo(m_Dir + "\\summary"));
			string html = File.ReadAllText(Path.Combine(m_Dir, "summary.html"));
			Assert.True(File.Exists(Path.Combine(m_Dir, "StyleSheet.css")));
			Assert.Contains("<title>Summary summary</title>", html);
			Assert.Contains("<div class=\"header\">TelbeRen ValiFrame\t</div>", html);
			Assert.Contains("<td>Serial Number: </td><td>SN0001</td>", html);
			Assert.Contains("<th style=\"width:96px;\">Rise Time [ps]</th>", html);
			Assert.Contains("102.5</td><td style=\"background-color:#FF0000;\">*** FAIL ***</td>", html);
			Assert.Contains("<td style=\"background-color:;\">added after attach</td><td></td><td></td>", html);
		}

		[Fact]
		public void Job2_SaveWritesUsNumbersAndCallerKeepsItsCulture()
		{
			IVFGraphTableViewer viewer = CreateViewer();
			IVFGraphTableView view;
			Assert.True(BuildPlainTable("Summary").AttachViewer(viewer, true, out view));
			// The save runs under de-DE, but the page still writes 102.5 with a point, and the
			// caller's culture is unchanged afterwards.
			TestUi.InCommaCulture(() =>
			{
				Assert.True(viewer.SaveTo(m_Dir + "\\summary"));
				Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
			});
			Assert.Contains("102.5</td>", File.ReadAllText(Path.Combine(m_Dir, "summary.html")));
		}

		[Fact]
		public void Job3_ViewerShowsGraphTableWithZedGraphImage()
		{
			// Adding points after attaching rewrites the "Levels" page in Temp; 1.1 V and 1.12 V
			// appear as 1100 and 1120.0.
			VFTableData td = DataTests.BuildGraphTable();
			IVFGraphTableViewer viewer = CreateViewer();
			IVFGraphTableView view;
			Assert.True(td.AttachViewer(viewer, true, out view));
			Assert.True(td.Graph.SetX(new VFValue(1.1, UnitType.Voltage)));
			Assert.True(td.Graph.AddY("Normal", new VFValue(1.12, UnitType.Voltage)));

			// The page name carries a suffix, so it is found by pattern and must be the only
			// match.
			string page = Directory.GetFiles(m_Dir, "Levels_*.html").Single();
			string name = Path.GetFileNameWithoutExtension(page);
			string html = File.ReadAllText(page);
			Assert.Contains("<img src=\".\\\\" + name + "_Graph.png\" />", html);
			Assert.Contains("<td style=\"background-color:;\">1100</td><td></td><td style=\"background-color:;\">1120.0</td>", html);
			using (Image graph = Image.FromFile(Path.Combine(m_Dir, name + "_Graph.png")))
				Assert.True(graph.Width >= 600 && graph.Height == 500);

			// The window's thread keeps the process alive until the viewer is closed, so it is closed before asserting.
			Assert.True(viewer.Show());
			// The result is kept before Close so the window is closed even when the wait failed,
			// and only then asserted.
			bool shown = HtmlFormShown(true);
			Assert.True(viewer.Close());
			Assert.True(shown && HtmlFormShown(false));
		}

		[Fact]
		public void Job3_PrintAfterShowPrintsInTheOpenWindow()
		{
			IVFGraphTableViewer viewer = CreateViewer();
			IVFGraphTableView view;
			Assert.True(BuildPlainTable("Summary").AttachViewer(viewer, true, out view));
			Assert.True(viewer.Show());
			Assert.True(HtmlFormShown(true));

			// Print blocks until the window is closed, so it runs beside the test.
			Thread printer = new Thread(() => { try { viewer.Print(true, true); } catch (Exception) { } });
			printer.Start();
			Func<Form[]> forms = () => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "VFHtmlForm" && f.Visible).ToArray();
			// Waits up to 2 s for a second window; finding only one shows that Print used the
			// window already open.
			for (int i = 0; i < 20 && forms().Length < 2; i++) Thread.Sleep(100);
			int windows = forms().Length;
			// A window opened over another must close first, so closing goes on until none is left.
			for (int i = 0; i < 20 && forms().Length > 0; i++)
			{
				// BeginInvoke is needed because each form belongs to the thread that created it.
				foreach (Form form in forms()) form.BeginInvoke(new MethodInvoker(form.Close));
				Thread.Sleep(200);
			}
			// The printer must end within 10 s once its window is closed.
			Assert.True(printer.Join(10000) && HtmlFormShown(false));
			Assert.Equal(1, windows);
		}

		private static bool HtmlFormShown(bool shown)
		{
			// Polls every 100 ms, for up to about 10 s, until visibility matches shown.
			Func<bool> isShown = () => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "VFHtmlForm" && f.Visible);
			for (int i = 0; i < 100 && isShown() != shown; i++) Thread.Sleep(100);
			return isShown() == shown;
		}

		[Fact]
		public void Job4_WorkBookOfSeveralSheetsWithLinks()
		{
			VFTableData summary = BuildPlainTable("Summary");
			summary.AddColumn(new VFColumnData("Details"));
			// The HYPERLINK to "report.html#Levels!A1" becomes a ShowOnly('Levels') link that
			// keeps the title "Level details".
			Assert.True(summary.AddEntry("Details", "HYPERLINK(\"report.html#Levels!A1\",\"Level details\")"));
			VFObjectList tables = new VFObjectList("Tables");
			tables.Add(summary);
			tables.Add(DataTests.BuildGraphTable());
			tables.Add(BuildPlainTable("Rise"));

			// Writes report.html and a report_files folder holding the stylesheet, script, logos
			// and graph image.
			new VFHtmlWorkBookBuilder(tables, m_Dir + "\\report.html").SaveWorkBook();
			string html = File.ReadAllText(Path.Combine(m_Dir, "report.html"));
			// The first sheet in the list is the one shown on load.
			Assert.Contains("<body onload=\"ShowOnly('Summary')\">", html);
			foreach (string sheet in new[] { "Summary", "Levels", "Rise" })
			{
				Assert.Contains("onclick=\"ShowOnly(&#39;" + sheet + "&#39;)\">" + sheet + "</a>", html);
				Assert.Contains("<div class=\"procedure\" id=\"" + sheet + "\">", html);
			}
			Assert.Contains("onclick=\"ShowOnly(&#39;Levels&#39;)\">Level details</a>", html);
			Assert.Contains("<img src=\"report_files\\Levels_Graph.png\" />", html);
			foreach (string file in new[] { "StyleSheet.css", "jscript.js", "logo1.png", "logo2.png", "Levels_Graph.png" })
				Assert.True(File.Exists(Path.Combine(m_Dir, "report_files", file)), file);
		}

		// Rows run to the longest column; missing cells stay empty and the graph is still drawn.
		[Theory]
		[InlineData("Empty", 0, 0)]
		[InlineData("NoData", 0, 0)]
		[InlineData("Mismatch", 5, 2)]
		public void Converter_EmptyAndMismatchedColumnsAreRendered(string name, int rows, int emptyCells)
		{
			VFTableData td = new VFTableData(name, false, true);
			// "Empty" keeps a plain table; the others build a graph table through the factory.
			if (name != "Empty")
			{
				VFGraphTable gt = new VFGraphTable(name);
				gt.DefineXAxis("X", new VFValue(0, UnitType.Time), new VFValue(5e-9, UnitType.Time), -9, ScaleType.Linear);
				gt.DefineY1Axis("Y", new VFValue(0, UnitType.Voltage), new VFValue(1, UnitType.Voltage), -3, ScaleType.Linear);
				gt.AddY1Plot("Y", 1, 8, false);
				Assert.True(new VFTableDataFactory().CreateTableData(gt, out td));
			}
			for (int i = 0; i < rows; i++) td.Graph.SetX(new VFValue(i * 1e-9, UnitType.Time));
			// For Mismatch, 5 X values against 3 Y values leave 2 empty cells, and the row count
			// adds one for the header row.
			for (int i = 0; i < rows - emptyCells; i++) td.Graph.AddY("Y", new VFValue(i * 0.2, UnitType.Voltage));

			VFTableDataHtmlConverter converter = new VFTableDataHtmlConverter(td, name);
			converter.SetGraphImgPath(m_Dir, ".", true);
			converter.Render();
			Assert.Equal(rows + 1, converter.ResultsTableHtml.Split(new[] { "<tr" }, StringSplitOptions.None).Length - 1);
			Assert.Equal(emptyCells, converter.ResultsTableHtml.Split(new[] { "<td></td>" }, StringSplitOptions.None).Length - 1);
			// A graph image is drawn for any graph table, even one with no points.
			Assert.Equal(name != "Empty", File.Exists(Path.Combine(m_Dir, name + "_Graph.png")));
		}

		// Without a (complete) template the page builder logs and writes nothing, and the table goes on taking
		// entries; the workbook refuses to start without its template.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void MissingOrCorruptTemplate_TableGoesOnWithoutPage(bool corrupt)
		{
			// "Root" is pointed at a folder with no templates; the corrupt case adds the
			// stylesheet and a template holding only [TITLE].
			string root = Path.Combine(m_Dir, "Root");
			Directory.CreateDirectory(root);
			if (corrupt)
			{
				File.Copy(Path.Combine(VFComponentLoader.DllFolder, "StyleSheet.css"), Path.Combine(root, "StyleSheet.css"));
				File.WriteAllText(Path.Combine(root, "ProcedureTemplate.html"), "<html><body>[TITLE]</body></html>");
			}
			Assert.True(VFDirectories.SetDirectory("Root", root));
			VFTableData td = BuildPlainTable("NoTemplate");
			IVFGraphTableViewer viewer = CreateViewer();
			IVFGraphTableView view;

			Assert.True(td.AttachViewer(viewer, true, out view));
			Assert.True(td.AddEntry("Test name", "x"));
			// Three entries: the two built rows plus "x".
			Assert.Equal(3, ((VFColumnData)td.ColumnList[0]).EntryList.Count);
			Assert.True(viewer.SaveTo(m_Dir + "\\out"));
			// SaveTo still returns true, yet no page is written.
			Assert.Empty(Directory.GetFiles(m_Dir, "*.html"));
			VFObjectList tables = new VFObjectList("Tables");
			tables.Add(td);
			// The workbook fails with a plain Exception whose message names the template.
			Exception e = Assert.Throws<Exception>(() => new VFHtmlWorkBookBuilder(tables, m_Dir + "\\book.html").SaveWorkBook());
			Assert.Contains("WorkBook template was not found", e.Message);
		}

		// A link to a test whose name holds a comma keeps its whole title.
		[Fact]
		public void Converter_LinkTitleWithACommaIsKept()
		{
			VFTableData td = new VFTableData("Summary", false, true);
			td.AddColumn(new VFColumnData("Test name"));
			// The leading "=" form is accepted, and the comma inside the quoted title does not
			// split it.
			Assert.True(td.AddEntry("Test name", "=HYPERLINK(\"#Eye!A1\",\"Eye, lane 0\")"));
			VFTableDataHtmlConverter converter = new VFTableDataHtmlConverter(td, "Summary");
			converter.SetGraphImgPath(m_Dir, ".", true);
			converter.Render();
			Assert.Contains("onclick=\"ShowOnly(&#39;Eye&#39;)\">Eye, lane 0</a>", converter.ResultsTableHtml);
		}
	}
}
