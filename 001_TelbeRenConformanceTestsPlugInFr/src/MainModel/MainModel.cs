/*
 * Abstract main model for a conformance-test plug-in that sits between the host environment and a
 * ValiFrameRemote instance. Initialize creates the remote and the configure model, then loads
 * saved settings. DoConfigure checks the required plug-in kind and licenses, then calls the
 * derived SaveAndLoadSettings. When that returns true, the remote's application properties are
 * sorted into panel and grid lists, the product is configured, and one TestModel child is created
 * for each procedure that is not a setup procedure. Remote log entries are routed to the logger
 * and to StepMessageChanged. A static semaphore is shared by every instance for cross-plug-in
 * locking.
 */
using Agilent.SeriesM80XX.Api.Errors;
using System.Collections;
using System.Collections.Generic;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using System.IO;
using Agilent.SeriesM80XX.Api.Utilities;
using System;
using System.Globalization;
using System.Threading;
using TelbeRen.ValiFrame.ValiFrameRemote;
using System.Xml;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;
using Agilent.SeriesM80XX.Api.InstrumentState;
using System.Drawing;
using System.ComponentModel;
using TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel;
using TelbeRen.ConformanceTestsPlugInFramework.Utilities;
using TelbeRen.ConformanceTestsPlugInFramework.TestModel;
using Agilent.SeriesM80XX.Api.Presentation;
using Agilent.SeriesM80XX.Api.Presentation.Service;

namespace TelbeRen.ConformanceTestsPlugInFramework.MainModel
{
    public abstract class MainModel : PluginBaseChildModels, IHasPublicStateCore, INotifyPropertyChanged
    {
        #region Private Fields
        /// <summary>
        /// Used by Initialize for base initialization and the storage schema, and named in the
        /// license message; no code in this class assigns it, so derived classes must set it before
        /// Initialize.
        /// </summary>
        protected string m_PlugInKind;
        /// <summary>
        /// Type whose installation root, plus a "\bin" suffix, becomes the remote's working
        /// directory.
        /// </summary>
        protected Type m_PlugInMainModelType;
        protected string m_AssemblyName;
        /// <summary>
        /// Concrete configure model type, created through its public parameterless constructor, so
        /// it must have one.
        /// </summary>
        protected Type m_ConfigureModelType;
        /// <summary>
        /// Concrete test model type, created once per non-setup procedure through a parameterless
        /// constructor; it also selects the user component definitions directory.
        /// </summary>
        protected Type m_TestModelType;
        private ValiFrameRemote m_VFRemote;
        /// <summary>
        /// Every application property with a non-empty category, Global ones included.
        /// </summary>
        private List<VFObject> m_PropertyGridProperties;
        /// <summary>
        /// Only the properties whose category is exactly "Global".
        /// </summary>
        private List<VFObject> m_ConfigurePanelProperties;
        /// <summary>
        /// Distinct non-Global categories in the order they were first seen.
        /// </summary>
        private List<string> m_ConfigurePropertyGridCategories;
        /// <summary>
        /// Parallel to m_ProceduresNames: index i of both arrays describes the same procedure; both
        /// stay null until configuration reaches GetProcedures.
        /// </summary>
        private int[] m_ProceduresIDs;
        private string[] m_ProceduresNames;
        private ConfigureModel.ConfigureModel m_ConfigureModel;
        /// <summary>
        /// Public delegate fields rather than events; they are raised through the Raise methods
        /// below.
        /// </summary>
        public EventHandler<Hashtable> GlobalPropertiesChanged;
        public EventHandler<ProcedureResultE> TestFinalStatusChanged;
        /// <summary>
        /// Raised with null arguments once child models have been created and the first one
        /// selected.
        /// </summary>
        public EventHandler<EventArgs> SetVfRemoteView;
        /// <summary>
        /// Both values are written by GetConnectionInfo for the currently selected procedure.
        /// </summary>
        private Bitmap m_ConnDiagram;
        private string m_ConnDiagramDescription;
        #endregion
        #region Propeties
        /// <summary>
        /// Gets the Connection Diagram
        /// </summary>
        public Bitmap ConnDiagram { get { return m_ConnDiagram; } }
        /// <summary>
        /// Gets the Connection Diagram description
        /// </summary>
        public string ConnDiagramDescription { get { return m_ConnDiagramDescription; } }
        /// <summary>
        /// Gets the plugin's kind name
        /// </summary>
        public string PlugInKind { get { return m_PlugInKind; } }
        /// <summary>
        /// Gets the assembly name
        /// </summary>
        public string AssemblyName { get { return m_AssemblyName; } }
        private bool m_IsComplianceMode = true;
        public bool IsComplicanceMode { get { return m_IsComplianceMode; } set { m_IsComplianceMode = value; } }
        /// <summary>
        /// Gets the configuration's property grid categories
        /// </summary>
        public List<string> ConfigurePropertyGridCategories { get { return m_ConfigurePropertyGridCategories; } }
        /// <summary>
        /// Gets or sets the configuration's property grid
        /// </summary>
        public List<VFObject> PanelProperties { get { return m_ConfigurePanelProperties; } set { m_ConfigurePanelProperties = value; } }
        /// <summary>
        /// Gets the ProcedureIDs
        /// </summary>
        public int[] ProcedureIDs { get { return m_ProceduresIDs; } }
        /// <summary>
        /// Gets the Procedure Names
        /// </summary>
        public string[] ProcedureNames { get { return m_ProceduresNames; } }
        /// <summary>
        /// Gets the ValiFrame Remote
        /// </summary>
        public ValiFrameRemote VFRemote { get { return m_VFRemote; } }
        /// <summary>
        /// Gets the Public State Core
        /// </summary>
        public IPublicStateCoreProvider PublicStateCore
        {
            // Reads through m_ConfigureModel, so using it before Initialize throws
            // NullReferenceException.
            get
            { return m_ConfigureModel.PublicStateCore; }
        }
        public ConfigureModel.ConfigureModel ConfigureModel
        {
            get
            {
                return m_ConfigureModel;
            }
        }
        public override bool HasSingleStep
        {
            get { return false; }
        }
        /// <summary>
        /// True while any caller holds the static semaphore; because s_Lock is static, the state is
        /// shared by all MainModel instances.
        /// </summary>
        public static bool IsLocked {
            get
            {
                return s_Lock.CurrentCount == 0;
            }
        }
        #endregion
        #region Public Event(s)
        public event PropertyChangedEventHandler ConnDiagramChanged;
        public event PropertyChangedEventHandler TestStateChanged;
        public event PropertyChangedEventHandler StepMessageChanged;
        #endregion
        #region Public Method(s)
        /// <summary>
        /// Override the BaseDataModel.Initialize method
        /// </summary>
        /// <param name="environment">The plug-in environment</param>
        /// <param name="idName">The plug-in's ID name</param>
        /// <returns>Returns the executed state</returns>
        public override IExecutionState Initialize(IPluginEnvironment environment, string idName)
        {
            // Base initialization uses a storage schema named after the plug-in kind, with the
            // fixed version "1.0.0".
            IExecutionState executionState = base.Initialize(environment,
                                                             true,
                                                             this.PlugInKind,
                                                             idName,
                                                             new StorageSchema(this.PlugInKind, "1.0.0"));

            // Initialize the Global Property Lists
            this.m_PropertyGridProperties = new List<VFObject>();
            // Created empty here; UpdateProductProperties only appends to them.
            this.m_ConfigurePanelProperties = new List<VFObject>();
            this.m_ConfigurePropertyGridCategories = new List<string>();

            // Initialize the Validation Remote
            m_VFRemote = new ValiFrameRemote(true, environment);
            // The "file:\" prefix is stripped so the path works as a plain file path, e.g.
            // "file:\C:\P" becomes "C:\P" and then "C:\P\bin".
            string pluginDir = environment.GetInstallationRoot(this.m_PlugInMainModelType);
            pluginDir = pluginDir.Replace(@"file:\", ""); // solve a file write error!
            string bitifeyPluginDir = Path.Combine(pluginDir + @"\bin");
            m_VFRemote.SetValiFrameDirectory(bitifeyPluginDir);
            // Detached again in Dispose.
            m_VFRemote.LogEntryChanged += vfRemote_LogEntryChanged;

            // Initialize the Configure Model
            m_ConfigureModel = (ConfigureModel.ConfigureModel)this.m_ConfigureModelType.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
            // Registered as child "Configure", display name "Configuration", with this model as
            // parent; its state is merged into the result.
            executionState.Append(this.m_ConfigureModel.Initialize(environment, "Configure", "Configuration", this, this.IdName, null));

            this.LoadSavedSettings();

            // From here on, every selection change clears the step message and refreshes the
            // connection diagram.
            base.SelectedChildModelChanged += Model_SelectedChildModelChanged;

            return executionState;
        }

        /// <summary>
        /// Gets the ProcedureId of desired name.
        /// </summary>
        /// <param name="procedureName">The name of Procedure</param>
        /// <returns></returns>
        public int GetProcedureId(string procedureName)
        {
            // Procedure data only exists after configuration has filled the arrays.
            if (m_ProceduresNames == null)
            {
                throw new Exception("Procedures are created after configure. Run DoConfigure first.");
            }
            // Linear search with exact, case-sensitive string equality; the first match wins.
            // Names are the converted friendly names, so callers must pass those.
            for (int i = 0; i < m_ProceduresNames.Length; i++)
            {
                if (procedureName == m_ProceduresNames[i])
                {
                    return m_ProceduresIDs[i];
                }
            }
            throw new Exception("Procedure Name " + procedureName + " was not found.");
        }

        /// <summary>
        /// Gets the procedure properties by procedure ID.
        /// </summary>
        /// <param name="procedureId">The procedure identifier.</param>
        /// <returns></returns>
        public VFObject[] GetProcedureProperties(int procedureId)
        {
            return m_VFRemote.GetProcedureProperties(procedureId);
        }
        public void RaiseConnDiagramChanged(string propertyName)
        {
            if (ConnDiagramChanged != null)
            {
                ConnDiagramChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// The boolean travels in CustomPropertyChangedEventArgs; the raise helpers do nothing when
        /// no handler is attached.
        /// </summary>
        public void RaiseTestStateChanged(string propertyName, bool value)
        {
            if (TestStateChanged != null)
            {
                TestStateChanged(this, new CustomPropertyChangedEventArgs(propertyName, value));
            }
        }
        public void RaiseStepMessageChanged(string propertyName, string value)
        {
            if (StepMessageChanged != null)
            {
                StepMessageChanged(this, new CustomPropertyChangedEventStringArgs(propertyName, value));
            }
        }
        public void RaiseTestFinalStatusChanged(ProcedureResultE result)
        {
            if (TestFinalStatusChanged != null)
            {
                TestFinalStatusChanged(this, result);
            }
        }
        public void RaiseGlobalPropertiesChanged(Hashtable values)
        {
            if (GlobalPropertiesChanged != null)
            {
                GlobalPropertiesChanged(this, values);
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Passing empty strings clears any step text shown for the previous selection.
        /// </summary>
        private void Model_SelectedChildModelChanged(object sender, EventArgs e)
        {
            RaiseStepMessageChanged("", "");
            UpdateConnectionDiagram();
        }

        private void UpdateConnectionDiagram()
        {
            IPluginChildModel pcm;
            
            // With no selection, the child keyed by the first procedure name is selected if one
            // exists.
            if (SelectedChildModel == null && ChildModels.TryGetValue(m_ProceduresNames[0], out pcm))
            {
                SelectedChildModel = pcm;
            }

            // The cast requires the selected child to be a TestModel.
            int procId = ((TestModel.TestModel)SelectedChildModel).ProcedureID;
            // The out arguments write straight into the diagram fields, and listeners are then
            // notified.
            m_VFRemote.GetConnectionInfo(procId, out m_ConnDiagramDescription, out m_ConnDiagram);
            RaiseConnDiagramChanged("Connection Diagram");
        }

        /// <summary>
        /// Aquire shared over all plugins lock
        /// </summary>
        public
        static
        void AcquireLock()
        {
            // Waits until the shared lock is free, then takes it.
            s_Lock.Wait();
        }

        /// <summary>
        /// Release shared over all plugins lock
        /// </summary>
        public
        static
        void ReleaseLock()
        {
            // Releasing only when the count is zero keeps the semaphore at its maximum of 1, so an
            // extra ReleaseLock call returns quietly instead of throwing SemaphoreFullException.
            if (IsLocked)
            {
                s_Lock.Release();
            }
        }
        #endregion

        public Stream GetScpiXmlDefinition()
        {
            return this.m_ConfigureModel.GetScpiXmlDefinition();
        }

        /// <summary>
        /// Releases unmanaged and optionally managed resources.
        /// </summary>
        /// <param name="disposeManagedResources">Whether managed resources should be disposed.</param>
        protected override void Dispose(Boolean disposeManagedResources)
        {
            // Handlers are detached first, then the configure model and the remote are disposed,
            // and base disposal runs last.
            base.SelectedChildModelChanged -= Model_SelectedChildModelChanged;
            m_VFRemote.LogEntryChanged -= vfRemote_LogEntryChanged;
            m_ConfigureModel.Dispose();
            m_VFRemote.Dispose();

            base.Dispose(disposeManagedResources);
        }

        public override IExecutionState ResetMeasurement()
        {
            // The configure model resets first, and the base reset state is appended after it.
            IExecutionState result = m_ConfigureModel.ResetMeasurement();
            result.Append(base.ResetMeasurement());
            return result;
        }

        /// <summary>
        /// Serializing the plugin model
        /// </summary>
        /// <param name="writer">The xml-writer</param>
        /// <returns>The serializing state</returns>
        protected override IExecutionState SerializeConfiguration(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            IExecutionState executionState = ExecutionState.Ok();
            try
            {
                // Invariant culture keeps culture-sensitive formatting in the saved text fixed,
                // e.g. 1.5 is written as "1.5" rather than "1,5".
                CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                string configModelXmlString;
                executionState.Append(PluginBaseChildModels.SaveChildModel(m_ConfigureModel, out configModelXmlString));
                // The configure model's whole XML is stored as the text of one "ConfigureModel"
                // element; DeserializeConfiguration reads the same element name.
                writer.WriteElementString("ConfigureModel", configModelXmlString);
                Thread.CurrentThread.CurrentCulture = oldCulture;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return executionState;
        }

        /// <summary>
        /// Deserializing the plugin model
        /// </summary>
        /// <param name="reader">The xml-reader</param>
        /// <returns>The deserializing state</returns>
        protected override IExecutionState DeserializeConfiguration(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            IExecutionState executionState = ExecutionState.Ok();
            try
            {
                CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // Must match the element name written by SerializeConfiguration.
                string serializedData = reader.ReadElementString("ConfigureModel");
                executionState.Append(OpenChildModel(m_ConfigureModel, serializedData));
                Thread.CurrentThread.CurrentCulture = oldCulture;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return executionState;
        }

        /// <summary>
        /// Freezing the configuration
        /// </summary>
        protected override void DoFreezeConfiguration()
        {
            return;
        }

        /// <summary>
        /// The Configure method, that configures the test procedure.
        /// </summary>
        /// <returns>the configure state</returns>
        protected override IExecutionState DoConfigure()
        {
            IExecutionState result = ExecutionState.Ok();
            // The thread culture is switched to invariant for the rest of configuration.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // A missing required plug-in kind aborts configuration with an error state and an
            // information dialog.
            var pluginList = Environment.PluginAdministration.ListPluginKinds();
            if (!pluginList.Contains(GetRequiredPlugInKind()))
            {
                //--- Required plugin not installed
                var caption = GetRequiredPlugInName() + " Plugin Required";
                var message = "The " + GetRequiredPlugInName() + " Plugin is not installed! Please install the " + GetRequiredPlugInName() + " Plugin first and restart the system.";
                result.Append(-300, 59000, message);
                UserMessage.Show(caption, message, UserMessageIcon.Information);
                return result;
            }

            // Both the license set and the availability check come from the derived class.
            HashSet<string> availableOptions = GetRequiredLicenses();

            if (!AreRequiredLicensesAvailable(availableOptions))
            {
                //--- Required license not available
                var caption = "License Required";
                var message = "The " + m_PlugInKind + " Plugin requires a valid License! Please install the license first and restart the system.";
                result.Append(-300, 59000, message);
                UserMessage.Show(caption, message, UserMessageIcon.Information);
                return result;
            }

            try
            {
                // A false result leaves the state Ok but skips all product configuration; any
                // exception below is logged and turned into an error state.
                bool configFile = SaveAndLoadSettings();

                if (configFile)
                {
                    //--- Every settings is loaded, so the configuration is Ok! ---
                    UpdateProductProperties();
                    result.Append(ConfigureProductAndPopulateWithChildModules());
                }
            }
            catch (Exception ex)
            {
                this.Logger.Exception(ex, false);
                result.Append(-300, 59000, ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Updates the product properties and adds the updated properties to the configure model.
        /// </summary>
        private void UpdateProductProperties()
        {
            // Sorting example: categories "Global", "Timing", "" and "Timing" give a panel list
            // with the Global item, categories ["Timing"] and a grid list of three items; the
            // empty-category item is skipped.
            VFObject[] configureModelProperties = m_VFRemote.GetApplicationProperties();
            foreach (VFObject item in configureModelProperties)
            {
                if (item.Category != null && item.Category != string.Empty)
                {
                    if (item.Category == "Global")
                    {
                        m_ConfigurePanelProperties.Add(item);
                    }
                    else
                    {
                        if (m_ConfigurePropertyGridCategories.Exists(element => element == item.Category) == false)
                        {
                            m_ConfigurePropertyGridCategories.Add(item.Category);
                        }
                    }
                    m_PropertyGridProperties.Add(item);
                }
            }

            // The lists are handed to the configure model before it is told to refresh.
            this.m_ConfigureModel.PanelProperties = m_ConfigurePanelProperties;
            this.m_ConfigureModel.PropertyGridProperties = m_PropertyGridProperties;
            this.m_ConfigureModel.UpdateProductProperties();
        }

        /// <summary>
        /// Initialize the validation framework configurations.
        /// </summary>
        /// <returns>The state of execution</returns>
        private IExecutionState ConfigureProductAndPopulateWithChildModules()
        {
            IExecutionState result = ExecutionState.Ok();

            // The configure model's abstraction layer must be a ConfigureModuleAbstractionLayer;
            // its configuration is passed to each child.
            ConfigurationSetting cs = (((ConfigureModuleAbstractionLayer)this.m_ConfigureModel.PluginApplicationModuleAbstractionLayer).Configuration);

            //--- Configure the product without the dialog
            m_VFRemote.ConfigureProductNoDialog();
            // If the product reports it is not configured, an error is returned before any
            // procedures are read.
            if (m_VFRemote.Product.Configured == false)
            {
                result.Append(-300, 59000, "Failed to apply the configurations!");
                return result;
            }

            // Fills both procedure arrays in matching order.
            m_VFRemote.GetProcedures(out m_ProceduresIDs, out m_ProceduresNames);

            // Create the Models' Hierarchy Files
            for (int i = 0; i < m_ProceduresIDs.Length; i++)
            {
                // Names are replaced in place by friendly names; these become child-model keys and
                // the names GetProcedureId looks up.
                m_ProceduresNames[i] = Helper.GetProcedureFriendlyName(m_ProceduresNames[i]);

                VFProcedure procedure = m_VFRemote.GetProcedure(m_ProceduresIDs[i]);
                VFObject[] procedureProperties = m_VFRemote.GetProcedureProperties(m_ProceduresIDs[i]);
                // This loop writes two XML files for every procedure, setup ones included: a
                // template in MainModel's templates directory and a definition in the test model's
                // definitions directory.
                string templateFilename = Helper.GetFilenameFriendlyName(procedure.Name);
                string globalModelPath = Path.Combine(this.Environment.GetUserComponentTemplatesDirectory(typeof(MainModel)), templateFilename + ".xml");
                string componentDefinitionPath = Path.Combine(this.Environment.GetUserComponentDefinitionsDirectory(this.m_TestModelType), templateFilename + ".xml");

                XmlFileWriter.WriteGlobalModelFile(componentDefinitionPath, templateFilename, "TelbeRen.ConformanceTestsPlugInFramework.TestModel.TestModuleAbstractionLayer");
                // The last argument is true when the configure model is not in compliance mode.
                XmlFileWriter.WriteModelFile(globalModelPath, templateFilename, procedureProperties, "TelbeRen.ConformanceTestsPlugInFramework.TestModel.HardwareDrivers.TestHardwareDriver", !m_ConfigureModel.ComplianceMode);
            }

            string firstChildName = null;

            // Only procedures whose name lacks "Setup Procedure" get a child model.
            for (int i = 0; i < m_ProceduresIDs.Length; i++)
            {
                VFProcedure procedure = m_VFRemote.GetProcedure(m_ProceduresIDs[i]);
                //-- Do not add SetupProcedure into the CTSs
                if (!procedure.Name.Contains("Setup Procedure"))
                {
                    TestModel.TestModel child = (TestModel.TestModel)this.m_TestModelType.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });

                    // The group name is the name of the procedure's grandparent, reached through a
                    // VFLinkableListItem parent.
                    string groupName = ((VFObject)((VFLinkableListItem)procedure.Parent).Parent).Name;
                    result.Append(child.Initialize(this.Environment, m_ProceduresNames[i], groupName, this, this.IdName, cs));
                    base.ChildModels.Add(m_ProceduresNames[i], child);
                    if (firstChildName == null)
                    {
                        firstChildName = m_ProceduresNames[i];
                    }
                }
            }

            // Selects the first child model to display in Configuration Panel
            IPluginChildModel pcm1;
            // The first child created is selected; if none was created, the thrown exception is
            // caught by DoConfigure and becomes an error state.
            if (firstChildName != null && base.ChildModels.TryGetValue(firstChildName, out pcm1))
            {
                SelectedChildModel = pcm1;
            }
            else
            {
                //--- The frst procedure as ChildModel could not be added so the details panel is not available!
                throw new Exception("Failed to get the first Child Model!");
            }

            if (SetVfRemoteView != null)
            {
                SetVfRemoteView(this, null);
            }

            return result;
        }

        void vfRemote_LogEntryChanged(TelbeRen.ValiFrame.Log2.VFLogEntry logEntry)
        {
            // Critical and Exception entries are logged and shown as the step message. Internal
            // goes to debug and Warning to warning. Info entries are kept only if they contain
            // "Step", trimmed to start there, e.g. "Proc 3: Step 2 of 5" becomes "Step 2 of 5".
            // Other severities are ignored.
            switch (logEntry.Severity)
            {
                case ValiFrame.Log2.VFLogSeverityTypeE.Critical:
                    this.Logger.Error(
                        new ExecutionState(-300, 59000, logEntry.Text)
                        );
                    RaiseStepMessageChanged("", logEntry.Text);
                    break;
                case ValiFrame.Log2.VFLogSeverityTypeE.Exception:
                    var vfException = new Exception(logEntry.Text);
                    this.Logger.Exception(
                        vfException,
                        false
                        );
                    RaiseStepMessageChanged("", logEntry.Text);
                    break;
                case ValiFrame.Log2.VFLogSeverityTypeE.Internal:
                    this.Logger.Debug(logEntry.Text);
                    break;
                case ValiFrame.Log2.VFLogSeverityTypeE.Info:
                    int index = logEntry.Text.IndexOf("Step");
                    if (index != -1)
                    {
                        string modText = logEntry.Text.Remove(0, index);
                        RaiseStepMessageChanged("", modText);
                        this.Logger.Info(modText);
                    }
                    break;
                case ValiFrame.Log2.VFLogSeverityTypeE.Warning:
                    this.Logger.Warning(logEntry.Text);
                    break;
            }
        }

        /// <summary>
        /// Called at the end of Initialize, after the configure model exists.
        /// </summary>
        public abstract void LoadSavedSettings();
        /// <summary>
        /// Returning true lets DoConfigure continue to product configuration.
        /// </summary>
        protected abstract bool SaveAndLoadSettings();
        protected abstract HashSet<string> GetRequiredLicenses();
        protected abstract bool AreRequiredLicensesAvailable(HashSet<string> availableOptions);
        protected abstract string GetRequiredPlugInKind();
        protected abstract string GetRequiredPlugInName();

        /// <summary>
        /// Initial and maximum count of 1 allows one holder at a time across all instances.
        /// </summary>
        private static System.Threading.SemaphoreSlim s_Lock = new System.Threading.SemaphoreSlim(1,1);
    }
}
