// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Views.IChartPlotterView (not
// served): the host's chart plotter view.
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;

namespace Agilent.SeriesM80XX.Api.Presentation.Views
{
    public interface IChartPlotterView
    {
        IChartPlotterViewModel ViewModel { get; set; }
    }
}
