// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Views.IPluginHistoryView (not
// served): the host's run history view.
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;

namespace Agilent.SeriesM80XX.Api.Presentation.Views
{
    public interface IPluginHistoryView
    {
        IPluginHistoryViewModel ViewModel { get; set; }
    }
}
