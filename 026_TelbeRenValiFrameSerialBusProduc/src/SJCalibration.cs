/*
 * Calibrates jitter injection by sweeping a set point on the pattern generator, measuring the
 * resulting jitter on the DSO and storing the set/measured pairs as a station calibration table.
 * The constructor flag, Station.UseVariableIsiChannel and m_ISICalFreqSweep select the mode:
 * sinusoidal jitter amplitude, variable ISI percentage, a single ISI trace reading, or a data-rate
 * sweep at a fixed ISI percentage. OnCreate builds the properties and restores the previous
 * table's state. Init configures the hardware and takes one intrinsic ISI reading, and each Step
 * applies the next set point, measures with EZJIT or a scope histogram, and then either advances
 * by the step size or finishes and saves the table. Interpolated results are pushed into other
 * procedures found by name prefix, and CleanUp zeroes every jitter source.
 */
using System;

using System.Threading;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    ///<summary>
    /// This procedure performs a jitter (intrinsic and sinusoidal) calibration.
    ///</summary>
    public class SJCalibration : MipiProcedure
    {
        #region Members

        #region Test Parameters

        /// <summary>
        /// In SJ mode min, max and step are in UI, because Step divides them by the HS frequency
        /// before storing seconds. AddTestProperties replaces these objects with ratio- or
        /// frequency-typed ones in the variable ISI and sweep modes, so they must be read after
        /// OnCreate.
        /// </summary>
        protected VFValue m_MinValue = new VFValue("Min Jitter Value", 0.0, UnitType.Time);
        protected VFValue m_MaxValue = new VFValue("Max Jitter Value", 0.750, UnitType.Time);
        /// <summary>
        /// Upper bound on the measured value: the first reading above it ends the sweep. In SJ mode
        /// Step overwrites it with m_MaxValue on every step.
        /// </summary>
        protected VFValue m_MaxISIJitter = new VFValue("Max ISI Jitter", 0.400, UnitType.Time);
        protected VFValue m_StepSize = new VFValue("Step Size", 0.05, UnitType.Time);
        protected VFValue m_JitterFrequency = new VFValue("SJ Frequency", 240e6, UnitType.Frequency);
        protected VFBoolean m_ShowRealTimeEye = new VFBoolean("Show Real Time Eye", false);
        /// <summary>
        /// Transition count passed to each EZJIT separated-jitter measurement; the allowed range is
        /// 1000 to 10000000.
        /// </summary>
        protected VFInteger m_Transitions = new VFInteger("Transitions", 3000, 1000, 10000000);
        protected VFString m_JitterSeqFile = new VFString("HS Sequence File", "MipiJitterCalibration.seq");
        protected VFString m_SetupFile = new VFString("BerReader Setup", "Data0_HS");
        /// <summary>
        /// Selects MeasureJitter (EZJIT) or HistogramMeasurements wherever a reading is taken, and
        /// whether clock/data alignment runs before measuring.
        /// </summary>
        protected VFEnum<JitterCalculationMethod> m_JitterCalculationMethod = new VFEnum<JitterCalculationMethod>("Jitter Calculation Method", JitterCalculationMethod.Histogram);

        #endregion

        #region Result Parameters

        /// <summary>
        /// Single-element array; CheckPreviousRunState replaces it with the station's stored array
        /// for the mode's calibration type, and only element 0 is used.
        /// </summary>
        protected VFCalTable1dim[] m_JitterCalTable;
        /// <summary>
        /// Current set point of the sweep: UI, ISI percent or data rate depending on the mode. Init
        /// resets it to m_MinValue and Step adds m_StepSize.
        /// </summary>
        protected VFValue m_MeasValue = new VFValue("Set Value", 0.000, UnitType.Time);
        /// <summary>
        /// Last value measured in Step, in UI after intrinsic ISI has been subtracted.
        /// </summary>
        protected VFValue m_MeasAmplitude = new VFValue("Meas Value", 0.000, UnitType.Time);
        #endregion
        #region Presets

        protected VFInteger m_DsoChannel = new VFInteger("DSO channel", 1);
        /// <summary>
        /// Directory passed to SaveCalibrationTable; CheckPreviousRunState derives it from the HS
        /// and LP rates in SJ mode and leaves it empty otherwise.
        /// </summary>
        protected VFString m_CalDir = new VFString("Calibration Directory", "");

        protected VFScopeMeasurementSetup sms = new VFScopeMeasurementSetup("Jitter Separation", new DsoMeasParTypeE[] { DsoMeasParTypeE.All });

        #endregion

        /// <summary>
        /// Intrinsic ISI in UI, read once in Init while this field is still 0, then subtracted from
        /// every later reading by both measurement methods. For example, 0.05 UI at 2.5e9 removes
        /// 20 ps from each raw reading.
        /// </summary>
        private double m_IntrinsicIsiData0;
        protected VFValue m_HsFrequency = new VFValue("HS Frequency", 0, UnitType.Frequency);
        /// <summary>
        /// Passed unchanged to SetSJThroughDelay; AddTestProperties defaults it to 6 dB in some
        /// generator setups when no switch is available.
        /// </summary>
        protected VFValue m_AttenuationFactor = new VFValue("Jitter Attenuation Factor", 0, UnitType.Decibel);
        protected int m_DelayFactor = 1;

        protected bool m_UpperIntervalMeasured;

        protected IVFEzjitPlus m_Ezjit;
        protected double m_InitialHistogramMiddle;
        protected double m_HistogramMin;
        protected double m_HistogramMax;
        /// <summary>
        /// Target ISI in UI at m_CalDataRate; the variable ISI sweep converts it to seconds with
        /// that rate and interpolates the percentage that reaches it.
        /// </summary>
        protected VFValue m_TargetIsi = new VFValue("Target ISI", 0.18445, UnitType.Time);
        protected VFValue m_CalDataRate = new VFValue("Calibration Data Rate",2.5e9, UnitType.Frequency);
        /// <summary>
        /// Set by the constructor. Together with Station.UseVariableIsiChannel it selects variable
        /// ISI calibration (channel present) or a single ISI trace reading (channel absent); false
        /// selects SJ calibration.
        /// </summary>
        protected bool m_calibrateVariableISIorTrace;
        /// <summary>
        /// One-shot flag armed in Init for the variable ISI and sweep modes and cleared after the
        /// first target result, so other procedures receive a value once per run.
        /// </summary>
        bool m_StoreTargetValue;
        /// <summary>
        /// ISI percentage held during the frequency sweep; it is loaded from the stored variable
        /// ISI table or written by the variable ISI run that found the target.
        /// </summary>
        protected VFValue m_VariableISIPercentage = new VFValue("Variable ISI percentage from Calibration", 12, UnitType.Ratio);
        /// <summary>
        /// True selects the data-rate sweep, in which m_MeasValue is a data rate and the DSO is
        /// reconfigured on every step.
        /// </summary>
        protected bool m_ISICalFreqSweep = false;
        /// <summary>
        /// Target data rate of the sweep: the ISI at this rate is handed to eye opening procedures.
        /// Init refuses to start when it exceeds m_MaxValue.
        /// </summary>
        protected double m_CurrentFrequency;

        #endregion

        #region Initialization / Destruction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="procedureID">An identifier of the procedure.</param>
        /// <param name="testedChannel">tested Channel</param>
        /// <param name="hsFrequency">High Speed Frequency</param>
        public SJCalibration(int procedureID, MipiChannelE testedChannel, double hsFrequency, bool variableISIorTracecalibration)
            : base(procedureID, testedChannel)
        {
            // The flag chooses the name and description; GetDataRateString appends the data rate
            // to the name.
            if (variableISIorTracecalibration)
            {
                Name = "ISI Calibration " + GetDataRateString(hsFrequency, false);
                Description = "This procedure does the ISI calibration of ISI channel.";
            }

            else
            {
                Name = "Sinusoidal Jitter Calibration " + GetDataRateString(hsFrequency, false);
                Description = "This procedure does the calibration of SJ for the data and clock generators.";
            }

            m_AppendDateToName = true;

            m_IsCalibrationProcedure.Value = true;

            // AddTestProperties, CheckPreviousRunState and InitDso all read this rate.
            m_HsFrequency.Value = hsFrequency;

            // AddTestProperties and CheckPreviousRunState branch on this flag, so it has to be set
            // before OnCreate runs.
            m_calibrateVariableISIorTrace = variableISIorTracecalibration;             
        }


        /// <summary>
        /// Initializes the object and all its components.
        /// </summary>
        /// <returns></returns>
        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }

            // Order matters: AddTestProperties may swap the min/max/step objects before they are
            // registered, and CheckPreviousRunState loads the stored table that Init later clears
            // and Step fills.
            SetRequiredInstruments();
            //================================================
            //Init Properties
            //================================================
            AddTestProperties();


            CheckPreviousRunState();

            return true;
        }

        /// <summary>
        /// Gets a string explaining the connections of this procedure.
        /// </summary>
        public override string GetConnectionName()
        {
            string retVal = "Sin Jitter Calibration";
            // Only one configuration value gets the first suffix; every other configuration
            // reports the second.
            if (ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                retVal += " M8190";
            }
            else
            {
                retVal += " M8195";
            }

            return retVal;
        }

        #endregion

        #region VFSequence methods

        /// <summary>
        /// Initialize the procedure.
        /// </summary>
        /// <returns>'True' if it was successful, 'False' if not.</returns>
        protected override bool Init()
        {
            // The DSO object also serves as the EZJIT interface that MeasureJitter calls.
            m_Ezjit = m_Dso;

            if (m_calibrateVariableISIorTrace)
            {
                
                // Variable ISI calibration always runs at m_CalDataRate, whatever rate the
                // constructor received; Step converts the target ISI with the same rate.
                if (Station.UseVariableIsiChannel)
                {
                    TableName = "Variable ISI Cal. ";
                    m_HsFrequency.Value = m_CalDataRate.Value;
                    m_TargetIsi.Value = m_TargetIsi.Value;
                }
                else
                {
                    // Table names carry the rate in whole Mbit; for example, 2.5e9 gives
                    // "2500MBit".
                    TableName = "ISI Cal ISI Trace" + (m_HsFrequency.Value / 1e6).ToString("0") + "MBit";
                }

            }
            else if (m_ISICalFreqSweep)
            {
                TableName = "Variable ISI Freq Sweep. ";
            }

            else
            {
                TableName = "SJ Cal. " + (m_HsFrequency.Value / 1e6).ToString("0") + "MBit";
            }
                

            if (!base.Init())
            {
                return false;
            }

            if (Abort)
            {
                return false;
            }
            //==============================================================
            // Init Graph Table Caption/Title
            //==============================================================
            InitGraphTable();

            //==============================================================
            // Init modules
            //==============================================================
            if (!AdjustSkewAndCheckReqCalibrations())
            {
                return false;
            }
            // The sweep cannot yield an ISI value for a target rate above its maximum, so the run
            // stops before any sweep point is taken.
            if (m_CurrentFrequency > m_MaxValue.Value && m_ISICalFreqSweep)
            {
                Log(VFLogSeverityTypeE.Warning, "The data rate selected during configuration is greater than maximum data rate");
                Log(VFLogSeverityTypeE.Warning, "Variable ISI Value cannot be interpolated for Eye Opening Calibration. Please run this calibration by selecting a lower data rate or increase 'Max data rate'");
                return false;
            }
            // Clock/data alignment precedes EZJIT readings. The sweep skips it here because Step
            // realigns after each rate change.
            if (m_JitterCalculationMethod.Value == JitterCalculationMethod.EZJIT && !m_ISICalFreqSweep)
            {
                AlignClockData();
            }

            // Every run starts at the minimum with an empty table, so points loaded by
            // CheckPreviousRunState are discarded here.
            m_MeasValue.Value = m_MinValue.Value;

            m_UpperIntervalMeasured = false;

            m_JitterCalTable[0].Clear();

            //==============================================================
            // Set Sin Jitter Amptlitude
            //==============================================================
            if (m_calibrateVariableISIorTrace)
            {
                // Variable ISI starts at 0 percent, and m_StoreTargetValue arms the one-time
                // target interpolation in Step.
                if (Station.UseVariableIsiChannel)
                {
                    m_MipiPatternGenerator.SetVariableISI(0);
                    m_StoreTargetValue = true;

                }               
                else
                {
                    // ISI trace mode injects no SJ: zero amplitude on the clock or data path,
                    // chosen by ChannelName, or the delay-based SJ switched off.
                    if (ParBertConfiguration == MipiParBERTConfigE.M8195A)
                    {
                        if (ChannelName == "Clock")
                        {
                            SetClockJitter(m_MeasValue.Value, 0.0);
                        }
                        else
                        {
                            SetDataJitter(m_MeasValue.Value, 0.0);
                        }
                    }
                    else
                    {
                        m_MipiPatternGenerator.SetSJThroughDelay(false, 100, 0.0, 10000000, 0.0);
                    }
                }

            }
            else if(m_ISICalFreqSweep)
            {
                // The sweep keeps the ISI percentage fixed and varies only the data rate in Step.
                m_MipiPatternGenerator.SetVariableISI(m_VariableISIPercentage.Value);
                m_StoreTargetValue = true;
            }
            else
            {
                // SJ mode starts at the minimum amplitude in UI at m_JitterFrequency.
                m_MipiPatternGenerator.SetSJThroughDelay(false,
                                                         (int)TestedChannel.Value,
                                                         m_MeasValue.Value,
                                                         m_JitterFrequency.Value,
                                                         m_AttenuationFactor.Value);
            }

            
            // The sweep reconfigures the DSO in every Step after changing the rate, so it is not
            // set up here.
            if (!m_ISICalFreqSweep)
            {
                InitDso();
            }
            

            if (Station.UseVariableIsiChannel)
            {
                if (!m_ISICalFreqSweep)
                {
                    StepMessage = "Setting ISI = " + m_MeasValue.ToFormattedNumberString();
                }
                else
                {
                    StepMessage = "Setting Data rate = " + m_MeasValue.ToFormattedNumberString();
                }
            }
            else
            {
                StepMessage = "Measuring Jitter Amplitude = " + m_MeasValue.ToFormattedNumberString();
            }
                
            // The field is zeroed first, so the reading below subtracts nothing and becomes the
            // intrinsic value itself. Only SJ and ISI trace runs take this reading; variable ISI
            // and sweep readings keep the channel's own ISI.
            m_IntrinsicIsiData0 = 0;
            if (!m_ISICalFreqSweep)
            {
                if (!m_calibrateVariableISIorTrace || !Station.UseVariableIsiChannel)
                {
                    if (m_JitterCalculationMethod.Value == JitterCalculationMethod.EZJIT)
                    {
                        m_IntrinsicIsiData0 = MeasureJitter();
                    }
                    else
                    {
                        m_IntrinsicIsiData0 = HistogramMeasurements(0);
                    }
                }
            }


            return true;
        }

        /// <summary>
        ///  Setup the Data0_HS and the calibration stuff
        /// </summary>
        protected override void SetupSystem()
        {
            StopSystems();

            // The BER reader loads the setup named by m_SetupFile, and the DUT is reset before the
            // generator is reprogrammed.
            IBerReader Ber = Product.SelectedBerReader;
            Ber.Init(m_SetupFile.Value);
            Ber.ResetDut();

            //Set the Hs frequency first in Data0 HS, so that the skew
            //can be calculated in InitMipiGenerator. 
            Product.HsFrequencies.Value[0] = m_HsFrequency.Value;
            // Timings use the lowest of all configured HS frequencies (for example, [2.5e9, 1.5e9]
            // gives 1.5e9), with a 0.5 µs HS prepare time and all other clock and HS intervals at
            // zero.
            MipiTimings t = new MipiTimings();
            t.HsFrequency = Product.HsFrequencies.Value[0];
            for (int i = 1; i < Product.HsFrequencies.Count; i++)
            {
                if (Product.HsFrequencies.Value[i] < t.HsFrequency)
                {
                    t.HsFrequency = Product.HsFrequencies.Value[i];
                }
            }
            t.LpFrequency = Product.LpFrequency.Value;
            t.T_ClockPost = 0.0;
            t.T_ClockPre = 0.0;
            t.T_ClockPrepare = 0.0;
            t.T_ClockTrail = 0.0;
            t.T_ClockZero = 0.0;
            t.T_HsPrepare = 0.5e-6;
            t.T_HsTrail = 0.0;
            t.T_HsZero = 0.0;
            t.Mode = MipiModeE.HighSpeed;
            m_DPhyEditor.SetTimings(t);

            // InitMipiPatternGenerator applies its own HighSpeedOnly timings at m_HsFrequency and
            // loads the sequence; the SetTimings(t) call below overrides those timings again
            // before the sequence is stored.
            InitMipiPatternGenerator();
            
            //========================================================
            // Set Static Levels
            //========================================================
            //Set HS levels to 200mV and LP levels to 0V and 1V.
            //Necessary also for the SJ calibration.
            MipiLevels l = new MipiLevels();
            l.SetLevels(0,
                        1,
                        0.2,
                        0.1);
            m_DPhyEditor.SetLevels("All", l, false);


            //========================================================
            // Configure BERT for BurstMode Triggered
            //========================================================
            m_MipiPatternGenerator.SetParBertStartMode(BertStartModeE.Started);

            //========================================================
            // Configure pattern out of the box
            //========================================================
            Product.ClockDataSkewValid = false;
            m_MipiPatternGenerator.SetOutputState(true);
            m_DPhyEditor.SetTimings(t);
            // The sequence is stored only after levels, outputs and the final timings are in
            // place. The systems then restart and 500 ms pass before InitHWSetting is set.
            m_MipiPatternGenerator.StoreSequence("@ParBERT");
            StartSystems();
            Thread.Sleep(500);

            
            Product.InitHWSetting = true;
        }

        protected override void InitMipiPatternGenerator()
        {
            //========================================================
            // Set Timings
            //========================================================

            
            MipiTimings t = Product.DefaultTiming;
            // HS-only mode at the procedure's rate. CalculatePatternParameter uses these timings
            // before the sequence file loads, and the same timings are reapplied after loading.
            t.HsFrequency = m_HsFrequency.Value;
            t.Mode = MipiModeE.HighSpeedOnly;


            m_DPhyEditor.SetSyncWord(Product.SyncWord.Value);
            m_DPhyEditor.LSBFirst(Product.LsbFirst.Value);
            m_MipiPatternGenerator.CalculatePatternParameter(t, false);


            //========================================================
            // Load Sequence
            //========================================================
            LoadSequenceFromAnyFile(m_JitterSeqFile.Value, false);

            m_DPhyEditor.SetTimings(t);


            Log(VFLogSeverityTypeE.Internal, "apply calibrations");
        }

        private void InitDso()
        {
            // Reset clears earlier scope state, and one second passes before any setting is sent.
            m_Dso.Reset();
            Thread.Sleep(1000);
            //==============================================================
            // Display Channels
            //==============================================================
            double bitRate = m_HsFrequency.Value;
            // Autoscale runs at one UI per division; afterwards the timebase narrows to 0.2 UI per
            // division, which is 80 ps at 2.5e9.
            m_Dso.SetTimeBaseScale(1 / bitRate);
            double oldLSen, oldLSext, oldLSoff, newOffset;
            // The trigger uses channel 1's new offset, because newOffset is read before the
            // channel 2 autoscale overwrites it.
            AutoScaleChannel(ScopeSourceE.CHANnel1, 0.5, out oldLSen, out newOffset, out oldLSext, out oldLSoff);
            m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel1, newOffset);
            AutoScaleChannel(ScopeSourceE.CHANnel2, 0.5, out oldLSen, out newOffset, out oldLSext, out oldLSoff);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel1, true);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel2, true);
            m_Dso.SetTimeBaseScale(0.2 / bitRate);
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);

            // Sampling depends on bit rate and scope type. A rate of 500e6 or more on a scope
            // where Is90kScope is false falls into the middle branch; for example, 2.5e9 gets the
            // 20e9 setting there.
            if (bitRate >= 500e6 && m_Dso.Is90kScope)
            {
                m_Dso.SetSampling(1.2e7, 40e9);
            }
            else if (bitRate >= 250e6)
            {
                m_Dso.SetSampling(1e6, 20e9);
            }
            else
            {
                m_Dso.SetSampling(1e6, 10e9);
            }

            m_Dso.ClearDisplay();

            //==============================================================
            // Setup Ezjit
            //==============================================================
            SetupEmbedding();

            VFScopeClockMethodSetup cs = new VFScopeClockMethodSetup("default");

            // Clock channels recover the clock with the fixed method at half the bit rate and use
            // channel 1 as the RJ/DJ source; data channels use FOPLL with the same settings.
            if (TestedChannel.Value.ToString().StartsWith("Clock"))
            {
                cs.Frequency = bitRate / 2;
                cs.ClockEdges = TransitionType.CrossOver;
                cs.FixedMode = FixedModeE.AUTO;
                cs.Source = ScopeSourceE.CHANnel1;
                cs.ClockMultiplier = 1;
                m_Dso.SetClockMethod(DsoClockMethodE.FIXed, cs);
                m_Dso.SetRjDjSource(ScopeSourceE.CHANnel1);
            }
            else
            {
                cs.Frequency = bitRate / 2;
                cs.ClockEdges = TransitionType.CrossOver;
                cs.FixedMode = FixedModeE.AUTO;
                cs.Source = ScopeSourceE.CHANnel1;
                cs.ClockMultiplier = 1;
                m_Dso.SetClockMethod(DsoClockMethodE.FOPLL, cs);
                
                // The real-time eye is set up only for data channels and only online. Revision
                // major 5 or later on an Is90kScope scope folds channel 2 directly; other scopes
                // fold FUNCtion1.
                if (m_ShowRealTimeEye.Value && !Offline)
                {
                    if (m_Dso.InstrumentRevisionObject.Major >= 5 && m_Dso.Is90kScope)
                    {
                        m_Dso.SetMaskEyeHorizontalScale(0.2 / bitRate);
                        m_Dso.SetMaskEyeFolding(true, ScopeSourceE.CHANnel2);
                        m_Dso.SetColorGrade(true, ScopeSourceE.CHANnel2);
                    }                   
                    else
                    {
                        m_Dso.SetMaskEyeFolding(true, ScopeSourceE.FUNCtion1);
                        m_Dso.SetColorGrade(true, ScopeSourceE.FUNCtion1);
                    }
                }
            }
            // Any exception from the EZJIT data length or BER setting is swallowed, so DSO setup
            // completes regardless.
            if(m_JitterCalculationMethod.Value == JitterCalculationMethod.EZJIT)
            {
                try
                {
                    m_Dso.SetDataLength(EzJitDataLengthModeE.Arbitrary, -2, 5, 128);
                    m_Dso.SetBER(EzJitBerE.E9);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Performs a single step of the Step-Stop-Pause state machine.
        /// </summary>
        /// <param name="sequenceStepInfo">Additional info about the step to perform.</param>
        /// <returns>'True' if it was successful, 'False' if not.</returns>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

			if(Abort)
			{
				return false;
			}

            // Each mode applies its next set point before measuring. In variable ISI mode this is
            // the percentage plus a skew lookup for it, and 0 percent needs no call because Init
            // already set it.
            if (m_calibrateVariableISIorTrace && Station.UseVariableIsiChannel)
            {
                if (m_MeasValue.Value != 0.0)
                {
                    m_MipiPatternGenerator.SetVariableISI(m_MeasValue.Value);
                    AdjustSkewAndCheckReqCalibrations();
                }
            }
            else if(m_ISICalFreqSweep)
            {
                // In sweep mode the set point is a data rate. The generator is stopped, retimed
                // and restarted, and m_HsFrequency follows so that UI conversions use the new
                // rate; then the DSO is set up again.
                if (m_MeasValue.Value <= m_MaxValue.Value)
                {
                    StopSystems();
                    MipiTimings t = Product.DefaultTiming;
                    t.HsFrequency = m_MeasValue.Value;
                    m_HsFrequency.Value = m_MeasValue.Value;
                    m_DPhyEditor.SetTimings(t);
                    StartSystems();

                    if (m_JitterCalculationMethod.Value == JitterCalculationMethod.EZJIT)
                    {
                        AlignClockData();
                    }
                    InitDso();
                }
            }
            else
            {
                // SJ mode and ISI trace mode share this branch; a zero set point skips the call
                // because Init has already configured the generator.
                if (m_MeasValue.Value != 0.0)
                {
                    m_MipiPatternGenerator.SetSJThroughDelay(false,
                                                             (int)TestedChannel.Value,
                                                             m_MeasValue.Value,
                                                             m_JitterFrequency.Value,
                                                             m_AttenuationFactor.Value);
                }
            }
            double meas;
            // At set point 0 no new reading is taken. SJ mode records 0, since intrinsic ISI is
            // subtracted from every later reading, while ISI trace mode records the intrinsic
            // value measured in Init.
            if ((m_MeasValue.Value == 0) && (!m_calibrateVariableISIorTrace || !Station.UseVariableIsiChannel)) //this removes the intrinsic isi effect from the measurements
            {
                if (m_calibrateVariableISIorTrace && !Station.UseVariableIsiChannel)
                {
                    meas = m_IntrinsicIsiData0;
                }
                else
                {
                    meas = 0.0;
                }
            }
            else
            {
                // Both methods return UI. The histogram path returns double.MinValue on failure
                // after FireAbortRequest, and the Abort check follows.
                if (m_JitterCalculationMethod.Value == JitterCalculationMethod.EZJIT)
                {
                    meas = MeasureJitter();
                }
                else
                {
                    meas = HistogramMeasurements(0.0);
                }
            }

            if (Abort)
            {
                return false;
            }

			m_MeasAmplitude.Value = meas;

            // In SJ mode the measured limit equals the largest set amplitude, so the sweep also
            // stops once the measured jitter passes m_MaxValue.
            if (!m_calibrateVariableISIorTrace && !m_ISICalFreqSweep)
            {
                m_MaxISIJitter.Value = m_MaxValue.Value;
            }



            // Rounding to four decimals keeps accumulated step error from adding a step. For
            // example, 0.05 added fifteen times can land just below 0.75, but both sides round to
            // 0.7500, so that step finalises instead of appending a point.
            if ((Math.Round(m_MeasValue.Value,4) < Math.Round(m_MaxValue.Value,4)) &&
                (m_MeasAmplitude.Value <= m_MaxISIJitter.Value) && !m_ISICalFreqSweep)
            {
                if (!m_calibrateVariableISIorTrace)
                {
                    // SJ points are stored in seconds on both axes: 0.2 UI set and 0.21 UI
                    // measured at 2.5e9 become 80 ps and 84 ps. ISI points keep the percentage on
                    // x and seconds on y.
                    m_JitterCalTable[0].Append((m_MeasValue.Value) / m_HsFrequency.Value, (meas) / m_HsFrequency.Value);
                }
                else
                {
                    m_JitterCalTable[0].Append((m_MeasValue.Value), (meas) / m_HsFrequency.Value);
                }
                if (!m_calibrateVariableISIorTrace || Station.UseVariableIsiChannel)
                {

                    // On the first reading above the target, the percentage that reaches it is
                    // interpolated linearly between the last two points. For example, with (40, 60
                    // ps), (50, 80 ps) and target 0.18445 UI at 2.5e9 = 73.78 ps, the result is 40
                    // + 13.78/20 × 10 ≈ 46.89 percent. With a single point the −1 index throws,
                    // and the step logs a warning and returns false.
                    if (m_calibrateVariableISIorTrace && Station.UseVariableIsiChannel && meas > m_TargetIsi.Value && m_StoreTargetValue)
                    {

                        double VarISIVal = 0;
                        double targetISIValue = m_TargetIsi.Value / m_CalDataRate.Value;
                        double[] x, y;
                        m_JitterCalTable[0].Get(out x, out y);
                        int arrayCount = x.Length;
                        try
                        {
                            VarISIVal = x[(arrayCount - 2)] + (targetISIValue - y[(arrayCount - 2)]) / (y[(arrayCount - 1)] - y[(arrayCount - 2)]) * (x[(arrayCount - 1)] - x[(arrayCount - 2)]);
                        }
                        catch
                        {
                            Log(VFLogSeverityTypeE.Warning, "Measured ISI at 0% is more than Target ISI");
                            return false;
                        }
                        AddResult(TableName, true);
                        SetX(TableName, VarISIVal);
                        AddY(TableName, "Measured Jitter", new VFValue(m_TargetIsi.Value, UnitType.Time));

                        m_StoreTargetValue = false;
                        // The rounded percentage goes to every procedure whose name starts with
                        // the sweep or eye opening prefix; the casts rely on those prefixes
                        // matching those types.
                        foreach (VFProcedure proc in m_Product.Procedures)
                        {

                            if (proc.Name.StartsWith("Variable ISI Calibration - Frequency Sweep"))
                            {
                                SJCalibration thisProc = (SJCalibration)proc;
                                thisProc.SetParametersFromCalibration(Math.Round(VarISIVal, 4), m_TargetIsi.Value);
                            }
                            else if (proc.Name.StartsWith("Eye Opening Calibration with Jitter"))
                            {
                                EyeOpeningCalibration thisProc = (EyeOpeningCalibration)proc;
                                thisProc.SetIsiPercentageFromCalibration(Math.Round(VarISIVal, 4));
                            }
                        }

                        // AddTestProperties in a sweep run reads TargetISI back from this table,
                        // together with the ISIPercentage written when the run finishes.
                        m_JitterCalTable[0].AddParameter("DataRate", m_CalDataRate.Value.ToString());
                        m_JitterCalTable[0].AddParameter("TargetISI", m_TargetIsi.Value.ToString());
                        m_VariableISIPercentage.Value = VarISIVal;
                        
                    }

                    
                    // Every in-range point adds a result row, then the set point advances and
                    // FireNextStepRequest asks for the next step.
                    AddResult(TableName, true);
                    SetX(TableName, new VFValue(m_MeasValue));
                    AddY(TableName, "Measured Jitter", new VFValue(meas, UnitType.Time));

                    m_MeasValue.Value = m_MeasValue.Value + m_StepSize.Value;
                    FireNextStepRequest();

                    if (!m_calibrateVariableISIorTrace)
                    {
                        StepMessage = "Testing Jitter Amplitude = " + m_MeasValue.ToFormattedNumberString();
                    }
                    else
                    {
                        StepMessage = "Setting ISI = " + m_MeasValue.ToFormattedNumberString();
                    }
                    
                }
                else
                {
                    // ISI trace mode finishes in its first step: the single reading is saved as
                    // the IsiTrace table and handed to each eye opening procedure in UI.
                    AddEntry(TableName, "Measured ISI", new VFValue(meas, UnitType.Time));
                    AddResult(TableName, true);
                    Result.Value = ProcedureResultType.Passed;
                    Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.IsiTrace, m_JitterCalTable, Offline);
                    Station.SaveCalibrationTable(m_JitterCalTable[0], Offline, m_CalDir.Value);

                    foreach (VFProcedure procedure in m_Product.Procedures)
                    {
                        if (procedure.Name.StartsWith("Eye Opening Calibration with Jitter"))
                        {
                            EyeOpeningCalibration thisProc = (EyeOpeningCalibration)procedure;
                            thisProc.SetISIFromCalibration(meas);
                        }
                    }
                }


            }
            else if (m_ISICalFreqSweep && m_MeasValue.Value <= m_MaxValue.Value)
            {
                // Sweep tables are not monotonic in y, so the monotony rule is cleared before
                // appending the (rate, seconds) point.
                m_JitterCalTable[0].MonotonyY = MonotonyType.None;
                m_JitterCalTable[0].Append((m_MeasValue.Value), (meas) / m_HsFrequency.Value);

                AddResult(TableName, true);
                SetX(TableName, new VFValue(m_MeasValue));
                AddY(TableName, "Measured Jitter", new VFValue(meas, UnitType.Time));

                // Once the sweep reaches or passes m_CurrentFrequency, the ISI at that rate goes
                // to the eye opening procedures: the reading itself on an exact match, otherwise a
                // value on the line through the last two points. For example, (2.0e9, 80 ps) and
                // (2.25e9, 70 ps) at 2.1e9 give 76 ps, and 76 ps × 2.1e9 = 0.1596 UI.
                if (m_MeasValue.Value >= m_CurrentFrequency && m_StoreTargetValue)
                {

                    foreach (VFProcedure procedure in m_Product.Procedures)
                    {
                        if (procedure.Name.StartsWith("Eye Opening Calibration with Jitter"))
                        {
                            EyeOpeningCalibration thisProc = (EyeOpeningCalibration)procedure;
                            if (m_MeasValue.Value == m_CurrentFrequency)
                            {
                                thisProc.SetISIFromCalibration(meas);
                            }
                            else
                            {
                                double x1;
                                double[] xVal, yVal;
                                m_JitterCalTable[0].Get(out xVal, out yVal);
                                int count = xVal.Length;
                                // Fewer than two points here means the target rate lies below the
                                // first sweep point, so no line can be drawn.
                                if (count < 2)
                                {
                                    Log(VFLogSeverityTypeE.Warning, "The data rate selected during configuration is lower than minimum data rate");
                                    Result.Value = ProcedureResultType.Failed;
                                    return true;
                                }
                                x1 = yVal[count - 1] - (yVal[(count - 1)] - yVal[(count - 2)]) / (xVal[(count - 1)] - xVal[(count - 2)]) * (xVal[(count - 1)] - m_CurrentFrequency);
                                thisProc.SetISIFromCalibration(x1 * m_CurrentFrequency);

                            }
                        }

                    }
                   m_StoreTargetValue = false;
                }
                else if (m_MeasValue.Value == m_MaxValue.Value && m_CurrentFrequency > m_MaxValue.Value)
                {
                    Log(VFLogSeverityTypeE.Warning, "The data rate selected during configuration is greater than maximum data rate");
                    Log(VFLogSeverityTypeE.Warning, "Variable ISI Value set in Eye Opening Calibration is wrong. Please re-run this calibration by selecting a lower data rate or increase 'Max data rate'");
                    Result.Value = ProcedureResultType.Failed;
                    return true;
                }

                // After stepping past the maximum the sweep finishes, and it needs more than one
                // stored point to pass.
                m_MeasValue.Value = m_MeasValue.Value + m_StepSize.Value;

                if (m_MeasValue.Value <= m_MaxValue.Value)
                {
                    FireNextStepRequest();
                    StepMessage = "Setting Data Rate = " + m_MeasValue.ToFormattedNumberString();
                }
                else
                {
                    if (m_JitterCalTable[0].Count <= 1)
                    {
                        Result.Value = ProcedureResultType.Failed;
                        Log(VFLogSeverityTypeE.Warning, "Not enough test points. Please check the step size.");
                        return true;
                    }
                    Result.Value = ProcedureResultType.Passed;
                    m_JitterCalTable[0].AddParameter("ISIPercentage", m_VariableISIPercentage.Value.ToString());
                    Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.VariableIsiFreqSweep, m_JitterCalTable, Offline);
                    Station.SaveCalibrationTable(m_JitterCalTable[0], Offline, m_CalDir.Value);
                }
            }

            else
            {

                // Final branch for SJ and variable ISI, reached when the set point hits the
                // maximum or a reading exceeds m_MaxISIJitter. Monotony is checked under the
                // current MonotonyY setting, before that setting is forced to Increasing below.
                if (!m_JitterCalTable[0].CheckMonotony())
                {
                    Result.Value = ProcedureResultType.Failed;
                    Log(VFLogSeverityTypeE.Warning, "Array is not monotonic. Please check measurement data.");
                    return true;
                }

                if (m_JitterCalTable[0].Count < 1)
                {
                    Result.Value = ProcedureResultType.Failed;
                    Log(VFLogSeverityTypeE.Warning, "Please make sure Data0 is connected differentially. If connected differentially, please check measurement data.");
                    return true;
                }

                //==============================================================
                // Calibration was successful. Store calibration tables
                //==============================================================
                Result.Value = ProcedureResultType.Passed;

                // Increasing y is the rule saved with these tables; CopyToInitialCalTable and the
                // timestamp are applied before the table is handed to the station.
                m_JitterCalTable[0].MonotonyY = MonotonyType.Increasing;

                m_JitterCalTable[0].CopyToInitialCalTable();
                m_JitterCalTable[0].TimeStamp = DateTime.Now;

                // SJ tables record the jitter frequency; ISI tables record the percentage that
                // Step interpolated for the target.
                if (!m_calibrateVariableISIorTrace && !m_ISICalFreqSweep)
                {
                    m_JitterCalTable[0].AddParameter("Frequency", m_JitterFrequency.Value.ToString());
                }
                else
                {
                    m_JitterCalTable[0].AddParameter("ISIPercentage", m_VariableISIPercentage.Value.ToString());
                }
                if(m_calibrateVariableISIorTrace)
                {
                    Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.VariableIsi, m_JitterCalTable, Offline);
                }
                else
                {
                    Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.SJSingle, m_JitterCalTable, Offline);
                }
                Station.SaveCalibrationTable(m_JitterCalTable[0], Offline, m_CalDir.Value);

                // After a variable ISI calibration a modal info dialog is shown, built with a
                // fresh AutoResetEvent.
                if (m_calibrateVariableISIorTrace && Station.UseVariableIsiChannel)
                {
                    AutoResetEvent are = new AutoResetEvent(false);
                    VFSynchronizedUserActionForm form = new VFSynchronizedUserActionForm(are);
                    form.SetText("Eye Opening Calibration missing or invalid");
                    form.SetTitle("Info");
                    form.SetButtonText("OK");
                    form.ShowDialog();
                }
            }
            return true;
        }

        /// <summary>
        /// Looks up the ISI skew for the mode and applies it to Data0, which is hard-coded here. SJ
        /// mode does no lookup but still calls ApplySkewCalibration. Returns false when a required
        /// table is missing, which stops Init.
        /// </summary>
        protected bool AdjustSkewAndCheckReqCalibrations()
        {
            double skew; // skew matches to the selected ISI via the calibration table;

            string channelName = "Data0";

            if (m_calibrateVariableISIorTrace)
            {
                // ISI trace mode uses a single-value skew table, and an empty one counts as
                // missing.
                if (!Station.UseVariableIsiChannel)
                {
                    VFCalTable0dim[] isiCal =
                        (VFCalTable0dim[])m_MipiPatternGenerator.GetCalibrationTable(channelName, MipiCalibrationTypeE.IsiTraceSkew);
                    if (isiCal[0].Count == 0)
                    {
                        Log(VFLogSeverityTypeE.Warning, "Missing ISI trace skew calibration.");
                        return false;
                    }
                    isiCal[0].Get(0, out skew);
                }
                else
                {
                    VFCalTable1dim[] isiCal = (VFCalTable1dim[])m_MipiPatternGenerator.GetCalibrationTable(channelName, MipiCalibrationTypeE.VariableIsiSkew);
                    // Variable ISI needs more than two skew points. The lookup truncates the set
                    // point to an int, so 46.9 percent is looked up at 46.
                    if (isiCal[0].Count <= 2)
                    {
                        Log(VFLogSeverityTypeE.Warning, "Missing Variable ISI skew calibration.");
                        return false;
                    }
                    isiCal[0].GetInitialY((int)m_MeasValue.Value, out skew);
                }
                m_MipiPatternGenerator.SetIsiChannelAndSkew(skew, channelName);
            }

            else if(m_ISICalFreqSweep)
            {
                // The sweep first requires the variable ISI table. That table counts as missing
                // only when it has at most two points and its first point is (0, 0); the skew is
                // then read at the untruncated percentage.
                double ISIVal, freq;
                VFCalTable1dim[] isiCal = (VFCalTable1dim[])m_MipiPatternGenerator.GetCalibrationTable(channelName, MipiCalibrationTypeE.VariableIsi);
                isiCal[0].Get(0, out ISIVal,out freq);
                if (isiCal != null && isiCal[0].Count <= 2 && ISIVal == 0.0 && freq == 0.0)
                {
                    Log(VFLogSeverityTypeE.Warning, "Missing Variable ISI Target ISI Ref Channel calibration.");
                    return false;
                }
                isiCal = (VFCalTable1dim[])m_MipiPatternGenerator.GetCalibrationTable(channelName, MipiCalibrationTypeE.VariableIsiSkew);
                isiCal[0].GetInitialY(m_VariableISIPercentage.Value, out skew);
                m_MipiPatternGenerator.SetIsiChannelAndSkew(skew, channelName);
            }
            m_MipiPatternGenerator.ApplySkewCalibration();         
            return true;
        }

        /// <summary>
        /// Returns jitter in UI with intrinsic ISI removed, or NaN if the scope gives no valid
        /// total jitter.
        /// </summary>
        protected double MeasureJitter()
        {
            double nettoJitter;

            // A real measurement needs a connected DSO and online mode; otherwise a value is
            // computed from the set point.
            if (m_Dso.Connected && !Offline)
            {
                int timeout = 60;

                VFSeparatedJitterData jitterData = new VFSeparatedJitterData();

                int cnt = 0;

                // Up to four measurements. Result_Questionable doubles the timeout (60, 120, 240,
                // 480), the four listed codes stop at once, other codes retry with the same
                // timeout, and a valid total jitter or Abort ends the loop.
                do
                {
                    m_Ezjit.MeasureSeparatedJitterT(m_Transitions.Value, timeout);
                    m_Ezjit.GetSeparatedJitterData(out jitterData);

                    if (Abort || !Double.IsNaN(jitterData.TotalJitter))
                        break;

                    if (jitterData.ErrorCode == VFSeparatedJitterErrorCodeE.Result_Questionable)
                    {
                        timeout *= 2;
                    }
                    else if (jitterData.ErrorCode == VFSeparatedJitterErrorCodeE.Measure_Canceled)
                    {
                        break;
                    }
                    else if (jitterData.ErrorCode == VFSeparatedJitterErrorCodeE.FewerTransitionsThanExpected)
                    {
                        break;
                    }
                    else if (jitterData.ErrorCode == VFSeparatedJitterErrorCodeE.No_Current_Mode)
                    {
                        break;
                    }
                    else if (jitterData.ErrorCode == VFSeparatedJitterErrorCodeE.Too_Few_Points)
                    {
                        break;
                    }

                    if (cnt > 2)
                    {
                        break;
                    }

                    cnt++;

                } while (double.IsNaN(jitterData.TotalJitter));

                // When all attempts leave TotalJitter as NaN, the error code is logged as critical
                // and NaN is returned.
                if (Double.IsNaN(jitterData.TotalJitter))
                {
                    Log(VFLogSeverityTypeE.Critical, "Jitter cannot be measured. " + jitterData.ErrorCode);
                    nettoJitter = Double.NaN;
                }
                else
                {
                    nettoJitter = jitterData.TotalJitter;
                    // Intrinsic ISI measured in Init is subtracted so that only added jitter
                    // remains; it is 0 during Init's own measurement. As in the histogram path
                    // it is held in UI and converted to seconds before being subtracted.
                    nettoJitter -= m_IntrinsicIsiData0 / m_HsFrequency.Value; //remove ISI, which is measured at the beginning of this class
                    // For example, 100 ps total at 2.5e9 with 0.05 UI intrinsic gives 100 ps − 20
                    // ps = 80 ps, and 80 ps × 2.5e9 = 0.2 UI.
                    nettoJitter *= m_HsFrequency.Value;
                }
            }
            else
            {
                // The computed values follow the set point: SJ 0.2 gives 0.215, ISI 50 percent
                // gives 0.56445, and a sweep rate of 2e9 gives 0.13445.
                if (!m_calibrateVariableISIorTrace && !m_ISICalFreqSweep)
                {
                    nettoJitter = (m_MeasValue.Value * 1) + 0.015;
                }
                else if (!m_ISICalFreqSweep)
                {
                    nettoJitter = m_MeasValue.Value / 100 + 0.06445;
                }
                else
                {
                    nettoJitter = m_MeasValue.Value / 10000000000 - 0.06555;
                }
            }

            return nettoJitter;
        }


        /// <summary>
        /// CleanUp() is called after the sequence has finished (regardless of success)
        /// </summary>
        /// <param name="sequenceComplete">'True' if the sequence finished successfully, 'False' if the user aborted it.</param>
        /// <returns>'True' if it was successful, 'False' if not.</returns>
        protected override bool CleanUp(bool sequenceComplete)
        {
            // The tested channel's outputs are switched back on by its output code; any channel
            // whose name starts with "Clock" maps to the clock code.
            if (TestedChannel.Value.ToString().StartsWith("Clock"))
            {
                m_MipiPatternGenerator.SetOutputs("cd", true);
            }
            else if (TestedChannel.Value == MipiChannelE.Data0)
            {
                m_MipiPatternGenerator.SetOutputs("d0d", true);
            }
            else if (TestedChannel.Value == MipiChannelE.Data1)
            {
                m_MipiPatternGenerator.SetOutputs("d1d", true);
            }
            else if (TestedChannel.Value == MipiChannelE.Data2)
            {
                m_MipiPatternGenerator.SetOutputs("d2d", true);
            }
            else if (TestedChannel.Value == MipiChannelE.Data3)
            {
                m_MipiPatternGenerator.SetOutputs("d3d", true);
            }
            else if (TestedChannel.Value == MipiChannelE.Data4)
            {
                m_MipiPatternGenerator.SetOutputs("d4d", true);
            }
            else if (TestedChannel.Value == MipiChannelE.Data5)
            {
                m_MipiPatternGenerator.SetOutputs("d5d", true);
            }
            else if (TestedChannel.Value == MipiChannelE.Data6)
            {
                m_MipiPatternGenerator.SetOutputs("d6d", true);
            }
            else if (TestedChannel.Value == MipiChannelE.Data7)
            {
                m_MipiPatternGenerator.SetOutputs("d7d", true);
            }

            // All jitter sources are then zeroed: SJ on both paths, ISI channel skew, the
            // delay-based SJ (except in one configuration below 2.27e9), and variable ISI, before
            // base.CleanUp.
            SetDataJitter(0, 1e6);
            SetClockJitter(0, 1e6);

            m_MipiPatternGenerator.SetIsiChannelAndSkew(0, null);

        if (ParBertConfiguration != MipiParBERTConfigE.M8195A || m_MipiPatternGenerator.MipiTiming.HsFrequency >= 2.27e9)
        {
            m_MipiPatternGenerator.SetSJThroughDelay(false, 100, 0.0, 1e7, 0.0);
        }

            m_MipiPatternGenerator.SetVariableISI(0);

            return base.CleanUp(sequenceComplete);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the axes per mode. Variable ISI plots ratio from 0 to the maximum, the sweep plots
        /// data rate from 1.5e9, SJ plots amplitude, and ISI trace only adds a Measured ISI column.
        /// A failure of InitTableData is logged and returned.
        /// </summary>
        private bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable(TableName);

            m_GraphTable.Caption = TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            if (m_calibrateVariableISIorTrace && Station.UseVariableIsiChannel)
            {                
                m_GraphTable.SubTitle = "Calibrates the ISI Amplitude";
                m_GraphTable.DefineXAxis("Set ISI", new VFValue(0.0, UnitType.Ratio), m_MaxValue, 0, ScaleType.Linear);              
                m_GraphTable.DefineY1Axis("Measured Jitter", new VFValue(0.0, UnitType.Time), new VFValue(0.6, UnitType.Time), -3, ScaleType.Linear);
                m_GraphTable.AddXColumn("Set ISI", 0, 8);
                m_GraphTable.AddY1Plot("Measured Jitter", 3, 8, false);
            }
            else if (m_ISICalFreqSweep)
            {
                m_GraphTable.SubTitle = "To get target ISI at different data rates";
                m_GraphTable.DefineXAxis("Set Data Rate", new VFValue(1.5e9, UnitType.Frequency), m_MaxValue, 9, ScaleType.Linear);
                m_GraphTable.DefineY1Axis("Measured Jitter", new VFValue(0.0, UnitType.Time), new VFValue(0.6, UnitType.Time), -3, ScaleType.Linear);
                m_GraphTable.AddXColumn("Set Data Rate", 2, 2);
                m_GraphTable.AddY1Plot("Measured Jitter", 3, 8, false);
            }
            else if (!m_calibrateVariableISIorTrace)
            {
                m_GraphTable.SubTitle = "Calibrates the SJ Amplitude";
                m_GraphTable.DefineXAxis("Set Jitter", new VFValue(0.0, UnitType.Time), m_MaxValue, -3, ScaleType.Linear);
                // The y range ends 0.3 UI above the largest set amplitude, minus 1e-11; with the
                // default 0.75 it ends at 1.04999999999.
                m_GraphTable.DefineY1Axis("Measured Jitter", new VFValue(0.0, UnitType.Time), new VFValue(m_MaxValue.Value + 0.300 - 1E-11, UnitType.Time), -3, ScaleType.Linear);
                m_GraphTable.AddXColumn("Set Jitter", 0, 8);
                m_GraphTable.AddY1Plot("Measured Jitter", 0, 8, false);
            }
            else
            {
                m_GraphTable.SubTitle = "Calibrates the ISI Amplitude of ISI trace";
                m_GraphTable.AddFurtherColumn("Measured ISI", UnitType.Time, -3, 1, 8,false);
            }

            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;
            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Warning, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }

            AttachViewer(false);

            return true;
        }

		/// <summary>
		/// Clamps m_MaxValue, setting both its value and its default. Above the generator's
		/// delay-jitter limit at the HS frequency it becomes that limit; otherwise, above 0.3 it
		/// becomes 0.3. For example, limit 0.25 and entry 0.28 give 0.25, while limit 0.5 and entry
		/// 0.4 give 0.3.
		/// </summary>
		internal void MaxJitterChanged(Object sender, EventArgs e)
		{
			if ((m_MaxValue.Value > 0.300) || (m_MaxValue.Value > m_MipiPatternGenerator.GetMaxDelayJitter(m_HsFrequency.Value)))
			{
				if (m_MaxValue.Value > m_MipiPatternGenerator.GetMaxDelayJitter(m_HsFrequency.Value))
				{
					Log(VFLogSeverityTypeE.Critical, "Entered value is greater than maximum posible value");
					m_MaxValue.SetValueAndDefault(m_MipiPatternGenerator.GetMaxDelayJitter(m_HsFrequency.Value));
					return;
				}
				Log(VFLogSeverityTypeE.Critical, "300 mUI is the maximum value which should be used for calibration");
				m_MaxValue.SetValueAndDefault(0.300);
			}
		}

        /// <summary>
        /// Measures jitter from one acquisition with vertical histograms of a ±1 mV band around
        /// channel 2's offset: it finds crossings on both sides of the centre, recentres the eye,
        /// then takes the peak-to-peak width of each crossing half. It returns UI, 0 when no eye is
        /// found, or double.MinValue on abort or failure.
        /// </summary>
        private double HistogramMeasurements(double vCenter)
        {
            double nettoJitter = 0.0;
            double deltaBackup = 0.0;
			// The vCenter argument is overwritten, so callers' values have no effect.
			vCenter = this.m_Dso.GetOffset(ScopeSourceE.CHANnel2);
            if (!Offline)
            {
                // Wait times: 5 s after clearing, then 1 s (Is90kScope) or 12 s after the single
                // acquisition. Is90kScope scopes also poll processing every 2 s and return
                // double.MinValue on Abort.
                m_Dso.StopAcquiring();
                m_Dso.ClearDisplay();
                Thread.Sleep(5000);
                m_Dso.SingleAcquisition();

                if (m_Dso.Is90kScope)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    Thread.Sleep(12000);
                }
                
                if (m_Dso.Is90kScope)
                {
                    m_Dso.GetProcessingComplete();
                    do
                    {
                        Thread.Sleep(2000);
						if (Abort) return double.MinValue;
                    } while (!m_Dso.GetProcessingComplete());
                }
                
                try
                {
                    m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
                    m_Dso.SetHistogramSource(HistogramSourceE.FUNCtion, 2);
                    m_Dso.SetHistogramVerticalLimits(vCenter + 1E-3, vCenter - 1E-3);
                    m_Dso.SetHistogramDisplay(true);

                    // Search steps are one fifth of a division. The right window [scale/5, t]
                    // first ends at 2·scale/5 and widens while the reported minimum stays above
                    // 1e9, up to five divisions; the left search mirrors this in negative time.
                    double t_Hist_min = m_Dso.GetTimeBaseScale() / 5;
                    double t_Hist_max = - m_Dso.GetTimeBaseScale() / 5;

                    double histMin;
                    do
                    {
                        t_Hist_min = t_Hist_min + m_Dso.GetTimeBaseScale() / 5;
                        m_Dso.SetHistogramHorizontalLimits(m_Dso.GetTimeBaseScale() / 5, t_Hist_min);
                        histMin = m_Dso.GetHistogramMin();
                    } while ((histMin > 1e9) && (t_Hist_min <= m_Dso.GetTimeBaseScale() * 5));

                    double histMax;
                    do
                    {
                        t_Hist_max = t_Hist_max - m_Dso.GetTimeBaseScale() / 5;
                        m_Dso.SetHistogramHorizontalLimits(-m_Dso.GetTimeBaseScale() / 5, t_Hist_max);
                        histMax = m_Dso.GetHistogramMin();
                    } while ((histMax > 1e9) && (t_Hist_max >= -m_Dso.GetTimeBaseScale() * 5));

                    // The eye is recentred only when both crossings were found inside ±5
                    // divisions; otherwise the method requests abort and returns 0.
                    if ((t_Hist_min < (m_Dso.GetTimeBaseScale() * 5)) && (t_Hist_max > (-m_Dso.GetTimeBaseScale() * 5)))
                    {
                        // When both crossings appear at the first step, the new position is half a
                        // UI plus the left edge. Otherwise it is half the distance from the nearer
                        // crossing to the half-UI point. For example, at scale 80 ps and 2.5e9
                        // with the right crossing at 48 ps and the left at −96 ps, the right is
                        // nearer, giving (48 − 200)/2 = −76 ps.
                        if (Math.Abs(t_Hist_max) == (2.0 * (m_Dso.GetTimeBaseScale() / 5)) && t_Hist_min == (2.0 * (m_Dso.GetTimeBaseScale() / 5)))
                        {
                            deltaBackup = (0.5 / m_HsFrequency.Value) + t_Hist_max;
                        }
                        else if (t_Hist_min < Math.Abs(t_Hist_max))
                        {
                            deltaBackup = ((t_Hist_min - 0.5 / m_HsFrequency.Value) / 2.0);
                        }
                        else
                        {
                            deltaBackup = ((0.5 / m_HsFrequency.Value) + t_Hist_max) / 2.0;
                        }
						// Revision major 5 or later on an Is90kScope scope moves the mask eye;
						// other scopes move the timebase.
						if (m_Dso.InstrumentRevisionObject.Major >= 5 && m_Dso.Is90kScope)
						{
							m_Dso.SetMaskEyeHorizontalPosition(deltaBackup);
						}
						else
						{
							m_Dso.SetTimeBasePosition(deltaBackup);
						}
                    }
                    else
                    {
                        Log(VFLogSeverityTypeE.Warning, "Eye diagram formation is incorrect");
                        FireAbortRequest();
                        return nettoJitter;
                    }

                    // The measurement window spans ±4.8 divisions around the new position.
                    double histX_min = deltaBackup - 4.8 * m_Dso.GetTimeBaseScale();
                    double histX_max = deltaBackup + 4.8 * m_Dso.GetTimeBaseScale();

                    m_Dso.SetHistogramSource(HistogramSourceE.FUNCtion, 2);
                    m_Dso.SetHistogramHorizontalLimits(histX_min, histX_max);
                    m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
                    m_Dso.SetHistogramVerticalLimits(vCenter + 1E-3, vCenter - 1E-3);

                    //Waiting for correct histogram. Max. waiting time 20s
                    double hist_edge_min, hist_edge_max;
                    // Both edge readings must drop below 10. After 11 reads 2 s apart the loop
                    // throws, and the catch below logs a warning, requests abort and returns
                    // double.MinValue.
                    int count = 0;
                    while (true)
                    {
                        Thread.Sleep(2000);

                        hist_edge_min = m_Dso.GetHistogramMin();
                        hist_edge_max = m_Dso.GetHistogramMax();
                        if ((hist_edge_min < 10.0) && (hist_edge_max < 10.0))
                            break;

                        if (count >= 10)
                        {
                            throw new Exception("Couldn't find data transition.");
                        }
                        count++;
                    }

                    // The window is split at the midpoint of the two edges; the larger
                    // peak-to-peak width of the two halves, minus intrinsic ISI, is converted to
                    // UI.
                    double middle = (hist_edge_min + hist_edge_max) / 2.0;

                    m_Dso.SetHistogramHorizontalLimits(histX_min, middle);
                    double netto_pp_left = m_Dso.GetHistogramWidthPP();
                    Thread.Sleep(1000);
                    m_Dso.SetHistogramHorizontalLimits(middle, histX_max);
                    Thread.Sleep(1000);
                    double netto_pp_right = m_Dso.GetHistogramWidthPP();

                    nettoJitter = Math.Max(netto_pp_left, netto_pp_right);
                    nettoJitter -= m_IntrinsicIsiData0 / m_HsFrequency.Value;
                    nettoJitter *= m_HsFrequency.Value;
                }
                catch (Exception ex)
                {
                    Log(VFLogSeverityTypeE.Warning, ex.Message);
                    FireAbortRequest();
                    return Double.MinValue;
                }
            }
            else
            {
                // The offline values use the same formulas as MeasureJitter.
                if (!m_calibrateVariableISIorTrace && !m_ISICalFreqSweep)
                {
                    nettoJitter = (m_MeasValue.Value * 1) + 0.015;
                }
                else if (!m_ISICalFreqSweep)
                {
                    nettoJitter = m_MeasValue.Value / 100 + 0.06445;
                }
                else
                {
                    nettoJitter = m_MeasValue.Value / 10000000000 - 0.06555;
                }
            }
            return nettoJitter;
        }

        protected void AddTestProperties()
        {
            // The calculation method is always editable; the other properties registered depend on
            // the mode.
            Properties.Add(m_JitterCalculationMethod);
            m_JitterCalculationMethod.Visibility = VFVisibilityE.Editable;
            if (m_calibrateVariableISIorTrace && Station.UseVariableIsiChannel)
            {
                // Variable ISI sweeps 0 to 100 percent in steps of 10; the point at 100 finalises
                // without being appended. New objects replace the fields before registration, so
                // Properties holds these ratio-typed ones.
                m_MinValue = new VFValue("Min ISI Value", 0.0, UnitType.Ratio);
                m_MaxValue = new VFValue("Max ISI Value", 100.0, UnitType.Ratio);
                m_StepSize = new VFValue("Step Size", 10, UnitType.Ratio);
                m_MeasValue = new VFValue("Set Value", 0, UnitType.Ratio);

                Properties.Add(m_MaxISIJitter);
                Properties.Add(m_TargetIsi);
                Properties.Add(m_CalDataRate);
                m_TargetIsi.Visibility = VFVisibilityE.NotVisible;
                m_CalDataRate.Visibility = VFVisibilityE.NotVisible;
            }
            else if(m_ISICalFreqSweep)
            {
                // The sweep covers 1.5e9 to 2.5e9 in 0.25e9 steps, five rates with the maximum
                // included. Percentage and target come from the station's variable ISI table, and
                // a missing table or parameter keeps the current values as defaults.
                m_MinValue = new VFValue("Min data rate", 1.5e9, UnitType.Frequency);
                m_MaxValue = new VFValue("Max data rate", 2.5e9, UnitType.Frequency);
                m_StepSize = new VFValue("Step Size", 0.25e9, UnitType.Frequency);
                m_MeasValue = new VFValue("Set Value", 1.5e9, UnitType.Frequency);
                Properties.Add(m_TargetIsi);
                Properties.Add(m_VariableISIPercentage);
                m_TargetIsi.Visibility = VFVisibilityE.NotVisible;
                m_VariableISIPercentage.Visibility = VFVisibilityE.NotVisible;
                VFCalTable1dim[] isiCal = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.VariableIsi);
                try
                {
                    m_VariableISIPercentage.SetValueAndDefault(Convert.ToDouble(isiCal[0].GetParameter("ISIPercentage").Value));
                    m_TargetIsi.SetValueAndDefault(Convert.ToDouble(isiCal[0].GetParameter("TargetISI").Value));
                }
                catch
                {
                    m_VariableISIPercentage.SetValueAndDefault(m_VariableISIPercentage.Value);
                    m_TargetIsi.SetValueAndDefault(m_TargetIsi.Value);
                }
                
            }
            // Min, max and step are shown for SJ and variable ISI only; ISI trace mode takes one
            // reading.
            if (!m_calibrateVariableISIorTrace || Station.UseVariableIsiChannel)
            {
                Properties.Add(m_MinValue);
                Properties.Add(m_MaxValue);
                Properties.Add(m_StepSize);
            }

			if (!m_calibrateVariableISIorTrace && !m_ISICalFreqSweep)
			{
				Properties.Add(m_JitterFrequency);

				// Attenuation defaults to 6 dB when no switch is available and the configuration
				// differs or the HS rate is above 2.27e9.
				if ((ParBertConfiguration != MipiParBERTConfigE.M8195A) || (m_HsFrequency.Value > 2.27e9))
				{
					if (!Station.SwitchAvailable)
					{
						m_AttenuationFactor.SetValueAndDefault(6.0);
					}
				}
			}



			Properties.Add(m_JitterSeqFile);

			m_ShowRealTimeEye.Description = "Switch between realtime eye and single waveform. Real Time Eye view will increase the measurement time.";
			Properties.Add(m_ShowRealTimeEye);
			// The method is read once at creation, so with the default Histogram method the
			// real-time eye defaults to on and editable.
			if (m_JitterCalculationMethod.Value == JitterCalculationMethod.Histogram)
			{
				m_ShowRealTimeEye.SetValueAndDefault(true);
				m_ShowRealTimeEye.Visibility = VFVisibilityE.Editable;
			}

			m_SetupFile.Visibility = VFVisibilityE.Editable;
			Properties.Add(m_SetupFile, "The PPI BER Reader will search for a file named like this with the extension Setup.ala in the directory you have specified!");

			Properties.Add(m_DsoChannel);
			m_DsoChannel.Visibility = VFVisibilityE.NotVisible;

		}

        /// <summary>
        /// Called on another instance by a variable ISI run; setting the defaults as well as the
        /// values keeps the pushed results as the sweep's defaults.
        /// </summary>
        protected void SetParametersFromCalibration(double targetPercentage, double targetIsi)
        {
            m_VariableISIPercentage.SetValueAndDefault(targetPercentage);
            m_TargetIsi.SetValueAndDefault(targetIsi);
        }

        /// <summary>
        /// Restores history: the calibration directory, the D-PHY data rates, the station's stored
        /// table for the mode, and the procedure State derived from that table.
        /// </summary>
        protected void CheckPreviousRunState()
        {
            if (!m_calibrateVariableISIorTrace && !m_ISICalFreqSweep)
            {
                // For example, HS 2.5e9 and LP 10e6 give "HS2500$LP10000".
                m_CalDir.Value = "HS" + (int)(m_HsFrequency.Value / 1e6) + "$" + "LP" + Product.LpFrequency.Value / 1000.0;
            }
            else
            {
                m_CalDir.Value = "";
            }
            m_DPhyEditor.SetHsDataRate(m_HsFrequency.Value);
            m_DPhyEditor.SetLpDataRate(Product.LpFrequency.Value);

            m_JitterCalTable = new VFCalTable1dim[1];

            string switchexist = "";
            if (Station.SwitchAvailable)
            {
                switchexist = "Switch";
            }

            if (m_calibrateVariableISIorTrace)
            {
                if (Station.UseVariableIsiChannel)
                {
                    m_JitterCalTable[0] = new VFCalTable1dim("VariableISICalibration" + switchexist);
                    // m_JitterCalTable ends up as the station's array for the mode's calibration
                    // type.
                    m_JitterCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.VariableIsi);
                }
                else
                {
                    m_JitterCalTable[0] = new VFCalTable1dim("ISITraceCalibration" + switchexist);
                    m_JitterCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.IsiTrace);
                }
            }
            else if(m_ISICalFreqSweep)
            {
                m_JitterCalTable[0] = new VFCalTable1dim("VariableISIFreqSweepCalibration" + switchexist);
                m_JitterCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.VariableIsiFreqSweep);
            }
            else
            {
                m_JitterCalTable[0] = new VFCalTable1dim("SJCalibrationSingle" + switchexist);
                m_JitterCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.SJSingle);
            }

            // A stored table with more than two points counts as a previous run: its timestamp is
            // appended to Name, and its monotony (none for the sweep, increasing otherwise)
            // decides passed history (online or offline) or failed history. Anything else leaves
            // the procedure as NotRun.
            if (m_JitterCalTable[0] != null && m_JitterCalTable[0].Count > 2)
            {
                m_LastCalibrationDate.Value = m_JitterCalTable[0].TimeStamp;
                Name = Name + "; " + m_LastCalibrationDate.ToString();
                if (m_ISICalFreqSweep)
                {
                    m_JitterCalTable[0].MonotonyY = MonotonyType.None;
                }
                else
                {
                    m_JitterCalTable[0].MonotonyY = MonotonyType.Increasing;
                }
                if (m_JitterCalTable[0].CheckMonotony())
                {
                    if (m_JitterCalTable[0].IsOffline())
                    {
                        State = SequenceTargetStateE.PassedOfflineHistory;
                        return;
                    }

                    State = SequenceTargetStateE.PassedHistory;
                    return;
                }

                State = SequenceTargetStateE.FailedHistory;
                return;
            }
            State = SequenceTargetStateE.NotRun;
            return;
        }
        #endregion
    }
}
