/*
 * Runs a command that sets the protocol timings to minimum values. The framework drives the outer
 * command: Initialize stores the handler and builds the inner command, Go passes that inner
 * command to the handler's ExecuteCommand, and Dispose releases it. When the inner command runs,
 * it reads the spec version and HS data rate in one query and loads the matching spec set into the
 * main model. It then computes the minimum timing values in seconds from the data rate and writes
 * them back in one set-property command. The inner command looks up its property elements once, in
 * its constructor, and reuses them on every run.
 */
namespace TelbeRen.DPhyConformanceTests.ConfigureModel
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Xml.Linq;
    using Agilent.SeriesM80XX.Api.Errors;
    using Agilent.SeriesM80XX.Api.InstrumentState;
    using TelbeRen.ConformanceTestsPlugInFramework.Utilities;

    /// <summary>
    /// DPhy Command to set the protocol timings to their minimum values.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhySetTimingsToMinCommand : BaseClass, IAbortableCommandActionBehavior
    {
        #region Fields

        /// <summary>
        /// Handler given to Initialize; Go uses it to execute the inner command.
        /// </summary>
        private ICommandActionHandler m_Handler;
        private DPhyIscSetTimingsToMinCommand m_IscSetTimingsToMinCommand;

        #endregion

        #region Properties

        /// <summary>
        ///  <see cref="Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior.CancelType"/> property.
        /// </summary>
        public Type CancelType
        {
            get
            {
                // This reads the inner command's type, so it gives a value only after Initialize
                // has created that command.
                return m_IscSetTimingsToMinCommand.GetType();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        ///  <see cref="Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior.Initialize"/> method.
        /// </summary>
        /// <param name="containingHandler"><see cref="Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior.Initialize"/>.</param>
        /// <param name="definingElement"><see cref="Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior.Initialize"/>.</param>
        /// <param name="xmlNamespace"><see cref="Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior.Initialize"/>.</param>
        /// <returns><see cref="Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior.Initialize"/>.</returns>
        public IExecutionState Initialize(ICommandActionHandler containingHandler, XElement definingElement, XNamespace xmlNamespace)
        {
            IExecutionState executionState = ExecutionState.Ok();
            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            m_Handler = containingHandler;

            // The inner command's constructor looks up every property element it needs through the
            // handler, so those lookups happen here, once, during Initialize.
            this.m_IscSetTimingsToMinCommand = new DPhyIscSetTimingsToMinCommand(m_Handler);

            return executionState;
        }

        /// <summary>
        ///  <see cref="Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior.Go"/> method.
        /// </summary>
        /// <returns><see cref="Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior.Go"/>.</returns>
        public IExecutionState Go()
        {
            IExecutionState executionState = ExecutionState.Ok();

            // Before Initialize the inner command is null, and Go returns the Ok state without
            // doing anything.
            if (m_IscSetTimingsToMinCommand != null)
            {
                // The inner command's result is appended to this state, so its errors reach the
                // caller through the return value and are not thrown.
                executionState.Append(m_Handler.ExecuteCommand(m_IscSetTimingsToMinCommand));
            }

            return executionState;
        }

        /// <summary>
         ///  <see cref="Agilent.SeriesM80XX.Api.InstrumentState.IAbortableCommandActionBehavior.Cancel"/> method.
        /// </summary>
        public void Cancel()
        {
            // Cancel has no effect; a Go that is already running continues to its end.
            return;
        }

        /// <summary>
        ///  Dispose method.
        /// </summary>
        /// <param name="disposeManagedResources">true if disposing managed resources; otherwise, false.</param>
        protected override void Dispose(bool disposeManagedResources)
        {
            // Only the explicit Dispose path passes true and releases the inner command. The
            // finalizer path passes false and leaves the inner command alone.
            if (disposeManagedResources == true)
            {
                if (m_IscSetTimingsToMinCommand != null)
                {
                    m_IscSetTimingsToMinCommand.Dispose();
                }
            }

            base.Dispose(disposeManagedResources);
        }
        #endregion
    }

    /// <summary>
    ///  DPhy commnad subclass of CustomCommandBase.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyIscSetTimingsToMinCommand : CustomCommandBase, IOverlappedCommand
    {
        #region Fields

        /// <summary>
        /// Obtained with an as cast, so it is null when the handler's layer data is another type.
        /// Go then fails inside its try block and reports an error.
        /// </summary>
        private ConfigureModuleAbstractionLayer m_Mal;
        private DPhyMainModel m_DPhyMainModel;

        private ICommandActionHandler m_Handler;
        private readonly Mutex m_Lock = new Mutex();

        /// <summary>
        /// Element handles for properties at the handler's location. They are fetched in the
        /// constructor, and Go uses them to read and write values.
        /// </summary>
        private XElement m_XSetTimingsToMin;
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

        private bool m_Disposed = false;
        #endregion

        #region Properties

        /// <summary>
        /// <see cref="Agilent.SeriesM80XX.Api.InstrumentState.IOverlappedCommand.Status"/> property.
        /// </summary>
        public OverlappedCommandState Status
        {
            get
            {
                // Always reports Complete, because Go does all the work before it returns.
                return OverlappedCommandState.Complete;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        ///  DPhy command constructor.
        /// </summary>
        /// <param name="containingHandler">Agilent nvp action handler.</param>
        public DPhyIscSetTimingsToMinCommand(ICommandActionHandler containingHandler)
        {
            if (containingHandler == null)
            {
                throw new ArgumentNullException("containingHandler");
            }

            m_Handler = containingHandler;

            m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as ConfigureModuleAbstractionLayer;

            m_XSetTimingsToMin = m_Handler.AttachToProperty(m_Handler.Location, "Protocol Timings", "SetTimingsToMin");
            m_XSpecVersion = m_Handler.GetProperty(m_Handler.Location, "Global", "SpecVersion");
            m_XDataRate = m_Handler.GetProperty(m_Handler.Location, "Global", "HsDataRate");


            m_XClockPrepareLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "ClockPrepareLength");
            m_XClockZeroLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "ClockZeroLength");
            m_XClockPreLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "ClockPreLength");
            m_XClockPostLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "ClockPostLength");
            m_XClockTrailLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "ClockTrailLength");
            m_XClockMissLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "ClockMissLength");


            m_XPrepareLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "PrepareLength");
            m_XZeroLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "ZeroLength");
            m_XTrailLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "TrailLength");
            m_XExitLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "ExitLength");

            m_XWakeupLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "WakeupLength");
            m_XInitLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "InitLength");
            m_XInitialSkewCalLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "InitialSkewCalLength");
            m_XPeriodicSkewCalLength = m_Handler.GetProperty(m_Handler.Location, "Protocol Timings", "PeriodicSkewCalLength");

        }
        #endregion

        #region Methods

        /// <summary>
        ///  Go method to execute the DPhy Command.
        /// </summary>
        /// <returns>Execution State.</returns>
        public override IExecutionState Go()
        {
            IExecutionState executionState = ExecutionState.Ok();

            // Makes culture-sensitive formatting and parsing on this thread use a fixed format.
            // The setting stays on the thread after Go returns.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            try
            {
                // If the parent model is not a DPhyMainModel, this is null and LoadSpec throws;
                // the catch block reports the error.
                m_DPhyMainModel = m_Mal.ParentModel as DPhyMainModel;

                // Both queries go into one command, so a single post reads the spec version and
                // the data rate together. Their values are read only after PostCommandAndWait
                // returns.
                ICommandGetProperty tempCommand = m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();

                tempCommand.AddQueryGetPropertyValue(m_XSpecVersion);
                tempCommand.AddQueryGetPropertyValue(m_XDataRate);

                m_Handler.PostCommandAndWait(tempCommand);

                string specVersion = ((SpecVersionType)tempCommand.GetQuerySetValue(m_XSpecVersion)).ToString();
                double dataRate = tempCommand.GetQuerySetValue(m_XDataRate);

                // Removing every v and underscore turns an enum name such as v2_1 into 21 before
                // it is passed to LoadSpec.
                specVersion = specVersion.Replace("v", "");
                specVersion = specVersion.Replace("_", "");
                m_DPhyMainModel.LoadSpec(specVersion);

                // Force loading of new specs:
                m_DPhyMainModel.GetSpec("T_HS-Prepare");
                m_DPhyMainModel.GetSpec("T_HS-Prepare+Zero");
                m_DPhyMainModel.GetSpec("T_HS-Skip");
                m_DPhyMainModel.GetSpec("T_HS-Trail");

                m_DPhyMainModel.GetSpec("T_Clk-Pre");
                m_DPhyMainModel.GetSpec("T_Clk-Prepare");
                m_DPhyMainModel.GetSpec("T_Clk-Prepare+Zero");
                m_DPhyMainModel.GetSpec("T_Clk-Trail");
                m_DPhyMainModel.GetSpec("T_Clk-Post");

                // The minimums are in seconds, and some terms divide by the data rate. For
                // example, at dataRate 1e9: prepare = 40ns + 4ns = 44ns, zero = 145ns + 10ns −
                // 44ns = 111ns, so prepare plus zero totals 155ns, and trail = max(8ns, 64ns) =
                // 64ns. A data rate of zero gives infinite doubles rather than an exception.
                var minPrepareT = 40e-9 + 4 / dataRate;
                var minZeroT = 145e-9 + 10 / dataRate - minPrepareT;
                var minTrailT = Math.Max((8 / dataRate), (60e-9 + 4 / dataRate));

                // Clock zero is 300ns minus the 80ns clock prepare, so the two add up to 300ns. At
                // dataRate 1e9, clock pre = 8ns and clock post = 60ns + 52ns = 112ns.
                var minClkPrepareT = 80E-9;
                var minClkZeroT = 300E-9 - minClkPrepareT;
                var minClkPreT = (8 / dataRate);
                var minClkPostT = 60E-9 + 52 / dataRate;
                var minClkTrailT = 60E-9;

                var minExitT = 100E-9;

                // At dataRate 1e9, wakeupT = 32768 × 1ns ≈ 32.77µs and initT = 1024 × 1ns ≈
                // 1.02µs.
                var wakeupT = Math.Pow(2, 15) * (1 / dataRate);
                var initT = Math.Pow(2, 10) * (1 / dataRate);
                var initAfterWakeT = 1.0E-3;
                var initForSkewCalExceptAfterULPS = 100.0E-6;

                // All timings go into one set-property command that is posted once, so they are
                // written in a single request.
                var tempCMD = m_Handler.CommandFactory.GetCommand<ICommandSetProperty>();

                tempCMD.AddQuerySetPropertyValue(m_XClockPrepareLength, minClkPrepareT);
                tempCMD.AddQuerySetPropertyValue(m_XClockZeroLength, minClkZeroT);
                tempCMD.AddQuerySetPropertyValue(m_XClockPreLength, minClkPreT);
                tempCMD.AddQuerySetPropertyValue(m_XClockPostLength, minClkPostT);
                tempCMD.AddQuerySetPropertyValue(m_XClockTrailLength, minClkTrailT);

                tempCMD.AddQuerySetPropertyValue(m_XPrepareLength, minPrepareT);
                tempCMD.AddQuerySetPropertyValue(m_XZeroLength, minZeroT);
                tempCMD.AddQuerySetPropertyValue(m_XTrailLength, minTrailT);
                tempCMD.AddQuerySetPropertyValue(m_XExitLength, minExitT);

                // The wakeup and init lengths get the fixed 1ms and 100µs values. The initial and
                // periodic skew-calibration lengths get the data-rate-derived wakeupT and initT.
                tempCMD.AddQuerySetPropertyValue(m_XWakeupLength, initAfterWakeT);
                tempCMD.AddQuerySetPropertyValue(m_XInitLength, initForSkewCalExceptAfterULPS);
                tempCMD.AddQuerySetPropertyValue(m_XInitialSkewCalLength, wakeupT);
                tempCMD.AddQuerySetPropertyValue(m_XPeriodicSkewCalLength, initT);

                // The result of the set command is appended, so errors from writing the properties
                // come back in the returned state.
                executionState.Append(m_Handler.PostCommandAndWait(tempCMD));
            }
            catch (Exception e)
            {
                // Any exception above, including a null cast or a failed read, becomes an error
                // entry holding a fixed line plus the exception message. Go itself does not throw.
                var errorMessage = new StringBuilder();
                errorMessage.AppendLine("Failed to set the minimum timings!");
                errorMessage.AppendLine(e.Message);
                executionState.Append(-300, 59000, errorMessage.ToString());
            }

            return executionState;
        }

        /// <summary>
        /// Cancel Command.
        /// </summary>
        public void Cancel()
        {
        }

        /// <summary>
        ///  Dispose method to free any resources the instance holds.
        /// </summary>
        public void Dispose()
        {
            // Only marks the instance disposed and removes it from finalization. Calls after the
            // first change nothing.
            lock (this)
            {
                if (true != m_Disposed)
                {
                    m_Disposed = true;

                    // Take yourself off the list of finalizable objects. 
                    GC.SuppressFinalize(this);
                }
            }
        }
        #endregion
    }
}
