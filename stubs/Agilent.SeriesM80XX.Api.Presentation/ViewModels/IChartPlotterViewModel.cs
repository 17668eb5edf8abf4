// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.IChartPlotterViewModel
// (not served): the model of the host's chart plotter: axes, ranges and lines.
using System;
using System.Collections.Generic;
using System.Windows;
using Agilent.SeriesM80XX.Api.Enums;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public interface IChartPlotterViewModel : IDisposable
    {
        double MinSize { get; set; }

        double MaxSize { get; set; }

        bool EnablePointMarkerDuringMeasurement { get; set; }

        bool ShowMeasuredPoints { get; set; }

        Visibility LegendVisibility { get; set; }

        string HorizontalAxisTitle { get; set; }

        string VerticalAxisTitle { get; set; }

        AxisType HorizontalAxisType { get; set; }

        AxisType VerticalAxisType { get; set; }

        AxisScale HorizontalAxisScale { get; set; }

        AxisScale VerticalAxisScale { get; set; }

        AxisUnit HorizontalAxisUnit { get; set; }

        AxisUnit VerticalAxisUnit { get; set; }

        DisplayRange HorizontalRange { get; set; }

        DisplayRange VerticalRange { get; set; }

        bool CanZoomAndPanHorizontally { get; set; }

        bool CanZoomAndPanVertically { get; set; }

        IEnumerable<ILineGraphData> LineGraphDataCollection { get; }

        void ClearGraphics();

        ILineGraphData CreateLineGraphData();

        void AddLineGraphData(ILineGraphData lineGraphData);

        void PrepareXYMapping();

        void ApplyXYMapping();
    }
}
