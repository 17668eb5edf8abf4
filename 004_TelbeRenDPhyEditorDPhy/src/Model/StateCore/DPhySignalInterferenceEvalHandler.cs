/*
 * Keeps the "Signal Interference" settings editable only while their Enabled flag is on.
 * Initialize checks its three arguments and attaches to the Enabled property. It then looks up six
 * related properties: Lane, LanePair, Mode, InterferenceType, Amplitude and Frequency. Go reads
 * the current Enabled value and applies it as the editable state of all six. Initialize must run
 * before Go, because Go reads the stored property elements.
 */
namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    using System;
    using System.Xml.Linq;

    using Agilent.SeriesM80XX.Api.Errors;
    using Agilent.SeriesM80XX.Api.InstrumentState;

    /// <summary>
    /// Implementation of the IGroupHandlerBehaviorProvider interface. 
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhySignalInterferenceEvalHandler
        : IGroupHandlerBehaviorProvider
            <IDependencyResolver>
    {
        /// <summary>
        /// Resolver used both to look up the property elements and, later, to read and change them.
        /// </summary>
        protected IDependencyResolver m_Handler;
        /// <summary>
        /// The Enabled property, the only one this handler attaches to; its value drives the other
        /// six.
        /// </summary>
        private XElement m_XInterferenceEnabled;
        private XElement m_XLaneInterference;
        private XElement m_XLanePairInterference;
        private XElement m_XModeInterference;
        private XElement m_XInterferenceType;
        private XElement m_XInterferenceAmplitude;
        private XElement m_XInterferenceFrequency;

        /// <summary>
        /// Initialize the signal interference evaluation handler.
        /// </summary>
        /// <param name="containingHandler">Containing handler</param>
        /// <param name="definingElement">Handler's XML element</param>
        /// <param name="xmlNamespace">XML namespace</param>
        /// <returns>Execution state</returns>
        public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState result = ExecutionState.Ok();

            // All three arguments must be non-null, or Initialize throws ArgumentNullException
            // before storing anything.
            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            if (definingElement == null)
            {
                throw new ArgumentNullException("definingElement");
            }

            if (xmlNamespace == null)
            {
                throw new ArgumentNullException("xmlNamespace");
            }

            this.m_Handler = containingHandler;
            // Enabled is obtained with AttachToProperty, while the six dependents below are only
            // fetched with GetProperty.
            this.m_XInterferenceEnabled =
                this.m_Handler.AttachToProperty(this.m_Handler.Location, "Signal Interference", "Enabled");
            this.m_XLaneInterference = m_Handler.GetProperty(this.m_Handler.Location, "Signal Interference", "Lane");
            this.m_XLanePairInterference = m_Handler.GetProperty(this.m_Handler.Location, "Signal Interference", "LanePair");
            this.m_XModeInterference = m_Handler.GetProperty(this.m_Handler.Location, "Signal Interference", "Mode");
            this.m_XInterferenceType = m_Handler.GetProperty(this.m_Handler.Location, "Signal Interference", "InterferenceType");
            this.m_XInterferenceAmplitude = m_Handler.GetProperty(this.m_Handler.Location, "Signal Interference", "Amplitude");
            this.m_XInterferenceFrequency = m_Handler.GetProperty(this.m_Handler.Location, "Signal Interference", "Frequency");

            return result;
        }
         

        /// <summary>
        /// Executes the signal interference evaluation handler
        /// </summary>
        /// <returns>Execution state</returns>
        public IExecutionState Go()
        {
            IExecutionState result = ExecutionState.Ok();

            // Every call recomputes all six editable flags from scratch, so repeated calls give
            // the same result.
            this.UpdatePropertiesEditableState();

            return result;
        }

        private void UpdatePropertiesEditableState()
        {
            // The stored value is unboxed straight to bool. A non-bool value throws
            // InvalidCastException, and a null one throws NullReferenceException.
            var interferenceEnabled = (bool)this.m_Handler.GetPropertyValue(this.m_XInterferenceEnabled);

            // Each dependent takes the Enabled value as its editable flag. For example, Enabled
            // false makes all six non-editable, and true makes them editable again.
            this.m_Handler.SetEditable(this.m_XLaneInterference, interferenceEnabled);
            this.m_Handler.SetEditable(this.m_XLanePairInterference, interferenceEnabled);
            this.m_Handler.SetEditable(this.m_XModeInterference, interferenceEnabled);
            this.m_Handler.SetEditable(m_XInterferenceType, interferenceEnabled);
            this.m_Handler.SetEditable(m_XInterferenceAmplitude, interferenceEnabled);
            this.m_Handler.SetEditable(m_XInterferenceFrequency, interferenceEnabled);
        }
    }
}
