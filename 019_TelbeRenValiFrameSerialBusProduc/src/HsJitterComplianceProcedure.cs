/*
 * Runs a common-mode voltage sweep on a C-PHY channel while the pattern generator adds combined
 * stress: rise/fall time, ISI from a six-port S-parameter file, DCD and sinusoidal jitter.
 * OnCreate loads the eye-opening calibration tables, takes the stress settings and eye targets
 * from them, and exposes these as expert-only properties. Init checks the calibrations, programs
 * the stress and turns the eye-height target into a differential swing (m_TargetVoltage). After
 * that, each Step places the high and low levels around the current common-mode point. NextStep
 * advances m_TestRange, clamping to spec boundaries and logging each point, and NextState turns
 * the latched m_TestPassed into the verdict. CleanUp removes all stress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
  public class HsJitterComplianceProcedure : CPhyVoltageMeasurementProcedure
  {
    /// <summary>
    /// Per-wire levels that SetLevels writes to all three wires; each Step recomputes them around
    /// the current common-mode value.
    /// </summary>
    private double m_testedHigh;
    private double m_testedLow;
    private double m_testedMid;
    /// <summary>
    /// One-element arrays created in CheckRequiredCalibrations; only index 0 is read.
    /// </summary>
    protected VFCalTable1dim[] m_EyeHeightCalTable;
    protected VFCalTable1dim[] m_JitterAmplitudeCalTable;
    protected VFCalTable1dim m_TrtfCalTable;
    protected VFCalTable1dim m_SJCalTable;
    protected VFCalTable1dim m_ISICalTable;
    protected VFCalTable1dim m_DCDCalTable;
    /// <summary>
    /// Differential swing found by looking up the eye-height target in the eye-height calibration
    /// table; Step spreads it as a quarter above and below the common mode.
    /// </summary>
    protected double m_TargetVoltage;
    /// <summary>
    /// Stored as a fraction of the HS bit period; Init divides it by m_HsFrequency to get seconds.
    /// </summary>
    protected VFValue m_Trtf = new("Eye Closure Target", 0.135, 0, 1, UnitType.NoUnit);
    protected VFString m_SParameter6 = new("Six Port S-Parameter File", "SParam.s6p");
    protected VFValue m_JitterFrequency = new("SJ Frequency", 2.4E+08, 0, 1500000000, UnitType.Frequency);
    protected VFValue m_JitterAmplitude = new("SJ Amplitude", 0, 0, 1000000000, UnitType.NoUnit);
    /// <summary>
    /// Passed to SetDCD in Init; OnCreate seeds it from the initial point of the jitter calibration
    /// table.
    /// </summary>
    protected VFValue m_DCD = new("ISI", 0, -0.5, 1, UnitType.NoUnit);
    protected VFValue m_EyeHeightTarget = new("Eye Height Target", 0.04, 0, 1, UnitType.Voltage);
    protected VFValue m_EyeWidthTarget = new("Eye Width Target", 0.4, 0, 1, UnitType.NoUnit);
    protected VFValue m_HsFrequency = new("HS Frequency", 0.0, UnitType.Frequency);
    /// <summary>
    /// The HS frequency stored here is used both for the TRTF conversion in Init and for the
    /// calibration directory name in CheckRequiredCalibrations.
    /// </summary>
    public HsJitterComplianceProcedure(int procedureID, CPhyChannelE testedChannel, double hsFrequency) : base(procedureID, testedChannel, "Jitter")
    {
      Name = "Test 2.3.3 Jitter Tolerance " + ChannelName;
      Description = "This procedure test the worst case HS Eye opening.";
      m_HsFrequency.Value = hsFrequency;
    }
    public override bool OnCreate()
    {
      if (!base.OnCreate())
      {
        return false;
      }
      m_TestMode = MipiTestModeE.HS;
      // Called without a dialog and its result ignored; it is needed here because it creates and
      // loads m_JitterAmplitudeCalTable, which is indexed right below. m_JitterAmplitude still
      // holds its initializer value of 0 at this point, so the SJ table is not fetched on this
      // call.
      CheckRequiredCalibrations(false);
      // The stress settings and eye targets are taken from the table, as both value and default,
      // only when it carries a "trtf" parameter; otherwise the field initializers stay.
      VFString calPara = m_JitterAmplitudeCalTable[0].GetParameter("trtf");
      if (calPara != null)
      {
        m_Trtf.SetValueAndDefault(Convert.ToDouble(calPara.Value));
        m_SParameter6.SetValueAndDefault(m_JitterAmplitudeCalTable[0].GetParameter("sparam6").Value);
        m_JitterAmplitude.SetValueAndDefault(Convert.ToDouble(m_JitterAmplitudeCalTable[0].GetParameter("sja").Value));
        m_JitterFrequency.SetValueAndDefault(Convert.ToDouble(m_JitterAmplitudeCalTable[0].GetParameter("sjf").Value));
        m_JitterAmplitudeCalTable[0].GetInitial(0, out double dummyInitialX, out double dcd);
        m_DCD.SetValueAndDefault(dcd);
        m_EyeWidthTarget.SetValueAndDefault(Convert.ToDouble(m_JitterAmplitudeCalTable[0].GetParameter("widthTarget").Value));
        m_EyeHeightTarget.SetValueAndDefault(Convert.ToDouble(m_JitterAmplitudeCalTable[0].GetParameter("heightTarget").Value));
      }
      // Two steps, so the sweep in Init visits the maximum and the minimum common mode.
      m_Steps.SetValueAndDefault(2);
      // These stress and target settings stay editable in expert mode and are left out of the
      // report.
      m_Trtf.Visibility = VFVisibilityE.EditableInExpertModeButNotVisibleInReport;
      m_SParameter6.Visibility = VFVisibilityE.EditableInExpertModeButNotVisibleInReport;
      m_JitterFrequency.Visibility = VFVisibilityE.EditableInExpertModeButNotVisibleInReport;
      m_JitterAmplitude.Visibility = VFVisibilityE.EditableInExpertModeButNotVisibleInReport;
      m_DCD.Visibility = VFVisibilityE.EditableInExpertModeButNotVisibleInReport;
      m_EyeHeightTarget.Visibility = VFVisibilityE.EditableInExpertModeButNotVisibleInReport;
      m_EyeWidthTarget.Visibility = VFVisibilityE.EditableInExpertModeButNotVisibleInReport;

      Properties.Add(m_Trtf);
      Properties.Add(m_SParameter6);
      Properties.Add(m_JitterFrequency);
      Properties.Add(m_JitterAmplitude);
      Properties.Add(m_DCD);
      Properties.Add(m_EyeHeightTarget);
      Properties.Add(m_EyeWidthTarget);

      // Replaces the base class min/max properties with common-mode bounds of 0.175 V and 0.31 V,
      // each limited to ±2 V.
      Properties.Remove(m_MinValue);
      Properties.Remove(m_MaxValue);
      m_MinValue = new("Minimum Tested Common Mode", 0.175, -2, +2, UnitType.Voltage);
      m_MaxValue = new("Maximum Tested Common Mode", 0.31, -2, +2, UnitType.Voltage);
      Properties.Add(m_MinValue);
      Properties.Add(m_MaxValue);
      m_TestMaxLimit = true;
      // With m_SingleScan true, NextState skips its second-sweep branch and goes straight to the
      // verdict.
      m_SingleScan = true;

      //Current common mode level settings
      m_testedHigh = Product.DefaultLevels.V_AHigh;
      m_testedLow = Product.DefaultLevels.V_ALow;
      m_testedMid = Product.DefaultLevels.V_AMid;
      return true;
    }


    protected override bool CleanUp(bool sequenceComplete)
    {
      // Turns off jitter, ISI and DCD stress and puts TRTF back to the default timing at the end,
      // so later procedures do not inherit them.
      m_CPhyPatternGenerator.SetSJitter(false, 0, 100000000);
      m_CPhyPatternGenerator.SetISIState(false);
      m_CPhyPatternGenerator.SetDCD(false, 0);
      m_CPhyPatternGenerator.SetTRTF(true, Product.DefaultTiming.T_Trtf);
      return base.CleanUp(sequenceComplete);
    }

    /// <summary>
    /// Collects the names of missing calibrations. TRTF, SJ and DCD tables count as missing when
    /// present with two or fewer points, and ISI when present with none. A null table is not
    /// listed. Returns false only when showdialog is true and something is missing; with showdialog
    /// false it always returns true.
    /// </summary>
    private bool CheckRequiredCalibrations(bool showdialog = true)
    {
      List<string> missingCal = new List<string>();
      m_TrtfCalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.Trtf, Offline);
      if ((m_TrtfCalTable != null) && (m_TrtfCalTable.Count <= 2))
      {
        missingCal.Add("TRTF");
      }
      m_ISICalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ISI, Offline);
      if ((m_ISICalTable != null) && (m_ISICalTable.Count < 1))
      {
        missingCal.Add("ISI");
      }
      // The SJ table is fetched and checked only when a nonzero jitter amplitude is set.
      if (m_JitterAmplitude.Value != 0)
      {
        m_SJCalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.SJitter, Offline);
        if ((m_SJCalTable != null) && (m_SJCalTable.Count <= 2))
        {
          missingCal.Add("SJ");
        }
      }
      m_DCDCalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.DCD, Offline);
      if ((m_DCDCalTable != null) && (m_DCDCalTable.Count <= 2))
      {
        missingCal.Add("DCD");
      }
      m_EyeHeightCalTable = new VFCalTable1dim[1];
      m_JitterAmplitudeCalTable = new VFCalTable1dim[1];
      string dir = Path.Combine(VFDirectories.GetDirectory("Calibrations"), "CPhy");
      // Directory name from the truncated frequencies: HS 2.5e9 Hz and LP 10e6 Hz give
      // "HS2500LP10000".
      dir = Path.Combine(dir, "HS" + (int)(m_HsFrequency.Value / 1000000) + "LP" + (int)(m_CPhyPatternGenerator.CPhyTiming.LpFrequency / 1000));
      for (int i = 0; i < 1; i++)
      {
        m_JitterAmplitudeCalTable[i] = new VFCalTable1dim("EyeOpeningCalibrationJitter2" + m_testedChannel);
        m_CPhyPatternGenerator.LoadCalTable(m_JitterAmplitudeCalTable[i], dir, true);
        m_EyeHeightCalTable[i] = new VFCalTable1dim("EyeOpeningCalibrationVoltage" + m_testedChannel)
        {
          MonotonyX = MonotonyType.Increasing,
          MonotonyY = MonotonyType.Increasing
        };
        m_CPhyPatternGenerator.LoadCalTable(m_EyeHeightCalTable[i], dir, true);
      }
      bool missingCalTable = false;
      foreach (VFCalTable1dim table in m_JitterAmplitudeCalTable)
      {
        // The jitter table needs at least one point and the eye-height table at least two. A table
        // that is marked offline is rejected when the procedure is not running offline.
        if ((table == null) || (table.Count == 0))
        {
          missingCalTable = true;
        }
        if (table.IsOffline() && !Offline)
        {
          missingCalTable = true;
        }
      }
      foreach (VFCalTable1dim table in m_EyeHeightCalTable)
      {
        if ((table == null) || (table.Count < 2))
        {
          missingCalTable = true;
        }
        if (table.IsOffline() && !Offline)
        {
          missingCalTable = true;
        }
      }

      if (missingCalTable)
      {
        missingCal.Add("Eye Opening");
      }
      if (missingCal.Count != 0)
      {
        if (showdialog == true)
        {
          string caption = "Missing Calibrations";
          string message;
          if (missingCal.Count > 1)
          {
            message = "The following calibrations are missing: \n";
          }
          else
          {
            message = "The following calibration is missing: \n";
          }
          foreach (string mc in missingCal)
          {
            message += " - " + mc + "\n";
          }
          if (missingCal.Count > 1)
          {
            message += "\n Please run the calibrations first.";
          }
          else
          {
            message += "\n Please run the calibration first.";
          }
          // The critical log goes out before the dialog; returning false makes Init abort.
          Log(VFLogSeverityTypeE.Critical, "Missing calibration tables! Abort measurement!");
          // ReSharper disable once LocalizableElement
          VFMessageBox vfd = new(message, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
          vfd.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
          _ = vfd.ShowDialog();
          return false;
        }
      }
      return true;
    }

    protected override bool Init()
    {
      m_TableName = "Jitter Tolerance " + ChannelName;
      // Reasserted here, so single-scan behaviour holds even if it changed after OnCreate.
      m_SingleScan = true;
      if (!base.Init())
      {
        return false;
      }
      // Any missing levels calibration aborts before the stress calibrations are checked.
      if (CheckLevelsCalibrations(ChannelName, true, true).Count > 0)
      {
        Log(VFLogSeverityTypeE.Critical, "Missing levels calibration. Please run the levels calibrations first.");
        return false;
      }

      if (!CheckRequiredCalibrations(true))
      {
        return false;
      }
      VFCalTable1dim ISICalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ISI, Offline);
      VFCalTable1dim SJCalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.SJitter, Offline);


      //Common Mode
      m_TestRange.Start = Math.Round(m_MaxValue.Value, 3);
      m_TestRange.End = Math.Round(m_MinValue.Value, 3);
      if (m_TestRange.Start == m_TestRange.End)
      {
        m_TestRange.NumberOfSteps = 1;
      }
      else
      {
        m_TestRange.NumberOfSteps = m_Steps.Value;
      }

      // The first point becomes the current measurement and seeds both the minimum and maximum
      // tested values.
      m_TestRange.GetFirst(out double dummyFirst);
      m_MeasValue.Value = dummyFirst;
      m_MinSpec = m_MeasValue.Value;
      m_MaxSpec = m_MeasValue.Value;
      if (m_BinarySearch.Value)
      {
        m_ActualStepSize = m_MaxSpec - m_MinSpec;
      }

      //Stress  
      m_CPhyPatternGenerator.SetTRTF(true, m_Trtf.Value / m_HsFrequency.Value);
      m_CPhyPatternGenerator.SetISI(m_SParameter6.Value);
      m_JitterAmplitudeCalTable[0].GetInitialY(m_JitterFrequency.Value, out double dummyInitialY);
      m_CPhyPatternGenerator.SetISIState(true);
      m_CPhyPatternGenerator.SetDCD(true, m_DCD.Value);
      m_CPhyPatternGenerator.SetSJitter(true, m_JitterAmplitude.Value, m_JitterFrequency.Value);

      // A negative lookup result is treated as an invalid eye-height calibration and ends Init
      // with failure.
      m_EyeHeightCalTable[0].GetInitialX(m_EyeHeightTarget.Value, out m_TargetVoltage);
      if (m_TargetVoltage < 0)
      {
        Log(VFLogSeverityTypeE.Critical, "Invalid Eye Height Calibration, aborting");
        return false;
      }
      // Systems start only after every stress setting is programmed.
      StartSystems(true);
      StepMessage = "Testing Common Mode = " + m_MeasValue.ToFormattedNumberString();
      m_MinPassed = VFNumber.NotApplicable;
      m_MaxPassed = VFNumber.NotApplicable;
      return true;
    }

    protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
    {

      // Symmetric levels around the common mode: a common mode of 0.31 V with a target of 0.2 V
      // gives high 0.36 V, mid 0.31 V and low 0.26 V. SetLevels runs before base.Step so the
      // measurement sees them.
      m_testedHigh = m_MeasValue.Value + (m_TargetVoltage / 4);
      m_testedLow = m_MeasValue.Value - (m_TargetVoltage / 4);
      m_testedMid = m_MeasValue.Value;
      SetLevels();

      if (!base.Step(sequenceStepInfo))
      {
        // A failing base step marks the whole procedure failed.
        m_TestPassed = false;
        return false;
      }
      return true;
    }

    protected override bool InitGraphTable()
    {
      m_GraphTable = new VFGraphTable(m_TableName)
      {
        Caption = m_TableName
      };
      m_GraphTable.Title = m_GraphTable.Caption;
      m_GraphTable.SubTitle = "Verify the " + m_ParameterName + " tolerance";
      // Column names here must match the AddEntry names in AddResults.
      _ = m_GraphTable.AddFurtherColumn("V_CM", UnitType.Voltage, -3, 0, 8, true);
      _ = m_GraphTable.AddFurtherColumn("Min Passed V_CM", UnitType.Voltage, -3, 0, 8, true);
      _ = m_GraphTable.AddFurtherColumn("Min Tested V_CM", UnitType.Voltage, -3, 0, 8, true);
      _ = m_GraphTable.AddFurtherColumn("Max Passed V_CM", UnitType.Voltage, -3, 0, 8, true);
      _ = m_GraphTable.AddFurtherColumn("Max Tested V_CM", UnitType.Voltage, -3, 0, 8, true);
      m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

      if (!InitTableData(m_GraphTable))
      {
        Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
        return false;
      }
      return true;
    }


    protected override void AddResults()
    {
      // Writes the current common mode together with the passed and tested extremes for this row.
      AddEntry(m_TableName, "V_CM", m_MeasValue);
      AddEntry(m_TableName, "Max Passed V_CM", m_MaxPassed);
      AddEntry(m_TableName, "Max Tested V_CM", m_MaxSpec);
      AddEntry(m_TableName, "Min Passed V_CM", m_MinPassed);
      AddEntry(m_TableName, "Min Tested V_CM", m_MinSpec);
    }

    protected override void SetLevels()
    {
      // The same high/mid/low triplet goes to wires A, B and C and is applied to all channels at
      // once.
      CPhyLevels levels = m_CPhyPatternGenerator.CPhyLevels;
      levels.V_AHigh = m_testedHigh;
      levels.V_BHigh = m_testedHigh;
      levels.V_CHigh = m_testedHigh;
      levels.V_AMid = m_testedMid;
      levels.V_BMid = m_testedMid;
      levels.V_CMid = m_testedMid;
      levels.V_ALow = m_testedLow;
      levels.V_BLow = m_testedLow;
      levels.V_CLow = m_testedLow;
      m_CPhyPatternGenerator.SetLevels("All", levels, true);
    }

    protected override bool NextStep(bool previousTestResult)
    {
      // The sweep continues after a failure only outside compliance mode; in compliance mode the
      // first failure ends it.
      if (previousTestResult || !m_ComplianceMode)
      {
        if (m_TestRange.GetNext(out double testValue))
        {
          // When the next point would cross twice the spec's minimum absolute value, or its
          // maximum absolute value, the point is snapped onto that boundary and the range is moved
          // back one step. For example, with MinAbsolute 0.1, going from 0.25 to 0.175 crosses
          // 0.2, so 0.2 is tested.
          if (((testValue > (2 * m_Spec.MinAbsolute.Value)) && (m_MeasValue.Value < (2 * m_Spec.MinAbsolute.Value))) ||
              ((testValue < (2 * m_Spec.MinAbsolute.Value)) && (m_MeasValue.Value > (2 * m_Spec.MinAbsolute.Value))))
          {
            m_TestRange.GetPrevious(out double dummyPreviousTestValue);
            testValue = 2 * m_Spec.MinAbsolute.Value;
          }
          else if (((testValue > m_Spec.MaxAbsolute.Value) && (m_MeasValue.Value < m_Spec.MaxAbsolute.Value)) ||
              ((testValue < m_Spec.MaxAbsolute.Value) && (m_MeasValue.Value > m_Spec.MaxAbsolute.Value)))
          {
            m_TestRange.GetPrevious(out double dummyPreviousTestValue);
            testValue = m_Spec.MaxAbsolute.Value;
          }
          m_MeasValue.Value = testValue;
          StepMessage = "Testing Common Mode = " + m_MeasValue.ToFormattedNumberString();

          // Results for the point just measured are logged by stepping the range back, writing the
          // row and the pass flag, then stepping forward again. This leaves m_MeasValue on the
          // next point when FireNextStepRequest triggers the next Step.
          m_TestRange.GetPrevious(out testValue);
          m_MeasValue.Value = testValue;
          AddResults();
          AddResult(m_TableName, previousTestResult);
          // Latches failure: once m_TestPassed is false it stays false, whatever later points
          // return.
          m_TestPassed = !m_TestPassed ? false : previousTestResult;
          m_TestRange.GetNext(out testValue);
          m_MeasValue.Value = testValue;
          FireNextStepRequest();
          return true;
        }
        else
        {
          // Range exhausted: the final point's result is recorded and returning false ends the
          // sweep.
          AddResult(m_TableName, previousTestResult);
          m_TestPassed = !m_TestPassed ? false : previousTestResult;
          return false;
        }
      }
      else
      {
        // Compliance-mode failure: the procedure is marked failed, the result is recorded and the
        // sweep stops.
        m_TestPassed = false;
        AddResult(m_TableName, previousTestResult);
        return false;
      }
    }
    protected override void NextState()
    {
      // Second sweep, from the spec's lower limit down to the minimum common mode; it runs only
      // when single-scan is off.
      if (m_TestMaxLimit && !m_SingleScan)
      {
        m_TestMaxLimit = false;

        m_TestRange.Start = m_Spec.GetLowerLimit(new VFValue(0, UnitType.Voltage));
        m_TestRange.End = m_MinValue.Value;
        if (m_TestRange.Start == m_TestRange.End)
        {
          m_TestRange.NumberOfSteps = 1;
        }
        else
        {
          m_TestRange.NumberOfSteps = m_Steps.Value;
        }
        m_TestRange.GetFirst(out double dummyFirst);
        m_MeasValue.Value = dummyFirst;

        m_MinPassed = m_StartValue.Value;
        StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue.Value.ToString("0.###") + " V";
        FireNextStepRequest();
      }
      else if (m_TestPassed)
      {
        Result.Value = ProcedureResultType.Passed;
      }
      else if (((m_TestMinLimit && ((m_MinSpec <= m_Spec.MinAbsolute.Value) && (m_MinSpec != m_TestRange.End))) ||
                ((m_TestMaxLimit && ((m_MaxSpec >= m_Spec.MaxAbsolute.Value) && (m_MaxSpec != m_TestRange.End))))))
      {
        Result.Value = ProcedureResultType.Incomplete;
      }
      else
      {
        Result.Value = ProcedureResultType.Failed;
      }
    }
    /// <summary>
    /// Overwrites the stress settings and eye targets without changing their defaults. They take
    /// effect when Init programs the generator; a nonzero jitter amplitude set here also makes
    /// CheckRequiredCalibrations check the SJ table.
    /// </summary>
    internal void SetParameters(double jitterAmplitudeValue, double jitterFrequencyValue, double appliedDCDValue, string sParam6, double eyeHeightTarget, double eyeWidhtTarget)
    {
      m_DCD.Value = appliedDCDValue;
      m_JitterAmplitude.Value = jitterAmplitudeValue;
      m_JitterFrequency.Value = jitterFrequencyValue;
      m_SParameter6.Value = sParam6;
      m_EyeHeightTarget.Value = eyeHeightTarget;
      m_EyeWidthTarget.Value = eyeWidhtTarget;
    }
  }
}
