/*
 * Measures LP input hysteresis by adding sine interference to the LP levels and raising its peak
 * amplitude step by step until the bit error rate fails or the maximum is reached. The run has two
 * phases that share m_TestVIH. In the first, the high level sits at the tested VIH and the low
 * level at the complementary VIL. Then NextState moves the low level to the tested VIL and the
 * high level to the complementary VIH. Step measures, NextStep advances the amplitude or hands
 * over to NextState, and AddResults records each phase's limits; the run passes only if both
 * maxima reach the V_HYST spec minimum.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
  /// <summary>
  /// This class/procedure tests the LPInput Hysterisis Voltage Dynamic method.
  /// </summary>
  public class LpVhystSensitivityDynamicProcedure: MipiMeasurementProcedure
  {
    #region Parameters
    // Tunable parameters
    protected VFValue m_VIH = new VFValue("Tested VIH", 0.0, UnitType.Voltage);
    protected VFValue m_VIL = new VFValue("Tested VIL", 0.0, UnitType.Voltage);
    /// <summary>
    /// These complementary levels drive the side not under test. OnCreate overrides them to 0.980
    /// and 0.450 when the station has no switch.
    /// </summary>
    protected VFValue m_VIHc = new VFValue("VIH during VIL test", 1.2, UnitType.Voltage);
    protected VFValue m_VILc = new VFValue("VIL during VIH test", 0.0, UnitType.Voltage);
    /// <summary>
    /// The amplitude sweep runs from 0 up to this peak value in steps of m_StepSize.
    /// </summary>
    protected VFValue m_InterferenceAmplitude = new VFValue("Max Interference Amplitude", 0.05, UnitType.Voltage);
    /// <summary>
    /// OnCreate replaces this default with a value derived from the default T_Lpx timing.
    /// </summary>
    protected VFValue m_InterferenceFrequency = new VFValue("Interference Frequency", 8.7e6, UnitType.Frequency);
    protected VFValue m_StepSize = new VFValue("Interference Step Size", 5e-3, UnitType.Voltage);
    /// <summary>
    /// Current peak interference amplitude; each phase starts it at 0.
    /// </summary>
    protected VFValue m_MeasValue = new VFValue("Measured Value", 0, UnitType.Voltage);
    #endregion Parameters
    #region Members
    /// <summary>
    /// True for the n variant. It selects complementary instead of ordinary sine interference and
    /// gives the table its n suffix.
    /// </summary>
    protected bool m_Complement;
    /// <summary>
    /// True during the VIH phase and false during the VIL phase; AddResults clears it when the VIH
    /// phase ends.
    /// </summary>
    protected bool m_TestVIH = true;
    /// <summary>
    /// Holds the product's alignment setting while Init forces it off; CleanUp restores it.
    /// </summary>
    protected bool m_useNewAlignmentMethod;
    protected string m_ChannelName;
    #endregion Members
    #region Construction

    public LpVhystSensitivityDynamicProcedure(int procedureID, MipiChannelE testedChannel, bool normal)
      : base(procedureID, testedChannel, "V_HYST")
    {
      Name = "Test 2.1.4 V_HYST Dynamic " + ChannelName;
      if (normal)
      {
        Name = Name + "p";
      }
      else
      {
        Name = Name + "n";
      }
      m_Complement = !normal;

      Description = "This procedure tests the LPInput Hysterisis Voltage Dynamic method.";
    }

    #endregion Construction

    #region Procedure implementation
    #region OnCreate

    public override bool OnCreate ()
    {
      m_TestHsBer = false;

      m_TestMode = MipiTestModeE.LP;

      if (!base.OnCreate())
      {
        return false;
      }

      m_ChannelName = ChannelName;
      this.Name = this.Name.Replace(ChannelName, m_ChannelName);
      TableName = "V_HYST Measurement " + m_ChannelName;

      if (m_Complement)
      {
        TableName = TableName + "n";
      }
      else
      {
        TableName = TableName + "p";
      }

      VFSpecification specVIH = Product.GetSpec("V_IH");

      VFSpecification specVIL = Product.GetSpec("V_IL");

      if (!Station.SwitchAvailable)
      {
        m_VILc.SetValueAndDefault(0.450);
        m_VIHc.SetValueAndDefault(0.980);
      }

      // The frequency is 1/(2.3·T_Lpx), rounded to whole kHz. Example: T_Lpx of 50 ns gives 1/115
      // ns = 8.695652 MHz, which is stored as 8.696e6 Hz.
      m_InterferenceFrequency.SetValueAndDefault(Math.Round((1 / (2.3 * Product.DefaultTiming.T_Lpx)) / 1e6,3) * 1e6);
      Properties.Add(m_InterferenceFrequency);
      Properties.Add(m_InterferenceAmplitude);
      Properties.Add(m_StepSize);
      Properties.Add(m_VIH);
      // The tested and complementary levels are shown read-only here; SetParameter sets the tested
      // values.
      m_VIH.Visibility = VFVisibilityE.ReadOnly;
      Properties.Add(m_VILc);
      m_VILc.Visibility = VFVisibilityE.ReadOnly;
      Properties.Add(m_VIL);
      m_VIL.Visibility = VFVisibilityE.ReadOnly;
      Properties.Add(m_VIHc);
      m_VIHc.Visibility = VFVisibilityE.ReadOnly;
      m_Steps.Visibility = VFVisibilityE.Editable;
      
      m_SetupFile.SetValueAndDefault("DynamicHyst");
      return true;
    }

    #endregion OnCreate

    #region Init

    protected override bool Init ()
    {
      // The alignment setting is saved before it is forced off, so that CleanUp can restore it.
      m_useNewAlignmentMethod = Product.UseNewAlignmentMethod;
      Product.UseNewAlignmentMethod = false;

      m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";      
      m_ComplianceHsPatternFile.Value = "";

      m_TestMode = MipiTestModeE.LP;

      // Interference is enabled with a 0 V amplitude before base.Init runs.
      m_DPhyEditor.EnableSignalInterference(true);
      m_MeasValue.Value = 0;
      SetInterference();

      MipiLevels mipiLevels;
      MipiLevels origLevels;

      // While base.Init runs, m_DefaultLevels is swapped for levels that use the complementary
      // values on both sides. It is restored afterwards, on both success and failure.
      mipiLevels = m_DefaultLevels;
      origLevels = m_DefaultLevels;

      mipiLevels.V_OLn = m_VILc.Value;
      mipiLevels.V_OHn = m_VIHc.Value;
      mipiLevels.V_OLp = m_VILc.Value;
      mipiLevels.V_OHp = m_VIHc.Value;

      m_DPhyEditor.SetLevels("All", mipiLevels, true);
      m_DefaultLevels = mipiLevels;
      m_TestVIH = true;

      if (!base.Init())
      {
        m_DefaultLevels = origLevels;
        return false;
      }

      m_DefaultLevels = origLevels;


      if (!Offline)
      {
        if (LevelsCalTablesOffline(ChannelName, true, true))
        {
          return false;
        }
      }

      // The tested VIH must be above the tested VIL; otherwise a blocking dialog is shown and Init
      // fails.
      if (m_VIH.Value <= m_VIL.Value)
      {
        AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        VFSynchronizedUserActionForm actionForm = new VFSynchronizedUserActionForm(autoResetEvent);
        actionForm.SetText("Mimimum VIH smaller than maximum VIL, please check given values");
          actionForm.SetTitle("User action required");
          actionForm.SetButtonText("OK");

          actionForm.ShowDialog();
        return false;
      }
      // The VIH phase starts here: the high level becomes the tested VIH while the low level stays
      // at the complementary VIL.
      m_TestPassed = true;
      mipiLevels.V_OHp = m_VIH.Value;
      mipiLevels.V_OHn = m_VIH.Value;
      m_DPhyEditor.SetLevels("All", mipiLevels, true);
      m_ComplianceMode = Product.ComplianceMode;

      if (!Apply())
      {
        Log(VFLogSeverityTypeE.Critical, "Measurement values was not applied");
        return false;
      }

      GenerateStepMessage();

      // NaN marks that no amplitude has passed yet in the new run.
      m_MaxPassed = double.NaN;
      m_MinPassed = double.NaN;

      return true;
    }

    #endregion 
    #region step specific actions

    /// <summary>
    /// The message names the phase and the current peak amplitude; Step passes it to TestBer.
    /// </summary>
    private void GenerateStepMessage()
    {
      StepMessage = "Testing ";
      if (m_TestVIH)
      {
        StepMessage += "VHYST-VIH with ";
      }

      else
      {
        StepMessage += "VHYST-VIL with ";
      }

      StepMessage += m_MeasValue.ToString();
      StepMessage += " (pk) interference";
    }
    #endregion step specific actions
    #region Step

    protected override bool Step (VFSequenceStepInfo sequenceStepInfo)
    {
      if (!base.Step(sequenceStepInfo))
      {
        return false;
      }

      // Each step starts as Incomplete; an abort returns true without measuring.
      Result.Value = ProcedureResultType.Incomplete;
      if (Abort)
      {
        return true;
      }

      // The current amplitude is programmed and applied before measuring.
      SetInterference();
      if (!Apply())
      {
        Log(VFLogSeverityTypeE.Critical, "Interference couldn't be applied");
        return false;
      }
      
      double ber = TestBer(m_BerLimit.Value, StepMessage, true);

      if (ber > 1)
      {
        // Check if interference was at 0 V, which happens sometimes. In that case, repeat measurement, otherwise ber value was not correct.
        if (m_MeasValue.Value <= m_InterferenceAmplitude.Value - 0.005)
        {
          ber = 0; // Repeat in the end of the step process
        }
        else
        {
          ber = 0.5; // Signalise that the test was excecuted once more
        }
      }

      // A pass records the amplitude as the highest passed and asks NextStep for another
      // amplitude. A fail records it as the lowest failed and ends the phase.
      if (ber <= m_BerLimit.Value)
      {
        m_MaxPassed = m_MeasValue.Value;
        // When NextStep returns false it has already called NextState. After the VIH phase, that
        // switches the levels and requests the first VIL step; AddResults then records the
        // finished phase.
        if (NextStep(true)) // Create a further step
        {
          FireNextStepRequest();
        }
        else // End last step and add Results
        {
          AddResults();
          m_MaxPassed = double.NaN;
          m_MinFailed = double.NaN;
        }
      }
      else
      {
        m_MinFailed = m_MeasValue.Value;
        if (NextStep(false))
        {
          FireNextStepRequest();
        }
        else
        {
          AddResults();
          // The values are cleared so the next sweep reports only its own.
          m_MaxPassed = double.NaN;
          m_MinFailed = double.NaN;
          // After the VIH phase, AddResults has cleared m_TestVIH, so the regenerated message
          // names VIL.
          GenerateStepMessage();
        }
      }

      return true;
    }

    /// <summary>
    /// Only a pass can continue a phase. Rounding to 4 decimals keeps accumulated floating error
    /// from adding an extra step at the maximum. Example: a 0.05 V maximum with 5 mV steps gives
    /// amplitudes 0, 0.005 … 0.05, eleven steps if all pass, and the phase ends at 0.05.
    /// </summary>
    protected virtual bool NextStep(bool previousTestResult)
    {
      if (previousTestResult)
      {
        if (Math.Round(m_MeasValue.Value, 4) < m_InterferenceAmplitude.Value)
        {
          m_MeasValue += m_StepSize;
          GenerateStepMessage();
          return true;
        }
        else
        {
          NextState();
        }
      }
      else
      {
        NextState();
      }
      return false;
    }

    /// <summary>
    /// After the VIL phase this does nothing. After the VIH phase it resets the amplitude, sets the
    /// low level to the tested VIL and the high level to the complementary VIH, then requests the
    /// next step. It does not change m_TestVIH; AddResults clears it right after.
    /// </summary>
    protected virtual void NextState()
    {
      if (!m_TestVIH)
      {
        return; //end after second round
      }
      m_MeasValue.Value = 0;
      MipiLevels mipiLevels;

      mipiLevels = m_DefaultLevels;

      // The low levels change to the tested VIL; the high levels take the complementary VIH.
      mipiLevels.V_OLp = m_VIL.Value;
      mipiLevels.V_OLn = m_VIL.Value;
      mipiLevels.V_OHp = m_VIHc.Value;
      mipiLevels.V_OHn = m_VIHc.Value;
      m_DPhyEditor.SetLevels("All", mipiLevels, true);
      GenerateStepMessage();
      FireNextStepRequest();
    }

    /// <summary>
    /// Called once per phase, with m_TestVIH still showing the phase that just finished.
    /// </summary>
    protected virtual void AddResults()
    {
      if (m_TestVIH)
      {
        

        m_TestVIH = false;
        AddEntry(m_TableName, "Max Passed Interference VIH (pk)", m_MaxPassed);
        AddEntry(m_TableName, "Min Failed Interference VIH (pk)", m_MinFailed);
        // Amplitudes are rounded to mV before the spec check. A VIH maximum below the spec marks
        // the run failed early; otherwise the result stays Incomplete until the VIL phase.
        if (Math.Round(m_MaxPassed, 3) < Product.GetSpec("V_HYST").MinAbsolute.Value)
        {
          m_TestPassed = false;
          Result.Value = ProcedureResultType.Failed;
        }
      }
      else
      {
        
        AddEntry(m_TableName, "Max Passed Interference VIL (pk)", m_MaxPassed);
        AddEntry(m_TableName, "Min Failed Interference VIL (pk)", m_MinFailed);
        // The run passes only if the VIL maximum also reaches the spec and the VIH phase did not
        // fail. Example: spec 0.025 V, VIH maximum 0.030 V and VIL maximum 0.020 V give Failed.
        if (Math.Round(m_MaxPassed, 3) >= Product.GetSpec("V_HYST").MinAbsolute.Value && m_TestPassed)
        {
          m_TestPassed = true;
          Result.Value = ProcedureResultType.Passed;
        }
        else
        {
          m_TestPassed = false;
          Result.Value = ProcedureResultType.Failed;
        }

        AddEntry(m_TableName, "Min Spec (pk)", Product.GetSpec("V_HYST").MinAbsolute.Value);
        // Only the VIL phase writes the spec and the single pass/fail verdict for the row.
        AddResult(m_TableName, m_TestPassed);
      }
    }
    #endregion Step
    #region InitGraphTable

    /// <summary>
    /// Columns cover both phases plus the spec minimum, with one pass/fail column for all of them.
    /// </summary>
    protected override bool InitGraphTable()
    {
      m_GraphTable = new VFGraphTable(m_TableName);
      m_GraphTable.Caption = m_TableName;
      m_GraphTable.Title = m_GraphTable.Caption;
      m_GraphTable.SubTitle = Name;
      m_GraphTable.AddFurtherColumn("Max Passed Interference VIH (pk)", UnitType.Voltage, -3, 0, 12, true);
      m_GraphTable.AddFurtherColumn("Min Failed Interference VIH (pk)", UnitType.Voltage, -3, 0, 12, true);
      m_GraphTable.AddFurtherColumn("Max Passed Interference VIL (pk)", UnitType.Voltage, -3, 0, 12, true);
      m_GraphTable.AddFurtherColumn("Min Failed Interference VIL (pk)", UnitType.Voltage, -3, 0, 12, true);
      m_GraphTable.AddFurtherColumn("Min Spec (pk)", UnitType.Voltage, -3, 0, 12, true);
      m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY; ;

      if (!InitTableData(m_GraphTable))
      {
        Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
        return false;
      }
      return true;
    }

    #endregion InitGraphTable


    #endregion Procedure implementation

    /// <summary>
    /// Sets the tested VIH or VIL together with its default; any other name throws.
    /// </summary>
    internal void SetParameter(string paramName, double value)
    {
      switch (paramName)
      {
        case "V_IH":
          m_VIH.SetValueAndDefault(value);
          break;
        case "V_IL":
          m_VIL.SetValueAndDefault(value);
          break; 
        default:
          throw new Exception("Wrong parameter");
      }
    }
 
    /// <summary>
    /// Uses complementary or ordinary sine depending on the variant. Half of m_MeasValue is passed
    /// as the amplitude, so a peak value of 0.050 V is sent as 0.025.
    /// </summary>
    private void SetInterference()
    {
      m_DPhyEditor.EnableSignalInterference(true);
      
      if (m_Complement)
      {
        m_DPhyEditor.SetSignalInterference(ChannelName, MipiSignalType.SinusComplementary, DPhyModeE.HSpeed, m_MeasValue.Value / 2, m_InterferenceFrequency.Value, true);
      }
      else
      {
        m_DPhyEditor.SetSignalInterference(ChannelName, MipiSignalType.SinusOrdinary, DPhyModeE.HSpeed, m_MeasValue.Value / 2, m_InterferenceFrequency.Value, true);
      }
    }

    /// <summary>
    /// The alignment setting is restored and interference is switched off and disabled before the
    /// base clean-up.
    /// </summary>
    protected override bool CleanUp(bool sequenceComplete)
    {
      Product.UseNewAlignmentMethod = m_useNewAlignmentMethod;
      m_DPhyEditor.SetSignalInterference(ChannelName, MipiSignalType.Off, DPhyModeE.BOTH, 0, 50e-6, false);
      m_DPhyEditor.EnableSignalInterference(false);
      return base.CleanUp(sequenceComplete);
    }
  }
}
