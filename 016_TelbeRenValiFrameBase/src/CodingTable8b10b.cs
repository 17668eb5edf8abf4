using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// The standard 8b/10b code table. A symbol "Dx.y" or "Kx.y" stands for the byte y * 32 + x
	/// (x = EDCBA, y = HGF). A 10b word is a string of '0'/'1' in sending order "abcdei fghj".
	/// The running disparity is -1 or +1; a value below zero selects the RD- column, zero or
	/// above the RD+ column.
	/// </summary>
	public static class CodingTable8b10b
	{
		#region Types

		/// <summary>
		/// Which control symbols GetKCode accepts: the comma symbols (K28.1, K28.5, K28.7), the
		/// others, or both.
		/// </summary>
		public enum KCodeType
		{
			Comma,
			NonComma,
			Both,
		}

		#endregion

		#region Tables

		// 5b/6b sub-block for RD-; the RD+ form is the complement where it is unbalanced, and for D.7.
		private static readonly string[] m_6b = {
			"100111", "011101", "101101", "110001", "110101", "101001", "011001", "111000",
			"111001", "100101", "010101", "110100", "001101", "101100", "011100", "010111",
			"011011", "100011", "010011", "110010", "001011", "101010", "011010", "111010",
			"110011", "100110", "010110", "110110", "001110", "101110", "011110", "101011" };
		private const string m_6bK28 = "001111";
		// 3b/4b sub-block for RD-: data (D.x.P7 at 7), alternate D.x.A7, and control symbols.
		private static readonly string[] m_4bD = { "1011", "1001", "0101", "1100", "1101", "1010", "0110", "1110" };
		private const string m_4bA7 = "0111";
		private static readonly string[] m_4bK = { "1011", "0110", "1010", "1100", "1101", "0101", "1001", "0111" };

		/// <summary>
		/// The twelve control symbols. M8000SequenceGenerator relies on this order.
		/// </summary>
		public static readonly string[] KCodeNames = {
			"K28.0", "K28.1", "K28.2", "K28.3", "K28.4", "K28.5", "K28.6", "K28.7",
			"K23.7", "K27.7", "K29.7", "K30.7" };

		/// <summary>
		/// "Dx.y" names of the data symbols, indexed by byte value.
		/// </summary>
		public static readonly string[] DCodeNames = new string[256];

		private static readonly int[] m_KCodes = new int[12];
		// 10b word -> byte value, plus 0x100 for control symbols
		private static readonly Dictionary<string, int> m_Words = new Dictionary<string, int>();

		#endregion

		#region Construction

		static CodingTable8b10b()
		{
			for (int i = 0; i < 256; i++)
			{
				DCodeNames[i] = "D" + (i & 0x1f) + "." + (i >> 5);
				AddWords(i, false);
			}
			for (int i = 0; i < KCodeNames.Length; i++)
			{
				string[] xy = KCodeNames[i].Substring(1).Split('.');
				m_KCodes[i] = int.Parse(xy[0]) | (int.Parse(xy[1]) << 5);
				AddWords(m_KCodes[i], true);
			}
		}

		private static void AddWords(int value, bool kCode)
		{
			int negative = -1;
			int positive = 1;
			m_Words[Encode(value, kCode, ref negative)] = kCode ? value | 0x100 : value;
			m_Words[Encode(value, kCode, ref positive)] = kCode ? value | 0x100 : value;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Byte value of a control symbol name, or -1 if the name is no control symbol of the
		/// given type.
		/// </summary>
		public static int GetKCode(string name, KCodeType type)
		{
			int index = Array.IndexOf(KCodeNames, name);
			if (index < 0)
			{
				return -1;
			}
			bool comma = index == 1 || index == 5 || index == 7;
			if ((type == KCodeType.Comma && !comma) || (type == KCodeType.NonComma && comma))
			{
				return -1;
			}
			return m_KCodes[index];
		}

		/// <summary>
		/// 10b word of a "Dx.y" or "Kx.y" symbol for the given running disparity, which is then
		/// updated. Returns null for an unknown name.
		/// </summary>
		public static string Get10bBinary(string symbolName, ref int runningDisparity)
		{
			int value = Array.IndexOf(DCodeNames, symbolName);
			if (value >= 0)
			{
				return Encode(value, false, ref runningDisparity);
			}
			value = GetKCode(symbolName, KCodeType.Both);
			if (value >= 0)
			{
				return Encode(value, true, ref runningDisparity);
			}
			return null;
		}

		/// <summary>
		/// 10b word of a control symbol given by its byte value (e.g. 0xBC for K28.5); the running
		/// disparity is updated. Returns null if the byte is no control symbol.
		/// </summary>
		public static string Get10bBinaryKCode(byte code, ref int runningDisparity)
		{
			if (Array.IndexOf(m_KCodes, (int)code) < 0)
			{
				return null;
			}
			return Encode(code, true, ref runningDisparity);
		}

		/// <summary>
		/// Decodes a 10b word into its symbol name and byte value. disparity is the sign of the
		/// word's own disparity (+1 more ones, -1 more zeros, 0 balanced). False for an invalid word.
		/// </summary>
		public static bool Get8bSymbol(string tenBits, out string name, out int value, out int disparity)
		{
			name = null;
			value = -1;
			disparity = 0;
			int symbol;
			if (tenBits == null || !m_Words.TryGetValue(tenBits, out symbol))
			{
				return false;
			}
			value = symbol & 0xff;
			name = symbol > 0xff ? "K" + DCodeNames[value].Substring(1) : DCodeNames[value];
			disparity = Math.Sign(Ones(tenBits) * 2 - tenBits.Length);
			return true;
		}

		/// <summary>
		/// True if the string is a data or control symbol of either disparity column.
		/// </summary>
		public static bool IsValid10bWord(string tenBits)
		{
			return tenBits != null && m_Words.ContainsKey(tenBits);
		}

		/// <summary>
		/// Codes the 6b and 4b sub-blocks, choosing each by the running disparity before it.
		/// </summary>
		private static string Encode(int value, bool kCode, ref int runningDisparity)
		{
			int x = value & 0x1f;
			int y = (value >> 5) & 0x7;
			bool negative = runningDisparity < 0;

			string six = (kCode && x == 28) ? m_6bK28 : m_6b[x];
			if (!negative && (Ones(six) != 3 || x == 7))
			{
				six = Complement(six);
			}
			if (Ones(six) != 3)
			{
				negative = Ones(six) < 3;
			}

			string four;
			if (kCode)
			{
				four = m_4bK[y];
			}
			else if (y == 7 && ((negative && (x == 17 || x == 18 || x == 20)) || (!negative && (x == 11 || x == 13 || x == 14))))
			{
				// the alternate code avoids a run of five equal bits
				four = m_4bA7;
			}
			else
			{
				four = m_4bD[y];
			}
			if (!negative && (kCode || Ones(four) != 2 || y == 3))
			{
				four = Complement(four);
			}
			if (Ones(four) != 2)
			{
				negative = Ones(four) < 2;
			}

			runningDisparity = negative ? -1 : 1;
			return six + four;
		}

		private static int Ones(string bits)
		{
			int ones = 0;
			foreach (char c in bits)
			{
				if (c == '1') ones++;
			}
			return ones;
		}

		private static string Complement(string bits)
		{
			char[] inverted = bits.ToCharArray();
			for (int i = 0; i < inverted.Length; i++)
			{
				inverted[i] = inverted[i] == '1' ? '0' : '1';
			}
			return new string(inverted);
		}

		#endregion
	}
}
