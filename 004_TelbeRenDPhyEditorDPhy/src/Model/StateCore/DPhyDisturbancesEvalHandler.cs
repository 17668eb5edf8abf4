using System;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    /// <summary>
    /// Handler for disturbance settings
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DPhyDisturbancesEvalHandler: IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        private DPhyModuleAbstractionLayer m_Mal = null;

        private XElement m_XESpikeMode = null;
        private XElement m_XESpikeArea = null;
        private XElement m_XLogic1InputVoltage = null;
        private XElement m_XLogic0InputVoltage = null;

        private XElement m_XHsDisturbanceEnabled = null;
        private XElement m_XHsDisturbedLane = null;
        private XElement m_XHsDisturbanceInitPattern = null;
        private XElement m_XHsDisturbanceExitPattern = null;

        protected IDependencyResolver Handler { get; private set; }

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

            // ESpike Properties
            m_XESpikeMode = this.Handler.AttachToProperty(this.Handler.Location, "Disturbances", "ESpikeMode");
            m_XESpikeArea = this.Handler.AttachToProperty(this.Handler.Location, "Disturbances", "ESpikeArea");
            m_XLogic1InputVoltage = this.Handler.AttachToProperty(this.Handler.Location, "Disturbances", "Logic1InputVoltage");
            m_XLogic0InputVoltage = this.Handler.AttachToProperty(this.Handler.Location, "Disturbances", "Logic0InputVoltage");

            // HS Disturbances
            m_XHsDisturbanceEnabled = this.Handler.AttachToProperty(this.Handler.Location, "Disturbances", "HsDisturbanceEnabled");
            m_XHsDisturbedLane = this.Handler.AttachToProperty(this.Handler.Location, "Disturbances", "HsDisturbedLane");
            m_XHsDisturbanceInitPattern = this.Handler.AttachToProperty(this.Handler.Location, "Disturbances", "HsDisturbanceInitPattern");
            m_XHsDisturbanceExitPattern = this.Handler.AttachToProperty(this.Handler.Location, "Disturbances", "HsDisturbanceExitPattern");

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

            try
            {
                // Each flag is true only when that property changed in this transaction, so
                // unchanged settings keep their current editable state and stored value.
                bool eSpikeModeChanged = this.Handler.IsPropertyChanged(m_XESpikeMode);

                bool hsDisturbanceEnabled = this.Handler.IsPropertyChanged(m_XHsDisturbanceEnabled);
                bool hsDisturbanceInitPattern = this.Handler.IsPropertyChanged(m_XHsDisturbanceInitPattern);
                bool hsDisturbanceExitPattern = this.Handler.IsPropertyChanged(m_XHsDisturbanceExitPattern);

                // ESpike
                if (eSpikeModeChanged)
                {
                    ESpikeMode eSpikeMode = (ESpikeMode)this.Handler.GetPropertyValue(m_XESpikeMode);

                    // The ESpike and Area settings should only be editable when Espike is turned on
                    this.Handler.SetEditable(m_XESpikeArea, (eSpikeMode != ESpikeMode.OFF));
                    // All three ESpike settings share one condition, so every mode other than OFF
                    // unlocks them together.
                    this.Handler.SetEditable(m_XLogic1InputVoltage, (eSpikeMode != ESpikeMode.OFF));
                    this.Handler.SetEditable(m_XLogic0InputVoltage, (eSpikeMode != ESpikeMode.OFF));
                }

                // Disturbances
                if (hsDisturbanceEnabled)
                {
                    // The new value is read only when the enabled flag changed; the cast assumes
                    // the property stores a bool.
                    bool val = (bool)this.Handler.GetPropertyValue(m_XHsDisturbanceEnabled);
 
                    // The Disturbance settings should only be editable when the disturbance is turned on
                    this.Handler.SetEditable(m_XHsDisturbedLane, val);
                    this.Handler.SetEditable(m_XHsDisturbanceInitPattern, val);
                    this.Handler.SetEditable(m_XHsDisturbanceExitPattern, val);
                }

                // Disturbance values check!
                if (hsDisturbanceInitPattern)
                {
                    // The cast assumes the property stores a string, and a null value would throw
                    // inside CheckIfValidPattern and be reported through the catch below.
                    string pattern = (string)this.Handler.GetPropertyValue(m_XHsDisturbanceInitPattern);
                    if (!this.CheckIfValidPattern(pattern))
                    {
                        // An invalid pattern is replaced by the last accepted value before the
                        // error is raised, so the stored pattern stays binary.
                        string val = (string)this.Handler.GetPropertyLastValue(m_XHsDisturbanceInitPattern);
                        this.Handler.SetPropertyValue(m_XHsDisturbanceInitPattern, val);
                        // The restored value is marked pending so it is handled again as a change
                        // rather than left as the bad input.
                        this.Handler.MakePropertyPending(m_XHsDisturbanceInitPattern);
                        // Throwing ends Go here, so if the Init pattern fails, the Exit pattern is
                        // not checked in this pass.
                        throw new Exception("The Init disturbance pattern is not valid. Please use binary format (e.g. 010101, 010111).");
                    }
                }
                // This check runs only if the Init pattern passed or did not change.
                if (hsDisturbanceExitPattern)
                {
                    string pattern = (string)this.Handler.GetPropertyValue(m_XHsDisturbanceExitPattern);
                    if (!this.CheckIfValidPattern(pattern))
                    {
                        string val = (string)this.Handler.GetPropertyLastValue(m_XHsDisturbanceExitPattern);
                        this.Handler.SetPropertyValue(m_XHsDisturbanceExitPattern, val);
                        this.Handler.MakePropertyPending(m_XHsDisturbanceExitPattern);
                        throw new Exception("The Exit disturbance pattern is not valid. Please use binary format (e.g. 010101, 010111).");
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure in Go, including the pattern errors thrown above, becomes an error
                // entry in the returned state instead of an exception.
                StringBuilder errorMessage = new StringBuilder();
                errorMessage.AppendLine("Failed to set the disturbances!");
                errorMessage.AppendLine(e.Message);
                // Set up general error return structure
                executionState.Append(-233, 58034, errorMessage.ToString());
            }

            return executionState;
        }

        /// <summary>
        /// Checks if the pattern has the correct format (0 and 1 chars only)
        /// </summary>
        /// <param name="pattern">string to be checked</param>
        /// <returns>true if string contains only 0 && 1  -  false otherwise</returns>
        private bool CheckIfValidPattern(string pattern)
        {
            // An empty pattern has no characters to reject and counts as valid.
            bool isValid = true;
            for (int index = 0; index < pattern.Length; index++)
            {
                // Only the ASCII characters '0' and '1' pass; spaces, separators and other digits
                // all fail.
                if ((pattern[index] != '0') && (pattern[index] != '1'))
                {
                    isValid = false;
                    break;
                }
            }
            return isValid;
        }

    }
}
