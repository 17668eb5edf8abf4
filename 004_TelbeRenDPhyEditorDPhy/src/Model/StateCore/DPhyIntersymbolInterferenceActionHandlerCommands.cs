using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyOpenDialogIsiFileCommand
     : BaseClass, IGroupHandlerBehaviorProvider<ICommandActionHandler>, IAbortableCommandActionBehavior
    {
        #region Members

        private ICommandActionHandler m_Handler;
        private DPhyIscOpenDialogIsiFileCommand m_IscOpenDialogIsiFileCommand;

        #endregion

        /// <summary>
        /// Gets the command to abort.
        /// </summary>
        /// <value>The command to abort.</value>
        public Type CancelType
        {
            get { return m_IscOpenDialogIsiFileCommand.GetType(); }
        }

        /// <summary>
        ///   Initializes the behavior instance using the element specified in the xml instrument (*.iss) file
        /// </summary>
        /// <param name="containingHandler"> Handler object that contains the behavior object to be initialized. </param>
        /// <param name="definingElement"> The behavior instance's element. </param>
        /// <param name="xmlNamespace"> An XNamespace object representing the namespace of the element. </param>
        /// <returns> ExecutionState. </returns>
        public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement,
                                          XNamespace xmlNamespace)
        {
            IExecutionState retVal = ExecutionState.Ok();

            if (containingHandler == null)
            {
                throw (new ArgumentNullException("containingHandler"));
            }

            m_Handler = containingHandler;


            m_IscOpenDialogIsiFileCommand = new DPhyIscOpenDialogIsiFileCommand(containingHandler);

            // Ties this behavior to the IsiSParameterFilePath property, so changing that property
            // runs Go and opens the dialog.
            m_Handler.AttachToProperty(m_Handler.Location, "Intersymbol Interference", "IsiSParameterFilePath");

            return retVal;
        }

        /// <summary>
        ///   Performs the behavior.
        /// </summary>
        /// <returns> ExecutionState. </returns>
        public IExecutionState Go()
        {
            IExecutionState retVal = ExecutionState.Ok();

            if (m_IscOpenDialogIsiFileCommand != null)
            {
                retVal.Append(m_Handler.ExecuteCommand(m_IscOpenDialogIsiFileCommand));
            }

            return retVal;
        }

        /// <summary>
        ///   Cancels the current command.
        /// </summary>
        public void Cancel()
        {
            
        }

        /// <summary>
        ///   Dispose.
        /// </summary>
        protected override void Dispose(bool disposeManagedResources)
        {
            if (disposeManagedResources)
            {
                if (m_IscOpenDialogIsiFileCommand != null)
                {
                    m_IscOpenDialogIsiFileCommand.Dispose();
                }
            }

            base.Dispose(disposeManagedResources);
        }
    }

    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyIscOpenDialogIsiFileCommand : CustomCommandBase, IOverlappedCommand
    {
        #region Members

        private DPhyModuleAbstractionLayer m_Mal;
        private ICommandActionHandler m_Handler;

        private bool m_Disposed;

        #endregion

        public OverlappedCommandState Status
        {
            get { return OverlappedCommandState.Complete; }
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="DPhyIscOpenDialogIsiFileCommand" /> class.
        /// </summary>
        /// <param name="containingHandler"> Handler object that contains the behavior object to be initialized. </param>
        public DPhyIscOpenDialogIsiFileCommand(ICommandActionHandler containingHandler)
        {
            if (containingHandler == null)
            {
                throw (new ArgumentNullException("containingHandler"));
            }

            m_Handler = containingHandler;

            m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;
        }

        /// <summary>
        ///   Performs the command.
        /// </summary>
        /// <returns> ExecutionState. </returns>
        public override IExecutionState Go()
        {
            IExecutionState retVal = ExecutionState.Ok();

            // Sets invariant culture on the calling thread, and the setting remains after the call
            // returns.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // This blocks until the dialog returns. Any exception, including one caused by a
                // null m_Mal, becomes an error state instead of propagating.
                m_Mal.PluginModel.OpenIsiFileDialog();
            }

            catch (Exception ex)
            {
                var tmpStrBuilder = new StringBuilder();
                tmpStrBuilder.AppendLine("Failed to open the ISI dialog!");
                tmpStrBuilder.AppendLine(ex.Message);

                // This shares its error codes with the calibration commands; only the message text
                // tells them apart.
                retVal.Append(-233, 58034, tmpStrBuilder.ToString());
            }

            return retVal;
        }

        /// <summary>
        ///   Cancels the current command.
        /// </summary>
        public void Cancel()
        {
        }

        /// <summary>
        /// Performs application-defined tasks associated with disposing or freeing resources.
        /// </summary>
        public void Dispose()
        {
            // The flag only makes repeated calls a no-op; no resources are released.
            lock (this)
            {
                if (!m_Disposed)
                {
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }
    }
}
