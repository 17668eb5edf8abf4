/*
 * Makes the sinusoidal-jitter lane, amplitude and frequency settings editable or read-only
 * according to the sinusoidal-jitter enable flag. Initialize resolves the four Jitter-group
 * property elements through the containing resolver and keeps them. Go relies on those stored
 * elements, so it needs Initialize to have run first. On each run Go checks whether the enable
 * flag has changed and, if so, sets the three dependent settings to match the flag.
 */
using System;
using System.Reflection;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhySinusoidalJitterEvalHandler
        : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        /// <summary>
        /// Set once in Initialize and used by Go for change detection, value reads and editability
        /// updates.
        /// </summary>
        protected IDependencyResolver m_Handler;
        private XElement m_XSjEnabled;
        private XElement m_XSjLane;
        private XElement m_XSjAmplitude;
        private XElement m_XSjFrequency;

        public IExecutionState Initialize(IDependencyResolver containingHandler,
                                          XElement definingElement, 
                                          XNamespace xmlNamespace)
        {
            IExecutionState es = ExecutionState.Ok();

            // A null argument throws ArgumentNullException and leaves the fields unset;
            // definingElement and xmlNamespace are validated but not otherwise used.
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
            m_Handler = containingHandler;

            // Only the enable flag is obtained with AttachToProperty; the lane, amplitude and
            // frequency elements are plain GetProperty lookups in the same Jitter group.
            m_XSjEnabled = m_Handler.AttachToProperty(m_Handler.Location, "Jitter", "SinusoidalJitterEnabled");
            m_XSjLane = m_Handler.GetProperty(m_Handler.Location, "Jitter", "SinusoidalJitterLane");
            m_XSjAmplitude = m_Handler.GetProperty(m_Handler.Location, "Jitter", "SinusoidalJitterAmplitude");
            m_XSjFrequency = m_Handler.GetProperty(m_Handler.Location, "Jitter", "SinusoidalJitterFrequency");
            
            return (es);
        }


        public IExecutionState Go()
        {
            IExecutionState es = ExecutionState.Ok();

            bool psjc = m_Handler.IsPropertyChanged(m_XSjEnabled);
            m_Handler.IsPropertyChanged(m_XSjLane);

            // If the flag has not changed, the three settings keep whatever editability they had,
            // so a state set earlier elsewhere is not overwritten.
            if (psjc)
            {
                // One flag value drives all three settings, so they are always made editable or
                // locked together.
                bool isEnabled = m_Handler.GetPropertyValue(m_XSjEnabled);
                m_Handler.SetEditable(m_XSjLane, isEnabled);
                m_Handler.SetEditable(m_XSjAmplitude, isEnabled);
                m_Handler.SetEditable(m_XSjFrequency, isEnabled);
            }
            return (es);
        }
    }
}
