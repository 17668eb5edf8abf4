using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;
using System;
using System.Reflection;
using System.Xml.Linq;
using Xml = System.Xml;
using Res = TelbeRen.DPhyEditor.Properties.Resources;


namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    /// <summary>
    /// State Dll command class for the System.Stop command.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyStopCommand : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {
        #region Private Properties
        
        /// <summary>
        /// Holds the command handler that this behavior is associated with.
        /// </summary>
        private ICommandActionHandler m_Handler = null;

        /// <summary>
        /// Holds the Isc stop command to handle special things for the overlapped Stop command.
        /// </summary>
        private DPhyIscStopCommand m_IscStopCommand = null;

        #endregion
        #region Public Properties

        /// <summary>
        /// Returns the type of the command that will be executed. The returned type must be the same as the
        /// command that will be executed returned in the Go() method.
        /// </summary>
        public Type CancelType
        {
            get
            {
                // CancelType reads the Isc command's type, so it throws if read before Initialize
                // has created that command.
                return (m_IscStopCommand.GetType());
            }
        }

        #endregion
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
            // The state starts as Ok and is returned unchanged; this method reports argument
            // problems by throwing, not through the state.
            IExecutionState executionState = ExecutionState.Ok();
            if (containingHandler == null)
            {
                // A null handler is rejected here because the Isc command and the Go call both
                // dereference it.
                throw new System.ArgumentNullException("containingHandler");
            }
            m_Handler = containingHandler;

            // One Isc stop command is built per behavior and reused for every Stop request, so its
            // constructor's property attach runs only once.
            m_IscStopCommand = new DPhyIscStopCommand(m_Handler);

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
            // Before Initialize has run there is no Isc command, and Go then returns Ok without
            // doing anything.
            if (m_IscStopCommand != null)
            {
                // The stop is run through the handler's ExecuteCommand rather than called
                // directly, and any error state it yields is appended to the returned state.
                executionState.Append(m_Handler.ExecuteCommand(m_IscStopCommand));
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
        }


        /// <summary>
        /// Called from the Dispose method. Clean up here objects created in this State Dll object.
        /// </summary>
        /// <param name="disposeManagedResources">True if manged objects should be disposed.</param>
        protected override void Dispose(bool disposeManagedResources)
        {
            if (disposeManagedResources)
            {
                if (m_IscStopCommand != null)
                {
                    // This behavior created the Isc command, so it is the one that disposes it.
                    m_IscStopCommand.Dispose();
                }
            }

            // The base dispose always runs, whether or not managed resources are disposed.
            base.Dispose(disposeManagedResources);
        }

        #endregion
    }
}
