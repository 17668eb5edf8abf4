/*
 * Turns the graph description inside the table data into lines on a chart plotter view model.
 * InitializeGraph keeps the table's graph data and, when there is any, resets the plotter, sets up
 * both axes from the X and Y1 axis descriptions, and creates one line per Y1 plot styled by the
 * converter methods. UpdateGraph then refills every line's points from the plot's X and Y columns,
 * scaled by the axis multipliers. ApplyGraphMappingsInvoke prepares the XY mapping at once and
 * queues its application on the application dispatcher. Both initialization and update stop
 * silently on a NullReferenceException.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;
using AxisType = Agilent.SeriesM80XX.Api.Presentation.ViewModels.AxisType;
using AxisScale = Agilent.SeriesM80XX.Api.Enums.AxisScale;
using AxisUnit = Agilent.SeriesM80XX.Api.Presentation.ViewModels.AxisUnit;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using ScaleType = TelbeRen.ValiFrame.Base.ScaleType;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;

namespace TelbeRen.ValiFrame.PlugInGraphTableViewer
{
    public class PlugInGraphViewModel : IDisposable
    {
        /// <summary>
        /// Set once by the constructor and never null afterwards.
        /// </summary>
        private IChartPlotterViewModel m_ChartPlotterViewModel;

        /// <summary>
        /// Null until InitializeGraph stores non-null graph data. An UpdateGraph call before that
        /// hits the null inside its try block and does nothing.
        /// </summary>
        private VFGraphData m_GraphData;

        public PlugInGraphViewModel(IChartPlotterViewModel chartPlotterViewModel)
        {
            if(chartPlotterViewModel == null)
            {
                throw new Exception("The chartPlotterViewModel cannot be null!");
            }

            this.m_ChartPlotterViewModel = chartPlotterViewModel;
        }


        /// <summary>
        /// initialize Graph at startup
        /// </summary>
        /// <param name="table"></param>
        public void InitializeGraph(VFTableData table)
        {
            // With null graph data, nothing on the plotter is changed.
            this.m_GraphData = table.Graph;

            if(m_GraphData != null)
            {
                this.InitializeChartPlotter();
            }
        }

        /// <summary>
        /// This method clears all the ChartPlotter objects and the graph management variables, and then proceeds to configure 
        /// the axis of the plot with the given parameters. Then it adds all the line graph data.
        /// </summary>
        private void InitializeChartPlotter()
        {
            if (m_ChartPlotterViewModel == null) return;

            try
            {
                // Removes earlier lines so that a repeated initialization doesn't stack lines with
                // the same names, which GetLineGraph could not tell apart.
                m_ChartPlotterViewModel.ClearGraphics();
                
                m_ChartPlotterViewModel.MinSize = 1e-18;
                m_ChartPlotterViewModel.MaxSize = 20000;
                this.ConfigureAxis();
                // use to show peak red dot marker
                m_ChartPlotterViewModel.EnablePointMarkerDuringMeasurement = true;
                // use to show marker which were added from markre table
                m_ChartPlotterViewModel.ShowMeasuredPoints = false;
                m_ChartPlotterViewModel.LegendVisibility = Visibility.Visible;

                // Lines have to exist before any mapping, since UpdateGraph finds them by name.
                this.AddLineGraphData();

                // AddLineGraphData already applied the mapping when any line exists; this call
                // also covers a graph with no plots.
                this.ApplyGraphMappingsInvoke();
            }
            catch (NullReferenceException)
            {
            }
        }
        /// <summary>
        /// This method configures the axis of the plot, with the given arguments. 
        /// </summary>
        private void ConfigureAxis()
        {
            m_ChartPlotterViewModel.ClearGraphics();

            m_ChartPlotterViewModel.HorizontalAxisTitle = m_GraphData.XAxis.Label;
            // Both axes get the amplitude type, whatever the data describes.
            m_ChartPlotterViewModel.HorizontalAxisType = AxisType.AmplitudeAxis;
            m_ChartPlotterViewModel.HorizontalAxisScale = AxisScaleConverter(m_GraphData.XAxis.Scale);
            m_ChartPlotterViewModel.HorizontalAxisUnit = UnitConverter(m_GraphData.XAxis.Unit);

            this.ConfigureXAxisRange();

            m_ChartPlotterViewModel.CanZoomAndPanHorizontally = true;
            
            m_ChartPlotterViewModel.VerticalAxisTitle = m_GraphData.Y1Axis.Label;
            m_ChartPlotterViewModel.VerticalAxisType = AxisType.AmplitudeAxis;
            m_ChartPlotterViewModel.VerticalAxisScale = AxisScaleConverter(m_GraphData.Y1Axis.Scale);
            m_ChartPlotterViewModel.VerticalAxisUnit = UnitConverter(m_GraphData.Y1Axis.Unit);

            this.ConfigureYAxisRange();
            m_ChartPlotterViewModel.CanZoomAndPanVertically = true;
        }

        private void ConfigureXAxisRange()
        {
            // The multiplier scales the stored limits: MinStart 2 and MaxEnd 8 with multiplier
            // 1000 give a range of 2000 to 8000. UpdateGraph scales every point by the same
            // multiplier, so points and range stay in the same units.
            double minRange = m_GraphData.XAxis.MinStart.Value * m_GraphData.XAxis.Multiplier;
            double maxRange = m_GraphData.XAxis.MaxEnd.Value * m_GraphData.XAxis.Multiplier;
            m_ChartPlotterViewModel.HorizontalRange = new DisplayRange(minRange, maxRange);
        }

        private void ConfigureYAxisRange()
        {
            // Only the Y1 axis is configured; no other Y axis reaches the plotter.
            double minRange = m_GraphData.Y1Axis.MinStart.Value * m_GraphData.Y1Axis.Multiplier;
            double maxRange = m_GraphData.Y1Axis.MaxEnd.Value * m_GraphData.Y1Axis.Multiplier;
            m_ChartPlotterViewModel.VerticalRange = new DisplayRange(minRange, maxRange);
        }

        private AxisUnit UnitConverter(UnitType type)
        {
            AxisUnit aUnit = AxisUnit.Undefined;
            // Switches on the numeric code. Unlisted codes, and code 7, leave Undefined, and code
            // 15 gives the enum's default value.
            switch(type.Value)
            {
                case 6: //Second:
                    aUnit = AxisUnit.Ghz; break;
                case 8: //Hertz:
                    aUnit = AxisUnit.Hz; break;
                case 5: //Percent:
                    aUnit = AxisUnit.Percent; break;
                case 0: //Undefined:
                    aUnit = AxisUnit.Undefined; break;
                case 15: //Volt:
                    aUnit = default(AxisUnit); break;
                case 7: //Am-pere:
                    break;
            }
            return aUnit;
        }

        /// <summary>
        /// Every scale other than Logarithmic maps to linear.
        /// </summary>
        private AxisScale AxisScaleConverter(ScaleType type)
        {
            AxisScale aScale = AxisScale.Liner;
            switch (type)
            {
                case ScaleType.Linear:
                    aScale = AxisScale.Liner; break;
                case ScaleType.Logarithmic:
                    aScale = AxisScale.Logarithmic; break;
                default:
                    aScale = AxisScale.Liner; break;
            }
            return aScale;
        }

        private Color ColorConverter(System.Drawing.Color color)
        {
            // Copies all four channels byte for byte, so alpha is kept.
            return new Color() { A = color.A, R = color.R, G = color.G, B = color.B };
        }
        private PointMarkerShape MarkerShapeConverter(MarkerType mrkType)
        {
            // Cross is also the fallback for any marker type not listed.
            PointMarkerShape pms = PointMarkerShape.Cross;
            switch (mrkType)
            {
                case MarkerType.Circle:
                    pms = PointMarkerShape.Cross;
                    break;
                case MarkerType.Cross:
                    pms = PointMarkerShape.FullDiamond;
                    break;
                case MarkerType.NoMarker:
                    pms = PointMarkerShape.Cross;
                    break;
                case MarkerType.Square:
                    pms = PointMarkerShape.Cross;
                    break;
                case MarkerType.Star:
                    pms = PointMarkerShape.FullStar;
                    break;
                case MarkerType.Triangle:
                    pms = PointMarkerShape.FullCircle;
                    break;
                case MarkerType.TriangleDown:
                    pms = PointMarkerShape.FullTriangle;
                    break;
                default:
                    pms = PointMarkerShape.Cross;
                    break;
            }

            return pms;
        }

        /// <summary>
        /// NoLine maps to Solid, but AddLineGraphData hides such lines; styles not listed give Dash.
        /// </summary>
        private DashStyle DashTypeConverter(LineStyleType lineStyle)
        {
            switch (lineStyle)
            {
                case LineStyleType.Continuous:
                    return DashStyles.Solid;

                case LineStyleType.DashDot:
                    return DashStyles.DashDot;

                case LineStyleType.Dashed:
                    return DashStyles.Dash;

                case LineStyleType.Dot:
                    return DashStyles.Dot;

                case LineStyleType.NoLine:
                    return DashStyles.Solid;

                default:
                    return DashStyles.Dash;
            }
        }
        /// <summary>
        /// Values not listed get 1.5, the same as Normal.
        /// </summary>
        private double LineThicknessConverter(LineThicknessType lineThicknessType)
        {
            switch (lineThicknessType)
            {
                case LineThicknessType.Thin:
                    return 0.5;

                case LineThicknessType.Normal:
                    return 1.5;

                case LineThicknessType.Thick:
                    return 2;

                case LineThicknessType.VeryThick:
                    return 2.5;

                default:
                    return 1.5;
            }
        }
        private void AddLineGraphData()
        {
                foreach (VFPlotData plotData in m_GraphData.Y1PlotList)
                {
                    // One line is created per Y1 plot. A line is matched back to its plot later
                    // only by name.
                    ILineGraphData line = m_ChartPlotterViewModel.CreateLineGraphData();

                    if (plotData.LineStyle == LineStyleType.NoLine)
                    {
                        line.LineGraphVisible = false;
                    }
                    else
                    {
                        line.LineGraphVisible = true;
                    }

                    line.LineGraphName = plotData.Name;
                    line.LineGraphDashStyle = this.DashTypeConverter(plotData.LineStyle);
                    line.LineGraphThickness = this.LineThicknessConverter(plotData.LineThickness);
                    line.LineGraphBrush = new SolidColorBrush(this.ColorConverter(plotData.PlotColor));
                    line.PointMarkerSize = 8;
                    line.PointMarkerShape = this.MarkerShapeConverter(plotData.Marker);
                    // These collections start empty. UpdateGraph fills both with the same points,
                    // so a marker sits on every data point.
                    line.PointMarkerDataCollection = new ObservableCollection<Point>();
                    line.ChartDataCollection = new ObservableCollection<Point>();
                    line.PointMarkerFill = new SolidColorBrush(this.ColorConverter(plotData.PlotColor));

                    m_ChartPlotterViewModel.AddLineGraphData(line);
                }
            

            // Fills the new lines right away, so existing table data shows without waiting for the
            // next entry.
            if (m_ChartPlotterViewModel.LineGraphDataCollection.Count() != 0)
            {
                this.UpdateGraph();
            }
        }

        public void UpdateGraph()
        {
            if (m_ChartPlotterViewModel == null || m_ChartPlotterViewModel.LineGraphDataCollection == null)
            {
                return;
            }
             {
                try
                {
                    foreach (VFPlotData plotData in m_GraphData.Y1PlotList)
                    {
                        //transform VFTableEntryList
                        var entryX = new ArrayList(plotData.XColumn.EntryList);
                        var entryY = new ArrayList(plotData.YColumn.EntryList);

                        // The lookup is by plot name. With two plots of the same name, both refill
                        // the first matching line and the last plot's points win. No match returns
                        // null, and the resulting NullReferenceException ends the whole update,
                        // skipping the remaining plots and the mapping.
                        ILineGraphData line = this.GetLineGraph(plotData.Name);
                        line.PointMarkerDataCollection.Clear();
                        line.ChartDataCollection.Clear();

                        // X and Y entries are paired by index only when X has at least as many
                        // entries. 5 X and 3 Y give 3 points and the last 2 X are ignored; 3 X and
                        // 5 Y leave the line empty after the clears above.
                        if (entryX.Count >= entryY.Count)
                        {
                            for (int i = 0; i < entryY.Count; i++)
                            {
                                // Unboxing needs each entry to be a boxed double: entry 2.5 with
                                // multiplier 1000 gives x = 2500. Any other entry type throws
                                // InvalidCastException, which the catch below does not handle.
                                double x = (double)entryX[i] * m_GraphData.XAxis.Multiplier;
                                double y = (double)entryY[i] * m_GraphData.Y1Axis.Multiplier;
                                Point point = new Point(x, y);
                                line.PointMarkerDataCollection.Add(point);
                                line.ChartDataCollection.Add(point);
                            }
                        }
                    }
                    // Applied once after all lines are refilled, not once per plot.
                    this.ApplyGraphMappingsInvoke();
                }
                catch (NullReferenceException)
                {

                }
            }
        }
        

        private ILineGraphData GetLineGraph(string name)
        {
            // Returns the first line whose name equals the given one, or null.
            return m_ChartPlotterViewModel.LineGraphDataCollection.FirstOrDefault((lineGraph)=>lineGraph.LineGraphName == name);
        }

        private void ApplyGraphMappingsInvoke()
        {
            // Prepared on the calling thread. The application step runs later on the application's
            // dispatcher, so this method returns before the chart shows the new mapping.
            m_ChartPlotterViewModel.PrepareXYMapping();

            Application.Current.Dispatcher.BeginInvoke((Action)delegate
            {
                m_ChartPlotterViewModel.ApplyXYMapping();
            }, DispatcherPriority.Normal);
        }

        public void Dispose()
        {
        }
    }

}
