/*
 * Runs a receiver skew-and-jitter tolerance test that sweeps a list of common-mode voltage levels
 * and, for each level, a list of static clock-to-data skews, measuring the bit error rate at each
 * point. OnCreate sets defaults and reads calibrated targets, and SetupSystem applies calibrated
 * sinusoidal jitter, the voltage amplitude and reference-channel ISI before aligning clock and
 * data. Init checks that the calibration tables hold data and resets the two sweep indices. Each
 * Step call then applies the current level and skew, runs one BER measurement through RunStep and
 * advances the indices, until the last combination sets the overall pass or fail result. CleanUp
 * turns the jitter sources off again and re-centres the clock delay.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
   public class HsClkDataTimingProcedureHigherDataRates : MipiMeasurementProcedure
   {
      #region Fields and properties
      /// <summary>
      /// Copy of ChannelName taken in PerformTestConfiguration.
      /// </summary>
      protected string m_ChannelName;
      /// <summary>
      /// Only used to format the label passed to TestBer in RunStep.
      /// </summary>
      protected VFValue m_Skew = new VFValue("Clock Data Skew", 0.0, UnitType.UnitInterval);
      protected VFString m_SeqFile = new VFString("Test Sequence File", "HsDeskew.seq");
      /// <summary>
      /// Jitter amplitude in UI that ApplyValuesFromCalibration reads from the SJ table and
      /// programs. It is also logged in the "Applied SJ" column.
      /// </summary>
      protected VFValue m_AppliedSinusoidalJitter = new VFValue("Applied Sinusoidal Jitter", 0.2, UnitType.UnitInterval);
      /// <summary>
      /// Common-mode level for the current sweep point. It is taken from m_CommonModeVoltageLevels
      /// at index m_CurrentCommonModeVoltageStep and is applied by ApplyVoltageLevel.
      /// </summary>
      protected double m_CurrentCommonModelVoltageLevel;
      /// <summary>
      /// Skew in UI for the current sweep point, taken from m_StaticSkewValuesToTest at index
      /// m_CurrentStaticSkewStep and applied by SetStaticSkew.
      /// </summary>
      protected double m_CurrentStaticSkewValueToTest;
      protected VFCalTable1dim m_ISICalTable;
      /// <summary>
      /// Outer sweep index into m_CommonModeVoltageLevels. It is only advanced by NextVoltageStep
      /// and never wraps.
      /// </summary>
      protected int m_CurrentCommonModeVoltageStep;
      protected int m_MaxCommonModeVoltageSteps;
      /// <summary>
      /// Inner sweep index into m_StaticSkewValuesToTest. NextStaticSkewStep wraps it back to 0
      /// after the last entry, which is what starts the next voltage level.
      /// </summary>
      protected int m_CurrentStaticSkewStep;
      protected int m_MaxStaticSkewSteps;
      /// <summary>
      /// Set by NextVoltageStep so that the following Step call reprograms the levels once. Step
      /// clears it after ApplyVoltageLevel.
      /// </summary>
      private bool m_ApplyNextVoltageLevel;
      protected VFValue m_JitterFrequency = new VFValue("Jitter Frequency", 240000000, UnitType.Frequency);
      protected VFValue m_JitterAmplitude = new VFValue("SJ Amplitude", 240000000, 0.0, 1000000000.0, UnitType.UnitInterval);
      protected VFValue m_AttenuationFactor = new VFValue("Jitter Attenuation Factor", 0.0, UnitType.NoUnit);
      protected VFValue m_VariableISIPercentage = new VFValue("Variable ISI Percentage", 0.0, UnitType.Percentage);
      protected VFBoolean m_ShowRealTimeEye = new VFBoolean("Show Real Time Eye", true);
      protected VFNumberArray1D m_CommonModeVoltageLevels = new VFNumberArray1D("Common-Mode Voltage Levels");
      protected VFValue m_EyeOpeningHeight = new VFValue("Eye Height Target", 0.04, UnitType.Voltage);
      protected VFValue m_EyeWidthTarget = new VFValue("Eye Width Target", 0.5, 0, 1, UnitType.UnitInterval);
      /// <summary>
      /// Amplitude derived in ApplyValuesFromCalibration from the eye-height target.
      /// ApplyVoltageLevel passes it with each common-mode level.
      /// </summary>
      protected VFValue m_VoltageAmplitude = new VFValue("Voltage Amplitude", 0, UnitType.Voltage);
      /// <summary>
      /// Each of these one-element arrays is replaced by the array that Station.GetCalibrationTable
      /// returns. Only index 0 is read.
      /// </summary>
      protected VFCalTable1dim[] m_EyeHeightCalTable = new VFCalTable1dim[1];
      protected VFCalTable1dim[] m_JitterAmplitudeCalTable = new VFCalTable1dim[1];
      protected VFString m_RefChannelSParameterFile = new VFString("Reference Channel S-Parameter File", "SParam.s2p");
      protected VFNumberArray1D m_StaticSkewValuesToTest = new VFNumberArray1D("Static Skew Values [UI]");
      #endregion

      #region Construction and initialization
      /// <summary>
      /// Standard constructor
      /// </summary>
      /// <param name="procedureID">ID of this procedure</param>
      /// <param name="testedChannel">The tested channel</param>
      /// <param name="type">Type of this measurement</param>
      public HsClkDataTimingProcedureHigherDataRates(int procedureID, MipiChannelE testedChannel, string type)
         : base(procedureID, testedChannel, type)
      {
         // The type string selects the test direction in the display name. Any value other than
         // "D-Clk Jitter" gives the clock-to-data wording.
         if (type == "D-Clk Jitter")
         {
            Name = "Test 2.3.8 HS RX Data-to-Clock Skew and Jitter";
            Name += " " + ChannelName;
         }
         else
         {
            Name = "Test 2.3.8 HS RX Clock-to-Data Skew and Jitter";
            Name += " " + ChannelName;

            // A data channel in clock-to-data mode gets the " All" suffix. For example,
            // ChannelName "Data" gives "... Clock-to-Data Skew and Jitter Data All".
            if (ChannelName.Equals("Data"))
            {
               Name += " All";
            }
         }

         Description = "This procedure test the sample/hold tolerance of the receiver.";
      }

      public override bool OnCreate()
      {
         // Nothing is configured unless the base creation succeeds.
         if (base.OnCreate() == false)
            return false;

         // Runs before AddTestProperties so that the properties already carry their defaults and
         // calibrated values when they are registered.
         PerformTestConfiguration();

         AddTestProperties();

         return true;
      }

      private void PerformTestConfiguration()
      {
         // Nine hidden steps match the default 3 voltage levels times 3 skew values that Step
         // walks through. Changing either default list means changing this count.
         m_Steps.SetValueAndDefault(9);
         m_Steps.Visibility = VFVisibilityE.NotVisible;

         m_ChannelName = ChannelName;
         Name = Name.Replace(ChannelName, m_ChannelName);

         // Default sweep lists. The first entry of each is the starting point set in Init, so the
         // sweep begins at 200 mV with -0.3 UI.
         m_CommonModeVoltageLevels.SetValueAndDefault(new ArrayList(new double[] { 200e-3, 150e-3, 250e-3 }));
         m_StaticSkewValuesToTest.SetValueAndDefault(new ArrayList(new double[] { -0.3, +0.0, +0.3 }));

         // A suffix "Switch" is added to the table names when the station reports a switch, giving
         // for example "EyeOpeningCalibrationJitterData0Switch".
         string portName = "";

         if (Station.SwitchAvailable)
            portName = "Switch";

         m_JitterAmplitudeCalTable[0] = new VFCalTable1dim("EyeOpeningCalibrationJitterData0" + portName);
         m_EyeHeightCalTable[0] = new VFCalTable1dim("EyeOpeningCalibrationVoltageData0" + portName);

         m_JitterAmplitudeCalTable[0].MonotonyX = MonotonyType.Decreasing;
         m_JitterAmplitudeCalTable[0].MonotonyY = MonotonyType.Decreasing;
         m_EyeHeightCalTable[0].MonotonyX = MonotonyType.Decreasing;
         m_EyeHeightCalTable[0].MonotonyY = MonotonyType.Decreasing;

         // The data rates are set before the calibration table is requested from the station.
         m_DPhyEditor.SetHsDataRate(Product.HsFrequencies.Value[0]);
         m_DPhyEditor.SetLpDataRate(Product.LpFrequency.Value);

         // Replaces the locally created jitter table with the station's SJ calibration table for
         // this channel. SetNonEditableProperties then reads its parameters.
         m_JitterAmplitudeCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, TelbeRen.ValiFrame.Instruments.MipiCalibrationTypeE.SJSingle);

         // A failure to read calibrated parameters leaves the field defaults in place.
         try { SetNonEditableProperties(); }
         catch { }
      }
      /// <summary>
      ///  Add all properties to be shown in the parameter tree
      /// </summary>
      private void AddTestProperties()
      {
         m_SeqFile.Description = "Sequence used for the calibration";
         m_SeqFile.Visibility = VFVisibilityE.ReadOnly;
         Properties.Add(m_SeqFile);

         m_JitterFrequency.Description = "Jitter frequency used for the calibration";
         m_JitterFrequency.Visibility = VFVisibilityE.Editable;

         Properties.Add(m_JitterFrequency);


         // When the generator configuration matches this enum value and the first HS rate is below
         // 2.27e9, the jitter frequency becomes 20 MHz. This also overrides a frequency just read
         // from calibration. SetupSystem later re-reads the calibrated value through
         // SetNonEditableProperties.
         if (m_ParBertConfiguration == MipiParBERTConfigE.M8195A && Product.HsFrequencies.Value[0] < 2.27e9)
         {
            m_JitterFrequency.SetValueAndDefault(20000000);
         }

         m_JitterAmplitude.Description = "SJ amplitude applied during calibration";
         m_JitterAmplitude.Visibility = VFVisibilityE.Editable;
         Properties.Add(m_JitterAmplitude);

         m_EyeWidthTarget.Description = "Obtained eye width during calibration";
         m_EyeWidthTarget.Visibility = VFVisibilityE.Editable;
         Properties.Add(m_EyeWidthTarget);

         m_EyeOpeningHeight.Description = "Target eye height during calibration";
         m_EyeOpeningHeight.Visibility = VFVisibilityE.Editable;
         Properties.Add(m_EyeOpeningHeight);

         m_RefChannelSParameterFile.Description = "S parameter file which serves as the reference channel";
         m_RefChannelSParameterFile.Visibility = VFVisibilityE.NotVisible;
         Properties.Add(m_RefChannelSParameterFile);

         m_StaticSkewValuesToTest.Description = "Static skew values to be tested.";
         m_StaticSkewValuesToTest.Visibility = VFVisibilityE.ReadOnly;
         Properties.Add(m_StaticSkewValuesToTest);

         m_CommonModeVoltageLevels.Description = "Offset values to be tested";
         m_CommonModeVoltageLevels.Visibility = VFVisibilityE.ReadOnly;
         Properties.Add(m_CommonModeVoltageLevels);
      }
      #endregion

      #region Methods of VFMeasurement

      protected override bool Init()
      {
         #region First lines

         string tableName = "Clock-to-Data Alignment";

         TableName = tableName;

         // The sequence is loaded before the calibration check, so it is already in place even if
         // the check fails.
         LoadSequenceFromAnyFile(m_SeqFile.Value, false);
         #endregion

         #region Check required calibrations

         // The calibration check runs before base.Init. On failure, results are initialised only
         // to set the log context, and the measurement returns false.
         if (!CheckRequiredCalibrations())
         {
            InitResults();
            // The log context is the part of Result.Name before the first ';' plus the name's last
            // character. For example, "Test;Clock1" gives "Test1".
            VFLog2.Instance.SetLogContext(Result.Name.Split(';')[0] + Result.Name[Result.Name.Length - 1]);
            return false;
         }
         #endregion

         #region Second lines
         if (base.Init() == false)
            return false;

         // If an abort is already pending, Init returns true and skips the sweep setup and
         // parameter checks.
         if (Abort)
         {
            return true;
         }


         #endregion

         #region Init data


         m_CurrentCommonModeVoltageStep = 0;
         m_CurrentStaticSkewStep = 0;


         // Re-stores the current lists through SetValueAndDefault before the indices and counts
         // are read from them.
         m_CommonModeVoltageLevels.SetValueAndDefault(m_CommonModeVoltageLevels.Value);
         m_StaticSkewValuesToTest.SetValueAndDefault(m_StaticSkewValuesToTest.Value);

         // Init indexes element 0 of both lists here, before the empty-list checks further down.
         m_CurrentCommonModelVoltageLevel = m_CommonModeVoltageLevels[0];
         m_CurrentStaticSkewValueToTest = m_StaticSkewValuesToTest[0];


         m_ApplyNextVoltageLevel = false;


         // The list lengths bound the sweep. With the defaults both are 3, and Step finishes on
         // the call where both indices are at 2.
         m_MaxCommonModeVoltageSteps = m_CommonModeVoltageLevels.Value.Count;
         m_MaxStaticSkewSteps = m_StaticSkewValuesToTest.Value.Count;


         #endregion

         #region Create windows for possible messages

         string titleMessage = "Parameters Not Defined";

         // Check if the static skew and offset parameters are defined
         if (m_MaxStaticSkewSteps == 0 && m_MaxCommonModeVoltageSteps == 0)
         {
            string message = @"The parameters """ + m_StaticSkewValuesToTest.Name + @""" and the """ + m_CommonModeVoltageLevels.Name + @""" are empty! Please define the parameters before running the test!";
            var areMessage = new AutoResetEvent(false);
            var messageForm = new VFSynchronizedUserActionForm(areMessage);
            messageForm.SetText(message);
            messageForm.SetTitle(titleMessage);
            messageForm.SetButtonText("OK");
            messageForm.ShowDialog();
            FireAbortRequest();
         }
         // Check if the static skew parameters is defined
         else if (m_MaxStaticSkewSteps == 0)
         {
            string message = @"The parameter """ + m_StaticSkewValuesToTest.Name + @""" is empty! Please define the parameter before running the test!";
            var areMessage = new AutoResetEvent(false);
            var messageForm = new VFSynchronizedUserActionForm(areMessage);
            messageForm.SetText(message);
            messageForm.SetTitle(titleMessage);
            messageForm.SetButtonText("OK");
            messageForm.ShowDialog();
            FireAbortRequest();
         }
         // Check if the offset parameter is defined
         else if (m_MaxCommonModeVoltageSteps == 0)
         {
            string message = @"The parameter """ + m_CommonModeVoltageLevels.Name + @""" is empty! Please define the parameter before running the test!";
            var areMessage = new AutoResetEvent(false);
            var messageForm = new VFSynchronizedUserActionForm(areMessage);
            messageForm.SetText(message);
            messageForm.SetTitle(titleMessage);
            messageForm.SetButtonText("OK");
            messageForm.ShowDialog();
            FireAbortRequest();
         }
         #endregion

         #region Logging

         Log(VFLogSeverityTypeE.Info, "Testing Target Eye Opening= " + m_EyeOpeningHeight.ToFormattedNumberString());

         GenerateStepMessage();

         // Starts as passed. RunStep can only clear it, so a single failing point fails the whole
         // procedure.
         m_TestPassed = true;

         #endregion

         return true;
      }

      /// <summary>
      /// Reads the eye width, eye height, jitter frequency and SJ amplitude that the SJ calibration
      /// stored as string parameters, and makes them both value and default. If EyeWidthTarget is
      /// absent, nothing is changed. Any conversion or lookup exception is swallowed, which leaves
      /// the earlier values in place.
      /// </summary>
      protected void SetNonEditableProperties()
      {
         try
         {
            VFObject eyeWidth = m_JitterAmplitudeCalTable[0].GetParameter("EyeWidthTarget");

            if (eyeWidth != null)
            {
               m_EyeWidthTarget.SetValueAndDefault(Convert.ToDouble(((VFParameter<string>)m_JitterAmplitudeCalTable[0].GetParameter("EyeWidthTarget")).Value));
               m_EyeOpeningHeight.SetValueAndDefault(Convert.ToDouble(((VFParameter<string>)m_JitterAmplitudeCalTable[0].GetParameter("EyeHeightTarget")).Value));
               m_JitterFrequency.SetValueAndDefault(Convert.ToDouble(((VFParameter<string>)m_JitterAmplitudeCalTable[0].GetParameter("JitterFrequency")).Value));
               m_JitterAmplitude.SetValueAndDefault(Convert.ToDouble(((VFParameter<string>)m_JitterAmplitudeCalTable[0].GetParameter("SJAmplitude")).Value));
            }

         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Converts the calibration tables into generator settings. The SJ amplitude is the table's Y
      /// value at X = 0. The voltage amplitude is the eye-height table's X value that gives the
      /// target eye height. The calibrated SJ is then enabled on this channel at m_JitterFrequency.
      /// </summary>
      private void ApplyValuesFromCalibration()
      {
         double jitterAmplitude = 0.0;
         m_JitterAmplitudeCalTable[0].GetInitialY(0.0, out jitterAmplitude);

         double voltageAmplitude = 0.0;
         m_EyeHeightCalTable[0].GetInitialX(m_EyeOpeningHeight.Value, out voltageAmplitude);

         m_VoltageAmplitude.Value = voltageAmplitude;
         m_AppliedSinusoidalJitter.Value = jitterAmplitude;

         m_DPhyEditor.EnableCalibratedSJ(true);
         m_DPhyEditor.EnableSJ(true);
         m_DPhyEditor.SetSJChannel(ChannelName);
         m_DPhyEditor.SetSJ(m_AppliedSinusoidalJitter.Value, m_JitterFrequency.Value);
      }

      /// <summary>
      /// Programs all lanes with the calibrated amplitude and the current common-mode level. Step
      /// calls it for the first point and once after each voltage change.
      /// </summary>
      private void ApplyVoltageLevel()
      {
         MipiLevels levels = new MipiLevels();

         levels.SetLevels(0, 1, m_VoltageAmplitude.Value, m_CurrentCommonModelVoltageLevel);

         m_DPhyEditor.SetLevels("All", levels, true);

         // The oscilloscope is only set up when the jitter-calibration sequence is selected. With
         // the default HsDeskew.seq it is skipped.
         if (m_SeqFile.Value == "MipiJitterCalibration.seq")
         {
            InitDso();
         }
      }

      /// <summary>
      /// Moves to the next common-mode level without wrapping. Step only calls it when the skew
      /// index is at its last entry and a further level exists, so the index stays in range.
      /// </summary>
      protected void NextVoltageStep()
      {
         m_CurrentCommonModeVoltageStep++;
         m_CurrentCommonModelVoltageLevel = (double)m_CommonModeVoltageLevels.Value[m_CurrentCommonModeVoltageStep];

         // Flag for changing the voltage levels
         m_ApplyNextVoltageLevel = true;
      }

      /// <summary>
      /// Wraps the skew index. For example, with 3 values, index 2 becomes 0, so each new voltage
      /// level restarts at the first skew.
      /// </summary>
      protected void NextStaticSkewStep()
      {
         m_CurrentStaticSkewStep++;

         if (m_CurrentStaticSkewStep >= m_StaticSkewValuesToTest.Count)
         {
            m_CurrentStaticSkewStep = 0;
         }

         m_CurrentStaticSkewValueToTest = (double)m_StaticSkewValuesToTest.Value[m_CurrentStaticSkewStep];

      }

      /// <summary>
      /// The clock delay is centred at 0.5 UI and the skew is added or subtracted depending on the
      /// lane. For a skew of 0.3, a clock channel or single-lane product gets 0.8 UI and any other
      /// case gets 0.2 UI.
      /// </summary>
      protected void SetStaticSkew()
      {
         if (ChannelName == "Clock" || Product.SingleLaneConfiguration)
         {
            m_DPhyEditor.SetDelayUI("Clock", 0.5 + m_CurrentStaticSkewValueToTest);
         }
         else
         {
            m_DPhyEditor.SetDelayUI("Clock", 0.5 - m_CurrentStaticSkewValueToTest);
         }
      }

      /// <summary>
      /// Treats a calibration table as missing when it has at most 2 points and its first point is
      /// (0, 0). Each missing entry is named in one blocking dialog, with singular or plural
      /// wording, and the method returns false so Init stops.
      /// </summary>
      private bool CheckRequiredCalibrations()
      {
         List<string> missingCalibrations = new List<string>();

         // The data rates are set before the tables are requested from the station.
         m_DPhyEditor.SetHsDataRate(Product.HsFrequencies.Value[0]);
         m_DPhyEditor.SetLpDataRate(Product.LpFrequency.Value);

         VFCalTable1dim[] calTable = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, TelbeRen.ValiFrame.Instruments.MipiCalibrationTypeE.SJSingle);

         double jitterAmplitude;
         double eyeHeightTarget;

         calTable[0].Get(0, out jitterAmplitude, out eyeHeightTarget);

         if (calTable != null && calTable[0].Count <= 2 &&
             jitterAmplitude.Equals(0.0) && eyeHeightTarget.Equals(0.0))
         {
            missingCalibrations.Add("SJ");
         }

         // Stores the SJ table in the field, so the table that Init checked is the one
         // ApplyValuesFromCalibration later uses.
         m_JitterAmplitudeCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, TelbeRen.ValiFrame.Instruments.MipiCalibrationTypeE.SJSingle);

         m_JitterAmplitudeCalTable[0].Get(0, out jitterAmplitude, out eyeHeightTarget);

         if (m_JitterAmplitudeCalTable != null && m_JitterAmplitudeCalTable[0].Count <= 2 &&
             jitterAmplitude.Equals(0.0) && eyeHeightTarget.Equals(0.0))
         {
            missingCalibrations.Add("Eye Opening (Eye Width)");
         }

         // The eye-height table comes from the EyeOpeningJitter calibration type. Its point count
         // and first point decide the "Eye Opening (Eye Height)" entry.
         m_EyeHeightCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, TelbeRen.ValiFrame.Instruments.MipiCalibrationTypeE.EyeOpeningJitter);

         m_EyeHeightCalTable[0].Get(0, out jitterAmplitude, out eyeHeightTarget);

         if (m_EyeHeightCalTable != null && m_EyeHeightCalTable[0].Count <= 2 &&
             jitterAmplitude.Equals(0.0) && eyeHeightTarget.Equals(0.0))
         {
            missingCalibrations.Add("Eye Opening (Eye Height)");
         }

         if (missingCalibrations.Count != 0)
         {
            string caption = "Missing Calibrations";

            string missingCalibrationMessage;

            if (missingCalibrations.Count > 1)
            {
               missingCalibrationMessage = "The following calibrations are missing: \n";
            }
            else
            {
               missingCalibrationMessage = "The following calibration is missing: \n";
            }

            foreach (string missingCalibration in missingCalibrations)
            {
               missingCalibrationMessage += " - " + missingCalibration + ";\n";
            }

            if (missingCalibrations.Count > 1)
            {
               missingCalibrationMessage += "\n Please run the above calibrations first.";
            }
            else
            {
               missingCalibrationMessage += "\n Please run the above calibration first.";
            }

            Log(VFLogSeverityTypeE.Critical, "Calibrations shown in the pop up window needs to be run! Aborting measurement!");

            {
               // Create sequence step and ask.
               AutoResetEvent are = new AutoResetEvent(false); // Create event.

               // Create synchronized user action form.
               VFSynchronizedUserActionForm form = new VFSynchronizedUserActionForm(are);
               // Setup form text.
               form.SetText(missingCalibrationMessage);
               form.SetTitle(caption);
               form.SetButtonText("OK");
               form.ShowDialog();
               return false; // Return result.
            }
         }

         return true;
      }

      /// <summary>
      /// Runs one point of the sweep per call and requests the next step until the last combination
      /// is reached. With the default 3 levels and 3 skews, the calls visit (level, skew) indices
      /// (0,0), (0,1), (0,2), (1,0) ... (2,2), which is nine calls. The ninth sets the result
      /// instead of requesting another step.
      /// </summary>
      protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
      {
         if (base.Step(sequenceStepInfo) == false)
         {
            return false;
         }

         if (Abort)
         {
            return true;
         }

         // Only the very first call has both indices at 0. Later, the skew index only wraps to 0
         // together with a voltage increment.
         if (m_CurrentCommonModeVoltageStep == 0 && m_CurrentStaticSkewStep == 0)
         {
            ApplyVoltageLevel();
            SetStaticSkew();
            Apply();

            RunStep();

            NextStaticSkewStep();

            GenerateStepMessage();

            FireNextStepRequest();
         }
         else if (m_CurrentCommonModeVoltageStep + 1 == m_MaxCommonModeVoltageSteps &&
                  m_CurrentStaticSkewStep + 1 == m_MaxStaticSkewSteps)
         {
            if (Abort)
            {
               return true;
            }

            SetStaticSkew();
            m_DPhyEditor.ApplyDelays();

            RunStep();

            if (Abort)
            {
               return true;
            }

            // The overall result summarises every point measured in RunStep.
            if (m_TestPassed)
            {
               Result.Value = ProcedureResultType.Passed;
            }
            else
            {
               Result.Value = ProcedureResultType.Failed;
            }
         }
         else if (m_CurrentCommonModeVoltageStep + 1 <= m_MaxCommonModeVoltageSteps)
         {
            if (Abort)
            {
               return true;
            }

            if (m_ApplyNextVoltageLevel)
            {
               ApplyVoltageLevel();
               m_ApplyNextVoltageLevel = false;
            }

            SetStaticSkew();
            Apply();

            RunStep();

            if (Abort)
            {
               return true;
            }

            // While skew values remain at this level, only the skew index advances. After the last
            // skew, the level advances and the skew index wraps to 0.
            if (m_CurrentStaticSkewStep < m_MaxStaticSkewSteps - 1)
            {
               NextStaticSkewStep();
            }
            else
            {
               NextVoltageStep();
               NextStaticSkewStep();
            }

            FireNextStepRequest();
            GenerateStepMessage();
         }

         return true;
      }

      protected void GenerateStepMessage()
      {
         // Used as the progress text. Init calls it and the stepping branches call it after
         // advancing, so it describes the point the next step will measure.
         StepMessage = @"Common-Mode Voltage Level= " + m_CurrentCommonModelVoltageLevel + " V; " + "Static Skew Value = " +  m_CurrentStaticSkewValueToTest + " UI";
      }

      /// <summary>
      /// Creates the results table with five extra columns. The column names must match the names
      /// RunStep passes to AddEntry. A single pass/fail column covers all values.
      /// </summary>
      protected override bool InitGraphTable()
      {
         #region Create table columns

         m_GraphTable = new VFGraphTable(TableName);
         m_GraphTable.Caption = TableName;
         m_GraphTable.Title = m_GraphTable.Caption;

         m_GraphTable.AddFurtherColumn("Target Eye Opening", UnitType.Voltage, -3, 0, 8, true);
         m_GraphTable.AddFurtherColumn("Applied Amplitude (Vpp)", UnitType.Voltage, -3, 0, 8, true);
         m_GraphTable.AddFurtherColumn("Applied SJ", UnitType.UnitInterval, -3, 3, 5, true);
         m_GraphTable.AddFurtherColumn("Offset", UnitType.Voltage, -3, 0, 8, true);
         m_GraphTable.AddFurtherColumn("Static Skew", UnitType.UnitInterval, -3, 0, 5, true);

         m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;
         #endregion
         #region Register grid table and attach subsequent grid view

         if (!InitTableData(m_GraphTable))
         {
            Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", new object[] {m_GraphTable.Name});
            return false;
         }

         AttachViewer(false);

         #endregion

         return true;
      }

      /// <summary>
      /// Sets up the pattern generator with continuous-mode default timings, the product's sync
      /// word and bit order, and the test sequence.
      /// </summary>
      protected override void InitMipiPatternGenerator()
      {
         MipiTimings timings = Product.DefaultTiming;

         timings.Mode = MipiModeE.Continuous;

         m_DPhyEditor.SetSyncWord(Product.SyncWord.Value);

         m_DPhyEditor.LSBFirst(Product.LsbFirst.Value);

         LoadSequenceFromAnyFile(m_SeqFile.Value, false);
         m_DPhyEditor.SetTimings(timings);

         Log(VFLogSeverityTypeE.Info, "apply calibrations");
      }

      /// <summary>
      /// The order matters. The generator is stopped, set to single lane and initialised, and
      /// temporary levels are set. Then the calibrated targets are re-read and applied as SJ and
      /// amplitude, reference-channel ISI is loaded, and clock and data are aligned. An alignment
      /// failure is logged and turns into an abort request.
      /// </summary>
      protected override void SetupSystem()
      {
         StopSystems();

         ReconfigureToSingleLane();

         InitMipiPatternGenerator();

         MipiLevels levels = new MipiLevels();

         levels.SetLevels(0, 1, 0.2, 0.1);

         m_DPhyEditor.SetLevels("All", levels, false);

         SetNonEditableProperties();

         ApplyValuesFromCalibration();

         m_DPhyEditor.SetIsiState(true);

         // A bare file name is resolved against the root directory's SParameter\DPhy folder. The
         // property is overwritten with the full path, so later runs see a name containing '\' and
         // keep it.
         string path = Path.Combine(VFDirectories.GetDirectory("Root"), @"SParameter\DPhy");

         if (!m_RefChannelSParameterFile.Value.Contains(@"\"))
         {
            m_RefChannelSParameterFile.Value = Path.Combine(path, m_RefChannelSParameterFile.Value);
         }

         m_DPhyEditor.SetIsi(m_RefChannelSParameterFile.Value);

         // ISI is enabled with the reference channel file but with a scale of 0.0.
         m_DPhyEditor.SetIsiScale(0.0);

         if (!AlignClockData())
         {
            Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
            FireAbortRequest();
         }



      }

      /// <summary>
      /// Turns off ISI and both SJ paths and zeroes the SJ amplitude before the base cleanup.
      /// </summary>
      protected override bool CleanUp(bool sequenceComplete)
      {
         m_DPhyEditor.SetIsiState(false);
         m_DPhyEditor.EnableSJ(false);
         m_DPhyEditor.EnableCalibratedSJ(false);
         m_DPhyEditor.SetSJ(0.0, 100000000);

         bool result = base.CleanUp(sequenceComplete);

         // After this test the skew must be invalid
         Product.ClockDataSkewValid = false;
         m_DPhyEditor.SetDelayUI("Clock", 0.5);

         return result;
      }

      /// <summary>
      /// Sets up the oscilloscope for one clock and one data channel. Each channel is auto-scaled
      /// on a one-UI timebase, and its trigger level is set from the scale that AutoScaleChannel
      /// returns. The view then narrows to 0.2 UI per division, and an explicit clock at half the
      /// data rate is recovered from channel 1. For example, at 2.5e9 the first timebase is 400 ps,
      /// the second is 80 ps, and the clock frequency is 1.25e9.
      /// </summary>
      private void InitDso()
      {
         m_Dso.Reset();
         // Waits one second after the reset before sending further settings.
         System.Threading.Thread.Sleep(1000);

         double dataRate = Product.HsFrequencies.Value[0];

         m_Dso.SetTimeBaseScale(1 / dataRate);

         double trigOffset;
         double scale;
         double position;
         double safetyMargin;

         AutoScaleChannel(ScopeSourceE.CHANnel1, 0.5, out trigOffset, out scale, out position, out safetyMargin);

         m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel1, scale);

         AutoScaleChannel(ScopeSourceE.CHANnel2, 0.5, out trigOffset, out scale, out position, out safetyMargin);

         m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel2, scale);

         m_Dso.DisplaySource(ScopeSourceE.CHANnel1, true);
         m_Dso.DisplaySource(ScopeSourceE.CHANnel2, true);


         m_Dso.SetTimeBaseScale(0.2 / dataRate);
         m_Dso.SetTriggerSweep(DsoTriggerSweepE.AUTO);

         // The sample rate follows the data rate. It is 40e9 at 5e8 or more on a scope with
         // Is90kScope set, 20e9 at 2.5e8 or more, and 10e9 below that.
         if ((dataRate >= 5e8) && m_Dso.Is90kScope)
             m_Dso.SetSampling(1e6, 40e9);
         else if (dataRate >= 2.5e8)
             m_Dso.SetSampling(1e6, 20e9);
         else
             m_Dso.SetSampling(1e6, 10e9);

         m_Dso.ClearDisplay();
         SetupEmbedding();

         VFScopeClockMethodSetup setup = new VFScopeClockMethodSetup("default");

         // The clock channel uses a manually fixed clock and takes RjDj from channel 1. The other
         // channels use an automatically fixed clock and can show a folded colour-grade eye.
         if (m_TestedChannel.Value.ToString().StartsWith("Clock"))
         {
            setup.Frequency = dataRate / 2;
            setup.ClockEdges = TransitionType.CrossOver;
            setup.FixedMode = FixedModeE.MAN;
            setup.Source = ScopeSourceE.CHANnel1;
            setup.ClockMultiplier = 1;
            m_Dso.SetClockMethod(DsoClockMethodE.EXPlicit, setup);
            m_Dso.SetRjDjSource(ScopeSourceE.CHANnel1);
         }
         else
         {
            setup.Frequency = dataRate / 2;
            setup.ClockEdges = TransitionType.CrossOver;
            setup.FixedMode = FixedModeE.AUTO;
            setup.Source = ScopeSourceE.CHANnel1;
            setup.ClockMultiplier = 1;
            m_Dso.SetClockMethod(DsoClockMethodE.EXPlicit, setup);

            if (m_ShowRealTimeEye.Value && !Offline)
            {
               // The eye is folded on channel 2 when the revision's major number is at least 5 and
               // Is90kScope is set. Otherwise it is folded on FUNCtion1.
               if (m_Dso.InstrumentRevisionObject.Major >= 5 && m_Dso.Is90kScope)
               {
                  m_Dso.SetMaskEyeHorizontalScale(0.2 / dataRate);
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


      }

      /// <summary>
      /// Measures the BER at the current point, logs the point's five values into the table row,
      /// and records pass or fail. The label passed to TestBer has the form "0 UI @ 0.2".
      /// </summary>
      protected void RunStep()
      {
         if (Abort)
         {
            return;
         }

         double passFail = TestBer(m_BerLimit.Value, m_Skew.Value.ToString("0.###") + " UI @ " + m_CurrentCommonModelVoltageLevel.ToString());

         AddEntry(TableName, "Target Eye Opening", m_EyeOpeningHeight.Value);
         AddEntry(TableName, "Applied Amplitude (Vpp)", m_VoltageAmplitude.Value);
         AddEntry(TableName, "Applied SJ", m_AppliedSinusoidalJitter.Value);
         AddEntry(TableName, "Offset", m_CurrentCommonModelVoltageLevel);
         AddEntry(TableName, "Static Skew", m_CurrentStaticSkewValueToTest);

         // A TestBer result of 2, or any result at or below zero, counts as a pass. Any other
         // positive value is a fail and clears m_TestPassed for the rest of the run.
         if (passFail == 2)
         {
            m_TestPassed &= true;
            AddResult(TableName, true);
            Log(VFLogSeverityTypeE.Info, "Pass");
         }
         else if (passFail <= 0)
         {
            m_TestPassed &= true;
            AddResult(TableName, true);
            Log(VFLogSeverityTypeE.Info, "Pass");
         }
         else
         {
            m_TestPassed &= false;
            AddResult(TableName, false);
            Log(VFLogSeverityTypeE.Info, "Fail");
         }
      }


      #endregion

      /// <summary>
      /// Stores new SJ, eye-height, eye-width and jitter-frequency values. SetupSystem re-reads
      /// these four from the SJ calibration table when it contains EyeWidthTarget, which replaces
      /// values set here.
      /// </summary>
      internal void SetParameters(double sjValue, double eyeHeightTarget, double eyeWidhtTarget, double jitterFrequency)
      {
         m_JitterAmplitude.Value = sjValue;
         m_EyeOpeningHeight.Value = eyeHeightTarget;
         m_EyeWidthTarget.Value = eyeWidhtTarget;
         m_JitterFrequency.Value = jitterFrequency;
      }
   }
}
