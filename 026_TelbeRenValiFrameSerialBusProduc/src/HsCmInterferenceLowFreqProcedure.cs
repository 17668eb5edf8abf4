/*
 * Runs a receiver tolerance test that puts common-mode interference on the HS signal and steps its
 * amplitude through a test range while measuring the bit error ratio. OnCreate fixes the frequency
 * band, the spec table and the V_CMRX/V_OD pairs. Init picks the first frequency, pair and test
 * voltage, and SetupSystem prepares the generator. Each Step call applies levels and interference,
 * measures, then moves to the next test voltage, the next frequency or, through NextState, the
 * next voltage pair, and requests another step each time. Per frequency, a table row compares the
 * highest passing voltage with the spec maximum, and CleanUp restores the alignment setting and
 * switches interference off.
 */
using System;
using System.Threading;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	/// <summary>
	/// Tests the HS receiver tolerance against common mode interference.
	/// </summary>
  public partial class HsCmInterferenceLowFreqProcedure : MipiMeasurementProcedure
  {
    #region Member Variables

    /// <summary>
    /// True selects the 450 MHz–1.33 GHz band and the -HF spec tables in OnCreate; false selects
    /// 50–450 MHz and the -LF tables.
    /// </summary>
    protected bool m_HighFrequency;
    /// <summary>
    /// Row of m_Voltages in use. NextState advances it, and the run ends once it reaches the row
    /// count.
    /// </summary>
    protected int m_VoltageIndex;
    /// <summary>
    /// Last bit and error counts read by the parameterless TestBer; each read overwrites them, so
    /// they hold the reader's totals rather than sums made here.
    /// </summary>
    protected double m_AccumulatedBits;
    protected double m_AccumulatedErrors;

    /// <summary>
    /// Keeps the TestBer polling loop running; nothing inside that loop clears it.
    /// </summary>
    protected bool m_TestActive;
    /// <summary>
    /// Product alignment setting saved by Init, which then forces it off; CleanUp writes it back.
    /// </summary>
    protected bool m_useNewAlignmentMethod;
    protected string m_ChannelName;

    protected VFValue m_HsAmplitude = new VFValue("V_OD", 0.2, UnitType.Voltage);
    protected VFValue m_HsOffset = new VFValue("V_CMRX", 0.2, UnitType.Voltage);
    /// <summary>
    /// Ends of the test voltage range outside compliance mode. OnCreate replaces both with the spec
    /// maximum at the first frequency unless the spec version is "1.00".
    /// </summary>
    protected VFValue m_MaxValue = new VFValue("Maximum Test Voltage", 100 / 1e3, UnitType.Voltage);
    protected VFValue m_MinValue = new VFValue("Minimum Test Voltage", 50 / 1e3, UnitType.Voltage);
    protected VFValue m_StartValue = new VFValue("Start Voltage", 0, UnitType.Voltage);
    protected VFBoolean m_Sweep = new VFBoolean("Sweep without stopping", false);
    protected VFValue m_SweepStepTime = new VFValue("Sweep Step Time", 1, UnitType.Time);

    /// <summary>
    /// These defaults are replaced in OnCreate by the band chosen through m_HighFrequency.
    /// </summary>
    protected VFRange m_FrequencyRange = new VFRange("Frequency Range", 50 * 1e6, 4.50 * 1e8, 41, ScaleType.Linear);
    /// <summary>
    /// Interference amplitude for the current step, taken point by point from m_TestRange.
    /// </summary>
    protected VFValue m_MeasValue = new VFValue("Measured Value", 0, UnitType.Voltage);
    protected VFValue m_InterferenceFrequency = new VFValue("Interference Frequency", 1 * 1e6, UnitType.Frequency);

    /// <summary>
    /// Rows of [V_CMRX, V_OD]; column 0 feeds m_HsOffset and column 1 feeds m_HsAmplitude.
    /// </summary>
    protected VFNumberArray2D m_Voltages = new VFNumberArray2D("V_CMRX V_OD", 5, 2);
    #endregion

    public HsCmInterferenceLowFreqProcedure(int procedureID, MipiChannelE testedChannel, bool highFrequency)
      : base(procedureID, testedChannel, "DeltaV_CMRX-HF")
    {
      m_HighFrequency = highFrequency;
      if (m_HighFrequency)
      {
        this.Name = "Test 2.3.7 HS RX CM Interference beyond 450 MHz " + this.ChannelName;
      }
      else
      {
        this.Name = "Test 2.3.6 HS RX CM Interference 50-450 MHz " + this.ChannelName;
      }
      this.Description = "This procedure test the common mode interference for interference frequencies from 50 MHz - 450 MHz.";
    }

    public override bool OnCreate()
    {
      // Test mode and step count are set before base.OnCreate runs.
      m_TestMode = MipiTestModeE.HS;
      this.m_Steps.SetValueAndDefault(2);

      if (!base.OnCreate())
      {
        return false;
      }

      string channel = ChannelName;

      m_ChannelName = ChannelName;
      this.Name = this.Name.Replace(ChannelName, m_ChannelName);


      if (m_HighFrequency)
      {
        // A first HS frequency above 1.5 GHz, or spec version "1.00" or "1.10", selects the plain
        // DeltaV_CMRX table; every other case uses the _LDR table.
        if (this.Product.HsFrequencies[0] > 1.50 * 1e9 || this.Product.SpecVersion.Equals("1.00") || this.Product.SpecVersion.Equals("1.10"))
        {
          m_UserSpec = this.Product.GetUserSpec("DeltaV_CMRX-HF");
        }
        else
        {
          m_UserSpec = this.Product.GetUserSpec("DeltaV_CMRX_LDR-HF");
        }
        this.m_FrequencyRange.Start = 4.5 * 1e8;
        this.m_FrequencyRange.End = 1.33 * 1e9;
        this.m_FrequencyRange.NumberOfSteps = 89;
      }
      else
      {
        if (this.Product.HsFrequencies[0] > 1.50 * 1e9 || this.Product.SpecVersion.Equals("1.00") || this.Product.SpecVersion.Equals("1.10"))
        {
          m_UserSpec = this.Product.GetUserSpec("DeltaV_CMRX-LF");
        }
        else
        {
          m_UserSpec = this.Product.GetUserSpec("DeltaV_CMRX_LDR-LF");
        }
        this.m_FrequencyRange.Start = 5 * 1e7;
        this.m_FrequencyRange.End = 4.5 * 1e8;
        this.m_FrequencyRange.NumberOfSteps = 41;
      }
      // Commits the band just set as both value and default, so a reset returns to it.
      this.m_FrequencyRange.SetValueAndDefault(this.m_FrequencyRange.Value);

      // Five pairs are tested in row order, e.g. row 1 is 200 mV common mode with 70 mV
      // differential.
      this.m_Voltages.SetRow(0, new double[] { 200 / 1e3, 200 / 1e3 }); // Ordered in [V_CMRX, V_OD]
      this.m_Voltages.SetRow(1, new double[] { 200 / 1e3, 70 / 1e3 });
      this.m_Voltages.SetRow(2, new double[] { 70 / 1e3, 70 / 1e3 });
      this.m_Voltages.SetRow(3, new double[] { 330 / 1e3, 70 / 1e3 });
      this.m_Voltages.SetRow(4, new double[] { 330 / 1e3, 260 / 1e3 });
      this.m_Voltages.SetValueAndDefault(this.m_Voltages.Value);

      // For any spec version other than "1.00", the test shrinks to a single point. Min and max
      // become the spec maximum at the first frequency, and only the 200 mV/200 mV pair remains,
      // so NextState ends the run after one pass over the frequencies.
      if (!this.Product.SpecVersion.Equals("1.00"))
      {
        double firstFrequency;
        m_FrequencyRange.GetFirst(out firstFrequency);
        double specValue = m_UserSpec.MaxAbsolute(new VFValue(firstFrequency, UnitType.Voltage));
        this.m_MinValue.SetValueAndDefault(specValue);
        this.m_MaxValue.SetValueAndDefault(specValue);
        this.m_Voltages = new VFNumberArray2D("V_CMRX V_OD", 1, 2);
        this.m_Voltages.SetRow(0, new double[] { 200 / 1e3, 200 / 1e3 });
        this.m_Voltages.SetValueAndDefault(this.m_Voltages.Value);
      }

      this.Properties.Add(m_MinValue);
      this.Properties.Add(m_MaxValue);
      this.m_FrequencyRange.Description = "Format: <Start Frequency [Hz]>; <End Frequency [Hz]>; <Number of Steps>;Linear|Logarithmic";
      this.Properties.Add(m_FrequencyRange);
      this.m_Voltages.Description = "Pairs of V_CMRX and V_OD. Format: <V_CMRX 1>;<V_OD 1>|<V_CMRX 2>;<V_OD 2>|...|<V_CMRX N>;<V_OD N>";
      // The pair table is registered as a property but hidden from the user.
      this.m_Voltages.Visibility = VFVisibilityE.NotVisible;
      this.Properties.Add(this.m_Voltages);

      return true;

    }


    protected override bool Init()
    {
      // Saved before forcing it off; CleanUp restores this value even when a later step fails.
      m_useNewAlignmentMethod = this.Product.UseNewAlignmentMethod;
      this.Product.UseNewAlignmentMethod = false;

      if (m_HighFrequency)
      {
        this.TableName = "VCMTX intf. high freq. ";
      }
      else
      {
        this.TableName = "VCMTX intf. low freq. ";
      }

      this.TableName += m_ChannelName;

      m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
      m_ComplianceLpPatternFile.Value = "";

      m_HsAmplitude.Value = 0.2;
      m_HsOffset.Value = 0.2;

      double interferenceFrequency = 0.0;
      // Measurement always starts at the first frequency of the band.
      m_FrequencyRange.GetFirst(out interferenceFrequency);

      m_InterferenceFrequency.Value = interferenceFrequency;

      if (!base.Init())
      {
        return false;
      }
      // Init fails when the system is not offline and LevelsCalTablesOffline returns true.
      if ((!Offline) && LevelsCalTablesOffline(ChannelName, true, true))
      {
        return false;
      }

      m_MeasValue.Value = 0.0;
      this.m_StartValue.Value = this.m_MeasValue.Value;
      m_TestMaxLimit = true;

      m_TestPassed = true;
      // Both start at 0 V, so a frequency where even the first voltage fails records 0 against the
      // spec.
      m_MinPassed = m_MeasValue.Value;
      m_MaxPassed = m_MeasValue.Value;

      m_ComplianceMode = this.Product.ComplianceMode;

      m_VoltageIndex = 0;

      // In compliance mode only the spec maximum of each frequency is tested, in one step; Step
      // and NextState set it for each later frequency.
      if (m_ComplianceMode)
      {
        m_MeasValue.Value = m_UserSpec.MaxAbsolute(this.m_InterferenceFrequency);
        m_TestRange.Start = m_MeasValue.Value;
        m_TestRange.End = m_MeasValue.Value;
        m_TestRange.NumberOfSteps = 1;
      }
      else
      {
        m_TestRange.Start = m_MinValue.Value;
        m_TestRange.End = m_MaxValue.Value;
        // Equal ends, as OnCreate produces for spec versions other than "1.00", give one step, so
        // each frequency is measured once.
        if (m_TestRange.Start == m_TestRange.End)
        {
          m_TestRange.NumberOfSteps = 1;
        }
        else
        {
          m_TestRange.NumberOfSteps = m_Steps.Value;
        }
        double val;
        m_TestRange.GetFirst(out val);
        m_MeasValue.Value = val;
      }
      // Row 0 sets the first pair: V_OD from column 1 and V_CMRX from column 0.
      m_HsAmplitude.Value = m_Voltages.Get(m_VoltageIndex, 1);
      m_HsOffset.Value = m_Voltages.Get(m_VoltageIndex, 0);

      SetStepMessage();

      return true;
    }

    /// <summary>
    /// Builds the progress text from the test voltage and pair, and adds the interference frequency
    /// only when not sweeping; "0.###" keeps at most three decimals, so 0.07 shows as "0.07".
    /// </summary>
    private void SetStepMessage()
    {
      if (this.m_Sweep.Value)
      {
        base.StepMessage = "Testing " + m_MeasValue.Value.ToString("0.###") + " V; V_CMRX = " + m_HsOffset.Value.ToString("0.###") + " V, V_OD = " + m_HsAmplitude.Value.ToString("0.###") + " V";
      }
      else
      {
        base.StepMessage = "Testing " + m_MeasValue.Value.ToString("0.###") + " V @ " + m_InterferenceFrequency.ToString() + "; V_CMRX = " + m_HsOffset.Value.ToString("0.###") + " V, V_OD = " + m_HsAmplitude.Value.ToString("0.###") + " V";
      }
    }

    protected override void SetupSystem()
    {
      // Systems are stopped before the pattern generator is set up again.
      StopSystems();

      InitMipiPatternGenerator();

      // Interference is configured with zero amplitude before it is enabled, so enabling adds no
      // disturbance until Step sets a voltage.
      m_DPhyEditor.SetSignalInterference(ChannelName, MipiSignalType.HS_SIGNAL, DPhyModeE.HSpeed, 0.0, 50 * 1e-6, true);
      m_DPhyEditor.EnableSignalInterference(true);

      m_DPhyEditor.SetLevels("All", m_DefaultLevels, true); // Primarily to force New Alignment Method to update alignment
      // A failed alignment is logged as critical and requests an abort instead of returning
      // failure.
      if (!AlignClockData())
      {
        Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
        FireAbortRequest();
      }
    }

    protected override bool InitGraphTable()
    {
      base.m_GraphTable = new VFGraphTable(base.m_TableName);
      this.m_GraphTable.Caption = base.m_TableName;
      this.m_GraphTable.Title = this.m_GraphTable.Caption;
      this.m_GraphTable.SubTitle = "Verify the common mode interference tolerance";
      // Column names here must match the AddEntry names used in Step, and sweep mode adds a
      // different set.
      this.m_GraphTable.AddFurtherColumn("V_CMRX", UnitType.Voltage, -3, 0, 8, true);
      this.m_GraphTable.AddFurtherColumn("V_OD", UnitType.Voltage, -3, 0, 8, true);
      if (m_Sweep.Value == true)
      {
        this.m_GraphTable.AddFurtherColumn("Start Frequency", UnitType.Frequency, 6, 0, 8, true);
        this.m_GraphTable.AddFurtherColumn("Stop Frequency", UnitType.Frequency, 6, 0, 8, true);
        this.m_GraphTable.AddFurtherColumn("Step Size", UnitType.Frequency, 6, 0, 8, true);
        this.m_GraphTable.AddFurtherColumn("Step Time", UnitType.Time, -3, 0, 8, true);
      }
      else
      {
        this.m_GraphTable.AddFurtherColumn("Interference Frequency", UnitType.Frequency, 6, 0, 8, true);
      }
      this.m_GraphTable.AddFurtherColumn("Max Passed", UnitType.Voltage, -3, 0, 8, true);
      this.m_GraphTable.AddFurtherColumn("Max Spec", UnitType.Voltage, -3, 0, 8, true);

      // One pass/fail verdict covers all Y columns of a row.
      this.m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;


      if (!base.InitTableData(this.m_GraphTable))
      {
        Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", this.m_GraphTable.Name);
        return false;
      }

      base.AttachViewer(false);
      return true;
    }

    /// <summary>
    /// Handles one measurement per call and chains itself through FireNextStepRequest. It returns
    /// false only when the base step fails or Apply fails; otherwise it returns true, even after an
    /// abort.
    /// </summary>
    protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
    {
      if (!base.Step(sequenceStepInfo))
      {
        return false;
      }
      // Marked incomplete on every call; only the call that exhausts all pairs sets Passed or
      // Failed.
      this.Result.Value = ProcedureResultType.Incomplete;

      if (Abort)
      {
        return true;
      }

      // Applies the current V_CMRX/V_OD pair before any interference is set.
      SetLevels();

      double ber;
      if (m_Sweep.Value == true)
      {
        ber = SweepInterference();
      }
      else
      {
        m_DPhyEditor.EnableSignalInterference(true);
        // Outside sweep mode, the interference is the current test voltage at the current
        // frequency.
        m_DPhyEditor.SetSignalInterference(ChannelName, MipiSignalType.HS_SIGNAL, DPhyModeE.HSpeed, m_MeasValue.Value, m_InterferenceFrequency.Value, true);
        if (!Apply())
        {
          Log(VFLogSeverityTypeE.Critical, "Measurement values was not applied");
          return false;
        }

        // Calls the TestBer overload that takes the limit and message and returns a BER, not the
        // parameterless one in this file.
        ber = TestBer(m_BerLimit.Value, StepMessage);
      }

      if (ber == 2) // Bit counter reads 0 when toggling the frequency and in the beginning - this was a nuisance when sweeping.
      {
        ber = 0;
      }

      // Checked again because an abort can arrive during the measurement.
      if(Abort)
      {
        return true;
      }

      // A passing BER raises m_MaxPassed and climbs to the next test voltage; no row is written
      // until the range is exhausted.
      if (ber <= m_BerLimit.Value)
      {
        if (m_MeasValue.Value > m_MaxPassed)
        {
          m_MaxPassed = m_MeasValue.Value;
        }

        double val;
        // While m_TestRange has points left, the next one is tested in the next step; in
        // compliance mode the range holds one point, so this is false at once.
        if (m_TestRange.GetNext(out val))
        {
          m_MeasValue.Value = val;
          SetStepMessage();
          FireNextStepRequest();
          return true;
        }
        else
        {
          double maxSpec = m_UserSpec.MaxAbsolute(m_InterferenceFrequency);

          AddEntry(m_TableName, "V_CMRX", m_HsOffset.Value);
          AddEntry(m_TableName, "V_OD", m_HsAmplitude.Value);

          if (m_Sweep.Value == true)
          {
            double start_freq = 0.0;
            m_FrequencyRange.GetFirst(out start_freq);
            AddEntry(m_TableName, "Start Frequency", start_freq);

            double stop_freq = 0.0;
            m_FrequencyRange.GetLast(out stop_freq);
            AddEntry(m_TableName, "Stop Frequency", stop_freq);

            // The span is divided by NumberOfSteps; with the low-band defaults, (450e6 − 50e6) /
            // 41 ≈ 9.76 MHz.
            double step_size = (stop_freq - start_freq) / m_FrequencyRange.NumberOfSteps;
            AddEntry(m_TableName, "Step Size", step_size);

            AddEntry(m_TableName, "Step Time", m_SweepStepTime);
          }
          else
          {
            AddEntry(m_TableName, "Interference Frequency", m_InterferenceFrequency);
          }
          AddEntry(m_TableName, "Max Passed", m_MaxPassed);
          AddEntry(m_TableName, "Max Spec", maxSpec);

          // A frequency fails when the highest passing voltage stays below the spec maximum.
          // m_TestPassed is never set back to true, so one such row fails the whole procedure.
          if (m_MaxPassed < maxSpec)
          {
            AddResult(m_TableName, false);
            m_TestPassed = false;
          }
          else
          {
            AddResult(m_TableName, true);
          }
          // In sweep mode the frequency range is not stepped here; the row is followed by the next
          // voltage pair or by the final result.
          if (m_Sweep.Value == true)
          {
            if (NextState())
            {
              FireNextStepRequest();
            }
            else
            {
              if (m_TestPassed)
              {
                this.Result.Value = ProcedureResultType.Passed;
              }
              else
              {
                this.Result.Value = ProcedureResultType.Failed;
              }
            }
            return true;
          }
          else if (m_FrequencyRange.GetNext(out val))
          {
            m_InterferenceFrequency.Value = val;
            // Each frequency starts its own climb, so the previous frequency's maximum must not
            // carry over.
            m_MaxPassed = 0.0;
            // In compliance mode the single test point moves to the spec maximum of the new
            // frequency.
            if (m_ComplianceMode)
              m_TestRange.Start = m_TestRange.End = m_UserSpec.MaxAbsolute(m_InterferenceFrequency);
            m_TestRange.GetFirst(out val);
            m_MeasValue.Value = val;
            SetStepMessage();
            FireNextStepRequest();
          }
          else if (NextState())
          {
            FireNextStepRequest();
          }
          else
          {
            if (m_TestPassed)
            {
              this.Result.Value = ProcedureResultType.Passed;
            }
            else
            {
              this.Result.Value = ProcedureResultType.Failed;
            }
          }
        }
        return true;
      }


      // A failing BER ends the climb at this frequency, and the row records m_MaxPassed, the last
      // passing voltage, or 0 if the first voltage failed.
      AddEntry(m_TableName, "V_CMRX", m_HsOffset.Value);
      AddEntry(m_TableName, "V_OD", m_HsAmplitude.Value);

      if (m_Sweep.Value == true)
      {
        double start_freq = 0.0;
        m_FrequencyRange.GetFirst(out start_freq);
        AddEntry(m_TableName, "Start Frequency", start_freq);

        double stop_freq = 0.0;
        m_FrequencyRange.GetLast(out stop_freq);
        AddEntry(m_TableName, "Stop Frequency", stop_freq);

        double step_size = (stop_freq - start_freq) / m_FrequencyRange.NumberOfSteps;
        AddEntry(m_TableName, "Step Size", step_size);

        AddEntry(m_TableName, "Step Time", m_SweepStepTime);
      }
      else
      {
        AddEntry(m_TableName, "Interference Frequency", m_InterferenceFrequency);
      }
      AddEntry(m_TableName, "Max Passed", m_MaxPassed);
      double spec = m_UserSpec.MaxAbsolute(m_InterferenceFrequency);
      AddEntry(m_TableName, "Max Spec", spec);
      if (m_MaxPassed < spec)
      {
        AddResult(m_TableName, false);
        m_TestPassed = false;
      }
      else
      {
        AddResult(m_TableName, true);
      }
      Double nextinterferenceFrequency = 0.0;
      bool hasNextFrequency = m_FrequencyRange.GetNext(out nextinterferenceFrequency);
      if (m_Sweep.Value == false && hasNextFrequency)
      {
        m_InterferenceFrequency.Value = nextinterferenceFrequency;
        m_MaxPassed = 0.0;
        Double nextValue = 0.0;
        // Same reset as in the passing branch: the compliance test point follows the spec maximum
        // of the new frequency.
        if (m_ComplianceMode)
          m_TestRange.Start = m_TestRange.End = m_UserSpec.MaxAbsolute(m_InterferenceFrequency);
        m_TestRange.GetFirst(out nextValue);
        m_MeasValue.Value = nextValue;
        SetStepMessage();
        FireNextStepRequest();
      }
      else if (NextState())
      {
        FireNextStepRequest();
      }
      else
      {
        if (m_TestPassed)
        {
          this.Result.Value = ProcedureResultType.Passed;
        }
        else
        {
          this.Result.Value = ProcedureResultType.Failed;
        }
      }
      return true;
    }

    /// <summary>
    /// Polls the selected BER reader once per second while m_TestActive is true, then stops it and
    /// reads the counts a final time. The results go only into m_AccumulatedBits and
    /// m_AccumulatedErrors.
    /// </summary>
    protected void TestBer()
    {
      IBerReader berReader = Product.SelectedBerReader;
      double bitCounter = 0.0;
      double errorCounter = 0.0;

      berReader.Start();

      // The do-while runs at least once, so a call lasts at least one second even if m_TestActive
      // is already false.
      do
      {
        Thread.Sleep(1000); // Normal test time between two checks is 1 second.
        // Readers that cannot be read while running are only read after Stop.
        if (berReader.GetReadCounterWithoutStopSupported() == true)
        {
          berReader.GetCounter(out bitCounter, out errorCounter);
          Log(VFLogSeverityTypeE.Info, "BitCounter: " + bitCounter + "; ErrorCounter: " + errorCounter);
          // A negative bit count with a frequency above 120 MHz and an interference voltage above
          // 0.15 V is recorded as 2 errors.
          if ((bitCounter < 0) && (m_InterferenceFrequency.Value > 120 * 1e6) && (m_MeasValue.Value > 0.15))
          {
            errorCounter = 2;
          }
          if (bitCounter != m_AccumulatedBits)
          {
            m_AccumulatedBits = bitCounter;
          }
          if (errorCounter != m_AccumulatedErrors)
          {
            m_AccumulatedErrors = errorCounter;
          }
        }
      }
      while (m_TestActive);

      berReader.Stop();
      // Final counts are read after stopping, with the same substitution as inside the loop.
      berReader.GetCounter(out bitCounter, out errorCounter);
      Log(VFLogSeverityTypeE.Info, "BitCounter: " + bitCounter + "; ErrorCounter: " + errorCounter);
      if ((bitCounter < 0) && (m_InterferenceFrequency.Value > 120 * 1e6) && (m_MeasValue.Value > 0.15))
      {
        errorCounter = 2;
      }
      if (bitCounter != m_AccumulatedBits)
      {
        m_AccumulatedBits = bitCounter;
      }
      if (errorCounter != m_AccumulatedErrors)
      {
        m_AccumulatedErrors = errorCounter;
      }

    }

    protected override void SetLevels()
    {
      // Starts from the default levels and sets the common mode and differential amplitude of both
      // P and N to the current pair before applying them to "All".
      MipiLevels levels = m_DefaultLevels;
      levels.V_CMTXp = m_HsOffset.Value;
      levels.V_ODp = m_HsAmplitude.Value;
      levels.V_CMTXn = m_HsOffset.Value;
      levels.V_ODn = m_HsAmplitude.Value;
      m_DPhyEditor.SetLevels("All", levels, true);
    }

    /// <summary>
    /// Moves to the next voltage pair and rewinds the test voltage and frequency to their first
    /// points, clearing m_MaxPassed. It returns false once every row has been used, and the caller
    /// then sets the final result.
    /// </summary>
    protected bool NextState()
    {
      m_VoltageIndex++;
      if (m_VoltageIndex < m_Voltages.NumberOfRows)
      {
        m_HsOffset.Value = m_Voltages.Get(m_VoltageIndex, 0);
        m_HsAmplitude.Value = m_Voltages.Get(m_VoltageIndex, 1);
        double val;
        m_TestRange.GetFirst(out val);
        double interferenceFrequency;
        m_FrequencyRange.GetFirst(out interferenceFrequency);
        m_InterferenceFrequency.Value = interferenceFrequency;
        if (m_ComplianceMode)
          val = m_TestRange.Start = m_TestRange.End = m_UserSpec.MaxAbsolute(m_InterferenceFrequency);
        m_MaxPassed = 0.0;
        m_MeasValue.Value = val;
        SetStepMessage();
        return true;
      }
      return false;
    }

    protected override bool CleanUp(bool sequenceComplete)
    {
      // The alignment flag is restored before base cleanup, whatever sequenceComplete is.
      this.Product.UseNewAlignmentMethod = m_useNewAlignmentMethod;

      bool ret = base.CleanUp(sequenceComplete);

      // Interference is set back to zero amplitude and disabled after base cleanup; the base
      // result is what gets returned.
      m_DPhyEditor.SetSignalInterference(ChannelName, MipiSignalType.HS_SIGNAL, DPhyModeE.HSpeed, 0.0, 50 * 1e-6, false);
      m_DPhyEditor.EnableSignalInterference(false);

      return ret;
    }
  }
}
