using System;
using System.Collections.Generic;

using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    /// <summary>
    /// Calibrates one jitter impairment of the C-PHY frame generator (TRTF, ISI, SJ or DCD). The
    /// impairment is swept uncalibrated, the crossing width is measured on the scope and the
    /// set/measured pairs become the generator's table of that type, which the calibrated setters
    /// of CPhyFrameGenerator read backwards.
    /// </summary>
    public class JitterCalibration : CPhyProcedure
    {
        protected VFCalTable1dim m_JitterCalTable;
        protected string m_ChannelName;

        private string m_CalType;
        private CPhyCalibrationTypeE m_CalibrationType;
        private double m_JitterOffset;

        // TRTF, SJ and DCD are set in UI; ISI is set as the ISI scaling factor (0 to 10).
        protected VFValue m_MinValue = new VFValue("Min Jitter Value", 0, UnitType.UnitInterval);
        protected VFValue m_MaxValue = new VFValue("Max Jitter Value", 0.5, UnitType.UnitInterval);
        protected VFValue m_StepSize = new VFValue("Step Size", 0.05, UnitType.UnitInterval);
        protected VFString m_JitterSeqFile = new VFString("HS Sequence File", "CPhyJitterCalibration.seq");

        protected VFValue m_MeasValue = new VFValue("Set Value", 0, UnitType.UnitInterval);
        protected VFValue m_MeasAmplitude = new VFValue("Meas Value", 0, UnitType.Time);
        protected VFString m_CalDir = new VFString("Calibration Directory", "");

        protected VFValue m_HsFrequency = new VFValue("HS Frequency", 0.0, UnitType.Frequency);
        protected VFValue m_JitterFrequency = new VFValue("SJ Frequency", 0.24e9, 0.02e9, 0.5e9, UnitType.Frequency);
        protected VFString m_SParameter6 = new VFString("Six Port S-Parameter File", "SParam.s6p");

        protected VFInteger m_DsoChannel = new VFInteger("DSO channel", 4, 1, 4);

        public JitterCalibration(int procedureID, CPhyChannelE testedChannel, double hsFrequency, string calType)
            : base(procedureID, testedChannel)
        {
            switch (calType)
            {
                case "TRTF":
                    Name = "TRTF Calibration " + GetSSwitchRateString(hsFrequency, false);
                    m_CalibrationType = CPhyCalibrationTypeE.Trtf;
                    break;
                case "ISI":
                    Name = "ISI Calibration " + GetSSwitchRateString(hsFrequency, false);
                    m_CalibrationType = CPhyCalibrationTypeE.ISI;
                    break;
                case "SJ":
                    Name = "Sinusoidal Jitter Calibration " + GetSSwitchRateString(hsFrequency, false);
                    m_CalibrationType = CPhyCalibrationTypeE.SJitter;
                    break;
                case "DCD":
                    Name = "DCD Calibration " + GetSSwitchRateString(hsFrequency, false);
                    m_CalibrationType = CPhyCalibrationTypeE.DCD;
                    break;
                default:
                    throw new NotImplementedException("Calibration type '" + calType + "' intended for one of Jitter calibration is wrong");
            }
            Description = "This procedure does the calibration of " + calType + " for the data generator.";

            m_AppendDateToName = true;
            m_IsCalibrationProcedure.Value = true;
            m_HsFrequency.Value = hsFrequency;
            m_CalType = calType;
        }

        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }

            m_ChannelName = ChannelName;

            List<IVFInstrument> requiredInstruments = new List<IVFInstrument>();
            requiredInstruments.Add(m_Dso);
            if (!Station.PlugInMode)
            {
                requiredInstruments.Add(Station.M8000System);
            }
            if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
            {
                requiredInstruments.Add(Station.M8190_1System);
                requiredInstruments.Add(Station.M8190_2System);
            }
            else
            {
                requiredInstruments.Add(Station.M8195_1System);
            }
            SetRequiredInstruments(requiredInstruments.ToArray());

            Properties.Add(m_MinValue);
            Properties.Add(m_MaxValue);
            Properties.Add(m_StepSize);
            if (m_CalType == "SJ")
            {
                Properties.Add(m_JitterFrequency);
            }
            if (m_CalType == "ISI")
            {
                Properties.Add(m_SParameter6);
            }
            Properties.Add(m_JitterSeqFile);
            m_DsoChannel.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_DsoChannel);

            // The tables are rate dependent: the generator looks them up in the folder of its
            // current HS and LP rate, e.g. "HS2500LP10000".
            m_CPhyPatternGenerator.SetHsDataRate(m_HsFrequency.Value);
            m_CPhyPatternGenerator.SetLpDataRate(Product.LpFrequency.Value);
            m_CalDir.Value = CPhyFrameGenerator.GetDataRateString(m_HsFrequency.Value, Product.LpFrequency.Value);

            m_JitterCalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, m_CalibrationType, Offline);

            // A stored table counts as present when it has more than the two points of the
            // default table. Anything else is reported as missing.
            if (m_JitterCalTable != null && m_JitterCalTable.Count > 2)
            {
                m_LastCalibrationDate.Value = m_JitterCalTable.TimeStamp;
                Name += "; " + m_LastCalibrationDate;
                // Monotony must be set to rising before CheckMonotony, because the check runs
                // against this setting.
                m_JitterCalTable.MonotonyY = MonotonyType.Increasing;

                if (m_JitterCalTable.CheckMonotony())
                {
                    if (m_JitterCalTable.IsOffline())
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

        public override string GetConnectionName()
        {
            String name = "Jitter Calibration";

            if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
            {
                name += " M8190A";
            }
            else
            {
                name += " M8195A";
            }
            return name;
        }

        protected override bool Init()
        {
            TableName = m_CalType + " Cal. " + m_ChannelName + " " + (m_HsFrequency.Value / 1e6).ToString("0") + "MBit";

            if (!base.Init())
            {
                return false;
            }
            if (Abort)
            {
                return false;
            }

            InitGraphTable();

            m_MeasValue.Value = m_MinValue.Value;

            // The table is cleared only after base.Init succeeds, so an aborted Init leaves the
            // loaded table untouched.
            m_JitterCalTable.Clear();

            InitDso();

            if (m_CalType.Equals("SJ"))
            {
                // The SJ baseline is measured with the SJ amplitude set to zero in SetupSystem.
                // Every later SJ histogram result has this baseline subtracted.
                m_JitterOffset = HistogramMeasurements();
                if (m_JitterOffset == double.MinValue)
                {
                    Log(VFLogSeverityTypeE.Critical, "Jitter is too high, please check setup");
                    return false;
                }
            }
            StepMessage = "Measuring " + m_CalType + " = " + m_MeasValue.ToFormattedNumberString();
            return true;
        }

        protected override void SetupSystem()
        {
            StopSystems();

            m_TestMode = MipiTestModeE.HS;
            InitMipiPatternGenerator();
            m_CPhyPatternGenerator.StoreSequence();
            m_CPhyPatternGenerator.SetLevels("All", m_DefaultLevels, true);

            // All impairments start switched off; Step raises only the calibrated one.
            m_CPhyPatternGenerator.SetSJitter(false, 0, m_JitterFrequency.Value);
            m_CPhyPatternGenerator.SetDCD(false, 0);
            m_CPhyPatternGenerator.SetISIState(m_CalType == "ISI");
            if (m_CalType == "ISI")
            {
                m_CPhyPatternGenerator.SetISI(m_SParameter6.Value);
                m_CPhyPatternGenerator.SetISIScaling(false, 0);
            }

            SetOutputs(true);
            // A 500 ms pause lets the generator output settle before the first acquisition.
            System.Threading.Thread.Sleep(500);
            StartSystems(true);
            Product.InitHWSetting = true;
        }

        protected override void InitMipiPatternGenerator()
        {
            // The jitter sequence replaces the product's HS sequence; timings and calibrations
            // follow as for every HS test.
            LoadSequenceFromFile(m_JitterSeqFile.Value, false);
            CPhyTimings timings = m_CPhyPatternGenerator.CPhyTiming;
            timings.HsFrequency = m_HsFrequency.Value;
            timings.LpFrequency = Product.LpFrequency.Value;
            SetAndApplyTimings(timings);
            m_CPhyPatternGenerator.LoadFrequencyDependentCalTables(m_CPhyPatternGenerator.CalibrationTablePath);
        }

        private void InitDso()
        {
            m_Dso.Reset();
            System.Threading.Thread.Sleep(1000);

            double dataRate = m_HsFrequency.Value;

            // For auto-scaling the timebase is one UI per division, e.g. 1 ns/div at 1e9.
            // Afterwards it drops to 0.2 UI per division (200 ps/div).
            m_Dso.SetTimeBaseScale(1.0 / dataRate);
            double center = CenterWaveForm(m_DsoChannel.Value);
            m_Dso.SetTriggerLevel((ScopeSourceE)m_DsoChannel.Value, center);
            m_Dso.SetTimeBaseScale(0.2 / dataRate);
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);

            // Sampling depends on the data rate: 40 GSa/s needs a 90k scope and at least 0.5e9.
            if (dataRate >= 0.5e9 && m_Dso.Is90kScope)
                m_Dso.SetSampling(12e6, 40.0e9);
            else if (dataRate >= 0.25e9)
                m_Dso.SetSampling(1e6, 20.0e9);
            else
                m_Dso.SetSampling(1e6, 10.0e9);

            m_Dso.StopAcquiring();
            m_Dso.ClearDisplay();
            SetupEmbedding();
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }
            if (Abort)
            {
                return true;
            }

            // The set value goes to the generator uncalibrated; the generator stops for every
            // change, so it is started again before measuring.
            double setValue = m_MeasValue.Value / m_HsFrequency.Value;
            switch (m_CalType)
            {
                case "TRTF":
                    m_CPhyPatternGenerator.SetTRTF(false, setValue);
                    break;
                case "SJ":
                    m_CPhyPatternGenerator.SetSJitter(false, m_MeasValue.Value, m_JitterFrequency.Value);
                    break;
                case "DCD":
                    m_CPhyPatternGenerator.SetDCD(false, setValue);
                    break;
                default:
                    setValue = m_MeasValue.Value;
                    m_CPhyPatternGenerator.SetISIScaling(false, setValue);
                    break;
            }
            StartSystems(false);

            double result = HistogramMeasurements();

            // A reading of double.MinValue means the eye was not formed or the run was aborted.
            if (result == double.MinValue || Abort)
            {
                Result.Value = ProcedureResultType.Failed;
                return false;
            }

            // X is what the generator is given (seconds, or the ISI scale), Y the measured width
            // in seconds.
            m_JitterCalTable.Append(setValue, result);
            m_MeasAmplitude.Value = result;
            AddResult(TableName, true);
            SetX(TableName, new VFValue(m_MeasValue));
            // Multiplying by the data rate gives UI, e.g. 30 ps at 1e9 gives 0.03 UI.
            AddY(TableName, "Measured Jitter", new VFValue(result * m_HsFrequency.Value, UnitType.UnitInterval));

            // Rounding to 4 decimals keeps the sum of repeated steps from missing or overshooting
            // the maximum.
            if (Math.Round(m_MeasValue.Value + m_StepSize.Value, 4) <= Math.Round(m_MaxValue.Value, 4))
            {
                m_MeasValue.Value += m_StepSize.Value;
                StepMessage = "Measuring " + m_CalType + " = " + m_MeasValue.ToFormattedNumberString();
                FireNextStepRequest();
                return true;
            }

            // A sweep that is not monotonic fails, and the stored table is left unchanged.
            m_JitterCalTable.MonotonyY = MonotonyType.Increasing;
            if (!m_JitterCalTable.CheckMonotony())
            {
                Result.Value = ProcedureResultType.Failed;
                Log(VFLogSeverityTypeE.Critical, "Array is not monotonic. Please check measurement data.");
                return true;
            }
            Result.Value = ProcedureResultType.Passed;

            m_JitterCalTable.CopyToInitialCalTable();
            m_JitterCalTable.TimeStamp = DateTime.Now;
            if (m_CalType == "SJ")
            {
                // The SJ frequency is stored with the table, so its values are tied to it.
                m_JitterCalTable.AddParameter("Frequency", m_JitterFrequency.Value.ToString());
            }
            m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, m_CalibrationType, m_JitterCalTable);
            Station.CalData.SaveCalTable(m_JitterCalTable, System.IO.Path.Combine("CPhy", m_CalDir.Value), Offline);

            return true;
        }

        protected override bool CleanUp(bool sequenceComplete)
        {
            // The impairment is switched off again, so later procedures do not start with it.
            m_CPhyPatternGenerator.SetSJitter(false, 0, m_JitterFrequency.Value);
            m_CPhyPatternGenerator.SetDCD(false, 0);
            m_CPhyPatternGenerator.SetISIState(false);
            return base.CleanUp(sequenceComplete);
        }

        private bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable(TableName);
            m_GraphTable.Caption = TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Calibrates the " + m_CalType + " Amplitude";
            m_GraphTable.DefineXAxis("Set " + m_CalType, new VFValue(m_MinValue), new VFValue(m_MaxValue), -3, ScaleType.Linear);
            m_GraphTable.DefineY1Axis("Measured Jitter", new VFValue(0, UnitType.UnitInterval), new VFValue(m_MaxValue.Value + 0.3, UnitType.UnitInterval), -3, ScaleType.Linear);
            m_GraphTable.AddXColumn("Set " + m_CalType, 0, 8);
            m_GraphTable.AddY1Plot("Measured Jitter", 0, 8, false);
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
        /// This returns the peak-to-peak crossing width in seconds, less the SJ baseline for SJ.
        /// It returns double.MinValue on abort, on any exception and when the eye is not formed.
        /// </summary>
        private double HistogramMeasurements()
        {
            double histoPP;
            double deltaX;

            if (Offline)
            {
                // Offline runs return the set value plus 0.015 UI, in seconds (0.1 UI at 1e9
                // gives 115 ps); ISI counts its scale as UI.
                return (m_MeasValue.Value + 0.015) / m_HsFrequency.Value;
            }

            double vCenter = m_Dso.GetOffset((ScopeSourceE)m_DsoChannel.Value);
            m_Dso.StopAcquiring();
            m_Dso.ClearDisplay();
            // The fixed waits give the single acquisition time to start before completion is
            // polled.
            System.Threading.Thread.Sleep(2000);
            m_Dso.SingleAcquisition();
            System.Threading.Thread.Sleep(5000);
            while (!m_Dso.GetProcessingComplete())
            {
                System.Threading.Thread.Sleep(2000);
                if (Abort)
                {
                    return double.MinValue;
                }
            }

            try
            {
                m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, m_DsoChannel.Value);
                m_Dso.SetHistogramAxis(HistogramAxisE.HORizontal);
                // A ±1 mV vertical window around the offset catches only the signal crossings.
                m_Dso.SetHistogramVerticalLimits(vCenter + 0.001, vCenter - 0.001);
                m_Dso.SetHistogramDisplay(true);

                double scale = m_Dso.GetTimeBaseScale();
                double xCenterX = scale / 5;
                double xCenterNeg = -(scale / 5);

                // The right and left windows grow by a fifth of a division per pass while the
                // histogram minimum reads above 1e9 (no hits). They stop at five divisions.
                do
                {
                    xCenterX += scale / 5;
                    m_Dso.SetHistogramHorizontalLimits(scale / 5, xCenterX);
                } while (m_Dso.GetHistogramMin() > 1e9 && xCenterX <= scale * 5);

                do
                {
                    xCenterNeg -= scale / 5;
                    m_Dso.SetHistogramHorizontalLimits(xCenterNeg, -(scale / 5));
                } while (m_Dso.GetHistogramMin() > 1e9 && xCenterNeg >= -(scale * 5));

                if (xCenterX > scale * 5 || xCenterNeg < -(scale * 5))
                {
                    Log(VFLogSeverityTypeE.Critical, "Eye diagram formation is incorrect");
                    return double.MinValue;
                }

                // deltaX is half the distance between the nearer crossing and half a UI.
                if (xCenterX < Math.Abs(xCenterNeg))
                    deltaX = (xCenterX - 0.5 / m_HsFrequency.Value) / 2.0;
                else
                    deltaX = (0.5 / m_HsFrequency.Value + xCenterNeg) / 2.0;
                m_Dso.SetTimeBasePosition(deltaX);

                // ±4.8 divisions spans nearly the whole screen around the new centre.
                double histStartX = deltaX - 4.8 * scale;
                double histEndX = deltaX + 4.8 * scale;
                m_Dso.SetHistogramHorizontalLimits(histStartX, histEndX);
                double histMin, histMax;
                int tExceedCount = 0;
                while (true)
                {
                    System.Threading.Thread.Sleep(2000);
                    histMin = m_Dso.GetHistogramMin();
                    histMax = m_Dso.GetHistogramMax();
                    // Both values below 10 means real values were read, not the placeholder of an
                    // empty histogram. The check is retried for about 20 s.
                    if (histMin < 10 && histMax < 10)
                        break;
                    if (tExceedCount >= 10)
                        throw new Exception("Couldn't find data transition.");
                    tExceedCount++;
                }
                // Splitting at the midpoint measures each crossing on its own, and the wider one
                // is kept.
                double histCenter = (histMin + histMax) / 2.0;
                m_Dso.SetHistogramHorizontalLimits(histStartX, histCenter);
                double histoPP1 = m_Dso.GetHistogramWidthPP();
                m_Dso.SetHistogramHorizontalLimits(histCenter, histEndX);
                System.Threading.Thread.Sleep(1000);
                double histoPP2 = m_Dso.GetHistogramWidthPP();

                histoPP = Math.Max(histoPP1, histoPP2);
                if (m_CalType == "SJ" && m_MeasValue.Value != 0)
                {
                    histoPP -= m_JitterOffset;
                }
            }
            catch (Exception e1)
            {
                Log(VFLogSeverityTypeE.Critical, e1.Message);
                return double.MinValue;
            }
            return histoPP;
        }
    }
}
