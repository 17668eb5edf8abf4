using System;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;
using Agilent.SeriesM80XX.Api.InstrumentState;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Utilities;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel
{
    /// <summary>
    /// Analyzer Process Sorter specific module abstraction layer.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    public abstract class ConfigureModuleAbstractionLayer : PluginApplicationModuleAbstractionLayer
    {
        public const string ComponentDefinitionFileName = "ComponentDefinitionConfiguration";
        public const string ScpiDefinitionFileName = "ScpiNodes";

        public const string PhysicalLocation = "TP";
        public const string PhysicalLocation1 = "TP1";

        #region Protected Members

        /// <summary>
        /// Document list
        /// </summary>
        protected List<VFObject> m_ProductProperties;

        /// <summary>
        /// Hold the attached xml element properties
        /// </summary>
        protected IList<XElement> m_XElementProperties;

        /// <summary>
        /// Hold the hardware driver
        /// </summary>
        protected IHardwareDriver m_HardwareDriver;

        /// <summary>
        /// Hold the parent model
        /// </summary>
        protected IPluginModelWithChildModels m_ParentModel;

        #endregion Protected Members

        #region public setter and getter

        /// <summary>
        /// return Paraent model
        /// </summary>
        public IPluginModelWithChildModels ParentModel
        {
            get
            {
                return m_ParentModel;
            }
            set
            {
                m_ParentModel = value;
            }
        }

        /// <summary>
        /// return HardwareDriver
        /// </summary>
        public IHardwareDriver HardwareDriver
        {
            get
            {
                return m_HardwareDriver;
            }
            set
            {
                m_HardwareDriver = value;
            }
        }

        /// <summary>
        /// return XmlElement properties
        /// </summary>
        public IList<XElement> XElementProperties
        {
            get
            {
                return m_XElementProperties;
            }
            set
            {
                m_XElementProperties = value;
            }
        }

        /// <summary>
        /// Return the configuration setting
        /// </summary>
        public ConfigurationSetting Configuration
        {
            get { return m_Configuration; }
        }

        /// <summary>
        /// Return the properties
        /// </summary>
        public List<VFObject> ProductProperties
        {
            get { return m_ProductProperties; }
            set { m_ProductProperties = value; }
        }

        #endregion public setter and getter

        /// <summary>
        /// Created per instance, so each layer has its own setting; the Configuration property has
        /// no setter.
        /// </summary>
        protected ConfigurationSetting m_Configuration = new ConfigurationSetting();

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigureModuleAbstractionLayer()
        {
        }

        /// <summary>
        /// Plugin initialization.
        /// </summary>
        /// <param name="environment">Plugin environment.</param>
        /// <param name="getModelInfo">The function to get model info, should never be null.</param>
        /// <param name="configurationContext">Configuration context</param>
        /// <returns>IExecutionState object.</returns>
        public override IExecutionState Initialize(IPluginEnvironment environment, Func<PluginModelInfo> getModelInfo, object configurationContext)
        {
            var executionState = base.Initialize(environment, getModelInfo, configurationContext);
            return executionState;
        }

        /// <summary>
        /// Set values.
        /// </summary>
        /// <param name="name">Value name.</param>
        /// <param name="value">Value.</param>
        public void SetValue(string name, string value)
        {
            // Does nothing, without any error, until ProductProperties has been assigned, normally
            // by ConfigureModel.Initialize.
            if (m_ProductProperties == null) return;
            // The caller's culture is saved so that finally can restore it even when the property
            // is missing or FromString throws. Parsing in invariant culture means "1.5" is read
            // with a dot regardless of the thread's locale.
            var cultureInfo = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                // Names are matched by ordinal comparison and are case sensitive; if several
                // properties share a name, only the first one is set.
                var property = m_ProductProperties.Find(element => element.Name == name);
                if (property == null) throw new Exception("Property not found: " + name);
                property.FromString(value);
            }
            catch (ArgumentNullException)
            {
                throw new Exception("Property not found: " + name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultureInfo;
            }
        }

        protected override void Dispose(bool disposeManagedResources)
        {
            base.Dispose(disposeManagedResources);
        }
    }
}
