/*
 * Bridges the plug-in's configuration model and an XML instrument-settings file, and holds the
 * table of named limit specifications that tests look up. LoadSavedSettings reads the settings
 * file, checks that the expected instrument folders exist, and copies addresses, connection names
 * and offline flags into ConfigureModel. SaveAndLoadSettings goes the other way: it fills an
 * embedded template from ConfigureModel, writes it over the same file and hands that file to
 * VFRemote. The generator model, read from the file or from ConfigureModel, decides which
 * Instrument folders are read or written. DefineSpecs builds default limits, LoadSpec overlays
 * values from a spec file by name, and GetSpec returns them.
 */
using TelbeRen.ConformanceTestsPlugInFramework.MainModel;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using SpecialFolder = System.Environment.SpecialFolder;

namespace TelbeRen.DPhyConformanceTests
{
    /// <summary>
    /// All instrument state lives in ConfigureModel, which every method reaches by casting with
    /// "as" to ConfigureModel.ConfigureModel. If the base class held any other configure type, the
    /// casts would yield null and the following member access would throw.
    /// </summary>
    public class DPhyMainModel : MainModel
    {
        /// <summary>
        /// Product name passed to VFRemote.InitApplication after the settings file has been
        /// written.
        /// </summary>
        const string m_ProductName = "PlugInDPhy";
        /// <summary>
        /// Unit codes passed to VFValue as they stand. CreateSpecification always uses UnitCycles
        /// for the cycle bounds and the caller's unit for the main bounds.
        /// </summary>
        static readonly UnitType UnitNone = 0;
        static readonly UnitType UnitCycles = 1;
        static readonly UnitType UnitTime = 5;
        static readonly UnitType UnitVoltage = 8;
        static readonly UnitType UnitUI = 15;
        static readonly UnitType UnitBitErrorRatio = 17;
        static readonly UnitType UnitRejectionTime = 20;
        /// <summary>
        /// Fixed in the constructor and shared by LoadSavedSettings and SaveAndLoadSettings, so the
        /// saved file is the one read back on the next load.
        /// </summary>
        string m_SettingFileName;
        /// <summary>
        /// Scalar limits. DefineSpecs rebuilds this list, LoadSpecFile replaces or appends entries
        /// by Name, and GetSpec searches it.
        /// </summary>
        private List<VFSpecification> m_Specs = new List<VFSpecification>();
        /// <summary>
        /// Limits built from parallel arrays. The list is kept separately from m_Specs and GetSpec
        /// does not search it.
        /// </summary>
        private List<VFUserDefinedSpecification> m_UserSpecs = new List<VFUserDefinedSpecification>();

        /// <summary>
        /// Sets the base class's plug-in identity and the model types it works with, then builds
        /// the settings path under the machine-wide common application data folder.
        /// </summary>
        public DPhyMainModel()
        {
            m_PlugInMainModelType = typeof(DPhyMainModel);
            m_PlugInKind = "MIPI D-PHY CTS";
            m_AssemblyName = "TelbeRen.DPhyConformanceTests";
            m_ConfigureModelType = typeof(ConfigureModel.ConfigureModel);
            m_TestModelType = typeof(TestModel.TestModel);
            
            m_SettingFileName = Path.Combine(System.Environment.GetFolderPath(SpecialFolder.CommonApplicationData), "TelbeRen", "ValiFrame", "Settings", "DPhy", "PlugIn.vset");
        }

        /// <summary>
        /// Starts from an empty set, so the result holds only the option names that
        /// Environment.GetAvailableOptions adds for the given instrument identifier. If it adds
        /// none, AreRequiredLicensesAvailable returns false for that set.
        /// </summary>
        protected override HashSet<string> GetRequiredLicenses()
        {
            HashSet<string> availableOptions = new HashSet<string>();
            Environment.GetAvailableOptions("M8085A", availableOptions);
            return availableOptions;
        }
        protected override bool AreRequiredLicensesAvailable(HashSet<string> availableOptions)
        {
            // Any one of the three option codes is enough. For example, a set holding only "DNA"
            // passes, while an empty set or one holding only unrelated names fails.
            bool licenseForSignalGeneration = availableOptions.Contains("DTA") || availableOptions.Contains("DDA") || availableOptions.Contains("DNA");
            return licenseForSignalGeneration;
        }
        
        /// <summary>
        /// This override and GetRequiredPlugInName return fixed strings naming the kind and name of
        /// the companion plug-in.
        /// </summary>
        protected override string GetRequiredPlugInKind()
        {
            return "MIPI D-PHY Editor";
        }

        protected override string GetRequiredPlugInName()
        {
            return "D-PHY Editor";
        }

        /// <summary>
        /// When the file is absent, nothing in ConfigureModel changes. Any exception raised inside
        /// the try is swallowed: malformed XML, a missing node (null dereference), an address with
        /// too few parts, or non-boolean offline text. ConfigureModel then keeps whatever values
        /// were assigned before the failure.
        /// </summary>
        public override void LoadSavedSettings()
        {
            if (File.Exists(m_SettingFileName))
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    bool offline = false;
                    // The using block disposes the StreamReader once loading and copying are
                    // finished, on both normal and early return.
                    using (StreamReader sr = new StreamReader(m_SettingFileName))
                    {
                        XmlReader reader = XmlReader.Create(sr);

                        xmlDoc.Load(reader);

                        // Returning here leaves ConfigureModel untouched when any required folder
                        // is missing. Instrument10 is not among the checked folders, so if it is
                        // missing, LoadOscilloscopeSettings throws and the catch below absorbs the
                        // exception.
                        if (!CheckIfValidFile(xmlDoc))
                            return;

                        // Same XPath that SaveAndLoadSettings writes the model string to, so a
                        // file saved here round-trips through ConvertAwgStringToAwgModel.
                        XmlNode mipiConf = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Property[@name='Mipi Configuration']");
                        // Unrecognised text falls back to the default inside
                        // ConvertAwgStringToAwgModel, so this assignment always receives one of
                        // the two enum values.
                        AwgModelType awgModel = ConvertAwgStringToAwgModel(mipiConf.InnerText);
                        (ConfigureModel as ConfigureModel.ConfigureModel).AwgModel.Value = awgModel;

                        // Only the two known model values load generator settings. Any other value
                        // leaves offline at false.
                        if (awgModel == AwgModelType.M8190)
                            offline = LoadM8190ASettings(xmlDoc);
                        else if (awgModel == AwgModelType.M8195)
                            offline = LoadM8195ASettings(xmlDoc);
                        
                        // The oscilloscope folder is read for every model, and it sets
                        // OscilloscopeAddress and OscilloscopeOffline as a side effect.
                        bool dcaOffline = LoadOscilloscopeSettings(xmlDoc);
                        // The overall flag is true only when both the generators and the
                        // oscilloscope are offline. For example, generators "True" and
                        // oscilloscope "False" give OfflineMode false.
                        offline = offline && dcaOffline;

                        (ConfigureModel as ConfigureModel.ConfigureModel).OfflineMode.Value = offline;
                    }
                }
                catch (Exception)
                { }

            }
        }

        /// <summary>
        /// Reads the two generator folders Instrument1 and Instrument0, the same folders
        /// ConfigureM8190A writes. The host comes from Instrument1 alone, and each folder
        /// contributes its connection name.
        /// </summary>
        private bool LoadM8190ASettings(XmlDocument xmlDoc)
        {
            bool awgOffline = false;
            XmlNode awgOneNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument1']");
            XmlNode awgOneOffline = awgOneNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode awgOneAddress = awgOneNode.SelectSingleNode("Property[@name='Address']");
            XmlNode awgTwoNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument0']");
            XmlNode awgTwoOffline = awgTwoNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode awgTwoAddress = awgTwoNode.SelectSingleNode("Property[@name='Address']");

            // Addresses are written as TCPIP0::host::name::INSTR. Splitting on ':' with empty
            // entries removed turns "TCPIP0::H::S::INSTR" into ["TCPIP0","H","S","INSTR"], so
            // index 1 is the host and index 2 is the connection name. A value with fewer parts
            // throws IndexOutOfRangeException, which LoadSavedSettings swallows.
            string[] awgOneStringParts = awgOneAddress.InnerText.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            string[] awgTwoStringParts = awgTwoAddress.InnerText.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            (ConfigureModel as ConfigureModel.ConfigureModel).AwgHostIpAddress.Value = awgOneStringParts[1];
            (ConfigureModel as ConfigureModel.ConfigureModel).AwgOneHiSlip.Value = awgOneStringParts[2];
            (ConfigureModel as ConfigureModel.ConfigureModel).AwgTwoHiSlip.Value = awgTwoStringParts[2];

            // Both folders must read as true. Convert.ToBoolean accepts "True" or "False" in any
            // letter case and throws FormatException for other text.
            awgOffline = Convert.ToBoolean(awgOneOffline.InnerText) && Convert.ToBoolean(awgTwoOffline.InnerText);

            return awgOffline;
        }

        /// <summary>
        /// Mirrors ConfigureM8195A. Instrument2 is the clock folder, and Instrument3, Instrument4
        /// and Instrument5 are the first, second and third generators, whatever the local variable
        /// names suggest.
        /// </summary>
        private bool LoadM8195ASettings(XmlDocument xmlDoc)
        {
            // get setting for AWG 1 not needed.
            bool awgOffline = false;
            XmlNode awgOneNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument2']");
            XmlNode awgOneOffline = awgOneNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode awgOneAddress = awgOneNode.SelectSingleNode("Property[@name='Address']");
            XmlNode awgTwoNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument3']");
            XmlNode awgTwoOffline = awgTwoNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode awgTwoAddress = awgTwoNode.SelectSingleNode("Property[@name='Address']");
            XmlNode awgThreeNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument4']");
            XmlNode awgThreeOffline = awgThreeNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode awgThreeAddress = awgThreeNode.SelectSingleNode("Property[@name='Address']");
            XmlNode awgFourNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument5']");
            XmlNode awgFourOffline = awgFourNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode awgFourAddress = awgFourNode.SelectSingleNode("Property[@name='Address']");

            // The clock's parts feed only ClockSyncHiSlip. The host is taken from Instrument3, the
            // folder ConfigureM8195A writes for the first generator.
            string[] clockStringParts = awgOneAddress.InnerText.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            string[] awgTwoStringParts = awgTwoAddress.InnerText.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            string[] awgThreeStringParts = awgThreeAddress.InnerText.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            string[] awgFourStringParts = awgFourAddress.InnerText.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            (ConfigureModel as ConfigureModel.ConfigureModel).AwgHostIpAddress.Value = awgTwoStringParts[1];

            (ConfigureModel as ConfigureModel.ConfigureModel).AwgOneHiSlip.Value = awgTwoStringParts[2];
            (ConfigureModel as ConfigureModel.ConfigureModel).AwgTwoHiSlip.Value = awgThreeStringParts[2];
            (ConfigureModel as ConfigureModel.ConfigureModel).AwgThreeHiSlip.Value = awgFourStringParts[2];
            (ConfigureModel as ConfigureModel.ConfigureModel).ClockSyncHiSlip.Value = clockStringParts[2];

            // The clock module's offline flag is not part of this result; only the first
            // generator counts, since it is written for every number of generators.
            awgOffline = Convert.ToBoolean(awgTwoOffline.InnerText);

            return awgOffline;
        }
        /// <summary>
        /// Instrument10's address is copied whole, not split, because ConfigureOscilloscope writes
        /// it verbatim. The offline flag is stored in OscilloscopeOffline and also returned for
        /// LoadSavedSettings to combine.
        /// </summary>
        private bool LoadOscilloscopeSettings(XmlDocument xmlDoc)
        {
            bool offline = false;

            XmlNode dcaNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument10']");
            XmlNode dcaOffline = dcaNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode dcaAddress = dcaNode.SelectSingleNode("Property[@name='Address']");

            (ConfigureModel as ConfigureModel.ConfigureModel).OscilloscopeAddress.Value = dcaAddress.InnerText;

            offline = Convert.ToBoolean(dcaOffline.InnerText);

            (ConfigureModel as ConfigureModel.ConfigureModel).OscilloscopeOffline.Value = offline;

            return offline;
        }
        /// <summary>
        /// Checks only for presence: the model property and all six folders Instrument0 through
        /// Instrument5 must exist, whichever model the file names. Their contents are not inspected
        /// here.
        /// </summary>
        private bool CheckIfValidFile(XmlDocument xmlDoc)
        {
            bool valid = false;

            XmlNode mipiConf = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Property[@name='Mipi Configuration']");

            XmlNode awgOneNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument1']");
            XmlNode awgTwoNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument0']");
            XmlNode awgThreeNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument2']");
            XmlNode awgFourNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument3']");
            XmlNode awgFiveNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument4']");
            XmlNode awgSixNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument5']");
            
            if (mipiConf != null &&
                awgOneNode != null &&
                awgTwoNode != null &&
                awgThreeNode != null &&
                awgFourNode != null &&
                awgFiveNode != null &&
                awgSixNode != null)
                valid = true;

            return valid;
        }

        /// <summary>
        /// Order matters: the template is loaded, all offline flags are reset, the model-specific
        /// and oscilloscope values are filled in, the file is written, and only then is VFRemote
        /// pointed at it and initialised. The return value is InitApplication's result.
        /// File-writing exceptions are not caught here.
        /// </summary>
        protected override bool SaveAndLoadSettings()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Starting from the embedded template on every save means nothing from the previous
            // file survives except what ConfigureModel currently holds.
            xmlDoc.LoadXml(Properties.Resources.DPhySettingsTemplate);

            AwgModelType awgModel = (AwgModelType)(ConfigureModel as ConfigureModel.ConfigureModel).AwgModel.Value;
            bool configureOfflineMode = (bool)(ConfigureModel as ConfigureModel.ConfigureModel).OfflineMode.Value;
            
            XmlNode mipiConf = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Property[@name='Mipi Configuration']");
            // Writes one of the two model strings so the next LoadSavedSettings picks the same
            // branch.
            mipiConf.InnerText = AwgModelToString();

            // Must run before the configure steps. Every Offline property becomes "False", and any
            // instrument those steps do not touch keeps "False" in the saved file.
            TurnOffAllInstruments(xmlDoc);

            // Any model other than the first takes the else branch, whereas LoadSavedSettings
            // tests both values explicitly.
            if (awgModel == AwgModelType.M8190)
                ConfigureM8190A(xmlDoc);
            else
                ConfigureM8195A(xmlDoc);

            ConfigureOscilloscope(xmlDoc);

            // StreamWriter creates or overwrites the file. It throws DirectoryNotFoundException if
            // the Settings folder chain does not exist.
            using (StreamWriter sw = new StreamWriter(m_SettingFileName))
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                XmlWriter xmlWriter = XmlWriter.Create(sw, xmlWriterSettings);

                xmlDoc.Save(xmlWriter);
            }

            // The file name is handed over before InitApplication is called with m_ProductName, so
            // initialisation happens after the new file is on disk.
            VFRemote.SetConfigurationFileName(m_SettingFileName);
            bool success = VFRemote.InitApplication(m_ProductName);
            
            return success;
        }
        /// <summary>
        /// Selects every Folder directly under the third-level folder named Instruments. Each one
        /// must contain an Offline property, otherwise SelectSingleNode returns null and the
        /// assignment throws NullReferenceException.
        /// </summary>
        private void TurnOffAllInstruments(XmlDocument xmlDoc)
        {
            XmlNodeList instruments = xmlDoc.SelectNodes("/Folder/Folder/Folder[@name='Instruments']/Folder");

            XmlNode offline;

            foreach (XmlNode instrument in instruments)
            {
                offline = instrument.SelectSingleNode("Property[@name='Offline']");
                offline.InnerText = "False";
            }


        }
        /// <summary>
        /// Writes the global OfflineMode to both generator folders and builds both addresses from
        /// one shared host. For example, host H and name S produce "TCPIP0::H::S::INSTR", which
        /// LoadM8190ASettings splits back into H and S.
        /// </summary>
        private void ConfigureM8190A(XmlDocument xmlDoc)
        {
            bool offlineMode = (bool)(ConfigureModel as ConfigureModel.ConfigureModel).OfflineMode.Value;
            string awgHostIpAddress = (string)(ConfigureModel as ConfigureModel.ConfigureModel).AwgHostIpAddress.Value;
            string awgOneHiSlip = (string)(ConfigureModel as ConfigureModel.ConfigureModel).AwgOneHiSlip.Value;
            string awgTwoHiSlip = (string)(ConfigureModel as ConfigureModel.ConfigureModel).AwgTwoHiSlip.Value;

            XmlNode awgOneNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument1']");
            XmlNode awgOneOffline = awgOneNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode awgOneAddress = awgOneNode.SelectSingleNode("Property[@name='Address']");
            XmlNode awgTwoNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument0']");
            XmlNode awgTwoOffline = awgTwoNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode awgTwoAddress = awgTwoNode.SelectSingleNode("Property[@name='Address']");

            awgOneOffline.InnerText = offlineMode.ToString();
            awgTwoOffline.InnerText = offlineMode.ToString();
            awgOneAddress.InnerText = "TCPIP0::" + awgHostIpAddress + "::" + awgOneHiSlip + "::INSTR";
            awgTwoAddress.InnerText = "TCPIP0::" + awgHostIpAddress + "::" + awgTwoHiSlip + "::INSTR";
        }

        /// <summary>
        /// Address and offline handling are separate steps. Addresses are written for every
        /// non-empty connection name, whatever the generator count, while offline flags follow
        /// NumberOfAwgs. Folder roles match LoadM8195ASettings: Instrument2 is the clock, and
        /// Instrument3 to Instrument5 are generators one to three.
        /// </summary>
        private void ConfigureM8195A(XmlDocument xmlDoc)
        {
            bool offlineMode = (bool)(ConfigureModel as ConfigureModel.ConfigureModel).OfflineMode.Value;
            NumberOfAwgsType numberAwgs = (NumberOfAwgsType)(ConfigureModel as ConfigureModel.ConfigureModel).NumberOfAwgs.Value;
            string awgHostIpAddress = (string)(ConfigureModel as ConfigureModel.ConfigureModel).AwgHostIpAddress.Value;
            string clockSyncHiSlip = (string)(ConfigureModel as ConfigureModel.ConfigureModel).ClockSyncHiSlip.Value;
            string awgOneHiSlip = (string)(ConfigureModel as ConfigureModel.ConfigureModel).AwgOneHiSlip.Value;
            string awgTwoHiSlip = (string)(ConfigureModel as ConfigureModel.ConfigureModel).AwgTwoHiSlip.Value;
            string awgThreeHiSlip = (string)(ConfigureModel as ConfigureModel.ConfigureModel).AwgThreeHiSlip.Value;

            XmlNode clockNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument2']");
            XmlNode clockOffline = clockNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode clockAddress = clockNode.SelectSingleNode("Property[@name='Address']");
            XmlNode awgOneNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument3']");
            XmlNode awgOneOffline = awgOneNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode awgOneAddress = awgOneNode.SelectSingleNode("Property[@name='Address']");
            XmlNode awgTwoNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument4']");
            XmlNode awgTwoOffline = awgTwoNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode awgTwoAddress = awgTwoNode.SelectSingleNode("Property[@name='Address']");
            XmlNode awgThreeNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument5']");
            XmlNode awgThreeOffline = awgThreeNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode awgThreeAddress = awgThreeNode.SelectSingleNode("Property[@name='Address']");

            
            // An empty or null connection name leaves the template's address in that folder, so
            // the saved file carries the template value for it.
            if(!String.IsNullOrEmpty(clockSyncHiSlip))
                clockAddress.InnerText = "TCPIP0::" + awgHostIpAddress + "::" + clockSyncHiSlip + "::INSTR";
            if (!String.IsNullOrEmpty(awgOneHiSlip))
                awgOneAddress.InnerText = "TCPIP0::" + awgHostIpAddress + "::" + awgOneHiSlip + "::INSTR";
            if (!String.IsNullOrEmpty(awgTwoHiSlip))
                awgTwoAddress.InnerText = "TCPIP0::" + awgHostIpAddress + "::" + awgTwoHiSlip + "::INSTR";
            if (!String.IsNullOrEmpty(awgThreeHiSlip))
                awgThreeAddress.InnerText = "TCPIP0::" + awgHostIpAddress + "::" + awgThreeHiSlip + "::INSTR";

            // Only these three counts set any flag. A count outside them leaves every generator
            // and clock at the "False" written by TurnOffAllInstruments.
            switch (numberAwgs)
            {
                // With one generator only its flag follows OfflineMode; the clock keeps "False".
                case NumberOfAwgsType.AWG1:
                    awgOneOffline.InnerText = offlineMode.ToString();
                    break;
                // Two or more generators also set the clock's flag, and each further generator
                // adds its own folder.
                case NumberOfAwgsType.AWG2:
                    clockOffline.InnerText = offlineMode.ToString();
                    awgOneOffline.InnerText = offlineMode.ToString();
                    awgTwoOffline.InnerText = offlineMode.ToString();
                    break;
                case NumberOfAwgsType.AWG3:
                    clockOffline.InnerText = offlineMode.ToString();
                    awgOneOffline.InnerText = offlineMode.ToString();
                    awgTwoOffline.InnerText = offlineMode.ToString();
                    awgThreeOffline.InnerText = offlineMode.ToString();
                    break;
            }

        }

        /// <summary>
        /// Either flag forces offline. For example, OscilloscopeOffline false with OfflineMode true
        /// writes "True". The address is written exactly as stored in ConfigureModel.
        /// </summary>
        private void ConfigureOscilloscope(XmlDocument xmlDoc)
        {
            bool oscilloscopeOffline = (bool)(ConfigureModel as ConfigureModel.ConfigureModel).OscilloscopeOffline.Value
                || (bool)(ConfigureModel as ConfigureModel.ConfigureModel).OfflineMode.Value;
            string oscilloscopeAddress = (string)(ConfigureModel as ConfigureModel.ConfigureModel).OscilloscopeAddress.Value;

            XmlNode dcaNode = xmlDoc.SelectSingleNode("/Folder/Folder/Folder/Folder/Folder[@name='Instrument10']");
            XmlNode dcaOffline = dcaNode.SelectSingleNode("Property[@name='Offline']");
            XmlNode dcaAddress = dcaNode.SelectSingleNode("Property[@name='Address']");

            dcaOffline.InnerText = oscilloscopeOffline.ToString();
            dcaAddress.InnerText = oscilloscopeAddress;
        }

        /// <summary>
        /// The default maps any unknown enum value to the first string, so the file always names
        /// one of the two models.
        /// </summary>
        private string AwgModelToString()
        {
            AwgModelType awgModel = (AwgModelType)(ConfigureModel as ConfigureModel.ConfigureModel).AwgModel.Value;
            switch (awgModel)
            {
                case AwgModelType.M8190:
                    return "M8190A";
                case AwgModelType.M8195:
                    return "M8195A";
                default:
                    return "M8190A";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any other text, including null (which matches no
        /// case), returns the initial default.
        /// </summary>
        private AwgModelType ConvertAwgStringToAwgModel(string awgModel)
        {
            AwgModelType result = AwgModelType.M8190;

            switch(awgModel)
            {
                case "M8190A":
                    result = AwgModelType.M8190;
                    break;
                case "M8195A":
                    result = AwgModelType.M8195;
                    break;
            }

            return result;
        }
        
        /// <summary>
        /// Linear search returning the first entry whose Name equals the argument by ordinal string
        /// comparison. Only m_Specs is searched. Before DefineSpecs or LoadSpec has run the list is
        /// empty, so every lookup throws ApplicationException.
        /// </summary>
        public VFSpecification GetSpec(string name)
        {
            foreach (VFSpecification spec in m_Specs)
            {
                if (spec.Name == name)
                    return spec;
            }
            throw new ApplicationException("Spec with name " + name + " was requested, but it does not exist.");
        }
        #region Load and save specs
        public void LoadSpec(String specName)
        {
            // Dots are removed from the spec name, so "1.2" becomes "Spec12.spec" in the
            // Settings\DPhy folder under the Root directory.
            String fullPath = Path.Combine(
                VFDirectories.GetDirectory("Root"),
                "Settings", "DPhy", "Spec" + specName.Replace(".", "") + ".spec");

            // Resetting to defaults first keeps values from a previously loaded spec file from
            // leaking into this one. When the file is absent, only the defaults remain.
            DefineSpecs();
            if (File.Exists(fullPath))
                LoadSpecFile(fullPath);
        }

        /// <summary>
        /// Reads the file into a DataSet and merges its rows into the two lists by Name. The stream
        /// is closed right after ReadXml, before the rows are processed.
        /// </summary>
        private void LoadSpecFile(String filename)
        {
            FileStream fs = File.OpenRead(filename);
            DataSet dataSet = new DataSet();
            dataSet.ReadXml(fs);
            fs.Close();
            // Either table may be missing from the file, and a missing table is simply skipped.
            DataTable specTable = dataSet.Tables["VFSpecification"];
            DataTable specTable1Dim = dataSet.Tables["VF1DimSpecification"];
            if (specTable != null)
            {
                for (int i = 0; i < specTable.Rows.Count; i++)
                {
                    int j;
                    VFSpecification newSpec = VFSpecification.LoadFromDataTable(specTable, i);
                    // Replaces the first entry with the same Name and stops. Breaking out leaves j
                    // below Count, which is how the check after the loop tells a replacement from
                    // a new name.
                    for (j = 0; j < m_Specs.Count; j++)
                    {
                        if (m_Specs[j].Name == newSpec.Name)
                        {
                            m_Specs[j] = newSpec;
                            break;
                        }
                    }
                    // j equals Count only when the loop ran to the end without a match. For
                    // example, with n entries and no match, j is n and the row is appended at the
                    // end; a match at index 0 replaces that entry and nothing is added.
                    if (j == m_Specs.Count)
                        m_Specs.Add(newSpec);
                }
            }
            if (specTable1Dim != null)
            {
                // Same merge rule for the user-defined table, applied to m_UserSpecs.
                for (int i = 0; i < specTable1Dim.Rows.Count; i++)
                {
                    int j;
                    VFUserDefinedSpecification newSpec = VFUserDefinedSpecification.LoadFromDataTable(specTable1Dim, i);
                    for (j = 0; j < m_UserSpecs.Count; j++)
                    {
                        if (m_UserSpecs[j].Name == newSpec.Name)
                        {
                            m_UserSpecs[j] = newSpec;
                            break;
                        }
                    }
                    if (j == m_UserSpecs.Count)
                        m_UserSpecs.Add(newSpec);
                }
            }
        }

        #endregion
        /// <summary>
        /// Main bounds use the caller's unit and cycle bounds always use UnitCycles. For example,
        /// ("T_HS-Prepare", 40e-9, 85e-9, 4, 6, UnitTime) gives a time range of 40 to 85
        /// nanoseconds and a cycle range of 4 to 6.
        /// </summary>
        private static VFSpecification CreateSpecification(string name, double min, double max, double minCycles, double maxCycles, UnitType unit)
        {
            return new VFSpecification(name, new VFValue(min, unit), new VFValue(max, unit), new VFValue(minCycles, UnitCycles), new VFValue(maxCycles, UnitCycles));
        }

        /// <summary>
        /// Clears both lists, so any values merged from a spec file are discarded; LoadSpec relies
        /// on this before merging. Entries are added in the order written here. V_INT and
        /// DeltaV_CMRX-HF appear in both lists as separate objects.
        /// </summary>
        public void DefineSpecs()
        {
            m_Specs.Clear();
            m_UserSpecs.Clear();

            VFSpecification specification;

            // Voltage limits with both cycle bounds at zero, the pattern for most entries below.
            specification = CreateSpecification("V_OH", 1.1, 1.3, 0, 0, UnitVoltage);
            specification.Description = "LP High Level";
            m_Specs.Add(specification);
            specification = CreateSpecification("V_OL", -0.05, 0.05, 0, 0, UnitVoltage);
            specification.Description = "LP Low Level";
            m_Specs.Add(specification);

            specification = CreateSpecification("V_IH", 0.880, 1.3, 0, 0, UnitVoltage);
            specification.Description = "LP logic 1 input voltage";
            m_Specs.Add(specification);
            specification = CreateSpecification("V_IL", -0.050, 0.550, 0, 0, UnitVoltage);
            specification.Description = "LP logic 0 input voltage";
            m_Specs.Add(specification);
            specification = CreateSpecification("V_IL-ULPS", -0.050, 0.300, 0, 0, UnitVoltage);
            specification.Description = "LP logic 0 input voltage for ULPS";
            m_Specs.Add(specification);

            specification = CreateSpecification("V_HYST", 0.025, 0.650, 0, 0, UnitVoltage);
            specification.Description = "LP High Level";
            m_Specs.Add(specification);

            specification = CreateSpecification("PeakRejection", 0, 300e-12, 0, 0, UnitRejectionTime);
            specification.Description = "peak rejection";
            m_Specs.Add(specification);

            // double.MaxValue here, and PositiveInfinity in later entries, leave the upper bound
            // open; V_Term-EN uses NegativeInfinity to leave its lower bound open.
            specification = CreateSpecification("T_Min-RX", 20.0e-9, double.MaxValue, 0, 0, UnitTime);
            specification.Description = "Minimum Pulse Width";
            m_Specs.Add(specification);

            specification = CreateSpecification("V_CMRX", 0.070, 0.330, 0, 0, UnitVoltage);
            specification.Description = "HS common-mode voltage receive mode";
            m_Specs.Add(specification);

            specification = CreateSpecification("AbsV_OD", 0.140, 0.270, 0, 0, UnitVoltage);
            specification.Description = "HS transmit differential voltage";
            m_Specs.Add(specification);

            specification = CreateSpecification("V_OD", 0.070, 0.200, 0, 0, UnitVoltage);
            specification.Description = "HS receive differential voltage";
            m_Specs.Add(specification);

            specification = CreateSpecification("V_IDTH/V_IDTL", 0.070, double.PositiveInfinity, 0, 0, UnitVoltage);
            specification.Description = "Differential input high threshold";
            m_Specs.Add(specification);
            specification = CreateSpecification("V_IDTL", -0.200, -0.070, 0, 0, UnitVoltage);
            specification.Description = "Differential input low threshold";
            m_Specs.Add(specification);

            specification = CreateSpecification("V_IHHS", 0.40, 0.46, 0, 0, UnitVoltage);
            specification.Description = "HS Single-ended input high voltage";
            m_Specs.Add(specification);
            specification = CreateSpecification("V_ILHS", -0.040, 0, 0, 0, UnitVoltage);
            specification.Description = "HS Single-ended input low voltage";
            m_Specs.Add(specification);

            specification = CreateSpecification("V_Term-EN", double.NegativeInfinity, 0.450, 0, 0, UnitVoltage);
            specification.Description = "Single-ended threshold for HS termination enable";
            m_Specs.Add(specification);

            specification = CreateSpecification("V_ILCD", 0, 0.200, 0, 0, UnitVoltage);
            specification.Description = "Single-ended threshold for Contention Detection";
            m_Specs.Add(specification);
            specification = CreateSpecification("V_IHCD", 0.450, double.PositiveInfinity, 0, 0, UnitVoltage);
            specification.Description = "Single-ended threshold for Contention Detection";
            m_Specs.Add(specification);

            // One of the few entries with a nonzero cycle bound: a 35 ns time maximum together
            // with a maximum of 4 cycles.
            specification = CreateSpecification("T_D-Term-En", 0, 35e-9, 0, 4, UnitTime);
            specification.Description = "Time for data lines to enable the termination";
            m_Specs.Add(specification);
            specification = CreateSpecification("T_Clk-Term-En", 0, 38e-9, 0, 0, UnitTime);
            specification.Description = "Time for clock line to enable the termination";
            m_Specs.Add(specification);

            specification = CreateSpecification("T_Clk-Miss", 0, 60e-9, 0, 0, UnitTime);
            specification.Description = "Timeout for receiver to detect absence of Clock transitions and disable the Clock Lane HS-RX";
            m_Specs.Add(specification);

            specification = CreateSpecification("T_HS-Prepare", 40e-9, 85e-9, 4, 6, UnitTime);
            specification.Description = "Time for data lines from LP11 to start of HS-zero";
            m_Specs.Add(specification);
            // Cycle minimum of 10 with a cycle maximum of 0, paired with an open time maximum.
            specification = CreateSpecification("T_HS-Prepare+Zero", 145e-9, double.PositiveInfinity, 10, 0, UnitTime);
            specification.Description = "Time for data lines from LP11 to start of sync word";
            m_Specs.Add(specification);

            specification = CreateSpecification("T_HS-Skip", 40e-9, 55e-9, 0, 4, UnitTime);
            specification.Description = "Time interval during which the HS-RX should ignore any transitions on the Data Lane, following a HS burst. The end point of the interval is defined as the beginning of the LP-11 state following the HS burst.";
            m_Specs.Add(specification);
            specification = CreateSpecification("T_HS-Settle", 85e-9, 145e-9, 6, 10, UnitTime);
            specification.Description = "Time interval during which the HS receiver shall ignore any Data Lane HS transitions, starting from the beginning of T_HS-PREPARE.";
            m_Specs.Add(specification);
            specification = CreateSpecification("T_Clk-Settle", 95e-9, 300e-9, 0, 0, UnitTime);
            specification.Description = "Time interval during which the HS receiver shall ignore any Clock Lane HS transitions, starting from the beginning of T_CLK-PREPARE.";
            m_Specs.Add(specification);

            specification = CreateSpecification("T_EOT", 0, 105e-9, 0, 12, UnitTime);
            specification.Description = "Time from start of THS-TRAIL or TCLK-TRAIL period to start of LP-11 state";
            m_Specs.Add(specification);
            specification = CreateSpecification("T_HS-Trail", 60e-9, double.PositiveInfinity, 4, 0, UnitTime);
            specification.Description = "Time to drive flipped differential state after last payload data bit of a HS transmission burst";
            m_Specs.Add(specification);

            // Both time bounds are zero and only the cycle minimum of 8 is set.
            specification = CreateSpecification("T_Clk-Pre", 0, 0, 8, 0, UnitTime);
            specification.Description = "Time that the HS clock shall be driven prior to any associated Data Lane beginning the transition from LP to HS mode";
            m_Specs.Add(specification);
            specification = CreateSpecification("T_Clk-Prepare", 38e-9, 95e-9, 0, 0, UnitTime);
            specification.Description = "Duration of the Clock Lane LP-00 line state immediately before the HS-0 line state starting the HS transmission";
            m_Specs.Add(specification);
            specification = CreateSpecification("T_Clk-Prepare+Zero", 300e-9, double.PositiveInfinity, 0, 0, UnitTime);
            specification.Description = "TCLK-PREPARE + time for lead HS-0 drive period before starting clock";
            m_Specs.Add(specification);
            specification = CreateSpecification("T_Clk-Trail", 60e-9, double.PositiveInfinity, 0, 0, UnitTime);
            specification.Description = "Time to drive HS differential state after last payload clock bit of a HS transmission burst";
            m_Specs.Add(specification);
            specification = CreateSpecification("T_Clk-Post", 60e-9, double.PositiveInfinity, 52, 0, UnitTime);
            specification.Description = "Time that the transmitter shall continue sending HS clock after the last associated Data Lane has transitioned to LP mode";
            m_Specs.Add(specification);

            // Skew and jitter limits in UnitUI, as fractions such as -0.350 to 0.350.
            specification = CreateSpecification("D-Clk Skew", -0.350, 0.350, 0, 0, UnitUI);
            specification.Description = "Data to Clock Rx Setup&Hold Window";
            m_Specs.Add(specification);
            specification = CreateSpecification("D-Clk Skew_Ext", -0.300, 0.300, 0, 0, UnitUI);
            specification.Description = "Data to Clock Rx Setup&Hold Window above 1Gbps";
            m_Specs.Add(specification);
            specification = CreateSpecification("D-Clk Jitter",  0.000, 0.700, 0, 0, UnitUI);
            specification.Description = "Rx Data to Clock Jitter";
            m_Specs.Add(specification);
            specification = CreateSpecification("D-Clk Jitter_Ext", 0.000, 0.600, 0, 0, UnitUI);
            specification.Description = "Rx Data to Clock Jitter above 1Gbps";
            m_Specs.Add(specification);
            specification = CreateSpecification("Clk-D Jitter", 0.000, 0.700, 0, 0, UnitUI);
            specification.Description = "Rx Clock to Data Jitter";
            m_Specs.Add(specification);
            specification = CreateSpecification("Clk-D Jitter_Ext", 0.000, 0.600, 0, 0, UnitUI);
            specification.Description = "Rx Clock to Data Jitter above 1Gbps";
            m_Specs.Add(specification);

            specification = CreateSpecification("DeltaV_CMRX-HF", 0, 0.100, 0, 0, UnitVoltage);
            specification.Description = "Common-mode interference beyond 450 MHz";
            m_Specs.Add(specification);
            specification = CreateSpecification("V_INT", 0, 0.200, 0, 0, UnitVoltage);
            specification.Description = "Common-mode LP interference beyond 450 MHz";
            m_Specs.Add(specification);

            // Built directly because the two main bounds use different units (UnitNone and
            // UnitBitErrorRatio) and the cycle bounds use UnitNone rather than UnitCycles, a
            // combination CreateSpecification cannot produce.
            specification = new VFSpecification("Target BER", new VFValue(0.0, UnitNone), new VFValue(1e-6, UnitBitErrorRatio), new VFValue(0.0, UnitNone), new VFValue(0.0, UnitNone));
            specification.Description = "Target BER";
            m_Specs.Add(specification);

            VFUserDefinedSpecification userDefinedSpec;
            // The constructor takes three parallel four-element arrays: breakpoint values, lower
            // limits and upper limits. This entry lives only in m_UserSpecs, so GetSpec("V_INT")
            // returns the scalar entry defined above, not this one.
            userDefinedSpec = new VFUserDefinedSpecification("V_INT",
                new double[] { 0, 1.0e9, 2.0e9, 6.0e9 },
                new double[] { 0, 0, 0, 0 },
                new double[] { 0.2, 0.2, 0.2, 0.2 });
            userDefinedSpec.Description = "Common-mode LP interference beyond 450 MHz";
            m_UserSpecs.Add(userDefinedSpec);
            userDefinedSpec = new VFUserDefinedSpecification("DeltaV_CMRX-HF",
                new double[] { 4.5e8, 1.0e9, 2.0e9, 6.0e9 },
                new double[] { 0, 0, 0, 0 },
                new double[] { 0.1, 0.1, 0.1, 0.1 });
            userDefinedSpec.Description = "Common-mode interference beyond 450 MHz";
            m_UserSpecs.Add(userDefinedSpec);

            // Unlike the two entries before it, this name exists only in m_UserSpecs, so GetSpec
            // throws for it.
            userDefinedSpec = new VFUserDefinedSpecification("DeltaV_CMRX-LF",
                new double[] { 1.0e6, 1.0e7, 1.0e8, 4.5e8 },
                new double[] { 0, 0, 0, 0 },
                new double[] { 0.1, 0.1, 0.1, 0.1 });
            userDefinedSpec.Description = "Common-mode interference equal and below 450 MHz";
            m_UserSpecs.Add(userDefinedSpec);

            // Added after the user-defined entries but still into m_Specs, so GetSpec finds both
            // of these.
            specification = CreateSpecification("T_Init", 100e-6, double.PositiveInfinity, 0, 0, UnitTime);
            specification.Description = "Initialization time during which LP11 is required by the Slave";
            m_Specs.Add(specification);
            specification = CreateSpecification("T_WakeUp", 1.0e-3, double.PositiveInfinity, 0, 0, UnitTime);
            specification.Description = "Wake up time required by the Slave to come out of ULPS";
            m_Specs.Add(specification);
        }


    }
}
