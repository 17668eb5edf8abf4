/*
 * Runs the instrument-connect step as a command behavior. Initialize binds it to the containing
 * handler, attaches it to the System/ConnectInstruments property and builds the inner connect
 * command. Go then runs that inner command through the same handler and returns the combined
 * status. Initialize has to run first, because Go, CancelType and Dispose all work on the inner
 * command that it creates.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api;
using TelbeRen.DPhyEditor.Properties;
using System.Reflection;
using TelbeRen.DPhyEditor.Utilities;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyConnectInstrumentsCommand : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {
        #region Private fields
        private ICommandActionHandler m_Handler = null;
        private DPhyIscConnectInstrumentsCommand m_IscConnectInstrumentsCommand;
        #endregion

        #region Public methods

        /// <summary>
        /// A null handler throws ArgumentNullException before any field is set, so a failed call
        /// leaves the behavior uninitialized; otherwise the returned status is Ok.
        /// </summary>
        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState status = ExecutionState.Ok();
            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            this.m_Handler = containingHandler;

            m_Handler.AttachToProperty(m_Handler.Location, "System", "ConnectInstruments");

            // The inner command gets the same handler, so it acts on the same location whose
            // property was just attached.
            this.m_IscConnectInstrumentsCommand = new DPhyIscConnectInstrumentsCommand(m_Handler);


            return status;
        }

        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Go()
        {
            IExecutionState status = ExecutionState.Ok();

            // Before Initialize the inner command is null, and Go returns a plain Ok without
            // running anything.
            if (null != this.m_IscConnectInstrumentsCommand)
            {
                // The inner command's result is appended rather than returned, so its errors reach
                // the caller in the status built here.
                status.Append(m_Handler.ExecuteCommand(m_IscConnectInstrumentsCommand));
            }

            return status;
        }

        public System.Type CancelType
        {
            get
            {
                // Reading this before Initialize throws, because the inner command field is still
                // null.
                return this.m_IscConnectInstrumentsCommand.GetType();
            }
        }

        public void Cancel()
        {
            //Not Supported
        }

        #endregion

        #region Protected methods
        protected override void Dispose(bool disposeManagedResources)
        {
            if (disposeManagedResources)
            {
                if (null != m_IscConnectInstrumentsCommand)
                {
                    m_IscConnectInstrumentsCommand.Dispose();
                }
            }

            base.Dispose(disposeManagedResources);
        }
        #endregion
    }
}
