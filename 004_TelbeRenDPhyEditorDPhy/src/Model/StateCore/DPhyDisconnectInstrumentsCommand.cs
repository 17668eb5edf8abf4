/*
 * Disconnects the instruments in two layers. The outer behavior attaches to
 * System/DisconnectInstruments and builds two commands. One cancels overlapped commands and is set
 * to abort the running command and discard the queued ones. The other is the inner disconnect
 * command. Its Go posts that cancel and waits for it, then executes the inner command, so earlier
 * work is cleared before the disconnect starts. The inner command calls Disconnect on the module
 * abstraction layer's system. On success and on failure alike, it then resets the plugin model's
 * connection flags and writes false to System/Connected. Any failure is reported only in the
 * returned status.
 */
using System;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Errors;
using TelbeRen.DPhyEditor.Properties;
using System.Reflection;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using TelbeRen.DPhyEditor.Utilities;
using System.Text;


namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyDisconnectInstrumentsCommand : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {
        #region Private fields
        private DPhyModuleAbstractionLayer m_Mal;
        private ICommandActionHandler m_Handler = null;
        private DPhyIscDisconnectInstrumentsCommand m_IscDisconnectInstrumentsCommand;
        /// <summary>
        /// Built once in Initialize and reused on every Go, so its two flags need setting only
        /// once.
        /// </summary>
        private ICommandCancelOverlappedCommand m_OverlappedCancelCommandAction = null;
        #endregion


        #region Public methods

        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Initialize(Agilent.SeriesM80XX.Api.InstrumentState.ICommandActionHandler containingHandler, System.Xml.Linq.XElement definingElement, System.Xml.Linq.XNamespace xmlNamespace)
        {
            IExecutionState status = ExecutionState.Ok();

            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            this.m_Handler = containingHandler;

            m_Handler.AttachToProperty(m_Handler.Location, "System", "DisconnectInstruments");

            // Get the module abstraction layer
            object instrObj = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location);
            m_Mal = instrObj as DPhyModuleAbstractionLayer;

            m_IscDisconnectInstrumentsCommand = new DPhyIscDisconnectInstrumentsCommand(m_Handler);

            //Define the command to cancel any on-going overlapped commands (Configure, Calibrate, )
            m_OverlappedCancelCommandAction = (ICommandCancelOverlappedCommand)this.m_Handler.CommandFactory.GetCommand<ICommandCancelOverlappedCommand>();
            // With both flags set, one cancel clears the running command and everything still
            // queued, not just the active one.
            m_OverlappedCancelCommandAction.AbortActiveCommandExecution = true;
            m_OverlappedCancelCommandAction.DiscardPendingCommands = true;

            return status;
        }

        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Go()
        {
            IExecutionState status = ExecutionState.Ok();

            if (null != m_OverlappedCancelCommandAction)
            {
                // Waiting here means the disconnect starts only after the cancel has finished. The
                // cancel's status is appended, but an error in it does not stop the disconnect
                // from running.
                status.Append(m_Handler.PostCommandAndWait(m_OverlappedCancelCommandAction));
            }

            if (null != this.m_IscDisconnectInstrumentsCommand)
            {
                status.Append(m_Handler.ExecuteCommand(m_IscDisconnectInstrumentsCommand));
            }

            return status;
        }

        public System.Type CancelType
        {
            get
            {
                return this.m_IscDisconnectInstrumentsCommand.GetType();
            }
        }

        public void Cancel()
        {
            // This only marks the inner command Cancelled. It does not interrupt a Disconnect call
            // already in progress. The end notifications then keep Cancelled instead of replacing
            // it with Complete.
            this.m_IscDisconnectInstrumentsCommand.Cancel();
        }

        #endregion


        #region Protected methods
        protected override void Dispose(bool disposeManagedResources)
        {
            if (disposeManagedResources)
            {
                if (null != m_IscDisconnectInstrumentsCommand)
                {
                    m_IscDisconnectInstrumentsCommand.Dispose();
                }
            }

            base.Dispose(disposeManagedResources);
        }

        #endregion

    }

    /// <summary>
    /// Overlapped command that performs the actual disconnect. It tracks its own state, which
    /// starts as Ready, becomes Running in Go, and ends as Complete, or Cancelled if Cancel was
    /// called meanwhile. The plugin model's flags and the System/Connected property are brought in
    /// line with the result.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyIscDisconnectInstrumentsCommand : CustomCommandBase, IOverlappedCommand, IDisposable
    {
        #region Private fields
        private DPhyModuleAbstractionLayer m_Mal;
        private ICommandActionHandler m_Handler = null;
        private bool m_Disposed = false;
        private OverlappedCommandState m_Status = OverlappedCommandState.Ready;
        private XElement m_XConnected;
        #endregion

        public OverlappedCommandState Status
        {
            get
            {
                return this.m_Status;
            }
        }

        public DPhyIscDisconnectInstrumentsCommand(ICommandActionHandler containingHandler)
        {
            IExecutionState status = ExecutionState.Ok();
            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            this.m_Handler = containingHandler;
            this.m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;
            // The Connected property element is looked up once here, and both end notifications
            // reuse it to write false.
            this.m_XConnected = this.m_Handler.GetProperty(m_Handler.Location, "System", "Connected");
        }

        /// <summary>
        /// Any exception from the start notification or from Disconnect is caught. In that case the
        /// success notification is skipped and the failure notification runs instead.
        /// </summary>
        public override Agilent.SeriesM80XX.Api.Errors.IExecutionState Go()
        {
            IExecutionState status = ExecutionState.Ok();
            try
            {
                ExecutionStartedGUINotification();
                //Disconnect the instruments
                this.m_Mal.DPhySystem.Disconnect();
                status.Append(ExecutionEndedGUINotification());
            }
            catch (Exception e)
            {
                //Disconnect has failed possibly because of one or many instruments or inputs are not available 
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(Resources.DisconnectCommandExceptionMessage);
                sb.AppendLine(e.Message);
                // The error text holds the resource message and the exception message on separate
                // lines, appended under the fixed code pair shown.
                status.Append(-233, 58034, sb.ToString());
                status.Append(ExecutionFailedGUINotification());
            }

            return status;
        }

        #region Private Methods
        private void ExecutionStartedGUINotification()
        {
            //Set the is-disconnecting status to true.
            this.m_Mal.PluginModel.IsDisconnecting = true;

            this.m_Mal.PluginModel.ShowConnectionView = true;

            //Disconnecting command progress
            this.m_Status = OverlappedCommandState.Running;
        }

        private Agilent.SeriesM80XX.Api.Errors.IExecutionState ExecutionEndedGUINotification()
        {
            IExecutionState status = ExecutionState.Ok();
            // On success, every connection-related flag is cleared. Progress, detailed status and
            // run status return to 0, empty and Idle.
            this.m_Mal.PluginModel.IsDisconnecting = false;
            this.m_Mal.PluginModel.IsConnected = false;
            this.m_Mal.PluginModel.AreAwgsRunning = false;
            this.m_Mal.PluginModel.IsCalibrationInProgress = false;
            this.m_Mal.PluginModel.IsCalibrated = false;
            this.m_Mal.PluginModel.IsSequenceApplied = false;
            this.m_Mal.PluginModel.IsSequenceAppliedWithTrigger = false;
            // A Cancel that came in while Disconnect ran stays Cancelled here instead of being
            // overwritten with Complete.
            if (this.m_Status != OverlappedCommandState.Cancelled)
                this.m_Status = OverlappedCommandState.Complete;
            this.m_Mal.PluginModel.Progress = 0;
            this.m_Mal.PluginModel.DetailedStatus = "";
            this.m_Mal.PluginModel.RunStatus = RunStatus.Idle;

            ICommandSetProperty cmdSetProperty = (ICommandSetProperty)this.m_Handler.CommandFactory.GetCommand<ICommandSetProperty>();
            // The set-property command writes false to System/Connected and is waited on, so the
            // property agrees with IsConnected before Go returns.
            PropertiesHelper.AddQuerySetPropertyValue(cmdSetProperty, m_XConnected, false);
            status.Append(this.m_Handler.PostCommandAndWait(cmdSetProperty));

            return status;
        }

        private Agilent.SeriesM80XX.Api.Errors.IExecutionState ExecutionFailedGUINotification()
        {
            IExecutionState status = ExecutionState.Ok();
            // Failure clears fewer fields than success. AreAwgsRunning, IsCalibrationInProgress,
            // Progress, DetailedStatus and RunStatus keep their values, while IsConnected still
            // becomes false.
            this.m_Mal.PluginModel.IsDisconnecting = false;
            this.m_Mal.PluginModel.IsCalibrated = false;
            this.m_Mal.PluginModel.IsSequenceApplied = false;
            this.m_Mal.PluginModel.IsSequenceAppliedWithTrigger = false;
            this.m_Mal.PluginModel.IsConnected = false;
            // The state becomes Complete (Cancelled after a Cancel), not a failed state. The
            // failure shows up only in the returned status.
            if (this.m_Status != OverlappedCommandState.Cancelled)
                this.m_Status = OverlappedCommandState.Complete;

            ICommandSetProperty cmdSetProperty = (ICommandSetProperty)this.m_Handler.CommandFactory.GetCommand<ICommandSetProperty>();
            // Connected is written false here too, even though Disconnect threw.
            PropertiesHelper.AddQuerySetPropertyValue(cmdSetProperty, m_XConnected, false);
            status.Append(this.m_Handler.PostCommandAndWait(cmdSetProperty));
            return status;
        }
        #endregion


        public void Cancel()
        {
            this.m_Status = OverlappedCommandState.Cancelled;
        }

        public void Dispose()
        {
            // Under the lock only the first call sets m_Disposed and suppresses finalization.
            // Later calls do nothing, and no other resource is released.
            lock (this)
            {
                if (!m_Disposed)
                {
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }
    }
}
