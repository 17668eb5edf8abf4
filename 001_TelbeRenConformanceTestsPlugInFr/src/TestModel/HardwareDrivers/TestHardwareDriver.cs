namespace TelbeRen.ConformanceTestsPlugInFramework.TestModel.HardwareDrivers
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml.Linq;

    using Agilent.SeriesM80XX.Api.Errors;
    using Agilent.SeriesM80XX.Api.InstrumentState;

    /// <summary>
    /// Renaming is excluded so the host can still find this type and its members by name.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    public class TestHardwareDriver : IGroupHandlerBehaviorProvider<IHardwareDriver>
    {
        private IHardwareDriver m_Handler;
        private IList<XElement> m_Properties;

        /// <summary>
        /// The driver and its filtered property list are handed to the "TP1" module abstraction
        /// layer. The test models reach the hardware through that layer.
        /// </summary>
        public IExecutionState Initialize(IHardwareDriver containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            var state = ExecutionState.Ok();

            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            // Store a reference to the IHandler instance that implements the valuation handler:
            m_Handler = containingHandler;

            // Get properties that are virtual, attached to the top level, or any IGroupHandler:
            m_Properties = m_Handler.AttachToMultipleProperties(m_Handler.Location, ".*", ".*");

            // Remove this one since filtering in the iteration
            // below has problem.
            m_Properties.Remove(
              m_Handler.GetProperty(
                m_Handler.Location,
                "Acquisition Parameters",
                "PropertiesEditable"));

            ((TestModuleAbstractionLayer)m_Handler.GetModuleAbstractionLayer("TP1")).HardwareDriver = containingHandler;
            ((TestModuleAbstractionLayer)m_Handler.GetModuleAbstractionLayer("TP1")).XElementProperties = m_Properties;

            // Initialize only wires things up and never reports a failure state.
            return state;
        }

        /// <summary>
        /// There is nothing to do per run. The hardware is reached through the module abstraction
        /// layer, not through this driver.
        /// </summary>
        public IExecutionState Go()
        {
            IExecutionState state = ExecutionState.Ok();

            return state;
        }
    }
}
