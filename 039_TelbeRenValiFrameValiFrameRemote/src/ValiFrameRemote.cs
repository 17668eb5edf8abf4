using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.ValiFrameRemote
{
    /// <summary>
    /// Interfaces the ValiFrame GUI for external applications
    /// </summary>
    public class ValiFrameRemote : IDisposable
    {
        private UserInterface.ValiFrame m_ValiFrame;
        private VFProduct m_Product;
        private List<VFSerialBusProcedureResult> m_Results;
        private TreeView m_TreeView;
        private VFDialogManager m_DialogManager;
        private string m_WorkSheetPath = null;
        private string m_WorkSheetDirectory = null;
        private IVFGraphTableViewerFactory m_ViewerFactory;
        private string m_ActualStatus = "Not Started";
        private bool m_SequenceComplete;
        private VFProcedureResultXmlConverter m_ResultConverter = new VFProcedureResultXmlConverter();
        private ResultFormatE m_ResultFormat;
        private bool m_PlugInMode;

        /// <summary>
        /// Constructor
        /// </summary>
        public ValiFrameRemote()
            : this(false, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ValiFrameRemote(bool plugInMode, object environment)
        {
            // The invariant culture is applied at the start of every public member so numbers and
            // dates in XML and property strings are read and written the same way on any host
            // thread.
            VFCulture.UseInvariantCulture();
            // Registered before the first use of the shared ValiFrame instance, so dependent
            // assemblies in the DLL folder can be found while it loads.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            m_PlugInMode = plugInMode;
            // This is a shared singleton. Every ValiFrameRemote in the process works on the same
            // instance, and Dispose disposes it for all of them.
            m_ValiFrame = ValiFrame.UserInterface.ValiFrame.Instance;
            if (plugInMode)
            {
                m_ValiFrame.SetPlugInEnvironment(environment);
            }
            // These start-parameter flags are set before initialization. The constructor sets
            // index 0 and InitApplication sets index 1 just before Init.
            m_ValiFrame.StartParameter[0] = true;
            VFLog2.Instance.NewLogEntryInsert += new EventHandler<VFLogEntryEventArgs>(OnLogChanged);
            m_ValiFrame.StatusChanged += new StatusChangedHandler(m_ValiFrame_StatusChanged);
            m_Results = new List<VFSerialBusProcedureResult>();

            m_TreeView = new TreeView();
            m_DialogManager = VFDialogManager.GetInstance();
            m_DialogManager.ShowDialogEvent += OnDialogShow;
        }
        ~ValiFrameRemote()
        {

        }

        /// <summary>
        /// Resolves assemblies the runtime cannot find. It probes the configured DLL folder, or
        /// this assembly's own folder when none is set. It returns null when the file does not
        /// exist, which lets the normal load failure happen.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly res = null;
            string assemblyname = "";
            // Keeps only the simple assembly name, the part before the first comma or ".dll", and
            // appends ".dll". For example, "Foo.Bar, Version=..., Culture=neutral" becomes
            // "Foo.Bar.dll".
            assemblyname = args.Name.Split(new string[] { ",", ".dll" }, StringSplitOptions.None)[0] + ".dll";
            if (VFComponentLoader.DllFolder != null)
            {
                string path = Path.Combine(VFComponentLoader.DllFolder, assemblyname);
                if (File.Exists(path))
                {
                    res = Assembly.LoadFrom(path);
                }
            }
            else
            {//look in the Execution folder- the ValiFrameRemote folder
                string path = Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(ValiFrameRemote)).Location), assemblyname);
                if (File.Exists(path))
                {
                    res = Assembly.LoadFrom(path);
                }
            }
            return res;
        }


        /// <summary>
        /// Sets the configuration file name
        /// </summary>
        public void SetConfigurationFileName(string filename)
        {
            VFCulture.UseInvariantCulture();
            if (filename == null)
            {
                m_ValiFrame.XmlSettingFilePath = "";
                return;
            }
            m_ValiFrame.XmlSettingFilePath = filename;
        }

        /// <summary>
        /// Saves all results as a workbook. The results must exist.
        /// </summary>
        public void SaveResultsAsWorkbook(string path)
        {
            VFCulture.UseInvariantCulture();
            SerialBusProduct sbProduct = m_Product as SerialBusProduct;
            if (sbProduct != null)
                sbProduct.SaveResultsAsWorkbook(path);
        }

        /// <summary>
        /// Set the path to the product specific (shared) directory, WITHOUT 'ValiFrame' as last folder!
        /// </summary>
        public void SetValiFrameDirectory(string path)
        {
            VFCulture.UseInvariantCulture();
            VFComponentLoader.DllFolder = path;
        }

        /// <summary>
        /// Sets the result format of the xml results
        /// </summary>
        public void SetXmlResultFormat(ResultFormatE format)
        {
            VFCulture.UseInvariantCulture();
            m_ResultFormat = format;
        }

        public string[] Results
        {
            get
            {
                VFCulture.UseInvariantCulture();
                // Version1 gives one XML string per result. Any other format gives a single XML
                // string that holds all results collected since the last run started.
                if (m_ResultFormat == ResultFormatE.Version1)
                {
                    List<string> results = new List<string>();
                    foreach (VFSerialBusProcedureResult result in m_Results)
                    {
                        results.Add(m_ResultConverter.ConvertToVersion1ResultXml(m_ResultConverter.ConvertProcedureResultToXml(result)));
                    }
                    return results.ToArray();
                }
                else
                {
                    return new string[] { m_ResultConverter.ConvertProcedureResultsToXml(m_Results.ToArray()) };
                }
            }
        }

        public string SetResult(string result)
        {
            VFCulture.UseInvariantCulture();
            VFProcedureResult[] procedureResults = m_ResultConverter.ConvertXmlToProcedureResult(result);
            // Only the first parsed result is applied. Input that is empty or cannot be parsed
            // returns a message instead of throwing.
            if (procedureResults == null || procedureResults.Length == 0)
            {
                return "Wrong Format. Please check your xml result. It needs to have version 2.0";
            }
            return m_Product.SetResult(procedureResults[0]);
        }

        public string SetResult(VFProcedureResult result)
        {
            VFCulture.UseInvariantCulture();
            return m_Product.SetResult(result);
        }

        public TreeView ProceduresTreeView
        {
            get { VFCulture.UseInvariantCulture(); return m_TreeView; }
            set { VFCulture.UseInvariantCulture(); m_TreeView = value; }
        }

        /// <summary>
        /// Returns the actual status
        /// </summary>
        public string GetActualStatus()
        {
            VFCulture.UseInvariantCulture();
            return m_ActualStatus;
        }

        #region Configuration
        /// <summary>
        /// Returns all applications available
        /// </summary>
        public string[] GetApplications()
        {
            VFCulture.UseInvariantCulture();
            List<string> list = new List<string>();
            string path = VFComponentLoader.DllFolder;
            DirectoryInfo di = new DirectoryInfo(path);
            // Applications are the DLLs ending in "Station.dll", with the generic SerialBusStation
            // left out. For example, "XyzStation.dll" is listed as "Xyz".
            FileInfo[] fileList = di.GetFiles("*Station.dll");
            foreach (FileInfo file in fileList)
            {
                if (!file.Name.ToLower().Contains("serialbusstation.dll"))
                {
                    list.Add(file.Name.Replace("Station.dll", ""));
                }
            }
            // When nothing is found, a single element carrying an error text is returned instead
            // of an empty array. Callers must check for the "Error:" prefix.
            if (list.Count == 0)
            {
                string[] returnValue = { "Error: No Application found. Details: Directory: " + path + "; Assembly: " + Assembly.GetExecutingAssembly().FullName };
                return returnValue;
            }

            return list.ToArray();
        }

        /// <summary>
        /// Initializes the requested application via the application name. The method returns after the application is 
        /// initialized. The method return true, if the application could be initialized correctly, false if an error occours.
        /// </summary>
        public bool InitApplication(string application)
        {
            VFCulture.UseInvariantCulture();
            string name = application + "Station.dll";
            m_ValiFrame.ExplicitStationDll = name;
            m_ValiFrame.StartParameter[1] = true;
            m_ValiFrame.Init();
            m_ValiFrame.CheckInit();
            if (!m_ValiFrame.CreateStation())
            {
                return false;
            }
            if (!m_ValiFrame.CreateFamily())
            {
                return false;
            }
            // Only the first product of the created family is used. Every later call that reads
            // m_Product depends on InitApplication having succeeded.
            m_Product = (VFProduct)m_ValiFrame.Family.Products[0];
            m_ValiFrame.SetSequencTreeView(new VFSequenceTreeView(m_TreeView), m_ValiFrame.Station);
            // Initialization ends in real mode. The run methods that call StartVirtualRun switch
            // it back to simulation.
            m_ValiFrame.EndVirtualRun();
            return true;
        }

        /// <summary>
        /// Returns the product
        /// </summary>
        public VFProduct Product
        {
            get { VFCulture.UseInvariantCulture(); return m_Product; }
        }

        /// <summary>
        /// Returns the station
        /// </summary>
        public VFStation Station
        {
            get { VFCulture.UseInvariantCulture(); return m_ValiFrame.Station; }
        }

        /// <summary>
        /// Suppress all Excel stuff- MUST be done before the Procedures are activated !!
        /// </summary>
        public void SetExcelSuppressState(bool state)
        {
            VFCulture.UseInvariantCulture();
            // The viewer factory is saved before it is cleared so that passing false later can
            // restore it. Passing false before ever passing true does nothing.
            if (state == true)
            {
                m_ViewerFactory = m_ValiFrame.Station.ViewerFactory;
                m_ValiFrame.Station.ViewerFactory = null;
            }
            else
            {
                if (m_ViewerFactory != null)
                {
                    m_ValiFrame.Station.ViewerFactory = m_ViewerFactory;
                }
            }
        }

        /// <summary>
        /// Returns the informtions about the hardware and license
        /// </summary>
        public string GetLicenseInfo()
        {
            VFCulture.UseInvariantCulture();
            return VFFeatureManager.Instance.HardwareInfo + ", " + VFFeatureManager.Instance.HardwareInfoUP;
        }

        /// <summary>
        /// Starts the configuration form of the application, Returns true, if the application is configured
        /// and false if the configuration dialog is abort. 
        /// 
        /// Attention: If the method call the product does not have any configuration form, the return value
        /// is always false.
        /// </summary>
        public bool ConfigureProduct()
        {
            // Configuration shows Windows Forms UI, which needs a single-threaded apartment. Calls
            // from other apartments are run again on an STA thread.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                return VFApartmentStateControl.EnforceSTA(delegate () { return this.ConfigureProduct(); });
            }
            VFCulture.UseInvariantCulture();
            bool ret = m_ValiFrame.ConfigureProduct(true);
            return ret;
        }

        /// <summary>
        /// same as ConfigureProduct, but no popup-dialogs
        /// </summary>
        public bool ConfigureProductNoDialog()
        {

            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                return VFApartmentStateControl.EnforceSTA(delegate () { return this.ConfigureProductNoDialog(); });
            }
            VFCulture.UseInvariantCulture();
            bool ret = m_ValiFrame.ConfigureProduct(false);
            return ret;
        }

        /// <summary>
        /// Same as "ConfigureProduct()" but not COM exportable. This method makes it possible to show the configuration form
        /// in .Net WindowsForms based user interface. 
        /// </summary>
        [Obsolete("This method is deprecated, please use ConfigureProduct() instead!")]
        public void ConfigureProductInternal()
        {
            VFCulture.UseInvariantCulture();
            m_ValiFrame.ConfigureProduct(true);
        }

        public VFObjectListForPropertyGrid GetApplicationPropertyList()
        {
            VFCulture.UseInvariantCulture();
            if (m_Product == null)
            {
                return null;
            }
            VFObjectListForPropertyGrid properties;
            properties = (VFObjectListForPropertyGrid)m_Product.Properties;
            return properties;
        }

        public VFObject[] GetApplicationProperties()
        {
            VFCulture.UseInvariantCulture();
            if (m_Product == null)
            {
                return null;
            }
            VFObjectList properties = new VFObjectList("Application Properties");
            foreach (VFObject property in m_Product.Properties)
            {
                properties.Add(property);
            }

            foreach (VFObject property in m_Product.ProductInfo.ProductProperties.Values)
            {
                properties.Add(property);
            }
            return properties.ToArray();
        }

        public Dictionary<string, string> GetApplicationPropertiesList()
        {
            VFCulture.UseInvariantCulture();
            Dictionary<string, string> list = new Dictionary<string, string>();
            VFObject[] properties = GetApplicationProperties();
            // Dictionary.Add throws if two properties share a name, which includes duplicates
            // between the product properties and the ProductInfo properties.
            foreach (VFObject property in properties)
            {
                list.Add(property.Name, property.ToString());
            }
            return list;
        }

        public bool SetApplicationProperty(VFObject property)
        {
            VFCulture.UseInvariantCulture();
            return SetApplicationProperty(property, false);
        }

        public bool SetApplicationProperty(VFObject property, bool configureApplication)
        {
            VFCulture.UseInvariantCulture();
            VFObject xprop = m_Product.Properties.GetProperty(property.Name);
            if (xprop == null)
            {
                // Properties that the product list does not have are looked up in ProductInfo. A
                // failed lookup there is reported as false instead of throwing.
                try
                {
                    xprop = (VFObject)m_Product.ProductInfo.ProductProperties[property.Name];
                }
                catch (Exception)
                {
                    return false;
                }
            }
            if (xprop == null)
            {
                return false;
            }
            // The values are copied into the product's own property object. The caller's object is
            // not kept.
            property.CopyTo(xprop);
            if (configureApplication)
            {
                m_ValiFrame.ConfigureProductWithoutDialog(m_Product);
            }
            return true;
        }

        public bool SetApplicationProperty(string name, string value)
        {
            VFCulture.UseInvariantCulture();
            return SetApplicationProperty(name, value, false);
        }

        public bool SetApplicationProperty(string name, string value, bool configureApplication)
        {
            VFCulture.UseInvariantCulture();
            VFObject property = m_Product.Properties.GetProperty(name);
            if (property == null)
            {
                try
                {
                    property = (VFObject)m_Product.ProductInfo.ProductProperties[name];
                }
                catch (Exception)
                {
                    return false;
                }
            }
            if (property == null)
            {
                return false;
            }
            // The result of parsing is returned even when reconfiguration runs, so a value that
            // fails to parse is still followed by a reconfigure.
            bool retValue = property.FromString(value);
            if (configureApplication)
            {
                m_ValiFrame.ConfigureProductWithoutDialog(m_Product);
            }
            return retValue;
        }

        /// <summary>
        /// Loads the project from a file
        /// </summary>
        /// <param name="filename">Full path of the location</param>
        public void LoadProject(string filename)
        {
            VFCulture.UseInvariantCulture();
            try
            {
                m_ValiFrame.LoadConfigurationOrProjectFile(filename, m_Product);
            }
            catch (Exception ex)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Load Project failed: " + ex);
                // Rethrowing with "throw ex" resets the stack trace to this method. The logged
                // text keeps the original trace.
                throw (ex);
            }
        }

        /// <summary>
        /// Saves the project to a file
        /// </summary>
        public void SaveProject(string filename)
        {
            VFCulture.UseInvariantCulture();
            m_ValiFrame.SaveConfiguration(filename, m_Product);
        }

        /// <summary>
        /// Writes the configuration to the application
        /// </summary>
        public bool ConfigureApplication()
        {
            VFCulture.UseInvariantCulture();
            return ConfigureProduct();
        }

        /// <summary>
        /// Sets the "Checkbox" always true for all procedures, which have their ProcedureId contains in procedureIds
        /// </summary>
        public void SelectProcedures(int[] procedureIds)
        {
            VFCulture.UseInvariantCulture();
            if (m_Product == null)
            {
                return;
            }
            foreach (VFProcedure child in m_Product.Procedures)
            {
                SelectProceduresInternal(child, procedureIds);
            }
        }

        public void GetProcedures(out int[] procedureIds, out string[] procedureNames)
        {
            VFCulture.UseInvariantCulture();
            List<int> idList = new List<int>();
            List<string> nameList = new List<string>();
            foreach (VFProcedure procedure in m_Product.Procedures)
            {
                idList.Add(procedure.ProcedureID);
                nameList.Add(procedure.Name);
            }
            procedureIds = idList.ToArray();
            procedureNames = nameList.ToArray();
        }

        /// <summary>
        /// Returns the properties (paramters) of the requested procedure
        /// </summary>
        public VFObject[] GetProcedureProperties(int procedureId)
        {
            VFCulture.UseInvariantCulture();
            VFProcedure procedure = GetProcedure(procedureId);
            if (procedure != null)
            {
                return procedure.Properties.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Returns the result of the procedure; Null if the procedure is not found in the product
        /// </summary>
        public VFProcedureResult GetProcedureResult(int procedureId)
        {
            VFCulture.UseInvariantCulture();
            VFProcedure procedure = GetProcedure(procedureId);
            if (procedure != null)
            {
                return procedure.Result;
            }
            return null;
        }

        /// <summary>
        /// Returns the result of the requested procedure in a xml format. Null if the procedure has no result
        /// </summary>
        public string[] GetXMLProcedureResult(int procedureId)
        {
            VFCulture.UseInvariantCulture();
            VFProcedure procedure = GetProcedure(procedureId);
            VFSerialBusProcedureResult pr = null;
            object obj;
            if (procedure.Result == null)
            {
                // not found result -> get it from history
                procedure.ResultHistory.GetFirst(out obj);
                pr = (VFSerialBusProcedureResult)obj;
            }
            else
            {
                pr = (VFSerialBusProcedureResult)procedure.Result;
            }

            if (pr == null)
            {
                return null;
            }
            if (m_ResultFormat == ResultFormatE.Version1)
            {
                List<string> result = new List<string>();
                result.Add(m_ResultConverter.ConvertToVersion1ResultXml(m_ResultConverter.ConvertProcedureResultToXml(pr)));
                return result.ToArray();
            }
            return new string[] { m_ResultConverter.ConvertProcedureResultToXml(pr) };
        }

        /// <summary>
        /// Gets a description (and a bitmap) of the connection needed for the requested procedure
        /// </summary>
        /// <param name="procedureId">procedure Identifier</param>
        /// <param name="connectionText">the description of the connection</param>
        /// <param name="image">the image of the connection</param>
        public void GetConnectionInfo(int procedureId, out string connectionText, out Bitmap image)
        {
            VFCulture.UseInvariantCulture();
            VFProcedure connectedProcedure = GetProcedure(procedureId);
            string name = connectedProcedure.GetConnectionName();
            string switchName = connectedProcedure.GetSwitchConnectionName();
            VFConnectionSetup connection = m_ValiFrame.Station.GetConnection(name);
            VFConnectionSetup switchconnection;
            // A switch connection is only looked up when a switch name is given. Its value is not
            // used for the returned text or image.
            if (switchName != "")
            {
                switchconnection = m_ValiFrame.Station.GetConnection(switchName);
            }
            if (connection == null)
            {
                connectionText = "Not found.";
                image = null;
                return;
            }
            connectionText = connection.Description;
            image = connection.Picture;
        }

        /// <summary>
        /// Returns a list of the properties of the requested procedure
        /// </summary>
        public Dictionary<string, string> GetProcedurePropertiesList(int procedureId)
        {
            VFCulture.UseInvariantCulture();
            Dictionary<string, string> list = new Dictionary<string, string>();
            VFObject[] properties = GetProcedureProperties(procedureId);
            // Throws when the procedure id is unknown, because GetProcedureProperties then returns
            // null.
            foreach (VFObject property in properties)
            {
                list.Add(property.Name, property.ToString());
            }
            return list;
        }

        /// <summary>
        /// Returns the properties of the procedure an array of VFObject
        /// </summary>
        public VFObject[] GetProcedureProperties(string procedureName)
        {
            VFCulture.UseInvariantCulture();
            VFProcedure procedure = GetProcedure(procedureName);
            if (procedure != null)
            {
                return procedure.Properties.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Returns the related properties of a procedure as an array of VFObjects.
        /// </summary>
        /// <param name="procedureId">Procedure Id of the procedure</param>
        public VFObject[] GetProcedureRelatedProperties(int procedureId)
        {
            VFCulture.UseInvariantCulture();
            return GetProcedure(procedureId).GetRelatedProperties();
        }

        /// <summary>
        /// Returns the related properties of a procedure as an array of VFObjects
        /// </summary>
        /// <param name="procedureName">Name of the procedure</param>
        public VFObject[] GetProcedureRelatedProperties(string procedureName)
        {
            VFCulture.UseInvariantCulture();
            return GetProcedure(procedureName).GetRelatedProperties();
        }

        /// <summary>
        /// Sets any property of the requested procedure
        /// </summary>
        public bool SetProcedureProperty(string procedureName, string propertyName, string propertyValue)
        {
            VFCulture.UseInvariantCulture();
            VFProcedure procedure = GetProcedure(procedureName);
            return SetProcedureProperty(procedure, propertyName, propertyValue);
        }

        /// <summary>
        /// Sets any property of the requested procedure
        /// </summary>
        public bool SetProcedureProperty(string procedureName, VFObject property)
        {
            VFCulture.UseInvariantCulture();
            VFProcedure procedure = GetProcedure(procedureName);
            return SetProcedureProperty(procedure, property.Name, property.ToString());
        }

        /// <summary>
        /// Sets any property of the requested procedure
        /// </summary>
        public bool SetProcedureProperty(int procedureId, string propertyName, string propertyValue)
        {
            VFCulture.UseInvariantCulture();
            VFProcedure procedure = GetProcedure(procedureId);
            return SetProcedureProperty(procedure, propertyName, propertyValue);
        }

        /// <summary>
        /// Sets any property of the requested procedure
        /// </summary>
        public bool SetProcedureProperty(int procedureId, VFObject property)
        {
            VFCulture.UseInvariantCulture();
            VFProcedure procedure = GetProcedure(procedureId);
            return SetProcedureProperty(procedure, property.Name, property.ToString());
        }

        /// <summary>
        /// Sets any property of the procedure
        /// </summary>
        /// <param name="propertyValue">Proptery value as string</param>
        private bool SetProcedureProperty(VFProcedure procedure, string propertyName, string propertyValue)
        {
            VFCulture.UseInvariantCulture();
            VFObjectList propertyList = procedure.Properties;
            // Direct properties are searched before related ones, so a direct property hides a
            // related property with the same name. A name found in neither gives false.
            foreach (VFObject property in propertyList)
            {
                if (property.Name == propertyName)
                {
                    return property.FromString(propertyValue);
                }
            }
            // Otherwise look for related properties
            VFObject[] relatedProperties = procedure.GetRelatedProperties();
            foreach (VFObject property in relatedProperties)
            {
                if (property.Name == propertyName)
                {
                    return property.FromString(propertyValue);
                }
            }
            return false;
        }

        /// <summary>
        /// Sets all properties of the procedure to their default value
        /// </summary>
        public void SetProcedurePropertiesToDefault(string procedureName)
        {
            VFCulture.UseInvariantCulture();
            VFProcedure procedure = GetProcedure(procedureName);
            SetProcedurePropertiesToDefault(procedure);
        }

        /// <summary>
        /// Sets all properties of the procedure to their default value
        /// </summary>
        /// <param name="procedureId">Procedure Id of procedure</param>
        public void SetProcedurePropertiesToDefault(int procedureId)
        {
            VFCulture.UseInvariantCulture();
            VFProcedure procedure = GetProcedure(procedureId);
            SetProcedurePropertiesToDefault(procedure);
        }

        /// <summary>
        /// Sets all properties of the procedure to their default values
        /// </summary>
        private void SetProcedurePropertiesToDefault(VFProcedure procedure)
        {
            VFCulture.UseInvariantCulture();
            VFObjectList propertyList = procedure.Properties;
            foreach (VFObject property in propertyList)
            {
                IVFParameter defaultableParameter = property as IVFParameter;
                if (defaultableParameter != null)
                {
                    defaultableParameter.SetToDefault();
                }
            }
            // Also for related properties
            VFObject[] relatedProperties = procedure.GetRelatedProperties();
            foreach (VFObject property in relatedProperties)
            {
                IVFParameter defaultableParameter = property as IVFParameter;
                if (defaultableParameter != null)
                {
                    defaultableParameter.SetToDefault();
                }
            }
        }
        #endregion

        #region Run

        /// <summary>
        /// Informs all Procedures to run in simulation mode, i.e. they will not use or open connections to hardware
        /// </summary>
        public void StartVirtualRun()
        {
            VFCulture.UseInvariantCulture();
            m_ValiFrame.StartVirtualRun();
        }

        /// <summary>
        /// Informs all procedures to run in real mode, i.e. with hardware connection,
        /// </summary>
        public void EndVirtualRun()
        {
            VFCulture.UseInvariantCulture();
            m_ValiFrame.EndVirtualRun();
        }

        /// <summary>
        ///  Runs all procedures of the key secuence and returns all results as xml results .The method is blocked until the product is completely
        /// executed. There is no explizit event.
        /// </summary>
        public bool Run(out string[] xmlResult)
        {
            VFCulture.UseInvariantCulture();
            m_Results.Clear();
            m_ValiFrame.StartVirtualRun();
            m_SequenceComplete = false;
            m_ValiFrame.Start();
            // Blocks the calling thread, checking once per second, until the status handler has
            // seen this run's "Complete", which the sequencer sends at the end of every run, also
            // of an aborted one.
            do
            {
                Thread.Sleep(1000);
            } while (!m_SequenceComplete);
            xmlResult = Results;
            return true;
        }

        /// <summary>
        /// Starts all procedures of the key sequence without waiting for their completion
        /// </summary>
        public bool StartRun()
        {
            VFCulture.UseInvariantCulture();
            m_Results.Clear();
            // Starts without waiting. Results arrive through ProcedureCompleted and build up in
            // Results, which is cleared here.
            m_ValiFrame.StartVirtualRun();          // we always work without hardware
            m_ValiFrame.Start();
            return true;
        }

        /// <summary>
        ///  Activates the requested procedure of the key sequence
        /// </summary>
        public bool RunProcedures(int[] procedureIds, out string[] xmlResults)
        {
            VFCulture.UseInvariantCulture();
            m_Results.Clear();
            SelectProcedures(procedureIds);
            m_SequenceComplete = false;
            m_ValiFrame.Start();
            do
            {
                Thread.Sleep(1000);
            } while (!m_SequenceComplete);
            xmlResults = Results;
            return true;
        }

        /// <summary>
        /// Activates the requested procedure of the key sequence
        /// </summary>
        public bool RunProcedures(int[] procedureIds, out string[] xmlResults, string worksheetDirectory)
        {
            VFCulture.UseInvariantCulture();
            m_WorkSheetDirectory = worksheetDirectory;
            return RunProcedures(procedureIds, out xmlResults);
        }

        /// <summary>
        ///  Activates the requested procedure of the key sequence
        /// </summary>
        public bool RunProcedure(int procedureID, out string xmlResult)
        {
            VFCulture.UseInvariantCulture();
            return RunProcedure(procedureID, out xmlResult, null);
        }

        /// <summary>
        /// Activates the requested procedure of the key sequence
        /// </summary>
        /// <returns>Xml result string</returns>
        public string RunProcedure(int procedureID)
        {
            VFCulture.UseInvariantCulture();
            string res = "ERROR";
            if (!RunProcedure(procedureID, out res))
            {
                return "ERROR";
            }
            return res;
        }

        /// <summary>
        ///  Activates the requested procedure of the key sequence. If worksheetDirectory is not empty, the results of the procedure
        ///  wil be stored in the requested directory.
        /// </summary>
        public bool RunProcedure(int procedureID, out string xmlResult, string worksheetPath)
        {
            VFCulture.UseInvariantCulture();
            m_Results.Clear();
            SelectProcedures(new int[] { procedureID });
            // A path that ends with a backslash is treated as a directory, and each result gets a
            // generated file name. Any other non-null value is used as the exact worksheet file. A
            // null value clears the file path but leaves the directory as it was.
            if ((worksheetPath != null) && (worksheetPath.EndsWith("\\")))
            {
                m_WorkSheetDirectory = worksheetPath;
            }
            else
            {
                m_WorkSheetPath = worksheetPath;
            }
            m_ValiFrame.StartVirtualRun();      // we work always in simulation mode
            m_SequenceComplete = false;
            m_ValiFrame.Start();
            do
            {
                Thread.Sleep(1000);
            } while (!m_SequenceComplete);
            // Results is rebuilt on every access, so it is read twice here. Without any collected
            // result the reply is "Not completed", and the method still returns true.
            if (Results.Length > 0)
            {
                xmlResult = Results[0];
            }
            else
            {
                xmlResult = "Not completed";
            }
            return true;
        }

        public void Abort()
        {
            VFCulture.UseInvariantCulture();
            m_ValiFrame.Abort();
        }

        /// <summary>
        /// Delivers the Pause event, i.e. the loop stops after end of one procedure and presents a dialog box.
        /// </summary>
        public void PauseOn()
        {
            VFCulture.UseInvariantCulture();
            m_ValiFrame.PauseOn();
        }
        /// <summary>
        /// Goes on the execution
        /// </summary>
        public void PauseOff()
        {
            VFCulture.UseInvariantCulture();
            m_ValiFrame.PauseOff();
        }
        #endregion

        #region Connections

        /// <summary>
        /// Get content of current connection as string
        /// </summary>
        public string GetCurrentConnection()
        {
            VFCulture.UseInvariantCulture();
            // Serializes the station's active connection as XML with XmlSerializer and returns it
            // as a string.
            VFConnectionSetup result = m_ValiFrame.Station.GetConnection(m_ValiFrame.Station.ActiveConnection);
            XmlSerializer serializer = new XmlSerializer(typeof(VFConnectionSetup));
            MemoryStream ms = new MemoryStream();
            serializer.Serialize(ms, result);
            ms.Position = 0;
            StreamReader sr = new StreamReader(ms);
            return sr.ReadToEnd();
        }
        #endregion

        #region LogData

        /// <summary>
        /// Returns the log content
        /// </summary>
        public string GetLog()
        {
            VFCulture.UseInvariantCulture();
            VFLogEntry[] logEntries = VFLog2.Instance.GetAllLogEntries();
            StringBuilder logBuilder = new StringBuilder();
            foreach (VFLogEntry logEntry in logEntries)
            {
                // Entries are joined with "\n" only, not Environment.NewLine.
                logBuilder.Append(logEntry.ToString() + "\n");
            }
            return logBuilder.ToString();
        }
        #endregion

        #region Events
        void m_ValiFrame_StatusChanged(object sender, string description)
        {
            // The sequence's own "Complete" is noted before anything else because the blocking Run
            // methods poll for it; a later status, such as an abort, leaves it noted.
            if (description == "Complete")
            {
                m_SequenceComplete = true;
            }
            m_ActualStatus = description;
            if (StatusChanged != null)
            {
                StatusChanged(this, description);
            }
            if (description.StartsWith("Procedure ") && description.EndsWith("Complete"))       // a "Procedure complete event was detected
            {
                try
                {
                    VFSerialBusProcedureResult procedureResult = (VFSerialBusProcedureResult)m_ValiFrame.Sequencer.CurrentProcedure.Result;
                    // Results are collected only from status strings that start with "Procedure "
                    // and end with "Complete"; a change in the wording of the status text stops
                    // result collection and the ProcedureCompleted event.
                    if ((this.m_WorkSheetPath != null) && (this.m_WorkSheetPath != ""))
                    {
                        m_ValiFrame.Sequencer.CurrentProcedure.SaveToWorksheet(this.m_WorkSheetPath);
                    }
                    else
                    {
                        if (this.m_WorkSheetDirectory != null)
                        {
                            VFProcedure proc = m_ValiFrame.Sequencer.CurrentProcedure;
                            // The file name is the procedure name followed by its end time, which
                            // is StartTime plus Duration, formatted as yyyy-MM-dd_HH-mm-ss. For
                            // example, a start at 10:00:00 with a duration of 90 s gives
                            // "..._2000-01-01_10-01-30" for that date. The format uses no colons,
                            // which are not allowed in file names.
                            m_ValiFrame.Sequencer.CurrentProcedure.SaveToWorksheet(Path.Combine(m_WorkSheetDirectory, VFObject.ReplaceSpecialCharacters(proc.Name) + "_" + String.Format("{0:yyyy-MM-dd_HH-mm-ss}", (proc.Result.StartTime + proc.Result.Duration))));
                        }
                    }
                    m_Results.Add(procedureResult);
                    string resultAsXml = m_ResultConverter.ConvertProcedureResultToXml(procedureResult);
                    if (m_ResultFormat == ResultFormatE.Version1)
                    {
                        resultAsXml = m_ResultConverter.ConvertToVersion1ResultXml(resultAsXml);
                    }
                    if (ProcedureCompleted != null)
                    {
                        ProcedureCompleted(m_ValiFrame.Sequencer.CurrentProcedure.ProcedureID, resultAsXml);
                    }
                }
                catch (Exception exception)
                {
                    VFLog2.Instance.Log(exception);
                }
            }
            else if (description.StartsWith("Station") && description.EndsWith("Complete"))
            {
                m_WorkSheetPath = null;
                m_WorkSheetDirectory = null;
            }
        }

        /// <summary>
        /// Checks the checkbox of the procedure and its parents if the procedure is required, otherwise unchecks it
        /// </summary>
        private void SelectProceduresInternal(VFProcedure procedure, IList<int> procedureIds)
        {
            // Tree node check states must be changed on the thread that owns the TreeView, so
            // calls from other threads are marshalled there with Invoke and this call returns.
            if (procedure.TreeNodeState.Node.TreeView.InvokeRequired)
            {
                procedure.TreeNodeState.Node.TreeView.Invoke((MethodInvoker)delegate
                {
                    SelectProceduresInternal(procedure, procedureIds);
                });
                return;
            }
            // Every procedure is unchecked first, so a selection replaces the previous one instead
            // of adding to it.
            procedure.TreeNodeState.Checked = false;
            if (procedureIds.Contains(procedure.ProcedureID))
            {
                procedure.TreeNodeState.Checked = true;
                VFSequenceTarget parent = procedure.SequenceParent;
                // Walks up through all sequence parents and checks each one, so the selected
                // procedure is reachable when the sequence runs. Parents without tree node state
                // are skipped.
                while (parent != null)
                {
                    if (parent.TreeNodeState != null)
                    {
                        parent.TreeNodeState.Checked = true;
                    }
                    parent = parent.SequenceParent;
                }
            }
        }

        /// <summary>
        /// Event will be fired every time the plugin status changes.
        /// </summary>
        public event StatusChangedEventHandler StatusChanged;
        /// <summary>
        /// Event will be fired after each executed procedure
        /// </summary>
        public event ProcedureCompletedEventHandler ProcedureCompleted;
        /// <summary>
        /// Event will be fired every time the plugin will request a connection change
        /// </summary>
        public event ConnectionChangeRequiredEventHandler ConnectionChangeRequired;
        /// <summary>
        /// Event will be fired every time the plugin updates the log
        /// </summary>
        public event LogChangedEventHandler LogChanged;
        /// <summary>
        /// Event will be fired for each Log entry added to the Log
        /// </summary>
        public event LogEntryChangedEventHandler LogEntryChanged;
        /// <summary>
        /// Event will be fired for different dialogs shown. The host application may request the input.
        /// </summary>
        public event DialogShowEventHandler DialogPopUp;

        private void OnLogChanged(object sender, VFLogEntryEventArgs args)
        {
            if (LogChanged != null)
            {
                LogChanged(args.LogEntry.ToString());
            }
            if (LogEntryChanged != null)
            {
                LogEntryChanged(args.LogEntry);
            }
        }
        /// <summary>
        /// Callback method managing the dialogs requested by the seuqence
        /// </summary>
        private void OnDialogShow(object sender, Form dialog, bool modal)
        {
            // Connection dialogs go to ConnectionChangeRequired whenever that event has a
            // subscriber. Only when it has none can they reach the ConnectionDialog branch of
            // DialogPopUp below.
            if ((dialog is ConnectionSetupDialog) && (this.ConnectionChangeRequired != null))
            {
                ConnectionChangeRequired(((ConnectionSetupDialog)dialog).GetConnection());
            }
            else
            {
                // Notify the host application about a new type of dialog
                if (DialogPopUp != null)
                {
                    VFDialogInformation diaInfo = new VFDialogInformation();
                    diaInfo.Dialog = dialog;
                    // Check for all the above pop up dialogs and create the specific event infotmation
                    if (dialog is VFSynchronizedUserActionForm)
                    {
                        VFSynchronizedUserActionForm actionForm = (VFSynchronizedUserActionForm)dialog;
                        diaInfo.DialogType = VFDialogE.UserInformationDialog;
                        diaInfo.ButtonText = new string[] { actionForm.GetButtonText() };
                        diaInfo.DialogText = actionForm.GetText();
                        diaInfo.DefaultDialogResult = DialogResult.OK;
                    }
                    else if (dialog is VFSynchronizedUserDecisionForm)
                    {
                        VFSynchronizedUserDecisionForm decisionForm = (VFSynchronizedUserDecisionForm)dialog;
                        diaInfo.DialogType = VFDialogE.UserDecisionDialog;
                        diaInfo.ButtonText = new string[] { decisionForm.GetOkButtonText(), decisionForm.GetNotOkButtonText() };
                        diaInfo.DialogText = decisionForm.GetText();
                        diaInfo.DefaultDialogResult = DialogResult.OK;
                    }
                    else if (dialog is ConnectionSetupDialog)
                    {
                        ConnectionSetupDialog connectionDialog = (ConnectionSetupDialog)dialog;
                        diaInfo.DialogType = VFDialogE.ConnectionDialog;
                        diaInfo.DialogText = connectionDialog.GetConnection().Description;
                        diaInfo.DialogImage = connectionDialog.GetConnection().ImageName;
                        diaInfo.Buttons = System.Windows.Forms.MessageBoxButtons.OK;
                        diaInfo.DefaultDialogResult = DialogResult.OK;
                    }
                    else if (dialog is VFMessageBox)
                    {
                        VFMessageBox msgBox = (VFMessageBox)dialog;
                        diaInfo.DialogType = VFDialogE.MessageBox;
                        diaInfo.DialogText = msgBox.MessageText;
                        diaInfo.Buttons = msgBox.MessageBoxButtons;
                        diaInfo.DefaultDialogResult = DialogResult.OK;
                    }
                    else
                    {
                        diaInfo.DialogType = VFDialogE.Form;
                        diaInfo.DialogText = dialog.Text;
                    }
                    // Fire the event
                    DialogPopUp(sender, diaInfo);
                    // Check the result and set it in the dialog
                    if (dialog is VFSynchronizedUserDecisionForm)
                    {
                        VFSynchronizedUserDecisionForm dform = (VFSynchronizedUserDecisionForm)dialog;
                        // The host's handler is expected to set DialogResult on the dialog it
                        // received. The switch maps that value onto a button press so the waiting
                        // sequence can go on. Ignore and any unmapped value leave the form
                        // untouched.
                        switch (diaInfo.Dialog.DialogResult)
                        {
                            case DialogResult.Yes:
                            case DialogResult.OK:
                                dform.PerformClick(ButtonE.Green);
                                break;
                            case DialogResult.No:
                                dform.PerformClick(ButtonE.Red);
                                break;
                            case DialogResult.Retry:
                                dform.PerformClick(ButtonE.Retry);
                                break;
                            case DialogResult.None:
                            // None is treated like Cancel, so a host that handles the event but
                            // sets no result causes the decision dialog to abort.
                            case DialogResult.Cancel:
                            case DialogResult.Abort:
                                dform.PerformClick(ButtonE.Cancel);
                                break;
                            case DialogResult.Ignore:
                                break;
                            default:
                                break;
                        }
                    }
                    if (dialog is VFSynchronizedUserActionForm)
                    {
                        VFSynchronizedUserActionForm aform = (VFSynchronizedUserActionForm)dialog;
                        switch (diaInfo.Dialog.DialogResult)
                        {
                            case DialogResult.OK:
                            case DialogResult.Yes:
                                aform.PerformActionButtonClick();
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // Without a DialogPopUp subscriber, the dialog is shown locally in this
                    // process.
                    if (modal)
                    {
                        dialog.ShowDialog();
                    }
                    else
                    {
                        dialog.Show();
                    }
                }
            }
        }
        #endregion

        #region Helper methods
        public VFProcedure GetProcedure(int procedureID)
        {
            VFCulture.UseInvariantCulture();
            // Returns the first procedure with a matching id, or null. Only the product's
            // top-level Procedures collection is searched.
            foreach (VFProcedure procedure in m_Product.Procedures)
            {
                if (procedure.ProcedureID == procedureID)
                {
                    return procedure;
                }
            }
            return null;
        }

        private VFProcedure GetProcedure(string name)
        {
            foreach (VFProcedure procedure in m_Product.Procedures)
            {
                if (procedure.Name == name)
                {
                    return procedure;
                }
            }
            return null;
        }
        #endregion

        #region Data Conversion

        /// <summary>
        /// Converts an VFObjectlist into an array of VFString
        /// </summary>
        private VFString[] GetVFStringArrayFromObjectList(VFObjectList list)
        {
            VFString[] result = new VFString[list.Count];
            int i = 0;
            foreach (VFObject obj in list)
            {
                result[i++] = new VFString(obj.Name, obj.ToString());
            }
            return result;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            VFCulture.UseInvariantCulture();
            // Removing works with a new delegate because delegates to the same instance method
            // compare equal. Without this, the singletons keep this object alive and keep raising
            // its events.
            VFLog2.Instance.NewLogEntryInsert -= new EventHandler<VFLogEntryEventArgs>(OnLogChanged);
            m_ValiFrame.StatusChanged -= new StatusChangedHandler(m_ValiFrame_StatusChanged);
            m_DialogManager.ShowDialogEvent -= OnDialogShow;
            m_ValiFrame.Dispose();
        }
        #endregion
    }
}
