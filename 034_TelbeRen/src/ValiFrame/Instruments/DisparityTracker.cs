/*
 * Computes a running disparity from strings of '0' and '1' characters, one block per
 * AnalyzeNextBlock call, in one of two modes chosen by DoExactTracking. The quick mode counts
 * every bit of the block and reduces the balance to -1 or +1. The exact mode first searches for
 * one of the two align symbols. It then walks the stream in 10-character words while
 * IsValid10bWord accepts them and sums the balance of the consumed words. Unconsumed bits and the
 * lock state carry over into the next call, so blocks from one stream must arrive in order.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    internal class DisparityTracker
    {
        #region --- Runtime Fields ---
        private bool m_DoExactTracking = false;
        /// <summary>
        /// Starts at +1 before any block is analyzed. Quick mode only ever stores -1 or +1; exact
        /// mode stores the unclamped balance of the words consumed in the last call.
        /// </summary>
        private int m_CurrentRunningDisparity = 1;
        private int m_LastTrackedSubBlockIndex = 0;
        private bool m_SymbolLocked = false;
        /// <summary>
        /// Tail of the combined input that no accepted word consumed; it is prepended to the next
        /// exact-mode block, so a word may straddle two blocks.
        /// </summary>
        private string m_RemainingBits = "";
        private string m_PositiveAlignSymbol = "0011111010";
        private string m_NegativeAlignSymbol = "1100000101";
        #endregion
        #region --- Runtime Properties ---

        public int CurrentRunningDisparity { get { return m_CurrentRunningDisparity; } }
        public bool DoExactTracking
        {
            get { return m_DoExactTracking; }
            set { m_DoExactTracking = value; }
        }
        public string PositiveAlignSymbol
        {
            get { return m_PositiveAlignSymbol; }
            set { m_PositiveAlignSymbol = value; }
        }
        public string NegativeAlignSymbol
        {
            get { return m_NegativeAlignSymbol; }
            set { m_NegativeAlignSymbol = value; }
        }
        #endregion
        #region --- Runtime Methods ---
        public DisparityTracker()
        {
        }
        /// <summary>
        /// Copies every field, so the copy continues the same stream from the same lock state and
        /// carried bits.
        /// </summary>
        public DisparityTracker(DisparityTracker inst)
        {
            m_DoExactTracking = inst.m_DoExactTracking;
            m_CurrentRunningDisparity = inst.m_CurrentRunningDisparity;
            m_LastTrackedSubBlockIndex = inst.m_LastTrackedSubBlockIndex;
            m_SymbolLocked = inst.m_SymbolLocked;
            m_RemainingBits = inst.m_RemainingBits;
            m_PositiveAlignSymbol = inst.m_PositiveAlignSymbol;
            m_NegativeAlignSymbol = inst.m_NegativeAlignSymbol;
        }
        /// <summary>
        /// Clears only the carried bits; the lock flag, mode and last disparity keep their values.
        /// </summary>
        public void Reset()
        {
            m_LastTrackedSubBlockIndex = 0;
            m_RemainingBits = "";
        }
        public void AnalyzeNextBlock(string binaryPattern)
        {
            if (m_DoExactTracking)
            {
                GetExactPatternDisparity(binaryPattern);
            }
            else
            {
                GetQuickPatternDisparity(binaryPattern);
            }
        }
        private void GetExactPatternDisparity(string binaryPattern)
        {
            int newRunningDisparity = 0;
            // Carried bits from the previous call come first, so a word split across two blocks is
            // read whole.
            binaryPattern = m_RemainingBits + binaryPattern;
            int cleanedIndex = 0;
            int stringIndex = 0;
            // Stops once fewer than 10 characters remain; those stay for the next call.
            while (stringIndex <= binaryPattern.Length - 10)
            {
                string nextWord = binaryPattern.Substring(stringIndex, 10);
                // Check for align symbol
                if (!m_SymbolLocked)
                {
                    // The lock is gained on this word itself, and the aligned branch below counts
                    // that same align word in this iteration.
                    if (nextWord == m_PositiveAlignSymbol || nextWord == m_NegativeAlignSymbol)
                    {
                        m_SymbolLocked = true;
                    }
                    else
                    {
                        stringIndex++;
                    }
                }

                // Process 10 bits if aligned
                if (m_SymbolLocked)
                {
                    // Each accepted word adds -1 per '0' and +1 per any other character; for
                    // example, six ones and four zeros add +2.
                    if (Base.CodingTable8b10b.IsValid10bWord(nextWord))
                    {
                        foreach (char c in nextWord)
                        {
                            if (c == '0') newRunningDisparity--;
                            else newRunningDisparity++;
                        }
                        stringIndex += 10;
                        cleanedIndex = stringIndex;
                    }
                    else
                    {
                        // An invalid word drops the lock, so scanning resumes one character later
                        // and looks for an align symbol again.
                        m_SymbolLocked = false;
                        stringIndex++;
                    }
                }
            }
            // Keeps everything after the last consumed word, including bits scanned while
            // unlocked. If no word was consumed, the whole combined string is kept.
            m_RemainingBits = binaryPattern.Substring(cleanedIndex);
            // The stored value covers only the words consumed in this call, not those of earlier
            // calls.
            m_CurrentRunningDisparity = newRunningDisparity;
        }
        private void GetQuickPatternDisparity(string binaryPattern)
        {
            int newRunningDisparity = 0;
            foreach (char c in binaryPattern)
            {
                if (c == '1') newRunningDisparity++;
                else if (c == '0') newRunningDisparity--;
            }
            // A balance of exactly zero counts as positive: "0101" gives +1 and "0001" gives -1.
            // Characters other than '0' and '1' are ignored.
            if (newRunningDisparity < 0)  // DispNeg always ==> -1
            {
                m_CurrentRunningDisparity = -1;
            }
            else  // DispPos always ==> +1
            {
                m_CurrentRunningDisparity = 1;
            }
        }
        #endregion
    }
}
