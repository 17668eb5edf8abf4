// Stands in for the host's chart plotter model behind the API's IChartPlotterViewModel (not served),
// exported to MEF like the host's. It keeps what is set: properties read back, added lines are in
// LineGraphDataCollection, ClearGraphics and Dispose remove them. It draws nothing, so the XY
// mapping of lines to a drawing surface has nothing to do here.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using Agilent.SeriesM80XX.Api.Enums;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    [Export(typeof(IChartPlotterViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ChartPlotterViewModel : NotifyPropertyChanged, IChartPlotterViewModel
    {
        private readonly ObservableCollection<ILineGraphData> m_Lines = new ObservableCollection<ILineGraphData>();

        public double MinSize { get; set; }

        public double MaxSize { get; set; }

        public bool EnablePointMarkerDuringMeasurement { get; set; }

        public bool ShowMeasuredPoints { get; set; }

        public Visibility LegendVisibility { get; set; }

        public string HorizontalAxisTitle { get; set; }

        public string VerticalAxisTitle { get; set; }

        public AxisType HorizontalAxisType { get; set; }

        public AxisType VerticalAxisType { get; set; }

        public AxisScale HorizontalAxisScale { get; set; }

        public AxisScale VerticalAxisScale { get; set; }

        public AxisUnit HorizontalAxisUnit { get; set; }

        public AxisUnit VerticalAxisUnit { get; set; }

        public DisplayRange HorizontalRange { get; set; }

        public DisplayRange VerticalRange { get; set; }

        public bool CanZoomAndPanHorizontally { get; set; }

        public bool CanZoomAndPanVertically { get; set; }

        public IEnumerable<ILineGraphData> LineGraphDataCollection
        {
            get { return m_Lines; }
        }

        public void ClearGraphics()
        {
            m_Lines.Clear();
        }

        public ILineGraphData CreateLineGraphData()
        {
            return new LineGraphData();
        }

        public void AddLineGraphData(ILineGraphData lineGraphData)
        {
            m_Lines.Add(lineGraphData);
        }

        public void PrepareXYMapping()
        {
        }

        public void ApplyXYMapping()
        {
        }

        public void Dispose()
        {
            m_Lines.Clear();
        }
    }
}
