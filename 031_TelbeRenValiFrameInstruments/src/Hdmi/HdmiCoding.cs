/*
 * Encodes and decodes HDMI/MHL-style TMDS bit streams held as strings of '0' and '1' characters.
 * It covers 8b/10b TMDS coding with running disparity, control-period and TERC4 code words, an
 * LFSR-driven scrambler, an ECC and a packet checksum, binary/hex/byte conversions, RGB to YCbCr
 * color conversion, and sync extraction from encoded lines. Several members share state across
 * calls: m_Disparity carries over between Code8_10 calls until ResetDisparity, and m_Lfsr,
 * m_LaneNo and m_ScrmblrCnt are set by InitScrambler or SetLfsrTo and then advanced by each
 * scrambled call. Scrambled coding therefore needs the scrambler initialised first, and the calls
 * must follow the order in which words are transmitted.
 */
using System;
using System.Collections;
using System.Text;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
    /// <summary>
    /// Each instance keeps one running disparity and one scrambler state, so words for different
    /// lanes need separate instances or a reinitialisation between lanes.
    /// </summary>
    public class HdmiCoding
    {
        /// <summary>
        /// HDMI 1.4 defines a scrambler, a Checksum function, a TERC4 coding, an 8b10b coding and a ecc checksum for the xvYCC color rescale correction. 
        /// </summary>
        public const string PreambleVideo = "1000";
        public const string PreambleVideoPackedPixel = "00";

        public const string MhlVideoGuardBandCh0 = "0011001101";//only video data guard bands have 10 tmds pixels    
        public const string MhlVideoGuardBandCh1 = "1100110010";//only video data guard bands have 10 tmds pixels 
        public const string MhlVideoGuardBandCh2 = "0011001101";//only video data guard bands have 10 tmds pixels

        public const string MhlDataIslandGuardBandCh1 = "1100110010";//ch1 /ch2 with 8 bit pixel data have additionally this 8 bit
        public const string MhlDataIslandGuardBandCh2 = "1100110010";//ch1 /ch2 with 8 bit pixel data have additionally this 8 bit

        /// <summary>
        /// Passed as the first argument of every VFMath.Scramble2 call that advances m_Lfsr.
        /// </summary>
        public const UInt32 Tabs = 0x3801;

        /// <summary>
        /// Current scrambler register; only bits 15..0 are read when scrambling, through the
        /// 32-character MSB-first string from UInt2Binary.
        /// </summary>
        public UInt32 m_Lfsr;
        public Int32 m_LaneNo;
        /// <summary>
        /// Start value of m_Lfsr, indexed by lane number in InitScrambler.
        /// </summary>
        public UInt32[] seed = new UInt32[] {0xFFFF, 0xFFFE, 0xFFFD};

        /// <summary>
        /// Running disparity carried from one Code8_10 call to the next; each update adds half the
        /// difference between zeros and ones, e.g. 4 - cntOnes instead of 8 - 2 * cntOnes.
        /// </summary>
        private int m_Disparity;
        private int m_B8;
        private int m_B10;
        private int m_Checksum;
        private int m_Transitions;
        /// <summary>
        /// When true, Code8_10 and Terc4Coding(int) return fixed patterns and RevertCodingTables
        /// fills the control table with one repeated word instead of reversing the tables.
        /// </summary>
        private bool m_Debug = false;
        /// <summary>
        /// Pairs the extra index bit in ScrambledControlPeriodCoding: 0 means take the bit from the
        /// LFSR, +2 or -2 forces the complement of the bit taken on the previous call.
        /// </summary>
        private int m_ScrmblrCnt;
        private bool m_DoxvYccRescale = true;
        /// <summary>
        /// Indexed by the 2-bit control value; the constructor reverses each entry in place, so
        /// callers get the reversed literal.
        /// </summary>
        private string[] ControlCodingTable = new string[] { "1101010100", "0010101011", "0101010100", "1010101011" };
        /// <summary>
        /// Indexed by the 4-bit TERC4 value; reversed in place by the constructor like
        /// ControlCodingTable.
        /// </summary>
        private string[] Terc4CodingTable = new string[]    { "1010011100", "1001100011", "1011100100", "1011100010",
                                                                "0101110001", "0100011110", "0110001110", "0100111100",
                                                                "1011001100", "0100111001", "0110011100", "1011000110",
                                                                "1010001110", "1001110001", "0101100011", "1011000011"
                                                              };
        /// <summary>
        /// Maps a 4-character binary string (MSB first) to one hex digit; a key that is not in the
        /// table yields null, which string concatenation treats as empty.
        /// </summary>
        private Hashtable m_Bin2HexCoding = new Hashtable();
        /// <summary>
        /// Indexed by the 5-bit value built in ScrambledControlPeriodCoding, so its 32 entries
        /// cover every index from 0 to 31.
        /// </summary>
        private string[] ControlPeriodScramblingTable = new string[] {	
										"1110100000","0001011111","1101100000","0010011111","1011100000","0100011111","0111100000","1000011111",
										"1110010000","0001101111","1100110000","0011001111","1001110000","0110001111","0011110000","1100001111",
										"1110001000","0001110111","1100011000","0011100111","1000111000","0111000111","0001111000","1110000111",
										"1110000100","0001111011","1100001100","0011110011","1000011100","0111100011","0000111100","1111000011"
                                                                    };
        /// <summary>
        /// Largest code value for 24, 30, 36 and 48 bit color depth, in that order; ConvertRGBColor
        /// uses it to normalise input channels.
        /// </summary>
        private int[] m_cMax = new int[] { 0xff, 0x3ff, 0xfff, 0xffff };

        public HdmiCoding()
        {
            m_DoxvYccRescale = true;
            // Runs once per instance; a second call would reverse the tables back to their literal
            // order.
            RevertCodingTables();
            m_Bin2HexCoding.Add("0000", "0");
            m_Bin2HexCoding.Add("0001", "1");
            m_Bin2HexCoding.Add("0010", "2");
            m_Bin2HexCoding.Add("0011", "3");
            m_Bin2HexCoding.Add("0100", "4");
            m_Bin2HexCoding.Add("0101", "5");
            m_Bin2HexCoding.Add("0110", "6");
            m_Bin2HexCoding.Add("0111", "7");
            m_Bin2HexCoding.Add("1000", "8");
            m_Bin2HexCoding.Add("1001", "9");
            m_Bin2HexCoding.Add("1010", "A");
            m_Bin2HexCoding.Add("1011", "B");
            m_Bin2HexCoding.Add("1100", "C");
            m_Bin2HexCoding.Add("1101", "D");
            m_Bin2HexCoding.Add("1110", "E");
            m_Bin2HexCoding.Add("1111", "F");
        }

        public bool DoxvYccRescale
        {
            get => m_DoxvYccRescale;
            set => m_DoxvYccRescale = value;
        }

        /// <summary>
        /// Reverses every code word in the control and TERC4 tables in place, so the words come out
        /// with their character order flipped.
        /// </summary>
        private void RevertCodingTables()
        {
            if (m_Debug)
            {
                ControlCodingTable = new string[] { "1010101010", "1010101010", "1010101010", "1010101010" };
                return;
            }

            for (int i = 0; i < ControlCodingTable.Length; i++)
            {
                ControlCodingTable[i] = RevertString(ControlCodingTable[i]);
            }

            for (int i = 0; i < Terc4CodingTable.Length; i++)
            {
                Terc4CodingTable[i] = RevertString(Terc4CodingTable[i]);
            }
        }

        /// <summary>
        /// Builds the reversed string one character at a time, e.g. "1100" gives "0011"; an empty
        /// string gives "".
        /// </summary>
        public string RevertString(string s)
        {
            string hlp = "";
            for (int i = s.Length - 1; i >= 0; i--)
            {
                hlp = hlp + (char)s[i];
            }
            return hlp;
        }

        public void ResetCheckSum()
        {
            m_Checksum = 0;
        }

        public void ResetDisparity()
        {
            m_Disparity = 0;
        }

        public int Checksum => m_Checksum;
        public int Transitions => m_Transitions;

        /// <summary>
        /// Emits the low 8 bits LSB first, e.g. 6 gives "01100000"; higher bits are dropped after
        /// eight digits.
        /// </summary>
        public string Byte2Binary(int b8)
        {
            string s = "";
            while (s.Length < 8)
            {
                if (b8 % 2 == 0)
                {
                    s += '0';
                }
                else
                {
                    s += '1';
                }
                b8 /= 2;
            }
            return s;
        }

        /// <summary>
        /// Emits all 32 bits MSB first by testing the top bit and shifting left, so index k of the
        /// result holds bit 31 - k.
        /// </summary>
        public string UInt2Binary(uint b32)
        {
            string s = "";
            int bit = (sizeof(UInt32) * 8) - 1;
            do
            {
                if ((b32 &0x80000000) == 0)
                {
                    s += '0';
                }
                else
                {
                    s += '1';
                }
                bit--;
                b32 <<= 1;
            } while (bit >=0);
            return s;
        }

        /// <summary>
        /// Parses MSB first, shifting after every character except the last, e.g. "10001" gives 17.
        /// The string must have at least one character, and with more than 32 the high bits are
        /// shifted out.
        /// </summary>
        public uint Binary2UInt(string s32)
        {
            uint testbit = 0;
            int cnt = 0;
            do
            {
                if (s32[cnt] == '1')
                {
                    testbit++;
                }
                cnt++;
                if (cnt >= s32.Length)
                    break;
                testbit <<= 1;
            } while (true);
            return testbit;
        }

        /// <summary>
        /// Turns each 10-character word into three hex digits: the word is reversed, its first two
        /// characters are padded with "00" to form the top digit, and the next two nibbles follow.
        /// Example: "1000000000" reverses to "0000000001" and gives "001". The input length must be
        /// a multiple of 10.
        /// </summary>
        public string Binary2Hex(string binLine)
        {
            var hexLine = new StringBuilder(binLine.Length);
            string tripple;

            string binChar;
            for (int i = 0; i < binLine.Length; i += 10)
            {
                binChar = RevertString(binLine.Substring(i, 10));
                // Padding with PreambleVideoPackedPixel ("00") makes the 2-bit head a valid
                // 4-character key for m_Bin2HexCoding.
                tripple = (string) m_Bin2HexCoding[PreambleVideoPackedPixel + binChar.Substring(0, 2)] + (string) m_Bin2HexCoding[binChar.Substring(2, 4)] + (string) m_Bin2HexCoding[binChar.Substring(6, 4)];
                hexLine.Append(tripple);
            }
            return hexLine.ToString();
        }

        /// <summary>
        /// Converts eight binary characters, MSB first, into two hex digits, e.g. "00000110" gives
        /// "06".
        /// </summary>
        public string Bin2Hex(string sbin)
        {
            if (sbin.Length != 8)
            {
                throw new Exception("Invalid format - must be eight-digit binary");
            }

            string hex = (string) m_Bin2HexCoding[sbin.Substring(0,4)] + (string) m_Bin2HexCoding[sbin.Substring(4, 4)];
            // A character other than '0' or '1' makes a lookup return null, which shortens the
            // string, so a length other than 2 means bad input.
            if (hex.Length != 2)
            {
                throw new Exception("Invalid format - must be eight-digit binary");
            }
            return hex;
        }

        /// <summary>
        /// Reads the string as bytes of eight characters each, LSB first within every byte, which
        /// is the inverse of ByteArray2Bin.
        /// </summary>
        public byte[] Bin2ByteArray(string sbin)
        {
            if ((sbin.Length % 8) != 0)
                throw new Exception("Wrong format for Bin2ByteArray.");
            byte[] ba = new byte[sbin.Length / 8];
            for (int i = 0; i < ba.Length; i++)
            {
                // Example: "01100000" reverses to "00000110", Bin2Hex gives "06", and the parse
                // stores 6.
                ba[i] = byte.Parse(Bin2Hex(RevertString(sbin.Substring(i * 8, 8))), System.Globalization.NumberStyles.HexNumber);
            }
            return ba;
        }

        /// <summary>
        /// Concatenates Byte2Binary of each byte, so every byte contributes eight LSB-first
        /// characters; a null array gives an empty string.
        /// </summary>
        public string ByteArray2Bin(byte[] bArray)
        {
            string binStr = "";
            if (bArray == null)
                return binStr;
            for (int i = 0; i < bArray.Length; i++)
            {
                binStr = binStr + Byte2Binary(bArray[i]);
            }
            return binStr;
        }


        /// <summary>
        /// Inverts lsbFirst before calling the string overload. Byte2Binary is already LSB first,
        /// so lsbFirst = true, scrambled = false passes the digits unchanged.
        /// </summary>
        public string Code8_10(bool scrambled, bool lsbFirst, int b8)
        {
            return Code8_10(scrambled, !lsbFirst, Byte2Binary(b8));   
        }

        /// <summary>
        /// Records the input in m_B8 and codes the LSB-first string from Byte2Binary without any
        /// reordering.
        /// </summary>
        public string Code8_10(bool scrambled, int b8)
        {
            m_B8 = b8;
            string r = Code8_10(scrambled, Byte2Binary(b8));
            return r;
        }

        /// <summary>
        /// Callers can read or preset the running disparity between words; the value is in the
        /// half-difference units used by Code8_10.
        /// </summary>
        public int Disparity { get => m_Disparity; set => m_Disparity = value; }

        /// <summary>
        /// Builds a 10-character MSB-first string from the low 10 bits of b10 (e.g. 5 gives
        /// "0000000101") before passing it to the string overload.
        /// </summary>
        public string Decode10_8(int b10)
        {
            m_B10 = b10;
            string d10 = "";
            while (d10.Length < 10)
            {
                if (b10 % 2 == 0)
                {
                    d10 = '0' + d10;
                }
                else
                {
                    d10 = '1' + d10;
                }
                b10 /= 2;
            }
            return Decode10_8(d10);
        }

        /// <summary>
        /// Reverses d8 when exactly one of lsbFirst and scramble is true, and leaves it unchanged
        /// when both are true or both are false.
        /// </summary>
        public string Code8_10(bool scramble, bool lsbFirst, string d8)
        {
            if ((lsbFirst && !scramble) || (!lsbFirst && (scramble != false)))
            {
                d8 = RevertString(d8);
            }
            return Code8_10(scramble, d8);
        }

        /// <summary>
        /// Produces one 10-bit TMDS word in transmission order, with d8[0] taken as the first data
        /// bit. The steps are: optional scrambling, a chained XOR or XNOR that sets bit 8, a
        /// disparity-driven inversion that sets bit 9, and finally the transition count. Example
        /// with m_Disparity 0: "11110000" uses XOR and gives "10100000" with bit 8 '1'. Those eight
        /// bits hold two ones, so no inversion happens and bit 9 is '0'. The result is
        /// "1010000010", m_Disparity becomes -2 and Transitions is 5.
        /// </summary>
        public string Code8_10(bool scramble, string d8)
        {
            if (m_Debug)
            {
                return "1010101010";
            }
            if (scramble)
            {
                // Scrambling consumes one LFSR step per byte, so the byte order must match the
                // order of transmission.
                d8 = ScrambledByte(d8);
            }
            // Counts the ones in the data byte by removing every '0'; this count decides between
            // XOR and XNOR chaining.
            int cntOnes = d8.Replace("0", "").Length;
            char[] code10 = ("0000000000").ToCharArray();
            // More than four ones, or exactly four with a '0' first bit, selects XNOR chaining,
            // which gives bit 8 '0'.
            if (cntOnes > 4 || (cntOnes == 4 && d8[0] == '0'))
            {
                code10[0] = d8[0];
                for (int i = 0; i < 7; i++)
                {
                    if (code10[i] == d8[i + 1])
                    {
                        code10[i + 1] = '1';
                    }
                    else
                    {
                        code10[i + 1] = '0';
                    }
                }
                // Bit 8 tells the decoder which chaining was used: '0' means XNOR.
                code10[8] = '0';
            }
            else
            {
                code10[0] = d8[0];
                for (int i = 0; i < 7; i++)
                {
                    if (code10[i] == d8[i + 1])
                    {
                        code10[i + 1] = '0';
                    }
                    else
                    {
                        code10[i + 1] = '1';
                    }
                }
                // Bit 8 '1' means XOR chaining.
                code10[8] = '1';
            }
            // Counts the ones among the eight chained bits only; this count drives the disparity
            // decision.
            cntOnes = 0;
            for (int i = 0; i < 8; i++)
            {
                if (code10[i] == '1')
                {
                    cntOnes++;
                }
            }
            // With no running disparity, or a balanced word, bit 9 is the inverse of bit 8, and
            // the data bits are inverted only when bit 8 is '0'.
            if (m_Disparity == 0 || cntOnes == 4)
            {
                if (code10[8] == '1')
                {
                    code10[9] = '0';
                }
                else
                {
                    code10[9] = '1';
                }
                if (code10[8] == '0')
                {
                    for (int i = 0; i < 8; i++)
                    {
                        if (code10[i] == '1')
                        {
                            code10[i] = '0';
                        }
                        else
                        {
                            code10[i] = '1';
                        }
                    }
                    // Inversion turns cntOnes ones into 8 - cntOnes, so the disparity changes by
                    // (8 - 2 * cntOnes) / 2.
                    m_Disparity = m_Disparity + 4 - cntOnes;
                }
                else
                {
                    m_Disparity = m_Disparity + cntOnes - 4;
                }
            }
            else if ((m_Disparity > 0 && cntOnes > 4) || (m_Disparity < 0 && cntOnes < 4))
            {
                // When the running disparity and the word lean the same way, the data bits are
                // inverted and bit 9 is set to '1' to pull the disparity back toward zero.
                code10[9] = '1';
                for (int i = 0; i < 8; i++)
                {
                    if (code10[i] == '1')
                    {
                        code10[i] = '0';
                    }
                    else
                    {
                        code10[i] = '1';
                    }
                }
                m_Disparity = m_Disparity + 4 - cntOnes;
                if (code10[8] == '1')
                {
                    m_Disparity++;
                }
            }
            else
            {
                // Otherwise the word is sent uninverted with bit 9 '0', and the extra -1 accounts
                // for a '0' in bit 8.
                code10[9] = '0';
                m_Disparity = m_Disparity + cntOnes - 4;
                if (code10[8] == '0')
                {
                    m_Disparity--;
                }
            }
            // Counts level changes between all ten adjacent positions and exposes the total
            // through Transitions.
            m_Transitions = 0;
            for (int i = 0; i < 9; i++)
            {
                if (code10[i] != code10[i + 1])
                {
                    m_Transitions++;
                }
            }
            string retVal = new string(code10);
            return retVal;
        }

        public string Decode10_8(string d10)
        {
            return "";
        }

        /// <summary>
        /// Reverses Code8_10 for one word. Characters other than '0' and '1' are ignored, and
        /// anything that is not exactly ten bits returns -1. Bit 9 undoes the inversion and bit 8
        /// chooses XOR or XNOR unchaining. The eight recovered bits are read MSB first:
        /// "1010000010" unchains to "11110000" and returns 240.
        /// </summary>
        public int DecodeTmds(string d10)
        {
            var c10 = new StringBuilder(d10.Length);
            foreach (char c in d10)
            {
                if (c == '0' || c == '1')
                {
                    c10.Append(c);
                }
            }

            d10 = c10.ToString();
            if (d10.Length != 10)
            {
                return -1;
            }
            string d8 = d10.Substring(0, 8);
            // Bit 9 '1' means the encoder inverted the data bits, so they are flipped back before
            // unchaining.
            if (d10[9] == '1')
            {
                c10 = new StringBuilder(d8.Length);
                for (int c = 0; c < d8.Length; c++)
                {
                    if (d8[c] == '0')
                    {
                        c10.Append('1');
                    }
                    else
                    {
                        c10.Append('0');
                    }
                }
                d8 = c10.ToString();
            }
            // Each output bit after the first comes from two adjacent received bits; last holds
            // the received bit, not the decoded one, because that is what the encoder chained
            // against.
            c10 = new StringBuilder(d8.Length);
            c10.Append(d8[0]);
            var last = d8[0] == '0' ? 0 : 1;
            for (int i = 1; i < d8.Length; i++)
            {
                var bit = d8[i] == '0' ? 0 : 1;
                if (d10[8] == '1')
                {
                    c10.Append(((last ^ bit) == 1) ? '1' : '0');
                }
                else
                {
                    c10.Append(((last ^ bit) == 0) ? '1' : '0');
                }
                last = bit;
            }
            d8 = c10.ToString();
            // Reads the decoded string MSB first, whereas Code8_10 took its first character as the
            // first data bit.
            return Convert.ToInt32(d8, 2);
        }

        /// <summary>
        /// Matches the four control words exactly as ControlPeriodCoding(int) returns them after
        /// the constructor's reversal, and gives -1 for any other string.
        /// </summary>
        public int DecodeControlPeriod(string d10)
        {
            switch (d10)
            {
                case "0010101011": return 0;
                case "1101010100": return 1;
                case "0010101010": return 2;
                case "1101010101": return 3;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Selects table index b1 * 2 + b0, with b1 as the high bit.
        /// </summary>
        public string ControlPeriodCoding(bool b1, bool b0)
        {
            if (b1 && b0)
                return (ControlCodingTable[3]);
            if ((b1 == true) && (b0 == false))
                return (ControlCodingTable[2]);
            if ((b1 == false) && (b0 == true))
                return (ControlCodingTable[1]);
            if ((b1 == false) && (b0 == false))
                return (ControlCodingTable[0]);
            throw new Exception("This exception will never thrown!");
        }

        /// <summary>
        /// The first character is the high bit, e.g. "10" selects index 2; the "00" case reuses the
        /// PreambleVideoPackedPixel constant.
        /// </summary>
        public string ControlPeriodCoding(string d2)
        {
            switch (d2)
            {
                case "11":
                    return (ControlCodingTable[3]);
                case "10":
                    return (ControlCodingTable[2]);
                case "01":
                    return (ControlCodingTable[1]);
                case PreambleVideoPackedPixel:
                    return (ControlCodingTable[0]);
                default: throw new Exception("Need 2 char with 0s and 1s.");
            }
        }

        /// <summary>
        /// Indexes the control table directly; values outside 0..3 throw.
        /// </summary>
        public string ControlPeriodCoding(int b2)
        {
            if (b2 >= 0 && b2 < 4)
            {
                return (ControlCodingTable[b2]);
            }
            else
            {
                throw new Exception("Value out of range 0..3.");
            }
        }

        /// <summary>
        /// Reads the string LSB first, e.g. "1000" selects index 1 and "0001" selects index 8. Any
        /// other string, including wrong lengths, throws.
        /// </summary>
        public string Terc4Coding(string d4)
        {
            string e = d4;
            switch (e)
            {
                case "0000":
                    return (Terc4CodingTable[0]);
                case "1000":
                    return (Terc4CodingTable[1]);
                case "0100":
                    return (Terc4CodingTable[2]);
                case "1100":
                    return (Terc4CodingTable[3]);
                case "0010":
                    return (Terc4CodingTable[4]);
                case "1010":
                    return (Terc4CodingTable[5]);
                case "0110":
                    return (Terc4CodingTable[6]);
                case "1110":
                    return (Terc4CodingTable[7]);
                case "0001":
                    return (Terc4CodingTable[8]);
                case "1001":
                    return (Terc4CodingTable[9]);
                case "0101":
                    return (Terc4CodingTable[10]);
                case "1101":
                    return (Terc4CodingTable[11]);
                case "0011":
                    return (Terc4CodingTable[12]);
                case "1011":
                    return (Terc4CodingTable[13]);
                case "0111":
                    return (Terc4CodingTable[14]);
                case "1111":
                    return (Terc4CodingTable[15]);
                default: throw new Exception("Need 4 chars string with 0s and 1s");
            }
        }

        /// <summary>
        /// Indexes the TERC4 table directly and throws outside 0..15; no bit reordering happens
        /// here, unlike the string overload.
        /// </summary>
        public string Terc4Coding(int b4)
        {
            if (m_Debug)
            {
                return "1111111111";
            }
            if ((b4 < 16) && (b4 >= 0))
            {
                return (Terc4CodingTable[b4]);
            }
            else
            {
                throw new Exception("Value out of range 0..15");
            }
        }

        /// <summary>
        /// Linear search of the reversed table that returns the index of the matching word, or -1
        /// when none matches.
        /// </summary>
        public int Terc4Decoding(string s10)
        {
            for (int i = 0; i < Terc4CodingTable.Length; i++)
                if (Terc4CodingTable[i] == s10)
                    return i;
            return -1;
        }

        /// <summary>
        /// Shifts each input character through an 8-character register that starts at all '0'. The
        /// feedback w is c[7] XOR the input bit; it enters at position 0 and is also XORed into the
        /// bits moving to positions 6 and 7. The register is returned reversed. Example: input "1"
        /// gives w '1', register "10000011" and result "11000001". An empty input returns
        /// "00000000".
        /// </summary>
        public string ECC(string input)
        {
            string result = "";
            string c = "00000000";
            string next = "";
            for (int i = 0; i < input.Length; i++)
            {
                result = result + c[7];
                char w;
                if (c[7] == input[i])
                {
                    w = '0';
                }
                else
                {
                    w = '1';
                }
                // Shifts c[0..4] up by one place behind the feedback bit; the old c[7] leaves the
                // register.
                next = w + c.Substring(0, 5);
                if (c[5] == w)
                {
                    next = next + '0';
                }
                else
                {
                    next = next + '1';
                }
                if (c[6] == w)
                {
                    next = next + '0';
                }
                else
                {
                    next = next + '1';
                }
                c = next;
            }
            // Reversal puts the last register position first in the returned string.
            return RevertString(c);
        }

        /// <summary>
        /// Computes the checksum byte for 30 bytes held as 240 characters, where character i * 8 +
        /// j is bit j of byte i. The result makes the byte sum plus checksum 0 modulo 256 and is
        /// returned LSB first. Example: if the bytes sum to 0x10, the checksum is 0xF0 and the
        /// string is "00001111".
        /// </summary>
        public string CalculateChecksum(StringBuilder data)
        {
            Int32 sum = 0;
            Int32 last = 0;
            Int32 Checksum = 0;
            int[] result = new int[8];
            result.Initialize();
            StringBuilder check = new StringBuilder(8);

            for (int j = 0; j < 8; j++)
            {
                for (int i = 0; i < 30; i++)
                {
                    // Each character is parsed as a digit, so the data must contain only '0' and
                    // '1' for the sum to count bits.
                    sum += Int32.Parse(data[((i * 8) + j)].ToString());
                }
                sum += last;
                // Column-wise addition: sum % 2 is the result bit, sum / 2 carries into the next
                // column, and the carry out of bit 7 is dropped, so the sum is taken modulo 256.
                Checksum = sum % 2;
                last = sum / 2;
                result[j] = Checksum;
                sum = 0;
            }

            // Inverting every bit and then adding one below gives the two's complement, i.e. the
            // negated sum modulo 256.
            for (int i = 0; i < 8; i++)
            {
                if (result[i] == 0)
                {
                    result[i] = 1;
                }
                else
                {
                    result[i] = 0;
                }
            }
            last = 1;
            int x = 0;

            // The +1 ripples only while a carry remains and stops after bit 7.
            do
            {
                result[x] += last;
                if (result[x] == 2)
                {
                    result[x] = 0;
                    last = 1;
                }
                else
                {
                    last = 0;
                }
                x++;
            }
            while (x < 8 && last != 0);

            for (int i = 0; i < result.Length; i++)
            {
                if (result[i] == 0)
                {
                    check.Append("0");
                }
                else if (result[i] == 1)
                {
                    check.Append("1");
                }
                else
                {
                    throw new Exception("Int2Bin conversion failed!");
                }
            }
            return check.ToString();
        }

        /// <summary>
        /// Computes the same negated-sum checksum over every byte of data and stores it at
        /// data[startByte]. Example: {slot, 0x82, 0x02, 0x0D} sums to 0x91, so the slot becomes
        /// 0x6F and the whole array sums to 0x100, which is 0 modulo 256.
        /// </summary>
        public void CalculateChecksum(byte[] data, int startByte)
        {
            Int32 sum = 0;
            Int32 last = 0;
            Int32 Checksum = 0;
            int[] result = new int[8];
            result.Initialize();
            var check = new StringBuilder(8);
            // Clears the checksum slot first so any old value in it is not counted in the sum.
            data[startByte] = 0;

            for (int j = 0; j < 8; j++)
            {
                byte bitMask = 0x01;
                bitMask <<= j;
                // bitMask selects bit j, so each column counts how many bytes have that bit set.
                for (int i = 0; i < data.Length; i++)
                {
                    if ((bitMask & data[i]) != 0)
                    {
                        sum++;
                    }
                }
                sum += last;
                Checksum = sum % 2;
                last = sum / 2;
                result[j] = Checksum;
                sum = 0;
            }
            

            for (int i = 0; i < 8; i++)
            {
                if (result[i] == 0)
                {
                    result[i] = 1;
                }
                else
                {
                    result[i] = 0;
                }
            }
            last = 1;
            int x = 0;

            do
            {
                result[x] += last;
                if (result[x] == 2)
                {
                    result[x] = 0;
                    last = 1;
                }
                else
                {
                    last = 0;
                }
                x++;
            }
            while (x < 8 && last != 0);

            // Packs result[i] back into bit i of the byte.
            byte newChkSum = 0;
            for (int i = 0; i < result.Length; i++)
            {
                byte bitMask = 0x01;
                bitMask <<= i;
                if (result[i] != 0)
                {
                    newChkSum |= bitMask;
                }
            }
            // Writes the checksum into the data array itself; the method returns nothing.
            data[startByte] = newChkSum;
        }

        /// <summary>
        /// Loads the lane's seed into m_Lfsr, remembers the lane for ScrambledControlPeriodCoding
        /// and clears the pairing counter.
        /// </summary>
        public void InitScrambler(int laneNo)
        {
            if (laneNo > 3 || laneNo < 0)
            {
                throw new Exception("Invalid Lane No for init Scrambler");
            }
            m_Lfsr = seed[laneNo];
            m_LaneNo = laneNo;
            // Resetting the counter makes the next scrambled control word take its extra bit from
            // the LFSR.
            m_ScrmblrCnt = 0;
        }

        public string GetNextLfsr()
        {
            NextLfsr();
            return (UInt2Binary(m_Lfsr));
        }

        /// <summary>
        /// Replaces m_Lfsr with the value VFMath.Scramble2 returns for the Tabs constant and the
        /// current state; the out byte is discarded.
        /// </summary>
        public void NextLfsr()
        {
            m_Lfsr = VFMath.Scramble2(Tabs, m_Lfsr, 0x00, out byte unusedIvar);
        }

        /// <summary>
        /// Reinitialises for the lane, then steps the register position times, so the state matches
        /// a scrambler that has already coded that many words; a position of 0 or less leaves the
        /// seed.
        /// </summary>
        public void SetLfsrTo(int laneNo, int position)
        {
            InitScrambler(laneNo);
            for (int i = 0; i < position; i++)
            {
                m_Lfsr = VFMath.Scramble2(Tabs, m_Lfsr, 0x00, out byte unusedVar);
            }
        }

        /// <summary>
        /// Returns the state after SetLfsrTo as 32 MSB-first characters; the scrambler stays at
        /// that position afterwards.
        /// </summary>
        public string GetLfsrAt(int laneNo, int position)
        {
            SetLfsrTo(laneNo, position);
            return (UInt2Binary(m_Lfsr));
        }

        /// <summary>
        /// XORs the 4-bit value with LFSR bits 15..12, steps the register, then TERC4-encodes the
        /// scrambled value.
        /// </summary>
        public string ScrambledTerc4Coding(string data)
        {
            if (data.Length != 4)
            {
                throw new Exception("Invalid data length for terc 4 coding");
            }
            // Characters 16..19 of the MSB-first string are bits 15..12 of m_Lfsr, paired in order
            // with data[0..3].
            data = Xor(UInt2Binary(m_Lfsr).Substring(16, 4), data);
            NextLfsr();
            return Terc4Coding(data);
        }

        /// <summary>
        /// XORs the 8 characters with LFSR bits 15..8 (string positions 16..23) and advances the
        /// register once; it returns the scrambled bits without coding them.
        /// </summary>
        public string ScrambledByte(string data)
        {
            if (data.Length != 8)
            {
                throw new Exception("Invalid data length for 8bit scrambling");
            }
            data = Xor(UInt2Binary(m_Lfsr).Substring(16, 8), data);
            NextLfsr();
            return (data);
        }

        /// <summary>
        /// Builds a 5-bit index into ControlPeriodScramblingTable from the control bits, the lane
        /// bits and one extra bit, and then advances the LFSR once. The state is read before the
        /// step, so the order of calls fixes the output. Example: lane 0, input "10", bits 3..0 of
        /// m_Lfsr all 0, bit 15 set and counter 0 give "1000" plus "1", which is index 17.
        /// </summary>
        public string ScrambledControlPeriodCoding(string controlCoding)
        {
            string lfsrVal = UInt2Binary(m_Lfsr);
            switch (m_LaneNo)
            {
                // Lanes 0 to 2 append two lane bits, making a 4-character control value; any other
                // lane appends nothing.
                case 0: controlCoding += "00";
                    break;
                case 1: controlCoding += "01";
                    break;
                case 2: controlCoding += "10";
                    break;
            }
            string x = "0";
            // The counter forces the complement on the call after a bit was drawn from the LFSR,
            // so the extra bits come in complementary pairs.
            if (m_ScrmblrCnt == 2)
            {
                x = "0";
                m_ScrmblrCnt = 0;
            }
            else if (m_ScrmblrCnt == -2)
            {
                x = "1";
                m_ScrmblrCnt = 0;
            }
            else
            {
                x = lfsrVal.Substring(16, 1);
                if (x == "0")
                {
                    m_ScrmblrCnt = -2;
                }
                else
                {
                    m_ScrmblrCnt = 2;
                }
            }

            // XorR pairs character i with bit i of m_Lfsr, because it reads the 15-character tail
            // (bits 14..0) from its end.
            controlCoding = XorR(controlCoding, lfsrVal.Substring(17));
            // Appending x makes the extra bit the least significant bit of the index.
            controlCoding = controlCoding + x;
            int index = (int)Binary2UInt(controlCoding);
            // Advances only after lfsrVal was captured, so this word used the state from before
            // the step.
            NextLfsr();
            return ControlPeriodScramblingTable[index];
        }

        /// <summary>
        /// Translates 0..3 into two characters with bit 0 first, e.g. 1 gives "10". This is the
        /// opposite order to ControlPeriodCoding(string), where "10" means 2.
        /// </summary>
        public string ScrambledControlPeriodCoding(int b2)
        {
            if (b2 < 0 || b2 >= 4)
            {
                throw new Exception("Value out of range 0..3.");
            }

            string val = "00";
            switch (b2)
            {
                case 0: val = "00";
                    break;
                case 1: val = "10";
                    break;
                case 2: val = "01";
                    break;
                case 3: val = "11";
                    break;
            }
            return ScrambledControlPeriodCoding(val);
        }

        /// <summary>
        /// XORs data[i] with the character i places from the end of p, so p must be at least as
        /// long as data.
        /// </summary>
        private string XorR(string data, string p)
        {
            int length = data.Length;
            char[] cresult = new char[length];
            for (int i = 0; i < length; i++)
            {
                if (data[i] == p[p.Length - i - 1])
                {
                    cresult[i] = '0';
                }
                else
                {
                    cresult[i] = '1';
                }
            }
            return new string(cresult);
        }

        /// <summary>
        /// Position-wise XOR of two binary strings; p must be at least as long as data, and the
        /// result has data's length.
        /// </summary>
        private string Xor(string data, string p)
        {

            char[] cresult = new char[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == p[i])
                {
                    cresult[i] = '0';
                }
                else
                {
                    cresult[i] = '1';
                }
            }
            return new string(cresult);
        }

        public string[] IncludeDataPackets(string hsync, bool vsync, DataPacket[] data)
        {
            string[] tmp = new string[3];
            string s;
            string check;

            StringBuilder[] sb = new StringBuilder[]
            {
                new StringBuilder(128),
                new StringBuilder(128),
                new StringBuilder(128)
            };

            s = string.Empty;
            check = string.Empty;

            check.Substring(0, 32);
            s = check.Substring(32);

            // order as in HDMI 2 spec. See figure 5-17 
            // one slight difference: the data is send MSB first and must be reversed prior
            // to a serial output. This class accepts and outputs the data in MSB format.

            for (int i = 0; i < 64; i += 2)
            {
                // For each even offset, sb[1] takes that bit from each of the four 64-character
                // blocks of s, and sb[2] takes the following odd bit. After 32 passes each holds
                // 128 characters and sb[0] stays empty.
                sb[1].Append(s[(0 * 64) + i]);
                sb[1].Append(s[(1 * 64) + i]);
                sb[1].Append(s[(2 * 64) + i]);
                sb[1].Append(s[(3 * 64) + i]);

                sb[2].Append(s[i + 1]);
                sb[2].Append(s[i + 64 + 1]);
                sb[2].Append(s[i + 128 + 1]);
                sb[2].Append(s[i + 192 + 1]);
            }


            // Returns the three channel strings in index order.
            for (int i = 0; i < 3; i++)
            {
                tmp[i] = sb[i].ToString();
            }

            return tmp;
        }

        /// <summary>
        /// Converts an RGB triple given in code values of the chosen color depth into three channel
        /// values for the target color space. The inputs are wrapped into range, normalised to 0..1
        /// and then either rescaled as RGB or transformed to YCbCr and quantised. Unlisted depths
        /// keep c_Max at 0x100 and the 8-bit limits.
        /// </summary>
        public ColorData ConvertRGBColor(ColorSpaceE toColormode, ColorDepthE colorDepth, double r, double g, double b)
        {
            ColorData colrData = new ColorData();
            int c_Max = 0x00000100;

            // c_Max is the largest input code, e.g. 255 for 24 bit, so an input of 255 normalises
            // to exactly 1.
            switch (colorDepth)
            {
                case ColorDepthE._24_bit:
                    c_Max = m_cMax[0];
                    break;
                case ColorDepthE._30_bit:
                    c_Max = m_cMax[1];
                    break;
                case ColorDepthE._36_bit:
                    c_Max = m_cMax[2];
                    break;
                case ColorDepthE._48_bit:
                    c_Max = m_cMax[3];
                    break;
            }

            // Wraps each channel into the code range before normalising, e.g. 300 at 24 bit
            // becomes 44, which normalises to about 0.1725.
            r = (r % (c_Max + 1));      // floating point modulo
            b = (b % (c_Max + 1));
            g = (g % (c_Max + 1));

            r = r /c_Max;
            g = g / c_Max;
            b = b / c_Max;

            // Subtracting the floor maps a negative value into [0, 1) in one step, e.g. -0.25
            // becomes 0.75.
            if (r < 0) { r = r - Math.Floor(r); }
            while (g < 0) { g = g - Math.Floor(g); }
            while (b < 0) { b = b - Math.Floor(b); }

            // The deeper-depth values are the 8-bit ones shifted left: 255 << 2 = 0x3FC, and 64,
            // 940 and 512 are 16, 235 and 128 times 4.
            int scaleEff_Max = 0x00000100;          // "effective" max scaleing value explained in comment below
            int yCBCR_Y_max = 235;                  // limited range defaults to 8 bit
            int yCBCR_Y_min = 16;                   // limited range defaults to 8 bit
            int yCBCR_Y_mid = 128;                  // limited range defaults to 8 bit

            switch (colorDepth)
            {
                case ColorDepthE._24_bit:
                    scaleEff_Max = 0x000000ff;      // "Effective" 8-bit scaling value explained in comment below
                    yCBCR_Y_max = 235;              // limited range defaults to 8 bit
                    yCBCR_Y_min = 16;               // limited range defaults to 8 bit
                    yCBCR_Y_mid = 128;              // limited range defaults to 8 bit
                    break;
                case ColorDepthE._30_bit:
                    scaleEff_Max = 0x000003fc;      // Remainder of bits set to zero for the 2 LSB 
                    yCBCR_Y_max = 940;              // limited range equivalent 10 bit
                    yCBCR_Y_min = 64;               // limited range equivalent 10 bit
                    yCBCR_Y_mid = 512;              // limited range equivalent 10 bit
                    break;

                case ColorDepthE._36_bit:
                    scaleEff_Max = 0x00000ff0;      // Remainder of bits set to zero for the 4 LSB 
                    yCBCR_Y_max = 3760;             // limited range equivalent 12 bit
                    yCBCR_Y_min = 256;              // limited range equivalent 12 bit
                    yCBCR_Y_mid = 2048;             // limited range equivalent 12 bit
                    break;

                case ColorDepthE._48_bit:
                    scaleEff_Max = 0x0000ff00;      // Remainder of bits set to zero for the 8 LSB 
                    yCBCR_Y_max = 60160;            // limited range equivalent 16 bit
                    yCBCR_Y_min = 4096;             // limited range equivalent 16 bit
                    yCBCR_Y_mid = 32768;            // limited range equivalent 16 bit
                    break;
            }

            // RGB channels go to d2, d1 and d0 for red, green and blue; YCbCr targets put Y in d1,
            // Cb in d0 and Cr in d2.
            switch (toColormode)
            {
                case ColorSpaceE.RGB_full_range:
                case ColorSpaceE.AdobeRGB_full_range:
                // Full range uses 0..scaleEff_Max and still pins 0.5 to the mid value, e.g. at 24
                // bit 0.5 gives 128 and 1.0 gives 255.
                colrData.d2 = Rescale(r, 0, scaleEff_Max, yCBCR_Y_mid);
                    colrData.d1 = Rescale(g, 0, scaleEff_Max, yCBCR_Y_mid);
                    colrData.d0 = Rescale(b, 0, scaleEff_Max, yCBCR_Y_mid);
                    break;
                case ColorSpaceE.RGB_limited_range:
                    // Limited range maps 0 to the minimum and 1 to the maximum, e.g. 16 and 235 at
                    // 24 bit.
                    colrData.d2 = Rescale(r, yCBCR_Y_min, yCBCR_Y_max, yCBCR_Y_mid);
                    colrData.d1 = Rescale(g, yCBCR_Y_min, yCBCR_Y_max, yCBCR_Y_mid);
                    colrData.d0 = Rescale(b, yCBCR_Y_min, yCBCR_Y_max, yCBCR_Y_mid);
                    break;
                case ColorSpaceE.YCbCr422_709_limited_range:
                case ColorSpaceE.YCbCr444_709_limited_range:
                case ColorSpaceE.YCbCr422_601_limited_range:
                case ColorSpaceE.YCbCr444_601_limited_range:
                case ColorSpaceE.xvYCbCr444_709_limited_range:
                case ColorSpaceE.xvYCbCr444_601_limited_range:
                case ColorSpaceE.YCbCr422_709_full_range:
                case ColorSpaceE.YCbCr444_709_full_range:
                case ColorSpaceE.YCbCr422_601_full_range:
                case ColorSpaceE.YCbCr444_601_full_range:
                case ColorSpaceE.xvYCbCr444_709_full_range:
                case ColorSpaceE.xvYCbCr444_601_full_range:
                case ColorSpaceE.sYCbCr_601_full_range:
                case ColorSpaceE.AdobeYCbCr_601_full_range:
                case ColorSpaceE.YCbCr420_601_full_range:
                case ColorSpaceE.YCbCr420_601_limited_range:
                case ColorSpaceE.YCbCr420_709_full_range:
                case ColorSpaceE.YCbCr420_709_limited_range:
                    double Y;
                    double cb;
                    double cr;
                    switch (toColormode)
                    {
                        case ColorSpaceE.YCbCr422_709_limited_range:
                        case ColorSpaceE.YCbCr422_709_full_range:
                        case ColorSpaceE.YCbCr444_709_limited_range:
                        case ColorSpaceE.YCbCr444_709_full_range:
                        case ColorSpaceE.xvYCbCr444_709_full_range:
                        case ColorSpaceE.xvYCbCr444_709_limited_range:
                        case ColorSpaceE.YCbCr420_709_full_range:
                        case ColorSpaceE.YCbCr420_709_limited_range:
                            // color transform from RGB to YCbCr, as defined in ITU-R BT.709
                            Y = 0.2126 * r + 0.7152 * g + 0.0722 * b; //value between 0 and 1
                            cb = -0.1146 * r - 0.3854 * g + 0.5 * b; // value between -.5 and .5
                            cr = 0.5 * r - 0.4542 * g - 0.0458 * b;  // value between -.5 and .5
                            break;
                        default:
                            // color transform from RGB to YCbCr, as defined in ITU-R BT.601
                            Y = 0.299 * r + 0.587 * g + 0.114 * b; //value between 0 and 1
                            cb = -0.1687 * r - 0.3313 * g + 0.5 * b; // value between -.5 and .5
                            cr = 0.5 * r - 0.4187 * g - 0.0813 * b;  // value between -.5 and .5
                            break;
                    }

                    // The 8-bit quantisation below is multiplied by this factor, so 30, 36 and 48
                    // bit results are 4, 16 and 256 times the 8-bit value.
                    int common = 1;              // to handle higher color depths with starting vaalues for "8 bit".
                    switch (colorDepth)
                    {
                        case ColorDepthE._24_bit:
                            common = 1;
                            break;

                        case ColorDepthE._30_bit:
                            common = 4;
                            break;
                        case ColorDepthE._36_bit:
                            common = 16;
                            break;
                        case ColorDepthE._48_bit:
                            common = 256;
                            break;
                    }

                    switch (toColormode)
                    {
                        case ColorSpaceE.xvYCbCr444_601_limited_range:
                        case ColorSpaceE.xvYCbCr444_709_limited_range:
                        case ColorSpaceE.YCbCr422_601_limited_range:
                        case ColorSpaceE.YCbCr422_709_limited_range:
                        case ColorSpaceE.YCbCr444_601_limited_range:
                        case ColorSpaceE.YCbCr444_709_limited_range:
                        case ColorSpaceE.YCbCr420_601_limited_range:
                        case ColorSpaceE.YCbCr420_709_limited_range:
                            // Limited range: Y = 1 gives 235 and Y = 0 gives 16, and a zero color
                            // difference gives 128, all times common.
                            Y = Math.Round((219 * Y + 16) * common);
                            cb = Math.Round((224 * cb + 128) * common);
                            cr = Math.Round((224 * cr + 128) * common);
                            break;

                        default:
                            // table - default value
                            Y = Math.Round(255 * Y * common);        //value between 0 and 255
                            // Full range: a zero color difference gives 127.5, which Math.Round's
                            // default round-half-to-even turns into 128 at 24 bit.
                            cb = Math.Round((255 * cb + 127.5) * common);     // value bqetwqeen 0 and 255
                            cr = Math.Round((255 * cr + 127.5) * common);     // value bqetwqeen 0 and 255
                            break;
                    }

                    colrData.d1 = (int)Y;      // Luminance	    // Note :  It seems that Red and Blue (d0 and d2) are swapped, but trust me, I compared to HDMI 2 specs ;-) 
                    colrData.d0 = (int)cb;     // Blue Difference 				
                    colrData.d2 = (int)cr;     // Red Difference 
                    break;
            }

            // A color space not listed in the switch leaves colrData without any channel assigned
            // here.
            return colrData;
        }

        /// <summary>
        /// Applies a 3x3 matrix in place; all three results are computed before any argument is
        /// overwritten, so each row uses the original X, Y and Z.
        /// </summary>
        public void ConvertXYZtoRGBColor(ref double X, ref double Y, ref double Z)
        {
            double xyzScr = 3.241 * X - 1.5374 * Y - 0.4986 * Z;
            double xyzScg = -0.9692 * X + 1.876 * Y + 0.0416 * Z;
            double xyzScb = 0.0556 * X - 0.204 * Y + 1.057 * Z;
            X = xyzScr;
            Y = xyzScg;
            Z = xyzScb;
        }

        /// <summary>
        /// Applies a separate gain and offset to each channel, in place.
        /// </summary>
        public void RescaleRGBColorsForCIEColorSPace(ref double r, ref double g, ref double b)
        {
            r = 5.87 * r - 2.426;
            g = 2.98 * g - 1.03;
            b = 2.1476 * b - 0.204;
        }

        /// <summary>
        /// Applies a piecewise transfer curve to r, g and b in place. Values near zero are scaled
        /// by 4.5, and larger magnitudes follow the 0.45 power curve mirrored for negatives, e.g.
        /// 0.01 gives 0.045 and 0.5 gives about 0.7055.
        /// </summary>
        private void ConvertLinearRGBToNonLinearRGB(ref double r, ref double g, ref double b)
        {
            double val = 0;
            // Each pass loads the next channel into val and writes the previous pass's result back
            // to the previous channel; the last result is stored after the loop.
            for (int i = 0; i < 3; i++)
            {
                switch (i)
                {
                    case 0: val = r;
                        break;
                    case 1: r = val;
                            val = g;
                        break;
                    case 2: g = val;
                            val = b;
                        break;
                }

                if (val <= -0.018)
                {
                    val = (-1.099) * Math.Pow(-val, 0.45) + 0.099;
                }
                else if (val > 0.018)
                {
                    val = (1.099) * Math.Pow(val, 0.45) - 0.099;
                }
                else
                {
                    val = (4.5) * val;
                }
            }
            // Stores the third transformed value, which no case inside the loop writes back.
            b = val;
        }

        /// <summary>
        /// Maps 0..1 linearly onto min..mid for the lower half and mid..max for the upper half,
        /// adding 0.5 before the cast truncates so non-negative results round. Example: val 0.25,
        /// min 0, mid 128 gives 64.5, which becomes 64.
        /// </summary>
        private Int32 Rescale(double val, int min, int max, int mid)
        {
            if (val <= 0.5)
            {
                return (Int32)(2 * val * (mid - min) + min + 0.5);
            }
            else
            {
                return (Int32)(2 * (val - 0.5) * (max - mid) + mid + 0.5);
            }
        }

        /// <summary>
        /// Runs the check with rightOrder false and discards the extracted hsync string.
        /// </summary>
        public bool CheckTransitions(string line)
        {
            return CheckTransitions(line, false, out string bl);
        }

        /// <summary>
        /// Extracts one hsync and one vsync character per 10-bit pixel, then counts vsync changes.
        /// allowedTrans is 0, so any counted change returns false with hSync set to "". Otherwise
        /// hSync receives the hsync string. With rightOrder true, the scan stops at the first
        /// undecodable pixel; otherwise such pixels are skipped.
        /// </summary>
        public bool CheckTransitions(string line, bool rightOrder, out string hSync)
        {
            int foundTrans = 0;
            int allowedTrans = 0;

            // Both strings have one character per complete 10-character pixel: '0', '1', or 'E'
            // when the pixel matches neither a control word nor a usable TERC4 word.
            GetHsyncVSyncValues(line, out string hsync, out string vsync);
            char previous_vsync = vsync[0];
            for (int i = 0; i < vsync.Length; i++)
            {
                if (vsync[i] == 'E')
                {
                    if (rightOrder)
                        break;
                    else
                        continue;
                }
                // A change counts only if the entry two positions later is not 'E', and
                // previous_vsync moves only when a change is counted.
                if ((previous_vsync != vsync[i]) && (vsync[i + 2] != 'E'))
                {
                    previous_vsync = vsync[i];
                    foundTrans++;
                }
            }

            hSync = "";
            // Any vsync change inside the line fails the check.
            if (foundTrans > allowedTrans)
                return false;

            hSync = hsync;
            return true;
        }

        /// <summary>
        /// Splits the line into 10-character pixels and decodes each one; a trailing partial pixel
        /// is ignored.
        /// </summary>
        private void GetHsyncVSyncValues(string line, out string hsync, out string vsync)
        {
            hsync = "";
            vsync = "";
            for (int i = 0; i < line.Length / 10; i++)
            {
                string pixHsync, pixVsync;
                string pixel = line.Substring(i * 10, 10);
                GetHSyncVSyncFromPixel(pixel, out pixHsync, out pixVsync);
                hsync = hsync + pixHsync;
                vsync = vsync + pixVsync;
            }
        }

        /// <summary>
        /// Tries the four control words first and falls back to TERC4 only when they give 'E'.
        /// </summary>
        private void GetHSyncVSyncFromPixel(string pixel, out string hsync, out string vsync)
        {
            GetHsyncVSyncFromControlPeriodCoding(pixel, out hsync, out vsync);
            if (hsync == "E")
            {
                GetHsyncVSyncFromTerc4(pixel, out hsync, out vsync);
            }
        }

        /// <summary>
        /// Recognises the same four literals as DecodeControlPeriod: bit 1 of the control value
        /// becomes vsync and bit 0 becomes hsync; anything else gives 'E' for both.
        /// </summary>
        public void GetHsyncVSyncFromControlPeriodCoding(string line, out string hsync, out string vsync)
        {
            switch (line)
            {
                case "0010101011": vsync = "0"; hsync = "0";
                    break;
                case "1101010100": vsync = "0"; hsync = "1";
                    break;
                case "0010101010": vsync = "1"; hsync = "0";
                    break;
                case "1101010101": vsync = "1"; hsync = "1";
                    break;
                default: vsync = "E"; hsync = "E";
                    break;
            }
        }

        /// <summary>
        /// Takes hsync from bit 0 and vsync from bit 1 of the TERC4 index found in the reversed
        /// table; an unmatched word gives 'E'.
        /// </summary>
        public void GetHsyncVSyncFromTerc4(string terc4, out string hsync, out string vsync)
        {
            int code = Terc4Decoding(terc4);
            switch (code)
            {
                case 0: hsync = "0"; vsync = "0";
                    break;
                case 1: hsync = "1"; vsync = "0";
                    break;
                case 2: hsync = "0"; vsync = "1";
                    break;
                case 3: hsync = "1"; vsync = "1";
                    break;
                case 4: hsync = "0"; vsync = "0";
                    break;
                case 5: hsync = "1"; vsync = "0";
                    break;
                case 6: hsync = "0"; vsync = "1";
                    break;
                case 7: hsync = "1"; vsync = "1";
                    break;
                // Index 8 reports 'E' like an unmatched word, so GetHSyncVSyncFromPixel passes 'E'
                // on for it.
                case 8: hsync = "E"; vsync = "E";
                    break;
                case 9: hsync = "1"; vsync = "0";
                    break;
                case 10: hsync = "0"; vsync = "1";
                    break;
                case 11: hsync = "1"; vsync = "1";
                    break;
                case 12: hsync = "0"; vsync = "0";
                    break;
                case 13: hsync = "1"; vsync = "0";
                    break;
                case 14: hsync = "0"; vsync = "1";
                    break;
                case 15: hsync = "1"; vsync = "1";
                    break;
                default: hsync = "E"; vsync = "E";
                    break;
            }
        }
    }
}
