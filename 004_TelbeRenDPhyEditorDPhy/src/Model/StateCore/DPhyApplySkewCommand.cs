using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

using Agilent.SeriesM80XX.Api;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

using TelbeRen.DPhyEditor.Utilities;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    /// <summary>
    /// This is the actual command that is invoked by the action. Has Initialize, Go and Cancel as its behavior methods
    /// </summary>   
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyApplySkewCommand : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {
        private DPhyModuleAbstractionLayer m_Mal;
        private ICommandActionHandler m_Handler;
        private DPhyIscApplySkewCommand m_IscApplySkewCommand;
        private DPhyIscApplyCommand m_IscApplyCommand;

        /// <summary>
        /// Returns the type of the skew command created in Initialize; reading this before
        /// Initialize dereferences a null field.
        /// </summary>
        public Type CancelType
        {
            get { return m_IscApplySkewCommand.GetType(); }
        }

        public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState retState = ExecutionState.Ok();

            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            m_Handler = containingHandler;

            // set property AFTER checking that the containingHandler is not null!
            m_Mal = ((IGroupHandler)m_Handler).GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;

            ((IGroupHandler)m_Handler).AttachToProperty(m_Handler.Location, "Skew", "ApplySkewModel");
            m_IscApplySkewCommand = new DPhyIscApplySkewCommand(containingHandler);
            m_IscApplyCommand = new DPhyIscApplyCommand(containingHandler);

            return retState;
        }

        /// <summary>
        /// Gets called once (by sequencer) after custom action init. Executes the apply skew command from here.
        /// </summary>
        /// <returns></returns>
        public IExecutionState Go()
        {
            IExecutionState retState = ExecutionState.Ok();

            // Guards against Go being reached without a successful Initialize; the result then
            // stays Ok and nothing is sent.
            if (m_IscApplySkewCommand != null)
            {
                // Any state the handler reports for the skew command is appended to the Ok state,
                // so one failure is carried back to the caller.
                retState.Append(m_Handler.ExecuteCommand(m_IscApplySkewCommand));
            }
            return retState;
        }

        /// <summary>
        /// Cancel is called when the Go is not completed (because the page was switched when this command was still executing).
        /// </summary>
        public void Cancel()
        {
            // Cancel may come before Initialize has created the command, so a missing command is
            // simply ignored.
            if (m_IscApplySkewCommand != null)
            {
                m_IscApplySkewCommand.Cancel();
            }
        }

        protected override void Dispose(bool disposeManagedResources)
        {
            if (disposeManagedResources)
            {
                // Only the skew command is disposed here; the general apply command made in
                // Initialize is not released by this method.
                if (m_IscApplySkewCommand != null)
                {
                    m_IscApplySkewCommand.Dispose();
                }
            }
            // The base class is called last so its own cleanup runs after the skew command is
            // gone.
            base.Dispose(disposeManagedResources);
        }
    }
}
