// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.IPluginModel (not served):
// a plug-in model as the host sees it.
using Agilent.SeriesM80XX.Api.Logging;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public interface IPluginModel
    {
        string IdName { get; }

        IPluginEnvironment Environment { get; }

        ILogger Logger { get; }
    }
}
