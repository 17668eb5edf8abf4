/*
 * Builds a VFTableData description from a VFGraphTable definition: its columns, its column and
 * parameter bunches, and its graphs with their axes and plots. CreateTableData is the only public
 * entry point. It sets the header fields and control mask, creates the "Main" and "Essential"
 * bunches, then adds an optional pass/fail column, the graphs (only for tables with plots), the
 * further columns and the parameters, in that order, so column IDs follow that sequence. AddGraphs
 * builds the axes, fills a main graph through the y or xy plot helpers, then hands its plots on to
 * "Essential", "Plots" and "Specs" graphs. The one piece of state carried between methods is a
 * name-to-visibility table, written while y1 plots are added and read when the essential graph is
 * filled. Failures found by the checks are logged as critical and reported by returning false.
 */
using System;
using System.Collections;
using System.Drawing;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Data
{
    /// <summary>
    /// Factory class for creating VFTableData objects.
    /// </summary>
    public class VFTableDataFactory : VFObject
    {
        #region private variables

        /// <summary>
        /// Contains names of y1 plots made visible in essential graph.
        /// Key is plot name (string), value is visible (bool).
        /// </summary>
        Hashtable m_plotVisibleInEssentialGraphTable;

        #endregion

        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public VFTableDataFactory()
        { 
        }

        #endregion

        #region public methods

        /// <summary>
        /// Create table data.
        /// </summary>
        /// <param name="graphTable">Graph table reference.</param>
        /// <param name="tableData">Created table data object.</param>
        public bool CreateTableData(VFGraphTable graphTable, out VFTableData tableData)
        {
            tableData = null;
            if (graphTable == null)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not create table data because graph table reference is null");
                return false;
            }
            bool graphTableHasPlots = true;
            // Only the NoPlots type marks a table as plotless; every other type counts as plotted
            // and goes through AddGraphs below.
            if (graphTable.Type == GraphTableType.NoPlots) graphTableHasPlots = false;
            tableData = new VFTableData(graphTable.Name, graphTableHasPlots, true);
            // A positive product-number mask takes precedence and is OR-ed into whatever bits the
            // constructor set; only when it is zero or negative does the shipment-report flag
            // contribute bit 1. Example: a mask of 6 gives ControlMask |= 6 even when
            // UseForCustomerShipmentReport is true, and bit 1 is then not added separately.
            if (graphTable.ProductNumberControlMaskForCustomerShipmentReport > 0) tableData.ControlMask |= graphTable.ProductNumberControlMaskForCustomerShipmentReport;
            else if (graphTable.UseForCustomerShipmentReport) tableData.ControlMask |= 1;
            tableData.Caption = graphTable.Caption;
            tableData.Title = graphTable.Title;
            tableData.SubTitle = graphTable.SubTitle;
            tableData.Description = graphTable.Description;

            // Create bunches
            tableData.AddColumnsBunch(new VFColumnsBunchData(m_mainStr));
            // Both bunch pairs must exist before any column or parameter is added, because every
            // helper below fetches them from ColumnsBunchHashTable or ParameterBunchHashTable by
            // the "Main" and "Essential" keys and casts the result without a null check.
            tableData.AddColumnsBunch(new VFColumnsBunchData(m_essentialStr));
            tableData.AddParameterBunch(new VFParameterBunchData(m_mainStr));
            tableData.AddParameterBunch(new VFParameterBunchData(m_essentialStr));

            // Optionally add passfail column
            if (graphTable.PassFailColumn != PassFailColumnType.NoPassFailColumn)
            {
                // The overall "Result" column is added before any data column, so it comes first
                // in the table and the main bunch; it is never put in the essential bunch. Any
                // PassFailColumn value other than NoPassFailColumn creates it, including the two
                // schemes that add more result columns later.
                AddPassFailColumn(tableData, "");
            }

            // NoPlots tables skip graph creation entirely and end up with only the pass/fail
            // column, the further columns and the parameters.
            if (graphTableHasPlots)
            {
                // If graph table has plots, create graph data objects
                if (!AddGraphs(graphTable, tableData))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add graphs to table data object");
                    return false;
                }
            }

            // Add further columns
            if (graphTable.FurtherColumnsCount > 0)
            {
                // Further columns are added after all plot and spec columns, so their IDs and
                // bunch positions come after those of the graph columns.
                if (!AddFurtherColumns(graphTable, tableData))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add further columns to table data object");
                    return false;
                }
            }

            // Add parameters
            if (!AddParameters(graphTable, tableData))
            {
                // Parameters come last; a failure here also leaves the partly filled table data in
                // the out parameter.
                Log(VFLogSeverityTypeE.Critical, "Could not add parameters to table data object");
                return false;
            }

            // True only when every step above succeeded.
            return true;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Add a passfail column.
        /// </summary>
        private void AddPassFailColumn(VFTableData tableData, string yName)
        {
            string columnName;
            // An empty suffix gives plain "Result"; any other suffix is appended after a space,
            // e.g. "1" gives "Result 1" and a plot named "Gain" gives "Result Gain".
            if (yName == "") columnName = "Result";
            else columnName = "Result " + yName;
            // Only the main bunch receives the name; pass/fail columns never enter the essential
            // bunch.
            VFColumnsBunchData columnsBunchData = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_mainStr];
            columnsBunchData.AddColumn(columnName);
            VFColumnData columnData = new VFColumnData(columnName);
            // Fixed width of 13 characters, and the column is created without a unit, unlike the
            // plot columns that take their unit from an axis.
            columnData.DisplayedCharactersLimit = 13;
            tableData.AddColumn(columnData);
        }

        /// <summary>
        /// Add graphs.
        /// </summary>
        /// <param name="graphTable">Graph table (source of graph definitions).</param>
        /// <param name="tableData">Table data to which to add graph definitions.</param>
        private bool AddGraphs(VFGraphTable graphTable, VFTableData tableData)
        {
            // Check if graph should have plots
            if (graphTable.Type == GraphTableType.NoPlots)
            {
                // Guards direct calls; CreateTableData already skips NoPlots tables before
                // reaching this method.
                Log(VFLogSeverityTypeE.Critical, "Cannot create graph since graph type says it has no plots");
                return false;
            }

            // Create axes
            VFAxisData xAxis;
            // All three axes are built and validated before any plot; the y2 axis is built even
            // when Y2PlotCount is zero, so an invalid y2 definition fails the whole graph either
            // way.
            if (!CreateXAxis(graphTable, out xAxis))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not create x-axis");
                return false;
            }
            VFAxisData y1Axis;
            if (!CreateYAxis(graphTable, true, out y1Axis))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not create y1-axis");
                return false;
            }
            VFAxisData y2Axis;
            if (!CreateYAxis(graphTable, false, out y2Axis))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not create y2-axis");
                return false;
            }

            // Create main graph
            VFGraphData graphData = new VFGraphData(m_mainStr);
            // The main graph carries the x and y1 axes; the same axis objects are later given to
            // the essential, plots and specs graphs.
            graphData.SetXAxis(xAxis);
            graphData.SetY1Axis(y1Axis);
            // The y2 axis is attached only when y2 plots exist. The y2 helpers read
            // graphData.Y2Axis and are called only under this same condition.
            if (graphTable.Y2PlotCount > 0)
            {
                graphData.AddY2Axis(y2Axis);
            }

            // Add plots
            if (graphTable.Y1PlotCount <= 0)
            {
                // Checked after axis creation; a zero or negative y1 count fails, so every plotted
                // table has at least one y1 data plot.
                Log(VFLogSeverityTypeE.Critical, "At least one y1 plot is needed");
                return false;
            }
            // The two plotted layouts differ in their x columns. OneXMultipleY shares one x column
            // among all plots, while XYPairs gives each plot its own. Any other type adds no plots
            // here, and the graphs below are created without plots.
            if (graphTable.Type == GraphTableType.OneXMultipleY)
            {
                // Create x-column
                string xName;
                int xDisplayedPrecision, xDisplayedCharactersLimit;
                // Name, precision and width of the shared x column come from the graph table,
                // while its unit and exponent come from the validated x-axis.
                graphTable.GetXColumn(out xName, out xDisplayedPrecision, out xDisplayedCharactersLimit);
                VFColumnData xColumn = new VFColumnData(xName, xAxis.Unit);
                xColumn.Exponent = xAxis.Exponent;
                xColumn.DisplayedPrecision = xDisplayedPrecision;
                xColumn.DisplayedCharactersLimit = xDisplayedCharactersLimit;
                // The shared x column is added before any y column and goes into both the main and
                // the essential bunch, since every plot depends on it.
                tableData.AddColumn(xColumn);
                VFColumnsBunchData mainColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_mainStr];
                VFColumnsBunchData essentialColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_essentialStr];
                mainColumnsBunch.AddColumn(xColumn.Name);
                essentialColumnsBunch.AddColumn(xColumn.Name);

                // Create y1-plots
                if (!AddYPlots(graphTable, tableData, graphData, xColumn.ColumnID, true))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add y1 plots to graph data");
                    return false;
                }
                // Spec plots are added only after all y1 data plots, so the first entry in
                // Y1PlotList is a data plot, which AddCustomerYSpecPlots reads to copy formatting.
                // Internal specs come before customer specs.
                if (graphTable.LowerSpecY1 || graphTable.UpperSpecY1)
                {                    
                    // The shared x column ID is passed on so each spec value sits in the same row
                    // as the x value it belongs to.
                    AddYSpecPlots(graphTable, tableData, graphData, xColumn.ColumnID, true);
                }
                if (graphTable.CustomerLowerSpecY1 || graphTable.CustomerUpperSpecY1)
                {                    
                    AddCustomerYSpecPlots(graphTable, tableData, graphData, xColumn.ColumnID);
                }

                // Create y2-plots
                if (graphTable.Y2PlotCount > 0)
                {
                    // y2 data plots reuse the shared x column; customer specs exist only for y1,
                    // so the y2 branch adds internal specs only.
                    if (!AddYPlots(graphTable, tableData, graphData, xColumn.ColumnID, false))
                    {
                        Log(VFLogSeverityTypeE.Critical, "Could not add y2 plots to graph data");
                        return false;
                    }

                    if (graphTable.LowerSpecY2 || graphTable.UpperSpecY2)
                    {
                        AddYSpecPlots(graphTable, tableData, graphData, xColumn.ColumnID, false);
                    }
                }            
            }
            else if (graphTable.Type == GraphTableType.XYPairs)
            {
                // Create xy1 plots
                if (!AddXYPlots(graphTable, tableData, graphData, true))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not add xy1 plots to graph data");
                    return false;
                }
                // In XYPairs mode spec plots get their own x columns named after the spec, because
                // no shared x column exists.
                if (graphTable.LowerSpecY1 || graphTable.UpperSpecY1)
                {
                    AddXYSpecPlots(graphTable, tableData, graphData, true);
                }
                if (graphTable.CustomerLowerSpecY1 || graphTable.CustomerUpperSpecY1)
                {
                    AddCustomerXYSpecPlots(graphTable, tableData, graphData);
                }

                // Create xy2 plots
                if (graphTable.Y2PlotCount > 0)
                {
                    // Same order as the y1 block: data pairs first, then internal specs; there are
                    // no customer specs on y2.
                    if (!AddXYPlots(graphTable, tableData, graphData, false))
                    {
                        Log(VFLogSeverityTypeE.Critical, "Could not add xy2 plots to graph data");
                        return false;
                    }

                    if (graphTable.LowerSpecY2 || graphTable.UpperSpecY2)
                    {
                        AddXYSpecPlots(graphTable, tableData, graphData, false);
                    }
                }
            }

            // Add main graph to table data object
            if (!tableData.AddGraph(graphData))
            {
                // The main graph is added before the derived graphs, so it is the first graph in
                // the table data.
                Log(VFLogSeverityTypeE.Critical, "Could not add main graph to table data object");
                return false;
            }

            // Add essential graph
            VFGraphData essentialGraphData = new VFGraphData(m_essentialStr);
            // Three more graphs are derived from the main graph's plots: essential (a filtered y1
            // view), plots (data only) and specs (spec lines only).
            VFGraphData plotsGraphData = new VFGraphData(m_plotsStr);
            VFGraphData specsGraphData = new VFGraphData(m_specsStr);
            // All four graphs share the same x and y1 axis objects.
            essentialGraphData.SetXAxis(xAxis);
            plotsGraphData.SetXAxis(xAxis);
            specsGraphData.SetXAxis(xAxis);
            essentialGraphData.SetY1Axis(y1Axis);
            plotsGraphData.SetY1Axis(y1Axis);
            specsGraphData.SetY1Axis(y1Axis);
            // Only the plots and specs graphs get the y2 axis; the essential graph never has one,
            // so y2 plots appear only in the main, plots and specs graphs.
            if (graphTable.Y2PlotCount > 0)
            {
                plotsGraphData.AddY2Axis(y2Axis);
            }
            if (graphTable.Y2PlotCount > 0)
            {
                specsGraphData.AddY2Axis(y2Axis);
            }

            // Move plots in y1 to essential graph
            foreach (VFPlotData plotData in graphData.Y1PlotList)
            {
                // A plot is visible by default; only an explicit false in the table hides it.
                // Customer spec plots have no entry in the table, so they stay visible.
                bool visibleInEssentialGraph = true;
                // The Hashtable indexer returns null for a missing key instead of throwing, so
                // names never registered, such as spec plots, pass through with the default.
                object b = m_plotVisibleInEssentialGraphTable[plotData.Name];
                if (b != null)
                {
                    visibleInEssentialGraph &= (bool)b;
                }
                // Internal spec plots are left out of the essential graph whatever their
                // visibility, while customer spec plots are kept. Example: "Internal Max Spec" is
                // dropped, "Max Spec" is added.
                if (plotData.Name.IndexOf("Internal Min Spec") < 0 && plotData.Name.IndexOf("Internal Max Spec") < 0)
                {
                    if (visibleInEssentialGraph)
                    {
                        essentialGraphData.AddPlotOnY1Axis(plotData);
                    }
                }
            }

            // Move all y1 plots to plots graph and all y1 specs to specs graph
            foreach (VFPlotData plotData in graphData.Y1PlotList)
            {
                // The substring test matches internal and customer spec names alike, including the
                // " 2" variants, so any plot whose name contains "Min Spec" or "Max Spec" goes to
                // the specs graph. The same plot objects that sit in the main graph are passed
                // here.
                if (plotData.Name.IndexOf("Min Spec") < 0 && plotData.Name.IndexOf("Max Spec") < 0)
                {
                    plotsGraphData.AddPlotOnY1Axis(plotData);
                }
                else
                {
                    specsGraphData.AddPlotOnY1Axis(plotData);
                }
            }

            // Move all y2 plots to plots graph and all y2 specs to specs graph
            foreach (VFPlotData plotData in graphData.Y2PlotList)
            {
                // Same split for the y2 plots; the y2 list holds only plots that AddYPlots,
                // AddXYPlots and the y2 spec helpers put there.
                if (plotData.Name.IndexOf("Min Spec") < 0 && plotData.Name.IndexOf("Max Spec") < 0)
                {
                    plotsGraphData.AddPlotOnY2Axis(plotData);
                }
                else
                {
                    specsGraphData.AddPlotOnY2Axis(plotData);
                }
            }

            // Add graphs
            if (!tableData.AddGraph(essentialGraphData))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not add essential graph to table data object");
                return false;
            }
            // Graphs are added in the order main, essential, plots, specs; a failure partway
            // leaves the earlier ones already in tableData.
            if (!tableData.AddGraph(plotsGraphData))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not add plots graph to table data object");
                return false;
            }
            if (!tableData.AddGraph(specsGraphData))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not add specs graph to table data object");
                return false;
            }

            // The four graphs are now registered in tableData.
            return true;
        }

        /// <summary>
        /// Create X-axis based on graph table.
        /// </summary>
        /// <param name="graphTable">Graph table.</param>
        /// <param name="xAxis">Created x-axis.</param>
        private bool CreateXAxis(VFGraphTable graphTable, out VFAxisData xAxis)
        {
            // Null on every failure path below.
            xAxis = null;

            // Get x-axis definition from graph table 
            string name;
            VFValue start, end, minStart, maxEnd;
            int exponent;
            ScaleType scale;
            // Reads name, displayed range, outer limits, exponent and scale in one call.
            graphTable.GetXAxis(out name, out start, out end, out minStart, out maxEnd, out exponent, out scale);
            // Taken together, the four comparisons require start, end, minStart and maxEnd to
            // share a single unit, which later becomes the axis unit.
            if (start.Unit != end.Unit || minStart.Unit != maxEnd.Unit || minStart.Unit != start.Unit || maxEnd.Unit != end.Unit)
            {
                Log(VFLogSeverityTypeE.Critical, "Unit mismatch between axis start and end values");
                return false;
            }

            // Make sure axis bounds are correct
            if (start.Value > end.Value)
            {
                // Reversed bounds are swapped rather than rejected. Example: start 5, end 2,
                // minStart 1, maxEnd 10 becomes start 2, end 5 with the outer limits untouched.
                double swap = start.Value;
                start.Value = end.Value;
                end.Value = swap;
            }
            if (minStart.Value > maxEnd.Value)
            {
                // The same swap for the outer limits, e.g. minStart 10 and maxEnd 1 become 1 and
                // 10.
                double swap = minStart.Value;
                minStart.Value = maxEnd.Value;
                maxEnd.Value = swap;
            }
            if (minStart.Value > start.Value)
            {
                // If the outer start lies above the displayed start, the two trade places.
                // Example: start 3, minStart 5 becomes minStart 3, start 5.
                double swap = minStart.Value;
                minStart.Value = start.Value;
                start.Value = swap;
            }
            if (maxEnd.Value < end.Value)
            {
                // If the outer end lies below the displayed end, the two trade places, so maxEnd
                // holds the larger value. Example: end 8, maxEnd 6 becomes end 6, maxEnd 8.
                double swap = maxEnd.Value;
                maxEnd.Value = end.Value;
                end.Value = swap;
            }

            // If scale is logarithmic, make sure axis does not go beyond 0
            if (scale == ScaleType.Logarithmic)
            {
                // Tested after the swaps, so the final values are checked; any start or outer
                // start of zero or below fails on a logarithmic axis, e.g. minStart 0.
                if (start.Value <= 0 || minStart.Value <= 0)
                {
                    Log(VFLogSeverityTypeE.Critical, "Axis start values less or equal 0 not allowed for logarithmic scale");
                    return false;
                }
                if (end.Value <= 0 || maxEnd.Value <= 0)
                {
                    Log(VFLogSeverityTypeE.Critical, "Axis end values less or equal 0 not allowed for logarithmic scale");
                    return false;
                }
            }

            // Create axis
            xAxis = new VFAxisData(name, start.Unit);
            // The unit passed to the constructor above comes from start, which the unit check has
            // made equal to the other three values.
            xAxis.Start = start;
            xAxis.End = end;
            xAxis.MinStart = minStart;
            xAxis.MaxEnd = maxEnd;
            xAxis.Exponent = exponent;
            xAxis.Scale = scale;
            // The x-axis is only returned when the units match and, on a logarithmic scale, every
            // bound is positive.
            return true;
        }

        /// <summary>
        /// Create Y-axes based on graph table.
        /// </summary>
        /// <param name="graphTable">Graph table.</param>
        /// <param name="createY1Axis">If true a y1-axis is created, otherwise a y2-axis.</param>
        /// <param name="yAxis">Created y-axis.</param>
        private bool CreateYAxis(VFGraphTable graphTable, bool createY1Axis, out VFAxisData yAxis)
        {
            // Null on every failure path below.
            yAxis = null;

            // Get y-axis definition from graph table 
            string name;
            VFValue start, end, minStart, maxEnd;
            int exponent;
            ScaleType scale;
            // The flag only picks which graph-table getter supplies the definition; the validation
            // that follows is the same for y1 and y2.
            if (createY1Axis)
            {
                graphTable.GetY1Axis(out name, out start, out end, out minStart, out maxEnd, out exponent, out scale);
            }
            else
            {
                graphTable.GetY2Axis(out name, out start, out end, out minStart, out maxEnd, out exponent, out scale);
            }
            // All four values must share one unit, as for the x-axis.
            if (start.Unit != end.Unit || minStart.Unit != maxEnd.Unit || minStart.Unit != start.Unit || maxEnd.Unit != end.Unit)
            {
                Log(VFLogSeverityTypeE.Critical, "Unit mismatch between axis start and end values");
                return false;
            }

            // Make sure axis bounds are correct
            if (start.Value > end.Value)
            {
                // Same normalisation as in CreateXAxis: reversed start/end and outer limits are
                // swapped, then each outer limit trades places with its displayed bound if it lies
                // inside the range.
                double swap = start.Value;
                start.Value = end.Value;
                end.Value = swap;
            }
            if (minStart.Value > maxEnd.Value)
            {
                double swap = minStart.Value;
                minStart.Value = maxEnd.Value;
                maxEnd.Value = swap;
            }
            if (minStart.Value > start.Value)
            {
                double swap = minStart.Value;
                minStart.Value = start.Value;
                start.Value = swap;
            }
            if (maxEnd.Value < end.Value)
            {
                double swap = maxEnd.Value;
                maxEnd.Value = end.Value;
                end.Value = swap;
            }

            // If scale is logarithmic, make sure axis does not go beyond 0
            if (scale == ScaleType.Logarithmic)
            {
                // Non-positive start or outer start is rejected on a logarithmic y scale.
                if (start.Value <= 0 || minStart.Value <= 0)
                {
                    Log(VFLogSeverityTypeE.Critical, "Axis start values less or equal 0 not allowed for logarithmic scale");
                    return false;
                }
                if (end.Value <= 0 || maxEnd.Value <= 0)
                {
                    Log(VFLogSeverityTypeE.Critical, "Axis end values less or equal 0 not allowed for logarithmic scale");
                    return false;
                }
            }

            // Create axis
            yAxis = new VFAxisData(name, start.Unit);
            // The new axis takes its unit from start, which is equal to the other bounds after the
            // unit check.
            yAxis.Start = start;
            yAxis.End = end;
            yAxis.MinStart = minStart;
            yAxis.MaxEnd = maxEnd;
            yAxis.Exponent = exponent;
            yAxis.Scale = scale;
            return true;
        }

        /// <summary>
        /// Add y plots based on graph table.
        /// </summary>
        /// <param name="graphTable">Graph table.</param>
        /// <param name="tableData">Table data to which to add plots.</param>
        /// <param name="graphData">Graph data to which to add plots.</param>
        /// <param name="xColumnID">X-column ID.</param>
        /// <param name="addY1Plots">If true y1 plots are added, otherwise y2 plots are added.</param>
        private bool AddYPlots(VFGraphTable graphTable, VFTableData tableData, VFGraphData graphData, long xColumnID, bool addY1Plots)
        {
            // Add pass fail column if applicable
            if (graphTable.PassFailColumn == PassFailColumnType.OneForAllYPlusOneForAllY1PlusOneForAllY2 && addY1Plots)
            {
                // With the OneForAllYPlusOneForAllY1PlusOneForAllY2 scheme each y group gets one
                // "Result 1" or "Result 2" column ahead of its plot columns, in addition to the
                // overall "Result" from CreateTableData.
                AddPassFailColumn(tableData, "1");
            }
            else if (graphTable.PassFailColumn == PassFailColumnType.OneForAllYPlusOneForAllY1PlusOneForAllY2 && !addY1Plots)
            {
                AddPassFailColumn(tableData, "2");
            }

            // Get axis
            VFAxisData axis;
            // The axis comes from graphData; for y2 this needs AddY2Axis to have run, which
            // AddGraphs ensures by calling with false only when Y2PlotCount > 0.
            if (addY1Plots)
            {
                axis = graphData.Y1Axis;
            }
            else
            {
                axis = graphData.Y2Axis;
            }

            // Determine linestyle for plots
            LineStyleType lineStyle;
            // y1 plots are drawn continuous with square markers and y2 plots dashed with circles,
            // so the two axes can be told apart.
            if (addY1Plots) lineStyle = LineStyleType.Continuous;
            else lineStyle = LineStyleType.Dashed;

            // Determine marker for plots
            MarkerType marker;
            if (addY1Plots) marker = MarkerType.Square;
            else marker = MarkerType.Circle;

            // Get plot lists from graph table
            ArrayList nameList, displayedPrecisionList, displayedCharactersLimitList, withUncertaintyList;
            // The y2 getter returns no visibility list, so this stays null on the y2 pass and is
            // only indexed when addY1Plots is true.
            ArrayList visibleInEssentialGraphList = null;
            if (addY1Plots)
            {
                graphTable.GetY1Plots(out nameList, out displayedPrecisionList, out displayedCharactersLimitList, out withUncertaintyList, out visibleInEssentialGraphList);
            }
            else
            {
                graphTable.GetY2Plots(out nameList, out displayedPrecisionList, out displayedCharactersLimitList, out withUncertaintyList);
            }

            // The visibility table is rebuilt only on the y1 pass. The y2 pass leaves it intact,
            // so AddGraphs reads the y1 entries after both passes, and each new table replaces the
            // previous call's entries.
            if (addY1Plots)
            {
                // Make hash table for plot visibility in essential graph
                m_plotVisibleInEssentialGraphTable = new Hashtable();
            }

            // i holds the plot count and j the index; the precision, width, uncertainty and
            // visibility lists are read at j, in step with the name list.
            for (int i = nameList.Count, j = 0; j < i; j++)
            {
                string name = (string)nameList[j];
                if (addY1Plots)
                {
                    // Hashtable.Add throws an ArgumentException on a duplicate key, so two y1
                    // plots with the same name raise an exception rather than a false return.
                    m_plotVisibleInEssentialGraphTable.Add(name, (bool)visibleInEssentialGraphList[j]);
                }

                // Add optionally passfail column
                if (graphTable.PassFailColumn == PassFailColumnType.OneForAllYPlusOneForEachY)
                {
                    // With the OneForAllYPlusOneForEachY scheme each plot gets its own "Result
                    // <name>" column, placed just before its data column.
                    AddPassFailColumn(tableData, name);
                }

                // Add plot column
                VFColumnData plotColumnData = new VFColumnData(name, axis.Unit);
                // Unit and exponent come from the axis, so all plots on one axis share them;
                // precision and width are set per plot.
                plotColumnData.Exponent = axis.Exponent;
                plotColumnData.DisplayedPrecision = (int)displayedPrecisionList[j];
                plotColumnData.DisplayedCharactersLimit = (int)displayedCharactersLimitList[j];
                // AddColumn returns the new column's ID, which later binds the plot to its y
                // column.
                long plotColumnID = tableData.AddColumn(plotColumnData);
                VFColumnsBunchData mainColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_mainStr];
                mainColumnsBunch.AddColumn(name);
                // Only y1 plots marked visible join the essential bunch; y2 plot columns are never
                // essential.
                if (addY1Plots && (bool)visibleInEssentialGraphList[j])
                {
                    VFColumnsBunchData essentialColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_essentialStr];
                    essentialColumnsBunch.AddColumn(name);
                }

                // Create plot
                VFPlotData plotData = new VFPlotData(name);
                Color plotColor;
                // With more than one plot, the fraction passed to VFColor.MixColors is j/(i-1),
                // running from 0 for the first plot to 1 for the last; three plots give 0, 0.5 and
                // 1. A single plot takes the first colour directly, which also avoids dividing by
                // zero.
                if (i > 1)
                {
                    double fraction = (double)j / (double)(i - 1);
                    if (addY1Plots)
                    {
                        plotColor = VFColor.MixColors(Color.Red, Color.Green, fraction);
                    }
                    else
                    {
                        plotColor = VFColor.MixColors(Color.Pink, Color.LightGreen, fraction);
                    }
                }
                else
                {
                    if (addY1Plots)
                    {
                        plotColor = Color.Red;
                    }
                    else
                    {
                        plotColor = Color.Pink;
                    }
                }
                // The plot binds to columns by ID: the shared x column and its own y column.
                plotData.SetXColumn(xColumnID);
                plotData.SetYColumn(plotColumnID);
                plotData.PlotColor = plotColor;
                plotData.LineStyle = lineStyle;
                plotData.Marker = marker;

                // Optionally, add uncertainty column 
                if ((bool)withUncertaintyList[j])
                {
                    string uncertaintyName = "Uncertainty " + name;
                    VFColumnData uncertaintyColumnData = new VFColumnData(uncertaintyName, axis.Unit);
                    uncertaintyColumnData.Exponent = axis.Exponent;
                    uncertaintyColumnData.DisplayedPrecision = plotColumnData.DisplayedPrecision;
                    uncertaintyColumnData.DisplayedCharactersLimit = plotColumnData.DisplayedCharactersLimit;
                    long uncertaintyColumnID = tableData.AddColumn(uncertaintyColumnData);
                    mainColumnsBunch.AddColumn(uncertaintyName);
                    if (addY1Plots && (bool)visibleInEssentialGraphList[j])
                    {
                        VFColumnsBunchData essentialColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_essentialStr];
                        essentialColumnsBunch.AddColumn(uncertaintyName);
                    }
                    plotData.SetUncertaintyColumn(uncertaintyColumnID);
                }

                // Add plot to graph data
                if (addY1Plots)
                {
                    // Plots are appended in list order, so Y1PlotList keeps the name order from
                    // the graph table, ahead of any spec plots added later.
                    graphData.AddPlotOnY1Axis(plotData);
                }
                else
                {
                    graphData.AddPlotOnY2Axis(plotData);
                }
            }
            
            return true;
        }

        /// <summary>
        /// Add xy plots based on graph table.
        /// </summary>
        /// <param name="graphTable">Graph table.</param>
        /// <param name="tableData">Table data to which to add plots.</param>
        /// <param name="graphData">Graph data to which to add plots.</param>
        /// <param name="addXY1Plots">If true y1 plots are added, otherwise y2 plots are added.</param>
        private bool AddXYPlots(VFGraphTable graphTable, VFTableData tableData, VFGraphData graphData, bool addXY1Plots)
        {
            // Add pass fail column if applicable
            if (graphTable.PassFailColumn == PassFailColumnType.OneForAllYPlusOneForAllY1PlusOneForAllY2 && addXY1Plots)
            {
                // Same per-group pass/fail scheme as in AddYPlots: "Result 1" before the xy1
                // pairs, "Result 2" before the xy2 pairs.
                AddPassFailColumn(tableData, "1");
            }
            else if (graphTable.PassFailColumn == PassFailColumnType.OneForAllYPlusOneForAllY1PlusOneForAllY2 && !addXY1Plots)
            {
                AddPassFailColumn(tableData, "2");
            }

            // Get y axis
            VFAxisData yAxis;
            // Only the y axis depends on the flag; every x column uses graphData.XAxis whichever y
            // axis the pair belongs to.
            if (addXY1Plots)
            {
                yAxis = graphData.Y1Axis;
            }
            else
            {
                yAxis = graphData.Y2Axis;
            }

            // Determine linestyle for plots
            LineStyleType lineStyle;
            if (addXY1Plots) lineStyle = LineStyleType.Continuous;
            else lineStyle = LineStyleType.Dashed;

            // Determine marker for plots
            MarkerType marker;
            if (addXY1Plots) marker = MarkerType.Square;
            else marker = MarkerType.Circle;

            // Get plot lists from graph table
            ArrayList xNameList, xDisplayedPrecisionList, xDisplayedCharactersLimitList;
            ArrayList yNameList, yDisplayedPrecisionList, yDisplayedCharactersLimitList, withUncertaintyList;
            ArrayList visibleInEssentialGraphList = null;
            // GetXY1Plots also returns the essential-visibility list; GetXY2Plots does not, so
            // that list stays null for y2.
            if (addXY1Plots)
            {
                graphTable.GetXY1Plots(out xNameList, out xDisplayedPrecisionList, out xDisplayedCharactersLimitList, out yNameList, out yDisplayedPrecisionList, out yDisplayedCharactersLimitList, out withUncertaintyList, out visibleInEssentialGraphList);
            }
            else
            {
                graphTable.GetXY2Plots(out xNameList, out xDisplayedPrecisionList, out xDisplayedCharactersLimitList, out yNameList, out yDisplayedPrecisionList, out yDisplayedCharactersLimitList, out withUncertaintyList);
            }

            // As in AddYPlots, the visibility table is rebuilt only on the y1 pass and kept
            // through the y2 pass.
            if (addXY1Plots)
            {
                // Make hash table for plot visibility in essential graph
                m_plotVisibleInEssentialGraphTable = new Hashtable();
            }

            // The loop count comes from the y name list, while the x lists are read at the same
            // index j, pairing each y with the x at the same position.
            for (int i = yNameList.Count, j = 0; j < i; j++)
            {
                // Create x column
                string xName = (string)xNameList[j];
                // Each pair has its own x column with the x-axis unit and exponent and per-pair
                // precision and width. It is added first, so a pair's columns run x, optional
                // "Result <name>", y, optional "Uncertainty <name>".
                VFColumnData xColumnData = new VFColumnData(xName, graphData.XAxis.Unit);
                xColumnData.Exponent = graphData.XAxis.Exponent;
                xColumnData.DisplayedPrecision = (int)xDisplayedPrecisionList[j];
                xColumnData.DisplayedCharactersLimit = (int)xDisplayedCharactersLimitList[j];
                long xColumnID = tableData.AddColumn(xColumnData);
                VFColumnsBunchData mainColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_mainStr];
                mainColumnsBunch.AddColumn(xName);
                // The x column follows its y plot's essential flag, so a visible xy1 pair enters
                // the essential bunch with both of its columns.
                if (addXY1Plots && (bool)visibleInEssentialGraphList[j])
                {
                    VFColumnsBunchData essentialColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_essentialStr];
                    essentialColumnsBunch.AddColumn(xName);
                }

                string name = (string)yNameList[j];
                if (addXY1Plots)
                {
                    // Keyed by the y name; a duplicate name throws from Hashtable.Add.
                    m_plotVisibleInEssentialGraphTable.Add(name, (bool)visibleInEssentialGraphList[j]);
                }

                // Add optionally passfail column
                if (graphTable.PassFailColumn == PassFailColumnType.OneForAllYPlusOneForEachY)
                {
                    AddPassFailColumn(tableData, name);
                }

                // Add y plot column
                VFColumnData yPlotColumnData = new VFColumnData(name, yAxis.Unit);
                yPlotColumnData.Exponent = yAxis.Exponent;
                yPlotColumnData.DisplayedPrecision = (int)yDisplayedPrecisionList[j];
                yPlotColumnData.DisplayedCharactersLimit = (int)yDisplayedCharactersLimitList[j];
                long yPlotColumnID = tableData.AddColumn(yPlotColumnData);
                mainColumnsBunch.AddColumn(name);
                if (addXY1Plots && (bool)visibleInEssentialGraphList[j])
                {
                    VFColumnsBunchData essentialColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_essentialStr];
                    essentialColumnsBunch.AddColumn(name);
                }

                // Create plot
                VFPlotData plotData = new VFPlotData(name);
                Color plotColor;
                // Same colour scheme as AddYPlots, with the fraction j/(i-1) running across the
                // pairs and the first colour for a single pair.
                if (i > 1)
                {
                    double fraction = (double)j / (double)(i - 1);
                    if (addXY1Plots)
                    {
                        plotColor = VFColor.MixColors(Color.Red, Color.Green, fraction);
                    }
                    else
                    {
                        plotColor = VFColor.MixColors(Color.Pink, Color.LightGreen, fraction);
                    }
                }
                else
                {
                    if (addXY1Plots)
                    {
                        plotColor = Color.Red;
                    }
                    else
                    {
                        plotColor = Color.Pink;
                    }
                }
                // Unlike AddYPlots, each plot binds to its own x column ID rather than a shared
                // one.
                plotData.SetXColumn(xColumnID);
                plotData.SetYColumn(yPlotColumnID);
                plotData.PlotColor = plotColor;
                plotData.LineStyle = lineStyle;
                plotData.Marker = marker;

                // Optionally, add uncertainty column 
                if ((bool)withUncertaintyList[j])
                {
                    // The uncertainty column matches the y column's unit, exponent, precision and
                    // width and is bound to the plot by ID.
                    string uncertaintyName = "Uncertainty " + name;
                    VFColumnData uncertaintyColumnData = new VFColumnData(uncertaintyName, yAxis.Unit);
                    uncertaintyColumnData.Exponent = yAxis.Exponent;
                    uncertaintyColumnData.DisplayedPrecision = yPlotColumnData.DisplayedPrecision;
                    uncertaintyColumnData.DisplayedCharactersLimit = yPlotColumnData.DisplayedCharactersLimit;
                    long uncertaintyColumnID = tableData.AddColumn(uncertaintyColumnData);
                    mainColumnsBunch.AddColumn(uncertaintyName);
                    if (addXY1Plots && (bool)visibleInEssentialGraphList[j])
                    {
                        VFColumnsBunchData essentialColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_essentialStr];
                        essentialColumnsBunch.AddColumn(uncertaintyName);
                    }
                    plotData.SetUncertaintyColumn(uncertaintyColumnID);
                }

                // Add plot to graph data
                if (addXY1Plots)
                {
                    // Pairs are appended in list order on the chosen axis.
                    graphData.AddPlotOnY1Axis(plotData);
                }
                else
                {
                    graphData.AddPlotOnY2Axis(plotData);
                }
            }

            return true;
        }

        /// <summary>
        /// Add further columns based on graph table.
        /// </summary>
        /// <param name="graphTable">Graph table.</param>
        /// <param name="tableData">Table data to which to add further columns.</param>
        private bool AddFurtherColumns(VFGraphTable graphTable, VFTableData tableData)
        {
            // Get further column lists from graph table
            ArrayList allColumnName, allColumnUnitType, allColumnExponent, allColumnDPrecision, allColumnCharLimit, allColumnIsEssential, allColumnOrder;
            // Two overloads are used: the seven-list one returns numeric columns with unit,
            // exponent and precision; the five-list one returns text columns with a
            // default-as-empty flag. Both carry an order value that decides how the two are
            // interleaved.
            graphTable.GetFurtherColumns(out allColumnName, out allColumnUnitType, out allColumnExponent, out allColumnDPrecision, out allColumnCharLimit, out allColumnIsEssential, out allColumnOrder);
            ArrayList strColumnName, strColumnCharLimit, strColumnIsEssential, strColumnOrder, strColumnDefaultAsEmpty;
            graphTable.GetFurtherColumns(out strColumnName, out strColumnCharLimit, out strColumnIsEssential, out strColumnOrder, out strColumnDefaultAsEmpty);

            // Iterate over column names
            int i = 0, j = 0;
            // Each pass adds at most one column, from whichever list's next entry has the smaller
            // order. As a do-while loop it runs at least once, which CreateTableData allows only
            // when FurtherColumnsCount > 0.
            do
            {
                // Column data temp variables
                string allColumn_Name = "";
                // An order of -1 marks a list as exhausted; the other defaults are never used,
                // since both branches below check the order before creating a column.
                UnitType allColumn_UnitType = UnitType.Length;
                int allColumn_Exponent = 0;
                int allColumn_DPrecision = 0;
                int allColumn_CharLimit = 0;
                bool allColumn_IsEssential = false;
                int allColumn_Order = -1;

                // Fields are loaded only while numeric entries remain; i counts the numeric
                // columns already added.
                if (i < allColumnName.Count)
                {
                    // Copy to temp variables from array lists
                    allColumn_Name = (string)allColumnName[i];
                    allColumn_UnitType = (UnitType)allColumnUnitType[i];
                    allColumn_Exponent = (int)allColumnExponent[i];
                    allColumn_DPrecision = (int)allColumnDPrecision[i];
                    allColumn_CharLimit = (int)allColumnCharLimit[i];
                    allColumn_IsEssential = (bool)allColumnIsEssential[i];
                    allColumn_Order = (int)allColumnOrder[i];
                }

                // Column data temp variables
                string strColumn_Name = "";
                int strColumn_CharLimit = 0;
                bool strColumn_IsEssential = false;
                int strColumn_Order = -1;
                bool strColumn_DefaultAsEmpty = false;

                // Same for the text list, indexed by j.
                if (j < strColumnName.Count)
                {
                    // Copy to temp variables from array lists
                    strColumn_Name = (string)strColumnName[j];
                    strColumn_CharLimit = (int)strColumnCharLimit[j];
                    strColumn_IsEssential = (bool)strColumnIsEssential[j];
                    strColumn_Order = (int)strColumnOrder[j];
                    strColumn_DefaultAsEmpty = (bool)strColumnDefaultAsEmpty[j];
                }

                // Which is next all or string? Create correspondent column ...
                if ((allColumn_Order <= strColumn_Order) || (strColumn_Order < 0))
                {
                    // The numeric column wins when its order is less than or equal to the text
                    // one's, or when the text list is exhausted, so ties go to numeric. Example:
                    // numeric orders 0 and 2, text order 1. Pass 1 adds numeric 0; pass 2 adds the
                    // text column because 1 < 2; pass 3 adds numeric 2 because the text list now
                    // reports -1. With FurtherColumnsCount 3 the loop then stops as i + j reaches
                    // 3.
                    if (allColumn_Order >= 0)
                    {
                        // All-column
                        VFColumnData columnData = new VFColumnData(allColumn_Name, allColumn_UnitType);
                        columnData.Exponent = allColumn_Exponent;
                        columnData.DisplayedPrecision = allColumn_DPrecision;
                        columnData.DisplayedCharactersLimit = allColumn_CharLimit;
                        // Numeric columns take their unit from the graph table list rather than
                        // from an axis.
                        tableData.AddColumn(columnData);
                        VFColumnsBunchData mainColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_mainStr];
                        mainColumnsBunch.AddColumn(allColumn_Name);
                        if (allColumn_IsEssential)
                        {
                            VFColumnsBunchData essentialColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_essentialStr];
                            essentialColumnsBunch.AddColumn(allColumn_Name);
                        }
                        // The continue skips the text branch, keeping to one column per pass.
                        i++;
                        continue;
                    }
                }
                if ((strColumn_Order < allColumn_Order) || (allColumn_Order < 0))
                {
                    // The text branch is taken when its order is strictly smaller or the numeric
                    // list is exhausted, and only if a text entry remains.
                    if (strColumn_Order >= 0)
                    {
                        // String-column
                        VFColumnData columnData = new VFColumnData(strColumn_Name, strColumn_DefaultAsEmpty);
                        // Text columns carry only a width; their constructor takes the
                        // default-as-empty flag instead of a unit.
                        columnData.DisplayedCharactersLimit = strColumn_CharLimit;
                        tableData.AddColumn(columnData);
                        VFColumnsBunchData mainColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_mainStr];
                        mainColumnsBunch.AddColumn(strColumn_Name);
                        if (strColumn_IsEssential)
                        {
                            VFColumnsBunchData essentialColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_essentialStr];
                            essentialColumnsBunch.AddColumn(strColumn_Name);
                        }
                        // j advances only when a text column was actually added.
                        j++;
                    }
                }
            }
            while (i + j < graphTable.FurtherColumnsCount);

            // The merged columns are now in the table and both bunches.
            return true;
        }

        /// <summary>
        /// Add y-specification to plots.
        /// </summary>
        /// <param name="graphTable">Graph table reference.</param>
        /// <param name="tableData">Table data object.</param>
        /// <param name="graphData">Graph data object.</param>
        /// <param name="xColumnID">Column ID of x-column.</param>
        /// <param name="addY1SpecPlot">If true add y1 specification plot, otherwise y2 specification plot.</param>
        private void AddYSpecPlots(VFGraphTable graphTable, VFTableData tableData, VFGraphData graphData, long xColumnID, bool addY1SpecPlot)
        {
            string internalSpecName = "";
            UnitType internalSpecUnitType = UnitType.Length;
            int internalSpecExponent = 0;
            // These flags make each bound appear once: the first pass adds the lower spec if
            // flagged, the next adds the upper, and a pass that finds nothing left exits, so at
            // most two spec plots result.
            bool lowerInternalSpecAdded = false;
            bool upperInternalSpecAdded = false;
            while (true)
            {
                // Determine spec name
                internalSpecName = "";

                // If y1
                if (addY1SpecPlot)
                {
                    if (graphTable.LowerSpecY1 && !lowerInternalSpecAdded)
                    {
                        internalSpecName = "Internal Min Spec";
                        lowerInternalSpecAdded = true;
                    }
                    else if (graphTable.UpperSpecY1 && !upperInternalSpecAdded)
                    {
                        internalSpecName = "Internal Max Spec";
                        upperInternalSpecAdded = true;
                    }
                    // Unit and exponent come from the y1 axis and are set again on every pass.
                    internalSpecUnitType = graphData.Y1Axis.Unit;
                    internalSpecExponent = graphData.Y1Axis.Exponent;
                }

                // If y2
                else
                {
                    if (graphTable.LowerSpecY2 && !lowerInternalSpecAdded)
                    {
                        // y2 names carry a " 2" suffix, so they differ from the y1 names yet still
                        // contain "Min Spec" or "Max Spec" for the split in AddGraphs.
                        internalSpecName = "Internal Min Spec 2";
                        lowerInternalSpecAdded = true;
                    }
                    else if (graphTable.UpperSpecY2 && !upperInternalSpecAdded)
                    {
                        internalSpecName = "Internal Max Spec 2";
                        upperInternalSpecAdded = true;
                    }
                    internalSpecUnitType = graphData.Y2Axis.Unit;
                    internalSpecExponent = graphData.Y2Axis.Exponent;
                }

                // Exit "while(true)" if no specification to be added remains
                if (internalSpecName == "") return;

                // Create plot column
                VFColumnData plotColumnData = new VFColumnData(internalSpecName, internalSpecUnitType);
                // Internal spec columns use a fixed width of 12 and precision of 3 and go into the
                // main bunch only, never the essential bunch.
                plotColumnData.Exponent = internalSpecExponent;
                plotColumnData.DisplayedCharactersLimit = 12;
                plotColumnData.DisplayedPrecision = 3;
                long yPlotColumnID = tableData.AddColumn(plotColumnData);
                VFColumnsBunchData mainColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_mainStr];
                mainColumnsBunch.AddColumn(internalSpecName);

                // Create plot
                VFPlotData plotData = new VFPlotData(internalSpecName);
                // The spec plot shares the x column passed in, so each spec value sits in the row
                // of the x value it belongs to.
                plotData.SetXColumn(xColumnID);
                plotData.SetYColumn(yPlotColumnID);
                if (addY1SpecPlot)
                {
                    // Specs are drawn without markers, in blue for y1 and light blue dashed for
                    // y2, with the same line style as that axis's data plots.
                    plotData.PlotColor = Color.Blue;
                    plotData.LineStyle = LineStyleType.Continuous;
                    plotData.Marker = MarkerType.NoMarker;
                }
                else
                {
                    plotData.PlotColor = Color.LightBlue;
                    plotData.LineStyle = LineStyleType.Dashed;
                    plotData.Marker = MarkerType.NoMarker;
                }

                // Add plot to graph data
                if (addY1SpecPlot)
                {
                    // Spec plots are appended after the data plots of the same axis.
                    graphData.AddPlotOnY1Axis(plotData);
                }
                else
                {
                    graphData.AddPlotOnY2Axis(plotData);
                }
            }
        }

        /// <summary>
        /// Add customer y-specification to plots.
        /// </summary>
        /// <param name="graphTable">Graph table reference.</param>
        /// <param name="tableData">Table data object.</param>
        /// <param name="graphData">Graph data object.</param>
        /// <param name="xColumnID">Column ID of x-column.</param>
        private void AddCustomerYSpecPlots(VFGraphTable graphTable, VFTableData tableData, VFGraphData graphData, long xColumnID)
        {
            string customerSpecName = "";
            UnitType customerSpecUnitType = UnitType.Length;
            int customerSpecExponent = 0;
            // Same pass structure as AddYSpecPlots, but for y1 only: lower first, then upper, then
            // exit.
            bool lowerCustomerSpecAdded = false;
            bool upperCustomerSpecAdded = false;
            while (true)
            {
                // Determine spec name
                customerSpecName = "";

                // Determine unit type and exponent from y1 axis.
                customerSpecUnitType = graphData.Y1Axis.Unit;
                customerSpecExponent = graphData.Y1Axis.Exponent;

                // The names have no "Internal" prefix, so AddGraphs keeps these plots in the
                // essential graph while still routing them to the specs graph.
                if (graphTable.CustomerLowerSpecY1 && !lowerCustomerSpecAdded)
                {
                    customerSpecName = "Min Spec";
                    lowerCustomerSpecAdded = true;
                }
                else if (graphTable.CustomerUpperSpecY1 && !upperCustomerSpecAdded)
                {
                    customerSpecName = "Max Spec";
                    upperCustomerSpecAdded = true;
                }
                
                // Exit "while(true)" if no specification to be added remains
                if (customerSpecName == "") return;

                // Create plot column
                VFColumnData plotColumnData = new VFColumnData(customerSpecName, customerSpecUnitType);
                plotColumnData.Exponent = customerSpecExponent;
                // These are defaults only and are overridden below when the first y1 plot has a y
                // column.
                plotColumnData.DisplayedCharactersLimit = 12; // default assume 3+'.'+3+'e-00'
                plotColumnData.DisplayedPrecision = 3; // default Engineering Display Format: 3 significant

                // if Y1 Plot defined then we get the formatting form the Y1 Plot.
                VFPlotData plotData = graphData.Y1PlotList[0] as VFPlotData;
                // Y1PlotList[0] is the first y1 data plot, because AddGraphs adds data plots
                // before any spec plot; its y column's width and precision replace the 12 and 3
                // defaults. The as-cast yields null for an entry that is not a plot.
                if (plotData != null && plotData.YColumn != null)
                {
                    plotColumnData.DisplayedCharactersLimit = plotData.YColumn.DisplayedCharactersLimit;
                    plotColumnData.DisplayedPrecision = plotData.YColumn.DisplayedPrecision;
                }
                // The ID binds the spec plot to this column below.
                long yPlotColumnID = tableData.AddColumn(plotColumnData);

                // Add to lists
                VFColumnsBunchData mainColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_mainStr];
                mainColumnsBunch.AddColumn(customerSpecName);
                // ... all spec columns to essential also ...
                VFColumnsBunchData essentialColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_essentialStr];
                // Unlike internal specs, customer spec columns also join the essential bunch.
                essentialColumnsBunch.AddColumn(customerSpecName);

                // Create plot
                VFPlotData specPlotData = new VFPlotData(customerSpecName);
                specPlotData.SetXColumn(xColumnID);
                specPlotData.SetYColumn(yPlotColumnID);
                
                // Both customer bounds are drawn in black, continuous and without markers, on the
                // y1 axis.
                specPlotData.PlotColor = Color.Black;
                specPlotData.LineStyle = LineStyleType.Continuous;
                specPlotData.Marker = MarkerType.NoMarker;

                // Add plot to graph data
                graphData.AddPlotOnY1Axis(specPlotData);
            }
        }

        /// <summary>
        /// Add an xy specification to plots.
        /// </summary>
        /// <param name="graphTable">Graph table reference.</param>
        /// <param name="tableData">Table data object.</param>
        /// <param name="graphData">Graph data object.</param>
        /// <param name="addXY1SpecPlot">If true add xy1 specification plot, otherwise xy2 specification plot.</param>
        private void AddXYSpecPlots(VFGraphTable graphTable, VFTableData tableData, VFGraphData graphData, bool addXY1SpecPlot)
        {
            string xName = "";
            string internalSpecName = "";
            UnitType internalSpecUnitType = UnitType.Length;
            int internalSpecExponent = 0;
            bool lowerInternalSpecAdded = false;
            bool upperInternalSpecAdded = false;
            while (true)
            {
                // Determine spec name
                internalSpecName = "";

                // If xy1
                if (addXY1SpecPlot)
                {
                    if (graphTable.LowerSpecY1 && !lowerInternalSpecAdded)
                    {
                        internalSpecName = "Internal Min Spec";
                        lowerInternalSpecAdded = true;
                    }
                    else if (graphTable.UpperSpecY1 && !upperInternalSpecAdded)
                    {
                        internalSpecName = "Internal Max Spec";
                        upperInternalSpecAdded = true;
                    }
                    internalSpecUnitType = graphData.Y1Axis.Unit;
                    internalSpecExponent = graphData.Y1Axis.Exponent;
                }

                // If xy2
                else
                {
                    if (graphTable.LowerSpecY2 && !lowerInternalSpecAdded)
                    {
                        internalSpecName = "Internal Min Spec 2";
                        lowerInternalSpecAdded = true;
                    }
                    else if (graphTable.UpperSpecY2 && !upperInternalSpecAdded)
                    {
                        internalSpecName = "Internal Max Spec 2";
                        upperInternalSpecAdded = true;
                    }
                    internalSpecUnitType = graphData.Y2Axis.Unit;
                    internalSpecExponent = graphData.Y2Axis.Exponent;
                }
                // The x column name appends " X" to the spec name, e.g. "Internal Min Spec X". It
                // is computed before the exit check, so on the final pass it is just " X" and goes
                // unused.
                xName = internalSpecName + " X";

                // Exit "while(true)" if no specification to be added remains
                if (internalSpecName == "") return;

                // Create x column
                VFColumnData xColumnData = new VFColumnData(xName, graphData.XAxis.Unit);
                // The spec's own x column uses the x-axis unit and exponent with a fixed width of
                // 12 and precision of 3.
                xColumnData.Exponent = graphData.XAxis.Exponent;
                xColumnData.DisplayedCharactersLimit = 12;
                xColumnData.DisplayedPrecision = 3;
                long xColumnID = tableData.AddColumn(xColumnData);
                VFColumnsBunchData mainColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_mainStr];
                // Internal xy spec columns, both x and y, go into the main bunch only.
                mainColumnsBunch.AddColumn(xName);

                // Create y-plot column
                VFColumnData yPlotColumnData = new VFColumnData(internalSpecName, internalSpecUnitType);
                yPlotColumnData.Exponent = internalSpecExponent;
                yPlotColumnData.DisplayedCharactersLimit = 12;
                yPlotColumnData.DisplayedPrecision = 3;
                long yPlotColumnID = tableData.AddColumn(yPlotColumnData);
                // The y column is added right after its x column, so each spec contributes an
                // adjacent pair.
                mainColumnsBunch.AddColumn(internalSpecName);

                // Create plot
                VFPlotData plotData = new VFPlotData(internalSpecName);
                // The plot binds to the spec's own x and y columns, not to any data pair.
                plotData.SetXColumn(xColumnID);
                plotData.SetYColumn(yPlotColumnID);
                if (addXY1SpecPlot)
                {
                    // Same styling as AddYSpecPlots: blue continuous on y1, light blue dashed on
                    // y2, no markers.
                    plotData.PlotColor = Color.Blue;
                    plotData.LineStyle = LineStyleType.Continuous;
                    plotData.Marker = MarkerType.NoMarker;
                }
                else
                {
                    plotData.PlotColor = Color.LightBlue;
                    plotData.LineStyle = LineStyleType.Dashed;
                    plotData.Marker = MarkerType.NoMarker;
                }

                // Add plot to graph data
                if (addXY1SpecPlot)
                {
                    // Appended after the xy data pairs of the same axis.
                    graphData.AddPlotOnY1Axis(plotData);
                }
                else
                {
                    graphData.AddPlotOnY2Axis(plotData);
                }
            }
        }
        
        /// <summary>
        /// Add customer xy-specification to plots.
        /// </summary>
        /// <param name="graphTable">Graph table reference.</param>
        /// <param name="tableData">Table data object.</param>
        /// <param name="graphData">Graph data object.</param>
        private void AddCustomerXYSpecPlots(VFGraphTable graphTable, VFTableData tableData, VFGraphData graphData)
        {
            string xName = "";
            string customerSpecName = "";
            UnitType customerSpecUnitType = UnitType.Length;
            int customerSpecExponent = 0;
            bool lowerCustomerSpecAdded = false;
            bool upperCustomerSpecAdded = false;
            while (true)
            {
                // Determine spec name
                customerSpecName = "";
                // Lower bound first, then upper, then exit, as in the other spec helpers; customer
                // specs exist only for y1.
                if (graphTable.CustomerLowerSpecY1 && !lowerCustomerSpecAdded)
                {
                    customerSpecName = "Min Spec";
                    lowerCustomerSpecAdded = true;
                }
                else if (graphTable.CustomerUpperSpecY1 && !upperCustomerSpecAdded)
                {
                    customerSpecName = "Max Spec";
                    upperCustomerSpecAdded = true;
                }
                customerSpecUnitType = graphData.Y1Axis.Unit;
                customerSpecExponent = graphData.Y1Axis.Exponent;
                // Gives "Min Spec X" or "Max Spec X"; on the final pass it is computed but unused.
                xName = customerSpecName + " X";

                // Exit "while(true)" if no specification to be added remains
                if (customerSpecName == "") return;

                // Create x column
                VFColumnData xColumnData = new VFColumnData(xName, graphData.XAxis.Unit);
                xColumnData.Exponent = graphData.XAxis.Exponent;
                // Fixed width of 12 and precision of 3 here, unlike AddCustomerYSpecPlots, which
                // copies formatting from the first y1 plot.
                xColumnData.DisplayedCharactersLimit = 12;
                xColumnData.DisplayedPrecision = 3;
                long xColumnID = tableData.AddColumn(xColumnData);

                // Add to lists
                VFColumnsBunchData mainColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_mainStr];
                mainColumnsBunch.AddColumn(xName);
                // ... all spec columns to essential also ...
                VFColumnsBunchData essentialColumnsBunch = (VFColumnsBunchData)tableData.ColumnsBunchHashTable[m_essentialStr];
                // Customer xy spec columns go into both bunches, the x column as well as the y
                // column.
                essentialColumnsBunch.AddColumn(xName);

                // Create y-plot column
                VFColumnData yCustomerSpecColumnData = new VFColumnData(customerSpecName, customerSpecUnitType);
                yCustomerSpecColumnData.Exponent = customerSpecExponent;
                yCustomerSpecColumnData.DisplayedCharactersLimit = 12;
                yCustomerSpecColumnData.DisplayedPrecision = 3;
                // The y column is also fixed at 12 and 3, with the y1 axis unit and exponent.
                long yPlotColumnID = tableData.AddColumn(yCustomerSpecColumnData);

                // Add to lists
                mainColumnsBunch.AddColumn(customerSpecName);
                // ... all spec columns to essential also ...
                essentialColumnsBunch.AddColumn(customerSpecName);

                // Create plot
                VFPlotData customerSpecPlotData = new VFPlotData(customerSpecName);
                customerSpecPlotData.SetXColumn(xColumnID);
                customerSpecPlotData.SetYColumn(yPlotColumnID);
                
                // Black, continuous, no marker, as for the customer y specs.
                customerSpecPlotData.PlotColor = Color.Black;
                customerSpecPlotData.LineStyle = LineStyleType.Continuous;
                customerSpecPlotData.Marker = MarkerType.NoMarker;

                // Always on the y1 axis.
                graphData.AddPlotOnY1Axis(customerSpecPlotData);
            }
        }

        /// <summary>
        /// Add parameters based on graph table.
        /// </summary>
        /// <param name="graphTable">Graph table.</param>
        /// <param name="tableData">Table data object.</param>
        private bool AddParameters(VFGraphTable graphTable, VFTableData tableData)
        {
            // Get parameter lists from graph table
            ArrayList parameterName, parameterUnitType, parameterIsEssential;
            // Three lists, read in step by index i: names, unit types given as strings, and
            // essential flags.
            graphTable.GetParameters(out parameterName, out parameterUnitType, out parameterIsEssential);
            
            // Iterate over parameters
            for (int i = 0; i < parameterName.Count; i++)
            {
                // Create parameter
                string name = (string)parameterName[i];
                // The unit goes to AddParameter as a string, unlike column units, which are
                // UnitType values.
                tableData.AddParameter(name, (string)parameterUnitType[i]);
                VFParameterBunchData mainParameterBunch = (VFParameterBunchData)tableData.ParameterBunchHashTable[m_mainStr];
                mainParameterBunch.AddParameter(name);
                // Every parameter joins the main bunch; only those flagged essential also join the
                // essential bunch.
                if ((bool)parameterIsEssential[i])
                {
                    VFParameterBunchData essentialParameterBunch = (VFParameterBunchData)tableData.ParameterBunchHashTable[m_essentialStr];
                    essentialParameterBunch.AddParameter(name);
                }
            }
            // Parameters are added in list order.
            return true;
        }

        /// <summary>
        /// Shared keys: "Main" and "Essential" name both the bunches looked up in the hashtables
        /// and the first two graphs.
        /// </summary>
        private static string m_mainStr = "Main";
        private static string m_essentialStr = "Essential";
        /// <summary>
        /// Names of the two derived graphs that split data plots from spec plots.
        /// </summary>
        private static string m_plotsStr = "Plots";
        private static string m_specsStr = "Specs";

        #endregion
    }
}
