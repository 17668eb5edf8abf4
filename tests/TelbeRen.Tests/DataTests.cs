/*
 * Exercises the table model of the data library through its public calls. BuildGraphTable fills a
 * graph table through the factory, and Dump turns any table into text so that a save-and-load
 * round trip in binary or DataSet XML can be compared as one string. Further tests check the
 * factory's pass/fail column layout, refusal of entries whose plot, column, unit or uncertainty
 * does not fit, the pairing of image names with images, and graph selection. A RealProxy recorder
 * stands in for a viewer plug-in, so that the calls the asynchronous viewer passes on can be
 * checked in order.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 021 (TelbeRen.ValiFrame.Data): its first job and the rules of the table model it rests on.
	/// </summary>
	public class DataTests
	{
		// A graph table as a procedure fills it: several series, uncertainties, specs, pass/fail and further columns.
		internal static VFTableData BuildGraphTable()
		{
			// The description is built first and turned into a table by the factory afterwards, so
			// axes, plots, specs, pass/fail mode and further columns all have to be set before
			// CreateTableData.
			VFGraphTable gt = new VFGraphTable("Levels");
			gt.Title = "Level calibration";
			gt.DefineXAxis("Set Level", new VFValue(0, UnitType.Voltage), new VFValue(1.2, UnitType.Voltage), -3, ScaleType.Linear);
			gt.DefineY1Axis("Measured Level", new VFValue(0, UnitType.Voltage), new VFValue(1.3, UnitType.Voltage), -3, ScaleType.Linear);
			gt.AddXColumn("Set Level", 0, 10);
			gt.AddY1Plot("Normal", 1, 10, false);
			gt.AddY1Plot("Complement", 1, 10, true);
			// The three spec flags make the factory create the "Internal Min Spec", "Internal Max
			// Spec" and "Max Spec" series that the loop below fills on the Main graph.
			gt.LowerSpecY1 = gt.UpperSpecY1 = gt.CustomerUpperSpecY1 = true;
			// With this mode the table gets an overall "Result" column and one per Y plot, here
			// "Result Normal" and "Result Complement", which the loop fills with AddEntry.
			gt.PassFailColumn = PassFailColumnType.OneForAllYPlusOneForEachY;
			gt.AddFurtherColumn("Temperature", UnitType.Temperature, 0, 1, 8, true);
			gt.AddFurtherColumn("Comment", 20, false);
			gt.AddParameter("Operator", "tester; line1\r\nline2");
			gt.AddParameter(new VFValue("Data Rate", 1.5e9, UnitType.DataRate), true);
			VFTableData td;
			Assert.True(new VFTableDataFactory().CreateTableData(gt, out td));
			// Points are added through the graph named "Main". The factory also creates an
			// "Essential" graph, which Job1 reads back.
			VFGraphData main = (VFGraphData)td.GraphHashTable["Main"];
			for (int i = 0; i < 5; i++)
			{
				// Five rows with x = 0.1, 0.3, 0.5, 0.7, 0.9 V. For i = 2, x = 0.5 gives Normal
				// 0.51, Complement 0.485 ± 0.005, the internal specs 0.45 and 0.55, and Max Spec
				// 0.58.
				double x = 0.2 * i + 0.1;
				// Only row 3 fails, so a loaded table that keeps the order of its rows shows "***
				// FAIL ***" in fourth place.
				string result = i == 3 ? "*** FAIL ***" : "pass";
				Assert.True(main.SetX(new VFValue(x, UnitType.Voltage)));
				Assert.True(main.AddY("Normal", new VFValue(x * 1.02, UnitType.Voltage)));
				Assert.True(main.AddYdY("Complement", new VFUncertainValue(x * 0.97, 0.005, UnitType.Voltage)));
				Assert.True(main.AddY("Internal Min Spec", new VFValue(x - 0.05, UnitType.Voltage)));
				Assert.True(main.AddY("Internal Max Spec", new VFValue(x + 0.05, UnitType.Voltage)));
				Assert.True(main.AddY("Max Spec", new VFValue(x + 0.08, UnitType.Voltage)));
				Assert.True(td.AddEntry("Result", result) && td.AddEntry("Result Normal", "pass") && td.AddEntry("Result Complement", result));
				Assert.True(td.AddEntry("Temperature", new VFValue(25 + i, UnitType.Temperature)));
				// Row 2's comment holds a semicolon and a line break, and the Operator parameter
				// holds both too, so a save format must keep them intact.
				Assert.True(td.AddEntry("Comment", "row " + i + (i == 2 ? "; with\nbreak" : "")));
			}
			return td;
		}

		private static string Dump(VFTableData td)
		{
			// Header line: name, title and whether the table uses graphs.
			StringBuilder sb = new StringBuilder(td.Name + "|" + td.Title + "|" + td.UseGraph + "\n");
			// One line per column, with name, label, entry type, unit value, exponent, displayed
			// precision, character limit and then its entries. Doubles are written with "R" so
			// that the two dumps match only if every bit of each value survived.
			foreach (VFColumnData c in td.ColumnList)
				sb.AppendFormat("{0} [{1}] {2} {3} {4} {5} {6}: {7}\n", c.Name, c.Label, c.EntryType, c.Unit.Value, c.Exponent, c.DisplayedPrecision,
					c.DisplayedCharactersLimit, string.Join(" ", Array.ConvertAll(c.EntryList.ToArray(), o => o is double ? ((double)o).ToString("R") : o)));
			// Parameters are listed in the order of ParameterNameList, so a change in order counts
			// as a difference.
			foreach (string p in td.ParameterNameList) sb.AppendFormat("par {0} = {1}\n", p, td.ParameterHashTable[p]);
			foreach (VFObjectList bunch in td.ColumnsBunchList)
				foreach (VFString s in bunch) sb.AppendFormat("{0}:{1} ", bunch.Name, s.Value);
			// Per graph, its axes and then each Y1 plot with its X, Y and uncertainty column names
			// ("-" when it has none), colour as hex ARGB, line style, thickness and marker.
			foreach (VFGraphData g in td.GraphList)
			{
				foreach (VFAxisData a in g.AxisList) sb.AppendFormat("\n{0} axis {1} {2}..{3} {4} {5}", g.Name, a.Label, a.Start, a.End, a.Exponent, a.Scale);
				foreach (VFPlotData p in g.Y1PlotList)
					sb.AppendFormat("\n{0} plot {1} {2}/{3}/{4} {5:X} {6} {7} {8}", g.Name, p.Name, p.XColumn.Name, p.YColumn.Name,
						p.UncertaintyColumn == null ? "-" : p.UncertaintyColumn.Name, p.PlotColor.ToArgb(), p.LineStyle, p.LineThickness, p.Marker);
			}
			return sb.ToString();
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Job1_GraphTableIsSavedAndLoadedBack(bool binary)
		{
			VFTableData table = BuildGraphTable();
			// Loading replaces what a table held.
			VFTableData loaded = new VFTableData("Old", false, false);
			loaded.AddColumn(new VFColumnData("Old"));
			if (binary)
			{
				MemoryStream stream = new MemoryStream();
				Assert.True(table.SaveBinaryTo(stream));
				// The stream is rewound because SaveBinaryTo leaves the position at the end of
				// what it wrote.
				stream.Position = 0;
				Assert.True(loaded.LoadBinaryFrom(stream));
			}
			else
			{
				// As 001 keeps a table: DataSet XML.
				DataSet ds = new DataSet();
				// The DataSet goes through XML text into a fresh DataSet, so only what survives
				// the text form reaches FromDataSet.
				ds.ReadXml(new StringReader(table.ToDataSet().GetXml()));
				Assert.True(loaded.FromDataSet(ds));
			}

			string dump = Dump(loaded);
			Assert.Equal(Dump(table), dump);
			Assert.Contains("Result Complement [Result Complement] String 0 0 3 13: pass pass pass *** FAIL *** pass", dump);
			// The uncertainty column takes the Y1 axis exponent -3 (hence the [mV] label) and the
			// precision 1 and limit 10 passed to AddY1Plot for Complement.
			Assert.Contains("Uncertainty Complement [Uncertainty Complement [mV]] Number 8 -3 1 10: 0.005 0.005 0.005 0.005 0.005", dump);
			Assert.Contains("Essential plot Complement Set Level/Complement/Uncertainty Complement", dump);
			// One plot object serves several graphs and points at the loaded table's columns.
			VFPlotData plot = (VFPlotData)((VFGraphData)loaded.GraphHashTable["Main"]).Y1PlotList[1];
			// Index 1 is Complement in both graphs: the test requires the same object, not two
			// equal copies.
			Assert.Same(plot, ((VFGraphData)loaded.GraphHashTable["Essential"]).Y1PlotList[1]);
			Assert.Same(loaded.ColumnHashTable["Set Level"], plot.XColumn);
		}

		[Theory]
		[InlineData("NoPassFailColumn", "Set Level,A,B")]
		[InlineData("OneForAllY", "Result,Set Level,A,B")]
		[InlineData("OneForAllYPlusOneForAllY1PlusOneForAllY2", "Result,Set Level,Result 1,A,B")]
		[InlineData("OneForAllYPlusOneForEachY", "Result,Set Level,Result A,A,Result B,B")]
		public void Factory_PassFailColumnsFollowTheDescription(string passFail, string columns)
		{
			VFGraphTable gt = new VFGraphTable("PassFail");
			gt.DefineXAxis("Set Level", new VFValue(0, UnitType.Voltage), new VFValue(1, UnitType.Voltage), 0, ScaleType.Linear);
			gt.DefineY1Axis("Level", new VFValue(0, UnitType.Voltage), new VFValue(1, UnitType.Voltage), 0, ScaleType.Linear);
			gt.AddXColumn("Set Level");
			gt.AddY1Plot("A", 1, 10, false);
			gt.AddY1Plot("B", 1, 10, false);
			// The case name is parsed into PassFailColumnType. The expected lists show where each
			// Result column goes, e.g. per-plot mode puts "Result A" just before "A".
			gt.PassFailColumn = (PassFailColumnType)Enum.Parse(typeof(PassFailColumnType), passFail);
			VFTableData td;
			Assert.True(new VFTableDataFactory().CreateTableData(gt, out td));
			Assert.Equal(columns, string.Join(",", Array.ConvertAll(td.ColumnList.ToArray(), c => ((VFColumnData)c).Name)));
		}

		// XYPairs (bath tubs): values without a unit fit any column; a refused pair leaves no half pair behind.
		[Theory]
		[InlineData("BER", "10 ps", "1E-06", true)]
		[InlineData("BER", "1E-11", "1E-06", true)]
		[InlineData("BER", "10 mV", "1E-06", false)]
		[InlineData("BER", "10 ps", "1 V", false)]
		[InlineData("Nope", "10 ps", "1E-06", false)]
		public void Graph_PairsWithWrongUnitOrPlotAreRefused(string plot, string x, string y, bool accepted)
		{
			VFGraphTable gt = new VFGraphTable("BathTub");
			gt.DefineXAxis("Delay", new VFValue(-1e-10, UnitType.Time), new VFValue(1e-10, UnitType.Time), -12, ScaleType.Linear);
			gt.DefineY1Axis("BER", new VFValue(1e-10, UnitType.NoUnit), new VFValue(1, UnitType.NoUnit), 0, ScaleType.Logarithmic);
			// Creates a "Delay" X column and a "BER" Y column. Checking the count of both below
			// shows that a refused pair adds to neither.
			gt.AddXY1Plot("Delay", 6, 15, "BER", 6, 15, false);
			VFTableData td;
			Assert.True(new VFTableDataFactory().CreateTableData(gt, out td));
			// "1E-11" carries no unit and is accepted on the time axis. "10 mV" on X, "1 V" on the
			// unit-less BER axis and the unknown plot "Nope" are refused.
			Assert.Equal(accepted, td.Graph.AddXY(plot, VFValue.Parse(x), VFValue.Parse(y)));
			Assert.Equal(accepted ? 1 : 0, ((VFColumnData)td.ColumnHashTable["Delay"]).EntryList.Count);
			Assert.Equal(accepted ? 1 : 0, ((VFColumnData)td.ColumnHashTable["BER"]).EntryList.Count);
		}

		// A y value with uncertainty on a plot without an uncertainty column is refused and not kept.
		[Fact]
		public void Graph_UncertainValueOnAPlotWithoutUncertaintyIsRefusedAndNotKept()
		{
			VFGraphTable gt = new VFGraphTable("Levels");
			gt.DefineXAxis("Set Level", new VFValue(0, UnitType.Voltage), new VFValue(1, UnitType.Voltage), 0, ScaleType.Linear);
			gt.DefineY1Axis("Level", new VFValue(0, UnitType.Voltage), new VFValue(1, UnitType.Voltage), 0, ScaleType.Linear);
			gt.AddXColumn("Set Level");
			gt.AddY1Plot("A", 1, 10, false);
			VFTableData td;
			Assert.True(new VFTableDataFactory().CreateTableData(gt, out td));
			// Plot A was created with false for uncertainty, so it has no uncertainty column to
			// take the 0.01.
			Assert.False(td.Graph.AddYdY("A", new VFUncertainValue(0.5, 0.01, UnitType.Voltage)));
			Assert.Empty(((VFColumnData)td.ColumnHashTable["A"]).EntryList);
		}

		[Fact]
		public void Table_EntriesThatDoNotFitAreRefused()
		{
			VFTableData td = new VFTableData("Summary", false, true);
			td.AddColumn(new VFColumnData("Test name"));
			td.AddColumn(new VFColumnData("Rise Time", UnitType.Time));
			// A unit-less value is accepted in the time column, the same rule as for graph pairs.
			Assert.True(td.AddEntry("Test name", "HS-TX Rise") && td.AddEntry("Rise Time", new VFValue(1e-10, UnitType.NoUnit)));

			// Refused in turn: an unknown column, text in a unit column, a value in a text column,
			// a wrong unit, and SetEntry at row 1 when only row 0 exists.
			Assert.False(td.AddEntry("Nope", "x"));
			Assert.False(td.AddEntry("Rise Time", "x"));
			Assert.False(td.AddEntry("Test name", new VFValue(1, UnitType.Time)));
			Assert.False(td.AddEntry("Rise Time", new VFValue(1, UnitType.Voltage)));
			Assert.False(td.SetEntry("Test name", 1, "x"));
			Assert.Single(((VFColumnData)td.ColumnList[0]).EntryList);
			Assert.Single(((VFColumnData)td.ColumnList[1]).EntryList);
		}

		// Image names and images stay paired: a file that cannot be read adds neither, a removal takes both.
		[Fact]
		public void Images_FilenamesAndImagesStayInStep()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DataTests_" + Guid.NewGuid().ToString("N"))).FullName;
			VFTableData td = new VFTableData("Eye", false, true);
			// Heights 10, 20 and 30 tell the bitmaps apart, so the image list can be checked
			// against the name list after the removal.
			for (int height = 10; height <= 30; height += 10)
			{
				using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(5, height))
					image.Save(Path.Combine(dir, height + ".png"));
				td.AddImageFilename(Path.Combine(dir, height + ".png"));
			}
			// A missing file throws, and the later lists hold three images before the removal and
			// two after it, so no name was kept for it.
			Assert.ThrowsAny<Exception>(() => td.AddImageFilename(Path.Combine(dir, "missing.png")));
			td.RemoveFilenameAt(0);
			Assert.Equal(new[] { Path.Combine(dir, "20.png"), Path.Combine(dir, "30.png") }, td.GetImageFilenameList());
			Assert.Equal(new[] { 20, 30 }, Array.ConvertAll(td.GetImageList(), image => image.Height));
			Directory.Delete(dir, true);
		}

		// Stands in for a viewer plug-in: records each call it gets; Create... returns the next stand-in.
		private class Recorder : RealProxy
		{
			/// <summary>
			/// Shared by every recorder in a test, so one list shows the order of calls across
			/// factory, viewer and view.
			/// </summary>
			private readonly List<string> m_Calls;
			/// <summary>
			/// The proxy that Create... calls return. The view is built with null here, so it must
			/// receive no Create call.
			/// </summary>
			private readonly Recorder m_Created;
			public Recorder(Type type, List<string> calls, Recorder created) : base(type) { m_Calls = calls; m_Created = created; }
			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				// Recorded as "Method(arg,arg)" using each argument's ToString, matching the
				// expected strings such as "AddEntry(7,pass,0,255,0)".
				m_Calls.Add(call.MethodName + "(" + string.Join(",", call.Args) + ")");
				// Every call other than Create... returns true, which the bool-returning AddEntry
				// and Close need.
				object result = call.MethodName.StartsWith("Create") ? m_Created.GetTransparentProxy() : (object)true;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		// The asynchronous viewer passes each call on to the plug-in's view as it was made, a coloured entry with its colour.
		[Fact]
		public void Viewer_QueuedEntriesReachTheViewAsMade()
		{
			List<string> calls = new List<string>();
			Recorder view = new Recorder(typeof(IVFGraphTableView), calls, null);
			Recorder factory = new Recorder(typeof(IVFGraphTableViewerFactory), calls, new Recorder(typeof(IVFGraphTableViewer), calls, view));
			VFGraphTableViewerManager viewer = (VFGraphTableViewerManager)new VFGraphTableViewerFactoryManager((IVFGraphTableViewerFactory)factory.GetTransparentProxy()).CreateViewer();
			while (!viewer.Running) Thread.Sleep(10);
			IVFGraphTableView manager = viewer.CreateView();
			// The list is checked right after Close returns, so the queued AddEntry calls must
			// have reached the view by then. The coloured entry keeps its three colour arguments
			// and the plain one has none.
			Assert.True(manager.AddEntry(7, "pass", 0, 255, 0) && manager.AddEntry(7, "plain") && viewer.Close());
			Assert.Equal(new[] { "CreateViewer()", "CreateView()", "AddEntry(7,pass,0,255,0)", "AddEntry(7,plain)", "Close()" }, calls);
		}

		// A graph chosen before any exists is the first one once added.
		[Fact]
		public void Graph_ChosenBeforeAnyExistsIsTheFirst()
		{
			VFTableData td = new VFTableData("Eye", true, true);
			// The index is set while the table has no graph. The test expects it to take effect
			// when the first graph is added.
			td.ActiveGraphIndex = 0;
			VFGraphData graph = new VFGraphData("Main");
			Assert.True(td.AddGraph(graph));
			Assert.Same(graph, td.Graph);
		}
	}
}
