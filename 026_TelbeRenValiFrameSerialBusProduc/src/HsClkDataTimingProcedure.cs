/*
 * Runs an HS receiver timing test that offsets the clock delay against data, as a static skew or
 * as injected jitter, and records the largest offsets at which the measured BER stays within the
 * limit. Init picks the spec limits and sets up either a compact skew range or a voltage range.
 * The sequencer then calls Step repeatedly: it programs the delay through SetJitterSkew, measures
 * with TestBer, updates the passed and tested extremes, and asks a NextStep overload for the next
 * point. When a range runs out, NextState switches between the Hold, Setup and Jitter phases or
 * sets the final Result. The fields m_Skew, m_VOD, m_SkewType, m_VoltageStepNo and the per-voltage
 * arrays carry state between these calls, and CleanUp puts the clock delay back to 0.5 UI.
 */
using System;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// The type string given to the constructor fixes the skew mode, and the skew mode then decides
    /// which properties, table columns, ranges and phase order the rest of the class uses.
    /// </summary>
    public class HsClkDataTimingProcedure : MipiMeasurementProcedure
    {
        protected VFValue m_HsMinAmplitude = new VFValue("V_OD min", 0.07, UnitType.Voltage);
        protected VFValue m_HsMaxAmplitude = new VFValue("V_OD max", 0.2, UnitType.Voltage);
        /// <summary>
        /// Amplitude applied to both line sides by SetLevels. In non-compact runs it is swept over
        /// the voltage range; in compact runs it is either the minimum or the maximum amplitude.
        /// </summary>
        protected VFValue m_VOD = new VFValue("V_OD", 0.07, UnitType.Voltage);
        protected VFValue m_HsOffset = new VFValue("V_CMTX", 0.2, UnitType.Voltage);
        protected VFValue m_StepSize = new VFValue("Initial Step Size", 0.05, UnitType.UnitInterval);
        /// <summary>
        /// Skew or jitter amplitude of the point under test, in UI. Positive values are tested in
        /// the Hold and Jitter phases and negative values in the Setup phase.
        /// </summary>
        protected VFValue m_Skew = new VFValue("Clock Data Skew", 0, UnitType.UnitInterval);
        /// <summary>
        /// Phase marker compared as a string all through the class. The values used are "Hold",
        /// "Setup" and "Jitter", and some checks also accept "Setup&amp;Hold".
        /// </summary>
        protected VFString m_SkewType = new VFString("Skew Type", "Hold");
        protected VFBoolean m_BinarySearch = new VFBoolean("Binary Search", false);
        protected VFBoolean m_CompactOutput = new VFBoolean("Compact Output", true);
        protected VFValue m_MinStepSize = new VFValue("Min. Step Size", 0.01, UnitType.UnitInterval);
        /// <summary>
        /// Extra offset added to the first skew of each compact static range, which moves the start
        /// of both the positive and the negative sweep away from zero.
        /// </summary>
        protected VFValue m_InitialSkewDeviation = new VFValue("Initial skew deviation", 0.0, UnitType.UnitInterval);
        protected VFEnum<MipiSkewModeE> m_ByJitter = new VFEnum<MipiSkewModeE>("Skew Mode", MipiSkewModeE.Static);
        protected VFValue m_JitterFrequency = new VFValue("SJ Frequency", 988.7e3, UnitType.Frequency);
        /// <summary>
        /// Intrinsic jitter as a time in seconds. Init turns it into UI by multiplying by the HS
        /// frequency, so 20 ps at 1 GHz gives 0.02 UI.
        /// </summary>
        protected VFValue m_IntrinsicJitterPs = new VFValue("Intrinsic Jitter", 20e-12, UnitType.Time);
        protected VFBoolean m_UseDEfaultConnectionDiagram = new VFBoolean("Use Defaul Connection Diagram", false);
        /// <summary>
        /// Upper end of the static skew range in UI. The Setup phase uses its negative as the lower
        /// end.
        /// </summary>
        protected VFValue m_MaxValueTested = new VFValue("Maximum Tested Skew", 0.5, UnitType.UnitInterval);

        /// <summary>
        /// Single-jitter calibration table. For the Clock channel it is read from the Data0 entry,
        /// and only element 0 is used.
        /// </summary>
        protected VFCalTable1dim[] m_JitterCalTable = null;
        /// <summary>
        /// Sentinels: the first tested skew in a compact run replaces them. They are set only here,
        /// not in Init.
        /// </summary>
        protected double m_xMin = 1000;
        protected double m_xMax = -1000;
        /// <summary>
        /// Step currently used by the binary search. It starts equal to m_StepSize and is halved
        /// until it drops below m_MinStepSize.
        /// </summary>
        protected double m_ActualStepSize;
        /// <summary>
        /// Hold result saved in compact AddResults so that the later Setup phase can report the eye
        /// opening as hold minus setup.
        /// </summary>
        protected double m_HoldTime;
        protected double m_IntrinsicJitter;
        protected double m_MeasuredBer;
        protected bool m_VTestPointFail;
        /// <summary>
        /// The four arrays below are indexed by m_VoltageStepNo. Each holds one entry per voltage
        /// point and has m_Steps entries.
        /// </summary>
        protected double[] m_MaxSkewPassed;
        protected double[] m_MinSkewPassed;
        protected double[] m_MaxSkewTested;
        protected double[] m_MinSkewTested;
        protected double m_MinSpec;
        protected double m_MaxSpec;
        /// <summary>
        /// Together with m_AddedExtraStep, this lets the non-compact Jitter search insert one extra
        /// point exactly at the spec maximum and then resume from the skew it had before.
        /// </summary>
        protected double m_OldSkew;
        protected bool m_TooMuchJitter;
        protected bool m_AddedExtraStep;
        protected int m_VoltageStepNo;
        protected string m_ChannelName;

        /// <summary>
        /// An unknown type string falls through to data-jitter mode. Every name except the
        /// Clock-channel skew test gets the channel name appended.
        /// </summary>
        public HsClkDataTimingProcedure(int procedureID, MipiChannelE testedChannel, string type)
            : base(procedureID, testedChannel, type)
        {
            if (type == "D-Clk Skew")
            {
                m_ByJitter.Value = MipiSkewModeE.Static;

                if (testedChannel == MipiChannelE.Clock)
                {
                    Name = "Test 2.3.8 HS RX Clock-to-Data Skew";
                }

                else
                {
                    Name = "Test 2.3.8 HS RX Data-to-Clock Skew";
                    Name = Name + " " + ChannelName;
                }

            }
            // Jitter
            else if (type == "D-Clk Jitter")
            {
                Name = "Test 2.3.8 HS RX Data-to-Clock Jitter";
                m_ByJitter.Value = MipiSkewModeE.ClockJitter;
                Name = Name + " " + ChannelName;
            }
            else
            {
                Name = "Test 2.3.8 HS RX Clock-to-Data Jitter";
                m_ByJitter.Value = MipiSkewModeE.DataJitter;
                Name = Name + " " + ChannelName;
            }

            Description = "This procedure test the sample/hold tolerance of the receiver.";
        }

        /// <summary>
        /// Runs the base creation first and stops if it fails, because ChannelName and Station are
        /// read afterwards. It then selects the calibration table, seeds the intrinsic jitter, and
        /// exposes only the properties that fit the current skew mode.
        /// </summary>
        public override bool OnCreate()
        {

            if (!base.OnCreate())
            {
                return false;
            }

            m_ChannelName = ChannelName;
            Name = Name.Replace(ChannelName, m_ChannelName);
            m_TestMode = MipiTestModeE.HS;
            

            // The jitter modes start with a coarser step of 0.1 UI instead of 0.05.
            if (m_ByJitter.Value != MipiSkewModeE.Static)
            {
                m_StepSize.SetValueAndDefault(0.1);
            }

            // Two voltage points (maximum and minimum amplitude) by default. The non-binary
            // NextState reads indexes 0 and 1 of the per-voltage arrays, so fewer points than two
            // cannot be handled there.
            m_Steps.SetValueAndDefault(2);

            if (ChannelName == "Clock")
            {
                m_JitterCalTable = (VFCalTable1dim[])Station.GetCalibrationTable("Data0", MipiCalibrationTypeE.SJSingle);
            }
            else
            {
                m_JitterCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.SJSingle);
            }

            // The intrinsic jitter is seeded only when a calibration table exists. MIPICB320
            // tables are read by Y only, and other configurations also return a frequency, which
            // is ignored here.
            if (m_JitterCalTable != null && m_JitterCalTable[0] != null)
            {
                double initialFreqHz = 0.0;
                double initialJitterInt = 0.0;

                if (Station.MipiConfiguration == MipiParBERTConfigE.MIPICB320)
                {
                    m_JitterCalTable[0].GetInitialY(0.0, out initialJitterInt);
                }
                else
                {
                    m_JitterCalTable[0].GetInitial(0, out initialFreqHz, out initialJitterInt);
                }
                // The calibration value is scaled by the first HS frequency of the product. The
                // raw value is also stored as the default of the time property, and Init
                // recomputes m_IntrinsicJitter from it.
                m_IntrinsicJitter = initialJitterInt * Product.HsFrequencies.Value[0];
                m_IntrinsicJitterPs.SetValueAndDefault(initialJitterInt);
            }

            // This is checked before the jitter branch below clears m_CompactOutput, so with the
            // default of true the Steps property is editable in every mode.
            if (m_CompactOutput.Value)
            {
                m_Steps.Visibility = VFVisibilityE.Editable;
            }

            Properties.Add(m_HsMinAmplitude);
            Properties.Add(m_HsMaxAmplitude);
            Properties.Add(m_HsOffset);
            Properties.Add(m_StepSize);
            Properties.Add(m_BinarySearch);
            Properties.Add(m_MinStepSize);
            Properties.Add(m_IntrinsicJitterPs);

            if (m_ByJitter.Value != MipiSkewModeE.Static)
            {
                Properties.Add(m_JitterFrequency);
            }

            if (m_ByJitter.Value == MipiSkewModeE.Static)
            {
                Properties.Add(m_MaxValueTested);
            }
            else
            {
                // Jitter modes always run in non-compact form: the voltage sweep with per-voltage
                // results.
                m_CompactOutput.Value = false;
            }

            if (m_ByJitter.Value == MipiSkewModeE.ClockJitter
                && m_ParBertConfiguration == MipiParBERTConfigE.MIPICB320)
            {
                Properties.Add(m_UseDEfaultConnectionDiagram, "Show the same connection diagram as for the other tests." 
                    + "This can lead to problems when running at low HS data rates as the Jitter is applied to the" 
                    + " LP system too. NOT recommended, only for advanced users.");
            }

            // The initial skew deviation is offered only for compact static tests outside
            // compliance mode, because only the compact ranges read it.
            if (m_ByJitter.Value == MipiSkewModeE.Static
                && m_CompactOutput.Value == true
                && !m_ComplianceMode)
            {
                Properties.Add(m_InitialSkewDeviation);
            }

            return true;
        }

        /// <summary>
        /// Lets other code override the user-facing intrinsic jitter, given in seconds. The value
        /// takes effect on the next Init.
        /// </summary>
        internal void SetIntrinsicJitter(double value)
        {
            m_IntrinsicJitterPs.SetValueAndDefault(value);
        }

        /// <summary>
        /// Prepares one run. It names the result table, resolves the spec, resets pass and fail
        /// state, builds the test range, and sets the first skew and amplitude. The spec and
        /// m_MinSpec/m_MaxSpec are assigned before base.Init, and the arrays are created after it
        /// from m_Steps.
        /// </summary>
        protected override bool Init()
        {

            // Compact runs get "Compact " in the table name. The Clock-channel static test uses a
            // fixed name without the channel or the prefix.
            string tempName = "";

            if (m_CompactOutput.Value)
            {
                tempName = "Compact ";
            }

            if (m_ByJitter.Value == MipiSkewModeE.ClockJitter)
            {
                TableName = "Data to Clk Jitter " + tempName;
                TableName = TableName + m_ChannelName;
            }

            else if (m_ByJitter.Value == MipiSkewModeE.DataJitter)
            {
                TableName = "Clk to Data Jitter " + tempName;
                TableName = TableName + m_ChannelName;
            }
            else
            {
                if ( ChannelName == "Clock")
                {
                    TableName = "Clk to Data Skew ";
                }
                else
                {
                    TableName = "Data to Clk Skew " + tempName;
                    TableName = TableName + m_ChannelName;
                }
            }
         
            m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
            m_ComplianceLpPatternFile.Value = "";

            m_VOD.Value = 0.2;
            StopSystems();
            // The product's skew-valid flag is cleared at the start and again in CleanUp, because
            // the clock delay is changed during the run.
            Product.ClockDataSkewValid = false;

            VFSpecification myParameter = null;

            // Above 1 GHz the extended spec entry (the name plus "_Ext") is used. If looking up a
            // spec throws, the catch retries with the plain parameter name, and a failure there is
            // not caught.
            try
            {
                if (Product.DefaultTiming.HsFrequency > 1000 * 1000 * 1000)
                {
                    myParameter = Product.GetSpec(m_ParameterName + "_Ext");
                }

                else
                {
                    myParameter = Product.GetSpec(m_ParameterName);
                }
            }
            catch
            {
                myParameter = Product.GetSpec(m_ParameterName);
            }

            m_Spec = myParameter;
            m_MinSpec = m_Spec.MinAbsolute.Value;
            m_MaxSpec = m_Spec.MaxAbsolute.Value;
            m_TooMuchJitter = false;
            if (!base.Init())
            {
                return false;
            }

            m_Skew.Value = 0;
            m_TestMaxLimit = true;
            m_TestPassed = true;
            m_ComplianceMode = Product.ComplianceMode;
            // Every run gets fresh per-voltage arrays of m_Steps entries, so results from an
            // earlier run do not carry over.
            m_MinSkewPassed = new double[m_Steps.Value];
            m_MaxSkewPassed = new double[m_Steps.Value];
            m_MinSkewTested = new double[m_Steps.Value];
            m_MaxSkewTested = new double[m_Steps.Value];

            if (m_CompactOutput.Value)
            {
                m_MinPassed = m_Skew.Value;
                m_MaxPassed = m_Skew.Value;
            }
            else
            {
               // Passed values start at the current skew (0). Tested values start at the
               // 1000/-1000 sentinels, so the first measurement at each voltage replaces them.
               for (int counter = 0; counter < m_Steps.Value; counter++)
               {
                   m_MinSkewPassed[counter] = m_Skew.Value;
                   m_MaxSkewPassed[counter] = m_Skew.Value;
                   m_MinSkewTested[counter] = 1000;
                   m_MaxSkewTested[counter] = -1000;
               }

               // The non-compact voltage sweep runs from maximum down to minimum amplitude, so
               // index 0 is always the larger amplitude.
               m_TestRange.Start = m_HsMaxAmplitude.Value;
               m_TestRange.End = m_HsMinAmplitude.Value;
               m_TestRange.NumberOfSteps = m_Steps.Value;
            }

            if (m_ByJitter.Value == MipiSkewModeE.Static)
               {
                   if (m_CompactOutput.Value)
                   {
                       // Compact static Hold range: from step plus deviation up to
                       // m_MaxValueTested. With the defaults this is 0.05 to 0.5 UI.
                       m_TestRange.Start = m_StepSize.Value + m_InitialSkewDeviation.Value;
                       m_TestRange.End = m_MaxValueTested.Value;

                       
                       // Compact mode uses the full intrinsic jitter in UI, while non-compact
                       // static mode uses half of it. At 20 ps and 1 GHz that gives 0.02 UI or
                       // 0.01 UI.
                       m_IntrinsicJitter = m_IntrinsicJitterPs.Value * Product.DefaultTiming.HsFrequency;
                   }
                   else
                   {
                       m_IntrinsicJitter = m_IntrinsicJitterPs.Value * Product.DefaultTiming.HsFrequency / 2;
                   }  
               }
               else
               {
                   if (m_CompactOutput.Value)
                   {
                       // Compact jitter mode starts at the calibrated initial jitter and counts it
                       // fully as intrinsic, without scaling by frequency.
                       if (ChannelName == "Clock")
                       {
                           m_JitterCalTable = (VFCalTable1dim[])Station.GetCalibrationTable("Data0", MipiCalibrationTypeE.SJSingle);
                       }
                       else
                       {
                           m_JitterCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.SJSingle);
                       }
                       double initialJitterInt;
                       
                       m_JitterCalTable[0].GetInitialY(0.0, out initialJitterInt);
                       m_TestRange.Start = initialJitterInt;
                       m_TestRange.End = 1.0;
                       m_IntrinsicJitter = initialJitterInt;
                   }
                   else
                   {
                       m_IntrinsicJitter = m_IntrinsicJitterPs.Value * Product.DefaultTiming.HsFrequency;
                   }
               }

            m_ActualStepSize = m_StepSize.Value;
            if (m_CompactOutput.Value)
            {
                // Number of points needed to cover the compact range with the configured step,
                // rounded up and counting both ends. A span of 0.25 with a step of 0.125 gives
                // ceil(2) + 1 = 3 points.
                m_TestRange.NumberOfSteps = (int)Math.Ceiling((m_TestRange.End - m_TestRange.Start) / m_StepSize.Value) + 1;
            }
            double startValue;
            m_TestRange.GetFirst(out startValue);
            // Compact runs sweep skew at the minimum amplitude first. Non-compact runs hold skew
            // at one step and take their first value from the voltage range, which is the maximum
            // amplitude.
            if (m_CompactOutput.Value)
            {
                m_Skew.Value = startValue;
                m_VOD.Value = m_HsMinAmplitude.Value;
            }
            else
            { 
                m_Skew.Value = m_StepSize.Value;
                m_VOD.Value = startValue;
                m_VoltageStepNo = 0;
            }

            if (m_ByJitter.Value == MipiSkewModeE.Static)
            {
                m_SkewType.Value = "Hold";
            }
            else
            {
                m_SkewType.Value = "Jitter";
            }

            StepMessage = "Testing " + m_Skew.ToFormattedNumberString()+ " @ " + m_VOD;
            
            
            return true;
        }

        /// <summary>
        /// Puts the instrument into single-lane HS operation at the current levels, then aligns
        /// clock and data. If the alignment fails, the run is aborted instead of measuring with an
        /// unknown delay.
        /// </summary>
        protected override void SetupSystem()
        {
            StopSystems();
            ReconfigureToSingleLane();
            InitMipiPatternGenerator();

            SetLevels();

            if (AlignClockData() == false)
            {
                Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
                FireAbortRequest();
            }
        }

        #region Result Display Methods - Common

        /// <summary>
        /// The table columns must match the names that the AddResults overloads write. Compact
        /// tables have Max columns, an optional Set Value and T_hold/T_setup column, and a Comment.
        /// Non-compact tables have a Skew or Jitter column, Set Value, and both Max and Min groups.
        /// </summary>
        protected override bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the common mode interference tolerance";
            m_GraphTable.AddFurtherColumn("Skew Type", 8, true);
            m_GraphTable.AddFurtherColumn("V_OD", UnitType.Voltage, -3, 0, 8, true);

            if (!m_CompactOutput.Value)
            {
                if (m_ByJitter.Value == MipiSkewModeE.Static)
                {
                    m_GraphTable.AddFurtherColumn("Skew", UnitType.UnitInterval, -3, 0, 8, true);
                }
                else
                {
                    m_GraphTable.AddFurtherColumn("Jitter", UnitType.UnitInterval, -3, 0, 8, true);
                }

                m_GraphTable.AddFurtherColumn("Set Value", UnitType.UnitInterval, 0, 3, 8, true);
            }
                m_GraphTable.AddFurtherColumn("Max Passed", UnitType.UnitInterval, 0, 3, 8, true);
                m_GraphTable.AddFurtherColumn("Max Tested", UnitType.UnitInterval, 0, 3, 8, true);

                if (m_CompactOutput.Value && m_ByJitter.Value != MipiSkewModeE.Static)
                {
                    m_GraphTable.AddFurtherColumn("Set Value", UnitType.UnitInterval, 0, 3, 8, true);
                }

                m_GraphTable.AddFurtherColumn("Max Spec", UnitType.UnitInterval, 0, 3, 8, true);

            if (m_CompactOutput.Value)
            {
                if (m_ByJitter.Value == MipiSkewModeE.Static)
                {
                    m_GraphTable.AddFurtherColumn("Resulting minimum T_hold / T_setup", UnitType.UnitInterval, 0, 3, 10, true);
                }

                m_GraphTable.AddFurtherColumn("Comment", 20, true);
                
            }
            else
            {
                m_GraphTable.AddFurtherColumn("Min Passed", UnitType.UnitInterval, 0, 3, 8, true);
                m_GraphTable.AddFurtherColumn("Min Tested", UnitType.UnitInterval, 0, 3, 8, true);
                m_GraphTable.AddFurtherColumn("Min Spec", UnitType.UnitInterval, 0, 3, 8, true);
            }

            // A single pass/fail verdict covers all Y columns of a row, and it is set through
            // AddResult after each row.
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

        /// <summary>
        /// Measures one point and decides what follows. Compact runs summarize each phase with one
        /// row and keep m_MinPassed/m_MaxPassed. Non-compact runs write a row per point and keep
        /// per-voltage extremes.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            // Set to Failed before measuring, so that an aborted or unfinished run reports
            // failure. Only NextState sets Passed.
            Result.Value = ProcedureResultType.Failed;

            if (Abort)
            {
                return true;
            }

            double returnValue;

            // The delay is reprogrammed only when the skew differs from the highest passed value
            // at voltage index 0. If SetJitterSkew reports failure, the point gets a BER of 1000,
            // which is then compared with the BER limit like any measured value.
            if (m_MaxSkewPassed[0] != m_Skew.Value && SetJitterSkew() == false)
            {
                returnValue = 1000;
                Log(VFLogSeverityTypeE.Critical, "Too much jitter, ValiFrame can't align clock and data signals");
            }
            else
            {
                if (Abort)
                {
                    return false;
                }
               

                // The delays set by SetJitterSkew take effect only through ApplyDelays. If
                // applying fails, the step stops without recording a result.
                if (!m_DPhyEditor.ApplyDelays())
                {
                    Log(VFLogSeverityTypeE.Critical, "Measurement values cannot be applied");
                    return false;
                }

                returnValue = TestBer((double)m_BerLimit.Value, m_Skew.Value.ToString("0.###") + " UI @ " + m_VOD.ToString());
            }

            if (m_CompactOutput.Value)
            {

                // A return value of exactly 2.0 from TestBer is replaced before the limit check:
                // by 0.5 when the skew is outside the fixed window, and by 0.0 (a pass) otherwise.
                if (returnValue == 2.0)
                {
                    if (m_Skew.Value > 0.435 || m_Skew.Value < -0.386)
                    {
                        returnValue = 0.5;
                    }

                    else
                    {
                        returnValue = 0.0;
                    }
                }

                if (m_Skew.Value < m_xMin)
                {
                    m_xMin = m_Skew.Value;
                }
                if (m_Skew.Value > m_xMax)
                {
                    m_xMax = m_Skew.Value;
                }

                // On a pass the Hold and Jitter phases raise the maximum passed skew, and any
                // other phase lowers the minimum passed skew. Both pass and fail then ask
                // NextStep(bool) whether to continue; when it declines, the phase is summarized
                // and NextState picks the next phase.
                if (returnValue <= m_BerLimit.Value)
                {
                    if (m_SkewType.Value == "Jitter")
                    {
                        if (m_Skew.Value > m_MaxPassed )
                        {
                            m_MaxPassed = m_Skew.Value;
                        }
                    }
                    else if (m_SkewType.Value == "Hold")
                    {
                        if (m_Skew.Value > m_MaxPassed)
                        {
                            m_MaxPassed = m_Skew.Value;
                        }
                    }


                    else if (m_Skew.Value < m_MinPassed)
                    {
                        m_MinPassed = m_Skew.Value;
                    }

                    if (NextStep(true))
                    {
                        FireNextStepRequest();
                    }
                    else
                    {
                        AddResults();
                        NextState();
                    }
                }
                else
                {
                    if (NextStep(false))
                    {
                        FireNextStepRequest();
                    }
                    else
                    {
                        AddResults();
                        NextState();
                    }
                }

                return true;
            }


            // Non-compact variant of the 2.0 replacement. Here the window also depends on the
            // current amplitude, through skew minus V_OD and skew plus V_OD.
            if (returnValue == 2.0)
            {
                if (m_Skew.Value - m_VOD.Value > 0.639 || m_Skew.Value + m_VOD.Value < -0.426)
                {
                    returnValue = 0.5;
                }

                else
                {
                    returnValue = 0.0;
                }
            }

            if (m_Skew.Value < m_MinSkewTested[m_VoltageStepNo])
            {
                m_MinSkewTested[m_VoltageStepNo] = m_Skew.Value;
            }
            if (m_Skew.Value > m_MaxSkewTested[m_VoltageStepNo])
            {
                m_MaxSkewTested[m_VoltageStepNo] = m_Skew.Value;
            }

            // Pass updates the extremes for the current voltage index. A failure sets
            // m_VTestPointFail, which NextState's binary search reads to decide the direction.
            if (returnValue <= m_BerLimit.Value)
            {
                if (m_SkewType.Value == "Jitter")
                {
                    if (m_Skew.Value > m_MaxSkewPassed[m_VoltageStepNo])
                    {
                        m_MaxSkewPassed[m_VoltageStepNo] = m_Skew.Value;
                    }
                }
                else if (m_SkewType.Value == "Hold")
                {
                    if (m_Skew.Value > m_MaxSkewPassed[m_VoltageStepNo])
                    {
                        m_MaxSkewPassed[m_VoltageStepNo] = m_Skew.Value;
                    }
                }

                else if (m_Skew.Value < m_MinSkewPassed[m_VoltageStepNo])
                {
                    m_MinSkewPassed[m_VoltageStepNo] = m_Skew.Value;
                }
            }
            else
            {
                m_VTestPointFail = true;
            }

            AddResults(returnValue);

            // All voltages are tried at one skew before NextState moves the skew.
            if (NextStep())
            {
                FireNextStepRequest();
            }
            else
            {
                NextState();
            }

            return true;
        }


        /// <summary>
        /// Moves to the next voltage point at the same skew. It calls itself to skip voltages whose
        /// recorded extreme already covers the current skew, because they need no retest. When the
        /// range is used up it resets the index to 0 and returns false.
        /// </summary>
        private bool NextStep()
        {
            double nextValue;

            if (m_TestRange.GetNext(out nextValue))
            {
                m_VoltageStepNo++;
                m_VOD.Value = nextValue;

                // Setup skews are negative, so a minimum passed below the current skew means this
                // voltage has already passed a larger setup offset.
                if (m_SkewType.Value == "Setup" && m_MinSkewPassed[m_VoltageStepNo] < m_Skew.Value)
                {
                    return NextStep();
                }

                if (m_SkewType.Value == "Jitter" || m_SkewType.Value == "Hold")
                {
                    if (m_MaxSkewPassed[m_VoltageStepNo] > m_Skew.Value)
                    {
                        return NextStep();
                    }
                }

                StepMessage = "Testing " + m_Skew.ToFormattedNumberString() + " @ " + m_VOD;
                SetLevels();
                
                return true;
            }
            else
            {
                m_VoltageStepNo = 0;
                return false;
            }
        }

        /// <summary>
        /// Writes one non-compact row. Set Value is the skew minus the intrinsic jitter for Hold
        /// and Jitter, and the skew plus it for Setup, which is the same adjustment that
        /// SetJitterSkew programs.
        /// </summary>
        private void AddResults(double ber)
        {
            AddEntry(m_TableName, "Skew Type", m_SkewType.Value);
            AddEntry(m_TableName, "V_OD", m_VOD);

            if (m_ByJitter.Value == MipiSkewModeE.Static)
            {
                if (m_SkewType.Value == "Hold")
                {
                    AddEntry(m_TableName, "Skew", m_Skew.Value);
                    AddEntry(m_TableName, "Set Value", m_Skew.Value - m_IntrinsicJitter);
                   
                }
                else
                {
                    AddEntry(m_TableName, "Skew", m_Skew.Value);
                    AddEntry(m_TableName, "Set Value", m_Skew.Value + m_IntrinsicJitter);
                }
            }
            else
            {
                AddEntry(m_TableName, "Jitter", m_Skew.Value);
                AddEntry(m_TableName, "Set Value", m_Skew.Value - m_IntrinsicJitter);
            }

            if (m_SkewType.Value == "Hold" || m_SkewType.Value == "Jitter")
            {
                AddEntry(m_TableName, "Max Passed", m_MaxSkewPassed[m_VoltageStepNo]);
                AddEntry(m_TableName, "Max Tested", m_MaxSkewTested[m_VoltageStepNo]);
                AddEntry(m_TableName, "Max Spec", m_MaxSpec);
                AddEntry(m_TableName, "Min Passed", VFNumber.NotApplicable);
                AddEntry(m_TableName, "Min Tested", VFNumber.NotApplicable);
                AddEntry(m_TableName, "Min Spec", VFNumber.NotApplicable);
            }
            else
            {
                AddEntry(m_TableName, "Max Passed", VFNumber.NotApplicable);
                AddEntry(m_TableName, "Max Tested", VFNumber.NotApplicable);
                AddEntry(m_TableName, "Max Spec", VFNumber.NotApplicable);
                AddEntry(m_TableName, "Min Tested", m_MinSkewTested[m_VoltageStepNo]);
                AddEntry(m_TableName, "Min Spec", m_MinSpec);
                AddEntry(m_TableName, "Min Passed", m_MinSkewPassed[m_VoltageStepNo]);
            }

            // A failing point fails the whole test only while it is still inside the spec. With a
            // max spec of 0.3 UI, a failure at 0.35 keeps the test passing and a failure at 0.3
            // fails it. Rounding to three decimals stops float noise such as 0.30000000000000004
            // from deciding the result.
            if (ber <= m_BerLimit.Value)
            {
                AddResult(m_TableName, true);
            }
            else
            {
                AddResult(m_TableName, false);

                if (m_SkewType.Value == "Setup")
                {
                    if (Math.Round(m_Skew.Value, 3) > m_MinSpec)
                    {
                        m_TestPassed = false;
                    }
                }
                else
                {
                    if (Math.Round(m_Skew.Value, 3) <= m_MaxSpec)
                    {
                        m_TestPassed = false;
                    }
                }
            }
        }

        /// <summary>
        /// Decides the next compact skew. Without binary search the first failure ends the phase.
        /// With it, a failure starts halving the step, and each later call halves it again until it
        /// is below m_MinStepSize.
        /// </summary>
        private bool NextStep(bool previousTestResult)
        {
            if (!m_BinarySearch.Value && !previousTestResult)
            {
                return false;
            }

            if ((m_BinarySearch.Value && !previousTestResult) || m_ActualStepSize != m_StepSize.Value)
            {
                m_ActualStepSize = m_ActualStepSize / 2.0;

                if (m_ActualStepSize < m_MinStepSize.Value)
                {
                    return false;
                }
            }

            // Once halving has begun, the skew moves by the current step instead of following the
            // range. Hold moves outward after a pass and Setup after a failure. Example: step
            // 0.05, fail at 0.25 gives 0.225; a pass there gives 0.2375; the next halving to
            // 0.00625 drops below 0.01 and stops.
            if (m_BinarySearch.Value && m_StepSize.Value != m_ActualStepSize)
            {
                if ((previousTestResult && (m_SkewType.Value == "Hold" || m_SkewType.Value == "Setup&Hold"))
                    || (!previousTestResult && m_SkewType.Value == "Setup"))
                {
                    m_Skew.Value += m_ActualStepSize;
                }
                else
                {
                    m_Skew.Value -= m_ActualStepSize;
                }

                StepMessage = "Testing " + m_Skew.ToFormattedNumberString() + " @ " + m_VOD;
                return true;
            }

            double nextValue;
            // While the step has not been halved, the next range value is used. The search ends
            // once the range runs out.
            if (m_TestRange.GetNext(out nextValue))
            {
                m_Skew.Value = nextValue;

                if (m_Skew.Value == 0.45)
                {
                    m_Skew.Value = 0.45;
                }
                StepMessage = "Testing " + m_Skew.ToFormattedNumberString() + " @ " + m_VOD;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the compact summary row of the phase that just ended. Hold and Setup&amp;Hold
        /// report the maximum side and store it in m_HoldTime. Every other phase type reports the
        /// minimum side in the same Max columns.
        /// </summary>
        private void AddResults()
        {
            if (m_SkewType.Value == "Hold" || m_SkewType.Value == "Setup&Hold")
            {
                AddEntry(m_TableName, "Skew Type", m_SkewType.Value);
                AddEntry(m_TableName, "V_OD", m_VOD);
                AddEntry(m_TableName, "Max Passed", m_MaxPassed);
                AddEntry(m_TableName, "Max Tested", m_xMax);

                m_HoldTime = m_MaxPassed;

                if (m_ByJitter.Value != MipiSkewModeE.Static)
                {
                    double initialJitterInt;
                    m_JitterCalTable[0].GetInitialY(0.0, out initialJitterInt);
                    AddEntry(m_TableName, "Set Value", m_MaxPassed - initialJitterInt);
                }

                AddEntry(m_TableName, "Max Spec", m_MaxSpec);

                if (m_ByJitter.Value == MipiSkewModeE.Static)
                {
                    AddEntry(m_TableName, "Comment", "An user given intrinsic jitter of " + m_IntrinsicJitterPs.ToFormattedNumberString() + 
                        " is taken into account.");
                }
                else
                {
                    AddEntry(m_TableName, "Comment", "");
                }

                if (m_ByJitter.Value == MipiSkewModeE.Static && m_CompactOutput.Value && m_SkewType.Value == "Hold")
                {
                    // The remaining margin is half a UI minus the passed offset: a maximum passed
                    // of 0.3 UI leaves 0.2 UI.
                    AddEntry(m_TableName, "Resulting minimum T_hold / T_setup", 0.5 - Math.Abs(m_MaxPassed));
                }

                // Hold fails when the passed skew stays below the required maximum. The matching
                // check on the other branch fails when the passed setup skew stays above the
                // required minimum.
                if (m_MaxPassed < m_MaxSpec)
                {
                    AddResult(m_TableName, false);
                    m_TestPassed = false;
                }
                else
                {
                    AddResult(m_TableName, true);
                }
            }
            else
            {
                AddEntry(m_TableName, "Skew Type", m_SkewType.Value);
                AddEntry(m_TableName, "V_OD", m_VOD);
                AddEntry(m_TableName, "Max Passed", m_MinPassed);
                AddEntry(m_TableName, "Max Tested", m_xMin);
                AddEntry(m_TableName,"Max Spec", m_MinSpec);

                if (m_ByJitter.Value == MipiSkewModeE.Static)
                {
                    AddEntry(m_TableName, "Comment", "An user given intrinsic jitter of " + 
                        m_IntrinsicJitterPs.ToFormattedNumberString() +
                        " is taken into account.");
                }
                else
                {
                    AddEntry(m_TableName, "Comment", "");
                }

                if (m_ByJitter.Value == MipiSkewModeE.Static && m_CompactOutput.Value)
                {
                    AddEntry(m_TableName, "Resulting minimum T_hold / T_setup", 0.5 - Math.Abs(m_MinPassed));
                }

                if (m_MinPassed > m_MinSpec)
                {
                    AddResult(m_TableName, false);
                    m_TestPassed = false;
                }
                else
                {
                    AddResult(m_TableName, true);
                }

                // After Setup, an extra Eye Opening row compares hold minus setup with the spec
                // span. Hold 0.3 and setup -0.25 give 0.55 UI. This row sets only its own verdict
                // and leaves m_TestPassed unchanged.
                if (m_SkewType.Value == "Setup")
                {
                    AddEntry(m_TableName, "Skew Type", "Eye Opening");
                    AddEntry(m_TableName, "V_OD", m_VOD);
                    AddEntry(m_TableName, "Max Passed", (m_HoldTime - m_MinPassed));
                    AddEntry(m_TableName, "Max Tested", m_xMax);
                    AddEntry(m_TableName, "Max Spec", m_Spec.MaxAbsolute.Value - m_MinSpec);
                    AddEntry(m_TableName, "Comment", "");

                    if (m_ByJitter.Value == MipiSkewModeE.Static && m_CompactOutput.Value)
                    {
                        AddEntry(m_TableName, "Resulting minimum T_hold / T_setup", VFNumber.NotApplicable);
                    }

                    if (m_Spec.MaxAbsolute.Value - m_MinSpec > m_HoldTime - m_MinPassed)
                    {
                        AddResult(m_TableName, false);
                    }
                    else
                    {
                        AddResult(m_TableName, true);
                    }

                }
            }
        }

        /// <summary>
        /// Picks the next phase once a sweep ends, or ends the test by setting Result. Every path
        /// that continues resets the skew or voltage range and fires the next step request. The
        /// early returns leave the sequence without a further step.
        /// </summary>
        private void NextState()
        {

            // Compact static order: Hold and Setup at minimum amplitude, then Hold and Setup at
            // maximum amplitude. Jitter runs once per amplitude. The test ends after a Setup or
            // Jitter phase at maximum amplitude.
            if (m_CompactOutput.Value)
            {
                m_ActualStepSize = m_StepSize.Value;

                if (m_VOD.Value == m_HsMaxAmplitude.Value)
                {
                    if (m_SkewType.Value == "Setup" || m_SkewType.Value == "Jitter")
                    {
                        if (m_TestPassed)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }

                        else
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        return;
                    }
                }

                if (m_SkewType.Value == "Hold")
                {
                    m_SkewType.Value = "Setup";
                    m_MinPassed = 0.0;
                    // The Setup range mirrors the Hold range into negative skew, from -(step +
                    // deviation) down to -m_MaxValueTested.
                    m_TestRange.Start = -m_StepSize.Value - m_InitialSkewDeviation.Value;
                    m_TestRange.End = -m_MaxValueTested.Value;
                }
                else
                {
                    if (m_ByJitter.Value == MipiSkewModeE.Static)
                    {
                        m_SkewType.Value = "Hold";

                    }

                    // Moving to maximum amplitude needs SetLevels followed by Apply, because no
                    // Step has reprogrammed the levels at this point.
                    m_VOD.Value = m_HsMaxAmplitude.Value;
                    SetLevels();
                    Apply();
                    m_MaxPassed = 0.0;

                    if (m_ByJitter.Value == MipiSkewModeE.Static)
                    {
                        m_TestRange.Start = m_StepSize.Value + m_InitialSkewDeviation.Value;
                        m_TestRange.End = m_MaxValueTested.Value;
                    }
                    else
                    {
                        double initialJitterInt;
                        m_JitterCalTable[0].GetInitialY(0.0, out initialJitterInt);
                        m_TestRange.Start = initialJitterInt;
                        m_TestRange.End = 1.0;
                    }
                }

                double startValue;
                m_TestRange.GetFirst(out startValue);
                m_Skew.Value = startValue;
                StepMessage = "Testing " + m_Skew.ToFormattedNumberString() + " @ " + m_VOD;
                FireNextStepRequest();

                return;
            }

            // Non-compact binary search. The step is halved once it has already shrunk or a
            // voltage point failed. When it drops below the minimum, Hold restarts as Setup from
            // skew 0 with the full step, and any other phase sets the final verdict.
            if (m_BinarySearch.Value)
            {
                if (m_ActualStepSize < m_StepSize.Value || m_VTestPointFail)
                {
                    m_ActualStepSize = m_ActualStepSize / 2.0;
                }

                if (m_ActualStepSize < m_MinStepSize.Value)
                {
                    if (m_SkewType.Value == "Hold")
                    {
                        m_SkewType.Value = "Setup";
                        m_MinSkewPassed[m_VoltageStepNo] = 0.0;
                        m_Skew.Value = 0;

                        m_ActualStepSize = m_StepSize.Value;
                        m_VTestPointFail = false;
                    }
                    else
                    {
                        if (m_TestPassed)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }

                        else if (m_TooMuchJitter && m_MaxSkewPassed[m_VoltageStepNo] < m_MaxSpec)
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        else if (m_TooMuchJitter && m_MaxSkewPassed[m_VoltageStepNo] >= m_MaxSpec)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }

                        else
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        return;
                    }
                }

                // Hold and Jitter move the skew down after a failure and up after a pass. The
                // search stops once it has gone past 1.0 UI by more than the current step. Setup
                // mirrors this toward -1.0.
                if (m_SkewType.Value == "Hold" || m_SkewType.Value == "Jitter")
                {
                    if (m_VTestPointFail)
                    {
                        m_Skew.Value = m_Skew.Value - m_ActualStepSize;
                    }
                    else
                    {
                        m_Skew.Value = m_Skew.Value + m_ActualStepSize;
                    }
                    if (m_Skew.Value - m_ActualStepSize > 1.0)
                    {
                        if (m_TestPassed)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }

                        else if (m_TooMuchJitter && m_MaxSkewPassed[m_VoltageStepNo] < m_MaxSpec)
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        else if (m_TooMuchJitter && m_MaxSkewPassed[m_VoltageStepNo] >= m_MaxSpec)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }

                        else
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        return;
                    }
                }
                else
                {
                    if (m_VTestPointFail)
                    {
                        m_Skew.Value = m_Skew.Value + m_ActualStepSize;
                    }
                    else
                    {
                        m_Skew.Value = m_Skew.Value - m_ActualStepSize;
                    }
                    if (m_Skew.Value + m_ActualStepSize < -1.0)
                    {
                        if (m_TestPassed)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }

                        else
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        return;
                    }
                }
            }
            else
            {
                // Linear non-compact search. Each branch reads the per-voltage results of indexes
                // 0 and 1 to decide whether either voltage has stopped passing at the current
                // skew.
                if (m_SkewType.Value == "Setup")
                {
                    // m_MinSkewPassed[0] or ([1] if m_HsMinAmplitude.Value != m_HsMaxAmplitude.Value
                    if (Math.Round(m_MinSkewPassed[0] - 0.001, 3) > m_Skew.Value
                        || (m_HsMinAmplitude.Value != m_HsMaxAmplitude.Value
                        && Math.Round(m_MinSkewPassed[1] - 0.001, 3) > m_Skew.Value))
                    {
                        if (m_TestPassed)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }

                        else
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        return;
                    }
                    // The skew keeps stepping down while both voltages have passed above the lower
                    // limit. Once the skew sits at the limit (within 0.001) the test ends, and a
                    // step past it is clamped to the limit.
                    double maxValueTested = -m_MaxValueTested.Value;
                    if (Math.Round(m_MinSkewPassed[0] - 0.001, 3) > maxValueTested
                        && Math.Round(m_MinSkewPassed[1] - 0.001, 3) > maxValueTested)
                    {
                        m_Skew.Value = m_Skew.Value - m_ActualStepSize;
                    }
                    else if (Math.Abs(m_Skew.Value - (maxValueTested)) < 0.001)
                    {
                        if (m_TestPassed)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }

                        else
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        return;
                    }

                    if (m_Skew.Value < (maxValueTested))
                    {
                        m_Skew.Value = maxValueTested;
                    }
            }
                else if (m_SkewType.Value == "Jitter")
                {
                    // A voltage whose maximum passed is below the current skew has failed here, so
                    // the jitter search ends and the verdict comes from m_TestPassed and the spec
                    // comparison.
                    if (m_MaxSkewPassed[0] < m_Skew.Value
                        || (m_HsMinAmplitude.Value != m_HsMaxAmplitude.Value
                        && m_MaxSkewPassed[1] < m_Skew.Value))
                    {
                        if (m_TestPassed)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }


                        else if (m_TooMuchJitter
                            && (m_MaxSkewPassed[0] < m_MaxSpec
                            || (m_HsMinAmplitude.Value != m_HsMaxAmplitude.Value
                            && m_MaxSkewPassed[1] < m_MaxSpec)))
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        else if (m_TooMuchJitter && m_MaxSkewPassed[0] >= m_MaxSpec
                            && m_MaxSkewPassed[1] >= m_MaxSpec)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }

                        else
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        return;
                    }
                    var MaxJitter = 1.0;

                    if (m_Skew.Value < MaxJitter)
                    {

                        // If the next step would jump over the spec maximum, one point is inserted
                        // exactly at it. Spec 0.4, skew 0.35 and step 0.1 test 0.4 next and then
                        // resume at 0.45 from m_OldSkew.
                        if (!m_AddedExtraStep)
                        {
                            if (m_Skew.Value < m_Spec.MaxAbsolute.Value 
                                && m_Skew.Value + m_ActualStepSize > m_Spec.MaxAbsolute.Value)
                            {
                                m_AddedExtraStep = true;
                                m_OldSkew = m_Skew.Value;
                                m_Skew.Value = m_Spec.MaxAbsolute.Value;
                            }

                            else
                            {
                                m_Skew.Value = m_Skew.Value + m_ActualStepSize;
                            }
                        }

                        else
                        {
                            m_AddedExtraStep = false;
                            m_Skew.Value = m_OldSkew + m_ActualStepSize;
                        }
                    }
                    else if (Math.Abs(m_Skew.Value - (MaxJitter)) < 0.001)
                    {
                        if (m_TestPassed)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }

                        else if (m_TooMuchJitter
                            && (m_MaxSkewPassed[0] < m_MaxSpec ||
                            (m_HsMinAmplitude.Value != m_HsMaxAmplitude.Value
                            && m_MaxSkewPassed[1] < m_MaxSpec)))
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        else if (m_TooMuchJitter && m_MaxSkewPassed[0] >= m_MaxSpec 
                            && m_MaxSkewPassed[1] >= m_MaxSpec)
                        {
                            Result.Value = ProcedureResultType.Passed;
                        }

                        else
                        {
                            Result.Value = ProcedureResultType.Failed;
                        }

                        return;
                    }
                    else if (m_Skew.Value > MaxJitter)
                    {
                        m_Skew.Value = MaxJitter;
                    }
                }
                else if (m_SkewType.Value == "Hold")
                {
                    // If either voltage failed at the current skew, the Hold search switches to
                    // Setup, starting one step below zero with the minimum results cleared.
                    if (Math.Round(m_MaxSkewPassed[0] + 0.001, 3) < m_Skew.Value
                        || (m_HsMinAmplitude.Value != m_HsMaxAmplitude.Value
                        && Math.Round(m_MaxSkewPassed[1] + 0.001, 3) < m_Skew.Value))
                    {
                        m_SkewType.Value = "Setup";
                        m_MinSkewPassed[0] = 0.0;
                        m_MinSkewPassed[1] = 0.0;
                        m_Skew.Value = -m_StepSize.Value;
                    }
                    double maxValueTested = m_MaxValueTested.Value;
                    // The checks below run after the switch above as well. Stepping continues
                    // while both voltages passed below m_MaxValueTested, reaching the limit
                    // switches to Setup, and an overshoot is clamped.
                    if (Math.Round(m_MaxSkewPassed[0] + 0.001, 3) < maxValueTested
                        && Math.Round(m_MaxSkewPassed[1] + 0.001, 3) < maxValueTested)
                    {
                        m_Skew.Value = m_Skew.Value + m_ActualStepSize;
                    }
                    else if (Math.Abs(m_Skew.Value - (maxValueTested)) < 0.001)
                    {
                        m_SkewType.Value = "Setup";
                        m_MinSkewPassed[0] = 0.0;
                        m_MinSkewPassed[1] = 0.0;
                        m_Skew.Value = -m_StepSize.Value;
                    }
                    if (m_Skew.Value > (maxValueTested))
                    {
                        m_Skew.Value = maxValueTested;
                    }
                }
            }
            // Each new skew starts again at the first voltage, so all amplitudes are retested at
            // the new offset.
            double startValue1;
            m_TestRange.GetFirst(out startValue1);
            m_VoltageStepNo = 0;
            m_VOD.Value = startValue1;
            StepMessage = "Testing " + m_Skew.ToFormattedNumberString()+ " @ " + m_VOD;
            SetLevels();
            FireNextStepRequest();
        }

        /// <summary>
        /// Starts from the default levels and sets the differential amplitude of both line sides to
        /// m_VOD. The result is applied to all lanes at once.
        /// </summary>
        protected override void SetLevels()
        {
            
                MipiLevels mipiLevels;
                mipiLevels = m_DefaultLevels;
                mipiLevels.V_ODp = m_VOD.Value;
                mipiLevels.V_ODn = m_VOD.Value;
                m_DPhyEditor.SetLevels("All", mipiLevels, true);
        }

        /// <summary>
        /// Turns the current skew into a clock delay around the 0.5 UI centre. Setup adds the
        /// intrinsic jitter and the other phases subtract it. Example: Hold skew 0.2 with 0.02
        /// intrinsic on a data channel gives 0.5 - 0.18 = 0.32 UI. The sign flips for the Clock
        /// channel or a single-lane product.
        /// </summary>
        protected bool SetJitterSkew()
        {

            var jitter = 0.0;
         
            if (m_CompactOutput.Value)
            {
                jitter = m_Skew.Value;

                if (m_SkewType.Value == "Setup")
                {
                    jitter = jitter + m_IntrinsicJitter;
                }
                else
                {
                    jitter = jitter - m_IntrinsicJitter;
                }

                if (ChannelName == "Clock" || Product.SingleLaneConfiguration)
                {
                    m_DPhyEditor.SetDelayUI("Clock", 0.5 + jitter);
                }
                else
                {
                    m_DPhyEditor.SetDelayUI("Clock", 0.5 - jitter);
                }

                return true;
            }

            // Non-compact calls first clear the voltage-point failure flag, so it covers only
            // points tested after the most recent delay change.
            m_VTestPointFail = false;
            jitter = m_Skew.Value;
            if (m_SkewType.Value == "Setup")
            {
                jitter = jitter + m_IntrinsicJitter;
            }
            else
            {
                jitter = jitter - m_IntrinsicJitter;
            }

            if (ChannelName == "Clock" || Product.SingleLaneConfiguration)
            {
                m_DPhyEditor.SetDelayUI("Clock", 0.5 + jitter);
            }
            else
            {
                m_DPhyEditor.SetDelayUI("Clock", 0.5 - jitter);
            }

            return true;
        }

        /// <summary>
        /// Runs the base cleanup first. It then returns the clock delay to the 0.5 UI centre and
        /// marks the product's skew as not valid, and passes on the base result.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {

            var returnValue = base.CleanUp(sequenceComplete);

            m_DPhyEditor.SetDelayUI("Clock", 0.5);
            Product.ClockDataSkewValid = false;

            return returnValue;
        }
    }
}
