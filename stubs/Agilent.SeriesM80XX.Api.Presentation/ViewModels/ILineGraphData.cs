// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.ILineGraphData (not
// served): one line of a chart plotter, with its style and points.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public interface ILineGraphData
    {
        string LineGraphName { get; set; }

        bool LineGraphVisible { get; set; }

        DashStyle LineGraphDashStyle { get; set; }

        double LineGraphThickness { get; set; }

        Brush LineGraphBrush { get; set; }

        Brush PointMarkerFill { get; set; }

        double PointMarkerSize { get; set; }

        PointMarkerShape PointMarkerShape { get; set; }

        ObservableCollection<Point> PointMarkerDataCollection { get; set; }

        ObservableCollection<Point> ChartDataCollection { get; set; }
    }
}
