using System;
using System.Collections.Generic;
using System.Text;

namespace TelbeRen.ValiFrame.Instruments
{
    // *******************************
    // MIPI Pattern Generator for AFE
    // *******************************

    public partial class MipiPatternGenerator
    {
        public double AddLp01(double hsLpTimingDifference, int lpBitCount, StringBuilder lpData, StringBuilder hsData)
        {
            int hsbitCount = CalculateHsLpBits(lpBitCount);
            double resultDiff = CalculateTimingDifference(lpBitCount, hsbitCount);
            // Shortens the HS run by the rounding error of the LP/HS conversion plus the
            // carried-in offset, so both streams end at about the same time; the returned
            // difference feeds the next call.
            hsbitCount -= (int)Math.Round((resultDiff + hsLpTimingDifference) * m_InstrumentParameter.HsFrequency);
            for (int i = 0; i < hsbitCount; i++)
                hsData.Append("00");
            for (int i = 0; i < lpBitCount; i++)
                lpData.Append(LP01);
            // Returns the remaining LP-minus-HS time after the correction, to be passed on to the
            // next call.
            return CalculateTimingDifference(lpBitCount, hsbitCount);
        }

        public double AddLp10(double hsLpTimingDifference, int lpBitCount, StringBuilder lpData, StringBuilder hsData)
        {
            int hsbitCount = CalculateHsLpBits(lpBitCount);
            double resultDiff = CalculateTimingDifference(lpBitCount, hsbitCount);
            hsbitCount -= (int)Math.Round((resultDiff + hsLpTimingDifference) * m_InstrumentParameter.HsFrequency);
            for (int i = 0; i < hsbitCount; i++)
                hsData.Append("00");
            for (int i = 0; i < lpBitCount; i++)
                lpData.Append(LP10);
            return CalculateTimingDifference(lpBitCount, hsbitCount);
        }

        public double AddLp00(double hsLpTimingDifference, int lpBitCount, StringBuilder lpData, StringBuilder hsData)
        {
            int hsbitCount = CalculateHsLpBits(lpBitCount);
            double resultDiff = CalculateTimingDifference(lpBitCount, hsbitCount);
            // Unlike AddLp01/AddLp10 this adds the rounding error and subtracts the carried
            // offset, so the correction here has the opposite sign.
            hsbitCount += (int)Math.Round((resultDiff - hsLpTimingDifference) * m_InstrumentParameter.HsFrequency);
            for (int i = 0; i < hsbitCount; i++)
                hsData.Append("00");
            for (int i = 0; i < lpBitCount; i++)
                lpData.Append(LP00);
            return CalculateTimingDifference(lpBitCount, hsbitCount);
        }

        /// <summary>
        /// Lane 0 is the clock and only gets LP00 for the length of the command; every other lane
        /// gets the escape entry LP11, LP10, LP00, LP01, LP00 and then the command bits.
        /// </summary>
        public void AddLpCommand(string command, List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
        {
            // Additional unaligned pulses for AfeTool compatibility: start LSC with clock
            for (int i = 0; i < 5; i++)
            {
                // Start LSC with clock
                AddLp00(0, m_InstrumentParameter.LpBitMultiplicator, lpDataList[0], hsDataList[0]);
            }
            // Stop LSC
            AddLp00(0, m_InstrumentParameter.LpBitMultiplicator * command.Length * 2, lpDataList[0], hsDataList[0]);

            // Index 0 is the clock lane, so the escape sequence starts at lane 1.
            for (int i = 1; i < lpDataList.Count; i++)
            {
                // Escape Sequence
                AddLp11(0, m_InstrumentParameter.LpBitMultiplicator, lpDataList[i], hsDataList[i]);
                AddLp10(0, m_InstrumentParameter.LpBitMultiplicator, lpDataList[i], hsDataList[i]);
                AddLp00(0, m_InstrumentParameter.LpBitMultiplicator, lpDataList[i], hsDataList[i]);
                AddLp01(0, m_InstrumentParameter.LpBitMultiplicator, lpDataList[i], hsDataList[i]);
                AddLp00(0, m_InstrumentParameter.LpBitMultiplicator, lpDataList[i], hsDataList[i]);

                // data
                AddLpCommand(command, lpDataList[i], hsDataList[i]);
            }
        }

        public double AddLpCommand(string command, StringBuilder lpData, StringBuilder hsData)
        {

            // Each command bit takes two LP bit slots, each scaled by LpBitMultiplicator. Example:
            // 8 command bits with multiplicator 1 give 16 LP bits.
            int lpBitCount = command.Length * 2 * m_InstrumentParameter.LpBitMultiplicator; // e.g. 16
            int hsbitCount = CalculateHsLpBits(lpBitCount);

            // Migration to MIPI specification 1.2, pulse length is no 1/1 anymore
            int onePulseWidth;
            if (m_LpBalancing == true)
                onePulseWidth = m_InstrumentParameter.LpBitMultiplicator; // e.g. 8
            else
                onePulseWidth = LpPulseBitWidth;
            // Each command bit lasts 2*LpBitMultiplicator LP bits: onePulseWidth of LP01 or LP10,
            // then LP00 for the rest. Example: multiplicator 8 with balancing gives 8 pulse and 8
            // LP00 bits.
            int addOn = m_InstrumentParameter.LpBitMultiplicator * 2 - onePulseWidth;   // zero transition with one bit only

            for (int i = 0; i < command.Length; i++)
            {
                for (int j = 0; j < onePulseWidth; j++)
                {
                    // '0' is sent as LP01 and any other character as LP10.
                    if (command[i] == '0')
                        lpData.Append(LP01);
                    else
                        lpData.Append(LP10);
                }
                for (int j = 0; j < addOn; j++)
                {
                    lpData.Append(LP00);
                }
            }
            // HS is padded with idle "00" of the matching length so both buffers keep the same
            // duration.
            for (int i = 0; i < hsbitCount; i++)
                hsData.Append("00");

            // retrurn: Timing difference
            return CalculateTimingDifference(lpBitCount, hsbitCount);
        }

        /// <summary>
        /// Lane 0 (clock) and lanes 1..m_Channels (data) are all filled, so the lists need
        /// m_Channels+1 entries. Lanes that are not selected get LP11 of the same HS length so
        /// every lane stays aligned.
        /// </summary>
        public void AddLpData(byte[] lpBytes, MipiChannelE channel, bool continousClock, List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
        {

            // Slave Shipping Server STSP burst length definition: each level 1: 24 bit, level o: 16 bit
            // In addition, an optional manual framing 8 bit into five level 0, four level 1
            // lpBytes.Length * 8 * 2: LP bit * Multiplication
            // 8 * 2: Additional bits STSP length
            // 6 * m_InstrumentParameter.LpBitMultiplicator: no information, but strip off no longer needed bits
            Int32 hsbitCount;
            if (m_ManualLpFraming == true)
            {
                // With manual framing only the payload bits count: 8 bits per byte, 2 slots per
                // bit.
                hsbitCount = CalculateHsLpBits(lpBytes.Length * 8 * 2 * m_InstrumentParameter.LpBitMultiplicator);
            }
            else
            {
                // Without manual framing one extra byte and 6 more slots allow for the escape
                // entry, the entry command and the stop bits that AddLpData adds around the
                // payload.
                hsbitCount = CalculateHsLpBits(((lpBytes.Length + 1) * 8 * 2 + 6) * m_InstrumentParameter.LpBitMultiplicator);
            }
            // Records the clock-lane position before writing so spikes can be confined to the LP
            // burst that follows.
            int startPoint = lpDataList[0].Length;

            if (continousClock == true)
            {
                // In continuous-clock mode the clock keeps toggling in HS during the LP burst;
                // AddHsClockData may round the length, which is passed by reference.
                Int32 length = hsbitCount / m_InstrumentParameter.HsBitMultiplicator;
                AddHsClockData(ref length, lpDataList[0], hsDataList[0]);
            }
            else
            {
                if (channel == MipiChannelE.Clock || channel == MipiChannelE.All)
                    AddLpData(lpBytes, lpDataList[0], hsDataList[0]);
                else
                    AddLpHsState(MipiLpCodingE.Lp11, hsbitCount, lpDataList[0], hsDataList[0]);
            }
            for (int i = 0; i < m_Channels; i++)
            {
                // Data0 also selects every lane that BusLayout reports as the first channel of a
                // bus, so each bus gets the burst on its first lane.
                if (channel == (MipiChannelE)(i + 1) || channel == MipiChannelE.All || (channel == MipiChannelE.Data0 && BusLayout.IsFirstChannelOfBus(i) == true))
                    AddLpData(lpBytes, lpDataList[i + 1], hsDataList[i + 1]);
                else
                    AddLpHsState(MipiLpCodingE.Lp11, hsbitCount, lpDataList[i + 1], hsDataList[i + 1]);
            }

            int endPoint = lpDataList[0].Length;
            // Spikes are only added when a count is set and the width is positive.
            if (m_SpikeCount != 0 && m_SpikeWidth > 0)
            {
                AddSpikes(startPoint, endPoint, lpDataList);
            }

        }

        public void AddLpData(byte[] lpBytes, StringBuilder lpData, StringBuilder hsData)
        {
            // Without manual framing the bytes are wrapped in an escape entry, the command
            // "11100001" and the stop states LP10, LP11; with manual framing the caller supplies
            // the framing bytes.
            if (m_ManualLpFraming == false)
            {
                AddLp10(0, m_InstrumentParameter.LpBitMultiplicator, lpData, hsData);
                AddLp00(0, m_InstrumentParameter.LpBitMultiplicator, lpData, hsData);
                AddLp01(0, m_InstrumentParameter.LpBitMultiplicator, lpData, hsData);
                AddLp00(0, m_InstrumentParameter.LpBitMultiplicator, lpData, hsData);
                AddLpCommand("11100001", lpData, hsData);
            }

            // Slave Shipping Server STSP burst length definition: each level 1: 24 bit, level o: 16 bit
            int lpBitCount = lpBytes.Length * 16 * m_InstrumentParameter.LpBitMultiplicator;
            int hsbitCount = CalculateHsLpBits(lpBitCount);

            // Migration to MIPI specification 1.2, pulse length is no 1/1 anymore
            int onePulseWidth;
            if (m_LpBalancing == true)
                onePulseWidth = m_InstrumentParameter.LpBitMultiplicator; // e.g. 8
            else
                onePulseWidth = LpPulseBitWidth;
            int addOn = m_InstrumentParameter.LpBitMultiplicator * 2 - onePulseWidth;   // zero transition with one bit only

            // Convert bytes to pattern
            for (int i = 0; i < lpBytes.Length; i++)
            {
                string x;
                // Byte2Binary is used as is when m_LsbFirst is set and reversed otherwise, so the
                // flag sets the bit order on the wire.
                if (m_LsbFirst == true)
                    x = Byte2Binary(lpBytes[i]);
                else
                    x = RevertString(Byte2Binary(lpBytes[i]));
                for (int k = 0; k < 8; k++)
                {
                    for (int j = 0; j < onePulseWidth; j++)
                    {
                        if (x[k] == '0')
                            lpData.Append(LP01);
                        else
                            lpData.Append(LP10);
                    }
                    for (int j = 0; j < addOn; j++)
                    {
                        lpData.Append(LP00);
                    }
                }
            }
            for (int i = 0; i < hsbitCount; i++)
                hsData.Append("00");

            // The stop sequence is written after the HS padding, so it is appended to both streams
            // in step.
            if (m_ManualLpFraming == false)
            {
                // Stop Control Mode / LPDT
                AddLp10(0, m_InstrumentParameter.LpBitMultiplicator, lpData, hsData);
                AddLp11(0, m_InstrumentParameter.LpBitMultiplicator, lpData, hsData);
            }
        }

        public double AddHsData(byte[] hsBytes, List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
        {

            // Bytes are split across data lanes; the clock runs for as many HS bits as the first
            // lane, 8 per byte.
            byte[][] hsDataPerChannel = DivideBytesToChannels(m_Channels, hsBytes);

            Int32 hsClockBitCount = hsDataPerChannel[0].Length * 8;

            int startPoint = hsDataList[0].Length;
            double resultTimingDifference = AddHsClockData(ref hsClockBitCount, lpDataList[0], hsDataList[0]);
            // Position is in HS buffer characters: each HS bit is two characters and is repeated
            // HsBitMultiplicator times, so m_ClockMissPosition counts HS bits from the start of
            // this burst.
            AddTMiss(true, startPoint + m_ClockMissPosition * 2 * m_InstrumentParameter.HsBitMultiplicator, lpDataList[0], hsDataList[0]);
            // Data lanes use indices 1..m_Channels, matching hsDataPerChannel[i-1].
            for (int i = 1; i <= m_Channels; i++)
            {
                AddHsData(hsDataPerChannel[i - 1], lpDataList[i], hsDataList[i]);
            }

            return resultTimingDifference;
        }

        private void AddTMiss(int startPoint, List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
        {
            // Converts a character position into HS states (two characters each), then to LP bits,
            // and to LP characters (four per bit).
            Int32 hsLpTransitionCount = startPoint / 2;
            int lpStartPoint = CalculateLpHsBits(ref hsLpTransitionCount) * 4;

            // Calculate T_DMiss in HS states
            int tmissHsCount = (int)Math.Round(m_MipiTimings.T_ClkMiss * m_InstrumentParameter.HsFrequency);
            // Clock/data skew is turned into HS characters and shifts only where the clock is cut;
            // data lanes use the unshifted position.
            int skewHsBits = (int)Math.Round(-m_InstrumentParameter.ClockDataSkew * m_InstrumentParameter.HsFrequency) * 2;
            int skewLpBits = CalculateLpHsBits(ref skewHsBits);
            // Aligns the miss length to the grid shared by LP and HS before the LP count is taken,
            // so both buffers grow by the same time.
            AlignBits(ref tmissHsCount);
            int tmissLpCount = CalculateLpHsBits(ref tmissHsCount);

            m_RealMipiTimings.T_ClkMiss = tmissHsCount / m_InstrumentParameter.HsFrequency;

            // The LP bit or HS state at the cut is repeated, so the lane holds its current level
            // for T_ClkMiss.
            string reusedString = lpDataList[0].ToString().Substring(lpStartPoint + skewLpBits, 4);
            lpDataList[0].Insert(lpStartPoint + skewLpBits, reusedString, tmissLpCount);
            reusedString = hsDataList[0].ToString().Substring(startPoint + skewHsBits, 2);
            hsDataList[0].Insert(startPoint + skewHsBits, reusedString, tmissHsCount);
            // HS miss pulse at Clock, copy also to all data lanes
            for (int i = 1; i < lpDataList.Count; i++)
            {
                reusedString = lpDataList[i].ToString().Substring(lpStartPoint, 4);
                lpDataList[i].Insert(lpStartPoint, reusedString, tmissLpCount);
                reusedString = hsDataList[i].ToString().Substring(startPoint, 2);
                hsDataList[i].Insert(startPoint, reusedString, tmissHsCount);
            }
        }

        private void AddTMiss(bool isClock, int startPoint, StringBuilder lpData, StringBuilder hsData)
        {
            int hsLpTransitionCount = startPoint / 2;
            // startPoint is in HS characters; the LP index is in LP bits, times four for
            // characters.
            int lpStartPoint = CalculateLpHsBits(ref hsLpTransitionCount) * 4;

            // Calculate T_DMiss in HS states
            int tmissHsCount = (int)Math.Round(m_MipiTimings.T_ClkMiss * m_InstrumentParameter.HsFrequency);
            AlignBits(ref tmissHsCount);
            int tmissLpCount = CalculateLpHsBits(ref tmissHsCount);

            m_RealMipiTimings.T_ClkMiss = tmissHsCount / m_InstrumentParameter.HsFrequency;

            // With no miss time left after alignment nothing is inserted, but the achieved
            // T_ClkMiss is still recorded as zero.
            if (tmissHsCount <= 0)
                return;

            // Keeps the 4-character read inside the buffer when the cut falls at or past its end.
            if (lpStartPoint + 4 >= lpData.Length)
                lpStartPoint = lpData.Length - 5; // Workaround
            string reusedString = lpData.ToString().Substring(lpStartPoint, 4); // " T_DMiss reservation
            lpData.Insert(lpStartPoint, reusedString, tmissLpCount);
            // Same clamp for the 2-character read from the HS buffer.
            if (startPoint + 2 >= hsData.Length)
                startPoint = hsData.Length - 3; // Workaround
            reusedString = hsData.ToString().Substring(startPoint, 2); // " T_DMiss reservation
            hsData.Insert(startPoint, reusedString, tmissHsCount);
        }

        public double AddHsData(byte[] hsBytes, StringBuilder lpData, StringBuilder hsData)
        {

            int startPoint = hsData.Length;

            foreach (byte hsByte in hsBytes)
            {
                string binaryString;
                if (m_LsbFirst == true)
                    binaryString = Byte2Binary(hsByte);
                else
                    binaryString = RevertString(Byte2Binary(hsByte));

                foreach (char c in binaryString)
                {
                    for (int i = 0; i < m_InstrumentParameter.HsBitMultiplicator; i++)
                    {
                        // A '0' bit is written as "10" and a '1' as "01", each repeated
                        // HsBitMultiplicator times.
                        if (c == '0')
                            hsData.Append("10");
                        else
                            hsData.Append("01");
                    }
                }
            }

            Int32 hsLpTransitionCount = hsData.Length / 2;
            Int32 lpStartPoint = CalculateLpHsBits(ref hsLpTransitionCount);

            // LP is padded with LPVM from where it stands up to the LP time matching the new HS
            // length; lpData.Length/4 is the current LP bit count.
            for (int i = lpData.Length / 4; i < lpStartPoint; i++)
            {
                lpData.Append(LPVM);
            }

            // Add clock miss in case of not-continous HS transmission (except for clock channel pattern)
            if (hsBytes.Length > 1 && m_MipiTimings.T_ClkMiss > 0)
            {
                AddTMiss(false, startPoint + m_ClockMissPosition * 2 * m_InstrumentParameter.HsBitMultiplicator, lpData, hsData);
            }

            // Always returns 0; callers get no timing difference from this overload.
            return 0;
        }

        private double AddHsDataRepeated(byte[] hsBytes, int start, int totalPatternLength, StringBuilder lpData, StringBuilder hsData)
        {

            // totalPatternLength counts HS states (two characters each); the remainder is turned
            // to LP bits before HS is written.
            Int32 hsLpTransitionCount = totalPatternLength - hsData.Length / 2;
            Int32 lpStartPoint = CalculateLpHsBits(ref hsLpTransitionCount);

            string binaryString;
            // Add HS DATA in pairs
            int hsByteIndex = hsData.Length / 2;    // We started here

            // First byte (note only bits from FirstbitPosition are relevant)
            int curretByteIndex = start / 8;    // Current byte index in hsByte Array
            if (m_LsbFirst == true)
                binaryString = Byte2Binary(hsBytes[curretByteIndex]);
            else
                binaryString = RevertString(Byte2Binary(hsBytes[curretByteIndex]));

            do
            {
                // Starts at bit "start" once; the do-while then wraps and repeats the whole
                // pattern from bit 0 until the pattern length is reached.
                for (int bitPosition = start; bitPosition < hsBytes.Length * 8; bitPosition++)
                {
                    var newByteIndex = bitPosition / 8;
                    var bit = bitPosition % 8;
                    if (newByteIndex != curretByteIndex)
                    {
                        // Convert new byte from hsByte if index changes
                        if (m_LsbFirst == true)
                            binaryString = Byte2Binary(hsBytes[newByteIndex]);
                        else
                            binaryString = RevertString(Byte2Binary(hsBytes[newByteIndex]));
                        curretByteIndex = newByteIndex;
                    }

                    for (int i = 0; i < m_InstrumentParameter.HsBitMultiplicator; i++)
                    {
                        if (binaryString[bit] == '0')
                            hsData.Append("10");
                        else
                            hsData.Append("01");
                    }

                    // Each source bit adds HsBitMultiplicator HS states, so hsByteIndex counts HS
                    // states, not bytes.
                    hsByteIndex += m_InstrumentParameter.HsBitMultiplicator;
                    if (hsByteIndex >= totalPatternLength)
                        break;
                }
                start = 0;
            } while (hsByteIndex < totalPatternLength);

            for (int i = 0; i < lpStartPoint; i++)
            {
                lpData.Append(LPVM);
            }

            // Return: Timing difference
            return CalculateTimingDifference(lpStartPoint, hsByteIndex);
        }

        private void AddSkewCal(int skewCalHsStates, List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
        {
            // Skew Calibration Sequence
            int hsDataLength = skewCalHsStates;
            AddHsClockData(ref hsDataLength, lpDataList[0], hsDataList[0]);
            for (int i = 1; i < lpDataList.Count; i++)
            {
                // Data lanes pass true, which makes them start on a falling edge, while the clock
                // starts rising unless its buffer ends high.
                AddHsClockData(ref hsDataLength, lpDataList[i], hsDataList[i], true);
            }
        }

        private double AddClockData(int lpBitCount, bool risingEdgeFirst, StringBuilder lpData, StringBuilder hsData)
        {
            // LP bits become HS states and are divided by the multiplicator; any remainder is
            // dropped, so the HS side can be shorter than the LP side.
            Int32 hsbitCount = CalculateHsLpBits(lpBitCount) / m_InstrumentParameter.HsBitMultiplicator;

            if (risingEdgeFirst == true)
            {
                // Append " HM HM ..."
                for (int i = 1; i < hsbitCount + 1; i++)
                {
                    for (int m = 0; m < m_InstrumentParameter.HsBitMultiplicator; m++)
                    {
                        if ((i % 2) == 0)
                            hsData.Append("10");
                        else
                            hsData.Append("01");
                    }
                }
            }
            else
            {
                // Append " MH MH ..."
                for (int i = 0; i < hsbitCount; i++)
                {
                    for (int m = 0; m < m_InstrumentParameter.HsBitMultiplicator; m++)
                    {
                        if ((i % 2) == 0)
                            hsData.Append("10");
                        else
                            hsData.Append("01");
                    }
                }
            }
            for (int i = 0; i < lpBitCount; i++)
            {
                lpData.Append(LPVM);
            }
            return CalculateTimingDifference(lpBitCount, hsbitCount);
        }

        //  The base counter for HS clock is HS bits, so calculate first the matching LP bits (incl. alignment), then process....
        private double AddHsClockData(ref int hsBitCount, StringBuilder lpData, StringBuilder hsData, bool isDeskewPattern = false)
        {
            // The count is used as a loop bound and changed by reference; a negative value is
            // rejected.
            if (hsBitCount < 0)
                throw new Exception("Could add clock data, counter<0");

            int hsBitCountNoMultiplicator = hsBitCount * m_InstrumentParameter.HsBitMultiplicator;

            // The LP bit count is computed on raw HS states; the call may change the HS count to
            // fit the LP grid, and the result is divided back.
            int lpBitCount = CalculateLpHsBits(ref hsBitCountNoMultiplicator);

            hsBitCount = hsBitCountNoMultiplicator / m_InstrumentParameter.HsBitMultiplicator;

            bool firstIsRisingEdge = true; // Clock: good initial case
            // Continuing after a high level, or producing deskew, starts low so the clock does not
            // repeat a level at the join.
            if ((hsData.Length > 0 && hsData[hsData.Length - 1] == '1') || isDeskewPattern == true)
            {
                firstIsRisingEdge = false;
            }

            if (firstIsRisingEdge == true)
            {
                // Append " HM HM ..."
                for (int i = 1; i < hsBitCount + 1; i++)
                {
                    for (int m = 0; m < m_InstrumentParameter.HsBitMultiplicator; m++)
                    {
                        if ((i % 2) == 0)
                            hsData.Append("10");
                        else
                            hsData.Append("01");
                    }
                }
            }
            else
            {
                // Append " MH MH ..."
                for (int i = 0; i < hsBitCount; i++)
                {
                    for (int m = 0; m < m_InstrumentParameter.HsBitMultiplicator; m++)
                    {
                        if ((i % 2) == 0)
                            hsData.Append("10");
                        else
                            hsData.Append("01");
                    }
                }
            }

            for (int i = 0; i < lpBitCount; i++)
            {
                lpData.Append(LPVM);
            }

            return CalculateTimingDifference(lpBitCount, hsBitCount);
        }

        private double AddClockDataRepeated(double timeDiff, int totalPatternLength, StringBuilder lpData, StringBuilder hsData)
        {
            // Calculate HS generated Insertion Delay
            Int32 hsLpTransitionCount = totalPatternLength - hsData.Length / 2;
            Int32 lpStartPoint = CalculateLpHsBits(ref hsLpTransitionCount);

            // Includes the time difference accumulated so far, so the extra LP bits below bring
            // the total back into line.
            double hsLpDiff = CalculateTimingDifference(lpData.Length / 4 + lpStartPoint, hsData.Length / 2 + hsLpTransitionCount);

            int addLpBits = (int)Math.Round(-hsLpDiff * m_InstrumentParameter.LpFrequency);
            lpStartPoint = lpStartPoint + addLpBits;
            for (int i = 0; i < hsLpTransitionCount; i++)
            {
                // Toggles every HsBitMultiplicator HS states, giving one clock half period per HS
                // bit.
                if (((i / m_InstrumentParameter.HsBitMultiplicator) % 2) == 0)
                    hsData.Append("01");
                else
                    hsData.Append("10");
            }

            for (int i = 0; i < lpStartPoint; i++)
            {
                lpData.Append(LPVM);
            }

            return CalculateTimingDifference(lpStartPoint, hsLpTransitionCount);
        }

        /// <summary>
        /// Generate LP to HS transition
        /// </summary>
        /// <param name="isClock">Generated pattern at clock line (affects electrical switch delay T_Delay_LH)</param>
        /// <param name="enableDisturbtion">Enable HS disturbance during (feature of AFEs)</param>
        /// <param name="prepareTime">Prepare time</param>
        /// <param name="zeroTime">zero transition time</param>
        /// <param name="lpData">LP data buffer</param>
        /// <param name="hsData">HS data buffer</param>		
        public double AddLpHsTransition(bool isClock, bool enableDisturbtion, double prepareTime, double zeroTime, StringBuilder lpData, StringBuilder hsData)
        {
            // We have 4 bits per LP bit, 2 bits per HS bit, LP bitWidth = 4 fakt 2
            Int32 hsBlankingBits = (int)Math.Round((prepareTime + zeroTime) * m_InstrumentParameter.HsFrequency);
            Int32 hsZeroBits = (int)Math.Round(zeroTime * m_InstrumentParameter.HsFrequency);

            Int32 lpBlankingBits = (int)Math.Round((prepareTime + zeroTime) * m_InstrumentParameter.LpFrequency);
            Int32 lpZeroBits = (int)Math.Round(zeroTime * m_InstrumentParameter.LpFrequency);

            // HS counts are taken again from the rounded LP counts, so both buffers match at the
            // LP resolution and the recorded timings are what is played.
            hsBlankingBits = (int)Math.Round(lpBlankingBits / m_InstrumentParameter.LpFrequency * m_InstrumentParameter.HsFrequency);
            hsZeroBits = (int)Math.Round(lpZeroBits / m_InstrumentParameter.LpFrequency * m_InstrumentParameter.HsFrequency);

            if (isClock == true)
            {
                // Clock transition - use clock cycle values
                m_RealMipiTimings.T_ClockPrepare = (lpBlankingBits - lpZeroBits) / m_InstrumentParameter.LpFrequency;
                m_RealMipiTimings.T_ClockZero = hsZeroBits / m_InstrumentParameter.HsFrequency;
            }
            else
            {
                // Data transition - use data line values
                m_RealMipiTimings.T_HsPrepare = (lpBlankingBits - lpZeroBits) / m_InstrumentParameter.LpFrequency;
                m_RealMipiTimings.T_HsZero = hsZeroBits / m_InstrumentParameter.HsFrequency;
            }
            AddLpHsTransition(isClock, enableDisturbtion, hsBlankingBits, hsZeroBits, lpData, hsData);

            // return: Timing difference
            return CalculateTimingDifference(lpData.Length / 4, hsData.Length / 2);
        }

        /// <summary>
        /// Generate LP to HS transition
        /// </summary>
        /// <param name="isClock">Generated pattern at clock line (affects electrical switch delay T_Delay_LH)</param>
        /// <param name="enableDisturbtion">Enable HS disturbance during (feature of AFEs)</param>
        /// <param name="hsBlankingBits">bits from start of LP state to enable drivers</param>
        /// <param name="hsZeroBits">bits with driver enabled and zero HS sate</param>
        /// <param name="lpData">LP data buffer</param>
        /// <param name="hsData">HS data buffer</param>
        public double AddLpHsTransition(bool isClock, bool enableDisturbtion, int hsBlankingBits, int hsZeroBits, StringBuilder lpData, StringBuilder hsData)
        {
            // We have 4 bits per LP bit, 2 bits per HS bit, LP bitWidth = 4 fakt 2

            int startPoint = lpData.Length;
            Int32 lpMultiplicator = m_InstrumentParameter.LpBitMultiplicator;

            // LP->HS-Transition
            // Escape-mode command "remote trigger" ("0000100(1)") is not used, instead we generate
            // a conventional entry code (if applicable).
            AddLp01(0, lpMultiplicator, lpData, hsData);    // Go to one state

            // These calls may change both HS counts by reference to fit the LP grid before they
            // are used below.
            int LP_11_StartIndex = CalculateLpHsBits(ref hsBlankingBits);    // Start of lp-hs-transition (T_Prepare + T_Zero)
            int LP_11_SkewIndex = CalculateLpHsBits(ref hsZeroBits);

            // During T_Prepare HS stays idle ("00"); HS zero starts after that.
            for (int i = 0; i < hsBlankingBits - hsZeroBits; i++)
                // Push back by (T_Prepare + T_Zero) - T_Zero = T_Prepare ()
                hsData.Append("00");



            int switchDelay;
            if (m_AwgMode == false)
            {
                if (isClock == true)
                    switchDelay = (int)Math.Round(m_ClockSwitchDelayLpHs * m_InstrumentParameter.LpFrequency);
                else
                    switchDelay = (int)Math.Round(m_DataSwitchDelayLpHs * m_InstrumentParameter.LpFrequency);
            }
            else // In AWG Mode switch delaycompensation is not required
                switchDelay = 0;

            // blankLength is T_Prepare in LP bits; the last switchDelay bits become LPVM so the
            // switch to HS happens early enough.
            int blankLength = LP_11_StartIndex - LP_11_SkewIndex;
            // When T_Prepare is shorter than the switch delay, the earlier LP bits are forced as
            // well to make up the difference.
            if (blankLength < switchDelay && m_SwitchAvailable == true)
            {
                // Force to zero
                ForceLpData(lpData, blankLength - switchDelay, LPVM[3]);
            }

            for (int i = 0; i < blankLength; i++)
            {
                if (m_SwitchAvailable == true && i > blankLength - switchDelay)
                    lpData.Append(LPVM);
                else
                    lpData.Append(LP00);
            }

            // Spike-Escape (AFE)
            if (m_SpikeEscape == true)
            {
                AddSpikes(startPoint, lpData.Length, new List<StringBuilder> { lpData });
            }

            // HS Disturbance	During the state transition (LP-HSS, T_D_Disable to T_Zero_Disable)
            // Disabling drivers for some bits (default 8 HS bits) creates character pattern (100 MHz, 400 MBit/s)
            //	With HS mask enable the HS disturbance pattern starts T_D_Zero after HSS state
            if (enableDisturbtion == true)
            {
                // 5f Krone: 001100001 => initial state         (1,0,0)
                //			 001100001 => skew: 80 ps (0,0,1)
                // Disturbance starts with offset HsBitMultiplicator
                for (int i = 0; i < m_InitDisturbance.Length; i++)
                {
                    for (int j = 0; j < m_InstrumentParameter.HsBitMultiplicator; j++)
                    {
                        // Disturbance bits are taken from T_Zero, so the total T_Zero length is
                        // unchanged and stops when it runs out.
                        if (hsZeroBits > 0)
                        {
                            if (m_InitDisturbance[i] == '0')
                            {
                                hsData.Append("10");
                                hsZeroBits--;
                            }
                            else if (m_InitDisturbance[i] == '1')
                            {
                                hsData.Append("01");
                                hsZeroBits--;
                            }
                        }
                        else
                            break;
                    }
                }
            }
            // Continue with normal HS low (0)
            for (int i = 0; i < hsZeroBits; i++)
                hsData.Append("10");

            // Fill the zero part of the LP data with HS state
            for (int i = 0; i < LP_11_SkewIndex; i++)
            {
                lpData.Append(LPVM);
            }

            // return: Timing difference
            return CalculateTimingDifference(lpData.Length / 4, hsData.Length / 2);
        }

        /// <summary>
        /// Generate HS to LP transition
        /// </summary>
        /// <param name="isClock">Generated pattern at clock line (affects electrical switch delay T_Delay_LH)</param>
        /// <param name="disturbanceEnable">Enable HS disturbance during (feature of AFEs)</param>
        /// <param name="timeDiff">time between LP and HS state if generated with deviation - use always zero in this case</param>
        /// <param name="trailTime">Trail time</param>
        /// <param name="lpData">LP data buffer</param>
        /// <param name="hsData">HS data buffer</param>
        public double AddHsLpTransition(bool isClock, bool disturbanceEnable, double trailTime, double timeDiff, StringBuilder lpData, StringBuilder hsData)
        {
            // We have 4 bits per LP bit, 2 bits per HS bit, LP bitWidth = 4 fakt 2
            int hsTrailBits = (int)Math.Round(trailTime * m_InstrumentParameter.HsFrequency);

            // Trims the trail to a whole number of LP bits so the LP count below is exact.
            // Example: divider 100, multiplier 1 trims 250 to 200 states.
            hsTrailBits -= hsTrailBits % (m_InstrumentParameter.LpDivider / m_InstrumentParameter.LpMultiplier);

            int lpBitCount = hsTrailBits * m_InstrumentParameter.LpMultiplier / m_InstrumentParameter.LpDivider;

            if (isClock == true)
                m_RealMipiTimings.T_ClockTrail = hsTrailBits / m_InstrumentParameter.HsFrequency;
            else
                m_RealMipiTimings.T_HsTrail = hsTrailBits / m_InstrumentParameter.HsFrequency;

            AddHsLpTransition(isClock, disturbanceEnable, hsTrailBits, lpBitCount, lpData, hsData);

            // return: Timing difference
            return CalculateTimingDifference(lpBitCount, hsTrailBits);
        }

        /// <summary>
        /// Generate HS to LP transition
        /// </summary>
        /// <param name="isClock">Generated pattern at clock line (affects electrical switch delay T_Delay_LH)</param>
        /// <param name="disturbanceEnable">Enable HS disturbance during (feature of AFEs)</param>
        /// <param name="hsTrailBits">bits from start of hs-lp transition to drivers disable (may be less than 32)</param>
        /// <param name="lpTrailBits">bits from end of hs-lp transition to lp state (may be less than 16)</param>
        /// <param name="lpData">LP data buffer</param>
        /// <param name="hsData">HS data buffer</param>	
        public void AddHsLpTransition(bool isClock, bool disturbanceEnable, int hsTrailBits, int lpTrailBits, StringBuilder lpData, StringBuilder hsData)
        {
            // Zero trail writes nothing, not even the clock rising edge.
            if (hsTrailBits == 0)
                return;

            // We have 4 bits per LP bit, 2 bits per HS bit, LP bitWidth = 4 fakt 2
            int hsNormalLowRemain = 0;

            if (disturbanceEnable == true)
            {
                // Disturbance bits are reserved from the trail here and added back before the exit
                // pattern is written.
                hsTrailBits -= m_ExitDisturbance.Length * m_InstrumentParameter.HsBitMultiplicator;
            }
            if (m_AwgMode == false)
                hsNormalLowRemain = (int)Math.Ceiling(1.5 / m_MipiTimings.HsFrequency * m_InstrumentParameter.HsFrequency);
            else
                hsNormalLowRemain = 0;

            if (hsNormalLowRemain > hsTrailBits)
                hsNormalLowRemain = hsTrailBits;    //Workaround: higher LP frequency

            string hsBaseState;
            // The trail repeats the last HS level; an empty buffer falls back to m_LastBitIsOne
            // for data lanes and low otherwise.
            if (hsData != null && hsData.Length > 0)
            {
                hsBaseState = hsData[hsData.Length - 1].ToString();
            }
            else if (m_LastBitIsOne == true && isClock == false)
            {
                hsBaseState = "1";
            }
            else
            {
                hsBaseState = "0";
            }

            bool hsBaseIsOne = (hsBaseState == "1");

            // Clock lane needs a transition from low to high before going to LP state
            if (isClock == true && hsBaseState == "0")
            {
                for (int i = 0; i < m_InstrumentParameter.HsBitMultiplicator; i++)
                {
                    // Append "10"
                    hsData.Append("10");
                }
                hsTrailBits -= m_InstrumentParameter.HsBitMultiplicator;
                hsBaseIsOne = true;
            }

            for (int i = 0; i < hsTrailBits - hsNormalLowRemain; i++)
            {
                if (hsBaseIsOne == true)
                    hsData.Append("10");
                else
                    hsData.Append("01");
            }

            int switchDelay;
            if (m_AwgMode == false)
            {
                if (isClock == true)
                    switchDelay = (int)Math.Round(m_ClockSwitchDelayHsLp * m_InstrumentParameter.LpFrequency);
                else
                    switchDelay = (int)Math.Round(m_DataSwitchDelayHsLp * m_InstrumentParameter.LpFrequency);
            }
            else // In AWG Mode switch delay compensation is not required
                switchDelay = 0;

            // When the LP trail is shorter than the switch delay, earlier LP bits are forced to
            // the LP00 level in their fourth character.
            if (lpTrailBits < switchDelay && m_SwitchAvailable == true)
            {
                // Force to one
                ForceLpData(lpData, lpTrailBits - switchDelay, LP00[3]);
            }

            for (int i = 0; i < lpTrailBits; i++)
            {
                if (m_SwitchAvailable == true && i > lpTrailBits - switchDelay)
                    lpData.Append(LP00);
                else
                    lpData.Append(LPVM);
            }

            if (disturbanceEnable == true)
            {
                // 5f Krone: 001100001 => final skew: 80 ps (0,0,1)
                //			 001100001 => final state (1,0,0)
                // Normal LOW to disturbance pattern transition needs two additional bits
                hsTrailBits += m_ExitDisturbance.Length * m_InstrumentParameter.HsBitMultiplicator;
                for (int i = 0; i < m_ExitDisturbance.Length; i++)
                {
                    for (int j = 0; j < m_InstrumentParameter.HsBitMultiplicator; j++)
                    {
                        if (hsTrailBits <= 0)
                            break;
                        if (m_ExitDisturbance[i] == '0')
                            hsData.Append("10");
                        else
                            hsData.Append("01");
                        hsTrailBits--;
                    }
                }
            }

            // HS normal low level
            for (int i = 0; i < hsNormalLowRemain; i++)
            {
                hsData.Append("00");
            }
        }

        private void ForceLpData(StringBuilder lpData, int bitPos, char bitState)
        {
            int pos;
            // A negative bitPos counts LP bits back from the end; each LP bit is four characters
            // and the forced character is the last of each group, hence "*4 + 3".
            if (bitPos < 0)
                pos = lpData.Length + bitPos * 4 + 3;
            else
                pos = 3;

            // When the offset reaches back past the start, step forward whole LP bits so pos stays
            // on a fourth character of a group.
            while (pos < 0)
                pos += 4;

            // Overwrites one character per LP bit from pos to the end, so every LP bit after that
            // point takes bitState in that slot.
            for (; pos < lpData.Length; pos += 4)
            {
                lpData[pos] = bitState;
            }
        }

        /// <summary>
        /// Returns LP time minus HS time in seconds; a positive value means the LP stream runs
        /// ahead. Example: 4 LP bits at 20 MHz give 200 ns, 400 HS bits at 2 GHz give 200 ns,
        /// difference 0.
        /// </summary>
        private double CalculateTimingDifference(int lpBitCount, int hsBitCount)
        {
            return (lpBitCount / m_InstrumentParameter.LpFrequency) - hsBitCount / m_InstrumentParameter.HsFrequency;
        }

        private void ClearDataBuffer(List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
        {
            // Empties every lane buffer pair in place; both lists are indexed together, so
            // hsDataList must hold at least as many entries as lpDataList.
            for (int i = 0; i < lpDataList.Count; i++)
            {
                lpDataList[i].Remove(0, lpDataList[i].Length);
                hsDataList[i].Remove(0, hsDataList[i].Length);
            }
        }

        //	 HS-L/L-HS generation in MIPI "continuous" and "non continuous" modes
        private int AddHsLpTransition(bool continousClock, List<StringBuilder> lpDataList, List<StringBuilder> hsDataList)
        {
            int dataStartPoint = 0;
            int hsLpTransitionCount = 0;
            int prepareHsCount = 0;
            int prepareLpCount = 0;
            int hsLpTransitionDivider = 0;

            if (continousClock == true)
            {
                // MIPI continuous clock mode
                // Trail time in HS states
                hsLpTransitionDivider = (int)Math.Round(m_MipiTimings.T_HsTrail * m_InstrumentParameter.HsFrequency);
                AlignBits(ref hsLpTransitionDivider);
                // Calculate clock starting point from trail end
                prepareHsCount = (int)Math.Ceiling(hsLpTransitionDivider * 1.0 / m_InstrumentParameter.HsBitMultiplicator);
                // Rounds the HS bit count up to an even number so the clock ends after whole
                // periods.
                prepareHsCount = ((prepareHsCount + 1) / 2) * 2; //alignment
                // Clock part
                AddHsClockData(ref prepareHsCount, lpDataList[0], hsDataList[0]);

                // Assume ideal
                hsLpTransitionDivider = prepareHsCount * m_InstrumentParameter.HsBitMultiplicator;

                // Calculate real T_Hs_Trail
                m_RealMipiTimings.T_HsTrail = hsLpTransitionDivider / m_InstrumentParameter.HsFrequency;
            }
            else
            {
                // Clock plus T_Clk_Post, periodic transmission

                //	Non-continuous clock data (periodic clock bursts!):
                //	- align HsLpTransition to LP halfperiod
                //	- T_Clk_Post: at least 1 T_UI, 80 ns
                //	- for T_Clk_Post calculate rounded up prepare bits
                //	- total clock sequence length = hsTrailBits + T_Clk_Post 

                // HS clock generation

                // Prepare part = Clock + T_Clk_Post
                prepareHsCount = (int)Math.Round((m_MipiTimings.T_HsTrail + m_MipiTimings.T_ClockPost) * m_InstrumentParameter.HsFrequency);
                prepareHsCount /= m_InstrumentParameter.HsBitMultiplicator; // HS bits
                prepareHsCount = ((prepareHsCount + 1) / 2) * 2; //alignment

                // Trail part = align to LP half period
                hsLpTransitionDivider = (int)Math.Round(m_MipiTimings.T_HsTrail * m_InstrumentParameter.HsFrequency);	// calculate timings
                AlignBits(ref hsLpTransitionDivider);
                m_RealMipiTimings.T_HsTrail = hsLpTransitionDivider / m_InstrumentParameter.HsFrequency;

                // T_Clk_Post = Prepare - Trail
                m_RealMipiTimings.T_ClockPost = (((prepareHsCount * m_InstrumentParameter.HsBitMultiplicator) - hsLpTransitionDivider) / m_InstrumentParameter.HsFrequency);

                AddHsClockData(ref prepareHsCount, lpDataList[0], hsDataList[0]);

                // HSL after T_Clk_Post end: Transition for clock lane

                // T_Clk_Trail
                prepareLpCount = (int)Math.Round(m_MipiTimings.T_ClockTrail * m_InstrumentParameter.HsFrequency);
                AlignBits(ref prepareLpCount);
                m_RealMipiTimings.T_ClockTrail = prepareLpCount / m_InstrumentParameter.HsFrequency;

                // The LP trail uses the same ratio as the HS trail, so both buffers grow by equal
                // time.
                AddHsLpTransition(true, m_HsDisturbance && m_DisturbanceChannel == "Clock", prepareLpCount, (prepareLpCount * m_InstrumentParameter.LpMultiplier / m_InstrumentParameter.LpDivider), lpDataList[0], hsDataList[0]);

                // T_Hs_Exit
                prepareHsCount = (int)Math.Round(m_MipiTimings.T_HsExit * m_InstrumentParameter.HsFrequency);
                m_RealMipiTimings.T_HsExit = prepareHsCount / m_InstrumentParameter.HsFrequency;
                if (prepareHsCount > 0)
                    AddLpHsState(MipiLpCodingE.Lp11, prepareHsCount, lpDataList[0], hsDataList[0]);
            }

            // Generate Data pattern		
            hsLpTransitionCount = hsDataList[0].Length / 2;
            // Lane 1's length is the reference; lanes with less HS data get a longer trail so all
            // data lanes end together.
            int dataStopCount = hsDataList[1].Length;
            for (int j = 1; j < m_Channels + 1; j++)
            {
                dataStartPoint = (dataStopCount - hsDataList[j].Length) / 2;
                AddHsLpTransition(false, m_HsDisturbance && (m_DisturbanceChannel == "Data" + (j - 1) || m_DisturbanceChannel == "Data"),
                    hsLpTransitionDivider + dataStartPoint, (hsLpTransitionDivider + dataStartPoint) * m_InstrumentParameter.LpMultiplier / m_InstrumentParameter.LpDivider, lpDataList[j], hsDataList[j]);
                // Data lanes shorter than the clock are padded with LP11 up to the clock length.
                if (hsLpTransitionCount > hsDataList[j].Length / 2)
                {
                    AddLpHsState(MipiLpCodingE.Lp11, (hsLpTransitionCount - hsDataList[j].Length / 2), lpDataList[j], hsDataList[j]);
                }
            }
            return hsLpTransitionCount;
        }
    }
}
