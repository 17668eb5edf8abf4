/*
 * Keeps the connection's number-of-AWGs property in line with the chosen AWG model. Initialize
 * stores the containing handler and binds to the AwgModel and NumberOfAwgs properties at the
 * handler's location. Go must run after Initialize because it uses those stored bindings. Go reads
 * the model, unlocks the count, and forces it to a fixed value for the two known models. It then
 * marks the count pending and locks it again only for those two models.
 */
#region Using directives
using System;
using System.Reflection;

using System.Xml.Linq;

using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api;
using System.Reflection.Emit;
#endregion

namespace TelbeRen.CPhyConformanceTests.ConfigureModel
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class ConnectionEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        #region Private Fields
        private ConfigureModuleAbstractionLayer m_Mal;
        private IDependencyResolver m_Handler;
        private XElement m_XAwgModule, m_XNumberOfAwgs;
        #endregion

        #region Public Members
        /// <summary>
        /// Throws ArgumentNullException for any null argument and otherwise always returns Ok.
        /// Because `as` is used, m_Mal is null when the layer data is not a
        /// ConfigureModuleAbstractionLayer.
        /// </summary>
        public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState retVal = ExecutionState.Ok();
            if (containingHandler == null) throw new ArgumentNullException("containingHandler");
            if (definingElement == null) throw new ArgumentNullException("definingElement");
            if (xmlNamespace == null) throw new ArgumentNullException("xmlNamespace");

            m_Handler = containingHandler;

            m_Mal = ((IGroupHandler)m_Handler).GetModuleAbstractionLayerData(m_Handler.Location) as ConfigureModuleAbstractionLayer;
            m_XAwgModule = ((IGroupHandler)m_Handler).AttachToProperty(m_Handler.Location, "Connection", "AwgModel");
            m_XNumberOfAwgs = ((IGroupHandler)m_Handler).GetProperty(m_Handler.Location, "Connection", "NumberOfAwgs");

            return retVal;
        }

        public IExecutionState Go()
        {
            IExecutionState retVal = ExecutionState.Ok();
            AwgModelType awgModel = (AwgModelType)((IGroupHandler)m_Handler).GetPropertyValue(m_XAwgModule);
            // Read-only is cleared before the count is written, then set again below according to
            // the model.
            m_Handler.SetReadOnly(m_XNumberOfAwgs, false);
            if (awgModel == AwgModelType.M8190)
                m_Handler.SetPropertyValue(m_XNumberOfAwgs, NumberOfAwgsType.AWG2);
            else if (awgModel == AwgModelType.M8195)
                m_Handler.SetPropertyValue(m_XNumberOfAwgs, NumberOfAwgsType.AWG1);
            // Marked pending even when no branch above changed the value.
            m_Handler.MakePropertyPending(m_XNumberOfAwgs);
            // For example, M8195 gives AWG1 and read-only true, while any other model leaves the
            // count unchanged and editable.
            m_Handler.SetReadOnly(m_XNumberOfAwgs, awgModel == AwgModelType.M8190 || awgModel == AwgModelType.M8195);
            return retVal;
        }
        #endregion
    }
}
