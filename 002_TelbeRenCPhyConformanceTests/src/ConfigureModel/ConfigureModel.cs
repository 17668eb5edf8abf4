/*
 * Binds the C-PHY plug-in's configuration model to named instrument-state proxies and copies their
 * current values into the framework's panel and property-grid parameters. Initialize first runs
 * the base initialization. It then looks up each key from GetPropertiesToBind in the public state
 * core under a TP1 prefix and stores the first match in m_ConnectionProperties. Finally it checks
 * for the custom BER reader library. The typed getters all read from that shared dictionary, so
 * they are usable only after Initialize has run. UpdateProductProperties later walks both
 * parameter lists and, by parameter name, converts the matching proxy values into strings or
 * number arrays.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.IO;
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel;

using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.CPhyConformanceTests.ConfigureModel
{
    /// <summary>
    /// Declares an abstraction-layer type in this plug-in's namespace that inherits everything from
    /// the framework class of the same name and adds no members of its own.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    public class ConfigureModuleAbstractionLayer : TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel.ConfigureModuleAbstractionLayer
    {
        public ConfigureModuleAbstractionLayer() { }
    }

    /// <summary>
    /// Plug-in configuration model whose values live in instrument proxies. Each public IProxy
    /// getter is a fixed lookup into m_ConnectionProperties, and the Update methods translate proxy
    /// values into the base class's parameter objects.
    /// </summary>
    internal class ConfigureModel : TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel.ConfigureModel
    {
        /// <summary>
        /// Maps each full property name, written as group.section.name, to its proxy.
        /// GetPropertiesToBind creates it with null values during Initialize. An entry stays null
        /// when no state-core proxy matched it, and the field itself is null before Initialize, so
        /// every getter below depends on that call having run.
        /// </summary>
        private Dictionary<string, IProxy> m_ConnectionProperties;

        /// <summary>
        /// Set by CheckCustomBerReader. It is true only when the custom BER reader library file
        /// exists under the installation root, and it is published through EnableBerReaderSelection
        /// with a change notification.
        /// </summary>
        private bool m_EnableBerReaderSelection;
        /// <summary>
        /// Stays false until UpdateTestMode sees Compliance or Expert. Any other test-mode value
        /// leaves it as it was.
        /// </summary>
        private bool m_ComplianceMode;
        public override bool ComplianceMode { get { return m_ComplianceMode; } }

        public bool EnableBerReaderSelection { get { return m_EnableBerReaderSelection; } }        
        /// <summary>
        /// Each getter indexes the dictionary with a literal key that must match an entry in
        /// GetPropertiesToBind exactly, or the lookup throws KeyNotFoundException. The getter
        /// returns whatever proxy was stored, which is null when binding found no match.
        /// </summary>
        public IProxy OfflineMode                   { get { return m_ConnectionProperties["Link.Connection.OfflineMode"]; } }
        public IProxy AwgModel                      { get { return m_ConnectionProperties["Link.Connection.AwgModel"]; } }
        public IProxy NumberOfAwgs                  { get { return m_ConnectionProperties["Link.Connection.NumberOfAwgs"]; } }
        public IProxy AwgHostIpAddress              { get { return m_ConnectionProperties["Link.AWG Setup.AwgHostIpAddress"]; } }
        public IProxy ClockSyncHiSlip               { get { return m_ConnectionProperties["Link.AWG Setup.AwgClockSyncHiSlip"]; } }
        public IProxy AwgOneHiSlip                  { get { return m_ConnectionProperties["Link.AWG Setup.AwgOneHiSlip"]; } }
        public IProxy AwgTwoHiSlip                  { get { return m_ConnectionProperties["Link.AWG Setup.AwgTwoHiSlip"]; } }
        public IProxy AwgThreeHiSlip                { get { return m_ConnectionProperties["Link.AWG Setup.AwgThreeHiSlip"]; } }
        public IProxy OscilloscopeOffline           { get { return m_ConnectionProperties["Link.Oscilloscope Setup.OscilloscopeOfflineMode"]; } }
        public IProxy OscilloscopeAddress           { get { return m_ConnectionProperties["Link.Oscilloscope Setup.OscilloscopeAddress"]; } }

		/// <summary>
		/// The System.Global proxies feed the panel parameters in the first loop of
		/// UpdateProductProperties.
		/// </summary>
		public IProxy TestMode						{ get { return m_ConnectionProperties["System.Global.Test Mode"]; } }
        public IProxy SpecVersion                   { get { return m_ConnectionProperties["System.Global.Spec Version"]; } }
        public IProxy HsSymbolRate                  { get { return m_ConnectionProperties["System.Global.HS Symbol Rate"]; } }
        public IProxy LpDataRate                    { get { return m_ConnectionProperties["System.Global.LP Data Rate"]; } }
        public IProxy ManualDeskew                  { get { return m_ConnectionProperties["System.Global.Manual Deskew"]; } }
        public IProxy TriggeredStart                { get { return m_ConnectionProperties["System.Global.Triggered Start"]; } }

        public IProxy BerReader                   { get { return m_ConnectionProperties["System.Global.MIPI BER Reader"]; } }
        public IProxy BerLimit                      { get { return m_ConnectionProperties["System.Global.BER Limit"]; } }
        public IProxy BerAddress                    { get { return m_ConnectionProperties["System.Global.Custom BER Reader Address"]; } }

        /// <summary>
        /// Sequence strings, the reset flag and sequence file names, copied into property-grid
        /// parameters one at a time.
        /// </summary>
        public IProxy RestartAfterReset                     { get { return m_ConnectionProperties["System.Sequences.Re-Init Sequence after reset DUT"]; } }
        public IProxy HsPre                                 { get { return m_ConnectionProperties["System.Sequences.HS Pre"]; } }
        public IProxy HsPost                                { get { return m_ConnectionProperties["System.Sequences.HS Post"]; } }
        public IProxy HsPreEnd                              { get { return m_ConnectionProperties["System.Sequences.HS PreEnd"]; } }
        public IProxy LpSequenceLoopFile                    { get { return m_ConnectionProperties["System.Sequences.LP Sequence Loop File"]; } }
        public IProxy HsSequenceLoopFile                    { get { return m_ConnectionProperties["System.Sequences.HS Sequence Loop File"]; } }
        public IProxy HsProgSeqSequenceFile                 { get { return m_ConnectionProperties["System.Sequences.HS ProgSeq Sequence File"]; } }
        public IProxy BehavioralSequenceLoopFile            { get { return m_ConnectionProperties["System.Sequences.Behavioral Sequence File"]; } }
        public IProxy HsSyncWord                    { get { return m_ConnectionProperties["System.Sequences.Sync Word"]; } }


        /// <summary>
        /// Level proxies are read only as a group, by UpdateLevels, in the fixed order that method
        /// appends them.
        /// </summary>
        public IProxy HsHighLevelA                  { get { return m_ConnectionProperties["System.Levels.HS High Level A"]; } }
        public IProxy HsMidLevelA                   { get { return m_ConnectionProperties["System.Levels.HS Mid Level A"]; } }
        public IProxy HsLowLevelA                   { get { return m_ConnectionProperties["System.Levels.HS Low Level A"]; } }

        public IProxy HsHighLevelB                  { get { return m_ConnectionProperties["System.Levels.HS High Level B"]; } }
        public IProxy HsMidLevelB                   { get { return m_ConnectionProperties["System.Levels.HS Mid Level B"]; } }
        public IProxy HsLowLevelB                   { get { return m_ConnectionProperties["System.Levels.HS Low Level B"]; } }

        public IProxy HsHighLevelC                  { get { return m_ConnectionProperties["System.Levels.HS High Level C"]; } }
        public IProxy HsMidLevelC                   { get { return m_ConnectionProperties["System.Levels.HS Mid Level C"]; } }
        public IProxy HsLowLevelC                   { get { return m_ConnectionProperties["System.Levels.HS Low Level C"]; } }

        public IProxy LpHighLevelA                  { get { return m_ConnectionProperties["System.Levels.LP High Level A"]; } }
        public IProxy LpLowLevelA                   { get { return m_ConnectionProperties["System.Levels.LP Low Level A"]; } }

        public IProxy LpHighLevelB                  { get { return m_ConnectionProperties["System.Levels.LP High Level B"]; } }
        public IProxy LpLowLevelB                   { get { return m_ConnectionProperties["System.Levels.LP Low Level B"]; } }

        public IProxy LpHighLevelC                  { get { return m_ConnectionProperties["System.Levels.LP High Level C"]; } }
        public IProxy LpLowLevelC                   { get { return m_ConnectionProperties["System.Levels.LP Low Level C"]; } }
        public IProxy HsTermRes                     { get { return m_ConnectionProperties["System.Levels.HS Term Res"]; } }
        public IProxy LpTermRes                     { get { return m_ConnectionProperties["System.Levels.LP Term Res"]; } }


        /// <summary>
        /// Timing proxies are read only as a group, by UpdateTimings. The order used there differs
        /// from the declaration order here.
        /// </summary>
        public IProxy HsRequestDuration                  { get { return m_ConnectionProperties["System.Timings.T_HS-Request"]; } }
        public IProxy HsPrepareDuration                  { get { return m_ConnectionProperties["System.Timings.T_HS-Prepare"]; } }
        public IProxy HsPreambleDuration                  { get { return m_ConnectionProperties["System.Timings.T_HS-Preamble"]; } }
        public IProxy HsPreEndDuration                  { get { return m_ConnectionProperties["System.Timings.T_HS-Pre-End"]; } }
        public IProxy HsSyncDuration               { get { return m_ConnectionProperties["System.Timings.T_HS-Sync"]; } }
        public IProxy HsPostDuration                  { get { return m_ConnectionProperties["System.Timings.T_HS-Post"]; } }
        public IProxy HsExitDuration               { get { return m_ConnectionProperties["System.Timings.T_HS-Exit"]; } }
        public IProxy RiseFallTime               { get { return m_ConnectionProperties["System.Timings.Rise Fall Time"]; } }
        

        /// <summary>
        /// Sets the base class's plug-in kind and assembly name before any initialization runs.
        /// </summary>
        public ConfigureModel()
        {
            m_PluginKind = "MIPI C-PHY CTS";
            m_AssemblyName = "TelbeRen.CPhyConformanceTests";
        }

        /// <summary>
        /// The order of steps matters. The base initialization runs first, and its execution state
        /// is appended to an Ok state that is returned. Binding must come before
        /// CheckCustomBerReader, because that method writes through the BerReader proxy.
        /// </summary>
        public override IExecutionState Initialize(IPluginEnvironment environment, string idName, string category, IPluginModelWithChildModels parentModel, string originalParentModelId, object configuration)
        {
            IExecutionState ret = ExecutionState.Ok();
            ret.Append(base.Initialize(environment, idName, category, parentModel, originalParentModelId, configuration));

            InitializeStateCoreActivityMonitoring();

            CheckCustomBerReader();

            return ret;
        }

        /// <summary>
        /// Builds the key table, then replaces each null entry with the first state-core proxy
        /// whose full name matches TP1.&lt;key&gt; from start to end. Keys with no match keep null.
        /// </summary>
        private void InitializeStateCoreActivityMonitoring()
        {
            m_ConnectionProperties = GetPropertiesToBind();

            // Keys are copied into a list first, because assigning through the indexer while
            // enumerating Keys directly would invalidate the enumerator and throw
            // InvalidOperationException.
            var fullNames = new List<string>(m_ConnectionProperties.Keys);
            foreach (var fullName in fullNames)
            {
                // Builds an anchored regular-expression pattern. For example, the key
                // System.Global.BER Limit becomes ^TP1.System.Global.BER Limit$, so a full name
                // that merely starts or ends with the key does not qualify.
                var key = @"^" + "TP".ToUpperInvariant() + @"1." + fullName + @"$";
                // Only the Count and the first element of the result are used, so when several
                // proxies match, the first one wins.
                var proxies = PublicStateCore.PropertyProxies.GetPropertyProxiesByFullName(key);
                if (proxies.Count > 0)
                {
                    m_ConnectionProperties[fullName] = proxies.First();
                }
            }
        }
        /// <summary>
        /// Enables BER reader selection only when CPhyCustomBerReader.dll exists in the bin folder
        /// under the installation root of the assembly containing CPhyMainModel. When the file is
        /// absent, the BER reader proxy is set to Offline, so a previously chosen Custom reader is
        /// reset.
        /// </summary>
        private void CheckCustomBerReader()
        {
            var installationRoot = Environment.GetInstallationRoot(typeof(CPhyMainModel));
            // Strips a file:\ prefix so the root can be used as a file-system path. For example,
            // file:\C:\Tools becomes C:\Tools, and the check below then looks for
            // C:\Tools\bin\CPhyCustomBerReader.dll. A root without that prefix is left as is.
            installationRoot = installationRoot.Replace("file:\\", "");
            var customBerReaderDll = Path.Combine(installationRoot, "bin", "CPhyCustomBerReader.dll");

            if (!File.Exists(customBerReaderDll))
            {
                // This dereferences the BerReader proxy, so binding must have found a proxy for
                // System.Global.MIPI BER Reader.
                BerReader.Value = BerReaderType.OFFline;
                m_EnableBerReaderSelection = false;
            }
            else
            {
                m_EnableBerReaderSelection = true;
            }

            // Raised in both branches, so anything bound to EnableBerReaderSelection refreshes
            // whether the flag turned on or off.
            OnPropertyChanged("EnableBerReaderSelection");
        }

        /// <summary>
        /// Copies current proxy values into the base class's two parameter lists, dispatching on
        /// each parameter's Name. Parameters whose names have no case are left untouched. Panel
        /// names do not always match proxy names: Compliance Mode reads the Test Mode proxy, HS
        /// Frequencies reads HS Symbol Rate, and LP Frequency reads LP Data Rate.
        /// </summary>
        public override void UpdateProductProperties()
        {
            foreach (var property in m_PanelProperties)
            {
                var propertyName = property.Name;
                switch (propertyName)
                {
                    case "Compliance Mode":
                        UpdateTestMode(property);
                        break;
                    case "Spec Version":
                        UpdateSpecVersion(property);
                        break;
                    case "HS Frequencies":
                        UpdateHsSymbolRate(property);
                        break;
                    case "LP Frequency":
                        UpdateLpDataRate(property);
                        break;
                    case "Manual Deskew":
                        UpdateManualDeskew(property);
                        break;
                    case "Triggered Start":
                        UpdateTriggeredStart(property);
                        break;
                    case "MIPI BER Reader":
                        UpdateBerReader(property);
                        break;
                    case "Custom BER Reader Address":
                        UpdateBerReaderAddress(property);
                        break;
                    case "BER Limit":
                        UpdateBerLimit(property);
                        break;
                }
            }
            // Property-grid parameters. Sequence strings, file names and the reset flag are copied
            // as text, while Levels and Timings are filled as whole number arrays.
            foreach (var property in m_PropertyGridProperties)
            {
                switch (property.Name)
                {
                    case "HS Pre":
                        UpdateHsPre(property);
                        break;
                    case "HS Post":
                        UpdateHsPost(property);
                        break;
                    case "HS PreEnd":
                        UpdateHsPreEnd(property);
                        break;
                    case "Sync Word":
                        UpdateHsSyncWord(property);
                        break;
                    case "Re-Init Sequence after reset DUT":
                        UpdateRestartAfterReset(property);
                        break;
                    case "LP Sequence Loop File":
                        UpdateLpSequenceLoopFile(property);
                        break;
                    case "HS Sequence Loop File":
                        UpdateHsSequenceLoopFile(property);
                        break;
                    case "HS ProgSeq Sequence File":
                        UpdateHsProgSeqSequenceLoopFile(property);
                        break;
                    case "Behavioral Sequence File":
                        UpdateBehavioralSequenceLoopFile(property);
                        break;
                    case "Levels":
                        UpdateLevels(property);
                        break;
                    case "Timings":
                        UpdateTimings(property);
                        break;
                }
            }
        }

        /// <summary>
        /// Maps the Test Mode enum onto a boolean parameter and keeps m_ComplianceMode in step with
        /// it. Compliance writes "True" and sets true, and Expert writes "False" and sets false.
        /// Any other value returns early, leaving both the parameter and the field unchanged.
        /// </summary>
        private void UpdateTestMode(VFObject property)
        {
            TestModeType testMode = (TestModeType)TestMode.Value;
            switch (testMode)
            {
                case TestModeType.COMpliance: 
                    property.FromString("True");
                    m_ComplianceMode = true; 
                    break;
                case TestModeType.EXPert: 
                    property.FromString("False");
                    m_ComplianceMode = false; 
                    break;
                default: return;
            }
        }
        /// <summary>
        /// Only v1_00 is mapped, to the text "1.00". Any other version leaves the parameter with
        /// its previous text.
        /// </summary>
        private void UpdateSpecVersion(VFObject property)
        {
            SpecVersionType specVersion = (SpecVersionType)SpecVersion.Value;
            switch (specVersion)
            {
                case SpecVersionType.v1_00: property.FromString("1.00"); break;

                default: return;
            }
        }
        /// <summary>
        /// The proxy value is unboxed directly to double, so it must hold a double. ToString uses
        /// the current culture, so the decimal separator follows the machine's regional settings.
        /// </summary>
        private void UpdateHsSymbolRate(VFObject property)
        {
            var symbolRate = (double) HsSymbolRate.Value;
            property.FromString(symbolRate.ToString());
        }
        /// <summary>
        /// Same conversion as the symbol rate: the value is unboxed to double and formatted with
        /// the current culture.
        /// </summary>
        private void UpdateLpDataRate(VFObject property)
        {
            var dataRate = (double)LpDataRate.Value;
            property.FromString(dataRate.ToString());
        }
        /// <summary>
        /// Boolean values are written as bool.ToString renders them, "True" or "False".
        /// </summary>
        private void UpdateManualDeskew(VFObject property)
        {
            var manualDeskew = (bool)ManualDeskew.Value;
            property.FromString(manualDeskew.ToString());
        }
        private void UpdateTriggeredStart(VFObject property)
        {
            var triggeredStart = (bool)TriggeredStart.Value;
            property.FromString(triggeredStart.ToString());
        }
        /// <summary>
        /// Translates the reader enum into the parameter's text. Values other than Offline and
        /// Custom leave the parameter unchanged.
        /// </summary>
        private void UpdateBerReader(VFObject property)
        {
            BerReaderType berReader = (BerReaderType)BerReader.Value;
            switch (berReader)
            {
                case BerReaderType.OFFline: property.FromString("Offline_BER_Reader"); break;
                case BerReaderType.CUStom: property.FromString("Custom_BER_Reader"); break;
                default: return;
            }
        }
        /// <summary>
        /// The address string is passed through unchanged, including a null value.
        /// </summary>
        private void UpdateBerReaderAddress(VFObject property)
        {
            var address = (string)BerAddress.Value;
            property.FromString(address);
        }
        /// <summary>
        /// Turns the BER limit enum into a number and writes its text. For example, _1_09 gives
        /// 1E-09, which formats as "1E-09". An enum value without a case keeps the 1E-06 starting
        /// value, so the parameter is written on every call.
        /// </summary>
        private void UpdateBerLimit(VFObject property)
        {
            var berLimitType = (BerLimitType)BerLimit.Value;
            var berLimit = 1E-06;
            switch (berLimitType)
            {
                case BerLimitType._1_06: berLimit = 1E-06; break;
                case BerLimitType._1_07: berLimit = 1E-07; break;
                case BerLimitType._1_08: berLimit = 1E-08; break;
                case BerLimitType._1_09: berLimit = 1E-09; break;
                case BerLimitType._1_10: berLimit = 1E-10; break;
                case BerLimitType._1_11: berLimit = 1E-11; break;
                case BerLimitType._1_12: berLimit = 1E-12; break;
            }
            property.FromString(berLimit.ToString());
        }

        /// <summary>
        /// Fills the array with eight timing values in a fixed order: Prepare, Post, Exit, Sync,
        /// Preamble, Pre-End, Request, then Rise Fall Time. Index 0 is T_HS-Prepare and index 7 is
        /// the rise/fall time. Readers of the array rely on these positions, so reordering the Add
        /// calls changes what each index means. The cast throws InvalidCastException if the
        /// parameter is not a VFNumberArray1D.
        /// </summary>
        public void UpdateTimings(VFObject property)
        {
            var parameter = (VFNumberArray1D)property;

            // Starting from a new list means repeated calls do not append to values left by an
            // earlier call.
            parameter.Value = new System.Collections.ArrayList();
            parameter.Value.Add(HsPrepareDuration.Value);
            parameter.Value.Add(HsPostDuration.Value);
            parameter.Value.Add(HsExitDuration.Value);
            parameter.Value.Add(HsSyncDuration.Value);
            parameter.Value.Add(HsPreambleDuration.Value);
            parameter.Value.Add(HsPreEndDuration.Value);
            parameter.Value.Add(HsRequestDuration.Value);
            parameter.Value.Add(RiseFallTime.Value);
        }
        /// <summary>
        /// Fills seventeen values in a fixed order. Indices 0–8 hold HS high, mid and low for A,
        /// then B, then C. Indices 9–14 hold LP high and low for A, B and C. Indices 15 and 16 hold
        /// HS and LP termination resistance. As with Timings, the parameter must be a
        /// VFNumberArray1D.
        /// </summary>
        public void UpdateLevels(VFObject property)
        {
            var parameter = (VFNumberArray1D)property;

            parameter.Value = new System.Collections.ArrayList();
            parameter.Value.Add(HsHighLevelA.Value);
            parameter.Value.Add(HsMidLevelA.Value);
            parameter.Value.Add(HsLowLevelA.Value);
            parameter.Value.Add(HsHighLevelB.Value);
            parameter.Value.Add(HsMidLevelB.Value);
            parameter.Value.Add(HsLowLevelB.Value);
            parameter.Value.Add(HsHighLevelC.Value);
            parameter.Value.Add(HsMidLevelC.Value);
            parameter.Value.Add(HsLowLevelC.Value);
            parameter.Value.Add(LpHighLevelA.Value);
            parameter.Value.Add(LpLowLevelA.Value);
            parameter.Value.Add(LpHighLevelB.Value);
            parameter.Value.Add(LpLowLevelB.Value);
            parameter.Value.Add(LpHighLevelC.Value);
            parameter.Value.Add(LpLowLevelC.Value);
            parameter.Value.Add(HsTermRes.Value);
            parameter.Value.Add(LpTermRes.Value);
        }
        /// <summary>
        /// The proxy value is cast to string and handed to FromString. ToString on a string returns
        /// the same instance, and a null value throws NullReferenceException before FromString
        /// runs.
        /// </summary>
        public void UpdateHsPre(VFObject property)
        {
            string text = (string)HsPre.Value;
            property.FromString(text.ToString());
        }
        public void UpdateHsPost(VFObject property)
        {
            string text = (string)HsPost.Value;
            property.FromString(text.ToString());
        }
        public void UpdateHsPreEnd(VFObject property)
        {
            string text = (string)HsPreEnd.Value;
            property.FromString(text.ToString());
        }
        public void UpdateHsSyncWord(VFObject property)
        {
            string text = (string)HsSyncWord.Value;
            property.FromString(text.ToString());
        }
        /// <summary>
        /// Stores the flag as "True" or "False".
        /// </summary>
        public void UpdateRestartAfterReset(VFObject property)
        {
            bool restart = (bool)RestartAfterReset.Value;
            property.FromString(restart.ToString());
        }
        /// <summary>
        /// File-path proxies are copied as text, in the same way as the sequence strings above.
        /// </summary>
        public void UpdateLpSequenceLoopFile(VFObject property)
        {
            string text = (string)LpSequenceLoopFile.Value;
            property.FromString(text.ToString());
        }
        public void UpdateHsSequenceLoopFile(VFObject property)
        {
            string text = (string)HsSequenceLoopFile.Value;
            property.FromString(text.ToString());
        }
        public void UpdateHsProgSeqSequenceLoopFile(VFObject property)
        {
            string text = (string)HsProgSeqSequenceFile.Value;
            property.FromString(text.ToString());
        }
        public void UpdateBehavioralSequenceLoopFile(VFObject property)
        {
            string text = (string)BehavioralSequenceLoopFile.Value;
            property.FromString(text.ToString());
        }
        #region Instrument State Helpers

        /// <summary>
        /// Returns a fresh table of every full name to bind, each mapped to null until
        /// InitializeStateCoreActivityMonitoring replaces it. The names must stay identical to the
        /// literals used by the getters. A duplicate key here would make the collection initializer
        /// throw ArgumentException.
        /// </summary>
        private static Dictionary<string, IProxy> GetPropertiesToBind()
        {
            return new Dictionary<string, IProxy>
                {
                    {"Link.Connection.OfflineMode", null},                     
                    {"Link.Connection.AwgModel", null},                     
                    {"Link.Connection.NumberOfAwgs", null},                     
                    {"Link.AWG Setup.AwgHostIpAddress", null},                     
                    {"Link.AWG Setup.AwgClockSyncHiSlip", null},                     
                    {"Link.AWG Setup.AwgOneHiSlip", null},                     
                    {"Link.AWG Setup.AwgTwoHiSlip", null},                     
                    {"Link.AWG Setup.AwgThreeHiSlip", null},                     
                    {"Link.Oscilloscope Setup.OscilloscopeOfflineMode", null},                     
                    {"Link.Oscilloscope Setup.OscilloscopeAddress", null},                     
                           
					{"System.Global.Test Mode", null},                     
                    {"System.Global.Spec Version", null},                     
                    {"System.Global.Custom BER Reader Address", null},                     
                    {"System.Global.MIPI BER Reader", null},                     
                    {"System.Global.LP Data Rate", null},                     
                    {"System.Global.HS Symbol Rate", null},                     
                    {"System.Global.BER Limit", null},                     
                    {"System.Global.Manual Deskew", null},                     
                    {"System.Global.Triggered Start", null},                     
                           
                    {"System.Sequences.HS Pre", null},                     
                    {"System.Sequences.HS Post", null},                     
                    {"System.Sequences.HS PreEnd", null},                     
                    {"System.Sequences.Re-Init Sequence after reset DUT", null},                     
                    {"System.Sequences.LP Sequence Loop File", null},                     
                    {"System.Sequences.HS Sequence Loop File", null},                     
                    {"System.Sequences.HS ProgSeq Sequence File", null},                     
                    {"System.Sequences.Behavioral Sequence File", null},                                          
                    {"System.Sequences.Sync Word", null},
                           
                    {"System.Levels.HS High Level A", null},                     
                    {"System.Levels.HS Mid Level A", null},                     
                    {"System.Levels.HS Low Level A", null},
                           
                    {"System.Levels.HS High Level B", null},                     
                    {"System.Levels.HS Mid Level B", null},                     
                    {"System.Levels.HS Low Level B", null},    
                           
                    {"System.Levels.HS High Level C", null},                     
                    {"System.Levels.HS Mid Level C", null},                     
                    {"System.Levels.HS Low Level C", null},
                           
                    {"System.Levels.LP High Level A", null},                     
                    {"System.Levels.LP Low Level A", null},    
                           
                    {"System.Levels.LP High Level B", null},                     
                    {"System.Levels.LP Low Level B", null},    
                           
                    {"System.Levels.LP High Level C", null},                     
                    {"System.Levels.LP Low Level C", null},                     
                    {"System.Levels.HS Term Res", null},                     
                    {"System.Levels.LP Term Res", null},                     

                    {"System.Timings.T_HS-Request", null},
                    {"System.Timings.T_HS-Prepare", null},                     
                    {"System.Timings.T_HS-Preamble", null},                     
                    {"System.Timings.T_HS-Pre-End", null},                     
                    {"System.Timings.T_HS-Sync", null},
                    {"System.Timings.T_HS-Post", null},                     
                    {"System.Timings.T_HS-Exit", null},                     
                    {"System.Timings.Rise Fall Time", null}  
                };
        }

        #endregion

    }
}
