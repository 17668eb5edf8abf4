// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.PluginBase (not served):
// base of plug-in models. The full Initialize builds the model's instrument state core and module
// abstraction layer from its component definition, taken from a file (absolute, or in the user's
// component definitions folder) or else from a resource of the named assembly.
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Logging;
using Agilent.SeriesM80XX.Api.Utilities;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public abstract class PluginBase : IPluginModel, IHasPublicStateCore, INotifyPropertyChanged, IDisposable
    {
        private IPluginEnvironment m_Environment;
        private string m_PluginId;
        private string m_IdName;
        private string m_AssemblyName;
        private string m_ScpiNodes;
        private string m_PhysicalLocation;
        private StorageSchema m_StorageSchema;
        private readonly ILogger m_Logger = LogManager.GetLogger();
        private InstrumentStateCore m_StateCore;
        private PluginApplicationModuleAbstractionLayer m_ModuleAbstractionLayer;

        public event PropertyChangedEventHandler PropertyChanged;

        public string IdName
        {
            get { return m_IdName; }
        }

        public IPluginEnvironment Environment
        {
            get { return m_Environment; }
        }

        public ILogger Logger
        {
            get { return m_Logger; }
        }

        public StorageSchema StorageSchema
        {
            get { return m_StorageSchema; }
        }

        public IPublicStateCoreProvider PublicStateCore
        {
            get { return m_StateCore; }
        }

        public PluginApplicationModuleAbstractionLayer PluginApplicationModuleAbstractionLayer
        {
            get { return m_ModuleAbstractionLayer; }
        }

        /// <summary>
        /// Called by the plug-in administration on a model it created.
        /// </summary>
        public virtual IExecutionState Initialize(IPluginEnvironment environment, string idName)
        {
            m_Environment = environment;
            m_IdName = idName;
            return ExecutionState.Ok();
        }

        protected IExecutionState Initialize(IPluginEnvironment environment, bool createState, string pluginId, string idName,
            string assemblyName, string stateFileOrComponentDefinition, bool failsLimitOnly, string scpiNodes,
            string physicalLocation, StorageSchema storageSchema, Type modelType, object configuration, Delegate configurator)
        {
            IExecutionState state = ExecutionState.Ok();
            m_Environment = environment;
            m_IdName = idName;
            m_PluginId = pluginId;
            m_AssemblyName = assemblyName;
            m_ScpiNodes = scpiNodes;
            m_PhysicalLocation = physicalLocation;
            m_StorageSchema = storageSchema;

            string definitionFolder;
            XDocument definition = ReadDefinition(stateFileOrComponentDefinition, modelType, out definitionFolder);
            if (definition == null)
            {
                state.Append(-300, InstrumentStateCore.DefinitionNotFoundCode, "Component definition " + stateFileOrComponentDefinition + " not found.");
                return state;
            }

            m_StateCore = new InstrumentStateCore(environment, m_Logger, physicalLocation);
            m_ModuleAbstractionLayer = m_StateCore.CreateModuleAbstractionLayer(definition, state);
            if (m_ModuleAbstractionLayer != null)
            {
                state.Append(m_ModuleAbstractionLayer.Initialize(environment, () => new PluginModelInfo(m_PluginId, m_IdName, m_PhysicalLocation), configuration));
            }
            state.Append(m_StateCore.Load(definition, template => ReadTemplate(template, definitionFolder, modelType)));
            if (configurator != null)
            {
                configurator.DynamicInvoke(this);
            }
            return state;
        }

        private XDocument ReadDefinition(string name, Type modelType, out string folder)
        {
            folder = m_Environment.GetUserComponentDefinitionsDirectory(modelType);
            string path = Path.IsPathRooted(name) ? name : Path.Combine(folder, name);
            if (File.Exists(path))
            {
                folder = Path.GetDirectoryName(path);
                return XDocument.Load(path);
            }
            XDocument definition = InstrumentStateCore.ReadDefinitionResource(m_AssemblyName, name);
            PluginEnvironment environment = m_Environment as PluginEnvironment;
            System.Collections.Generic.KeyValuePair<string, string> declaration;
            if (definition == null && environment != null && environment.TryGetStateCoreDeclaration(modelType, out declaration))
            {
                m_AssemblyName = declaration.Key;
                definition = InstrumentStateCore.ReadDefinitionResource(declaration.Key, declaration.Value);
            }
            return definition;
        }

        private XDocument ReadTemplate(string name, string definitionFolder, Type modelType)
        {
            // The user's templates folder first: a definition and its template may share a file name.
            foreach (string folder in new[] { m_Environment.GetUserComponentTemplatesDirectory(modelType), definitionFolder })
            {
                string path = Path.Combine(folder, name);
                if (File.Exists(path)) return XDocument.Load(path);
            }
            return InstrumentStateCore.ReadDefinitionResource(m_AssemblyName, name)
                ?? InstrumentStateCore.ReadDefinitionResource(m_AssemblyName, Path.GetFileNameWithoutExtension(name));
        }

        /// <summary>
        /// The SCPI node definition named in Initialize, from the plug-in's assembly; null when there
        /// is none.
        /// </summary>
        public Stream GetScpiXmlDefinition()
        {
            string text = string.IsNullOrEmpty(m_ScpiNodes) ? null : InstrumentStateCore.ReadResourceText(m_AssemblyName, m_ScpiNodes);
            return text == null ? null : new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The model's own state as text; a model without state of its own saves nothing.
        /// </summary>
        protected internal virtual string SavePluginModel()
        {
            return string.Empty;
        }

        protected internal virtual IExecutionState OpenPluginModel(string xml)
        {
            return ExecutionState.Ok();
        }

        public virtual IExecutionState ResetMeasurement()
        {
            return ExecutionState.Ok();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManagedResources)
        {
            if (disposeManagedResources && m_ModuleAbstractionLayer != null)
            {
                m_ModuleAbstractionLayer.Dispose();
                m_ModuleAbstractionLayer = null;
            }
        }
    }
}
