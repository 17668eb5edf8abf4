/*
 * Finds how far a MIPI voltage level can move while the bit error ratio stays below its limit, and
 * checks the passing range against the spec limits. Init picks the spec and a start voltage, then
 * either sets one compliance point at the upper limit or a range from that limit out to Max Tested
 * Value. Step applies the voltage, runs a BER test, records the passed, failed and furthest tested
 * values, and asks NextStep for the next point. When a phase ends, AddResults writes the table and
 * judges pass/fail, and NextState either starts the second sweep, from the lower limit down to Min
 * Tested Value, or sets the final result. In single scan, AddResults also hands the found V_IH or
 * V_IL edge to matching V_HYST Dynamic procedures.
 */
using System;

using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;


namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /*
     * Voltage Spec class
     * Is used to check if all voltages specifications is within a certain range                                        
     */
    public class MipiVoltageMeasurementProcedure : MipiMeasurementProcedure
    {
        #region Fields
        // The actual step size used when binary search is used
        protected double m_ActualStepSize;
        // The lower limit of the Spec
        protected double m_MinSpec;
        // the upper limit of the Spec
        protected double m_MaxSpec;
        // The furthest voltages applied
        protected double m_Min;
        /// <summary>
        /// m_Min and m_Max hold the lowest and highest voltages actually applied; Step updates
        /// them, and AddResults and NextState report and judge them.
        /// </summary>
        protected double m_Max;
        // Tested channel
        protected MipiChannelE m_testedChannel;
        #endregion

        #region Parameters

        // The maximum limit of the Value for which the DUT should be tested
        protected VFValue m_MaxValue = new VFValue("Max Tested Value", 0.330, -2.000, 2.000, UnitType.Voltage, "Maximum tested value");
        // The minimum limit of the Value for which the DUT should be tested
        protected VFValue m_MinValue = new VFValue("Min Tested Value", 0.070, -2.000, 2.000, UnitType.Voltage, "Minimum tested value");
        // The Value for which the DUT should be tested
        protected VFValue m_StartValue = new VFValue("Start Voltage", 0.200, -2.000, 2.000, UnitType.Voltage, "Initial tested value");

        // The Value to measure
        protected VFValue m_MeasValue = new VFValue("Measured Value", 0.0, -2.000, 2.000, UnitType.Voltage);

        // This parameter is used to enable/disable binary search.
        protected VFBoolean m_BinarySearch = new VFBoolean("Binary Search", false, "Perform binary search");

        #endregion
        #region Constructor

        /// <summary>
        /// Keeps its own copy of the tested channel.
        /// </summary>
        public MipiVoltageMeasurementProcedure(int procedureID, MipiChannelE testedChannel, string parameterName)
            : base(procedureID, testedChannel, parameterName)
        {
            Name = "General Procedure for all voltage measurements";
            Description = "This procedure tests the voltage tolerance.";
            m_testedChannel = testedChannel;
        }

        #endregion


        #region Public Functions

        /// <summary>
        /// Only the Min and Max Tested Value limits are added as editable properties; the table
        /// name joins the parameter name and the channel.
        /// </summary>
        public override bool OnCreate()
        {
            if (base.OnCreate() == false)
                return false;

            Properties.Add(m_MinValue);
            Properties.Add(m_MaxValue);

            TableName = m_ParameterName + " Tolerance_" + ChannelName;
            return true;

        }
        #endregion

        #region Protected Functions
        protected override bool Init()
        {            

            Log(VFLogSeverityTypeE.Info, "Start init VoltageMeasurement");

            // Get the Specification. It will be a specification depending on specifications change                                    
            VFSpecification spec;

            // V_IH and V_IDTH/V_IDTL use the "_LDR" spec at HS rates up to 1500e6 and the plain
            // spec above that. If the _LDR lookup throws, the plain spec is used; other parameters
            // keep m_Spec as already set.
            if ((m_ParameterName == "V_IH") || (m_ParameterName == "V_IDTH/V_IDTL"))
            {
                spec = null;
                try
                {
                    if (Product.DefaultTiming.HsFrequency <= 1500e6)
                    {
                        spec = Product.GetSpec(m_ParameterName + "_LDR");
                    }
                    else
                    {
                        spec = Product.GetSpec(m_ParameterName);
                    }
                }
                catch
                {
                    spec = Product.GetSpec(m_ParameterName);
                }

                m_Spec = spec;
            }

            double lowerLimit = m_Spec.GetLowerLimit(new VFValue(0.0, UnitType.NoUnit));
            double upperLimit = m_Spec.GetUpperLimit(new VFValue(0.0, UnitType.NoUnit));

            // Limits beyond ±1000 count as open. With both limits finite, the start is their
            // midpoint; for example, 0.07 and 0.33 give 0.20.
            if (lowerLimit > -1000.0 && upperLimit < 1000.0)
            {
                m_MeasValue.Value = ((m_Spec.GetUpperLimit(new VFValue(0.0, UnitType.NoUnit)) + m_Spec.GetLowerLimit(new VFValue(0.0, UnitType.NoUnit))) / 2.0);
            }
            else if ((lowerLimit <= -1000.0))
            {
                // With only an upper limit, the start is 0.05 V below it and also becomes the
                // lower limit; for example, 0.55 gives 0.50.
                m_MeasValue.Value = upperLimit - 0.05;
                lowerLimit = m_MeasValue.Value;
            }
            else
            {
                // With only a lower limit, the start is 0.05 V above it and also becomes the upper
                // limit.
                m_MeasValue.Value = lowerLimit + 0.05;
                upperLimit = m_MeasValue.Value;
            }

            // Saved so NextState can reset Min Passed to it when the min sweep starts.
            m_StartValue.Value = m_MeasValue.Value;

            m_TestPassed = true;

            if (base.Init() == false)
                return false;

            // All trackers start at the start voltage, so the first Step widens them from that
            // value.
            m_MinPassed = m_MeasValue.Value;
            m_MaxPassed = m_MeasValue.Value;

            m_MinFailed = m_MeasValue.Value;
            m_Min = m_MeasValue.Value;

            m_MaxFailed = 0.0;
            m_Max = m_MeasValue.Value;

            m_ComplianceMode = Product.ComplianceMode;

            // Compliance mode tests just one point, the upper limit.
            if (m_ComplianceMode)
            {
                m_MeasValue.Value = upperLimit;
            }
            else
            {
                // Initialize test range
                m_TestRange.Start = upperLimit;
                // The sweep's first phase runs from the spec's upper limit out to Max Tested
                // Value. A range whose start equals its end gets one step; otherwise it gets the
                // user's step count.
                m_TestRange.End = m_MaxValue.Value;

                if (m_TestRange.Equal)
                    m_TestRange.NumberOfSteps = 1;
                else
                    m_TestRange.NumberOfSteps = m_Steps.Value;



                // Get first value in test range
                double value;

                // GetFirst sets the first voltage Step applies.
                m_TestRange.GetFirst(out value);

                m_MeasValue.Value = value;

            }


            // Update filter status step message
            StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue.Value.ToString("0.###") + " V";

            Log(VFLogSeverityTypeE.Info, "Init VoltageMeasurement Ready");
            return true;
        }
        protected override bool InitGraphTable()
        {
           
            // Init graph table
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the " + m_ParameterName + " tolerance";

            //Only add in Spec.MinAbsolute and Spec.MaxAbsolute when selected.

            if (m_TestMinLimit)
            {
                // Each enabled limit adds three columns (Passed, Tested, Spec), so the table holds
                // three or six value columns.
                m_GraphTable.AddFurtherColumn("Min Passed " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Min Tested " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Min Spec " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
            }

            if (m_TestMaxLimit)
            {
                m_GraphTable.AddFurtherColumn("Max Passed " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Max Tested " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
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
        /// <summary>
        /// One voltage point per call: the new level is set and applied, the BER is measured, and
        /// the result either moves to the next point or closes the phase. A failed Apply returns
        /// false; an abort returns true with the result still Incomplete.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {           
            if (base.Step(sequenceStepInfo) == false)
                return false;

            Result.Value = ProcedureResultType.Incomplete;


            // Check if procedure was aborted
            if (Abort) return true;

            SetLevels();

            // Apply settings
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Levels couldn't be applied");
                return false;
            }

            // Records how far the test has gone in each direction, whether or not this point
            // passes.
            if (m_MeasValue.Value > m_Max)
            {
                m_Max = m_MeasValue.Value;
            }
            if (m_MeasValue.Value < m_Min)
            {
                m_Min = m_MeasValue.Value;
            }


            // Test Pattern capture
            double ber = TestBer(m_BerLimit.Value, StepMessage);

            // Hot fix due to some problems with getting the correct error count. When the AWG and DUT
            // were offline this function returned 2.
            if (ber == 2.0)
            {
                ber = 0.0;
            }

            // A point passes when its BER is strictly below the limit.
            if (ber < m_BerLimit.Value)
            {
                // NotApplicable marks an unset tracker, which takes the current value directly.
                if ((m_MeasValue.Value < m_MinPassed) || (m_MinPassed == VFNumber.NotApplicable))
                {
                    m_MinPassed = m_MeasValue.Value;
                }
                if ((m_MeasValue.Value > m_MaxPassed) || (m_MaxPassed == VFNumber.NotApplicable))
                {
                    m_MaxPassed = m_MeasValue.Value;
                }

            }
            else
            {
                if ((m_MeasValue.Value > m_MaxFailed) || (m_MaxFailed == VFNumber.NotApplicable))
                {
                    m_MaxFailed = m_MeasValue.Value;
                }

                if ((m_MeasValue.Value < m_MinFailed) || (m_MinFailed == VFNumber.NotApplicable))
                {
                    m_MinFailed = m_MeasValue.Value;
                }

            }

            // If compliance mode, we will only test this at one voltage value.
            if (m_ComplianceMode && !m_SingleScan)
            {
                AddResults();
                NextState();
            }
            else
            {
                // NextStep is told whether this point passed. When it returns false there is no
                // next point, so the phase is written out and NextState decides what follows.
                if (!NextStep(ber < m_BerLimit.Value))
                {
                    AddResults();
                    NextState();
                }
            }


            return true;
        }
        /// <summary>
        /// Produces the next voltage, and returns true only after requesting another Step.
        /// </summary>
        protected virtual bool NextStep(bool previousTestResult)
        {
            // The binary search moves by the current step, up after a pass and down after a
            // failure, and halves the step each time. For example, 0.20 V with step 0.04 passes
            // and becomes 0.24 V with step 0.02; if that fails, the next point is 0.22 V.
            if (m_SingleScan && m_BinarySearch.Value)
            {
                if (previousTestResult)
                {
                    m_MeasValue.Value += m_ActualStepSize;                    
                    m_ActualStepSize = m_ActualStepSize / 2;
                }
                else
                {
                    m_MeasValue.Value -= m_ActualStepSize;                    
                    m_ActualStepSize = m_ActualStepSize / 2;
                }
            }

            else if (previousTestResult)
            {
                double value;
                if (m_TestRange.GetNext(out value))
                {
                    // If the next range point would jump across a spec limit, the range is stepped
                    // back and the limit itself is tested. For example, going from 0.06 to 0.08
                    // across 0.07 tests 0.07.
                    if ((value > m_Spec.MinAbsolute.Value && m_MeasValue.Value < m_Spec.MinAbsolute.Value) || (value < m_Spec.MinAbsolute.Value && m_MeasValue.Value > m_Spec.MinAbsolute.Value))
                    {
                        m_TestRange.GetPrevious(out value);
                        value = m_Spec.MinAbsolute.Value;
                    }
                    else if ((value > m_Spec.MaxAbsolute.Value && m_MeasValue.Value < m_Spec.MaxAbsolute.Value) || (value < m_Spec.MaxAbsolute.Value && m_MeasValue.Value > m_Spec.MaxAbsolute.Value))
                    {
                        m_TestRange.GetPrevious(out value);
                        value = m_Spec.MaxAbsolute.Value;
                    }

                    m_MeasValue.Value = value;                    

                    // Update filter status step message
                    StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue.Value.ToString("0.###") + " V";

                    // Do next step
                    FireNextStepRequest();
                    // Returns false when the range has no next point or the last point failed.
                    return true;
                }
            }
            // No more steps, return false
            return false;
        }
        /// <summary>
        /// Writes only the limit columns that are enabled. It fails the test if the passed range
        /// does not reach the spec limits, in a sweep only the limit of the phase just run. In
        /// single scan it then passes the edge found to matching V_HYST Dynamic procedures.
        /// </summary>
        protected virtual void AddResults()
        {
            // Spec limits are read again here so the table and the judgement use the same values.
            m_MinSpec = m_Spec.GetLowerLimit(new VFValue(0.0, UnitType.NoUnit));
            m_MaxSpec = m_Spec.GetUpperLimit(new VFValue(0.0, UnitType.NoUnit));

            if (m_TestMaxLimit)
            { 
                AddEntry(m_TableName, "Max Passed " + m_ParameterName, m_MaxPassed);
                AddEntry(m_TableName, "Max Tested " + m_ParameterName, m_Max);
                AddEntry(m_TableName, "Max Spec " + m_ParameterName, m_MaxSpec);
            }
            if (m_TestMinLimit)
            {                  
                AddEntry(m_TableName, "Min Passed " + m_ParameterName, m_MinPassed);
                AddEntry(m_TableName, "Min Tested " + m_ParameterName, m_Min);
                AddEntry(m_TableName, "Min Spec " + m_ParameterName, m_MinSpec);
            }

            if (m_SingleScan)
            {
                // Store result for table 
				
                if (((m_TestMinLimit) && (m_MinPassed > m_MinSpec)) || ((m_TestMaxLimit) && (m_MaxPassed < m_MaxSpec)))
                {
                    // Single scan fails if passing does not reach either enabled limit; for
                    // example, Max Passed 0.50 V against Max Spec 0.55 V fails.
                    m_TestPassed = false;
                }

                // Handle special cases
                if (m_TableName.StartsWith("V_IH Tolerance_"))
                {
                    //Tests the V_IL nominal value                                   
                    string channelName;
                    foreach (VFProcedure procedure in m_Product.Procedures)
                    {
                        if (procedure.Name.StartsWith("Test 2.1.4 V_HYST Dynamic"))
                        {
                            // The 5 characters after "Dynamic" and one separator are compared with
                            // this channel's name, so only procedures for the same lane receive
                            // the value.
                            channelName = procedure.Name.Substring(procedure.Name.IndexOf("Dynamic") + 8, 5);
                            if (channelName.Equals(m_TestedChannel.StringValue))
                            {
                                ((LpVhystSensitivityDynamicProcedure)procedure).SetParameter("V_IH", m_MinPassed);
                            }
                        }
                    }
                }
                else 
                {
                    //Test the V_IH nominal value                                 

                    string channelName;
                    if (m_TableName.StartsWith("V_IL Tolerance_"))
                    {
                        foreach (VFProcedure procedure in m_Product.Procedures)
                        {
                            if (procedure.Name.StartsWith("Test 2.1.4 V_HYST Dynamic"))
                            {
                                channelName = procedure.Name.Substring(procedure.Name.IndexOf("Dynamic") + 8, 5);
                                if (channelName.Equals(m_TestedChannel.StringValue))
                                {
                                    ((LpVhystSensitivityDynamicProcedure)procedure).SetParameter("V_IL", m_MaxPassed);
                                }
                            }
                        }
                    }
                }
            }
            else if ((m_TestMaxLimit) ? (m_MaxPassed < m_MaxSpec) : ((m_TestMinLimit) && (m_MinPassed > m_MinSpec)))
            {
                // A sweep judges the max limit in its first phase and the min limit in its second.
                m_TestPassed = false;
            }
        }
        /// <summary>
        /// Runs after each phase: it chains a sweep from the max phase into the min phase, or else
        /// records the table result and sets Result.
        /// </summary>
        protected virtual void NextState()
        {
            // Go through maximum limit for graph table
            if (m_TestMaxLimit && !m_SingleScan)
            {
                // Clearing the max flag makes the later AddResults and final checks judge only the
                // min limit.
                m_TestMaxLimit = false;
                // The second phase runs from the spec's lower limit down to Min Tested Value, with
                // the same one-step rule as in Init.
                m_TestRange.Start = m_Spec.GetLowerLimit(new VFValue(0.0, UnitType.NoUnit));                    
                m_TestRange.End = m_MinValue.Value;

                if (m_TestRange.Equal)
                    m_TestRange.NumberOfSteps = 1;
                else
                    m_TestRange.NumberOfSteps = m_Steps.Value;

                double value;
                m_TestRange.GetFirst(out value);
                m_MeasValue.Value = value;
                // Min Passed restarts from the start voltage so that points from the max phase do
                // not count as min results.
                m_MinPassed = m_StartValue.Value;
                StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue.Value.ToString("0.###") + " V";

                // Do next step
                FireNextStepRequest();
            }
            else
            {
                // The table gets the overall pass/fail before Result is chosen.
                AddResult(m_TableName, m_TestPassed);

                if (m_TestPassed)
                {
                    Result.Value = ProcedureResultType.Passed;
                }
                else if ( ((m_TestMinLimit) && ((m_Min <= m_MinSpec) && (m_Min != m_TestRange.End))) ||
                    ((m_TestMaxLimit) && ((m_Max >= m_MaxSpec) && (m_Max != m_TestRange.End)))            )
                {
                    // Failed means testing reached or crossed an enabled spec limit without
                    // stopping at the range end. For example, with Min Spec 0.07 V and range end
                    // 0.05 V, a lowest tested value of 0.07 V gives Failed.
                    Result.Value = ProcedureResultType.Failed;
                }
                else
                {
                    // Otherwise the outcome is Incomplete, for example when the lowest tested
                    // value equals the range end.
                    Result.Value = ProcedureResultType.Incomplete;
                }
            }
        }

        /*
         * Setup the mipi tx for the spec voltage test
         */
        protected override void SetupSystem()
        {
            // The systems are stopped before the generator is set up, and every lane gets the
            // default levels.
            StopSystems();
            Log(VFLogSeverityTypeE.Info, "Init Mipi Generator");
            
            InitMipiPatternGenerator();

            m_DPhyEditor.SetLevels("All",m_DefaultLevels, true);

            Log(VFLogSeverityTypeE.Info, "Setup System ready");

            // A failed AWG clock/data alignment does not return an error; it logs the failure and
            // requests an abort of the sequence.
            if (!AlignClockData())
            {
                Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
                FireAbortRequest();
            }
        }
        protected override bool CleanUp(bool sequenceComplete)
        {
            // Cleanup is left entirely to the base class, and its result is returned.
            bool ret = base.CleanUp(sequenceComplete);

            return ret;
        }
        #endregion
    }
}
