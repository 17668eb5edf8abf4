/*
 * Builds the editor's instrument state at initialization, binds each editor property to its proxy
 * under DPHY1, registers as a command-execution client and puts lambdas into the module
 * abstraction layer's inventory. Every command goes through ExecuteCommandAction, which looks up a
 * command action, enqueues it with this client's ticket and blocks the calling thread until the
 * command signals its end. Longer operations go through StartRun, which refuses to start while
 * RunStatus is Running or Stopping, sets the busy flags and the abort button, and runs the command
 * on a background thread that sets the final RunStatus. Start and Stop drive the same RunStatus,
 * so a started AWG run also blocks StartRun. Every state flag setter raises PropertyChanged so
 * that bound views follow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Utilities;

namespace TelbeRen.DPhyEditor.DPhy.Model
{
    /// <summary>
    /// Model of the "MIPI D-PHY Editor" plug-in: holds the instrument state of location DPHY1 and its
    /// module abstraction layer, the editor's state flags and the proxies of the properties the
    /// editor view binds, and runs the editor's command actions. Apply, calibration and the lambdas
    /// the SCPI command actions call run in the background as a run of this runnable.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class DPhyPluginModel : PluginBaseRunnable, IHasPublicStateCore, INotifyPropertyChanged, IRunnable
    {
        #region LOCAL VARIABLES

        /// <summary>
        /// Maps each key, relative to DPHY1, to its bound proxy; it is filled in Initialize. Before
        /// that it is null, so every proxy getter throws. A key with no matching proxy holds null.
        /// </summary>
        private Dictionary<string, IProxy> m_Proxies;
        /// <summary>
        /// Ticket of this plug-in's command-execution client, fetched right after registration in
        /// Initialize; every command this model enqueues carries it.
        /// </summary>
        private Guid m_Ticket;
        private bool m_IsConnected;
        private bool m_IsConnecting;
        private bool m_IsDisconnecting;
        private bool m_IsCalibrated;
        private bool m_IsCalibrationInProgress;
        private bool m_IsCalculationInProgress;
        private bool m_IsSequenceApplied;
        private bool m_IsSequenceAppliedWithTrigger;
        private bool m_WasTriggerSent;
        private bool m_AreAwgsRunning;
        /// <summary>
        /// Starting values: the connection view is shown and the fields are editable until
        /// something changes them.
        /// </summary>
        private bool m_ShowConnectionView = true;
        private bool m_ShowAbortButton;
        private bool m_PropertiesEditable = true;
        private string m_DetailedStatus = "";
        private PropertiesFilterType m_PropertiesFilter = PropertiesFilterType.Timings;

        #endregion

        #region INITIALIZATION

        /// <summary>
        /// Builds the instrument state from the component definition, points the module abstraction
        /// layer at this model, binds the proxies and puts the actions of the SCPI commands into the
        /// layer's inventory.
        /// </summary>
        public override IExecutionState Initialize(IPluginEnvironment environment, string idName)
        {
            // Errors from later steps are appended to this same state, so the caller gets every
            // message in the one state.
            IExecutionState state = base.Initialize(environment, true, "MIPI D-PHY Editor", idName, "TelbeRen.DPhyEditor",
                DPhyModuleAbstractionLayer.ComponentDefinitionFileName, false, DPhyModuleAbstractionLayer.ScpiDefinitionFileName,
                DPhyModuleAbstractionLayer.PhysicalLocation1, new StorageSchema("DPhy", "1.0"), typeof(DPhyPluginModel), null, null);
            // The as-cast in DPhyPluginModuleAbstractionLayer yields null when the base has no
            // layer or a layer of another type. Returning here leaves m_Proxies null and registers
            // no client.
            if (DPhyPluginModuleAbstractionLayer == null)
            {
                state.Append(-241, 58080, "The D-PHY module abstraction layer is missing.");
                return state;
            }
            // Back-reference so the layer can reach this model.
            DPhyPluginModuleAbstractionLayer.PluginModel = this;

            m_Proxies = PropertiesHelper.GetPropertiesToBind();
            // The keys are copied with ToList because assigning m_Proxies[key] while enumerating
            // the live Keys collection can invalidate the enumerator.
            foreach (string key in m_Proxies.Keys.ToList())
            {
                // Each key is wrapped as a full-name pattern, e.g. "Link.AWG Setup.Lanes" becomes
                // "^DPHY1.Link.AWG Setup.Lanes$". FirstOrDefault stores null when nothing matches.
                m_Proxies[key] = PublicStateCore.PropertyProxies.GetPropertyProxiesByFullName("^DPHY1." + key + "$").FirstOrDefault();
            }

            // The ticket is fetched only after the client is registered under the same idName.
            state.Append(PublicStateCore.CommandExecution.Clients.RegisterClient(idName));
            m_Ticket = PublicStateCore.CommandExecution.Clients.GetTicket(idName);

            // The SCPI command actions reach these entries through the layer. Apply and Calibrate
            // go through their methods so that their busy and result flags update. The skew and
            // pattern entries call StartRun with no callbacks, so only RunStatus, Progress and the
            // abort button change. The Action wrapper drops the state StartRun returns, including
            // a busy refusal.
            IDictionary<string, object> inventory = DPhyPluginModuleAbstractionLayer.Inventory;
            inventory["ApplyExecutionLambda"] = new Action(() => Apply());
            inventory["ApplySkewExecutionLambda"] = new Action(() => StartRun("Skew", "ApplySkewModel", null, null));
            inventory["CalibrateExecutionLambda"] = new Action(() => Calibrate());
            inventory["ModifyBlockPayloadExecutionLambda"] = new Action(() => StartRun("Pattern", "ExecuteModifyBlockPayload", null, null));
            inventory["ModifyBlockLengthExecutionLambda"] = new Action(() => StartRun("Pattern", "ExecuteModifySequenceBlockLength", null, null));
            return state;
        }

        #endregion

        #region STATE FLAGS

        /// <summary>
        /// Null when the base layer is missing or of another type.
        /// </summary>
        public DPhyModuleAbstractionLayer DPhyPluginModuleAbstractionLayer
        {
            get { return PluginApplicationModuleAbstractionLayer as DPhyModuleAbstractionLayer; }
        }

        public bool IsConnected
        {
            get { return m_IsConnected; }
            // Goes through RaiseConnectionChanged because the button text and go-back visibility
            // depend on all three connection flags.
            set { m_IsConnected = value; RaiseConnectionChanged("IsConnected"); }
        }

        public bool IsConnecting
        {
            get { return m_IsConnecting; }
            set { m_IsConnecting = value; RaiseConnectionChanged("IsConnecting"); }
        }

        public bool IsDisconnecting
        {
            get { return m_IsDisconnecting; }
            set { m_IsDisconnecting = value; RaiseConnectionChanged("IsDisconnecting"); }
        }

        public bool IsCalibrated
        {
            get { return m_IsCalibrated; }
            set { m_IsCalibrated = value; OnPropertyChanged("IsCalibrated"); }
        }

        public bool IsCalibrationInProgress
        {
            get { return m_IsCalibrationInProgress; }
            set { m_IsCalibrationInProgress = value; OnPropertyChanged("IsCalibrationInProgress"); }
        }

        public bool IsCalculationInProgress
        {
            get { return m_IsCalculationInProgress; }
            set { m_IsCalculationInProgress = value; OnPropertyChanged("IsCalculationInProgress"); }
        }

        public bool IsSequenceApplied
        {
            get { return m_IsSequenceApplied; }
            set { m_IsSequenceApplied = value; OnPropertyChanged("IsSequenceApplied"); }
        }

        public bool IsSequenceAppliedWithTrigger
        {
            get { return m_IsSequenceAppliedWithTrigger; }
            set { m_IsSequenceAppliedWithTrigger = value; OnPropertyChanged("IsSequenceAppliedWithTrigger"); }
        }

        public bool WasTriggerSent
        {
            get { return m_WasTriggerSent; }
            set { m_WasTriggerSent = value; OnPropertyChanged("WasTriggerSent"); }
        }

        public bool AreAwgsRunning
        {
            get { return m_AreAwgsRunning; }
            set { m_AreAwgsRunning = value; OnPropertyChanged("AreAwgsRunning"); }
        }

        public bool ShowConnectionView
        {
            get { return m_ShowConnectionView; }
            set { m_ShowConnectionView = value; OnPropertyChanged("ShowConnectionView"); }
        }

        public bool ShowAbortButton
        {
            get { return m_ShowAbortButton; }
            set { m_ShowAbortButton = value; OnPropertyChanged("ShowAbortButton"); }
        }

        /// <summary>
        /// Cached result of the licence check of Apply.
        /// </summary>
        public bool LicenseAvailable { get; set; }

        public string DetailedStatus
        {
            get { return m_DetailedStatus; }
            set { m_DetailedStatus = value; OnPropertyChanged("DetailedStatus"); }
        }

        public PropertiesFilterType PropertiesFilter
        {
            get { return m_PropertiesFilter; }
            set { m_PropertiesFilter = value; OnPropertyChanged("PropertiesFilter"); }
        }

        /// <summary>
        /// Whether the editor's fields may be edited: raised for the view while commands write
        /// properties.
        /// </summary>
        public bool PropertiesEditable
        {
            get { return m_PropertiesEditable; }
            set { m_PropertiesEditable = value; OnPropertyChanged("PropertiesEditable"); }
        }

        /// <summary>
        /// Whether the address of the first, second and third AWG module is needed: the M8190 uses
        /// two modules, the others one per two lanes and the clock module when the clock is separate.
        /// </summary>
        public bool DisplayData1HiSlipFields
        {
            get { return true; }
        }

        public bool DisplayData2HiSlipFields
        {
            // Unboxes the proxy values directly, so the proxies must be bound. Example: an M8195
            // with a shared clock and LANE2 gives false, while LANE3 gives true; an M8190 always
            // gives true.
            get { return (AwgModelType)AwgModel.Value == AwgModelType.M8190 || (bool)ClockSeparated.Value || (NumberOfLanesType)NumberOfLanes.Value > NumberOfLanesType.LANE2; }
        }

        public bool DisplayData3HiSlipFields
        {
            // Never true for the M8190. Otherwise the lane count must exceed LANE2 when the clock
            // is separate, or LANE3 when it is shared. Example: three lanes give true with a
            // separate clock and false with a shared one; four lanes give true either way.
            get { return (AwgModelType)AwgModel.Value != AwgModelType.M8190 && (NumberOfLanesType)NumberOfLanes.Value > ((bool)ClockSeparated.Value ? NumberOfLanesType.LANE2 : NumberOfLanesType.LANE3); }
        }

        /// <summary>
        /// Raises the changed flag and then the two names that are derived from the connection
        /// flags.
        /// </summary>
        private void RaiseConnectionChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
            OnPropertyChanged("ConnectDisconnectButtonText");
            OnPropertyChanged("ShowGoBackButton");
        }

        #endregion

        #region PROPERTY PROXIES

        /// <summary>
        /// Each getter indexes by a literal key, which must be among those PropertiesHelper
        /// returned or a KeyNotFoundException is thrown. A key that is present but unmatched
        /// returns null.
        /// </summary>
        public IProxy OfflineMode { get { return m_Proxies["Link.AWG Setup.OfflineMode"]; } }
        public IProxy CalibratedValues { get { return m_Proxies["Link.AWG Setup.CalibratedValues"]; } }
        public IProxy NumberOfLanes { get { return m_Proxies["Link.AWG Setup.Lanes"]; } }
        public IProxy AwgModel { get { return m_Proxies["Link.AWG Setup.AwgModel"]; } }
        public IProxy ClockSeparated { get { return m_Proxies["Link.AWG Setup.ClockSeparated"]; } }
        public IProxy AwgHostIpAddress { get { return m_Proxies["Link.AWG Setup.AwgIPAddress"]; } }
        public IProxy AwgClockSyncHiSlip { get { return m_Proxies["Link.AWG Setup.AwgClockSyncHiSlip"]; } }
        public IProxy AwgOneHiSlip { get { return m_Proxies["Link.AWG Setup.AwgOneHiSlip"]; } }
        public IProxy AwgTwoHiSlip { get { return m_Proxies["Link.AWG Setup.AwgTwoHiSlip"]; } }
        public IProxy AwgThreeHiSlip { get { return m_Proxies["Link.AWG Setup.AwgThreeHiSlip"]; } }
        public IProxy OscilloscopeOfflineMode { get { return m_Proxies["Link.Oscilloscope Setup.OscilloscopeOfflineMode"]; } }
        public IProxy OscilloscopeVisaAddress { get { return m_Proxies["Link.Oscilloscope Setup.OscilloscopeVisaAddress"]; } }
        public IProxy LpDataRate { get { return m_Proxies["Link.Low Power Mode.DataRate"]; } }
        public IProxy LpTtc { get { return m_Proxies["Link.Low Power Mode.LpTtc"]; } }
        public IProxy LpDataRateCalculated { get { return m_Proxies["Link.Low Power Mode.LpDataRateCalculated"]; } }
        public IProxy LpDataRateEffective { get { return m_Proxies["Link.Low Power Mode.LpDataRateEffective"]; } }
        public IProxy TLpX { get { return m_Proxies["Link.Low Power Mode.TLpX"]; } }
        public IProxy HsDataRate { get { return m_Proxies["Link.High Speed Mode.DataRate"]; } }
        public IProxy HsTtc { get { return m_Proxies["Link.High Speed Mode.HsTtc"]; } }
        public IProxy HsDataRateCalculated { get { return m_Proxies["Link.High Speed Mode.HsDataRateCalculated"]; } }
        public IProxy HsDataRateEffective { get { return m_Proxies["Link.High Speed Mode.HsDataRateEffective"]; } }
        public IProxy DataMode { get { return m_Proxies["Data.Pattern.PatternMode"]; } }
        public IProxy ManualLpFraming { get { return m_Proxies["Data.Pattern.ManualLpFraming"]; } }
        public IProxy HsSync { get { return m_Proxies["Data.Pattern.HsSync"]; } }
        public IProxy HsSyncLsbFirst { get { return m_Proxies["Data.Pattern.HsSyncLsbFirst"]; } }
        public IProxy HsData { get { return m_Proxies["Data.Pattern.HsData"]; } }
        public IProxy HsDataFile { get { return m_Proxies["Data.Pattern.HsDataFile"]; } }
        public IProxy HsDataBits { get { return m_Proxies["Data.Pattern.HsDataBits"]; } }
        public IProxy LpData { get { return m_Proxies["Data.Pattern.LpData"]; } }
        public IProxy LpDataFile { get { return m_Proxies["Data.Pattern.LpDataFile"]; } }
        public IProxy LpDataBits { get { return m_Proxies["Data.Pattern.LpDataBits"]; } }
        public IProxy TriggeredStart { get { return m_Proxies["Data.Pattern.TriggeredStart"]; } }
        public IProxy SequenceStartBlock { get { return m_Proxies["Data.Pattern.SequenceStartBlock"]; } }
        public IProxy SequenceFileName { get { return m_Proxies["Data.Pattern.SequenceFileName"]; } }
        public IProxy IsiEnabled { get { return m_Proxies["Lane.Intersymbol Interference.IsiEnabled"]; } }
        public IProxy IsiSParameterFileName { get { return m_Proxies["Lane.Intersymbol Interference.IsiSParameterFilePath"]; } }

        #endregion

        #region COMMANDS

        /// <summary>
        /// Disconnects when connected, else connects the instruments set in the connection
        /// properties.
        /// </summary>
        public IExecutionState ConnectDisconnectInstruments()
        {
            // Picks the command from the current IsConnected and blocks the caller until it ends;
            // it does not go through StartRun.
            return ExecuteCommandAction("System", IsConnected ? "DisconnectInstruments" : "ConnectInstruments");
        }

        /// <summary>
        /// Starts the calculation and download of the sequence as a run; the sequence counts as
        /// applied (with trigger when the triggered start is set) once the run completed.
        /// </summary>
        public IExecutionState Apply()
        {
            // IsCalculationInProgress is true while the run lasts. TriggeredStart is read when the
            // run completes, not when it starts. Example: success with TriggeredStart true sets
            // both applied flags to true; failure sets both to false. The callbacks run on the
            // run's thread, so PropertyChanged is raised from there.
            return StartRun("System", "Apply", busy => IsCalculationInProgress = busy, state =>
            {
                IsSequenceApplied = state.IsOk;
                IsSequenceAppliedWithTrigger = state.IsOk && (bool)TriggeredStart.Value;
            });
        }

        public IExecutionState Abort()
        {
            // Runs on the caller's thread through the command queue and does not change RunStatus
            // itself.
            return ExecuteCommandAction("System", "Abort");
        }

        /// <summary>
        /// Starts the deskew of the AWGs as a run.
        /// </summary>
        public IExecutionState Calibrate()
        {
            return StartRun("System", "Calibrate", busy => IsCalibrationInProgress = busy, state => IsCalibrated = state.IsOk);
        }

        public IExecutionState RestartSequence()
        {
            return ExecuteCommandAction("System", "RestartSequence");
        }

        public IExecutionState SendTrigger()
        {
            return ExecuteCommandAction("System", "SendTrigger");
        }

        /// <summary>
        /// Starts the AWGs; the model runs until they are stopped.
        /// </summary>
        public new IExecutionState Start()
        {
            // RunStatus becomes Running only when the command succeeds, and it stays Running until
            // Stop. Meanwhile StartRun refuses every run. Declared new, so a call through a
            // PluginBaseRunnable reference reaches the base member, not this one.
            IExecutionState state = ExecuteCommandAction("System", "Start");
            if (state.IsOk)
            {
                Progress = 0;
                RunStatus = RunStatus.Running;
            }
            return state;
        }

        public new void Stop()
        {
            // Stopping is set before the command, so StartRun refuses new runs while Stop works. A
            // StartRun thread that finishes meanwhile sees a status other than Running and records
            // Aborted.
            RunStatus = RunStatus.Stopping;
            IExecutionState state = ExecuteCommandAction("System", "Stop");
            Logger.Error(state);
            Progress = 1.0;
            // The final status follows only the Stop command's result.
            RunStatus = state.IsOk ? RunStatus.Complete : RunStatus.Failed;
        }

        /// <summary>
        /// Lets the user pick the S-parameter file of the intersymbol interference.
        /// </summary>
        public void OpenIsiFileDialog()
        {
            // The dialog is modal and offers only .s2p files. On cancel the current file name
            // stays unchanged.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "S-Parameter files (*.s2p)|*.s2p";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                IsiSParameterFileName.Value = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Runs the command action of the property (the plain one, not the SCPI one) and waits for
        /// its end.
        /// </summary>
        public IExecutionState ExecuteCommandAction(string functionalBlock, string name)
        {
            // Keeps the first action whose key ends, case-insensitively, with the name plus
            // "Command". Example: "Apply" matches a key ending in "ApplyCommand", and so would any
            // key ending in, say, "XApplyCommand"; the first in enumeration order wins.
            ICommandBase command = PublicStateCore.CommandActionHandler.GetCommandActionCommand(null, null, functionalBlock, name)
                .Where(action => action.Key.EndsWith(name + "Command", StringComparison.OrdinalIgnoreCase)).Select(action => action.Value).FirstOrDefault();
            if (command == null)
            {
                // Returns the error without enqueuing anything.
                return new ExecutionState(-230, 58000, "Command " + name + " does not exist!");
            }
            using (CommandExecutionSynchronization synchronization = new CommandExecutionSynchronization())
            {
                // WaitOne has no timeout, so the calling thread blocks until the command signals
                // its end. When the caller is the UI thread, that thread waits for the whole
                // command. The state is read before the using block disposes the synchronization.
                PublicStateCore.CommandExecution.CommandQ.Enqueue(m_Ticket, command, synchronization);
                synchronization.SyncEvent.WaitOne();
                return synchronization.ExecState;
            }
        }

        /// <summary>
        /// Runs a command action on a thread of its own: RunStatus is Running meanwhile and ends
        /// Complete or Failed (Aborted when it was cancelled), with Progress at 1. The busy flag of the
        /// run is set meanwhile, and done is called with the result.
        /// </summary>
        private IExecutionState StartRun(string functionalBlock, string name, Action<bool> busy, Action<IExecutionState> done)
        {
            // Start also leaves RunStatus at Running, so a running AWG sequence blocks every
            // StartRun.
            if (RunStatus == RunStatus.Running || RunStatus == RunStatus.Stopping)
            {
                return new ExecutionState(-200, 58000, "The D-PHY editor is busy.");
            }
            // The status and flags are set before the thread starts, so a second call made right
            // after sees Running and is refused.
            Progress = 0;
            RunStatus = RunStatus.Running;
            ShowAbortButton = true;
            if (busy != null)
            {
                busy(true);
            }
            // A background thread, so it does not keep the process alive.
            new Thread(() =>
            {
                IExecutionState state = ExecuteCommandAction(functionalBlock, name);
                Logger.Error(state);
                if (busy != null)
                {
                    // The busy flag clears before done runs. For Apply, IsCalculationInProgress
                    // turns false before IsSequenceApplied is set.
                    busy(false);
                }
                if (done != null)
                {
                    done(state);
                }
                ShowAbortButton = false;
                Progress = 1.0;
                // RunStatus is set last, so anyone watching it finds the flags and Progress
                // already final. Example: Running with an ok state gives Complete, and Running
                // with an error gives Failed. If Stop set Stopping meanwhile, the result is
                // Aborted whatever the state.
                RunStatus = RunStatus != RunStatus.Running ? RunStatus.Aborted : state.IsOk ? RunStatus.Complete : RunStatus.Failed;
            }) { IsBackground = true, Name = IdName + " " + name }.Start();
            // Returns Ok as soon as the run starts. The command's own outcome shows only in
            // RunStatus, the flags passed to done, and the log.
            return ExecutionState.Ok();
        }

        #endregion
    }
}
