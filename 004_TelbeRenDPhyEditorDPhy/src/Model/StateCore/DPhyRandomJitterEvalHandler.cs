/*
 * Ties whether the random-jitter lane and standard-deviation settings can be edited to the
 * random-jitter enable flag. Initialize looks up the three Jitter-group property elements once. Go
 * then rechecks the flag on each run and copies its value into the editability of the other two
 * settings.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyRandomJitterEvalHandler
        : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        /// <summary>
        /// Resolver stored by Initialize; Go uses it for every lookup, so Go must not run before
        /// Initialize has succeeded.
        /// </summary>
        private IDependencyResolver m_Handler;
        private XElement m_XRjEnabled;
        private XElement m_XRjLane;
        private XElement m_XRjAmplitude;

        public IExecutionState Initialize(IDependencyResolver containingHandler,
                                          XElement definingElement, 
                                          XNamespace xmlNamespace)
        {
            IExecutionState es = ExecutionState.Ok();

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
            // Initialize rejects any null argument with ArgumentNullException before storing
            // anything; definingElement and xmlNamespace are only checked, never read.
            m_Handler = containingHandler;

            // All three elements come from the Jitter group at the resolver's own location; the
            // enable flag is the one fetched with AttachToProperty.
            m_XRjEnabled = m_Handler.AttachToProperty(m_Handler.Location, "Jitter", "RandomJitterEnabled");
            m_XRjLane = m_Handler.GetProperty(m_Handler.Location, "Jitter", "RandomJitterLane");
            m_XRjAmplitude = m_Handler.GetProperty(m_Handler.Location, "Jitter","RandomJitterStdDev");
            
            return (es);
        }


        public IExecutionState Go()
        {
            IExecutionState es = ExecutionState.Ok();

            bool prjc = m_Handler.IsPropertyChanged(m_XRjEnabled);
            m_Handler.IsPropertyChanged(m_XRjLane);

            // Editability changes only when the enable flag reports a change; otherwise lane and
            // amplitude keep their current editable state.
            if (prjc)
            {
                bool isEnabled = m_Handler.GetPropertyValue(m_XRjEnabled);
                m_Handler.SetEditable(m_XRjLane, isEnabled);
                m_Handler.SetEditable(m_XRjAmplitude, isEnabled);
            }
            return (es);
        }
    }
}
