/*
 * Runs one of six C-PHY low-power behavioral tests, chosen by the type string given at
 * construction, by editing a named block of a pattern-generator sequence and checking the DUT's
 * bit error rate. OnCreate sets the test mode and exposes the properties for that test. Init
 * builds the list of LP-state patterns or the timing range, loads the sequence files into the
 * generator and writes the first pattern into the block. Each Step rewrites the block for the
 * current pattern or time, runs it, reads the BER, records the result and either queues another
 * step or sets the final verdict. m_CurrentStep, m_MeasValue, m_TestPatterns and m_Sequence carry
 * state between these calls, and CleanUp restores the triggered-start setting that Init saved for
 * the Init test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using System.Threading;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
    /// <summary>
    /// Two kinds of test share this class: the timing tests "T_Init" and "T_WakeUp" sweep a
    /// duration through m_TestRange, while the four escape-mode tests step through a list of
    /// comma-separated LP-state strings, one per step.
    /// </summary>
    class BehavioralSequences : CPhyMeasurementProcedure
    {
        /// <summary>
        /// Sequence held by the pattern generator after loading; GenerateTestPattern edits its
        /// blocks in place before each StoreSequence.
        /// </summary>
        protected DataSequence m_Sequence;
        /// <summary>
        /// Eight-character bit string of '0' and '1' used as the command seed or extra bits; only
        /// created for the two tests that show it as a property.
        /// </summary>
        protected VFString m_BlockSeed;
        /// <summary>
        /// Index into m_TestPatterns for the escape-mode tests; reset to 0 in Init and advanced in
        /// NextStep.
        /// </summary>
        protected int m_CurrentStep;
        protected int m_SequenceBlockIndex;
        /// <summary>
        /// Each entry is a comma-separated list of CPhyDataTypeE names, such as "LP111,LP100", that
        /// becomes one description per name in the "Escape" block.
        /// </summary>
        protected List<string> m_TestPatterns;
        protected string m_TestParameter;
        /// <summary>
        /// Sequence file run before the wake-up measurement to drive the DUT into ULPS.
        /// </summary>
        protected VFString m_UlpFile = new VFString("ULPS Entry Sequence", "ULPEntry.seq");
        /// <summary>
        /// Sequence file holding the "ULPSExit" block for T_WakeUp; OnCreate replaces it with a
        /// file holding an "Init" block for T_Init.
        /// </summary>
        protected VFString m_SeqFile = new VFString("ULPS Entry and Exit Sequence", "ULP.seq");
        protected VFValue m_MinTested = new VFValue("Minimum Tested Value", 0.9e-3, 0.0, 1.0, UnitType.Time);
        protected VFValue m_MaxTested = new VFValue("Maximum Tested Value", 1.4e-3, 0.0, 1.0, UnitType.Time);
        protected VFValue m_MinSpec = new VFValue("Minimum Specification", 0.0, 0.0, 1.0, UnitType.Time);
        protected VFValue m_MaxSpec = new VFValue("Maximum Specifictation", 300E-9, 0.0, 1.0, UnitType.Time);
        /// <summary>
        /// Duration currently under test for the timing tests; converted to a count of LP-clock
        /// periods when written into the sequence block.
        /// </summary>
        protected VFValue m_MeasValue = new VFValue("Measured Value", 0.0, -2,2, UnitType.Time);
        /// <summary>
        /// LP-state prefix put in front of every escape-mode command pattern so each command is
        /// preceded by the same entry sequence.
        /// </summary>
        protected string m_EscapeModeEntry = "LP111,LP100,LP000,LP001,LP000";
        /// <summary>
        /// Holds Product.TriggeredStart as Init found it so CleanUp can put it back after the
        /// T_Init run.
        /// </summary>
        protected bool m_TriggeredStart;
        // Constructor
        public BehavioralSequences(int procedureID, string type)
            : base(procedureID, CPhyChannelE.Clock, "T_WakeUp")
        {
            // The type string must be one of the six names handled in OnCreate; any other value
            // makes OnCreate throw.
            m_TestParameter = type;
            m_TestPatterns = new List<string>();
        }

        //----------------------------------------------------------------
        // Method:  OnCreate(), Overrriding VFObject method
        //
        //----------------------------------------------------------------
        public override bool OnCreate()
        {
            // The test mode is set before base.OnCreate runs, so the base class sees ULP for the
            // wake-up test and Behavioral for all others.
            if (m_TestParameter.Equals("T_WakeUp"))
            {
                m_TestMode = MipiTestModeE.ULP;
            }
            else
            {
                m_TestMode = MipiTestModeE.Behavioral;
            }

            if (!base.OnCreate())
            {
                return false;
            }
            // Each case sets the name, description and editable properties for one test; for the
            // escape-mode tests the step count is left editable but Init overwrites it with the
            // number of patterns.
            switch (m_TestParameter)
            {
                case "T_Init":
                    Name = "Test 2.2.1 Init. Period TINIT";
                    Description = "This procedure tests TINIT is greater that the minimun value";
                    m_Steps.SetValueAndDefault(6);
                    m_Steps.Visibility = VFVisibilityE.NotVisible;
                    // Replaces the default ULPS file property so T_Init loads a sequence
                    // containing an "Init" block instead.
                    m_SeqFile = new VFString("Test Sequence", "Init.seq");
                    Properties.Add(m_SeqFile);
                    m_Spec = Product.GetSpec("T_Init");
                    //Compliance Mode
                    if (Product.ComplianceMode)
                    {
                        // In compliance mode only one step is run, at exactly the specification
                        // minimum, instead of sweeping the tested range.
                        m_MeasValue.Value = m_Spec.MinAbsolute.Value;
                        m_Steps.SetValueAndDefault(1);
                    }
                    else
                    {
                        // Outside compliance mode the Init sweep defaults to the range 0 to 1 ms,
                        // with the step count fixed at 6 and hidden from the user.
                        m_MinTested.SetValueAndDefault(0.0);
                        m_MaxTested.SetValueAndDefault(1e-3);
                        Properties.Add(m_MinTested);
                        Properties.Add(m_MaxTested);
                    }
                    break;
                case "T_WakeUp":
                    Name = "Test 2.2.2 ULPS Exit TWAKEUP";
                    Description = "This procedure tests ULPS Exit with minimum duration wake up sequence.";
                    m_Steps.SetValueAndDefault(6);
                    m_Steps.Visibility = VFVisibilityE.NotVisible;
                    Properties.Add(m_UlpFile);
                    Properties.Add(m_SeqFile);
                    //Compliance Mode
                    if (Product.ComplianceMode)
                    {
                        // Same one-step compliance setup as for T_Init, but m_Spec here is
                        // whatever the base class set up, since this case does not call
                        // Product.GetSpec.
                        m_MeasValue.Value = m_Spec.MinAbsolute.Value;
                        m_Steps.SetValueAndDefault(1);
                    }
                    else
                    {
                        Properties.Add(m_MinTested);
                        Properties.Add(m_MaxTested);
                    }
                    break;
                case "Invalid_Escape_Mode_Entry":
                    Name = "Test 2.2.3 Invalid/Aborted Escape Entry";
                    Description = "This procedure tests Invalid and Aborted Escape Mode Entry";
                    m_Steps.Visibility = VFVisibilityE.Editable;
                    break;
                case "Invalid_Escape_Mode_Command":
                    Name = "Test 2.2.4 Invalid/Aborted Escape Command";
                    Description = "This procedure tests Invalid and Aborted Escape Commands";
                    // Default seed "00011110" is turned into 16 LP states and then corrupted in
                    // eight ways by CorruptCommand.
                    m_BlockSeed = new VFString("Entry Command Pattern", "00011110");
                    Properties.Add(m_BlockSeed);
                    m_Steps.Visibility = VFVisibilityE.Editable;
                    break;
                case "Escape_Mode_Post_Trigger":
                    Name = "Test 2.2.5 Post-Trigger-Command";
                    Description = "This procedure verifies that the DUT LP-RX ignores any extra bits received following a Trigger Command.";
                    // These bits are appended after each trigger command so the test can check
                    // that the extra bits are ignored.
                    m_BlockSeed = new VFString("Extra bits", "00011110");
                    Properties.Add(m_BlockSeed);
                    m_Steps.Visibility = VFVisibilityE.Editable;
                    break;
                case "Escape_Mode_Unsupported":
                    Name = "Test 2.2.6 Data Lane LP-RX Escape Mode Unsupported/Unassigned Commands";
                    Description = "This procedure verifies that the DUT’s Data Lane LP-RX properly ignores unsupported and unassigned Escape Mode commands.";
                    m_Steps.Visibility = VFVisibilityE.Editable;
                    break;
                default:
                    throw new Exception("Invalid Test Type");
            }
            m_BerLimit.Visibility = VFVisibilityE.Editable;
            return true;
        }

        //----------------------------------------------------------------
        // Method:  Init()
        //
        //----------------------------------------------------------------
        protected override bool Init()
        {
            m_TestPassed = false;
            m_CurrentStep = 0;
            // For escape-mode tests the step count is taken from the current pattern list before
            // it is cleared and rebuilt below, so it reflects whatever that list held from the
            // last run (empty on the first).
            if (!m_TestParameter.Equals("T_WakeUp") && !m_TestParameter.Equals("T_Init"))
            {
                m_Steps.Value = m_TestPatterns.Count;
            }
            if (!base.Init())
            {
                return false;
            }

            //Trigger Mode
            if (m_TestParameter.Equals("T_Init"))
            {
                // Saves the current triggered-start flag so CleanUp can put it back once the
                // T_Init run ends.
                m_TriggeredStart = Product.TriggeredStart;
                m_TriggerMode = CPhyStartTriggerE.LPL;
            }

            //Generate test patterns
            m_TestPatterns.Clear();
            switch (m_TestParameter)
            {
                case "T_Init":
                case "T_WakeUp":
                    // Pass and fail bounds are cleared so each run starts without limits left over
                    // from an earlier run; Step then fills in m_MaxPassed or m_MaxFailed for
                    // T_WakeUp.
                    m_MinPassed = VFNumber.Invalid;
                    m_MaxPassed = VFNumber.Invalid;
                    m_MinFailed = VFNumber.Invalid;
                    m_MaxFailed = VFNumber.Invalid;

                    m_ComplianceMode = Product.ComplianceMode;
                    if (m_ComplianceMode)
                    {
                        m_TestRange.Start = m_Spec.MinAbsolute.Value;
                        m_TestRange.End = m_Spec.MinAbsolute.Value;
                    }
                    else
                    {
                        m_TestRange.Start = m_MinTested.Value;
                        m_TestRange.End = m_MaxTested.Value;
                    }
                    // When the start equals the end, as in compliance mode, the range gets one
                    // step so only that single duration is tried.
                    if (m_TestRange.Start == m_TestRange.End)
                    {
                        m_TestRange.NumberOfSteps = 1;
                    }
                    else
                    {
                        m_TestRange.NumberOfSteps = m_Steps.Value;
                    }
                    // The first value of the range becomes the duration written into the sequence
                    // for the first step.
                    m_TestRange.GetFirst(out double result);
                    m_MeasValue.Value = result;
                    break;
                case "Invalid_Escape_Mode_Entry":
                    // Both escape-entry patterns return to LP111 before the entry sequence
                    // completes.
                    m_TestPatterns.Add("LP111,LP100,LP000,LP001,LP111");
                    m_TestPatterns.Add("LP111,LP100,LP111,LP111,LP111");
                    break;
                case "Invalid_Escape_Mode_Command":
                    m_TestPatterns.Clear();
                    string newValues = ConvertToLpStates(m_BlockSeed.Value);
                    // Eight variants are built: variant i overwrites the last 2i+1 LP states with
                    // LP111, so with the 8-bit seed variant 0 changes 1 of 16 states and variant 7
                    // changes 15.
                    for (int i = 0; i < 8; i++)
                    {
                        string testv = CorruptCommand(newValues, i);
                        m_TestPatterns.Add(testv);
                    }
                    // The entry prefix is added only after corruption, so CorruptCommand never
                    // touches the entry sequence itself.
                    for (int i = 0; i < 8; i++)
                    {
                        m_TestPatterns[i] = m_TestPatterns[i].Insert(0, m_EscapeModeEntry + ",");
                    }
                    break;
                case "Escape_Mode_Post_Trigger":
                    m_TestPatterns.Clear();
                    // Each of the four command bytes is followed by the extra bits from
                    // m_BlockSeed before conversion, so one pattern holds 8 plus the seed length
                    // bits, two LP states per bit.
                    m_TestPatterns.Add(m_EscapeModeEntry + "," + ConvertToLpStates("01100010" + m_BlockSeed.Value));
                    m_TestPatterns.Add(m_EscapeModeEntry + "," + ConvertToLpStates("01011101" + m_BlockSeed.Value));
                    m_TestPatterns.Add(m_EscapeModeEntry + "," + ConvertToLpStates("00100001" + m_BlockSeed.Value));
                    m_TestPatterns.Add(m_EscapeModeEntry + "," + ConvertToLpStates("10100000" + m_BlockSeed.Value));
                    break;
                case "Escape_Mode_Unsupported":
                    // These three bytes are put in the list only so GenerateUnsupportedCommands
                    // can drop them from the full set of 256; that method then replaces the list.
                    m_TestPatterns.Add("11100001");
                    m_TestPatterns.Add("00011110");
                    m_TestPatterns.Add("01100010");
                    GenerateUnsupportedCommands();
                    break;
                default:
                    throw new Exception("Invalid Test Type");
            }

            //Load sequence for cleaning and to generate pattern with right information
            //Wake up test
            //Message with lanes in LP-11 state
            //Send the wake up pulse during the minimum width time
            if (m_TestParameter.Equals("T_WakeUp"))
            {
                // Wake-up setup: run the ULPS entry sequence for about two seconds, then switch to
                // the HS sequence and measure BER; a zero BER means the DUT still answered and so
                // is not asleep.
                StopSystems();
                LoadSequenceFromFile(m_UlpFile.Value, false);
                m_CPhyPatternGenerator.StoreSequence();
                Thread.Sleep(500);
                StartSystems(true);
                Thread.Sleep(2000);
                StopSystems();
                LoadSequenceFromFile(Product.HsSequenceFile.Value, false);
                m_CPhyPatternGenerator.StoreSequence();
                Thread.Sleep(500);
                StartSystems(true);
                double ber = TestBer(m_BerLimit.Value, "Testing the DUT goes to sleeep");
                if (ber == 0)
                {
                    Log(VFLogSeverityTypeE.Critical, "The DUT is not in ULPS or came out without a proper Twakeup");
                    return false;
                }
                StopSystems();
                // The test sequence is loaded but not stored here; it is stored after
                // GenerateTestPattern has written the first duration into its block.
                LoadSequenceFromFile(m_SeqFile.Value, false);
                StopSystems();
            }
            else
            {
                StopSystems();
                if (m_TestParameter.Equals("T_Init"))
                {
                    LoadSequenceFromFile(m_SeqFile.Value, false);
                }
                else
                {
                    // All escape-mode tests share the product's behavioral sequence file, which
                    // must contain a block named "Escape".
                    LoadSequenceFromFile(Product.BehavioralSequenceFile.Value, false);
                }
                StopSystems();
            }

            // The generator's sequence is edited in place, so the later StoreSequence call sends
            // the edited block to the instrument.
            m_Sequence = m_CPhyPatternGenerator.Sequence;
            bool found = false;
            if (m_TestParameter.Equals("T_WakeUp") || m_TestParameter.Equals("T_Init"))
            {
                found = GenerateTestPattern();
            }
            else
            {
                // The range step count is set to the pattern count for the escape-mode tests,
                // while Step and NextStep advance through the patterns by m_CurrentStep.
                m_TestRange.NumberOfSteps = m_TestPatterns.Count;
                found = GenerateTestPattern();
            }

            if (!found)
            {
                if (m_TestParameter.Equals("T_WakeUp"))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not find a block called \"ULPSExit\" within the sequence");
                }
                else if (m_TestParameter.Equals("T_Init"))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not find a block called \"Init\" within the sequence");
                }
                else
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not find a block called \"Escape\" within the sequence");
                }
                return false;
            }

            m_CPhyPatternGenerator.StoreSequence();
            Thread.Sleep(500);
            // The step message must be built after the patterns or the first duration exist, since
            // it reads either m_MeasValue or m_TestPatterns[m_CurrentStep].
            GenerateStepMessage();
            return true;
        }

        //Generate all Unsupported commands
        private void GenerateUnsupportedCommands()
        {
            // Template of eight zeros used for left-padding the binary text.
            string command = "00000000";
            //Generate all posible patterns
            List<string> AllCommands = new List<string>();
            // Builds all 256 eight-bit strings; for example j = 5 gives "101", inserting it at
            // position 5 gives "00000101000", and keeping the first eight characters yields
            // "00000101".
            for (int j = 0; j < 256; j++)
            {
                string current = System.Convert.ToString(j, 2); //Generate binary
                current = command.Insert(8 - current.Length, current); //Pad with leading zeros
                current = current.Remove(8); //8 first bits
                AllCommands.Add(current);
            }
            //Remove not valid commands
            foreach (string tp in m_TestPatterns)
            {
                AllCommands.Remove(tp);
            }
            //String to write into the Frame Generator
            List<string> tpc = new List<string>();
            foreach (string ac in AllCommands)
            {
                string convertedString = ConvertToLpStates(ac);
                //Add Escape Mode entry pattern
                convertedString = m_EscapeModeEntry + "," + convertedString;
                tpc.Add(convertedString);
            }

            // The list is replaced rather than appended to, so the three removed bytes are not
            // themselves tested.
            m_TestPatterns = tpc;
        }

        //Generate test patterns
        string CorruptCommand(string command, int i)
        {
            string newvalue = command;

            // For i from 0 to 7 this gives 1, 3, ... 15 states overwritten from the end; the list
            // must have at least count entries, or the loop index goes below zero and the array
            // access throws.
            int count = (i * 2) + 1;
            string[] CT = newvalue.Split(',');
            // The loop runs while ti >= CT.Length - count, so exactly the last count entries are
            // set to LP111.
            for (int ti = CT.Length - 1; ti > CT.Length - (count + 1); ti--)
            {
                CT[ti] = "LP111";
            }
            newvalue = String.Join(",", CT);

            return newvalue;
        }

        //Generate Test Pattern
        bool GenerateTestPattern()
        {
            // Finds the first block whose name matches the test and edits it; returns false when
            // no such block exists so Init can log which block name was missing.
            switch (m_TestParameter)
            {
                case "T_Init":
                    m_SequenceBlockIndex = 0;
                    while (m_SequenceBlockIndex < m_Sequence.Blocks.Length)
                    {
                        if (m_Sequence.Blocks[m_SequenceBlockIndex].Name == "Init")
                        {
                            // The tested time becomes a count of LP periods, rounded to the
                            // nearest whole number; for example an LpFrequency of 10e6 and a time
                            // of 1e-3 give 10000.
                            m_Sequence.Blocks[m_SequenceBlockIndex].Descriptions[0].Number = (int)Math.Round(m_CPhyPatternGenerator.CPhyTiming.LpFrequency * m_MeasValue.Value);
                            return true;
                        }
                        m_SequenceBlockIndex++;
                    }
                    break;
                case "T_WakeUp":
                    m_SequenceBlockIndex = 0;
                    while (m_SequenceBlockIndex < m_Sequence.Blocks.Length)
                    {
                        if (m_Sequence.Blocks[m_SequenceBlockIndex].Name == "ULPSExit")
                        {
                            m_Sequence.Blocks[m_SequenceBlockIndex].Descriptions[0].Number = (int)Math.Round(m_CPhyPatternGenerator.CPhyTiming.LpFrequency * m_MeasValue.Value);
                            return true;
                        }
                        m_SequenceBlockIndex++;
                    }
                    break;
                case "Invalid_Escape_Mode_Entry":
                case "Invalid_Escape_Mode_Command":
                case "Escape_Mode_Post_Trigger":
                case "Escape_Mode_Unsupported":
                    m_SequenceBlockIndex = 0;
                    while (m_SequenceBlockIndex < m_Sequence.Blocks.Length)
                    {
                        if (m_Sequence.Blocks[m_SequenceBlockIndex].Name == "Escape")
                        {
                            //Divide test pattern
                            int index3 = 0;
                            // The current pattern is split on commas; every token must exactly
                            // match a CPhyDataTypeE name or Enum.Parse throws.
                            string[] patterns = m_TestPatterns[m_CurrentStep].Split(',');
                            // The block's descriptions are replaced by a new array with one entry
                            // per LP state, each repeated once, so the block's previous contents
                            // are discarded.
                            m_Sequence.Blocks[m_SequenceBlockIndex].Descriptions = new DataBlockDescription[patterns.Length];
                            foreach (string pattern in patterns)
                            {
                                m_Sequence.Blocks[m_SequenceBlockIndex].Descriptions[index3].DescriptionType = (CPhyDataTypeE)Enum.Parse(typeof(CPhyDataTypeE), pattern);
                                m_Sequence.Blocks[m_SequenceBlockIndex].Descriptions[index3].Number = 1;
                                index3++;
                            }
                            return true;
                        }
                        m_SequenceBlockIndex++;
                    }
                    break;
                default:
                    throw new Exception("Invalid Test Type");
            }
            //Sequence not found
            return false;
        }
        // Convert the entire 8 bits sequence to LP_STates
        string ConvertToLpStates(string lpdata)
        {
            // Each bit becomes two states, '0' as LP001 then LP000 and any other character as
            // LP100 then LP000; for "10" the result is "LP100,LP000,LP001,LP000".
            string lpstates = "";
            for (int i = 0; i < lpdata.Length; i++)
            {
                if (lpdata[i] == '0')
                {
                    lpstates += ",LP001,LP000";
                }
                else
                {
                    lpstates += ",LP100,LP000";
                }
            }
            // Drops the leading comma added by the first bit; with an empty input there is nothing
            // to remove and Remove throws, so callers must pass at least one bit.
            lpstates = lpstates.Remove(0, 1);
            return lpstates;
        }

        //----------------------------------------------------------------
        // Method:  InitGraphTable()
        //
        //----------------------------------------------------------------
        protected override bool InitGraphTable()
        {
            TableName = m_TestParameter;
            m_GraphTable = new VFGraphTable(m_TableName);
            m_GraphTable.Caption = m_TableName;
            m_GraphTable.Title = m_GraphTable.Caption;
            m_GraphTable.SubTitle = Description;
            // The timing tests get a time column for the tested duration, while escape-mode tests
            // get a text column wide enough for the LP-state pattern.
            if (m_TestParameter.Equals("T_WakeUp"))
            {
                m_GraphTable.AddFurtherColumn("T_WakeUp", UnitType.Time, -3, 3, 12);
            }
            else if (m_TestParameter.Equals("T_Init"))
            {              
                m_GraphTable.AddFurtherColumn("T_Init", UnitType.Time, -3, 3, 12);
            }
            else
            {
                m_GraphTable.AddFurtherColumn("Test Pattern", 48);
            }
            // A single pass/fail column applies to every value in a row.
            m_GraphTable.PassFailColumn = PassFailColumnType.OneForAllY;

            if (!base.InitTableData(m_GraphTable))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not initialize graph table \"{0}\"", Name);
                return false;
            }
            AttachViewer(false);
            return true;
        }

        //----------------------------------------------------------------
        // Method:  Step()
        //
        //----------------------------------------------------------------
        protected override bool Step(VFSequenceStepInfo sequenceStepInfo)
        {
            bool measOk = true;

            if (!base.Step(sequenceStepInfo))
            {
                return false;
            }

            //Generate and Load pattern
            StopSystems();
            GenerateTestPattern();          
            m_CPhyPatternGenerator.StoreSequence();
            Thread.Sleep(500);         
            StartSystems(true);

            // When the run has been aborted the step returns without measuring or recording a
            // result.
            if (Abort)
            {
                return true;
            }

            //Get DUT BER, it should be 0
            double ber = TestBer(m_BerLimit.Value, StepMessage);
            // Any nonzero BER counts as a failure; for T_WakeUp the duration is also kept as the
            // latest passed or failed value.
            if (ber > 0.0)
            {
                if (m_TestParameter.Equals("T_WakeUp"))
                {
                    m_MaxFailed = m_MeasValue.Value;
                }
                measOk = false;
            }
            else
            {
                if (m_TestParameter.Equals("T_WakeUp"))
                {
                    m_MaxPassed = m_MeasValue.Value;
                }
                measOk = true;
            }

            AddResults(measOk);

            //Check if more steps available
            if (NextStep(measOk))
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

        //Go to next information to be stored
        bool NextStep(bool previousTestResult)
        {
            // Timing tests stop at the first passing duration and otherwise move to the next value
            // in the range; escape-mode tests run every pattern whatever the result.
            if (m_TestParameter.Equals("T_WakeUp") || m_TestParameter.Equals("T_Init"))
            {
                if (previousTestResult)
                {
                    //Measurement passed. Success
                    return false;
                }
                if (m_TestRange.GetNext(out double result))
                {
                    m_MeasValue.Value = result;
                }
                else
                {
                    //No more test pattern to create
                    return false;
                }
            }
            else
            {
                // m_CurrentStep is advanced before the bounds check, so it never points past the
                // last pattern when GenerateTestPattern reads it.
                m_CurrentStep++;
                if (m_CurrentStep >= m_TestPatterns.Count)
                {
                    //No more test pattern to create
                    return false;
                }
            }
            return true;
        }

        // Generate Step Message
        void GenerateStepMessage()
        {
            if (m_TestParameter.Equals("T_WakeUp"))
            {
                // m_MeasValue is concatenated as the object, so the text comes from its string
                // conversion rather than the raw number.
                StepMessage = "Testing WakeUp: " + m_MeasValue;
            }
            else if (m_TestParameter.Equals("T_Init"))
            {
                StepMessage = "Testing Init: " + m_MeasValue;
            }
            else
            {
                StepMessage = "Testing -" + m_TestParameter + " = " + m_TestPatterns[m_CurrentStep];
            }
        }

        // Add data to table
        void AddResults(bool passed)
        {
            if (m_TestParameter.Equals("T_WakeUp"))
            {
                // T_WakeUp's verdict is updated only for durations at or below the spec minimum; a
                // step that passes at a longer duration is recorded in the table but does not set
                // m_TestPassed.
                AddEntry(m_TableName, "T_WakeUp", m_MeasValue.Value);
                if (m_MeasValue.Value <= m_Spec.MinAbsolute.Value)
                {
                    m_TestPassed = passed;
                }
            }
            else if (m_TestParameter.Equals("T_Init"))
            {
                AddEntry(m_TableName, "T_Init", m_MeasValue.Value);
                // The Init verdict depends only on whether the tested time reaches the spec
                // minimum, not on the BER result (a run at the minimum, as in compliance mode,
                // passes; it could never pass with '>').
                m_TestPassed = m_MeasValue.Value >= m_Spec.MinAbsolute.Value;
            }
            else
            {
                // For escape-mode tests one failed pattern makes the whole test fail; because Init
                // starts m_TestPassed at false and this branch never sets it true, NextState
                // reports a failure for these tests.
                AddEntry(m_TableName, "Test Pattern", m_TestPatterns[m_CurrentStep]);
                if (!passed)
                {
                    m_TestPassed = false;
                }
            }
            // Each step adds one table row, with the pass/fail flag from the BER check, whatever
            // verdict was set above.
            AddResult(m_TableName, passed);
        }

        //Go to next state
        void NextState()
        {
            //If test is ok
            if (m_TestPassed)
            {
                // The verdict is set only when the last step has run, using m_TestPassed as left
                // by AddResults.
                Result.Value = ProcedureResultType.Passed;
            }
            else
            {
                Result.Value = ProcedureResultType.Failed;
            }
        }

        //----------------------------------------------------------------
        // Method:  CleanUp()
        //
        //----------------------------------------------------------------
        protected override bool CleanUp(bool sequenceComplete)
        {
            // The base cleanup runs first, then the triggered-start flag saved in Init is restored
            // for T_Init, so the product setting is the same as before the run.
            bool result = base.CleanUp(sequenceComplete);

            //Trigger Mode
            if (m_TestParameter.Equals("T_Init"))
            {
                Product.TriggeredStart = m_TriggeredStart;
                m_TriggerMode = CPhyStartTriggerE.LPL;
            }
            return result;
        }
    }
}
