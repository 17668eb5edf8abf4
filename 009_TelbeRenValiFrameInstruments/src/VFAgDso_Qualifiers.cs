/*
 * Controls an oscilloscope over VISA by sending SCPI command strings and parsing the replies. It
 * covers the jitter trend display, RJ/DJ separated-jitter measurement and its settings, single
 * voltage and DDPWS measurements, histogram window, mode and statistics, and timebase settings.
 * The separated-jitter methods store their parsed result in m_SeparatedJitterData, and
 * GetSeparatedJitterData hands that record out later. Each measurement comes as a pair. The setup
 * variant configures and adds the measurement and then queries it. The Repeated variant only
 * clears the display, waits and queries again. Many methods first check Offline or Connected and
 * then return fixed values or send nothing.
 */
using TelbeRen.ValiFrame.Log2;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope
    {
        #region Jitter Trend

        /// <summary>
        /// Sends smoothing, then vertical scaling, then the on/off state, so the trend is switched
        /// on only after its display parameters are set. Offset and range use the invariant
        /// culture, so 0.5 is sent as "0.5" and never as "0,5".
        /// </summary>
        [InstrumentOption("E2681A Jitter Analysis Software or N5400A/N5401A EZJIT+")]
        public void SetJitterTrend(VFScopeJitterTrendSetup setup)
        {
            if(setup.Smoothing)
            {
                // The smoothing point count is sent only on the smoothing branch and goes out
                // before smoothing is enabled.
                SendCommand(":MEASure:JITTer:TRENd:SMOoth:POINts " + setup.SmoothingPoints);
                SendCommand(":MEASure:JITTer:TRENd:SMOoth 1");
            }
            else
            {
                SendCommand(":MEASure:JITTer:TRENd:SMOoth 0");
            }

            if(setup.ManualScaling)
            {
                // Offset and range are sent only after switching to manual scaling; in automatic
                // mode they are not sent at all.
                SendCommand(":MEASure:JITTer:TRENd:VERTical MANual");
                SendCommand(":MEASure:JITTer:TRENd:VERTical:OFFSet " + setup.Offset.ToString(CultureInfo.InvariantCulture));
                SendCommand(":MEASure:JITTer:TRENd:VERTical:RANGe " + setup.Range.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                SendCommand(":MEASure:JITTer:TRENd:VERTical AUTOmatic");
            }

            if(setup.State)
            {
            SendCommand(":MEASure:JITTer:TRENd 1");
        }
            else
            {
                SendCommand(":MEASure:JITTer:TRENd 0");
            }
        }

        #endregion

        #region Separated Jitter Measurement

        /// <summary>
        /// Single-acquisition form: one :DIG before the RJ/DJ query.
        /// </summary>
        public bool MeasureSeparatedJitter()
        {
            return MeasureSeparatedJitter(1);
        }

        // uses average of separated jitter measurements
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool MeasureSeparatedJitter(int averages)
        {
            // The stored record is replaced before any command is sent. If a query or parse fails,
            // GetSeparatedJitterData therefore sees this fresh NaN record and not a result from an
            // earlier run.
            m_SeparatedJitterData = new VFSeparatedJitterData(double.NaN);
            if (this.Connected)
            {
                string[] results = { "" };
                try
                {
                    // clear screen 
                    SendCommand(":CDIS");
                    // Waits a fixed 100 ms between clearing the display and enabling RJ/DJ. The
                    // loop below adds 50 ms after each :DIG, so averages = 3 gives three
                    // acquisitions and 150 ms of extra waiting. With averages of 0 or less, no
                    // :DIG is sent and the instrument is queried straight away.
                    System.Threading.Thread.Sleep(100);
                    SendCommand(":MEASure:RJDJ:STATe ON");
                    // accumulate and average
                    for (int i = averages; i > 0; i--)
                    {
                        SendCommand(":DIG");
                        System.Threading.Thread.Sleep(50);
                    }
                    // The reply is one comma-separated list, which the splitter reads as label,
                    // value and status-code triples.
                    results = QueryString(":MEASure:RJDJ:ALL?").Split(',');
                    m_SeparatedJitterData = SplitJitterStringIntoSepartedValues(results);
                }
                catch
                {
                    // Any exception, whether from the instrument call or from int.Parse inside the
                    // splitter, becomes a false result. m_SeparatedJitterData then keeps the
                    // record created at the top.
                    return false;
                }
            }
            else
            {
                // fake data for offline mode
                m_SeparatedJitterData = new VFSeparatedJitterData(5e-12);
                // The record is marked as measured so that GetSeparatedJitterData returns the
                // 5e-12 values while the instrument is not connected.
                m_SeparatedJitterData.ContainsMeasuredValues = true;
            }
            return true;
        }

        /// <summary>
        /// Repeats :DIG plus a full RJ/DJ query until one of three things happens: the reported
        /// transition count reaches transitions, it falls below the previous reading, or maxRun
        /// runs out. maxRun is spent only on passes where the count did not change. The method
        /// returns true on every path that does not throw.
        /// </summary>
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool MeasureSeparatedJitterT(int transitions, int maxRun)
        {
            // This is the baseline that the next reading's transition count is compared with. It
            // starts at 0.
            int lastTransitions = 0;

            if (this.Connected)
            {
                // Clearing the flag keeps the baseline at 0 on the first pass, so a result left
                // over from an earlier call is not taken as progress.
                m_SeparatedJitterData.ContainsMeasuredValues = false;
                try
                {
                    // clear screen
                    SendCommand(":CDIS");
                    SendCommand(":MEASure:RJDJ:STATe ON");
                    // The loop also ends when the count drops below the baseline, for example 900
                    // after 1200, because the last condition fails.
                    do
                    {
                        // From the second pass on, the previous reading becomes the baseline. A
                        // reading with no valid entry leaves ContainsMeasuredValues unset and so
                        // does not move the baseline.
                        if (m_SeparatedJitterData.ContainsMeasuredValues) lastTransitions = m_SeparatedJitterData.Transitions;
                        // accumulate
                        SendCommand(":DIG");
                        System.Threading.Thread.Sleep(10);
                        string[] results = QueryString(":MEASure:RJDJ:ALL?").Split(',');
                        m_SeparatedJitterData = SplitJitterStringIntoSepartedValues(results);
                        // An unchanged count costs one run. If the error code says there were too
                        // few transitions or large duty distortion, the remaining budget is halved
                        // first. Example: maxRun 8 with that code goes to 4 and then 3; without
                        // it, 8 goes to 7.
                        if (m_SeparatedJitterData.Transitions == lastTransitions)
                        {
                            // no progress since last measurement, decrease run length count
                            if ((m_SeparatedJitterData.ErrorCode == VFSeparatedJitterErrorCodeE.FewerTransitionsThanExpected) || (m_SeparatedJitterData.ErrorCode == VFSeparatedJitterErrorCodeE.LargeDutyDistortionMayProduceInaccurateResult))
                            {
                                // Integer division: maxRun 1 becomes 0 and then -1, which ends the
                                // loop. Odd values round down, so 5 becomes 2 and then 1.
                                maxRun = maxRun / 2;
                            }
                            maxRun--;
                        }
                    }
                    while ((m_SeparatedJitterData.Transitions < transitions) && (m_SeparatedJitterData.Transitions >= lastTransitions) && (maxRun > 0));
                }
                catch
                {
                    // Unlike MeasureSeparatedJitter, which returns false, this method reports any
                    // failure as an ApplicationException.
                    throw new ApplicationException("Could not measure jitter!");
                }
            }
            else
            {
                // fake data for offline mode
                m_SeparatedJitterData = new VFSeparatedJitterData(double.NaN);
            }
            // In the not-connected branch above, the NaN record is not marked as measured.
            // GetSeparatedJitterData then returns a NaN record for it.
            return true;
        }

        /// <summary>
        /// Treats each index val as a possible label, with results[val + 1] as its value and
        /// results[val + 2] as its status code. Only status codes of 0 or 1 cause a value to be
        /// stored; fields that are not matched keep the NaN from the constructor. Matching uses
        /// case-sensitive substring tests, so "DDJ" does not satisfy the lowercase "dd" test of the
        /// DJ branch. Numeric fields such as 1.2E-12 contain none of the keys, so they are not
        /// mistaken for labels.
        /// </summary>
        private VFSeparatedJitterData SplitJitterStringIntoSepartedValues(string[] results)
        {
            VFSeparatedJitterData outVal = new VFSeparatedJitterData(double.NaN);
            // The bound keeps val + 2 inside the array. With 9 elements, val runs from 0 to 6, and
            // the last triple read is elements 6, 7 and 8.
            for (int val = 0; val < (results.Length) - 2; val++) // last 3 values are suffixes
            {
                if (results[val].Contains("TJ"))
                {
                    // int.Parse throws FormatException on a non-integer status field, and the
                    // callers turn that into their own failure result.
                    int errorCode = int.Parse(results[val + 2]);
                    // The TJ status is copied into ErrorCode whether or not it passes the status
                    // test. GetSeparatedJitterData can then report why there are no values.
                    outVal.ErrorCode = (VFSeparatedJitterErrorCodeE)errorCode;
                    if(errorCode <= 1)
                    {
                        string s = results[val];
                        // The bit error rate sits in the label's parentheses. "TJ(1E-12)" becomes
                        // "1E-12)" after the substring, then "1E-12" after the trim. A label
                        // without '(' gives IndexOf -1, so the whole label is kept and ParseValue
                        // turns it into NaN.
                        s = s.Substring(s.IndexOf('(')+1);
                        s = s.TrimEnd(')');
                        outVal.TotalJitterBitErrorRate = ParseValue(s);
                        outVal.TotalJitter = ParseValue(results[val + 1]);
                        outVal.ContainsMeasuredValues = true;
                    }
                }
                // Labels containing "Scope" are left to the last branch, so the instrument's own
                // RJ rms does not overwrite the separated RJ value.
                if (results[val].Contains("RJ") && !results[val].Contains("Scope") && results[val].Contains("rms"))
                {
                    if (int.Parse(results[val + 2]) <= 1)
                    {
                        outVal.RandomJitterRootMeanSquare = ParseValue(results[val + 1]);
                        outVal.ContainsMeasuredValues = true;
                    }
                }
                // Accepts both the "d-d" and "dd" spellings of the dual-Dirac suffix.
                if (results[val].Contains("DJ") && ((results[val].Contains("d-d") || results[val].Contains("dd"))))
                {
                    if (int.Parse(results[val + 2]) <= 1)
                    {
                        outVal.DeterministicJitterDualDiracDelta = ParseValue(results[val + 1]);
                        outVal.ContainsMeasuredValues = true;
                    }
                }
                if (results[val].Contains("PJ") && results[val].Contains("rms"))
                {
                    if (int.Parse(results[val + 2]) <= 1)
                    {
                        outVal.PeriodicJitterRootMeanSquare = ParseValue(results[val + 1]);
                        outVal.ContainsMeasuredValues = true;
                    }
                }
                if (results[val].Contains("PJ") && ((results[val].Contains("d-d") || results[val].Contains("dd"))))
                {
                    if (int.Parse(results[val + 2]) <= 1)
                    {
                        outVal.PeriodicJitterDualDiracDelta = ParseValue(results[val + 1]);
                        outVal.ContainsMeasuredValues = true;
                    }
                }
                if (results[val].Contains("BUJ") && ((results[val].Contains("d-d") || results[val].Contains("dd"))))
                {
                    if (int.Parse(results[val + 2]) <= 1)
                    {
                        outVal.BoundedUncorrelatedJitterDualDiracDelta = ParseValue(results[val + 1]);
                        outVal.ContainsMeasuredValues = true;
                    }
                }
                // The peak-to-peak suffix is accepted as "p-p" or "pp", in the same way as ISI
                // below.
                if (results[val].Contains("DDJ") && ((results[val].Contains("p-p") || results[val].Contains("pp"))))
                {
                    if (int.Parse(results[val + 2]) <= 1)
                    {
                        outVal.DataDependentJitterPeakToPeak = ParseValue(results[val + 1]);
                        outVal.ContainsMeasuredValues = true;
                    }
                }
                if (results[val].Contains("DCD"))
                {
                    if (int.Parse(results[val + 2]) <= 1)
                    {
                        outVal.DutyCycleDistortion = ParseValue(results[val + 1]);
                        outVal.ContainsMeasuredValues = true;
                    }
                }
                if (results[val].Contains("ISI") && ((results[val].Contains("p-p") || results[val].Contains("pp"))))
                {
                    if (int.Parse(results[val + 2]) <= 1)
                    {
                        outVal.InterSymbolInterferencePeakToPeak = ParseValue(results[val + 1]);
                        outVal.ContainsMeasuredValues = true;
                    }
                }
                if (results[val].Contains("Transitions"))
                {
                    if (int.Parse(results[val + 2]) <= 1)
                    {
                        // The value is parsed as a double and cast to int, so "1024" gives 1024
                        // transitions. MeasureSeparatedJitterT compares this count across passes.
                        outVal.Transitions = (int)ParseValue(results[val + 1]);
                        outVal.ContainsMeasuredValues = true;
                    }
                }
                if (results[val].Contains("Scope RJrms"))
                {
                    if (int.Parse(results[val + 2]) <= 1)
                    {
                        // This field does not set ContainsMeasuredValues. A reply whose only valid
                        // entry is Scope RJrms therefore counts as not measured.
                        outVal.ScopeRJrms = ParseValue(results[val + 1]);
                    }
                }
            }
            return outVal;
        }

        private double ParseValue(string sVal)
        {
            double val;
            // Parsing uses the invariant culture. Empty or unparsable text becomes NaN instead of
            // throwing, unlike the int.Parse calls on the status fields.
            if (!double.TryParse(sVal, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
            {
                val = Double.NaN;
            }
            return val;
        }

        /// <summary>
        /// Returns true in both branches, so callers must check ContainsMeasuredValues on the
        /// record they get back. m_SeparatedJitterData is not changed here, so repeated calls
        /// return the same data.
        /// </summary>
        public bool GetSeparatedJitterData ( out VFSeparatedJitterData separatedJitterData)
        {
            if (m_SeparatedJitterData.ContainsMeasuredValues) // MeasureSeparatedJitter has been performed since last call of GetSeparatedJitterData
            {
                separatedJitterData = m_SeparatedJitterData;
                return true;
            }
            else
            {
                separatedJitterData = new VFSeparatedJitterData(double.NaN);
                // A fresh NaN record is handed out, carrying the stored error code only when that
                // code is not Result_Correct.
                if (m_SeparatedJitterData.ErrorCode != VFSeparatedJitterErrorCodeE.Result_Correct) separatedJitterData.ErrorCode = m_SeparatedJitterData.ErrorCode;
            }
            return true;
        }

        #endregion

        #region EZJIT+
        /// <summary>
        /// The enum member name is appended through ToString, so the member names are the literal
        /// tokens the instrument receives. SetRjDjBandwidth and SetRjDjSource follow the same
        /// pattern. Offline, nothing is sent and true is returned.
        /// </summary>
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool SetBER(EzJitBerE ber)
        {
            if (this.Offline) return true;
            SendCommand(":MEASure:RJDJ:BER " + ber);
            return true;
        }
        /// <summary>
        /// Only the arguments of the chosen mode are used. Arbitrary with isiLead 3 and isiLag 5
        /// sends ":MEAS:RJDJ:PLEN ARB, 3, 5", and FixedLength with 127 sends ":MEAS:RJDJ:PLEN 127".
        /// Any other enum value sends nothing and still returns true.
        /// </summary>
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool SetDataLength(EzJitDataLengthModeE mode, int isiLead, int isiLag, int numberOfBits)
        {
            if (this.Offline) return true;

            switch (mode)
            {
                case EzJitDataLengthModeE.Arbitrary: SendCommand(":MEAS:RJDJ:PLEN ARB, " + isiLead + ", " + isiLag);
                    break;
                case EzJitDataLengthModeE.Auto: SendCommand(":MEAS:RJDJ:PLEN AUTO");
                    break;
                case EzJitDataLengthModeE.FixedLength: SendCommand(":MEAS:RJDJ:PLEN " + numberOfBits);
                    break;
            }

            return true;
        }
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool SetRjDjBandwidth(EzJitRjDjBandwidthE rjDjBandwidthMode)
        {
            if (this.Offline) return true;
            SendCommand(":MEASure:RJDJ:BANDwidth " + rjDjBandwidthMode);
            return true;
        }
        /// <summary>
        /// Only SPECtral and BOTH send commands; BOTH also switches the report to TAILfit. Any
        /// other value sends nothing and returns true.
        /// </summary>
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool SetRjDjMethod(EzJitRjDjMethodE rjDjMethod)
        {
            if (this.Offline) return true;
            if (rjDjMethod == EzJitRjDjMethodE.SPECtral)
            {
                SendCommand(":MEASure:RJDJ:METHod SPECtral");
            }
            else if (rjDjMethod == EzJitRjDjMethodE.BOTH)
            {
                SendCommand(":MEASure:RJDJ:METHod BOTH");
                SendCommand(":MEASure:RJDJ:REPort TAILfit");
            }
            return true;
        }
        [InstrumentOption("N5400A/N5401A EZJIT+")]
        public bool SetRjDjSource(ScopeSourceE source)
        {
            if (this.Offline) return true;
            SendCommand(":MEASure:RJDJ:SOURce " + source);
            return true;
        }

        #endregion
        #region Measurements
        /// <summary>
        /// Setup variant: it applies the measurement setup, adds the measurement, waits, and then
        /// queries with the same argument string. The wait is the integration time times 1000,
        /// truncated to whole milliseconds, so 0.25 s waits 250 ms and 0.0004 s waits 0 ms.
        /// </summary>
        public double MeasureVAverage( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, AvergaeMeasE averageSetup, double integrationTimeInSeconds)
        {
            // initial setup
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEASure:VAVerage " + averageSetup + "," + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Average", ":MEASure:VAVerage? " + averageSetup + "," + source);

            return value;
        }
        /// <summary>
        /// Repeated variant: it sends no command to add the measurement. It relies on an earlier
        /// call of the setup variant with the same averageSetup and source, clears the display, and
        /// queries again after the wait.
        /// </summary>
        public double MeasureVAverageRepeated(ScopeSourceE source, AvergaeMeasE averageSetup, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Average", ":MEASure:VAVerage? " + averageSetup + "," + source);

            return value;
        }

        public double MeasureVBase( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            // initial setup
            SetMeasurementParameter(measurementSetup);
            // VBase, VLower, VTop and VUpper all use the same sequence: setup, add, wait, query.
            SendCommand(":MEAS:VBAS " + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Base", ":MEAS:VBAS? " + source);

            return value;
        }
        public double MeasureVBaseRepeated( ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Base", ":MEAS:VBAS? " + source);

            return value;
        }

        public double MeasureVLower( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            // initial setup
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VLOW " + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Lower", ":MEAS:VLOW? " + source);

            return value;
        }
        public double MeasureVLowerRepeated( ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Lower", ":MEAS:VLOW? " + source);

            return value;
        }

        public double MeasureVMax( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            // initial setup
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VMAX " + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = 0;
            // Reads the mean through GetResult instead of a direct query. A mean above 1e9 is
            // treated as the no-valid-signal case: it is logged as critical and thrown.
            value = GetResult("V max", source, ScopeSourceE.NONE).Mean;
            if (value > 1e9)
            {
                Log(VFLogSeverityTypeE.Critical, "V max measurement failed. No valid signals were found.");
                throw new ApplicationException("V max time measurement failed. No valid signals were found.");
            }
            return value;
        }
        public double MeasureVMaxRepeated( ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = 0;
            value = GetResult("V max", source, ScopeSourceE.NONE).Mean;
            if (value > 1e9)
            {
                Log(VFLogSeverityTypeE.Critical, "V max measurement failed. No valid signals were found.");
                throw new ApplicationException("V max measurement failed. No valid signals were found.");
            }
            return value;
        }

        public double MeasureVMiddle( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            // initial setup
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VMID " + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            // This setup variant reads the GetResult mean, while MeasureVMiddleRepeated uses a
            // direct :MEAS:VMID? query.
            ScopeMeasResult res = GetResult("V middle", source, ScopeSourceE.NONE);
            double value = res.Mean;
            return value;
        }
        public double MeasureVMiddleRepeated( ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Middle", ":MEAS:VMID? " + source);

            return value;
        }

        public double MeasureVMin( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            // initial setup
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VMIN " + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = 0;
            // VMin and VPP read the GetResult mean without the 1e9 check that VMax applies.
            value = GetResult("V min", source, ScopeSourceE.NONE).Mean;

            return value;
        }
        public double MeasureVMinRepeated( ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = 0;
            value = GetResult("V min", source, ScopeSourceE.NONE).Mean;

            return value;
        }

        public double MeasureVPP( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            // initial setup
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VPP " + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = 0;
            value = GetResult("V p-p", source, ScopeSourceE.NONE).Mean;

            return value;
        }
        public double MeasureVPPRepeated( ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = 0;
            value = GetResult("V p-p", source, ScopeSourceE.NONE).Mean;

            return value;
        }

        public double MeasureVRMS( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, AvergaeMeasE averageSetup, VRMSOptionE option, double integrationTimeInSeconds)
        {
            // initial setup
            SetMeasurementParameter(measurementSetup);
            // Arguments are sent in the order average setting, option, source, and the query
            // repeats the same string.
            SendCommand(":MEAS:VRMS " + averageSetup + "," + option + "," + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage RMS", ":MEAS:VRMS? " + averageSetup + "," + option + "," + source);

            return value;
        }
        public double MeasureVRMSRepeated( ScopeSourceE source, AvergaeMeasE averageSetup, VRMSOptionE option, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage RMS", ":MEAS:VRMS? " + averageSetup + "," + option + "," + source);

            return value;
        }

        public double MeasureVTime( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double time, double integrationTimeInSeconds)
        {
            // initial setup
            SetMeasurementParameter(measurementSetup);
            // The time is written in invariant culture, for example 1.5e-9 as "1.5E-09". The
            // identical text is reused in the query so that it addresses the same measurement.
            SendCommand(":MEAS:VTIM " + time.ToString(CultureInfo.InvariantCulture) + "," + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Time", ":MEAS:VTIM? " + time.ToString(CultureInfo.InvariantCulture) + "," + source);

            return value;
        }
        public double MeasureVTimeRepeated( ScopeSourceE source, double time, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Time", ":MEAS:VTIM? " + time.ToString(CultureInfo.InvariantCulture) + "," + source);

            return value;
        }

        public double MeasureVTop( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            // initial setup
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VTOP " + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Top", ":MEAS:VTOP? " + source);

            return value;
        }
        public double MeasureVTopRepeated( ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Top", ":MEAS:VTOP? " + source);

            return value;
        }

        public double MeasureVUpper( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            // initial setup
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEAS:VUPP " + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Upper", ":MEAS:VUPP? " + source);

            return value;
        }
        public double MeasureVUpperRepeated( ScopeSourceE source, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = QueryDouble("Voltage Upper", ":MEAS:VUPP? " + source);

            return value;
        }

        public double MeasureDDPWS( ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds )
        {
            //initial setup
            SetMeasurementParameter(measurementSetup);
            SendCommand(":MEASure:DDPWS " + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            // The setup variant queries DDPWS directly, while the Repeated variant reads the
            // GetResult mean and applies the 1e9 no-signal check.
            double value = QueryDouble("DDPWS", ":MEASure:DDPWS? " + source);
            return value;
        }
        public double MeasureDDPWSRepeated( ScopeSourceE source, double integrationTimeInSeconds )
        {
            ClearDisplay();
            
            //get acquisition
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            double value = 0;
            value = GetResult("DDPWS", source, ScopeSourceE.NONE).Mean;
            if (value > 1e9)
            {
                Log(VFLogSeverityTypeE.Critical, "DDPWS measurement failed. No valid signals were found.");
                throw new ApplicationException("DDPWS measurement failed. No valid signals were found.");
            }
            return value;
        }
        #endregion

        #region IVFHistogram Members

        /// <summary>
        /// Returns the cached value from the last online SetHistogramAxis call; it does not query
        /// the instrument.
        /// </summary>
        public HistogramAxisE GetHistogramAxis()
        {
            return m_HistogramAxis;
        }

        /// <summary>
        /// Any value other than VERTical sends HOR. The cache is updated only after the command
        /// goes out, so an offline call leaves it unchanged.
        /// </summary>
        public void SetHistogramAxis(HistogramAxisE axis)
        {
            if (!this.Offline)
            {
                if (axis == HistogramAxisE.VERTical)
                {
                    SendCommand(":HISTOGRAM:AXIS VERT");
                }
                else
                {
                    SendCommand(":HISTOGRAM:AXIS HOR");
                }
                m_HistogramAxis = axis;
            }
        }

        public void SetHistogramVerticalLimits(double highValue, double lowValue)
        {
            if (this.Offline) return;
            // The low value goes to Y1 and the high value to Y2, which is the reverse of the
            // parameter order. GetHistogramVerticalLimits returns them as [Y1, Y2], that is [low,
            // high].
            SendCommand(":HIST:WIND:Y1P " + lowValue.ToString(CultureInfo.InvariantCulture));
            SendCommand(":HIST:WIND:Y2P " + highValue.ToString(CultureInfo.InvariantCulture));
        }

        public double[] GetHistogramVerticalLimits()
        {
            double[] val = new double[2];
            val[0] = QueryDouble("Histogram Vertical Limit 1", ":HISTogram:WINDow:Y1Position?");
            val[1] = QueryDouble("Histogram Vertical Limit 2", ":HISTogram:WINDow:Y2Position?");
            return val;
        }

        public void SetHistogramHorizontalLimits(double startValue, double endValue)
        {
            if (this.Offline) return;
            // The start value goes to X1 and the end value to X2, and GetHistogramHorizontalLimits
            // returns them in that order.
            SendCommand(":HIST:WIND:X1P " + startValue.ToString(CultureInfo.InvariantCulture));
            SendCommand(":HIST:WIND:X2P " + endValue.ToString(CultureInfo.InvariantCulture));
        }

        public double[] GetHistogramHorizontalLimits()
        {
            double[] val = new double[2];
            val[0] = QueryDouble("Histogram Horizontal Limit 1", ":HISTogram:WINDow:X1Position?");
            val[1] = QueryDouble("Histogram Horizontal Limit 2", ":HISTogram:WINDow:X2Position?");
            return val;
        }

        /// <summary>
        /// Turns :MEAS:SEND off and stops acquisition for the peak query. Acquisition is restarted
        /// after a successful read. The double reply is truncated to int, so 1234.9 gives 1234.
        /// </summary>
        public int GetHistogramPeakHits()
        {
            if (this.Offline) return 10000; // just fake a number
            int val = 0;

            string error = "not read";
            SendCommand("MEAS:SEND OFF");

            try
            {
                StopAcquiring();
                val = (int)QueryDouble("Histogram Peak Hits", ":MEAS:HIST:PEAK? HIST");
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not read number of histogram hits: " + error);
                throw ex;
            }
            StartAcquiring();
            return val;
        }

        /// <summary>
        /// Same as the peak query but without stopping acquisition. Errors are logged as critical
        /// and rethrown to the caller.
        /// </summary>
        public int GetHistogramHits()
        {
            if (this.Offline) return 10000; // just fake a number
            int val = 0;

            string error = "not read";
            SendCommand("MEAS:SEND OFF");
            try
            {
                val = (int)QueryDouble("Histogram Hits", ":MEAS:HIST:HITS?");
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not read number of histogram hits: " + error);
                throw ex;
            }

            return val;
        }

        /// <summary>
        /// Width, min, max, mean, median and standard deviation all follow one pattern. Offline
        /// they return 0.0; online they turn :MEAS:SEND off, send one query, and log any failure as
        /// critical before rethrowing it.
        /// </summary>
        public double GetHistogramWidthPP()
        {
            if (this.Offline) return 0.0; // just fake a number
            double val = 0;

            string error = "not read";
            SendCommand("MEAS:SEND OFF");

            try
            {
                val = QueryDouble("Histogram Width PP", ":MEAS:HIST:PP?");
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not read width of histogram hits: " + error);
                throw ex;
            }
            return val;
        }

        public double GetHistogramMin()
        {
            if (this.Offline) return 0.0; // just fake a number
            double val = 0;

            string error = "not read";
            SendCommand("MEAS:SEND OFF");

            try
            {
                val = QueryDouble("Histogram Min", ":MEAS:HIST:MIN?");
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not read minimum of histogram hits: " + error);
                throw ex;
            }
            return val;
        }

        public double GetHistogramMax()
        {
            if (this.Offline) return 0.0; // just fake a number
            double val = 0;

            string error = "not read";
            SendCommand("MEAS:SEND OFF");

            try
            {
                val = QueryDouble("Histogram Max", ":MEAS:HIST:MAX?");
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not read maximum of histogram hits: " + error);
                throw ex;
            }
            return val;
        }

        public double GetHistogramMean()
        {
            if (this.Offline) return 0.0; // just fake a number
            double val = 0;

            string error = "not read";
            SendCommand("MEAS:SEND OFF");

            try
            {
                val = QueryDouble("Histogram Mean", ":MEAS:HIST:MEAN?");
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not read mean of histogram hits: " + error);
                throw ex;
            }
            return val;
        }

        public double GetHistogramMedian()
        {
            if (this.Offline) return 0.0; // just fake a number
            double val = 0;

            string error = "not read";
            SendCommand("MEAS:SEND OFF");

            try
            {
                val = QueryDouble("Histogram Median", ":MEAS:HIST:MED?");
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not read median of histogram hits: " + error);
                throw ex;
            }
            return val;
        }

        public double GetHistogramStandardDeviation()
        {
            if (this.Offline) return 0.0; // just fake a number
            double val = 0;

            string error = "not read";
            SendCommand("MEAS:SEND OFF");

            try
            {
                val = QueryDouble("Histogram Standard Deviation", ":MEAS:HIST:STDD?");
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not read standard deviation of histogram hits: " + error);
                throw ex;
            }
            return val;
        }

        /// <summary>
        /// Unlike the other statistics, the mode query is sent without turning :MEAS:SEND off and
        /// without logging on failure.
        /// </summary>
        public double GetHistogramMostFrequentlyValue()
        {
            if (this.Offline) return 0.0; // just fake a number
            return QueryDouble("Histogram Mode", ":MEAS:HIST:MODE?");
        }

        /// <summary>
        /// The enum is mapped to a short mnemonic and the number is appended, so CHANnel with 2
        /// sends ":HIST:WIND:SOUR CHAN2". An unmapped enum value leaves src empty and sends only
        /// the number. Source and number are cached only when online.
        /// </summary>
        public void SetHistogramSource(HistogramSourceE source, int number)
        {
            string src = "";
            switch (source)
            {
                case HistogramSourceE.CHANnel: src = "CHAN";
                    break;
                case HistogramSourceE.FUNCtion: src = "FUNC";
                    break;
                case HistogramSourceE.WMEMory: src = "WMEM";
                    break;
            }
            if (this.Offline) return;
            SendCommand(":HIST:WIND:SOUR " + src + "" + number);
            m_HistogramSource = source;
            m_HistogramSourceNumber = number;
        }

        /// <summary>
        /// Returns the cache written by SetHistogramMode, which is updated only when the command is
        /// actually sent.
        /// </summary>
        public HistogramModeE GetHistogramMode()
        {
            return m_HistogramMode; 
        }

        /// <summary>
        /// Maps the enum to the short form the instrument takes. An unmapped value sends
        /// ":HIST:MODE " with no argument.
        /// </summary>
        public void SetHistogramMode(HistogramModeE mode)
        {
            string setMode = "";
            switch (mode)
            {
                case HistogramModeE.OFF: setMode = "OFF";
                    break;
                case HistogramModeE.MEASurement: setMode = "MEAS";
                    break;
                case HistogramModeE.WAVeforms: setMode = "WAV";
                    break;
            }
            if (this.Offline) return;
            SendCommand(":HIST:MODE " + setMode);
            m_HistogramMode = mode;
        }

        public void SetHistogramDisplay(bool isDisplayed)
        {
            if (this.Offline) return;
            if (isDisplayed)
            {
                // also switches the measured channels off
                SendCommand(":VIEW HIST");
            }
            else
            {
                // Hides the histogram; the true branch shows it with :VIEW.
                SendCommand(":BLAN HIST");
            }
        }

        #endregion

        #region IVFScopeSetting Members

        /// <summary>
        /// The scale goes out in invariant culture, for example 2e-9 as "2E-09". The second command
        /// is sent only when three things hold: the revision major is at least 5, the option list
        /// contains "SDA", and Is90kScope is true.
        /// </summary>
        public void SetTimeBaseScale (double scale )
        {
            SendCommand (":TIMEBASE:SCALE " + scale.ToString(CultureInfo.InvariantCulture) );
            // After emailing with Agilent support on 18 Nov 2015 it is implied that another command must be issued to have the scale set in the jitter analysis software
            // and thus only issue the equivalent command if we are talking to a DCA system!
            if (this.InstrumentRevisionObject.Major >= 5 && m_Options.Contains("SDA") && Is90kScope)
            {
                SendCommand(":MTES:FOLD:TSC " + scale.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Offline returns 0.0 without querying; GetTimeBasePosition does the same.
        /// </summary>
        public double GetTimeBaseScale( )
        {
            double val = 0.0;
            if (!this.Offline) val = QueryDouble("Timebase Scale", ":TIMEBASE:SCALE?");
            return val;
        }

        public void SetTimeBasePosition (double position )
        {
                SendCommand (":TIMEBASE:POSITION " + position.ToString(CultureInfo.InvariantCulture) );
        }
        public double GetTimeBasePosition ()
        {
            double val = 0.0;
            if (!this.Offline) val = QueryDouble("Timebase Position", ":TIMEBASE:POSITION?");
            return val;
        }

        /// <summary>
        /// Sets the full horizontal range; nothing is sent when offline.
        /// </summary>
        public void SetTimeRange(double scaleRange)
        {
            if (!this.Offline)
            {
                SendCommand(":TIMebase:RANGe " + scaleRange.ToString(CultureInfo.InvariantCulture));            }
        }
        #endregion
    }
}
