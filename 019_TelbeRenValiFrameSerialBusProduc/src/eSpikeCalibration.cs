/*
 * Calibrates the e-Spike energy of one C-PHY lane line. It sweeps a set spike energy against a
 * threshold difference and measures the resulting energy on the oscilloscope. Init builds the list
 * of energies and resets the threshold to its minimum. Each Step sets the spike, measures one
 * value and moves through NextStep to the next energy, and when the energies wrap, through
 * NextState to the next threshold. Each threshold column of measured energies goes into a
 * two-dimensional cal table, which is checked for monotony, stored and saved at the end. OnCreate
 * only reads a saved table to set the initial history state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.SerialBusProducts.CPhy;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    public class ESpikeCalibration : CPhyProcedure
    {
        /// <summary>
        /// Measured energies indexed by set energy (X) and threshold difference (Y). It is fetched
        /// from the pattern generator in SetupSystem, filled column by column in NextState and
        /// handed back to the generator in Step.
        /// </summary>
        protected VFCalTable2dim m_CalTable;
        protected VFValue m_MinValue;
        protected VFValue m_MaxValue;
        protected VFValue m_StepSize;
        protected VFValue m_EnergyValue;
        /// <summary>
        /// Position of the current energy in m_SetEnergies. NextStep advances it and rewinds it to
        /// 0 past the last entry, and NextState also rewinds it for each new threshold.
        /// </summary>
        protected int m_EnergyIndex;
        /// <summary>
        /// Offset subtracted from the channel 4 trace by the first math function. It is swept
        /// upward from m_ThresholdMinValue by m_ThresholdStepSize, giving one cal table column per
        /// value.
        /// </summary>
        protected VFValue m_ThresholdDifference;
        protected VFValue m_ThresholdStepSize;
        protected VFValue m_ThresholdMinValue;
        protected VFValue m_ThresholdMaxValue;
        /// <summary>
        /// Latest result of MeasureAmplitude, read by AddResults.
        /// </summary>
        protected VFValue m_MeasAmplitude;
        /// <summary>
        /// Energies swept within one threshold column, built once in Init. They also serve as the
        /// cal table's X values and name the graph's plots.
        /// </summary>
        protected List<double> m_SetEnergies;
        /// <summary>
        /// Measured energies of the current threshold column, one per entry of m_SetEnergies and in
        /// the same order; NextState clears it after the column is stored or dropped.
        /// </summary>
        protected ArrayList m_MeasAmplitudes;
        protected VFString m_CalDir;
        protected VFValue m_LPHighThreshold;
        protected VFValue m_LPLowThreshold;
        protected CPhyLineE m_Line;

        // The product adds the e-Spike calibrations for lane Data0 only, and the frame generator
        // and 2.1.5 keep its tables under "Data0" ("ESpikeA0"); built for "Automatic" it threw.
        public ESpikeCalibration(int procedureID, CPhyLineE line)
            : base(procedureID, CPhyChannelE.Channel_0)
        {
            m_MinValue = new VFValue("Min Energy Value", 2e-10, 0, 1, UnitType.VoltSec);
            m_MaxValue = new VFValue("Max Energy Value", 8e-10, 0, 1, UnitType.VoltSec);
            m_StepSize = new VFValue("Step Size", 6e-11, 0, 1, UnitType.VoltSec);
            m_EnergyValue = new VFValue("Energy Value", 5e-10, 0, 1, UnitType.VoltSec);
            m_ThresholdDifference = new VFValue("Threshold Difference", 0.025, -2, 2, UnitType.Voltage);
            m_ThresholdStepSize = new VFValue("ThresholdStepSize", 0.05, -2, 2, UnitType.Voltage);
            m_ThresholdMinValue = new VFValue("Min Threshold Difference", 0.05, -2, 2, UnitType.Voltage);
            m_ThresholdMaxValue = new VFValue("Max Threshold Difference", 0.55, -2, 2, UnitType.Voltage);
            m_MeasAmplitude = new VFValue("Meas. Energy", 0, 0, 1, UnitType.VoltSec);
            m_CalDir = new VFString("Calibration Directory", "");
            m_LPHighThreshold = new VFValue("Logical 1 Threshold", 0.74, -2, 2, UnitType.Voltage);
            m_LPLowThreshold = new VFValue("Logical 0 Threshold", 0.55, -2, 2, UnitType.Voltage);
            // OnCreate extends the name with the last calibration date when a saved table is
            // found.
            this.Name = "e-Spike Calibration " + this.ChannelName + " " + line;
            this.Description = "This procedure calibrates the spike energy for the e-Spike test.";
            m_AppendDateToName = true;
            m_SetEnergies = new List<double> { };
            m_IsCalibrationProcedure.Value = true;
            m_Line = line;
        }

        public override bool OnCreate()
        {
            if (!base.OnCreate())
                return false;

            // M8000System is required only outside plug-in mode; the generator instruments follow
            // the configuration, either two M8190 units or one M8195 unit.
            List<IVFInstrument> requiredInstruments = new List<IVFInstrument>();
            requiredInstruments.Add(m_Dso);
            if (!Station.PlugInMode)
                requiredInstruments.Add(Station.M8000System);

            if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
            {
                requiredInstruments.Add(Station.M8190_1System);
                requiredInstruments.Add(Station.M8190_2System);
            }
            else
                requiredInstruments.Add(Station.M8195_1System);

            SetRequiredInstruments(requiredInstruments.ToArray());

            m_MinValue.Category = "Energy Sweep Range";
            Properties.Add(m_MinValue);
            m_MaxValue.Category = "Energy Sweep Range";
            Properties.Add(m_MaxValue);
            m_StepSize.Category = "Energy Sweep Range";
            Properties.Add(m_StepSize);

            Properties.Add(m_ThresholdMinValue);
            Properties.Add(m_ThresholdMaxValue);
            Properties.Add(m_LPHighThreshold);
            Properties.Add(m_LPLowThreshold);

            // Substring(4) drops the first four characters of the channel name, so the name is
            // "ESpike", then the line, then the rest of the channel name.
            VFCalTable2dim table = new VFCalTable2dim("ESpike" + m_Line + ChannelName.Substring(4));
            m_CalDir.Value = "";
            string calTablePath = System.IO.Path.Combine(m_CPhyPatternGenerator.CalibrationTablePath, m_CalDir.Value);
            // A failed load leaves the procedure as not run. A loaded table with initial data sets
            // the history state, and one without initial data is shown as failed history.
            if (!(m_CPhyPatternGenerator.LoadCalTable(table, calTablePath, true)))
                State = SequenceTargetStateE.NotRun;
            else if (table != null && table.ContainsInitialData())
            {
                // A table whose initial X axis has exactly two entries is shown as not run instead
                // of being judged.
                if (table.CountInitialX == 2)
                    State = SequenceTargetStateE.NotRun;
                else
                {
                    m_LastCalibrationDate.Value = table.TimeStamp;
                    Name += "; " + m_LastCalibrationDate.ToString();
                    // A monotonic stored table counts as passed history, marked offline when the
                    // table reports it; otherwise it counts as failed history.
                    if(table.CheckMonotony())
                    {
                        if(table.IsOffline())
                            State = SequenceTargetStateE.PassedOfflineHistory;
                        else
                            State = SequenceTargetStateE.PassedHistory;
                    }
                    else
                        State = SequenceTargetStateE.FailedHistory;
                }
            }
            else
                State = SequenceTargetStateE.FailedHistory;

            // Returns true even when no table could be loaded; only State reflects the outcome.
            return true;
        }

        public override string GetConnectionName()
        {
            // No separator between lane and line, as the station names it ("... Data0A M8190A").
            string connectionName = "LP Levels Calibration" + " " + ChannelName + m_Line;

            // Any configuration other than M8190A gets the M8195A suffix, which matches the
            // instrument choice in OnCreate.
            if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
                connectionName += " M8190A";
            else
                connectionName += " M8195A";

            return connectionName;
        }

        protected override bool Init()
        {
            // Set before base.Init; it names the graph table and is the key passed to SetX, AddY
            // and AddResult.
            TableName = "eSpike Calibration";
            if (!base.Init())
                return false;
            if (Abort == true)
                return false;

            // Check if lp levels calibration tables exist
            if (CheckLevelsCalibrations(ChannelName, true, false).Count > 0)
            {
                // Any missing levels calibration for this channel ends Init with false before the
                // spike or the scope is set.
                Log(VFLogSeverityTypeE.Critical, "Missing LP levels calibration. Please run the LP levels calibrations first.");
                return false;
            }
            // Builds the energy list upward from the minimum; a value is added only if stepping
            // reaches it. With min 200 pVs, step 300 pVs and max 1000 pVs the list is 200, 500,
            // 800: 800 + 300 exceeds 1000, so 1000 is never added.
            m_EnergyValue.Value = m_MinValue.Value;
            m_SetEnergies.Clear();
            // m_CalTable is assigned only in SetupSystem, so SetupSystem must have run before this
            // point.
            m_CalTable.Clear();
            bool maxEnergy = false;
            while (!maxEnergy)
            {
                m_SetEnergies.Add(m_EnergyValue.Value);
                if (m_EnergyValue.Value + m_StepSize.Value > m_MaxValue.Value)
                {
                    m_EnergyValue.Value = m_MaxValue.Value;
                    maxEnergy = true;
                }
                else
                    m_EnergyValue.Value += m_StepSize.Value;
            }
            // The maximum forced into m_EnergyValue on loop exit is replaced here by the first
            // entry.
            m_EnergyValue.Value = m_SetEnergies[0];
            m_EnergyIndex = 0;

            // Every run starts at the lowest threshold difference with the first energy.
            m_ThresholdDifference.Value = m_ThresholdMinValue.Value;

            SetSpike();

            try
            {
                // A failing first scope setup is retried once; an exception from the second
                // attempt leaves Init.
                InitDso();
            }
            catch (Exception)
            {
                InitDso();
            }
            // Needs m_SetEnergies, built above, for its one plot per energy.
            InitGraphTable();
            GenerateStepMessage();
            // Applies the default levels to all lanes; SetSpike set only this channel's levels.
            m_CPhyPatternGenerator.SetLevels("All", Product.DefaultLevels, true);
            // Opens the first graph row at the starting threshold; NextState opens each later row.
            SetX(TableName, m_ThresholdDifference.Value);
            // A fresh list for the first column; NextState clears it for later columns.
            m_MeasAmplitudes = new ArrayList { };
            Result.Value = ProcedureResultType.Incomplete;
            return true;
        }

        private void SetSpike()
        {
            // Called before every measurement, so the generator always carries the current
            // m_EnergyValue. The channel's levels are reapplied first, then the BLEV spike mode
            // with both logic thresholds.
            m_CPhyPatternGenerator.SetLevels(ChannelName, Product.DefaultLevels, true);
            m_CPhyPatternGenerator.SetSpikeMode(false, m_Line, CPhyESpikeModeE.BLEV, m_EnergyValue.Value, m_LPHighThreshold.Value, m_LPLowThreshold.Value);
        }

        protected override void SetupSystem()
        {
            // Picks the ESpikeA, ESpikeB or ESpikeC table by line; any line other than A and B
            // uses C. Step stores the table back with the same mapping.
            if(m_Line == CPhyLineE.A)
                m_CalTable = (VFCalTable2dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeA, Offline);
            else if (m_Line == CPhyLineE.B)
                m_CalTable = (VFCalTable2dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeB, Offline);
            else
                m_CalTable = (VFCalTable2dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeC, Offline);
            // Outputs stay off while the calibration pattern, timings and generator setup are
            // loaded; they are switched on before the levels are applied and the systems started.
            StopSystems();
            SetOutputs(false);
            m_CPhyPatternGenerator.GenerateAndLoadCalibrationPattern("HHHHHHHHHHHHHHHHLLLLLLLLLLLLLLLL", "HH");
            CPhyTimings cphyTimings = m_CPhyPatternGenerator.CPhyTiming;
            m_CPhyPatternGenerator.SetTimings(cphyTimings);
            InitMipiPatternGenerator();
            SetOutputs(true);
            CPhyLevels levels = Product.DefaultLevels;
            m_CPhyPatternGenerator.SetLevels("All", levels, false);
            Thread.Sleep(500);
            StartSystems(false);
            Product.InitHWSetting = true;
        }

        private void InitDso()
        {
            // Sets the scope up in two histogram passes. A vertical pass finds the high and low
            // levels for the trigger, a horizontal pass finds where the pulse lies in time, and
            // then the math chain for the energy is built.
            m_Dso.Reset();
            double LPFreq = m_CPhyPatternGenerator.CPhyTiming.LpFrequency;
            m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel4, true);
            m_Dso.GetChannel(4).SetScale(0.2);
            m_Dso.GetChannel(4).SetOffset(0.6);
            m_Dso.SetTimeBaseScale(100e-9);
            m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
            // With the default thresholds the window runs from 1.74 V down to -0.45 V, one volt
            // beyond each logic threshold.
            m_Dso.SetHistogramVerticalLimits(m_LPHighThreshold.Value + 1, m_LPLowThreshold.Value - 1);
            m_Dso.SetHistogramDisplay(true);
            // Waits up to six seconds, one per try, for 1000 histogram hits; the limits are read
            // even if fewer hits arrived.
            int tries = 0;
            int hits = 0;
            do
            {
                Thread.Sleep(1000);
                hits = m_Dso.GetHistogramHits();
                tries++;
            } while (hits < 1000 && tries < 6);
            double HistMax = m_Dso.GetHistogramMax();
            double HistMin = m_Dso.GetHistogramMin();
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);
            // Triggers halfway between the histogram maximum and minimum; for example, 1.2 V and 0
            // V give 0.6 V.
            m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel4, (HistMax + HistMin)/2);
            m_Dso.SetTriggerMode(DsoTriggerModeE.ADV);
            // Pulse width violation trigger on positive pulses on channel 4 narrower than 200 ns.
            VFTriggerAdvancedViolationPWidthSetup trsetup = default(VFTriggerAdvancedViolationPWidthSetup);
            trsetup.Direction = DsoTriggerPWViolationDirE.LTHan;
            trsetup.Width = 200e-9;
            trsetup.Source = DsoTriggerSourceE.CHANnel4;
            trsetup.Polarity = DsoTriggerSlopeE.POSitive;
            m_Dso.SetTriggerAdvancedViolationPWidthMode(trsetup);
            
            m_Dso.SetHistogramAxis(HistogramAxisE.HORizontal);
            // The second pass looks at time: the vertical band starts 0.3 V above the minimum
            // level, and the horizontal window spans 10 to 200 ns.
            m_Dso.SetHistogramVerticalLimits(HistMax, HistMin + 0.3);
            m_Dso.SetHistogramHorizontalLimits(10e-9, 200e-9);
            m_Dso.SetHistogramDisplay(true);
            tries = 0;
            hits = 0;
            do
            {
                Thread.Sleep(1000);
                hits = m_Dso.GetHistogramHits();
                tries++;
            } while (hits < 1000 && tries < 6);
            // The earliest hit time becomes the timebase position.
            double tMin = m_Dso.GetHistogramMin();
            m_Dso.SetHistogramDisplay(false);
            m_Dso.SetTimeBasePosition(tMin);
            // The scale follows the LP frequency: at 10 MHz it is 1/(70 * 1e7), about 1.43 ns per
            // division.
            m_Dso.SetTimeBaseScale(1 / (70 * LPFreq));
            m_Dso.SetSampling(65000, 20e9);
            // FUNC2 is channel 4 minus the threshold difference, FUNC3 applies INV to FUNC2, FUNC1
            // multiplies FUNC2 by FUNC3, and FUNC4 integrates FUNC1. MeasureAmplitude reads FUNC4
            // and later updates only FUNC2's offset.
            m_Dso.SetMathFunction(DsoMathFunctionE.SUBT, DSOFunctionE.FUNCtion2, ScopeSourceE.CHANnel4, m_ThresholdDifference.Value);
            m_Dso.SetMathFunction(DsoMathFunctionE.INV, DSOFunctionE.FUNCtion3, ScopeSourceE.FUNCtion2);
            m_Dso.SetMathFunction(DsoMathFunctionE.MULT, DSOFunctionE.FUNCtion1, ScopeSourceE.FUNCtion2, ScopeSourceE.FUNCtion3);
            m_Dso.SetMathFunction(DsoMathFunctionE.INT, DSOFunctionE.FUNCtion4, ScopeSourceE.FUNCtion1);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion2, true);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion3, true);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion1, true);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion4, true);
            // A first amplitude measurement on FUNC4 that waits for 1000 hits; MeasureAmplitude
            // reads its result through DsoMeasE.V_amptd.
            VFScopeMeasurementSetup stm = new VFScopeMeasurementSetup("VAmp", null);
            stm.NumberOfHitsBeforeStart = 1000;
            m_Dso.ClearDisplay();
            m_Dso.SetResultSendState(true);
            m_Dso.MeasureVAmplitude(ScopeSourceE.FUNCtion4, stm, 2);
            m_Dso.ClearDisplay();
            
            SetupEmbedding();
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            // One step measures one energy at the current threshold; on Abort it returns true
            // without measuring.
            if (!base.Step(sequenceStepInfo))
                return false;
            if (Abort == true)
                return true;
            SetSpike();
            double ampl, offset, min, max;
            // Channel 4 is rescaled every step: the offset moves up by one amplitude and the scale
            // becomes 1.2 times it. For example, ampl 0.5 and offset 0.2 give offset 0.7 and scale
            // 0.6.
            AutoScaleChannel(ScopeSourceE.CHANnel4, 1, out ampl, out offset, out min, out max);
            m_Dso.GetChannel(4).SetOffset(offset + (1 * ampl));
            m_Dso.GetChannel(4).SetScale(ampl*1.2);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion2, true);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion3, true);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion1, true);
            m_Dso.DisplaySource(ScopeSourceE.FUNCtion4, true);
            m_MeasAmplitude.Value = MeasureAmplitude(true);
            AddResults();

            // NextStep moves to the next energy. NextState runs only when the energies wrap,
            // storing the column and moving to the next threshold. Both returning false means the
            // whole sweep has ended.
            if (!NextStep() && !NextState())
            {
                // NextState has already set the monotony rules and copied a monotonic table to its
                // initial data; a failure here fails the procedure and aborts the sequence.
                if (!m_CalTable.CheckMonotony())
                {
                    Result.Value = ProcedureResultType.Failed;
                    Log(VFLogSeverityTypeE.Critical, "Array is not monotonic. Please check measurement data.");
                    FireAbortRequest();
                    return false;
                }
                Result.Value = ProcedureResultType.Passed;
                // The logic thresholds used in the sweep are stored with the table as Logic1 and
                // Logic0 and replace any earlier parameters.
                m_CalTable.ClearParameters();
                m_CalTable.AddParameter("Logic1", m_LPHighThreshold.Value.ToString());
                m_CalTable.AddParameter("Logic0", m_LPLowThreshold.Value.ToString());
                if(m_Line==CPhyLineE.A)
                    m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeA, m_CalTable);
                else if (m_Line == CPhyLineE.B)
                    m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeB, m_CalTable);
                else
                    m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeC, m_CalTable);
                // Saved under the CPhy folder plus m_CalDir, which OnCreate sets to an empty
                // string.
                Station.CalData.SaveCalTable(m_CalTable, @"CPhy\" + m_CalDir.Value, Offline);
                // Every procedure whose name starts with "Test 2.1.5" is cast to
                // LpPulseRejectionProcedure and receives the thresholds and the line.
                foreach (VFProcedure procedure in m_Product.Procedures)
                {
                    if (procedure.Name.StartsWith("Test 2.1.5"))
                        ((LpPulseRejectionProcedure)procedure).SetParameters(m_LPHighThreshold.Value, m_LPLowThreshold.Value, m_Line);
                }
            }
            return true;
        }

        protected virtual void AddResults()
        {
            // Converts the energy to pVs for the label; for example, 5e-10 V·s gives "500". The
            // label is built like the plot names in InitGraphTable, and the value is also kept for
            // the cal table column.
            double value = m_EnergyValue.Value * 1e12;
            m_MeasAmplitudes.Add(m_MeasAmplitude.Value);
            AddY(TableName, "Measured Energy for " + value.ToString("0") + " pVs", m_MeasAmplitude.Value);
        }

        protected virtual bool NextStep()
        {
            // While energies remain, it returns true and requests another step. Past the last
            // energy it rewinds to the first without a step request and returns false, so
            // NextState decides. With three energies, index 2 becomes 3 and wraps to 0.
            m_EnergyIndex++;
            if (m_EnergyIndex >= m_SetEnergies.Count)
            {
                m_EnergyIndex = 0;
                m_EnergyValue.Value = m_SetEnergies[m_EnergyIndex];
                return false;
            }
            else
            {
                m_EnergyValue.Value = m_SetEnergies[m_EnergyIndex];
                GenerateStepMessage();
                FireNextStepRequest();
                return true;
            }
        }

        private void GenerateStepMessage()
        {
            StepMessage = "Testing " + m_EnergyValue.ToFormattedNumberString() + " with " + m_ThresholdDifference.Value.ToString("0.###") + " V";
        }

        protected virtual bool NextState()
        {
            // The column is kept only if at least one energy gave a non-zero measurement; a column
            // of zeros is dropped.
            bool allZero = true;
            foreach (double amplitude in m_MeasAmplitudes)
            {
                allZero = allZero && amplitude == 0;
                if (!allZero) break;
            }

            if (!allZero)
            {
                // The first column also supplies the X values as a copy of m_SetEnergies; later
                // columns add only their threshold and measurements.
                if (m_CalTable.CountY == 0)
                    m_CalTable.AppendFirstColumn(m_ThresholdDifference.Value, new ArrayList(m_SetEnergies), m_MeasAmplitudes);
                else
                    m_CalTable.AppendFurtherColumn(m_ThresholdDifference.Value, m_MeasAmplitudes);
            }

            m_ThresholdDifference.Value = m_ThresholdDifference.Value + m_ThresholdStepSize.Value;
            // Continues while the new threshold, rounded to four decimals so floating-point drift
            // cannot end the sweep early, stays within the maximum and the lowest energy still
            // measured above zero in the column just finished. The defaults give 0.05 to 0.55 V,
            // eleven columns at most.
            if (Math.Round(m_ThresholdDifference.Value, 4) <= Math.Round(m_ThresholdMaxValue.Value, 4) && (double)m_MeasAmplitudes[0] > 0)
            {
                // Starts the next column: it closes the current graph row, opens one at the new
                // threshold and rewinds to the first energy.
                m_MeasAmplitudes.Clear();
                AddResult(TableName, true);
                SetX(TableName, m_ThresholdDifference.Value);
                m_EnergyIndex = 0;
                m_EnergyValue.Value = m_SetEnergies[m_EnergyIndex];
                FireNextStepRequest();
                GenerateStepMessage();
                return true;
            }
            else
            {
                // End of the sweep: no further step is requested, and false tells Step to check
                // and store the table.
                m_MeasAmplitudes.Clear();
                // The monotony rules are set before the check: the X (energy) and Y (threshold)
                // axes must strictly increase, and Z falls along Y: the energy measured above the
                // threshold shrinks as the threshold rises (Increasing failed every calibration).
                m_CalTable.MonotonyX = MonotonyType.Increasing;
                m_CalTable.MonotonyY = MonotonyType.Increasing;
                m_CalTable.MonotonyZAlongYAxis = MonotonyType.Decreasing;
                if (m_CalTable.CheckMonotony())
                {
                    // Only a monotonic table is copied to its initial data and time-stamped; Step
                    // repeats the check and fails the run otherwise.
                    m_CalTable.CopyToInitialCalTable();
                    m_CalTable.TimeStamp = DateTime.Now;
                }
                AddResult(TableName, true);
                return false;
            }
        }

        protected double MeasureAmplitude(bool initSwingCenter)
        {
            double result;
            // With a connected scope the result comes from the FUNC4 amplitude; without one, it is
            // computed from the energy and the threshold.
            if(m_Dso.Connected)
            {
                // Only FUNC2's threshold offset changes; the rest of the math chain stays as
                // InitDso built it.
                m_Dso.SetMathFunction(DsoMathFunctionE.SUBT, DSOFunctionE.FUNCtion2, ScopeSourceE.CHANnel4, m_ThresholdDifference.Value);
                m_Dso.ClearDisplay();
                m_Dso.SetResultSendState(true);
                Thread.Sleep(2000);
                int counter = 0;
                // After a 2 s wait it polls up to ten times, 2 s apart. It stops once a read with
                // state 0 or 1 exceeds 50 pVs after halving; for example, a mean of 1.2e-10 gives
                // 6e-11 and stops. Other states clear the display. If no read qualifies, the last
                // halved mean is returned.
                do
                {
                    ScopeMeasResult mRes = m_Dso.GetResult(DsoMeasE.V_amptd, ScopeSourceE.FUNCtion4);
                    result = mRes.Mean;
                    result /= 2;
                    if (mRes.ResultState == 0 ||
                        mRes.ResultState == 1)
                    {
                        if (result > 50e-12)
                            break;
                    }
                    else
                        m_Dso.ClearDisplay();
                    Thread.Sleep(2000);
                    counter++;
                } while (counter < 10);
            }
            else
            {
                // A linear value per line that rises with the energy and falls with the threshold.
                // Line A with 5e-10 and 0.05 gives 5.1e-10 - 1.05e-11 = 4.995e-10; negative
                // results clamp to zero.
                if(m_Line== CPhyLineE.A)
                    result = m_EnergyValue.Value * 1.02 - (m_ThresholdDifference.Value * 0.21e-9);
                else if(m_Line==CPhyLineE.B)
                    result = m_EnergyValue.Value * 1.05 - (m_ThresholdDifference.Value * 0.23e-9);
                else
                    result = m_EnergyValue.Value * 0.99 - (m_ThresholdDifference.Value * 0.19e-9);
                if (result < 0)
                    result = 0;
            }
            return result;
        }
        
        protected override Boolean CleanUp(bool sequenceComplete)
        {
            // Switches the spike mode off for this line before the base cleanup, passing 200 pVs
            // and the same logic thresholds.
            m_CPhyPatternGenerator.SetSpikeMode(false, m_Line, CPhyESpikeModeE.OFF, 200e-12, m_LPHighThreshold.Value, m_LPLowThreshold.Value);
            return base.CleanUp(sequenceComplete);
        }

        private bool InitGraphTable()
        {
            // One X column for the threshold and one Y1 plot per set energy, labelled in pVs as in
            // AddResults. The Y axis reaches twice the maximum energy, 1600 pVs with the defaults.
            m_GraphTable = new VFGraphTable(TableName);
            m_GraphTable.Caption = TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Calibrates the e-Spike Energy";

            m_GraphTable.DefineXAxis("Threshold Difference", new VFValue(0, UnitType.Voltage),
                            new VFValue(1, UnitType.Voltage), -3, ScaleType.Linear);
            m_GraphTable.DefineY1Axis("Measured Energy", new VFValue(0, UnitType.VoltSec),
                            new VFValue(m_MaxValue.Value * 2, UnitType.VoltSec), -12, ScaleType.Linear);
            m_GraphTable.AddXColumn("Threshold Difference", 0, 10);
            for (int i = 0; i < m_SetEnergies.Count; i++)
            {
                double value = m_SetEnergies[i] * 1e12;
                m_GraphTable.AddY1Plot("Measured Energy for " + value.ToString("0") + " pVs", 0, 8, false);
            }
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;
            // Logs and returns false if the table cannot be initialized, before the viewer is
            // attached.
            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"",
                                                        m_GraphTable.Name);
                return false;
            }
            
            AttachViewer(false);
            return true;
        }
        
        public static string GetDataRateString(double dataRate, bool folder)
        {
            // Converts to mega-units rounded to whole numbers: 2.5e9 gives "2500MS" for folders
            // and "2500 MS/s" otherwise.
            double rate = dataRate / 1000000;

            string rateName;
            if (folder)
                rateName = rate.ToString("0") + "MS";
            else
                rateName = rate.ToString("0") + " MS/s";

            return rateName;
        }
    }
}
