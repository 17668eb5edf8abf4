/*
 * Adds the measurement half of an oscilloscope driver, which drives the instrument entirely
 * through SCPI text sent with SendCommand and read back with the Query helpers.
 * SetMeasurementParameter, SetClockMethod and the TIE filter methods define how a measurement is
 * taken, with separate command forms for the 80000 and 50000 series and for the other series. The
 * Measure methods first configure, if they do at all, then call ClearDisplay, sleep for the
 * integration time and read a value. Most read it through GetResult, which looks up one named
 * entry in the comma-separated results list. What GetResult returns depends on the send state that
 * SetResultSendState sets on the instrument.
 */
using System;
using System.Globalization;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.VisaInstrument;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Basic implementation of an oscilloscope plug-in.
    /// </summary>
    public partial class VFAgDso : VFVisaInstrument, IVFRealTimeOscilloscope
    {
        /// <summary>
        /// Reads the mean of the "Period" entry for the given source after ClearDisplay and a sleep
        /// of the integration time. It sends no setup of its own, so a period measurement for that
        /// source must already be on the scope, or GetResult finds no entry. The direction argument
        /// takes no part in building the query.
        /// </summary>
        public double MeasurePeriodRepeated(ScopeSourceE source, EdgeDirectionE direction, double integrationTimeInSeconds)
        {
            ClearDisplay();

            // The integration time is turned into whole milliseconds by truncation, so 2.5 s
            // sleeps 2500 ms and 0.0015 s sleeps 1 ms. Statistics gather on the instrument while
            // this thread blocks.
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));

            double period = 0;

            // GetResult is passed ScopeSourceE.Unknown as the second source, so the entry it looks
            // for carries only this source's suffix, such as "Period(1)" for a single-ended
            // channel 1.
            period = GetResult("Period", source, ScopeSourceE.Unknown).Mean;
          
            // A mean above 1E9 is treated as a failed measurement. It is logged as critical and
            // raised as an exception instead of being returned as a period.
            if (period > 1E9)
            {
                Log(VFLogSeverityTypeE.Critical, "Period measurement failed. No valid signals were found.");
                throw new ApplicationException("Period measurement failed. No valid signals were found.");
            }

            return period;
        }

        




        /// <summary>
        /// Measures the unit interval of a clock signal.
        /// </summary>
        /// <param name="source">Source of clock signal.</param>
        /// <param name="integrationTimeInSeconds">Integration time in seconds.</param>
        /// <returns>Measured unit interval.</returns>
        [InstrumentOption("E2681A Jitter Analysis Software or the N5400A/5401A EZJIT+")]
        public double MeasureUnitInterval(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, DsoClockMethodE clockMethod, VFScopeClockMethodSetup clockMethodSetup, double integrationTimeInSeconds)
        {
            // The measurement definitions and the clock recovery method are sent before the
            // measurement is added. This lets the unit interval start out under the requested
            // thresholds and clock settings.
            SetMeasurementParameter(measurementSetup);
            SetClockMethod(clockMethod, clockMethodSetup);
            // Adds the unit interval measurement on the source. The enum's ToString text is put
            // straight into the SCPI command, so each ScopeSourceE name must be a header the scope
            // accepts.
            SendCommand(":MEASure:UNITinterval " + source);
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            // The value comes from a direct query of the unit interval, not from GetResult's
            // results list. It therefore does not depend on the send state or on the display label
            // format.
            double unitInterval = QueryDouble("Unit Interval", ":MEASure:UNITinterval? " + source);
            return unitInterval;
        }

        /// <summary>
        /// Measures the unit interval of a clock signal.
        /// </summary>
        /// <param name="source">Source of clock signal.</param>
        /// <param name="integrationTimeInSeconds">Integration time in seconds.</param>
        /// <returns>Measured unit intervall.</returns>
        [InstrumentOption("E2681A Jitter Analysis Software or the N5400A/5401A EZJIT+")]
        public double MeasureUnitIntervalRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            // Unlike MeasureUnitInterval, this sends no setup and no add command. It relies on a
            // unit interval measurement already set up for the source, then restarts and waits
            // before querying.
            ClearDisplay();
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            // "Period" here is only the label QueryDouble is given for this value; the query
            // itself asks for the unit interval.
            double unitInterval = QueryDouble("Period", ":MEASure:UNITinterval? " + source);
            return unitInterval;
        }

        /// <summary>
        /// Measures the currnent data TIE value.
        /// </summary>
        /// <param name="source">Data Source.</param>
        /// <param name="measurementSetup">Measruemnt Setup containing measurement limits, edge numbers and threshoölds.</param>
        /// <param name="clockMethod">Clock extraction method.</param>
        /// <param name="clockMethodSetup">The parameters of the clock extraction method.</param>
        /// <param name="integrationTimeInSeconds">Integration time for one measrurement cycle.</param>
        /// <returns></returns>
        [InstrumentOption("E2681A Jitter Analysis Software, Serial Data Analysis, or the N5400A/5401A")]
        public double MeasureDataTimeIntError(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, DsoClockMethodE clockMethod, VFScopeClockMethodSetup clockMethodSetup, double integrationTimeInSeconds)
        {
            // The same configure-then-add order as MeasureUnitInterval, but the TIE measurement is
            // added with seconds as its unit and the recovered clock as its reference. The reading
            // and checks are left to MeasureDataTimeIntErrorRepeated.
            SetMeasurementParameter(measurementSetup);
            SetClockMethod(clockMethod, clockMethodSetup);
            SendCommand(":MEAS:TIEData " + source + ", SECond, CLOCk");
            return MeasureDataTimeIntErrorRepeated(source, integrationTimeInSeconds);
        }

        /// <summary>
        /// Configures the time interval error (TIE) filter.
        /// </summary>
        /// <param name="type">Filter type, e.g., highpass or lowpass.</param>
        /// <param name="startFreq">Cut-on frequency in Hertz.</param>
        /// <param name="stopFreq">Cut-off  frequency in Hertz.</param>
        [InstrumentOption("E2681A Jitter Analysis Software, Serial Data Analysis, or the N5400A/5401A")]
        public void ConfigureTIEFilter(VFTIETypeE type, double startFreq, double stopFreq)
        {
            // The filter type is always sent. Its corner frequencies are sent only as the type
            // needs them: LOWPass gets only STOP, HIGHpass gets only STARt, and any other type
            // gets both.
            SendCommand(":MEASure:TIEFilter:TYPE " + type);

            if (type != VFTIETypeE.LOWPass)
            {
                // Frequencies are formatted with the invariant culture so the decimal separator
                // stays a point on any host locale. For example, 1.5E6 becomes "1500000".
                SendCommand(":MEASure:TIEFilter:STARt " + startFreq.ToString(CultureInfo.InvariantCulture));
            }

            if (type != VFTIETypeE.HIGHpass)
            {
                SendCommand(":MEASure:TIEFilter:STOP " + stopFreq.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// En- or disables the time interval error (TIE) filter.
        /// </summary>
        /// <param name="enabled">True if filter is turned on.</param>
        [InstrumentOption("E2681A Jitter Analysis Software, Serial Data Analysis, or the N5400A/5401A")]
        public void SetTIEFilter(bool enabled)
        {
            // Turns on or off the filter configured by ConfigureTIEFilter or SetTieFilter, using
            // the ON/OFF spelling. SetTieFilter sends 1/0 for the same setting.
            SendCommand(":MEASure:TIEFilter:STATe " + (enabled ? "ON" : "OFF"));
        }

        /// <summary>
        /// Measures the peak-to-peak data time interval error after clearing the display and after waiting the integration time.
        /// </summary>
        /// <param name="source">Signal source of the measured channel.</param>
        /// <param name="integrationTimeInSeconds">Integration time in seconds</param>
        /// <returns>Measured peak-to-peak time interval error</returns>
        public double MeasureDataTimeIntErrorRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            // Reads the "Data TIE" entry for one source and reports its peak-to-peak spread. It
            // does this after ClearDisplay and a sleep of the integration time, so the min and max
            // cover only that window.
            ClearDisplay();
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000));
            ScopeMeasResult result = GetResult("Data TIE", source, ScopeSourceE.Unknown);
            // The source is accepted only if it is one of channels 1–4 or functions 1–4. Any other
            // source, including Math and Unknown, throws, even though GetResult has already been
            // called for it.
            if (source != ScopeSourceE.CHANnel1 && source != ScopeSourceE.CHANnel2 && source != ScopeSourceE.CHANnel3 && source != ScopeSourceE.CHANnel4 && source != ScopeSourceE.FUNCtion1 && source != ScopeSourceE.FUNCtion2 && source != ScopeSourceE.FUNCtion3 && source != ScopeSourceE.FUNCtion4)
            {
                throw new ApplicationException("Scope Source " + source.ToString() + " not supported for TIE error measurement");
            }
            // GetResult sets a ResultState of -1 when the send state is off or when the state
            // field cannot be parsed. In either case, this method logs and throws rather than
            // returning a number built from partial data.
            if (result.ResultState == -1)
            {
                Log(VFLogSeverityTypeE.Critical, "Time interval error measurement failed. No result was found.");
                throw new ApplicationException("Time interval error measurement failed. No result was found.");
            }
            // Peak-to-peak is the absolute gap between the recorded maximum and minimum. For
            // example, Max 12e-12 and Min -8e-12 give 20e-12 s.
            return Math.Abs(result.Max - result.Min);
        }

        /// <summary>
        /// Set parameters for measurements
        /// </summary>
        /// <param name="measurementSetup">Container for thresholds, start edge and stop edge </param>
        public void SetMeasurementParameter(VFScopeMeasurementSetup measurementSetup)
        {

            // A null setup or a null ParameterList sends nothing, but the 500 ms pause at the end
            // still runs. An empty list behaves the same way.
            if (measurementSetup != null && measurementSetup.ParameterList != null)
            {
                // This one buffer is reused by the threshold, top-base and hysteresis cases. Each
                // case sets it again from scratch before adding parts, so nothing carries over
                // between list entries.
                string cmd = "";
                // The series is read once, and every case uses it to choose between the single
                // ":MEAS:DEF" command form of the 80000 and 50000 series and the per-subsystem
                // commands of the other series.
                VFDsoSeriesE series = DsoSeries;
                // Commands go out in list order, one group per entry. A type that appears twice is
                // sent twice, and a later entry can override settings an earlier one made.
                foreach (DsoMeasParTypeE mt in measurementSetup.ParameterList)
                {
                    switch (mt)
                    {
                        case DsoMeasParTypeE.DELTatime:
                            // Both forms of the delta-time definition measure from the start edge
                            // (its direction, then its number) to the stop edge. Each edge uses
                            // the middle threshold.
                            if (series == VFDsoSeriesE._80000_Series || series == VFDsoSeriesE._50000_Series)
                            {
                                SendCommand(":MEAS:DEF DELT, " + measurementSetup.GetSCPIforTransitions(measurementSetup.StartEdgeDirection) + ", " +
                                       measurementSetup.StartEdgeNumber + ", MIDD, " + measurementSetup.GetSCPIforTransitions(measurementSetup.StopEdgeDirection) + ", " + measurementSetup.StopEdgeNumber + ", MIDD");

                            }
                            else
                            {
                                SendCommand(":MEAS:DELT:DEF " + measurementSetup.GetSCPIforTransitions(measurementSetup.StartEdgeDirection) + ", " +
                                        measurementSetup.StartEdgeNumber + ", MIDD, " + measurementSetup.GetSCPIforTransitions(measurementSetup.StopEdgeDirection) + ", " + measurementSetup.StopEdgeNumber + ", MIDD");

                            }
                            break;
                        case DsoMeasParTypeE.EWINdow:
                            if (series == VFDsoSeriesE._80000_Series || series == VFDsoSeriesE._50000_Series)
                            {
                                // The edge window takes the horizontal start point, the stop point
                                // and the number of hits before start, in that order. The same
                                // values also go to the other series' command form.
                                SendCommand(":MEAS:DEF EWIN, " + measurementSetup.HorizontalStartingPoint + ", " +
                                         measurementSetup.HorizontalStoppingPoint + ", " + measurementSetup.NumberOfHitsBeforeStart);
                            }
                            else
                            {
                                SendCommand(":MEAS:CGR:EWIN " + measurementSetup.HorizontalStartingPoint + ", " +
                                         measurementSetup.HorizontalStoppingPoint + ", " + measurementSetup.NumberOfHitsBeforeStart);

                            }
                            break;
                        case DsoMeasParTypeE.THResholds:
                            if (series == VFDsoSeriesE._80000_Series || series == VFDsoSeriesE._50000_Series)
                            {

                                // On these series, one DEF THR command carries the method (percent
                                // or volts), then upper, middle and lower levels, with the source
                                // last.
                                if (measurementSetup.ThresholdRelative)
                                {
                                    cmd = ":MEAS:DEF THR";
                                    cmd += ", PERC";
                                    cmd += ", " + measurementSetup.ThresholdUpperPercentage;
                                    cmd += ", " + measurementSetup.ThresholdMiddlePercentage;
                                    cmd += ", " + measurementSetup.ThresholdLowerPercentage;
                                    cmd += ", " + measurementSetup.Source;
                                    SendCommand(cmd);
                                }
                                else
                                {
                                    cmd = ":MEAS:DEF THR";
                                    cmd += ", VOLT";
                                    cmd += ", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture);
                                    cmd += ", " + measurementSetup.ThresholdMiddleVoltage.ToString(CultureInfo.InvariantCulture);
                                    cmd += ", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture);
                                    cmd += ", " + measurementSetup.Source;
                                    SendCommand(cmd);
                                }
                            }
                            else
                            {
                                // On the other series, the threshold method is set per source
                                // first and the levels are sent after it. The source comes first
                                // in both commands, followed by upper, middle and lower.
                                if (measurementSetup.ThresholdRelative)
                                {
                                    SendCommand(":MEAS:THR:METH " + measurementSetup.Source + ", PERC");
                                    cmd = ":MEAS:THR:PERC ";
                                    cmd += measurementSetup.Source;
                                    cmd += ", " + measurementSetup.ThresholdUpperPercentage;
                                    cmd += ", " + measurementSetup.ThresholdMiddlePercentage;
                                    cmd += ", " + measurementSetup.ThresholdLowerPercentage;
                                    SendCommand(cmd);
                                }
                                else
                                {
                                    SendCommand(":MEAS:THR:METH " + measurementSetup.Source + ", ABS");
                                    cmd = ":MEAS:THR:ABS ";
                                    cmd += measurementSetup.Source;
                                    cmd += ", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture);
                                    cmd += ", " + measurementSetup.ThresholdMiddleVoltage.ToString(CultureInfo.InvariantCulture);
                                    cmd += ", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture);
                                    SendCommand(cmd);
                                }
                            }
                            break;
                        case DsoMeasParTypeE.TOPBase:
                            if (series == VFDsoSeriesE._80000_Series || series == VFDsoSeriesE._50000_Series)
                            {
                                // The top-base definition adds a keyword for the statistics,
                                // histogram-only and min methods. For the absolute method it adds
                                // the upper and lower voltages instead. Any other ThresholdMethod
                                // sends the bare ":MEAS:DEF TOPB".
                                cmd = ":MEAS:DEF TOPB";
                                switch (measurementSetup.ThresholdMethod)
                                {
                                    case ThresholdMethodE.Statistics:  // 0
                                        cmd += ", STAN";
                                        break;
                                    case ThresholdMethodE.HistogramOnly:  // 2
                                        cmd += ", HISTONLY";
                                        break;
                                    case ThresholdMethodE.Min:    // 3
                                        cmd += ", MINM";
                                        break;
                                    case ThresholdMethodE.Absolute:  // 1
                                        cmd += ", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture);
                                        cmd += ", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture);
                                        break;

                                }
                                SendCommand(cmd);
                            }
                            else
                            {
                                // Here each top-base method is its own command per source, and a
                                // ThresholdMethod not listed sends nothing. The absolute method
                                // needs two commands: one to select ABS and one to give the
                                // levels.
                                switch (measurementSetup.ThresholdMethod)
                                {
                                    case ThresholdMethodE.Statistics:  // 0
                                        SendCommand(":MEAS:THR:TOPB:METH " + measurementSetup.Source + ", STAN");
                                        break;
                                    case ThresholdMethodE.HistogramOnly:  // 2
                                        SendCommand(":MEAS:THR:TOPB:METH " + measurementSetup.Source + ", HISTONLY");
                                        break;
                                    case ThresholdMethodE.Min: // 3
                                        SendCommand(":MEAS:THR:TOPB:METH " + measurementSetup.Source + ", ABS, " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture) + ", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture));
                                        break;
                                    case ThresholdMethodE.Absolute:  // 1
                                        SendCommand(":MEAS:THR:TOPB:METH " + measurementSetup.Source + ", ABS");
                                        SendCommand(":MEAS:THR:TOPB:ABS " + measurementSetup.Source + ", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture) + ", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture));
                                        break;
                                }
                            }
                            break;

                        case DsoMeasParTypeE.HYSTeresis:
                            if (series == VFDsoSeriesE._80000_Series || series == VFDsoSeriesE._50000_Series)
                            {
                                // Hysteresis becomes an absolute three-level threshold built
                                // around the level. Upper is level plus range, middle is the
                                // level, and lower is level minus range. For example, level 1 and
                                // range 0.1 give 1.1, 1, 0.9.
                                cmd = ":MEAS:DEF THR,VOLT";
                                cmd += "," + (measurementSetup.ThresholdHysteresisLevel + measurementSetup.ThresholdHysteresisRange).ToString(CultureInfo.InvariantCulture);
                                cmd += "," + measurementSetup.ThresholdHysteresisLevel.ToString(CultureInfo.InvariantCulture);
                                cmd += "," + (measurementSetup.ThresholdHysteresisLevel - measurementSetup.ThresholdHysteresisRange).ToString(CultureInfo.InvariantCulture);
                                cmd += "," + measurementSetup.Source;
                                SendCommand(cmd);

                            }
                            else
                            {
                                // Unlike the DEF form, these series take the hysteresis range and
                                // level directly after choosing the HYST method for the source.
                                // Range is sent before level.
                                cmd = ":MEAS:THR:METH ";
                                cmd += measurementSetup.Source;
                                cmd += ", HYST";
                                SendCommand(cmd);
                                cmd = ":MEAS:THR:HYST ";
                                cmd += measurementSetup.Source;
                                cmd += ", " + measurementSetup.ThresholdHysteresisRange.ToString(CultureInfo.InvariantCulture);
                                cmd += ", " + measurementSetup.ThresholdHysteresisLevel.ToString(CultureInfo.InvariantCulture);
                                SendCommand(cmd);
                            }
                            break;

                        // All sends delay, edge window, threshold and top-base in one pass. It
                        // builds them the same way as the single cases.
                        case DsoMeasParTypeE.All:
                            // This sends four groups in a fixed order: delta time, edge window,
                            // thresholds, then top-base. Hysteresis is not part of this case.
                            if (series == VFDsoSeriesE._80000_Series || series == VFDsoSeriesE._50000_Series)
                            {
                                SendCommand(":MEAS:DEF DELT, " + measurementSetup.GetSCPIforTransitions(measurementSetup.StartEdgeDirection) + ", " +
                                        measurementSetup.StartEdgeNumber + ", MIDD, " + measurementSetup.GetSCPIforTransitions(measurementSetup.StopEdgeDirection) + ", " + measurementSetup.StopEdgeNumber + ", MIDD");
                                SendCommand(":MEAS:DEF EWIN, " + measurementSetup.HorizontalStartingPoint + ", " +
                                        measurementSetup.HorizontalStoppingPoint + ", " + measurementSetup.NumberOfHitsBeforeStart);

                                // Chooses between the percentage and voltage thresholds exactly as
                                // the single THResholds case does. The shared buffer is rebuilt
                                // before the top-base command reuses it.
                                if (measurementSetup.ThresholdRelative)
                                {
                                    cmd = ":MEAS:DEF THR";
                                    cmd += ", PERC";
                                    cmd += ", " + measurementSetup.ThresholdUpperPercentage;
                                    cmd += ", " + measurementSetup.ThresholdMiddlePercentage;
                                    cmd += ", " + measurementSetup.ThresholdLowerPercentage;
                                    cmd += ", " + measurementSetup.Source;
                                    SendCommand(cmd);
                                }
                                else
                                {
                                    cmd = ":MEAS:DEF THR";
                                    cmd += ", VOLT";
                                    cmd += ", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture);
                                    cmd += ", " + measurementSetup.ThresholdMiddleVoltage.ToString(CultureInfo.InvariantCulture);
                                    cmd += ", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture);
                                    cmd += ", " + measurementSetup.Source;
                                    SendCommand(cmd);
                                }


                                cmd = ":MEAS:DEF TOPB";
                                switch (measurementSetup.ThresholdMethod)
                                {
                                    case ThresholdMethodE.Statistics:  // 0
                                        cmd += ", STAN";
                                        break;
                                    case ThresholdMethodE.HistogramOnly:  // 2
                                        cmd += ", HISTONLY";
                                        break;
                                    case ThresholdMethodE.Min:  // 3
                                        cmd += ", MINM";
                                        break;
                                    case ThresholdMethodE.Absolute:  // 1
                                        cmd += ", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture);
                                        cmd += ", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture);
                                        break;
                                }
                                SendCommand(cmd);


                            }
                            else
                            {
                                SendCommand(":MEAS:DELT:DEF " + measurementSetup.GetSCPIforTransitions(measurementSetup.StartEdgeDirection) + ", " +
                                    measurementSetup.StartEdgeNumber + ", MIDD, " + measurementSetup.GetSCPIforTransitions(measurementSetup.StopEdgeDirection) + ", " + measurementSetup.StopEdgeNumber + ", MIDD");
                                SendCommand(":MEAS:CGR:EWIN " + measurementSetup.HorizontalStartingPoint + ", " +
                                         measurementSetup.HorizontalStoppingPoint + ", " + measurementSetup.NumberOfHitsBeforeStart);

                                if (measurementSetup.ThresholdRelative)
                                {
                                    SendCommand(":MEAS:THR:METH " + measurementSetup.Source + ", PERC");
                                    cmd = ":MEAS:THR:PERC ";
                                    cmd += measurementSetup.Source;
                                    cmd += ", " + measurementSetup.ThresholdUpperPercentage;
                                    cmd += ", " + measurementSetup.ThresholdMiddlePercentage;
                                    cmd += ", " + measurementSetup.ThresholdLowerPercentage;
                                    SendCommand(cmd);
                                }
                                else
                                {
                                    SendCommand(":MEAS:THR:METH " + measurementSetup.Source + ", ABS");
                                    cmd = ":MEAS:THR:ABS ";
                                    cmd += measurementSetup.Source;
                                    cmd += ", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture);
                                    cmd += ", " + measurementSetup.ThresholdMiddleVoltage.ToString(CultureInfo.InvariantCulture);
                                    cmd += ", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture);
                                    SendCommand(cmd);
                                }

                                // The top-base commands follow the thresholds, so on these series
                                // the per-source top-base method is set after the general
                                // threshold method for the same source.
                                switch (measurementSetup.ThresholdMethod)
                                {
                                    case ThresholdMethodE.Statistics:  // 0
                                        SendCommand(":MEAS:THR:TOPB:METH " + measurementSetup.Source + ", STAN");
                                        break;
                                    case ThresholdMethodE.HistogramOnly: // 2
                                        SendCommand(":MEAS:THR:TOPB:METH " + measurementSetup.Source + ", HISTONLY");
                                        break;
                                    case ThresholdMethodE.Min:  // 3
                                        SendCommand(":MEAS:THR:TOPB:METH " + measurementSetup.Source + ", ABS");
                                        SendCommand(":MEAS:THR:TOPB:ABS " + measurementSetup.Source + ", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture) + ", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture));
                                        break;
                                    case ThresholdMethodE.Absolute: // 1
                                        SendCommand(":MEAS:THR:TOPB:METH " + measurementSetup.Source + ", ABS");
                                        SendCommand(":MEAS:THR:TOPB:ABS " + measurementSetup.Source + ", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture) + ", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture));
                                        break;
                                }
                            }
                            break;

                    }
                }


            }
            // This fixed 500 ms pause runs on every call, including when nothing was sent. It
            // gives the scope time to apply the definitions before a caller adds or reads a
            // measurement.
            System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// Set measurement results to be send. This must be activated to retrieve measurement results.
        /// </summary>
        /// <param name="state">True will send results</param>
        public void SetResultSendState(bool state)
        {
            // GetResult reads this state back. When it is off, the results list has no state
            // field, and GetResult reports ResultState -1. MeasureDataTimeIntErrorRepeated then
            // treats that as a failure.
            if (state)
                SendCommand(":MEAS:SEND 1");
            else
                SendCommand(":MEAS:SEND 0");
        }

        /// <summary>
        /// Returns result for a specific measurements, source and counter.
        /// </summary>
        /// <param name="measurement">The name of the measurement, e.g. DDPWS</param>
        /// <param name="source1">The source for the measurement, e.g. C1</param>
        /// <param name="source2">Second source, e.g. unknown</param>
        /// <returns>Result for given measurement and sources</returns>
        public ScopeMeasResult GetResult(string measurement, ScopeSourceE source1, ScopeSourceE source2)
        {
            // Acquisition completion statistics are enabled before the results are read, on every
            // call.
            SendCommand(":ACQ:COMP:STAT 1");
            // The send state decides how the fields after each measurement name are read. When it
            // is on, a state field comes between the current value and the minimum.
            bool isValid = QueryBool("Send Valid", ":MEAS:SEND? ");
            string meas = QueryString(":MEAS:RESULTS? ");

            // The results come back as one comma-separated list. Each entry holds a label, its
            // fields in fixed order, then the next label. A missing name simply produces no match
            // further down.
            string[] measurements = meas.Split(',');
            string measurementChanged = measurement;

            string source1String = "";
            string source2String = "";
            ScopeMeasResult result = new ScopeMeasResult();

            // A channel set as differential reports under a combined label. Channel 1 becomes
            // "1-3", channel 2 "2-4", channel 3 "1+3" and channel 4 "2+4". Single-ended channels
            // use just their digit, and functions and math use short codes.
            bool isSource1Differential = IsSourceDifferentialChannel(source1);
            switch (source1)
            {
                case ScopeSourceE.CHANnel1:
                    if (isSource1Differential)
                    {
                        source1String = "1-3";
                    }
                    else
                    {
                        source1String = "1";
                    }
                    break;
                case ScopeSourceE.CHANnel2:
                    if (isSource1Differential)
                    {
                        source1String = "2-4";
                    }
                    else
                    {
                        source1String = "2";
                    }
                    break;
                case ScopeSourceE.CHANnel3:
                    if (isSource1Differential)
                    {
                        source1String = "1+3";
                    }
                    else
                    {
                        source1String = "3";
                    }
                    break;
                case ScopeSourceE.CHANnel4:
                    if (isSource1Differential)
                    {
                        source1String = "2+4";
                    }
                    else
                    {
                        source1String = "4";
                    }
                    break;
                case ScopeSourceE.FUNCtion1:
                    source1String = "f1";
                    break;
                case ScopeSourceE.FUNCtion2:
                    source1String = "f2";
                    break;
                case ScopeSourceE.FUNCtion3:
                    source1String = "f3";
                    break;
                case ScopeSourceE.FUNCtion4:
                    source1String = "f4";
                    break;
                case ScopeSourceE.Math:
                    source1String = "mt";
                    break;
            }
            // Same mapping for the second source. Unknown and any source not listed leave the text
            // empty, so that source adds nothing to the label.
            bool isSource2Differential = IsSourceDifferentialChannel(source2);
            switch (source2)
            {
                case ScopeSourceE.CHANnel1:
                    if (isSource2Differential)
                    {
                        source2String = "1-3";
                    }
                    else
                    {
                        source2String = "1";
                    }
                    break;
                case ScopeSourceE.CHANnel2:
                    if (isSource2Differential)
                    {
                        source2String = "2-4";
                    }
                    else
                    {
                        source2String = "2";
                    }
                    break;
                case ScopeSourceE.CHANnel3:
                    if (isSource2Differential)
                    {
                        source2String = "1+3";
                    }
                    else
                    {
                        source2String = "3";
                    }
                    break;
                case ScopeSourceE.CHANnel4:
                    if (isSource2Differential)
                    {
                        source2String = "2+4";
                    }
                    else
                    {
                        source2String = "4";
                    }
                    break;
                case ScopeSourceE.FUNCtion1:
                    source2String = "f1";
                    break;
                case ScopeSourceE.FUNCtion2:
                    source2String = "f2";
                    break;
                case ScopeSourceE.FUNCtion3:
                    source2String = "f3";
                    break;
                case ScopeSourceE.FUNCtion4:
                    source2String = "f4";
                    break;
                case ScopeSourceE.Math:
                    source2String = "mt";
                    break;
            }
            // Builds the label the scope shows. For example, "V p-p" on a differential channel 2
            // with no second source becomes "V p-p(2-4)". A single-ended channel 1 against channel
            // 3 gives "Time(1-3)". With both sources empty, the bare name is kept.
            if (source1String != "" && source2String != "")
            {
                measurementChanged = measurement + "(" + source1String + "-" + source2String + ")";
            }
            else
            {
                if (source1String != "")
                {
                    measurementChanged = measurement + "(" + source1String + ")";
                }
                else if (source2String != "")
                {
                    measurementChanged = measurement + "(" + source2String + ")";
                }
            }

            // Scans for the first field that equals the built label exactly and has at least six
            // more fields after it. A later duplicate of the same label is never read.
            for (int i = 0; i < measurements.Length; i++)
            {
                if (measurements[i] == measurementChanged && measurements.Length > i + 6)
                {
                    double no;
                    // Each field is parsed with the invariant culture. A field that does not parse
                    // becomes NaN, or -1 for the integer fields, instead of causing an exception.
                    if (double.TryParse(measurements[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out no))
                    {
                        result.Current = no;
                    }
                    else
                    {
                        result.Current = double.NaN;
                    }
                    // With the send state on, the field right after the current value is the
                    // result state. Its parsed number is cast to int, and a field that does not
                    // parse becomes -1.
                    if (isValid)
                    {
                        if (double.TryParse(measurements[i + 2], NumberStyles.Float, CultureInfo.InvariantCulture, out no))
                        {
                            result.ResultState = (int)no;
                        }
                        else
                        {
                            result.ResultState = -1;
                        }
                        // Moving the index on by one lines the min, max, mean, standard deviation
                        // and count fields up at the same offsets whether or not a state field is
                        // present. For example, label at 0 with state on gives min at 3, not 2.
                        i++;
                    }
                    else
                    {
                        result.ResultState = -1;
                    }
                    if (double.TryParse(measurements[i + 2], NumberStyles.Float, CultureInfo.InvariantCulture, out no))
                    {
                        result.Min = no;
                    }
                    else
                    {
                        result.Min = double.NaN;
                    }
                    if (double.TryParse(measurements[i + 3], NumberStyles.Float, CultureInfo.InvariantCulture, out no))
                    {
                        result.Max = no;
                    }
                    else
                    {
                        result.Max = double.NaN;
                    }
                    if (double.TryParse(measurements[i + 4], NumberStyles.Float, CultureInfo.InvariantCulture, out no))
                    {
                        result.Mean = no;
                    }
                    else
                    {
                        result.Mean = double.NaN;
                    }
                    if (double.TryParse(measurements[i + 5], NumberStyles.Float, CultureInfo.InvariantCulture, out no))
                    {
                        result.StdDev = no;
                    }
                    else
                    {
                        result.StdDev = double.NaN;
                    }
                    // The count is parsed as a double and cast to int, so a value such as "125" or
                    // "1.25E2" becomes 125.
                    if (double.TryParse(measurements[i + 6], NumberStyles.Float, CultureInfo.InvariantCulture, out no))
                    {
                        result.NoOfMeas = (int)no;
                    }
                    else
                    {
                        result.NoOfMeas = -1;
                    }
                    return result;
                }
            }
            // With no matching label, the ScopeMeasResult is returned as constructed, since none
            // of its fields are set here. Callers cannot tell this apart from a match by
            // ResultState alone.
            return result;
        }

        /// <summary>
        /// Returns result for a specific measurements, source and counter.
        /// </summary>
        /// <param name="measType">Measurement type.</param>
        /// <param name="source1">The source for the measurement, e.g. C1.</param>
        /// <param name="source2">Second source.</param>
        /// <returns>Result for given measurement and sources.</returns>
        public ScopeMeasResult GetResult(DsoMeasE measType, ScopeSourceE source1, ScopeSourceE source2)
        {
            // Maps each measurement type to the label the scope shows in its results list. Any
            // type not mapped here keeps the name "unknown", which then gets the source suffix and
            // will not match a real entry.
            string measurementString = "unknown";

            switch (measType)
            {
                case DsoMeasE.DataTIE:
                    measurementString = "Data TIE";
                    break;
                case DsoMeasE.RiseTime:
                    measurementString = "Rise time";
                    break;
                case DsoMeasE.FallTime:
                    measurementString = "Fall time";
                    break;
                case DsoMeasE.DeltaTime:
                    measurementString = "Time";
                    break;
                case DsoMeasE.V_middle:
                    measurementString = "V middle";
                    break;
                case DsoMeasE.Vp_p:
                    measurementString = "V p-p";
                    break;
                case DsoMeasE.V_amptd:
                    measurementString = "V amptd";
                    break;
                case DsoMeasE.DDPWS:
                    measurementString = "DDPWS";
                    break;
            }

            // The label only becomes specific to a source inside the string overload, for example
            // "Rise time(1)" for single-ended channel 1.
            return GetResult(measurementString, source1, source2);
        }

        /// <summary>
        /// Returns result for a specific measurements, source.
        /// </summary>
        /// <param name="measType">Measurement type.</param>
        /// <param name="source">The source for the measurement, e.g. C1.</param>
        /// <returns>Result for given measurement and sources.</returns>
        public ScopeMeasResult GetResult(DsoMeasE measType, ScopeSourceE source)
        {
            // For a single-source measurement, ScopeSourceE.Unknown adds nothing to the label, so
            // only the one source's suffix appears.
            return GetResult(measType, source, ScopeSourceE.Unknown);
        }

        /// <summary>
        /// Clears all measurements from display.
        /// </summary>
        public void ClearMeasurements()
        {
            // Removes the measurements themselves, unlike ClearDisplay, which the Measure methods
            // call before waiting and which leaves their setup in place for the next read.
            SendCommand(":MEAS:CLEar");
        }

        /// <summary>
        /// Set clock method.
        /// </summary>
        /// <param name="clkMethType">Clock type</param>
        /// <param name="clockSetup">Clock setup</param>
        [InstrumentOption(OptionName = "E2688A High-Speed Serial Data Analysis or N5400A/N5401A EZJIT+")]
        public void SetClockMethod(DsoClockMethodE clkMethType, VFScopeClockMethodSetup clockSetup)
        {
            string cmd;
            // Sends one clock-method command, with arguments depending on the method. Every listed
            // case reads clockSetup, so it must not be null for them. A method not listed here
            // sends nothing.
            switch (clkMethType)
            {
                case DsoClockMethodE.EXPFOPLL:
                    {
                        // The explicit PLL variants take the clock source, the edge transitions,
                        // the multiplier, the frequency and the loop bandwidth, in that order.
                        // EXPSOPLL and SOPLL also append the damping factor.
                        SendCommand(":MEAS:CLOCk:METHod EXPFOPLL, " + clockSetup.Source + ", " + clockSetup.GetSCPIforTransitions(clockSetup.ClockEdges) + ", " + clockSetup.ClockMultiplier +
                                     ", " + clockSetup.Frequency.ToString(CultureInfo.InvariantCulture) + ", " + clockSetup.LoopBandwidth.ToString(CultureInfo.InvariantCulture));
                    }
                    break;
                case DsoClockMethodE.EXPlicit:
                    cmd = ":MEAS:CLOCk:METHod EXPlicit, " + clockSetup.Source + ", " + clockSetup.GetSCPIforTransitions(clockSetup.ClockEdges) + ", " + clockSetup.ClockMultiplier;
                    SendCommand(cmd);
                    break;
                case DsoClockMethodE.EXPSOPLL:
                    SendCommand(":MEAS:CLOCk:METHod EXPSOPLL, " + clockSetup.Source + ", " + clockSetup.GetSCPIforTransitions(clockSetup.ClockEdges) + ", " + clockSetup.ClockMultiplier + ", " + clockSetup.Frequency.ToString(CultureInfo.InvariantCulture) +
                                 ", " + clockSetup.LoopBandwidth.ToString(CultureInfo.InvariantCulture) + ", " + clockSetup.DampingFactor.ToString(CultureInfo.InvariantCulture));
                    break;
                case DsoClockMethodE.FIXed:
                    // Fixed clock recovery sends AUTO by itself, or SEMI followed by the
                    // frequency. Manual mode sends only the frequency, with no mode word. Any
                    // other FixedMode value sends nothing.
                    if (clockSetup.FixedMode == FixedModeE.AUTO)
                    {
                        SendCommand(":MEAS:CLOCk:METHod FIXed, " + FixedModeE.AUTO.ToString());
                    }
                    else if (clockSetup.FixedMode == FixedModeE.SEMI)
                    {
                        SendCommand(":MEAS:CLOCk:METHod FIXed, " + FixedModeE.SEMI.ToString() + ", " + clockSetup.Frequency.ToString(CultureInfo.InvariantCulture));
                    }
                    else if (clockSetup.FixedMode == FixedModeE.MAN)
                    {
                        SendCommand(":MEAS:CLOCk:METHod FIXed, " + clockSetup.Frequency.ToString(CultureInfo.InvariantCulture));
                    }
                    break;
                case DsoClockMethodE.FOPLL:
                    SendCommand(":MEAS:CLOCk:METHod FOPLL, " + clockSetup.Frequency.ToString(CultureInfo.InvariantCulture) + ", " + clockSetup.LoopBandwidth.ToString(CultureInfo.InvariantCulture));
                    break;
                case DsoClockMethodE.SOPLL:
                    SendCommand(":MEAS:CLOCk:METHod SOPLL, " + clockSetup.Frequency.ToString(CultureInfo.InvariantCulture) + ", " + clockSetup.LoopBandwidth.ToString(CultureInfo.InvariantCulture) + ", " + clockSetup.DampingFactor.ToString(CultureInfo.InvariantCulture));
                    break;
            }
        }

        /// <summary>
        /// Set TIE filter setup.
        /// </summary>
        /// <param name="setup">TIE filter parameters</param>
        public void SetTieFilter(VFScopeTieFilterSetup setup)
        {
            // Both corner frequencies are sent whatever the filter type, unlike
            // ConfigureTIEFilter, which skips the one the type does not use. They are sent before
            // the type and state.
            SendCommand(":MEASure:TIEFilter:STARt " + setup.StartFrequency.ToString(CultureInfo.InvariantCulture));
            SendCommand(":MEASure:TIEFilter:STOP " + setup.StopFrequency.ToString(CultureInfo.InvariantCulture));
            SendCommand(":MEASure:TIEFilter:TYPE " + setup.FilterType);
            // The state uses the 1/0 spelling, and it is always sent last, so the filter is
            // switched on or off only after its frequencies and type are in place.
            if (setup.State)
            {
                SendCommand(":MEASure:TIEFilter:STATe 1");
            }
            else
            {
                SendCommand(":MEASure:TIEFilter:STATe 0");
            }
        }
    }
}
