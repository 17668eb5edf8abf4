/*
 * Builds the MIPI test patterns and hands them to the instruments. GenerateData2 builds per-lane
 * LP and HS streams, then a clock lane, in two StringBuilders; it counts an LP state as four
 * characters and an HS position as two, and every SendToParBert call uses the matching width (4 or
 * 2). StoreSequence is the entry point. It records the output path and send mode. For burst and
 * continuous-HS modes without an AWG, it runs GenerateData2 and then GenerateSequences. Otherwise
 * it copies the parsed sequence, builds frames, and either programs AWG sequences or emits three
 * text sequences, which go to the instruments or to Sequences.txt. ModifySequenceBlockLength and
 * ModifyBlockPayload edit m_Sequence in place and then rerun StoreSequence("@Instrument") while
 * m_SuppressReloadOfSequence is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public partial class MipiPatternGenerator
    {
        // Generates the whole sequence and downloads the data to the consumer
        private void GenerateData2()
        {
            // find appropriate values for sequence description. Double check: Only HS Data, Clock/Strobe is LP or not.
            if (m_AwgMode)
            {
                // The method refuses AWG mode before it touches any buffer or timing field, so a
                // rejected call leaves all state unchanged.
                throw new Exception("Burst mode is not supported in AWG Mode!");
            }

            // Both lengths act as switches further down: lenHsData > 0 enables the HS sections and
            // the whole clock pulse, and lenLpData > 0 enables the LP payload section.
            int lenLpData, lenHsData;

            if (m_HsData == null)
            {
                lenHsData = 0;
            }
            else
            {
                // Only lane 0's byte count is read, but it is reused for every lane and later sets
                // the clock pulse width as (lenHsData * 8 + 8) HS bits, the extra 8 being the sync
                // byte.
                lenHsData = m_HsData[0].Length;
            }

            if (m_ManualLpFraming)
            {
                if (m_LpRawData == null || m_LpRawData == "")
                {
                    lenLpData = 0; // Ascii signs
                }
                else
                {
                    // Manual framing counts the raw LP text in pairs of characters, so a
                    // 10-character string gives 5.
                    lenLpData = m_LpRawData.Length / 2; // Ascii signs stored in 2 bits at the consumer (binary)!!
                }
            }
            else
            {
                if (m_LpData == null)
                {
                    lenLpData = 0;
                }
                else
                {
                    // Each W-Scale entry of lane 0 counts as 16 bits here, so 3 entries give 48.
                    lenLpData = m_LpData[0].Length * 16; // 16 bits per Bram -> 1 LP State and 1 Bit per W-Scale
                }
            }

            double t;

            // Both builders are reused for every lane and then for the clock, and each pass
            // empties them first with Remove(0, Length).
            StringBuilder hs = new StringBuilder(); // HS biterrors
            StringBuilder lp = new StringBuilder(); // LP data

            // lieHSData is the HS character index where the sync byte starts, tHS is the HS
            // position just after the sync byte, and ende is the HS character length of one burst
            // before it is doubled. The clock section after the loop reads the values left by the
            // last lane processed.
            int lieHSData = 0, ende = 0, tHS = 0;

            // Iterates over m_HsData.Length, or over m_Channels when no HS data is given.
            for (int i = 0; i < (m_HsData != null ? m_HsData.Length : m_Channels); i++)
            {
                // t collects the times returned by the Add helpers and is passed back into AddLp11
                // and AddHsLpTransition as the running time.
                t = 0;

                lp.Remove(0, lp.Length);
                hs.Remove(0, hs.Length);

                // Both burst modes share this path; CsiBurst also frames the data with LP11
                // stretches that line up with the clock lane's pre and post times.
                if (m_MipiTimings.Mode == MipiModeE.CsiBurst || m_MipiTimings.Mode == MipiModeE.HsBurst)
                {
                    if (m_MipiTimings.Mode == MipiModeE.CsiBurst && lenHsData > 0)
                    {
                        // How many bits for T_LPX, T_Clk-Prepare, T_Clk-Zero and T_Clk-Pre
                        int bitsLowerPower = (int)Math.Round((m_RealMipiTimings.T_Lpx + m_MipiTimings.T_ClockPrepare + m_MipiTimings.T_ClockZero + m_MipiTimings.T_ClockPre) * m_InstrumentParameter.LpFrequency) + m_InstrumentParameter.HsBitMultiplicator * 2;
                        // Example: if T_Lpx, T_ClockPrepare, T_ClockZero and T_ClockPre add up to
                        // 150 ns at an LpFrequency of 100e6, Math.Round gives 15. With
                        // HsBitMultiplicator 2, another 4 are added, so AddLp11 receives 19. T_Lpx
                        // comes from the realized timings, the other three from the requested
                        // ones.
                        t += AddLp11(t, bitsLowerPower, lp, hs);
                    }

                    if (lenHsData > 0)
                    {
                        // The disturbed transition is used when the disturbance channel names this
                        // lane ("Data" plus the lane index) or names all data lanes with plain
                        // "Data".
                        if (m_HsDisturbance && (m_DisturbanceChannel == "Data" + i || m_DisturbanceChannel == "Data"))
                        {
                            t += AddLpHsTransition(false, true, m_MipiTimings.T_HsPrepare, m_MipiTimings.T_HsZero, lp, hs);
                        }
                        else
                        {
                            t += AddLpHsTransition(false, false, m_MipiTimings.T_HsPrepare, m_MipiTimings.T_HsZero, lp, hs);
                        }

                        // Recorded before the sync byte is added, so it marks the start of the HS
                        // burst payload in HS characters.
                        lieHSData = hs.Length; // bits

                        // The sync byte always precedes the lane's payload, so every burst is one
                        // byte longer than m_HsData[i].
                        t += AddHsData(new byte[] { m_HsSyncByte }, lp, hs);

                        // Halving turns the character count into HS positions; the clock section
                        // uses this to remove skew against the clock.
                        tHS = hs.Length / 2;

                        t += AddHsData(m_HsData[i], lp, hs);

                        // The time is reset so that AddHsLpTransition measures the trail from zero
                        // instead of from the start of the burst.
                        t = 0;
                        if (m_HsDisturbance && (m_DisturbanceChannel == "Data" + i || m_DisturbanceChannel == "Data"))
                        {
                            // With the disturbance flag set, the HS-to-LP transition for this lane
                            // is built in its disturbed form.
                            t += AddHsLpTransition(false, true, m_MipiTimings.T_HsTrail, t, lp, hs);
                        }
                        else
                        {
                            t += AddHsLpTransition(false, false, m_MipiTimings.T_HsTrail, t, lp, hs);
                        }

                        if (m_ManualLpFraming)
                        {
                            // With manual framing no HS exit LP11 is added, and the realized exit
                            // time is recorded as zero so it matches the stream.
                            m_RealMipiTimings.T_HsExit = 0;
                        }
                        else
                        {
                            // T_HsExit is rounded to whole HS positions, and the next line stores
                            // the time this really gives. Example: 100 ns at an HsFrequency of 1e9
                            // gives 100 positions and a realized 100e-9 s.
                            AddLpHsState(MipiLpCodingE.Lp11, (int)Math.Round(m_MipiTimings.T_HsExit * m_InstrumentParameter.HsFrequency), lp, hs);
                            m_RealMipiTimings.T_HsExit = Math.Round(m_MipiTimings.T_HsExit * m_InstrumentParameter.HsFrequency) / m_InstrumentParameter.HsFrequency;
                        }

                        // Only CsiBurst appends LP11 for the clock post and trail times; HsBurst
                        // ends the data right after the HS exit.
                        if (m_MipiTimings.Mode == MipiModeE.CsiBurst)
                        {
                            // How many bits for T_Clk-Post and T_Clk-Trail
                            int bitsUpperPower = (int)(Math.Round((m_MipiTimings.T_ClockPost + m_MipiTimings.T_ClockTrail) * m_InstrumentParameter.LpFrequency));
                            // Example: if T_ClockPost plus T_ClockTrail is 120 ns at an
                            // LpFrequency of 100e6, 12 LP11 units are added.
                            t += AddLp11(t, bitsUpperPower, lp, hs);
                        }
                    }

                    if (lenLpData > 0)
                    {
                        // startLpData and endLpData bound the payload in LP characters, so spikes
                        // are placed only inside the payload and never inside the HS framing.
                        int startLpData = lp.Length;

                        if (m_ManualLpFraming)
                        {
                            // LP-Data given in LP-States of APP Forms
                            AddLpStates(m_LpRawData, lp, hs);
                        }
                        else
                        {
                            // LP NRZ data in W-Scale Coding
                            AddLpData(m_LpData[i], lp, hs);
                        }

                        int endLpData = lp.Length;
                        // Spikes need a nonzero count and a positive width; AddSpikes takes a
                        // list, so the single builder is wrapped in one.
                        if (m_SpikeCount != 0 && m_SpikeWidth > 0)
                        {
                            var listLp = new List<StringBuilder> { lp };
                            AddSpikes(startLpData, endLpData, listLp);
                        }
                    }

                    // ende is taken before the doubling below, so it is the length of one burst
                    // and the clock lane is padded to match it.
                    ende = hs.Length;

                    // #### Sequence ####
                    lp.Append(lp.ToString());
                    // Appending each buffer's own text doubles it, so the pattern holds the burst
                    // twice before it is padded up to HsPatternLength.
                    hs.Append(hs.ToString());

                    // Pad additional LP11 for download width requirements
                    AddLpHsState(MipiLpCodingE.Lp11, m_InstrumentParameter.HsPatternLength - hs.Length / 2, lp, hs);

                    // Apply rotation for HS-LP Timing Adjustment
                    RotateData(lp, 4 * (int)Math.Round(m_InstrumentParameter.LpHsTimingAdjustment * m_InstrumentParameter.LpFrequency));

                    // Download to instruments
                    if (lenHsData > 0)
                    {
                        // The HS pattern is sent only when HS data exists, but the LP pattern for
                        // the lane is always sent, even when it holds only LP11 framing.
                        SendToParBert(m_HsDataSystem, hs, m_OutputPath + "\\HsData", "HS_Data" + i, 2, false);
                    }
                    SendToParBert(m_LpDataSystem, lp, m_OutputPath + "\\LpData", "LP_Data" + i, 4, false);
                }
                else if (m_MipiTimings.Mode == MipiModeE.ContHs)
                {
                    // Continuous HS needs payload bytes to repeat, so a lane without HS data stops
                    // generation with an exception.
                    if (lenHsData > 0)
                    {
                        if (m_HsDisturbance && (m_DisturbanceChannel == "Data" + i || m_DisturbanceChannel == "Data"))
                        {
                            AddLpHsTransition(false, false, true, lp, hs);
                        }
                        else
                        {
                            AddLpHsTransition(false, false, false, lp, hs);
                        }

                        lieHSData = hs.Length;

                        // The lane's bytes are repeated from offset 0 until HsPatternLength is
                        // filled, which gives the first, entry pattern.
                        t += AddHsDataRepeated(m_HsData[i], 0, m_InstrumentParameter.HsPatternLength, lp, hs);
                    }
                    else
                    {
                        throw new Exception("No HS Data found. Continous HS mode needs at least 1 byte of HS data.");
                    }

                    // Download to instruments for this pattern
                    SendToParBert(m_HsDataSystem, hs, m_OutputPath + "\\HsData", "HS_Data" + i, 2, false);

                    // lp data with apply correct alignment with a lp11 prefix.
                    int lpcount = (int)Math.Round(m_InstrumentParameter.LpHsTimingAdjustment * m_InstrumentParameter.LpFrequency);
                    // Inserts lpcount LP11 states at the front and then deletes lpcount states before the final
                    // character. The net length stays the same while the content shifts.
                    for (int j = 0; j < lpcount; j++)
                        lp.Insert(0, LP11);

                    // The timing adjustment must round to zero or more, because Remove throws for
                    // a negative length.
                    lp.Remove(lp.Length - 1 - lpcount * 4, lpcount * 4);

                    // install timing
                    SetParBertTiming();
                    // The timing is set just before the first LP download of this lane, so the LP
                    // system has it before any LP pattern arrives.
                    SendToParBert(m_LpDataSystem, lp, m_OutputPath + "\\LpData", "LP_Data" + i, 4, false);


                    // Now a repetition of just a few LP11 to force LP after finishing HS.
                    lp.Remove(0, lp.Length);
                    // A second pattern pair follows for the steady loop: HS repeated up to
                    // HsPatternLength2, with an LP pattern of LpPatternLength2 LPVM entries under
                    // the name LP_VicmHigh.
                    hs.Remove(0, hs.Length);

                    t = 0;

                    // Fill in some dummy LP States at the end to trigger the transition to LP
                    t += AddHsDataRepeated(m_HsData[i], 0, m_InstrumentParameter.HsPatternLength2, lp, hs);

                    // Download to instruments for this pattern
                    SendToParBert(m_HsDataSystem, hs, m_OutputPath + "\\HsData", "HS_Data" + i + "_Loop", 2, false);

                    // The LP text that AddHsDataRepeated produced is dropped here and replaced by
                    // plain LPVM entries.
                    lp.Remove(0, lp.Length);

                    // Each lane sends the same LP_VicmHigh name, so the last lane's download is
                    // the one that remains under that name.
                    for (int j = 0; j < m_InstrumentParameter.LpPatternLength2; j++)
                        lp.Append(LPVM);

                    // Download to instruments for this pattern
                    SendToParBert(m_LpDataSystem, lp, m_OutputPath + "\\LpData", "LP_VicmHigh", 4, false);
                }
            }


            // ##### GENERATING CLOCK #####
            lp.Remove(0, lp.Length);
            // The clock lane is built after all data lanes and reuses lieHSData, tHS and ende from
            // the last lane, so the data loop must run first.
            hs.Remove(0, hs.Length);
            t = 0;

            m_PreBlockPatternLength = m_InstrumentParameter.HsPatternLength;
            if (m_PreBlockPatternLength < 10000)
            {
                // Short patterns are stretched to the largest multiple of HsPatternLength that
                // does not exceed 100001. Example: 512 gives 100001 / 512 = 195, so 195 * 512 =
                // 99840. A length of zero reaches this division and throws.
                m_PreBlockPatternLength = (100001 / m_InstrumentParameter.HsPatternLength) * m_InstrumentParameter.HsPatternLength;
            }

            // This fills LP_High with LP11 only; the stored length is then reread from the LP
            // text, divided by four.
            AddLpHsState(MipiLpCodingE.Lp11, m_PreBlockPatternLength, lp, hs);

            // fix length with correct HS-LP Timing Adjustment
            m_PreBlockPatternLength = lp.Length / 4;

            // LP_High goes only to the LP data system; no HS pattern is produced for it.
            SendToParBert(m_LpDataSystem, lp, m_OutputPath + "\\LpData", "LP_High", 4, false);

            lp.Remove(0, lp.Length);
            hs.Remove(0, hs.Length);

            // Only CsiBurst builds a gated clock pulse sized from the data burst; the other modes
            // send a free-running clock.
            if (m_MipiTimings.Mode == MipiModeE.CsiBurst)
            {
                // Without HS data, the clock lane gets no pulse and holds LP11 only, padded to the
                // data burst length.
                if (lenHsData > 0)
                {
                    // Configure Disturbance
                    if (m_HsDisturbance && m_DisturbanceChannel == "Clock")
                    {
                        // The clock uses T_ClockPrepare and T_ClockZero for its LP-to-HS entry,
                        // with the disturbed form when the disturbance channel is "Clock".
                        t += AddLpHsTransition(true, true, m_MipiTimings.T_ClockPrepare, m_MipiTimings.T_ClockZero, lp, hs);
                    }
                    else
                    {
                        t += AddLpHsTransition(true, false, m_MipiTimings.T_ClockPrepare, m_MipiTimings.T_ClockZero, lp, hs);
                    }

                    // Find out how many bits we need for the Clockpulse that is compatible with the Data.
                    // Given are:
                    // Starting at 50% of the UI in the Req_HS-0
                    // num = Num of Bits
                    // UI = Bits / m_RealMipiTimings.LpFrequency
                    // After the UI @50% we have T_ClockPre + T_ClockPost of LP11
                    // Then we start T_HSPrepare and T_Zero
                    // Turn the LVDS state to 4000 and wait till T_Hst at 50%
                    int num = (int)Math.Round(((0.5) / m_RealMipiTimings.LpFrequency + m_MipiTimings.T_ClockPre + m_MipiTimings.T_ClockPost + m_MipiTimings.T_HsPrepare + m_MipiTimings.T_HsZero + m_MipiTimings.T_HsTrail + (lenHsData * 8 + 8) / m_MipiTimings.HsFrequency) * m_InstrumentParameter.LpFrequency);
                    // let it start @ 0% and end @ 0%
                    num = num + (num % 2);

                    // Now check if the SKEW can be eliminated
                    // Start + 4UI plus SKEW
                    if ((tHS - hs.Length / 2) % (m_InstrumentParameter.HsBitMultiplicator * 2) != 0)
                    {
                        // Aligns the clock with the data's post-sync position, measured modulo 2 *
                        // HsBitMultiplicator. Example: with a multiplicator of 2, tHS 37 and a
                        // current length of 30 positions give 7 % 4 = 3. That adds 3 LP11
                        // positions, rotates hs by 6 characters and rotates lp by Math.Round(4 * 3
                        // * LpFrequency / HsFrequency), which is 1 for a ratio of 0.1.
                        int diff = (tHS - hs.Length / 2) % (m_InstrumentParameter.HsBitMultiplicator * 2);
                        AddLpHsState(MipiLpCodingE.Lp11, diff, lp, hs);
                        RotateData(hs, 2 * diff);
                        RotateData(lp, (int)Math.Round(4 * diff * m_InstrumentParameter.LpFrequency / m_InstrumentParameter.HsFrequency));
                    }


                    // Pad Clock pulse to reach same bit number as HS data
                    if ((lieHSData / 2) % (2 * m_InstrumentParameter.HsBitMultiplicator) == (hs.Length / 2) % (2 * m_InstrumentParameter.HsBitMultiplicator))
                    {
                        // num is the pulse length in LP units, forced even by adding num % 2, so
                        // 15 becomes 16 and 16 stays 16. The flag passed to AddClockData is true
                        // when the data burst start and the current clock end fall on the same
                        // remainder modulo 2 * HsBitMultiplicator.
                        t += AddClockData(num, true, lp, hs);
                    }
                    else
                    {
                        t += AddClockData(num, false, lp, hs);
                    }

                    // A missing clock edge is inserted only when there is more than one HS byte
                    // and a positive T_ClkMiss.
                    if (lenHsData > 1 && m_MipiTimings.T_ClkMiss > 0)
                    {
                        // T-Miss Handling
                        // first clk miss:
                        int postion = lieHSData + 2 * (8 + m_ClockMissPosition) * m_InstrumentParameter.HsBitMultiplicator;
                        // The position skips the sync byte (the 8) plus m_ClockMissPosition bits,
                        // at two characters per multiplied bit. Example: lieHSData 100, position 3
                        // and a multiplicator of 2 give 100 + 2 * 11 * 2 = 144.
                        AddTMiss(true, postion, lp, hs);
                    }

                    // Second, before entering LP Again
                    // Configure Disturbance
                    if (m_HsDisturbance && m_DisturbanceChannel == "Clock")
                    {
                        // The clock leaves HS with T_ClockTrail; the disturbance applies only when
                        // the channel is "Clock".
                        t += AddHsLpTransition(true, true, m_MipiTimings.T_ClockTrail, t, lp, hs);
                    }
                    else
                    {
                        t += AddHsLpTransition(true, false, m_MipiTimings.T_ClockTrail, t, lp, hs);
                    }

                    // Same rounding as on the data lanes, so the clock's realized T_HsExit
                    // overwrites the value the data lanes stored, with the same number.
                    AddLpHsState(MipiLpCodingE.Lp11, (int)Math.Round(m_MipiTimings.T_HsExit * m_InstrumentParameter.HsFrequency), lp, hs);
                    m_RealMipiTimings.T_HsExit = Math.Round(m_MipiTimings.T_HsExit * m_InstrumentParameter.HsFrequency) / m_InstrumentParameter.HsFrequency;
                }

                // Place a state so that the total width is the same as for LP Data
                // Fill as much LP States into the LP stream which lets the LP line stay the times T_LpToHs + HS + T_HsToLp
                // plus the Relative HS-LP Timing Adjustment
                AddLpHsState(MipiLpCodingE.Lp11, ende / 2 - hs.Length / 2, lp, hs);

                // #### Sequence ####
                lp.Append(lp.ToString());
                // After padding to ende, the clock has the same single-burst length as the data,
                // so doubling it keeps both lanes in step.
                hs.Append(hs.ToString());

                // Make as much LP11 States that pattern will be large enough.
                AddLpHsState(MipiLpCodingE.Lp11, m_InstrumentParameter.HsPatternLength - hs.Length / 2, lp, hs);

                // Apply rotation for HS-LP Timing Adjustment
                if (lenHsData > 0)
                {
                    // Floor is used here, while the data lanes use Round, and the remainder is
                    // passed to ApplyLpSkewCorrection. Example: an adjustment of 25 ns at an
                    // LpFrequency of 100e6 floors 2.5 to 2, rotates by 8 characters and passes
                    // 2/100e6 - 25e-9 = -5 ns.
                    int roundedTimingAdjustment = (int)Math.Floor(m_InstrumentParameter.LpHsTimingAdjustment * m_InstrumentParameter.LpFrequency);
                    RotateData(lp, 4 * roundedTimingAdjustment);
                    ApplyLpSkewCorrection(roundedTimingAdjustment / m_InstrumentParameter.LpFrequency - m_InstrumentParameter.LpHsTimingAdjustment);
                    // The HS clock goes out only when there is HS data, but LP_Clock0 is always
                    // sent.
                    SendToParBert(m_ClockSystem, hs, m_OutputPath + "\\Clock0", "Clock0", 2, false);
                }
                SendToParBert(m_LpDataSystem, lp, m_OutputPath + "\\LpClock0", "LP_Clock0", 4, false);
            }
            else
            {
                // Any mode other than CsiBurst runs a free-running clock: an LP-to-HS entry and
                // then repeated clock data up to HsPatternLength.
                if (m_HsDisturbance && m_DisturbanceChannel == "Clock")
                {
                    AddLpHsTransition(true, false, true, lp, hs);
                }
                else
                {
                    AddLpHsTransition(true, false, false, lp, hs);
                }

                t += AddClockDataRepeated(t, m_InstrumentParameter.HsPatternLength, lp, hs);
                
                SendToParBert(m_ClockSystem, hs, m_OutputPath + "\\Clock0", "Clock0", 2, false);

                // lp states with apply correct alignment with a lp11 starter.
                int lpcount = (int)Math.Round(m_InstrumentParameter.LpHsTimingAdjustment * m_InstrumentParameter.LpFrequency);
                for (int i = 0; i < lpcount; i++)
                    lp.Insert(0, LP11);

                // This uses the same LP11 insert and trim as the continuous data lanes, so the LP
                // clock keeps its length while shifting by the rounded adjustment.
                lp.Remove(lp.Length - 1 - lpcount * 4, lpcount * 4);

                // Download to instruments for this pattern
                SendToParBert(m_LpDataSystem, lp, m_OutputPath + "\\LpClock0", "LP_Clock0", 4, false);


                lp.Remove(0, lp.Length);
                hs.Remove(0, hs.Length);

                t = 0;

                // HsBurst loops the full-length clock and keeps its LP text. The other modes use
                // HsPatternLength2 and replace the LP text with LPVM entries, matching the data
                // lanes' loop patterns.
                if (m_MipiTimings.Mode == MipiModeE.HsBurst)
                {
                    t += AddClockDataRepeated(t, m_InstrumentParameter.HsPatternLength, lp, hs);
                }
                else
                {
                    t += AddClockDataRepeated(t, m_InstrumentParameter.HsPatternLength2, lp, hs);

                    // lp states with apply correct alignment with a lp11 prefix.
                    lp.Remove(0, lp.Length);
                    for (int i = 0; i < m_InstrumentParameter.LpPatternLength2; i++)
                        lp.Append(LPVM);
                }
                // Download to instruments for this pattern
                SendToParBert(m_ClockSystem, hs, m_OutputPath + "\\Clock0_Loop", "Clock_Loop", 2, false);
                // The clock's LP loop is sent under LP_VicmHigh, the same name the continuous data
                // lanes use.
                SendToParBert(m_LpDataSystem, lp, m_OutputPath + "\\LpClock0_Loop", "LP_VicmHigh", 4, false);
            }
        }

        /// <summary>
        /// Places short glitch states inside the LP payload characters of each builder. A positive
        /// m_SpikeCount pushes states upward, a negative count pushes them downward, and its
        /// absolute value is the number of spikes attempted. It works on characters, four per LP
        /// state, and on LpBitMultiplicator states per LP bit.
        /// </summary>
        private void AddSpikes(int lpDataStart, int lpDataEnd, List<StringBuilder> lpData2)
        {
            // find maximum number of LP States to put spike 1 UI after Stop removed
            // Spike should start at second State 
            int beginningRemove = (int)(4e-9 * m_InstrumentParameter.LpFrequency) + 1;
            // max estimates how much payload is left once the edge margins and the spike width are
            // removed from each bit. Example: a margin of 3, LpBitMultiplicator 16 and width 2
            // leave (16 - 8) / 16, half the span. max only decides whether spikes are placed at
            // all.
            int max = (lpDataEnd - lpDataStart) * (m_InstrumentParameter.LpBitMultiplicator - (2 * beginningRemove + m_SpikeWidth)) / m_InstrumentParameter.LpBitMultiplicator;

            if (m_SpikeCount == 0 || max <= 0)
            {
                // no spikes or no room for them
                return;
            }

            // The sign of m_SpikeCount is kept for choosing replacements; only its magnitude sets
            // the loop count.
            int spikeCount = Math.Abs(m_SpikeCount);
            for (int k = 0; k < lpData2.Count; k++)
            {
                int bitMultiplicator = m_InstrumentParameter.LpBitMultiplicator;
                // Only a positive multiplicator places spikes; the division above already rejects
                // zero.
                if (bitMultiplicator > 0)
                {
                    for (int i = 0; i < spikeCount; i++)
                    {
                        // The text is read again for every spike because the previous Replace has
                        // changed the builder.
                        string lpDataString = lpData2[k].ToString();

                        // The nominal spike sits one LP state after the start of bit i. Example:
                        // start 400 and multiplicator 16 give 400 + 2 * 64 + 4 = 532 for i = 2.
                        int spikeStart = lpDataStart + (i * bitMultiplicator * 4 + 4);
                        // Spike placement stops when the spike would run past the end of the whole
                        // buffer; lpDataEnd is checked only in the forward scan.
                        if (spikeStart + 4 + m_SpikeWidth * 4 > lpDataString.Length)
                        {
                            // done...
                            break;
                        }


                        // The state at the nominal position is the reference; the scans look for
                        // where it changes.
                        string original = lpDataString.Substring(spikeStart, 4);
                        string t3;
                        int start = spikeStart;
                        // The scan walks back one state at a time until the state differs, the
                        // payload start is passed, or more than one bit's worth of states has been
                        // covered.
                        do
                        {
                            start -= 4;
                            // search range limit reached or lp state should at maximum change each UI
                            if (start < lpDataStart || (spikeStart - start) / 4 > bitMultiplicator)
                            {
                                break;
                            }
                            t3 = lpDataString.Substring(start, 4);
                        }
                        while (original == t3);

                        // The forward scan mirrors the backward one and stops at the payload end
                        // instead.
                        int stop = spikeStart;
                        do
                        {
                            stop += 4;
                            // search range limit reached or lp state should at maximum change each UI
                            if (stop + 4 > lpDataEnd || (stop - spikeStart) / 4 > bitMultiplicator)
                            {
                                break;
                            }
                            t3 = lpDataString.Substring(stop, 4);
                        }
                        while (original == t3);

                        // Actual spike position
                        spikeStart = (stop + start - m_SpikeWidth * 4) / 2;
                        // The spike is centred between the two state changes and snapped to an LP
                        // state boundary. Example: start 500, stop 560 and width 2 give (1060 - 8)
                        // / 2 = 526; Math.Round(131.5) rounds to even, giving 132, so the spike
                        // starts at 528.
                        spikeStart = (int)Math.Round((spikeStart) * 1.0 / 4) * 4;

                        string replacement;
                        // In AWG mode the last character of the state is set to "0" for the spike,
                        // and a zero width leaves the state unchanged.
                        if (m_AwgMode)
                        {
                            if (m_SpikeWidth > 0)
                            {
                                replacement = original.Substring(0, 3) + "0";
                            }
                            else
                            {
                                replacement = original;
                            }
                        }
                        else
                        {
                            // Positive counts raise a state: LP00 alternates LP01 and LP10 by
                            // spike index, and LP01 or other non-LP11 states become LP11. Negative
                            // counts lower it: LP11 alternates LP10 and LP01, and other states
                            // become LP00. LP11 with a positive count and LP00 with a negative
                            // count stay unchanged.
                            if (original == LP00)
                            {
                                if (m_SpikeCount > 0)
                                {
                                    if (i % 2 == 0)
                                    {
                                        replacement = LP01;
                                    }
                                    else
                                    {
                                        replacement = LP10;
                                    }
                                }
                                else
                                {
                                    replacement = original;
                                }
                            }
                            else if (original == LP01)
                            {
                                if (m_SpikeCount > 0)
                                {
                                    replacement = LP11;
                                }
                                else
                                {
                                    replacement = LP00;
                                }
                            }
                            else if (original == LP11)
                            {
                                if (m_SpikeCount > 0)
                                {
                                    replacement = original;
                                }
                                else
                                {
                                    if (i % 2 == 0)
                                    {
                                        replacement = LP10;
                                    }
                                    else
                                    {
                                        replacement = LP01;
                                    }
                                }
                            }
                            else
                            {
                                if (m_SpikeCount > 0)
                                {
                                    replacement = LP11;
                                }
                                else
                                {
                                    replacement = LP00;
                                }
                            }
                        }

                        // StringBuilder.Replace rewrites only occurrences of the original state
                        // inside the spikeWidth * 4 characters from spikeStart, so differing
                        // states in that window are left alone.
                        lpData2[k].Replace(original, replacement, spikeStart, m_SpikeWidth * 4);
                    }
                }
            }
        }

        /// <summary>
        /// Generate a LP-data stream using CSI-185 recommendations
        /// </summary>
        public void GenerateCsiData()
        {
            // Lanes are appended one after another into the same two builders, and t carries on
            // across lanes without being reset.
            StringBuilder hs = new StringBuilder(); // HS biterrors
            StringBuilder lp = new StringBuilder(); // LP bits

            double t = 0.0;
            for (int i = 0; i < m_Channels; i++)
            {
                int bitsLowerPow;
                if (m_MipiTimings.Mode == MipiModeE.CsiBurst)
                {
                    // How many bits do we need until the rising low of Clock occurs
                    // (LpStart + Cl-Prepare + Cl-Zero + Cl-pre)
                    bitsLowerPow = (int)Math.Round((0.5 / m_MipiTimings.LpFrequency + m_MipiTimings.T_ClockPrepare + m_MipiTimings.T_ClockZero + m_MipiTimings.T_ClockPre) * m_InstrumentParameter.LpFrequency);
                    // Unlike GenerateData2, the LP start here is half an LP period of the
                    // requested LpFrequency, not the realized T_Lpx, and no multiplicator bits are
                    // added.
                    t += AddLp11(t, bitsLowerPow, lp, hs);
                }


                // ### at Data HS Starts  ###
                if (m_HsDisturbance && (m_DisturbanceChannel == "Data" + i || m_DisturbanceChannel == "Data"))
                {
                    t += AddLpHsTransition(false, true, m_MipiTimings.T_HsPrepare, m_MipiTimings.T_HsZero, lp, hs);
                }
                else
                {
                    t += AddLpHsTransition(false, false, m_MipiTimings.T_HsPrepare, m_MipiTimings.T_HsZero, lp, hs);
                }

                // The sync byte comes first, then the lane's payload, the same order as in the
                // burst path.
                t += AddHsData(new byte[] { m_HsSyncByte }, lp, hs);
                t += AddHsData(m_HsData[i], lp, hs);

                // ### at Data HS Ends ###
                if (m_HsDisturbance && (m_DisturbanceChannel == "Data" + i || m_DisturbanceChannel == "Data"))
                {
                    t += AddHsLpTransition(false, true, m_MipiTimings.T_HsTrail, t, lp, hs);
                }
                else
                {
                    t += AddHsLpTransition(false, false, m_MipiTimings.T_HsTrail, t, lp, hs);
                }

                // The LP payload here always comes from m_LpData, without a manual-framing branch.
                AddLpData(m_LpData[i], lp, hs);

                // t is replaced by the LP/HS timing difference of the accumulated buffers before
                // padding begins.
                t = CalculateTimingDifference(lp.Length / 4, hs.Length / 2);
                // LP11 is added one unit at a time until the LP state count reaches
                // LpPatternLength; a buffer that is already longer is not shortened.
                while (lp.Length / 4 < m_InstrumentParameter.LpPatternLength)
                {
                    t += AddLp11(t, 1, lp, hs);
                }

                // Apply rotation for HS-LP Timing Adjustment
                int roundTimingAdjustment = (int)Math.Round(m_InstrumentParameter.LpHsTimingAdjustment * m_InstrumentParameter.LpFrequency);
                // Each lane iteration rotates the whole accumulated LP buffer, so earlier lanes
                // are rotated again.
                RotateData(lp, 4 * roundTimingAdjustment);
            }
        }

        /// <summary>
        /// Changes the length of a block and regenerates the sequence
        /// </summary>
        /// <param name="blockName">the name of the block</param>
        /// <param name="blockLength">the new length specified as the payload of the last block member</param>
        public void ModifySequenceBlockLength(string blockName, int blockLength)
        {
            // Editing needs at least one parsed block; an empty or missing list is rejected before
            // any search.
            if (m_Sequence.Blocks == null || m_Sequence.Blocks.Length == 0)
            {
                throw new Exception("No blocks in sequence defined.");
            }

            // Only the first block with a matching name is changed; the method then returns.
            for (int bl = 0; bl < m_Sequence.Blocks.Length; bl++)
            {
                if (m_Sequence.Blocks[bl].Name == blockName)
                {
                    MipiBlockDescription[] desc = m_Sequence.Blocks[bl].Descriptions;
                    // The new length is written into the last description of the block in place,
                    // so the parsed sequence itself changes before it is regenerated.
                    desc[desc.Length - 1].Number = blockLength;

                    // The flag stays set for the whole regeneration and is cleared in finally,
                    // even when StoreSequence throws.
                    m_SuppressReloadOfSequence = true;
                    try
                    {
                        this.StoreSequence("@Instrument");
                    }
                    catch (Exception ee)
                    {
                        // The caught exception is thrown again, so the caller still sees the
                        // failure after finally clears the flag.
                        throw ee;
                    }
                    finally
                    {
                        m_SuppressReloadOfSequence = false;
                    }
                    return;
                }
            }
            // Reached only when no block name matches.
            throw new Exception("Block with name " + blockName + " was not found in the sequence.");

        }

        /// <summary>
        /// Modifies an existing data payload and regenerates the complete sequence
        /// </summary>
        /// <param name="lane">the lane which should be modified (Data0..Data4)</param>
        /// <param name="blockName">the name of the block which contains the LP payload</param>
        /// <param name="blockPayLoad">The payload: Note: In LP-States like LP11. In LP-Data just use the value; padding is done automatically</param>
        public void ModifyBlockPayload(string lane, string blockName, string blockPayLoad)
        {
            if (m_Sequence.Blocks == null || m_Sequence.Blocks.Length == 0)
            {
                throw new Exception("No blocks in sequence defined.");
            }

            // Only these three names are accepted, and they are parsed into MipiChannelE for the
            // LP token parser.
            if (lane != "All" && lane != "Clock" && lane != "Data")
            {
                throw new Exception("Lane " + lane + " not supported.");
            }

            for (int bl = 0; bl < m_Sequence.Blocks.Length; bl++)
            {
                if (m_Sequence.Blocks[bl].Name == blockName)
                {
                    MipiBlockDescription[] desc = m_Sequence.Blocks[bl].Descriptions;
                    for (int d = 0; d < desc.Length; d++)
                    {
                        // Only the first LP-state description with states is rewritten; blocks
                        // with only HS or LP-data descriptions end in the exception below.
                        if (desc[d].DescriptionType == MipiDataTypeE.LpStates && desc[d].LpStates != null)
                        {
                            PatternParser b = new PatternParser(1);
                            int x = 0;
                            // A bare state is given the LP prefix, so "11" becomes "LP11"; an
                            // input that already starts with LP is passed through unchanged.
                            if (!blockPayLoad.StartsWith("LP"))
                            {
                                blockPayLoad = "LP" + blockPayLoad;
                            }
                            // The parser writes into the description through ref, so the array
                            // element inside m_Sequence is updated directly. x is a fresh position
                            // counter starting at 0.
                            b.ParseLpToken(blockPayLoad, ref desc[d], ref x, this.m_LsbFirst, "", this.m_ManualLpFraming, this.m_MipiTimings.LpFrequency, this.m_MipiTimings.HsFrequency, (MipiChannelE)Enum.Parse(typeof(MipiChannelE), lane));

                            // The same suppress-regenerate-clear pattern as in
                            // ModifySequenceBlockLength applies here.
                            m_SuppressReloadOfSequence = true;
                            try
                            {
                                this.StoreSequence("@Instrument");
                            }
                            catch (Exception ee)
                            {
                                throw ee;
                            }
                            finally
                            {
                                m_SuppressReloadOfSequence = false;
                            }
                            return;
                        }
                    }
                    // The named block was found, but it has no description the parser can rewrite.
                    throw new Exception("Block with name " + blockName + " does not contain any LP Data.");
                }
            }
            throw new Exception("Block with name " + blockName + " was not found in the sequence.");
        }

        /// <summary>
        /// generate and store the whole the wole MIPI sequence in one unit (LP/HS + LP-Data/BER-HS-Data + LP-Clock/HS-Clock)
        /// </summary>
        /// <param name="path">Pathname of sequence ("@Instrument" = download directly)</param>
        public void StoreSequence(string path)
        {
            // Set filename and path for 2nd step.
            m_OutputPath = path;
            // Any path that starts with "@" (@Instrument, @ParBERT) sends to the instrument instead
            // of writing files.
            if (path.StartsWith("@"))
            {
                // Any path starting with "@" sends to the instrument instead of writing files.
                m_SendToInstrument = true;
            }
            else
            {
                m_SendToInstrument = false;
            }

            // Without an AWG, the burst and continuous-HS modes take the stream-based path and
            // skip the frame and sequence-string code below.
            if ((m_MipiTimings.Mode == MipiModeE.CsiBurst || m_MipiTimings.Mode == MipiModeE.HsBurst || m_MipiTimings.Mode == MipiModeE.ContHs) && !m_AwgMode)
            {
                this.GenerateData2();
                this.GenerateSequences();
            }
            else
            {
                // Copy parsed sequence and modify it depending on output type
                m_GeneratedSequence = new MipiSequence(m_Sequence);
                // Continuous mode builds a skew-calibration pattern and does not call
                // GenerateFrame.
                if (m_MipiTimings.Mode == MipiModeE.Continuous)
                {
                    GenerateSkewCalPattern();
                }
                else
                {
                    if (m_AwgMode)
                    {
                        // With an AWG in these modes, the parsed blocks are replaced by a single
                        // generated block named Burst.
                        if (m_MipiTimings.Mode == MipiModeE.CsiBurst || m_MipiTimings.Mode == MipiModeE.HsBurst || m_MipiTimings.Mode == MipiModeE.ContHs)
                        {
                            // In this case, all data is ignored and a contMipi Part is generated
                            // Store this data as pure binary
                            m_GeneratedSequence.Filename = null; // no loading from file, but from sndChannel.
                            // In ContHs, the block is one HS description carrying lane 0's bytes,
                            // with a length in bits.
                            MipiBlock mb = new MipiBlock();
                            if (m_MipiTimings.Mode == MipiModeE.ContHs)
                            {
                                mb.Descriptions = new MipiBlockDescription[1];
                                mb.Descriptions[0].DescriptionType = MipiDataTypeE.HsData;
                                mb.Descriptions[0].Number = m_HsData[0].Length * 8;
                                m_GeneratedSequence.PureHs = true;
                                mb.Descriptions[0].Data = m_HsData[0];
                            }
                            else
                            {
                                mb.Descriptions = new MipiBlockDescription[4];
                                // LP START
                                mb.Descriptions[0].DescriptionType = MipiDataTypeE.LpStates;
                                mb.Descriptions[0].LpCoding = MipiLpCodingE.Lp11;
                                // HsFrequency / LpFrequency gives HS units per LP state; for
                                // example 1e9 / 1e8 is 10 LP11 units.
                                mb.Descriptions[0].Number = (int)(m_MipiTimings.HsFrequency / m_MipiTimings.LpFrequency);
                                // HS DATA if available
                                if (m_HsData != null && m_HsData[0].Length != 0)
                                {
                                    mb.Descriptions[1].DescriptionType = MipiDataTypeE.HsData;
                                    mb.Descriptions[1].Number = m_HsData[0].Length * 8;
                                    mb.Descriptions[1].Data = m_HsData[0];
                                }
                                else
                                {
                                    mb.Descriptions[1].DescriptionType = MipiDataTypeE.LpStates;
                                    mb.Descriptions[1].LpCoding = MipiLpCodingE.Lp11;
                                    mb.Descriptions[1].Number = (int)(m_MipiTimings.HsFrequency / m_MipiTimings.LpFrequency);
                                }
                                // LP DATA if available
                                if (m_LpData != null && m_LpData[0].Length != 0)
                                {
                                    mb.Descriptions[2].DescriptionType = MipiDataTypeE.LpData;
                                    // Example: 4 W-Scale entries at a ratio of 10 give 4 *
                                    // (int)(160) = 640 units.
                                    mb.Descriptions[2].Number = m_LpData[0].Length * (int)(m_MipiTimings.HsFrequency / m_MipiTimings.LpFrequency * 16);
                                    mb.Descriptions[2].Data = m_LpData[0];
                                    mb.Descriptions[2].Channel = MipiChannelE.Data0;
                                }
                                else
                                {
                                    mb.Descriptions[2].DescriptionType = MipiDataTypeE.LpStates;
                                    mb.Descriptions[2].LpCoding = MipiLpCodingE.Lp11;
                                    mb.Descriptions[2].Number = (int)(m_MipiTimings.HsFrequency / m_MipiTimings.LpFrequency);
                                }

                                // Add 300 LP States plus repeat pattern is at least 128 bits (IP Core needs It!)
                                mb.Descriptions[3].DescriptionType = MipiDataTypeE.LpRemainingStates;
                                mb.Descriptions[3].LpCoding = MipiLpCodingE.Lp11;
                                mb.Descriptions[3].Number = mb.Descriptions[2].Number + mb.Descriptions[1].Number + (int)(m_MipiTimings.HsFrequency / m_MipiTimings.LpFrequency) * 300;
                                // Rounds up to the next multiple of 128, and always adds at least
                                // one step. Example: 640 + 10 + 3000 = 3650 becomes (28 + 1) * 128
                                // = 3712, and an exact 3584 also becomes 3712.
                                mb.Descriptions[3].Number = (mb.Descriptions[3].Number / 128 + 1) * 128;
                            }

                            // Fill it with LP START / HS DATA / LP DATA
                            m_GeneratedSequence.Blocks = new MipiBlock[] { mb };
                            // The single block runs once and loops on itself, because LoopTo is 0.
                            m_GeneratedSequence.LoopCounter = new int[] { 1 };
                            m_GeneratedSequence.BlockNumber = new int[] { 0 };
                            m_GeneratedSequence.Blocks[0].Name = "Burst";
                            m_GeneratedSequence.LoopTo = 0;
                        }
                    }
                }

                if (m_MipiTimings.Mode != MipiModeE.Continuous)
                {
                    // Frames are generated for every mode except Continuous.
                    this.GenerateFrame();
                }

                // When an abort is flagged, the method returns here before any sequence is sent,
                // before progress is reported and before Start.
                if (m_Abort)
                {
                    return;
                }

                if (m_AwgMode)
                {
                    this.GenerateAwgSequence();
                }
                else
                {
                    // Sequence events are sent to the LP system only for triggered sequences.
                    if (m_GeneratedSequence.Triggered && m_LpDataSystem != null)
                    {
                        m_LpDataSystem.SetSequenceEvents(m_EventDefinition);
                    }

                    // The two flags select which sequence string is built: LP with (false, false),
                    // HS with (false, true), and clock with (true, true). The clock string is
                    // built only when there is a separate clock system.
                    string str1 = this.GenerateFrameSequence(false, false);
                    string str2 = this.GenerateFrameSequence(false, true);
                    string text = "";
                    if (!this.SingleHsSystem)
                    {
                        text = this.GenerateFrameSequence(true, true);
                    }

                    if (this.m_SendToInstrument)
                    {
                        if (this.m_LpDataSystem != null)
                        {
                            this.m_LpDataSystem.SetSequence(str1);
                        }

                        if (this.m_HsDataSystem != null)
                        {
                            this.m_HsDataSystem.SetSequence(str2);
                        }

                        if (this.m_ClockSystem != null && !this.SingleHsSystem)
                        {
                            this.m_ClockSystem.SetSequence(text);
                        }

                        this.ApplyTriggerDelay();
                    }
                    else
                    {
                        // In file mode, the three sequence strings are written as labelled pairs
                        // to Sequences.txt in the output folder.
                        StreamWriter writer = File.CreateText(this.m_OutputPath + "\\Sequences.txt");
                        if (!this.SingleHsSystem)
                        {
                            writer.WriteLine("Clock Sequence: ");
                            writer.WriteLine(text);
                        }

                        writer.WriteLine("LP Sequence: ");
                        writer.WriteLine(str1);
                        writer.WriteLine("HS Sequence: ");
                        writer.WriteLine(str2);
                        writer.Close();
                    }
                }
            }

            // ############ END #############
            this.m_Progress = this.m_MaxProgress;
            // Progress is set to its maximum and reported on every path that gets past the abort
            // check.
            if (this.Progress != null)
            {
                this.Progress(this, new ProgressStatusArg("Download of sequence done.", this.m_Progress));
            }

            // The M8190A arm source follows the parsed sequence's Triggered flag, but it is set on
            // m_Awgs[1], while the type check is on m_Awgs[0].
            if (this.m_AwgMode && this.m_Awgs[0] is VFAgM8190A)
            {
                if (this.m_Sequence.Triggered)
                {
                    ((VFAgM8190A)this.m_Awgs[1]).SetAdvancedTriggerSource(AdvancedArmSourceE.EVENt);
                }
                else
                {
                    ((VFAgM8190A)this.m_Awgs[1]).SetAdvancedTriggerSource(AdvancedArmSourceE.INTernal);
                }
            }

            // Output starts right after generation, so ModifySequenceBlockLength and
            // ModifyBlockPayload also restart the instruments.
            this.Start();
        }

        private void GenerateAwgSequence()
        {
            // Converts the generated loop counters, loop target and block numbers into one
            // DataSequence that is shared by every channel of every AWG.
            DataSequence ds = default(DataSequence);
            ds.Loops = new Loop[this.m_GeneratedSequence.LoopCounter.Length];
            ds.LoopTo = this.m_GeneratedSequence.LoopTo;
            ds.BlockNumber = new int[this.m_GeneratedSequence.BlockNumber.Length];
            for (int index = 0; index < ds.Loops.Length; ++index)
            {
                ds.Loops[index].Count = (long)this.m_GeneratedSequence.LoopCounter[index];
            }

            // A negative LoopTo means no loop target, so no marker is set.
            if (ds.LoopTo >= 0)
            {
                ds.Loops[ds.LoopTo].MarkerOn = true;
            }

            if (this.m_GeneratedSequence.Triggered)
            {
                if (this.m_Awgs[0] is VFAgM8195A || this.m_Awgs[0] is VFAgM8197A)
                {
                    // In triggered mode, loop entry 1 waits for an event, so a triggered sequence
                    // needs at least two loop entries.
                    ds.Loops[1].Condition = LoopConditionE.UntilEvent;
                }

                if (this.m_Awgs[0] is VFAgM8190A)
                {
                    ds.Loops[1].Condition = LoopConditionE.UntilEvent;
                }
            }

            for (int index = 0; index < ds.BlockNumber.Length; ++index)
            {
                // Block numbers become one-based for the AWGs; block 0 is sent as 1.
                ds.BlockNumber[index] = this.m_GeneratedSequence.BlockNumber[index] + 1;
            }

            // AWGs are processed in order up to the first null entry, and every channel of each
            // receives the same sequence.
            for (int index1 = 0; index1 < this.m_Awgs.Length; ++index1)
            {
                if (this.m_Awgs[index1] == null)
                {
                    break;
                }

                for (int index2 = 0; index2 < this.m_Awgs[index1].GetNumberOfChannels(); ++index2)
                {
                    ((IVFSequencing)this.m_Awgs[index1].GetChannel(index2)).SetSequence(ds);
                }
            }

            // Only a triggered M8190A continues, and only its channels 0 and 1 are reprogrammed.
            if (!(this.m_Awgs[0] is VFAgM8190A) || !this.m_GeneratedSequence.Triggered)
            {
                return;
            }

            // One loop entry is inserted after entry 1. Example: loops [L0, L1, L2] with blocks
            // [b0, b1, b2] become [L0, L1, N, L2] with [b0, b1, b1, b2], where N runs once with
            // its marker on.
            Loop[] loopArray = new Loop[ds.Loops.Length + 1];
            int[] numArray = new int[ds.BlockNumber.Length + 1];
            int index3 = 0;
            for (int index2 = 0; index2 < loopArray.Length; ++index2)
            {
                loopArray[index2] = ds.Loops[index3];
                numArray[index2] = ds.BlockNumber[index3];

                // ### For M8190A in Triggered mode ###
                // We need an additional Repeat block for better timing after Trigger.
                // Thus move repeat-block one one further and add default next loop block
                if (index2 == 1)
                {
                    index2++;
                    loopArray[index2] = new Loop();
                    loopArray[index2].Count = 1;            // block: Pointer jumps through ARM Trigger
                    loopArray[index2].MarkerOn = true;      // only first repeat (@ ARM Trigger)
                    numArray[index2] = ds.BlockNumber[index3];
                    // LoopTo moves up by one whether or not its entry lies after the insertion
                    // point.
                    ds.LoopTo = ds.LoopTo + 1; // pointer as a result of insertion (the additional Repeat pointer)
                }
                ++index3;
            }

            if (ds.LoopTo >= 0)
            {
                // Turns off the marker at the shifted LoopTo index, so the marker set earlier for
                // the loop target is removed there, while the inserted entry keeps its own.
                loopArray[ds.LoopTo].MarkerOn = false;
            }

            ds.Loops = loopArray;
            ds.BlockNumber = numArray;
            ((IVFSequencing)this.m_Awgs[0].GetChannel(0)).SetSequence(ds);
            ((IVFSequencing)this.m_Awgs[0].GetChannel(1)).SetSequence(ds);
        }
    }
}
