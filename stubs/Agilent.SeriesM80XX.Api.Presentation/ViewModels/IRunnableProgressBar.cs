// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.IRunnableProgressBar
// (not served): the host's progress bar of a runnable model.
using Agilent.SeriesM80XX.Api.ApplicationPlugins;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public interface IRunnableProgressBar
    {
        string DetailStatusMessage { get; set; }

        IRunnable Runnable { get; set; }
    }
}
