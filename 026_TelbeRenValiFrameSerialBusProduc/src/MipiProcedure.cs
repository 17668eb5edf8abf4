/*
 * Provides the shared base for D-PHY test and calibration procedures. OnCreate binds the station's
 * editor, scope and framework objects, picks the required instruments for the configured hardware
 * and registers properties. Init runs InitHardware on a worker thread while the user confirms the
 * connection setup dialog, then waits for that thread. InitHardware calls SetupSystem, which stops
 * the editor, loads timings and pattern or sequence files, sets default levels and aligns clock to
 * data once per product. The remaining helpers cover calibration-table checks, triggered start and
 * Apply, histogram-based scope scaling and level measurement, de-embedding, a synchronized user
 * action form, and mapping channel names to modules and generators.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.UserInterface;
using TelbeRen.ValiFrame.Stations;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    public partial class MipiProcedure : SerialBusProcedure
	{
        /// <summary>
        /// Registered in OnCreate as a hidden property; it defaults to true.
        /// </summary>
        protected VFBoolean m_UseSwingCalibration = new VFBoolean("Use Swing Calibration", true);
        /// <summary>
        /// The TimeSpan arguments are hours, minutes and seconds, so the default wait is two
        /// seconds.
        /// </summary>
        protected VFTimeSpan m_WaitTime = new VFTimeSpan("Wait Time", new TimeSpan(0,0, 2));

        /// <summary>
        /// When the pattern mode is neither compliance nor pure burst, this selects which product
        /// sequence file InitMipiPatternGenerator loads.
        /// </summary>
        protected MipiTestModeE m_TestMode = MipiTestModeE.HS;

        /// <summary>
        /// These texts are cached so that a form created later by ShowSynchronizedUserActionForm
        /// starts with them. The setter methods also push changes to a form that is already open.
        /// </summary>
        protected string m_SyncActionFormText = "Press Button";
        protected string m_SyncActionFormTitle = "Action";
        protected string m_SyncActionFormButtonText = "Ok";
        /// <summary>
        /// Copied from the product in OnCreate. It decides which branch InitMipiPatternGenerator
        /// takes.
        /// </summary>
        protected MipiModeE m_PatternMode;

        /// <summary>
        /// Read from the station in OnCreate. It drives the instrument list, the amplifier
        /// calibration check, manual deskew and the channel-to-module mapping.
        /// </summary>
        protected MipiParBERTConfigE m_ParBertConfiguration;

        /// <summary>
        /// When false, Init starts no hardware thread and skips the wait loop.
        /// </summary>
        protected bool m_BertInitalizationRequired = true;

        /// <summary>
        /// Passed to every synchronized action form. As an AutoResetEvent, each Set releases one
        /// waiting thread and then resets.
        /// </summary>
        protected AutoResetEvent m_UserClickedEvent = new AutoResetEvent(false);

        protected MipiPatternGenerator m_MipiPatternGenerator;
        protected IVFDPhyEditor m_DPhyEditor;

        protected VFValue m_AlignedSkew = new VFValue("Aligned Skew", 0, UnitType.NoUnit);

        /// <summary>
        /// Taken from the product in OnCreate and applied to all lanes in SetupSystem.
        /// </summary>
        protected MipiLevels m_DefaultLevels;
        /// <summary>
        /// The compliance file names are overwritten from the product in OnCreate. An empty name
        /// sends empty burst data in compliance mode, and an empty HS name makes pure burst mode
        /// throw.
        /// </summary>
        protected VFString m_ComplianceLpPatternFile = new VFString("Compliance LP Pattern File", "LpCompliancePattern.dat");
        protected VFString m_ComplianceHsPatternFile = new VFString("Compliance Hs Pattern File", "HsCompliancePattern.dat");
        protected VFValue  m_HsLpTransitionTime = new VFValue("HS-LP Transition Time", 0, UnitType.Time);

        protected VFAgDso m_Dso;
        protected VFAgU7238A m_DvdFramework;
        /// <summary>
        /// Set by the constructor; ChannelName returns its text.
        /// </summary>
        protected VFEnum<MipiChannelE> m_TestedChannel = new VFEnum<MipiChannelE>("Tested Channel", MipiChannelE.Data0);

        protected ConnectionSetupDialog m_ConnectionSetupDialog;

        protected VFSynchronizedUserActionForm m_SynchronizedUserActionForm;
        protected VFSynchronizedUserDecisionForm m_SynchronizedUserDecisionForm;
        /// <summary>
        /// Written under lock(this) by SynchronizedUserDecisionDialog_ButtonPressed.
        /// </summary>
        protected ButtonE m_PressedButton = ButtonE.None;

        /// <summary>
        /// Reset to false at the end of every Init that gets past the abort check.
        /// </summary>
        protected bool m_ReachedLimit = false;

        protected ButtonE m_ReadyButton = ButtonE.None;

        /// <summary>
        /// Cleared before the hardware thread starts and read after the wait; when it is set, Init
        /// returns false.
        /// </summary>
        protected bool m_ErrorOccured = false;

        /// <summary>
        /// Casts the base product. A product that is not a MipiProduct throws InvalidCastException
        /// here.
        /// </summary>
        protected MipiProduct Product
        {
            get { return (MipiProduct)base.Product; }
        }

        protected MipiProduct MipiProduct
        {
            get { return Product; }
        }

        /// <summary>
        /// Stores the tested channel in its property before any other setup runs.
        /// </summary>
        internal MipiProcedure(int procedureID, MipiChannelE testedChannel)
            : base(procedureID)
		{
			m_TestedChannel.Value = testedChannel;
		}

        public string ChannelName
        {
            get
            {
                return m_TestedChannel.ToString();
            }
        }

        /// <summary>
        /// Returns true when the amplifier calibration counts as missing. The channel is mapped to
        /// a module name, and the module index becomes the table key. A null or offline table
        /// always counts as missing. With M8190A, a present table always passes. Otherwise the
        /// table also counts as missing if it has fewer than three points, or if point 2 is all
        /// zero and CheckM8195Config accepts the module. The code assumes that a non-null result
        /// holds at least one table.
        /// </summary>
        protected bool CheckAmplifierCalibration(string channel)
        {
            string moduleName = null;
            string generatorName = null;
            GetModuleAndGeneratorString(channel, out moduleName, out generatorName);
            // For example, "Module 3" parses to index 2, and the text of (MipiChannelE)2 becomes
            // the table key.
            VFCalTable[] amplifierTables = Station.GetCalibrationTable(GetChannelIndexFromModule(moduleName).ToString(), MipiCalibrationTypeE.OutputAmplifier);
            if (amplifierTables == null || amplifierTables[0].IsOffline())
            {
                return true;
            }
            if (m_ParBertConfiguration != MipiParBERTConfigE.M8190A)
            {
                VFCalTable1dim amplifierTable = (VFCalTable1dim)amplifierTables[0];
                double firstValue = 0;
                double secondValue = 0;
                // The point at index 2 is read only when there are at least three points. With
                // fewer points both values stay 0.
                if (amplifierTable.Count >= 3)
                {
                    amplifierTable.Get(2, out firstValue, out secondValue);
                }
                // && binds tighter than ||, so this reads as: Count < 3, or (both values zero and
                // CheckM8195Config).
                if (amplifierTable.Count < 3 || firstValue == 0 && secondValue == 0 && CheckM8195Config(moduleName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts a module name depending on where the clock sits and on the product's channel
        /// count. For example, with the clock on a shared module and 2 channels, "Module 1" passes
        /// and "Module 2" fails (it needs more than 2). With the clock on a separate module and 2
        /// channels, "Module 2" passes and "Module 3" fails (it needs more than 3). Any other name
        /// returns false.
        /// </summary>
        public bool CheckM8195Config(string moduleName)
        {
            if(moduleName == "Module 1" && !Product.ClockOnSeparateModule ||
                    moduleName == "Module 2" && !Product.ClockOnSeparateModule && Product.NumberOfChannels > 2 ||
                    moduleName == "Module 2" && Product.ClockOnSeparateModule && Product.NumberOfChannels > 1 ||
                    moduleName == "Module 3" && Product.ClockOnSeparateModule && Product.NumberOfChannels > 3)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true at the first missing calibration and logs a critical message naming it. For
        /// "Data", each index from 0 to NumberOfChannels-1 is appended; any other name is checked
        /// as given. Per channel the order is: amplifier, then LP high, LP low and the VicmLp table
        /// when checkLP is set, then HS differential amplitude when checkHS is set. With both flags
        /// false, only the amplifier table is checked. With zero channels, "Data" returns false.
        /// </summary>
        protected virtual bool LevelsCalTablesOffline(string channel, bool checkLP = true, bool checkHS = true)
        {
            VFCalTable[] calTables;
            if (channel == "Data")
            {
                // With NumberOfChannels 3, this checks "Data0", "Data1" and "Data2". The digit at
                // index 4 of each name is what GetModuleAndGenerator parses.
                for (int i = 0; i < Product.NumberOfChannels; i++)
                {
                    if (CheckAmplifierCalibration(channel + i))
                    {
                        Log(VFLogSeverityTypeE.Critical, "Missing amplifier level calibration. Please run it first.");
                        return true;
                    }
                    if (checkLP)
                    {
                        calTables = Station.GetCalibrationTable(channel + i, MipiCalibrationTypeE.HighLevelLp);
                        if (calTables == null || calTables[0].IsOffline())
                        {
                            Log(VFLogSeverityTypeE.Critical, "Missing high level calibration. Please run the LP level calibrations first.");
                            return true;
                        }
                        calTables = Station.GetCalibrationTable(channel + i, MipiCalibrationTypeE.LowLevelLp);
                        if (calTables == null || calTables[0].IsOffline())
                        {
                            Log(VFLogSeverityTypeE.Critical, "Missing low level calibration. Please run the LP level calibrations first.");
                            return true;
                        }
                        calTables = Station.GetCalibrationTable(channel + i, MipiCalibrationTypeE.VicmLp);
                        if (calTables == null || calTables[0].IsOffline())
                        {
                            Log(VFLogSeverityTypeE.Critical, "Missing V_ILHS calibration. Please run it first.");
                            return true;
                        }
                    }
                    if (checkHS)
                    {
                        calTables = Station.GetCalibrationTable(channel + i, MipiCalibrationTypeE.DiffAmplHs);
                        if (calTables == null || calTables[0].IsOffline())
                        {
                            Log(VFLogSeverityTypeE.Critical, "Missing differential amplitude calibration. Please run it first.");
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (CheckAmplifierCalibration(channel))
                {
                    Log(VFLogSeverityTypeE.Critical, "Missing amplifier level calibration. Please run it first.");
                    return true;
                }
                if (checkLP)
                {
                    calTables = Station.GetCalibrationTable(channel, MipiCalibrationTypeE.HighLevelLp);
                    if (calTables == null || calTables[0].IsOffline())
                    {
                        Log(VFLogSeverityTypeE.Critical, "Missing high level calibration. Please run the LP level calibrations first.");
                        return true;
                    }
                    calTables = Station.GetCalibrationTable(channel, MipiCalibrationTypeE.LowLevelLp);
                    if (calTables == null || calTables[0].IsOffline())
                    {
                        Log(VFLogSeverityTypeE.Critical, "Missing low level calibration. Please run the LP level calibrations first.");
                        return true;
                    }
                    calTables = Station.GetCalibrationTable(channel, MipiCalibrationTypeE.VicmLp);
                    if (calTables == null || calTables[0].IsOffline())
                    {
                        Log(VFLogSeverityTypeE.Critical, "Missing V_ILHS calibration. Please run it first.");
                        return true;
                    }
                }
                if (checkHS)
                {
                    calTables = Station.GetCalibrationTable(channel, MipiCalibrationTypeE.DiffAmplHs);
                    if (calTables == null || calTables[0].IsOffline())
                    {
                        Log(VFLogSeverityTypeE.Critical, "Missing differential amplitude calibration. Please run it first.");
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Fails early if the base Init fails or an abort is already pending. Otherwise hardware
        /// setup runs on a worker thread while the connection dialog waits for the user, so the two
        /// overlap. An abort raised by a cancelled dialog or by InitHardware makes Init return true
        /// at the check after the wait, before m_ErrorOccured is looked at.
        /// </summary>
        protected override bool Init()
        {
            if (!base.Init())
                return false;
            if (Abort)
                return false;

            Thread hardwareThread = null;
            if (m_BertInitalizationRequired == true)
            {
                m_ErrorOccured = false;
                hardwareThread = new Thread(InitHardware);
                hardwareThread.Name = "Init Bert";
                // Copies the caller's culture so that number formatting on the worker thread
                // matches the calling thread.
                hardwareThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                hardwareThread.Start();
            }

            // A null connection setup skips the dialog entirely.
            VFConnectionSetup connectionSetup = ((DPhyStation)Station).SetActiveConnection(GetConnectionName());

            if (connectionSetup != null)
            {
                // Virtual hook, empty here, that lets derived procedures edit the setup text
                // before the dialog shows it.
                ModifyConnectionSetupText(connectionSetup);

                m_ConnectionSetupDialog = new ConnectionSetupDialog(connectionSetup, null);
                m_ConnectionSetupDialog.Text = "Connection Setup for " + Name;

                DialogResult res = VFDialogManager.GetInstance().ShowDialog(m_ConnectionSetupDialog);

                // Cancel only requests an abort. Init still waits for the hardware thread below.
                if (res == DialogResult.Cancel)
                {
                    Log(VFLogSeverityTypeE.Critical, "Procedure aborted by user.");
                    FireAbortRequest();
                }
            }

            Log(VFLogSeverityTypeE.Internal, "Waiting for init System Ready");
            // Makes at most 10 joins of 10000 ms each, 100 s in total, and leaves the loop as soon
            // as the thread ends. If the thread is still running after that, Init continues
            // without it. Without a thread the loop does not run.
            for (int i = 0; hardwareThread != null && i < 10; i++)
            {
                Log(VFLogSeverityTypeE.Internal, "Waiting for Setup Ready");
                if (hardwareThread.Join(10000))
                {
                    break;
                }
            }
            if (Abort)
                return true;

            Log(VFLogSeverityTypeE.Internal, "Init System done.");

            m_ReachedLimit = false;

            if (m_ErrorOccured)
                return false;

            return true;
        }

        protected virtual void ModifyConnectionSetupText(VFConnectionSetup cs)
        {

        }

        /// <summary>
        /// Runs on the worker thread that Init starts. The first run after the product sets
        /// InitHWSetting clears that flag and disables external scaling on scope channels 1 to 4,
        /// ignoring any error from those calls. Every run then sets the LP transition time and
        /// calls SetupSystem. Any exception is logged and sets Abort, which Init checks after the
        /// join.
        /// </summary>
        protected virtual void InitHardware()
        {
            try
            {
                if (Product.InitHWSetting)
                {
                    Log(VFLogSeverityTypeE.Internal, "Stop System");
                    Log(VFLogSeverityTypeE.Internal, "Load Settings");

                    // The flag is cleared before the scope calls, so a throw inside the inner try
                    // does not make the next Init repeat this block.
                    Product.InitHWSetting = false;
                    try
                    {
                        Log(VFLogSeverityTypeE.Internal, "Set Scaling");
                        m_Dso.ClearErrorQueue();
                        m_Dso.GetChannel(1).DisableExternalScaling();
                        m_Dso.GetChannel(2).DisableExternalScaling();
                        m_Dso.GetChannel(3).DisableExternalScaling();
                        m_Dso.GetChannel(4).DisableExternalScaling();
                    }
                    catch (Exception)
                    {

                    }

                }

                Log(VFLogSeverityTypeE.Internal, "Setup System");
                
                // The transition time goes to the editor before SetupSystem loads timings and
                // sequences.
                m_DPhyEditor.SetLpTransitionTime(Product.LpTransitiontime.Value);
                SetupSystem();
            }
            catch (Exception e)
            {
                Log(VFLogSeverityTypeE.Critical, "InitBert failed. " + e.Message);
                Abort = true;
            }
        }

        /// <summary>
        /// Order: stop the editor, load the generator configuration, apply default levels, then
        /// align clock to data. A failed alignment requests an abort and returns before the "ready"
        /// log.
        /// </summary>
        protected virtual void SetupSystem()
        {
            StopSystems();

            Log(VFLogSeverityTypeE.Internal, "Init Mipi Generator");
            InitMipiPatternGenerator();

            Log(VFLogSeverityTypeE.Internal, "Store Sequence");
            
            m_DPhyEditor.SetLevels("All", m_DefaultLevels, false);

            Log(VFLogSeverityTypeE.Internal, "Start System");
            if (!AlignClockData())
            {
                Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
                FireAbortRequest();
                return;
            }

            Log(VFLogSeverityTypeE.Internal, "Setup System ready");
        }

        /// <summary>
        /// A name that contains a backslash is used as a full path. Otherwise it is resolved under
        /// the root directory's Pattern\DPhy folder, so "Hs.seq" becomes
        /// &lt;Root&gt;\Pattern\DPhy\Hs.seq.
        /// </summary>
        public void LoadSequenceFromAnyFile(string sequenceFileName, bool useFreqFromSeqFile)
        {
            string seqPath = Path.Combine(VFDirectories.GetDirectory("Root"), "Pattern\\DPhy");

            if (sequenceFileName.Contains("\\"))
            {
                m_DPhyEditor.SetSequence(sequenceFileName);
            }
            else
            {
                m_DPhyEditor.SetSequence(Path.Combine(seqPath, sequenceFileName));
            }
        }

        /// <summary>
        /// Sends the sync word and bit order, reconfigures to a single lane when the product asks
        /// for it and m_AppendDateToName is false, then loads data by pattern mode. Compliance mode
        /// loads HS and LP burst files, and an empty name clears that burst. Pure burst needs an HS
        /// file and clears LP data; without the HS file it throws, and InitHardware turns that into
        /// an abort. Any other mode sends timings and loads the sequence for m_TestMode. A test
        /// mode outside the four listed loads no sequence.
        /// </summary>
        protected virtual void InitMipiPatternGenerator()
        {
            string tfFilePath = Path.Combine(VFDirectories.GetDirectory("Root"), "Pattern\\DPhy");

            var timing = Product.DefaultTiming;
            // The product's default timing is used with its Mode replaced by the procedure's
            // pattern mode.
            timing.Mode = m_PatternMode;

            m_DPhyEditor.SetSyncWord(Product.SyncWord.Value);
            m_DPhyEditor.LSBFirst(Product.LsbFirst.Value);

            if (Product.SingleLaneConfiguration && !m_AppendDateToName)
            {
                ReconfigureToSingleLane();
            }

            if (m_PatternMode == MipiModeE.COMpliance)
            {
                if (m_ComplianceHsPatternFile.Value == "")
                {
                    m_DPhyEditor.SetBurstHsData("");
                }
                else
                {
                    m_DPhyEditor.SetBurstHsDataFile(Path.Combine(tfFilePath, m_ComplianceHsPatternFile.Value));
                }
                if (m_ComplianceLpPatternFile.Value == "")
                {
                    m_DPhyEditor.SetBurstLpData("");
                }
                else
                {
                    m_DPhyEditor.SetBurstLpDataFile(Path.Combine(tfFilePath, m_ComplianceLpPatternFile.Value));
                }
            }
            else if (m_PatternMode == MipiModeE.PureBurst)
            {
                if (m_ComplianceHsPatternFile.Value == "")
                {
                    Log(VFLogSeverityTypeE.Critical, "No HS data for pure HS Mode found.");
                    throw new Exception("Need HS data for pure HS mode.");
                }
                else
                {
                    m_DPhyEditor.SetBurstHsDataFile(Path.Combine(tfFilePath, m_ComplianceHsPatternFile.Value));
                    m_DPhyEditor.SetBurstLpData("");
                }
            }
            else
            {
                m_DPhyEditor.SetTimings(timing);
                if (m_TestMode == MipiTestModeE.HS)
                {
                    LoadSequenceFromAnyFile(Product.HsSequenceFile.Value, false);
                }
                else if (m_TestMode == MipiTestModeE.LP)
                {
                    LoadSequenceFromAnyFile(Product.LpSequenceFile.Value, false);
                }
                else if (m_TestMode == MipiTestModeE.ULP)
                {
                    LoadSequenceFromAnyFile(Product.UlpSequenceFile.Value, false);
                }
                else if (m_TestMode == MipiTestModeE.Behavioral)
                {
                    LoadSequenceFromAnyFile(Product.BehavioralSequenceFile.Value, false);
                }
            }
            // Runs for every mode, so in the sequence branch the timings are sent both before and
            // after the sequence file is loaded.
            m_DPhyEditor.SetTimings(timing);
        }

        /// <summary>
        /// Adds nothing beyond the base step, apart from passing its result through.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
                return false;


            return true;
        }

        /// <summary>
        /// Hides the connection dialog if it is still visible. An aborted run marks the result
        /// Incomplete before the base cleanup runs.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            if (m_ConnectionSetupDialog != null)
            {
                if (m_ConnectionSetupDialog.Visible)
                {
                    m_ConnectionSetupDialog.Hide();
                }
            }

            if (Abort)
                Result.Value = ProcedureResultType.Incomplete;

            return base.CleanUp(sequenceComplete);
        }

        /// <summary>
        /// Casts the base station to DPhyStation. A wrong station type is rethrown as an
        /// ApplicationException that wraps the cast error.
        /// </summary>
        protected DPhyStation Station
        {
            get
            {
                try
                {
                    return (DPhyStation)(base.Station);
                }
                catch (InvalidCastException ice)
                {
                    throw new ApplicationException("Referenced station in " + this.ToString() + " not of type MipiStation.", ice);
                }
            }
        }

        /// <summary>
        /// When true, OnCreate registers the de-embedding and transfer file properties, and
        /// SetTriggeredStartParameters leaves triggered start alone.
        /// </summary>
        protected VFBoolean m_IsCalibrationProcedure = new VFBoolean("this is a calibration procedure", false);

        protected VFBoolean m_UseDeembedding = new VFBoolean("Use Infiniisim", false);

        protected VFBoolean m_UseDeembeddingTopLevel = new VFBoolean("Use Infiniisim - Top Level", false);

        /// <summary>
        /// Any transfer file name containing "DoNothing" makes SetDeembedding return true without
        /// touching the scope.
        /// </summary>
        protected VFString m_TransferFileChan1TopLevel = new VFString("Transfer Function Chan1 - Top Level", "DoNothing.tf2");

        protected VFString m_TransferFileChan2TopLevel = new VFString("Transfer Function Chan2 - Top Level", "DoNothing.tf2");

        protected VFString m_TransferFileChan1 = new VFString("Transfer Function Chan1", "DoNothing.tf2");

        protected VFString m_TransferFileChan2 = new VFString("Transfer Function Chan2", "DoNothing.tf2");

        protected VFString m_TransferFileChan3 = new VFString("Transfer Function Chan3", "DoNothing.tf2");

        protected VFString m_TransferFileChan4 = new VFString("Transfer Function Chan4", "DoNothing.tf2");

        /// <summary>
        /// Chooses the start block that SetTriggeredStartParameters sends to the editor.
        /// </summary>
        protected DPhyStartTriggerE m_TriggerMode = DPhyStartTriggerE.LPLO;
        /// <summary>
        /// Set by Apply and ApplyDelay and cleared by a successful StopSystems.
        /// SetTriggeredStart(bool, mode) throws while it is true.
        /// </summary>
        protected bool m_Started = false;

        protected VFEnum<CalibrationChannelE> m_CalibrationChannel1 = new VFEnum<CalibrationChannelE>("Calibration Channel Normal", CalibrationChannelE.Channel1);
        protected VFEnum<CalibrationChannelE> m_CalibrationChannel2 = new VFEnum<CalibrationChannelE>("Calibration Channel Complement", CalibrationChannelE.Channel2);

        /// <summary>
        /// Reads the editor, configuration, scope and framework from the station, then declares the
        /// required instruments. For M8190A, plug-in mode leaves out M8000System. For M8195A the
        /// list is built step by step; for example, with two connected AWGs and no plug-in mode it
        /// holds five instruments: M8000System, the scope, M8195_1, M8197 and M8195_2. Any other
        /// configuration declares none here. Calibration procedures also register de-embedding and
        /// channel selection properties.
        /// </summary>
        public override bool OnCreate()
        {
            if (!base.OnCreate())
                return false;

            m_AlignMeasurementSetup = new VFScopeMeasurementSetup("Skew measurement", new DsoMeasParTypeE[] { DsoMeasParTypeE.DELTatime, DsoMeasParTypeE.THResholds, DsoMeasParTypeE.THResholds });

            m_DPhyEditor = Station.DPhyEditor;

            m_ParBertConfiguration = Station.MipiConfiguration;

            m_Dso = Station.Dso;
            m_DvdFramework = (VFAgU7238A)((SerialBusStation)Station).DvdFramework;
            m_UseSwingCalibration.Visibility = VFVisibilityE.NotVisible;
            Properties.Add(m_UseSwingCalibration);

            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                if (Station.PlugInMode)
                {
                    SetRequiredInstruments(Station.M8190_1System, Station.M8190_2System, m_Dso);
                }
                else
                {
                    SetRequiredInstruments(Station.M8000System, Station.M8190_1System, Station.M8190_2System, m_Dso);
                }
            }
            else if (m_ParBertConfiguration == MipiParBERTConfigE.M8195A)
            {
                List<IVFInstrument> requiredInstruments = new List<IVFInstrument>();
                if (!Station.PlugInMode)
                {
                    requiredInstruments.Add(Station.M8000System);
                }
                requiredInstruments.Add(m_Dso);
                requiredInstruments.Add(Station.M8195_1System);
                if (Station.ConnectedAWGs > 1)
                {
                    requiredInstruments.Add(Station.M8197System);
                    requiredInstruments.Add(Station.M8195_2System);
                }
                if (Station.ConnectedAWGs > 2)
                {
                    requiredInstruments.Add(Station.M8195_3System);
                }
                SetRequiredInstruments(requiredInstruments.ToArray());
            }

            m_ComplianceLpPatternFile.Value = Product.LpPatternFile.Value;
            m_ComplianceHsPatternFile.Value = Product.HsPatternFile.Value;
            m_DefaultLevels = Product.DefaultLevels;

            m_PatternMode = Product.PatternMode.Value;

            if (m_IsCalibrationProcedure.Value)
            {
                MipiProduct product = MipiProduct; 
                // Each procedure holds its own top-level property objects, but only a procedure
                // that finds fewer than two entries in the shared subset adds its objects there.
                // Every procedure subscribes its own objects below, so the handler of the
                // procedure whose objects were added relays changes to the others.
                if (product.CalibrationProcedureSubset.Properties.Count < 2)
                {
                    product.CalibrationProcedureSubset.Properties.Add(m_UseDeembeddingTopLevel);
                    product.CalibrationProcedureSubset.Properties.Add(m_TransferFileChan1TopLevel);
                    product.CalibrationProcedureSubset.Properties.Add(m_TransferFileChan2TopLevel);
                    m_TransferFileChan1TopLevel.Visibility = VFVisibilityE.NotVisible;
                    m_TransferFileChan2TopLevel.Visibility = VFVisibilityE.NotVisible;
                }

                {
                    m_UseDeembeddingTopLevel.ValueChanged += CalibrationTopLevelPropertyChanged;
                    m_TransferFileChan1TopLevel.ValueChanged += CalibrationTopLevelPropertyChanged;
                    m_TransferFileChan2TopLevel.ValueChanged += CalibrationTopLevelPropertyChanged;
                }

                Properties.Add(m_UseDeembedding);
                m_UseDeembedding.Visibility = VFVisibilityE.NotVisible;
                
                //TransferFile Channel 1
                Properties.Add(m_TransferFileChan1);
                m_TransferFileChan1.Visibility = VFVisibilityE.NotVisible;

                //TransferFile Channel 2
                Properties.Add(m_TransferFileChan2);
                m_TransferFileChan2.Visibility = VFVisibilityE.NotVisible;

                // Only these two skew calibrations, matched by exact name, get transfer file
                // properties for channels 3 and 4.
                if (Name == "Inter Pair Skew Calibration" || Name == "System Skew Calibration")
                {
                    Properties.Add(m_TransferFileChan3);
                    m_TransferFileChan3.Visibility = VFVisibilityE.NotVisible;

                    Properties.Add(m_TransferFileChan4);
                    m_TransferFileChan4.Visibility = VFVisibilityE.NotVisible;

                }

                // Calibration channel selectors are added only for M8195A calibration procedures
                // whose name contains none of the three excluded phrases.
                if (!Name.Contains("Inter Module") && !Name.Contains("Skew Calibration") && Name.Contains("Amplifier Level") == false && m_ParBertConfiguration == MipiParBERTConfigE.M8195A)
                {
                    Properties.Add(m_CalibrationChannel1);
                    Properties.Add(m_CalibrationChannel2);
                }
            }

            return true;
        }

        protected void useDeEmbeddingChanged(object sender, EventArgs e)
        {
            if (m_UseDeembedding.Value)
            {
                m_TransferFileChan1.Visibility = VFVisibilityE.NotVisible;
                m_TransferFileChan2.Visibility = VFVisibilityE.NotVisible;
                m_TransferFileChan3.Visibility = VFVisibilityE.NotVisible;
                m_TransferFileChan4.Visibility = VFVisibilityE.NotVisible;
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
        /// Each setter caches the value for a form created later and updates the open form if there
        /// is one. After HideSynchronizedUserActionForm clears the field, only the cache changes.
        /// </summary>
        protected void SetSyncActionFormButtonText(string text)
        {
            m_SyncActionFormButtonText = text;
            if (m_SynchronizedUserActionForm != null)
            {
                m_SynchronizedUserActionForm.SetButtonText(text);
            }
        }

        protected void SetSyncActionFormText(string text)
        {
            m_SyncActionFormText = text;
            if (m_SynchronizedUserActionForm != null)
            {
                m_SynchronizedUserActionForm.SetText(text);
            }
        }

        protected void AppendSyncActionFormText(string text)
        {
            m_SyncActionFormText += text;
            if (m_SynchronizedUserActionForm != null)
            {
                m_SynchronizedUserActionForm.AppendText(text);
            }
        }

        protected void SetSyncActionFormTitle(string text)
        {
            m_SyncActionFormTitle = text;
            if (m_SynchronizedUserActionForm != null)
            {
                m_SynchronizedUserActionForm.SetTitle(text);
            }
        }

        protected void SetSyncActionFormButtonEnableState(bool state)
        {
            if (m_SynchronizedUserActionForm != null)
            {
                m_SynchronizedUserActionForm.SetButtonEnableState(state);
            }
        }

        /// <summary>
        /// Sets the button, body and title through the single setters, so each both caches and
        /// updates an open form.
        /// </summary>
        protected void SetSyncActionFormTexts(string title, string text, string buttonText)
        {
            SetSyncActionFormButtonText(buttonText);
            SetSyncActionFormText(text);
            SetSyncActionFormTitle(title);
        }

        /// <summary>
        /// Creates a new form on every call, seeded with the cached texts and the shared click
        /// event. In modal mode the calling thread blocks until the form closes. Otherwise a new
        /// thread shows it through ShowForm and the caller continues.
        /// </summary>
        protected void ShowSynchronizedUserActionForm(bool modal)
        {
            m_SynchronizedUserActionForm = new VFSynchronizedUserActionForm(m_UserClickedEvent);

            m_SynchronizedUserActionForm.SetButtonText(m_SyncActionFormButtonText);
            m_SynchronizedUserActionForm.SetText(m_SyncActionFormText);
            m_SynchronizedUserActionForm.SetTitle(m_SyncActionFormTitle);

            if (modal)
            {
                m_SynchronizedUserActionForm.ShowDialog();
            }
            else
            {
                new Thread(ShowForm).Start();
            }
        }

        private void ShowForm()
        {
            if (!m_SynchronizedUserActionForm.Visible)
            {
                m_SynchronizedUserActionForm.ShowDialog();
            }
        }


        /// <summary>
        /// Hides the form on its own UI thread through Invoke, under a lock on the form object,
        /// then drops the reference so the setters stop reaching it.
        /// </summary>
        protected void HideSynchronizedUserActionForm()
        {
            if (m_SynchronizedUserActionForm != null)
            {
                lock (m_SynchronizedUserActionForm)
                {
                    if (m_SynchronizedUserActionForm.Visible)
                        m_SynchronizedUserActionForm.Invoke(new MethodInvoker(delegate { m_SynchronizedUserActionForm.Hide(); }));
                    m_SynchronizedUserActionForm = null;
                }
            }
        }

        /// <summary>
        /// May be called from the dialog's thread, hence the lock around the shared field.
        /// </summary>
        protected void SynchronizedUserDecisionDialog_ButtonPressed(ButtonE button)
        {
            lock (this)
            {
                m_PressedButton = button;
            }
        }

        /// <summary>
        /// After the base abort handling, stops the framework and then the editor. Only the editor
        /// is null-checked.
        /// </summary>
        public override void OnSequencerAbort(object sender, VFSequenceEventArgs e)
        {
            base.OnSequencerAbort(sender, e);
            m_DvdFramework.Abort();
            if (m_DPhyEditor != null)
            {
                m_DPhyEditor.Abort();
            }
        }

        /// <summary>
        /// Returns false if Stop throws, leaving m_Started unchanged. On success it clears
        /// m_Started.
        /// </summary>
        public bool StopSystems()
        {
            try
            {
                m_DPhyEditor.Stop();
            }
            catch (Exception ex)
            {
                return false;
            }
            m_Started = false;
            return true;
        }

        /// <summary>
        /// Does nothing and returns false while an abort is pending.
        /// </summary>
        public bool StartSystems()
        {
            if (Abort)
                return false;
            m_DPhyEditor.Start();
            return true;
        }

        /// <summary>
        /// Formats each byte as two uppercase hex digits with a prefix and a trailing comma, so
        /// {10, 255} becomes "0x0A,0xFF,". An empty array gives "".
        /// </summary>
        public string ConvertByteArrayToString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                sb.AppendFormat("0x{0:X2},", b);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Sets trigger parameters, then applies the editor settings. If Apply reports false, it
        /// logs, sleeps 15 s and requests an abort. Any exception returns false.
        /// </summary>
        public bool Apply()
        {
            try
            {
                 SetTriggeredStartParameters();
                
                 m_Started = m_DPhyEditor.Apply();
                 if (!m_Started)
                 {
                     Log(VFLogSeverityTypeE.Critical, "Apply couldn't be executed.");
                     Thread.Sleep(15000);
                     FireAbortRequest();
                 }
            }
            catch (Exception ex)
            {
                return false;
            }
            return m_Started;
        }

        /// <summary>
        /// Works like Apply but calls ApplyDelays, and a false result raises no abort.
        /// </summary>
        public bool ApplyDelay()
        {
            try
            {
                SetTriggeredStartParameters();
                m_Started = m_DPhyEditor.ApplyDelays();
            }
            catch (Exception ex)
            {
                return false;
            }
            return m_Started;
        }

        /// <summary>
        /// Runs only for non-calibration procedures. It copies the product's triggered start flag
        /// and selects the start block: LPHI picks the alternate block, every other mode picks
        /// Trigger.
        /// </summary>
        private void SetTriggeredStartParameters()
        {
            if (m_IsCalibrationProcedure.Value == false)
            {
                m_DPhyEditor.SetTriggeredStart(Product.TriggeredStart);
                if (m_TriggerMode == DPhyStartTriggerE.LPHI)
                {
                    m_DPhyEditor.BlockTriggeredStart(SequenceStartBlockE.OwenStartTrigger);
                }
                else
                {
                    m_DPhyEditor.BlockTriggeredStart(SequenceStartBlockE.Trigger);
                }
            }
        }

        /// <summary>
        /// Must be called while stopped, otherwise it throws. Enabling sets the start block first
        /// and then turns triggered start on. Disabling leaves the block as it was.
        /// </summary>
        public void SetTriggeredStart(bool triggeredStart, DPhyStartTriggerE mode)
        {
            if (m_Started)
                throw new Exception("can't set triggered start while running");

            if (triggeredStart)
            {
                SetAWGStartTrigger(mode);
                SetTriggeredStart(true);
            }
            else
            {
                SetTriggeredStart(false);
            }
        }


        public void SendAWGStartTrigger()
        {
            m_DPhyEditor.SendAWGTrigger();
        }

        public void SetAWGStartTrigger(DPhyStartTriggerE mode)
        {
            if (mode == DPhyStartTriggerE.LPHI)
            {
                m_DPhyEditor.BlockTriggeredStart(SequenceStartBlockE.OwenStartTrigger);
            }
            else
            {
                m_DPhyEditor.BlockTriggeredStart(SequenceStartBlockE.Trigger);
            }
        }

        public void SetTriggeredStart(bool enabled)
        {
            m_DPhyEditor.SetTriggeredStart(enabled);
        }

        protected VFScopeMeasurementSetup m_AlignMeasurementSetup;

        /// <summary>
        /// Runs at most once per product while ClockDataSkewValid stays true. With M8190A and
        /// either manual deskew chosen or a live run with a disconnected scope, a modal form waits
        /// for the user. Otherwise DeskewAWG runs. A DeskewAWG failure leaves the flag unset, so
        /// the next SetupSystem tries again. The manual path always marks the alignment as valid
        /// once the form closes.
        /// </summary>
        protected bool AlignClockData()
        {
            if (MipiProduct.ClockDataSkewValid == true)
                return true;

            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A && (MipiProduct.ManualClockDataSkew == true || (!Offline && !m_Dso.Connected)))
            {
                m_SyncActionFormText = "Perform the Manual Deskew in the D-Phy Editor using the Calibrate button, when" +
                                       " finished click OK";
                ShowSynchronizedUserActionForm(true);
            }
            else
            {
                if (!m_DPhyEditor.DeskewAWG())
                {
                    return false;
                }
            }

            MipiProduct.ClockDataSkewValid = true;
            return true;
        }

        /// <summary>
        /// Centres one scope channel and returns the midpoint between the peaks of the upper and
        /// lower histogram halves. An offline scope or an abort returns 0. The histogram window
        /// spans ±5 time divisions around the time base position; with position 0 and 1 ns per
        /// division that is -5 ns to 5 ns. Readings of 10 or more count as not yet valid, and each
        /// loop throws after its eleventh invalid read.
        /// </summary>
        protected double CenterWaveForm(int channelNo)
        {
            if (m_Dso.Offline)
                return 0;
            double center = m_Dso.GetTimeBasePosition();
            double timeBaseScale = m_Dso.GetTimeBaseScale();
            double timeLowerLimit = center - 5 * timeBaseScale;
            double timeUpperLimit = center + 5 * timeBaseScale;
            m_Dso.ClearDisplay();
            m_Dso.GetChannel(1).SetDisplay(false);
            m_Dso.GetChannel(2).SetDisplay(false);
            m_Dso.GetChannel(3).SetDisplay(false);
            m_Dso.GetChannel(4).SetDisplay(false);

            IVFAgDsoChannel currentChannel = m_Dso.GetChannel(channelNo);
            currentChannel.SetDisplay(true);

            m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, channelNo);
            m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
            m_Dso.SetHistogramVerticalLimits(1.5, -1);
            m_Dso.SetHistogramHorizontalLimits(timeLowerLimit, timeUpperLimit);
            m_Dso.ClearDisplay();
            m_Dso.Run();
            m_Dso.SetHistogramDisplay(true);
            double min, max;
            int errCount = 0;
            do
            {
                // Waits 3 s after each read on a 90k scope and 6 s on any other.
                Thread.Sleep(3000);
                if (!m_Dso.Is90kScope)
                    Thread.Sleep(3000);
                min = m_Dso.GetHistogramMin();
                max = m_Dso.GetHistogramMax();
                if (Station.ScopeTriggerSource == DsoTriggerSourceE.AUX)
                {
                    m_Dso.SetTriggerLevel(ScopeSourceE.AUX, 0);
                }
                if (min < 10 && max < 10) break;
                if (errCount < 10) errCount++;
                else
                {
                    throw new Exception("Could not measure amplitude of Data signal.");
                }
            } while (!Abort);
            if (Abort)
                return 0;
            // With max 0.4 and min -0.1, the scale becomes 0.1 per division and the offset 0.15.
            // The scale floor is 0.01.
            double offset = (max + min) / 2;
            currentChannel.SetScale(Math.Max((max - min) / 5, 0.01));
            currentChannel.SetOffset(offset);
            m_Dso.ClearDisplay();
            Thread.Sleep(3000);
            if (!m_Dso.Is90kScope)
                Thread.Sleep(3000);
            min = m_Dso.GetHistogramMin();
            max = m_Dso.GetHistogramMax();
            offset = (max + min) / 2;
            errCount = 0;
            double maxFreq;
            double minFreq;

            // Splits the histogram at the offset. The upper window gives maxFreq and the lower
            // window gives minFreq, each with 0.01 of margin beyond the measured extreme.
            do
            {
                m_Dso.SetHistogramVerticalLimits(max + 0.01, offset);
                Thread.Sleep(1000);
                maxFreq = m_Dso.GetHistogramMax();
                m_Dso.SetHistogramVerticalLimits(offset, min - 0.01);
                Thread.Sleep(1000);
                minFreq = m_Dso.GetHistogramMin();
                if (maxFreq < 10 && minFreq < 10) break;
                if (errCount < 10) errCount++;
                else
                {
                    throw new Exception("Could not measure amplitude of Data signal.");
                }
            } while (!Abort);
            if (Abort)
                return 0;
            double horizontalCenter = (maxFreq + minFreq) / 2;
            m_Dso.SetAveraging(1);
            return horizontalCenter;
        }

        /// <summary>
        /// Reruns the full SetupSystem sequence to bring the generator back to its default state.
        /// </summary>
        private void RestoreSetting()
        {
            Log(VFLogSeverityTypeE.Internal, "Restore Setting");
            SetupSystem();
        }

        /// <summary>
        /// On a connected scope, returns the most frequent histogram value within the given time
        /// window, reading up to 10 times at 500 ms intervals until a value is below 10000; after
        /// 10 reads the last value is returned. Without a connection it returns a model value:
        /// setValue 1.0 gives 0.9, or 0.915 on channel 2. Channel numbers outside 1 to 4 display
        /// channel 1 but still pass the number on as the histogram source.
        /// </summary>
        protected double MeasureLevel(int dsoChannel, double setValue, double minHistogramTime, double maxHistogramTime)
        {
            double value;
            ScopeSourceE channel = ScopeSourceE.CHANnel1;
            switch (dsoChannel)
            {
                case 1:
                    channel = ScopeSourceE.CHANnel1;
                    break;
                case 2:
                    channel = ScopeSourceE.CHANnel2;
                    break;
                case 3:
                    channel = ScopeSourceE.CHANnel3;
                    break;
                case 4:
                    channel = ScopeSourceE.CHANnel4;
                    break;
            }
            if (Station.Dso.Connected)
            {
                m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel2, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel3, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel4, false);

                m_Dso.DisplaySource(channel, true);
                m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, dsoChannel);

                Thread.Sleep(500);

                m_Dso.SetHistogramVerticalLimits(1.5, -0.4);
                m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
                m_Dso.SetHistogramDisplay(true);

                m_Dso.SetHistogramHorizontalLimits(minHistogramTime, maxHistogramTime);
                m_Dso.ClearDisplay();
                m_Dso.StartAcquiring();

                Thread.Sleep(1000);

                int errCnt = 0;
                do
                {
                    value = m_Dso.GetHistogramMostFrequentlyValue();
                    if (value < 10000) break;
                    Thread.Sleep(500);
                    errCnt++;
                }
                while (errCnt < 10);
            }
            else
            {
                value = setValue*0.95 - 0.05;
                if (dsoChannel == 2)
                    value += 0.015;
            }
            return value;
        }

        /// <summary>
        /// Works like AutoScaleChannel but returns the most frequent levels of the upper and lower
        /// halves instead of the raw extremes, and ends with the full-range scale and offset. It
        /// has no offline shortcut, and its settle loop does not check Abort.
        /// </summary>
        protected void AutoScaleChannelMeasureLevels(ScopeSourceE channel, double initialAmplitude, out double scale, out double offset, out double maxVoltage, out double minVoltage)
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
            m_Dso.GetChannel((int)channel).SetScale(initialAmplitude / 4);
            m_Dso.SetTriggerLevel(channel, initialAmplitude / 10);
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.AUTO);
            Thread.Sleep(2000);
            // Histogram readings above 2e7 count as not yet settled.
            double maxHistogramEntry = 20000000;
            m_Dso.SetHistogramVerticalLimits(initialAmplitude * 2, -initialAmplitude * 2);

            m_Dso.SetHistogramHorizontalLimits(m_Dso.GetTimeBasePosition() - m_Dso.GetTimeBaseScale() * 5,
                                            m_Dso.GetTimeBasePosition() + m_Dso.GetTimeBaseScale() * 5);

            m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
            m_Dso.ClearDisplay();
            m_Dso.SetHistogramDisplay(true);

            int lParam1 = 0;
            double histMin, histMax;
            // The sleeps grow as 4, 8, 12 and so on up to 32 s. The loop stops at the first
            // settled reading, or after the 32 s sleep because lParam1 then exceeds 30000, which
            // is 144 s at most.
            while (true)
            {
                lParam1 += 4000;
                Thread.Sleep(lParam1);
                histMin = m_Dso.GetHistogramMin();
                histMax = m_Dso.GetHistogramMax();
                if (histMin > maxHistogramEntry || histMax > maxHistogramEntry)
                {
                    if (lParam1 > 30000) break;
                }
                else
                {
                    break;
                }

            }

            // retry with setting the vertical limits to scaled values
            scale = Math.Max((histMax - histMin) / 6, 0.01);
            offset = (histMax + histMin) / 2;

            m_Dso.GetChannel((int)channel).SetScale(scale);
            m_Dso.GetChannel((int)channel).SetOffset(offset);

            Thread.Sleep(1000);

            histMin = m_Dso.GetHistogramMin();
            histMax = m_Dso.GetHistogramMax();

            maxVoltage = histMax;
            minVoltage = histMin;

            // With histMax 0.4 and histMin 0, the split is at 0.2. The upper pass uses scale
            // 0.0333 and offset 0.3, the lower pass keeps that scale with offset 0.1, and the
            // final setting is scale 0.0667 with offset 0.2.
            double logLowBound = (histMax + histMin) / 2;

            scale = Math.Max((histMax - logLowBound) / 6, 0.01);
            offset = (histMax + logLowBound) / 2;

            m_Dso.GetChannel((int)channel).SetScale(scale);
            m_Dso.GetChannel((int)channel).SetOffset(offset);

            m_Dso.SetHistogramVerticalLimits(histMax, logLowBound);

            Thread.Sleep(2000);

            maxVoltage = m_Dso.GetHistogramMostFrequentlyValue();

            offset = (histMin + logLowBound) / 2;

            m_Dso.GetChannel((int)channel).SetOffset(offset);

            m_Dso.SetHistogramVerticalLimits(logLowBound, histMin);

            Thread.Sleep(2000);

            minVoltage = m_Dso.GetHistogramMostFrequentlyValue();

            scale = Math.Max((histMax - histMin) / 6, 0.01);
            offset = (histMax + histMin) / 2;

            m_Dso.GetChannel((int)channel).SetScale(scale);
            m_Dso.GetChannel((int)channel).SetOffset(offset);
        }

        /// <summary>
        /// Auto-scales one channel from a histogram and sets it up for measurement. An offline
        /// scope returns a scale of 0.01 and zero for the other outputs. The growing settle wait is
        /// the same as in AutoScaleChannelMeasureLevels, but it also stops on Abort. The returned
        /// maximum and minimum are the raw histogram extremes after one rescale.
        /// </summary>
        protected void AutoScaleChannel(ScopeSourceE channel, double initialAmplitude, out double scale, out double offset, out double maxVoltage, out double minVoltage)
        {
            if (m_Dso.Offline)
            {
                scale = 0.01;
                offset = 0;
                maxVoltage = 0;
                minVoltage = 0;
                return;
            }

            m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel2, false);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel3, false);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel4, false);

            m_Dso.DisplaySource(ScopeSourceE.FUNCtion1, false);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion2, false);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion3, false);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion4, false);

            m_Dso.DisplaySource(channel, true);
            m_Dso.GetChannel((int)channel).SetScale(initialAmplitude / 4);
            m_Dso.SetTriggerLevel(channel, initialAmplitude / 5);
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.AUTO);
            Thread.Sleep(2000);
            double maxHistogramEntry = 20000000;
            m_Dso.SetHistogramVerticalLimits(initialAmplitude * 2, -initialAmplitude * 2);

            m_Dso.SetHistogramHorizontalLimits(m_Dso.GetTimeBasePosition() - m_Dso.GetTimeBaseScale() * 5,
                                            m_Dso.GetTimeBasePosition() + m_Dso.GetTimeBaseScale() * 5);

            m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
            m_Dso.ClearDisplay();
            m_Dso.SetHistogramDisplay(true);

            int lParam1 = 0;
            double histMin, histMax;
            while (true)
            {
                lParam1 += 4000;
                Thread.Sleep(lParam1);
                histMin = m_Dso.GetHistogramMin();
                histMax = m_Dso.GetHistogramMax();
                if (histMin > maxHistogramEntry || histMax > maxHistogramEntry)
                {
                    if (lParam1 > 30000 || Abort) break;
                }
                else
                {
                    break;
                }

            }

            // retry with setting the vertical limits to scaled values
            scale = Math.Max((histMax - histMin) / 6, 0.01);
            offset = (histMax + histMin) / 2;

            m_Dso.GetChannel((int)channel).SetScale(scale);
            m_Dso.GetChannel((int)channel).SetOffset(offset);

            Thread.Sleep(1000);

            histMin = m_Dso.GetHistogramMin();
            histMax = m_Dso.GetHistogramMax();

            maxVoltage = histMax;
            minVoltage = histMin;

            // The threshold sits at the offset from the first rescale, and the hysteresis range is
            // 5% of the re-read span: a 0.5 V span gives 0.025.
            VFScopeMeasurementSetup measSetup = new VFScopeMeasurementSetup("Jitter Separation", new DsoMeasParTypeE[] { DsoMeasParTypeE.All });
            measSetup.ThresholdHysteresisLevel = offset;
            measSetup.Source = channel;
            measSetup.ThresholdHysteresisRange = (histMax - histMin) * 0.05;

            m_Dso.SetMeasurementParameter(measSetup);
            m_Dso.SetHistogramDisplay(false);
        }

        /// <summary>
        /// Divides by 1e6 and rounds to a whole number, so 2.5e9 becomes "2500MBit" for folder
        /// names or "2500 MBps" otherwise, and 1234567 becomes "1".
        /// </summary>
        public static string GetDataRateString(double dataRate, bool folder)
        {
            double divided = dataRate / 1e6;
            string answer = "";
            if (folder)
            {
                answer = divided.ToString("0") + "MBit";
            }
            else
            {
                answer = divided.ToString("0") + " MBps";
            }
            
            return answer;
        }
        /// <summary>
        /// Runs only when de-embedding is enabled. It loads the matching transfer file into each of
        /// scope channels 1 to 4; the default case is never reached for those indices.
        /// </summary>
        protected void SetupEmbedding()
        {
            if (m_UseDeembedding.Value)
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
                            throw new Exception("can't load transfer function for undefined channel");
                    }
                }
            }
        }

        /// <summary>
        /// Returns true without touching the scope for a name containing "DoNothing". The extension
        /// selects 4-port or 2-port state; any other extension logs a warning but the load is still
        /// attempted. The function is tried in a first folder, then in a second folder if the scope
        /// still reports a DoNothing function. It returns true only when the loaded name no longer
        /// contains "DoNothing". Exceptions are logged and return false.
        /// </summary>
        private bool SetDeembedding(IVFAgDsoChannel channel, string transferFunctionName)
        {
            if (transferFunctionName.Contains("DoNothing"))
            {
                return true;
            }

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
                Log(VFLogSeverityTypeE.Warning, "Can't load transfer function file {0} in the scope, please use a valid file with extension .tf2 or .tf4", transferFunctionName);
            }
            string loadedFunction;
            try
            {
                channel.DeEmbApplyTransferFunction("C:\\Users\\Public\\Documents\\Infiniium\\Filters\\D-PHY\\" + transferFunctionName);
                loadedFunction = channel.DeEmbGetTransferFunction();
                if (loadedFunction.Contains("DoNothing"))
                {
                    channel.DeEmbApplyTransferFunction("C:\\Documents and Settings\\All Users\\Documents\\Infiniium\\Filters\\D-PHY\\" + transferFunctionName);
                    loadedFunction = channel.DeEmbGetTransferFunction();
                }
                if (loadedFunction.Contains("DoNothing"))
                {
                    Log(VFLogSeverityTypeE.Warning, "Can't load transfer function file {0} in the scope, please make sure the file is accessible", transferFunctionName);
                }
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Warning, "Exception was thrown while loading {0}: " + ex.Message, transferFunctionName);
                return false;
            }

            return !loadedFunction.Contains("DoNothing");
        }

        /// <summary>
        /// Shows the top-level transfer file properties only while the top-level flag reads "True".
        /// The new value is then relayed to every procedure of the product in the same procedure
        /// set, this one included. Each of those procedures is cast to MipiProcedure.
        /// </summary>
        protected void CalibrationTopLevelPropertyChanged(object sender, EventArgs e)
        {
            string value = null;

            if (((VFObject)sender).Name == "Use Infiniisim - Top Level")
            {
                if (m_UseDeembeddingTopLevel.StringValue == "True")
                {
                    m_TransferFileChan1TopLevel.Visibility = VFVisibilityE.Editable;
                    m_TransferFileChan2TopLevel.Visibility = VFVisibilityE.Editable;

                    value = "True";
                }
                else
                {
                    m_TransferFileChan1TopLevel.Visibility = VFVisibilityE.NotVisible;
                    m_TransferFileChan2TopLevel.Visibility = VFVisibilityE.NotVisible;

                    value = "False";
                }
            }
            else
            {
                value = ((VFString)sender).Value.ToString();
            }

            foreach (VFProcedure calProc in Product.Procedures)
            {
                if (ProcedureSet.Name == calProc.ProcedureSet.Name)
                {
                    ((MipiProcedure)calProc).SetRxLowerLevelParameters(((VFObject)sender).Name, value);
                }
            }
        }

        /// <summary>
        /// Copies a top-level value onto this procedure's own property with the same role. Any
        /// other name is ignored.
        /// </summary>
        internal void SetRxLowerLevelParameters(string name, string value)
        {
            if (name == "Use Infiniisim - Top Level")
                m_UseDeembedding.StringValue = value;

            else if (name == "Transfer Function Chan1 - Top Level")
                m_TransferFileChan1.StringValue = value;

            else if (name == "Transfer Function Chan2 - Top Level")
                m_TransferFileChan2.StringValue = value;
        }

        /// <summary>
        /// For example, "Data1" on M8195A with the clock on a shared module gives "Module 2" and
        /// "Generator 1 and 2". With M8190A the generator name is empty.
        /// </summary>
        internal void GetModuleAndGeneratorString(string testedChannel, out string moduleName, out string generatorName)
        {
            int module;
            int generator;
            GetModuleAndGenerator(testedChannel, out module, out generator);
            moduleName = "Module " + module;
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                generatorName = "";
            }
            else
            {
                generatorName = "Generator " + generator + " and " + (generator + 1);
            }
            
        }

        /// <summary>
        /// "Clock" always maps to module 1, generator 1. With M8190A every other channel maps to
        /// module 2. Otherwise only the single digit at index 4 is parsed, and a separate clock
        /// module adds one. The module is (n+1)/2+1 using integer division; an even n uses
        /// generator 3 and an odd n uses generator 1. With a shared clock, Data0 gives module 1
        /// generator 3, Data1 gives module 2 generator 1, Data2 gives module 2 generator 3, and
        /// Data3 gives module 3 generator 1. A name shorter than five characters, or with a
        /// non-digit at index 4, throws.
        /// </summary>
        internal void GetModuleAndGenerator(string testedChannel, out int moduleName, out int generatorName)
        {
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                if (testedChannel.Equals("Clock"))
                {
                    moduleName = 1;
                    generatorName = 1;
                }
                else
                {
                    moduleName = 2;
                    generatorName = 1;
                }
            }
            else
            {
                if (testedChannel.Equals("Clock"))
                {
                    moduleName = 1;
                    generatorName = 1;
                }
                else
                {
                    int pairToTest = int.Parse(testedChannel.ToString().Substring(4, 1));

                    if (Product.ClockOnSeparateModule)
                    {
                        pairToTest++;
                    }

                    moduleName = (pairToTest + 1) / 2 + 1;

                    if (pairToTest % 2 == 0)
                        generatorName = 3;
                    else
                        generatorName = 1;
                }
            }
 
            
        }

        /// <summary>
        /// Only the last character is parsed, so "Module 12" maps to module 2. Any index other than
        /// 1 or 2 returns the third system.
        /// </summary>
        internal VFAgM8195A GetModuleFromName(string moduleName)
        {
            int moduleIndex = int.Parse(moduleName.Substring(moduleName.Length - 1));
            if (moduleIndex == 1)
            {
                return Station.M8195_1System;
            }
            else if (moduleIndex == 2)
            {
                return Station.M8195_2System;
            }
            else
            {
                return Station.M8195_3System;
            }
        }

        /// <summary>
        /// Skips the seven-character prefix and subtracts one, so "Module 1" gives 0.
        /// </summary>
        internal MipiChannelE GetChannelIndexFromModule(string moduleName)
        {
            int index = int.Parse(moduleName.Substring(7)) - 1;
            return (MipiChannelE)index;
        }

        /// <summary>
        /// Channel1 to Channel3 map directly, and any other value maps to CHANnel4.
        /// </summary>
        public void GetTriggerSource(CalibrationChannelE calChan, out DsoTriggerSourceE trigSource)
        {
            if (calChan == CalibrationChannelE.Channel1)
            {
                trigSource = DsoTriggerSourceE.CHANnel1;
            }
            else if (calChan == CalibrationChannelE.Channel2)
            {
                trigSource = DsoTriggerSourceE.CHANnel2;
            }
            else if (calChan == CalibrationChannelE.Channel3)
            {
                trigSource = DsoTriggerSourceE.CHANnel3;

            }
            else
            {
                trigSource = DsoTriggerSourceE.CHANnel4;
            }

        }

        /// <summary>
        /// Uses the same mapping as GetTriggerSource, with any value beyond Channel3 mapped to
        /// CHANnel4.
        /// </summary>
        public void GetScopeSource(CalibrationChannelE calChan, out ScopeSourceE scopeSour)
        {
            if (calChan == CalibrationChannelE.Channel1)
            {
                scopeSour = ScopeSourceE.CHANnel1;
            }
            else if (calChan == CalibrationChannelE.Channel2)
            {
                scopeSour = ScopeSourceE.CHANnel2;
            }
            else if (calChan == CalibrationChannelE.Channel3)
            {
                scopeSour = ScopeSourceE.CHANnel3;
            }
            else
            {
                scopeSour = ScopeSourceE.CHANnel4;
            }
        }

    }
}
