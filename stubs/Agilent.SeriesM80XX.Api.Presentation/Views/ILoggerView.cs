// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Views.ILoggerView (not served): the
// host's log view.
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;

namespace Agilent.SeriesM80XX.Api.Presentation.Views
{
    public interface ILoggerView
    {
        ILoggerViewModel ViewModel { get; set; }
    }
}
