namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    using Agilent.SeriesM80XX.Api.ApplicationPlugins;
    using Agilent.SeriesM80XX.Api.Errors;
    using Agilent.SeriesM80XX.Api.InstrumentState;

    using TelbeRen.DPhyEditor.Utilities;
    using TelbeRen.DPhyEditor.Properties;

    /// <summary>
    /// Implementation of the restart ISC sequence command.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyIscRestartSequenceCommand
        : CustomCommandBase, IOverlappedCommand, IDisposable
    {
        /// <summary>
        /// Reference to the Dpi module abstraction layer
        /// </summary>
        private DPhyModuleAbstractionLayer m_Mal;

        /// <summary>
        /// Reference to the handler containing this behavior provider
        /// </summary>
        private ICommandActionHandler m_Handler;

        /// <summary>
        /// Reference indicating whether this class is disposed or not
        /// </summary>
        private bool m_Disposed;

        /// <summary>
        /// Get the command status
        /// </summary>
        public OverlappedCommandState Status
        {
            get
            {
                // Always reports Executing, whatever the restart did; the outcome is carried by
                // the state returned from Go instead.
                return OverlappedCommandState.Running;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DPhyIscRestartSequenceCommand(ICommandActionHandler containingHandler)
        {
            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            this.m_Handler = containingHandler;
            // The as-cast yields null when the layer is not a DPhyModuleAbstractionLayer, and Go
            // then fails with a NullReferenceException on its first access.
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

            // Changes the culture of the whole calling thread, not only this command, so later
            // formatting on the same thread is invariant too.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // With no instrument connected nothing is stopped or started, and only the
            // not-connected error is reported.
            if (this.m_Mal.PluginModel.IsConnected)
            {
                try
                {
                    // Restart the AWG
                    this.m_Mal.DPhyFrameGenerator.Stop();
                    // Stop comes before Start so the output sequence begins again from its start
                    // rather than being started on top of a running one.
                    this.m_Mal.DPhyFrameGenerator.Start();

                    // This will only have an effect when the modes are interleaving
                    this.m_Mal.PluginModel.AreAwgsRunning = true;

                    // Restart sequence with trigger, i.e. set the WasTriggerSent to false. The trigger will take place 
                    // when the measurements are made, i.e. when the Single cycle is made or RUN soft key is pressed again. 
                    if (this.m_Mal.PluginModel.IsSequenceAppliedWithTrigger)
                    {
                        // Clearing the flag defers the trigger until the next measurement; when
                        // the sequence is applied without a trigger the flag is left untouched.
                        this.m_Mal.PluginModel.WasTriggerSent = false;
                    }

                }
                catch (Exception ex)
                {
                    // Any exception from the restart is turned into an error entry, so the caller
                    // sees a failed state instead of an exception.
                    StringBuilder exceptionMessage = new StringBuilder();
                    exceptionMessage.AppendLine(Resources.RestartSequenceCommandExceptionMessage);
                    exceptionMessage.AppendLine(ex.Message);

                    result.Append(-233, 58034,
                        exceptionMessage.ToString());
                }
            }

            else
            {
                StringBuilder exceptionMessage = new StringBuilder();
                exceptionMessage.AppendLine(Resources.NotConnectedExceptionMessage);

                result.Append(-241, 58080,
                exceptionMessage.ToString());
            }

            return result;
        }

        /// <summary>
        /// Cancel this command
        /// </summary>
        public void Cancel()
        {
            // Nothing to cancel explicitly
        }

        /// <summary>
        /// Implement IDisposable
        /// </summary>
        public void Dispose()
        {
            // The flag makes repeated Dispose calls harmless; only the first one suppresses
            // finalization.
            lock (this)
            {
                if (!this.m_Disposed)
                {
                    this.m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }
    }
}
