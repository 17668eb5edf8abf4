/*
 * Configures the pattern generator held in m_DPhyEditor for receiver tests, in a way chosen by the
 * setup procedure type passed to the constructor. OnCreate decides which parameters the user sees
 * for that type. Init then acts on them: StartStop only stops and/or starts the generator. Full
 * builds timings, loads the sequence through InitHardware and SetSequenceAndTimings, and
 * initializes the BER reader. Full and Repeated then write the user's voltage levels to the chosen
 * lanes. Step applies the settings, can measure BER, and records pass or fail; m_MipiTiming must
 * be filled by Init before InitHardware reads it.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.UserInterface;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;

using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// Receiver setup procedure for the MIPI D-PHY product family
    /// </summary>
    public class ReceiverSetupProcedure : MipiMeasurementProcedure
    {

        #region Fields
        /// <summary>
        /// The procedure type (For a more limited procedure like Repeated or StatStop)
        /// </summary>
        protected SetupProcedureE m_SetupProcedureType;

        /*! Member implementation of \ref MipiTiming instrument timings object */
        protected MipiTimings m_MipiTiming;
        #endregion

        #region Properties

        /*! \name Test Parameters  */
        /*! @{ */

        /*! Member implementation of \ref Sequence */
        protected VFString m_Sequence = new VFString("Sequence", "Hs.seq");
        /*! Member implementation of \ref MeasureBER */
        protected VFBoolean m_MeasureBER = new VFBoolean("Measure BER", true);
        /*! Member implementation of \ref LpFrequency */
        protected VFValue m_LpFrequency = new VFValue("LP Frequency", 10e6, UnitType.Frequency);
        /*! Member implementation of \ref HsClock */
        protected VFEnum<ClockTypeE> m_HsClock = new VFEnum<ClockTypeE>("HS Clock", ClockTypeE.Frames);
        /*! Member implementation of \ref ClkPre */
        protected VFValue m_ClkPre = new VFValue("T_Clk-Pre", 13e-9, UnitType.Time);
        /*! Member implementation of \ref HsPrepare */
        protected VFValue m_HsPrepare = new VFValue("T_Hs-Prepare", 56e-9, UnitType.Time);
        /*! Member implementation of \ref HsZero */
        protected VFValue m_HsZero = new VFValue("T_Hs-Zero", 106e-9, UnitType.Time);
        /*! Member implementation of \ref HsTrail */
        protected VFValue m_HsTrail = new VFValue("T_Hs-Trail", 70e-9, UnitType.Time);
        /*! Member implementation of \ref ConfigLane */
        protected VFEnum<MipiChannelE> m_ConfigLane = new VFEnum<MipiChannelE>("Setup lane", MipiChannelE.All);
        /*! Member implementation of \ref Lane */
        protected VFEnum<MipiChannelE> m_Lane = new VFEnum<MipiChannelE>("Voltages for lane", MipiChannelE.All);
        /*! Member implementation of \ref VOH */
        protected VFValue m_VOH = new VFValue("V_OH", 1.2, UnitType.Voltage);
        /*! Member implementation of \ref VOL */
        protected VFValue m_VOL = new VFValue("V_OL", 0, UnitType.Voltage);
        /*! Member implementation of \ref VOD */
        protected VFValue m_VOD = new VFValue("V_OD", 0.2, UnitType.Voltage);
        /*! Member implementation of \ref VCMTX */
        protected VFValue m_VCMTX = new VFValue("V_CMTX", 0.2, UnitType.Voltage);
        /*! Member implementation of \ref DelayCtlState */
        protected VFBoolean m_DelayCtlState = new VFBoolean("Delay Control Input Enable", false);
        /*! Member implementation of \ref StopParBERT */
        protected VFBoolean m_StopParBERT = new VFBoolean("Stop ParBERT", true);
        /*! Member implementation of \ref StartParBERT */
        protected VFBoolean m_StartParBERT = new VFBoolean("Start ParBERT", true);

        /*! Member implementation of \ref List of invisible channels */
        protected List<MipiChannelE> m_InvisibleValues = new List<MipiChannelE>();
        #endregion

        /*! @} */
        #region Constructor

        /*!\brief This procedure sets up the channels to run a self test. Channels on the PartBERT can also be configured afterwards for receiver tests.*/
        public ReceiverSetupProcedure(int procedureID, SetupProcedureE type, MipiChannelE testedChannel)
            : base(procedureID, MipiChannelE.All, "none")
        {
            // The type is stored first because OnCreate, Init and Step all branch on it, and the
            // name shown to the user includes the enum value's name.
            m_SetupProcedureType = type;
            Name = "Setup Procedure " + m_SetupProcedureType;
            // Only Full and Repeated get a description here, so for StartStop or any other value
            // Description is not changed by this constructor.
            switch (m_SetupProcedureType)
            {
                case SetupProcedureE.Full:
                    Description = "This procedure allows to configure the most common PartBERT parameters.";
                    break;
                case SetupProcedureE.Repeated:
                    Description = "This procedure allows to configure the PartBERT parameters that do not requiere a full restart.";
                    break;
            }
        }
        #endregion

        #region Methods

        /*!\brief OnCreate  */
        public override bool OnCreate()
        {
            // Base creation must succeed first; returning false stops creation before any property
            // of this procedure is added.
            if (!base.OnCreate())
            {
                return false;
            }

            // The LP frequency value and default both follow the product's current setting, so
            // resetting the property restores the product value rather than the field initializer.
            m_LpFrequency.SetValueAndDefault(MipiProduct.LpFrequency.Value);
            m_Steps.Visibility = VFVisibilityE.Editable;

            // StartStop shows only the stop and start flags plus HS frequency, BER limit and setup
            // file. It returns early, so it gets no BER switch, timing or level properties.
            if (m_SetupProcedureType == SetupProcedureE.StartStop)
            {
                Properties.Add(m_StopParBERT);
                Properties.Add(m_StartParBERT);
                m_HSFreq.Visibility = VFVisibilityE.Editable;
                m_BerLimit.Visibility = VFVisibilityE.Editable;
                m_SetupFile.Visibility = VFVisibilityE.Editable;
                return true;
            }
            Properties.Add(m_MeasureBER);

            // Lane choices beyond the product's channel count are hidden. Example: with 4 channels
            // the tests from "< 10" down to "< 5" are true, so Data9 through Data4 are added and
            // Data3 and below stay selectable.
            if (m_SetupProcedureType == SetupProcedureE.Full || m_SetupProcedureType == SetupProcedureE.Repeated)
            {
                if (Product.NumberOfChannels < 10)
                {
                    m_InvisibleValues.Add(MipiChannelE.Data9);
                }
                if (Product.NumberOfChannels < 9)
                {
                    m_InvisibleValues.Add(MipiChannelE.Data8);
                }
                if (Product.NumberOfChannels < 8)
                {
                    m_InvisibleValues.Add(MipiChannelE.Data7);
                }
                if (Product.NumberOfChannels < 7)
                {
                    m_InvisibleValues.Add(MipiChannelE.Data6);
                }
                if (Product.NumberOfChannels < 6)
                {
                    m_InvisibleValues.Add(MipiChannelE.Data5);
                }
                if (Product.NumberOfChannels < 5)
                {
                    m_InvisibleValues.Add(MipiChannelE.Data4);
                }
                if (Product.NumberOfChannels < 4)
                {
                    m_InvisibleValues.Add(MipiChannelE.Data3);
                }
                if (Product.NumberOfChannels < 3)
                {
                    m_InvisibleValues.Add(MipiChannelE.Data2);
                }
                if (Product.NumberOfChannels < 2)
                {
                    m_InvisibleValues.Add(MipiChannelE.Data1);
                }

                // Only the voltage lane selector gets the hidden values; the list is built above
                // before it is handed over.
                m_Lane.SetInvisibleEnumValues(m_InvisibleValues);
            }

            // Full exposes the sequence file, whose value and default come from the product's HS
            // sequence file, along with the LP frequency, clock type and the four HS timing
            // parameters.
            if (m_SetupProcedureType == SetupProcedureE.Full)
            {
                m_Sequence.SetValueAndDefault(Product.HsSequenceFile.Value);
                Properties.Add(m_Sequence);
                Properties.Add(m_LpFrequency);
                Properties.Add(m_HsClock);
                Properties.Add(m_ClkPre);
                Properties.Add(m_HsPrepare);
                Properties.Add(m_HsZero);
                Properties.Add(m_HsTrail);
            }
            else   // SetupProcedureE.Repeated only need HS frequency
            {
                m_HSFreq.Visibility = VFVisibilityE.Editable;
            }

            // The lane selector and the four voltages are added for every type that reaches this
            // point, Full and Repeated alike.
            Properties.Add(m_Lane);
            Properties.Add(m_VOH);
            Properties.Add(m_VOL);
            Properties.Add(m_VOD);
            Properties.Add(m_VCMTX);

            return true;
        }

        /*!\brief the connection for this procedure is none  */
        public override string GetConnectionName()
        {
            // The fixed text stands in for a connection name, since this procedure sets up the
            // instrument and has no test connection of its own.
            return "No Connection";
        }

        /*!\brief initially stop or start the partbert  */
        protected override bool Init()
        {
            // A new result is made on each Init so a verdict from an earlier run does not carry
            // over.
            Result = new VFSerialBusProcedureResult(Name);

            // When both flags are set, stop runs before start, which gives a restart of the
            // generator.
            if (m_SetupProcedureType == SetupProcedureE.StartStop)
            {
                if (m_StopParBERT.Value)
                {
                    m_DPhyEditor.Stop();
                }
                if (m_StartParBERT.Value)
                {
                    m_DPhyEditor.Start();
                }
                return true;
            }

            if (m_SetupProcedureType == SetupProcedureE.Full)
            {
                // User values are written onto the object obtained from Product.DefaultTiming.
                // This has to happen before InitHardware, which passes m_MipiTiming to
                // SetSequenceAndTimings.
                m_MipiTiming = Product.DefaultTiming;
                m_MipiTiming.HsFrequency = m_HSFreq.Value;
                m_MipiTiming.LpFrequency = m_LpFrequency.Value;
                m_MipiTiming.T_ClockPre = m_ClkPre.Value;
                m_MipiTiming.T_HsPrepare = m_HsPrepare.Value;
                m_MipiTiming.T_HsTrail = m_HsTrail.Value;
                m_MipiTiming.T_HsZero = m_HsZero.Value;

                // Frames maps to SymbolFrames, and any other clock type maps to SymbolClocks. The
                // mode is kept in m_PatternMode as well as in the timings.
                if (m_HsClock.Value == ClockTypeE.Frames)
                {
                    m_PatternMode = MipiModeE.SymbolFrames;
                    m_MipiTiming.Mode = m_PatternMode;
                }
                else
                {
                    m_PatternMode = MipiModeE.SymbolClocks;
                    m_MipiTiming.Mode = m_PatternMode;
                }

                // Do this before Init Hardware take care of defaults
                if (m_Sequence.Value == null) // This is not the same as when "None" was selected.
                {
                    Log("Can't find sequence");
                    return false;
                }
                // The compliance pattern file names are set before InitHardware so the hardware
                // setup sees them.
                m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";
                m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
                // InitHardware reports failure only through Abort and returns nothing. Init does
                // not read Abort here, so it goes on to set up the BER reader and the levels.
                InitHardware();

                // The BER reader is initialized from the setup file property.
                Product.SelectedBerReader.Init(m_SetupFile.Value);
            }

            // Both members of each n/p pair get the same user value, so the two lines of a lane
            // are driven alike.
            MipiLevels levels = m_DefaultLevels;
            levels.V_CMTXn = m_VCMTX.Value;
            levels.V_CMTXp = levels.V_CMTXn;
            levels.V_ODn = m_VOD.Value;
            levels.V_ODp = levels.V_ODn;
            levels.V_OHn = m_VOH.Value;
            levels.V_OHp = levels.V_OHn;
            levels.V_OLn = m_VOL.Value;
            levels.V_OLp = levels.V_OLn;

            try
            {
                // In single-lane configuration, clock levels are written when the lane is All or
                // Clock. Data levels always go to the tested channel's name, never to m_Lane's
                // name, and m_ConfigLane decides whether that is allowed.
                if (Product.SingleLaneConfiguration)
                {
                    if (m_Lane.Value == MipiChannelE.All || m_Lane.Value == MipiChannelE.Clock)
                    {
                        SetLevels("Clock", levels);
                    }

                    // Example: with setup lane All, voltage lane Clock sets only the clock, while
                    // voltage lane Data sets the clock skipped and the tested channel set.
                    switch (m_ConfigLane.Value)
                    {
                        case MipiChannelE.Data:
                            if (m_Lane.Value == MipiChannelE.Data || m_Lane.Value == m_TestedChannel.Value)
                            {
                                SetLevels(((MipiChannelE)m_TestedChannel.Value).ToString(), levels);
                            }
                            break;

                        // Clock as the setup lane is rejected; the exception is caught below, so
                        // Init returns false with the result set to Failed.
                        case MipiChannelE.Clock:
                            Log(VFLogSeverityTypeE.Critical, "Invalid Lane Specified. Please use \"All\", \"Data\", \"" + m_TestedChannel + "\"");
                            throw new Exception("Invalid Lane Specified. Please use \"All\", \"Data\", \"" + m_TestedChannel + "\"");

                        case MipiChannelE.All:
                            if (m_Lane.Value == MipiChannelE.All || m_Lane.Value == MipiChannelE.Data)
                            {
                                SetLevels(((MipiChannelE)m_TestedChannel.Value).ToString(), levels);
                            }
                            break;

                        default:
                            // This branch is for a specific setup lane. Voltage lane Clock falls
                            // through without error because the clock was already set above; any
                            // other lane that differs from the setup lane throws.
                            if (m_ConfigLane.Value == m_Lane.Value || m_Lane.Value == MipiChannelE.All || m_Lane.Value == MipiChannelE.Data)
                            {
                                SetLevels(((MipiChannelE)m_TestedChannel.Value).ToString(), levels);
                            }
                            else if (m_Lane.Value != MipiChannelE.Clock)
                            {
                                Log(VFLogSeverityTypeE.Critical, "Invalid Lane Specified. Please use \"All\", \"Clock\", \"Data\", \"" + m_TestedChannel + "\"");
                                throw new Exception("Invalid Lane Specified. Please use \"All\", \"Clock\", \"Data\", \"" + m_TestedChannel + "\"");
                            }
                            break;
                    }
                }
                else
                {
                    // In multi-lane configuration, All, Clock and Data are passed to the editor by
                    // name.
                    if (m_Lane.Value == MipiChannelE.All || m_Lane.Value == MipiChannelE.Clock || m_Lane.Value == MipiChannelE.Data)
                    {
                        SetLevels(m_Lane.Value.ToString(), levels);
                    }
                    // Specific Lane
                    else if ((int.Parse(m_Lane.Value.ToString().Substring(4))) < Product.NumberOfChannels)
                    {
                        SetLevels(m_Lane.Value.ToString(), levels);
                    }
                    else
                    {
                        Log(VFLogSeverityTypeE.Critical, "Invalid Lane Specified. Please use \"All\", \"Clock\", \"Data\", \"" + m_TestedChannel + "\"");
                        throw new Exception("Invalid Lane Specified. Please use \"All\", \"Clock\", \"Data\", \"" + m_TestedChannel + "\"");
                    }
                }
            }
            catch (Exception)
            {
                // Every exception from this block lands here, including the ones thrown just above
                // and any from SetLevels. It gives a warning on top of the critical message
                // already logged, a Failed result and a false return.
                Log(VFLogSeverityTypeE.Warning, "Invalid Lane Specified.");
                Result.Value = ProcedureResultType.Failed;
                return false;
            }

            return true;
        }

        /*!\brief Set up a sequence with the loaded timings   */
        protected override void InitHardware()
        {
            try
            {
                // InitHWSetting works as a one-shot flag: it is cleared after the first pass, so
                // these messages are logged once until something sets it again.
                if (Product.InitHWSetting)
                {
                    Log(VFLogSeverityTypeE.Internal, "Stop System");
                    Log(VFLogSeverityTypeE.Internal, "Load Settings");

                    Product.InitHWSetting = false;
                }

                // If loading fails, the default levels are not applied and Abort tells the caller
                // the setup did not complete.
                if (!SetSequenceAndTimings(m_Sequence.Value, m_MipiTiming))
                {
                    Log(VFLogSeverityTypeE.Critical, "InitBert failed. Sequence and timings could not be set.");
                    Abort = true;
                    return;
                }
                // Default levels go to all lanes here. Init later overwrites the selected lanes
                // with the user's levels because it calls SetLevels after InitHardware.
                m_DPhyEditor.SetLevels("All", m_DefaultLevels, true);
                Log(VFLogSeverityTypeE.Internal, "Setup System ready");
            }
            catch (Exception ex)
            {
                Log(VFLogSeverityTypeE.Critical, "InitBert failed. " + ex.Message);
                Abort = true;
            }
        }

        /*! This function sets the sequence and the timings parameters .
        \param sequence File name of the .seq file. 
        \param MipiTimings The object containing frequency and LP timing for both the HS and LP sequences.
        \return bool True in case of success, otherwise false.*/
        public bool SetSequenceAndTimings(string sequence, MipiTimings mt)
        {
            // Systems are stopped before the sequence and timings are loaded.
            StopSystems();
            try
            {
                // The false argument is passed through to LoadSequenceFromAnyFile unchanged, and
                // timings are set only after the sequence load returns without throwing.
                LoadSequenceFromAnyFile(sequence, false);
                m_DPhyEditor.SetTimings(mt);
            }
            catch (Exception ex)
            {
                // A load or timing error is shown to the user in a dialog titled "Setup Procedure
                // Error" with an OK button. Returning false then makes InitHardware set Abort.
                AutoResetEvent dialogDone = new AutoResetEvent(false);
                VFSynchronizedUserActionForm myForm = new VFSynchronizedUserActionForm(dialogDone);
                myForm.SetText(ex.Message);
                myForm.SetTitle("Setup Procedure Error");
                myForm.SetButtonText("OK");
                myForm.ShowDialog();
                return false;
            }

            Log(VFLogSeverityTypeE.Internal, "Start System");
            return true;
        }
        #region Reimplement methods
        /*!\brief Perform a BER test  */
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            ///Stop and start of the ParBERT.
            if (m_SetupProcedureType == SetupProcedureE.StartStop)
            {
                // StartStop does all of its work in Init, so the step only records a pass.
                Result.Value = ProcedureResultType.Passed;
                return true;
            }

            // If Apply fails, the step returns false without setting a result value.
            if (!Apply())
            {
                return false;
            }

            // With BER measurement switched off, ber stays 0, so the step passes whenever the
            // limit is zero or more.
            double ber = 0;
            if (m_MeasureBER.Value)
            {
                ber = TestBer(m_BerLimit.Value, "Setup Procedure");
            }

            // The value returned by TestBer passes if it is at or below the limit. A returned
            // value of exactly 2 is also counted as passed, whatever the limit.
            if (ber <= m_BerLimit.Value || ber == 2)
            {
                Result.Value = ProcedureResultType.Passed;
            }
            else
            {
                Result.Value = ProcedureResultType.Failed;
            }
            return true;
        }
        #endregion

        #region Methods

        /*!\brief Get Number of Channels  */
        public int GetNumberOfChannels()
        {
            return Product.NumberOfChannels;
        }
        /*!\brief Set the incoming signal levels.
           \param channel Channel to be set.
           \param levels  Levels to be set.
        */
        public void SetLevels(string channel, MipiLevels levels)
        {
            // Levels are passed to the editor with the same true flag that InitHardware uses for
            // the all-lane defaults.
            m_DPhyEditor.SetLevels(channel, levels, true);
        }

        /*!\brief Get the Default Levels  */
        public MipiLevels GetDefaultLevels()
        {
            // Init starts from this same field before putting in the user's voltages.
            return m_DefaultLevels;
        }
        /*!\brief Get the type of the setup procedure  */
        public SetupProcedureE GetSetupProcedureType()
        {
            // Callers can check the type to know which parameters this instance exposes and what
            // Init will do.
            return m_SetupProcedureType;
        }

        #endregion
        #endregion
    }
}
