/*
 * Reads and writes an oscilloscope's time base and trigger settings. It builds SCPI command
 * strings for SendCommand and parses the replies from QueryString, QueryDouble and QueryBool. The
 * time base methods skip all I/O while Offline is set and hand back 0, false or a default enum
 * value; the trigger methods do not consult Offline. Enum replies are mapped by their leading
 * characters, except in GetTriggerSweep, which needs an exact match. Each trigger mode setter
 * first switches :TRIGger:MODE, and for advanced modes the advanced sub-mode, and only then sends
 * that mode's parameters chained with ';:' into one string.
 */
using System;
using System.Globalization;

using TelbeRen.ValiFrame;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope
    {

        #region Time Base

        /// <summary>
        /// Returns the :TIMebase:RANGe? reply as a double, or 0 without any query while Offline, so
        /// an offline result cannot be told apart from a real reply of zero.
        /// </summary>
        public double GetTimeRange()
        {
            double result = 0;
            if (!Offline)
            {
                result = QueryDouble("Time Range", ":TIMebase:RANGe?");
            }
            return result;
        }
        /// <summary>
        /// Maps the flag to the literal ON or OFF token; nothing is sent while Offline.
        /// </summary>
        public void SetReferenceClock(bool enable)
        {
            if (!Offline)
            {
                if (enable)
                {
                    SendCommand(":TIMebase:REFClock ON");
                }
                else
                {
                    SendCommand(":TIMebase:REFClock OFF");
                }
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so while Offline no query is issued and the result is
        /// false.
        /// </summary>
        public bool GetReferenceClock()
        {
            return (!Offline) && QueryBool("Reference Clock", ":TIMebase:REFClock?");
        }
        /// <summary>
        /// The enum name is sent as written, so DelayReferenceE.CENTer becomes ':TIMebase:REFerence
        /// CENTer'; renaming an enum member changes the command text.
        /// </summary>
        public void SetDelayReference(DelayReferenceE delayReference)
        {
            if (!Offline)
            {
                SendCommand(":TIMebase:REFerence " + delayReference.ToString());
            }
        }

        /// <summary>
        /// Returns true after a query and false while Offline, with delayReference then set to
        /// CENTer. The reply is matched by its first letter: 'LEFT' gives LEFT, 'CENT' gives
        /// CENTer, and any other reply, an empty one included, gives RIGHt.
        /// </summary>
        public bool GetDelayReference(out DelayReferenceE delayReference)
        {
            if (!Offline)
            {
                string result = QueryString(":TIMebase:REFerence?");
                if (result.StartsWith("L"))
                {
                    delayReference = DelayReferenceE.LEFT;
                }
                else if (result.StartsWith("C"))
                {
                    delayReference = DelayReferenceE.CENTer;
                }
                else
                {
                    delayReference = DelayReferenceE.RIGHt;
                }
                return true;
            }
            delayReference = DelayReferenceE.CENTer;
            return false;
        }
        /// <summary>
        /// Same ON/OFF mapping as SetReferenceClock, under the ROLL:ENABLE header.
        /// </summary>
        public void SetRollEnable(bool enable)
        {
            if (!Offline)
            {
                if (enable)
                {
                    SendCommand(":TIMebase:ROLL:ENABLE ON");
                }
                else
                {
                    SendCommand(":TIMebase:ROLL:ENABLE OFF");
                }
            }
        }

        /// <summary>
        /// As in GetReferenceClock, Offline yields false without a query.
        /// </summary>
        public bool GetRollEnable()
        {
            return (!Offline) && QueryBool("Roll Enable", ":TIMebase:ROLL:ENABLE?");
        }
        /// <summary>
        /// As with SetDelayReference, the enum member's name itself is the SCPI argument.
        /// </summary>
        public void SetView(TimeViewE view)
        {
            if (!Offline)
            {
                SendCommand(":TIMebase:VIEW " + view.ToString());
            }
        }

        /// <summary>
        /// Only a reply starting with 'W' yields WINDOW; every other reply, empty included, yields
        /// MAIN. MAIN is also the value on the Offline path, which returns false.
        /// </summary>
        public bool GetView(out TimeViewE view)
        {
            if (!Offline)
            {
                string result = QueryString(":TIMebase:VIEW?");
                if (result.StartsWith("W"))
                {
                    view = TimeViewE.WINDOW;
                }
                else
                {
                    view = TimeViewE.MAIN;
                }
                return true;
            }
            view = TimeViewE.MAIN;
            return false;
        }

        public void SetWindowPosition(double position)
        {
            if (!Offline)
            {
                // The double is written in the invariant culture, with a decimal point.
                SendCommand(":TIMebase:WINDow:POSition " + position.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Like the other time base getters, this returns 0 without a query while Offline.
        /// </summary>
        public double GetWindowPosition()
        {
            double result = 0;
            if (!Offline)
            {
                result = QueryDouble("Window Position", ":TIMebase:WINDow:POSition?");

            }
            return result;
        }

        /// <summary>
        /// Uses the invariant culture like SetWindowPosition, so 0.5 is sent as '0.5' even when the
        /// process culture would write '0,5'.
        /// </summary>
        public void SetWindowRange(double range)
        {
            if (!Offline)
            {
                SendCommand(":TIMebase:WINDow:RANGe " + range.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Returns 0 while Offline, otherwise the parsed reply.
        /// </summary>
        public double GetWindowRange()
        {
            double result = 0;
            if (!Offline)
            {
                result = QueryDouble("Window Range", ":TIMebase:WINDow:RANGe?");

            }
            return result;
        }

        /// <summary>
        /// Scale is written with the invariant culture, as the other window setters do.
        /// </summary>
        public void SetWindowScale(double scale)
        {
            if (!Offline)
            {
                SendCommand(":TIMebase:WINDow:SCALe " + scale.ToString(CultureInfo.InvariantCulture));
            }
        }

        public double GetWindowScale()
        {
            double result = 0;
            if (!Offline)
            {
                result = QueryDouble("Window Scale", ":TIMebase:WINDow:SCALe?");
            }
            return result;
        }

        #endregion


        #region Trigger

        //-------------------------------------------------------------------------------------
        //   Trigger
        //--------------------------------------------------------------------------------------

        // :TRIGger:MODE
        public void SetTriggerMode(DsoTriggerModeE triggerMode)
        {
            // Concatenation calls the enum's ToString, so EDGE sends ':TRIGger:MODE EDGE'. Unlike
            // the time base methods, this and the rest of the trigger methods send even when
            // Offline is set.
            SendCommand(":TRIGger:MODE " + triggerMode);
        }

        public DsoTriggerModeE GetTriggerMode()
        {
            string result = "";
            result = QueryString(":TRIGger:MODE?");
            // The reply is matched by prefix: 'EDGE' and 'GLIT' map to their members, and any
            // other reply, empty included, falls through to ADV.
            if (result.StartsWith("EDGE")) //EDGE
            {
                return DsoTriggerModeE.EDGE;
            }
            else if (result.StartsWith("GLIT")) //GLIT
            {
                return DsoTriggerModeE.GLIT;
            }
            //ADV
            return DsoTriggerModeE.ADV;
        }

        // :TRIGger:HOLDoff
        public void SetHoldOffTime(double holdOffTime)
        {
            // The hold-off time goes out in the invariant culture, so its decimal separator is
            // always a point.
            SendCommand(":TRIGger:HOLDoff " + holdOffTime.ToString(CultureInfo.InvariantCulture));
        }

        public double GetHoldOffTime()
        {
            return QueryDouble("Hold Off Time", ":TRIGger:HOLDoff?");
        }

        // :TRIGger:HTHReshold
        public void SetHighThresHoldVoltage(int channel, double value) //channel:---1/2/3/4
        {
            // Builds, for channel 2 and 0.25, ':TRIGger:HTHReshold CHANnel2,0.25'. The invariant
            // culture matters here because a decimal comma would run into the comma that separates
            // the two arguments.
            SendCommand(":TRIGger:HTHReshold CHANnel" + channel + "," + value.ToString(CultureInfo.InvariantCulture));
        }

        public double GetHighThresHoldVoltage(int channel) //channel:---1/2/3/4
        {
            // The channel number is appended directly after CHANnel, giving ':TRIGger:HTHReshold?
            // CHANnel2' for channel 2; channel is not range-checked.
            return QueryDouble("HighThreshold Voltage", ":TRIGger:HTHReshold? CHANnel" + channel);
        }

        // :TRIGger:HYSTeresis
        public void SetTriggerHysteresis(DsoTriggerHysteresisE hysteresis) //hysteresis---NORMal/HIGH
        {
            SendCommand(":TRIGger:HYSTeresis " + hysteresis.ToString());
        }

        public bool GetTriggerHysteresis(out DsoTriggerHysteresisE hysteresis)
        {
            // hysteresis is assigned first because an out parameter must be set before the early
            // return on an empty reply.
            hysteresis = DsoTriggerHysteresisE.NORMal;
            string result = "";
            result = QueryString(":TRIGger:HYSTeresis?");
            if (result.Equals(""))
            {
                return false;
            }
            // A reply beginning 'NORM' gives NORMal; any other non-empty reply gives HSENsitivity.
            if (result.StartsWith("NORM")) //NORMal
            {
                hysteresis = DsoTriggerHysteresisE.NORMal;
            }
            else
            {
                hysteresis = DsoTriggerHysteresisE.HSENsitivity;
            }
            return true;
        }

        // :TRIGger:LEVel
        public void SetTriggerLevel(ScopeSourceE source, double level)
        {
            // The source's enum name and the level are separated by a comma and a space, unlike
            // the threshold setters, which use a bare comma.
            SendCommand(":TRIGger:LEVel " + source + ", " + level.ToString(CultureInfo.InvariantCulture));
        }

        public double GetTriggerLevel(ScopeSourceE source)
        {
            return QueryDouble("Trigger Level", ":TRIGger:LEVel? " + source);
        }

        // :TRIGger:LTHReshold
        public void SetLowThresHoldVoltage(int channel, double value) //channel:---1/2/3/4
        {
            // Same format as SetHighThresHoldVoltage, under the LTHReshold header.
            SendCommand(":TRIGger:LTHReshold CHANnel" + channel + "," + value.ToString(CultureInfo.InvariantCulture));
        }

        public double GetLowThresHoldVoltage(int channel) //channel:---1/2/3/4
        {
            return QueryDouble("LowThreshold Voltage", ":TRIGger:LTHReshold? CHANnel" + channel);
        }

        // :TRIGger:SWEep
        public void SetTriggerSweep(DsoTriggerSweepE triggerSweep)
        {
            // The sweep enum name is sent as the argument.
            SendCommand(":TRIGger:SWEep " + triggerSweep.ToString());
        }

        public DsoTriggerSweepE GetTriggerSweep()
        {
            DsoTriggerSweepE result = DsoTriggerSweepE.AUTO;
            string s = "AUTO";
            s = QueryString(":TRIGger:SWEep?");
            // switch compares whole strings, so only the exact replies AUTO, TRIG and SING change
            // the result. Any other text, such as a longer word or one with trailing characters,
            // leaves the AUTO default. The initial 'AUTO' in s is overwritten by the query before
            // use.
            switch (s)
            {
                case "AUTO":
                    result = DsoTriggerSweepE.AUTO;
                    break;
                case "TRIG":
                    result = DsoTriggerSweepE.TRIG;
                    break;
                case "SING":
                    result = DsoTriggerSweepE.SING;
                    break;
            }
            return result;
        }

        // :TRIGger:EDGE:SOURce/:TRIGger:EDGE:SLOPe
        public void SetTriggerEdgeMode(VFTriggerEdgeSetup triggerSetup)
        {
            // The trigger mode is switched to EDGE in its own command before the edge parameters
            // are sent. In the second command, the colon after ';' restarts the header at the
            // root, so SLOPe is not taken relative to EDGE:SOURce.
            SetTriggerMode(DsoTriggerModeE.EDGE);
            SendCommand(":TRIGger:EDGE:SOURce " + triggerSetup.Source.ToString() + ";:TRIGger:EDGE:SLOPe " + triggerSetup.Slope.ToString());
        }

        public bool GetTriggerEdgeMode(out VFTriggerEdgeSetup triggerSetup)
        {
            // Both fields get defaults first, so the out struct is fully assigned on every return
            // path, including the early false returns.
            triggerSetup.Source = DsoTriggerSourceE.CHANnel1;
            triggerSetup.Slope = DsoTriggerSlopeE.POSitive;
            string result = "";
            result = QueryString(":TRIGger:EDGE:SOURce?");
            if (result.Equals(""))
            {
                return false;
            }
            // The last character of the source reply are parsed as the channel number before
            // the prefix is checked.
            int num = int.Parse(result.Substring(result.Length - 1));
            // Only a 'CHAN' prefix uses the digit: 1, 2 and 3 map to their channels and any other
            // digit maps to CHANnel4. For example 'CHAN3' gives num 3 and CHANnel3. An 'AUX'
            // prefix gives AUX, and any other source gives CHANnel1.
            if (result.StartsWith("CHAN"))
            {
                if (num == 1)
                {
                    triggerSetup.Source = DsoTriggerSourceE.CHANnel1;
                }
                else if (num == 2)
                {
                    triggerSetup.Source = DsoTriggerSourceE.CHANnel2;
                }
                else if (num == 3)
                {
                    triggerSetup.Source = DsoTriggerSourceE.CHANnel3;
                }
                else
                {
                    triggerSetup.Source = DsoTriggerSourceE.CHANnel4;
                }
            }
            else if (result.StartsWith("AUX"))
            {
                triggerSetup.Source = DsoTriggerSourceE.AUX;
            }
            else
            {
                triggerSetup.Source = DsoTriggerSourceE.CHANnel1;
            }

            // The slope is a second query. An empty reply here returns false while Source already
            // holds the value parsed above. 'POS' gives POSitive, and anything else gives
            // NEGative.
            result = QueryString(":TRIGger:EDGE:SLOPe?");
            if (result.Equals(""))
            {
                return false;
            }
            if (result.StartsWith("POS"))
            {
                triggerSetup.Slope = DsoTriggerSlopeE.POSitive;
            }
            else
            {
                triggerSetup.Slope = DsoTriggerSlopeE.NEGative;
            }

            return true;
        }

        // :TRIGger:GLTich:SOURce/:TRIGger:GLITch:POLarity/:TRIGger:GLITch:WIDTh
        public void SetTriggerGlitchMode(VFTriggerGlitchSetup glitchSetup)
        {
            // Follows the same order as SetTriggerEdgeMode: mode GLIT first, then source, polarity
            // and width in one chained command, with the width in the invariant culture.
            SetTriggerMode(DsoTriggerModeE.GLIT);
            SendCommand(":TRIGger:GLITch:SOURce " + glitchSetup.Source.ToString() + ";:TRIGger:GLITch:POLarity " + glitchSetup.Polarity.ToString() + ";:TRIGger:GLITch:WIDTh " + glitchSetup.Width.ToString(CultureInfo.InvariantCulture));
        }

        public bool GetTriggerGlitchMode(out VFTriggerGlitchSetup glitchSetup)
        {
            // Width starts at 1.5E-9 and keeps that value on both early false returns, since the
            // width query is the last step.
            glitchSetup.Source = DsoTriggerSourceE.CHANnel1;
            glitchSetup.Polarity = DsoTriggerSlopeE.POSitive;
            glitchSetup.Width = 1.5E-9;
            string result = "";
            result = QueryString(":TRIGger:GLITch:SOURce?");
            if (result.Equals(""))
            {
                return false;
            }
            // Parses the source reply the same way as GetTriggerEdgeMode: the digit comes from the
            // last character and is used only under a 'CHAN' prefix.
            int num = int.Parse(result.Substring(result.Length - 1));
            if (result.StartsWith("CHAN"))
            {
                if (num == 1)
                {
                    glitchSetup.Source = DsoTriggerSourceE.CHANnel1;
                }
                else if (num == 2)
                {
                    glitchSetup.Source = DsoTriggerSourceE.CHANnel2;
                }
                else if (num == 3)
                {
                    glitchSetup.Source = DsoTriggerSourceE.CHANnel3;
                }
                else
                {
                    glitchSetup.Source = DsoTriggerSourceE.CHANnel4;
                }
            }
            else if (result.StartsWith("AUX"))
            {
                glitchSetup.Source = DsoTriggerSourceE.AUX;
            }
            else
            {
                glitchSetup.Source = DsoTriggerSourceE.CHANnel1;
            }

            result = QueryString(":TRIGger:GLITch:POLarity?");
            if (result.Equals(""))
            {
                return false;
            }
            if (result.StartsWith("POS"))
            {
                glitchSetup.Polarity = DsoTriggerSlopeE.POSitive;
            }
            else
            {
                glitchSetup.Polarity = DsoTriggerSlopeE.NEGative;
            }
            // Unlike the string queries above, no empty-reply check guards this query.
            glitchSetup.Width = QueryDouble("Glitch Width", ":TRIGger:GLITch:WIDTh?");
            return true;
        }

        // :TRIGger:ADVanced:COMM:BWIDth/:TRIGger:ADVanced:COMM:ENCode/:TRIGger:ADVanced:COMM:LEVel/:TRIGger:ADVanced:COMM:PATTern/:TRIGger:ADVanced:COMM:POLarity//:TRIGger:ADVanced:COMM:SOURce
        public void SetTriggerAdvancedCommMode(VFTriggerAdvancedCommSetup commSetup)
        {
            // Makes three sends in order: trigger mode ADV, advanced mode COMM, then all COMM
            // parameters in one chained string.
            SetTriggerMode(DsoTriggerModeE.ADV);
            SendCommand(":TRIGger:ADVanced:MODE COMM");
            // The level is addressed as CHANnel plus ChannelNumber, so ChannelNumber 2 and Level
            // 0.3 give 'LEVel CHANnel2,0.3'. Pattern is inserted as is, with no quoting or
            // formatting.
            SendCommand(":TRIGger:ADVanced:COMM:BWIDth " + commSetup.BitWidth.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:COMM:ENCode " + commSetup.Encoding.ToString() + ";:TRIGger:ADVanced:COMM:LEVel CHANnel" + commSetup.ChannelNumber + "," + commSetup.Level.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:COMM:PATTern " + commSetup.Pattern + ";:TRIGger:ADVanced:COMM:POLarity " + commSetup.Polarity.ToString() + ";:TRIGger:ADVanced:COMM:SOURce " + commSetup.Source.ToString());
        }

        public bool GetTriggerAdvancedCommMode(out VFTriggerAdvancedCommSetup commSetup, int channel)
        {
            // Every field gets a default so the out struct is assigned on all paths. The caller's
            // channel is stored in ChannelNumber and later addresses the level query.
            commSetup.Source = DsoTriggerSourceE.CHANnel1;
            commSetup.Polarity = DsoTriggerSlopeE.POSitive;
            commSetup.Pattern = "";
            commSetup.Level = 0;
            commSetup.ChannelNumber = channel; //---1/2/3/4
            commSetup.Encoding = DsoTriggerCommWaveFormEncodingE.NRZ;
            commSetup.BitWidth = 0;

            // Bit width is queried before any empty-reply check, so a later false return still
            // carries this BitWidth along with any fields parsed before it.
            commSetup.BitWidth = QueryDouble("Comm bit Width", ":TRIGger:ADVanced:COMM:BWIDth?");
            string result = "";
            result = QueryString(":TRIGger:ADVanced:COMM:ENCode?");
            if (result.Equals(""))
            {
                return false;
            }
            // An 'RZ' prefix gives RZ and any other reply gives NRZ; 'NRZ' starts with 'N', so it
            // cannot match the RZ test.
            if (result.StartsWith("RZ"))
            {
                commSetup.Encoding = DsoTriggerCommWaveFormEncodingE.RZ;
            }
            else //NRZ
            {
                commSetup.Encoding = DsoTriggerCommWaveFormEncodingE.NRZ;
            }

            result = QueryString(":TRIGger:ADVanced:COMM:PATTern?");
            // The pattern reply is stored unchanged, and an empty pattern does not end the method.
            commSetup.Pattern = result;

            result = QueryString(":TRIGger:ADVanced:COMM:POLarity?");
            if (result.Equals(""))
            {
                return false;
            }
            if (result.StartsWith("POS"))
            {
                commSetup.Polarity = DsoTriggerSlopeE.POSitive;
            }
            else
            {
                commSetup.Polarity = DsoTriggerSlopeE.NEGative;
            }

            result = QueryString(":TRIGger:ADVanced:COMM:SOURce?");
            if (result.Equals(""))
            {
                return false;
            }
            // Same source parsing as the edge and glitch getters: the last character is the digit,
            // and it is used only under 'CHAN'.
            int num = int.Parse(result.Substring(result.Length - 1));
            if (result.StartsWith("CHAN"))
            {
                if (num == 1)
                {
                    commSetup.Source = DsoTriggerSourceE.CHANnel1;
                }
                else if (num == 2)
                {
                    commSetup.Source = DsoTriggerSourceE.CHANnel2;
                }
                else if (num == 3)
                {
                    commSetup.Source = DsoTriggerSourceE.CHANnel3;
                }
                else
                {
                    commSetup.Source = DsoTriggerSourceE.CHANnel4;
                }
            }
            else if (result.StartsWith("AUX"))
            {
                commSetup.Source = DsoTriggerSourceE.AUX;
            }
            else
            {
                commSetup.Source = DsoTriggerSourceE.CHANnel1;
            }
            // The level is read for the caller's channel argument, not for the Source just parsed.
            commSetup.Level = QueryDouble("Comm voltagel level", ":TRIGger:ADVanced:COMM:LEVel? CHANnel" + channel);
            return true;
        }

        // :TRIGger:ADVanced:PATTern:CONDition/:TRIGger:ADVanced:PATTern:LOGic/:TRIGger:ADVanced:PATTern:THReshold:LEVel
        public void SetTriggerAdvancedPatternMode(VFTriggerAdvancedPatternSetup patternSetup)
        {
            // As in the COMM setter, the trigger mode ADV and then the advanced mode PATTern are
            // sent before the parameters.
            SetTriggerMode(DsoTriggerModeE.ADV);
            SendCommand(":TRIGger:ADVanced:MODE PATTern");
            string str = "";
            // The condition's arguments depend on the case: ENTered and EXITed send the condition
            // alone, GT adds Time and GtMode, LT adds Time only, and RANGe adds GtTime then
            // LtTime. For example, GT with Time 0.001 and GtMode PEXits gives
            // ':TRIGger:ADVanced:PATTern:CONDition GT,0.001,PEXits'.
            if (patternSetup.PatternCondition == DsoTriggerPatternCondition.ENTered || patternSetup.PatternCondition == DsoTriggerPatternCondition.EXITed)
            {
                str = ":TRIGger:ADVanced:PATTern:CONDition " + patternSetup.PatternCondition.ToString();
            }
            else if (patternSetup.PatternCondition == DsoTriggerPatternCondition.GT)
            {
                str = ":TRIGger:ADVanced:PATTern:CONDition " + patternSetup.PatternCondition.ToString() + "," + patternSetup.Time.ToString(CultureInfo.InvariantCulture) + "," + patternSetup.GtMode;
            }
            else if (patternSetup.PatternCondition == DsoTriggerPatternCondition.LT)
            {
                str = ":TRIGger:ADVanced:PATTern:CONDition " + patternSetup.PatternCondition.ToString() + "," + patternSetup.Time.ToString(CultureInfo.InvariantCulture);
            }
            else if (patternSetup.PatternCondition == DsoTriggerPatternCondition.RANGe)
            {
                str = ":TRIGger:ADVanced:PATTern:CONDition " + patternSetup.PatternCondition.ToString() + "," + patternSetup.GtTime.ToString(CultureInfo.InvariantCulture) + "," + patternSetup.LtTime.ToString(CultureInfo.InvariantCulture);
            }
            // The condition is followed by the logic setting for ChannelPatternLogic and the
            // threshold for ChannelThreshold, each addressed as CHANnel plus its own number; the
            // two channel numbers are independent.
            SendCommand(str + ";:TRIGger:ADVanced:PATTern:LOGic CHANnel" + patternSetup.ChannelPatternLogic + "," + patternSetup.PatternLogic.ToString() + ";:TRIGger:ADVanced:PATTern:THReshold:LEVel CHANnel" + patternSetup.ChannelThreshold + "," + patternSetup.ThresholdLevel.ToString(CultureInfo.InvariantCulture));
        }


        public bool GetTriggerAdvancedPatternMode(out VFTriggerAdvancedPatternSetup patternSetup, int channelLogic, int channelThreshold)
        {
            // The channel arguments are stored in the setup and address the LOGic and THReshold
            // queries. The other fields are defaults that remain when the reply does not set them;
            // for example, GtMode stays PEXits unless a three-part GT reply is read.
            patternSetup.Time = 0;
            patternSetup.ThresholdLevel = 0;
            patternSetup.LtTime = 0.00000005;
            patternSetup.GtTime = 0.00000002;
            patternSetup.PatternLogic = DsoPatternE.DONT;
            patternSetup.PatternCondition = DsoTriggerPatternCondition.ENTered;
            patternSetup.GtMode = DsoPatternGTModeE.PEXits;
            patternSetup.ChannelPatternLogic = channelLogic;
            patternSetup.ChannelThreshold = channelThreshold;

            string result = "";
            result = QueryString(":TRIGger:ADVanced:PATTern:CONDition?");
            if (result.Equals(""))
            {
                return false;
            }
            // The condition reply is split on commas, and the part count picks the case: one part
            // means ENTered or EXITed, two parts means LT or GT with a time, and three or more
            // parts means GT with a time and mode or RANGe with two times.
            string[] strArray = result.Split(new char[]
            {
                ','
            });
            if (strArray.Length == 1)
            {
                // An 'EN' prefix gives ENTered, and any other single word gives EXITed.
                if (strArray[0].StartsWith("EN"))
                {
                    patternSetup.PatternCondition = DsoTriggerPatternCondition.ENTered;
                }
                else
                {
                    patternSetup.PatternCondition = DsoTriggerPatternCondition.EXITed;
                }
            }
            else if (strArray.Length == 2)
            {
                // With two parts, only a leading 'L' means LT; everything else is taken as GT. The
                // second part is parsed with the invariant culture as Time, so 'LT,1E-06' gives LT
                // and 1E-06.
                if (strArray[0].StartsWith("L"))
                {
                    patternSetup.PatternCondition = DsoTriggerPatternCondition.LT;
                }
                else
                {
                    patternSetup.PatternCondition = DsoTriggerPatternCondition.GT;
                }
                patternSetup.Time = double.Parse(strArray[1], CultureInfo.InvariantCulture);
            }
            else
            {
                // A three-part reply such as 'GT,0.001,PEXits' gives GT, Time 0.001 and GtMode
                // PEXits. 'RANG,2E-08,5E-08' does not start with 'G', so it gives RANGe with
                // GtTime 2E-08 and LtTime 5E-08. A mode part not starting with 'P' maps to
                // TIMeout.
                if (strArray[0].StartsWith("G"))
                {
                    patternSetup.PatternCondition = DsoTriggerPatternCondition.GT;
                    patternSetup.Time = double.Parse(strArray[1], CultureInfo.InvariantCulture);
                    string gtModeString = strArray[2];
                    if (gtModeString.StartsWith("P"))
                    {
                        patternSetup.GtMode = DsoPatternGTModeE.PEXits;
                    }
                    else
                    {
                        patternSetup.GtMode = DsoPatternGTModeE.TIMeout;
                    }
                }
                else
                {
                    patternSetup.PatternCondition = DsoTriggerPatternCondition.RANGe;
                    patternSetup.GtTime = double.Parse(strArray[1], CultureInfo.InvariantCulture);
                    patternSetup.LtTime = double.Parse(strArray[2], CultureInfo.InvariantCulture);
                }
            }

            // The logic query is addressed to the stored ChannelPatternLogic, so the reply
            // describes only that channel.
            result = QueryString(":TRIGger:ADVanced:PATTern:LOGic? CHANnel" + patternSetup.ChannelPatternLogic);
            if (result.Equals(""))
            {
                return false;
            }
            // The logic reply is matched by first letter in the order H, L, D, R, and any other
            // reply gives FALL.
            if (result.StartsWith("H"))
            {
                patternSetup.PatternLogic = DsoPatternE.HIGH;
            }
            else if (result.StartsWith("L"))
            {
                patternSetup.PatternLogic = DsoPatternE.LOW;
            }
            else if (result.StartsWith("D"))
            {
                patternSetup.PatternLogic = DsoPatternE.DONT;
            }
            else if (result.StartsWith("R"))
            {
                patternSetup.PatternLogic = DsoPatternE.RIS;
            }
            else
            {
                patternSetup.PatternLogic = DsoPatternE.FALL;
            }

            // The threshold is read for ChannelThreshold; like the other QueryDouble calls, it has
            // no empty-reply check.
            patternSetup.ThresholdLevel = QueryDouble("Pattern threshold level", ":TRIGger:ADVanced:PATTern:THReshold:LEVel? CHANnel" + patternSetup.ChannelThreshold);

            return true;
        }

        // :TRIGger:ADVanced:STATe:CLOCk/:TRIGger:ADVanced:STATe:LOGic/:TRIGger:ADVanced:STATe:LTYPe/:TRIGger:ADVanced:STATe:SLOPe/:TRIGger:ADVanced:STATe:THReshold:LEVel
        public void SetTriggerAdvancedStateMode(VFTriggerAdvancedStateSetup stateSetup)
        {
            // Sends trigger mode ADV and advanced mode STATe before the state parameters.
            SetTriggerMode(DsoTriggerModeE.ADV);
            string command = ":TRIGger:ADVanced:MODE STATe";
            SendCommand(command);
            string str = "";
            // When DontCare is set, the clock argument is DONTcare and ClockSource is not sent at
            // all.
            if (stateSetup.DontCare)
            {
                str = ":TRIGger:ADVanced:STATe:CLOCk DONTcare";
            }
            else
            {
                str = ":TRIGger:ADVanced:STATe:CLOCk " + stateSetup.ClockSource.ToString();
            }
            // Logic, logic type, slope and threshold follow in one chained command. As in pattern
            // mode, logic and threshold each address their own channel number.
            SendCommand(str + ";:TRIGger:ADVanced:STATe:LOGic CHANnel" + stateSetup.ChannelPatternLogic + "," + stateSetup.PatternLogic.ToString() + ";:TRIGger:ADVanced:STATe:LTYPe " + stateSetup.LogicType.ToString() + ";:TRIGger:ADVanced:STATe:SLOPe " + stateSetup.Slope.ToString() + ";:TRIGger:ADVanced:STATe:THReshold:LEVel CHANnel" + stateSetup.ChannelThreshold + "," + stateSetup.ThresholdLevel.ToString(CultureInfo.InvariantCulture));
        }

        public bool GetTriggerAdvancedStateMode(out VFTriggerAdvancedStateSetup stateSetup, int channelLogic, int channelThreshold)
        {
            // Every field gets a default so the out struct is assigned before the early false
            // returns. The two channel arguments are stored for addressing the logic and threshold
            // queries.
            stateSetup.ThresholdLevel = 0.0;
            stateSetup.DontCare = false;
            stateSetup.ClockSource = DsoTriggerSourceE.CHANnel1;
            stateSetup.ChannelThreshold = channelThreshold;
            stateSetup.ChannelPatternLogic = channelLogic;
            stateSetup.LogicType = DsoTriggerStateLTypeE.AND;
            stateSetup.PatternLogic = DsoPatternE.DONT;
            stateSetup.Slope = DsoTriggerSlopeE.POSitive;
            string result = "";
            result = QueryString(":TRIGger:ADVanced:STATe:CLOCk?");
            if (result.Equals(""))
            {
                return false;
            }
            // The clock reply is parsed as a number from its last character before the prefix
            // decides whether that number is used.
            int num = int.Parse(result.Substring(result.Length - 1));
            // A 'CHAN' prefix maps digits 1 to 3 to their channels and any other digit to
            // CHANnel4. A 'DONT' prefix only sets DontCare and leaves ClockSource at CHANnel1.
            // Other replies change neither field.
            if (result.StartsWith("CHAN"))
            {
                if (num == 1)
                {
                    stateSetup.ClockSource = DsoTriggerSourceE.CHANnel1;
                }
                else if (num == 2)
                {
                    stateSetup.ClockSource = DsoTriggerSourceE.CHANnel2;
                }
                else if (num == 3)
                {
                    stateSetup.ClockSource = DsoTriggerSourceE.CHANnel3;
                }
                else
                {
                    stateSetup.ClockSource = DsoTriggerSourceE.CHANnel4;
                }
            }
            else if (result.StartsWith("DONT"))
            {
                stateSetup.DontCare = true;
            }

            result = QueryString(":TRIGger:ADVanced:STATe:LOGic? CHANnel" + stateSetup.ChannelPatternLogic);
            if (result.Equals(""))
            {
                return false;
            }
            // This checks L before H, unlike the pattern getter; each letter still maps to one
            // member, so the mapping is the same, with FALL for anything else.
            if (result.StartsWith("L"))
            {
                stateSetup.PatternLogic = DsoPatternE.LOW;
            }
            else if (result.StartsWith("H"))
            {
                stateSetup.PatternLogic = DsoPatternE.HIGH;
            }
            else if (result.StartsWith("D"))
            {
                stateSetup.PatternLogic = DsoPatternE.DONT;
            }
            else if (result.StartsWith("R"))
            {
                stateSetup.PatternLogic = DsoPatternE.RIS;
            }
            else
            {
                stateSetup.PatternLogic = DsoPatternE.FALL;
            }

            result = QueryString(":TRIGger:ADVanced:STATe:LTYPe?");
            if (result.Equals(""))
            {
                return false;
            }
            // An 'A' prefix gives AND and any other reply gives NAND; 'NAND' starts with 'N', so
            // the test separates the two.
            if (result.StartsWith("A"))
            {
                stateSetup.LogicType = DsoTriggerStateLTypeE.AND;
            }
            else
            {
                stateSetup.LogicType = DsoTriggerStateLTypeE.NAND;
            }

            result = QueryString(":TRIGger:ADVanced:STATe:SLOPe?");
            if (result.Equals(""))
            {
                return false;
            }
            // A 'POS' prefix gives POSitive, and any other non-empty reply gives NEGative.
            if (result.StartsWith("POS"))
            {
                stateSetup.Slope = DsoTriggerSlopeE.POSitive;
            }
            else
            {
                stateSetup.Slope = DsoTriggerSlopeE.NEGative;
            }

            // The threshold is read for the stored ChannelThreshold and returned with no
            // empty-reply check.
            stateSetup.ThresholdLevel = QueryDouble("Trigger State Threshold", ":TRIGger:ADVanced:STATe:THReshold:LEVel? CHANnel" + stateSetup.ChannelThreshold);
            return true;
        }

        // :TRIGger:ADVanced:DELay:TDLY:ARM:SOURce/:TRIGger:ADVanced:DELay:TDLY:ARM:SLOPe/:TRIGger:ADVanced:DELay:TDLY:DELay/:TRIGger:ADVanced:DELay:TDLY:TRIGger:SOURce/:TRIGger:ADVanced:DELay:TDLY:TRIGger:SLOPe
        // :TRIGger:ADVanced:DELay:EDLY:ARM:SOURce/:TRIGger:ADVanced:DELay:EDLY:ARM:SLOPe/:TRIGger:ADVanced:DELay:EDLY:EVENt:DELay/:TRIGger:ADVanced:DELay:EDLY:EVENt:SOURce/:TRIGger:ADVanced:DELay:EDLY:EVENt:SLOPe/:TRIGger:ADVanced:DELay:EDLY:TRIGger:SOURce/:TRIGger:ADVanced:DELay:EDLY:TRIGger:SLOPe
        public void SetTriggerAdvancedDelayMode(VFTriggerAdvancedDelaySetup delaySetup, bool delayByTime)
        {
            // The mode switches are sent one by one before the parameters: ADV, then advanced mode
            // DELay, then the delay sub-mode TDLY or EDLY chosen by delayByTime.
            SetTriggerMode(DsoTriggerModeE.ADV);
            string command = ":TRIGger:ADVanced:MODE DELay";
            SendCommand(command);
            if (delayByTime)
            {
                command = ":TRIGger:ADVanced:DELay:MODE TDLY";
                SendCommand(command);
                // Time delay path: arm source and slope, the delay time in the invariant culture,
                // then trigger source and slope. EventNoOfEdges and the event fields are not sent
                // on this path.
                SendCommand(":TRIGger:ADVanced:DELay:TDLY:ARM:SOURce " + delaySetup.ArmSource.ToString() + ";:TRIGger:ADVanced:DELay:TDLY:ARM:SLOPe " + delaySetup.ArmSlope.ToString() + ";:TRIGger:ADVanced:DELay:TDLY:DELay " + delaySetup.TimeDelay.ToString(CultureInfo.InvariantCulture) + ";:TRIGger:ADVanced:DELay:TDLY:TRIGger:SOURce " + delaySetup.TriggerSource.ToString() + ";:TRIGger:ADVanced:DELay:TDLY:TRIGger:SLOPe " + delaySetup.TriggerSlope.ToString());
            }
            else
            {
                command = ":TRIGger:ADVanced:DELay:MODE EDLY";
                SendCommand(command);
                // Event delay path: the same arm and trigger settings as the time path, with
                // EventNoOfEdges, EventSource and EventSlope in place of TimeDelay, which is not
                // sent here. EventNoOfEdges is appended by plain concatenation, with no culture
                // given.
                SendCommand(":TRIGger:ADVanced:DELay:EDLY:ARM:SOURce " + delaySetup.ArmSource.ToString() + ";:TRIGger:ADVanced:DELay:EDLY:ARM:SLOPe " + delaySetup.ArmSlope.ToString() + ";:TRIGger:ADVanced:DELay:EDLY:EVENt:DELay " + delaySetup.EventNoOfEdges + ";:TRIGger:ADVanced:DELay:EDLY:EVENt:SOURce " + delaySetup.EventSource.ToString() + ";:TRIGger:ADVanced:DELay:EDLY:EVENt:SLOPe " + delaySetup.EventSlope.ToString() + ";:TRIGger:ADVanced:DELay:EDLY:TRIGger:SOURce " + delaySetup.TriggerSource.ToString() + ";:TRIGger:ADVanced:DELay:EDLY:TRIGger:SLOPe " + delaySetup.TriggerSlope.ToString());
            }
        }
        #endregion
    }
}
