/*
 * Connects a C-Phy frame generator to its instruments and manages the station's instrument list
 * and wiring instructions. The CPhyConfiguration value chooses between two generator set-ups: two
 * VFAgM8190A modules, or one VFAgM8195A module. OnCreate reads that value, fetches the matching
 * instrument handles and builds the CPhyFrameGenerator. In plug-in mode the generator gets the
 * plug-in environment; in stand-alone mode it also gets the VFAgM8000 handle. OnCreate then
 * registers every wiring instruction and loads calibration data. UpdateInstrumentInUseList runs
 * whenever the configuration is set, and Show and Hide open and close the single connection
 * dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.UserInterface;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;


namespace TelbeRen.ValiFrame.Stations
{
    /// <summary>
    /// Serial-bus station for C-Phy receiver tests and calibrations. Configuration, trigger source
    /// and scope-software company are stored in VF property objects, and the instrument handles are
    /// held in private fields that OnCreate fills.
    /// </summary>
    public class CPhyStation : SerialBusStation
    {
        /// <summary>
        /// Fixed version value, exposed read-only through DvdFrameworkVersion. Nothing in this
        /// class changes it.
        /// </summary>
        protected VFVersion m_DvdFrameworkVersion = new VFVersion("2.20");


        /// <summary>
        /// Handle to the host instrument. OnCreate assigns it only in stand-alone mode, so in
        /// plug-in mode it stays null unless a caller sets it here.
        /// </summary>
        public VFAgM8000 M8000System
        {
            get { return m_M8000; }
            set { m_M8000 = value; }
        }

        /// <summary>
        /// Filled by OnCreate from VFAgM8190A index 1, and only under CPhyConfigE.M8190A. The
        /// generator gets its handles once in OnCreate, so a value set here afterwards is not
        /// passed on to it.
        /// </summary>
        public VFAgM8190A M8190_1System
        {
            get { return m_M8190_1; }
            set { m_M8190_1 = value; }
        }

        /// <summary>
        /// Filled by OnCreate from VFAgM8190A index 0, which the offline placeholder in
        /// UpdateInstrumentInUseList describes as "AWG 2". OnCreate does not use it under
        /// CPhyConfigE.M8195A.
        /// </summary>
        public VFAgM8190A M8190_2System
        {
            get { return m_M8190_2; }
            set { m_M8190_2 = value; }
        }

        /// <summary>
        /// Filled by OnCreate from VFAgM8195A index 0, and only when the configuration is not
        /// CPhyConfigE.M8190A.
        /// </summary>
        public VFAgM8195A M8195_1System
        {
            get { return m_M8195_1; }
            set { m_M8195_1 = value; }
        }

        /// <summary>
        /// Gets or sets the whole VFEnum object, not its value, so a setter call replaces the
        /// instance that the constructor added to Properties.
        /// </summary>
        public VFEnum<VFDvdFramework.RemoteLibCompanyNameE> MipiScopeAppCompany
        {
            get { return m_CPhyScopeAppCompany; }
            set { m_CPhyScopeAppCompany = value; }
        }
        /// <summary>
        /// Defaults to RemoteLibCompanyNameE.Keysight. The constructor makes it editable, marks it
        /// to be saved and adds it to Properties.
        /// </summary>
        VFEnum<VFDvdFramework.RemoteLibCompanyNameE> m_CPhyScopeAppCompany
            = new VFEnum<VFDvdFramework.RemoteLibCompanyNameE>("Mipi C-Phy Compliance Oscilloscope Software Company Name", VFDvdFramework.RemoteLibCompanyNameE.Keysight);

        /// <summary>
        /// Reads and writes the value inside m_TriggerSource, which defaults to AUX. Nothing else
        /// in this class reads it.
        /// </summary>
        public DsoTriggerSourceE ScopeTriggerSource
        {
            get { return m_TriggerSource.Value; }
            set { m_TriggerSource.Value = value; }
        }

        /// <summary>
        /// Reads and writes m_SwitchAvailable. Unlike the configuration and trigger source, that
        /// property is never added to Properties here.
        /// </summary>
        public bool SwitchAvailable
        {
            get { return m_SwitchAvailable.Value; }
            set { m_SwitchAvailable.Value = value; }
        }

        /// <summary>
        /// Read-only. OnCreate sets it by fetching oscilloscope index 0 and casting it to VFAgDso.
        /// </summary>
        public VFAgDso Dso
        {
            get { return m_Dso; }
        }

        /// <summary>
        /// Selected generator set-up. OnCreate reads it to decide which AWG handles to fetch, so it
        /// must be set before OnCreate for the handles to match.
        /// </summary>
        public CPhyConfigE CPhyConfiguration
        {
            get { return m_CPhyConfiguration.Value; }
            set
            {
                m_CPhyConfiguration.Value = value;
                // Rebuilds the in-use instrument list at once, so switching the configuration also
                // swaps which AWGs the instrument manager marks as in use.
                UpdateInstrumentInUseList();
            }
        }
        /// <summary>
        /// Defaults to the two-module configuration and is added to Properties in the constructor.
        /// </summary>
        VFEnum<CPhyConfigE> m_CPhyConfiguration = new VFEnum<CPhyConfigE>("CPhy Configuration", CPhyConfigE.M8190A);

        /// <summary>
        /// Starts at 0.0 in power units. It is not added to Properties here, so only the
        /// HsAttenuation accessor reaches it.
        /// </summary>
        protected VFValue m_HsAttenuation = new VFValue("HS Attenuation", 0.0, UnitType.Power);
        public double HsAttenuation
        {
            get { return m_HsAttenuation.Value; }
            set { m_HsAttenuation.Value = value; }
        }
        public VFVersion DvdFrameworkVersion
        {
            get { return m_DvdFrameworkVersion; }
        }

        /// <summary>
        /// Null until OnCreate succeeds far enough to create the generator.
        /// </summary>
        public CPhyFrameGenerator CPhyFrameGenerator
        {
            get { return m_CPhyPatternGenerator; }
        }

        /// <summary>
        /// Always 1; the value does not depend on configuration.
        /// </summary>
        public int NumberOfDataChannels
        {
            get { return 1; }
        }

        /// <summary>
        /// Defaults to AUX and is registered in Properties by the constructor.
        /// </summary>
        protected VFEnum<DsoTriggerSourceE> m_TriggerSource
            = new VFEnum<DsoTriggerSourceE>("Scope Trigger Source", DsoTriggerSourceE.AUX);

        /// <summary>
        /// Defaults to false.
        /// </summary>
        protected VFBoolean m_SwitchAvailable = new VFBoolean("Switch Available", false);

        // The Instruments
        private VFAgDso m_Dso;
        /// <summary>
        /// Left null in plug-in mode, because OnCreate fetches it only on the stand-alone path.
        /// </summary>
        private VFAgM8000 m_M8000;
        /// <summary>
        /// Comes from VFAgM8190A index 1 and is passed to the generator first in the M8190A
        /// branches of OnCreate.
        /// </summary>
        private VFAgM8190A m_M8190_1;
        /// <summary>
        /// Comes from VFAgM8190A index 0 and is passed to the generator after m_M8190_1.
        /// </summary>
        private VFAgM8190A m_M8190_2;
        /// <summary>
        /// Used only when the configuration is not M8190A. In that case the generator's second AWG
        /// argument is null.
        /// </summary>
        private VFAgM8195A m_M8195_1;
        /// <summary>
        /// Owned by this station: created in OnCreate and disposed in Dispose.
        /// </summary>
        private CPhyFrameGenerator m_CPhyPatternGenerator;
        /// <summary>
        /// At most one dialog is kept. Show closes any previous one before creating a new one, and
        /// Hide closes it.
        /// </summary>
        protected ConnectionSetupDialog m_ConnectionSetupDialog;
        // Setup parameter
        public double dso_timeBaseScale = 100.0e-9;
        /// <summary>
        /// Defaults to 0.0 as a field default and is not set anywhere in this class.
        /// </summary>
        public double dso_timeBaseCenter;

        /// <summary>
        /// Constructor
        /// </summary>
        public CPhyStation()
            : base("C-Phy Station")
        {
            StationID = 0x06;          // There must be a unique ID between 0x01 and 0xFF
            // Only the configuration, trigger source and scope-software company are registered as
            // station properties. HsAttenuation and m_SwitchAvailable are not.
            Properties.Add(m_CPhyConfiguration);
            Properties.Add(m_TriggerSource);
            // Made editable and saved before it is registered, so the flags are in place when
            // Properties takes it.
            m_CPhyScopeAppCompany.Visibility = VFVisibilityE.Editable;
            m_CPhyScopeAppCompany.SaveProperty = true;
            Properties.Add(m_CPhyScopeAppCompany);
        }

        /// <summary>
        /// Release the pattern generator and the base class resources
        /// </summary>
        public override void Dispose()
        {
            // Remove this instrument during VALIFRAME shutdown.
            if (m_CPhyPatternGenerator != null)
                m_CPhyPatternGenerator.Dispose();
            // The generator is released before the base resources; both steps run whether or not
            // OnCreate completed.
            base.Dispose();
        }

        /// <summary>
        /// Show station specific properties
        /// </summary>
        public override void Show()
        {
            // Closing any earlier dialog first keeps only one dialog open across repeated Show
            // calls.
            if (m_ConnectionSetupDialog != null)
                m_ConnectionSetupDialog.Close();
            // Without an active connection the dialog falls back to the "Receiver Test" setup of
            // the configured generator set.
            if (m_ActiveConnection == null)
            {
                // The connection name is built from the enum value. With CPhyConfigE.M8195A it
                // becomes "Receiver Test M8195A", the same name that OnCreate registers with
                // AddConnection.
                m_ConnectionSetupDialog = new ConnectionSetupDialog(GetConnection("Receiver Test " + m_CPhyConfiguration.Value),
                    null);
            }
            else
            {
                m_ConnectionSetupDialog = new ConnectionSetupDialog(m_ActiveConnection, null);
            }
            // Only closing remains for the user; nothing here reads a dialog result.
            m_ConnectionSetupDialog.CancelButtonVisible = false;
            m_ConnectionSetupDialog.Text = "Actual Connection Setup for CPhy Station";
            // The dialog is shown through the shared dialog manager instance, not directly.
            VFDialogManager.GetInstance().Show(m_ConnectionSetupDialog);
        }

        /// <summary>
        /// Hide station specific properties
        /// </summary>
        public override void Hide()
        {
            if (m_ConnectionSetupDialog != null)
                m_ConnectionSetupDialog.Close();
        }

        /// <summary>
        /// Called when station/plugin object is created
        /// </summary>
        public override bool OnCreate()
        {
            // Base creation runs first. If it fails, no instrument is fetched and the generator is
            // not created.
            if (!base.OnCreate())
                return false;

            try
            {   // Get all instrument handles
                // The oscilloscope is looked up by its interface type at index 0 and then cast. An
                // instrument of another type makes the cast throw, which the catch below turns
                // into a Critical log and a false result.
                m_Dso = (VFAgDso)InstrumentManager.GetInstrument(typeof(IVFOscilloscope), 0);
                if (m_CPhyConfiguration.Value == CPhyConfigE.M8190A)
                {
                    // Index 0 goes to m_M8190_2 and index 1 to m_M8190_1. This matches the "AWG 2"
                    // and "AWG 1" descriptions of the placeholders in UpdateInstrumentInUseList.
                    m_M8190_2 = (VFAgM8190A)InstrumentManager.GetInstrument(typeof(VFAgM8190A), 0);
                    m_M8190_1 = (VFAgM8190A)InstrumentManager.GetInstrument(typeof(VFAgM8190A), 1);
                }
                else // M8195
                {
                    // Every configuration other than M8190A takes this branch, so only the single
                    // VFAgM8195A handle is fetched.
                    m_M8195_1 = (VFAgM8195A)InstrumentManager.GetInstrument(typeof(VFAgM8195A), 0);
                }
            }
            catch (Exception e)
            {
                // Returning false here happens before m_CPhyPatternGenerator is created, so it
                // stays null.
                Log(VFLogSeverityTypeE.Critical, "Failed to initialize instruments. " + e.Message);
                return false;
            }

            // Station can be used both in stand alone mode (PlugInMode==false) and inside CFG sequences (PlugInMode == true)
            if (base.PlugInMode)
            {   // *** Inside CFG sequences ***
                // Plug-in path: the three-argument SetInstruments takes no host handle. The
                // single-module case passes null as the second AWG.
                m_CPhyPatternGenerator = new CPhyFrameGenerator();
                if (m_CPhyConfiguration.Value == CPhyConfigE.M8190A)
                    m_CPhyPatternGenerator.SetInstruments(m_M8190_1, m_M8190_2, m_Dso);
                else
                    m_CPhyPatternGenerator.SetInstruments(m_M8195_1, null, m_Dso);
                // The generator gets the plug-in environment held by the station base class.
                m_CPhyPatternGenerator.SetPlugInEnvironment( m_PlugInEnvironment);
            }
            else
            {   // *** Stand alone operation ***
                try
                {   // Also get M8000 instrument
                    // Only the stand-alone path needs the host instrument. A failure here ends
                    // OnCreate with false before the generator is created.
                    m_M8000 = (VFAgM8000)InstrumentManager.GetInstrument(typeof(VFAgM8000), 0);
                }
                catch (Exception e)
                {
                    Log(VFLogSeverityTypeE.Critical, "Failed to initialize instruments. " + e.Message);
                    return false;
                }
                // Stand-alone path: the four-argument SetInstruments puts the host handle first,
                // then the AWGs and the oscilloscope.
                m_CPhyPatternGenerator = new CPhyFrameGenerator();
                if (m_CPhyConfiguration.Value == CPhyConfigE.M8190A)
                    m_CPhyPatternGenerator.SetInstruments(m_M8000, m_M8190_1, m_M8190_2, m_Dso);
                else
                    m_CPhyPatternGenerator.SetInstruments(m_M8000, m_M8195_1, null, m_Dso);
            }

            // Connection setup available in C-Phy plug-in
            {
                // All eighteen wiring set-ups, nine per configuration, are registered whichever
                // configuration is active. Each name ends with the configuration name so that Show
                // can find "Receiver Test " plus the enum value. Each instruction text uses
                // rich-text markup (\par for a line break, {\b ... \b0} for bold), and the last
                // argument is an image path relative to the station's picture folder.
                AddConnection(new VFConnectionSetup("LP Levels Calibration Data0A M8190A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (into open) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b Second AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8190\LPLevelsCalibrationA.png"));
                // Same as the Data0A set-up, except that the Normal output of channel 2 goes
                // through the termination board to scope channel 4.
                AddConnection(new VFConnectionSetup("LP Levels Calibration Data0B M8190A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (into open) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b Second AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8190\LPLevelsCalibrationB.png"));
                // In this configuration the third lane comes from the second module's channel 1.
                AddConnection(new VFConnectionSetup("LP Levels Calibration Data0C M8190A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (into open) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b Second AWG Module, Channel 1, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b Second AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8190\LPLevelsCalibrationC.png"));
                // Jitter set-up: the two Normal outputs drive the differential probe, and only
                // scope channel 4 is used.
                AddConnection(new VFConnectionSetup("Jitter Calibration M8190A",
                    @"Connect the outputs of the AWG to the 100 Ohm Differential Probe and the Probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Normal) \b0} -> {\b Differential Probe, Positive \b0}. " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Normal) \b0} -> {\b Differential Probe, Negative \b0}. " +
                    @"\par  - {\b Differential Probe \b0} -> {\b Oscilloscope, Channel 4 \b0}.",
                    @"CPhy\M8190\JitterCalibration.png"));
                // The HS level set-ups differ from the LP ones in board termination ("terminated"
                // rather than "into open") and in the image.
                AddConnection(new VFConnectionSetup("HS Levels Calibration Data0A M8190A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (terminated) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b Second AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8190\HSLevelsCalibrationA.png"));
                AddConnection(new VFConnectionSetup("HS Levels Calibration Data0B M8190A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (terminated) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b Second AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8190\HSLevelsCalibrationB.png"));
                AddConnection(new VFConnectionSetup("HS Levels Calibration Data0C M8190A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (terminated) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b Second AWG Module, Channel 1, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b Second AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8190\HSLevelsCalibrationC.png"));
                // This is the name that Show looks up when no connection is active in the
                // two-module configuration.
                AddConnection(new VFConnectionSetup("Receiver Test M8190A",
                    @"Connect the outputs of the AWG to the DUT and to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Normal) \b0} -> {\b DUT, A. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Normal) \b0} -> {\b DUT, B. \b0} " +
                    @"\par  - {\b Second AWG Module, Channel 1, AMP OUT (Normal) \b0} -> {\b DUT, C. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1 \b0}. " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2 \b0}. " +
                    @"\par  - {\b Second AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3 \b0}.",
                    @"CPhy\M8190\Tests.png"));
                // Single-probe measurement on the DUT into scope channel 4. The "*" in the text
                // stands for whichever DUT lane is probed.
                AddConnection(new VFConnectionSetup("Receiver Test Termination M8190A",
                    @"Connect one High Impedance Probe to the DUT and the Probe to the Oscilloscope." +
                    @"\par  - {\b DUT, * \b0 } -> {\b Oscilloscope, Channel 4 \b0 }",
                        @"CPhy\M8190\Tests_Termination.png"));

                // The single-module set-ups mirror the two-module ones, with the third lane taken
                // from the first module's channel 3.
                AddConnection(new VFConnectionSetup("LP Levels Calibration Data0A M8195A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (into open) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 3, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8195\LPLevelsCalibrationA.png"));
                AddConnection(new VFConnectionSetup("LP Levels Calibration Data0B M8195A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (into open) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 3, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8195\LPLevelsCalibrationB.png"));
                AddConnection(new VFConnectionSetup("LP Levels Calibration Data0C M8195A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (into open) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 3, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 3, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8195\LPLevelsCalibrationC.png"));
                AddConnection(new VFConnectionSetup("Jitter Calibration M8195A",
                    @"Connect the outputs of the AWG to the 100 Ohm Differential Probe and the Probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Normal) \b0} -> {\b Differential Probe, Positive \b0}. " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Normal) \b0} -> {\b Differential Probe, Negative \b0}. " +
                    @"\par  - {\b Differential Probe \b0} -> {\b Oscilloscope, Channel 4 \b0}.",
                    @"CPhy\M8195\JitterCalibration.png"));
                AddConnection(new VFConnectionSetup("HS Levels Calibration Data0A M8195A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (terminated) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 3, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8195\HSLevelsCalibrationA.png"));
                AddConnection(new VFConnectionSetup("HS Levels Calibration Data0B M8195A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (terminated) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 3, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8195\HSLevelsCalibrationB.png"));
                AddConnection(new VFConnectionSetup("HS Levels Calibration Data0C M8195A",
                    @"Connect the outputs of the AWG to the Reference Termination Board (terminated) and the Single-Ended probe to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 3, AMP OUT (Normal) \b0} -> Reference Termination Board -> {\b Oscilloscope, Channel 4. \b0}" +
                    @"\par Connect the complement outputs of the AWG to the Oscilloscope." +
                    @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2. \b0} " +
                    @"\par  - {\b First AWG Module, Channel 3, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3. \b0}",
                    @"CPhy\M8195\HSLevelsCalibrationC.png"));
                // This is the name that Show looks up when no connection is active in the
                // single-module configuration.
                AddConnection(new VFConnectionSetup("Receiver Test M8195A",
                        @"Connect the outputs of the AWG to the DUT and to the Oscilloscope." +
                        @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Normal) \b0} -> {\b DUT, A. \b0} " +
                        @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Normal) \b0} -> {\b DUT, B. \b0} " +
                        @"\par  - {\b First AWG Module, Channel 3, AMP OUT (Normal) \b0} -> {\b DUT, C. \b0} " +
                        @"\par  - {\b First AWG Module, Channel 1, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 1 \b0}. " +
                        @"\par  - {\b First AWG Module, Channel 2, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 2 \b0}. " +
                        @"\par  - {\b First AWG Module, Channel 3, AMP OUT (Complement) \b0} -> {\b Oscilloscope, Channel 3 \b0}.",
                        @"CPhy\M8195\Tests.png"));
                // Same wiring as the two-module termination set-up; only the image folder differs.
                AddConnection(new VFConnectionSetup("Receiver Test Termination M8195A",
                    @"Connect one High Impedance Probe to the DUT and the Probe to the Oscilloscope." +
                    @"\par  - {\b DUT, * \b0 } -> {\b Oscilloscope, Channel 4 \b0 }",
                        @"CPhy\M8195\Tests_Termination.png"));
            }

            // Load calibration data
            {
                // The folder is the "Calibrations" directory with "CPhy" appended, for example
                // <Calibrations>\CPhy. Both mode branches above have created the generator by this
                // point, so it is not null here.
                String calibrationDataPath = Path.Combine(VFDirectories.GetDirectory("Calibrations"), @"CPhy");
                m_CPhyPatternGenerator.LoadCalibrationData(calibrationDataPath);
            }

            // True only when base creation, the instrument lookups and generator set-up have all
            // completed.
            return true;
        }

        /// <summary>
        /// Pass a reference of the plug-in environment to the object
        /// </summary>
        public override void SetPlugInEnvironment(Object plugInEnvironment)
        {
            // Adds nothing to the base behaviour; OnCreate hands the generator m_PlugInEnvironment
            // separately.
            base.SetPlugInEnvironment(plugInEnvironment);
        }

        /// <summary>
        /// Retrieves the installed licenses from the M8070Host
        /// </summary>
        /// <returns>Array of Strings with license names</returns>
        public string[] GetInstalledLicenses()
        {
            // Relies on m_M8000, which OnCreate assigns only in stand-alone mode or a caller
            // assigns through M8000System.
            return m_M8000.GetHostLicenses();
        }

        /// <summary>
        /// Called by the sequence before a sequence is run
        /// </summary>
        protected override bool Init()
        {
            // Adds no station-specific start-up; the result is the base result.
            if (!base.Init())
                return false;

            return true;
        }

        /// <summary>
        /// Called by the sequence after a sequence is stopped or terminated
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            // Passes sequenceComplete to the base class and returns its result unchanged.
            if (!base.CleanUp(sequenceComplete))
                return false;

            return true;
        }

        /// <summary>
        /// Adds an offline placeholder for each expected instrument that the instrument
        /// configuration lacks, creates the configuration panel once, and then fills the in-use
        /// list for the selected configuration. Any exception is logged as a warning and gives
        /// false.
        /// </summary>
        public override bool UpdateInstrumentInUseList()
        {
            try
            {
                // Verify that all the instruments in the plugin are available in the instrument configuration
                // M8190A AWG 2
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgM8190A), 0))
                {
                    // The placeholder is marked offline and given a default address, a description
                    // and a driver DLL name before it is appended. Index 0 of this type is
                    // labelled "AWG 2".
                    VFAgM8190A awg = new VFAgM8190A();
                    awg.Offline = true;
                    awg.Address = "TCPIP0::192.168.0.4::hislip2::INSTR";
                    awg.Description = "AWG 2";
                    awg.DllName = "VFAgM8190A.dll";
                    InstrumentManager.InstrumentList.Add(awg);
                }

                // M8190A AWG 1
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgM8190A), 1))
                {
                    // Checked after index 0, so a missing index 0 placeholder is appended first
                    // and this one comes next.
                    VFAgM8190A awg = new VFAgM8190A();
                    awg.Offline = true;
                    awg.Address = "TCPIP0::192.168.0.4::hislip1::INSTR";
                    awg.Description = "AWG 1";
                    awg.DllName = "VFAgM8190A.dll";
                    InstrumentManager.InstrumentList.Add(awg);
                }

                // M8195A AWG
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgM8195A), 0))
                {
                    // Placeholders for both AWG types are added whichever configuration is
                    // selected.
                    VFAgM8195A awg = new VFAgM8195A();
                    awg.Offline = true;
                    awg.Address = "TCPIP0::192.168.0.4::hislip2::INSTR";
                    awg.Description = "AWG";
                    awg.DllName = "VFAgM8195A.dll";
                    InstrumentManager.InstrumentList.Add(awg);
                }

                // M8070 SW
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgM8000), 0) && (!base.PlugInMode))
                { // Add this instrument only if it is a standalone station
                    // The host placeholder is added only when the station is stand-alone and none
                    // exists. It gets a five-minute timeout.
                    VFAgM8000 m8000 = new VFAgM8000();
                    m8000.Offline = true;
                    m8000.Address = @"TCPIP0::192.168.0.101::inst0::INSTR";
                    m8000.Description = "M8070 software to run the C-Phy plugin";
                    m8000.DllName = "VFAgM8000.dll";
                    m8000.TimeOut = new TimeSpan(0, 5, 0);
                    InstrumentManager.InstrumentList.Add(m8000);
                }

                // Oscilloscope
                if (!InstrumentManager.IsInstrumentAvailable(typeof(VFAgDso), 0))
                {
                    // Oscilloscope placeholder with a one-minute timeout, looked up by the
                    // concrete VFAgDso type.
                    VFAgDso dso = new VFAgDso();
                    dso.Offline = true;
                    dso.Address = "TCPIP0::192.168.0.104::inst0::INSTR"; 
                    dso.Description = "Real Time Oscilloscope for calibration";
                    dso.DllName = "VFAgDso.dll";
                    dso.TimeOut = new TimeSpan(0, 1, 0);
                    InstrumentManager.InstrumentList.Add(dso);
                }

                // The configuration panel is created on the first call and reused on later calls.
                if (m_ConfigurationPanel == null)
                    m_ConfigurationPanel = new ConfigurationPanel(this);

                // Decide which instruments that will be used in the plugin during run time. The ConfigurationPanel can change this list.
                if (base.ShowAllInstruments)
                    base.UpdateInstrumentInUseList();
                else
                {
                    // The in-use list is cleared before it is refilled, so switching configuration
                    // drops the other set-up's AWGs. The oscilloscope is added by interface type,
                    // matching the lookup in OnCreate.
                    if (CPhyConfiguration == CPhyConfigE.M8190A)
                    {
                        InstrumentManager.ClearInstrumentInUseList();
                        InstrumentManager.AddInstrumentInUse(typeof(VFAgM8190A), 0);
                        InstrumentManager.AddInstrumentInUse(typeof(VFAgM8190A), 1);
                        // The host is marked in use only in stand-alone mode, matching the path in
                        // OnCreate that fetches it.
                        if (!base.PlugInMode)
                            InstrumentManager.AddInstrumentInUse(typeof(VFAgM8000), 0);
                        InstrumentManager.AddInstrumentInUse(typeof(IVFOscilloscope), 0);
                    }
                    else if (CPhyConfiguration == CPhyConfigE.M8195A)
                    {
                        InstrumentManager.ClearInstrumentInUseList();
                        // Only VFAgM8195A index 0 is added, so the VFAgM8190A placeholders stay
                        // out of the in-use list.
                        InstrumentManager.AddInstrumentInUse(typeof(VFAgM8195A), 0);
                        if (!base.PlugInMode)
                            InstrumentManager.AddInstrumentInUse(typeof(VFAgM8000), 0);
                        InstrumentManager.AddInstrumentInUse(typeof(IVFOscilloscope), 0);
                    }
                    else
                    {
                        // Any other enum value throws. The catch below logs it as a warning and
                        // the method returns false.
                        throw new NotImplementedException();
                    }
                }
            }
            catch (Exception e)
            {
                // Failures here are logged only as a warning, unlike the Critical log in OnCreate.
                Log(VFLogSeverityTypeE.Warning, "Could not update station configuration, " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// User can use this function to set the value for the user parameter property <see cref="VFSequenceBase.UserParameter"/>
        /// To set a value the parameter name must match the name entered in the XML file in both spelling and upper/lower case.
        /// </summary>
        /// <param name="name">The name of the user parameter.</param>
        /// <param name="value">The value to be set as a string</param>
        public void SetUserParameter(string name, string value)
        {
            // The lookup is a linear, case-sensitive comparison that stops at the first match, so
            // with duplicate names only the first is changed. A null array or an unknown name
            // leaves everything unchanged without an error.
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
    }
}
