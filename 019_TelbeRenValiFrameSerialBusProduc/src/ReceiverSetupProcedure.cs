/*
 * Configures a C-PHY pattern generator and BER reader in one of three modes fixed at construction:
 * StartStop, Full or Repeated. OnCreate exposes a different parameter set per mode, and Init
 * applies those parameters. StartStop only stops and/or restarts the systems. Full stops them,
 * programs rise/fall, ISI, DCD, HS timing and patterns, loads the sequence through InitHardware
 * and SetSequenceAndTimings, applies levels and restarts. Repeated reads the tested channel back
 * from the generator and reapplies levels only. Step then judges the BER against the limit, and
 * the public accessors expose generator state through ISetupPatternGenerator.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    public class ReceiverSetupProcedure : CPhyMeasurementProcedure, ISetupPatternGenerator
    {
        #region Parameters

        /// <summary>
        /// Set once in the constructor, this mode drives every branch in OnCreate, Init and Step.
        /// </summary>
        protected SetupProcedureE m_SetupProcedureType;

        /// <summary>
        /// Assigned only in the Full branch of Init, which is also the only caller of InitHardware
        /// here, so SetSequenceAndTimings receives it only in that mode.
        /// </summary>
        protected CPhyTimings m_MipiTiming;

        protected VFString m_Sequence = new VFString("Sequence", "Hs.seq");

        protected VFBoolean m_MeasureBER = new VFBoolean("Measure BER", true);

        protected VFValue m_THsReq =
            new VFValue("T_Hs-Request", 1e-07, UnitType.Time);

        protected VFValue m_THsPrepare =
            new VFValue("T_Hs-Prepare", 5e-08, UnitType.Time);

        /// <summary>
        /// In Full mode each pattern string's character count becomes the matching timing field, so
        /// "3333333" gives T_3PreBegin = 7.
        /// </summary>
        protected VFString m_THsPreamblePatt = new VFString("T_Hs-Preamble Pattern", "3333333");

        /// <summary>
        /// Unlike the other patterns, this one is passed to the generator without a length-derived
        /// timing value; its default is empty.
        /// </summary>
        protected VFString m_THsProgSeqPath = new VFString("T_Hs-Prog-Seq Pattern", "");

        protected VFString m_THsPreEndPatt = new VFString("T_Hs-Pre-End Pattern", "3333333");

        protected VFString m_THsSyncPatt = new VFString("T_Hs-Sync Pattern", "3444443");

        protected VFString m_THsPostPatt = new VFString("T_Hs-Post Pattern", "4444444");

        protected VFValue m_THsExit =
            new VFValue("T_Hs-Exit", 2e-07, UnitType.Time);

        /// <summary>
        /// Written only in the Repeated branch of Init and never added to Properties, so the user
        /// cannot edit it.
        /// </summary>
        protected VFEnum<CPhyChannelE> m_ConfigLane = new VFEnum<CPhyChannelE>("Setup lane", CPhyChannelE.NONE);

        protected VFValue m_Trtf =
            new VFValue("Strong to Weak Rise/Fall Time", 0.115E-9, 0, 1, UnitType.Time);

        protected VFBoolean m_ISIEnabled = new VFBoolean("Use ISI", false);

        protected VFString m_SParameter6 = new VFString("6 Port S-Parameter File", "SParam.s6p");

        protected VFValue m_ISIFactor = new VFValue("ISI Scaling Factor", 1, 0, 10, UnitType.NoUnit);

        protected VFValue m_DCD = new VFValue("DCD", 0, UnitType.NoUnit);

        protected VFValue m_LPH = new VFValue("LP High Level", 0.8, UnitType.Voltage);

        protected VFValue m_LPL = new VFValue("LP Low Level", 0, UnitType.Voltage);

        protected VFValue m_LPTR = new VFValue("LP Term. Resistor", 1000000, UnitType.Resistance);
        protected VFValue m_LPTV = new VFValue("LP Term Voltage", 0, UnitType.Voltage);

        protected VFValue m_HSH = new VFValue("HS High Level", 0.3, UnitType.Voltage);

        protected VFValue m_HSM = new VFValue("HS Mid Level", 0.2, UnitType.Voltage);

        protected VFValue m_HSL = new VFValue("HS Low Level", 0.1, UnitType.Voltage);

        protected VFValue m_HSTR = new VFValue("HS Term. Resistor", 50, UnitType.Resistance);

        protected VFValue m_HSTV = new VFValue("HS Term. Voltage", 0.2, UnitType.Voltage);

        protected VFBoolean m_StopParBERT = new VFBoolean("Stop ParBERT", true);

        protected VFBoolean m_StartParBERT = new VFBoolean("Start ParBERT", true);

        #endregion

        /// <summary>
        /// The base receives CPhyChannelE.NONE regardless of the channel argument. Description is
        /// set only for Full and Repeated; StartStop keeps whatever the base provides.
        /// </summary>
        public ReceiverSetupProcedure(int procedureID, SetupProcedureE type, CPhyChannelE testedChannel) : base(
            procedureID, CPhyChannelE.NONE, "none")
        {
            m_SetupProcedureType = type;
            Name = "Setup Procedure " + m_SetupProcedureType;

            switch (m_SetupProcedureType)
            {
                case SetupProcedureE.Full:
                    Description =
                        "This procedure allows to configure the most common PartBERT parameters.";
                    break;

                case SetupProcedureE.Repeated:
                    Description =
                        "This procedure allows to configure the PartBERT parameters that do not requiere a full restart.";
                    break;
            }
        }

        /// <summary>
        /// Returns false before adding any parameter if the base fails. The visible parameter set
        /// depends on the mode, and StartStop exits early.
        /// </summary>
        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }

            // Set visibility for base parameter
            m_Steps.Visibility = VFVisibilityE.Editable;

            // StartStop shows only the stop/start flags plus three editable base parameters; BER
            // measurement and level settings are not offered.
            if (m_SetupProcedureType == SetupProcedureE.StartStop)
            {
                Properties.Add(m_StopParBERT);
                Properties.Add(m_StartParBERT);

                // Set visibility for base parameter
                m_HsDataRate.Visibility = VFVisibilityE.Editable;
                m_BerLimit.Visibility = VFVisibilityE.Editable;
                m_BerReaderInitMode.Visibility = VFVisibilityE.Editable;

                return true;
            }

            Properties.Add(m_MeasureBER);

            if (m_SetupProcedureType == SetupProcedureE.Full)
            {
                // The sequence file and rise/fall time defaults are seeded from the product when
                // the procedure is created, not when it runs.
                m_Sequence.SetValueAndDefault(Product.HsSequenceFile.Value);
                Properties.Add(m_Sequence);

                m_Trtf.SetValueAndDefault(Product.DefaultTiming.T_Trtf);
                Properties.Add(m_Trtf);
                Properties.Add(m_ISIEnabled);
                Properties.Add(m_SParameter6);
                Properties.Add(m_ISIFactor);
                Properties.Add(m_DCD);

                Properties.Add(m_THsReq);
                Properties.Add(m_THsPrepare);
                Properties.Add(m_THsPreamblePatt);
                Properties.Add(m_THsProgSeqPath);
                Properties.Add(m_THsPreEndPatt);
                Properties.Add(m_THsSyncPatt);
                Properties.Add(m_THsPostPatt);
                Properties.Add(m_THsExit);
            }
            else
            {
                // Set visibility for base parameter
                m_HsDataRate.Visibility = VFVisibilityE.Editable;
            }

            // Reached only in Full and Repeated modes, so both expose the LP and HS level
            // parameters.
            Properties.Add(m_LPH);
            Properties.Add(m_LPL);
            Properties.Add(m_LPTR);
            Properties.Add(m_LPTV);

            Properties.Add(m_HSH);
            Properties.Add(m_HSM);
            Properties.Add(m_HSL);
            Properties.Add(m_HSTR);
            Properties.Add(m_HSTV);

            return true;
        }

        /// <summary>
        /// Creates a fresh serial-bus result on every run, then branches on the mode. Returning
        /// false ends the run before Step.
        /// </summary>
        protected override bool Init()
        {
            // Provide procedure with the serial bus result
            Result = new VFSerialBusProcedureResult(Name);

            m_SuppressClockToDataAlignment = true;

            if (m_SetupProcedureType == SetupProcedureE.StartStop)
            {
                // The two flags are checked independently and stop comes first, so with both true
                // the systems are restarted. This branch returns before any levels are applied.
                if (m_StopParBERT.Value)
                {
                    StopSystems();
                }

                if (m_StartParBERT.Value)
                {
                    StartSystems(true);
                }

                return true;
            }

            if (m_SetupProcedureType == SetupProcedureE.Full)
            {
                // The systems are stopped before the generator is reprogrammed; InitHardware and
                // SetSequenceAndTimings stop them again.
                StopSystems();

                m_CPhyPatternGenerator.SetTRTF(true, m_Trtf.Value);

                // The S-parameter file is loaded only when ISI is enabled, but the ISI state is
                // written either way, so unticking the option turns ISI off.
                if (m_ISIEnabled.Value)
                {
                    m_CPhyPatternGenerator.SetISI(m_SParameter6.Value);
                }

                m_CPhyPatternGenerator.SetISIState(m_ISIEnabled.Value);
                m_CPhyPatternGenerator.SetISIScaling(false, m_ISIFactor.Value);
                m_CPhyPatternGenerator.SetDCD(false, m_DCD.Value);

                // setup timing
                m_MipiTiming = m_CPhyPatternGenerator.CPhyTiming;
                // The timing object taken from the generator is filled from the data-rate and T_Hs
                // parameters here, then handed to SetSequenceAndTimings via InitHardware.
                m_MipiTiming.HsFrequency = m_HsDataRate.Value;
                m_MipiTiming.LpFrequency = m_LpDataRate.Value;

                // Hs timing
                m_MipiTiming.T_Request = m_THsReq.Value;
                m_MipiTiming.T_3Prepare = m_THsPrepare.Value;

                m_CPhyPatternGenerator.HsPreamblePattern = m_THsPreamblePatt.Value;
                m_MipiTiming.T_3PreBegin = m_THsPreamblePatt.Value.Length;

                m_CPhyPatternGenerator.HsProgSecPattern = m_THsProgSeqPath.Value;

                m_CPhyPatternGenerator.HsPreEndPattern = m_THsPreEndPatt.Value;
                m_MipiTiming.T_3PreEnd = m_THsPreEndPatt.Value.Length;

                m_CPhyPatternGenerator.SyncPattern = m_THsSyncPatt.Value;
                m_MipiTiming.T_Sync = m_THsSyncPatt.Value.Length;

                m_CPhyPatternGenerator.HsPostPattern = m_THsPostPatt.Value;
                m_MipiTiming.T_3Post = m_THsPostPatt.Value.Length;

                m_MipiTiming.T_HsExit = m_THsExit.Value;

                // This check comes after the patterns are written but before any hardware load; a
                // null sequence logs Critical and fails the run.
                if (m_Sequence.Value == null)
                {
                    Log(VFLogSeverityTypeE.Critical, "Can't find sequence");
                    return false;
                }

                // InitHardware reports failure only through Abort, so the flag must be tested
                // here.
                InitHardware();
                if (Abort)
                {
                    return false;
                }
            }
            else if (m_SetupProcedureType == SetupProcedureE.Repeated)
            {
                // Repeated mode keeps the channel already configured on the generator and mirrors
                // it into both channel parameters.
                m_TestedChannel.Value = m_CPhyPatternGenerator.TestedChannel;
                m_ConfigLane.Value = m_CPhyPatternGenerator.TestedChannel;
            }

            // Init hardware
            CPhyLevels defaultLevels = m_DefaultLevels;

            defaultLevels.LPTermResistor = m_LPTR.Value;
            defaultLevels.HSTermResistor = m_HSTR.Value;

            // The same LP high and low values go to wires A, B and C.
            defaultLevels.V_LPHighA = m_LPH.Value;
            defaultLevels.V_LPLowA = m_LPL.Value;
            defaultLevels.V_LPHighB = m_LPH.Value;
            defaultLevels.V_LPLowB = m_LPL.Value;
            defaultLevels.V_LPHighC = m_LPH.Value;
            defaultLevels.V_LPLowC = m_LPL.Value;

            // The three HS levels are likewise copied unchanged to each of the A, B and C wires.
            defaultLevels.V_AHigh = m_HSH.Value;
            defaultLevels.V_AMid = m_HSM.Value;
            defaultLevels.V_ALow = m_HSL.Value;

            defaultLevels.V_BHigh = m_HSH.Value;
            defaultLevels.V_BMid = m_HSM.Value;
            defaultLevels.V_BLow = m_HSL.Value;

            defaultLevels.V_CHigh = m_HSH.Value;
            defaultLevels.V_CMid = m_HSM.Value;
            defaultLevels.V_CLow = m_HSL.Value;

            try
            {
                // Levels are applied to the "Data0" lane. Any exception is reported as an invalid
                // lane and marks the result Failed.
                SetLevels("Data0", defaultLevels);
            }
            catch (Exception)
            {
                Log(VFLogSeverityTypeE.Warning, "Invalid Lane Specified.");
                Result.Value = ProcedureResultType.Failed;
                return false;
            }

            if (m_SetupProcedureType == SetupProcedureE.Full)
            {
                // Only Full restarts the systems and reinitialises the BER reader, with the
                // selected init mode. Repeated leaves the running state as it was.
                StartSystems(true);
                Product.SelectedBerReader.Init(m_BerReaderInitMode.Value);
            }

            return true;
        }

        /// <summary>
        /// Failures here are signalled through Abort, not a return value. m_SetupSystemSuccessful
        /// is set to 1 only when no step failed.
        /// </summary>
        protected override void InitHardware()
        {
            try
            {
                // The channel count and skew calibration run once. Clearing Product.InitHWSetting
                // makes later Full runs skip them until something sets the flag again.
                if (Product.InitHWSetting)
                {
                    StopSystems();

                    m_CPhyPatternGenerator.SetChannels(Product.NumberOfChannels);

                    Log(VFLogSeverityTypeE.Info, "apply calibrations");

                    m_CPhyPatternGenerator.ApplySkewCalibration();

                    Product.InitHWSetting = false;
                }

                // Every lane gets the stored default levels here; Init then applies the user's
                // levels to Data0 after this returns.
                m_CPhyPatternGenerator.SetLevels("All", m_DefaultLevels, true);

                if (!SetSequenceAndTimings(m_Sequence.Value, m_MipiTiming))
                {
                    Log(VFLogSeverityTypeE.Critical, "InitBert failed. Sequence or timings could not be set.");
                    Abort = true;
                    return;
                }

                SetOutputs(true);

                Log(VFLogSeverityTypeE.Info, "Setup System ready");
            }
            catch (Exception e)
            {
                Log(VFLogSeverityTypeE.Critical, "InitBert failed. " + e.Message);

                Abort = true;
                return;
            }

            m_SetupSystemSuccessful = 1;
        }

        /// <summary>
        /// Stops the systems, loads the sequence file, sets the frequency, then loads
        /// frequency-dependent calibration tables before applying timings, so the tables match the
        /// new rate. It does not restart the systems; Init does that in Full mode.
        /// </summary>
        public bool SetSequenceAndTimings(string sequence, CPhyTimings mt)
        {
            StopSystems();
            try
            {
                LoadSequenceFromFile(sequence, false);
                Log(VFLogSeverityTypeE.Info, "Set Frequency");
                SetFrequency();

                m_CPhyPatternGenerator.LoadFrequencyDependentCalTables(m_CPhyPatternGenerator.CalibrationTablePath);
                m_CPhyPatternGenerator.SetTimings(mt);
                m_CPhyPatternGenerator.ApplyTimingsToInstrument();
                m_CPhyPatternGenerator.StoreSequence();
            }
            catch (Exception e)
            {
                // Any failure in the load chain shows a modal error box and returns false. The
                // caller then logs it and sets Abort.
                var errorMessageBox = new VFMessageBox(e.Message, "Setup Procedure Error", MessageBoxButtons.OK,
                    MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                errorMessageBox.ShowDialog();
                return false;
            }

            Log(VFLogSeverityTypeE.Info, "Start System");

            return true;
        }

        /// <summary>
        /// StartStop always passes. Otherwise ber stays 0 when measurement is off, which also
        /// passes.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (m_SetupProcedureType == SetupProcedureE.StartStop)
            {
                Result.Value = ProcedureResultType.Passed;
                return true;
            }

            double ber = 0;
            if (m_MeasureBER.Value)
            {
                ber = TestBer(m_BerLimit.Value, "Setup Procedure");
            }
            // With a limit of 1e-12, a measured 5e-13 passes and 3e-12 fails. A returned value of
            // exactly 2.0 is also treated as a pass.
            if (ber <= m_BerLimit.Value || ber == 2.0)
            {
                Result.Value = ProcedureResultType.Passed;
            }
            else
            {
                Result.Value = ProcedureResultType.Failed;
            }

            return true;
        }

        public int GetNumberOfChannels()
        {
            return Product.NumberOfChannels;
        }

        public void SetLevels(string channel, CPhyLevels levels)
        {
            m_CPhyPatternGenerator.SetLevels(channel, levels, true);
        }

        public CPhyLevels GetDefaultLevels()
        {
            return m_DefaultLevels;
        }

        /// <summary>
        /// Returns the generator's current timing object rather than m_MipiTiming, which is filled
        /// only in Full mode.
        /// </summary>
        public CPhyTimings GetTiming()
        {
            return m_CPhyPatternGenerator.CPhyTiming;
        }

        public SetupProcedureE GetSetupProcedureType()
        {
            return m_SetupProcedureType;
        }

        /// <summary>
        /// The requested alignment is divided by HsFrequency before being passed with the current
        /// offset, e.g. 0.5 at 2.5e9 gives 2e-10. The success value read from GetAlignment is not
        /// used.
        /// </summary>
        public bool AdjustAlignment(double alignment)
        {
            double offset, success;
            m_CPhyPatternGenerator.GetAlignment(out offset, out success);
            // Only the adjustment is guarded: exceptions there are logged as Critical and return
            // false, while one from GetAlignment propagates to the caller.
            try
            {
                return m_CPhyPatternGenerator.AdjustAlignment(
                    offset, alignment / m_CPhyPatternGenerator.CPhyTiming.HsFrequency);
            }
            catch (Exception e)
            {
                Log(VFLogSeverityTypeE.Critical, e.Message);
                return false;
            }
        }
    }
}
