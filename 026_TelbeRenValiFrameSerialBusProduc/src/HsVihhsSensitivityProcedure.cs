/*
 * Runs a stepped sweep of the single-ended high input voltage on one channel in HS mode. OnCreate
 * presets the sweep parameters before the base creates the step. Init picks the sweep range, from
 * the spec limits in compliance mode or from the min/max parameters otherwise, and seeds
 * m_MeasValue with its first point. Each Step holds V_CM at 0.33 and derives V_OD from
 * m_MeasValue. m_HsAmplitude and m_HsOffset are the state shared with SetLevels, which applies
 * them to all lanes, and with AddResults, which reports them and can clear m_TestPassed.
 */
using System;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    public class HsVihhsSensitivityProcedure : MipiVoltageMeasurementProcedure
    {
        /// <summary>
        /// Init resets both values to 0.2, and Step overwrites them on each step. SetLevels copies
        /// them to the p and n sides alike.
        /// </summary>
        protected VFValue m_HsAmplitude  = new VFValue("V_OD" , 0.2, -2.0, 2.0, UnitType.NoUnit);
        protected VFValue m_HsOffset     = new VFValue("V_CMTX", 0.2, -2.0, 2.0, UnitType.NoUnit);

		/// <summary>
		/// Procedure class constructor.
		/// </summary>
		/// <param name="procedureID">The ID that will be used for the procedure. It has to be unique among all procedures of the sequence. Normally just pass the ProcedureID property of VFProduct to this procedure.</param>
		/// <param name="testedChannel">Channel to be tested.</param>
        public HsVihhsSensitivityProcedure(int procedureID, MipiChannelE testedChannel) 
            : base(procedureID, testedChannel,"V_IHHS")
        {
            // Adding ChannelName gives each channel's instance its own name.
            Name = "Test 2.3.4 V_IHHS Sensitivity " + ChannelName;
            Description = "This procedure test the HS Single-Ended Input High Voltage Sensitivity.";
        }

		#region Routines that should be provided by the test procedure

		/// <summary>
		/// Gets called when the test step is created.
		/// Here the parameter of the test step are created and initialized.
		/// </summary>
		/// <returns>True when success</returns>
		public override bool OnCreate()
		{
            // The minimum is fixed at 0.4 and hidden, so outside compliance mode the sweep runs
            // from 0.4 up to the user-editable maximum.
            m_MinValue.SetValueAndDefault(0.4);
            m_MinValue.Visibility = VFVisibilityE.NotVisible;

            // The maximum is replaced with a new object before base.OnCreate runs. MaxValueChanged
            // is hooked to it so that edits above 0.46 are pulled back.
            m_MaxValue = new VFValue("Max Single Ended Voltage", 0.46, -2, 2, UnitType.NoUnit);
            m_MaxValue.SetValueAndDefault(0.46);
            m_MaxValue.ValueChanged += new EventHandler(MaxValueChanged);

            m_Steps.SetValueAndDefault(2);
            
            // m_TestMode is set only after base.OnCreate succeeds; on failure the method returns
            // false and leaves the mode unset.
            if (!base.OnCreate())
                return false;

            m_TestMode = MipiTestModeE.HS;

            return true;
		}

		/// <summary>
		/// This routine will be called after the OnCreate routine.
		/// Here the user can initalize the test step variables, etc.
		/// </summary>
		/// <returns>True when success</returns>
		protected override bool Init()
		{
            // The result table is named after the parameter and the channel, and AddResults and
            // InitGraphTable both use it.
            TableName = m_ParameterName + "_" + ChannelName;
            // The min-limit test stays off for this high-voltage check. It is cleared again after
            // base.Init, whatever the base leaves in it.
            m_TestMinLimit = false;
            // These are reset so that the StepMessage built below shows 0.2 for both values until
            // the first Step.
            m_HsAmplitude.Value = 0.2;
            m_HsOffset.Value    = 0.2;

            // The pattern files are set before base.Init. No LP pattern is used.
            m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
            m_ComplianceLpPatternFile.Value = "";

            if (!base.Init()) return false;

            // With defaults outside compliance mode, the range is 0.4 to 0.46.
            if (Product.ComplianceMode)
            {
                m_TestRange.Start = m_Spec.GetLowerLimit(new VFValue(0, UnitType.NoUnit));
                m_TestRange.End   = m_Spec.GetUpperLimit(new VFValue(0, UnitType.NoUnit));
            }
            else
            {
                m_TestRange.Start = m_MinValue.Value;
                m_TestRange.End = m_MaxValue.Value;
            }

            // Equal endpoints would give a zero-width range, so a single step is forced.
            if (m_TestRange.Start == m_TestRange.End)
                m_TestRange.NumberOfSteps = 1;
            else
                m_TestRange.NumberOfSteps = m_Steps.Value;

            m_TestMinLimit = false;

            double minV;
            // m_MeasValue starts at the first sweep point, so Step's arithmetic begins at the
            // range start.
            m_TestRange.GetFirst(out minV);
            m_MeasValue.Value = minV;

            // m_SingleScan turns on the extra pass/fail check in AddResults.
            m_SingleScan = true;
            StepMessage = "Testing , V_OD = " + m_HsAmplitude.ToFormattedNumberString() + ", V_CM = " + m_HsOffset.ToFormattedNumberString();

            return true;
		}

		/// <summary>
		/// This routine is called by the sequencer for each sweep step.
		/// </summary>
		/// <param name="sequenceStepInfo">Sequence step info.</param>
		/// <returns>True when success</returns>
		protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
		{
            if (!base.Step(sequenceStepInfo))
                return false;

            // V_OD is twice the gap between the swept value and the fixed 0.33 common mode. For
            // 0.4 this gives 2*(0.4-0.33)=0.14, and for 0.46 it gives 0.26. The values are
            // computed after base.Step, using m_MeasValue as it then stands.
            m_HsOffset.Value     = 0.33;
            m_HsAmplitude.Value  = 2 * (m_MeasValue.Value - m_HsOffset.Value);

            StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue + ", V_OD = " + m_HsAmplitude.ToFormattedNumberString() + ", V_CM = " + m_HsOffset.ToFormattedNumberString();

            return true;
        }

        /// <summary>
        /// Initialize the result value table.
        /// </summary>
        /// <returns></returns>
		protected override bool InitGraphTable()
        {
            // The V_OD and V_CM columns are always added. The min and max blocks follow the flags,
            // and Init clears the min flag.
            m_GraphTable = new VFGraphTable(m_TableName);

            m_GraphTable.Caption  = m_TableName;
            m_GraphTable.Title    = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the " + m_ParameterName + " tolerance";

            m_GraphTable.AddFurtherColumn("V_OD" , UnitType.NoUnit, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("V_CM" , UnitType.NoUnit, -3, 0, 8, true);

            if (m_TestMinLimit)
            {
                m_GraphTable.AddFurtherColumn("Min Passed " + m_ParameterName, UnitType.NoUnit, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Min Tested " + m_ParameterName, UnitType.NoUnit, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Min Spec "   + m_ParameterName, UnitType.NoUnit, -3, 0, 8, true);
            }
            if (m_TestMaxLimit)
            {
                m_GraphTable.AddFurtherColumn("Max Passed " + m_ParameterName, UnitType.NoUnit, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Max Tested " + m_ParameterName, UnitType.NoUnit, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Max Spec "   + m_ParameterName, UnitType.NoUnit, -3, 0, 8, true);
            }

            // A single pass/fail result covers all Y columns.
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            // If the table data cannot be initialised, the failure is logged as critical and false
            // is returned.
            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }

            return true;
        }

		/// <summary>
		/// Add result data for reporting.
		/// </summary>
		protected override void AddResults()
		{
            // Both spec limits are read at an input of 0.
            double minSpec = m_Spec.GetLowerLimit(new VFValue(0, UnitType.NoUnit));
            double maxSpec = m_Spec.GetUpperLimit(new VFValue(0, UnitType.NoUnit));

            // The entry names must match the column names added in InitGraphTable.
            AddEntry(m_TableName, "V_OD", m_HsAmplitude);
            AddEntry(m_TableName, "V_CM", m_HsOffset);

            if (m_TestMaxLimit)
            {
                AddEntry(m_TableName, "Max Passed " + m_ParameterName, m_MaxPassed);
                AddEntry(m_TableName, "Max Tested " + m_ParameterName, m_MaxTested);
                AddEntry(m_TableName, "Max Spec "   + m_ParameterName, maxSpec);
            }
            if (m_TestMinLimit)
            {
                AddEntry(m_TableName, "Min Passed " + m_ParameterName, m_MinPassed);
                AddEntry(m_TableName, "Min Tested " + m_ParameterName, m_MinTested);
                AddEntry(m_TableName, "Min Spec "   + m_ParameterName, minSpec);
            }

            if (m_SingleScan)
            {
                // This check can only clear m_TestPassed and never sets it. On the max side it
                // compares against m_MaxValue, not maxSpec. With the default 0.46, an m_MaxPassed
                // of 0.44 fails.
                if ((m_TestMinLimit && (m_MinPassed > minSpec)) || (m_TestMaxLimit && (m_MaxPassed < m_MaxValue.Value)))
                    m_TestPassed = false;
            }
		}

		/// <summary>
		/// Set default levels for this procedure
		/// </summary>
		protected override void SetLevels()
		{
			// The default levels are taken, and V_OD and V_CM are written identically to the p and
			// n sides. They are then applied to all lanes.
			MipiLevels levels = m_DefaultLevels;
			levels.V_ODp = m_HsAmplitude.Value;
			levels.V_CMTXp = m_HsOffset.Value;
			levels.V_ODn = m_HsAmplitude.Value;
			levels.V_CMTXn = m_HsOffset.Value;
			m_DPhyEditor.SetLevels("All", levels, true);
		}
		#endregion

        /// <summary>
        /// A value above 0.46 is logged and set back to 0.46, for example 0.5 becomes 0.46. Lower
        /// values, including values below the 0.4 minimum, are kept.
        /// </summary>
        internal void MaxValueChanged(object sender, EventArgs e)
        {
            if (m_MaxValue.Value > 0.46)
            {
                Log(VFLogSeverityTypeE.Warning, "Value greater than maximum allowed limit. Value set to the maximum permitted value.");
                m_MaxValue.SetValueAndDefault(0.46);
            }
        }
    }
}
