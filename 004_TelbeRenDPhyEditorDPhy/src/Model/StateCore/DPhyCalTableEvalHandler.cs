/*
 * Reloads the frequency dependent calibration tables of the DPhy frame generator when a link data
 * rate changes. Initialize attaches to the High Speed Mode and Low Power Mode DataRate properties
 * of DPHY1.Link and keeps the returned elements. Go asks the handler whether either one changed in
 * this execution and, outside Preview mode, triggers the reload. An exception from the reload
 * becomes an error in the returned state rather than propagating.
 */
using System;
using System.Linq;
using System.Timers;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyCalTableEvalHandler : IGroupHandlerBehaviorProvider<IDependencyResolver>
    {
        #region Members

        protected IDependencyResolver Handler
        {
            get;
            private set;
        }
        DPhyModuleAbstractionLayer m_Mal = null;

        /// <summary>
        /// Elements returned by AttachToProperty, later passed to IsPropertyChanged to ask whether
        /// that property changed.
        /// </summary>
        XElement m_XHsDataRate;
        XElement m_XLpDataRate;
        #endregion Members
        #region Public Methods

        public IExecutionState Initialize(IDependencyResolver containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {

            IExecutionState result = ExecutionState.Ok();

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

            Handler = containingHandler;

            // Null if the layer data is of another type; the reload in Go goes through this
            // reference.
            m_Mal = this.Handler.GetModuleAbstractionLayerData(this.Handler.Location) as DPhyModuleAbstractionLayer;

            // Attach to every property that might affect Frequency Response Data dependent params.
            m_XHsDataRate = this.Handler.AttachToProperty("DPHY1.Link", "High Speed Mode", "DataRate");
            m_XLpDataRate = this.Handler.AttachToProperty("DPHY1.Link", "Low Power Mode", "DataRate");

            return result;
        }

        public IExecutionState Go()
        {
            IExecutionState result = ExecutionState.Ok();

            // Obtain a dictionary of properties and information about whether the properties have changed in this execution.
            bool hsDataRateChanged = this.Handler.IsPropertyChanged(m_XHsDataRate);
            // Both flags are read before the try, so an exception thrown by IsPropertyChanged is
            // not caught by the handler below.
            bool lpDataRateChanged = this.Handler.IsPropertyChanged(m_XLpDataRate);

            try
            {
                // No need to do anything if nothing changed

                if (this.Handler.ExecutionMode != StateCoreTransactionMode.Preview)
                {
                    // Preview runs never get here; for example, a changed HS rate with an
                    // unchanged LP rate in a normal run gives true and exactly one reload.
                    if (hsDataRateChanged || lpDataRateChanged)
                    {
                        m_Mal.DPhyFrameGenerator.LoadFrequencyDependentCalTables();
                    }
                }

            }

            catch (Exception exceptionEvaluatingDependencies)
            {
                // The exception message is appended with codes -300 and 59000, and the method
                // still returns normally with that state.
                result.Append(-300, 59000, exceptionEvaluatingDependencies.Message);
            }

            return result;
        }

        #endregion Public Methods
    }
}
