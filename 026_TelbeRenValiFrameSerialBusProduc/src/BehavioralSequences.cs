/*
 * Runs a family of MIPI D-PHY behavioral tests chosen by a type string: two timing sweeps (T_Init,
 * T_WakeUp) and several escape-mode tests that replay a list of LP-state patterns. OnCreate sets
 * the name, description and visible properties for the type. Init picks the mode, builds either a
 * time range or the pattern list, and loads the sequence into the D-PHY editor. Each Step patches
 * one block of that sequence with the current time or pattern, runs TestBer, records the row, and
 * then either requests the next step or sets the final Result. m_TestPassed, m_CurrentStep and
 * m_MeasValue carry state between these calls, and CleanUp restores the triggered-start setting
 * that Init overrides for T_Init.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.SerialBusProducts.Mipi;
namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{

    /// <summary>
    /// Every method branches on m_TestParameter. Only the six type strings handled in OnCreate are
    /// accepted; any other value throws there, in Init and in GenerateTestPattern.
    /// </summary>
    internal class BehavioralSequences : MipiMeasurementProcedure
    {
        #region Fields	

        /// <summary>
        /// Holds the command or extra-bit string for Invalid_Escape_Mode_Command and
        /// Escape_Mode_Post_Trigger. It is only created for those two types, so no other type may
        /// read it.
        /// </summary>
        protected VFString m_BlockSeed;
        /// <summary>
        /// Index into m_TestPatterns of the pattern under test; Init resets it and NextStep
        /// advances it.
        /// </summary>
        protected int m_CurrentStep;
        /// <summary>
        /// Payloads written into the Escape block, one per step. Most are LP-state strings made by
        /// ConvertToLpStates and prefixed with m_EscapeModeEntry.
        /// </summary>
        protected List<string> m_TestPatterns;
        protected string m_TestParameter;
        /// <summary>
        /// Product.TriggeredStart as it was before Init forced it on for T_Init; CleanUp writes it
        /// back.
        /// </summary>
        protected bool m_TriggeredStart;
        /// <summary>
        /// Replaced in OnCreate with full paths under the root Pattern\DPhy folder.
        /// </summary>
        protected VFString m_UlpFile = new VFString("ULPS Entry Sequence", "UlpEntry.seq");
        protected VFString m_SeqFile = new VFString("ULPS Entry and Exit Sequence", "Ulp.seq");
        /// <summary>
        /// Sweep bounds used by T_WakeUp and T_Init outside compliance mode; for T_Init, OnCreate
        /// changes the defaults to 1e-6 and 0.001.
        /// </summary>
        protected VFValue m_MinTested = new VFValue("Minimum Tested Value", 0.0009, 0, 1, UnitType.Time);
        protected VFValue m_MaxTested = new VFValue("Maximum Tested Value", 0.0014, 0, 1, UnitType.Time);
        protected VFValue m_MinSpec = new VFValue("Minimum Specification", 0, 0, 1, UnitType.Time);
        protected VFValue m_MaxSpec = new VFValue("Maximum Specifictation", 3e-7, 0, 1, UnitType.Time);
        /// <summary>
        /// Current time under test in a sweep; GenerateTestPattern turns it into a block length.
        /// </summary>
        protected VFValue m_MeasValue = new VFValue("Measured Value", 0, -2, 2, UnitType.Time);

        /// <summary>
        /// Ten-state prefix placed in front of every escape command pattern generated in this
        /// class.
        /// </summary>
        protected string m_EscapeModeEntry = "1110000100";


        #endregion

        #region Construction

        /// <summary>
        /// The base always gets the Data1 channel and the T_WakeUp name; type selects the actual
        /// variant and is not checked until OnCreate.
        /// </summary>
        public BehavioralSequences(int procedureID, string type)
            : base(procedureID, MipiChannelE.Data1, "T_WakeUp")
        {
            m_TestParameter = type;
            m_TestPatterns = new List<string>();
        }

        #endregion

        #region Parameters


        #endregion

        #region Methods

        public override bool OnCreate()
        {
            // Paths are built before base.OnCreate runs; T_Init later swaps m_SeqFile for a bare
            // file name.
            string seqDir = Path.Combine(VFDirectories.GetDirectory("Root"), "Pattern\\DPhy");
            m_UlpFile = new VFString("ULPS Entry Sequence", Path.Combine(seqDir, "UlpEntry.seq"));
            m_SeqFile = new VFString("ULPS Entry and Exit Sequence", Path.Combine(seqDir, "Ulp.seq"));

            if (!base.OnCreate())
            {
                return false;
            }
            switch (m_TestParameter)
            {
                case "T_Init":
                    Name = "Test 2.2.1 Init. Period TINIT";
                    Description = "This procedure tests TINIT is greater that the minimun value";
                    // Six sweep steps by default; compliance mode below cuts this to one because
                    // the range collapses to the spec minimum.
                    m_Steps.SetValueAndDefault(6);
                    m_Steps.Visibility = VFVisibilityE.EditableInExpertMode;
                    // This new VFString replaces the one built at the top of the method, so T_Init
                    // loads SeqTInit.seq by name rather than from under Pattern\DPhy.
                    m_SeqFile = new VFString("Test Sequence", "SeqTInit.seq");
                    Properties.Add(m_SeqFile);
                    m_Spec = Product.GetSpec("T_Init");

                    // In compliance mode the limits are not exposed, and the single point tested
                    // is the spec's MinAbsolute.
                    if (Product.ComplianceMode)
                    {
                        m_MeasValue.Value = m_Spec.MinAbsolute.Value;
                        m_Steps.SetValueAndDefault(1);
                    }
                    else
                    {
                        m_MinTested.SetValueAndDefault(1e-6);
                        m_MaxTested.SetValueAndDefault(0.001);
                        Properties.Add(m_MinTested);
                        Properties.Add(m_MaxTested);
                    }
                    break;
                case "T_WakeUp":
                    Name = "Test 2.2.2 ULPS Exit TWAKEUP";
                    Description = "This procedure tests ULPS Exit with minimum duration wake up sequence.";
                    m_Steps.SetValueAndDefault(6);
                    m_Steps.Visibility = VFVisibilityE.EditableInExpertMode;
                    Properties.Add(m_UlpFile);
                    Properties.Add(m_SeqFile);

                    if (Product.ComplianceMode)
                    {
                        // m_Spec is not fetched in this branch, so the spec the base already holds
                        // is used.
                        m_MeasValue.Value = m_Spec.MinAbsolute.Value;
                        m_Steps.SetValueAndDefault(1);
                    }
                    else
                    {
                        Properties.Add(m_MinTested);
                        Properties.Add(m_MaxTested);
                    }
                    break;

                case "Invalid_Clock_ULP_Entry":
                    Name = "Test 2.2.3 Clock Invalid/Aborted Escape Entry";
                    Description = "This procedure tests Invalid and Aborted Escape Mode Entry";
                    m_Steps.Visibility = VFVisibilityE.NotVisible;
                    break;
                case "Invalid_Escape_Mode_Entry":
                    Name = "Test 2.2.4 Data Invalid/Aborted Escape Entry";
                    Description = "This procedure tests Invalid and Aborted Escape Mode Entry";
                    m_Steps.Visibility = VFVisibilityE.NotVisible;
                    break;
                case "Invalid_Escape_Mode_Command":
				Name = "Test 2.2.5 Data Invalid/Aborted Escape Command";
                    Description = "This procedure tests Invalid and Aborted Escape Commands";
                    // The default seed of 8 bits becomes 32 LP states, which is long enough for
                    // CorruptCommand; that method needs at least 30.
                    m_BlockSeed = new VFString("Entry Command Pattern", "00011110");
                    Properties.Add(m_BlockSeed);
                    m_Steps.Visibility = VFVisibilityE.NotVisible;
                    break;
                case "Escape_Mode_Post_Trigger":
                    Name = "Test 2.2.7 Data Post-Trigger-Command";
                    Description = "This procedure verifies that the DUT LP-RX ignores any extra bits received following a Trigger Command.";
                    // Init appends these bits after each of the four trigger commands.
                    m_BlockSeed = new VFString("Extra bits", "00011110");
                    Properties.Add(m_BlockSeed);
                    m_Steps.Visibility = VFVisibilityE.NotVisible;
                    break;
                case "Escape_Mode_Unsupported":
                    Name = "Test 2.2.8 Data LP-RX Escape Mode Unsupported/Unassigned Commands";
                    Description = "This procedure verifies that the DUT’s Data Lane LP-RX properly ignores unsupported and unassigned Escape Mode commands.";
                    m_Steps.Visibility = VFVisibilityE.NotVisible;
                    break;
                default:
                    // An unknown type stops creation with an exception rather than a false return.
                    throw new Exception("Invalid Test Type");
            }
            // The BER limit is hidden for all types, but Step still passes its value to TestBer.
            m_BerLimit.Visibility = VFVisibilityE.NotVisible;
            return true;
        }

        protected override bool Init()
        {
            // Reset before base.Init runs; after this, AddResults is the only place in this class
            // that changes it.
            m_TestPassed = false;
            m_CurrentStep = 0;

            // For pattern types m_Steps mirrors the pattern count. At this point the list still
            // holds the previous run's patterns, because it is rebuilt further down.
            if (!m_TestParameter.Equals("T_WakeUp") && !m_TestParameter.Equals("T_Init"))
            {
                m_Steps.Value = m_TestPatterns.Count;
            }

            m_PatternMode = MipiModeE.DataLane;
            m_TriggerMode = DPhyStartTriggerE.LPLO;
            // Only T_WakeUp runs in ULP test mode; T_Init and every escape test use Behavioral.
            if (m_TestParameter.Equals("T_WakeUp"))
            {
                m_TestMode = MipiTestModeE.ULP;
            }
            else
            {
                m_TestMode = MipiTestModeE.Behavioral;
            }
            if (!base.Init())
            {
                return false;
            }
            // T_Init forces a triggered start, and the old value is kept for CleanUp. Because it
            // is saved after base.Init, CleanUp should only restore it after Init has reached this
            // point.
            if (m_TestParameter.Equals("T_Init"))
            {
                m_TriggeredStart = Product.TriggeredStart;
                Product.TriggeredStart = true;
                m_TriggerMode = DPhyStartTriggerE.LPLO;
            }
            m_TestPatterns.Clear();

            switch (m_TestParameter)
            {
                case "T_Init":
                case "T_WakeUp":
                    // Invalid marks the pass/fail bounds as not yet seen; Step later fills the max
                    // values for T_WakeUp.
                    m_MinPassed = VFNumber.Invalid;
                    m_MaxPassed = VFNumber.Invalid;
                    m_MinFailed = VFNumber.Invalid;
                    m_MaxFailed = VFNumber.Invalid;
                    m_ComplianceMode = Product.ComplianceMode;

                    if (m_ComplianceMode)
                    {
                        // Compliance mode tests only the spec minimum, so Start equals End and the
                        // range gets a single step below.
                        m_TestRange.Start = m_Spec.MinAbsolute.Value;
                        m_TestRange.End = m_Spec.MinAbsolute.Value;
                    }
                    else
                    {
                        m_TestRange.Start = m_MinTested.Value;
                        m_TestRange.End = m_MaxTested.Value;
                    }
                    break;
                case "Invalid_Escape_Mode_Entry":
                    // These raw state strings are sent exactly as written, without
                    // ConvertToLpStates and without the entry prefix.
                    m_TestPatterns.Add("1110000111");
                    m_TestPatterns.Add("1110111111");
                    break;
                case "Invalid_Clock_ULP_Entry":
                    m_TestPatterns.Add("111011");
                    m_TestPatterns.Add("1110000100");
                    break;
                case "Invalid_Escape_Mode_Command":
                    m_TestPatterns.Clear();
                    // The seed becomes LP states, for example 32 states from 8 bits;
                    // CorruptCommand then adds 15 corrupted copies of it.
                    string command = ConvertToLpStates(m_BlockSeed.Value);
                    CorruptCommand(command);
                    break;
                case "Escape_Mode_Post_Trigger":
                    m_TestPatterns.Clear();
                    // Each of the four 8-bit commands is joined to the extra bits and converted.
                    // With the default 8 extra bits, each pattern has 10 + 16 × 4 = 74 states.
                    m_TestPatterns.Add(m_EscapeModeEntry + ConvertToLpStates("01100010" + m_BlockSeed.Value));
                    m_TestPatterns.Add(m_EscapeModeEntry + ConvertToLpStates("01011101" + m_BlockSeed.Value));
                    m_TestPatterns.Add(m_EscapeModeEntry + ConvertToLpStates("00100001" + m_BlockSeed.Value));
                    m_TestPatterns.Add(m_EscapeModeEntry + ConvertToLpStates("10100000" + m_BlockSeed.Value));
                    break;
                case "Escape_Mode_Unsupported":
                    // Remap all unsupported or unassinged commands to be tested.
                    m_TestPatterns.Add("11100001");
                    m_TestPatterns.Add("00011110");
                    m_TestPatterns.Add("01100010");
                    // The three commands above serve only as exclusions.
                    // GenerateUnsupportedCommands skips them and replaces the list with the other
                    // 253 byte values.
                    GenerateUnsupportedCommands();
                    break;
                default:
                    throw new Exception("Invalid Test Type");
            }
            if (m_TestParameter.Equals("T_WakeUp") || m_TestParameter.Equals("T_Init"))
            {
                // A range with equal ends gets one step, otherwise m_Steps steps; GetFirst then
                // loads the first time into m_MeasValue.
                if (m_TestRange.Start == m_TestRange.End)
                {
                    m_TestRange.NumberOfSteps = 1;
                }
                else
                {
                    m_TestRange.NumberOfSteps = m_Steps.Value;
                }
                double meas;
                m_TestRange.GetFirst(out meas);
                m_MeasValue.Value = meas;
            }
            if (m_TestParameter.Equals("T_WakeUp"))
            {
                // Create a sequence for that goes into low power so we can validate that later
                StopSystems();
                // The ULPS entry sequence is applied first, then the HS sequence, then TestBer
                // checks the state; any failure ends Init with false.
                m_DPhyEditor.SetSequence(m_UlpFile.Value);
                if (!Apply())
                {
                    Log(VFLogSeverityTypeE.Critical, "ULPS sequence couldn't be applied");
                    return false;
                }
                // Reapply the HS sequence which assumes to be active before going to sleep
                StopSystems();
                m_DPhyEditor.SetSequence(Product.HsSequenceFile.Value);
                if (!Apply())
                {
                    Log(VFLogSeverityTypeE.Critical, "Apply sequence failed!");
                    return false;
                }
                // Make sure the DUT is in ULPS
                double res = 1;
                res = TestBer(m_BerLimit.Value, "Testing the DUT goes to sleep");
                // Zero is treated as the DUT not being in ULPS and ends Init. Any nonzero result
                // lets the wake-up sequence be loaded next.
                if (res == 0)
                {
                    Log(VFLogSeverityTypeE.Critical, "The DUT is not in ULPS or came out without a proper Twakeup");
                    return false;
                }
                // Create a sequence to test the WakeUp Time
                StopSystems();
                // This sequence is not applied here; Step edits its ULPSExit block before each
                // measurement.
                m_DPhyEditor.SetSequence(m_SeqFile.Value);
            }
            else if (m_TestParameter.Equals("T_Init"))
            {
                StopSystems();
                LoadSequenceFromAnyFile(m_SeqFile.Value, false);
            }
            else
            {
                StopSystems();
                // All escape-mode types share the product's behavioral sequence and differ only in
                // the Escape payload.
                LoadSequenceFromAnyFile(Product.BehavioralSequenceFile.Value, false);
            }
            StopSystems();
            if (!m_TestParameter.Equals("T_WakeUp") && !m_TestParameter.Equals("T_Init"))
            {
                // Pattern types step once per pattern, for example 253 steps for
                // Escape_Mode_Unsupported and 15 for Invalid_Escape_Mode_Command.
                m_TestRange.NumberOfSteps = m_TestPatterns.Count;
            }

            // For pattern types the list must not be empty here, because the message reads the
            // entry at index 0.
            GenerateStepMessage();

            return true;
        }

        /// <summary>
        /// Builds every 8-bit value from 00000000 to 11111111, drops those already in
        /// m_TestPatterns, and converts the rest to LP states behind the entry prefix. The list is
        /// replaced rather than extended, so the excluded commands themselves are never tested.
        /// </summary>
        private void GenerateUnsupportedCommands()
        {
            string seed = "00000000";
            string pattern;
            List<string> newTestPattenrs = new List<string>();
            for (int i = 0; i < 0x100; i++)
            {
                // Convert gives binary with no leading zeros; inserting it into the zero seed and
                // cutting to 8 characters zero-pads it. For i = 5, 101 goes in at index 5, giving
                // 00000101000, which is then cut to 00000101.
                pattern = Convert.ToString(i, 2);
                pattern = seed.Insert(8 - pattern.Length, pattern);
                pattern = pattern.Remove(8);
                if (!m_TestPatterns.Contains(pattern))
                {
                    pattern = ConvertToLpStates(pattern);
                    pattern = m_EscapeModeEntry + pattern;
                    newTestPattenrs.Add(pattern);
                }
            }
            m_TestPatterns = newTestPattenrs;
        }

        /// <summary>
        /// Makes 15 variants of command, where the i-th has its last 2i states overwritten by 1s,
        /// each placed behind the entry prefix. command must have at least 30 characters, or Insert
        /// gets a negative index and throws.
        /// </summary>
        private void CorruptCommand(string command)
        {
            string currentCommand;
            string bscanBits = "11111111111111111111111111111111";
            //Set phaseMisalignment times n
            for (int i = 1; i < 16; i++)
            {
                //Shift Left
                int phaseMisalignment = i * 2;
                currentCommand = command;
                // Inserting 32 ones at Length − 2i and cutting back to the original length keeps
                // the first Length − 2i states and fills the rest with 1s. For a 32-state command
                // and i = 1, 30 states are kept, followed by 11.
                currentCommand = currentCommand.Insert(currentCommand.Length - phaseMisalignment, bscanBits);
                currentCommand = currentCommand.Substring(0, command.Length);
                currentCommand = m_EscapeModeEntry + currentCommand;
                m_TestPatterns.Add(currentCommand);
            }
        }

        private bool GenerateTestPattern()
        {
            switch (m_TestParameter)
            {
                case "T_Init":
                    // Block length is HsFrequency times the tested time, rounded; for example 2e8
                    // × 1e-6 gives 200. A false return means the block was not found, which Step
                    // logs.
                    return m_DPhyEditor.ModifySequenceBlockLength("Init", (int)Math.Round(Product.DefaultTiming.HsFrequency * m_MeasValue.Value));
                case "T_WakeUp":
                    return m_DPhyEditor.ModifySequenceBlockLength("ULPSExit", (int)Math.Round(Product.DefaultTiming.HsFrequency * m_MeasValue.Value));
                case "Invalid_Clock_ULP_Entry":
                    // The clock test writes into the Escape block of the Clock lane; all the
                    // others write into the Data lane.
                    return m_DPhyEditor.ModifyBlockPayload("Clock", "Escape", m_TestPatterns[m_CurrentStep]);
                case "Invalid_Escape_Mode_Entry":
                case "Invalid_Escape_Mode_Command":
                case "Escape_Mode_Post_Trigger":
                case "Escape_Mode_Unsupported":
                    return m_DPhyEditor.ModifyBlockPayload("Data", "Escape", m_TestPatterns[m_CurrentStep]);
                default:
                    throw new Exception("Invalid Test Type");
            }
        }

        /// <summary>
        /// Maps each bit to four LP states, 0 to 0100 and 1 to 1000, so 01 becomes 01001000 and an
        /// 8-bit command becomes 32 states. Any character other than 0 is treated as 1.
        /// </summary>
        private string ConvertToLpStates(string lpdata)
        {
            string ret = "";

            for (int i = 0; i < lpdata.Length; i++)
            {
                if (lpdata[i] == '0')
                {
                    ret += "0100";
                }
                else
                {
                    ret += "1000";
                }
            }
            return ret;
        }

        protected override bool InitGraphTable()
        {
            // The table is named after the type. It gets one time column for the sweeps, or a text
            // column of patterns for the other types.
            TableName = m_TestParameter;
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = Description;

            if (m_TestParameter.Equals("T_WakeUp"))
            {
                m_GraphTable.AddFurtherColumn("T_WakeUp", UnitType.Time, -3, 3, 12, true);
            }
            else if (m_TestParameter.Equals("T_Init"))
            {
                m_GraphTable.AddFurtherColumn("T_Init", UnitType.Time, -3, 3, 12, true);
            }
            else
            {
                m_GraphTable.AddFurtherColumn("Test Pattern", 48, true);
            }
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;
            if (!InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", m_GraphTable.Name);
                return false;
            }
            AttachViewer(false);
            return true;
        }

        /// <summary>
        /// Runs one measurement: it edits the sequence for the current time or pattern, measures
        /// with TestBer, records the row, and then either schedules the next step or sets the final
        /// Result.
        /// </summary>
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            bool testPass = true;
            double meas;

            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            // Systems are stopped before each sequence edit.
            StopSystems();
            bool test = false;
            test = GenerateTestPattern();
            if (!test)
            {
                if (m_TestParameter.Equals("T_WakeUp"))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not find a block called \"ULPSExit\" within the sequence", "");
                }
                else if (m_TestParameter.Equals("T_Init"))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not find a block called \"Init\" within the sequence", "");
                }
                else
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not find a block called \"Escape\" within the sequence", "");
                }
                return false;
            }
            // On abort the edit is kept, but nothing is measured, recorded or scheduled.
            if (Abort)
            {
                return true;
            }
            meas = TestBer(m_BerLimit.Value, StepMessage);

            // Invalid Data entry shouldn't have a single error on data.
            // Test tend to throw some errors in which case we assume it is not in Escape Mode
            if (meas == 2)
            {
                meas = 0;
            }
            // Any positive result fails the step. For T_WakeUp the time is also stored as the
            // latest failing or passing value.
            if (meas > 0)
            {
                if (m_TestParameter.Equals("T_WakeUp"))
                {
                    m_MaxFailed = m_MeasValue.Value;
                }
                testPass = false;
            }
            else
            {
                if (m_TestParameter.Equals("T_WakeUp"))
                {
                    m_MaxPassed = m_MeasValue.Value;
                }
                testPass = true;
            }
            AddResults(testPass);
            // NextStep advances m_CurrentStep or m_MeasValue before the message is built, so the
            // message names the step about to run.
            if (NextStep(testPass))
            {
                GenerateStepMessage();
                FireNextStepRequest();
            }
            else
            {
                NextState();
            }
            return true;
        }

        /// <summary>
        /// For the sweeps, a pass ends the run and a fail moves to the next range value until
        /// GetNext runs out; T_WakeUp with 6 steps therefore stops at the first time that passes.
        /// Pattern types advance the index and stop after the last pattern.
        /// </summary>
        private bool NextStep(bool previousTestResult)
        {
            double newValue;

            if (m_TestParameter.Equals("T_WakeUp") || m_TestParameter.Equals("T_Init"))
            {
                if (previousTestResult)
                {
                    return false;
                }
                if (m_TestRange.GetNext(out newValue))
                {
                    m_MeasValue.Value = newValue;
                }
                else
                {
                    return false;
                }
                return true;
            }
            m_CurrentStep++;
            return (m_CurrentStep < m_TestPatterns.Count);
        }

        private void GenerateStepMessage()
        {
            if (m_TestParameter.Equals("T_WakeUp"))
            {
                StepMessage = "Testing WakeUp: " + m_MeasValue;
            }
            else if (m_TestParameter.Equals("T_Init"))
            {
                StepMessage = "Testing Init: " + m_MeasValue;
            }
            else
            {
                // Reads m_TestPatterns at m_CurrentStep, so this must only run while the index is
                // in range.
                StepMessage = "Testing -" + m_TestParameter + " = " + m_TestPatterns[m_CurrentStep];
            }
        }

        private void AddResults(bool passed)
        {
            // For T_WakeUp only points at or below the spec minimum set the verdict, so a pass
            // above it leaves m_TestPassed unchanged. T_Init takes its verdict from the time
            // alone, whatever the measurement said.
            if (m_TestParameter.Equals("T_WakeUp"))
            {
                AddEntry(m_TableName, "T_WakeUp", m_MeasValue.Value);
                if (m_MeasValue.Value <= m_Spec.MinAbsolute.Value)
                {
                    m_TestPassed = passed;
                }
            }
            else if (m_TestParameter.Equals("T_Init"))
            {
                AddEntry(m_TableName, "T_Init", m_MeasValue.Value);
                m_TestPassed = (m_MeasValue.Value >= m_Spec.MinAbsolute.Value);
            }
            else
            {
                AddEntry(m_TableName, "Test Pattern", m_TestPatterns[m_CurrentStep]);
                // A single failing pattern fails the whole test. Init sets m_TestPassed to
                // true (in base.Init), so passes leave it unchanged.
                if (!passed) //Invalid Escape Mode data shoudn't have any errors
                {
                    m_TestPassed = false;
                }
            }
            // One pass/fail result is added for every step, whatever the type.
            AddResult(m_TableName, passed);
        }

        private void NextState()
        {
            // Any outcome other than a pass is reported as Failed.
            if (m_TestPassed)
            {
                Result.Value = ProcedureResultType.Passed;
            }
            else
            {
                Result.Value = ProcedureResultType.Failed;
            }
        }


        protected override bool CleanUp(bool sequenceComplete)
        {
            // Base clean-up runs first, and its return value is passed back unchanged.
            bool ret = base.CleanUp(sequenceComplete);
            if (m_TestParameter.Equals("T_Init"))
            {
                // Restores the value that Init saved for T_Init.
                Product.TriggeredStart = m_TriggeredStart;
                m_TriggerMode = DPhyStartTriggerE.LPLO;
            }
            return ret;
        }
		#endregion
    }
}
