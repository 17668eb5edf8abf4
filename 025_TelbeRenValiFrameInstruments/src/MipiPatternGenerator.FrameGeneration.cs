/*
 * Builds the MIPI test pattern for the current sequence and sends it to AWG channels or to a
 * ParBERT system, one segment per sequence entry. GenerateFrame optionally reloads the sequence
 * from its file and clears AWG segments. It writes an optional pre-trigger block and an Lp11
 * intro, then walks every sequenced block description by description. Per-lane text buffers
 * collect the pattern: index 0 is the clock and indices 1 to m_Channels are the data lanes, with
 * two characters per HS position and four per LP position. Flags carried across descriptions track
 * whether the line is in HS and whether the clock runs continuously, so each description adds only
 * the transitions it needs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        private void GenerateFrame()
        {
            // Progress and the abort flag are reset at the start of every run, and the start event
            // fires even when the sequence turns out to be empty and the method returns at once.
            m_Progress = 0;
            m_Abort = false;
            Progress?.Invoke(this, new ProgressStatusArg("Calculation started", m_Progress));
            if (m_GeneratedSequence.Blocks == null || m_GeneratedSequence.Blocks.Length == 0) { return; }
            // Counts the progress steps: one per sequence entry plus one, one for the pre-trigger
            // block, one per entry that loops, and one more. For example, 3 entries that are
            // triggered, with one loop counter above 1, give 7 steps; with 2 data lanes the range
            // is split into 7 * 3 = 21 parts.
            int steps = m_GeneratedSequence.BlockNumber.Length + 1;
            if (m_GeneratedSequence.Triggered) { steps += 1; }
            for (int i = 0; i < m_GeneratedSequence.LoopCounter.Length; i++)
            {
                if (m_GeneratedSequence.LoopCounter[i] > 1) { steps += 1; }
            }
            steps += 1;
            m_DeltaProgress = m_MaxProgress / ((steps) * (m_Channels + 1));

            // The sequence is re-parsed from its file unless reloading is suppressed. Only bus
            // entries marked active contribute their lane counts to the parser.
            if (m_GeneratedSequence.Filename != null && !m_SuppressReloadOfSequence)
            {
                List<int> lanes = new List<int>();
                for (int i = 0; i < m_MipiBusLayout.Length; i++)
                {
                    if (m_MipiBusLayout.Active[i])
                    {
                        lanes.Add(m_MipiBusLayout.NumberOfLanes[i]);
                    }
                }
                PatternParser pp = new PatternParser(lanes.ToArray());
                // ReadSequence replaces m_GeneratedSequence, so the Triggered setting is saved
                // first and put back afterwards.
                bool backupTrigger = m_GeneratedSequence.Triggered;
                m_GeneratedSequence = pp.ReadSequence(m_LsbFirst, m_ManualLpFraming, m_GeneratedSequence.Filename, m_MipiTimings.HsFrequency, m_MipiTimings.LpFrequency, m_MipiBusLayout.NumberOfLanes);
                m_GeneratedSequence.Triggered = backupTrigger;
            }


            // The count includes the clock channel, hence m_Channels + 1.
            m_GeneratedSequence.StartTransmitting(m_Channels + 1);
            int noc, i2;
            if (AwgMode)
            {
                // For VFAgM8197A the first AWG is stopped and put into config mode before any
                // segment work.
                if (m_Awgs[0] is VFAgM8197A)
                {
                    m_Awgs[0].Stop();
                    ((VFAgM8197A)m_Awgs[0]).SetConfigMode(true);
                }
                if (m_Awgs[0] is VFAgM8197A || m_Awgs[0] is VFAgM8195A)
                {
                    // Software skew is zeroed and the hardware delays are recalculated for both
                    // VFAgM8197A and VFAgM8195A.
                    ResetSoftwareSkew();
                    RecalculatAndSetM8195ADelays();
                }
                // Segments are deleted on every channel of each connected AWG, so segment indices
                // written below start from an empty memory.
                for (int iAwg = 0; iAwg < m_Awgs.Length; iAwg++)
                {
                    if (m_Awgs[iAwg] != null && m_Awgs[iAwg].Connected)
                    {
                        for (noc = m_Awgs[iAwg].GetNumberOfChannels(), i2 = 0; i2 < noc; i2++) { m_Awgs[iAwg].GetChannel(i2).DeleteAllSegments(); }
                    }
                }
            }
            if (m_GeneratedSequence.Triggered)
            {
                // The pre-trigger block is 2^14 * LpDivider positions long. It holds Lp00, Lp11 or
                // HS clock data, depending on TriggeredSequenceStart.
                StringBuilder lpD = new StringBuilder();
                StringBuilder hsD = new StringBuilder();
                const int hsLength = 1 << 14;
                if (TriggeredSequenceStart == SequenceStartBlockE.Lp00)
                {
                    AddLpHsState(MipiLpCodingE.Lp00, hsLength * m_InstrumentParameter.LpDivider, lpD, hsD);
                }
                else if (TriggeredSequenceStart == SequenceStartBlockE.Lp11)
                {
                    AddLpHsState(MipiLpCodingE.Lp11, hsLength * m_InstrumentParameter.LpDivider, lpD, hsD);
                }
                else
                {
                    int length2;
                    length2 = hsLength * m_InstrumentParameter.LpDivider;
                    AddHsClockData(ref length2, lpD, hsD, false);
                }
                if (AwgMode)
                {
                    // In AWG mode the pre-trigger becomes its own sequence entry at index 0. Its
                    // length is the HS position count of the generated buffer.
                    MipiBlock triggerBlock = new MipiBlock(m_Channels);
                    triggerBlock.Name = "PreTrigger";
                    triggerBlock.Descriptions = new MipiBlockDescription[1];
                    if (TriggeredSequenceStart == SequenceStartBlockE.Lp00 || TriggeredSequenceStart == SequenceStartBlockE.Lp11)
                        triggerBlock.Descriptions[0].DescriptionType = MipiDataTypeE.LpStates;
                    else
                        triggerBlock.Descriptions[0].DescriptionType = MipiDataTypeE.HsData;
                    triggerBlock.Descriptions[0].TotalHsBlockLength = hsD.Length / 2;
                    triggerBlock.TotalLength = hsD.Length / 2;

                    m_GeneratedSequence.InsertBlockInSequence(triggerBlock, 0, 1);


                    // The same pre-trigger buffers go to the clock and every data channel as
                    // segment 0.
                    for (int i = 0; i <= m_Channels; i++)
                    {
                        SendToAwg(i, lpD, hsD, 0);
                    }
                    if (m_Abort)
                        return;
                }
                else
                {
                    // Without an AWG only the LP pattern of the pre-trigger is written, to the LP
                    // data system.
                    SendToParBert(m_LpDataSystem, lpD, m_OutputPath + "\\LpStartBlockLoop", "LP_StartBlockLoop", 4, false);
                }

            }

            // The intro defaults to 16384 positions. In AWG mode it is raised so that the intro
            // times AwgMultiplier reaches the AWG minimum memory size. The minimum is read from
            // the second AWG when the first one is a VFAgM8197A.
            m_IntroStates = 16384;
            int minLength = 1024;
            if (AwgMode)
            {
                if (m_Awgs[0] is VFAgM8197A)
                {
                    minLength = m_Awgs[1].GetAwgParameter().MinMemorySize;
                }
                else
                {
                    minLength = m_Awgs[0].GetAwgParameter().MinMemorySize;
                }
            }
            if (AwgMode && m_IntroStates * m_InstrumentParameter.AwgMultiplier < minLength)
            {
                // Example: a MinMemorySize of 40960 with AwgMultiplier 2 gives 20480 intro
                // positions, because 16384 * 2 = 32768 is below 40960.
                m_IntroStates = m_Awgs[0].GetAwgParameter().MinMemorySize / m_InstrumentParameter.AwgMultiplier;
            }
            // A zero result from the integer division falls back to one HS mux unit.
            if (m_IntroStates == 0)
            {
                m_IntroStates = m_InstrumentParameter.GetHsMux();
            }
            // The intro must be a multiple of both HsMux and LpDivider. If it is not, it is
            // rounded up to the next multiple of their product. Example: 20480 with HsMux 8 and
            // LpDivider 6 gives divider 48 and (426 + 1) * 48 = 20496.
            if (m_IntroStates % m_InstrumentParameter.GetHsMux() != 0 || m_IntroStates % m_InstrumentParameter.LpDivider != 0)
            {
                int divider = m_InstrumentParameter.LpDivider * m_InstrumentParameter.GetHsMux();
                m_IntroStates = (m_IntroStates / divider + 1) * divider;
                if (m_IntroStates == 0)
                {
                    m_IntroStates = divider;
                }

            }

            // One LP and one HS buffer per channel. Entry 0 is the clock, and entries 1 to
            // m_Channels are the data lanes.
            List<StringBuilder> lpB = new List<StringBuilder>();
            List<StringBuilder> hsB = new List<StringBuilder>();
            for (int channel = 0; channel <= m_Channels; channel++)
            {
                lpB.Add(new StringBuilder());
                hsB.Add(new StringBuilder());
            }
            // lpHsTransitionDone means the line currently ends in HS. validContinousClock and
            // continousClock carry the clock mode between descriptions. invalidFrame is set
            // between a ULP entry and a ULP exit.
            bool lpHsTransitionDone;
            bool validContinousClock = false;
            bool continousClock = false;
            bool invalidFrame = false;
            bool insertedLoopBlock = false;

            MipiBlock introBlock = new MipiBlock(m_Channels);
            MipiBlockDescription introDescription = new MipiBlockDescription();

            introDescription.DescriptionType = MipiDataTypeE.LpStates;

            // The first pattern block is BlockNumber[1] when the last block in Blocks is the
            // intro, and BlockNumber[0] otherwise.
            int introBlockIndex;
            // The name compared here is the "Intro" name used below.
            if (m_GeneratedSequence.Blocks[m_GeneratedSequence.Blocks.Length - 1].Name == "Intro")
            {
                introBlockIndex = m_GeneratedSequence.BlockNumber[1];
            }
            else
            {
                introBlockIndex = m_GeneratedSequence.BlockNumber[0];
            }
            bool realTimingLoop;
            // A sequence whose first entry starts with initial or periodic skew calibration uses
            // the skew-cal form of the LP-to-HS transition for the intro.
            if (m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[0]].Descriptions[0].DescriptionType == MipiDataTypeE.InitialSkewCal || m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[0]].Descriptions[0].DescriptionType == MipiDataTypeE.PeriodicSkewCal)
            {
                realTimingLoop = true;
            }
            else
            {
                realTimingLoop = false;
            }
            // If the first pattern block starts in HS, the intro must end with an LP-to-HS
            // transition and a running clock.
            if (m_GeneratedSequence.Blocks[introBlockIndex].Descriptions[0].IsHs)
            {
                introDescription.DescriptionType = MipiDataTypeE.LpHsRemainingStates;
                introDescription.ContinousClock = true;

            }
            else
            {
                introDescription.DescriptionType = MipiDataTypeE.LpStates;
                introDescription.ContinousClock = m_GeneratedSequence.Blocks[introBlockIndex].Descriptions[0].ContinousClock;
            }
            // The final description of the last sequenced entry decides how the intro ends when no
            // loop target is set.
            MipiBlockDescription lastBlockDescription = m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[m_GeneratedSequence.BlockNumber.Length - 1]].Descriptions[m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[m_GeneratedSequence.BlockNumber.Length - 1]].Descriptions.Length - 1];

            // With no loop target (LoopTo <= 0), the intro type follows the end of the sequence
            // instead of the first block.
            if (m_GeneratedSequence.LoopTo <= 0)
            {
                if (lastBlockDescription.IsHs)
                {
                    introDescription.DescriptionType = MipiDataTypeE.LpHsRemainingStates;
                    introDescription.ContinousClock = true;
                    byte lastByte = lastBlockDescription.Data[lastBlockDescription.Data.Length - 1];
                    // Records the last transmitted bit. With LSB-first order a byte's last bit is
                    // bit 7 (mask 128), otherwise bit 0. Example: 0x80 sent LSB-first sets
                    // m_LastBitIsOne.
                    if (m_LsbFirst)
                        m_LastBitIsOne = (lastByte & 128) != 0;
                    else
                        m_LastBitIsOne = (lastByte & 1) != 0;
                }
                else
                {
                    // For a skew-cal start the type chosen above is kept. Otherwise the intro is
                    // filled as remaining LP states.
                    if (!realTimingLoop)
                        introDescription.DescriptionType = MipiDataTypeE.LpRemainingStates;
                    if (lastBlockDescription.ContinousClock)
                        introDescription.ContinousClock = true;
                    else
                        introDescription.ContinousClock = false;
                }
            }
            // The intro is Lp11 and covers m_IntroStates positions.
            introDescription.LpCoding = MipiLpCodingE.Lp11;
            introDescription.Number = m_IntroStates;
            introBlock.Descriptions = new MipiBlockDescription[] { introDescription };

            introBlock.PureHs = false;
            introBlock.TotalLength = m_IntroStates;
            MipiBlockDescription firstBlockDescription = introDescription;
            // The intro's type and clock flag seed the transition state that the intro
            // construction below relies on.
            if (firstBlockDescription.DescriptionType == MipiDataTypeE.LpHsRemainingStates)
            {
                lpHsTransitionDone = true;
            }
            else
            {
                lpHsTransitionDone = false;
            }

            if (firstBlockDescription.ContinousClock || m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA)
            {
                validContinousClock = true;

            }
            else
            {
                validContinousClock = false;
            }

            // An LP-to-HS transition is built into the intro when it ends in HS, when the clock
            // runs continuously, or when the mode is LSTA, LSTAP or HSTA.
            if (firstBlockDescription.DescriptionType == MipiDataTypeE.LpHsRemainingStates || m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA || firstBlockDescription.ContinousClock)
            {
                if (realTimingLoop)
                {
                    // The skew-cal transition is applied to all channels together. Its first
                    // argument says whether the clock runs continuously.
                    AddLpHsTransition((m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA || firstBlockDescription.ContinousClock), true, lpB, hsB);
                }
                else
                {

                    // The clock lane always gets a transition, and the disturbance flag is passed
                    // when the disturbance channel is "Clock".
                    AddLpHsTransition(true, false, m_DisturbanceChannel == "Clock", lpB[0], hsB[0]);
                    if (firstBlockDescription.DescriptionType == MipiDataTypeE.LpHsRemainingStates)
                    {
                        for (int channel = 1; channel < lpB.Count; channel++)
                        {
                            AddLpHsTransition(false, false, false, lpB[channel], hsB[channel]);
                        }
                    }
                    else
                    {
                        // If the data lanes stay in LP, they hold Lp11 for exactly as many
                        // positions as the clock transition produced, which keeps all lanes the
                        // same length.
                        int offset = hsB[0].Length / 2;
                        for (int channel = 1; channel < lpB.Count; channel++)
                        {
                            AddLpHsState(MipiLpCodingE.Lp11, offset, lpB[channel], hsB[channel]);
                        }
                    }
                }

                // nextOffset is what is left of the intro after the transition. If the transition
                // is longer, the intro grows in 512-position steps until it fits. Example: a
                // 16500-position transition in a 16384 intro gives -116, then 396 with an intro of
                // 16896.
                int nextOffset = m_IntroStates - hsB[0].Length / 2;
                while (nextOffset < 0)
                {
                    nextOffset += 512;
                    m_IntroStates += 512;
                }
                if (nextOffset > 0)
                {
                    // The number of LP positions added by the Lp11 padding is measured and passed
                    // to RotateData together with the HS padding length.
                    int length4 = lpB[0].Length / 4;
                    AddLpHsState(MipiLpCodingE.Lp11, MipiChannelE.All, false, nextOffset, lpB, hsB);
                    length4 = lpB[0].Length / 4 - length4;
                    RotateData(lpB, hsB, length4, nextOffset);
                }
            }
            else
            {
                // In this branch continousClock is still false from its initialisation, so the
                // intro is a plain Lp11 block on every channel.
                AddLpHsState(MipiLpCodingE.Lp11, MipiChannelE.All, continousClock, m_IntroStates, lpB, hsB);
            }

            // Block 0 is used here with break-point checking switched on.
            AlignBlocks(m_GeneratedSequence.Blocks[0], true, lpB, hsB);

            if (AwgMode)
            {
                // A previous intro in the last slot of Blocks is overwritten. Otherwise the new
                // intro is inserted at index 0 and sent as segment 0 on each channel, and an abort
                // stops generation after any channel.
                introBlock.Name = "Intro";
                if (m_GeneratedSequence.Blocks[m_GeneratedSequence.Blocks.Length - 1].Name == introBlock.Name)
                {
                    m_GeneratedSequence.Blocks[m_GeneratedSequence.Blocks.Length - 1] = introBlock;
                }
                else
                {
                    m_GeneratedSequence.InsertBlockInSequence(introBlock, 0, 1);
                }
                for (int i = 0; i <= m_Channels; i++)
                {
                    SendToAwg(i, lpB[i], hsB[i], 0);
                    if (m_Abort)
                        return;
                }
            }
            else
            {
                // For the ParBERT the intro is written for the clock and for data lane 1 only, as
                // separate HS and LP files.
                SendToParBert(m_ClockSystem, hsB[0], m_OutputPath + "\\HsClockHS_ClockIntro", ("HS_" + "ClockIntro"), 2, false);
                SendToParBert(m_LpDataSystem, lpB[0], m_OutputPath + "\\LpClockLP_ClockIntro", ("LP_" + "ClockIntro"), 4, false);
                SendToParBert(m_HsDataSystem, hsB[1], m_OutputPath + "\\HsDataHS_DataIntro", ("HS_" + "DataIntro"), 2, false);
                SendToParBert(m_LpDataSystem, lpB[1], m_OutputPath + "\\LpDataLP_DataIntro", ("LP_" + "DataIntro"), 4, false);
            }

            // The transition state is set again from the intro before the block loop, so the loop
            // starts from the state in which the intro ends.
            if (firstBlockDescription.DescriptionType == MipiDataTypeE.LpHsRemainingStates)
            {
                lpHsTransitionDone = true;
            }
            else
            {
                lpHsTransitionDone = false;
            }

            if (firstBlockDescription.ContinousClock || m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA)
            {
                validContinousClock = true;

            }
            else
            {
                validContinousClock = false;
            }
            int start = 0;
            int end = 0;

            // The loop starts past index 0, and also past index 1 when triggered. These are the
            // slots taken by the intro and pre-trigger entries inserted at the front in AWG mode.
            int startBlock = 1;
            if (m_GeneratedSequence.Triggered)
                startBlock += 1;

            for (int iB = startBlock; iB < m_GeneratedSequence.BlockNumber.Length; iB++)
            {
                int block = m_GeneratedSequence.BlockNumber[iB];
                // Each sequence entry is built into empty buffers, so every entry becomes its own
                // segment.
                ClearDataBuffer(lpB, hsB);
                MipiBlockDescription[] descriptions = m_GeneratedSequence.Blocks[block].Descriptions;
                int offset;
                for (int iD = 0; iD < descriptions.Length; iD++)
                {
                    offset = 0;
                    switch (descriptions[iD].DescriptionType)
                    {
                        case MipiDataTypeE.HsData: //Fall Through
                        case MipiDataTypeE.HsBlankingPacket:
                            // Entering HS from LP first pads the previous LP description's lanes
                            // with Lp11 to its recorded HS length, then adds the LP-to-HS
                            // transition. With no previous description (iD is 0) only the
                            // transition is added.
                            if (!lpHsTransitionDone)
                            {
                                if (iD > 0)
                                {
                                    AlignBlocksLp(MipiLpCodingE.Lp11, validContinousClock, descriptions[iD - 1].TotalHsBlockLength, lpB, hsB);
                                }
                                AddLpHsTransition(validContinousClock, false, lpB, hsB);
                            }

                            if (descriptions[iD].DescriptionType == MipiDataTypeE.HsData)
                            {
                                // An HS data description without bytes stops generation with an
                                // exception.
                                if (descriptions[iD].Data == null || descriptions[iD].Data.Length == 0)
                                    throw new System.Exception("No HS Data found!");
                                AddHsData(descriptions[iD].Data, lpB, hsB);
                                // In HSTA mode the whole payload is repeated until the clock
                                // buffer holds at least minLength positions. Example: minLength
                                // 1024 and a 300-position payload give four copies, 1200
                                // positions.
                                if (m_MipiTimings.Mode == MipiModeE.HSTA)
                                {
                                    while (hsB[0].Length / 2 < minLength)
                                    {
                                        AddHsData(descriptions[iD].Data, lpB, hsB);
                                    }
                                }
                            }
                            else
                            {
                                // A blanking packet is generated from the description's Number and
                                // then sent like HS data.
                                byte[] hsData = GenerateBlankingPacket(descriptions[iD].Number);
                                AddHsData(hsData, lpB, hsB);
                            }
                            // After any HS content the line is in HS and the clock counts as valid
                            // for the next description.
                            lpHsTransitionDone = true;
                            validContinousClock = true;
                            break;

                        case MipiDataTypeE.InitialSkewCal:
                        case MipiDataTypeE.PeriodicSkewCal:

                            if (!lpHsTransitionDone)
                            {
                                if (iD > 0)
                                {
                                    AlignBlocksLp(MipiLpCodingE.Lp11, validContinousClock, descriptions[iD - 1].TotalHsBlockLength, lpB, hsB);
                                }
                                AddLpHsTransition(validContinousClock, true, lpB, hsB);
                            }
                            // The skew-cal pattern length starts at 16384 and is halved until
                            // length / 2 * AwgMultiplier is at most 16384. Example: AwgMultiplier
                            // 4 gives 8192, while AwgMultiplier 1 or 2 keeps 16384.
                            int maxLength = 16384;
                            int length = maxLength;
                            while (length / 2 * m_InstrumentParameter.AwgMultiplier > maxLength)
                            {
                                length /= 2;
                            }
                            AddSkewCal(length, lpB, hsB);
                            
                            // The description's Number is overwritten with the HS position count
                            // actually produced.
                            m_GeneratedSequence.Blocks[block].Descriptions[iD].Number = hsB[0].Length / 2;
                            double loopCounterAdapt;
                            if (descriptions[iD].DescriptionType == MipiDataTypeE.InitialSkewCal)
                            {
                                // The loop count is the requested duration times the HS frequency,
                                // divided by the block's HS positions (characters / 2). Example:
                                // 250000 with 32768 characters gives 250000 / 16384 = 15.26, so 15
                                // repeats.
                                loopCounterAdapt = m_MipiTimings.T_InitialSkewCal * m_InstrumentParameter.HsFrequency / hsB[0].Length * 2;
                            }
                            else
                            {
                                loopCounterAdapt = m_MipiTimings.T_PeriodicSkewCal * m_InstrumentParameter.HsFrequency / hsB[0].Length * 2;
                            }
                            m_GeneratedSequence.LoopCounter[iB] = (int)Math.Round(loopCounterAdapt);
                            // The loop count is at least 1, even when the requested duration is
                            // shorter than one block.
                            if (m_GeneratedSequence.LoopCounter[iB] < 1)
                            {
                                m_GeneratedSequence.LoopCounter[iB] = 1;
                            }
                            // A repeated skew-cal block must start in HS, because an LP-to-HS
                            // transition inside the buffer would be replayed with every repeat.
                            if (m_GeneratedSequence.LoopCounter[iB] > 1 && !lpHsTransitionDone)
                            {
                                throw new Exception("make sure that the block before the Skew Cal Pattern ends with HS by using the LPHS macro.");
                            }
                            if (descriptions[iD].DescriptionType == MipiDataTypeE.InitialSkewCal)
                            {
                                // The timing actually produced is stored back from the rounded
                                // loop count, so it can differ from the requested duration.
                                m_RealMipiTimings.T_InitialSkewCal = m_GeneratedSequence.LoopCounter[iB] * hsB[0].Length / 2 / m_InstrumentParameter.HsFrequency;
                            }
                            else
                            {
                                m_RealMipiTimings.T_PeriodicSkewCal = m_GeneratedSequence.LoopCounter[iB] * hsB[0].Length / 2 / m_MipiTimings.HsFrequency;
                            }
                            lpHsTransitionDone = true;
                            validContinousClock = true;
                            break;
                        case MipiDataTypeE.LpRemainingStates:
                            // Continuous clock is forced in LSTA, LSTAP and HSTA modes, whatever
                            // the description says.
                            if (descriptions[iD].ContinousClock || m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA)
                            {
                                continousClock = true;
                            }
                            else
                            {
                                continousClock = false;
                            }

                            // If the line is still in HS, an HS-to-LP transition is added before
                            // the LP fill.
                            if (lpHsTransitionDone)
                            {
                                AddHsLpTransition(continousClock, lpB, hsB);
                            }

                            // Lane 1 is filled up to Number * HsBitMultiplicator positions.
                            // Example: Number 1000 with multiplicator 2 and 1500 positions already
                            // present adds 500 positions. A negative remainder means the content
                            // is already too long and raises an exception.
                            offset = descriptions[iD].Number * m_InstrumentParameter.HsBitMultiplicator - hsB[1].Length / 2;

                            if (offset > 0)
                            {
                                AddLpHsState(descriptions[iD].LpCoding, descriptions[iD].Channel, continousClock, offset, lpB, hsB);
                            }
                            else if (offset < 0)
                            {
                                throw new System.Exception("Sequence Error. Line Length " + descriptions[iD].Number + " does not fit to number of bits " + (hsB[1].Length / 2 / m_InstrumentParameter.HsBitMultiplicator) + " at block \"" + m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[iB]].Name + "\".");
                            }
                            // The recorded length is what AlignBlocksLp uses to pad this
                            // description when the next description switches to HS.
                            descriptions[iD].TotalHsBlockLength = hsB[1].Length / 2;
                            lpHsTransitionDone = false;
                            validContinousClock = descriptions[iD].ContinousClock || m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA;
                            break;

                        case MipiDataTypeE.LpHsRemainingStates:
                            int hsBlockLength = 0;
                            // Without a forced continuous clock, the clock mode of the preceding
                            // description is kept.
                            if (descriptions[iD].ContinousClock || m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA)
                                continousClock = true;
                            else
                                continousClock = validContinousClock;

                            if (lpHsTransitionDone)
                            {
                                AddHsLpTransition(continousClock, lpB, hsB);
                            }

                            // Buffer lengths from before the transition are stored so that
                            // AlignBlock can fit the transition into the requested span.
                            hsBlockLength = hsB[1].Length;
                            int lpBlockLength = lpB[1].Length;

                            // The transition span in HS characters is Number * HsBitMultiplicator
                            // * 2. CalculateLpHsBits converts the HS bit count into LP positions,
                            // four characters each, and may adjust the bit count through its ref
                            // parameter.
                            int transitionLength = descriptions[iD].Number * m_InstrumentParameter.HsBitMultiplicator * 2;
                            int transitionMipiHsBits = transitionLength / 2;
                            int mipiLpLengthOfTransition = CalculateLpHsBits(ref transitionMipiHsBits) * 4;
                            // The skew-cal transition variant is chosen when the next sequence
                            // entry begins with initial or periodic skew calibration.
                            var cond = (m_GeneratedSequence.BlockNumber.Length > iB + 1 && (m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[iB + 1]].Descriptions[0].DescriptionType == MipiDataTypeE.InitialSkewCal || m_GeneratedSequence.Blocks[m_GeneratedSequence.BlockNumber[iB + 1]].Descriptions[0].DescriptionType == MipiDataTypeE.PeriodicSkewCal));
                            if (cond)
                            {
                                AddLpHsTransition(continousClock, true, lpB, hsB);
                            }
                            else
                            {
                                AddLpHsTransition(continousClock, false, lpB, hsB);
                            }
                            // A Number of 0 leaves offset at 0, so the length check below only
                            // applies when a length is given.
                            if (descriptions[iD].Number > 0)
                            {
                                offset = descriptions[iD].Number * m_InstrumentParameter.HsBitMultiplicator - hsB[1].Length / 2;
                            }
                            if (offset < 0)
                            {
                                throw new System.Exception("Sequence Error. Line Length does not fit to number of bits at block " + m_GeneratedSequence.Blocks[iB].Name + ".");
                            }
                            // Every channel's LP and HS buffer is aligned to the transition span,
                            // starting from the lengths stored before the transition.
                            for (int channel = 0; channel < lpB.Count; channel++)
                            {
                                AlignBlock(false, lpBlockLength, mipiLpLengthOfTransition, lpB[channel]);
                            }
                            for (int channel = 0; channel < hsB.Count; channel++)
                            {
                                AlignBlock(true, hsBlockLength, transitionLength, hsB[channel]);
                            }
                            lpHsTransitionDone = true;
                            validContinousClock = descriptions[iD].ContinousClock || m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA;
                            // The line ends in HS after this description, and m_LastBitIsOne is
                            // reset.
                            m_LastBitIsOne = false;
                            break;

                        case MipiDataTypeE.LpData:
                            if (descriptions[iD].ContinousClock || m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA)
                            {
                                continousClock = true;
                            }
                            else
                            {
                                continousClock = false;
                            }

                            if (lpHsTransitionDone)
                            {
                                AddHsLpTransition(continousClock, lpB, hsB);
                            }
                            // With manual LP framing and explicit LP states, the states are
                            // written directly and spikes may be added over the new LP range.
                            // Otherwise the data bytes are encoded with AddLpData.
                            if (m_ManualLpFraming && descriptions[iD].LpStates != null)
                            {
                                start = lpB[1].Length;
                                AddLpStates(descriptions[iD].LpStates, descriptions[iD].Channel, continousClock, lpB, hsB);
                                end = lpB[1].Length;
                                if (m_SpikeCount != 0 && m_SpikeWidth > 0)
                                    AddSpikes(start, end, lpB);
                            }
                            else
                            {
                                AddLpData(descriptions[iD].Data, descriptions[iD].Channel, continousClock, lpB, hsB);
                            }
                            lpHsTransitionDone = false;
                            // Unlike the other LP cases, only the description's own flag sets the
                            // clock mode for the next description here.
                            validContinousClock = descriptions[iD].ContinousClock;
                            break;

                        case MipiDataTypeE.LpStates:
                            int lpAddOffset = 0;
                            if (lpHsTransitionDone)
                            {
                                // Inside a ULP frame the clock never runs continuously on the
                                // HS-to-LP exit.
                                if (invalidFrame)
                                {
                                    continousClock = false;
                                }
                                else
                                {
                                    continousClock = descriptions[iD].ContinousClock || m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA;
                                }
                                AddHsLpTransition(continousClock, lpB, hsB);
                            }
                            else if (validContinousClock)
                            {
                                continousClock = true;
                            }

                            // lpAddOffset is 0 here. The LP length is LpBitMultiplicator * Number
                            // spread over the data lanes. Example: Number 100, multiplicator 4 and
                            // 2 lanes pass 200 to CalculateHsLpBits.
                            offset = CalculateHsLpBits(m_InstrumentParameter.LpBitMultiplicator * descriptions[iD].Number / m_Channels) - lpAddOffset;

                            start = lpB[1].Length;
                            // Explicit LP states are used when present. Otherwise a single
                            // LpCoding state is held for the computed length.
                            if (descriptions[iD].LpStates != null)
                            {
                                AddLpStates(descriptions[iD].LpStates, descriptions[iD].Channel, continousClock, lpB, hsB);
                            }
                            else
                                AddLpHsState(descriptions[iD].LpCoding, descriptions[iD].Channel, continousClock, offset,
                                lpB, hsB);
                            end = lpB[1].Length;
                            // Spikes are inserted only inside the LP characters just added,
                            // between start and end on the lane-1 length scale.
                            if (m_SpikeCount != 0 && m_SpikeWidth > 0)
                            {
                                AddSpikes(start, end, lpB);
                            }
                            descriptions[iD].TotalHsBlockLength = hsB[1].Length / 2;
                            lpHsTransitionDone = false;
                            validContinousClock = descriptions[iD].ContinousClock || m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA;
                            break;
                        // ULP entry marks the frame as invalid until ULP exit and turns the
                        // continuous clock off. Its states go to all channels.
                        case MipiDataTypeE.UlpEntry:
                            invalidFrame = true;
                            continousClock = false;
                            if (lpHsTransitionDone)
                            {
                                AddHsLpTransition(continousClock, lpB, hsB);
                            }
                            start = lpB[1].Length;
                            AddLpStates(descriptions[iD].LpStates, MipiChannelE.All, false, lpB, hsB);
                            end = lpB[1].Length;
                            if (m_SpikeCount != 0 && m_SpikeWidth > 0)
                                AddSpikes(start, end, lpB);
                            lpHsTransitionDone = false;
                            validContinousClock = false;
                            break;
                        case MipiDataTypeE.UlpExit:
                            invalidFrame = false;
                            // The wake-up time is made of 256-position blocks looped r times, with
                            // r = round(T_Wakeup * HsFrequency) / 256. Example: 250000 bits gives
                            // r = 976 and a real wake-up of 249856 bits' time.
                            int bits = (int)Math.Round(m_MipiTimings.T_Wakeup * m_InstrumentParameter.HsFrequency);
                            int r = bits / 256;
                            for (int index = 0; index < m_GeneratedSequence.BlockNumber.Length; index++)
                            {
                                // This compares iB with sequence positions when it sets the loop
                                // counter.
                                if (iB == index)
                                {
                                    m_GeneratedSequence.LoopCounter[index] = r;
                                }
                            }
                            m_RealMipiTimings.T_Wakeup = r * 256 / m_InstrumentParameter.HsFrequency;
                            // continousClock keeps whatever value the previous description left.
                            offset = 256;
                            AddLpHsState(descriptions[iD].LpCoding, MipiChannelE.All, continousClock, offset,
                            lpB, hsB);
                            descriptions[iD].TotalHsBlockLength = hsB[1].Length / 2;
                            lpHsTransitionDone = false;
                            validContinousClock = descriptions[iD].ContinousClock;
                            break;
                    }
                }
                bool checkForBp;
                // Break-point checking during alignment applies in SPG_BP, LSTA, LSTAP, HSTA and
                // LST modes.
                checkForBp = m_MipiTimings.Mode == MipiModeE.SPG_BP || m_MipiTimings.Mode == MipiModeE.LSTA || m_MipiTimings.Mode == MipiModeE.LSTAP || m_MipiTimings.Mode == MipiModeE.HSTA || m_MipiTimings.Mode == MipiModeE.LST;
                AlignBlocks(m_GeneratedSequence.Blocks[block], checkForBp, lpB, hsB);
                // The block length is stored in lane-1 HS positions divided by HsBitMultiplicator.
                m_GeneratedSequence.Blocks[block].TotalLength = hsB[1].Length / 2 / m_InstrumentParameter.HsBitMultiplicator;
                if (AwgMode)
                {
                    if (m_MipiTimings.Mode == MipiModeE.SPG_BP || m_MipiTimings.Mode == MipiModeE.SPG || m_MipiTimings.Mode == MipiModeE.LST)
                    {
                        // The clock channel is sent first as segment iB, then each data lane. An
                        // abort after any channel ends generation.
                        SendToAwg(0, lpB[0], hsB[0], iB);
                        if (m_Abort)
                            return;
                    }
                    else
                    {
                        SendToAwg(0, lpB[0], hsB[0], iB);

                        if (m_Abort)
                            return;
                    }
                    for (int channel = 0; channel < m_Channels; channel++)
                    {
                        SendToAwg(channel + 1, lpB[channel + 1], hsB[channel + 1], iB);
                        if (m_Abort)
                            return;
                    }
                    // A looped entry gets a copy inserted right after it, and LoopCounter[iB] is
                    // reduced by one. The copy's data goes to every channel as segment iB + 1, and
                    // iB is advanced past it.
                    if (m_GeneratedSequence.LoopCounter[iB] > 1)
                    {
                        MipiBlock block2 = m_GeneratedSequence.Blocks[block];
                        m_GeneratedSequence.InsertBlockInSequence(block2, iB + 1, 1);
                        if (m_GeneratedSequence.LoopCounter[iB] > 1)
                        {
                            m_GeneratedSequence.LoopCounter[iB]--;
                        }

                        for (int channel = 0; channel <= m_Channels; channel++)
                        {
                            SendToAwg(channel, lpB[channel], hsB[channel], iB + 1);
                        }
                        iB += 1;
                    }

                    // The first time the loop target is reached, a copy of the entry is appended
                    // to the end of the sequence and sent to the channels from the highest index
                    // down to the clock. If the target's loop counter is 1, LoopTo moves one entry
                    // on and further appends are blocked.
                    if (iB == m_GeneratedSequence.LoopTo && !insertedLoopBlock)
                    {
                        MipiBlock block2 = m_GeneratedSequence.Blocks[block];
                        m_GeneratedSequence.InsertBlockInSequence(block2, m_GeneratedSequence.BlockNumber.Length, 1);
                        for (int channel = m_Channels; channel >= 0; channel--)
                        {
                            SendToAwg(channel, lpB[channel], hsB[channel], m_GeneratedSequence.BlockNumber.Length - 1);
                        }
                        if (m_GeneratedSequence.LoopCounter[m_GeneratedSequence.LoopTo] == 1)
                        {
                            m_GeneratedSequence.LoopTo++;
                            insertedLoopBlock = true;
                        }
                    }

                    // The buffers are emptied after sending, so the next entry starts from
                    // nothing.
                    for (int channel = 0; channel <= m_Channels; channel++)
                    {
                        lpB[channel].Remove(0, lpB[channel].Length);
                        hsB[channel].Remove(0, hsB[channel].Length);
                    }
                }
                else
                {
                    // Each data lane gets HS and LP files named after the block and the lane
                    // index. Only the LP buffer is emptied here, and the HS buffers are cleared at
                    // the start of the next entry.
                    for (int channel = 0; channel < m_Channels; channel++)
                    {
                        // Segment names use the entry's block name together with the lane number.
                        SendToParBert(m_HsDataSystem, hsB[channel + 1], m_OutputPath + "\\Hs" + m_GeneratedSequence.Blocks[block].Name + channel, ("HS_" + m_GeneratedSequence.Blocks[block].Name + channel), 2, false);
                        SendToParBert(m_LpDataSystem, lpB[channel + 1], m_OutputPath + "\\Lp" + m_GeneratedSequence.Blocks[block].Name + channel, ("LP_" + m_GeneratedSequence.Blocks[block].Name + channel), 4, false);
                        lpB[channel + 1].Remove(0, lpB[channel + 1].Length);
                    }
                    // In SPG_BP and LST modes the clock buffers built with the pattern are sent.
                    // Other modes send a repeated clock pattern as long as lane 1's HS content,
                    // with file names that include the entry index.
                    if (m_MipiTimings.Mode == MipiModeE.SPG_BP || m_MipiTimings.Mode == MipiModeE.LST)
                    {
                        SendToParBert(m_LpDataSystem, lpB[0], m_OutputPath + "\\LpClock" + m_GeneratedSequence.Blocks[block].Name, ("LP_Clock" + m_GeneratedSequence.Blocks[block].Name), 4, false);
                        SendToParBert(m_ClockSystem, hsB[0], m_OutputPath + "\\HsClock" + m_GeneratedSequence.Blocks[block].Name, ("HS_Clock" + m_GeneratedSequence.Blocks[block].Name), 2, false);
                    }
                    else
                    {
                        StringBuilder lpClockBuilder = new StringBuilder();
                        StringBuilder hsClockBuilder = new StringBuilder();
                        lpClockBuilder = lpClockBuilder.Remove(0, lpClockBuilder.Length);
                        hsClockBuilder = hsClockBuilder.Remove(0, hsClockBuilder.Length);
                        AddClockDataRepeated(0, hsB[1].Length / 2, lpClockBuilder, hsClockBuilder);
                        SendToParBert(m_ClockSystem, hsClockBuilder, m_OutputPath + "\\Clock0_Loop" + iB, ("HS_Clock" + m_GeneratedSequence.Blocks[block].Name), 2, false);
                        SendToParBert(m_LpDataSystem, lpClockBuilder, m_OutputPath + "\\LpClock0_Loop" + iB, ("LP_Clock" + m_GeneratedSequence.Blocks[block].Name), 4, false);
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes the software delay of every AWG channel setting, then recalculates and applies
        /// the delays so the hardware reflects the reset.
        /// </summary>
        private void ResetSoftwareSkew()
        {
            for (int iCh = 0; iCh < m_AwgChannelSettings.Count; iCh++)
            {
                m_AwgChannelSettings[iCh].SoftwareDelay = 0;
            }
            RecalculatAndSetM8195ADelays();
        }
        
        /// <summary>
        /// Converts a buffer to text, wraps it with GenerateBlock under the given path and block
        /// name, and loads it as a segment only when sending to the instrument is enabled. With a
        /// null system nothing is generated or sent. The vectors argument is 2 for HS and 4 for LP
        /// buffers in this code.
        /// </summary>
        private void SendToParBert(VFAg81200 parBERTSystem, StringBuilder data, string path, string blockName, int vectors, bool append)
        {
            string hsA = data.ToString();
            if (parBERTSystem != null)
            {
                hsA = GenerateBlock(path, blockName, hsA, vectors, append);
            }
            if (m_SendToInstrument && parBERTSystem != null)
                parBERTSystem.SetSegment(hsA);
        }
    }
}
