/*
 * Runs a sweep of one MIPI D-PHY timing parameter on a data or clock lane. Each value in the range
 * is written into a timing set, applied through the D-PHY editor and checked with a bit-error
 * test. OnCreate derives default timings, spec limits and the sweep range from the product's
 * specifications. Init loads the editable properties into m_Timings and resets the range and the
 * pass bounds, and Step then runs once per value, tracking the lowest and highest values that
 * passed or failed. When the range runs out, AddResults writes those bounds and the spec limits to
 * a graph table and judges them, and NextState turns that verdict into the procedure result.
 */
using System;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// Each instance covers exactly one parameter, chosen by the type string passed to the
    /// constructor.
    /// </summary>
    internal class HsLpTimingProcedure : MipiMeasurementProcedure
    {
        #region Constructor

        /// <summary>
        /// Creates the editable timing properties with fixed defaults and builds the procedure name
        /// from type. InitAndSetTimingToMinimum later replaces these defaults during OnCreate.
        /// </summary>
        public HsLpTimingProcedure(int procedureID, MipiChannelE testedChannel, string type)
            : base(procedureID, testedChannel, type)
        {
            // Create specific properties
            m_HsPrepare = new VFValue("T_Clk/HS-Prepare", 60.0e-9, UnitType.Time);
            // Combined prepare-plus-zero time. Init, SetTiming and GenerateStepMessage get the
            // zero part by subtracting the prepare time, e.g. 145 ns - 60 ns = 85 ns with these
            // defaults.
            m_HsPrepareZero = new VFValue("T_Clk/HS-Prepare Clk/HS-Zero", 145.0e-9, UnitType.Time);
            m_HsTrail = new VFValue("T_Clk/HS-Trail", 60.0e-9, UnitType.Time);
            m_ClkPre = new VFValue("T_Clk-Pre", 10.0e-9, UnitType.Time);
            m_ClkPost = new VFValue("T_Clk-Post", 60.0e-9, UnitType.Time);
            m_StartValue = new VFValue("Start Value", 0.0, UnitType.Time);
            m_EndValue = new VFValue("End Value", 100.0e-9, UnitType.Time);
            // The two spec limits are never added to Properties. SetSpecLimit fills them from the
            // product specification, and AddResults reports and judges against them.
            m_MinSpec = new VFValue("Minimum Specification", 0.0, UnitType.Time);
            m_MaxSpec = new VFValue("Maximum Specifictation", 300.0e-9, UnitType.Time);

            string testType = type;

            // The type string only picks the test number in the name. Any string other than the
            // eight listed throws, so an unsupported parameter fails at construction.
            switch (testType)
            {
                case ("T_HS-Prepare"):
                    this.Name = "Test 2.4.2a " + type + " - " + ChannelName + " Procedure";
                    break;
                case ("T_HS-Prepare+Zero"):
                    this.Name = "Test 2.4.2b " + type + " - " + ChannelName + " Procedure";
                    break;
                case ("T_HS-Trail"):
                    this.Name = "Test 2.4.4 " + type + " - " + ChannelName + " Procedure";
                    break;
                case ("T_Clk-Prepare"):
                    this.Name = "Test 2.4.7a " + type + " - " + ChannelName + " Procedure";
                    break;
                case ("T_Clk-Prepare+Zero"):
                    this.Name = "Test 2.4.7b " + type + " - " + ChannelName + " Procedure";
                    break;
                case ("T_Clk-Trail"):
                    this.Name = "Test 2.4.9 " + type + " - " + ChannelName + " Procedure";
                    break;
                case ("T_Clk-Post"):
                    this.Name = "Test 2.4.11b " + type + " - " + ChannelName + " Procedure";
                    break;
                case ("T_Clk-Pre"):
                    this.Name = "Test 2.4.11a " + type + " - " + ChannelName + " Procedure";
                    break;
                default:
                    throw new Exception("Invalid Test Type");
            }

            this.Description = "This procedure test timing parameters for the LP-HS-LP transitions.";
        }

        #endregion

        #region VFVisibleObject members

        /// <summary>
        /// Returns false when base creation fails. Otherwise it reads compliance mode, derives
        /// defaults and spec limits, sizes the sweep range and exposes the editable properties.
        /// </summary>
        public override bool OnCreate()
        {
            bool result = false;

            result = base.OnCreate();

            if (result == false)
            {
                return false;
            }

            m_ComplianceMode = ((VFProduct)Product).ComplianceMode;
            m_TestMode = MipiTestModeE.HS;
            
            // Must follow the read of m_ComplianceMode, because the Clk-Pre and Clk-Post cases use
            // it to collapse the range to a single point.
            InitAndSetTimingToMinimum();

            // Set the correct parameters for the test range
            m_TestRange.Start = m_StartValue.Value;
            m_TestRange.End = m_EndValue.Value;

            // Equal bounds give one step; otherwise the user's step count is used. In compliance
            // mode the Clk-Pre and Clk-Post cases set End equal to Start, so this check keeps
            // their single step.
            if (m_TestRange.Start == m_TestRange.End)
            {
                m_TestRange.NumberOfSteps = 1;
            }
            else
            {
                m_TestRange.NumberOfSteps = m_Steps.Value;
            }

            // Add properties
            Properties.Add(m_HsPrepare);
            Properties.Add(m_HsPrepareZero);
            Properties.Add(m_HsTrail);
            Properties.Add(m_ClkPre);
            Properties.Add(m_ClkPost);
            Properties.Add(m_StartValue);
            Properties.Add(m_EndValue);

            return true;
        }

        #endregion

        #region VFSequencedObject members

        /// <summary>
        /// Runs before the first Step. It builds m_Timings from the possibly edited properties,
        /// prepares the system, pushes the timings, and positions the range on its first value.
        /// </summary>
        protected override bool Init()
        {
            // Clock pre and post are written for both lanes. The prepare, trail and zero values
            // below go into clock or HS fields depending on the lane.
            m_Timings.T_ClockPost = m_ClkPost.Value;
            m_Timings.T_ClockPre = m_ClkPre.Value;

            // Set timings regarding LP or HS test
            if (m_TestedChannel.Value == MipiChannelE.Clock)
            {
                // m_LpHsCorrection is added to the prepare time only. The zero time is the
                // combined property minus the plain prepare property, e.g. 145 ns - 60 ns = 85 ns.
                m_Timings.T_ClockPrepare = m_HsPrepare.Value + m_LpHsCorrection;
                m_Timings.T_ClockTrail = m_HsTrail.Value;
                m_Timings.T_ClockZero = m_HsPrepareZero.Value - m_HsPrepare.Value;
            }
            else
            {
                m_Timings.T_HsPrepare = m_HsPrepare.Value + m_LpHsCorrection;
                m_Timings.T_HsTrail = m_HsTrail.Value;
                m_Timings.T_HsZero = m_HsPrepareZero.Value - m_HsPrepare.Value;
            }

            m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
            m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";

            //make sure that the last output was not in the midle of a frame
            StopSystems();

            // A failing base.Init ends Init with false before any timing is pushed to the editor.
            if (base.Init() == false)
            {
                return false;
            }

            m_DPhyEditor.SetTimings(m_Timings);

            // m_TestPassed starts true and is cleared only by AddResults; NextState reads it at
            // the end.
            m_TestMaxLimit = true;
            m_TestPassed = true;
            m_ComplianceMode = ((VFProduct)Product).ComplianceMode;

            // Set the correct parameters for the test range
            m_TestRange.Start = m_StartValue.Value;
            m_TestRange.End = m_EndValue.Value;

            if (m_TestRange.Start == m_TestRange.End)
            {
                m_TestRange.NumberOfSteps = 1;
            }
            else
            {
                m_TestRange.NumberOfSteps = m_Steps.Value;
            }

            // Get the actual value from range
            double value;
            // GetFirst supplies the first sweep value. NextStep continues through the range with
            // GetNext.
            m_TestRange.GetFirst(out value);
            m_ActualValue = value;

            // Starting at the opposite extremes makes the first passing step replace both bounds.
            m_MinPassed = double.MaxValue;
            m_MaxPassed = double.MinValue;

            GenerateStepMessage();

            return (true);
        }

        /// <summary>
        /// Builds the starting timing set and fills the editable properties, sweep bounds and spec
        /// limits for the parameter in m_ParameterName. Any name that does not match the tested
        /// lane's cases throws.
        /// </summary>
        private void InitAndSetTimingToMinimum()
        {
            MipiTimings timings = Product.DefaultTiming;

            VFSpecification hsPrepare = ((VFProduct)Product).GetSpec("T_HS-Prepare");
            VFSpecification hsPrepareZero = ((VFProduct)Product).GetSpec("T_HS-Prepare+Zero");
            VFSpecification hsSkip = ((VFProduct)Product).GetSpec("T_HS-Skip");
            VFSpecification hsTrail = ((VFProduct)Product).GetSpec("T_HS-Trail");
            VFSpecification clkPre = ((VFProduct)Product).GetSpec("T_Clk-Pre");
            VFSpecification clkPrepare = ((VFProduct)Product).GetSpec("T_Clk-Prepare");
            VFSpecification clkPrepareZero = ((VFProduct)Product).GetSpec("T_Clk-Prepare+Zero");
            VFSpecification clkTrail = ((VFProduct)Product).GetSpec("T_Clk-Trail");
            VFSpecification clkPost = ((VFProduct)Product).GetSpec("T_Clk-Post");
            VFSpecification eot = ((VFProduct)Product).GetSpec("T_EOT");

            // In compliance mode each timing is set to its spec minimum: an absolute part plus a
            // relative part divided by the first HS frequency. For example, MinAbsolute 40e-9,
            // MinRelative 4 and HsFrequency 1e9 give 44e-9.
            if (((VFProduct)Product).ComplianceMode)
            {
                timings.HsFrequency = Product.HsFrequencies.Value[0];
                timings.LpFrequency = Product.LpFrequency.Value;
                timings.T_ClockPost = clkPost.MinAbsolute.Value + clkPost.MinRelative.Value / timings.HsFrequency;
                timings.T_ClockPre = (clkPre.MinRelative.Value / timings.HsFrequency);
                timings.T_ClockPrepare = clkPrepare.MinAbsolute.Value;
                timings.T_ClockTrail = clkTrail.MinAbsolute.Value;
                // The clock zero time is the Prepare+Zero absolute minimum less the prepare time,
                // so prepare plus zero lands on that minimum.
                timings.T_ClockZero = clkPrepareZero.MinAbsolute.Value - timings.T_ClockPrepare;
                timings.T_HsPrepare = hsPrepare.MinAbsolute.Value + hsPrepare.MinRelative.Value / timings.HsFrequency;
                timings.T_HsTrail = hsTrail.MinAbsolute.Value + hsTrail.MinRelative.Value / timings.HsFrequency;
                timings.T_HsZero = hsPrepareZero.MinAbsolute.Value + hsPrepareZero.MinRelative.Value / timings.HsFrequency - timings.T_HsPrepare;
            }
            else
            {
                timings = Product.DefaultTiming;
            }

            // Must be assigned before any SetSpecLimit call, because SetSpecLimit divides by
            // m_Timings.HsFrequency.
            m_Timings = timings;

            // On the clock lane the generic HS properties hold the clock prepare, trail and
            // prepare+zero values.
            if (m_TestedChannel.Value == MipiChannelE.Clock)
            {
                m_HsTrail.SetValueAndDefault(timings.T_ClockTrail);
                m_HsPrepare.SetValueAndDefault(timings.T_ClockPrepare);
                m_HsPrepareZero.SetValueAndDefault(timings.T_ClockPrepare + timings.T_ClockZero);

                switch (m_ParameterName)
                {
                    case ("T_Clk-Trail"):
                        {
                            // The start written here is replaced a few lines below by the spec
                            // minimum, once SetSpecLimit has computed it.
                            m_StartValue.Value = timings.T_ClockTrail;
                            SetSpecLimit(clkTrail);
                            // Raises the minimum to at least 8/HsFrequency. At 1e9 that floor is
                            // 8e-9, so a spec minimum of 60e-9 stays unchanged.
                            m_MinSpec.Value = Math.Max(8.0 / timings.HsFrequency, m_MinSpec.Value);
                            m_StartValue.SetValueAndDefault(m_MinSpec.Value);
                            // The sweep runs up to the maximum end-of-transmission time, again
                            // absolute plus relative/HsFrequency.
                            m_EndValue.SetValueAndDefault(eot.MaxAbsolute.Value + eot.MaxRelative.Value / timings.HsFrequency);
                        }
                        break;
                    case ("T_Clk-Prepare"):
                        {
                            SetSpecLimit(clkPrepare);
                            m_StartValue.SetValueAndDefault(m_MinSpec.Value);
                            m_EndValue.SetValueAndDefault(m_MaxSpec.Value);
                        }
                        break;
                    case ("T_Clk-Prepare+Zero"):
                        {
                            m_StartValue.SetValueAndDefault(timings.T_ClockPrepare + timings.T_ClockZero);
                            m_EndValue.SetValueAndDefault(clkPrepareZero.MinAbsolute.Value + clkPrepareZero.MinRelative.Value / timings.HsFrequency);
                            SetSpecLimit(clkPrepareZero);
                        }
                        break;
                    case ("T_Clk-Post"):
                        {
                            SetSpecLimit(clkPost);
                            m_StartValue.SetValueAndDefault(timings.T_ClockPost);
                            // Compliance mode tests only the spec minimum: End equals Start, one
                            // step, and the step count is hidden from the user.
                            if (m_ComplianceMode == true)
                            {
                                m_EndValue.SetValueAndDefault(m_StartValue.Value);
                                m_TestRange.NumberOfSteps = 1;
                                m_Steps.Visibility = VFVisibilityE.NotVisible;
                            }
                            else
                            {
                                m_EndValue.SetValueAndDefault(m_MinSpec.Value);
                            }
                        }
                        break;
                    case ("T_Clk-Pre"):
                        {
                            m_StartValue.SetValueAndDefault(timings.T_ClockPre);
                            if (m_ComplianceMode == true)
                            {
                                m_EndValue.SetValueAndDefault(m_StartValue.Value);
                                m_TestRange.NumberOfSteps = 1;
                                m_Steps.Visibility = VFVisibilityE.NotVisible;
                            }
                            else
                            {
                                // Outside compliance mode the end lies below zero by 50 ns plus
                                // the HS prepare time, e.g. T_HsPrepare 60e-9 gives -110e-9.
                                m_EndValue.SetValueAndDefault(-50e-9 - timings.T_HsPrepare);
                            }
                            SetSpecLimit(clkPre);
                        }
                        break;
                    default:
                        throw new Exception("Invalid Test Type");
                }
            }
            else
            {
                // On a data lane the same properties hold the HS prepare, prepare+zero and trail
                // values.
                m_HsPrepare.SetValueAndDefault(timings.T_HsPrepare);
                m_HsPrepareZero.SetValueAndDefault(timings.T_HsPrepare + timings.T_HsZero);
                m_HsTrail.SetValueAndDefault(timings.T_HsTrail);

                switch (m_ParameterName)
                {
                    case ("T_HS-Trail"):
                        {
                            m_EndValue.SetValueAndDefault(eot.MaxAbsolute.Value + eot.MaxRelative.Value / timings.HsFrequency);
                            SetSpecLimit(hsTrail);
                            m_StartValue.SetValueAndDefault(m_MinSpec.Value);
                        }
                        break;
                    case ("T_HS-Prepare"):
                        {
                            SetSpecLimit(hsPrepare);
                            m_StartValue.SetValueAndDefault(m_MinSpec.Value);
                            m_EndValue.SetValueAndDefault(m_MaxSpec.Value);
                        }
                        break;
                    case ("T_HS-Prepare+Zero"):
                        {
                            SetSpecLimit(hsPrepareZero);
                            // Sweeps from the current prepare+zero sum towards the spec minimum.
                            m_StartValue.SetValueAndDefault(timings.T_HsPrepare + timings.T_HsZero);
                            m_EndValue.SetValueAndDefault(m_MinSpec.Value);
                        }
                        break;
                    default:
                        throw new Exception("Invalid Test Type");
                }

            }
            // Clock pre and post properties are filled for every lane and parameter, and Init
            // copies them back into m_Timings.
            m_ClkPre.SetValueAndDefault(timings.T_ClockPre);
            m_ClkPost.SetValueAndDefault(timings.T_ClockPost);
        }

        /// <summary>
        /// Computes m_MinSpec as absolute minimum plus relative minimum / HsFrequency, and
        /// m_MaxSpec the same way. An unbounded maximum is stored as double.MaxValue, which
        /// AddResults reports as not applicable and treats as a met upper limit.
        /// </summary>
        private void SetSpecLimit(VFSpecification spec)
        {
            m_MinSpec.Value = spec.MinAbsolute.Value + spec.MinRelative.Value / m_Timings.HsFrequency;
            if (Double.IsPositiveInfinity(spec.MaxAbsolute.Value))
            {
                m_MaxSpec.Value = double.MaxValue;
                return;
            }
            m_MaxSpec.Value = spec.MaxAbsolute.Value + spec.MaxRelative.Value / m_Timings.HsFrequency;
        }

        /// <summary>
        /// Stops output and puts the pattern generator into manual state. If an abort is pending it
        /// returns without setting levels or aligning.
        /// </summary>
        protected override void SetupSystem()
        {
            StopSystems();

            // Configure pattern generator to manual state
            InitMipiPatternGenerator();

            if (Abort == true)
            {
                return;
            }

            m_DPhyEditor.SetLevels("All", m_DefaultLevels, true);

            // Allign AWG
            if (AlignClockData() == false)
            {
                Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
                FireAbortRequest();
            }
        }
        /// <summary>
        /// Names the table after parameter and channel and adds the result columns. It returns
        /// false only when the table data cannot be initialised.
        /// </summary>
        protected override bool InitGraphTable()
        {
            TableName = m_ParameterName + "_" + ChannelName;

            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the timing tolerance";

            // The two prepare+zero tests get extra columns for the prepare and zero parts, which
            // AddResults fills.
            if (m_ParameterName == "T_Clk-Prepare+Zero")
            {
                // For this test, we should actually also store the timing of T_ClkPrepare
                m_GraphTable.AddFurtherColumn("T_Clk-Prepare", UnitType.Time, -9, 2, 8, true);
                m_GraphTable.AddFurtherColumn("T_Clk-Zero", UnitType.Time, -9, 2, 8, true);
            }
            else if (m_ParameterName == "T_HS-Prepare+Zero")
            {
                // For this test, we should actually also store the timing of T_HsPrepare
                m_GraphTable.AddFurtherColumn("T_HS-Prepare", UnitType.Time, -9, 2, 8, true);
                m_GraphTable.AddFurtherColumn("T_HS-Zero", UnitType.Time, -9, 2, 8, true);
            }

            m_GraphTable.AddFurtherColumn("Parameter", 16, true);
            m_GraphTable.AddFurtherColumn("Min Passed", UnitType.Time, -9, 2, 8, true);
            m_GraphTable.AddFurtherColumn("Min Spec", UnitType.Time, -9, 2, 8, true);
            m_GraphTable.AddFurtherColumn("Max Passed", UnitType.Time, -9, 2, 8, true);
            m_GraphTable.AddFurtherColumn("Max Spec", UnitType.Time, -9, 2, 8, true);
            // One pass/fail entry covers the whole row, matching the single AddResult call in
            // AddResults.
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if ( !InitTableData(m_GraphTable))
            {
                Log ( VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name );
                return false;
            }

            AttachViewer( false );

            return true;
        }
        #endregion

        #region VFSequencedObject members

        /// <summary>
        /// Handles one sweep value: apply the timing, run the BER test, update the passed or failed
        /// bounds, then request the next step or finish. It returns false only when base.Step or
        /// SetTiming fails; an abort returns true without testing.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (base.Step(sequenceStepInfo) == false)
            {
                return false;
            }

            // Stays Incomplete until NextState sets Passed or Failed after the last value.
            Result.Value = ProcedureResultType.Incomplete;

            // Check if user has requested abortion
            if (Abort == true)
            {
                return true;
            }

            // Set the current value
            if (SetTiming() == false)
            {
                return false;
            }

            // Check if user has requested abortion
            if (Abort == true)
            {
                return true;
            }

            // Runs the BER test against m_BerLimit, labelled with the message GenerateStepMessage
            // built for this value.
            double ber = TestBer(m_BerLimit.Value, StepMessage);

            // A result of exactly 2.0 is mapped to 0, so it counts as a pass.
            if (ber == 2.0)
            {
                ber = 0;
            }

            // At or below the limit the value counts as passed and may widen m_MinPassed and
            // m_MaxPassed.
            if (ber <= m_BerLimit.Value)
            {
                if (m_ActualValue > m_MaxPassed)
                {
                    m_MaxPassed = m_ActualValue;
                }
                if (m_ActualValue < m_MinPassed)
                {
                    m_MinPassed = m_ActualValue;
                }
                // If another value remains, the next step is requested; otherwise the results are
                // written and the final verdict is set.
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
                // Above the limit the value only widens the failed bounds, which AddResults
                // checks.
                if (m_ActualValue < m_MinFailed)
                {
                    m_MinFailed = m_ActualValue;
                }
                if (m_ActualValue > m_MaxFailed)
                {
                    m_MaxFailed = m_ActualValue;
                }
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

            return (true);
        }

        /// <summary>
        /// Starts from m_Timings, overrides the field for the swept parameter with m_ActualValue,
        /// and applies the result to the hardware. A failed Apply is logged and returns false,
        /// which makes Step return false.
        /// </summary>
        private bool SetTiming()
        {
            MipiTimings timings = m_Timings;

            if (m_TestedChannel.Value == MipiChannelE.Clock)
            {
                switch (m_ParameterName)
                {
                    case ("T_Clk-Trail"):
                        {
                            timings.T_ClockTrail = m_ActualValue;
                            break;
                        }
                    case ("T_Clk-Prepare"):
                        {
                            // The zero time is recomputed so that prepare plus zero stays at the
                            // prepare+zero property. For example, actual 50 ns with correction c
                            // gives prepare 50+c and zero 145-50-c, totalling 145 ns.
                            timings.T_ClockPrepare = m_ActualValue + m_LpHsCorrection;
                            timings.T_ClockZero = m_HsPrepareZero.Value - timings.T_ClockPrepare;
                            break;
                        }
                    case ("T_Clk-Prepare+Zero"):
                        {
                            // Only the zero time moves, so prepare plus zero equals the swept
                            // value.
                            timings.T_ClockZero = m_ActualValue - timings.T_ClockPrepare;
                            break;
                        }
                    case ("T_Clk-Post"):
                        {
                            timings.T_ClockPost = m_ActualValue;
                            break;
                        }
                    case ("T_Clk-Pre"):
                        {
                            timings.T_ClockPre = m_ActualValue;
                            break;
                        }
                    default:
                        throw new Exception("Invalid Test Type");
                }
            }
            else
            {
                switch (m_ParameterName)
                {
                    case ("T_HS-Trail"):
                        {
                            timings.T_HsTrail = m_ActualValue;
                        }
                        break;
                    case ("T_HS-Prepare"):
                        timings.T_HsPrepare = m_ActualValue + m_LpHsCorrection;
                        timings.T_HsZero = m_HsPrepareZero.Value - timings.T_HsPrepare;
                        break;
                    case ("T_HS-Prepare+Zero"):
                        {
                            timings.T_HsZero = m_ActualValue - timings.T_HsPrepare;
                        }
                        break;
                    default:
                        throw new Exception("Invalid Test Type");
                }
            }

            m_DPhyEditor.SetTimings(timings);

            if (Apply() == false)
            {
                Log(VFLogSeverityTypeE.Critical, "Timing was not applied");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Advances the range. On success it stores the new value and rebuilds the step message; at
        /// the end of the range it returns false.
        /// </summary>
        private bool NextStep(bool previousTestResult)
        {
            double value;

            if (m_TestRange.GetNext(out value))
            {
                m_ActualValue = value;
                GenerateStepMessage();
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Builds the progress text for the current value. For the prepare and prepare+zero tests
        /// it also shows the derived zero time from the property values.
        /// </summary>
        private void GenerateStepMessage()
        {
            VFValue parameter = new VFValue("parameter", m_ActualValue, UnitType.Time);

            if (m_ParameterName == "T_Clk-Prepare+Zero")
            {
                // Zero is the swept total minus the prepare property, e.g. 150 ns - 60 ns = 90 ns.
                VFValue t_ClockZero = new VFValue("T-Clk_Zero", parameter.Value - m_HsPrepare.Value, UnitType.Time);
                StepMessage = "Testing " + ChannelName + "-" + m_ParameterName + " = " + parameter.ToFormattedNumberString() + ", T_Clk-Zero=" + t_ClockZero.ToFormattedNumberString() + ", T_Clk-Prepare=" + m_HsPrepare.ToFormattedNumberString();
                return;
            }
            else if (m_ParameterName == "T_HS-Prepare+Zero")
            {
                VFValue t_HsZero = new VFValue("T-HS_Zero", (parameter.Value - m_HsPrepare.Value), UnitType.Time);
                StepMessage = "Testing " + ChannelName + "-" + m_ParameterName + " = " + parameter.ToFormattedNumberString() + ", T_HS-Zero=" + t_HsZero.ToFormattedNumberString() + ", T_HS-Prepare=" + m_HsPrepare.ToFormattedNumberString();
                return;
            }
            else if (m_ParameterName == "T_Clk-Prepare")
            {
                // Here the prepare time is swept, so zero is the fixed total minus it, e.g. 145 ns
                // - 50 ns = 95 ns.
                VFValue t_ClockZero = new VFValue("T-HS_Zero", (m_HsPrepareZero.Value - parameter.Value), UnitType.Time);
                StepMessage = "Testing " + ChannelName + "-" + m_ParameterName + " = " + parameter.ToFormattedNumberString() + ", T_Clk-Zero=" + t_ClockZero.ToFormattedNumberString() + ", T_Clk-Prepare+Zero=" + m_HsPrepareZero.ToFormattedNumberString();
                return;
            }
            else if (m_ParameterName == "T_HS-Prepare")
            {
                VFValue t_HsZero = new VFValue("T-HS_Zero", (m_HsPrepareZero.Value - parameter.Value), UnitType.Time);
                StepMessage = "Testing " + ChannelName + "-" + m_ParameterName + " = " + parameter.ToFormattedNumberString() + ", T_HS-Zero=" + t_HsZero.ToFormattedNumberString() + ", T_HS-Prepare+Zero=" + m_HsPrepareZero.ToFormattedNumberString();
                return;
            }

            // No extra parameters
            StepMessage = "Testing " + ChannelName + "-" + m_ParameterName + " = " + parameter.ToFormattedNumberString();
        }

        /// <summary>
        /// Writes one table row and decides pass or fail. It is called once, after the last sweep
        /// value.
        /// </summary>
        private void AddResults()
        {
            if (m_ParameterName == "T_Clk-Prepare+Zero")
            {
                // The correction is removed from the stored prepare time and added back to the
                // zero time, so the two entries sum to m_ActualValue. For example, prepare 60+c
                // and actual 150 give 60 and 90.
                AddEntry(m_TableName, "T_Clk-Prepare", m_Timings.T_ClockPrepare - m_LpHsCorrection);
                AddEntry(m_TableName, "T_Clk-Zero", m_ActualValue - m_Timings.T_ClockPrepare + m_LpHsCorrection);
            }
            else if (m_ParameterName == "T_HS-Prepare+Zero")
            {
                AddEntry(m_TableName, "T_HS-Prepare", m_Timings.T_HsPrepare - m_LpHsCorrection);
                AddEntry(m_TableName, "T_HS-Zero", m_ActualValue - m_Timings.T_HsPrepare + m_LpHsCorrection);
            }

            AddEntry(m_TableName, "Parameter", m_ParameterName);
            AddEntry(m_TableName, "Min Passed", m_MinPassed);

            // double.MinValue marks a missing lower limit and is shown as not applicable.
            if (m_MinSpec.Value == double.MinValue)
            {
                AddEntry(m_TableName, "Min Spec", VFNumber.NotApplicable);
            }
            else
            {
                AddEntry(m_TableName, "Min Spec", m_MinSpec.Value);
            }

            AddEntry(m_TableName, "Max Passed", m_MaxPassed);

            if (m_MaxSpec.Value == double.MaxValue)
            {
                AddEntry(m_TableName, "Max Spec", VFNumber.NotApplicable);
            }
            else
            {
                AddEntry(m_TableName, "Max Spec", m_MaxSpec.Value);
            }

            // Passes only if both sides hold. The upper side holds when there is no max spec, when
            // the rounded highest passed value reaches the rounded max spec, or when m_MinFailed
            // equals 1000.0. The lower side is the mirror case, using m_MaxFailed and -1000.0.
            if (
                m_MaxSpec.Value == double.MaxValue ||
                VFMath.Round(m_MaxPassed, 4, MidpointRounding.AwayFromZero) >= VFMath.Round(m_MaxSpec.Value, 4, MidpointRounding.AwayFromZero) ||
                m_MinFailed == 1000.0)
            {
                if (
                    m_MinSpec.Value == double.MinValue ||
                    VFMath.Round(m_MinPassed, 4, MidpointRounding.AwayFromZero) <= VFMath.Round(m_MinSpec.Value, 4, MidpointRounding.AwayFromZero) ||
                    m_MaxFailed == -1000.0
                )
                {
                    AddResult(m_TableName, true);
                }
                else
                {
                    m_TestPassed = false;
                    AddResult(m_TableName, false);
                }
            }
            else
            {
                m_TestPassed = false;
                AddResult(m_TableName, false);
            }
        }

        /// <summary>
        /// Turns m_TestPassed into the procedure result, replacing the Incomplete set in Step.
        /// </summary>
        private void NextState()
        {
            if (m_TestPassed == true)
            {
                Result.Value = ProcedureResultType.Passed;
            }
            else
            {
                Result.Value = ProcedureResultType.Failed;
            }
        }

        /// <summary>
        /// Adds nothing to the base clean-up and returns its result.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            bool result = base.CleanUp(sequenceComplete);

            return (result);
        }
        #endregion

        #region Private class members

        protected VFValue m_HsPrepare;
        protected VFValue m_HsPrepareZero;
        protected VFValue m_HsTrail;
        protected VFValue m_ClkPre;
        protected VFValue m_ClkPost;

        /// <summary>
        /// Current sweep value. Init sets it from GetFirst and NextStep from GetNext; SetTiming,
        /// Step, GenerateStepMessage and AddResults read it.
        /// </summary>
        protected double m_ActualValue;

        /// <summary>
        /// Bounds of m_TestRange, reread in both OnCreate and Init.
        /// </summary>
        protected VFValue m_StartValue;
        protected VFValue m_EndValue;
        /// <summary>
        /// Filled by SetSpecLimit. double.MaxValue in m_MaxSpec means no upper limit.
        /// </summary>
        protected VFValue m_MinSpec;
        protected VFValue m_MaxSpec;

        /// <summary>
        /// Base timing set built in InitAndSetTimingToMinimum and updated from the properties in
        /// Init; SetTiming starts each step from it.
        /// </summary>
        protected MipiTimings m_Timings;

        #endregion
    }
}
