/*
 * Saves the C-PHY plug-in's instrument configuration as an XML settings file and restores the
 * configure model from it. SaveAndLoadSettings starts from the CPhySettingsTemplate resource and
 * resets Offline flags. It fills in the folders for the chosen AWG model and the oscilloscope from
 * ConfigureModel values, writes the file, and passes its path to VFRemote before calling
 * InitApplication. LoadSavedSettings reads the same file back, checks that the expected nodes
 * exist, picks the AWG model, and copies addresses and offline flags into ConfigureModel. Both
 * directions share m_SettingFileName and the same XPath locations, so the reader and the writer
 * must be changed together.
 */
using TelbeRen.ConformanceTestsPlugInFramework.MainModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel;
using TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel;
using TelbeRen.ConformanceTestsPlugInFramework.TestModel;
using System.Xml;
using TelbeRen.CPhyConformanceTests.Properties;

namespace TelbeRen.CPhyConformanceTests
{
    /// <summary>
    /// Main model of the plug-in; it fills in the base class's type and kind fields and supplies
    /// license checks, companion plug-in names and settings load/save overrides.
    /// </summary>
    public class CPhyMainModel : MainModel
    {
        /// <summary>
        /// Passed to VFRemote.InitApplication once the settings file has been written.
        /// </summary>
        const string m_ProductName = "PlugInCPhy";
        /// <summary>
        /// Full path of PlugIn.vset under the common application data folder; set once in the
        /// constructor and used for both reading and writing.
        /// </summary>
        private string m_SettingFileName = null;

        /// <summary>
        /// Registers this plug-in's main, configure-model and test-model types and kind with the
        /// base class, then builds the settings path.
        /// </summary>
        public CPhyMainModel()
        {
            m_PlugInMainModelType = typeof(CPhyMainModel);
            m_PlugInKind = CPhyConformanceTestsConstants.PluginKind;
            m_AssemblyName = CPhyConformanceTestsConstants.AssemblyName;
            m_ConfigureModelType = typeof(ConfigureModel.ConfigureModel);
            m_TestModelType = typeof(TestModel.TestModel);
            // Only the path is built here; nothing in this class creates the CPhy folder, so the
            // StreamWriter in SaveAndLoadSettings needs that folder to exist.
            m_SettingFileName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "TelbeRen", "ValiFrame", "Settings", "CPhy", "PlugIn.vset");
        }

        /// <summary>
        /// Collects into a new set the option names the environment reports for M8085A and returns
        /// them; despite the name, the result is the available options, not a list of required
        /// ones.
        /// </summary>
        protected override HashSet<string> GetRequiredLicenses()
        {
            HashSet<string> availableOptions = new HashSet<string>();
            this.Environment.GetAvailableOptions("M8085A", availableOptions);
            return availableOptions;
        }

        /// <summary>
        /// Passes if any one of CTA, CDA or CNA is present; an empty set gives false.
        /// </summary>
        protected override bool AreRequiredLicensesAvailable(HashSet<string> availableOptions)
        {
            bool areLicensesAvailable = availableOptions.Contains("CTA") || availableOptions.Contains("CDA") || availableOptions.Contains("CNA");
            return areLicensesAvailable;
        }

        /// <summary>
        /// Fixed strings: this kind and the name returned by GetRequiredPlugInName identify the
        /// companion plug-in.
        /// </summary>
        protected override string GetRequiredPlugInKind()
        {
            return "C-Phy Frame Generator";
        }

        protected override string GetRequiredPlugInName()
        {
            return "C-PHY Editor";
        }

        /// <summary>
        /// Restores ConfigureModel only if the settings file exists. A file lacking any expected
        /// node, or any exception (bad XML, a missing property, an address with fewer than three
        /// parts, Offline text other than True/False), ends the load silently. Because AwgModel is
        /// assigned before the addresses, a failure partway through can leave AwgModel updated
        /// while the addresses and OfflineMode are not.
        /// </summary>
        public override void LoadSavedSettings()
        {
            if (File.Exists(m_SettingFileName))
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    bool valuesLoaded = false;

                    // Load the XML file.
                    using (var sr = new StreamReader(m_SettingFileName))
                    {
                        XmlReader reader = XmlReader.Create(sr);
                        xmlDoc.Load(reader);

                        // Returning inside the using still closes the reader, and no model value
                        // has been changed at this point.
                        if (!CheckIfValidFile(xmlDoc))
                            return;

                        // Let's first check to see what AWG model the user has selected.
                        XmlNode cphyConfigurationNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Property[@name='CPhy Configuration']");
                        // Unrecognised model text falls back to M8190, so with the current enum
                        // the default branch below is not reached.
                        AwgModelType awgModel = ConvertAwgStringToAwgModel(cphyConfigurationNode.InnerText);
                        (this.ConfigureModel as ConfigureModel.ConfigureModel).AwgModel.Value = awgModel;

                        switch (awgModel)
                        {
                            case AwgModelType.M8190: valuesLoaded = LoadM8190ASettings(xmlDoc); break;
                            case AwgModelType.M8195: valuesLoaded = LoadM8195ASettings(xmlDoc); break;
                            default: break;
                        }

                        // Then, load the oscilloscope settings.
                        bool oscValuesLoaded = LoadOscilloscopeSettings(xmlDoc);
                        // OfflineMode becomes true only when the selected AWG folders and the
                        // oscilloscope folder all have Offline set to True. The scope load is
                        // evaluated on its own line, so its address and flag are stored even when
                        // the AWG flags are false.
                        valuesLoaded = valuesLoaded && oscValuesLoaded;

                        (this.ConfigureModel as ConfigureModel.ConfigureModel).OfflineMode.Value = valuesLoaded;
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Checks only that the configuration property and the Instrument0, 1, 2 and 4 folders
        /// exist, whichever AWG model is selected; their Offline and Address properties are not
        /// checked here.
        /// </summary>
        private bool CheckIfValidFile(XmlDocument xmlDoc)
        {
            bool isFileValid = false;

            XmlNode cphyConfigurationNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Property[@name='CPhy Configuration']");
            XmlNode instrument1Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument1']");
            XmlNode instrument0Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument0']");
            XmlNode instrument4Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument4']");
            XmlNode instrument2Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument2']");

            if (cphyConfigurationNode != null && instrument1Node != null && instrument0Node != null && instrument4Node != null && instrument2Node != null)
                isFileValid = true;

            return isFileValid;
        }

        /// <summary>
        /// Reads the two M8190A folders. Example: Address "TCPIP0::hostA::h1::INSTR" split on ':'
        /// with empty entries removed gives [TCPIP0, hostA, h1, INSTR], so index 1 (hostA) goes to
        /// AwgHostIpAddress and index 2 (h1) to AwgOneHiSlip. Only index 2 of Instrument0's address
        /// is used, for AwgTwoHiSlip. Returns true only if both Offline texts convert to true.
        /// </summary>
        private bool LoadM8190ASettings(XmlDocument xmlDoc)
        {
            bool valid = false;

            // Send header.
            XmlNode instrument1Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument1']");
            XmlNode instrument1OfflinePropertyNode = instrument1Node.SelectSingleNode("Property[@name='Offline']");
            XmlNode instrument1AddressPropertyNode = instrument1Node.SelectSingleNode("Property[@name='Address']");

            // Clock.
            XmlNode instrument0Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument0']");
            XmlNode instrument0OfflinePropertyNode = instrument0Node.SelectSingleNode("Property[@name='Offline']");
            XmlNode instrument0AddressPropertyNode = instrument0Node.SelectSingleNode("Property[@name='Address']");

            string[] instrument1AddressValues = instrument1AddressPropertyNode.InnerText.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            string[] instrument0AddressValues = instrument0AddressPropertyNode.InnerText.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            (this.ConfigureModel as ConfigureModel.ConfigureModel).AwgHostIpAddress.Value = instrument1AddressValues[1];
            (this.ConfigureModel as ConfigureModel.ConfigureModel).AwgOneHiSlip.Value = instrument1AddressValues[2];
            (this.ConfigureModel as ConfigureModel.ConfigureModel).AwgTwoHiSlip.Value = instrument0AddressValues[2];

            valid = Convert.ToBoolean(instrument1OfflinePropertyNode.InnerText) && Convert.ToBoolean(instrument0OfflinePropertyNode.InnerText);

            return valid;
        }

        /// <summary>
        /// The M8195A uses only the Instrument4 folder; its address is split as in the M8190A case,
        /// and AwgTwoHiSlip keeps its previous value.
        /// </summary>
        private bool LoadM8195ASettings(XmlDocument xmlDoc)
        {
            bool valid = false;

            XmlNode instrument4Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument4']");
            XmlNode instrument4OfflinePropertyNode = instrument4Node.SelectSingleNode("Property[@name='Offline']");
            XmlNode instrument4AddressPropertyNode = instrument4Node.SelectSingleNode("Property[@name='Address']");

            string[] instrument4AddressValues = instrument4AddressPropertyNode.InnerText.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            (this.ConfigureModel as ConfigureModel.ConfigureModel).AwgHostIpAddress.Value = instrument4AddressValues[1];
            (this.ConfigureModel as ConfigureModel.ConfigureModel).AwgOneHiSlip.Value = instrument4AddressValues[2];
            valid = Convert.ToBoolean(instrument4OfflinePropertyNode.InnerText);

            return valid;
        }

        /// <summary>
        /// Copies Instrument2's Address text into OscilloscopeAddress without splitting it, and
        /// stores its Offline flag both in OscilloscopeOffline and as the return value.
        /// </summary>
        private bool LoadOscilloscopeSettings(XmlDocument xmlDoc)
        {
            bool valid = false;

            XmlNode instrument2Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument2']");
            XmlNode instrument2OfflinePropertyNode = instrument2Node.SelectSingleNode("Property[@name='Offline']");
            XmlNode instrument2AddressPropertyNode = instrument2Node.SelectSingleNode("Property[@name='Address']");

            (this.ConfigureModel as ConfigureModel.ConfigureModel).OscilloscopeAddress.Value = instrument2AddressPropertyNode.InnerText;

            valid = Convert.ToBoolean(instrument2OfflinePropertyNode.InnerText);
            (this.ConfigureModel as ConfigureModel.ConfigureModel).OscilloscopeOffline.Value = valid;

            return valid;
        }


        /// <summary>
        /// Rebuilds the settings file from the embedded template rather than editing the existing
        /// file, so anything not set here comes from the template. TurnOffAllInstruments runs
        /// first, and only then are the chosen AWG's folders and the oscilloscope folder written.
        /// Returns the result of VFRemote.InitApplication; exceptions from loading the template or
        /// writing the file are not caught here.
        /// </summary>
        protected override bool SaveAndLoadSettings()
        {
            bool valid = false;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(Resources.CPhySettingsTemplate);

            AwgModelType awgModelType = (AwgModelType)(this.ConfigureModel as ConfigureModel.ConfigureModel).AwgModel.Value;
            bool offlineMode = (bool)(this.ConfigureModel as ConfigureModel.ConfigureModel).OfflineMode.Value;

            // Select the Awg-Model node and update the configuration name.
            XmlNode awgModelNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Property[@name='CPhy Configuration']");
            awgModelNode.InnerText = ConvertAwgModelToString();

            // Turn-off all folders.
            TurnOffAllInstruments(xmlDoc);

            // Any AwgModel other than M8190 takes the M8195A branch; the folders of the unselected
            // model are not written here.
            if (awgModelType == AwgModelType.M8190)
                ConfigureM8190A(xmlDoc);
            else
                ConfigureM8195A(xmlDoc);

            ConfigureOscilloscope(xmlDoc);

            // Save the file.
            using (StreamWriter sw = new StreamWriter(m_SettingFileName))
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                XmlWriter w = XmlWriter.Create(sw, settings);
                xmlDoc.Save(w);
            }

            // Called after the using block has closed the file, so the file at this path is fully
            // written by the time VFRemote receives it.
            this.VFRemote.SetConfigurationFileName(m_SettingFileName);
            valid = this.VFRemote.InitApplication(m_ProductName);

            return valid;
        }

        /// <summary>
        /// Sets the Offline property of every folder directly under the 'Instruments' folder to
        /// "False". These are four-level paths, one level above the Instrument folders that the
        /// other methods address.
        /// </summary>
        private void TurnOffAllInstruments(XmlDocument xmlDoc)
        {
            // Open the 'Instruments' node.
            XmlNodeList configurationFolderNodes = xmlDoc.SelectNodes("/Folder/Folder/Folder[@name='Instruments']/Folder");

            foreach (XmlNode configurationFolderNode in configurationFolderNodes)
            {
                XmlNode configurationPropertyNode = configurationFolderNode.SelectSingleNode("Property[@name='Offline']");
                configurationPropertyNode.InnerText = "False";
            }
        }

        /// <summary>
        /// Writes the M8190A pair: Instrument1 and Instrument0 both get the global OfflineMode flag
        /// and addresses sharing the host. For example, host hostA with h1 and h2 gives
        /// "TCPIP0::hostA::h1::INSTR" and "TCPIP0::hostA::h2::INSTR", which LoadM8190ASettings
        /// splits back into these fields.
        /// </summary>
        private void ConfigureM8190A(XmlDocument xmlDoc)
        {
            // Get UI values.
            bool offlineMode = (bool)(this.ConfigureModel as ConfigureModel.ConfigureModel).OfflineMode.Value;
            string awgHostIpAddress = (string)(this.ConfigureModel as ConfigureModel.ConfigureModel).AwgHostIpAddress.Value;
            string awgOneHiSlip = (string)(this.ConfigureModel as ConfigureModel.ConfigureModel).AwgOneHiSlip.Value;
            string awgTwoHiSlip = (string)(this.ConfigureModel as ConfigureModel.ConfigureModel).AwgTwoHiSlip.Value;

            // Send header.
            XmlNode instrument1Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument1']");
            XmlNode instrument1OfflinePropertyNode = instrument1Node.SelectSingleNode("Property[@name='Offline']");
            XmlNode instrument1AddressPropertyNode = instrument1Node.SelectSingleNode("Property[@name='Address']");

            // Clock.
            XmlNode instrument0Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument0']");
            XmlNode instrument0OfflinePropertyNode = instrument0Node.SelectSingleNode("Property[@name='Offline']");
            XmlNode instrument0AddressPropertyNode = instrument0Node.SelectSingleNode("Property[@name='Address']");

            // Update the selected node values.
            instrument1OfflinePropertyNode.InnerText = offlineMode.ToString();
            instrument0OfflinePropertyNode.InnerText = offlineMode.ToString();
            instrument1AddressPropertyNode.InnerText = "TCPIP0::" + awgHostIpAddress + "::" + awgOneHiSlip + "::" + "INSTR";
            instrument0AddressPropertyNode.InnerText = "TCPIP0::" + awgHostIpAddress + "::" + awgTwoHiSlip + "::" + "INSTR";

        }

        /// <summary>
        /// Same as ConfigureM8190A, but only for the Instrument4 folder; AwgTwoHiSlip is not used.
        /// </summary>
        private void ConfigureM8195A(XmlDocument xmlDoc)
        {
            // Get UI values.
            bool offlineMode = (bool)(this.ConfigureModel as ConfigureModel.ConfigureModel).OfflineMode.Value;
            string awgHostIpAddress = (string)(this.ConfigureModel as ConfigureModel.ConfigureModel).AwgHostIpAddress.Value;
            string awgOneHiSlip = (string)(this.ConfigureModel as ConfigureModel.ConfigureModel).AwgOneHiSlip.Value;

            // Open the 'Instrument4' node.
            XmlNode instrument4Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument4']");
            XmlNode instrument4OfflinePropertyNode = instrument4Node.SelectSingleNode("Property[@name='Offline']");
            XmlNode instrument4AddressPropertyNode = instrument4Node.SelectSingleNode("Property[@name='Address']");

            // Update the selected node values.
            instrument4OfflinePropertyNode.InnerText = offlineMode.ToString();
            instrument4AddressPropertyNode.InnerText = "TCPIP0::" + awgHostIpAddress + "::" + awgOneHiSlip + "::" + "INSTR";
        }

        /// <summary>
        /// The scope is marked offline when either its own flag or the global OfflineMode is true.
        /// Its address is stored exactly as entered, without the TCPIP0 wrapping used for the AWGs.
        /// </summary>
        private void ConfigureOscilloscope(XmlDocument xmlDoc)
        {
            bool offlineMode = (bool)(this.ConfigureModel as ConfigureModel.ConfigureModel).OscilloscopeOffline.Value || (bool)(this.ConfigureModel as ConfigureModel.ConfigureModel).OfflineMode.Value;
            string oscilloscopeAddress = (string)(this.ConfigureModel as ConfigureModel.ConfigureModel).OscilloscopeAddress.Value;

            XmlNode instrument2Node = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument2']");
            XmlNode instrument2OfflinePropertyNode = instrument2Node.SelectSingleNode("Property[@name='Offline']");
            XmlNode instrument2AddressPropertyNode = instrument2Node.SelectSingleNode("Property[@name='Address']");

            // Update the selected node values.
            instrument2OfflinePropertyNode.InnerText = offlineMode.ToString();
            instrument2AddressPropertyNode.InnerText = oscilloscopeAddress;
        }

        /// <summary>
        /// Inverse of ConvertAwgStringToAwgModel; a value outside the enum falls back to "M8190A".
        /// </summary>
        private string ConvertAwgModelToString()
        {
            AwgModelType awgModelType = (AwgModelType)(this.ConfigureModel as ConfigureModel.ConfigureModel).AwgModel.Value;

            switch (awgModelType)
            {
                case AwgModelType.M8190: return "M8190A";
                case AwgModelType.M8195: return "M8195A";
                default: return "M8190A";
            }
        }

        /// <summary>
        /// Exact, case-sensitive match; any other text, including an empty string, maps to M8190.
        /// </summary>
        private AwgModelType ConvertAwgStringToAwgModel(string awgModel)
        {
            AwgModelType awgModelType = AwgModelType.M8190;

            switch (awgModel)
            {
                case "M8190A": awgModelType = AwgModelType.M8190; break;
                case "M8195A": awgModelType = AwgModelType.M8195; break;
                default: awgModelType = AwgModelType.M8190; break;
            }

            return awgModelType;
        }
    }
}
