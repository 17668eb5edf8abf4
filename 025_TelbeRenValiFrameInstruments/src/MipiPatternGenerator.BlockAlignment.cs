/*
 * Computes the length of each MIPI lane transition and writes the lane states into character
 * buffers. It then pads or trims lanes so that a block fits the instrument's granularity. The code
 * counts four characters per LP bit and two per HS bit. In each list, index 0 is the clock lane
 * and indices 1 to m_Channels are the data lanes. The transition methods turn the requested
 * timings in m_MipiTimings into bit counts at the rates in m_InstrumentParameter, append the
 * resulting states, and store the timings actually reached in m_RealMipiTimings. The alignment
 * methods use FindSuccessivePattern to find runs of idle states where bits can be inserted or
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Helper class to generate MIPI waveform.
    /// </summary>
    public partial class MipiPatternGenerator
    {
        #region Private methods
        /// <summary>
        /// Adds the HS to LP transition of a lane and returns the number of HS bits it takes.
        /// </summary>
        private int AddHsLpTransition(bool isClock, bool continousClock, bool disturbanceEnable, StringBuilder lpData, StringBuilder hsData)
        {
            // The result is in HS bits. The clock path counts in clock cycles of
            // HsBitMultiplicator bits each. Lane output is written only when both builders are
            // non-null, so passing null only measures the length.
            int totalBits = 0;
            int trailBits = 0;
            int clockCycles = 0;
            if (isClock)
            {
                if (continousClock)
                {
                    // Continuous clock: the trail time is converted to HS bits, rounded up to
                    // whole clock cycles and then to the next even count. Example: 70 trail bits
                    // with a multiplicator of 8 give ceil(8.75)=9 cycles, which is raised to 10,
                    // so the result is 80 bits.
                    trailBits = (int)Math.Round(m_MipiTimings.T_HsTrail * m_InstrumentParameter.HsFrequency);
                    clockCycles = (int)Math.Ceiling(trailBits * 1d / m_InstrumentParameter.HsBitMultiplicator);
                    clockCycles = (clockCycles + 1) / 2 * 2;
                    if (hsData != null && lpData != null)
                    {
                        // AddHsClockData takes the cycle count by ref, so totalBits below uses
                        // whatever count it leaves.
                        AddHsClockData(ref clockCycles, lpData, hsData, false);
                    }
                    totalBits = clockCycles * m_InstrumentParameter.HsBitMultiplicator;
                }
                else
                {
                    // Non-continuous clock: clockCycles holds HS bits (post time plus the aligned
                    // data trail) until the division below turns it into whole cycles and drops
                    // any remainder.
                    clockCycles = (int)Math.Round(m_MipiTimings.T_ClockPost * m_InstrumentParameter.HsFrequency);
                    int hsTrailBits = (int)Math.Round(m_MipiTimings.T_HsTrail * m_InstrumentParameter.HsFrequency);
                    AlignBits(ref hsTrailBits);
                    clockCycles += hsTrailBits;
                    clockCycles /= m_InstrumentParameter.HsBitMultiplicator;
                    // The post time actually reached is the whole-cycle span minus the requested
                    // data trail.
                    m_RealMipiTimings.T_ClockPost = clockCycles * m_InstrumentParameter.HsBitMultiplicator / m_InstrumentParameter.HsFrequency - m_MipiTimings.T_HsTrail;
                    if (hsData != null && lpData != null)
                    {
                        AddHsClockData(ref clockCycles, lpData, hsData, false);
                    }
                    totalBits = clockCycles * m_InstrumentParameter.HsBitMultiplicator;
                    // The clock trail is added without alignment, and the overload that takes
                    // timing values emits it on the clock lane.
                    trailBits = (int)Math.Round(m_MipiTimings.T_ClockTrail * m_InstrumentParameter.HsFrequency);
                    if (hsData != null && lpData != null)
                    {
                        AddHsLpTransition(true, disturbanceEnable, m_MipiTimings.T_ClockTrail, 0d, lpData, hsData);
                    }
                    totalBits += trailBits;
                }
            }
            else
            {
                // Data lane: the trail is rounded to LP granularity, and that rounded value
                // becomes the reached T_HsTrail.
                trailBits = (int)Math.Round(m_MipiTimings.T_HsTrail * m_InstrumentParameter.HsFrequency);
                AlignBits(ref trailBits);
                totalBits = trailBits;
                m_RealMipiTimings.T_HsTrail = trailBits / m_InstrumentParameter.HsFrequency;
                if (hsData != null && lpData != null)
                {
                    AddHsLpTransition(false, disturbanceEnable, m_MipiTimings.T_HsTrail, 0d, lpData, hsData);
                }
                if (continousClock)
                {
                    // With a continuous clock, the lane is padded with LP11 up to the clock's even
                    // cycle span, computed the same way as in the clock branch. This makes both
                    // lanes report the same length.
                    clockCycles = (int)Math.Ceiling(trailBits * 1d / m_InstrumentParameter.HsBitMultiplicator);
                    clockCycles = (clockCycles + 1) / 2 * 2;
                    if (clockCycles * m_InstrumentParameter.HsBitMultiplicator > trailBits)
                    {
                        if (hsData != null && lpData != null)
                        {
                            AddLpHsState(MipiLpCodingE.Lp11, clockCycles * m_InstrumentParameter.HsBitMultiplicator - trailBits, lpData, hsData);
                        }
                        totalBits = clockCycles * m_InstrumentParameter.HsBitMultiplicator;
                    }
                }
                else
                {
                    // Non-continuous clock: this rebuilds the clock lane's length, which is post
                    // plus trail truncated to whole cycles, plus the clock trail. The data lane
                    // waits in LP11 for the part beyond its own trail, so totalBits ends equal to
                    // that clock length. Example: a clock side of 96 bits and a data trail of 40
                    // give 56 LP11 bits, for a total of 96.
                    int clockBits = (int)Math.Round((m_MipiTimings.T_ClockPost + m_MipiTimings.T_HsTrail) * m_InstrumentParameter.HsFrequency);
                    clockBits = clockBits / m_InstrumentParameter.HsBitMultiplicator * m_InstrumentParameter.HsBitMultiplicator;
                    clockBits += (int)Math.Round(m_MipiTimings.T_ClockTrail * m_InstrumentParameter.HsFrequency);
                    int dataTrailBits = (int)Math.Round(m_MipiTimings.T_HsTrail * m_InstrumentParameter.HsFrequency);
                    AlignBits(ref dataTrailBits);
                    clockBits -= dataTrailBits;
                    if (lpData != null && hsData != null)
                    {
                        AddLpHsState(MipiLpCodingE.Lp11, clockBits, lpData, hsData);
                    }
                    totalBits += clockBits;
                }
            }
            return totalBits;
        }

        /// <summary>
        /// Adds the LP to HS transition on the clock and all data lanes and returns the length of the clock HS block.
        /// </summary>
        private int AddLpHsTransition(bool continousClock, bool skewCal, List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
        {
            // The clock lane is built first, and its final buffer lengths become the target for
            // every data lane.
            int hsBits = 0;
            int lpBits = 0;
            int transitionBits = 0;
            int clockCycles = 0;
            int zeroBits;
            if (continousClock)
            {
                // Continuous clock: the span covers T_Lpx, HS prepare and HS zero, plus 8 bit
                // periods at the MIPI HS rate. It is expressed in instrument HS bits and aligned.
                transitionBits = (int)Math.Round((m_MipiTimings.T_Lpx + m_MipiTimings.T_HsPrepare + m_MipiTimings.T_HsZero + 8d / m_MipiTimings.HsFrequency) * m_InstrumentParameter.HsFrequency);
                AlignBits(ref transitionBits);
                zeroBits = (int)Math.Round(m_MipiTimings.T_HsZero * m_InstrumentParameter.HsFrequency);
                AlignBits(ref zeroBits);
                // The clock lane gets that span rounded up to whole cycles and then to an even
                // count of HS clock.
                clockCycles = (int)Math.Ceiling(transitionBits * 1d / m_InstrumentParameter.HsBitMultiplicator);
                clockCycles = (clockCycles + 1) / 2 * 2;
                AddHsClockData(ref clockCycles, lpDataList[0], hsDataList[0], false);
            }
            else
            {
                // Non-continuous clock: the clock makes its own LP-to-HS transition using the
                // clock prepare and zero times. It is disturbed only when m_DisturbanceChannel is
                // "Clock".
                transitionBits = (int)Math.Round((m_MipiTimings.T_Lpx + m_MipiTimings.T_ClockPrepare + m_MipiTimings.T_ClockZero) * m_InstrumentParameter.HsFrequency);
                AlignBits(ref transitionBits);
                zeroBits = (int)Math.Round(m_MipiTimings.T_ClockZero * m_InstrumentParameter.HsFrequency);
                AlignBits(ref zeroBits);
                AddLpHsTransition(true, m_HsDisturbance && m_DisturbanceChannel == "Clock", transitionBits - CalculateHsLpBits(m_InstrumentParameter.LpBitMultiplicator), zeroBits, lpDataList[0], hsDataList[0]);
                if (skewCal)
                {
                    // The clock then runs in HS for T_Lpx, T_ClockPre, data prepare, data zero and
                    // one byte. This is truncated to whole cycles and raised to an even count.
                    clockCycles = (int)Math.Round((m_MipiTimings.T_Lpx + m_MipiTimings.T_ClockPre + m_MipiTimings.T_HsPrepare + m_MipiTimings.T_HsZero + 8d / m_MipiTimings.HsFrequency) * m_InstrumentParameter.HsFrequency);
                }
                else
                {
                    clockCycles = (int)Math.Round((m_MipiTimings.T_Lpx + m_MipiTimings.T_ClockPre + m_MipiTimings.T_HsPrepare + m_MipiTimings.T_HsZero + 8d / m_MipiTimings.HsFrequency) * m_InstrumentParameter.HsFrequency);
                }
                clockCycles /= m_InstrumentParameter.HsBitMultiplicator;
                clockCycles = (clockCycles + 1) / 2 * 2;
                AddHsClockData(ref clockCycles, lpDataList[0], hsDataList[0], false);
            }
            hsBits = hsDataList[0].Length;
            lpBits = lpDataList[0].Length;
            // The loop starts at 1 because index 0 is the clock, so both lists need m_Channels+1
            // entries.
            for (int channel = 1; channel < m_Channels + 1; channel++)
            {
                // The start positions are recorded before appending so that AlignBlock can put
                // idle padding ahead of this lane's new transition. This makes the lane end at the
                // same length as the clock.
                int lpStart = lpDataList[channel].Length;
                int hsStart = hsDataList[channel].Length;
                if (continousClock)
                {
                    if (transitionBits < clockCycles)
                    {
                        AddLpHsState(MipiLpCodingE.Lp11, clockCycles - transitionBits, lpDataList[channel], hsDataList[channel]);
                    }
                    // Continuous clock: the prepare value is the aligned span minus
                    // CalculateHsLpBits of the LP bit multiplicator and minus 8 HS bits times the
                    // multiplicator. The reached prepare time is stored as that value's time minus
                    // the aligned zero time.
                    int prepareBits = transitionBits - CalculateHsLpBits(m_InstrumentParameter.LpBitMultiplicator) - 8 * m_InstrumentParameter.HsBitMultiplicator;
                    // Disturbance applies when the name matches this lane, "Data0" for channel 1,
                    // or when the name is "Data", which covers every data lane.
                    AddLpHsTransition(false, m_HsDisturbance && (m_DisturbanceChannel == "Data" + (channel - 1) || m_DisturbanceChannel == "Data"), prepareBits, zeroBits, lpDataList[channel], hsDataList[channel]);
                    m_RealMipiTimings.T_HsZero = zeroBits / m_InstrumentParameter.HsFrequency;
                    m_RealMipiTimings.T_HsPrepare = prepareBits / m_InstrumentParameter.HsFrequency - m_RealMipiTimings.T_HsZero;
                }
                else
                {
                    AddLpHsTransition(false, m_HsDisturbance && (m_DisturbanceChannel == "Data" + (channel - 1) || m_DisturbanceChannel == "Data"), m_MipiTimings.T_HsPrepare, m_MipiTimings.T_HsZero, lpDataList[channel], hsDataList[channel]);
                }
                // With skewCal, two 0xFF bytes follow the transition instead of m_HsSyncByte.
                if (skewCal)
                {
                    AddHsData(new byte[] { 0xFF, 0xFF }, lpDataList[channel], hsDataList[channel]);
                }
                else
                {
                    AddHsData(new byte[] { m_HsSyncByte }, lpDataList[channel], hsDataList[channel]);
                }
                // The LP lane is padded with LP11 and the HS lane with "00", both at the lane's
                // own start index.
                AlignBlock(false, lpStart, lpBits, lpDataList[channel]);
                AlignBlock(true, hsStart, hsBits, hsDataList[channel]);
            }
            // hsBits counts characters, so halving it gives the clock block's length in HS bits.
            return hsBits / 2;
        }

        /// <summary>
        /// Fills a block at the given index with idle data until it reaches the total length.
        /// </summary>
        private void AlignBlock(bool isHs, int startIndex, int totalBits, StringBuilder block)
        {
            // Each step inserts at startIndex, so padding lands before anything appended after
            // that index. A block already at or over totalBits is left unchanged. HS padding grows
            // one bit ("00") at a time, while LP padding grows by a whole LP11 and can end past
            // totalBits.
            while (block.Length < totalBits)
            {
                if (isHs)
                {
                    block.Insert(startIndex, "00");
                }
                else
                {
                    block.Insert(startIndex, LP11);
                }
            }
        }

        /// <summary>
        /// Rounds a number of HS bits to the LP granularity of the instrument.
        /// </summary>
        private void AlignBits(ref int hsBits)
        {
            // The count is converted to LP units, rounded to the nearest whole unit (Math.Round
            // sends midpoints to the even value), and converted back with integer division.
            // Example: with LpMultiplier 1 and LpDivider 8, 70 becomes 8.75, then 9, then 72,
            // while 68 becomes 8.5, then 8, then 64.
            hsBits = (int)Math.Round(hsBits * m_InstrumentParameter.LpMultiplier * 1d / m_InstrumentParameter.LpDivider) * m_InstrumentParameter.LpDivider / m_InstrumentParameter.LpMultiplier;
        }

        /// <summary>
        /// Adds the LP to HS transition of a lane and returns the number of HS bits it takes.
        /// </summary>
        private int AddLpHsTransition(bool isClock, bool continousClock, bool disturbanceEnable, StringBuilder lpData, StringBuilder hsData)
        {
            // Single-lane variant. It returns the lane length in HS bits and writes to the lane
            // only when both builders are non-null.
            int totalBits = 0;
            int transitionBits = 0;
            int clockBits = 0;
            if (isClock)
            {
                if (continousClock)
                {
                    // Continuous clock: same span and even-cycle rounding as the list variant.
                    transitionBits = (int)Math.Round((m_MipiTimings.T_Lpx + m_MipiTimings.T_HsPrepare + m_MipiTimings.T_HsZero + 8d / m_MipiTimings.HsFrequency) * m_InstrumentParameter.HsFrequency);
                    clockBits = (int)Math.Ceiling(transitionBits * 1d / m_InstrumentParameter.HsBitMultiplicator);
                    clockBits = (clockBits + 1) / 2 * 2;
                    if (hsData != null && lpData != null)
                    {
                        AddHsClockData(ref clockBits, lpData, hsData, false);
                    }
                    totalBits = clockBits * m_InstrumentParameter.HsBitMultiplicator;
                }
                else
                {
                    // Non-continuous clock: T_Lpx in HS bits plus the clock prepare and zero
                    // times. Those times are first rounded to whole LP bits at LpFrequency and
                    // then converted to HS bits. Example: 300 ns at 100 MHz LP gives 30 LP bits,
                    // which is 300 HS bits at 1 GHz.
                    transitionBits = (int)Math.Round(m_MipiTimings.T_Lpx * m_InstrumentParameter.HsFrequency);
                    int prepareZeroLpBits = (int)Math.Round((m_MipiTimings.T_ClockPrepare + m_MipiTimings.T_ClockZero) * m_InstrumentParameter.LpFrequency);
                    int prepareZeroBits = (int)Math.Round(prepareZeroLpBits / m_InstrumentParameter.LpFrequency * m_InstrumentParameter.HsFrequency);
                    transitionBits += prepareZeroBits;
                    totalBits = transitionBits;
                    if (lpData != null && hsData != null)
                    {
                        AddLpHsTransition(true, disturbanceEnable, m_MipiTimings.T_ClockPrepare, m_MipiTimings.T_ClockZero, lpData, hsData);
                    }
                    // After the transition, the clock runs in HS for T_Lpx, T_ClockPre, data
                    // prepare, data zero and one byte. This is truncated to whole cycles and
                    // raised to an even count.
                    clockBits = (int)Math.Round((m_MipiTimings.T_Lpx + m_MipiTimings.T_ClockPre + m_MipiTimings.T_HsPrepare + m_MipiTimings.T_HsZero + 8d / m_MipiTimings.HsFrequency) * m_InstrumentParameter.HsFrequency);
                    clockBits /= m_InstrumentParameter.HsBitMultiplicator;
                    clockBits = (clockBits + 1) / 2 * 2;
                    if (hsData != null && lpData != null)
                    {
                        AddHsClockData(ref clockBits, lpData, hsData, false);
                    }
                    totalBits += clockBits * m_InstrumentParameter.HsBitMultiplicator;
                }
            }
            else
            {
                if (continousClock)
                {
                    // Continuous clock: here clockBits is already converted to bits. LP11 fills
                    // any gap between that even clock span and the data transition, then the
                    // transition and the sync byte follow.
                    transitionBits = (int)Math.Round((m_MipiTimings.T_Lpx + m_MipiTimings.T_HsPrepare + m_MipiTimings.T_HsZero + 8d / m_MipiTimings.HsFrequency) * m_InstrumentParameter.HsFrequency);
                    clockBits = (int)Math.Ceiling(transitionBits * 1d / m_InstrumentParameter.HsBitMultiplicator);
                    clockBits = (clockBits + 1) / 2 * 2 * m_InstrumentParameter.HsBitMultiplicator;
                    if (transitionBits < clockBits && lpData != null && hsData != null)
                    {
                        AddLpHsState(MipiLpCodingE.Lp11, clockBits - transitionBits, lpData, hsData);
                    }
                    if (hsData != null && lpData != null)
                    {
                        AddLpHsTransition(false, disturbanceEnable, m_MipiTimings.T_HsPrepare, m_MipiTimings.T_HsZero, lpData, hsData);
                        AddHsData(new byte[] { m_HsSyncByte }, lpData, hsData);
                    }
                    totalBits = clockBits;
                }
                else
                {
                    // Non-continuous clock: this first rebuilds the clock lane total, which is
                    // half an LP period at the MIPI LP rate plus the quantized clock prepare and
                    // zero, plus the clock HS span in bits. That total is the return value.
                    transitionBits = (int)Math.Round(0.5 / m_MipiTimings.LpFrequency * m_InstrumentParameter.HsFrequency);
                    int prepareZeroLpBits = (int)Math.Round((m_MipiTimings.T_ClockPrepare + m_MipiTimings.T_ClockZero) * m_InstrumentParameter.LpFrequency);
                    int prepareZeroBits = (int)Math.Round(prepareZeroLpBits / m_InstrumentParameter.LpFrequency * m_InstrumentParameter.HsFrequency);
                    transitionBits += prepareZeroBits;
                    clockBits = (int)Math.Round((m_MipiTimings.T_Lpx + m_MipiTimings.T_ClockPre + m_MipiTimings.T_HsPrepare + m_MipiTimings.T_HsZero + 8d / m_MipiTimings.HsFrequency) * m_InstrumentParameter.HsFrequency);
                    clockBits /= m_InstrumentParameter.HsBitMultiplicator;
                    clockBits = (clockBits + 1) / 2 * 2 * m_InstrumentParameter.HsBitMultiplicator;
                    totalBits = clockBits + transitionBits;
                    // The data lane's own transition is T_Lpx, one byte and the quantized data
                    // prepare and zero, aligned. The LP11 wait before it is the clock total minus
                    // this length, and no wait is added when the difference is zero or negative.
                    transitionBits = (int)Math.Round((m_MipiTimings.T_Lpx + 8d / m_MipiTimings.HsFrequency) * m_InstrumentParameter.HsFrequency);
                    prepareZeroLpBits = (int)Math.Round((m_MipiTimings.T_HsPrepare + m_MipiTimings.T_HsZero) * m_InstrumentParameter.LpFrequency);
                    prepareZeroBits = (int)Math.Round(prepareZeroLpBits / m_InstrumentParameter.LpFrequency * m_InstrumentParameter.HsFrequency);
                    transitionBits += prepareZeroBits;
                    AlignBits(ref transitionBits);
                    int waitBits = totalBits - transitionBits;
                    if (hsData != null && lpData != null && waitBits > 0)
                    {
                        AddLpHsState(MipiLpCodingE.Lp11, waitBits, lpData, hsData);
                    }
                    if (hsData != null && lpData != null)
                    {
                        AddLpHsTransition(false, disturbanceEnable, m_MipiTimings.T_HsPrepare, m_MipiTimings.T_HsZero, lpData, hsData);
                        AddHsData(new byte[] { m_HsSyncByte }, lpData, hsData);
                    }
                }
            }
            return totalBits;
        }

        /// <summary>
        /// Pads or trims all lanes of a block so that its length fits the instrument granularity.
        /// </summary>
        private void AlignBlocks(MipiBlock mipiBlock, bool checkClock, List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
        {
            int missingBits;
            // lpBits is the clock lane's LP bit count. Every lane is measured against it rounded
            // down to a multiple of the granularity.
            int lpBits = lpDataList[0].Length / 4;
            // The granularity is combined with VFMath.kgV from the LP mux, LpMultiplier, and the
            // HS mux times LpMultiplier.
            int granularity = VFMath.kgV(m_InstrumentParameter.GetLpMux(), m_InstrumentParameter.LpMultiplier);
            granularity = VFMath.kgV(granularity, m_InstrumentParameter.GetHsMux() * m_InstrumentParameter.LpMultiplier);
            int maxMissingBits = 0;
            // TotalLength starts as the clock lane's HS cycle count and is replaced only when
            // padding is needed.
            mipiBlock.TotalLength = hsDataList[0].Length / 2 / m_InstrumentParameter.HsBitMultiplicator;
            for (int channel = 0; channel <= m_Channels; channel++)
            {
                // Example: with a granularity of 16 and a clock of 100 LP bits, the target is 96.
                // A lane of 100 gives -4, which is raised to 12, and a lane of 96 gives 0. The
                // largest shortfall across all lanes, clock included, sets the pad.
                missingBits = lpBits / granularity * granularity - lpDataList[channel].Length / 4;
                if (missingBits < 0)
                {
                    missingBits += granularity;
                }
                if (missingBits > maxMissingBits)
                {
                    maxMissingBits = missingBits;
                }
            }
            missingBits = maxMissingBits;
            if (missingBits == 0)
            {
                return;
            }
            // In Pattern mode nothing is padded. The exception reports the needed multiple and the
            // MIPI HS rate in Gbps.
            if (m_MipiTimings.Mode == MipiModeE.Pattern)
            {
                throw new Exception("Pattern length does not fit to the instrument granularity. Please modify the pattern to give a bit length with a multiple of " + granularity + " at " + m_MipiTimings.HsFrequency / Math.Pow(10d, 9d) + " Gbps");
            }
            // insertIndex is one character index shared by all lanes, so every lane is padded at
            // the same spot. clockInLpvm marks that a lane had neither an LP11 nor an LP01 run
            // long enough, and the final pass then adjusts the clock in its LPVM states. With
            // checkClock false, the clock lane is skipped.
            int insertIndex = 0;
            bool clockInLpvm = false;
            int firstChannel = 0;
            if (!checkClock)
            {
                firstChannel = 1;
            }
            // The new TotalLength is the HS bits for the clock's LP length plus the largest
            // shortfall, divided into cycles.
            mipiBlock.TotalLength = CalculateHsLpBits(lpBits + missingBits);
            mipiBlock.TotalLength = mipiBlock.TotalLength / m_InstrumentParameter.HsBitMultiplicator;
            // Each misaligned lane looks for a long enough run starting at insertIndex. If the run
            // starts elsewhere, insertIndex moves there and the loop restarts so every lane is
            // checked again at the new spot. The restart value is set one below the first lane
            // wanted because the loop increment follows.
            for (int channel = firstChannel; channel <= m_Channels; channel++)
            {
                missingBits = lpBits / granularity * granularity - lpDataList[channel].Length / 4;
                if (missingBits != 0)
                {
                    int start;
                    int end;
                    if (missingBits < 0)
                    {
                        missingBits += granularity;
                    }
                    if (missingBits > 0)
                    {
                        FindSuccessivePattern(lpDataList[channel], LP11, insertIndex, out start, out end, missingBits);
                    }
                    else
                    {
                        // When the shortfall is not positive, a run of 4 is searched instead.
                        FindSuccessivePattern(lpDataList[channel], LP11, insertIndex, out start, out end, 4);
                    }
                    if (start == -1)
                    {
                        // When no fallback is allowed, insertIndex -1 ends the search, and the
                        // final pass then only logs each misaligned lane.
                        if (clockInLpvm || !checkClock)
                        {
                            insertIndex = -1;
                            break;
                        }
                        // Only when the clock is checked does LP01 serve as a second choice. A
                        // lane with neither run sets clockInLpvm and is skipped.
                        if (missingBits > 0)
                        {
                            FindSuccessivePattern(lpDataList[channel], LP01, insertIndex, out start, out end, missingBits);
                        }
                        else
                        {
                            FindSuccessivePattern(lpDataList[channel], LP01, insertIndex, out start, out end, 4);
                        }
                        if (start == -1)
                        {
                            clockInLpvm = true;
                            continue;
                        }
                    }
                    if (start != insertIndex)
                    {
                        insertIndex = start;
                        if (clockInLpvm || !checkClock)
                        {
                            channel = 0;
                        }
                        else
                        {
                            // -1 restarts at the clock lane. 0 restarts at the first data lane,
                            // skipping the clock once it is handled through LPVM or is not
                            // checked.
                            channel = -1;
                        }
                    }
                }
            }
            for (int channel = firstChannel; channel <= m_Channels; channel++)
            {
                lpBits = lpDataList[channel].Length / 4;
                // The target LP length is TotalLength × HsBitMultiplicator × LpMultiplier /
                // LpDivider, so a lane can grow (positive) or shrink (negative).
                missingBits = mipiBlock.TotalLength * m_InstrumentParameter.HsBitMultiplicator * m_InstrumentParameter.LpMultiplier / m_InstrumentParameter.LpDivider - lpBits;
                if (missingBits != 0)
                {
                    if (insertIndex != -1)
                    {
                        if (clockInLpvm && channel == 0)
                        {
                            int lpStart;
                            int end;
                            // Clock in LPVM mode: the code finds an LPVM run, then inserts
                            // missingBits copies of LPVM or removes four characters per surplus
                            // bit. It throws if no run exists.
                            FindSuccessivePattern(lpDataList[0], LPVM, insertIndex, out lpStart, out end, Math.Abs(missingBits / 4));
                            if (lpStart >= 0)
                            {
                                if (missingBits < 0)
                                {
                                    lpDataList[0].Remove(lpStart, -missingBits * 4);
                                }
                                else
                                {
                                    lpDataList[0].Insert(lpStart, LPVM, missingBits);
                                }
                            }
                            else
                            {
                                throw new Exception("Could not align clock lp block " + mipiBlock.Name + ".");
                            }
                            // The HS clock lane is then matched by whole copies of a pattern of
                            // HsBitMultiplicator "01" followed by as many "10", searched from the
                            // LP index scaled by HsFrequency/(2·LpFrequency). Example: a
                            // multiplicator of 2 gives an 8-character pattern, so 8 missing HS
                            // bits become 16/8 = 2 copies.
                            int missingHsBits = mipiBlock.TotalLength * m_InstrumentParameter.HsBitMultiplicator - hsDataList[0].Length / 2;
                            if (missingHsBits != 0)
                            {
                                int hsIndex = (int)(insertIndex * m_InstrumentParameter.HsFrequency / (2d * m_InstrumentParameter.LpFrequency));
                                string clockPattern = "";
                                for (int i = 0; i < m_InstrumentParameter.HsBitMultiplicator; i++)
                                {
                                    clockPattern += "01";
                                }
                                for (int i = 0; i < m_InstrumentParameter.HsBitMultiplicator; i++)
                                {
                                    clockPattern += "10";
                                }
                                missingHsBits = missingHsBits * 2 / clockPattern.Length;
                                int hsStart;
                                FindSuccessivePattern(hsDataList[0], clockPattern, hsIndex, out hsStart, out end, Math.Abs(missingHsBits));
                                if (hsStart >= 0)
                                {
                                    if (missingHsBits < 0)
                                    {
                                        hsDataList[0].Remove(hsStart, -missingHsBits * clockPattern.Length);
                                    }
                                    else
                                    {
                                        for (int i = 0; i < missingHsBits; i++)
                                        {
                                            hsDataList[0].Insert(hsStart, clockPattern);
                                        }
                                    }
                                }
                                else
                                {
                                    // If no clock-pattern run exists, runs of "00" repeated
                                    // HsBitMultiplicator times are tried next. If those are also
                                    // missing, the method throws.
                                    missingHsBits = mipiBlock.TotalLength * m_InstrumentParameter.HsBitMultiplicator - hsDataList[0].Length / 2;
                                    string zeroPattern = "";
                                    for (int i = 0; i < m_InstrumentParameter.HsBitMultiplicator; i++)
                                    {
                                        zeroPattern += "00";
                                    }
                                    missingHsBits = missingHsBits * 2 / zeroPattern.Length;
                                    FindSuccessivePattern(hsDataList[0], zeroPattern, hsIndex, out hsStart, out end, Math.Abs(missingHsBits));
                                    if (hsStart >= 0)
                                    {
                                        if (missingHsBits < 0)
                                        {
                                            hsDataList[0].Remove(hsStart, -missingHsBits * zeroPattern.Length);
                                        }
                                        else
                                        {
                                            for (int i = 0; i < missingHsBits; i++)
                                            {
                                                hsDataList[0].Insert(hsStart, zeroPattern);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception("Could not align clock hs block " + mipiBlock.Name + ".");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Data lanes, and the clock when it is not in LPVM mode: LP11 is
                            // inserted or characters are removed at insertIndex.
                            if (missingBits > 0)
                            {
                                lpDataList[channel].Insert(insertIndex, LP11, missingBits);
                            }
                            else
                            {
                                lpDataList[channel].Remove(insertIndex, -missingBits * 4);
                            }
                            // The HS lane is then resized with "00" or by removal at
                            // CalculateHsLpBits(insertIndex/2), so its bit count equals
                            // CalculateHsLpBits of the new LP bit count.
                            int surplusHsBits = CalculateHsLpBits(lpDataList[channel].Length / 4);
                            surplusHsBits = hsDataList[channel].Length / 2 - surplusHsBits;
                            int hsIndex = CalculateHsLpBits(insertIndex / 2);
                            if (surplusHsBits < 0)
                            {
                                hsDataList[channel].Insert(hsIndex, "00", -surplusHsBits);
                            }
                            else
                            {
                                hsDataList[channel].Remove(hsIndex, surplusHsBits * 2);
                            }
                        }
                    }
                    else
                    {
                        // With no common insert point, the lane is left as it is and only a
                        // console message is written.
                        Console.WriteLine("cannot find space for reducing block " + granularity + ": " + lpBits + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Finds a run of a pattern repeated gap times and returns its start and end index, or -1 if not found.
        /// </summary>
        private void FindSuccessivePattern(StringBuilder lpData, string pattern, int searchStart, out int start, out int end, int gap)
        {
            // start and end stay -1 for null or empty inputs and when no run is found.
            start = -1;
            end = -1;
            if (pattern == null || pattern.Length == 0 || lpData == null || lpData.Length == 0)
            {
                return;
            }
            string data = lpData.ToString();
            int patternLength = pattern.Length;
            // gap copies of the pattern are joined. A gap of 0 gives empty text, which IndexOf
            // matches at searchStart.
            string searchPattern = "";
            for (int i = 0; i < gap; i++)
            {
                searchPattern += pattern;
            }
            int index;
            // A non-negative searchStart searches forward. A negative one takes the last
            // occurrence and steps back by one run length when that index is above 0.
            if (searchStart >= 0)
            {
                index = data.IndexOf(searchPattern, searchStart);
            }
            else
            {
                index = data.LastIndexOf(searchPattern);
                if (index > 0)
                {
                    index -= searchPattern.Length;
                }
            }
            if (index == -1)
            {
                return;
            }
            // start is set only after confirming the text at index begins with the run. end is
            // exclusive: start + gap × pattern length.
            if (data.Substring(index).StartsWith(searchPattern))
            {
                start = index;
                end = start + gap * patternLength;
            }
        }

        /// <summary>
        /// Pads or trims the clock lane of a block to the total block length.
        /// </summary>
        private void AlignClockBlocks(MipiBlock mipiBlock, StringBuilder lpClock, StringBuilder hsClock)
        {
            // The targets come from TotalLength: HS bits are TotalLength × multiplicator, and LP
            // bits are that × LpMultiplier / LpDivider. A positive difference means pad and a
            // negative one means trim.
            int missingHsBits = mipiBlock.TotalLength * m_InstrumentParameter.HsBitMultiplicator - hsClock.Length / 2;
            int missingLpBits = mipiBlock.TotalLength * m_InstrumentParameter.HsBitMultiplicator * m_InstrumentParameter.LpMultiplier / m_InstrumentParameter.LpDivider - lpClock.Length / 4;
            int index = 0;
            int end;
            if (missingLpBits != 0)
            {
                // The LP clock is adjusted at the first LP11 run from the start, or else at an
                // LPVM run, and the method throws if neither exists.
                FindSuccessivePattern(lpClock, LP11, 0, out index, out end, Math.Abs(missingLpBits));
                if (index >= 0)
                {
                    if (missingLpBits < 0)
                    {
                        lpClock.Remove(index, -missingLpBits * 4);
                    }
                    else
                    {
                        for (int i = 0; i < missingLpBits; i++)
                        {
                            lpClock.Insert(index, LP11);
                        }
                    }
                }
                else
                {
                    FindSuccessivePattern(lpClock, LPVM, 0, out index, out end, Math.Abs(missingLpBits));
                    if (index >= 0)
                    {
                        if (missingLpBits < 0)
                        {
                            lpClock.Remove(index, -missingLpBits * 4);
                        }
                        else
                        {
                            for (int i = 0; i < missingLpBits; i++)
                            {
                                lpClock.Insert(index, LPVM);
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Could not align clock lp block " + mipiBlock.Name + ".");
                    }
                }
            }
            if (missingHsBits != 0)
            {
                // The LP character index is scaled by HsFrequency/(2·LpFrequency) to get the HS
                // search start. When the LP side needed no change, index stays 0.
                index = (int)(index * m_InstrumentParameter.HsFrequency / (2d * m_InstrumentParameter.LpFrequency));
                int hsIndex = index;
                // Runs of "00" are tried first. The whole-cycle clock pattern is tried from the
                // same start only when no "00" run is long enough.
                FindSuccessivePattern(hsClock, "00", index, out index, out end, Math.Abs(missingHsBits));
                if (index >= 0)
                {
                    if (missingHsBits < 0)
                    {
                        hsClock.Remove(index, -missingHsBits * 2);
                    }
                    else
                    {
                        for (int i = 0; i < missingHsBits; i++)
                        {
                            hsClock.Insert(index, "00");
                        }
                    }
                }
                else
                {
                    string clockPattern = "";
                    for (int i = 0; i < m_InstrumentParameter.HsBitMultiplicator; i++)
                    {
                        clockPattern += "01";
                    }
                    for (int i = 0; i < m_InstrumentParameter.HsBitMultiplicator; i++)
                    {
                        clockPattern += "10";
                    }
                    // The shortfall is turned into pattern copies with integer division, so a
                    // shortfall smaller than one pattern's bits becomes zero copies.
                    missingHsBits = missingHsBits * 2 / clockPattern.Length;
                    FindSuccessivePattern(hsClock, clockPattern, hsIndex, out index, out end, Math.Abs(missingHsBits));
                    if (index >= 0)
                    {
                        if (missingHsBits < 0)
                        {
                            hsClock.Remove(index, -missingHsBits * clockPattern.Length);
                        }
                        else
                        {
                            for (int i = 0; i < missingHsBits; i++)
                            {
                                hsClock.Insert(index, clockPattern);
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Could not align clock hs block " + mipiBlock.Name + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Generates a blanking packet with the given number of zero payload bytes.
        /// </summary>
        private byte[] GenerateBlankingPacket(int numberOfBlankingBytes)
        {
            // Builds a payload of numberOfBlankingBytes zero bytes and passes it with 25 to
            // GenerateBlock of a PatternParser made with 1. A count of 0 gives an empty payload,
            // and a negative count throws when the array is created.
            byte[] payload = new byte[numberOfBlankingBytes];
            for (int i = 0; i < numberOfBlankingBytes; i++)
            {
                payload[i] = 0;
            }
            PatternParser parser = new PatternParser(1);
            return parser.GenerateBlock(25, payload);
        }
        #endregion
    }
}
