/*
 * Runs the LP receiver e-spike rejection test as a stepped sweep over spike energy. OnCreate loads
 * the logic thresholds from the e-spike calibration when present and exposes the sweep limits.
 * Init restarts the sweep at the minimum energy and, online, checks the calibrations. Each Step
 * measures the bit error rate at the current energy: while it passes and the energy is below the
 * maximum, Step raises the energy and requests another step. The first failure, or reaching the
 * maximum, records the highest passing energy against the spec maximum.
 * SetEnergyAndGenerateStepMessage programs the spike for Init and Step, and CleanUp switches it
 * off and restores default timing.
 */
using System;
using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
  /// <summary>
  /// This class/procedure tests the lp input pulse rejection.
  /// </summary>
  public class LpPulseRejectionProcedure : MipiMeasurementProcedure
  {
    #region Parameters
    // Tunable parameters
    protected VFValue m_LpVol = new VFValue ("V_OL Threshold", 0.550, -2, 2, UnitType.Voltage);
    /// <summary>
    /// These are the thresholds the user sees. OnCreate overwrites them with the calibration's
    /// Logic1 and Logic0 values when those exist, and SetParameters can also set them. Only one of
    /// the two is shown, depending on spike polarity.
    /// </summary>
    protected VFValue m_LpVoh = new VFValue ("V_OH Threshold", 0.880, -2, 2, UnitType.Voltage);
    /// <summary>
    /// This is the energy of the spike currently programmed. Init starts it at m_MinPulseEnergy and
    /// Step raises it toward m_MaxPulseEnergy.
    /// </summary>
    protected VFValue m_PulseEnergy = new VFValue ("Pulse Energy", 3.000e-10, -2, 2, UnitType.VoltSec);
    /// <summary>
    /// The minimum and maximum both default to the same value, so by default the sweep tests a
    /// single energy and then ends.
    /// </summary>
    protected VFValue m_MinPulseEnergy = new VFValue ("Min Pulse Energy", 3.000e-10, -2, 2, UnitType.VoltSec);
    protected VFValue m_MaxPulseEnergy = new VFValue ("Max Pulse Energy", 3.000e-10, -2, 2, UnitType.VoltSec);
    protected VFValue m_MeasValue = new VFValue ("Measured Value", 3.000e-10, UnitType.VoltSec);
    /// <summary>
    /// Set once by the constructor and stored as a hidden property; it chooses the spike mode, the
    /// visible threshold and the table names.
    /// </summary>
    protected VFBoolean m_PosSpikes = new VFBoolean ("Positive Spikes", true);
    // Hidden parameters (from other procedures)
    protected VFValue m_LPHighThreshold = new VFValue ("Logical 1 Threshold Line A", 0.740, -2, 2, UnitType.Voltage);
    /// <summary>
    /// These line thresholds are passed to the e-spike generator together with the energy; they are
    /// not added to the property list here.
    /// </summary>
    protected VFValue m_LPLowThreshold = new VFValue ("Logical 0 Threshold Line A", 0.100, -2, 2, UnitType.Voltage);
    #endregion Parameters
    #region Members
    protected bool m_SpecValueTested;
    #endregion Members
    #region Construction

    /// <summary>
    /// posSpikes picks the test name and is kept in m_PosSpikes for the rest of the procedure.
    /// </summary>
    public LpPulseRejectionProcedure (int procedureID, MipiChannelE testedChannel, bool posSpikes)
        : base (procedureID, testedChannel, "PeakRejection")
    {
      if (posSpikes)
      {
        base.Name = "Test 2.1.6 LP-RX Input pos. Pulse Rejection (e_spike) " + ChannelName;
      }
      else
      {
        base.Name = "Test 2.1.6 LP-RX Input neg. Pulse Rejection (e_spike) " + ChannelName;
      }
      
      this.Description = "This procedure test the pulse rejection capability.";
      m_PosSpikes.Value = posSpikes;
    }

    #endregion Construction

    #region Procedure implementation
    #region OnCreate

    public override bool OnCreate ()
    {
      m_TestMode = MipiTestModeE.LP;

      if (!base.OnCreate())
      {
        return false;
      }

      // Get the logic thresholds from calibration
      VFCalTable2dim[] tables = (VFCalTable2dim[])Station.GetCalibrationTable (ChannelName, MipiCalibrationTypeE.ESpike);

      // Only the first returned calibration table is read; a null entry leaves the default
      // thresholds in place.
      VFCalTable table = tables[0];
      if (table != null)
      {
        object value = table.GetParameter ("Logic1");

        if (value != null)
        {
          // The parameter is converted through its string form, and the result also becomes the
          // new default value.
          m_LpVoh.SetValueAndDefault (Convert.ToDouble (value.ToString ()));
        }

        value = table.GetParameter ("Logic0");

        if (value != null)
        {
          m_LpVol.SetValueAndDefault (Convert.ToDouble (value.ToString ()));
        }
      }

      // Positive spikes expose the V_OL threshold and negative spikes expose the V_OH threshold;
      // the other one stays off the property list.
      if (m_PosSpikes.Value)
      {
        Properties.Add (m_LpVol);
      }
      else
      {
        Properties.Add (m_LpVoh); 
      }
      Properties.Add (m_MinPulseEnergy);
      Properties.Add (m_MaxPulseEnergy);

      // The polarity flag is kept with the properties but hidden from the user.
      m_PosSpikes.Visibility = VFVisibilityE.NotVisible;
      Properties.Add (m_PosSpikes);

      return true;
    }

    #endregion OnCreate
    #region Init

    protected override bool Init ()
    {
      TableName = "RX input pulse rejection " + ChannelName;
      m_TestMode = MipiTestModeE.LP;
      m_ComplianceMode = Product.ComplianceMode;
      
      m_ComplianceHsPatternFile.Value = "";
      m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat"; 

      m_TestHsBer = false;

      // The sweep restarts at the minimum energy with nothing passed yet, so a failure on the
      // first step reports a maximum passed of 0.
      m_PulseEnergy.Value = m_MinPulseEnergy.Value;
      m_SpecValueTested = false;
      m_MaxPassed = 0;

      if (!base.Init ())
        return false;

      // Offline runs skip both calibration checks. Online, a missing levels calibration or an
      // offline e-spike table stops the procedure before any step runs.
      if (!Offline)
      {
        if (LevelsCalTablesOffline(ChannelName, true, false))
        {
          return false;
        }

        VFCalTable2dim[] tables = (VFCalTable2dim[])Station.GetCalibrationTable (ChannelName, MipiCalibrationTypeE.ESpike);
        if (tables[0].IsOffline ())
        {
          Log (VFLogSeverityTypeE.Critical, "Missing e-Spike calibration. Please run the e-Spike calibrations first.");

          return false;
        }
      }

      m_MeasValue.Value = m_Spec.MinAbsolute.Value;

      // Programs the first spike at the minimum energy, so the first Step measures it.
      SetEnergyAndGenerateStepMessage ();
      return true;
    }

    #endregion Init
    #region InitGraphTable

    protected override bool InitGraphTable ()
    {
      // The table name carries P or N, so the positive and negative runs write separate tables.
      if (m_PosSpikes.Value)
      {
        TableName = m_ParameterName + "P Tolerance_" + ChannelName;
      }
      else
      {
        TableName = m_ParameterName + "N Tolerance_" + ChannelName;
      }
      m_GraphTable = new VFGraphTable (m_TableName);
      m_GraphTable.Caption = m_TableName;
      m_GraphTable.Title = m_GraphTable.Caption;
      if (m_PosSpikes.Value)
      {
        m_GraphTable.SubTitle = "Verify the pos. LP Pulse Rejection";
      }
      else
      {
        m_GraphTable.SubTitle = "Verify the neg. LP Pulse Rejection";
      }
      m_GraphTable.AddFurtherColumn("Max Passed", UnitType.VoltSec, -12, 0, 8, true);
      m_GraphTable.AddFurtherColumn("Max Spec", UnitType.VoltSec, -12, 0, 8, true);
      m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY; 

      if (!InitTableData(m_GraphTable))
      {
        Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
        return false;
      }
      AttachViewer(false);
      return true;
    }

    #endregion InitGraphTable

    #region Step

    protected override bool Step (VFSequenceStepInfo sequenceStepInfo)
    {     
      if (!base.Step (sequenceStepInfo))
      {
        return false;
      }
      // Generation is stopped and the result reset to Incomplete before each step; an abort
      // returns true with the result left Incomplete.
      StopSystems();
      Result.Value = ProcedureResultType.Incomplete; 
      if (Abort)
      {
        return true;
      }

      SetLevels();

      double specValue = m_Spec.MaxAbsolute.Value;

      if (!Apply())
      {
        Log(VFLogSeverityTypeE.Critical, "Measurement values was not applied");
        return false; 
      }

      double ber = TestBer(m_BerLimit.Value, m_PulseEnergy.ToFormattedNumberString());

      // A return of 2 from TestBer is mapped to 0, so that outcome counts as passing.
      if (ber == 2)
      {
        ber = 0;
      }

      // On a pass, the current energy becomes the highest passed. The sweep only continues while
      // that energy is still below the maximum.
      if (ber <= m_BerLimit.Value)
      {
        m_MaxPassed = m_PulseEnergy.Value;
        if (m_PulseEnergy.Value < m_MaxPulseEnergy.Value)  //create a new step
        {
          // Energies are spread evenly over m_Steps points from min to max, indexed by the step
          // count. Example: min 1e-10, max 5e-10 and m_Steps 5 give a spacing of 1e-10, so at step
          // count 0 the next energy is 2e-10. With one step or fewer, the sweep jumps straight to
          // the maximum.
          if (m_Steps.Value > 1)
          {
            m_PulseEnergy.Value = m_MinPulseEnergy.Value + (sequenceStepInfo.StepCount + 1) * (m_MaxPulseEnergy.Value - m_MinPulseEnergy.Value) / (m_Steps.Value - 1);
          }
          else
          {
            m_PulseEnergy.Value = m_MaxPulseEnergy.Value;
          }
          
          // The clamp keeps the last step at exactly the maximum energy, which the Incomplete
          // check below compares against.
          if (m_PulseEnergy.Value > (m_MaxPulseEnergy.Value))
          {
            m_PulseEnergy.Value = m_MaxPulseEnergy.Value;
          }

          SetEnergyAndGenerateStepMessage ();

          if (!Apply())
          {
            Log(VFLogSeverityTypeE.Critical, "Measurement values was not applied");
            return false;
          }
         
          // The new energy is already applied before another Step is requested from the sequence.
          FireNextStepRequest();
          return true;
        }
      }
      // Reached on a failure or once the maximum energy has passed; it records the highest passing
      // energy next to the spec maximum.
      AddEntry(m_TableName, "Max Passed", m_MaxPassed);
      AddEntry(m_TableName, "Max Spec", specValue);
      if (m_MaxPassed < specValue)
      {
        AddResult (m_TableName, false);
      }
      else
      {
        AddResult(m_TableName, true);
      }
      // Example with a spec maximum of 3e-10: a highest pass of 3e-10 gives Passed. If the sweep
      // maximum is 2e-10 and every energy passed, the result is Incomplete because the spec could
      // not be reached. A failure at 2e-10 after passing 1e-10 gives Failed.
      if (m_MaxPassed >= specValue)
      {
        Result.Value= ProcedureResultType.Passed;
      }
      else if (m_MaxPassed == m_MaxPulseEnergy.Value && m_MaxPassed < specValue)
      {
        Result.Value = ProcedureResultType.Incomplete; 
      }
      else
      {
        Result.Value = ProcedureResultType.Failed;
      }

        return true;
    }
    /// <summary>
    /// Stops generation, programs the spike area in HLEV mode for positive spikes or LLEV mode for
    /// negative ones, using the current energy and the hidden line thresholds. It then reapplies
    /// levels and updates the step message; Step calls Apply afterwards.
    /// </summary>
    protected void SetEnergyAndGenerateStepMessage ()
    {
      StopSystems();
      if (m_PosSpikes.Value)
      {
        m_DPhyEditor.SetESpikeArea (m_TestedChannel.Value.ToString(), DPhyESpikeModeE.HLEV, m_PulseEnergy.Value, m_LPHighThreshold.Value, m_LPLowThreshold.Value);
      }
      else
      {
        m_DPhyEditor.SetESpikeArea(m_TestedChannel.Value.ToString(), DPhyESpikeModeE.LLEV, m_PulseEnergy.Value, m_LPHighThreshold.Value, m_LPLowThreshold.Value);
      }
      SetLevels();
      StepMessage = "Testing Spike Energy =" + m_PulseEnergy.ToFormattedNumberString();
    }
  

    #endregion Step

    #region CleanUp

    protected override bool CleanUp (bool sequenceComplete)
    {
      // The base clean-up runs first, and its result is returned after the spike is switched off,
      // default timing restored and levels reapplied.
      bool res = base.CleanUp (sequenceComplete);

      StopSystems();
      m_DPhyEditor.SetESpikeArea (m_TestedChannel.Value.ToString(), DPhyESpikeModeE.OFF, 0, m_LPHighThreshold.Value, m_LPLowThreshold.Value);
      MipiTimings t = new MipiTimings ();
      t = Product.DefaultTiming;
      m_DPhyEditor.SetTimings (t);

      SetLevels();

      return res;
    }

    #endregion CleanUp
    #endregion Procedure implementation

    /// <summary>
    /// Sets both visible thresholds and their defaults, the same way OnCreate applies the
    /// calibration values.
    /// </summary>
    internal void SetParameters(double highThreshold, double lowThreshold)
    {
      m_LpVoh.SetValueAndDefault(highThreshold);
      m_LpVol.SetValueAndDefault(lowThreshold);
    }

  }
}
