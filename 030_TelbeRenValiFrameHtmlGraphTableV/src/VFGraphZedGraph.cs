using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    /// <summary>
    /// Orders curves by the integer stored in Tag; every curve in the list must carry a boxed int
    /// Tag, or the cast throws.
    /// </summary>
    class CurveItemTagComparer : IComparer<ZedGraph.CurveItem>
    {
        public int Compare(ZedGraph.CurveItem x, ZedGraph.CurveItem y)
        {
            // Ascending order, so the curve given the highest Tag ends up last in the list.
            return ((int)x.Tag).CompareTo((int)y.Tag);
        }
    }
    /// <summary>
    /// Class for graph objects that are handled via the ZedGraph library.
    /// This class is able to draw and update the graphs. It also have the abilility
    /// to save it self to file.
    /// </summary>
    public class VFGraphZedGraph
    {
        /// <summary>
        /// Position and size are kept here so every Rect assignment can be rebuilt from all four
        /// values together.
        /// </summary>
        private int m_GraphXPos;
        private int m_GraphYPos;
        private int m_GraphWidth = 600;
        private int m_GraphHeight = 500;

        private VFGraphData m_GraphData;
        private ZedGraph.GraphPane m_GraphPane;

        /// <summary>
        /// Constructor.
        /// Will decided the position of the image and the size.
        /// The default look of the graph is decided, such as legend and plotcolours.
        /// After everything is in place a graph can be decided.
        /// </summary>
        /// <param name="graphData">A pointer to a <see cref="VFGraphData"/> object that constains the data to be bloted on the graph as well
        /// the size and the position of the graph.</param>
        public VFGraphZedGraph(VFGraphData graphData)
        {
            // The pane must exist before ConfigureDefaultLook, which writes into it. So the null
            // check on graphData comes after the default look is set.
            m_GraphPane = new ZedGraph.GraphPane();
            //
            ConfigureDefaultLook();
            //
            if (graphData == null) throw new Exception("Null VFGraphData");
            // SetGraph must run before AdjustGraphSize, because the legend width is measured from
            // the curve labels that SetGraph adds.
            m_GraphData = graphData;
            SetGraph();
            AdjustGraphSize();
        }


        /// <summary>
        /// Will setup resizing methods etc
        /// </summary>
        private void AdjustGraphSize()
        {
            // With IsRectAuto the chart area is laid out automatically inside the pane Rect set
            // below.
            m_GraphPane.Chart.IsRectAuto = true;
            m_GraphPane.IsFontsScaled = true;

            // Stays 0 when there are no curves, and then the width is not changed.
            int maxStringLength = 0;
            foreach (var c in m_GraphPane.CurveList)
            {
                if (c.Label.Text.Length > maxStringLength)
                    maxStringLength = c.Label.Text.Length;
            }

            // Extra width is roughly label length times font size times 0.7. For example, 20
            // characters at size 12 give 168 units added to the width.
            float adjustmentRatio = maxStringLength * m_GraphPane.Legend.FontSpec.Size * 0.7f; // 0.7 from ratio between height and witdh of letters

            // width of graph will be widened to fit legend.
            m_GraphWidth += (int)adjustmentRatio;
            //
            m_GraphPane.Rect = new RectangleF(m_GraphXPos, m_GraphYPos, m_GraphWidth, m_GraphHeight);
        }

        /// <summary>
        /// Will setup the graph with the current data.
        /// Axis settings will be calaculted and handled by the data input.
        /// After the graphs is set the method to populate the graph with data
        /// </summary>
        private void SetGraph()
        {
            // axis settings, zed graph uses double as maximum and minimum
            double XMinValue = m_GraphData.XAxis.MinStart.Value * m_GraphData.XAxis.Multiplier;
            // Axis limits and data points are both multiplied by the same Multiplier, so they stay
            // in the same units.
            double XMaxValue = m_GraphData.XAxis.MaxEnd.Value * m_GraphData.XAxis.Multiplier;
            double YMinValue = m_GraphData.Y1Axis.MinStart.Value * m_GraphData.Y1Axis.Multiplier;
            double YMaxValue = m_GraphData.Y1Axis.MaxEnd.Value * m_GraphData.Y1Axis.Multiplier;

            // Any scale other than Logarithmic maps to a linear axis.
            ZedGraph.AxisType XScale = ScaleTranslator(m_GraphData.XAxis.Scale);
            ZedGraph.AxisType YScale = ScaleTranslator(m_GraphData.Y1Axis.Scale);

            // The axis types must be set before the scales, because SetXAxisScale and
            // SetYAxisScale choose their branch from the current axis type.
            SetXAxisType(XScale);
            SetYAxisType(YScale);

            SetXAxisScale(XMinValue, XMaxValue);
            SetXAxisLabel(m_GraphData.XAxis.Label);
            SetYAxisScale(YMinValue, YMaxValue);
            SetYAxisLabel(m_GraphData.Y1Axis.Label);

            PopulateWithData();
        }

        /// <summary>
        /// Draws the graph and fills in the legend.
        /// </summary>
        private void PopulateWithData()
        {
            // Sets the Y axis type again from the same source as SetGraph, so it matches the type
            // used for the scale.
            m_GraphPane.YAxis.Type = ScaleTranslator(m_GraphData.Y1Axis.Scale);

            // Starting value for the curve Tags. Each plot in turn gets one less, so later plots
            // have lower Tags.
            int axisCount = m_GraphPane.YAxisList.Count;

            // drawing of actual data measured
            foreach (VFPlotData plotData in m_GraphData.Y1PlotList)
            {
                double[] XData = new double[plotData.XColumn.EntryList.Count];
                for (int i = 0; i < plotData.XColumn.EntryList.Count; i++)
                {
                    XData[i] = ((double)plotData.XColumn.EntryList[i]) * m_GraphData.XAxis.Multiplier;
                }

                double[] YData = new double[plotData.YColumn.EntryList.Count];
                for (int i = 0; i < plotData.YColumn.EntryList.Count; i++)
                {
                    // The sentinel values NotApplicable, Invalid and EmptyString become NaN, so
                    // ZedGraph leaves a gap instead of plotting a point.
                    if (VFNumber.NotApplicable == (double)plotData.YColumn.EntryList[i])
                        YData[i] = Double.NaN;
                    else if (VFNumber.Invalid == (double)plotData.YColumn.EntryList[i])
                        YData[i] = Double.NaN;
                    else if (VFNumber.EmptyString == (double)plotData.YColumn.EntryList[i])
                        YData[i] = Double.NaN;
                    else
                        YData[i] = ((double)plotData.YColumn.EntryList[i]) * m_GraphData.Y1Axis.Multiplier;
                }

                // actual drawing of plot
                ZedGraph.SymbolType markerShape = MarkerTranslator(plotData.Marker);
                ZedGraph.LineItem curve = new ZedGraph.LineItem(plotData.Name, XData, YData, plotData.PlotColor, markerShape);
                // The first plot gets the highest Tag. After the ascending sort it is last in
                // CurveList, so the input order of the plots is reversed.
                curve.Tag = axisCount;  // Tag is referenced after the loop.
                axisCount--;
                ZedGraph.Line line = curve.Line;
                line.IsSmooth = false;
                line.IsAntiAlias = true;
                line.Width = LineThicknessTranslator(plotData.LineThickness);
                line.Style = LineStyleTranslator(plotData.LineStyle);
                curve.Symbol.Fill = new ZedGraph.Fill(plotData.PlotColor);
                curve.Symbol.Size = 6;
                curve.Symbol.Border.Color = Color.Black;
                curve.Symbol.Border.Width = 1F;
                m_GraphPane.CurveList.Add(curve);
            }

            // Sorting needs every curve to have an int Tag, which the loop above always sets.
            m_GraphPane.CurveList.Sort(new CurveItemTagComparer());
        }

        /// <summary>
        /// Set the position where the graph will be printed.
        /// This is done by "graph pane units", so setting the X and Y will result in different
        /// visual representation depending on the width and height of the graph. 
        /// </summary>
        /// <param name="xPos">'x' position </param>
        /// <param name="yPos">'y' position </param>
        public void SetGraphPosition(int xPos, int yPos)
        {
            m_GraphXPos = xPos;
            m_GraphYPos = yPos;
            // A new position is applied at once, together with the current width and height.
            m_GraphPane.Rect = new RectangleF(m_GraphXPos, m_GraphYPos, m_GraphWidth, m_GraphHeight);
        }

        /// <summary>
        /// Sets the size of the graph.
        /// This is done by "graph pane units", so setting the width and the height will result in different
        /// visual representation depending on the initiall x and y position of the graph. 
        /// </summary>
        /// <param name="width">'width' of the graph image</param>
        /// <param name="height">'height' of the graph image</param>
        public void SetGraphSize(int width, int height)
        {
            m_GraphWidth = width;
            m_GraphHeight = height;
            // This replaces any width added for the legend in AdjustGraphSize.
            m_GraphPane.Rect = new RectangleF(m_GraphXPos, m_GraphYPos, m_GraphWidth, m_GraphHeight);
        }

        /// <summary>
        /// Set the graph border visie or invisible
        /// </summary>
        /// <param name="visible">bool, true is visible</param>
        public void SetBorderVisible(bool visible)
        {
            m_GraphPane.Border.IsVisible = visible;
        }

        /// <summary>
        /// Set the border dash style
        /// </summary>
        /// <param name="style">Border dash style</param>
        public void SetBorderStyle(DashStyle style)
        {
            m_GraphPane.Border.Style = style;
        }

        /// <summary>
        /// Set border sizes.
        /// </summary>
        /// <param name="width">'width' of the border in pixels</param>
        public void SetBorderWidth(float width)
        {
            m_GraphPane.Border.Width = width;
        }

        /// <summary>
        /// Will set up appearence look of graph. The following parameters
        /// are given default values.
        /// 
        /// Graph border:
        /// Sets graph position and size.
        /// Turns border on/off.
        /// 
        /// Legend:
        /// Position.
        /// Turn border on/off.
        /// 
        /// Grids for x and y axis.
        /// </summary>
        private void ConfigureDefaultLook()
        {
            // 1. Set size and position. Graph size and position on screen can be manipulated from outside the class,
            //    so __COULD__ be extracted to separate method.
            m_GraphPane.Rect = new RectangleF(m_GraphXPos, m_GraphYPos, m_GraphWidth, m_GraphHeight);

            // Graph border
            SetBorderVisible(false);

            // Draw rest
            SetLegend();
            SetGrid();
            ActivateAntiAlias();
        }

        /// <summary>
        /// Turns on smoothed text for the legend and for both axis scales.
        /// </summary>
        public void ActivateAntiAlias()
        {
            m_GraphPane.Legend.FontSpec.IsAntiAlias = true;
            m_GraphPane.XAxis.Scale.FontSpec.IsAntiAlias = true;
            m_GraphPane.YAxis.Scale.FontSpec.IsAntiAlias = true;
        }

        private ZedGraph.AxisType ScaleTranslator(ScaleType scaleType)
        {
            switch (scaleType)
            {
                case ScaleType.Linear:
                    return ZedGraph.AxisType.Linear;
                case ScaleType.Logarithmic:
                    return ZedGraph.AxisType.Log;
                default:
                    return ZedGraph.AxisType.Linear;
            }
        }

        /// <summary>
        /// Returns the corresponding ZedGraph Symbol to the MarkerType selected
        /// </summary>
        /// <param name="markerSymbol">the MarkerType to be translated by the method</param> 
        /// <returns>ZedGraph.SymbolType corresponding to the MarkerType passed by parameter</returns>
        private ZedGraph.SymbolType MarkerTranslator(MarkerType markerSymbol)
        {
            switch (markerSymbol)
            {
                case MarkerType.Square:
                    return ZedGraph.SymbolType.Square;
                case MarkerType.Circle:
                    return ZedGraph.SymbolType.Circle;
                case MarkerType.Triangle:
                    return ZedGraph.SymbolType.Triangle;
                case MarkerType.Asterisk:
                    // The VF marker names do not match ZedGraph's names: Asterisk maps to XCross
                    // and Cross maps to Plus.
                    return ZedGraph.SymbolType.XCross;
                case MarkerType.Horizontal:
                    return ZedGraph.SymbolType.HDash;
                case MarkerType.Cross:
                    return ZedGraph.SymbolType.Plus;
                case MarkerType.NoMarker:
                    return ZedGraph.SymbolType.None;
                default:
                    // Marker values without a mapping are drawn as squares.
                    return ZedGraph.SymbolType.Square;
            }
        }

        /// <summary>
        /// Returns the corresponding .NET DashStyle to the VFLineStyleType parameter.
        /// </summary>
        /// <param name="lineStyle">VFLineStyleType to be translated.</param>
        /// <returns>DashStyle corresponding the passed VFLineStyleType.</returns>
        private DashStyle LineStyleTranslator(LineStyleType lineStyle)
        {
            switch (lineStyle)
            {
                case LineStyleType.Continuous:
                    return DashStyle.Solid;
                case LineStyleType.DashDotDot:
                    return DashStyle.DashDotDot;
                case LineStyleType.Dashed:
                    return DashStyle.Dash;
                case LineStyleType.Dot:
                    return DashStyle.Dot;
                // None is drawn as a solid line, so a line still appears.
                case LineStyleType.NoLine: //No equal for "None" in ZedGraph.
                    return DashStyle.Solid;
                default:
                    return DashStyle.Solid;
            }
        }

        /// <summary>
        /// Converts the VFLineThicknessType to a corresponding line thickness in pixels.
        /// </summary>
        /// <param name="thickness">VFLineThicknessType to be converted.</param>
        /// <returns></returns>
        private float LineThicknessTranslator(LineThicknessType thickness)
        {
            switch (thickness)
            {
                case LineThicknessType.Normal:
                    return 1;
                case LineThicknessType.Thick:
                    return 2;
                case LineThicknessType.Extra_Thick:
                    return 3;
                case LineThicknessType.VeryThick:
                    return 4;
                default:
                    // Unknown thickness values fall back to 2, the same as Thick.
                    return 2;
            }

        }

        /// <summary>
        /// Returns the graph as a bitmap image.
        /// </summary>
        /// <returns></returns>
        public Image GetImage()
        {
            return m_GraphPane.GetImage();
        }

        /// <summary>
        /// Set the legend location and color...
        /// </summary>
        private void SetLegend()
        {
            ZedGraph.Legend legend = m_GraphPane.Legend;
            legend.Position = ZedGraph.LegendPos.Top;
            legend.Border.IsVisible = false;
        }

        /// <summary>
        /// Changes X axis type
        /// </summary>
        /// <param name="type">AxisType</param>
        private void SetXAxisType(ZedGraph.AxisType type)
        {
            m_GraphPane.XAxis.Type = type;
            // AxisChange recalculates the scales after the type has changed.
            m_GraphPane.AxisChange();
        }

        /// <summary>
        /// Changes Y axis type
        /// </summary>
        /// <param name="type">AxisType</param>
        private void SetYAxisType(ZedGraph.AxisType type)
        {
            m_GraphPane.YAxis.Type = type;
            m_GraphPane.AxisChange();
        }

        /// <summary>
        /// Set scale values for the x axis
        /// </summary>
        /// <param name="min">start value</param>
        /// <param name="max">stop value</param>
        private void SetXAxisScale(double min, double max)
        {
            ZedGraph.Axis axis = m_GraphPane.XAxis;
            // Log limits are used as given. Linear limits are rounded to one decimal, unless the
            // span is too small for one-decimal steps.
            if (axis.Type == ZedGraph.AxisType.Log)
            {
                axis.Scale.Min = min;
                axis.Scale.Max = max;
            }
            else if (axis.Type == ZedGraph.AxisType.Linear)
            {
                bool roundToOneDecimal = Math.Round((max - min) / 5, 1) != 0;
                axis.Scale.Min = roundToOneDecimal ? Math.Round(min, 1) : min;
                axis.Scale.Max = roundToOneDecimal ? Math.Round(max, 1) : max;
                // Gives about five major steps over the range. For example, min 0 and max 13 give
                // a step of 2.6 and a minor step of 0.52. The step is rounded to one decimal, but
                // a span under 0.25 keeps the unrounded step.
                axis.Scale.MajorStep = roundToOneDecimal ? Math.Round((max - min) / 5, 1) : (max - min) / 5;
                axis.Scale.MinorStep = (axis.Scale.MajorStep / 5);
                axis.Scale.BaseTic = min;
            }
        }

        /// <summary>
        /// Set scale values for the y axis
        /// </summary>
        /// <param name="min">start value</param>
        /// <param name="max">end value</param>
        private void SetYAxisScale(double min, double max)
        {
            ZedGraph.Axis axis = m_GraphPane.YAxis;
            if (axis.Type == ZedGraph.AxisType.Log)
            {
                axis.Scale.Min = min;
                axis.Scale.Max = max;
            }
            else if (axis.Type == ZedGraph.AxisType.Linear)
            {
                axis.Scale.Min = min;
                axis.Scale.Max = max;
                // Gives ten major steps, and Abs keeps the step positive when max is below min.
                // For example, a range of 0 to 50 gives a step of 5 and a minor step of 1. The step
                // is rounded to one decimal, but a span under 0.5 keeps the unrounded step.
                bool roundToOneDecimal = Math.Round((max - min) / 10, 1) != 0;
                axis.Scale.MajorStep = Math.Abs(roundToOneDecimal ? Math.Round((max - min) / 10, 1) : (max - min) / 10);
                axis.Scale.MinorStep = (axis.Scale.MajorStep / 5);
                axis.Scale.BaseTic = min;
            }
        }

        /// <summary>
        /// Set grid lineistyle, thickness and so on..
        /// </summary>
        private void SetGrid()
        {
            ZedGraph.MajorGrid xAxisGrid = m_GraphPane.XAxis.MajorGrid;
            xAxisGrid.IsVisible = true;
            xAxisGrid.Color = Color.LightGray;
            xAxisGrid.PenWidth = 2;
            // DashOff 0 draws the grid lines without gaps.
            xAxisGrid.DashOff = 0;

            ZedGraph.MajorGrid yAxisGrid = m_GraphPane.YAxis.MajorGrid;
            yAxisGrid.IsVisible = true;
            yAxisGrid.Color = Color.LightGray;
            yAxisGrid.PenWidth = 2;
            yAxisGrid.DashOff = 0;
        }

        /// <summary>
        /// Sets the label of the x axis.
        /// </summary>
        /// <param name="label">Axis label</param>
        private void SetXAxisLabel(string label)
        {
            ZedGraph.AxisLabel xLabel = m_GraphPane.XAxis.Title;
            xLabel.Text = label;
            xLabel.FontSpec.IsBold = false;
        }

        /// <summary>
        /// Sets the label of the y axis.
        /// </summary>
        /// <param name="label">Axis label</param>
        private void SetYAxisLabel(string label)
        {
            ZedGraph.AxisLabel yLabel = m_GraphPane.YAxis.Title;
            yLabel.Text = label;
            yLabel.FontSpec.IsBold = false;
        }

        /// <summary>
        /// Will give a bitmap image of the graph.
        /// </summary>
        /// <param name="widthInMm">Width in mm of the picture.</param>
        /// <param name="heightInMm">Height in mm of the picture.</param>
        /// <param name="graphData">Graph data to draw</param>
        /// <param name="useRigidBoundaries">Are the axis limits reliable or not?</param>
        /// <param name="title">The charts title</param>
        /// <param name="subtitle">The charts subtitle</param>
        /// <returns>A bitmap image.</returns>
        public static Image GetChartAsImage(float widthInMm, float heightInMm, VFGraphData graphData, bool useRigidBoundaries, string title, string subtitle)
        {
            VFGraphZedGraph graph = new VFGraphZedGraph(graphData);
            // Millimetres are scaled by 15 to get pane units. The cast applies before the
            // multiply, so 100.9 mm becomes 1500.
            graph.SetGraphSize((int)widthInMm * 15, (int)heightInMm * 15);



            Image image = graph.GetImage();

            return image;
        }

        /// <summary>
        /// Will give a Base 64 encoded string of the graph.
        /// </summary>
        /// <param name="widthInMm">Width in mm of the picture.</param>
        /// <param name="heightInMm">Height in mm of the picture.</param>
        /// <param name="graphData">Graph data to draw</param>
        /// <param name="useRigidBoundaries">Are the axis limits reliable or not?</param>
        /// <param name="title">The charts title</param>
        /// <param name="subtitle">The charts subtitle</param>
        /// <returns>A Base 64 encoded string.</returns>
        public static string GetChartAsString(float widthInMm, float heightInMm, VFGraphData graphData, bool useRigidBoundaries, bool showUncertainties, string title, string subtitle)
        {
            VFGraphZedGraph graph = new VFGraphZedGraph(graphData);
            graph.SetGraphSize((int)widthInMm * 15, (int)heightInMm * 15);

            string base64String;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                // The image is written as GIF before Base64 encoding. For example, 3 bytes become
                // 4 characters.
                graph.GetImage().Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
                byte[] imageBytes = ms.ToArray();
                base64String = Convert.ToBase64String(imageBytes);
            }

            return base64String;
        }
    }
}
