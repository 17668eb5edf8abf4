/*
 * Runs a C-PHY receiver tolerance measurement. At creation it builds the BER reader's init string
 * from the test mode, registers editable properties and picks the required instruments from the
 * pattern generator configuration. Init clears the tracked pass/fail extremes, copies loop-control
 * parameters to the station, builds the graph table, initializes the BER reader, applies levels,
 * starts the systems and checks a baseline BER. TestBer is the shared measurement path: it can
 * restart the systems and reset the DUT, derives a measurement time from data rate and target BER,
 * then hands off to a counting routine suited to the reader. CleanUp advances the reader's loop
 * control.
 */
namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using TelbeRen.ValiFrame.Base;
    using TelbeRen.ValiFrame.Data;
    using TelbeRen.ValiFrame.Instruments;
    using TelbeRen.ValiFrame.Log2;
    using TelbeRen.ValiFrame.Sequence;
    using TelbeRen.ValiFrame.UserInterface;

    public class CPhyMeasurementProcedure : CPhyProcedure
    {
        protected VFRange m_TestRange = new VFRange("Test Range", 0.07, 0.330, 2, ScaleType.Linear);

        protected bool m_TestMaxLimit;
        protected bool m_TestMinLimit;
        protected bool m_SingleScan;

        protected bool m_TestPassed;
        protected bool m_ComplianceMode;

        /// <summary>
        /// Not read or written by any method here.
        /// </summary>
        protected int m_ShiftBit;

        /// <summary>
        /// Defaults to 5 and is limited to 0..1000; it is exposed as a property in OnCreate.
        /// </summary>
        protected VFInteger m_Steps = new VFInteger("Steps", 5, 0, 1000, "Number of test steps");
        /// <summary>
        /// Its default of 1e-6 is replaced in OnCreate by Product.BerLimit. Init fails when the
        /// baseline BER is above this value. The upper bound of 1e-2 keeps the sentinel returns 1
        /// and 2 from TestBer above any limit a user can set.
        /// </summary>
        protected VFValue m_BerLimit = new VFValue("BER Limit", 1e-6, 1e-15, 1e-2, UnitType.BER);
        protected string m_ParameterName = "";
        /// <summary>
        /// These six extremes start at ±1000, so the first real value compared against them
        /// replaces them; Init sets them back to these start values on every run.
        /// </summary>
        protected double m_MinPassed = 1000;
        protected double m_MaxPassed = -1000;
        protected double m_MaxFailed = -1000;
        protected double m_MinFailed = 1000;
        protected double m_MinTested = 1000;
        protected double m_MaxTested = -1000;
        /// <summary>
        /// Chooses whether TestBer uses the HS or the LP frequency when it works out the
        /// measurement time.
        /// </summary>
        protected bool m_TestHsBer = true;
        protected bool m_SuppressClockToDataAlignment;
        /// <summary>
        /// Starts empty; OnCreate fills it in from the channel and test mode.
        /// </summary>
        protected VFString m_BerReaderInitMode = new VFString("BER Reader init string","");
        protected double m_LpHsCorrection = 3e-9;

        protected List<VFString> m_loopControlParameters;
        
        public CPhyMeasurementProcedure(int procedureID, CPhyChannelE testedChannel, string parameterName)
            : base(procedureID, testedChannel)
        {
            m_ParameterName = parameterName;
            Name = "General Procedure for all voltage measurements";
            Description = "This procedure test the voltage tolerance.";
        }

        public override bool OnCreate()
        {
            var channel = m_TestedChannel.Value;
            // Both branches give the same base string, so the mode suffix added below is the only
            // thing that varies.
            if (channel == CPhyChannelE.Trio)
            {
                m_BerReaderInitMode.Value = "Data0";
            }
            else
            {
                m_BerReaderInitMode.Value = "Data0";
            }
            // Appends the mode suffix, e.g. HS gives "Data0_HS"; any other mode leaves "Data0".
            switch (m_TestMode)
            {
                case MipiTestModeE.HS:
                    m_BerReaderInitMode.Value += "_HS";
                    break;
                case MipiTestModeE.LP:
                    m_BerReaderInitMode.Value += "_LP";
                    break;
                case MipiTestModeE.ULP:
                    m_BerReaderInitMode.Value += "_ULP";
                    break;
                case MipiTestModeE.Behavioral:
                    m_BerReaderInitMode.Value += "_Behavioral";
                    break;
            }
            // Makes the built string the default, so resetting the property returns to the
            // mode-specific value and not to the empty constructor value.
            m_BerReaderInitMode.Default = m_BerReaderInitMode.Value;
            if(!base.OnCreate())
            {
                return false;
            }
            
            // "none" is the marker for a procedure without a spec parameter; InitGraphTable uses
            // the same check to skip building the table.
            if (!m_ParameterName.Equals("none"))
            {
                m_Spec = Product.GetSpec(m_ParameterName);
            }

            // Both rates take the generator's current timing as value and default; Init then
            // rejects any HS rate that differs from the product default.
            m_HsDataRate.SetValueAndDefault(m_CPhyPatternGenerator.CPhyTiming.HsFrequency);
            m_LpDataRate.SetValueAndDefault(m_CPhyPatternGenerator.CPhyTiming.LpFrequency);

            Properties.Add(m_BerReaderInitMode, "Initialization string for the BER Reader");
            Properties.Add(m_Steps);
            m_BerLimit.SetValueAndDefault(Product.BerLimit);
            Properties.Add(m_BerLimit);
            Properties.Add(m_HsDataRate);
            Properties.Add(m_LpDataRate);

            // Both limits are on by default, so InitGraphTable adds the Min and the Max column
            // pairs unless a subclass clears a flag after this point.
            m_TestMaxLimit = true;
            m_TestMinLimit = true;

            m_SynchronizedUserDecisionForm = new VFSynchronizedUserDecisionForm(SynchronizedUserDecisionDialog_ButtonPressed);
            m_SynchronizedUserDecisionForm.SetTitle(Name);
            m_SynchronizedUserDecisionForm.SetOkButtonText("&No Error");
            m_SynchronizedUserDecisionForm.SetNotOkButtonText("&Bit Errors");

            // The M8000 system is required only outside plug-in mode. An M8190A configuration adds
            // two M8190 systems; any other configuration adds one M8195 system.
            var requiredInstrumens = new List<IVFInstrument>();
            if (!Station.PlugInMode)
            {
                requiredInstrumens.Add(Station.M8000System);
            }

            if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
            {
                requiredInstrumens.Add(Station.M8190_1System);
                requiredInstrumens.Add(Station.M8190_2System);
            }
            else
            {
                requiredInstrumens.Add(Station.M8195_1System);
            }
            
            SetRequiredInstruments(requiredInstrumens.ToArray());
            return true;
        }

        public override string GetConnectionName()
        {
            // Chooses the connection by the same configuration test OnCreate uses to pick
            // instruments, so the name matches the required instruments.
            if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
            {
                return "Receiver Test M8190A";
            }
            return "Receiver Test M8195A";
        }

        protected override bool Init()
        {
            // Sets the extremes back to their start values so results from an earlier run do not
            // carry over.
            m_MinPassed = 1000;
            m_MaxPassed = -1000;
            m_MaxFailed = -1000;
            m_MinFailed = 1000;
            m_MinTested = 1000;
            m_MaxTested = -1000;

            // Throws instead of returning false, so a changed HS rate stops the run with an
            // exception before any instrument is touched.
            if (m_HsDataRate.Value != Product.DefaultTiming.HsFrequency)
            {
                throw new NotSupportedException("Only the default HS data rate is supported.");
            }
            
            //---------------------------------------------------------------------------------------------------
            // initialize the procedure
            if (!base.Init())
            {
                return false;
            }

            var selectedBerReader = Product.SelectedBerReader;
            var loopControl = selectedBerReader as IVFLoopControl;
            // Copies each loop-control parameter name to the station together with the value at
            // the same index. Names that have no matching value are skipped, so a shorter value
            // array does not cause an out-of-range read.
            if (loopControl != null)
            {
                var control = loopControl;
                var parameterList = control.GetParameterList();
                var parameterValues = control.GetParameterValues();
                for (int i = 0; i < parameterList.Length; i++)
                {
                    if (parameterValues.Length > i)
                    {
                        Station.SetUserParameter(parameterList[i], parameterValues[i]);
                    }
                }
            }

            Log(VFLogSeverityTypeE.Internal, "Init Graph Table");
            //---------------------------------------------------------------------------------------------------
            // configure the Graph Table
            InitGraphTable();

            //---------------------------------------------------------------------------------------------------
            // Initialize the BER Reader instrument
            Log(VFLogSeverityTypeE.Internal, "Init BER Reader");
            // Stops the systems before the reader is initialized and the DUT reset; levels are
            // then set and the systems started again, in that order.
            StopSystems();
            selectedBerReader.Init(m_BerReaderInitMode.Value);
            selectedBerReader.ResetDut();

            //---------------------------------------------------------------------------------------------------
            // Initialize the AWG instruments	
            Log(VFLogSeverityTypeE.Internal, "Set Levels");
            SetLevels();

            //---------------------------------------------------------------------------------------------------
            // Trigger the AWGs			
            Log(VFLogSeverityTypeE.Internal, "Start System");
            // Passes true, the same argument every StartSystems call in this class uses.
            var startSuccess = StartSystems(true);

            if (!startSuccess)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not start systems");
                return false;
            }
            // Baseline check: a NaN result or any BER above m_BerLimit fails Init. This includes
            // the sentinel returns 1 and 2, which are both above the 1e-2 maximum limit.
            const double targetBer = 0.0001; //1e-4
            var testBer = TestBer(targetBer, "");
            if (testBer > m_BerLimit.Value || double.IsNaN(testBer))
            {
                Log(VFLogSeverityTypeE.Critical, "Device is not configured properly or errors can not be read.");
                return false;
            }
            m_TestPassed = true;
            Log(VFLogSeverityTypeE.Internal, "Init MipiMeasurementCompleted");
            return true;
        }

        /// <summary>
        /// Forwards to the base implementation without adding anything.
        /// </summary>
        protected void AddResult(string tableName, bool result)
        {
            base.AddResult(tableName, result);
        }

        protected virtual bool InitGraphTable()
        {
            // With no spec parameter no table is built, and the method reports success.
            if (m_ParameterName.Equals("none"))
            {
                return true;
            }
            // Define title and subtitle of the graph

            TableName = m_ParameterName + " Tolerance_" + ChannelName;

            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            // Define title and subtitle of the graph
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the " + m_ParameterName + " tolerance";

            if(m_TestMinLimit)
            {
                // Each enabled limit adds a pair of columns, "Passed" and "Spec", with the same
                // unit and formatting arguments.
                m_GraphTable.AddFurtherColumn("Min Passed " + m_ParameterName, UnitType.TBit, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Min Spec " + m_ParameterName, UnitType.TBit, -3, 0, 8, true);
            }
            if(m_TestMaxLimit)
            {
                m_GraphTable.AddFurtherColumn("Max Passed " + m_ParameterName, UnitType.TBit, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Max Spec " + m_ParameterName, UnitType.TBit, -3, 0, 8, true);
            }

            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;
            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Adds no behavior of its own on top of the base step.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }
            
            return true;
        }

        protected double TestBer(double targetBER, string testValue)
        {
            // Convenience overload that always resets the DUT before measuring.
            return TestBer(targetBER, testValue, true);
        }
    
        protected double TestBer(double targetBER, string testValue, bool resetDevice)
        {
            var selectedBerReader = Product.SelectedBerReader;
            // Restart order depends on two product flags. Before-reset stops and starts the
            // systems ahead of the DUT reset; after-reset stops before the reset and stops and
            // starts again after it. With both flags set the sequence is stop, start, reset, stop,
            // start.
            if (Product.ReInitSequenceAfterReset.Value || Product.ReInitSequenceBeforeReset.Value)
            {
                StopSystems();
            }
            if (Product.ReInitSequenceBeforeReset.Value)
            {
                StartSystems(true);
            }
            if (resetDevice)
            {
                Log(VFLogSeverityTypeE.Internal, "Reset DUT");
                selectedBerReader.ResetDut();
            }
            if (Product.ReInitSequenceAfterReset.Value)
            {
                StopSystems();
                StartSystems(true);
            }
            if (Product.TriggeredStart)
            {
                m_CPhyPatternGenerator.SendAWGStartTrigger();
            }
             
            Log(VFLogSeverityTypeE.Internal, "Measure BER");
            // Readers whose counters can be read while running are started here. TestBerWithStop
            // starts and stops the reader itself.
            if(selectedBerReader.GetReadCounterWithoutStopSupported())
                selectedBerReader.Start();

            double measureTimeFactor; 
            double BitCorrection = 1;
            // The correction is the ratio of counted to total bits per frame. It stays 1 unless
            // both values are positive.
            if (Product.SelectedBerReader.BitsPerFrame > 0 && selectedBerReader.CountedBitsPerFrame > 0)
            {
                BitCorrection = selectedBerReader.CountedBitsPerFrame / selectedBerReader.BitsPerFrame;
            }
            else
            {
                BitCorrection = 1;
            }

            // Gives the measurement time in milliseconds. For example, a rate of 1e9 and a target
            // BER of 1e-4 give 1e4 / 1e5 = 0.1, which is raised to the 1000 ms minimum. A target
            // of 1e-12 at the same rate gives 1e4 / 1e-3 = 1e7 ms.
            if(m_TestHsBer)
                measureTimeFactor = 10 * 1000 * BitCorrection / (m_CPhyPatternGenerator.CPhyTiming.HsFrequency * targetBER);
            else
                measureTimeFactor = 10 * 1000 * BitCorrection / (m_CPhyPatternGenerator.CPhyTiming.LpFrequency * targetBER);

            double compareTime = measureTimeFactor;
            if (compareTime < 1000)
                compareTime = 1000;

            // The route is chosen by the reader's capability. Both routines return the BER, or 2
            // for a bit count below -1 and 1 for a bit count of 0.
            if (selectedBerReader.GetReadCounterWithoutStopSupported())
            {
                return TestBerWithoutStop(compareTime);
            }
            else
            {
                return TestBerWithStop(compareTime);
            }
        }

        private double TestBerWithoutStop(double compareTime)
        {
            var selectedBerReader = Product.SelectedBerReader;
            
            double errorBits = 0;
            double totalBits = 0;
            DateTime startTime;
            DateTime stopTime;
            startTime = DateTime.Now;
            // The deadline is fixed before the optional 5 s probe. The counters keep running, so
            // the final read covers the whole compareTime with no separate sum.
            stopTime = startTime.AddMilliseconds(compareTime);

            double bitsPerFrame = selectedBerReader.CountedBitsPerFrame;

            // For runs longer than 20 s, a 5 s probe returns early when more than 10 errors were
            // counted. Readers whose type name contains "Offline" always return here.
            if (compareTime > 20000) // Overall 25s should be enough for certain BER
            {
                Thread.Sleep(5000);
                selectedBerReader.GetCounter(out totalBits, out errorBits);
                Log(VFLogSeverityTypeE.Internal, "BitCounter: " + totalBits + "; ErrorCounter: " + errorBits);
                // -1 is checked first so it never reaches the sentinel returns below. With no bit
                // count, the probe estimate is 5 s times the HS rate.
                if (totalBits == -1) //Tranceiver is in Stop Mode -> No Idle Pattern transmitted
                {
                    bitsPerFrame = 0; //Set to interval typ expectation
                }
                if (totalBits < -1)
                {
                    return 2;
                }
                if (totalBits == 0)
                {
                    return 1;
                }

                // With 10 or fewer errors on a non-offline reader, control falls through to the
                // full wait below.
                if (errorBits > 10 || selectedBerReader.GetType().FullName.Contains("Offline"))
                {
                    if (totalBits == -1)
                    {
                        totalBits = 5 * m_CPhyPatternGenerator.CPhyTiming.HsFrequency;
                    }
                    if (bitsPerFrame > 0)
                    {
                        // The BER is errors divided by counted frames times bits per frame. It is
                        // plain errors per bit when bitsPerFrame is 0, as set for the -1 case.
                        return errorBits / (totalBits * bitsPerFrame);
                    }
                    else
                    {
                        return errorBits / totalBits;
                    }
                }
            }

            // Sleeps in 1 s steps, so the wait can run up to about a second past stopTime.
            do
            {
                Thread.Sleep(1000);
            } while (DateTime.Now < stopTime);
            selectedBerReader.GetCounter(out totalBits, out errorBits);
            // For an offline reader, the log line is left out when errorBits is double.MaxValue;
            // that same value aborts the sequence further down.
            if (!selectedBerReader.ToString().EndsWith("OfflineBerReader") ||
                errorBits != double.MaxValue)
            {
                Log(VFLogSeverityTypeE.Internal, "BitCounter: " + totalBits + "; ErrorCounter: " + errorBits);
            }
            if (totalBits == -1) //Tranceiver is in Stop Mode -> No Idle Pattern transmitted
            {
                // Estimates the bit count from compareTime (in ms, converted to s) times the HS
                // rate.
                totalBits = compareTime / 1000 * m_CPhyPatternGenerator.CPhyTiming.HsFrequency;
                bitsPerFrame = 0; //Set to interval typ expectation
            }

            // The abort request does not return here; the BER is still calculated and returned
            // below.
            if (selectedBerReader.ToString().EndsWith("OfflineBerReader") &&
                errorBits == double.MaxValue)
            {
                //sequence should be aborted:
                FireAbortRequest();
            }
            if (totalBits < -1)
            {
                return 2;
            }
            if (totalBits == 0)
            {
                return 1;
            }

            if (bitsPerFrame > 0)
            {
                return errorBits / (totalBits * bitsPerFrame);
            }
            else
            {
                return errorBits / totalBits;
            }
        }

        private double TestBerWithStop(double compareTime)
        {
            double frequency = 0;
            double frequencyErrorBits = 0;
            double ddrFrequency = 0;
            double ddrFrequencyErrorBits = 0;
            double bitsPerFrame;
            var selectedBerReader = Product.SelectedBerReader;
            bitsPerFrame = selectedBerReader.CountedBitsPerFrame;
            // Unlike the non-stop route, each Start/Stop window counts separately. The probe's
            // counts are kept in frequency and ddrFrequency and later added to the second window.
            if (compareTime > 20000)  // Overall 25s should be enough for certain BER
            {
                selectedBerReader.Start();
                Thread.Sleep(5000);
                selectedBerReader.Stop();
                selectedBerReader.GetCounter(out frequency, out ddrFrequency);
                Log(VFLogSeverityTypeE.Internal, "BitCounter: " + frequency + "; ErrorCounter: " + ddrFrequency);
                if (frequency == -1)//Tranceiver is in Stop Mode -> No Idle Pattern transmitted
                {
                    bitsPerFrame = 0;					//Set to interval typ expectation
                    // The bit count is estimated from the 5 s probe at the HS rate.
                    frequency = (5) * m_CPhyPatternGenerator.CPhyTiming.HsFrequency;
                }
                if (frequency < -1)
                {
                    return 2;
                }
                if (frequency == 0)
                {
                    return 1;
                }
                // With more than 10 errors the probe result is returned. Otherwise the remaining
                // measurement time is shortened by the 5 s already spent.
                if (ddrFrequency > 10)
                {
                    if (bitsPerFrame > 0)
                    {
                        return (ddrFrequency) / ((frequency) * bitsPerFrame);
                    }
                    else
                    {
                        return (ddrFrequency) / ((frequency));
                    }
                }
                else
                {
                    compareTime -= 5000;
                }
            }
            // When compareTime was 20000 or less, frequency and ddrFrequency are still 0, so the
            // sums below reduce to this window alone.
            selectedBerReader.Start();
            Thread.Sleep((int)compareTime);
            selectedBerReader.Stop();
            selectedBerReader.GetCounter(out frequencyErrorBits, out ddrFrequencyErrorBits);
            Log(VFLogSeverityTypeE.Internal, "BitCounter: " + frequencyErrorBits + "; ErrorCounter: " + ddrFrequencyErrorBits);
            // With no bit count for the second window, the probe's counts are cleared so they are
            // not mixed with the time-based estimate.
            if (frequencyErrorBits == -1)//Tranceiver is in Stop Mode -> No Idle Pattern transmitted
            {
                frequencyErrorBits = compareTime / 1000 * m_CPhyPatternGenerator.CPhyTiming.HsFrequency;
                bitsPerFrame = 0;					//Set to interval typ expectation
                ddrFrequency = 0;
                frequency = 0;
            }
            if (frequencyErrorBits < -1)
            {
                return 2;
            }
            if (frequencyErrorBits == 0)
            {
                return 1;
            }
            if (bitsPerFrame > 0)
            {
                // For example, probe counts of 1e9 bits and 5 errors plus a second window of 3e9
                // bits and 3 errors, with bitsPerFrame 0, give 8 / 4e9 = 2e-9.
                return (ddrFrequencyErrorBits + ddrFrequency) / ((frequencyErrorBits + frequency) * bitsPerFrame);
            }
            else
            {
                return (ddrFrequencyErrorBits + ddrFrequency) / ((frequencyErrorBits + frequency));
            }
        }

        /// <summary>
        /// Applies m_DefaultLevels to all outputs. Subclasses can override it to set other levels;
        /// Init calls it after the BER reader is initialized and before the systems start.
        /// </summary>
        protected virtual void SetLevels()
        {

            var levels = m_DefaultLevels;
            
            m_CPhyPatternGenerator.SetLevels("All", levels, true);

        }

        protected override bool CleanUp(bool sequenceComplete)
        {
            var selectedBerReader = Product.SelectedBerReader;
            var loopControl = selectedBerReader as IVFLoopControl;
            if(loopControl != null)
            {
                var control = loopControl;
                // Repetitions goes up only when the loop control reports that it moved to a next
                // value. The base cleanup runs in every case.
                if(control.SetNextValue())
                {
                    Repetitions++;
                }
            }
            return base.CleanUp(sequenceComplete);
        }
    }
}
