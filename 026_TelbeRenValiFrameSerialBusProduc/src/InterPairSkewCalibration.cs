/*
 * Calibrates the timing skew between generator 1 of module 1 and generator 1 of modules 2 and 3.
 * It measures falling-edge time differences on an oscilloscope and writes the corrections back
 * through the D-PHY editor. OnCreate loads the stored table and picks the starting state, Init
 * clears the table, and SetupSystem drives every lane with a fixed HS pattern and all skews set to
 * zero. Each Step appends one value: step 0 appends 0 for the reference, later steps measure and
 * correct, and NextStep either continues or appends a -99 marker. After the last step the table is
 * timestamped and stored through Station, and CheckConfigurationChanged later reads the -99
 * marker.
 */
using System;
using System.ComponentModel;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using System.Threading;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    public class InterPairSkewCalibration : MipiProcedure
    {
        /// <summary>
        /// Only index 0 is used. Its entries follow step order: 0 for the reference, then the
        /// module 2 skew, then the module 3 skew or the -99 marker.
        /// </summary>
        protected VFCalTable0dim[] m_CalTables;
        /// <summary>
        /// Key under which the calibration table is fetched in OnCreate and stored again at the end
        /// of Step.
        /// </summary>
        protected VFString m_TestChannel = new VFString("Test Channels", "Clock-Data0");

        /// <summary>
        /// MeasureSkew keeps correcting until a single residual measurement is no larger than this
        /// value, which defaults to 1e-11 s.
        /// </summary>
        protected VFValue m_SkewTolerance = new VFValue("Skew Tolerance", 1e-11, 5e-12, 1e-10, UnitType.Time);
        protected VFEnum<MipiChannelE> m_TestChannelA = new VFEnum<MipiChannelE>("Test Channel A", MipiChannelE.Clock);
        protected VFEnum<MipiChannelE> m_TestChannelB = new VFEnum<MipiChannelE>("Test Channel B", MipiChannelE.Data0);

        /// <summary>
        /// Marks the procedure as a calibration and makes its name carry the last calibration date.
        /// </summary>
        public InterPairSkewCalibration(int procedureID, MipiChannelE testedChannel, bool variableISISkewCalibration, bool ISITraceSkewCalibration)
            : base(procedureID, testedChannel)
        {
            Name = "Inter Module Skew Calibration";
            Description = "This procedure does the calibration of inter module skew for the AWG modules";
            m_AppendDateToName = true;
            m_IsCalibrationProcedure.Value = true;  
        }

        public override bool OnCreate()
        {
            if (!base.OnCreate())
            {
                return false;
            }

            Properties.Add(m_SkewTolerance);
            // Fetches the stored inter-pair skew table for the test-channel key. Init clears it
            // and Step refills it.
            m_CalTables = (VFCalTable0dim[]) Station.GetCalibrationTable(m_TestChannel.Value, MipiCalibrationTypeE.IntErPairSkew);

            // An absent or empty table leaves the procedure in PassedHistory. With a stored table,
            // an M8195A configuration change also gives PassedHistory, an offline table gives
            // PassedOfflineHistory, and otherwise the state is NotRun.
            if ((m_CalTables[0] == null) || (m_CalTables[0].Count==0))
            {
                State = SequenceTargetStateE.PassedHistory;
            }
            else
            {   
                // The stored timestamp is shown as the last calibration date and appended to the
                // displayed name.
                m_LastCalibrationDate.Value = m_CalTables[0].TimeStamp;           
                Name += "; " + m_LastCalibrationDate.ToString();
                if ((m_ParBertConfiguration == MipiParBERTConfigE.M8195A) && (CheckConfigurationChanged()))
                {
                    State = SequenceTargetStateE.PassedHistory;
                }
                else if (m_CalTables[0].IsOffline())
                {
                    State = SequenceTargetStateE.PassedOfflineHistory;
                }
                else
                {
                    State = SequenceTargetStateE.NotRun;
                }
            }
            return (true);
        }



        /// <summary>
        /// Returns true when fewer than 3 entries exist, or when entry 2 is the -99 marker but the
        /// product now needs module 3. Module 3 is needed with more than 3 channels when the clock
        /// shares a module, or more than 2 when it is on a separate module. Example: table [0, s1,
        /// -99], shared clock and 4 channels returns true. Because &amp;&amp; binds tighter than
        /// ||, the condition groups as written.
        /// </summary>
        private bool CheckConfigurationChanged()
        {
            // Clock skew was never done before
            if (m_CalTables[0].Count < 3)
            {
                return (true);
            }
            // Check if clock sync was executed with 4 Channels
            double skewvalue;
            m_CalTables[0].Get(2, out skewvalue);
            if (skewvalue == -99)
            {
                
                if ((!Product.ClockOnSeparateModule) && (Product.NumberOfChannels > 3) || 
                    (Product.ClockOnSeparateModule) && (Product.NumberOfChannels > 2))
                {   
                    return (true); 
                }
            }
            
            return false;
        }

        public override string GetConnectionName()
        {
            string name = "InterModule Skew Calibration";
            // No connection exists for the M8190A configuration, so asking for one throws.
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
                throw new NotImplementedException("No Inter Module cal for M8190A");
            return name;
        }

        protected override bool Init()
        {
            m_TestChannelA.Value = MipiChannelE.Clock;
            m_TestChannelB.Value = MipiChannelE.Data0;
            // TableName is set before base.Init and InitGraphTable, and the graph table takes its
            // name and caption from it.
            TableName = "Inter Module Skew Calibration";
            if (!base.Init())
            {
                return false;
            }
            InitGraphTable();
            // Clearing keeps table indices equal to step counts, because Step only appends.
            m_CalTables[0].Clear();
            SetupEmbedding();
            // The first step compares module 1 with itself, so the message names module 1.
            GenerateStepMessage(1);
            return true;
        }

        /// <summary>
        /// Puts the hardware in a known baseline before any measurement. Every skew starts at zero,
        /// so measured values are absolute corrections.
        /// </summary>
        protected override void SetupSystem()
        {
            StopSystems();
            // In case Create() is not executed -> PostConditions call CleanUp() -> Error ist thrown
            Product.ClockDataSkewValid = false;
            m_DPhyEditor.ResetParameters();
            m_DPhyEditor.SetBurstLpData("");
            // The alternating 0xAA burst gives regular falling edges for the scope to trigger and
            // measure on.
            m_DPhyEditor.SetBurstHsData("0xAA, 0xAA");
            m_DPhyEditor.SetSignalLane("All");
            // timings
            MipiTimings timings = new MipiTimings();
            timings.HsFrequency = Product.HsFrequencies.Value[0];
            timings.LpFrequency = Product.LpFrequency.Value;
            timings.Mode = MipiModeE.HsTrain;
            m_DPhyEditor.SetTimings(timings);
            // levels              
            MipiLevels levels = new MipiLevels();
            levels.SetLevels(0, 1, 0.2, 0.2);
            m_DPhyEditor.SetLevels("All", levels, false);
            // set HS Timing
            m_DPhyEditor.SetTimings(timings);
            // Overrides the LP transition time. CleanUp restores the product's configured value.
            m_DPhyEditor.SetLpTransitionTime(80e-12);
            m_DPhyEditor.SetDelayUI("Clock", 0);


            // Zeroes the skew of modules 1 to 3, channels 1 to 4. SetSkew takes 1-based module and
            // channel numbers.
            for (int module = 0; module < 3; module++)
            {
                for (int channel = 0; channel < 4; channel++)
                {
                    m_DPhyEditor.SetSkew(module + 1, channel + 1, 0);
                }
            }
                    
            // If Apply fails, an abort is requested, but InitHWSetting is still set afterwards.
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Setup System failed");
                FireAbortRequest();
            }
            Product.InitHWSetting = true;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            if (Abort)
            {
                return true;
            }

            // On step 0 the value stays 0 and is recorded as the module 1 reference.
            double skewValue = 0;
        
            if (sequenceStepInfo.StepCount != 0)
            {
                if (!Offline)
                {
                    skewValue = MeasureSkew(sequenceStepInfo.StepCount);
                    // MeasureSkew returns 0 to signal that a delay could not be applied, so Step
                    // then returns false.
                    if (skewValue == 0)
                    {
                        return false;
                    }
                }
                else
                {
                    // Offline runs record a synthetic value, for example 1e-12 + 2 * 1e-12 = 3e-12
                    // s on step 2, and sleep 1 s instead of measuring.
                    skewValue += 1e-12 + (double)sequenceStepInfo.StepCount * 1e-12;
                    Thread.Sleep(1000);
                }
                
            }

            // Checked again after measuring, so an aborted step appends nothing and saves nothing.
            if (Abort)
            {
                return true;
            }

            m_CalTables[0].Append(skewValue);
            // Step n compares module 1 with module n + 1, for example step 1 gives "Module 2".
            AddEntry(TableName, "Mode", "Module 1 Generator 1- Module " + (sequenceStepInfo.StepCount + 1) + " Generator 1");
            AddEntry(TableName, "Skew Value", skewValue);
            AddResult(TableName, true);

            // When another step follows, the message already names the next module, StepCount + 2.
            if (NextStep(sequenceStepInfo))
            {
                FireNextStepRequest();
                GenerateStepMessage(sequenceStepInfo.StepCount + 2);
                return true;
            }            
            
            // Runs only after the final step. The table is timestamped, then stored under the key
            // and saved.
            Result.Value = ProcedureResultType.Passed;
            m_CalTables[0].TimeStamp = DateTime.Now;
            Station.SetCalibrationTable(m_TestChannel.Value, MipiCalibrationTypeE.IntErPairSkew, m_CalTables, Offline);
            Station.SaveCalibrationTable(m_CalTables[0], Offline);
            return (true);
        }

        private void GenerateStepMessage(int moduleNumber)
        {
            this.StepMessage = "Calibrating skew between Module 1 Generator 1- Module " + moduleNumber + " Generator 1";
        }

        /// <summary>
        /// Step 0 always continues, and step 2 or later always ends. Step 1 continues only when
        /// module 3 exists, using the same channel rule as CheckConfigurationChanged. Otherwise it
        /// appends -99 after the step 1 value, giving [0, s1, -99].
        /// </summary>
        protected virtual bool NextStep(VFSequenceStepInfo sequenceStepInfo)
        {
            // One step already done
            if (sequenceStepInfo.StepCount == 0)
            {
                return true;
            }

            if (sequenceStepInfo.StepCount < 2)
            {
                if ((Product.ClockOnSeparateModule && Product.NumberOfChannels > 2) ||
                    ((!Product.ClockOnSeparateModule) && Product.NumberOfChannels > 3))
                {
                    return true;
                }
                else
                {
                    m_CalTables[0].Append(-99);
                }
            }
            return false;
        }


        /// <summary>
        /// Step 1 pairs scope channel 2 with module 2, and any other step pairs channel 3 with
        /// module 3. Channel 1 is always the reference. The result is the total skew applied to the
        /// module's generator 1, or 0 when applying it fails.
        /// </summary>
        private double MeasureSkew(int stepCount)
        {
            ScopeSourceE referenceChannelSource = ScopeSourceE.CHANnel1;
            ScopeSourceE channelSource = ScopeSourceE.CHANnel2;

            int referenceModule = 1;
            int referenceGenerator = 1;
            
            if (stepCount == 1)
            {
                referenceChannelSource = ScopeSourceE.CHANnel1;
                channelSource = ScopeSourceE.CHANnel2;
                referenceModule = 2;
            }
            else
            {
                referenceChannelSource = ScopeSourceE.CHANnel1;
                channelSource = ScopeSourceE.CHANnel3;
                referenceModule = 3;
            }
            double measuredSkew = 0;
            m_Dso.Reset();
            // Triggers on the falling edge of channel 1 with auto sweep, so the scope still
            // acquires before the level is tuned.
            VFTriggerEdgeSetup edgeSetup = new VFTriggerEdgeSetup(DsoTriggerSourceE.CHANnel1, DsoTriggerSlopeE.NEGative);
            m_Dso.SetTimeBaseScale(10e-9);
            m_Dso.SetTimeBasePosition(0);
            m_Dso.SetTriggerEdgeMode(edgeSetup);
            m_Dso.GetChannel(1).SetScale(500e-3);
            m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel1, 1.0);
            m_Dso.SetTriggerSweep(DsoTriggerSweepE.AUTO);
            // Center the reference signal
            double channelOffset = CenterWaveForm(1);

            // The trigger level is moved to 1.2 times the offset that CenterWaveForm returned for
            // the reference channel.
            m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel1, channelOffset * 1.2);
            // Center the second signal
            
            if (stepCount == 1)
            {
                m_Dso.GetChannel(2).SetScale(500e-3);
                CenterWaveForm(2);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel2, true);
            }
            else
            {
                m_Dso.GetChannel(3).SetScale(500e-3);
                CenterWaveForm(3);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel3, true);
            }
            //Display reference trigger source at the end so that it is displayed on top of the other channels
            m_Dso.DisplaySource(ScopeSourceE.CHANnel1, true);

            m_Dso.SetTimeBaseScale(10e-9); 
            // Measures the delta time between the first falling edge on the reference channel and
            // the first falling edge on the other channel.
            VFScopeMeasurementSetup measSetup = new VFScopeMeasurementSetup("default", new DsoMeasParTypeE[] { DsoMeasParTypeE.DELTatime });
            measSetup.SetTransitions(TransitionType.Falling, TransitionType.Falling, 1, 1);
            
            // On an exception the time base widens to 20 ns and the display clears. After 2 s the
            // measurement is retried once, and a second exception propagates to the caller.
            try
            {
                measuredSkew = m_Dso.MeasureSkew(referenceChannelSource, channelSource, measSetup, 2);
            }
            catch (Exception)
            {
                m_Dso.SetTimeBaseScale(20e-9);
                m_Dso.ClearDisplay();
                Thread.Sleep(2000);
                measuredSkew = m_Dso.MeasureSkew(referenceChannelSource, channelSource, measSetup, 2);
            }

            // Applies the coarse first reading as the module's skew before fine correction starts.
            m_DPhyEditor.SetSkew(referenceModule, referenceGenerator, measuredSkew);
            if (!ApplyDelay())
            {
                Log(VFLogSeverityTypeE.Critical, measuredSkew + " ps skew cannot be applied on Module " + referenceModule + " Generator " + referenceGenerator);
                return 0;
            }
            
            // Try to reach the skew tolerance value
            double stepMeasuredSkew = 0;
            double counter = 0;
            double skewChange;
            do
            {
                // Scales the time base to half the current correction, but no lower than 500 ps.
                // Example: a 2e-10 s correction gives 1e-10 s. A 3e-12 s residual then yields
                // 2.03e-10 s and ends the loop at the default tolerance.
                m_Dso.SetTimeBaseScale(Math.Max(500e-12, Math.Abs(measuredSkew) / 2));
                m_Dso.ClearDisplay();
                Thread.Sleep(1000);
                // Depending on the skew value TimeBaseScale can be adjusted, but MeasureSkew won't adjust by itself
                try
                {
                    Log(VFLogSeverityTypeE.Info,"Trying to achieve skew tolerance of " +m_SkewTolerance);
                    skewChange = m_Dso.MeasureSkewRepeated(referenceChannelSource, channelSource, 10);
                    counter++;
                }
                catch (Exception)
                {
                    // On failure the current time base is doubled and the measurement retried
                    // once. A second failure propagates.
                    m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() * 2);
                    m_Dso.ClearDisplay();
                    Thread.Sleep(2000);
                    Log(VFLogSeverityTypeE.Info, "Trying to achieve skew tolerance of " + m_SkewTolerance);
                    skewChange = m_Dso.MeasureSkewRepeated(referenceChannelSource, channelSource, 10);
                    counter++;
                }
                 
                    measuredSkew += skewChange;
                    m_DPhyEditor.SetSkew(referenceModule, referenceGenerator, measuredSkew);
              
                    if (!ApplyDelay())
                    {
                        Log(VFLogSeverityTypeE.Critical, measuredSkew + " ps skew cannot be applied on Module " + referenceModule + " Generator " + referenceGenerator);
                        return 0;
                    }
           
            Thread.Sleep(1000);  

            } while ((Math.Abs(skewChange) > m_SkewTolerance.Value) && (!Abort) && (counter < 20));

            // A residual exactly equal to the tolerance, or an exit caused by Abort before 20
            // passes, logs nothing here.
            if (Math.Abs(skewChange) < m_SkewTolerance.Value)
            {
                Log(VFLogSeverityTypeE.Info, "Skew tolerance of " + m_SkewTolerance + " achieved.");
            }
            else if (counter >= 20)
            {
                Log(VFLogSeverityTypeE.Critical, "Skew tolerance of " + m_SkewTolerance + " could not be achieved.");
                Log(VFLogSeverityTypeE.Critical, "Please check if correct channels are connected to the oscilloscope.");
                // The abort request makes Step skip appending this value, because Step checks
                // Abort after MeasureSkew returns.
                FireAbortRequest();
                Log(VFLogSeverityTypeE.Warning, "Aborting procedure");
            }
            
            return (measuredSkew);
        }

        /// <summary>
        /// Undoes the 80 ps LP transition time set in SetupSystem and marks the clock/data skew as
        /// not valid.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            //Back to normal LP
            Product.ClockDataSkewValid = false;
            m_DPhyEditor.SetLpTransitionTime(Product.LpTransitiontime.Value);
            return (base.CleanUp(sequenceComplete));
        }

        private bool InitGraphTable()
        {
            // The column names match the "Mode" and "Skew Value" entries that Step adds. Init
            // ignores this method's return value.
            m_GraphTable = new VFGraphTable(TableName);
            m_GraphTable.Caption = TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Skew Calibration";
            m_GraphTable.AddFurtherColumn("Mode", 16);
            m_GraphTable.AddFurtherColumn("Skew Value", UnitType.Time, -12, 0, 8);
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", new object[1] { m_GraphTable.Name });
                return false;
            }

            AttachViewer(false);

            return true;
        }
    }
}
