using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Plugin = Agilent.SeriesM80XX.Api.Errors.Plugin;
using Agilent.SeriesM80XX.Api.Utilities;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel
{
    /// <summary>
    /// defines a configure model for sorters
    /// </summary>
    public abstract class ConfigureModel : PluginBase, IPluginChildModel
    {
        #region variables

        /// <summary>
        /// Plugin kind of the model
        /// </summary>
        protected string m_PluginKind;

        /// <summary>
        /// assembly name
        /// </summary>
        protected string m_AssemblyName;

        private string m_OriginalParentModelId;

        private IPluginModelWithChildModels m_ParentModel;

        private string m_Category;

        private object m_ConfigurationContext;

        /// <summary>
        /// List of property grid properties
        /// </summary>
        protected List<VFObject> m_PropertyGridProperties;

        /// <summary>
        /// List of panel properties
        /// </summary>
        protected List<VFObject> m_PanelProperties;

        #endregion


        /// <summary>
        /// implementing specific compliance mode updates of product properties
        /// </summary>
        public abstract bool ComplianceMode { get; }


        public abstract void UpdateProductProperties();

        #region properties

        /// <summary>
        /// Property Grid properties.
        /// </summary>
        public List<VFObject> PropertyGridProperties
        {
            get { return m_PropertyGridProperties; }
            set { m_PropertyGridProperties = value; }
        }

        /// <summary>
        /// Internal panel properties
        /// </summary>
        public List<VFObject> PanelProperties
        {
            get { return m_PanelProperties; }
            set { m_PanelProperties = value; }
        }

        /// <summary>
        /// Parent model.
        /// </summary>
        public IPluginModelWithChildModels ParentModel
        {
            get { return m_ParentModel; }
        }

        /// <summary>
        /// Original parent model id.
        /// </summary>
        public string OriginalParentModelId
        {
            get { return m_OriginalParentModelId; }
        }

        /// <summary>
        /// category
        /// </summary>
        public string Category
        {
            get { return m_Category; }
        }

        /// <summary>
        /// Configuration context.
        /// </summary>
        public object ConfigurationContext
        {
            get { return m_ConfigurationContext; }
        }

        #endregion properties

        #region public methods

        /// <summary>
        /// Plugin initialization.
        /// </summary>
        /// <param name="environment">Plugin environment.</param>
        /// <param name="idName">id name.</param>
        /// <param name="category">category</param>
        /// <param name="parentModel">parent model.</param>
        /// <param name="originalParentModelId">original parent model id.</param>
        /// <param name="configuration">configuration context</param>
        /// <returns>IExecutionState Object.</returns>
        public virtual IExecutionState Initialize(IPluginEnvironment environment, string idName, string category, IPluginModelWithChildModels parentModel, string originalParentModelId, object configuration)
        {
            if (environment == null) throw new ArgumentNullException("environment");
            // Stored before the base Initialize call, so a model opened during that call can
            // overwrite it through OpenPluginModel.
            m_OriginalParentModelId = originalParentModelId;
            var pluginID = m_PluginKind + "/ConfigureModel";

            // The plug-in id is built from m_PluginKind, so derived classes must set it before
            // this call; for example "Foo" gives "Foo/ConfigureModel". The file names and "TP1"
            // match the constants in ConfigureModuleAbstractionLayer.
            var executionState = Initialize(environment, true, pluginID, idName, m_AssemblyName, "ComponentDefinitionConfiguration", false, "ScpiNodes", "TP1", new StorageSchema(pluginID, "1.0.0"), typeof(ConfigureModel), configuration, null);
            m_Category = category;
            m_ParentModel = parentModel;
            m_ConfigurationContext = configuration;
            // The base Initialize call must come first because it creates the abstraction layer.
            // The cast is null if the layer is not a ConfigureModuleAbstractionLayer.
            var moduleAbstractionLayer = PluginApplicationModuleAbstractionLayer as ConfigureModuleAbstractionLayer;
            // The layer holds the same list reference, so replacing PropertyGridProperties
            // afterwards does not update the layer.
            moduleAbstractionLayer.ProductProperties = m_PropertyGridProperties;
            moduleAbstractionLayer.ParentModel = parentModel;

            return executionState;
        }

        /// <summary>
        /// Save the plugin model.
        /// </summary>
        /// <returns>string of the plugin model.</returns>
        protected override string SavePluginModel()
        {
            var modelDataStringBuilder = new StringBuilder();

            // Writes
            // <ModelSpecific><OriginalParentModelId>id</OriginalParentModelId></ModelSpecific>,
            // the exact shape that OpenPluginModel expects.
            using (var writer = XmlWriter.Create(modelDataStringBuilder))
            {
                writer.WriteStartElement("ModelSpecific");
                writer.WriteElementString("OriginalParentModelId", m_OriginalParentModelId);
                writer.WriteEndElement();
            }

            var retVal = modelDataStringBuilder.ToString();
            return retVal;
        }

        /// <summary>
        /// Opens a saved plugin model.
        /// </summary>
        /// <param name="xml"> string in xml format.</param>
        /// <returns>IExecutionState object.</returns>
        protected override IExecutionState OpenPluginModel(string xml)
        {
            var retVal = ExecutionState.Ok();
            try
            {
                using (var stringReader = new StringReader(xml))
                {
                    using (var reader = XmlReader.Create(stringReader))
                    {
                        // Reading is strict: the root must be ModelSpecific, its first child must
                        // be OriginalParentModelId, and the element must then close. Any extra or
                        // reordered node throws.
                        if (reader.MoveToContent() == XmlNodeType.None)
                        {
                            throw new XmlException("unexpected end");
                        }

                        if (reader.NodeType != XmlNodeType.Element || reader.Name != "ModelSpecific")
                        {
                            throw new XmlException("unexpected node");
                        }

                        if (!reader.Read())
                        {
                            throw new XmlException("unexpected end");
                        }

                        // ReadElementString leaves the reader on the node after the element, which
                        // the end-tag check below relies on.
                        m_OriginalParentModelId = reader.ReadElementString("OriginalParentModelId");
                        if (reader.NodeType != XmlNodeType.EndElement || reader.Name != "ModelSpecific")
                        {
                            throw new XmlException("unexpected node");
                        }
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                retVal.Append(Plugin.Setting.ExceptionWhileRecallingSettingMightBeIncomplete(string.Empty, e.Message, e.StackTrace));
            }
            catch (XmlException e)
            {
                retVal.Append(Plugin.Setting.ExceptionWhileRecallingSettingMightBeIncomplete(string.Empty, e.Message, e.StackTrace));
            }

            return retVal;
        }

        /// <summary>
        /// Model Dispose method.
        /// <para>Releases managed and unmanaged resources.</para>
        /// </summary>
        /// <param name="disposeManagedResources">Whether the call comes from the Dispose method (should be true)
        /// or from a finalizer (should be false).</param>
        protected override void Dispose(bool disposeManagedResources)
        {
            base.Dispose(disposeManagedResources);
        }

        #endregion public methods
    }
}
