/*
 * Defines a serial-bus product with a receiver mode and a transmitter mode: its stored settings,
 * its choice of bit-error-rate reader, its specification limits and the test procedures it offers.
 * OnCreate registers the settings, loads them, works out default timings and levels, and loads
 * optional reader components from the assembly's folder. Configure reloads the specs, restores the
 * saved timing and level arrays, and rebuilds the procedure tree for the selected product type.
 * Init then prepares the instruments: the scope framework for "Transmitter" and the signal
 * generator otherwise. CleanUp disconnects a custom reader and saves the properties.
 * m_DefaultTiming, m_DefaultLevels and m_FirstRun are shared across these calls, so Configure has
 * to run before Init relies on them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Stations;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using System.Drawing.Design;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    /// <summary>
    /// Passes "CPhy" to the base constructor. The class is driven through the base product's
    /// lifecycle overrides (OnCreate, Configure, PreInit, Init, CleanUp, FinalizeProduct), which
    /// are all defined below.
    /// </summary>
    public class CPhyProduct : SerialBusProduct
    {
        private VFString m_DataSetting = new VFString("Data Setting", "Mipi_DATA");

        /// <summary>
        /// Configure rebuilds this list on every call, with enum values cast from 1 up to
        /// NumberOfChannels. The receiver procedure loops walk it, so it is null until the first
        /// Configure.
        /// </summary>
        private List<CPhyChannelE> m_ChannelList;

        /// <summary>
        /// Exposed as InitHWSetting. Configure sets it back to true on every call, whatever value
        /// was loaded or set before.
        /// </summary>
        private VFBoolean m_InitParBertSetting = new VFBoolean("Generate ParBERT Settings", true);

        /// <summary>
        /// Registered in ProductProperties, so ProductInfo.Load can restore it. Its value sizes
        /// m_ChannelList and is passed to the frame generator's SetChannels in receiver mode.
        /// </summary>
        private VFInteger m_NumberOfChannels = new VFInteger("Number of Channels", 1);

        /// <summary>
        /// Not registered for loading. Configure resets it to false, so a deskew result does not
        /// survive a reconfiguration.
        /// </summary>
        private VFBoolean m_DeskewValid = new VFBoolean("Deskew valid", false);

        private VFBoolean m_TriggeredStart = new VFBoolean("Triggered Start", false);

        private VFBoolean m_ManualDeskew = new VFBoolean("Manual Deskew", false);

        /// <summary>
        /// Compared as an exact string. "Transmitter" selects the scope framework in Init and the
        /// TX subsets in Configure, and "Receiver" selects the receiver procedures and spec
        /// loading. Any other value goes to the signal-generator branch in Init and gets no
        /// type-specific procedures in Configure.
        /// </summary>
        private VFString m_ProductType = new VFString("Product Type", "Receiver");

        /// <summary>
        /// The value has three uses: LoadSpec compares it with its default to decide whether a spec
        /// file is read, InitDvdFramework checks its first character, and Configure names the top
        /// procedure set after it.
        /// </summary>
        private VFString m_SpecVersion = new VFString("Spec Version", "1.00");

        private VFBoolean m_LsbFirst = new VFBoolean("LSB First", true);

        /// <summary>
        /// The sync, pre and post strings are only stored and registered as product properties
        /// here. This class does not interpret their contents.
        /// </summary>
        private VFString m_HSSyncWord = new VFString("Sync Word", "3444443");

        private VFString m_HSPost = new VFString("HS Post", "4444444", "TX-HS-Post pattern, sent after HS transmission");

        private VFString m_HSPre = new VFString("HS Pre", "3333333");

        private VFString m_HSPreEnd = new VFString("HS PreEnd", "3333333");

        /// <summary>
        /// Only element 0 is read in this class. OnCreate adds 2.5E9 when loading leaves the array
        /// empty, so that element exists after creation.
        /// </summary>
        private VFValueArray1D m_HsFrequencies = new VFValueArray1D("HS Frequencies", UnitType.Frequency);

        /// <summary>
        /// Accepts 0 to 100E9 with a default of 10E6. It feeds the default timing calculation and
        /// is copied into m_DefaultTiming.LpFrequency by Configure.
        /// </summary>
        private VFValue m_LpFrequency = new VFValue("LP Frequency", 10E6, 0, 100E9, UnitType.Frequency);

        private VFBoolean m_JitterSeparationAvailable = new VFBoolean("Jitter Separation Available", false);

        private VFBoolean m_DemoMode = new VFBoolean("Demo Mode with Offline Calibration Data?", false);

        // Compliance pattern and sequence files
        protected VFString m_ComplianceHsPatternFile = new VFString("Compliance HS Pattern File", "HsCompliancePattern.dat");
        protected VFString m_ComplianceLpPatternFile = new VFString("Compliance LP Pattern File", "LpCompliancePattern.dat");


        protected VFString m_HsSequenceLoopFile = new VFString("HS Sequence Loop File", "CPhyCompliance.seq");

        protected VFString m_LpSequenceLoopFile = new VFString("LP Sequence Loop File", "CPhyLsCompliance.seq");

        protected VFString m_HsSequenceProgSeqFile = new VFString("HS ProgSeq Sequence File", "");


        protected VFString m_UlpSequenceFile = new VFString("ULP Sequence File", "UlpEntry.seq");

        protected VFString m_BehavioralSequenceFile = new VFString("Behavioral Sequence File", "CPhyBehavioral.seq");

        protected VFBoolean m_ReInitSequenceAfterReset = new VFBoolean("Re-Init Sequence after reset DUT", false);

        protected VFBoolean m_ReInitSequenceBeforeReset = new VFBoolean("Re-Init Sequence before reset DUT", false);

        /// <summary>
        /// Chooses between the offline reader and the component loaded from the custom reader DLL
        /// (see SelectedBerReader). Init and CleanUp act only on the custom choice.
        /// </summary>
        protected VFEnum<VFCPhyBerReaderE> m_BerReader = new VFEnum<VFCPhyBerReaderE>("MIPI BER Reader", VFCPhyBerReaderE.Offline_BER_Reader);

        /// <summary>
        /// Passed to Connect on the custom reader in Init. It is made editable only in the
        /// transmitter branch of Configure.
        /// </summary>
        protected VFString m_CustomBerReaderAddress = new VFString("Custom BER Reader Address", "");

        /// <summary>
        /// Holds 8 timing numbers in the order StoreDefaultTiming writes them. Configure restores
        /// them only when the count is exactly 8.
        /// </summary>
        private VFNumberArray1D m_SavedTimings = new VFNumberArray1D("Timings");

        /// <summary>
        /// Holds 17 level numbers in the order StoreDefaultLevels writes them. Configure restores
        /// them only when the count is exactly 17.
        /// </summary>
        private VFNumberArray1D m_SavedLevels = new VFNumberArray1D("Levels");

        /// <summary>
        /// The scope channel choices are turned into "CHAN1" to "CHAN4" strings by
        /// GetDvdChanStringFromEnum before they reach the scope framework.
        /// </summary>
        private VFEnum<VFScopeChannelE> m_DpChannel = new VFEnum<VFScopeChannelE>("Dp Channel", VFScopeChannelE.Channel_1);

        private VFEnum<VFScopeChannelE> m_DnChannel = new VFEnum<VFScopeChannelE>("Dn Channel", VFScopeChannelE.Channel_2);

        private VFEnum<VFScopeChannelE> m_ClkpChannel = new VFEnum<VFScopeChannelE>("Clkp Channel", VFScopeChannelE.Channel_3);

        private VFEnum<VFScopeChannelE> m_ClknChannel = new VFEnum<VFScopeChannelE>("Clkn Channel", VFScopeChannelE.Channel_4);

        /// <summary>
        /// Decides which clock channel fields are editable in transmitter mode and which clock
        /// channels InitDvdFramework sends.
        /// </summary>
        private VFEnum<ConnectionTypeE> m_ConnectionType = new VFEnum<ConnectionTypeE>("Clk Connection Type", ConnectionTypeE.Single_Ended);

        private VFEnum<VFScopeChannelE> m_ClkChannel = new VFEnum<VFScopeChannelE>("Clk Diff. Channel", VFScopeChannelE.Channel_3);

        private VFString m_TxSettingFile = new VFString("Scope Settings File", "");

        private VFBoolean m_TxManualLoadSwitching = new VFBoolean("Manual Load Switching", true);

        protected VFValue m_TReot = new VFValue("TReot", 0, UnitType.Time);
        /// <summary>
        /// The limit is kept between 0 and 1E-2, with 1E-6 as the default. OnCreate sets both value
        /// and default to the current value before it registers the property.
        /// </summary>
        protected VFValue m_BerLimit = new VFValue("BER Limit", 1E-6, 0, 1E-2, UnitType.BER);

        /// <summary>
        /// Calculated in OnCreate, recalculated in Configure, then overridden field by field from
        /// m_SavedTimings when that array holds 8 entries.
        /// </summary>
        private CPhyTimings m_DefaultTiming;
        /// <summary>
        /// Created once in OnCreate. Configure overwrites its fields in place from m_SavedLevels
        /// and never replaces the object.
        /// </summary>
        private CPhyLevels m_DefaultLevels;

        /// <summary>
        /// Sent to the scope framework only when the station's framework major version is above 2.
        /// </summary>
        private VFEnum<SwitchMatrixProbingMethodE> m_SwitchMatrixProbingMethod =
            new VFEnum<SwitchMatrixProbingMethodE>("Switch Matrix Data Lane Probing Method", SwitchMatrixProbingMethodE.SMA);

        private VFEnum<TriggerCheckE> m_TriggerCheck =
            new VFEnum<TriggerCheckE>("Trigger Check", TriggerCheckE.Enable);

        /// <summary>
        /// Holds 10 by default. InitDvdFramework sends it multiplied by 1000, so the default goes
        /// out as "10000".
        /// </summary>
        private VFValue m_TriggerTimeout =
            new VFValue("Trigger Timeout", 10, UnitType.Time);

        /// <summary>
        /// Created unconditionally in OnCreate, so this reader is present once creation has passed
        /// the base call.
        /// </summary>
        private CPhyOfflineBerReader m_OfflineBerReader;

        /// <summary>
        /// Stays null when the custom reader DLL is missing or fails to load. Init checks for that
        /// before connecting.
        /// </summary>
        private IBerReader m_CustomBerReader;

        /// <summary>
        /// Loaded only in plug-in mode and may stay null. SelectedBerReader returns it for the
        /// offline choice when the station runs in plug-in mode.
        /// </summary>
        private IBerReader m_PlugInOfflineBerReader;

        /// <summary>
        /// The escape-mode, continuous-mode, informative and ULPS flags are sent to the scope
        /// framework as "1.0" or "0.0". The continuous and informative flags also decide which TX
        /// subsets AddTxTests creates.
        /// </summary>
        private VFBoolean m_UseDataLpEscapeMode = new VFBoolean("Use Data LP Escape Mode", true);

        private VFBoolean m_UseClockLpEscapeMode = new VFBoolean("Use Clock LP Escape Mode", true);

        private VFBoolean m_UseContinuousDataMode = new VFBoolean("Use Continuous Data Mode", true);

        private VFBoolean m_UseContinuousClockMode = new VFBoolean("Use Continuous Clock Mode", true);

        private VFBoolean m_UseInformativeTestMode = new VFBoolean("Use Informative Test Mode", true);

        private VFBoolean m_UseClockULPSMode = new VFBoolean("Use Clock ULPS Mode", true);

        /// <summary>
        /// The TX subset fields are assigned by AddTxTests during a transmitter Configure. The
        /// public properties expose them so procedures can be added to them.
        /// </summary>
        private VFProcedureSubset m_HsDataProcedureSubset;

        private VFProcedureSubset m_HsClockProcedureSubset;

        private VFProcedureSubset m_GlobalOpClkProcedureSubset;

        private VFProcedureSubset m_DataClkProcedureSubset;

        /// <summary>
        /// Configure sets this to true, and the first InitDvdFramework afterwards clears it. As a
        /// result, the settings file is loaded or the framework is reset once per Configure, not on
        /// every Init.
        /// </summary>
        private Boolean m_FirstRun;

        public VFProcedureSubset LpDataProcedureSubset
        {
            get { return m_LpDataProcedureSubset; }
        }

        public VFProcedureSubset LpClkProcedureSubset
        {
            get { return m_LpClkProcedureSubset; }
        }

        public VFBoolean UseContinuousDataMode
        {
            get { return m_UseContinuousDataMode; }
            set { m_UseContinuousDataMode = value; }
        }

        public VFBoolean UseContinuousClockMode
        {
            get { return m_UseContinuousClockMode; }
            set { m_UseContinuousClockMode = value; }
        }

        public VFBoolean UseInformativeTestMode
        {
            get { return m_UseInformativeTestMode; }
            set { m_UseInformativeTestMode = value; }
        }

        public VFBoolean UseClockULPSMode
        {
            get { return m_UseClockULPSMode; }
            set { m_UseClockULPSMode = value; }
        }

        VFProcedureSubset m_LpDataProcedureSubset;

        VFProcedureSubset m_LpClkProcedureSubset;

        VFProcedureSubset m_InformativeTestProcedureSubset;

        VFProcedureSubset m_GlobalOpDataProcedureSubset;

        public VFProcedureSubset GlobalOpDataProcedureSubset
        {
            get { return m_GlobalOpDataProcedureSubset; }
        }

        public string CustomBerReaderAddress
        {
            get { return m_CustomBerReaderAddress.Value; }
            set { m_CustomBerReaderAddress.Value = value; }
        }

        public double TReot
        {
            get { return m_TReot.Value; }
            set { m_TReot.Value = value; }
        }

        public VFNumberArray1D SavedTimings
        {
            get { return m_SavedTimings; }
        }

        public VFNumberArray1D SavedLevels
        {
            get { return m_SavedLevels; }
        }

        public IBerReader CustomBerReader
        {
            get { return m_CustomBerReader; }
        }

        /// <summary>
        /// Resolves in two steps. For the offline choice it returns the plug-in reader in plug-in
        /// mode and the built-in offline reader otherwise. For any other choice it returns the
        /// custom reader. Either of the loaded readers may be null.
        /// </summary>
        public override IBerReader SelectedBerReader
        {
            get
            {
                if (m_BerReader.Value == VFCPhyBerReaderE.Offline_BER_Reader)
                {
                    if (Station.PlugInMode)
                    {
                        return m_PlugInOfflineBerReader;
                    }
                    else
                    {
                        return m_OfflineBerReader;
                    }
                }
                else
                {
                    return m_CustomBerReader;
                }
            }
        }

        public CPhyOfflineBerReader OfflineBerReader
        {
            get { return m_OfflineBerReader; }
        }

        public VFEnum<VFCPhyBerReaderE> BerReader
        {
            get { return m_BerReader; }
            set { m_BerReader = value; }
        }

        /// <summary>
        /// Reads the loaded property value directly. The channel loop in Configure uses it as the
        /// inclusive upper bound, starting from 1.
        /// </summary>
        public int NumberOfChannels
        {
            get { return m_NumberOfChannels.Value; }
        }

        public VFProcedureSubset DataClkProcedureSubset
        {
            get { return m_DataClkProcedureSubset; }
        }

        public VFProcedureSubset GlobalOpClkProcedureSubset
        {
            get { return m_GlobalOpClkProcedureSubset; }
        }

        public VFProcedureSubset HsClockProcedureSubset
        {
            get { return m_HsClockProcedureSubset; }
        }

        public VFProcedureSubset HsDataProcedureSubset
        {
            get { return m_HsDataProcedureSubset; }
        }

        public bool DeskewValid
        {
            get { return m_DeskewValid.Value; }
            set { m_DeskewValid.Value = value; }
        }

        public bool ManualDeskew
        {
            get { return m_ManualDeskew.Value; }
            set { m_ManualDeskew.Value = value; }
        }

        public bool TriggeredStart
        {
            get { return m_TriggeredStart.Value; }
            set { m_TriggeredStart.Value = value; }
        }

        public VFEnum<VFScopeChannelE> DpChannel
        {
            get { return m_DpChannel; }
            set { m_DpChannel = value; }
        }

        public VFEnum<VFScopeChannelE> DnChannel
        {
            get { return m_DnChannel; }
            set { m_DnChannel = value; }
        }

        public VFEnum<VFScopeChannelE> ClkpChannel
        {
            get { return m_ClkpChannel; }
            set { m_ClkpChannel = value; }
        }

        public VFEnum<VFScopeChannelE> ClknChannel
        {
            get { return m_ClknChannel; }
            set { m_ClknChannel = value; }
        }

        public VFEnum<VFScopeChannelE> ClkChannel
        {
            get { return m_ClkChannel; }
            set { m_ClkChannel = value; }
        }

        public VFEnum<ConnectionTypeE> ConnectionType
        {
            get { return m_ConnectionType; }
            set { m_ConnectionType = value; }
        }

        public VFBoolean ManualLoadSwitching
        {
            get { return m_TxManualLoadSwitching; }
            set { m_TxManualLoadSwitching = value; }
        }

        public VFString ScopeSettingsFile
        {
            get { return m_TxSettingFile; }
            set { m_TxSettingFile = value; }
        }

        /// <summary>
        /// Reads and writes the hardware-setting flag. Note that Configure sets it to true no
        /// matter what was written here.
        /// </summary>
        public bool InitHWSetting
        {
            get
            {
                return m_InitParBertSetting.Value;
            }
            set
            {
                m_InitParBertSetting.Value = value;
            }
        }

        public bool DemoMode
        {
            get
            {
                return m_DemoMode.Value;
            }
            set
            {
                m_DemoMode.Value = value;
            }
        }

        public VFValue LpFrequency
        {
            get { return m_LpFrequency; }
        }
        public VFValueArray1D HsFrequencies
        {
            get { return m_HsFrequencies; }
        }

        public CPhyTimings DefaultTiming
        {
            get { return m_DefaultTiming; }
            set { m_DefaultTiming = value; }
        }
        public CPhyLevels DefaultLevels
        {
            get { return m_DefaultLevels; }
            set { m_DefaultLevels = value; }
        }

        /// <summary>
        /// Stores DefaultTiming in the "Timings" array in the order Configure restores it, so the
        /// next Configure and a saved configuration keep it.
        /// </summary>
        public void StoreDefaultTiming()
        {
            // A fresh array is filled and only its Value is copied into the registered "Timings"
            // property. The object registered in OnCreate therefore stays in place, and only its
            // contents change. The key must already be registered, so this runs only after
            // OnCreate's registrations.
            VFNumberArray1D timings = new VFNumberArray1D("Timings");
            timings.Add(DefaultTiming.T_3Prepare);
            timings.Add(DefaultTiming.T_3Post);
            timings.Add(DefaultTiming.T_HsExit);
            timings.Add(DefaultTiming.T_Sync);
            timings.Add(DefaultTiming.T_3PreBegin);
            timings.Add(DefaultTiming.T_3PreEnd);
            timings.Add(DefaultTiming.T_Request);
            // This is the eighth entry. Configure's restore depends on both the count of 8 and
            // this exact order, so adding or moving an entry means changing both places.
            timings.Add(DefaultTiming.T_Trtf);
            ((VFNumberArray1D)ProductInfo.ProductProperties["Timings"]).Value = timings.Value;
        }
        /// <summary>
        /// Stores DefaultLevels in the "Levels" array in the order Configure restores it.
        /// </summary>
        public void StoreDefaultLevels()
        {
            // Builds the same way as StoreDefaultTiming: the values are gathered in a temporary
            // array and copied into the registered "Levels" property. That object remains
            // m_SavedLevels.
            VFNumberArray1D levels = new VFNumberArray1D("Levels");
            levels.Add(DefaultLevels.V_AHigh);
            levels.Add(DefaultLevels.V_AMid);
            levels.Add(DefaultLevels.V_ALow);
            levels.Add(DefaultLevels.V_BHigh);
            levels.Add(DefaultLevels.V_BMid);
            levels.Add(DefaultLevels.V_BLow);
            levels.Add(DefaultLevels.V_CHigh);
            levels.Add(DefaultLevels.V_CMid);
            levels.Add(DefaultLevels.V_CLow);
            // After nine HS levels (high, mid and low for lines A, B and C) come six LP high/low
            // levels and two resistor values, 17 entries in all. Configure reads them back in this
            // order by index 0 to 16.
            levels.Add(DefaultLevels.V_LPHighA);
            levels.Add(DefaultLevels.V_LPLowA);
            levels.Add(DefaultLevels.V_LPHighB);
            levels.Add(DefaultLevels.V_LPLowB);
            levels.Add(DefaultLevels.V_LPHighC);
            levels.Add(DefaultLevels.V_LPLowC);
            levels.Add(DefaultLevels.HSTermResistor);
            levels.Add(DefaultLevels.LPTermResistor);
            ((VFNumberArray1D)ProductInfo.ProductProperties["Levels"]).Value = levels.Value;
        }

        public VFString HsPatternFile
        {
            get { return m_ComplianceHsPatternFile; }
        }

        public VFString LpPatternFile
        {
            get { return m_ComplianceLpPatternFile; }
        }

        public VFString HsSequenceFile
        {
            get { return m_HsSequenceLoopFile; }
        }

        public VFString LpSequenceFile
        {
            get { return m_LpSequenceLoopFile; }
        }

        public VFString HsSequenceProgSeqFile
        {
            get { return m_HsSequenceProgSeqFile; }
        }

        public VFString UlpSequenceFile
        {
            get { return m_UlpSequenceFile; }
        }

        public VFString BehavioralSequenceFile
        {
            get { return m_BehavioralSequenceFile; }
        }

        public VFBoolean LsbFirst
        {
            get { return m_LsbFirst; }
        }

        public VFBoolean ReInitSequenceAfterReset
        {
            get { return m_ReInitSequenceAfterReset; }
        }

        public VFBoolean ReInitSequenceBeforeReset
        {
            get { return m_ReInitSequenceBeforeReset; }
        }

        public VFString HSSyncWord
        {
            get { return m_HSSyncWord; }
        }

        public VFString HSPost
        {
            get { return m_HSPost; }
        }

        public VFString HSPre
        {
            get { return m_HSPre; }
        }

        public VFString HSPreEnd
        {
            get { return m_HSPreEnd; }
        }

        public double BerLimit
        {
            get { return m_BerLimit.Value; }
            set { m_BerLimit.Value = value; }
        }

        public string SpecVersion
        {
            get { return m_SpecVersion.Value; }
        }

        /// <summary>
        /// Only passes the product name to the base. All setup happens in OnCreate and Configure.
        /// </summary>
        public CPhyProduct()
            : base("CPhy")
        {
        }

        /// <summary>
        /// Combines the major and minor numbers, the build time reported by GetBuildDateTime, and
        /// the build type string concatenated with the custom version string.
        /// </summary>
        public override VFVersion GetVersion()
        {
            return new VFVersion(CPhyValiFrameVersion.Major, CPhyValiFrameVersion.Minor, GetBuildDateTime(),
                                 CPhyValiFrameVersion.BuildType + CPhyValiFrameVersion.CustomVersion);
        }

        public Boolean ExpertMode
        {
            get { return ProductInfo.ExpertMode; }
        }

        /// <summary>
        /// Returns false only when base.OnCreate fails. Later problems, such as a custom reader
        /// load error, are reported but still end in true.
        /// </summary>
        public override Boolean OnCreate()
        {
            Log(VFLogSeverityTypeE.Internal, "CPhyProduct.OnCreate()");

            if (!base.OnCreate())
            {
                return false;
            }

            // Categories are set before the properties are added, so they are already in place
            // when the lists are filled.
            CategorizeProperties();

            Properties.Add(m_CustomBerReaderAddress);
            Properties.Add(m_BerReader);

            // When compliance mode is on, expert mode is switched off here, before the properties
            // are loaded.
            if (m_ComplianceMode.Value)
            {
                ProductInfo.ExpertMode = false;
            }

            // Each property is keyed by its own Name. ProductInfo.Load below restores values under
            // these keys, and StoreDefaultTiming and StoreDefaultLevels look up "Timings" and
            // "Levels" the same way.
            ProductInfo.ProductProperties.Add(m_ProductType.Name, m_ProductType);
            ProductInfo.ProductProperties.Add(m_SpecVersion.Name, m_SpecVersion);
            ProductInfo.ProductProperties.Add(m_LsbFirst.Name, m_LsbFirst);
            ProductInfo.ProductProperties.Add(m_HSSyncWord.Name, m_HSSyncWord);
            ProductInfo.ProductProperties.Add(m_ReInitSequenceAfterReset.Name, m_ReInitSequenceAfterReset);
            ProductInfo.ProductProperties.Add(m_ReInitSequenceBeforeReset.Name, m_ReInitSequenceBeforeReset);
            ProductInfo.ProductProperties.Add(m_HSPost.Name, m_HSPost);
            ProductInfo.ProductProperties.Add(m_HSPre.Name, m_HSPre);
            ProductInfo.ProductProperties.Add(m_HSPreEnd.Name, m_HSPreEnd);

            ProductInfo.ProductProperties.Add(m_HsSequenceLoopFile.Name, m_HsSequenceLoopFile);
            ProductInfo.ProductProperties.Add(m_LpSequenceLoopFile.Name, m_LpSequenceLoopFile);
            ProductInfo.ProductProperties.Add(m_HsSequenceProgSeqFile.Name, m_HsSequenceProgSeqFile);
            ProductInfo.ProductProperties.Add(m_BehavioralSequenceFile.Name, m_BehavioralSequenceFile);
            ProductInfo.ProductProperties.Add(m_ComplianceHsPatternFile.Name, m_ComplianceHsPatternFile);
            ProductInfo.ProductProperties.Add(m_ComplianceLpPatternFile.Name, m_ComplianceLpPatternFile);
            ProductInfo.ProductProperties.Add(m_NumberOfChannels.Name, m_NumberOfChannels);
            ProductInfo.ProductProperties.Add(m_SavedTimings.Name, m_SavedTimings);
            ProductInfo.ProductProperties.Add(m_SavedLevels.Name, m_SavedLevels);
            ProductInfo.ProductProperties.Add(m_ManualDeskew.Name, m_ManualDeskew);
            ProductInfo.ProductProperties.Add(m_TriggeredStart.Name, m_TriggeredStart);
            ProductInfo.ProductProperties.Add(m_DpChannel.Name, m_DpChannel);
            ProductInfo.ProductProperties.Add(m_DnChannel.Name, m_DnChannel);
            ProductInfo.ProductProperties.Add(m_ClkpChannel.Name, m_ClkpChannel);
            ProductInfo.ProductProperties.Add(m_ClknChannel.Name, m_ClknChannel);
            ProductInfo.ProductProperties.Add(m_ConnectionType.Name, m_ConnectionType);
            ProductInfo.ProductProperties.Add(m_ClkChannel.Name, m_ClkChannel);
            // These properties go into the product's Properties list and not into
            // ProductInfo.ProductProperties. CleanUp saves this list.
            Properties.Add(m_LpFrequency);
            Properties.Add(m_HsFrequencies);
            m_BerLimit.SetValueAndDefault(BerLimit);
            Properties.Add(m_BerLimit);
            Properties.Add(m_TxSettingFile);

            Log(VFLogSeverityTypeE.Internal, "Properties added");

            // Loading has to follow all registrations, because only properties registered
            // beforehand receive stored values.
            ProductInfo.Load();

            // After loading, index 0 of the HS frequency array is guaranteed to exist. The timing
            // calculation below and the code in Configure and InitDvdFramework index it directly.
            if (m_HsFrequencies.Count == 0)
            {
                m_HsFrequencies.Add(2.5E9);
            }

            // The default timing is derived from the first HS frequency and the LP frequency. With
            // an empty loaded array this is CalculateDefaultTimings(2.5E9, LP frequency).
            m_DefaultTiming = CPhyFrameGenerator.CalculateDefaultTimings(m_HsFrequencies.Value[0], m_LpFrequency.Value);
            m_DefaultLevels = new CPhyLevels();
            // Thirteen fixed values are passed to SetLevels. This class does not define which
            // argument maps to which level field.
            m_DefaultLevels.SetLevels(1.2d, 0d, 0.3d, 0.2d, 0.1d, 0.3d, 0.2d, 0.1d, 0.3d, 0.2d, 0.1d, 50, 1E6);

            /****** Create named parameter arrays here, not in the config dialog ***********/
            StoreDefaultTiming();
            // Both store calls run after ProductInfo.Load, so the Timings and Levels arrays just
            // loaded are replaced with the defaults computed above.
            StoreDefaultLevels();

            // The offline reader is built outside the try block. A failure in one of the DLL
            // loaders therefore cannot leave it unset.
            m_OfflineBerReader = new CPhyOfflineBerReader();
            try
            {
                // The plug-in reader is loaded first. If it throws, the custom reader load on the
                // next line is skipped, because both share one try block.
                if (Station.PlugInMode)
                {
                    LoadPlugInOfflineBerReader();
                }

                // When both readers implement loop control, this call runs second, and its
                // parameter array replaces the plug-in's in Station.UserParameter.
                LoadCustomBerReader();
            }
            catch (Exception e)
            {
                // The VFAutomationException raised by either loader for a wrong interface ends up
                // here. A modal error box is shown and OnCreate continues.
                MessageBox.Show("Can not load CPhyCustomBerReader! Additional Information: " + e.Message, "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            ((CPhyStation)Station).CalData.CalTablesSubDirectory = "CPhy";

            return true;
        }

        /// <summary>
        /// Assigns category labels to the global settings, the sequence settings and the saved
        /// level and timing arrays. The other properties keep whatever category they already have.
        /// </summary>
        private void CategorizeProperties()
        {
            m_SpecVersion.Category = "Global";
            m_BerReader.Category = "Global";
            m_BerLimit.Category = "Global";
            m_CustomBerReaderAddress.Category = "Global";
            m_LpFrequency.Category = "Global";
            m_HsFrequencies.Category = "Global";
            m_ManualDeskew.Category = "Global";
            m_TriggeredStart.Category = "Global";

            m_HSSyncWord.Category = "Sequences";
            m_HSPost.Category = "Sequences";
            m_HSPre.Category = "Sequences";
            m_HSPreEnd.Category = "Sequences";
            m_HsSequenceLoopFile.Category = "Sequences";
            m_LpSequenceLoopFile.Category = "Sequences";
            m_HsSequenceProgSeqFile.Category = "Sequences";
            m_ReInitSequenceAfterReset.Category = "Sequences";
            m_ReInitSequenceBeforeReset.Category = "Sequences";
            m_BehavioralSequenceFile.Category = "Sequences";

            m_SavedLevels.Category = "Levels";
            m_SavedTimings.Category = "Timings";
        }

        /// <summary>
        /// Loads the optional custom reader component from the same folder as this assembly. A
        /// missing DLL is skipped silently, a loader failure is logged at Info level, and a
        /// component that is not a reader raises VFAutomationException. When the loaded reader also
        /// implements loop control, its parameters become the station's user parameters.
        /// </summary>
        private void LoadCustomBerReader()
        {
            VFComponentLoader cloader = new VFComponentLoader();
            VFComponent ccomponent = null;

            // Find the directory of this assembly
            String SearchDir = typeof(CPhyProduct).Assembly.Location;
            // The path is cut just after the last backslash to get the folder with a trailing
            // separator. For example, a location ending in "\bin\X.dll" becomes one ending in
            // "\bin\".
            SearchDir = SearchDir.Substring(0, SearchDir.LastIndexOf("\\") + 1);

            // Load the dll if it exists
            if (System.IO.File.Exists(SearchDir + "CPhyCustomBerReader.dll"))
            {
                // The existence check uses the assembly's folder, but Load receives only the file
                // name. Which folder Load searches is decided by VFComponentLoader.
                if (!cloader.Load("CPhyCustomBerReader.dll", out ccomponent))
                {
                    Log(VFLogSeverityTypeE.Info, "CustomBerReader could not be loaded. Check the custom BER reader dll.");
                    return;
                }
                try
                {
                    IVFComponentClass cobject;
                    // The direct cast on the next line throws InvalidCastException when the
                    // instance does not implement IBerReader, and that exception is turned into
                    // VFAutomationException below.
                    ccomponent.CreateInstance(out cobject);
                    m_CustomBerReader = (IBerReader)cobject;
                    // A null instance passes the cast, so it is turned into an
                    // InvalidCastException by hand. It then follows the same reporting path as a
                    // wrong type.
                    if (m_CustomBerReader == null)
                    {
                        throw new InvalidCastException("Can't load custom Ber Reader");
                    }
                    Log(VFLogSeverityTypeE.Internal, "CustomBerReader loaded.");
                    if (m_CustomBerReader is IVFLoopControl)
                    {
                        IVFLoopControl custom = m_CustomBerReader as IVFLoopControl;
                        List<VFString> userParameters = new List<VFString>();
                        string[] parameterList = custom.GetParameterList();
                        string[] parameterValues = custom.GetParameterValues();

                        // Names and values are paired by index, and names without a matching value
                        // are dropped. For example, 3 names and 2 values give 2 user parameters,
                        // while extra values are ignored.
                        for (int i = 0; i < parameterList.Length; i++)
                        {
                            if (parameterValues.Length > i)
                            {
                                VFString userParameter = new VFString(parameterList[i], parameterValues[i]);
                                userParameters.Add(userParameter);
                            }
                        }
                        // This replaces the station's whole user-parameter array instead of
                        // appending to it.
                        Station.UserParameter = userParameters.ToArray();
                    }
                }
                catch (InvalidCastException)
                {
                    // Only InvalidCastException is rethrown as a framework exception. Other
                    // exceptions from CreateInstance or the parameter calls propagate unchanged to
                    // OnCreate's catch.
                    throw new VFAutomationException("Could not cast CPhyCustomBerReader to IBerReader interface! Your dll seems to be wrong!");
                }
            }
        }
        /// <summary>
        /// Follows the same steps as LoadCustomBerReader for the plug-in offline reader DLL: check
        /// the file, load, create, cast, then optionally publish loop-control parameters. OnCreate
        /// calls it only in plug-in mode.
        /// </summary>
        private void LoadPlugInOfflineBerReader()
        {
            VFComponentLoader cloader = new VFComponentLoader();
            VFComponent ccomponent = null;

            // Find the directory of this assembly
            String SearchDir = typeof(CPhyProduct).Assembly.Location;
            SearchDir = SearchDir.Substring(0, SearchDir.LastIndexOf("\\") + 1);

            // Load the dll if it exists
            if (System.IO.File.Exists(SearchDir + "PlugInOfflineBerReader.dll"))
            {
                if (!cloader.Load("PlugInOfflineBerReader.dll", out ccomponent))
                {
                    Log(VFLogSeverityTypeE.Info, "PlugInOfflineBerReader could not be loaded. Check the custom BER reader dll.");
                    return;
                }
                try
                {
                    IVFComponentClass cobject;
                    ccomponent.CreateInstance(out cobject);
                    // The result is what SelectedBerReader returns for the offline choice in
                    // plug-in mode. If the DLL is absent, it stays null.
                    m_PlugInOfflineBerReader = (IBerReader)cobject;
                    if (m_PlugInOfflineBerReader == null)
                    {
                        throw new InvalidCastException("Can't load PlugIn Offilne BER Reader");
                    }
                    Log(VFLogSeverityTypeE.Internal, "m_PlugInOfflineBerReader loaded.");
                    if (m_PlugInOfflineBerReader is IVFLoopControl)
                    {
                        IVFLoopControl custom = m_PlugInOfflineBerReader as IVFLoopControl;
                        List<VFString> userParameters = new List<VFString>();
                        string[] parameterList = custom.GetParameterList();
                        string[] parameterValues = custom.GetParameterValues();

                        for (int i = 0; i < parameterList.Length; i++)
                        {
                            if (parameterValues.Length > i)
                            {
                                VFString userParameter = new VFString(parameterList[i], parameterValues[i]);
                                userParameters.Add(userParameter);
                            }
                        }
                        // Overwrites Station.UserParameter. If the custom reader later publishes
                        // its own parameters, these are replaced.
                        Station.UserParameter = userParameters.ToArray();
                    }
                }
                catch (InvalidCastException)
                {
                    throw new VFAutomationException("Could not cast m_PlugInOfflineBerReader to IBerReader interface! Your dll seems to be wrong!");
                }
            }
        }

        /// <summary>
        /// Asks the station's frame generator to generate its default setting. Configure calls this
        /// for both product types, before the procedure tree is rebuilt.
        /// </summary>
        private void GenerateAWGSetting()
        {
            CPhyFrameGenerator instrument = ((CPhyStation)Station).CPhyFrameGenerator;

            instrument.GenerateDefaultAwgSetting();
        }

        /// <summary>
        /// Adds nothing to the base pre-initialisation and returns its result.
        /// </summary>
        public override Boolean PreInit()
        {
            if (!base.PreInit())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prepares the instruments by product type before base.Init runs, then connects the custom
        /// reader when it is selected. It returns false if the base fails or if the custom reader
        /// was selected but never loaded.
        /// </summary>
        protected override Boolean Init()
        {
            // Only the exact string "Transmitter" takes the scope-framework path. Every other
            // product type resets and reprograms the signal generator.
            if (m_ProductType.Value == "Transmitter")
            {
                InitDvdFramework();
            }
            else
            {
                InitSignalGenerators();
            }

            if (!base.Init())
            {
                return false;
            }
            
            // Only the custom reader needs an address. The offline readers are used without a
            // Connect call here.
            if (BerReader.Value == VFCPhyBerReaderE.Custom_BER_Reader)
            {
                Log(VFLogSeverityTypeE.Internal, "Pass Custom Ber Reader Address.");
                IBerReader ber = SelectedBerReader;
                // The null test covers a missing DLL and a load failure in OnCreate, which leave
                // the custom reader unset. Init logs a critical message and returns false instead
                // of calling Connect on null.
                if (ber == null)
                {
                    Log(VFLogSeverityTypeE.Critical, "Custom BER reader was not loaded properly, but selected. Check the Custom BER Reader dll.");
                    return false;
                }
                SelectedBerReader.Connect(m_CustomBerReaderAddress.Value);
                Log(VFLogSeverityTypeE.Internal, "Passed Custom Ber Reader Address.");
            }

            return true;
        }
        /// <summary>
        /// Stops the frame generator, waits 1000 ms, resets it and regenerates its default setting.
        /// Derived classes can override it to change receiver-side instrument setup.
        /// </summary>
        protected virtual void InitSignalGenerators()
        {
            CPhyFrameGenerator awg = ((CPhyStation)Station).CPhyFrameGenerator;
            awg.Stop();
            Thread.Sleep(1000);
            awg.Reset();

            awg.GenerateDefaultAwgSetting();
        }

        /// <summary>
        /// Disconnects the custom reader before the properties are saved and the base cleans up. It
        /// returns false only when base.CleanUp fails.
        /// </summary>
        protected override Boolean CleanUp(Boolean sequenceComplete)
        {
            // Mirrors Init: only the custom reader was connected, so only it is disconnected, and
            // only when it loaded.
            if (BerReader.Value == VFCPhyBerReaderE.Custom_BER_Reader)
            {
                if (SelectedBerReader != null)
                {
                    SelectedBerReader.Disconnect();
                }
            }

            // Save properties
            Properties.Save();

            // The properties are already saved at this point, so a failing base cleanup still
            // keeps the property values.
            if (!base.CleanUp(sequenceComplete))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the whole product configuration in a fixed order. It loads the specs, computes
        /// and restores timings and levels, lets the base configure, builds the channel list and
        /// generator setting, and then rebuilds the procedure tree for the product type. Any failed
        /// AddProcedure, or a missing receiver license, returns false with the tree only partly
        /// built.
        /// </summary>
        public override Boolean Configure()
        {
            // The dialog is created only once and reused on later calls. Turning the dialog off
            // drops the reference, so turning it back on creates a new one.
            if (ShowConfigDialog)
            {
                // generate configure dialog!
                if (ConfigDialog == null)
                {
                    ConfigDialog = new ConfigureDialog(this);
                }
            }
            else  // User does not want to see a configure dialog
            {
                ConfigDialog = null;
            }
            
            // Clearing the deskew flag and the active connection makes the next run start from a
            // disconnected, undeskewed state.
            m_InitParBertSetting.Value = true;

            ((SerialBusStation)Station).SetActiveConnection("Not Connected");

            m_DeskewValid.Value = false;

            // Specs are reloaded before the procedures are built. For a transmitter, LoadSpec
            // changes nothing.
            LoadSpec(m_SpecVersion.ToString());

            // The timing is recomputed from the current frequencies. The restore below then
            // overwrites its fields with the saved values.
            m_DefaultTiming = CalculateDefaultTiming(m_HsFrequencies.Value[0], m_LpFrequency.Value);

            try
            {
                // A count of exactly 8 is required, matching StoreDefaultTiming's layout. Any
                // other count keeps the computed defaults.
                if (m_SavedTimings != null && m_SavedTimings.Count == 8)
                {
                    m_DefaultTiming.T_3Prepare = double.Parse(m_SavedTimings.Value[0].ToString());
                    // Entries 1, 3, 4 and 5 go through int.Parse, so a stored text with a decimal
                    // part throws. The catch logs a warning, but fields assigned before the
                    // failing entry keep their restored values.
                    m_DefaultTiming.T_3Post = int.Parse(m_SavedTimings.Value[1].ToString());
                    m_DefaultTiming.T_HsExit = double.Parse(m_SavedTimings.Value[2].ToString());
                    m_DefaultTiming.T_Sync = int.Parse(m_SavedTimings.Value[3].ToString());
                    m_DefaultTiming.T_3PreBegin = int.Parse(m_SavedTimings.Value[4].ToString());
                    m_DefaultTiming.T_3PreEnd = int.Parse(m_SavedTimings.Value[5].ToString());
                    m_DefaultTiming.T_Request = double.Parse(m_SavedTimings.Value[6].ToString());
                    m_DefaultTiming.T_Trtf = double.Parse(m_SavedTimings.Value[7].ToString());
                }
            }
            catch (Exception) { Log(VFLogSeverityTypeE.Warning, "Can't restore timings from configuration file"); }

            try
            {
                // Restores all 17 level fields in StoreDefaultLevels' order when the saved array
                // has exactly that many entries. A parse failure is caught in the same way,
                // leaving the earlier fields already overwritten.
                if (m_SavedLevels != null && m_SavedLevels.Count == 17)
                {
                    m_DefaultLevels.V_AHigh = double.Parse(m_SavedLevels.Value[0].ToString());
                    m_DefaultLevels.V_AMid = double.Parse(m_SavedLevels.Value[1].ToString());
                    m_DefaultLevels.V_ALow = double.Parse(m_SavedLevels.Value[2].ToString());
                    m_DefaultLevels.V_BHigh = double.Parse(m_SavedLevels.Value[3].ToString());
                    m_DefaultLevels.V_BMid = double.Parse(m_SavedLevels.Value[4].ToString());
                    m_DefaultLevels.V_BLow = double.Parse(m_SavedLevels.Value[5].ToString());
                    m_DefaultLevels.V_CHigh = double.Parse(m_SavedLevels.Value[6].ToString());
                    m_DefaultLevels.V_CMid = double.Parse(m_SavedLevels.Value[7].ToString());
                    m_DefaultLevels.V_CLow = double.Parse(m_SavedLevels.Value[8].ToString());
                    m_DefaultLevels.V_LPHighA = double.Parse(m_SavedLevels.Value[9].ToString());
                    m_DefaultLevels.V_LPLowA = double.Parse(m_SavedLevels.Value[10].ToString());
                    m_DefaultLevels.V_LPHighB = double.Parse(m_SavedLevels.Value[11].ToString());
                    m_DefaultLevels.V_LPLowB = double.Parse(m_SavedLevels.Value[12].ToString());
                    m_DefaultLevels.V_LPHighC = double.Parse(m_SavedLevels.Value[13].ToString());
                    m_DefaultLevels.V_LPLowC = double.Parse(m_SavedLevels.Value[14].ToString());
                    m_DefaultLevels.HSTermResistor = double.Parse(m_SavedLevels.Value[15].ToString());
                    m_DefaultLevels.LPTermResistor = double.Parse(m_SavedLevels.Value[16].ToString());
                }
            }
            catch (Exception) { Log(VFLogSeverityTypeE.Warning, "Can't restore levels from configuration file"); }

            // The base configuration runs after the timings and levels are restored, and before
            // the frequencies are copied into the timing object.
            if (!base.Configure())
            {
                return false;
            }

            // Copies both frequencies into the timing object. In receiver mode, SetTimings then
            // passes that object to the frame generator.
            m_DefaultTiming.HsFrequency = m_HsFrequencies.Value[0];
            m_DefaultTiming.LpFrequency = m_LpFrequency.Value;

            // Channel values run from 1 to N. For example, N = 2 gives enum values 1 and 2. The ID
            // arithmetic below adds this value to each base ID.
            m_ChannelList = new List<CPhyChannelE>(m_NumberOfChannels.Value);
            for (int i = 1; i <= NumberOfChannels; i++)
            {
                m_ChannelList.Add((CPhyChannelE)i);
            }

            GenerateAWGSetting();

            // The old procedure tree is cleared first, so each Configure produces a single set
            // named after the spec version.
            ClearProcedureSets();

            VFProcedureSubset procedureSet = AddProcedureSet(m_SpecVersion.ToString());

            if (m_ProductType.Value == "Receiver")
            {
                // The license check runs only with a real, connected instrument system. In plug-in
                // mode or when it is disconnected, the check is skipped.
                if (!Station.PlugInMode && ((CPhyStation)Station).M8000System.Connected)
                {
                    string[] licenseNames = ((CPhyStation)Station).GetInstalledLicenses();
                    String licenses = String.Join(", ", licenseNames);
                    // The installed license names are joined with commas, and the check passes if
                    // any of the four codes appears anywhere in that text. On failure it returns
                    // false after the top procedure set was already added, empty.
                    if (!(licenses.Contains("DEM") || licenses.Contains("CTA") || licenses.Contains("CDA") || licenses.Contains("CNA")))
                    {
                        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "No License installed for MIPI C-Phy Rx Tests.");
                        return false;
                    }
                }

                // In receiver mode, the trigger, channel and probing fields are made editable. The
                // BER and frequency fields are not changed in this branch.
                m_TriggerCheck.Visibility = VFVisibilityE.Editable;
                m_TriggerTimeout.Visibility = VFVisibilityE.Editable;

                m_DpChannel.Visibility = VFVisibilityE.Editable;
                m_DnChannel.Visibility = VFVisibilityE.Editable;
                m_ConnectionType.Visibility = VFVisibilityE.Editable;
                m_ClkChannel.Visibility = VFVisibilityE.Editable;
                m_ClkpChannel.Visibility = VFVisibilityE.Editable;
                m_ClknChannel.Visibility = VFVisibilityE.Editable;

                m_SwitchMatrixProbingMethod.Visibility = VFVisibilityE.Editable;
                try
                {
                    // The calibration folder is the "Calibrations" directory plus "CPhy". The
                    // generator gets the channel count and the timing object before it loads
                    // calibration data from there.
                    string calibrationPath = Path.Combine(VFDirectories.GetDirectory("Calibrations"), "CPhy");

                    ((CPhyStation)Station).CPhyFrameGenerator.SetChannels(m_NumberOfChannels.Value);
                    ((CPhyStation)Station).CPhyFrameGenerator.SetTimings(m_DefaultTiming);
                    ((CPhyStation)Station).CPhyFrameGenerator.LoadCalibrationData(calibrationPath);
                }
                catch (Exception e)
                {
                    // A generator failure is logged as critical but does not stop Configure, so
                    // the procedure tree is still built.
                    Log(VFLogSeverityTypeE.Critical, "Could not configure Pattern Generator! Error: " + e.Message);
                }

                #region Calibration procedures
                VFProcedureSubset calibrationSet = procedureSet.AddProcedureSubset("Calibration");
                foreach (CPhyChannelE channel in m_ChannelList)
                {
                    // Each calibration ID is a base number plus the channel value. For channel
                    // value 1, the six LP level calibrations get 5110001, 5110006, 5110011,
                    // 5110016, 5110021 and 5110026. The steps of 5 keep these distinct for up to
                    // five channels.
                    int i = (int)channel;

                    if (!calibrationSet.AddProcedure(new LpLevelsCalibration(5110000 + i, channel, "High", "A")))
                    {
                        return false;
                    }
                    if (!calibrationSet.AddProcedure(new LpLevelsCalibration(5110005 + i, channel, "Low", "A")))
                    {
                        return false;
                    }

                    if (!calibrationSet.AddProcedure(new LpLevelsCalibration(5110010 + i, channel, "High", "B")))
                    {
                        return false;
                    }
                    if (!calibrationSet.AddProcedure(new LpLevelsCalibration(5110015 + i, channel, "Low", "B")))
                    {
                        return false;
                    }

                    if (!calibrationSet.AddProcedure(new LpLevelsCalibration(5110020 + i, channel, "High", "C")))
                    {
                        return false;
                    }
                    if (!calibrationSet.AddProcedure(new LpLevelsCalibration(5110025 + i, channel, "Low", "C")))
                    {
                        return false;
                    }

                    // The line calibrations are added only on the loop pass for Channel_0, so they
                    // are not repeated for every channel.
                    if (channel == CPhyChannelE.Channel_0)
                    {
                        if (!calibrationSet.AddProcedure(new ESpikeCalibration(5110080, CPhyLineE.A)))
                        {
                            return false;
                        }
                        if (!calibrationSet.AddProcedure(new ESpikeCalibration(5110082, CPhyLineE.B)))
                        {
                            return false;
                        }
                        if (!calibrationSet.AddProcedure(new ESpikeCalibration(5110084, CPhyLineE.C)))
                        {
                            return false;
                        }
                    }

                    // HS level calibrations are added once per line and per channel. For example,
                    // channel value 2 gives 5110042, 5110047 and 5110052.
                    if (!calibrationSet.AddProcedure(new HsLevelsCalibration(5110040 + i, channel, "A")))
                    {
                        return false;
                    }
                    if (!calibrationSet.AddProcedure(new HsLevelsCalibration(5110045 + i, channel, "B")))
                    {
                        return false;
                    }
                    if (!calibrationSet.AddProcedure(new HsLevelsCalibration(5110050 + i, channel, "C")))
                    {
                        return false;
                    }

                    // Jitter and eye-opening calibrations also run only on the Channel_0 pass, and
                    // they are tied to the first HS frequency.
                    if (channel == CPhyChannelE.Channel_0)
                    {
                        if (!calibrationSet.AddProcedure(new JitterCalibration(5110091, channel, HsFrequencies.Value[0], "TRTF")))
                        {
                            return false;
                        }
                        if (!calibrationSet.AddProcedure(new JitterCalibration(5110092, channel, HsFrequencies.Value[0], "ISI")))
                        {
                            return false;
                        }
                        if (!calibrationSet.AddProcedure(new JitterCalibration(5110093, channel, HsFrequencies.Value[0], "SJ")))
                        {
                            return false;
                        }
                        if (!calibrationSet.AddProcedure(new JitterCalibration(5110094, channel, HsFrequencies.Value[0], "DCD")))
                        {
                            return false;
                        }
                        if (!calibrationSet.AddProcedure(new EyeOpeningCalibration(5110099, channel, HsFrequencies.Value[0])))
                        {
                            return false;
                        }
                    }
                }
                #endregion

                // ---------------------- HS Tests -----------------------
                #region HS Tests Procedures
                VFProcedureSubset hsTestsSet = procedureSet.AddProcedureSubset("HS Tests");
                // HS tests use fixed IDs on Channel_0 only and are not repeated per channel.
                if (!hsTestsSet.AddProcedure(new HsVcmrxToleranceProcedure(5100100, CPhyChannelE.Channel_0)))
                {
                    return false;
                }

                if (!hsTestsSet.AddProcedure(new HsVidthSensitivityProcedure(5100110, CPhyChannelE.Channel_0)))
                {
                    return false;
                }

                if (!hsTestsSet.AddProcedure(new HsJitterComplianceProcedure(5100115, CPhyChannelE.Channel_0, HsFrequencies.Value[0])))
                {
                    return false;
                }

                // The timing names passed here equal spec names defined in DefineSpecs
                // ("T_HS-Prepare", "T_HS-PreBegin", "T_HS-ProgSeq", "T_HS-Post").
                if (!hsTestsSet.AddProcedure(new HsLpTimingProcedure(5100120, CPhyChannelE.Channel_0, "T_HS-Prepare")))
                {
                    return false;
                }

                if (!hsTestsSet.AddProcedure(new HsLpTimingProcedure(5100125, CPhyChannelE.Channel_0, "T_HS-PreBegin")))
                {
                    return false;
                }

                if (!hsTestsSet.AddProcedure(new HsLpTimingProcedure(5100130, CPhyChannelE.Channel_0, "T_HS-ProgSeq")))
                {
                    return false;
                }

                if (!hsTestsSet.AddProcedure(new HsLpTimingProcedure(5100135, CPhyChannelE.Channel_0, "T_HS-Post")))
                {
                    return false;
                }
                #endregion

                // ------------------ Semi-Automated Tests --------------------
                #region Semi-Automated Test Procedures
                VFProcedureSubset semiAutomatedTestsSet = procedureSet.AddProcedureSubset("Semi-Automated Tests");

                // Adds one termination-enable test per channel with ID 5000305 plus the channel
                // value, for example 5000306 for channel value 1.
                foreach (CPhyChannelE channel in m_ChannelList)
                {
                    int i = (int)channel;
                    if (!semiAutomatedTestsSet.AddProcedure(new HsTTermEnProcedure(5000305 + i, channel, "T_Term-En")))
                    {
                        return false;
                    }
                }
                #endregion

                // ------------------ LP Tests --------------------
                #region LP Test Procedures
                VFProcedureSubset lpTestsSet = procedureSet.AddProcedureSubset("LP Tests");
                // Eleven LP tests are added per channel. For channel value 1 the IDs are 5100541,
                // 5100546, 5100551 to 5100553, 5100571 to 5100573, 5100556, 5100561 and 5100566.
                foreach (CPhyChannelE channel in m_ChannelList)
                {
                    int i = (int)channel;

                    if (!lpTestsSet.AddProcedure(new LpVohSensitivityProcedure(5100540 + i, channel)))
                    {
                        return false;
                    }

                    if (!lpTestsSet.AddProcedure(new LpVilSensitivityProcedure(5100545 + i, channel)))
                    {
                        return false;
                    }

                    if (!lpTestsSet.AddProcedure(new LpVhystSensitivityProcedure(5100550 + i, channel, CPhyLineE.A)))
                    {
                        return false;
                    }

                    if (!lpTestsSet.AddProcedure(new LpVhystSensitivityProcedure(5100551 + i, channel, CPhyLineE.B)))
                    {
                        return false;
                    }

                    if (!lpTestsSet.AddProcedure(new LpVhystSensitivityProcedure(5100552 + i, channel, CPhyLineE.C)))
                    {
                        return false;
                    }

                    if (!lpTestsSet.AddProcedure(new LpVhystSensitivityDynamicProcedure(5100570 + i, channel, CPhyLineE.A)))
                    {
                        return false;
                    }

                    if (!lpTestsSet.AddProcedure(new LpVhystSensitivityDynamicProcedure(5100571 + i, channel, CPhyLineE.B)))
                    {
                        return false;
                    }

                    if (!lpTestsSet.AddProcedure(new LpVhystSensitivityDynamicProcedure(5100572 + i, channel, CPhyLineE.C)))
                    {
                        return false;
                    }

                    if (!lpTestsSet.AddProcedure(new LpMinimumPulseProcedure(5100555 + i, channel)))
                    {
                        return false;
                    }

                    // The two pulse-rejection entries differ only in their boolean argument and
                    // their base ID (5100560 and 5100565).
                    if (!lpTestsSet.AddProcedure(new LpPulseRejectionProcedure(5100560 + i, channel, true)))
                    {
                        return false;
                    }

                    if (!lpTestsSet.AddProcedure(new LpPulseRejectionProcedure(5100565 + i, channel, false)))
                    {
                        return false;
                    }
                }
                #endregion

                // ------------------ Behavioral Test --------------------
                #region Behavioral Tests
                VFProcedureSubset behavioralTestsSet = procedureSet.AddProcedureSubset("Behavioral Tests");
                // Behavioral tests use fixed IDs 5100600 to 5100605 and are not per channel.
                // "T_Init" and "T_WakeUp" match spec names defined in DefineSpecs.
                if (!behavioralTestsSet.AddProcedure(new BehavioralSequences(5100600, "T_Init")))
                {
                    return false;
                }

                if (!behavioralTestsSet.AddProcedure(new BehavioralSequences(5100601, "T_WakeUp")))
                {
                    return false;
                }

                if (!behavioralTestsSet.AddProcedure(new BehavioralSequences(5100602, "Invalid_Escape_Mode_Entry")))
                {
                    return false;
                }

                if (!behavioralTestsSet.AddProcedure(new BehavioralSequences(5100603, "Invalid_Escape_Mode_Command")))
                {
                    return false;
                }

                if (!behavioralTestsSet.AddProcedure(new BehavioralSequences(5100604, "Escape_Mode_Post_Trigger")))
                {
                    return false;
                }

                if (!behavioralTestsSet.AddProcedure(new BehavioralSequences(5100605, "Escape_Mode_Unsupported")))
                {
                    return false;
                }
                #endregion

                // ------------------ Manual Test --------------------
                #region Manual Test Procedures
                VFProcedureSubset manualTestsSet = procedureSet.AddProcedureSubset("Manual Test");
                // A single manual setup procedure is added with a full setup and channel Unknown.
                if (!manualTestsSet.AddProcedure(new ReceiverSetupProcedure(5000225, SetupProcedureE.Full, CPhyChannelE.Unknown)))
                {
                    return false;
                }
                #endregion
            }
            else if (m_ProductType.Value == "Transmitter")
            {
                // In transmitter mode, the BER reader, frequency, BER limit and scope settings
                // fields become editable, while the trigger and probing fields are hidden.
                m_CustomBerReaderAddress.Visibility = VFVisibilityE.Editable;
                m_BerReader.Visibility = VFVisibilityE.Editable;

                m_LpFrequency.Visibility = VFVisibilityE.Editable;
                m_HsFrequencies.Visibility = VFVisibilityE.Editable;
                m_BerLimit.Visibility = VFVisibilityE.Editable;
                m_TxSettingFile.Visibility = VFVisibilityE.Editable;

                m_TriggerCheck.Visibility = VFVisibilityE.NotVisible;
                m_TriggerTimeout.Visibility = VFVisibilityE.NotVisible;

                m_DpChannel.Visibility = VFVisibilityE.EditableInExpertMode;
                m_DnChannel.Visibility = VFVisibilityE.EditableInExpertMode;
                m_ConnectionType.Visibility = VFVisibilityE.EditableInExpertMode;
                m_ClkChannel.Visibility = VFVisibilityE.EditableInExpertMode;
                m_ClkpChannel.Visibility = VFVisibilityE.EditableInExpertMode;
                m_ClknChannel.Visibility = VFVisibilityE.EditableInExpertMode;

                m_SwitchMatrixProbingMethod.Visibility = VFVisibilityE.NotVisible;

                // The clock fields' visibility follows the connection type. Differential makes the
                // P and N clocks editable and keeps the single clock field expert-only, and
                // single-ended does the opposite. The Dp, Dn and connection-type fields stay
                // expert-only.
                if (m_ConnectionType.StringValue == "Differential")
                {
                    m_ClkChannel.Visibility = VFVisibilityE.EditableInExpertMode;
                    m_ClkpChannel.Visibility = VFVisibilityE.Editable;
                    m_ClknChannel.Visibility = VFVisibilityE.Editable;
                }
                else
                {
                    m_ClkChannel.Visibility = VFVisibilityE.Editable;
                    m_ClkpChannel.Visibility = VFVisibilityE.EditableInExpertMode;
                    m_ClknChannel.Visibility = VFVisibilityE.EditableInExpertMode;
                }

                // AddTxTests always returns true in this class, so this branch does not stop
                // Configure.
                if (!AddTxTests(procedureSet))
                {
                    return false;
                }
            }

            // Runs for both product types once the tree is built. Every early return above skips
            // it, and skips the m_FirstRun reset too.
            RetrieveProceduresHistory();

            //First Run always.
            m_FirstRun = true;

            return true;
        }

        #region Calculation of frame generation parameters
        /// <summary>
        /// The returned timing comes from CPhyFrameGenerator.CalculateDefaultTimings for the two
        /// frequencies. Configure and UpdateDefaultTiming assign the result to m_DefaultTiming.
        /// </summary>
        public CPhyTimings CalculateDefaultTiming(double hsFrequency, double lpFrequency)
        {
            CPhyTimings timings = m_DefaultTiming;
            timings.HsFrequency = hsFrequency;
            timings.LpFrequency = lpFrequency;

            // The variable is replaced by the generator's freshly calculated timing object, and
            // that object is what the method returns.
            timings = CPhyFrameGenerator.CalculateDefaultTimings(hsFrequency, lpFrequency);
            return timings;
        }
        #endregion

        /// <summary>
        /// Creates empty TX procedure subsets under the given set, choosing which ones exist from
        /// the mode flags and the framework version. It adds no procedures; the subsets are exposed
        /// through the public properties.
        /// </summary>
        bool AddTxTests(VFProcedureSubset procedureSet)
        {
            #region TX Tests
            m_HsDataProcedureSubset = procedureSet.AddProcedureSubset("HS Data TX");
            m_HsClockProcedureSubset = procedureSet.AddProcedureSubset("HS Clock TX");

            // LP and global-operation subsets exist only when the matching continuous mode is off.
            // For example, continuous data on and continuous clock off creates "Lp Clock TX" and
            // "Global Operation Clock" but not the data subsets.
            if (!m_UseContinuousDataMode.Value)
            {
                m_LpDataProcedureSubset = procedureSet.AddProcedureSubset("LP Data TX");
            }
            if (!m_UseContinuousClockMode.Value)
            {
                m_LpClkProcedureSubset = procedureSet.AddProcedureSubset("Lp Clock TX");
            }
            if (!m_UseContinuousDataMode.Value)
            {
                m_GlobalOpDataProcedureSubset = procedureSet.AddProcedureSubset("Global Operation Data");
            }
            if (!m_UseContinuousClockMode.Value)
            {
                m_GlobalOpClkProcedureSubset = procedureSet.AddProcedureSubset("Global Operation Clock");
            }

            #region

            // The data-clock timing subset is created in every case except framework version 2.41
            // with continuous data mode on.
            if (((CPhyStation)Station).DvdFrameworkVersion.MajorVersion == 2 &&
                ((CPhyStation)Station).DvdFrameworkVersion.MinorVersion == 41 && m_UseContinuousDataMode.Value)
            { }
            else
            {
                m_DataClkProcedureSubset = procedureSet.AddProcedureSubset("HS Data-Clock Timing");
            }
            // The informative subset is created only when informative test mode is on. It has no
            // public property in this class.
            if (m_UseInformativeTestMode.Value)
            {
                m_InformativeTestProcedureSubset = procedureSet.AddProcedureSubset("Informative Tests");
            }
            #endregion

            #endregion

            return true;
        }

        /// <summary>
        /// Adds nothing to the base finalisation and returns its result.
        /// </summary>
        public override Boolean FinalizeProduct()
        {
            if (!base.FinalizeProduct())
            {
                return false;
            }
            return true;
        }

        // Generate DVD-Settings File
        protected void InitDvdFramework()
        {
            // A station without a scope framework skips all transmitter instrument setup, and Init
            // still goes on to base.Init.
            VFDvdFramework dvdFramework = ((SerialBusStation)Station).DvdFramework;
            if(dvdFramework == null)
            {
                return;
            }
            // The version reported by the framework itself decides which keys are sent. The
            // switch-matrix key below uses the station's stored framework version instead.
            VFVersion version = new VFVersion(dvdFramework.GetFrameworkVersion());
            
            // read and set from ValiFrame settings
            if (m_FirstRun)
            {
                // An empty settings file name resets the framework. So does a file that fails to
                // load, after a critical message is logged.
                if (m_TxSettingFile.Value != "")
                {
                    try
                    {
                        // A name containing a backslash is used as a full path. Otherwise the name
                        // is treated as a project folder in a fixed directory, with the file
                        // inside it carrying the same name plus ".proj". For example, "Setup1"
                        // becomes Setup1\Setup1.proj.
                        if (m_TxSettingFile.Value.Contains("\\"))
                        {
                            dvdFramework.LoadSetting(m_TxSettingFile.Value);
                        }
                        else
                        {
                            dvdFramework.LoadSetting("c:\\Documents and Settings\\All Users\\Documents\\Infiniium\\Apps\\Mipi_D-PHYTest\\" + m_TxSettingFile.Value + "\\" + m_TxSettingFile.Value + ".proj");
                        }

                    }
                    catch (Exception e)
                    {
                        Log(VFLogSeverityTypeE.Critical, "Could not load settings file \"" + m_TxSettingFile.Value + "\". " + e.Message);
                        dvdFramework.Reset();
                    }
                }
                else
                {
                    dvdFramework.Reset();
                }
                // The flag is cleared even when loading failed. Later Init calls skip the load or
                // reset until the next Configure sets it again.
                m_FirstRun = false;
            }

            #region DVD Framework Settings
            // Major and minor are tested separately. Version 2.41 sets CTSVersion, while 2.0 does
            // not.
            if (version.MajorVersion >= 2 && version.MinorVersion > 0)
            {
                // Spec versions starting with "1" select "v1.00", and all others select "v0.08".
                if (m_SpecVersion.Value.StartsWith("1"))
                {
                    dvdFramework.SetConfig("CTSVersion", "v1.00"); //v0.08,v1.00
                }
                else
                {
                    dvdFramework.SetConfig("CTSVersion", "v0.08"); //v0.08,v1.00
                }
            }

            // The rate is sent in units of 1E6. The default 2.5E9 goes out as "2500".
            dvdFramework.SetConfig("HSDataRate", (m_HsFrequencies.Value[0] / (1000 * 1000)).ToString()); //hs data rate = 80Mbps to 2500Mbps;

            dvdFramework.SetConfig("LPEscapeMode", m_UseDataLpEscapeMode.Value == true ? "1.0" : "0.0");

            // The manual-load flag picks between two fixed setup strings instead of a numeric
            // flag.
            dvdFramework.SetConfig("FixtureSetup", (m_TxManualLoadSwitching.Value) ? "Manual Load Switching" : "Auto Load Switching");

            dvdFramework.SetConfig("ClkLPEscapeMode", m_UseClockLpEscapeMode.Value == true ? "1.0" : "0.0");
            
            dvdFramework.SetConfig("pcbDataContinuousMode", m_UseContinuousDataMode.Value == true ? "1.0" : "0.0");
            
            dvdFramework.SetConfig("pcbClockContinuousMode", m_UseContinuousClockMode.Value == true ? "1.0" : "0.0");

            // The informative and ULPS keys are sent only when the framework major version is not
            // 2.
            if (version.MajorVersion != 2)
            {
                dvdFramework.SetConfig("ShowInfoTest", m_UseInformativeTestMode.Value == true ? "1.0" : "0.0");
                dvdFramework.SetConfig("ClkULPSMode", m_UseClockULPSMode.Value == true ? "1.0" : "0.0");
            }

            // The trigger check is sent as "0" or "1", and the timeout is sent as its value times
            // 1000.
            dvdFramework.SetConfig("TriggerCheck", GetDvdChanStringFromEnum(m_TriggerCheck.Value));
            dvdFramework.SetConfig("TriggerTimeout", (m_TriggerTimeout.Value * 1000).ToString());
            if (((CPhyStation)Station).DvdFrameworkVersion.MajorVersion > 2)
            {
                dvdFramework.SetConfig("SwitchMatrixProbeMethod", GetDvdChanStringFromEnum(m_SwitchMatrixProbingMethod.Value));
            }

            dvdFramework.SetConfig("DataNChan", GetDvdChanStringFromEnum(m_DnChannel.Value));
            dvdFramework.SetConfig("DataPChan", GetDvdChanStringFromEnum(m_DpChannel.Value));
            // The connection type key is skipped for major version 2. The clock channel keys below
            // are always sent.
            if (version.MajorVersion != 2)
            {
                dvdFramework.SetConfig("ClkConnectionType", GetDvdChanStringFromEnum(m_ConnectionType.Value));
            }
            // Differential sends the chosen clock channel. Single-ended sends "CHAN0" for the
            // clock channel, and the P and N channels are sent in both cases.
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
            #endregion
        }

        /// <summary>
        /// Maps an enum value to the string the scope framework expects. The type is chosen by
        /// checking the end of its type name. An unmatched type or an unlisted enum value returns
        /// null, and a null argument throws when GetType is called.
        /// </summary>
        private String GetDvdChanStringFromEnum(object data)
        {
            // The suffix tests run in a fixed order. A type name ending in "VFScopeChannelE" is
            // caught by the first test before any later one is reached.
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
            else if (data.GetType().ToString().EndsWith("TriggerCheckE"))
            {
                switch ((TriggerCheckE)data)
                {
                    case TriggerCheckE.Disable: return "0";
                    case TriggerCheckE.Enable: return "1";
                }
            }
            else if (data.GetType().ToString().EndsWith("SwitchMatrixProbingMethodE"))
            {
                switch ((SwitchMatrixProbingMethodE)data)
                {
                    case SwitchMatrixProbingMethodE.SMA: return "SMA";
                    case SwitchMatrixProbingMethodE.Diff_Probe: return "DiffProbe";
                }
            }
            else if (data.GetType().ToString().EndsWith("ConnectionTypeE"))
            {
                switch ((ConnectionTypeE)data)
                {
                    case ConnectionTypeE.Single_Ended: return "Single Ended";
                    case ConnectionTypeE.Differential: return "Differential";
                }
            }

            // Callers pass the result straight to SetConfig, so a null here is sent as the value
            // for that key.
            return null;
        }




        // ------------- Define default specs for each line -------------
        //V: values,  T: Time, C: inCorrect
        //User defined spec is uesed for spec that referres to Frequency (e.g. V_INT)
        public void DefineSpecs()
        {
            // Both lists are cleared first, so repeated calls from LoadSpec rebuild the specs
            // instead of adding them a second time.
            m_Specs.Clear();
            m_UserSpecs.Clear();

            // Receiver LP Levels
            VFSpecification spec = new VFSpecification("V_OH", new VFValue(1.1, UnitType.Voltage),
                                                           new VFValue(1.3, UnitType.Voltage),
                                                           new VFValue(0, UnitType.PartsPerMillion),
                                                           new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "LP High Level";
            m_Specs.Add(spec);

            // Each spec takes a name, two bound values with units, and two parts-per-million
            // values. Here the bounds are -0.05 V and 0.05 V, and both ppm values are 0.
            spec = new VFSpecification("V_OL", new VFValue(-0.05, UnitType.Voltage),
                                               new VFValue(0.05, UnitType.Voltage),
                                               new VFValue(0, UnitType.PartsPerMillion),
                                               new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "LP Low Level";
            m_Specs.Add(spec);

            spec = new VFSpecification("V_IH", new VFValue(0.74, UnitType.Voltage),
                                               new VFValue(1.2, UnitType.Voltage),
                                               new VFValue(0, UnitType.PartsPerMillion),
                                               new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "LP logic 1 input voltage";
            m_Specs.Add(spec);

            spec = new VFSpecification("V_IL", new VFValue(-0.05, UnitType.Voltage),
                                               new VFValue(0.55, UnitType.Voltage),
                                               new VFValue(0, UnitType.PartsPerMillion),
                                               new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "LP logic 0 input voltage";
            m_Specs.Add(spec);

            spec = new VFSpecification("V_IL-ULPS", new VFValue(-0.05, UnitType.Voltage),
                                                    new VFValue(0.3, UnitType.Voltage),
                                                    new VFValue(0, UnitType.PartsPerMillion),
                                                    new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "LP logic 0 input voltage for ULPS";
            m_Specs.Add(spec);

            // The range spans 25E-3 V to 650E-3 V.
            spec = new VFSpecification("V_HYST", new VFValue(25E-3, UnitType.Voltage),
                                                 new VFValue(650E-3, UnitType.Voltage),
                                                 new VFValue(0, UnitType.PartsPerMillion),
                                                 new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "LP High Level";
            m_Specs.Add(spec);

            // Maximum rejected peak width is 300 ps.
            spec = new VFSpecification("PeakRejection", new VFValue(0, UnitType.Time),
                                                    new VFValue(300E-12, UnitType.Time),
                                                    new VFValue(0, UnitType.PartsPerMillion),
                                                    new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "peak rejection";
            m_Specs.Add(spec);

            // 20 ns to satisfy the generator's pulsewidth
            spec = new VFSpecification("T_Min-RX", new VFValue(20E-9, UnitType.Time),
                                                   new VFValue(double.MaxValue, UnitType.Time),
                                                   new VFValue(0, UnitType.PartsPerMillion),
                                                   new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Minimum Pulse Width";
            m_Specs.Add(spec);

            spec = new VFSpecification("V_CPRX", new VFValue(95E-3, UnitType.Voltage),
                                                 new VFValue(390E-3, UnitType.Voltage),
                                                 new VFValue(0, UnitType.PartsPerMillion),
                                                 new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "HS common-mode voltage receive mode";
            m_Specs.Add(spec);

            // Transmitter HS Levels
            spec = new VFSpecification("V_OD_Strong", new VFValue(97E-3, UnitType.Voltage),
                                                      new VFValue(300E-3, UnitType.Voltage),
                                                      new VFValue(0, UnitType.PartsPerMillion),
                                                      new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "HS transmit differential voltage of the differential strong one and strong zero";
            m_Specs.Add(spec);

            spec = new VFSpecification("V_OD_Weak", new VFValue(97E-3, UnitType.Voltage),
                                                    new VFValue(300E-3, UnitType.Voltage),
                                                    new VFValue(0, UnitType.PartsPerMillion),
                                                    new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "HS transmit differential voltage of the differential weak one and weak zero";
            m_Specs.Add(spec);

            // Receiver HS Levels
            spec = new VFSpecification("V_IDTH/V_IDTL", new VFValue(40E-3, UnitType.Voltage),
                                                        new VFValue(double.PositiveInfinity, UnitType.Voltage),
                                                        new VFValue(0, UnitType.PartsPerMillion),
                                                        new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Differential input high threshold";
            m_Specs.Add(spec);

            // Bounds are -200E-3 V to -40E-3 V, with 0 ppm.
            spec = new VFSpecification("V_IDTL", new VFValue(-200E-3, UnitType.Voltage),
                                                 new VFValue(-40E-3, UnitType.Voltage),
                                                 new VFValue(0, UnitType.PartsPerMillion),
                                                 new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Differential input low threshold";
            m_Specs.Add(spec);

            spec = new VFSpecification("V_IHHS", new VFValue(0.4, UnitType.Voltage),
                                                                     new VFValue(535E-3, UnitType.Voltage),
                                                                     new VFValue(0, UnitType.PartsPerMillion),
                                                                     new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "HS Single-ended input high voltage";
            m_Specs.Add(spec);

            spec = new VFSpecification("V_ILHS", new VFValue(-40E-3, UnitType.Voltage),
                                                      new VFValue(0d, UnitType.Voltage),
                                                      new VFValue(0, UnitType.PartsPerMillion),
                                                      new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "HS Single-ended input low voltage";
            m_Specs.Add(spec);

            // An infinite or MaxValue bound, as here with negative infinity, leaves that side
            // unbounded. Only the 450E-3 V upper limit constrains the value.
            spec = new VFSpecification("V_Term-EN", new VFValue(double.NegativeInfinity, UnitType.Voltage),
                                                    new VFValue(450E-3, UnitType.Voltage),
                                                    new VFValue(0, UnitType.PartsPerMillion),
                                                    new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Single-ended threshold for HS termination enable";
            m_Specs.Add(spec);

            spec = new VFSpecification("V_ILCD", new VFValue(0d, UnitType.Voltage),
                                                 new VFValue(200E-3, UnitType.Voltage),
                                                 new VFValue(0, UnitType.PartsPerMillion),
                                                 new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Single-ended threshold for Contention Detection";
            m_Specs.Add(spec);

            spec = new VFSpecification("V_IHCD", new VFValue(450E-3, UnitType.Voltage),
                                                 new VFValue(double.PositiveInfinity, UnitType.Voltage),
                                                 new VFValue(0, UnitType.PartsPerMillion),
                                                 new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Single-ended threshold for Contention Detection";
            m_Specs.Add(spec);

            spec = new VFSpecification("T_Term-En", new VFValue(0, UnitType.Time),
                                                    new VFValue(38E-9, UnitType.Time),
                                                    new VFValue(0, UnitType.PartsPerMillion),
                                                    new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Time for data lines to enable the termination";
            m_Specs.Add(spec);



            // --------------------- TIMING PARAMETERS ----------------------
            spec = new VFSpecification("T_HS-Prepare", new VFValue(38E-9, UnitType.Time),
                                                  new VFValue(95E-9, UnitType.Time),
                                                  new VFValue(0, UnitType.PartsPerMillion),
                                                  new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Time for data lines from LP11 to start of HS-zero";
            m_Specs.Add(spec);

            // The unit-interval specs give bounds in UI, not seconds. For example, this one spans
            // 7 to 224 UI.
            spec = new VFSpecification("T_HS-Post", new VFValue(7, UnitType.UnitInterval),
                                                  new VFValue(224, UnitType.UnitInterval),
                                                  new VFValue(0, UnitType.PartsPerMillion),
                                                  new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Time for HS Post";
            m_Specs.Add(spec);

            spec = new VFSpecification("T_HS-PreBegin", new VFValue(7, UnitType.UnitInterval),
                                                  new VFValue(448, UnitType.UnitInterval),
                                                  new VFValue(0, UnitType.PartsPerMillion),
                                                  new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Pre Begin Duration.";
            m_Specs.Add(spec);

            // Allows 0 to 14 UI.
            spec = new VFSpecification("T_HS-ProgSeq", new VFValue(0, UnitType.UnitInterval),
                                                  new VFValue(14, UnitType.UnitInterval),
                                                  new VFValue(0, UnitType.PartsPerMillion),
                                                  new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Prog Seq Duration.";
            m_Specs.Add(spec);

            // This is the only spec with a non-zero parts-per-million value, 12 in the fourth
            // position.
            spec = new VFSpecification("T_EOT", new VFValue(0, UnitType.Time),
                                                  new VFValue(105E-9, UnitType.Time),
                                                  new VFValue(0, UnitType.PartsPerMillion),
                                                  new VFValue(12, UnitType.PartsPerMillion));
            spec.Description = "Time from start of THS-TRAIL or TCLK-TRAIL period to start of LP-11 state";
            m_Specs.Add(spec);

            // Data to Clock Skew
            spec = new VFSpecification("D-Clk Skew", new VFValue(-0.35, UnitType.UnitInterval),
                                                     new VFValue(0.35, UnitType.UnitInterval),
                                                     new VFValue(0, UnitType.PartsPerMillion),
                                                     new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Data to Clock Rx Setup&Hold Window";
            m_Specs.Add(spec);

            // Spans ±0.3 UI, compared with ±0.35 UI for "D-Clk Skew".
            spec = new VFSpecification("D-Clk Skew_Ext", new VFValue(-0.3, UnitType.UnitInterval),
                                                     new VFValue(0.3, UnitType.UnitInterval),
                                                     new VFValue(0, UnitType.PartsPerMillion),
                                                     new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Data to Clock Rx Setup&Hold Window above 1Gbps";
            m_Specs.Add(spec);

            // Jitter Ususal Spec
            spec = new VFSpecification("Jitter", new VFValue(0, UnitType.UnitInterval),
                                                 new VFValue(0.6, UnitType.UnitInterval),
                                                 new VFValue(0, UnitType.PartsPerMillion),
                                                 new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Jitter Tolerance";
            m_Specs.Add(spec);

            // User Defined Specs
            spec = new VFSpecification("V_INT", new VFValue(0d, UnitType.Voltage),
                                                new VFValue(200E-3, UnitType.Voltage),
                                                new VFValue(0d, UnitType.PartsPerMillion),
                                                new VFValue(0d, UnitType.PartsPerMillion));
            spec.Description = "Common-mode LP interference beyond 450 MHz";
            m_Specs.Add(spec);

            spec = new VFSpecification("Target BER", new VFValue(0, UnitType.NoUnit),  // UnitType.NoUnit to prevent unit conversion
                                                     new VFValue(1e-6, UnitType.BER),
                                                     new VFValue(0, UnitType.NoUnit),
                                                     new VFValue(0, UnitType.NoUnit));
            spec.Description = "Target BER";
            m_Specs.Add(spec);

            // A user-defined spec takes three parallel arrays of equal length. Here the first
            // lists the points 0, 1E9, 2E9 and 6E9, and the other two give one value per point.
            // "V_INT" is also added above as an ordinary spec.
            VFUserDefinedSpecification userSpec = new VFUserDefinedSpecification("V_INT", new double[] { 0, 1E9, 2E9, 6E9 }, 
                                                                                          new double[] { 0, 0, 0, 0 },
                                                                                          new double[] { 0.2, 0.2, 0.2, 0.2});
            userSpec.Description = "Common-mode LP interference beyond 450 MHz";
            m_UserSpecs.Add(userSpec);

            // Uses four points from 450E6 to 6E9, with 0 and 0.1 at each point.
            userSpec = new VFUserDefinedSpecification("DeltaV_CMRX-HF", new double[] { 450E6, 1E9, 2E9, 6E9 },
                                                                  new double[] { 0, 0, 0, 0 },
                                                                  new double[] { 0.1, 0.1, 0.1, 0.1 });
            userSpec.Description = "Common-mode interference beyond 450 MHz";
            m_UserSpecs.Add(userSpec);

            // Uses four points from 1E6 to 450E6, again with 0 and 0.1 at each point.
            userSpec = new VFUserDefinedSpecification("DeltaV_CMRX-LF", new double[] { 1E6, 10E6, 100E6, 450E6 },
                                                                  new double[] { 0, 0, 0, 0 },
                                                                  new double[] { 0.1, 0.1, 0.1, 0.1 });
            userSpec.Description = "Common-mode interference equal and below 450 MHz";
            m_UserSpecs.Add(userSpec);

            // Behavioral timing 

            spec = new VFSpecification("T_Init", new VFValue(100e-6, UnitType.Time),
                                                  new VFValue(double.PositiveInfinity, UnitType.Time),
                                                  new VFValue(0, UnitType.PartsPerMillion),
                                                  new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Initialization time during which LP11 is required by the Slave";
            m_Specs.Add(spec);

            // The upper bound is positive infinity, so only the 1e-3 s minimum applies.
            spec = new VFSpecification("T_WakeUp", new VFValue(1e-3, UnitType.Time),
                                                  new VFValue(double.PositiveInfinity, UnitType.Time),
                                                  new VFValue(0, UnitType.PartsPerMillion),
                                                  new VFValue(0, UnitType.PartsPerMillion));
            spec.Description = "Wake up time required by the Slave to come out of ULPS";
            m_Specs.Add(spec);
        }

        /// <summary>
        /// Acts only in receiver mode. The built-in specs are reset on every call, and they are
        /// overridden from a file only when the requested version differs from the property's
        /// default. For a transmitter, the spec lists are left untouched.
        /// </summary>
        public override void LoadSpec(string specName)
        {
            string specFileName;

            if (m_ProductType.Value == "Receiver")
            {
                // The file name comes from the version with dots removed. For example, "1.00"
                // gives Spec100.spec under the root Settings\Mipi folder.
                specFileName = VFDirectories.GetDirectory("Root") + "\\Settings\\Mipi\\Spec" + specName.Replace(".", "") + ".spec";

                // Read in the spec file
                DefineSpecs();

                // With the default version, only the built-in specs from DefineSpecs apply and no
                // file is read.
                if (specName != m_SpecVersion.Default)
                {
                    try
                    {
                        base.LoadSpec(specFileName);
                    }
                    catch (FileNotFoundException)
                    {
                        // A missing file keeps the built-in specs and logs at Info level. Other
                        // exceptions from base.LoadSpec propagate to the caller.
                        Log(VFLogSeverityTypeE.Info, "Can't find Spec file " + specName + "; loading defaults");
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the default timing for a new HS frequency with the current LP frequency. It
        /// does not write the Timings array, so the saved timing values are left unchanged.
        /// </summary>
        internal void UpdateDefaultTiming(double hSFreq)
        {
            m_DefaultTiming = CalculateDefaultTiming(hSFreq, LpFrequency.Value);
        }
    }
}
