/*
 * Drives a bit error ratio tester through channel objects supplied by the base class. These are
 * one or two pattern data outputs, clock and trigger outputs, a clock generator, a data input and
 * system channels, plus two channel groups that carry jitter settings to several outputs at once.
 * Many interface methods turn a generic enum or value into the matching channel call. The jitter
 * source switches keep cached on/off flags, so changing the routing between data and clock outputs
 * can switch each source off under the old routing and back on under the new one. Interference is
 * rebuilt from cached mode, frequency source, voltage and two enable flags whenever one changes.
 * Counter reads are relative to a snapshot taken by ResetErrorCounter, and Align runs pre-checks,
 * starts the alignment and polls GetAlignState until a final state or the timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelbeRen.ValiFrame.Instruments;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// A helper class for controlling an Agilent M8000 JBERT instrument.
    /// </summary>
    public class VFAgM8000JBert : VFAgM8000, IVFJBert
    {
        #region Private Constants

        /// <summary>
        /// Limit used by GetAlignState once the instrument no longer reports an alignment in
        /// progress. A measured symbol or bit error ratio below 0.2 gives OK and anything at or
        /// above it gives Failed. For example, 0.05 yields OK and 0.25 yields Failed.
        /// </summary>
        private const double m_BerThresholdForStatusEval = 0.2;

        #endregion Private Constants

        #region Private Data

        /// <summary>
        /// Location prefix put in front of every pattern name when a pattern is stored or
        /// referenced. It lets SetPattern, SetAnalyzerPattern and UsePatternFromFile address the
        /// same stored pattern; a name "prbs_a" becomes "current:prbs_a".
        /// </summary>
        private string m_DefaultPatternPath = "current:";
        /// <summary>
        /// Baseline snapshot written by ResetErrorCounter. GetErrorCounters and GetFrameCounters
        /// subtract it from a fresh read without checking it, so a baseline must be taken before
        /// they are first called; GetSymbolCounters takes one itself if none exists yet.
        /// </summary>
        private VFAgM8000DataInChannel.Counters m_StartCounters;
        /// <summary>
        /// Cursor indices passed to the channel de-emphasis calls: pre-cursor 1 carries the
        /// preshoot value, post-cursor 1 the main de-emphasis value and post-cursor 2 the second
        /// de-emphasis value.
        /// </summary>
        private int m_PreCursor1 = 1;
        private int m_PostCursor1 = 1;
        private int m_PostCursor2 = 2;

        /// <summary>
        /// Interference settings are cached so UpdateInterference can rewrite the whole
        /// interference setup of a data output after any one setting changes. The output is
        /// switched on only while both m_SinInterferenceState and m_InterferenceState are true, so
        /// both enable calls are needed before any interference is produced.
        /// </summary>
        private M8000InterferenceFrequenceSourceE m_InterferenceFrequencySource;
        private InterferenceModeE m_InterferenceMode;
        private bool m_SinInterferenceState;
        private bool m_InterferenceState;
        private double m_InterferenceVoltage;

        /// <summary>
        /// Written by SetErrorAdditionChannel and read by ErrorAdd; a value other than Ch1 or Ch2
        /// makes ErrorAdd insert the error on both data outputs.
        /// </summary>
        private JBertErrorAdditionChannelE m_ErrorAddChannel;
        /// <summary>
        /// Filter type remembered by EnableRandomJitterLowPass, so that
        /// SetRandomJitterLowPassState(true) can apply the last chosen filter again.
        /// </summary>
        private JBertRjLowPassE m_RjLowPassFilterType;

        private int m_SubrateClockDivider = 2;

        /// <summary>
        /// Set by SetAuxDataMode. In Interference mode the interference settings and switches are
        /// mirrored to the second data output when its option is installed, and in Complement mode
        /// ResetSequenceState restarts only the first data output.
        /// </summary>
        private JBertAuxDataModeE m_Channel2DataOutMode;

        /// <summary>
        /// Channel objects looked up from the base class by type and index. They are filled in the
        /// constructor, refreshed on Connect, and the interface methods below act on them directly
        /// instead of looking channels up each time.
        /// </summary>
        private VFAgM8000DataOutChannel m_DataOut1;
        private VFAgM8000DataOutChannel m_DataOut2;
        private VFAgM8000ClkOutChannel m_ClkOut;
        private VFAgM8000TrigOutChannel m_TrigOut;
        private VFAgM8000DataInChannel m_DataIn1;
        private VFAgM8000ClkGenChannel m_ClkGen;
        private VFAgM8000SystemChannel m_System;
        private VFAgM8000InChannel m_CtrlInA;
        private VFAgM8000InChannel m_SysInA;

        // channels holding settings for all jitter channels (clock out, 1st data out, and maybe 2nd data out)
        private VFAgM8000JitterOutChannel m_AllJitterChannels;
        // channels holding settings for the all data jitter channels (1st data out, and maybe 2nd data out)
        private VFAgM8000DataOutChannel m_DataJitterChannels;

        // high frequency jitter source states and distribution
        private bool m_HF_ExtEnabled;
        /// <summary>
        /// Cached on/off state of each high-frequency jitter source. SetHFJitterSourceState writes
        /// these on every hardware call, the HF_* properties expose them, and
        /// UpdateHFJitterDistributionMode reads them to turn the enabled sources back on after the
        /// routing changes.
        /// </summary>
        private bool m_HF_sRJEnabled;
        private bool m_HF_PJ1Enabled;
        private bool m_HF_PJ2Enabled;
        private bool m_HF_RJEnabled;
        private bool m_HF_BUJEnabled;
        /// <summary>
        /// Routing of the high-frequency sources: data outputs only, clock output only, or both.
        /// UpdateHFJitterSourceState reads it on every source switch.
        /// </summary>
        private JBertJitterDistributionModeE m_HFJitterDist;

        // low frequency jitter source states and distribution
        private bool m_LF_rSSCEnabled;
        private bool m_LF_PJEnabled;
        /// <summary>
        /// Routing of the low-frequency sources, read by UpdateLFJitterSourceState in the same way
        /// as the high-frequency routing is read.
        /// </summary>
        private JBertJitterDistributionModeE m_LFJitterDist;

        /// <summary>
        /// Cached sweep and SSC states. EnablePeriodicJitter2 and EnableSinusoidalJitter check
        /// m_JitterSweepEnabled to stop a running sweep before switching their own source, and
        /// SSCEnabled returns m_SSCEnabled without querying the instrument.
        /// </summary>
        private bool m_JitterSweepEnabled;
        private bool m_SSCEnabled;

        private int m_LogicalAnalyzerChannel;
        /// <summary>
        /// Output used by the de-emphasis, preshoot and mode overloads that take no output
        /// argument.
        /// </summary>
        private JBertDeemphasisOutputE m_DefaultDeEmphasisChannel;

        // transmission sequence and data input validation sequence names
        private string m_DataOutSequenceName = "VFDataOutSequence";
        /// <summary>
        /// Names under which SetSequence stores the sequences. Start, SequenceEvent,
        /// UsePatternFromFile and SetGeneratorSequence use the data-out name; SetAnalyzerPattern
        /// and SetAnalyzerPrbs use the data-in name.
        /// </summary>
        private string m_DataInSequenceName = "VFDataInSequence";

        #endregion Private Data

        #region Functions

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public VFAgM8000JBert()
        {
            // Channels are looked up once here so the properties and methods can use the fields
            // directly. The casts expect GetChannel to return the matching channel subtype for
            // each type; a different subtype would throw InvalidCastException here.
            m_DataOut1 = (VFAgM8000DataOutChannel)this.GetChannel(M8000ChannelTypeE.DataOut, 1, 1);
            m_DataOut2 = (VFAgM8000DataOutChannel)this.GetChannel(M8000ChannelTypeE.DataOut, 1, 2);
            m_ClkOut = (VFAgM8000ClkOutChannel)this.GetChannel(M8000ChannelTypeE.ClkOut, 1, 0);
            m_TrigOut = (VFAgM8000TrigOutChannel)this.GetChannel(M8000ChannelTypeE.TrigOut, 1, 0);
            m_DataIn1 = (VFAgM8000DataInChannel)this.GetChannel(M8000ChannelTypeE.DataIn, 1, 1);
            m_ClkGen = (VFAgM8000ClkGenChannel)this.GetChannel(M8000ChannelTypeE.ClkGen, 1, 0);
            m_System = (VFAgM8000SystemChannel)this.GetChannel(M8000ChannelTypeE.System, 1, 0);
            m_CtrlInA = (VFAgM8000InChannel)this.GetChannel(M8000ChannelTypeE.CtrlIn, 1, 1);
            m_SysInA = (VFAgM8000InChannel)this.GetChannel(M8000ChannelTypeE.SysIn, 1, 1);

            // Must come after the channel fields are set, because the groups are built from those
            // very channel objects.
            InitJitterChannels();
        }

        private void InitJitterChannels()
        {
            // Builds two groups. One holds the clock output and every data output and is used for
            // settings meant for all jittered outputs. The other holds the data outputs only and
            // is used by the data-only jitter setters and the data routing case.
            var jitterChannels = new List<VFAgM8000JitterOutChannel>();
            var dataJitterChannels = new List<VFAgM8000DataOutChannel>();

            // main data output and clock output is always present
            jitterChannels.Add(m_ClkOut);
            jitterChannels.Add(m_DataOut1);
            dataJitterChannels.Add(m_DataOut1);

            // The second data output joins both groups only when its option is installed, so
            // group-wide jitter calls are not sent to an output that is absent.
            if (IsOptionInstalled(M8000OptionE.SecondGeneratorChannel))
            {
                jitterChannels.Add(m_DataOut2);
                dataJitterChannels.Add(m_DataOut2);
            }

            // The returned group objects are used like single channels by the jitter setters
            // below, so one call on a group reaches each member listed here.
            m_AllJitterChannels = DefineChannelGroup("AllJitterChannels", jitterChannels);
            m_DataJitterChannels = DefineChannelGroup("DataJitterChannels", dataJitterChannels);
        }

        private void InitJitterSettings()
        {
            // Puts the cached jitter state back to all sources off, with data-out routing for both
            // bands and no sweep or SSC. It changes fields only and sends nothing to the
            // instrument; Connect and Preset call it right after rebuilding the groups.
            m_HFJitterDist = JBertJitterDistributionModeE.OnDataOut;

            m_HF_ExtEnabled = false;
            m_HF_sRJEnabled = false;
            m_HF_PJ1Enabled = false;
            m_HF_PJ2Enabled = false;
            m_HF_RJEnabled = false;
            m_HF_BUJEnabled = false;

            m_LFJitterDist = JBertJitterDistributionModeE.OnDataOut;

            m_LF_rSSCEnabled = false;
            m_LF_PJEnabled = false;

            m_JitterSweepEnabled = false;
            m_SSCEnabled = false;
        }

        private void UpdateHFJitterSourceState(HF_JitterSourceE jitterSource, bool enable)
        {
            try
            {
                // Applies one high-frequency source according to m_HFJitterDist. The side that
                // must not carry the source is switched off first, then the chosen side gets the
                // requested state. SetHFJitterSourceState writes the cached flag on each call, so
                // the last call decides it. With OnDataOut and enable true, the clock call stores
                // false and the data call then stores true.
                switch (m_HFJitterDist)
                {
                    case JBertJitterDistributionModeE.OnDataOut:
                        SetHFJitterSourceState(m_ClkOut, jitterSource, false);
                        SetHFJitterSourceState(m_DataJitterChannels, jitterSource, enable);
                        break;
                    case JBertJitterDistributionModeE.OnClkOut:
                        SetHFJitterSourceState(m_DataJitterChannels, jitterSource, false);
                        SetHFJitterSourceState(m_ClkOut, jitterSource, enable);
                        break;
                    default: // case JBertJitterDistributionModeE.OnDataAndClkOut
                        SetHFJitterSourceState(m_AllJitterChannels, jitterSource, enable);
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failure in any of the channel calls is rethrown with the source name and the
                // requested state, for example "Unable to switch PJ1 on", and the original
                // exception kept as the inner exception.
                var stateStr = (enable) ? "on" : "off";
                throw new Exception("Unable to switch " + jitterSource.ToString() + " " + stateStr, ex);
            }
        }

        private void UpdateLFJitterSourceState(LF_JitterSourceE jitterSource, bool enable)
        {
            try
            {
                // Same routing as UpdateHFJitterSourceState for the low-frequency sources rSSC and
                // PJ; the last call again decides the cached flag.
                switch (m_LFJitterDist)
                {
                    case JBertJitterDistributionModeE.OnDataOut:
                        SetLFJitterSourceState(m_ClkOut, jitterSource, false);
                        SetLFJitterSourceState(m_DataJitterChannels, jitterSource, enable);
                        break;
                    case JBertJitterDistributionModeE.OnClkOut:
                        SetLFJitterSourceState(m_DataJitterChannels, jitterSource, false);
                        SetLFJitterSourceState(m_ClkOut, jitterSource, enable);
                        break;
                    default: // case JBertJitterDistributionModeE.OnDataAndClkOut:
                        SetLFJitterSourceState(m_AllJitterChannels, jitterSource, enable);
                        break;
                }
            }
            catch (Exception ex)
            {
                var stateStr = (enable) ? "on" : "off";
                throw new Exception("Unable to switch " + jitterSource.ToString() + " " + stateStr, ex);
            }
        }

        /// <summary>
        /// Switch jitter sweep
        /// </summary>
        /// <param name="enable"></param>
        public void UpdateJitterSweepState(bool enable)
        {
            try
            {
                // The sweep is set on the data-output group only. The cached flag changes only
                // after the call returns, so a throwing call leaves m_JitterSweepEnabled at its
                // old value.
                m_DataJitterChannels.SetJitterSweepState(enable);
                m_JitterSweepEnabled = enable;
            }
            catch (Exception ex)
            {
                var stateStr = (enable) ? "on" : "off";
                throw new Exception("Unable to switch Jitter Sweep " + stateStr, ex);
            }
        }

        /// <summary>
        /// Switch SSC
        /// </summary>
        /// <param name="enable">The state of the SSC</param>
        public void UpdateSscState(bool enable)
        {
            try
            {
                // The SSC state is set on the clock generator and not on the output channels. The
                // flag is updated only if the call does not throw. Unlike EnableSSC, this method
                // does not call WaitForRunning afterwards.
                m_ClkGen.SetSscState(enable);
                m_SSCEnabled = enable;
            }
            catch (Exception ex)
            {
                var stateStr = (enable) ? "on" : "off";
                throw new Exception("Unable to switch SSC " + stateStr, ex);
            }
        }

        #region HF Jitter Distribution Mode

        /// <summary>
        /// Update the high frequency jitter distribution mode. Switch jitter sources on/off accordingly.
        /// </summary>
        /// <param name="mode">New mode</param>
        public void UpdateHFJitterDistributionMode(JBertJitterDistributionModeE mode)
        {
            // restore high frequency sources
            if (m_HF_ExtEnabled)
            {
                // Each enabled source is first switched off under the old routing. That off call
                // clears the cached flag inside SetHFJitterSourceState, so the flag is set back to
                // true at once to remember that the source must be turned on again.
                UpdateHFJitterSourceState(HF_JitterSourceE.Ext, false);
                m_HF_ExtEnabled = true;
            }
            if (m_HF_sRJEnabled)
            {
                UpdateHFJitterSourceState(HF_JitterSourceE.sRJ, false);
                m_HF_sRJEnabled = true;
            }
            if (m_HF_PJ1Enabled)
            {
                UpdateHFJitterSourceState(HF_JitterSourceE.PJ1, false);
                m_HF_PJ1Enabled = true;
            }
            if (m_HF_PJ2Enabled)
            {
                UpdateHFJitterSourceState(HF_JitterSourceE.PJ2, false);
                m_HF_PJ2Enabled = true;
            }
            if (m_HF_RJEnabled)
            {
                UpdateHFJitterSourceState(HF_JitterSourceE.RJ, false);
                m_HF_RJEnabled = true;
            }
            if (m_HF_BUJEnabled)
            {
                UpdateHFJitterSourceState(HF_JitterSourceE.BUJ, false);
                m_HF_BUJEnabled = true;
            }

            // set new mode
            m_HFJitterDist = mode;

            // enable high frequency sources
            UpdateHFJitterSourceState(HF_JitterSourceE.Ext, m_HF_ExtEnabled);
            // This step must come after the routing field has changed, because
            // UpdateHFJitterSourceState reads it; switching sources off after the change would
            // miss outputs of the old routing. Every source is reapplied, so sources that are off
            // also get an off call. Example: PJ1 on with OnDataOut, new mode OnClkOut. PJ1 goes
            // off on clock and data, the flag is restored to true, then PJ1 goes off on the data
            // outputs and on at the clock output.
            UpdateHFJitterSourceState(HF_JitterSourceE.sRJ, m_HF_sRJEnabled);
            UpdateHFJitterSourceState(HF_JitterSourceE.PJ1, m_HF_PJ1Enabled);
            UpdateHFJitterSourceState(HF_JitterSourceE.PJ2, m_HF_PJ2Enabled);
            UpdateHFJitterSourceState(HF_JitterSourceE.RJ, m_HF_RJEnabled);
            UpdateHFJitterSourceState(HF_JitterSourceE.BUJ, m_HF_BUJEnabled);
        }

        #endregion

        #region LF Jitter Distribution Mode

        /// <summary>
        /// Update the low frequency jitter distribution mode. Switch jitter sources on/off accordingly.
        /// </summary>
        /// <param name="mode">New mode</param>
        public void UpdateLFJitterDistributionMode(JBertJitterDistributionModeE mode)
        {
            // restore low frequency sources
            if (m_LF_rSSCEnabled)
            {
                // Same two-phase switch as the high-frequency version: enabled sources are turned
                // off under the old routing with their flags restored, then the routing field
                // changes and both sources are reapplied with their cached states.
                UpdateLFJitterSourceState(LF_JitterSourceE.rSSC, false);
                m_LF_rSSCEnabled = true;
            }
            if (m_LF_PJEnabled)
            {
                UpdateLFJitterSourceState(LF_JitterSourceE.PJ, false);
                m_LF_PJEnabled = true;
            }

            // set new mode
            m_LFJitterDist = mode;

            // enable low frequency sources
            UpdateLFJitterSourceState(LF_JitterSourceE.rSSC, m_LF_rSSCEnabled);
            UpdateLFJitterSourceState(LF_JitterSourceE.PJ, m_LF_PJEnabled);
        }
        #endregion

        /// <summary>
        /// Enables/Disables the given HF jitter source
        /// </summary>
        /// <param name="channel">The channel on which to enable/disable the HF jitter source</param>
        /// <param name="jitterSource">The HF jitter source to change</param>
        /// <param name="enable">True for enable/false for disable</param>
        public void SetHFJitterSourceState(VFAgM8000JitterOutChannel channel, HF_JitterSourceE jitterSource, bool enable)
        {
            // Sends the state to the given channel or group and records it in the matching cached
            // flag, whichever channel was addressed, so each flag shows only the last call. The
            // rSSC and PJ members of HF_JitterSourceE reach the low-frequency setters and flags.
            // Members not listed change nothing, not even a flag.
            switch (jitterSource)
            {
                case HF_JitterSourceE.Ext:
                    channel.SetHighFrequencyExternalJitterState(enable);
                    m_HF_ExtEnabled = enable;
                    break;
                case HF_JitterSourceE.sRJ:
                    channel.SetHighFrequencySpectralRandomlJitterState(enable);
                    m_HF_sRJEnabled = enable;
                    break;
                case HF_JitterSourceE.PJ1:
                    channel.SetHighFrequencyPeriodicJitter1State(enable);
                    m_HF_PJ1Enabled = enable;
                    break;
                case HF_JitterSourceE.PJ2:
                    channel.SetHighFrequencyPeriodicJitter2State(enable);
                    m_HF_PJ2Enabled = enable;
                    break;
                case HF_JitterSourceE.RJ:
                    channel.SetHighFrequencyRandomJitterState(enable);
                    m_HF_RJEnabled = enable;
                    break;
                case HF_JitterSourceE.BUJ:
                    channel.SetHighFrequencyBoundedUncorrelatedJitterState(enable);
                    m_HF_BUJEnabled = enable;
                    break;
                case HF_JitterSourceE.rSSC:
                    channel.SetLowFrequencyJitterResidualSscState(enable);
                    m_LF_rSSCEnabled = enable;
                    break;
                case HF_JitterSourceE.PJ:
                    channel.SetLowFrequencyPeriodicJitterState(enable);
                    m_LF_PJEnabled = enable;
                    break;
                default:
                    // No setting for this jitterSource
                    break;
            }
        }

        /// <summary>
        /// Enables/Disables the given LF jitter source
        /// </summary>
        /// <param name="channel">The channel on which to enable/disable the LF jitter source</param>
        /// <param name="jitterSource">The LF jitter source to change</param>
        /// <param name="enable">True for enable/false for disable</param>
        public void SetLFJitterSourceState(VFAgM8000JitterOutChannel channel, LF_JitterSourceE jitterSource, bool enable)
        {
            // Low-frequency counterpart of SetHFJitterSourceState; sources other than rSSC and PJ
            // are ignored and leave the flags unchanged.
            switch (jitterSource)
            {
                case LF_JitterSourceE.rSSC:
                    channel.SetLowFrequencyJitterResidualSscState(enable);
                    m_LF_rSSCEnabled = enable;
                    break;
                case LF_JitterSourceE.PJ:
                    channel.SetLowFrequencyPeriodicJitterState(enable);
                    m_LF_PJEnabled = enable;
                    break;
                default:
                    // No setting for this jitterSource
                    break;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Return the driver version.
        /// </summary>
        /// <returns>Driver version.</returns>
        public override VFVersion GetVersion()
        {
            // Reports driver version 1.4, with the build time taken from GetBuildDateTime.
            return new VFVersion(1, 4, GetBuildDateTime(), "");
        }

        #endregion Public Methods

        /// <inheritdoc/>	
        public bool IsJBertB
        {
            get
            {
                // Returns true unconditionally, without asking the instrument.
                return true;
            }
        }

        /// <inheritdoc/>	
        public VFAgM8000DataOutChannel DataOutChannel1
        {
            get
            {
                return m_DataOut1;
            }
        }

        /// <inheritdoc/>	
        public VFAgM8000DataOutChannel DataOutChannel2
        {
            get
            {
                return m_DataOut2;
            }
        }

        /// <inheritdoc/>	
        public VFAgM8000ClkOutChannel ClkOutChannel
        {
            get
            {
                return m_ClkOut;
            }
        }

        /// <inheritdoc/>	
        public VFAgM8000TrigOutChannel TrigOutChannel
        {
            get
            {
                return m_TrigOut;
            }
        }

        /// <inheritdoc/>	
        public VFAgM8000ClkGenChannel ClkGenChannel
        {
            get
            {
                return m_ClkGen;
            }
        }

        /// <inheritdoc/>	
        public VFAgM8000DataInChannel DataInChannel1
        {
            get
            {
                return m_DataIn1;
            }
        }

        /// <inheritdoc/>	
        public VFAgM8000SystemChannel SystemChannel
        {
            get
            {
                return m_System;
            }
        }

        /// <inheritdoc/>	
        public VFAgM8000InChannel CtrlInChannelA
        {
            get
            {
                return m_CtrlInA;
            }
        }

        /// <inheritdoc/>	
        public VFAgM8000InChannel SysInChannelA
        {
            get
            {
                return m_SysInA;
            }
        }

        /// <inheritdoc/>	
        public int LogicalAnalyzerChannel
        {
            get
            {
                return m_LogicalAnalyzerChannel;
            }
            set
            {
                m_LogicalAnalyzerChannel = value;
            }
        }

        #region VFAgM8000 Functions

        /// <inheritdoc/>	
        public override void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            // An offline instance returns before the base connect, so the channel objects from the
            // constructor and the cached jitter state stay as they are.
            if (Offline == true)
            {
                // Instrument is offline
                return;
            }
            base.Connect(address, timeOut, queryIdentity, performReset);

            // M8xxx
            m_DataOut1 = (VFAgM8000DataOutChannel)this.GetChannel(M8000ChannelTypeE.DataOut, 1, 1);
            m_DataOut2 = (VFAgM8000DataOutChannel)this.GetChannel(M8000ChannelTypeE.DataOut, 1, 2);
            m_ClkOut = (VFAgM8000ClkOutChannel)this.GetChannel(M8000ChannelTypeE.ClkOut, 1, 0);
            m_TrigOut = (VFAgM8000TrigOutChannel)this.GetChannel(M8000ChannelTypeE.TrigOut, 1, 0);
            m_DataIn1 = (VFAgM8000DataInChannel)this.GetChannel(M8000ChannelTypeE.DataIn, 1, 1);
            m_ClkGen = (VFAgM8000ClkGenChannel)this.GetChannel(M8000ChannelTypeE.ClkGen, 1, 0);
            m_System = (VFAgM8000SystemChannel)this.GetChannel(M8000ChannelTypeE.System, 1, 0);
            m_CtrlInA = (VFAgM8000InChannel)this.GetChannel(M8000ChannelTypeE.CtrlIn, 1, 1);

            // Groups and cached jitter flags are rebuilt only when a first data output was found.
            // Without one, the groups from the constructor and the previous flags remain in place.
            if (m_DataOut1 != null)
            {
                InitJitterChannels();
                InitJitterSettings();
            }
        }

        #endregion VFAgM8000 Functions

        #region VFAgM8000 Functions

        /// <inheritdoc/>	
        public void ConnectDeEmphasisSignalConverter(string address, TimeSpan timeOut, bool queryIdentity, bool performReset)
        {
            // M8xxx
        }

        /// <inheritdoc/>	
        public IVFAgEyeDiagram CreateEyeDiagramMeasurement()
        {
            // M8xxx - not supported - JBERTB has no scope function
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JBertAutoAlignStateE AutoAlign(TimeSpan timeout)
        {
            // Passes an abort callback that always returns false, so only the timeout can end a
            // running alignment early.
            return AutoAlign(timeout, () => false);
        }

        /// <inheritdoc/>	
        public JBertAutoAlignStateE AutoAlign(TimeSpan timeout, VFFunc<bool> abort)
        {
            // Full alignment goes through Align, which runs the pre-checks, starts the alignment
            // and polls until it finishes, times out or is aborted.
            return Align(timeout, abort, AlignType.Full);
        }

        /// <inheritdoc/>	
        public void CapturePattern(string filename, int patternLength)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	 
        public string DefaultPatternFolder
        {
            get
            {
                // Always empty; the setter below ignores its value.
                return "";
            }
            set
            {
                // M8xxx - not used - pattern filenames are set from the MeaszureResultsEntry.SetDefaultiBERTPattern() method
            }
        }

        /// <inheritdoc/>	
        public double DelayLine200psMaxAmplitude(double dataRate, double modulationFreq)
        {
            // M8xxx - hard coded value to max for 200ps in 2012 Applications
            return 200.0;
        }

        /// <inheritdoc/>	
        public double DelayLine500psMaxAmplitude(double dataRate, double modulationFreq)
        {
            // M8xxx - hard coded value to max for 500ps in 2012 Applications (Not available)
            return 0.0;
        }

        /// <inheritdoc/>	
        public void DisconnectDeEmphasisSignalConverter()
        {
            // M8xxx
        }

        /// <inheritdoc/>	
        public void EnableBitRecoveryMode()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void EnableBoundedUncorrelatedJitter(bool enable)
        {
            // Routed through UpdateHFJitterSourceState, so the source is placed on the outputs
            // chosen by the current high-frequency routing.
            UpdateHFJitterSourceState(HF_JitterSourceE.BUJ, enable);
        }

        /// <inheritdoc/>	
        public void EnableBoundedUncorrelatedJitterLowPass(JBertBUjLowPassE lowPassType)
        {
            // Each listed low-pass value maps to its channel filter type; any value not listed
            // keeps the LP50 default. The filter is set on the data-output group only.
            M8000BUJFilterTypeE bujFilterType = M8000BUJFilterTypeE.LP50;
            switch (lowPassType)
            {
                case JBertBUjLowPassE.BUJ_LP_50:
                    bujFilterType = M8000BUJFilterTypeE.LP50;
                    break;
                case JBertBUjLowPassE.BUJ_LP_100:
                    bujFilterType = M8000BUJFilterTypeE.LP100;
                    break;
                case JBertBUjLowPassE.BUJ_LP_200:
                    bujFilterType = M8000BUJFilterTypeE.LP200;
                    break;
            }

            m_DataJitterChannels.SetHighFrequencyBoundedUncorrelatedFilter(bujFilterType);
        }
        /// <inheritdoc/>	
        public void SetBoundedUncorrelatedJitterPRBS(JBertBUjPRBSTypeE prbsType)
        {
            // Listed values map one to one; any other value keeps the PRBS31 default.
            M8000BUJPrbsTypeE bujPRBSType = M8000BUJPrbsTypeE.PRBS31;
            switch (prbsType)
            {
                case JBertBUjPRBSTypeE.PRBS7:
                    bujPRBSType = M8000BUJPrbsTypeE.PRBS7;
                    break;
                case JBertBUjPRBSTypeE.PRBS8:
                    bujPRBSType = M8000BUJPrbsTypeE.PRBS8;
                    break;
                case JBertBUjPRBSTypeE.PRBS9:
                    bujPRBSType = M8000BUJPrbsTypeE.PRBS9;
                    break;
                case JBertBUjPRBSTypeE.PRBS10:
                    bujPRBSType = M8000BUJPrbsTypeE.PRBS10;
                    break;
                case JBertBUjPRBSTypeE.PRBS11:
                    bujPRBSType = M8000BUJPrbsTypeE.PRBS11;
                    break;
                case JBertBUjPRBSTypeE.PRBS15:
                    bujPRBSType = M8000BUJPrbsTypeE.PRBS15;
                    break;
                case JBertBUjPRBSTypeE.PRBS23:
                    bujPRBSType = M8000BUJPrbsTypeE.PRBS23;
                    break;
                case JBertBUjPRBSTypeE.PRBS31:
                    bujPRBSType = M8000BUJPrbsTypeE.PRBS31;
                    break;
            }

            m_DataJitterChannels.SetHighFrequencyBoundedUncorrelatedPRBS(bujPRBSType);
        }
        /// <inheritdoc/>	
        public void SetBoundedUncorrelatedJitterPRBSDataRate(JBertBUjPRBSDataRateE prbsDataRate)
        {
            // Rate625 and Rate2500 map directly; any other value ends as RATE1250.
            M8000BUJPRBSDataRateTypeE bujPRBSDataRateType = M8000BUJPRBSDataRateTypeE.RATE1250;
            switch (prbsDataRate)
            {
                case JBertBUjPRBSDataRateE.Rate625:
                    bujPRBSDataRateType = M8000BUJPRBSDataRateTypeE.RATE625;
                    break;
                case JBertBUjPRBSDataRateE.Rate2500:
                    bujPRBSDataRateType = M8000BUJPRBSDataRateTypeE.RATE2500;
                    break;
            }
            m_DataJitterChannels.SetHighFrequencyBoundedUncorrelatedPRBSDataRate(bujPRBSDataRateType);
        }

        /// <inheritdoc/>	
        public void EnableCDR(bool enable)
        {
            // M8xxx
            m_DataIn1.SetInputCdrState(enable);
            // The loop order is forced to second order on each call, whether the CDR is being
            // switched on or off.
            m_DataIn1.SetInputCdrLoopOrder(M8000CdrLoopOrderE.SECond);
        }

        /// <inheritdoc/>	
        public void EnableCdrSscTracking(bool enable)
        {
            // M8xxx - not implemented at this time
        }

        /// <inheritdoc/>	
        public void EnableCdrThresholdAutoTracking(bool enable)
        {
            // M8xxx - not implemented at this time
        }

        /// <inheritdoc/>	
        public void EnableDeEmphasis(bool enable)
        {
        }

        /// <inheritdoc/>	
        public void EnableDeEmphasis(bool enable, JBertDeemphasisOutputE output)
        {
        }

        /// <summary>
        /// Sets Enable Electrical Idle functionality
        /// Affects channel data output/s and Trigger output
        /// </summary>
        /// <param name="output">Enable/Disable EI for this output</param>	
        /// <param name="enable">State of Electrical Idle. Yes/No</param>	
        public void EnableEIDL(JBertGeneratorOutputE output, bool enable)
        {
        }

        /// <inheritdoc/>	
        public void EnableErrorCounter(bool enable)
        {
            // M8xxx
            ResetErrorCounter();
        }

        /// <inheritdoc/>	
        public void EnableExternalJitter(bool enable)
        {
            // M8xxx - Legacy
            UpdateHFJitterSourceState(HF_JitterSourceE.Ext, enable);
        }

        /// <inheritdoc/>	
        public void EnableJitter(bool enable)
        {
            // M8xxx - Legacy
            m_System.SetGlobalJitterState(enable);
        }

        /// <inheritdoc/>	
        public void EnableOutput(bool enable)
        {
            // M8xxx
            m_System.SetGlobalOutputState(enable);
        }

        /// <inheritdoc/>	
        public void EnablePeriodicJitter(bool enable)
        {
            // M8xxx - Legacy
            UpdateHFJitterSourceState(HF_JitterSourceE.PJ1, enable);
        }

        /// <inheritdoc/>	
        public void EnablePeriodicJitter2(bool enable)
        {
            // M8xxx - Legacy
            if (m_JitterSweepEnabled)
            {
                // A running jitter sweep is stopped before PJ2 is switched; this also happens when
                // PJ2 is being switched off.
                UpdateJitterSweepState(false);
            }
            UpdateHFJitterSourceState(HF_JitterSourceE.PJ2, enable);
        }

        /// <inheritdoc/>	 
        public void EnablePeriodicJitter2Sweep(bool enable)
        {
            // M8xxx - Legacy
            if (m_LF_PJEnabled)
            {
                // Disable SJ(PJ1) - only one PJ source allowed
                UpdateLFJitterSourceState(LF_JitterSourceE.PJ, false);
            }
            if (m_HF_PJ2Enabled)
            {
                // Disable PJ2 - only one PJ source allowed
                UpdateHFJitterSourceState(HF_JitterSourceE.PJ2, false);
            }
            // The sweep state is applied only after the low-frequency PJ and PJ2 have been
            // cleared, and those are cleared even when the sweep itself is being switched off.
            UpdateJitterSweepState(enable);
        }

        /// <inheritdoc/>	
        public void EnableRandomJitter(bool enable)
        {
            // M8xxx - Legacy
            UpdateHFJitterSourceState(HF_JitterSourceE.RJ, enable);
        }

        /// <inheritdoc/>	
        public void EnableRandomJitterLowPass(JBertRjLowPassE rjLowPassFilterType, bool enable)
        {
            // M8xxx - Implementation like for the N4903
            m_RjLowPassFilterType = rjLowPassFilterType;
            // The filter type is stored before anything else so SetRandomJitterLowPassState can
            // reuse it. Traced cases: disable at 8e9 sends OFF; RJ_LP_100 sends LP100 at any rate
            // and for either enable value; RJ_LP_500 at 5e9 sends LP500; RJ_LP_500 at 2.5e9 sends
            // nothing and the filter stays as it was.
            double dataRate = GetGeneratorBitrate();
            //Low pass filter is fixed to 1MHZ when bitrate >=7.5G, can not be enable unless return to default.
            if (!enable && dataRate >= 7.5e9)
            {
                m_DataJitterChannels.SetHighFrequencyRandomJitterLowPassFilter(M8000RjLowPassFilterTypeE.OFF);
                return;
            }
            //LP100 is the filter for bitrate>=600Mbit/S
            if (m_RjLowPassFilterType == JBertRjLowPassE.RJ_LP_100)
            {
                m_DataJitterChannels.SetHighFrequencyRandomJitterLowPassFilter(M8000RjLowPassFilterTypeE.LP100);
                return;
            }

            if (m_RjLowPassFilterType == JBertRjLowPassE.RJ_LP_500 && dataRate >= 3.75e9)
            {
                m_DataJitterChannels.SetHighFrequencyRandomJitterLowPassFilter(M8000RjLowPassFilterTypeE.LP500);
            }
        }

        /// <inheritdoc/>	
        public void EnableResidualSsc(bool enable)
        {
            // M8xxx - Legacy
            UpdateLFJitterSourceState(LF_JitterSourceE.rSSC, enable);
        }

        /// <inheritdoc/>	
        public void EnableSinusoidalJitter(bool enable)
        {
            // M8xxx - Legacy
            if (m_JitterSweepEnabled)
            {
                UpdateJitterSweepState(false);
            }
            UpdateLFJitterSourceState(LF_JitterSourceE.PJ, enable);
        }

        /// <inheritdoc/>	
        public void EnableSpectralJitter(bool enable)
        {
            // M8xxx - Legacy
            UpdateHFJitterSourceState(HF_JitterSourceE.sRJ, enable);
        }

        /// <inheritdoc/>	
        public void EnableSpectralJitterLowPassFilter(bool enable)
        {
            // N4903B - Changed behavior to fit. Mode 3.4 or greater can be disabled when in 10G
            double dataRate = GetGeneratorBitrate();
            // A request to switch the filter off at 3.75e9 or below returns without any call, so
            // the filter keeps its state. Switching on, or switching off above that rate, is
            // passed to the data-output group.
            if (dataRate <= 3.75e9 && enable == false)
            {
                return;
            }
            m_DataJitterChannels.SetHighFrequencySpectralJitterLowPassFilterState(enable);
        }

        /// <inheritdoc/>	
        public void EnableSSC(bool enable)
        {
            // Like UpdateSscState, but it then calls WaitForRunning with RunningStateTimeOut after
            // the clock generator change.
            m_ClkGen.SetSscState(enable);
            m_SSCEnabled = enable;
            WaitForRunning(RunningStateTimeOut);
        }

        /// <inheritdoc/>	
        public void EnableSynchronizationAutoMode(bool enable)
        {
            // true selects automatic synchronization on the data input and false selects manual.
            if (enable == true)
            {
                m_DataIn1.SetSyncType(M8000SyncTypeE.AUTO);
            }
            else
            {
                m_DataIn1.SetSyncType(M8000SyncTypeE.MANual);
            }
        }

        /// <inheritdoc/>	
        public void ErrorAdd()
        {
            // M8xxx
            if (m_ErrorAddChannel == JBertErrorAdditionChannelE.Ch1)
            {
                // Ch1 and Ch2 each pick one data output; any other value inserts a single bit
                // error on both outputs, first on output 1 and then on output 2.
                m_DataOut1.InsertSingleBitError();
            }
            else if (m_ErrorAddChannel == JBertErrorAdditionChannelE.Ch2)
            {
                m_DataOut2.InsertSingleBitError();
            }
            else
            {
                m_DataOut1.InsertSingleBitError();
                m_DataOut2.InsertSingleBitError();
            }
        }

        /// <inheritdoc/>	
        public bool ExternalJitterEnabled()
        {
            // The state is queried from the first data output.
            return m_DataOut1.GetHighFrequencyExternalJitterState();
        }

        /// <inheritdoc/>	
        public JBertDelayLineE FindOptimumDelayLine(double dataRate, double modulationFreq)
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetAccumulatedBER()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetAccumulatedFER()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetAccumulatedSER()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JBertClockEdgeE GetAnalyserClockEdge()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetAnalyserSweepDelay()
        {
            // M8xxx
            return m_DataIn1.GetInputSamplingEdgeDelay();
        }

        /// <inheritdoc/>	
        public double GetAnalyserVoltageThreshold()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetAnalyzerCdrBitrate()
        {
            // M8xxx - BitrateMeasureRequest.
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetAnalyzerInternalBitrate()
        {
            // M8xxx - As read only property use the input measurement request and get this value.
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public string GetAutoAlignMessage()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JBertAuxDataModeE GetAuxDataMode()
        {
            // M8xxx - no option available
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetBoundedUncorrelatedJitter()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public bool GetBoundedUncorrelatedJitterState()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetCdrSscDeviation()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public bool GetCdrSscTrackingState()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetCdrThreshold()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetCurrentBer()
        {
            // M8xxx
            return m_DataIn1.GetInstantaneousBer();
        }

        /// <inheritdoc/>	
        public double GetCurrentFer()
        {
            // M8xxx
            return m_DataIn1.GetInstantaneousFer();
        }

        /// <inheritdoc/>	
        public double GetCurrentSer()
        {
            // M8xxx
            return m_DataIn1.GetInstantaneousSer();
        }

        /// <inheritdoc/>	 
        public string GetDeEmphasisBoxIDN()
        {
            // The overloads without an output argument forward to m_DefaultDeEmphasisChannel.
            return GetDeEmphasisBoxIDN(m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	 
        public string GetDeEmphasisBoxIDN(JBertDeemphasisOutputE output)
        {
            // M8xxx - no de-emphasis signal converter attached
            return "N4916B";
        }

        /// <inheritdoc/>	
        public JBertDeModeE GetDeEmphasisMode()
        {
            return GetDeEmphasisMode(m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public JBertDeModeE GetDeEmphasisMode(JBertDeemphasisOutputE output)
        {
            // When not connected, DB is returned without any query. Output1 reads the first data
            // output and any other value reads the second. Any unit other than DB is reported as
            // Percentage.
            if (Connected)
            {
                M8000DeEmphasisUnitE currentDEMode;
                if (output == JBertDeemphasisOutputE.Output1)
                {
                    currentDEMode = m_DataOut1.GetDeEmphasisUnit();
                }
                else
                {
                    currentDEMode = m_DataOut2.GetDeEmphasisUnit();
                }

                if (currentDEMode == M8000DeEmphasisUnitE.DB)
                {
                    return JBertDeModeE.DB;
                }
                else  // case: else if (currentDEMode == M8000DeEmphasisUnitE.PCT)
                {
                    return JBertDeModeE.Percentage;
                }
            }
            return JBertDeModeE.DB;
        }

        /// <inheritdoc/>	
        public bool GetDeEmphasisState()
        {
            return GetDeEmphasisState(m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public bool GetDeEmphasisState(JBertDeemphasisOutputE output)
        {
            // M8xxx, as no signal converter is attached swap through output is used, and deemphasis settings controlled from Output channel.
            return true;
        }

        /// <inheritdoc/>	
        public double GetDeEmphasisValueDB()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetDeEmphasisValueDB(JBertDeemphasisOutputE output)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetDeEmphasisValuePercent()
        {
            return GetDeEmphasisValuePercent(m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public double GetDeEmphasisValuePercent(JBertDeemphasisOutputE output)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public int GetEDPatternLength()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public string GetEDPatternName()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void GetErrorCounters(out double receivedBits, out double errorBits)
        {
            // Counts are deltas against the m_StartCounters snapshot from ResetErrorCounter, so
            // each call reports everything since the last reset rather than since the previous
            // read.
            if (Connected)
            {
                var currentCount = m_DataIn1.GetBerCounters();
                receivedBits = currentCount.CountedBits - m_StartCounters.CountedBits;
                errorBits = currentCount.ErroneousBits - m_StartCounters.ErroneousBits;

                // Expected bits are the timestamp difference times the generator bit rate, rounded
                // half away from zero. For example, a difference of 0.5 at 1e10 gives 5e9 expected
                // bits.
                var timeDifference = currentCount.TimeStamp - m_StartCounters.TimeStamp;
                var bitRate = GetGeneratorBitrate();
                var expectedBits = Math.Round((timeDifference * bitRate), MidpointRounding.AwayFromZero);

                // When the expected count exceeds the measured count by more than 20 percent, the
                // measured values are replaced. Received becomes the expected count and errors
                // half of it, so the reported ratio is 0.5. Example: expected 5e9 and received 3e9
                // (limit 3.6e9) gives 5e9 received and 2.5e9 errors. With 4.5e9 received (limit
                // 5.4e9) the measured counts are kept.
                if ((expectedBits > (receivedBits * 1.2)))
                {
                    receivedBits = expectedBits;
                    errorBits = receivedBits / 2.0;
                }
            }
            else
            {
                // Offline results are 1e12 received bits and no errors, an error ratio of zero.
                receivedBits = 1e12;
                errorBits = 0;
            }
        }

        /// <inheritdoc/>	
        public void GetFrameCounters(out double receivedCounter, out double errorCounter)
        {
            // M8xxx
            if (Connected)
            {
                // Frame deltas come from the same baseline snapshot, while the plausibility check
                // below uses the bit counts and the elapsed time.
                var currentCount = m_DataIn1.GetBerCounters();
                receivedCounter = currentCount.Frames.Value - m_StartCounters.Frames.Value;
                errorCounter = currentCount.ErroredFrames.Value - m_StartCounters.ErroredFrames.Value;

                var deltaCountedBits = currentCount.CountedBits - m_StartCounters.CountedBits;
                var timeDifference = currentCount.TimeStamp - m_StartCounters.TimeStamp;
                var bitRate = GetGeneratorBitrate();
                var expectedBits = Math.Round((timeDifference * bitRate), MidpointRounding.AwayFromZero);

                if ((expectedBits > (deltaCountedBits * 1.2)))
                {
                    var ratio = 1.0;
                    if (currentCount.Frames.Value != 0)
                    {
                        // Frames per counted bit is taken from the current totals, not the deltas.
                        // For example, 1e6 frames over 1e9 bits gives 0.001, and with 5e9 expected
                        // bits that reports 5e6 frames received and 2.5e6 errored. With no frames
                        // yet the ratio stays 1.0, so the expected bit count itself is reported as
                        // frames.
                        ratio = (currentCount.Frames.Value / currentCount.CountedBits);
                    }
                    receivedCounter = ratio * expectedBits;
                    errorCounter = receivedCounter / 2.0;
                }
            }
            else
            {
                // Offline results are 1e12 received frames and no errors.
                receivedCounter = 1e12;
                errorCounter = 0;
            }
        }

        /// <inheritdoc/>	
        public double GetGeneratorBitrate()
        {
            // M8xxx
            return m_ClkGen.GetSystemDataRate();
        }

        /// <inheritdoc/>	
        public JBertGenClockSourceE GetGeneratorClockSource()
        {
            // Offline instances report the internal clock source without a query.
            if (!Connected)
            {
                return JBertGenClockSourceE.Internal;
            }

            // Each trigger source of the clock generator maps to one clock source value, with the
            // reference input reported as the 10 MHz PLL reference. Any other trigger source
            // throws InvalidOperationException.
            M8000TriggerSourceE triggerType = m_ClkGen.GetTriggerSource();
            switch (triggerType)
            {
                case M8000TriggerSourceE.DIRect:
                    return JBertGenClockSourceE.Direct;
                case M8000TriggerSourceE.INTernal:
                    return JBertGenClockSourceE.Internal;
                case M8000TriggerSourceE.REFerence:

                    return JBertGenClockSourceE.ExternalPllRef10MHz;
                case M8000TriggerSourceE.CMULtiplier:
                    return JBertGenClockSourceE.ExternalClkMultiplier;
                default:
                    throw new InvalidOperationException(
                        "No case found for the queried trigger source type.");
            }
        }

        /// <inheritdoc/>	
        public double GetLongDelayLineLength()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetMaxSinusoidalJitterUI()
        {
            // M8xxx - Legacy
            if (!Connected)
            {
                // Offline default of 1.0 UI, returned without a query.
                return 1.0;
            }
            // The maximum amplitude is returned as is when the low-frequency unit is UI. Otherwise
            // it is multiplied by the generator bit rate, for example 1e-10 at 8e9 gives 0.8.
            double amplitude = m_DataOut1.GetLowFrequencySinusoidalJitterMaxAmplitude();
            M8000JitterUnitE mode = m_DataOut1.GetLowFrequencyJitterUnit();
            if (mode == M8000JitterUnitE.UINTerval)
            {
                return amplitude;
            }
            else
            {
                double datarate = GetGeneratorBitrate();
                return datarate * amplitude;
            }
        }

        /// <inheritdoc/>	
        public double GetMinSinusoidalJitterFrequency()
        {
            // M8xxx - Legacy
            if (!Connected)
            {
                return 0.0;
            }
            return m_DataOut1.GetLowFrequencySinusoidalJitterMinFrequency();
        }

        /// <inheritdoc/>	
        public double GetMaxSinusoidalJitterFrequency()
        {
            // M8xxx - Legacy
            if (!Connected)
            {
                return 1e9;
            }
            return m_DataOut1.GetLowFrequencySinusoidalJitterMaxFrequency();
        }

        /// <inheritdoc/>	
        public double GetMaxPeriodicJitterUI()
        {
            // M8xxx - Legacy
            if (!Connected)
            {
                return 1.0;
            }
            // Same conversion as GetMaxSinusoidalJitterUI, using the periodic jitter 1 limit and
            // the high-frequency unit.
            double amplitude = m_DataOut1.GetHighFrequencyPeriodicJitterMaxAmplitude();
            M8000JitterUnitE mode = m_DataOut1.GetHighFrequencyJitterUnit();
            if (mode == M8000JitterUnitE.UINTerval)
            {
                return amplitude;
            }
            else
            {
                double datarate = GetGeneratorBitrate();
                return datarate * amplitude;
            }
        }

        /// <inheritdoc/>	
        public double GetMinPeriodicJitterFrequency()
        {
            // M8xxx - Legacy
            if (!Connected)
            {
                return 0.0;
            }
            return m_DataOut1.GetHighFrequencyPeriodicJitterMinFrequency();
        }

        /// <inheritdoc/>	
        public double GetMaxPeriodicJitterFrequency()
        {
            // M8xxx - Legacy
            if (!Connected)
            {
                return 1e9;
            }
            return m_DataOut1.GetHighFrequencyPeriodicJitterMaxFrequency();
        }

        /// <inheritdoc/>	
        public double GetMaxPeriodicJitter2UI()
        {
            // M8xxx - Legacy
            if (!Connected)
            {
                return 1.0;
            }
            // Same conversion, using the periodic jitter 2 limit and the high-frequency unit.
            double amplitude = m_DataOut1.GetHighFrequencyPeriodicJitter2MaxAmplitude();
            M8000JitterUnitE mode = m_DataOut1.GetHighFrequencyJitterUnit();
            if (mode == M8000JitterUnitE.UINTerval)
            {
                return amplitude;
            }
            else
            {
                double datarate = GetGeneratorBitrate();
                return datarate * amplitude;
            }
        }

        /// <inheritdoc/>	 
        public double GetMinPeriodicJitter2Frequency()
        {
            // M8xxx - Legacy
            if (!Connected)
            {
                return 1e9;
            }
            return m_DataOut1.GetHighFrequencyPeriodicJitter2MinFrequency();
        }

        /// <inheritdoc/>	 
        public double GetMaxPeriodicJitter2Frequency()
        {
            // M8xxx - Legacy
            if (!Connected)
            {
                return 1e9;
            }
            return m_DataOut1.GetHighFrequencyPeriodicJitter2MaxFrequency();
        }

        /// <inheritdoc/>	
        public double GetMaxRandomJitterUI()
        {
            // M8xxx - Legacy
            if (!Connected)
            {
                return 1e9;
            }
            // Same conversion, using the random jitter limit and the high-frequency unit.
            double amplitude = m_DataOut1.GetHighFrequencyRandomJitterMaxAmplitude();
            M8000JitterUnitE mode = m_DataOut1.GetHighFrequencyJitterUnit();
            if (mode == M8000JitterUnitE.UINTerval)
            {
                return amplitude;
            }
            else
            {
                double datarate = GetGeneratorBitrate();
                return datarate * amplitude;
            }
        }

        /// <inheritdoc/>	 
        public double GetMaxBoundedUncorrelatedJitterUI()
        {
            // M8xxx
            if (!Connected)
            {
                return 1e9;
            }
            // Same conversion, using the bounded uncorrelated jitter limit and the high-frequency
            // unit.
            double amplitude = m_DataOut1.GetHighFrequencyBoundedUncorrelatedJitterMaxAmplitude();
            M8000JitterUnitE mode = m_DataOut1.GetHighFrequencyJitterUnit();
            if (mode == M8000JitterUnitE.UINTerval)
            {
                return amplitude;
            }
            else
            {
                double datarate = GetGeneratorBitrate();
                return datarate * amplitude;
            }
        }

        /// <inheritdoc/>	
        public string GetPattern(string patternName, PatternFormatE format)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public override int GetPatternLength(string filePath)
        {
            return base.GetPatternLength(filePath);
        }

        /// <inheritdoc/>	
        public PjShapeE GetPeriodicJitter2Function()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JitterSweepLevelE GetPeriodicJitter2SweepLevel()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public int GetPeriodicJitter2SweepNoSteps()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JitterSweepStandardE GetPeriodicJitter2SweepStandard()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetPeriodicJitter2SweepStartFrequency()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JitterSweepDistE GetPeriodicJitter2SweepStepDistance()
        {
            // M8xxx
            if (!Connected)
            {
                return JitterSweepDistE.Equidistant;
            }
            // Offline returns Equidistant. Connected, only an AUTOmatic step distance is reported
            // as Automatic; any other value reads as Equidistant.
            var sweepDist = m_DataOut1.GetJitterSweepStepDistance();
            if (sweepDist == M8000JitterSweepDistanceE.AUTOmatic)
            {
                return JitterSweepDistE.Automatic;
            }
            else
            {
                return JitterSweepDistE.Equidistant;
            }
        }

        /// <inheritdoc/>	
        public double GetPeriodicJitter2SweepStopFrequency()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetPeriodicJitter2SweepTime()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public PjShapeE GetPeriodicJitterFunction()
        {
            // M8xxx - This instrument supports sinusoidal shapes only.
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JBertDelayLineE GetPJDelayLine()
        {
            // M8xxx
            return JBertDelayLineE.LongDelay;
        }

        /// <inheritdoc/>	
        public double GetRandomJitter()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public bool GetRandomJitterHighPassState()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JBertRjLowPassE GetRandomJitterLowPassFreq()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public bool GetRandomJitterLowPassState()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public bool GetRandomJitterState()
        {
            // M8xxx 
            return m_DataOut1.GetHighFrequencyRandomJitterState();
        }

        /// <inheritdoc/>	
        public string GetRawPatternData(string patternName, PatternFormatE format)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetResidualSscAmplitude()
        {
            return m_DataOut1.GetResidualSscAmplitude();
        }

        /// <inheritdoc/>	
        public string GetSequence()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public int GetSequenceState()
        {
            // M8xxx - no API call available to get the state, either breaking or running
            return m_DataOut1.GetCurrentSequenceBlockNumber();
        }

        /// <inheritdoc/>	
        public double GetShortDelayLineLength()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetSinusoidalJitterAmplitude()
        {
            // M8xxx
            return m_DataOut1.GetLowFrequencyPeriodicJitterAmplitude();
        }

        /// <inheritdoc/>	
        public JBertJitterDistributionModeE GetSinusoidalJitterDistribution()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetSSCDeviation()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JBertSscTypeE GetSSCDeviationType()
        {
            // Down and center spread map directly; any other SSC type read from the clock
            // generator is reported as Up.
            M8000SscTypeE ssctype = m_ClkGen.GetSscType();
            if (ssctype == M8000SscTypeE.DOWNspread)
            {
                return JBertSscTypeE.Down;
            }
            else if (ssctype == M8000SscTypeE.CENTerspread)
            {
                return JBertSscTypeE.Center;
            }
            else  // case: if (ssctype == M8000SscTypeE.UP)
            {
                return JBertSscTypeE.Up;
            }
        }

        /// <inheritdoc/>	
        public JBertJitterDistributionModeE GetSSCDistributuionMode()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double GetSSCFrequency()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JBertSscProfileE GetSSCProfile()
        {
            // Offline returns Triangle. Connected, only the arbitrary profile maps to
            // ArbitraryShape; any other profile reads as Triangle.
            if (!Connected)
            {
                return JBertSscProfileE.Triangle;
            }
            if (m_ClkGen.GetSSCProfile() == M8000SscProfileE.ARBitrary)
            {
                return JBertSscProfileE.ArbitraryShape;
            }
            return JBertSscProfileE.Triangle;
        }

        /// <inheritdoc/>	
        public string GetSSCArbitraryShape()
        {
            return m_ClkGen.GetSSCArbitraryShape();
        }

        /// <inheritdoc/>	
        public bool GetStatus(JBertStatusE status)
        {
            // Only the three data input loss states and the generator running state are available;
            // any other status value throws NotSupportedException.
            switch (status)
            {
                case JBertStatusE.IN1dataLoss:
                    {
                        return m_DataIn1.IsDataLoss();
                    }
                case JBertStatusE.IN1syncLoss:
                    {
                        return m_DataIn1.IsSyncLoss();
                    }
                case JBertStatusE.IN1clockLoss:
                    {
                        return m_DataIn1.IsClockLoss();
                    }
                case JBertStatusE.labRunning:
                    {
                        return IsGeneratorRunning();
                    }
                default:
                    {
                        throw new NotSupportedException();
                    }
            }
        }

        /// <inheritdoc/>	
        public int GetStatusClockLoss()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void GetSymbolCounters(out double receivedCounter, out double errorCounter)
        {
            // M8xxx
            if (Connected)
            {
                var currentCount = m_DataIn1.GetBerCounters();
                // Unlike the other counter methods, this one takes a baseline on demand when
                // ResetErrorCounter has not been called yet.
                if (m_StartCounters == null)
                {
                    ResetErrorCounter();
                }
                receivedCounter = currentCount.ComparedSymbols.Value - m_StartCounters.ComparedSymbols.Value;
                errorCounter = currentCount.ErroredSymbols.Value - m_StartCounters.ErroredSymbols.Value;

                var deltaCountedBits = currentCount.CountedBits - m_StartCounters.CountedBits;
                var timeDifference = currentCount.TimeStamp - m_StartCounters.TimeStamp;
                var bitRate = GetGeneratorBitrate();
                var expectedBits = Math.Round((timeDifference * bitRate), MidpointRounding.AwayFromZero);

                if ((expectedBits > (deltaCountedBits * 1.2)))
                {
                    var ratio = 1.0;
                    if (currentCount.ComparedSymbols.Value != 0)
                    {
                        // Compared symbols per counted bit, taken from the current totals. For
                        // example, 1e8 symbols over 1e9 bits gives 0.1, so 5e9 expected bits
                        // report 5e8 symbols received and 2.5e8 errored. With no compared symbols
                        // the ratio stays 1.0.
                        ratio = (currentCount.ComparedSymbols.Value / currentCount.CountedBits);
                    }
                    receivedCounter = ratio * expectedBits;
                    errorCounter = receivedCounter / 2.0;
                }
            }
            else
            {
                // Offline results are 1e12 received symbols and no errors.
                receivedCounter = 1e12;
                errorCounter = 0;
            }
        }

        /// <inheritdoc/>	
        public double GetVoltageAmplitude(JBertGeneratorOutputE output)
        {
            // M8xxx
            switch (output)
            {
                // The data, clock and trigger outputs each return their own amplitude; any other
                // output value throws.
                case JBertGeneratorOutputE.Output1:
                    return m_DataOut1.GetAmplitude();
                case JBertGeneratorOutputE.Output2:
                    return m_DataOut2.GetAmplitude();
                case JBertGeneratorOutputE.Clock:
                    return m_ClkOut.GetAmplitude();
                case JBertGeneratorOutputE.Trigger:
                    return m_TrigOut.GetAmplitude();
                default:
                    throw new NotImplementedException();
            }
        }

        /// <inheritdoc/>	
        public double GetVoltageOffset(JBertGeneratorOutputE output)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JBertJitterDistributionModeE HFJitterDist
        {
            get
            {
                return m_HFJitterDist;
            }
        }

        /// <inheritdoc/>	
        public bool HF_BUJEnabled
        {
            get
            {
                return m_HF_BUJEnabled;
            }
        }

        /// <inheritdoc/>	
        public bool HF_ExtEnabled
        {
            get
            {
                return m_HF_ExtEnabled;
            }
        }

        /// <inheritdoc/>	
        public bool HF_PJ1Enabled
        {
            get
            {
                return m_HF_PJ1Enabled;
            }
        }

        /// <inheritdoc/>	
        public bool HF_PJ2Enabled
        {
            get
            {
                return m_HF_PJ2Enabled;
            }
        }

        /// <inheritdoc/>	
        public bool HF_RJEnabled
        {
            get
            {
                return m_HF_RJEnabled;
            }
        }

        /// <inheritdoc/>	
        public bool HF_sRJEnabled
        {
            get
            {
                return m_HF_sRJEnabled;
            }
        }

        /// <inheritdoc/>	
        public bool IsOptionInstalled(JBertOptionE option)
        {
            // M8xxx
            switch (option)
            {
                // Both jitter generation options check the same instrument option.
                case JBertOptionE.JitterGeneration:
                    {
                        return IsOptionInstalled(M8000OptionE.JitterSources);
                    }
                case JBertOptionE.JitterGeneration5G:
                    {
                        return IsOptionInstalled(M8000OptionE.JitterSources);
                    }
                case JBertOptionE.BitErrorRatioTest:
                    {
                        return IsOptionInstalled(M8000OptionE.SerFer);
                    }
                case JBertOptionE.InterferenceModulation:
                    {
                        return IsOptionInstalled(M8000OptionE.InterferenceSources);
                    }
                case JBertOptionE.SecondGeneratorChannel:
                    {
                        return IsOptionInstalled(M8000OptionE.SecondGeneratorChannel);
                    }
                case JBertOptionE.Generator8Gbps:
                    {
                        return IsOptionInstalled(M8000OptionE.Generator8G);
                    }
                case JBertOptionE.Generator16Gbps:
                    {
                        return IsOptionInstalled(M8000OptionE.Generator16G);
                    }
                case JBertOptionE.Generator32Gbps:
                    {
                        return IsOptionInstalled(M8000OptionE.Generator16G);
                    }
                // The 1 Gbps generator option is reported as installed without any check, and any
                // option not listed as not installed.
                case JBertOptionE.Generator1Gbps:
                    {
                        // M8xxx - no option check available
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <inheritdoc/>	
        public bool JitterEnabled()
        {
            // M8xxx - Legacy
            return m_System.GetGlobalJitterState();
        }

        /// <inheritdoc/>	
        public bool JitterSweepEnabled
        {
            get
            {
                return m_JitterSweepEnabled;
            }
        }

        /// <inheritdoc/>	
        public JBertJitterDistributionModeE LFJitterDist
        {
            get
            {
                return m_LFJitterDist;
            }
        }

        /// <inheritdoc/>	
        public bool LF_PJEnabled
        {
            get
            {
                return m_LF_PJEnabled;
            }
        }

        /// <inheritdoc/>	
        public bool LF_rSSCEnabled
        {
            get
            {
                return m_LF_rSSCEnabled;
            }
        }

        /// <inheritdoc/>	
        public void LoadPatternFromFile(string filePath)
        {
            // M8xxx

            if (!Connected)
            {
                return;
            }
            string patternData;
            PatternFormatE pattern_format;
            // Does nothing when not connected. Otherwise the file is parsed for its data and
            // format, and the pattern is stored under the file name.
            GetPatternDataFromFile(filePath, out patternData, out pattern_format);
            // The pattern name is the file name with every ".ptrn" removed; "c:\p\prbs7.ptrn"
            // becomes "prbs7" and is stored as "current:prbs7" by SetPattern.
            string patternName = Path.GetFileName(filePath);
            // remove extension
            patternName = patternName.Replace(".ptrn", "");
            SetPattern(patternData, patternName, pattern_format);
        }

        /// <summary>
        /// Reads the pattern data and its format from a pattern file.
        /// </summary>
        /// <param name="filePath">Path of the pattern file</param>
        /// <param name="pattern">Out parameter containing the pattern</param>
        /// <param name="format">Out parameter containing the pattern format</param>
        public static void GetPatternDataFromFile(string filePath, out string pattern, out PatternFormatE format)
        {
            // M8xxx

            format = PatternFormatE.HEXadecimal;

            bool formatFound = false;
            // The file is read as raw bytes and decoded with code page 1252, so each byte becomes
            // one character whatever the system default encoding is.
            var data = File.ReadAllBytes(filePath);
            string pattern_file = Encoding.GetEncoding(1252).GetString(data);



            using (var reader = new StringReader(pattern_file))
            {
                string line;
                do
                {
                    // Header lines are trimmed and lower-cased before matching, so "Format=HEX"
                    // and "format=hex" are treated alike. The loop ends after the first line
                    // beginning with data=. A file without such a line runs out of lines, ReadLine
                    // returns null and the chained Trim call throws.
                    line = reader.ReadLine().Trim().ToLower();
                    if (line.StartsWith("format="))
                    {
                        // A format line naming dual gives Dual, one naming hex or text gives
                        // hexadecimal, and one naming bin or symbol throws. A format line naming
                        // none of these leaves the hexadecimal default, and the warning below is
                        // logged.
                        if (line.Contains("dual"))
                        {
                            formatFound = true;
                            format = PatternFormatE.Dual;
                        }
                        else if (line.Contains("hex") || line.Contains("text"))
                        {
                            formatFound = true;
                            format = PatternFormatE.HEXadecimal;
                        }
                        else if (line.Contains("bin") || line.Contains("symbol"))
                        {
                            reader.Close();
                            throw new NotImplementedException("Cannot handle data format \"Symbol\" or \"ascii\" pattern file \"" + filePath + "\"");
                        }
                    }
                } while (!line.StartsWith("data="));

                // The pattern data is everything after the data= line, with spaces removed but
                // line breaks kept; data written on the data= line itself is not included.
                pattern = reader.ReadToEnd();
                pattern = pattern.Replace(" ", "");
            }

            // A missing or unrecognized format line only logs a warning, and the data is treated
            // as hexadecimal.
            if (!formatFound)
            {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "No valid data format definition found in pattern file \"" + filePath + "\", assuming hexadecimal data");
            }
        }

        /// <inheritdoc/>	
        public void LoadSequenceFromFile(string fileName, string patternPath1, string patternPath2, string patternPath3, string patternPath4)
        {
            // M8xxx old sequence file based on patterns; not used anymore
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void LoadSequenceFromFile(string fileName, string[] patternPathList)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double MeasureCdrInputDcLevel()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double MeasureCdrThreshold()
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double MeasureCdrTransitionDensity()
        {
            // M8xxx - Not used - should not be included in the IPlugInJBert interface
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public double ModulatedClockMaxAmplitude(double dataRate, double modulationFreq)
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void NextSequenceState()
        {
            // M8xxx
            BreakSequence();
        }

        /// <inheritdoc/>	
        public bool PeriodicJitter2Enabled()
        {
            // M8xxx
            return (m_DataOut1.GetHighFrequencyPeriodicJitter2State() || m_DataOut1.GetJitterSweepState());
        }

        /// <inheritdoc/>	
        public bool PeriodicJitter2SweepEnabled()
        {
            // M8xxx
            return m_JitterSweepEnabled;
        }

        /// <inheritdoc/>	
        public bool PeriodicJitterEnabled()
        {
            // M8xxx
            return m_DataOut1.GetHighFrequencyPeriodicJitter1State();
        }

        /// <inheritdoc/>	
        public override void Preset()
        {
            // Nothing happens when not connected. After the base preset, the groups are rebuilt
            // and the cached jitter flags cleared so that they describe all sources as off.
            if (Connected == false)
            {
                return;
            }

            base.Preset();

            InitJitterChannels();
            InitJitterSettings();
        }

        /// <inheritdoc/>	
        public bool RandomJitterEnabled()
        {
            // M8xxx
            return m_DataOut1.GetHighFrequencyRandomJitterState();
        }

        /// <inheritdoc/>	
        public void ResetErrorCounter()
        {
            // M8xxx
            m_StartCounters = m_DataIn1.GetBerCounters();
        }

        /// <inheritdoc/>	
        public void ResetSequenceState()
        {
            // In Complement mode only the first data output is restarted; in any other aux mode
            // both data outputs are restarted, one after the other.
            if (m_Channel2DataOutMode == JBertAuxDataModeE.Complement)
            {
                RestartSequence(m_DataOut1.Identifier, false);
            }
            else
            {
                RestartSequence(m_DataOut1.Identifier, false);
                RestartSequence(m_DataOut2.Identifier, false);
            }
        }

        /// <inheritdoc/>	
        public bool ResidualSscEnabled()
        {
            // M8xxx
            return m_DataOut1.GetResidualSscState();
        }

        /// <inheritdoc/>	
        public void SelectInterSymbolInterferenceTrace(JBertIsiTraceE trace)
        {
            // M8xxx - no option available
        }

        /// <inheritdoc/>	
        public void SequenceEvent(JBertSequenceEventE value)
        {
            // M8xxx
            if (value == JBertSequenceEventE.Start)
            {
                // Start restarts the data-out sequence; any other event breaks the sequence.
                RestartSequence(m_DataOutSequenceName, true);
            }
            else
            {
                BreakSequence();
            }
        }

        /// <inheritdoc/>	 
        public void Set10bAlignmentMode(JBert10bAlignmentModeE mode)
        {
            // M8xxx - no option available
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	 
        public void Set10bAlignmentSymbol(JBert10bAlignmentSymbolE symbol)
        {
            // M8xxx - no option available
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	 
        public void SetAnalyserSweepDelay(double delay)
        {
            // M8xxx
            m_DataIn1.SetInputSamplingEdgeDelay(delay);
        }

        /// <inheritdoc/>	 
        public void SetAnalyserVoltageTreshold(double threshold)
        {
            // M8xxx
            m_DataIn1.SetInputVoltageTreshold(threshold);
        }

        /// <inheritdoc/>	 
        public void SetAnalyzerCdrBitrate(double targetBitRate)
        {
            // M8xxx - setting this value may cause preset with incorrect sampling voltage input
        }

        /// <inheritdoc/>	
        public void SetAnalyzerClockEdge(JBertClockEdgeE edge)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetAnalyzerErrorBitLocation(uint location)
        {
            // M8xxx - not implemented for now
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetAnalyzerErrorBlockLocation(uint start, uint length)
        {
            // M8xxx
        }

        /// <inheritdoc/>	
        public void SetAnalyzerErrorLocationMode(JBertErrorLocationModeE mode)
        {
            // M8xxx - not implemented at this time
        }

        /// <inheritdoc/>	
        public void SetAnalyzerPattern(string pattern, string patternName, PatternFormatE format)
        {
            // M8xxx
            var length = (format == PatternFormatE.Dual) ? pattern.Length : pattern.Length * 4;
            // The length in bits is the character count for Dual data and four bits per hex
            // character otherwise, raised to Granularity when shorter. For example, "A5F0" is 16
            // bits and becomes Granularity if that is larger.
            if (length < (int)Granularity)
            {
                length = (int)Granularity;
            }
            SetPattern(m_DefaultPatternPath + patternName, pattern, format, PatternEncodingE.NORMal, length, false, false);
            SetAnalyzerPattern(patternName);
        }

        /// <inheritdoc/>	
        public void SetAnalyzerPattern(string patternName)
        {
            // M8xxx
            int patternLength = GetPatternLength(m_DefaultPatternPath + patternName);
            // Builds a sequence with one sync-and-loop block of the stored pattern's length and
            // the current SymbolWidth, referencing the pattern by its full stored name.
            string sequence = string.Format("<?xml version=\"1.0\" encoding=\"utf-16\"?><sequenceDefinition xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.agilent.com/schemas/M8000/DataSequence\"><version>1.0.0</version><symbolWidth>{0}</symbolWidth><sequence><syncAndLoopBlock length=\"{1}\" name=\"Block 1\"><pattern source=\"{2}\" /></syncAndLoopBlock></sequence></sequenceDefinition>", SymbolWidth, patternLength, m_DefaultPatternPath + patternName);
            // The data input is looked up through GetChannel and passed as the only channel of the
            // analyzer sequence.
            List<VFAgM8000Channel> dataInChannelList = new List<VFAgM8000Channel> { GetChannel(M8000ChannelTypeE.DataIn, 1, 1) };
            SetSequence(m_DataInSequenceName, sequence, dataInChannelList);
        }

        /// <inheritdoc/>	
        public void SetAnalyzerPolarity(JBertPolarityE polarity)
        {
            // M8xxx
            M8000PolarityE inputPolarity;
            if (polarity == JBertPolarityE.Normal)
            {
                inputPolarity = M8000PolarityE.NORMal;
            }
            else  // case: if (polarity == JBertPolarityE.Inverted)
            {
                inputPolarity = M8000PolarityE.INVerted;
            }
            m_DataIn1.SetInputPolarity(inputPolarity);
        }

        /// <inheritdoc/>	
        public void SetAnalyzerPrbs(int prbs)
        {
            // M8xxx
            if (!Connected)
            {
                return;
            }

            // Only 10, 11, 15, 23 and 31 are kept; any other value, including 7 and 9, falls back
            // to 7.
            if (prbs != 10 && prbs != 11 && prbs != 15 && prbs != 23 && prbs != 31)
            {
                prbs = 7;
            }

            // The polynomial is named as a string, for example 15 becomes "2^15-1".
            string polynomialName = "2^" + prbs + "-1";
            // The block length is one Granularity, written into the same sync-and-loop sequence
            // layout used by SetAnalyzerPattern.
            int patternLength = (int)Granularity;
            string sequence = string.Format("<?xml version=\"1.0\" encoding=\"utf-16\"?><sequenceDefinition xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.agilent.com/schemas/M8000/DataSequence\"><version>1.0.0</version><symbolWidth>{0}</symbolWidth><sequence><syncAndLoopBlock length=\"{1}\" name=\"Block 1\"><prbs polynomial=\"{2}\" /></syncAndLoopBlock></sequence></sequenceDefinition>", SymbolWidth, patternLength, polynomialName);
            List<VFAgM8000Channel> dataInChannelList = new List<VFAgM8000Channel> { GetChannel(M8000ChannelTypeE.DataIn, 1, 1) };
            SetSequence(m_DataInSequenceName, sequence, dataInChannelList);
        }

        /// <inheritdoc/>	
        public void SetAnalyzerTracPatternState(bool state)
        {
            // M8xxx - not used - should be removed from the interface
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetAutoAlignBerThreshold(JBertAlignmentBerThresholdE threshold)
        {
            // M8xxx
            switch (threshold)
            {
                // Each enum value maps to the power of ten in its name, from 1e-1 to 1e-9; any
                // other value sends nothing.
                case JBertAlignmentBerThresholdE.Threshold1E01:
                    {
                        m_DataIn1.SetAlignBerThreshold((double)1.0e-01);
                        break;
                    }
                case JBertAlignmentBerThresholdE.Threshold1E02:
                    {
                        m_DataIn1.SetAlignBerThreshold((double)1.0e-02);
                        break;
                    }
                case JBertAlignmentBerThresholdE.Threshold1E03:
                    {
                        m_DataIn1.SetAlignBerThreshold((double)1.0e-03);
                        break;
                    }
                case JBertAlignmentBerThresholdE.Threshold1E04:
                    {
                        m_DataIn1.SetAlignBerThreshold((double)1.0e-04);
                        break;
                    }
                case JBertAlignmentBerThresholdE.Threshold1E05:
                    {
                        m_DataIn1.SetAlignBerThreshold((double)1.0e-05);
                        break;
                    }
                case JBertAlignmentBerThresholdE.Threshold1E06:
                    {
                        m_DataIn1.SetAlignBerThreshold((double)1.0e-06);
                        break;
                    }
                case JBertAlignmentBerThresholdE.Threshold1E07:
                    {
                        m_DataIn1.SetAlignBerThreshold((double)1.0e-07);
                        break;
                    }
                case JBertAlignmentBerThresholdE.Threshold1E08:
                    {
                        m_DataIn1.SetAlignBerThreshold((double)1.0e-08);
                        break;
                    }
                case JBertAlignmentBerThresholdE.Threshold1E09:
                    {
                        m_DataIn1.SetAlignBerThreshold((double)1.0e-09);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <inheritdoc/>	
        public void SetAuxDataMode(JBertAuxDataModeE mode)
        {
            // M8xxx - no option available
            if (mode == JBertAuxDataModeE.DataRate2 || mode == JBertAuxDataModeE.PassThrough)
            {
                // DataRate2 and PassThrough throw and leave the stored mode unchanged; any other
                // mode is only stored and takes effect in later interference and sequence calls.
                throw new NotImplementedException();
            }
            m_Channel2DataOutMode = mode;
        }

        /// <inheritdoc/>	
        public void SetAUXSequence(string sequence)
        {
            // M8xxx - no option available
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetBoundedUncorrelatedJitter(double jitterValuePeakPeak)
        {
            // M8xxx
            m_DataJitterChannels.SetHighFrequencyJitterUnit(M8000JitterUnitE.UINTerval);
            // The unit is switched to UI first so that the amplitude is read in UI on the data
            // outputs.
            m_DataJitterChannels.SetHighFrequencyBoundedUncorrelatedJitterAmplitude(jitterValuePeakPeak);
        }

        /// <inheritdoc/>	
        public void SetCalculatedBerMode(JBertErrorRatioModeE mode)
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetCdrFineAdjust(double fineAdjust)
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetCdrLoopBandwidth(double loopbandWidth)
        {
            // M8xxx
            m_DataIn1.SetInputCdrSecondOrderLoopBandwidth(loopbandWidth);
        }

        /// <inheritdoc/>	
        public void SetCdrPeaking(double peaking)
        {
            // M8xxx
            m_DataIn1.SetInputCdrSecondOrderPeaking(peaking);
        }

        /// <inheritdoc/>	
        public void SetCdrSscDeviation(double deviation)
        {
            // M8xxx - not implemented at this time
        }

        /// <inheritdoc/>	
        public void SetCdrSscDeviationType(JBertSscTypeE sscType)
        {
            // M8xxx - not implemented at this time
        }

        /// <inheritdoc/>	
        public void SetCdrThreshold(double threshold)
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetCdrTransitionDensity(double transitionDensity)
        {
            // M8xxx
            m_DataIn1.SetInputCdrSecondOrderTransitionDensity(transitionDensity);
        }

        /// <inheritdoc/>	
        public void SetCoupling(JBertGeneratorOutputE output, JBertCouplingE coupling)
        {
            // M8xxx
            M8000CouplingE outputCoupling;
            // AC maps to AC, and any other coupling value to DC.
            if (coupling == JBertCouplingE.AC)
            {
                outputCoupling = M8000CouplingE.AC;
            }
            else  // case: if (coupling == JBertCouplingE.DC)
            {
                outputCoupling = M8000CouplingE.DC;
            }

            VFAgM8000DataOutChannel dataChannel = null;

            // Clock and trigger outputs leave dataChannel null and are skipped; any output not
            // listed throws InvalidOperationException.
            switch (output)
            {
                case JBertGeneratorOutputE.Output1:
                    {
                        dataChannel = m_DataOut1;
                        break;
                    }
                case JBertGeneratorOutputE.Output2:
                    {
                        dataChannel = m_DataOut2;
                        break;
                    }
                case JBertGeneratorOutputE.Clock:
                case JBertGeneratorOutputE.Trigger:
                    // for these two channels, no coupling needed
                    break;
                default:
                    {
                        throw new InvalidOperationException(
                            "No case found for the queried output type.");
                    }
            }

            if (dataChannel != null)
            {
                // Nothing is sent when the output already has the requested coupling.
                if (dataChannel.GetOutputCoupling() != outputCoupling)
                {
                    // An output that is on is switched off, changed and switched on again; an
                    // output that is off is only changed.
                    if (dataChannel.GetOutput())
                    {
                        // set off before, set output state on after, to avoid unneeded instrument errors
                        dataChannel.SetOutput(false);
                        dataChannel.SetOutputCoupling(outputCoupling);
                        dataChannel.SetOutput(true);
                    }
                    else
                    {
                        dataChannel.SetOutputCoupling(outputCoupling);
                    }
                }
            }
        }

        /// <inheritdoc/>	
        public void SetDataInputCoupling(JBertCouplingE coupling)
        {
            // M8xxx
            if (!Connected)
            {
                return;
            }
            // AC and DC are forwarded to the data input; other coupling values send nothing.
            switch (coupling)
            {
                case JBertCouplingE.AC:
                    {
                        m_DataIn1.SetInputCoupling(M8000CouplingE.AC);
                        break;
                    }
                case JBertCouplingE.DC:
                    {
                        m_DataIn1.SetInputCoupling(M8000CouplingE.DC);
                        break;
                    }
            }
        }

        /// <inheritdoc/>	
        public void SetDataInputTerminationVoltage(double voltage)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetDataOutputAmplitudeAndOffset(double amplitude, double offset)
        {
            // The single-output variants below all act on data output 1.
            SetVoltageAmplitudeAndOffset(JBertGeneratorOutputE.Output1, amplitude, offset);
        }

        /// <inheritdoc/>	
        public void SetDataOutputCouling(JBertCouplingE coupling)
        {
            SetCoupling(JBertGeneratorOutputE.Output1, coupling);
        }

        /// <inheritdoc/>	 
        public void SetDataOutputTerminationVoltage(double voltage)
        {
            SetTerminationVoltage(JBertGeneratorOutputE.Output1, voltage);
        }

        /// <inheritdoc/>	
        public void SetDeEmphasis2ValueDB(double value)
        {
            SetDeEmphasis2ValueDB(value, m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	 
        public void SetDeEmphasis2ValueDB(double value, JBertDeemphasisOutputE output)
        {
            // The current unit is saved and the unit set to DB so the value is read in dB, then
            // the saved unit is restored. Offline, GetDeEmphasisMode reports DB, so DB is what
            // gets restored.
            JBertDeModeE originalmode = GetDeEmphasisMode(output);
            SetDeEmphasisMode(JBertDeModeE.DB, output);
            SetDeEmphasis2Value(value, output);
            SetDeEmphasisMode(originalmode, output);
        }

        /// <inheritdoc/>	
        public void SetDeEmphasis2ValuePercent(double value)
        {
            SetDeEmphasis2ValuePercent(value, m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public void SetDeEmphasis2ValuePercent(double value, JBertDeemphasisOutputE output)
        {
            // Same save, switch and restore, with the percentage unit.
            JBertDeModeE originalmode = GetDeEmphasisMode(output);
            SetDeEmphasisMode(JBertDeModeE.Percentage, output);
            // The value is sent as 100 minus the input, so 20 percent is written as 80 and then
            // negated to -80 on post-cursor 2.
            SetDeEmphasis2Value((100.0 - value), output);
            SetDeEmphasisMode(originalmode, output);
        }

        /// <inheritdoc/>	
        public void SetDeEmphasisClockEdge(JBertPolarityE edge)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetDeEmphasisInputFrequency(double frequency)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetDeEmphasisMode(JBertDeModeE mode)
        {
            SetDeEmphasisMode(mode, m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public void SetDeEmphasisMode(JBertDeModeE mode, JBertDeemphasisOutputE output)
        {
            M8000DeEmphasisUnitE unit;
            // DB maps to the DB unit and any other mode to the percentage unit. Output1 selects
            // the first data output and any other value the second.
            if (mode == JBertDeModeE.DB)
            {
                unit = M8000DeEmphasisUnitE.DB;
            }
            else
            {
                unit = M8000DeEmphasisUnitE.PCT;
            }

            if (output == JBertDeemphasisOutputE.Output1)
            {
                m_DataOut1.SetDeEmphasisUnit(unit);
            }
            else
            {
                m_DataOut2.SetDeEmphasisUnit(unit);
            }
        }

        /// <inheritdoc/>	
        public void SetDeEmphasisValue(double value)
        {
            SetDeEmphasisValue(value, m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public void SetDeEmphasisValue(double value, JBertDeemphasisOutputE output)
        {
            if (output == JBertDeemphasisOutputE.Output1)
            {
                // The value is sent negated on post-cursor 1, so 3.5 is written as -3.5.
                m_DataOut1.SetDeEmphasisPostCursor(m_PostCursor1, -(value));
            }
            else
            {
                m_DataOut2.SetDeEmphasisPostCursor(m_PostCursor1, -(value));
            }
        }

        /// <inheritdoc/>	
        public void SetDeEmphasisValueDB(double value)
        {
            SetDeEmphasisValueDB(value, m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public void SetDeEmphasisValueDB(double value, JBertDeemphasisOutputE output)
        {
            // Same save, switch and restore around the main de-emphasis value, with the DB unit.
            JBertDeModeE originalmode = GetDeEmphasisMode(output);
            SetDeEmphasisMode(JBertDeModeE.DB, output);
            SetDeEmphasisValue(value, output);
            SetDeEmphasisMode(originalmode, output);
        }

        /// <inheritdoc/>	
        public void SetDeEmphasisValuePercent(double value)
        {
            SetDeEmphasisValuePercent(value, m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public void SetDeEmphasisValuePercent(double value, JBertDeemphasisOutputE output)
        {
            JBertDeModeE originalmode = GetDeEmphasisMode(output);
            SetDeEmphasisMode(JBertDeModeE.Percentage, output);
            // The percentage is converted as 100 / (1 - value / 100), so 20 becomes 125, which
            // SetDeEmphasisValue then writes negated as -125.
            double m_de = 100.0 / (1 - value / 100.0);
            SetDeEmphasisValue(m_de, output);
            SetDeEmphasisMode(originalmode, output);
        }

        /// <inheritdoc/>	
        public void SetDefaultDeEmphasisChannel(JBertDeemphasisOutputE channel)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetDelay(JBertGeneratorOutputE output, double delay)
        {
            // M8xxx
            switch (output)
            {
                case JBertGeneratorOutputE.Output1:
                    {
                        // Data outputs set an output delay and the trigger output a trigger delay;
                        // the clock output and any other value throw.
                        m_DataOut1.SetOutputDelay(delay);
                        break;
                    }
                case JBertGeneratorOutputE.Output2:
                    {
                        m_DataOut2.SetOutputDelay(delay);
                        break;
                    }
                case JBertGeneratorOutputE.Trigger:
                    {
                        m_TrigOut.SetOutputTriggerDelay(delay);
                        break;
                    }
                default:
                    {
                        throw new NotImplementedException();
                    }
            }
        }

        /// <inheritdoc/>	
        public void SetErrorAdditionChannel(JBertErrorAdditionChannelE channel)
        {
            // M8xxx
            m_ErrorAddChannel = channel;
        }

        /// <inheritdoc/>	
        public void SetErrorAdditionSource(JBertErrorAdditionSourceE source)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetErrorAdditionState(bool enable)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetErrorRatioMode(JBertErrorRatioModeE mode)
        {
            // M8xxx - no option available
        }

        /// <inheritdoc/>	
        public void SetExternalClockmultiplierMode(JBertExtClkMultMode mode, double refClkIn, double clkOut)
        {
            // M8xxx
            int divider = 1;
            int multiplier = 1;
            // The three fixed feedback modes use divider 1 with multipliers 25, 50 and 80; the PLL
            // reference mode throws. A mode not listed keeps divider and multiplier at 1.
            switch (mode)
            {
                case JBertExtClkMultMode.FbkAxx2500:
                    {
                        divider = 1;
                        multiplier = 25;
                        break;
                    }
                case JBertExtClkMultMode.FbkAxx5000:
                    {
                        divider = 1;
                        multiplier = 50;
                        break;
                    }
                case JBertExtClkMultMode.FbkAxx8000:
                    {
                        divider = 1;
                        multiplier = 80;
                        break;
                    }
                case JBertExtClkMultMode.PllRef:
                    {
                        throw new NotImplementedException();
                    }
                case JBertExtClkMultMode.Pll:
                    {
                        divider = 1;
                        // The multiplier is the output clock divided by the reference, rounded to
                        // the nearest integer, for example 8e9 / 1e8 = 80.
                        multiplier = System.Convert.ToInt32(clkOut / refClkIn);
                        break;
                    }
            }
            // Divider is set before multiplier on the clock generator.
            SetExternalGeneratorClockPllDivider(divider);
            SetExternalGeneratorClockPllMultiplier(multiplier);
        }

        /// <inheritdoc/>	
        public void SetExternalGeneratorClockDivider(int divider)
        {
            // M8xxx - no option available
        }

        /// <inheritdoc/>	
        public void SetExternalGeneratorClockPllDivider(int divider)
        {
            // M8xxx
            m_ClkGen.SetSystemClkMultFrequencyDivider(divider);
        }

        /// <inheritdoc/>	
        public void SetExternalGeneratorClockPllMultiplier(int multiplier)
        {
            // M8xxx
            m_ClkGen.SetSystemClkMultFrequencyMultiplier(multiplier);
        }

        /// <inheritdoc/>	
        public void SetEyeCrossoverPoint(double crossoverPoint)
        {
            // M8xxx
            m_DataOut1.SetEyeCrossoverPoint(crossoverPoint);

            // The second data output gets the crossover point only when its option is installed.
            if (IsOptionInstalled(M8000OptionE.SecondGeneratorChannel))
            {
                m_DataOut2.SetEyeCrossoverPoint(crossoverPoint);
            }
        }

        /// <inheritdoc/>	
        public void SetFillerSymbols(string fillerSymbols)
        {
            // M8xxx - not used anymore
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetGeneratorBitrate(double bitRate)
        {
            // N4930 -> M8000
            var currentBitrate = GetGeneratorBitrate();
            // An exact match with the current rate returns without sending anything or waiting.
            if (currentBitrate == bitRate)
            {
                // We are already at this data rate
                return;
            }

            // If only M8000
            m_ClkGen.SetSystemDataRate(bitRate);
            // After a rate change, WaitForRunning is called with RunningStateTimeOut.
            WaitForRunning(RunningStateTimeOut);
        }

        /// <inheritdoc/>	
        public void SetGeneratorClockSource(JBertGenClockSourceE clockSource)
        {
            // M8xxx
            switch (clockSource)
            {
                case JBertGenClockSourceE.Internal:
                    {
                        m_ClkGen.SetTriggerSource(M8000TriggerSourceE.INTernal);
                        break;
                    }
                case JBertGenClockSourceE.ExternalPllRef10MHz:
                    {
                        // The reference source is paired with a 10 MHz reference clock setting.
                        m_ClkGen.SetTriggerSource(M8000TriggerSourceE.REFerence);
                        m_ClkGen.SetGeneratorRefClockSourceBitrate(RefClkFrequencyE.REF10);
                        break;
                    }
                case JBertGenClockSourceE.Direct:
                    {
                        m_ClkGen.SetTriggerSource(M8000TriggerSourceE.DIRect);
                        break;
                    }
                case JBertGenClockSourceE.Carrier:
                    {
                        // Carrier uses the same direct trigger source as Direct.
                        m_ClkGen.SetTriggerSource(M8000TriggerSourceE.DIRect);
                        break;
                    }
                case JBertGenClockSourceE.ExternalClkMultiplier:
                case JBertGenClockSourceE.Div2:
                    {
                        // ExternalClkMultiplier and Div2 both select the clock multiplier input,
                        // after which a clock measurement is requested from the clock generator
                        // and its result discarded.
                        m_ClkGen.SetTriggerSource(M8000TriggerSourceE.CMULtiplier);
                        m_ClkGen.GetClockMeasurement();
                        break;
                    }
                default:
                    {
                        // Any clock source not listed throws InvalidOperationException.
                        throw new InvalidOperationException("No case found for the queried clockSource type.");
                    }
            }
        }

        /// <inheritdoc/>	
        public void SetGeneratorPrbs(int prbs)
        {
            // M8xxx - between 7 and 31 must be set according to the maximum 31 bit per sequence pattern loading BERT
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetInputMode(JBertInputModeE mode)
        {
            // M8xxx
            switch (mode)
            {
                case JBertInputModeE.SingleNormal:
                    {
                        // Each input mode maps to one compare mode of the data input; any other
                        // value throws.
                        m_DataIn1.SetInputCompareMode(M8000InputCompareModeE.SENormal);
                        break;
                    }
                case JBertInputModeE.SingleComplement:
                    {
                        m_DataIn1.SetInputCompareMode(M8000InputCompareModeE.SEComplement);
                        break;
                    }
                case JBertInputModeE.Differential:
                    {
                        m_DataIn1.SetInputCompareMode(M8000InputCompareModeE.DIFFerential);
                        break;
                    }
                default:
                    {
                        throw new InvalidOperationException(
                            "No case found for the queried input mode.");
                    }
            }
        }

        /// <inheritdoc/>	
        public void SetInputState(bool state)
        {
            // M8xxx - not used or implemented at this time
        }

        /// <inheritdoc/>	
        public void SetInterferenceState(bool state)
        {
            // The flag is stored first because UpdateInterference reads it. Switching on rebuilds
            // the interference setup of the outputs, while switching off turns both interference
            // modes off on the first data output.
            m_InterferenceState = state;

            if (m_InterferenceState)
            {
                UpdateInterference();
            }
            else //if false
            {
                m_DataOut1.SetOutputDifferentialModeInterferenceState(false);
                m_DataOut1.SetOutputCommonModeInterferenceState(false);
            }
        }

        /// <inheritdoc/>	
        public void SetJitterDistributionMode(JBertJitterDistributionModeE mode)
        {
            // M8xxx
            UpdateHFJitterDistributionMode(mode);
            // Changes the high-frequency routing and then calls WaitForRunning with
            // RunningStateTimeOut.
            WaitForRunning(RunningStateTimeOut);
        }

        /// <inheritdoc/>	
        public void SetPattern(string pattern, string patternName)
        {
            // M8xxx
            SetPattern(pattern, patternName, PatternFormatE.HEXadecimal);
        }

        /// <inheritdoc/>	
        public void SetPattern(string pattern, string patternName, PatternFormatE format)
        {
            // The length rule is the same as in SetAnalyzerPattern: characters for Dual data, four
            // bits per hex character otherwise, and at least Granularity.
            int length = (format == PatternFormatE.Dual) ? pattern.Length : pattern.Length * 4;
            if (length < (int)Granularity)
            {
                length = (int)Granularity;
            }
            SetPattern(m_DefaultPatternPath + patternName, pattern, format, PatternEncodingE.NORMal, length, false, false);
        }

        /// <inheritdoc/>	
        public void SetPattern(string patternA, string patternB, string patternName, PatternFormatE format)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitter(double jitterValuePeakPeak, double frequency)
        {
            // M8xxx
            if (jitterValuePeakPeak < 0.0)
            {
                // Negative amplitudes are clamped to zero before anything is sent.
                jitterValuePeakPeak = 0.0;
            }
            // The high-frequency unit is set to time before the amplitude, and amplitude is sent
            // before frequency.
            m_DataJitterChannels.SetHighFrequencyJitterUnit(M8000JitterUnitE.TIME);
            m_DataJitterChannels.SetHighFrequencyPeriodicJitter1Amplitude(jitterValuePeakPeak);
            m_DataJitterChannels.SetHighFrequencyPeriodicJitter1Frequency(frequency);
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitter2(double jitterValuePeakPeak, double frequency)
        {
            // M8xxx
            if (jitterValuePeakPeak < 0.0)
            {
                jitterValuePeakPeak = 0.0;
            }
            // Same clamp and time unit as SetPeriodicJitter, for periodic jitter 2.
            m_DataJitterChannels.SetHighFrequencyJitterUnit(M8000JitterUnitE.TIME);
            m_DataJitterChannels.SetHighFrequencyPeriodicJitter2Amplitude(jitterValuePeakPeak);
            m_DataJitterChannels.SetHighFrequencyPeriodicJitter2Frequency(frequency);
        }


        /// <inheritdoc/>	 
        public void SetPeriodicJitter2Frequency(double frequency)
        {
            m_DataJitterChannels.SetHighFrequencyPeriodicJitter2Frequency(frequency);
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitter2Function(PjShapeE function)
        {
            // M8xxx
            if (function != PjShapeE.Sinusoidal)
            {
                throw new NotSupportedException("M8000 only supports Sinusoidal PJ Shape, not " + function);
            }
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitter2SweepData(double[] frequencies, double[] levels)
        {
            // M8xxx
            // All levels equal
            bool levelsFlat = true;
            // Tolerance in percent for the template comparison below.
            const double maxFlatEpsilonPerCent = 1.0;
            // Levels count as flat when each equals the first exactly.
            foreach (var level in levels)
            {
                var currentLevel = level;
                if (currentLevel != levels[0])
                {
                    levelsFlat = false;
                    break;
                }
            }
            // Flat levels use a constant sweep at the first level, from the first frequency to the
            // last. Both arrays must have at least one entry.
            if (levelsFlat)
            {
                m_DataJitterChannels.SetJitterSweepLevelMode(M8000JitterSweepAmplitudeModeE.CONStant);
                m_DataJitterChannels.SetJitterSweepLevel(levels[0]);
                m_DataJitterChannels.SetJitterSweepStartFrequency(frequencies[0]);
                m_DataJitterChannels.SetJitterSweepStopFrequency(frequencies[frequencies.Length - 1]);
                return;
            }
            bool isCCIR = true;
            bool isCCITT = true;
            double [] comareCCIR = { 1.0, 1.0, 0.1, 0.1 };
            double[] compareCCITT = { 2.8, 1.0, 0.1, 0.1 };

            // The first four levels are compared with each template within ±1 percent, so levels
            // must have at least four entries here. For example, 0.995 passes against 1.0 (range
            // 0.99 to 1.01), while 0.98 fails.
            for (int i = 0; i < comareCCIR.Length; i++)
            {
                if ((comareCCIR[i] * (1 - maxFlatEpsilonPerCent / 100.0)) >  levels[i]  ||
                     (comareCCIR[i] * (1 + maxFlatEpsilonPerCent / 100.0))  <  levels[i])
                {
                    isCCIR = false;
                };
                
            }
            for (int i = 0; i < compareCCITT.Length; i++)
            {
                if ((compareCCITT[i] * (1 - maxFlatEpsilonPerCent / 100.0)) > levels[i] ||
                     (compareCCITT[i] * (1 + maxFlatEpsilonPerCent / 100.0)) < levels[i])
                {
                    isCCITT = false;
                };
            }
            if (isCCIR ||  isCCITT)
            {
               // Only one template can match, because their first entries differ (1.0 and 2.8).
               // The first selects one factory sweep file and the second another, after periodic
               // jitter 2 on the clock output has been switched off.
               string staindard = (isCCIR) ? "Factory/PCIe_8G_CC.jcs" : "Factory/PCIe_8G_SRIS_and_SRNS.jcs";
                m_ClkOut.SetHighFrequencyPeriodicJitter2State(false);
                m_DataJitterChannels.SetJitterSweepLevelMode(M8000JitterSweepAmplitudeModeE.VARiable);
                m_DataJitterChannels.SelectJitterSweepDataFile(staindard);
            }
            else
            {
                // Levels matching neither template give a constant sweep whose amplitude is the
                // last level.
                m_DataJitterChannels.SetJitterSweepLevelMode(M8000JitterSweepAmplitudeModeE.CONStant);
                m_DataJitterChannels.SetHighFrequencyPeriodicJitter2Amplitude(levels[levels.Length-1]);
            }
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitter2SweepLevel(JitterSweepLevelE level)
        {
            // M8xxx
            M8000JitterSweepAmplitudeModeE amplitudeMode;
            // Constant maps to a constant sweep amplitude and any other level to a variable one.
            if (level == JitterSweepLevelE.Constant)
            {
                amplitudeMode = M8000JitterSweepAmplitudeModeE.CONStant;
            }
            else
            {
                amplitudeMode = M8000JitterSweepAmplitudeModeE.VARiable;
            }
            m_DataJitterChannels.SetJitterSweepLevelMode(amplitudeMode);
        }

        /// <inheritdoc/>	 
        public void SetPeriodicJitter2SweepNoSteps(int steps)
        {
            // M8xxx
            m_DataJitterChannels.SetJitterSweepNumberOfSteps(steps);
        }

        /// <inheritdoc/>	 
        public void SetPeriodicJitter2SweepStandard(JitterSweepStandardE stand)
        {
            // M8xxx
            string sweepFile;
            if (stand == JitterSweepStandardE.Constant)
            {
                sweepFile = "";
            }
            else
            {
                sweepFile = "Factory/PCIe_8G_SRIS_and_SRNS.jcs";
            }
            m_DataJitterChannels.SelectJitterSweepDataFile(sweepFile);
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitter2SweepStartFrequency(double frequency)
        {
            // M8xxx - not used
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitter2SweepStepDistance(JitterSweepDistE dist)
        {
            // M8xxx
            M8000JitterSweepDistanceE sweepDist;
            // Equidistant maps to equidistant steps and any other value to automatic.
            if (dist == JitterSweepDistE.Equidistant)
            {
                sweepDist = M8000JitterSweepDistanceE.EQUidistant;
            }
            else
            {
                sweepDist = M8000JitterSweepDistanceE.AUTOmatic;
            }
            m_DataJitterChannels.SetJitterSweepStepDistance(sweepDist);
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitter2SweepStopFrequency(double frequency)
        {
            // M8xxx - not used
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitter2SweepTime(double time)
        {
            // M8xxx
            m_DataJitterChannels.SetJitterSweepTime(time);
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitter2UI(double jitterValuePeakPeak, double frequency)
        {
            // M8xxx
            if (jitterValuePeakPeak < 0.0)
            {
                jitterValuePeakPeak = 0.0;
            }
            // The unit is set to UI, and here frequency is sent before amplitude.
            m_DataJitterChannels.SetHighFrequencyJitterUnit(M8000JitterUnitE.UINTerval);
            m_DataJitterChannels.SetHighFrequencyPeriodicJitter2Frequency(frequency);
            m_DataJitterChannels.SetHighFrequencyPeriodicJitter2Amplitude(jitterValuePeakPeak);
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitterFrequency(double frequency)
        {
            // M8xxx - not used in Agilent 2012-07-07
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitterFunction(PjShapeE function)
        {
            // The Agilent 2012 applications uses sinusoidal functions only - not implemented
            if (function != PjShapeE.Sinusoidal)
            {
                throw new NotSupportedException("M8000 only supports Sinusoidal PJ Shape, not " + function);
            }
        }

        /// <inheritdoc/>	
        public void SetPeriodicJitterUI(double jitterValuePeakPeak, double frequency)
        {
            // M8xxx
            if (jitterValuePeakPeak < 0.0)
            {
                jitterValuePeakPeak = 0.0;
            }
            m_DataJitterChannels.SetHighFrequencyJitterUnit(M8000JitterUnitE.UINTerval);
            // The amplitude and frequency go in one call that addresses periodic jitter 1.
            m_DataJitterChannels.SetHighFrequencyPeriodicJitter(jitterValuePeakPeak, frequency, 1);
        }

        /// <inheritdoc/>	
        public void SetPJDelayLine(JBertDelayLineE delayLine)
        {
            // M8xxx
        }

        /// <inheritdoc/>	
        public void SetPolarity(JBertPolarityE polarity)
        {
            // M8xxx - setting is replicated to the CTrlA "PatternGenerator.OutputPolarity" internally
            M8000PolarityE outputPolarity;
            if (polarity == JBertPolarityE.Normal)
            {
                outputPolarity = M8000PolarityE.NORMal;
            }
            else  // case: if (polarity == JBertPolarityE.Inverted)
            {
                outputPolarity = M8000PolarityE.INVerted;
            }
            // Polarity is set on data output 1 only.
            m_DataOut1.SetOutputPolarity(outputPolarity);
        }

        /// <inheritdoc/>	
        public void SetPreShootValueDB(double value)
        {
            SetPreShootValueDB(value, m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public void SetPreShootValueDB(double value, JBertDeemphasisOutputE output)
        {
            // Same save, switch and restore around the preshoot value, with the DB unit.
            JBertDeModeE originalmode = GetDeEmphasisMode(output);
            SetDeEmphasisMode(JBertDeModeE.DB, output);
            SetPreShootValue(value, output);
            SetDeEmphasisMode(originalmode, output);
        }

        /// <inheritdoc/>	
        public void SetPreShootValuePercent(double value)
        {
            SetPreShootValuePercent(value, m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public void SetPreShootValuePercent(double value, JBertDeemphasisOutputE output)
        {
            JBertDeModeE originalmode = GetDeEmphasisMode(output);
            SetDeEmphasisMode(JBertDeModeE.Percentage, output);
            // The percentage is sent as 100 plus the input on pre-cursor 1, not negated; 10 is
            // written as 110.
            SetPreShootValue((100.0 + value), output);
            SetDeEmphasisMode(originalmode, output);
        }

        /// <inheritdoc/>	
        public void SetRandomJitter(double jitterValuePeakPeak)
        {
            // for N4853, 14-sigma rms jitter is applied
            double rand_jitt_rms = jitterValuePeakPeak / 14.0;
            SetRandomJitterRMS(rand_jitt_rms);
        }

        /// <inheritdoc/>	
        public void SetRandomJitterRMS(double jitterValueRMS)
        {
            // M8xxx
            m_DataJitterChannels.SetHighFrequencyJitterUnit(M8000JitterUnitE.UINTerval);
            // The unit is set to UI first, so the RMS value is read in UI on the data outputs.
            m_DataJitterChannels.SetHighFrequencyRandomJitterAmplitude(jitterValueRMS);
        }

        /// <inheritdoc/>	
        public void SetRandomJitterHighPassState(bool state)
        {
            // M8xxx
            if (state)
            {
                // true selects the 10 high-pass filter and false turns high-pass filtering off.
                m_DataJitterChannels.SetHighFrequencyRandomJitterHighPassFilter(M8000RjHighPassFilterTypeE.HP10);
            }
            else
            {
                m_DataJitterChannels.SetHighFrequencyRandomJitterHighPassFilter(M8000RjHighPassFilterTypeE.OFF);
            }
        }

        /// <inheritdoc/>	
        public void SetRandomJitterLowPassFreq(JBertRjLowPassE frequency)
        {
            // M8xxx
            switch (frequency)
            {
                case JBertRjLowPassE.RJ_LP_100:
                    m_DataJitterChannels.SetHighFrequencyRandomJitterLowPassFilter(M8000RjLowPassFilterTypeE.LP100);
                    break;
                case JBertRjLowPassE.RJ_LP_500:
                    m_DataJitterChannels.SetHighFrequencyRandomJitterLowPassFilter(M8000RjLowPassFilterTypeE.LP500);
                    break;
                default:
                    break;
            }
        }

        /// <inheritdoc/>	
        public void SetRandomJitterLowPassState(bool state)
        {
            // M8xxx
            if (state)
            {
                // Switching on reapplies the stored filter type through EnableRandomJitterLowPass
                // with its rate rules; switching off sends OFF directly.
                EnableRandomJitterLowPass(m_RjLowPassFilterType, state);
            }
            else
            {
                m_DataJitterChannels.SetHighFrequencyRandomJitterLowPassFilter(M8000RjLowPassFilterTypeE.OFF);
            }
        }

        /// <inheritdoc/>	
        public void SetResidualSsc(double jitterValuePeakPeakUI, double frequency)
        {
            // M8xxx
            m_AllJitterChannels.SetLowFrequencyJitterUnit(M8000JitterUnitE.UINTerval);
            // Residual SSC is set on the group with clock and data outputs, with the low-frequency
            // unit set to UI first.
            m_AllJitterChannels.SetResidualSSCAmplitude(jitterValuePeakPeakUI);
            m_AllJitterChannels.SetResidualSSCFrequency(frequency);
        }

        /// <inheritdoc/>	
        public void SetResidualSscDistributionMode(JBertJitterDistributionModeE mode)
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetResultDisplayMode(JBertErrorRatioModeE mode)
        {
            // M8xxx - no option available
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetSequence(string sequence)
        {
            // M8xxx
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetSerBerConversionFactor(uint factor)
        {
            // M8xxx - no option available
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetSerBerConversionFactorMode(JBertSerBerConversionFactorMode mode)
        {
            // M8xxx - no option available
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetSinInterferenceFrequency(double frequency)
        {
            // M8xxx
            if (frequency <= 1e9)
            {
                // LF frequency
                m_DataOut1.SetOutputInterferenceLowFrequency(frequency);
                // Frequencies up to 1e9 go to the low-frequency interference setting, higher ones
                // to the high-frequency setting; 1e8 is LF and 2e9 is HF. The second data output
                // follows only in Interference aux mode with its option installed.
                if (m_Channel2DataOutMode == JBertAuxDataModeE.Interference)
                {
                    if (IsOptionInstalled(M8000OptionE.SecondGeneratorChannel))
                    {
                        m_DataOut2.SetOutputInterferenceLowFrequency(frequency);
                    }
                }
                m_InterferenceFrequencySource = M8000InterferenceFrequenceSourceE.LFRequency;
            }
            else
            {
                // HF frequency
                m_DataOut1.SetOutputInterferenceHighFrequency(frequency);
                if (m_Channel2DataOutMode == JBertAuxDataModeE.Interference)
                {
                    if (IsOptionInstalled(M8000OptionE.SecondGeneratorChannel))
                    {
                        m_DataOut2.SetOutputInterferenceHighFrequency(frequency);
                    }
                }
                m_InterferenceFrequencySource = M8000InterferenceFrequenceSourceE.HFRequency;
            }
            // The chosen frequency source is stored above and applied to the outputs by
            // UpdateInterference.
            UpdateInterference();
        }

        /// <inheritdoc/>	 
        public void SetSinInterferenceMode(JBertSinInterferenceModeE mode)
        {
            // M8xxx
            switch (mode)
            {
                // CMI and DMI are stored; DMCMI and DMFMI throw before the interference setup is
                // rebuilt. A value not listed keeps the previous mode.
                case JBertSinInterferenceModeE.CMI:
                    m_InterferenceMode = InterferenceModeE.CMI;
                    break;
                case JBertSinInterferenceModeE.DMI:
                    m_InterferenceMode = InterferenceModeE.DMI;
                    break;
                case JBertSinInterferenceModeE.DMCMI:
                case JBertSinInterferenceModeE.DMFMI:
                    throw new NotImplementedException();
            }
            UpdateInterference();
        }

        /// <inheritdoc/>	
        public void SetSinInterferenceState(bool state)
        {
            // M8xxx
            m_SinInterferenceState = state;

            // The interference setup is rebuilt with the new flag, and again when the flag is
            // true.
            UpdateInterference();

            if (m_SinInterferenceState)
            {
                UpdateInterference();
            }
            else //if false
            {
                // Switching off clears both interference modes on data output 1, and on data
                // output 2 in Interference aux mode with its option installed.
                m_DataOut1.SetOutputDifferentialModeInterferenceState(false);
                m_DataOut1.SetOutputCommonModeInterferenceState(false);

                if (m_Channel2DataOutMode == JBertAuxDataModeE.Interference)
                {
                    if (IsOptionInstalled(M8000OptionE.SecondGeneratorChannel))
                    {
                        m_DataOut2.SetOutputDifferentialModeInterferenceState(false);
                        m_DataOut2.SetOutputCommonModeInterferenceState(false);
                    }
                }
            }
        }

        /// <inheritdoc/>	
        public void SetSinInterferenceVoltage(double voltage)
        {
            // M8xxx
            m_InterferenceVoltage = voltage;
            // The voltage is applied through UpdateInterference to the amplitude of whichever
            // interference mode is active.
            UpdateInterference();
        }

        /// <inheritdoc/>	
        public void SetSJandSscDistribution(JBertJitterDistributionModeE mode)
        {
            // M8xxx
            UpdateLFJitterDistributionMode(mode);
            // Changes the low-frequency routing and then calls WaitForRunning with
            // RunningStateTimeOut.
            WaitForRunning(RunningStateTimeOut);
        }

        /// <inheritdoc/>	
        public void SetSinusoidalJitter(double jitterValuePeakPeak, double Frequency)
        {
            // The unit is set to UI, then the current amplitude and frequency are read back from
            // the group.
            m_AllJitterChannels.SetLowFrequencyJitterUnit(M8000JitterUnitE.UINTerval);

            double ampMax = m_AllJitterChannels.GetLowFrequencyPeriodicJitterAmplitude();
            double freqMin = m_AllJitterChannels.GetLowFrequencyPeriodicJitterFrequency();

            // When the new amplitude is larger and the new frequency lower than the current ones,
            // frequency goes first. The channel then never holds the new, higher amplitude
            // together with the old, higher frequency. In every other case amplitude goes first.
            if ((jitterValuePeakPeak > ampMax) && (Frequency < freqMin))
            {
                m_AllJitterChannels.SetLowFrequencyPeriodicJitterFrequency(Frequency);
                m_AllJitterChannels.SetLowFrequencyPeriodicJitterAmplitude(jitterValuePeakPeak);
            }
            else
            {
                m_AllJitterChannels.SetLowFrequencyPeriodicJitterAmplitude(jitterValuePeakPeak);
                m_AllJitterChannels.SetLowFrequencyPeriodicJitterFrequency(Frequency);
            }
        }

        /// <inheritdoc/>	 
        public bool SetSinusoidalJitterToBestSource(double jitterAmplitude, double jitterFrequency)
        {
            // M8xxx - not used
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	 
        public void SetSpectralJitter(double amplitudeLF, double amplitudeHF)
        {
            // M8xxx
            m_DataJitterChannels.SetHighFrequencyJitterUnit(M8000JitterUnitE.UINTerval);
            // The unit is set to UI, then both spectral jitter amplitudes are set on the data
            // outputs.
            m_DataJitterChannels.SetHighFrequencySpectralJitterAmplitude1(amplitudeLF);
            m_DataJitterChannels.SetHighFrequencySpectralJitterAmplitude2(amplitudeHF);
        }

        /// <inheritdoc/>	
        public void SetSSCDeviation(double deviationPerCent)
        {
            var tp = GetSSCDeviationType();

            if (m_ClkGen.GetSscType() == M8000SscTypeE.CENTerspread)
            {
                // With center spread the requested deviation is doubled before it is sent, so 0.5
                // becomes 1.0; other spread types send it unchanged.
                deviationPerCent *= 2;
            }

            // M8xxx
            m_ClkGen.SetSscDeviation(deviationPerCent);
            // After the deviation change, WaitForRunning is called with RunningStateTimeOut.
            WaitForRunning(RunningStateTimeOut);
        }

        /// <inheritdoc/>	 
        public void SetSSCDeviationType(JBertSscTypeE deviationType)
        {
            // M8xxx
            switch (deviationType)
            {
                // Down and Center map directly; any other value selects up-spread. WaitForRunning
                // follows.
                case JBertSscTypeE.Down:
                    m_ClkGen.SetSscType(M8000SscTypeE.DOWNspread);
                    break;
                case JBertSscTypeE.Center:
                    m_ClkGen.SetSscType(M8000SscTypeE.CENTerspread);
                    break;
                default:
                    m_ClkGen.SetSscType(M8000SscTypeE.UPSPread);
                    break;
            }
            WaitForRunning(RunningStateTimeOut);
        }

        /// <inheritdoc/>	
        public void SetSSCFrequency(double frequency)
        {
            // M8xxx
            m_ClkGen.SetSscFrequency(frequency);
            WaitForRunning(RunningStateTimeOut);
        }

        /// <inheritdoc/>	
        public void SetSSCArbitraryShape(string sscShapeFilePath)
        {
            // M8xxx
            m_ClkGen.SetSSCArbitraryShape(sscShapeFilePath);
            WaitForRunning(RunningStateTimeOut);
        }

        /// <inheritdoc/>	
        public void SetSSCProfile(JBertSscProfileE profile)
        {
            // M8xxx
            if (profile == JBertSscProfileE.ArbitraryShape)
            {
                // ArbitraryShape selects the arbitrary profile and any other value the triangular
                // one, followed by WaitForRunning.
                m_ClkGen.SetSSCProfile(M8000SscProfileE.ARBitrary);
            }
            else  // if (profile = JBertSscProfileE.Triangle)
            {
                m_ClkGen.SetSSCProfile(M8000SscProfileE.TRIangular);
            }
            WaitForRunning(RunningStateTimeOut);
        }

        /// <inheritdoc/>	 
        public void SetSubrateClockDivider(int divider)
        {
            // M8xxx
            m_SubrateClockDivider = divider;
        }

        /// <inheritdoc/>	 
        public void SetSynchronizationThreshold(double threshold)
        {
            // M8xxx - LossOfSync
            m_DataIn1.SetSyncLossThreshold(threshold);
        }

        /// <inheritdoc/>	
        public void SetTerminationVoltage(JBertGeneratorOutputE output, double voltage)
        {
            // Data output 1 is the fallback for any output value not listed.
            VFAgM8000OutChannel channel = (VFAgM8000OutChannel)m_DataOut1;

            switch (output)
            {
                case JBertGeneratorOutputE.Output1:
                    channel = m_DataOut1;
                    break;
                case JBertGeneratorOutputE.Clock:
                    channel = m_ClkOut;
                    break;
                case JBertGeneratorOutputE.Output2:
                    channel = m_DataOut2;
                    break;
                case JBertGeneratorOutputE.Trigger:
                    channel = m_TrigOut;
                    break;
            }

            // Data outputs take the termination voltage only while DC coupled; clock and trigger
            // outputs always take it.
            if (channel is VFAgM8000DataOutChannel)
            {
                if (((VFAgM8000DataOutChannel)channel).GetOutputCoupling() == M8000CouplingE.DC)
                {
                    channel.SetTerminationVoltage(voltage);
                }
            }
            else
            {
                channel.SetTerminationVoltage(voltage);
            }
        }

        /// <inheritdoc/>	
        public void SetTriggerLevels(double vil, double vih)
        {
            // M8xxx
            double Amplitude = Math.Abs(vih - vil);
            // Amplitude is the distance between the levels and offset their midpoint measured from
            // vil. For example, vil -0.2 and vih 0.6 give amplitude 0.8 and offset 0.2.
            double Offset = vil + Amplitude / 2.0;

            m_TrigOut.SetAmplitude(Amplitude);
            m_TrigOut.SetOffset(Offset);
        }

        /// <inheritdoc/>	
        public void SetTriggerOutput(int divider)
        {
            // M8xxx
            m_TrigOut.SetOutputTriggerMode(M8000OutTrigModeE.CLOCk);
            // Trigger mode is set to clock before the divider, and the output is switched on last.
            m_TrigOut.SetOutputTriggerDivider(divider);
            m_TrigOut.SetOutput(true);
        }

        /// <inheritdoc/>	
        public void SetTriggerPosition(int positionInPattern)
        {
            // M8xxx - not used - Should be removed from interface
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetTriggerSequence()
        {
            // M8xxx
            m_TrigOut.SetOutputTriggerMode(M8000OutTrigModeE.SEQuencer);
        }

        /// <inheritdoc/>	
        public void SetupSequenceAndPattern(string sequence, string analyzerPatternPath)
        {
            // M8xxx - not used
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public void SetVoltageAmplitudeAndOffset(JBertGeneratorOutputE output, double amplitude, double offset)
        {
            // Outputs without a channel give null and nothing is sent.
            VFAgM8000OutChannel channel = GetOutChannel(output);
            if (channel != null)
            {
                channel.SetAmplitude(amplitude);

                // Amplitude is always set, but data outputs take the offset only while DC coupled;
                // clock and trigger outputs always take it.
                if (channel is VFAgM8000DataOutChannel)
                {
                    if (((VFAgM8000DataOutChannel)channel).GetOutputCoupling() == M8000CouplingE.DC)
                    {
                        channel.SetOffset(offset);
                    }
                }
                else
                {
                    channel.SetOffset(offset);
                }
            }
        }

        /// <inheritdoc/>	
        public void SetVoltageAmplitudeAndOffsetToMinimum(JBertGeneratorOutputE output)
        {
            VFAgM8000OutChannel channel = GetOutChannel(output);
            if (channel != null)
            {
                // The amplitude is set to the channel's reported minimum. The offset is set to
                // zero under the same DC coupling rule as SetVoltageAmplitudeAndOffset.
                double amplitude = channel.GetMinAmplitude();
                channel.SetAmplitude(amplitude);

                if (channel is VFAgM8000DataOutChannel)
                {
                    if (((VFAgM8000DataOutChannel)channel).GetOutputCoupling() == M8000CouplingE.DC)
                    {
                        channel.SetOffset(0.0);
                    }
                }
                else
                {
                    channel.SetOffset(0.0);
                }
            }
        }

        private VFAgM8000OutChannel GetOutChannel(JBertGeneratorOutputE output)
        {
            // Maps each output to its channel field; any output value not listed gives null.
            switch (output)
            {
                case JBertGeneratorOutputE.Output1:
                    return m_DataOut1;
                case JBertGeneratorOutputE.Clock:
                    return m_ClkOut;
                case JBertGeneratorOutputE.Output2:
                    return m_DataOut2;
                case JBertGeneratorOutputE.Trigger:
                    return m_TrigOut;
            }
            return null;
        }

        /// <inheritdoc/>	 
        public bool SinusoidalJitterEnabled()
        {
            // M8xxx - Legacy
            return (Connected && m_DataOut1.GetLowFrequencyPeriodicJitterState());
        }

        /// <inheritdoc/>	 
        public bool SSCEnabled()
        {
            // M8xxx - Legacy
            return m_SSCEnabled;
        }

        /// <inheritdoc/>	
        public void Start()
        {
            // M8xxx
            RestartSequence(m_DataOutSequenceName, true);
            // The data-out sequence is restarted and then the sequence is given a break.
            BreakSequence();
        }

        /// <inheritdoc/>	
        public void Stop()
        {
            // M8xxx
            ResetSequenceState();
        }

        /// <inheritdoc/>	 
        public void Synchronize()
        {
            // M8xxx
            m_DataIn1.SynchronizeOnce();
        }

        /// <inheritdoc/>	
        public JBertAutoAlignStateE TimeCenter(TimeSpan timeout)
        {
            return TimeCenter(timeout, () => false);
        }

        /// <inheritdoc/>	
        public JBertAutoAlignStateE TimeCenter(TimeSpan timeout, VFFunc<bool> abort)
        {
            return Align(timeout, abort, AlignType.Time);
        }

        /// <inheritdoc/>	
        public void UsePatternFromFile(string patternName)
        {
            // M8xxx
            int patternLength = GetPatternLength(m_DefaultPatternPath + patternName);
            string sequence = string.Format("<?xml version=\"1.0\" encoding=\"utf-16\"?><sequenceDefinition xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.agilent.com/schemas/M8000/DataSequence\"><version>1.0.0</version><symbolWidth>{0}</symbolWidth><sequence><loop><block length=\"{1}\" name=\"Block 1\"><pattern source=\"{2}\" /></block></loop></sequence></sequenceDefinition>", SymbolWidth, patternLength, m_DefaultPatternPath + patternName);
            List<VFAgM8000Channel> dataOutChannel = new List<VFAgM8000Channel> { GetChannel(M8000ChannelTypeE.DataOut, 1, 1) };
            SetSequence(m_DataOutSequenceName, sequence, dataOutChannel);
        }

        /// <inheritdoc/>	
        public JBertAutoAlignStateE VoltageThresholdCenter(TimeSpan timeout)
        {
            return VoltageThresholdCenter(timeout, () => false);
        }

        /// <inheritdoc/>	
        public JBertAutoAlignStateE VoltageThresholdCenter(TimeSpan timeout, VFFunc<bool> abort)
        {
            return Align(timeout, abort, AlignType.Voltage);
        }

        /// <inheritdoc/>	
        public override bool WaitForOperationComplete(int timeout)
        {
            if (Connected == false)
            {
                return true;
            }

            return (base.WaitForOperationComplete(timeout));
        }


        /// <summary>
        /// Checks whether the analyzer receives any bits.
        /// </summary>
        /// <returns>True if bits were received, false otherwise</returns>
        public bool IsDataReceived()
        {
            // EnableErrorCounter already resets the counters, and this call takes the baseline
            // again just before the 500 ms wait. Any nonzero received count returned by
            // GetErrorCounters counts as data received. Because GetErrorCounters may raise a low
            // count to the expected count, a nonzero result does not rest on measured bits alone.
            EnableErrorCounter(true);
            ResetErrorCounter();
            System.Threading.Thread.Sleep(500);
            double receivedCnt, errorCnt;
            GetErrorCounters(out receivedCnt, out errorCnt);
            EnableErrorCounter(false);
            if (receivedCnt == 0) //  Not Received any bits
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Private Functions

        /// <inheritdoc/>	
        public JBertAutoAlignStateE Align(TimeSpan timeout, VFFunc<bool> abort, AlignType alignType)
        {
            // Returns Failed without starting an alignment when the analyzer is not running stably
            // or no data arrives. IsDataReceived alone takes at least 500 ms.
            VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Align start");
            try
            {
                bool bRlt = IsAnalyzerRunningStable();

                if (!bRlt)
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Align stopped because the analyzer was not running");
                    return JBertAutoAlignStateE.Failed;
                }
                if (!IsDataReceived())
                {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Align stopped because no data was received");
                    return JBertAutoAlignStateE.Failed;
                }

                VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Align pre-checks done");
                // The deadline is fixed before the alignment starts, so the pre-checks do not use
                // up the timeout.
                var timeoutTime = DateTime.Now + timeout;
                StartAlign(alignType);
                // A short wait before the first poll, so the running state has a chance to be set.
                Thread.Sleep(50); // check the state immediately after starting the align for slow alignments, as starting might end it immediately
                JBertAutoAlignStateE state = GetAlignState(alignType);
                while (state == JBertAutoAlignStateE.Running)
                {
                    // The timeout and the abort callback are checked once per poll. Each poll
                    // takes at least 50 ms inside GetAlignState.
                    if (DateTime.Now > timeoutTime || abort())
                    {
                        StopAlign(alignType);
                        Thread.Sleep(100);
                        state = GetAlignState(alignType);
                        // After stopping, the state is read once more and then overwritten with
                        // Aborted, so a timeout or abort always reports Aborted.
                        state = JBertAutoAlignStateE.Aborted;
                        break;
                    }
                    state = GetAlignState(alignType);
                }
                Thread.Sleep(100);
                // The counters are reset after alignment, so later error counts do not include
                // errors that arose while sampling moved.
                ResetErrorCounter();
                VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Align end");
                return state;
            }
            catch (Exception e)
            {
                // Any exception is logged with its text and reported as Failed instead of being
                // rethrown.
                VFLog2.Instance.Log(VFLogSeverityTypeE.Info, "Align failed with exception: " + e.ToString());
                return JBertAutoAlignStateE.Failed;
            }
        }
        /// <inheritdoc/>	 
        public int CreateEyeDiagramMeasurementHandle()
        {
            // M8xxx - not implemented at this time
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public JBertAutoAlignStateE GetAlignState(AlignType alignType)
        {
            if (!Connected)
            {
                // Offline instances report OK at once.
                return JBertAutoAlignStateE.OK;
            }

            Thread.Sleep(50); // Wait beforer checking IsAlignmentInProgerss(), so that any start of alignment has a chance to be set. Some aligns are quite fast, so this loop may be executed so, that no align has happened since last check.

            // M8xxx
            if (m_DataIn1.IsAlignmentInProgress())
            {
                return JBertAutoAlignStateE.Running;
            }
            // The M8000 reports the alignment as finished too early.
            Thread.Sleep(300);

            // The symbol error ratio is preferred when the instrument returns one; otherwise the
            // bit error ratio is used. The chosen value is compared with 0.2.
            var erForMeasurement = m_DataIn1.GetInstantaneousErrorRatios();
            double errorRatio = 0;

            if (erForMeasurement.SymbolErrorRatio != null)
            {
                errorRatio = (double)erForMeasurement.SymbolErrorRatio;
            }
            else
            {
                errorRatio = erForMeasurement.BitErrorRatio;
            }

            if (errorRatio < m_BerThresholdForStatusEval)
            {
                return JBertAutoAlignStateE.OK;
            }
            else
            {
                return JBertAutoAlignStateE.Failed;
            }
        }

        /// <inheritdoc/>	 
        public bool IsDeEmphasisInverted()
        {
            // M8xxx - not used anymore
            throw new NotImplementedException();
        }

        /// <inheritdoc/>	
        public bool IsDeEmphasisInverted(JBertDeemphasisOutputE output)
        {
            // Returns true for every output, without asking the instrument.
            bool returnValue = true;
            return returnValue;
        }

        /// <inheritdoc/>	
        public void SetDeEmphasis2Value(double value)
        {
            SetDeEmphasis2Value(value, m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public void SetDeEmphasis2Value(double value, JBertDeemphasisOutputE output)
        {
            // M8xxx
            if (output == JBertDeemphasisOutputE.Output1)
            {
                // The value is sent negated on post-cursor 2; Output1 selects the first data
                // output and any other value the second.
                m_DataOut1.SetDeEmphasisPostCursor(m_PostCursor2, -(value));
            }
            else
            {
                m_DataOut2.SetDeEmphasisPostCursor(m_PostCursor2, -(value));
            }
        }

        /// <inheritdoc/>	
        public void SetPreShootValue(double value)
        {
            SetPreShootValue(value, m_DefaultDeEmphasisChannel);
        }

        /// <inheritdoc/>	
        public void SetPreShootValue(double value, JBertDeemphasisOutputE output)
        {
            // M8xxx
            if (output == JBertDeemphasisOutputE.Output1)
            {
                // The preshoot value is sent unchanged on pre-cursor 1; Output1 selects the first
                // data output and any other value the second.
                m_DataOut1.SetDeEmphasisPreCursor(m_PreCursor1, value);
            }
            else
            {
                m_DataOut2.SetDeEmphasisPreCursor(m_PreCursor1, value);
            }
        }

        /// <inheritdoc/>	
        public void StartAlign(AlignType alignType)
        {
            // M8xxx
            switch (alignType)
            {
                // Time and Voltage start those alignments; any other type starts a full alignment.
                case AlignType.Time:
                    m_DataIn1.StartAlign(M8000AlignTypeE.Time);
                    break;
                case AlignType.Voltage:
                    m_DataIn1.StartAlign(M8000AlignTypeE.Voltage);
                    break;
                default:
                    m_DataIn1.StartAlign(M8000AlignTypeE.Full);
                    break;
            }
        }

        /// <inheritdoc/>	
        public void StopAlign(AlignType alignType)
        {
            // M8xxx
            m_DataIn1.StopAlign();
        }

        /// <inheritdoc/>	
        public void SetGeneratorSequence(string sequence, bool useTwoChannels = false)
        {
            // M8xxx
            List<VFAgM8000Channel> dataChannelList = new List<VFAgM8000Channel> { m_DataOut1 };
            // Data output 1 always receives the sequence; data output 2 is added only when asked
            // for.
            if (useTwoChannels)
            {
                dataChannelList.Add(m_DataOut2);
            }
            SetSequence(m_DataOutSequenceName, sequence, dataChannelList);
        }

        private void UpdateInterference()
        {
            // The first data output is always rebuilt; the second only in Interference aux mode
            // with its option installed.
            UpdateInterference(m_DataOut1);

            if (m_Channel2DataOutMode == JBertAuxDataModeE.Interference)
            {
                if (IsOptionInstalled(M8000OptionE.SecondGeneratorChannel))
                {
                    UpdateInterference(m_DataOut2);
                }
            }
        }

        private void UpdateInterference(VFAgM8000DataOutChannel channel)
        {
            // CMI drives the common-mode path and any other mode the differential path. The
            // frequency source and voltage go to the active path, its partner's amplitude is
            // zeroed, and the active path is switched on only when both enable flags are set.
            // Otherwise only the active path is switched off.
            if (m_InterferenceMode == InterferenceModeE.CMI)
            {
                channel.SetOutputCommonModeInterferenceFrequencySource(m_InterferenceFrequencySource);
                channel.SetOutputDifferentialModeInterferenceAmplitude(0);
                channel.SetOutputCommonModeInterferenceAmplitude(m_InterferenceVoltage);
                if (m_SinInterferenceState && m_InterferenceState)
                {
                    channel.SetOutputDifferentialModeInterferenceState(false);
                    channel.SetOutputCommonModeInterferenceState(true);
                }
                else
                {
                    channel.SetOutputCommonModeInterferenceState(false);
                }
            }
            else
            {
                channel.SetOutputDifferentialModeInterferenceFrequencySource(m_InterferenceFrequencySource);
                channel.SetOutputCommonModeInterferenceAmplitude(0);
                channel.SetOutputDifferentialModeInterferenceAmplitude(m_InterferenceVoltage);
                if (m_SinInterferenceState && m_InterferenceState)
                {
                    channel.SetOutputCommonModeInterferenceState(false);
                    channel.SetOutputDifferentialModeInterferenceState(true);
                }
                else
                {
                    channel.SetOutputDifferentialModeInterferenceState(false);
                }
            }
        }

        /// <summary>
        /// Gets the jitter values inside of unit interval related to the jitter values in seconds
        /// </summary>
        /// <param name="jitterValueSeconds">The jitter value in seconds</param>
        /// <returns>The jitter value in unit interval</returns>
        private double GetJitterValueInUI(double jitterValueSeconds)
        {
            // Multiplies seconds by the current data rate; 5e-11 at 8e9 gives 0.4 UI.
            double bitrate = m_ClkGen.GetSystemDataRate();
            double UI = jitterValueSeconds * bitrate;
            return UI;
        }

        /// <summary>
        /// Gets the jitter values inside of seconds related to the jitter values in unit interval 
        /// </summary>
        /// <param name="jitterValueUI">The jitter value in unit interval</param>
        /// <returns>The jitter value in seconds</returns>
        private double GetJitterValueInSeconds(double jitterValueUI)
        {
            // Inverse of GetJitterValueInUI; 0.4 UI at 8e9 gives 5e-11.
            double bitrate = m_ClkGen.GetSystemDataRate();
            double seconds = jitterValueUI / bitrate;
            return seconds;
        }

        #endregion Private Functions
    }
}
