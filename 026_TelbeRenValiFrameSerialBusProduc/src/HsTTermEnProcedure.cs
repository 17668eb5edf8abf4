/*
 * Measures the delay from a lane's LP-to-HS transition to its termination-enable point, using an
 * oscilloscope on which the operator places a marker. OnCreate exposes the trigger level, and Init
 * loads the HS compliance pattern, applies settings and records whether the clock lane is tested.
 * InitGraphTable builds a Signal/Timing/Max Spec table. Step then reads the spec limit, sets up
 * channel 1 (clock) or channel 2 (data), triggers on a falling edge and takes the marker B minus
 * marker A span as the timing. That timing is compared with the limit, and off-line a fixed 20 ns
 * stands in for the measurement.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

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
     * HS Term Enable Timing Procedure
     */
    public class HsTTermEnProcedure : MipiMeasurementProcedure
    {
        #region Variables

        /// <summary>
        /// Set in Init from the tested channel; Step uses it to pick the spec name, the scope
        /// channel and the Signal label.
        /// </summary>
        protected bool m_IsClock;

        #endregion

        #region Parameters

        /// <summary>
        /// Falling-edge trigger threshold for the scope, 0.55 V by default; OnCreate exposes it as
        /// an editable property.
        /// </summary>
        protected VFValue m_TriggerLevel = new VFValue("Trigger Level", 0.550, UnitType.Voltage);

        #endregion

        #region Constructor

        public HsTTermEnProcedure(int procedureID, MipiChannelE testedChannel, string parameterName)
            : base(procedureID, testedChannel, parameterName)
        {
            // The test number and its T_CLK or T_HS label in the name depend on whether the clock
            // lane is tested.
            if (testedChannel == MipiChannelE.Clock)
            {
                Name = "Test 2.4.6 " + ChannelName + " Lane T_CLK-TERM-EN";
            }
            else
            {
                Name = "Test 2.4.1 " + ChannelName + " Lane T_HS-TERM-EN";
            }
            
            Description = "This procedure measures the timing of the Term Enable Signal";
        }

        #endregion

        #region Public Functions

        public override bool OnCreate()
        {
            if (base.OnCreate() == false)
                return false;

            // Fixes this procedure to HS mode and lets the user edit the step count.
            m_TestMode = MipiTestModeE.HS;
            m_Steps.Visibility = VFVisibilityE.Editable;

            Properties.Add(m_TriggerLevel);

            return true;
        }

        #endregion

        #region Private Functions

        /*
         * Protected functions    
         */
        protected override bool Init()
        {
            TableName = "T_TERM-EN " + ChannelName;

            // Only an HS pattern is loaded; the LP pattern file is cleared before base.Init runs
            // so base.Init sees these settings.
            m_ComplianceHsPatternFile.Value = "HsCompliancePattern.dat";
			m_ComplianceLpPatternFile.Value = "";

			if (base.Init() == false)
				return false;

            m_ComplianceMode = Product.ComplianceMode;

            // If Apply fails, the failure is logged as Critical and Init returns false.
            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Measurement values was not applied");
                return false;
            }

            StepMessage = "Finding LP-HS Transition";

            m_IsClock = m_TestedChannel.Value == MipiChannelE.Clock;

            // Starts every run as passing; only a timing over the limit in Step clears it.
            m_TestPassed = true;

            return true;
        }

        protected override bool InitGraphTable()
        {
            TableName = m_ParameterName + " Tolerance_" + ChannelName;

            m_GraphTable = new VFGraphTable(m_TableName);

            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the " + m_ParameterName;
            m_GraphTable.AddFurtherColumn("Signal", UnitType.NoUnit, true);
            // Timing and Max Spec are time columns at scale -9, so they are shown in nanoseconds.
            m_GraphTable.AddFurtherColumn("Timing", UnitType.Time, -9, 1, 8, true);
            m_GraphTable.AddFurtherColumn("Max Spec", UnitType.Time, -9, 0, 8, true);
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }

            return true;
        }
        /// <summary>
        /// One pass does all the work: it adds the Signal, Timing and Max Spec entries and a
        /// pass/fail result, then sets Result from m_TestPassed.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
                return false;

            // Stays Incomplete if the abort check below returns early.
            Result.Value = ProcedureResultType.Incomplete;

            AutoResetEvent m_StopEvent = new AutoResetEvent(false);


             if (m_IsClock)
                m_Spec = Product.GetSpec("T_Clk-Term-En");
             else
                m_Spec = Product.GetSpec("T_D-Term-En");
            // The limit is the absolute maximum plus the relative maximum divided by the HS
            // frequency; for example, 35e-9 + 4 / 1e9 gives 39e-9 s.
            double maxValue = m_Spec.MaxAbsolute.Value + m_Spec.MaxRelative.Value / Product.DefaultTiming.HsFrequency;

                      
          
            if (Abort) return true;
          
            // Use DSO only when not "Off-Line"
            if (!m_Dso.Offline)
            {
                // Restart-DSO and start-acq
                m_Dso.Reset();
                // The scope uses 10 ns/div with the view shifted by 40 ns, leaving room around the
                // trigger point for the marker.
                m_Dso.SetTimeBaseScale(10e-9);
               
                m_Dso.StartAcquiring();
                if (m_IsClock)
                {
                    AddEntry(m_TableName, "Signal", "T_Clk-Term-En");

                    m_Dso.SetTimeBasePosition(40e-9);
                   

                    m_Dso.GetChannel(1).SetDisplay(true);
                    // Clock lane on scope channel 1 at 0.1 V/div and 0.3 V offset; channel 2 is
                    // hidden.
                    m_Dso.GetChannel(1).SetScale(0.1);
                    m_Dso.GetChannel(1).SetOffset(0.300);

                    m_Dso.GetChannel(2).SetDisplay(false);
                                       
                    m_Dso.SetTriggerEdgeMode(new VFTriggerEdgeSetup(DsoTriggerSourceE.CHANnel1, DsoTriggerSlopeE.NEGative));
                   

                    // The trigger sits on the falling edge at the configured level, so marker A at
                    // 0 s marks the trigger instant.
                    m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel1, m_TriggerLevel.Value);

                    m_Dso.SetMarkerASource(MarkerSourceE.CHANNEL1);
                    m_Dso.SetMarkerBSource(MarkerSourceE.CHANNEL1);

                    m_Dso.SetMarkerMode(MarkerModeE.MANUAL);
                    m_Dso.SetMarkerAx(0);
                    // Marker B starts 10 ns after A, and the operator moves it later.
                    m_Dso.SetMarkerBx(10e-9);

                    // Change to single trigger when AWG is clocking
                    if (m_PatternMode == MipiModeE.Clk || m_PatternMode == MipiModeE.DataClk)
                    {

                        // While the generator is driving a clock, the scope is armed for a single
                        // capture. The systems are stopped, the scope is armed without waiting and
                        // the systems are restarted, so the transition happens after arming.
                        m_Dso.SetTriggerSweep(DsoTriggerSweepE.SING);

                        StopSystems();

                        m_Dso.AcquireOnceNoWait();

                        StartSystems();
                        
                        VFSynchronizedUserActionForm m_UserActionForm = new VFSynchronizedUserActionForm(m_StopEvent);
                        m_UserActionForm.SetText("Rerun AWG and DSO?");
                        m_UserActionForm.SetTitle("MIPI Term Enable Test");

                        DialogResult result;

                        // Each Yes re-arms and restarts for a new capture; any other answer ends
                        // the loop and keeps the last capture.
                        while (true)
                        {
                            result = m_UserActionForm.ShowDialog();

                            if (result == DialogResult.Yes)
                            {
                                StopSystems();

                                m_Dso.AcquireOnceNoWait();

                                StartSystems();
                            }

                            else
                            {
                                break;
                            }
                        }
                    }
                }


                else
                {
                    AddEntry(m_TableName, "Signal", "T_D-Term-En");

                    m_Dso.SetTimeBasePosition(40e-9);
                    
                    m_Dso.GetChannel(1).SetDisplay(false);

                    m_Dso.GetChannel(2).SetDisplay(true);
                    m_Dso.GetChannel(2).SetScale(0.1);
                    m_Dso.GetChannel(2).SetOffset(0.3);

                    m_Dso.SetTriggerEdgeMode(new VFTriggerEdgeSetup(DsoTriggerSourceE.CHANnel2, DsoTriggerSlopeE.NEGative));
                    m_Dso.SetTriggerLevel(ScopeSourceE.CHANnel2, m_TriggerLevel.Value);

                    m_Dso.SetMarkerASource(MarkerSourceE.CHANNEL2);
                    m_Dso.SetMarkerBSource(MarkerSourceE.CHANNEL2);

                    m_Dso.SetMarkerMode(MarkerModeE.MANUAL);
                    m_Dso.SetMarkerAx(0);
                    m_Dso.SetMarkerBx(10e-9);

                    // On the data lane the scope stays in triggered sweep mode instead of taking a
                    // single capture.
                    m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);

                }

                

                VFSynchronizedUserActionForm m_UserActionFormClock = new VFSynchronizedUserActionForm(m_StopEvent);
                m_UserActionFormClock.SetText("Set Marker B to the Term Enable signal");
                m_UserActionFormClock.SetTitle("Term Enable Test");
                m_UserActionFormClock.SetButtonText("OK");
                // Blocks until the operator has placed marker B on the termination-enable point
                // and pressed OK.
                m_UserActionFormClock.ShowDialog(); 

                // Timing is marker B minus marker A; for example, B at 25 ns and A at 0 gives 25
                // ns, which passes against a 39 ns limit.
                double result3 = m_Dso.GetMarkerBx() - m_Dso.GetMarkerAx();
                AddEntry(m_TableName, "Timing", result3);
                AddEntry(m_TableName, "Max Spec", maxValue);

                // A timing equal to the limit counts as a pass.
                if (maxValue >= result3)
                {
                    AddResult(m_TableName, true);
                }
                else
                {
                    AddResult(m_TableName, false); m_TestPassed = false;
                }
            }

           
            else // In off-line
            {
                if (m_IsClock)
                {
                    AddEntry(m_TableName, "Signal", "T_Clk-Term-En");
                }
                else
                {
                    AddEntry(m_TableName, "Signal", "T_D-Term-En");
                }
                                
                // Off-line, a fixed 20 ns timing goes through the same limit comparison.
                AddEntry(m_TableName, "Timing", 20E-9);
                AddEntry(m_TableName, "Max Spec", maxValue);

                if (maxValue >= 20E-9)
                {
                    AddResult(m_TableName, true);
                    Result.Value = ProcedureResultType.Passed;
                }
                else
                {
                    AddResult(m_TableName, false);
                    Result.Value = ProcedureResultType.Failed;
                    m_TestPassed = false;
                }
            }

            

            // The final result comes only from m_TestPassed and replaces any value set in the
            // branches above.
            if (m_TestPassed)
            {
                Result.Value = ProcedureResultType.Passed;
            }
            else
            {
                Result.Value = ProcedureResultType.Failed;
            }

            return true;
       }

        #endregion




    }
}
