// Stands in for the instrument host's plug-in environment behind
// Agilent.SeriesM80XX.Api.ApplicationPlugins.IPluginEnvironment (not served). It keeps the plug-in
// administration, the state-core declarations and the reported licences; it has no licensed
// options, so GetAvailableOptions adds nothing, and reporting a licence grants nothing.
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Logging;
using StateCore = Agilent.SeriesM80XX.Api.InstrumentState.InstrumentStateCore;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public class PluginEnvironment : IPluginEnvironment
    {
        private readonly string m_UserDirectory;
        private readonly PluginAdministration m_PluginAdministration;
        private readonly InstrumentStateCore m_InstrumentStateCore;
        private readonly Dictionary<Type, KeyValuePair<string, string>> m_StateCoreDeclarations = new Dictionary<Type, KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, ILicenseReporting>> m_ReportedLicenses = new List<KeyValuePair<string, ILicenseReporting>>();

        /// <summary>
        /// The user's component templates and definitions are kept below userDirectory.
        /// </summary>
        public PluginEnvironment(string userDirectory)
        {
            m_UserDirectory = userDirectory;
            m_PluginAdministration = new PluginAdministration(this);
            m_InstrumentStateCore = new InstrumentStateCore(this, LogManager.GetLogger(), null);
        }

        public PluginEnvironment()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "M80XX"))
        {
        }

        public IPluginAdministration PluginAdministration
        {
            get { return m_PluginAdministration; }
        }

        public IPublicStateCoreProvider InstrumentStateCore
        {
            get { return m_InstrumentStateCore; }
        }

        /// <summary>
        /// Product, option and licence of every report so far.
        /// </summary>
        public IList<KeyValuePair<string, ILicenseReporting>> ReportedLicenses
        {
            get { lock (m_ReportedLicenses) return m_ReportedLicenses.ToArray(); }
        }

        public IExecutionState RegisterStateCoreDeclaration(Type model, ILogger logger, string assemblyName, string resourceName)
        {
            IExecutionState state = ExecutionState.Ok();
            if (StateCore.ReadDefinitionResource(assemblyName, resourceName) == null)
            {
                state.Append(-300, StateCore.DefinitionNotFoundCode, "State core declaration " + resourceName + " not found in assembly " + assemblyName);
                return state;
            }
            lock (m_StateCoreDeclarations) m_StateCoreDeclarations[model] = new KeyValuePair<string, string>(assemblyName, resourceName);
            return state;
        }

        /// <summary>
        /// Assembly and resource name declared for a model type, if any.
        /// </summary>
        internal bool TryGetStateCoreDeclaration(Type model, out KeyValuePair<string, string> declaration)
        {
            lock (m_StateCoreDeclarations) return m_StateCoreDeclarations.TryGetValue(model, out declaration);
        }

        /// <summary>
        /// The plug-in's installation root: the folder above the bin folder that holds the type's assembly (where it was loaded from, not a shadow copy).
        /// </summary>
        public string GetInstallationRoot(Type type)
        {
            return Path.GetDirectoryName(Path.GetDirectoryName(new Uri(type.Assembly.CodeBase).LocalPath));
        }

        public string GetUserComponentTemplatesDirectory(Type type)
        {
            return Directory.CreateDirectory(Path.Combine(m_UserDirectory, "ComponentTemplates")).FullName;
        }

        public string GetUserComponentDefinitionsDirectory(Type type)
        {
            return Directory.CreateDirectory(Path.Combine(m_UserDirectory, "ComponentDefinitions")).FullName;
        }

        /// <summary>
        /// This host has no licensed options: the set is left as it is.
        /// </summary>
        public void GetAvailableOptions(string product, HashSet<string> availableOptions)
        {
        }

        /// <summary>
        /// Records what was reported; nothing is granted by it.
        /// </summary>
        public void ReportLicenses(string product, string option, List<ILicenseReporting> licenses, bool visible)
        {
            lock (m_ReportedLicenses)
            {
                foreach (ILicenseReporting license in licenses)
                {
                    m_ReportedLicenses.Add(new KeyValuePair<string, ILicenseReporting>(product, license));
                }
            }
        }
    }
}
