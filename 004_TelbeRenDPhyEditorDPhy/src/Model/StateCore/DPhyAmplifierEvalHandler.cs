using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    /// <summary>
    /// Handler for the AWG amplifier settings
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyAmplifierEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        private DPhyModuleAbstractionLayer m_Mal = null;
        private XElement m_XAmplifierSettings = null;

        /// <summary>
        /// IGroupHandler associated with this behavior provider
        /// </summary>
        protected IDependencyResolver Handler { get; private set; }

        #region IGroupHandlerBehaviorProvider implementation

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="containingHandler">The group handler instance requesting the behavior provider.</param>
        /// <param name="definingElement">The element that defines the behavior provider class.</param>
        /// <param name="xmlNamespace">The XML namespace for the behavior provider class.</param>
        /// <returns>A successful execution state instance.</returns>
        /// <exception cref="System.ArgumentNullException">containingHandler, definingElement or xmlNamespace is null.</exception>
        public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState executionState = ExecutionState.Ok();

            // Parameter check
            if (null == containingHandler) { throw new ArgumentNullException("containingHandler"); }
            if (null == definingElement) { throw new ArgumentNullException("definingElement"); }
            if (null == xmlNamespace) { throw new ArgumentNullException("xmlNamespace"); }

            // Set base class properties
            this.Handler = containingHandler;

            // Setup the m_Mal field
            m_Mal = this.Handler.GetModuleAbstractionLayerData(this.Handler.Location) as DPhyModuleAbstractionLayer;

            // StateCore properties to attach to
            m_XAmplifierSettings = this.Handler.AttachToProperty(this.Handler.Location, "AWG Setup", "AmplifierSettings");

            return executionState;
        }

        /// <summary>
        /// Evaluate handle processing
        /// </summary>
        /// <returns>
        /// A <see cref="IExecutionState"/> instance.
        /// </returns>
        /// <exception>
        /// <para>
        /// Errors are returned in the IExecutionState instance.
        /// </para>
        /// </exception>
        public IExecutionState Go()
        {
            IExecutionState executionState = ExecutionState.Ok();
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            try
            {
                // Setup up amplifier levels
                if (this.Handler.ExecutionMode != Agilent.SeriesM80XX.Api.Enums.StateCoreTransactionMode.TransactionValidation)
                {
                    // Levels are sent only outside validation transactions; a validation run never
                    // touches the hardware, even when disconnected.
                    if (m_Mal.PluginModel.IsConnected)
                    {
                        // A null or empty setting sends nothing and is not an error.
                        string value = (string)this.Handler.GetPropertyValue(m_XAmplifierSettings);

                        if (!String.IsNullOrEmpty(value))
                        {
                            // The expected form is "module;common;diff", for example "1;0.2;0.4"
                            // giving module 1, common mode 0.2 and differential 0.4.
                            string[] amplifierSettings = value.Split(';');

                            // Extra or missing separators are rejected before any parsing, so
                            // "1;0.2" fails with no output change.
                            if (amplifierSettings.Length != 3)
                                throw new Exception("Invalid number of elements in the settings list!");

                            // Non-numeric parts throw FormatException here, which becomes an error
                            // entry like the other failures.
                            int awgModuleId = Convert.ToInt32(amplifierSettings[0]);
                            double commonMode = Convert.ToDouble(amplifierSettings[1]);
                            double diffMode = Convert.ToDouble(amplifierSettings[2]);

                            m_Mal.DPhyFrameGenerator.SetAwgOutputLevels(awgModuleId, commonMode, diffMode);
                        }
                    }
                    else
                    {
                        throw new Exception("The system is disconnected!");
                    }
                }
            }
            catch (Exception e)
            {
                StringBuilder errorMessage = new StringBuilder();
                errorMessage.AppendLine("Failed to set the AWG amplifier levels!");
                // The reason is added on the same line after a space, not on a new line as in the
                // disturbance handler.
                errorMessage.AppendFormat(" {0}", e.Message);
                // Set up general error return structure
                executionState.Append(-233, 58034, errorMessage.ToString());
            }

            return executionState;
        }
        #endregion

    }
}
