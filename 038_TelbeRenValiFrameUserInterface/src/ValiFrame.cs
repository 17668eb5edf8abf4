/*
 * Acts as the single entry point that starts up and drives the validation framework. Init reads
 * the settings, builds the sequencer, loads the station and family components through the
 * component loader, and links them together. After that, the start, abort and pause calls pass
 * through to the sequencer, and CheckInit reports the first missing piece. The station, family,
 * sequencer and tree view fields are the state that every other method works on, so Init must run
 * before them. The save and load methods write a product's configuration and results to two temp
 * files, and a project file is a zip that holds both.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using Ionic.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    public partial class ValiFrame : IDisposable
    {
        #region Singelton Support
        /// <summary>
        /// Holds the only instance; Instance creates it on first access and the private constructor
        /// keeps other code from making more.
        /// </summary>
        private static ValiFrame m_Me = null;
        #endregion

        #region Attribs

        // ValiFrame target objects
		private TelbeRen.ValiFrame.Sequence.VFStation		m_Station		= null;
        /// <summary>
        /// Set only near the end of a successful Init, after the family has loaded, so a failed
        /// load never leaves a half-built station here.
        /// </summary>
        private TelbeRen.ValiFrame.Sequence.VFFamily		m_Family		= null;
        /// <summary>
        /// Replaced by a new sequencer on every Init; the start, abort and pause methods return
        /// silently while it is still null.
        /// </summary>
        private TelbeRen.ValiFrame.Sequence.VFSequencer     m_Sequencer = null;
        /// <summary>
        /// Set through SetSequencTreeView; ConfigureProduct and LoadTestResults re-initialise it
        /// with Station when it is set.
        /// </summary>
        private TelbeRen.ValiFrame.Sequence.VFSequenceTreeView m_sequenceTreeView = null;
        /// <summary>
        /// Set by SetPlugInEnvironment. Init uses it to re-apply the plug-in dll names and to hand
        /// the environment to the station; CreateStation, CreateFamily and ConfigureProduct also
        /// read it.
        /// </summary>
        private bool m_PlugInMode = false;
        private Object m_PlugInEnvironment = null;

        // GUI handlers
        public event StatusChangedHandler StatusChanged;

        // Settings
        private bool[] m_parameters = new bool[5];
        /// <summary>
        /// Used only while StartParameter[1] is true; in that case it replaces the stored station
        /// dll name both in Init and in LoadStation.
        /// </summary>
        private string m_ExplicitStationDll = "";
        private String m_XmlSettingFilePath = "";

        #endregion

        #region Infra
        /// <summary>
        /// Loads the station and family component dlls by file name.
        /// </summary>
        VFComponentLoader m_loader = new VFComponentLoader();
        /// <summary>
        /// Its property list holds the settings below and is loaded from and saved under
        /// "Settings\Main", built from its name.
        /// </summary>
        VFComponentClass m_main = new VFComponentClass("Main");
        /// <summary>
        /// Defaults to empty. When no stored value names a loadable dll, LoadStation falls back to
        /// scanning the program folder for a station dll.
        /// </summary>
        VFString m_stationDllName = new VFString("Station Dll Name", "");
        /// <summary>
        /// Copied into the station in LoadStation; SetPlugInEnvironment overwrites it with the
        /// plug-in viewer.
        /// </summary>
        VFString m_ViewerDll = new VFString("ViewerDll", "VFExcelGraphTableViewer.dll");
        /// <summary>
        /// Not in the saved property list, so only its default or the plug-in name is ever used.
        /// </summary>
        VFString m_familyDllName = new VFString("Family Dll Name", "SerialBusFamily.dll");
        VFBoolean m_UseNewProtection = new VFBoolean("UseNewProtection", false);
        VFBoolean m_storeMemoryConsumption = new VFBoolean("Store Memory Consumption", false);
        VFBoolean m_storeTemperatureAndHumidity = new VFBoolean("Store Temperature and Humidity", false);
        /// <summary>
        /// Copied into the station's CalData when the station is loaded.
        /// </summary>
        VFBoolean m_SkipCalTableParameterChecks = new VFBoolean("Skip CalTable Parameter Checks", false);
        #endregion

        #region Construction / Destruction
        /// <summary>
        /// Private so that Instance is the only way to get an object.
        /// </summary>
        private ValiFrame()
        {
        }

        /// <summary>
        /// Runs Close, which sends the close notifications to the family and then to the station.
        /// </summary>
        ~ValiFrame()
        {
            Close();
        }

        /// <summary>
        /// Releases only the station; the family and sequencer are not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (m_Station != null)
            {
                m_Station.Dispose();
            }
        }
        #endregion

        #region Singelton
        /// <summary>
        /// Creates the instance lazily on the first get and returns the same object afterwards.
        /// </summary>
        public static ValiFrame Instance
        {
            get
            {
                if (m_Me == null)
                {
                    m_Me = new ValiFrame();
                }
                return m_Me;
            }
        }
        #endregion

        #region Configuration
        /// <summary>
        /// Loaded first in Init. When left empty, Init loads the station dll path as the settings
        /// file instead.
        /// </summary>
        public String XmlSettingFilePath
        {
            get
            {
                return m_XmlSettingFilePath;
            }
            set
            {
                m_XmlSettingFilePath = value;
            }
        }

        /// <summary>
        /// Also sets m_parameters[1], which switches Init and LoadStation to the explicit dll.
        /// Assigning StartParameter afterwards replaces the array and so drops this flag.
        /// </summary>
        public string ExplicitStationDll
        {
            set
            {
                m_ExplicitStationDll = value;
                m_parameters[1] = true;
            }
        }

        /// <summary>
        /// Returns the array itself, so changes to its elements take effect. Index 0 becomes the
        /// station's Automatic flag and index 1 selects the explicit station dll.
        /// </summary>
        public bool[] StartParameter
        {
            get
            {
                return m_parameters;
            }
            set
            {
                m_parameters = value;
            }
        }
        #endregion


        #region Public Methods of Interest

        // Query the ValiFrame object pointers after initialisation to work directly on your station and family object
        public TelbeRen.ValiFrame.Sequence.VFStation Station
        {
            get
            {
                return m_Station;
            }
        }

        public TelbeRen.ValiFrame.Sequence.VFFamily Family
        {
            get
            {
                return m_Family;
            }
        }

        public TelbeRen.ValiFrame.Sequence.VFSequencer Sequencer
        {
            get
            {
                return m_Sequencer;
            }
        }

        public TelbeRen.ValiFrame.Sequence.VFSequenceTreeView SequenceTreeView
        {
            get
            {
                return m_sequenceTreeView;
            }
        }

        /// <summary>
        /// Initialises the view with the station passed in, which need not be the current Station.
        /// </summary>
        public void SetSequencTreeView(TelbeRen.ValiFrame.Sequence.VFSequenceTreeView vFSequenceTreeView, TelbeRen.ValiFrame.Sequence.VFStation station)
        {
            m_sequenceTreeView = vFSequenceTreeView;
            m_sequenceTreeView.Init(station);
        }


        // Switch to the plug-in variants of the family and viewer dlls
        public void SetPlugInEnvironment(Object environment)
        {
            // Init calls this again after the stored properties are loaded. This way the plug-in
            // viewer name wins over a stored ViewerDll value.
            m_familyDllName.Value = "PlugInSerialBusFamily.dll";
            m_ViewerDll.Value = "PlugInGraphTableViewer.dll";

            m_PlugInMode = true;
            m_PlugInEnvironment = environment;
        }

        // Call this before you do anything
        // Here the station dll and the family dll are loaded
        public void Init()
        {
            // Disconnects the instruments of the station from an earlier Init before the new
            // station replaces it.
            if (m_Station != null && m_Station.InstrumentManager != null)
            {
                m_Station.InstrumentManager.DisconnectInstruments();
            }

            // The new objects are held in locals until both loads succeed; only then are they
            // copied into the fields.
            VFStation new_station = null;
            VFFamily new_family = null;

            // Any exception in this block is logged and ends Init, so the settings are not saved
            // and the station is not finalised.
            try
            {
                #region Settings_Initialisation
                // Load settings
                m_main.Properties.Clear();
                // The Main list is cleared on both sides of this first file load. That way it is
                // empty and has no parent key when the real properties are added below.
                m_main.Properties.RegistryParentKey = "Settings\\Main";
                VFComponent.SettingsMode = SettingsModeE.XmlDocument2;
                VFXml2Serializer.Instance.LoadSettingFile(m_XmlSettingFilePath);
                m_main.Properties.Clear();
                m_main.Properties.RegistryParentKey = "";

                // Set the ValiFrame version
                VFProductInformation.ValiFrameVersion = new VFVersion(VFProductInformation.ValiFrameVersion.MajorVersion,
                                                VFProductInformation.ValiFrameVersion.MinorVersion,
                                                m_main.GetBuildDateTime(),
                                                VFProductInformation.ValiFrameVersion.CustomVersionString);
                // The rebuilt version keeps the major, minor and custom parts and takes its build
                // part from the Main component's build time. It is then stored on the component
                // and in the shared version registry.
                m_main.SetVersion(VFProductInformation.ValiFrameVersion);
                VFVersions.GetInstance().ValiFrameVersion = m_main.GetVersion();

                // Only the splash screen is updated here; loading continues behind it.
                VFSplashScreen.Instance.SetProductVersion(VFProductInformation.ValiFrameVersion.VersionString);
                VFSplashScreen.Instance.SetProgramName("N5990A Test Automation Software Platform");

                InitDirectories();
                
                VFSplashScreen.Instance.SetStatusMessage(  "Cleaning Temp Folder" );
                // Runs before anything is written to Temp, so the log file and results created
                // later are not removed.
                VFTempFolderCleaner.GetInstance().CleanUpTempFolder();

                // Marks the station name for saving, so the name that Load or the explicit dll
                // sets below is written back at the end of Init.
                m_stationDllName.SaveProperty = true;

                // These six settings make up the whole Main list that is loaded and later saved.
                m_main.Properties.Add(m_stationDllName);
                m_main.Properties.Add(m_ViewerDll);
                m_main.Properties.Add(m_UseNewProtection);
                m_main.Properties.Add(m_storeMemoryConsumption);
                m_main.Properties.Add(m_storeTemperatureAndHumidity);
                m_main.Properties.Add(m_SkipCalTableParameterChecks);
               
                // In explicit mode the stored values are still loaded, but the station name is
                // then overwritten. For example, with ExplicitStationDll set to "XStation.dll" and
                // no settings path, "XStation.dll" is loaded as the settings file and saved as the
                // station name.
                if (StartParameter[1])
                {
                    m_main.Properties.Load("Settings\\" + m_main.Name);
                    m_stationDllName.Value = m_ExplicitStationDll;

                    if (m_XmlSettingFilePath == "")
                    {
                        VFXml2Serializer.Instance.LoadSettingFile(m_ExplicitStationDll);
                    }
                }
                else
                {
                    // Without an explicit dll, the stored station name decides which settings file
                    // to load when no settings path was given.
                    m_main.Properties.Load("Settings\\" + m_main.Name);

                    if (m_XmlSettingFilePath == "")
                    {
                        VFXml2Serializer.Instance.LoadSettingFile(m_stationDllName.Value);
                    }
                }

                #endregion

                // No installer lays out the data folder here: unless a setting names another one,
                // the folder of the ValiFrame assemblies (which holds the report templates) is the
                // Root folder, for the program and for a host that starts ValiFrame remotely.
                VFDirectories.SetDirectory("Root", VFDirectories.GetDirectory("Root", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)));

                // Runs after the settings are loaded, so the log file name comes from the final
                // station dll name.
                InitLogFileWriter();

                // Call the constructor for VFComponents
                m_main.OnCreate();

                #region Sequencer
                // Create sequencer
                CreateSequencer(out m_Sequencer);
                #endregion

                // Puts the plug-in dll names back after the properties above may have replaced the
                // viewer name.
                if (m_PlugInMode)
                {
                    SetPlugInEnvironment(m_PlugInEnvironment);
                }

                #region Station

                // Create station and family objects
                VFSplashScreen.Instance.SetStatusMessage(  "Loading Station" );
                // If no station can be loaded, new_station stays null; the next line then throws,
                // and the catch below logs it.
                LoadStation(out new_station);

                VFSplashScreen.Instance.SetStationName(new_station.Name);
                // Clears the old results kept under Temp\Results\<station name>\ for this station.
                VFTempFolderCleaner.GetInstance().CleanUpResults(VFDirectories.GetDirectory("Temp") + "\\Results\\" + new_station.Name + "\\");

                #endregion

                #region Family

                VFSplashScreen.Instance.SetStatusMessage(  "Loading Family" );
                // Uses m_familyDllName, which is either the default family or the plug-in family
                // chosen above.
                LoadFamily(out new_family);

                if (new_family == null)
                {
                    throw new Exception("Family could not be loaded");
                }

                // The station becomes current only now, after both components exist.
                m_Station = new_station;

                if (m_PlugInMode)
                {
                    // The station gets the plug-in environment before the family is added to it.
                    m_Station.SetPlugInEnvironment(m_PlugInEnvironment);
                }

                // Links the family to the station; Start then runs the station, and through it
                // this family.
                m_Station.Families.Add(new_family);

                m_Family  = new_family;

                #endregion

                #region Eventhandling

                // Register to the events generated by the sequencer
                m_Sequencer.StatusChanged += new VFSequencer.SequenceEventHandler(OnSequencerStatusChanged);

                #endregion

                #region versions

                // Adds the new sequencer's version to the shared version registry.
                VFVersions versions = VFVersions.GetInstance();
                versions.AddModuleVersion( m_Sequencer );

                #endregion

            }
            catch (Exception e)
            {
                // The previous m_Station and m_Family stay in place, because the assignments above
                // were not reached.
                VFLog2.Instance.Log(e);
                return;
            }

            // Saves to the same "Settings\Main" key that the properties were loaded from,
            // including the station name chosen above.
            m_main.Properties.Save("Settings\\" + m_main.Name);
            // Returns early only when the settings mode is XmlDocument and writing the settings
            // file fails. In that case FinalizeStation and the hiding of windows are skipped.
            if (!((VFComponent.SettingsMode != SettingsModeE.XmlDocument) || (VFPropertyOwner.SaveSettingsFile())))
            {
                // Init set the mode to XmlDocument2 at the start. The first condition is therefore
                // true, and this return is reached only if something switched the mode to
                // XmlDocument in between.
                return;
            }

            if (new_station != null)
            {
                new_station.FinalizeStation();//Der Stationseitige Code für Stationsstart
            }
            // Closes any message and progress windows left open during start-up.
            VFMessageWindow.HideAll();
            VFProgressBar.HideAll();
        }
        #region Eventhandling

        /// <summary>
        /// Turns a sequencer event into one line of status text and raises StatusChanged with the
        /// original sender. For a station target with change type Start, the text is the target
        /// type followed by "Start", without the station name. With no target, only the change type
        /// is sent.
        /// </summary>
        private void OnSequencerStatusChanged(object sender,VFSequenceEventArgs e)
        {
            // Stays empty when the event has no target, so the text then starts with the change
            // type.
            string info = "";
            if (e.Target != null)
            {
                // Family and subset changes are not forwarded to StatusChanged.
                if (e.Target is VFFamily || e.Target is VFProcedureSubset)
                {
                    return;
                }
                else
                {
                    info = e.Target.SequenceTargetType + " ";
                    if (!(e.Target is VFStation))
                    {
                        info += e.Target.Name + " ";
                    }
                }
            }
            // Underscores in the change type become spaces. An iteration reads like "<type> <name>
            // Start Iteration 3", and the station's own name is left out.
            info += e.ChangeType.ToString().Replace('_',' ');

            // Only iteration starts and steps carry a counter; for example a Step event with
            // StepCount 4 ends in " Step 4".
            if (e.ChangeType == ChangeType.Start_Iteration )
            {
                info += " " + e.SequenceStepInfo.IterationCount;
            }

            if (e.ChangeType == ChangeType.Step)
            {
                info += " " + e.SequenceStepInfo.StepCount;
            }

            // Raised only when someone has subscribed.
            if ( StatusChanged != null )
            {
                StatusChanged( sender,info);
            }
        }

        #endregion

        #endregion

        #region Init
        private void InitDirectories()
        {
            string dir;

            dir = VFDirectories.GetDirectory("Root");
            dir = VFDirectories.GetDirectory("Temp");
        }

        // Init and start ValiFrame modules
        private void CreateSequencer(out VFSequencer sequencer)
        {
            // OnCreate runs right after construction so the sequencer is ready before Init
            // registers its events and version.
            sequencer = new VFSequencer();

            // Call the constructor for that component
            sequencer.OnCreate();
        }

        /// <summary>
        /// Returns a null station when the loader fails. In explicit mode only ExplicitStationDll
        /// is tried. Otherwise TryLoad tries the stored name, and if that fails the first
        /// "*Station.dll" in the folder of the executing assembly is loaded.
        /// </summary>
        private void LoadStation(out VFStation station)
        {
            station = null;

            VFLog2.Instance.Log( VFLogSeverityTypeE.Info, "Station Loading Process" );
            VFComponent stationComponent;

            if (StartParameter[1])
            {
                if (!m_loader.Load(m_ExplicitStationDll, out stationComponent))
                {
                    return;
                }
            }
            else
            {
                if (!m_loader.TryLoad(m_stationDllName.Value, out stationComponent))
                {
                    string str = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName;
                    DirectoryInfo dir = new DirectoryInfo(str);
                    // The folder searched is the one that holds the executing assembly, not the
                    // current directory.
                    FileInfo[] info = dir.GetFiles("*Station.dll");
                    if (!m_loader.Load(info[0].Name, out stationComponent))
                    {
                        return;
                    }
                }
            }

            IVFComponentClass component;
            stationComponent.CreateInstance(out component);
            // The "as" cast gives null if the component does not create a VFStation.
            station = component as VFStation;

            // StartParameter[0] decides whether the station runs automatically.
            station.Automatic = StartParameter[0];

            // Marks the station with the framework version that Init built.
            station.SoftwareVersion = "ValiFrame " + VFProductInformation.ValiFrameVersion.VersionString;

            station.CalData.SkipCalTableParameterChecks = m_SkipCalTableParameterChecks.Value;
            station.ViewerDll.Value = m_ViewerDll.Value;
        }

        /// <summary>
        /// Returns a null family if the family dll cannot be loaded; Init treats that as a fatal
        /// error.
        /// </summary>
        private void LoadFamily(out VFFamily family)
        {
            family = null;

            // Logs through the Main component rather than straight to the log, as LoadStation
            // does.
            m_main.Log(VFLogSeverityTypeE.Info, "Family Loading Process");
            VFComponent familyComponent;
            if (!m_loader.Load(m_familyDllName.Value, out familyComponent))
            {
                return;
            }

            IVFComponentClass component;
            familyComponent.CreateInstance(out component);
            // The "as" cast gives null when the created component is not a VFFamily, which Init
            // also rejects.
            family = component as VFFamily;
        }

        // Initialze log file writer with an appropriate filename
        private string CreateLogFilename()
        {
            // Strips "Station.dll" from the name and adds a second-exact time stamp. For example
            // "ABCStation.dll" gives "ABC_<yyyy_MM_dd_HH_mm_ss>_Logfile.txt"; an empty station
            // name gives a name that starts with "_".
            return string.Format("{0}_{1}_{2}", m_stationDllName.StringValue.Replace("Station.dll", ""), DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss"), "Logfile.txt");
        }

        private void InitLogFileWriter()
        {
           string filename = CreateLogFilename();
            try
            {
                // The log file goes into the Temp directory. A failure to set it is logged as a
                // warning and does not stop Init.
                VFLog2.Instance.Filename = String.Format("{0}\\" + filename, VFDirectories.GetDirectory("Temp"));
            }
            catch (Exception e)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Could not create log file " + string.Format("{0}\\" + filename , VFDirectories.GetDirectory("Temp")) + "! Reason: " + e.Message);
            }
        }
        #endregion
        #region Start_Stop

        /// <summary>
        /// Does nothing before Init has created the sequencer.
        /// </summary>
        public void StartVirtualRun()
        {
            if(m_Sequencer == null)
            {
                return;
            }
            m_Sequencer.StartVirtualRun();
        }
        public void EndVirtualRun()
        {
            if(m_Sequencer == null)
            {
                return;
            }
            m_Sequencer.EndVirtualRun();
        }

        public bool VirtualRun
        {
            // Unlike the methods around it, this reads the sequencer without a null check, so it
            // needs Init to have run.
            get { return m_Sequencer.VirtualRun; }
        }

        // Start ValiFrame's sequencer
        public void Start()
        {
            if(m_Sequencer == null)
            {
                return;
            }

            // Publishes the sequencer through VFSequenceTarget's static property before the run
            // begins.
            VFSequenceTarget.Sequencer = m_Sequencer;

            // Subscribes the station's event handlers on every Start, just before the sequencer
            // begins with that station.
            m_Station.SubscribeStationEventHandlers();

            m_Sequencer.Begin(m_Station);
        }

        // Abort ValiFrame's sequence
        public void Abort()
        {
            if(m_Sequencer == null)
            {
                return;
            }
            // Only asks the sequencer to abort; the sequencer decides when the run actually stops.
            m_Sequencer.RequestAbort();
        }

        // Can interrupt the flow of ValiFrame's sequence
        public void PauseOn()
        {
            if(m_Sequencer == null)
            {
                return;
            }
            // Passes this object as the sender to the sequencer's pause handler.
            m_Sequencer.OnPauseOnRequest(this, EventArgs.Empty);
        }

        // Can interrupt the flow of ValiFrame's sequence
        public void PauseOff()
        {
            if(m_Sequencer == null)
            {
                return;
            }
            m_Sequencer.OnPauseOffRequest(this, EventArgs.Empty);
        }

        #endregion

        #region check_functions
        /// <summary>
        /// Checks in a fixed order (sequencer, station, family) and throws for the first one that
        /// is missing.
        /// </summary>
        public void CheckInit()
        {
            if (m_Sequencer == null)
            {
                throw new Exception("Sequencer not accessible");
            }
            if (m_Station == null)
            {
                throw new Exception("Station not accessible");
            }
            if (m_Family == null)
            {
                throw new Exception("Family not accessible");
            }
        }
        #endregion

        /// <summary>
        /// Passes the plug-in mode to the station before its OnCreate runs, and returns OnCreate's
        /// result; needs Init to have set m_Station.
        /// </summary>
        public bool CreateStation()
        {
            m_Station.PlugInMode = m_PlugInMode;
            return m_Station.OnCreate();
        }

        /// <summary>
        /// Same as CreateStation but for the family, which also needs Init first.
        /// </summary>
        public bool CreateFamily()
        {
            m_Family.PlugInMode = m_PlugInMode;
            return m_Family.OnCreate();
        }

        /// <summary>
        /// Sets the same history length in days on every product of the family.
        /// </summary>
        public void SetAccountedResultHistory(int accountedResultHistoryInDays)
        {
            if (m_Family.Products.Count > 0)
            {
                foreach (VFProduct prod in m_Family.Products)
                {
                    prod.AccountedResultHistoryInDays = accountedResultHistoryInDays;
                }
            }
        }

        #region Settings and Configuration

        // Save important settings of ValiFrame
        public void SaveSettings()
        {
            // Each of the station, family and non-null products stores its settings first. The
            // settings file is then written once, at the end.
            if (m_Station != null)
            {
                m_Station.StoreSettings();
            }
            if (m_Family != null)
            {
                m_Family.StoreSettings();
                foreach (VFProduct product in m_Family.Products)
                {
                    if (product != null)
                    {
                        product.StoreSettings();
                    }
                }
            }

            VFXml2Serializer.Instance.SaveSettingFile();
        }

        /// <summary>
        /// Writes a tree named after the product with four lists in this order: Product Infos (with
        /// Product Info Properties nested inside), Product Properties, Product Procedure Set and
        /// Selected Procedures. The list is then saved to the given file.
        /// </summary>
        public void SaveConfiguration(string filename, VFProduct product)
        {
            VFObjectList allProperties = new VFObjectList();
            allProperties.Name = product.Name;

            VFObjectList productInfoProperties = new VFObjectList();
            productInfoProperties.Name = "Product Infos";
            productInfoProperties.Add(new VFString("Product Number", product.ProductInfo.ProductNumber));
            productInfoProperties.Add(new VFString("Serial Number", product.ProductInfo.SerialNumber));
            productInfoProperties.Add(new VFString("Comment", product.ProductInfo.Comment));
            // Dates are stored as tick counts in strings;
            // GetPropertyDateTimeValueFromProductPropertyList parses them back.
            productInfoProperties.Add(new VFString("Creation Date", product.ProductInfo.CreationDate.Ticks.ToString()));
            productInfoProperties.Add(new VFString("Last Change Date", product.ProductInfo.LastChangeDate.Ticks.ToString()));
            productInfoProperties.Add(new VFBoolean("Expert Mode", product.ProductInfo.ExpertMode));

            VFObjectList dynInfoProperties = new VFObjectList();
            dynInfoProperties.Name = "Product Info Properties";
            foreach (DictionaryEntry entry in product.ProductInfo.ProductProperties)
            { 
                Type type = entry.Value.GetType();
                // Value types are told apart by their type name; a name containing "VFEnum" is
                // saved in its generic enum form.
                if (type.ToString().Contains("VFEnum"))
                {
                    dynInfoProperties.Add(((IVFEnumValue)entry.Value).ToVFGenericEnum());
                }
                else if (type.ToString().Contains("VFList"))
                {
                    // A list-valued product info property stops the whole save with an exception.
                    throw new NotImplementedException("VFList");
                }
                else
                {
                    dynInfoProperties.Add(entry.Value);
                }
            }
            productInfoProperties.Add(dynInfoProperties);



            VFObjectList productProperties = new VFObjectList();
            productProperties.Name = "Product Properties";
            AddProperties(productProperties, product.Properties);

            // Each procedure ID maps to its checked state; a procedure without tree state is saved
            // as not selected.
            VFObjectList selectedProcedureList = new VFObjectList();
            selectedProcedureList.Name = "Selected Procedures";
            foreach (VFProcedure proc in product.Procedures)
            {
                if (proc.TreeNodeState != null)
                {
                    selectedProcedureList.Add(new VFBoolean(proc.ProcedureID.ToString(), proc.TreeNodeState.Checked));
                }
                else
                {
                    selectedProcedureList.Add(new VFBoolean(proc.ProcedureID.ToString(), false));
                }
            }

            VFObjectList procedureSet = new VFObjectList();
            procedureSet.Name = "Product Procedure Set";

            VFProcedureSubset currectSet = product.CurrentProcedureSet;
            // The current procedure set is saved as a tree of the same shape that SetProperties
            // walks when loading.
            AddTarget(ref procedureSet, currectSet);

            allProperties.Add(productInfoProperties);
            allProperties.Add(productProperties);
            allProperties.Add(procedureSet);
            allProperties.Add(selectedProcedureList);
 
            allProperties.SaveTo(filename);
        }

        /// <summary>
        /// Adds one "Properties" list for this target and then one list per child, named after the
        /// child and filled recursively, so the saved tree has the same shape as the target tree.
        /// </summary>
        private void AddTarget(ref VFObjectList targetList, VFSequenceTarget target)
        {
            AddProperties(targetList, target.Properties);

            foreach (VFSequenceTarget child in target.Children)
            {
                VFObjectList childList = new VFObjectList();
                childList.Name = child.Name;

                AddTarget(ref childList, child);

                targetList.Add(childList);
            }
        }

        /// <summary>
        /// Collects the current result of each procedure unless it is a restored cal table. Results
        /// of another type are logged as critical and skipped, and every history entry is added.
        /// All of them are then written to the path as one XML document that includes graph
        /// information.
        /// </summary>
        private void SaveTestResults(string p, VFProduct product)
        {
            List<VFSerialBusProcedureResult> results = new List<VFSerialBusProcedureResult>();
            foreach (VFProcedure proc in product.Procedures)
            {
                if (proc.Result != null)
                {
                    if (!proc.Result.IsRestoredCalTable)
                    {
                        if (proc.Result is VFSerialBusProcedureResult)
                        {
                            results.Add(proc.Result as VFSerialBusProcedureResult);
                        }
                        else
                        {
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, String.Format("Could not store procedure result '{0}', because it has not the type VFSerialBusProcedureResult.", proc.Name));
                        }
                    }
                }

                if (proc.ResultHistory != null)
                {
                    // History entries are cast to VFSerialBusProcedureResult by the foreach.
                    foreach (VFSerialBusProcedureResult entry in proc.ResultHistory)
                    {
                        results.Add(entry);
                    }
                }
            }

            VFProcedureResultXmlConverter converter = new VFProcedureResultXmlConverter();
            converter.AddGraphInformation = true;
            string content = converter.ConvertProcedureResultsToXml(results.ToArray()); 

            StreamWriter writer = new StreamWriter(p);
            writer.Write(content);
            writer.Close();
        }

        /// <summary>
        /// Does nothing if the file is missing. Otherwise the results are grouped by procedure ID,
        /// each group is sorted with the converter's comparer and added to its procedure, and
        /// results whose ID matches no procedure are dropped.
        /// </summary>
        private void LoadTestResults(string path, VFProduct product)
        {
            if (File.Exists(path))
            {
                StreamReader reader = new StreamReader(path);
               string content = reader.ReadToEnd();
               reader.Close();

               VFProcedureResultXmlConverter converter = new VFProcedureResultXmlConverter();
               VFSerialBusProcedureResult[] results = converter.ConvertXmlToProcedureResult(content);

               List<VFProcedureResult> sortList = new List<VFProcedureResult>(); 

               foreach(VFProcedure proc in product.Procedures)
               {

                   // The list is reused, so it is cleared before each procedure's results are
                   // gathered.
                   sortList.Clear();
                   foreach(VFProcedureResult result in results)
                   {
                       if (result.ProcedureID == proc.ProcedureID)
                       {
                           sortList.Add(result);
                       }
                   }

                   if (sortList.Count > 0)
                   {
                       sortList.Sort(VFProcedureResultXmlConverter.CompareProcedureResults);

                       foreach (VFProcedureResult entry in sortList)
                       {
                           proc.AddProcedureResult(entry);
                       }
                   }
               }

               // The tree view is rebuilt so it shows the loaded results.
               if (m_sequenceTreeView != null)
               {
                   m_sequenceTreeView.Init(Station);
               }
            }
        }

        /// <summary>
        /// Deletes any existing file first, so the zip is built only from the two new entries. The
        /// first product is saved to configuration.vfc and results.xml in Temp, both are zipped at
        /// the archive root, and the temp copies are then deleted.
        /// </summary>
        public void SaveProjectFile(string filename)
        {
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            VFProduct product = (VFProduct)m_Family.Products[0];
            // LoadProjectFile expects exactly these two entry names at the root of the archive.
            string configFile = Path.Combine(VFDirectories.GetDirectory("Temp"), "configuration.vfc");
            string resultFile = Path.Combine(VFDirectories.GetDirectory("Temp"), "results.xml");
            SaveConfiguration(configFile, product);
            SaveTestResults(resultFile, product);

            ZipFile projectFile = new ZipFile(filename);
            projectFile.AddFile(configFile, "");
            projectFile.AddFile(resultFile, "");
            projectFile.Save();

            File.Delete(configFile);
            File.Delete(resultFile);
        }


        /// <summary>
        /// Any extension that contains "vfc" in any case, such as ".VFC", loads a plain
        /// configuration. Any other file is opened as a zip project, which always uses the family's
        /// first product rather than the product passed in.
        /// </summary>
        public void LoadConfigurationOrProjectFile(string filename, VFProduct product)
        {
            FileInfo info = new FileInfo(filename);

            if (info.Extension.ToLower().Contains("vfc"))
            {
                LoadConfiguration(filename, product);
            }
            else
            {
                LoadProjectFile(filename);
            }
        }

        /// <summary>
        /// Throws ArgumentException for a missing file. It checks every entry before extracting
        /// any, so one entry outside Temp stops the whole extraction. After that it loads the
        /// configuration and results for the first product and deletes the two extracted files.
        /// </summary>
        public void LoadProjectFile(string filename)
        {
            VFProduct product = (VFProduct)m_Family.Products[0];

            if (!File.Exists(filename))
            {
                throw new ArgumentException("File does not exist!");
            }

            string tempDir = VFDirectories.GetDirectory("Temp");
            ZipFile projectFile = ZipFile.Read(filename);
            try
            {
                foreach (ZipEntry entry in projectFile)
                {
                    if (!IsPathInsideDirectory(tempDir, entry.FileName))
                    {
                        throw new ArgumentException("Project file contains an invalid entry: " + entry.FileName);
                    }
                }
                // Existing files in Temp with the same names are overwritten without asking.
                projectFile.ExtractAll(tempDir, ExtractExistingFileAction.OverwriteSilently);
            }
            finally
            {
                projectFile.Dispose();
            }

            string configFile = Path.Combine(VFDirectories.GetDirectory("Temp"), "configuration.vfc");
            string resultFile = Path.Combine(VFDirectories.GetDirectory("Temp"), "results.xml");


            LoadConfiguration(configFile, product);
            LoadTestResults(resultFile, product);

            File.Delete(configFile);
            File.Delete(resultFile);
        }

        #region Helper Methodes
        /// <summary>
        /// Adds a trailing separator to the base so that a sibling such as "C:\Temp2" does not pass
        /// for "C:\Temp". With base "C:\Temp", "results.xml" passes while "..\x" becomes "C:\x" and
        /// fails. A rooted entry name replaces the base in Path.Combine, so it must itself lie
        /// under the base. An empty base means the current directory, and the match ignores case.
        /// </summary>
        private static bool IsPathInsideDirectory(string baseDir, string entryName)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Turns the product's dialog off, runs ConfigureProduct(true) over all products and then
        /// restores the old flag. When ConfigureProduct(false) calls this, it starts a nested run
        /// over all products.
        /// </summary>
        public bool ConfigureProductWithoutDialog(VFProduct product)
        {
            bool old = product.ShowConfigDialog;
            product.ShowConfigDialog = false;

            bool ret = ConfigureProduct(true);
            product.ShowConfigDialog = old;

            return ret;
        }

        /// <summary>
        /// Wraps the converted properties in a child list named "Properties". Type names containing
        /// "VFEnum" or "VFList" are stored in their generic enum or list forms, and all other
        /// properties are added as they are.
        /// </summary>
        private void AddProperties(VFObjectList parrentList, VFObjectList properties)
        {
            VFObjectList propertyList = new VFObjectList();
            propertyList.Name = "Properties";
            foreach (VFObject prop in properties)
            {
                prop.GetType().ToString();
                if (prop.GetType().ToString().Contains("VFEnum"))
                {
                    propertyList.Add(((IVFEnumValue)prop).ToVFGenericEnum());
                }
                else if (prop.GetType().ToString().Contains("VFList"))
                {
                    propertyList.Add(((IVFList)prop).ToVFGenericList());
                }
                else
                {
                    propertyList.Add(prop);
                }
            }
            parrentList.Add(propertyList);
        }

        private string GetPropertyStringValueFromProductPropertyList(VFObjectList list, string name)
        {
            // A missing entry gives an empty string; an entry that is not a VFString makes the
            // cast throw.
            VFString buffer = (VFString)list.GetProperty(name);
            if (buffer == null) return "";

            return buffer.Value;
        }

        private bool GetPropertyBoolValueFromProductPropertyList(VFObjectList list, string name)
        {
            // A missing entry gives false.
            VFBoolean buffer = (VFBoolean)list.GetProperty(name);
            if (buffer == null) return false;

            return buffer.Value;
        }


        private DateTime GetPropertyDateTimeValueFromProductPropertyList(VFObjectList list, string name)
        {
            VFString buffer = (VFString)list.GetProperty(name);
            // A missing date falls back to the current time; a stored value is read back as a tick
            // count, the reverse of SaveConfiguration.
            if (buffer == null) return DateTime.Now;

            return new DateTime(long.Parse(buffer.Value));
        }

        /// <summary>
        /// Reads the tree written by AddTarget. Each property of the target is looked up by name in
        /// the "Properties" list and its value is copied over. Child lists are then matched to
        /// children by name, and a child with no saved list keeps its current values.
        /// </summary>
        private void SetProperties(VFObjectList source, VFSequenceTarget target)
        {
            VFObjectList propertyList = (VFObjectList)source.GetProperty("Properties");
            if (propertyList != null)
            {
                foreach (VFObject prop in target.Properties)
                {
                    VFObject loadObj = (VFObject)propertyList.GetProperty(prop.Name);
                    CopyPropertyValue(loadObj, prop);
                }
            }
      

            foreach (VFSequenceTarget child in target.Children)
            {
                VFObjectList childSource = (VFObjectList)source.GetProperty(child.Name);
                if (childSource != null)
                {
                    SetProperties(childSource, child);
                }

            }
        }
        #endregion
        #endregion



        #region Helpers
        /// <summary>
        /// Notifies the family before the station; each is skipped when null. The finalizer also
        /// calls this.
        /// </summary>
        public void Close()
        {
            if (m_Family != null)
            {
                m_Family.OnFamilyClose(this, EventArgs.Empty);
            }

            if (m_Station != null)
            {
                m_Station.OnStationClose(this, EventArgs.Empty);
            }
        }


        #endregion
   


        /// <summary>
        /// Clears the product list before the family loads new products, so only the new ones
        /// remain.
        /// </summary>
        public void NewProduct()
        {
            //remove existing products
            m_Family.Products.Clear();

            //and add a new product
            m_Family.LoadNewProducts();
 
        }

        /// <summary>
        /// Ends any virtual run and returns false when there are no products. The first pass
        /// handles only checked products. If none of them was handled, a second pass covers every
        /// product. For example, with two unchecked products the first pass does nothing and the
        /// second configures both. Any failed Configure call or exception returns false at once.
        /// </summary>
        public bool ConfigureProduct(bool showConfigurDialog)
        {
            bool retVal = false;

            //show configure dialog only for the first time as long as the dialog do not accept.
            bool showConfDlg = true;

            m_Sequencer.EndVirtualRun();

            //we need at least one product configuration.
            if (Family.Products.Count == 0)
            {
                return false;
            }
            do
            {
                for (int i = 0; i < Family.Products.Count; i++)
                {
                    VFProduct product = (VFProduct)Family.Products[i];
                    // Once showConfDlg is false, the check box no longer matters and every product
                    // is handled.
                    if (product.TreeNodeState.Checked || showConfDlg == false )//show configure dialog for all not configured products in this run
                    {
                        try
                        {
                            if (showConfigurDialog)
                            {
                                if (!product.Configure())
                                {
                                    VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Could not configure product " + product.Name);
                                    return false;
                                }
                                retVal = true;

                                // User procedures are added only outside plug-in mode, when the
                                // UserProgramming feature is available and UserProcedures.dll sits
                                // next to the executing assembly.
                                if (!m_PlugInMode)
                                {
                                    VFFeatureManager featureManager = VFFeatureManager.Instance;
                                    if (featureManager.FeatureAvailable(VFFeatureE.UserProgramming))
                                    {
                                        VFComponentLoader loader = new VFComponentLoader();
                                        string strPath = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName;
                                        if (File.Exists(strPath + "\\UserProcedures.dll"))
                                        {
                                            try
                                            {
                                                VFComponent component;
                                                if (!loader.Load("UserProcedures.dll", out component))
                                                {
                                                    VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Could not find user procedures.");
                                                }
                                                else
                                                {
                                                    IVFComponentClass comp;
                                                    component.CreateInstance(out comp);
                                                    VFProduct userProduct = comp as VFProduct;
                                                    if ((userProduct != null) && (userProduct.ProcedureSets.Count > 0))
                                                    {
                                                        // The user dll's current procedure set is appended
                                                        // only when its product has at least one procedure
                                                        // set.
                                                        product.AppendProcedureSet(userProduct.CurrentProcedureSet);
                                                    }

                                                    component.ConfigureProduct(product);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // A failure in the user procedures is logged, but
                                                // the product below is still marked as configured.
                                                VFLog2.Instance.Log(e);
                                                VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Could not load existing UserProcedures.dll for " + product.Name);
                                            }
                                        }
                                    }
                                }
                                product.Configured = true;
                            }
                            else
                            {
                                // Starts the nested run described at ConfigureProductWithoutDialog
                                // and stores its result as this product's configured state.
                                product.Configured = ConfigureProductWithoutDialog(product);
                                retVal = true;
                            }
                        }
                        catch (Exception e)
                        {
                            VFLog2.Instance.Log(e);
                            VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Could not configure product " + product.Name);
                            // A product that throws is marked as not configured before the method
                            // gives up.
                            product.Configured = false;
                            return false;
                        }
                    }
                }

                showConfDlg = false;
            } while (retVal == false);

            // Rebuilds the tree view so it shows the configured products.
            if (SequenceTreeView != null)
            {
                SequenceTreeView.Init(Station);
            }

            return retVal;
        }
    }
}
