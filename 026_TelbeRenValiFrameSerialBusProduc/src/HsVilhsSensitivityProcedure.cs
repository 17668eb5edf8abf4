/*
 * Runs the low-voltage counterpart of the HS single-ended sensitivity sweep on one channel. The
 * sweep goes downward, from the upper endpoint to the lower one. OnCreate fixes the hidden maximum
 * at 0.0 and exposes a minimum that is clamped at -0.04. Init builds the range from the spec
 * limits in compliance mode or from these parameters otherwise, and seeds m_MeasValue with the
 * first point. Each Step holds V_CM at 0.095 and derives V_OD from the swept value. SetLevels and
 * AddResults then apply and report the shared m_HsAmplitude and m_HsOffset, and only the min limit
 * is tested.
 */
using System;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    public class HsVilhsSensitivityProcedure : MipiVoltageMeasurementProcedure
    {
        /// <summary>
        /// Init resets both values to 0.2, and Step overwrites them.
        /// </summary>
        protected VFValue m_HsAmplitude = new VFValue("V_OD", 0.2, -2.0, 2.0, UnitType.NoUnit);
        protected VFValue m_HsOffset = new VFValue("V_CMTX", 0.2, -2.0, 2.0, UnitType.NoUnit);

        /// <summary>
        /// Procedure class constructor.
        /// </summary>
        /// <param name="procedureID">The ID that will be used for the procedure. It has to be unique among all procedures of the sequence. Normally just pass the ProcedureID property of VFProduct to this procedure.</param>
        /// <param name="testedChannel">Channel to be tested.</param>
        public HsVilhsSensitivityProcedure(int procedureID, MipiChannelE testedChannel)
            : base(procedureID, testedChannel,"V_ILHS")
        {
            // The channel name is appended so each channel's instance has a distinct name.
            Name = "Test 2.3.5 V_ILHS Sensitivity " + ChannelName;
            Description = "This procedure test the HS Single-Ended Input Low Voltage Sensitivity.";
        }

        #region Routines that should be provided by the test procedure

        /// <summary>
        /// Gets called when the test step is created.
        /// Here the parameter of the test step are created and initialized.
        /// </summary>
        /// <returns>True when success</returns>
        public override bool OnCreate()
        {
            // The minimum is replaced before base.OnCreate runs and is hooked to MinValueChanged,
            // which clamps it at -0.04.
            m_MinValue = new VFValue("Min Single Ended Voltage", -0.04, UnitType.NoUnit);
            m_MinValue.SetValueAndDefault(-0.04);
            m_MinValue.ValueChanged += new EventHandler(MinValueChanged);

            // The maximum is fixed at 0.0 and hidden, so the user edits only the lower end of the
            // sweep.
            m_MaxValue.SetValueAndDefault(0.0);
            m_MaxValue.Visibility = VFVisibilityE.NotVisible;
            m_Steps.SetValueAndDefault(2);

            // The test mode is set only after base.OnCreate succeeds.
            if (!base.OnCreate()) return false;
            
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
            TableName = m_ParameterName + "_" + ChannelName;
            // The max-limit test is disabled, so only the Min columns and the min check in
            // AddResults apply.
            m_TestMaxLimit = false;
            m_HsAmplitude.Value = 0.2;
            m_HsOffset.Value = 0.2;

            // The pattern files are set before base.Init. No LP pattern is used.
            m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
            m_ComplianceLpPatternFile.Value = "";
            
            if (!base.Init()) return false;

            if (Product.ComplianceMode)
            {
                // The endpoints are reversed here, so the sweep starts at the upper spec limit and
                // ends at the lower one. NumberOfSteps is changed only when the endpoints are
                // equal; otherwise it keeps whatever value it already holds.
                m_TestRange.Start = m_Spec.GetUpperLimit(new VFValue(0, UnitType.NoUnit));
                m_TestRange.End   = m_Spec.GetLowerLimit(new VFValue(0, UnitType.NoUnit));

                if (m_TestRange.Start == m_TestRange.End)
                    m_TestRange.NumberOfSteps = 1;

                double minVal;
                m_TestRange.GetFirst(out minVal);
                m_MeasValue.Value = minVal;
            }
            else
            {
                // With defaults, the sweep runs from 0.0 down to -0.04 in m_Steps steps.
                m_TestRange.Start = m_MaxValue.Value;
                m_TestRange.End   = m_MinValue.Value;

                // Equal endpoints force a single step.
                if (m_TestRange.Start == m_TestRange.End)
                    m_TestRange.NumberOfSteps = 1;
                else
                    m_TestRange.NumberOfSteps = m_Steps.Value;

                // The first point of the sweep, the upper endpoint, becomes the starting
                // m_MeasValue.
                double sweepStart;
                m_TestRange.GetFirst(out sweepStart);
                m_MeasValue.Value = sweepStart;
            }

            // Setting this enables the final limit check in AddResults.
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

            // V_OD is twice the amount by which 0.095 exceeds the swept value. For 0.0 this gives
            // 0.19, and for -0.04 it gives 2*(0.095+0.04)=0.27.
            m_HsOffset.Value = 0.095;
            m_HsAmplitude.Value = 2 * (m_HsOffset.Value - m_MeasValue.Value);

            StepMessage = "Testing " + m_ParameterName + "=" + m_MeasValue + ", V_OD = " + m_HsAmplitude.ToFormattedNumberString() + ", V_CM = " + m_HsOffset.ToFormattedNumberString();
            return true;
        }

		#endregion
		#region Private and protected routines

		/// <summary>
		/// Set default levels for this procedure
		/// </summary>
		protected override void SetLevels()
		{
			// The default levels are taken, and the same V_OD and V_CM are written to the p and n
			// sides. They are then applied to all lanes.
			MipiLevels levels = m_DefaultLevels;
			levels.V_ODp = m_HsAmplitude.Value;
			levels.V_CMTXp = m_HsOffset.Value;
			levels.V_ODn = m_HsAmplitude.Value;
			levels.V_CMTXn = m_HsOffset.Value;
			m_DPhyEditor.SetLevels("All", levels, true);
		}

		/// <summary>
		/// Initialize the result value table.
		/// </summary>
		/// <returns></returns>
		protected override bool InitGraphTable()
		{
            // Only the Passed and Spec columns are added, one pair per enabled limit, matching the
            // entries written in AddResults.
            m_GraphTable = new VFGraphTable(m_TableName);

            m_GraphTable.Caption     = m_TableName;
            m_GraphTable.Title       = m_GraphTable.Caption;
            m_GraphTable.SubTitle    = "Verify the " + m_ParameterName + " tolerance";

            m_GraphTable.AddFurtherColumn("V_OD", UnitType.NoUnit, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("V_CM", UnitType.NoUnit, -3, 0, 8, true);

            if (m_TestMinLimit)
            {
                m_GraphTable.AddFurtherColumn("Min Passed " + m_ParameterName, UnitType.NoUnit, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Min Spec "   + m_ParameterName, UnitType.NoUnit, -3, 0, 8, true);
            }
            if (m_TestMaxLimit)
            {
                m_GraphTable.AddFurtherColumn("Max Passed " + m_ParameterName, UnitType.NoUnit, -3, 0, 8, true);
                m_GraphTable.AddFurtherColumn("Max Spec "   + m_ParameterName, UnitType.NoUnit, -3, 0, 8, true);
            }

            // One pass/fail result covers all Y columns, and a setup failure is logged as
            // critical.
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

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

            AddEntry(m_TableName, "V_OD", m_HsAmplitude);
            AddEntry(m_TableName, "V_CM", m_HsOffset);

            if (m_TestMaxLimit)
            {
                AddEntry(m_TableName, "Max Passed " + m_ParameterName, m_MaxPassed);
                AddEntry(m_TableName, "Max Spec "   + m_ParameterName, maxSpec);
            }
            if (m_TestMinLimit)
            {
                AddEntry(m_TableName, "Min Passed " + m_ParameterName, m_MinPassed);
                AddEntry(m_TableName, "Min Spec "   + m_ParameterName, minSpec);
            }

            // The check only clears m_TestPassed. On the min side it compares against the user
            // minimum rather than minSpec. With -0.04, an m_MinPassed of -0.02 fails.
            if (m_SingleScan)
            {
                if ((m_TestMinLimit && (m_MinPassed > m_MinValue.Value)) || (m_TestMaxLimit && (m_MaxPassed < maxSpec)))
                    m_TestPassed = false;
            }
		}
        #endregion

        /// <summary>
        /// A value below -0.04 is logged and reset to -0.04, for example -0.1 becomes -0.04. Other
        /// values are left unchanged.
        /// </summary>
        internal void MinValueChanged(object sender, EventArgs e)
        {
            if (m_MinValue.Value < -0.04)
            {
                Log(VFLogSeverityTypeE.Warning, "Value lower than minimum allowed limit. Value set to the minimum permitted value.");
                m_MinValue.SetValueAndDefault(-0.04);
            }
        }
    }
}
