/*
 * Calibrates one LP output level of a C-PHY generator, either LP high or LP low, for line A, B or
 * otherwise C. It sweeps the set level downward from a maximum to a minimum and measures each
 * point on an oscilloscope. OnCreate picks the defaults for the level type, registers properties
 * and instruments, and loads any existing table to report a history state. Init prepares the
 * graph, empties the table and configures the scope, and SetupSystem loads an LP square pattern.
 * Each Step programs levels, measures, checks plausibility and appends a point, with NextStep
 * deciding whether another step follows. After the last point, the table is checked and saved.
 */
using System;
using System.Collections;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    public class LpLevelsCalibration : CPhyProcedure
    {
        /// <summary>
        /// Holds (set level, measured level) pairs for the sweep. OnCreate loads it for the type
        /// and line, and Init clears it. It stays null when the type is neither exactly "Low" nor
        /// "High".
        /// </summary>
        protected VFCalTable1dim m_CalTable;
        protected VFValue m_MinValue;
        protected VFValue m_MaxValue;
        protected VFValue m_StepSize;
        /// <summary>
        /// Current set level of the sweep. Init starts it at m_MaxValue, and NextStep lowers it by
        /// m_StepSize.
        /// </summary>
        protected VFValue m_MeasValue;
        protected VFValue m_MeasAmplitude;
        protected bool m_UpperIntervalMeasured;
        protected VFInteger m_DsoChannelNormal;
        protected VFInteger m_DsoChannelComplement;
        /// <summary>
        /// Opposite LP level, held fixed while the swept level changes. Only OnCreate for type
        /// "Low" assigns it (1.2 V), so for "High" it keeps the default 0 V.
        /// </summary>
        protected double m_ComplementLevel;
        /// <summary>
        /// Parallel lists of swept and measured levels, recreated in each Init.
        /// </summary>
        protected ArrayList m_SetAmplitudes;
        protected ArrayList m_MeasuredAmplitudes;
        protected string m_ChannelName;
        protected string m_Type;
        protected string m_Line;
        /// <summary>
        /// Derived from m_DsoChannelNormal in Init; the scope triggers on the same channel it
        /// measures.
        /// </summary>
        private ScopeSourceE m_TriggerSource;
        private IVFAgDsoChannel m_DsoChannel;

        public LpLevelsCalibration(int procedureID, CPhyChannelE testedChannel, string type, string line): base(procedureID, testedChannel)
        {

            m_MinValue = new VFValue("Min Level", 0.05, 0.0, 2.0, UnitType.Voltage);
            m_MaxValue = new VFValue("Max Level", 0.5, 0.0, 2.0, UnitType.Voltage);
            m_StepSize = new VFValue("Step Size", 0.05, 0.0, 2.0, UnitType.Voltage);
            m_MeasValue = new VFValue("Set Value", 0, 0.0, 2.0, UnitType.Voltage);
            m_MeasAmplitude = new VFValue("Meas Value", 0, 0.0, 2.0, UnitType.Voltage);
            m_DsoChannelNormal = new VFInteger("DSO channel Dp", 4, 1, 4);
            m_DsoChannelComplement = new VFInteger("DSO channel Dn", 2, 1, 4);
            Name = "LP Level Calibration " + type + " " + ChannelName + " " + line;
            // Compared case-insensitively here, whereas every other check on m_Type matches "Low"
            // or "High" exactly.
            m_UpperIntervalMeasured = type.ToLower().Equals("high");
            Description = "This procedure does the calibration of LP levels for the generators.";
            // Replaces the min and max created above with 0.6 V and 1.3 V, without explicit
            // limits. These are the "High" defaults, which OnCreate overrides for "Low".
            m_MinValue = new VFValue("Min LP High Level", 0.6, UnitType.Voltage);
            m_MaxValue = new VFValue("Max LP High Level", 1.3, UnitType.Voltage);
            m_AppendDateToName = true;
            m_IsCalibrationProcedure.Value = true;
            m_Type = type;
            m_Line = line;
        }

        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }
            // Case-sensitive check: only "Low" gets the -0.1 V to 0.7 V sweep and the 1.2 V
            // complement level.
            if (m_Type.Equals("Low"))
            {
                m_MinValue.SetValueAndDefault(-0.1);
                m_MaxValue.SetValueAndDefault(0.7);
                m_ComplementLevel = 1.2;
            }
            Properties.Add(m_MinValue);
            Properties.Add(m_MaxValue);
            Properties.Add(m_StepSize);
            m_DsoChannelNormal.Visibility = VFVisibilityE.Editable;
            this.Properties.Add(m_DsoChannelNormal);
            m_DsoChannelComplement.Visibility = VFVisibilityE.Editable;
            this.Properties.Add(m_DsoChannelComplement);
            ArrayList requiredInstruments = new ArrayList();
            requiredInstruments.Add(m_Dso);
            // The DSO is always required. The M8000 system is added only outside plug-in mode, and
            // either both M8190 systems or the single M8195 system is added.
            if (!Station.PlugInMode)
            {
                requiredInstruments.Add(Station.M8000System);
            }
            if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
            {
                requiredInstruments.Add(Station.M8190_1System);
                requiredInstruments.Add(Station.M8190_2System);
            }
            else
            {
                requiredInstruments.Add(Station.M8195_1System);
            }
            
            this.SetRequiredInstruments((IVFInstrument[])requiredInstruments.ToArray(typeof(IVFInstrument)));
            
            // Selects the stored table by type and line; any line other than "A" or "B" maps to
            // the C table.
            if (m_Type == "Low")
            {
                if (m_Line.Equals("A"))
                {
                    m_CalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPLowLevelA, Offline);
                }
                else if (m_Line.Equals("B"))
                {
                    m_CalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPLowLevelB, Offline);
                }
                else
                {
                    m_CalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPLowLevelC, Offline);
                }
            } 
                
            else if (m_Type == "High")
            {
                if (m_Line.Equals("A"))
                {
                    m_CalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPHighLevelA, Offline);
                }
                else if (m_Line.Equals("B"))
                {
                    m_CalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPHighLevelB, Offline);
                }
                else
                {
                    m_CalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPHighLevelC, Offline);
                }
            }
                
            if ((m_CalTable != null) && (m_CalTable.Count > 0))
            {
                // A stored table of exactly two entries marks the procedure NotRun, so no history
                // verdict is derived from it.
                if (m_CalTable.Count == 2) // simple linear: only two values, not to be scaled!
                {
                    State = SequenceTargetStateE.NotRun; 
                }
                else
                {
                    // Shows the stored table's timestamp in the name and judges the stored data by
                    // its decreasing-Y monotony.
                    m_LastCalibrationDate.Value = m_CalTable.TimeStamp;
                    Name += "; " + m_LastCalibrationDate.ToString();
                    m_CalTable.MonotonyY = MonotonyType.Decreasing;
                    if (m_CalTable.CheckMonotony())
                    {
                        if (m_CalTable.IsOffline())
                        {
                            this.State = SequenceTargetStateE.PassedOfflineHistory;
                        }
                        else
                        {
                            this.State = SequenceTargetStateE.PassedHistory;
                        }
                        
                    }
                    else
                    {
                        this.State = SequenceTargetStateE.FailedHistory;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the connection text from the channel name and line, with the line letter appended
        /// directly with no separator, followed by the generator model.
        /// </summary>
        public override string GetConnectionName()
        {
            string connectionName = "LP Levels Calibration";
            connectionName += " " + ChannelName + m_Line;
            if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
            {
                connectionName += " M8190A";
            }
            else
            {
                connectionName += " M8195A";
            }
            return connectionName;
        }

        protected override bool Init()
        {
            string tableName = "LP Levels";
            string channelName = m_ChannelName;

            TableName = tableName + " Calibration " + channelName;
            // Maps DSO channel 1 to 4 onto the matching trigger source; the property is limited to
            // 1..4, and any other value falls back to channel 1.
            switch (m_DsoChannelNormal.Value)
            {
                case 1: m_TriggerSource = ScopeSourceE.CHANnel1;
                    break;
                case 2: m_TriggerSource = ScopeSourceE.CHANnel2;
                    break;
                case 3: m_TriggerSource = ScopeSourceE.CHANnel3;
                    break;
                case 4: m_TriggerSource = ScopeSourceE.CHANnel4;
                    break;
                default : m_TriggerSource = ScopeSourceE.CHANnel1;
                    break;
            }
            m_DsoChannel = m_Dso.GetChannel(m_DsoChannelNormal.Value);

            if (!base.Init())
            {
                return false;
            }

            InitGraphTable();
            // The sweep runs from the top down, so the first Step programs m_MaxValue.
            m_MeasValue.Value = m_MaxValue.Value;
            // Previous points are discarded before the sweep, so the table holds only this run's
            // data.
            m_CalTable.Clear();
            m_SetAmplitudes = new ArrayList();
            m_MeasuredAmplitudes = new ArrayList();

            // Scope setup is attempted a second time after any exception; if that attempt also
            // throws, the exception propagates out of Init.
            try
            {
                InitDso();
            }
            catch (Exception)
            {
                InitDso();
            }

            GenerateStepMessage();
            return true;
        }

        protected override void SetupSystem()
        {
            StopSystems();
            SetOutputs(false);
            // Loads a calibration pattern of 16 high then 16 low LP symbols, which gives the scope
            // a repeating edge to trigger on and levels to measure.
            m_CPhyPatternGenerator.GenerateAndLoadCalibrationPattern("HHHHHHHHHHHHHHHHLLLLLLLLLLLLLLLL", "HH");
            CPhyTimings timings = m_CPhyPatternGenerator.CPhyTiming;
            // A 10 MHz LP rate; InitDso derives the time base from this value.
            timings.LpFrequency = 10000000;
            m_CPhyPatternGenerator.SetTimings(timings);
            InitMipiPatternGenerator();
            SetOutputs(true);
            
            CPhyLevels levels = Product.DefaultLevels;
            m_CPhyPatternGenerator.SetLevels("All", levels, false);

            // Waits 500 ms after setting default levels so the outputs settle before the systems
            // start.
            System.Threading.Thread.Sleep(500);
            StartSystems(false);
            Product.InitHWSetting = true;
        }

        private void InitDso()
        {
            m_Dso.Reset();
            double lpFrequency = m_CPhyPatternGenerator.CPhyTiming.LpFrequency;

            VFTriggerEdgeSetup trigger;
            if (m_Type.Equals("High"))
            {
                trigger = new VFTriggerEdgeSetup((DsoTriggerSourceE)m_TriggerSource, DsoTriggerSlopeE.POSitive);
            }
            else
            {
                trigger = new VFTriggerEdgeSetup((DsoTriggerSourceE)m_TriggerSource, DsoTriggerSlopeE.NEGative);
            }
            // With the 10 MHz LP rate, 2 / 1e7 gives 200 ns per division.
            m_Dso.SetTimeBaseScale(2 / lpFrequency);
            m_Dso.SetTriggerEdgeMode(trigger);
            ((IVFScopeInputChannel)m_Dso.GetChannel(m_DsoChannelNormal.Value)).SetScale(0.4);
            // CenterWaveForm's return value is used as the initial trigger level; Step later moves
            // the trigger to the midpoint of the programmed swing.
            double triggerLevel = CenterWaveForm(m_DsoChannelNormal.Value);

            m_Dso.SetTriggerLevel(m_TriggerSource, triggerLevel);
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);
            // 50000-series scopes get 2 GSa/s and all others 4 GSa/s, with 800000 points in both
            // cases.
            if (m_Dso.DsoSeries.ToString().Contains("50000_Series"))
            {
                m_Dso.SetSampling(800000, 2000000000);
            }
            else
            {
                m_Dso.SetSampling(800000, 4000000000);
            }
            m_Dso.SetHistogramMode(HistogramModeE.WAVeforms);
            m_Dso.ClearDisplay();
            SetupEmbedding();
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }
            // An abort before any work ends the step with true; an abort after the X value is
            // recorded returns false.
            if (Abort) { return true; }
            base.SetX(TableName, new VFValue(m_MeasValue));
            double meas = 0.0;
            if (Abort) { return false; }
            CPhyLevels levels = m_CPhyPatternGenerator.CPhyLevels;
            // All three lines get the same pair of levels whatever m_Line is; only the stored
            // table depends on the line.
            if (m_Type.Equals("High"))
            {
                levels.V_LPHighA = m_MeasValue.Value;
                levels.V_LPLowA = m_ComplementLevel;
                        
                levels.V_LPHighB = m_MeasValue.Value;
                levels.V_LPLowB = m_ComplementLevel;
                        
                levels.V_LPHighC = m_MeasValue.Value;
                levels.V_LPLowC = m_ComplementLevel;
            }
            else
            {
                levels.V_LPLowA = m_MeasValue.Value;
                levels.V_LPHighA = m_ComplementLevel;
                        
                levels.V_LPLowB = m_MeasValue.Value;
                levels.V_LPHighB = m_ComplementLevel;
                        
                levels.V_LPLowC = m_MeasValue.Value;
                levels.V_LPHighC = m_ComplementLevel;
            }
            m_CPhyPatternGenerator.SetLevels("All", levels, false);
            ((IVFScopeInputChannel)m_DsoChannel).SetScale(Math.Max((levels.V_LPHighA - levels.V_LPLowA) / 4, 0.01));
            m_Dso.SetTriggerLevel(m_TriggerSource, ((levels.V_LPHighA - levels.V_LPLowA) / 2) + levels.V_LPLowA);

            // The expected level passed is the set value plus a tenth of the complement level. For
            // example, Low at 0.3 V gives 0.3 + 0.12 = 0.42 V; for High, the complement is 0, so
            // it is the set value itself.
            meas = MeasureLevel(m_DsoChannelNormal.Value, m_MeasValue.Value + 0.1*m_ComplementLevel, 50e-9, 400e-9, false);

            // Fails only if both limits are exceeded. At a set level of 1.0 V, 0.85 V passes
            // because the 0.15 V deviation is under 0.2 V. For negative set values, the relative
            // bound is negative, so only the 0.1 V absolute limit applies.
            if (Math.Abs(meas - m_MeasValue.Value) > m_MeasValue.Value * 0.2  && Math.Abs(meas - m_MeasValue.Value) > 0.1)
            {
                Log(VFLogSeverityTypeE.Critical, "Measured Level deviates from set level by more than 20%. Please check setup (high impedance probes are needed).");
                return false;
            }
            // A plausible point is appended to both the table and the lists before deciding
            // whether to continue.
            m_MeasAmplitude.Value = meas;
            m_SetAmplitudes.Add(m_MeasValue.Value);
            m_CalTable.Append(m_MeasValue.Value, m_MeasAmplitude.Value);
            m_MeasuredAmplitudes.Add(m_MeasAmplitude.Value);

            AddY(TableName, "Measured Level", new VFValue(m_MeasAmplitude.Value, UnitType.Voltage));

            AddResult(TableName, true);
            // When NextStep declines, this was the last point and the table is finalised. Rounding
            // to 3 decimals in both places keeps float drift from adding or skipping a step.
            if (!NextStep())
            {
                // This branch is reached when the sweep landed exactly on the minimum, e.g. 1.3 V
                // down to 0.6 V in 0.05 V steps. A step size that overshoots, such as 0.2 V
                // (ending at 0.5 V), goes to the else branch instead.
                if (Math.Round(m_MeasValue.Value, 3) >= Math.Round(m_MinValue.Value, 3))
                {
                    // Only the last point's deviation is tested here, with m_MaxValue used as the
                    // threshold.
                    if (Math.Abs(m_MeasValue.Value-m_MeasAmplitude.Value) > m_MaxValue.Value)
                    {
                        Log(VFLogSeverityTypeE.Critical, "Signal deviates from expected value. Please check connections.");
                        AddResult(TableName, false);
                        Result.Value = ProcedureResultType.Incomplete;
                        SetX(TableName, new VFValue(0, UnitType.Voltage));
                    }
                    else
                    {
                        // A non-monotonic table marks the run Incomplete and returns before the
                        // timestamp, generator update or save.
                        m_CalTable.MonotonyY = MonotonyType.Decreasing;
                        if (m_CalTable.CheckMonotony())
                        {
                            Result.Value = ProcedureResultType.Passed;
                            m_CalTable.CopyToInitialCalTable();
                        }
                        else
                        {
                            Result.Value = ProcedureResultType.Incomplete;
                            Log(VFLogSeverityTypeE.Critical, "Array is not monotonic. Please check measurement data.");
                            return true;
                        }
                        m_CalTable.TimeStamp = DateTime.Now;
                        // Hands the finished table to the generator under the same type and line
                        // key that OnCreate read it from.
                        if (m_Type.Equals("High"))
                        {
                            if (m_Line.Equals("A"))
                                m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPHighLevelA, m_CalTable);
                            else if (m_Line.Equals("B"))
                                m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPHighLevelB, m_CalTable);
                            else
                                m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPHighLevelC, m_CalTable);
                        }
                        else
                        {
                            if (m_Line.Equals("A"))
                                m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPLowLevelA, m_CalTable);
                            else if (m_Line.Equals("B"))
                                m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPLowLevelB, m_CalTable);
                            else
                                m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.LPLowLevelC, m_CalTable);
                        }
                        // Persists the table to the station calibration data, with the Offline
                        // flag selecting the store.
                        Station.CalData.SaveCalTable(m_CalTable, Offline);
                    }
                }
                else
                {
                    AddResult(TableName, true);
                    // Appends a 0 V entry only to the measured list, not to the table, when both
                    // the minimum and the last reading are positive.
                    if (m_MinValue.Value > 0 && meas > 0)
                    {
                        m_MeasuredAmplitudes.Add(0);
                    }
                    // Besides monotony, this path needs at least five points. On success it saves
                    // to the station data but does not pass the table to the generator with
                    // SetCalibrationTable.
                    if (!m_CalTable.CheckMonotony())
                    {
                        Result.Value = ProcedureResultType.Incomplete;
                        Log(VFLogSeverityTypeE.Critical, "Array is not monotonic. Please check measurement data.");
                    }
                    else if (m_CalTable.Count < 5)
                    {
                        Result.Value = ProcedureResultType.Incomplete;
                        Log(VFLogSeverityTypeE.Critical, "Not enough data. Please check measurement data.");
                    }
                    else
                    {
                        Result.Value = ProcedureResultType.Passed;
                        m_CalTable.MonotonyY = MonotonyType.Decreasing;
                        m_CalTable.CopyToInitialCalTable();
                        m_CalTable.TimeStamp = DateTime.Now;
                        Station.CalData.SaveCalTable(m_CalTable, Offline);
                    }
                }
            }
            return true;
        }

        protected virtual bool NextStep()
        {
            // Steps down only while the rounded set level is above the rounded minimum, then fires
            // the next-step request. Returning false tells Step the sweep is over.
            if (Math.Round(m_MeasValue.Value, 3) > Math.Round(m_MinValue.Value, 3))
            {
                m_MeasValue -= m_StepSize.Value;
                GenerateStepMessage();
                FireNextStepRequest();
                return true;
            }
            else
            {
                return false;
            }
        }

        protected double FindLpHsEdge(int dsoChannel)  
        {
            // Fallback result when no scope is connected: 95% of the set level minus 50 mV, e.g.
            // 1.0 V gives 0.9 V.
            double result = m_MeasValue.Value*0.95 - 0.05;
            double offSet = 0.125;
            ScopeSourceE source = ScopeSourceE.CHANnel1;
            switch(dsoChannel)
            {
                case 1: source = ScopeSourceE.CHANnel1;
                    break;
                case 2: source = ScopeSourceE.CHANnel2;
                    break;
                case 3: source = ScopeSourceE.CHANnel3;
                    break;
                case 4: source = ScopeSourceE.CHANnel4;
                    break;
            }
            
            // Shows only the chosen channel and builds a vertical histogram of it at 125 mV/div
            // with a 250 mV offset, within ±200 ns of the trigger.
            if (m_Dso.Connected)
            {
                m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel2, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel3, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel4, false);
                m_Dso.DisplaySource(source, true);
                m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, dsoChannel);
                m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
                ((IVFScopeInputChannel)m_Dso.GetChannel(dsoChannel)).SetOffset(offSet*2);
                ((IVFScopeInputChannel)m_Dso.GetChannel(dsoChannel)).SetScale(offSet);
                m_Dso.SetHistogramVerticalLimits(0.1, 0.08);
                m_Dso.SetHistogramHorizontalLimits(-200e-9, 200e-9);
                // The waits before and after the single acquisition give the scope time to apply
                // settings and fill the histogram; the most frequent value is then taken as the
                // level.
                System.Threading.Thread.Sleep(500);
                m_Dso.ClearDisplay();
                m_Dso.AcquireOnce();
                System.Threading.Thread.Sleep(800);
                result = m_Dso.GetHistogramMostFrequentlyValue();
            }
            
            return result;
        }

        protected override bool CleanUp(bool sequenceComplete)
        {
            // Re-enables the outputs before the base cleanup runs.
            SetOutputs(true);
            return base.CleanUp(sequenceComplete);
        }

        private bool InitGraphTable()
        {
            VFGraphTable graphTable = new VFGraphTable(TableName);
            if (m_Type.Equals("High"))
            {
                graphTable.Caption = TableName + " High " + m_Line;
            }
            else
            {
                graphTable.Caption = TableName + " Low " + m_Line;
            }
            
            
            graphTable.Title = graphTable.Caption;
            graphTable.SubTitle = "Calibrates the Generator LP Level";
            // Both axes span from 0.1 V below the minimum to just under 0.1 V above the maximum,
            // e.g. 0.5 V to about 1.4 V for the "High" defaults.
            graphTable.DefineXAxis("Set Level", new VFValue(m_MinValue.Value - 0.1, UnitType.Voltage), m_MaxValue + 0.1 - 0.0000000001, -3, ScaleType.Linear);
            graphTable.DefineY1Axis("Measured Level", new VFValue(m_MinValue.Value - 0.1, UnitType.Voltage), new VFValue(m_MaxValue.Value + 0.1 - 0.0000000001, UnitType.Voltage), -3, ScaleType.Linear);
            graphTable.AddY1Plot("Measured Level", 0, UnitType.Voltage, false);
            graphTable.AddXColumn("Set Level", 0, UnitType.Voltage);
            graphTable.PassFailColumn = PassFailColumnType.OneForAllY;
            // If the table data cannot be initialised, the failure is logged and no viewer is
            // attached.
            if (!InitTableData(graphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", graphTable.Name);
                return false;
            }
            this.AttachViewer(false);
            return true;
        }

        private void GenerateStepMessage()
        {
            if (m_Type.Equals("High"))
            {
                // The swept level uses the value's own formatting, while the complement is printed
                // with up to three decimals, e.g. 1.2 V appears as "1.2 V".
                StepMessage = "Calibrating V_OH = " + m_MeasValue.ToFormattedNumberString() + "; V_OL = " + new VFValue(m_ComplementLevel, UnitType.Voltage).Value.ToString("0.###") + " V";
            }

            else
            {
                StepMessage = "Calibrating V_OL = " + m_MeasValue.ToFormattedNumberString() + "; V_OH = " + new VFValue(m_ComplementLevel, UnitType.Voltage).Value.ToString("0.###") + " V";
            }
        }
    }
}
