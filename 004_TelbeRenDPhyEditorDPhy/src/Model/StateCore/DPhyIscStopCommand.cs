using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using System;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Xml = System.Xml;
using Res = TelbeRen.DPhyEditor.Properties.Resources;
using Agilent.SeriesM80XX.Api;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyIscStopCommand : CustomCommandBase, IOverlappedCommand, IDisposable
    {
        #region Private Properties

        /// <summary>
        /// Holds a reference to the module abstraction layer of this module.
        /// </summary>
        private DPhyModuleAbstractionLayer m_Mal = null;

        /// <summary>
        /// Holds the command handler for this command.
        /// </summary>
        private ICommandActionHandler m_Handler = null;

        /// <summary>
        /// Holds the System.Stop XML element.
        /// </summary>
        private XElement m_XElementStop;

        /// <summary>
        /// Flag indicating whether the object is deallocated or not.
        /// </summary>
        private bool m_Disposed = false;

        #endregion Private Properties

        #region Properties

        /// <summary>
        /// Always return OverlappedCommandState.Complete because the Stop command is a non-overlapped command.
        /// </summary>
        public OverlappedCommandState Status
        {
            // Done is reported at once because the stop finishes inside Go, so the framework never
            // waits on this command.
            get { return OverlappedCommandState.Complete; }
        }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Constructs an instance of this class.
        /// </summary>
        /// <param name="containingHandler">Value of the containing handler.</param>
        public DPhyIscStopCommand(ICommandActionHandler containingHandler)
        {
            if (containingHandler == null)
            {
                // The handler is cast to IGroupHandler and IHandlerIdentity next, so a null must
                // fail here first.
                throw new System.ArgumentNullException("containingHandler");
            }
            m_Handler = containingHandler;

            //get the instrument
            m_Mal = ((IGroupHandler)m_Handler).GetModuleAbstractionLayerData(((IHandlerIdentity)m_Handler).Location) as DPhyModuleAbstractionLayer;
            // Attaching to System.Stop ties this command to that property at construction time.
            m_XElementStop = ((IGroupHandler)m_Handler).AttachToProperty(((IHandlerIdentity)m_Handler).Location, "System", "Stop");
        }

        #endregion Constructors

        #region Methods
        
        /// <summary>
        /// Perform the operations of the Stop command.
        /// </summary>
        /// <returns>The return state.</returns>
        public override IExecutionState Go()
        {
            IExecutionState executionState = ExecutionState.Ok();

			//Ensure this thread handles daotes correctly
			System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

			// Any failure from the generator or the model is caught and turned into an error
			// state, so Go never throws to the framework.
			try
			{
				//stop the running frame
                m_Mal.DPhyFrameGenerator.Stop();
				// The running flag is cleared only after Stop returns; if Stop throws, the flag
				// keeps its old value.
				m_Mal.PluginModel.AreAwgsRunning = false;

            }
			catch (System.Exception ex)
            {
                StringBuilder stopCommandErrorMessage = new StringBuilder();
                stopCommandErrorMessage.AppendLine(Res.StopCommandExceptionMessage);
                stopCommandErrorMessage.AppendLine(ex.Message);
                // The resource text and the exception message each go on their own line, so the
                // error state carries both.
                executionState.Append(-233, 58034, stopCommandErrorMessage.ToString());
            }
            return executionState;

        }

        /// <summary>
        /// Called to cancel the System.Stop SCPI command.
        /// </summary>
        public void Cancel()
        {
        }

        #endregion Methods

        #region IDisposable Implementation

        /// <summary>
        ///  Dispose of the DPhySystemStopCommand Command object.    
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (!m_Disposed)
                {
                    m_Disposed = true;
                    // Only the flag is set here; the finalizer is suppressed on the first call,
                    // and later calls do nothing.
                    GC.SuppressFinalize(this);
                }
            }
        }

        #endregion IDisposable Implementation
    }
}
