/*
 * Base C-PHY test procedure that drives a multi-lane frame generator and reads signals back
 * through a four-channel oscilloscope. OnCreate takes the generator, scope and default levels from
 * the station and product, and declares which instruments are required. Init shows the connection
 * dialog, then runs InitHardware on a worker thread. That thread calls SetupSystem, which stops
 * the generator, loads the sequence for the test mode, applies frequency, timings and
 * calibrations, sets default levels and enables the outputs. Later steps use StartSystems, which
 * can first run a deskew recorded on the product, the histogram-based scope helpers, and the
 * synchronized action form for operator clicks. Protected fields carry state between these calls:
 * instrument references, the success and error flags written by the worker thread, and form texts
 * stored before any form exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Stations;
using System.Threading;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.UserInterface;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    #region Procedure Class

    /// <summary>
    /// Derived procedures supply their ID and tested channel. Members are protected so subclasses
    /// can reuse the setup flow and the measurement helpers.
    /// </summary>
    public class CPhyProcedure : SerialBusProcedure
    {
        /// <summary>
        /// The default 1248000.0e3 equals 1.248e9 in the data-rate unit. It is the figure
        /// GetSSwitchRateString turns into 1248 MSps.
        /// </summary>
        protected VFValue m_HsDataRate = new VFValue("HS Symbol Rate", 1248000.0e3, 0.0, 1.0e15, UnitType.DataRate);
        protected VFValue m_LpDataRate = new VFValue("LP Data Rate", 20.0e6, 0.0, 1.0e15, UnitType.DataRate);

        // state
        protected MipiTestModeE m_TestMode;

        /// <summary>
        /// Set in OnCreate from the station. Every generator call in this class goes through this
        /// reference.
        /// </summary>
        protected CPhyFrameGenerator m_CPhyPatternGenerator;
        protected CPhyLevels m_DefaultLevels;

        protected VFAgDso m_Dso;

        protected ConnectionSetupDialog m_ConnectionSetupDialog;

        protected VFSynchronizedUserActionForm m_SynchronizedUserActionForm;
        /// <summary>
        /// Default action form texts. The setters below overwrite them, and
        /// ShowSynchronizedUserActionForm reads them each time it builds a form.
        /// </summary>
        protected string m_SyncActionFormText = "Press Button";
        protected string m_SyncActionFormTitle = "Action";
        protected string m_SyncActionFormButtonText = "Ok";

        protected VFSynchronizedUserDecisionForm m_SynchronizedUserDecisionForm;
        protected ButtonE m_PressedButton;
        /// <summary>
        /// True by default, so Init starts the InitHardware worker. If a subclass clears it, no
        /// worker thread is created.
        /// </summary>
        protected bool m_BertInitalizationRequired = true;
        protected bool m_ReachedLimit;
        protected ButtonE m_ReadyButton;
        /// <summary>
        /// Handed to every action form built by ShowSynchronizedUserActionForm. An AutoResetEvent
        /// releases one waiter per signal and then resets itself.
        /// </summary>
        protected AutoResetEvent m_UserClickedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Cleared before each worker start in Init and checked once the worker has finished. Init
        /// returns false when it is set.
        /// </summary>
        protected bool m_ErrorOccured;
        /// <summary>
        /// Used as a flag. Init sets it to 0 before starting the worker, and only InitHardware sets
        /// it to 1, after SetupSystem returns without an exception.
        /// </summary>
        protected int m_SetupSystemSuccessful;

        protected VFValue m_DefaultCableSkew = new VFValue("Default Cable Skew", 2.0E-9, UnitType.Time);
        protected VFEnum<CPhyChannelE> m_TestedChannel = new VFEnum<CPhyChannelE>("Tested Channel", CPhyChannelE.Voltage);

        /// <summary>
        /// Decides whether OnCreate adds the de-embedding properties. It also makes StartSystems
        /// use an untriggered start with LPL.
        /// </summary>
        protected VFBoolean m_IsCalibrationProcedure = new VFBoolean("this is a calibration procedure", false);

        /// <summary>
        /// When true, SetupEmbedding loads one transfer file per scope channel. The ValueChanged
        /// handler attached in OnCreate shows or hides the file properties.
        /// </summary>
        protected VFBoolean m_UseDeembedding = new VFBoolean("Use Infiniisim", false);
        /// <summary>
        /// A name containing DoNothing makes SetDeembedding skip that channel and report success.
        /// </summary>
        protected VFString m_TransferFileChan1 = new VFString("Transfer Function Chan1", "DoNothing.tf2");
        protected VFString m_TransferFileChan2 = new VFString("Transfer Function Chan2", "DoNothing.tf2");
        protected VFString m_TransferFileChan3 = new VFString("Transfer Function Chan3", "DoNothing.tf2");
        protected VFString m_TransferFileChan4 = new VFString("Transfer Function Chan4", "DoNothing.tf2");

        /// <summary>
        /// Default start trigger. StartSystems forces a triggered start when this is LPH.
        /// </summary>
        protected CPhyStartTriggerE m_TriggerMode = CPhyStartTriggerE.LPL;

        /// <summary>
        /// The test mode starts as HS, so InitMipiPatternGenerator loads the HS sequence unless a
        /// subclass changes m_TestMode before Init.
        /// </summary>
        internal CPhyProcedure(int procedureID, CPhyChannelE testedChannel)
            : base(procedureID)
        {
            m_TestMode = MipiTestModeE.HS;
            m_TestedChannel.Value = testedChannel;
        }

        /// <summary>
        /// Lanes Channel_0..Channel_3 are named "Data0".."Data3", the names the frame generator
        /// keys its levels and calibration tables by; other members keep their own name.
        /// </summary>
        public string ChannelName
        {
            get
            {
                // Channel_2 minus Channel_0 gives 2, which yields Data2. The range check and the
                // subtraction depend on the four lanes being consecutive enum values.
                if (m_TestedChannel.Value >= CPhyChannelE.Channel_0 && m_TestedChannel.Value <= CPhyChannelE.Channel_3)
                    return "Data" + ((int)m_TestedChannel.Value - (int)CPhyChannelE.Channel_0);
                return m_TestedChannel.ToString();
            }
        }

        /// <summary>
        /// Hides the base Product behind a cast, so a product of another type throws
        /// InvalidCastException on first access.
        /// </summary>
        protected new CPhyProduct Product { get { return (CPhyProduct)base.Product; } }

        protected CPhyProduct MipiProduct
        {
            get
            {
                // Returns the same object as Product, so this extra cast changes nothing.
                return (CPhyProduct)Product;
            }
        }

        /// <summary>
        /// Builds a list of labels for level calibration tables that cannot be used, checking lanes
        /// Data0 up to NumberOfChannels-1. An empty list means every checked table passed. Labels
        /// carry no lane number, so a table missing on two lanes appears twice.
        /// </summary>
        protected virtual List<string> CheckLevelsCalibrations(string channel, bool checkLP = true, bool checkHS = true)
        {
            List<string> ret = new List<string>();

            VFCalTable1dim calTable;

            for (int i = 0; i < Product.NumberOfChannels; i++)
            {
                if (checkLP == true)
                {
                    //check LP
                    //high A
                    calTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable("Data" + i.ToString(), CPhyCalibrationTypeE.LPHighLevelA, Offline);
                    // A table fails if it has two or fewer entries. When online, it also fails if
                    // it is flagged offline. In offline mode only the entry count matters.
                    if (calTable.Count <= 2 || (!Offline && calTable.IsOffline()))
                    {
                        ret.Add("LP High A");
                    }

                    //high B 
                    calTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable("Data" + i.ToString(), CPhyCalibrationTypeE.LPHighLevelB, Offline);
                    if (calTable.Count <= 2 || (!Offline && calTable.IsOffline()))
                    {
                        ret.Add("LP High B");
                    }
                    //high C
                    calTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable("Data" + i.ToString(), CPhyCalibrationTypeE.LPHighLevelC, Offline);
                    if (calTable.Count <= 2 || (!Offline && calTable.IsOffline()))
                    {
                        ret.Add("LP High C");
                    }

                    //low A
                    calTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable("Data" + i.ToString(), CPhyCalibrationTypeE.LPLowLevelA, Offline);
                    if (calTable.Count <= 2 || (!Offline && calTable.IsOffline()))
                    {
                        ret.Add("LP Low A");
                    }

                    //low B
                    calTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable("Data" + i.ToString(), CPhyCalibrationTypeE.LPLowLevelB, Offline);
                    if (calTable.Count <= 2 || (!Offline && calTable.IsOffline()))
                    {
                        ret.Add("LP Low B");
                    }

                    //low C
                    calTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable("Data" + i.ToString(), CPhyCalibrationTypeE.LPLowLevelC, Offline);
                    if (calTable.Count <= 2 || (!Offline && calTable.IsOffline()))
                    {
                        ret.Add("LP Low C");
                    }
                }

                // The HS check covers levels A, B and C using the same failure rule as the six LP
                // tables.
                if (checkHS == true)
                {
                    //check HS
                    //A
                    calTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable("Data" + i.ToString(), CPhyCalibrationTypeE.HSLevelA, Offline);
                    if (calTable.Count <= 2 || (!Offline && calTable.IsOffline()))
                    {
                        ret.Add("HS A");
                    }

                    //B
                    calTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable("Data" + i.ToString(), CPhyCalibrationTypeE.HSLevelB, Offline);
                    if (calTable.Count <= 2 || (!Offline && calTable.IsOffline()))
                    {
                        ret.Add("HS B");
                    }

                    //C
                    calTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable("Data" + i.ToString(), CPhyCalibrationTypeE.HSLevelC, Offline);
                    if (calTable.Count <= 2 || (!Offline && calTable.IsOffline()))
                    {
                        ret.Add("HS C");
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Resolves the instruments once at creation and declares which ones must be present. It
        /// returns false only when the base creation fails.
        /// </summary>
        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }


            m_CPhyPatternGenerator = Station.CPhyFrameGenerator;
            m_Dso = Station.Dso;
            // These default levels are applied to every lane in SetupSystem.
            m_DefaultLevels = Product.DefaultLevels;

            List<IVFInstrument> list = new List<IVFInstrument>();
            list.Add(m_Dso);

            // The scope is always required. The extra station system is required only outside
            // plug-in mode.
            if (!Station.PlugInMode)
            {
                list.Add(Station.M8000System);
            }

            // The generator configuration decides whether two generator systems or one must be
            // present.
            if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
            {
                list.Add(Station.M8190_1System);
                list.Add(Station.M8190_2System);
            }
            else
            {
                list.Add(Station.M8195_1System);
            }

            SetRequiredInstruments(list.ToArray());

            // Only calibration procedures expose the de-embedding switch. The first two transfer
            // file properties start hidden, and the handler makes them editable when the switch
            // turns on.
            if (m_IsCalibrationProcedure == true)
            {
                Properties.Add(m_UseDeembedding);
                m_UseDeembedding.ValueChanged += new System.EventHandler(useDeEmbeddingChanged);

                Properties.Add(m_TransferFileChan1);
                m_TransferFileChan1.Visibility = VFVisibilityE.NotVisible;
                Properties.Add(m_TransferFileChan2);
                m_TransferFileChan2.Visibility = VFVisibilityE.NotVisible;
            }

            return true;
        }

        /// <summary>
        /// Follows the de-embedding switch: all four transfer file properties become editable when
        /// it is on and hidden when it is off.
        /// </summary>
        protected void useDeEmbeddingChanged(object sender, EventArgs e)
        {
            if (m_UseDeembedding)
            {
                m_TransferFileChan1.Visibility = VFVisibilityE.Editable;
                m_TransferFileChan2.Visibility = VFVisibilityE.Editable;
                m_TransferFileChan3.Visibility = VFVisibilityE.Editable;
                m_TransferFileChan4.Visibility = VFVisibilityE.Editable;
            }
            else
            {
                m_TransferFileChan1.Visibility = VFVisibilityE.NotVisible;
                m_TransferFileChan2.Visibility = VFVisibilityE.NotVisible;
                m_TransferFileChan3.Visibility = VFVisibilityE.NotVisible;
                m_TransferFileChan4.Visibility = VFVisibilityE.NotVisible;
            }
        }

        /// <summary>
        /// Runs once before the steps. It shows the connection setup, runs InitHardware on a worker
        /// thread, waits for it, and retries once if the success flag is still 0. It returns false
        /// when setup fails or the worker reports an error.
        /// </summary>
        protected override bool Init()
        {
            if (!base.Init())
            {
                return false;
            }

            // Stops before any dialog or hardware work if an abort is already pending.
            if (Abort) return false;

            Thread setupThread = null;

            m_SetupSystemSuccessful = 0;

            // SetActiveConnection may return null. In that case no dialog is shown and
            // initialization goes on.
            VFConnectionSetup cs = Station.SetActiveConnection(GetConnectionName());
            if (cs != null)
            {
                // The two hooks run before the dialog is built, so their changes to the connection
                // setup appear in it.
                ModifyConnectionSetupText(cs);
                AddExtraObjects(cs);
                m_ConnectionSetupDialog = new ConnectionSetupDialog(cs, null);
                m_ConnectionSetupDialog.Text = "Connection Setup for " + Name;

                // Cancel logs the event and requests an abort but does not return here. The code
                // below still runs.
                if (VFDialogManager.GetInstance().ShowDialog(m_ConnectionSetupDialog) == System.Windows.Forms.DialogResult.Cancel)
                {
                    Log(VFLogSeverityTypeE.Critical, "Procedure aborted by user.");
                    FireAbortRequest();
                }
            }

            if (m_BertInitalizationRequired == true)
            {
                m_ErrorOccured = false;
                // InitHardware runs on its own thread with the caller's culture, so
                // culture-dependent formatting on the worker matches this thread.
                setupThread = new Thread(new ThreadStart(InitHardware));
                setupThread.Name = "Init Bert";
                setupThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                setupThread.Start();
            }

            Log(VFLogSeverityTypeE.Info, "Waiting for init System Ready");
            // Waits up to 10 joins of 600000 ms each, 100 minutes in total, and stops waiting as
            // soon as the thread ends. With no thread, the loop body never runs.
            for (int numLoops = 0; setupThread != null && numLoops < 10; numLoops++)
            {
                Log(VFLogSeverityTypeE.Info, "Waiting for Setup Ready");
                if (setupThread.Join(600000)) break;
            }

            // Any pending abort, including one set by InitHardware after an exception, makes Init
            // return true here without checking the setup flag.
            if (Abort) return true;

            // A flag still at 0 means the worker did not complete SetupSystem within the wait, so
            // setup is tried once more.
            if (m_SetupSystemSuccessful == 0)
            {
                Log(VFLogSeverityTypeE.Info, "Restart Instrument Initialization");

                if (m_BertInitalizationRequired == true)
                {
                    m_ErrorOccured = false;
                    setupThread = new Thread(new ThreadStart(InitHardware));
                    setupThread.Name = "Init Bert";
                    setupThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                    setupThread.Start();
                }

                // The retry waits much less: 20 joins of 10000 ms, 200 seconds in total.
                for (int numLoops = 0; setupThread != null && numLoops < 20; numLoops++)
                {
                    Log(VFLogSeverityTypeE.Info, "Waiting for Setup Ready");
                    if (setupThread.Join(10000)) break;
                }

                if (m_SetupSystemSuccessful == 0)
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not setup instruments.");
                    try
                    {
                        // Any exception from suspending the worker is ignored, and Init returns
                        // false either way.
                        setupThread.Suspend();
                    }
                    catch (Exception)
                    {
                    }
                    return false;
                }
            }

            Log(VFLogSeverityTypeE.Info, "Init System done.");

            // Reset on every run before the worker's error flag is reported.
            m_ReachedLimit = false;
            if (m_ErrorOccured == true) return false;

            return true;
        }

        /// <summary>
        /// Hook that Init calls with the active connection setup before building the dialog. It is
        /// empty by default.
        /// </summary>
        public virtual void AddExtraObjects(VFConnectionSetup cs)
        {            
        }

        /// <summary>
        /// Second hook, called just before AddExtraObjects with the same connection setup. It is
        /// also empty by default.
        /// </summary>
        protected virtual void ModifyConnectionSetupText(VFConnectionSetup cs)
        {            
        }

        /// <summary>
        /// Worker body started by Init. It reports success only through m_SetupSystemSuccessful. An
        /// exception is logged, sets Abort, and leaves the flag at 0.
        /// </summary>
        protected virtual void InitHardware()
        {
            try
            {
                // Product.InitHWSetting makes the lane count and scope scaling a one-time step per
                // product. The flag is cleared before the scope calls, so a scaling failure does
                // not cause a repeat on the next run.
                if (Product.InitHWSetting)
                {
                    m_CPhyPatternGenerator.SetChannels(Product.NumberOfChannels);
                    
                    Product.InitHWSetting = false;

                    // Errors while disabling external scaling on scope channels 1 to 4 are
                    // swallowed and do not stop SetupSystem.
                    try
                    {
                        Log(VFLogSeverityTypeE.Info, "Set Scaling");
                        m_Dso.ClearErrorQueue();
                        m_Dso.GetChannel(1).DisableExternalScaling();
                        m_Dso.GetChannel(2).DisableExternalScaling();
                        m_Dso.GetChannel(3).DisableExternalScaling();
                        m_Dso.GetChannel(4).DisableExternalScaling();
                    }
                    catch (System.Exception)
                    {
                    }
                    
                }

                Log(VFLogSeverityTypeE.Info, "Setup System");
                SetupSystem();
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, "InitBert failed. " + ex.Message);
                Abort = true;
                return;
            }

            m_SetupSystemSuccessful = 1;
        }

        /// <summary>
        /// The generator is stopped before it is reprogrammed. The sequence is stored only after
        /// frequency, timings and calibrations are set, and outputs are enabled last, followed by a
        /// 500 ms settle.
        /// </summary>
        protected virtual void SetupSystem()
        {
            StopSystems();

            Log(VFLogSeverityTypeE.Info, "Init Mipi Generator");
            InitMipiPatternGenerator();

            Log(VFLogSeverityTypeE.Info, "Store Sequence");
            m_CPhyPatternGenerator.StoreSequence();

            // Applies the product's default levels to every lane through the name All.
            m_CPhyPatternGenerator.SetLevels("All", m_DefaultLevels, false);

            SetOutputs(true);

            Thread.Sleep(500);
            Log(VFLogSeverityTypeE.Info, "Start System");
            Log(VFLogSeverityTypeE.Info, "Setup System ready");
        }

        /// <summary>
        /// A name containing a backslash is treated as a full path and passed as is. Any other name
        /// is looked up under Pattern\CPhy in the Root directory, so hs.seq becomes
        /// Root\Pattern\CPhy\hs.seq. The generator's result is returned unchanged.
        /// </summary>
        public bool LoadSequenceFromFile(string sequenceFileName, bool useFreqFromSeqFile)
        {
            string defPath = Path.Combine(VFDirectories.GetDirectory("Root"), "Pattern\\CPhy");

            if (sequenceFileName.Contains("\\"))
            {
                return m_CPhyPatternGenerator.LoadSequenceFromFile(sequenceFileName, useFreqFromSeqFile);
            }
            else
            {
                return m_CPhyPatternGenerator.LoadSequenceFromFile(Path.Combine(defPath, sequenceFileName), useFreqFromSeqFile);
            }
        }

        /// <summary>
        /// HS, ULP and Behavioral all load the HS sequence file, and LP loads the LP file. Any
        /// other mode loads nothing but still sets frequency, timings and calibrations. The load
        /// result is not checked.
        /// </summary>
        protected virtual void InitMipiPatternGenerator()
        {
            if (m_TestMode == MipiTestModeE.HS)
            {
                LoadSequenceFromFile(Product.HsSequenceFile.Value, false);
            }
            else if (m_TestMode == MipiTestModeE.LP)
            {
                LoadSequenceFromFile(Product.LpSequenceFile.Value, false);
            }
            else if (m_TestMode == MipiTestModeE.ULP)
            {
                LoadSequenceFromFile(Product.HsSequenceFile.Value,false);
            }
            else if (m_TestMode == MipiTestModeE.Behavioral)
            {
                LoadSequenceFromFile(Product.HsSequenceFile.Value, false);
            }

            Log(VFLogSeverityTypeE.Info, "Set Frequency");
            // Frequency is set after the sequence is loaded and before the timings and the
            // frequency-dependent calibration tables.
            SetFrequency();

            Log(VFLogSeverityTypeE.Info, "Set Timings");
            // The product's framing settings are handed to the generator before SetAndApplyTimings
            // stops it and writes the timing set.
            m_CPhyPatternGenerator.SetSyncByte(Product.HSSyncWord.Value);
            m_CPhyPatternGenerator.SetHsPre(Product.HSPre.Value);
            m_CPhyPatternGenerator.SetHsPost(Product.HSPost.Value);
            m_CPhyPatternGenerator.SetPreEnd(Product.HSPreEnd.Value);
            m_CPhyPatternGenerator.SetProgSeq(Product.HsSequenceProgSeqFile.Value);

            SetAndApplyTimings(m_CPhyPatternGenerator.CPhyTiming);

            Log(VFLogSeverityTypeE.Info, "Apply calibrations");
            // Calibration tables are loaded after the frequency and timings are set, and skew
            // calibration is applied last.
            m_CPhyPatternGenerator.LoadFrequencyDependentCalTables(m_CPhyPatternGenerator.CalibrationTablePath);
            m_CPhyPatternGenerator.ApplySkewCalibration();
        }

        /// <summary>
        /// Adds nothing to the base step; a false from the base is passed through.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hides a still-visible connection dialog, then lets the base cleanup run.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            if (m_ConnectionSetupDialog != null && m_ConnectionSetupDialog.Visible)
            {
                m_ConnectionSetupDialog.Hide();
            }

            if (Abort)
            {
                // An aborted run is reported as Incomplete before the base cleanup runs.
                Result.Value = ProcedureResultType.Incomplete;
            }
            
            return base.CleanUp(sequenceComplete);
        }

        /// <summary>
        /// A station of another type produces an ApplicationException that names this procedure and
        /// wraps the cast error.
        /// </summary>
        protected CPhyStation Station
        {
            get
            {
                try
                {
                    return (CPhyStation)base.Station;
                }
                catch (InvalidCastException ex)
                {
                    throw new ApplicationException("Referenced station in " + ToString() + " not of type CPhyStation.", ex);
                }
            }
        }

        /// <summary>
        /// Each text setter stores its value so a form created later starts with it, and it updates
        /// an open form at once.
        /// </summary>
        protected void SetSyncActionFormButtonText(string Text)
        {
            m_SyncActionFormButtonText = Text;
            
            if (m_SynchronizedUserActionForm != null)
            {
                m_SynchronizedUserActionForm.SetButtonText(Text);
            }
        }

        protected void SetSyncActionFormText(string Text)
        {
            m_SyncActionFormText = Text;
            if (m_SynchronizedUserActionForm != null)
            {
                m_SynchronizedUserActionForm.SetText(Text);
            }
        }

        /// <summary>
        /// Appends to both the stored text and an open form, keeping the two in step.
        /// </summary>
        protected void AppendSyncActionFormText(string Text)
        {
            m_SyncActionFormText += Text;
            if (m_SynchronizedUserActionForm != null)
            {
                m_SynchronizedUserActionForm.AppendText(Text);
            }
        }

        protected void SetSyncActionFormTitle(string Text)
        {
            m_SyncActionFormTitle = Text;
            if (m_SynchronizedUserActionForm != null)
            {
                m_SynchronizedUserActionForm.SetTitle(Text);
            }
        }

        /// <summary>
        /// The enable state is not stored. It only affects a form that already exists.
        /// </summary>
        protected void SetSyncActionFormButtonEnableState(bool state)
        {
            if (m_SynchronizedUserActionForm != null)
            {
                m_SynchronizedUserActionForm.SetButtonEnableState(state);
            }
        }

        /// <summary>
        /// Sets button text, body text and title, in that order, through the individual setters.
        /// </summary>
        protected void SetSyncActionFormTexts(string title, string Text, string buttonText)
        {
            SetSyncActionFormButtonText(buttonText);
            SetSyncActionFormText(Text);
            SetSyncActionFormTitle(title);
        }


        /// <summary>
        /// Each call builds a new form tied to m_UserClickedEvent and fills it from the stored
        /// texts. Modal blocks the caller until the dialog closes. Otherwise ShowDialog runs on a
        /// new thread, giving the form its own message loop while the caller continues.
        /// </summary>
        protected void ShowSynchronizedUserActionForm(bool modal)
        {
            m_SynchronizedUserActionForm = new VFSynchronizedUserActionForm(m_UserClickedEvent);
            m_SynchronizedUserActionForm.SetButtonText(m_SyncActionFormButtonText);
            m_SynchronizedUserActionForm.SetText(m_SyncActionFormText);
            m_SynchronizedUserActionForm.SetTitle(m_SyncActionFormTitle);

            if (modal == true)
            {
                m_SynchronizedUserActionForm.ShowDialog();
            }
            else
            {
                Thread t = new Thread(new ThreadStart(ShowForm));
                t.Start();
            }
        }

        /// <summary>
        /// Thread body for the non-modal case; a form that is already visible is not shown again.
        /// </summary>
        private void ShowForm()
        {
            if (m_SynchronizedUserActionForm.Visible == false)
            {
                m_SynchronizedUserActionForm.ShowDialog();
            }
        }

        /// <summary>
        /// Hide is marshalled with Invoke to the thread that owns the form, which may be the thread
        /// started for ShowForm. The field is then cleared, so the setters change only stored text
        /// until a new form is shown.
        /// </summary>
        protected void HideSynchronizedUserActionForm()
        {
            if (m_SynchronizedUserActionForm != null)
            {
                lock (m_SynchronizedUserActionForm)
                {
                    if (m_SynchronizedUserActionForm.Visible == true)
                    {
                        m_SynchronizedUserActionForm.Invoke(new MethodInvoker(delegate()
                        {
                            m_SynchronizedUserActionForm.Hide();
                        }));
                    }

                    m_SynchronizedUserActionForm = null;
                }
            }
        }

        /// <summary>
        /// Writes the last pressed button under a lock on this procedure object.
        /// </summary>
        protected void SynchronizedUserDecisionDialog_ButtonPressed(ButtonE button)
        {
            lock (this)
            {
                m_PressedButton = button;
            }
        }

        public override void OnSequencerAbort(object sender, VFSequenceEventArgs e)
        {
            base.OnSequencerAbort(sender, e);
        }

        /// <summary>
        /// Stops the generator and then waits one second before returning.
        /// </summary>
        public void StopSystems()
        {
            m_CPhyPatternGenerator.Stop();
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Optionally runs Deskew first, then starts the generator and returns its result. A
        /// calibration procedure always starts untriggered with LPL. LPH forces a triggered start,
        /// and any other mode uses the product's TriggeredStart setting.
        /// </summary>
        public bool StartSystems(bool deskew = true)
        {
            if (deskew==true)
            {
                Deskew();
            }

            if (m_IsCalibrationProcedure == true)
            {
                return m_CPhyPatternGenerator.Start(false, CPhyStartTriggerE.LPL);
            }
            else
            {
                if (m_TriggerMode == CPhyStartTriggerE.LPH)
                {
                    return m_CPhyPatternGenerator.Start(true, m_TriggerMode);
                }
                else
                {
                    return m_CPhyPatternGenerator.Start(Product.TriggeredStart, m_TriggerMode);
                }
            }
        }

        /// <summary>
        /// Centers one scope channel's trace using vertical histogram readings, then compares
        /// readings from the upper and lower halves around the midpoint. It returns their mean, or
        /// 0 on abort, and throws if either search fails.
        /// </summary>
        protected double CenterWaveForm(int channelNo)
        {
            double triggerPos;
            double decodeScale;
            double minDecodeTime;
            double maxDecodeTime;
            triggerPos = m_Dso.GetTimeBasePosition();
            decodeScale = m_Dso.GetTimeBaseScale();
            // The histogram window spans five divisions on each side of the trigger position. With
            // position 0 and a scale of 2e-9, it covers -1e-8 to 1e-8.
            minDecodeTime = triggerPos - 5.0 * decodeScale;
            maxDecodeTime = triggerPos + 5.0 * decodeScale;

            m_Dso.ClearDisplay();
            // Only the measured channel stays displayed and feeds the histogram.
            m_Dso.GetChannel(1).SetDisplay(false);
            m_Dso.GetChannel(2).SetDisplay(false);
            m_Dso.GetChannel(3).SetDisplay(false);
            m_Dso.GetChannel(4).SetDisplay(false);

            IVFAgDsoChannel ch = m_Dso.GetChannel(channelNo);
            ch.SetDisplay(true);
            m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, channelNo);

            m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
            m_Dso.SetHistogramVerticalLimits(1.5, -1.0);
            m_Dso.SetHistogramHorizontalLimits(minDecodeTime, maxDecodeTime);

            m_Dso.ClearDisplay();
            m_Dso.Run();
            m_Dso.SetHistogramDisplay(true);

            double min;
            double max;
            int trys = 0;
            // Each pass waits 3 s, or 6 s when Is90kScope is false, then reads the histogram min
            // and max. The loop ends when both are below 10 and throws after the eleventh failing
            // read.
            for (; ; )
            {
                Thread.Sleep(3000);
                if (!m_Dso.Is90kScope)
                {
                    Thread.Sleep(3000);
                }

                min = m_Dso.GetHistogramMin();
                max = m_Dso.GetHistogramMax();
                // When the station triggers on scope channel 4, that trigger level is reset to 0.0
                // on every pass.
                if (Station.ScopeTriggerSource == DsoTriggerSourceE.CHANnel4)
                {
                    m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel4, 0.0);
                }

                if (min < 10 && max < 10)
                {
                    // Amplitude has been found
                    break;
                }

                if (trys >= 10)
                {
                    throw new Exception("Could not measure amplitude of Data signal.");
                }

                trys++;
            }

            if (Abort) return 0;

            // Centers the trace. With min -0.1 and max 0.4, the offset is 0.15 and the scale 0.1.
            // The 0.01 floor keeps a flat signal from producing a zero scale.
            double midLevel = (max + min) / 2;
            ch.SetScale(Math.Max((max - min) / 5, 0.01));
            ch.SetOffset(midLevel);

            m_Dso.ClearDisplay();
            Thread.Sleep(3000);
            if (!m_Dso.Is90kScope)
            {
                Thread.Sleep(3000);
            }

            // After rescaling and a settle of 3 or 6 s, min, max and the midpoint are read again
            // for the second search.
            min = m_Dso.GetHistogramMin();
            max = m_Dso.GetHistogramMax();
            midLevel = (max + min) / 2;

            trys = 0;
            double overLevelPercent;
            double underLevelPercent;
            // The histogram is split at the midpoint. The upper half feeds GetHistogramMax and the
            // lower half GetHistogramMin, 1 s apart. Both values must be below 10 to stop, and
            // eleven failing passes throw.
            for (; ; )
            {
                m_Dso.SetHistogramVerticalLimits(max + 0.01, midLevel);
                Thread.Sleep(1000);
                overLevelPercent = m_Dso.GetHistogramMax();
                m_Dso.SetHistogramVerticalLimits(midLevel, min - 0.01);
                Thread.Sleep(1000);
                underLevelPercent = m_Dso.GetHistogramMin();
                if (overLevelPercent < 10 && underLevelPercent < 10)
                {
                    // Amplitude has been found
                    break;
                }

                if (trys >= 10)
                {
                    throw new Exception("Could not measure amplitude of signal.");
                }

                trys++;
            }

            if (Abort) return 0;

            m_Dso.SetAveraging(1);
            // The averaging setting is changed before the mean of the two half readings is
            // returned.
            double level = (overLevelPercent + underLevelPercent) / 2;

            return level;
        }

        /// <summary>
        /// Reruns the whole SetupSystem sequence to restore the generator to its default setup.
        /// </summary>
        private void RestoreSetting()
        {
            // Restore defaults
            Log(VFLogSeverityTypeE.Info, "Restore Setting");
            SetupSystem();
        }

        protected void SetFrequency()
        {
            m_CPhyPatternGenerator.SetFrequency();
        }

        /// <summary>
        /// StopSystems already waits one second and another second follows, so the timings are
        /// written with the generator stopped. T_Trtf goes to SetTRTF along with the other timings.
        /// </summary>
        protected void SetAndApplyTimings(CPhyTimings timings)
        {
            StopSystems();
            Thread.Sleep(1000);
            
            m_CPhyPatternGenerator.SetTimings(timings);
            m_CPhyPatternGenerator.SetTRTF(true, timings.T_Trtf);
            m_CPhyPatternGenerator.ApplyTimingsToInstrument();
        }

        public virtual void SetOutputs(bool enable)
        {
            m_CPhyPatternGenerator.SetOutputs(enable);
        }


        /// <summary>
        /// Returns the most frequent vertical histogram value on one scope channel over the given
        /// time window. With no scope connected, it estimates from setValue instead: 0.4 gives 0.95
        /// * 0.4 - 0.05 = 0.33.
        /// </summary>
        protected double MeasureLevel(int dsoChannel, double setValue, double minHistogramTime, double maxHistogramTime, bool keepScale = false)
        {
            double level;
            ScopeSourceE source = ScopeSourceE.CHANnel1;
            // Numbers outside 1 to 4 leave the displayed source at channel 1, but the histogram
            // source still receives the given number.
            switch (dsoChannel)
            {
                case 1:
                    source = ScopeSourceE.CHANnel1;
                    break;
                case 2:
                    source = ScopeSourceE.CHANnel2;
                    break;
                case 3:
                    source = ScopeSourceE.CHANnel3;
                    break;
                case 4:
                    source = ScopeSourceE.CHANnel4;
                    break;
            }

            if (m_Dso.Connected)
            {
                double scale = 0.25;
                m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel2, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel3, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel4, false);
                m_Dso.DisplaySource(source, true);
                m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, dsoChannel);

                // Coarse pass uses scale 0.25 and an offset of twice that, 0.5, unless the caller
                // keeps its own scale.
                if (!keepScale)
                {
                    m_Dso.GetChannel(dsoChannel).SetOffset(scale * 2);
                    m_Dso.GetChannel(dsoChannel).SetScale(scale);
                }

                Thread.Sleep(500);
                m_Dso.SetHistogramVerticalLimits(1.5, -0.5);
                m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
                m_Dso.SetHistogramHorizontalLimits(minHistogramTime, maxHistogramTime);
                m_Dso.ClearDisplay();
                m_Dso.StartAcquiring();
                Thread.Sleep(1000);

                int trys = 0;
                // Reads up to 10 times, 500 ms apart. A value of 10000 or more is treated as not
                // yet valid, and if no read drops below it, the last value is kept.
                do
                {
                    level = m_Dso.GetHistogramMostFrequentlyValue();

                    if (level < 10000)
                    {
                        break;
                    }

                    Thread.Sleep(500);
                    trys++;
                } while (trys < 10);

                // Fine pass: centres the channel on the coarse level at scale 0.05 and measures
                // again the same way. With keepScale, only the coarse read is returned.
                if (!keepScale)
                {
                    m_Dso.GetChannel(dsoChannel).SetOffset(level);
                    m_Dso.GetChannel(dsoChannel).SetScale(0.05);
                    m_Dso.ClearDisplay();
                    m_Dso.StartAcquiring();
                    Thread.Sleep(1000);

                    trys = 0;
                    do
                    {
                        level = m_Dso.GetHistogramMostFrequentlyValue();

                        if (level < 10000)
                        {
                            break;
                        }

                        Thread.Sleep(500);
                        trys++;
                    } while (trys < 10);
                }
            }
            else
            {
                level = 0.95 * setValue - 0.05;
            }
            return level;
        }

        /// <summary>
        /// Shows only the given channel, sizes its scale and offset from histogram min and max, and
        /// returns them with the measured extremes. It also sets up a measurement threshold around
        /// the offset.
        /// </summary>
        protected void AutoScaleChannel(ScopeSourceE channel, double initialAmplitude, 
            out double scale, out double offset, out double maxVoltage, out double minVoltage)
        {
            m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel2, false);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel3, false);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel4, false);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion1, false);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion2, false);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion3, false);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion4, false);
            m_Dso.DisplaySource(channel, true);

            // Starting values come from the expected amplitude. For 0.8, the scale is 0.2, the
            // trigger level 0.16, and the histogram range -1.6 to 1.6.
            m_Dso.GetChannel((int)channel).SetScale(initialAmplitude / 4);
            m_Dso.SetTriggerLevel(channel, initialAmplitude / 5);
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);
            m_Dso.SetHistogramVerticalLimits(initialAmplitude * 2, -initialAmplitude * 2);
            m_Dso.SetHistogramHorizontalLimits(m_Dso.GetTimeBasePosition() - m_Dso.GetTimeBaseScale() * 5, m_Dso.GetTimeBasePosition() + m_Dso.GetTimeBaseScale() * 5);
            m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
            m_Dso.ClearDisplay();
            m_Dso.SetHistogramDisplay(true);

            int sleepTime = 0;
            double min;
            double max;
            // Waits grow by 4 s each pass: 4, 8, up to 32 s, so at most eight reads and 144 s. A
            // reading above 2e7 at either end means the histogram is not valid yet.
            do
            {
                sleepTime = sleepTime + 4000;
                Thread.Sleep(sleepTime);
                min = m_Dso.GetHistogramMin();
                max = m_Dso.GetHistogramMax();

                if (!(min > 20000000.0 || max > 20000000.0))
                {
                    // Amplitude has been found
                    break;
                }
            } while (sleepTime < 30000);

            // Six divisions span the measured range: min -0.2 and max 0.4 give scale 0.1 and
            // offset 0.1. If no valid read came, the last values are still used.
            scale = Math.Max((max - min) / 6, 0.01);
            offset = (max + min) / 2;

            m_Dso.GetChannel((int)channel).SetScale(scale);
            m_Dso.GetChannel((int)channel).SetOffset(offset);

#pragma warning disable

            // Waits 1 s after rescaling before the final min and max are taken as the reported
            // voltages.
            System.Threading.Thread.Sleep(1000);

            min = m_Dso.GetHistogramMin();
            max = m_Dso.GetHistogramMax();
            maxVoltage = max;
            minVoltage = min;

            // The measurement threshold sits at the offset with a hysteresis of 5% of the span,
            // 0.03 in the example above.
            VFScopeMeasurementSetup setup = new VFScopeMeasurementSetup("Jitter Separation", new DsoMeasParTypeE[] { DsoMeasParTypeE.All });

            setup.ThresholdHysteresisLevel = offset;
            setup.Source = channel;
            setup.ThresholdHysteresisRange = (max - min) * 0.05;
            m_Dso.SetMeasurementParameter(setup);

            m_Dso.SetHistogramDisplay(false);
        }

        /// <summary>
        /// Converts a rate to whole mega-units with no decimals. 1.248e9 gives 1248MS for folder
        /// names and 1248 MSps otherwise.
        /// </summary>
        public static string GetSSwitchRateString(double dataRate, bool folder)
        {
            double mb = dataRate / 1000000.0;

            string ret;
            if (folder == true)
            {
                ret = mb.ToString("0") + "MS";
            }
            else
            {
                ret = mb.ToString("0") + " MSps";
            }

            return ret;
        }

        /// <summary>
        /// Does nothing unless de-embedding is enabled. Scope channels 1 to 4 each get the transfer
        /// file of the same number, and SetDeembedding's result is not checked.
        /// </summary>
        protected void SetupEmbedding()
        {
            if (m_UseDeembedding == true)
            {
                for (int i = 1; i < 5; i++)
                {
                    IVFAgDsoChannel channel = m_Dso.GetChannel(i);

                    switch (i)
                    {
                        case 1:
                            SetDeembedding(channel, m_TransferFileChan1.Value);
                            break;
                        case 2:
                            SetDeembedding(channel, m_TransferFileChan2.Value);
                            break;
                        case 3:
                            SetDeembedding(channel, m_TransferFileChan3.Value);
                            break;
                        case 4:
                            SetDeembedding(channel, m_TransferFileChan4.Value);
                            break;
                        default:
                            throw (new Exception("can't load transfer function for undefined channel"));
                    }
                }
            }
        }

        /// <summary>
        /// Applies one transfer file to a scope channel and returns whether the scope reports it
        /// loaded. A DoNothing name counts as success without touching the channel, and an
        /// exception counts as failure.
        /// </summary>
        private bool SetDeembedding(IVFAgDsoChannel channel, string transferFunctionName)
        {
            if (transferFunctionName.Contains("DoNothing")) return true;

            string output;
            bool isValid;
            // The extension picks the port mode, tf4 or tf2. Any other extension is logged, but
            // loading is still attempted.
            if (transferFunctionName.EndsWith("tf4"))
            {
                channel.DeEmbSetState(VFDeEmbeddingStateE.Port4);
            }
            else if (transferFunctionName.EndsWith("tf2"))
            {
                channel.DeEmbSetState(VFDeEmbeddingStateE.Port2);
            }
            else
            {
                Log(VFLogSeverityTypeE.Critical, "Can't load transfer function file {0} in the scope, please use a valid file with extension .tf2 or .tf4", transferFunctionName);
            }

            try
            {
                // The file is applied from the first filter folder and read back. If the scope
                // still reports a DoNothing function, the second folder is tried.
                channel.DeEmbApplyTransferFunction(@"C:\Users\Public\Documents\Infiniium\Filters\C-PHY\" + transferFunctionName);

                output = channel.DeEmbGetTransferFunction();
                if (output.Contains("DoNothing"))
                {
                    channel.DeEmbApplyTransferFunction(@"C:\Documents and Settings\All Users\Documents\Infiniium\Filters\C-PHY\" + transferFunctionName);
                    output = channel.DeEmbGetTransferFunction();
                }

                if (output.Contains("DoNothing"))
                {
                    Log(VFLogSeverityTypeE.Critical, "Can't load transfer function file {0} in the scope, please make sure the file is accessible", transferFunctionName);
                }
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, "Exception was thrown while loading {0}: " + ex.Message, transferFunctionName);
                isValid = false;
                return isValid;
            }

            // Success means the read-back name no longer contains DoNothing.
            return !output.Contains("DoNothing");
        }

        protected bool Deskew()
        {
            // Skipped when the product already holds a valid deskew, or when the generator systems
            // for the active configuration are not connected.
            if (Product.DeskewValid
                || (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A && !(Station.M8190_1System.Connected) && !(Station.M8190_2System.Connected))
                || (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8195A && !(Station.M8195_1System.Connected)))
            {
                return true;
            }
            else if (Product.ManualDeskew || !Offline && !m_Dso.Connected)
            {
                // Since && binds before ||, the manual path runs when ManualDeskew is set, or when
                // online with the scope disconnected. Only the body text is replaced, so the title
                // and button keep their stored values, and the modal form blocks until closed.
                m_SyncActionFormText = "Perform the Manual Deskew in the C-Phy Editor and reconnect the cables afterwards, then click OK";
                ShowSynchronizedUserActionForm(true);

                // The valid flag lives on the product, so later calls with the same product skip
                // the deskew.
                Product.DeskewValid = true;

                return true;
            }
            else
            {
                // Automatic path: the generator deskews itself, then the product is marked valid.
                // Every path returns true.
                m_CPhyPatternGenerator.DeskewAWGs();
                Product.DeskewValid = true;               
            }

            return true;
        }
    }
    #endregion
}
