/*
 * Binds a fixed list of dotted setting names, such as "System.Global.TestMode", to proxies in the
 * instrument state core. It then copies their current values into the plug-in's panel and
 * property-grid objects. Initialize runs the base initialization, fills m_ConnectionProperties
 * from GetPropertiesToBind and swaps each null entry for the matching core proxy found under
 * "TP1.<name>". It then checks for a custom BER reader library. UpdateProductProperties walks the
 * panel and grid objects by display name and calls one Update helper per name, which reads a
 * proxy's Value, casts it and writes text or an array. All proxy getters need Initialize to have
 * run first.
 */
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TelbeRen.DPhyConformanceTests.ConfigureModel
{
    /// <summary>
    /// Relies on members it does not declare, such as m_PanelProperties, m_PropertyGridProperties,
    /// PublicStateCore, Environment and OnPropertyChanged, so they come from the base
    /// ConfigureModel.
    /// </summary>
    class ConfigureModel : ConformanceTestsPlugInFramework.ConfigureModel.ConfigureModel
    {
        /// <summary>
        /// Key is the setting name without the "TP1." prefix; value is the bound proxy. It is null
        /// until InitializeStateCoreActivityMonitoring runs, so any getter called earlier throws
        /// NullReferenceException. A key with no core match keeps a null value, and reading .Value
        /// through its getter then throws NullReferenceException.
        /// </summary>
        Dictionary<String, IProxy> m_ConnectionProperties = null;
        /// <summary>
        /// Written only by CheckCustomBerReader; true only when the custom BER reader library file
        /// exists under the installation's bin folder.
        /// </summary>
        bool m_EnableBerReaderSelection = false;
        /// <summary>
        /// Defaults to false and is written only by UpdateTestMode, so it reflects the last
        /// UpdateProductProperties pass that met a "Compliance Mode" panel entry.
        /// </summary>
        bool m_ComplianceMode;

        /*
         * SECTION:
         * Supporting custom BER Reader
         */
        public bool EnableBerReaderSelection
        {
            // Read-only here; CheckCustomBerReader raises the change notification for it after
            // setting the backing field.
            get { return m_EnableBerReaderSelection; }
        }

        /*
         * SECTION:
         * Properties binded to the core state component
         */
        #region BoundedProperties
        public override bool ComplianceMode
        {
            // Returns the cached flag rather than reading the TestMode proxy, so it can lag the
            // state core until UpdateProductProperties runs again.
            get { return m_ComplianceMode; }
        }
        /// <summary>
        /// Each getter below indexes m_ConnectionProperties with its literal key. The string must
        /// match an entry created in GetPropertiesToBind exactly, or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        public IProxy OfflineMode
        {
            get { return m_ConnectionProperties["Link.Connection.OfflineMode"]; }
        }
        public IProxy AwgModel
        {
            get { return m_ConnectionProperties["Link.Connection.AwgModel"]; }
        }
        public IProxy NumberOfAwgs
        {
            get { return m_ConnectionProperties["Link.Connection.NumberOfAwgs"]; }
        }
        public IProxy AwgHostIpAddress
        {
            get { return m_ConnectionProperties["Link.AWG Setup.AwgHostIpAddress"]; }
        }
        public IProxy ClockSyncHiSlip
        {
            get { return m_ConnectionProperties["Link.AWG Setup.AwgClockSyncHiSlip"]; }
        }
        public IProxy AwgOneHiSlip
        {
            get { return m_ConnectionProperties["Link.AWG Setup.AwgOneHiSlip"]; }
        }
        public IProxy AwgTwoHiSlip
        {
            get { return m_ConnectionProperties["Link.AWG Setup.AwgTwoHiSlip"]; }
        }
        public IProxy AwgThreeHiSlip
        {
            get { return m_ConnectionProperties["Link.AWG Setup.AwgThreeHiSlip"]; }
        }
        public IProxy OscilloscopeOffline
        {
            get { return m_ConnectionProperties["Link.Oscilloscope Setup.OscilloscopeOfflineMode"]; }
        }
        public IProxy OscilloscopeAddress
        {
            get { return m_ConnectionProperties["Link.Oscilloscope Setup.OscilloscopeAddress"]; }
        }
        /*
         * SECTION: 
         * Product Properties binded to the core state component
         */
        public IProxy TestMode
        {
            // Read by UpdateTestMode, which casts its Value to TestModeType; the cast throws
            // InvalidCastException if the proxy holds an incompatible boxed type.
            get { return m_ConnectionProperties["System.Global.TestMode"]; }
        }
        public IProxy SpecVersion
        {
            get { return m_ConnectionProperties["System.Global.SpecVersion"]; }
        }
        public IProxy NumberOfDataLanes
        {
            get { return m_ConnectionProperties["System.Global.NumberOfDataLanes"]; }
        }
        public IProxy ManualDeskew
        {
            get { return m_ConnectionProperties["System.Global.ManualDeskew"]; }
        }
        public IProxy TriggeredStart
        {
            get { return m_ConnectionProperties["System.Global.TriggeredStart"]; }
        }
        public IProxy AllDataLanesSimultaneously
        {
            get { return m_ConnectionProperties["System.Global.AllDataLanesSimultaneously"]; }
        }
        public IProxy RestartSequenceAfterReset
        {
            get { return m_ConnectionProperties["System.Global.RestartSequenceAfterReset"]; }
        }
        public IProxy RestartSequenceBeforeReset
        {
            get { return m_ConnectionProperties["System.Global.RestartSequenceBeforeReset"]; }
        }
        public IProxy PatternMode
        {
            get { return m_ConnectionProperties["System.Global.PatternMode"]; }
        }
        public IProxy HsModeDataFile
        {
            get { return m_ConnectionProperties["System.Global.HsModeDataFile"]; }
        }
        public IProxy HsModeSequenceFile
        {
            get { return m_ConnectionProperties["System.Global.HsModeSequenceFile"]; }
        }
        public IProxy HsModeFileName
        {
            get { return m_ConnectionProperties["System.Global.HsModeFileName"]; }
        }
        public IProxy LpModeDataFile
        {
            get { return m_ConnectionProperties["System.Global.LpModeDataFile"]; }
        }
        public IProxy LpModeSequenceFile
        {
            get { return m_ConnectionProperties["System.Global.LpModeSequenceFile"]; }
        }
        public IProxy LpModeFileName
        {
            get { return m_ConnectionProperties["System.Global.LpModeFileName"]; }
        }
        public IProxy UlpModeSequenceFile
        {
            get { return m_ConnectionProperties["System.Global.UlpModeSequenceFile"]; }
        }
        public IProxy UlpModeFileName
        {
            get { return m_ConnectionProperties["System.Global.UlpModeFileName"]; }
        }
        public IProxy BehavioralSequenceFile
        {
            get { return m_ConnectionProperties["System.Global.BehavioralSequenceFile"]; }
        }
        public IProxy BehavioralSequenceFileName
        {
            get { return m_ConnectionProperties["System.Global.BehavioralSequenceFileName"]; }
        }
        public IProxy HsDataRate
        {
            get { return m_ConnectionProperties["System.Global.HsDataRate"]; }
        }
        public IProxy LpDataRate
        {
            get { return m_ConnectionProperties["System.Global.LpDataRate"]; }
        }
        public IProxy SyncWord
        {
            get { return m_ConnectionProperties["System.Global.SyncWord"]; }
        }
        public IProxy LsbFirst
        {
            get { return m_ConnectionProperties["System.Global.LsbFirst"]; }
        }
        public IProxy BerReader
        {
            // The only proxy this class writes to, in CheckCustomBerReader; all other getters are
            // used for reading.
            get { return m_ConnectionProperties["System.Global.BerReader"]; }
        }
        public IProxy BerReaderAddress
        {
            get { return m_ConnectionProperties["System.Global.BerReaderAddress"]; }
        }
        public IProxy BerLimit
        {
            get { return m_ConnectionProperties["System.Global.BerLimit"]; }
        }
        /// <summary>
        /// The private signal-level and timing getters are read only inside UpdateSignalLevels and
        /// UpdateProtocolTimings, which pack them into arrays.
        /// </summary>
        private IProxy LowPowerHighLevel
         {
            get { return m_ConnectionProperties["System.Signal Levels.LowPowerHighLevel"]; }
        }
        private IProxy LowPowerLowLevel
         {
            get { return m_ConnectionProperties["System.Signal Levels.LowPowerLowLevel"]; }
        }
        private IProxy HighSpeedCommonLevel
         {
            get { return m_ConnectionProperties["System.Signal Levels.HighSpeedCommonLevel"]; }
        }
        private IProxy HighSpeedDifferentialSwing
         {
            get { return m_ConnectionProperties["System.Signal Levels.HighSpeedDifferentialSwing"]; }
        }
        private IProxy ClockPrepareLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.ClockPrepareLength"]; }
        }
        private IProxy ClockZeroLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.ClockZeroLength"]; }
        }
        private IProxy ClockPreLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.ClockPreLength"]; }
        }
        private IProxy ClockPostLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.ClockPostLength"]; }
        }
        private IProxy ClockTrailLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.ClockTrailLength"]; }
        }
        private IProxy ClockMissLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.ClockMissLength"]; }
        }
        private IProxy PrepareLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.PrepareLength"]; }
        }
        private IProxy ZeroLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.ZeroLength"]; }
        }
        private IProxy TrailLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.TrailLength"]; }
        }
        private IProxy ExitLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.ExitLength"]; }
        }
        private IProxy WakeupLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.WakeupLength"]; }
        }
        private IProxy InitLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.InitLength"]; }
        }
        private IProxy InitialSkewCalLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.InitialSkewCalLength"]; }
        }
        private IProxy PeriodicSkewCalLength
        {
            get { return m_ConnectionProperties["System.Protocol Timings.PeriodicSkewCalLength"]; }
        }
        #endregion BoundedProperties

        /// <summary>
        /// Sets the inherited identification fields before the framework calls Initialize.
        /// </summary>
        public ConfigureModel()
        {
            m_PluginKind = "MIPI D-PHY CTS";
            m_AssemblyName = "TelbeRen.DPhyConformanceTests";
        }
        /// <summary>
        /// Runs the base initialization, then the binding, then the BER reader check, in that
        /// order. The check writes through the BerReader getter, which needs the bound dictionary.
        /// Only the base result goes into the returned state; the two later steps report nothing
        /// through it.
        /// </summary>
        public override IExecutionState Initialize(IPluginEnvironment environment, string idName, string category, IPluginModelWithChildModels parentModel, string originalParentModelId, object configuration)
        {
            // Starts from an Ok state so that anything the base Initialize reports is carried out
            // through Append.
            IExecutionState executionState = ExecutionState.Ok();
            executionState.Append(base.Initialize(environment, idName, category, parentModel, originalParentModelId, configuration));

            // Subscribe real-time state core activity monitor breakpoints
            InitializeStateCoreActivityMonitoring();

            // Must follow the binding step, because it may assign BerReader.Value through
            // m_ConnectionProperties.
            CheckCustomBerReader();

            return executionState;
        }
        /// <summary>
        /// Replaces the whole dictionary with a fresh one of null placeholders, then fills each
        /// entry whose prefixed full name exists in the core state table. Calling it again drops
        /// earlier bindings and rebinds from scratch.
        /// </summary>
        void InitializeStateCoreActivityMonitoring()
        {
            // Create a dictionary of all instrument properties
            // needed by this plug-in.
            m_ConnectionProperties = GetPropertiesToBind();

            // At this time, the core state table is available.
            // See if we are lucky and find the real instrument properties that
            // directly match the requested names.
            List<string> keys = new List<string>(m_ConnectionProperties.Keys);
            // Loops over a copied key list so the body can assign to m_ConnectionProperties
            // without enumerating that dictionary at the same time.
            foreach (string key in keys)
            {
                // First letter of command group has to be uppercase: TP<x>.<commandgroup>.<commandname>
                string propertyFullName = "^" + "TP".ToUpperInvariant() + @"1." + key + "$";

                // Search the core state table for a property with the requested name.
                // A maximum of 1 property can be found because the full name is unique.
                IList<IPropertyProxy> fullPropertyProxyList = PublicStateCore.PropertyProxies.GetPropertyProxiesByFullName(propertyFullName);
                // With no match the placeholder stays null; if several proxies came back, First
                // takes the first one in the returned order.
                if (fullPropertyProxyList.Count > 0)
                {
                    // This isn't a pseudo, so take this real instrument property
                    m_ConnectionProperties[key] = fullPropertyProxyList.First();
                }
            }
        }
        /// <summary>
        /// Decides whether the BER reader choice is offered, based only on whether a file with the
        /// fixed name exists. The library is not loaded or checked here.
        /// </summary>
        void CheckCustomBerReader()
        {
            // Takes the installation root of the assembly holding DPhyMainModel and strips a
            // "file:\" prefix. For example, "file:\<root>" becomes "<root>", giving
            // "<root>\bin\DPhyCustomBerReader.dll" for File.Exists.
            string pluginInstallationRoot = Environment.GetInstallationRoot(typeof(DPhyMainModel));
            pluginInstallationRoot = pluginInstallationRoot.Replace("file:\\", "");
            string customBerPath = Path.Combine(pluginInstallationRoot, "bin", "DPhyCustomBerReader.dll");

            // When the file is absent, the state core's BER reader is forced to offline and
            // selection is disabled. When present, the current BerReader value is left untouched.
            if (!File.Exists(customBerPath))
            {
                //Set Ber Reader to be an Offline ber reader
                BerReader.Value = BerReaderType.OFFline;
                m_EnableBerReaderSelection = false;
            }
            else
                m_EnableBerReaderSelection = true;

            // Raised in both branches so any binding on EnableBerReaderSelection rereads it after
            // each check.
            OnPropertyChanged("EnableBerReaderSelection");

        }
        /// <summary>
        /// Refreshes every panel and grid object whose Name matches a known display name; names not
        /// listed are skipped silently. Each helper reads its proxy live, so the values are those
        /// in the state core at call time. A null proxy makes the helper throw and stops the rest
        /// of the pass. Panel objects are handled before grid objects.
        /// </summary>
        public override void UpdateProductProperties()
        {
            // Loop each input property of interest and update the its value
            // from the instrument state.
            foreach (VFObject obj in m_PanelProperties)
            {
                switch (obj.Name)
                {
                    // The "Compliance Mode" entry is fed from TestMode, and its helper also
                    // updates m_ComplianceMode behind ComplianceMode.
                    case "Compliance Mode":
                        UpdateTestMode(obj);
                        break;
                    case "Spec Version":
                        UpdateSpecVersion(obj);
                        break;
                    // Product type is a constant and does not read the state core.
                    case "Product Type":
                        UpdateProductType(obj);
                        break;
                    // The "Number of Channels" entry is fed from the NumberOfDataLanes proxy.
                    case "Number of Channels":
                        UpdateNumberOfDataLanes(obj);
                        break;
                    case "LSB First":
                        UpdateLsbFirst(obj);
                        break;
                    case "Sync Word":
                        UpdateSyncWord(obj);
                        break;
                    case "HS Frequencies":
                        UpdateHsDataRate(obj);
                        break;
                    case "LP Frequency":
                        UpdateLpDataRate(obj);
                        break;
                    case "Pattern Mode":
                        UpdatePatternMode(obj);
                        break;
                    case "Compliance HS Pattern File":
                        UpdateHsComplianceFile(obj);
                        break;
                    case "Compliance LP Pattern File":
                        UpdateLpComplianceFile(obj);
                        break;
                    case "HS Sequence File":
                        UpdateHsSequenceFile(obj);
                        break;
                    case "LP Sequence File":
                        UpdateLpSequenceFile(obj);
                        break;
                    case "ULP Sequence File":
                        UpdateUlpSequenceFile(obj);
                        break;
                    case "Behavioral Sequence File":
                        UpdateBehavioralSequenceFile(obj);
                        break;
                    case "Re-Init Sequence after reset DUT":
                        UpdateRestartAfterReset(obj);
                        break;
                    case "Re-Init Sequence before reset DUT":
                        UpdateRestartBeforeReset(obj);
                        break;
                    case "Manual Clock Data Skew Alignment":
                        UpdateManualDeskew(obj);
                        break;
                    case "Triggered Start":
                        UpdateTriggeredStart(obj);
                        break;
                    case "Test All Lane Simultaneously":
                        UpdateAllLanesSimultaneously(obj);
                        break;
                    case "MIPI BER Reader":
                        UpdateBerReader(obj);
                        break;
                    case "Custom BER Reader Address":
                        UpdateBerReaderAddress(obj);
                        break;
                    case "BER Limit":
                        UpdateBerLimit(obj);
                        break;
                    // Fed from the NumberOfAwgs proxy under the Link.Connection group.
                    case "Offline Number of Awgs":
                        UpdateOfflineNumberOfAwgs(obj);
                        break;
                }
            }
            // Grid entries are array objects, filled as whole lists rather than from a single
            // string.
            foreach (VFObject obj in m_PropertyGridProperties)
            {
                switch (obj.Name)
                {
                    case "Timings":
                        UpdateProtocolTimings(obj);
                        break;
                    case "Levels":
                        UpdateSignalLevels(obj);
                        break;

                }
            }

        }
        /// <summary>
        /// Maps COMpliance to "True" and EXPert to "False" and sets m_ComplianceMode to match. Any
        /// other TestModeType value leaves both the object and the field unchanged.
        /// </summary>
        void UpdateTestMode(VFObject property)
        {
            TestModeType testMode = (TestModeType)TestMode.Value;
            switch(testMode)
            {
                case TestModeType.COMpliance:
                    m_ComplianceMode = true;
                    property.FromString(bool.TrueString);
                    break;
                case TestModeType.EXPert:
                    m_ComplianceMode = false;
                    property.FromString(bool.FalseString);
                    break;

            }
        }
        /// <summary>
        /// Turns each known spec version into its dotted text, for example v1_10 into "1.10"; any
        /// other value leaves the object as it was.
        /// </summary>
        void UpdateSpecVersion(VFObject property)
        {
            SpecVersionType specVersion = (SpecVersionType)SpecVersion.Value;
            switch (specVersion)
            {
                case SpecVersionType.v1_00:
                    property.FromString("1.00");
                    break;
                case SpecVersionType.v1_10:
                    property.FromString("1.10");
                    break;
                case SpecVersionType.v1_20:
                    property.FromString("1.20");
                    break;
            }
        }
        void UpdateProductType(VFObject property)
        {
            // Always writes "Receiver", whatever the state core holds.
            property.FromString("Receiver");
        }
        void UpdateNumberOfDataLanes(VFObject property)
        {
            NumberOfDataLanesType numberOfDataLanes = (NumberOfDataLanesType)NumberOfDataLanes.Value ;
            // Writes the enum's underlying integer, not its member name; a member whose value is 2
            // yields "2".
            property.FromString(((int)numberOfDataLanes).ToString());
        }
        void UpdateLsbFirst(VFObject property)
        {
            bool lsbFirst = (bool)LsbFirst.Value;
            // bool.ToString yields "True" or "False"; the same form is used by every bool helper
            // below.
            property.FromString(lsbFirst.ToString());
        }
        void UpdateSyncWord(VFObject property)
        {
            string syncWord = (string)SyncWord.Value;
            property.FromString(syncWord);
        }
        void UpdateHsDataRate(VFObject property)
        {
            double hsDataRate = (double)HsDataRate.Value;
            // double.ToString uses the current culture, so the decimal separator in the text
            // depends on the machine settings; 2.5 can become "2,5". The same holds for the LP
            // rate and the BER limit.
            property.FromString(hsDataRate.ToString());
        }
        void UpdateLpDataRate(VFObject property)
        {
            double lpDataRate = (double)LpDataRate.Value;
            property.FromString(lpDataRate.ToString());
        }
        void UpdatePatternMode(VFObject property)
        {
            PatternModeType patternMode = (PatternModeType)PatternMode.Value;
            // Starts at COMpliance, so a PatternModeType value not listed below also produces
            // "COMpliance".
            MipiModeE mipiMode = MipiModeE.COMpliance;
            switch (patternMode)
            {
                case PatternModeType.COMpliance:
                    mipiMode = MipiModeE.COMpliance;
                    break;
                // Frame patterns map to protocol mode; the continuous frame pattern maps to
                // PROtocol_continuous, and ToString writes that member name as the text.
                case PatternModeType.FRAme:
                    mipiMode = MipiModeE.PROtocol;
                    break;
                case PatternModeType.FRContinous:
                    mipiMode = MipiModeE.PROtocol_continuous;
                    break;
            }
            property.FromString(mipiMode.ToString());
        }
        void UpdateHsComplianceFile(VFObject property)
        {
            // The file helpers copy the stored string unchanged; a null Value casts to a null
            // string and is passed to FromString as is.
            string hsFile = (string)HsModeDataFile.Value;
            property.FromString(hsFile);
        }
        void UpdateLpComplianceFile(VFObject property)
        {
            string lpFile = (string)LpModeDataFile.Value;
            property.FromString(lpFile);
        }
        void UpdateHsSequenceFile(VFObject property)
        {
            string hsSequenceFile = (string)HsModeSequenceFile.Value;
            property.FromString(hsSequenceFile);
        }
        void UpdateLpSequenceFile(VFObject property)
        {
            string lpSequenceFile = (string)LpModeSequenceFile.Value;
            property.FromString(lpSequenceFile);
        }
        void UpdateUlpSequenceFile(VFObject property)
        {
            string ulpSequenceFile = (string)UlpModeSequenceFile.Value;
            property.FromString(ulpSequenceFile);
        }
        void UpdateBehavioralSequenceFile(VFObject property)
        {
            string behavioralSequenceFile = (string)BehavioralSequenceFile.Value;
            property.FromString(behavioralSequenceFile);
        }
        void UpdateRestartAfterReset(VFObject property)
        {
            bool restart = (bool)RestartSequenceAfterReset.Value;
            property.FromString(restart.ToString());
        }
        void UpdateRestartBeforeReset(VFObject property)
        {
            bool restart = (bool)RestartSequenceBeforeReset.Value;
            property.FromString(restart.ToString());
        }
        void UpdateManualDeskew(VFObject property)
        {
            bool deskew = (bool)ManualDeskew.Value;
            property.FromString(deskew.ToString());
        }
        void UpdateTriggeredStart(VFObject property)
        {
            bool triggeredStart = (bool)TriggeredStart.Value;
            property.FromString(triggeredStart.ToString());
        }
        void UpdateAllLanesSimultaneously(VFObject property)
        {
            bool allLanesSimultaneously = (bool)AllDataLanesSimultaneously.Value;
            property.FromString(allLanesSimultaneously.ToString());
        }
        /// <summary>
        /// Writes a fixed label for each of the two known reader types; any other value leaves the
        /// object unchanged.
        /// </summary>
        void UpdateBerReader(VFObject property)
        {
            BerReaderType berReader = (BerReaderType)BerReader.Value;
            switch (berReader)
            {
                case BerReaderType.CUStom:
                    property.FromString("Custom_BER_Reader");
                    break;
                case BerReaderType.OFFline:
                    property.FromString("Offline_BER_Reader");
                    break;
            }
        }
        void UpdateBerReaderAddress(VFObject property)
        {
            string berReaderAddress = (string)BerReaderAddress.Value;
            property.FromString(berReaderAddress);
        }
        void UpdateBerLimit(VFObject property)
        {
            BerLimitType berLimit = (BerLimitType)BerLimit.Value;
            // Starts at 1e-6, so an unlisted BerLimitType value falls back to the 1e-6 limit.
            double numberOfDigits = 1e-6;
            switch (berLimit)
            {
                // Each member _1_NN maps to 10 to the power -NN; _1_09 gives 1e-9, which
                // double.ToString writes as "1E-09".
                case BerLimitType._1_06:
                    numberOfDigits = 1e-6;
                    break;
                case BerLimitType._1_07:
                    numberOfDigits = 1e-7;
                    break;
                case BerLimitType._1_08:
                    numberOfDigits = 1e-8;
                    break;
                case BerLimitType._1_09:
                    numberOfDigits = 1e-9;
                    break;
                case BerLimitType._1_10:
                    numberOfDigits = 1e-10;
                    break;
                case BerLimitType._1_11:
                    numberOfDigits = 1e-11;
                    break;
                case BerLimitType._1_12:
                    numberOfDigits = 1e-12;
                    break;
            }
            property.FromString(numberOfDigits.ToString());
        }
        /// <summary>
        /// Replaces the array with 11 raw proxy values in a fixed order. The order is data lane
        /// Prepare, Zero, Trail and Exit, then clock Pre, Prepare, Zero, Trail and Post, then
        /// initial and periodic skew calibration. It differs from the order in GetPropertiesToBind,
        /// and readers of the array go by these index positions.
        /// </summary>
        void UpdateProtocolTimings(VFObject property)
        {
            // The cast throws InvalidCastException if the grid object named "Timings" is not a
            // VFNumberArray1D.
            VFNumberArray1D timingsArray1D = (VFNumberArray1D)property;
            // A new ArrayList replaces any earlier contents, so repeated refreshes do not append
            // duplicates.
            timingsArray1D.Value = new System.Collections.ArrayList();
            timingsArray1D.Value.Add(PrepareLength.Value);
            timingsArray1D.Value.Add(ZeroLength.Value);
            timingsArray1D.Value.Add(TrailLength.Value);
            timingsArray1D.Value.Add(ExitLength.Value);
            timingsArray1D.Value.Add(ClockPreLength.Value);
            timingsArray1D.Value.Add(ClockPrepareLength.Value);
            timingsArray1D.Value.Add(ClockZeroLength.Value);
            timingsArray1D.Value.Add(ClockTrailLength.Value);
            timingsArray1D.Value.Add(ClockPostLength.Value);
            timingsArray1D.Value.Add(InitialSkewCalLength.Value);
            timingsArray1D.Value.Add(PeriodicSkewCalLength.Value);
        }
        /// <summary>
        /// Fills four entries: LP high, LP low, HS differential swing, then HS common level. This
        /// puts swing before common level, the reverse of the order in GetPropertiesToBind.
        /// </summary>
        void UpdateSignalLevels(VFObject property)
        {
            VFNumberArray1D signalLevelsArray1D = (VFNumberArray1D)property;
            signalLevelsArray1D.Value = new System.Collections.ArrayList();
            signalLevelsArray1D.Value.Add(LowPowerHighLevel.Value);
            signalLevelsArray1D.Value.Add(LowPowerLowLevel.Value);
            signalLevelsArray1D.Value.Add(HighSpeedDifferentialSwing.Value);
            signalLevelsArray1D.Value.Add(HighSpeedCommonLevel.Value);
            
        }
        void UpdateOfflineNumberOfAwgs(VFObject property)
        {
            // Unboxing to int throws InvalidCastException unless Value holds a boxed int.
            int numberOfAwgs = (int)NumberOfAwgs.Value;
            property.FromString((numberOfAwgs).ToString());
        }
        /// <summary>
        /// Returns a new dictionary on each call, with every value null, acting as the list of
        /// names to bind. A new bound setting needs its key here and a getter with the identical
        /// string. A repeated key would make the initializer throw ArgumentException.
        /// </summary>
        static Dictionary<String, IProxy> GetPropertiesToBind()
        {
            return new Dictionary<String, IProxy>
            {
                { "Link.Connection.OfflineMode", null },
                { "Link.Connection.AwgModel", null },
                { "Link.Connection.NumberOfAwgs", null },
                { "Link.AWG Setup.AwgHostIpAddress", null },
                { "Link.AWG Setup.AwgClockSyncHiSlip", null },
                { "Link.AWG Setup.AwgOneHiSlip", null },
                { "Link.AWG Setup.AwgTwoHiSlip", null },
                { "Link.AWG Setup.AwgThreeHiSlip", null },
                { "Link.Oscilloscope Setup.OscilloscopeOfflineMode", null },
                { "Link.Oscilloscope Setup.OscilloscopeAddress", null },
                { "System.Global.TestMode", null },
                { "System.Global.SpecVersion", null },
                { "System.Global.NumberOfDataLanes", null },
                { "System.Global.HsDataRate", null },
                { "System.Global.LpDataRate", null },
                { "System.Global.ManualDeskew", null },
                { "System.Global.TriggeredStart", null },
                { "System.Global.AllDataLanesSimultaneously", null },
                { "System.Global.RestartSequenceAfterReset", null },
                { "System.Global.RestartSequenceBeforeReset", null },
                { "System.Global.PatternMode", null },
                { "System.Global.HsModeDataFile", null },
                { "System.Global.HsModeSequenceFile", null },
                { "System.Global.HsModeFileName", null },
                { "System.Global.LpModeDataFile", null },
                { "System.Global.LpModeSequenceFile", null },
                { "System.Global.LpModeFileName", null },
                { "System.Global.UlpModeSequenceFile", null },
                { "System.Global.UlpModeFileName", null },
                { "System.Global.BehavioralSequenceFile", null },
                { "System.Global.BehavioralSequenceFileName", null },
                { "System.Global.SyncWord", null },
                { "System.Global.LsbFirst", null },
                { "System.Global.BerReader", null },
                { "System.Global.BerLimit", null },
                { "System.Global.BerReaderAddress", null },
				{ "System.Signal Levels.LowPowerHighLevel", null },
				{ "System.Signal Levels.LowPowerLowLevel", null },
				{ "System.Signal Levels.HighSpeedCommonLevel", null },
				{ "System.Signal Levels.HighSpeedDifferentialSwing", null },
                { "System.Protocol Timings.ClockPrepareLength", null },
                { "System.Protocol Timings.ClockZeroLength", null },
                { "System.Protocol Timings.ClockPreLength", null },
                { "System.Protocol Timings.ClockPostLength", null },
                { "System.Protocol Timings.ClockTrailLength", null },
                { "System.Protocol Timings.ClockMissLength", null },
                { "System.Protocol Timings.PrepareLength", null },
                { "System.Protocol Timings.ZeroLength", null },
                { "System.Protocol Timings.TrailLength", null },
                { "System.Protocol Timings.ExitLength", null },
                { "System.Protocol Timings.WakeupLength", null },
                { "System.Protocol Timings.InitLength", null },
                { "System.Protocol Timings.InitialSkewCalLength", null },
                { "System.Protocol Timings.PeriodicSkewCalLength", null }
            };
        }

    }
}
