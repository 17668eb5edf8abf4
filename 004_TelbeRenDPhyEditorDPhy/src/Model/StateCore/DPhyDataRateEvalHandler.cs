/*
 * Binds a handler to the low-power and high-speed data rate properties at its location. When run,
 * it feeds the entered rates into the frame generator's MIPI timing and recalculates the pattern
 * parameters. It then writes the derived calculated and effective rates, TLpx and an LP pulse
 * width back as properties and marks them pending. Initialize must run before Go, because Go uses
 * the module layer and the elements cached there.
 */
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.ValiFrame.Instruments;
using System;
using System.Reflection;
using System.Xml.Linq;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Exclude = true, Feature = "renaming")]
    internal class DPhyDataRateEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        #region Properties

        /// <summary>
        /// Set in Initialize through an as cast on the handler's module layer data; Go reads the
        /// frame generator through it.
        /// </summary>
        private DPhyModuleAbstractionLayer m_Mal;

        /// <summary>
        /// The two DataRate elements are the inputs Go reads, obtained with AttachToProperty, while
        /// the remaining elements are looked up with GetProperty and only written.
        /// </summary>
        private XElement m_XElementLpDataRate;
        private XElement m_XElementHsDataRate;
        private XElement m_XElementHsDataRateCalculated;
        private XElement m_XElementHsDataRateEffective;
        private XElement m_XElementLpDataRateCalculated;
        private XElement m_XElementLpDataRateEffective;
        private XElement m_XElementTLpx;
        private XElement m_XLpPulseWidth;

        protected IDependencyResolver Handler { get; private set; }

        #endregion

        #region IBehaviorProvider implementation

        public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement,
            XNamespace xmlNamespace)
        {
            var result = ExecutionState.Ok();

            // The argument checks throw before anything is assigned, so a rejected call leaves the
            // handler's fields untouched.
            if (containingHandler == null)
            {
                throw new ArgumentNullException(nameof(containingHandler));
            }
            if (definingElement == null)
            {
                throw new ArgumentNullException(nameof(definingElement));
            }
            if (xmlNamespace == null)
            {
                throw new ArgumentNullException(nameof(xmlNamespace));
            }

            Handler = containingHandler;

            m_Mal = Handler.GetModuleAbstractionLayerData(Handler.Location) as DPhyModuleAbstractionLayer;

            m_XElementLpDataRate = Handler.AttachToProperty(Handler.Location, "Low Power Mode", "DataRate");
            m_XElementHsDataRate = Handler.AttachToProperty(Handler.Location, "High Speed Mode", "DataRate");
            m_XElementHsDataRateCalculated = Handler.GetProperty(Handler.Location, "High Speed Mode", "HsDataRateCalculated");
            m_XElementHsDataRateEffective = Handler.GetProperty(Handler.Location, "High Speed Mode", "HsDataRateEffective");
            m_XElementLpDataRateCalculated = Handler.GetProperty(Handler.Location, "Low Power Mode", "LpDataRateCalculated");
            m_XElementLpDataRateEffective = Handler.GetProperty(Handler.Location, "Low Power Mode", "LpDataRateEffective");
            m_XElementTLpx = Handler.GetProperty(Handler.Location, "Low Power Mode", "TLpX");
            // Unlike the other properties, this one is looked up at the fixed location
            // "DPHY1.Lane" rather than at Handler.Location.
            m_XLpPulseWidth = Handler.GetProperty("DPHY1.Lane", "Disturbances", "LpPulseWidth");

            return result;
        }

        public IExecutionState Go()
        {
            var result = ExecutionState.Ok();

            var mipiTiming = m_Mal.DPhyFrameGenerator.MipiTiming;

            mipiTiming.HsFrequency = Handler.GetPropertyValue(m_XElementHsDataRate);
            mipiTiming.LpFrequency = Handler.GetPropertyValue(m_XElementLpDataRate);

            // The timing frequencies must be set before this call, and ParBertParameter is read
            // only afterwards so it reflects the recalculation.
            m_Mal.DPhyFrameGenerator.CalculatePatternParameter(mipiTiming, false);

            var pattern = m_Mal.DPhyFrameGenerator.ParBertParameter;

            // With LpFrequency 40 and LpBitMultiplicator 2, 40 / 2 / 2 = 10, rounded to a whole
            // number; the effective value keeps four decimals instead.
            Handler.SetPropertyValue(m_XElementLpDataRateCalculated, Math.Round(pattern.LpFrequency / pattern.LpBitMultiplicator / 2d, 0));
            Handler.SetPropertyValue(m_XElementLpDataRateEffective, Math.Round(pattern.LpFrequency, 4));
            Handler.SetPropertyValue(m_XElementHsDataRateCalculated, Math.Round(pattern.HsFrequency / pattern.HsBitMultiplicator, 0));
            Handler.SetPropertyValue(m_XElementHsDataRateEffective, Math.Round(pattern.HsFrequency, 4));
            // This uses the same quotient as the calculated LP rate but rounded to four decimals,
            // so a quotient of 10 gives 0.5 / 10 = 0.05.
            Handler.SetPropertyValue(m_XElementTLpx, 0.5 / Math.Round(pattern.LpFrequency / pattern.LpBitMultiplicator / 2d, 4));
            // This uses the entered LP rate from mipiTiming, not the pattern result; an entry of
            // 10 gives 1 / 10 / 2 = 0.05.
            Handler.SetPropertyValue(m_XLpPulseWidth, 1d / mipiTiming.LpFrequency / 2d);

            Handler.MakePropertyPending(m_XElementLpDataRateCalculated);
            Handler.MakePropertyPending(m_XElementLpDataRateEffective);
            Handler.MakePropertyPending(m_XElementHsDataRateCalculated);
            Handler.MakePropertyPending(m_XElementHsDataRateEffective);
            Handler.MakePropertyPending(m_XElementTLpx);
            Handler.MakePropertyPending(m_XLpPulseWidth);

            return result;
        }

        #endregion
    }
}
