using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using System;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Xml = System.Xml;
using Res = TelbeRen.DPhyEditor.Properties.Resources;
using System.Threading;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyIscStartCommand : CustomCommandBase, IOverlappedCommand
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
        /// Holds the System.Start XML element.
        /// </summary>
        private XElement m_XElementStart;

        /// <summary>
        /// Flag indicating whether the object is deallocated or not.
        /// </summary>
        private bool m_Disposed = false;

        #endregion Private Properties

        #region Properties

        /// <summary>
        /// Always return OverlappedCommandState.Complete because the Start command is a non-overlapped command.
        /// </summary>
        public OverlappedCommandState Status
        {
            // The start completes within Go, so the command reports Done straight away.
            get { return OverlappedCommandState.Complete; }
        }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Constructs an instance of this class.
        /// </summary>
        /// <param name="containingHandler">Value of the containing handler.</param>
        public DPhyIscStartCommand(ICommandActionHandler containingHandler)
        {
            if (containingHandler == null)
            {
                throw new System.ArgumentNullException("containingHandler");
            }
            m_Handler = containingHandler;

            //get the instrument
            m_Mal = ((IGroupHandler)m_Handler).GetModuleAbstractionLayerData(((IHandlerIdentity)m_Handler).Location) as DPhyModuleAbstractionLayer;
            // The command is attached to System.Start once, when it is constructed.
            m_XElementStart = ((IGroupHandler)m_Handler).AttachToProperty(((IHandlerIdentity)m_Handler).Location, "System", "Start");
        }

        #endregion Constructors

        #region Methods
        
        private Mutex m_Lock = new Mutex();

		/// <summary>
		/// Perform the operations of the Start command.
		/// </summary>
		/// <returns>The return state.</returns>
		public override IExecutionState Go()
        {
            IExecutionState executionState = ExecutionState.Ok();
						
			//Ensure this thread handles daotes correctly
			System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			try
			{

				// Start does nothing unless a sequence has been applied, and Go still returns Ok
				// in that case.
				if (m_Mal.PluginModel.IsSequenceApplied)
				{
					m_Mal.DPhyFrameGenerator.Start();

					// The running flag is set only after Start returns without throwing.
					m_Mal.PluginModel.AreAwgsRunning = true;

					if (m_Mal.PluginModel.IsSequenceAppliedWithTrigger)
					{
						// With a trigger-based sequence, a fresh start clears the record of a sent
						// trigger so the trigger can be sent again.
						m_Mal.PluginModel.WasTriggerSent = false;
					}
					
				}

			}
			catch (System.Exception ex)
			{
				StringBuilder startCommandErrorMessage = new StringBuilder();
				startCommandErrorMessage.AppendLine(Res.StartCommandExceptionMessage);
				startCommandErrorMessage.AppendLine(ex.Message);
				// Start failures use the same code pair as Stop; only the message text differs.
				executionState.Append(-233, 58034, startCommandErrorMessage.ToString());
			}
			return executionState;
           
        }

        /// <summary>
        /// Called to cancel the System.Start SCPI command.
        /// </summary>
        public void Cancel()
        {
        }

        #endregion Methods

        #region IDisposable Implementation

        /// <summary>
        ///  Dispose of the DPhySystemStartCommand Command object.    
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (!m_Disposed)
                {
                    m_Disposed = true;
                    // Repeated Dispose calls are harmless, because the flag is checked under the
                    // lock.
                    GC.SuppressFinalize(this);
                }
            }
        }

        #endregion IDisposable Implementation
    }
}
