/*
 * Defines value types for a data sequence: Loop holds a loop condition, count and marker flag, and
 * DataSequence groups blocks, loops and frequencies, with setters that write a length into one
 * block after checking its index.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
    public struct Loop
    {
        public LoopConditionE Condition;
        public long Count;
        public bool MarkerOn;

        /// <summary>
        /// The single-argument form always makes a Counted loop with the marker off.
        /// </summary>
        public Loop(long count)
        {
            Condition = LoopConditionE.Counted;
            Count = count;
            MarkerOn = false;
        }

        public Loop(LoopConditionE condition, long count)
        {
            Condition = condition;
            Count = count;
            MarkerOn = false;
        }
    }

    public struct DataSequence
    {
        public string Sequence;
        public double HsFrequency;
        public int[] BlockNumber;
        public DataBlock[] Blocks;
        public Loop[] Loops;
        public int LoopTo;
        [System.Runtime.Serialization.OptionalField()]
        [System.ComponentModel.DefaultValue(0)]
        public double LpFrequency;

        public void SetTotalLength(int blockNumber, int length)
        {
            // Accepts indices 0 to Blocks.Length - 1, so with three blocks an index of 3 or -1
            // throws before anything is written.
            if (blockNumber >= Blocks.Length || blockNumber < 0) throw new Exception("Block index out of range!");
            Blocks[blockNumber].TotalLength = length;
        }

        public void SetOriginalLength(int blockNumber, int length)
        {
            if (blockNumber >= Blocks.Length || blockNumber < 0) throw new Exception("Block index out of range!");
            Blocks[blockNumber].OriginalLength = length;
        }
    }
}
