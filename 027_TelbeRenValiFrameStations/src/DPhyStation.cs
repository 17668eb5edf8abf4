/*
 * Sets up a D-PHY test station on SerialBusStation. It holds the station settings, registers the
 * wiring instructions and calibration tables that procedures look up by name, and resolves the
 * AWGs, oscilloscope and framework instrument for the selected configuration. OnCreate does the
 * registration and lookup, then builds a plug-in or local D-PHY editor and gives it AWG addresses
 * and offline flags. UpdateInstrumentInUseList also runs whenever MipiConfiguration is set; it
 * adds offline placeholders for absent instruments and rebuilds the in-use list. Calibration
 * tables go to the local pattern generator outside plug-in mode with the M8000 object offline, and
 * otherwise to the editor, so OnCreate must run first.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.UserInterface;




namespace TelbeRen.ValiFrame.Stations
{
    /// <summary>
    /// Most instrument fields start out null and are filled only in OnCreate. Members that read
    /// them, such as GetInstalledLicenses, Dso, DPhyEditor and the calibration table methods,
    /// therefore assume OnCreate has completed. The PlugInMode value and the Offline flags read
    /// during OnCreate decide which backend each later call reaches: the local pattern generator or
    /// the D-PHY editor.
    /// </summary>
    public class DPhyStation : SerialBusStation
    {
        #region Initialization
        /// <summary>
        /// Passes the display name to the base constructor, then registers the setting objects in
        /// Properties one by one. The scope company setting gets its Internal visibility and its
        /// SaveProperty flag before it is added, so the object placed in Properties already carries
        /// both. No instrument is touched here; instruments are resolved later in OnCreate.
        /// </summary>
        public DPhyStation()
            : base("D-Phy Station")
        {
            // A fixed identifier for this station class, assigned before any setting is registered
            // and independent of the chosen configuration or plug-in mode.
            StationID = 6;
            Properties.Add(m_MipiConfiguration);
            Properties.Add(m_HsAttenuation);
            Properties.Add(m_TriggerSource);
            Properties.Add(m_SwitchAvailable);
            // Within this class the company value is consumed only at the end of
            // UpdateInstrumentInUseList. That method copies it into the VFAgU7238A instrument's
            // RemoteLibCompanyName on every run that finishes without an exception.
            m_MipiScopeAppCompany.Visibility = VFVisibilityE.Internal;
            m_MipiScopeAppCompany.SaveProperty = true;
            Properties.Add(m_MipiScopeAppCompany);

            // Registered last. Within this class only the UseVariableIsiChannel property reads or
            // writes it, so any effect it has comes from code that queries that property.
            Properties.Add(m_UseVariableIsiChannel);
            
        }

        
        #endregion

        #region Properties
        /// <summary>
        /// Starting value for the framework version. OnCreate overwrites it with the version string
        /// the framework instrument reports. The 3.0 default therefore remains only if OnCreate
        /// never runs, or if the lookup or the version query throws before the assignment.
        /// </summary>
        protected VFVersion m_DvdFrameworkVersion = new TelbeRen.ValiFrame.Base.VFVersion("3.0");
        /// <summary>
        /// Chooses the remote library company for the scope application. Its value reaches the
        /// VFAgU7238A instrument only when UpdateInstrumentInUseList completes without an
        /// exception, because the copy happens after that method's try block.
        /// </summary>
        private VFEnum<Instruments.VFDvdFramework.RemoteLibCompanyNameE> m_MipiScopeAppCompany = new VFEnum<Instruments.VFDvdFramework.RemoteLibCompanyNameE>("Mipi D-Phy Compliance Oscilloscope Software Company Name", Instruments.VFDvdFramework.RemoteLibCompanyNameE.Keysight);
        /// <summary>
        /// Defaults to the MipiParBERTConfigE.M8190A layout. The value decides which AWG fields
        /// OnCreate fills: two VFAgM8190A modules, or three VFAgM8195A modules plus a VFAgM8197A.
        /// It also decides the length of the address array and which instruments
        /// UpdateInstrumentInUseList marks as in use. Any other value makes that method throw
        /// inside its own try block.
        /// </summary>
        private VFEnum<MipiParBERTConfigE> m_MipiConfiguration = new VFEnum<MipiParBERTConfigE>("Mipi Configuration", MipiParBERTConfigE.M8190A);
        /// <summary>
        /// Stored with unit type Power and a default of 0.0. This class only passes it through the
        /// HsAttenuation property and never applies it to an instrument itself.
        /// </summary>
        protected VFValue m_HsAttenuation = new VFValue("HS Attenuation", 0.0, UnitType.Power);
        /// <summary>
        /// Defaults to DsoTriggerSourceE.AUX and is exposed as a plain enum value through
        /// ScopeTriggerSource.
        /// </summary>
        protected VFEnum<DsoTriggerSourceE> m_TriggerSource = new VFEnum<DsoTriggerSourceE>("Scope Trigger Source", DsoTriggerSourceE.AUX);
        /// <summary>
        /// Defaults to false. OnCreate reads it once to pick the image file variant for most wiring
        /// instructions. Changing it after OnCreate does not alter the instructions already
        /// registered, since their image paths are built as fixed strings at that point.
        /// </summary>
        protected VFBoolean m_SwitchAvailable = new VFBoolean("Switch Available", false);
        /// <summary>
        /// These are plain public fields, not registered setting objects: 100e-9 is 100 ns for the
        /// time base scale and 0.0 for its centre. Unlike the VF settings around them they are not
        /// added to Properties, and nothing in this class reads them.
        /// </summary>
        public double dso_timeBaseScale = 100e-9;
        public double dso_timeBaseCenter = 0.0;
        /// <summary>
        /// Defaults to false. The constructor registers it in Properties like the other settings.
        /// </summary>
        private VFBoolean m_UseVariableIsiChannel = new VFBoolean("Use variable ISI channel", false);

        /// <summary>
        /// The getter returns the setting object itself, not its value. The setter replaces only
        /// the field reference; the object the constructor placed in Properties stays registered.
        /// Later reads in UpdateInstrumentInUseList use whichever object the field holds at that
        /// moment.
        /// </summary>
        public VFEnum<Instruments.VFDvdFramework.RemoteLibCompanyNameE> MipiScopeAppCompany
        {
            get { return m_MipiScopeAppCompany; }
            set { m_MipiScopeAppCompany = value; }
        }

        #endregion


        #region Public Functions

        /// <summary>
        /// Protected so derived stations can assign the clock and data generators. The public
        /// properties are read-only and return whatever a subclass stored, or null; this class
        /// itself only reads the fields through these properties.
        /// </summary>
        protected IVFSignalGenerator m_ClockSignalGenerator;
        public IVFSignalGenerator ClockSignalGenerator
        {
            get { return m_ClockSignalGenerator; }
        }
        protected IVFSignalGenerator m_DataSignalGenerator;
        public IVFSignalGenerator DataSignalGenerator
        {
            get { return m_DataSignalGenerator; }
        }
        /// <summary>
        /// Same pattern for the arbitrary waveform generator interface: anyone can read it, but
        /// only this class or a subclass can assign it.
        /// </summary>
        protected IVFArb m_Arb;
        public IVFArb Arb
        {
            get { return m_Arb; }
        }

        /// <summary>
        /// Unwraps the setting, so callers deal with the plain DsoTriggerSourceE value while the
        /// VFEnum instance registered in Properties stays the same object.
        /// </summary>
        public DsoTriggerSourceE ScopeTriggerSource
        {
            get
            {
                return m_TriggerSource.Value;
            }
            set
            {
                m_TriggerSource.Value = value;
            }
        }

        /// <summary>
        /// Writing this updates only the stored flag. The image paths that OnCreate chose from it
        /// are not rebuilt until OnCreate runs again.
        /// </summary>
        public Boolean SwitchAvailable
        {
            get
            {
                return m_SwitchAvailable.Value;
            }
            set
            {
                m_SwitchAvailable.Value = value;
            }
        }

        /// <summary>
        /// Resolved in OnCreate as the first IVFOscilloscope instrument, cast to VFAgDso. If the
        /// instrument at that index is of another class, the cast throws and OnCreate logs a
        /// critical error and returns false.
        /// </summary>
        private VFAgDso m_Dso = null;
        public VFAgDso Dso { get { return m_Dso; } }
        /// <summary>
        /// Setting the configuration immediately rebuilds the in-use instrument list through
        /// UpdateInstrumentInUseList, and the bool result is discarded here. The AWG fields, the
        /// address array and the editor set up in OnCreate are not refreshed by this setter.
        /// </summary>
        public MipiParBERTConfigE MipiConfiguration
        {
            get { return m_MipiConfiguration.Value; }
            set
            {
                m_MipiConfiguration.Value = value;
                UpdateInstrumentInUseList();
            }
        }


        /// <summary>
        /// Created in OnCreate in every mode and always given the DPhy calibration directory. It
        /// receives the AWG array and the oscilloscope only outside plug-in mode with the M8000
        /// object offline.
        /// </summary>
        private MipiPatternGenerator m_MipiPatternGenerator = null;

        /// <summary>
        /// Plain pass-through to the registered HS Attenuation setting; the value is read and
        /// written without any conversion.
        /// </summary>
        public double HsAttenuation
        {
            get { return m_HsAttenuation.Value; }
            set { m_HsAttenuation.Value = value; }
        }

        /// <summary>
        /// Holds the 3.0 default until OnCreate reads the framework's version. It is read-only to
        /// callers.
        /// </summary>
        public VFVersion DvdFrameworkVersion
        {
            get { return m_DvdFrameworkVersion; }
        }

        /// <summary>
        /// Returns the local pattern generator only when not in plug-in mode and the M8000 object
        /// is offline, matching the routing in the calibration table methods; otherwise it returns
        /// null. PlugInMode is tested first, so m_M8000, which OnCreate never assigns in plug-in
        /// mode, is not dereferenced there.
        /// </summary>
        public MipiPatternGenerator MipiFrameGenerator
        {
            get
            {
                if (!PlugInMode && m_M8000.Offline)
                    return m_MipiPatternGenerator;
                else
                    return null;
            }
        }

        /// <summary>
        /// Becomes a PlugInDPhyEditor in plug-in mode or an Instruments.DPhyEditor otherwise. It
        /// receives the AWG model, addresses and offline flags in OnCreate, serves the calibration
        /// table calls in the editor path, and is disposed through IDisposable in Dispose.
        /// </summary>
        private IVFDPhyEditor m_DPhyEditor = null;
        public IVFDPhyEditor DPhyEditor { get { return m_DPhyEditor; } }

        /// <summary>
        /// Taken from the feature manager singleton as the first step of OnCreate, before the base
        /// call. It is therefore set even when base creation fails and OnCreate returns false.
        /// </summary>
        private VFFeatureManager m_Protection = null;


        public VFFeatureManager Protection { get { return m_Protection; } }
        /// <summary>
        /// Forwards to the M8000 system object's host license query. Outside plug-in mode OnCreate
        /// assigns m_M8000; in plug-in mode it stays null unless a caller sets it through
        /// M8000System.
        /// </summary>
        public String[] GetInstalledLicenses()
        {
            return m_M8000.GetHostLicenses();
        }

        /// <summary>
        /// Becomes true in OnCreate when a required AWG is offline, or, outside plug-in mode, when
        /// the M8000 object is offline. No code in this class sets it back to false.
        /// </summary>
        private bool m_AWGsOffline = false;
        /// <summary>
        /// Counted in OnCreate as the number of non-empty AWG addresses, that is, the online
        /// modules of the selected configuration: at most two for M8190A and three for M8195A.
        /// </summary>
        private int m_ConnectedAWGs = 0;
        public bool AWGsOffline { get { return m_AWGsOffline; } }
        public int ConnectedAWGs { get { return m_ConnectedAWGs; } }

        /// <summary>
        /// Returns a count derived from the VFAgM8195A modules that are present and online, taking
        /// NumberOfChannels / 2 per module with integer division. Example with the VFAgM8197A
        /// online, three online 4-channel modules and separateClock true: (4/2 - 1) + 4/2 + 4/2 =
        /// 5, and subtracting 1 for the separate clock gives 4. With separateClock false the same
        /// hardware gives 5.
        /// </summary>
        public int CalculateNumberOfM8195DataChannels(bool separateClock)
        {
            int numberOfDataChannels = 0;
            // If the first module is null or offline, the method returns the fixed value 7 at
            // once. It then does not look at the other modules, the VFAgM8197A or separateClock.
            if (m_M8195_1 == null || m_M8195_1.Offline)
                return 7;

            //M8197 offline - clock must be on M8195
            if (m_M8197 == null || m_M8197.Offline)
            {
                //data must be on other module
                if (separateClock)
                    return 0;

                // Reached only when the VFAgM8197A is null or offline and separateClock is false,
                // so only module one contributes. A 4-channel module gives 4/2 - 1 = 1. Modules
                // two and three are ignored in this branch whatever their state.
                if (m_M8195_1 != null && !m_M8195_1.Offline)
                    numberOfDataChannels = m_M8195_1.NumberOfChannels / 2 - 1; //reserve one channel for marker
            }
            else //M8197 online
            {
                // With the VFAgM8197A online, module one keeps the same reduced count as above.
                // Modules two and three each add their full NumberOfChannels / 2 when present and
                // online, for example 2 each for 4-channel modules.
                if (m_M8195_1 != null && !m_M8195_1.Offline)
                    numberOfDataChannels += m_M8195_1.NumberOfChannels / 2 - 1; //reserve one channel for marker

                if (m_M8195_2 != null && !m_M8195_2.Offline)
                    numberOfDataChannels += m_M8195_2.NumberOfChannels / 2;

                if (m_M8195_3 != null && !m_M8195_3.Offline)
                    numberOfDataChannels += m_M8195_3.NumberOfChannels / 2;

                // With a separate clock, one is subtracted from the summed total after all modules
                // are counted. With only module one online at 4 channels this gives 1 - 1 = 0.
                if (separateClock)
                    numberOfDataChannels--;
            }

            return numberOfDataChannels;
        }

        public bool UseVariableIsiChannel
        {
            get { return m_UseVariableIsiChannel.Value; }
            set { m_UseVariableIsiChannel.Value = value; }
        }


        #endregion

        /// <summary>
        /// Adds no station-specific initialization. It returns false exactly when the base
        /// initialization does, and true otherwise.
        /// </summary>
        protected override bool Init()
        {
            if (!base.Init())
                return false;
            return true;
        }

        #region M8000 Generation
        /// <summary>
        /// Read-write accessors over the instrument fields resolved in OnCreate. Assigning through
        /// them after creation replaces the object later calls see, including the m_M8000 Offline
        /// checks that route calibration table access. The editor and the address list built in
        /// OnCreate are not updated by such an assignment.
        /// </summary>
        public VFAgM8000 M8000System
        {
            get { return m_M8000; }
            set { m_M8000 = value; }
        }
        /// <summary>
        /// M8190_1System holds the instrument at index 1 and M8190_2System the one at index 0,
        /// because OnCreate assigns them crosswise. The placeholders in UpdateInstrumentInUseList
        /// describe index 0 as the Data0 AWG and index 1 as the Clock AWG.
        /// </summary>
        public VFAgM8190A M8190_1System
        {
            get { return m_M8190_1; }
            set { m_M8190_1 = value; }
        }
        public VFAgM8190A M8190_2System
        {
            get { return m_M8190_2; }
            set { m_M8190_2 = value; }
        }
        /// <summary>
        /// Filled only for the M8195A configuration. CalculateNumberOfM8195DataChannels reads it to
        /// decide whether modules two and three count and whether the separate-clock case returns 0
        /// early.
        /// </summary>
        public VFAgM8197A M8197System
        {
            get { return m_M8197; }
            set { m_M8197 = value; }
        }

        /// <summary>
        /// Modules one to three are the VFAgM8195A instruments at indices 0, 1 and 2. The
        /// placeholders describe them in that order as the clock AWG, the first data AWG and the
        /// second data AWG.
        /// </summary>
        public VFAgM8195A M8195_1System
        {
            get { return m_M8195_1; }
            set { m_M8195_1 = value; }
        }
        public VFAgM8195A M8195_2System
        {
            get { return m_M8195_2; }
            set { m_M8195_2 = value; }
        }
        public VFAgM8195A M8195_3System
        {
            get { return m_M8195_3; }
            set { m_M8195_3 = value; }
        }


        /// <summary>
        /// All start null. Which ones OnCreate fills depends on MipiConfiguration and PlugInMode at
        /// that time, and m_M8000 is never looked up in plug-in mode.
        /// </summary>
        private VFAgM8000 m_M8000 = null;
        private VFAgM8190A m_M8190_1 = null;
        private VFAgM8190A m_M8190_2 = null;
        private VFAgM8197A m_M8197 = null;
        private VFAgM8195A m_M8195_1 = null;
        private VFAgM8195A m_M8195_2 = null;
        private VFAgM8195A m_M8195_3 = null;
        #endregion

        #region ConnectionSetup
        /// <summary>
        /// Only one dialog is kept. Show closes any previous dialog before creating the next, so
        /// repeated calls replace the window instead of adding another.
        /// </summary>
        protected UserInterface.ConnectionSetupDialog m_ConnectionSetupDialog = null;
        /// <summary>
        /// Builds a connection dialog for the active connection. When none is active it uses the
        /// setup GetConnection returns for the name HS Amplitude Calibration. The cancel button is
        /// hidden and the title is set before the dialog manager singleton shows the dialog.
        /// </summary>
        public override void Show()
        {
            if (m_ConnectionSetupDialog != null)
                m_ConnectionSetupDialog.Close();
            if (m_ActiveConnection == null)
                m_ConnectionSetupDialog = new UserInterface.ConnectionSetupDialog(GetConnection("HS Amplitude Calibration"), null);
            else
                m_ConnectionSetupDialog = new UserInterface.ConnectionSetupDialog(m_ActiveConnection, null);
            m_ConnectionSetupDialog.CancelButtonVisible = false;

            m_ConnectionSetupDialog.Text = "Actual Connection Setup for Mipi Station";
            VFDialogManager.GetInstance().Show(m_ConnectionSetupDialog);

            // call the connection setup gui
        }

        /// <summary>
        /// Closes the dialog but keeps the reference, so a later Show calls Close on that same
        /// object again before replacing it.
        /// </summary>
        public override void Hide()
        {
            if (m_ConnectionSetupDialog != null)
                m_ConnectionSetupDialog.Close();
        }
        #endregion

        /// <summary>
        /// Registers the wiring instructions and calibration tables, then resolves instruments and
        /// sets up the editor inside one try block. A false from base.OnCreate returns before
        /// anything is registered. Any exception during instrument setup is logged as Critical and
        /// returns false, leaving the fields assigned up to that point set and the rest null.
        /// </summary>
        public override bool OnCreate()
        {
            m_Protection = VFFeatureManager.Instance;
            if (!base.OnCreate())
                return false;

            // Suffix placed before the image file extension: empty by default, and Switch when
            // SwitchAvailable is true. For example, ConnectionMipiSystemSkewCalibration.png
            // becomes ConnectionMipiSystemSkewCalibrationSwitch.png. It is computed once here, so
            // every instruction registered in this call uses the same variant.
            string UseSwitch = "";
            if (m_SwitchAvailable.Value == true)
                UseSwitch = "Switch";

            // Each VFConnectionSetup pairs a name, an instruction text and an image path. The text
            // uses RTF control words: \par starts a new paragraph and {\b ... \b0} sets bold. The
            // name is the string passed to GetConnection, as Show does, so callers must use it
            // character for character.
            AddConnection(new VFConnectionSetup("LP Levels Calibration Clock M8190A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination disabled.\\par " +
               " - {\\b First AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
               " - {\\b First AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8190\LPandESpikeCalibrationClock.png"));
            // The M8190A-specific entries place the clock on the first AWG module and the data
            // lanes on the second. Their image paths are fixed and do not take the UseSwitch
            // suffix. LP level entries ask for termination disabled.
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data0 M8190A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination disabled.\\par " +
                 " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                 " - {\\b Second AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8190\LPandESpikeCalibrationData0.png"));
            // Data1 is driven by the second AWG module like Data0 (MipiProcedure.GetModuleAndGenerator), so its level
            // calibrations have the same wiring; without these setups they got the placeholder text with no scope channels.
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data1 M8190A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination disabled.\\par " +
                 " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                 " - {\\b Second AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8190\LPandESpikeCalibrationData0.png"));
            // The three HS entries mirror the LP ones with termination enabled. The Data1 entry
            // reuses the Data0 image, since its text names the same second-module channels 1 and
            // 2.
            AddConnection(new VFConnectionSetup("HS Levels Calibration Clock M8190A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination enabled.\\par " +
                " - {\\b First AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b First AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8190\HSCalibrationClock.png"));
            AddConnection(new VFConnectionSetup("HS Levels Calibration Data0 M8190A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination enabled.\\par " +
                " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8190\HSCalibrationData0.png"));
            AddConnection(new VFConnectionSetup("HS Levels Calibration Data1 M8190A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination enabled.\\par " +
                " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8190\HSCalibrationData0.png"));
            // Jitter calibration uses all four scope channels. Channel 2 of the first module goes
            // straight to scope channel 1, and the second module's pair goes through a
            // differential probe to scope channel 2. Both modules' sample marker outputs land on
            // scope channels 3 and 4.
            AddConnection(new VFConnectionSetup("Jitter Calibration M8190A", "Connect the outputs of the AWG to the 100 Ohm Differential Probe and the Probe to the Oscilloscope.\\par " +
                " - {\\b First AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Differential Probe, Positive \\b0}. \\par " +
                " - {\\b Second AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Differential Probe, Negative \\b0}. \\par " +
                " - {\\b Differential Probe \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}. \\par" +
                " - {\\b First AWG Module, Channel 1, SAMPLE MRK OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 3 \\b0}. \\par " +
                " - {\\b Second AWG Module, Channel 1, SAMPLE MRK OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 4 \\b0}. \\par ", @"DPhy\M8190\JitterCalibrationData0.png"));
            // One intra-module skew entry per M8190A module, each sending channels 1 and 2 of that
            // module to scope channels 1 and 2.
            AddConnection(new VFConnectionSetup("IntraModule Skew Calibration Clock M8190A", "Connect the outputs of the AWG to the Oscilloscope.\\par " +
                " - {\\b First AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b First AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0} ", @"DPhy\M8190\IntraModuleCalibrationm1.png"));
            AddConnection(new VFConnectionSetup("IntraModule Skew Calibration Data0 M8190A", "Connect the outputs of the AWG to the Oscilloscope.\\par " +
                " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0} ", @"DPhy\M8190\IntraModuleCalibrationm2.png"));
            // The receiver test wires both module pairs to the DUT and probes Clock N and Data0 N
            // back to scope channels 1 and 2. It keeps the sample markers on channels 3 and 4, as
            // in the jitter calibration.
            AddConnection(new VFConnectionSetup("Receiver Test M8190A", "Connect the outputs of the AWG to the DUT and to the Oscilloscope.\\par " +
                " - {\\b First AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b DUT, Clock P. \\b0} \\par " +
                " - {\\b First AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b DUT, Clock N. \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b DUT, Data0 P. \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b DUT, Data0 N. \\b0} \\par " +
                " - {\\b First AWG Module, Channel 1, SAMPLE MRK OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 3 \\b0}. \\par " +
                " - {\\b Second AWG Module, Channel 1, SAMPLE MRK OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 4 \\b0}. \\par " +
                " - {\\b Probe on DUT, Clock N \\b0} -> {\\b Oscilloscope, Channel 1 \\b0}. \\par " +
                " - {\\b Probe on DUT, Data0 N \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}.", @"DPhy\M8190\ReceiverTestM8190A.png"));

            // The VFAgM8195A entries start here. The three intra-module entries differ only in
            // name and image; each sends all four channels of one module to scope channels 1 to 4.
            AddConnection(new VFConnectionSetup("IntraModule Skew Calibration Module 1 M8195A", "Connect the outputs of the AWG to the Oscilloscope.\\par " +
                " - {\\b AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0} \\par " +
                " - {\\b AWG Module, Channel 3, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 3 \\b0} \\par " +
                " - {\\b AWG Module, Channel 4, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 4 \\b0}", @"DPhy\M8195\IntraModuleCalibrationm1.png"));
            AddConnection(new VFConnectionSetup("IntraModule Skew Calibration Module 2 M8195A", "Connect the outputs of the AWG to the Oscilloscope.\\par " +
                " - {\\b AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0} \\par " +
                " - {\\b AWG Module, Channel 3, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 3 \\b0} \\par " +
                " - {\\b AWG Module, Channel 4, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 4 \\b0}", @"DPhy\M8195\IntraModuleCalibrationm2.png"));
            AddConnection(new VFConnectionSetup("IntraModule Skew Calibration Module 3 M8195A", "Connect the outputs of the AWG to the Oscilloscope.\\par " +
                " - {\\b AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0} \\par " +
                " - {\\b AWG Module, Channel 3, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 3 \\b0} \\par " +
                " - {\\b AWG Module, Channel 4, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 4 \\b0}", @"DPhy\M8195\IntraModuleCalibrationm3.png"));
            // Compares channel 1 of each module on scope channels 1 to 3; the third link applies
            // only when a third module is present. Unlike its neighbours, this entry's name
            // carries no model suffix.
            AddConnection(new VFConnectionSetup("InterModule Skew Calibration", "Connect the outputs of the AWG to the Oscilloscope.\\par " +
                " - {\\b First AWG Module, Channel 1, AMP OUT (Normal) \\b0} ->  {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} ->  {\\b Oscilloscope, Channel 2 \\b0} \\par " +
                " - {\\b Thrid AWG Module (if available), Channel 1, AMP OUT (Normal) \\b0} ->  {\\b Oscilloscope, Channel 3 \\b0}", @"DPhy\M8195\InterModuleCalibration.png"));
            // The two jitter entries keep the reference on the first module's channel 2 at scope
            // channel 1. They route the pair under calibration through the differential probe to
            // scope channel 2. They differ only in that pair: module one channels 3 and 4, or
            // module two channels 1 and 2.
            AddConnection(new VFConnectionSetup("Jitter Calibration Module 1 Generator 3 and 4 M8195A", "Connect the outputs of the AWG to the 100 Ohm Differential Probe and the Probe to the Oscilloscope.\\par " +
                " - {\\b First AWG Module, Channel 2, AMP OUT (Normal) \\b0} ->  {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b First AWG Module, Channel 3, AMP OUT (Normal) \\b0} ->  {\\b Differential Probe, Positive \\b0} \\par " +
                " - {\\b First AWG Module, Channel 4, AMP OUT (Normal) \\b0} ->  {\\b Differential Probe, Negative \\b0} \\par" +
                " - {\\b Differential Probe \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}.", @"DPhy\M8195\JitterCalibrationm1g34.png"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Module 2 Generator 1 and 2 M8195A", "Connect the outputs of the AWG to the 100 Ohm Differential Probe and the Probe to the Oscilloscope.\\par " +
                " - {\\b First AWG Module, Channel 2, AMP OUT (Normal) \\b0} ->  {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} ->  {\\b Differential Probe, Positive \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 2, AMP OUT (Normal) \\b0} ->  {\\b Differential Probe, Negative \\b0} \\par" +
                " - {\\b Differential Probe \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}.", @"DPhy\M8195\JitterCalibrationm2g12.png"));
            // Six LP entries cover modules one to three, each split into generator pairs 1-2 and
            // 3-4. Every pair lands on scope channels 1 and 2, so only the AWG side of the wiring
            // changes between entries.
            AddConnection(new VFConnectionSetup("LP Levels Calibration Module 1 Generator 1 and 2 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination disabled.\\par " +
                " - {\\b First AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b First AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\LPLevelsCalibrationm1g12.png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Module 1 Generator 3 and 4 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination disabled.\\par " +
                " - {\\b First AWG Module, Channel 3, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b First AWG Module, Channel 4, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\LPLevelsCalibrationm1g34.png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Module 2 Generator 1 and 2 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination disabled.\\par " +
                " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\LPLevelsCalibrationm2g12.png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Module 2 Generator 3 and 4 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination disabled.\\par " +
                " - {\\b Second AWG Module, Channel 3, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 4, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\LPLevelsCalibrationm2g34.png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Module 3 Generator 1 and 2 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination disabled.\\par " +
                " - {\\b Third AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Third AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\LPLevelsCalibrationm3g12.png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Module 3 Generator 3 and 4 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination disabled.\\par " +
                " - {\\b Third AWG Module, Channel 3, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Third AWG Module, Channel 4, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\LPLevelsCalibrationm3g34.png"));
            // The six HS entries follow the same module and pair scheme as the LP ones, with
            // termination enabled and an image of their own for each pair.
            AddConnection(new VFConnectionSetup("HS Levels Calibration Module 1 Generator 1 and 2 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination enabled.\\par " +
                " - {\\b First AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b First AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\HSLevelsCalibrationm1g12.png"));
            AddConnection(new VFConnectionSetup("HS Levels Calibration Module 1 Generator 3 and 4 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination enabled.\\par " +
                " - {\\b First AWG Module, Channel 3, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b First AWG Module, Channel 4, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\HSLevelsCalibrationm1g34.png"));
            AddConnection(new VFConnectionSetup("HS Levels Calibration Module 2 Generator 1 and 2 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination enabled.\\par " +
                " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\HSLevelsCalibrationm2g12.png"));
            AddConnection(new VFConnectionSetup("HS Levels Calibration Module 2 Generator 3 and 4 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination enabled.\\par " +
                " - {\\b Second AWG Module, Channel 3, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 4, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\HSLevelsCalibrationm2g34.png"));
            AddConnection(new VFConnectionSetup("HS Levels Calibration Module 3 Generator 1 and 2 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination enabled.\\par " +
                " - {\\b Third AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Third AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\HSLevelsCalibrationm3g12.png"));
            AddConnection(new VFConnectionSetup("HS Levels Calibration Module 3 Generator 3 and 4 M8195A", "Connect the outputs of the AWG to the Oscilloscope via the RTB, with termination enabled.\\par " +
                " - {\\b Third AWG Module, Channel 3, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 1 \\b0} \\par " +
                " - {\\b Third AWG Module, Channel 4, AMP OUT (Normal) \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}", @"DPhy\M8195\HSLevelsCalibrationm3g34.png"));
            // The shared variant drives clock and Data0 from channels 1 to 4 of the first module.
            // The Separate variant that follows keeps the clock on the first module and takes
            // Data0 from the second. Both probe Clock N and Data0 N to scope channels 1 and 2 and
            // leave further lanes to the remaining generators.
            AddConnection(new VFConnectionSetup("Receiver Test M8195A", "Connect the outputs of the AWG to the DUT and to the Oscilloscope.\\par " +
                " - {\\b First AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b DUT, Clock P. \\b0} \\par " +
                " - {\\b First AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b DUT, Clock N. \\b0} \\par " +
                " - {\\b First AWG Module, Channel 3, AMP OUT (Normal) \\b0} -> {\\b DUT, Data0 P. \\b0} \\par " +
                " - {\\b First AWG Module, Channel 4, AMP OUT (Normal) \\b0} -> {\\b DUT, Data0 N. \\b0} \\par " +
                " - {\\b Following generators must be connected to addiional DUT Lanes. \\b0} \\par " +
                " - {\\b Probe on DUT, Clock N \\b0} -> {\\b Oscilloscope, Channel 1 \\b0}. \\par " +
                " - {\\b Probe on DUT, Data0 N \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}.", @"DPhy\M8195\Testm1g34.png"));
            AddConnection(new VFConnectionSetup("Receiver Test M8195A Separate", "Connect the outputs of the AWG to the DUT and to the Oscilloscope.\\par " +
                " - {\\b First AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b DUT, Clock P. \\b0} \\par " +
                " - {\\b First AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b DUT, Clock N. \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 1, AMP OUT (Normal) \\b0} -> {\\b DUT, Data0 P. \\b0} \\par " +
                " - {\\b Second AWG Module, Channel 2, AMP OUT (Normal) \\b0} -> {\\b DUT, Data0 N. \\b0} \\par " +
                " - {\\b Following generators must be connected to addiional DUT Lanes. \\b0} \\par " +
                " - {\\b Probe on DUT, Clock N \\b0} -> {\\b Oscilloscope, Channel 1 \\b0}. \\par " +
                " - {\\b Probe on DUT, Data0 N \\b0} -> {\\b Oscilloscope, Channel 2 \\b0}.", @"DPhy\M8195\Testm2g12.png"));

            // From here on most image paths take the UseSwitch suffix, so the image chosen depends
            // on SwitchAvailable at OnCreate time. The first system skew step puts Clk+, D0+ and
            // D1+ on three scope inputs.
            AddConnection(new VFConnectionSetup("System Skew Calibration", "Connect the SMA outputs  of Clk+, D0+, and D1+ directly to the scope inputs.\\par " +
                "\\b{Important:Connect ALL above listed channels, not only the one you currently want to use for the selected DUT}", @"MIPI\ConnectionMipiSystemSkewCalibration" + UseSwitch + ".png"));
            // Same image as System Skew Calibration, with only the clock label changed to Clock0+.
            // Either name can be looked up and yields the same figure.
            AddConnection(new VFConnectionSetup("System Skew CalibrationClock0", "Connect the SMA outputs  of Clock0+, D0+, and D1+ directly to the scope inputs.\\par " +
                "\\b{Important:Connect ALL above listed channels, not only the one you currently want to use for the selected DUT}", @"MIPI\ConnectionMipiSystemSkewCalibration" + UseSwitch + ".png"));
            // Each numbered step moves two further lanes onto scope channels 1 and 3, while D0+
            // stays on channel 2 as the common reference. Step 2 covers D2 and D3, and step 5
            // covers D8 and D9.
            AddConnection(new VFConnectionSetup("System Skew Calibration2", "Connect the SMA outputs  of D2+ to Channel1, D3+ tp Channel3 and keep D0+ at Channel2 of the scope inputs. ", @"MIPI\ConnectionMipiSystemSkewCalibration2" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("System Skew Calibration3", "Connect the SMA outputs  of D4+ to Channel1, D5+ tp Channel3 and keep D0+ at Channel2 of the scope inputs. ", @"MIPI\ConnectionMipiSystemSkewCalibration3" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("System Skew Calibration4", "Connect the SMA outputs  of D6+ to Channel1, D7+ tp Channel3 and keep D0+ at Channel2 of the scope inputs. ", @"MIPI\ConnectionMipiSystemSkewCalibration4" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("System Skew Calibration5", "Connect the SMA outputs  of D8+ to Channel1, D9+ tp Channel3 and keep D0+ at Channel2 of the scope inputs. ", @"MIPI\ConnectionMipiSystemSkewCalibration5" + UseSwitch + ".png"));
            // The Clock0 step puts three clock outputs on scope channels 1 to 3 without a data
            // lane.
            AddConnection(new VFConnectionSetup("System Skew Calibration0", "Connect the SMA outputs  of Clock0+ to Channel1, Clock1+ tp Channel2 and Clock2+ tp Channel3 of the scope inputs. ", @"MIPI\ConnectionMipiSystemSkewCalibrationClock0" + UseSwitch + ".png"));
            // The four clock channel-calibration names share one text and one image, so Clock,
            // Clock0, Clock1 and Clock2 all give the same instructions.
            AddConnection(new VFConnectionSetup("Channel Calibration Clock", "Connect the outputs of the clock to the differential probe heads N5380A by using just the positive connectors each or directly to the scope inputs. ", @"MIPI\ConnectionMipiClockSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Clock0", "Connect the outputs of the clock to the differential probe heads N5380A by using just the positive connectors each or directly to the scope inputs. ", @"MIPI\ConnectionMipiClockSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Clock1", "Connect the outputs of the clock to the differential probe heads N5380A by using just the positive connectors each or directly to the scope inputs. ", @"MIPI\ConnectionMipiClockSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Clock2", "Connect the outputs of the clock to the differential probe heads N5380A by using just the positive connectors each or directly to the scope inputs. ", @"MIPI\ConnectionMipiClockSkewCalibration" + UseSwitch + ".png"));
            // Data0 to Data3 each have their own image. Data4 to Data9 share the Datan image, and
            // only the lane number in the text differs.
            AddConnection(new VFConnectionSetup("Channel Calibration Data0", "Connect the outputs of Data0 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs. ", @"MIPI\ConnectionMipiData0SkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Data1", "Connect the outputs of Data1 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs. ", @"MIPI\ConnectionMipiData1SkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Data2", "Connect the outputs of Data2 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs. ", @"MIPI\ConnectionMipiData2SkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Data3", "Connect the outputs of Data3 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs. ", @"MIPI\ConnectionMipiData3SkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Data4", "Connect the outputs of Data4 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs. ", @"MIPI\ConnectionMipiDatanSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Data5", "Connect the outputs of Data5 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs. ", @"MIPI\ConnectionMipiDatanSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Data6", "Connect the outputs of Data6 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs. ", @"MIPI\ConnectionMipiDatanSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Data7", "Connect the outputs of Data7 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs ", @"MIPI\ConnectionMipiDatanSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Data8", "Connect the outputs of Data8 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs ", @"MIPI\ConnectionMipiDatanSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration Data9", "Connect the outputs of Data9 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs ", @"MIPI\ConnectionMipiDatanSkewCalibration" + UseSwitch + ".png"));

            // LP level calibration with interference uses the single-ended coupling chain: one
            // splitter, one divider, one 6 dB attenuator and one 50 Ohm terminator on the LP path
            // of Data0.
            AddConnection(new VFConnectionSetup("LP Levels Calibration Interference", "Connect the output of the signal generator to the Normal LP signal path of Data0 using one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.\\par " +
                "In case attenuators are connected to the LP data path of the interference channel, remove them from there.\\par " +
                "Connect the scope input channels as shown.", @"MIPI\ConnectionMipiLpAmplitudeCalibrationInterferenceSE" + UseSwitch + ".png"));

            // The LP level entries for the four clock names share one image and one text. Data0 to
            // Data3 have their own images, and Data4 to Data9 share the Datan image. All of them
            // put the normal line on scope channel 1 and the complement on channel 2.
            AddConnection(new VFConnectionSetup("LP Levels Calibration Clock", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Clockp) to channel 1, Complement (Clockn) to channel 2.", @"MIPI\ConnectionMipiLpClockAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Clock0", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Clockp) to channel 1, Complement (Clockn) to channel 2.", @"MIPI\ConnectionMipiLpClockAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Clock1", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Clockp) to channel 1, Complement (Clockn) to channel 2.", @"MIPI\ConnectionMipiLpClockAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Clock2", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Clockp) to channel 1, Complement (Clockn) to channel 2.", @"MIPI\ConnectionMipiLpClockAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data0", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI\ConnectionMipiLpData0AmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data1", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI\ConnectionMipiLpData1AmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data2", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI\ConnectionMipiLpData2AmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data3", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI\ConnectionMipiLpData3AmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data4", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI\ConnectionMipiLpDatanAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data5", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI\ConnectionMipiLpDatanAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data6", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI\ConnectionMipiLpDatanAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data7", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI\ConnectionMipiLpDatanAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data8", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI\ConnectionMipiLpDatanAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration Data9", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI\ConnectionMipiLpDatanAmplitudeCalibration" + UseSwitch + ".png"));
            // Clock jitter calibration reuses the receiver measurement image and asks for high
            // impedance probes close to the DUT receiver pins.
            AddConnection(new VFConnectionSetup("Jitter Calibration Clock", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI\ConnectionMipiReceiverMeasurement" + UseSwitch + ".png"));
            // Several of the following entries use .bmp images instead of .png. The suffix still
            // goes before the extension, giving names such as
            // ConnectionSJCalibrationMultipleLanesSwitch.bmp.
            AddConnection(new VFConnectionSetup("Sin Jitter Calibration Data0 All", "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\ConnectionSJCalibrationMultipleLanes" + UseSwitch + ".bmp"));
            // Four eye-opening variants cover each combination of ISI source (variable ISI box or
            // ISI trace) and whether the jitter generator also drives the Delay Control Input.
            // Each combination has its own image.
            AddConnection(new VFConnectionSetup("Eye Opening Calibration WithMiritroBox", "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.\\par " +
                "Connect the variable ISI box to the signal path of Data0, as shown in figure.\\par ", @"MIPI\ConnectionEyeOpeningWithMiritroBox" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Eye Opening Calibration WithISITrace", "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.\\par " +
                "Connect the ISI trace to the signal path of Data0, as shown in figure.\\par ", @"MIPI\ConnectionEyeOpeningWithISITrace" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Eye Opening Calibration WithMiritroBox DelayControlInputActive", "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.\\par " +
                "Connect the variable ISI box to the signal path of Data0, as shown in figure. Also connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par ", @"MIPI\ConnectionEyeOpeningWithDCIActiveAndMiritroBox" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Eye Opening Calibration WithISITrace DelayControlInputActive", "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.\\par " +
                "Connect the ISI trace to the signal path of Data0, as shown in figure. Also connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par ", @"MIPI\ConnectionEyeOpeningWithDCIActiveAndISITrace" + UseSwitch + ".bmp"));

            // Jitter calibration for Data0 and Data1 has its own images, while Data2 to Data9
            // share the Datan image. Only the Data0 entry asks for the jitter generator on the
            // Delay Control Input.
            AddConnection(new VFConnectionSetup("Jitter Calibration Data0", "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\IntrinsicIsiCalibrationData0" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data1", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\IntrinsicIsiCalibrationData1" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data2", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data3", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data4", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data5", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data6", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data7", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data8", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data9", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));

            // Differential interference calibration couples through two power dividers and two 6
            // dB attenuators. The single-ended entry that follows uses one divider, one attenuator
            // and a 50 Ohm terminator on the LP path.
            AddConnection(new VFConnectionSetup("Interference Calibration", "Connect the output of the signal generator to the HS signal path of Data0 using one power splitter, two power dividers, and two 6 dB attenuators.\\par " +
                "In case attenuators are connected to the HS data path of the interference channel, remove them from there.\\par " +
                "Connect the scope input channels as shown.", @"MIPI\ConnectionMipiInterferenceCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Interference Calibration Single Ended", "Connect the output of the signal generator to the Normal LP signal path of Data0 using one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.\\par " +
                "In case attenuators are connected to the LP data path of the interference channel, remove them from there.\\par " +
                "Connect the scope input channels as shown.", @"MIPI\ConnectionMipiInterferenceCalibrationSE" + UseSwitch + ".png"));

            // The interference skew pair follows the same split: Single uses the one-divider chain
            // on the HS path, and the plain entry uses the two-divider chain.
            AddConnection(new VFConnectionSetup("Interference Skew Calibration Single", "Connect the output of the signal generator to the HS signal path of Data0 using one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.\\par " +
                                "In case attenuators are connected to the HS data path of the interference channel, remove them from there.\\par " +
                                "Connect the scope input channels as shown.", @"MIPI\ConnectionMipiInterferenceSkewCalibrationSingle" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Interference Skew Calibration", "Connect the output of the signal generator to the HS signal path of Data0 using one power splitter, two power dividers, and two 6 dB attenuators.\\par " +
                "In case attenuators are connected to the HS data path of the interference channel, remove them from there.\\par " +
                "Connect the scope input channels as shown.", @"MIPI\ConnectionMipiInterferenceSkewCalibration" + UseSwitch + ".png"));

            // The base receiver test and the clock jitter variant share their text but use
            // different images.
            AddConnection(new VFConnectionSetup("Receiver Test", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiReceiverMeasurement" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Clock Jitter", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiClockInterference" + UseSwitch + ".png"));
            // Receiver tests for Data1 to Data3 have their own images, while Data4 to Data9 share
            // the Datan image and identical text. Each asks for the interference attenuators to be
            // removed first.
            AddConnection(new VFConnectionSetup("Receiver Test Data1", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data1 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiReceiverMeasurementData1" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Data2", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data2 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiReceiverMeasurementData2" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Data3", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiReceiverMeasurementData3" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Data4", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiReceiverMeasurementDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Data5", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiReceiverMeasurementDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Data6", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiReceiverMeasurementDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Data7", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiReceiverMeasurementDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Data8", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiReceiverMeasurementDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Data9", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiReceiverMeasurementDatan" + UseSwitch + ".png"));
            // In the common-mode interference entries, Clock, Data0 and Data1 have their own
            // images, and Data2 to Data9 share the DataX image. All of them probe Clock N and
            // Data0 N on scope channels 1 and 2, whichever lane carries the interference.
            AddConnection(new VFConnectionSetup("Receiver Inferference Test Clock", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Clock.", @"MIPI\ConnectionCommonModeInterferenceClock" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test Data0", "Connect all ParBERT output channels to the test fixture of the DUT. \\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data0.", @"MIPI\ConnectionCommonModeInterferenceData0" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test Data1", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data1.", @"MIPI\ConnectionCommonModeInterferenceData1" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test Data2", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data2.", @"MIPI\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test Data3", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test Data4", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test Data5", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test Data6", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test Data7", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test Data8", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test Data9", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            // BTA uses three scope channels: Clock N, Data0 N and Data0 P.
            AddConnection(new VFConnectionSetup("BTA Test", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Connect Clock Complement (Cn) to channel 1, Data0 Complement (Dn) to channel 2 and Data0 (Dp) to channel 3 of the DSO using 2 high impedance browser probes.\\par ", @"MIPI\ConnectionMipiReceiverBTA" + UseSwitch + ".png"));
            // The V_HYST dynamic entries inject the signal generator into one LP line at a time.
            // The p-side clock names share one image and one text, as do the n-side ones. Data0p
            // and Data0n have their own entries, and one DataX entry serves the other data
            // channels.
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Clockp", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Clockp using  " +
                "one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.", @"MIPI\ConnectionCommonModeInterferenceSEClockp" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Clock0p", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Clockp using  " +
                "one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.", @"MIPI\ConnectionCommonModeInterferenceSEClockp" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Clock1p", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Clockp using  " +
                "one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.", @"MIPI\ConnectionCommonModeInterferenceSEClockp" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Clock2p", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Clockp using  " +
                "one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.", @"MIPI\ConnectionCommonModeInterferenceSEClockp" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Clockn", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Clockn using  " +
                "one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.", @"MIPI\ConnectionCommonModeInterferenceSEClockn" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Clock2n", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Clockn using  " +
                "one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.", @"MIPI\ConnectionCommonModeInterferenceSEClockn" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Clock0n", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Clockn using  " +
                "one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.", @"MIPI\ConnectionCommonModeInterferenceSEClockn" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Clock1n", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Clockn using  " +
                "one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.", @"MIPI\ConnectionCommonModeInterferenceSEClockn" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Data0p", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Data0p using  " +
                "one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.", @"MIPI\ConnectionCommonModeInterferenceSEData0p" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Data0n", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Data0n using  " +
                "one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator. ", @"MIPI\ConnectionCommonModeInterferenceSEData0n" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic DataX", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of the data channel using  " +
                "one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator. ", @"MIPI\ConnectionCommonModeInterferenceSEDataX" + UseSwitch + ".png"));

            // MIPI 7&3G
            AddConnection(new VFConnectionSetup("Receiver Test 7G3G ", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiClockInterference" + UseSwitch + ".png"));
            // The 7G3G entries add the Delay Control Input jitter setups. DataN feeds only the
            // lane under test, and Data feeds all data generators through 5:1 power dividers.
            AddConnection(new VFConnectionSetup("Receiver Test 7G3G Clock", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\ConnectionMipiClockInterference" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 7G3G DataN", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the output of the 81150A to the Delay Control Input(s) of the Lane Under Test.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\Mipi7G3GJitterSingle" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 7G3G Data", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the output of either of the 81150A channels to the Delay Control Input of all the data generators, using 5:1 power dividers.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI\Mipi7G3GJitterAll" + UseSwitch + ".png"));
            // Sinusoidal jitter calibration with the variable ISI box or the ISI trace on Data0.
            // Both measure the clock on channel 1 and Data0 differentially on channel 2.
            AddConnection(new VFConnectionSetup("Sin Jitter Calibration Data0 variableISI", "Connect the variable ISI box to the signal path of Data0, as shown in the figure.\\par " +
                "Please connect the clock to channel 1 directly and Data0 to channel 2 differentially (100 ohm terminated)\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\ConnectionVariableISICalibration" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Sin Jitter Calibration Data0 IsiTrace", "Connect the ISI trace to the signal path of Data0, as shown in the figure.\\par " +
                "Please connect the clock to channel 1 directly and Data0 to channel 2 differentially (100 ohm terminated)\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\ConnectionIsiTraceCalibration" + UseSwitch + ".bmp"));
            // Skew calibration with the ISI element in the Data0 path, one entry for each ISI
            // source.
            AddConnection(new VFConnectionSetup("Variable ISI Skew Calibration", "Connect the SMA outputs  of Clk+, D0+, and D1+ directly to the scope inputs.\\par " +
                "Connect the variable ISI box to the signal path of Data0, as shown in the figure.\\par ", @"MIPI\ConnectionVariableISISkewCalibration" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("ISI Trace Skew Calibration", "Connect the SMA outputs  of Clk+, D0+, and D1+ directly to the scope inputs. " +
                "Connect the ISI trace to the signal path of Data0, as shown in the figure.\\par ", @"MIPI\ConnectionISITraceSkewCalibration" + UseSwitch + ".bmp"));
            // Four individual-lane jitter entries cover each ISI source with and without an active
            // Delay Control Input. The text asks for the ISI element on the lane under test,
            // whereas the figure shows it on Data0.
            AddConnection(new VFConnectionSetup("Receiver Test Jitter Individual DCIActive With MiritroBox", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input (DCI) of the HS Data Generator(s).\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Datan Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} In the figure Miritro Box is connected to Data0 channel. But please connect it to the channel which is under test.", @"MIPI\ConnectionMipiJitterDataIndividualDCIActiveMiritroBox" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Jitter Individual DCIActive With ISITrace", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input (DCI) of the HS Data Generator(s).\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Datan Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} In the figure ISI trace is connected to Data0 channel. But please connect it to the channel which is under test.", @"MIPI\ConnectionMipiJitterDataIndividualDCIActiveISITrace" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Jitter Individual With MiritroBox", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input (DCI) of the HS Data Generator(s).\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Datan Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} In the figure Miritro Box is connected to Data0 channel. But please connect it to the channel which is under test.", @"MIPI\ConnectionMipiJitterDataIndividualMiritroBox" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test Jitter Individual With ISITrace", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input (DCI) of the HS Data Generator(s).\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Datan Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} In the figure ISI trace is connected to Data0 channel. But please connect it to the channel which is under test.", @"MIPI\ConnectionMipiJitterDataIndividualISITrace" + UseSwitch + ".png"));
            // Single-lane sinusoidal jitter calibration. The Data0 All variant registered earlier
            // uses the multiple-lanes image instead.
            AddConnection(new VFConnectionSetup("Sin Jitter Calibration Data0", "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI\ConnectionSJCalibration" + UseSwitch + ".bmp"));
            // Single channel skew compares Clk+ and D0+. The two ISI variants that follow compare
            // Data0p with Data0n instead, with the ISI element on Data0p only.
            AddConnection(new VFConnectionSetup("Single Channel Skew Measurement", "Connect the SMA outputs  of Clk+ and D0+ directly to the scope inputs.\\par ", @"MIPI\ConnectionMipiSingleChannelSkewCalibration" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Single Channel Skew With Miritro Box", "Connect the SMA outputs of Data0p and Data0n directly to the scope inputs.\\par " +
                "\\b{Important:Make sure the Variable ISI box is connected only to the signal path of Data0p, as shown in the figure.}", @"MIPI\ConnectionMipiSingleChannelSkewCalibrationWithMiritroBox" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Single Channel Skew With ISI Trace", "Connect the SMA outputs of Data0p and Data0n directly to the scope inputs.\\par " +
                "\\b{Important:Make sure the ISI trace is connected only to the signal path of Data0p, as shown in the figure.}", @"MIPI\ConnectionMipiSingleChannelSkewCalibrationWithIsiTrace" + UseSwitch + ".bmp"));
            // The 3G set starts here. Its images live under MIPI_3G and still take the UseSwitch
            // suffix, and the names carry a 3G marker.
            AddConnection(new VFConnectionSetup("ISI Calibration Clock 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI_3G\ConnectionMipiReceiverMeasurement" + UseSwitch + ".png"));
            // 3G Data0 ISI calibration comes in plain, variable ISI box and ISI trace variants.
            // The 3G eye-opening entries that follow always include the Delay Control Input.
            AddConnection(new VFConnectionSetup("ISI Calibration Data0 3G", "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\IntrinsicIsiCalibrationData0" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("ISI Calibration Data0 3G WithMiritroBox", "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes.\\par " +
                "Connect the variable ISI box to the signal path of Data0, as shown in the figure.\\par ", @"MIPI_3G\ConnectionMipiIntrinsicISICalibrationWithMiritroBox" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("ISI Calibration Data0 3G WithISITrace", "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes. "+
                "Connect the ISI trace to the signal path of Data0, as shown in figure.\\par ", @"MIPI_3G\ConnectionMipiIntrinsicISICalibrationWithISITrace" + UseSwitch + ".bmp"));

            AddConnection(new VFConnectionSetup("Eye Opening Calibration 3G WithMiritroBox", "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.\\par " +
                "Connect the variable ISI box to the signal path of Data0, as shown in figure. Also connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par ", @"MIPI_3G\ConnectionEyeOpeningWithDCIActiveAndMiritroBox" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Eye Opening Calibration 3G WithISITrace", "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.\\par " +
                "Connect the ISI trace to the signal path of Data0, as shown in figure. Also connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par ", @"MIPI_3G\ConnectionEyeOpeningWithDCIActiveAndISITrace" + UseSwitch + ".bmp"));

            // 3G ISI calibration for Data1 has its own image, and Data2 to Data7 share the Datan
            // image. The 3G set stops at Data7 instead of Data9.
            AddConnection(new VFConnectionSetup("ISI Calibration Data1 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\IntrinsicIsiCalibrationData1" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("ISI Calibration Data2 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("ISI Calibration Data3 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("ISI Calibration Data4 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("ISI Calibration Data5 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("ISI Calibration Data6 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("ISI Calibration Data7 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\IntrinsicIsiCalibrationDatan" + UseSwitch + ".bmp"));

            // In 3G jitter calibration the clock entry puts the jitter on the clock generator's
            // Delay Control Input. Data1 to Data7 put it on the data generators and share the
            // Datan image.
            AddConnection(new VFConnectionSetup("Jitter Calibration Clock 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Clock Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI_3G\ConnectionMipiJitterClock" + UseSwitch + ".png"));
            // Two 3G Data0 sinusoidal jitter entries: a single-lane one, and an All one in which
            // the jitter reaches Data0 through the 5:1 power divider later used in the test.
            AddConnection(new VFConnectionSetup("Sin Jitter Calibration Data0 3G", "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\ConnectionMipiSJCalibration" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Sin Jitter Calibration Data0 3G All", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s) for Data 0, through the 5:1 Power Divider that will be used during the test.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 directly and the data signal to channel 2 differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\ConnectionMipiSJCalMultipleLane" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data1 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI_3G\ConnectionMipiJitterDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data2 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI_3G\ConnectionMipiJitterDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data3 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI_3G\ConnectionMipiJitterDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data4 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI_3G\ConnectionMipiJitterDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data5 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI_3G\ConnectionMipiJitterDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data6 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI_3G\ConnectionMipiJitterDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Jitter Calibration Data7 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI_3G\ConnectionMipiJitterDatan" + UseSwitch + ".png"));

            // 3G system skew has three further steps, up to D6 and D7. Its channel calibration
            // covers Clock and Data0 to Data7, with Data4 to Data7 sharing the Datan image.
            AddConnection(new VFConnectionSetup("System Skew Calibration 3G", "Connect the SMA outputs  of Clk+, D0+, and D1+ directly to the scope inputs.\\par " +
                "\\b{Important:Connect ALL above listed channels, not only the one you currently want to use for the selected DUT}", @"MIPI_3G\ConnectionMipiSystemSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("System Skew Calibration 3G2", "Connect the SMA outputs  of D2+ to Channel1, D3+ tp Channel3 and keep D0+ at Channel2 of the scope inputs.", @"MIPI_3G\ConnectionMipiSystemSkewCalibration2" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("System Skew Calibration 3G3", "Connect the SMA outputs  of D4+ to Channel1, D5+ tp Channel3 and keep D0+ at Channel2 of the scope inputs. ", @"MIPI_3G\ConnectionMipiSystemSkewCalibration3" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("System Skew Calibration 3G4", "Connect the SMA outputs  of D6+ to Channel1, D7+ tp Channel3 and keep D0+ at Channel2 of the scope inputs. ", @"MIPI_3G\ConnectionMipiSystemSkewCalibration4" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration 3G Clock", "Connect the outputs of the clock to the differential probe heads N5380A by using just the positive connectors each or directly to the scope inputs.", @"MIPI_3G\ConnectionMipiClockSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration 3G Data0", "Connect the outputs of Data0 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs.", @"MIPI_3G\ConnectionMipiData0SkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration 3G Data1", "Connect the outputs of Data1 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs.", @"MIPI_3G\ConnectionMipiData1SkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration 3G Data2", "Connect the outputs of Data2 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs.", @"MIPI_3G\ConnectionMipiData2SkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration 3G Data3", "Connect the outputs of Data3 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs.", @"MIPI_3G\ConnectionMipiData3SkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration 3G Data4", "Connect the outputs of Data3 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs.", @"MIPI_3G\ConnectionMipiDatanSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration 3G Data5", "Connect the outputs of Data3 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs.", @"MIPI_3G\ConnectionMipiDatanSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration 3G Data6", "Connect the outputs of Data3 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs.", @"MIPI_3G\ConnectionMipiDatanSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Channel Calibration 3G Data7", "Connect the outputs of Data3 to the differential probe heads N5380A by using just the positive connectors each or connect them directly to the scope inputs.", @"MIPI_3G\ConnectionMipiDatanSkewCalibration" + UseSwitch + ".png"));


            // The 3G LP calibrations follow the non-3G scheme: interference first, then Clock and
            // Data0 to Data3 with their own images, and the remaining lanes on the Datan image.
            AddConnection(new VFConnectionSetup("LP Levels Calibration Interference 3G", "Connect the output of the signal generator to the Normal LP signal path of Data0 using one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.\\par " +
                "In case attenuators are connected to the LP data path of the interference channel, remove them from there.\\par " + "Connect the scope input channels as shown.", @"MIPI_3G\ConnectionMipiLpAmplitudeCalibrationInterferenceSE" + UseSwitch + ".png"));


            AddConnection(new VFConnectionSetup("LP Levels Calibration 3G Clock", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Clockp) to channel 1, Complement (Clockn) to channel 2.", @"MIPI_3G\ConnectionMipiLpClockAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration 3G Data0", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI_3G\ConnectionMipiLpData0AmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration 3G Data1", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI_3G\ConnectionMipiLpData1AmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration 3G Data2", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI_3G\ConnectionMipiLpData2AmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration 3G Data3", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI_3G\ConnectionMipiLpData3AmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration 3G Data4", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI_3G\ConnectionMipiLpDatanAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration 3G Data7", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI_3G\ConnectionMipiLpDatanAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration 3G Data5", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI_3G\ConnectionMipiLpDatanAmplitudeCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("LP Levels Calibration 3G Data6", "Connect the outputs of the filter box to the single ended high impedance probe of the scope,\\par " +
                "Normal (Dp) to channel 1, Complement (Dn) to channel 2.", @"MIPI_3G\ConnectionMipiLpDatanAmplitudeCalibration" + UseSwitch + ".png"));

            // The 3G interference and interference skew entries use the same two chains as the
            // non-3G set: two dividers with two attenuators, or one divider with one attenuator
            // and a terminator.
            AddConnection(new VFConnectionSetup("Interference Calibration 3G", "Connect the output of the signal generator to the HS signal path of Data0 using one power splitter, two power dividers, and two 6 dB attenuators.\\par " +
                "In case attenuators are connected to the HS data path of the interference channel, remove them from there.\\par " +
                "Connect the scope input channels as shown.", @"MIPI_3G\ConnectionMipiInterferenceCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Interference Calibration Single Ended 3G", "Connect the output of the signal generator to the Normal LP signal path of Data0 using one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.\\par " +
                "In case attenuators are connected to the LP data path of the interference channel, remove them from there.\\par " +
                "Connect the scope input channels as shown.", @"MIPI_3G\ConnectionMipiInterferenceCalibrationSE" + UseSwitch + ".png"));

            AddConnection(new VFConnectionSetup("Interference Skew Calibration 3G", "Connect the signal source output to the HS signal path of Data0using one power splitter, two power dividers, and two 6 dB attenuators.\\par " +
                "In case attenuators are connected to the HS data path of the interference channel, remove them from there.\\par " +
                "Connect the scope input channels as shown.", @"MIPI_3G\ConnectionMipiInterferenceSkewCalibration" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Interference Skew Calibration Single 3G", "Connect the output of the signal generator to the HS signal path of Data0 using one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator.\\par " +
                            "In case attenuators are connected to the HS data path of the interference channel, remove them from there.\\par " +
                            "Connect the scope input channels as shown.", @"MIPI_3G\ConnectionMipiInterferenceSkewCalibrationSingle" + UseSwitch + ".png"));

            // In the 3G receiver tests, Data1 to Data3 have their own images and Data4 to Data7
            // share Datan. The Jitter entry adds the Delay Control Input connection.
            AddConnection(new VFConnectionSetup("Receiver Test 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiReceiverMeasurement" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 3G Data1", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data1 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiReceiverMeasurementData1" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 3G Data2", "Connect all ParBERT output to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data2 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiReceiverMeasurementData2" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 3G Data3", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiReceiverMeasurementData3" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 3G Data4", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiReceiverMeasurementDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 3G Data5", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiReceiverMeasurementDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 3G Data6", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiReceiverMeasurementDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 3G Data7", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data3 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiReceiverMeasurementDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 3G Jitter", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s).\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiJitterDatan" + UseSwitch + ".png"));

            // In 3G common-mode interference, Data0 and Clock have their own images, and Data1 to
            // Data7 share DataX.
            AddConnection(new VFConnectionSetup("Receiver Inferference Test 3G Data0", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data0.", @"MIPI_3G\ConnectionCommonModeInterferenceData0" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test 3G Clock", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Clock.", @"MIPI_3G\ConnectionCommonModeInterferenceClock" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test 3G Data1", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data1.", @"MIPI_3G\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test 3G Data2", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data2.", @"MIPI_3G\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test 3G Data3", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI_3G\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test 3G Data4", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI_3G\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test 3G Data5", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI_3G\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test 3G Data6", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI_3G\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Inferference Test 3G Data7", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Remove attenuators from the HS data path at the interference channel if there are any.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} Use two power divider and two 6 dB attenuators to add the interference signal on Data3.", @"MIPI_3G\ConnectionCommonModeInterferenceDataX" + UseSwitch + ".png"));
            // The 3G BTA and V_HYST entries mirror the non-3G ones, with a single Clockp and a
            // single Clockn entry in place of numbered clocks.
            AddConnection(new VFConnectionSetup("BTA Test 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Connect Clock Complement (Cn) to channel 1, Data0 Complement (Dn) to channel 2 and Data0 (Dp) to channel 3 of the DSO using 2 high impedance browser probes. ", @"MIPI_3G\ConnectionMipiReceiverBTA" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Clockp 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Clockp using one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator. ", @"MIPI_3G\ConnectionCommonModeInterferenceSEClockp" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Clockn 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Clockn using one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator. ", @"MIPI_3G\ConnectionCommonModeInterferenceSEClockn" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Data0p 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Data0p using one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator. ", @"MIPI_3G\ConnectionCommonModeInterferenceSEData0p" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic Data0n 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of Data0n using one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator. ", @"MIPI_3G\ConnectionCommonModeInterferenceSEData0n" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Test 2.1.4 V_HYST Dynamic DataX 3G", "Connect all ParBERT output channels to the test fixture of the DUT.\\par" +
                " Remove attenuators from the HS data path at the interference channel if there are any.\\par" +
                " Connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 of the DSO. Connect the output of the signal generator to the LP signal path of the data channel using one power splitter, one power divider, one 6 dB attenuator and one 50 Ohm terminator. ", @"MIPI_3G\ConnectionCommonModeInterferenceSEDataX" + UseSwitch + ".png"));

            // 3G jitter routing: Clock, Data0 and DataN feed the lane under test, while Data feeds
            // all data generators through 5:1 power dividers.
            AddConnection(new VFConnectionSetup("Receiver Test 3G Jitter Clock", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the output of the 81150A to the Delay Control Input(s) of the Lane Under Test.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiJitterClock" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 3G Jitter Data0", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the output of the 81150A to the Delay Control Input(s) of the Lane Under Test.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiJitterData0" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 3G Jitter DataN", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the output of the 81150A to the Delay Control Input(s) of the Lane Under Test.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiJitterDatan" + UseSwitch + ".png"));
            AddConnection(new VFConnectionSetup("Receiver Test 3G Jitter Data", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the output of either of the 81150A channels to the Delay Control Inputs of all the data generators, using 5:1 power dividers.\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Data0 Complement (Dn) to channel 2 using 2 high impedance browser probes.", @"MIPI_3G\ConnectionMipiJitterDataAll" + UseSwitch + ".png"));
            // 3G sinusoidal jitter calibration and skew calibration, each with the variable ISI
            // element or the ISI trace on Data0.
            AddConnection(new VFConnectionSetup("Sin Jitter Calibration Data0 3G variableISI", "Connect the variable ISI trace to the signal path of Data0, as shown in the figure.\\par " +
                "The clock signal needs to be connected to channel 1 directly and data signal needs to be connected differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\ConnectionMipiVariableISICalibration" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Sin Jitter Calibration Data0 3G IsiTrace", "Connect the ISI trace to the signal path of Data0, as shown in the figure.\\par " +
                "The clock signal needs to be connected to channel 1 directly and data signal needs to be connected differentially (100 ohm termination).\\par " +
                "If there is no Replica trace, please connect outputs of Data0 to the differential probe heads N5380A and use the embedding feature of the oscilloscope.", @"MIPI_3G\ConnectionMipiISITraceCalibration" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Variable ISI Skew Calibration 3G", "Connect the SMA outputs  of Clk+, D0+, and D1+ directly to the scope inputs.\\par " +
                "Connect the variable ISI box to the signal path of Data0, as shown in the figure.\\par ", @"MIPI_3G\ConnectionMipiVariableISISkewCalibration" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("ISI Trace Skew Calibration 3G", "Connect the SMA outputs  of Clk+, D0+, and D1+ directly to the scope inputs. " +
                "Connect the ISI trace to the signal path of Data0, as shown in the figure.\\par ", @"MIPI_3G\ConnectionMipiISITraceSkewCalibration" + UseSwitch + ".bmp"));
            // The 3G jitter tests come as All and Individual, each with a variable ISI box or an
            // ISI trace. All four ask the user to place the ISI element on the lane under test.
            AddConnection(new VFConnectionSetup("Receiver Test Jitter 3G All With MiritroBox", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input (DCI) of the HS Data Generator(s).\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Datan Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} In the figure Miritro Box is connected to Data0 channel. But please connect it to the channel which is under test.", @"MIPI_3G\ConnectionMipiJitterDataAllMiritroBox" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Receiver Test Jitter 3G All With ISITrace", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input (DCI) of the HS Data Generator(s).\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Datan Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} In the figure ISI trace is connected to Data0 channel. But please connect it to the channel which is under test.", @"MIPI_3G\ConnectionMipiJitterDataAllISITrace" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Receiver Test Jitter 3G Individual With MiritroBox", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input (DCI) of the HS Data Generator(s).\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Datan Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} In the figure Miritro Box is connected to Data0 channel. But please connect it to the channel which is under test.", @"MIPI_3G\ConnectionMipiJitterDataIndividualMiritroBox" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Receiver Test Jitter 3G Individual With ISITrace", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input (DCI) of the HS Data Generator(s).\\par " +
                "For clock to data alignment connect Clock Complement (Cn) to channel 1 and Datan Complement (Dn) to channel 2 using 2 high impedance browser probes.\\par " +
                "{\\b Important:} In the figure ISI trace is connected to Data0 channel. But please connect it to the channel which is under test.", @"MIPI_3G\ConnectionMipiJitterDataIndividualISITrace" + UseSwitch + ".bmp"));
            // The 3G single channel skew entries match the non-3G ones, using the MIPI_3G images.
            AddConnection(new VFConnectionSetup("Single Channel Skew Measurement 3G", "Connect the SMA outputs  of Clk+ and D0+ directly to the scope inputs.\\par ", @"MIPI_3G\ConnectionMipiSingleChannelSkewCalibration" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Single Channel Skew With Miritro Box 3G", "Connect the SMA outputs  of Data0p and Data0n directly to the scope inputs.\\par " +
                "\\b{Important:Make sure the Variable ISI box is connected only to the signal path of Data0p, as shown in the figure.}", @"MIPI_3G\ConnectionMipiSingleChannelSkewCalibrationWithMiritroBox" + UseSwitch + ".bmp"));
            AddConnection(new VFConnectionSetup("Single Channel Skew With ISI Trace 3G", "Connect the SMA outputs  of Data0p and Data0n directly to the scope inputs.\\par " +
                "\\b{Important:Make sure the ISI trace is connected only to the signal path of Data0p, as shown in the figure.}", @"MIPI_3G\ConnectionMipiSingleChannelSkewCalibrationWithIsiTrace" + UseSwitch + ".bmp"));
            // These two entries use fixed image names that already contain Switch, so
            // SwitchAvailable does not change them.
            AddConnection(new VFConnectionSetup("Sin Jitter Calibration", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s) for Data 0, through the 5:1 Power Divider that will be used during the test.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI\Mipi7G3GJitterSingleSwitch.png"));
            AddConnection(new VFConnectionSetup("Sin Jitter Calibration All", "Connect all ParBERT output channels to the test fixture of the DUT.\\par " +
                "Connect the jitter generator output to the Delay Control Input of the HS Data Generator(s) for Data 0, through the 5:1 Power Divider that will be used during the test.\\par " +
                "For calibration of total jitter apply the clock signal to channel 1 and the data signal to channel 2 using 2 high impedance browser probes attached as close as possible to the receiver pins of the DUT.", @"MIPI\Mipi7G3GJitterAllSwitch.png"));

            // The 3G_7G variable ISI entry describes only where the ISI box goes. It takes the
            // Data0 jitter image from the MIPI folder with the UseSwitch suffix.
            AddConnection(new VFConnectionSetup("Sin Jitter Calibration Data0 3G_7G variableISI", "Connect the variable ISI box to the signal path of Data0, as shown in the figure.\\par ", @"MIPI\ConnectionMipiJitterData0" + UseSwitch + ".png"));

            // The cable eye measurement entries use images at the image root without UseSwitch,
            // and the high variants reuse the text and image of their normal counterparts. The
            // clock goes to scope channel 1 and the data lane to channel 3, with the trigger taken
            // from a clock module.
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs Data 0", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D0 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"ConnectionMipiCableMeasurementD0.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs Data 1", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D1 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"ConnectionMipiCableMeasurementD1.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs Data 2", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D2 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"ConnectionMipiCableMeasurementD2.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs high Data 0", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D0 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"ConnectionMipiCableMeasurementD0.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs high Data 1", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D1 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"ConnectionMipiCableMeasurementD1.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs high Data 2", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D2 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"ConnectionMipiCableMeasurementD2.png"));
            // The software variants keep the same scope wiring and trigger instruction but have
            // their own images.
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs Data 0", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps.\n" +
                "Connect Clk to Channel 1 and D0 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with with AuxTrigIn on the back side of the oscilloscope.", @"ConnectionMipiCableMeasurementSwTTCsD0.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs Data 1", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps.\n" +
                "Connect Clk to Channel 1 and D1 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"ConnectionMipiCableMeasurementSwTTCsD1.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs Data 2", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps.\n" +
                "Connect Clk to Channel 1 and D2 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"ConnectionMipiCableMeasurementSwTTCsD2.png"));
            // The four-channel variants give only the cable instruction. The hardware and high
            // ones share one image, and the software one has its own.
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs 4 channel", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-P and an appropeate set of TTCs.\\par ", @"ConnectionMipiCableMeasurement4chan.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs 4 channel high", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-P and an appropeate set of TTCs.\\par ", @"ConnectionMipiCableMeasurement4chan.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs 4 channel", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps." +
                "\n", @"ConnectionMipiCableMeasurementSwTTCs4chan.png"));

            // The 3G cable entries repeat the cable scheme with Mipi_3G images and take the
            // trigger from the clock module instead of the second one.
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs Data 0 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D0 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurementD0.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs Data 1 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D1 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurementD1.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs Data 2 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D2 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurementD2.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs high Data 0 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D0 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurementD0.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs high Data 1 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D1 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurementD1.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs high Data 2 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D2 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurementD2.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs Data 0 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps.\\par " +
                "Connect Clk to Channel 1 and D0 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the clock module with with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurementSwTTCsD0.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs Data 1 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps.\\par " +
                "Connect Clk to Channel 1 and D1 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurementSwTTCsD1.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs Data 2 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps.\\par " +
                "Connect Clk to Channel 1 and D2 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurementSwTTCsD2.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs 4 channel 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-P and an appropriate set of TTCs.\\par " +
                "{\\b Important:} Connect TrigOut of the clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurement4chan.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs 4 channel high 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-P and an appropriate set of TTCs.\\par " +
                "{\\b Important:} Connect TrigOut of the clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurement4chan.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs 4 channel 3G", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps." +
                "\\par {\\b Important:} Connect TrigOut of the clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_3G\ConnectionMipiCableMeasurementSwTTCs4chan.png"));

            // Mixed jitter calibration at TP1 puts Clk and D0 on scope channels 1 and 3 with the
            // trigger from a clock module. The hardware and software variants differ only in their
            // image.
            AddConnection(new VFConnectionSetup("Jitter Calibration TP1 Cable Mixed", "Connect Clk and the D0 output with the oscilloscope channels 1 and 3.\\par " +
                "{\\b Note:} Connect TrigOut of the right E4809A clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_Mixed\ConnectionMipiJitterCalibrationTP1Cable.png"));
            AddConnection(new VFConnectionSetup("Jitter Calibration TP1 Cable SW-TTCs Mixed", "Connect Clk and the D0 output with the oscilloscope channels 1 and 3.\\par " +
                "{\\b Note:} Connect TrigOut of the right E4809A clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_Mixed\ConnectionMipiJitterCalibrationTP1SwTTCsCable.png"));

            // The Mixed cable entries repeat the non-3G cable scheme with images under Mipi_Mixed.
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs Data 0 Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D0 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_Mixed\ConnectionMipiCableMeasurementD0.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs Data 1 Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D1 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_Mixed\ConnectionMipiCableMeasurementD1.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs Data 2 Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D2 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_Mixed\ConnectionMipiCableMeasurementD2.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs high Data 0 Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D0 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_Mixed\ConnectionMipiCableMeasurementD0.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs high Data 1 Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D1 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_Mixed\ConnectionMipiCableMeasurementD1.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs high Data 2 Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps and an appropriate set of TTCs.\\par " +
                "Connect Clk to Channel 1 and D2 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_Mixed\ConnectionMipiCableMeasurementD2.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs Data 0 Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps.\\par " +
                "Connect Clk to Channel 1 and D0 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_Mixed\ConnectionMipiCableMeasurementSwTTCsD0.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs Data 1 Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps.\\par " +
                "Connect Clk to Channel 1 and D1 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_Mixed\ConnectionMipiCableMeasurementSwTTCsD1.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs Data 2 Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps. \\par " +
                "Connect Clk to Channel 1 and D2 to Channel 3 of the oscilloscope.\\par {\\b Important:} Connect TrigOut of the second clock module with AuxTrigIn on the back side of the oscilloscope.", @"Mipi_Mixed\ConnectionMipiCableMeasurementSwTTCsD2.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs 4 channel Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-P and an appropriate set of TTCs.\\par ", @"Mipi_Mixed\ConnectionMipiCableMeasurement4chan.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with TTCs 4 channel high Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-P and an appropriate set of TTCs.\\par ", @"Mipi_Mixed\ConnectionMipiCableMeasurement4chan.png"));
            AddConnection(new VFConnectionSetup("Cable Data Eye Measurement with Software TTCs 4 channel Mixed", "Connect the ParBERT outputs to the one end of the cable and the other end to the oscilloscope using two TPA-Ps." +
                "", @"Mipi_Mixed\ConnectionMipiCableMeasurementSwTTCs4chan.png"));

            // Dynamic
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data0 to Channel3.\\par Configure your DUT to output the video mode with the {\\b highest supported data rate}.", @"ConnectionMipiDiff_2channel_SMA.png"));
            // In the dynamic entries the DUT drives the scope directly. The two-channel
            // differential entries put Clock on channel 1 and one data lane on channel 3, and the
            // single-lane names state that lane in the text. All of them share one image.
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA Clk", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data0 to Channel3.\\par Configure your DUT to output the video mode with the {\\b highest supported data rate}.", @"ConnectionMipiDiff_2channel_SMA.png"));
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA D0", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data0 to Channel3.\\par Configure your DUT to output the video mode with the {\\b highest supported data rate}.", @"ConnectionMipiDiff_2channel_SMA.png"));
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA D1", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data1 to Channel3.\\par Configure your DUT to output the video mode with the {\\b highest supported data rate}.", @"ConnectionMipiDiff_2channel_SMA.png"));
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA D2", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data2 to Channel3.\\par Configure your DUT to output the video mode with the {\\b highest supported data rate}.", @"ConnectionMipiDiff_2channel_SMA.png"));
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA D0-D1", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data0 to Channel3.\\par Configure your DUT to output the video mode with the {\\b highest supported data rate}.", @"ConnectionMipiDiff_2channel_SMA.png"));
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA D0-D2", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data1 to Channel3.\\par Configure your DUT to output the video mode with the {\\b highest supported data rate}.", @"ConnectionMipiDiff_2channel_SMA.png"));
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA D1-D2", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data2 to Channel3.\\par Configure your DUT to output the video mode with the {\\b highest supported data rate}.", @"ConnectionMipiDiff_2channel_SMA.png"));
            // The range variants ask the DUT for a list of output frequencies instead of the
            // highest data rate.
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA range", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data0 to Channel3.\\par Configure your DUT to output {\\b 27MHz (or 25MHz), 74.25MHz, 148.5MHz, or 222.75MHz, and, if not already covered, the highest DUT-supported frequency}.", @"ConnectionMipiDiff_2channel_SMA.png"));
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA range D0", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data0 to Channel3.\\par Configure your DUT to output {\\b 27MHz (or 25MHz), 74.25MHz, 148.5MHz, or 222.75MHz, and, if not already covered, the highest DUT-supported frequency}.", @"ConnectionMipiDiff_2channel_SMA.png"));
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA range D1", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data1 to Channel3.\\par Configure your DUT to output {\\b 27MHz (or 25MHz), 74.25MHz, 148.5MHz, or 222.75MHz, and, if not already covered, the highest DUT-supported frequency}.", @"ConnectionMipiDiff_2channel_SMA.png"));
            AddConnection(new VFConnectionSetup("Differential 2 channel SMA range D2", "Connect the DUT to the Scope. " +
                "Connect Clock to Channel1 and Data2 to Channel3.\\par Configure your DUT to output {\\b 27MHz (or 25MHz), 74.25MHz, 148.5MHz, or 222.75MHz, and, if not already covered, the highest DUT-supported frequency}.", @"ConnectionMipiDiff_2channel_SMA.png"));

            // The single-ended entries put each lane's negative line on channel 1 and its positive
            // line on channel 2, all with one image. The three groups differ only in the requested
            // DUT mode: lowest data rate, 1080p, or highest data rate.
            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA Clk", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect Clk- (B) to Channel1 and Clk+ (A) to Channel2\\par Configure your DUT to output {\\b lowest supported data rate (typically 27 MHz)}", @"ConnectionMipiSing_2channel_SMA.PNG"));
            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA D0", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect D0- (B) to Channel1 and D0+ (A) to Channel2\\par Configure your DUT to output {\\b lowest supported data rate (typically 27 MHz)}", @"ConnectionMipiSing_2channel_SMA.PNG"));
            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA D1", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect D1- (B) to Channel1 and D1+ (A) to Channel2\\par Configure your DUT to output {\\b lowest supported data rate (typically 27 MHz)}", @"ConnectionMipiSing_2channel_SMA.PNG"));
            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA D2", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect D2- (B) to Channel1 and D2+ (A) to Channel2\\par Configure your DUT to output {\\b lowest supported data rate (typically 27 MHz)}", @"ConnectionMipiSing_2channel_SMA.PNG"));

            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA 1080p Clk", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect Clk- (B) to Channel1 and Clk+ (A) to Channel2\\par Configure your DUT to output {\\b 1080p@50Hz or 1080p@60Hz with 36 bit color depth}.", @"ConnectionMipiSing_2channel_SMA.PNG"));
            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA 1080p D0", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect D0- (B) to Channel1 and D0+ (A) to Channel2\\par Configure your DUT to output {\\b 1080p@50Hz or 1080p@60Hz with 36 bit color depth}.", @"ConnectionMipiSing_2channel_SMA.PNG"));
            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA 1080p D1", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect D1- (B) to Channel1 and D1+ (A) to Channel2\\par Configure your DUT to output {\\b 1080p@50Hz or 1080p@60Hz with 36 bit color depth}.", @"ConnectionMipiSing_2channel_SMA.PNG"));
            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA 1080p D2", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect D2- (B) to Channel1 and D2+ (A) to Channel2\\par Configure your DUT to output {\\b 1080p@50Hz or 1080p@60Hz with 36 bit color depth}.", @"ConnectionMipiSing_2channel_SMA.PNG"));

            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA HDR Clk", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect Clk- (B) to Channel1 and Clk+ (A) to Channel2\\par Configure your DUT to output the video mode with the {\\b highest data rate}.", @"ConnectionMipiSing_2channel_SMA.PNG"));
            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA HDR D0", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect D0- (B) to Channel1 and D0+ (A) to Channel2\\par Configure your DUT to output the video mode with the {\\b highest data rate}.", @"ConnectionMipiSing_2channel_SMA.PNG"));
            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA HDR D1", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect D1- (B) to Channel1 and D1+ (A) to Channel2\\par Configure your DUT to output the video mode with the {\\b highest data rate}.", @"ConnectionMipiSing_2channel_SMA.PNG"));
            AddConnection(new VFConnectionSetup("Single Ended 2 channel SMA HDR D2", "Connect the DUT to the Scope as shown in the image above. Connect GND (C) and GND (D) to SMA Probes. Connect D2- (B) to Channel1 and D2+ (A) to Channel2\\par Configure your DUT to output the video mode with the {\\b highest data rate}.", @"ConnectionMipiSing_2channel_SMA.PNG"));

            // The four-channel differential entries place Clk and D0 to D2 on scope channels 1 to
            // 4, once for the highest rate and once for the frequency range.
            AddConnection(new VFConnectionSetup("Differential 4 channel SMA", "Connect the DUT to the Scope as shown in the image above." +
                "\\par Connect Clk to Channel1, D0 to Channel2, D1 to Channel3 and D2 to Channel4\\par Configure your DUT to output the video mode with the {\\b highest supported data rate}.", @"ConnectionMipiDiff_4channel_SMA.png"));
            AddConnection(new VFConnectionSetup("Differential 4 channel SMA range", "Connect the DUT to the Scope as shown in the image above." +
                "\\par Connect Clk to Channel1, D0 to Channel2, D1 to Channel3 and D2 to Channel4\\par Configure your DUT to output {\\b 27MHz (or 25MHz), 74.25MHz, 148.5MHz, or 222.75MHz, and, if not already covered, the highest DUT-supported frequency}.", @"ConnectionMipiDiff_4channel_SMA.png"));

            #region Calibration

            // Swing Calibration Tables
            VFCalTable1dim SwingCalibrationTable1;
            // Six one-dimensional swing tables, HS and LP for Clock, Data0 and Data1, are created
            // by name, marked increasing along X and added to CalData. The three zero-dimensional
            // tables that follow are added by name only.
            SwingCalibrationTable1 = new VFCalTable1dim("Mipi_SwingCalibrationHSClock");
            // Declares X increasing for this table. The same setting is applied to all six swing
            // tables before each one is added.
            SwingCalibrationTable1.MonotonyX = TelbeRen.ValiFrame.Base.MonotonyType.Increasing;
            CalData.CalTables.Add(SwingCalibrationTable1);

            VFCalTable1dim SwingCalibrationTable2;
            SwingCalibrationTable2 = new VFCalTable1dim("Mipi_SwingCalibrationHSData0");
            SwingCalibrationTable2.MonotonyX = TelbeRen.ValiFrame.Base.MonotonyType.Increasing;
            CalData.CalTables.Add(SwingCalibrationTable2);

            VFCalTable1dim SwingCalibrationTable3;
            SwingCalibrationTable3 = new VFCalTable1dim("Mipi_SwingCalibrationHSData1");
            SwingCalibrationTable3.MonotonyX = TelbeRen.ValiFrame.Base.MonotonyType.Increasing;
            CalData.CalTables.Add(SwingCalibrationTable3);

            VFCalTable1dim SwingCalibrationTable4;
            SwingCalibrationTable4 = new VFCalTable1dim("Mipi_SwingCalibrationLPClock");
            SwingCalibrationTable4.MonotonyX = TelbeRen.ValiFrame.Base.MonotonyType.Increasing;
            CalData.CalTables.Add(SwingCalibrationTable4);

            VFCalTable1dim SwingCalibrationTable5;
            SwingCalibrationTable5 = new VFCalTable1dim("Mipi_SwingCalibrationLPData0");
            SwingCalibrationTable5.MonotonyX = TelbeRen.ValiFrame.Base.MonotonyType.Increasing;
            CalData.CalTables.Add(SwingCalibrationTable5);

            VFCalTable1dim SwingCalibrationTable6;
            SwingCalibrationTable6 = new VFCalTable1dim("Mipi_SwingCalibrationLPData1");
            SwingCalibrationTable6.MonotonyX = TelbeRen.ValiFrame.Base.MonotonyType.Increasing;
            CalData.CalTables.Add(SwingCalibrationTable6);

            // Zero-dimensional tables for worst-case skew, jitter phase and data skew, registered
            // in the same way.
            VFCalTable0dim WorstCaseSkew;
            WorstCaseSkew = new VFCalTable0dim("Mipi_WorstCaseSkew");
            CalData.CalTables.Add(WorstCaseSkew);

            VFCalTable0dim JitterPhase;
            JitterPhase = new VFCalTable0dim("Mipi_JitterPhase");
            CalData.CalTables.Add(JitterPhase);

            VFCalTable0dim DataSkew;
            DataSkew = new VFCalTable0dim("Mipi_DataSkewCalibration");
            CalData.CalTables.Add(DataSkew);

            #endregion


            // Everything from here on resolves hardware. A failed cast or lookup at any step lands
            // in the catch, and the later steps are not done.
            try
            {
                // The framework instrument is requested by the VFAgU7238A type and cast to
                // VFDvdFramework. The version string it reports replaces the default.
                m_DvdFramework = (VFDvdFramework)InstrumentManager.GetInstrument(typeof(VFAgU7238A));
                m_DvdFrameworkVersion = new VFVersion(m_DvdFramework.GetFrameworkVersion());

                // The first oscilloscope instrument, cast to VFAgDso. Later steps in this block
                // read its Offline flag and its Address.
                m_Dso = (VFAgDso)InstrumentManager.GetInstrument(typeof(IVFOscilloscope), 0);

                // A new pattern generator is created each time OnCreate runs. Its Reconnect event
                // is subscribed at the end of this block, after the calibration data is loaded.
                m_MipiPatternGenerator = new MipiPatternGenerator();

                // Index 0 goes to m_M8190_2 and index 1 to m_M8190_1, so M8190_1System is the
                // instrument at index 1. The M8000 object is fetched only outside plug-in mode.
                if (m_MipiConfiguration.Value == MipiParBERTConfigE.M8190A)
                {
                    m_M8190_2 = (VFAgM8190A)InstrumentManager.GetInstrument(typeof(VFAgM8190A), 0);
                    m_M8190_1 = (VFAgM8190A)InstrumentManager.GetInstrument(typeof(VFAgM8190A), 1);
                    if (!PlugInMode)
                        m_M8000 = (VFAgM8000)InstrumentManager.GetInstrument(typeof(VFAgM8000), 0);
                }
                else if (m_MipiConfiguration.Value == MipiParBERTConfigE.M8195A)
                {
                    // For M8195A this branch fetches the M8000 object (outside plug-in mode),
                    // three VFAgM8195A modules at indices 0 to 2, and the VFAgM8197A at index 0.
                    if (!PlugInMode)
                        m_M8000 = (VFAgM8000)InstrumentManager.GetInstrument(typeof(VFAgM8000), 0);
                    m_M8195_1 = (VFAgM8195A)InstrumentManager.GetInstrument(typeof(VFAgM8195A), 0);
                    m_M8195_2 = (VFAgM8195A)InstrumentManager.GetInstrument(typeof(VFAgM8195A), 1);
                    m_M8195_3 = (VFAgM8195A)InstrumentManager.GetInstrument(typeof(VFAgM8195A), 2);
                    m_M8197 = (VFAgM8197A)InstrumentManager.GetInstrument(typeof(VFAgM8197A), 0);
                }


                // The array holds the modules of the selected configuration. C# array covariance
                // lets a VFAgM8190A[] or VFAgM8195A[] be held as IVFArb[].
                IVFArb[] connectedAWGs;
                if (m_MipiConfiguration.Value == MipiParBERTConfigE.M8190A)
                    connectedAWGs = new VFAgM8190A[] { m_M8190_1, m_M8190_2 };
                else
                    connectedAWGs = new VFAgM8195A[] { m_M8195_1, m_M8195_2, m_M8195_3 };

                // Outside plug-in mode, the pattern generator receives the AWG array, the scope
                // and the flag true only when the M8000 object is offline.
                if (!PlugInMode)
                {
                    if (m_M8000.Offline)
                        m_MipiPatternGenerator.SetInstruments(connectedAWGs, true, m_Dso);
                }

                // An offline module contributes an empty string, so the array always has two
                // entries for M8190A and three for M8195A, and each position still identifies its
                // module. Example: M8195A with modules one and three online gives { address1,
                // empty, address3 }.
                string[] addressesAWGs;
                if (m_MipiConfiguration.Value == MipiParBERTConfigE.M8190A)
                    addressesAWGs = new string[] { m_M8190_1.Offline ? "" : m_M8190_1.Address, m_M8190_2.Offline ? "" : m_M8190_2.Address };
                else
                    addressesAWGs = new string[] { m_M8195_1.Offline ? "" : m_M8195_1.Address, m_M8195_2.Offline ? "" : m_M8195_2.Address, m_M8195_3.Offline ? "" : m_M8195_3.Address };

                //count how many instruments are in the station
                foreach (string address in addressesAWGs)
                {
                    // Counts the non-empty addresses; the example above yields 2.
                    if (address != "")
                        m_ConnectedAWGs++;
                }
                
                // In plug-in mode a PlugInDPhyEditor is built around the plug-in environment.
                // Otherwise a local DPhyEditor is tied to the M8000 object.
                if (PlugInMode)
                {
                    m_DPhyEditor = new PlugInDPhyEditor();
                    ((PlugInDPhyEditor)m_DPhyEditor).SetM8000StateCore(m_PlugInEnvironment, "CTS D-PHY Editor 1");
                    // Drops the last character of the enum name, so M8190A yields M8190 and M8195A
                    // yields M8195.
                    m_DPhyEditor.SetAWGModel(m_MipiConfiguration.Value.ToString().Substring(0, m_MipiConfiguration.Value.ToString().Length - 1));
                    if (m_MipiConfiguration.Value == MipiParBERTConfigE.M8195A)
                    {
                        // For M8195A the VFAgM8197A address is passed as it is, and the scope
                        // address only when the scope is online. M8190A passes an empty VFAgM8197A
                        // address.
                        m_DPhyEditor.SetInstruments(addressesAWGs, m_M8197.Address, m_Dso.Offline ? "" : m_Dso.Address);
                    }
                    else if (m_MipiConfiguration.Value == MipiParBERTConfigE.M8190A)
                    {
                        m_DPhyEditor.SetInstruments(addressesAWGs, "", m_Dso.Offline ? "" : m_Dso.Address);
                    }

                    // Because && binds tighter than ||, this reads as (M8190A and either module
                    // offline) or (M8195A and module one offline). Offline M8195A modules two and
                    // three do not switch the editor to offline mode.
                    if (m_MipiConfiguration.Value == MipiParBERTConfigE.M8190A && (m_M8190_1.Offline || m_M8190_2.Offline) ||
                        m_MipiConfiguration.Value == MipiParBERTConfigE.M8195A && m_M8195_1.Offline)
                    {
                        m_AWGsOffline = true;
                        m_DPhyEditor.SetAWGOfflineMode(true);
                    }
                    else
                        m_DPhyEditor.SetAWGOfflineMode(false);
                    
                }
                else
                {
                    // The local editor is given the M8000 object before any other setup call.
                    m_DPhyEditor = new Instruments.DPhyEditor();
                    ((Instruments.DPhyEditor)m_DPhyEditor).SetM8000(m_M8000);
                    // Same model string as in plug-in mode: the enum name without its last
                    // character.
                    m_DPhyEditor.SetAWGModel(m_MipiConfiguration.Value.ToString().Substring(0, m_MipiConfiguration.Value.ToString().Length - 1));
                    // The VFAgM8197A address stays empty when that instrument is null, as under
                    // M8190A, or offline.
                    string m8197adr = "";
                    if (m_M8197 != null && !m_M8197.Offline)
                        m8197adr = m_M8197.Address;
                    // This path passes the scope address whatever the scope's Offline state; that
                    // state is reported separately just after.
                    m_DPhyEditor.SetInstruments(addressesAWGs, m8197adr, m_Dso.Address);
                    // Outside plug-in mode an offline M8000 object alone also selects offline
                    // mode, in addition to the per-configuration AWG rules used in plug-in mode.
                    if (m_M8000.Offline || (m_MipiConfiguration.Value == MipiParBERTConfigE.M8190A && (m_M8190_1.Offline || m_M8190_2.Offline) ||
                        m_MipiConfiguration.Value == MipiParBERTConfigE.M8195A && m_M8195_1.Offline))
                    {
                        m_AWGsOffline = true;
                        m_DPhyEditor.SetAWGOfflineMode(true);
                    }
                    else
                        m_DPhyEditor.SetAWGOfflineMode(false);
                }

                // The scope offline flag is reported to the editor in both modes, after the AWG
                // offline flag.
                if (m_Dso.Offline)
                {
                    m_DPhyEditor.SetDSOOffline(true);
                }
                else
                {
                    m_DPhyEditor.SetDSOOffline(false);
                }

                // load calibration data from default directory
                string directory = System.IO.Path.Combine(VFDirectories.GetDirectory("Calibrations"), "DPhy");
                // Calibration data is loaded from the DPhy subfolder of the Calibrations directory
                // in every mode, including when the editor rather than the pattern generator
                // serves calibration tables.
                m_MipiPatternGenerator.LoadCalibrationData(directory);
                // Subscribed after loading. The handler is this station's OnReconnect.
                m_MipiPatternGenerator.Reconnect += OnReconnect;
            }
            catch (Exception ex)
            {
                // The exception message is appended to the log text, and the method returns false
                // to its caller.
                Log(VFLogSeverityTypeE.Critical, "Failed to initialize instruments. " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handler attached to the pattern generator's Reconnect event in OnCreate.
        /// </summary>
        public void OnReconnect(object sender, EventArgs e)
        {

        }




        #region CleanUp

        /// <summary>
        /// No station-specific cleanup. The result mirrors base.CleanUp for the given
        /// sequenceComplete flag.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            if (!base.CleanUp(sequenceComplete))
                return false;
            return true;
        }
        #endregion


        /// <summary>
        /// Makes sure every instrument type the station can use exists in the instrument list,
        /// adding offline placeholders with default addresses, descriptions, DLL names and some
        /// timeouts, then rebuilds the in-use list. Any exception, including the one thrown for an
        /// unsupported configuration, is logged as a warning and returns false before the company
        /// name is copied.
        /// </summary>
        public override bool UpdateInstrumentInUseList()
        {
            try
            {
                //M8190 modules must be at default address
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgM8190A), 0))
                {
                    // Each placeholder starts Offline, so OnCreate's Offline checks treat a
                    // missing instrument as absent instead of contacting it.
                    VFAgM8190A instrument = new VFAgM8190A();
                    instrument.Offline = true;
                    instrument.Address = "TCPIP0::192.168.0.4::hislip2::INSTR";
                    instrument.Description = "Data0 AWG";
                    instrument.DllName = "VFAgM8190A.dll";
                    InstrumentManager.InstrumentList.Add(instrument);
                }
                // Index 1 is described as the clock AWG, which matches OnCreate assigning index 1
                // to m_M8190_1.
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgM8190A), 1))
                {
                    VFAgM8190A instrument = new VFAgM8190A();
                    instrument.Offline = true;
                    instrument.Address = "TCPIP0::192.168.0.4::hislip1::INSTR";
                    instrument.Description = "Clock AWG";
                    instrument.DllName = "VFAgM8190A.dll";
                    InstrumentManager.InstrumentList.Add(instrument);
                }

                //M8197 modules must be at default address
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgM8197A), 0))
                {
                    // The VFAgM8197A placeholder is added in both configurations. Outside
                    // ShowAllInstruments, only the M8195A path marks it in use.
                    VFAgM8197A instrument = new VFAgM8197A();
                    instrument.Offline = true;
                    instrument.Address = "TCPIP0::192.168.0.4::hislip1::INSTR";
                    instrument.Description = "AWG Clock Sync";
                    instrument.DllName = "VFAgM8197A.dll";
                    InstrumentManager.InstrumentList.Add(instrument);
                }

                // Three VFAgM8195A placeholders at indices 0, 1 and 2, described as the clock AWG,
                // the first data AWG and the second data AWG.
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgM8195A), 0))
                {
                    VFAgM8195A instrument = new VFAgM8195A();
                    instrument.Offline = true;
                    instrument.Address = "TCPIP0::192.168.0.4::hislip2::INSTR";
                    instrument.Description = "Clock AWG";
                    instrument.DllName = "VFAgM8195A.dll";
                    InstrumentManager.InstrumentList.Add(instrument);
                }

                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgM8195A), 1))
                {
                    VFAgM8195A instrument = new VFAgM8195A();
                    instrument.Offline = true;
                    instrument.Address = "TCPIP0::192.168.0.4::hislip3::INSTR";
                    instrument.Description = "1st Data AWG";
                    instrument.DllName = "VFAgM8195A.dll";
                    InstrumentManager.InstrumentList.Add(instrument);
                }

                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgM8195A), 2))
                {
                    VFAgM8195A instrument = new VFAgM8195A();
                    instrument.Offline = true;
                    instrument.Address = "TCPIP0::192.168.0.4::hislip4::INSTR";
                    instrument.Description = "2nd Data AWG";
                    instrument.DllName = "VFAgM8195A.dll";
                    InstrumentManager.InstrumentList.Add(instrument);
                }

                // The M8000 placeholder is added only outside plug-in mode, matching OnCreate,
                // which fetches the M8000 object only then.
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgM8000), 0) && !PlugInMode)
                {
                    VFAgM8000 instrument = new VFAgM8000();
                    instrument.Offline = true;
                    instrument.Address = "TCPIP0::192.168.0.101::inst0::INSTR";
                    instrument.Description = "M8070 software to run the D-Phy plugin";
                    instrument.DllName = "VFAgM8000.dll";
                    // TimeSpan(0, 5, 0) is five minutes.
                    instrument.TimeOut = new TimeSpan(0, 5, 0);
                    InstrumentManager.InstrumentList.Add(instrument);
                }

                // The framework instrument placeholder is created with the constructor argument
                // true and no explicit timeout.
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgU7238A), 0))
                {
                    VFAgU7238A instrument = new VFAgU7238A(true);
                    instrument.Offline = true;
                    instrument.Address = "192.168.0.2";
                    instrument.Description = "The Tx test automation software running on the scope!";
                    instrument.DllName = "VFAgU7238A.dll";
                    InstrumentManager.InstrumentList.Add(instrument);
                }

                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgDso), 0))
                {
                    VFAgDso instrument = new VFAgDso();
                    instrument.Offline = true;
                    instrument.Address = "TCPIP0::192.168.0.104::inst0::INSTR";
                    instrument.Description = "Real Time Oscilloscope for calibration";
                    instrument.DllName = "VFAgDso.dll";
                    // TimeSpan(0, 1, 0) is one minute; the logic analyzer placeholder uses the
                    // same value.
                    instrument.TimeOut = new TimeSpan(0, 1, 0);
                    InstrumentManager.InstrumentList.Add(instrument);
                }

                // Logic analyzer placeholder. The logic analyzer is marked in use at the end of
                // the try block in every case.
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAg16900A), 0))
                {
                    VFAg16900A instrument = new VFAg16900A();
                    instrument.Offline = true;
                    instrument.Address = "192.168.0.114";
                    instrument.Description = "Logic Analyzer";
                    instrument.DllName = "VFAg16900A.dll";
                    instrument.TimeOut = new TimeSpan(0, 1, 0);
                    InstrumentManager.InstrumentList.Add(instrument);
                }

                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgU7238A), 0))
                {
                    VFAgU7238A instrument = new VFAgU7238A(true);
                    instrument.Offline = true;
                    instrument.Address = "192.168.0.2";
                    instrument.Description = "The Tx test automation software running on the scope!";
                    instrument.DllName = "VFAgU7238A.dll";
                    instrument.TimeOut = new TimeSpan(0, 10, 0);
                    if (VFFeatureManager.Instance.FeatureAvailable(VFFeatureE.MipiDPhy1_Tx))
                        InstrumentManager.InstrumentList.Add(instrument);
                }

                // The configuration panel is created on the first call and kept afterwards.
                if (m_ConfigurationPanel == null)
                    m_ConfigurationPanel = new ConfigurationPanel(this);

                // With ShowAllInstruments the base list is used. Otherwise the in-use list is
                // cleared and rebuilt for the selected configuration; any other configuration
                // throws NotImplementedException, which the catch turns into a warning and false.
                if (ShowAllInstruments)
                    base.UpdateInstrumentInUseList();
                else
                {
                    if (MipiConfiguration == MipiParBERTConfigE.M8190A)
                    {
                        // The M8190A set: both modules, the M8000 object outside plug-in mode, and
                        // the first oscilloscope.
                        InstrumentManager.ClearInstrumentInUseList();
                        InstrumentManager.AddInstrumentInUse(typeof(VFAgM8190A), 0);
                        InstrumentManager.AddInstrumentInUse(typeof(VFAgM8190A), 1);
                        if (!PlugInMode)
                            InstrumentManager.AddInstrumentInUse(typeof(VFAgM8000), 0);
                        InstrumentManager.AddInstrumentInUse(typeof(IVFOscilloscope), 0);
                    }
                    else if (MipiConfiguration == MipiParBERTConfigE.M8195A)
                    {
                        // The M8195A set: the VFAgM8197A, three modules, the M8000 object outside
                        // plug-in mode, and the first oscilloscope.
                        InstrumentManager.ClearInstrumentInUseList();
                        InstrumentManager.AddInstrumentInUse(typeof(VFAgM8197A), 0);
                        InstrumentManager.AddInstrumentInUse(typeof(VFAgM8195A), 0);
                        InstrumentManager.AddInstrumentInUse(typeof(VFAgM8195A), 1);
                        InstrumentManager.AddInstrumentInUse(typeof(VFAgM8195A), 2);
                        if (!PlugInMode)
                            InstrumentManager.AddInstrumentInUse(typeof(VFAgM8000), 0);
                        InstrumentManager.AddInstrumentInUse(typeof(IVFOscilloscope), 0);
                    }
                    else
                        throw new NotImplementedException("Configuration not supported");
                    
                }
                // The framework instrument and the logic analyzer are marked in use on both paths.
                InstrumentManager.AddInstrumentInUse(typeof(VFAgU7238A), 0);
                InstrumentManager.AddInstrumentInUse(typeof(VFAg16900A), 0);
            }
            catch (Exception ex)
            {
                // Returning here skips the company name copy that follows the try block.
                Log(VFLogSeverityTypeE.Warning, "Could not update station configuration, " + ex.Message);
                return false;
            }
            // Fetched by type after the try block, so this point is reached only when no exception
            // occurred.
            VFAgU7238A U7238 = (VFAgU7238A)InstrumentManager.GetInstrument(typeof(VFAgU7238A));
            // Pushes the current company setting into the framework instrument. Every successful
            // refresh reapplies it, including one triggered by setting MipiConfiguration.
            U7238.RemoteLibCompanyName = m_MipiScopeAppCompany.Value;
                
            return true;
            
        }


        /// <summary>
        /// Sets the value of the first user parameter whose name matches with C# string equality,
        /// which is ordinal and case-sensitive, and stops there. A later duplicate name is left
        /// unchanged. A null UserParameter array or an unknown name changes nothing and reports no
        /// error.
        /// </summary>
        public void SetUserParameter(String name, String value)
        {
            if (UserParameter != null)
            {
                for (int i = 0; i < UserParameter.Length; i++)
                {
                    if (UserParameter[i].Name == name)
                    {
                        UserParameter[i].Value = value;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the tables for a channel and calibration type from the pattern generator outside
        /// plug-in mode with the M8000 object offline. Otherwise it reads them from the editor,
        /// which takes the type as its enum name string. PlugInMode is tested first, so m_M8000 is
        /// not read in plug-in mode.
        /// </summary>
        public VFCalTable[] GetCalibrationTable(String channel, MipiCalibrationTypeE type)
        {
            if (!PlugInMode && m_M8000.Offline)
                return m_MipiPatternGenerator.GetCalibrationTable(channel, type);
            else
                return m_DPhyEditor.GetCalibrationTable(channel, type.ToString());
        }

        /// <summary>
        /// Tags every non-null table with an Offline parameter, then hands the whole array to the
        /// same backend GetCalibrationTable reads from. Null entries are skipped for tagging but
        /// still passed on, and a null array makes the foreach throw NullReferenceException.
        /// </summary>
        public void SetCalibrationTable(String channel, MipiCalibrationTypeE type, VFCalTable[] calTables, bool offline)
        {
            foreach (VFCalTable table in calTables)
            {
                // The stored text carries a leading apostrophe, 'True or 'False, the same form
                // SaveCalibrationTable builds with AddParameter.
                if (table != null)
                    table.SetParameter("Offline", offline ? "'True" : "'False");
            }
            if (!PlugInMode && m_M8000.Offline)
                m_MipiPatternGenerator.SetCalibrationTable(channel, type, calTables);
            else
                m_DPhyEditor.SetCalibrationTable(channel, type.ToString(), calTables);
        }


        /// <summary>
        /// Saves through CalData outside plug-in mode with the M8000 object offline, and otherwise
        /// through the editor with the same offline flag and folder. An empty calFolder uses
        /// CalData's two-argument overload. A non-empty one, say Run1, saves under the path
        /// DPhy\Run1.
        /// </summary>
        public void SaveCalibrationTable(VFCalTable table, bool offline, string calFolder = "")
        {
            if(!PlugInMode && m_M8000.Offline)
            {
                if (calFolder == "")
                    CalData.SaveCalTable(table, offline);
                else
                    CalData.SaveCalTable(table, System.IO.Path.Combine("DPhy", calFolder), offline);         //store calibration data in subfolder
            }
            else
            {
                // In the editor path the Offline parameter, 'True or 'False, is added here before
                // the editor saves. The local path passes offline to CalData instead.
                table.AddParameter("Offline", "'" + offline.ToString());
                m_DPhyEditor.SaveCalibrationTable(table,offline,calFolder);
            }
        }


        /// <summary>
        /// Disposes the editor through IDisposable before the base station. The editor is skipped
        /// when OnCreate never created it.
        /// </summary>
        public override void Dispose()
        {
            if (m_DPhyEditor != null)
                ((IDisposable)m_DPhyEditor).Dispose();
            base.Dispose();
        }
    }
}
