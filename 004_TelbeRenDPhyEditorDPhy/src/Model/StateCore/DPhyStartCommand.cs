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
    /// State Dll command class for the System.Start command.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyStartCommand : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {
        #region Private Properties
        
        /// <summary>
        /// Holds the command handler that this behavior is associated with.
        /// </summary>
        private ICommandActionHandler m_Handler = null;

        /// <summary>
        /// Holds the Isc start command to handle special things for the Start command.
        /// </summary>
        private DPhyIscStartCommand m_IscStartCommand = null;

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
                // This throws if read before Initialize, because the Isc start command does not
                // exist yet.
                return (m_IscStartCommand.GetType());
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
            IExecutionState executionState = ExecutionState.Ok();
            if (containingHandler == null)
            {
                // A null handler is rejected because the Isc command constructor and Go both use
                // it.
                throw new System.ArgumentNullException("containingHandler");
            }
            m_Handler = containingHandler;

            // One Isc start command is created per behavior and reused for each Start request.
            m_IscStartCommand = new DPhyIscStartCommand(m_Handler);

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
            // Without Initialize there is no Isc command, and Go returns Ok and starts nothing.
            if (m_IscStartCommand != null)
            {
                // Start runs through the handler, and its error state is merged into the returned
                // state.
                executionState.Append(m_Handler.ExecuteCommand(m_IscStartCommand));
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
                if (m_IscStartCommand != null)
                {
                    // The behavior owns the Isc command it created, so it disposes it here.
                    m_IscStartCommand.Dispose();
                }

            }

            base.Dispose(disposeManagedResources);
        }

        #endregion
    }
}
