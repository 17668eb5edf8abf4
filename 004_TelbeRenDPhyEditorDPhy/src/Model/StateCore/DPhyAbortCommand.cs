/*
 * Handles the Abort property of the DPhy module's System group. Initialize binds the handler to
 * that property and fetches the module abstraction layer. Go then gets a cancel-overlapped command
 * from the instrument state core, flags it to abort the active command execution and runs it
 * through the same handler. Initialize must run before Go, because Go reads both stored fields.
 */
using System;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyAbortCommand : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>
    {
        #region Members

        DPhyModuleAbstractionLayer m_Mal = null;
        ICommandActionHandler m_Handler = null;
        ICommandCancelOverlappedCommand m_OverlappedCancelCommandAction = null;

        #endregion Members

        #region Public Interface

        public IExecutionState Initialize(ICommandActionHandler containingHandler, System.Xml.Linq.XElement definingElement, System.Xml.Linq.XNamespace xmlNamespace)
        {
            IExecutionState results = ExecutionState.Ok();

            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            this.m_Handler = containingHandler;

            // Binds this behavior to the Abort property of the System group at the handler's own
            // location.
            this.m_Handler.AttachToProperty(this.m_Handler.Location, "System", "Abort");

            // The as cast yields null if the layer data is another type; Go relies on this value
            // to reach the command factory.
            this.m_Mal = (this.m_Handler.GetModuleAbstractionLayerData(this.m_Handler.Location) as DPhyModuleAbstractionLayer);

            return results;
        }
        #endregion Public Interface

        #region ICommandActionHandler Members

        public IExecutionState Go()
        {
            IExecutionState result = ExecutionState.Ok();
            // A fresh command is requested from the factory on each Go and stored in the field,
            // replacing the previous one.
            m_OverlappedCancelCommandAction = m_Mal.PluginModel.Environment.InstrumentStateCore.CommandExecution.CommandFactory.GetCommand<ICommandCancelOverlappedCommand>();
            m_OverlappedCancelCommandAction.AbortActiveCommandExecution = true;
            // The cancel command's execution state is merged into the Ok result, so its errors
            // reach the caller.
            result.Append(m_Handler.ExecuteCommand(m_OverlappedCancelCommandAction));

            return result;
        }

        #endregion

        #region Clean Up

        /// <summary>
        /// See http://msdn.microsoft.com/en-us/library/b1yfkh5e.aspx.
        /// </summary>
        protected override void Dispose(bool disposeManagedResources)
        {
            base.Dispose(disposeManagedResources);
        }

        #endregion Clean Up
    }


}
