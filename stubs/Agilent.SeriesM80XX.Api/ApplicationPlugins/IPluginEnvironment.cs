// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.IPluginEnvironment (not
// served): what the host offers a plug-in.
using System;
using System.Collections.Generic;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Logging;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public interface IPluginEnvironment
    {
        IPluginAdministration PluginAdministration { get; }

        IPublicStateCoreProvider InstrumentStateCore { get; }

        IExecutionState RegisterStateCoreDeclaration(Type model, ILogger logger, string assemblyName, string resourceName);

        string GetInstallationRoot(Type type);

        string GetUserComponentTemplatesDirectory(Type type);

        string GetUserComponentDefinitionsDirectory(Type type);

        void GetAvailableOptions(string product, HashSet<string> availableOptions);

        void ReportLicenses(string product, string option, List<ILicenseReporting> licenses, bool visible);
    }
}
