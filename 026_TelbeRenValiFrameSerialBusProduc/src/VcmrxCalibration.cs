/*
 * Calibrates the generator LP level by stepping a set level down from a maximum and measuring the
 * normal and complement outputs on an oscilloscope at each step. Init checks the Output Amplifier
 * calibration and the scope channel choice, builds the graph table, clears the two calibration
 * tables and sets up the scope. SetupSystem then loads an HS burst pattern, timings and start
 * levels and aligns the generator. Each Step applies the current set level, measures both outputs,
 * appends rows to the tables, and lowers the level until a measured level reaches the minimum. At
 * that point the tables are checked, and stored when they pass.
 */
using System;
using System.Threading;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// This class contains all functions required to perform the LP level (V_ILHS)
    /// calibration for the DPhyProduct.
    /// </summary>
    public class VcmrxCalibration : MipiProcedure
    {
        #region Attributes

        /// <summary>
        /// The calibration tables
        /// </summary>
        protected VFCalTable1dim[] m_CalTables;

        /// <summary>
        /// States if the upper interval has been measured.
        /// </summary>
        protected bool m_UpperIntervalMeasured;

        /// <summary>
        /// Channel, module and generator names are taken in OnCreate; CheckRequiredCalibration
        /// re-derives the module and generator before it logs.
        /// </summary>
        protected string m_ChannelName;
        private string m_ModuleName;
        private string m_GeneratorName;

        #endregion  // Attributes

        #region Properties
        /// <summary>
        /// The sweep finishes once the measured level is at or below this value; it also sets the
        /// left edge of the graph's X axis.
        /// </summary>
        protected VFValue m_MinValue = new VFValue("Min Level", -0.05, -0.10, +0.20, UnitType.Voltage);
        /// <summary>
        /// The level the sweep starts at; a quarter of it is also the largest allowed gap between
        /// set and measured level (0.125 V at the default 0.5 V).
        /// </summary>
        protected VFValue m_MaxValue = new VFValue("Max Level", 0.5, 0, 1.00, UnitType.Voltage);
        /// <summary>
        /// The amount the set level drops per step; below 0.1 V only half of it is used.
        /// </summary>
        protected VFValue m_StepSize = new VFValue("Step Size", 0.15, 0.05, 0.5, UnitType.Voltage);

        /// <summary>
        /// The set level that is currently applied; it starts at m_MaxValue and falls after each
        /// good step.
        /// </summary>
        protected VFValue m_MeasValue = new VFValue("Set Value", 0, UnitType.Voltage);
        /// <summary>
        /// Holds the most recent measured level; after a Step it is the complement reading, which
        /// decides whether the sweep goes on.
        /// </summary>
        protected VFValue m_MeasAmplitude = new VFValue("Meas Value", 0, UnitType.Voltage);
        /// <summary>
        /// Set in Init to half the starting set level, 0.25 V at the default maximum.
        /// </summary>
        protected VFValue m_SwingCenter = new VFValue("Center of Swing", 0, UnitType.Voltage);

        /// <summary>
        /// The scope input numbers for the normal and complement outputs; Init overwrites both from
        /// the configured calibration channels.
        /// </summary>
        protected VFInteger m_DsoChannelNormal = new VFInteger("DSO channel Dp", (int)CalibrationChannelE.Channel1);
        protected VFInteger m_DsoChannelComplement = new VFInteger("DSO channel Dn", (int)CalibrationChannelE.Channel2);

        #endregion  // Properties

        #region Construction and standard component interface

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="procedureID">ID of the procedure.</param>
        /// <param name="testedChannel">The tested channel.</param>
        public VcmrxCalibration(int procedureID, MipiChannelE testedChannel)
            : base(procedureID, testedChannel)
        {
            // The tested channel goes into the name, so each channel gets its own procedure.
            Name = "V_ILHS Calibration " + testedChannel;
            Description = "This procedure does the calibration of levels for the data and clock generators.";
            m_MinValue.Value = -0.05;
            m_MaxValue.Value = 0.5;

            m_AppendDateToName = true;
            m_IsCalibrationProcedure.Value = true;
        }

        #endregion  // Construction and standard component interface

        #region Methods

        /// <summary>
        /// Called after the object is created.
        /// </summary>
        /// <remarks>
        /// Adds the properties and reads the existing calibration tables.
        /// </remarks>
        /// <returns>True on success.</returns>
        public override bool OnCreate()
        {
            // Perform root behavior
            if (!base.OnCreate())
            {
                // A failed base OnCreate stops here, so no properties are added and no tables are
                // loaded.
                return false; // Error during root function
            }

            // The module and generator names are derived once here; GetConnectionName and
            // CheckRequiredCalibration use them.
            string textStr = ChannelName;
            m_ChannelName = ChannelName;
            GetModuleAndGeneratorString(textStr, out m_ModuleName, out m_GeneratorName);

            // Only the minimum, maximum and step size are shown as user properties.
            Properties.Add(m_MinValue);
            Properties.Add(m_MaxValue);
            Properties.Add(m_StepSize);

            m_UseSwingCalibration.Value = false;
            // Element 0 of the stored VicmLp tables decides the starting state; a null or empty
            // table leaves the state untouched.
            m_CalTables = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.VicmLp);

            if (m_CalTables[0] != null && m_CalTables[0].Count > 0)
            {
                
                if (m_CalTables[0].Count == 2) //breaking point with Swing capability
                {
                    // A two-row table is marked as passed history; it gets no date suffix and no
                    // monotony check.
                    State = SequenceTargetStateE.PassedHistory;
                }
                else
                {
                    // The stored table's timestamp is shown in the procedure name, after a
                    // semicolon.
                    m_LastCalibrationDate.Value = m_CalTables[0].TimeStamp;
                    Name += "; " + m_LastCalibrationDate;
                    // Stored tables are rechecked against a decreasing Y order (the sweep steps
                    // the level down and InitCalTables makes these tables decreasing); a table
                    // that fails this leaves the procedure in the error state.
                    m_CalTables[0].MonotonyY = MonotonyType.Decreasing;
                    if (m_CalTables[0].CheckMonotony())
                    {
                        // A monotonic table reports offline history if it came from an offline
                        // run; otherwise the procedure stays NotRun.
                        if (m_CalTables[0].IsOffline())
                        {
                            State = SequenceTargetStateE.PassedOfflineHistory;
                        }
                        else
                        {
                            State = SequenceTargetStateE.NotRun;
                        }
                    }
                    else
                    {
                        // A stored table that is not monotonic is marked as failed history.
                        State = SequenceTargetStateE.FailedHistory;
                    }
                }
            }
            return true;
        }
        // adjust connection-setup text to the selected oscilloscope channels
        protected override void ModifyConnectionSetupText(VFConnectionSetup cs)
        {
            // The description must contain the marker " Oscilloscope, Channel " at least twice;
            // otherwise arr[1] or arr[2] is out of range.
            string s = cs.Description;
            // With exactly two markers the split gives three parts: the text before the first
            // marker, between the markers, and after the second.
            String[] arr = s.Split(new string[] { " Oscilloscope, Channel " }, StringSplitOptions.None);
            // The one character after each marker is dropped and replaced by the configured scope
            // channel. For example, "Channel 1" and "Channel 2" become "Channel 3" and "Channel 4"
            // when the scope channels are set to 3 and 4.
            string t =  String.Concat(arr[0], " Oscilloscope, Channel ", m_DsoChannelNormal.Value, arr[1].Substring(1), " Oscilloscope, Channel ", m_DsoChannelComplement.Value, arr[2].Substring(1));

            // A note is added only for channels other than the default pair 1 and 2; the Contains
            // check stops the note being added twice when the text is rebuilt again.
            if (m_DsoChannelNormal.Value != 1 || m_DsoChannelComplement.Value != 2 )
                if (!t.Contains("The default calibration channels are changed"))
                    t = t + " \\par The default calibration channels are changed. Connection diagram doesn't correspond to the changes. Pleae connect to the proper oscilloscope channels based on the text described above.";

            // The rebuilt text replaces the description on the setup object that was passed in.
            cs.Description = t;


        }               
        /// <summary>
        /// Reads the connection name.
        /// </summary>
        /// <returns>The connection name.</returns>
        public override string GetConnectionName()
        {
            // The name depends on the generator type: M8190A uses the channel name, and any other
            // configuration uses the module and generator names.
            string name = "LP Levels Calibration ";

            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                name += ChannelName;
                name += " M8190A";
                return name;
            }

            name = name + m_ModuleName + " " + m_GeneratorName;
            name += " M8195A";
            return name;
        }

        /// <summary>
        /// The procedure can only run if a matching Output Amplifier calibration is present; each
        /// reason for refusal is logged as critical.
        /// </summary>
        private bool CheckRequiredCalibration()
        {
            VFCalTable1dim[] calTables;
            double valueX;
            double valueY;

            double valueX2 = 0;
            double valueY2 = 0;

            // The Output Amplifier tables are looked up by the channel index of the module, not by
            // the channel name used for the VicmLp tables.
            calTables = (VFCalTable1dim[])Station.GetCalibrationTable(GetChannelIndexFromModule(m_ModuleName).ToString(), MipiCalibrationTypeE.OutputAmplifier);
            // A missing table ends the check before any row is read.
            if (calTables[0] == null)
            {
                GetModuleAndGeneratorString(ChannelName, out m_ModuleName, out m_GeneratorName);
                Log(VFLogSeverityTypeE.Critical, "Output Amplifier Calibration missing for " + m_ModuleName + " " + m_GeneratorName);
                return false;
            }

            // For M8195A tables with more than two rows, the X value of row 2 is passed on to the
            // configuration check; otherwise that value stays 0.
            calTables[0].Get(0, out valueX, out valueY);
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8195A && calTables[0].Count > 2 )
                calTables[0].Get(2, out valueX2, out valueY2);

            // A table with zero maximum size, or one that no longer fits the current
            // configuration, counts as a missing calibration.
            if (calTables[0].MaxSize == 0 || CheckConfigurationChanged(calTables[0].Count, valueX2))
            {
                GetModuleAndGeneratorString(ChannelName, out m_ModuleName, out m_GeneratorName);
                Log(VFLogSeverityTypeE.Critical, "Output Amplifier Calibration missing for " + m_ModuleName + " " + m_GeneratorName);
                return false;
            }

            // An offline Output Amplifier calibration is only accepted for an offline run.
            if (calTables[0].IsOffline() && !Offline)
            {
                GetModuleAndGeneratorString(ChannelName, out m_ModuleName, out m_GeneratorName);
                Log(VFLogSeverityTypeE.Critical, "Online Output Amplifier Calibration missing for " + m_ModuleName + " " + m_GeneratorName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the stored table does not fit the configured generator; M8190A
        /// configurations always return false here.
        /// </summary>
        private bool CheckConfigurationChanged(double calTableCount, double thirdRowValue)
        {
            // For other configurations, fewer than four rows, or a zero third-row value on a
            // module that CheckM8195Config accepts, counts as a change.
            if (m_ParBertConfiguration != MipiParBERTConfigE.M8190A)
            {
                if (calTableCount<4) //calibration tables are not filled
                     return true;
                else if (thirdRowValue == 0 && CheckM8195Config(m_ModuleName)) //index of single 2 channel generator is different on single and multi channel modules                
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The checks come before base.Init, so a missing calibration or a clash of scope channels
        /// returns false before base.Init, the graph table and the scope setup run.
        /// </summary>
        protected override bool Init()
        {
            // The table name must be set before InitGraphTable and before any SetX or AddY call,
            // since those calls address the table by this name.
            TableName = "V_ILHS Calibration " + m_ChannelName;
            // The scope channels are copied from the calibration channel settings on every Init,
            // so changes made between runs take effect.
            m_DsoChannelNormal.Value =(int) m_CalibrationChannel1.Value;
            m_DsoChannelComplement.Value = (int)m_CalibrationChannel2.Value;
            // The normal and complement outputs must use different scope channels.
            if (!CheckRequiredCalibration() || m_DsoChannelNormal.Value == m_DsoChannelComplement.Value)
            {
                if (m_DsoChannelNormal.Value == m_DsoChannelComplement.Value)
                {
                    Log(VFLogSeverityTypeE.Critical, "Calibration channels for normal and complement need to be different.");
                }

                // Results are set up even on failure so that Result.Name can be used for the log
                // context.
                InitResults();
                //Make sure the product name is available for the log context.
                VFLog2.Instance.SetLogContext(Result.Name.Split(';')[0] + Result.Name[Result.Name.Length - 1]);
                return false;
            }

            // The base Init runs only after the calibration check has passed.
            if (!base.Init())
            {
                return false;
            }

            //Init graph table
            InitGraphTable();

            //Init local variables
            m_MeasValue.Value = m_MaxValue.Value;
            // The sweep starts at the maximum level, and both tables are cleared, so rows appended
            // in Step come from this run only.
            m_UpperIntervalMeasured = false;

            m_CalTables[0].Clear();
            m_CalTables[1].Clear();

            // With the default maximum of 0.5 V the swing center becomes 0.25 V.
            m_SwingCenter.Value = m_MeasValue.Value / 2;

            // An abort that arrived during setup stops Init before the scope is configured.
            if (Abort)
            {
                return false;
            }

            // Scope setup is tried twice; an exception on the second try is not caught and leaves
            // Init.
            try
            {
                InitDso();
            }
            catch (Exception)
            {
                // second try
                InitDso();
            }

            // round values to 3 digits and then multiply to remove roundoff inaccuracies.
            GenerateStepMessage();
            // The step message is shown for the starting level before the first Step.
            return true;
        }

        /// <summary>
        /// Running systems are stopped and editor parameters are reset first, so nothing from an
        /// earlier setup remains.
        /// </summary>
        protected override void SetupSystem()
        {
            StopSystems();

            m_DPhyEditor.ResetParameters();
            byte[] data;

            // The burst length follows the generator: 200 bytes for M8190A, and 800, 1200 or 1600
            // bytes for 2, 3 or 4 channel modules. Any other channel count also gets 1600.
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)       
                data = new byte[200]; // 1 channel is enough for M8190A calibration
            else if (Product.NumberOfChannels == 2)
                data = new byte[800]; //2channel modules
            else if (Product.NumberOfChannels == 3)
                data = new byte[1200]; //3channel module
            else
                data = new byte[1600]; //4channel module

            // Every byte is 0xAA, a steady alternating bit pattern for the HS burst.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 0xAA;
            }
            // The HS burst is sent with no LP data on all lanes.
            m_DPhyEditor.SetBurstHsData(ConvertByteArrayToString(data));
            m_DPhyEditor.SetBurstLpData("");
            m_DPhyEditor.SetSignalLane("All");

            // Timings
            MipiTimings timings = new MipiTimings();
            // Only the first configured HS frequency is used for the timings.
            timings.HsFrequency = (double)Product.HsFrequencies.Value[0];
            timings.LpFrequency = Product.LpFrequency.Value;
            timings.T_ClockPost = 0;
            timings.T_ClockPre = 0;
            //to work correctly for clock channels
            if (m_TestedChannel.Value.ToString().StartsWith("Clock"))
                timings.T_ClockPrepare = 0.5e-006;
            else
                timings.T_ClockPrepare = 0;
            timings.T_ClockTrail = 0;
            timings.T_ClockZero = 0;
            timings.T_HsPrepare = 0.5e-006;
            timings.T_HsTrail = 0;
            timings.T_HsZero = 0;
            timings.Mode = MipiModeE.Burst;
            m_DPhyEditor.SetTimings(timings);

            // Clock/data skew is marked invalid because the settings below change the signal;
            // CleanUp clears it again.
            Product.ClockDataSkewValid = false;
            //BERT settings levels
            MipiLevels levels = new MipiLevels();
            // These are the starting levels for the alignment; Step replaces them with the current
            // set level on every step.
            levels.SetLevels(0, 1.2, 0, 0.2);
            m_DPhyEditor.SetLevels("All", levels, false);

            // If alignment fails, the method asks for an abort and returns before Apply, so
            // InitHWSetting is not set.
            if (!AlignClockData())
            {
                Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
                FireAbortRequest();
                return;
            }

            // apply modified settings
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Setup System failed");
                FireAbortRequest();
            }
            // This line is also reached when Apply failed, after the abort request has been fired.
            Product.InitHWSetting = true;
        }

        private void InitDso()
        {
            // The scope is reset and then set up from the configured calibration channel and the
            // product's LP frequency.
            m_Dso.Reset();
            double hsFrequency = Product.HsFrequencies[0];
            double lpFrequency = Product.LpFrequency.Value;

            DsoTriggerSourceE dsoTriggerSource;
            GetTriggerSource(m_CalibrationChannel1.Value, out dsoTriggerSource);
            ScopeSourceE scopeSource;
            // Channel 1 is hidden first and the selected source is shown afterwards, so channel 1
            // stays visible when it is the selected source.
            GetScopeSource(m_CalibrationChannel1.Value, out scopeSource);
            m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
            m_Dso.DisplaySource(scopeSource, true);

            VFTriggerEdgeSetup edgeSetup = new VFTriggerEdgeSetup(dsoTriggerSource, DsoTriggerSlopeE.POSitive);

            // Setup Measurement
            m_Dso.SetTimeBaseScale((2 / (lpFrequency)));
            m_Dso.SetTimeBasePosition(0);
            m_Dso.SetTriggerEdgeMode(edgeSetup);
            ((IVFScopeInputChannel)m_Dso.GetChannel(m_DsoChannelNormal.Value)).SetScale(0.5);
            // A fixed 0.5 V trigger level is used until the waveform has been centered.
            m_Dso.SetTriggerLevel(scopeSource, 0.5);

            // The peak scale returned for the normal channel sets the trigger level on channel 1
            // at 1.4 times that value.
            double peakScale = CenterWaveForm(m_DsoChannelNormal.Value);
            m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel1, peakScale * 1.4);
            double peakScale2 = CenterWaveForm(m_DsoChannelComplement.Value);

            m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);

            // The scope is first asked for 40 GSa/s at 200000 points, and 20 GSa/s is used if that
            // request throws.
            try
            {
                m_Dso.SetSampling(200000, 40000000000);
            }
            catch (Exception)
            {
                m_Dso.SetSampling(200000, 20000000000);
            }

            m_Dso.SetHistogramMode(HistogramModeE.MEASurement);
            m_Dso.ClearDisplay();

            SetupEmbedding();
        }

        /// <summary>
        /// Runs the step function on the tested system.
        /// </summary>
        /// <remarks>
        /// Applies the current set level, measures the normal and complement
        /// levels and stores them in the calibration tables.
        /// </remarks>
        /// <returns>True on success.</returns>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            // A failed base step stops here; an abort request returns true without measuring.
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            if (Abort) { return true; }

            MipiLevels levels = new MipiLevels();
            double offset = 0;
            double valueIAVG = 0;

            if (Station.SwitchAvailable)
            {
                // The current set level is the last argument; with offset at zero both branches
                // pass the same value.
                levels.SetLevels(0, 1.2, offset, m_MeasValue.Value);
            }
            else
            {
                levels.SetLevels(0, 1.2, offset, m_MeasValue.Value + offset);
            }

            m_DPhyEditor.SetLevels("All", levels, false);

            // The set level is applied to the hardware before any scope reading; if this fails,
            // the step ends without measuring.
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Measurement values cannot be applied");
                return false;
            }
            // The X value of this table row is the set level, so each step adds one row.
            SetX(TableName, new VFValue(m_MeasValue));

            // The time base position is moved to 600 ns for the level readings.
            m_Dso.SetTimeBasePosition(600e-9);
            double avg;
            if(m_TestedChannel.Value.ToString().StartsWith("Clock"))
            {
                // Clock channels measure with the time base scale doubled and a width of four
                // divisions at that scale; halving the scale afterwards restores the earlier
                // setting.
                m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() * 2);
                avg = MeasureLevel(m_DsoChannelNormal.Value, m_MeasValue.Value, 700e-9, 4 * m_Dso.GetTimeBaseScale());
                m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() / 2);
            }
            else
            {
                // Data channels measure with fixed arguments instead of ones scaled to the time
                // base.
                avg = MeasureLevel(m_DsoChannelNormal.Value, m_MeasValue.Value, 700e-9, 1.30e-6);
            }
            
            m_MeasAmplitude.Value = avg;
            AddY(TableName, "Measured Normal V_ILHS", new VFValue(avg, UnitType.Voltage));

            // In an offline run the step waits one second so the sweep runs at a visible pace.
            if (Offline)
            {
                Thread.Sleep(1000);
            }

            // With a switch, half of each reading is summed into the common-mode value. Without
            // one, each table holds half the set level against half of its own output.
            if (Station.SwitchAvailable)
            {
                valueIAVG = avg / 2;
            }
            else
            {
                //store normal output only, the Ip not aligned to level
                m_CalTables[0].Append(m_MeasValue.Value / 2, m_MeasAmplitude.Value / 2);
            }

            if (m_TestedChannel.Value.ToString().StartsWith("Clock"))
            {
                m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() * 2);
                avg = MeasureLevel(m_DsoChannelComplement.Value, m_MeasValue.Value, 700e-9, 4 * m_Dso.GetTimeBaseScale());
                m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() / 2);
            }
            else
            {
                avg = MeasureLevel(m_DsoChannelComplement.Value, m_MeasValue.Value, 700e-9, 1.3e-6);
            }
            m_MeasAmplitude.Value = avg;

            // With a switch, both tables get the same row, the set level against the mean of the
            // two readings; for example, 0.4 V and 0.42 V give 0.41 V.
            if (Station.SwitchAvailable)
            {
                valueIAVG += avg / 2;
                m_CalTables[0].Append(m_MeasValue.Value, valueIAVG);
                m_CalTables[1].Append(m_MeasValue.Value, valueIAVG);
                AddY(TableName, "Measured Complement V_IHHS", new VFValue(avg, UnitType.Voltage));
                AddY(TableName, "Measured V_CMTX", new VFValue(valueIAVG, UnitType.Voltage));
            }
            else
            {
                m_CalTables[1].Append(m_MeasValue.Value / 2, m_MeasAmplitude.Value / 2);
                AddY(TableName, "Measured Complement V_ILHS", new VFValue(m_MeasAmplitude.Value, UnitType.Voltage));
            }

            // The sweep continues while the complement reading stays above the minimum; a reading
            // at or below it ends the sweep and the tables are evaluated.
            if (m_MeasAmplitude.Value > m_MinValue.Value)
            {
                // A gap larger than a quarter of the maximum fails the run. With the defaults,
                // setting 0.35 V and reading 0.2 V is 0.15 V off, over the 0.125 V limit.
                if (Math.Abs(m_MeasValue.Value - m_MeasAmplitude.Value) > m_MaxValue.Value / 4)
                {
                    Log(VFLogSeverityTypeE.Critical, "Signal deviates from expected value. Please check connections.");
                    AddResult(TableName, false);
                    Result.Value = ProcedureResultType.Failed;
                    // A zero row is added after the failed row, and no next step is requested.
                    SetX(TableName, new VFValue(0, UnitType.Voltage));
                    AddY(TableName, "Measured Normal V_ILHS", new VFValue(0, UnitType.Voltage));
                    AddResult(TableName, false);
                }
                else
                {
                    // Below 0.1 V the step is halved. With the defaults the levels are 0.5, 0.35,
                    // 0.2, 0.05, -0.025 and -0.1 V; the last one reads below -0.05 V and ends the
                    // sweep.
                    if (m_MeasValue.Value < 0.1)
                        m_MeasValue.Value -= m_StepSize.Value / 2;
                    else
                        m_MeasValue.Value -= m_StepSize.Value;
                    // Requesting the next step keeps the sweep going; the message then shows the
                    // new level.
                    AddResult(TableName, true);
                    FireNextStepRequest();
                    GenerateStepMessage();
                }                    
            }
            else
            {
                // The final row is marked as passed; the calibration outcome is decided by the
                // table checks that follow.
                AddResult(TableName, true);
                // Table 0 must be monotonic and hold at least three rows; otherwise nothing is
                // stored.
                if (!m_CalTables[0].CheckMonotony())
                {
                    Result.Value = ProcedureResultType.Failed;
                    Log(VFLogSeverityTypeE.Critical, "Array is not monotonic. Please check measurement data.");
                }
                else if (m_CalTables[0].Count < 3)
                {
                    Result.Value = ProcedureResultType.Failed;
                    Log(VFLogSeverityTypeE.Critical, "Not enough data. Please check measurement data.");
                }
                else
                {
                    Result.Value = ProcedureResultType.Passed;
                    // Both tables are marked as decreasing, copied to their initial tables and
                    // stamped with the same time, before being stored together.
                    m_CalTables[0].MonotonyY = MonotonyType.Decreasing;
                    m_CalTables[0].CopyToInitialCalTable();
                    m_CalTables[0].TimeStamp = DateTime.Now;
                    m_CalTables[1].MonotonyY = MonotonyType.Decreasing;
                    m_CalTables[1].CopyToInitialCalTable();
                    m_CalTables[1].TimeStamp = DateTime.Now;


                    // The pair is registered under the channel name and the VicmLp type, which is
                    // where OnCreate looks them up, and each table is then saved.
                    Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.VicmLp, (VFCalTable[])m_CalTables, Offline);
                    Station.SaveCalibrationTable(m_CalTables[0], Offline, "");
                    Station.SaveCalibrationTable(m_CalTables[1], Offline, "");
                    
                }
            }
            return true;
        }

        private void GenerateStepMessage()
        {
            // The set level is rounded to three decimals and shown in millivolts; for example, 0.5
            // V shows as "Setting offset = 500 mV".
            StepMessage = "Setting offset = " + Math.Round(m_MeasValue.Value, 3) * 1000 + " mV";
        }

        /// <summary>
        /// Measures the high speed level using a generator setup.
        /// </summary>
        /// <param name="dsoChannel">DSO channel number.</param>
        /// <returns>Found high speed level.</returns>
        protected double FindLpHsEdge(int dsoChannel)
        {
            // Scope channels 1 to 4 are mapped to their sources; any other number is left at
            // channel 1.
            double foundLevel;

            ScopeSourceE dsoInputChannel = ScopeSourceE.CHANnel1;
            switch (dsoChannel)
            {
                case 1:
                    dsoInputChannel = ScopeSourceE.CHANnel1;
                    break;
                case 2:
                    dsoInputChannel = ScopeSourceE.CHANnel2;
                    break;
                case 3:
                    dsoInputChannel = ScopeSourceE.CHANnel3;
                    break;
                case 4:
                    dsoInputChannel = ScopeSourceE.CHANnel4;
                    break;
            }

            // When connected, only the chosen input is shown, and a vertical histogram is read on
            // it at 0.125 V per division with an offset of 0.25 V.
            if (m_Dso.Connected)
            {
                double deltaU = 0.125;

                m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel2, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel3, false);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel4, false);
                m_Dso.DisplaySource(dsoInputChannel, true);

                m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, dsoChannel);
                m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
                ((IVFScopeInputChannel)m_Dso.GetChannel(dsoChannel)).SetOffset(deltaU * 2);
                ((IVFScopeInputChannel)m_Dso.GetChannel(dsoChannel)).SetScale(deltaU);

                // Set limits, else 'MostFrequentlyValue' might be wrong
                m_Dso.SetHistogramVerticalLimits(0.1, 0.08);
                // The histogram window is limited to ±200 ns around the trigger.
                m_Dso.SetHistogramHorizontalLimits(-200e-9, 200e-9);

                // Acquire and get histogram values
                Thread.Sleep(500);
                m_Dso.ClearDisplay();
                m_Dso.AcquireOnce();
                Thread.Sleep(800);

                // The histogram's most frequent value is taken as the level.
                foundLevel = m_Dso.GetHistogramMostFrequentlyValue();
            }
            else
            {
                // Without a scope connection, the level is made up from the set level; for
                // example, 0.5 V gives 0.425 V.
                foundLevel = m_MeasValue.Value * 0.95 - 0.05;
            }

            return foundLevel;
        }

        /// <summary>
        /// Called after a sequence is stopped.
        /// </summary>
        /// <param name="sequenceComplete">
        /// True if the sequence completed.
        /// False if the sequence was stopped.
        /// </param>
        protected override bool CleanUp(bool sequenceComplete)
        {
            // The skew flag that SetupSystem cleared is cleared again before the base clean-up,
            // whether or not the sequence completed.
            Product.ClockDataSkewValid = false;
            return base.CleanUp(sequenceComplete);
        }
        /// <summary>
        /// Creates a graph table with proper settings and attaches a table-viewer.
        /// </summary>
        /// <returns>True on success.</returns>
        private bool InitGraphTable()
        {
            // The graph table is named after TableName, so Init must set TableName before calling
            // this method.
            m_GraphTable = new VFGraphTable(TableName);
            m_GraphTable.Caption = TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Calibrates the Generator LP Level";
                       
            //Calculate min X value for the graph
            double minXValue = m_MinValue.Value - 2 * (m_StepSize.Value );
            if (minXValue > 0)
                minXValue = 0;

            m_GraphTable.DefineXAxis("Set Level", new VFValue(minXValue, UnitType.Voltage), m_MaxValue, -3, m_GraphTable.AxisGridScaleType);
            // The Y axis runs from the same start up to just below the maximum plus 100 mV, about
            // 0.6 V with the defaults.
            m_GraphTable.DefineY1Axis("Measured Level", new VFValue(minXValue, UnitType.Voltage), new VFValue(m_MaxValue.Value + 100e-3 - 1e-11, UnitType.Voltage), -3, m_GraphTable.AxisGridScaleType);
            m_GraphTable.AddXColumn("Set Level", 0, 8);
            m_GraphTable.AddY1Plot("Measured Normal V_ILHS", 0, 8, false);
            // The plot names here must match the names that Step passes to AddY for each switch
            // setting.
            if (Station.SwitchAvailable)
            {
                m_GraphTable.AddY1Plot("Measured Complement V_IHHS", 0, 8, false);
                m_GraphTable.AddY1Plot("Measured V_CMTX", 0, 8, false);
            }
            else
            {
                m_GraphTable.AddY1Plot("Measured Complement V_ILHS", 0, 8, false);
            }

            // One pass/fail column covers all Y plots, which matches the single AddResult call per
            // step.
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            // If table data cannot be set up, the viewer is not attached.
            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }
            AttachViewer(false);
            return true;
        }

        #endregion  // methods
    }

    /// <summary>
    /// The numbers 1 to 4 are scope input numbers; channels 1 and 2 are the defaults that
    /// ModifyConnectionSetupText leaves without a note.
    /// </summary>
    public enum CalibrationChannelE
    {
        Channel1 = 1,
        Channel2 = 2,
        Channel3 = 3,
        Channel4 = 4,
    }
}
