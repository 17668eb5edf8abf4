// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.IPluginViewModel (not
// served): the main view model of a plug-in model.
using Agilent.SeriesM80XX.Api.ApplicationPlugins;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public interface IPluginViewModel
    {
        IPluginModel PluginModel { get; }

        IPluginEnvironment PluginEnvironment { get; }

        string ViewModelTitle { get; set; }

        void PluginModelDeleted();
    }
}
