/*
 * Keeps the lane count in the AWG Setup group consistent with the selected AWG model, forcing one
 * lane whenever the model is M8190. Initialize must run before Go: it stores the containing
 * handler and looks up the property elements at the handler's location, using AttachToProperty for
 * AwgModel and Lanes and GetProperty for the rest. Go then reads the change flags and current
 * values of model and lanes, writes LANE1 back through the handler and marks it pending when
 * needed. Go reports an error only when the lane count itself was edited to more than one lane on
 * an M8190.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Xml.Linq;

using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyConnectionPropertiesEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        [SuppressMessage("Microsoft.Performance", "CA1822"), SuppressMessage("Microsoft.Performance", "CA1819")]
        protected IDependencyResolver Handler { get; private set; }
        XElement m_XOfflineMode;
        XElement m_XNumberOfLanes;
        XElement m_XAwgModel;
        XElement m_XAwgHostIpAddress;
        XElement m_XAwgOneHiSlip;
        XElement m_XAwgTwoHiSlip;
        XElement m_XAwgThreeHiSlip;
        XElement m_XOscilloscopeVisaAddress;

        public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement,
            XNamespace xmlNamespace)
        {
            var executionState = ExecutionState.Ok();
            if (containingHandler == null) { throw new ArgumentNullException("containingHandler"); }
            if (definingElement == null) { throw new ArgumentNullException("definingElement"); }
            if (xmlNamespace == null) { throw new ArgumentNullException("xmlNamespace"); }
            // Handler is assigned before the lookups below because each of them reads
            // Handler.Location.
            Handler = containingHandler;
            m_XAwgModel = Handler.AttachToProperty(Handler.Location, "AWG Setup", "AwgModel");
            m_XNumberOfLanes = Handler.AttachToProperty(Handler.Location, "AWG Setup", "Lanes");
            m_XOfflineMode = Handler.GetProperty(Handler.Location, "AWG Setup", "OfflineMode");
            m_XAwgHostIpAddress = Handler.GetProperty(Handler.Location, "AWG Setup", "AwgIPAddress");
            m_XAwgOneHiSlip = Handler.GetProperty(Handler.Location, "AWG Setup", "AwgOneHiSlip");
            m_XAwgTwoHiSlip = Handler.GetProperty(Handler.Location, "AWG Setup", "AwgTwoHiSlip");
            m_XAwgThreeHiSlip = Handler.GetProperty(Handler.Location, "AWG Setup", "AwgThreeHiSlip");
            m_XOscilloscopeVisaAddress = Handler.GetProperty(Handler.Location, "Oscilloscope Setup", "OscilloscopeVisaAddress");
            return executionState;
        }



        //"AWG Setup.AwgModel"
        //"AWG Setup.Lanes"
        public IExecutionState Go()
        {
            var handlerExecutionState = ExecutionState.Ok();
            // Both change flags are read before any SetPropertyValue call in this method, so they
            // describe the incoming edit and not this method's own correction.
            var sequence_modified = Handler.IsPropertyChanged(m_XAwgModel);
            var lanes_modified = Handler.IsPropertyChanged(m_XNumberOfLanes);
            AwgModelType newModel = Handler.GetPropertyValue(m_XAwgModel);
            // newLanes is captured once here, so the second check still sees the edited value even
            // if the first block has already reset lanes to LANE1.
            NumberOfLanesType newLanes = Handler.GetPropertyValue(m_XNumberOfLanes);

            // Example: the model changes to M8190 while lanes is LANE2, so lanes is set to LANE1
            // and made pending without any error being added.
            if (sequence_modified && newModel == AwgModelType.M8190)
            {
                //when the AWG model is changed to M8190 we must change the number of lanes to 1
                Handler.SetPropertyValue(m_XNumberOfLanes, NumberOfLanesType.LANE1);
                Handler.MakePropertyPending(m_XNumberOfLanes);
            }

            // Example: the model is already M8190 and lanes is edited to LANE2, so an error is
            // appended and lanes is reverted to LANE1. If the model and lanes both change in one
            // pass, both blocks run.
            if (lanes_modified && newModel == AwgModelType.M8190 && newLanes != NumberOfLanesType.LANE1)
            {
                handlerExecutionState.Append(-233,58034,"More than one Data lane is not supported on the M8190A configuration!");
                Handler.SetPropertyValue(m_XNumberOfLanes, NumberOfLanesType.LANE1);
                Handler.MakePropertyPending(m_XNumberOfLanes);
            }

            // The returned state may carry the lane error, but the lane value has already been
            // corrected by then.
            return handlerExecutionState;
        }
    }
}
