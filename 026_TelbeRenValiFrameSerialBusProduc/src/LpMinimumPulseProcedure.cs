using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// This procedure tests the LP minimum pulse width response.
    /// </summary>
    public class LpMinimumPulseProcedure : MipiMeasurementProcedure
    {
        #region Member Variables
        /// <summary>
        /// These levels are driven on both lines of the pair while the pulse width is swept.
        /// SetLevels applies them on every step.
        /// </summary>
        protected VFValue m_LpVol = new VFValue( "V_OL", ( 0 ), UnitType.Voltage );
        protected VFValue m_LpVoh = new VFValue( "V_OH", 1.2, UnitType.Voltage );
        protected VFValue m_MaxValue = new VFValue( "Max Pulse Width", ( 50e-9 ), UnitType.Time );
        protected VFValue m_MinValue = new VFValue( "Min Pulse Width", 15e-9, UnitType.Time );
        protected VFValue m_MeasValue = new VFValue( "Measured Value", 0, UnitType.Time );
        #endregion
        #region Construction and Destruction
        /// <summary>
        ///   Creates a new LpMinimumPulseProcedure procedure.
        /// </summary>
        /// <param name="procedureID">The desired procedure ID.</param>
        /// <param name="testedChannel">The channel to test.</param>
        public LpMinimumPulseProcedure( int procedureID, MipiChannelE testedChannel ) : base( procedureID, testedChannel, "T_Min-RX" )
        {
            Name = "Test 2.1.5 LP-RX Minimum Pulse Width Response (T_Min-RX) " + ChannelName;
            Description = "This procedure test the minimum pulse width response.";
        }
        #endregion
        #region VFSequenceStepBase Implementation
        /// <summary>
        /// Called right after creation.
        /// </summary>
        public override bool OnCreate()
        {
            // The test mode is set before base.OnCreate, so the base class sets itself up for LP
            // mode.
            m_TestMode = MipiTestModeE.LP;

            if ( !base.OnCreate() )
            {
                return false;
            }

            Properties.Add( m_LpVol );
            Properties.Add( m_LpVoh );
            Properties.Add( m_MaxValue );
            Properties.Add( m_MinValue );

            return true;
        }

        /// <summary>
        /// The init method is called before the first step at initialisation.
        /// </summary>
        protected override bool Init()
        {
            TableName = "T_Min-Rx" + ChannelName;
            m_TestMode = MipiTestModeE.LP;
            m_ComplianceMode = ( ( VFProduct )Product ).ComplianceMode;

            m_ComplianceHsPatternFile.Value = "";
            m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";
            m_TestHsBer = false;

            if ( !base.Init() )
                return false;

            // Starting value reported if no step passes: half an LP period. For example, an
            // LpFrequency of 10 MHz gives 0.5 / 10e6 = 50 ns.
            m_MinPassed = 0.5 / Product.DefaultTiming.LpFrequency;

            // Compliance mode tests one point at 20 ns. The user range and step count are ignored.
            if ( m_ComplianceMode )
            {
                m_MeasValue.Value = ( double )m_Spec.MinAbsolute;
                m_TestRange.Start = 20e-9;
                m_TestRange.End = 20e-9;
                m_TestRange.NumberOfSteps = 1;
            }
            else
            {
                m_MeasValue.Value = ( double )m_MinValue.Value;
                // The user range runs from the widest pulse down to the narrowest, by default 50
                // ns down to 15 ns in m_Steps steps.
                m_TestRange.Start = ( double )m_MaxValue.Value;
                m_TestRange.End = ( double )m_MinValue.Value;
                m_TestRange.NumberOfSteps = m_Steps.Value;
            }

            double testValue;
            // The first point of the range overwrites the measured value set in either branch
            // above.
            m_TestRange.GetFirst( out testValue );
            m_MeasValue.Value = testValue;
            StepMessage = "Testing Lp Pulse Width " + m_MeasValue.ToFormattedNumberString();

            return true;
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
            // This replaces the TableName set in Init. Results from Step go to the table named
            // here.
            TableName = m_ParameterName + " Tolerance_" + ChannelName;

            m_GraphTable = new VFGraphTable( m_TableName );
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the LP minimum Pulse Width";
            m_GraphTable.AddFurtherColumn( "Min Passed", UnitType.Time, -9, 1, 8, true );
            m_GraphTable.AddFurtherColumn( "Min Spec", UnitType.Time, -9, 0, 8, true );
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if ( !InitTableData( m_GraphTable ) )
            {
                Log( VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name );
                return false;
            }

            AttachViewer( Product.ComplianceMode );

            return true;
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

            // Systems are stopped before the new levels and pulse width are loaded, and Apply then
            // pushes them.
            StopSystems();
                      
            SetLevels();
            
            double spec = m_Spec.MinAbsolute;
            m_DPhyEditor.SetLpPulseWidth( m_MeasValue.Value );

            if ( !Apply() )
            {
                Log( VFLogSeverityTypeE.Critical, "LP Pulse width was not applied" );
                return false;
            }
            double pulsewidth = 0;
            // Converts to nanoseconds for the BER label only. For example, 2e-8 s gives "20 ns".
            pulsewidth = m_MeasValue.Value * 1e9;

            double ber = TestBer( m_BerLimit.Value, (pulsewidth.ToString("0.#")) + " ns");

            if ( ber == 2) ber = 0;   //BERT reports 2 if its not synched on pattern, in this case test could fail all.

            // On a pass, the width is recorded as the narrowest so far and the next narrower point
            // is queued. Result stays Undefined until the sweep ends.
            if ( ber <= m_BerLimit.Value )
            {
                m_MinPassed = m_MeasValue.Value;
                double testValue;
                if ( m_TestRange.GetNext( out testValue ) )
                {
                    m_MeasValue.Value = testValue;
                    StepMessage = "Testing Lp Pulse Width " + m_MeasValue.ToFormattedNumberString();
                    FireNextStepRequest();
                    return true;
                }
            }

            // Reached on the first failing width or when the range runs out. The procedure passes
            // if the narrowest passing width is at or below the spec minimum.
            if ( m_MinPassed <= spec )
            {
                AddEntry( m_TableName, "Min Passed", m_MinPassed );
                AddEntry( m_TableName, "Min Spec", spec );
                AddResult( m_TableName, true );
                Result.Value = ProcedureResultType.Passed;
            }
            else
            {
                AddEntry( m_TableName, "Min Passed", m_MinPassed );
                AddEntry( m_TableName, "Min Spec", spec );
                AddResult( m_TableName, false );
                Result.Value = ProcedureResultType.Failed;
            }
            return true;
        }

        /// <summary>
        /// Set levels to their default values.
        /// </summary>
        protected override void SetLevels()
        {
            MipiLevels levels = Product.DefaultLevels;

            levels.V_OHp = m_LpVoh.Value;
            levels.V_OLp = m_LpVol.Value;
            levels.V_OHn = m_LpVoh.Value;
            levels.V_OLn = m_LpVol.Value;
            m_DPhyEditor.SetLevels( "All", levels, true );
        }

        /// <summary>
        /// Called after the procedure has been stopped. 
        /// Here the procedure can enable again items that were disabled in Init.
        /// </summary>
        /// <param name="sequenceComplete"></param>
        protected override bool CleanUp( bool sequenceComplete )
        {
            // The base cleanup runs first, then default timings are restored, so the changed LP
            // pulse width is not left on the generator.
            bool retVal = base.CleanUp( sequenceComplete );
            MipiTimings defaultTimings = Product.DefaultTiming;
            m_DPhyEditor.SetTimings( defaultTimings);
            return retVal;
        }
        #endregion VFSequenceStepBase Implementation
    }
}
