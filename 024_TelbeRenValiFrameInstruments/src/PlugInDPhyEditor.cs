/*
 * Drives a D-PHY signal editor that runs as a plug-in model. Attach finds or creates and registers
 * the model, registers this driver as a client and keeps the returned ticket; every later call
 * goes through that model's state core. Setters turn caller values into PropertySetting entries
 * keyed by group and property name. Each entry is either sent at once or, between StartTransaction
 * and EndTransaction, collected into one shared set-property command that is sent as a single
 * change. Actions such as connect, apply, calibrate or block edits are looked up by name among the
 * state core's command actions and queued through ExecuteCommand, which blocks until the queue
 * signals and throws on any error; long actions are then followed by polling the runnable's
 * progress and run status every 300 ms. Calibration tables travel as '$'-joined strings in the
 * Calibration group's Content property, and private converters map the caller's enums and lane
 * names onto the editor's own enum types.
 */
using System;
using System.Threading;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.ValiFrame.Base;
using DPhyModel = TelbeRen.DPhyEditor.DPhy;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// One instance holds one plug-in model and one client ticket at a time. Most members
    /// dereference the state core or runnable set by Attach, so SetM8000StateCore has to run before
    /// them.
    /// </summary>
    public class PlugInDPhyEditor : VFBaseInstrument, IVFDPhyEditor, IDisposable
    {

        /// <summary>
        /// Used twice: as the plug-in kind that Attach looks up or creates, and as the model value
        /// both constructors report.
        /// </summary>
        private const string m_FrameGeneratorPluginKind = "MIPI D-PHY Editor";
        /// <summary>
        /// Second key of the plug-in model lookup; Attach passes it with the kind both when
        /// searching and when creating.
        /// </summary>
        private const string m_FrameGeneratorModel = "CTSMODEL1";

        /// <summary>
        /// Pending set-property command of the open batch; null when no batch is open.
        /// EndTransaction uses that null to detect a missing StartTransaction.
        /// </summary>
        private ICommandSetProperty m_CommandSet = null;
        private IPublicStateCoreProvider m_StateCore;
        private IPluginEnvironment m_Environment;
        /// <summary>
        /// Ticket issued for m_UniqueName by the client tracking; every command is enqueued under
        /// it and Detach unregisters with it.
        /// </summary>
        private Guid m_StateCoreId;
        private IPluginModel m_PlugInModel;
        /// <summary>
        /// The same object as m_PlugInModel seen through IRunnable, or null if the model doesn't
        /// implement it. The polling loops, SystemFrameGenerationProgress and State read from it.
        /// </summary>
        private IRunnable m_Runnable;
        /// <summary>
        /// Name under which the model is registered and the client is tracked; SetM8000StateCore
        /// sets it before calling Attach.
        /// </summary>
        private string m_UniqueName;
        /// <summary>
        /// While true, SetPropertyValues adds settings to m_CommandSet instead of sending them;
        /// StartTransaction sets it and EndTransaction clears it.
        /// </summary>
        private Boolean m_Transaction;
        /// <summary>
        /// Kept only so GetInstruments can hand the values back; nothing is read from the plug-in
        /// for it.
        /// </summary>
        private string[] m_AwgAddresses;
        private string m_DsoAddress;

        /// <summary>
        /// Both constructors set the same model and company values and differ only in the
        /// instrument name passed to the base class.
        /// </summary>
        public PlugInDPhyEditor()
            : base("DPhy PlugIn")
        {
            m_model.Value = m_FrameGeneratorPluginKind;
            m_company.Value = "Keysight Technologies";
        }

        public PlugInDPhyEditor(string name)
            : base(name)
        {
            m_model.Value = m_FrameGeneratorPluginKind;
            m_company.Value = "Keysight Technologies";
        }

        /// <summary>
        /// Detach checks both fields for null, so disposing an instance that was never attached, or
        /// disposing it twice, sends nothing.
        /// </summary>
        public void Dispose()
        {
            Detach();
        }

        /// <summary>
        /// Must run before any command: it stores the environment and name that Attach reads, then
        /// attaches. The environment is cast directly, so an object that isn't an
        /// IPluginEnvironment throws InvalidCastException.
        /// </summary>
        public void SetM8000StateCore(object environment, string uniqueName)
        {
            m_Environment = (IPluginEnvironment)environment;
            m_UniqueName = uniqueName;
            Attach();
        }

        /// <summary>
        /// Does nothing while a model is held, so repeated calls keep the first registration. An
        /// existing model for the kind and model pair is reused; only when none exists is a new one
        /// created and registered under m_UniqueName. Errors from create, register and client
        /// registration are appended to the returned state rather than thrown.
        /// </summary>
        public IExecutionState Attach()
        {
            var es = ExecutionState.Ok();

            if (m_PlugInModel == null)
            {
                m_PlugInModel = m_Environment.PluginAdministration.GetPluginModel(m_FrameGeneratorPluginKind, m_FrameGeneratorModel);

                if (m_PlugInModel == null)
                {
                    es.Append(m_Environment.PluginAdministration.CreateNewPluginModel(m_FrameGeneratorPluginKind, m_FrameGeneratorModel, out m_PlugInModel));
                    es.Append(m_Environment.PluginAdministration.Register(m_PlugInModel, m_UniqueName));
                }

                m_Runnable = m_PlugInModel as IRunnable;

                // The public state core is the single route for commands, actions and client
                // tracking used by every other method.
                m_StateCore = ((IHasPublicStateCore)m_PlugInModel).PublicStateCore;

                IClientTracking clients = m_StateCore.CommandExecution.Clients;
                es.Append(clients.RegisterClient(m_UniqueName));
                // The ticket is fetched by name right after registration and later identifies this
                // client in every CommandQ.Enqueue call.
                m_StateCoreId = clients.GetTicket(m_UniqueName);
            }
            return es;
        }

        /// <summary>
        /// Undoes Attach in reverse order, releasing the client ticket before the model. The model
        /// is unregistered under m_UniqueName even when Attach found it rather than created it.
        /// Nulling the fields lets a later Attach start over and makes Abort treat the driver as
        /// detached.
        /// </summary>
        public IExecutionState Detach()
        {
            var es = ExecutionState.Ok();

            if (m_StateCore != null)
            {
                es.Append(m_StateCore.CommandExecution.Clients.UnregisterClient(m_StateCoreId));
                m_StateCore = null;
            }

            if (m_PlugInModel != null)
            {
                es.Append(m_Environment.PluginAdministration.Unregister(m_PlugInModel, m_UniqueName));
                m_PlugInModel = null;
                m_Runnable = null;
            }
            return es;
        }

        /// <summary>
        /// Opens a batch. Calling it while a batch is open keeps the existing command and
        /// everything already collected. Batches don't nest: the first EndTransaction sends all
        /// collected settings and closes the batch, so when SetTimings runs inside a caller's
        /// batch, the caller's later settings go out one by one.
        /// </summary>
        public void StartTransaction()
        {
            m_Transaction = true;
            if (m_CommandSet == null)
            {
                // Created lazily from the state core, so an attached driver is required before the
                // first batch.
                m_CommandSet = m_StateCore.CommandExecution.CommandFactory.GetCommand<ICommandSetProperty>();
            }
        }

        /// <summary>
        /// Sends all collected settings as one command. If ExecuteCommand throws, m_CommandSet and
        /// m_Transaction are still cleared, so the pending change set is dropped and the next
        /// StartTransaction begins a new one.
        /// </summary>
        public void EndTransaction()
        {
            // Reached when EndTransaction runs without a matching StartTransaction, or a second
            // time after the batch was already sent.
            if (m_CommandSet == null)
            {
                throw new Exception("No Transaction started. Internal Error in D-PHY Editor Driver!");
            }
            else
            {
                try
                {
                    // Blocks until the whole change set has been executed and throws on an error
                    // state.
                    ExecuteCommand(m_CommandSet);
                }
                finally
                {
                    m_CommandSet = null;
                    m_Transaction = false;
                }
            }
            m_Transaction = false;
        }

        /// <summary>
        /// Inside a batch the settings are only queued, so nothing can fail here. Otherwise they go
        /// out at once, and any error is thrown by ExecuteCommand. Several settings passed in one
        /// call share one change set even outside a batch.
        /// </summary>
        public void SetPropertyValues(params PropertySetting[] settings)
        {
            if (m_Transaction)
            {
                foreach (PropertySetting setting in settings)
                {
                    m_CommandSet.ChangeSet.Add(setting);
                }
                return;
            }
            else // no transaction, start action directly 
            {
                // A fresh command for each direct call; m_CommandSet is left untouched.
                var cmd = m_StateCore.CommandExecution.CommandFactory.GetCommand<ICommandSetProperty>();
                foreach (PropertySetting setting in settings)
                {
                    cmd.ChangeSet.Add(setting);
                }
                ExecuteCommand(cmd);
            }
        }

        /// <summary>
        /// Builds a get-property command from the readings and runs it. The caller reads the values
        /// afterwards from cmd.QuerySet, as GetCalibrationTable does with entry 0. Because
        /// ExecuteCommand throws on error, a returned state is always ok.
        /// </summary>
        public IExecutionState GetPropertyValues(out ICommandGetProperty cmd, params PropertyReading[] readings)
        {
            var es = ExecutionState.Ok();
            cmd = m_StateCore.CommandExecution.CommandFactory.GetCommand<ICommandGetProperty>();
            foreach (PropertyReading reading in readings)
            {
                cmd.QuerySet.Add(reading);
            }
            es.Append(ExecuteCommand(cmd));
            return es;
        }

        /// <summary>
        /// Central send path for every setting and action. The command is queued under this
        /// client's ticket together with a synchronization object, and the caller waits on its
        /// SyncEvent, which makes each call synchronous. An error state becomes an Exception
        /// carrying all messages, so the returned state is always ok.
        /// </summary>
        public IExecutionState ExecuteCommand(ICommandBase cmd)
        {
            var es = ExecutionState.Ok();

            using (var cesync = new CommandExecutionSynchronization())
            {
                m_StateCore.CommandExecution.CommandQ.Enqueue(m_StateCoreId, cmd, cesync);
                // WaitOne is called without a timeout, so the calling thread stays blocked until
                // the command queue signals the event.
                cesync.SyncEvent.WaitOne();
                es.Append(cesync.ExecState);
            }

            if (!es.IsOk)
            {
                throw new Exception(es.ListAllMessages());
            }

            return es;
        }

        /// <summary>
        /// Runs an action command chosen by name from those the state core offers for the given
        /// location, group and block. The first entry whose key ends in propertyName + "Command",
        /// or in propertyName + "CommandScpi" when scpi is set, is taken, ignoring case. Example:
        /// "Apply" with scpi true matches a key ending in "applycommandscpi". With scpi false a key
        /// ending in "ApplyCommandScpi" doesn't match, because it doesn't end in "ApplyCommand".
        /// </summary>
        public IExecutionState ExecuteCommandAction(string physicalLocation, string groupName, string functionalBlock, string propertyName, bool scpi = false)
        {
            var es = ExecutionState.Ok();

            ICommandBase cmd = null;
            // Every caller in this class passes null for location and group and selects only by
            // block and property name.
            var cmdActions = m_StateCore.CommandActionHandler.GetCommandActionCommand(physicalLocation, groupName, functionalBlock, propertyName);

            foreach (var item in cmdActions)
            {

                if (scpi)
                {
                    if (item.Key.EndsWith(propertyName + "CommandScpi", StringComparison.OrdinalIgnoreCase))
                    {
                        cmd = item.Value;
                        break;
                    }
                }
                else
                {
                    if (item.Key.EndsWith(propertyName + "Command", StringComparison.OrdinalIgnoreCase))
                    {
                        cmd = item.Value;
                        break;
                    }
                }
            }

            // With no match the error is appended here and thrown by the check below, so callers
            // never get a failed state back.
            if (cmd == null)
            {
                es.Append(-230, 58000, "Command " + propertyName + " does not exist!");
            }
            else
            {
                es.Append(ExecuteCommand(cmd));
            }

            if (!es.IsOk)
            {
                throw new Exception(es.ListAllMessages());
            }

            return es;
        }

        /// <summary>
        /// Stores the addresses before sending, so GetInstruments returns them even if the send
        /// throws. All address properties then go out as one batch.
        /// </summary>
        public void SetInstruments(string[] awgAdresses, string awgSyncModuleAddress, string dsoAdress)
        {
            m_AwgAddresses = awgAdresses;
            m_DsoAddress = dsoAdress;
            StartTransaction();
            // A null array or an empty first entry clears all three AWG addresses and the clock
            // sync address; awgSyncModuleAddress is ignored in that case.
            if (awgAdresses == null || string.IsNullOrEmpty(awgAdresses[0]))
            {
                //Value of ClockSyncVisaAddress becomes awgSyncModuleAddress. set it to empty                
                SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "ClockSyncVisaAddress", ""));

                //We have 3 AWG Visa addresses to set, set them to empty
                SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "AwgVisaAddress1", ""));
                SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "AwgVisaAddress2", ""));
                SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "AwgVisaAddress3", ""));

            }
            else // awgAdresses[0] should be non null or non empty already here
            {
                // Only non-empty entries are written, and an empty or missing one leaves the
                // plug-in's current value. Example: {"A", "", "C", "D"} sets AwgVisaAddress1 to
                // "A" and AwgVisaAddress3 to "C", keeps AwgVisaAddress2 and ignores "D", since
                // only three AWG address properties exist.
                if (!string.IsNullOrEmpty(awgAdresses[0]))
                {
                    SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "AwgVisaAddress1", awgAdresses[0]));
                }
                if (awgAdresses.Length > 1 && !string.IsNullOrEmpty(awgAdresses[1]))
                {
                    SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "AwgVisaAddress2", awgAdresses[1]));
                }
                if (awgAdresses.Length > 2 && !string.IsNullOrEmpty(awgAdresses[2]))
                {
                    SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "AwgVisaAddress3", awgAdresses[2]));
                }
                // In this branch an empty sync-module address leaves the clock sync address
                // unchanged rather than clearing it.
                if (!string.IsNullOrEmpty(awgSyncModuleAddress))
                {
                    SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "ClockSyncVisaAddress", awgSyncModuleAddress));
                }
            }

            // The oscilloscope address is always written, as "" when null or empty.
            if (string.IsNullOrEmpty(dsoAdress))
            {
                SetPropertyValues(new PropertySetting(null, null, "Oscilloscope Setup", "OscilloscopeVisaAddress", ""));
            }
            else
            {
                SetPropertyValues(new PropertySetting(null, null, "Oscilloscope Setup", "OscilloscopeVisaAddress", dsoAdress));
            }
            EndTransaction();
        }

        /// <summary>
        /// Returns the addresses last given to SetInstruments, or null before the first call.
        /// </summary>
        public void GetInstruments(out string[] awgAdresses, out string dsoAdress)
        {
            awgAdresses = m_AwgAddresses;
            dsoAdress = m_DsoAddress;
        }

        /// <summary>
        /// The D-PHY editor derives the AWG sample rate from the data rates itself and has no
        /// setting for it, so nothing is sent.
        /// </summary>
        public void SetAWGSampleRate(double samplingValue)
        {
        }

        /// <summary>
        /// Exact, case-sensitive comparison against two model strings. Any other string sends
        /// nothing, and a null model throws NullReferenceException.
        /// </summary>
        public void SetAWGModel(string model)
        {
            if (model.Equals("M8190"))
            {
                SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "AwgModel", DPhyModel.AwgModelType.M8190));
            }
            else if (model.Equals("M8195"))
            {
                SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "AwgModel", DPhyModel.AwgModelType.M8195));
            }
        }

        public void SetNumberOfChannels(int channelCount)
        {
            // The count is cast straight to the editor's lane enum without a range check, so the
            // integer becomes the enum's underlying value.
            SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "Lanes", (DPhyModel.NumberOfLanesType)channelCount));
        }

        public void SetDSOOffline(bool scopeOffline)
        {
            SetPropertyValues(new PropertySetting(null, null, "Oscilloscope Setup", "OscilloscopeOfflineMode", scopeOffline));
        }

        public void SetAWGOfflineMode(bool awgOfflineMode)
        {
            SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "OfflineMode", awgOfflineMode));
        }

        public void SetClockOnSeparateModule(bool separated)
        {
            SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "ClockSeparated", separated));
        }

        /// <summary>
        /// ExecuteCommandAction throws when the connect action fails, so a failure arrives as an
        /// exception and any returned value is true.
        /// </summary>
        public bool Connect()
        {
            var es = ExecutionState.Ok();

            es.Append(ExecuteCommandAction(null, null, "System", "ConnectInstruments"));

            return es.IsOk;
        }

        /// <summary>
        /// As with Connect, a failed disconnect action is thrown by ExecuteCommandAction.
        /// </summary>
        public override void Disconnect()
        {
            var es = ExecutionState.Ok();

            es.Append(ExecuteCommandAction(null, null, "System", "DisconnectInstruments"));

        }

        /// <summary>
        /// Starts the SCPI variant of the Apply action, then polls every 300 ms until progress is
        /// exactly 1 and the run status is Complete. It returns false once the status is Failed or
        /// Aborted, which is checked only after each sleep; errors from the action itself propagate
        /// as exceptions. Example: progress 1 with status still Running keeps the loop going.
        /// </summary>
        public bool Apply()
        {
            ExecuteCommandAction(null, null, "System", "Apply", true);
            // First readings, taken before any wait, so a run that is already complete returns
            // true without sleeping.
            RunStatus runStatus = m_Runnable.RunStatus;
            double progress = SystemFrameGenerationProgress();
            while (progress != 1 || runStatus != RunStatus.Complete)
            {
                System.Threading.Thread.Sleep(300);
                progress = SystemFrameGenerationProgress();
                runStatus = m_Runnable.RunStatus;
                if (runStatus == RunStatus.Failed || runStatus == RunStatus.Aborted)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same start-and-poll pattern as Apply, for the ApplyDelay action of the Delay block.
        /// </summary>
        public bool ApplyDelays()
        {
            ExecuteCommandAction(null, null, "Delay", "ApplyDelay", true);
            RunStatus runStatus = m_Runnable.RunStatus;
            double progress = SystemFrameGenerationProgress();
            while (progress != 1 || runStatus != RunStatus.Complete)
            {
                System.Threading.Thread.Sleep(300);
                progress = SystemFrameGenerationProgress();
                runStatus = m_Runnable.RunStatus;
                if (runStatus == RunStatus.Failed || runStatus == RunStatus.Aborted)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Start and Stop only queue their actions; nothing waits for the run status afterwards.
        /// </summary>
        public void Start()
        {
            ExecuteCommandAction(null, null, "System", "Start");
        }

        public void Stop()
        {
            ExecuteCommandAction(null, null, "System", "Stop");
        }

        /// <summary>
        /// The only command method that returns quietly when detached; the others dereference the
        /// null state core and throw NullReferenceException.
        /// </summary>
        public void Abort()
        {
            if (m_StateCore == null)
            {
                return;
            }
            ExecuteCommandAction(null, null, "System", "Abort");
        }

        /// <summary>
        /// Runs the System block's ResetToDefault action; errors are thrown, so any returned value
        /// is true.
        /// </summary>
        public override bool Reset()
        {
            var es = ExecutionState.Ok();

            es.Append(ExecuteCommandAction(null, null, "System", "ResetToDefault"));

            return es.IsOk;
        }

        /// <summary>
        /// Sends the trigger action and returns once ExecuteCommand has finished, with no status
        /// polling.
        /// </summary>
        public void SendAWGTrigger()
        {
            ExecuteCommandAction(null, null, "System", "SendTrigger");
        }

        /// <summary>
        /// Same start-and-poll pattern as Apply, for the SCPI variant of the Calibrate action.
        /// </summary>
        public bool DeskewAWG()
        {
            ExecuteCommandAction(null, null, "System", "Calibrate", true);
            RunStatus runStatus = m_Runnable.RunStatus;
            double progress = SystemFrameGenerationProgress();
            while (progress != 1 || runStatus != RunStatus.Complete)
            {
                System.Threading.Thread.Sleep(300);
                progress = SystemFrameGenerationProgress();
                runStatus = m_Runnable.RunStatus;
                if (runStatus == RunStatus.Failed || runStatus == RunStatus.Aborted)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Running while the plug-in model runs an action (apply, calibrate, block change), else
        /// Stopped, also when not attached.
        /// </summary>
        public DPhyRunStateE State
        {
            get
            {
                // The null check keeps State readable while detached, where the polling methods
                // would throw.
                if (m_Runnable != null && m_Runnable.RunStatus == RunStatus.Running)
                {
                    return DPhyRunStateE.Running;
                }
                return DPhyRunStateE.Stopped;
            }
        }

        /// <summary>
        /// Reads the runnable's Progress as it is; the polling loops treat exactly 1 as finished.
        /// Throws NullReferenceException while detached.
        /// </summary>
        public double SystemFrameGenerationProgress()
        {
            return m_Runnable.Progress;
        }

        /// <summary>
        /// Unlike Reset, which runs ResetToDefault, this runs the System block's
        /// ResetPropertyValuesToDefault action.
        /// </summary>
        public void ResetParameters()
        {
            ExecuteCommandAction(null, null, "System", "ResetPropertyValuesToDefault");
        }

        /// <summary>
        /// Sends both data rates, the pattern mode settings and fourteen protocol timing lengths as
        /// one change set. The setters called inside add to the open batch instead of sending.
        /// </summary>
        public void SetTimings(MipiTimings timings)
        {
            StartTransaction();
            SetHsDataRate(timings.HsFrequency);
            SetLpDataRate(timings.LpFrequency);

            SetPatternMode(timings.Mode);

            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "ClockPrepareLength", timings.T_ClockPrepare));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "ClockZeroLength", timings.T_ClockZero));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "ClockPreLength", timings.T_ClockPre));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "ClockPostLength", timings.T_ClockPost));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "ClockTrailLength", timings.T_ClockTrail));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "ClockMissLength", timings.T_ClkMiss));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "PrepareLength", timings.T_HsPrepare));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "ZeroLength", timings.T_HsZero));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "TrailLength", timings.T_HsTrail));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "ExitLength", timings.T_HsExit));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "WakeupLength", timings.T_Wakeup));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "InitLength", timings.T_Init));
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "InitialSkewCalLength", timings.T_InitialSkewCal));          
            SetPropertyValues(new PropertySetting(null, null, "Protocol Timings", "PeriodicSkewCalLength", timings.T_PeriodicSkewCal));

            EndTransaction();
        }

        /// <summary>
        /// Each branch writes both PatternMode and SkewCalMode. CUSTOM writes PUREhs with
        /// SkewCalMode true. Any other mode adds SkewCalMode false before the converted
        /// PatternMode. Inside SetTimings both settings join the timing batch.
        /// </summary>
        public void SetPatternMode(MipiModeE mode)
        {
            if (mode == MipiModeE.CUSTOM)
            {
                // Set the Pattern Mode HS to get a dummy sequence first
                SetPropertyValues(new PropertySetting(null, null, "Pattern", "PatternMode", DPhyModel.PatternModeType.PUREhs));
                // Set the SkewCalMode true to get the custom sequence after changing the timings
                SetPropertyValues(new PropertySetting(null, null, "Pattern", "SkewCalMode", true));
            }
            else
            {
                // Uses ConvertMipiModeEToPatternModeType, whose fallback is PUREhs.
                var patternMode = ConvertMipiModeEToPatternModeType(mode);
                SetPropertyValues(new PropertySetting(null, null, "Pattern", "SkewCalMode", false));
                SetPropertyValues(new PropertySetting(null, null, "Pattern", "PatternMode", patternMode));
            }
        }

        public void SetSequence(string sequence)
        {
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "SequenceFileName", sequence));
        }

        public void SetSyncWord(string syncWord)
        {
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "HsSync", syncWord));
        }

        public void LSBFirst(bool lsbFirst)
        {
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "HsSyncLsbFirst", lsbFirst));
        }
        public void SetBurstHsData(string hsdata)
        {
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "HsData", hsdata));
        }

        /// <summary>
        /// The value passed as hsdata is written to the LpData property.
        /// </summary>
        public void SetBurstLpData(string hsdata)
        {
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "LpData", hsdata));
        }

        public void SetBurstHsDataFile(string hsdata)
        {
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "HsDataFile", hsdata));
        }

        public void SetBurstLpDataFile(string lpdata)
        {
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "LpDataFile", lpdata));
        }

        public void SetLPFraming(bool lpFraming)
        {
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "ManualLpFraming", lpFraming));
        }

        public void SetTriggeredStart(bool trigStart)
        {
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "TriggeredStart", trigStart));
        }

        /// <summary>
        /// Converted through ConvertSequenceStartBlockType, which falls back to LP11.
        /// </summary>
        public void BlockTriggeredStart(SequenceStartBlockE sequenceStartBlock)
        {
            var mSequenceStartBlock = ConvertSequenceStartBlockType(sequenceStartBlock);
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "SequenceStartBlock", mSequenceStartBlock));
        }

        /// <summary>
        /// Any value without a case falls back to LP11.
        /// </summary>
        private DPhyModel.SequenceStartBlockType ConvertSequenceStartBlockType(SequenceStartBlockE type)
        {
            DPhyModel.SequenceStartBlockType sequenceStartBlock = DPhyModel.SequenceStartBlockType.LP11;
            switch (type)
            {
                case SequenceStartBlockE.Lp00:
                    sequenceStartBlock = DPhyModel.SequenceStartBlockType.LP00;
                    break;
                case SequenceStartBlockE.Lp11:
                    sequenceStartBlock = DPhyModel.SequenceStartBlockType.LP11;
                    break;
                case SequenceStartBlockE.Hs10:
                    sequenceStartBlock = DPhyModel.SequenceStartBlockType.HS10;
                    break;                
            }
            return sequenceStartBlock;
        }

        /// <summary>
        /// Packs the value as "lane;blockName;blockPayLoad", for example "Data1;B;P", writes it,
        /// then runs the SCPI variant of ExecuteModifyBlockPayload and polls as Apply does. Outside
        /// a batch the setting has been fully sent before the action is queued; inside a batch it
        /// is only queued at that point.
        /// </summary>
        public bool ModifyBlockPayload(string lane, string blockName, string blockPayLoad)
        {
            var value = lane + ";" + blockName + ";" + blockPayLoad;
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "ModifyBlockPayload", value));
            ExecuteCommandAction(null, null, "Pattern", "ExecuteModifyBlockPayload",true);
            RunStatus runStatus = m_Runnable.RunStatus;
            double progress = SystemFrameGenerationProgress();
            while (progress != 1 || runStatus != RunStatus.Complete)
            {
                System.Threading.Thread.Sleep(300);
                progress = SystemFrameGenerationProgress();
                runStatus = m_Runnable.RunStatus;
                if (runStatus == RunStatus.Failed || runStatus == RunStatus.Aborted)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Packs the value as "blockName;blockLength", so "B" and 12 give "B;12", then runs the
        /// SCPI variant of ExecuteModifySequenceBlockLength and polls as Apply does.
        /// </summary>
        public bool ModifySequenceBlockLength(string blockName, int blockLength)
        {
            var value = blockName + ";" + blockLength;
            SetPropertyValues(new PropertySetting(null, null, "Pattern", "ModifySequenceBlockLength", value));
            ExecuteCommandAction(null, null, "Pattern", "ExecuteModifySequenceBlockLength", true);
            RunStatus runStatus = m_Runnable.RunStatus;
            double progress = SystemFrameGenerationProgress();
            while (progress != 1 || runStatus != RunStatus.Complete)
            {
                System.Threading.Thread.Sleep(300);
                progress = SystemFrameGenerationProgress();
                runStatus = m_Runnable.RunStatus;
                if (runStatus == RunStatus.Failed || runStatus == RunStatus.Aborted)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the complete-lane converter, so "All" is accepted here; unrecognized strings become
        /// CLOCK.
        /// </summary>
        public void SetSignalLane(string signalLane)
        {
            var lane = ConvertChannelToCompleteLaneType(signalLane);
            SetPropertyValues(new PropertySetting(null, null, "Signal Levels", "Lane", lane));
        }

        public void SetSignalType(MipiSignalType signalType)
        {
            var lanesignal = ConvertMipiSignalTypeToLaneSignalType(signalType);
            SetPropertyValues(new PropertySetting(null, null, "Signal Levels", "Signal", lanesignal));
        }

        /// <summary>
        /// The lane selection is written first in the batch, followed by the four level values and
        /// the calibration flag, all as one change set.
        /// </summary>
        public void SetLevels(string channel, MipiLevels ml, bool useCalibration)
        {
            var lane = ConvertChannelToCompleteLaneType(channel);
            StartTransaction();
            SetPropertyValues(new PropertySetting(null, null, "Signal Levels", "Lane", lane));
            SetPropertyValues(new PropertySetting(null, null, "Signal Levels", "LowPowerHighLevel", ml.V_OHp));
            SetPropertyValues(new PropertySetting(null, null, "Signal Levels", "LowPowerLowLevel", ml.V_OLp));
            SetPropertyValues(new PropertySetting(null, null, "Signal Levels", "HighSpeedCommonLevel", ml.V_CMTXp));
            SetPropertyValues(new PropertySetting(null, null, "Signal Levels", "HighSpeedDifferentialSwing", ml.V_ODp));
            SetPropertyValues(new PropertySetting(null, null, "Signal Levels", "CalibratedValues", useCalibration));
            EndTransaction();
        }

        public void EnableCalibratedLevels(Boolean enable)
        {
            SetPropertyValues(new PropertySetting(null, null, "Signal Levels", "CalibratedValues", enable));
        }

        /// <summary>
        /// Packs the value as "generator;amplitude;offset" by string concatenation, which formats
        /// doubles with the current culture. Example: 2, 0.5 and 0.1 give "2;0.5;0.1" where the
        /// decimal separator is a point, and "2;0,5;0,1" where it is a comma.
        /// </summary>
        public void SetAmplifierValues(int generatorNumber, double amplitude, double offset)
        {
            string ampSettings = generatorNumber + ";" + amplitude + ";" + offset;
            SetPropertyValues(new PropertySetting(null, null, "AWG Setup", "AmplifierSettings", ampSettings));
        }

        public void SetHsDataRate(double hsDataRate)
        {
            SetPropertyValues(new PropertySetting(null, null, "High Speed Mode", "DataRate", hsDataRate));
        }

        public void SetLpDataRate(double lpDataRate)
        {
            SetPropertyValues(new PropertySetting(null, null, "Low Power Mode", "DataRate", lpDataRate));
        }

        public void SetHsTransitionTime(double timeValue)
        {
            SetPropertyValues(new PropertySetting(null, null, "High Speed Mode", "HsTtc", timeValue));
        }

        public void SetLpTransitionTime(double timeValue)
        {
            SetPropertyValues(new PropertySetting(null, null, "Low Power Mode", "LpTtc", timeValue));
        }

        public void EnableSJ(bool enable)
        {
            SetPropertyValues(new PropertySetting(null, null, "Jitter", "SinusoidalJitterEnabled", enable));
        }

        public void SetSJChannel(string channel)
        {
            // The reduced-lane converter has no "All" case, so "All" becomes CLOCK, as does any
            // other unrecognized string.
            var lane = ConvertChannelToReducedLaneType(channel);
            SetPropertyValues(new PropertySetting(null, null, "Jitter", "SinusoidalJitterLane", lane));
        }

        /// <summary>
        /// Amplitude and frequency go out together as one change set.
        /// </summary>
        public void SetSJ(double amplitude, double frequency)
        {
            StartTransaction();
            SetPropertyValues(new PropertySetting(null, null, "Jitter", "SinusoidalJitterAmplitude", amplitude));
            SetPropertyValues(new PropertySetting(null, null, "Jitter", "SinusoidalJitterFrequency", frequency));
            EndTransaction();
        }

        public void EnableCalibratedSJ(Boolean enable)
        {
            SetPropertyValues(new PropertySetting(null, null, "Jitter", "SinusoidalJitterCalibratedValues", enable));
        }

        public void EnableRJ(bool enable)
        {
            SetPropertyValues(new PropertySetting(null, null, "Jitter", "RandomJitterEnabled", enable));
        }

        public void SetRJChannel(string channel)
        {
            var lane = ConvertChannelToReducedLaneType(channel);
            SetPropertyValues(new PropertySetting(null, null, "Jitter", "RandomJitterLane", lane));
        }

        public void SetRJRms(double rmsValue)
        {
            SetPropertyValues(new PropertySetting(null, null, "Jitter", "RandomJitterStdDev", rmsValue));
        }

        public void EnableCalibratedRJ(Boolean enable)
        {
            SetPropertyValues(new PropertySetting(null, null, "Jitter", "RandomJitterCalibratedValues", enable));
        }

        public void EnableSignalInterference(Boolean enable)
        {
            SetPropertyValues(new PropertySetting(null, null, "Signal Interference", "Enabled", enable));
        }

        /// <summary>
        /// Lane, pair and mode are converted before the batch opens. The five values are then sent
        /// as one change set.
        /// </summary>
        public void SetSignalInterference(string lane, MipiSignalType pair, DPhyModeE mode, double amplitudePK, double frequency, bool useCalibration)
        {
            var laneType = ConvertChannelToReducedLaneType(lane);
            var signalType = ConvertMipiSignalTypeToLaneSignalType(pair);
            var modeType = ConvertDPhyModeEToModeType(mode);
            StartTransaction();
            SetPropertyValues(new PropertySetting(null, null, "Signal Interference", "Lane", laneType));
            SetPropertyValues(new PropertySetting(null, null, "Signal Interference", "LanePair", signalType));
            SetPropertyValues(new PropertySetting(null, null, "Signal Interference", "Mode", modeType));
            SetPropertyValues(new PropertySetting(null, null, "Signal Interference", "Amplitude", amplitudePK)); 
            SetPropertyValues(new PropertySetting(null, null, "Signal Interference", "Frequency", frequency)); 
            EndTransaction();
        }

        public void SetIsiState(Boolean enable)
        {
            SetPropertyValues(new PropertySetting(null, null, "Intersymbol Interference", "IsiEnabled", enable));
        }
        public void SetIsi(string file)
        {
            SetPropertyValues(new PropertySetting(null, null, "Intersymbol Interference", "IsiSParameterFilePath", file));
        }
        public void SetIsiScale(double value)
        {
            SetPropertyValues(new PropertySetting(null, null, "Intersymbol Interference", "IsiTimeScaling", value));
        }
        public void SetIsiAttn(double attenuation)
        {
            SetPropertyValues(new PropertySetting(null, null, "Intersymbol Interference", "IsiAttenuation", attenuation));
        }

        public void SetESpikeArea(string line, DPhyESpikeModeE eSpikeMode, double eSpikeArea, double highThreshold, double lowThreshold)
        {
            var espkMode = ConvertDPhyESpikeModeToESpikeMode(eSpikeMode);
            // Mode, area and the two input thresholds go out as one change set.
            StartTransaction();
            SetPropertyValues(new PropertySetting(null, null, "Disturbances", "ESpikeMode", espkMode));
            SetPropertyValues(new PropertySetting(null, null, "Disturbances", "ESpikeArea", eSpikeArea));
            SetPropertyValues(new PropertySetting(null, null, "Disturbances", "Logic1InputVoltage", highThreshold));
            SetPropertyValues(new PropertySetting(null, null, "Disturbances", "Logic0InputVoltage", lowThreshold));
            EndTransaction();
        }

        public void SetHsDisturbance(bool enabled, string lane, string initPattern, string exitPattern)
        {
            // The lane uses the reduced converter, so unrecognized names disturb CLOCK. The four
            // values are sent as one change set.
            var disturbedLane = ConvertChannelToReducedLaneType(lane);
            StartTransaction();
            SetPropertyValues(new PropertySetting(null, null, "Disturbances", "HsDisturbanceEnabled", enabled));
            SetPropertyValues(new PropertySetting(null, null, "Disturbances", "HsDisturbedLane", disturbedLane));
            SetPropertyValues(new PropertySetting(null, null, "Disturbances", "HsDisturbanceInitPattern", initPattern));
            SetPropertyValues(new PropertySetting(null, null, "Disturbances", "HsDisturbanceExitPattern", exitPattern));
            EndTransaction();
        }

        public void SetLpPulseWidth(double value)
        {
            SetPropertyValues(new PropertySetting(null, null, "Disturbances", "LpPulseWidth", value));
        }

        /// <summary>
        /// Maps the lane to a Delay property: Clock writes ClockToDataSkew, and Data1 to Data3
        /// write DataDelay1 to DataDelay3. "Data0" and "Data" reach the default and throw. An
        /// unrecognized string becomes CLOCK in the converter and so writes ClockToDataSkew.
        /// </summary>
        public void SetDelayUI(string line, double valueUI)
        {
            var selectedLane = ConvertChannelToReducedLaneType(line);
            switch (selectedLane)
            {
                case DPhyModel.ReducedLaneType.CLOCK:
                    SetPropertyValues(new PropertySetting(null, null, "Delay", "ClockToDataSkew", valueUI));
                    break;
                case DPhyModel.ReducedLaneType.DATA1:
                    SetPropertyValues(new PropertySetting(null, null, "Delay", "DataDelay1", valueUI));
                    break;
                case DPhyModel.ReducedLaneType.DATA2:
                    SetPropertyValues(new PropertySetting(null, null, "Delay", "DataDelay2", valueUI));
                    break;
                case DPhyModel.ReducedLaneType.DATA3:
                    SetPropertyValues(new PropertySetting(null, null, "Delay", "DataDelay3", valueUI));
                    break;
                default:
                    throw new Exception("The selected lane to set the Delay is invalid! Lane : " + line);
            }

        }

        /// <summary>
        /// Only modules 1 to 3 and generators 1 to 4 are accepted. Anything else throws before any
        /// property is written.
        /// </summary>
        public void SetSkew(int module, int generator, double skew)
        {
            // The nested switch picks the property named AwgMod{module}Channel{generator}; for
            // example, module 2 and generator 3 write AwgMod2Channel3.
            switch (module)
            {
                case 1: //Module 1
                    switch (generator)
                    {
                        case 1:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod1Channel1", skew));
                            break;
                        case 2:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod1Channel2", skew));
                            break;
                        case 3:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod1Channel3", skew));
                            break;
                        case 4:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod1Channel4", skew));
                            break;
                        default:
                            throw new Exception("The generator number is not correct. Skew not set.");
                    }
                    break;
                case 2: //Module 2
                    switch (generator)
                    {
                        case 1:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod2Channel1", skew));
                            break;
                        case 2:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod2Channel2", skew));
                            break;
                        case 3:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod2Channel3", skew));
                            break;
                        case 4:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod2Channel4", skew));
                            break;
                        default:
                            throw new Exception("The generator number is not correct. Skew not set.");
                    }
                    break;
                case 3: //Module 3
                    switch (generator)
                    {
                        case 1:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod3Channel1", skew));
                            break;
                        case 2:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod3Channel2", skew));
                            break;
                        case 3:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod3Channel3", skew));
                            break;
                        case 4:
                            SetPropertyValues(new PropertySetting(null, null, "Skew", "AwgMod3Channel4", skew));
                            break;
                        default:
                            throw new Exception("The generator number is not correct. Skew not set.");
                    }
                    break;
                default:
                    throw new Exception("The module number is not correct. Skew not set.");
            }
        }

        /// <summary>
        /// Enum.Parse matches the type name case-sensitively and throws ArgumentException before
        /// anything is sent. Channel and type are then selected in one batch, the
        /// GetCalibrationTable action runs, and Content is read with a Local reading.
        /// </summary>
        public VFCalTable[] GetCalibrationTable(string channel, string type)
        {
            VFCalTable0dim[] td0 = null;
            VFCalTable1dim[] td1 = null;
            VFCalTable2dim[] td2 = null;

            MipiCalibrationTypeE mct = (MipiCalibrationTypeE)Enum.Parse(typeof(MipiCalibrationTypeE), type);

            StartTransaction();
            SetPropertyValues(new PropertySetting(null, null, "Calibration", "Channel", channel));
            SetPropertyValues(new PropertySetting(null, null, "Calibration", "Type", mct));
            EndTransaction();

            ExecuteCommandAction(null, null, "Calibration", "GetCalibrationTable");

            ICommandGetProperty cmd = null;
            GetPropertyValues(out cmd, new[] { new PropertyReading(null, null, "Calibration", "Content", PropertyReadingType.Local) });

            // The content comes back as one string in the first query entry, with the individual
            // tables separated by '$'.
            var data = ((string)((PropertySetting)cmd.QuerySet[0]).Value);
            string[] dataArr = data.Split('$');

            CalTableType ctt;
            CalTableBasicType ctbt = CalTableBasicType.NotDefined;

            // Three arrays sized to the number of pieces. Each piece fills only the array of its
            // own kind at its index; the other two arrays keep null at that index.
            td0 = new VFCalTable0dim[dataArr.Length];
            td1 = new VFCalTable1dim[dataArr.Length];
            td2 = new VFCalTable2dim[dataArr.Length];

            for (int i = 0; i < dataArr.Length; i++)
            {
                VFCalTable.GetTypeFromCalTableString(dataArr[i], out ctt, out ctbt);

                switch (ctbt)
                {
                    case CalTableBasicType.CalTable0dim:
                        td0[i] = new VFCalTable0dim("TempName");
                        td0[i].FromString(dataArr[i]);
                        break;
                    case CalTableBasicType.CalTable1dim:
                        td1[i] = new VFCalTable1dim("TempName");
                        td1[i].MonotonyX = MonotonyType.None;
                        td1[i].MonotonyY = MonotonyType.None;
                        td1[i].FromString(dataArr[i]);
                        break;
                    case CalTableBasicType.CalTable2dim:
                        td2[i] = new VFCalTable2dim("TempName");
                        td2[i].MonotonyX = MonotonyType.None;
                        td2[i].MonotonyY = MonotonyType.None;
                        td2[i].MonotonyZAlongXAxis = MonotonyType.None;
                        td2[i].MonotonyZAlongYAxis = MonotonyType.None;
                        td2[i].FromString(dataArr[i]);
                        break;
                    // Pieces of undefined kind are parsed as 0-dim tables.
                    case CalTableBasicType.NotDefined:
                        td0[i] = new VFCalTable0dim("TempName");
                        td0[i].FromString(dataArr[i]);
                        break;
                }
            }

            // The returned array depends only on ctbt from the last piece. Example: "T1$T0", with
            // a 1-dim table followed by a 0-dim one, returns td0 = {null, T0}, and the 1-dim table
            // stays in td1, which isn't returned.
            switch (ctbt)
            {
                case CalTableBasicType.CalTable0dim:
                    return td0;
                case CalTableBasicType.CalTable1dim:
                    return td1;
                case CalTableBasicType.CalTable2dim:
                    return td2;
                case CalTableBasicType.NotDefined:
                    return td0;
            }
            return td0;

        }

        /// <summary>
        /// Inverse of GetCalibrationTable: non-null tables are joined with '$', and null entries
        /// leave no empty piece, so {T0, null, T2} gives "T0$T2". Channel, type and content go out
        /// as one batch. The SetCalibrationTable action runs only after EndTransaction has
        /// returned, so the content is committed first.
        /// </summary>
        public void SetCalibrationTable(string channel, string type, VFCalTable[] calData)
        {
            var data = "";
            MipiCalibrationTypeE mct = (MipiCalibrationTypeE)Enum.Parse(typeof(MipiCalibrationTypeE), type);

            for (int i = 0; i < calData.Length; i++)
            {
                if (calData[i] != null)
                {
                    // The check uses the text built so far, so a first table whose text is empty
                    // adds no separator before the next one.
                    if (data != String.Empty)
                    {
                        data = data + '$';
                    }
                    data = data + calData[i].ToString();
                }
            }

            StartTransaction();
            SetPropertyValues(new PropertySetting(null, null, "Calibration", "Channel", channel));
            SetPropertyValues(new PropertySetting(null, null, "Calibration", "Type", mct));
            SetPropertyValues(new PropertySetting(null, null, "Calibration", "Content", data));
            EndTransaction();
            ExecuteCommandAction(null, null, "Calibration", "SetCalibrationTable");
        }

        /// <summary>
        /// Table text and target path go out as one batch; the SaveCalibration action of the Save
        /// Calibration block runs only after that batch has been executed.
        /// </summary>
        public void SaveCalibrationTable(VFCalTable table, bool offline, string path)
        {
            var tableContent = table.ToString();
            StartTransaction();
            SetPropertyValues(new PropertySetting(null, null, "Save Calibration", "TableContent", tableContent));
            SetPropertyValues(new PropertySetting(null, null, "Save Calibration", "TablePath", path));
            EndTransaction();
            ExecuteCommandAction(null, null, "Save Calibration", "SaveCalibration");
        }
        #region private methods

        private DPhyModel.ESpikeMode ConvertDPhyESpikeModeToESpikeMode(DPhyESpikeModeE mode)
        {
            // Any value without a case stays OFF.
            DPhyModel.ESpikeMode spikeMode = DPhyModel.ESpikeMode.OFF;
            switch (mode)
            {
                case DPhyESpikeModeE.OFF:
                    spikeMode = DPhyModel.ESpikeMode.OFF;
                    break;
                case DPhyESpikeModeE.HLEV:
                    spikeMode = DPhyModel.ESpikeMode.HLEVels;
                    break;
                case DPhyESpikeModeE.LLEV:
                    spikeMode = DPhyModel.ESpikeMode.LLEVels;
                    break;
            }
            return spikeMode;
        }

        /// <summary>
        /// Burst and the dph* modes map to the editor's pattern modes as in DPhyEditor.SetPatternMode.
        /// Unlisted modes, including CUSTOM, fall back to PUREhs.
        /// </summary>
        private DPhyModel.PatternModeType ConvertMipiModeEToPatternModeType(MipiModeE mode)
        {
            DPhyModel.PatternModeType pmt = DPhyModel.PatternModeType.PUREhs;
            switch (mode)
            {
                case MipiModeE.Hs:
                case MipiModeE.dphPureClock:
                    pmt = DPhyModel.PatternModeType.PUREhs;
                    break;
                case MipiModeE.dphBurstContinuous:
                    pmt = DPhyModel.PatternModeType.BCHClock;
                    break;
                case MipiModeE.dphFrame:
                    pmt = DPhyModel.PatternModeType.Frames;
                    break;
                case MipiModeE.dphFrameContinuous:
                    pmt = DPhyModel.PatternModeType.FCHCLock;
                    break;
                case MipiModeE.Burst:
                case MipiModeE.dphBurst:
                case MipiModeE.dphBurstSyncStartStreaming:
                    pmt = DPhyModel.PatternModeType.Burst;
                    break;
            }
            return pmt;

        }

        /// <summary>
        /// Matches exact, case-sensitive names; null and any unlisted string leave the default
        /// CLOCK, since a switch on a null string takes no case.
        /// </summary>
        private DPhyModel.CompleteLaneType ConvertChannelToCompleteLaneType(string channel)
        {
            DPhyModel.CompleteLaneType lane = DPhyModel.CompleteLaneType.CLOCK;
            switch (channel)
            {
                case "All":
                    lane = DPhyModel.CompleteLaneType.ALL;
                    break;
                case "Clock":
                    lane = DPhyModel.CompleteLaneType.CLOCK;
                    break;
                case "Data":
                    lane = DPhyModel.CompleteLaneType.ALLData;
                    break;
                case "Data0":
                    lane = DPhyModel.CompleteLaneType.DATA0;
                    break;
                case "Data1":
                    lane = DPhyModel.CompleteLaneType.DATA1;
                    break;
                case "Data2":
                    lane = DPhyModel.CompleteLaneType.DATA2;
                    break;
                case "Data3":
                    lane = DPhyModel.CompleteLaneType.DATA3;
                    break;
            }
            return lane;
        }

        /// <summary>
        /// Same names as the complete-lane converter except "All", which has no case here and so
        /// gives CLOCK.
        /// </summary>
        private DPhyModel.ReducedLaneType ConvertChannelToReducedLaneType(string channel)
        {
            DPhyModel.ReducedLaneType lane = DPhyModel.ReducedLaneType.CLOCK;
            switch (channel)
            {
                case "Clock":
                    lane = DPhyModel.ReducedLaneType.CLOCK;
                    break;
                case "Data":
                    lane = DPhyModel.ReducedLaneType.ALLData;
                    break;
                case "Data0":
                    lane = DPhyModel.ReducedLaneType.DATA0;
                    break;
                case "Data1":
                    lane = DPhyModel.ReducedLaneType.DATA1;
                    break;
                case "Data2":
                    lane = DPhyModel.ReducedLaneType.DATA2;
                    break;
                case "Data3":
                    lane = DPhyModel.ReducedLaneType.DATA3;
                    break;
            }
            return lane;
        }


        /// <summary>
        /// DIFFERENTIAL is sent as the normal signal, COMMON as both. Unlisted values also give the normal signal.
        /// </summary>
        private DPhyModel.LaneSignalType ConvertMipiSignalTypeToLaneSignalType(MipiSignalType signalType)
        {
            DPhyModel.LaneSignalType lanesignal = DPhyModel.LaneSignalType.NORMal;
            switch (signalType)
            {
                case MipiSignalType.DIFFERENTIAL:
                    lanesignal = DPhyModel.LaneSignalType.NORMal;
                    break;
                case MipiSignalType.COMMON:
                    lanesignal = DPhyModel.LaneSignalType.BOTH;
                    break;
                case MipiSignalType.INVERTED:
                    lanesignal = DPhyModel.LaneSignalType.COMPlement;
                    break;
            }
            return lanesignal;
        }

        /// <summary>
        /// Unlisted values fall back to LPower.
        /// </summary>
        private DPhyModel.ModeType ConvertDPhyModeEToModeType(DPhyModeE dphyMode)
        {
            DPhyModel.ModeType modeType = DPhyModel.ModeType.LPower;
            switch (dphyMode)
            {
                case DPhyModeE.LPower:
                    modeType = DPhyModel.ModeType.LPower;
                    break;
                case DPhyModeE.HSpeed:
                    modeType = DPhyModel.ModeType.HSpeed;
                    break;
                case DPhyModeE.BOTH:
                    modeType = DPhyModel.ModeType.BOTH;
                    break;
            }
            return modeType;
        }
        #endregion private methods


        public void SaveSetting(string settingName)
        {
        }
    }
}
