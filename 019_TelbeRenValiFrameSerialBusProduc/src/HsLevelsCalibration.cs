/*
 * Calibrates the high-speed level of one C-PHY line (A, B or C, chosen by the type string) on the
 * pattern generator. It sweeps the set level down from the maximum to the minimum in fixed steps
 * and reads each resulting level from an oscilloscope vertical histogram. OnCreate picks that
 * line's existing calibration table and derives the procedure's history state from it. Init checks
 * LP calibration, clears the table and graph, drives all lines to start levels and configures the
 * scope, and SetupSystem loads the line's pattern and timings. Each Step sets and measures one
 * level, appends the pair to the table and graph, and calls NextStep, which lowers m_MeasValue and
 * requests another step until the minimum is reached; the last step then judges and saves the
 * table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.SerialBusProducts.CPhy;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
	/// <summary>
	/// This procedure does the HS Level Calibration procedure. This calibration is done on the HS levels. 
	/// </summary>
	public class HsLevelsCalibration : CPhyProcedure
	{
		/// <summary>
		/// Lower end of the sweep (default -0.1 V). It is also the mid and low level given to every
		/// line in Init, and one end of the midpoint that Step gives to another line.
		/// </summary>
		protected VFValue m_MinValue = new VFValue("Min Level", -0.1, -0.1, 2.0, UnitType.Voltage);
		/// <summary>
		/// Upper end of the sweep and the value Step starts from. The final step also uses it as
		/// the largest allowed gap between set and measured level.
		/// </summary>
		protected VFValue m_MaxValue = new VFValue("Max Level", 0.55, 0.0, 2.0, UnitType.Voltage);
		/// <summary>
		/// Amount NextStep subtracts per step. With the defaults the set values run 0.55, 0.50, …
		/// 0.00, -0.05, -0.10, which gives 14 points.
		/// </summary>
		protected VFValue m_StepSize = new VFValue("Step Size", 0.05, 0.0, 2.0, UnitType.Voltage);
		/// <summary>
		/// Current set level, shared by Step, NextStep, the step message and the offline branch of
		/// FindLpHsEdge.
		/// </summary>
		protected VFValue m_MeasValue = new VFValue("Set Value", 0.0, 0.0, 2.0, UnitType.Voltage);
		protected VFValue m_MeasAmplitude = new VFValue("Meas Value", 0.0, 0.0, 2.0, UnitType.Voltage);
		/// <summary>
		/// Scope channel whose level is measured. Init also maps it to the trigger source.
		/// </summary>
		protected VFInteger m_DsoChannelNormal = new VFInteger("DSO channel Dp", 4, 1, 4);
		protected VFInteger m_DsoChannelComplement = new VFInteger("DSO channel Dn", 2, 1, 4);

		/// <summary>
		/// Cal table to store the cal data
		/// </summary>
		protected VFCalTable1dim m_CalTable;
		protected bool m_UpperIntervalMeasured;
		protected double m_ComplementLevel;
		/// <summary>
		/// Filled in step order, one entry per step. In the final overshoot branch the measured
		/// list can receive an extra 0, so the two lists can differ in length by one.
		/// </summary>
		protected ArrayList m_SetAmplitudes, m_MeasuredAmplitudes;
		protected string m_ChannelName;
		protected string m_Type;
		private ScopeSourceE m_TriggerSource;
		private IVFAgDsoChannel m_DsoChannel;

		public HsLevelsCalibration(int procedureID, CPhyChannelE testedChannel, string type)
			: base(procedureID, testedChannel)
		{
			Name = "HS Level Calibration " + ChannelName + " " + type;
			Description = "This procedure does the calibration of HS levels for the generators.";
			// Only the string "high", in any letter case, sets this flag.
			m_UpperIntervalMeasured = type.ToLower().Equals("high");
			m_AppendDateToName = true;
			m_IsCalibrationProcedure.Value = true;
			m_Type = type;
		}

		public override bool OnCreate()
		{
			if (!base.OnCreate())
			{
				return false;
			}

			Properties.Add(m_MinValue);
			Properties.Add(m_MaxValue);
			Properties.Add(m_StepSize);
			m_DsoChannelNormal.Visibility = VFVisibilityE.EditableInExpertMode;
			Properties.Add(m_DsoChannelNormal);
			m_DsoChannelComplement.Visibility = VFVisibilityE.EditableInExpertMode;
			Properties.Add(m_DsoChannelComplement);

			List<IVFInstrument> requiredInstruments = new List<IVFInstrument>();
			{
				requiredInstruments.Add(m_Dso);
				// The M8000 system is required only outside plug-in mode. An M8190A setup needs
				// two generator units; any other configuration needs one M8195 unit.
				if (!Station.PlugInMode)
				{
					requiredInstruments.Add(Station.M8000System);
				}
				if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
				{
					requiredInstruments.Add(Station.M8190_1System);
					requiredInstruments.Add(Station.M8190_2System);
				}
				else
				{
					requiredInstruments.Add(Station.M8195_1System);
				}
				SetRequiredInstruments(requiredInstruments.ToArray());
			}

			// "A" and "B" select their own tables and any other type selects the C table. This
			// comparison is case-sensitive, unlike the one in the constructor.
			if (m_Type == "A")
			{
				m_CalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.HSLevelA, Offline);
			}
			else if (m_Type == "B")
			{
				m_CalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.HSLevelB, Offline);
			}
			else
			{
				m_CalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.HSLevelC, Offline);
			}

			// A null or empty table leaves the state unchanged. Otherwise the stored table decides
			// whether the procedure shows as not run, passed from history or failed from history.
			if (m_CalTable != null && m_CalTable.Count > 0)
			{
				// A table of exactly two entries is reported as NotRun, without timestamp or
				// monotony check.
				if (m_CalTable.Count == 2)
				{
					State = SequenceTargetStateE.NotRun;
				}
				else
				{
					m_LastCalibrationDate.Value = m_CalTable.TimeStamp;
					Name = Name + "; " + m_LastCalibrationDate;
					// MonotonyY has to be set before CheckMonotony, because the check reads it.
					m_CalTable.MonotonyY = MonotonyType.Decreasing;
					if (m_CalTable.CheckMonotony())
					{
						if (m_CalTable.IsOffline())
						{
							State = SequenceTargetStateE.PassedOfflineHistory;
						}
						else
						{
							State = SequenceTargetStateE.PassedHistory;
						}
					}
					else
					{
						State = SequenceTargetStateE.FailedHistory;
					}
				}
			}

			return true;
		}

		public override string GetConnectionName()
		{
			String error_string = "HS Levels Calibration";
			{
				// ChannelName and type are joined without a space, then " M8190A" or " M8195A" is
				// added depending on the generator configuration.
				error_string += " " + ChannelName + m_Type;
				if (m_CPhyPatternGenerator.Configuration == CPhyConfigE.M8190A)
				{
					error_string += " M8190A";
				}
				else
				{
					error_string += " M8195A";
				}
				return error_string;
			}
		}

		protected override bool Init()
		{
			string str = "HS Levels";
			TableName = str + " Calibration " + m_ChannelName;

			// Set appropriate trigger 
			switch (m_DsoChannelNormal.Value)
			{
				case 1:
					{
						m_TriggerSource = ScopeSourceE.CHANnel1; break;
					}
				case 2:
					{
						m_TriggerSource = ScopeSourceE.CHANnel2; break;
					}
				case 3:
					{
						m_TriggerSource = ScopeSourceE.CHANnel3; break;
					}
				case 4:
					{
						m_TriggerSource = ScopeSourceE.CHANnel4; break;
					}
				default:
					{
						// Channel numbers outside 1–4 fall back to channel 1. MeasureHsLevel and
						// FindLpHsEdge map channels the same way.
						m_TriggerSource = ScopeSourceE.CHANnel1; break;
					}
			}


			// Get the first test channel
			m_DsoChannel = m_Dso.GetChannel(m_DsoChannelNormal.Value);

			// Check if necessary channels are defined
			if (!base.Init())
			{
				return false;
			}

			// Make sure that LP Levels Calibration is completed before starting HS Calibration
			if (CheckLevelsCalibrations(ChannelName, true, false).Count > 0)
			{
				// A non-empty list of missing LP calibrations stops Init before the table is
				// cleared, so the previously loaded data is left intact.
				Log(VFLogSeverityTypeE.Warning, "Missing LP levels calibration. Please run the LP levels calibrations first.");
				return false;
			}


			InitGraphTable();

			// The sweep runs downward, so the first step sets the maximum.
			m_MeasValue.Value = m_MaxValue.Value;
			// Emptying the table here means it holds only this run's points once Step starts
			// appending.
			m_CalTable.Clear();
			m_SetAmplitudes = new ArrayList();
			m_MeasuredAmplitudes = new ArrayList();

			CPhyLevels levels = m_CPhyPatternGenerator.CPhyLevels;

			// Every line starts with its high level at the maximum and its mid and low levels at
			// the minimum. Step later changes only the fields that belong to the swept line and
			// its neighbours.
			levels.V_AHigh = m_MaxValue.Value;
			levels.V_AMid = m_MinValue.Value;
			levels.V_ALow = m_MinValue.Value;
			levels.V_BHigh = m_MaxValue.Value;
			levels.V_BMid = m_MinValue.Value;
			levels.V_BLow = m_MinValue.Value;
			levels.V_CHigh = m_MaxValue.Value;
			levels.V_CMid = m_MinValue.Value;
			levels.V_CLow = m_MinValue.Value;

			m_CPhyPatternGenerator.SetLevels("All", levels, false);
			try
			{
				// A first failure is retried once. A second exception is not caught and leaves
				// Init.
				InitDso();
			}
			catch (Exception)
			{
				// We know the above statement might throw - try once more
				InitDso();
			}
			GenerateStepMessage();

			return true;
		}

		protected override void SetupSystem()
		{
			// Stop the running systems
			StopSystems();

			SetOutputs(false);

			if (m_Type == "A")
			{
				// The type selects which of the three calibration patterns is loaded. Any type
				// other than "A" or "B" loads the third.
				m_CPhyPatternGenerator.GenerateAndLoadCalibrationPattern("xxxxxxxxxxxxxxxxXXXXXXXXXXXXXXXX", "X");

			}
			else if (m_Type == "B")
			{
				m_CPhyPatternGenerator.GenerateAndLoadCalibrationPattern("yyyyyyyyyyyyyyyyYYYYYYYYYYYYYYYY", "Y");
			}
			else
			{
				m_CPhyPatternGenerator.GenerateAndLoadCalibrationPattern("zzzzzzzzzzzzzzzzZZZZZZZZZZZZZZZZ", "Z");
			}


			CPhyTimings timings = m_CPhyPatternGenerator.CPhyTiming;
			// InitDso derives the scope time base from this HS rate.
			timings.HsFrequency = 2.5e9;
			timings.LpFrequency = 10.0e6;
			m_CPhyPatternGenerator.SetTimings(timings);

			InitMipiPatternGenerator();

			SetOutputs(true);
			// Default levels replace the start levels from Init until the first Step sets its own.
			// The 500 ms pause lets the outputs settle before the systems start.
			CPhyLevels levels = Product.DefaultLevels;
			m_CPhyPatternGenerator.SetLevels("All", levels, false);
			Thread.Sleep(500);
			StartSystems(true);
			Product.InitHWSetting = true;
		}

		/// <summary>
		/// Function that initializes the oscilloscope.
		/// </summary>
		private void InitDso()
		{
			m_Dso.Reset();
			double freq = m_CPhyPatternGenerator.CPhyTiming.HsFrequency;
			// Five unit intervals per division, for example 5 / 2.5e9 = 2 ns.
			m_Dso.SetTimeBaseScale(5.0 / freq);
			m_Dso.GetChannel(m_DsoChannelNormal.Value).SetScale(0.4);
			// The waveform center found here becomes the trigger level and, in Step, the split
			// point for the histogram window.
			double center = CenterWaveForm(m_DsoChannelNormal.Value);
			m_Dso.SetTriggerLevel(m_TriggerSource, center);
			m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);
			// Sampling is set to 2e9 on a 50000 series scope and to 4e9 on any other series.
			if (m_Dso.DsoSeries.ToString().Contains("50000_Series"))
			{
				m_Dso.SetSampling(8e5, 2e9);
			}
			else
			{
				m_Dso.SetSampling(8e5, 4e9);
			}

			m_Dso.SetHistogramMode(HistogramModeE.MEASurement);
			m_Dso.ClearDisplay();

			SetupEmbedding();

		}

		/// <summary>
		/// Function that is executed on every step of the procedure. On each step, a different value of Hig/Low will be set on the pattern generator and will be measured on the scope.
		/// </summary>
		protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
		{
			// do base stuff
			if (!base.Step(sequenceStepInfo))
			{
				return false;
			}
			// An abort that is already pending ends the step as successful without touching
			// hardware. An abort raised after SetX returns false instead.
			if (Abort)
			{
				// So that we stop early if we're are in abort mode already
				return true;
			}

			SetX(TableName, new VFValue(m_MeasValue));

			double level = 0.0;

			if (Abort) return false;

			CPhyLevels levels = m_CPhyPatternGenerator.CPhyLevels;
			if (m_Type.Equals("A"))
			{
				// Set and minimum values are compared after rounding to three decimals. This
				// matters because repeated subtraction of 0.05 from 0.55 can land a tiny amount
				// off -0.1, and that value must still count as equal to the minimum.
				if (Math.Round(m_MeasValue.Value, 3) > Math.Round(m_MinValue.Value, 3))
				{
					// For line A, the A and B highs follow the set value, and all three C levels
					// move to the midpoint of set value and minimum, for example (0.55 + -0.1) / 2
					// = 0.225. On the bottom step nothing is changed, and the levels read back are
					// sent again.
					levels.V_AHigh = m_MeasValue.Value;
					levels.V_BHigh = m_MeasValue.Value;
					levels.V_CHigh = (m_MeasValue.Value + m_MinValue.Value) / 2.0;
					levels.V_CMid = (m_MeasValue.Value + m_MinValue.Value) / 2.0;
					levels.V_CLow = (m_MeasValue.Value + m_MinValue.Value) / 2.0;
				}
			}
			else if (m_Type.Equals("B"))
			{
				if (Math.Round(m_MeasValue.Value, 3) > Math.Round(m_MinValue.Value, 3))
				{
					// Line B uses the same scheme rotated: the B and C highs follow the set value,
					// and line A goes to the midpoint.
					levels.V_BHigh = m_MeasValue.Value;
					levels.V_CHigh = m_MeasValue.Value;
					levels.V_AHigh = (m_MeasValue.Value + m_MinValue.Value) / 2.0;
					levels.V_AMid = (m_MeasValue.Value + m_MinValue.Value) / 2.0;
					levels.V_ALow = (m_MeasValue.Value + m_MinValue.Value) / 2.0;
				}
			}
			else
			{
				if (Math.Round(m_MeasValue.Value, 3) > Math.Round(m_MinValue.Value, 3))
				{
					// Line C: the C and A highs follow the set value, and line B goes to the
					// midpoint.
					levels.V_CHigh = m_MeasValue.Value;
					levels.V_AHigh = m_MeasValue.Value;
					levels.V_BHigh = (m_MeasValue.Value + m_MinValue.Value) / 2.0;
					levels.V_BMid = (m_MeasValue.Value + m_MinValue.Value) / 2.0;
					levels.V_BLow = (m_MeasValue.Value + m_MinValue.Value) / 2.0;
				}
			}

			m_CPhyPatternGenerator.SetLevels("All", levels, false);

			// Scale and center are redone on every step because the levels moved, and the new
			// center is passed to MeasureHsLevel.
			m_Dso.GetChannel(m_DsoChannelNormal.Value).SetScale(0.4);
			double center = CenterWaveForm(m_DsoChannelNormal.Value);
			m_Dso.SetTriggerLevel(m_TriggerSource, center);

			if (Math.Round(m_MeasValue.Value, 3) > Math.Round(m_MinValue.Value, 3))
			{
				// Above the minimum the histogram window lies above the center. On the bottom step
				// it lies below. The 0.95 factor only affects the offline value.
				level = MeasureHsLevel(m_DsoChannelNormal.Value, m_MeasValue.Value * 0.95, true, center);
			}
			else
			{
				level = MeasureHsLevel(m_DsoChannelNormal.Value, m_MeasValue.Value * 0.95, false, center);
			}


			// A step fails only when the error exceeds both 40 % of the set value and 0.35 V. For
			// example, set 0.5 and measured 0.1 gives 0.4 > 0.2 and 0.4 > 0.35, so the step stops.
			// For set values at or below zero only the 0.35 V bound matters.
			if (Math.Abs(level - m_MeasValue.Value) > m_MeasValue.Value * 0.4 && Math.Abs(level - m_MeasValue.Value) > 0.35)
			{
				Log(VFLogSeverityTypeE.Warning, "Measured Level deviates from set level by more than 40%. Please check setup (high impedance probes are needed).");
				return false;
			}

			m_MeasAmplitude.Value = level;

			m_SetAmplitudes.Add(m_MeasValue.Value);
			// Points are appended in step order, so X descends through the table.
			m_CalTable.Append(m_MeasValue.Value, m_MeasAmplitude.Value);
			m_MeasuredAmplitudes.Add(m_MeasAmplitude.Value);				// We have to do it like this for the graph
			AddY(TableName, "Measured Level", new VFValue(m_MeasAmplitude.Value, UnitType.Voltage));

			AddResult(TableName, true);

			// NextStep returns false only once the rounded set value is at or below the minimum,
			// so this block runs once, on the last point.
			if (!NextStep())
			{
				// The "equal" case is reached when the steps land exactly on the minimum.
				// Otherwise the last value overshoots it: with step 0.2 from 0.55 the values are
				// 0.55, 0.35, 0.15, -0.05, -0.25, and the else branch runs.
				if (Math.Round(m_MeasValue.Value, 3) >= Math.Round(m_MinValue.Value, 3))
				{
					// The last point is rejected if it differs from its set value by more than the
					// maximum level (0.55 V by default). X is then reset to 0.
					if (Math.Abs(m_MeasValue.Value - m_MeasAmplitude.Value) > m_MaxValue.Value)
					{
						Log(VFLogSeverityTypeE.Warning, "Signal deviates from expected value. Please check connections.");
						AddResult(TableName, false);
						Result.Value = ProcedureResultType.Failed;
						SetX(TableName, new VFValue(0.0, UnitType.Voltage));
					}
					else
					{
						m_CalTable.MonotonyY = MonotonyType.Decreasing;
						// Check if monotonous, then make this the initial caltable
						if (m_CalTable.CheckMonotony())
						{
							Result.Value = ProcedureResultType.Passed;
							m_CalTable.CopyToInitialCalTable();
						}
						else
						{
							Result.Value = ProcedureResultType.Failed;
							Log(VFLogSeverityTypeE.Warning, "Array is not monotonic. Please check measurement data.");
							// A non-monotonic table returns here without a timestamp, without
							// being handed to the generator and without being saved.
							return true;
						}
						// A passing table is stamped, handed to the generator under the line's
						// calibration type, and then saved to station calibration data.
						m_CalTable.TimeStamp = DateTime.Now;
						if (m_Type.Equals("A"))
						{
							m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.HSLevelA, m_CalTable);
						}
						else if (m_Type.Equals("B"))
						{
							m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.HSLevelB, m_CalTable);
						}
						else
						{
							m_CPhyPatternGenerator.SetCalibrationTable(ChannelName, CPhyCalibrationTypeE.HSLevelC, m_CalTable);
						}
						Station.CalData.SaveCalTable(m_CalTable, Offline);
					}
				}
				else
				{
					// Overshoot branch: the table is saved to station data but is not handed to
					// the generator. CheckMonotony uses whatever MonotonyY the table already has,
					// because Decreasing is assigned only after the check.
					AddResult(TableName, true);
					// With a positive minimum and a positive last reading, a 0 is appended to the
					// graph list only.
					if (m_MinValue.Value > 0.0 && level > 0.0)
					{
						m_MeasuredAmplitudes.Add(0);
					}

					if (!m_CalTable.CheckMonotony())
					{
						Result.Value = ProcedureResultType.Failed;
						Log(VFLogSeverityTypeE.Warning, "Array is not monotonic. Please check measurement data.");
					}
					else if (m_CalTable.Count < 5)
					{
						// Fewer than five points fails even when the table is monotonic.
						Result.Value = ProcedureResultType.Failed;
						Log(VFLogSeverityTypeE.Warning, "Not enough data. Please check measurement data.");
					}
					else
					{
						Result.Value = ProcedureResultType.Passed;
						m_CalTable.MonotonyY = MonotonyType.Decreasing;
						m_CalTable.CopyToInitialCalTable();
						m_CalTable.TimeStamp = DateTime.Now;
						Station.CalData.SaveCalTable(m_CalTable, Offline);
					}
				}
			}


			return true;
		}

		/// <summary>
		/// Function that measures the HS Level
		/// </summary>
		protected double MeasureHsLevel(int dsoChannel, double setValue, bool measureHighLevel, double zeroLevel)
		{
			double level;
			// Channel numbers outside 1–4 keep channel 1.
			ScopeSourceE testedOscChannel = ScopeSourceE.CHANnel1;
			switch (dsoChannel)
			{
				case 1:
					testedOscChannel = ScopeSourceE.CHANnel1;
					break;
				case 2:
					testedOscChannel = ScopeSourceE.CHANnel2;
					break;
				case 3:
					testedOscChannel = ScopeSourceE.CHANnel3;
					break;
				case 4:
					testedOscChannel = ScopeSourceE.CHANnel4;
					break;
			}
			if (m_Dso.Connected)
			{
				/* Displaying just the tested Channel */
				m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
				m_Dso.DisplaySource(ScopeSourceE.CHANnel2, false);
				m_Dso.DisplaySource(ScopeSourceE.CHANnel3, false);
				m_Dso.DisplaySource(ScopeSourceE.CHANnel4, false);
				// Only the measured channel stays visible, so the histogram reads that trace
				// alone.
				m_Dso.DisplaySource(testedOscChannel, true);

				/* Setting the Histogram source to TestedChannel */
				m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, dsoChannel);
				Thread.Sleep(500);

				IVFAgDsoChannel dsoChannel_osc = m_Dso.GetChannel(dsoChannel);
				if (measureHighLevel)
				{
					// With scale 0.4 V/div, the window spans 1.6 V: above the center for a high
					// level, below it for a low level.
					m_Dso.SetHistogramVerticalLimits(4.0 * dsoChannel_osc.GetScale() + zeroLevel, zeroLevel);
				}
				else
				{
					m_Dso.SetHistogramVerticalLimits(zeroLevel, -4.0 * dsoChannel_osc.GetScale() + zeroLevel);
				}

				m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);

				/* Clear the display of the scope and wait for the measurement */
				m_Dso.ClearDisplay();
				m_Dso.StartAcquiring();
				// The scope runs for one second before the first read.
				Thread.Sleep(1000);

				/* Read the HsLevel from the scope */
				int cnt = 0;
				do
				{
					// Readings of 10000 or more count as not ready. Up to 10 reads are made, 500
					// ms apart, and if none is ready the last reading is returned anyway.
					level = m_Dso.GetHistogramMostFrequentlyValue();
					if (level < 10000)
					{
						break;
					}
					Thread.Sleep(500);
					cnt++;
				}
				while (cnt < 10);

			}
			else
			{
				// Offline value: with set 0.5 Step passes 0.475, and 0.475 × 0.95 − 0.05 =
				// 0.40125.
				level = setValue * 0.95 - 0.05;
			}

			return level;
		}

		/// <summary>
		/// Moves the mid and low levels of line C (for type C) or of line A (for any other type) to
		/// the minimum, then sends all levels.
		/// </summary>
		private void SetUnusedLineLevels()
		{
			CPhyLevels levels = m_CPhyPatternGenerator.CPhyLevels;
			if (m_Type == "C")
			{
				levels.V_CMid = m_MinValue.Value;
				levels.V_CLow = m_MinValue.Value;
			}
			else {
				levels.V_AMid = m_MinValue.Value;
				levels.V_ALow = m_MinValue.Value;
			}
			m_CPhyPatternGenerator.SetLevels("All", levels, false);
		}

		/// <summary>
		/// For each line other than the one under calibration, looks up in that line's own HS table
		/// the set level whose measured value is 0.0, and drives all three of its levels to that
		/// value. These tables must exist, because they are used without a null check.
		/// </summary>
		private void CenterToZero()
		{
			CPhyLevels levels = m_CPhyPatternGenerator.CPhyLevels;
			double zeroLevel;
			VFCalTable1dim centerCalTable;
			if (m_Type != "A")
			{
				centerCalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.HSLevelA, Offline);
				centerCalTable.GetInitialX(0.0, out zeroLevel);
				levels.V_AHigh = zeroLevel;
				levels.V_AMid = zeroLevel;
				levels.V_ALow = zeroLevel;
			}
			if (m_Type != "B")
			{
				centerCalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.HSLevelB, Offline);
				centerCalTable.GetInitialX(0.0, out zeroLevel);
				levels.V_BHigh = zeroLevel;
				levels.V_BMid = zeroLevel;
				levels.V_BLow = zeroLevel;
			}
			if (m_Type != "C")
			{
				centerCalTable = (VFCalTable1dim)m_CPhyPatternGenerator.GetCalibrationTable(ChannelName, CPhyCalibrationTypeE.HSLevelC, Offline);
				centerCalTable.GetInitialX(0.0, out zeroLevel);
				levels.V_CHigh = zeroLevel;
				levels.V_CMid = zeroLevel;
				levels.V_CLow = zeroLevel;
			}
			m_CPhyPatternGenerator.SetLevels("All", levels, false);
		}
		protected virtual bool NextStep()
		{
			// Rounded, as in Step. While above the minimum the set value drops by one step, the
			// message is refreshed and another step is requested.
			if (Math.Round(m_MeasValue.Value, 3) > Math.Round(m_MinValue.Value, 3))
			{
				m_MeasValue -= m_StepSize.Value;
				GenerateStepMessage();
				FireNextStepRequest();
				return true;
			}
			return false;
		}

		protected double FindLpHsEdge(int dsoChannel)
		{
			double meas;
			ScopeSourceE testedOscChannel = ScopeSourceE.CHANnel1;
			switch (dsoChannel)
			{
				case 1:
					testedOscChannel = ScopeSourceE.CHANnel1;
					break;
				case 2:
					testedOscChannel = ScopeSourceE.CHANnel2;
					break;
				case 3:
					testedOscChannel = ScopeSourceE.CHANnel3;
					break;
				case 4:
					testedOscChannel = ScopeSourceE.CHANnel4;
					break;
			}
			if (m_Dso.Connected)
			{
				// The channel gets an offset of 0.25 V and a scale of 0.125 V/div. A horizontal
				// histogram with a 0.08–0.1 V band and a ±200 ns window returns the most frequent
				// time at which the trace crosses that band.
				double OCV = 0.125;
				/* Displaying just the tested Channel */
				m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
				m_Dso.DisplaySource(ScopeSourceE.CHANnel2, false);
				m_Dso.DisplaySource(ScopeSourceE.CHANnel3, false);
				m_Dso.DisplaySource(ScopeSourceE.CHANnel4, false);
				m_Dso.DisplaySource(testedOscChannel, true);

				/* Setting the Histogram source to TestedChannel */
				m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, dsoChannel);
				/* Setting time scales */
				m_Dso.SetHistogramAxis(HistogramAxisE.HORizontal);

				/* Configuring the offset */
				m_Dso.GetChannel(dsoChannel).SetOffset(OCV * 2.0);

				m_Dso.GetChannel(dsoChannel).SetScale(OCV);

				/* Computing the histogram limits */
				m_Dso.SetHistogramVerticalLimits(0.1, 0.08);

				m_Dso.SetHistogramHorizontalLimits(-2e-7, 2e-7);
				Thread.Sleep(500);

				/* Clear the display of the scope and wait for the measurement */
				m_Dso.ClearDisplay();
				// A single acquisition is made, followed by an 800 ms wait before the read.
				m_Dso.AcquireOnce();
				Thread.Sleep(800);

				/* Read the edge position from the scope */
				meas = m_Dso.GetHistogramMostFrequentlyValue();
			}
			else
			{
				// Offline this returns m_MeasValue × 0.95 − 0.05, the same formula used in
				// MeasureHsLevel.
				meas = m_MeasValue.Value * 0.95 - 0.05;
			}

			return meas;
		}

		protected override bool CleanUp(bool sequenceComplete)
		{
			// Outputs are turned back on before base cleanup runs.
			SetOutputs(true);
			return base.CleanUp(sequenceComplete);
		}

		/// <summary>
		/// Function that clears the result graph and initializes it again.
		/// </summary>
		private bool InitGraphTable()
		{
			VFGraphTable graphTable = new VFGraphTable(TableName);
			graphTable.Caption = TableName + " " + m_Type;
			graphTable.Title = graphTable.Caption;
			graphTable.SubTitle = "Calibrates the Generator HS Level";
			// The X axis spans min − 0.1 to just below max + 0.1 (with defaults, -0.2 to about
			// 0.65 V). The Y axis spans min − 0.2 to max + 0.2 (-0.3 to about 0.75 V).
			graphTable.DefineXAxis("Set Level", new VFValue(m_MinValue.Value - 0.1, UnitType.Voltage), m_MaxValue + 0.1 - 0.00000000001, -3, ScaleType.Linear);
			graphTable.DefineY1Axis("Measured Level", new VFValue(m_MinValue.Value - 0.2, UnitType.Voltage), new VFValue(m_MaxValue.Value + 0.2 - 0.00000000001, UnitType.Voltage), -3, ScaleType.Linear);
			graphTable.AddY1Plot("Measured Level", 0, UnitType.Voltage, false);
			graphTable.AddXColumn("Set Level", 0, UnitType.Voltage);
			graphTable.PassFailColumn = PassFailColumnType.OneForAllY;

			// If the table cannot be set up, a warning is logged and false is returned before a
			// viewer is attached.
			if (!InitTableData(graphTable))
			{
				Log(VFLogSeverityTypeE.Warning, "Could not initialize graph table \"{0}\"", graphTable.Name);
				return false;
			}
			AttachViewer(false);
			return true;
		}

		/// <summary>
		/// Function that displays the HS level set in the current step.
		/// </summary>
		private void GenerateStepMessage()
		{
			// Shows the current set value, so it is refreshed in Init and after every decrement in
			// NextStep.
			StepMessage = "Calibrating HS Level = " + m_MeasValue.ToFormattedNumberString() + ";";
		}
	}
}
