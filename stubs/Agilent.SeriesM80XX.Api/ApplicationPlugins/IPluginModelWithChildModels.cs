// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.IPluginModelWithChildModels
// (not served): a model that is configured into child models, one of them selected.
using System;
using System.Collections.Generic;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public interface IPluginModelWithChildModels : IPluginModel
    {
        IDictionary<string, IPluginChildModel> ChildModels { get; }

        IEnumerable<IPluginChildModel> Children { get; }

        IPluginChildModel SelectedChildModel { get; set; }

        IList<string> MessageLog { get; }

        event EventHandler SelectedChildModelChanged;

        event EventHandler ConfigurationChanged;

        IExecutionState SelectChildModel(string idName);

        IExecutionState Configure();
    }
}
