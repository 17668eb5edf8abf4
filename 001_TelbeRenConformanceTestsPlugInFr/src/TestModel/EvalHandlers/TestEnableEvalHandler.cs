/*
 * Switches properties at the handler's location between editable and read-only, following the
 * value of the "PropertiesEditable" property. Initialize must run before Go: it attaches to every
 * property at the location, then to the switch, and takes the switch out of the list. Go reads the
 * switch and applies its value to the listed properties, recording in m_Locked the ones it made
 * read-only.
 */
namespace TelbeRen.ConformanceTestsPlugInFramework.TestModel.EvalHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml.Linq;

    using Agilent.SeriesM80XX.Api.Errors;
    using Agilent.SeriesM80XX.Api.InstrumentState;

    [Obfuscation(Feature = "renaming", Exclude = true)]
    public class TestEnableEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        private IDependencyResolver m_Handler;
        private IList<XElement> m_Properties;
        private XElement m_Editable;
        /// <summary>
        /// Properties this handler made read-only, so a later enable restores only these.
        /// </summary>
        private readonly HashSet<XElement> m_Locked = new HashSet<XElement>();

        public IExecutionState Initialize(
          IDependencyResolver containingHandler,
          XElement definingElement,
          XNamespace xmlNamespace)
        {
            var state = ExecutionState.Ok();

            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            // Store a reference to the IHandler instance that implements the evaluation handler:
            m_Handler = containingHandler;

            m_Properties = m_Handler.AttachToMultipleProperties(m_Handler.Location, ".*", ".*");

            m_Editable = m_Handler.AttachToProperty(
                m_Handler.Location,
                "Acquisition Parameters",
                "PropertiesEditable");
            // Without this removal, Go would make the switch itself read-only when it is false.
            m_Properties.Remove(m_Editable);

            return state;
        }

        public IExecutionState Go()
        {
            var state = ExecutionState.Ok();
            bool enabled = m_Handler.GetPropertyValue(m_Editable);

            foreach (var bp in m_Properties)
            {
                // Only properties that currently report as editable, or that this handler locked,
                // are changed. Properties that are already fixed keep their own state.
                if (m_Handler.IsPropertyEditable(bp) || m_Locked.Contains(bp))
                {
                    // Example: with the switch false, an editable property becomes read-only and
                    // is recorded. On a later Go with the switch true, it is not editable but is
                    // recorded, so it becomes editable again and is forgotten.
                    m_Handler.SetReadOnly(bp, !enabled);
                    if (enabled)
                    {
                        m_Locked.Remove(bp);
                    }
                    else
                    {
                        m_Locked.Add(bp);
                    }
                }
            }

            return state;
        }
    }
}
