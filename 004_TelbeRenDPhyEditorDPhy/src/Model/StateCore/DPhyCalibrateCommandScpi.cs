namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    using System;
    using System.Globalization;
    using System.Threading;

    using Agilent.SeriesM80XX.Api.ApplicationPlugins;
    using Agilent.SeriesM80XX.Api.Errors;
    using Agilent.SeriesM80XX.Api.InstrumentState;

    using TelbeRen.DPhyEditor.Utilities;
    using TelbeRen.DPhyEditor.Properties;
    using System.Reflection;
    using System.Xml.Linq;

    /// <summary>
    /// Handler for the calibrate command using SCPI
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyCalibrateCommandScpi
        : BaseClass, IGroupHandlerBehaviorProvider
            <ICommandActionHandler>,
        IAbortableCommandActionBehavior
    {
        /// <summary>
        /// The calibrate command is created in Initialize; before that, CancelType throws and Go
        /// and Cancel do nothing.
        /// </summary>
        private ICommandActionHandler m_Handler;
        private DPhyIscCalibrateCommandScpi m_IscCalibrateCommandScpi;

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

            this.m_Handler = containingHandler;

            // Attached before the command is created, unlike the non-SCPI handler; a change that
            // triggers Go in between finds the command null and returns Ok without calibrating.
            m_Handler.AttachToProperty(m_Handler.Location, "System", "Calibrate");
            this.m_IscCalibrateCommandScpi = new DPhyIscCalibrateCommandScpi(containingHandler);

            return result;
        }

        /// <summary>
        /// Get the type of the command used to cancel
        /// </summary>
        public Type CancelType
        {
            get
            {
                // The type of the inner command is what the framework matches when it decides
                // which running command to cancel.
                return this.m_IscCalibrateCommandScpi.GetType();
            }
        }

        /// <summary>
        /// Executes the calibrate handler
        /// </summary>
        /// <returns>Execution state</returns>
        public IExecutionState Go()
        {
            IExecutionState result = ExecutionState.Ok();

            if (this.m_IscCalibrateCommandScpi != null)
            {
                // Any error the inner command reports is merged into this handler's result rather
                // than thrown.
                result.Append(m_Handler.ExecuteCommand(this.m_IscCalibrateCommandScpi));
            }
           
            return result;
        }

        /// <summary>
        /// Cancels the calibrate handler
        /// </summary>
        public void Cancel()
        {
            if (this.m_IscCalibrateCommandScpi != null)
            {
                // The null check lets a cancel that arrives before Initialize pass without effect.
                m_IscCalibrateCommandScpi.Cancel();
            }
        }        
    }

    /// <summary>
    /// Implementation of the calibrate command using SCPI
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyIscCalibrateCommandScpi
        : CustomCommandBase, IOverlappedCommand
    {
        /// <summary>
        /// Reference to the container class
        /// </summary>
        private ICommandActionHandler m_Handler;

        /// <summary>
        /// Reference to the Dpi module abstraction layer
        /// </summary>
        private DPhyModuleAbstractionLayer m_Mal;

        /// <summary>
        /// Mutex for exclusive access to the go method
        /// </summary>
        private Mutex m_LockGoMethod = new Mutex(false);

        /// <summary>
        /// Object for exclusive access to the acquire status flag
        /// </summary>
        private object m_LockStatusFlag = new object();


        /// <summary>
        /// Get the command status
        /// </summary>
        public OverlappedCommandState Status
        {
            get
            {
                // The lock serialises readers of the status; it does not guard against the run
                // status being changed elsewhere.
                lock (this.m_LockStatusFlag)
                {
                    // Status follows the plugin's run status, so the command counts as executing
                    // for as long as the instrument is Busy, even after Go has returned.
                    if (m_Mal.PluginModel.RunStatus == RunStatus.Running)
                    {
                        return OverlappedCommandState.Running;
                    }

                    return OverlappedCommandState.Complete;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DPhyIscCalibrateCommandScpi(ICommandActionHandler containingHandler)
        {
            // Hold onto the container (handler)
            this.m_Handler = containingHandler;
            this.m_Mal =
                this.m_Handler.GetModuleAbstractionLayerData(this.m_Handler.Location) as
                DPhyModuleAbstractionLayer;
        }

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <returns>Execution state</returns>
        public override IExecutionState Go()
        {
            IExecutionState result = ExecutionState.Ok();

            // Changes the culture of the whole calling thread, so later formatting on that thread
            // stays invariant.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // The mutex lets only one calibration run at a time; a second Go blocks here until the
            // first has finished.
            using (new AccessLock(this.m_LockGoMethod))
            {
                result.Append(ExecuteCalibrate());
            }

            return result;
        }

        /// <summary>
        /// Runs the calibration action registered in the inventory
        /// </summary>
        /// <returns>Success/Failure message</returns>
        private IExecutionState ExecuteCalibrate()
        {
            // Run the lambda function if it's available
            if (this.m_Mal.Inventory.ContainsKey("CalibrateExecutionLambda"))
            {
                // The lambda is read from the shared inventory at call time, so whatever was last
                // registered under this key is what runs.
                var calibrateLambda = this.m_Mal.Inventory["CalibrateExecutionLambda"];
                ((dynamic)calibrateLambda)();
            }

            // Returns Ok even when no lambda is registered; an exception thrown by the lambda is
            // not caught here and reaches the caller.
            return ExecutionState.Ok();
        }

        /// <summary>
        /// Cancel this command
        /// </summary>
        public void Cancel()
        {
            // Not needed explicitly
            //
            // We NEED this class to exist because we use it
            // to determine the command to be cancelled
            // through the IAbortableCommand behavior.
        }

   
    }
}
