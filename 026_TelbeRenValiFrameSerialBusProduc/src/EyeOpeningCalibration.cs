/*
 * Runs a two-stage calibration for one MIPI channel at one HS data rate. First it changes the SJ
 * amplitude on the pattern generator until the eye width measured on the oscilloscope lies inside
 * the target window. Then it lowers the differential voltage amplitude in 20% steps, recording the
 * eye height at each level, until the height reaches the target. OnCreate loads the stored ISI
 * values and eye opening tables and sets the history state. Init clears the working tables and
 * checks prerequisites, SetupSystem programs the generator, and Step runs width then height; on
 * success it stores both tables and hands the results to matching timing procedures. The width
 * stage must run first, because it leaves the eye corner times that the height stage centres its
 * vertical histograms on.
 */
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

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// Holds the calibration targets, the two result tables and the measurement state that the
    /// width and height stages share. One instance serves the tested channel and the HS frequency
    /// given to the constructor.
    /// </summary>
    public class EyeOpeningCalibration : MipiProcedure
    {
        #region variables

        /// <summary>
        /// Eye height target in volts. InitTestConfiguration lowers its minimum limit to 95% of the
        /// value, so 0.04 gives 0.038, and CalibrateEyeHeight stops at the first measured height
        /// that is not above that limit.
        /// </summary>
        protected VFValue m_EyeHeightTarget = new VFValue("Eye Height Target" ,0.04, 0.02, 0.1, UnitType.Voltage);
        /// <summary>
        /// Typed as time, but it is compared with widths that MeasureEyeWidth has divided by the
        /// unit interval, so it is a fraction of a UI. The value itself becomes the lower limit of
        /// the accepted window.
        /// </summary>
        protected VFValue m_EyeWidthTarget = new VFValue("Eye Width Target", 0.5 ,0.2 ,0.8 ,UnitType.Time);
        /// <summary>
        /// Percentage above the width target that is still accepted. OnTestConfiguration sets it to
        /// 5, which turns the 0.5 target into a window from 0.5 to 0.525 UI.
        /// </summary>
        protected VFValue m_EyeWidthTargetMaxVariation = new VFValue("Eye Width Max. Variation",0, 0.0, 50, UnitType.BER);
        protected VFValue m_TargetBER = new VFValue("BER Target", 0, UnitType.NoUnit);
        protected VFString m_JitterSeqFile = new VFString("Calibration Sequence File", "MipiJitterCalibration.seq");
        /// <summary>
        /// ISI values that OnTestConfiguration fills from the stored tables after scaling by the HS
        /// frequency. The internal setters at the end of the class can also fill them.
        /// </summary>
        protected VFValue m_ISIFromTrace = new VFValue("ISI from Trace", 100e-3, UnitType.Time);
        protected VFValue m_VariableISIFromMiritroBox = new VFValue("Variable ISI", 100e-3, UnitType.Time);
        /// <summary>
        /// Taken from the ISIPercentage parameter of the variable-ISI table, or set to 0 when that
        /// table holds no calibration.
        /// </summary>
        protected VFValue m_VariableISIPercentage = new VFValue("Percentage of Variable ISI set", 10, UnitType.BER);
        protected VFValue m_AcquisitionLength = new VFValue("Acquisition Length", 2e6, 1000, 5e6, UnitType.Time);
        /// <summary>
        /// Derived, never edited. It is recomputed from sample count, acquisition length and HS
        /// frequency in both OnTestConfiguration and InitTestConfiguration.
        /// </summary>
        protected VFValue m_DsoMemmoryDepth = new VFValue("DSO Memmory Depth", 0, UnitType.Points);
        protected VFValue m_DsoNumberOfSamples = new VFValue("DSO Number of Samples", 40e9, 1000, 100e9, UnitType.SampleRate);
        /// <summary>
        /// Number of extra single acquisitions. InitTestConfiguration resets it to 1 and InitDso
        /// recomputes it. Both measurement methods only run their acquisition loop when it differs
        /// from 1.
        /// </summary>
        protected double m_NumberOfSingleShots = 1;
        /// <summary>
        /// Starting level of the eye height sweep. CalibrateEyeHeight lowers Value while Default
        /// keeps the starting level, and several branches compare the two to tell whether the sweep
        /// is on its first pass.
        /// </summary>
        protected VFValue m_DifferentialVoltageAmplitude = new VFValue("Differential Voltage Amplitude", 200e-3, 100e-3, 1000e-3, UnitType.Voltage);

        protected VFValue m_JitterFrequency = new VFValue("Jitter Frequency", 240e6, 20e6, 500e6, UnitType.Frequency);
        /// <summary>
        /// Accumulated SJ amplitude. AdjustJitter adds each correction to it, and after a
        /// successful run it is written to the jitter table and passed on to the timing procedures.
        /// </summary>
        protected VFValue m_CurrentAppliedSJAmplitude = new VFValue("Current Applied SJ Amplitude", 0, UnitType.Time);
        protected VFValue m_HsFrequency = new VFValue("HS Frequency", 0, UnitType.DataRate);
        /// <summary>
        /// Directory that Step saves the tables under. It is built from the HS and LP rates in
        /// CheckCalibrationHistory.
        /// </summary>
        protected VFString m_CalDir = new VFString("Calibration Directory", "");
        protected VFString m_SetupFile = new VFString("BerReader Setup", "Data0_HS");
        protected VFBoolean m_ShowRealTimeEye = new VFBoolean("Show Real Time Eye", true);
        protected VFValue m_AttenuationFactor = new VFValue("Jitter Attenuation Factor", 0, UnitType.NoUnit);
        protected VFString m_RefChannelSParameterFile = new VFString("Reference Channel S-Parameter File", "SParam.s2p");

        /// <summary>
        /// Oscilloscope channel numbers. Init overwrites both from the calibration channel
        /// properties, and ModifyConnectionSetupText writes them into the connection text.
        /// </summary>
        protected VFInteger m_DsoChannelClk = new VFInteger("DSO channel Dp", 1);
        protected VFInteger m_DsoChannelData = new VFInteger("DSO channel Dn", 2);

        /// <summary>
        /// Single-element arrays holding the working tables. Init clears them, the two stages
        /// append to them, and Step stores and saves them.
        /// </summary>
        protected VFCalTable1dim[] m_EyeOpeningCalibrationsJitter;
        protected VFCalTable1dim[] m_EyeOpeningCalibrationsVoltage;
        protected VFCalTable1dim m_ISICalTable;

        /// <summary>
        /// Times of the eye's inner left and right edges found by HistogramMeasurements.
        /// MeasureEyeHeight centres its vertical histograms midway between them.
        /// </summary>
        protected double m_CurrentEyeLeftCorner;
        protected double m_CurrentEyeRightCorner;
        protected double m_MeasuredEyeWidth;
        protected double m_MeasuredEyeHeight;
        /// <summary>
        /// Peak-to-peak differential voltage from the latest height measurement. It is reported in
        /// the Maximum Vppd column.
        /// </summary>
        protected double m_VDiff;

        private string m_TableNameVoltage;
        private VFGraphTable m_GraphTableHeight;
        protected string m_ChannelName;
        protected bool m_AvoidInfiniteLoop;
        #endregion

        #region Constructor
        /// <summary>
        /// Names the procedure by data rate, marks it as a calibration procedure whose name gets a
        /// date appended, and stores the HS frequency that all timing and scaling below is derived
        /// from.
        /// </summary>
        public EyeOpeningCalibration(int procedureID, MipiChannelE testedChannel, double hsFrequency) : base(procedureID,testedChannel)
        {
            Name = "Eye Opening Calibration with Jitter " + GetDataRateString(hsFrequency, false);
            Description = "This procedure calibrates the Eye Opening with Jitter.";
            m_AppendDateToName = true;
            m_IsCalibrationProcedure.Value = true;
            m_HsFrequency.Value = hsFrequency;
        }
        #endregion

        #region initialization methods

        /// <summary>
        /// Order matters here. The channel name is cached, instruments and properties are
        /// registered, and OnTestConfiguration reads the stored ISI tables before
        /// CheckCalibrationHistory loads the eye opening tables and sets the state. A false from
        /// the base ends creation at once.
        /// </summary>
        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }

            m_ChannelName = ChannelName;
            SetRequiredInstruments();
            AddTestProperties();

            OnTestConfiguration();
            CheckCalibrationHistory();
            return true;
        }

        /// <summary>
        /// Reserves the instruments this procedure needs, depending on the configured generator
        /// type. Station.M8000System is only added outside plug-in mode. For the second generator
        /// type, the module depends on whether the product puts the clock on a separate module.
        /// </summary>
        protected void SetRequiredInstruments()
        {

            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                if (Station.PlugInMode)
                {
                    // bus calibration does not need the 16900A
                    SetRequiredInstruments(Station.M8190_1System, Station.M8190_2System, m_Dso);
                }
                else
                {
                    SetRequiredInstruments(Station.M8000System, Station.M8190_1System, Station.M8190_2System, m_Dso);
                }
            }
            else
            {
                IVFInstrument m8195A;
                if (Product.ClockOnSeparateModule)
                {
                    m8195A = Station.M8195_2System;
                }
                else
                {
                    m8195A = Station.M8195_1System;
                }

                if (Station.PlugInMode)
                {
                    SetRequiredInstruments(m8195A, m_Dso);  // bus calibration does not need the 16900A
                }
                else
                {
                    SetRequiredInstruments(Station.M8000System, m8195A, m_Dso);
                }
            }
        }

        /// <summary>
        /// Derives ISI and memory settings from the stored calibration tables. With a variable ISI
        /// channel, the variable-ISI table gives the value at the HS frequency plus its percentage
        /// parameter. Otherwise the ISI trace table gives the value at x = 0. In both paths the
        /// value is multiplied by the HS frequency, turning seconds into UI.
        /// </summary>
        private void OnTestConfiguration()
        {
            m_EyeWidthTarget.SetValueAndDefault(0.5);
            m_EyeWidthTargetMaxVariation.SetValueAndDefault(5);
           
            VFCalTable1dim[] isiCalTable1dim;
            double y0slope = 0, y1Intercept = 0;

            #region Get ISI from Calibration Table
            if (Station.UseVariableIsiChannel)
            {
                isiCalTable1dim = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.VariableIsi);
                if (isiCalTable1dim != null)
                {
                    // The first entry is read only to test whether the table holds real data.
                    isiCalTable1dim[0].Get(0, out y0slope, out y1Intercept);
                }
                // A missing table, or an empty two-point table with zero slope and intercept, is
                // treated as no variable-ISI calibration.
                if ((isiCalTable1dim == null) || ((isiCalTable1dim[0].Count <= 2) && y0slope == 0 && y1Intercept == 0))
                {
                    m_VariableISIPercentage.SetValueAndDefault(0);
                    // Resetting the slope makes the stored variable ISI value zero as well.
                    y0slope = 0;
                }
                else
                {
                    try
                    {
                         // The percentage is stored as a table parameter. If it is missing or not
                         // numeric, the catch keeps the current value and makes it the default.
                         m_VariableISIPercentage.SetValueAndDefault(Convert.ToDouble(((VFCalTable)isiCalTable1dim[0]).GetParameter("ISIPercentage").Value));
                    }
                    catch
                    {
                        m_VariableISIPercentage.SetValueAndDefault(m_VariableISIPercentage.Value);
                    }
                    isiCalTable1dim[0].GetInitialY(m_HsFrequency.Value,out y0slope);
                }

                // UI corpensation
                y0slope = y0slope * m_HsFrequency.Value;
                // Example: 50 ps read from the table at 2e9 bit/s becomes 50e-12 * 2e9 = 0.1.
                m_VariableISIFromMiritroBox.SetValueAndDefault(y0slope);
            }
            else
            {
                isiCalTable1dim = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.IsiTrace);
                // This path expects the station to return a table and reads its first element
                // directly.
                isiCalTable1dim[0].Get(0, out y0slope, out y1Intercept);

                double y0intercept;
                // An empty table or a two-point table gives zero ISI instead of a value read from
                // the table.
                if ((isiCalTable1dim[0].Count == 2) ||
                        (isiCalTable1dim[0].Count == 0))
                {
                    y0intercept = 0;
                }
                else
                {
                    isiCalTable1dim[0].GetInitialY(0, out y0intercept);
                }
                // UI corpensation
                y0intercept = y0intercept * m_HsFrequency.Value;
                m_ISIFromTrace.SetValueAndDefault(y0intercept);
            }
            #endregion

            // Example: 40e9 samples times 2e6 divided by 2e9 gives 4e7.
            m_DsoMemmoryDepth.Value = (m_DsoNumberOfSamples.Value * m_AcquisitionLength.Value) / m_HsFrequency.Value;
        }




        /// <summary>
        /// Registers the user-visible properties. Most are editable only in expert mode, while the
        /// real-time eye switch is always editable. The two calibration channel properties
        /// inherited from the base are renamed for clock and data.
        /// </summary>
        private void AddTestProperties()
        {
            m_CalibrationChannel1.Name = "Calibration Channel Clock";
            m_CalibrationChannel2.Name = "Calibration Channel Data";

            // Target Settings
            m_JitterSeqFile.Description = "Sequence used for the calibration";
            m_JitterSeqFile.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_JitterSeqFile);

            m_JitterFrequency.Description = "Jitter frequency used for the calibration";
            m_JitterFrequency.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_JitterFrequency);
            // For the configuration checked here, data rates below 2270 Mbit/s get a 20 MHz jitter
            // frequency default instead of 240 MHz.
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8195A)
            {
                if (m_HsFrequency.Value < 2270.0e6)
                {
                    m_JitterFrequency.SetValueAndDefault(20.0e6);
                }
            }
           
            m_EyeWidthTarget.Description = "Eye Width to be calibrated.";
             m_EyeWidthTarget.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_EyeWidthTarget);
            m_EyeWidthTargetMaxVariation.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_EyeWidthTargetMaxVariation);
            m_EyeHeightTarget.Description = "Eye Height to be calibrated.";
            m_EyeHeightTarget.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_EyeHeightTarget);

            m_RefChannelSParameterFile.Description = "S parameter file which serves as " +
                                                     "the reference channel";
            m_RefChannelSParameterFile.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_RefChannelSParameterFile);



            m_DifferentialVoltageAmplitude.Description = "Max differential voltage that is applied.";
            m_DifferentialVoltageAmplitude.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_DifferentialVoltageAmplitude);

            m_ShowRealTimeEye.Description = "Shows eye diagram in the oscilloscope when set to true";
            m_ShowRealTimeEye.Visibility = VFVisibilityE.Editable;
            Properties.Add(m_ShowRealTimeEye);

            Properties.Add(m_DsoNumberOfSamples);
            m_AcquisitionLength.Description = "Number of points to be captured";
            m_AcquisitionLength.Visibility = VFVisibilityE.EditableInExpertMode;
            Properties.Add(m_AcquisitionLength);
           
        }

        /// <summary>
        /// Sets the save directory and the DPhy editor rates, loads the stored eye opening tables
        /// for this channel, and derives the procedure state from them. The tables built first get
        /// the Switch suffix and the voltage monotony settings, but they are then replaced by
        /// whatever the station returns.
        /// </summary>
        private void CheckCalibrationHistory()
        {
            m_EyeOpeningCalibrationsJitter = new VFCalTable1dim[1];
            m_EyeOpeningCalibrationsVoltage = new VFCalTable1dim[1];

            // HS rate in Mbit/s truncated to an integer, then the LP rate divided by 1000. For
            // example, 2.5e9 and 10e6 give HS2500LP10000.
            m_CalDir.Value = "HS" + (int)(m_HsFrequency.Value / 1e6) + "LP" + Product.LpFrequency.Value / 1000.0;

            string nameExtension = "";
            if (Station.SwitchAvailable)
            {
                nameExtension = "Switch";
            }

            m_EyeOpeningCalibrationsJitter[0] = new VFCalTable1dim("EyeOpeningCalibrationJitter" + nameExtension);
            m_EyeOpeningCalibrationsVoltage[0] = new VFCalTable1dim("EyeOpeningCalibrationVoltage" + nameExtension);
            m_EyeOpeningCalibrationsVoltage[0].MonotonyX = MonotonyType.None;
            m_EyeOpeningCalibrationsVoltage[0].MonotonyY = MonotonyType.None;        

            m_DPhyEditor.SetHsDataRate(m_HsFrequency.Value);
            m_DPhyEditor.SetLpDataRate(Product.LpFrequency.Value);

            m_EyeOpeningCalibrationsJitter = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.EyeOpeningJitter);
            m_EyeOpeningCalibrationsVoltage = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.EyeOpeningVoltage);

            // History counts as valid only when both tables exist and neither has exactly two
            // entries. A table with two entries is treated as holding no calibration, as the other
            // checks in this file do. A table with no calibration leaves the state NotRun.
            if (m_EyeOpeningCalibrationsJitter[0] != null && m_EyeOpeningCalibrationsVoltage[0] != null && m_EyeOpeningCalibrationsJitter[0].Count != 2 && m_EyeOpeningCalibrationsVoltage[0].Count != 2)
            {
                m_LastCalibrationDate.Value = m_EyeOpeningCalibrationsJitter[0].TimeStamp;
                Name = Name + "; " + m_LastCalibrationDate;

                // Both tables must pass the monotony check. The jitter table alone decides between
                // offline and online history.
                if (m_EyeOpeningCalibrationsJitter[0].CheckMonotony() && m_EyeOpeningCalibrationsVoltage[0].CheckMonotony())
                {
                    if (m_EyeOpeningCalibrationsJitter[0].IsOffline())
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


        /// <summary>
        /// Rewrites the connection text so it names the configured oscilloscope channels. The text
        /// is split on the channel phrase, and the single character after each occurrence is
        /// replaced by the channel number. The description must therefore contain the phrase at
        /// least twice, each time followed by a one-character channel number.
        /// </summary>
        protected override void ModifyConnectionSetupText(VFConnectionSetup cs)
        {
            string line = cs.Description;
            string[] words = line.Split(new string[] { " Oscilloscope, Channel " }, StringSplitOptions.None);
            line = (words[0] + " Oscilloscope, Channel "
                + (int)m_DsoChannelClk.Value + words[1].Substring(1) + " Oscilloscope, Channel "
                + (int)m_DsoChannelData.Value + words[2].Substring(1));

            // The note is added only for channels other than the defaults 1 and 2. The Contains
            // check stops repeated calls from appending it again.
            if (m_DsoChannelClk.Value != 1 || m_DsoChannelData.Value != 2)
            {
                if (!(line.Contains("The default calibration channels are changed")))
                {
                    line = line + " \\par The default calibration channels are changed. " +
                        "Connection diagram doesn't correspond to the changes. " +
                        "Pleae connect to the proper oscilloscope channels based on " +
                        "the text described above.";
                }
            }
            cs.Description = line;
        }

        /// <summary>
        /// The connection name follows the same generator type and module choice as
        /// SetRequiredInstruments.
        /// </summary>
        public override string GetConnectionName()
        {
            string name = "Jitter Calibration ";
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                name = name + "M8190A";
            }
            else
            {
                if (Product.ClockOnSeparateModule)
                {
                    name = name + "Module 2 Generator 1 and 2";
                }
                else
                {
                    name = name + "Module 1 Generator 3 and 4";
                }
                name = name + " M8195A";
            }
            return name;
        }
        #endregion

        #region procedure overrides

        /// <summary>
        /// Derives the target limits, names both result tables after channel and data rate, clears
        /// the working tables, and copies the calibration channels into the DSO channel fields.
        /// Missing SJ calibration, or the same channel for clock and data, ends Init before the
        /// base init runs, after results and a log context are set up.
        /// </summary>
        protected override bool Init()
        {
            // Check device configuration
            InitTestConfiguration();

            // At 2.5e9 bit/s the rate part of the name is 2500MBit.
            TableName = "EyeOpeningWidth " + m_ChannelName + " " + (m_HsFrequency.Value / 1e6).ToString("0") + "MBit";
            m_TableNameVoltage = "EyeOpeningHeight " + m_ChannelName + " " + (m_HsFrequency.Value / 1e6).ToString("0") + "MBit";

            // Clearing here means each run starts from empty tables, although OnCreate loaded the
            // stored ones for the history check.
            m_EyeOpeningCalibrationsJitter[0].Clear();
            m_EyeOpeningCalibrationsVoltage[0].Clear();

            m_DsoChannelClk.Value = (int)m_CalibrationChannel1.Value;
            m_DsoChannelData.Value = (int)m_CalibrationChannel2.Value;

            // CheckRequiredCalibrations runs first, so its dialog can appear even when the channel
            // check would also fail.
            if (!CheckRequiredCalibrations() || m_DsoChannelClk.Value == m_DsoChannelData.Value)
            {
                if (m_DsoChannelClk.Value == m_DsoChannelData.Value)
                {
                    Log(VFLogSeverityTypeE.Critical, "Calibration channels for clock and data need to be different.");
                }
                InitResults();
                // The log context is the result name up to its first semicolon, followed by the
                // last character of that name.
                VFLog2.Instance.SetLogContext(Result.Name.Split(';')[0] + Result.Name[Result.Name.Length - 1]);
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

            // The graph tables are only built after base init has succeeded and no abort is
            // pending.
            InitGraphTable();

            StepMessage = "Calibrating Eye Opening @ " + m_JitterFrequency;
            return true;
        }

        /// <summary>
        /// Stops the systems and programs the generator with a baseline. That means HS-mode timings
        /// at the product's lowest HS rate, fixed levels, ISI from the reference S-parameter file
        /// at scale 0, and SJ off. The clock and data alignment and then Apply must both succeed;
        /// otherwise an abort is requested and InitHWSetting is left unchanged.
        /// </summary>
        protected override void SetupSystem()
        {

            StopSystems();
            m_DPhyEditor.ResetParameters();

            // get lowest datarate
            MipiTimings timings = new MipiTimings();
            // Linear search for the lowest rate. The product must list at least one HS frequency.
            timings.HsFrequency = Product.HsFrequencies.Value[0];
            for (int ind = 1; ind < Product.HsFrequencies.Count; ind++)
            {
                if (Product.HsFrequencies.Value[ind] < timings.HsFrequency)
                {
                    timings.HsFrequency = Product.HsFrequencies.Value[ind];
                }
            }
            timings.LpFrequency = Product.LpFrequency.Value;
            timings.T_ClockPost = 0;
            timings.T_ClockPre = 0;
            timings.T_ClockPrepare = 0;
            timings.T_ClockTrail = 0;
            timings.T_ClockZero = 0;
            timings.T_HsPrepare = 0.5e-6;
            timings.T_HsTrail = 0;
            timings.T_HsZero = 0;
            timings.Mode = MipiModeE.Hs;
            m_DPhyEditor.SetTimings(timings);

            // InitMipiPatternGenerator calls SetTimings again with the product's default timings
            // in clock mode, so those timings replace the ones set just above.
            InitMipiPatternGenerator();

            MipiLevels levels = new MipiLevels();
            // The third argument is the slot that AdjustVoltageLevels later fills with the
            // differential amplitude; here it is 0.2.
            levels.SetLevels(0, 1.0, 0.2, 0.1);
            m_DPhyEditor.SetLevels("All", levels, true);

            m_DPhyEditor.SetIsiState(true);
            m_DPhyEditor.EnableSJ(false);

            string s_PatternPath = Path.Combine(VFDirectories.GetDirectory("Root"), "SParameter\\DPhy");
            // A bare file name is resolved under the Root directory's SParameter\DPhy folder,
            // while a value containing a backslash is used as it is. The property is overwritten,
            // so later runs see the full path.
            if (!m_RefChannelSParameterFile.Value.Contains("\\"))
            {
                m_RefChannelSParameterFile.Value = Path.Combine(s_PatternPath, m_RefChannelSParameterFile.Value);
            }
            m_DPhyEditor.SetIsi(m_RefChannelSParameterFile.Value);
            m_DPhyEditor.SetIsiScale(0);

            Product.ClockDataSkewValid = false;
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
                return;
            }
            Thread.Sleep(500);
            Product.InitHWSetting = true;
        }


        /// <summary>
        /// Sets the product's sync word and bit order, loads the calibration sequence file, and
        /// then applies the product's default timings in clock mode.
        /// </summary>
        protected override void InitMipiPatternGenerator()
        {
            MipiTimings timings = Product.DefaultTiming;
            timings.Mode = MipiModeE.Clock;

            m_DPhyEditor.SetSyncWord(Product.SyncWord.Value);
            m_DPhyEditor.LSBFirst(Product.LsbFirst.Value);

            LoadSequenceFromAnyFile(m_JitterSeqFile.Value, false);
            m_DPhyEditor.SetTimings(timings);
            Log(VFLogSeverityTypeE.Internal, "apply calibrations");
        }

        /// <summary>
        /// Resets the scope and prepares both channels for eye measurements. It autoscales, sets
        /// trigger levels at the measured averages, sets single sweep and the sampling, and sets up
        /// clock recovery at half the data rate. It returns false only when the data channel's
        /// average is above 0.05, which is logged as an offset.
        /// </summary>
        private bool InitDso()
        {
            m_Dso.Reset();
            Thread.Sleep(1000);
            double scopeTimeBase = m_HsFrequency.Value;
            ScopeSourceE channel1Dso;
            GetScopeSource(m_CalibrationChannel1.Value, out channel1Dso);
            ScopeSourceE channel2Dso;
            GetScopeSource(m_CalibrationChannel2.Value, out channel2Dso);

            m_Dso.DisplaySource(ScopeSourceE.AUX, false);
            m_Dso.DisplaySource(channel1Dso, true);

            // One UI per division for autoscaling. It is narrowed to 0.2 UI per division further
            // down.
            m_Dso.SetTimeBaseScale(1 / scopeTimeBase);
            double minimum, average, maximum, amplitude;
            AutoScaleChannel(channel1Dso, 0.5, out minimum, out average, out maximum, out amplitude);
            m_Dso.SetTriggerLevel(channel1Dso, average);

            AutoScaleChannel(channel2Dso, 0.5, out minimum, out average, out maximum, out amplitude);
            if (average > 0.05)
            {
                Log(VFLogSeverityTypeE.Critical, "shows an offset. Please check if the signal is connected differentially.");
                return false;
            }
            m_Dso.SetTriggerLevel(channel2Dso, average);
            m_Dso.DisplaySource(channel1Dso, true);
            m_Dso.DisplaySource(channel2Dso, true);

            m_Dso.SetTimeBaseScale(0.2 / scopeTimeBase);
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.SING);
            m_Dso.SetSampling(1e6, 20e9);

            // Example: at 2e9 bit/s this is 2e9 * 1e6 / 20e9 = 1e5, so 2e6 / 1e5 = 20, and the
            // increment below gives 21 shots.
            double calculatedSamplingRate = m_HsFrequency.Value * 1.0e6 / 20e9;

            m_NumberOfSingleShots = 2e6 / calculatedSamplingRate;
            m_NumberOfSingleShots++;

            // Logged only on the default-amplitude pass, because CalibrateEyeHeight calls InitDso
            // again for each lower amplitude.
            if (m_DifferentialVoltageAmplitude.Value == m_DifferentialVoltageAmplitude.Default)
            {
                Log(VFLogSeverityTypeE.Internal, "The acquisition will be performed in " + (int)m_NumberOfSingleShots + " Steps with 20GSamples and 1Mpts to capture more than 2 MUI's");
            }

            m_Dso.StopAcquiring();
            m_Dso.ClearDisplay();

            SetupEmbedding();

            VFScopeClockMethodSetup myDsoClkMethodSetup = new VFScopeClockMethodSetup("default");
            // Both branches set the same fixed clock recovery at half the data rate from the clock
            // channel. Tested channels whose name starts with Clock also get the RjDj source; the
            // others may get the real-time eye display.
            if (m_TestedChannel.Value.ToString().StartsWith("Clock"))
            {
                myDsoClkMethodSetup.Frequency = scopeTimeBase / 2;
                myDsoClkMethodSetup.ClockEdges = TransitionType.CrossOver;
                myDsoClkMethodSetup.FixedMode = FixedModeE.AUTO;
                myDsoClkMethodSetup.Source = channel1Dso;
                myDsoClkMethodSetup.ClockMultiplier = 1;
                m_Dso.SetClockMethod(DsoClockMethodE.FIXed, myDsoClkMethodSetup);
                m_Dso.SetRjDjSource(channel1Dso);
            }
            else
            {
                myDsoClkMethodSetup.Frequency = scopeTimeBase / 2;
                myDsoClkMethodSetup.ClockEdges = TransitionType.CrossOver;
                myDsoClkMethodSetup.FixedMode = FixedModeE.AUTO;
                myDsoClkMethodSetup.Source = channel1Dso;
                myDsoClkMethodSetup.ClockMultiplier = 1;
                m_Dso.SetClockMethod(DsoClockMethodE.FIXed, myDsoClkMethodSetup);

                if (m_ShowRealTimeEye.Value)
                {
                    if (!Offline)
                    {
                        // With major revision 5 or later and Is90kScope true, the eye is folded on
                        // the data channel itself. Other scopes fold it on function 1.
                        if (m_Dso.InstrumentRevisionObject.Major >= 5 && m_Dso.Is90kScope == true)
                        {
                            m_Dso.SetMaskEyeHorizontalScale(0.2 / scopeTimeBase);
                            m_Dso.SetMaskEyeFolding(true, channel2Dso);
                            m_Dso.SetColorGrade(true, channel2Dso);
                        }
                        else
                        {
                            m_Dso.SetMaskEyeFolding(true, ScopeSourceE.FUNCtion1);
                            m_Dso.SetColorGrade(true, ScopeSourceE.FUNCtion1);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the width table with SJ frequency, SJ amplitude and eye width columns, and the
        /// height table with an added maximum Vppd column. The report writers add entries under
        /// these same column names. If either table cannot be initialised, the method returns false
        /// before the viewer is attached.
        /// </summary>
        private bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable(TableName);
            m_GraphTable.Caption = TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Calibrates the Eye Width with Jitter";
            m_GraphTable.AddFurtherColumn("SJ Frequency", UnitType.Frequency, 6, 0, 8, true);
            m_GraphTable.AddFurtherColumn("SJ Amplitude", UnitType.Time, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Eye Width", UnitType.Time, (int)-3, 0, 5, true);
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"",
                                 m_GraphTable.Name);
                return false;
            }

            m_GraphTableHeight = new VFGraphTable(m_TableNameVoltage);
            m_GraphTableHeight.Caption = m_TableNameVoltage;
            m_GraphTableHeight.Title = m_GraphTableHeight.Caption;
            m_GraphTableHeight.SubTitle = "Calibrates the Eye Height with Jitter";
            m_GraphTableHeight.AddFurtherColumn("SJ Frequency", UnitType.Frequency, 6, 0, 8, true);
            m_GraphTableHeight.AddFurtherColumn("Voltage Amplitude", UnitType.Voltage, -3, 0, 8, true);
            m_GraphTableHeight.AddFurtherColumn("Eye Height", UnitType.Voltage, (int)-3, 0, 8, true);
            m_GraphTableHeight.AddFurtherColumn("Maximum Vppd", UnitType.Voltage, (int)-3, 0, 5, true);


            if (!InitTableData(m_GraphTableHeight))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"",
                                 m_GraphTableHeight.Name);
                return false;
            }


            AttachViewer(false);

            return true;

        }

        /// <summary>
        /// Derives the accepted windows from the targets. The height minimum becomes 95% of its
        /// target, and the width window runs from the target up to the target plus the variation
        /// percentage, for example 0.5 to 0.525. It also resets the SJ amplitude and the shot count
        /// for a fresh run.
        /// </summary>
        private void InitTestConfiguration()
        {
            m_EyeHeightTarget.SetMinimum(m_EyeHeightTarget.Value - (m_EyeHeightTarget.Value * 0.05));
            m_EyeWidthTarget.SetMaximum(m_EyeWidthTarget.Value + ((m_EyeWidthTargetMaxVariation.Value / 100) * m_EyeWidthTarget.Value));
            m_EyeWidthTarget.SetMinimum(m_EyeWidthTarget.Value);

            // Set Default Values
            m_DifferentialVoltageAmplitude.SetValueAndDefault(m_DifferentialVoltageAmplitude.Value);
            m_CurrentAppliedSJAmplitude.Value = 0.0;
            m_DsoMemmoryDepth.Value = (m_DsoNumberOfSamples.Value * m_AcquisitionLength.Value) / m_HsFrequency.Value;

            m_NumberOfSingleShots = 1;


        }

        /// <summary>
        /// Only the SJ single calibration is required. A missing table, or one with two or fewer
        /// entries whose first entry has zero slope and intercept, counts as missing. In that case
        /// a modal dialog lists it and false is returned.
        /// </summary>
        private bool CheckRequiredCalibrations()
        { 
                List<string> missingCalibrations = new List<string>();
                m_DPhyEditor.SetHsDataRate(m_HsFrequency.Value);
                m_DPhyEditor.SetLpDataRate(Product.LpFrequency.Value);
                 VFCalTable1dim[] sjCalTable1dim = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.SJSingle);
                if (sjCalTable1dim == null)
                {
                    missingCalibrations.Add("SJ");
                }
                else
                {
                    double slope, yIntercept;
                    sjCalTable1dim[0].Get(0, out slope, out yIntercept);
                    if ((sjCalTable1dim[0].Count <= 2) && slope == 0 && yIntercept == 0)
                    {
                        missingCalibrations.Add("SJ");
                    }
                }

                if (missingCalibrations.Count != 0)
                {
                    string title = "Calibrations needed to be run";
                    string text;
                    if (missingCalibrations.Count > 1)
                    {
                        text = "Please run these calibrations: \n";
                    }
                    else
                    {
                        text = "Please run the below calibration: \n";
                    }
                    foreach (string cal in missingCalibrations)
                    {
                        text = text + " - " + cal + "\n";
                    }

                Log(VFLogSeverityTypeE.Critical, "Calibrations shown in the pop up window needs to be run! Aborting measurement!");
                    // ShowDialog blocks until the user closes the form, and the method then
                    // returns false.
                    using (AutoResetEvent autoEvent = new AutoResetEvent(false))
                    using (VFSynchronizedUserActionForm form = new VFSynchronizedUserActionForm(autoEvent))
                    {


                        form.SetText(text);
                        form.SetTitle(title);
                        form.SetButtonText("OK");
                        form.ShowDialog();
                        return false;
                    }
                }
            return true;
        }


        /// <summary>
        /// Runs the width stage and then the height stage. Only when both succeed are the tables
        /// stored and saved and the results pushed to other procedures. The amplitude is reset to
        /// its default on both outcomes, so the next run starts the sweep from the same level.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            #region variables
            // Calibrate eye width
            // ///////////////////////////////////////////////////////////
            #endregion

            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            if (!CalibrateEyeWidth())
            {
                return false;
            }
            if (Abort)
            {
                return false;
            }

            // ///////////////////////////////////////////////////////////
            // Calibrate eye height
            // ///////////////////////////////////////////////////////////
            if (CalibrateEyeHeight())
            {
                Result.Value = ProcedureResultType.Passed;

                // The tables are handed to the station first, then saved under the HS/LP directory
                // built in CheckCalibrationHistory.
                Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.EyeOpeningJitter, (VFCalTable[])m_EyeOpeningCalibrationsJitter, Offline);
                Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.EyeOpeningVoltage, (VFCalTable[])m_EyeOpeningCalibrationsVoltage, Offline);

                Station.SaveCalibrationTable(m_EyeOpeningCalibrationsJitter[0], Offline, m_CalDir.Value);
                Station.SaveCalibrationTable(m_EyeOpeningCalibrationsVoltage[0], Offline, m_CalDir.Value);

                // Every procedure whose name starts with Test 2.3.8 must be a
                // HsClkDataTimingProcedureHigherDataRates, since the cast throws otherwise. It
                // receives the final SJ amplitude, both targets and the jitter frequency.
                foreach (VFProcedure procedure in m_Product.Procedures)
                {
                    if (procedure.Name.StartsWith("Test 2.3.8"))
                    {
                        if (Station.UseVariableIsiChannel)
                        {
                            ((HsClkDataTimingProcedureHigherDataRates)procedure).SetParameters(m_CurrentAppliedSJAmplitude.Value, m_EyeHeightTarget.Value,
                                m_EyeWidthTarget.Value, m_JitterFrequency.Value);
                        }
                        else
                        {
                            ((HsClkDataTimingProcedureHigherDataRates)procedure).SetParameters(m_CurrentAppliedSJAmplitude.Value, m_EyeHeightTarget.Value,
                                           m_EyeWidthTarget.Value, m_JitterFrequency.Value);
                        }
                    }
                }
                m_DifferentialVoltageAmplitude.Value = m_DifferentialVoltageAmplitude.Default;
            }
            else
            {
                m_DifferentialVoltageAmplitude.Value = m_DifferentialVoltageAmplitude.Default;
                Result.Value = ProcedureResultType.Incomplete;
                return false;
            }

            return true;

        }


        /// <summary>
        /// Closed loop on SJ. Each pass adds the difference between the measured and target width
        /// to the SJ amplitude, so 0.62 measured against 0.5 adds 0.12, and then measures again
        /// without rescanning for the eye centre. It succeeds when a measurement falls between the
        /// min and max limits. It gives up after 20 adjustments, when an adjustment cannot be
        /// applied, or when the first measurement is zero.
        /// </summary>
        private bool CalibrateEyeWidth()
        {
            if (!InitDso())
            {
                return false;
            }

            m_MeasuredEyeWidth = MeasureEyeWidth(true);

            // A zero width means the eye could not be located, and MeasureEyeWidth has already
            // requested an abort in that case.
            if (Abort || m_MeasuredEyeWidth == 0)
            {
                return false;
            }

            int loopCounter = 0;
            do
            {
                if (m_MeasuredEyeWidth >= m_EyeWidthTarget.MinLimit && m_MeasuredEyeWidth <= m_EyeWidthTarget.MaxLimit)
                {
                    break;
                }
                else if (loopCounter == 20)
                {
                    FireAbortRequest();
                    return false;
                }

                double jitterAdjustment = m_MeasuredEyeWidth - m_EyeWidthTarget.Value;

                if (!AdjustJitter(jitterAdjustment))
                {
                    Log(VFLogSeverityTypeE.Critical, "Jitter cannot be adjusted");
                    FireAbortRequest();
                    return false;
                }
                m_MeasuredEyeWidth = MeasureEyeWidth(false);
                loopCounter++;
            } while (!Abort);

            if (Abort)
            {
                return false;
            }
            // The report row and the jitter table entry are written only once the width lies
            // inside the window.
            WriteJitterCalibrationToReport(true);
            WriteJitterAmplitudeToTable();

            return true;

        }

        /// <summary>
        /// Sweeps the differential amplitude down by 20% per pass, measuring and recording the eye
        /// height at each level, and stops after the first pass whose height is not above the
        /// minimum limit. That last point is recorded too. Offline with the 0.2 default, heights of
        /// 0.05, 0.04 and 0.032 against a 0.038 limit give three passes, at 0.2, 0.16 and 0.128.
        /// </summary>
        private bool CalibrateEyeHeight()
        {
            do
            {
                if (!AdjustVoltageLevels())
                {
                    return false;
                }
                // The first pass runs at the default amplitude and reuses the scope setup from the
                // width stage. Each lower amplitude resets and reinitialises the scope.
                if (m_DifferentialVoltageAmplitude.Value != m_DifferentialVoltageAmplitude.Default)
                {
                    if (!InitDso())
                    {
                        return false;
                    }
                }
                m_MeasuredEyeHeight = MeasureEyeHeight();

                if (Abort)
                {
                    return false;
                }

                WriteEyeHeightToReport();
                WriteVoltageAmplitudeToTable();
                m_DifferentialVoltageAmplitude.Value -= m_DifferentialVoltageAmplitude.Value * 0.2;
            }
            while (m_MeasuredEyeHeight > m_EyeHeightTarget.MinLimit);

            // If the amplitude ends at 80% of the default, only one pass ran, meaning the height
            // at the starting amplitude was already at or below the target. The log then asks for
            // a larger starting amplitude.
            if (m_DifferentialVoltageAmplitude.Value == m_DifferentialVoltageAmplitude.Default - m_DifferentialVoltageAmplitude.Default * 0.2)
            {
                Log(VFLogSeverityTypeE.Critical, "The first measured value of eye height is less than the eye height target. Please increase 'Differential Voltage Amplitude' and repeat calibration.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Acquires and returns the eye height in volts. It is the smaller of the distances from
        /// the data channel offset to the inner edges of the upper and lower signal levels. On
        /// passes below the default amplitude it first re-finds the eye position with the same
        /// horizontal scan as the width measurement. Offline it returns a quarter of the amplitude
        /// and sets VDiff to twice the amplitude, without touching the scope.
        /// </summary>
        private double MeasureEyeHeight()
        {
            double eyeOpening = 0;

            #region HISTOGRAM_MEASUREMENT if connected
            double channelCenterMax;
            double channelCenterMin;
            double eyeHeightValue = 0;
            double offset = 0;
            double leftStep = 0;
            double rightStep = 0;

            ScopeSourceE channel2Dso;
            GetScopeSource(m_CalibrationChannel2.Value, out  channel2Dso);

            if (!Offline)
            {
                offset = (m_Dso.GetOffset(channel2Dso));

                if (Abort)
                {
                    return 0.0;
                }

                m_Dso.StopAcquiring();
                m_Dso.ClearDisplay();
                System.Threading.Thread.Sleep(2000);

                m_Dso.SingleAcquisition();
                // The wait after a single acquisition is 12 s when Is90kScope is false and 3 s
                // otherwise.
                if (!m_Dso.Is90kScope)
                {
                    System.Threading.Thread.Sleep(12000);
                }
                else
                {
                    System.Threading.Thread.Sleep(3000);
                }
                if (m_DifferentialVoltageAmplitude.Value != m_DifferentialVoltageAmplitude.Default)
                {

                    m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, (int)m_DsoChannelData.Value);
                    m_Dso.SetHistogramAxis(HistogramAxisE.HORizontal);
                    m_Dso.SetHistogramVerticalLimits(offset + 0.001, offset - 0.001);
                    m_Dso.SetHistogramDisplay(true);

                     // The scan starts one step, a fifth of a division, from zero. Each loop
                     // widens the window by another step until the histogram minimum is at or
                     // below 1e9 or the window passes five divisions.
                     leftStep = m_Dso.GetTimeBaseScale() / 5;
                     rightStep = -(m_Dso.GetTimeBaseScale() / 5);

                     

                    do
                    {
                        leftStep = leftStep + (m_Dso.GetTimeBaseScale() / 5);
                        m_Dso.SetHistogramHorizontalLimits((m_Dso.GetTimeBaseScale() / 5), leftStep);
                        channelCenterMax = m_Dso.GetHistogramMin();
                    }
                    while (!(channelCenterMax <= 1000000000.0 || leftStep > m_Dso.GetTimeBaseScale() * 5));

                    do
                    {
                        rightStep = rightStep - (m_Dso.GetTimeBaseScale() / 5);
                        m_Dso.SetHistogramHorizontalLimits((double)(rightStep), -(m_Dso.GetTimeBaseScale() / 5));
                        channelCenterMin = m_Dso.GetHistogramMin();
                    }
                    while (!(channelCenterMin <= 1000000000.0 || rightStep <= -(m_Dso.GetTimeBaseScale() * 5)));

                    // When both sides reach one division, the position is 0. When both are found
                    // on the first step, it is half a UI plus the right edge; otherwise the nearer
                    // side decides. Example at 1 Gbit/s: with 40 ps steps, left 120 ps and right
                    // -200 ps give (120 - 500) / 2 = -190 ps.
                    if (Math.Abs(rightStep) >= m_Dso.GetTimeBaseScale() && leftStep >= m_Dso.GetTimeBaseScale())
                    {
                        eyeOpening = 0;
                    }
                    else if (Math.Abs(rightStep) == 2 * (m_Dso.GetTimeBaseScale() / 5) && leftStep == 2 * (m_Dso.GetTimeBaseScale() / 5))
                    {
                        eyeOpening = (0.5 / m_HsFrequency.Value) + (rightStep);
                    }
                    else if (leftStep < Math.Abs(rightStep))
                    {
                        eyeOpening = (leftStep - (0.5 / m_HsFrequency.Value)) / 2;
                    }
                    else
                    {
                        eyeOpening = ((0.5 / m_HsFrequency.Value) + (rightStep)) / 2;
                    }
                    // Applied as the mask eye horizontal position on revision 5 or later with
                    // Is90kScope, and as the time base position otherwise. HistogramMeasurements
                    // reads it back from the same place.
                    if (m_Dso.InstrumentRevisionObject.Major >= 5 && m_Dso.Is90kScope == true)
                    {
                        m_Dso.SetMaskEyeHorizontalPosition(eyeOpening);
                    }
                    else
                    {
                        m_Dso.SetTimeBasePosition(eyeOpening);
                    }
                }



                // With a shot count other than 1, the display is cleared and that many further
                // single acquisitions are taken before the histograms are read. Abort stops the
                // loop early.
                if (m_NumberOfSingleShots != 1)
                {
                    System.Threading.Thread.Sleep(7000);
                    m_Dso.StopAcquiring();
                    m_Dso.ClearDisplay();
                    for (int i = 1; i <= m_NumberOfSingleShots; i++)
                    {
                        if (Abort)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(2000);
                        m_Dso.SingleAcquisition();
                        if (!m_Dso.Is90kScope)
                        {
                            System.Threading.Thread.Sleep(12000);
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(2000);
                        }
                    }
                }

                // Centred on the midpoint of the corners from the latest width measurement, so
                // HistogramMeasurements must have run before this.
                double unitIntervalCenter = (m_CurrentEyeLeftCorner + m_CurrentEyeRightCorner) / 2;

                // For Vx signal calculation

                m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, (int)m_DsoChannelData.Value);
                // The window is 2% of a UI wide, which is 20 ps at 1 Gbit/s, or 10 ps either side
                // of the centre.
                m_Dso.SetHistogramHorizontalLimits((-(0.02 / m_HsFrequency.Value)) / 2 + unitIntervalCenter, ((0.02 / m_HsFrequency.Value)) / 2 + unitIntervalCenter);

                // The first window covers the offset up to 1 V. Its minimum is read as the inner
                // edge of the upper level and its maximum as the top.
                m_Dso.SetHistogramVerticalLimits(1, offset);
                m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
                m_Dso.SetHistogramDisplay(true);

                System.Threading.Thread.Sleep(1000);
                double offsetOverZeroMin = m_Dso.GetHistogramMin();
                channelCenterMax = m_Dso.GetHistogramMax();



                m_Dso.SetHistogramHorizontalLimits((-(0.02 / m_HsFrequency.Value)) / 2 + unitIntervalCenter, ((0.02 / m_HsFrequency.Value)) / 2 + unitIntervalCenter);
                // The second window covers -1 V up to the offset. Its maximum is read as the inner
                // edge of the lower level and its minimum as the bottom.
                m_Dso.SetHistogramVerticalLimits(offset, -1);
                m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);

                System.Threading.Thread.Sleep(1000);
                channelCenterMin = m_Dso.GetHistogramMax();
                double offsetUnderZerom = m_Dso.GetHistogramMin();

                if (Abort)
                {
                    return double.MinValue;
                }

                // VDiff is the top of the upper level minus the bottom of the lower level. The
                // height takes the smaller inner distance from the offset, so an asymmetric eye is
                // limited by its smaller half.
                m_VDiff = channelCenterMax - offsetUnderZerom;
                eyeHeightValue = Math.Min(Math.Abs(offsetOverZeroMin - offset), Math.Abs(channelCenterMin - offset));

                #endregion
            }
            else
            {
                System.Threading.Thread.Sleep(250);
                eyeHeightValue = m_DifferentialVoltageAmplitude.Value / 4;
                m_VDiff = m_DifferentialVoltageAmplitude.Value * 2;
            }
            return eyeHeightValue;
        }


        /// <summary>
        /// Takes one acquisition, gets the eye width in seconds from HistogramMeasurements, and
        /// converts it to UI by dividing by 1/f, so 400 ps at 1 Gbit/s gives 0.4. A zero width
        /// requests an abort and returns 0, and an abort during acquisition returns
        /// double.MinValue. Offline it sets the SJ amplitude to 0.35 and returns the minimum limit,
        /// which ends the adjustment loop at once.
        /// </summary>
        private double MeasureEyeWidth(bool firstMeasurement)
        {
            double eyeOpening = 0;

            #region HISTOGRAM_MEASUREMENT_measured_on_Channel_if_connected
            // Set to 0.2 UI per division on every call. HistogramMeasurements derives its step
            // sizes and windows from this scale.
            m_Dso.SetTimeBaseScale(0.2 / m_HsFrequency.Value);
            if (!Offline)
            {
                m_Dso.StopAcquiring();
                m_Dso.ClearDisplay();
                System.Threading.Thread.Sleep(2000);
                m_Dso.SingleAcquisition();
                if (!m_Dso.Is90kScope)
                {
                    System.Threading.Thread.Sleep(12000);
                }
                else
                {
                    System.Threading.Thread.Sleep(2500);
                }

                if (Abort)
                {
                    return double.MinValue;
                }

                eyeOpening = HistogramMeasurements(firstMeasurement);
                if (eyeOpening == 0)
                {
                    FireAbortRequest();
                    return eyeOpening;
                }

                eyeOpening = eyeOpening / (1 / m_HsFrequency.Value);
            }
            else
            {
                System.Threading.Thread.Sleep(250);
                m_CurrentAppliedSJAmplitude.Value = 0.35;
                eyeOpening = m_EyeWidthTarget.MinLimit;
            }
            return eyeOpening;

            #endregion

        }



        /// <summary>
        /// Finds the eye's inner edges in time from horizontal histograms taken in a thin band
        /// around the data channel offset. It returns the right edge minus the left edge in seconds
        /// and keeps both edges for MeasureEyeHeight. The first measurement scans for the eye
        /// position and moves the scope there; later calls reuse that position. It returns 0 when
        /// the scan runs out to five divisions or when any step throws.
        /// </summary>
        private double HistogramMeasurements(bool firstMeasurement)
        {
            double UI = 1 / m_HsFrequency.Value;
            double UI_Hs1;
            UI_Hs1 = UI / 2;
            double channelCenterMax = 0;
            double eyeOpening = 0;

            ScopeSourceE channel2Dso;
            GetScopeSource(m_CalibrationChannel2.Value, out  channel2Dso);

            try
            {
                m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, (int)m_DsoChannelData.Value);
                m_Dso.SetHistogramAxis(HistogramAxisE.HORizontal);
                // The band is ±1 mV around the channel offset, so the horizontal histogram only
                // counts crossings near the offset level.
                m_Dso.SetHistogramVerticalLimits(m_Dso.GetOffset(channel2Dso) + 0.001, m_Dso.GetOffset(channel2Dso) - 0.001);
                m_Dso.SetHistogramDisplay(true);

                if (firstMeasurement)
                {
                    double channelXRight = m_Dso.GetTimeBaseScale() / 5;
                    double channelXLeft = -(m_Dso.GetTimeBaseScale() / 5);
                    double channelCenterMin = 0;

                    do
                    {
                        channelXRight = channelXRight + (m_Dso.GetTimeBaseScale() / 5);
                        m_Dso.SetHistogramHorizontalLimits((m_Dso.GetTimeBaseScale() / 5), channelXRight);
                        channelCenterMax = m_Dso.GetHistogramMin();
                    }
                    while (!((channelCenterMax <= 1000000000.0 )|| channelXRight > m_Dso.GetTimeBaseScale() * 5));

                    do
                    {
                        channelXLeft = channelXLeft - (m_Dso.GetTimeBaseScale() / 5);
                        m_Dso.SetHistogramHorizontalLimits(channelXLeft, -(m_Dso.GetTimeBaseScale() / 5));
                        channelCenterMin = m_Dso.GetHistogramMin();
                    }
                    while (!((channelCenterMin <= 1000000000.0) || channelXLeft <= -(m_Dso.GetTimeBaseScale() * 5)));

                    // Both scans must stop before five divisions on their side. Otherwise the eye
                    // is reported as incorrectly formed and 0 is returned.
                    if (channelXRight < m_Dso.GetTimeBaseScale() * 5 && channelXLeft > -(m_Dso.GetTimeBaseScale() * 5))
                    {
                        if (Math.Abs(channelXLeft) >= m_Dso.GetTimeBaseScale() && channelXRight >= m_Dso.GetTimeBaseScale())
                        {
                            eyeOpening = 0;
                        }
                        else if (Math.Abs(channelXLeft) == 2 * (m_Dso.GetTimeBaseScale() / 5) && channelXRight == 2 * ((m_Dso.GetTimeBaseScale()) / 5))
                        {
                            // Example at 1 Gbit/s with 40 ps steps: both edges found on the first
                            // step give 500 ps - 80 ps = 420 ps.
                            eyeOpening = UI_Hs1 + (channelXLeft);
                        }
                        else if (channelXRight < Math.Abs(channelXLeft))
                        {
                            eyeOpening = (channelXRight - UI_Hs1) / 2;
                        }
                        else
                        {
                            eyeOpening = (UI_Hs1 + (channelXLeft)) / 2;
                        }
                        if (m_Dso.InstrumentRevisionObject.Major >= 5 && m_Dso.Is90kScope == true)
                        {
                            m_Dso.SetMaskEyeHorizontalPosition(eyeOpening);
                        }
                        else
                        {
                            m_Dso.SetTimeBasePosition(eyeOpening);
                        }
                    }
                    else
                    {
                        Log(VFLogSeverityTypeE.Critical, "Eye diagram formation is incorrect");
                        return 0;
                    }
                }
                else
                {

                    // Later calls read back the position the first call stored, so a first
                    // measurement must have succeeded since the scope was last set up.
                    double PosX;
                    if (m_Dso.InstrumentRevisionObject.Major >= 5 && m_Dso.Is90kScope == true)
                    {
                        PosX = m_Dso.GetMaskEyeHorizontalPosition();
                    }
                    else
                    {
                        PosX = m_Dso.GetTimeBasePosition();
                    }
                    eyeOpening = PosX;
                }




                if ((int)m_NumberOfSingleShots != 1)
                {
                    System.Threading.Thread.Sleep(7000);
                    m_Dso.StopAcquiring();
                    m_Dso.ClearDisplay();
                    for (int i = 1; i <= m_NumberOfSingleShots; i++)
                    {

                        if (Abort)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(2000);
                        m_Dso.SingleAcquisition();
                        if (!m_Dso.Is90kScope)
                        {
                            System.Threading.Thread.Sleep(12000);
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(2000);
                        }
                    }

                }

                // For Tx signal calculation

                double limitsFullUiXRight = eyeOpening + (4.8 * m_Dso.GetTimeBaseScale());
                double limitsFullUiXLeft = eyeOpening - (4.8 * m_Dso.GetTimeBaseScale());

                m_Dso.SetHistogramHorizontalLimits(limitsFullUiXLeft, limitsFullUiXRight);

                m_Dso.SetHistogramAxis(HistogramAxisE.HORizontal);
                m_Dso.SetHistogramVerticalLimits(m_Dso.GetOffset(channel2Dso) + 0.001, m_Dso.GetOffset(channel2Dso) - 0.001);
                m_Dso.SetHistogramDisplay(true);

              

                double bestCross;
                double count = 0;

                while (true)
                {
                    System.Threading.Thread.Sleep(2000);
                    channelCenterMax = m_Dso.GetHistogramMin();
                    bestCross = m_Dso.GetHistogramMax();

                    // Both readings must be below 10 (seconds) before the transition counts as
                    // found. After 10 retries, about 20 s, an exception is thrown and caught
                    // below, and zero is returned, which makes the caller abort.
                    if (channelCenterMax < 10 && bestCross < 10)
                    {
                        break;
                    }
                    if (count >= 10)
                    {
                        throw new Exception("Could find data transition.");
                    }
                    count++;
                }
                // The midpoint of the histogram minimum and maximum splits the window in two. The
                // maximum of the left part is taken as the left inner edge and the minimum of the
                // right part as the right inner edge.
                double middleCross = (channelCenterMax + bestCross) / 2;


                m_Dso.SetHistogramHorizontalLimits(limitsFullUiXLeft, middleCross);

                m_Dso.GetHistogramMin();
                double leftCorner = m_Dso.GetHistogramMax();
                m_Dso.GetHistogramWidthPP();
                m_CurrentEyeLeftCorner = leftCorner;

                System.Threading.Thread.Sleep(1000);
                m_Dso.SetHistogramHorizontalLimits(middleCross, limitsFullUiXRight);

                System.Threading.Thread.Sleep(1000);
                double rightCorner = m_Dso.GetHistogramMin();
                m_CurrentEyeRightCorner = rightCorner;

                // Example: edges at -180 ps and +220 ps give 400 ps, which MeasureEyeWidth turns
                // into 0.4 UI at 1 Gbit/s.
                double eyeWidth = (m_CurrentEyeRightCorner - m_CurrentEyeLeftCorner);
                return eyeWidth;
            }
            catch (Exception ex)
            {
                // Any exception, including the one thrown when no transition is found, is logged
                // and becomes a width of 0.
                Log(VFLogSeverityTypeE.Critical, ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Adds one row to the width table, with the state flag written as that row's pass/fail
        /// result.
        /// </summary>
        private void WriteJitterCalibrationToReport(bool state)
        {
            AddEntry(m_TableName, "SJ Frequency", m_JitterFrequency);
            AddEntry(m_TableName, "SJ Amplitude", m_CurrentAppliedSJAmplitude.Value);
            AddEntry(m_TableName, "Eye Width", m_MeasuredEyeWidth);
            AddResult(m_TableName, state);
        }

        /// <summary>
        /// One row per height sweep pass. No pass/fail result is added for the height table.
        /// </summary>
        private void WriteEyeHeightToReport()
        {
            AddEntry(m_TableNameVoltage, "SJ Frequency", m_JitterFrequency);
            AddEntry(m_TableNameVoltage, "Voltage Amplitude", m_DifferentialVoltageAmplitude.Value);
            AddEntry(m_TableNameVoltage, "Eye Height", m_MeasuredEyeHeight);
            AddEntry(m_TableNameVoltage, "Maximum Vppd", m_VDiff);
        }

        /// <summary>
        /// Appends the frequency and SJ amplitude point, and records the SJ amplitude, jitter
        /// frequency and both targets as table parameters with it.
        /// </summary>
        private void WriteJitterAmplitudeToTable()
        {
            m_EyeOpeningCalibrationsJitter[0].Append(m_JitterFrequency.Value, m_CurrentAppliedSJAmplitude.Value);
            m_EyeOpeningCalibrationsJitter[0].AddParameter("JitterFrequency", m_JitterFrequency.Value.ToString());
            m_EyeOpeningCalibrationsJitter[0].AddParameter("SJAmplitude", m_CurrentAppliedSJAmplitude.Value.ToString());
            m_EyeOpeningCalibrationsJitter[0].AddParameter("EyeWidthTarget", m_EyeWidthTarget.Value.ToString());
            m_EyeOpeningCalibrationsJitter[0].AddParameter("EyeHeightTarget", m_EyeHeightTarget.Value.ToString());
        }

        private void WriteVoltageAmplitudeToTable()
        {
            // One amplitude and height point per sweep pass, in falling amplitude order. The
            // voltage table is created with no monotony requirement on either axis.
            m_EyeOpeningCalibrationsVoltage[0].Append(m_DifferentialVoltageAmplitude.Value, m_MeasuredEyeHeight);
        }
        /// <summary>
        /// Adds the correction to the SJ amplitude and programs calibrated SJ on this channel at
        /// the jitter frequency. If Apply fails, false is returned and the caller aborts.
        /// </summary>
        private bool AdjustJitter(double jitterAdjustment)
        {
            m_CurrentAppliedSJAmplitude.Value = m_CurrentAppliedSJAmplitude.Value + jitterAdjustment;

            m_DPhyEditor.EnableSJ(true);
            m_DPhyEditor.EnableCalibratedSJ(true);
            m_DPhyEditor.SetSJChannel(ChannelName);
            m_DPhyEditor.SetSJ(m_CurrentAppliedSJAmplitude.Value, m_JitterFrequency.Value);
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, m_CurrentAppliedSJAmplitude + " of SJ at " + m_JitterFrequency + " cannot be applied");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Leaves the generator with ISI and SJ off and with SJ set to 0 at 100 MHz before the base
        /// cleanup, whether or not the run passed.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            m_DPhyEditor.SetIsiState(false);
            m_DPhyEditor.EnableSJ(false);
            m_DPhyEditor.EnableCalibratedSJ(false);
            m_DPhyEditor.SetSJ(0, 1e8);
            return base.CleanUp(sequenceComplete);
        }

        /// <summary>
        /// Writes the current differential amplitude into the third level argument for all lanes,
        /// keeping the other arguments as in SetupSystem, and applies it.
        /// </summary>
        private bool AdjustVoltageLevels()
        {
            MipiLevels levels = new MipiLevels();
            levels.SetLevels(0.0, 1.0, m_DifferentialVoltageAmplitude.Value, 0.1);
            m_DPhyEditor.SetLevels("All", levels, true);
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, m_DifferentialVoltageAmplitude + " of differential voltage amplitude cannot be applied");
                return false;
            }
            return true;
        }
        #endregion
        #region Calibration setters
        /// <summary>
        /// Stores an ISI value as both value and default. It goes to the variable-ISI field when
        /// the station uses a variable ISI channel and to the trace field otherwise, matching the
        /// branch that OnTestConfiguration fills.
        /// </summary>
        internal void SetISIFromCalibration(double value)
        {
            if (Station.UseVariableIsiChannel)
            {
                m_VariableISIFromMiritroBox.SetValueAndDefault(value);
            }
            else
            {
                m_ISIFromTrace.SetValueAndDefault(value);
            }
        }
        internal void SetIsiPercentageFromCalibration(double isiPercentage)
        {
            // Value and default are set together, as OnTestConfiguration does for this field.
            m_VariableISIPercentage.SetValueAndDefault(isiPercentage);
        }
        #endregion
    }

}
