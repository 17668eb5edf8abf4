/*
 * Measures the bit error rate (BER) of a MIPI device under test on one channel, as the shared base
 * for voltage tolerance tests. OnCreate builds the setup file name, properties and required
 * instruments, and Init resets the result trackers and prepares the graph table, BER reader,
 * levels and systems. Init then checks that the device passes a quick BER test. Each test point
 * calls TestBerAndShift or TestBer, which resets the device as configured, derives a measuring
 * time from the target BER and line rate, and picks one of two counting strategies. CleanUp
 * advances any loop-control reader to its next value.
 */
namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Base;
    using Data;
    using Instruments;
    using Log2;
    using Sequence;
    using UserInterface;

    public class MipiMeasurementProcedure : MipiProcedure
    {
        protected bool m_TestMaxLimit;
        protected bool m_TestMinLimit;
        protected bool m_SingleScan;
        protected bool m_TestPassed;
        protected bool m_ComplianceMode;
        protected int m_ShiftBit;
        protected double m_LpHsCorrection;

        protected List<VFString> m_loopControlParameters;

        protected VFRange m_TestRange = new VFRange("Test Range", 0.07, 0.33, 2, ScaleType.Linear);
        protected VFInteger m_Steps = new VFInteger("Steps", 5, 0, 1000, "Number of test steps");
        protected VFValue m_HSFreq = new VFValue("HS Frequency", 800e6, 50e6, 5e9, UnitType.Frequency);
        protected VFValue m_BerLimit = new VFValue("BER Limit", 1e-6, 1e-15, 1e-2, UnitType.NoUnit);

        protected string m_ParameterName = "";
        /// <summary>
        /// Min and max trackers start at opposite sentinels (1000 and -1000), so the first tested
        /// value replaces them; Init restores these sentinels before every run.
        /// </summary>
        protected double m_MinPassed = 1000;
        protected double m_MaxPassed = -1000;
        protected double m_MaxFailed = -1000;
        protected double m_MinFailed = 1000;
        protected double m_MinTested = 1000;
        protected double m_MaxTested = -1000;
        /// <summary>
        /// Chooses whether TestBer derives its measuring time from the HS frequency (true) or from
        /// the product's LP frequency (false); it also enables the retest log in TestBerAndShift.
        /// </summary>
        protected bool m_TestHsBer = true;

        protected VFString m_SetupFile = new VFString("Setup Filename", "");

        public MipiMeasurementProcedure(int procedureID, MipiChannelE testedChannel, string parameterName)
            : base(procedureID, testedChannel)
        {
            m_ParameterName = parameterName;

            Name = "General Procedure for all voltage measurements";
            Description = "This procedure test the voltage tolerance.";
        }

        public override bool OnCreate()
        {
            // Builds the setup file name from channel and mode, for example Data1 with LP mode
            // gives "Data1_LP"; an unlisted channel falls back to "Data0".
            switch (m_TestedChannel.Value)
            {
                case MipiChannelE.Clock:
                    m_SetupFile.Value = "Clock";
                    break;

                case MipiChannelE.Data0:
                    m_SetupFile.Value = "Data0";
                    break;

                case MipiChannelE.Data1:
                    m_SetupFile.Value = "Data1";
                    break;

                case MipiChannelE.Data2:
                    m_SetupFile.Value = "Data2";
                    break;

                case MipiChannelE.Data3:
                    m_SetupFile.Value = "Data3";
                    break;

                case MipiChannelE.Data4:
                    m_SetupFile.Value = "Data4";
                    break;

                case MipiChannelE.Data5:
                    m_SetupFile.Value = "Data5";
                    break;

                case MipiChannelE.Data6:
                    m_SetupFile.Value = "Data6";
                    break;

                case MipiChannelE.Data7:
                    m_SetupFile.Value = "Data7";
                    break;

                default:
                    m_SetupFile.Value = "Data0";
                    break;
            }
            switch (m_TestMode)
            {
                case MipiTestModeE.HS:
                    m_SetupFile.Value += "_HS";
                    break;

                case MipiTestModeE.LP:
                    m_SetupFile.Value += "_LP";
                    break;

                case MipiTestModeE.ULP:
                    m_SetupFile.Value += "_ULP";
                    break;

                // Behavioral mode uses the same "_ULP" suffix as ULP, and an unlisted mode adds no
                // suffix.
                case MipiTestModeE.Behavioral:
                    m_SetupFile.Value += "_ULP";
                    break;

                default:
                    break;
            }
            // Making the built name the default lets a property reset return to this channel's
            // file name rather than the empty initial value.
            m_SetupFile.Default = m_SetupFile.Value;
            if (!base.OnCreate()) return false;
            // The parameter name "none" means no spec is looked up, and InitGraphTable then
            // creates no table.
            if (!m_ParameterName.Equals("none"))
                    m_Spec = ((VFProduct)Product).GetSpec(m_ParameterName);

            // The HS frequency defaults to the first entry of the product's HS frequency list.
            m_HSFreq.SetValueAndDefault(Product.HsFrequencies[0]);
            Properties.Add(m_SetupFile, "The PPI BER Reader will search for a file named like this with the extension Setup.ala in the directory you have specified!");
            Properties.Add(m_Steps);
            Properties.Add(m_HSFreq);
            m_BerLimit.SetValueAndDefault(Product.BerLimit);
            Properties.Add(m_BerLimit);
            m_TestMaxLimit = true;
            m_TestMinLimit = true;

            m_SynchronizedUserDecisionForm = new VFSynchronizedUserDecisionForm(SynchronizedUserDecisionDialog_ButtonPressed);
            m_SynchronizedUserDecisionForm.SetTitle(Name);
            m_SynchronizedUserDecisionForm.SetOkButtonText("&No Error");
            m_SynchronizedUserDecisionForm.SetNotOkButtonText("&Bit Errors");
            List<IVFInstrument> list;
            // In plug-in mode the system that the standalone list puts first is left out. If the
            // configuration matches neither branch, no required instruments are set here.
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                if (Station.PlugInMode)
                    SetRequiredInstruments(new IVFInstrument[] { Station.M8190_1System, Station.M8190_2System });
                else
                    SetRequiredInstruments(new IVFInstrument[] { Station.M8000System, Station.M8190_1System, Station.M8190_2System });
            }
            else if (m_ParBertConfiguration == MipiParBERTConfigE.M8195A)
            {
                list = new List<IVFInstrument>();
                if(!Station.PlugInMode)
                    list.Add(Station.M8000System);
                list.Add(Station.M8195_1System);
                // Extra modules are added by AWG count: two connected AWGs add two systems, and
                // three add one more.
                if (Station.ConnectedAWGs > 1)
                {
                    list.Add(Station.M8197System);
                    list.Add(Station.M8195_2System);
                }
                if (Station.ConnectedAWGs > 2)
                    list.Add(Station.M8195_3System);
                SetRequiredInstruments(list.ToArray());
            }
            return true;
        }

        public override string GetConnectionName()
        {
            string s = "Receiver Test ";
            if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
            {
                s += "M8190A";
            }
            else
            {
                s += "M8195A";
                // The " Separate" suffix is added only in the second configuration, and only when
                // the product puts the clock on a separate module.
                if (Product.ClockOnSeparateModule) 
                    s += " Separate";
                else
                    s += "";
            }
            return s;
        }

        protected override bool Init()
        {
            m_MinPassed = 1000;
            m_MaxPassed = -1000;
            m_MaxFailed = -1000;
            m_MinFailed = 1000;
            m_MinTested = 1000;
            m_MaxTested = -1000;

            // A changed HS frequency invalidates the stored clock-data skew and sets the new data
            // rate before base.Init runs.
            if (m_HSFreq.Value != Product.DefaultTiming.HsFrequency)
            {
                double tempTwo = Product.DefaultTiming.HsFrequency;
                Product.ClockDataSkewValid = false;
                m_DPhyEditor.SetHsDataRate(m_HSFreq.Value);
            }
            if (!base.Init()) return false;
            IBerReader reader = Product.SelectedBerReader;
            //Read Loop control parameters and set them as user config
            if (reader is IVFLoopControl)
            {
                IVFLoopControl ctrl = reader as IVFLoopControl;
                string[] param = ctrl.GetParameterList();
                string[] values = ctrl.GetParameterValues();
                for (int i = 0; i < param.Length; i++)
                {
                    if (values.Length > i) Station.SetUserParameter(param[i], values[i]);
                }
            }
            // The order matters: the graph table is built, systems are stopped, and the reader is
            // initialised with the setup file name before the DUT is reset. Levels are set and
            // Apply starts the systems only after that.
            Product.PpiBerReader.LAWaitTime = Product.LaWaitTime;
            Log(VFLogSeverityTypeE.Internal, "Init Graph Table");
            InitGraphTable();
            Log(VFLogSeverityTypeE.Internal, "Init BER Reader");
            StopSystems();
            reader.Init(m_SetupFile.Value);
            reader.ResetDut();
            Log(VFLogSeverityTypeE.Internal, "Set Levels");
            SetLevels();
            Log(VFLogSeverityTypeE.Internal, "Start System");
            if (!Apply()) return false;
            // A quick sanity measurement at target 1e-4. A result above the BER limit fails Init,
            // and so does the "no data" code 1, because the limit's range tops out at 1e-2. NaN
            // also fails Init.
            double ber = TestBerAndShift(1e-4, "");
            if (ber > m_BerLimit.Value || double.IsNaN(ber))
            {
                Log(VFLogSeverityTypeE.Critical, "Device is not configured properly.");
                return false;
            }
            m_TestPassed = true;
            Log(VFLogSeverityTypeE.Internal, "Init MipiMeasurementCompleted");
            return true;
        }

        protected void AddResult(string tableName, bool result)
        {
            if (!result)
            {
            }
            base.AddResult(tableName, result);
        }

        /// <summary>
        /// Returns true without a table when the parameter is "none". Otherwise it names the table
        /// after parameter and channel, for example "Vcm Tolerance_Data0", and adds min and max
        /// column pairs only for the enabled limits.
        /// </summary>
        protected virtual bool InitGraphTable()
        {
            if (m_ParameterName.Equals("none"))
                return true;

            TableName = m_ParameterName + " Tolerance_" + ChannelName;

            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the " + m_ParameterName + " tolerance";
            if (m_TestMinLimit)
            {
                m_GraphTable.AddFurtherColumn("Min Passed " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Min Spec " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
            }
            if (m_TestMaxLimit)
            {
                m_GraphTable.AddFurtherColumn("Max Passed " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Max Spec " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
            }
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }
            return true;
        }


        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo)) return false;
            return true;
        }

        /// <summary>
        /// The overrun code 2.0 from the counting methods is mapped to a BER of 0 here, so the
        /// caller never sees it as a huge error rate.
        /// </summary>
        protected double TestBerAndShift(double targetBER, string testValue)
        {
            double ber = TestBer(targetBER, testValue);
            if (ber == 2.0) ber = 0;
            if (ber > m_BerLimit.Value  && m_TestHsBer)
            {
                Log(VFLogSeverityTypeE.Internal, "Device may not find the sync word. Test again.");
                if (ber == 2.0) ber = 0;
            }
            return ber;
        }

        protected double TestBer(double targetBER, string testValue)
        {
            return TestBer(targetBER, testValue, true);
        }

        /// <summary>
        /// Returns a BER ratio, or one of two codes from the counting methods: 2 means a counter
        /// overrun and 1 means no data.
        /// </summary>
        protected double TestBer(double targetBER, string testValue, bool resetDevice)
        {
            IBerReader reader = Product.SelectedBerReader;
            // For the soft PRBS modes the product flags wrap the DUT reset in system restarts.
            // With only the after-reset flag set, the order is stop, reset, stop, start. With only
            // the before-reset flag set, it is stop, start, reset.
            if (m_PatternMode == MipiModeE.SoftPrbs7 || m_PatternMode == MipiModeE.SoftPrbs15)
            {
                if (Product.ReInitSequenceAfterReset.Value || Product.ReInitSequenceBeforeReset.Value) StopSystems();
                if (Product.ReInitSequenceBeforeReset.Value) StartSystems();
                if (resetDevice)
                {
                    Log(VFLogSeverityTypeE.Internal, "Reset DUT");
                    reader.ResetDut();
                }
                if (Product.ReInitSequenceAfterReset.Value)
                {
                    StopSystems();
                    StartSystems();
                }
            }
            else if (resetDevice)
            {
                Log(VFLogSeverityTypeE.Internal, "Reset DUT");
                reader.ResetDut();
            }
            if (Product.TriggeredStart)
            {
                m_DPhyEditor.SendAWGTrigger();
            }
            Log(VFLogSeverityTypeE.Internal, "Measure BER");
            // Readers that can be read while running are started here. Otherwise TestBerWithStop
            // starts and stops the reader itself.
            if (reader.GetReadCounterWithoutStopSupported())
            {
                reader.Start();
            }

            double stopTime;
            double channelT = 1.0;
            // channelT scales the time by the ratio of counted bits to total bits per frame, and
            // defaults to 1 when either value is not positive.
            if (Product.SelectedBerReader.BitsPerFrame > 0 && reader.CountedBitsPerFrame > 0)
                channelT = reader.CountedBitsPerFrame / reader.BitsPerFrame;
            else
                channelT = 1;
            // The time in milliseconds is 10000 / (BER × frequency), which is long enough to send
            // 10 / targetBER bits, so about ten errors are expected at the target rate. For
            // example, 1e-9 at 800 MHz gives 12500 ms, while 1e-4 gives 0.125 ms and is raised to
            // the 1000 ms floor.
            if (m_TestHsBer)
            {
                stopTime = 10000/ targetBER / m_HSFreq.Value*channelT;
            }
            else
            {
                stopTime = 10000 / Product.LpFrequency.Value / targetBER * channelT;
            }
            
            if(stopTime< 1000)
                stopTime = 1000;
        
            if (reader.GetReadCounterWithoutStopSupported())
            {
                return TestBerWithoutStop(stopTime, targetBER);
            }
            else
            {
                return TestBerWithStop(stopTime);
            }
        }

        /// <summary>
        /// Polls the running reader once a second until the time is up, Abort is set, the counter
        /// reads zero, or the interim BER already exceeds the target. Runs longer than 20 s first
        /// take a 5 s sample and return early on more than 10 errors or an offline reader.
        /// </summary>
        private double TestBerWithoutStop(double compareTime, double targetBer)
        {
            IBerReader reader = Product.SelectedBerReader;
            double counter, errorCounter;
            counter = 0;
            errorCounter = 0;
            DateTime opStart = DateTime.Now;
            DateTime opEnd = opStart.AddMilliseconds(compareTime);
            double fpb = reader.CountedBitsPerFrame;
            //get first interim value and test for BerLimit
            if (compareTime > 20000)
            {
                Thread.Sleep(5000);
                reader.GetCounter(out counter, out errorCounter);
                Log(VFLogSeverityTypeE.Internal, "BitCounter: " + counter + "; ErrorCounter: " + errorCounter);
                // A counter of -1 means the data is not available. The bits-per-frame factor is
                // then dropped and the bit count is estimated from the frequency as 5 seconds of
                // data.
                if (counter == -1)
                {
                    fpb = 0;   // Data not available
                }
                if (counter < -1)  // Overrun
                    return 2;
                if (counter == 0) //No Data
                    return 1;
                
                //Test with higher BER
                if (errorCounter > 10 || reader.ToString().Contains("Offline")) //More than 10 bit errors
                {
                    if (counter == -1)
                        counter = 5 * m_HSFreq.Value;
                    if (fpb > 0) //Parallel reader
                        return errorCounter / (counter * fpb);
                    else
                        return errorCounter / (counter);
                }
            }
            do
            {
                Thread.Sleep(1000);
                if (!reader.ToString().Contains("Offline"))
                {
                    reader.GetCounter(out counter, out errorCounter);
                    if (counter == 0 || errorCounter / counter > targetBer)
                        break;
                }
            } while (!Abort && DateTime.Now < opEnd);
            reader.GetCounter(out counter, out errorCounter);
            if (!reader.ToString().Contains("Offline") && errorCounter == double.MaxValue)
            {
                Log(VFLogSeverityTypeE.Internal, "BitCounter: " + counter + "; ErrorCounter: " + errorCounter);
            }

            // When the bit count is unavailable, it is estimated from the whole comparison time,
            // for example 2000 ms at 800 MHz gives 1.6e9 bits.
            if (counter == -1)
            {
                counter = compareTime / 1000.0 * m_HSFreq.Value;
                fpb = 0;
            }
            // An offline reader reporting the maximum error count requests a sequence abort, but
            // the method still returns a value below.
            if (reader.ToString().Contains("Offline") && errorCounter == double.MaxValue)
            {
                FireAbortRequest();
            }
            if (counter < -1)  // Overrun
                return 2;
            if (counter == 0) //No Data
                return 1;
            // For parallel readers the counter is multiplied by bits per frame before dividing, so
            // the result stays a per-bit ratio.
            if (fpb > 0) //Parallel reader
                return errorCounter / (counter * fpb);
            else
                return errorCounter / (counter);
        }

        /// <summary>
        /// Measures with explicit start and stop. A run longer than 20 s first takes a 5 s sample
        /// that can return early on more than 10 errors. Otherwise that sample is kept and added to
        /// the main run: 30000 ms becomes 5000 ms plus 25000 ms, and both counts are summed.
        /// </summary>
        private double TestBerWithStop(double compareTime)
        {
            double counter = 0;
            double errorCounter = 0;
            double counter2 = 0;
            double errorCounter2 = 0;
            double fpb;
            IBerReader reader = Product.SelectedBerReader;
            fpb = reader.CountedBitsPerFrame;
            if (compareTime > 20000)
            {
                reader.Start();
                Thread.Sleep(5000);
                reader.Stop();
                reader.GetCounter(out counter, out errorCounter);
                Log(VFLogSeverityTypeE.Internal, "BitCounter: " + counter + "; ErrorCounter: " + errorCounter);
                if (counter == -1)
                {
                    fpb = 0;
                    counter = 5 * m_HSFreq.Value; // Assume that 5 seconds have been measured
                }
                if (counter < -1)  // Overrun
                    return 2;
                if (counter == 0) //No Data
                    return 1;
                if (errorCounter > 10) //More than 10 Bit errors
                {
                    if (fpb > 0) //Parallel reader
                        return errorCounter / (counter * fpb);
                    else
                        return errorCounter / (counter);
                }
                compareTime -= 5000;
            }
            reader.Start();
            Thread.Sleep((int)compareTime);
            reader.Stop();
            reader.GetCounter(out counter2, out errorCounter2);
            Log(VFLogSeverityTypeE.Internal, "BitCounter: " + counter2 + "; ErrorCounter: " + errorCounter2);
            // If the main run has no bit count, it is estimated from the remaining time, and the
            // sample counts are discarded so that two estimates are not mixed.
            if (counter2 == -1)
            {
                counter2 = compareTime / 1000.0 * m_HSFreq.Value;
                fpb = 0;
                counter = 0;
                errorCounter = 0;
            }
            if (counter2 < -1)  // Overrun
                return 2;
            if (counter2 == 0) //No Data
                return 1;
            if (fpb > 0) //Parallel reader
                return (errorCounter2 + errorCounter) / ((counter2 + counter) * fpb);
            else
                return (errorCounter2 + errorCounter) / (counter2 + counter);
        }

        /// <summary>
        /// Applies the default levels to all lanes; subclasses override this to set the levels
        /// under test.
        /// </summary>
        protected virtual void SetLevels()
        {
            MipiLevels levels = m_DefaultLevels;
            m_DPhyEditor.SetLevels("All", levels, true);
        }

        /// <summary>
        /// A loop-control reader that moves to a further value adds one repetition before the base
        /// cleanup runs.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            IBerReader reader = Product.SelectedBerReader;
            if (reader is IVFLoopControl)
            {
                IVFLoopControl ctrl = reader as IVFLoopControl;
                if (ctrl.SetNextValue())
                    Repetitions += 1;
            }
            return base.CleanUp(sequenceComplete);
        }
    }
}
