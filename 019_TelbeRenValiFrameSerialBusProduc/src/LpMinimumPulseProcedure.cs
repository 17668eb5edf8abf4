/*
 * Runs a C-PHY LP receiver minimum pulse width test by stepping the LP pulse width that the
 * pattern generator produces across a range and checking the bit error rate at each width.
 * OnCreate registers the level properties and, outside compliance mode, the range properties. Init
 * picks the range and loads its first width. Each Step programs that width, measures BER, and
 * either requests another step or records the smallest passing width against the spec. SetLevels
 * applies the tested LP levels before each measurement, and CleanUp switches the pulse width
 * setting off before the base cleanup.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
   public class LpMinimumPulseProcedure : CPhyMeasurementProcedure
   {
      #region Parameters

      protected VFValue m_LpVol = new VFValue("V_OL", 0, -2.0, 2.0, UnitType.Voltage, "Tested LP VOL");
      protected VFValue m_LpVoh = new VFValue("V_OH", 1.2, -2.0, 2.0, UnitType.Voltage, "Tested LP VOH");
      /// <summary>
      /// Max and Min are used only outside compliance mode, as the start and end of the sweep; the
      /// defaults sweep from 30 ns down to 15 ns.
      /// </summary>
      protected VFValue m_MaxValue = new VFValue("Max Pulse Width", 30e-9, 0e-6, 2.0, UnitType.Time, "Maximum tested value");
      protected VFValue m_MinValue = new VFValue("Min Pulse Width", 15e-9, 0e-6, 2.0, UnitType.Time, "Minimum tested value");
      /// <summary>
      /// Holds the width under test for the current step; it is not added to Properties.
      /// </summary>
      protected VFValue m_MeasValue = new VFValue("Measured Value", 0.0, 0e-6, 2.0, UnitType.Time);

      #endregion


      #region Constructor, create, init, cleanup

      /// <summary>
      /// The constructor.
      /// </summary>
      /// <param name="procedureID">The procedure id.</param>
      /// <param name="testedChannel">The channel to be tested by this procedure.</param>
      public LpMinimumPulseProcedure(int procedureID, CPhyChannelE testedChannel)
         : base(procedureID, testedChannel, "T_Min-RX")
      {
         Name = "Test 2.1.4 LP-RX Minimum Pulse Width Response" + ChannelName;
         Description = "This procedure test the minimum pulse width response.";
      }

      /// <summary>
      /// Creates additional properties.
      /// </summary>
      /// <returns>Returns <c>true</c> if successful, otherwise <c>false</c>.</returns>
      public override bool OnCreate()
      {
         m_TestMode = MipiTestModeE.LP;
         if (!base.OnCreate())
            return false;

         Properties.Add(m_LpVol);
         Properties.Add(m_LpVoh);

         // In compliance mode the range comes from the spec, so the Max and Min properties are not
         // offered.
         if (!((VFProduct)this.Product).ComplianceMode)
         {
            Properties.Add(m_MaxValue);
            Properties.Add(m_MinValue);
         }
         // The step count only sets the range outside compliance mode; compliance mode fixes it at
         // 4 in Init.
         m_Steps.SetValueAndDefault(4);

         return true;
      }

      /// <summary>
      /// Initializes the sequence step.
      /// </summary>
      /// <returns>Returns <c>true</c> if successful, otherwise <c>false</c>.</returns>
      protected override bool Init()
      {
         TableName = "T_Min-Rx" + ChannelName;
         m_TestMode = MipiTestModeE.LP;
         // The compliance flag is read from the product at each Init, so the range choice follows
         // the current product setting.
         this.m_ComplianceMode = ((VFProduct)this.Product).ComplianceMode;
         this.m_TestHsBer = false;

         if (!base.Init())
            return false;

         // This starting value is the one reported if the first width already fails. For example,
         // an LpFrequency of 10 MHz gives 0.5 / 1e7 = 50 ns.
         m_MinPassed = 0.5 / m_CPhyPatternGenerator.CPhyTiming.LpFrequency;

         if (m_ComplianceMode)
         {
            m_MeasValue.Value = m_Spec.MinAbsolute.Value;

            // The compliance sweep starts at half an LP period, which is the same value as the
            // initial m_MinPassed, and ends at the spec minimum.
            m_TestRange.Start = 1.0 / (2 * m_CPhyPatternGenerator.CPhyTiming.LpFrequency);
            m_TestRange.End = m_Spec.MinAbsolute.Value;
            m_TestRange.NumberOfSteps = 4;
         }
         else
         {
            m_MeasValue.Value = m_MinValue.Value;
            m_TestRange.Start = m_MaxValue.Value;
            m_TestRange.End = m_MinValue.Value;
            m_TestRange.NumberOfSteps = this.m_Steps.Value;
         }

         double value;
         // The first range value overwrites the assignments above, so the first Step tests the
         // range start.
         m_TestRange.GetFirst(out value);
         m_MeasValue.Value = value;

         StepMessage = "Testing Lp Pulse Width " + m_MeasValue.ToFormattedNumberString();

         return true;
      }

      /// <summary>
      /// Overwrite to initialize table and graph
      /// </summary>
      /// <returns></returns>
      protected override bool InitGraphTable()
      {
         TableName = m_ParameterName + " Tolerance_" + ChannelName;

         m_GraphTable = new VFGraphTable(m_TableName);
         m_GraphTable.Caption = m_TableName;
         m_GraphTable.Title = m_GraphTable.Caption;
         m_GraphTable.SubTitle = "Verify the LP minimum Pulse Width";

         m_GraphTable.AddFurtherColumn("Min Passed", UnitType.Time, -9, 1, 8, true);
         m_GraphTable.AddFurtherColumn("Min Spec", UnitType.Time, -9, 1, 8, true);

         // A single pass/fail verdict covers all Y values of the table.
         m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

         if (!InitTableData(m_GraphTable))
         {
            Log(VFLogSeverityTypeE.Warning, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
            return false;
         }

         AttachViewer(false);

         return true;
      }
      #endregion


      #region Step function

      /// <summary>
      /// The actual step function.
      /// </summary>
      /// <param name="sequenceStepInfo">The sequence step information.</param>
      /// <returns>Returns <c>true</c> if successful, otherwise <c>false</c>.</returns>
      protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
      {
         if (!base.Step(sequenceStepInfo))
            return false;

         // The result stays Incomplete until the sweep ends, so an abort returns with it still
         // Incomplete.
         Result.Value = ProcedureResultType.Incomplete;
         if (Abort)
            return true;

         SetLevels();

         double spec = m_Spec.MinAbsolute.Value; // Test spec
         // The generator is stopped while the pulse width changes and restarted before the BER
         // test.
         StopSystems();

         m_CPhyPatternGenerator.SetLpPulseWidth(m_MeasValue.Value);

         StartSystems(true);

         // The width is converted to nanoseconds for the label, so 2.25e-8 s becomes "22.5 ns".
         double lpPulseWidthValue = m_MeasValue.Value * 1e9;
         double test = TestBer(m_BerLimit.Value, lpPulseWidthValue.ToString("0.#") + " ns");

         // A TestBer result of exactly 2 is mapped to 0 before the limit check, so it counts as
         // passing.
         if (test == 2)
            test = 0;

         // A passing width becomes the new smallest passed value. If the range has more values,
         // the next one is loaded and another step is requested. A failure or the end of the range
         // falls through to the verdict.
         if (test <= m_BerLimit.Value)
         {
            m_MinPassed = m_MeasValue.Value;

            double value;
            if (m_TestRange.GetNext(out value))
            {
               m_MeasValue.Value = value;

               StepMessage = "Testing Lp Pulse Width " + m_MeasValue.ToFormattedNumberString();

               FireNextStepRequest();
               return true;
            }
         }

         // The test passes when the smallest passing width is at or below the spec minimum; for
         // example, 20 ns passes against a 25 ns spec. Both branches record the same table
         // entries.
         if (m_MinPassed <= spec)
         {
            AddEntry(m_TableName, "Min Passed", m_MinPassed);
            AddEntry(m_TableName, "Min Spec", spec);
            this.AddResult(m_TableName, true);
            Result.Value = ProcedureResultType.Passed;
         }
         else
         {
            AddEntry(m_TableName, "Min Passed", m_MinPassed);
            AddEntry(m_TableName, "Min Spec", spec);
            this.AddResult(m_TableName, true);
            Result.Value = ProcedureResultType.Failed;
         }

         return true;
      }

      #endregion


      #region SetLevels

      /// <summary>
      /// Sets the levels on all test point regardless of lane state.
      /// </summary>
      protected override void SetLevels()
      {
         // Starts from the default levels and replaces only the LP high and low levels of wires A,
         // B and C with the tested V_OH and V_OL.
         CPhyLevels levels = m_DefaultLevels;

         levels.V_LPHighA = m_LpVoh.Value;
         levels.V_LPLowA = m_LpVol.Value;
         levels.V_LPHighB = m_LpVoh.Value;
         levels.V_LPLowB = m_LpVol.Value;
         levels.V_LPHighC = m_LpVoh.Value;
         levels.V_LPLowC = m_LpVol.Value;

         m_CPhyPatternGenerator.SetLevels("All", levels, true);
      }

      #endregion

      #region Cleanup
      protected override bool CleanUp(bool sequenceComplete)
      {
         // Turns the LP pulse width setting off before the base cleanup runs.
         m_CPhyPatternGenerator.SetLpPulseWidthState(false);
         return base.CleanUp(sequenceComplete);
      }
      #endregion
   }
}
