using System;
using System.Reflection;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;
using Agilent.SeriesM80XX.Api;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    /// <summary>
    /// State Dll command class for the System.Apply command.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyApplyCommandScpi : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {

        #region Private Properties

        /// <summary>
        /// Holds the command handler that this behavior is associated with.
        /// </summary>
        private ICommandActionHandler m_Handler = null;

        /// <summary>
        /// Holds the Isc apply command to handle special things for the overlapped Apply command.
        /// </summary>
        private DPhyIscApplyCommandScpi m_IscApplyCommandScpi = null;

        #endregion

        /// <summary>
        /// Returns the type of the command that will be executed. The returned type must be the same as the
        /// command that will be executed returned in the Go() method.
        /// </summary>
        public Type CancelType
        {
            get
            {
                // This throws until Initialize has created the Isc apply command.
                return (m_IscApplyCommandScpi.GetType());
            }
        }

        #region Methods

        /// <summary>
        /// Optional method called when the object is created and live.
        /// </summary>
        /// <param name="containingHandler">Command handler that contains this behavior.</param>
        /// <param name="definingElement">XElement containing the XML behavior definition.</param>
        /// <param name="xmlNamespace"></param>
        /// <returns>Typically You want to launch the AttachToProperty methods in this callback.</returns>
        public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState executionState = ExecutionState.Ok();
            if (containingHandler == null)
            {
                // A null handler is rejected before it is cast and used below.
                throw new System.ArgumentNullException("containingHandler");
            }
            m_Handler = containingHandler;

            //Have to attach to property in the initialize function, because the property will be built at that point.
            ((IGroupHandler)m_Handler).AttachToProperty(((IHandlerIdentity)m_Handler).Location, "System", "Apply");
            // The command is built after the attach, so the System.Apply property already exists
            // when it is created.
            m_IscApplyCommandScpi = new DPhyIscApplyCommandScpi(containingHandler);

            return executionState;
        }

        /// <summary>
        /// Called when this behavior should do its operation.
        /// </summary>
        /// <returns>The return state from this method indicates succesful execution of the command. If not, the correct error would
        /// failed state should be reported here.</returns>
        public IExecutionState Go()
        {
            IExecutionState executionState = ExecutionState.Ok();
			// If Initialize never ran, Apply returns Ok without doing anything.
			if (m_IscApplyCommandScpi != null)
			{
				// Apply is run through the handler, which can treat it as an overlapped command,
				// and its error state is merged in.
				executionState.Append(m_Handler.ExecuteCommand(m_IscApplyCommandScpi));
			}

			return executionState;
        }

        /// <summary>
        /// Called to cancel the active State Dll command if needed.
        /// 
        /// This class will automatically call CancelType for the type and attempt to cancel the command action.
        /// This method is used to do anything special needed to cancel the command.
        /// </summary>
        public void Cancel()
        {
            if (m_IscApplyCommandScpi != null)
            {
                // The cancel is passed on to the Isc command, and is skipped when that command was
                // never created.
                m_IscApplyCommandScpi.Cancel();
            }
        }

        #endregion
    }
}
