/*
 * Sets up a MIPI D-PHY test product. It registers settings that are saved between runs, works out
 * default protocol timings and levels, loads optional BER reader DLLs and builds the tree of
 * receiver or transmitter test procedures. OnCreate must run first: it creates the default levels,
 * the PPI and offline BER readers and the first default timing, which Configure, Init and
 * SelectedBerReader use later. Configure reloads the spec limits, restores saved timings and
 * levels, lays out lanes and buses, and adds calibrations and tests whose numeric IDs come from
 * lane numbers. Init and CleanUp bracket each run: they connect and disconnect the chosen BER
 * reader, and for transmitters they push settings to the DvdFramework.
 */
namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    #region

    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Linq;

    using TelbeRen.ValiFrame.Base;
    using TelbeRen.ValiFrame.Log2;
    using TelbeRen.ValiFrame.Instruments;
    using TelbeRen.ValiFrame.Sequence;
    using TelbeRen.ValiFrame.Stations;
    using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;

    #endregion

    /// <summary>
    /// Most settings are VF* value objects, not plain fields. OnCreate registers them with
    /// Properties or ProductInfo.ProductProperties, and that registration is what ties them to
    /// ProductInfo.Load, Properties.Save and the Visibility and Category settings. The plain-typed
    /// properties below only read or write the Value of those objects.
    /// </summary>
    public class MipiProduct : SerialBusProduct
    {
        #region Constructors and Destructors

        /// <summary>
        /// Passes the fixed string "DPhy" to the base product. OnCreate and Configure use the same
        /// string as the subfolder for calibration tables.
        /// </summary>
        public MipiProduct()
            : base("DPhy")
        {
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Null until a receiver Configure creates the "Calibration" subset. Each receiver
        /// Configure replaces it with a new subset under the new root set.
        /// </summary>
        public VFProcedureSubset CalibrationProcedureSubset
        {
            get
            {
                return m_calibrationProcedureSubset;
            }
        }

        /// <summary>
        /// Assigned only in AddTxTests, and only when continuous data mode is off. Otherwise it
        /// stays null, or keeps pointing at a subset from an earlier Configure whose tree
        /// ClearProcedureSets has since dropped.
        /// </summary>
        public VFProcedureSubset LpDataProcedureSubset
        {
            get
            {
                return m_LpDataProcedureSubset;
            }
        }

        /// <summary>
        /// Same lifetime as LpDataProcedureSubset, but controlled by continuous clock mode instead
        /// of continuous data mode.
        /// </summary>
        public VFProcedureSubset LpClkProcedureSubset
        {
            get
            {
                return m_LpClkProcedureSubset;
            }
        }

        /// <summary>
        /// The setter replaces the field with another VFBoolean object instead of changing Value.
        /// InitDvdFramework and AddTxTests read whichever object the field holds when they run.
        /// </summary>
        public VFBoolean UseLpDataEscapeMode
        {
            set
            {
                m_UseDataLpEscapeMode = value;
            }
            get 
            { 
                return m_UseDataLpEscapeMode; 
            }
        }

        /// <summary>
        /// Like the other VFBoolean setters here, this swaps the object in the field. OnCreate
        /// registered the object that was in the field at that time with ProductProperties.
        /// </summary>
        public VFBoolean UseLpClockEscapeMode
        {
            set { m_UseClockLpEscapeMode = value; }
            get { return m_UseClockLpEscapeMode; }
        }

        public VFBoolean UseContinuousDataMode
        {
            set { m_UseContinuousDataMode = value; }
            get { return m_UseContinuousDataMode; }
        }

        public VFBoolean UseContinuousClockMode
        {
            set { m_UseContinuousClockMode = value; }
            get { return m_UseContinuousClockMode; }
        }

        public VFBoolean UseInformativeTestMode
        {
            set { m_UseInformativeTestMode = value; }
            get { return m_UseInformativeTestMode; }
        }

        public VFBoolean UseClockULPSMode
        {
            set { m_UseClockULPSMode = value; }
            get { return m_UseClockULPSMode; }
        }

        /// <summary>
        /// Set by AddTxTests only when continuous data mode is off, so callers must check for null
        /// in continuous data mode.
        /// </summary>
        public VFProcedureSubset GlobalOpDataProcedureSubset
        {
            get
            {
              return   m_GlobalOpDataProcedureSubset;
            }
        }

        /// <summary>
        /// Written by CalculateClockOnDifferentModule during Configure and then passed to the DPhy
        /// editor. For the M8190A configuration it is not recalculated and keeps its previous
        /// value, which is false before the first calculation.
        /// </summary>
        public bool ClockOnSeparateModule
        {
            get
            {
                return m_ClockOnSeparateModule;
            }
        }

        /// <summary>
        /// Init passes this address to Connect on the custom BER reader when the custom reader is
        /// selected.
        /// </summary>
        public string CustomBerReaderAddress
        {
            set { m_CustomBerReaderAddress.Value = value; }
            get { return m_CustomBerReaderAddress.Value; }
        }

        public double ClockDataSkew
        {
            set { m_ClockDataSkew.Value = value; }
            get { return m_ClockDataSkew.Value; }
        }

        /// <summary>
        /// GenerateParBertSetting resets this to 0 whenever it rebuilds the generator setting.
        /// </summary>
        public double TReot
        {
            set { m_TReot.Value = value; }
            get { return m_TReot.Value; }
        }

        /// <summary>
        /// Configure restores the default timing from this array, but only when it holds exactly 11
        /// entries.
        /// </summary>
        public VFNumberArray1D SavedTimings
        {
            get { return m_SavedTimings; }
        }

        /// <summary>
        /// Configure restores the default levels from this array, but only when it holds exactly 4
        /// entries.
        /// </summary>
        public VFNumberArray1D SavedLevels
        {
            get { return m_SavedLevels; }
        }

        public IBerReader CustomBerReader
        {
            get { return m_CustomBerReader; }
        }

        /// <summary>
        /// Picks the reader from the BerReader enum. For the offline choice in plug-in mode it
        /// returns the plug-in reader, which is null if PlugInOfflineBerReader.dll was absent. Any
        /// value outside the three cases falls back to the custom reader, which is null when
        /// DPhyCustomBerReader.dll was not loaded, so callers must handle null.
        /// </summary>
        public override IBerReader SelectedBerReader
        {
            get
            {
                switch (m_BerReader.Value)
                {
                    case VFMipiBerReaderE.PPI_LogicAnalyzer: 
                        return m_PpiBerReader;
                    case VFMipiBerReaderE.Offline_BER_Reader:
                        if (Station.PlugInMode)
                            return m_PlugInOfflineBerReader;
                        else
                            return m_OfflineBerReader;
                    case VFMipiBerReaderE.Custom_BER_Reader:
                        return m_CustomBerReader;
                }
                return m_CustomBerReader;
            }
        }

        public bool UseNewAlignmentMethod
        {
            get
            {
                return m_NewAlignmentMethod.Value;
            }
            set
            {
                m_NewAlignmentMethod.Value = value;
            }
        }

        public MipiOfflineBerReader OfflineBerReader
        {
            get
            {
                return m_OfflineBerReader;
            }
        }

        public MipiPpiBerReader PpiBerReader
        {
            get
            {
                return m_PpiBerReader;
            }
        }

        /// <summary>
        /// The setter replaces the enum object that OnCreate registered in Properties.
        /// SelectedBerReader, Init and CleanUp read whichever object the field holds.
        /// </summary>
        public VFEnum<VFMipiBerReaderE> BerReader
        {
            get
            {
                return m_BerReader;
            }
            set
            {
                m_BerReader = value;
            }
        }

        /// <summary>
        /// When multi-bus is enabled, ParseMultiBusSetting overwrites this with the layout's total
        /// lane count. The value then sizes the channel list, the DPhy editor and the frame
        /// generator.
        /// </summary>
        public int NumberOfChannels
        {
            get
            {
                return m_NumberOfChannels.Value;
            }
        }

        /// <summary>
        /// Used only together with PlugInMode. The combinations of 1 AWG with 1 channel and 2 AWGs
        /// with 3 channels skip some module calibrations and keep the clock on the same module.
        /// </summary>
        public int OfflineNumberOfAwgs
        {
            get
            {
                return m_OfflineNumberOfAwgs.Value;
            }
        }

        /// <summary>
        /// Created by AddTxTests unless the DvdFramework version is exactly 2.41 and continuous
        /// data mode is on. AddTxTests only adds to it under those same conditions.
        /// </summary>
        public VFProcedureSubset DataClkProcedureSubset
        {
            get
            {
                return m_DataClkProcedureSubset;
            }
        }

        public VFProcedureSubset GlobalOpClkProcedureSubset
        {
            get
            {
                return m_GlobalOpClkProcedureSubset;
            }
        }

        public VFProcedureSubset HsClockProcedureSubset
        {
            get
            {
                return m_HsClockProcedureSubset;
            }
        }

        public VFProcedureSubset HsDataProcedureSubset
        {
            get
            {
                return m_HsDataProcedureSubset;
            }
        }

        public bool ClockDataSkewValid
        {
            set
            {
                m_ClockDataSkewValid.Value = value;
            }
            get
            {
                return m_ClockDataSkewValid.Value;
            }
        }

        public bool ManualClockDataSkew
        {
            set
            {
                m_ManualClockDataSkew.Value = value;
            }
            get
            {
                return m_ManualClockDataSkew.Value;
            }
        }

        /// <summary>
        /// InitDvdFramework turns this enum into a "CHANn" string through GetDvdChanStringFromEnum
        /// and sends it as DataPChan.
        /// </summary>
        public VFEnum<VFScopeChannelE> DpChannel
        {
            set { m_DpChannel = value; }
            get { return m_DpChannel; }
        }

        public VFEnum<VFScopeChannelE> DnChannel
        {
            set { m_DnChannel = value; }
            get { return m_DnChannel; }
        }

        public VFEnum<VFScopeChannelE> ClkpChannel
        {
            set { m_ClkpChannel = value; }
            get { return m_ClkpChannel; }
        }

        public VFEnum<VFScopeChannelE> ClknChannel
        {
            set { m_ClknChannel = value; }
            get { return m_ClknChannel; }
        }

        /// <summary>
        /// Sent as ClkChan only when ConnectionType is "Differential". In single-ended mode ClkChan
        /// is sent as "CHAN0".
        /// </summary>
        public VFEnum<VFScopeChannelE> ClkChannel
        {
            set { m_ClkChannel = value; }
            get { return m_ClkChannel; }
        }

        public VFEnum<ConnectionTypeE> ConnectionType
        {
            set { m_ConnectionType = value; }
            get { return m_ConnectionType; }
        }

        public VFBoolean ManualLoadSwitching
        {
            set { m_TxManualLoadSwitching = value; }
            get { return m_TxManualLoadSwitching; }
        }

        /// <summary>
        /// InitDvdFramework loads this file on the first Init after each Configure. An empty value
        /// resets the framework instead.
        /// </summary>
        public VFString ScopeSettingsFile
        {
            set { m_TxSettingFile = value; }
            get { return m_TxSettingFile; }
        }

        /// <summary>
        /// Configure sets this to true on every call, whatever was stored before.
        /// </summary>
        public bool InitHWSetting
        {
            set
            {
                m_InitParBertSetting.Value = value;
            }
            get
            {
                return m_InitParBertSetting.Value;
            }
        }

        public bool DemoMode
        {
            set
            {
                m_DemoMode.Value = value;
            }
            get
            {
                return m_DemoMode.Value;
            }
        }

        public VFValue LpFrequency
        {
            get
            {
                return m_LpFrequency;
            }
        }

        public VFValue LpTransitiontime
        {
            get
            {
                return m_LpTransitionTime;
            }
        }

        public VFValueArray1D HsFrequencies
        {
            get
            {
                return m_HsFrequencies;
            }
        }

        /// <summary>
        /// Replaced as a whole object by OnCreate, Configure and UpdateDefaultTiming, so any
        /// reference kept by a caller can go stale.
        /// </summary>
        public MipiTimings DefaultTiming
        {
            get
            {
                return m_DefaultTiming;
            }
            set
            {
                m_DefaultTiming = value;
            }
        }

        /// <summary>
        /// Created in OnCreate. Configure changes its four voltages in place from SavedLevels, so
        /// OnCreate must have run before Configure.
        /// </summary>
        public MipiLevels DefaultLevels
        {
            get
            {
                return m_DefaultLevels;
            }
            set
            {
                m_DefaultLevels = value;
            }
        }

        public VFEnum<MipiModeE> PatternMode
        {
            get
            {
                return m_PatternMode;
            }
        }

        public VFString HsPatternFile
        {
            get
            {
                return m_ComplianceHsPatternFile;
            }
        }

        public VFString LpPatternFile
        {
            get
            {
                return m_ComplianceLpPatternFile;
            }
        }

        public VFString HsSequenceFile
        {
            get
            {
                return m_HsSequenceFile;
            }
        }

        public VFString LpSequenceFile
        {
            get
            {
                return m_LpSequenceFile;
            }
        }

        public VFString UlpSequenceFile
        {
            get
            {
                return m_UlpSequenceFile;
            }
        }

        public VFString BehavioralSequenceFile
        {
            get
            {
                return m_BehavioralSequenceFile;
            }
        }

        public VFBoolean LsbFirst
        {
            get
            {
                return m_LsbFirst;
            }
        }

        public VFBoolean ReInitSequenceAfterReset
        {
            get
            {
                return m_ReInitSequenceAfterReset;
            }
        }

        public VFBoolean ReInitSequenceBeforeReset
        {
            get
            {
                return m_ReInitSequenceBeforeReset;
            }
        }

        public VFString SyncWord
        {
            get
            {
                return m_SyncWord;
            }
        }

        public double LaWaitTime
        {
            get
            {
                return m_LaWaitTime.Value;
            }
        }

        /// <summary>
        /// Removes one trailing backslash before storing, so "c:\a\" becomes "c:\a", and a value
        /// ending in two backslashes keeps one of them. A null value throws NullReferenceException
        /// from EndsWith.
        /// </summary>
        public string LaSettingPath
        {
            set
            {
                if (value.EndsWith("\\"))
                    m_LaSettingPath.Value = value.Substring(0, value.Length - 1);
                else
                    m_LaSettingPath.Value = value;
            }
            get
            {
                return m_LaSettingPath.Value;
            }
        }

        public bool SingleLaneConfiguration
        {
            get
            {
                return m_SingleLane.Value;
            }
        }

        public double BerLimit
        {
            set { m_BerLimit.Value = value; }
            get { return m_BerLimit.Value; }
        }

        /// <summary>
        /// Code throughout compares this with exact strings such as "1.00", "1.10", "1.20" and
        /// "1.2", so a value like "1.1" matches none of these branches.
        /// </summary>
        public string SpecVersion
        {
            get
            {
                return m_SpecVersion.Value;
            }
        }

        public bool TriggeredStart
        {
            get { return m_TriggeredStart.Value; }
            set { m_TriggeredStart.Value = value; }
        }

        #endregion

        #region Properties

        private VFString m_ClockSetting = new VFString("Clock Setting", "Mipi_CLOCK");

        private VFString m_DataSetting = new VFString("Data Setting", "Mipi_DATA");

        /// <summary>
        /// Configure forces this to true on every call. It is the backing field of InitHWSetting.
        /// </summary>
        private VFBoolean m_InitParBertSetting = new VFBoolean("Generate ParBERT Settings", true);

        /// <summary>
        /// Default of 2 lanes. The value is saved through ProductProperties and can be overwritten
        /// by the multi-bus layout.
        /// </summary>
        private VFInteger m_NumberOfChannels = new VFInteger("Number of Channels", 2);

        private VFBoolean m_ClockDataSkewValid = new VFBoolean("Clock-Data Skew valid", false);

        /// <summary>
        /// Configure and Init compare this with the exact strings "Receiver" and "Transmitter". Any
        /// other value builds only the empty root procedure set.
        /// </summary>
        private VFString m_ProductType = new VFString("Product Type", "Receiver");

        /// <summary>
        /// LoadSpec skips reading a spec file when the requested name equals this object's default,
        /// so the built-in limits from DefineSpecs then apply.
        /// </summary>
        private VFString m_SpecVersion = new VFString("Spec Version", "1.00");

        private VFBoolean m_LsbFirst = new VFBoolean("LSB First", true);

        private VFString m_SyncWord = new VFString("Sync Word", "0xB8");

        /// <summary>
        /// Many steps read only the first entry, through Value[0]. OnCreate adds 8e8 when the list
        /// is empty after loading, so that index exists.
        /// </summary>
        private VFValueArray1D m_HsFrequencies = new VFValueArray1D("HS Frequencies", UnitType.Frequency);

        /// <summary>
        /// Used in default timing, the generator timings, the DPhy editor's LP data rate and
        /// UpdateDefaultTiming.
        /// </summary>
        private VFValue m_LpFrequency = new VFValue("LP Frequency", 10e6, UnitType.Frequency);

        /// <summary>
        /// Hidden in OnCreate and made editable only for transmitters. The DPhy editor receives it
        /// when no frame generator exists.
        /// </summary>
        private VFValue m_LpTransitionTime = new VFValue("LP Transition Time", 2.0e-9, UnitType.Time);

        private VFBoolean m_JitterSeparationAvailable = new VFBoolean("Jitter Separation Available", false);

        private VFBoolean m_DemoMode = new VFBoolean("Demo Mode with Offline Calibration Data?", false);
        #endregion

        #region Members

        /// <summary>
        /// Stored as a time value. The shown code only exposes it through LaWaitTime, and makes it
        /// editable for transmitters.
        /// </summary>
        protected VFValue m_LaWaitTime = new VFValue("LA Wait Time", 5, UnitType.Time);

        protected VFEnum<MipiModeE> m_PatternMode = new VFEnum<MipiModeE>("Pattern Mode", MipiModeE.NRZ);

        protected VFString m_ComplianceHsPatternFile = new VFString("Compliance HS Pattern File", "HsCompliancePattern.dat");

        protected VFString m_ComplianceLpPatternFile = new VFString("Compliance LP Pattern File", "LpCompliancePattern.dat");

        protected VFString m_HsSequenceFile = new VFString("HS Sequence File", "Hs.seq");

        protected VFString m_LpSequenceFile = new VFString("LP Sequence File", "Lp.seq");

        protected VFString m_UlpSequenceFile = new VFString("ULP Sequence File", "Ulp.seq");

        protected VFString m_BehavioralSequenceFile = new VFString("Behavioral Sequence File", "Behavioral.seq");

        protected VFBoolean m_ReInitSequenceAfterReset = new VFBoolean("Re-Init Sequence after reset DUT", false);

        protected VFBoolean m_ReInitSequenceBeforeReset = new VFBoolean("Re-Init Sequence before reset DUT", false);

        /// <summary>
        /// Init passes this path to Connect on the PPI logic-analyzer reader when that reader is
        /// selected.
        /// </summary>
        protected VFString m_LaSettingPath = new VFString("LA Setting Path", @"c:\MIPI");

        protected VFValue m_ClockDataSkew = new VFValue("Clock to Data Skew", 0, UnitType.Time);

        protected VFBoolean m_ManualClockDataSkew = new VFBoolean("Manual Clock Data Skew Alignment", false);

        protected VFBoolean m_NewAlignmentMethod = new VFBoolean("New Alignment Method (90k)", true);

        /// <summary>
        /// The default is the PPI logic-analyzer reader. Init connects only the PPI and custom
        /// readers; the offline readers are not connected there.
        /// </summary>
        protected VFEnum<VFMipiBerReaderE> m_BerReader = new VFEnum<VFMipiBerReaderE>("MIPI BER Reader", VFMipiBerReaderE.PPI_LogicAnalyzer);

        /// <summary>
        /// When multi-bus is enabled this is derived, not chosen: ParseMultiBusSetting sets it to
        /// true only when more than one bus is active.
        /// </summary>
        protected VFBoolean m_TestDataLanesSimultaneously = new VFBoolean("Test All Lane Simultaneously", false);

        protected VFBoolean m_SingleLane = new VFBoolean("Single Lane Configuration", false);

        /// <summary>
        /// An empty default. It is passed unchanged to Connect on the custom reader.
        /// </summary>
        protected VFString m_CustomBerReaderAddress = new VFString("Custom BER Reader Address", "");

        #endregion

        #region Fields

        /// <summary>
        /// Created empty. ProductInfo.Load can fill it, and Configure uses it only at exactly 11
        /// entries.
        /// </summary>
        private VFNumberArray1D m_SavedTimings = new VFNumberArray1D("Timings", 0);

        private VFNumberArray1D m_SavedLevels = new VFNumberArray1D("Levels", 0);

        /// <summary>
        /// Defaults are channels 1 to 4 for Dp, Dn, Clkp and Clkn. GetDvdChanStringFromEnum turns
        /// them into "CHAN1" to "CHAN4".
        /// </summary>
        private VFEnum<VFScopeChannelE> m_DpChannel = new VFEnum<VFScopeChannelE>("Dp Channel", VFScopeChannelE.Channel_1);

        private VFEnum<VFScopeChannelE> m_DnChannel = new VFEnum<VFScopeChannelE>("Dn Channel", VFScopeChannelE.Channel_2);

        private VFEnum<VFScopeChannelE> m_ClkpChannel = new VFEnum<VFScopeChannelE>("Clkp Channel", VFScopeChannelE.Channel_3);

        private VFEnum<VFScopeChannelE> m_ClknChannel = new VFEnum<VFScopeChannelE>("Clkn Channel", VFScopeChannelE.Channel_4);

        /// <summary>
        /// Decides which clock channel properties are editable and which clock channel strings
        /// InitDvdFramework sends.
        /// </summary>
        private VFEnum<ConnectionTypeE> m_ConnectionType = new VFEnum<ConnectionTypeE>("Clk Connection Type", ConnectionTypeE.Single_Ended);

        private VFEnum<VFScopeChannelE> m_ClkChannel = new VFEnum<VFScopeChannelE>("Clk Diff. Channel", VFScopeChannelE.Channel_3);

        private VFString m_TxSettingFile = new VFString("Scope Settings File", "");

        private VFBoolean m_TxManualLoadSwitching = new VFBoolean("Manual Load Switching", true);

        protected VFValue m_TReot = new VFValue("TReot", 0, UnitType.Time);

        protected VFValue m_BerLimit = new VFValue("BER Limit", 0.000001, UnitType.BER);

        private VFEnum<SwitchMatrixProbingMethodE> m_SwitchMatrixProbingMethod = new VFEnum<SwitchMatrixProbingMethodE>("Switch Matrix Data Lane Probing Method", SwitchMatrixProbingMethodE.SMA);
        /// <summary>
        /// GetDvdChanStringFromEnum maps this to "0" or "1" for the DvdFramework TriggerCheck
        /// setting.
        /// </summary>
        private VFEnum<TriggerCheckE> m_TriggerCheck = new VFEnum<TriggerCheckE>("Trigger Check", TriggerCheckE.Enable);
        /// <summary>
        /// Sent to the framework multiplied by 1000, so the default of 10 goes out as "10000".
        /// </summary>
        private VFValue m_TriggerTimeout = new VFValue("Trigger Timeout", 10, UnitType.Time);

        /// <summary>
        /// These six flags drive which transmitter subsets and tests AddTxTests creates.
        /// InitDvdFramework also sends them as "1.0" or "0.0".
        /// </summary>
        private VFBoolean m_UseDataLpEscapeMode = new VFBoolean("Use Data LP Escape Mode", true);
        private VFBoolean m_UseClockLpEscapeMode = new VFBoolean("Use Clock LP Escape Mode", true);
        private VFBoolean m_UseContinuousDataMode = new VFBoolean("Use Continuous Data Mode", true);
        private VFBoolean m_UseContinuousClockMode = new VFBoolean("Use Continuous Clock Mode", true);
        private VFBoolean m_UseInformativeTestMode = new VFBoolean("Use Informative Test Mode", true);
        private VFBoolean m_UseClockULPSMode = new VFBoolean("Use Clock ULPS Mode", true);

        /// <summary>
        /// When true, ParseMultiBusSetting parses m_MultiBusChannels into m_MultiBusLayout, and
        /// Configure names channels per bus and per lane.
        /// </summary>
        private VFBoolean m_MultiBusEnabled = new VFBoolean("MultiBus Enabled", false);
        private VFString m_MultiBusChannels = new VFString("MultiBus Layout", "");
        /// <summary>
        /// Configure replaces this with a fresh layout before each ParseMultiBusSetting call. When
        /// multi-bus is off, it ends up as one active bus with NumberOfChannels lanes.
        /// </summary>
        private MipiBusLayout m_MultiBusLayout = new MipiBusLayout();

        private VFBoolean m_TriggeredStart = new VFBoolean("Triggered Start", false);
        #endregion

        #region Variables
        /// <summary>
        /// The channels that calibrations, tests and semi-automated tests iterate over. Configure
        /// rebuilds it, and its enum values also feed the numeric procedure IDs.
        /// </summary>
        List<MipiChannelE> m_ChannelList;
        MipiTimings m_DefaultTiming;
        MipiLevels m_DefaultLevels;
        MipiPpiBerReader m_PpiBerReader;
        MipiOfflineBerReader m_OfflineBerReader;
        IBerReader m_CustomBerReader;
        IBerReader m_PlugInOfflineBerReader;
        VFProcedureSubset m_HsDataProcedureSubset;
        VFProcedureSubset m_HsClockProcedureSubset;
        VFProcedureSubset m_GlobalOpClkProcedureSubset;
        VFProcedureSubset m_DataClkProcedureSubset;
        /// <summary>
        /// Set to true at the end of Configure and cleared by InitDvdFramework. The scope settings
        /// file is therefore loaded, or the framework reset, only on the first transmitter Init
        /// after each Configure.
        /// </summary>
        bool m_FirstRun = false;
        VFProcedureSubset m_LpDataProcedureSubset;
        VFProcedureSubset m_LpClkProcedureSubset;
        VFProcedureSubset m_InformativeTestProcedureSubset;
        VFProcedureSubset m_GlobalOpDataProcedureSubset;
        VFProcedureSubset m_calibrationProcedureSubset;
        VFInteger m_OfflineNumberOfAwgs = new VFInteger("Offline Number of Awgs", 1);
        bool m_ClockOnSeparateModule;
        #endregion

        #region Public Methods

        public override VFVersion GetVersion()
        {
            // The build type and custom version strings are joined with no separator into the last
            // version field.
            return new VFVersion(MipiValiFrameVersion.Major, MipiValiFrameVersion.Minor, GetBuildDateTime(), MipiValiFrameVersion.BuildType+MipiValiFrameVersion.CustomVersion);
        }

        public bool ExpertMode
        {
            get
            {
                return ProductInfo.ExpertMode;
            }
        }

        /// <summary>
        /// The order of steps matters. Base creation comes first, then property registration, then
        /// ProductInfo.Load, then values that depend on loaded settings, and finally the BER
        /// readers. A failed load of a reader DLL only shows a message box, and OnCreate still
        /// returns true.
        /// </summary>
        public override bool OnCreate()
        {
            Log(VFLogSeverityTypeE.Info, "MipiProduct.OnCreate()");
            if (!base.OnCreate())
                return false;

            #region Properties

            this.Properties.Add(m_CustomBerReaderAddress);
            this.Properties.Add(m_BerReader);
            this.Properties.Add(m_LaSettingPath);

            // In compliance mode expert mode is switched off, which changes which
            // EditableInExpertMode properties can be edited.
            if (m_ComplianceMode.Value)
            {
                ProductInfo.ExpertMode = false;
            }
            ProductInfo.ProductProperties.Add(m_ProductType.Name, m_ProductType);
            ProductInfo.ProductProperties.Add(m_SpecVersion.Name, m_SpecVersion);
            ProductInfo.ProductProperties.Add(m_LsbFirst.Name, m_LsbFirst);
            ProductInfo.ProductProperties.Add(m_SyncWord.Name, m_SyncWord);
            ProductInfo.ProductProperties.Add(m_PatternMode.Name, m_PatternMode);
            ProductInfo.ProductProperties.Add(m_HsSequenceFile.Name, m_HsSequenceFile);
            ProductInfo.ProductProperties.Add(m_LpSequenceFile.Name, m_LpSequenceFile);
            ProductInfo.ProductProperties.Add(m_UlpSequenceFile.Name, m_UlpSequenceFile);
            ProductInfo.ProductProperties.Add(m_BehavioralSequenceFile.Name, m_BehavioralSequenceFile);
            ProductInfo.ProductProperties.Add(m_ComplianceHsPatternFile.Name, m_ComplianceHsPatternFile);
            ProductInfo.ProductProperties.Add(m_ComplianceLpPatternFile.Name, m_ComplianceLpPatternFile);
            ProductInfo.ProductProperties.Add(m_NumberOfChannels.Name, m_NumberOfChannels);
            ProductInfo.ProductProperties.Add(m_SavedTimings.Name, m_SavedTimings);
            ProductInfo.ProductProperties.Add(m_SavedLevels.Name, m_SavedLevels);
            ProductInfo.ProductProperties.Add(m_MultiBusEnabled.Name, m_MultiBusEnabled);
            ProductInfo.ProductProperties.Add(m_MultiBusChannels.Name, m_MultiBusChannels);
            ProductInfo.ProductProperties.Add(m_DpChannel.Name, m_DpChannel);
            ProductInfo.ProductProperties.Add(m_DnChannel.Name, m_DnChannel);
            ProductInfo.ProductProperties.Add(m_ClkpChannel.Name, m_ClkpChannel);
            ProductInfo.ProductProperties.Add(m_ClknChannel.Name, m_ClknChannel);
            ProductInfo.ProductProperties.Add(m_ConnectionType.Name, m_ConnectionType);
            ProductInfo.ProductProperties.Add(m_ClkChannel.Name, m_ClkChannel);

            ProductInfo.ProductProperties.Add(m_SingleLane.Name, m_SingleLane);
            ProductInfo.ProductProperties.Add(m_TestDataLanesSimultaneously.Name, m_TestDataLanesSimultaneously);
            ProductInfo.ProductProperties.Add(m_TriggeredStart.Name, m_TriggeredStart);
            ProductInfo.ProductProperties.Add(m_OfflineNumberOfAwgs.Name, m_OfflineNumberOfAwgs);
            // Unlike most product properties, the offline AWG count is made editable explicitly.
            m_OfflineNumberOfAwgs.Visibility = VFVisibilityE.Editable;
            this.Properties.Add(m_TriggerCheck);
            this.Properties.Add(m_TriggerTimeout);

            this.Properties.Add(m_SwitchMatrixProbingMethod);

            ProductInfo.ProductProperties.Add(m_UseClockLpEscapeMode.Name, m_UseClockLpEscapeMode);
            ProductInfo.ProductProperties.Add(m_UseContinuousClockMode.Name, m_UseContinuousClockMode);
            ProductInfo.ProductProperties.Add(m_UseContinuousDataMode.Name, m_UseContinuousDataMode);
            ProductInfo.ProductProperties.Add(m_UseInformativeTestMode.Name, m_UseInformativeTestMode);
            ProductInfo.ProductProperties.Add(m_UseClockULPSMode.Name, m_UseClockULPSMode);
            m_TriggerCheck.Description = "Enable/disable valid test signal trigger checking.\n\n"
                + "Enable: Application will check if any valid trigger condition is met by making a dummy test acquisition upon setting up required trigger conditions. An exception will be thrown if NO trigger condition is metwithin a timeout duration specified in the 'Trigger Timeout' configuration option.\n\n"
                + "Disable: Application will NOT perform any signal trigger checking when performing the tests.";
            m_TriggerTimeout.Description = "This option is specify as a whole number in mili-seconds (does not accept decimal point values) with a minimum of 1000 ms.\n\n"
                + "This option DOES NOT affect LP tests that need LP Escape signal. For those mentioned tests, please refer to the 'LP Escape Timeout' configuration option.";

            m_DpChannel.Description = "Identifies the oscilloscope channels probing Dp signal.";
            m_DnChannel.Description = "Identifies the oscilloscope channels probing Dn signal.";
            m_ConnectionType.Description = "Identifies the Clock connection type.";
            m_ClkChannel.Description = "Identifies the oscilloscope channels probing clock(differentially). This value will be use if the Connection Type set to 'Differential'.\n\n"
                + "CAUTION: Differential Clock input will not be able to run ALL clock related tests.";
            m_ClkpChannel.Description = "Identifies the oscilloscope channels probing clock.\n\n"
                + "This value will be use if the Connection Type set to 'Single Ended'.";
            m_ClknChannel.Description = "Identifies the oscilloscope channels probing clock.\n\n"
                + "This value will be use if the Connection Type set to 'Single Ended'.";
            m_SwitchMatrixProbingMethod.Description = "The method used to connect the data lane testpoint to the scope. This option is used when the Switch Matrix option is enabled.";
            #endregion

            this.Properties.Add(m_LaWaitTime);
            this.Properties.Add(m_LpFrequency);
            this.Properties.Add(m_LpTransitionTime);
            // The LP transition time is hidden here. Configure makes it editable again for
            // transmitters only.
            m_LpTransitionTime.Visibility = VFVisibilityE.NotVisible;
            this.Properties.Add(m_HsFrequencies);

            // BerLimit reads m_BerLimit.Value, so this makes the current value, 1e-6 on a fresh
            // object, also the default before registration.
            m_BerLimit.SetValueAndDefault(BerLimit);
            this.Properties.Add(m_BerLimit);

            m_ReInitSequenceBeforeReset.Visibility = VFVisibilityE.EditableInExpertMode;
            this.Properties.Add(m_ReInitSequenceBeforeReset);
            m_ReInitSequenceAfterReset.Visibility = VFVisibilityE.EditableInExpertMode;
            this.Properties.Add(m_ReInitSequenceAfterReset);

            m_ClockDataSkewValid.Visibility = VFVisibilityE.EditableInExpertMode;
            this.Properties.Add(m_ClockDataSkewValid);

            this.Properties.Add(m_NewAlignmentMethod);
            this.Properties.Add(m_ManualClockDataSkew);
            m_ClockDataSkew.Visibility = VFVisibilityE.EditableInExpertMode;
            this.Properties.Add(m_ClockDataSkew);
            this.Properties.Add(m_TxSettingFile);

            DefinePropertyCategories();

            Log(VFLogSeverityTypeE.Info, "Properties added");

            // Runs after every registration, so the loaded values land in the objects that the
            // code below reads, such as the HS frequency list.
            ProductInfo.Load();

            // Guarantees at least one HS frequency, because CalculateDefaultTimings and Configure
            // read index 0.
            if (m_HsFrequencies.Count == 0)
                m_HsFrequencies.Add(8e8);
            // Builds the first default timing from the first HS frequency and the LP frequency.
            // Configure recalculates it later with the product's own CalculateDefaultTiming.
            m_DefaultTiming = MipiPatternGenerator.CalculateDefaultTimings(m_HsFrequencies.Value[0], m_LpFrequency.Value);

            m_DefaultTiming.Mode = PatternMode.Value;
            m_DefaultLevels = new MipiLevels();
            // Starting levels for the four level fields. Configure may replace them with the four
            // SavedLevels entries.
            m_DefaultLevels.SetLevels(0, 1.2, 0.2, 0.2);

            // Takes the VFAg16900A instrument from the station's instrument manager, and wraps it
            // for BER reading through the PPI.
            m_PpiBerReader = new MipiPpiBerReader((VFAg16900A)((VFStation)(DPhyStation)Station).InstrumentManager.GetInstrument(typeof(VFAg16900A)));
            m_OfflineBerReader = new MipiOfflineBerReader();

            //Custom BER Reader
            try
            {
                // The plug-in reader loads first. Both loaders assign Station.UserParameter, so if
                // both DLLs expose loop control, the custom reader's parameters replace the
                // plug-in's.
                if (Station.PlugInMode)
                    LoadPlugInOfflineBerReader();
                LoadCustomBerReader();
            }
            catch (Exception e)
            {
                // VFAutomationException from either loader ends up here. The product keeps working
                // with a null custom or plug-in reader.
                MessageBox.Show("Can not load MipiCustomBerReader! Additional Information: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

            ((VFStation)Station).CalData.CalTablesSubDirectory = "DPhy";

            return true;
        }

        /// <summary>
        /// Assigns GUI categories only. Most settings go to "Global", while saved levels and
        /// timings get their own groups.
        /// </summary>
        private void DefinePropertyCategories()
        {
            m_SpecVersion.Category = "Global";
            m_ProductType.Category = "Global";
            m_NumberOfChannels.Category = "Global";
            m_LsbFirst.Category = "Global";
            m_SyncWord.Category = "Global";
            m_TriggeredStart.Category = "Global";
            m_TestDataLanesSimultaneously.Category = "Global";
            m_ManualClockDataSkew.Category = "Global";
        
            m_HsFrequencies.Category = "Global";
            m_LpFrequency.Category = "Global";
            m_LpTransitionTime.Category = "Global";

        
            m_ReInitSequenceAfterReset.Category = "Global";
            m_ReInitSequenceBeforeReset.Category = "Global";
            m_BerLimit.Category = "Global";
            m_BerReader.Category = "Global";
        
            m_HsSequenceFile.Category = "Global";
            m_LpSequenceFile.Category = "Global";
            m_UlpSequenceFile.Category = "Global";
            m_BehavioralSequenceFile.Category = "Global";
            m_ComplianceHsPatternFile.Category = "Global";
            m_ComplianceLpPatternFile.Category = "Global";
            m_PatternMode.Category = "Global";
            m_CustomBerReaderAddress.Category = "Global";
            m_OfflineNumberOfAwgs.Category = "Global";

            m_SavedLevels.Category = "Signal Levels";
            m_SavedTimings.Category = "Protocol Timings";
        }

        /// <summary>
        /// load custer ber reader and retrieve the list of parameter for GUI, notify if error.
        /// </summary>
        private void LoadCustomBerReader()
        {
            // Does nothing when DPhyCustomBerReader.dll is not next to this assembly. A failed
            // Load logs a warning and returns, leaving m_CustomBerReader unchanged.
            VFComponentLoader loader = new VFComponentLoader();
            VFComponent component = null;
            // Takes the directory of this assembly, so the file check does not depend on the
            // current working directory.
            string dir = typeof(MipiProduct).Assembly.Location;
            // Keeps the directory including its final separator. For example "c:\x\DPhy.dll"
            // becomes "c:\x\".
            dir = Path.GetDirectoryName(dir) + Path.DirectorySeparatorChar;
            if (File.Exists(dir + "DPhyCustomBerReader.dll"))
            {
                if (!loader.Load("DPhyCustomBerReader.dll", out component))
                {
                    Log(VFLogSeverityTypeE.Warning, "CustomBerReader could not be loaded. Check the custom BER reader dll.");
                    return;
                }
                try
                {
                    IVFComponentClass objCustomBerReader;
                    component.CreateInstance(out objCustomBerReader);
                    // A direct cast throws InvalidCastException if the instance lacks IBerReader.
                    // A null instance casts to null and is rejected on the next line, so both
                    // cases end in the VFAutomationException below.
                    m_CustomBerReader = (IBerReader)objCustomBerReader;
                    if (m_CustomBerReader == null)
                        throw new InvalidCastException("Can't load custom Ber Reader");
                    Log(VFLogSeverityTypeE.Info, "CustomBerReader loaded.");
                    // Only readers that also implement IVFLoopControl publish parameters. Others
                    // leave Station.UserParameter as it was.
                    if (m_CustomBerReader is IVFLoopControl)
                    {
                        IVFLoopControl ctlCustomBerReader = m_CustomBerReader as IVFLoopControl;
                        List<VFString> loaderUserParameters = new List<VFString>();
                        string[] cbrParameterList = ctlCustomBerReader.GetParameterList();
                        string[] cbrParameterValues = ctlCustomBerReader.GetParameterValues();
                        // Pairs names and values by index and drops names that have no value. With
                        // 3 names and 2 values, Station.UserParameter gets 2 entries.
                        for (int i = 0; i < cbrParameterList.Length; i++)
                            if (cbrParameterValues.Length > i)
                            {
                                VFString vfString=new VFString(cbrParameterList[i], cbrParameterValues[i]);
                                loaderUserParameters.Add(vfString);
                            }
                        Station.UserParameter = loaderUserParameters.ToArray();
                    }
                }
                catch (InvalidCastException)
                {
                    throw new VFAutomationException("Could not cast MipiCustomBerReader to IBerReader interface! Your dll seems to be wrong!");
                }
            }
        }

        /// <summary>
        /// load plug-in offline ber reader and retrieve the list of parameter for GUI, notify if error.
        /// </summary>
        private void LoadPlugInOfflineBerReader()
        {
            // Same procedure as LoadCustomBerReader, but for PlugInOfflineBerReader.dll. The
            // result goes into m_PlugInOfflineBerReader, which SelectedBerReader returns for the
            // offline choice in plug-in mode.
            VFComponentLoader loader = new VFComponentLoader();
            VFComponent component = null;
            string dir = typeof(MipiProduct).Assembly.Location;
            dir = Path.GetDirectoryName(dir) + Path.DirectorySeparatorChar;
            if (File.Exists(dir + "PlugInOfflineBerReader.dll"))
            {
                if (!loader.Load("PlugInOfflineBerReader.dll", out component))
                {
                    Log(VFLogSeverityTypeE.Warning, "PlugInOfflineBerReader could not be loaded. Check the custom BER reader dll.");
                    return;
                }
                try
                {
                    IVFComponentClass objCustomBerReader;
                    component.CreateInstance(out objCustomBerReader);
                    m_PlugInOfflineBerReader = (IBerReader)objCustomBerReader;
                    if (m_PlugInOfflineBerReader == null)
                        throw new InvalidCastException("Can't load PlugIn Offilne BER Reader");
                    Log(VFLogSeverityTypeE.Info, "m_PlugInOfflineBerReader loaded.");
                    if (m_PlugInOfflineBerReader is IVFLoopControl)
                    {
                        IVFLoopControl ctlCustomBerReader = m_PlugInOfflineBerReader as IVFLoopControl;
                        List<VFString> loaderUserParameters = new List<VFString>();
                        string[] cbrParameterList = ctlCustomBerReader.GetParameterList();
                        string[] cbrParameterValues = ctlCustomBerReader.GetParameterValues();
                        // As in the custom loader, a name without a matching value is skipped, and
                        // the resulting array overwrites Station.UserParameter.
                        for (int i = 0; i < cbrParameterList.Length; i++)
                            if (cbrParameterValues.Length > i)
                            {
                                VFString vfString = new VFString(cbrParameterList[i], cbrParameterValues[i]);
                                loaderUserParameters.Add(vfString);
                            }
                        Station.UserParameter = loaderUserParameters.ToArray();
                    }
                }
                catch (InvalidCastException)
                {
                    throw new VFAutomationException("Could not cast m_PlugInOfflineBerReader to IBerReader interface! Your dll seems to be wrong!");
                }
            }
        }
        /// <summary>
        /// Converts the multi-bus settings into m_MultiBusLayout and derived values. When multi-bus
        /// is disabled, a single active bus of NumberOfChannels lanes stands in, so later code can
        /// always use the layout.
        /// </summary>
        void ParseMultiBusSetting()
        {
            MipiPatternGenerator patterngenerator = ((DPhyStation)Station).MipiFrameGenerator;
            if (m_MultiBusEnabled.Value)
            {
                m_MultiBusLayout.Parse(m_MultiBusChannels.Value);
                // An empty or fully inactive layout stops Configure with an exception before any
                // procedures are built.
                if (m_MultiBusLayout.ActiveBusses == 0)
                    throw new Exception("At least one bus must be active");
                // For example, two active buses totalling 4 lanes set simultaneous testing to true
                // and NumberOfChannels to 4.
                m_TestDataLanesSimultaneously.Value = m_MultiBusLayout.ActiveBusses == 1 ? false : true;
                m_NumberOfChannels.Value = m_MultiBusLayout.TotalLength;
                // Only the local generator (M8000 offline, not plug-in) takes the layout here; the
                // editor gets the lane count from Configure.
                if (patterngenerator != null)
                {
                    patterngenerator.TestAllLanesSimultaneously = m_TestDataLanesSimultaneously.Value;
                    patterngenerator.BusLayout = m_MultiBusLayout;
                    patterngenerator.SetChannels(m_MultiBusLayout.TotalLength);
                }
            }
            else
            {
                m_MultiBusLayout.NumberOfLanes = new int[] { m_NumberOfChannels.Value };
                m_MultiBusLayout.Active = new bool[] { true };
            }
        }
        /// <summary>
        /// Marks the clock-data skew as unknown and clears TReot, because the generator setting is
        /// about to be rebuilt from the layout and default timing. Configure calls this only for
        /// configurations other than M8190A and M8195A, and only when a frame generator exists.
        /// </summary>
        void GenerateParBertSetting()
        {
            ClockDataSkewValid = false;
            TReot = 0.0;
            MipiPatternGenerator patterngenerator = ((DPhyStation)Station).MipiFrameGenerator;

            patterngenerator.InitParBertSetting(m_MultiBusLayout, m_DefaultTiming);

            // Writes the pattern mode onto the default timing again after the generator call.
            m_DefaultTiming.Mode = PatternMode.Value;
        }
     

        public override bool PreInit()
        {
            if (!base.PreInit())
                return false;

            return true;
        }

        /// <summary>
        /// Prepares the instruments before base.Init. Transmitters configure the DvdFramework, and
        /// other product types run InitSignalGenerators. After base.Init succeeds, the selected
        /// custom or PPI BER reader is connected. A false return from base.Init skips the reader
        /// connection.
        /// </summary>
        protected override bool Init()
        {
            if (m_ProductType.Value == "Transmitter")
            {
                #region Init DvdFramework

                InitDvdFramework();

                #endregion
            }
            else
            {
                MipiParBERTConfigE mipiConfig = ((DPhyStation)Station).MipiConfiguration;
                InitSignalGenerators();
            }
            if (!base.Init())
            {
                return false;
            }

            // A selected custom reader that failed to load makes Init fail with a critical log
            // instead of throwing a NullReferenceException on Connect.
            if (m_BerReader.Value == VFMipiBerReaderE.Custom_BER_Reader)
            {
                Log(VFLogSeverityTypeE.Info, "Pass Custom Ber Reader Address.");
                IBerReader ber = SelectedBerReader;
                if (ber == null)
                {
                    Log(VFLogSeverityTypeE.Critical, "Custom BER reader was not loaded properly, but selected. Check the Custom BER Reader dll.");
                    return false;
                }
            SelectedBerReader.Connect(m_CustomBerReaderAddress.Value);
                Log(VFLogSeverityTypeE.Info, "Passed Custom Ber Reader Address.");
            }
            else if (m_BerReader.Value == VFMipiBerReaderE.PPI_LogicAnalyzer)
            {
                // The PPI reader gets the logic-analyzer setting path. The offline readers are not
                // connected here.
                SelectedBerReader.Connect(m_LaSettingPath.Value);
            }
            // Only a connected framework whose version string starts with "2." gets a virtual run.
            // CleanUp ends it under the same test.
            if (m_ProductType.Value == "Transmitter" && ((DPhyStation)Station).DvdFramework.Connected && ((DPhyStation)Station).DvdFramework.GetFrameworkVersion().StartsWith("2."))
            {
                ((DPhyStation)Station).DvdFramework.StartVirtualRun();
            }

            return true;
        }

        /// <summary>
        /// Acts only in the ReceiverLongTransp configuration. There it sets both generators to zero
        /// sinusoidal jitter at 1e6, amplitude 2 and output on, and marks the clock-data skew as no
        /// longer valid.
        /// </summary>
        protected virtual void InitSignalGenerators()
        {
            if (((DPhyStation)Station).MipiConfiguration == MipiParBERTConfigE.ReceiverLongTransp)
            {
                IVFSignalGenerator signalGeneratorClock = ((DPhyStation)Station).ClockSignalGenerator;
                IVFSignalGenerator signalGeneratorData = ((DPhyStation)Station).DataSignalGenerator;
                signalGeneratorClock.SetSJitter(0, 1E06);
                signalGeneratorData.SetSJitter(0, 1E06);
                signalGeneratorClock.SetAmplitude(2);
                signalGeneratorClock.SetOutput(true);
                signalGeneratorData.SetAmplitude(2);
                signalGeneratorData.SetOutput(true);
                ClockDataSkewValid = false;
            }
        }

        /// <summary>
        /// Disconnects the custom reader only when it is selected and loaded, saves all registered
        /// properties, and ends a virtual run started by Init. The base cleanup runs last, and its
        /// result decides the return value.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            if (m_BerReader.Value == VFMipiBerReaderE.Custom_BER_Reader && SelectedBerReader != null)
                SelectedBerReader.Disconnect();
            this.Properties.Save();

            if (m_ProductType.Value == "Transmitter" && ((DPhyStation)Station).DvdFramework.Connected && ((DPhyStation)Station).DvdFramework.GetFrameworkVersion().StartsWith("2."))
            {
                ((DPhyStation)Station).DvdFramework.EndVirtualRun();
            }

            if (!base.CleanUp(sequenceComplete))
                return false;

            return true;
        }

        /// <summary>
        /// Rebuilds the product state and the whole procedure tree from the current settings.
        /// Steps: spec limits, default timing, saved timings and levels, base configuration, bus
        /// layout, channel list, DPhy editor setup, then receiver or transmitter procedures. A
        /// false return from the base, the license check or any AddProcedure stops the build part
        /// way.
        /// </summary>
        public override bool Configure()
        {
            if (ShowConfigDialog)
            {
                // Opening the configuration dialog always marks the clock-data skew as not valid.
                // An existing dialog is reused, and it is dropped when no dialog is shown.
                m_ClockDataSkewValid.Value = false;

                if (ConfigDialog == null)
                {
                    ConfigDialog = new ConfigureDialog(this);
                }
            }
            else
            {
                ConfigDialog = null;
            }

            #region General Setting

            m_InitParBertSetting.Value = true;

            ((VFStation)(DPhyStation)Station).SetActiveConnection("Not Connected");
            // Rebuilds the specification tables before the default timing is calculated, because
            // CalculateDefaultTiming reads the T_* specs through GetSpec.
            LoadSpec(m_SpecVersion.ToString());
            // Uses the first HS frequency. This replaces the timing object made in OnCreate, so
            // older references to DefaultTiming no longer follow it.
            m_DefaultTiming = CalculateDefaultTiming(m_HsFrequencies.Value[0], m_LpFrequency.Value);
            //Read last timings
            try
            {
                // Reads entries by position: 0 HsPrepare, 1 HsZero, 2 HsTrail, 3 HsExit, 4
                // ClockPre, 5 ClockPrepare, 6 ClockZero, 7 ClockTrail, 8 ClockPost, 9
                // InitialSkewCal, 10 PeriodicSkewCal. Double.Parse uses the current culture. A
                // failure part way keeps the fields already restored and logs a warning.
                if (m_SavedTimings != null && m_SavedTimings.Count == 11)
                {
                    m_DefaultTiming.T_HsPrepare = Double.Parse(m_SavedTimings.Value[0].ToString());
                    m_DefaultTiming.T_HsZero = Double.Parse(m_SavedTimings.Value[1].ToString());
                    m_DefaultTiming.T_HsTrail = Double.Parse(m_SavedTimings.Value[2].ToString());
                    m_DefaultTiming.T_HsExit = Double.Parse(m_SavedTimings.Value[3].ToString());
                    m_DefaultTiming.T_ClockPre = Double.Parse(m_SavedTimings.Value[4].ToString());
                    m_DefaultTiming.T_ClockPrepare = Double.Parse(m_SavedTimings.Value[5].ToString());
                    m_DefaultTiming.T_ClockZero = Double.Parse(m_SavedTimings.Value[6].ToString());
                    m_DefaultTiming.T_ClockTrail = Double.Parse(m_SavedTimings.Value[7].ToString());
                    m_DefaultTiming.T_ClockPost = Double.Parse(m_SavedTimings.Value[8].ToString());
                    m_DefaultTiming.T_InitialSkewCal = Double.Parse(m_SavedTimings.Value[9].ToString());
                    m_DefaultTiming.T_PeriodicSkewCal = Double.Parse(m_SavedTimings.Value[10].ToString());
                }
            }
            catch (Exception)
            {
                Log(VFLogSeverityTypeE.Warning, "Can't restore timings from configuration file");
            }
            //Read last levels
            try
            {
                // Reads positions 0 to 3 as V_OHp, V_OLp, V_ODp and V_CMTXp into the levels object
                // created in OnCreate. As with timings, a parse failure leaves the earlier fields
                // changed.
                if (m_SavedLevels != null && m_SavedLevels.Count == 4)
                {
                    m_DefaultLevels.V_OHp = Double.Parse(m_SavedLevels.Value[0].ToString());
                    m_DefaultLevels.V_OLp = Double.Parse(m_SavedLevels.Value[1].ToString());
                    m_DefaultLevels.V_ODp = Double.Parse(m_SavedLevels.Value[2].ToString());
                    m_DefaultLevels.V_CMTXp = Double.Parse(m_SavedLevels.Value[3].ToString());
                }
            }
            catch (Exception)
            {
                Log(VFLogSeverityTypeE.Warning, "Can't restore levels from configuration file");
            }

            if (!base.Configure())
            {
                return false;
            }

            // Sets the frequencies again after the base configuration, so restored timings always
            // carry the current first HS frequency and LP frequency.
            m_DefaultTiming.HsFrequency = m_HsFrequencies.Value[0];
            m_DefaultTiming.LpFrequency = m_LpFrequency.Value;

            // Starts from a fresh layout so no bus data from an earlier Configure remains.
            m_MultiBusLayout = new MipiBusLayout();
            ParseMultiBusSetting();

            // Holds NumberOfChannels + 1 entries with enum values 0 to N, so 2 channels give the
            // values 0, 1 and 2. The constructor argument is only the initial capacity.
            m_ChannelList = new List<MipiChannelE>(NumberOfChannels);

            for (int i = 0; i < NumberOfChannels + 1; i++)
                m_ChannelList.Add((MipiChannelE)i);

            MipiParBERTConfigE mipiConfig = ((DPhyStation)Station).MipiConfiguration;

            ((DPhyStation)Station).DPhyEditor.Disconnect();

            ((DPhyStation)Station).DPhyEditor.SetNumberOfChannels(m_NumberOfChannels.Value);

            // The editor's channel count and clock-module choice are applied between Disconnect
            // and Connect, so it reconnects with the new settings.
            CalculateClockOnDifferentModule();

            if (m_ClockOnSeparateModule)
                ((DPhyStation)Station).DPhyEditor.SetClockOnSeparateModule(true);
            else
                ((DPhyStation)Station).DPhyEditor.SetClockOnSeparateModule(false);

            ((DPhyStation)Station).DPhyEditor.Connect();


            #endregion

            #region Procedures

            // Drops the previous tree. The procedure subset fields still refer to old subsets
            // until this run replaces them.
            ClearProcedureSets();

            VFProcedureSubset procedureSetRoot = AddProcedureSet(m_SpecVersion.ToString());

            #region Receiver

            if (m_ProductType.Value == "Receiver")
            {
                // The license check applies only outside plug-in mode and with the M8000System
                // connected. The installed license names are joined into one string and searched
                // for any of four substrings, so a single match anywhere is enough.
                if(!Station.PlugInMode)
                if (((DPhyStation)Station).M8000System.Connected)
                {
                    string[] installedLicenses=((DPhyStation)Station).GetInstalledLicenses();
                    string merged=string.Join(", ", installedLicenses);
                    if (!merged.Contains("DEM") && !merged.Contains("DTA") && !merged.Contains("DDA") && !merged.Contains("DNA"))
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "No License installed for MIPI D-Phy Rx Tests on the AWG.");
                        return false;
                    }
                }
                // Receiver runs make the scope channel, trigger and probing settings editable. The
                // transmitter branch below sets most of them to read-only.
                m_TriggerCheck.Visibility = VFVisibilityE.Editable;
                m_TriggerTimeout.Visibility = VFVisibilityE.Editable;
                m_DpChannel.Visibility = VFVisibilityE.Editable;
                m_DnChannel.Visibility = VFVisibilityE.Editable;
                m_ConnectionType.Visibility = VFVisibilityE.Editable;
                m_ClkChannel.Visibility = VFVisibilityE.Editable;
                m_ClkpChannel.Visibility = VFVisibilityE.Editable;
                m_ClknChannel.Visibility = VFVisibilityE.Editable;
                m_SwitchMatrixProbingMethod.Visibility = VFVisibilityE.Editable;
                #region Set Calibration Data
                try
                {
                    // The calibrations save their tables to the Calibrations folder (CalData) and the
                    // station loads them from there; Root\Calibrations is another folder when Root is
                    // set elsewhere, and reloading from it put every table back to its default.
                    string calibrationDirectory = Path.Combine(VFDirectories.GetDirectory("Calibrations"), "DPhy");

                    // With a frame generator the channel count, lane mode, frequencies and
                    // calibration tables go to the generator. Without one, the DPhy editor
                    // receives the lane count, HS and LP data rates and LP transition time
                    // directly.
                    if (((DPhyStation)Station).MipiFrameGenerator != null)
                    {

                        ((DPhyStation)Station).MipiFrameGenerator.SetChannels(m_NumberOfChannels.Value);

                        ((DPhyStation)Station).MipiFrameGenerator.TestAllLanesSimultaneously =
                            m_TestDataLanesSimultaneously.Value;

                        // The generator's current timing is read, given the current first HS
                        // frequency and LP frequency, and passed back through SetTimings.
                        MipiTimings timings = ((DPhyStation)Station).MipiFrameGenerator.MipiTiming;
                        timings.HsFrequency = HsFrequencies.Value[0];
                        timings.LpFrequency = LpFrequency.Value;
                        ((DPhyStation)Station).MipiFrameGenerator.SetTimings(timings);

                        ((DPhyStation)Station).MipiFrameGenerator.LoadCalibrationData(calibrationDirectory);

                        if (((DPhyStation)Station).MipiConfiguration != MipiParBERTConfigE.M8190A &&
                            ((DPhyStation)Station).MipiConfiguration != MipiParBERTConfigE.M8195A)
                            GenerateParBertSetting();
                    }
                    else
                    {
                        ((DPhyStation)Station).DPhyEditor.SetNumberOfChannels(m_NumberOfChannels.Value);
                        ((DPhyStation)Station).DPhyEditor.SetHsDataRate(HsFrequencies.Value[0]);
                        ((DPhyStation)Station).DPhyEditor.SetLpDataRate(LpFrequency.Value);
                        ((DPhyStation)Station).DPhyEditor.SetLpTransitionTime(LpTransitiontime.Value);
                    }
                }
                catch(Exception e)
                {
                    // A failure in this block is only logged. Configure goes on to build the
                    // receiver procedures.
                    Log(VFLogSeverityTypeE.Critical, "Could not configure ParBERT ports! Error: " + e.Message);
                }
                #endregion

                #region Channel Names

                // With multi-bus enabled the list is rebuilt: first one entry per layout element,
                // numbered from 55, then the lanes 1 to TotalLength. A 2-element layout with 4
                // lanes gives 55, 56, 1, 2, 3, 4. Without multi-bus it is rebuilt as 0 to N.
                if (m_MultiBusEnabled.Value)
                {
                    m_ChannelList = new List<MipiChannelE>(m_MultiBusLayout.Length + m_MultiBusLayout.TotalLength);
                    for (int i = 0; i < m_MultiBusLayout.Length; i++)
                    {
                        m_ChannelList.Add((MipiChannelE)(55 + i));
                    }
                    for (int i = 0; i < m_MultiBusLayout.TotalLength; i++)
                    {
                        m_ChannelList.Add((MipiChannelE)(i + 1));
                    }
                }
                else
                {
                    m_ChannelList = new List<MipiChannelE>(NumberOfChannels);
                    for (int i = 0; i < NumberOfChannels + 1; i++)
                        m_ChannelList.Add((MipiChannelE)i);
                }

                #endregion

                #region Calibration Procedures

                m_calibrationProcedureSubset = procedureSetRoot.AddProcedureSubset("Calibration");
                // For M8195A, each module's skew and amplifier calibrations are added when the
                // AWGs are offline or that module's system is not offline. Module 2 is skipped in
                // plug-in mode with 1 channel and 1 AWG. Module 3 needs more than 2 channels and
                // is skipped in plug-in mode with 3 channels and 2 AWGs.
                if (mipiConfig == MipiParBERTConfigE.M8195A)
                {
                    if (((DPhyStation)Station).AWGsOffline || !((DPhyStation)Station).M8195_1System.Offline)
                    {
                        if (!m_calibrationProcedureSubset.AddProcedure(new IntraPairSkewCalibration(5010005, "Module 1")))
                            return false;
                        if (!m_calibrationProcedureSubset.AddProcedure(new AmplifierLevelsCalibration(5010015, "Module 1")))
                            return false;
                    }
                    if (((DPhyStation)Station).AWGsOffline || !((DPhyStation)Station).M8195_2System.Offline)
                    {

                        if ((!Station.PlugInMode || NumberOfChannels != 1 || OfflineNumberOfAwgs != 1))
                        {
                            if (!m_calibrationProcedureSubset.AddProcedure(new IntraPairSkewCalibration(5010006, "Module 2")))
                                return false;
                            if (!m_calibrationProcedureSubset.AddProcedure(new AmplifierLevelsCalibration(5010016, "Module 2")))
                                return false;
                        }
                    }
                    if (((DPhyStation)Station).AWGsOffline || !((DPhyStation)Station).M8195_3System.Offline)
                    {

                        if (NumberOfChannels > 2)
                            if (!Station.PlugInMode || NumberOfChannels != 3 || OfflineNumberOfAwgs != 2)
                            {
                                if (!m_calibrationProcedureSubset.AddProcedure(new IntraPairSkewCalibration(5010007, "Module 3")))
                                    return false;
                                if (!m_calibrationProcedureSubset.AddProcedure(new AmplifierLevelsCalibration(5010017, "Module 3")))
                                    return false;
                            }
                    }

                    // The inter-pair calibration needs offline AWGs or more than one connected
                    // AWG. It is left out for the plug-in combination of 1 channel and 1 AWG.
                    if (((DPhyStation)Station).AWGsOffline || ((DPhyStation)Station).ConnectedAWGs > 1)
                    {
                        if (!Station.PlugInMode || NumberOfChannels != 1 || OfflineNumberOfAwgs != 1)
                        {
                            if (!m_calibrationProcedureSubset.AddProcedure(new InterPairSkewCalibration(501030, MipiChannelE.Clock, false, false)))//inter chan
                                return false;
                        }
                    }

                }
                // M8190A adds only modules 1 and 2, each when the AWGs are offline or that
                // module's system is online.
                if (mipiConfig == MipiParBERTConfigE.M8190A)
                {
                    if (((DPhyStation)Station).AWGsOffline || !((DPhyStation)Station).M8190_1System.Offline)
                    {
                        if (!m_calibrationProcedureSubset.AddProcedure(new IntraPairSkewCalibration(5010005, "Module 1")))
                            return false;
                        if (!m_calibrationProcedureSubset.AddProcedure(new AmplifierLevelsCalibration(5010015, "Module 1")))
                            return false;
                    }
                    if (((DPhyStation)Station).AWGsOffline || !((DPhyStation)Station).M8190_2System.Offline)
                    {
                        if (!m_calibrationProcedureSubset.AddProcedure(new IntraPairSkewCalibration(5010006, "Module 2")))
                            return false;
                        if (!m_calibrationProcedureSubset.AddProcedure(new AmplifierLevelsCalibration(5010016, "Module 2")))
                            return false;
                    }
                }

                foreach (MipiChannelE channel in m_ChannelList)
                {
                    // Channel values above 4 get 6000 added, so their IDs do not clash with lanes
                    // 0 to 4. Channel 2 gives LpLevelsCalibration ID 5010012, and channel 55 gives
                    // 5010010 + 6055 = 5016065.
                    int count = (int)channel;
                    if (count > 4)
                        count += 6000;
                    if (!m_calibrationProcedureSubset.AddProcedure(new LpLevelsCalibration(5010010 + count, channel)))
                        return false;
                    if (!m_calibrationProcedureSubset.AddProcedure(new VcmrxCalibration(5010020 + count, channel)))
                        return false;

                    // The E-spike calibrations are added once, inside the Data1 pass, with one
                    // calibration per HS frequency, using IDs 5010080 + index.
                    if (channel == MipiChannelE.Data1)
                        for (int i = 0; i < HsFrequencies.Count; i++)
                            if (!m_calibrationProcedureSubset.AddProcedure(new ESpikeCalibration(5010080 + i, HsFrequencies.Value[i])))
                                return false;

                    if (!m_calibrationProcedureSubset.AddProcedure(new SwingCalibration(5010000 + count, channel)))
                        return false;
                }
                // Exactly one of this block and the next runs, since the two conditions are
                // logical complements. At 1.5 GHz or below, or for spec "1.00" or "1.10", only
                // IntrinsicISI jitter is calibrated. Otherwise SJ jitter and eye opening are
                // calibrated.
                if (HsFrequencies.Value[0] <= 1500000000.0 || SpecVersion.Equals("1.00") || SpecVersion.Equals("1.10"))
                    if (!m_calibrationProcedureSubset.AddProcedure(new JitterCalibration(5010025, MipiChannelE.Data1, HsFrequencies.Value[0], "IntrinsicISI")))
                        return false;

                if (!SpecVersion.Equals("1.00") && !SpecVersion.Equals("1.10") && HsFrequencies.Value[0] > 1500000000.0)
                {
                    if (!m_calibrationProcedureSubset.AddProcedure(new JitterCalibration(501032, MipiChannelE.Data1, HsFrequencies.Value[0], "SJ")))
                        return false;
                    if (!m_calibrationProcedureSubset.AddProcedure(new EyeOpeningCalibration(501038, MipiChannelE.Data1, HsFrequencies.Value[0])))
                        return false;
                }

                #endregion

                #region HS Data Procedures

                VFProcedureSubset hsDataProcedureSubset = procedureSetRoot.AddProcedureSubset("HS Tests");

                // In simultaneous mode only Clock and the combined DataA entry get HS subsets.
                // The per-lane tests are then added under DataA in the loop at the bottom.
                List<MipiChannelE> channels = new List<MipiChannelE>(m_TestDataLanesSimultaneously.Value ? 2 : NumberOfChannels);

                if (m_TestDataLanesSimultaneously.Value)
                {
                    channels.Add(MipiChannelE.Clock);
                    channels.Add(MipiChannelE.Data);
                }
                else
                    channels = m_ChannelList;

                foreach (MipiChannelE channel in channels)
                {
                    int channelNumber = (int)channel;
                    // Maps a channel value to an ID offset. With multi-bus, values above 50 add
                    // 8000, above 8 add 7000 and above 4 add 6000. Without multi-bus only values
                    // above 4 add 6000. Channel 55 with multi-bus gives HsVcmrxTolerance ID
                    // 5000100 + 8055 = 5008155.
                    if (m_MultiBusEnabled.Value)
                    {
                        if (channelNumber > 50)
                            channelNumber += 8000;
                        else if (channelNumber > 8)
                            channelNumber += 7000;
                        else if (channelNumber > 4)
                            channelNumber += 6000;
                    }
                    else if (channelNumber > 4)
                        channelNumber += 6000;

                    VFProcedureSubset hsSubSet = hsDataProcedureSubset.AddProcedureSubset(channel.ToString());
                    // The clock lane gets its own test list. The continue at the end skips the
                    // data-lane tests and the simultaneous per-lane block below.
                    if (channel == MipiChannelE.Clock)
                    {
                        if (!hsSubSet.AddProcedure(new HsVcmrxToleranceProcedure(5000100 + channelNumber, channel)))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsVidthSensitivityProcedure(5000110 + channelNumber, channel)))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsVihhsSensitivityProcedure(5000105 + channelNumber, channel)))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsVilhsSensitivityProcedure(5000115 + channelNumber, channel)))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsCmInterferenceLowFreqProcedure(5000710 + channelNumber, channel, false)))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsCmInterferenceLowFreqProcedure(5000715 + channelNumber, channel, true)))
                            return false;
                        // The D-Clk skew test applies to spec "1.00" or "1.10", or when the first
                        // HS frequency is at most 1.5 GHz.
                        if (SpecVersion.Equals("1.00") || SpecVersion.Equals("1.10") || HsFrequencies.Value[0] <= 1500000000.0)
                        {
                            if (!hsSubSet.AddProcedure(new HsClkDataTimingProcedure(5000160 + channelNumber, channel, "D-Clk Skew")))
                                return false;
                        }
                        if (!hsSubSet.AddProcedure(new HsLpPrepareZeroComplianceProcedure(5000145 + channelNumber, channel, "T_Clk-Prepare+Zero")))
                            return false;
                        // Compliance mode leaves out the separate prepare and prepare-plus-zero
                        // timing tests but keeps the combined compliance procedure above.
                        if (!m_ComplianceMode.Value)
                        {
                            if (!hsSubSet.AddProcedure(new HsLpTimingProcedure(5000120 + channelNumber, channel, "T_Clk-Prepare")))
                                return false;
                            if (!hsSubSet.AddProcedure(new HsLpTimingProcedure(5000130 + channelNumber, channel, "T_Clk-Prepare+Zero")))
                                return false;
                        }
                        if (!hsSubSet.AddProcedure(new HsLpTinitExitProcedure(5000150 + channelNumber, channel, "T_Clk-Settle")))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsLpTimingProcedure(5000155 + channelNumber, channel, "T_Clk-Trail")))
                            return false;
                        // The clock miss test is added for spec "1.00", or whenever compliance
                        // mode is off.
                        if (SpecVersion.Equals("1.00") || !m_ComplianceMode.Value)
                        {
                            if (!hsSubSet.AddProcedure(new HsClkMissProcedure(5000060 + channelNumber, channel)))
                                return false;
                        }

                        if (!hsSubSet.AddProcedure(new HsLpTimingProcedure(5000135 + channelNumber, channel, "T_Clk-Pre")))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsLpTimingProcedure(5000140 + channelNumber, channel, "T_Clk-Post")))
                            return false;
                        continue;
                    }
                    else
                    {
                        // In simultaneous mode an entry whose number is 50 is given the same IDs
                        // as channel number 1.
                        if (m_TestDataLanesSimultaneously.Value && channelNumber == 50)
                            channelNumber = 1;
                        if (!hsSubSet.AddProcedure(new HsVcmrxToleranceProcedure(5000100 + channelNumber, channel)))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsVidthSensitivityProcedure(5000110 + channelNumber, channel)))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsVihhsSensitivityProcedure(5000105 + channelNumber, channel)))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsVilhsSensitivityProcedure(5000115 + channelNumber, channel)))
                            return false;

                        // These tests are added here only when lanes are tested one at a time. In
                        // simultaneous mode the per-lane loop below adds them for every lane under
                        // this single subset.
                        if (!m_TestDataLanesSimultaneously.Value)
                        {
                            if (!hsSubSet.AddProcedure(new HsCmInterferenceLowFreqProcedure(5000710 + channelNumber, channel, false)))
                                return false;
                            if (!hsSubSet.AddProcedure(new HsCmInterferenceLowFreqProcedure(5000715 + channelNumber, channel, true)))
                                return false;
                            if (SpecVersion.Equals("1.00") || SpecVersion.Equals("1.10") || HsFrequencies.Value[0] <= 1500000000.0)
                            {
                                if (!hsSubSet.AddProcedure(new HsClkDataTimingProcedure(5000120 + channelNumber, channel, "D-Clk Skew")))
                                    return false;
                            }
                            // With spec "1.20" at exactly 1.5 GHz both this test and the D-Clk
                            // skew test above are added, since the two frequency tests overlap at
                            // that value.
                            if (SpecVersion.Equals("1.20") && HsFrequencies.Value[0] >= 1500000000.0)
                            {
                                if (!hsSubSet.AddProcedure(new HsClkDataTimingProcedureHigherDataRates(5000940 + channelNumber, channel, "Clk-D Jitter")))
                                    return false;
                            }
                        }

                        if (!hsSubSet.AddProcedure(new HsLpPrepareZeroComplianceProcedure(5000135 + channelNumber, channel, "T_HS-Prepare+Zero")))
                            return false;

                        if (!m_ComplianceMode.Value)
                        {
                            if (!hsSubSet.AddProcedure(new HsLpTimingProcedure(5000155 + channelNumber, channel, "T_HS-Prepare")))
                                return false;
                            if (!hsSubSet.AddProcedure(new HsLpTimingProcedure(5000130 + channelNumber, channel, "T_HS-Prepare+Zero")))
                                return false;
                        }

                        if (!hsSubSet.AddProcedure(new HsLpTinitExitProcedure(5000145 + channelNumber, channel, "T_HS-Settle")))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsLpTimingProcedure(5000125 + channelNumber, channel, "T_HS-Trail")))
                            return false;
                        if (!hsSubSet.AddProcedure(new HsLpTinitExitProcedure(5000150 + channelNumber, channel, "T_HS-Skip")))
                            return false;
                    }

                    if (m_TestDataLanesSimultaneously.Value)
                    {
                        // Adds one combined Clk-D jitter test with the fixed ID 5000939 for spec
                        // "1.20" at 1.5 GHz or below.
                        if (SpecVersion.Equals("1.20") && HsFrequencies.Value[0] <= 1500000000.0)
                        {
                            if (!hsSubSet.AddProcedure(new HsClkDataTimingProcedureHigherDataRates(5000939, MipiChannelE.Data, "Clk-D Jitter")))
                                return false;
                        }

                        // Per-lane IDs use offsets of 8000 above 50, 9000 above 8 and 6000 above 4
                        // with multi-bus. Lane 10 therefore gets interference IDs 5009720 and
                        // 5009725. The interference procedures are created with the combined
                        // entry's channel, while the timing procedures use the lane's own channel.
                        foreach (MipiChannelE channel2 in m_ChannelList)
                        {
                            if (channel2 != MipiChannelE.Clock)
                            {
                                channelNumber = (int)channel2;
                                if (m_MultiBusEnabled.Value)
                                {
                                    if (channelNumber > 50)
                                        channelNumber += 8000;
                                    else if (channelNumber > 8)
                                        channelNumber += 9000;
                                    else if (channelNumber > 4)
                                        channelNumber += 6000;
                                }
                                else if (channelNumber > 4)
                                    channelNumber += 6000;

                                if (!hsSubSet.AddProcedure(new HsCmInterferenceLowFreqProcedure(5000710 + channelNumber, channel, false)))
                                    return false;
                                if (!hsSubSet.AddProcedure(new HsCmInterferenceLowFreqProcedure(5000715 + channelNumber, channel, true)))
                                    return false;
                                if (SpecVersion.Equals("1.10") || SpecVersion.Equals("1.00") || HsFrequencies.Value[0] <= 1500000000.0)
                                {
                                    // Also skips any lane whose enum name starts with "Clock", not
                                    // only the single Clock value excluded above.
                                    if (!channel2.ToString().StartsWith("Clock"))
                                    {
                                        if (!hsSubSet.AddProcedure(new HsClkDataTimingProcedure(5000120 + channelNumber, channel2, "D-Clk Skew")))
                                            return false;
                                    }
                                }
                                if (SpecVersion.Equals("1.20") && !channel2.ToString().StartsWith("Clock"))
                                {
                                    if (!hsSubSet.AddProcedure(new HsClkDataTimingProcedureHigherDataRates(5000940 + channelNumber, channel2, "Clk-D Jitter")))
                                        return false;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Semi-automated Tests
                VFProcedureSubset semiAutSubset = procedureSetRoot.AddProcedureSubset("Semi-Automated Tests");

                // The manual BTA test is added for spec "1.00", or whenever compliance mode is
                // off.
                if (SpecVersion.Equals("1.00") || !m_ComplianceMode.Value)
                {
                    if (!semiAutSubset.AddProcedure(new LpBTAManualProcedure(5000300, MipiChannelE.Data1)))
                        return false;
                }
                // The termination-enable tests go over the full channel list even in simultaneous
                // mode, with the same ID offsets as the HS tests.
                foreach (MipiChannelE channel in m_ChannelList)
                {
                    int channelNumber = (int)channel;
                    if (m_MultiBusEnabled.Value)
                    {
                        if (channelNumber > 50)
                            channelNumber += 8000;
                        else if (channelNumber > 8)
                            channelNumber += 7000;
                        else if (channelNumber > 4)
                            channelNumber += 6000;
                    }
                    else {
                       if (channelNumber > 4)
                           channelNumber += 6000;
                    }

                    if (!semiAutSubset.AddProcedure(new HsTTermEnProcedure(5000305 + channelNumber, channel, "T_Clk-Term-En")))
                        return false;
                }
                #endregion

                #region LP Data Procedures

                VFProcedureSubset lpDataProcedureSubset = procedureSetRoot.AddProcedureSubset("LP Tests");
                // Uses the same channel set as the HS tests. In simultaneous mode that is Clock
                // and DataA only.
                foreach (MipiChannelE channel in channels)
                {
                    int channelNumber = (int)channel;
                    if (m_MultiBusEnabled.Value)
                    {
                        if (channelNumber > 50)
                            channelNumber += 8000;
                        else if (channelNumber > 8)
                            channelNumber += 7000;
                        else if (channelNumber > 4)
                            channelNumber += 6000;
                    }
                    else if (channelNumber > 4)
                        channelNumber += 6000;
                    if (m_TestDataLanesSimultaneously.Value && channelNumber == 50)
                        channelNumber = 1;
                    if (!lpDataProcedureSubset.AddProcedure(new LpVohSensitivityProcedure(5000540 + channelNumber, channel)))
                        return false;
                    if (!lpDataProcedureSubset.AddProcedure(new LpVilSensitivityProcedure(5000545 + channelNumber, channel)))
                        return false;
                    // The ULPS test is added only when V_IL-ULPS has a real maximum and the spec
                    // version string is exactly "1.00". For other versions the && stops before
                    // AddProcedure, so no test is added and no failure is returned.
                    if (!Double.IsNaN(GetSpec("V_IL-ULPS").MaxAbsolute.Value))
                        if (m_SpecVersion.StringValue.Equals("1.00") && !lpDataProcedureSubset.AddProcedure(new LpVilUlpsSensitivityProcedure(5000550 + channelNumber, channel)))
                            return false;
                    if (!lpDataProcedureSubset.AddProcedure(new LpVhystSensitivityProcedure(5000555 + channelNumber, channel)))
                        return false;
                    if (!lpDataProcedureSubset.AddProcedure(new LpVhystSensitivityDynamicProcedure(5000700 + channelNumber, channel, true)))
                        return false;
                    if (!lpDataProcedureSubset.AddProcedure(new LpVhystSensitivityDynamicProcedure(5000705 + channelNumber, channel, false)))
                        return false;
                    if (!lpDataProcedureSubset.AddProcedure(new LpMinimumPulseProcedure(5000560 + channelNumber, channel)))
                        return false;

                    if (!lpDataProcedureSubset.AddProcedure(new LpPulseRejectionProcedure(5000565 + channelNumber, channel, true)))
                        return false;
                    if (!lpDataProcedureSubset.AddProcedure(new LpPulseRejectionProcedure(5000570 + channelNumber, channel, false)))
                        return false;
                    if (!lpDataProcedureSubset.AddProcedure(new LpCmInterferenceHighFreqProcedure(5000720 + channelNumber, channel)))
                        return false;

                    #endregion
                }

                #region Other Behavioral Sequence Tests

                VFProcedureSubset onOffSubSet = procedureSetRoot.AddProcedureSubset("Behavioral Tests");
                #region HSD is turn on before LP00
                // The T_Init behavioral test exists only for the M8195A configuration. The other
                // behavioral sequences are added for every receiver setup.
                if (((DPhyStation)Station).MipiConfiguration == MipiParBERTConfigE.M8195A)
                {
                    if (!onOffSubSet.AddProcedure(new BehavioralSequences(5000600, "T_Init")))
                        return false;
                }
                #endregion
                #region Invalid Start Of Transmission Sequence
                if (!onOffSubSet.AddProcedure(new BehavioralSequences(5000601, "T_WakeUp")))
                    return false;
                #endregion
                #region Invalid Clock ULP Entry Sequece
                if (!onOffSubSet.AddProcedure(new BehavioralSequences(5000602, "Invalid_Clock_ULP_Entry")))
                    return false;
                #endregion
                #region Invalid Escape Mode Entry Sequence
                if (!onOffSubSet.AddProcedure(new BehavioralSequences(5000603, "Invalid_Escape_Mode_Entry")))
                    return false;
                #endregion
                #region Invalid Escape Mode Command Command
                if (!onOffSubSet.AddProcedure(new BehavioralSequences(5000604, "Invalid_Escape_Mode_Command")))
                    return false;
                #endregion
                #region After Escape Mode 
                if (!onOffSubSet.AddProcedure(new BehavioralSequences(5000605, "Escape_Mode_Post_Trigger")))
                    return false;
                #endregion
                #region Unsupported Escape MOde Entry
                if (!onOffSubSet.AddProcedure(new BehavioralSequences(5000606, "Escape_Mode_Unsupported")))
                    return false;
                #endregion

                VFProcedureSubset manualExecSubSet = procedureSetRoot.AddProcedureSubset("Manual Test");
                // A single manual receiver setup procedure, created for the Clock channel with
                // full setup.
                if (!manualExecSubSet.AddProcedure(new ReceiverSetupProcedure(5000225, SetupProcedureE.Full, MipiChannelE.Clock)))
                    return false;

                #endregion Behavioral...

                #endregion
            }

            #region TX

            else if (m_ProductType.Value == "Transmitter")
            {
                // Transmitter runs expose BER reader, LA, frequency, BER limit, alignment and
                // scope-file settings. The receiver-only scope, trigger and probing settings
                // become read-only here, and the block below unlocks the clock channels again.
                m_CustomBerReaderAddress.Visibility = VFVisibilityE.Editable;
                m_BerReader.Visibility = VFVisibilityE.Editable;
                m_LaSettingPath.Visibility = VFVisibilityE.Editable;
                m_LaWaitTime.Visibility = VFVisibilityE.Editable;
                m_LpFrequency.Visibility = VFVisibilityE.Editable;
                m_LpTransitionTime.Visibility = VFVisibilityE.Editable;
                m_HsFrequencies.Visibility = VFVisibilityE.Editable;
                m_BerLimit.Visibility = VFVisibilityE.Editable;
                m_ReInitSequenceBeforeReset.Visibility = VFVisibilityE.Editable;
                m_ReInitSequenceAfterReset.Visibility = VFVisibilityE.Editable;
                m_ClockDataSkewValid.Visibility = VFVisibilityE.Editable;
                m_NewAlignmentMethod.Visibility = VFVisibilityE.Editable;
                m_ManualClockDataSkew.Visibility = VFVisibilityE.Editable;
                m_ClockDataSkew.Visibility = VFVisibilityE.Editable;
                m_TxSettingFile.Visibility = VFVisibilityE.Editable;
                m_TriggerCheck.Visibility = VFVisibilityE.ReadOnly;
                m_TriggerTimeout.Visibility = VFVisibilityE.ReadOnly;
                m_DpChannel.Visibility = VFVisibilityE.ReadOnly;
                m_DnChannel.Visibility = VFVisibilityE.ReadOnly;
                m_ConnectionType.Visibility = VFVisibilityE.ReadOnly;
                m_ClkChannel.Visibility = VFVisibilityE.ReadOnly;
                m_ClkpChannel.Visibility = VFVisibilityE.ReadOnly;
                m_ClknChannel.Visibility = VFVisibilityE.ReadOnly;
                m_SwitchMatrixProbingMethod.Visibility = VFVisibilityE.ReadOnly;

                // In Single Ended mode the single clock channel is read-only and the P/N channels
                // can be edited. In Differential mode it is the other way round.
                if (m_ConnectionType.StringValue != "Differential")
                {
                    m_ClkChannel.Visibility = VFVisibilityE.ReadOnly;
                    m_ClkpChannel.Visibility = VFVisibilityE.Editable;
                    m_ClknChannel.Visibility = VFVisibilityE.Editable;
                }
                else
                {
                    m_ClkChannel.Visibility = VFVisibilityE.Editable;
                    m_ClkpChannel.Visibility = VFVisibilityE.ReadOnly;
                    m_ClknChannel.Visibility = VFVisibilityE.ReadOnly;
                }

                // A missing transmitter license or any failed AddProcedure stops Configure before
                // the procedure history is retrieved and before m_FirstRun is set.
                if (!AddTxTests(procedureSetRoot))
                {
                    return false;
                }
            }
            #endregion
            // Runs after the whole tree is built, so it covers every procedure added above.
            RetrieveProceduresHistory();
            
            // Makes the next InitDvdFramework load the scope settings file or reset the framework.
            m_FirstRun = true;
            return true;

            #endregion
        }
        /// <summary>
        /// For every configuration except M8190A, decides whether the clock needs its own module.
        /// It does when module 1 has fewer than 4 channels or when more data channels are available
        /// than are configured, except for the plug-in combinations of 1 AWG with 1 channel and 2
        /// AWGs with 3 channels. For M8190A the field keeps its old value.
        /// </summary>
        private void CalculateClockOnDifferentModule()
        {
            MipiParBERTConfigE mipiConfig = ((DPhyStation)Station).MipiConfiguration;
            if (mipiConfig != MipiParBERTConfigE.M8190A)
            {
                if (((DPhyStation)Station).M8195_1System.NumberOfChannels < 4 || (((DPhyStation)Station).CalculateNumberOfM8195DataChannels(false) > m_NumberOfChannels.Value))
                {
                    if(Station.PlugInMode)
                        if ((OfflineNumberOfAwgs == 1 && NumberOfChannels == 1) || (OfflineNumberOfAwgs == 2 && NumberOfChannels == 3))
                        {
                            m_ClockOnSeparateModule = false;
                            return;
                        }
                    m_ClockOnSeparateModule = true;
                    return;
                }
                m_ClockOnSeparateModule = false;
            }
        }


        /// <summary>
        /// Builds a new timing object from the current T_* specs. Each field is the spec minimum
        /// plus a fixed time margin and/or a number of unit intervals (1/hsFrequency). Mode is not
        /// set here. A zero hsFrequency gives infinite values through the divisions.
        /// </summary>
        public MipiTimings CalculateDefaultTiming(double hsFrequency, double lpFrequency)
        {
            MipiTimings retVal = new MipiTimings();

            #region Gathering Specs for Calculation

            VFSpecification specHsPrepare = GetSpec("T_HS-Prepare");
            VFSpecification specHsPrepareZero = GetSpec("T_HS-Prepare+Zero");
            VFSpecification specHsSkip = GetSpec("T_HS-Skip");
            VFSpecification specHsTrail = GetSpec("T_HS-Trail");
            VFSpecification specClkPre = GetSpec("T_Clk-Pre");
            VFSpecification specClkPrepare = GetSpec("T_Clk-Prepare");
            VFSpecification specClkPrepareZero = GetSpec("T_Clk-Prepare+Zero");
            VFSpecification specClkTrail = GetSpec("T_Clk-Trail");
            VFSpecification specClkPost = GetSpec("T_Clk-Post");

            #endregion

            retVal.HsFrequency = hsFrequency;
            retVal.LpFrequency = lpFrequency;

            #region Calculate T_Clk

            // With MinAbsolute 60 ns, MinRelative 52 and 800 MHz: 60 ns + 60/8e8 = 135 ns.
            // ClockPre with 0 ns and MinRelative 8 gives (8 + 2)/8e8 = 12.5 ns.
            retVal.T_ClockPost = specClkPost.MinAbsolute.Value + (specClkPost.MinRelative.Value + 8) / hsFrequency;
            retVal.T_ClockPre = specClkPre.MinAbsolute.Value + (specClkPre.MinRelative.Value + 2) / hsFrequency;
            // Prepare and trail add fixed margins only, so with minimums of 38 ns and 60 ns they
            // become 70 ns and 80 ns at any frequency.
            retVal.T_ClockPrepare = specClkPrepare.MinAbsolute.Value + 32e-9;
            retVal.T_ClockTrail = specClkTrail.MinAbsolute.Value + 20e-9;
            // ClockZero is the prepare-plus-zero target minus the chosen prepare time. With
            // MinAbsolute 300 ns, MinRelative 0 and a 70 ns prepare: 300 + 70 − 70 = 300 ns, so
            // prepare plus zero comes to 370 ns.
            retVal.T_ClockZero = specClkPrepareZero.MinAbsolute.Value + specClkPrepareZero.MinRelative.Value / hsFrequency + 70e-9 - retVal.T_ClockPrepare;

            #endregion

            #region Calculate T_Hs

            // With MinAbsolute 40 ns and MinRelative 4 at 800 MHz: 40 + 20 + 5/8e8 = 66.25 ns.
            // HsTrail with 60 ns and 4 UI gives 60 + 8/8e8 = 70 ns.
            retVal.T_HsPrepare = specHsPrepare.MinAbsolute.Value + 20e-9 + (specHsPrepare.MinRelative.Value + 1) / hsFrequency;
            retVal.T_HsTrail = specHsTrail.MinAbsolute.Value + (specHsTrail.MinRelative.Value + 4) / hsFrequency;
            // The sum of zero and prepare lands on the prepare-plus-zero target. With 145 ns and
            // 10 UI at 800 MHz the target is 145 + 21 + 12.5 = 178.5 ns, so HsZero = 178.5 − 66.25
            // = 112.25 ns.
            retVal.T_HsZero = specHsPrepareZero.MinAbsolute.Value + 21e-9 + specHsPrepareZero.MinRelative.Value / hsFrequency - retVal.T_HsPrepare;
            retVal.T_HsExit = 100e-9;

            #endregion

            #region D-Clock alignment

            // The skew calibration periods are 2^15 and 2^10 unit intervals, and are set only from
            // 1.5 GHz. At 2 GHz that is 16.384 µs and 512 ns. Below 1.5 GHz they stay as the new
            // MipiTimings holds them.
            if (hsFrequency >= 1.5e9)
            {
                retVal.T_InitialSkewCal = System.Math.Pow(2, 15) * (1 / hsFrequency);
                retVal.T_PeriodicSkewCal = System.Math.Pow(2, 10) * (1 / hsFrequency);
            }

            #endregion

            return retVal;
        }
        /// <summary>
        /// Creates the transmitter subsets and fills them. Each subset is created under the same
        /// flag or version condition that is later checked before adding to it, so no AddProcedure
        /// runs on a subset that was not created in this call. A missing MipiDPhy1_Tx feature
        /// returns false before anything is added.
        /// </summary>
        private bool AddTxTests(VFProcedureSubset procedureSet)
        {
            if (!VFFeatureManager.Instance.FeatureAvailable(VFFeatureE.MipiDPhy1_Tx))
            {
                Log(VFLogSeverityTypeE.Critical, "No License installed for MIPI Tx Tests.");
                return false;
            }
            m_HsDataProcedureSubset = procedureSet.AddProcedureSubset("HS Data TX");
            m_HsClockProcedureSubset = procedureSet.AddProcedureSubset("HS Clock TX");
            if (!m_UseContinuousDataMode.Value)
                m_LpDataProcedureSubset = procedureSet.AddProcedureSubset("LP Data TX");
            if (!m_UseContinuousClockMode.Value)
                m_LpClkProcedureSubset = procedureSet.AddProcedureSubset("Lp Clock TX");
            if (!m_UseContinuousDataMode.Value)
                m_GlobalOpDataProcedureSubset = procedureSet.AddProcedureSubset("Global Operation Data");
            if (!m_UseContinuousClockMode.Value)
            m_GlobalOpClkProcedureSubset = procedureSet.AddProcedureSubset("Global Operation Clock");
            // The data-clock subset is skipped only when the framework version is exactly 2.41 and
            // continuous data mode is on. In that case the 2.41 branch below adds nothing to it.
            if (((DPhyStation)Station).DvdFrameworkVersion.MajorVersion != 2 || ((DPhyStation)Station).DvdFrameworkVersion.MinorVersion != 41|| !m_UseContinuousDataMode.Value)
            m_DataClkProcedureSubset = procedureSet.AddProcedureSubset("HS Data-Clock Timing");
            if (m_UseInformativeTestMode.Value)
                m_InformativeTestProcedureSubset = procedureSet.AddProcedureSubset("Informative Tests");

            #region HS Data TX Tests
            if (!m_HsDataProcedureSubset.AddProcedure(new Tx137HSDataTXStaticCommonModeVoltageVcmtx(5001000)))
                return false;
            if (!m_HsDataProcedureSubset.AddProcedure(new Tx138HSDataTXVcmtxMismatch(5001001)))
                return false;
            if (!m_HsDataProcedureSubset.AddProcedure(new Tx1310HSDataTXCommonLevelVariationsAbove450mhzVcmtxHF(5001009)))
                return false;
            if (!m_HsDataProcedureSubset.AddProcedure(new Tx139HSDataTXCommonLevelVariationsBetween50450mhzVcmtxLF(5001010)))
                return false;
            // Only the exact strings "1.00" and "1.2" select the separate 0-pulse and 1-pulse Vod
            // tests. Every other version gets the single Vod test.
            if (!(SpecVersion.Equals("1.00") || SpecVersion.Equals("1.2")))
            {
                if (!m_HsDataProcedureSubset.AddProcedure(new Tx134HSDataTXDifferentialVoltageVod(5001002)))
                    return false;
            }
            else
            {
                if (!m_HsDataProcedureSubset.AddProcedure(new Tx134HSDataTXDifferentialVoltageVod0Pulse(5001004)))
                    return false;
                if (!m_HsDataProcedureSubset.AddProcedure(new Tx134HSDataTXDifferentialVoltageVod1Pulse(5001005)))
                    return false;
            }
            if (!m_HsDataProcedureSubset.AddProcedure(new Tx135HSDataTXDifferentialVoltageMismatchPulse(5001006)))
                return false;
            if (!m_HsDataProcedureSubset.AddProcedure(new Tx136HSDataTXSingleEndedOutputHighVoltageVohhsPulse(5001008)))
                return false;
            if (!m_HsDataProcedureSubset.AddProcedure(new Tx1311HSDataTX2080RiseTimetR(5001011)))
                return false;
            if (!m_HsDataProcedureSubset.AddProcedure(new Tx1312HSDataTX2080FallTimetF(5001012, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                return false;
            #endregion

            #region HS Clk TX Tests
            if (!m_HsClockProcedureSubset.AddProcedure(new Tx147HSClockTXStaticCommonModeVoltageVcmtx(5001015)))
                return false;
            if (!m_HsClockProcedureSubset.AddProcedure(new Tx148HSClockTXVcmtxMismatch(5001016)))
                return false;
            if (!m_HsClockProcedureSubset.AddProcedure(new Tx1410HSClockTXCommonLevelVariationsAbove450mhzVcmtxHF(5001024)))
                return false;
            if (!m_HsClockProcedureSubset.AddProcedure(new Tx149HSClockTXCommonLevelVariationsBetween50450mhzVcmtxLF(5001025)))
                return false;
            if (!(SpecVersion.Equals("1.00") || SpecVersion.Equals("1.2")))
            {
                if (!m_HsClockProcedureSubset.AddProcedure(new Tx144HSClockTXDifferentialVoltageVod(5001017)))
                    return false;
            }
            else
            {
                if (!m_HsClockProcedureSubset.AddProcedure(new Tx144HSClockTXDifferentialVoltageVod0Pulse(5001019)))
                    return false;
                if (!m_HsClockProcedureSubset.AddProcedure(new Tx144HSClockTXDifferentialVoltageVod1Pulse(5001020)))//old id 1019 but must be 1020 because it has same name as in guideline
                    return false;
            }
            if (!m_HsClockProcedureSubset.AddProcedure(new Tx145HSClockTXDifferentialVoltageMismatchPulse(5001021)))
                return false;
            if (!m_HsClockProcedureSubset.AddProcedure(new Tx146HSClockTXSingleEndedOutputHighVoltageVohhsPulse(5001023)))
                return false;
            if (!m_HsClockProcedureSubset.AddProcedure(new Tx1411HSClockTX2080RiseTimetR(5001026)))
                return false;
            if (!m_HsClockProcedureSubset.AddProcedure(new Tx1412HSClockTX2080FallTimetF(5001027, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                return false;
            // The instantaneous UI and UI-variation clock tests need a framework major version
            // above 2.
            if(((DPhyStation)Station).DvdFrameworkVersion.MajorVersion > 2)
            {
                if (!m_HsClockProcedureSubset.AddProcedure(new Tx1417HSClockInstantaneousUiinstMax(5001056, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                    return false;
                if (!m_HsClockProcedureSubset.AddProcedure(new Tx1417HSClockInstantaneousUiinstMin(5001057)))
                    return false;
                if (!m_HsClockProcedureSubset.AddProcedure(new Tx1418ClockLaneHSClockDeltaUIUIvariation(5001058)))
                    return false;
            }

            #endregion

            #region LP Data TX Tests
            // With escape mode off, the data lane gets three basic LP tests. With it on, it gets
            // the escape-mode set, plus an initial pulse-width test for framework major versions
            // above 2.
            if (!m_UseContinuousDataMode.Value)
            {
                if (!m_UseDataLpEscapeMode.Value)
                {
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx111LPTXTheveninOutputHighVoltageLevelVoh(5001030)))
                        return false;
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx112LPTXTheveninOutputLowVoltageLevelVol(5001031)))
                        return false;
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx114LPTX1585FallTimeTflp(5001036)))
                        return false;
                }
                else
                {
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx111LPTXTheveninOutputHighVoltageLevelVohEscapemode(5001032)))
                        return false;
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx112LPTXTheveninOutputLowVoltageLevelVolEscapemode(5001033)))
                        return false;
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx113LPTX1585RiseTimeTrlpEscapemode(5001034)))
                        return false;
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx114LPTX1585FallTimeTflpEscapemode(5001037)))
                        return false;
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx116LPTXPulseWidthofLPTXExclusiveORClockTlpPulseTX(5001038)))
                        return false;
                    if (((DPhyStation)Station).DvdFrameworkVersion.MajorVersion > 2 && !m_LpDataProcedureSubset.AddProcedure(new Tx116LPTXPulseWidthofLPTXExclusiveORClockTlpPulseTXInitial(5001086)))
                        return false;
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx117LPTXPeriodofLPTXExclusiveORClockTlpPerTX(5001039)))
                        return false;
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx115LPTXSlewRateVsCloadMax(5001040)))
                        return false;
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx115LPTXSlewRateVsCloadMin(5001041)))
                        return false;
                    if (!m_LpDataProcedureSubset.AddProcedure(new Tx115LPTXSlewRateVsCloadMargin(5001042)))
                        return false;
                }
            }
            #endregion

            #region LP Clk TX Tests
            // Three cases. Neither escape nor ULPS mode gives the basic LP clock tests. Escape
            // without ULPS gives the escape-mode tests. ULPS on, whatever the escape setting,
            // gives the ULPS-mode tests.
            if (!m_UseContinuousClockMode.Value)
            {
                if (!m_UseClockLpEscapeMode.Value && !m_UseClockULPSMode.Value)
                {
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx121LPClockTXTheveninOutputHighVoltageLevelVoh(5001043)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx122LPClockTXTheveninOutputLowVoltageLevelVol(5001044)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx124LPClockTX1585FallTimeTflp(5001050)))
                        return false;
                }
                else if(m_UseClockLpEscapeMode.Value && !m_UseClockULPSMode.Value)
                {
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx121LPClockTXTheveninOutputHighVoltageLevelVohEscapemode(5001045)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx122LPClockTXTheveninOutputLowVoltageLevelVolEscapemode(5001046)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx123LPClockTX1585RiseTimeTrlpEscapemode(5001048)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx124LPClockTX1585FallTimeTflpEscapemode(5001049)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx116LPClockTXPulseWidthofLPTXExclusiveORClockTlpPulseTX(5001051)))
                        return false;
                    if (((DPhyStation)Station).DvdFrameworkVersion.MajorVersion > 2 && !m_LpClkProcedureSubset.AddProcedure(new Tx116LPClockTXPulseWidthofLPTXExclusiveORClockTlpPulseTXInitial(5001088)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx117LPClockTXPeriodofLPTXExclusiveORClockTlpPerTX(5001052)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx125LPClockTXSlewRateVsCloadMax(5001053)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx125LPClkSlewRateVsCloadMin(5001054)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx125LPClkSlewRateVsCloadMargin(5001055)))
                        return false;
                }
                else
                {
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx121UlpsClockTXTheveninOutputHighVoltageLevelVohUlpsmode(5001079)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx122UlpsClockTXTheveninOutputLowVoltageLevelVolUlpsmode(5001080)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx123UlpsClockTX1585RiseTimeTrlpUlpsmode(5001081)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx124UlpsClockTX1585FallTimeTflpUlpsmode(5001082)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx125UlpsClockTXSlewRateVsCloadMaxUlpsmode(5001083)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx125UlpsClkSlewRateVsCloadMinUlpsmode(5001084)))
                        return false;
                    if (!m_LpClkProcedureSubset.AddProcedure(new Tx125UlpsClkSlewRateVsCloadMarginUlpsmode(5001085)))
                        return false;

                }
            }

            #endregion

            #region HS Data-Clk Timing TX Tests
            // Global-operation data and clock tests follow the same continuous-mode flags that
            // decided whether their subsets were created.
            if (!m_UseContinuousDataMode.Value)
            {
                if (!m_GlobalOpDataProcedureSubset.AddProcedure(new Tx131HSEntryDataTlpx(5001063, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                    return false;
                if (!m_GlobalOpDataProcedureSubset.AddProcedure(new Tx132HSEntryDataTXThsPrepare(5001064, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                    return false;
                if (!m_GlobalOpDataProcedureSubset.AddProcedure(new Tx133HSEntryDataTXThsPrepareThsZero(5001065, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                    return false;
                if (!m_GlobalOpDataProcedureSubset.AddProcedure(new Tx1313HSExitDataTXThsTrail(5001066)))
                    return false;
                if (!m_GlobalOpDataProcedureSubset.AddProcedure(new Tx1314HSExitDataTXTreot(5001067)))
                    return false;
                if (!m_GlobalOpDataProcedureSubset.AddProcedure(new Tx1315HSExitDataTXTeot(5001068)))
                    return false;
                if (!m_GlobalOpDataProcedureSubset.AddProcedure(new Tx1316HSExitDataTXThsExit(5001069)))
                    return false;
            }
            if (!m_UseContinuousClockMode.Value)
            {
                if (!m_GlobalOpClkProcedureSubset.AddProcedure(new Tx141HSEntryClkTXTlpx(5001070, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                    return false;
                if (!m_GlobalOpClkProcedureSubset.AddProcedure(new Tx142HSEntryClkTXTclkPrepare(5001071, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                    return false;
                if (!m_GlobalOpClkProcedureSubset.AddProcedure(new Tx143HSEntryClkTXTclkPrepareTclkZero(5001073, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                    return false;
                if (!m_GlobalOpClkProcedureSubset.AddProcedure(new Tx151HSEntryClkTXTclkPre(5001074, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                    return false;
                if (!m_GlobalOpClkProcedureSubset.AddProcedure(new Tx152HSExitClkTXTclkPost(5001075, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                    return false;
                if (!m_GlobalOpClkProcedureSubset.AddProcedure(new Tx1413HSExitClkTXTclkTrail(5001076)))
                    return false;
                if (!m_GlobalOpClkProcedureSubset.AddProcedure(new Tx1414HSExitClkTXTreot(5001078)))
                    return false;
                if (!m_GlobalOpClkProcedureSubset.AddProcedure(new Tx1415HSExitClkTXTeot(5001077)))
                    return false;
                if (!m_GlobalOpClkProcedureSubset.AddProcedure(new Tx1416HSExitClkTXThsExit(5001072)))
                    return false;
            }
            // Framework 2.41 adds the UI max, first-payload-bit and skew tests only without
            // continuous data mode. Other versions always add the skew test and add the
            // first-payload-bit test without continuous data mode.
            if (((DPhyStation)Station).DvdFrameworkVersion.MajorVersion == 2 && ((DPhyStation)Station).DvdFrameworkVersion.MinorVersion == 41)
            {
                if (!m_UseContinuousDataMode.Value)
                {
                    if (!m_DataClkProcedureSubset.AddProcedure(new Tx1417HSClockInstantaneousUiinstMax(5001056, ((DPhyStation)Station).DvdFrameworkVersion.ToString())))
                        return false;
                    if (!m_DataClkProcedureSubset.AddProcedure(new Tx153HSClockRisingEdgeAlignmenttoFirstPayloadBit(5001059)))
                        return false;
                    if (!m_DataClkProcedureSubset.AddProcedure(new Tx154DatatoClockSkewTskewTX(5001060)))
                        return false;
                }
            }
            else
            {
                if (!m_UseContinuousDataMode.Value)
                {
                    if (!m_DataClkProcedureSubset.AddProcedure(new Tx153HSClockRisingEdgeAlignmenttoFirstPayloadBit(5001059)))
                        return false;
                }
                if (!m_DataClkProcedureSubset.AddProcedure(new Tx154DatatoClockSkewTskewTX(5001060)))
                    return false;
            }
            #endregion

            #region Informative Test
            // Informative eye tests need both the flag, which created the subset, and a framework
            // major version other than 2.
            if (m_UseInformativeTestMode.Value && ((DPhyStation)Station).DvdFrameworkVersion.MajorVersion != 2)
            {
                if (!m_InformativeTestProcedureSubset.AddProcedure(new TxHSDataEyeHeightInformative(5001061)))
                    return false;
                if (!m_InformativeTestProcedureSubset.AddProcedure(new TxHSDataEyeWidthInformative(5001062)))
                    return false;
            }
            #endregion

            return true;
        }

        public override bool FinalizeProduct()
        {
            if (!base.FinalizeProduct())
                return false;

            return true;
        }

        /// <summary>
        /// Pushes the transmitter settings into the DvdFramework. Nothing happens without a
        /// framework. On the first Init after Configure, the scope settings file is loaded or the
        /// framework is reset. After that, the CTS version, rates, mode flags, trigger, probing and
        /// channel assignments are sent on every call.
        /// </summary>
        protected void InitDvdFramework()
        {
            VFDvdFramework dvdFramework = ((SerialBusStation)(DPhyStation)Station).DvdFramework;
            if (dvdFramework == null)
                return;
            VFVersion version = new VFVersion(dvdFramework.GetFrameworkVersion());

            if (m_FirstRun)
            {
                if (m_TxSettingFile.Value != "")
                {
                    try
                    {
                        // A value containing a backslash is treated as a full path. A bare name
                        // resolves to a project named <name>\<name>.proj under the fixed
                        // application folder.
                        if (m_TxSettingFile.Value.Contains(@"\"))
                            dvdFramework.LoadSetting(m_TxSettingFile.Value);
                        else
                            dvdFramework.LoadSetting(@"c:\Documents and Settings\All Users\Documents\Infiniium\Apps\Mipi_D-PHYTest\" + m_TxSettingFile.Value + @"\" + m_TxSettingFile.Value + ".proj");
                    }
                    catch (Exception e)
                    {
                        // A settings file that fails to load falls back to a reset, so the run
                        // continues with the framework defaults.
                        Log(VFLogSeverityTypeE.Critical, "Could not load settings file \"" + m_TxSettingFile.Value + "\". " + e.Message);
                        dvdFramework.Reset();
                    }
                }
                else
                {
                    dvdFramework.Reset();
                }
                m_FirstRun = false;
            }

            
            // Version 3.1 sends "v1.2". Version 2.41 sends "v1.00" when the spec starts with "1",
            // and "v0.08" otherwise. Version 3.0 matches neither branch because its minor version
            // is 0, so no CTSVersion is sent.
            if (version.MajorVersion >= 3 && version.MinorVersion > 0)
                dvdFramework.SetConfig("CTSVersion", "v1.2");
            else if (version.MajorVersion >= 2 && version.MinorVersion > 0)
                if (m_SpecVersion.Value.StartsWith("1"))
                    dvdFramework.SetConfig("CTSVersion", "v1.00");
                else
                    dvdFramework.SetConfig("CTSVersion", "v0.08");

            // The rate is sent in MHz, so 8e8 becomes "800".
            dvdFramework.SetConfig("HSDataRate", (m_HsFrequencies.Value[0] / 1e6).ToString());
            dvdFramework.SetConfig("LPEscapeMode", m_UseDataLpEscapeMode.Value ? "1.0" : "0.0");
            dvdFramework.SetConfig("FixtureSetup", m_TxManualLoadSwitching.Value ? "Manual Load Switching" : "Auto Load Switching");
            dvdFramework.SetConfig("ClkLPEscapeMode", m_UseClockLpEscapeMode.Value ? "1.0" : "0.0");
            dvdFramework.SetConfig("pcbDataContinuousMode", m_UseContinuousDataMode.Value ? "1.0" : "0.0");
            dvdFramework.SetConfig("pcbClockContinuousMode", m_UseContinuousClockMode.Value ? "1.0" : "0.0");
            // Framework major version 2 gets neither the informative-test nor the clock-ULPS
            // setting.
            if(version.MajorVersion != 2)
            {
                dvdFramework.SetConfig("ShowInfoTest", m_UseInformativeTestMode.Value ? "1.0" : "0.0");
                dvdFramework.SetConfig("ClkULPSMode", m_UseClockULPSMode.Value ? "1.0" : "0.0");
            }

            dvdFramework.SetConfig("TriggerCheck", GetDvdChanStringFromEnum(m_TriggerCheck.Value));
            dvdFramework.SetConfig("TriggerTimeout", (m_TriggerTimeout.Value * 1000).ToString());
            // This check uses the station's DvdFrameworkVersion, while the surrounding checks use
            // the version parsed from the framework above.
            if(((DPhyStation)Station).DvdFrameworkVersion.MajorVersion > 2)
                dvdFramework.SetConfig("SwitchMatrixProbeMethod", GetDvdChanStringFromEnum(m_SwitchMatrixProbingMethod.Value));
            dvdFramework.SetConfig("DataNChan", GetDvdChanStringFromEnum(m_DnChannel.Value));
            dvdFramework.SetConfig("DataPChan", GetDvdChanStringFromEnum(m_DpChannel.Value));

            if(version.MajorVersion != 2)
            dvdFramework.SetConfig("ClkConnectionType", GetDvdChanStringFromEnum(m_ConnectionType.Value));
            // Differential mode sends the differential channel and both single-ended channels.
            // Single-ended mode sends "CHAN0" as ClkChan with the P and N channels.
            if (m_ConnectionType.StringValue == "Differential")
            {
                dvdFramework.SetConfig("ClkChan", GetDvdChanStringFromEnum(m_ClkChannel.Value));
                dvdFramework.SetConfig("ClkPChan", GetDvdChanStringFromEnum(m_ClkpChannel.Value));
                dvdFramework.SetConfig("ClkNChan", GetDvdChanStringFromEnum(m_ClknChannel.Value));
            }
            else
            {
                dvdFramework.SetConfig("ClkChan", "CHAN0");
                dvdFramework.SetConfig("ClkPChan", GetDvdChanStringFromEnum(m_ClkpChannel.Value));
                dvdFramework.SetConfig("ClkNChan", GetDvdChanStringFromEnum(m_ClknChannel.Value));
            }
        }

        /// <summary>
        /// Chooses a mapping by the end of the runtime type name of the boxed enum, then switches
        /// on its value. Values outside these cases, or other enum types, return null. A null
        /// argument throws NullReferenceException from GetType.
        /// </summary>
        private string GetDvdChanStringFromEnum(object data)
        {
            if (data.GetType().ToString().EndsWith("VFScopeChannelE"))
            {
                switch ((VFScopeChannelE)data)
                {
                    case VFScopeChannelE.Channel_1: return "CHAN1";
                    case VFScopeChannelE.Channel_2: return "CHAN2";
                    case VFScopeChannelE.Channel_3: return "CHAN3";
                    case VFScopeChannelE.Channel_4: return "CHAN4";
                }
            }

            if (data.GetType().ToString().EndsWith("TriggerCheckE"))
            {
                switch ((TriggerCheckE)data)
                {
                    case TriggerCheckE.Disable: return "0";
                    case TriggerCheckE.Enable: return "1";
                }
            }
            if (data.GetType().ToString().EndsWith("SwitchMatrixProbingMethodE"))
            {
                switch ((SwitchMatrixProbingMethodE)data)
                {
                    case SwitchMatrixProbingMethodE.SMA: return "SMA";
                    case SwitchMatrixProbingMethodE.Diff_Probe: return "DiffProbe";
                }
            }
            if (data.GetType().ToString().EndsWith("ConnectionTypeE"))
            {
                switch ((ConnectionTypeE)data)
                {
                    case ConnectionTypeE.Single_Ended : return "Single Ended";
                    case ConnectionTypeE.Differential: return "Differential";
                }
            }
            return null;

        }
        #endregion

        #region Specify Specs for Rx Testing
        /// <summary>
        /// Clears and rebuilds both spec lists, so repeated calls do not duplicate entries. GetSpec
        /// looks up specs from here by exact name, for example "T_HS-Prepare" in
        /// CalculateDefaultTiming and "V_IL-ULPS" in Configure.
        /// </summary>
        public void DefineSpecs()
        {
            m_Specs.Clear();
            m_UserSpecs.Clear();
            VFSpecification spec;
            spec = new VFSpecification("V_OH", new VFValue(1.1, UnitType.Voltage), new VFValue(1.3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "LP High Level";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_OL", new VFValue(-50e-3, UnitType.Voltage), new VFValue(50e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "LP Low Level";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_IH", new VFValue(0.88, UnitType.Voltage), new VFValue(1.3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "LP logic 1 input voltage";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_IL", new VFValue(-50e-3, UnitType.Voltage), new VFValue(550e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "LP logic 0 input voltage";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_IL-ULPS", new VFValue(-50e-3, UnitType.Voltage), new VFValue(300e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "LP logic 0 input voltage for ULPS";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_HYST", new VFValue(25e-3, UnitType.Voltage), new VFValue(650e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "LP High Level";
            m_Specs.Add(spec);
            spec = new VFSpecification("PeakRejection", new VFValue(0, UnitType.Time), new VFValue(300e-12, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "peak rejection";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_Min-RX", new VFValue(20e-9, UnitType.Time), new VFValue(double.MaxValue, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Minimum Pulse Width";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_CMRX", new VFValue(70e-3, UnitType.Voltage), new VFValue(330e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "HS common-mode voltage receive mode";
            m_Specs.Add(spec);
            spec = new VFSpecification("AbsV_OD", new VFValue(140e-3, UnitType.Voltage), new VFValue(270e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "HS transmit differential voltage";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_OD", new VFValue(70e-3, UnitType.Voltage), new VFValue(200e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "HS receive differential voltage";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_IDTH/V_IDTL", new VFValue(70e-3, UnitType.Voltage), new VFValue(double.PositiveInfinity, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Differential input high threshold";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_IDTL", new VFValue(-200e-3, UnitType.Voltage), new VFValue(-70e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Differential input low threshold";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_IHHS", new VFValue(400e-3, UnitType.Voltage), new VFValue(460e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "HS Single-ended input high voltage";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_ILHS", new VFValue(-40e-3, UnitType.Voltage), new VFValue(0, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "HS Single-ended input low voltage";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_Term-EN", new VFValue(double.NegativeInfinity, UnitType.Voltage), new VFValue(450e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Single-ended threshold for HS termination enable";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_ILCD", new VFValue(0, UnitType.Voltage), new VFValue(200e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Single-ended threshold for Contention Detection";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_IHCD", new VFValue(450e-3, UnitType.Voltage), new VFValue(double.PositiveInfinity, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Single-ended threshold for Contention Detection";
            m_Specs.Add(spec);

            spec = new VFSpecification("T_D-Term-En", new VFValue(0, UnitType.Time), new VFValue(35e-9, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(4, UnitType.NoUnit));
            spec.Description = "Time for data lines to enable the termination";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_Clk-Term-En", new VFValue(0, UnitType.Time), new VFValue(38e-9, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Time for clock line to enable the termination";
            m_Specs.Add(spec);

            spec = new VFSpecification("T_Clk-Miss", new VFValue(0, UnitType.Time), new VFValue(60e-9, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Timeout for receiver to detect absence of Clock transitions and disable the Clock Lane HS-RX";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_HS-Prepare", new VFValue(40e-9, UnitType.Time), new VFValue(85e-9, UnitType.Time), new VFValue(4, UnitType.NoUnit), new VFValue(6, UnitType.NoUnit));
            spec.Description = "Time for data lines from LP11 to start of HS-zero";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_HS-Prepare+Zero", new VFValue(145e-9, UnitType.Time), new VFValue(double.PositiveInfinity, UnitType.Time), new VFValue(10, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Time for data lines from LP11 to start of sync word";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_HS-Skip", new VFValue(40e-9, UnitType.Time), new VFValue(55e-9, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(4, UnitType.NoUnit));
            spec.Description = "Time interval during which the HS-RX should ignore any transitions on the Data Lane, following a HS burst. The end point of the interval is defined as the beginning of the LP-11 state following the HS burst.";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_HS-Settle", new VFValue(85e-9, UnitType.Time), new VFValue(145e-9, UnitType.Time), new VFValue(6, UnitType.NoUnit), new VFValue(10, UnitType.NoUnit));
            spec.Description = "Time interval during which the HS receiver shall ignore any Data Lane HS transitions, starting from the beginning of T_HS-PREPARE.";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_Clk-Settle", new VFValue(95e-9, UnitType.Time), new VFValue(300e-9, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Time interval during which the HS receiver shall ignore any Clock Lane HS transitions, starting from the beginning of T_CLK-PREPARE.";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_EOT", new VFValue(0, UnitType.Time), new VFValue(105e-9, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(12, UnitType.NoUnit));
            spec.Description = "Time from start of THS-TRAIL or TCLK-TRAIL period to start of LP-11 state";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_HS-Trail", new VFValue(60e-9, UnitType.Time), new VFValue(double.PositiveInfinity, UnitType.Time), new VFValue(4, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Time to drive flipped differential state after last payload data bit of a HS transmission burst";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_Clk-Pre", new VFValue(0, UnitType.Time), new VFValue(0, UnitType.Time), new VFValue(8, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Time that the HS clock shall be driven prior to any associated Data Lane beginning the transition from LP to HS mode";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_Clk-Prepare", new VFValue(38e-9, UnitType.Time), new VFValue(95e-9, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Duration of the Clock Lane LP-00 line state immediately before the HS-0 line state starting the HS transmission";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_Clk-Prepare+Zero", new VFValue(300e-9, UnitType.Time), new VFValue(double.PositiveInfinity, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "TCLK-PREPARE + time for lead HS-0 drive period before starting clock";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_Clk-Trail", new VFValue(60e-9, UnitType.Time), new VFValue(double.PositiveInfinity, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Time to drive HS differential state after last payload clock bit of a HS transmission burst";
            m_Specs.Add(spec);
            spec = new VFSpecification("T_Clk-Post", new VFValue(60e-9, UnitType.Time), new VFValue(double.PositiveInfinity, UnitType.Time), new VFValue(52, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Time that the transmitter shall continue sending HS clock after the last associated Data Lane has transitioned to LP mode";
            m_Specs.Add(spec);
            spec = new VFSpecification("D-Clk Skew", new VFValue(-0.35, UnitType.Percentage), new VFValue(0.35, UnitType.Percentage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Data to Clock Rx Setup&Hold Window";
            m_Specs.Add(spec);
            spec = new VFSpecification("D-Clk Skew_Ext", new VFValue(-0.3, UnitType.Percentage), new VFValue(0.3, UnitType.Percentage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Data to Clock Rx Setup&Hold Window above 1Gbps";
            m_Specs.Add(spec);
            spec = new VFSpecification("D-Clk Jitter", new VFValue(0, UnitType.Percentage), new VFValue(0.7, UnitType.Percentage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Rx Data to Clock Jitter";
            m_Specs.Add(spec);
            spec = new VFSpecification("D-Clk Jitter_Ext", new VFValue(0, UnitType.Percentage), new VFValue(0.6, UnitType.Percentage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Rx Data to Clock Jitter above 1Gbps";
            m_Specs.Add(spec);
            spec = new VFSpecification("Clk-D Jitter", new VFValue(0, UnitType.Percentage), new VFValue(0.7, UnitType.Percentage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Rx Clock to Data Jitter";
            m_Specs.Add(spec);
            spec = new VFSpecification("Clk-D Jitter_Ext", new VFValue(0, UnitType.Percentage), new VFValue(0.6, UnitType.Percentage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Rx Clock to Data Jitter above 1Gbps";
            m_Specs.Add(spec);
            spec = new VFSpecification("DeltaV_CMRX-HF", new VFValue(0, UnitType.Voltage), new VFValue(100e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Common-mode interference beyond 450 MHz";
            m_Specs.Add(spec);
            spec = new VFSpecification("V_INT", new VFValue(0, UnitType.Voltage), new VFValue(200e-3, UnitType.Voltage), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Common-mode LP interference beyond 450 MHz";
            m_Specs.Add(spec);
            // The BER target maximum is 1e-6, the same as the default BerLimit.
            spec = new VFSpecification("Target BER", new VFValue(0, UnitType.NoUnit), new VFValue(1E-6, UnitType.BER), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Target BER";
            m_Specs.Add(spec);

            #region UserSpecs
            VFUserDefinedSpecification userSpec;
            string name = "V_INT";
            // Each user spec pairs four frequency points with the limit at each point. The new
            // double[4] minimum arrays are all zero, and every maximum is a flat 200 mV or 100 mV
            // across the points.
            double[] stimulusArray = { 0, 1e9, 2e9, 6e9 };
            double[] minValues = new double[4];
            double[] maxValues = { 200e-3, 200e-3, 200e-3, 200e-3 };
            userSpec = new VFUserDefinedSpecification(name, stimulusArray, minValues, maxValues);
            userSpec.Description = "Common-mode LP interference beyond 450 MHz";
            m_UserSpecs.Add(userSpec);
            name = "DeltaV_CMRX-HF";
            stimulusArray = new double[4] { 450e6, 1e9, 2e9, 6e9 };
            minValues = new double[4];
            maxValues = new double[4] { 100e-3, 100e-3, 100e-3, 100e-3 };
            userSpec = new VFUserDefinedSpecification(name, stimulusArray, minValues, maxValues);
            userSpec.Description = "Common-mode interference beyond 450 MHz";
            m_UserSpecs.Add(userSpec);
            name = "DeltaV_CMRX-LF";
            stimulusArray = new double[4] { 1e6, 10e6, 100e6, 450e6 };
            minValues = new double[4];
            maxValues = new double[4] { 100e-3, 100e-3, 100e-3, 100e-3 };
            userSpec = new VFUserDefinedSpecification(name, stimulusArray, minValues, maxValues);
            userSpec.Description = "Common-mode interference equal and below 450 MHz";
            m_UserSpecs.Add(userSpec);

            #endregion UserSpecs

            // The receiver behavioral sequences "T_Init" and "T_WakeUp" look up these two specs by
            // name.
            spec = new VFSpecification("T_Init", new VFValue(100e-6, UnitType.Time), new VFValue(double.PositiveInfinity, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Initialization time during which LP11 is required by the Slave";
            m_Specs.Add(spec);

            spec = new VFSpecification("T_WakeUp", new VFValue(1e-3, UnitType.Time), new VFValue(double.PositiveInfinity, UnitType.Time), new VFValue(0, UnitType.NoUnit), new VFValue(0, UnitType.NoUnit));
            spec.Description = "Wake up time required by the Slave to come out of ULPS";
            m_Specs.Add(spec);
        }
        /// <summary>
        /// Always rebuilds the built-in specs first, so transmitter runs also have the T_* limits
        /// that Configure needs for default timing. Only receivers with a non-default version then
        /// load a file on top. A missing file logs a warning and keeps the built-in values.
        /// </summary>
        public override void LoadSpec(string specName)
        {
            // Configure reads the T_* limits for the default timing of either product type.
            DefineSpecs();
            if (m_ProductType.Value == "Receiver")
            {
                // The dots are removed from the version, so "1.20" becomes Spec120.spec in the
                // Settings\DPhy folder under the Root directory.
                string dataFile = VFDirectories.GetDirectory("Root") + @"\Settings\DPhy\Spec" + specName.Replace(".", "") + ".spec";

                if (specName != m_SpecVersion.Default)
                {
                    try
                    {
                        base.LoadSpec(dataFile);
                    }
                    catch (FileNotFoundException)
                    {
                        Log(VFLogSeverityTypeE.Warning, "Can't find Spec file " + specName + "; loading defaults");
                    }
                }
            }
        }
        #endregion

        #region Designing a new spec Version
        /// <summary>
        /// Replaces the default timing for a new HS frequency, using the current LP frequency and
        /// the loaded specs. The new object's Mode is not set here.
        /// </summary>
        internal void UpdateDefaultTiming(double hSFreq)
        {
            m_DefaultTiming = CalculateDefaultTiming(hSFreq, LpFrequency.Value);
        }
        #endregion
    }
}
