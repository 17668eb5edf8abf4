/*
 * Resets the DPhy properties to their defaults and then applies them, as one abortable command.
 * DPhyResetToDefaultCommand is attached to the System ResetToDefault property; its Go runs the
 * inner reset command through the handler and runs the inner apply command only when the reset's
 * Status is Complete. DPhyIscResetToDefaultCommand collects the DPHY1 properties at construction
 * and drops the setup and connection entries that must survive a reset. Its Go queries all their
 * default values in one posted command and writes them back in a second. Cancel on the outer
 * command marks the reset Cancelled and cancels the apply while it runs.
 */
using System;
using System.Text;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Timers;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyResetToDefaultCommand : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {
        #region Members

        ICommandActionHandler m_Handler = null;
        /// <summary>
        /// Both inner commands are built in Initialize with the same handler; Go and Cancel check
        /// them for null, so nothing runs before Initialize.
        /// </summary>
        DPhyIscResetToDefaultCommand m_IscResetToDefaultCommand;
        DPhyIscApplyCommand m_IscApplyCommand;

        #endregion Members
        #region IAbortHandler Members

        public Type CancelType
        {
            get
            {
                // Reports the inner reset command's type as the type to cancel; Initialize must
                // run first, since the field is null until then.
                return m_IscResetToDefaultCommand.GetType();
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

            // Constructing the reset command already gathers its property list, so the set of
            // properties to reset is fixed at Initialize time.
            this.m_IscResetToDefaultCommand = new DPhyIscResetToDefaultCommand(containingHandler);
            this.m_IscApplyCommand = new DPhyIscApplyCommand(containingHandler);

            // Binds this behavior to the ResetToDefault property of the System group.
            this.m_Handler.AttachToProperty(this.m_Handler.Location, "System", "ResetToDefault");

            return results;
        }

        #endregion Public Interface

        #region ICustomCommandActionHandler Members

        public IExecutionState Go()
        {
            IExecutionState result = ExecutionState.Ok();


            // Without both inner commands Go does nothing and returns plain Ok.
            if (this.m_IscResetToDefaultCommand != null && this.m_IscApplyCommand != null)
            {
                // Execute the first GUI request
                result.Append(m_Handler.ExecuteCommand(this.m_IscResetToDefaultCommand));
                // Apply runs only when the reset reached Complete. A failed
                // or canceled reset leaves another status, so defaults that were never fully
                // written are not applied.
                if (m_IscResetToDefaultCommand.Status == OverlappedCommandState.Complete)
                {
                    result.Append(m_Handler.ExecuteCommand(this.m_IscApplyCommand));

                }

            }

            return result;
        }

        public void Cancel()
        {
            if (this.m_IscResetToDefaultCommand != null)
            {
                // Canceling the reset only marks its status; a Go already running is not stopped,
                // but it ends Cancelled and apply is skipped.
                this.m_IscResetToDefaultCommand.Cancel();
            }

            // The apply is canceled only while it reports Running, so an idle or finished apply is
            // left alone.
            if (this.m_IscApplyCommand != null && this.m_IscApplyCommand.Status == OverlappedCommandState.Running)
            {
                this.m_IscApplyCommand.Cancel();
            }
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
                if (this.m_IscResetToDefaultCommand != null)
                {
                    this.m_IscResetToDefaultCommand.Dispose();
                }
            }
            // Base disposal runs on both the manual and the finalizer path, after the inner
            // command is handled.
            base.Dispose(disposeManagedResources);
        }

        #endregion Clean Up
    }

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyIscResetToDefaultCommand : CustomCommandBase, IOverlappedCommand
    {
        #region Members

        DPhyModuleAbstractionLayer m_Mal = null;
        ICommandActionHandler m_Handler = null;
        /// <summary>
        /// The DPHY1 properties to reset, filled once in the constructor and reused on every Go.
        /// </summary>
        IList<XElement> m_AllProperties;
        /// <summary>
        /// Moves from Running to Complete only on a full run;
        /// Cancel sets Cancelled, which the run keeps.
        /// </summary>
        OverlappedCommandState m_Status;

        #endregion Members
        #region IOverlappedCommand Members

        /// <summary>
        /// Subset of the instrument state that reflects the status of action taken.
        /// </summary>
        public OverlappedCommandState Status
        {
            get
            {
                return m_Status;
            }
        }
        #endregion IOverlappedCommand Members
        #region Public Interface

        public DPhyIscResetToDefaultCommand(ICommandActionHandler containingHandler)
        {
            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            this.m_Handler = containingHandler;
            m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;

            // Collects every property matching DPHY1.*; the removals below trim this list before
            // any Go.
            m_AllProperties = m_Handler.GetMultipleProperties("DPHY1.*", null, null);

            // Remove properties from the list that should not get reset.
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "OfflineMode"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "Lanes"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "CalibratedValues"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgModel"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "ClockSeparated"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgIPAddress"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgClockSyncHiSlip"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgOneHiSlip"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgTwoHiSlip"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgThreeHiSlip"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "ClockSyncVisaAddress"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgVisaAddress1"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgVisaAddress2"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AwgVisaAddress3"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "Oscilloscope Setup", "OscilloscopeOfflineMode"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "Oscilloscope Setup", "OscilloscopeVisaAddress"));
            // Besides the AWG and oscilloscope setup entries, the connection state is kept too, so
            // a reset leaves it as it was.
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "System", "Connected"));
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "AWG Setup", "AmplifierSettings"));
            // This property is excluded as well; Go sets the plugin model's PropertiesEditable
            // flag itself during the reset.
            m_AllProperties.Remove(m_Handler.GetProperty(m_Handler.Location, "Acquisition Parameters", "PropertiesEditable"));

        }

        #endregion Public Interface
        #region ICustomCommandBase Members

        public override IExecutionState Go()
        {
            IExecutionState result = ExecutionState.Ok();

            // Instrument state must only contain numbers with dots for decimal point. No comma's.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            try
            {
                // Status becomes Running before any work, so a Cancel from here on sets Cancelled
                // and the check at the end keeps it.
                m_Status = OverlappedCommandState.Running;
                // PropertiesEditable stays true until both posted commands have finished and is
                // set back to false after them.
                m_Mal.PluginModel.PropertiesEditable = true;
                ICommandGetProperty commandGetProperty = this.m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
                ICommandSetProperty commandSetProperty = this.m_Handler.CommandFactory.GetCommand<ICommandSetProperty>();

                // First pass: one default-value query per property is added to a single get
                // command, so all defaults are requested by one posted command.
                for (int i = 0; i < m_AllProperties.Count; i++)
                {
                    PropertiesHelper.AddQueryGetPropertyDefaultValue(commandGetProperty, m_AllProperties[i]);
                }

                // Waits for the get command to finish and merges its state; the loop below reads
                // the answers out of this same command object.
                result.Append(this.m_Handler.PostCommandAndWait(commandGetProperty));

                for (int i = 0; i < m_AllProperties.Count; i++)
                {
                    // A dynamic value lets one loop carry defaults of any property type into a set
                    // query for the same property; for example, three properties give three set
                    // queries in one command.
                    dynamic value = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_AllProperties[i]);

                    PropertiesHelper.AddQuerySetPropertyValue(commandSetProperty, m_AllProperties[i], value);
                }

                // One posted set command writes every default back.
                result.Append(this.m_Handler.PostCommandAndWait(commandSetProperty));

                m_Mal.PluginModel.PropertiesEditable = false;

                // Reaching this status is what lets the outer handler go on to run apply; a Cancel
                // that came in meanwhile keeps Cancelled, so no apply follows.
                if (m_Status != OverlappedCommandState.Cancelled)
                    m_Status = OverlappedCommandState.Complete;
            }

            catch (Exception e)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(Properties.Resources.ResetToDefaultCommandExceptionMessage);
                stringBuilder.AppendLine(e.Message);
                // A failure is returned as a DataError with the resource text followed by the
                // exception message; the status stays Running.
                result.Append(-233, 58034, stringBuilder.ToString()); // DataError Overlapped command could not execute.
            }

            return result;
        }

        /// <summary>
        /// A later Go sets the status back to Running, so a Cancel made before Go has no lasting
        /// effect.
        /// </summary>
        public void Cancel()
        {
            m_Status = OverlappedCommandState.Cancelled;
        }

        #endregion ICustomCommandBase Members
        #region Clean Up

        /// <summary>
        /// Set once under the lock in Dispose, so repeated calls do nothing.
        /// </summary>
        bool m_Disposed = false;

        public void Dispose()
        {
            // Needed to help threading.
            bool locked = false;
            DPhyIscResetToDefaultCommand temp = null;
            try
            {
                // The ref flag records whether the lock was taken, so finally releases it only
                // then; temp holds the object that was locked for the exit call.
                System.Threading.Monitor.Enter(temp = this, ref locked);

                if (!m_Disposed)
                {
                    m_Disposed = true;

                    // Marks the object disposed and suppresses finalization; no other resource is
                    // released here.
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
}
