/*
 * Calibrates e-spike energy by sweeping a list of set spike energies on the tested channel for
 * each of a series of oscilloscope threshold differences, and fills a two-dimensional calibration
 * table with the measured energies. Init checks the prerequisite LP calibrations, builds the
 * energy list, applies the first spike and programs the oscilloscope. Each Step applies the
 * current spike, measures it and records it. NextStep then moves through m_SetEnergies, and once
 * that list is exhausted NextState stores the column and raises m_ThresholdDifference. When both
 * report the end, Step checks monotony, saves the table and passes the LP thresholds to procedures
 * named "Test 2.1.6".
 */
using System;
using System.Collections;
using System.Threading;
using System.Collections.Generic;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.UserInterface;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	public class ESpikeCalibration:MipiProcedure
	{
		/// <summary>
		/// Taken from the station in OnCreate. Each stored column is keyed by one threshold
		/// difference, its rows are the set energies and its values are the measured energies.
		/// </summary>
		protected VFCalTable2dim	m_CalTable = null;
		/// <summary>
		/// Position in m_SetEnergies of the energy being applied. It is reset to 0 whenever a
		/// threshold column finishes.
		/// </summary>
		protected int				m_EnergyIndex;
		/// <summary>
		/// Built once per run in Init. It always holds at least one entry, because the loop adds a
		/// value before testing for the end.
		/// </summary>
		protected List<double>		m_SetEnergies;
		/// <summary>
		/// Measured energies for the current threshold column, in the same order as m_SetEnergies.
		/// Cleared by NextState after each column.
		/// </summary>
		protected ArrayList			m_MeasAmplitudes;

		protected VFValue			m_MinValue = new VFValue("Min Energy Value", 2e-10, 0.0, 1.0, UnitType.VoltSec);
		protected VFValue			m_MaxValue = new VFValue("Max Energy Value", 1.5e-9, 0.0, 1.0, UnitType.VoltSec);
		protected VFValue			m_StepSize = new VFValue("Step Size", 2.6e-10, 0.0, 1.0, UnitType.VoltSec);
		protected VFValue			m_EnergyValue = new VFValue("Energy Value", 5e-10, 0.0, 1.0, UnitType.VoltSec);

		/// <summary>
		/// Current threshold difference. Scope FUNCtion1 subtracts it from the signal, and it is
		/// the column key in the table.
		/// </summary>
		protected VFValue			m_ThresholdDifference = new VFValue("Threshold Difference", 0.025, -2.0, 2.0, UnitType.Voltage);
		/// <summary>
		/// With the defaults the columns run 0.025, 0.13, 0.235, 0.34, 0.445 and 0.55 V, since
		/// 0.025 + 5 × 0.105 = 0.55.
		/// </summary>
		protected VFValue			m_ThresholdStepSize = new VFValue("ThresholdStepSize", 0.105, -2.0, 2.0, UnitType.Voltage);
		protected VFValue			m_ThresholdMinValue = new VFValue("Min Threshold Difference", 0.025, -2.0, 2.0, UnitType.Voltage);
		protected VFValue			m_ThresholdMaxValue = new VFValue("Max Threshold Difference", 0.55, -2.0, 2.0, UnitType.Voltage);

		protected VFValue			m_MeasAmplitude = new VFValue("Meas. Energy", 0.0, 0.0, 1.0, UnitType.VoltSec);
		protected VFString			m_CalDir = new VFString("Calibration Directory", "");

		/// <summary>
		/// The two LP thresholds go to SetESpikeArea and to the histogram limits. At the end they
		/// are stored as the table parameters Logic1 and Logic0.
		/// </summary>
		protected VFValue			m_LPHighThreshold = new VFValue("Logical 1 Threshold", 0.88, -2.0, 2.0, UnitType.Voltage);
		protected VFValue			m_LPLowThreshold = new VFValue("Logical 0 Threshold", 0.55, -2.0, 2.0, UnitType.Voltage);

		/// <summary>
		/// Filled from the calibration channel properties in Init. Init refuses to run when the two
		/// channels are equal.
		/// </summary>
		protected VFInteger			m_DsoChannelNormal = new VFInteger("DSO channel Dp",1);
		protected VFInteger			m_DsoChannelComplement = new VFInteger("DSO channel Dn",2);

		public ESpikeCalibration(int procedureID, double hsFrequency): base(procedureID, MipiChannelE.Data0)
		{
			// The base is bound to Data0, and the name carries the data rate of hsFrequency.
			Name = "e-Spike Calibration " + GetDataRateString(hsFrequency, false);
			Description = "This procedure calibrates the spike energy for the e-Spike test.";
		
			m_AppendDateToName = true;

		    m_SetEnergies = new List<double>(); 
			
			m_IsCalibrationProcedure.Value = true;
		}
		
		/// <summary>
		/// Registers the sweep properties, then sets State from the e-spike table the station
		/// already holds. Only a monotonic table that is offline yields PassedOfflineHistory. Every
		/// other case leaves the procedure NotRun.
		/// </summary>
		public override bool OnCreate()
		{
			if (base.OnCreate() == false)
			{
				return false;
			}

			m_MinValue.Category ="Energy Sweep Range";
			Properties.Add(m_MinValue);
			m_MaxValue.Category ="Energy Sweep Range";
			Properties.Add(m_MaxValue);
			m_StepSize.Category ="Energy Sweep Range";
			Properties.Add(m_StepSize);
			Properties.Add(m_ThresholdMinValue);
			Properties.Add(m_ThresholdMaxValue);		

			Properties.Add(m_LPHighThreshold);
			Properties.Add(m_LPLowThreshold);

			VFCalTable2dim[] calTables = (VFCalTable2dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.ESpike);

			// Only the first table of the returned array is used, both here and when saving.
			m_CalTable = calTables[0];
			if ((m_CalTable != null) && (m_CalTable.ContainsInitialData()))
			{
				if ((m_CalTable.CountInitialX == 2) && (m_CalTable.CountY == 2))
				{
					// If there are only 2 values for the initial state
					// with a 2 by 2 matrix the array is from the LP level calibration
					// and will not be accepted.
					State = SequenceTargetStateE.NotRun;

				}
				else
				{
					m_LastCalibrationDate.Value = m_CalTable.TimeStamp;
					Name = Name + "; " + m_LastCalibrationDate;

					// Monotony rules must be set before CheckMonotony; NextState sets the same
					// three rules again before copying a finished table to its initial state.
					// The measured energy falls as the threshold difference (y) rises: less of the
					// spike lies beyond a higher threshold, and the sweep ends once the lowest
					// energy measures zero. z decreases along y (Increasing failed every table).
					m_CalTable.MonotonyX = MonotonyType.Increasing;
					m_CalTable.MonotonyY = MonotonyType.Increasing;
					m_CalTable.MonotonyZAlongYAxis = MonotonyType.Decreasing;

					if (m_CalTable.CheckMonotony())
					{
						if (m_CalTable.IsOffline())
						{
							State = SequenceTargetStateE.PassedOfflineHistory;
						}
						else
						{
							State = SequenceTargetStateE.NotRun;
						}
					}
					else
					{
						State = SequenceTargetStateE.NotRun;
					}
				}
			}
			else
			{
				State = SequenceTargetStateE.NotRun;
			}

			return true;
		}

		/// <summary>
		/// Splits the description at each " Oscilloscope, Channel " and drops the first character
		/// after each match, which is the original channel digit. The configured channel numbers
		/// replace those digits. For example, "…Channel 1 to Dp…Channel 2 to Dn" becomes "…Channel
		/// 3 to Dp…Channel 4 to Dn" for channels 3 and 4. The text needs at least two matches, or
		/// parts[2] does not exist.
		/// </summary>
		protected override void ModifyConnectionSetupText(VFConnectionSetup cs)
		{
			string connectionText = cs.Description;
			
			string[] parts = connectionText.Split(new string[]{" Oscilloscope, Channel "},StringSplitOptions.None);
			connectionText = parts[0] + " Oscilloscope, Channel " + m_DsoChannelNormal.Value + parts[1].Substring(1) + 
				" Oscilloscope, Channel " + m_DsoChannelComplement.Value + parts[2].Substring(1);
			if(m_DsoChannelNormal.Value !=1 || m_DsoChannelComplement.Value !=2)
			{
				if (!connectionText.Contains("The default calibration channels are changed")) // just needs to appended once
				{
					connectionText += " \\par The default calibration channels are changed. Connection diagram doesn't correspond to the changes. Pleae connect to the proper oscilloscope channels based on the text described above.";		
				}
			}
			cs.Description = connectionText;
		}


		/// <summary>
		/// Builds the connection name under the "LP Levels Calibration" prefix. The suffix depends
		/// on the generator configuration and, for the M8195A, on whether the clock is on a
		/// separate module.
		/// </summary>
		public override string GetConnectionName()
		{
			string conString = "LP Levels Calibration ";
			if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
			{
				conString += ChannelName;
				conString += " M8190A";
			}
			else
			{
				if (Product.ClockOnSeparateModule)
				{
					conString += "Module 2 Generator 1 and 2"; // Dp, Dn
				}
				else
				{
					conString += "Module 1 Generator 3 and 4"; // Dp, Dn
				}
				conString += " M8195A";			
			}

			return conString;
		}


		/// <summary>
		/// Treats a prerequisite table as missing when it is absent or still holds only its default
		/// content. Default content means at most two entries with zero offset and amplitude, or
		/// one as offset and threshold in the high-level tables. The user is shown a modal dialog
		/// listing the missing calibrations, and the method returns false.
		/// </summary>
		private bool CheckRequiredCalibrations()
		{
			List<string> cal = new List<string>();
			double off, amp, th;

			VFCalTable1dim[] calTbls = (VFCalTable1dim[])Station.GetCalibrationTable("Data0", MipiCalibrationTypeE.VicmLp);
			if (calTbls != null)
			{
				calTbls[0].Get(1, out off, out amp);
				if (calTbls[0].Count <= 2 && off == 0 && amp == 0)
				{
					cal.Add("V_ILHS Calibration Data0");
				}
			}
			else
			{
				cal.Add("V_ILHS Calibration Data0");
			}

			VFCalTable2dim[] calTbls2 = (VFCalTable2dim[])Station.GetCalibrationTable("Data0", MipiCalibrationTypeE.HighLevelLp);			
			if (calTbls2 == null)
			{
				cal.Add("LP Level Calibration Data0");
			}
			else
			{
				calTbls2[0].Get(0, 0, out off, out amp, out th);
				double off1, amp1, th1;
				calTbls2[1].Get(0, 0, out off1, out amp1, out th1);
				// A high-level table at default counts as missing if either of the two tables is
				// at default. The low-level table is only checked when both high-level tables
				// pass, so "LP Level Calibration Data0" is listed at most once.
				if(calTbls2 != null && ((calTbls2[0].CountX<= 2 && calTbls2[0].CountY<=2 && off == 1 && th == 1)||
					(calTbls2[1].CountX<= 2 && calTbls2[1].CountY<=2 && off1 == 1 && th1 == 1)))
				{
					cal.Add("LP Level Calibration Data0");
				}
				else
				{
					calTbls2 = (VFCalTable2dim[])Station.GetCalibrationTable("Data0", MipiCalibrationTypeE.LowLevelLp);
					if (calTbls2 != null)
						calTbls2[0].Get(1, 1, out off, out amp, out th);
					if (calTbls2 == null || (calTbls2[0].CountX <= 2 && off == 0 && amp == 0 && th == 0))
					{
						cal.Add("LP Level Calibration Data0");
					}
				}
			}

			if (cal.Count != 0)
			{
				string failMsg = "Calibrations needed to be run";
				string text;
				// Picks the singular or plural wording from the number of missing calibrations.
				if (cal.Count > 1)
				{
					text = "Please run these calibrations: \n";
				}
				else
				{
					text = "Please run the below calibration: \n";
				}
				foreach (string st in cal)
				{
					text += " - " + st + "\n";
				}

				Log(VFLogSeverityTypeE.Critical, "Calibrations shown in the pop up window needs to be run! Aborting measurement!");
				AutoResetEvent userActionResult = new AutoResetEvent(false);
				VFSynchronizedUserActionForm uaWindow = new VFSynchronizedUserActionForm(userActionResult);
				uaWindow.SetText(text);
				uaWindow.SetTitle(failMsg);
				uaWindow.SetButtonText("OK");
				uaWindow.ShowDialog();
				return false;
			}
			return true;
		}
		/// <summary>
		/// The channel copy and the prerequisite check come before base.Init. A failed check then
		/// returns without touching the instruments, but still initialises the results so the run
		/// is logged.
		/// </summary>
		protected override bool Init()
		{
			TableName = "eSpike Calibration";
			m_DsoChannelNormal.Value = (int)m_CalibrationChannel1.Value;
			m_DsoChannelComplement.Value = (int)m_CalibrationChannel2.Value;
			if (!CheckRequiredCalibrations() || m_DsoChannelNormal.Value == m_DsoChannelComplement.Value)
			{
				if (m_DsoChannelNormal.Value == m_DsoChannelComplement.Value)
				{
					Log(VFLogSeverityTypeE.Critical, "Calibration channels for normal and complement need to be different.");
				}
				InitResults();
				// The log context is the result name up to its first ';', followed by the last
				// character of the whole name.
				VFLog2.Instance.SetLogContext(Result.Name.Split(';')[0] + Result.Name[Result.Name.Length - 1]);
				return false;
			}

			if (base.Init()==false)
				return false;

			m_EnergyValue.Value = m_MinValue.Value;	

			m_SetEnergies.Clear();
			m_CalTable.Clear();

			// Worked example: min 0.2, step 0.3 and max 1.0 give 0.2, 0.5 and 0.8, since 0.8 + 0.3
			// exceeds 1.0. The maximum itself is only included when a step lands on it exactly.
			for (bool done = false; !done; )
			{
				m_SetEnergies.Add(m_EnergyValue.Value);
				if (m_EnergyValue.Value + m_StepSize.Value> m_MaxValue.Value)
				{					
					m_EnergyValue.Value = m_MaxValue.Value;
					done = true;
				}
				else
				{
					m_EnergyValue.Value += m_StepSize.Value;
				}
			}

			//initialize setup
			m_EnergyValue.Value = m_SetEnergies[0];
			
			m_EnergyIndex = 0;

			m_ThresholdDifference.Value = m_ThresholdMinValue.Value;

			// The spike is applied before the oscilloscope is set up, because InitDso triggers on
			// and histograms the live signal.
			SetSpike();
			if (!Apply())
			{
				Log(VFLogSeverityTypeE.Critical, "Spike energy cannot be applied");
				return false;
			}

			if (this.Abort)
				return false;
			
			try
			{
				// One retry after any exception. A second failure propagates out of Init.
				InitDso();
			}
			catch (Exception)
			{
				InitDso();		
			}

			InitGraphTable();			
			GenerateStepMessage();
	
			m_DPhyEditor.SetLevels("All", Product.DefaultLevels, true);

			SetX(TableName,m_ThresholdDifference.Value);

			m_MeasAmplitudes = new ArrayList();

			// Stays Incomplete until the final Step sets Passed or Failed.
			Result.Value = ProcedureResultType.Incomplete;
			return true;
		}

		/// <summary>
		/// Called on every step, so a change of m_EnergyValue takes effect at the next Apply. It
		/// sets 0 to 1.2 V levels on the tested channel and an HLEV spike area with the current
		/// energy and the LP thresholds.
		/// </summary>
		private void SetSpike()
		{
			MipiLevels spikeLevel = new MipiLevels();
			spikeLevel.SetLevels(0.0,1.2,0,0);
			m_DPhyEditor.SetLevels(m_TestedChannel.Value.ToString(), spikeLevel, true);
			
			m_DPhyEditor.SetESpikeArea(m_TestedChannel.Value.ToString(), DPhyESpikeModeE.HLEV, m_EnergyValue.Value, m_LPHighThreshold.Value, m_LPLowThreshold.Value);
		}

		/// <summary>
		/// Stops the systems and resets the editor, then loads fixed timings and 0 to 1.2 V levels
		/// on all channels. A failed AWG alignment or Apply requests an abort instead of throwing.
		/// On success it waits 500 ms before returning.
		/// </summary>
		protected override void SetupSystem()
		{
			StopSystems();
			m_DPhyEditor.ResetParameters();

			MipiTimings timing = new MipiTimings();
			timing.HsFrequency = Product.HsFrequencies.Value[0];
			timing.LpFrequency = Product.LpFrequency.Value;
			timing.T_ClockPost = 5.0e-7;
			timing.T_ClockPre = 0;
			timing.T_ClockPrepare = 5.0e-7;
			timing.T_ClockTrail = 5.0e-7;
			timing.T_ClockZero = 0;
			timing.T_HsPrepare = 5.0e-7;
			timing.T_HsTrail = 0;
			timing.T_HsZero = 0.0;
			timing.Mode = MipiModeE.DPhy;

			m_DPhyEditor.SetBurstLpData("");
			m_DPhyEditor.SetTimings(timing);

			Product.ClockDataSkewValid = false;
			Product.InitHWSetting = true; 

			MipiLevels levels = new MipiLevels();
			levels.SetLevels(0.0, 1.2, 0.0, 0.0);
			m_DPhyEditor.SetLevels("All", levels, false);

			if(!AlignClockData())
			{
				Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
				FireAbortRequest();
				return;
			}

			if (!Apply())
			{
				Log(VFLogSeverityTypeE.Critical, "Setup System failed");
				FireAbortRequest();
				return;
			}
			System.Threading.Thread.Sleep(500);
		}


		/// <summary>
		/// Programs the oscilloscope in stages, and each stage uses values measured in the stage
		/// before. First an edge trigger at the centred level is set. A vertical histogram then
		/// gives the signal max and min. Next a negative pulse-width trigger is set, and a
		/// horizontal histogram locates the earliest edge for the timebase position. Last comes the
		/// math chain whose amplitude is measured.
		/// </summary>
		private void InitDso()
		{
            m_Dso.Reset();
			//setup oscilloscope

			double frequency = Product.LpFrequency.Value;
			DsoTriggerSourceE triggerChannel;
			ScopeSourceE displaySource;

			GetTriggerSource(m_CalibrationChannel1.Value, out triggerChannel);
			GetScopeSource(m_CalibrationChannel1.Value, out displaySource);

			m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
			m_Dso.DisplaySource(displaySource, true);
            VFTriggerEdgeSetup trigger = new VFTriggerEdgeSetup(triggerChannel, DsoTriggerSlopeE.POSitive);

			// At an LP frequency of 10 MHz this shows 200 ns per division.
			m_Dso.SetTimeBaseScale(2.0 / frequency);
			m_Dso.SetTimeBasePosition(0);
    		m_Dso.SetTriggerEdgeMode(trigger);

	    	// find trigger level
            ((IVFScopeInputChannel)m_Dso.GetChannel(m_DsoChannelNormal.Value)).SetScale(0.5);     
            
			double triggerLevel = CenterWaveForm(m_DsoChannelNormal.Value);
            
			m_Dso.SetTriggerLevel(displaySource, triggerLevel);
			m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);
			m_Dso.DisplaySource(displaySource, true);
            m_Dso.SetTimeBaseScale(100.0e-9);
            
			// find fast edge time base position
			m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);
            m_Dso.SetHistogramVerticalLimits(m_LPHighThreshold.Value + 1.0, m_LPLowThreshold.Value - 1.0);//+-1 to ensure histogram uses full range
            m_Dso.SetHistogramDisplay(true);

            int count = 0;
    		int hits = 0;
			// Polls once a second until 1000 hits or six polls. After that it continues with
			// whatever the histogram holds.
			do
			{
				Thread.Sleep(1000);
				hits =  m_Dso.GetHistogramHits();
				count++;
			} while (hits < 1000 && count < 6);

            double max = m_Dso.GetHistogramMax();
            double min = m_Dso.GetHistogramMin();

            m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);
            // Retriggers at the midpoint of the levels from the vertical histogram.
            m_Dso.SetTriggerLevel(displaySource, (max + min) / 2);
         
            VFTriggerAdvancedViolationPWidthSetup violation = new VFTriggerAdvancedViolationPWidthSetup();
            violation.Direction = DsoTriggerPWViolationDirE.LTHan;
            // Triggers on negative pulses shorter than 1 µs.
            violation.Width = 1.0e-6;
            violation.Source = triggerChannel;
            violation.Polarity = DsoTriggerSlopeE.NEGative;
            m_Dso.SetTriggerAdvancedViolationPWidthMode(violation);
            m_Dso.SetTriggerMode(DsoTriggerModeE.ADV);

   			m_Dso.SetHistogramAxis(HistogramAxisE.HORizontal);
            m_Dso.SetHistogramVerticalLimits(max, min + 0.2);
            m_Dso.SetHistogramHorizontalLimits(5e-9, 200e-9);
            m_Dso.SetHistogramDisplay(true);

            count=0;
    		hits = 0;
			do 
			{
				Thread.Sleep(1000);
				hits =  m_Dso.GetHistogramHits();
				count++;
			} while (hits < 1000 && count < 6);
       		
			// The earliest edge within the 5 to 200 ns window becomes the timebase position.
			double position = m_Dso.GetHistogramMin();

            m_Dso.SetHistogramDisplay(false);

            m_Dso.SetTimeBasePosition(position);
            // At 10 MHz this is 1 / (70 × 10e6), about 1.43 ns per division.
            m_Dso.SetTimeBaseScale(1.0 / (70.0 * frequency));

    		m_Dso.SetSampling(65000.0, 20.0e9);
			// FUNCtion1 subtracts the threshold difference from the displayed source, and
			// FUNCtion2 is the absolute value of FUNCtion1. FUNCtion3 combines both, and FUNCtion4
			// is applied to FUNCtion3. MeasureAmplitude later re-programs FUNCtion1 with the
			// current threshold.
			m_Dso.SetMathFunction(DsoMathFunctionE.SUBT, DSOFunctionE.FUNCtion1, displaySource, m_ThresholdDifference.Value);
			m_Dso.SetMathFunction(DsoMathFunctionE.ABS, DSOFunctionE.FUNCtion2, ScopeSourceE.FUNCtion1);
			m_Dso.SetMathFunction(DsoMathFunctionE.HIGH, DSOFunctionE.FUNCtion3, ScopeSourceE.FUNCtion1, ScopeSourceE.FUNCtion2);
			m_Dso.SetMathFunction(DsoMathFunctionE.SQU, DSOFunctionE.FUNCtion4, ScopeSourceE.FUNCtion3);

			m_Dso.DisplaySource(ScopeSourceE.FUNCtion1, true);
			m_Dso.DisplaySource(ScopeSourceE.FUNCtion2, true);
			m_Dso.DisplaySource(ScopeSourceE.FUNCtion3, true);
			m_Dso.DisplaySource(ScopeSourceE.FUNCtion4, true);

            VFScopeMeasurementSetup set = new VFScopeMeasurementSetup("VAmp", null);
            set.NumberOfHitsBeforeStart = 1000;

			m_Dso.ClearDisplay();
			m_Dso.SetResultSendState(true);
			m_Dso.MeasureVAmplitude(ScopeSourceE.FUNCtion4, set, 2.0);
			m_Dso.ClearDisplay();

			SetupEmbedding();
		}

		/// <summary>
		/// Abort returns true, so the sequence is not marked as a step failure. A false Apply stops
		/// the run.
		/// </summary>
		protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
		{
			if (base.Step(sequenceStepInfo) == false)
			{
				return false;
			}

			if (Abort == true)
				return true;

			SetSpike();

			if (!Apply())
			{
				Log(VFLogSeverityTypeE.Critical, "Spike energy cannot be applied");
				return false;
			}

			// auto scale the oscilloscope
			double scale, center, max, min;
			ScopeSourceE eyeChannel;

			GetScopeSource(m_CalibrationChannel1.Value, out eyeChannel);
	        AutoScaleChannel(eyeChannel, 1.0, out scale, out center, out max, out min);

            ((IVFScopeInputChannel)m_Dso.GetChannel(m_DsoChannelNormal.Value)).SetOffset(center + (1.0 * scale));
            ((IVFScopeInputChannel)m_Dso.GetChannel(m_DsoChannelNormal.Value)).SetScale(scale * 1.2);

			m_Dso.DisplaySource(ScopeSourceE.FUNCtion1, true);
			m_Dso.DisplaySource(ScopeSourceE.FUNCtion2, true);
			m_Dso.DisplaySource(ScopeSourceE.FUNCtion3, true);
			m_Dso.DisplaySource(ScopeSourceE.FUNCtion4, true);

			m_MeasAmplitude.Value = MeasureAmplitude(true);

			AddResults();

			// Because of short-circuit evaluation, NextState only runs once NextStep reports that
			// the energy list is exhausted. The block below runs only when the threshold sweep has
			// also ended.
			if (!NextStep() && !NextState())
			{
				// Values for calibration matrix are not monotonic, last eSpike cal is not be saved
				if (!m_CalTable.CheckMonotony())
				{
					Result.Value = ProcedureResultType.Failed;
					Log(VFLogSeverityTypeE.Critical, "Array is not monotonic. Please check measurement data.");
					FireAbortRequest();
					return false;
				}

				Result.Value = ProcedureResultType.Passed;
				
				// The thresholds are stored in the table, and the table is then registered with
				// the station and saved.
				m_CalTable.ClearParameters();
				m_CalTable.AddParameter("Logic1", m_LPHighThreshold.Value.ToString());
				m_CalTable.AddParameter("Logic0", m_LPLowThreshold.Value.ToString());
                Station.SetCalibrationTable(m_TestedChannel.Value.ToString(), MipiCalibrationTypeE.ESpike, new VFCalTable[] { m_CalTable }, Offline);
				Station.SaveCalibrationTable(m_CalTable, Offline, "");

				foreach (VFProcedure p in m_Product.Procedures)
				{
					if (p.Name.StartsWith("Test 2.1.6"))
					{
						((LpPulseRejectionProcedure)p).SetParameters(m_LPHighThreshold.Value,m_LPLowThreshold.Value);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// The label must match the Y plot names built in InitGraphTable. For example, 2e-10 V·s
		/// becomes "Measured Energy for 200 pVs".
		/// </summary>
		protected virtual void AddResults()
		{
			double energy = m_EnergyValue.Value * 1.0e12;
			m_MeasAmplitudes.Add(m_MeasAmplitude.Value);
			AddY(TableName, "Measured Energy for " + energy.ToString("0") + " pVs", m_MeasAmplitude.Value);
		}

		/// <summary>
		/// Advances to the next energy and requests another step. At the end of the list it wraps
		/// the index and energy back to the first entry and returns false, leaving the next
		/// decision to NextState.
		/// </summary>
		protected virtual bool NextStep()
		{
			m_EnergyIndex++;

			if (m_EnergyIndex >= m_SetEnergies.Count)
			{
				m_EnergyIndex = 0;
				m_EnergyValue.Value = m_SetEnergies[m_EnergyIndex];
				return false;
			}
			m_EnergyValue.Value = m_SetEnergies[m_EnergyIndex];
			GenerateStepMessage();				
			FireNextStepRequest();
			return true;			
		}

		private void GenerateStepMessage()
		{
			StepMessage = "Testing " + m_EnergyValue.ToFormattedNumberString() +
				" with " + m_ThresholdDifference.Value.ToString("0.###")   + " V";
		}

		/// <summary>
		/// Stores the finished column unless every measured value is zero. The first stored column
		/// also supplies the energy axis. It then raises the threshold and continues while the
		/// rounded threshold is within the maximum and the lowest energy still measured above zero.
		/// </summary>
		protected virtual bool NextState()
		{
			// if all measured amplitudes are 0, the column is not stored
			bool overwrite = true;
			foreach (double val in m_MeasAmplitudes)
			{
				overwrite = overwrite && (val == 0);
				if (overwrite == false)
					break;
			}
            if (!overwrite)
			{
				// If the first column was all zero, CountY stays 0 and m_MeasAmplitudes[0] is
				// zero, so the sweep ends with an empty table.
				if (m_CalTable.CountY == 0)
				{
                    m_CalTable.AppendFirstColumn(m_ThresholdDifference.Value, new ArrayList(m_SetEnergies), m_MeasAmplitudes);
				}
				else
				{
					m_CalTable.AppendFurtherColumn(m_ThresholdDifference.Value, m_MeasAmplitudes);
				}
			}

			m_ThresholdDifference.Value += m_ThresholdStepSize.Value;

			// Rounding to four decimals keeps float drift from dropping the last column. For
			// example, 0.025 + 5 × 0.105 may not equal 0.55 exactly, but it rounds to 0.55.
			if ((Math.Round(m_ThresholdDifference.Value, 4) <= Math.Round(m_ThresholdMaxValue.Value, 4)) && ((double)m_MeasAmplitudes[0] > 0))
			{
				m_MeasAmplitudes.Clear();
                AddResult(TableName, true);
				
				//reset parameters
				SetX(TableName, m_ThresholdDifference.Value);
                m_EnergyIndex = 0;
                m_EnergyValue.Value = m_SetEnergies[m_EnergyIndex];
				FireNextStepRequest();
				GenerateStepMessage();
				return true;
			}

			m_MeasAmplitudes.Clear();
			// Energy falls with a rising threshold difference: z decreases along y (as in OnCreate).
			m_CalTable.MonotonyX = MonotonyType.Increasing;
			m_CalTable.MonotonyY = MonotonyType.Increasing;
			m_CalTable.MonotonyZAlongYAxis = MonotonyType.Decreasing;

			// The finished table becomes the initial state only if it is monotonic. Step repeats
			// the check and fails the run if it is not.
			if (m_CalTable.CheckMonotony())
			{
				m_CalTable.CopyToInitialCalTable();
				m_CalTable.TimeStamp = DateTime.Now;
			}

			AddResult(TableName, true);
			return false;
		}

		/// <summary>
		/// With a connected scope, waits 2 s and then polls the FUNCtion4 amplitude up to ten
		/// times, 2 s apart. It stops at a result in state 0 or 1 above 5e-11. A result in another
		/// state clears the display before the next poll. After ten polls the last value is
		/// returned. The reported energy is half the mean amplitude.
		/// </summary>
		protected double MeasureAmplitude(bool initSwingCenter)
		{
			double amplitude;
			ScopeSourceE scopeEyeScope;
            int repeatCount = 0;

			GetScopeSource(m_CalibrationChannel1.Value, out scopeEyeScope);
			if (m_Dso.Connected)
			{
				m_Dso.SetMathFunction(DsoMathFunctionE.SUBT, DSOFunctionE.FUNCtion1, scopeEyeScope, m_ThresholdDifference.Value);
				m_Dso.ClearDisplay();
				m_Dso.SetResultSendState(true);
			    Thread.Sleep(2000);
				do 
			    { 
					ScopeMeasResult result = m_Dso.GetResult(DsoMeasE.V_amptd, ScopeSourceE.FUNCtion4);
					
					amplitude = result.Mean/2;  
                    if (result.ResultState == 0 || result.ResultState == 1)
					{
						if (amplitude > 5e-11)
						break;
					}
				    else
					{
						m_Dso.ClearDisplay(); 
					}
					Thread.Sleep(2000);
					repeatCount++;
				}while (repeatCount < 10);			

			}
			else
			{
				// Without a scope the value is simulated. For energy 5e-10 and threshold 0.025:
				// 4.95e-10 − 4.75e-12 = 4.9025e-10, floored at zero.
				amplitude = m_EnergyValue.Value * (1-0.01) - (m_ThresholdDifference.Value * 1.9e-10);

				if(amplitude <0)
					amplitude = 0;
			}
			
			return amplitude;
		}
		protected override bool CleanUp(bool sequenceComplete)
		{
			// Turns the e-spike off before the base cleanup.
			m_DPhyEditor.SetESpikeArea(m_TestedChannel.Value.ToString(), DPhyESpikeModeE.OFF, 0.0, m_LPHighThreshold.Value, m_LPLowThreshold.Value);

			return base.CleanUp(sequenceComplete);
		}
		
		private bool InitGraphTable()
		{
			m_GraphTable = new VFGraphTable(TableName);

			m_GraphTable.Caption = TableName;
			m_GraphTable.Title = m_GraphTable.Caption;
			m_GraphTable.SubTitle = "Calibrates the e-Spike Energy";
			
			m_GraphTable.DefineXAxis("Threshold Difference", 
                                     new VFValue(0.0, UnitType.Voltage), 
                                     new VFValue(0.6, UnitType.Voltage), 
                                     -3, ScaleType.Linear);

			// The Y range reaches 1.5 × the maximum set energy, for example 2.25e-9 V·s with the
			// default 1.5e-9.
			m_GraphTable.DefineY1Axis("Measured Energy", 
									 new VFValue(0.0, UnitType.VoltSec), 
                                     new VFValue(m_MaxValue.Value*1.5, UnitType.VoltSec), 
                                     -12, ScaleType.Linear);

            m_GraphTable.AddXColumn("Threshold Difference", 0, 10);
			// One plot per set energy. Its label format must stay identical to the one AddResults
			// uses for AddY.
			for (int i=0; i<m_SetEnergies.Count;i++)
			{
				double energy = m_SetEnergies[i] * 1.0e12;
				m_GraphTable.AddY1Plot("Measured Energy for " + energy.ToString("0") + " pVs", 0, 8, false);
			}

			m_GraphTable.PassFailColumn = TelbeRen.ValiFrame.Data.PassFailColumnType.OneForAllY;

			if (!InitTableData(m_GraphTable))
			{
				Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
				return false;
			}

			AttachViewer(false);

			return true;
		}
	}
}
