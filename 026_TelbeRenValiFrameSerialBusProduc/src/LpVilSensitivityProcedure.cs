using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// This procedure tests the LP input low voltage.
    /// </summary>
    public class LpVilSensitivityProcedure : MipiVoltageMeasurementProcedure
    {
        #region Member Variables

        /// <summary>
        /// The low level is limited to -2 V to 2 V. Step copies the current sweep point into it.
        /// </summary>
        protected VFValue m_LpVol = new VFValue( "V_OL", 0.0, -2.0, 2.0, UnitType.Voltage );
        #endregion
        #region Construction and Destruction
        /// <summary>
        ///   Creates a new LpVilSensitivityProcedure procedure.
        /// </summary>
        /// <param name="procedureID">The desired procedure ID.</param>
        /// <param name="testedChannel">The channel to test.</param>
        public LpVilSensitivityProcedure( int procedureID, MipiChannelE testedChannel ) : base( procedureID, testedChannel, "V_IL" )
        {
            Name = "Test 2.1.2 V_IL Sensitivity " + ChannelName;
            Description = "This procedure test the LP Input Low Voltage Sensitivity.";
        }
        #endregion
        #region VFSequenceStepBase Implementation
        /// <summary>
        /// Called right after creation.
        /// </summary>
        public override bool OnCreate()
        {
            // The defaults sweep 0 V to 0.6 V in 7 points.
            m_Steps.SetValueAndDefault(7);
            m_MinValue.SetValueAndDefault(0.0);
            m_MaxValue.SetValueAndDefault(0.6);
            m_TestHsBer = false;
            m_TestMode = MipiTestModeE.LP;

            if ( !base.OnCreate() )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The init method is called before the first step at initialisation.
        /// </summary>
        protected override bool Init()
        {
            m_TestMode = MipiTestModeE.LP;

            // A single ascending scan looks for the upper passing limit of the low level.
            m_SingleScan = true;
            m_TestMaxLimit = true;
            m_TestMinLimit = false;

            m_ComplianceHsPatternFile.Value = "";
            m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";
            m_LpVol.Value = 0.0;

            if ( !base.Init() )
                return false;

            if ( !Offline && LevelsCalTablesOffline( ChannelName ) )
                return false;


            if( ( ( VFProduct )Product ).ComplianceMode )
            {
                m_TestRange.Start = 0.0;
                // In compliance mode, the sweep runs from 0 V up to the spec upper limit.
                m_TestRange.End = m_Spec.GetUpperLimit( new VFValue( 0.0, UnitType.Voltage ) );
            }
            else
            {
                m_TestRange.Start = m_MinValue.Value;
                m_TestRange.End = m_MaxValue.Value;
            }
            // A zero-width range is tested as a single point.
            if ( m_TestRange.Start == m_TestRange.End )
                m_TestRange.NumberOfSteps = 1;
            else
                m_TestRange.NumberOfSteps = m_Steps.Value;
            double testValue;
            m_TestRange.GetFirst( out testValue );
            m_MeasValue.Value = testValue;

            // -1 marks that no passing or failing point has been recorded yet.
            m_MinPassed = -1;
            m_MaxPassed = -1;
            m_MinFailed = -1;
            m_MaxFailed = -1;
            StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue;

            return true;
        }

        /// <summary>
        /// This is the main method executed for each step in the procedure.
        /// </summary>
        protected override bool Step( VFSequenceStepInfo sequenceStepInfo )
        {
            // The sweep value is copied before base.Step, which applies the levels through
            // SetLevels.
            m_LpVol.Value = m_MeasValue.Value;

            // Execute common test functionality, apply all levels and timings
            if ( !base.Step( sequenceStepInfo ) )
                return false;

            return true;
        }

        /// <summary>
        /// Set levels to their default values.
        /// </summary>
        protected override void SetLevels()
        {
            MipiLevels levels = Product.DefaultLevels;

            levels.V_OLp = m_LpVol.Value;
            levels.V_OLn = m_LpVol.Value;
            m_DPhyEditor.SetLevels( "All", levels, true );
        }
        #endregion VFSequenceStepBase Implementation
    }
}
