/*
 * Controls one data output channel of a VFAgM8000 instrument by building text commands that carry
 * the channel's Identifier and passing them to the inherited SendCommand, QueryString and
 * QueryDouble. Most getters return a fixed default when not Connected, and several setters skip
 * sending in that state. De-emphasis cursor signs are kept on the instrument as one comma list of
 * seven entries (PreCursor2, PreCursor1, PostCursor1 to PostCursor5), so each sign change reads
 * that list, edits one entry and writes the whole list back. ISI availability is probed once per
 * connection and cached in two fields, and a successful probe also pushes frequency and loss
 * limits into M8000IsiPointFactory. Turning ISI on forces the steepest transition time, while
 * m_TransitionTime keeps the caller's choice so it can be sent again when ISI is turned off.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFAgM8000DataOutChannel : VFAgM8000JitterOutChannel
    {
        /// <summary>
        /// Last transition time requested through SetTransionTime. It is stored even when nothing
        /// is sent (offline, or while ISI is on), and SetOutputIsiState(false) sends it again.
        /// </summary>
        private M8000TransitionTimeE m_TransitionTime;

        /// <summary>
        /// Cache flag for IsOutputIsiAvailable. While it is false, the next call probes the
        /// instrument again.
        /// </summary>
        private bool m_IsiAvailabilityQueried = false;
        /// <summary>
        /// Cached probe result. It starts as true, so SetTransionTime queries the ISI state even
        /// before any probe has run.
        /// </summary>
        private bool m_OutputIsiAvailable = true;

        public VFAgM8000DataOutChannel(VFAgM8000 parent, string identifier, bool isGroup = false)
            : base(parent, identifier, isGroup)
        {
        }

        public override void Connect()
        {
            // Connect clears only the query flag, so the next IsOutputIsiAvailable call probes
            // again. Until then, m_OutputIsiAvailable keeps the value from the previous session.
            m_IsiAvailabilityQueried = false;
            base.Connect();
        }

        public override void Disconnect()
        {
            // Disconnect restores both ISI cache fields to their initial values.
            m_IsiAvailabilityQueried = false;
            m_OutputIsiAvailable = true;
            base.Disconnect();
        }

        #region Data Out

        #region Query

        /// <summary>
        /// Treats any exception from the transition-time query as "not available", and offline as
        /// available. SetOutputIsiState uses this result to decide whether to touch the transition
        /// time at all.
        /// </summary>
        public bool IsTransitionAdjustmentAvailable()
        {
            if (Connected == false)
                return true;

            bool status = true;

            try
            {
                // The response is discarded; only whether the query throws matters.
                QueryString(String.Format(":SOUR:PULS:TRAN:FIX? '{0}'", Identifier));
            }
            catch
            {
                status = false;
            }

            return status;
        }

        public M8000TransitionTimeE GetTransionTime()
        {
            return m_TransitionTime;
        }

        /// <summary>
        /// When offline, the string "0" is parsed, so the result is 0. Online, int.Parse throws if
        /// the response is not a plain integer.
        /// </summary>
        public int GetDeEmphasisPresetRegister()
        {
            string resp = "0";
            if (Connected == true)
                resp = QueryString(String.Format(":OUTPut:DEEMphasis:SELect:PRESet? '{0}'", Identifier));
            return int.Parse(resp);
        }

        /// <summary>
        /// Returns the value of PreCursor. For BER Analyzers, the +/- value representation of PreCursor can be obtained by using GetCursorSignList()
        /// </summary>
        /// <param name="preCursor">1, 2</param>
        /// <returns></returns>
        public double GetDeEmphasisPreCursor(int preCursor)
        {
            double retVal = 0;
            // The instrument value is read as a magnitude, and its sign is taken from the cursor
            // sign list instead.
            string queryString = String.Format(":OUTPut:DEEMphasis:PRECursor{0}? '{1}'", preCursor, Identifier);

            if (Connected == true)
                retVal = Math.Abs(QueryDouble("PreCursor" + preCursor, queryString));

            //Note: GetCursorSignList()[0] equates to PreCursor 2, and GetCursorSignList()[1] equates to PreCursor 1.
            string[] signList = GetCursorSignList();
            // PreCursor1 maps to sign entry 1 and PreCursor2 to entry 0. For example, with a list
            // of "POS,NEG,..." and a queried 3.5, PreCursor1 returns -3.5.
            int index = 2 - preCursor;
            // Matches the sign text in either case, so "NEG" and "neg" responses both negate the
            // value.
            if (signList[index].Contains("NEG") || signList[index].Contains("neg"))
                retVal = -retVal;

            return retVal;
        }

        /// <summary>
        /// Returns the value of PostCursor. For BER Analyzers, the +/- value representation of PostCursor can be obtained by using GetCursorSignList()
        /// </summary>
        /// <param name="postCursor">1, 2, 3</param>
        /// <returns></returns>
        public double GetDeEmphasisPostCursor(int postCursor)
        {
            double retVal = 0;
            string queryString = String.Format(":OUTPut:DEEMphasis:POSTcursor{0}? '{1}'", postCursor, Identifier);

            if (Connected == true)
                retVal = Math.Abs(QueryDouble("PostCursor" + postCursor, queryString));

            //Note: GetCursorSignList()[0] equates to PreCursor 2, and GetCursorSignList()[1] equates to PreCursor 1.
            string[] signList = GetCursorSignList();
            // PostCursor n maps to sign entry n + 1, so PostCursor1 reads entry 2 and PostCursor3
            // reads entry 4.
            int index = postCursor + 1;
            if (signList[index].Contains("NEG") || signList[index].Contains("neg"))
                retVal = -retVal;

            return retVal;
        }

        private string[] GetCursorSignList()
        {
            // Offline default sign list: two positive pre-cursors, then five negative
            // post-cursors. CreateSignList edits this same list when offline.
            string response = "POS,POS,NEG,NEG,NEG,NEG,NEG";
            if (Connected == true)
                response = QueryString(String.Format(":OUTP:DEEM:CONF:SIGN? '{0}'", Identifier));

            // Returns the raw tokens with no trimming. Callers test them with Contains, so
            // surrounding whitespace does not matter.
            string[] signList = response.Split(new char[] { ',' });
            return signList;
        }

        public M8000CouplingE GetOutputCoupling()
        {
            if (Connected == false)
                return M8000CouplingE.DC;

            string response = QueryString(String.Format(":OUTP:COUP? '{0}'", Identifier));
            // Any response without "DC" is reported as AC.
            if (response.Contains("DC"))
                return M8000CouplingE.DC;
            return M8000CouplingE.AC;
        }

        public M8000PolarityE GetOutputPolarity()
        {
            if (Connected == false)
                return M8000PolarityE.NORMal;

            string response = QueryString(String.Format(":OUTP:POL? '{0}'", Identifier));
            // Any response without "NORM" is reported as inverted.
            if (response.Contains("NORM"))
                return M8000PolarityE.NORMal;
            return M8000PolarityE.INVerted;
        }

        public bool IsOutputIsiAvailable()
        {
            // The probe below changes the instrument (it switches ISI off), so it runs only once
            // per connection; later calls return the cached result.
            if (m_IsiAvailabilityQueried == false)
            {
                // The result is used without a null check, so this relies on m_Parent being a
                // VFAgM8000.
                VFAgM8000 parent = m_Parent as VFAgM8000;
                // The option check is evaluated first, so the ISI-off probe is only sent when the
                // AdjustableIsi option is installed.
                if (
                    parent.IsOptionInstalled(M8000OptionE.AdjustableIsi) &&
                    CheckIsiGenerationAvailability()
                    )
                {
                    m_OutputIsiAvailable = true;
                    // It is enough to do this 1 time, because the upper limit for all channels *are* the same is this M8000-Instance
                    M8000IsiPointFactory.SetFrequencyLimits(GetMinIsiFrequency(), GetMaxIsiFrequency());
                    M8000IsiPointFactory.SetInsertionLossLimits(GetMinIsiLoss(), GetMaxIsiLoss());
                }
                else
                {
                    m_OutputIsiAvailable = false;
                }

                m_IsiAvailabilityQueried = true;
            }
            return m_OutputIsiAvailable;
        }

        /// <summary>
        /// Probes ISI support by trying to switch ISI off. Any exception means "not available". The
        /// call also sends the stored transition time again if transition adjustment is available.
        /// </summary>
        private bool CheckIsiGenerationAvailability()
        {
            if (Connected == false)
                return true;  //We can always guess this if they are offline.

            // try to set the state -> if it fails, ISI is not available
            bool status = true;
            try
            {
                SetOutputIsiState(false);
            }
            catch
            {
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Gets the state of the ISI generation
        /// </summary>
        /// <returns>On/off value, where True is On and False is Off</returns>
        public bool GetOutputIsiState()
        {
            if (Connected == false)
                return false;  //We can always guess this if they are offline.

            string response = QueryString(String.Format(":SOUR:INT:ISYM? '{0}'", Identifier));
            // Accepts either numeric ("1") or text ("ON") forms of the state.
            if (response.Contains("1") || response.Contains("ON"))
                return true;
            return false;
        }

        public M8000IsiModeE GetOutputIsiMode()
        {
            if (Connected == false)
                return M8000IsiModeE.PONE;

            string response = QueryString(String.Format(":SOUR:INT:ISYM:MODE? '{0}'", Identifier));
            // Any response without "PONE" is reported as PTWO.
            if (response.Contains("PONE"))
                return M8000IsiModeE.PONE;
            return M8000IsiModeE.PTWO;
        }

        public double GetOutputIsiFrequency1()
        {
            if (Connected == false)
                return 1.0E9;

            string queryString = String.Format(":SOUR:INT:ISYM:FREQ1? '{0}'", Identifier);
            return QueryDouble("OutputIsiFrequency1", queryString);
        }

        public double GetOutputIsiFrequency2()
        {
            if (Connected == false)
                return 4.0E+9;

            string queryString = String.Format(":SOUR:INT:ISYM:FREQ2? '{0}'", Identifier);
            return QueryDouble("OutputIsiFrequency2", queryString);
        }

        public double GetOutputIsiInsertionLoss1()
        {
            if (Connected == false)
                return -1.0;

            string queryString = String.Format(":SOUR:INT:ISYM:ILOS1? '{0}'", Identifier);
            return QueryDouble("OutputIsiInsertionLoss1", queryString);
        }

        public double GetOutputIsiInsertionLoss2()
        {
            if (Connected == false)
                return -1.0;

            string queryString = String.Format(":SOUR:INT:ISYM:ILOS2? '{0}'", Identifier);
            return QueryDouble("OutputIsiInsertionLoss2", queryString);
        }

        public M8000IsiPresetE GetOutputIsiPreset()
        {
            // Offline default preset. Online, a response containing "CUST" is reported as CUSTom.
            if (Connected == false)
                return M8000IsiPresetE.M8048A_7_7inch;

            string response = QueryString(String.Format(":SOUR:INT:ISYM:PRES? '{0}'", Identifier));
            if (response.Contains("CUST"))
                return M8000IsiPresetE.CUSTom;

            M8000IsiPresetE retVal = M8000IsiPresetE.CUSTom;
            try
            {
                // Non-custom presets come back as a P-prefixed number. For example, "P3" becomes
                // "3" and is cast to the enum value 3. A parse failure is rethrown with the raw
                // response in the message.
                retVal = (M8000IsiPresetE)Int32.Parse(response.Replace("P", ""));
            }
            catch
            {
                throw new Exception("Could not parse M8020A response \"" + response + "\" from GetOutputIsiPreset() query to a valid M8000IsiPresetE enum.");
            }
            return retVal;
        }

        private double GetMinIsiFrequency()
        {
            // These four limit getters test Offline rather than Connected, so their fallback
            // depends on a different base-class property than the other getters.
            if (Offline == true)
                return 1.0E9;  //very specific value checked for in offline mode as a float

            string queryString = String.Format(":SOURce:INTerference:ISYMbol:FREQuency1? \"{0}\", MIN", Identifier);
            return QueryDouble("ISI min frequency", queryString);
        }

        private double GetMaxIsiFrequency()
        {
            if (Offline == true)
                return 16.0E9;  //very specific value checked for in offline mode as a float

            string queryString = String.Format(":SOURce:INTerference:ISYMbol:FREQuency1? \"{0}\", MAX", Identifier);
            return QueryDouble("ISI max frequency", queryString);
        }

        private double GetMinIsiLoss()
        {
            if (Offline == true)
                return -25;  //very specific value checked for in offline mode as a float

            string queryString = String.Format(":SOURce:INTerference:ISYMbol:ILOSs1? \"{0}\", MIN", Identifier);
            return QueryDouble("ISI min loss", queryString);
        }

        private double GetMaxIsiLoss()
        {
            if (Offline == true)
                return 0;  //very specific value checked for in offline mode as a float

            string queryString = String.Format(":SOURce:INTerference:ISYMbol:ILOSs1? \"{0}\", MAX", Identifier);
            return QueryDouble("ISI max loss", queryString);
        }

        #endregion

        #region Setter

        public void SetTransionTime(M8000TransitionTimeE transTime)
        {
            // The value is stored before any early return, so SetOutputIsiState can still send it
            // once ISI is switched off.
            m_TransitionTime = transTime;

            if (Connected == false)
                return;
            //Not possible to set Transition-Time when ISI is turned ON
            if (m_OutputIsiAvailable && GetOutputIsiState() == true)
                return;

            this.SendCommand(String.Format(":SOUR:PULS:TRAN:FIX '{0}',{1}", Identifier, transTime));
        }

        public void SetOutputCoupling(M8000CouplingE coupling)
        {
            if (Connected == false)
                return;

            this.SendCommand(String.Format(":OUTP:COUP '{0}',{1}", Identifier, coupling));
        }

        public void SetOutputPolarity(M8000PolarityE polarity)
        {
            // Unlike SetOutputCoupling, this sends without checking Connected.
            this.SendCommand(String.Format(":OUTP:POL '{0}',{1}", Identifier, polarity));
        }

        public void SetAllPresetRegisters(double pre1, double post1, double pre2 = 0, double post2 = 0, double post3 = 0,
                                          double post4 = 0, double post5 = 0)
        {
            // Writes registers 0 through 30, which is 31 calls. Each call sends the magnitudes and
            // then two sign updates.
            for(int i = 0; i < 31; i++)
            {
                SetPresetRegister(i, pre1, post1, pre2, post2, post3, post4, post5);
            }
        }

        public void SetPresetRegister(int regNumber, double pre1, double post1, double pre2 = 0, double post2 = 0, double post3 = 0,
                                      double post4 = 0, double post5 = 0)
        {
            // The instrument order is PreCursor2, PreCursor1, PostCursor1 to PostCursor5, which is
            // why pre2 comes before pre1. Only magnitudes are sent; signs are written separately
            // below.
            SendCommand(String.Format(":OUTP:DEEM:PRES '{0}',{1},{2},{3},{4},{5},{6},{7},{8}", 
                                                       Identifier,
                                                       regNumber,
                                                       Math.Abs(pre2),
                                                       Math.Abs(pre1),
                                                       Math.Abs(post1),
                                                       Math.Abs(post2),
                                                       Math.Abs(post3),
                                                       Math.Abs(post4),
                                                       Math.Abs(post5)));

            //set all pre cursors with the same sign
            if (pre1 < 0)
                SetDeEmphasisPreCursorSign(1, M8000DeEmphasisSignE.neg);
            else
                SetDeEmphasisPreCursorSign(1, M8000DeEmphasisSignE.pos);

            //set all post cursors with the same sign            
            if (post1 < 0)
                SetDeEmphasisPostCursorSign(1, M8000DeEmphasisSignE.neg);
            else
                SetDeEmphasisPostCursorSign(1, M8000DeEmphasisSignE.pos);
        }

        /// <summary>
        /// Sets the crossover window of the eye diagram to a horizontal position between 0.1 Unit Interval (UI) 
        /// to 0.9 UI, and within 0.1 UI variance of the center of the eye.  This is only supported on the M8020A.
        /// </summary>
        /// <param name="crossoverPoint">Value between 0.1 and 0.9</param>
        public void SetEyeCrossoverPoint(double crossoverPoint)
        {
            // The value is formatted as given, with no range check against 0.1 to 0.9.
            SendCommand(String.Format(":OUTP:DATA:XOVer '{0}',{1}", Identifier, crossoverPoint));
        }

        public void SetOutputDelay(double delay)
        {
            this.SendCommand(String.Format(":SOUR:PULS:DEL '{0}',{1}", Identifier, delay));
        }

        #region De-emphasis

        public M8000DeEmphasisUnitE GetDeEmphasisUnit()
        {
            if (Connected == false)
                return M8000DeEmphasisUnitE.DB;

            string response = QueryString(String.Format(":OUTP:DEEM:UNIT? '{0}'", Identifier));
            // Any response without "PCT" is reported as dB.
            if (response.Contains("PCT"))
                return M8000DeEmphasisUnitE.PCT;
            return M8000DeEmphasisUnitE.DB;
        }

        public void SetDeEmphasisUnit(M8000DeEmphasisUnitE unit)
        {
            this.SendCommand(String.Format(":OUTP:DEEM:UNIT '{0}',{1}", Identifier, unit));
        }

        private void SetDeEmphasisPostCursorSign(int postCursor, M8000DeEmphasisSignE sign)
        {
            if (postCursor < 1 && postCursor > 5)
                throw new Exception("SetDeEmphasisPostCursorSign, postCurser of " + postCursor + "out of range. Valid range is 1 - 5.");

            // The list is read from the instrument (or taken from the offline default), and only
            // entry postCursor + 1 is replaced.
            string cursorSource = CreateSignList(postCursor, false, sign);

            this.SendCommand(String.Format(":OUTP:DEEM:CONF:SIGN '{0}',{1}", Identifier, cursorSource));
        }

        /// <summary>
        /// When sending a value &gt; 0, then polarity is POSITIVE.
        /// 
        /// When sending a value &lt;= 0, then polarity is NEGATIVE.
        /// </summary>
        /// <param name="postCursor">1, 2, 3</param>
        /// <param name="value"></param>
        public void SetDeEmphasisPostCursor(int postCursor, double value)
        {
            // A value of exactly 0 is treated as negative here, while SetDeEmphasisPreCursor
            // treats 0 as positive.
            M8000DeEmphasisSignE val = value > 0 ? M8000DeEmphasisSignE.pos : M8000DeEmphasisSignE.neg;
            string cursorSource = CreateSignList(postCursor, false, val);
            string signCmd = String.Format(":OUTP:DEEM:CONF:SIGN '{0}',{1}", Identifier, cursorSource);
            string valueCmd = String.Format(":OUTP:DEEM:POST{0} '{1}',{2}", postCursor, Identifier, Math.Abs(value));
            // The sign list is sent before the magnitude in a single command string, so the
            // absolute value is applied under the sign just written.
            this.SendCommand(signCmd + "; " + valueCmd);
        }

        public void SetDeEmphasisPreCursorSign(int preCursor, M8000DeEmphasisSignE sign)
        {
            if (preCursor < 1 && preCursor > 2)
                throw new Exception("SetDeEmphasisPreCursorSign, pretCurser " + preCursor + " out of range. Valid range is 1 - 2.");

            // The list is read first, and only entry 2 - preCursor is replaced.
            string cursorSource = CreateSignList(preCursor, true, sign);

            this.SendCommand(String.Format(":OUTP:DEEM:CONF:SIGN '{0}',{1}", Identifier, cursorSource));
        }

        /// <summary>
        /// Builds the full seven-entry sign list to send back. For example, cursor 2 as a
        /// post-cursor with sign neg turns "POS,POS,POS,..." into "POS,POS,POS,NEG,...", changing
        /// entry 3.
        /// </summary>
        private string CreateSignList(int cursor, bool isPreCursor, M8000DeEmphasisSignE sign)
        {
            string retVal = "POS,POS,NEG,NEG,NEG,NEG,NEG"; 
            string[] signList = GetCursorSignList();

            if (isPreCursor == true)
            {
                if (sign == M8000DeEmphasisSignE.pos)
                    signList[2 - cursor] = "POS";
                else
                    signList[2 - cursor] = "NEG";
            }
            else
            {
                if (sign == M8000DeEmphasisSignE.pos)
                    signList[cursor + 1] = "POS";
                else
                    signList[cursor + 1] = "NEG";
            }

            // The initial value of retVal is always overwritten by the joined list.
            retVal = String.Join(",", signList);

            return retVal;
        }

        public void SetDeEmphasisPreCursor(int preCursor, double value)
        {
            // Zero counts as positive for pre-cursors.
            M8000DeEmphasisSignE sign = value >= 0 ? M8000DeEmphasisSignE.pos : M8000DeEmphasisSignE.neg;
            string cursorSource = CreateSignList(preCursor, true, sign);
            string signCmd = String.Format(":OUTP:DEEM:CONF:SIGN '{0}',{1}", Identifier, cursorSource);
            string valueCmd = String.Format(":OUTP:DEEM:PREC{0} '{1}',{2}", preCursor, Identifier, Math.Abs(value));
            this.SendCommand(signCmd + "; " + valueCmd);
        }

        public void SetDeEmphasisPostCursorDB(int postCursor, double valueDB)
        {
            // The unit is sent first, so the value that follows is interpreted in dB. The three
            // sibling methods below follow the same order.
            SetDeEmphasisUnit(M8000DeEmphasisUnitE.DB);
            SetDeEmphasisPostCursor(postCursor, valueDB);
        }

        public void SetDeEmphasisPostCursorPercent(int postCursor, double valuePercent)
        {
            SetDeEmphasisUnit(M8000DeEmphasisUnitE.PCT);
            SetDeEmphasisPostCursor(postCursor, valuePercent);
        }

        public void SetDeEmphasisPreCursorDB(int preCursor, double valueDB)
        {
            SetDeEmphasisUnit(M8000DeEmphasisUnitE.DB);
            SetDeEmphasisPreCursor(preCursor, valueDB);
        }

        public void SetDeEmphasisPreCursorPercent(int preCursor, double valuePercent)
        {
            SetDeEmphasisUnit(M8000DeEmphasisUnitE.PCT);
            SetDeEmphasisPreCursor(preCursor, valuePercent);
        }

        #endregion

        #region Differential Mode

        public void SetOutputInterferenceLowFrequency(double frequency)
        {
            SendCommand(String.Format(":SOUR:INT:LFR '{0}',{1}", Identifier, frequency));
        }

        public void SetOutputCommonModeInterferenceFrequencySource(M8000InterferenceFrequenceSourceE frequencySource)
        {
            SendCommand(String.Format(":SOUR:INT:CMOD:SOUR '{0}',{1}", Identifier, frequencySource));
        }

        public void SetOutputDifferentialModeInterferenceFrequencySource(M8000InterferenceFrequenceSourceE frequencySource)
        {
            SendCommand(String.Format(":SOUR:INT:DMOD:SOUR '{0}',{1}", Identifier, frequencySource));
        }

        public void SetOutputInterferenceHighFrequency(double frequency)
        {
            SendCommand(String.Format(":SOUR:INT:HFR '{0}',{1}", Identifier, frequency));
        }

        public void SetOutputCommonModeInterferenceState(bool enable)
        {
            // The ON/OFF text is derived from the bool. The other interference setters pass their
            // value or enum name through unchanged.
            SendCommand(String.Format(":SOUR:INT:CMOD '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
        }

        public void SetOutputDifferentialModeInterferenceState(bool enable)
        {
            SendCommand(String.Format(":SOUR:INT:DMOD '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
        }

        public void SetOutputCommonModeInterferenceAmplitude(double amplitude)
        {
            SendCommand(String.Format(":SOUR:INT:CMOD:AMPL '{0}',{1}", Identifier, amplitude));
        }

        public void SetOutputDifferentialModeInterferenceAmplitude(double amplitude)
        {
            SendCommand(String.Format(":SOUR:INT:DMOD:AMPL '{0}',{1}", Identifier, amplitude));
        }

        #endregion

        #region ISI Settings
        public void SetOutputIsiState(bool state)
        {
            // The stored transition time is reapplied only when the instrument accepts the
            // transition query. Otherwise, switching ISI only sends the ISI command itself.
            if (state == true)
            {
                // Steepest transition is sent before ISI is switched on, since SetTransionTime
                // refuses to send while ISI is on. The stored transition time is kept so it can
                // be restored when ISI is turned off.
                if (IsTransitionAdjustmentAvailable())
                {
                    //Need to make sure the transition time is set to steepest when ISI is turned ON
                    M8000TransitionTimeE storedTransitionTime = m_TransitionTime;
                    // SetTransionTime overwrites m_TransitionTime, so the saved copy is written
                    // back on the next line.
                    SetTransionTime(M8000TransitionTimeE.STEep);
                    m_TransitionTime = storedTransitionTime;
                }

                SendCommand(String.Format(":SOUR:INT:ISYM '{0}',{1}", Identifier, "ON"));
            }
            else
            {
                // ISI is switched off before the stored transition time is sent, because
                // SetTransionTime skips sending while ISI reports on.
                SendCommand(String.Format(":SOUR:INT:ISYM '{0}',{1}", Identifier, "OFF"));

                if (IsTransitionAdjustmentAvailable())
                {
                    SetTransionTime(m_TransitionTime);
                }
            }
        }

        private void SetOutputIsiMode(M8000IsiModeE mode)
        {
            // The mode is sent as its enum name, for example PONE or PTWO.
            SendCommand(String.Format(":SOUR:INT:ISYM:MODE '{0}',{1}", Identifier, mode.ToString()));
        }

        public void SetOutputIsiPreset(M8000IsiPresetE preset)
        {
            if (preset == M8000IsiPresetE.CUSTom)
                SendCommand(String.Format(":SOUR:INT:ISYM:PRES '{0}',{1}", Identifier, preset));
            else
                SendCommand(String.Format(":SOUR:INT:ISYM:PRES '{0}',P{1}", Identifier, preset.GetHashCode()));
        }

        public void SetOutputIsiCustomChannel(M8000IsiChannel customChannel)
        {
            // The preset is switched to CUSTom before the point count is checked. A channel with
            // zero or three or more points therefore still leaves the preset set to custom before
            // the exception is thrown.
            SetOutputIsiPreset(M8000IsiPresetE.CUSTom);

            M8000IsiPoint[] points = customChannel.GetIsiPoints();
            // One point uses PONE mode with FREQ1/ILOS1. Two points use PTWO mode and also fill
            // FREQ2/ILOS2.
            if (points.Length == 1)
            {
                SetOutputIsiMode(M8000IsiModeE.PONE);
                SetOutputIsiPoint(points[0]);
            }
            else if (points.Length == 2)
            {
                SetOutputIsiMode(M8000IsiModeE.PTWO);
                SetOutputIsiTwoPoints(points[0], points[1]);
            }
            else
                throw new Exception(string.Format("Received {0} points, but only one or two points can be processed", points.Length));
        }

        private void SetOutputIsiPoint(M8000IsiPoint point)
        {
            string cmdOne = string.Format(":SOUR:INT:ISYM:FREQ1 '{0}',{1}", Identifier, point.Frequency);
            string cmdTwo = string.Format(":SOUR:INT:ISYM:ILOS1 '{0}',{1}", Identifier, point.InsertionLoss);
            // Frequency and loss are joined into one command string, so both parts of a point are
            // sent together.
            SendCommand(cmdOne + "; " + cmdTwo);
        }

        private void SetOutputIsiTwoPoints(M8000IsiPoint point1, M8000IsiPoint point2)
        {
            string cmdOne = string.Format(":SOUR:INT:ISYM:FREQ1 '{0}',{1}", Identifier, point1.Frequency);
            string cmdTwo = string.Format(":SOUR:INT:ISYM:ILOS1 '{0}',{1}", Identifier, point1.InsertionLoss);
            string cmdThree = string.Format(":SOUR:INT:ISYM:FREQ2 '{0}',{1}", Identifier, point2.Frequency);
            string cmdFour = string.Format(":SOUR:INT:ISYM:ILOS2 '{0}',{1}", Identifier, point2.InsertionLoss);
            SendCommand(string.Format("{0}; {1}; {2}; {3}", cmdOne, cmdTwo, cmdThree, cmdFour));
        }
        #endregion

        public void SetOutputAmplitudeAutoRange(bool enable)
        {
            SendCommand(String.Format(":VOLT:RANG:AUTO '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
        }

        public void SetOutputAmplitudeRange(M8000DataOutAmpRangeE range)
        {
            // The range is sent as R followed by the enum's integer value. For example, a member
            // with value 2 is sent as "R2".
            SendCommand(String.Format(":VOLT:RANG '{0}',{1}", Identifier, "R" + (int)range));
        }

        public void SetOutputErrorInsertionState(bool enable )
        {
            SendCommand(String.Format(":OUTP:EINS:STAT '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
        }

        public void SetOutputErrorInsertionRatio(bool enable, M8000ErrorAddRatio errorAddRatio)
        {
            // Only the ratio is sent; the enable argument is not part of the command.
            SendCommand(String.Format(":OUTP:EINS:RAT '{0}',{1}", Identifier, errorAddRatio));
        }

        public void InsertSingleBitError()
        {
            SendCommand(String.Format(":OUTP:EINS:ONCE '{0}'", Identifier));
        }
        #endregion

        #endregion

        #region Data Jitter

        #region Sweep

        public void SetJitterSweepState(bool enable)
        {
            SendCommand(String.Format(":SOUR:JITT:SWE '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
        }

        public M8000JitterSweepDistanceE GetJitterSweepStepDistance()
        {
            if (Connected == true)
            {
                string response = QueryString(String.Format(":SOUR:JITT:SWE:STEP:DIST? '{0}'", Identifier));
                // Any response without "AUTO" is reported as equidistant, which is also the
                // offline default.
                if (response.Contains("AUTO"))
                    return M8000JitterSweepDistanceE.AUTOmatic;
                return M8000JitterSweepDistanceE.EQUidistant;
            }

            return M8000JitterSweepDistanceE.EQUidistant;
        }

        public double GetJitterSweepStopFrequency()
        {
            if (Connected == false)
                return 33000;

            string queryString = String.Format(":SOUR:JITT:SWE:FREQ:STOP? '{0}'", Identifier);
            return QueryDouble("PJ2 Sweep Stop Frequency", queryString);
        }

        public bool GetJitterSweepState()
        {
            if (Connected == false)
                return false;

            string queryString = String.Format(":SOUR:JITT:SWE? '{0}'", Identifier);
            string response = QueryString(queryString);
            // A sweep counts as running when the response starts with "STAR" or is exactly "1".
            // Any other text, including one with trailing whitespace, reads as false.
            return response.StartsWith("STAR") || response.Equals("1");
        }

        public void SetJitterSweepLevelMode(M8000JitterSweepAmplitudeModeE amplitudeMode)
        {
            SendCommand(String.Format(":SOUR:JITT:SWE:AMPL:MODE '{0}',{1}", Identifier, amplitudeMode));
        }

        public void SetJitterSweepLevel(double level)
        {
            SendCommand(String.Format(":SOUR:JITT:SWE:AMPL '{0}',{1}", Identifier, level));
        }

        public void SetJitterSweepStartFrequency(double frequency)
        {
            SendCommand(String.Format(":SOUR:JITT:SWE:FREQ:STAR '{0}',{1}", Identifier, frequency));
        }

        public void SetJitterSweepStopFrequency(double frequency)
        {
            SendCommand(String.Format(":SOUR:JITT:SWE:FREQ:STOP '{0}',{1}", Identifier, frequency));
        }

        public void SetJitterSweepNumberOfSteps(int steps)
        {
            SendCommand(String.Format(":SOUR:JITT:SWE:STEP '{0}',{1}", Identifier, steps));
        }

        public void SelectJitterSweepDataFile(string profileFile)
        {
            // The profile file name is wrapped in double quotes, while the channel Identifier uses
            // single quotes.
            SendCommand(String.Format(":SOUR:JITT:SWE:DATA:FILE '{0}',\"{1}\"", Identifier, profileFile));
        }

        public void SetJitterSweepStepDistance(M8000JitterSweepDistanceE stepDistance)
        {
            SendCommand(String.Format(":SOUR:JITT:SWE:STEP:DIST '{0}',{1}", Identifier, stepDistance));
        }

        public void SetJitterSweepTime(double time)
        {
            SendCommand(String.Format(":SOUR:JITT:SWE:TIME '{0}',{1}", Identifier, time));
        }
        #endregion


        #endregion
    }
}
