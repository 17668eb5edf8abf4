using System;
using System.Text;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Holds the bits of a raw data pattern. They are set and read back as binary text or as
    /// hexadecimal text, four bits per digit with the first bit as the most significant.
    /// </summary>
    public class PatternStorage
    {
        private string m_BinData = "";

        public int LengthInBits
        {
            get { return m_BinData.Length; }
        }

        public void SetBinData(string binString)
        {
            m_BinData = binString;
        }

        public void SetHexData(string hexString)
        {
            StringBuilder binBuilder = new StringBuilder(hexString.Length * 4);
            foreach (char hexDigit in hexString)
                binBuilder.Append(Convert.ToString(Convert.ToInt32(hexDigit.ToString(), 16), 2).PadLeft(4, '0'));
            m_BinData = binBuilder.ToString();
        }

        public string GetBinData()
        {
            return m_BinData;
        }

        public string GetHexData()
        {
            return BinToHex(m_BinData);
        }

        /// <summary>
        /// A last group of fewer than four bits is filled up with zeros on the right.
        /// </summary>
        public static string BinToHex(string binString)
        {
            StringBuilder hexBuilder = new StringBuilder((binString.Length + 3) / 4);
            for (int i = 0; i < binString.Length; i += 4)
            {
                string nibble = binString.Substring(i, Math.Min(4, binString.Length - i)).PadRight(4, '0');
                hexBuilder.Append(Convert.ToInt32(nibble, 2).ToString("X"));
            }
            return hexBuilder.ToString();
        }
    }
}
