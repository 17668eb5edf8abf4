// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.IPluginChildModel (not
// served): a model that belongs to a parent model.
namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public interface IPluginChildModel : IPluginModel
    {
        IPluginModelWithChildModels ParentModel { get; }

        string OriginalParentModelId { get; }

        string Category { get; }

        object ConfigurationContext { get; }
    }
}
