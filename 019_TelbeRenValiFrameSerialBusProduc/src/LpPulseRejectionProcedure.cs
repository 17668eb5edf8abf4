/*
 * Runs the LP receiver spike rejection sweep for one C-PHY channel: the pattern generator injects
 * spikes of a set energy on lines A, B and C, and the energy is raised step by step while the
 * measured bit error rate stays within the limit. OnCreate loads per-line logic thresholds from
 * the e-Spike calibration tables and exposes some of them as properties. Init checks the levels
 * and e-Spike calibrations, reloads the thresholds and programs the first energy. Step tests one
 * energy per call and requests the next step until a test fails or the maximum energy has passed;
 * the highest passing energy is then compared with the spec maximum to give pass, fail or
 * incomplete. CleanUp switches spike injection off on all three lines.
 */
using System;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    /// <summary>
    /// Procedure for the LP-RX input pulse rejection test
    /// </summary>
    public class LpPulseRejectionProcedure : CPhyMeasurementProcedure
    {
        #region Properties

        protected bool m_SpecValueTested;

        protected VFValue m_LpVol = new VFValue("V_OL Threshold", 0.55, -2.0, 2.0, UnitType.Voltage);
        protected VFValue m_LpVoh = new VFValue("V_OH Threshold", 0.74, -2.0, 2.0, UnitType.Voltage);
        /// <summary>
        /// Energy applied in the current step; Init starts it at m_MinPulseEnergy and Step raises
        /// it toward m_MaxPulseEnergy.
        /// </summary>
        protected VFValue m_PulseEnergy = new VFValue("Pulse Energy", 300e-12, -2.0, 2.0, UnitType.VoltSec);
        protected VFValue m_MinPulseEnergy = new VFValue("Min Pulse Energy", 300e-12, -2.0, 2.0, UnitType.VoltSec);
        protected VFValue m_MaxPulseEnergy = new VFValue("Max Pulse Energy", 300e-12, -2.0, 2.0, UnitType.VoltSec);
        protected VFValue m_MeasValue = new VFValue("Measured Value", 300e-12, -2.0, 2.0, UnitType.VoltSec);
        /// <summary>
        /// Spike direction, fixed by the constructor: true selects HLEV spikes and exposes the
        /// Logic 0 thresholds, false selects LLEV spikes and exposes the Logic 1 thresholds.
        /// </summary>
        protected VFBoolean m_PosSpikes = new VFBoolean("Positive Spikes", true);
        protected VFValue m_TransitionTime = new VFValue("Transition Time", 500e-12, 0.0, 2.0, UnitType.Time);
        /// <summary>
        /// Per-line Logic 1 and Logic 0 thresholds passed to SetSpikeMode; filled from the ESpikeA,
        /// ESpikeB and ESpikeC calibration tables in OnCreate and again in Init, or through
        /// SetParameters.
        /// </summary>
        protected VFValue m_LPHighThresholdA = new VFValue("Logical 1 Threshold Line A", 0.74, -2.0, 2.0, UnitType.Voltage);
        protected VFValue m_LPLowThresholdA = new VFValue("Logical 0 Threshold Line A", 0.1, -2.0, 2.0, UnitType.Voltage);
        protected VFValue m_LPHighThresholdB = new VFValue("Logical 1 Threshold Line B", 0.74, -2.0, 2.0, UnitType.Voltage);
        protected VFValue m_LPLowThresholdB = new VFValue("Logical 0 Threshold Line B", 0.1, -2.0, 2.0, UnitType.Voltage);
        protected VFValue m_LPHighThresholdC = new VFValue("Logical 1 Threshold Line C", 0.74, -2.0, 2.0, UnitType.Voltage);
        protected VFValue m_LPLowThresholdC = new VFValue("Logical 0 Threshold Line C", 0.1, -2.0, 2.0, UnitType.Voltage);
        #endregion

        #region Constructor

        /// <summary>
        /// The spike direction changes only the display name here; m_PosSpikes carries it on to
        /// OnCreate, the graph table and the spike mode.
        /// </summary>
        public LpPulseRejectionProcedure(int procedureID, CPhyChannelE testedChannel, bool posSpikes)
            : base(procedureID, testedChannel, "PeakRejection")
        {
            if (posSpikes)
            {
                Name = "Test 2.1.5 LP-RX Input pos. Pulse Rejection (e_spike) " + ChannelName;
            }
            else
            {
                Name = "Test 2.1.5 LP-RX Input neg. Pulse Rejection (e_spike) " + ChannelName;
            }
            Description = "This procedure tests the pulse rejection capability.";
            m_PosSpikes.SetValueAndDefault(posSpikes);
        }

        public void SetThresholdValues(VFCalTable calTable, string line)
        {
            if(calTable != null)
            {
                object o = calTable.GetParameter("Logic1");
                if (o != null)
                {
                    if (line=="A")
                    {
                        m_LPHighThresholdA.SetValueAndDefault(Convert.ToDouble(o.ToString()));
                    }
                    else if (line == "B")
                    {
                        m_LPHighThresholdB.SetValueAndDefault(Convert.ToDouble(o.ToString()));
                    }
                    else
                    {
                        m_LPHighThresholdC.SetValueAndDefault(Convert.ToDouble(o.ToString()));
                    }
                }
                o = calTable.GetParameter("Logic0");
                if (o != null)
                {
                    if (line == "A")
                    {
                        m_LPLowThresholdA.SetValueAndDefault(Convert.ToDouble(o.ToString()));
                    }
                    else if (line == "B")
                    {
                        m_LPLowThresholdB.SetValueAndDefault(Convert.ToDouble(o.ToString()));
                    }
                    else
                    {
                        m_LPLowThresholdC.SetValueAndDefault(Convert.ToDouble(o.ToString()));
                    }
                }
            }
        }

        #endregion

        #region Sequence overrides

        public override bool OnCreate()
        {
            // The test mode is set before the base OnCreate runs; a false from the base stops
            // creation before any threshold is loaded.
            m_TestMode = MipiTestModeE.LP;
            if (!base.OnCreate())
            {
                return false;
            }

            VFCalTable calTable;
            // Walks lines A to C, fetching each line's e-Spike table with the Offline flag passed
            // on; the default branch serves line C.
            for (int i = (int)CPhyLineE.A; i <= (int)CPhyLineE.C; i++)
            {
                switch (i)
                {
                    case (int)CPhyLineE.A:
                        {
                            calTable = m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeA, Offline);
                            SetThresholdValues(calTable, "A");
                            break;
                        }
                    case (int)CPhyLineE.B:
                        {
                            calTable = m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeB, Offline);
                            SetThresholdValues(calTable, "B");
                            break;
                        }
                    default:
                        {
                            calTable = m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeC, Offline);
                            SetThresholdValues(calTable, "C");
                            break;
                        }
                }
            }

            // Which thresholds become editable depends on the direction: positive spikes show the
            // Logic 0 thresholds, negative spikes the Logic 1 thresholds.
            if(m_PosSpikes.Value)
            {
                Properties.Add(m_LPLowThresholdA);
                Properties.Add(m_LPLowThresholdB);
                Properties.Add(m_LPLowThresholdC);
            }
            else
            {
                Properties.Add(m_LPHighThresholdA);
                Properties.Add(m_LPHighThresholdB);
                Properties.Add(m_LPHighThresholdC);
            }
            Properties.Add(m_MinPulseEnergy);
            Properties.Add(m_MaxPulseEnergy);
            // Shown read-only because the direction is chosen at construction.
            m_PosSpikes.Visibility = VFVisibilityE.ReadOnly;
            Properties.Add(m_PosSpikes);
            
            return true;
        }

        protected override bool Init()
        {
            // Resets the sweep state before base.Init: the energy goes back to the minimum and
            // m_MaxPassed to 0, so a run whose first energy fails ends with 0 as its highest
            // passing energy.
            TableName = ("RX input pulse rejection " + ChannelName);
            m_TestMode = MipiTestModeE.LP;
            m_ComplianceMode = ((VFProduct)Product).ComplianceMode;
            m_TestHsBer = false;
            m_PulseEnergy.Value = m_MinPulseEnergy.Value;
            m_SpecValueTested = false;
            m_MaxPassed = 0.0;
            if (!base.Init())
            {
                return false;
            }

            // Any missing levels calibration for the channel ends Init with a critical log entry
            // before the levels are set.
            if(CheckLevelsCalibrations(ChannelName, true, true).Count > 0)
            {
                Log(VFLogSeverityTypeE.Critical, "Missing levels calibration. Please run the levels calibrations first.");
                return false;
            }

            SetLevels();
            bool calOk = true;
            VFCalTable calTable = m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeA, Offline);
            // calOk short-circuits. Once one line's table is refused, the later lines' thresholds
            // are not read and Init fails below. As in CheckLevelsCalibrations, a table taken
            // offline is refused only online (it was refused in offline runs too).
            calOk = calOk && !(!Offline && calTable.IsOffline());
            if (calOk)
            {
                // The calibrated thresholds are written to Value, replacing what the properties
                // held, including edits made after OnCreate; the defaults stay as OnCreate set
                // them.
                m_LPHighThresholdA.Value = Convert.ToDouble(calTable.GetParameter("Logic1").Value);
                m_LPLowThresholdA.Value = Convert.ToDouble(calTable.GetParameter("Logic0").Value);
            }
            calTable = m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeB, Offline);
            calOk = calOk && !(!Offline && calTable.IsOffline());
            if (calOk)
            {
                m_LPHighThresholdB.Value = Convert.ToDouble(calTable.GetParameter("Logic1").Value);
                m_LPLowThresholdB.Value = Convert.ToDouble(calTable.GetParameter("Logic0").Value);
            }
            calTable = m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.ESpikeC, Offline);
            calOk = calOk && !(!Offline && calTable.IsOffline());
            if (calOk)
            {
                m_LPHighThresholdC.Value = Convert.ToDouble(calTable.GetParameter("Logic1").Value);
                m_LPLowThresholdC.Value = Convert.ToDouble(calTable.GetParameter("Logic0").Value);
            }

            if (!calOk)
            {
                Log(VFLogSeverityTypeE.Critical, "One or more of the e-Spike calibration is missing. Please run the e-Spike calibrations first.");
                return false;
            }
            // The first energy is programmed here, so the first Step measures at m_MinPulseEnergy.
            m_MeasValue.Value = m_Spec.MinAbsolute.Value;
            SetEnergyAndGenerateStepMessage();
            return true;
        }

        /// <summary>
        /// Builds the result table: its name and subtitle follow the spike direction, and each
        /// finished sweep adds one row with the transition time, the highest passing energy and the
        /// spec maximum, judged by one pass/fail verdict for all Y columns. A failing InitTableData
        /// is logged and stops initialization.
        /// </summary>
        protected override bool InitGraphTable()
        {
            if (m_PosSpikes.Value)
            {
                TableName = m_ParameterName + "P Tolerance_" + ChannelName;
            }
            else
            {
                TableName = m_ParameterName + "N Tolerance_" + ChannelName;
            }
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            if (m_PosSpikes.Value)
            {
                m_GraphTable.SubTitle = "Verify the pos. LP Pulse Rejection";
            }
            else
            {
                m_GraphTable.SubTitle = "Verify the neg. LP Pulse Rejection";
            }
            m_GraphTable.AddFurtherColumn("Set Transition Time", UnitType.Time, -9, 2, 8, true);
            m_GraphTable.AddFurtherColumn("Max Passed", UnitType.VoltSec, -12, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Max Spec", UnitType.VoltSec, -12, 0, 8, true);
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;
            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }

            AttachViewer(false);
            return true;
        }

        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            // Stays Incomplete until the sweep finishes; an abort returns true with this result
            // and no table row.
            Result.Value = ProcedureResultType.Incomplete;
            if (this.Abort)
            {
                return true;
            }

            double maxSpec = m_Spec.MaxAbsolute.Value;
            // TestBer measures at the energy already programmed; the energy string passed is the
            // formatted current value. A return of exactly 2.0 is mapped to 0.0, so it counts as a
            // pass.
            double ber = TestBer(m_BerLimit.Value, m_PulseEnergy.ToFormattedNumberString());
            if (ber == 2.0)
            {
                ber = 0.0;
            }
            if (ber <= m_BerLimit.Value)
            {
                // Energies only rise during a sweep, so the last passing energy is also the
                // highest.
                m_MaxPassed = m_PulseEnergy.Value;
                if (m_PulseEnergy.Value < m_MaxPulseEnergy.Value)
                {
                    if (m_Steps.Value > 1)
                    {
                        // Spreads Steps points evenly from min to max; the int step count times
                        // the double span keeps the division in floating point. Example: min
                        // 300e-12, max 900e-12 and Steps 4 give a span of 200e-12 per step, so
                        // with StepCount 0 the next energy is 500e-12, then 700e-12 and 900e-12.
                        m_PulseEnergy.Value = m_MinPulseEnergy.Value + ((sequenceStepInfo.StepCount + 1) * (m_MaxPulseEnergy.Value - m_MinPulseEnergy.Value) / (m_Steps.Value - 1));
                    }
                    else
                    {
                        // With one step or fewer the sweep jumps straight from the minimum to the
                        // maximum.
                        m_PulseEnergy.Value = m_MaxPulseEnergy.Value;
                    }
                    // Clamps when StepCount + 1 exceeds Steps - 1, so the generator is never set
                    // above the maximum.
                    if (m_PulseEnergy.Value > m_MaxPulseEnergy.Value)
                    {
                        m_PulseEnergy.Value = m_MaxPulseEnergy.Value;
                    }
                    SetEnergyAndGenerateStepMessage();
                    // Returning here holds back the table row until a test fails or the maximum
                    // energy has passed.
                    FireNextStepRequest();
                    return true;
                }
            }
            // Reached when the BER exceeds the limit, or when the maximum energy itself has
            // passed.
            AddEntry(m_TableName, "Set Transition Time", m_TransitionTime.Value); 
            AddEntry(m_TableName, "Max Passed", m_MaxPassed);
            AddEntry(m_TableName, "Max Spec", maxSpec);
            if (m_MaxPassed < maxSpec)
            {
                AddResult(m_TableName, false);
            }
            else
            {
                AddResult(m_TableName, true);
            }

            // Example with maxSpec 600e-12: passing up to 900e-12 gives Passed; passing every
            // energy up to a maximum of 500e-12 gives Incomplete, since the sweep never reached
            // the spec, though the table row is marked failed; passing 300e-12 and failing at
            // 500e-12 gives Failed.
            if (m_MaxPassed >= maxSpec)
            {
                Result.Value = ProcedureResultType.Passed;
            }
            else if (m_MaxPassed == m_MaxPulseEnergy.Value && m_MaxPassed < maxSpec)
            {
                Result.Value = ProcedureResultType.Incomplete;
            }
            else
            {
                Result.Value = ProcedureResultType.Failed;
            }
            return true;
        }

        /// <summary>
        /// Programs all three lines with the current energy and each line's own thresholds, HLEV
        /// for positive spikes and LLEV for negative, then sets the progress text. Init calls it
        /// for the first energy and Step before each next step.
        /// </summary>
        protected void SetEnergyAndGenerateStepMessage()
        {
            if (m_PosSpikes.Value)
            {
                m_CPhyPatternGenerator.SetSpikeMode(true, CPhyLineE.A, CPhyESpikeModeE.HLEV, m_PulseEnergy.Value, m_LPHighThresholdA.Value, m_LPLowThresholdA.Value);
                m_CPhyPatternGenerator.SetSpikeMode(true, CPhyLineE.B, CPhyESpikeModeE.HLEV, m_PulseEnergy.Value, m_LPHighThresholdB.Value, m_LPLowThresholdB.Value);
                m_CPhyPatternGenerator.SetSpikeMode(true, CPhyLineE.C, CPhyESpikeModeE.HLEV, m_PulseEnergy.Value, m_LPHighThresholdC.Value, m_LPLowThresholdC.Value);
            }
            else
            {
                m_CPhyPatternGenerator.SetSpikeMode(true, CPhyLineE.A, CPhyESpikeModeE.LLEV, m_PulseEnergy.Value, m_LPHighThresholdA.Value, m_LPLowThresholdA.Value);
                m_CPhyPatternGenerator.SetSpikeMode(true, CPhyLineE.B, CPhyESpikeModeE.LLEV, m_PulseEnergy.Value, m_LPHighThresholdB.Value, m_LPLowThresholdB.Value);
                m_CPhyPatternGenerator.SetSpikeMode(true, CPhyLineE.C, CPhyESpikeModeE.LLEV, m_PulseEnergy.Value, m_LPHighThresholdC.Value, m_LPLowThresholdC.Value);
            }
            StepMessage = "Testing Spike Energy =" + m_PulseEnergy.ToFormattedNumberString();
        }

        /// <summary>
        /// The base cleanup runs first; then spikes are switched off on every line with zero
        /// energy, and the base result is returned unchanged.
        /// </summary>
        protected override bool CleanUp(bool sequenceComplete)
        {
            bool ret = base.CleanUp(sequenceComplete);
            m_CPhyPatternGenerator.SetSpikeMode(false, CPhyLineE.A, CPhyESpikeModeE.OFF, 0, m_LPHighThresholdA.Value, m_LPLowThresholdA.Value); ;
            m_CPhyPatternGenerator.SetSpikeMode(false, CPhyLineE.B, CPhyESpikeModeE.OFF, 0, m_LPHighThresholdB.Value, m_LPLowThresholdB.Value); ;
            m_CPhyPatternGenerator.SetSpikeMode(false, CPhyLineE.C, CPhyESpikeModeE.OFF, 0, m_LPHighThresholdC.Value, m_LPLowThresholdC.Value); ;
            return ret;
        }
        #endregion


        /// <summary>
        /// Sets both thresholds of one line as value and default; any line other than A or B lands
        /// on C. Init later overwrites these values with the ones read from the calibration tables.
        /// </summary>
        internal void SetParameters(double highThreshold, double lowThreshold, CPhyLineE line)
        {
            if (line == CPhyLineE.A)
            {
                m_LPHighThresholdA.SetValueAndDefault(highThreshold);
                m_LPLowThresholdA.SetValueAndDefault(lowThreshold);
            }
            else if (line == CPhyLineE.B)
            {
                m_LPHighThresholdB.SetValueAndDefault(highThreshold);
                m_LPLowThresholdB.SetValueAndDefault(lowThreshold);
            }
            else
            {
                m_LPHighThresholdC.SetValueAndDefault(highThreshold);
                m_LPLowThresholdC.SetValueAndDefault(lowThreshold);
            }
        }
    }
}
