/*
 * Drives one data input channel of the parent instrument through SCPI-style text commands. Setters
 * format a command with the channel identifier and send it, while getters query the instrument or
 * return fixed defaults when not connected. Bit, symbol and frame figures are read as cumulative
 * counters from one comma-separated response and turned into counts since a stored baseline, which
 * the reset, the data-received check and alignment all overwrite. Alignment starts an instrument
 * operation, polls the status byte and event status register until it ends, times out or is
 * aborted, then judges success from the instantaneous error ratio. Capture runs a named capture
 * plugin instance and reads the saved data back as a string of '0' and '1' characters.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Instruments
    {
    public class VFAgM8000DataInChannel : VFAgM8000InChannel, IVFCapture
        {
        /// <summary>
        /// Snapshot of the cumulative counters parsed from one counter query. Counted1s and
        /// Counted0s start at 1, so a snapshot from a disconnected channel has CountedBits of 2
        /// rather than 0.
        /// </summary>
        public class Counters
            {
            public double Counted1s = 1.0;
            public double Counted0s = 1.0;
            public double CountedBits { get { return this.Counted1s + this.Counted0s; } }
            public double Erroneous1s = 0.0;
            public double Erroneous0s = 0.0;
            public double ErroneousBits { get { return this.Erroneous1s + this.Erroneous0s; } }
            public double TimeStamp = 0.0;
            /// <summary>
            /// The nullable fields stay null unless the response carried the symbol layout or the
            /// block layout; Frames, ErroredFrames and FillerSymbols are filled by either layout.
            /// </summary>
            public double? ComparedSymbols = null;
            public double? ErroredSymbols = null;
            public double? IllegalSymbols = null;
            public double? WrongDisparity = null;
            public double? FillerSymbols = null;
            public double? ReceivedSymbols = null;
            public double? Frames = null;
            public double? ErroredFrames = null;
            public double? Blocks = null;
            public double? ErroredBlocks = null;
            public double? IllegalSyncHeaders = null;
            public double? ModifiedFillerSymbols = null;
            }
        /// <summary>
        /// Ratios from one instantaneous error ratio query; a disconnected channel gets these
        /// defaults, including a bit error ratio of 0.5.
        /// </summary>
        public class ErrorRatios
            {
            public double TimeStamp = 0.0;
            public double BitErrorRatio = 0.5;
            public double? SymbolErrorRatio = null;
            public double? IllegalSymbolRatio = null;
            public double? DisparityErrorRatio = null;
            public double? FillerSymbolRatio = null;
            public double? FrameErrorRatio = null;
            public double? BlockErrorRatio = null;
            }

        /// <summary>
        /// Exclusive upper bound on the error ratio for GetAlignState to report success: 0.19
        /// passes, 0.2 fails.
        /// </summary>
        private const double m_BerThresholdForStatusEval = 0.2;
        /// <summary>
        /// Baseline for the SinceLastReset methods; null until the first reset, and overwritten by
        /// ResetErrorCounter, IsDataReceived and AutoAlign.
        /// </summary>
        private Counters m_StartCounters;
        /// <summary>
        /// Name of the capture plugin instance; SetCaptureMode creates it if it is absent, and
        /// Capture addresses every plugin command to it.
        /// </summary>
        private const string CaptureIdentifier = "Pattern Capture 1";

        public VFAgM8000DataInChannel(VFAgM8000 parent, string identifier, bool isGroup = false)
          : base(parent, identifier, isGroup)
            {
            }

        public void SetInputSamplingEdgeDelay(double delay)
            {
            // Invariant culture keeps '.' as the decimal separator in the command text whatever
            // the local culture is.
            SendCommand(string.Format(CultureInfo.InvariantCulture, ":INP:DEL '{0}',{1}", Identifier, delay));
            }

        public void SetInputPolarity(M8000PolarityE polarity)
            {
            // The enum value is formatted by its member name, so the command carries that name as
            // its argument.
            SendCommand(string.Format(":INP:POL '{0}',{1}", Identifier, polarity));
            }

        public void SetInputSensitivity(M8000SensitivityE sensitivity)
            {
            SendCommand(string.Format(":INP:SENS '{0}',{1}", Identifier, sensitivity));

            }
        public void SetInputCoupling(M8000CouplingE coupling)
            {
            SendCommand(string.Format(":INP:COUP '{0}',{1}", Identifier, coupling));
            }

        public void SetInputCompareMode(M8000InputCompareModeE compareMode)
            {
            SendCommand(string.Format(":INP:CMOD '{0}',{1}", Identifier, compareMode));
            }

        public void SetInputCommonModeVoltage(double commonModeVoltage)
            {
            SendCommand(string.Format(CultureInfo.InvariantCulture, ":INP:CMV '{0}',{1}", Identifier, commonModeVoltage));
            }

        public void SetInputTerminationConfiguration(M8000TerminationModelE terminationConfig)
            {
            SendCommand(string.Format(":INP:TCON '{0}',{1}", Identifier, terminationConfig));
            }

        public void SetInputEqualization(M8000InputEqualizationE equ)
            {
            SendCommand(string.Format(":INP:EQU '{0}',{1}", Identifier, equ));
            }

        public double GetInputSamplingEdgeDelay()
            {
            // Without a connection no query is sent and the delay reads as 0.0.
            if (!this.Connected)
                {
                return 0.0;
                }

            return QueryDouble("Input Delay", string.Format(":INP:DEL? '{0}'", Identifier));
            }

        /// <summary>
        /// Moves the baseline to a fresh snapshot, waits 500 ms and reports whether any bits were
        /// counted since then. The baseline stays moved afterwards, so later SinceLastReset calls
        /// count from this point.
        /// </summary>
        public bool IsDataReceived()
            {
            ResetErrorCounter();
            System.Threading.Thread.Sleep(500);
            double errorBits;
            double recievedBits;
            GetErrorCountersSinceLastReset(out recievedBits, out errorBits);
            // The result is false only when the computed count is exactly zero.
            if( recievedBits == 0)
                {
                return false;
                }
            else
                {
                return true;
                }
            }

        public void ResetErrorCounter()
            {
            // When disconnected the snapshot is the default one, with 2 counted bits and no
            // errors.
            m_StartCounters = GetBerCounters();
            }

        /// <summary>
        /// Returns the bits and errored bits counted since the baseline. When the instrument's
        /// timestamp implies many more bits than were counted, both results are replaced by a
        /// conservative estimate with a 50 % error rate.
        /// </summary>
        public void GetErrorCountersSinceLastReset(out double receivedBits, out double errorBits)
            {
            if (Connected)
                {
                Counters now = GetBerCounters();

                // With no baseline yet, one is read right after 'now', so the first call measures
                // against a second snapshot taken a moment later.
                if(null == m_StartCounters)     // fetch data if nessecary
                    {
                    // Analyzer was freshly started, so take everything as start data
                    this.ResetErrorCounter();      
                    }
                receivedBits = now.CountedBits - m_StartCounters.CountedBits;
                errorBits = now.ErroneousBits - m_StartCounters.ErroneousBits;

                double timestampDelta = now.TimeStamp - m_StartCounters.TimeStamp;
                double bitrateOper = Parent.GetFrequency();
                // Converts the elapsed timestamp into an expected bit count, using the parent's
                // frequency as bits per second: 0.5 s at 10e9 gives 5e9 bits.
                double timestampEstim = Math.Round(timestampDelta * bitrateOper, MidpointRounding.AwayFromZero);

                // Example: 5e9 expected against 1e9 counted exceeds 1.2e9, so the results become
                // 5e9 received and 2.5e9 errored, an error ratio of 0.5.
                if (timestampEstim > receivedBits * 1.2)
                    {
                    // Startup phase, timestamp much higher than number of received bits, maybe no data yet -> conservative assumption
                    receivedBits = timestampEstim;
                    errorBits = receivedBits / 2;
                    }
                }
            else
                {
                    // not connected, nothing received yet
                    receivedBits = 1e12;
                    errorBits = 0.0;       
                }
            }

        /// <summary>
        /// Same baseline, estimate and disconnected rules as the bit counters, but for compared and
        /// errored symbols. It needs the symbol layout in both snapshots; otherwise reading .Value
        /// on a null field throws InvalidOperationException.
        /// </summary>
        public void GetSymbolCountersSinceLastReset(out double receivedCounter, out double errorCounter)
        {
            if (Connected)
                {
                Counters now = GetBerCounters();

                if(null == m_StartCounters)     // fetch data if nessecary
                    {
                    ResetErrorCounter();        // Analyzer was freshly started, so take everything as start data
                    }

                receivedCounter = now.ComparedSymbols.Value - m_StartCounters.ComparedSymbols.Value;
                errorCounter = now.ErroredSymbols.Value - m_StartCounters.ErroredSymbols.Value;

                double diffCountedBits = now.CountedBits - m_StartCounters.CountedBits;
                double diffTime = now.TimeStamp - m_StartCounters.TimeStamp;
                double bitrateOper = Parent.GetFrequency();

                // Elapsed time expressed in bits, rounded half away from zero, compared against
                // the bits actually counted since the baseline.
                double timeDiffInBits = Math.Round(diffTime * bitrateOper, MidpointRounding.AwayFromZero);

                if ( timeDiffInBits > diffCountedBits * 1.2)
                    {
                    // Startup phase, timestamp much higher than number of received bits, maybe no data yet -> conservative assumption
                    // so compute received symbols, symbol error assume 50%
                    // use rest of respective approach
                    double symbolratio = 1.0;
                    if(now.ComparedSymbols.Value != 0)
                        {
                        // Symbols per counted bit come from the cumulative totals, not the deltas.
                        // Example: 1e9 symbols over 1e10 bits gives 0.1, and 5e9 bits of elapsed
                        // time give 5e8 received and 2.5e8 errored symbols.
                        symbolratio = now.ComparedSymbols.Value / now.CountedBits;
                        }
                    receivedCounter = symbolratio * timeDiffInBits;
                    errorCounter = receivedCounter / 2;
                    }
                }
            else
                {
                // not connected, nothing received yet
                receivedCounter = 1e12;
                errorCounter = 0.0;       
                }
            }


        /// <summary>
        /// Frame counterpart of the symbol method. Frames are filled by both response layouts, but
        /// a response with six or fewer fields leaves them null and .Value throws.
        /// </summary>
        public void GetFrameCountersSinceLastReset(out double receivedCounter, out double errorCounter)
            {
            if (Connected)
                {
                Counters now = GetBerCounters();

                if(null == m_StartCounters)     // fetch data if nessecary
                    {
                    ResetErrorCounter();        // Analyzer was freshly started, so take everything as start data
                    }

                receivedCounter = now.Frames.Value - m_StartCounters.Frames.Value;
                errorCounter = now.ErroredFrames.Value - m_StartCounters.ErroredFrames.Value;

                double diffCountedBits = now.CountedBits - m_StartCounters.CountedBits;
                double diffTime = now.TimeStamp - m_StartCounters.TimeStamp;
                double bitrateOper = Parent.GetFrequency();

                double timeDiffInBits = Math.Round(diffTime * bitrateOper, MidpointRounding.AwayFromZero);

                if ( timeDiffInBits > diffCountedBits * 1.2)
                    {
                    // Startup phase, timestamp much higher than number of received bits, maybe no data yet -> conservative assumption
                    // so compute received frames, frame error assume 50%
                    // use rest of respective approach
                    double ratio = 1.0;
                    if(now.Frames.Value != 0)
                        {
                        // Frames per counted bit from the cumulative totals; when no frames were
                        // counted, the ratio stays 1.0.
                        ratio = now.Frames.Value / now.CountedBits;
                        }
                    receivedCounter = ratio * timeDiffInBits;
                    errorCounter = receivedCounter / 2;
                    }
                }
            else
                {
                // not connected, nothing received yet
                receivedCounter = 1e12;
                errorCounter = 0.0;       
                }
            }

        /// <summary>
        /// Sends the counter query and parses the parenthesised, comma-separated reply; empty
        /// entries are dropped before indexing.
        /// </summary>
        public Counters GetBerCounters()
            {
            Counters retVal = new Counters();
            if (!Connected)
                return retVal;

            string s = QueryString(":FETC:BCO? '" + Identifier + "'");
            string erg = s.Trim(new char[] { '(', ')' });
            string[] counters = erg.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Field 0 is the timestamp and fields 2 to 5 are counted ones, counted zeros, errored
            // ones and errored zeros; field 1 is not read.
            retVal.TimeStamp = double.Parse(counters[0], CultureInfo.InvariantCulture);
            retVal.Counted1s = double.Parse(counters[2], CultureInfo.InvariantCulture);
            retVal.Counted0s = double.Parse(counters[3], CultureInfo.InvariantCulture);
            retVal.Erroneous1s = double.Parse(counters[4], CultureInfo.InvariantCulture);
            retVal.Erroneous0s = double.Parse(counters[5], CultureInfo.InvariantCulture);

            // Six or fewer fields leave all nullable counters null. Fourteen or more select the
            // symbol layout (fields 6 to 13); seven to thirteen select the block layout, which
            // reads fields 6 to 12.
            if (counters.Length > 6)
                {
                if(counters.Length > 13)
                    {
                    retVal.ComparedSymbols = double.Parse(counters[6], CultureInfo.InvariantCulture);
                    retVal.ErroredSymbols = double.Parse(counters[7], CultureInfo.InvariantCulture);
                    retVal.IllegalSymbols = double.Parse(counters[8], CultureInfo.InvariantCulture);
                    retVal.WrongDisparity = double.Parse(counters[9], CultureInfo.InvariantCulture);
                    retVal.FillerSymbols = double.Parse(counters[10], CultureInfo.InvariantCulture);
                    retVal.ReceivedSymbols = double.Parse(counters[11], CultureInfo.InvariantCulture);
                    retVal.Frames = double.Parse(counters[12], CultureInfo.InvariantCulture);
                    retVal.ErroredFrames = double.Parse(counters[13], CultureInfo.InvariantCulture);
                    }
                else
                    {
                    retVal.Blocks = double.Parse(counters[6], CultureInfo.InvariantCulture);
                    retVal.ErroredBlocks = double.Parse(counters[7], CultureInfo.InvariantCulture);
                    retVal.IllegalSyncHeaders = double.Parse(counters[8], CultureInfo.InvariantCulture);
                    retVal.FillerSymbols = double.Parse(counters[9], CultureInfo.InvariantCulture);
                    retVal.ModifiedFillerSymbols = double.Parse(counters[10], CultureInfo.InvariantCulture);
                    retVal.Frames = double.Parse(counters[11], CultureInfo.InvariantCulture);
                    retVal.ErroredFrames = double.Parse(counters[12], CultureInfo.InvariantCulture);
                    }
                }
            return retVal;
            }

        /// <summary>
        /// Flattens a snapshot into total and errored bit counts; when disconnected this yields 2
        /// and 0 from the defaults.
        /// </summary>
        public void GetBerCounters(out double bitCounter, out double errorCounter)
            {
            Counters count = this.GetBerCounters();
            bitCounter = count.Counted1s + count.Counted0s;
            errorCounter = count.Erroneous1s + count.Erroneous0s;
            }

        /// <summary>
        /// Parses the instantaneous ratio reply the same way: field 0 is the timestamp, field 2 the
        /// bit error ratio, and field 1 is not read.
        /// </summary>
        public ErrorRatios GetInstantaneousErrorRatios()
            {
            ErrorRatios retVal = new ErrorRatios();
            if (!Connected)
                return retVal;

            string s = QueryString(":FETC:IBER? '" + Identifier + "'");
            string erg = s.Trim(new char[] { '(', ')' });
            string[] counters = erg.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            retVal.TimeStamp = double.Parse(counters[0], CultureInfo.InvariantCulture);
            retVal.BitErrorRatio = double.Parse(counters[2], CultureInfo.InvariantCulture);

            // Eight or more fields select the symbol layout (fields 3 to 7); four to seven select
            // the block layout (fields 3 to 5); three or fewer leave the optional ratios null.
            if (counters.Length > 3)
                {
                if(counters.Length > 7)
                    {
                    retVal.SymbolErrorRatio = double.Parse(counters[3], CultureInfo.InvariantCulture);
                    retVal.IllegalSymbolRatio = double.Parse(counters[4], CultureInfo.InvariantCulture);
                    retVal.DisparityErrorRatio = double.Parse(counters[5], CultureInfo.InvariantCulture);
                    retVal.FillerSymbolRatio = double.Parse(counters[6], CultureInfo.InvariantCulture);
                    retVal.FrameErrorRatio = double.Parse(counters[7], CultureInfo.InvariantCulture);
                    }
                else
                    {
                    retVal.BlockErrorRatio = double.Parse(counters[3], CultureInfo.InvariantCulture);
                    retVal.FillerSymbolRatio = double.Parse(counters[4], CultureInfo.InvariantCulture);
                    retVal.FrameErrorRatio = double.Parse(counters[5], CultureInfo.InvariantCulture);
                }
                }
            return retVal;
            }

        public double GetInstantaneousBer()
            {
            ErrorRatios rats = this.GetInstantaneousErrorRatios();
            return rats.BitErrorRatio;
            }

        /// <summary>
        /// Throws when the reply had no frame ratio, which happens when it had three or fewer
        /// fields or when disconnected.
        /// </summary>
        public double GetInstantaneousFer()
            {
            ErrorRatios rats = this.GetInstantaneousErrorRatios();
            if(null == rats.FrameErrorRatio)
                {
                throw new Exception("Could not retrieve frame error ratio. Please check the error detector sequence/pattern coding.");
                }

            return (double)rats.FrameErrorRatio; 
            }

        /// <summary>
        /// Throws unless the reply used the symbol layout, because only that layout sets
        /// SymbolErrorRatio.
        /// </summary>
        public double GetInstantaneousSer()
            {
            ErrorRatios rats = this.GetInstantaneousErrorRatios();
            if(null == rats.SymbolErrorRatio)
                {
                throw new Exception("Could not retrieve symbol error ratio. Please check the error detector sequence/pattern coding.");
                }
            return (double)rats.SymbolErrorRatio; 
            }

        public void SynchronizeOnce()
            {
            SendCommand(string.Format(":DATA:SYNC:ONCE '{0}'", Identifier));
            }

        public void SetSyncType(M8000SyncTypeE syncType)
            {
            // Built by concatenation; the enum's member name follows the identifier after a comma
            // and space.
            SendCommand(":DATA:SYNC:TYPE '" + Identifier + "', " + syncType);
            }

        public void SetSyncLossThreshold(double syncLossThreshold)
            {
            SendCommand(string.Format(CultureInfo.InvariantCulture, ":DATA:SYNC:THReshold '{0}',{1}", Identifier, syncLossThreshold));
            }

        public void SetSyncMode(M8000SyncModeE syncMode)
            {
            SendCommand(":DATA:SYNC:MODE '" + Identifier +"', " +  syncMode);
            }

        /// <summary>
        /// Returns 0.0 without querying when disconnected.
        /// </summary>
        public double GetInputCdrPeakingMinimum()
            {
            double retVal = 0.0;
            if (Connected)
                {
                retVal = QueryDouble("Input CDR Min Peaking", ":INP:CDR:SECond:PEAK? '" + Identifier + "', MIN");
                }
            return retVal;
            }

        public double GetInputCdrPeakingMaximum()
            {
            // Returns 3.0 without querying when disconnected.
            double retVal = 3.0;
            if (Connected)
                {
                retVal = QueryDouble("Input CDR Max Peaking", ":INP:CDR:SECond:PEAK? '" + Identifier + "', MAX");
                }
            return retVal;
            }

        public void SetInputCdrLoopOrder(M8000CdrLoopOrderE cdrLoopOrder)
            {
            SendCommand(string.Format(":INPut:CDR:LORDer '{0}',{1}", this.Identifier, cdrLoopOrder));
            }

        public void SetInputCdrControl(M8000CdrControlE cdrControl)
            {
            SendCommand(string.Format(":INPut:CDR:CTRL '{0}',{1}", this.Identifier, cdrControl));
            }

        public void SetInputCdrState(bool enable)
            {
            // The boolean is sent as ON or OFF.
            SendCommand(string.Format(":INPut:CDR:STATE '{0}',{1}", this.Identifier, enable ? "ON" : "OFF"));
            }

        public void SetInputCdrFirstOrderTransitionDensity(double transitionDensity)
            {
            SendCommand(string.Format(CultureInfo.InvariantCulture, ":INP:CDR:FIRSt:TDEN '{0}',{1}", Identifier, transitionDensity));
            }
        public void SetInputCdrFirstOrderLoopBandwidth(double loopbandWidth)
            {
            SendCommand(string.Format(CultureInfo.InvariantCulture, ":INP:CDR:FIRSt:LBAN '{0}',{1}", Identifier, loopbandWidth));
            }
        public void SetInputCdrSecondOrderTransitionDensity(double transitionDensity)
            {
            SendCommand(string.Format(CultureInfo.InvariantCulture, ":INP:CDR:SECond:TDEN '{0}',{1}", Identifier, transitionDensity));
            }
        public void SetInputCdrSecondOrderLoopBandwidth(double loopbandWidth)
            {
            SendCommand(string.Format(CultureInfo.InvariantCulture, ":INP:CDR:SECond:LBAN '{0}',{1}", Identifier, loopbandWidth));
            }
        public void SetInputCdrSecondOrderParameterDomain(M8000CdrParameterDomainE paramDomain)
            {
            SendCommand(string.Format(":INP:CDR:SECond:PDOMain '{0}',{1}", Identifier, paramDomain));
            }
        public void SetInputCdrSecondOrderPeaking(double peaking)
            {
            SendCommand(string.Format(CultureInfo.InvariantCulture, ":INP:CDR:SECond:PEAK '{0}',{1}", Identifier, peaking));
            }
        public void SetInputCdrSecondOrderNaturalFrequency(double naturalFrequency)
            {
            SendCommand(string.Format(CultureInfo.InvariantCulture, ":INP:CDR:SECond:NFRequency '{0}',{1}", Identifier, naturalFrequency));
            }
        public void SetInputCdrSecondOrderDampingFactor(double dampingFactor)
            {
            SendCommand(string.Format(CultureInfo.InvariantCulture, ":INP:CDR:SECond:DFACtor '{0}',{1}", Identifier, dampingFactor));
            }

        /// <summary>
        /// Runs eye alignment after two pre-checks and returns Failed, Aborted or the state found
        /// by GetAlignState. Any exception inside is logged and reported as Failed rather than
        /// thrown.
        /// </summary>
        public M8000AutoAlignStateE AutoAlign(TimeSpan timeout, VFFunc<bool> abort = null, M8000AlignTypeE alignType=M8000AlignTypeE.Full)
            {
            if( null == abort)
                {
                // Without an abort callback the loop stops only on completion or timeout.
                abort = delegate { return false; };
                }

            VFLog2.Instance.Log(VFLogSeverityTypeE.Internal, "Align start");
            try
                {
                bool analyzerRunning = this.Parent.IsAnalyzerRunningStable();  
                if(!analyzerRunning) 
                    {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Internal, "Align stopped because the analyzer was not running");
                    return M8000AutoAlignStateE.Failed;
                    }

                // This check moves the error-counter baseline and takes about 500 ms before
                // alignment starts.
                bool dataReceived = this.IsDataReceived();  
                if(!dataReceived) 
                    {
                    VFLog2.Instance.Log(VFLogSeverityTypeE.Internal, "Align stopped because no data was received");
                    return M8000AutoAlignStateE.Failed;
                    }

                VFLog2.Instance.Log(VFLogSeverityTypeE.Internal, "Align pre-checks done");
                DateTime endTime = DateTime.Now + timeout; 
                M8000AutoAlignStateE state;
                // The short pause gives the instrument time before the first status poll.
                StartAlign(alignType);
                System.Threading.Thread.Sleep(50);
                state = GetAlignState(alignType);

                // Each poll spends at least 50 ms inside GetAlignState, so this loop paces itself
                // without its own sleep.
                while (state == M8000AutoAlignStateE.InProgress)
                    {
                    // On timeout or abort the alignment is stopped and the result is always
                    // reported as Aborted, whatever the instrument's state.
                    if(DateTime.Now > endTime || abort())
                        {
                        StopAlign();
                        System.Threading.Thread.Sleep(100);
                        state = GetAlignState(alignType);
                        state = M8000AutoAlignStateE.Aborted;
                        break; 
                        }
                    state = GetAlignState(alignType);
                    }
                System.Threading.Thread.Sleep(100);
                // Moves the baseline so later SinceLastReset counts exclude the alignment period.
                this.ResetErrorCounter();
                VFLog2.Instance.Log(VFLogSeverityTypeE.Internal, "Align end");

                return state;
                }
            catch(Exception e)
                {
                VFLog2.Instance.Log(VFLogSeverityTypeE.Internal, "Align failed with exception: " + e.ToString());
                return M8000AutoAlignStateE.Failed;
                }
            }

        /// <summary>
        /// Reports InProgress while the operation-complete flag is unset; once it is set, the
        /// result depends on the error ratio. A disconnected channel always reports Successful.
        /// </summary>
        public M8000AutoAlignStateE GetAlignState(M8000AlignTypeE alignType)
            {
            M8000AutoAlignStateE retVal = M8000AutoAlignStateE.Successful;
            if (!this.Connected)
                {
                return retVal;
                }

            System.Threading.Thread.Sleep(50);
            if (this.IsAlignmentInProgress())
                {
                    retVal = M8000AutoAlignStateE.InProgress;
                    return retVal;
                }

                // Waits 300 ms before sampling the error ratio after alignment ends.
                System.Threading.Thread.Sleep(300);
                VFAgM8000DataInChannel.ErrorRatios errorRatio = this.GetInstantaneousErrorRatios();
                double errorVal = 0.0;
                // The symbol error ratio is preferred when the reply has the symbol layout;
                // otherwise the bit error ratio is used. Example: 0.5 is at or above 0.2, so the
                // result is Failed.
                if (errorRatio.SymbolErrorRatio != null)
                {
                    errorVal = (double)errorRatio.SymbolErrorRatio;
                }
                else
                {
                    errorVal = errorRatio.BitErrorRatio;
                }
                if (errorVal < m_BerThresholdForStatusEval)
                {
                    retVal = M8000AutoAlignStateE.Successful;
                }
                else
                {
                    retVal = M8000AutoAlignStateE.Failed;
                }

            return retVal;
            }

        /// <summary>
        /// Starts the selected alignment and arms completion detection; an align type not listed
        /// below sends no command.
        /// </summary>
        public void StartAlign(M8000AlignTypeE alignType)
            {
            // Reading the event status register clears it, so an operation-complete bit left over
            // from an earlier command cannot end the next poll early.
            int esr = this.QueryInt("Event Status Register", "*ESR?");

            switch(alignType)
                {
                case M8000AlignTypeE.Full :
                    // *ESE 1 enables only the operation-complete bit into the status byte summary,
                    // and *OPC sets that bit once the alignment command finishes.
                    this.SendCommand(":INP:ALIG:EYE:AUTO '" + Identifier + "';*ESE 1;*OPC");
                    break;
                case M8000AlignTypeE.Time :
                    this.SendCommand(":INP:ALIG:EYE:TCEN '" + Identifier + "';*ESE 1;*OPC");
                    break;
                case M8000AlignTypeE.Voltage :
                    this.SendCommand(":INP:ALIG:EYE:ACEN '" + Identifier + "';*ESE 1;*OPC");
                    break;
                }
            }

        public void StopAlign()
            {
            this.SendCommand(string.Format(":INP:ALIG:EYE:ABOR '{0}'", Identifier));
            }

        /// <summary>
        /// Returns false when disconnected or when the operation-complete bit is set. Because that
        /// read clears the register, a second call after completion reports in progress again until
        /// a new *OPC completes.
        /// </summary>
        public bool IsAlignmentInProgress()
            {
            bool operationComplete = false;
            if (!Connected)
                {
                return false;
                }


                int sb = this.QueryInt("Status Byte", "*STB?");
                // Bit value 32 of the status byte is the event status summary; the register is
                // read only when that bit is set.
                if ((sb & 32) == 32)
                {
                        int esr = this.QueryInt("Event Status Register", "*ESR?");
                        // Bit value 1 of the event status register is operation complete.
                        operationComplete = (esr & 1) == 1;
                }
                
            return !operationComplete;
            }

        public void SetAlignBerThreshold(double berThreshold)
            {
            this.SendCommand(string.Format(CultureInfo.InvariantCulture, ":INP:ALIG:EYE:THR '{0}',{1}", Identifier, berThreshold));
            }

        /// <summary>
        /// Creates the capture plugin instance if the catalog reply does not contain its name, then
        /// sets the acquisition trigger source.
        /// </summary>
        public void SetCaptureMode(CaptureModeE mode)
            {
            string ListOfPlugins = QueryString(":PLUGin:CCAPture:CATalog?");
            if (!ListOfPlugins.Contains(CaptureIdentifier))
                {
                SendCommand(":PLUGin:CCAPture:NEW  \"" + CaptureIdentifier + "\"");
                }
            // A mode not listed in the switch keeps the immediate trigger.
            string strTrigger = "IMM";
            switch (mode)
                {
                case CaptureModeE.Immediate:
                    strTrigger = "IMM";
                    break;

                case CaptureModeE.OnError:
                    strTrigger = "ERR";
                    break;

                case CaptureModeE.OnTriggerA:
                    strTrigger = "CINA";
                    break;

                case CaptureModeE.OnTriggerB:
                    strTrigger = "CINB";
                    break;

                case CaptureModeE.OnPattern:
                    // Throws before any trigger source is sent, but the plugin instance may
                    // already have been created.
                    throw new Exception("Capture on Pattern not supported by M8000 DataIn.");
                }
            SendCommand(":PLUGin:CCAPture:ACQuisition:SOURce \"" + CaptureIdentifier +"\", " + strTrigger);
            }

        public void SetCaptureTriggerPattern(string pattern)
            {
            throw new Exception("Capture on Pattern not supported by M8000 DataIn.");
            }

        /// <summary>
        /// Runs one capture of the given depth and holdoff and returns the captured bits as text;
        /// when disconnected it returns an empty string without sending anything.
        /// </summary>
        public string Capture(int length, int holdoff)
            {
            if (!Connected)
                return "";

            SendCommand(":PLUGin:CCAPture:ACQuisition:DEPTh \"" + CaptureIdentifier + "\", " + length);
            SendCommand(":PLUGin:CCAPture:ACQuisition:HOLDoff \"" + CaptureIdentifier + "\", " + holdoff);

            SendCommand(":PLUGin:CCAPture:STAR  \"" + CaptureIdentifier + "\"");

            int counter = 0;
            int CaptureStatus = 0;
            // Polls every 500 ms while the status query returns 1, for at most 100 polls, about 50
            // seconds.
            do
                {
                System.Threading.Thread.Sleep(500);
                CaptureStatus = this.QueryInt("Capture Status", ":PLUGin:CCAPture:RUN:STATus? \"" + CaptureIdentifier + "\"");
                counter++;
                } while ((counter != 100) && (1 == CaptureStatus));

            // A capture still running after the last poll is stopped, and the method returns this
            // message instead of bit data.
            if (CaptureStatus == 1)
                {
                SendCommand(":PLUGin:CCAPture:STOP  \"" + CaptureIdentifier + "\"");
                return ("No Error found");
                }

            // Saves the capture under a shared name and sets packed mode 8 before the saved data
            // is read back.
            SendCommand(":PLUGin:CCAPture:SAVE  \"" + CaptureIdentifier + "\", \"M1.DataIn1\", \"shared:capture\",1");
            SendCommand(":DATA:PATTern:PACKed 8");


            // Reads 'length' values starting at offset 0 of the saved capture as bytes.
            byte[] ret = QueryUInt8Array("Get captured data", ":DATA:PATT:IDAT? \"shared:capture\",0," + length);
            StringBuilder myReturn = new StringBuilder();
            // Each byte yields four characters from bit positions 7, 5, 3 and 1, most significant
            // first. Example: 0xB4 (1011 0100) gives "1100", so the string is four times the byte
            // count.
            for (int i = 0; i < ret.Length; ++i)
                {
                byte mask = 0x80;
                for (int j = 0; j < 8; j += 2)
                    {
                    if ((ret[i] & mask) == 0)
                        myReturn.Append("0");
                    else
                        myReturn.Append("1");
                    mask = (byte)(mask >> 2);
                    }
                }
            return myReturn.ToString();
            } 
        }
    }
