using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using System.Reflection;
using System.Threading;
using Xml = System.Xml;
using Agilent.SeriesM80XX.Api;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyIscApplyCommandScpi : CustomCommandBase, IOverlappedCommand
    {
        #region Private Properties

        /// <summary>
        /// Holds the command handler for this command.
        /// </summary>
        private ICommandActionHandler m_Handler = null;

        /// <summary>
        /// Holds a reference to the module abstraction layer of this module.
        /// </summary>
        private DPhyModuleAbstractionLayer m_Mal = null;

        #endregion Private Properties

        #region Properties

        /// <summary>
        /// Returns the overlapped command state depending on the run status of the plugin model.
        /// </summary>
        public OverlappedCommandState Status
        {
            get {
                lock (m_LockStatusFlag)
                {
                    // The framework polls this value; Apply counts as Busy only while the plugin
                    // model's run status is Busy.
                    if (m_Mal.PluginModel.RunStatus == RunStatus.Running)
                    {
                        return OverlappedCommandState.Running;
                    }
                    else
                    {
                        return OverlappedCommandState.Complete;
                    }
                }
            }
        }

        #endregion // Properties

        private Mutex m_LockGoMethod = new Mutex();
        private object m_LockStatusFlag = new object();

        #region Constructors

        /// <summary>
        /// Constructs an instance of this class.
        /// </summary>
        /// <param name="containingHandler">Value of the containing handler.</param>
        public DPhyIscApplyCommandScpi(ICommandActionHandler containingHandler)
        {
            // No null check is made here; the cast on the next line fails if the handler is null.
            m_Handler = containingHandler;

            //get the instrument
            m_Mal = ((IGroupHandler)m_Handler).GetModuleAbstractionLayerData(((IHandlerIdentity)m_Handler).Location) as DPhyModuleAbstractionLayer;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Perform the operations of the Go command.
        /// </summary>
        /// <returns>The return state.</returns>
        public override IExecutionState Go()
        {
            IExecutionState executionState = ExecutionState.Ok();
			
			//Ensure this thread handles daotes correctly
			System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			// The mutex lets only one Apply run at a time, so a second call waits for the first to
			// finish.
			using (new Utilities.AccessLock(m_LockGoMethod))
			{ 
				executionState.Append(ExecuteApply());
			}
			return executionState;
        }

        private IExecutionState ExecuteApply()
        {
            // The Apply action is looked up in the inventory under this key on every call; if it
            // is absent, Apply does nothing and reports Ok.
            if (m_Mal.Inventory.ContainsKey("ApplyExecutionLambda"))
            {
                dynamic executionLambda = m_Mal.Inventory["ApplyExecutionLambda"];
                // The entry is called through dynamic, so it must be something callable with no
                // arguments, or the call fails at run time.
                executionLambda();
            }
            // Ok is always returned; an exception from the action is not caught and reaches the
            // caller.
            return ExecutionState.Ok();
        }

        /// <summary>
        /// Called to cancel the System.Apply SCPI command.
        /// </summary>
        public void Cancel()
        {
        }

        #endregion Methods
    }
}
