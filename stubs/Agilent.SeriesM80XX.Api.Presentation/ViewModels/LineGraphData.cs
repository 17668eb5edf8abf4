// Stands in for the host's chart line behind the API's ILineGraphData (not served): keeps what is
// set.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public class LineGraphData : ILineGraphData
    {
        public string LineGraphName { get; set; }

        public bool LineGraphVisible { get; set; }

        public DashStyle LineGraphDashStyle { get; set; }

        public double LineGraphThickness { get; set; }

        public Brush LineGraphBrush { get; set; }

        public Brush PointMarkerFill { get; set; }

        public double PointMarkerSize { get; set; }

        public PointMarkerShape PointMarkerShape { get; set; }

        public ObservableCollection<Point> PointMarkerDataCollection { get; set; }

        public ObservableCollection<Point> ChartDataCollection { get; set; }
    }
}
