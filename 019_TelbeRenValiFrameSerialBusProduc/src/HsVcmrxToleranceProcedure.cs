/*
 * Checks how far the receiver's HS common mode voltage (V_CPRX) can move at a series of fixed
 * high/low level pairs. Each row of a 4×3 table gives V_IHHS, V_ILHS and a direction: a positive
 * direction tests the upper limit, otherwise the lower limit. Init loads row 0 after checking the
 * level calibrations. Each NextState call moves to the next row, sets the sweep range from the
 * spec and the Max/Min values, and requests another step. After the last row, NextState sets the
 * final result. For each tested value, the mid level is chosen so that the three levels average to
 * that value. SetLevels applies high, mid and low to all three wires, and AddResults records one
 * table row per test point.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;




namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
    {
    /// <summary>
    /// Test of modulation amplitude for HS mode. In this test only the common mode voltage is changed during the test.
    /// </summary>
    public class HsVcmrxToleranceProcedure : CPhyVoltageMeasurementProcedure
                                             {
                                             /// <summary>
                                             /// Index of the current test point.
                                             /// </summary>
                                             protected int m_TestIndex;

                                             /// <summary>
                                             /// The requested amplitude.
                                             /// </summary>
                                             protected VFValue m_HsAmplitudeValue = new VFValue( "V_OD", 140e-3, -2, 2, UnitType.Voltage);

                                             /// <summary>
                                             /// Holds the V_IHHS level. Init first copies it from
                                             /// the product default levels and then from column 0
                                             /// of the current row.
                                             /// </summary>
                                             protected VFValue m_HighLevel = new VFValue( "V_IHHS", 300e-3, -2, 2, UnitType.Voltage);

                                             /// <summary>
                                             /// Holds the V_MID level. It is recalculated for every
                                             /// tested common mode value, so the average of high,
                                             /// mid and low equals m_MeasValue.
                                             /// </summary>
                                             protected VFValue m_MidLevel = new VFValue( "V_MID", 200e-3, -2, 2, UnitType.Voltage);

                                             /// <summary>
                                             /// Holds the V_ILHS level. Init and NextState
                                             /// overwrite it from column 1 of the current row.
                                             /// </summary>
                                             protected VFValue m_LowLevel = new VFValue( "V_ILHS", 100e-3, -2, 2, UnitType.Voltage);

                                             /// <summary>
                                             /// Defines the voltage width 
                                             /// </summary>
                                             protected VFNumberArray2D m_Voltages = new VFNumberArray2D( "V_OD Array", 4, 3);

                                             /// <summary>
                                             /// Constructor
                                             /// </summary>
                                             /// <param name="procedureID"></param>
                                             /// <param name="testedChannel"></param>
                                             public HsVcmrxToleranceProcedure( int procedureID, CPhyChannelE testedChannel) : base( procedureID, testedChannel, "V_CPRX")
                                                 {
                                                 Name = "Test 2.3.1 Amplitude Tolerance " + ChannelName;
                                                 Description = "This procedure test the HS common mode voltage tolerance.";
                                                 }

                                             /// <summary>
                                             /// Called to initialize object. It is called after constructor.
                                             /// </summary>
                                             /// <returns>true if succeeded, otherwise false</returns>
                                             public override bool OnCreate()
                                                 {
                                                 // We do not want to configure the start value
                                                 m_Voltages.Visibility = VFVisibilityE.Editable;
                                                 // The current value becomes the default, so
                                                 // resetting the property does not undo the contents
                                                 // of the array.
                                                 m_Voltages.SetValueAndDefault( this.m_Voltages.Value);
                                                 // In the code, columns 0 and 1 are used as the high
                                                 // and low levels, and column 2 is the direction: a
                                                 // value above zero tests the upper limit, otherwise
                                                 // the lower limit.
                                                 m_Voltages.Description = "Each test point have two parameters." +
                                                                          " The V_CPRX start value and a test direction." +
                                                                          " Test direction 1 means the test is with a maximum V_OD" +
                                                                          " value, and -1 with a minimum V_OD value.";

                                                 // Call MeasurementProcedure's method first
                                                 if (!base.OnCreate())
                                                     return false;

                                                 m_TestMode = MipiTestModeE.HS;

                                                 // These rows are written after base.OnCreate, so
                                                 // they replace whatever the array held before. Index
                                                 // order gives two upper-limit points (rows 0 and 1)
                                                 // and then two lower-limit points (rows 2 and 3).
                                                 m_Voltages.SetRow( 2, new double[] {230e-3, -40e-3, -1});
                                                 m_Voltages.SetRow( 3, new double[] {135e-3, 55e-3, -1});
                                                 // With V_OD calculated as (high - low) * 2, the rows
                                                 // give 580 mV, 160 mV, 540 mV and 160 mV. Row 2
                                                 // needs a negative low level of -40 mV to reach 540
                                                 // mV.
                                                 m_Voltages.SetRow( 0, new double[] {535e-3, 245e-3, 1});
                                                 m_Voltages.SetRow( 1, new double[] {430e-3, 350e-3, 1});

                                                 // These are the far ends of the non-compliance
                                                 // sweeps: up to 390 mV when testing the upper limit
                                                 // and down to 95 mV when testing the lower limit.
                                                 m_MaxValue.SetValueAndDefault( 390e-3);
                                                 m_MinValue.SetValueAndDefault( 95e-3);

                                                 Properties.Add( m_Voltages);

                                                 m_Steps.Visibility = VFVisibilityE.Editable;

                                                 return true;
                                                 }

                                             /// <summary>
                                             /// Initializes this object.
                                             /// </summary>
                                             protected override bool Init()
                                                 {
                                                 // Both limit flags are set before base.Init.
                                                 // InitGraphTable reads them to decide which column
                                                 // groups to add, so, if it runs after this point,
                                                 // both the Min and the Max groups are included.
                                                 m_TestMaxLimit = true;
                                                 m_TestMinLimit = true;
                                                 m_SingleScan = false;

                                                 // Set the CPHY levels based on the current zero differential level
                                                 CPhyLevels levels = Product.DefaultLevels;
                                                 // The product's A-wire default levels fill high, mid
                                                 // and low before base.Init. Row 0 then replaces them
                                                 // further down.
                                                 m_HighLevel.Value = levels.V_AHigh;
                                                 m_MidLevel.Value = levels.V_AMid;
                                                 m_LowLevel.Value = levels.V_ALow;

                                                 if( !base.Init())
                                                     return false;

                                                 // A non-empty list from the calibration check stops
                                                 // the procedure with a critical log entry.
                                                 if( CheckLevelsCalibrations( this.ChannelName, true, true).Count > 0)
                                                     {
                                                     Log( VFLogSeverityTypeE.Critical, "Missing levels calibration. Please run the levels calibrations first.");
                                                     return false;
                                                     }

                                                 // The test starts at row 0. NextState moves the
                                                 // index forward; there is one test point per row.
                                                 m_TestIndex = 0;
                                                 // Only the high and low levels come from the table;
                                                 // the mid level is derived. For example, with
                                                 // m_MeasValue = 0.3 V and row 0: 0.9 - 0.535 - 0.245
                                                 // = 0.12 V, so the three levels average to 0.3 V.
                                                 m_HighLevel.Value = m_Voltages.Get( m_TestIndex, 0);
                                                 m_LowLevel.Value = m_Voltages.Get( m_TestIndex, 1);

                                                 // We could calculate level using V_AMid = m_MeasValue * 3 - m_HighLevel - m_LowLevel;
                                                 m_MidLevel.Value = System.Math.Round( m_MeasValue.Value * 3 - m_HighLevel.Value - m_LowLevel.Value, 4);
                                                 // With the "0.###" format each value shows at most
                                                 // three decimals; for example, 0.535 appears as
                                                 // "0.535" and 0.3 as "0.3".
                                                 this.StepMessage = "Testing Vcprx = " + m_MeasValue.Value.ToString("0.###") + " V, " +
                                                                    "V_IHHS = " + m_HighLevel.Value.ToString("0.###") + " V, " +
                                                                    "V_ILHS = " + m_LowLevel.Value.ToString("0.###") + " V";


                                                 return true;
                                                 }

                                             /// <summary>
                                             /// Called to initialize graph table that will be used to store test result for the specific test.
                                             /// </summary>
                                             /// <returns></returns>
                                             protected override bool InitGraphTable()
                                             {
                                                 // Create graph
                                                 TableName = m_ParameterName + "_" + ChannelName;

                                                 // The table name is the parameter name plus the
                                                 // channel, for example "V_CPRX_<channel>". The same
                                                 // string is used for caption and title.
                                                 m_GraphTable = new VFGraphTable( m_TableName);
                                                 m_GraphTable.Caption = m_TableName;
                                                 m_GraphTable.Title = m_GraphTable.Caption;
                                                 m_GraphTable.SubTitle = "Verify the " + m_ParameterName + " tolerance";

                                                 // The V_OD column holds the differential amplitude
                                                 // of each row, in millivolts.
                                                 m_GraphTable.AddFurtherColumn( "V_OD", UnitType.Voltage, -3, 0, 8, true);

                                                 // Each limit has a Passed, Tested and Spec column.
                                                 // AddResults fills all six columns for every row and
                                                 // writes NotApplicable in the Passed column of the
                                                 // limit that is not being tested.
                                                 if( m_TestMinLimit)
                                                     {
                                                     m_GraphTable.AddFurtherColumn( "Min Passed " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                                                     m_GraphTable.AddFurtherColumn( "Min Tested " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                                                     m_GraphTable.AddFurtherColumn( "Min Spec " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                                                     }

                                                 if( m_TestMaxLimit)
                                                     {
                                                     m_GraphTable.AddFurtherColumn( "Max Passed " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                                                     m_GraphTable.AddFurtherColumn( "Max Tested " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                                                     m_GraphTable.AddFurtherColumn( "Max Spec " + m_ParameterName, UnitType.Voltage, -3, 0, 8, true);
                                                     }

                                                 m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

                                                 if( !InitTableData( m_GraphTable))
                                                 {
                                                     Log( VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                                                     return false;
                                                 }

                                                 // The viewer is attached with false once the table
                                                 // data has been initialized.
                                                 AttachViewer( false);

                                                 return true;
                                             }

                                             /// <summary>
                                             /// Performs next test step.
                                             /// </summary>
                                             /// <param name="sequenceStepInfo">Contains occationally sent informationné.</param>
                                             /// <returns>false if test procedure should be finished due to errors, otherwise true</returns>
                                             protected override bool Step( VFSequenceStepInfo sequenceStepInfo)
                                             {
                                                 // First call base implementation of the method
                                                 if (!base.Step(sequenceStepInfo))
                                                     return false;

                                                 // All of the stepping logic comes from the base
                                                 // class; this override adds nothing beyond
                                                 // base.Step.
                                                 return true;
                                             }

                                             /// <summary>
                                             /// Ignores previousTestResult and returns false in
                                             /// every case.
                                             /// </summary>
                                             protected override bool NextStep( bool previousTestResult)
                                             {
                                                 return false;
                                             }

                                             /// <summary>
                                             /// Will be called to write result to the result table.
                                             /// </summary>
                                             protected override void AddResults()
                                             {
                                                 // Both spec limits are looked up with a 0 V
                                                 // argument.
                                                 double minSpec = m_Spec.GetLowerLimit( new VFValue( 0, UnitType.Voltage));
                                                 double maxSpec = m_Spec.GetUpperLimit( new VFValue( 0, UnitType.Voltage));

                                                 // For example, row 1 gives (0.430 - 0.350) * 2 =
                                                 // 0.16 V.
                                                 AddEntry( m_TableName, "V_OD", (m_HighLevel.Value - m_LowLevel.Value) * 2);

                                                 // Testing maximum limits
                                                 if(  m_Voltages.Get( m_TestIndex, 2)  > 0)
                                                 {
                                                     AddEntry( m_TableName, "Min Passed " + m_ParameterName, VFNumber.NotApplicable);
                                                     AddEntry( m_TableName, "Min Tested " + m_ParameterName, VFNumber.NotApplicable);
                                                     AddEntry( m_TableName, "Min Spec " + m_ParameterName, minSpec);

                                                     // m_MaxPassed starts at m_StartValue (set in
                                                     // NextState). The Tested column shows the end of the
                                                     // sweep range.
                                                     AddEntry( m_TableName, "Max Passed " + m_ParameterName, m_MaxPassed);
                                                     AddEntry( m_TableName, "Max Tested " + m_ParameterName, m_TestRange.End);
                                                     AddEntry( m_TableName, "Max Spec " + m_ParameterName, maxSpec);

                                                     // The upper limit passes when the highest passing
                                                     // value reached at least the upper spec. For
                                                     // example, a spec of 0.33 V passes if 0.35 V passed.
                                                     if( maxSpec <= m_MaxPassed)
                                                         AddResult( m_TableName, true);
                                                     else
                                                     {
                                                         // A failed row clears the flag for the whole
                                                         // procedure. No later row sets it back, so one
                                                         // failing point fails the final result.
                                                         m_TestPassed = false;
                                                         AddResult( m_TableName, false);
                                                     }
                                                 }
                                                 // Testing minimum limits
                                                 else
                                                 {
                                                     // m_MinPassed starts at m_StartValue (set in
                                                     // NextState).
                                                     AddEntry( m_TableName, "Min Passed " + m_ParameterName, m_MinPassed);
                                                     AddEntry( m_TableName, "Min Tested " + m_ParameterName, m_TestRange.End);
                                                     AddEntry( m_TableName, "Min Spec " + m_ParameterName, minSpec);

                                                     AddEntry( m_TableName, "Max Passed " + m_ParameterName, VFNumber.NotApplicable);
                                                     AddEntry( m_TableName, "Max Tested " + m_ParameterName, m_TestRange.End);
                                                     AddEntry( m_TableName, "Max Spec " + m_ParameterName, maxSpec);

                                                     // The lower limit passes when the lowest passing
                                                     // value is at or below the lower spec.
                                                     if( minSpec >= m_MinPassed)
                                                         AddResult( m_TableName, true);
                                                     else
                                                     {
                                                         m_TestPassed = false;
                                                         AddResult( m_TableName, false);
                                                     }
                                                 }
                                             }

                                             /// <summary>
                                             /// Go to the next test state
                                             /// </summary>
                                             protected override void NextState()
                                             {
                                                 // The index moves forward before the check, so the
                                                 // fourth call, moving from row 3 to index 4, ends
                                                 // the procedure.
                                                 m_TestIndex++;
                                                 // While rows remain, the next test point is set up;
                                                 // after the last row only the final result is
                                                 // written.
                                                 if( m_TestIndex < m_Voltages.NumberOfRows)
                                                     {
                                                         // The new row's high and low levels are loaded
                                                         // before the mid level is calculated, because that
                                                         // calculation uses them.
                                                         m_HighLevel.Value = m_Voltages.Get( m_TestIndex, 0);
                                                         m_LowLevel.Value = m_Voltages.Get( m_TestIndex, 1);

                                                         double firstTestValue;
                                                         double lastTestValue;

                                                         // Testing maximum limits
                                                         if( m_Voltages.Get( m_TestIndex, 2) > 0)
                                                             {
                                                             // An upper-limit sweep starts at the upper spec. In
                                                             // compliance mode it also ends there; otherwise it
                                                             // ends at m_MaxValue, which defaults to 390 mV.
                                                             m_TestMaxLimit = true;
                                                             // The spec limit is looked up with 0 V, the same
                                                             // argument AddResults uses, so the sweep start
                                                             // matches the spec written to the table.
                                                             m_TestRange.Start = m_Spec.GetUpperLimit( new VFValue( 0, UnitType.Voltage));

                                                             // Measure only the spec if we work in compliance mode
                                                             if( m_ComplianceMode)
                                                                m_TestRange.End = m_TestRange.Start;
                                                             else
                                                                m_TestRange.End = m_MaxValue.Value;

                                                             // We want to avoid unwanted step because of rounding error
                                                             if( m_TestRange.Start == m_TestRange.End)
                                                                 m_TestRange.NumberOfSteps = 1;
                                                             else
                                                                 m_TestRange.NumberOfSteps = m_Steps.Value;

                                                             // The first value of the range becomes the common
                                                             // mode value to test, and the mid level is
                                                             // calculated from it.
                                                             m_TestRange.GetFirst( out firstTestValue);
                                                             m_MeasValue.Value = firstTestValue;

                                                             // We could calculate level using V_AMid = m_MeasValue * 3 - m_HighLevel - m_LowLevel;
                                                             m_MidLevel.Value = System.Math.Round( m_MeasValue.Value * 3 - m_HighLevel.Value - m_LowLevel.Value, 4);
                                                             // The best passing value starts at m_StartValue
                                                             // before any step of this row has run.
                                                             m_MaxPassed = m_StartValue.Value;
                                                             }
                                                         // Testing minimum limits
                                                         else
                                                             {
                                                             // A lower-limit sweep starts at the lower spec. In
                                                             // compliance mode it also ends there; otherwise it
                                                             // ends at m_MinValue, which defaults to 95 mV.
                                                             m_TestMinLimit = true;
                                                             // In compliance mode start and end are the same, so
                                                             // NumberOfSteps becomes 1 and only the spec value is
                                                             // tested.
                                                             m_TestRange.Start = m_Spec.GetLowerLimit( new VFValue( 0, UnitType.Voltage));

                                                             // Measure only the spec if we work in compliance mode
                                                             if( m_ComplianceMode)
                                                                 m_TestRange.End = m_TestRange.Start;
                                                             else
                                                                 m_TestRange.End = m_MinValue.Value;

                                                             // We want to avoid unwanted step because of rounding error
                                                             if( m_TestRange.Start == m_TestRange.End)
                                                                 m_TestRange.NumberOfSteps = 1;
                                                             else
                                                                 m_TestRange.NumberOfSteps = m_Steps.Value;

                                                             // The first range value is held in lastTestValue; as
                                                             // in the upper-limit branch, it becomes the value
                                                             // tested first.
                                                             m_TestRange.GetFirst( out lastTestValue);
                                                             m_MeasValue.Value = lastTestValue;
                                                             // The best passing value starts at m_StartValue, in
                                                             // the same way as m_MaxPassed in the upper-limit
                                                             // branch.
                                                             m_MinPassed = m_StartValue.Value;

                                                             // We could calculate level using V_AMid = m_MeasValue * 3 - m_HighLevel - m_LowLevel;
                                                             m_MidLevel.Value = System.Math.Round( m_MeasValue.Value * 3 - m_HighLevel.Value - m_LowLevel.Value, 4);
                                                             }

                                                         // Shows the settings of the new test point in the
                                                         // step message before the next step is requested.
                                                         this.StepMessage = "Testing Vcprx = " + m_MeasValue.Value.ToString("0.###") + " V, " +
                                                                            "V_IHHS = " + m_HighLevel.Value.ToString("0.###") + " V, " +
                                                                            "V_ILHS = " + m_LowLevel.Value.ToString("0.###") + " V";

                                                     // Requests a further step, so the sequence continues
                                                     // with the new row.
                                                     FireNextStepRequest();
                                                 }

                                                 else
                                                 {                                                   

                                                     // m_TestPassed combines the results of every row
                                                     // written by AddResults.
                                                     if (m_TestPassed)
                                                         Result.Value = ProcedureResultType.Passed;
                                                     else
                                                         Result.Value = ProcedureResultType.Failed;
                                                 }
                                             }

                                             /// <summary>
                                             /// Set the levels to be used in the test
                                             /// </summary>
                                             protected override void SetLevels()
                                                 {
                                                 // Starts from the generator's current levels, so any
                                                 // field not assigned below is sent back as it was.
                                                 CPhyLevels currentLevels = m_CPhyPatternGenerator.CPhyLevels;

                                                 // Wires A, B and C all get the same high level, and
                                                 // the same is done for mid and low, so the three
                                                 // wires share one set of levels.
                                                 currentLevels.V_AHigh = m_HighLevel.Value;
                                                 currentLevels.V_BHigh = m_HighLevel.Value;
                                                 currentLevels.V_CHigh = m_HighLevel.Value;

                                                 currentLevels.V_AMid = m_MidLevel.Value;
                                                 currentLevels.V_BMid = m_MidLevel.Value;
                                                 currentLevels.V_CMid = m_MidLevel.Value;

                                                 currentLevels.V_ALow = m_LowLevel.Value;
                                                 currentLevels.V_BLow = m_LowLevel.Value;
                                                 currentLevels.V_CLow = m_LowLevel.Value;

                                                 // All the levels are sent to the pattern generator
                                                 // in one call for "All".
                                                 m_CPhyPatternGenerator.SetLevels( "All", currentLevels, true);
                                                 }

                                             /// <summary>
                                             /// Called after the BERT measurement has completed.
                                             /// </summary>
                                             /// <param name="sequenceComplete">Tells if the sequence is complete or stopped beforehand.</param>
                                             /// <returns></returns>
                                             protected override bool CleanUp( bool sequenceComplete)
                                                 {
                                                 // Start with the base class
                                                 bool ret = base.CleanUp( sequenceComplete);

                                                 // Nothing is added beyond the base class clean-up,
                                                 // and its return value is passed through unchanged.
                                                 return ret;
                                                 }
                                             }
    }
