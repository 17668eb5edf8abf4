using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.PlugInGraphTableViewer;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 029 (PlugInGraphTableViewer): its job and the rules it rests on. The panes (PlugInGraphTableView.CreateViewer
	/// with the host's IVFMainView and PlugInTableView) are WPF and do not load on Mono: the view models they feed are tested.
	/// </summary>
	public class PlugInGraphTableViewerTests : IDisposable
	{
		private readonly CultureInfo m_OldCulture = Thread.CurrentThread.CurrentCulture;

		public PlugInGraphTableViewerTests()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		public void Dispose()
		{
			Thread.CurrentThread.CurrentCulture = m_OldCulture;
		}

		[Fact]
		public void Job1_ProcedureTableBecomesTheTableViewModelsRows()
		{
			VFTableData td = new VFTableData("T", false, false);
			td.AddColumn(new VFColumnData("Level", UnitType.Voltage));
			td.AddColumn(new VFColumnData("Result"));
			Assert.True(td.AddEntry("Level", new VFValue(0.25, UnitType.Voltage)));
			Assert.True(td.AddEntry("Result", "Pass"));
			// The station's viewer factory; the views it creates hold WPF panes and do not load on Mono.
			IVFComponentClass factory;
			Assert.True(new VFInstanceCreator().CreateInstance(out factory));
			((IVFPlugInGraphViewer)factory).SetMainView(null);
			Assert.NotNull(((IVFGraphTableViewerFactory)factory).CreateViewer());

			// As PlugInGraphTableView.CreateViewer (Init) and Update (each AddEntry) drive the model on the host's UI thread.
			PlugInTableViewModel model = new PlugInTableViewModel();
			List<string> changed = new List<string>();
			model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
			model.InitializeTable(td);
			Assert.Equal(new[] { "Results" }, changed);
			dynamic row = model.Results[0];
			Assert.Equal("0.250", row.Column0);
			Assert.Equal("Pass", row.Column1);

			int added = 0;
			model.Results.CollectionChanged += (s, e) => added += e.Action == NotifyCollectionChangedAction.Add ? 1 : 100;
			Assert.True(td.AddEntry("Level", new VFValue(0.5, UnitType.Voltage)));
			Assert.True(td.AddEntry("Result", "Fail"));
			model.UpdateTable();
			Assert.Equal(1, added);
			row = model.Results[1];
			Assert.Equal("0.500", row.Column0);
			Assert.Equal("Fail", row.Column1);
		}

		// Rows run to the shortest column; numbers are scaled by the column's multiplier and shown with its precision, BER
		// columns in E3 notation, and the sentinels as VFValue text.
		[Fact]
		public void UpdateTable_ShortestColumnScaledNumbersAndSentinels()
		{
			VFTableData td = new VFTableData("T", false, false);
			td.AddColumn(new VFColumnData("Level", UnitType.Voltage));
			((VFColumnData)td.ColumnList[0]).Exponent = -3;
			((VFColumnData)td.ColumnList[0]).DisplayedPrecision = 1;
			td.AddColumn(new VFColumnData("BER", UnitType.BER));
			td.AddColumn(new VFColumnData("Comment"));
			foreach (double level in new[] { 0.0025, VFNumber.NotApplicable, 1 }) td.AddEntry("Level", new VFValue(level, UnitType.Voltage));
			foreach (double ber in new[] { 1e-12, 0, 0 }) td.AddEntry("BER", new VFValue(ber, UnitType.BER));
			td.AddEntry("Comment", "a");
			td.AddEntry("Comment", "b");

			PlugInTableViewModel model = new PlugInTableViewModel();
			model.InitializeTable(td);
			Assert.Equal(2, model.Results.Count);
			dynamic row = model.Results[0];
			Assert.Equal(new[] { "2.5", "1.000E-012", "a" }, new string[] { row.Column0, row.Column1, row.Column2 });
			Assert.Equal("N/A", model.Results[1].GetPropertyValue("Column0"));
		}
	}
}
