using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    /// <summary>
    /// Calibrates the eye opening of the jitter tolerance test (2.3.3). With calibrated TRTF, ISI
    /// and SJ applied, the DCD is adjusted until the eye width hits its target; then the swing is
    /// lowered step by step and the eye height recorded. The results are the tables
    /// "EyeOpeningCalibrationJitter2" and "EyeOpeningCalibrationVoltage" of the tested channel,
    /// which HsJitterComplianceProcedure reads.
    /// </summary>
    public class EyeOpeningCalibration : CPhyProcedure
    {
        #region fields
        protected VFValue m_EyeHeightTarget = new VFValue("Eye Height Target", 0.04, 0.02, 0.1, UnitType.Voltage);
        protected VFValue m_EyeWidthTarget = new VFValue("Eye Width Target", 0.4, 0.2, 0.8, UnitType.UnitInterval);
        protected VFValue m_EyeWidthTargetMaxVariation = new VFValue("Eye Width Max. Variation", 5, 0.0, 50, UnitType.Percentage);
        protected VFString m_JitterSeqFile = new VFString("Calibration Sequence File", "CPhyJitterCalibration.seq");
        protected VFValue m_Trtf = new VFValue("Eye Closure Target", 0.135, 0, 1, UnitType.UnitInterval);
        protected VFString m_SParameter6 = new VFString("Six Port S-Parameter File", "SParam.s6p");
        protected VFValue m_JitterFrequency = new VFValue("SJ Frequency", 240e6, 20e6, 500e6, UnitType.Frequency);
        protected VFValue m_JitterAmplitude = new VFValue("SJ Amplitude", 0.1, 0, 1, UnitType.UnitInterval);
        protected VFValue m_CurrentAppliedDCD = new VFValue("Current Applied DCD", 0, -0.5, 1, UnitType.UnitInterval);
        protected VFValue m_DifferentialVoltageAmplitude = new VFValue("Differential Voltage Amplitude", 200e-3, 100e-3, 1000e-3, UnitType.Voltage);
        protected VFValue m_HsFrequency = new VFValue("HS Frequency", 0, UnitType.DataRate);
        protected VFString m_CalDir = new VFString("Calibration Directory", "");
        protected VFInteger m_DsoChannel = new VFInteger("DSO channel", 4, 1, 4);

        protected VFCalTable1dim m_EyeOpeningCalibrationJitter;
        protected VFCalTable1dim m_EyeOpeningCalibrationVoltage;

        protected double m_CurrentEyeLeftCorner;
        protected double m_CurrentEyeRightCorner;
        protected double m_MeasuredEyeWidth;
        protected double m_MeasuredEyeHeight;
        protected double m_VDiff;

        private string m_TableNameVoltage;
        private VFGraphTable m_GraphTableHeight;
        protected string m_ChannelName;
        #endregion

        #region Constructor
        public EyeOpeningCalibration(int procedureID, CPhyChannelE testedChannel, double hsFrequency) : base(procedureID, testedChannel)
        {
            Name = "Eye Opening Calibration with Jitter " + GetSSwitchRateString(hsFrequency, false);
            Description = "This procedure calibrates the Eye Opening with Jitter.";
            m_AppendDateToName = true;
            m_IsCalibrationProcedure.Value = true;
            m_HsFrequency.Value = hsFrequency;
        }
        #endregion

        #region initialization methods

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

            m_EyeWidthTarget.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_EyeWidthTarget);
            m_EyeWidthTargetMaxVariation.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_EyeWidthTargetMaxVariation);
            m_EyeHeightTarget.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_EyeHeightTarget);
            m_Trtf.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_Trtf);
            m_SParameter6.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_SParameter6);
            m_JitterFrequency.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_JitterFrequency);
            m_JitterAmplitude.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_JitterAmplitude);
            m_DifferentialVoltageAmplitude.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_DifferentialVoltageAmplitude);
            m_JitterSeqFile.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_JitterSeqFile);
            m_DsoChannel.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_DsoChannel);

            CheckCalibrationHistory();
            return true;
        }

        /// <summary>
        /// Loads both tables from the rate folder (the same folder the jitter tolerance test reads)
        /// and sets the state from them.
        /// </summary>
        private void CheckCalibrationHistory()
        {
            m_CalDir.Value = "HS" + (int)(m_HsFrequency.Value / 1e6) + "LP" + (int)(Product.LpFrequency.Value / 1000.0);
            string dir = Path.Combine(Path.Combine(VFDirectories.GetDirectory("Calibrations"), "CPhy"), m_CalDir.Value);

            m_EyeOpeningCalibrationJitter = new VFCalTable1dim("EyeOpeningCalibrationJitter2" + m_TestedChannel.Value);
            m_EyeOpeningCalibrationVoltage = new VFCalTable1dim("EyeOpeningCalibrationVoltage" + m_TestedChannel.Value);
            m_EyeOpeningCalibrationVoltage.MonotonyX = MonotonyType.Increasing;
            m_EyeOpeningCalibrationVoltage.MonotonyY = MonotonyType.Increasing;
            m_CPhyPatternGenerator.LoadCalTable(m_EyeOpeningCalibrationJitter, dir, Offline);
            m_CPhyPatternGenerator.LoadCalTable(m_EyeOpeningCalibrationVoltage, dir, Offline);

            // The jitter table holds one point; the voltage table needs two to be interpolated.
            if (m_EyeOpeningCalibrationJitter.Count >= 1 && m_EyeOpeningCalibrationVoltage.Count >= 2)
            {
                m_LastCalibrationDate.Value = m_EyeOpeningCalibrationJitter.TimeStamp;
                Name = Name + "; " + m_LastCalibrationDate;

                if (m_EyeOpeningCalibrationVoltage.CheckMonotony())
                {
                    if (m_EyeOpeningCalibrationJitter.IsOffline())
                    {
                        State = SequenceTargetStateE.PassedOfflineHistory;
                    }
                    else
                    {
                        State = SequenceTargetStateE.PassedHistory;
                    }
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
        }

        public override string GetConnectionName()
        {
            string name = "Jitter Calibration";
            if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
            {
                name = name + " M8190A";
            }
            else
            {
                name = name + " M8195A";
            }
            return name;
        }
        #endregion

        #region procedure overrides

        protected override bool Init()
        {
            TableName = "EyeOpeningWidth " + m_ChannelName + " " + (m_HsFrequency.Value / 1e6).ToString("0") + "MBit";
            m_TableNameVoltage = "EyeOpeningHeight " + m_ChannelName + " " + (m_HsFrequency.Value / 1e6).ToString("0") + "MBit";

            // The width minimum is the target itself, the maximum the target plus the allowed
            // variation in percent: 0.4 UI with 5 % gives 0.42 UI. The height minimum is set 5 %
            // below the target.
            m_EyeWidthTarget.SetMaximum(m_EyeWidthTarget.Value + ((m_EyeWidthTargetMaxVariation.Value / 100) * m_EyeWidthTarget.Value));
            m_EyeWidthTarget.SetMinimum(m_EyeWidthTarget.Value);
            m_EyeHeightTarget.SetMinimum(m_EyeHeightTarget.Value - (m_EyeHeightTarget.Value * 0.05));
            m_DifferentialVoltageAmplitude.SetValueAndDefault(m_DifferentialVoltageAmplitude.Value);
            m_CurrentAppliedDCD.Value = 0.0;

            m_EyeOpeningCalibrationJitter.Clear();
            m_EyeOpeningCalibrationVoltage.Clear();

            if (!CheckRequiredCalibrations())
            {
                InitResults();
                return false;
            }
            if (!base.Init())
            {
                return false;
            }
            if (Abort)
            {
                return false;
            }

            InitGraphTable();

            StepMessage = "Calibrating Eye Opening @ " + m_JitterFrequency;
            return true;
        }

        /// <summary>
        /// TRTF, ISI, SJ and DCD are applied through their calibrations, so those must exist for
        /// the current rate; the operator is told which are missing.
        /// </summary>
        private bool CheckRequiredCalibrations()
        {
            List<string> missingCalibrations = new List<string>();
            m_CPhyPatternGenerator.SetHsDataRate(m_HsFrequency.Value);
            m_CPhyPatternGenerator.SetLpDataRate(Product.LpFrequency.Value);
            CPhyCalibrationTypeE[] types = { CPhyCalibrationTypeE.Trtf, CPhyCalibrationTypeE.ISI, CPhyCalibrationTypeE.SJitter, CPhyCalibrationTypeE.DCD };
            foreach (CPhyCalibrationTypeE type in types)
            {
                VFCalTable1dim table = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, type, Offline);
                // Two points or fewer are the default table InitCalTable writes: not calibrated.
                if (table == null || table.CountInitial <= 2)
                {
                    missingCalibrations.Add(type.ToString());
                }
            }

            if (missingCalibrations.Count != 0)
            {
                string text = "Please run these calibrations: \n";
                foreach (string cal in missingCalibrations)
                {
                    text = text + " - " + cal + "\n";
                }

                Log(VFLogSeverityTypeE.Critical, "Calibrations shown in the pop up window needs to be run! Aborting measurement!");
                using (AutoResetEvent autoEvent = new AutoResetEvent(false))
                using (VFSynchronizedUserActionForm form = new VFSynchronizedUserActionForm(autoEvent))
                {
                    form.SetText(text);
                    form.SetTitle("Calibrations needed to be run");
                    form.SetButtonText("OK");
                    form.ShowDialog();
                    return false;
                }
            }
            return true;
        }

        protected override void SetupSystem()
        {
            StopSystems();

            LoadSequenceFromFile(m_JitterSeqFile.Value, false);
            CPhyTimings timings = m_CPhyPatternGenerator.CPhyTiming;
            timings.HsFrequency = m_HsFrequency.Value;
            timings.LpFrequency = Product.LpFrequency.Value;
            SetAndApplyTimings(timings);
            m_CPhyPatternGenerator.LoadFrequencyDependentCalTables(m_CPhyPatternGenerator.CalibrationTablePath);
            m_CPhyPatternGenerator.StoreSequence();

            // The stress of the jitter tolerance test, all through the calibrations; DCD starts
            // at zero and is adjusted by the width loop.
            m_CPhyPatternGenerator.SetTRTF(true, m_Trtf.Value / m_HsFrequency.Value);
            m_CPhyPatternGenerator.SetISI(m_SParameter6.Value);
            m_CPhyPatternGenerator.SetISIState(true);
            m_CPhyPatternGenerator.SetDCD(true, 0);
            m_CPhyPatternGenerator.SetSJitter(true, m_JitterAmplitude.Value, m_JitterFrequency.Value);

            AdjustVoltageLevels();
            SetOutputs(true);
            Thread.Sleep(500);
            StartSystems(true);
            Product.InitHWSetting = true;
        }

        private void InitDso()
        {
            m_Dso.Reset();
            Thread.Sleep(1000);
            double dataRate = m_HsFrequency.Value;

            // One UI per division while the trigger level is found, then 0.2 UI per division for
            // the eye measurements.
            m_Dso.SetTimeBaseScale(1 / dataRate);
            double center = CenterWaveForm(m_DsoChannel.Value);
            m_Dso.SetTriggerLevel((ScopeSourceE)m_DsoChannel.Value, center);
            m_Dso.SetTimeBaseScale(0.2 / dataRate);
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.SING);
            m_Dso.SetSampling(1e6, 20e9);
            m_Dso.StopAcquiring();
            m_Dso.ClearDisplay();

            SetupEmbedding();
        }

        private bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable(TableName);
            m_GraphTable.Caption = TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Calibrates the Eye Width with Jitter";
            m_GraphTable.AddFurtherColumn("SJ Frequency", UnitType.Frequency, 6, 0, 8, true);
            m_GraphTable.AddFurtherColumn("DCD", UnitType.UnitInterval, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Eye Width", UnitType.UnitInterval, -3, 0, 5, true);
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }

            m_GraphTableHeight = new VFGraphTable(m_TableNameVoltage);
            m_GraphTableHeight.Caption = m_TableNameVoltage;
            m_GraphTableHeight.Title = m_GraphTableHeight.Caption;
            m_GraphTableHeight.SubTitle = "Calibrates the Eye Height with Jitter";
            m_GraphTableHeight.AddFurtherColumn("SJ Frequency", UnitType.Frequency, 6, 0, 8, true);
            m_GraphTableHeight.AddFurtherColumn("Voltage Amplitude", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTableHeight.AddFurtherColumn("Eye Height", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTableHeight.AddFurtherColumn("Maximum Vppd", UnitType.Voltage, -3, 0, 5, true);

            if (!InitTableData(m_GraphTableHeight))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTableHeight.Name);
                return false;
            }

            AttachViewer(false);
            return true;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            if (!CalibrateEyeWidth() || Abort)
            {
                Result.Value = ProcedureResultType.Incomplete;
                return false;
            }

            bool heightCalibrated = CalibrateEyeHeight();
            // The swing is restored to its default on both paths, because the height loop leaves
            // it reduced.
            m_DifferentialVoltageAmplitude.Value = m_DifferentialVoltageAmplitude.Default;
            if (!heightCalibrated)
            {
                Result.Value = ProcedureResultType.Incomplete;
                return false;
            }

            Result.Value = ProcedureResultType.Passed;

            // The tables are saved only after both width and height have passed, into the folder
            // the jitter tolerance test reads.
            m_EyeOpeningCalibrationJitter.CopyToInitialCalTable();
            m_EyeOpeningCalibrationVoltage.CopyToInitialCalTable();
            m_EyeOpeningCalibrationJitter.TimeStamp = DateTime.Now;
            m_EyeOpeningCalibrationVoltage.TimeStamp = DateTime.Now;
            Station.CalData.SaveCalTable(m_EyeOpeningCalibrationJitter, Path.Combine("CPhy", m_CalDir.Value), Offline);
            Station.CalData.SaveCalTable(m_EyeOpeningCalibrationVoltage, Path.Combine("CPhy", m_CalDir.Value), Offline);
            return true;
        }

        private bool CalibrateEyeWidth()
        {
            InitDso();

            m_MeasuredEyeWidth = MeasureEyeWidth(true);

            // A width not above zero means no eye was found; jitter is not adjusted from it.
            if (Abort || m_MeasuredEyeWidth <= 0)
            {
                return false;
            }

            int loopCounter = 0;
            while (!(m_MeasuredEyeWidth >= m_EyeWidthTarget.MinLimit && m_MeasuredEyeWidth <= m_EyeWidthTarget.MaxLimit))
            {
                if (loopCounter == 20 || Abort)
                {
                    FireAbortRequest();
                    return false;
                }

                // A wider eye than the target adds DCD, a narrower one removes it. Example:
                // measured 0.5 UI against a 0.4 UI target adds 0.1 UI.
                m_CurrentAppliedDCD.Value = m_CurrentAppliedDCD.Value + (m_MeasuredEyeWidth - m_EyeWidthTarget.Value);
                m_CPhyPatternGenerator.SetDCD(true, m_CurrentAppliedDCD.Value);
                StartSystems(false);

                m_MeasuredEyeWidth = MeasureEyeWidth(false);
                loopCounter++;
            }

            AddEntry(m_TableName, "SJ Frequency", m_JitterFrequency);
            AddEntry(m_TableName, "DCD", m_CurrentAppliedDCD.Value);
            AddEntry(m_TableName, "Eye Width", m_MeasuredEyeWidth);
            AddResult(m_TableName, true);

            // The jitter tolerance test reads the DCD as the Y of the first point and its other
            // settings from the parameters.
            m_EyeOpeningCalibrationJitter.Append(m_JitterFrequency.Value, m_CurrentAppliedDCD.Value);
            m_EyeOpeningCalibrationJitter.AddParameter("trtf", m_Trtf.Value.ToString());
            m_EyeOpeningCalibrationJitter.AddParameter("sparam6", m_SParameter6.Value);
            m_EyeOpeningCalibrationJitter.AddParameter("sja", m_JitterAmplitude.Value.ToString());
            m_EyeOpeningCalibrationJitter.AddParameter("sjf", m_JitterFrequency.Value.ToString());
            m_EyeOpeningCalibrationJitter.AddParameter("widthTarget", m_EyeWidthTarget.Value.ToString());
            m_EyeOpeningCalibrationJitter.AddParameter("heightTarget", m_EyeHeightTarget.Value.ToString());
            return true;
        }

        private bool CalibrateEyeHeight()
        {
            List<double> amplitudes = new List<double>();
            List<double> heights = new List<double>();
            do
            {
                AdjustVoltageLevels();
                StartSystems(false);
                m_MeasuredEyeHeight = MeasureEyeHeight();

                if (Abort)
                {
                    return false;
                }

                AddEntry(m_TableNameVoltage, "SJ Frequency", m_JitterFrequency);
                AddEntry(m_TableNameVoltage, "Voltage Amplitude", m_DifferentialVoltageAmplitude.Value);
                AddEntry(m_TableNameVoltage, "Eye Height", m_MeasuredEyeHeight);
                AddEntry(m_TableNameVoltage, "Maximum Vppd", m_VDiff);
                amplitudes.Insert(0, m_DifferentialVoltageAmplitude.Value);
                heights.Insert(0, m_MeasuredEyeHeight);
                // Each pass lowers the swing by 20 % of its current value: 200 mV, 160 mV, 128 mV.
                m_DifferentialVoltageAmplitude.Value -= m_DifferentialVoltageAmplitude.Value * 0.2;
            }
            while (m_MeasuredEyeHeight > m_EyeHeightTarget.MinLimit && m_DifferentialVoltageAmplitude.Value >= m_DifferentialVoltageAmplitude.MinLimit);

            // One pass only means even the starting swing gave too small an eye.
            if (amplitudes.Count == 1)
            {
                Log(VFLogSeverityTypeE.Critical, "The first measured value of eye height is less than the eye height target. Please increase 'Differential Voltage Amplitude' and repeat calibration.");
                return false;
            }
            // The points are stored with rising swing, so the table can be read backwards.
            for (int i = 0; i < amplitudes.Count; i++)
            {
                m_EyeOpeningCalibrationVoltage.Append(amplitudes[i], heights[i]);
            }
            return true;
        }

        /// <summary>
        /// Returns the eye width in UI, or 0 when the eye could not be located.
        /// </summary>
        private double MeasureEyeWidth(bool firstMeasurement)
        {
            if (Offline)
            {
                // With no hardware present the width is reported at the minimum, so the width
                // loop passes at once.
                return m_EyeWidthTarget.MinLimit;
            }

            m_Dso.StopAcquiring();
            m_Dso.ClearDisplay();
            Thread.Sleep(2000);
            m_Dso.SingleAcquisition();
            Thread.Sleep(m_Dso.Is90kScope ? 2500 : 12000);
            if (Abort)
            {
                return 0;
            }

            try
            {
                double offset = m_Dso.GetOffset((ScopeSourceE)m_DsoChannel.Value);
                double scale = m_Dso.GetTimeBaseScale();
                m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, m_DsoChannel.Value);
                m_Dso.SetHistogramAxis(HistogramAxisE.HORizontal);
                m_Dso.SetHistogramVerticalLimits(offset + 0.001, offset - 0.001);
                m_Dso.SetHistogramDisplay(true);

                double eyeCenter;
                if (firstMeasurement)
                {
                    // The windows widen a fifth of a division per pass until hits appear (min at
                    // or below 1e9) or five divisions are passed, finding the nearest crossing on
                    // each side of the centre.
                    double xRight = scale / 5;
                    double xLeft = -(scale / 5);
                    do
                    {
                        xRight += scale / 5;
                        m_Dso.SetHistogramHorizontalLimits(scale / 5, xRight);
                    } while (m_Dso.GetHistogramMin() > 1e9 && xRight <= scale * 5);
                    do
                    {
                        xLeft -= scale / 5;
                        m_Dso.SetHistogramHorizontalLimits(xLeft, -(scale / 5));
                    } while (m_Dso.GetHistogramMin() > 1e9 && xLeft >= -(scale * 5));

                    if (xRight > scale * 5 || xLeft < -(scale * 5))
                    {
                        Log(VFLogSeverityTypeE.Critical, "Eye diagram formation is incorrect");
                        return 0;
                    }
                    double halfUi = 0.5 / m_HsFrequency.Value;
                    eyeCenter = xRight < Math.Abs(xLeft) ? (xRight - halfUi) / 2 : (halfUi + xLeft) / 2;
                    m_Dso.SetTimeBasePosition(eyeCenter);
                }
                else
                {
                    // Later passes reuse the position found on the first pass.
                    eyeCenter = m_Dso.GetTimeBasePosition();
                }

                double limitRight = eyeCenter + (4.8 * scale);
                double limitLeft = eyeCenter - (4.8 * scale);
                m_Dso.SetHistogramHorizontalLimits(limitLeft, limitRight);
                double histMin, histMax;
                int count = 0;
                while (true)
                {
                    Thread.Sleep(2000);
                    histMin = m_Dso.GetHistogramMin();
                    histMax = m_Dso.GetHistogramMax();
                    // Both readings below 10 (seconds) mean the transitions were found.
                    if (histMin < 10 && histMax < 10)
                    {
                        break;
                    }
                    if (count >= 10)
                    {
                        throw new Exception("Could find data transition.");
                    }
                    count++;
                }
                // The midpoint splits the window into a left and a right crossing; the eye
                // corners are the inner edges of the two.
                double middleCross = (histMin + histMax) / 2;
                m_Dso.SetHistogramHorizontalLimits(limitLeft, middleCross);
                m_CurrentEyeLeftCorner = m_Dso.GetHistogramMax();
                Thread.Sleep(1000);
                m_Dso.SetHistogramHorizontalLimits(middleCross, limitRight);
                Thread.Sleep(1000);
                m_CurrentEyeRightCorner = m_Dso.GetHistogramMin();

                // Seconds to UI: 0.2 ns at 2.5 GS/s is 0.5 UI.
                return (m_CurrentEyeRightCorner - m_CurrentEyeLeftCorner) * m_HsFrequency.Value;
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Returns the smaller distance from the offset to the inner upper and lower levels in a
        /// slice 2 % of a UI wide at the eye centre the width measurement found.
        /// </summary>
        private double MeasureEyeHeight()
        {
            if (Offline)
            {
                // With no hardware present the height is a quarter of the swing and the Vppd is
                // twice the swing.
                m_VDiff = m_DifferentialVoltageAmplitude.Value * 2;
                return m_DifferentialVoltageAmplitude.Value / 4;
            }

            double offset = m_Dso.GetOffset((ScopeSourceE)m_DsoChannel.Value);
            m_Dso.StopAcquiring();
            m_Dso.ClearDisplay();
            Thread.Sleep(2000);
            m_Dso.SingleAcquisition();
            Thread.Sleep(m_Dso.Is90kScope ? 3000 : 12000);
            if (Abort)
            {
                return 0.0;
            }

            double unitIntervalCenter = (m_CurrentEyeLeftCorner + m_CurrentEyeRightCorner) / 2;
            double slice = 0.02 / m_HsFrequency.Value;
            m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, m_DsoChannel.Value);
            m_Dso.SetHistogramHorizontalLimits(unitIntervalCenter - slice / 2, unitIntervalCenter + slice / 2);
            m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
            m_Dso.SetHistogramVerticalLimits(1, offset);
            m_Dso.SetHistogramDisplay(true);
            Thread.Sleep(1000);
            double upperInner = m_Dso.GetHistogramMin();
            double upperOuter = m_Dso.GetHistogramMax();

            m_Dso.SetHistogramVerticalLimits(offset, -1);
            Thread.Sleep(1000);
            double lowerInner = m_Dso.GetHistogramMax();
            double lowerOuter = m_Dso.GetHistogramMin();

            // Vppd spans from the top of the upper histogram to the bottom of the lower one; the
            // eye is limited by its worse side.
            m_VDiff = upperOuter - lowerOuter;
            return Math.Min(Math.Abs(upperInner - offset), Math.Abs(lowerInner - offset));
        }

        /// <summary>
        /// High and low sit a quarter of the swing above and below the default mid level, as in
        /// the jitter tolerance test.
        /// </summary>
        private void AdjustVoltageLevels()
        {
            CPhyLevels levels = m_CPhyPatternGenerator.CPhyLevels;
            double mid = Product.DefaultLevels.V_AMid;
            double high = mid + m_DifferentialVoltageAmplitude.Value / 4;
            double low = mid - m_DifferentialVoltageAmplitude.Value / 4;
            levels.V_AHigh = high;
            levels.V_BHigh = high;
            levels.V_CHigh = high;
            levels.V_AMid = mid;
            levels.V_BMid = mid;
            levels.V_CMid = mid;
            levels.V_ALow = low;
            levels.V_BLow = low;
            levels.V_CLow = low;
            m_CPhyPatternGenerator.SetLevels("All", levels, true);
        }

        protected override bool CleanUp(bool sequenceComplete)
        {
            // Clears the stress so later procedures start without it.
            m_CPhyPatternGenerator.SetISIState(false);
            m_CPhyPatternGenerator.SetSJitter(false, 0, 1e8);
            m_CPhyPatternGenerator.SetDCD(false, 0);
            return base.CleanUp(sequenceComplete);
        }
        #endregion
    }
}
