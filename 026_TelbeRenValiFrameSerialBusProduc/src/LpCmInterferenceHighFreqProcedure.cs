/*
 * Measures how much common-mode interference an LP receiver tolerates at several high frequencies.
 * It raises the interference amplitude step by step at each frequency and records the highest
 * amplitude whose bit error result stays within the limit. OnCreate sets up the hidden frequency
 * list and the user properties. Init parses the frequencies and sets the first amplitude range.
 * Step then runs once per amplitude, moves on to the next frequency when that frequency's sweep
 * ends, and sets the overall result after the last one. CleanUp restores the alignment setting and
 * turns the interference off.
 */
using System;
using System.Collections.Generic;


using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.UserInterface;
using TelbeRen.ValiFrame.Instruments;
using System.Linq;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// Each frequency adds one table row holding the frequency, the highest passing amplitude and
    /// the spec amplitude, and the procedure passes only if every row passes.
    /// </summary>
    public class LpCmInterferenceHighFreqProcedure : MipiMeasurementProcedure
    {
        #region protected properties

        /// <summary>
        /// LP low and high output levels that SetLevels applies to both lines of the pair, each
        /// limited to -2 V to 2 V.
        /// </summary>
        protected VFValue m_LpVol = new VFValue("V_OL", 0, -2.0, 2.0, Base.UnitType.Voltage);
        protected VFValue m_LpVoh = new VFValue("V_OH", 1.2, -2.0, 2.0, Base.UnitType.Voltage);
        /// <summary>
        /// Upper and lower ends of the amplitude sweep outside compliance mode, each limited to
        /// 0.01 V to 1 V.
        /// </summary>
        protected VFValue m_MaxValue = new VFValue("Maximum Test Voltage", 0.25, 0.01, 1, Base.UnitType.Voltage);
        protected VFValue m_MinValue = new VFValue("Minimum Test Voltage", 0.15, 0.01, 1, Base.UnitType.Voltage);

        protected VFValue m_StartValue = new VFValue("Start Voltage", 0.0, Base.UnitType.Voltage);
        /// <summary>
        /// Frequencies are kept as formatted strings for the property list, and Init parses them
        /// into m_FrequenciesD before each run.
        /// </summary>
        protected VFStringArray1D m_Frequencies = new VFStringArray1D("Test Frequencies");
        protected List<double> m_FrequenciesD = new List<double>();

        /// <summary>
        /// Amplitude currently being tested, and the frequency it is applied at.
        /// </summary>
        protected VFValue m_MeasValue = new VFValue("Measured Value", 0, Base.UnitType.Voltage);
        protected VFValue m_InterferenceFrequency = new VFValue("Interference Frequency", 1.0e6, Base.UnitType.Frequency);
        /// <summary>
        /// Position in m_FrequenciesD of the frequency under test, set to 0 in Init and advanced in
        /// Step.
        /// </summary>
        protected int m_FrequencyIndex;
        /// <summary>
        /// Holds the product's alignment setting from before Init turns it off, so that CleanUp can
        /// put it back.
        /// </summary>
        protected bool m_useNewAlignmentMethod;
        protected string m_ChannelName;

        #endregion


        //---------------------------------------------------------------------------
        public LpCmInterferenceHighFreqProcedure( int procedureID, MipiChannelE testedChannel) :
            base(procedureID, testedChannel, "V_INT")
        {
            Name = "Test 2.1.7 LP-RX Interference Tolerance (VINT and fINT) " + ChannelName;
            Description = "This procedure test the common mode LP interference for interference frequencies above 450 MHz.";

        }


        //---------------------------------------------------------------------------
        public override bool OnCreate()
        {
            // The test mode is set before base.OnCreate so the base setup runs in LP mode.
            m_TestMode = MipiTestModeE.LP;
            if (!base.OnCreate())
                return false;

            m_ChannelName = ChannelName;

            Name = Name.Replace(ChannelName, m_ChannelName);    
    
            VFValue defaultVal = new VFValue(0.0, Base.UnitType.Frequency);
            // Spec table that gives the required amplitude for each frequency, read by Init and by
            // Step.
            m_UserSpec = (Product as VFProduct).GetUserSpec("V_INT");

            // Four default frequencies from 450 MHz to 1.33 GHz, stored through VFValue.ToString
            // so that Init can parse them back with VFValue.Parse.
            defaultVal.Value = 450.0e6;
            m_Frequencies.Add(defaultVal.ToString());

            defaultVal.Value = 650.0e6;
            m_Frequencies.Add(defaultVal.ToString());

            defaultVal.Value = 1.0e9;
            m_Frequencies.Add(defaultVal.ToString());

            defaultVal.Value = 1.33e9;
            m_Frequencies.Add(defaultVal.ToString());

            // Default sweep of 3 steps between the minimum and maximum test voltage.
            m_Steps.SetValueAndDefault(3);
            Properties.Add(m_LpVol);
            Properties.Add(m_LpVoh);

            m_Frequencies.Visibility = VFVisibilityE.NotVisible;
            Properties.Add(m_Frequencies);
            Properties.Add(m_MinValue);
            Properties.Add(m_MaxValue);
           
            return true;
        }


        //---------------------------------------------------------------------------
        protected override bool Init()
        {
            // The list is rebuilt on every run so that edits to the frequency strings take effect.
            // Index 0 is read straight after, so the list needs at least one entry.
            m_FrequenciesD.Clear();
            for( int i=0; i<m_Frequencies.Count; i++)
                m_FrequenciesD.Add(VFValue.Parse(m_Frequencies[i]).Value);
             
            m_InterferenceFrequency.Value = m_FrequenciesD[0];
            m_FrequencyIndex = 0;
            m_DPhyEditor.EnableSignalInterference(true);
            // Interference is enabled at the first frequency before base.Init, with twice the
            // current amplitude.
            m_DPhyEditor.SetSignalInterference(ChannelName, MipiSignalType.VoltageAmplitudeDifferential, DPhyModeE.LPower, 2*m_MeasValue.Value, m_FrequenciesD[0], true);//450Mhz

            m_TestMode = MipiTestModeE.LP;
            m_ComplianceMode = (Product as VFProduct).ComplianceMode;
            m_ComplianceHsPatternFile.Value= "";
            m_ComplianceLpPatternFile.Value = "LpCompliancePattern.dat";
            m_TestHsBer = false;

            // The new alignment method is switched off for this run, and its earlier value is
            // saved first.
            m_useNewAlignmentMethod=Product.UseNewAlignmentMethod;
            Product.UseNewAlignmentMethod=false;

            if (!base.Init())
                return false;

            // Runs after base.Init, so it records the amplitude the base setup left.
            m_StartValue.Value = m_MeasValue.Value;
            m_TestMaxLimit = true;

            m_TestPassed = true;
            m_MinPassed = m_MeasValue.Value;
            // Starts from zero, as for each later frequency, so no amplitude of an earlier run
            // counts as passed.
            m_MaxPassed = 0;
            m_ComplianceMode = (Product as VFProduct).ComplianceMode;
            
            // With the defaults of 0.15 V to 0.25 V and 3 steps, the sweep starts at GetFirst's
            // value. If minimum and maximum are equal, it collapses to a single step.
            if (m_ComplianceMode)
            {
                // In compliance mode only the spec amplitude for the first frequency is tried, as
                // a single step. Step sets the range to each later frequency's spec amplitude
                // before it restarts the range with GetFirst.
                m_MeasValue.Value = m_UserSpec.MaxAbsolute(m_InterferenceFrequency);
                m_TestRange.Start = m_MeasValue.Value;
                m_TestRange.End = m_MeasValue.Value;
                m_TestRange.NumberOfSteps = 1;
            }
            else
            {
                m_TestRange.Start = m_MinValue.Value;
                m_TestRange.End = m_MaxValue.Value;


                if (m_TestRange.Start == m_TestRange.End)
                    m_TestRange.NumberOfSteps = 1;
                else
                    m_TestRange.NumberOfSteps = m_Steps.Value;


                double value;
                m_TestRange.GetFirst(out value);
                m_MeasValue.Value = value;
            }

            // Progress text shown for the first step.
            StepMessage = "Testing " + m_MeasValue.ToString() + " @ " + m_InterferenceFrequency.ToString();
            return true;
        }


        //---------------------------------------------------------------------------
        protected override bool InitGraphTable()
        {        
            // With the parameter name "V_INT", the table is named "V_INT Tolerance_" followed by
            // the channel name.
            TableName = m_ParameterName +" Tolerance_" + m_ChannelName;
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = "Verify the LP common mode interference tolerance";
            m_GraphTable.AddFurtherColumn("Interference Frequency", Base.UnitType.Frequency, 6, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Max Passed", Base.UnitType.Voltage, -3, 0, 8, true);
            m_GraphTable.AddFurtherColumn("Max Spec", Base.UnitType.Voltage, -3, 0, 8, true);
            

            // A single pass/fail column covers each row, and it is filled by AddResult in Step.
            m_GraphTable.PassFailColumn = Data.PassFailColumnType.OneForAllY;
            if (!InitTableData(m_GraphTable))
            {
                // A table setup failure is logged as critical and returns false.
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }
           
            AttachViewer(false);
            return true;
        }

        //---------------------------------------------------------------------------
        protected override void SetupSystem()
        {
            // The systems are stopped before and after the pattern generator is set up, so the
            // interference and levels are changed on stopped hardware.
            StopSystems();                                                         
            InitMipiPatternGenerator();            

            StopSystems();
            m_DPhyEditor.EnableSignalInterference(true);
            m_DPhyEditor.SetSignalInterference(ChannelName, MipiSignalType.VoltageAmplitudeDifferential, DPhyModeE.LPower, 2 * m_MeasValue.Value, m_FrequenciesD[0], true);//450Mhz
            
            m_DPhyEditor.SetLevels("All", m_DefaultLevels, false);
            // If alignment fails, the run is aborted and InitHWSetting is left unset.
            if (!AlignClockData())
            {
                Log(VFLogSeverityTypeE.Critical, "Failed to perform the AWG alignment!");
                FireAbortRequest();
                return;
            }

            Product.InitHWSetting = true;
        }


        //---------------------------------------------------------------------------
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {

            // When the base step fails, this step fails without touching the result.
            if (!base.Step(sequenceStepInfo))
                    return false;

            // The result stays Incomplete until the last frequency is finished, and an abort
            // returns at this point with that value.
            Result.Value = ProcedureResultType.Incomplete;
            if (Abort)
                return true;
               
            SetLevels();

            m_DPhyEditor.EnableSignalInterference(true);
            // The amplitude sent to the hardware here is half the tested value.
            m_DPhyEditor.SetSignalInterference(ChannelName, MipiSignalType.VoltageAmplitudeDifferential, DPhyModeE.LPower, 0.5 * m_MeasValue.Value, m_InterferenceFrequency.Value, true);

            if (!Apply())
            {
                Log(VFLogSeverityTypeE.Critical, "Measurement values was not applied");
                return false;
            }

            // The label passed to TestBer shows the amplitude to three decimals and the frequency.
            double berResult = TestBer(m_BerLimit.Value, m_MeasValue.Value.ToString("0.###")+" V @ "+m_InterferenceFrequency.ToString());
            // A result of 2 is set to 0, so it passes the limit check below.
            if (berResult == 2)
                berResult = 0;

            // On a pass, the highest passing amplitude is updated and the sweep takes its next
            // value. When the range is used up, the frequency is scored. On a fail, the code falls
            // through to the scoring below without moving to a higher amplitude.
            if (berResult <= m_BerLimit.Value)
            {
                if (m_MeasValue.Value > m_MaxPassed)
                    m_MaxPassed = m_MeasValue.Value;

                double value;
                if (m_TestRange.GetNext(out value))
                {
                    m_MeasValue.Value = value;
                    StepMessage = "Testing " + m_MeasValue.Value.ToString("0.###") + " V @ " + m_InterferenceFrequency.ToString();
                    FireNextStepRequest();
                    return true;
                }


                AddEntry(m_TableName, "Interference Frequency", m_InterferenceFrequency);
                AddEntry(m_TableName, "Max Passed", m_MaxPassed);


                double spec_value = m_UserSpec.MaxAbsolute(m_InterferenceFrequency);
                AddEntry(m_TableName, "Max Spec", spec_value);
                // A row fails when the highest passing amplitude is below the spec. For example, a
                // spec of 0.2 V with passes at 0.15 V gives Max Passed 0.15 V, so the row fails
                // and the whole procedure is marked failed.
                if (m_MaxPassed < spec_value)
                {
                    AddResult(m_TableName, false);
                    m_TestPassed = false;
                }
                else
                {
                    AddResult(m_TableName, true);
                }

                // The next frequency starts a fresh sweep. Once every frequency is done, the
                // overall result is set from m_TestPassed.
                m_FrequencyIndex++;
                if (m_FrequencyIndex < m_FrequenciesD.Count)
                {
                    m_InterferenceFrequency.Value = m_FrequenciesD[m_FrequencyIndex];
                    // Reset so the next frequency starts from zero; without this a pass at an
                    // earlier frequency would carry over. Init does the same for the first
                    // frequency.
                    m_MaxPassed = 0;
                    if (m_ComplianceMode)
                        m_TestRange.Start = m_TestRange.End = m_UserSpec.MaxAbsolute(m_InterferenceFrequency);
                    m_TestRange.GetFirst(out value);
                    m_MeasValue.Value = value;
                    StepMessage="Testing " + m_MeasValue.ToString() + " @ " + m_InterferenceFrequency.ToString();
                    FireNextStepRequest();                    
                    return true;
                }
                else
                {
                    if (m_TestPassed)
                        Result.Value = ProcedureResultType.Passed;
                    else
                        Result.Value = ProcedureResultType.Failed;

                    return true;
                }
            }

            // The first failing amplitude ends this frequency's sweep, and the row records only
            // amplitudes that passed before it. If the very first amplitude fails, Max Passed
            // stays 0, so the row passes only when the spec is 0 or less.
            AddEntry(m_TableName, "Interference Frequency", m_InterferenceFrequency);
            AddEntry(m_TableName, "Max Passed", m_MaxPassed);
            

            double spec = m_UserSpec.MaxAbsolute(m_InterferenceFrequency);            
            AddEntry(m_TableName, "Max Spec", spec);
            
            if (m_MaxPassed<spec) 
            {                
                AddResult(m_TableName, false);
                m_TestPassed = false;
            }
            else
            {
                AddResult(m_TableName, true);
            }

            m_FrequencyIndex++;
            if (m_FrequencyIndex < m_FrequenciesD.Count)
            {
                m_InterferenceFrequency.Value = m_FrequenciesD[m_FrequencyIndex];
                m_MaxPassed = 0;
                    
                double value;
                // In compliance mode the single-step range moves to the spec amplitude of the new
                // frequency before GetFirst restarts it.
                if (m_ComplianceMode)
                    m_TestRange.Start = m_TestRange.End = m_UserSpec.MaxAbsolute(m_InterferenceFrequency);
                m_TestRange.GetFirst(out value);
                m_MeasValue.Value = value;

                StepMessage = "Testing " + m_MeasValue.ToString() + " @ " + m_InterferenceFrequency.ToString();
                FireNextStepRequest();
                return true;
            }
            else
            {
                if (m_TestPassed)
                    Result.Value = ProcedureResultType.Passed;
                else
                    Result.Value = ProcedureResultType.Failed;

                return true;
            }
            
        }

        #region Set levels
        //---------------------------------------------------------------------------
        protected override void SetLevels() 
        {
            // The user's V_OH and V_OL are set on both the p and n lines before the levels are
            // sent to all lanes.
            MipiLevels d = m_DefaultLevels;
            d.V_OHp = m_LpVoh.Value;
            d.V_OLp = m_LpVol.Value;
            d.V_OHn = m_LpVoh.Value;
            d.V_OLn = m_LpVol.Value;

            m_DPhyEditor.SetLevels("All", d, true);
        }

        #endregion


        //---------------------------------------------------------------------------
        protected override bool CleanUp(bool sequenceComplete )
        {           
            // Base cleanup runs first, and its result is returned. The alignment setting and the
            // interference are reset whatever that result is.
            bool cleanUpOk = base.CleanUp(sequenceComplete);
            Product.UseNewAlignmentMethod= m_useNewAlignmentMethod;
            // Interference amplitude is set to zero before the interference is disabled.
            m_DPhyEditor.SetSignalInterference(ChannelName, MipiSignalType.VoltageAmplitudeDifferential, DPhyModeE.LPower, 0, 0.00005, false); //Set to zero
            m_DPhyEditor.EnableSignalInterference(false);

            return cleanUpOk;
        } 
    }
}
