/*
 * Connects a D-PHY calibrate command to the instrument's "System"/"Calibrate" property and runs it
 * through the containing handler. Initialize stores the handler, builds the inner
 * DPhyIscCalibrateCommand from it and attaches to the property. Go hands that inner command to the
 * handler's ExecuteCommand. CancelType and Cancel both refer to the same inner command. Dispose
 * releases it, so one inner instance is shared from Initialize until disposal, and Initialize must
 * run before Cancel or CancelType, which read it without a null check.
 */
namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    using System;
    using System.Xml.Linq;

    using Agilent.SeriesM80XX.Api.Errors;
    using Agilent.SeriesM80XX.Api.InstrumentState;

    using TelbeRen.DPhyEditor.Utilities;

    /// <summary>
    /// Handler for the calibrate command
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyCalibrateCommand
        : BaseClass, IGroupHandlerBehaviorProvider
            <ICommandActionHandler>,
        IAbortableCommandActionBehavior
    {
        /// <summary>
        /// Containing handler saved by Initialize; Go uses it to execute the inner command.
        /// </summary>
        private ICommandActionHandler m_Handler;
        /// <summary>
        /// Inner command created once per Initialize and reused for every Go and Cancel.
        /// </summary>
        private DPhyIscCalibrateCommand m_IscCalibrateCommand;

        /// <summary>
        /// Initialize the calibrate handler.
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

            // The inner command is built from the same containing handler that will later execute
            // it.
            this.m_IscCalibrateCommand = new DPhyIscCalibrateCommand(containingHandler);
            this.m_Handler = containingHandler;

            m_Handler.AttachToProperty(m_Handler.Location, "System", "Calibrate");

            return result;
        }

        /// <summary>
        /// Get the type of the command used to cancel
        /// </summary>
        public Type CancelType
        {
            get
            {
                // The cancel type is the inner command's runtime type.
                return this.m_IscCalibrateCommand.GetType();
            }
        }

        /// <summary>
        /// Executes the calibrate handler
        /// </summary>
        /// <returns>Execution state</returns>
        public IExecutionState Go()
        {
            IExecutionState result = ExecutionState.Ok();

            if (this.m_IscCalibrateCommand != null)
            {
                // Any state returned by ExecuteCommand is merged into the Ok result, so its errors
                // reach the caller.
                result.Append(m_Handler.ExecuteCommand(this.m_IscCalibrateCommand));
            }
           
            return result;
        }

        /// <summary>
        /// Cancels the calibrate handler
        /// </summary>
        public void Cancel()
        {
            this.m_IscCalibrateCommand.Cancel();
        }

        protected override void Dispose(bool disposeManagedResources)
        {
            if (disposeManagedResources && this.m_IscCalibrateCommand != null)
            {
                // The empty using block just calls Dispose on the inner command.
                using (this.m_IscCalibrateCommand)
                {
                }
            }

            base.Dispose(disposeManagedResources);
        }
    }
}
