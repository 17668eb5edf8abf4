/*
 * Turns pattern and sequence text files into byte streams and descriptions of MIPI blocks for a
 * pattern instrument. ReadFile loads a pattern file and splits it into LP and HS parts, while
 * ReadSequence reads a sequence file of frequencies, named blocks and a sending order. Each block
 * entry becomes a MipiBlockDescription through LoadData, GenerateBlock, GenerateShortBlock or
 * ParseLpToken, and most of these read hex data with ParseDataFormat1. Shared state matters:
 * ReadFile overwrites the stored LP and HS patterns on every call, and m_LsbFirst, set by
 * ReadSequence or ParseLpDataFormat, later decides how FillData pads short lanes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelbeRen.ValiFrame.Base;
using System.Globalization;
using System.Text;



namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Holds the lane count of each bus and the last patterns read, and parses data files for those
    /// buses; one instance can serve several reads in a row, but each read replaces the stored
    /// patterns.
    /// </summary>
    public class PatternParser
    {
        /// <summary>
        /// LP and HS parts of the last file that ReadFile loaded, filled by SeparatePattern; for a
        /// simple file both hold the same text.
        /// </summary>
        protected string m_HsPattern, m_LpPattern;
        /// <summary>
        /// Only read in this class and never assigned here, so it keeps its default of 0 and every
        /// lookup through it uses the first bus in m_Channels.
        /// </summary>
        private int m_ActualBus;
        /// <summary>
        /// Lane count of each bus; LoadData adds these up to get the full bus width and hands data
        /// files to buses by matching these counts.
        /// </summary>
        protected int[] m_Channels;

        /// <summary>
        /// Default ULP entry states, two characters per LP state; spaces are removed before use,
        /// and a block named "ULPEntry" replaces it.
        /// </summary>
        protected const string UlpsSequence = "111000 0100 0100 0100 0100 1000 1000 1000 1000 0100";

        /// <summary>
        /// Eight parity masks over the 24 bits of a packet header, one per ECC bit from bit 7 down;
        /// with the first two masks at zero, ECC bits 7 and 6 always come out as 0.
        /// </summary>
        protected int[] m_Ecc = new int[]
		{
			0, 
            0, 
            0xFCEF, 
            0xF003DF, 
            0x8EE3B8, 
            0x6D9A74, 
            0x5B55F2, 
            0xB72CF1
		};

        /// <summary>
        /// Set to true by SeparatePattern when the file has no "Format" header or no ':' sections;
        /// it is not set back to false in this class.
        /// </summary>
        public bool IsSimpleFile = false;
        /// <summary>
        /// Bit order used when FillData picks a padding byte; set by ReadSequence and
        /// ParseLpDataFormat before data files are loaded.
        /// </summary>
        bool m_LsbFirst = false;

        /// <summary>
        /// Builds a parser for a single bus with the given lane count.
        /// </summary>
        public PatternParser(int channels)
        {
            m_Channels = new int[] { channels };
            Byte[] data = new Byte[4] { 0x05, 0x29, 0x00, 0x00 };
            data[3] = (byte)CalculateEcc(data);
        }
        /// <summary>
        /// Builds a parser for one bus per array entry; a null array gives one single-lane bus.
        /// </summary>
        public PatternParser(int[] channels)
        {
            if (channels == null)
            {
                m_Channels = new int[] { 1 };
            }
            else
            {
                m_Channels = channels;
            }
            Byte[] data = new Byte[4] { 0x05, 0x29, 0x00, 0x00 };
            data[3] = (byte)CalculateEcc(data);
        }
        /// <summary>
        /// Returns the HS part that the last ReadFile stored, or null if no file has been read yet.
        /// </summary>
        public string GetHsDataString()
        {
            return m_HsPattern;
        }
        /// <summary>
        /// Returns the LP part that the last ReadFile stored, or null if no file has been read yet.
        /// </summary>
        public string GetLpDataString()
        {
            return m_LpPattern;
        }
        /// <summary>
        /// Reads a pattern file into a single line and returns it, with each line trimmed and
        /// followed by one space, so "01 02" over two lines gives "01 02 ". As a side effect it
        /// refreshes the stored LP and HS patterns, which happens on every data file that
        /// ReadSequence loads.
        /// </summary>
        public string ReadFile(string filename)
        {
            string ret = "";
            if (File.Exists(filename) == true)
            {
                StreamReader fs = new StreamReader(filename);

                while (fs.EndOfStream == false)
                {
                    string line = fs.ReadLine();
                    // Lines that start with '#' are comments and are dropped; a '#' after leading
                    // spaces is not treated as a comment, because the check runs before Trim.
                    if (line.StartsWith("#") == false)
                    {
                        ret += line.Trim() + " ";
                    }
                }
                fs.Close();
                // The joined text, including its trailing space, is split into the LP and HS parts
                // here.
                SeparatePattern(ret);
            }
            else
            {
                throw new Exception("Could not load file \"" + filename + "\", because it does not exist.");
            }

            return ret;
        }


        /// <summary>
        /// Splits a joined pattern text into its LP and HS sections. Text without a "Format" header
        /// is used whole for both.
        /// </summary>
        void SeparatePattern(string bytes)
        {
            m_LpPattern = "";
            m_HsPattern = "";
            // The format style is not specified so far, therefore the LP patterns are only joined
            if (bytes.StartsWith("Format"))
            {
                // A ':' starts each section, so "Format:L1:01 02:H1:AA " gives LP "L1:01 02:" and
                // HS "H1:AA :"; the leading "Format" token belongs to neither part.
                string[] tokens = bytes.Split(':');
                // "Format" with no ':' anywhere has no sections, so the whole text is used as a
                // simple pattern.
                if (tokens.Length == 1)
                {
                    this.IsSimpleFile = true;
                    m_HsPattern = bytes;
                    m_LpPattern = bytes;
                    return;
                }

                // Both flags start false, so tokens before the first section marker are dropped;
                // after that, each token goes to the section whose marker was seen last.
                bool isLp = false;
                bool isHs = false;
                for (int i = 0; i < tokens.Length; i++)
                {
                    // Only the first character decides the marker: any token starting with 'L'
                    // switches to LP and any token starting with 'H' switches to HS, even a data
                    // token.
                    if (tokens[i].StartsWith("L"))
                    {
                        isLp = true;
                        isHs = false;
                    }
                    else if (tokens[i].StartsWith("H"))
                    {
                        isLp = false;
                        isHs = true;
                    }

                    if (isLp)
                    {
                        m_LpPattern += tokens[i] + ":";
                    }
                    if (isHs)
                    {
                        m_HsPattern += tokens[i] + ":";
                    }

                }
            }
            else
            {
                IsSimpleFile = true;
                m_HsPattern = bytes;
                m_LpPattern = bytes;
            }

        }

        private byte[][] ParseHsDataFormat2(int channels, string hsData)
        {
            string[] tokens = hsData.Split(':');
            List<string> blocks = new List<string>();
            List<byte[]> values = new List<byte[]>();

            for (int i = 0; i < tokens.Length; i++)
            {
                if (tokens[i].StartsWith("B"))
                {
                    i++;
                    if (i < tokens.Length)
                    {
                        blocks.Add(tokens[i]);
                    }
                    else
                    {
                        break;
                    }
                }
            }


            return values.ToArray();
        }
        /// <summary>
        /// Converts LP escape text into a string of LP states with two characters per state. "LP"
        /// tokens are copied as states, and runs of hex bytes are spread into per-bit state pairs.
        /// It returns the concatenated states, for example "LP11 LP01N2" gives "110101".
        /// </summary>
        public string ParseLpDataFormat(bool lsbFirst, string data)
        {
            m_LsbFirst = lsbFirst;
            // Spaces, tabs, commas and semicolons all separate tokens; the empty tokens left by
            // repeated separators are skipped below.
            string[] tokens = data.Split(',', ';', ' ', '\t');
            StringBuilder sb = new StringBuilder();
            // A one-channel buffer lets ParseDataFormat1 collect every byte into a single list in
            // input order.
            List<byte>[] values = new List<byte>[1];
            values[0] = new List<byte>();
            List<string> blocks = new List<string>();

            foreach (string token in tokens)
            {
                if (token == "")
                {
                    continue;
                }
                // An "LP" token ends the pending hex run, so that run is turned into states first,
                // which keeps data bytes and LP states in file order.
                if (token.StartsWith("LP"))
                {
                    if (blocks.Count > 0)
                    {
                        ParseDataFormat1(1, values, blocks.ToArray());
                        for (int j = 0; j < values[0].Count; j++)
                        {
                            byte val = values[0][j];
                            // Each bit becomes one state pair, "10" for a 1 and "01" for a 0. Byte
                            // 0x01 sent MSB first gives seven "01" pairs and then "10"; sent LSB
                            // first it gives "10" and then seven "01" pairs.
                            if (lsbFirst)
                            {
                                byte temp = 1;
                                do
                                {
                                    if ((val & temp) == 0)
                                    {
                                        sb.Append("01");
                                    }
                                    else
                                    {
                                        sb.Append("10");
                                    }
                                    // temp is a byte, so shifting 0x80 left wraps to 0 and ends
                                    // the loop after exactly eight bits.
                                    temp <<= 1;
                                }
                                while (temp > 0);
                            }
                            else
                            {
                                byte temp = 0x80;
                                do
                                {
                                    if ((val & temp) == 0)
                                    {
                                        sb.Append("01");
                                    }
                                    else
                                    {
                                        sb.Append("10");
                                    }
                                    temp >>= 1;
                                }
                                while (temp > 0);
                            }
                        }
                        // Both buffers are emptied so that the next hex run starts fresh and the
                        // same bytes are not encoded twice.
                        values[0].Clear();
                        blocks.Clear();
                    }
                    // "LPxxN<count>" repeats the two-character state xx, so "LP01N3" appends
                    // "010101"; int.Parse throws on a count that is not a number.
                    if (token.Length > 4 && token[4] == 'N')
                    {
                        int value = int.Parse(token.Substring(5));
                        for (int i = 0; i < value; i++)
                        {
                            sb.Append(token.Substring(2, 2));
                        }
                    }
                    else
                    {
                        // The token length includes the "LP" prefix, which is even, so this checks
                        // that the states after it come in whole pairs: "LP0110" is accepted and
                        // "LP011" throws.
                        if (token.Length % 2 != 0)
                        {
                            throw new Exception("Invalid data format for LP. Syntax LP0100.. with two numbers for one state");
                        }
                        sb.Append(token.Substring(2));
                    }

                }
                else
                {
                    blocks.Add(token);
                }
            }
            // Hex bytes after the last LP token are encoded here. Each bit's pair is followed by
            // an extra "00" state, so one byte adds 32 characters instead of the 16 that a run
            // before an LP token adds.
            if (blocks.Count > 0)
            {

                ParseDataFormat1(1, values, blocks.ToArray());
                for (int j = 0; j < values[0].Count; j++)
                {
                    byte val = values[0][j];
                    if (lsbFirst)
                    {
                        byte temp = 1;
                        do
                        {
                            if ((val & temp) == 0)
                            {
                                sb.Append("01");
                            }
                            else
                            {
                                sb.Append("10");
                            }
                            sb.Append("00");
                            temp <<= 1;
                        }
                        while (temp > 0);
                    }
                    else
                    {
                        byte temp = 0x80;

                        do
                        {
                            if ((val & temp) == 0)
                            {
                                sb.Append("01");
                            }
                            else
                            {
                                sb.Append("10");
                            }
                            sb.Append("00");
                            temp >>= 1;
                        }
                        while (temp > 0);
                    }
                }
                values[0].Clear();
                blocks.Clear();
            }


            return sb.ToString();
        }

        /// <summary>
        /// Parses a user defined data stream, to retrieve an array of byte arrays for each channel
        /// </summary>
        /// <param name="channels">number of channels in the used bus</param>
        /// <param name="data">syntax: dd, dd:ddxdd..</param>
        public byte[][] ParseDataFormat1(int channels, string data)
        {
            // Returns one byte array per channel, with bytes dealt out in turn across channels.
            // With 2 channels, "01 02 03" gives {01, 03} and {02}.
            string[] tokens = data.Split(',', ';', ' ', '\t');
            List<byte>[] values = new List<byte>[channels];
            for (int i0 = 0; i0 < channels; i0++)
            {
                values[i0] = new List<byte>();
            }

            // Empty input, or input whose first token is empty, returns one empty array per
            // channel instead of parsing.
            if (tokens.Length == 0 || tokens[0].Length == 0)
            {
                byte[][] ret1 = new byte[channels][];
                for (int i1 = 0; i1 < channels; i1++)
                {
                    ret1[i1] = values[i1].ToArray();
                }
                return ret1;
            }

            ParseDataFormat1(channels, values, tokens);

            byte[][] ret = new byte[channels][];
            for (int i = 0; i < channels; i++)
            {
                ret[i] = values[i].ToArray();
            }
            return ret;
        }
        /// <summary>
        /// Adds the bytes described by the string tokens to the per-channel lists, cycling the
        /// channel index. Supported forms are a single hex byte, "AAxBB" (a range spread across
        /// channels), "AAcBB" (a range where each value goes to all channels), "AAN&lt;n&gt;" (a
        /// byte repeated n times), "AAS&lt;n&gt;" (a byte repeated over the bus width) and runs of
        /// uppercase hex pairs. The channel index starts at 0 on every call.
        /// </summary>
        public void ParseDataFormat1(int channels, List<byte>[] bytes, string[] sbytes)
        {
            {
                int chan = 0;
                for (int i = 0; i < sbytes.Length; i++)
                {
                    string value = sbytes[i];
                    value = value.Trim();
                    if (value.Length == 0)
                    {
                        continue;
                    }
                    // An optional "0x" prefix is removed before the length tests, so "0x1F" is
                    // read as the single byte "1F".
                    if (value.StartsWith("0x"))
                    {
                        value = value.Substring(2);
                    }
                    // Single byte
                    if (value.Length <= 2)
                    {
                        // Any parse failure is rethrown with the token text added, so the caller
                        // sees which entry was bad.
                        try
                        {
                            bytes[chan].Add(byte.Parse(value, System.Globalization.NumberStyles.HexNumber));
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(value + " is not a valid pattern descriptor. " + ex.Message);
                        }
                        // Wraps the channel index to 0 after the last channel, which makes the
                        // lists take bytes in turn.
                        chan++;
                        if (chan >= channels)
                        {
                            chan = 0;
                        }
                    }
                    else if (value.Length > 2)
                    {
                        // "AAxBB" adds every value from AA to BB, counting down when AA is larger,
                        // and moves to the next channel after each value. With 2 channels, "00x03"
                        // gives channel 0 the bytes 00 and 02 and channel 1 the bytes 01 and 03.
                        if (value[2] == 'x' && value.Length == 5)
                        {
                            int start = byte.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                            int end = byte.Parse(value.Substring(3), System.Globalization.NumberStyles.HexNumber);
                            if (start < end)
                            {
                                for (int k = start; k <= end; k++)
                                {
                                    bytes[chan].Add((byte)k);
                                    chan++;
                                    if (chan >= channels)
                                    {
                                        chan = 0;
                                    }
                                }
                            }
                            else
                            {
                                for (int k = start; k >= end; k--)
                                {
                                    bytes[chan].Add((byte)k);
                                    chan++;
                                    if (chan >= channels)
                                    {
                                        chan = 0;
                                    }
                                }
                            }
                        }
                        // "AAcBB" gives each value in the range to every channel before moving on.
                        // The inner loop starts at the current channel, so only for the first
                        // value can a channel filled earlier in the round be left out; after that,
                        // chan is 0.
                        if (value[2] == 'c' && value.Length == 5)
                        {
                            int start = byte.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                            int end = byte.Parse(value.Substring(3), System.Globalization.NumberStyles.HexNumber);
                            if (start < end)
                            {
                                for (int k = start; k <= end; k++)
                                {
                                    for (; chan < channels; chan++)
                                    {
                                        bytes[chan].Add((byte)k);
                                    }
                                    chan = 0;
                                }
                                chan = 0;
                            }
                            else
                            {
                                for (int k = start; k >= end; k--)
                                {
                                    for (; chan < channels; chan++)
                                    {
                                        bytes[chan].Add((byte)k);
                                    }
                                    chan = 0;
                                }
                                chan = 0;
                            }
                        }
                        // dsN<num> or dNsN<num>
                        else if (value[2] == 'N')
                        {
                            // The count after 'N' is decimal while the byte before it is hex, so
                            // "FFN4" with 2 channels gives each channel two 0xFF bytes.
                            int value1 = int.Parse(value.Substring(3));
                            byte pre = byte.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                            for (int i1 = 0; i1 < value1; i1++)
                            {
                                bytes[chan].Add((byte)pre);
                                chan++;
                                if (chan >= channels)
                                {
                                    chan = 0;
                                }
                            }
                        }
                        // dsS<num> or dNsS<num>
                        else if (value[2] == 'S')
                        {
                            // The count is decimal. Each repetition writes the byte once per lane
                            // of the current bus, and the channel index is reset afterwards.
                            int value1 = int.Parse(value.Substring(3));
                            byte pre = byte.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                            for (int i1 = 0; i1 < value1; i1++)
                            {
                                // First try repeat signal in the whole bus (if range is regarding to the bus size)
                                if (channels == m_Channels[m_ActualBus])
                                {
                                    // If the channel count equals the bus width, each repetition
                                    // puts one copy of the byte on every channel.
                                    chan = 0;
                                    for (; chan < m_Channels[m_ActualBus]; chan++)
                                    {
                                        bytes[chan].Add((byte)pre);
                                    }
                                }
                                // Otherwise try repeat each signal of the bus
                                else
                                {
                                    // If the widths differ, the bus-width copies are dealt
                                    // round-robin over the channels, starting from channel 0 for
                                    // each repetition.
                                    chan = 0;
                                    for (int c = 0; c < m_Channels[m_ActualBus]; c++)
                                    {
                                        bytes[chan].Add((byte)pre);
                                        chan++;
                                        if (chan >= channels)
                                        {
                                            chan = 0;
                                        }
                                    }
                                }
                                chan = 0;
                            }
                            // Skips the end of the loop body, as the channel index has already
                            // been reset for the next token.
                            continue;
                        }
                        else
                        {
                            // defined command signal found and written
                            while (value.Length >= 2 && ((value[0] >= '0' && value[0] <= '9') || (value[0] >= 'A' && value[0] <= 'F')) &&
                ((value[1] >= '0' && value[1] <= '9') || (value[1] >= 'A' && value[1] <= 'F')))
                            {
                                // Takes the leading pair of hex digits as one byte, so "0A1B2C"
                                // adds 0A, 1B and 2C to successive channels; the loop stops at the
                                // first pair that is not uppercase hex.
                                bytes[chan].Add(byte.Parse(value.Substring(0, 2), System.Globalization.NumberStyles.HexNumber));
                                chan++;
                                if (chan >= channels)
                                {
                                    chan = 0;
                                }
                                value = value.Substring(2).Trim();
                                // Continue with further commands
                            }
                        }
                    }


                }
            }

        }

        /// <summary>
        /// Reads the mipi sequencer file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public MipiSequence ReadSequence(bool lsbFirst, bool manualLpFraming, string filename, double hsFrequency, double lpFrequency, int[] busLayout)
        {
            // Parses a sequence file. The keywords hsfreq, lpfreq and lpfreqdiv set rates,
            // "blocks" defines named blocks, and "sequence" gives their order, loops and the
            // loop-back point. The bit order is stored first because LoadData, called while blocks
            // are read, pads lanes according to it.
            m_LsbFirst = lsbFirst;
            string seq = "";
            MipiSequence ret = new MipiSequence();
            List<MipiBlockDescription> blockDescriptions = new List<MipiBlockDescription >();
            List<MipiBlock> blocks = new List<MipiBlock>();
            // A positive argument always wins over the file. Without one, 1 GHz HS and 10 MHz LP
            // are assumed until the file sets a value.
            if (hsFrequency <= 0)
            {
                ret.HsFrequency = 1e9;
            }
            else
            {
                ret.HsFrequency = hsFrequency;
            }
            if (lpFrequency <= 0)
            {
                ret.LpFrequency = 10e6;
            }
            else
            {
                ret.LpFrequency = lpFrequency;
            }
            // The number of HS unit intervals per LP state, for example 1e9 / 10e6 = 100. All LP
            // lengths below are multiplied by it.
            int oversample = (int)Math.Round(ret.HsFrequency / ret.LpFrequency);

            if (File.Exists(filename) == true)
            {
                StreamReader fs = new StreamReader(filename);

                while (fs.EndOfStream == false)
                {
                    string line = fs.ReadLine();
                    if (line.StartsWith("#") == false)
                    {
                        // Lines are kept with their newline so that '\n' can split entries just
                        // like ':' and ';'.
                        seq += line + "\n";
                    }
                }
                fs.Close();
            }
            else
            {
                throw new System.IO.IOException("Sequence file " + filename + " not found!");
            }

            // After this split, a keyword, a block name, a block's comma list and each sequence
            // entry are separate tokens, so "A: LP11, BL10;" gives "A" and " LP11, BL10".
            string[] tokens = seq.Split(':', '\n', ';');
            for (int i = 0; i < tokens.Length; i++)
            {
                string val = tokens[i];
                // Keyword tokens are trimmed of spaces and tabs only, and compared without case.
                string sval = ((string)val).Trim(' ', '\t');
                if (sval == "")
                {
                    continue;
                }
                if (sval.ToLower() == "hsfreq")
                {
                    if (hsFrequency<=0)
                    {
                        // The keyword's value is the next token. VFValue.Parse turns it into a
                        // parameter whose Value is the frequency, and i++ below skips that token.
                        ret.HsFrequency = ((VFParameter<double>)TelbeRen.ValiFrame.Base.VFValue.Parse(tokens[i+1])).Value;
                    }
                    // The oversample factor is recomputed even when the argument overrode the file
                    // value, so it always matches the rates in use.
                    oversample = (int)Math.Round(ret.HsFrequency / ret.LpFrequency);
                    i++;
                }
                else if (sval.ToLower() == "lpfreq")
                {
                    if (lpFrequency <= 0)
                    {
                        ret.LpFrequency = ((VFParameter<double>)TelbeRen.ValiFrame.Base.VFValue.Parse(tokens[i + 1])).Value;
                    }
                    oversample = (int)Math.Round(ret.HsFrequency / ret.LpFrequency);
                    i++;
                }
                else if (sval.ToLower() == "lpfreqdiv")
                {
                    if (lpFrequency <= 0)
                    {
                        // The LP rate is derived from the HS rate known at this point: with HS at
                        // 1e9 and divider 8, LP is 125e6 and oversample is 8. An hsfreq entry
                        // after lpfreqdiv does not change this LP rate.
                        ret.LpFrequency = ret.HsFrequency / ((VFParameter<double>)TelbeRen.ValiFrame.Base.VFValue.Parse(tokens[i + 1])).Value;
                    }
                    oversample = (int)Math.Round(ret.HsFrequency / ret.LpFrequency);
                    i++;
                }
                else if (sval.ToLower() == "blocks")
                {
                    // Reads pairs of a block name and its description list until the "sequence"
                    // keyword. If that keyword never follows, tokens[i] runs past the end and
                    // throws.
                    while (true)
                    {
                        bool pureHs = true;
                        i++;
                        sval = ((string)tokens[i]).Trim(' ', '\t');
                        if (sval.ToLower() == "sequence")
                        {
                            // Steps back so the outer loop sees "sequence" again and handles the
                            // sequence section.
                            i--;
                            break;
                        }
                        // Empty tokens come from a line break right after a ';', and they are
                        // skipped.
                        if (sval == "")
                        {
                            continue;
                        }
                        var blockDescription = new MipiBlockDescription();
                        // Blocks are created with the lane count of the first bus.
                        var block = new MipiBlock(m_Channels[0]);
                        int total = 0;

                        block.Name = sval;
                        i++;
                        // Read until ';'
                        sval = tokens[i];
                        // Comma-separated descriptions fill one block. total adds up the block
                        // length in HS unit intervals and is stored as TotalLength.
                        string[] tokens1 = sval.Split(',');
                        for (int j1 = 0; j1 < tokens1.Length; j1++)
                        {
                            string value = ((string)tokens1[j1]).Trim();

                            // B"file" or B"file1|2>file2" loads HS data for all buses interleaved.
                            // The length in unit intervals per lane is bytes * 8 / lanes, so 400
                            // bytes on 4 lanes gives 800.
                            if (value.StartsWith("B\""))
                            {
                                blockDescription.DescriptionType = MipiDataTypeE.HsData;
                                blockDescription.Data = LoadData(value, filename);
                                blockDescription.Filename = value;
                                blockDescription.Number = (int)(blockDescription.Data.Length * 8 / m_Channels[m_ActualBus]);
                                total += blockDescription.Number;
                                blockDescription.ContinousClock = true;
                            }

                            else if (value.StartsWith("C") && value.EndsWith("\""))
                            {
                                blockDescription.DescriptionType = MipiDataTypeE.HsData;
                                // C<dt>"file": the two hex digits after 'C' are the data type, and
                                // the text from index 4 on, stripped of quotes and spaces, is the
                                // payload file.
                                string dataType = value.Substring(1, 2);
                                string packageFilename = value.Substring(4).Trim(new char[] { '"', ' ' });
                                if (Path.IsPathRooted(packageFilename) == false)
                                {
                                    // A relative payload path is resolved against the sequence
                                    // file's directory.
                                    packageFilename = Path.GetDirectoryName(filename) + "\\" + packageFilename;
                                }
                                string POs = ReadFile(packageFilename);
                                // The payload is read as a single channel and then wrapped into a
                                // long packet, so 10 payload bytes become 16 bytes and 128 / lanes
                                // unit intervals.
                                byte[][] pdata = ParseDataFormat1(1, POs);

                                byte[] packet = GenerateBlock(HexToByte(dataType)[0], pdata[0]);
                                blockDescription.Data = packet;
                                blockDescription.Filename = packageFilename;
                                blockDescription.Number = (int)(packet.Length * 8 / m_Channels[m_ActualBus]);
                                total += blockDescription.Number;
                                blockDescription.ContinousClock = true;
                            }
                            else if (value.StartsWith("C") && value.Length == 7)
                            {
                                blockDescription.DescriptionType = MipiDataTypeE.HsData;
                                // C plus six hex digits is a short packet: 3 bytes plus ECC give 4
                                // bytes, which is 32 / lanes unit intervals, or 8 on 4 lanes.
                                byte[] datatype = GenerateShortBlock(HexToByte(value.Substring(1)));
                                blockDescription.Data = datatype;
                                blockDescription.Number = (int)(datatype.Length * 8 / m_Channels[m_ActualBus]);
                                total += blockDescription.Number;
                                blockDescription.ContinousClock = true;
                            }
                            // Parse LP signal container
                            else if (value.ToLower().StartsWith("lp"))
                            {
                                // LP entries add their length themselves through the ref total,
                                // and any LP content marks the block as not pure HS.
                                ParseLpToken(value, ref blockDescription, ref total, lsbFirst, Path.GetDirectoryName(filename), manualLpFraming, ret.LpFrequency, ret.HsFrequency, MipiChannelE.All);
                                pureHs = false;
                            }
                            // Parse ULP special sequence container
                            else if (value.ToLower().StartsWith("ulp"))
                            {
                                if (value.Substring(3).ToLower().StartsWith("entry"))
                                {
                                    blockDescription.DescriptionType = MipiDataTypeE.UlpEntry;
                                    // The built-in ULP entry states are used unless an earlier
                                    // block named exactly "ULPEntry" exists; in that case that
                                    // block's LP state strings are joined and used instead. Blocks
                                    // defined later are not searched.
                                    string ulps = UlpsSequence.Replace(" ", "");
                                    foreach (MipiBlock block1 in blocks)
                                    {
                                        if (block1.Name == "ULPEntry")
                                        {
                                            ulps = "";
                                            foreach (MipiBlockDescription desc in block1.Descriptions)
                                            {
                                                if (desc.LpStates != null)
                                                {
                                                    ulps += desc.LpStates;
                                                }
                                            }
                                            break;
                                        }
                                    }

                                    blockDescription.LpStates = ulps;

                                    // Two characters make one LP state, so a 20-character sequence
                                    // with oversample 100 gives 10 * 100 = 1000 unit intervals.
                                    blockDescription.Number = ulps.Length / 2 * oversample;
                                    total += blockDescription.Number;
                                }

                                else if (value.Substring(3).ToLower().StartsWith("exit"))
                                {
                                    blockDescription.DescriptionType = MipiDataTypeE.UlpExit;
                                    blockDescription.LpCoding = MipiLpCodingE.Lp10;
                                    // ULP exit must be the only entry in its block: an earlier
                                    // entry in this block, or any comma-separated sibling, throws.
                                    if (blockDescriptions.Count > 0 || tokens1.Length > 1)
                                    {
                                        throw new Exception("ULP Exit is not allowed to be combined in one block with other states");
                                    }
                                    // "ulpexit" is 7 characters; digits after it give the state
                                    // count, and 500 is used when none are given. Number stays in
                                    // LP states, and only total is scaled by oversample.
                                    if (value.Length > 7)
                                    {
                                        blockDescription.Number = int.Parse(value.Substring(7));
                                    }
                                    else
                                    {
                                        blockDescription.Number = 500;
                                    }
                                    total += blockDescription.Number * oversample;
                                }
                                else
                                {
                                    throw new Exception("Wrong sequence format for ULP sequence (\"" + value + "\").");
                                }
                            }
                            // Parse Blanking container
                            else if (value.ToLower().StartsWith("bl"))
                            {
                                int cnt = 0;
                                // "BL<n>" is a blanking packet of n bytes; a count that is not an
                                // integer throws.
                                if (!int.TryParse(value.Substring(2), out cnt))
                                {
                                    throw new Exception("Could not read length of blanking packet in (\"" + value + "\").");
                                }

                                blockDescription.DescriptionType = MipiDataTypeE.HsBlankingPacket;
                                blockDescription.Number = cnt;
                                // Adds n bytes plus 6 more, counted in bits: BL10 adds 128.
                                total += (cnt + 6) * 8;
                                blockDescription.ContinousClock = true;
                            }

                            else if (value.ToLower().Equals("initialskewcal"))
                            {
                                // Skew calibration entries must stand alone in their block and add
                                // nothing to total here.
                                if (blockDescriptions.Count > 0 || tokens1.Length > 1)
                                {
                                    throw new Exception("InitialSkewCal is not allowed to be combined in one block with other states");
                                }
                                blockDescription.DescriptionType = MipiDataTypeE.InitialSkewCal;
                                blockDescription.ContinousClock = true;
                            }
                            else if (value.ToLower().Equals("periodicskewcal"))
                            {
                                if (blockDescriptions.Count > 0 || tokens1.Length > 1)
                                {
                                    throw new Exception("PeriodicSkewCal is not allowed to be combined in one block with other states");
                                }
                                blockDescription.DescriptionType = MipiDataTypeE.PeriodicSkewCal;
                                blockDescription.ContinousClock = true;
                            }
                            else
                            {
                                throw new Exception("invalid block description was found (\"" + value + "\").");
                            }
                            blockDescriptions.Add(blockDescription);
                        }
                        // blockDescriptions is reused for every block, so it is copied into the
                        // block and then cleared; this also makes the stand-alone checks above
                        // look only at the current block.
                        block.Descriptions = blockDescriptions.ToArray();
                        block.TotalLength = total;
                        block.PureHs = pureHs;
                        blockDescriptions.Clear();
                        blocks.Add(block);
                    }
                    ret.Blocks = blocks.ToArray();
                }
                else if (sval.ToLower() == "sequence")
                {
                    //	A.1, 300, X
                    i++;
                    bool pureHs = true;
                    List<string> content = new List<string>();
                    List<MipiLoop> lops = new List<MipiLoop>();
                    // Entries are written like "1. Name, 300", each ended by ';' or a line break.
                    // "Loop s,e,n" entries and a final "LoopTo k" entry may appear among them.
                    ret.LoopTo = 0;
                    List<int> values = new List<int>();

                    for (; i < tokens.Length; i++)
                    {
                        // "LoopTo k" must be checked before "Loop" because it starts with the same
                        // text. It ends the sequence section, and k is matched against entry
                        // numbers, not positions.
                        if (tokens[i].StartsWith("LoopTo"))
                        {
                            int dstLoopTo = 0;
                            // Characters from index 7 on must form the number, so "LoopTo 3" sets
                            // LoopTo to the position of the first entry numbered 3. If no entry
                            // has that number, LoopTo stays 0.
                            if (int.TryParse(tokens[i].Substring(7), out dstLoopTo))
                            {
                                for (int k = 0; k < values.Count; k++)
                                {
                                    if (values[k] == dstLoopTo)
                                    {
                                        ret.LoopTo = k;
                                        break;
                                    }

                                }
                            }
                            else
                            {
                                throw new System.FormatException("Could not read loop destination.");
                            }
                            if (ret.LoopTo <= content.Count && ret.LoopTo >= 0)
                            {
                                break;
                            }
                            else
                            {
                                throw new System.FormatException("LoopTo destination out of block list.");
                            }
                        }
                        else if (tokens[i].StartsWith("Loop"))
                        {
                            // "Loop 2,4,10" splits into exactly four parts, keyword, start, end
                            // and counter; extra spaces add parts and cause a syntax error.
                            string[] tokens1 = tokens[i].Split(' ', ',', ';');
                            if (tokens1.Length != 4)
                            {
                                throw new Exception("Syntax Error in Loop definition,[Loop <start>,<end>,<counter>;]: " + tokens[i]);
                            }
                            try
                            {
                                MipiLoop lop = new MipiLoop();
                                // Entry numbers are 1-based in the file and stored 0-based; a
                                // reversed range is swapped so that Start <= End.
                                lop.Start = int.Parse(tokens1[1]) - 1;
                                lop.End = int.Parse(tokens1[2]) - 1;
                                lop.Counter = int.Parse(tokens1[3]);
                                if (lop.Start > lop.End)
                                {
                                    int temp = lop.Start;
                                    lop.Start = lop.End;
                                    lop.End = temp;
                                }
                                lops.Add(lop);
                            }
                            catch (Exception)
                            {
                                throw new Exception("Syntax Error in Loop definition,[Loop <start>,<end>,<counter>;]: " + tokens[i]);
                            }
                        }
                        else if (tokens[i] != "")
                        {
                            // The text before the first '.' is the entry number used by LoopTo, so
                            // " 2. Frame, 10" gives 2; int.Parse allows the surrounding spaces.
                            int blockNum = int.Parse(tokens[i].Substring(0, tokens[i].IndexOf('.')));
                            values.Add(blockNum);

                            content.Add(tokens[i]);
                        }

                    }
                    ret.BlockNumber = new int[content.Count];
                    ret.LoopCounter = new int[content.Count];

                    for (int i1 = 0; i1 < content.Count; i1++)
                    {

                        string scontent = content[i1];
                        // Splitting "2. Frame, 10" on '.' and ',' gives the number, the block name
                        // and the repeat count; fewer than three parts throws.
                        string[] tok = scontent.Split(new char[] { '.', ',' });
                        if (tok.Length < 3)
                        {
                            throw new FormatException("Sequence block incomplete,[<number>. <blockName>, <loop counter>;] is needed.");
                        }
                        string tokName = tok[1].Trim();
                        ret.BlockNumber[i1] = -1;
                        for (int i2 = 0; i2 < blocks.Count; i2++)
                        {
                            // Names are matched without case against blocks defined so far, so the
                            // blocks section must come before the sequence section. An unknown
                            // name throws.
                            if (tokName.Equals(blocks[i2].Name, System.StringComparison.CurrentCultureIgnoreCase))
                            {
                                ret.BlockNumber[i1] = i2;
                                if (blocks[i2].PureHs == false)
                                {
                                    pureHs = false;
                                }
                                break;
                            }
                        }
                        if (ret.BlockNumber[i1] == -1)
                        {
                            throw new FormatException("Sequence block definition not found.");
                        }
                        // The repeat count for this entry; a sequence is pure HS only when every
                        // block it uses is.
                        int counter = int.Parse(tok[2]);
                        ret.LoopCounter[i1] = counter;
                    }
                    ret.PureHs = pureHs;
                    // Reorders the loops by ascending Start: any later loop with a smaller Start
                    // is moved to the current position before that position is kept.
                    if (lops.Count > 0)
                    {
                        for (int i1 = 0; i1 < lops.Count; i1++)
                        {
                            for (int j1 = i1 + 1; j1 < lops.Count; j1++)
                            {
                                if (lops[j1].Start < lops[i1].Start)
                                {
                                    MipiLoop temp = lops[j1];
                                    lops.Remove(temp);
                                    lops.Insert(i1, temp);
                                }
                            }
                        }
                    }
                    ret.Loops = lops.ToArray();
                }
            }
            // The file name is recorded even when the file has no sequence section and Blocks,
            // BlockNumber and Loops stay unset.
            ret.Filename = filename;
            return ret;
        }

        /// <summary>
        /// Reads a C-PHY sequence file (*.xml) as written by the CPhyFrameGeneratorTool: the XML
        /// serialization of a DataSequence, root element &lt;DataSequence&gt; with HsFrequency,
        /// LpFrequency, Blocks (DataBlock: Name, TotalLength, OriginalLength, Descriptions of
        /// DataBlockDescription: DescriptionType as CPhyDataTypeE name, Number, Data), BlockNumber
        /// (indices into Blocks in sending order), Loops (one Loop per BlockNumber entry, its Count
        /// repeats that block) and LoopTo (first entry of the repeated part).
        /// </summary>
        public DataSequence ReadSequence(string filename)
        {
            if (File.Exists(filename) == false)
            {
                throw new System.IO.IOException("Sequence file " + filename + " not found!");
            }
            using (StreamReader fs = new StreamReader(filename))
            {
                // XmlSerializer throws InvalidOperationException when the XML does not match
                // DataSequence; the reader is closed by the using block in either case.
                return (DataSequence)new System.Xml.Serialization.XmlSerializer(typeof(DataSequence)).Deserialize(fs);
            }
        }

        /// <summary>
        /// Fills one LP description from an entry such as "LP11N5", "LPD1 01", "LPHSE500" or
        /// "LPB\"file\"", and adds its length in HS unit intervals to totalLength. Optional channel
        /// prefixes are "C" (clock) or "D&lt;n&gt;" (data lane n), and a trailing lowercase 'c'
        /// marks a continuous clock.
        /// </summary>
        public void ParseLpToken(string blockEntry, ref MipiBlockDescription description, ref int totalLength, bool lsbFirst, string path, bool manualLpFraming, double lpFrequency, double hsFrequency, MipiChannelE channel = MipiChannelE.All)
        {
            // Derived from the given rates, so a caller that passes 1e9 and 10e6 gets 100 unit
            // intervals per LP state.
            int oversample = (int)Math.Round(hsFrequency / lpFrequency);
            // data is the entry without its "LP" prefix; the checks below look at data, but the
            // lphs and long-packet checks look at the full entry.
            string data = blockEntry.Substring(2);
            description.Channel = channel;
            if (data.StartsWith("C"))
            {
                description.Channel = MipiChannelE.Clock;
                data = data.Substring(1);
            }
            else if (data.StartsWith("D"))
            {
                try
                {
                    // "D1..." maps to MipiChannelE.Data1; a lane name the enum does not define
                    // throws with the whole entry in the message.
                    description.Channel = (MipiChannelE)Enum.Parse(typeof(MipiChannelE), "Data" + data.Substring(1, 1));
                }
                catch (Exception)
                {
                    throw new Exception("Invalid channel for lpStates selected in " + blockEntry);
                }
                data = data.Substring(2);
            }
            // The 'c' is removed from both strings so that the number parsers below do not see it.
            if (blockEntry.EndsWith("c"))
            {
                blockEntry = blockEntry.Substring(0, blockEntry.Length - 1);
                data = data.Substring(0, data.Length - 1);
                description.ContinousClock = true;
            }
            else
            {
                description.ContinousClock = false;
            }
            description.LpStates = null;
            // Single state or multiple states
            if (data.StartsWith("11") || data.StartsWith("10") || data.StartsWith("01") || data.StartsWith("00") || data.StartsWith("VM"))
            {
                // The first two characters give the LP level: 11, 10, 01, 00, or VM.
                if (data.StartsWith("11"))
                {
                    description.LpCoding = MipiLpCodingE.Lp11;
                }
                else if (data.StartsWith("10"))
                {
                    description.LpCoding = MipiLpCodingE.Lp10;
                }
                else if (data.StartsWith("01"))
                {
                    description.LpCoding = MipiLpCodingE.Lp01;
                }
                else if (data.StartsWith("00"))
                {
                    description.LpCoding = MipiLpCodingE.Lp00;
                }
                else if (data.StartsWith("VM"))
                {
                    description.LpCoding = MipiLpCodingE.LpVm;
                }

                // Single State
                if (data.Length == 2)
                {
                    // A level alone lasts one LP state, which is oversample unit intervals.
                    description.DescriptionType = MipiDataTypeE.LpStates;
                    description.Number = 1;
                    totalLength = totalLength + (description.Number) * oversample;
                    description.LpStates = null;
                }
                else
                {
                    string lpToken = data.Substring(2, 1);
                    // Remaining state(s)
                    if (lpToken == "E")
                    {
                        // "xxE<n>" fills the block up to n unit intervals in total: n is an
                        // absolute length, not an increment, and it throws if the block already
                        // exceeds n.
                        description.DescriptionType = MipiDataTypeE.LpRemainingStates;
                        description.Number = int.Parse(data.Substring(3));
                        if (totalLength > description.Number)
                        {
                            throw new Exception("Too less states in \"" + blockEntry + "\".");
                        }
                        totalLength = description.Number;
                    }
                    // LP signal for x states
                    else if (lpToken == "N")
                    {
                        description.DescriptionType = MipiDataTypeE.LpStates;
                        // "xxN<n>" holds the level for n LP states, adding n * oversample: "11N5"
                        // at oversample 100 adds 500.
                        description.Number = int.Parse(data.Substring(3));
                        totalLength = totalLength + (description.Number) * oversample;
                    }
                    // LP signal for x ns
                    else if (lpToken == "T")
                    {
                        description.DescriptionType = MipiDataTypeE.LpStates;
                        description.Number = (int)((int.Parse(data.Substring(3)) * hsFrequency) / 1e6);
                        totalLength = totalLength + (description.Number) * oversample;
                    }
                    // State sequence
                    else if (lpToken == "0" || lpToken == "1")
                    {
                        // An explicit state string such as "110100" may contain only 0 and 1 and
                        // must have an even length. Its length in characters, not scaled by
                        // oversample, is added to totalLength.
                        string test = data.Replace("1", "");
                        test = test.Replace("0", "");
                        if (test.Length > 0 || data.Length % 2 != 0)
                        {
                            throw new Exception("Wrong sequence format for LP data (\"" + blockEntry + "\").");
                        }
                        description.DescriptionType = MipiDataTypeE.LpStates;
                        description.LpStates = data;
                        description.Number = data.Length;
                        totalLength = totalLength + data.Length;
                    }
                    else
                    {
                        throw new Exception("Wrong sequence format for LP data (\"" + blockEntry + "\").");
                    }
                }
            }

            else if (blockEntry.ToLower().StartsWith("lphs"))
            {
                if (blockEntry.Length > 4)
                {
                    // After "LPHS", an optional 'E' and a number give the block's absolute total
                    // length; both forms behave the same and throw if the block is already longer.
                    string lpToken = blockEntry.Substring(4, 1);
                    // Remaining state(s)
                    if (lpToken == "E")
                    {
                        description.DescriptionType = MipiDataTypeE.LpHsRemainingStates;
                        description.Number = int.Parse(blockEntry.Substring(5));
                        if (totalLength > description.Number)
                        {
                            throw new Exception("Too less states in \"" + blockEntry + "\". At least " + totalLength + "+ is needed.");
                        }
                        totalLength = description.Number;

                    }
                    else
                    {
                        description.DescriptionType = MipiDataTypeE.LpHsRemainingStates;
                        description.Number = int.Parse(blockEntry.Substring(4));
                        if (totalLength > description.Number)
                        {
                            throw new Exception("Too less states in \"" + blockEntry + "\".");
                        }
                        totalLength = description.Number;

                    }
                }
                else
                {
                    // "LPHS" alone sets a zero count and leaves totalLength as it is.
                    description.DescriptionType = MipiDataTypeE.LpHsRemainingStates;
                    description.Number = 0;

                }

            }

            // LPData B* (Esc)
            else if (data.Substring(0, 2) == "B\"")
            {
                // Escape-mode data goes to lane 0 unless a lane prefix chose another.
                description.DescriptionType = MipiDataTypeE.LpData;
                if (description.Channel == MipiChannelE.All)
                {
                    description.Channel = MipiChannelE.Data0;
                }
                string packageFilename = data.Substring(2).Trim(new char[] { '"', ' ' });
                if (Path.IsPathRooted(packageFilename) == false)
                {
                    packageFilename = System.IO.Path.Combine(path, packageFilename);
                }

                // ReadFile also replaces the stored LP and HS patterns of this parser.
                string contents = ReadFile(packageFilename);

              
                // With manual framing, the file text is turned into LP state pairs, and each pair
                // lasts oversample unit intervals.
                if (manualLpFraming)
                {
                    description.LpStates = ParseLpDataFormat(lsbFirst, contents);
                    description.Number = (description.LpStates.Length / 2) * oversample;
                }
                else
                {
                    var payLoad = ParseDataFormat1(1, contents);
                    description.Data = payLoad[0];
                    // Without manual framing, the payload bytes are stored and the length is
                    // estimated as ((bytes + 1) * 8 + 6) LP states: 3 bytes at oversample 100 give
                    // 3800.
                    description.Number = ((payLoad[0].Length + 1) * 8 + 6) * oversample;
                }

                description.Filename = packageFilename;
                totalLength = totalLength + (description.Number);
            }
            // Long packet C<data type>"<file>"
            else if (data.Substring(0, 1) == "C" && blockEntry.EndsWith("\""))
            {
                description.DescriptionType = MipiDataTypeE.LpData;
                if (description.Channel == MipiChannelE.All)
                {
                    description.Channel = MipiChannelE.Data0;
                }
                // The data type is the two hex digits after 'C', and the file name is read from
                // index 6 of the full entry, stripped of quotes and spaces.
                string dataType = data.Substring(1, 2);
                string packageFilename = blockEntry.Substring(6).Trim(new char[] { '"', ' ' });
                if (Path.IsPathRooted(packageFilename) == false)
                {
                    packageFilename = System.IO.Path.Combine(path, packageFilename);
                }
                string POs = ReadFile(packageFilename);
                byte[][] pdata = ParseDataFormat1(1, POs);

                // The payload file is wrapped into a long packet with header, ECC and CRC, and its
                // length counts packet bits plus 4 LP states: a 2-byte payload gives an 8-byte
                // packet and 68 * oversample.
                byte[] packet = GenerateBlock(HexToByte(dataType)[0], pdata[0]);
                description.Data = packet;
                description.Filename = packageFilename;
                description.Number = (packet.Length * 8 + 4) * oversample;
                totalLength = totalLength + (description.Number);
            }
            // ShortCommand "C51231A"
            else if (data.Substring(0, 1) == "C" && data.Length == 7)
            {
                description.DescriptionType = MipiDataTypeE.LpData;
                // "C" with six hex digits becomes a 4-byte short packet, counted as 32 + 1 + 6 =
                // 39 LP states times oversample.
                byte[] datatype = GenerateShortBlock(HexToByte(data.Substring(1)));
                description.Data = datatype;

                description.Number = (datatype.Length * 8 + 1 + 6) * oversample;
                totalLength = totalLength + (description.Number);
            }


            else if (manualLpFraming)
            {
                // With manual framing, any remaining text is read as LP escape text, as if it had
                // its own "LP" prefix.
                description.LpStates = ParseLpDataFormat(lsbFirst, "LP" + data);
                description.Number = (description.LpStates.Length / 2) * oversample;
            }
            else
            {
                throw new Exception("Wrong sequence format for LP data (\"" + blockEntry + "\").");
            }
        }


        /// <summary>
        /// Loads the data files of the given block entry and interleaves them over all bus channels
        /// </summary>
        /// <param name="blockEntry"></param>
        /// <param name="sequenceFilename"></param>
        private byte[] LoadData(string blockEntry, string sequenceFilename)
        {
            //LoadData "B*blablab"
            string data = blockEntry.Substring(2);
            // Text after 'B' and its quote is split on '|', one data file per part; a part may
            // start with "<lanes>>" to state its lane count, as in "2>b.txt".
            string[] packFilenames = data.Trim(new char[] { '"', ' ' }).Split('|');
            int busWidth = 0;
            // The total lane count over all buses, which is also the number of bytes per output
            // word.
            for (int i = 0; i < m_Channels.Length; i++)
            {
                busWidth += m_Channels[i];
            }
            byte[][] sortedData = new byte[busWidth][];
            int currentChannel = 0;
            List<int> channelsPerBus = new List<int>();
            List<byte[]> chanData = new List<byte[]>();
            for (int d = 0; d < packFilenames.Length; d++)
            {
                string tokenLoad1 = packFilenames[d].Trim();
                // A part that starts with a digit but has no '>' is read as a plain file name and
                // gets the first bus's lane count.
                int channels = 0;
                // Detect a file through B<number> instead of the bus size
                if (int.TryParse(tokenLoad1.Substring(0, 1), out channels))
                {
                    int index = tokenLoad1.IndexOf(">");
                    if (index > 0)
                    {
                        channels = int.Parse(tokenLoad1.Substring(0, index));
                        tokenLoad1 = tokenLoad1.Substring(index + 1);
                    }
                    else
                    {
                        channels = m_Channels[0];
                    }
                }
                else
                {
                    channels = m_Channels[0];
                }
                // A file is used only if its lane count matches some bus; files that match no bus
                // are skipped without an error.
                bool found = false;
                for (int i1 = 0; i1 < m_Channels.Length; i1++)
                {
                    if (m_Channels[i1] == channels)
                    {
                        found = true;
                    }
                }
                if (found)
                {
                    channelsPerBus.Add(channels);
                    if (Path.IsPathRooted(tokenLoad1) == false)
                    {
                        tokenLoad1 = System.IO.Path.GetDirectoryName(sequenceFilename) + "\\" + tokenLoad1;
                    }
                    string POs = ReadFile(tokenLoad1);
                    // Each file is split into one byte array per lane, and the lanes of all files
                    // are appended to chanData in file order.
                    byte[][] pdata = ParseDataFormat1(channels, POs);
                    for (int i = 0; i < channels; i++)
                    {
                        chanData.Add(pdata[i]);
                    }
                    currentChannel += channels;
                }
            }

            // Shorter lanes are padded up to the longest one so that every lane can be read at
            // every byte index below.
            AlignData(chanData);
            List<byte> data1 = new List<byte>();
            int arrayIndex = 0;
            for (int i = 0; i < m_Channels.Length; i++)
            {
                // For each bus, this finds the lanes of the file it uses. The k-th bus of a given
                // width takes the k-th file of that width, and when there are fewer such files
                // than buses, it takes the first one.
                currentChannel = 0;
                int counter = 0;
                for (int i1 = 0; i1 < channelsPerBus.Count; i1++)
                {
                    if (channelsPerBus[i1] == m_Channels[i])
                    {
                        counter++;
                    }
                }
                if (counter == 0)
                {
                    throw new Exception("No fitting data for bus number " + i + " in " + blockEntry + " found.");
                }
                // skip counts this bus and the earlier buses of the same width. With buses {4, 4}
                // and two 4-lane files, the second bus takes the lanes starting at offset 4.
                int skip = 1;
                for (int i1 = 0; i1 < i; i1++)
                {
                    if (m_Channels[i1] == m_Channels[i])
                    {
                        skip++;
                    }
                }
                for (int i1 = 0; i1 < channelsPerBus.Count; i1++)
                {
                    if (m_Channels[i] == channelsPerBus[i1])
                    {
                        if (skip == 1 || counter < skip)
                        {
                            break;
                        }
                        skip--;
                    }
                    currentChannel += channelsPerBus[i1];
                }
                // The chosen lanes are copied into this bus's slot range, so the buses keep the
                // order of m_Channels.
                for (int i0 = 0; i0 < m_Channels[i]; i0++)
                {
                    sortedData[arrayIndex + i0] = chanData[currentChannel + i0];
                }

                arrayIndex += m_Channels[i];
            }
            // Output is interleaved one byte per lane: byte i of every lane across the full bus,
            // then byte i + 1. Buses {4, 2} with 100 bytes per lane give 600 bytes.
            for (int i = 0; i < sortedData[0].Length; i++)
            {
                for (int j = 0; j < busWidth; j++)
                {
                    data1.Add(sortedData[j][i]);
                }
            }

            return data1.ToArray();
        }

        /// <summary>
        /// Pads every lane in place to the length of the longest lane, using FillData.
        /// </summary>
        private void AlignData(List<byte[]> channelData)
        {
            int  maxLength = 0;
            int i = 0;
            for (i = 0; i < channelData.Count; i++)
            {
                if (maxLength < channelData[i].Length)
                {
                    maxLength = channelData[i].Length;
                }
            }
            for (i = 0; i < channelData.Count; i++)
            {
                channelData[i] = FillData(channelData[i], maxLength);
            }
        }

        /// <summary>
        /// Returns the array padded to maxDataLength with 0xFF or 0x00. The pad depends on the last
        /// bit sent from the last byte: a final 0 gives 0xFF and a final 1 gives 0x00. An empty
        /// array is padded with 0xFF.
        /// </summary>
        private byte[] FillData(byte[] data, int maxDataLength)
        {
            if (maxDataLength == data.Length)
            {
                return data;
            }
            else
            {
                string sValue = "";
                if (data.Length == 0)
                {
                    sValue = "00000000";
                }
                else
                {
                    // Byte2Binary puts the MSB last. Sending LSB first ends with the MSB, so the
                    // string is used as it is; for MSB first it is reversed so that it ends with
                    // the LSB. For example, 0x01 sent MSB first ends with 1 and is padded with
                    // 0x00.
                    if (m_LsbFirst)
                    {
                        sValue = Byte2Binary(data[data.Length - 1]);
                    }
                    else
                    {
                        sValue = RevertString(Byte2Binary(data[data.Length - 1]));
                    }
                }
                byte value;
                if (sValue.EndsWith("0"))
                {
                    value = 0xFF;
                }
                else
                {
                    value = 0;
                }
                // The original bytes are copied unchanged, and only the added tail gets the pad
                // value.
                byte[] arr = new byte[maxDataLength];
                data.CopyTo(arr, 0);
                for (int j = data.Length; j < arr.Length; j++)
                {
                    arr[j] = value;
                }
                return arr;
            }
        }
        /// <summary>
        /// reverts a byte back to a string
        /// </summary>
        /// <param name="b8">MSB of the byte is rightmost in the string </param>
        /// <returns></returns>
        public string Byte2Binary(int b8)
        {
            string ret = "";
            // Emits exactly eight characters, lowest bit first: 6 becomes "01100000".
            while (ret.Length < 8)
            {
                if ((b8 % 2) == 0)
                {
                    ret += "0";
                }
                else
                {
                    ret += "1";
                }
                b8 = b8 / 2;
            }
            return ret;
        }
        /// <summary>
        /// Translate a string back to a byte
        /// </summary>
        /// <param name="s">Input string with MSB on rightmost postion</param>
        /// <returns>Byte</returns>
        public uint Binary2Byte(string s)
        {
            // The first character is bit 0, so "01100000" gives 6; characters other than '1' count
            // as 0.
            uint value = 1;
            uint ret = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '1')
                {
                    ret += value;
                }
                value = value << 1;
            }
            return ret;
        }

        /// <summary>
        /// Returns the characters in reverse order; used to switch a bit string between LSB-first
        /// and MSB-first.
        /// </summary>
        public string RevertString(string s)
        {
            string answer = "";
            for (int i = s.Length - 1; i >= 0; i--)
            {
                answer += s[i];
            }
            return answer;
        }

        /// <summary>
        /// Converts a hex string into one bit string per word of bitsPerWord bits, joined by ", ".
        /// Spaces, commas, semicolons and tabs separate words, a longer token is read as
        /// consecutive words. A word is written LSB first when lsbFirst is set, else MSB first.
        /// Example with 8 bits: "1D" gives "00011101", or "10111000" LSB first.
        /// </summary>
        public string ConvertHexToBinary(bool lsbFirst, int bitsPerWord, string hex)
        {
            // Rounds the bit count up to whole hex digits: 10 bits need 3 digits. A token whose
            // length is not a multiple of this throws, and empty tokens add nothing.
            int digits = (bitsPerWord + 3) / 4;
            List<string> words = new List<string>();
            foreach (string token in hex.Split(',', ';', ' ', '\t'))
            {
                string value = token.Trim();
                if ((value.Length % digits) != 0)
                {
                    throw new Exception("Wrong string format for conversion from hex to binary: " + value);
                }
                for (int i = 0; i < value.Length; i += digits)
                {
                    string word = "";
                    // Byte2Binary gives 8 bits with the LSB leftmost, so the word is built byte by
                    // byte from its low end.
                    for (long w = Convert.ToInt64(value.Substring(i, digits), 16); word.Length < bitsPerWord; w >>= 8)
                    {
                        word += Byte2Binary((int)(w & 0xFF));
                    }
                    // Extra high bits beyond bitsPerWord are dropped: "2FF" with 10 bits gives
                    // "1111111101" LSB first, or "1011111111" MSB first.
                    word = word.Substring(0, bitsPerWord);
                    words.Add(lsbFirst ? word : RevertString(word));
                }
            }
            return string.Join(", ", words.ToArray());
        }

        /// <summary>
        /// Builds a long packet: data type, 16-bit payload length low byte first, ECC, then the
        /// payload and a 16-bit CRC. A 300-byte payload gives length bytes 0x2C, 0x01 and a
        /// 306-byte packet.
        /// </summary>
        public byte[] GenerateBlock(byte dataType, byte[] data)
        {
            byte[] header = new Byte[4];

            header[0] = dataType;
            if (data == null)
            {
                throw new Exception("Could not find payload for data packet.");
            }

            header[1] = (byte)(data.Length & 0xFF);
            header[2] = (byte)(data.Length >> 8 & 0xFF);
            // The ECC covers the first three header bytes and fills the fourth.
            header[3] = CalculateEcc(header);

            // The CRC covers only the payload and is stored low byte first in the last two bytes.
            UInt16 crc = VFMath.CalculateCRC16(data);

            Byte[] content = new Byte[data.Length + 6];
            for (int i = 0; i < 4; i++)
            {
                content[i] = header[i];
            }

            for (int i = 0; i < data.Length; i++)
            {
                content[i + 4] = data[i];
            }

            content[content.Length - 2] = (byte)(crc & 0xFF);
            content[content.Length - 1] = (byte)(crc >> 8 & 0xFF);



            return content;
        }

        /// <summary>
        /// Returns the three given bytes followed by their ECC byte; any other count, or null,
        /// throws.
        /// </summary>
        public byte[] GenerateShortBlock(byte[] data)
        {
            byte[] header = new Byte[4];

            if (data == null || data.Length != 3)
            {
                throw new Exception("Wrong format for short packet. Syntax: C<B1B2B3>.");
            }
            header[0] = data[0];
            header[1] = data[1];
            header[2] = data[2];

            header[3] = CalculateEcc(header);
            return header;

        }

        /// <summary>
        /// Computes the header ECC from the first three bytes as a 24-bit word with byte 0 highest.
        /// Each mask yields one parity bit, set when word AND mask has an odd number of ones,
        /// filled from bit 7 down.
        /// </summary>
        private byte CalculateEcc(byte[] data)
        {
            byte ecc = 0;

            // Fewer than three bytes give an ECC of 0; bytes after the third are ignored.
            if (data == null || data.Length < 3)
            {
                return ecc;
            }

            UInt32 currentByte = (uint)data[0] << 16 | (uint)data[1] << 8 | (uint)data[2];

            byte mask = 0x80;

            for (int i = 0; i < m_Ecc.Length; i++)
            {
                UInt32 eccIter = (uint)(currentByte & m_Ecc[i]);
                UInt32 iterMask = 0x1;
                int result = 0;

                for (uint j = 0; j < 24; j++)
                {

                    if ((eccIter & iterMask) != 0)
                        result++;

                    iterMask <<= 1;
                }

                if (result % 2 != 0)
                {
                    ecc |= mask;
                }
                mask >>= 1;
            }
            return ecc;
        }

        private UInt16 CalculateCRC16(byte[] pcDataStream)
        {
            Int32 CRC16xx_POLYNOMIAL = 0x8408;
            Int32 iLen = pcDataStream.Length;

            byte cByte;
            UInt16 wCrc = 0xffff;

            if (iLen > 0)
            {
                for (int i = 0; i < iLen; i++)
                {
                    cByte = pcDataStream[i];
                    for (int j = 0; j < 8; j++)
                    {
                        if ((((wCrc & 0x0001) ^ (UInt32)(cByte & 0x01)) > 0))
                        {
                            wCrc = (UInt16)((((wCrc >> 1) & 0x7fff) ^ CRC16xx_POLYNOMIAL) & 0xffff);
                        }
                        else
                        {
                            wCrc = (UInt16)(((wCrc >> 1) & 0x7fff) & 0xffff);
                        }

                        cByte = (byte)((cByte >> 1) & 0x7f);
                    }
                }
            }
            return wCrc;
        }

        /// <summary>
        /// the readable string splitted up and the byte array
        /// </summary>
        /// <param name="hexString">string to translate to byte array</param>
        /// <returns></returns>

        private byte[] HexToByte(string hexString)
        {
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                throw new Exception("Wrong string format for conversion from string to byte");

            // Each pair of hex digits becomes one byte, so "1A2B3C" gives {0x1A, 0x2B, 0x3C}; odd
            // lengths throw, and characters that are not hex make Convert.ToByte throw.
            byte[] retval = new byte[hexString.Length / 2];
            for (int i = 0; i < hexString.Length; i += 2)
                retval[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
            return retval;
        }

        /// <summary>
        /// changes from a multichannel array into a one channel array
        /// </summary>
        /// <param name="channelBytes">aray off multiple bytes for each channel</param>
        /// <returns></returns>

        private byte[] ConvertToOneArray(byte[][] channelBytes)
        {
            int total = 0;
            for (int i = 0; i < channelBytes.Length; i++)
            {
                total += channelBytes[i].Length;
            }
            byte[] ret = new byte[total];
            int newindex = 0;
            for (int i = 0; i < channelBytes.GetLength(0); i++)
            {
                for (int j = 0; j < channelBytes[i].Length; j++)
                {
                    ret[newindex] = channelBytes[i][j];
                    newindex++;
                }
            }

            return ret;
        }
    }
}
