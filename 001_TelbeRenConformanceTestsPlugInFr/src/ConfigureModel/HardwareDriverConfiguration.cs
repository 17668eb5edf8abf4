/*
 * Connects a hardware driver to the configure model's module abstraction layer and then forwards
 * the driver's global property values to the main model. Initialize stores the driver, attaches to
 * every property at the driver's location and hands both the driver and the attached elements to
 * the "TP1" layer. Go runs afterwards, reads the parent model from that same layer and, when it is
 * a MainModel, raises a change event with a name-to-value table of the "Global" properties.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using System.Collections;
using System.Reflection;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;

namespace TelbeRen.ConformanceTestsPlugInFramework.ConfigureModel
{
    /// <summary>
    /// Hardware driver behavior of the configure model
    /// </summary>
    /// <exclude />
    [Obfuscation(Feature = "renaming", Exclude = true)]
    public class HardwareDriverConfiguration : IBehaviorProvider<IHardwareDriver>, IGroupHandlerBehaviorProvider<IHardwareDriver>
    {
        #region Variables

        /// <summary>
        /// Private object to implement hardware driver
        /// </summary>
        private IHardwareDriver m_Handler;

        /// <summary>
        /// Filled by Initialize and read by Go, so Go depends on Initialize having run first.
        /// </summary>
        private IList<XElement> m_XElementProperties;
        private MainModel.MainModel m_MainModel;

        #endregion

        #region <IGroupHandlerBehaviorProvider<IHardwareDriver> Members>

        /// <summary>
        /// Initialize the hardware driver
        /// </summary>
        /// <param name="containingHandler">hardware driver</param>
        /// <param name="definingElement">xml element</param>
        /// <param name="xmlNamespace">xnamespace</param>
        /// <returns>IExecutionState Object</returns>
        public IExecutionState Initialize(IHardwareDriver containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState executionState = ExecutionState.Ok();

            // A null driver throws here, before any field is assigned.
            if (containingHandler == null) throw new System.ArgumentNullException("containingHandler");

            m_Handler = containingHandler;

            //// setup attach points
            m_XElementProperties = m_Handler.AttachToMultipleProperties(m_Handler.Location, ".*", ".*");
            // ConfigureModel.Initialize fills this same layer with the parent model and product
            // properties; Go later reads that parent back from it.
            var moduleAbstractionLayer = m_Handler.GetModuleAbstractionLayer("TP1") as ConfigureModuleAbstractionLayer;
            moduleAbstractionLayer.HardwareDriver = m_Handler;
            moduleAbstractionLayer.XElementProperties = m_XElementProperties;
            return executionState;
        }

        /// <summary>
        /// post-configuration check.
        /// </summary>
        /// <returns>IExecutionState Object</returns>
        public IExecutionState Go()
        {
            IExecutionState executionState = ExecutionState.Ok();
            var moduleAbstractionLayer = m_Handler.GetModuleAbstractionLayer("TP1") as ConfigureModuleAbstractionLayer;
            m_MainModel = moduleAbstractionLayer.ParentModel as MainModel.MainModel;
            // When the parent is null or not a MainModel, no event is raised and Go still returns
            // Ok.
            if (m_MainModel != null)
            {
                var hasTable = new Hashtable();

                // Hashtable.Add throws ArgumentException if two Global properties share a name.
                foreach (var bp in m_XElementProperties)
                    if (m_Handler.GetPropertyFunctionalBlock(bp) == "Global")
                        hasTable.Add(m_Handler.GetPropertyName(bp), m_Handler.GetPropertyValue(bp).ToString());

                m_MainModel.RaiseGlobalPropertiesChanged(hasTable);
            }

            return executionState;
        }

        #endregion
    }
}
