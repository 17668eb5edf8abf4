using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    /// <summary>
    /// Handler for setting the properties editable state
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyPropertiesEnabledEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        /// <summary>
        /// Read access for the state core properties
        /// </summary>
        private XElement m_XPropertiesEditable = null;

        /// <summary>
        /// List with all the properties that lock the GUI
        /// </summary>
        private IList<XElement> m_Properties = null;

        /// <summary>
        /// Local copy of the Group Handler
        /// </summary>
        private IDependencyResolver m_Handler = null;

        #region Public Methods

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="containingHandler">The group handler instance requesting the behavior provider.</param>
        /// <param name="definingElement">The element that defines the behavior provider class.</param>
        /// <param name="xmlNamespace">The XML namespace for the behavior provider class.</param>
        /// <returns>A successful execution state instance.</returns>
        /// <exception cref = "System.ArgumentNullException" >containingHandler, definingElement or xmlNamespace is null.</exception >
        public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState executionState = ExecutionState.Ok();

            // Parameter check
            if (containingHandler == null) throw new ArgumentNullException("containingHandler");
            if (definingElement == null) throw new ArgumentNullException("definingElement");
            if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

            m_Handler = containingHandler;

            // Attach to property
            m_XPropertiesEditable = m_Handler.AttachToProperty("DPHY1.Link", "Acquisition Parameters", "PropertiesEditable");

            // Get all the "DPHY1" Properties
            m_Properties = m_Handler.GetMultipleProperties("DPHY1.*", null, null);

            // Remove the Groups properties that you don't want to lock
            m_Properties.Remove(m_XPropertiesEditable);

            return executionState;
        }

        /// <summary>
        /// Evaluate handle processing
        /// </summary>
        /// <returns>
        /// A <see cref="IExecutionState"/> instance.
        /// </returns>
        public IExecutionState Go()
        {
            IExecutionState executionState = ExecutionState.Ok();

            // If the setting has changed
            bool changedState = m_Handler.IsPropertyChanged(m_XPropertiesEditable);

            // Read-only flags are touched only when the switch changed, so per-property editable
            // rules applied elsewhere remain in force until then.
            if(changedState)
            {
                // Get the change
                bool currentState = (bool)m_Handler.GetPropertyValue(m_XPropertiesEditable);

                // Set the editable state
                SetPropertiesEnabledState(currentState);
            }

            return executionState;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the state of all the GUI properties
        /// </summary>
        /// <param name="state">true to make the properties editable, false to make them read only</param>
        private void SetPropertiesEnabledState(bool state)
        {
            // Need to invert the state to set read only to this or that for properties editable
            state = !state;

            // Go thru all properties
            foreach (XElement element in m_Properties)
            {
                // Every listed property gets the same flag, so unlocking clears read-only on all
                // DPHY1 properties at once.
                m_Handler.SetReadOnly(element, state);
            }
        }

        #endregion
    }
}
