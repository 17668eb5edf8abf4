/*
 * Pushes the editor's stored D-PHY settings onto the signal generator hardware when the Go command
 * runs. The constructor resolves every setting once into XElement handles through the containing
 * handler. Go takes the module layer for the handler's location, checks the connection and
 * license, and calls ApplyConfigurationOnAwgs. That method stops the frame generator and then
 * sends timings, levels, sync word, pattern, transition times, jitter, interference, disturbances,
 * spike, delay and skew in a fixed order, each step reading its values through its own posted
 * get-property command. Cancel aborts the generator and sets m_Status, which the apply sequence
 * and Go check before they finish.
 */
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using TelbeRen.DPhyEditor.Utilities;
using TelbeRen.ValiFrame.Instruments;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    /// <summary>
    /// Runs as an overlapped command. Go can block for the whole apply, while Cancel does not take
    /// m_LockGoMethod, so Cancel can run while Go is inside the apply. The two coordinate only
    /// through m_Status, m_LockStatusFlag and the frame generator's Abort. Apart from m_Mal and
    /// m_Status the class keeps no per-run data, and every setting is read from the handler again
    /// on each Go.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyIscApplyCommand : CustomCommandBase,
                                  IOverlappedCommand
    {
        #region Member Variables

        /// <summary>
        /// Supplies the property handles, the command factory used for each get-property query,
        /// PostCommandAndWait, the location and the module layer lookup. It is set first in the
        /// constructor because every handle lookup goes through it.
        /// </summary>
        private ICommandActionHandler m_Handler;
        /// <summary>
        /// Passed to the AccessLock that Go holds for its whole using block, catch included. Cancel
        /// and the Status getter never use it.
        /// </summary>
        private readonly Mutex m_LockGoMethod = new Mutex();
        /// <summary>
        /// Guards the write in Cancel and the check-then-write at the end of Go. Without it, Go
        /// could replace a Cancelled value set between its check and its assignment. The reads in
        /// the Status getter and ApplyConfigurationOnAwgs do not take this lock.
        /// </summary>
        private readonly Object m_LockStatusFlag = new Object();
        /// <summary>
        /// Fetched again at the start of every Go. Cancel and all apply helpers reach the frame
        /// generator, the voltage level list and the plugin model through it, so Cancel depends on
        /// Go having set it at least once.
        /// </summary>
        private DPhyModuleAbstractionLayer m_Mal;

        #endregion Member Variables

        #region members
        /// <summary>
        /// Written by Go and Cancel. InProgress is set at the start of Go, Done only when no
        /// exception occurs and no Cancel came in, and Aborted by Cancel.
        /// </summary>
        public OverlappedCommandState Status
        {
            get
            {
                // Returns the field directly, without taking m_LockStatusFlag.
                return m_Status;
            }
        }
        /// <summary>
        /// Holds the enum's default value until Go first sets it to Running. Go's catch block does
        /// not write it, so after an exception it stays Running, or Cancelled if Cancel ran in the
        /// meantime.
        /// </summary>
        OverlappedCommandState m_Status;

        /// <summary>
        /// Handles from the "AWG Setup" section. m_XCalibratedValues is the global calibrated flag,
        /// combined by logical OR with the feature's own calibrated flag in the signal-level,
        /// sinusoidal jitter, random jitter and spike steps, so either flag being true makes those
        /// calls calibrated.
        /// </summary>
        XElement m_XAwgModel;
        XElement m_XNumberOfDataLanes;

        XElement m_XCalibratedValues;
        XElement m_XKeepClockSeparate;

        /// <summary>
        /// Both mode handles are read twice per Go. ConvertPluginPatternMode reads them to pick the
        /// timing mode, and LoadPattern reads them again to choose how the pattern data is loaded.
        /// </summary>
        XElement m_XPatternMode;
        XElement m_XSkewCalMode;

        /// <summary>
        /// m_XHsSyncWord is read on its own through GetHsSyncWord. The data strings and framing
        /// flags below are read together in LoadPattern.
        /// </summary>
        XElement m_XHsData;
        XElement m_XLpData;
        XElement m_XHsSyncWord;

        XElement m_XLsbFirst;
        XElement m_XManualLpFraming;
        XElement m_XSequenceFileName;
        XElement m_XTriggeredStart;
        XElement m_XSequenceStartBlock;

        /// <summary>
        /// Both rates use the property name "DataRate", so only the section string tells the HS
        /// handle from the LP one. m_XHsDataRate is also the divisor for every delay in ApplyDelay.
        /// </summary>
        XElement m_XHsDataRate;
        XElement m_XLpDataRate;

        /// <summary>
        /// Read together in ApplyTransitionTime, and one at a time by GetHsTtcValue and
        /// GetLpTtcValue.
        /// </summary>
        XElement m_XHsTtc;
        XElement m_XLpTtc;

        /// <summary>
        /// GetTimings queues all of these in one command and copies each one into the MipiTimings
        /// member of matching meaning.
        /// </summary>
        XElement m_XClockPrepareLength;
        XElement m_XClockZeroLength;
        XElement m_XClockPreLength;
        XElement m_XClockPostLength;
        XElement m_XClockTrailLength;
        XElement m_XClockMissLength;
        XElement m_XZeroLength;
        XElement m_XPrepareLength;
        XElement m_XTrailLength;
        XElement m_XExitLength;
        XElement m_XWakeupLength;
        XElement m_XInitLength;
        XElement m_XInitSkewCalLength;
        XElement m_XPeriodicSkewCalLength;

        /// <summary>
        /// Lane-group level handles. ApplyESpike also reads the LP high and low levels, as the
        /// references it subtracts from or to get the spike energy.
        /// </summary>
        XElement m_XSLevelLane;
        XElement m_XSLevelSignal;
        XElement m_XSLevelLpHighLevel;
        XElement m_XSLevelLpLowLevel;
        XElement m_XSLevelHsCommonLevel;
        XElement m_XSLevelHsDiffSwing;
        XElement m_XSLevelCalibratedValues;

        /// <summary>
        /// The sinusoidal handles feed ApplySinusoidalJitter and the random ones feed
        /// ApplyRandomJitter. In that set, m_XRjAmplitude holds the property named
        /// RandomJitterStdDev.
        /// </summary>
        XElement m_XSjEnabled;
        XElement m_XSjLane;
        XElement m_XSjAmplitude;
        XElement m_XSjFrequency;
        XElement m_XSjCalibratedValues;
        XElement m_XRjEnabled;
        XElement m_XRjLane;
        XElement m_XRjAmplitude;
        XElement m_XRjCalibratedValues;

        /// <summary>
        /// Read together by ApplyIntersymbolInterference. The file path is sent only while the
        /// enabled flag is true.
        /// </summary>
        XElement m_XIsiEnabled;
        XElement m_XIsiFilePath;
        XElement m_XIsiAttenuation;
        XElement m_XIsiTimeScaling;

        /// <summary>
        /// ApplySignalInterference turns the lane (a CompleteLaneType) and the pair (a
        /// LaneSignalType) into a target name with an optional p or n suffix.
        /// </summary>
        XElement m_XSignalInterferenceEnabled;
        XElement m_XSignalInterferenceLane;
        XElement m_XSignalInterferenceLanePair;
        XElement m_XSignalInterferenceMode;
        XElement m_XSignalInterferenceAmplitude;
        XElement m_XSignalInterferenceFrequency;

        /// <summary>
        /// The m_XESpike handles feed ApplyESpike. The pulse width and HS disturbance handles feed
        /// ApplyDisturbances.
        /// </summary>
        XElement m_XLpPulseWidth;
        XElement m_XESpikeMode;
        XElement m_XESpikeArea;
        XElement m_XESpikeLogic1InputVoltage;
        XElement m_XESpikeLogic0InputVoltage;
        XElement m_XESpikeCalibratedValues;
        XElement m_XHsDisturbanceEnabled;
        XElement m_XHsDisturbedLane;
        XElement m_XHsDisturbanceInitPattern;
        XElement m_XHsDisturbanceExitPattern;

        /// <summary>
        /// Each of these is divided by the HS data rate before it reaches the generator.
        /// </summary>
        XElement m_XClockToDataSkew;
        XElement m_XData1Data0Delay;
        XElement m_XData2Data0Delay;
        XElement m_XData3Data0Delay;

        /// <summary>
        /// Three modules of four channels each. ApplySkew maps them onto generator skew indices 0
        /// to 11, depending on model, lane count and the separate-clock flag.
        /// </summary>
        XElement m_XAwgMod1Channel1;
        XElement m_XAwgMod1Channel2;
        XElement m_XAwgMod1Channel3;
        XElement m_XAwgMod1Channel4;
        XElement m_XAwgMod2Channel1;
        XElement m_XAwgMod2Channel2;
        XElement m_XAwgMod2Channel3;
        XElement m_XAwgMod2Channel4;
        XElement m_XAwgMod3Channel1;
        XElement m_XAwgMod3Channel2;
        XElement m_XAwgMod3Channel3;
        XElement m_XAwgMod3Channel4;
        #endregion

        /// <summary>
        /// Only XElement handles are stored here. Every value is fetched later, during Go, through
        /// a posted get-property command. Each Get method assigns its own fields, so their relative
        /// order does not matter, but all of them must follow the m_Handler assignment.
        /// </summary>
        public DPhyIscApplyCommand(ICommandActionHandler containingHandler)
        {
            m_Handler = containingHandler;
            this.GetStateCoreLinkProperties();
            this.GetStateCoreDataPatternProperties();
            this.GetStateCoreDataRateAndTtcProperties();
            this.GetStateCoreProtocolTimingsProperties();
            this.GetStateCoreSignalLevelsProperties();
            this.GetStateCoreJitterProperties();
            this.GetStateCoreIntersymbolInterference();
            this.GetStateCoreSignalInterferenceProperties();
            this.GetStateCoreDisturbancesProperties();
            this.GetStateCoreDelayProperties();
            this.GetStateCoreSkewProperties();

        }

        /// <summary>
        /// Each lookup passes a group, section and property name. The returned handle is what the
        /// apply steps later give to AddQueryGetPropertyValue and GetQuerySetValue, so these
        /// strings must match the names the handler holds.
        /// </summary>
        private void GetStateCoreLinkProperties()
        {
            m_XAwgModel = m_Handler.GetProperty("DPHY1.Link", "AWG Setup", "AwgModel");
            m_XNumberOfDataLanes = m_Handler.GetProperty("DPHY1.Link", "AWG Setup", "Lanes");
            m_XCalibratedValues = m_Handler.GetProperty("DPHY1.Link", "AWG Setup", "CalibratedValues");
            m_XKeepClockSeparate = m_Handler.GetProperty("DPHY1.Link", "AWG Setup", "ClockSeparated");
        }



        /// <summary>
        /// HsSync becomes the argument of SetSyncByte, and HsSyncLsbFirst sets the generator's
        /// LsbFirst property in LoadPattern.
        /// </summary>
        private void GetStateCoreDataPatternProperties()
        {
            m_XPatternMode = m_Handler.GetProperty("DPHY1.Data", "Pattern", "PatternMode");
            m_XSkewCalMode = m_Handler.GetProperty("DPHY1.Data", "Pattern", "SkewCalMode");
            m_XHsData = m_Handler.GetProperty("DPHY1.Data", "Pattern", "HsData");
            m_XLpData = m_Handler.GetProperty("DPHY1.Data", "Pattern", "LpData");
            m_XHsSyncWord = m_Handler.GetProperty("DPHY1.Data", "Pattern", "HsSync");

            m_XLsbFirst = m_Handler.GetProperty("DPHY1.Data", "Pattern", "HsSyncLsbFirst");
            m_XManualLpFraming = m_Handler.GetProperty("DPHY1.Data", "Pattern", "ManualLpFraming");
            m_XSequenceFileName = m_Handler.GetProperty("DPHY1.Data", "Pattern", "SequenceFileName");
            m_XTriggeredStart = m_Handler.GetProperty("DPHY1.Data", "Pattern", "TriggeredStart");
            m_XSequenceStartBlock = m_Handler.GetProperty("DPHY1.Data", "Pattern", "SequenceStartBlock");
        }


        /// <summary>
        /// The section string, "High Speed Mode" or "Low Power Mode", is what separates the two
        /// DataRate properties and the two TTC properties.
        /// </summary>
        private void GetStateCoreDataRateAndTtcProperties()
        {
            m_XHsDataRate = m_Handler.GetProperty("DPHY1.Link", "High Speed Mode", "DataRate");
            m_XLpDataRate = m_Handler.GetProperty("DPHY1.Link", "Low Power Mode", "DataRate");
            m_XHsTtc = m_Handler.GetProperty("DPHY1.Link", "High Speed Mode", "HsTtc");
            m_XLpTtc = m_Handler.GetProperty("DPHY1.Link", "Low Power Mode", "LpTtc");
        }

        /// <summary>
        /// All fourteen protocol timing lengths come from one section and are read back together in
        /// GetTimings.
        /// </summary>
        private void GetStateCoreProtocolTimingsProperties()
        {
            m_XClockPrepareLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockPrepareLength");
            m_XClockZeroLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockZeroLength");
            m_XClockPreLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockPreLength");
            m_XClockPostLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockPostLength");
            m_XClockTrailLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockTrailLength");
            m_XClockMissLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockMissLength");
            m_XPrepareLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "PrepareLength");
            m_XZeroLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ZeroLength");
            m_XTrailLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "TrailLength");
            m_XExitLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "ExitLength");
            m_XWakeupLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "WakeupLength");
            m_XInitLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "InitLength");
            m_XInitSkewCalLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "InitialSkewCalLength");
            m_XPeriodicSkewCalLength = m_Handler.GetProperty("DPHY1.Link", "Protocol Timings", "PeriodicSkewCalLength");
        }

        /// <summary>
        /// ApplySignalLevels uses the Lane and Signal selections to decide which voltage level
        /// entries and which generator targets get written.
        /// </summary>
        private void GetStateCoreSignalLevelsProperties()
        {
            m_XSLevelLane = m_Handler.GetProperty("DPHY1.Lane", "Signal Levels", "Lane");
            m_XSLevelSignal = m_Handler.GetProperty("DPHY1.Lane", "Signal Levels", "Signal");
            m_XSLevelLpHighLevel = m_Handler.GetProperty("DPHY1.Lane", "Signal Levels", "LowPowerHighLevel");
            m_XSLevelLpLowLevel = m_Handler.GetProperty("DPHY1.Lane", "Signal Levels", "LowPowerLowLevel");
            m_XSLevelHsCommonLevel = m_Handler.GetProperty("DPHY1.Lane", "Signal Levels", "HighSpeedCommonLevel");
            m_XSLevelHsDiffSwing = m_Handler.GetProperty("DPHY1.Lane", "Signal Levels", "HighSpeedDifferentialSwing");
            m_XSLevelCalibratedValues = m_Handler.GetProperty("DPHY1.Lane", "Signal Levels", "CalibratedValues");
        }
        /// <summary>
        /// The lane handles here are read as ReducedLaneType, unlike the signal-level lane, which
        /// is a CompleteLaneType.
        /// </summary>
        private void GetStateCoreJitterProperties()
        {
            m_XSjEnabled = m_Handler.GetProperty("DPHY1.Lane", "Jitter", "SinusoidalJitterEnabled");
            m_XSjLane = m_Handler.GetProperty("DPHY1.Lane", "Jitter", "SinusoidalJitterLane");
            m_XSjAmplitude = m_Handler.GetProperty("DPHY1.Lane", "Jitter", "SinusoidalJitterAmplitude");
            m_XSjFrequency = m_Handler.GetProperty("DPHY1.Lane", "Jitter", "SinusoidalJitterFrequency");
            m_XSjCalibratedValues = m_Handler.GetProperty("DPHY1.Lane", "Jitter", "SinusoidalJitterCalibratedValues");
            m_XRjEnabled = m_Handler.GetProperty("DPHY1.Lane", "Jitter", "RandomJitterEnabled");
            m_XRjLane = m_Handler.GetProperty("DPHY1.Lane", "Jitter", "RandomJitterLane");
            m_XRjAmplitude = m_Handler.GetProperty("DPHY1.Lane", "Jitter", "RandomJitterStdDev");
            m_XRjCalibratedValues = m_Handler.GetProperty("DPHY1.Lane", "Jitter", "RandomJitterCalibratedValues");
        }
        /// <summary>
        /// The S-parameter file path is only passed on while IsiEnabled is true.
        /// </summary>
        private void GetStateCoreIntersymbolInterference()
        {
            m_XIsiEnabled = m_Handler.GetProperty("DPHY1.Lane", "Intersymbol Interference", "IsiEnabled");
            m_XIsiFilePath = m_Handler.GetProperty("DPHY1.Lane", "Intersymbol Interference", "IsiSParameterFilePath");
            m_XIsiAttenuation = m_Handler.GetProperty("DPHY1.Lane", "Intersymbol Interference", "IsiAttenuation");
            m_XIsiTimeScaling = m_Handler.GetProperty("DPHY1.Lane", "Intersymbol Interference", "IsiTimeScaling");
        }
        /// <summary>
        /// All six handles are queried in one command, but lane, pair, mode, amplitude and
        /// frequency are read back only when Enabled is true.
        /// </summary>
        private void GetStateCoreSignalInterferenceProperties()
        {
            m_XSignalInterferenceEnabled = m_Handler.GetProperty("DPHY1.Lane", "Signal Interference", "Enabled");
            m_XSignalInterferenceLane = m_Handler.GetProperty("DPHY1.Lane", "Signal Interference", "Lane");
            m_XSignalInterferenceLanePair = m_Handler.GetProperty("DPHY1.Lane", "Signal Interference", "LanePair");
            m_XSignalInterferenceMode = m_Handler.GetProperty("DPHY1.Lane", "Signal Interference", "Mode");
            m_XSignalInterferenceAmplitude = m_Handler.GetProperty("DPHY1.Lane", "Signal Interference", "Amplitude");
            m_XSignalInterferenceFrequency = m_Handler.GetProperty("DPHY1.Lane", "Signal Interference", "Frequency");
        }
        /// <summary>
        /// The two pattern handles are read only when HsDisturbanceEnabled is true.
        /// </summary>
        private void GetStateCoreDisturbancesProperties()
        {
            m_XLpPulseWidth = m_Handler.GetProperty("DPHY1.Lane", "Disturbances", "LpPulseWidth");
            m_XESpikeMode = m_Handler.GetProperty("DPHY1.Lane", "Disturbances", "ESpikeMode");
            m_XESpikeArea = m_Handler.GetProperty("DPHY1.Lane", "Disturbances", "ESpikeArea");
            m_XESpikeLogic1InputVoltage = m_Handler.GetProperty("DPHY1.Lane", "Disturbances", "Logic1InputVoltage");
            m_XESpikeLogic0InputVoltage = m_Handler.GetProperty("DPHY1.Lane", "Disturbances", "Logic0InputVoltage");
            m_XESpikeCalibratedValues = m_Handler.GetProperty("DPHY1.Lane", "Disturbances", "ESpikeCalibratedValues");
            m_XHsDisturbanceEnabled = m_Handler.GetProperty("DPHY1.Lane", "Disturbances", "HsDisturbanceEnabled");
            m_XHsDisturbedLane = m_Handler.GetProperty("DPHY1.Lane", "Disturbances", "HsDisturbedLane");

            m_XHsDisturbanceInitPattern = m_Handler.GetProperty("DPHY1.Lane", "Disturbances", "HsDisturbanceInitPattern");
            m_XHsDisturbanceExitPattern = m_Handler.GetProperty("DPHY1.Lane", "Disturbances", "HsDisturbanceExitPattern");
        }
        /// <summary>
        /// ClockToDataSkew and the three data delays are all divided by the HS data rate in
        /// ApplyDelay.
        /// </summary>
        private void GetStateCoreDelayProperties()
        {
            m_XClockToDataSkew = m_Handler.GetProperty("DPHY1.Lane", "Delay", "ClockToDataSkew");
            m_XData1Data0Delay = m_Handler.GetProperty("DPHY1.Lane", "Delay", "DataDelay1");
            m_XData2Data0Delay = m_Handler.GetProperty("DPHY1.Lane", "Delay", "DataDelay2");
            m_XData3Data0Delay = m_Handler.GetProperty("DPHY1.Lane", "Delay", "DataDelay3");
        }
        /// <summary>
        /// The model and lane count decide which of these twelve channels ApplySkew sends.
        /// </summary>
        private void GetStateCoreSkewProperties()
        {
            m_XAwgMod1Channel1 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod1Channel1");
            m_XAwgMod1Channel2 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod1Channel2");
            m_XAwgMod1Channel3 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod1Channel3");
            m_XAwgMod1Channel4 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod1Channel4");
            m_XAwgMod2Channel1 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod2Channel1");
            m_XAwgMod2Channel2 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod2Channel2");
            m_XAwgMod2Channel3 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod2Channel3");
            m_XAwgMod2Channel4 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod2Channel4");
            m_XAwgMod3Channel1 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod3Channel1");
            m_XAwgMod3Channel2 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod3Channel2");
            m_XAwgMod3Channel3 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod3Channel3");
            m_XAwgMod3Channel4 = m_Handler.GetProperty("DPHY1.Lane", "Skew", "AwgMod3Channel4");
        }

        /// <summary>
        /// Executes this command, adding any relevant messages to the supplied execution state.
        /// <para>
        /// The purpose of this method is to execute the command when supporting the IProtocol.Go command execution protocol
        /// </para>
        /// </summary>
        public override IExecutionState Go()
        {
            // Starts as Ok. The not-connected, missing-license and exception paths each append one
            // entry, and the same object is returned on every path.
            IExecutionState executionState = ExecutionState.Ok();
            // Sets the calling thread's culture to invariant for the rest of the apply, so numbers
            // formatted or parsed on this thread use a period as the decimal separator. The
            // previous culture is not restored afterwards.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // The lock spans both the try and the catch, so the error entry for an exception is
            // also built while the lock is held.
            using (new AccessLock(m_LockGoMethod))
            {
                try
                {
                    // Written without m_LockStatusFlag, at the start of every Go. A Cancel that
                    // finished before this point is therefore replaced by Running.
                    m_Status = OverlappedCommandState.Running;

                    // mal
                    m_Mal = m_Handler.GetModuleAbstractionLayerData(m_Handler.Location) as DPhyModuleAbstractionLayer;

                    // connected
                    if (m_Mal.PluginModel.IsConnected)
                    {
                        // license
                        if (m_Mal.PluginModel.LicenseAvailable == false)
                        {
                            // Reached only while the cached flag on the plugin model is false.
                            // Once an option check succeeds, the flag stays true there and later
                            // calls skip this query.
                            HashSet<string> availableOptions = new HashSet<string>();
                            // The set starts empty and is filled with the options the environment
                            // reports for the given module. If nothing is added, the flag below
                            // stays false.
                            m_Mal.PluginModel.Environment.GetAvailableOptions("M8085A", availableOptions);
                            // Either of the two option codes is enough to set the flag.
                            m_Mal.PluginModel.LicenseAvailable = availableOptions.Contains("DT1") || availableOptions.Contains("DTA");
                        }

                        // license check
                        if (m_Mal.PluginModel.LicenseAvailable)
                        {
                            // Reached only with a connection and a license. Any exception thrown
                            // inside, such as LoadPattern's sequence file checks, is caught below.
                            this.ApplyConfigurationOnAwgs();
                        }
                        // license check - missing
                        else
                        {
                            // A missing license is reported in the execution state, not thrown, so
                            // Go still goes on to set Complete below.
                            executionState.Append(300, 59060, "Keysight D-PHY editor license is missing");
                        }
                    }
                    // not connected
                    else
                    {
                        // AppendLine is used, so the message stored in the execution state ends
                        // with a line break.
                        StringBuilder errorMessageText = new StringBuilder();
                        errorMessageText.AppendLine(Properties.Resources.NotConnectedExceptionMessage);
                        // A missing connection is also reported without throwing, and no hardware
                        // step runs.
                        executionState.Append(-241, 58080, errorMessageText.ToString());
                    }

                    // A Cancel that came in during the apply keeps its Cancelled status.
                    lock (m_LockStatusFlag)
                    {
                        // Reached on every path that did not throw, including not connected and
                        // missing license. Complete therefore means Go ended without an exception,
                        // not that the hardware was configured.
                        if (m_Status != OverlappedCommandState.Cancelled)
                            m_Status = OverlappedCommandState.Complete;
                    }
                }
                catch (Exception exception)
                {
                    // Covers every exception from the apply. That includes the case where the
                    // module layer is not a DPhyModuleAbstractionLayer: 'as' then yields null and
                    // the next member access throws. The entry holds the resource text, a line
                    // break, a space and the exception message.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(Properties.Resources.ApplyCommandExceptionMessage);
                    sb.AppendFormat(" {0}", exception.Message);
                    executionState.Append(-233, 58034, sb.ToString());
                }
            }

            // Returned after the using block has ended and the lock is released.
            return executionState;
        }

        private void ApplyConfigurationOnAwgs()
        {
            // Stops the generator before any setting changes. Every later step writes into the
            // stopped generator, and nothing in this method starts it again.
            m_Mal.DPhyFrameGenerator.Stop();
            // Reads the timings once and passes the same object to SetTimings and to
            // CalculatePatternParameter (with false), so the pattern parameters are computed from
            // exactly the values just set.
            MipiTimings mipiTimings = GetTimings();
            m_Mal.DPhyFrameGenerator.SetTimings(mipiTimings);
            m_Mal.DPhyFrameGenerator.CalculatePatternParameter(mipiTimings,false);

            // Levels go in before the sync byte and the pattern, using the lane selection and lane
            // count read inside ApplySignalLevels.
            this.ApplySignalLevels();
            m_Mal.DPhyFrameGenerator.SetSyncByte(GetHsSyncWord());
            // May throw for Frames or FCHCLock without a usable sequence file. The timings, levels
            // and sync byte already sent stay on the generator, and no later step in this method
            // runs.
            LoadPattern();
            // Each step from here to ApplySkew posts its own get-property command and configures
            // one feature. None of them checks m_Status, so a Cancel that arrives during them is
            // first noticed after ApplySkew.
            ApplyTransitionTime();
            ApplySinusoidalJitter();
            ApplyRandomJitter();
            ApplySignalInterference();
            ApplyIntersymbolInterference();
            ApplyDisturbances();
            ApplyESpike();
            ApplyDelay();
            ApplySkew();
            // After a Cancel, SetAwgTiming, ApplyDelays and StoreSequence are all skipped. The
            // method returns normally and Go keeps the Cancelled status.
            if(m_Status == OverlappedCommandState.Cancelled)
                return;
            // The second check catches a Cancel that arrived while SetAwgTiming was running.
            m_Mal.DPhyFrameGenerator.SetAwgTiming();
            if(m_Status == OverlappedCommandState.Cancelled)
                return;
            // StoreSequence runs only when ApplyDelays returns false. A true result ends the
            // method without storing.
            if(m_Mal.DPhyFrameGenerator.ApplyDelays() == false)
                m_Mal.DPhyFrameGenerator.StoreSequence("@Instrument");
        }

        /// <summary>
        /// Queues sixteen properties in one command, so every rate and length comes from a single
        /// post. The pattern mode is read by ConvertPluginPatternMode in a separate post.
        /// </summary>
        private MipiTimings GetTimings()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();

            // Frequencies
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XLpDataRate);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XHsDataRate);

            //Lengths
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XPrepareLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XZeroLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XTrailLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XExitLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XClockPrepareLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XClockZeroLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XClockPreLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XClockPostLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XClockTrailLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XClockMissLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XWakeupLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XInitLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XInitSkewCalLength);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XPeriodicSkewCalLength);

            // Post command
            m_Handler.PostCommandAndWait(commandGetProperty);

            // Filled only after the post has returned. Each member receives the value read for its
            // handle, with no unit conversion here.
            MipiTimings mipiTiming = new MipiTimings();

            // Map Mode
            mipiTiming.Mode = ConvertPluginPatternMode();

            // The LP and HS data rates are stored as the LpFrequency and HsFrequency members,
            // exactly as read.
            mipiTiming.LpFrequency = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XLpDataRate);
            mipiTiming.HsFrequency = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XHsDataRate);
            // Map Timing
            //Frame
            mipiTiming.T_HsPrepare = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XPrepareLength);
            // These four lengths fill the T_Hs members: zero, trail and exit follow prepare, which
            // is assigned just above.
            mipiTiming.T_HsZero = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XZeroLength);
            mipiTiming.T_HsTrail = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XTrailLength);
            mipiTiming.T_HsExit = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XExitLength);

            // Clock
            mipiTiming.T_ClockPrepare = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XClockPrepareLength);
            // The six clock lengths fill the clock members. The miss length goes to T_ClkMiss.
            mipiTiming.T_ClockZero = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XClockZeroLength);
            mipiTiming.T_ClockPre = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XClockPreLength);
            mipiTiming.T_ClockPost = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XClockPostLength);
            mipiTiming.T_ClockTrail = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XClockTrailLength);
            mipiTiming.T_ClkMiss = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XClockMissLength);

            // LpMode
            mipiTiming.T_Wakeup = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XWakeupLength);
            // Init length fills T_Init, following the wakeup length assigned just above.
            mipiTiming.T_Init = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XInitLength);

            // Skew Cal
            mipiTiming.T_InitialSkewCal = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XInitSkewCalLength);
            // The initial skew-calibration length is assigned just above; this one stores the
            // periodic length.
            mipiTiming.T_PeriodicSkewCal = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XPeriodicSkewCalLength);

            return mipiTiming;
        }

        #region helper functions

        /// <summary>
        /// Posts a single-property query. The string is handed unchanged to SetSyncByte in
        /// ApplyConfigurationOnAwgs.
        /// </summary>
        private string GetHsSyncWord()
        {
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XHsSyncWord);
            m_Handler.PostCommandAndWait(commandGetProperty);
            string hsSyncWord = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XHsSyncWord);
            return hsSyncWord;
        }

        /// <summary>
        /// Reads the HS TTC alone, with its own post. ApplyTransitionTime reads the same handle
        /// again as part of a two-value command.
        /// </summary>
        private double GetHsTtcValue()
        {
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XHsTtc);
            m_Handler.PostCommandAndWait(commandGetProperty);
            double hsTtc = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XHsTtc);
            return hsTtc;
        }
        /// <summary>
        /// Reads the LP TTC alone, the same way GetHsTtcValue does for HS.
        /// </summary>
        private double GetLpTtcValue()
        {
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XLpTtc);
            m_Handler.PostCommandAndWait(commandGetProperty);
            double lpTtc = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XLpTtc);
            return lpTtc;
        }

        #endregion


        private MipiModeE ConvertPluginPatternMode()
        {
            // Starts at Burst, which is also the result for any pattern mode that has no case
            // below.
            MipiModeE mode = MipiModeE.Burst;
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XPatternMode);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSkewCalMode);

            m_Handler.PostCommandAndWait(commandGetProperty);

            PatternModeType patternMode = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XPatternMode);
            bool skewMode = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSkewCalMode);
            // Skew calibration overrides the pattern mode: with SkewCalMode true the result is
            // Calibration whatever PatternMode holds.
            if(skewMode == true)
            {
                mode = MipiModeE.Calibration;
            }
            else
            {
                // PUREhs maps to Continuous, FCHCLock to HSLock, Frames to Frames, BCHClock to
                // ClockCont and Burst to Burst. For example, SkewCalMode false with PatternMode
                // FCHCLock yields HSLock.
                switch(patternMode)
                {
                    case PatternModeType.PUREhs:
                        mode = MipiModeE.Continuous;
                        break;
                    case PatternModeType.FCHCLock:
                        mode = MipiModeE.HSLock;
                        break;
                    case PatternModeType.Frames:
                        mode = MipiModeE.Frames;
                        break;
                    case PatternModeType.BCHClock:
                        mode = MipiModeE.ClockCont;
                        break;
                    case PatternModeType.Burst:
                        mode = MipiModeE.Burst;
                        break;
                    default:
                        mode = MipiModeE.Burst;
                        break;
                }

            }
            return mode;
        }

        private void LoadPattern()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            // Reads ten properties in one post. The pattern and skew modes are read again here
            // rather than reused from ConvertPluginPatternMode's earlier post in the same Go.
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgModel);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XPatternMode);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSkewCalMode);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSequenceFileName);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XHsData);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XLpData);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XLsbFirst);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XManualLpFraming);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XTriggeredStart);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSequenceStartBlock);

            // Post command
            m_Handler.PostCommandAndWait(commandGetProperty);
            AwgModelType awgModel = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgModel);
            PatternModeType patternMode = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XPatternMode);
            string fileName = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSequenceFileName);
            string dataSequence = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XHsData);
            string lpData = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XLpData);

            bool skewMode = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSkewCalMode);
            bool lsbFirst = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XLsbFirst);
            bool manualLPFraming = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XManualLpFraming);
            bool triggeredStart = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XTriggeredStart);
            SequenceStartBlockType sequenceStart = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSequenceStartBlock);

            // These four settings are sent before the mode branch, so they apply in skew mode and
            // in every pattern mode.
            m_Mal.DPhyFrameGenerator.LsbFirst=lsbFirst;
            m_Mal.DPhyFrameGenerator.ManualLpFraming=manualLPFraming;
            m_Mal.DPhyFrameGenerator.SetTriggeredStart(triggeredStart);
            // The start block passes through ConvertSequenceStartEnums, which falls back to Hs10
            // for any unlisted value.
            m_Mal.DPhyFrameGenerator.TriggeredSequenceStart = ConvertSequenceStartEnums(sequenceStart);

            // Skew calibration mode sends the HS and LP data strings and returns before the
            // switch. No sequence file is checked or loaded, even when PatternMode is Frames or
            // FCHCLock.
            if(skewMode == true)
            {
                m_Mal.DPhyFrameGenerator.SetHsData(dataSequence);
                m_Mal.DPhyFrameGenerator.SetLpData(lpData);
                return;
            }

            // Only Frames and FCHCLock load a sequence file. Every other mode sends the HS and LP
            // data strings instead.
            switch(patternMode)
            {
                case PatternModeType.Frames:
                case PatternModeType.FCHCLock:
                    {
                        // An empty or whitespace-only path throws. Go turns the message into an
                        // error entry, and none of the steps after LoadPattern run.
                        if(String.IsNullOrWhiteSpace(fileName) || String.IsNullOrEmpty(fileName))
                        {
                            throw new Exception("The sequence file is not selected!");
                        }
                        // File.Exists also returns false for a directory, an invalid path or one
                        // the process cannot access, so all of these produce this message as well.
                        if(!File.Exists(fileName))
                        {
                            throw new Exception("The sequence file does not exist!");
                        }

                        // Loads the checked file, passing false as the second argument.
                        m_Mal.DPhyFrameGenerator.LoadSequenceFromFile(fileName, false);
                        break;
                    }
                case PatternModeType.Burst:
                case PatternModeType.PUREhs:
                // Burst, PUREhs, BCHClock and any other value take this branch.
                default:
                    {
                        m_Mal.DPhyFrameGenerator.SetHsData(dataSequence);
                        m_Mal.DPhyFrameGenerator.SetLpData(lpData);
                        break;
                    }
            }

        }

        private SequenceStartBlockE ConvertSequenceStartEnums(SequenceStartBlockType type)
        {
            // HS10 maps to Hs10, LP00 to Lp00 and LP11 to Lp11. Any other value keeps the initial
            // Hs10.
            SequenceStartBlockE sequenceStart = SequenceStartBlockE.Hs10;
            switch(type)
            {
                case SequenceStartBlockType.HS10:
                    {
                        sequenceStart=SequenceStartBlockE.Hs10;
                        break;
                    }
                case SequenceStartBlockType.LP00:
                    {
                        sequenceStart=SequenceStartBlockE.Lp00;
                        break;
                    }
                case SequenceStartBlockType.LP11:
                    {
                        sequenceStart=SequenceStartBlockE.Lp11;
                        break;
                    }
            }
            return sequenceStart;
        }

        private void ApplySignalLevels()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            // Queries nine properties in one post: both calibrated flags, the lane count, the lane
            // and signal selections, and four voltage values.
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XCalibratedValues);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XNumberOfDataLanes);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSLevelLane);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSLevelSignal);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSLevelCalibratedValues);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSLevelLpHighLevel);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSLevelLpLowLevel);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSLevelHsDiffSwing);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSLevelHsCommonLevel);

            m_Handler.PostCommandAndWait(commandGetProperty);

            // If either the global or the signal-level calibrated flag is true, every SetLevels
            // call below is made as calibrated.
            bool calibratedValues = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XCalibratedValues) || PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSLevelCalibratedValues);
            CompleteLaneType lane = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSLevelLane);
            LaneSignalType signal = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSLevelSignal);
            NumberOfLanesType numberOfLanes = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XNumberOfDataLanes);

            // Starts from the stored level set for the selected lane, taken from
            // m_Mal.VoltageLevels through GetLevels.
            MipiLevels mipiLevel = GetLevels(lane);
            // With the Normal signal selected, the n-side high, low, differential and common-mode
            // values are set equal to the p-side values.
            if(signal == LaneSignalType.NORMal)
            {
                mipiLevel.V_OHn = mipiLevel.V_OHp;
                mipiLevel.V_OLn = mipiLevel.V_OLp;
                mipiLevel.V_ODn = mipiLevel.V_ODp;
                mipiLevel.V_CMTXn = mipiLevel.V_CMTXp;
            }

            // ALL writes every voltage level entry. CLOCK and ALLData write every entry except
            // indices 0 and 1. Any other lane writes none. After that, SetLevels reads the levels
            // it sends back through GetLevels.
            switch(lane)
            {
                case CompleteLaneType.ALL:
                    // Every entry gets the edited level set. SetLevels then sends the ALL entry,
                    // read back after this loop.
                    for(int i = 0;i < m_Mal.VoltageLevels.Count;i++)
                        m_Mal.VoltageLevels[i] = mipiLevel;
                    m_Mal.DPhyFrameGenerator.SetLevels("All", GetLevels(CompleteLaneType.ALL), calibratedValues);
                    break;

                case CompleteLaneType.CLOCK:
                case CompleteLaneType.ALLData:
                    // Indices 0 and 1 are skipped. With seven entries, for example, indices 2 to 6
                    // take mipiLevel. Clock and Data are then sent with the entries their lane
                    // indices point to.
                    for(int i = 0;i < m_Mal.VoltageLevels.Count;i++)
                    {
                        if(i != 0 && i != 1)
                            m_Mal.VoltageLevels[i] = mipiLevel;
                    }
                    m_Mal.DPhyFrameGenerator.SetLevels("Clock", GetLevels(CompleteLaneType.CLOCK), calibratedValues);
                    m_Mal.DPhyFrameGenerator.SetLevels("Data", GetLevels(CompleteLaneType.ALLData), calibratedValues);
                    break;
                default:
                    // For a single lane selection, mipiLevel is not written back to VoltageLevels.
                    // SetLevels goes to Clock and to data lanes from Data0 up to the lane count,
                    // so LANE3 sends Clock, Data0, Data1 and Data2. A count without a case sends
                    // nothing.
                    switch(numberOfLanes)
                    {
                        case NumberOfLanesType.LANE1:
                            m_Mal.DPhyFrameGenerator.SetLevels("Clock", GetLevels(CompleteLaneType.CLOCK), calibratedValues);
                            m_Mal.DPhyFrameGenerator.SetLevels("Data0", GetLevels(CompleteLaneType.DATA0), calibratedValues);
                            break;
                        case NumberOfLanesType.LANE2:
                            m_Mal.DPhyFrameGenerator.SetLevels("Clock", GetLevels(CompleteLaneType.CLOCK), calibratedValues);
                            m_Mal.DPhyFrameGenerator.SetLevels("Data0", GetLevels(CompleteLaneType.DATA0), calibratedValues);
                            m_Mal.DPhyFrameGenerator.SetLevels("Data1", GetLevels(CompleteLaneType.DATA1), calibratedValues);
                            break;
                        case NumberOfLanesType.LANE3:
                            m_Mal.DPhyFrameGenerator.SetLevels("Clock", GetLevels(CompleteLaneType.CLOCK), calibratedValues);
                            m_Mal.DPhyFrameGenerator.SetLevels("Data0", GetLevels(CompleteLaneType.DATA0), calibratedValues);
                            m_Mal.DPhyFrameGenerator.SetLevels("Data1", GetLevels(CompleteLaneType.DATA1), calibratedValues);
                            m_Mal.DPhyFrameGenerator.SetLevels("Data2", GetLevels(CompleteLaneType.DATA2), calibratedValues);
                            break;
                        case NumberOfLanesType.LANE4:
                            m_Mal.DPhyFrameGenerator.SetLevels("Clock", GetLevels(CompleteLaneType.CLOCK), calibratedValues);
                            m_Mal.DPhyFrameGenerator.SetLevels("Data0", GetLevels(CompleteLaneType.DATA0), calibratedValues);
                            m_Mal.DPhyFrameGenerator.SetLevels("Data1", GetLevels(CompleteLaneType.DATA1), calibratedValues);
                            m_Mal.DPhyFrameGenerator.SetLevels("Data2", GetLevels(CompleteLaneType.DATA2), calibratedValues);
                            m_Mal.DPhyFrameGenerator.SetLevels("Data3", GetLevels(CompleteLaneType.DATA3), calibratedValues);
                            break;
                    }
                    break;
            }
        }

        private MipiLevels GetLevels(CompleteLaneType lane)
        {
            // PropertiesHelper.GetLaneIndex maps the lane to a position in m_Mal.VoltageLevels,
            // and that entry is returned.
            int laneIndex = PropertiesHelper.GetLaneIndex(lane);
            MipiLevels mipiLevel = m_Mal.VoltageLevels[laneIndex];
            return mipiLevel;
        }

        /// <summary>
        /// Reads both TTC values in one post and passes each to its own generator setter, HS first.
        /// Although public, it relies on m_Mal having been set by Go.
        /// </summary>
        public void ApplyTransitionTime()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XHsTtc);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XLpTtc);

            // Post command
            m_Handler.PostCommandAndWait(commandGetProperty);

            double hsTtc = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XHsTtc);
            double lpTtc = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XLpTtc);

            m_Mal.DPhyFrameGenerator.SetHsTransitionTime(hsTtc);
            m_Mal.DPhyFrameGenerator.SetLpTransitionTime(lpTtc);
        }

        private void ApplySinusoidalJitter()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            // Queries six properties, including the global calibrated flag, which is combined with
            // the jitter's own flag below.
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSjEnabled);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSjCalibratedValues);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XCalibratedValues);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSjLane);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSjAmplitude);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSjFrequency);

            // Post command
            m_Handler.PostCommandAndWait(commandGetProperty);

            bool jitterEnabled = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSjEnabled);
            // The calibrated flag is computed in both branches, but the disabled branch below
            // sends false instead.
            bool jitterCalibratedVal = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSjCalibratedValues) || PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XCalibratedValues);
            if(jitterEnabled == true)
            {
                ReducedLaneType lane = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSjLane);
                double amplitude = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSjAmplitude);
                double frequency = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSjFrequency);

                // Disable all SJ on the awg
                m_Mal.DPhyFrameGenerator.SetSJAwg(jitterCalibratedVal, "Data", 0, 10000000);
                m_Mal.DPhyFrameGenerator.SetSJAwg(jitterCalibratedVal, "Clock", 0, 10000000);

                // Example: lane DATA2 with amplitude a and frequency f gives Data(0), Clock(0),
                // then Data2(a, f). A lane without a case leaves only the two zeroing calls.
                switch(lane)
                {
                    case ReducedLaneType.ALLData:
                        m_Mal.DPhyFrameGenerator.SetSJAwg(jitterCalibratedVal, "Data", amplitude, frequency);
                        break;
                    case ReducedLaneType.CLOCK:
                        m_Mal.DPhyFrameGenerator.SetSJAwg(jitterCalibratedVal, "Clock", amplitude, frequency);
                        break;

                    case ReducedLaneType.DATA0:
                        m_Mal.DPhyFrameGenerator.SetSJAwg(jitterCalibratedVal, "Data0", amplitude, frequency);
                        break;

                    case ReducedLaneType.DATA1:
                        m_Mal.DPhyFrameGenerator.SetSJAwg(jitterCalibratedVal, "Data1", amplitude, frequency);
                        break;

                    case ReducedLaneType.DATA2:
                        m_Mal.DPhyFrameGenerator.SetSJAwg(jitterCalibratedVal, "Data2", amplitude, frequency);
                        break;

                    case ReducedLaneType.DATA3:
                        m_Mal.DPhyFrameGenerator.SetSJAwg(jitterCalibratedVal, "Data3", amplitude, frequency);
                        break;

                }
                return;
            }
            // Disabled jitter sends amplitude 0 to both groups with the calibrated flag false,
            // whatever the calibrated properties hold.
            m_Mal.DPhyFrameGenerator.SetSJAwg(false, "Clock", 0, 10000000);
            m_Mal.DPhyFrameGenerator.SetSJAwg(false, "Data", 0, 10000000);
        }

        private void ApplyRandomJitter()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            // Follows the sinusoidal jitter step, but with no frequency. m_XRjAmplitude holds the
            // standard-deviation property.
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XRjEnabled);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XRjCalibratedValues);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XCalibratedValues);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XRjLane);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XRjAmplitude);

            // Post command
            m_Handler.PostCommandAndWait(commandGetProperty);

            bool jitterEnabled = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XRjEnabled);
            bool jitterCalibratedVal = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XRjCalibratedValues) || PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XCalibratedValues);
            if(jitterEnabled == true)
            {
                ReducedLaneType lane = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XRjLane);
                double amplitude = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XRjAmplitude);

                // Disable RJ on the awg
                m_Mal.DPhyFrameGenerator.SetRJAwg(jitterCalibratedVal, "Data", 0);
                m_Mal.DPhyFrameGenerator.SetRJAwg(jitterCalibratedVal, "Clock", 0);

                // Example: lane CLOCK with amplitude a gives Data(0), Clock(0), then Clock(a). A
                // lane without a case leaves only the zeroing.
                switch(lane)
                {
                    case ReducedLaneType.ALLData:
                        m_Mal.DPhyFrameGenerator.SetRJAwg(jitterCalibratedVal, "Data", amplitude);
                        break;
                    case ReducedLaneType.CLOCK:
                        m_Mal.DPhyFrameGenerator.SetRJAwg(jitterCalibratedVal, "Clock", amplitude);
                        break;

                    case ReducedLaneType.DATA0:
                        m_Mal.DPhyFrameGenerator.SetRJAwg(jitterCalibratedVal, "Data0", amplitude);
                        break;

                    case ReducedLaneType.DATA1:
                        m_Mal.DPhyFrameGenerator.SetRJAwg(jitterCalibratedVal, "Data1", amplitude);
                        break;

                    case ReducedLaneType.DATA2:
                        m_Mal.DPhyFrameGenerator.SetRJAwg(jitterCalibratedVal, "Data2", amplitude);
                        break;

                    case ReducedLaneType.DATA3:
                        m_Mal.DPhyFrameGenerator.SetRJAwg(jitterCalibratedVal, "Data3", amplitude);
                        break;

                }
                return;
            }
            // Disabled random jitter sends 0 to Clock and Data with the calibrated flag false.
            m_Mal.DPhyFrameGenerator.SetRJAwg(false, "Clock", 0);
            m_Mal.DPhyFrameGenerator.SetRJAwg(false, "Data", 0);
        }

        private void ApplySignalInterference()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSignalInterferenceEnabled);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSignalInterferenceLane);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSignalInterferenceLanePair);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSignalInterferenceMode);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSignalInterferenceAmplitude);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSignalInterferenceFrequency);

            // Post command
            m_Handler.PostCommandAndWait(commandGetProperty);

            // Lane, pair, mode, amplitude and frequency are read back only when interference is
            // enabled.
            bool interferenceEnabled = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSignalInterferenceEnabled);
            if(interferenceEnabled == true)
            {
                CompleteLaneType lane = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSignalInterferenceLane);
                LaneSignalType pair = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSignalInterferenceLanePair);
                ModeType mode = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSignalInterferenceMode);
                double amplitude = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSignalInterferenceAmplitude);
                double frequency = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSignalInterferenceFrequency);

                // Disable all SI on the awg
                m_Mal.DPhyFrameGenerator.SetInterferenceAwg("Clock", ConvertInterferenceTypes(ModeType.BOTH), 0, 10000000);
                m_Mal.DPhyFrameGenerator.SetInterferenceAwg("Data", ConvertInterferenceTypes(ModeType.BOTH), 0, 10000000);

                // The target name comes from the lane plus the pair: BOTH uses the bare name,
                // NORMal appends p and COMPlement appends n. ALL becomes All, CLOCK becomes Clock
                // and ALLData becomes Data.
                switch(lane)
                {
                    case CompleteLaneType.ALL:
                        switch(pair)
                        {
                            case LaneSignalType.BOTH:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg("All", ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                            case LaneSignalType.NORMal:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg("Allp", ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                            case LaneSignalType.COMPlement:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg("Alln", ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                        }
                        break;

                    case CompleteLaneType.CLOCK:
                        switch(pair)
                        {
                            case LaneSignalType.BOTH:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg("Clock", ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                            case LaneSignalType.NORMal:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg("Clockp", ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                            case LaneSignalType.COMPlement:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg("Clockn", ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                        }
                        break;

                    case CompleteLaneType.ALLData:
                        switch(pair)
                        {
                            case LaneSignalType.BOTH:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg("Data", ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                            case LaneSignalType.NORMal:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg("Datap", ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                            case LaneSignalType.COMPlement:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg("Datan", ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                        }
                        break;

                    default:
                        // Other lanes turn their enum name into the target by lowercasing it and
                        // then uppercasing the first letter. For example DATA1 becomes "data1" and
                        // then "Data1", and with NORMal the target is "Data1p".
                        string sLane = lane.ToString();
                        sLane = sLane.ToLower();
                        sLane = Char.ToUpper(sLane[0]) + sLane.Substring(1);
                        switch(pair)
                        {
                            case LaneSignalType.BOTH:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg(sLane, ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                            case LaneSignalType.NORMal:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg(sLane + "p", ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                            case LaneSignalType.COMPlement:
                                m_Mal.DPhyFrameGenerator.SetInterferenceAwg(sLane + "n", ConvertInterferenceTypes(mode), amplitude, frequency);
                                break;
                        }
                        break;
                }
                return;
            }
            // Disabled interference makes one call on All with amplitude 0. No separate Clock or
            // Data call is made on this path.
            m_Mal.DPhyFrameGenerator.SetInterferenceAwg("All", MipiInterferenceE.Both, 0, 10000000);
        }

        /// <summary>
        /// BOTH maps to Both. Any value without a case also yields Both.
        /// </summary>
        private MipiInterferenceE ConvertInterferenceTypes(ModeType type)
        {
            // HSpeed maps to HS and LPower maps to LP.
            MipiInterferenceE interf = MipiInterferenceE.Both;
            switch(type)
            {
                case ModeType.BOTH:
                    {
                        interf=MipiInterferenceE.Both;
                        break;
                    }
                case ModeType.HSpeed:
                    {
                        interf=MipiInterferenceE.HS;
                        break;
                    }
                case ModeType.LPower:
                    {
                        interf=MipiInterferenceE.LP;
                        break;
                    }
            }
            return interf;
        }

        public void ApplyIntersymbolInterference()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            // Queries four properties in one post. All four are read back whether or not ISI is
            // enabled.
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XIsiEnabled);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XIsiFilePath);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XIsiAttenuation);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XIsiTimeScaling);

            // Post command
            m_Handler.PostCommandAndWait(commandGetProperty);

            bool isiEnabled = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XIsiEnabled);
            string isiFilepath = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XIsiFilePath);
            double att = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XIsiAttenuation);
            double timeScaling = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XIsiTimeScaling);

            // Attenuation and time scaling are sent in both branches. Only the path differs: when
            // disabled, "" is passed instead of the stored path.
            if(isiEnabled == true)
            {
                m_Mal.DPhyFrameGenerator.SetIsi(isiFilepath, att, timeScaling);
            }
            else
            {
                m_Mal.DPhyFrameGenerator.SetIsi("", att, timeScaling);
            }
        }

        private void ApplyDisturbances()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            // Queries five properties in one post. The LP pulse width is applied whatever the HS
            // disturbance setting is.
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XLpPulseWidth);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XHsDisturbanceEnabled);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XHsDisturbedLane);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XHsDisturbanceInitPattern);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XHsDisturbanceExitPattern);

            // Post command
            m_Handler.PostCommandAndWait(commandGetProperty);
            m_Mal.DPhyFrameGenerator.LpBalancing = false; //Always disbaled in UI! Not in Frame Gen!!!!
            m_Mal.DPhyFrameGenerator.LpPulseWidth = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XLpPulseWidth);
            bool hsDisturbanceEnabled = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XHsDisturbanceEnabled);

            // The HS disturbance flag is sent before the patterns. When it is false, no pattern
            // call is made, so patterns sent in earlier runs are neither sent again nor cleared
            // here.
            m_Mal.DPhyFrameGenerator.HsDisturbance = hsDisturbanceEnabled;

            if(hsDisturbanceEnabled == true)
            {
                ReducedLaneType lane = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XHsDisturbedLane);
                string binaryInitPattern = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XHsDisturbanceInitPattern);
                string binaryExitPattern = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XHsDisturbanceExitPattern);

                // Only the chosen lane or group receives the init and exit pattern strings, passed
                // as read. A lane without a case sends no pattern.
                switch(lane)
                {
                    case ReducedLaneType.CLOCK:
                        m_Mal.DPhyFrameGenerator.SetBinaryHsDisturbance("Clock", binaryInitPattern, binaryExitPattern);
                        break;

                    case ReducedLaneType.ALLData:
                        m_Mal.DPhyFrameGenerator.SetBinaryHsDisturbance("Data", binaryInitPattern, binaryExitPattern);
                        break;

                    case ReducedLaneType.DATA0:
                        m_Mal.DPhyFrameGenerator.SetBinaryHsDisturbance("Data0", binaryInitPattern, binaryExitPattern);
                        break;

                    case ReducedLaneType.DATA1:
                        m_Mal.DPhyFrameGenerator.SetBinaryHsDisturbance("Data1", binaryInitPattern, binaryExitPattern);
                        break;

                    case ReducedLaneType.DATA2:
                        m_Mal.DPhyFrameGenerator.SetBinaryHsDisturbance("Data2", binaryInitPattern, binaryExitPattern);
                        break;

                    case ReducedLaneType.DATA3:
                        m_Mal.DPhyFrameGenerator.SetBinaryHsDisturbance("Data3", binaryInitPattern, binaryExitPattern);
                        break;
                }
            }


        }

        private void ApplyESpike()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XESpikeMode);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XESpikeArea);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XESpikeLogic0InputVoltage);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XESpikeLogic1InputVoltage);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XESpikeCalibratedValues);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSLevelLpHighLevel);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XSLevelLpLowLevel);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XCalibratedValues);

            // Post command
            m_Handler.PostCommandAndWait(commandGetProperty);

            // If either the spike's own calibrated flag or the global one is true, the spike is
            // sent as calibrated.
            bool calibratedValues = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XESpikeCalibratedValues) || PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XCalibratedValues);

            ESpikeMode mode = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XESpikeMode);
            // The area property is multiplied by 1E12 before it is sent, so 2E-12 becomes 2.
            double area = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XESpikeArea) *1E12;
            double vih = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XESpikeLogic1InputVoltage);
            double vil = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XESpikeLogic0InputVoltage);
            double logic0 = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSLevelLpLowLevel);
            double logic1 = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XSLevelLpHighLevel);

            double energy = 0;
            switch(mode)
            {
                case ESpikeMode.LLEVels:
                    {
                        // In low-level mode the energy is the logic-0 input voltage minus the LP
                        // low level. For example, 0.55 and 0.0 give 0.55, sent with a first
                        // argument of 10.
                        energy = vil - logic0;
                        m_Mal.DPhyFrameGenerator.SetSpikeEnergy(10, energy, area, calibratedValues);
                        break;
                    }
                case ESpikeMode.HLEVels:
                    {
                        // In high-level mode the energy is the LP high level minus the logic-1
                        // input voltage. For example, 1.2 and 0.88 give 0.32, sent with -10.
                        energy = logic1 - vih;
                        m_Mal.DPhyFrameGenerator.SetSpikeEnergy(-10, energy, area, calibratedValues);
                        break;
                    }
                case ESpikeMode.OFF:
                    {
                        // OFF sends zeros with the calibrated flag false. A mode without a case
                        // makes no generator call.
                        m_Mal.DPhyFrameGenerator.SetSpikeEnergy(0, 0, 0, false);
                        break;
                    }
            }

        }

        private void ApplyDelay()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XHsDataRate);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XNumberOfDataLanes);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XClockToDataSkew);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XData1Data0Delay);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XData2Data0Delay);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XData3Data0Delay);

            // Post command
            m_Handler.PostCommandAndWait(commandGetProperty);

            double hsDataRate = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XHsDataRate);
            NumberOfLanesType numberOfLanes = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XNumberOfDataLanes);
            // Each delay property is divided by the HS data rate, so 0.5 at a rate of 1E9 gives
            // 5E-10. A rate of zero produces infinity or NaN under double division, not an
            // exception.
            double clockToData1Delay = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XClockToDataSkew)/hsDataRate;
            double data1ToData0Delay = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XData1Data0Delay)/hsDataRate;
            double data2ToData0Delay = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XData2Data0Delay)/hsDataRate;
            double data3ToData0Delay = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XData3Data0Delay)/hsDataRate;


            // Clock and data lanes 1 up to the count get delays, so LANE3 sets Clock, Data1 and
            // Data2. Data0 never gets a SetDelay call. The ClockToDataSkew value goes to Clock. A
            // count without a case sets no delay.
            switch(numberOfLanes)
            {
                case NumberOfLanesType.LANE1:
                    m_Mal.DPhyFrameGenerator.SetDelay("Clock", clockToData1Delay);
                    break;
                case NumberOfLanesType.LANE2:
                    m_Mal.DPhyFrameGenerator.SetDelay("Clock", clockToData1Delay);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data1", data1ToData0Delay);
                    break;
                case NumberOfLanesType.LANE3:
                    m_Mal.DPhyFrameGenerator.SetDelay("Clock", clockToData1Delay);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data1", data1ToData0Delay);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data2", data2ToData0Delay);
                    break;
                case NumberOfLanesType.LANE4:
                    m_Mal.DPhyFrameGenerator.SetDelay("Clock", clockToData1Delay);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data1", data1ToData0Delay);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data2", data2ToData0Delay);
                    m_Mal.DPhyFrameGenerator.SetDelay("Data3", data3ToData0Delay);
                    break;
            }
        }

        private void ApplySkew()
        {
            // Get command
            ICommandGetProperty commandGetProperty = (ICommandGetProperty)m_Handler.CommandFactory.GetCommand<ICommandGetProperty>();
            // Queries the model, the separate-clock flag, the lane count and all twelve channel
            // skews in one post. Which channels are sent depends on those three values.
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgModel);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XKeepClockSeparate);

            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XNumberOfDataLanes);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod1Channel1);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod1Channel2);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod1Channel3);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod1Channel4);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod2Channel1);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod2Channel2);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod2Channel3);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod2Channel4);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod3Channel1);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod3Channel2);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod3Channel3);
            PropertiesHelper.AddQueryGetPropertyValue(commandGetProperty, m_XAwgMod3Channel4);

            // Post command
            m_Handler.PostCommandAndWait(commandGetProperty);

            AwgModelType awgModel = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgModel);
            NumberOfLanesType numberOfLanes = PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XNumberOfDataLanes);
            bool keepClkSepEnabled = PropertiesHelper.GetQuerySetValue(commandGetProperty,m_XKeepClockSeparate);
            // The single model named in the first case uses indices 0 to 3 only, taking channels 1
            // and 2 of modules 1 and 2. All other models go to the default branch.
            switch(awgModel)
            {
                case AwgModelType.M8190A:
                    m_Mal.DPhyFrameGenerator.SetSkew(0, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod1Channel1));
                    m_Mal.DPhyFrameGenerator.SetSkew(1, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod1Channel2));
                    m_Mal.DPhyFrameGenerator.SetSkew(2, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod2Channel1));
                    m_Mal.DPhyFrameGenerator.SetSkew(3, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod2Channel2));
                    break;
                default:
                    // Module 1's four channels go to indices 0 to 3 for every model handled in
                    // this branch.
                    m_Mal.DPhyFrameGenerator.SetSkew(0, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod1Channel1));
                    m_Mal.DPhyFrameGenerator.SetSkew(1, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod1Channel2));
                    m_Mal.DPhyFrameGenerator.SetSkew(2, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod1Channel3));
                    m_Mal.DPhyFrameGenerator.SetSkew(3, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod1Channel4));
                    // Module 2 fills indices 4 to 7 when the clock is kept separate or there is
                    // more than one lane. The > compares NumberOfLanesType's underlying values, so
                    // the order of that enum decides which counts pass.
                    if(keepClkSepEnabled || (numberOfLanes > NumberOfLanesType.LANE1))
                    {
                        m_Mal.DPhyFrameGenerator.SetSkew(4, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod2Channel1));
                        m_Mal.DPhyFrameGenerator.SetSkew(5, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod2Channel2));
                        m_Mal.DPhyFrameGenerator.SetSkew(6, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod2Channel3));
                        m_Mal.DPhyFrameGenerator.SetSkew(7, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod2Channel4));
                    }
                    // Module 3 fills indices 8 to 11 with four lanes, or with three lanes and a
                    // separate clock. With LANE3 valued above LANE1: one lane without separate
                    // clock sends 0 to 3, three lanes without it send 0 to 7, and three lanes with
                    // it send 0 to 11.
                    if( (keepClkSepEnabled && (numberOfLanes==NumberOfLanesType.LANE3)) || (numberOfLanes==NumberOfLanesType.LANE4) )
                    {
                        m_Mal.DPhyFrameGenerator.SetSkew(8, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod3Channel1));
                        m_Mal.DPhyFrameGenerator.SetSkew(9, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod3Channel2));
                        m_Mal.DPhyFrameGenerator.SetSkew(10, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod3Channel3));
                        m_Mal.DPhyFrameGenerator.SetSkew(11, PropertiesHelper.GetQuerySetValue(commandGetProperty, m_XAwgMod3Channel4));
                    }
                    break;
            }
        }

        public void Cancel()
        {
            // Abort is called before the status changes and without m_LockGoMethod, so Cancel can
            // run while Go holds that lock.
            m_Mal.DPhyFrameGenerator.Abort();
            // ApplyConfigurationOnAwgs reads this status to skip its remaining timing and delay
            // steps, and Go leaves it in place when it ends.
            lock (m_LockStatusFlag)
                m_Status = OverlappedCommandState.Cancelled;
            // The plugin run status is set to Idle after the Cancelled status is stored.
            m_Mal.PluginModel.RunStatus = Agilent.SeriesM80XX.Api.ApplicationPlugins.RunStatus.Idle;


        }

        #region IDisposable Members

        /// <summary>
        /// When called makes cleanup tasks such as closing and remove object from collections
        /// </summary>
        public void Dispose()
        {
            // Only sets the flag and suppresses finalization, under a lock on this instance. Calls
            // after the first do nothing.
            lock(this)
            {
                if(!m_Disposed)
                {
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// The disposed flag
        /// </summary>
        private bool m_Disposed = false;

        #endregion
    }

}
