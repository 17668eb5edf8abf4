/*
 * Derives D-PHY protocol timing properties from the selected spec version and the HS data rate.
 * Initialize must run first: it stores the containing handler and its abstraction-layer data, and
 * resolves XElement handles for two "Global" inputs and fourteen "Protocol Timings" properties. Go
 * takes the main model from the abstraction layer, has it load the spec for the chosen version,
 * and calls RecalculateTimings. RecalculateTimings reads minimum limits from that spec, adds
 * margins and bit periods, writes the results through the handler and marks each written property
 * pending.
 */
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using System;
using System.Reflection;
using System.Xml.Linq;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.DPhyConformanceTests.ConfigureModel
{
    /// <summary>
    /// Group-handler behaviour whose state is valid only after Initialize. Go dereferences m_Mal,
    /// so Initialize must have found a ConfigureModuleAbstractionLayer; otherwise the as-cast
    /// leaves it null and Go throws NullReferenceException.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    internal class DataRateEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        private ConfigureModuleAbstractionLayer m_Mal;
        /// <summary>
        /// Set in Go rather than in Initialize, so LoadSpecFile and RecalculateTimings depend on Go
        /// having assigned it first.
        /// </summary>
        private DPhyMainModel m_DPhyMainModel;
        private IDependencyResolver m_Handler;
        /// <summary>
        /// Property handles: the two inputs come from AttachToProperty and the timing outputs from
        /// GetProperty, and every later read or write passes these handles back to the handler.
        /// </summary>
        private XElement m_XSpecVersion;
        private XElement m_XDataRate;
        private XElement m_XClockPrepareLength;
        private XElement m_XClockZeroLength;
        private XElement m_XClockPreLength;
        private XElement m_XClockPostLength;
        private XElement m_XClockTrailLength;
        private XElement m_XClockMissLength;
        private XElement m_XPrepareLength;
        private XElement m_XZeroLength;
        private XElement m_XTrailLength;
        private XElement m_XExitLength;
        private XElement m_XWakeupLength;
        private XElement m_XInitLength;
        private XElement m_XInitialSkewCalLength;
        private XElement m_XPeriodicSkewCalLength;

        /// <summary>
        /// Rejects null arguments before storing anything, then resolves each property handle once
        /// so that Go and its helpers need no further lookups.
        /// </summary>
        public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState executionState;
            executionState = ExecutionState.Ok();
            if (containingHandler == null)
                throw new ArgumentNullException("containingHandler");
            if (definingElement == null)
                throw new ArgumentNullException("definingElement");
            if ((object)xmlNamespace == null)
                throw new ArgumentNullException("xmlNamespace");
            this.m_Handler = containingHandler;
            this.m_Mal = ((IGroupHandler)this.m_Handler).GetModuleAbstractionLayerData(((IHandlerIdentity)this.m_Handler).Location) as ConfigureModuleAbstractionLayer;
            this.m_XSpecVersion = ((IGroupHandler)this.m_Handler).AttachToProperty(((IHandlerIdentity)this.m_Handler).Location,"Global", "SpecVersion");
            this.m_XDataRate = ((IGroupHandler)this.m_Handler).AttachToProperty(((IHandlerIdentity)this.m_Handler).Location, "Global", "HsDataRate");
            
            this.m_XClockPrepareLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "ClockPrepareLength");
            this.m_XClockZeroLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "ClockZeroLength");
            this.m_XClockPreLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "ClockPreLength");
            this.m_XClockPostLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "ClockPostLength");
            this.m_XClockTrailLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "ClockTrailLength");
            this.m_XClockMissLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "ClockMissLength");
            this.m_XPrepareLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "PrepareLength");
            this.m_XZeroLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "ZeroLength");
            this.m_XTrailLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "TrailLength");
            this.m_XExitLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "ExitLength");
            this.m_XWakeupLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "WakeupLength");
            this.m_XInitLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "InitLength");
            this.m_XInitialSkewCalLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "InitialSkewCalLength");
            this.m_XPeriodicSkewCalLength =
              ((IGroupHandler)this.m_Handler).GetProperty(((IHandlerIdentity)this.m_Handler).Location, "Protocol Timings", "PeriodicSkewCalLength");

            return executionState;
        }

        public IExecutionState Go()
        {
            IExecutionState executionState;
            executionState = ExecutionState.Ok();

            // Resolved again on each Go from the abstraction layer's parent model; a parent of
            // another type leaves this null, and LoadSpecFile then fails.
            this.m_DPhyMainModel = this.m_Mal.ParentModel as DPhyMainModel;
            if (((IGroupHandler)this.m_Handler).IsPropertyChanged(this.m_XSpecVersion))
            {
                this.LoadSpecFile();
            }
            // The spec is loaded on every call, whether or not the version changed, so
            // RecalculateTimings always reads limits from the version currently selected.
            this.LoadSpecFile();
            this.RecalculateTimings();
            return executionState;
        }

        private void LoadSpecFile()
        {
            // The spec number is the enum member's name with every "v" and "_" deleted; for
            // example, a member named v1_2 becomes "12".
            string specNumber = ((SpecVersionType)((IGroupHandler)this.m_Handler).GetPropertyValue(this.m_XSpecVersion)).ToString();
            specNumber = specNumber.Replace("v", "");
            specNumber = specNumber.Replace("_", "");
            this.m_DPhyMainModel.LoadSpec(specNumber);
        }


        /// <summary>
        /// Each timing is a spec minimum plus a fixed margin or extra bit periods, where one bit
        /// period is 1/dataRate_Hz and MinRelative values are scaled by it. All division is in
        /// double, so a zero rate gives infinite values rather than an exception.
        /// </summary>
        private void RecalculateTimings()
        {
            // Taken directly as hertz and used as the divisor for every bit-period term below.
            double dataRate_Hz = ((IGroupHandler)this.m_Handler).GetPropertyValue(this.m_XDataRate);

            VFSpecification tHsPrepare = this.m_DPhyMainModel.GetSpec("T_HS-Prepare");
            VFSpecification tHsPrepareZero = this.m_DPhyMainModel.GetSpec("T_HS-Prepare+Zero");
            VFSpecification tHsSkip = this.m_DPhyMainModel.GetSpec("T_HS-Skip");
            VFSpecification tHsTrail = this.m_DPhyMainModel.GetSpec("T_HS-Trail");

            VFSpecification tClkPre = this.m_DPhyMainModel.GetSpec("T_Clk-Pre");
            VFSpecification tClkPrepare = this.m_DPhyMainModel.GetSpec("T_Clk-Prepare");
            VFSpecification tClkPrepareZero = this.m_DPhyMainModel.GetSpec("T_Clk-Prepare+Zero");
            VFSpecification tClkTrail = this.m_DPhyMainModel.GetSpec("T_Clk-Trail");
            VFSpecification tClkPost = this.m_DPhyMainModel.GetSpec("T_Clk-Post");


            // Example at 1e9 Hz with a spec of 60 ns plus 52 periods: 60e-9 + (52 + 8) / 1e9 = 120
            // ns, which is eight bit periods beyond the minimum.
            double ClockPostLength = tClkPost.MinAbsolute.Value + (tClkPost.MinRelative.Value + 8 * 1) / dataRate_Hz;
            // 2 * 1 is the integer 2, but dividing it by the double rate keeps the result
            // fractional, so this adds two bit periods.
            double ClockPreLength = tClkPre.MinAbsolute.Value + tClkPre.MinRelative.Value / dataRate_Hz + 2 * 1 / dataRate_Hz;
            double ClockPrepareLength = tClkPrepare.MinAbsolute.Value + 32e-9;
            double ClockTrailLength = tClkTrail.MinAbsolute.Value + 20e-9;
            // The zero length is what remains of the combined prepare+zero minimum, plus 70 ns,
            // after the prepare length already chosen. ClockPrepareLength must therefore be
            // computed first, and raising its margin shrinks this value by the same amount.
            double ClockZeroLength = tClkPrepareZero.MinAbsolute.Value + tClkPrepareZero.MinRelative.Value / dataRate_Hz + 70e-9 - ClockPrepareLength;
            double PrepareLength = tHsPrepare.MinAbsolute.Value + 20e-9 + tHsPrepare.MinRelative.Value / dataRate_Hz + 1.0 / dataRate_Hz;
            double TrailLength = tHsTrail.MinAbsolute.Value + tHsTrail.MinRelative.Value / dataRate_Hz + 4.0 / dataRate_Hz;
            // Same pattern as the clock zero, so PrepareLength must precede this line. Example at
            // 1e9 Hz with a 145 ns + 10 period minimum and PrepareLength of 100 ns: 145 + 21 + 10
            // - 100 = 76 ns.
            double ZeroLength = tHsPrepareZero.MinAbsolute.Value + 21e-9 + tHsPrepareZero.MinRelative.Value / dataRate_Hz - PrepareLength;
            double ExitLength = 100e-9;

            ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XClockPostLength, ClockPostLength);
            ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XClockPreLength, ClockPreLength);
            ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XClockPrepareLength, ClockPrepareLength);
            ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XClockTrailLength, ClockTrailLength);
            ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XClockZeroLength, ClockZeroLength);
            ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XPrepareLength, PrepareLength);
            ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XTrailLength, TrailLength);
            ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XZeroLength, ZeroLength);
            ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XExitLength, ExitLength);

            ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XClockPostLength);
            ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XClockPreLength);
            ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XClockPrepareLength);
            ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XClockTrailLength);
            ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XClockZeroLength);
            ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XPrepareLength);
            ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XTrailLength);
            ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XZeroLength);
            ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XExitLength);

            
            // Skew-calibration lengths are written only at 1.5e9 Hz and above; at lower rates
            // those two properties keep whatever value they already had.
            if (dataRate_Hz >= 1.5e9)
            {
                // Both are fixed counts of bit periods: at 2e9 Hz, 2^15 / 2e9 = 16.384 µs and 2^10
                // / 2e9 = 512 ns.
                double fineCalLength = Math.Pow(2, 15) / dataRate_Hz;
                double coarseCalLength = Math.Pow(2, 10) / dataRate_Hz;

                ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XInitialSkewCalLength, fineCalLength);
                ((IGroupHandler)this.m_Handler).SetPropertyValue(this.m_XPeriodicSkewCalLength, coarseCalLength);

                ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XInitialSkewCalLength);
                ((IGroupHandler)this.m_Handler).MakePropertyPending(this.m_XPeriodicSkewCalLength);
            }
        }
    }
}
