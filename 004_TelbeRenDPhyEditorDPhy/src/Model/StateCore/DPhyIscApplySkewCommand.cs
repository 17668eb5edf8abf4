/*
 * Reads lane delays and per-channel skews from the state core, passes them to the module's frame
 * generator, and then applies them. The constructor looks up the module abstraction layer and
 * caches one XElement handle per property. Go checks the connection and then calls SetDelays,
 * SetSkews and ApplyDelays in that order. Each read step builds a get-property command, queues the
 * elements on it, posts it and waits, and then reads the values back. Failures become entries on
 * the returned execution state. Cancel can run during Go and marks the status Cancelled, which Go
 * keeps when it finishes.
 */
using System;
using System.Text;
using System.Reflection;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Properties;


namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    /// <summary>
    /// Apply command to M8190A/M8195A
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyIscApplySkewCommand : CustomCommandBase, IOverlappedCommand
    {
        #region // Private Member Variables

        // Member Variables
        private DPhyModuleAbstractionLayer m_Mal;
        /// <summary>
        /// The handler passed to the constructor. It is cast to IGroupHandler to look up properties
        /// and to IHandlerIdentity for its Location, and it provides the CommandFactory and
        /// PostCommandAndWait used by every query in this class.
        /// </summary>
        private ICommandActionHandler m_Handler;

        /// <summary>
        /// Set by the first Dispose call so that later calls do nothing.
        /// </summary>
        bool m_Disposed;

        /// <summary>
        /// Go sets this to Running when it starts and to Complete when it ends. Cancel sets it to
        /// Cancelled, and Go does not overwrite that value.
        /// </summary>
        OverlappedCommandState m_Status;

        /// <summary>
        /// Number of Lanes Query XML Element 
        /// </summary>
        XElement m_XNumberOfLanes;

        /// <summary>
        /// AWG Model XML Element
        /// </summary>
        XElement m_XAwgModel;

        /// <summary>
        /// State Core AwgSetup ClockSeparateMod XML Query Element
        /// </summary>
        XElement m_XClockSeparateMod;

        /// <summary>
        /// State Core Delay ClockToDataSkewQuery XML Element
        /// </summary>
        XElement m_XClockToDataSkew;

        /// <summary>
        /// State Core Delay DataDelayQuery XML Element
        /// </summary>
        XElement m_XData1Data0Delay;
        /// <summary>
        /// These are read in the same batch as the Data1 delay. They are used only when the lane
        /// count is three or four.
        /// </summary>
        XElement m_XData2Data0Delay;
        XElement m_XData3Data0Delay;

        // M8190A Skews
        XElement m_XAwgMod1Channel1;
        /// <summary>
        /// SetM8190ASkews reads only channels 1 and 2 of modules 1 and 2. SetM8195ASkews reads all
        /// twelve module channels.
        /// </summary>
        XElement m_XAwgMod1Channel2;
        XElement m_XAwgMod1Channel3;
        XElement m_XAwgMod1Channel4;
        XElement m_XAwgMod2Channel1;
        XElement m_XAwgMod2Channel2;
        XElement m_XAwgMod2Channel3;
        XElement m_XAwgMod2Channel4;

        // M8195A Skews (12)
        XElement m_XAwgMod3Channel1;
        XElement m_XAwgMod3Channel2;
        XElement m_XAwgMod3Channel3;
        XElement m_XAwgMod3Channel4;

        #endregion Private Member Variables

        #region // Public Properties

        /// <summary>
        /// Exposes the overlapped state so the caller can poll progress while Go runs.
        /// </summary>
        public OverlappedCommandState Status
        {
            get { return m_Status; }
        }
        #endregion Public Properties

        #region // Constructor

        /// <summary>
        /// Test Command Constructor
        /// </summary>
        /// <param name="containingHandler"></param>
        public DPhyIscApplySkewCommand(ICommandActionHandler containingHandler)
        {
            if (containingHandler == null)
            {
                // The handler is needed for every lookup below, so construction fails at once
                // rather than on a later call.
                throw new ArgumentNullException("containingHandler");
            }

            m_Handler = containingHandler;
            // This lookup uses the handler's own location. It provides the plugin model
            // (connection state and run status) and the frame generator that receives the delays
            // and skews.
            m_Mal = ((IGroupHandler)m_Handler).GetModuleAbstractionLayerData(((IHandlerIdentity)m_Handler).Location) as DPhyModuleAbstractionLayer;

            // The property handles are resolved once here and reused on every Go call. Their
            // values are queried again on each run, so edits made between runs are picked up.
            GetStateCoreProperties();
        }
        #endregion Constructor

        #region // Private Methods
        private void GetStateCoreProperties()
        {
            // The link-level AWG setup items come from the fixed "DPHY1.Link" location. The delay
            // and skew items below come from this handler's own Location.
            m_XAwgModel = ((IGroupHandler)m_Handler).GetProperty("DPHY1.Link", "AWG Setup", "AwgModel");
            m_XNumberOfLanes = ((IGroupHandler)m_Handler).GetProperty("DPHY1.Link", "AWG Setup", "Lanes");
            m_XClockSeparateMod = ((IGroupHandler)m_Handler).GetProperty("DPHY1.Link", "AWG Setup", "ClockSeparated");

            // ClockToDataSkew and the DataDelay items sit in the "Delay" group, and the
            // per-channel values sit in the "Skew" group.
            m_XClockToDataSkew = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Delay", "ClockToDataSkew");
            m_XData1Data0Delay = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Delay", "DataDelay1");
            m_XData2Data0Delay = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Delay", "DataDelay2");
            m_XData3Data0Delay = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Delay", "DataDelay3");

            // M8190A Skews
            m_XAwgMod1Channel1 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod1Channel1");
            m_XAwgMod1Channel2 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod1Channel2");
            m_XAwgMod1Channel3 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod1Channel3");
            m_XAwgMod1Channel4 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod1Channel4");
            m_XAwgMod2Channel1 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod2Channel1");
            m_XAwgMod2Channel2 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod2Channel2");
            m_XAwgMod2Channel3 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod2Channel3");
            m_XAwgMod2Channel4 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod2Channel4");

            // M8195A Skews
            m_XAwgMod3Channel1 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod3Channel1");
            m_XAwgMod3Channel2 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod3Channel2");
            m_XAwgMod3Channel3 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod3Channel3");
            m_XAwgMod3Channel4 = ((IGroupHandler)m_Handler).GetProperty(((IHandlerIdentity)m_Handler).Location, "Skew", "AwgMod3Channel4");
        }
        #endregion Private Methods

        #region // IOverlappedCommand interface and Command Abstract Methods

        /// <summary>
        /// If SetDelays, SetSkews or ApplyDelays throws, the remaining steps are skipped. For
        /// example, if SetSkews throws, ApplyDelays is never called, and delays already passed to
        /// SetDelay are not undone here.
        /// </summary>
        public override IExecutionState Go()
        {
            // Stays Ok unless one of the error branches below appends an entry.
            IExecutionState retVal = ExecutionState.Ok();
            // Status is Executing for the whole run and becomes Completed at the end, unless
            // Cancel set Cancelled meanwhile.
            m_Status = OverlappedCommandState.Running;

            // Some PropertiesHelper.GetQuerySetValue(command, xElement) APIs require culture to be explicitly set.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;


            // Must have been connected to have gotten this far, but better check than have an unhandled exception
            if (m_Mal.PluginModel.IsConnected)
            {
                // ApplyDelays runs last, only after both the delays and the skews have been handed
                // to the frame generator.
                try
                {
                    // set delays in m_Plugin
                    SetDelays();

                    // set skews in m_Plugin
                    SetSkews();

                    // Apply delays and skews
                    m_Mal.DPhyFrameGenerator.ApplyDelays();
                }
                catch (Exception e)
                {
                    // The resource text comes first and the exception's own message follows on its
                    // own line.
                    var errMsg = new StringBuilder();
                    errMsg.AppendLine(Resources.ApplyCommandExceptionMessage);
                    errMsg.AppendLine(e.Message);

                    // The numeric codes are passed as they stand. The error is recorded on retVal
                    // and not rethrown, so Go still returns normally.
                    retVal.Append(-233, 58034, errMsg.ToString());
                }
            }
            else
            {
                // When the plugin is not connected, no queries are posted and the frame generator
                // is not touched.
                var errMsg = new StringBuilder();
                errMsg.AppendLine(Resources.NotConnectedExceptionMessage);

                retVal.Append(-241, 58080, errMsg.ToString());
            }

            // Completed is set on every path but a cancelled one, including after an error, so
            // callers must inspect the returned state to see whether Apply succeeded.
            if (m_Status != OverlappedCommandState.Cancelled)
                m_Status = OverlappedCommandState.Complete;
            // Status and the returned state are separate. The status can read Complete while
            // retVal carries an error.
            return retVal;
        }
        /// <summary>
        /// Sets the lane delays in the frame generator
        /// </summary>
        private void SetDelays()
        {
            // A new command is built for each batch. Queuing all five elements lets one
            // PostCommandAndWait round trip return every value.
            ICommandGetProperty gpCommand = (ICommandGetProperty)(m_Handler.CommandFactory.GetCommand<ICommandGetProperty>());
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XNumberOfLanes);
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XClockToDataSkew);
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XData1Data0Delay);
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XData2Data0Delay);
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XData3Data0Delay);

            // Run
            m_Handler.PostCommandAndWait(gpCommand);

            // Values are read back only after PostCommandAndWait, because they are not on the
            // command until the posted query has run.
            NumberOfLanesType numLanes = PropertiesHelper.GetQuerySetValue(gpCommand, m_XNumberOfLanes);
            // The divisor comes from the frame generator's timing, not from the state core. If it
            // is 0.0, the double division yields infinity or NaN rather than throwing.
            double hsFreq = m_Mal.DPhyFrameGenerator.MipiTiming.HsFrequency;
            double clockDelay = PropertiesHelper.GetQuerySetValue(gpCommand, m_XClockToDataSkew);
            double delay1Data0 = PropertiesHelper.GetQuerySetValue(gpCommand, m_XData1Data0Delay);
            double delay2Data0 = PropertiesHelper.GetQuerySetValue(gpCommand, m_XData2Data0Delay);
            double delay3Data0 = PropertiesHelper.GetQuerySetValue(gpCommand, m_XData3Data0Delay);

            // Each lane count sets the Clock delay and one more data lane per extra lane. Data0
            // never gets a delay here. For example, with LANE3, clockDelay 0.25, delay1 0.5,
            // delay2 1.0 and hsFreq 2.0, Clock gets 0.125, Data1 gets 0.25 and Data2 gets 0.5.
            // Data3 is left unset even though its value was queried. Any other enum value falls to
            // default and sets no delays.
            switch (numLanes)
            {
                case NumberOfLanesType.LANE1:
                    m_Mal.DPhyFrameGenerator.SetDelay("Clock", clockDelay / hsFreq);
                    break;

                case NumberOfLanesType.LANE2:
                    m_Mal.DPhyFrameGenerator.SetDelay("Clock", clockDelay / hsFreq);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data1", delay1Data0 / hsFreq);
                    break;

                case NumberOfLanesType.LANE3:
                    m_Mal.DPhyFrameGenerator.SetDelay("Clock", clockDelay / hsFreq);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data1", delay1Data0 / hsFreq);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data2", delay2Data0 / hsFreq);
                    break;

                case NumberOfLanesType.LANE4:
                    m_Mal.DPhyFrameGenerator.SetDelay("Clock", clockDelay / hsFreq);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data1", delay1Data0 / hsFreq);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data2", delay2Data0 / hsFreq);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data3", delay3Data0 / hsFreq);
                    break;

                default:
                    break;
            }
        }
        private void SetSkews()
        {
            // Get the AWG type
            ICommandGetProperty gpCommand = (ICommandGetProperty)(m_Handler.CommandFactory.GetCommand<ICommandGetProperty>());
            // The model is queried on its own because it decides which skew batch is built next.
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgModel);

            // Run
            m_Handler.PostCommandAndWait(gpCommand);

            AwgModelType placId = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgModel);

            // Only two models are handled. Any other value leaves every skew unset and reports no
            // error.
            switch (placId)
            {
                case AwgModelType.M8190: SetM8190ASkews(); break;
                case AwgModelType.M8195: SetM8195ASkews(); break;
            }
        }
        /// <summary>
        /// Writes four skews to frame generator indices 0–3, using channels 1 and 2 of modules 1
        /// and 2. Lane count and clock separation are not checked on this path.
        /// </summary>
        private void SetM8190ASkews()
        {
            // Retrieve skew values
            ICommandGetProperty gpCommand = (ICommandGetProperty)(m_Handler.CommandFactory.GetCommand<ICommandGetProperty>());
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod1Channel1);    // Clock+            
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod1Channel2);    // Data0+
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod2Channel1);    // Data1+
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod2Channel2);    // Data2+

            // Run
            m_Handler.PostCommandAndWait(gpCommand);

            // Set the skews in the frame generator
            double clockPlus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod1Channel1);    // Clock+            
            double data0Plus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod1Channel2);    // Data0+
            double data1Plus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod2Channel1);    // Data1+
            double data2Plus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod2Channel2);    // Data2+

            // The index order is Clock, then Data0, Data1 and Data2, matching the order the values
            // were queried.
            m_Mal.DPhyFrameGenerator.SetSkew(0, clockPlus);
            m_Mal.DPhyFrameGenerator.SetSkew(1, data0Plus);
            m_Mal.DPhyFrameGenerator.SetSkew(2, data1Plus);
            m_Mal.DPhyFrameGenerator.SetSkew(3, data2Plus);
        }
        /// <summary>
        /// Queries all twelve channel skews, plus the lane count and the clock-separation flag, in
        /// one batch. The indices written depend on those two settings. Indices 0–3 are always
        /// written, and indices 4–7 and 8–11 are written only under the conditions below.
        /// </summary>
        private void SetM8195ASkews()
        {
            // Retrieve skew values
            ICommandGetProperty gpCommand = (ICommandGetProperty)(m_Handler.CommandFactory.GetCommand<ICommandGetProperty>());
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XNumberOfLanes);
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XClockSeparateMod);
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod1Channel1);       // Clock+
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod1Channel2);       // Data0+
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod1Channel3);       // Data1+
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod1Channel4);       // Data2+
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod2Channel1);       // Data3+
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod2Channel2);       
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod2Channel3);        
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod2Channel4);       
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod3Channel1);       
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod3Channel2);       
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod3Channel3);        
            PropertiesHelper.AddQueryGetPropertyValue(gpCommand, m_XAwgMod3Channel4);       

            // Run
            m_Handler.PostCommandAndWait(gpCommand);

            // Set the skews in the frame generator
            NumberOfLanesType numLanes = PropertiesHelper.GetQuerySetValue(gpCommand, m_XNumberOfLanes);
            // These two settings are read in the same batch so that they match the skew values
            // taken in this run.
            bool separateMod = PropertiesHelper.GetQuerySetValue(gpCommand, m_XClockSeparateMod);
            double clockPlus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod1Channel1);       // Clock+
            double data0Plus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod1Channel2);       // Data0+
            double data1Plus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod1Channel3);       // Data1+
            double data2Plus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod1Channel4);       // Data2+
            double data3Plus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod2Channel1);       // Data3+
            // The minus-side values come from module 2 channels 2–4 and module 3 channels 1–2.
            // Module 3 channels 3 and 4 have no lane label and are passed to indices 10 and 11 as
            // they are.
            double clockMinus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod2Channel2);
            double data0Minus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod2Channel3);
            double data1Minus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod2Channel4);
            double data2Minus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod3Channel1);
            double data3Minus = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod3Channel2);
            double mod3Channel3 = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod3Channel3);
            double mod3Channel4 = PropertiesHelper.GetQuerySetValue(gpCommand, m_XAwgMod3Channel4);

            m_Mal.DPhyFrameGenerator.SetSkew(0, clockPlus);
            m_Mal.DPhyFrameGenerator.SetSkew(1, data0Plus);
            m_Mal.DPhyFrameGenerator.SetSkew(2, data1Plus);
            m_Mal.DPhyFrameGenerator.SetSkew(3, data2Plus);

            // Indices 4–7 are written when the clock is separated or the lane enum's integer value
            // is above 1. Which lane counts pass that test depends on the enum's underlying
            // values.
            if (separateMod || (int)numLanes > 1)
            {
                m_Mal.DPhyFrameGenerator.SetSkew(4, data3Plus);
                m_Mal.DPhyFrameGenerator.SetSkew(5, clockMinus);
                m_Mal.DPhyFrameGenerator.SetSkew(6, data0Minus);
                m_Mal.DPhyFrameGenerator.SetSkew(7, data1Minus);
            }
            // Because && binds tighter than ||, this reads as (separateMod && LANE3) || LANE4.
            // LANE4 writes indices 8–11 in every case, and LANE3 does so only with a separated
            // clock. For example, LANE3 with separateMod false skips 8–11.
            if (separateMod && numLanes == NumberOfLanesType.LANE3 || numLanes == NumberOfLanesType.LANE4)
            {
                m_Mal.DPhyFrameGenerator.SetSkew(8, data2Minus);
                m_Mal.DPhyFrameGenerator.SetSkew(9, data3Minus);
                m_Mal.DPhyFrameGenerator.SetSkew(10, mod3Channel3);
                m_Mal.DPhyFrameGenerator.SetSkew(11, mod3Channel4);
            }
        }
        #endregion // IOverlappedCommand interface and Command Abstract Methods

        #region // Abort interface--not IDisposable 
        /// <summary>
        /// Called when an asynchronous command is to abort from Plugin Thread
        /// </summary>
        public void Cancel()
        {
            // The generator is aborted first, and then the status is changed. Go leaves Cancelled
            // in place at its end, so a cancel during a run stays the final status.
            m_Mal.DPhyFrameGenerator.Abort();

            // Abort the current function that is running
            m_Status = OverlappedCommandState.Cancelled;

            // The plugin-wide run status is also marked Aborted, alongside this command's own
            // status.
            m_Mal.PluginModel.RunStatus = Agilent.SeriesM80XX.Api.ApplicationPlugins.RunStatus.Aborted;
        }
        #endregion

        #region // IDisposable interface

        /// <summary>
        /// Releases the command
        /// </summary>
        public void Dispose()
        {
            // Locking on this instance makes concurrent calls set the flag once. Only the flag and
            // finalization suppression change here, and the handler and abstraction layer are left
            // untouched.
            lock (this)
            {
                if (m_Disposed == false)
                {
                    m_Disposed = true;

                    // Suppressing finalization once the flag is set means repeated Dispose calls
                    // do nothing further.
                    GC.SuppressFinalize(this);
                }
            }
        }

        #endregion
    }
}
