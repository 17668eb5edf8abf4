namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
	using System;
	using System.ComponentModel;
	using System.Collections;

	using TelbeRen.ValiFrame.Base;
	using TelbeRen.ValiFrame.Log2;
	using TelbeRen.ValiFrame.Data;
	using TelbeRen.ValiFrame.Sequence;
	using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
	using TelbeRen.ValiFrame.Instruments;

    /// <summary>
	/// Calibration Procedure for the LP Levels. It uses the MipiDso Instrument for communication
	/// with the oscilloscope.
	/// </summary>
	public class LpLevelsCalibration : MipiProcedure
	{		
		protected VFCalTable2dim[] m_CalTablesHigh;
		protected VFCalTable2dim[] m_CalTablesLow;

		protected bool m_UpperIntervalMeasured;

		protected double m_ComplementLevel;
		
		protected ArrayList m_SetAmplitudesH;
		protected ArrayList m_SetAmplitudesL;
		protected ArrayList m_SetComplementsH;
		protected ArrayList m_SetComplementsL;
		
		protected ArrayList m_MeasuredAmplitudesHP;
		protected ArrayList m_MeasuredAmplitudesHN;
		protected ArrayList m_MeasuredAmplitudesLP;
		protected ArrayList m_MeasuredAmplitudesLN;

		protected VFValue m_MinValue = new VFValue("Min Level", 0.050, UnitType.Voltage);
		protected VFValue m_MaxValue = new VFValue("Max Level", 0.500, UnitType.Voltage);
		protected VFValue m_MinComplement = new VFValue("Min Complement", 0.050, UnitType.Voltage);
		protected VFValue m_MaxComplement = new VFValue("Max Complement", 0.500, UnitType.Voltage);
		protected VFValue m_StepSize = new VFValue("Step Size", 0.300, 0.010, 1.0, UnitType.Voltage);
		protected VFValue m_MeasValue = new VFValue("Set Value", 0.000, UnitType.Voltage);
		protected VFValue m_MeasAmplitude = new VFValue("Meas Value", 0.000, UnitType.Voltage);
		protected VFValue m_SwingCenter = new VFValue("Center of Swing", 0.000, UnitType.Voltage);
		protected VFInteger m_DsoChannelNormal = new VFInteger("DSO channel Dp", 1);
		protected VFInteger m_DsoChannelComplement = new VFInteger("DSO channel Dn", 2);

		protected string m_ChannelName;
		string m_ModuleName;
		string m_GeneratorName;
		
		//************************************************************************************
		// Constructors
		//************************************************************************************
		/// <summary>
		/// Default Constructor. 
		/// </summary>
		public LpLevelsCalibration(int procedureID, MipiChannelE testedChannel) : base(procedureID, testedChannel)
		{					
			Name = "LP Level Calibration " + testedChannel;
			Description ="This procedure does the calibration of levels for the generators.";

			m_MinValue = new VFValue("Min LP High Level", 0.700, -2, 2.0, UnitType.Voltage);
			m_MaxValue = new VFValue("Max LP High Level", 1.300, -2, 2.0, UnitType.Voltage);
			m_MinComplement = new VFValue("Min LP Low Level", 0.000, -2, 2.0, UnitType.Voltage);
			m_MaxComplement = new VFValue("Max LP Low Level", 0.600, -2, 2.0, UnitType.Voltage);

			m_AppendDateToName = true;
			m_IsCalibrationProcedure.Value = true;
		}

		/// <summary>
		/// Called when the procedure is created in the procedure editor once you click Okay in the 
		/// "add procedure" dialog. If you have to derive your own Procedure call all parent OnCreate
		/// Methods first!!
		/// <seealso cref="OnCreate"/>
		/// </summary>
		/// <returns><b>True</b> if the procedure has been initialized correctly<br>
		/// <b>False</b> if any error occured</br></returns>
		public override bool OnCreate()
		{
			if (!base.OnCreate())
				return false;

			m_ChannelName = ChannelName;
			GetModuleAndGeneratorString(m_ChannelName, out m_ModuleName, out m_GeneratorName);

			Properties.Add(m_MinValue);
			Properties.Add(m_MaxValue);
			Properties.Add(m_MinComplement);
			Properties.Add(m_MaxComplement);

			Properties.Add(m_StepSize);

			m_DsoChannelNormal.Visibility = VFVisibilityE.Editable;
			Properties.Add(m_DsoChannelNormal);
			m_DsoChannelComplement.Visibility = VFVisibilityE.Editable;
			Properties.Add(m_DsoChannelComplement);

			m_UseSwingCalibration.SetValueAndDefault(false);

			m_MinValue.ValueChanged += new EventHandler(CheckChangedLevelValue);
			m_MaxValue.ValueChanged += new EventHandler(CheckChangedLevelValue);
			m_MinComplement.ValueChanged += new EventHandler(CheckChangedLevelValue);
			m_MaxComplement.ValueChanged += new EventHandler(CheckChangedLevelValue);
			m_StepSize.ValueChanged += new EventHandler(CheckChangedLevelValue);

			if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
			{
				if (Station.PlugInMode)
					SetRequiredInstruments(Station.M8190_1System, Station.M8190_2System, m_Dso);
				else
					SetRequiredInstruments(Station.M8000System, Station.M8190_1System, Station.M8190_2System, m_Dso);
			}
			else
			{
				VFAgM8195A module = GetModuleFromName(m_ModuleName);
				if (Station.PlugInMode)
					SetRequiredInstruments(module, m_Dso);
				else
					SetRequiredInstruments(Station.M8000System, module, m_Dso);
			}

			// prepare every calibration table 
			m_CalTablesLow = (VFCalTable2dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.LowLevelLp);
			m_CalTablesHigh = (VFCalTable2dim[])Station.GetCalibrationTable(ChannelName, MipiCalibrationTypeE.HighLevelLp);

			// prepare calibration data for current time
			if (m_CalTablesLow[0] != null && m_CalTablesLow[0].ContainsInitialData() && m_CalTablesHigh[0] != null && m_CalTablesHigh[0].ContainsInitialData())
			{
				double settedNormalLowValue, settedNormalHighValue, settedComplementLowValue, settedComplementHighValue;
				double normalAmplitudeLow, normalAmplitudeHigh, complementAmplitudeLow, complementAmplitudeHigh;

				// Check the first entry of the low and high level normal cal tables
				m_CalTablesLow[0].Get(1, 1, out settedNormalLowValue, out normalAmplitudeLow, out settedComplementLowValue);
                m_CalTablesHigh[0].Get(1, 1, out settedNormalHighValue, out normalAmplitudeHigh, out settedComplementHighValue);

                // A table holding two points that are all zero counts as an unmeasured default, so
                // the state is left as not reached instead of reporting a stale date.
                if ((m_CalTablesLow[0].CountX == 2 && settedNormalLowValue == 0 &&
                     normalAmplitudeLow == 0 && settedComplementLowValue == 0) ||
                    (m_CalTablesHigh[0].CountX == 2 && settedNormalHighValue == 0 &&
                     normalAmplitudeHigh == 0 && settedComplementHighValue == 0))
                {
                    // emulate unknown values
                    State = SequenceTargetStateE.NotRun;
                }
                else
                {
                    // set last cal date
                    m_LastCalibrationDate.Value = m_CalTablesLow[0].TimeStamp;
                    Name += "; " + m_LastCalibrationDate.ToString();

                    // check data monotony: the sweep fills the tables downward (1.3 V to 0.7 V,
                    // low levels from their maximum) and InitCalTables makes them decreasing, so
                    // y decreases (Increasing refused every stored table).
                    m_CalTablesLow[0].MonotonyY = MonotonyType.Decreasing;
                    m_CalTablesHigh[0].MonotonyY = MonotonyType.Decreasing;

                    // Both normal tables must follow the downward sweep; otherwise the stored
                    // calibration is marked invalid.
                    if (m_CalTablesLow[0].CheckMonotony() && m_CalTablesHigh[0].CheckMonotony())
                    {
                        // Tables produced without hardware are flagged as not current even when
                        // monotonic.
                        if (m_CalTablesLow[0].IsOffline() || m_CalTablesHigh[0].IsOffline())
                            State = SequenceTargetStateE.FailedHistory;
                        else
                            State = SequenceTargetStateE.PassedHistory;
                    }
                    else
                    {
                        State = SequenceTargetStateE.FailedHistory;
                    }
                }
			}

			return true;
		}

		/// <summary>
		/// Called when the edited property has changed.
		/// </summary>
		internal void CheckChangedLevelValue(object sender, EventArgs e)
		{
			if (m_MinValue.Value > m_MaxValue.Value)
			{
				Log(VFLogSeverityTypeE.Warning, "LP high level minimum value is greater than LP high level maximum value. Values reset to default");

				m_MinValue.Value = m_MinValue.Default;
				m_MaxValue.Value = m_MaxValue.Default;
			}

			if (m_MinComplement.Value > m_MaxComplement.Value)
			{
				Log(VFLogSeverityTypeE.Warning, "LP low level minimum value is greater than LP low level maximum value. Values reset to default");

				m_MinComplement.Value = m_MinComplement.Default;
				m_MaxComplement.Value = m_MaxComplement.Default;
			}

			// The low-level range must lie wholly below the high-level range; if they overlap,
			// both touching limits fall back to their defaults.
			if (m_MaxComplement.Value > m_MinValue.Value)
			{
				Log(VFLogSeverityTypeE.Warning, "Max LP low level greater than minimum LP high level. Values reset to default");

				m_MaxComplement.Value = m_MaxComplement.Default;
				m_MinValue.Value = m_MinValue.Default;
			}
		}

		protected override void ModifyConnectionSetupText(VFConnectionSetup cs)
		{
			string desc = cs.Description;
			// The description must contain the separator twice; each part after it starts with the
			// old channel digit, which Substring(1) drops before the configured channel is
			// inserted.
			string[] eS = desc.Split(new string[] { " Oscilloscope, Channel " }, StringSplitOptions.None); ;
			desc = eS[0] + " Oscilloscope, Channel " + m_DsoChannelNormal.Value + eS[1].Substring(1) + " Oscilloscope, Channel " + m_DsoChannelComplement.Value + eS[2].Substring(1);
			// The note about changed channels is added once only, guarded by the Contains check,
			// since this method may run more than once on the same description.
			if (m_DsoChannelNormal.Value != 1 || m_DsoChannelComplement.Value != 2)
			{
				if (!(desc.Contains("The default calibration channels are changed")))
				{
					desc = desc + " \\par The default calibration channels are changed. Connection diagram doesn't correspond to the changes. Pleae connect to the proper oscilloscope channels based on the text described above.";
				} 
			}
			cs.Description = desc;
		}

		/// <summary>
		/// This procedure is used to ask the procedure for a connection name. It is 
		/// used by the default connection diagram drawing.
		/// </summary>
		/// <returns>The Connection Name</returns>
		public override string GetConnectionName()
		{
			string s = "LP Levels Calibration ";
			if (m_ParBertConfiguration == MipiParBERTConfigE.M8190A)
			{
				s += ChannelName;
				s += " M8190A";
			}
			else
			{
				s += (m_ModuleName + " " + m_GeneratorName);
				s += " M8195A";
			}
			return s;
		}

        private bool CheckConfigurationChanged(double calTableCount, double thirdRowValue)
        {     
 
            // A setup other than M8190A only needs at least four entries in the output
            // amplification table; fewer means the table came from another configuration.
            if ((m_ParBertConfiguration != MipiParBERTConfigE.M8190A) && (calTableCount < 4))
            {
                return true;
            }

            // A third entry of zero in such a setup counts as missing data when the module check
            // also holds.
            if ((m_ParBertConfiguration != MipiParBERTConfigE.M8190A) && (thirdRowValue == 0.0 && CheckM8195Config(m_ModuleName)))
            {
                return true;       
            }

            return false;
        }

		/// <summary>
		/// Checks if the required output amplifier calibration is available.
		/// </summary>
		private bool CheckRequiredCalibration()
		{
			VFCalTable1dim[] outputAmplificationCalTable = (VFCalTable1dim[])Station.GetCalibrationTable(GetChannelIndexFromModule(m_ModuleName).ToString(),
				MipiCalibrationTypeE.OutputAmplifier);

			if (outputAmplificationCalTable == null)
			{
				GetModuleAndGeneratorString(ChannelName, out m_ModuleName, out m_GeneratorName);
				Log(VFLogSeverityTypeE.Critical, "Output Amplifier Calibration missing for " + m_ModuleName + " " + m_GeneratorName);
				return false; ;
			}

			double chSetValue, amplitudeValue;
			double outputAmplitudeHipMismatch = 0;
			
            outputAmplificationCalTable[0].Get(0, out chSetValue, out amplitudeValue);

			// The third entry is read only for the mixed configuration and only when the table has
			// more than two entries; otherwise the value stays 0.
			if ((m_ParBertConfiguration == MipiParBERTConfigE.M8195A) && (outputAmplificationCalTable[0].Count > 2))
			{
				outputAmplificationCalTable[0].Get(2, out outputAmplitudeHipMismatch, out amplitudeValue);
			}

			if ((outputAmplificationCalTable != null && (outputAmplificationCalTable[0].MaxSize == 0)) ||
				CheckConfigurationChanged(outputAmplificationCalTable[0].Count, outputAmplitudeHipMismatch))
			{
				GetModuleAndGeneratorString(ChannelName, out m_ModuleName, out m_GeneratorName);
				Log(VFLogSeverityTypeE.Critical, "Output Amplifier Calibration missing for " + m_ModuleName + " " + m_GeneratorName);
				return false;
			}

			if (outputAmplificationCalTable[0].IsOffline() && !Offline)
			{
				GetModuleAndGeneratorString(ChannelName, out m_ModuleName, out m_GeneratorName);
				Log(VFLogSeverityTypeE.Critical, "Online Output Amplifier Calibration missing for " + m_ModuleName + " " + m_GeneratorName);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Called when before the procedure is called the first time on RunSequence()
		/// and before OnStandby() is called. Cancel event is reset here.
		/// If you have anything to initialize or change in your procedure for this call you should 
		/// do it here. Hardware should be accessed from within the RunSequence Event because of the 
		/// possibilty of multi threading.
		/// </summary>
		/// <returns><b>True</b> if the procedure is ready to be run, <b>False</b> 
		/// if an unrecoverable error occured and the procedure shoul d be aborted.</returns>
		protected override bool Init()
		{
			TableName = "LP Levels Calibration " + m_ChannelName;

			m_DsoChannelNormal.Value = (int)m_CalibrationChannel1.Value;
			m_DsoChannelComplement.Value = (int)m_CalibrationChannel2.Value;

			// check if the required calibration data is already available
			// on MIPI Board Bert emulation, there a re separate calibration tables for each channel.
			if (!CheckRequiredCalibration() || (m_DsoChannelNormal.Value == m_DsoChannelComplement.Value))
			{
				if (m_DsoChannelNormal.Value == m_DsoChannelComplement.Value)
					Log(VFLogSeverityTypeE.Critical, "Calibration channels for normal and complement need to be different.");

				InitResults();
				// The log context is the result name up to the first ';' plus its last character.
				VFLog2.Instance.SetLogContext(Result.Name.Split(';')[0] + Result.Name[Result.Name.Length-1]);
				return false;
			}

			if (!base.Init())
				return false;

			if (Abort)
				return false;

			/// initialize calibration table for High and Low Level
			InitGraphTable();

			/// reset current level
			m_MeasValue.Value = m_MaxValue.Value;

			/// reset values
			m_UpperIntervalMeasured = false;

			/// clear calibration tables
			m_CalTablesLow[0].Clear();
			m_CalTablesLow[1].Clear();
			m_CalTablesHigh[0].Clear();
			m_CalTablesHigh[1].Clear();

			/// clear arraylists
			m_SetAmplitudesH = new ArrayList();
			m_MeasuredAmplitudesHP = new ArrayList();
			m_MeasuredAmplitudesHN = new ArrayList();
			m_SetAmplitudesL = new ArrayList();
			m_MeasuredAmplitudesLP = new ArrayList();
			m_MeasuredAmplitudesLN = new ArrayList();

			/// set init value for swing center
			m_SwingCenter.Value = m_MeasValue.Value / 2;

			// init must need to be done two times to initialize calibration correctly
			try
			{
				InitDso();
			}
			catch (Exception)
			{
				// init the dso twice time. when it is initialized the first time, calibration data
				// is incorrect
				InitDso();
			}

			// initalize current parameters
			m_ComplementLevel = m_MaxComplement.Value;

			// set step message
			GenerateStepMessage();
			// set the starting point for calibration table
			SetX(TableNameH, new VFValue(m_MeasValue));
			SetX(TableNameL, new VFValue(m_MeasValue));

			return true;
		}

		/// <summary>
		/// Setup the whole system for this procedure
		/// </summary>
		protected override void SetupSystem()
		{
			StopSystems();
			m_DPhyEditor.ResetParameters();

			// Set Burst Setup and Editor
			m_DPhyEditor.SetBurstLpData("");
			
			m_DPhyEditor.SetBurstHsData("0xAA, 0xAA");
			
			MipiTimings dt = new MipiTimings();
			dt.HsFrequency = (double)Product.HsFrequencies.Value[0];
			dt.LpFrequency = Product.LpFrequency.Value;
			dt.T_ClockPost = 0.5e-6;
			dt.T_ClockPre = 0;
			dt.T_ClockPrepare = (m_TestedChannel.Value.ToString().StartsWith("Clock")) ? 0.5e-6 : 0;
			dt.T_ClockTrail = 0.5e-6;
			dt.T_ClockZero = 0;
			dt.T_HsPrepare = 0.5e-6;
			dt.T_HsTrail = 0;
			dt.T_HsZero = 0;
			dt.Mode = MipiModeE.ContinuousBurst;

			m_DPhyEditor.SetTimings(dt);

			Product.ClockDataSkewValid = false;

			MipiLevels level = new MipiLevels();
			// A fixed 0 V to 1.2 V LP level is used only for the alignment; each step sets its own
			// levels.
			level.SetLevels(0.0, 1.2, 0.0, 0.0);
			m_DPhyEditor.SetLevels("All", level, false);

			// Without a completed alignment the procedure aborts before Apply.
			if (!AlignClockData())
			{
				Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
				FireAbortRequest();
				return;
			}

			if (!Apply())
			{
				Log(VFLogSeverityTypeE.Critical, "Setup System failed");
				FireAbortRequest();
			}

			Product.InitHWSetting = true;
		}

		/// <summary>
		/// Initializes the oscilloscope.
		/// </summary>
		private void InitDso()
		{
			m_Dso.Reset();
			double lpFrequency = Product.LpFrequency.Value;

			// Set the histogram on LP Signal
            DsoTriggerSourceE triggerSource;
            GetTriggerSource(m_CalibrationChannel1.Value, out triggerSource);

            ScopeSourceE source;
            GetScopeSource(m_CalibrationChannel1.Value, out source);

			m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
            m_Dso.DisplaySource(source, true);

			VFTriggerEdgeSetup triggerEdge =
				new VFTriggerEdgeSetup(triggerSource, DsoTriggerSlopeE.POSitive);

			// Two LP bit periods per division; e.g. a 10 MHz LP frequency gives 200 ns per
			// division.
			m_Dso.SetTimeBaseScale(2.0 / lpFrequency);
			m_Dso.SetTimeBasePosition(0);
			m_Dso.SetTriggerEdgeMode(triggerEdge);

			((IVFScopeInputChannel)m_Dso.GetChannel(m_DsoChannelNormal.Value)).SetScale(0.5);			
			m_Dso.SetTriggerLevel(source, 0.65);
			CenterWaveForm(m_DsoChannelNormal.Value);

			((IVFScopeInputChannel)m_Dso.GetChannel(m_DsoChannelComplement.Value)).SetScale(0.5);			
			CenterWaveForm(m_DsoChannelComplement.Value);

			m_Dso.SetTriggerSweep(DsoTriggerSweepE.TRIG);

			// 3rd gerenation C-Series does have a higher upper bandwidth limit that needs
			// higher sampling rates
			if (m_Dso.DsoSeries.ToString().Contains("50000_Series"))
			{
				// Set sampling rate to 2 GSa (dso bandwidth to 2GHz)
				m_Dso.SetSampling(800e3, 2e9);
			}
			else
			{
				// Set sampling rate to 4 GSa (dso bandwidth to 4GHz)
				m_Dso.SetSampling(800e3, 4e9);				
			}

			m_Dso.SetHistogramMode(HistogramModeE.WAVeforms);

			m_Dso.ClearDisplay();

			SetupEmbedding();
		}

		/// <summary>
		/// Called by the procedure editor after Measure() has been called (it not always will). Your procedures shuts down its
		/// hardware and its done!
		/// </summary>
		/// <returns><b>True</b> if the procedure could be shut down successfully<br></br><b>False</b>
		/// if an error occured and stop could not be performed successfully.</returns>	
		protected override bool CleanUp(bool sequenceComplete)
		{
			Product.ClockDataSkewValid = false;
			return base.CleanUp(sequenceComplete);
		}

		/// <summary>
		/// Perform a single calibration step
		/// </summary>
		protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
		{
			if (!base.Step(sequenceStepInfo))
				return false;

			if (Abort)
				return true;

			double amplitudeNormal = 0;
			double amplitudeComplement = 0;
			double scale, offset, maxLevel, minLevel;

            if (Abort)
				return false;
			
			/// stop the systems
			StopSystems();

			/// configure the LP levels
			MipiLevels levels = new MipiLevels();
			levels.V_OHp = m_MeasValue.Value;
			levels.V_OHn = m_MeasValue.Value;
			levels.V_OLp = m_ComplementLevel;
			levels.V_OLn = m_ComplementLevel;

			levels.V_ODp = 0;
			levels.V_ODn = 0;

			// The differential swing is zero, so the common-mode level is always 0.2 V here.
			levels.V_CMTXp = 0.2 + (levels.V_ODp / 4);
			levels.V_CMTXn = 0.2 + (levels.V_ODn / 4);
					
			m_DPhyEditor.SetLevels("All", levels, false);
			

			/// apply settings
			if (!Apply())
			{
				Log(VFLogSeverityTypeE.Critical, "Measurement values cannot be applied");
				return false;
			}

            DsoTriggerSourceE triggerSource;
            GetTriggerSource(m_CalibrationChannel1.Value, out triggerSource);

            ScopeSourceE triggerChannel;
            GetScopeSource(m_CalibrationChannel1.Value, out triggerChannel);

			// The scale and offset found here on the trigger channel are reused for the complement
			// channel further down, so this call must stay ahead of both measurement blocks.
			AutoScaleChannel(triggerChannel, 2, out scale, out offset, out maxLevel, out minLevel);
			// Trigger at 85 % of the measured swing; e.g. max 1.2 V and min 0.0 V give 1.2 - 0.18
			// = 1.02 V.
			m_Dso.SetTriggerLevel(triggerChannel, maxLevel - ((maxLevel - minLevel) / 10 * 1.5));
			
			// analyze level on normal channel
			amplitudeNormal = MeasureLevel(m_DsoChannelNormal.Value, m_MeasValue.Value + 0.10 * m_ComplementLevel, -0.8e-6, -0.10e-6);

			if (m_TestedChannel.Value.ToString().StartsWith("Clock"))
			{
				// The time base is halved only for the low-level window and doubled back right
				// after, so the scale read by the next step's high-level measurement is unchanged.
				// Keep the halving and doubling paired.
				m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() / 2);
					
				// analyze level on normal channel
				amplitudeComplement = MeasureLevel(m_DsoChannelNormal.Value, m_ComplementLevel + 0.10 * m_MeasValue.Value, 0.25e-7, 4 * m_Dso.GetTimeBaseScale());

				m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() * 2);
			}
			else
			{
				m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() / 2);

				// analyze level on normal channel
				amplitudeComplement = MeasureLevel(m_DsoChannelNormal.Value, m_ComplementLevel + 0.10 * m_MeasValue.Value, 0.1e-6, 0.45e-6);

				m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() * 2);
			}

			// Accept the pair only if the high reading is within 30 % of the set high level plus
			// 0.1 V and the low reading within 0.30 V absolute of the set low level; e.g. set 1.3
			// V allows 1.3 ± 0.42 V on the high side. The log text names a different limit than
			// the code uses.
			if (Math.Abs((amplitudeNormal - m_MeasValue.Value) / (m_MeasValue.Value + 0.10)) > 0.30 ||
				Math.Abs(amplitudeComplement - m_ComplementLevel) > 0.30)
			{
				Log(VFLogSeverityTypeE.Critical, "Measured Level deviates from set level by more than 0.2V. Please check setup (high impedance probes are needed).");
				return false;
			}

			// safe current measured value
			m_MeasAmplitude.Value = amplitudeNormal;
			m_SetAmplitudesL.Add(m_ComplementLevel);
			m_SetAmplitudesH.Add(m_MeasValue.Value);
			m_MeasuredAmplitudesHP.Add(m_MeasAmplitude.Value);
			m_MeasuredAmplitudesLP.Add(amplitudeComplement);
			
			// write results to the table
			AddY(TableNameH, "Measured Normal for LP Low Level= " + Math.Round(m_ComplementLevel, 3) * 1000, new VFValue(m_MeasAmplitude.Value, UnitType.Voltage));
			AddY(TableNameL, "Measured Normal for LP Low Level= " + Math.Round(m_ComplementLevel, 3) * 1000, new VFValue(amplitudeComplement, UnitType.Voltage));

			((IVFScopeInputChannel)m_Dso.GetChannel(m_DsoChannelComplement.Value)).SetOffset(offset);
			((IVFScopeInputChannel)m_Dso.GetChannel(m_DsoChannelComplement.Value)).SetScale(scale);

			// analyze level on complement channel
			amplitudeNormal = MeasureLevel(m_DsoChannelComplement.Value, m_MeasValue.Value + 0.10 * m_ComplementLevel, -0.8e-6, -0.10e-6);

			if (m_TestedChannel.Value.ToString().StartsWith("Clock"))
			{
				m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() / 2);

				// analyze level on normal channel
				amplitudeComplement = MeasureLevel(m_DsoChannelComplement.Value, m_ComplementLevel + 0.10 * m_MeasValue.Value, 0.15e-6, 4 * m_Dso.GetTimeBaseScale());

				m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() * 2);
			}
			else
			{
				m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() / 2);

				// analyze level on normal channel
				amplitudeComplement = MeasureLevel(m_DsoChannelComplement.Value, m_ComplementLevel + 0.10 * m_MeasValue.Value, 0.1e-6, 0.45e-6);

				m_Dso.SetTimeBaseScale(m_Dso.GetTimeBaseScale() * 2);
			}

			if (Math.Abs((amplitudeNormal - m_MeasValue.Value) / (m_MeasValue.Value + 0.10)) > 0.30 ||
				Math.Abs(amplitudeComplement - m_ComplementLevel) > 0.30)
			{
				Log(VFLogSeverityTypeE.Critical, "Measured Level deviates from set level by more than 0.2V. Please check setup (high impedance probes are needed).");
				return false;
			}

			// safe current measured value
			m_MeasAmplitude.Value = amplitudeNormal;
			m_MeasuredAmplitudesHN.Add(m_MeasAmplitude.Value);
			m_MeasuredAmplitudesLN.Add(amplitudeComplement);
			
			// write results to the table
			AddY(TableNameH, "Measured Complement for LP Low Level= " + Math.Round(m_ComplementLevel, 3) * 1000, new VFValue(m_MeasAmplitude.Value, UnitType.Voltage));
			AddY(TableNameL, "Measured Complement for LP Low Level= " + Math.Round(m_ComplementLevel, 3) * 1000, new VFValue(amplitudeComplement, UnitType.Voltage));

			// set next steps value
			if (!NextStep())
			{
				if (Math.Round(m_MeasValue.Value, 3) >= Math.Round(m_MinValue.Value, 3))
				{
					// A final distance from set value larger than the maximum high level is
					// treated as a lost signal; the tables are not written in that case.
					if (Math.Abs(m_MeasValue.Value - m_MeasAmplitude.Value) > m_MaxValue.Value)
					{
						// signal deviates
						Log(VFLogSeverityTypeE.Critical, "Signal deviates from expected value. Please check connections.");					
						
						/// write results to the table
						AddResult(TableNameH, false);
                        Result.Value = ProcedureResultType.Failed;

						SetX(TableName, new VFValue(0, UnitType.Voltage));
						AddY(TableName, "Measured Normal for " + Math.Round(m_ComplementLevel, 3) * 1000, new VFValue(m_MeasAmplitude.Value, UnitType.Voltage));
						AddResult(TableNameL, false);
					}
					else
					{
						// prepare a new cal Step --> restart measuring
						AddResult(TableNameH, true);
						AddResult(TableNameL, true);

						// An empty table needs the first column or row, which also stores the set
						// low levels as its axis; later calls add only measured values, so the set
						// low levels must match in count and order for every high level.
						if (m_CalTablesHigh[0].CountY == 0)
						{
							m_CalTablesHigh[0].AppendFirstColumn(m_MeasValue.Value, m_SetAmplitudesL, m_MeasuredAmplitudesHP);
							m_CalTablesHigh[1].AppendFirstColumn(m_MeasValue.Value, m_SetAmplitudesL, m_MeasuredAmplitudesHN);
						}
						else
						{
							m_CalTablesHigh[0].AppendFurtherColumn(m_MeasValue.Value, m_MeasuredAmplitudesHP);
							m_CalTablesHigh[1].AppendFurtherColumn(m_MeasValue.Value, m_MeasuredAmplitudesHN);
						}

						if (m_CalTablesLow[0].CountY == 0)
						{
							m_CalTablesLow[0].AppendFirstRow(m_MeasValue.Value, m_SetAmplitudesL, m_MeasuredAmplitudesLP);
							m_CalTablesLow[1].AppendFirstRow(m_MeasValue.Value, m_SetAmplitudesL, m_MeasuredAmplitudesLN);
						}
						else
						{
							m_CalTablesLow[0].AppendFurtherRow(m_MeasValue.Value, m_MeasuredAmplitudesLP);
							m_CalTablesLow[1].AppendFurtherRow(m_MeasValue.Value, m_MeasuredAmplitudesLN);
						}

						// The per-column lists are emptied only after they have been stored, so
						// each high level starts a fresh set of readings; the set-level list for
						// the low side keeps growing but is read only on the first append.
						m_MeasuredAmplitudesHP.Clear();
						m_MeasuredAmplitudesHN.Clear();
						m_MeasuredAmplitudesLP.Clear();
						m_MeasuredAmplitudesLN.Clear();

						// The low level restarts at its maximum, and the high level steps down, so
						// the sweep goes high-to-low in both axes.
						m_ComplementLevel = m_MaxComplement.Value;
						
						// decrease Level
						m_MeasValue.Value -= m_StepSize.Value;

						// Rounding to millivolts keeps floating-point drift from the repeated
						// subtraction from dropping the last step; e.g. 1.3 - 0.3 - 0.3 gives 0.7
						// only after rounding.
						if (Math.Round(m_MeasValue.Value, 3) >= Math.Round(m_MinValue.Value, 3))
						{
							SetX(TableNameH, new VFValue(m_MeasValue));
							SetX(TableNameL, new VFValue(m_MeasValue));
							GenerateStepMessage();
							FireNextStepRequest();
						}
						else
						{
							// With the last high level done, the tables are sorted, stamped and
							// stored both in the station and on disk; the low and high tables must
							// be written together so later checks find them consistent.
							Result.Value = ProcedureResultType.Passed;
						
							// sort all data-columns
							m_CalTablesLow[0].MonotonyY = MonotonyType.Decreasing;
							m_CalTablesLow[0].CopyToInitialCalTable();
							m_CalTablesLow[0].TimeStamp = DateTime.Now;						
							m_CalTablesLow[1].MonotonyY = MonotonyType.Decreasing;
							m_CalTablesLow[1].CopyToInitialCalTable();
							m_CalTablesLow[1].TimeStamp = DateTime.Now;

							m_CalTablesHigh[0].MonotonyY = MonotonyType.Decreasing;
							m_CalTablesHigh[0].CopyToInitialCalTable();
							m_CalTablesHigh[0].TimeStamp = DateTime.Now;
							m_CalTablesHigh[1].MonotonyY = MonotonyType.Decreasing;
							m_CalTablesHigh[1].CopyToInitialCalTable();
							m_CalTablesHigh[1].TimeStamp = DateTime.Now;

							// write them to the station
							Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.LowLevelLp, m_CalTablesLow, Offline);
							Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.HighLevelLp, m_CalTablesHigh, Offline);

							// write it to disk
							Station.SaveCalibrationTable(m_CalTablesLow[0], Offline);
							Station.SaveCalibrationTable(m_CalTablesLow[1], Offline);
							Station.SaveCalibrationTable(m_CalTablesHigh[0], Offline);
							Station.SaveCalibrationTable(m_CalTablesHigh[1], Offline);
						}
					}
				}
				else
				{
					// prepare a new cal Step --> restart measuring
					AddResult(TableName, true);

                    // This path runs when the high level is already below its minimum at the end
                    // of a column; a zero reading is padded only when the minimum and the last
                    // reading are positive.
                    if((m_MinValue.Value > 0) && (amplitudeNormal > 0))
                    {
                        m_MeasuredAmplitudesHP.Add(0);
					    m_MeasuredAmplitudesHN.Add(0);
                    }
					
					if (!m_CalTablesLow[0].CheckMonotony() || !m_CalTablesHigh[0].CheckMonotony())
					{
                        Result.Value = ProcedureResultType.Failed;
						Log(VFLogSeverityTypeE.Critical, "Array is not monotonic. Please check measurement data.");
					}
					else if (m_CalTablesLow[0].CountX < 5 || m_CalTablesHigh[0].CountX < 5)
					{
                        Result.Value = ProcedureResultType.Failed;
						Log(VFLogSeverityTypeE.Critical, "Not enough data. Please check measurement data.");
					}
					else
					{
                        Result.Value = ProcedureResultType.Passed;

						// sort all data-columns
						m_CalTablesLow[0].MonotonyY = MonotonyType.Decreasing;
						m_CalTablesLow[0].CopyToInitialCalTable();
						m_CalTablesLow[0].TimeStamp = DateTime.Now;
						m_CalTablesLow[1].MonotonyY = MonotonyType.Decreasing;
						m_CalTablesLow[1].CopyToInitialCalTable();
						m_CalTablesLow[1].TimeStamp = DateTime.Now;

						m_CalTablesHigh[0].MonotonyY = MonotonyType.Decreasing;
						m_CalTablesHigh[0].CopyToInitialCalTable();
						m_CalTablesHigh[0].TimeStamp = DateTime.Now;
						m_CalTablesHigh[1].MonotonyY = MonotonyType.Decreasing;
						m_CalTablesHigh[1].CopyToInitialCalTable();
						m_CalTablesHigh[1].TimeStamp = DateTime.Now;

						// write them to the station
						Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.LowLevelLp, m_CalTablesLow, Offline);
						Station.SetCalibrationTable(ChannelName, MipiCalibrationTypeE.HighLevelLp, m_CalTablesHigh, Offline);

						// write it to disk
						Station.SaveCalibrationTable(m_CalTablesLow[0], Offline);
						Station.SaveCalibrationTable(m_CalTablesLow[1], Offline);
						Station.SaveCalibrationTable(m_CalTablesHigh[0], Offline);
						Station.SaveCalibrationTable(m_CalTablesHigh[1], Offline);
					}
				}
			}

			// pass
			return true;
		}

		/// <summary>
		/// Called by the Calibration Procedure to generate a new step
		/// </summary>
		protected virtual bool NextStep()
		{
			// The level is lowered only while it is still above its minimum after rounding to
			// millivolts; a step that would land below the minimum ends the column instead of
			// measuring out of range.
			if (Math.Round(m_ComplementLevel, 3) > Math.Round(m_MinComplement.Value, 3))
			{
				m_ComplementLevel -= m_StepSize.Value;
				if (Math.Round(m_ComplementLevel, 3) >= Math.Round(m_MinComplement.Value, 3))
				{
					GenerateStepMessage();				
					FireNextStepRequest();
					return true;
				}
				else
				{
					return false;
				}
			}
			else 
			{
				return false;
			}
		}

		/// <summary>
		/// Find the histograms maximum frequently value.
		/// </summary>
		protected double FindLpHsEdge(int dsoChannel)
		{
			double crossingLevel;

			ScopeSourceE dsoSource = ScopeSourceE.CHANnel1;

			switch (dsoChannel)
			{
					case 1:
						dsoSource = ScopeSourceE.CHANnel1;
						break;
					case 2:
						dsoSource = ScopeSourceE.CHANnel2;
						break;
					case 3:
						dsoSource = ScopeSourceE.CHANnel3;
						break;
					case 4:
						dsoSource = ScopeSourceE.CHANnel4;
						break;
			}

			if (m_Dso.Connected)
			{
				// The scale is 0.125 V per division with offset 0.25 V, so the view centers on the
				// lower part of the swing.
				double maxAmplitude = 0.125;

				m_Dso.DisplaySource(ScopeSourceE.CHANnel1, false);
				m_Dso.DisplaySource(ScopeSourceE.CHANnel2, false);
				m_Dso.DisplaySource(ScopeSourceE.CHANnel3, false);
				m_Dso.DisplaySource(ScopeSourceE.CHANnel4, false);
				m_Dso.DisplaySource(dsoSource, true);

				m_Dso.SetHistogramSource(HistogramSourceE.CHANnel, dsoChannel);
				m_Dso.SetHistogramAxis(HistogramAxisE.VERTical);

				((IVFScopeInputChannel)m_Dso.GetChannel(dsoChannel)).SetOffset(maxAmplitude * 2);
				((IVFScopeInputChannel)m_Dso.GetChannel(dsoChannel)).SetScale(maxAmplitude);

				
				m_Dso.SetHistogramVerticalLimits(0.1, 0.08);
				// Limit setting for the histogram is in seconds
				m_Dso.SetHistogramHorizontalLimits(-0.2e-6, 0.2e-6);

				// The waits give the scope time to settle after setup and to finish the single
				// acquisition before the histogram is read.
				System.Threading.Thread.Sleep(500);

				m_Dso.ClearDisplay();
				m_Dso.AcquireOnce();

				System.Threading.Thread.Sleep(800);

				crossingLevel = m_Dso.GetHistogramMostFrequentlyValue();
			}
			else
			{
				// Without a connected scope a value from the set level is returned, e.g. 1.0 V
				// gives 0.9 V.
				crossingLevel = m_MeasValue.Value * 0.95 - 0.05;
			}

			return crossingLevel;
		}
	
		protected string TableNameH
		{
			get
			{
				return TableName + "H";
			}
		}

		protected string TableNameL
		{
			get
			{
				return TableName + "L";
			}
		}
		
		/// <summary>
		/// initializes all table variables except measure tables.
		/// </summary>
		private bool InitGraphTable()
		{
			VFGraphTable gt = new VFGraphTable(TableNameH);
			gt.Caption = TableName + " H";
			gt.Title = gt.Caption;
			gt.SubTitle = "Calibrates the Generator LP Level";
			if (m_MinValue.Value >= 0)
			{
				// The axes span the range plus 0.1 V on each side, less 10 pV so the top tick
				// equals the limit after rounding.
				gt.DefineXAxis("Set High Level", new VFValue((m_MinValue.Value - 0.1), UnitType.Voltage), m_MaxValue + (100.0e-3 - 10.0e-12), -3, ScaleType.Linear);
				gt.DefineY1Axis("Measured High Level", new VFValue((m_MinValue.Value - 0.1), UnitType.Voltage), new VFValue(m_MaxValue.Value + (100.0e-3 - 10.0e-12), UnitType.Voltage), -3, ScaleType.Linear);
			}
			else
			{
				gt.DefineXAxis("Set High Level", m_MinValue, m_MaxValue, -3, ScaleType.Linear);
				gt.DefineY1Axis("Measured High Level", m_MinValue, new VFValue(m_MaxValue.Value + (100.0e-3 - 10.0e-12), UnitType.Voltage), -3, ScaleType.Linear);
			}

			// define x-column for the custom graph
			gt.AddXColumn("Set High Level");			

			// One pair of plots is added per low level, named in millivolts to match the series
			// names used in Step.
			double i = m_MaxComplement.Value;
			do
			{
				gt.AddY1Plot("Measured Normal for LP Low Level= " + i * 1000, UnitType.Voltage, false);
				gt.AddY1Plot("Measured Complement for LP Low Level= " + i * 1000, UnitType.Voltage, false);

				i -= m_StepSize.Value;
				// Rounding to millivolts keeps the names matching the rounded names from Step and
				// stops drift from skipping the last level.
				i = Math.Round(i, 3);
			} while (i >= m_MinComplement.Value);

			gt.PassFailColumn = PassFailColumnType.NoPassFailColumn;

			if (!InitTableData(gt))
			{
				Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", gt.Name);
				return false;
			}

			VFGraphTable gt2 = new VFGraphTable(TableNameL);
			gt2.Caption = TableName + " L";
			gt2.Title = gt2.Caption;
			gt2.SubTitle = "Calibrates the Generator LP Level";

			if (m_MinValue.Value >= 0)
			{
				gt2.DefineXAxis("Set High Level", new VFValue(0, UnitType.Voltage), m_MaxValue + (100.0e-3 - 10.0e-12), -3, ScaleType.Linear);
				gt2.DefineY1Axis("Measured Low Level", new VFValue(0, UnitType.Voltage), new VFValue(m_MaxComplement.Value + (100.0e-3 - 10.0e-12), UnitType.Voltage), -3, ScaleType.Linear);
			}
			else
			{
				gt2.DefineXAxis("Set High Level", m_MinValue, m_MaxValue + (100.0e-3 - 10.0e-12), -3, ScaleType.Linear);
				gt2.DefineY1Axis("Measured Low Level", m_MinValue, new VFValue(m_MaxComplement.Value + (100.0e-3 - 10.0e-12), UnitType.Voltage), -3, ScaleType.Linear);
			}

			// define x-column 
			gt2.AddXColumn("Set High Level");			

			// define y-column for the custom graph
			i = m_MaxComplement.Value;
			do
			{
				gt2.AddY1Plot("Measured Normal for LP Low Level= " + i*1000, UnitType.Voltage, false);
				gt2.AddY1Plot("Measured Complement for LP Low Level= " + i*1000, UnitType.Voltage, false);

				i -= m_StepSize.Value;
				i = Math.Round(i,3);
			} while (i >= m_MinComplement.Value);

			gt2.PassFailColumn = PassFailColumnType.NoPassFailColumn;

			if (!InitTableData(gt2))
			{
				Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", gt2.Name);
				return false;
			}

			// attach both
			AttachViewer(false);

			return true;
		}

		private void GenerateStepMessage()
		{
			StepMessage = "Calibrating V_OH = " + m_MeasValue.ToFormattedNumberString() + "; V_OL = " + new VFValue(m_ComplementLevel, UnitType.Voltage).Value.ToString("0.###") + " V";
		}
	}
}
