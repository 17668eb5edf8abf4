/*
 * Runs a skew calibration of the frame generator's AWGs and writes the resulting per-lane delays
 * back into instrument-state properties. The constructor looks up every property descriptor once,
 * and each later step builds a get or set command from those descriptors, posts it through the
 * handler and reads the values back. Go queries the AWG model and both offline flags. For the
 * M9336A it first pushes default timings, levels, pattern, transition times and zeroed skews into
 * the frame generator, and for the other models it skips that step. It then deskews, stops the
 * AWGs and stores the delays. Cancel may run while Go is busy: it aborts the generator and sets
 * _status, which Go checks between steps.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using TelbeRen.DPhyEditor.Utilities;
using TelbeRen.ValiFrame.Instruments;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.DPhyEditor.DPhy.Model.StateCore
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class DPhyIscCalibrateCommand : CustomCommandBase, IOverlappedCommand, IDisposable
    {
        /// <summary>
        /// Held by Go for the whole calibration through an AccessLock.
        /// </summary>
        readonly Mutex _lock = new Mutex();
        /// <summary>
        /// Handler that supplies the command factory, the property descriptors, posting of commands
        /// and the logger. Every query in this class goes through it.
        /// </summary>
        private ICommandActionHandler _handler;
        /// <summary>
        /// Obtained with an 'as' cast in the constructor, so it is null when the handler's layer
        /// data is another type. Every step reaches the frame generator and plugin model through
        /// it.
        /// </summary>
        private DPhyModuleAbstractionLayer _mal;

        /// <summary>
        /// Set to Ready when Go starts, set to Cancelled by Cancel, and set to Complete by Go only
        /// if no cancel was recorded.
        /// </summary>
        private OverlappedCommandState _status;
        public OverlappedCommandState Status { get { return _status; } }
        
        private object _lockStatusFlag = new object();
        /// <summary>
        /// Each XElement below is a property descriptor from the handler. PropertiesHelper uses
        /// them to add entries to a get or set command and to pick that entry's value out of the
        /// answered command.
        /// </summary>
        private XElement _xOfflineMode;
        private XElement _xAwgModel;
        private XElement _xOscilloscopeOfflineMode;
        private XElement _xPatternMode;
        private XElement _xSkewCalMode;
        private XElement _xHsData;
        private XElement _xLpData;
        private XElement _xHsSyncWord;
        private XElement _xLsbFirst;
        private XElement _xManualLpFraming;
        private XElement _xSequenceFileName;
        private XElement _xTriggeredStart;
        private XElement _xSequenceStartBlock;
        private XElement _xHsDataRate;
        private XElement _xLpDataRate;
        private XElement _xHsTtc;
        private XElement _xLpTtc;
        private XElement _xSLevelLpHighLevel;
        private XElement _xSLevelLpLowLevel;
        private XElement _xSLevelHsCommonLevel;
        private XElement _xSLevelHsDiffSwing;
        private XElement _xClockToDataSkew;
        private XElement _xData1ToData0Delay;
        private XElement _xData2ToData0Delay;
        private XElement _xData3ToData0Delay;
        private XElement _xClockPrepareLength;
        private XElement _xClockZeroLength;
        private XElement _xClockPreLength;
        private XElement _xClockPostLength;
        private XElement _xClockTrailLength;
        private XElement _xClockMissLength;
        private XElement _xZeroLength;
        private XElement _xPrepareLength;
        private XElement _xTrailLength;
        private XElement _xExitLength;
        private XElement _xWakeupLength;
        private XElement _xInitLength;
        private XElement _xInitSkewCalLength;
        private XElement _xPeriodicSkewCalLength;
        private DPhyIscApplyCommand _iscApplyCommand;

        public DPhyIscCalibrateCommand(ICommandActionHandler containingHandler)
        {
            _handler = containingHandler;
            // The layer is looked up once per command instance, for the handler's own location.
            _mal = _handler.GetModuleAbstractionLayerData(_handler.Location) as DPhyModuleAbstractionLayer;

            
            // Every descriptor is cached here, before any Go call, so the later queries only reuse
            // these references.
            GetStateCoreLinkProperties();
            GetStateCoreProtocolTimingsProperties();
            GetStateCoreSignalLevelsProperties();
            GetStateCoreDataRateAndTtcProperties();
            GetStateCoreDataPatternProperties();
            _iscApplyCommand = new DPhyIscApplyCommand(containingHandler);
        }

        private void GetStateCoreLinkProperties()
        {
            // The two AWG Setup properties are read at the handler's location, while every other
            // property in this class uses a fixed DPHY1 path.
            _xOfflineMode = _handler.GetProperty(_handler.Location, "AWG Setup", "OfflineMode");
            _xAwgModel = _handler.GetProperty(_handler.Location, "AWG Setup", "AwgModel");
            _xOscilloscopeOfflineMode = _handler.GetProperty("DPHY1.Link", "Oscilloscope Setup", "OscilloscopeOfflineMode");
            // These four delay properties are the targets that UpdateDelays writes, one per entry
            // of the AWG delay array.
            _xClockToDataSkew = _handler.GetProperty("DPHY1.Lane", "Delay", "ClockToDataSkew");
            _xData1ToData0Delay = _handler.GetProperty("DPHY1.Lane", "Delay", "DataDelay1");
            _xData2ToData0Delay = _handler.GetProperty("DPHY1.Lane", "Delay", "DataDelay2");
            _xData3ToData0Delay = _handler.GetProperty("DPHY1.Lane", "Delay", "DataDelay3");
        }

        private void GetStateCoreProtocolTimingsProperties()
        {
            _xClockPrepareLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockPrepareLength");
            _xClockZeroLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockZeroLength");
            _xClockPreLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockPreLength");
            _xClockPostLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockPostLength");
            _xClockTrailLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockTrailLength");
            _xClockMissLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "ClockMissLength");
            _xPrepareLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "PrepareLength");
            _xZeroLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "ZeroLength");
            _xTrailLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "TrailLength");
            _xExitLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "ExitLength");
            _xWakeupLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "WakeupLength");
            _xInitLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "InitLength");
            _xInitSkewCalLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "InitialSkewCalLength");
            _xPeriodicSkewCalLength = _handler.GetProperty("DPHY1.Link", "Protocol Timings", "PeriodicSkewCalLength");
        }

        private void GetStateCoreSignalLevelsProperties()
        {
            _xSLevelLpHighLevel = _handler.GetProperty("DPHY1.Lane", "Signal Levels", "LowPowerHighLevel");
            _xSLevelLpLowLevel = _handler.GetProperty("DPHY1.Lane", "Signal Levels", "LowPowerLowLevel");
            _xSLevelHsCommonLevel  = _handler.GetProperty("DPHY1.Lane", "Signal Levels", "HighSpeedCommonLevel");
            _xSLevelHsDiffSwing = _handler.GetProperty("DPHY1.Lane", "Signal Levels", "HighSpeedDifferentialSwing");
        }

        private void GetStateCoreDataRateAndTtcProperties()
        {
            _xHsDataRate = _handler.GetProperty("DPHY1.Link", "High Speed Mode", "DataRate");
            _xLpDataRate = _handler.GetProperty("DPHY1.Link", "Low Power Mode", "DataRate");
            _xHsTtc = _handler.GetProperty("DPHY1.Link", "High Speed Mode", "HsTtc");
            _xLpTtc = _handler.GetProperty("DPHY1.Link", "Low Power Mode", "LpTtc");

        }

        private void GetStateCoreDataPatternProperties()
        {
            _xPatternMode = _handler.GetProperty("DPHY1.Data", "Pattern", "PatternMode");
            _xSkewCalMode = _handler.GetProperty("DPHY1.Data", "Pattern", "SkewCalMode");
            _xHsData = _handler.GetProperty("DPHY1.Data", "Pattern", "HsData");
            _xLpData = _handler.GetProperty("DPHY1.Data", "Pattern", "LpData");
            _xHsSyncWord = _handler.GetProperty("DPHY1.Data", "Pattern", "HsSync");
            _xLsbFirst = _handler.GetProperty("DPHY1.Data", "Pattern", "HsSyncLsbFirst");
            _xManualLpFraming = _handler.GetProperty("DPHY1.Data", "Pattern", "ManualLpFraming");
            _xSequenceFileName = _handler.GetProperty("DPHY1.Data", "Pattern", "SequenceFileName");
            _xTriggeredStart = _handler.GetProperty("DPHY1.Data", "Pattern", "TriggeredStart");
            _xSequenceStartBlock = _handler.GetProperty("DPHY1.Data", "Pattern", "SequenceStartBlock");
        }


        /// <summary>
        /// The result is Ok unless a connection, exception or set-property error is appended. The
        /// oscilloscope-offline case records only a warning, which is logged and not returned.
        /// </summary>
        public override IExecutionState Go()
        {
            
            IExecutionState executionState = ExecutionState.Ok();
            StringBuilder message;
            IExecutionState warningState = new ExecutionState();
            _status = OverlappedCommandState.Ready;

            // The invariant culture stays set on the calling thread after Go returns, because it
            // is never restored.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            // The using block disposes the AccessLock when the block is left, including on the
            // early cancel returns.
            using (new AccessLock(_lock))
            {
                if (_mal.PluginModel.IsConnected)
                {
                    ICommandGetProperty queryGetProperty;
                    queryGetProperty = _handler.CommandFactory.GetCommand<ICommandGetProperty>();
                    // All three values are fetched in one posted query and read back after
                    // PostCommandAndWait has returned.
                    PropertiesHelper.AddQueryGetPropertyValue(queryGetProperty, _xAwgModel);
                    PropertiesHelper.AddQueryGetPropertyValue(queryGetProperty, _xOfflineMode);
                    PropertiesHelper.AddQueryGetPropertyValue(queryGetProperty, _xOscilloscopeOfflineMode);
                    _handler.PostCommandAndWait(queryGetProperty);

                    // These casts sit outside the try below, so a value of another type escapes Go
                    // instead of becoming an error entry.
                    var awgModel = (AwgModelType)PropertiesHelper.GetQuerySetValue(queryGetProperty, _xAwgModel);
                    var scopeOfflineMode = (bool)PropertiesHelper.GetQuerySetValue(queryGetProperty, _xOscilloscopeOfflineMode);
                    var offlineMode = (bool)PropertiesHelper.GetQuerySetValue(queryGetProperty, _xOfflineMode);
                    try
                    {
                        // This case covers the M9336A with the AWG online but the oscilloscope
                        // offline. Calibration is skipped entirely and only a warning is recorded.
                        if (scopeOfflineMode == true && offlineMode == false && awgModel == AwgModelType.M9336A)
                        {
                            warningState.Append(-241, 58080, Properties.Resources.OscilloscopeOfflineWarningMessage);
                        }
                        else
                        {
                            // Only the M9336A gets the default settings. Other models go straight
                            // to deskewing with whatever the generator already holds.
                            if (awgModel == AwgModelType.M9336A)
                            {
                                ApplyDefaultSettings();
                            }
                            // A Cancel received during the default settings ends Go here with the
                            // Ok state. The code after the using block is not reached, so no
                            // warnings are logged and _status stays Cancelled.
                            if (_status == OverlappedCommandState.Cancelled)
                            {
                                return executionState;
                            }
                            // Deskew runs before Stop. UpdateDelays later reads the delays this
                            // deskew leaves in the generator.
                            _mal.DPhyFrameGenerator.DeskewAWGs();
                            _mal.DPhyFrameGenerator.Stop();
                            // This is the second and last cancel check. After it, the delays are
                            // written even if Cancel arrives.
                            if (_status == OverlappedCommandState.Cancelled)
                            {
                                return executionState;
                            }
                            // The delay properties are written only while PropertiesEditable is
                            // true, and the flag is cleared again once the set command has been
                            // posted.
                            _mal.PluginModel.PropertiesEditable = true;
                            executionState.Append(UpdateDelays());
                            _mal.PluginModel.PropertiesEditable = false;
                        }
                    }
                    catch (Exception e)
                    {
                        message = new StringBuilder();
                        message.AppendLine("Exception trying to calibrate the skew!");
                        message.AppendLine(e.Message);
                        executionState.Append(-233, 58034, message.ToString());
                    }
                    
                }
                else
                {
                    message = new StringBuilder();
                    message.AppendLine("The connection to the instruments was not established! Please connect to the instruments before performing the calibration.");
                    executionState.Append(-241, 58080, message.ToString());
                }
            }
            // Warnings go to the logger, one line per message with its unique id. They never reach
            // the returned execution state.
            if (!warningState.IsOk)
            {
                foreach (var error in warningState.ErrorMessages)
                    _handler.Logger.Warning("{0} : {1}", error.UniqueId, error.Message);
            }
            // A cancel recorded at any point, even after the last check, keeps the status at
            // Cancelled rather than Complete.
            if (_status != OverlappedCommandState.Cancelled)
                _status = OverlappedCommandState.Complete;
            return executionState;
        }

        /// <summary>
        /// The order matters. All setters change the frame generator first, and only then do
        /// SetAwgTiming and StoreSequence run, so they act on the state those setters leave.
        /// </summary>
        private void ApplyDefaultSettings()
        {
            ApplyDefaultTimings();
            ApplyDefaultLevels();
            ApplyDefaultPattern();
            ApplyTransitionTime();
            SetSkewsToZero();
            SetDelaysToZero();
            DeactivateUnnecessarySettings();
            _mal.DPhyFrameGenerator.SetAwgTiming();
            _mal.DPhyFrameGenerator.StoreSequence("@Instrument");

        }

        /// <summary>
        /// The two data rates are read as current values, while every protocol timing is read as
        /// its default. The defaults are therefore combined with the user's chosen rates.
        /// </summary>
        private void ApplyDefaultTimings()
        {
            ICommandGetProperty queryGetProperty =  _handler.CommandFactory.GetCommand<ICommandGetProperty>();
            PropertiesHelper.AddQueryGetPropertyValue(queryGetProperty, _xLpDataRate);
            PropertiesHelper.AddQueryGetPropertyValue(queryGetProperty, _xHsDataRate);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xPrepareLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xZeroLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xTrailLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xExitLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xClockPrepareLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xClockZeroLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xClockPreLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xClockPostLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xClockTrailLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xClockMissLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xWakeupLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xInitLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xInitSkewCalLength);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xPeriodicSkewCalLength);
            
            _handler.PostCommandAndWait(queryGetProperty);

            // The timing set is marked as MIPI mode and filled field by field from the single
            // posted query.
            MipiTimings timings = new MipiTimings();
            timings.Mode = MipiModeE.MIPI;
            timings.LpFrequency = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xLpDataRate);
            timings.HsFrequency = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xHsDataRate);
            timings.T_HsPrepare = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xPrepareLength));
            timings.T_HsZero = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xZeroLength));
            timings.T_HsTrail = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xTrailLength));
            timings.T_HsExit = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xExitLength));
            timings.T_ClockPrepare = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xClockPrepareLength));
            timings.T_ClockZero = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xClockZeroLength));
            timings.T_ClockPre = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xClockPreLength));
            timings.T_ClockPost =(PropertiesHelper.GetQuerySetValue(queryGetProperty, _xClockPostLength));
            timings.T_ClockTrail = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xClockTrailLength));
            timings.T_ClkMiss = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xClockMissLength));
            timings.T_Wakeup = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xWakeupLength));
            timings.T_Init = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xInitLength));
            timings.T_InitialSkewCal = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xInitSkewCalLength));
            timings.T_PeriodicSkewCal = (PropertiesHelper.GetQuerySetValue(queryGetProperty, _xPeriodicSkewCalLength));
            // The timings are first handed to the generator and then used to compute pattern
            // parameters, with false as the second argument. LP balancing is switched on
            // afterwards.
            _mal.DPhyFrameGenerator.SetTimings(timings);
            _mal.DPhyFrameGenerator.CalculatePatternParameter(timings, false);
            _mal.DPhyFrameGenerator.LpBalancing = true;
        }

        /// <summary>
        /// Each default level is copied into both the p and n field of its pair. For example, a
        /// LowPowerHighLevel default of 1.2 sets V_OHp and V_OHn to 1.2.
        /// </summary>
        private void ApplyDefaultLevels()
        {
            ICommandGetProperty queryGetProperty = _handler.CommandFactory.GetCommand<ICommandGetProperty>();

            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xSLevelLpHighLevel);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xSLevelLpLowLevel);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xSLevelHsDiffSwing);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xSLevelHsCommonLevel);
            _handler.PostCommandAndWait(queryGetProperty);

            MipiLevels levels = new MipiLevels();
            levels.V_OHp = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xSLevelLpHighLevel);
            levels.V_OHn = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xSLevelLpHighLevel);
            levels.V_OLp = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xSLevelLpLowLevel);
            levels.V_OLn = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xSLevelLpLowLevel);
            levels.V_ODp = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xSLevelHsDiffSwing);
            levels.V_ODn = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xSLevelHsDiffSwing);
            levels.V_CMTXp = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xSLevelHsCommonLevel);
            levels.V_CMTXn = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xSLevelHsCommonLevel);
            // The levels are applied to the "All" target with false as the third argument.
            _mal.DPhyFrameGenerator.SetLevels("All", levels, false);
        }

        /// <summary>
        /// The pattern strings and flags are read as defaults, not as current values.
        /// </summary>
        private void ApplyDefaultPattern()
        {
            ICommandGetProperty queryGetProperty = _handler.CommandFactory.GetCommand<ICommandGetProperty>();
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xHsData);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xLpData);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xLsbFirst);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xManualLpFraming);
            _handler.PostCommandAndWait(queryGetProperty);

            string hsData = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xHsData);
            string lpData = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xLpData);
            bool lsbFirst = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xLsbFirst);
            bool manualLpFraming = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xManualLpFraming);

            // The bit-order and framing flags are set before the data strings are handed over.
            // Triggered start is always turned off, whatever its property holds.
            _mal.DPhyFrameGenerator.LsbFirst = lsbFirst;
            _mal.DPhyFrameGenerator.ManualLpFraming = manualLpFraming;
            _mal.DPhyFrameGenerator.SetTriggeredStart(false);
            _mal.DPhyFrameGenerator.SetLpData(lpData);
            _mal.DPhyFrameGenerator.SetHsData(hsData);

        }
        /// <summary>
        /// The high-speed and low-power transition times both come from their property defaults.
        /// </summary>
        private void ApplyTransitionTime()
        {
            ICommandGetProperty queryGetProperty = _handler.CommandFactory.GetCommand<ICommandGetProperty>();
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xHsTtc);
            PropertiesHelper.AddQueryGetPropertyDefaultValue(queryGetProperty, _xLpTtc);
            _handler.PostCommandAndWait(queryGetProperty);

            double hsTtc = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xHsTtc);
            double lpTtc = PropertiesHelper.GetQuerySetValue(queryGetProperty, _xLpTtc);
            _mal.DPhyFrameGenerator.SetHsTransitionTime(hsTtc);
            _mal.DPhyFrameGenerator.SetLpTransitionTime(lpTtc);
        }

        /// <summary>
        /// The skews at indices 0 through 3 are all set to zero.
        /// </summary>
        private void SetSkewsToZero()
        {
            _mal.DPhyFrameGenerator.SetSkew(0, 0);
            _mal.DPhyFrameGenerator.SetSkew(1, 0);
            _mal.DPhyFrameGenerator.SetSkew(2, 0);
            _mal.DPhyFrameGenerator.SetSkew(3, 0);
        }

        /// <summary>
        /// Only the "Clock" delay is zeroed here.
        /// </summary>
        private void SetDelaysToZero()
        {
            _mal.DPhyFrameGenerator.SetDelay("Clock", 0);
        }

        /// <summary>
        /// Sinusoidal and random jitter on clock and data are disabled with zero amplitude, and
        /// interference on all lanes is set to zero amplitude. The 10e6 argument is passed as
        /// given.
        /// </summary>
        private void DeactivateUnnecessarySettings()
        {
            _mal.DPhyFrameGenerator.SetSJAwg(false, "Clock", 0, 10e6);
            _mal.DPhyFrameGenerator.SetSJAwg(false, "Data", 0, 10e6);
            _mal.DPhyFrameGenerator.SetRJAwg(false, "Clock", 0);
            _mal.DPhyFrameGenerator.SetRJAwg(false, "Data", 0);
            _mal.DPhyFrameGenerator.SetInterferenceAwg("All", MipiInterferenceE.Both, 0, 10e6);
            _mal.DPhyFrameGenerator.SetIsi("", 1, 1);  //No ISI for this state
            // High-speed disturbance is switched off as well, so that no injected impairment
            // remains before deskewing.
            _mal.DPhyFrameGenerator.HsDisturbance = false;
            _mal.DPhyFrameGenerator.SetSpikeEnergy(0, 0, 0, false); // Spike amplitude reset when isc is set
        }

        /// <summary>
        /// Converts each entry of GetAwgDelays by multiplying it by MipiTiming.HsFrequency, then
        /// writes the results in a single set command. For example, delays {0.1, 0.3} with a value
        /// of 2 set ClockToDataSkew to 0.2 and DataDelay1 to 0.6.
        /// </summary>
        private IExecutionState UpdateDelays()
        {
            IExecutionState executionState = ExecutionState.Ok();
            var ui = _mal.DPhyFrameGenerator.MipiTiming.HsFrequency;

            double[] deskewValues = _mal.DPhyFrameGenerator.GetAwgDelays();
            ICommandSetProperty setProperty = _handler.CommandFactory.GetCommand<ICommandSetProperty>();

            // The array length picks how many delay properties are written, from one to four. Any
            // other length adds no entries, but the empty set command is still posted.
            switch (deskewValues.Length)
            {
                case 1: // 1 lane
                    PropertiesHelper.AddQuerySetPropertyValue(setProperty, _xClockToDataSkew, deskewValues[0] * ui);
                    break;
                case 2: // 2 lanes
                    PropertiesHelper.AddQuerySetPropertyValue(setProperty, _xClockToDataSkew, deskewValues[0] * ui);
                    PropertiesHelper.AddQuerySetPropertyValue(setProperty, _xData1ToData0Delay, deskewValues[1] * ui);
                    break;
                case 3: // 3 lanes
                    PropertiesHelper.AddQuerySetPropertyValue(setProperty, _xClockToDataSkew, deskewValues[0] * ui);
                    PropertiesHelper.AddQuerySetPropertyValue(setProperty, _xData1ToData0Delay, deskewValues[1] * ui);
                    PropertiesHelper.AddQuerySetPropertyValue(setProperty, _xData2ToData0Delay, deskewValues[2] * ui);
                    break;
                case 4: // 4 lanes
                    PropertiesHelper.AddQuerySetPropertyValue(setProperty, _xClockToDataSkew, deskewValues[0] * ui);
                    PropertiesHelper.AddQuerySetPropertyValue(setProperty, _xData1ToData0Delay, deskewValues[1] * ui);
                    PropertiesHelper.AddQuerySetPropertyValue(setProperty, _xData2ToData0Delay, deskewValues[2] * ui);
                    PropertiesHelper.AddQuerySetPropertyValue(setProperty, _xData3ToData0Delay, deskewValues[3] * ui);
                    break;
            }
            // Errors from posting the set command are passed back to Go, which appends them to its
            // own state.
            executionState.Append(_handler.PostCommandAndWait(setProperty));
            return executionState;
        }

        /// <summary>
        /// The generator is aborted before the status is changed. Go sees the Cancelled status only
        /// at its next check, so a step already in progress still finishes.
        /// </summary>
        public void Cancel()
        {
            _mal.DPhyFrameGenerator.Abort();
            _status = OverlappedCommandState.Cancelled;
            // The plugin model is told that the run is stopping.
            _mal.PluginModel.RunStatus = RunStatus.Stopping;
        }
        #region dispose

        bool _disposed;

        /// <summary>
        /// The first call marks the object as disposed and suppresses finalization. Later calls
        /// find _disposed already set and do nothing.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (!_disposed)
                {
                    _disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        #endregion
    }
}
