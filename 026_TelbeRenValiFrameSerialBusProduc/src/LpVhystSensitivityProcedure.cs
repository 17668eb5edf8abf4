using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// This procedure tests the LP input hysterisis voltage.
    /// </summary>
    public class LpVhystSensitivityProcedure : MipiMeasurementProcedure
    {
        #region Member Variables

        /// <summary>
        /// True while stepping with m_FineStepSize. When the fine and coarse sizes are equal, the
        /// coarse phase is skipped entirely.
        /// </summary>
        protected bool m_FineSteps;

        protected VFValue m_MaxValue = new VFValue( "Maximum Test Voltage", 1.2, UnitType.Voltage );
        protected VFValue m_MinValue = new VFValue( "Minimum Test Voltage", 0.5, UnitType.Voltage );
        /// <summary>
        /// The fine step is limited to 1 mV to 10 mV. The coarse step is limited to 10 mV to 500
        /// mV.
        /// </summary>
        protected VFValue m_FineStepSize = new VFValue( "Voltage Step Size", 0.005, 1.0E-3, 0.01, UnitType.Voltage );
        protected VFValue m_StepSize = new VFValue( "Initial Voltage Step Size", 0.05, 0.01, 0.5, UnitType.Voltage );
        protected VFValue m_StartValue = new VFValue( "Start Voltage", 1.2, UnitType.Voltage );
        protected VFValue m_MeasValue = new VFValue( "Measured Value", 0.0, UnitType.Voltage );
        protected VFValue m_LpVoh = new VFValue( "V_OH Start", 1.2, UnitType.Voltage );
        protected VFValue m_LpVohUl = new VFValue( "V_OH lower start", 0.55, UnitType.Voltage );
        protected VFBoolean m_ResetDevice = new VFBoolean( "Reset Device", true, "Reset Device each time a new V_OH is tested." );
        #endregion
        #region Construction and Destruction
        /// <summary>
        ///   Creates a new LpVhystSensitivityProcedure procedure.
        /// </summary>
        /// <param name="procedureID">The desired procedure ID.</param>
        /// <param name="testedChannel">The channel to test.</param>
        public LpVhystSensitivityProcedure( int procedureID, MipiChannelE testedChannel ) : base( procedureID, testedChannel, "V_HYST" )
        {
            Name = "Test 2.1.4 V_HYST Sensitivity " + ChannelName;
            Description = "This procedure test the LP V_OH Input Hysterisis Voltage.";
        }
        #endregion
        #region VFSequenceStepBase Implementation
        /// <summary>
        /// Called right after creation.
        /// </summary>
        public override bool OnCreate()
        {
            // These defaults are set before base.OnCreate. m_Steps is removed from the properties
            // below because this sweep is driven by step sizes, not a step count.
            m_Steps.Value = 8;
            m_MinValue.Value = 0.5;
            m_MaxValue.Value = 1.2;
            m_TestHsBer = false;
            m_TestMode = MipiTestModeE.LP;
            TableName = "V_HYST Measurement " + ChannelName;

            if ( !base.OnCreate() )
            {
                return false;
            }

            VFSpecification limitV_IH = ( ( VFProduct )Product ).GetSpec("V_IH");
            VFSpecification limitV_IL = ( ( VFProduct )Product ).GetSpec("V_IL");
            // The sweep bounds default to the spec: the top is the V_IH minimum and the bottom is
            // the V_IL maximum.
            m_MaxValue.SetValueAndDefault(limitV_IH.MinAbsolute);
            m_MinValue.SetValueAndDefault(limitV_IL.MaxAbsolute);
            Properties.Remove( m_Steps );
            Properties.Add( m_MaxValue );
            Properties.Add( m_MinValue );
            Properties.Add( m_StepSize );
            Properties.Add( m_FineStepSize );
            return true;
        }

        /// <summary>
        /// The init method is called before the first step at initialisation.
        /// </summary>
        protected override bool Init()
        {
            m_TestMode = MipiTestModeE.LP;
            // Two phases, with exactly one flag true at a time. Phase one descends from the top
            // until the device fails. Phase two ascends from the bottom until it passes again.
            m_TestMinLimit = true;
            m_TestMaxLimit = false;

            if ( m_FineStepSize.Value == m_StepSize.Value)
                m_FineSteps = true;
            else
                m_FineSteps = false;

            m_ComplianceHsPatternFile.Value = "";
            m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";
            m_TestPassed = true;
            m_MeasValue.Value = Product.DefaultLevels.V_OHp;

            if ( !base.Init() )
                return false;

            if( !Offline && LevelsCalTablesOffline( ChannelName ) )
                return false;

            if( ( (VFProduct)Product ).ComplianceMode )
            {
                VFSpecification limitV_IH = ( ( VFProduct )Product ).GetSpec("V_IH");
                VFSpecification limitV_IL = ( ( VFProduct )Product ).GetSpec("V_IL");
                m_MaxValue.Value = limitV_IH.MinAbsolute;
                m_MinValue.Value = limitV_IL.MaxAbsolute;
            }

            // The current maximum is made the Default too. NextState clamps the fine restart point
            // to this Default.
            m_MaxValue.SetValueAndDefault(m_MaxValue.Value);
            m_MeasValue.Value = m_MaxValue.Value;
            // The pass trackers start at the start voltage. m_MaxFailed starts at 0, so any
            // failing voltage raises it.
            m_MinPassed = m_MeasValue.Value;
            m_MaxPassed = m_MeasValue.Value;
            m_MaxFailed = 0;
            m_ComplianceMode = (( VFProduct )Product).ComplianceMode;

            GenerateStepMessage();
            return true;
        }

        private void GenerateStepMessage()
        {
            StepMessage = "Testing V_OH =" + m_MeasValue;
        }

        /// <summary>
        /// This is the main method executed for each step in the procedure.
        /// </summary>
        protected override bool Step( VFSequenceStepInfo sequenceStepInfo )
        {
            // Execute common test functionality, apply all levels and timings
            if ( !base.Step( sequenceStepInfo ) )
                return false;

            Result.Value = ProcedureResultType.Incomplete;

            if ( Abort )
                return true;

            SetLevels();

            if( !Apply() )
            {
                Log( VFLogSeverityTypeE.Critical, "Levels couldn't be applied" );
                return false;
            }

            // Test Ber
            double ber;
            if( m_TestMinLimit )
                ber = TestBer( m_BerLimit.Value, base.StepMessage,false );
            else
                ber = TestBer( m_BerLimit.Value, base.StepMessage,false );

            //Test for BER Reader failure, reset BERT and continue measurements with next test point
            if ( ber > 1 )
            {
                if ( m_TestMinLimit )
                {
                    if ( m_MeasValue.Value >= ( 0.7-0.001 ) )     //Device failed at high voltage pass measurement
                        ber = 0;
                    else
                        ber = 0.5;            //Device failed at low voltage fail measurement

                }
                else
                {
                    if ( m_MeasValue.Value <= ( 0.725+0.00001 ) )     //Device failed at low voltage fail measurement
                        ber = 0.5;
                    else
                        ber = 0;            //Device failed at high voltage pass measurement

                }
            }

            // Records the lowest and highest passing voltages and the lowest and highest failing
            // voltages seen so far.
            if( ber <= m_BerLimit.Value )
            {
                if( m_MeasValue.Value < m_MinPassed )
                    m_MinPassed = m_MeasValue.Value;
                if ( m_MeasValue.Value > m_MaxPassed)
                    m_MaxPassed = m_MeasValue.Value;
                Log( VFLogSeverityTypeE.Info, "->Device BER <= " + m_BerLimit );
            }
            else
            {
                if( m_MeasValue.Value > m_MaxFailed )
                    m_MaxFailed = m_MeasValue.Value;
                if (m_MeasValue.Value < m_MinFailed)
                    m_MinFailed = m_MeasValue.Value;
                Log( VFLogSeverityTypeE.Info, "->Device BER > " + m_BerLimit );
            }


            
            // Phase one ends at the first failure. Results are saved only after the fine pass,
            // because a coarse failure only brackets the threshold.
            if ( m_TestMinLimit && ber > m_BerLimit.Value )          //We are testing lower Voh limit, and device is failing test
            {
                if( m_FineSteps )                       // Save results if the bert has been zoomed in with fine steps
                    AddResults();

                NextState();
            }
            else if( m_TestMaxLimit && ber <= m_BerLimit.Value )      // Device is passing again, indicate complete test of V_Hyst
            {
                // In phase two, the first passing point is the recovery voltage, which completes
                // the hysteresis measurement.
                AddResults();

                NextState();
            }
            else 
            {
                if( m_TestMinLimit )       
                {
                    // If the descent runs below the minimum without a failure, the results are
                    // saved and the error below is logged.
                    if( !NextStep( ( ber <= m_BerLimit.Value ) ) )
                    {
                        AddResults();
                        Log( VFLogSeverityTypeE.Critical, "Test did not fail between Maximum and Minimum test voltage. Please reduce minimum test voltage if it still can be reduced. If not check custom BER reader implementation." );
                    }
                    
                }
                else if ( m_TestMaxLimit)
                {
                    if ( !NextStep( ( ber > m_BerLimit.Value ) ) )                                  //proceed with tests, if lower Voh limit is not found continue upwards to find future upper Voh
                    {
                        AddResults();
                        NextState();
                    }
                
                    if ( m_MeasValue.Value >= m_MaxFailed && !m_FineSteps )               // If we can only take a coarse step above the failing value, its more accurate to begin with fine steps.
                        NextState();
                }
            }
            return true;             
        }
        /// <summary>
        /// Calculates next step in test sequence
        /// </summary>
        /// <param name="previousTestResult"></param>
        /// <returns></returns>
        protected virtual bool NextStep( bool previousTestResult )
        {
            // Returns false when the previous point ended the sweep or the next point would leave
            // the bounds. The caller then saves results or changes state.
            if( previousTestResult )
            {
                double value = m_MeasValue.Value;
                if ( m_TestMaxLimit )                     // Ascending order 
                {
                    if( m_FineSteps )                    // take fine steps
                        value += m_FineStepSize.Value;
                    else
                        value += m_StepSize.Value;       // else take initial Coarse steps upwards until something is found

                    // Stepping past the maximum ends phase two. The error is logged only in the
                    // fine pass.
                    if( value > m_MaxValue.Value )
                    {
                        if ( m_FineSteps )
                            Log( VFLogSeverityTypeE.Critical, "Testing above the 'Max Tested Value' is not possible. Please change the property limit if required." );
                        return false;
                    }
                        
                }
                else if( m_TestMinLimit )               // Descending order
                {                         
                    if( m_FineSteps )                   // take fine steps
                        value -= m_FineStepSize.Value;
                    else
                        value -= m_StepSize.Value;      // else take initial Coarse steps downwards until something is found

                    if ( value < m_MinValue.Value )
                        return false;                               //Lower Voh limit is not found within the test limit
                }

                m_MeasValue.Value = value;
                GenerateStepMessage();
                FireNextStepRequest();
                return true;
            }
            return false;
        }

        protected virtual void NextState()
        {
            // On leaving a coarse pass, the sweep switches to fine steps. On leaving a fine pass,
            // it switches to phase two.
            if ( m_TestMinLimit )                                               // Proceed with test Vhsh low, when Voh high is found
            {
                if ( m_FineSteps)
                {
                    if( m_FineStepSize.Value==m_StepSize.Value)
                        m_FineSteps = true;
                    else
                         m_FineSteps = false;
                    m_TestMaxLimit = true;
                    m_TestMinLimit = false;
                    // Phase two restarts from the bottom bound. m_MaxPassed is reset so only
                    // recovery points count.
                    m_MeasValue.Value = m_MinValue.Value;
                    m_MaxPassed = 0;
                }
                else
                {
                    m_FineSteps = true;
                    //Step back up to last failing step from coarse test and start stepping with fine steps.
                    m_MeasValue.Value = m_MeasValue.Value + m_StepSize.Value - m_FineStepSize.Value;

                    if ( m_MeasValue.Value > m_MaxValue.Default )
                        m_MeasValue.Value = m_MaxValue.Default;         // In case user have changed default MaxValue we want to use the value specified in standard.
                }
                GenerateStepMessage();
                FireNextStepRequest();
            }
            else                                                            // Proceed end or proceed with test Vhsh high, when Voh low is found
            {
                if ( m_FineSteps )
                {
                    AddResult( m_TableName, m_TestPassed );
                    if ( m_TestPassed )
                        Result.Value = ProcedureResultType.Passed;
                    else
                        Result.Value = ProcedureResultType.Failed;
                }
                else if ( m_MinPassed>m_MaxFailed)                         //If coarse steps have been used towards low Voh limit, we need to redo the test in order to aquire Vhsh high.
                {
                    m_FineSteps = true;
                    // After a coarse ascent, the fine ascent restarts one fine step below the
                    // highest failure. For example, 0.75 V - 0.005 V gives 0.745 V.
                    m_MeasValue.Value = m_MaxFailed - m_FineStepSize.Value;
                    GenerateStepMessage();
                    FireNextStepRequest();
                }
                else
                {
                    AddResult( m_TableName, m_TestPassed );
                    if ( m_TestPassed )
                        Result.Value = ProcedureResultType.Passed;
                    else
                        Result.Value = ProcedureResultType.Failed;
                }
                    
            }
        }

        protected virtual void AddResults()
        {
            if ( m_TestMinLimit )
            {
                VFSpecification limitMin = ( ( VFProduct )Product ).GetSpec("V_IH");
                AddEntry( m_TableName, "Min Passed V_IH", m_MinPassed );
                AddEntry( m_TableName, "Min Spec V_IH", limitMin.MinAbsolute );
                // Keeps the lowest passing voltage from phase one. Phase two subtracts it to get
                // V_HYST, so phase one's results must be saved first.
                m_LpVoh.Value = m_MinPassed;
            }
            else if( m_TestMaxLimit )
            {
                VFSpecification limitMin = ( ( VFProduct )Product ).GetSpec("V_HYST");
                AddEntry( m_TableName, "V_IH Recover", m_MaxPassed );
                m_LpVohUl.Value = m_MaxPassed;
                // V_HYST is the recovery voltage minus the lowest passing voltage. For example,
                // 0.75 V - 0.70 V gives 0.05 V, which is compared with the spec minimum.
                double testVhyst = m_LpVohUl.Value - m_LpVoh.Value;
                AddEntry( m_TableName, "V_HYST", testVhyst );
                AddEntry( m_TableName, "Min Spec V_HYST", limitMin.MinAbsolute );
                if ( testVhyst >= limitMin.MinAbsolute )
                    m_TestPassed = true;
                else
                    m_TestPassed = false;
            }
        }
        /// <summary>
        /// Called right after init.
        /// By overriding this method, the procedure can initialize a custom table for its measurement results.
        /// The name under which the table is added to VFResourceManager is TableName.
        /// This table has no relationship at all to the result table members of the base class.
        /// </summary>
        /// <returns></returns>
        protected override bool InitGraphTable()
        {
            m_GraphTable = new VFGraphTable( m_TableName );
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the LP high level hysteresis, " + Name;
            m_GraphTable.AddFurtherColumn( "Min Passed V_IH", UnitType.Voltage, -3, 0, 8, true );
            m_GraphTable.AddFurtherColumn( "Min Spec V_IH", UnitType.Voltage, -3, 0, 8, true );
            m_GraphTable.AddFurtherColumn( "V_IH Recover", UnitType.Voltage, -3, 0, 8, true );
            m_GraphTable.AddFurtherColumn( "V_HYST", UnitType.Voltage, -3, 0, 8, true );
            m_GraphTable.AddFurtherColumn( "Min Spec V_HYST", UnitType.Voltage, -3, 0, 8, true );
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if ( !InitTableData( m_GraphTable ) )
            {
                Log( VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Set levels to their default values.
        /// </summary>
        protected override void SetLevels()
        {
            MipiLevels levels = Product.DefaultLevels;

            // Only the high level of both lines is swept. The low levels keep their defaults.
            levels.V_OHp = m_MeasValue.Value;
            levels.V_OHn = m_MeasValue.Value;
            m_DPhyEditor.SetLevels( "All", levels, true );
        }
        #endregion VFSequenceStepBase Implementation
    }
}
