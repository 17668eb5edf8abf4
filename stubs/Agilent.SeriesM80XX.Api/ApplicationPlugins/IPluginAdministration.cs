// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.IPluginAdministration (not
// served): the host's registry of plug-in kinds and models.
using System;
using System.Collections.Generic;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public interface IPluginAdministration
    {
        IExecutionState RegisterPluginKind(string kind, Type model, string scpiRoot);

        ICollection<string> ListPluginKinds();

        IPluginModel GetPluginModel(string kind, string idName);

        IExecutionState CreateNewPluginModel(string kind, string idName, out IPluginModel model);

        IExecutionState Register(IPluginModel model, object client);

        IExecutionState Unregister(IPluginModel model, object client);

        void CloseAllHistory(IPluginModel model);
    }
}
