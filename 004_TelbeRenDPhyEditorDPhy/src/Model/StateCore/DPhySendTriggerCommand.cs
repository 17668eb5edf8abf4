/*
 * Sends one trigger from the DPhy frame generator in response to the System SendTrigger property.
 * DPhySendTriggerCommand attaches to that property in Initialize, builds the inner
 * DPhyIscSendTriggerCommand with the same handler, and its Go runs that inner command through the
 * handler. The inner command checks that the plugin model is connected, then sends the trigger.
 * When the sequence was applied with a trigger, it records that one was sent. A failure or a
 * missing connection becomes an error entry in the returned state, and both Cancel methods are
 * empty.
 */
using System;
using System.Text;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Timers;
using System.ComponentModel;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhySendTriggerCommand : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {
        #region Members

        ICommandActionHandler m_Handler = null;
        /// <summary>
        /// Created in Initialize; Go skips execution while it is null.
        /// </summary>
        DPhyIscSendTriggerCommand m_IscSendTriggerCommand;

        #endregion Members
        #region IAbortHandler Members

        public Type CancelType
        {
            get
            {
                // Initialize must run first, since the field is null until then.
                return m_IscSendTriggerCommand.GetType();
            }
        }

        #endregion IAbortHandler Members
        #region Public Interface

        public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState results = ExecutionState.Ok();

            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            this.m_Handler = containingHandler;

            this.m_IscSendTriggerCommand = new DPhyIscSendTriggerCommand(this.m_Handler);

            // Binds this behavior to the SendTrigger property of the System group.
            this.m_Handler.AttachToProperty(this.m_Handler.Location, "System", "SendTrigger");

            return results;
        }

        #endregion Public Interface

        #region ICustomCommandActionHandler Members

        public IExecutionState Go()
        {
            IExecutionState result = ExecutionState.Ok();

            if (this.m_IscSendTriggerCommand != null)
            {
                // Runs the inner command through the handler rather than calling its Go directly,
                // and merges its state into Ok.
                result.Append(this.m_Handler.ExecuteCommand(this.m_IscSendTriggerCommand));
            }
            return result;
        }

        /// <summary>
        /// Empty, like the inner command's Cancel, so an abort leaves a trigger send untouched.
        /// </summary>
        public void Cancel()
        {
        }

        #endregion ICustomCommandActionHandler Members
        #region Clean Up

        /// <summary>
        /// See http://msdn.microsoft.com/en-us/library/b1yfkh5e.aspx.
        /// </summary>
        protected override void Dispose(bool disposeManagedResources)
        {
            if (disposeManagedResources)
            {
                // Need to dispose managed resources if being called manually
                if (this.m_IscSendTriggerCommand != null)
                {
                    // Disposing marks the inner command disposed under its own lock.
                    this.m_IscSendTriggerCommand.Dispose();
                }
            }
            base.Dispose(disposeManagedResources);
        }

        #endregion Clean Up
    }



    #region ISC commands

    /// <summary>
    /// Inner command that sends one trigger. It reports Running at all times, because it
    /// keeps no status.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyIscSendTriggerCommand : CustomCommandBase, IOverlappedCommand
    {
        #region Members

        DPhyModuleAbstractionLayer m_Mal = null;
        ICommandActionHandler m_Handler = null;

        #endregion Members
        #region IOverlappedCommand Members

        /// <summary>
        /// Subset of the instrument state that reflects the status of action taken.
        /// </summary>
        public OverlappedCommandState Status
        {
            get
            {
                return OverlappedCommandState.Running;
            }
        }
        #endregion IOverlappedCommand Members
        #region Public Interface

        public DPhyIscSendTriggerCommand(ICommandActionHandler containingHandler)
        {
            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            this.m_Handler = containingHandler;
            // The as cast gives null for another layer type; Go reads IsConnected and the frame
            // generator through this reference.
            m_Mal = this.m_Handler.GetModuleAbstractionLayerData(this.m_Handler.Location) as DPhyModuleAbstractionLayer;
        }

        #endregion Public Interface
        #region ICustomCommandBase Members

        public override IExecutionState Go()
        {
            IExecutionState result = ExecutionState.Ok();

            // Instrument state must only contain numbers with dots for decimal point. No comma's.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            // Without a connection no trigger is sent, and the NotConnected error with codes -241
            // and 58080 is returned instead.
            if (m_Mal.PluginModel.IsConnected)
            {
                try
                {
                    m_Mal.DPhyFrameGenerator.SendTrigger();

                    // WasTriggerSent is set only when the sequence was applied with a trigger;
                    // otherwise the send leaves the model flags unchanged.
                    if (m_Mal.PluginModel.IsSequenceAppliedWithTrigger)
                    {
                        m_Mal.PluginModel.WasTriggerSent = true;
                    }
                }
                catch (Exception e)
                {
                    // The resource text and the exception message are joined as two lines, so the
                    // exception is reported in the result instead of propagating.
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.AppendLine(Properties.Resources.SendTriggerCommandExceptionMessage);
                    stringBuilder.AppendLine(e.Message);
                    // VisaDataError:Visa Generated error: DataError. Description from IVI Driver: Physical instrument returned error: DataError.
                    result.Append(-233, 58034, stringBuilder.ToString());
                }
            }
            else
            {
                // Only the resource text is used here, with no exception detail.
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(Properties.Resources.NotConnectedExceptionMessage);
                result.Append(-241, 58080, stringBuilder.ToString()); // CoresError NotConnected: Pattern generator must be connected first. 

            }

            return result;
        }

        /// <summary>
        /// Empty, so Cancel has no effect on a send in progress.
        /// </summary>
        public void Cancel()
        {
        }
        #endregion ICustomCommandBase Members
        #region Clean Up

        bool m_Disposed = false;

        public void Dispose()
        {
            // Needed to help threading.
            bool locked = false;
            DPhyIscSendTriggerCommand temp = null;
            try
            {
                // Same pattern as the reset command: the ref flag decides whether finally releases
                // the lock.
                System.Threading.Monitor.Enter(temp = this, ref locked);

                if (!m_Disposed)
                {
                    // Set once, so a second Dispose call skips finalization suppression.
                    m_Disposed = true;

                    GC.SuppressFinalize(this);
                }
            }

            finally
            {
                if (locked)
                {
                    System.Threading.Monitor.Exit(temp);
                }
            }
        }

        #endregion Clean Up
    }

    #endregion ISC commands
}
