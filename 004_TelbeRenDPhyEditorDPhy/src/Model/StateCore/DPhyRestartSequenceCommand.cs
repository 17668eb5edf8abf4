namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    using System;
    using System.Xml.Linq;

    using Agilent.SeriesM80XX.Api.Errors;
    using Agilent.SeriesM80XX.Api.InstrumentState;

    using TelbeRen.DPhyEditor.Utilities;

    /// <summary>
    /// Handler for the restart sequence command
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyRestartSequenceCommand
        : BaseClass, IGroupHandlerBehaviorProvider
            <ICommandActionHandler>,
          IAbortableCommandActionBehavior
    {
        /// <summary>
        /// Both fields are set by Initialize; CancelType reads the command's type and would throw
        /// before Initialize has run.
        /// </summary>
        private ICommandActionHandler m_Handler;
        private DPhyIscRestartSequenceCommand m_IscRestartSequenceCommand;

        /// <summary>
        /// Initialize the restart sequence handler.
        /// </summary>
        /// <param name="containingHandler">Containing handler</param>
        /// <param name="definingElement">Handler's XML element</param>
        /// <param name="xmlNamespace">XML namespace</param>
        /// <returns>Execution state</returns>
        public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState result = ExecutionState.Ok();

            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            this.m_Handler = containingHandler;
            // The command is built before the property is attached, so it exists by the time a
            // change to RestartSequence triggers Go.
            this.m_IscRestartSequenceCommand = new DPhyIscRestartSequenceCommand(containingHandler);

            m_Handler.AttachToProperty(m_Handler.Location, "System", "RestartSequence");

            return result;
        }

        /// <summary>
        /// Get the type of the command used to cancel
        /// </summary>
        public Type CancelType
        {
            get
            {
                // The runtime type of the inner command identifies which running command a cancel
                // request targets, so it must match the object passed to ExecuteCommand.
                return this.m_IscRestartSequenceCommand.GetType();
            }
        }

        /// <summary>
        /// Executes the restart sequence handler
        /// </summary>
        /// <returns>Execution state</returns>
        public IExecutionState Go()
        {
            IExecutionState result = ExecutionState.Ok();

            if (this.m_IscRestartSequenceCommand != null)
            {
                // The outcome of the inner command, including its not-connected and
                // restart-failure errors, is merged into this result rather than thrown.
                result.Append(m_Handler.ExecuteCommand(this.m_IscRestartSequenceCommand));
            }

            return result;
        }

        /// <summary>
        /// Cancels the restart sequence handler
        /// </summary>
        public void Cancel()
        {
        }

        /// <summary>
        /// The inner command is disposed only on the managed path; the empty using block exists
        /// solely to call its Dispose.
        /// </summary>
        protected override void Dispose(bool disposeManagedResources)
        {
            if (disposeManagedResources && this.m_IscRestartSequenceCommand != null)
            {
                using (this.m_IscRestartSequenceCommand)
                {
                }
            }

            base.Dispose(disposeManagedResources);
        }
    }
}
