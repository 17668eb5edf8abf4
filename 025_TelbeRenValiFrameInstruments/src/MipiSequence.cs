using System;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// A struct, so assignment copies only the references to its arrays; use the copy constructor
    /// to get independent arrays. Blocks are copied element by element, so whether Transmitted is
    /// shared depends on MipiBlock being a struct or a class.
    /// </summary>
    public struct MipiSequence
    {
        public string Filename;
        public string Sequence;
        public bool Triggered;
        public bool PureHs;
        public double HsFrequency;
        public double LpFrequency;
        /// <summary>
        /// Description: Each loop item inside the Sequence point to one of these blocks
        /// </summary>
        public int[] BlockNumber;
        /// <summary>
        /// Description: Blocks contain a copy of the mipi message. Mipi messages can be duplicated inside one mipi sequence
        /// </summary>
        public MipiBlock[] Blocks;
        /// <summary>
        /// Description: How many times loop from item up. -1 is free running (infinite), 1 is play once (no loop), > 1 loop n-1 times
        /// </summary>
        public int[] LoopCounter;
		public MipiLoop[] Loops;
        /// <summary>
        /// Description: Loop from item up in the sequence (lower number)
        /// </summary>
        public int LoopTo;

        private int noOfChannels;
        private bool transmissionStarted;


        public MipiSequence(MipiSequence sequence)
        {
            Filename = sequence.Filename;
            Sequence = sequence.Sequence;
            Triggered = sequence.Triggered;
            PureHs = sequence.PureHs;
            HsFrequency = sequence.HsFrequency;
            LpFrequency = sequence.LpFrequency;
            if (sequence.BlockNumber == null) BlockNumber = null; else
            {
                BlockNumber = new int[sequence.BlockNumber.Length];
                sequence.BlockNumber.CopyTo(BlockNumber, 0);
            }
            if (sequence.Blocks == null) Blocks = null; else
            {
                Blocks = new MipiBlock[sequence.Blocks.Length];
                sequence.Blocks.CopyTo(Blocks, 0);
            }
            if (sequence.LoopCounter == null) LoopCounter = null; else
            {
                LoopCounter = new int[sequence.LoopCounter.Length];
                sequence.LoopCounter.CopyTo(LoopCounter, 0);
            }
            if (sequence.Loops == null) Loops = null; else
            {
                Loops = new MipiLoop[sequence.Loops.Length];
                sequence.Loops.CopyTo(Loops, 0);
            }
            noOfChannels = sequence.noOfChannels;
            transmissionStarted = sequence.transmissionStarted;
            LoopTo = sequence.LoopTo;
        }

        /// <summary>
        /// Description: Looks if block exists already in blocks - if yes, just links it in sequence at sequenceBlockPos,
        /// if no, adds new block to blocks and links it in sequence at sequenceBlockPos.
        /// Always need sequenceBlockPos!
        /// </summary>
        /// <param name="block"></param>
        /// <param name="sequenceBlockPos"></param>
        /// <returns>Index to Blocks</returns>
        public int ReplaceBlockInSequence(MipiBlock block, int sequenceBlockPos)
        {
            if (Blocks == null) throw (new Exception("No blocks available to be replaced!"));
            // BlockNumber is dereferenced without a null check, so a non-null Blocks with a null
            // BlockNumber throws NullReferenceException here.
            if (sequenceBlockPos >= BlockNumber.Length || sequenceBlockPos < 0)
                throw (new Exception("No block available at pos " + sequenceBlockPos));
            
            for (int i = 0; i < Blocks.Length; i++)
            {
                // Blocks are matched by Name only, so a block with the same name but different
                // content reuses the existing entry and the passed block is dropped.
                if (Blocks[i].Name == block.Name)
                {
                    // Replace block in sequence!
                    BlockNumber[sequenceBlockPos] = i;
                    return i;
                }
            }
            // There is no such block, make new block and replace old one!
            MipiBlock[] blocks = new MipiBlock[Blocks.Length + 1];
            for (int i = 0; i < Blocks.Length; i++) blocks[i] = Blocks[i];
            // Once transmission has started, an added block gets a fresh all-false Transmitted
            // array sized to the current channel count, so it counts as not yet sent on any
            // channel.
            if (transmissionStarted) block.Transmitted = new bool[noOfChannels];
            blocks[Blocks.Length] = block;
            // The new block goes at the old length, so the link is set before Blocks is swapped.
            // Example: with 3 blocks the new one gets index 3, and 3 is returned.
            BlockNumber[sequenceBlockPos] = Blocks.Length;
            Blocks = blocks;
            return Blocks.Length - 1;
        }

        /// <summary>
        /// Description: Looks if block exists already in blocks - if yes, just links it in sequence,
        /// if no, adds new block to blocks and links it in sequence on pos
        /// </summary>
        /// <param name="block"></param>
        /// <param name="pos"></param>
        /// <param name="loopCounter"></param>
        public void InsertBlockInSequence(MipiBlock block, int pos, int loopCounter)
        {
            int[] blockNumber = BlockNumber;
            MipiBlock[] blocks = Blocks;
            bool notFound = true;
            int foundPos = -1;
            // This runs before the lookup, so a block that already exists also gets a fresh array,
            // which the copy loop below then fills with the existing block's state.
            if (transmissionStarted) block.Transmitted = new bool[noOfChannels];
            if (blocks != null)
            {
                for (int i = 0; i < blocks.Length; i++)
                {
                    if (block.Name == blocks[i].Name)
                    {
                        notFound = false;
                        foundPos = i;
                        break;
                    }
                }
            }
            // Sequence arrays are one bigger, blocks only if the block is new!
            MipiBlock[] newBlocks;
            // Blocks grows only for a new name, while BlockNumber and LoopCounter always grow by
            // one. pos must be between 0 and the old sequence length, or the copy loops run past
            // an array end.
            if (blocks == null) newBlocks = new MipiBlock[1]; else newBlocks = new MipiBlock[notFound ? blocks.Length + 1 : blocks.Length];
            int[] newBlockNumber;
            if (blockNumber == null) newBlockNumber = new int[1]; else newBlockNumber = new int[blockNumber.Length + 1];
            int[] newLoopCounter;
            if (LoopCounter == null) newLoopCounter = new int[1]; else newLoopCounter = new int[LoopCounter.Length + 1];
            // Copy old blocks to new array
            if(Blocks != null) for (int i = 0; i < Blocks.Length; i++) newBlocks[i] = Blocks[i];
            // Copy sequence links before pos to new array
            if (blockNumber != null) for (int i = 0; i < pos; i++)
                {
                    newBlockNumber[i] = BlockNumber[i];
                    // LoopCounter is indexed alongside BlockNumber, so the two arrays must have
                    // the same length.
                    newLoopCounter[i] = LoopCounter[i];
                }
            // Copy transmitted state from the existing block to the new block
            if (!notFound) for (int i = 0; i < block.Transmitted.Length; i++)
                {
                    block.Transmitted[i] = Blocks[foundPos].Transmitted[i];
                }
            // Add new block to blocks
            if(notFound) if (Blocks == null) newBlocks[0] = block; else newBlocks[Blocks.Length] = block;
            // Add requested block number to sequence links
            newLoopCounter[pos] = loopCounter;
            // When the sequence was empty, the first block is at index 0 whatever pos was given.
            if (notFound) if (Blocks == null) newBlockNumber[0] = 0; else newBlockNumber[pos] = Blocks.Length; else newBlockNumber[pos] = foundPos;
            // Add sequence links after pos to new array
            if (blockNumber != null) for (int i = pos; i < BlockNumber.Length; i++)
                {
                    newBlockNumber[i + 1] = BlockNumber[i];
                    newLoopCounter[i + 1] = LoopCounter[i];
                }
            // Swap new with old
            LoopCounter = newLoopCounter;
            BlockNumber = newBlockNumber;
            Blocks = newBlocks;
            // Inserting at or before LoopTo shifts the loop start down by one so it still points
            // at the same item. Example: LoopTo 2, insert at 1, LoopTo becomes 3. With a single
            // block LoopTo is left unchanged.
            if (pos <= LoopTo && Blocks.Length > 1) LoopTo++; // If we had more than one block and we now add the second one (or more), increment loopTo

        }

        /// <summary>
        /// Resets every block's per-channel sent flags to false and stores the channel count for
        /// blocks added later.
        /// </summary>
        public void StartTransmitting(int channels)
        {
            transmissionStarted = true;
            this.noOfChannels = channels;
            if (Blocks == null) return;
            for (int j = 0; j < Blocks.Length; j++)
            {
                Blocks[j].Transmitted = new bool[channels];
                for (int i = 0; i < channels; i++) Blocks[j].Transmitted[i] = false;
            }
        }
    }

    public class ProgressStatusArg
    {
        public string Status;
        public double Progress;
        public ProgressStatusArg(string status, double progress)
        {
            Progress = progress;
            Status = status;
        }
    }
}
