/*
 * Drives the oscilloscope's sequence and violation triggers, its markers and its mask test. Each
 * setter builds a command string and sends it with SendCommand, and each getter reads state back
 * with QueryString, QueryDouble, QueryInt or QueryBool. Most members check Offline first and, when
 * it is set, skip the instrument and return a fixed fallback value or false, so callers can run
 * without hardware. Enum getters parse the reply by its text prefix and by its final digit.
 * MaskLoad and SetMaskEyeFolding also change the display and the graticule count when the firmware
 * major revision is 5 or more and Is90kScope is set. MeasureVerticalMaskMargin steps the mask's X1
 * position while polling the failure counters to find how far the mask can move without failures.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using TelbeRen.ValiFrame.Log2;



namespace TelbeRen.ValiFrame.Instruments
{    
    public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope, IVFHistogram, IVFMaskTest, IVFMarker, IVFMeasurement, IVFEzjitPlus, IVFPatternSearch, IVFEqualizer
    {
        #region VFRealTimeOscilloscope Members

        #region Triggering and arming
        /// <summary>
        /// Puts the trigger in advanced violation transition mode, then sends the high and low
        /// threshold sources, the time limit, the source and the rise/fall type as one
        /// semicolon-joined command. Numbers are formatted with the invariant culture, so a decimal
        /// comma in the host locale never reaches the instrument. The source and type enums are
        /// sent by their names.
        /// </summary>
        public void SetTriggerAdvancedViolationTransitionMode(VFTriggerAdvancedViolationTransitionSetup transitionSetup)//overridden from VFInstrument
        {
            // The trigger mode is set before the violation settings, so the settings below are
            // sent with the instrument already in advanced violation transition mode.
            SetTriggerMode(DsoTriggerModeE.ADV);
            SendCommand(":TRIGger:ADVanced:MODE VIOLation");
            SendCommand(":TRIGger:ADVanced:VIOLation:MODE TRANsition");
            // The time threshold is sent as either less-than or greater-than, never both,
            // depending on LessThan. The string has a leading colon because it follows a
            // semicolon inside the compound command below, where a header without one would be
            // read below the path of the command before it.
            string boolValue = "";
            if (transitionSetup.LessThan == true)
                boolValue = ":TRIGger:ADVanced:VIOLation:TRANsition:LTHan " + transitionSetup.Time.ToString(CultureInfo.InvariantCulture);
            else
                boolValue = ":TRIGger:ADVanced:VIOLation:TRANsition:GTHan " + transitionSetup.Time.ToString(CultureInfo.InvariantCulture);

            // Example: high threshold on channel 2 at 0.3, low threshold on channel 2 at -0.2,
            // LessThan true and Time 1.5e-9 give "...HTHReshold CHANnel2,0.3;...LTHReshold
            // CHANnel2,-0.2;:TRIGger:ADVanced:VIOLation:TRANsition:LTHan 1.5E-09;..." followed by
            // the source and type parts.
            SendCommand(":TRIGger:ADVanced:VIOLation:TRANsition:SOURce:HTHReshold CHANnel" + transitionSetup.ChannelHighThreshold
                                + "," + transitionSetup.HighThreshold.ToString(CultureInfo.InvariantCulture) + ";" + ":TRIGger:ADVanced:VIOLation:TRANsition:SOURce:LTHReshold CHANnel"
                                + transitionSetup.ChannelLowThreshold + "," + transitionSetup.LowThreshold.ToString(CultureInfo.InvariantCulture) + ";" + boolValue + ";:TRIGger:ADVanced:VIOLation:TRANsition:SOURce "
                                + transitionSetup.Source.ToString() + ";:TRIGger:ADVanced:VIOLation:TRANsition:TYPE " + transitionSetup.Type.ToString());

        }
        /// <summary>
        /// Switches to sequence triggering and configures one term from each setup. The concrete
        /// setup type is recognised by the end of its type name. A setup of any other type leaves
        /// its term unchanged and raises no error.
        /// </summary>
        public void SetTriggerSequenceABMode(VFTriggerSetup triggerA, VFTriggerSetup triggerB)//overridden from VFInstrument
        {
            SetTriggerMode(DsoTriggerModeE.SEQ);
            if (triggerA.GetType().ToString().EndsWith("VFTriggerEdgeSetupClass"))
                SetTriggerSequenceTermEdge(triggerA);
            else if (triggerA.GetType().ToString().EndsWith("VFTriggerGlitchSetupClass"))
                SetTriggerSequenceTermGlitch(triggerA);

            if (triggerB.GetType().ToString().EndsWith("VFTriggerEdgeSetupClass"))
                SetTriggerSequenceTermEdge(triggerB);
            else if (triggerB.GetType().ToString().EndsWith("VFTriggerGlitchSetupClass"))
                SetTriggerSequenceTermGlitch(triggerB);
        }
        /// <summary>
        /// The setup's source number is used as the sequence term index, the edge trigger index and
        /// the channel number. For example, source 2 sends ":TRIGger:SEQuence:TERM2 EDGE2", points
        /// EDGE2 at CHANnel2 with the slope, and sets the trigger level of CHANnel2.
        /// </summary>
        public void SetTriggerSequenceTermEdge(VFTriggerSetup trigger)
        {
            int source = trigger.GetTriggerSource();
            SendCommand(":TRIGger:SEQuence:TERM" + source + " EDGE" + source);
            SendCommand(":TRIGger:EDGE" + source + ":SOURce CHANnel" + source + ";:TRIGger:EDGE" + source + ":SLOPe " + trigger.GetSlope());
            SendCommand(":TRIGger:LEVel CHANnel" + source + ", " + trigger.GetTriggerLevel().ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Has the same shape as the edge term: the source number picks the term, the glitch
        /// trigger and the channel. Polarity, width and level then go out as separate commands,
        /// with width and level in invariant-culture form.
        /// </summary>
        public void SetTriggerSequenceTermGlitch(VFTriggerSetup trigger)
        {
            int source = trigger.GetTriggerSource();
            SendCommand(":TRIGger:SEQuence:TERM" + source + " GLITch" + source);
            // The glitch settings go to the glitch trigger the term names, GLITch<source>.
            SendCommand(":TRIGger:GLITch" + source + ":SOURce CHANnel" + source);
            SendCommand(":TRIGger:GLITch" + source + ":POLarity " + trigger.GetGlitchPolarity());
            SendCommand(":TRIGger:GLITch" + source + ":WIDTh " + trigger.GetGlitchWidth().ToString(CultureInfo.InvariantCulture));
            SendCommand(":TRIGger:LEVel CHANnel" + source + ", " + trigger.GetTriggerLevel().ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Reads the transition violation setup back from the instrument. The caller's lessThan
        /// flag and threshold channel numbers decide which time limit and which channels'
        /// thresholds are queried, because those values are not read back. All fields are first
        /// given defaults, so the out struct is fully assigned even when an empty reply causes an
        /// early return of false.
        /// </summary>
        public bool GetTriggerAdvancedViolationTransitionMode(out VFTriggerAdvancedViolationTransitionSetup transitionSetup, bool lessThan, int channelHighThreshold, int channelLowThreshold)//overridden from VFInstrument
        {

            transitionSetup.LessThan = lessThan;
            transitionSetup.ChannelLowThreshold = channelLowThreshold;
            transitionSetup.ChannelHighThreshold = channelHighThreshold;
            transitionSetup.Source = DsoTriggerSourceE.CHANnel1;
            transitionSetup.HighThreshold = 0;
            transitionSetup.LowThreshold = (-0.2);
            transitionSetup.Type = DsoTriggerTransitionviolationTypeE.RISetime;
            transitionSetup.Time = 1.5e-9;
            // Only the time limit for the chosen comparison is queried. The limit for the other
            // comparison is not read.
            if (transitionSetup.LessThan == true)
                transitionSetup.Time = QueryDouble("Trigger Transition Violation time", ":TRIGger:ADVanced:VIOLation:TRANsition:LTHAN?");
            else
                transitionSetup.Time = QueryDouble("Trigger Transition Violation time", ":TRIGger:ADVanced:VIOLation:TRANsition:GTHAN?");
            string reply = QueryString(":TRIGger:ADVanced:VIOLation:TRANsition:SOURce?");
            // On an empty source reply the method returns false. By then Time and LessThan are
            // filled from the query and the caller, and the remaining fields still hold the
            // defaults set above.
            if (reply.Equals("")) return false;
            // The channel number is taken from the last character, so the reply must end in a
            // number that int.Parse accepts; anything other than 1 to 3 maps to CHANNEL4.
            int source = int.Parse(reply.Substring(reply.Length - 1));
            if (source == 1) transitionSetup.Source = DsoTriggerSourceE.CHANnel1;
            else if (source == 2) transitionSetup.Source = DsoTriggerSourceE.CHANnel2;
            else if (source == 3) transitionSetup.Source = DsoTriggerSourceE.CHANnel3;
            else transitionSetup.Source = DsoTriggerSourceE.CHANnel4;
            // The thresholds are read for the channels the caller named. They come from the
            // instrument only for those channels, not for whatever channels are configured there.
            transitionSetup.HighThreshold = QueryDouble("Trigger Violation Transition high threshold", ":TRIGger:ADVanced:VIOLation:TRANsition:SOURce:HTHReshold? CHANnel" + transitionSetup.ChannelHighThreshold);
            transitionSetup.LowThreshold = QueryDouble("Trigger Violation Transition low threshold", ":TRIGger:ADVanced:VIOLation:TRANsition:SOURce:LTHReshold? CHANnel" + transitionSetup.ChannelLowThreshold);
            reply = QueryString(":TRIGger:ADVanced:VIOLation:TRANsition:TYPE?");
            if (reply.Equals("")) return false;
            // Only the first letter is checked: R means rise time, and any other non-empty reply
            // is taken as fall time.
            if (reply.StartsWith("R"))
                transitionSetup.Type = DsoTriggerTransitionviolationTypeE.RISetime;
            else
                transitionSetup.Type = DsoTriggerTransitionviolationTypeE.FALLtime;
            return true;
        }
        #endregion

        #endregion

        #region VFHistogram Members
        #endregion

        #region VFMarker Members

        /// <summary>
        /// Has no Offline check, unlike the other marker getters, so it queries the instrument even
        /// when offline.
        /// </summary>
        public double GetMarkerAx()
        {
            return (QueryDouble("Marker Ax", ":MARKer:X1Position?"));
        }
        /// <summary>
        /// Also has no Offline check, so the X1 command is sent even when offline.
        /// </summary>
        public void SetMarkerAx(double markerAx)
        {
            SendCommand(":MARKer:X1Position " + markerAx.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns 0 when offline instead of querying, so an offline result cannot be told apart
        /// from a real zero position.
        /// </summary>
        public double GetMarkerBx()
        {
            double value = 0;
            if (Offline == false)
                value = QueryDouble("Marker Bx", ":MARKer:X2Position?");
            return value;
        }
        public void SetMarkerBx(double markerBx)
        {
            if (Offline == false)
                SendCommand(":MARKer:X2Position " + markerBx.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// The enum name goes out as the mode argument, so each MarkerModeE name must be spelled
        /// the way the instrument accepts it.
        /// </summary>
        public void SetMarkerMode(MarkerModeE markerMode)
        {
            if (Offline == false)
                SendCommand(":MARKer:MODE " + markerMode.ToString());
        }
        /// <summary>
        /// Returns false and reports OFF when offline. When online it returns true for any reply,
        /// because unmatched text falls through to MANUAL.
        /// </summary>
        public bool GetMarkerMode(out MarkerModeE mode)
        {
            if (Offline == false)
            {
                string result = QueryString(":MARKer:MODE?");
                // The reply is matched by its prefix. ME is needed to tell MEASUREMENT apart from
                // MANUAL, and anything unmatched becomes MANUAL.
                if (result.StartsWith("O")) mode = MarkerModeE.OFF;
                else if (result.StartsWith("ME")) mode = MarkerModeE.MEASUREMENT;
                else if (result.StartsWith("W")) mode = MarkerModeE.WAVEFORM;
                else mode = MarkerModeE.MANUAL;
                return true;
            }
            else
            {
                mode = MarkerModeE.OFF;
                return false;
            }
        }
        public void SetMarkerASource(MarkerSourceE markerSource)
        {
            if (Offline == false)
                SendCommand(":MARKer:X1Y1source " + markerSource.ToString());
        }
        /// <summary>
        /// Example: a reply of FUNC2 gives FUNCTION2 and CHAN4 gives CHANNEL4, while a reply
        /// starting with anything else and ending in 3 gives WMEMORY3. A reply whose last character
        /// is not a digit makes int.Parse throw before any prefix is checked.
        /// </summary>
        public bool GetMarkerASource(out MarkerSourceE source)
        {
            if (Offline == false)
            {
                string result = QueryString(":MARKer:X1Y1source?");
                // The number is parsed from the last character before the prefix is checked.
                // Any source that is not CHAN or FUNC is taken to be memory, and numbers other
                // than 1 to 3 map to the fourth.
                int number = int.Parse(result.Substring(result.Length - 1));
                //result starts with term
                if (result.StartsWith("CHAN"))
                {
                    if (number == 1) source = MarkerSourceE.CHANNEL1;
                    else if (number == 2) source = MarkerSourceE.CHANNEL2;
                    else if (number == 3) source = MarkerSourceE.CHANNEL3;
                    else source = MarkerSourceE.CHANNEL4;
                }
                else if (result.StartsWith("FUNC"))
                {
                    if (number == 1) source = MarkerSourceE.FUNCTION1;
                    else if (number == 2) source = MarkerSourceE.FUNCTION2;
                    else if (number == 3) source = MarkerSourceE.FUNCTION3;
                    else source = MarkerSourceE.FUNCTION4;
                }
                else
                {
                    if (number == 1) source = MarkerSourceE.WMEMORY1;
                    else if (number == 2) source = MarkerSourceE.WMEMORY2;
                    else if (number == 3) source = MarkerSourceE.WMEMORY3;
                    else source = MarkerSourceE.WMEMORY4;
                }
                return true;
            }
            else
            {
                // When offline this reports CHANNEL1 with false, so the caller can tell a
                // placeholder from a value that was read.
                source = MarkerSourceE.CHANNEL1;
                return false;
            }
        }

        public void SetMarkerBSource(MarkerSourceE markerSource)
        {
            if (Offline == false)
                SendCommand(":MARKer:X2Y2source " + markerSource.ToString());
        }
        public bool GetMarkerBSource(out MarkerSourceE source)
        {
            if (Offline == false)
            {
                string result = QueryString(":MARKer:X2Y2source?");
                // This uses the same parsing as the A source: the last character give the
                // number, and non-CHAN, non-FUNC replies are taken to be memory.
                int number = int.Parse(result.Substring(result.Length - 1));
                //result starts with term
                if (result.StartsWith("CHAN"))
                {
                    if (number == 1) source = MarkerSourceE.CHANNEL1;
                    else if (number == 2) source = MarkerSourceE.CHANNEL2;
                    else if (number == 3) source = MarkerSourceE.CHANNEL3;
                    else source = MarkerSourceE.CHANNEL4;
                }
                else if (result.StartsWith("FUNC"))
                {
                    if (number == 1) source = MarkerSourceE.FUNCTION1;
                    else if (number == 2) source = MarkerSourceE.FUNCTION2;
                    else if (number == 3) source = MarkerSourceE.FUNCTION3;
                    else source = MarkerSourceE.FUNCTION4;
                }
                else
                {
                    if (number == 1) source = MarkerSourceE.WMEMORY1;
                    else if (number == 2) source = MarkerSourceE.WMEMORY2;
                    else if (number == 3) source = MarkerSourceE.WMEMORY3;
                    else source = MarkerSourceE.WMEMORY4;
                }
                return true;
            }
            else
            {
                source = MarkerSourceE.CHANNEL1;
                return false;
            }
        }

        /// <summary>
        /// Returns the X difference between the two markers as the instrument reports it, or 0 when
        /// offline. GetValueDelta below does the same for the Y difference.
        /// </summary>
        public double GetTimeDelta()
        {
            double value = 0;
            if (Offline == false)
                value = QueryDouble("Markers Time Delta", ":MARKer:XDELta?");
            return value;
        }
        public double GetValueDelta()
        {
            double value = 0;
            if (Offline == false)
                value = QueryDouble("Markers Value Delta", ":MARKer:YDELta?");
            return value;
        }

        public void SetMarkerAy(double markerAy)
        {
            if (Offline == false)
                SendCommand(":MARKer:Y1Position " + markerAy.ToString(CultureInfo.InvariantCulture));
        }
        public double GetMarkerAy()
        {
            double value = 0;
            if (Offline == false)
                value = QueryDouble("Marker A y position", ":MARKer:Y1Position?");
            return value;
        }
        public void SetMarkerBy(double markerBy)
        {
            if (Offline == false)
                SendCommand(":MARKer:Y2Position " + markerBy.ToString(CultureInfo.InvariantCulture));
        }
        public double GetMarkerBy()
        {
            double value = 0;
            if (Offline == false)
                value = QueryDouble("Marker B y position", ":MARKer:Y2Position?");
            return value;
        }
        #endregion

        #region  VFMaskTest          

        /// <summary>
        /// Starts mask alignment only when online. GetMaskAlignTimeout and SetMaskAlignTimeout
        /// reach the related timeout setting.
        /// </summary>
        public void MaskAlign()
        {
            if (Offline == false)
            {
                SendCommand(":MTES:ALIG");
            }
        }
        public int GetMaskAlignTimeout()
        {
            if (Offline == true) return 0;
            // The starting value of 10 is replaced by the query on the next line, so when online
            // the result is whatever the instrument returns.
            int result = 10; //DEFAULT VALUE IN CLIENT
            result = QueryInt("Mask Align Timeout", ":MTES:STIM?");
            return result;
        }
        public void SetMaskAlignTimeout(int timeout)
        {
            if (Offline == true) return;
            SendCommand(":MTES:STIM " + timeout);
        }
        public void MaskSave(string filename)
        {
            if (Offline == true) return;
            // Quotes the file name inside the command, the same way MaskLoad and SaveAMaskFile do.
            SendCommand(":MTES:AMAS:SAVE \"" + filename + "\"");
        }
        //-------------
        public void MaskLoad(string filename)
        {
            // This is guarded by Connected, not Offline like the other mask calls. The file name
            // is quoted, as in MaskSave.
            if (Connected == false) return;
            SendCommand(":MTES:LOAD \"" + filename + "\"");
            // The display and graticule steps run only when the firmware major revision is 5 or
            // more and Is90kScope is set. Otherwise only the load command is sent.
            if (InstrumentRevisionObject.Major >= 5)
            {
                if (Is90kScope == true)
                {
                    //Turn off mask graticules for 90k scopes
                    SendCommand(":DISP:MAIN OFF");
                    try
                    {
                        // Reduces the graticule count by one only when at least one remains, so a
                        // count of 3 becomes 2 while a count of 1 is left alone. Any exception
                        // from reading or setting the count is swallowed, so the load itself still
                        // completes for the caller.
                        int nret = GetNumberOfGraticule() - 1;
                        if (nret > 0)
                            SetNumberOfGraticule(nret);
                    }
                    catch (Exception) { }
                }
            }
        }
        /// <summary>
        /// Returns CURRENT when offline. When online, any reply that does not start with CURR is
        /// treated as DIVISIONS.
        /// </summary>
        public MaskUnitE GetMaskUnit()
        {
            if (Offline == true) return MaskUnitE.CURRENT;
            string answer = QueryString(":MTES:AMAS:UNIT?");
            if (answer.StartsWith("CURR"))
                return MaskUnitE.CURRENT;
            else
                return MaskUnitE.DIVISIONS;
        }
        public void SetMaskUnit(MaskUnitE unit)
        {
            if (Offline == true) return;
            string value;
            if (unit == MaskUnitE.CURRENT)
                value = "CURR";
            else
                value = "DIV";
            SendCommand(":MTES:AMAS:UNIT " + value);
        }
        /// <summary>
        /// Sends both tolerances in one compound command, X first and then Y, each in
        /// invariant-culture form.
        /// </summary>
        public void SetMaskTolerance(double deltaX, double deltaY)
        {
            if (Offline == true) return;
            SendCommand(":MTES:AMAS:XDEL " + deltaX.ToString(CultureInfo.InvariantCulture) + ";:MTES:AMAS:YDEL " + deltaY.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Enabling turns averaging on and sets the count in one command. Disabling sends no count,
        /// so the instrument keeps the count it already held.
        /// </summary>
        public void SetMaskAverage(bool enable, int count)
        {
            if (Offline == true) return;
            if (enable == true)
                SendCommand(":MTES:AVER ON;:MTES:AVER:COUN " + count);
            else
                SendCommand(":MTES:AVER OFF");
        }
        /// <summary>
        /// A region of 0 or below falls back to region 1, so GetMaskFailureCount(0) and
        /// GetMaskFailureCount(1) send the same query. MeasureVerticalMaskMargin relies on this
        /// count being non-zero exactly when the region has failures.
        /// </summary>
        public double GetMaskFailureCount(int region)
        {
            if (Offline == true) return 0;
            double result = 0;
            if (region > 0)
            {
                result = QueryDouble("Mask Failure Count", ":MTES:COUN:FAIL? REG" + region);
            }
            else
                result = QueryDouble("Mask Failure Count", ":MTES:COUN:FAIL? REG1");
            return result;
        }
        public int GetMaskFailureWaveformCount()
        {
            if (Offline == true) return 0;
            // The count is read as a double and truncated toward zero when cast to int.
            return (int)QueryDouble("Mask Failure Waveform Count", ":MTES:COUN:FWAV?");
        }
        public int GetMaskWaveformCount()
        {
            // When offline this returns a fixed 16 rather than 0.
            if (Offline == true) return 16;
            int result = 0;
            // If the first query throws ApplicationException, the method waits 500 ms and queries
            // once more. A second failure propagates to the caller.
            try
            {
                result = (int)QueryDouble("Mask Waveform Count", ":MTES:COUN:WAV?");
            }
            catch (ApplicationException)
            {
                Thread.Sleep(500);
                result = (int)QueryDouble("Mask Waveform Count", ":MTES:COUN:WAV?");
            }
            return result;
        }
        public void MaskDelete()
        {
            if (Offline == true) return;
            SendCommand(":MTES:DEL");
        }
        public bool GetMaskEnable()
        {
            // When offline this reports the mask test as enabled.
            if (Offline == true) return true;
            return QueryBool("Mask Enable", ":MTES:ENAB?");
        }
        public void SetMaskEnable(bool enable)
        {
            if (Offline == true) return;
            if (enable == true)
                SendCommand(":MTES:ENAB ON");
            else
                SendCommand(":MTES:ENAB OFF");
        }
        [InstrumentOption(OptionName = "E2688A High-Speed Serial Data Analysis")]
        public bool GetMaskEyeFolding()
        {
            if (Offline == true) return false;
            return QueryBool("Mask Eye Folding", ":MTES:FOLD?");
        }
        /// <summary>
        /// The channel is appended only when the firmware major revision is 5 or more and
        /// Is90kScope is set. Otherwise a warning is logged and folding is switched without a
        /// channel. Example: enable true with CHANnel2 on such an instrument sends ":MTES:FOLD ON
        /// ,CHANnel2".
        /// </summary>
        [InstrumentOption(OptionName = "E2688A High-Speed Serial Data Analysis")]
        public void SetMaskEyeFolding(bool enable, ScopeSourceE channel = ScopeSourceE.NONE)
        {
            if (Offline == true) return;
            string extra = "";
            if (channel != ScopeSourceE.NONE)
            {
                if (InstrumentRevisionObject.Major >= 5 && Is90kScope == true)
                {
                    extra = " ," + channel;
                }
                else Log(VFLogSeverityTypeE.Warning, "Can't enable Eye Folding for selected channels in this Infiniium version");

            }
            if (enable == true)
                SendCommand(":MTES:FOLD ON" + extra);
            else SendCommand(":MTES:FOLD OFF" + extra);
            // On those instruments the main display is turned off while folding is on and back on
            // when it is off. The graticule count is reduced by one in both cases, under the same
            // rule and exception handling as MaskLoad.
            if (InstrumentRevisionObject.Major >= 5)
            {
                if (Is90kScope == true)
                {
                    //Turn off mask graticules for 90k scopes
                    if (enable)
                        SendCommand(":DISP:MAIN OFF");
                    else
                        SendCommand(":DISP:MAIN ON");
                    try
                    {
                        int nret = GetNumberOfGraticule() - 1;
                        if (nret > 0)
                            SetNumberOfGraticule(nret);
                    }
                    catch (Exception) { }
                }
            }
        }
        public double GetMaskEyeHorizontalPosition()
        {
            if (Offline == true) return 0;
            return QueryDouble("Eye Diagram Position", ":MTES:FOLD:TPOS?");
        }
        public double GetMaskEyeHorizontalScale()
        {
            if (Offline == true) return 0;
            return QueryDouble("Eye Diagram Position", ":MTES:FOLD:TSC?");
        }
        /// <summary>
        /// This setter and SetMaskEyeHorizontalScale have no Offline check, so both send their
        /// command even when offline.
        /// </summary>
        public void SetMaskEyeHorizontalPosition(double position)
        {
            SendCommand(":MTES:FOLD:TPOS " + position.ToString(CultureInfo.InvariantCulture));
        }
        public void SetMaskEyeHorizontalScale(double scale)
        {
            SendCommand(":MTES:FOLD:TSC " + scale.ToString(CultureInfo.InvariantCulture));
        }
        public double GetMaskMaxAmplitude()
        {
            // When offline the high amplitude is reported as 1, while GetMaskMinAmplitude reports
            // 0 for the low one.
            if (Offline == true) return 1;
            return QueryDouble("Mask Max Amplitude", ":MTES:HAMP?");
        }
        public void SetMaskMaxAmplitude(double maxAmplitude)
        {
            if (Offline == true) return;
            SendCommand(":MTES:HAMP " + maxAmplitude.ToString(CultureInfo.InvariantCulture));
        }
        public double GetMaskMinAmplitude()
        {
            if (Offline == true) return 0;
            return QueryDouble("Mask Min Amplitude", ":MTES:LAMP?");
        }
        public void SetMaskMinAmplitude(double minAmplitude)
        {
            if (Offline == true) return;
            SendCommand(":MTES:LAMP " + minAmplitude.ToString(CultureInfo.InvariantCulture));
        }
        public bool GetMaskInvert()
        {
            if (Offline == true) return false;
            return QueryBool("Mask Invert", ":MTES:INV?");
        }
        public void SetMaskInvert(bool invert)
        {
            if (Offline == true) return;
            if (invert == true)
                SendCommand(":MTES:INV ON");
            else SendCommand(":MTES:INV OFF");
        }
        public int GetMaskRegions()
        {
            if (Offline == true) return 0;
            return QueryInt("Mask Regions", ":MTES:NREG?");
        }
        /// <summary>
        /// Any mode other than FOREVER and TIME is sent as a waveform count. The units value goes
        /// out only for TIME and waveform modes; for example, TIME with 2.5 sends ":MTES:RUM  TIME,
        /// 2.5".
        /// </summary>
        public void SetMaskRunMode(MaskRunModeE runMode, double units)
        {
            if (Offline == true) return;
            if (runMode == MaskRunModeE.FOREVER)
                SendCommand(":MTES:RUM  FOR");
            else if (runMode == MaskRunModeE.TIME)
                SendCommand(":MTES:RUM  TIME, " + units.ToString(CultureInfo.InvariantCulture));
            else
                SendCommand(":MTES:RUM  WAV, " + units.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Splits the reply on commas. The first letter of the first field picks the mode, and for
        /// TIME or waveform mode the second field is parsed as the time or count. For example,
        /// "TIME,2.5" gives TIME and 2.5. Such replies must carry a second field.
        /// </summary>
        public bool GetMaskRunMode(out MaskRunModeE runMode, out double units)
        {
            units = 0;
            if (Offline == false)
            {
                string result = QueryString(":MTESt:RUMode?");
                string[] values = result.Split(',');
                if (values[0].StartsWith("F"))
                    runMode = MaskRunModeE.FOREVER;
                else if (values[0].StartsWith("T"))
                {
                    runMode = MaskRunModeE.TIME;
                    units = double.Parse(values[1], CultureInfo.InvariantCulture);
                }
                else
                {
                    runMode = MaskRunModeE.WAVEFORMS;
                    units = double.Parse(values[1], CultureInfo.InvariantCulture);
                }
                return true;
            }
            else
            {
                runMode = MaskRunModeE.FOREVER;
                return false;
            }
        }
        public void SetMaskStopOnFailure(bool stop)
        {
            if (Offline == true) return;
            if (stop == true)
                SendCommand(":MTES:RUM:SOF ON");
            else
                SendCommand(":MTES:RUM:SOF OFF");
        }
        public bool GetMaskStopOnFailure()
        {
            if (Offline == true) return false;
            return QueryBool("Mask Stop on Failure", ":MTES:RUM:SOF?");
        }
        public bool GetMaskScaleBind()
        {
            if (Offline == true) return false;
            return QueryBool("Mask Scale Bind", ":MTES:SCAL:BIND?");
        }
        public void SetMaskScaleBind(bool scaleBind)
        {
            if (Offline == true) return;
            if (scaleBind == true)
                SendCommand(":MTES:SCAL:BIND ON");
            else
                SendCommand(":MTES:SCAL:BIND OFF");
        }
        public double GetMaskScaleX1()
        {
            if (Offline == true) return 0;
            return QueryDouble("Mask Scale X1", ":MTES:SCAL:X1?");
        }
        public void SetMaskScaleX1(double scaleX1)
        {
            if (Offline == true) return;
            SendCommand(":MTES:SCAL:X1 " + scaleX1.ToString(CultureInfo.InvariantCulture));
        }
        public double GetMaskScaleXDelta()
        {
            if (Offline == true) return 0;
            return QueryDouble("Mask Scale X Delta", ":MTES:SCAL:XDEL?");
        }
        public void SetMaskScaleXDelta(double scaleXDelta)
        {
            if (Offline == true) return;
            SendCommand(":MTES:SCAL:XDEL " + scaleXDelta.ToString(CultureInfo.InvariantCulture));
        }
        public double GetMaskScaleY1()
        {
            if (Offline == true) return 0;
            return QueryDouble("Mask Scale Y1", ":MTES:SCAL:Y1?");
        }
        public void SetMaskScaleY1(double scaleY1)
        {
            if (Offline == true) return;
            SendCommand(":MTES:SCAL:Y1 " + scaleY1.ToString(CultureInfo.InvariantCulture));
        }
        public double GetMaskScaleY2()
        {
            if (Offline == true) return 0;
            return QueryDouble("Mask Scale Y2", ":MTES:SCAL:Y2?");
        }
        public void SetMaskScaleY2(double scaleY2)
        {
            if (Offline == true) return;
            SendCommand(":MTES:SCAL:Y2 " + scaleY2.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Appends the number to CHAN or FUNC; for example, FUNCTION with 3 sends ":MTES:SOUR
        /// FUNC3". Any source other than CHANNEL takes the FUNC form.
        /// </summary>
        public void SetMaskSource(MaskSourceE source, int number)
        {
            if (Offline == true) return;
            if (source == MaskSourceE.CHANNEL)
                SendCommand(":MTES:SOUR CHAN" + number);
            else
                SendCommand(":MTES:SOUR FUNC" + number);
        }

        /// <summary>
        /// There is no offline check here, so this always queries. The number is taken from the
        /// last character of the reply.
        /// </summary>
        public void GetMaskSource(out MaskSourceE source, out int number)
        {
            string result = QueryString(":MTES:SOUR?");
            int length = result.Length;
            //result starts with term
            if (result.StartsWith("CHAN"))
                source = MaskSourceE.CHANNEL;
            else
                source = MaskSourceE.FUNCTION;
            number = int.Parse(result.Substring(length - 1));
        }
        public void MaskTestStart()
        {
            if (Offline == true) return;
            SendCommand(":MTES:STAR");
        }
        public void MaskTestStop()
        {
            if (Offline == true) return;
            SendCommand(":MTES:STOP");
        }
        public string GetMaskTitle()
        {
            // When offline this returns null rather than an empty string, so callers must handle
            // null.
            if (Offline == true) return null;
            return QueryString(":MTES:TITL?");
        }
        /// <summary>
        /// Has no Offline check. The last character of the reply selects channel 1 to 4, and any
        /// other digit returns default(ScopeSourceE).
        /// </summary>
        public ScopeSourceE GetMaskTriggerSource()
        {
            ScopeSourceE source = default(ScopeSourceE);
            string result = QueryString(":MTES:TRIG:SOUR?");
            int number = int.Parse(result.Substring(result.Length - 1));
            switch (number)
            {
                case 1:
                    source = ScopeSourceE.CHANnel1;
                    break;
                case 2:
                    source = ScopeSourceE.CHANnel2;
                    break;
                case 3:
                    source = ScopeSourceE.CHANnel3;
                    break;
                case 4:
                    source = ScopeSourceE.CHANnel4;
                    break;
            }
            return source;
        }
        /// <summary>
        /// Sources other than the four channels send nothing.
        /// </summary>
        public void SetMaskTriggerSource(ScopeSourceE source)
        {
            if (Offline == true) return;
            if (source == ScopeSourceE.CHANnel1)
                SendCommand(":MTES:TRIG:SOUR CHAN1");
            else if (source == ScopeSourceE.CHANnel2)
                SendCommand(":MTES:TRIG:SOUR CHAN2");
            else if (source == ScopeSourceE.CHANnel3)
                SendCommand(":MTES:TRIG:SOUR CHAN3");
            else if (source == ScopeSourceE.CHANnel4)
                SendCommand(":MTES:TRIG:SOUR CHAN4");
        }
        /// <summary>
        /// Measures how far the mask can slide in X while both the front and back regions show no
        /// failures, and returns that span in the mask's X units. The search moves X1 right from a
        /// passing position until the back region fails, then left until the front region fails.
        /// The span is the distance between the last passing positions on each side. With center
        /// set, the mask is left in the middle of that span.
        /// </summary>
        public double MeasureVerticalMaskMargin(bool center, int frontRegion, int backRegion)
        {
            double leftPosition, rightPosition;
            double maskWidth = GetMaskScaleXDelta();
            //fint step resolution
            double stepRes = maskWidth / 400;
            // The timebase scale and position are read before the search and kept as the reference
            // window. The screen edges used below are the position plus or minus five times the
            // scale.
            double oldDelaySc = GetTimeBaseScale();
            double oldDelayPos = GetTimeBasePosition();
            //check timebase scale
            if ((oldDelaySc * 10) < maskWidth)
            {
                // When ten divisions of the timebase are narrower than the mask, the scale is
                // widened to mask width / 10 and then read back, so the edge checks below use the
                // value the instrument actually applied.
                SetTimeBaseScale(maskWidth / 10);
                oldDelaySc = GetTimeBaseScale();
            }
            // set start mask position left on delay position
            if (GetMaskFailureCount(frontRegion) != 0 ||
                GetMaskFailureCount(backRegion) != 0)
                SetMaskScaleX1(oldDelayPos - (maskWidth / 2));
            // If either region was failing, X1 was first moved so that the mask is centred on the
            // timebase position. Both search positions then start from the current X1.
            leftPosition = GetMaskScaleX1();
            rightPosition = leftPosition;
            // Recovery phase: while either region fails, the mask moves left two steps at a time.
            // Once it has moved more than half the mask width, it returns to the centred start and
            // moves right instead, for at most another half width.
            while (GetMaskFailureCount(frontRegion) != 0 ||
                    GetMaskFailureCount(backRegion) != 0)
            {
                //hair move it to the left
                leftPosition -= stepRes * 2;
                if (leftPosition < (rightPosition - (stepRes * 400 / 2)))
                {
                    SetMaskScaleX1(oldDelayPos - (maskWidth / 2));
                    leftPosition = GetMaskScaleX1();
                    //hair move it to the right
                    leftPosition = rightPosition;
                    // If the rightward recovery passes half a mask width without a clean position,
                    // the method returns -1. It also returns -1 when m_Abort is set, clearing the
                    // flag first. m_Abort is checked only inside this loop.
                    while (GetMaskFailureCount(backRegion) != 0 ||
                           GetMaskFailureCount(frontRegion) != 0)
                    {
                        leftPosition += stepRes * 2;
                        SetMaskScaleX1(leftPosition);
                        if (leftPosition > (rightPosition + (stepRes * 400 / 2)))
                            return (-1);
                        if (m_Abort == true)
                        {
                            m_Abort = false;
                            return (-1);
                        }
                    }
                    break;
                }
                SetMaskScaleX1(leftPosition);
            }
            //move it right until a failure appears
            {
                // Both edge searches start from the last clean X1 position found above.
                rightPosition = leftPosition;// 

                while (true)
                {
                    // Moves right one step while the back region stays clean. Past the right
                    // screen edge less half a mask width, both positions shift back by one mask
                    // width, so the search stays on screen.
                    if (GetMaskFailureCount(backRegion) == 0)
                    {
                        rightPosition += stepRes;
                        if (rightPosition > oldDelayPos + (5 * oldDelaySc) - (maskWidth / 2))
                        {
                            rightPosition -= maskWidth;
                            leftPosition -= maskWidth;
                        }
                        SetMaskScaleX1(rightPosition);
                        continue;
                    }
                    //move it left to check for failures
                    rightPosition -= stepRes;
                    // When the back region fails, rightPosition is pulled back one step to the
                    // last clean value, and the mask returns to the left position to search for
                    // the front edge.
                    SetMaskScaleX1(leftPosition);
                    bool wrapped = false;
                    while (GetMaskFailureCount(frontRegion) == 0)
                    {
                        leftPosition -= stepRes;
                        // Passing the left screen edge shifts both positions right by one mask
                        // width, and the outer loop then searches for the back edge again from
                        // there.
                        if (leftPosition < oldDelayPos - (5 * oldDelaySc))
                        {
                            leftPosition += maskWidth;
                            rightPosition += maskWidth;
                            SetMaskScaleX1(leftPosition);
                            wrapped = true;
                            break;
                        }
                        SetMaskScaleX1(leftPosition);
                    }
                    // A left search that ended on a front failure, without wrapping, completes the
                    // measurement.
                    if (wrapped == false)
                        break;
                }
            }
            // Moves leftPosition back to the last clean step. For example, a clean range from 100
            // to 160 ps returns 60, and with center set X1 goes to 130.
            leftPosition += stepRes;
            if (center == true)
                SetMaskScaleX1(leftPosition + ((rightPosition - leftPosition) / 2));
            return (rightPosition - leftPosition);
        }
        #endregion

        #region VFMaskTest New API
        public void MaskCreate()
        {
            if (Offline == false)
            {
                SendCommand(":MTESt:AMASk:CREate");
            }
        }
        /// <summary>
        /// The enum name and the number are joined without a separator; for example, CHANNEL with 1
        /// sends ":MTESt:AMASk:SOURce CHANNEL1".
        /// </summary>
        public void SetAMasksouce(MaskSourceE source, int number)
        {
            if (Offline == false)
            {
                SendCommand(":MTESt:AMASk:SOURce " + source.ToString() + number);
            }
        }
        /// <summary>
        /// Unlike GetMaskSource, this returns false with CHANNEL and 0 when offline and skips the
        /// query. When online the number comes from the last character of the reply.
        /// </summary>
        public bool GetAMaskSource(out MaskSourceE source, out int number)
        {
            if (Offline == false)
            {
                string result = QueryString(":MTESt:AMASk:SOURce?");
                if (result.StartsWith("CHAN")) source = MaskSourceE.CHANNEL;
                else source = MaskSourceE.FUNCTION;
                number = int.Parse(result.Substring(result.Length - 1));
                return true;
            }
            else
            {
                source = MaskSourceE.CHANNEL;
                number = 0;
                return false;
            }
        }

        public void SaveAMaskFile(string fileName)
        {
            if (Offline == false)
            {
                SendCommand(":MTESt:AMASk:SAVE \"" + fileName + "\"");

            }
        }
        public void SetAMaskXDelta(double xDelta)
        {
            if (Offline == false)
            {
                SendCommand(":MTESt:AMASk:XDELta " + xDelta.ToString(CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Returns 0 when offline, as does GetAMaskYDelta.
        /// </summary>
        public double GetAMaskXDelta()
        {
            double value = 0;
            if (Offline == false)
                value = QueryDouble("Automask X axis tolerance", ":MTESt:AMASk:XDELta?");
            return value;
        }
        public void SetAMaskYDelta(double yDelta)
        {
            if (Offline == false)
            {
                SendCommand(":MTESt:AMASk:YDELta " + yDelta.ToString(CultureInfo.InvariantCulture));
            }
        }
        public double GetAMaskYDelta()
        {
            double value = 0;
            if (Offline == false)
                value = QueryDouble("Automask Y axis tolerance", ":MTESt:AMASk:YDELta?");
            return value;
        }
        #endregion

        #region VFMaskTest new old API
        public void SetMaskAuto(bool enable)
        {
            if (Offline == false)
            {
                string value;
                if (enable == true)
                    value = "ON";
                else
                    value = "OFF";
                SendCommand(":MTESt:AUTO " + value);
            }
        }
        /// <summary>
        /// When offline this reports automask as off.
        /// </summary>
        public bool GetMaskAuto()
        {
            if (Offline == false)
                return QueryBool("Automask use file seupt option", ":MTESt:AUTO?");
            else return false;
        }
        /// <summary>
        /// From firmware major revision 5 the source is sent ahead of the folding type, for example
        /// ":MTESt:FOLDing:BITS CHANnel1, BYTE". Older revisions receive only the type, and source
        /// is not used.
        /// </summary>
        [InstrumentOption(OptionName = "E2688A High-Speed Serial Data Analysis")]
        public void SetMaskFoldingBit(MaskFoldingTypeE foldingBit, ScopeSourceE source)
        {
            if (Offline == false)
            {
                if (InstrumentRevisionObject.Major >= 5)
                    SendCommand(":MTESt:FOLDing:BITS " + source.ToString() + ", " + foldingBit.ToString());
                else
                {
                    SendCommand(":MTESt:FOLDing:BITS " + foldingBit.ToString());
                }
            }
        }
        /// <summary>
        /// Reads only the folding type. Replies starting with anything other than B or T become
        /// UNIT_INTERVAL, and offline gives BYTE with false.
        /// </summary>
        public bool GetMaskFoldingBit(out MaskFoldingTypeE foldingBit)
        {
            if (Offline == false)
            {
                string result = QueryString(":MTESt:FOLDing:BITS?");
                if (result.StartsWith("B")) foldingBit = MaskFoldingTypeE.BYTE;
                else if (result.StartsWith("T")) foldingBit = MaskFoldingTypeE.TRIPLET;
                else foldingBit = MaskFoldingTypeE.UNIT_INTERVAL;
                return true;
            }
            else
            {
                foldingBit = MaskFoldingTypeE.BYTE;
                return false;
            }
        }
        /// <summary>
        /// The enum name is sent unchanged as the impedance argument, and nothing is sent when
        /// offline.
        /// </summary>
        public void SetMaskImpedance(MaskImpedanceE maskImpedance)
        {
            if (Offline == false)
            {
                SendCommand(":MTESt:IMPedance " + maskImpedance.ToString());
            }
        }
        #endregion

        #region VFMeasurement Members


        #endregion

        #region VFEzjitPlus Members

        #endregion

        #region VFPatternSearch Members

        #endregion

        #region VFEqualizer Members

        #endregion


    }
}
