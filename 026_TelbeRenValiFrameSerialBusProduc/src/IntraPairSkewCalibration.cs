/*
 * Calibrates the skew between generators of one AWG module by measuring each generator against
 * generator 1 on an oscilloscope and writing the correction back through the D-PHY editor.
 * OnCreate loads the stored skew table and decides whether an earlier result still counts. Init
 * clears that table and SetupSystem zeroes every skew before measuring. Each Step appends one skew
 * value, generator 1 first as 0, then generators 2 to 4 from scope channels 2 to 4. NextStep
 * decides how many generators the configuration needs; when it returns false, the filled table is
 * time-stamped, stored and saved.
 */
#region Using directives
using System;
using System.Linq;
using System.Threading;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence ;
using TelbeRen.ValiFrame.UserInterface;
#endregion

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi

{
    /// <summary>
    /// Calibrates the skew between the generators of one AWG module
    /// against the first generator of that module.
    /// </summary>
    public class IntraPairSkewCalibration:MipiProcedure
    {
        #region Variables

        /// <summary>
        /// Only element 0 is used: one skew in seconds per step, in step order, e.g. M8195A gives
        /// [0, s2, s3, s4] or [0, s2, -99, -99], and M8190A gives [0, s2].
        /// </summary>
        protected VFCalTable0dim[] m_CalTables;
        /// <summary>
        /// Expected in the form "Module N", because Step parses the module number from index 7
        /// onward.
        /// </summary>
        private string m_ModuleName;

        /// <summary>
        /// Starts at 10e-12 s; the refinement loop in Step stops once the measured residual drops
        /// to this value or below.
        /// </summary>
        protected VFValue m_SkewTolerance = new VFValue("Skew Tolerance", 10e-12, 5e-12, 100e-12, UnitType.Time);

        #endregion

        #region Constructor / Desctructors

        public IntraPairSkewCalibration(int procedureID,string module):base(procedureID, MipiChannelE.Clock)
        {
            // The module name also feeds the channel index, the table name, the step messages and
            // the skew target in SetupSystem and Step.
            m_ModuleName = module;
            Name = "Skew Calibration " + module;
            Description = "This procedure does the calibration of intra module skew for " + module;
            m_AppendDateToName = true;
            m_IsCalibrationProcedure.Value = true;
            
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the procedure is created.
        /// </summary>
        /// <returns>True if the creation process was successful.</returns>
        public override bool OnCreate()
        {
            if (!base.OnCreate())
                return false;
 

            // Setting the tested channel before the table lookup matters, because ChannelName is
            // used below to find the stored calibration.
            m_TestedChannel.Value = GetChannelIndexFromModule(m_ModuleName);
            Properties.Add(m_SkewTolerance);
            m_UseSwingCalibration.Value = true;

            // Any exception from the lookup, the cast or an empty array is swallowed, so State
            // keeps whatever the base set and creation still succeeds.
            try
            {
                m_CalTables = (VFCalTable0dim[]) Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.IntrAPairSkew);

                // A stored table with entries marks the procedure as passed from history, unless
                // an M8195A table no longer fits the current channel layout, in which case it must
                // run again.
                if (m_CalTables[0] != null && m_CalTables[0].Count > 0)
                {
                    m_LastCalibrationDate.Value = m_CalTables[0].TimeStamp;
                    Name+= "; " + m_LastCalibrationDate;
                    if (this.m_ParBertConfiguration == MipiParBERTConfigE.M8195A && CheckConfigurationChanged())
                    {
                        this.State = SequenceTargetStateE.NotRun;
                    }
                      
                    else if (m_CalTables[0].IsOffline())
                        this.State = SequenceTargetStateE.PassedOfflineHistory;
                    else
                        this.State = SequenceTargetStateE.PassedHistory;
                }
                else
                {
                    this.State = SequenceTargetStateE.NotRun;
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Checks whether the stored calibration no longer matches the M8195A configuration.
        /// </summary>
        /// <returns></returns>
        private bool CheckConfigurationChanged()
        {
            // A complete M8195A table holds four entries, including the two -99 padding entries,
            // so anything shorter counts as stale.
            if (m_CalTables[0].Count < 4)
                return true;

            double value;
            // Index 2 is the third generator; -99 there means CheckM8195Channels skipped
            // generators 3 and 4 when the table was written, and CheckM8195Config then decides
            // whether that layout still applies.
            m_CalTables[0].Get(2, out value);
            if (value == -99 && CheckM8195Config(m_ModuleName))
                return true;

            return false;
        }

        /// <summary>
        /// Get name for connection depends on generator and channel
        /// </summary>
        /// <returns></returns>
        public override string GetConnectionName()
        {
            string connectionName = "IntraModule Skew Calibration ";

            // M8190A connections are named after the channel, and every other configuration is
            // named after the module.
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                connectionName += ChannelName;
                connectionName += " M8190A";
            }
            else
            {
                connectionName += m_ModuleName;
                connectionName += " M8195A";
            }

            return connectionName;
        }

        /// <summary>
        /// Initializes the scope and the test result display.
        /// </summary>
        /// <returns>True if the initialization process was successful.</returns>
        protected override bool Init()
        {
            // TableName must be set before InitGraphTable, which creates the result table under
            // this name.
            TableName = "Intra Module Skew Cal " + m_ModuleName ;

            if (!base.Init())
                return false;

            InitGraphTable();
            
            // Clearing the loaded table makes the Append calls in Step start at index 0, so
            // positions match generator numbers minus one.
            m_CalTables[0].Clear();
            SetupEmbedding();

            // Step 0 compares generator 1 with itself, so the first message names generator 1
            // twice.
            GenerateStepMessage(1);
            return true;
        }


        protected override void SetupSystem()
        {
           StopSystems();
           // Marks the clock-to-data skew as invalid while skews are being changed; CleanUp clears
           // it again at the end.
           Product.ClockDataSkewValid = false;

            m_DPhyEditor.ResetParameters();

            m_DPhyEditor.SetBurstLpData("");
            // A 0xAA burst gives an alternating pattern, so the scope always has edges to measure
            // on every lane.
            m_DPhyEditor.SetBurstHsData("0xAA, 0xAA");
            m_DPhyEditor.SetSignalLane("All");

            // setup D-Phy timings
            MipiTimings t = new MipiTimings();
            t.HsFrequency = Product.HsFrequencies.Value[0];
            t.LpFrequency = Product.LpFrequency.Value;
            t.Mode = MipiModeE.HsLp;
            m_DPhyEditor.SetTimings(t);

            // setup D-Phy levels
            MipiLevels l = new MipiLevels();
            l.SetLevels(0, 1, 0, 0.2);
            m_DPhyEditor.SetLevels("All", l, false);

            m_DPhyEditor.SetTimings(t);
            // Uses a fixed 80 ps LP transition during calibration; CleanUp restores the product's
            // own value.
            m_DPhyEditor.SetLpTransitionTime(80e-12);
            

        
            Product.InitHWSetting = true;

            
           m_DPhyEditor.SetDelayUI("Clock", 0);
            
            
            // Zeroes all 12 skews (modules 1 to 3, generators 1 to 4) so that an earlier
            // calibration does not bias the new measurement.
            for (int i = 0; i < 3;i++)
            {              
                for (int j = 0; j < 4; j++)
                {
                    m_DPhyEditor.SetSkew(i+1, j+1, 0);
                }
            }
               
            // A failed apply aborts the whole procedure, because every measurement would otherwise
            // use unknown skews.
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Setup System failed");
                FireAbortRequest();
            }

        }

        /// <summary>
        /// Maps a scope channel number to the corresponding scope source.
        /// </summary>
        /// <returns>The ScopeSourceE value of the given scope channel.</returns>
        private ScopeSourceE GetChannel(int channel)
        {
            // Any channel number outside 1 to 4 falls back to CHANnel1.
            ScopeSourceE e = ScopeSourceE.CHANnel1;
            switch (channel)
            {
                case 1:
                    e = ScopeSourceE.CHANnel1;
                    break;                                              
                case 2:
                    e = ScopeSourceE.CHANnel2;
                    break;
                case 3:
                    e = ScopeSourceE.CHANnel3;
                    break;
                case 4:
                    e = ScopeSourceE.CHANnel4;
                    break;
             }

             return e;
        }



        /// <summary>
        /// Method is called by the main sequence when the procedure step is ready, except for the step which triggers 
        /// the end of the procedure. In this case the Execute method is called.
        /// </summary>
        /// <param name="sequenceStepInfo">The step state information which is provided by the executing sequence.</param>
        /// <returns>True if the execution is successful.</returns>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            if (this.Abort)
            {
                return true;
            }


            double skew = 0;

            
                 
            // Step 0 skips measuring and records skew 0 for generator 1, the reference for all
            // later steps.
            if (sequenceStepInfo.StepCount != 0)
            {
                m_Dso.Reset();
                m_Dso.DisplaySource(ScopeSourceE.CHANnel1, true);
                m_Dso.DisplaySource(ScopeSourceE.CHANnel2, true);
                

                IVFAgDsoChannel first = m_Dso.GetChannel(1);
                IVFAgDsoChannel second = m_Dso.GetChannel(2);

                // The second scope channel is StepCount + 1, the same number as the generator
                // being calibrated, e.g. step 2 measures generator 3 on channel 3.
                if (sequenceStepInfo.StepCount == 2)
                    second = m_Dso.GetChannel(3);
                else if (sequenceStepInfo.StepCount == 3)
                    second = m_Dso.GetChannel(4);

                first.SetScale(0.2);
                second.SetScale(0.2);

                first.SetOffset(0);
                second.SetOffset(0);

                // A wide 1 ms timebase is used while centering both waveforms; only after that
                // does the timebase zoom to 500 ps for the skew measurement.
                m_Dso.SetTimeBaseScale(1e-3);

                m_Dso.SetTriggerEdgeMode(new VFTriggerEdgeSetup(DsoTriggerSourceE.CHANnel1, DsoTriggerSlopeE.POSitive));

                // The level that CenterWaveForm returns for channel 1 is used as the trigger
                // level, so triggering follows the centered reference waveform.
                double level = this.CenterWaveForm(1);
                m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel1, level);

                second.SetDisplay(true);
                CenterWaveForm(sequenceStepInfo.StepCount + 1);

                first.SetDisplay(true);
                m_Dso.SetHistogramDisplay(false);
                m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);
                m_Dso.SetTimeBaseScale(5E-10);
                m_Dso.ClearDisplay();

                // Gives the scope time to collect triggered acquisitions after the display is
                // cleared.
                Thread.Sleep(2000);

                // set measurement

                 string name = "default";
                 DsoMeasParTypeE[] measParameters = new DsoMeasParTypeE[]  {DsoMeasParTypeE.All};
                 VFScopeMeasurementSetup measSetup = new VFScopeMeasurementSetup(name, measParameters);
                 // Skew is taken between falling edges on both channels.
                 measSetup.SetTransitions(TransitionType.Falling, TransitionType.Falling, 1, 1);

                 ScopeSourceE chanSel = GetChannel(((VFVisaInstrumentChannel)second).Channel);
                

                    if (Offline)
                    {
                        // Offline runs use made-up skews, e.g. step 2 gives 30e-12 + 2e-12 = 32
                        // ps, and they skip the refinement loop.
                        skew += 30e-12 + sequenceStepInfo.StepCount * 1e-12;
                    }
                  else    
                    skew = m_Dso.MeasureSkew(ScopeSourceE.CHANnel1,chanSel,  measSetup, 10);
                  
                   
                    int genNo = sequenceStepInfo.StepCount + 1;
                    // "Module 2".Substring(7) is "2", so the skew goes to module 2, generator
                    // StepCount + 1.
                    m_DPhyEditor.SetSkew(Int32.Parse(m_ModuleName.Substring(7)), genNo, skew);

                    if (!ApplyDelay())
                    {
                        Log(VFLogSeverityTypeE.Critical, skew + " ps skew cannot be applied on " + m_ModuleName + " Generator " + genNo);
                        return false;
                    }
                    

                    Thread.Sleep(1000);

                    // The refinement pass uses a narrower 200 ps timebase to resolve the small
                    // leftover skew.
                    m_Dso.SetTimeBaseScale(2E-10);
                    double dSkew = 0;
                    double i = 0;
                    if (!Offline)
                    {
                        // Each pass measures the remaining skew with the last correction already
                        // applied, adds it to the total and applies it again. Example: a first
                        // skew of 30 ps and a residual of 4 ps end after one pass at 34 ps with a
                        // 10 ps tolerance. At most 10 passes run.
                        do
                        {
                            m_Dso.ClearDisplay();
                            Thread.Sleep(1000);
                            dSkew = m_Dso.MeasureSkewRepeated(ScopeSourceE.CHANnel1, chanSel, 10);
                            skew += dSkew;
                            m_DPhyEditor.SetSkew(Int32.Parse(m_ModuleName.Substring(7)), genNo, skew);

                            if (!ApplyDelay())
                            {
                                Log(VFLogSeverityTypeE.Critical, skew + " ps skew cannot be applied on " + m_ModuleName + " Generator " + genNo);
                                return false;
                            }
                            Thread.Sleep(1000);
                            i++;
                        } while ((Math.Abs(dSkew) > m_SkewTolerance.Value) && !Abort && i < 10);
                    }
                   

                    // In offline mode dSkew stays 0, so this branch always reports success. A loop
                    // ended by Abort with a residual above tolerance and fewer than 10 passes logs
                    // nothing, and the abort check below stores nothing.
                    if (Math.Abs(dSkew) < m_SkewTolerance.Value)
                        Log(VFLogSeverityTypeE.Info, "Skew tolerance of " + m_SkewTolerance + " achieved.");
                    else if (i >= 10)
                    {
                       
                        Log(VFLogSeverityTypeE.Critical, "Skew tolerance of " + m_SkewTolerance + " could not be achieved.");
                        Log(VFLogSeverityTypeE.Critical, "Please check if correct channels are connected to the oscilloscope. If connected correctly, increase skew tolerance value and re-test.");
                        return false;
                    }
  
            }

            // An abort during measuring returns before the append, so a partial run never stores a
            // value for this generator.
            if (this.Abort)
            {
                return true;
            }
            
            // The total corrected skew is stored, not the last residual, since that total is what
            // has been applied to the generator.
            m_CalTables[0].Append(skew);


            AddEntry(TableName, "Mode", m_ModuleName + " Generator 1 - " + m_ModuleName + " Generator " + (sequenceStepInfo.StepCount + 1));
            AddEntry(TableName, "Skew Value", skew);                     
            AddResult(TableName, true);

            // Requests the next step and updates the message to the next generator, StepCount + 2.
            if (NextStep(sequenceStepInfo))
            {
  
               
                FireNextStepRequest();
                GenerateStepMessage(sequenceStepInfo.StepCount + 2);
            }
            else
            {
                // The table is time-stamped, stored and saved only after the last step, so an
                // aborted run leaves the saved calibration untouched.
                Result.Value = ProcedureResultType.Passed;

                m_CalTables[0].TimeStamp = DateTime.Now;
                Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.IntrAPairSkew, m_CalTables,
                    Offline);
                Station.SaveCalibrationTable(m_CalTables[0], Offline, "");


            }

            

            return true;
        }

        private void GenerateStepMessage(int generatorNumber)
        {
            StepMessage= "Calibrating skew between " + m_ModuleName + " Generator 1 - " + m_ModuleName + " Generator " + (generatorNumber);
        }


        /// <summary>
        /// Some of the channels of M8195A are shortened and shouldn't be evaluated
        /// </summary>
        /// <returns></returns>
        public bool CheckM8195Channels()
        {
            // Each matching combination pads the table with two -99 entries for generators 3 and 4
            // and returns false. Calling it again for the same layout appends more entries, so
            // NextStep calls it only while StepCount is below 3. Example: Module 1 with the clock
            // on a separate module ends the table as [0, s2, -99, -99].
            if (m_ModuleName == "Module 1" && Product.ClockOnSeparateModule)
            {
                m_CalTables[0].Append(-99);
                m_CalTables[0].Append(-99);
                return false;
            }
           

            if (m_ModuleName == "Module 2" && Product.ClockOnSeparateModule && Product.NumberOfChannels == 1)
            {
                m_CalTables[0].Append(-99);
                m_CalTables[0].Append(-99);
                return false;
            }

            if (m_ModuleName == "Module 2" && !Product.ClockOnSeparateModule && Product.NumberOfChannels == 2)
            {
                m_CalTables[0].Append(-99);
                m_CalTables[0].Append(-99);
                return false;
            }

            if (m_ModuleName == "Module 3" && Product.ClockOnSeparateModule && Product.NumberOfChannels == 3)
            {
                m_CalTables[0].Append(-99);
                m_CalTables[0].Append(-99);
                return false;
            }

            if (m_ModuleName == "Module 3" && !Product.ClockOnSeparateModule && Product.NumberOfChannels == 4)
            {
                m_CalTables[0].Append(-99);
                m_CalTables[0].Append(-99);
                return false;
            }

            return true;

        }

        protected virtual bool NextStep(VFSequenceStepInfo sequenceStepInfo)
        {

            // M8195A always runs step 0 and runs steps 1 and 2 only while all four generators are
            // in use, so at most four steps run. M8190A runs steps 0 and 1, and any other
            // configuration stops after step 0.
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8195A)
            {
                if (sequenceStepInfo.StepCount == 0)
                    return true;
                if (sequenceStepInfo.StepCount < 3 && CheckM8195Channels())
                    return true;
            }
            else
            {
                
                if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A && sequenceStepInfo.StepCount < 1)
                    return true;

                
            }
   
            return false;
        }
        protected override bool CleanUp(bool sequenceComplete)
        {
            Product.ClockDataSkewValid = false;
            // Restores the LP transition time that SetupSystem set to 80 ps.
            m_DPhyEditor.SetLpTransitionTime(Product.LpTransitiontime.Value);
            return base.CleanUp(sequenceComplete);
        }

        /// <summary>
        /// This function returns the name of the physical awg generator output that is used for calibration
        /// </summary>
        /// <param name="config"></param>
        /// <param name="awgModule"></param>
        /// <returns></returns>
        public string GetChannelName(MipiParBERTConfigE config, string awgModule)
        {
            // M8190A maps only Module 2 to "Data". M8195A maps Module 2 and Module 3 to a data
            // output chosen by whether the clock sits on a separate module. Every other case
            // returns "Clock".
            if (config == MipiParBERTConfigE.M8190A)
            {
                if (awgModule == "Module 2")
                    return "Data";
            }
            else
            {
                if (awgModule == "Module 2" && Product.ClockOnSeparateModule)
                    return "Data0";
                else if (awgModule == "Module 2" && !Product.ClockOnSeparateModule)
                    return "Data1";
                else if (awgModule == "Module 3" && Product.ClockOnSeparateModule)
                    return "Data2";
                else if (awgModule == "Module 3" && !Product.ClockOnSeparateModule)
                    return "Data3";
            }

            
            return "Clock";
        }



        /// <summary>
        /// Initializes the test result display.
        /// </summary>
        private bool InitGraphTable()
        {
            // Builds a two-column table, the generator pair and its skew value, with one pass/fail
            // column for all rows. A failed initialization is logged and reported as false.
            m_GraphTable = new VFGraphTable(TableName);
            m_GraphTable.Caption = TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Skew Calibration";

            m_GraphTable.AddFurtherColumn("Mode", 16);
            m_GraphTable.AddFurtherColumn("Skew Value", UnitType.Time, -12, 0);
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }

            AttachViewer(false);

            return true;
        }

        #endregion
    }
}
