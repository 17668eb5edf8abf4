/*
 * Calibrates jitter on one MIPI lane and stores the result as a one-dimensional calibration table,
 * either as a single intrinsic jitter reading or as a sweep of injected sinusoidal jitter (SJ)
 * amplitudes. OnCreate loads any stored table to set the history state. Init checks the scope
 * channels, builds the graph table and configures the oscilloscope, and for SJ measures a baseline
 * width that later SJ readings have subtracted. SetupSystem programs the pattern generator, and
 * Step measures and saves the table, with each measurement going through HistogramMeasurements.
 * For SJ, Step asks to be called again for each amplitude until the maximum is reached, and the
 * intrinsic result is also handed to the matching "Test 2.3.8" timing procedures.
 */
using System;

using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// The calibration type string from the constructor selects the behaviour of every later stage,
    /// and only "IntrinsicISI" and "SJ" are accepted.
    /// </summary>
    public class JitterCalibration : MipiProcedure
    {
        /// <summary>
        /// Holds one table; OnCreate replaces the array with whatever the station returns, Init
        /// clears index 0, Step fills it and it is saved after the last step.
        /// </summary>
        protected VFCalTable1dim[] m_JitterCalTable;
        protected bool m_UpperIntervalMeasured;
        protected IVFEzjitPlus m_Ezjit;
        protected string m_ChannelName;

        /// <summary>
        /// Either "IntrinsicISI" or "SJ", compared as a string in each stage.
        /// </summary>
        private string m_CalType;
        /// <summary>
        /// Peak-to-peak width measured in Init; HistogramMeasurements subtracts it from every later
        /// online SJ reading. Offline it comes out as 0.015 divided by the HS rate, because
        /// m_MeasValue is still 0 at that point.
        /// </summary>
        private double m_JitterOffset;

        /// <summary>
        /// Sweep bounds and increment for the SJ set value; with 0, 0.5 and 0.05 the steps record 0
        /// to 0.45, because Step stops once the rounded set value reaches the maximum.
        /// </summary>
        protected VFValue m_MinValue = new VFValue("Min Jitter Value", 0, UnitType.Current);
        protected VFValue m_MaxValue = new VFValue("Max Jitter Value", 0.5, UnitType.Current);
        protected VFValue m_StepSize = new VFValue("Step Size", 0.05, UnitType.Current);
        protected VFBoolean m_ShowRealTimeEye = new VFBoolean("Show Real Time Eye", true);
        protected VFInteger m_Transitions = new VFInteger("Transitions", 100000, 10000, 10000000);
        protected VFString m_JitterSeqFile = new VFString("HS Sequence File", "MipiJitterCalibration.seq");

        /// <summary>
        /// Set amplitude for the current step; Init resets it to m_MinValue and each SJ step adds
        /// m_StepSize.
        /// </summary>
        protected VFValue m_MeasValue = new VFValue("Set Value", 0, UnitType.Current);
        /// <summary>
        /// Last measured width, which the intrinsic case passes on to the timing procedures.
        /// </summary>
        protected VFValue m_MeasAmplitude = new VFValue("Meas Value", 0, UnitType.Current);
        /// <summary>
        /// Save folder built in OnCreate, e.g. an HS rate of 1.5e9 and an LP rate of 10e6 give
        /// "HS1500LP10000".
        /// </summary>
        protected VFString m_CalDir = new VFString("Calibration Directory", "");
        protected int m_DelayFactor = 1;

        protected VFScopeMeasurementSetup sms =
            new VFScopeMeasurementSetup("Jitter Separation", new DsoMeasParTypeE[] { DsoMeasParTypeE.All });

        protected VFValue m_HsFrequency = new VFValue("HS Frequency", 0.0, UnitType.Frequency);
        protected VFValue m_JitterFrequency = new VFValue("SJ Frequency", 0.24e9, 0.02e9, 0.5e9, UnitType.Frequency);

        protected VFString m_RefChannelSParameterFile = new VFString("Reference Channel S-Parameter File", "SParamA.s2p");

        /// <summary>
        /// Copied from the calibration channel settings in Init; these copies are what
        /// ModifyConnectionSetupText writes into the connection text.
        /// </summary>
        protected VFInteger m_DsoChannelClk = new VFInteger("DSO channel Dp", 1);
        protected VFInteger m_DsoChannelData = new VFInteger("DSO channel Dn", 2);

        /// <summary>
        /// Any calType other than the two known strings throws, so a constructed object always
        /// holds one of them in m_CalType.
        /// </summary>
        public JitterCalibration(int procedureID, TelbeRen.ValiFrame.Instruments.MipiChannelE testedChannel, double hsFrequency, string calType)
            : base(procedureID, testedChannel)
        {
            if (calType == "IntrinsicISI")
            {
                this.Name = "Intrinsic Jitter Calibration " + GetDataRateString(hsFrequency, false);
                this.Description = "This procedure does the calibration of jitter for the data and clock generators.";
            }
            else if (calType == "SJ")
            {
                this.Name = "Sinusoidal Jitter Calibration " + GetDataRateString(hsFrequency, false);
                this.Description = "This procedure does the calibration of SJ for the data generator.";
            }
            else
            {
                throw new NotImplementedException("Calibration type '" + calType + "' intended for one of Jitter calibration is wrong");
            }

            this.m_AppendDateToName = true;

            this.m_IsCalibrationProcedure.Value = true;
            this.m_HsFrequency.Value = hsFrequency;
            m_CalType = calType;
        }

        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }

            m_ChannelName = ChannelName;
            m_CalibrationChannel1.Name = "Calibration Channel Clock";
            m_CalibrationChannel2.Name = "Calibration Channel Data";


            // The SJ frequency is exposed only for SJ calibration; the other properties are shared
            // by both types.
            if (m_CalType == "SJ")
            {
                Properties.Add(m_JitterFrequency);
            }
            Properties.Add(m_JitterSeqFile);

            m_ShowRealTimeEye.Description = "Switch between realtime eye and single waveform. Real Time Eye view will increase the measurement time.";
            Properties.Add(m_ShowRealTimeEye);
            m_ShowRealTimeEye.Visibility = VFVisibilityE.EditableInExpertMode;

            m_UseSwingCalibration.Value = true;
            m_CalDir.Value = "HS" + (int)(m_HsFrequency.Value / 1.0e6) + "LP" + (Product.LpFrequency.Value / 1.0e3);

            m_JitterCalTable = new VFCalTable1dim[1];

            string fileSuffix = "";

            // A station with a switch uses table names ending in "Switch".
            if (Station.SwitchAvailable)
                fileSuffix = "Switch";

            m_DPhyEditor.SetHsDataRate(m_HsFrequency.Value);
            m_DPhyEditor.SetLpDataRate(Product.LpFrequency.Value);

            // The newly named table is replaced right after by the array the station holds for
            // this channel and type, so the history check below looks at the stored table.
            if (this.m_CalType == "SJ")
            {
                m_JitterCalTable[0] = new VFCalTable1dim("SJCalibrationSingle" + fileSuffix);
                m_JitterCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(this.ChannelName, MipiCalibrationTypeE.SJSingle);
            }
            else
            {
                m_JitterCalTable[0] = new VFCalTable1dim("ISICalibration" + fileSuffix);
                m_JitterCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(this.ChannelName, MipiCalibrationTypeE.IsiTrace);
            }

            // A stored table counts as history when it is an SJ table with more than two points or
            // any table with exactly one point, as an intrinsic run leaves; otherwise the
            // procedure shows as not run.
            if (m_JitterCalTable[0] != null &&
                ((m_CalType == "SJ" && m_JitterCalTable[0].Count > 2)
                 || m_JitterCalTable[0].Count == 1))
            {
                m_LastCalibrationDate.Value = m_JitterCalTable[0].TimeStamp;
                Name += "; " + m_LastCalibrationDate;
                // Increasing monotony is set before the check, so a stored table whose measured
                // widths do not grow with the set value shows as failed history.
                m_JitterCalTable[0].MonotonyY = MonotonyType.Increasing;

                if (m_JitterCalTable[0].CheckMonotony())
                {
                    if (m_JitterCalTable[0].IsOffline())
                        State = SequenceTargetStateE.PassedOfflineHistory;
                    else
                        State = SequenceTargetStateE.PassedHistory;
                }
                else
                {
                    State = SequenceTargetStateE.FailedHistory;
                }
            }
            else
            {
                State = SequenceTargetStateE.NotRun;
            }

            return true;
        }

        protected override void ModifyConnectionSetupText(VFConnectionSetup cs)
        {
            var desc = cs.Description;
            // Expects " Oscilloscope, Channel " at least twice, each followed by a one-character
            // channel number; with fewer occurrences, reading fragments[1] or fragments[2] throws.
            // The character after each marker is replaced, e.g. with channels 3 and 4, "Channel 1
            // ... Channel 2" becomes "Channel 3 ... Channel 4".
            var fragments = desc.Split(new[] { " Oscilloscope, Channel " }, StringSplitOptions.None);
            desc = fragments[0] + " Oscilloscope, Channel " + m_DsoChannelClk.Value + fragments[1].Substring(1) + " Oscilloscope, Channel " + m_DsoChannelData.Value + fragments[2].Substring(1);

            // The warning is added only for non-default channels, and the Contains check stops
            // repeated calls from appending it twice.
            if (m_DsoChannelClk.Value != 1 || m_DsoChannelData.Value != 2)
            {
                if (!desc.Contains("The default calibration channels are changed"))
                {
                    desc += " \\par The default calibration channels are changed. Connection diagram doesn't correspond to the changes. Pleae connect to the proper oscilloscope channels based on the text described above.";
                }
            }

            cs.Description = desc;
        }

        /// <summary>
        /// M8190A setups get their own name; otherwise the module and generator pair depend on
        /// whether the clock sits on a separate module.
        /// </summary>
        public override string GetConnectionName()
        {
            String name = "Jitter Calibration ";

            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                name += "M8190A";

            }
            else
            {
                if (Product.ClockOnSeparateModule)
                    name += "Module 2 Generator 1 and 2";
                else
                    name += "Module 1 Generator 3 and 4";

                name += " M8195A";
            }
            return name;
        }

        protected override bool Init()
        {
            // The table name carries the HS rate in MBit, e.g. 2.5e9 gives "SJ Cal. 2500MBit".
            if (m_CalType == "SJ")
                TableName = "SJ Cal. " + (m_HsFrequency.Value / 1e6).ToString("0") + "MBit";
            else
                TableName = "Jitter Cal.  " + (m_HsFrequency.Value / 1e6).ToString("0") + "MBit";

            m_Ezjit = m_Dso;

            m_DsoChannelClk.Value = (int)m_CalibrationChannel1.Value;
            m_DsoChannelData.Value = (int)m_CalibrationChannel2.Value;

            // Equal channels stop the run before base.Init. Results are initialised first, and the
            // log context is set to the result name up to its first ';' followed by the name's
            // last character.
            if (m_DsoChannelClk.Value == m_DsoChannelData.Value)
            {
                this.Log(VFLogSeverityTypeE.Critical, "Calibration channels for clock and data need to be different.");
                InitResults();

                char num = this.Result.Name[this.Result.Name.Length - 1];
                VFLog2.Instance.SetLogContext(this.Result.Name.Split(';')[0] + num);
                return false;
            }

            if (!base.Init())
            {
                return false;
            }
            if (this.Abort)
            {
                return false;
            }

            InitGraphTable();

            // The sweep restarts at the minimum on every run, and the table is emptied before new
            // points are appended.
            m_MeasValue.Value = m_MinValue.Value;
            m_UpperIntervalMeasured = false;

            m_JitterCalTable[0].Clear();

            InitDso();

            // The SJ baseline is measured after InitDso. A failed measurement (Double.MinValue) or
            // a zero width, which HistogramMeasurements returns when no eye is found, ends Init
            // with false.
            if (m_CalType.Equals("SJ"))
            {
                m_JitterOffset = HistogramMeasurements(0.0);
                if (m_JitterOffset == Double.MinValue || m_JitterOffset == 0)
                {
                    Log(VFLogSeverityTypeE.Critical, "Jitter is too high, please check setup");
                    return false;
                }
            }
            if (m_CalType == "IntrinsicISI")
            {
                StepMessage = "Measuring Intrinsic Jitter Amplitude";
            }
            else
            {
                StepMessage = "Measuring Jitter Amplitude = " + m_MeasValue.ToFormattedNumberString();
            }
            return true;
        }

        protected override void SetupSystem()
        {
            // Generators are stopped and the editor reset before the pattern and levels are
            // reprogrammed.
            StopSystems();
            this.m_DPhyEditor.ResetParameters();

            InitMipiPatternGenerator();

            MipiLevels levels = new MipiLevels();
            levels.SetLevels(0.0, 1.0, 0.2, 0.1);
            this.m_DPhyEditor.SetLevels("All", levels, true);

            Product.ClockDataSkewValid = false;

            // SJ starts on the tested lane at zero amplitude and the configured SJ frequency; Step
            // then sets the amplitude for each point.
            if (m_CalType.Equals("SJ"))
            {
                this.m_DPhyEditor.EnableSJ(true);
                this.m_DPhyEditor.EnableCalibratedSJ(false);
                this.m_DPhyEditor.SetSJChannel(this.ChannelName);
                this.m_DPhyEditor.SetSJ(0, m_JitterFrequency.Value);
            }

            // A failed alignment aborts and returns before Apply. A failed Apply also aborts, but
            // still reaches the settle delay and the hardware flag.
            if (!AlignClockData())
            {
                Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
                FireAbortRequest();
                return;
            }

            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Setup System failed");
                FireAbortRequest();
            }

            System.Threading.Thread.Sleep(500);
            Product.InitHWSetting = true;
        }

        protected override void InitMipiPatternGenerator()
        {
            // The HS rate comes from the product's first HS frequency, not m_HsFrequency. Sync
            // word and bit order are set before the sequence file is loaded, and timings after it.
            MipiTimings timings = Product.DefaultTiming;
            timings.HsFrequency = Product.HsFrequencies.Value[0];
            timings.LpFrequency = Product.LpFrequency.Value;
            timings.Mode = MipiModeE.HighSpeed;

            this.m_DPhyEditor.SetSyncWord(Product.SyncWord.Value);
            this.m_DPhyEditor.LSBFirst(Product.LsbFirst.Value);

            LoadSequenceFromAnyFile(m_JitterSeqFile.Value, false);
            m_DPhyEditor.SetTimings(timings);

            Log(VFLogSeverityTypeE.Internal, "apply calibrations");
        }

        /// <summary>
        /// Both channels are auto-scaled at a time base of one unit interval per division, then the
        /// scale narrows to 0.2 unit intervals per division for the measurements.
        /// </summary>
        private void InitDso()
        {
            m_Dso.Reset();
            System.Threading.Thread.Sleep(1000);

            ScopeSourceE s1;
            GetScopeSource(m_CalibrationChannel1.Value, out s1);
            ScopeSourceE s2;
            GetScopeSource(m_CalibrationChannel2.Value, out s2);

            // Source 1 is hidden first, then the clock channel is shown.
            m_Dso.DisplaySource((ScopeSourceE)1, false);
            m_Dso.DisplaySource(s1, true);

            double dataRate = Product.HsFrequencies.Value[0];

            m_Dso.SetTimeBaseScale(1.0 / dataRate);

            double range, offset, lowerBound, upperBound;
            AutoScaleChannel(s1, 0.5, out range, out offset, out lowerBound, out upperBound);
            // Each trigger level is placed at the offset returned by that channel's auto-scale.
            m_Dso.SetTriggerLevel(s1, offset);

            AutoScaleChannel(s2, 1.5, out range, out offset, out lowerBound, out upperBound);
            m_Dso.SetTriggerLevel(s2, offset);

            m_Dso.DisplaySource(s1, true);
            m_Dso.DisplaySource(s2, true);

            // HistogramMeasurements searches in steps of one fifth of this scale, e.g. 0.2 / 1e9 =
            // 2e-10 s per division gives steps of 4e-11 s.
            m_Dso.SetTimeBaseScale(0.2 / dataRate);

            m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);

            // Sampling is picked by data rate: at 1e9 on a 90k scope it is 12e6 and 40e9; at 0.5e9
            // or more on another scope, or from 0.25e9 upward, it is 1e6 and 20e9; below that, 1e6
            // and 10e9.
            if (dataRate >= 0.5e9 && m_Dso.Is90kScope)
                m_Dso.SetSampling(12e6, 40.0e9);
            else if (dataRate >= 0.25e9)
                m_Dso.SetSampling(1e6, 20.0e9);
            else
                m_Dso.SetSampling(1e6, 10.0e9);

            m_Dso.StopAcquiring();
            m_Dso.ClearDisplay();
            SetupEmbedding();

            VFScopeClockMethodSetup clockMethodSetup = new VFScopeClockMethodSetup("default");

            // Clock lanes recover the clock with FOPLL at half the data rate, set the RjDj source
            // and return early, so only data lanes reach the real-time eye setup below.
            if (m_TestedChannel.Value.ToString().StartsWith("Clock"))
            {
                clockMethodSetup.Frequency = dataRate / 2.0;
                clockMethodSetup.ClockEdges = TransitionType.CrossOver;
                clockMethodSetup.FixedMode = FixedModeE.SEMI;
                clockMethodSetup.Source = s1;
                clockMethodSetup.ClockMultiplier = 1;
                m_Dso.SetClockMethod(DsoClockMethodE.FOPLL, clockMethodSetup);
                m_Dso.SetRjDjSource(s1);
                return;
            }
            else
            {
                clockMethodSetup.Frequency = dataRate / 2.0;
                clockMethodSetup.ClockEdges = TransitionType.CrossOver;
                clockMethodSetup.FixedMode = FixedModeE.SEMI;
                clockMethodSetup.Source = s1;
                clockMethodSetup.ClockMultiplier = 1;
                m_Dso.SetClockMethod(DsoClockMethodE.FIXed, clockMethodSetup);
            }

            // The folded eye and colour grade are used only online with the real-time eye enabled.
            // Revision 5 or later on a 90k scope folds the data channel directly, while other
            // scopes fold FUNCtion1.
            if (m_ShowRealTimeEye.Value && !Offline)
            {
                if (m_Dso.InstrumentRevisionObject.Major >= 5 && m_Dso.Is90kScope)
                {
                    m_Dso.SetMaskEyeHorizontalScale(0.2 / dataRate);
                    m_Dso.SetMaskEyeFolding(true, s2);
                    m_Dso.SetColorGrade(true, s2);
                }
                else
                {
                    m_Dso.SetMaskEyeFolding(true, ScopeSourceE.FUNCtion1);
                    m_Dso.SetColorGrade(true, ScopeSourceE.FUNCtion1);
                }
            }
        }

        /// <summary>
        /// Each call records one point. Intrinsic runs measure once and save; SJ runs record one
        /// amplitude per call and save only after the last one.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            double result = 0;

            // For SJ, a zero set value is neither applied nor measured; it is recorded as a zero
            // width.
            if (m_CalType == "SJ")
            {
                if (m_MeasValue.Value != 0)
                {
                    this.m_DPhyEditor.SetSJ(m_MeasValue.Value, m_JitterFrequency.Value);
                    if (!Apply())
                    {
                        Log(VFLogSeverityTypeE.Critical, "Measurement values cannot be applied");
                        return false;
                    }
                }
                else
                    result = 0;
            }

            // Intrinsic runs measure on every call, SJ runs only for nonzero set values.
            if (m_MeasValue.Value != 0 || !(m_CalType == "SJ"))
            {
                result = HistogramMeasurements(0.0);
            }


            // && binds tighter, so this fails on a zero width with a nonzero set value, on
            // Double.MinValue, or on abort. A zero width with a zero set value, as in the
            // intrinsic case, passes.
            if (m_MeasValue.Value != 0 && result == 0 || result == Double.MinValue || this.Abort)
                return false;
            if (m_CalType != "SJ")
            {
                // The intrinsic table gets one point at x = m_MeasValue, which is the minimum. The
                // displayed value is the width times the HS rate, e.g. 3e-11 s at 1e9 shows 0.03
                // unit intervals.
                m_JitterCalTable[0].Append(m_MeasValue.Value, result);

                AddEntry(TableName, "Measured Jitter", new VFValue(result * Product.HsFrequencies.Value[0], UnitType.Current));
                m_MeasAmplitude.Value = result;

                if (m_CalType.Equals("IntrinsicISI"))
                {
                    //Put intrinsic Jitter value in w.r.t table in 2.3.8
                    foreach (VFProcedure procedure in ((VFSequenceTarget)m_Product).Procedures)
                    {
                        // Only HsClkDataTimingProcedure instances whose name starts with "Test
                        // 2.3.8" receive the value.
                        if (procedure.Name.StartsWith("Test 2.3.8") && procedure is HsClkDataTimingProcedure)
                        {
                            // A Data0 calibration feeds both the Clock and Data0 procedures, and
                            // continue skips the same-channel check below so each is set once.
                            // Other lanes feed only the procedure with the same channel name.
                            if (ChannelName == "Data0")
                            {
                                //For Data0 lane, populate 2 channels but for Data1-3 lanes only one channel
                                if (((MipiProcedure)procedure).ChannelName == "Clock" || ((MipiProcedure)procedure).ChannelName == "Data0")
                                {
                                    ((HsClkDataTimingProcedure)procedure).SetIntrinsicJitter(m_MeasAmplitude.Value);
                                    continue;
                                }
                            }
                            if (ChannelName == ((MipiProcedure)procedure).ChannelName)
                            {
                                ((HsClkDataTimingProcedure)procedure).SetIntrinsicJitter(m_MeasAmplitude.Value);
                            }
                        }
                    }
                }

                AddResult(TableName, true);
                Result.Value = ProcedureResultType.Passed;
            }
            else
            {
                // Both values are rounded to four places because repeated steps accumulate error.
                // For example, 0.05 added ten times may land just below 0.5, and without rounding
                // that would take one more point.
                if (Math.Round(m_MeasValue.Value, 4) < Math.Round(m_MaxValue.Value, 4))
                {
                    // The table x is the set value divided by the HS rate (0.1 at 1e9 gives 1e-10
                    // s). The graph shows set value and width in unit intervals.
                    m_JitterCalTable[0].Append(m_MeasValue.Value / m_HsFrequency.Value, result);
                    AddResult(TableName, true);

                    SetX(TableName, new VFValue(m_MeasValue));
                    AddY(TableName, "Measured Jitter", new VFValue(result * m_HsFrequency.Value, UnitType.Current));

                    m_MeasValue.Value += m_StepSize.Value;
                    // FireNextStepRequest has the sequence call Step again for the next amplitude;
                    // returning here skips saving until the sweep is done.
                    FireNextStepRequest();
                    StepMessage = "Testing Jitter Amplitude = " + m_MeasValue.ToFormattedNumberString();
                    return true;
                }
                else
                {
                    // A non-monotonic sweep fails and returns before the table is registered with
                    // the station or saved.
                    if (!m_JitterCalTable[0].CheckMonotony())
                    {
                        Result.Value = ProcedureResultType.Failed;
                        Log(VFLogSeverityTypeE.Critical, "Array is not monotonic. Please check measurement data.");
                        return true;
                    }
                    Result.Value = ProcedureResultType.Passed;
                }
            }

            // Reached once per intrinsic run and at the end of a monotonic SJ sweep. The table is
            // marked increasing, copied to its initial form, time-stamped, registered under the
            // channel and type that OnCreate reads, and saved in m_CalDir.
            m_JitterCalTable[0].MonotonyY = MonotonyType.Increasing;
            m_JitterCalTable[0].CopyToInitialCalTable();
            m_JitterCalTable[0].TimeStamp = DateTime.Now;

            if (m_CalType == "SJ")
            {
                // The SJ frequency is stored with the table as a parameter.
                m_JitterCalTable[0].AddParameter("Frequency", m_JitterFrequency.Value.ToString());
                Station.SetCalibrationTable(this.ChannelName, MipiCalibrationTypeE.SJSingle, this.m_JitterCalTable, Offline);
            }
            else
            {
                Station.SetCalibrationTable(this.ChannelName, MipiCalibrationTypeE.IsiTrace, this.m_JitterCalTable, Offline);
            }
            Station.SaveCalibrationTable(m_JitterCalTable[0], Offline, m_CalDir.Value);

            return true;
        }

        protected override bool CleanUp(bool sequenceComplete)
        {
            // For SJ runs only, SJ is switched off and its amplitude returned to zero before the
            // base clean-up.
            if (m_CalType == "SJ")
            {
                this.m_DPhyEditor.EnableSJ(false);
                this.m_DPhyEditor.EnableCalibratedSJ(false);
                this.m_DPhyEditor.SetSJ(0, 0.1e9);
            }
            return base.CleanUp(sequenceComplete);
        }

        /// <summary>
        /// SJ gets an X/Y plot of set against measured jitter, with the Y axis up to just under the
        /// maximum plus 0.3; the intrinsic run gets one measured column. A failed table init is
        /// logged and returns false.
        /// </summary>
        private bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable(TableName);
            m_GraphTable.Caption = TableName;
            m_GraphTable.Title = this.m_GraphTable.Caption;

            if (m_CalType == "SJ")
            {
                m_GraphTable.SubTitle = "Calibrates the SJ Amplitude";
                m_GraphTable.DefineXAxis("Set Jitter", new VFValue(0, UnitType.Current), m_MaxValue, -3, ScaleType.Linear);
                m_GraphTable.DefineY1Axis("Measured Jitter", new VFValue(0, UnitType.Current), new VFValue(m_MaxValue.Value + 0.3 - 0.00000000001, UnitType.Current), -3, ScaleType.Linear);
                m_GraphTable.AddXColumn("Set Jitter", 0, 8);
                m_GraphTable.AddY1Plot("Measured Jitter", 0, 8, false);
            }
            else
            {
                m_GraphTable.SubTitle = "Calibrates the Intrinsic Jitter Amplitude";
                m_GraphTable.AddFurtherColumn("Measured Jitter", UnitType.Current, -3, 0, 8, false);
            }
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }
            AttachViewer(false);
            return true;
        }

        /// <summary>
        /// Returns the larger peak-to-peak histogram width of the two data crossings around the
        /// centred eye, in time-axis units, less m_JitterOffset for SJ. Returns Double.MinValue on
        /// abort or on any exception in the measurement, and 0 when no eye is found. The vCenter
        /// argument is replaced by the data channel offset.
        /// </summary>
        private double HistogramMeasurements(double vCenter)
        {
            double histoPP = 0.0;
            double deltaX = 0;

            ScopeSourceE s;
            GetScopeSource(m_CalibrationChannel2.Value, out s);
            vCenter = m_Dso.GetOffset(s);

            if (!Offline)
            {
                // One single acquisition is taken, then processing is polled every 2 s; an abort
                // during polling returns Double.MinValue.
                m_Dso.StopAcquiring();
                m_Dso.ClearDisplay();
                System.Threading.Thread.Sleep(2000);
                m_Dso.SingleAcquisition();
                System.Threading.Thread.Sleep(5000);
                m_Dso.GetProcessingComplete();

                do
                {
                    // Wait until acquisition complete.
                    System.Threading.Thread.Sleep(2000);
                    if (this.Abort)
                    {
                        // Break out of measurements..
                        return Double.MinValue;
                    }
                } while (!m_Dso.GetProcessingComplete());

                try
                {
                    // A vertical-axis histogram in a band of ±0.001 around the offset collects
                    // hits where the waveform crosses that level.
                    m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
                    m_Dso.SetHistogramVerticalLimits(vCenter + 0.001, vCenter - 0.001);
                    m_Dso.SetHistogramDisplay(true);

                    // The search windows start one fifth of the time-base scale away from the
                    // screen centre on each side.
                    double xCenterX = (m_Dso.GetTimeBaseScale() / 5);
                    double xCenterNeg = -(m_Dso.GetTimeBaseScale() / 5);

                    double histMin;
                    // Each pass widens the right window by scale/5 until the histogram minimum is
                    // 1e9 or less (a crossing found) or the edge passes five divisions; the left
                    // search below mirrors it.
                    do
                    {
                        // Set the histogram limits to an initial value just to find the transitions in the upper half
                        xCenterX += (m_Dso.GetTimeBaseScale() / 5);
                        m_Dso.SetHistogramHorizontalLimits(m_Dso.GetTimeBaseScale() / 5, xCenterX);
                        histMin = m_Dso.GetHistogramMin();
                    } while (histMin > 1e9 && xCenterX <= m_Dso.GetTimeBaseScale() * 5);

                    double histMin1;
                    do
                    {
                        // Set the histogram limits to an initial value just to find the transitions in the lower half
                        xCenterNeg -= (m_Dso.GetTimeBaseScale() / 5);
                        m_Dso.SetHistogramHorizontalLimits(xCenterNeg, -(m_Dso.GetTimeBaseScale() / 5));
                        histMin1 = m_Dso.GetHistogramMin();
                    } while (histMin1 > 1e9 && xCenterNeg >= -(m_Dso.GetTimeBaseScale() * 5));

                    // Both searches must stop inside ±5 divisions for the eye to be positioned.
                    if (xCenterX < m_Dso.GetTimeBaseScale() * 5 && xCenterNeg > -(m_Dso.GetTimeBaseScale() * 5))
                    {
                        // This equality is exact when both searches stopped on their first pass,
                        // since doubling scale/5 is exact. At 1e9 with 2e-10 s per division, edges
                        // at ±8e-11 give deltaX = 5e-10 - 8e-11 = 4.2e-10. A right edge at 1.2e-10
                        // with a left edge at -2e-10 gives (1.2e-10 - 5e-10) / 2 = -1.9e-10.
                        if (Math.Abs(xCenterNeg) == 2.0 * (m_Dso.GetTimeBaseScale() / 5) && xCenterX == 2.0 * (m_Dso.GetTimeBaseScale() / 5))
                        {
                            deltaX = 0.5 / m_HsFrequency.Value + xCenterNeg;
                        }
                        else if (xCenterX < Math.Abs(xCenterNeg))
                        {
                            deltaX = (xCenterX - 0.5 / m_HsFrequency.Value) / 2.0;
                        }
                        else
                        {
                            deltaX = (0.5 / m_HsFrequency.Value + xCenterNeg) / 2.0;
                        }

                        // Revision 5 or later on a 90k scope moves the mask-eye position; other
                        // scopes move the time-base position.
                        if (m_Dso.InstrumentRevisionObject.Major >= 5 && m_Dso.Is90kScope)
                        {
                            m_Dso.SetMaskEyeHorizontalPosition(deltaX);
                        }
                        else
                        {
                            m_Dso.SetTimeBasePosition(deltaX);
                        }
                    }
                    else
                    {
                        Log(VFLogSeverityTypeE.Critical, "Eye diagram formation is incorrect");
                        return histoPP;
                    }

                    // The histogram window spans ±4.8 divisions around deltaX.
                    double histStartX = deltaX - 4.8 * m_Dso.GetTimeBaseScale();
                    double histEndX = deltaX + 4.8 * m_Dso.GetTimeBaseScale();
                    m_Dso.SetHistogramHorizontalLimits(histStartX, histEndX);
                    m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
                    m_Dso.SetHistogramVerticalLimits(vCenter + 0.001, vCenter - 0.001);
                    double histMin2, histMax2;
                    int tExceedCount = 0;
                    // Minimum and maximum both below 10 count as a transition found. Up to 11
                    // reads are made 2 s apart before the exception, which the catch turns into
                    // Double.MinValue.
                    while (true)
                    {
                        System.Threading.Thread.Sleep(2000);
                        histMin2 = m_Dso.GetHistogramMin();
                        histMax2 = m_Dso.GetHistogramMax();
                        if (histMin2 < 10 && histMax2 < 10)
                            break;
                        if (tExceedCount >= 10)
                            throw new Exception("Couldn't find data transition.");
                        tExceedCount++;
                    }
                    // The window is split at the midpoint of the hits so each crossing is measured
                    // on its own, and the wider one becomes the result.
                    double histCenter = (histMin2 + histMax2) / 2.0;
                    m_Dso.SetHistogramHorizontalLimits(histStartX, histCenter);
                    double histoPP1 = m_Dso.GetHistogramWidthPP();

                    System.Threading.Thread.Sleep(1000);
                    m_Dso.SetHistogramHorizontalLimits(histCenter, histEndX);
                    System.Threading.Thread.Sleep(1000);
                    double histoPP2 = m_Dso.GetHistogramWidthPP();

                    histoPP = Math.Max(histoPP1, histoPP2);

                    if (m_CalType == "SJ")
                    {
                        histoPP -= m_JitterOffset;
                    }
                }
                catch (Exception e1)
                {
                    Log(VFLogSeverityTypeE.Critical, e1.Message);
                    return Double.MinValue;
                }
            }
            else //if offline
            {
                // Offline returns 3e-11 for the intrinsic type. For SJ it returns the set value
                // plus 0.015, divided by the HS rate, e.g. 0.1 at 1e9 gives 1.15e-10; no offset is
                // subtracted on this path.
                if (m_CalType.Contains("ISI"))
                {
                    histoPP = 3e-11;
                }
                else
                {
                    histoPP = m_MeasValue.Value / m_HsFrequency.Value + 0.015 / m_HsFrequency.Value;
                }
            }
            return histoPP;
        }
    }
}
