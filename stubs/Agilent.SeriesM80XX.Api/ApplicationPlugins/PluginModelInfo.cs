// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.PluginModelInfo (not
// served): what a module abstraction layer learns about its model.
namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public class PluginModelInfo
    {
        public PluginModelInfo(string pluginId, string idName, string physicalLocation)
        {
            PluginId = pluginId;
            IdName = idName;
            PhysicalLocation = physicalLocation;
        }

        public string PluginId { get; private set; }

        public string IdName { get; private set; }

        public string PhysicalLocation { get; private set; }
    }
}
