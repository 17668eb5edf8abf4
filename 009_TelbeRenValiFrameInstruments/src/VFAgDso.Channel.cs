using System;
using System.Globalization;
using System.IO;
using System.Timers;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class VFAgDso : VFVisaInstrument,
        IVFRealTimeOscilloscope,
        IVFOscilloscope,
        IVFInstrument,
        IVFTimeBase,
        IVFTrigger,
        IVFScopeWaveForm,
        IVFHistogram,
        IVFMaskTest,
        IVFMarker,
        IVFMeasurement,
        IVFEzjitPlus,
        IVFPatternSearch,
        IVFEqualizer
    {
        /// <summary>
        /// A single lock object shared across all instances, for serialising connection set-up.
        /// </summary>
        public static readonly object m_ConnectLocker = new object();

        /// <summary>
        /// This structure contains a set of scope acquisition setting as requested by some impedance-measurement modules
        /// The main objective is to widen the dynamic range and let the scope configure itself to the optimal settings
        /// </summary>
        public struct PreferredScopeAcquireSettings
        {
            public double bandwidth; // [Hz] 
            public double noOfSamples;
            public double sampleRate;
        }

        #region Offset and ranges

        /// <summary>
        /// Sets the vertical offset
        /// </summary>
        protected void SetOffset(ScopeSourceE scopeSource, double offset)
        {
            if (scopeSource >= ScopeSourceE.CHANnel1 && scopeSource <= ScopeSourceE.CHANnel4)
            {
                // A differential channel takes the display offset instead of the plain offset;
                // this costs one extra query per call, and GetChannel is looked up again for each
                // cast.
                if (((IVFScopeInputChannel)GetChannel((int)scopeSource)).GetDifferential())
                    ((IVFScopeInputChannel)GetChannel((int)scopeSource)).SetDisplayOffset(offset);
                else
                    ((IVFScopeInputChannel)GetChannel((int)scopeSource)).SetOffset(offset);
            }
            else if (scopeSource >= ScopeSourceE.FUNCtion1 && scopeSource <= ScopeSourceE.FUNCtion4)
                ((IVFScopeInputChannel)GetFunction((int)scopeSource - (int)ScopeSourceE.FUNCtion1 + 1)).SetOffset(offset);
            else if (scopeSource == ScopeSourceE.CtleVirtualChan)
                SetEqualCtleVerticalOffset(offset);
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the vertical range per division
        /// </summary>
        protected double GetScale(ScopeSourceE scopeSource)
        {
            if (scopeSource >= ScopeSourceE.CHANnel1 && scopeSource <= ScopeSourceE.CHANnel4)
            {
                if (((IVFScopeInputChannel)GetChannel((int)scopeSource)).GetDifferential())
                    return ((IVFScopeInputChannel)GetChannel((int)scopeSource)).GetDisplayScale();
                else
                    return ((IVFScopeInputChannel)GetChannel((int)scopeSource)).GetScale();
            }
            else if (scopeSource >= ScopeSourceE.FUNCtion1 && scopeSource <= ScopeSourceE.FUNCtion4)
                return ((IVFScopeInputChannel)GetFunction((int)scopeSource - (int)ScopeSourceE.FUNCtion1 + 1)).GetScale();
            else if (scopeSource == ScopeSourceE.CtleVirtualChan)
                return GetEqualCtleVerticalRange() / 8;

            // Any source outside channels 1 to 4, functions 1 to 4 and the CTLE virtual channel
            // ends here.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the vertical offset
        /// </summary>
        public double GetOffset(ScopeSourceE scopeSource)
        {
            if (scopeSource >= ScopeSourceE.CHANnel1 && scopeSource <= ScopeSourceE.CHANnel4)
            {
                // Unlike SetOffset and GetScale, the display offset is read only on a 90k scope;
                // on other models a differential channel still reports its plain offset, so set
                // and get can address different values.
                if (Is90kScope && ((IVFScopeInputChannel)GetChannel((int)scopeSource)).GetDifferential())
                    return ((IVFScopeInputChannel)GetChannel((int)scopeSource)).GetDisplayOffset();
                else
                    return ((IVFScopeInputChannel)GetChannel((int)scopeSource)).GetOffset();
            }
            else if (scopeSource >= ScopeSourceE.FUNCtion1 && scopeSource <= ScopeSourceE.FUNCtion4)
                return ((IVFScopeInputChannel)GetFunction((int)scopeSource - (int)ScopeSourceE.FUNCtion1 + 1)).GetOffset();
            else if (scopeSource == ScopeSourceE.CtleVirtualChan)
                return GetEqualCtleVerticalOffset();

            throw new NotImplementedException();
        }

        private bool IsSourceDifferentialChannel(ScopeSourceE source)
        {
            string srcStr = source.ToString();
            // The model check runs before any instrument query, so on other series this returns
            // false without touching the bus.
            if (!Is90kScope)
                // only 90 k has differential probes
                return false;
            if (srcStr.Contains("CHANnel"))
            {
                // Strips the enum name prefix to get the channel number, so this relies on channel
                // members being named exactly "CHANnel<n>"; a name with any other suffix makes
                // int.Parse throw FormatException.
                int chanNbr = int.Parse("" + srcStr.Replace("CHANnel", ""));
                return ((IVFScopeInputChannel)GetChannel(chanNbr)).GetDifferential();
            }
            return false;
        }
        #endregion
        #region File handling

        internal void CreateDirectory(string dirName)
        {
            // Directory and file names are passed inside quotes, so a name containing a quote
            // would split the command.
            SendCommand($":DISK:MDIRectory \"{dirName}\"");
        }

        internal void DeleteFile(string fileName)
        {
            SendCommand($":DISK:DELete \"{fileName}\"");
        }

        internal string ListDirectory(string dirName)
        {
            return QueryString($":DISK:DIRectory? \"{dirName}\"");
        }

        public void SaveScreen(string fileName)
        {
            SendCommand($":DISK:SAVE:IMAGE \"{fileName}\"");
        }

        #endregion
    }

    /// <summary>
    /// This class provides methods for accessing and controlling an agilent osciloscope channel.
    /// </summary>
    public class VFAgDsoChannel : VFVisaInstrumentChannel, IVFAgDsoChannel, IVFInstrument, IVFScopeInputChannel, IVFDeEmbedding
    {
        private VFAgDso m_Parent;
        /// <summary>
        /// The prefix is built once in the constructor, so an object never switches between channel
        /// and function form.
        /// </summary>
        private string m_Chan; //!< Channel string to SCPI interface, ":CHANnel<x>" or ":FUNCtion<x>"


        internal VFAgDsoChannel(VFAgDso parent, int channel, bool isFunction)
            : base(parent, channel)
        {
            m_Parent = parent;
            // The isFunction flag picks the SCPI prefix, and every command below, apart from the
            // probe ID, head and de-embedding ones, relies on it.
            if (isFunction)
                m_Chan = ":FUNC" + Channel;
            else
                m_Chan = ":CHAN" + Channel;
        }

        #region Displaying the Channel

        /// <summary>
        /// Gets the vertical offset for the channel.
        /// </summary>
        public double GetOffset()
        {
            return QueryDouble("Offset", m_Chan + ":OFFS?");
        }


        /// <summary>
        /// Sets the vertical offset for the channel.
        /// </summary>
        public void SetOffset(double offset)
        {
            //
            // Send the channel vertical offset message
            //
            SendCommand(m_Chan + ":OFFS " + offset.ToString(CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Gets the vertical skew for the channel.
        /// </summary>
        public double GetSkew()
        {
            return QueryDouble("Skew", m_Chan + ":PROB:SKEW?");
        }


        /// <summary>
        /// Sets the vertical skew for the channel.
        /// </summary>
        public void SetSkew(double skew)
        {
            //
            // Send the channel skew message
            //
            SendCommand(m_Chan + ":PROB:SKEW " + skew.ToString(CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Gets the channel full scale vertical range. The range is farmed out onto an
        /// optimum combination of attenuator and programmable gain amplifier.
        /// </summary>
        public double GetRange()
        {
            return QueryDouble("Range", m_Chan + ":RANG?");
        }


        /// <summary>
        /// Sets the channel full scale vertical range. The range is farmed out onto an
        /// optimum combination of attenuator and programmable gain amplifier.
        /// </summary>
        public void SetRange(double range)
        {
            //
            // Send the channel range message
            //
            SendCommand(m_Chan + ":RANG " + range.ToString(CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Returns the vertical scale of the channel. This is based on the range selected.
        /// All channels with the same range will have the same scale.
        /// </summary>
        public double GetScale()
        {
            return QueryDouble("Scale", m_Chan + ":SCAL?");
        }


        /// <summary>
        /// Sets the vertical scale of the channel. This is based on the range selected.
        /// All channels with the same range will have the same scale.
        /// </summary>
        public void SetScale(double scale)
        {
            // Function sources are set through their full range rather than their scale, using the
            // same 8 divisions, e.g. a scale of 0.05 sends a range of 0.4.
            if (m_Chan.StartsWith(":FUNC"))
                //
            // Send the channel scale message
            //
                SendCommand(m_Chan + ":RANG " + (scale * 8).ToString(CultureInfo.InvariantCulture));
            else
                SendCommand(m_Chan + ":SCAL " + scale.ToString(CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Gets whether the channel is enabled or disabled for display.
        /// Channels can only be turned on and off. If a single
        /// channel is either on or off, then all channels in the group will take
        /// the same waveform display state.
        /// </summary>
        /// <returns> TRUE if channel is enabled; else false</returns>
        public bool GetDisplay()
        {
            return QueryBool("Display", m_Chan + ":DISP?");
        }



        /// <summary>
        /// Sets whether the channel is enabled or disabled for display.
        /// Channels can only be turned on and off. If a single
        /// channel is either on or off, then all channels in the group will take
        /// the same waveform display state.
        /// </summary>
        /// <param name="display">
        /// TRUE: Sets the waveforms for the group to be displayed.
        /// FALSE: Sets the waveforms for the group to not be displayed.
        /// </param>
        public void SetDisplay(bool display)
        {
            if (display)
                SendCommand(m_Chan + ":DISP 1");     // Set the channel to be enabled
            else
                SendCommand(m_Chan + ":DISP 0");     // Set the channel to be disabled
        }


        /// <summary>
        /// Gets the calculated offset of the display range
        /// </summary>
        public double GetDisplayOffset()
        {
            return QueryDouble("Display Offset", m_Chan + ":DISP:OFFS?");
        }

        /// <summary>
        /// Sets the vertical display offset for the channel.
        /// </summary>
        public void SetDisplayOffset(double offset)
        {
            SendCommand(m_Chan + ":DISP:OFFS " + offset.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the calculated display range of a differential channel
        /// </summary>
        public double GetDisplayRange()
        {
            return QueryDouble("Display Range", m_Chan + ":DISP:RANG?");
        }

        /// <summary>
        /// Sets the channel full scale vertical display range of a differential channel
        /// </summary>
        public void SetDisplayRange(double range)
        {
            SendCommand(m_Chan + ":DISP:RANG " + range.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns the vertical display scale of a differential channel.
        /// </summary>
        public double GetDisplayScale()
        {
            return QueryDouble("Display Scale", m_Chan + ":DISP:SCAL?");
        }


        /// <summary>
        /// Sets the vertical scale of the channel. This is based on the range selected.
        /// All channels with the same range will have the same scale.
        /// </summary>
        public void SetDisplayScale(double scale)
        {
            SendCommand(m_Chan + ":DISP:SCAL " + scale.ToString(CultureInfo.InvariantCulture));
        }


        public void SetDifferential(bool differential)
        {
            if (differential)
                SendCommand(m_Chan + ":DIFF ON");
            else
                SendCommand(m_Chan + ":DIFF OFF");
        }

        public bool GetDifferential()
        {
            return QueryBool("Differential Channel", m_Chan + ":DIFF?");
        }

        public void SetDisplayAuto(bool auto)
        {
            if (auto)
                SendCommand(m_Chan + ":DISP:AUTO ON");
            else
                SendCommand(m_Chan + ":DISP:AUTO OFF");
        }

        public bool GetDisplayAuto()
        {
            return QueryBool("Display Auto", m_Chan + ":DISP:AUTO?");
        }

        #endregion

        #region Probe functions

        public bool CheckReadyState()
        {
            // No readiness check is made; the channel always reports ready.
            return true;
        }

        public void DisableExternalScaling()
        {
            SendCommand(m_Chan + ":PROB:EXT OFF");
        }

        public void SetExternalScaling(double gain, bool gainRatio, double offset, string unit)
        {
            if (gainRatio)
            {
                // The trailing token tells the instrument whether the gain is given as a ratio or
                // in decibels.
                SendCommand(m_Chan + ":PROB:EXT:GAIN " + gain.ToString(CultureInfo.InvariantCulture) + ", RATIO");
            }
            else
            {
                SendCommand(m_Chan + ":PROB:EXT:GAIN " + gain.ToString(CultureInfo.InvariantCulture) + ", DEC");
            }
            // Gain, offset and unit are all sent before scaling is switched on, so the instrument
            // never applies scaling with part of the new settings.
            SendCommand(m_Chan + ":PROB:EXT:OFFS " + offset.ToString(CultureInfo.InvariantCulture));
            SendCommand(m_Chan + ":PROB:EXT:UNIT " + unit);
            SendCommand(m_Chan + ":PROB:EXT ON");
        }

        /// <summary>
        /// Sets the signal type, DIFF or SINGLE, for a channel
        /// </summary>
        /// <param name="differential"> True => differential, false => single </param>
        public void SetSignalTypeDifferential(bool differential)
        {
            if (differential)
                SendCommand(m_Chan + ":PROBe:STYPe DIFF");
            else
                SendCommand(m_Chan + ":PROBe:STYPe SING");
        }

        /// <summary>
        /// Return true if the channel is selected to use differential signals
        /// </summary>
        /// <returns> True if the signal type is differential </returns>
        public bool GetSignalTypeDifferential()
        {
            string res = QueryString(m_Chan + ":PROBe:STYPe?");
            // A case-insensitive substring match, so any reply containing "diff" counts as
            // differential and anything else counts as single-ended.
            return res.ToLower().Contains("diff");
        }

        public VFDsoProbeAmplifierE GetProbeAmplifierType()
        {
            // Always queries the channel form, even when this object wraps a function, because the
            // probe ID belongs to a physical input.
            string st = QueryString(":CHAN" + Channel + ":PROBE:ID?");
            switch (st)
            {
                case "1131A": return VFDsoProbeAmplifierE._1131A;
                case "1132A": return VFDsoProbeAmplifierE._1132A;
                case "1134A": return VFDsoProbeAmplifierE._1134A;
                case "1152A": return VFDsoProbeAmplifierE._1152A;
                case "1154A": return VFDsoProbeAmplifierE._1154A;
                case "1156A": return VFDsoProbeAmplifierE._1156A;
                case "1157A": return VFDsoProbeAmplifierE._1157A;
                case "1158A": return VFDsoProbeAmplifierE._1158A;
                case "1159A": return VFDsoProbeAmplifierE._1159A;
                case "1163A": return VFDsoProbeAmplifierE._1163A;
                case "1168A": return VFDsoProbeAmplifierE._1168A;
                case "1169A": return VFDsoProbeAmplifierE._1169A;
                case "AutoProbe": return VFDsoProbeAmplifierE.AutoProbe;
                case "E2621A": return VFDsoProbeAmplifierE.E2621A;
                case "E2622A": return VFDsoProbeAmplifierE.E2622A;
                case "E2695A": return VFDsoProbeAmplifierE.E2695A;
                case "E2697A": return VFDsoProbeAmplifierE.E2697A;
                case "N5380A": return VFDsoProbeAmplifierE.N5380A;
                case "N5381A": return VFDsoProbeAmplifierE.N5381A;
                case "N5382A": return VFDsoProbeAmplifierE.N5382A;
                case "N2800A": return VFDsoProbeAmplifierE.N2800A;
                case "N2801A": return VFDsoProbeAmplifierE.N2801A;
                case "N2802A": return VFDsoProbeAmplifierE.N2802A;
                case "N2803A": return VFDsoProbeAmplifierE.N2803A;
                case "No Probe": return VFDsoProbeAmplifierE.No_Probe;
                case "Unknown": return VFDsoProbeAmplifierE.Unknown;
                case "User Defined Probe": return VFDsoProbeAmplifierE.User_Defined_Probe;
                // Any ID not listed, including an empty reply or one with surrounding whitespace,
                // maps to Unknown rather than throwing.
                default: return VFDsoProbeAmplifierE.Unknown;
            }
        }


        public string GetProbeHeadType()
        {
            string st = QueryString(":CHAN" + Channel + ":PROB:HEAD:SEL? MOD");
            return st;
        }


        /// <summary>
        /// Sets the probe head termination
        /// </summary>
        public void SetProbeHeadTermination(VFDsoProbeHeadTerminationE terminationType, double voltageForInternalTermination)
        {
            // Only internal termination carries a voltage argument; the enum name is sent as the
            // SCPI token, so its member names must match the instrument's keywords.
            if (terminationType == VFDsoProbeHeadTerminationE.INT)
                SendCommand(m_Chan + ":PROBe:HEAD:VTERm " + terminationType + "," + voltageForInternalTermination.ToString(CultureInfo.InvariantCulture));
            else
                SendCommand(m_Chan + ":PROBe:HEAD:VTERm " + terminationType);
        }

        #endregion

        #region De-embedding

        /// <summary>
        /// The de-embedding commands always address ":CHAN", so they act on a physical channel even
        /// when m_Chan names a function.
        /// </summary>
        [InstrumentOption("N5465A InfiniiSim")]
        public void DeEmbApplyTransferFunction(string transferFunction)
        {
            // The transfer function name is wrapped in quotes as SCPI requires; a name that itself
            // contains a quote would break the command.
            SendCommand(":CHAN" + Channel + ":ISIM:APPLy \"" + transferFunction + "\"");
        }

        [InstrumentOption("N5465A InfiniiSim")]
        public string DeEmbGetTransferFunction()
        {
            return QueryString(":CHAN" + Channel + ":ISIM:APPLy?");
        }

        [InstrumentOption("N5465A InfiniiSim")]
        public void DeEmbSetBandwidthLimit(double bandwidth)
        {
            SendCommand(":CHAN" + Channel + ":ISIM:BANDwidth " + bandwidth.ToString(CultureInfo.InvariantCulture));
        }

        [InstrumentOption("N5465A InfiniiSim")]
        public void DeEmbSetBandwithLimitState(bool state)
        {
            SendCommand(":CHAN" + Channel + ":ISIM:BWLimit " + (state ? "ON" : "OFF"));
        }

        [InstrumentOption("N5465A InfiniiSim")]
        public void DeEmbConvolve(string sParameterFile)
        {
            SendCommand(":CHAN" + Channel + ":ISIM:CONVolve  \"" + sParameterFile + "\"");
        }

        [InstrumentOption("N5465A InfiniiSim")]
        public void DeEmbDeConvolve(string sParameterFile)
        {
            SendCommand(":CHAN" + Channel + ":ISIM:DEConvolve  \"" + sParameterFile + "\"");
        }

        [InstrumentOption("N5465A InfiniiSim")]
        public void DeEmbSetDelayState(bool state)
        {
            SendCommand(":CHAN" + Channel + ":ISIM:DELay " + (state ? "ON" : "OFF"));
        }

        [InstrumentOption("N5465A InfiniiSim")]
        public void DeEmbSetState(VFDeEmbeddingStateE state)
        {
            // A state outside the three handled cases leaves this empty, and the command is then
            // sent with no argument.
            string stateStr = "";
            switch (state)
            {
                case VFDeEmbeddingStateE.Off:
                    stateStr = "OFF";
                    break;
                case VFDeEmbeddingStateE.Port2:
                    stateStr = "PORT2";
                    break;
                case VFDeEmbeddingStateE.Port4:
                    stateStr = "PORT4";
                    break;
            }
            SendCommand(":CHAN" + Channel + ":ISIM:STATe " + stateStr);
        }

        #endregion
    }

    public enum AcquisitionStateE
    {
        ARM,
        TRIG,
        ATRIG,
        ADONE
    }
    public enum VFDsoSeriesE
    {
        _9000_Series,
        _90000_Series,
        _80000_Series,
        _50000_Series,
        unknown,
        _V_Series,
        _Q90000_Series,
        _X90000_Series,
        _Z_Series,
    }
}
