/*
 * Sets the allowed range of the High Speed Mode HsTtc property from the AWG model selected in AWG
 * Setup. Initialize looks both properties up under the fixed location "DPHY1.Link" and stores the
 * module abstraction layer cast with as. Go reads the current limit bounds, clears the ranges and
 * adds back a single range whose lower bound depends on the model.
 */
using Agilent.SeriesM80XX.Api.InstrumentState;
using System;
using System.Reflection;
using System.Xml.Linq;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyHsTtcLimitHandler : IGroupHandlerBehaviorProvider<IDynamicLimitHandler>
    {
        IDynamicLimitHandler m_Handler;
        DPhyModuleAbstractionLayer m_Mal;
        XElement m_XHsTtc;
        XElement m_XAwgModel;
        
        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Initialize(IDynamicLimitHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            if (containingHandler == null){ throw new ArgumentNullException("containingHandler"); }
            if (definingElement == null){ throw new ArgumentNullException("definingElement"); }
            if (xmlNamespace == null){ throw new ArgumentNullException("xmlNamespace"); }
            m_Handler = containingHandler;
            m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;

            var executionState = new Agilent.SeriesM80XX.Api.Errors.ExecutionState();
            m_XHsTtc = m_Handler.AttachToProperty("DPHY1.Link", "High Speed Mode", "HsTtc");
            m_XAwgModel = m_Handler.GetProperty("DPHY1.Link", "AWG Setup", "AwgModel");
            return executionState;
        }        
        public Agilent.SeriesM80XX.Api.Errors.IExecutionState Go()
        {
            var executionState = Agilent.SeriesM80XX.Api.Errors.ExecutionState.Ok();
            AwgModelType model = m_Handler.GetPropertyValue(m_XAwgModel);
            // Minimum and Maximum are read before ClearRanges, so the existing upper bound carries
            // over into the new range.
            double low = m_Handler.Limits.Minimum;
            double upper = m_Handler.Limits.Maximum;
            m_Handler.Limits.ClearRanges();
            // Example: M8190 gives a range of 6e-11 up to the previous maximum, and M8195 gives
            // 2e-11 up to it. Any other model keeps whatever minimum the limits held when Go
            // began.
            switch (model)
            {
                case AwgModelType.M8190: low = 6e-11;
                    break;
                case AwgModelType.M8195: low = 2e-11;
                    break;
            }
            m_Handler.Limits.AddRange(low, upper);
            return executionState;
        }
    }
}
