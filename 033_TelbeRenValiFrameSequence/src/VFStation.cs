using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Sequence
{
    /// <summary>
    /// Class that describes a test station. Several test stations can be handled by <see cref="VFSequencer"/>.
    /// </summary>
    public class VFStation : VFSequenceTargetComponentClass, TelbeRen.ValiFrame.Base.IVFTemperatureAndHumidityProvider, System.IDisposable
    {
        #region IDisposable Members

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #endregion

        #region /* P R O P E R T I E S */

        /// <summary>
        /// Name used when no connection is chosen.
        /// </summary>
        public const string NOCONNECTION = "No Connection";

        /// <summary>
        /// The plug in mode flag.
        /// </summary>
        protected bool m_PlugInMode;

        /// <summary>
        /// The plug in environment.
        /// </summary>
        protected object m_PlugInEnvironment;

        /// <summary>
        /// The plug in main view.
        /// </summary>
        protected object m_PlugInMainView;

        /// <summary>
        /// The configuration panel of the station.
        /// </summary>
        protected IConfigurationPanel m_ConfigurationPanel;

        /// <summary>
        /// Gets/sets the plug in mode flag.
        /// </summary>
        /// <value>True if plug in mode is enabled.</value>
        public bool PlugInMode
        {
            get { return m_PlugInMode; }
            set
            {
                m_PlugInMode = value;
            }
        }

        /// <summary>
        /// Gets/sets the station version.
        /// </summary>
        /// <value>The station version.</value>
        public string Configuration
        {
            get { return m_StationConfiguration.Value; }
            set
            {
                // Changing the configuration rebuilds the in-use instrument list straight away, so
                // the list never refers to an outdated configuration.
                m_StationConfiguration.Value = value;
                UpdateInstrumentInUseList();
            }
        }

        /// <summary>
        /// Gets the configuration panel of the station.
        /// </summary>
        /// <value>The configuration panel of the station.</value>
        public IConfigurationPanel ConfigurationPanel
        {
            get { return m_ConfigurationPanel; }
        }

        /// <summary>
        /// Gets/sets the flag if all instruments shall be shown or if only used instruments shall be shown.
        /// </summary>
        /// <value>True if all instruments shall be shown.</value>
        public bool ShowAllInstruments
        {
            get { return m_ShowAllInstruments.Value; }
            set { m_ShowAllInstruments.Value = value; }
        }

        /// <summary>
        /// The connection chooen for the test.
        /// </summary>
        /// <value>The connection name.</value>
        public string ActiveConnection
        {
            // Throws a NullReferenceException until a connection has been set, because the active
            // connection starts out null.
            get { return m_ActiveConnection.Name; }
        }

        /// <summary>
        /// Gets/sets the for creation of <see cref="IVFGraphTableViewer"/> instances.
        /// </summary>
        /// <value>The viewer component class.</value>
        public IVFGraphTableViewerFactory ViewerFactory
        {
            get { return m_ViewerFactory; }
            set { m_ViewerFactory = value; }
        }
        /// <summary>
        /// True if graphs and tables should be created, false otherwise.
        /// </summary>
        /// <value>True, if graphs and tables shiuld be created.</value>
        private bool UseGraphics
        {
            get
            {
                return m_UseGraphics.Value;
            }
        }
        /// <summary>
        /// True for asynchronous creation of graph tables, false for synchronous creation.
        /// </summary>
        /// <value>True for asynchronous creation of graph tables, false for synchronous creation.</value>
        private bool AsynchronousGraphics
        {
            get
            {
                return m_AsynchronousGraphics.Value;
            }
        }
        /// <summary>
        /// Gets the instrument manager.
        /// </summary>
        /// <value>The instrument manager.</value>
        public virtual VFInstrumentManager InstrumentManager
        {
            get { return m_InstrumentManager; }
        }
        /// <summary>
        /// Gets the calibration data manager.
        /// </summary>
        /// <value>The calibration data manager.</value>
        public CalData CalData
        {
            get { return m_CalData; }
        }
        /// <summary>
        /// Gets/sets the flag for activation of Climate Chamber.
        /// </summary>
        /// <value>The Climate Chamber activation flag.</value>
        public bool AutomaticConditionControl
        {
            get { return m_AutomaticConditionControl; }
            set { m_AutomaticConditionControl = value; }
        }
        /// <summary>
        /// Gets the type of the sequence target.
        /// </summary>
        /// <value>The type of the sequence target.</value>
        public override string SequenceTargetType
        {
            // Fixed type name that distinguishes this target from other sequence target kinds.
            get { return "Station"; }
        }
        /// <summary>
        /// Gets the families associated with this station.
        /// </summary>
        /// <value>The families.</value>
        public VFBidirectionalLinkedList Families
        {
            // The families are this component's child list; there is no separate storage for them.
            get { return m_Children; }
        }
        /// <summary>
        /// Gets/sets the current family index.
        /// </summary>
        /// <value>The index of the currently handled family.</value>
        public int CurrentFamilyIndex
        {
            get { return m_CurrentFamilyIndex; }
            set { m_CurrentFamilyIndex = value; }
        }

        /// <summary>
        /// Gets/sets the flag for activation of Automatic Mode.
        /// </summary>
        /// <value>The Automatic Mode activation flag.</value>
        public virtual bool Automatic
        {
            get { return m_Automatic; }
            set { m_Automatic = value; }
        }
        /// <summary>
        /// Gets/sets the current user name.
        /// </summary>
        /// <value>User Name.</value>
        public virtual string UserName
        {
            get { return m_UserName.Value; }
            set { m_UserName.Value = value; }
        }
        /// <summary>
        /// Gets/sets the current label.
        /// </summary>
        /// <value>User Label.</value>
        public virtual string UserLabel
        {
            get { return m_UserLabel.Value; }
            set { m_UserLabel.Value = value; }
        }
        /// <summary>
        /// Gets/sets the VF_USER_PARAMETER.
        /// </summary>
        /// <value>VF_USER_PARAMETER.</value>
        public virtual VFString[] UserParameter
        {
            get { return m_UserParameter; }
            set { m_UserParameter = value; }
        }
        /// <summary>
        /// Gets/sets the station ID.
        /// </summary>
        /// <value>Station ID.</value>
        public virtual int StationID
        {
            get { return m_StationID.Value; }
            set { m_StationID.Value = value; }
        }
        /// <summary>
        /// Gets/sets the station name.
        /// </summary>
        /// <value>Station name.</value>
        public virtual string StationName
        {
            get { return m_StationName.Value; }
            set { m_StationName.Value = value; }
        }
        /// <summary>
        /// Gets/sets the viewer dll name.
        /// </summary>
        /// <value>Viewer dll name.</value>
        public VFString ViewerDll
        {
            get { return m_ViewerDll; }
            set { m_ViewerDll = value; }
        }

        /// <summary>
        /// Gets/sets the product dll name.
        /// </summary>
        /// <value>Product dll name.</value>
        public virtual string ProductDll
        {
            get { return m_ProductDll.Value; }
            set { m_ProductDll.Value = value; }
        }

        /// <summary>
        /// Gets/sets the software version name.
        /// </summary>
        /// <value>Software version.</value>
        public string SoftwareVersion
        {
            get { return m_SoftwareVersion.Value; }
            set
            {
                m_SoftwareVersion.Value = value;
            }
        }
        #endregion /* P R O P E R T I E S */

        #region /* I N T E R N A L   M E M B E R S */

        /// <summary>
        /// Defaults to false, so only the instruments in use appear until the user turns this on.
        /// </summary>
        private VFBoolean m_ShowAllInstruments = new VFBoolean("Show All Instruments", false);

        /// <summary>
        /// TRUE: Use graph/table viewer; FALSE: don't use graph/table viewer
        /// </summary>
        private VFBoolean m_UseGraphics = new VFBoolean("Use Graphics", true);
        /// <summary>
        /// TRUE: Asynchronous graph handling; FALSE: Synchronous graph handling
        /// </summary>
        private VFBoolean m_AsynchronousGraphics = new VFBoolean("Asynchronous Graphics", false);
        /// <summary>
        /// Instrument manager.
        /// </summary>
        private VFInstrumentManager m_InstrumentManager = new VFInstrumentManager();
        /// <summary>
        /// Manager for calibration data.
        /// </summary>
        private CalData m_CalData = new CalData();
        /// <summary>
        /// Name of the current user.
        /// </summary>
        private TelbeRen.ValiFrame.Base.VFString m_UserName = new VFString("User Name", "Unknown User");
        /// <summary>
        /// Label of the current user.
        /// </summary>
        private TelbeRen.ValiFrame.Base.VFString m_UserLabel = new VFString("User Label", "");
        /// <summary>
        /// Id of the station.
        /// </summary>
        private TelbeRen.ValiFrame.Base.VFInteger m_StationID = new VFInteger("Station ID", 0);

        /// <summary>
        /// Name of the station.
        /// </summary>
        private TelbeRen.ValiFrame.Base.VFString m_StationName = new VFString("Station Name", "Unknown");

        /// <summary>
        /// Configuration of the station.
        /// </summary>
        protected TelbeRen.ValiFrame.Base.VFString m_StationConfiguration = new VFString("System Configuration", "Unknown");

        /// <summary>
        /// Dll name for viewer class.
        /// </summary>
        private TelbeRen.ValiFrame.Base.VFString m_ViewerDll = new VFString("ViewerDll", "VFExcelGraphTableViewer.dll");

        /// <summary>
        /// Flag that tells if the station has been initialized at least once in its live cycle.
        /// </summary>
        protected bool m_FirstStationInit = true;

        /// <summary>
        /// Dll name for product class.
        /// </summary>
        private TelbeRen.ValiFrame.Base.VFString m_ProductDll = new VFString("Product Dll Name", "Unknown");

        /// <summary>
        /// Software Version for product.
        /// </summary>
        private TelbeRen.ValiFrame.Base.VFString m_SoftwareVersion = new VFString("Software Version", "Unknown");

        /// <summary>
        /// Connection setups which where loaded or created during test of product.
        /// </summary>
        protected System.Collections.Generic.List<VFConnectionSetup> m_Connections;
        /// <summary>
        /// Chosen connection from configuration window of each test
        /// </summary>
        protected VFConnectionSetup m_ActiveConnection;

        /// <summary>
        /// Provides the connection setup for the given link
        /// </summary>
        protected IVFConnectionProvider m_ConnectionProvider;

        /// <summary>
        /// The component class for creation of <see cref="IVFGraphTableViewer"/> instances.
        /// </summary>
        private IVFGraphTableViewerFactory m_ViewerFactory;
        /// <summary>
        /// Component to load graph table viewer factory
        /// </summary>
        private TelbeRen.ValiFrame.Base.VFComponent m_ComponentGraphTableViewerFactory;
        /// <summary>
        /// Flag for activation of Climate Chamber
        /// </summary>
        private bool m_AutomaticConditionControl = false;
        /// <summary>
        /// Instance of Climate Chamber
        /// </summary>
        protected IVFEnvironmentalControl m_ClimateChamber;

        /// <summary>
        /// Index of last handled family.
        /// </summary>
        private int m_CurrentFamilyIndex = 0;
        /// <summary>
        /// Flag for Automatic Mode activation
        /// </summary>
        private bool m_Automatic = false;
        /// <summary>
        /// VF_USER_PARAMETER.
        /// </summary>
        private TelbeRen.ValiFrame.Base.VFString[] m_UserParameter = null;

        #endregion /* I N T E R N A L   M E M B E R S */

        #region /* C O N S T R U C T I O N / D E S T R U C T I O N */

        /// <summary>
        /// Constructor.
        /// </summary>
        public VFStation(string name)
            : base(name)
        {
            // Software version is added directly to the component, while the other values go into
            // Properties; the two collections are kept apart on purpose.
            Add(m_SoftwareVersion);
            Properties.Add(m_StationName);
            Properties.Add(m_UserName);
            Properties.Add(m_UserLabel);
            // Must be set before OnCreate, because OnCreate builds the registry keys for the
            // station ID and instruments from this parent key.
            RegistryParentKey = "Stations";

            // Takes effect only after a restart, because the viewer factory is loaded once, in
            // OnCreate.
            m_UseGraphics.Description = "\"True\": Use graph/table viewer; \"False\": Do not use graph/table viewer\n" + "This feature becomes active after the next ValiFrame start";
            Properties.Add(m_UseGraphics);
            m_AsynchronousGraphics.Description = "\"True\": Asynchronous graph handling; \"False\": Synchronous graph handling\n" + "This feature becomes active after the next ValiFrame start";
            Properties.Add(m_AsynchronousGraphics);
            m_ShowAllInstruments.Description = "\"True\": All instruments will be shown in the configuration dialog; \"False\": Only the used instruments will be shown.";
            Properties.Add(m_ShowAllInstruments);
            Properties.Add(m_StationConfiguration);
        }

        #endregion /* C O N S T R U C T I O N / D E S T R U C T I O N */
        #region /* I N T E R F A C E   M E T H O D S */

        /// <summary>
        /// Creates this object.
        /// </summary>
        /// <returns>True if no serious error occurred.</returns>
        public override bool OnCreate()
        {
            // Stops at once if the base creation fails, so nothing is logged or loaded for a
            // component that was only partly created.
            if (!base.OnCreate())
            {
                return false;
            }

            // Log Hardware- and Feature-Information
            this.Log(VFLogSeverityTypeE.Info, "Hardware information: \"" + VFFeatureManager.Instance.HardwareInfo + "\"");

            // Licence file details are skipped in plug-in mode; hardware, feature and demo details
            // are still logged.
            if (!PlugInMode)
            {
                this.Log(VFLogSeverityTypeE.Info, "License file name: \"" + VFFeatureManager.Instance.FileName + "\"");
                this.Log(VFLogSeverityTypeE.Info, "License is valid: " + (VFFeatureManager.Instance.LicenseValid ? "yes" : "no"));
            }

            System.Text.StringBuilder StringBuilder = new System.Text.StringBuilder();
            // Feature names are joined with ", ", for example "A, B, C"; an empty list is logged
            // as "none" instead of an empty string.
            string[] Features = VFFeatureManager.Instance.GetFeatures();
            if (Features.Length == 0)
                this.Log(VFLogSeverityTypeE.Info, "Installed features: none");
            else
            {
                foreach (string feature in Features)
                {
                    if (StringBuilder.Length > 0)
                        StringBuilder.Append(", ");
                    StringBuilder.Append(feature);
                }
                this.Log(VFLogSeverityTypeE.Info, "Installed features: " + StringBuilder.ToString());
            }

            this.Log(VFLogSeverityTypeE.Info, "Demo mode: " + (VFFeatureManager.Instance.DemoMode ? "yes" : "no"));
            this.Log(VFLogSeverityTypeE.Info, "Demo days left: " + VFFeatureManager.Instance.DemoDaysLeft);

            this.Log(VFLogSeverityTypeE.Info, "User programming hardware information: \"" + VFFeatureManager.Instance.HardwareInfoUP + "\"");
            this.Log(VFLogSeverityTypeE.Info, "User programming license file name: \"" + VFFeatureManager.Instance.FileNameUP + "\"");

            // One instance property needed by all stations
            string Key = this.RegistryParentKey + "\\" + this.Name + "\\Properties";
            // The station ID is read from "<RegistryParentKey>\<Name>\Properties"; if it cannot be
            // loaded, creation fails before any instruments or viewer are touched.
            if (!m_StationID.Load(Key))
            {
                return false;
            }

            // The viewer factory is loaded before the instrument manager starts, so a viewer
            // failure only logs and never stops creation.
            m_CalData.LoadCalTables();
            LoadGraphTableViewerFactory();

            if (!m_InstrumentManager.OnCreate())
            {
                this.Log(VFLogSeverityTypeE.Critical, "Could not initialize instrument manager");
                return false;
            }
            // Plug-in mode is passed on only after the instrument manager's OnCreate, so that call
            // runs with the manager's own default setting.
            m_InstrumentManager.PlugInMode = m_PlugInMode;
            // Connect loads the instruments from the registry path built from the station name,
            // which is set by now.
            if (!Connect())
                return false;
            
            string workspacePath = TelbeRen.ValiFrame.Base.VFDirectories.GetDirectory("Root");
            string climateChamberFile = workspacePath + @"\ClimateChamberProfile.txt";

            // Climate Chamber Check
            if (File.Exists(climateChamberFile))
            {
                // The profile file only ever turns condition control on; if the file is missing,
                // the flag is left as it was rather than reset.
                m_AutomaticConditionControl = true;
            }

            // The chamber is reset and its user label copied only when a derived class has
            // supplied one; this base class never assigns it.
            if (m_ClimateChamber != null)
            {
                m_ClimateChamber.SetToDefault();
                UserLabel = m_ClimateChamber.UserLabel;
            }

            return true;
        }

        /// <summary>
        /// Closes this station.
        /// </summary>
        public void OnStationClose(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Closes this station.
        /// </summary>
        /// <returns>True if no serious error occurred.</returns>
        protected virtual bool Close()
        {
            // Instruments are disconnected first; if that fails, the viewer factory is left open.
            if (!InstrumentManager.DisconnectInstruments())
            {
                this.Log(VFLogSeverityTypeE.Critical, "Could not close instruments");
                return false;
            }

            if (m_ViewerFactory != null)
            {
                // Will also close Excel in case we have a Excel
                // viewer factory. If we don't do this, Excel 
                // remains running on the desktop until we finally
                // close ValiFrame.
                if (!m_ViewerFactory.Close())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Finalizes this station object.
        /// Method <see cref="VFStation.FinalizeStation"/> can be used to perform final clean up
        /// operation regarding this station if needed.
        /// </summary>
        /// <returns>True if no serious error occurred.</returns>
        public virtual bool FinalizeStation()
        {
            if (m_ViewerFactory != null)
            {
                // Will also close Excel in case we have a Excel
                // viewer factory. If we don't do this, Excel 
                // remains running on the desktop until we finally
                // close ValiFrame.
                if (!m_ViewerFactory.Close())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the the plug in environment.
        /// </summary>
        /// <param name="plugInEnvironment">The plugIn environment.</param>
        public virtual void SetPlugInEnvironment(object plugInEnvironment)
        {
            m_PlugInEnvironment = plugInEnvironment;
        }
        /// <summary>
        /// Sets the plug in view.
        /// </summary>
        /// <param name="mainView">The main view.</param>
        public void SetPlugInView(System.Object mainView)
        {
            m_PlugInMainView = mainView;
            if (m_PlugInMode)
            {
                IVFPlugInGraphViewer PGV = m_ViewerFactory as IVFPlugInGraphViewer;
                if (PGV != null)
                {
                    PGV.SetMainView(m_PlugInMainView);
                }
            }
        }
        /// <summary>
        /// Sets the active connection.
        /// </summary>
        /// <param name="connection">Name of the connection.</param>
        /// <returns>The <see cref="VFConnectionSetup"/> object which has been set as active connection.</returns>
        public virtual VFConnectionSetup SetActiveConnection(string connection)
        {
            // Choosing "No Connection" makes an empty placeholder of that name the active
            // connection, and always returns null.
            if (connection == NOCONNECTION)
            {
                if ((m_ActiveConnection == null) || (m_ActiveConnection.PureName != connection))
                {
                    m_ActiveConnection = new VFConnectionSetup(connection, "", "");
                }
                return null;
            }
            else if ((m_ActiveConnection == null) || (m_ActiveConnection.PureName != connection))
            {
                m_ActiveConnection = GetConnection(connection);
                return m_ActiveConnection;
            }

            return null;
        }
        /// <summary>
        /// Gets the connection with the given setup description
        /// </summary>
        /// <param name="connection">The connection name</param>
        /// <returns>The <see cref="VFConnectionSetup"/> object which corresponds to the passed connection name.</returns>
        public virtual VFConnectionSetup GetConnection(string connection)
        {
            // An empty name or "No Connection" returns a new default setup that is not stored in
            // the list.
            if (String.IsNullOrEmpty(connection) || connection == NOCONNECTION)
            {
                return new VFConnectionSetup();
            }
            if (m_Connections == null)
            {
                m_Connections = new System.Collections.Generic.List<VFConnectionSetup>();
            }
            else
            {
                // already created, return it
                foreach (VFConnectionSetup c in m_Connections)
                {
                    // Lookup uses PureName, while AddConnection checks for duplicates by Name; the
                    // two can differ.
                    if (c.PureName == connection)
                    {
                        return c;
                    }
                }
            }

            VFConnectionSetup NewConnection = null;
            try
            {
                if (m_ConnectionProvider != null)
                {
                    // Without a provider, NewConnection stays null and the placeholder below is
                    // returned.
                    NewConnection = m_ConnectionProvider.CreateConnectionSetup(connection);
                }
            }
            catch (Exception ex)
            {
                this.Log(VFLogSeverityTypeE.Warning, "Could not create new connection object for " + connection + ". Caught exception: " + ex.Message);
            }

            // A provider result is cached only if its description is set and is not the "not
            // found" text, so failed lookups are never stored and are tried again next time.
            if (NewConnection != null && NewConnection.Description != null && !NewConnection.Description.StartsWith("Connection description text and image not found"))
            {
                AddConnection(NewConnection);
                return NewConnection;
            }
            else
            {
                // The placeholder is not added to the list, so each call for a missing connection
                // builds a new object.
                return new VFConnectionSetup(connection, "Connection description text and image not found for current configuration (" + connection + ").\\par Please report this bug to TelbeRen!", "");
            }
        }
        /// <summary>
        /// Adds a new connection object
        /// </summary>
        /// <param name="connection">Connection to add</param>
        public void AddConnection(VFConnectionSetup connection)
        {
            if (m_Connections == null)
            {
                m_Connections = new System.Collections.Generic.List<VFConnectionSetup>();
            }
            for (int i = 0; i < m_Connections.Count; i++)
            {
                // look in list of connections which where laoded at station or created during test of station
                if (m_Connections[i].Name == connection.Name)
                {
                    // if description of the new connection is different then of the existing, but connection name is the same then throw exception
                    if (m_Connections[i].Description.Equals(connection.Description) && m_Connections[i].ImageName.Equals(connection.ImageName))
                    {
                        return;
                    }
                    else
                    {
                        throw new Exception("Connection Name already in use. Please choose another name.");
                    }
                }
            }
            m_Connections.Add(connection);
        }
        /// <summary>
        /// Loads the graph/table viewer.
        /// </summary>
        private void LoadGraphTableViewerFactory()
        {
            // With graphics turned off the factory stays null, and Close and FinalizeStation then
            // skip the viewer.
            if (!UseGraphics)
            {
                return;
            }

            VFComponentLoader Loader = new VFComponentLoader();

            this.Log(VFLogSeverityTypeE.Info, "Graph/Table Viewer Loading Process");
            // Test if we shall use Excel viewer but don't have MS Excel installed. In 
            // that case use HTML viewer.
            if (m_ViewerDll.Value == "VFExcelGraphTableViewer.dll")
            {
                // A null type for this ProgID means Excel is not registered on the machine; Mono,
                // which has no COM activation, throws instead.
                Type ExcelType = null;
                try
                {
                    ExcelType = Type.GetTypeFromProgID("Excel.Application");
                }
                catch (NotImplementedException)
                {
                }
                if (ExcelType == null)
                {
                    // MS Excel is not installed: Switch to HTML viewer
                    this.Log(VFLogSeverityTypeE.Warning, "Excel is not installed on the computer! The HTML viewer will be used to show the reports!");
                    // The fallback is written into the stored setting, so the HTML viewer name
                    // also replaces the Excel name in the persisted value.
                    m_ViewerDll.Value = "VFHtmlGraphTableViewer.dll";
                }
            }

            if (!Loader.Load(m_ViewerDll.Value, out m_ComponentGraphTableViewerFactory))
            {
                this.Log(VFLogSeverityTypeE.Critical, "Could not load graph table viewer assembly \"{0}\"", m_ViewerDll.Value);
                // A failed load leaves the viewer factory null; this is logged, but creation still
                // goes on.
                return;
            }
            IVFComponentClass GraphTableViewerComponentClass;
            m_ComponentGraphTableViewerFactory.CreateInstance(out GraphTableViewerComponentClass);

            // A component that does not implement the factory interface leaves the factory null
            // without any log entry.
            m_ViewerFactory = GraphTableViewerComponentClass as IVFGraphTableViewerFactory;

            if (!AsynchronousGraphics)
            {
                return;
            }
            if (m_ViewerFactory == null)
            {
                return;
            }
            // In asynchronous mode the loaded factory is wrapped, so callers always see the
            // wrapper and never the inner factory.
            m_ViewerFactory = new VFGraphTableViewerFactoryManager(m_ViewerFactory);
        }

        /// <summary>
        /// Creates a new graph/table viewer factory.
        /// </summary>
        /// <returns>New viewer factory.</returns>
        public IVFGraphTableViewerFactory CreateViewerFactory()
        {
            IVFComponentClass ComponentClass = null;
            // If the viewer assembly was never loaded, this method returns null.
            if (m_ComponentGraphTableViewerFactory != null)
            {
                m_ComponentGraphTableViewerFactory.CreateInstance(out ComponentClass);
            }
            // The main view is handed over only if SetPlugInView has already run; otherwise the
            // new viewer gets null.
            if (m_PlugInMode)
            {
                IVFPlugInGraphViewer PlugInGraphViewer = ComponentClass as IVFPlugInGraphViewer;
                if (PlugInGraphViewer != null)
                {
                    PlugInGraphViewer.SetMainView(m_PlugInMainView);
                }
            }
            return ComponentClass as IVFGraphTableViewerFactory;
        }

        /// <summary>
        /// Shows the station view.
        /// </summary>
        public virtual void Show()
        {
        }

        /// <summary>
        /// Hides the station view.
        /// </summary>
        public virtual void Hide()
        {
        }

        /// <summary>
        /// Updates the list of instruments being in use.
        /// </summary>
        /// <returns>True if the list was updated correctly.</returns>
        public virtual bool UpdateInstrumentInUseList()
        {
            // Clears first and then adds every instrument the manager knows, so the in-use list
            // becomes the full instrument list.
            m_InstrumentManager.ClearInstrumentInUseList();

            foreach (IVFInstrument instrument in m_InstrumentManager.InstrumentList)
            {
                m_InstrumentManager.AddInstrumentInUse(instrument);
            }

            return true;
        }

        /// <summary>
        /// Updates the TebmperarureAndHumidity of the Climate Chamber
        /// </summary>
        /// <returns>True if the list was updated correctly.</returns>
        public virtual bool UpdateTemperatureAndHumidity()
        {
            if (m_ClimateChamber != null)
            {
                string[] parameterValues = m_ClimateChamber.GetParameterValues();
                string[] parameterNames = m_ClimateChamber.GetParameterList();
                // The names list fixes the array size; if the chamber returns fewer values than
                // names, indexing below throws.
                m_UserParameter = new VFString[parameterNames.Length];
                for(int i = 0; i < parameterNames.Length; i++)
                {
                    m_UserParameter[i] = new VFString(parameterNames[i], parameterValues[i]);
                }
                this.Log("Updating Parameters");
                
            }
            return true;
        }

        /// <summary>
        /// Subscribes the station event handlers.
        /// </summary>
        public void SubscribeStationEventHandlers()
        {
            // Each call adds one more handler; OnComplete removes only one, so calling this twice
            // initialises the chamber twice on every start.
            VFSequenceTarget.Sequencer.Start += Sequencer_Start;
        }

        private void Sequencer_Start(object sender, VFSequenceEventArgs e)
        {
            if (m_ClimateChamber != null)
            {
                m_ClimateChamber.Init();
            }
        }
        internal protected override bool OnInit(VFSequenceStepInfo stepInfo)
        {
            if (!base.OnInit(stepInfo))
            {
                return false;
            }

            this.Log(VFLogSeverityTypeE.Info, "Station Init");

            if (!Init())
            {
                this.Log(VFLogSeverityTypeE.Critical, "Init of station failed");
                return false;
            }

            return true;
        }

        internal protected override bool OnCleanUp(VFSequenceStepInfo stepInfo)
        {
            if (!base.OnCleanUp(stepInfo))
            {
                return false;
            }

            this.Log(VFLogSeverityTypeE.Info, "Station Cleanup");

            // The flag means the sequence completed, so it is the inverse of an abort being in
            // progress.
            if (!CleanUp(!stepInfo.AbortInProgress))
            {
                this.Log(VFLogSeverityTypeE.Critical, "Cleanup of station failed");
                return false;
            }

            return true;
        }

        protected override bool CleanUp(bool sequenceComplete)
        {
            if (!base.CleanUp(sequenceComplete))
            {
                return false;
            }
            // Each time the chamber moves on to another setpoint, Repetitions is raised by one, so
            // the station runs once more for that value.
            if ((m_ClimateChamber != null) && (m_ClimateChamber.SetNextValue()))
            {
                Repetitions++;
            }

            return true;
        }

        internal protected override void OnComplete(VFSequenceStepInfo stepInfo)
        {
            base.OnComplete(stepInfo);
            // The current station is cleared and the handler removed at the end of a run, so a
            // later sequencer start does not touch this station.
            VFSequenceTarget.Sequencer.CurrentStation = null;
            VFSequenceTarget.Sequencer.Start -= Sequencer_Start;
        }

        /// <summary>
        /// Connects all instruments in use.
        /// </summary>
        /// <returns>True if all instruments were connected correctly.</returns>
        public bool Connect()
        {
            // prior this command was executed in the constructor, but some PlugIns had problems that this station has no name at that time
            this.Log(VFLogSeverityTypeE.Info, "Loading instruments");
            // Instruments are read from "<RegistryParentKey>\<Name>\Instruments", so the station
            // has to be named before this point.
            string Key = this.RegistryParentKey + "\\" + this.Name + "\\Instruments";
            if (!m_InstrumentManager.LoadInstruments(Key))
            {
                this.Log(VFLogSeverityTypeE.Critical, "Could not load instruments");
                return false;
            }


            // The in-use list is rebuilt after loading and before connecting, so only freshly
            // loaded instruments are connected.
            UpdateInstrumentInUseList();
            this.Log(VFLogSeverityTypeE.Info, "Connecting instruments");
            if (!m_InstrumentManager.ConnectInstruments())
            {
                this.Log(VFLogSeverityTypeE.Critical, "Could not connect instruments");
                return false;
            }

            return true;
        }

        #endregion
    }
}
