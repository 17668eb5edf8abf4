/*
 * Rewrites each block of a PatternSequence into per-channel raw data. A block made of one
 * exclusive macro is replaced by that macro's own description. Any other block is read description
 * by description into per-channel lists of sub-blocks. Those lists are then synced, padded,
 * 8b/10b-encoded, bit-flipped, spread or PWM-encoded, merged, and written back as a
 * MultiblockContainerDescription with idle 'E' bits resolved. ProcessSequence drives this block by
 * block and checks memory, loop and step limits. The private macro methods, reached through
 * MacroInvoker, read and change shared per-block fields, so they only make sense while
 * ProcessBlock runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Antlr.Runtime;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Keeps per-run and per-block state in instance fields, with ProcessSequence as the entry
    /// point. HandleMultiBlock creates child instances of this class that share the sequence and
    /// the constraints object to process nested channel groups.
    /// </summary>
    public class SequencePostprocessor
    {
        #region Inner Classes

        /// <summary>
        /// Describes how the bits of one sub-block are retimed: spread from DataRate to the
        /// sequence's highest rate, PWM-encoded, or left as they are when neither flag is set.
        /// Sub-blocks whose encodings are Equals-equal are merged and measured as one run, so every
        /// field that changes the encoded output has to take part in Equals.
        /// </summary>
        private class SubBlockEncoding
        {
            #region Members

            private bool m_ApplySpreading;
            private bool m_ApplyPwm;

            /// <summary>
            /// Only a starting value: ProcessSequence overwrites it with the block's rate at the
            /// start of every block, and Rate, CustomRate and PWM replace the channel's encoding
            /// object.
            /// </summary>
            public decimal DataRate = 1000000000;
            public double PwmZeroRatio = 0.67;
            public double PwmMinActualDatarate;
            public double PwmMaxActualDatarate = double.MaxValue;
            public bool PwmInverted;
            public double PwmVariationSpeed = 50;
            public double PwmMinVariation = 1;
            public double PwmMaxVariation = 1;
            /// <summary>
            /// Filled from the constraints' block length granularity by PWM() and handed on to
            /// PwmEncoder.SetParams.
            /// </summary>
            public int PwmPatternGranularity;

            /// <summary>
            /// Any assignment clears the PWM flag, even an assignment of false, so assigning false
            /// turns both flags off and CreatePatternEncoder then falls back to a plain
            /// PatternEncoder.
            /// </summary>
            public bool ApplySpreading
            {
                set
                {
                    m_ApplyPwm = false;
                    m_ApplySpreading = value;
                }
                get
                {
                    return m_ApplySpreading;
                }
            }
            /// <summary>
            /// Counterpart of ApplySpreading: any assignment clears spreading first, so the two
            /// flags are never both set through the setters.
            /// </summary>
            public bool ApplyPwm
            {
                set
                {
                    m_ApplySpreading = false;
                    m_ApplyPwm = value;
                }
                get
                {
                    return m_ApplyPwm;
                }
            }

            #endregion
            #region Constructor, Copy Constructor

            public SubBlockEncoding()
            {
            }

            /// <summary>
            /// Copies the private flags directly, because going through the setters would let the
            /// second assignment clear the first. The copy is a separate object, so later changes
            /// to either one do not reach the other.
            /// </summary>
            public SubBlockEncoding(SubBlockEncoding subBlockEncoding)
            {
                m_ApplyPwm = subBlockEncoding.ApplyPwm;
                m_ApplySpreading = subBlockEncoding.ApplySpreading;
                DataRate = subBlockEncoding.DataRate;
                PwmZeroRatio = subBlockEncoding.PwmZeroRatio;
                PwmMinActualDatarate = subBlockEncoding.PwmMinActualDatarate;
                PwmMaxActualDatarate = subBlockEncoding.PwmMaxActualDatarate;
                PwmInverted = subBlockEncoding.PwmInverted;
                PwmVariationSpeed = subBlockEncoding.PwmVariationSpeed;
                PwmMinVariation = subBlockEncoding.PwmMinVariation;
                PwmMaxVariation = subBlockEncoding.PwmMaxVariation;
                PwmPatternGranularity = subBlockEncoding.PwmPatternGranularity;
            }

            #endregion
            #region Public methods

            /// <summary>
            /// Overload used by FinishCurrentSubBlocks, CoalesceSubBlocks and
            /// CalculateChannelLengthAfterEncoding to decide whether two runs can share one
            /// encoder; doubles are compared exactly. A null argument gives false, which
            /// CalculateChannelLengthAfterEncoding meets on its first pattern sub-block.
            /// </summary>
            public bool Equals(SubBlockEncoding subBlockEncoding)
            {
                if (subBlockEncoding == null)
                    return false;

                return (
                    m_ApplyPwm == subBlockEncoding.ApplyPwm &&
                    m_ApplySpreading == subBlockEncoding.ApplySpreading &&
                    DataRate == subBlockEncoding.DataRate &&
                    PwmZeroRatio == subBlockEncoding.PwmZeroRatio &&
                    PwmMinActualDatarate == subBlockEncoding.PwmMinActualDatarate &&
                    PwmMaxActualDatarate == subBlockEncoding.PwmMaxActualDatarate &&
                    PwmInverted == subBlockEncoding.PwmInverted &&
                    PwmVariationSpeed == subBlockEncoding.PwmVariationSpeed &&
                    PwmMinVariation == subBlockEncoding.PwmMinVariation &&
                    PwmMaxVariation == subBlockEncoding.PwmMaxVariation &&
                    PwmPatternGranularity == subBlockEncoding.PwmPatternGranularity
                );
            }

            #endregion
        }
        /// <summary>
        /// Common base of all items in a per-channel sub-block list, whose kinds are told apart
        /// with 'is' tests. SyncSubBlock derives from PaddingSubBlock, and both derive from
        /// PatternSubBlock, so the order of those tests decides which branch a sync or padding
        /// sub-block takes.
        /// </summary>
        private abstract class SubBlock
        {
        }

        /// <summary>
        /// A run of channel bits held as the characters '0', '1' and 'E', tagged with the encoding
        /// to apply to it. 'E' is resolved in CreateFinalDataWithElectricalIdle. ExcessBits counts
        /// bits by which padding overshot; CalculateChannelLengthAfterEncoding subtracts them when
        /// measuring, and ProcessPatternEncoding trims that many bits from the end after encoding.
        /// </summary>
        private class PatternSubBlock : SubBlock
        {
            #region Members

            public StringBuilder Data;
            public SubBlockEncoding Encoding;
            public int ExcessBits;

            #endregion
            #region Constructors, Copy Constructors

            public PatternSubBlock()
            {
                Data = new StringBuilder();
                Encoding = new SubBlockEncoding();
                ExcessBits = 0;
            }

            /// <summary>
            /// Copies the encoding into a new object and copies the data only when copyData is
            /// true. ExcessBits starts at zero instead of being copied.
            /// </summary>
            public PatternSubBlock(PatternSubBlock subBlock, bool copyData)
            {
                Data = new StringBuilder();
                if (copyData)
                    Data.Append(subBlock.Data);
                Encoding = new SubBlockEncoding(subBlock.Encoding);

                ExcessBits = 0;
            }

            public PatternSubBlock(SubBlockEncoding subBlockEncoding)
            {
                Data = new StringBuilder();
                Encoding = new SubBlockEncoding(subBlockEncoding);
                ExcessBits = 0;
            }

            #endregion
            #region Public methods

            /// <summary>
            /// Raw length before encoding. SymbolSubBlock overrides it because its Data stays empty
            /// until 8b/10b encoding.
            /// </summary>
            public virtual int GetPatternLength()
            {
                return (Data != null ? Data.Length : 0);
            }

            #endregion
        }

        /// <summary>
        /// An unencoded 8b/10b symbol with a repetition count, kept apart from plain bits until
        /// Process8b10bEncoding replaces it with a PatternSubBlock holding the 10-bit codes.
        /// </summary>
        private class SymbolSubBlock : PatternSubBlock
        {
            public SymbolDescription Symbol;

            public SymbolSubBlock(SymbolDescription symbol)
            {
                Symbol = symbol;
            }
            /// <summary>
            /// Stores the given encoding object itself, replacing the fresh one the base
            /// constructor made, so the symbol shares the caller's encoding instance.
            /// </summary>
            public SymbolSubBlock(SymbolDescription symbol, SubBlockEncoding subBlockEncoding)
            {
                Symbol = symbol;
                Encoding = subBlockEncoding;
            }

            public override int GetPatternLength()
            {
                // Counts ten bits per repetition, the size of one 8b/10b code; for example
                // Repetitions 3 gives 30.
                return Symbol.Repetitions * 10;
            }
        }

        /// <summary>
        /// Carries an instrument macro such as SetM8000Param through processing unchanged.
        /// CreateFinalDataWithElectricalIdle writes it back out as a description between the raw
        /// data parts. CoalesceSubBlocks treats it as a boundary that pattern runs cannot merge
        /// across.
        /// </summary>
        private class MacroSubBlock : SubBlock
        {
            public MacroDescription Macro;
            public MacroSubBlock(MacroDescription macro)
            {
                Macro = macro;
            }
        }

        /// <summary>
        /// Placeholder created by the Pad macros. ProcessPad fills its Data, or inserts copies of
        /// block data in front of it. PaddingPattern and PaddingSymbol are never both set; when
        /// both are null, the padding source is the block's own data.
        /// </summary>
        private class PaddingSubBlock : PatternSubBlock
        {
            #region Members

            public string PaddingPattern;
            public SymbolDescription PaddingSymbol;
            public PaddingModeE Mode;

            #endregion
            #region Constructors, Copy Constructors

            public PaddingSubBlock(PaddingSubBlock paddingSubBlock, bool copyData)
                : base(paddingSubBlock, copyData)
            {
                PaddingPattern = paddingSubBlock.PaddingPattern;
                PaddingSymbol = paddingSubBlock.PaddingSymbol;
                Mode = paddingSubBlock.Mode;
            }

            public PaddingSubBlock(SubBlockEncoding encoding, string paddingPattern, PaddingModeE mode)
                : base(encoding)
            {
                PaddingPattern = paddingPattern;
                PaddingSymbol = null;
                Mode = mode;
            }

            /// <summary>
            /// Symbol padding only works in whole symbols, so the mode is fixed to Atomic.
            /// </summary>
            public PaddingSubBlock(SubBlockEncoding encoding, SymbolDescription paddingSymbol)
                : base(encoding)
            {
                PaddingPattern = null;
                PaddingSymbol = paddingSymbol;
                Mode = PaddingModeE.Atomic;
            }

            #endregion
            #region Public methods

            /// <summary>
            /// Length of one padding unit in raw bits: ten per symbol repetition, or the pattern's
            /// length. It is zero when padding with block data, which ProcessPad takes as the
            /// signal for that case.
            /// </summary>
            public int GetPaddingPatternLength()
            {
                if (PaddingSymbol != null)
                    return PaddingSymbol.Repetitions * 10;
                if (PaddingPattern != null)
                    return PaddingPattern.Length;

                return 0;
            }

            #endregion
        }

        /// <summary>
        /// Placeholder created by the Sync macros. ProcessSync pads the sync sub-blocks that share
        /// one SyncID across the channels, so that each channel reaches the same encoded position
        /// at that point.
        /// </summary>
        private class SyncSubBlock : PaddingSubBlock
        {
            #region Members

            public int SyncID;

            #endregion
            #region Constructors, Copy Constructors

            public SyncSubBlock(SyncSubBlock syncSubBlock, bool copyData)
                : base(syncSubBlock, copyData)
            {
                SyncID = syncSubBlock.SyncID;
            }

            public SyncSubBlock(SubBlockEncoding encoding, string paddingPattern, PaddingModeE mode, int syncID)
                : base(encoding, paddingPattern, mode)
            {
                SyncID = syncID;
            }

            public SyncSubBlock(SubBlockEncoding encoding, SymbolDescription paddingSymbol, int syncID)
                : base(encoding, paddingSymbol)
            {
                SyncID = syncID;
            }

            #endregion
        }

        /// <summary>
        /// Error-insertion marker. DoErrorInsertion acts on FlipBit and Process8b10bEncoding acts
        /// on FlipDisparity; CoalesceSubBlocks then drops the marker.
        /// </summary>
        private class ErrorSubBlock : SubBlock
        {
            #region Members

            public bool FlipBit;
            public bool FlipDisparity;

            #endregion
            #region Constructors, Copy Constructors

            public ErrorSubBlock(bool flipBit, bool flipDisparity)
            {
                FlipBit = flipBit;
                FlipDisparity = flipDisparity;
            }

            #endregion
        }

        /// <summary>
        /// Sets the running disparity to the given value when Process8b10bEncoding reaches it;
        /// DispReset only allows +1 or -1. CoalesceSubBlocks drops the marker afterwards.
        /// </summary>
        private class ResetDisparitySubBlock : SubBlock
        {
            #region Members

            public int Disparity;

            #endregion
            #region Constructors, Copy Constructors

            public ResetDisparitySubBlock(int disparity)
            {
                Disparity = disparity;
            }

            #endregion
        }

        /// <summary>
        /// Where ProcessSync found a matching sync sub-block. Index is its position in the
        /// channel's list, used to replace it with a symbol sub-block in place.
        /// </summary>
        private class SubBlockPosition
        {
            #region Members

            public int Channel;
            public int Index;
            public SyncSubBlock Block;

            #endregion
            #region Constructors, Copy Constructors

            public SubBlockPosition(int channel, int index, SyncSubBlock block)
            {
                Channel = channel;
                Index = index;
                Block = block;
            }

            #endregion
        }

        /// <summary>
        /// Marker attribute on macro methods. TryToHandleExclusiveMacroBlock hands its type to
        /// MacroInvoker.AddGateAttribute with true for blocks referenced more than once, and
        /// ProcessBlock hands it with false for ordinary macro calls.
        /// </summary>
        private class SolitudeMacroAttribute : Attribute
        {
            #region Constructor

            public SolitudeMacroAttribute()
            {
            }

            #endregion
        }

        /// <summary>
        /// Marker attribute on macros that yield a complete block description.
        /// TryToHandleExclusiveMacroBlock passes it to MacroInvoker with true when the block has a
        /// single reference; ProcessBlock and helper-macro calls pass it with false.
        /// </summary>
        private class ExclusiveMacroAttribute : Attribute
        {
            #region Constructor

            public ExclusiveMacroAttribute()
            {
            }

            #endregion
        }

        #endregion
        #region Enums

        /// <summary>
        /// How a pad or sync fills the last gap, as traced in ProcessSync. Atomic adds only whole
        /// patterns and may stop short of the target. Bitwise adds single bits only while they
        /// still fit. Minimal adds single bits even past the target and records the overshoot in
        /// ExcessBits so it can be trimmed later.
        /// </summary>
        private enum PaddingModeE
        {
            /// <summary>
            /// Minimal padding
            /// </summary>
            Minimal,
            /// <summary>
            /// Bitwise padding
            /// </summary>
            Bitwise,
            /// <summary>
            /// Atomic padding (with symbols, leaves excess bits)
            /// </summary>
            Atomic
        }

        #endregion
        #region Private Members

        /// <summary>
        /// Static fallbacks for PWM() arguments the script leaves out; SetPwmDefaults changes them
        /// for every instance in the process.
        /// </summary>
        private static double m_DefaultPwmDataRate = 100000000.0;
        private static double m_DefaultPwmMinDeviation = double.MaxValue;
        private static double m_DefaultPwmMaxDeviation = double.MaxValue;
        private static double m_DefaultPwmRatio = 0.667;
        private static bool m_DefaultPwmInversion = false;
        private static double m_DefaultPwmVariationSpeed = 50;
        private static double m_DefaultPwmMinVariation = 1;
        private static double m_DefaultPwmMaxVariation = 1;

        /// <summary>
        /// Channel count, memory size, granularity and minimum lengths. HandleMultiBlock hands this
        /// same object to child instances and temporarily changes NumberOfChannels on it.
        /// </summary>
        private ScriptConstraints m_Constraints;
        /// <summary>
        /// Macros that are not invoked here; instead they are copied into every channel as
        /// MacroSubBlock and emitted again as descriptions.
        /// </summary>
        private readonly List<string> InstrumentMacros = new List<string>(new string[] { "SetM8000Param" });
        /// <summary>
        /// Macros that may stand in a block beside an exclusive macro. BlockContainsOnlyOneMacro
        /// skips them when counting. TryToHandleExclusiveMacroBlock invokes them, apart from
        /// instrument macros, only for their effect on this object's state.
        /// </summary>
        private readonly List<string> AllowedMacrosBeneathExclusiveMacros = new List<string>(new string[] {
            "SetDistri", "DispReset", "Disable8b10b", "ConvertTo8b10b", "Rate", "CustomRate", "PWM", "SetM8000Param" });

        private bool m_UnrollForGranularity;
        private bool m_CheckRestrictions;

        /// <summary>
        /// One tracker per channel. Process8b10bEncoding starts each channel from the tracker's
        /// running disparity, and DefineAlignSymbol stores align symbol codes in the tracker.
        /// </summary>
        private DisparityTracker[] m_DisparityTrackers;
        /// <summary>
        /// Number of bits placed on one channel before non-simultaneous data moves on to the next
        /// channel; symbols count ten bits each. It is reset to 8 at every block start;
        /// ConvertTo8b10b sets it to 10 and SetDistri to any positive value.
        /// </summary>
        private int m_DistributionGranularity = 8;
        private bool m_EncodeTo8b10b;

        /// <summary>
        /// Per-channel lists of closed sub-blocks for the block being processed, built between
        /// PrepareSubBlocks and GetSubBlocks.
        /// </summary>
        private List<List<SubBlock>> m_SubBlocks;
        /// <summary>
        /// Per channel, the open sub-block that raw bits are appended to. It stays open until a
        /// symbol, a macro result or an encoding change closes it in FinishCurrentSubBlocks.
        /// </summary>
        private PatternSubBlock[] m_CurrentSubBlocks;
        /// <summary>
        /// The encoding currently in effect on each channel. Rate, CustomRate and PWM replace the
        /// entries with new objects, and each new open sub-block takes a copy of the current entry.
        /// </summary>
        private SubBlockEncoding[] m_ChannelEncodings;
        private PatternEncoder[] m_ChannelEncoders;

        /// <summary>
        /// Distribution cursor shared by DistributeData and the symbol distribution in
        /// ProcessBlock. It holds the channel that receives the next bits and how many bits that
        /// channel has received in the current chunk. ProcessBlock, the sync macros, SetDistri,
        /// ConvertTo8b10b and multiblocks reset it to channel 0.
        /// </summary>
        private int m_CurrentDistributionChannel;
        private int m_BitsOnDistributionChannel;
        /// <summary>
        /// Per channel, the index in m_SubBlocks from which SyncDataMacro starts measuring.
        /// ProcessBlock resets it to zero, and each SyncData call moves it to the end of the list.
        /// </summary>
        private int[] m_LastSubBlockIndexSyncData;

        private PatternSequence m_Sequence;
        private int m_CurrentBlockIndex;

        /// <summary>
        /// Last non-idle bit written on each source channel. It is carried from block to block so
        /// that RepeatLastBit idle continues where the previous block ended.
        /// </summary>
        private char[] m_LastBitInChannel;

        private static bool m_DoExactDisparityTracking = true;
        /// <summary>
        /// Static, so that sync IDs stay distinct across instances, including the child instances
        /// HandleMultiBlock creates for nested channel groups. GetCorrespondingSyncBlocks matches
        /// sync sub-blocks on this ID.
        /// </summary>
        private static int m_CurrentSyncId = 0;

        #endregion

        #region Public Properties

        public ScriptConstraints Constraints
        {
            set
            {
                m_Constraints = value;
            }
            get
            {
                return m_Constraints;
            }
        }
        /// <summary>
        /// When set, ProcessBlock fixes a channel made of a single pattern sub-block whose length
        /// misses the block granularity. It does so by repeating the data or by dividing the loop
        /// counts of the referencing steps.
        /// </summary>
        public bool UnrollForGranularity
        {
            set
            {
                m_UnrollForGranularity = value;
            }
            get
            {
                return m_UnrollForGranularity;
            }
        }
        /// <summary>
        /// When set, ProcessSequence throws on exceeded memory, loop level or step limits.
        /// ProcessBlock also throws on channels of unequal length and on missed granularity or
        /// minimum length.
        /// </summary>
        public bool CheckRestrictions
        {
            set
            {
                m_CheckRestrictions = value;
            }
            get
            {
                return m_CheckRestrictions;
            }
        }
        /// <summary>
        /// Static; copied into each DisparityTracker when ProcessSequence or HandleMultiBlock
        /// creates it, so a change only affects trackers created afterwards.
        /// </summary>
        public static bool DoExactDisparityTracking
        {
            set
            {
                m_DoExactDisparityTracking = value;
            }
            get
            {
                return m_DoExactDisparityTracking;
            }
        }
        #endregion

        #region Constructor

        public SequencePostprocessor()
        {
            m_Constraints = new ScriptConstraints();
            m_UnrollForGranularity = false;
            m_CheckRestrictions = false;
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Sets the static PWM defaults for all instances. Variation speed and the variation bounds
        /// keep their current values.
        /// </summary>
        public static void SetPwmDefaults(double dataRate, double minDeviation, double maxDeviation, double ratio, bool inverted)
        {
            m_DefaultPwmDataRate = dataRate;
            m_DefaultPwmMaxDeviation = maxDeviation;
            m_DefaultPwmMinDeviation = minDeviation;
            m_DefaultPwmRatio = ratio;
            m_DefaultPwmInversion = inverted;
        }

        /// <summary>
        /// Entry point. Removes unreferenced blocks, sets up per-channel state, then processes
        /// blocks in the order GetBlockIndicesInOrder returns, replacing each block's descriptions
        /// with the processed result. Afterwards it checks loop and step limits. A null sequence,
        /// step list or block list makes it return without doing anything.
        /// </summary>
        public void ProcessSequence(PatternSequence sequence)
        {
            if (sequence == null) return;
            if (sequence.Sequence == null) return;
            if (sequence.Blocks == null) return;
            m_Sequence = sequence;

            // Done first so that block indices used below refer to the compacted block array, with
            // the steps already renumbered.
            RemoveUnreferencedBlocks(sequence);

            // Created once per call, so encoders, trackers and last bits carry over from one block
            // to the next. ProcessBlock, through PrepareSubBlocks, rebuilds the sub-block lists
            // and calls Reset on the trackers for each block.
            m_DisparityTrackers = new DisparityTracker[m_Constraints.NumberOfChannels];
            m_ChannelEncoders = new PatternEncoder[m_Constraints.NumberOfChannels];
            m_ChannelEncodings = new SubBlockEncoding[m_Constraints.NumberOfChannels];
            m_LastBitInChannel = new char[m_Constraints.NumberOfChannels];
            for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
            {
                m_DisparityTrackers[iChannel] = new DisparityTracker();
                m_DisparityTrackers[iChannel].DoExactTracking = m_DoExactDisparityTracking;
                m_ChannelEncoders[iChannel] = new PatternEncoder();
                m_ChannelEncodings[iChannel] = new SubBlockEncoding();
                // Starting value for RepeatLastBit idle when a channel's first data bit is 'E'.
                m_LastBitInChannel[iChannel] = '0';
            }

            // Running totals, over all blocks so far, of channel 0 raw bits in blocks that the
            // generator sequence or the analyzer sequence references. They are compared after
            // every block, so the memory check is cumulative over the whole sequence and ignores
            // loop counts.
            int memorySizeWithoutLoops = 0;
            int memorySizeAnalyzerWithoutLoops = 0;
            SequenceStep[] analyzerSequence = sequence.GetAnalyzerSequence();
            int[] blockIndices = sequence.GetBlockIndicesInOrder(true, true);
            for (int i = 0; i < blockIndices.Length; i++)
            {
                m_CurrentBlockIndex = blockIndices[i];

                bool isBlockReferenced = IsBlockReferenced(m_CurrentBlockIndex, sequence.Sequence);
                bool isBlockAnalyzerReferenced = IsBlockReferenced(m_CurrentBlockIndex, analyzerSequence);

                // Every block starts with spreading from its own data rate, looked up through the
                // block's DataRate index. Rate macros inside the block change this only for the
                // rest of that block.
                for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
                {
                    m_ChannelEncodings[iChannel].ApplySpreading = true;
                    m_ChannelEncodings[iChannel].DataRate = sequence.DataRates[sequence.Blocks[m_CurrentBlockIndex].DataRate];
                }
                // 8b/10b mode and distribution granularity do not carry over from the previous
                // block.
                m_EncodeTo8b10b = false;
                m_DistributionGranularity = 8;

                List<PatternBlockDescription> processedBlocks = null;
                // A block consisting of one exclusive macro is replaced by that macro's own
                // description; any other block goes through ProcessBlock.
                bool handled = TryToHandleExclusiveMacroBlock(sequence, sequence.Blocks[m_CurrentBlockIndex], ref processedBlocks);

                if (handled)
                {
                    sequence.Blocks[m_CurrentBlockIndex].Descriptions.Clear();
                    sequence.Blocks[m_CurrentBlockIndex].Descriptions.AddRange(processedBlocks);
                }
                else
                {
                    // One list per channel. An empty outer list comes back for hardware PRBS
                    // blocks, and the block's descriptions are then left as they were.
                    List<List<SubBlock>> processedSubBlocks = ProcessBlock(true, sequence.Blocks[m_CurrentBlockIndex].Descriptions);
                    if (processedSubBlocks != null && processedSubBlocks.Count > 0)
                    {
                        MultiblockContainerDescription multiblock = new MultiblockContainerDescription();
                        int channelsSoFar = 0;
                        // channelsSoFar numbers the output channels. An idle method that needs a
                        // second output channel shifts all later channels up by one. With two
                        // channels and channel 0 using GateOne, channel 0 yields outputs 0 and 1
                        // and channel 1 becomes output 2.
                        for (int iSubBlockChannel = 0; iSubBlockChannel < m_Constraints.NumberOfChannels; iSubBlockChannel++)
                        {
                            char lastBitInChannel = m_LastBitInChannel[iSubBlockChannel];
                            MultiblockChannelsDescription[] generatedChannels = CreateFinalDataWithElectricalIdle(processedSubBlocks[iSubBlockChannel], iSubBlockChannel, channelsSoFar, ref lastBitInChannel);

                            foreach (MultiblockChannelsDescription block in generatedChannels)
                            {
                                if (block.Descriptions.Count <= 0)
                                    throw new PlaintextScriptException("Script Post-Processor", "Block has zero length data");
                                multiblock.Channels.Add(block);
                            }

                            channelsSoFar += generatedChannels.Length;
                            m_LastBitInChannel[iSubBlockChannel] = lastBitInChannel;

                            // Only channel 0 is measured. The other channels are expected to be
                            // equally long, which ProcessBlock enforces under CheckRestrictions.
                            if (iSubBlockChannel == 0)
                            {
                                foreach (PatternBlockDescription b in generatedChannels[0].Descriptions)
                                    if (b is RawdataDescription)
                                    {
                                        if (isBlockReferenced)
                                            memorySizeWithoutLoops += ((RawdataDescription)b).LengthInBits;
                                        if (isBlockAnalyzerReferenced)
                                            memorySizeAnalyzerWithoutLoops += ((RawdataDescription)b).LengthInBits;
                                    }
                            }
                        }

                        sequence.Blocks[m_CurrentBlockIndex].Descriptions.Clear();
                        sequence.Blocks[m_CurrentBlockIndex].Descriptions.Add(multiblock);
                    }
                }

                #region Check memory, resolution, etc.

                // Thrown as soon as the running total passes the memory size, naming the surplus;
                // 1,200,000 bits against 1,000,000 reports 200,000 bits too much.
                if (m_CheckRestrictions && memorySizeWithoutLoops > m_Constraints.ChannelMemorySize)
                {
                    throw new PlaintextScriptException("Script Post-Processor", "Generator memory capacity of " +
                        m_Constraints.ChannelMemorySize.ToString("#,##0") + " bits exceeded (" +
                        (memorySizeWithoutLoops - m_Constraints.ChannelMemorySize).ToString("#,##0") +
                        " bits too much). Try defining a shorter pattern.");
                }
                if (m_CheckRestrictions && memorySizeAnalyzerWithoutLoops > m_Constraints.ChannelMemorySize)
                {
                    throw new PlaintextScriptException("Script Post-Processor", "Analyzer memory capacity of " +
                        m_Constraints.ChannelMemorySize.ToString("#,##0") + " bits exceeded (" +
                        (memorySizeAnalyzerWithoutLoops - m_Constraints.ChannelMemorySize).ToString("#,##0") +
                        " bits too much). Try defining a shorter pattern.");
                }

                #endregion
            }

            // Loop depth and step counts are checked once, after every block has been processed.
            // The analyzer sequence gets its own check only when it is a custom one.
            int maxLoopLevels, maxSteps, maxStepsPlusLoops;
            if (m_CheckRestrictions)
            {
                sequence.AnalyzeSequence(sequence.Sequence, m_Constraints.OuterInfiniteLoopCountsAsLoopLevel,
                    out maxLoopLevels, out maxSteps, out maxStepsPlusLoops);
                if (maxLoopLevels > m_Constraints.MaxLoopLevels)
                    throw new PlaintextScriptException("Script Post-Processor", "Max loop level of " +
                        m_Constraints.MaxLoopLevels + " exceeded");
                if (maxSteps > m_Constraints.MaxSequenceSteps)
                    throw new PlaintextScriptException("Script Post-Processor", "Max number of sequence steps of " +
                        m_Constraints.MaxSequenceSteps + " exceeded");
                // The combined limit is compared with the sum of maxSteps and maxStepsPlusLoops as
                // AnalyzeSequence reports them.
                if (maxSteps + maxStepsPlusLoops > m_Constraints.MaxSequenceStepsPlusLoops)
                    throw new PlaintextScriptException("Script Post-Processor", "Max number of sequence steps plus loops of " +
                        m_Constraints.MaxSequenceStepsPlusLoops + " exceeded");

                if (sequence.CustomAnalyzerSequence)
                {
                    sequence.AnalyzeSequence(sequence.GetAnalyzerSequence(), m_Constraints.OuterInfiniteLoopCountsAsLoopLevel,
                        out maxLoopLevels, out maxSteps, out maxStepsPlusLoops);
                    if (maxLoopLevels > m_Constraints.MaxLoopLevels)
                        throw new PlaintextScriptException("Script Post-Processor", "Max loop level of " +
                            m_Constraints.MaxLoopLevels + " exceeded in analyzer sequence");
                    if (maxSteps > m_Constraints.MaxSequenceSteps)
                        throw new PlaintextScriptException("Script Post-Processor", "Max number of sequence steps of " +
                            m_Constraints.MaxSequenceSteps + " exceeded in analyzer sequence");
                    if (maxSteps + maxStepsPlusLoops > m_Constraints.MaxSequenceStepsPlusLoops)
                        throw new PlaintextScriptException("Script Post-Processor", "Max number of sequence steps plus loops of " +
                            m_Constraints.MaxSequenceStepsPlusLoops + " exceeded in analyzer sequence");
                }
            }
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Handles a block that holds one main macro, possibly with helper and instrument macros.
        /// Helper macros such as ConvertTo8b10b run first for their effect on state. The main macro
        /// is invoked with the Exclusive gate when the block has a single reference, otherwise with
        /// the Solitude gate. Instrument macros are wrapped around each channel group of a
        /// multiblock result. Returns false, leaving processedBlocks untouched, when any invocation
        /// fails or no main result comes back; ProcessSequence then falls back to ProcessBlock.
        /// </summary>
        private bool TryToHandleExclusiveMacroBlock(PatternSequence sequence, PatternBlock patternBlock, ref List<PatternBlockDescription> processedBlocks)
        {
            if (!BlockContainsOnlyOneMacro(patternBlock))
                return false;

            // Helper macros such as Rate call FinishCurrentSubBlocks, which needs the per-channel
            // lists and open sub-blocks prepared here.
            PrepareSubBlocks();
            List<PatternBlockDescription> preMacroDescriptions = new List<PatternBlockDescription>();
            PatternBlockDescription processedDescr = null;
            List<PatternBlockDescription> postMacroDescriptions = new List<PatternBlockDescription>();

            foreach (PatternBlockDescription descr in patternBlock.Descriptions)
            {
                if (descr is MacroDescription)
                {
                    MacroDescription macroDescr = (MacroDescription)descr;

                    // handle instrument macros
                    if (InstrumentMacros.Contains(macroDescr.MacroName))
                    {
                        // Whether an instrument macro stands before or after the main macro
                        // depends on whether the main macro's result already exists, so their
                        // order in the block is kept.
                        if (processedDescr == null)
                            preMacroDescriptions.Add(descr);
                        else
                            postMacroDescriptions.Add(descr);
                    }
                    else
                    {
                        if (AllowedMacrosBeneathExclusiveMacros.Contains(macroDescr.MacroName))
                        {
                            // macros that are necessary in combination with the exclusive macro
                            // for example ConvertTo8b10b()
                            MacroInvoker invokerFillGeneratorData = new MacroInvoker(this);
                            invokerFillGeneratorData.AddGateAttribute(typeof(ExclusiveMacroAttribute), false);
                            invokerFillGeneratorData.AddGateAttribute(typeof(SolitudeMacroAttribute), false);
                            List<List<SubBlock>> preSubBlocks;
                            // The helper's returned sub-blocks are discarded, because it is run
                            // only for the fields it changes. If it cannot be invoked, the whole
                            // block falls back to ProcessBlock.
                            bool found2 = invokerFillGeneratorData.InvokeMacro(macroDescr, out preSubBlocks);

                            if (!found2)
                                return false;
                        }
                        else
                        {
                            MacroInvoker invoker = new MacroInvoker(this);
                            // A block referenced by exactly one step gets the Exclusive gate, any
                            // other block the Solitude gate. The sequenced pause and fill macros
                            // carry only ExclusiveMacroAttribute, while HardwarePRBS and ILT carry
                            // both attributes.
                            if (BlockIsOnlyUsedOnceInSequence(sequence, patternBlock))
                                invoker.AddGateAttribute(typeof(ExclusiveMacroAttribute), true);
                            else
                                invoker.AddGateAttribute(typeof(SolitudeMacroAttribute), true);
                            bool found = invoker.InvokeMacro(macroDescr, out processedDescr); // calls macro
                            if (!found)
                                return false;
                        }
                    }
                }
            }

            // A block made only of helper and instrument macros has no main result, so
            // ProcessBlock handles it.
            if (processedDescr == null)
                return false;

            // Instrument macros from before the main macro go to the front of every channel group
            // in their original order, and those after it go to the end. For example, pre-macros A
            // and B are inserted at positions 0 and 1.
            if (processedDescr is MultiblockContainerDescription)
            {
                foreach (MultiblockChannelsDescription mc in ((MultiblockContainerDescription)processedDescr).Channels)
                {
                    for (int i = 0; i < preMacroDescriptions.Count; i++)
                        mc.Descriptions.Insert(i, preMacroDescriptions[i]);
                    mc.Descriptions.AddRange(postMacroDescriptions);
                }
            }
            else
            {
                // A result that is not a multiblock, such as hardware PRBS or link training,
                // cannot carry instrument macros, so any such macro in the block is an error.
                if (preMacroDescriptions.Count > 0 || postMacroDescriptions.Count > 0)
                    throw new PlaintextScriptException("Script Post-Processor", "Invalid data: block \"" + patternBlock.Name + "\" contains mutual exclusive hardware features");
            }

            processedBlocks = new List<PatternBlockDescription>();
            processedBlocks.Add(processedDescr);
            return true;
        }

        /// <summary>
        /// True only when every description is a macro and exactly one of them is outside
        /// AllowedMacrosBeneathExclusiveMacros. Any raw data or symbol sets the count to -1 and
        /// ends the scan. ConvertTo8b10b plus Pause0 gives true; Pause0 plus Pause1 counts 2 and
        /// gives false; Pause0 plus raw data gives false.
        /// </summary>
        private bool BlockContainsOnlyOneMacro(PatternBlock patternBlock)
        {
            int nonMacroCount = 0;

            foreach (PatternBlockDescription descr in patternBlock.Descriptions)
            {
                if (descr is MacroDescription)
                {
                    MacroDescription macroDescr = (MacroDescription)descr;

                    // ignore instrument or raw-pattern macros
                    if (AllowedMacrosBeneathExclusiveMacros.Contains(macroDescr.MacroName))
                        continue;

                    nonMacroCount++;
                    if (nonMacroCount > 1)
                        break;
                }
                else
                {
                    nonMacroCount = -1;
                    break;
                }
            }

            return (nonMacroCount == 1);
        }

        /// <summary>
        /// Counts the steps GetReferencingSteps returns for m_CurrentBlockIndex, looking in the
        /// analyzer sequence when a custom one exists; true only when there is exactly one.
        /// </summary>
        private bool BlockIsOnlyUsedOnceInSequence(PatternSequence sequence, PatternBlock patternBlock)
        {
            bool useAnalyzerSequence = sequence.CustomAnalyzerSequence;
            return (sequence.GetReferencingSteps(m_CurrentBlockIndex, false, true, useAnalyzerSequence).Length == 1);
        }

        /// <summary>
        /// Turns one source channel's processed sub-blocks into one or two output channel groups,
        /// numbered from totalChannelsSoFar, and replaces each 'E' according to that channel's idle
        /// method. Macro sub-blocks go to the first group only, and sub-blocks of other kinds are
        /// skipped. lastBit is read and updated for RepeatLastBit, so idle continues across calls.
        /// </summary>
        private MultiblockChannelsDescription[] CreateFinalDataWithElectricalIdle(List<SubBlock> subBlocks, int originalChannel, int totalChannelsSoFar, ref char lastBit)
        {
            List<MultiblockChannelsDescription> channels = new List<MultiblockChannelsDescription>();
            MultiblockChannelsDescription nonHalfRateChannel = new MultiblockChannelsDescription();
            nonHalfRateChannel.ChannelIndices.Add(totalChannelsSoFar);
            MultiblockChannelsDescription halfRateChannel = null;
            // lastSquelchValue is true while M8000Idle has switched squelch on for idle bits.
            // squelch remembers the value the script last set through a SetM8000Param Squelch
            // argument, and that value is restored when idle ends.
            bool lastSquelchValue = false;
            bool squelch = false;

            foreach (SubBlock subBlock in subBlocks)
            {
                if (subBlock is MacroSubBlock)
                {
                    // An idle stretch still open when a macro arrives is closed first by restoring
                    // the script's squelch value, so the macro follows the squelch state the
                    // script itself set.
                    if (lastSquelchValue)
                    {
                        MacroDescription squelchOnMacro = new MacroDescription("SetM8000Param",
                            new MacroArgumentDescription("Squelch", squelch ? "true" : "false"));
                        nonHalfRateChannel.Descriptions.Add(squelchOnMacro);
                        lastSquelchValue = false;
                    }
                    if (((MacroSubBlock)subBlock).Macro.MacroName == "SetM8000Param")
                        foreach (MacroArgumentDescription mad in ((MacroSubBlock)subBlock).Macro.Arguments)
                            if (mad.ArgumentName == "Squelch")
                                squelch = (mad.ArgumentValue == "true");
                    nonHalfRateChannel.Descriptions.Add(((MacroSubBlock)subBlock).Macro);
                }
                else if (subBlock is PatternSubBlock)
                {
                    // Data is set to null right after it is read, so the sub-block cannot be
                    // measured or emitted again after this call.
                    string binaryData = ((PatternSubBlock)subBlock).Data.ToString();
                    ((PatternSubBlock)subBlock).Data = null; // release the blocks memory as far as possible

                    string halfRateData = null;

                    // Looked up by source channel, not by output channel index.
                    ElectricalIdleMethodE electricalIdleMethod = m_Constraints.ElectricalIdleMethods[originalChannel];
                    if (electricalIdleMethod == ElectricalIdleMethodE.StaticZero)
                    {
                        binaryData = binaryData.Replace('E', '0');
                    }
                    else if (electricalIdleMethod == ElectricalIdleMethodE.StaticOne)
                    {
                        binaryData = binaryData.Replace('E', '1');
                    }
                    else if (electricalIdleMethod == ElectricalIdleMethodE.RepeatLastBit)
                    {
                        // Each 'E' repeats the last real bit, continuing from the previous
                        // sub-block or block. With lastBit '0', '1EE0E' becomes '11100' and
                        // lastBit ends as '0'.
                        StringBuilder newBinaryData = new StringBuilder(binaryData.Length);
                        for (int i = 0; i < binaryData.Length; i++)
                        {
                            char c = binaryData[i];
                            if (c == 'E')
                            {
                                newBinaryData.Append(lastBit);
                            }
                            else
                            {
                                newBinaryData.Append(c);
                                lastBit = c;
                            }
                        }
                        binaryData = newBinaryData.ToString();
                    }
                    else if (electricalIdleMethod == ElectricalIdleMethodE.HalfRateClock)
                    {
                        // Idle bits toggle starting from '0' in each sub-block, and data bits do
                        // not reset the toggle within the sub-block, so 'EEE1E' becomes '01011'.
                        StringBuilder newBinaryData = new StringBuilder(binaryData.Length);
                        char currentHalfRateBit = '0';
                        for (int i = 0; i < binaryData.Length; i++)
                        {
                            char c = binaryData[i];
                            if (c == 'E')
                            {
                                newBinaryData.Append(currentHalfRateBit);
                                currentHalfRateBit = (currentHalfRateBit == '0' ? '1' : '0');
                            }
                            else
                            {
                                newBinaryData.Append(c);
                            }
                        }
                        binaryData = newBinaryData.ToString();
                    }
                    else if (electricalIdleMethod == ElectricalIdleMethodE.DualHalfRateClock)
                    {
                        // Builds two channels that share data bits but carry opposite toggles
                        // during idle, the second one taking the value after the flip. 'EE1' gives
                        // '011' on the first channel and '101' on the second.
                        StringBuilder newDataNonHalfRate = new StringBuilder(binaryData.Length);
                        StringBuilder newDataHalfRate = new StringBuilder(binaryData.Length);
                        char currentHalfRateBit = '0';
                        for (int i = 0; i < binaryData.Length; i++)
                        {
                            char c = binaryData[i];
                            if (c == 'E')
                            {
                                newDataNonHalfRate.Append(currentHalfRateBit);
                                currentHalfRateBit = (currentHalfRateBit == '0' ? '1' : '0');
                                newDataHalfRate.Append(currentHalfRateBit);
                            }
                            else
                            {
                                newDataNonHalfRate.Append(c);
                                newDataHalfRate.Append(c);
                            }
                        }
                        binaryData = newDataNonHalfRate.ToString();
                        halfRateData = newDataHalfRate.ToString();
                    }
                    else if (electricalIdleMethod == ElectricalIdleMethodE.ChannelAdd)
                    {
                        // The second channel is '1' during idle and copies data bits, with any
                        // character other than '1' counting as '0'; the main channel sends '0'
                        // during idle. '1E0' gives '100' and '110'.
                        StringBuilder halfRateDataBuilder = new StringBuilder(binaryData.Length);
                        for (int i = 0; i < binaryData.Length; i++)
                        {
                            char c = binaryData[i];
                            if (c == 'E')
                            {
                                halfRateDataBuilder.Append('1');
                            }
                            else
                            {
                                halfRateDataBuilder.Append((c == '1') ? '1' : '0');
                            }
                        }
                        halfRateData = halfRateDataBuilder.ToString();
                        binaryData = binaryData.Replace('E', '0');
                    }
                    else if (electricalIdleMethod == ElectricalIdleMethodE.ChannelAddCrossover)
                    {
                        // The second channel is '0' during idle and carries inverted data; '1E0'
                        // gives main '100' and second '001'.
                        StringBuilder halfRateDataBuilder = new StringBuilder(binaryData.Length);
                        for (int i = 0; i < binaryData.Length; i++)
                        {
                            char c = binaryData[i];
                            if (c == 'E')
                            {
                                halfRateDataBuilder.Append('0');
                            }
                            else
                            {
                                halfRateDataBuilder.Append((c == '1') ? '0' : '1');
                            }
                        }
                        halfRateData = halfRateDataBuilder.ToString();
                        binaryData = binaryData.Replace('E', '0');
                    }
                    else if (electricalIdleMethod == ElectricalIdleMethodE.GateOne)
                    {
                        // The second channel marks idle positions with '1', so '1E0' gives main
                        // '100' and second '010'.
                        StringBuilder halfRateDataBuilder = new StringBuilder(binaryData.Length);
                        for (int i = 0; i < binaryData.Length; i++)
                        {
                            halfRateDataBuilder.Append((binaryData[i] == 'E') ? '1' : '0');
                        }
                        halfRateData = halfRateDataBuilder.ToString();
                        binaryData = binaryData.Replace('E', '0');
                    }
                    else if (electricalIdleMethod == ElectricalIdleMethodE.GateZero)
                    {
                        // Inverse of GateOne: '1E0' gives main '100' and second '101'.
                        StringBuilder halfRateDataBuilder = new StringBuilder(binaryData.Length);
                        for (int i = 0; i < binaryData.Length; i++)
                        {
                            halfRateDataBuilder.Append((binaryData[i] == 'E') ? '0' : '1');
                        }
                        halfRateData = halfRateDataBuilder.ToString();
                        binaryData = binaryData.Replace('E', '0');
                    }
                    else if (electricalIdleMethod == ElectricalIdleMethodE.M8000Idle)
                    {
                        // No second channel here: idle stretches become zeros framed by
                        // SetM8000Param Squelch macros. Pending raw data is flushed before each
                        // macro, so macro positions match bit positions. With squelch false,
                        // '11EE0' gives raw '11', Squelch true, raw '00', Squelch false, raw '0'.
                        // lastSquelchValue carries over to the next sub-block, so an idle stretch
                        // can span sub-blocks.
                        StringBuilder nonMacroDataBuilder = new StringBuilder();
                        for (int i = 0; i < binaryData.Length; i++)
                        {
                            char c = binaryData[i];
                            if (c == 'E')
                            {
                                if (!lastSquelchValue)
                                {
                                    if (nonMacroDataBuilder.Length > 0)
                                    {
                                        RawdataDescription pattern = new RawdataDescription(nonMacroDataBuilder.ToString(), false, 1, false);
                                        nonMacroDataBuilder = new StringBuilder();
                                        nonHalfRateChannel.Descriptions.Add(pattern);
                                    }

                                    MacroDescription squelchOnMacro = new MacroDescription("SetM8000Param",
                                        new MacroArgumentDescription("Squelch", "true"));
                                    nonHalfRateChannel.Descriptions.Add(squelchOnMacro);
                                }
                                lastSquelchValue = true;
                                nonMacroDataBuilder.Append('0');
                            }
                            else
                            {
                                if (lastSquelchValue)
                                {
                                    if (nonMacroDataBuilder.Length > 0)
                                    {
                                        RawdataDescription pattern = new RawdataDescription(nonMacroDataBuilder.ToString(), false, 1, false);
                                        nonMacroDataBuilder = new StringBuilder();
                                        nonHalfRateChannel.Descriptions.Add(pattern);
                                    }

                                    MacroDescription squelchOnMacro = new MacroDescription("SetM8000Param",
                                        new MacroArgumentDescription("Squelch", squelch ? "true" : "false"));
                                    nonHalfRateChannel.Descriptions.Add(squelchOnMacro);
                                }
                                lastSquelchValue = false;
                                nonMacroDataBuilder.Append(c);
                            }
                        }
                        if (nonMacroDataBuilder.Length > 0)
                        {
                            RawdataDescription pattern = new RawdataDescription(nonMacroDataBuilder.ToString(), false, 1, false);
                            nonMacroDataBuilder = new StringBuilder();
                            nonHalfRateChannel.Descriptions.Add(pattern);
                        }
                        // The raw data was already emitted in pieces, so the single-description
                        // path below is skipped.
                        binaryData = null;
                    }

                    // Every other idle method yields one RawdataDescription per pattern sub-block
                    // in the first group.
                    if (binaryData != null)
                    {
                        RawdataDescription pattern = new RawdataDescription();
                        pattern.SetBinData(binaryData);
                        nonHalfRateChannel.Descriptions.Add(pattern);
                    }

                    if (halfRateData != null)
                    {
                        // The second group is created by the first sub-block that yields half-rate
                        // data, and it takes the output index right after the first group.
                        if (halfRateChannel == null)
                        {
                            halfRateChannel = new MultiblockChannelsDescription();
                            halfRateChannel.ChannelIndices.Add(totalChannelsSoFar + 1);
                        }
                        RawdataDescription pattern = new RawdataDescription();
                        pattern.SetBinData(halfRateData);
                        halfRateChannel.Descriptions.Add(pattern);
                    }
                }
            }
            channels.Add(nonHalfRateChannel);
            if (halfRateChannel != null)
                channels.Add(halfRateChannel);

            return channels.ToArray();
        }

        /// <summary>
        /// Starts a fresh sub-block collection: empty closed lists, one open sub-block per channel
        /// carrying a copy of the channel's current encoding, and Reset on each disparity tracker.
        /// Must run before any AddToSubBlocks call.
        /// </summary>
        private void PrepareSubBlocks()
        {
            m_SubBlocks = new List<List<SubBlock>>();
            m_CurrentSubBlocks = new PatternSubBlock[m_Constraints.NumberOfChannels];
            for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
            {
                m_SubBlocks.Add(new List<SubBlock>());
                m_CurrentSubBlocks[iChannel] = new PatternSubBlock(m_ChannelEncodings[iChannel]);
                m_DisparityTrackers[iChannel].Reset();
            }
        }

        /// <summary>
        /// Appends macro output after the bits collected so far, closing open sub-blocks first so
        /// the order is kept. Channels beyond the length of the given list get nothing.
        /// </summary>
        private void AddToSubBlocks(List<List<SubBlock>> subBlocks)
        {
            FinishCurrentSubBlocks();

            for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
                if (subBlocks.Count > iChannel)
                    m_SubBlocks[iChannel].AddRange(subBlocks[iChannel]);
        }
        /// <summary>
        /// Appends to the open sub-blocks without closing them, so consecutive raw data on the same
        /// encoding ends up in one sub-block.
        /// </summary>
        private void AddToSubBlocks(StringBuilder[] channelData)
        {
            for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
                if (channelData.Length > iChannel)
                    m_CurrentSubBlocks[iChannel].Data.Append(channelData[iChannel]);
        }
        private void AddToSubBlocks(string data, int channel)
        {
            m_CurrentSubBlocks[channel].Data.Append(data);
        }
        /// <summary>
        /// Closes the open sub-blocks of every channel before adding the symbol, so bits before and
        /// after it stay in separate sub-blocks. Each call adds its own SymbolSubBlock, which
        /// ProcessBlock relies on when it adds one per byte or per repetition.
        /// </summary>
        private void AddToSubBlocks(SymbolDescription symbol, int channel)
        {
            FinishCurrentSubBlocks();

            m_SubBlocks[channel].Add(new SymbolSubBlock(symbol, m_ChannelEncodings[channel]));
        }
        /// <summary>
        /// An open sub-block is closed if it holds data or if its encoding no longer equals the
        /// channel's current one. The second case keeps an empty sub-block whose encoding marks the
        /// switch. A fresh open sub-block then copies the current encoding.
        /// </summary>
        private void FinishCurrentSubBlocks()
        {
            for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
            {
                if (m_CurrentSubBlocks[iChannel].Data.Length > 0 || !m_CurrentSubBlocks[iChannel].Encoding.Equals(m_ChannelEncodings[iChannel]))
                {
                    m_SubBlocks[iChannel].Add(m_CurrentSubBlocks[iChannel]);
                    m_CurrentSubBlocks[iChannel] = new PatternSubBlock(m_ChannelEncodings[iChannel]);
                }
            }
        }
        /// <summary>
        /// Returns the live list, not a copy; later processing steps edit it in place.
        /// </summary>
        private List<List<SubBlock>> GetSubBlocks()
        {
            FinishCurrentSubBlocks();

            return m_SubBlocks;
        }

        /// <summary>
        /// Feeds the pattern into the channel's tracker, whose state advances, and returns the
        /// resulting running disparity. Patterns must therefore be passed in channel order.
        /// </summary>
        private int GetPatternDisparity(string binaryPattern, int channel)
        {
            m_DisparityTrackers[channel].AnalyzeNextBlock(binaryPattern);
            return m_DisparityTrackers[channel].CurrentRunningDisparity;
        }

        /// <summary>
        /// Turns a list of descriptions into per-channel sub-block lists. Each description is
        /// dispatched by type, and macros are invoked through MacroInvoker. For a top-level block
        /// the lists are then synced, padded, encoded and checked. Nested multiblock groups are
        /// processed with topLevelProcessing false, so the outer call finishes their lists after
        /// HandleMultiBlock merges them.
        /// </summary>
        private List<List<SubBlock>> ProcessBlock(bool topLevelProcessing, List<PatternBlockDescription> descriptions)
        {
            string blockName = m_Sequence.Blocks[m_CurrentBlockIndex].Name;
            // SyncData measures from the start of each new block or nested group.
            m_LastSubBlockIndexSyncData = new int[m_Constraints.NumberOfChannels];
            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
                m_LastSubBlockIndexSyncData[i] = 0;

            #region Min. Block length

            int minBlockLength;
            // A block referenced by any step that is not a counted loop with count 1 must meet the
            // longer MinBlockLengthWithLoop; one step with count 5 is already enough. Nested
            // groups have no minimum of their own.
            if (topLevelProcessing)
            {
                minBlockLength = m_Constraints.MinBlockLength;
                SequenceStep[] referencingSteps = m_Sequence.GetReferencingSteps(m_CurrentBlockIndex, true, true, true);
                foreach (SequenceStep referencingStep in referencingSteps)
                    if (referencingStep.LoopType != SequenceStepLoopE.Counted || referencingStep.LoopCount != 1)
                    {
                        minBlockLength = m_Constraints.MinBlockLengthWithLoop;
                        break;
                    }
            }
            else
            {
                minBlockLength = 0;
            }

            #endregion

            // Distribution of non-simultaneous data restarts on channel 0 for every block.
            m_CurrentDistributionChannel = 0;
            m_BitsOnDistributionChannel = 0;

            PrepareSubBlocks();
            for (int iDescription = 0; iDescription < descriptions.Count; iDescription++)
            {
                PatternBlockDescription description = descriptions[iDescription];

                #region Macro Description

                // error insertion macro
                if (description is MacroDescription)
                {
                    MacroDescription mdescr = (MacroDescription)description;
                    // Instrument macros are put into every channel as the same MacroDescription
                    // object.
                    if (InstrumentMacros.Contains(mdescr.MacroName))
                    {
                        List<List<SubBlock>> instrumentSubBlocks = new List<List<SubBlock>>();
                        for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
                        {
                            MacroSubBlock instrumentSubBlock = new MacroSubBlock(mdescr);
                            List<SubBlock> instrumentSubBlocksOneChannel = new List<SubBlock>();
                            instrumentSubBlocksOneChannel.Add(instrumentSubBlock);
                            instrumentSubBlocks.Add(instrumentSubBlocksOneChannel);
                        }
                        AddToSubBlocks(instrumentSubBlocks);
                    }
                    else
                    {
                        // Ordinary macros are invoked with both gates set to false. Any script
                        // error raised inside is rethrown with the macro's token line and column,
                        // so the message points at the call in the script. A false result from
                        // InvokeMacro becomes the 'not defined' error.
                        MacroInvoker invoker = new MacroInvoker(this);
                        invoker.AddGateAttribute(typeof(ExclusiveMacroAttribute), false);
                        invoker.AddGateAttribute(typeof(SolitudeMacroAttribute), false);
                        try
                        {
                            List<List<SubBlock>> macroSubBlocks;
                            if (invoker.InvokeMacro(mdescr, out macroSubBlocks))
                            {
                                // A null result comes from macros that only change state, such as
                                // SetDistri or ConvertTo8b10b.
                                if (macroSubBlocks != null)
                                    AddToSubBlocks(macroSubBlocks);
                            }
                            else
                            {
                                throw new PlaintextScriptException("Script Post-Processor", "Macro " + mdescr.MacroName + "() is not defined");
                            }
                        }
                        catch (PlaintextScriptException ex)
                        {
                            throw new PlaintextScriptException(ex.ThrownBy, ex.Plaintext, mdescr.TokenLine, mdescr.TokenCol);
                        }
                    }
                }

                #endregion

                #region HW PRBS Generation

                // HW PRBS generation
                else if (description is HardwarePrbsDescription)
                {
                    // A hardware PRBS must be the block's only description. The returned list has
                    // no channel entries, which makes ProcessSequence leave the block's
                    // descriptions in place.
                    if (descriptions.Count != 1)
                        throw new PlaintextScriptException("Script Post-Processor", "Error in block \"" + blockName + "\"; cannot mix memory-based patterns and hardware-PRBS");

                    // hardware PRBS will be handled by higher layer, and will produce no pattern data
                    return new List<List<SubBlock>>(new List<SubBlock>[0]);
                }

                #endregion

                #region Raw Data

                // raw data in pattern blocks
                else if (description is RawdataDescription)
                {
                    RawdataDescription rawdata = (RawdataDescription)description;
                    // S-type raw data goes to every channel in full; other raw data is dealt out
                    // over the channels.
                    if (rawdata.Simultaneous)
                    {
                        for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
                        {
                            // 8b/10b encoding
                            if (m_EncodeTo8b10b)
                            {
                                // 8b/10b needs whole bytes. While the bit length is not a multiple
                                // of 8 and the repetition count is even and at least 2, pairs of
                                // repetitions are merged, so 4 bits times 6 becomes 8 bits times
                                // 3. A 12-bit pattern repeated 3 times cannot be merged and
                                // throws.
                                int bits = rawdata.LengthInBits;
                                int reps = rawdata.Repetitions;
                                int hexRepeats = 1;
                                while (bits % 8 != 0)
                                {
                                    if (reps < 2 || reps % 2 != 0)
                                        break;

                                    bits *= 2;
                                    hexRepeats *= 2;
                                    reps /= 2;
                                }
                                if (bits % 8 != 0)
                                    throw new PlaintextScriptException("Script Post-Processor", "Cannot encode raw data to 8b/10b because raw data is not in 8-bit granularity", rawdata.TokenLine, rawdata.TokenCol);

                                string hex;
                                // With merged repetitions, the binary is concatenated hexRepeats
                                // times before conversion, so each pair of hex digits holds one
                                // byte.
                                if (hexRepeats == 1)
                                {
                                    hex = rawdata.GetHexData();
                                }
                                else
                                {
                                    string bin = rawdata.GetBinData();
                                    StringBuilder binBuilder = new StringBuilder();
                                    for (int i = 0; i < hexRepeats; i++)
                                        binBuilder.Append(bin);
                                    hex = PatternStorage.BinToHex(binBuilder.ToString());
                                }

                                for (int iRep = 0; iRep < reps; iRep++)
                                {
                                    // algorithm from http://stackoverflow.com/questions/321370/how-can-i-convert-a-hex-string-to-a-byte-array
                                    for (int i = 0; i < bits / 8; i++)
                                    {
                                        // Each byte becomes its own symbol sub-block on this
                                        // channel.
                                        int value = Convert.ToInt32(hex.Substring(i * 2, 2), 16);
                                        SymbolDescription symbol = new SymbolDescription((byte)value);
                                        AddToSubBlocks(symbol, iChannel);
                                    }
                                }
                            }

                            // no 8b/10b encoding
                            else
                            {
                                // Without 8b/10b, the binary is appended once per repetition to
                                // the channel's open sub-block.
                                string bin = rawdata.GetBinData();
                                for (int i = 0; i < rawdata.Repetitions; i++)
                                    AddToSubBlocks(bin, iChannel);
                            }
                        }
                    }
                    else
                    {
                        // 8b/10b encoding
                        if (m_EncodeTo8b10b)
                        {
                            #region Convert to 8b/10b

                            // Same byte alignment as for S-type data above, but the symbols are
                            // dealt out over the channels.
                            int bits = rawdata.LengthInBits;
                            int reps = rawdata.Repetitions;
                            int hexRepeats = 1;
                            while (bits % 8 != 0)
                            {
                                if (reps < 2 || reps % 2 != 0)
                                    break;

                                bits *= 2;
                                hexRepeats *= 2;
                                reps /= 2;
                            }
                            if (bits % 8 != 0)
                                throw new PlaintextScriptException("Script Post-Processor", "Cannot encode raw data to 8b/10b because raw data is not in 8-bit granularity", rawdata.TokenLine, rawdata.TokenCol);

                            string hex;
                            if (hexRepeats == 1)
                            {
                                hex = rawdata.GetHexData();
                            }
                            else
                            {
                                string bin = rawdata.GetBinData();
                                StringBuilder binBuilder = new StringBuilder();
                                for (int i = 0; i < hexRepeats; i++)
                                    binBuilder.Append(bin);
                                hex = PatternStorage.BinToHex(binBuilder.ToString());
                            }

                            for (int iRep = 0; iRep < reps; iRep++)
                            {
                                // algorithm from http://stackoverflow.com/questions/321370/how-can-i-convert-a-hex-string-to-a-byte-array
                                for (int i = 0; i < bits / 8; i++)
                                {
                                    int value = Convert.ToInt32(hex.Substring(i * 2, 2), 16);
                                    SymbolDescription symbol = new SymbolDescription((byte)value);

                                    // Each symbol counts ten bits toward the chunk. Once the chunk
                                    // size is reached, it is subtracted and the cursor moves on,
                                    // so any remainder carries into the next channel's count. With
                                    // granularity 10 every symbol goes to the next channel; with
                                    // 20, two symbols share a channel.
                                    AddToSubBlocks(symbol, m_CurrentDistributionChannel);
                                    m_BitsOnDistributionChannel += 10;
                                    if (m_BitsOnDistributionChannel >= m_DistributionGranularity)
                                    {
                                        m_BitsOnDistributionChannel -= m_DistributionGranularity;
                                        m_CurrentDistributionChannel = (m_CurrentDistributionChannel + 1) % m_Constraints.NumberOfChannels;
                                    }
                                }
                            }

                            #endregion
                        }

                        // no 8b/10b encoding
                        else
                        {
                            // Bits are dealt out in chunks of m_DistributionGranularity,
                            // continuing from wherever the previous distributed data left the
                            // cursor.
                            StringBuilder[] channelData = DistributeData(rawdata.GetBinData(), rawdata.LengthInBits * rawdata.Repetitions, false);
                            AddToSubBlocks(channelData);
                        }
                    }
                }

                #endregion

                #region Symbol Data

                // symbol data in pattern blocks
                else if (description is SymbolDescription)
                {
                    SymbolDescription symbolDescr = (SymbolDescription)description;
                    // Every channel gets its own symbol sub-block pointing to the same description
                    // object, with its full repetition count.
                    if (symbolDescr.Simultaneous)
                    {
                        for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
                            AddToSubBlocks(symbolDescr, iChannel);
                    }
                    else
                    {
                        int reps = symbolDescr.Repetitions;
                        // Each distributed symbol sub-block holds one symbol, on a copy with
                        // Repetitions 1, as repetitions and block references share the description.
                        SymbolDescription singleSymbol = new SymbolDescription(symbolDescr.SymbolName, 1, symbolDescr.Simultaneous, symbolDescr.Disparity);
                        for (int iRep = 0; iRep < reps; iRep++)
                        {
                            AddToSubBlocks(singleSymbol, m_CurrentDistributionChannel);
                            m_BitsOnDistributionChannel += 10;
                            if (m_BitsOnDistributionChannel >= m_DistributionGranularity)
                            {
                                m_BitsOnDistributionChannel -= m_DistributionGranularity;
                                m_CurrentDistributionChannel = (m_CurrentDistributionChannel + 1) % m_Constraints.NumberOfChannels;
                            }
                        }
                    }
                }

                #endregion

                #region Multiblock

                // multiblock container
                else if (description is MultiblockContainerDescription)
                {
                    // Open bits are closed before the nested groups are processed, so they stay in
                    // front of them; the distribution cursor restarts at channel 0 afterwards.
                    FinishCurrentSubBlocks();
                    MultiblockContainerDescription multiblockDescr = (MultiblockContainerDescription)description;
                    List<List<SubBlock>> listOfChannelSubBlocks = HandleMultiBlock(multiblockDescr);

                    AddToSubBlocks(listOfChannelSubBlocks);

                    m_CurrentDistributionChannel = 0;
                    m_BitsOnDistributionChannel = 0;
                }

                #endregion

                else
                {
                    // Any other description type reaching this point is an internal error.
                    string msg = "Internal Error: Unexpected block type \"" + description.GetType().ToString() + "\"";

                    throw new PlaintextScriptException("Script Post-Processor", msg);
                }

                // best practices to reduce memory consumption
                description = null;
            }

            // From here on the block's raw content is complete, so lengths can be measured.
            List<List<SubBlock>> subBlocks = GetSubBlocks();

            #region Processing: Pause, Sync, 8b/10b, Spread

            // Now we know how many bits each block has => handle pause/fill, sync and padding
            if (topLevelProcessing)
            {
                // no infinite loops - Padding can't be done inside...
                ProcessSync(m_Sequence, subBlocks, minBlockLength, m_Constraints.BlockLengthGranularity);
                // Order matters. Sync runs before pad, so padding sees synchronized lengths.
                // 8b/10b runs after both, because they can insert symbol sub-blocks. Error
                // insertion follows 8b/10b so the flipped bit lands in encoded data, and precedes
                // coalescing, which drops the markers. The first coalesce keeps sub-blocks with
                // ExcessBits apart so they can be trimmed after spreading.
                ProcessPad(m_Sequence, subBlocks, minBlockLength, m_Constraints.BlockLengthGranularity);

                // 8b/10b encoding
                Process8b10bEncoding(m_Sequence, subBlocks);
                DoErrorInsertion(subBlocks);
                CoalesceSubBlocks(subBlocks, true);

                // spread (or PWM)
                ProcessPatternEncoding(m_Sequence, subBlocks);
                // Non-empty sub-blocks carry the default encoding after ProcessPatternEncoding, so
                // this pass can merge runs that differed in rate before.
                CoalesceSubBlocks(subBlocks, false);

                // check the required repetition count
                m_Sequence.Blocks[m_CurrentBlockIndex].DataRate = m_Sequence.GetHighestDataRateIndex();
                bool infiniteLoop = IsBlockInfinitelyLooped(m_Sequence.Sequence, m_CurrentBlockIndex);

                #region Unrolling for Granularity Requirements of V2.0 Pattern Generator

                if (UnrollForGranularity)
                {
                    for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
                    {
                        if (subBlocks[iChannel].Count == 1 && subBlocks[iChannel][0] is PatternSubBlock)
                            if ((((PatternSubBlock)subBlocks[iChannel][0]).Data.Length % m_Constraints.BlockLengthGranularity) != 0)
                            {
                                string orig = ((PatternSubBlock)subBlocks[iChannel][0]).Data.ToString();
                                // repeats is VFMath.kgV of the data length and the granularity,
                                // divided by the data length. The unrolled result must still fit
                                // into channel memory.
                                int repeats = VFMath.kgV(orig.Length, m_Constraints.BlockLengthGranularity) / orig.Length;

                                if (repeats * orig.Length > m_Constraints.ChannelMemorySize)
                                    throw new PlaintextScriptException("Script Post-Processor", "Cannot unroll the block \"" + blockName +
                                        "\" to achieve the required granularity, because this would exceed the memory capacity of the system.");

                                bool okay = true;
                                SequenceStep[] referencingSteps = m_Sequence.GetReferencingSteps(m_CurrentBlockIndex, true, true, true);
                                // A finitely looped block is handled by dividing loop counts,
                                // which needs every referencing step to be a counted loop whose
                                // count is a multiple of repeats. An infinitely looped block
                                // repeats its data in place instead.
                                if (!infiniteLoop)
                                    foreach (SequenceStep referencingStep in referencingSteps)
                                        if (referencingStep.LoopCount < repeats || referencingStep.LoopCount % repeats != 0 || referencingStep.LoopType != SequenceStepLoopE.Counted)
                                            okay = false;
                                if (okay)
                                {
                                    if (infiniteLoop)
                                    {
                                        for (int iSpread = 0; iSpread < repeats - 1; iSpread++)
                                            ((PatternSubBlock)subBlocks[iChannel][0]).Data.Append(orig);
                                    }
                                    else
                                    {
                                        foreach (SequenceStep referencingStep in referencingSteps)
                                            referencingStep.LoopCount = referencingStep.LoopCount / repeats;
                                    }
                                }
                            }
                    }
                }

                #endregion
                #region Check for granularity etc.

                // Channel 0 sets the reference length. Granularity and minimum length may be
                // missed only by an infinitely looped block on a generator that can unroll
                // infinite loops.
                if (m_CheckRestrictions)
                {
                    int maxLength = 0;
                    for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
                    {
                        int length = 0;
                        foreach (SubBlock subBlock in subBlocks[iChannel])
                            if (subBlock is PatternSubBlock)
                                length += ((PatternSubBlock)subBlock).Data.Length;

                        if (iChannel == 0)
                            maxLength = length;
                        else
                            if (length != maxLength)
                                throw new PlaintextScriptException("Script Post-Processor", "Channel " + iChannel +
                                    " of the block \"" + blockName + "\" has a different length than the first channel; a Pad0() macro could fix this, current length is " +
                                    length + " bit (after encoding)");

                        if ((length % m_Constraints.BlockLengthGranularity) != 0)
                        {
                            if (!infiniteLoop || !m_Constraints.GeneratorCanUnrollInfiniteLoops)
                                throw new PlaintextScriptException("Script Post-Processor", "Channel " + iChannel + " of the block \"" + blockName +
                                    "\" has no " + m_Constraints.BlockLengthGranularity.ToString() + " bit granularity; a Pad0() macro could fix this, current length is " +
                                    length + " bit (after encoding)");
                        }
                        if (length < minBlockLength)
                        {
                            if (!infiniteLoop || !m_Constraints.GeneratorCanUnrollInfiniteLoops)
                                throw new PlaintextScriptException("Script Post-Processor", "The block \"" +
                                    blockName + "\" is shorter than the minimum length of " + minBlockLength + " bits; a Pad0() macro could fix this");
                        }
                    }
                }

                #endregion
            }

            #endregion

            return subBlocks;
        }

        /// <summary>
        /// Merges adjacent pattern sub-blocks with Equals-equal encodings into one new sub-block
        /// per run, so fewer raw data descriptions are produced. Symbol sub-blocks stay on their
        /// own, and so do sub-blocks with ExcessBits when preserveExcessBits is set. Disparity
        /// reset and error markers are dropped, macro sub-blocks end a run, and empty runs are
        /// dropped. P(a,'10'), P(a,'1'), macro, P(b,'0') gives P(a,'101'), macro, P(b,'0').
        /// </summary>
        private void CoalesceSubBlocks(List<List<SubBlock>> subBlocks, bool preserveExcessBits)
        {
            for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
            {
                List<SubBlock> newSubBlocks = new List<SubBlock>();
                PatternSubBlock currentSubBlock = null;

                for (int i = 0; i < subBlocks[iChannel].Count; i++)
                {
                    if (subBlocks[iChannel][i] is PatternSubBlock)
                    {
                        bool isExcessBitsNotAllowed = false, isExclusive = false;

                        if (preserveExcessBits && ((PatternSubBlock)subBlocks[iChannel][i]).ExcessBits != 0)
                            isExcessBitsNotAllowed = true;
                        if (subBlocks[iChannel][i] is SymbolSubBlock)
                            isExclusive = true;

                        bool sameEncoding = false;
                        if (!isExcessBitsNotAllowed && !isExclusive && currentSubBlock != null && ((PatternSubBlock)subBlocks[iChannel][i]).Encoding != null)
                            if (((PatternSubBlock)subBlocks[iChannel][i]).Encoding.Equals(currentSubBlock.Encoding))
                                sameEncoding = true;

                        if (isExcessBitsNotAllowed || isExclusive)
                        {
                            if (currentSubBlock != null && currentSubBlock.Data.Length > 0)
                                newSubBlocks.Add(currentSubBlock);
                            currentSubBlock = null;
                            newSubBlocks.Add(subBlocks[iChannel][i]);
                        }
                        else if (currentSubBlock == null || !sameEncoding)
                        {
                            if (currentSubBlock != null && currentSubBlock.Data.Length > 0)
                                newSubBlocks.Add(currentSubBlock);
                            // The merged sub-block takes over the first member's encoding object.
                            // ExcessBits of the merged members is not carried into it.
                            currentSubBlock = new PatternSubBlock();
                            currentSubBlock.Encoding = ((PatternSubBlock)subBlocks[iChannel][i]).Encoding;

                            currentSubBlock.Data.Append(((PatternSubBlock)subBlocks[iChannel][i]).Data);
                        }
                        else
                        {
                            currentSubBlock.Data.Append(((PatternSubBlock)subBlocks[iChannel][i]).Data);
                        }
                    }
                    else if (!(subBlocks[iChannel][i] is ResetDisparitySubBlock) &&
                             !(subBlocks[iChannel][i] is ErrorSubBlock) &&
                             !(subBlocks[iChannel][i] is PaddingSubBlock))
                    {
                        if (currentSubBlock != null)
                        {
                            if (currentSubBlock.Data.Length > 0)
                                newSubBlocks.Add(currentSubBlock);
                            currentSubBlock = null;
                        }
                        newSubBlocks.Add(subBlocks[iChannel][i]);
                    }
                }

                if (currentSubBlock != null && currentSubBlock.Data.Length > 0)
                    newSubBlocks.Add(currentSubBlock);

                subBlocks[iChannel].Clear();
                subBlocks[iChannel].AddRange(newSubBlocks);
            }
        }

        /// <summary>
        /// Inverts the first bit of the first non-empty pattern sub-block after each bit-flip error
        /// marker. The channel must hold such data after the marker, or an error is raised.
        /// </summary>
        private void DoErrorInsertion(List<List<SubBlock>> subBlocks)
        {
            for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
            {
                for (int i = 0; i < subBlocks[iChannel].Count; i++)
                {
                    if (subBlocks[iChannel][i] is ErrorSubBlock && ((ErrorSubBlock)subBlocks[iChannel][i]).FlipBit)
                    {
                        bool didIt = false;
                        for (int j = i + 1; j < subBlocks[iChannel].Count; j++)
                        {
                            SubBlock next = subBlocks[iChannel][j];
                            if (next is PatternSubBlock)
                            {
                                if (((PatternSubBlock)next).Data.Length > 0)
                                {
                                    // Only the first character changes: '0' becomes '1' and any
                                    // other character becomes '0', so '0110' becomes '1110'. The
                                    // search passes over macros, markers and empty pattern
                                    // sub-blocks.
                                    string nextPattern = ((PatternSubBlock)next).Data.ToString();
                                    if (nextPattern[0] == '0')
                                        nextPattern = '1' + nextPattern.Substring(1);
                                    else
                                        nextPattern = '0' + nextPattern.Substring(1);
                                    ((PatternSubBlock)next).Data = new StringBuilder(nextPattern);
                                    nextPattern = "";

                                    didIt = true;
                                    break;
                                }
                            }
                        }
                        if (!didIt)
                            throw new PlaintextScriptException("Script Post-Processor", "Could not flip bit; no data found");
                    }
                }
            }
        }

        /// <summary>
        /// Scans for loop steps, and the first infinite loop found decides. The result is true only
        /// when that loop's sub-sequence has exactly one step and that step is or contains the
        /// block; otherwise it is false without looking further. Finite loops are searched
        /// recursively. Infinite{Loop3{B}} gives true for B; Infinite{A, B} gives false.
        /// </summary>
        private bool IsBlockInfinitelyLooped(SequenceStep[] sequence, int blockIndex)
        {
            SequenceStep[] sequenceSteps = sequence;
            foreach (SequenceStep step in sequenceSteps)
            {
                if (step is LoopSequenceStep)
                {
                    LoopSequenceStep ls = (LoopSequenceStep)step;
                    if (ls.LoopType == SequenceStepLoopE.Infinite)
                    {
                        if (ls.SubSequence.Length == 1 && ContainsBlock(ls.SubSequence, blockIndex))
                        {
                            return true;
                        }
                        return false;
                    }
                    if (IsBlockInfinitelyLooped(ls.SubSequence, blockIndex))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True if any pattern step at any loop depth references the block.
        /// </summary>
        private bool ContainsBlock(SequenceStep[] sequence, int blockIndex)
        {
            SequenceStep[] sequenceSteps = sequence;
            foreach (SequenceStep step in sequenceSteps)
            {
                if (step is PatternSequenceStep)
                {
                    if (((PatternSequenceStep)step).BlockIndex != blockIndex)
                        continue;
                    return true;
                }

                if ((step is LoopSequenceStep) && ContainsBlock(((LoopSequenceStep)step).SubSequence, blockIndex))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Simultaneous: every channel gets totalBits bits, repeating the source and cutting the
        /// last copy, so '101' with 7 bits gives '1011011'. Otherwise the bits cycle through the
        /// source and are dealt out in chunks of m_DistributionGranularity, continuing the shared
        /// cursor. From a fresh cursor, 20 bits on 2 channels with granularity 8 give bits 0-7 and
        /// 16-19 to channel 0 and bits 8-15 to channel 1, leaving the cursor on channel 0 with 4
        /// bits.
        /// </summary>
        private StringBuilder[] DistributeData(string sourceBinData, int totalBits, bool simultaneous)
        {
            StringBuilder[] channelData = new StringBuilder[m_Constraints.NumberOfChannels];
            for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
                channelData[iChannel]= new StringBuilder();

            if (simultaneous)
            {
                for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
                {
                    int totalBitsLeft = totalBits;
                    while (totalBitsLeft > 0)
                        if (totalBitsLeft < sourceBinData.Length)
                        {
                            channelData[iChannel].Append(sourceBinData.Substring(0, totalBitsLeft));
                            totalBitsLeft = 0;
                        }
                        else
                        {
                            channelData[iChannel].Append(sourceBinData);
                            totalBitsLeft -= sourceBinData.Length;
                        }
                }
            }
            else
            {
                for (int i = 0; i < totalBits; i++)
                {
                    channelData[m_CurrentDistributionChannel].Append(sourceBinData[i % sourceBinData.Length]);
                    m_BitsOnDistributionChannel++;
                    if (m_BitsOnDistributionChannel >= m_DistributionGranularity)
                    {
                        m_CurrentDistributionChannel = (m_CurrentDistributionChannel + 1) % m_Constraints.NumberOfChannels;
                        m_BitsOnDistributionChannel = 0;
                    }
                }
            }

            return channelData;
        }

        /// <summary>
        /// Concatenates the given raw data patterns, including their repetitions.
        /// </summary>
        private string UnrollPattern(params RawdataDescription[] fillPattern)
        {
            StringBuilder pattern = new StringBuilder();
            foreach (RawdataDescription descr in fillPattern)
            {
                // S-type raw data cannot be used as a fill, pad or sync pattern.
                if (descr.Simultaneous)
                    throw new PlaintextScriptException("Script Post-Processor", "S-type raw data not allowed");

                for (int j = 0; j < descr.Repetitions; j++)
                    pattern.Append(descr.GetBinData());
            }

            return pattern.ToString();
        }

        /// <summary>
        /// Resolves each sync sub-block that is still empty. It finds the sub-blocks with the same
        /// SyncID in all channels, measures each channel's encoded length up to its sync point, and
        /// fills every one toward the longest. Fill uses whole patterns while they fit, then single
        /// bits depending on the mode. Symbol syncs count whole symbols and replace the sync
        /// sub-block with a symbol sub-block at the same index.
        /// </summary>
        private void ProcessSync(PatternSequence sequence, List<List<SubBlock>> subBlocks, int minBlockLength, int blockGranularity)
        {
            if (subBlocks.Count <= 0) return;
            for (int i = 0; i < subBlocks.Count; i++)
                for (int j = 0; j < subBlocks[i].Count; j++)
                    if (subBlocks[i][j] is SyncSubBlock && ((SyncSubBlock)subBlocks[i][j]).Data.Length <= 0)
                    {
                        List<SubBlockPosition> blocksInOtherChannels = GetCorrespondingSyncBlocks(subBlocks, (SyncSubBlock)subBlocks[i][j]);
                        // With fewer than two matching channels there is nothing to align.
                        if (blocksInOtherChannels.Count > 1)
                        {
                            double lastEnd = 0;
                            double[] channelLength = new double[blocksInOtherChannels.Count];
                            decimal[] accumulativeErrors = new decimal[blocksInOtherChannels.Count];
                            for (int k = 0; k < blocksInOtherChannels.Count; k++)
                            {
                                SubBlockPosition blocksInOtherChannel = blocksInOtherChannels[k];
                                // The measurement includes the sync sub-block itself, which is
                                // still empty at this point.
                                channelLength[k] = CalculateChannelLengthAfterEncoding(sequence, subBlocks[blocksInOtherChannel.Channel], blocksInOtherChannel.Index);
                                if (channelLength[k] > lastEnd)
                                    lastEnd = channelLength[k];
                            }
                            for (int k = 0; k < blocksInOtherChannels.Count; k++)
                            {
                                SubBlockPosition positionInOtherChannel = blocksInOtherChannels[k];
                                SyncSubBlock otherSubBlock = positionInOtherChannel.Block;
                                PatternEncoder encoder = CreatePatternEncoder(sequence, otherSubBlock.Encoding);
                                bool onlySymbols = (otherSubBlock.PaddingSymbol != null);
                                // Durations come from an encoder for the sync sub-block's own
                                // encoding, so lengths are compared after encoding.
                                double fullSymbolDuration = encoder.CalculateEncodedLength(otherSubBlock.GetPaddingPatternLength());
                                double oneBitDuration = encoder.CalculateEncodedLength(1);

                                encoder.AccumulatedError = accumulativeErrors[k];
                                int paddingPatternIndex = 0;
                                int symbolRepetitions = 0;
                                while (channelLength[k] < lastEnd)
                                {
                                    // Take an encoder that keeps one bit as one bit, a channel at
                                    // 95 aiming at 100, and pattern '000'. One whole pattern
                                    // brings it to 98. Minimal and Bitwise then add two single
                                    // bits to reach 100, while Atomic stops at 98.
                                    if (channelLength[k] + fullSymbolDuration <= lastEnd)
                                    {
                                        if (onlySymbols) // make matching whole symbols
                                            symbolRepetitions++;
                                        else
                                            otherSubBlock.Data.Append(otherSubBlock.PaddingPattern);
                                        channelLength[k] += encoder.CalculateEncodedLength(otherSubBlock.GetPaddingPatternLength());
                                    }
                                    else if (!onlySymbols && otherSubBlock.Mode == PaddingModeE.Bitwise && channelLength[k] + oneBitDuration <= lastEnd)
                                    {
                                        otherSubBlock.Data.Append(otherSubBlock.PaddingPattern[paddingPatternIndex % otherSubBlock.GetPaddingPatternLength()]);
                                        paddingPatternIndex++;
                                        channelLength[k] += encoder.CalculateEncodedLength(1);
                                    }
                                    else if (!onlySymbols && otherSubBlock.Mode == PaddingModeE.Minimal)
                                    {
                                        otherSubBlock.Data.Append(otherSubBlock.PaddingPattern[paddingPatternIndex % otherSubBlock.GetPaddingPatternLength()]);
                                        paddingPatternIndex++;
                                        channelLength[k] += encoder.CalculateEncodedLength(1);
                                        // Minimal can overshoot when one bit encodes to more than
                                        // the remaining gap; the whole-bit part of the overshoot
                                        // is stored for trimming after encoding.
                                        if (channelLength[k] > lastEnd)
                                            otherSubBlock.ExcessBits = (int)Math.Floor(channelLength[k] - lastEnd);
                                    }
                                    else
                                    {
                                        break; // will cause too much padding
                                    }
                                }
                                if (symbolRepetitions > 0)
                                {
                                    // The symbol object passed to the sync macro is shared by
                                    // every channel's sync sub-block, so each channel gets its
                                    // own copy to hold its repetition count.
                                    SymbolSubBlock newSubBlock = new SymbolSubBlock(new SymbolDescription(otherSubBlock.PaddingSymbol.SymbolName, symbolRepetitions, otherSubBlock.PaddingSymbol.Simultaneous, otherSubBlock.PaddingSymbol.Disparity), otherSubBlock.Encoding);
                                    subBlocks[positionInOtherChannel.Channel].RemoveAt(positionInOtherChannel.Index);
                                    subBlocks[positionInOtherChannel.Channel].Insert(positionInOtherChannel.Index, newSubBlock);
                                }
                            }
                        }
                    }
        }

        /// <summary>
        /// Resolves Pad markers in up to ten trials. Each trial measures all channels after
        /// encoding and sets the target to the longest channel or the minimum block length,
        /// whichever is larger. Each channel's last non-sync padding sub-block is then filled until
        /// the channel reaches the target and lies on a granularity boundary. Trials end after ten,
        /// when there is no padding marker, or when all channels measure the same.
        /// </summary>
        private void ProcessPad(PatternSequence sequence, List<List<SubBlock>> subBlocks, int minBlockLength, int blockGranularity)
        {
            if (subBlocks.Count <= 0) return;

            // Snapshot of every non-empty pattern sub-block per channel, taken before any padding;
            // it is the source when padding with block data.
            List<List<PatternSubBlock>> patternBlocks = new List<List<PatternSubBlock>>();
            for (int iSubBlocks = 0; iSubBlocks < subBlocks.Count; iSubBlocks++)
            {
                patternBlocks.Add(new List<PatternSubBlock>());
                foreach (SubBlock subBlock in subBlocks[iSubBlocks])
                    if (subBlock is PatternSubBlock && ((PatternSubBlock)subBlock).GetPatternLength() > 0)
                        patternBlocks[iSubBlocks].Add((PatternSubBlock)subBlock);
            }

            bool needToPad = false;
            for (int trial = 0; trial < 10; trial++)
            {
                double[] channelLength = new double[m_Constraints.NumberOfChannels];
                double maxLength = 0;
                for (int i = 0; i < subBlocks.Count; i++)
                {
                    channelLength[i] = CalculateChannelLengthAfterEncoding(sequence, subBlocks[i]);
                    if (channelLength[i] > maxLength)
                        maxLength = channelLength[i];
                }
                double maxLengthWithMinimum = Math.Max(minBlockLength, maxLength);
                for (int i = 0; i < subBlocks.Count; i++)
                {
                    double chLength = channelLength[i];
                    for (int j = subBlocks[i].Count - 1; j >= 0; j--)
                    {
                        if (subBlocks[i][j] is PaddingSubBlock && !(subBlocks[i][j] is SyncSubBlock))
                        {
                            PaddingSubBlock paddingBlock = (PaddingSubBlock)subBlocks[i][j];
                            needToPad = true;

                            PatternEncoder encoder = CreatePatternEncoder(sequence, paddingBlock.Encoding);
                            bool onlySymbols = (paddingBlock.PaddingSymbol != null);
                            double minimumPaddingPatternDuration = encoder.CalculateEncodedLength(1);
                            double minimumSymbolDuration = encoder.CalculateEncodedLength(10);
                            double fullPaddingPatternDuration = encoder.CalculateEncodedLength(paddingBlock.GetPaddingPatternLength());

                            bool paddingPatternOfZeroLength = (paddingBlock.GetPaddingPatternLength() == 0);

                            int paddingPatternIndex = 0;
                            int paddingSymbolInserted = 0;
                            int bitsUntilNextPatternBoundary = 0;
                            // Distance to the next multiple of the granularity, taken on the
                            // rounded length; 37 bits with granularity 16 gives 11.
                            if ((int)Math.Round(chLength) % m_Constraints.BlockLengthGranularity != 0)
                                bitsUntilNextPatternBoundary = m_Constraints.BlockLengthGranularity - ((int)Math.Round(chLength) % m_Constraints.BlockLengthGranularity);
                            int bitsUntilNextBlockBoundary = (int)Math.Round(maxLengthWithMinimum - chLength);
                            // Remembers the starting boundary distance. Each iteration past the
                            // target that sees that same distance again counts toward a limit of
                            // ten, and passing the limit throws.
                            int bitsToFillUntilNextMinimalBoundary = bitsUntilNextPatternBoundary;
                            int loopCounter = 0;
                            int closedFill = 0;
                            int subBlockCountInserted = 0;
                            PatternSubBlock lastOriginalSubBlock = null;
                            while (bitsUntilNextPatternBoundary > 0 || bitsUntilNextBlockBoundary > 0)
                            {
                                if (bitsUntilNextBlockBoundary <= 0 && bitsUntilNextPatternBoundary == bitsToFillUntilNextMinimalBoundary)
                                {
                                    loopCounter++;
                                    if (loopCounter > 10)
                                        throw new PlaintextScriptException("Script Post-Processor", "Cannot pad with this pattern; try to use a padding pattern of different length, try to use non-atomic padding, or try to switch to the highest data rate before the Pad() macro");
                                }

                                // Padding with block data. Atomic mode inserts all snapshot
                                // sub-blocks again, as the same objects. Other modes copy symbol
                                // sub-blocks one repetition at a time and bit sub-blocks one bit
                                // at a time, cycling through the snapshot. Insertions go in order
                                // in front of the padding marker.
                                if (paddingPatternOfZeroLength)
                                {
                                    if (patternBlocks[i].Count == 0)
                                        throw new PlaintextScriptException("Script Post-Processor", "Cannot pad with block data, because block data is empty");

                                    if (paddingBlock.Mode == PaddingModeE.Atomic)
                                    {
                                        for (int zu = 0; zu < patternBlocks[i].Count; zu++)
                                        {
                                            subBlocks[i].Insert(j + subBlockCountInserted, patternBlocks[i][zu]);
                                            subBlockCountInserted++;
                                        }
                                    }
                                    else if (patternBlocks[i][paddingPatternIndex] is SymbolSubBlock)
                                    {
                                        SymbolDescription blockSymbol = ((SymbolSubBlock)patternBlocks[i][paddingPatternIndex]).Symbol;
                                        SymbolSubBlock newSymbolSubBlock = new SymbolSubBlock(new SymbolDescription(blockSymbol.SymbolName, 1, blockSymbol.Simultaneous, blockSymbol.Disparity), patternBlocks[i][paddingPatternIndex].Encoding);
                                        subBlocks[i].Insert(j + subBlockCountInserted, newSymbolSubBlock);
                                        subBlockCountInserted++;
                                        paddingSymbolInserted++;
                                        if (paddingSymbolInserted >= ((SymbolSubBlock)patternBlocks[i][paddingPatternIndex]).Symbol.Repetitions)
                                        {
                                            paddingPatternIndex = (paddingPatternIndex + 1) % patternBlocks[i].Count;
                                            paddingSymbolInserted = 0;
                                        }
                                        if (paddingBlock.Mode == PaddingModeE.Minimal && bitsUntilNextBlockBoundary <= 0 && minimumSymbolDuration > bitsUntilNextPatternBoundary)
                                            newSymbolSubBlock.ExcessBits = (int)Math.Floor(minimumSymbolDuration - bitsUntilNextPatternBoundary);
                                    }
                                    else
                                    {
                                        // A source sub-block that is used up only advances the
                                        // index, so that iteration adds nothing.
                                        if (paddingSymbolInserted >= patternBlocks[i][paddingPatternIndex].Data.Length)
                                        {
                                            paddingPatternIndex = (paddingPatternIndex + 1) % patternBlocks[i].Count;
                                            paddingSymbolInserted = 0;
                                        }
                                        else
                                        {
                                            if (lastOriginalSubBlock == null)
                                            {
                                                lastOriginalSubBlock = new PatternSubBlock(patternBlocks[i][paddingPatternIndex].Encoding);
                                                subBlocks[i].Insert(j + subBlockCountInserted, lastOriginalSubBlock);
                                                subBlockCountInserted++;
                                            }

                                            lastOriginalSubBlock.Data.Append(patternBlocks[i][paddingPatternIndex].Data[paddingSymbolInserted]);
                                            if (paddingBlock.Mode == PaddingModeE.Minimal && bitsUntilNextBlockBoundary <= 0 && minimumPaddingPatternDuration > bitsUntilNextPatternBoundary)
                                                lastOriginalSubBlock.ExcessBits = (int)Math.Floor(minimumPaddingPatternDuration - bitsUntilNextPatternBoundary);

                                            paddingSymbolInserted++;
                                            if (paddingSymbolInserted >= patternBlocks[i][paddingPatternIndex].Data.Length)
                                            {
                                                paddingPatternIndex = (paddingPatternIndex + 1) % patternBlocks[i].Count;
                                                paddingSymbolInserted = 0;
                                                lastOriginalSubBlock = null;
                                            }
                                        }
                                    }
                                }
                                else if (paddingBlock.Mode != PaddingModeE.Atomic
                                    && !onlySymbols
                                    && bitsUntilNextBlockBoundary < fullPaddingPatternDuration)
                                {
                                    // Near the target, where a whole pattern would overshoot,
                                    // non-Atomic modes add one pattern bit per iteration, cycling
                                    // through the pattern with closedFill.
                                    paddingBlock.Data.Append(paddingBlock.PaddingPattern[closedFill % paddingBlock.GetPaddingPatternLength()]);
                                    closedFill++;

                                    // Minimal records the overshoot when, past the target, one
                                    // encoded bit is longer than the distance to the next
                                    // granularity boundary.
                                    if (paddingBlock.Mode == PaddingModeE.Minimal && bitsUntilNextBlockBoundary <= 0 && minimumPaddingPatternDuration > bitsUntilNextPatternBoundary)
                                        paddingBlock.ExcessBits = (int)Math.Floor(minimumPaddingPatternDuration - bitsUntilNextPatternBoundary);
                                }
                                else // insert one unrolled symbol, maybe exceeding the block boundaries
                                {
                                    // Otherwise a whole pattern or a whole symbol run is added,
                                    // which may go past the target.
                                    if (onlySymbols)
                                    {
                                        SymbolSubBlock newSymbolSubBlock = new SymbolSubBlock(paddingBlock.PaddingSymbol, paddingBlock.Encoding);
                                        subBlocks[i].Insert(j + subBlockCountInserted, newSymbolSubBlock);
                                        subBlockCountInserted++;
                                    }
                                    else
                                    {
                                        paddingBlock.Data.Append(paddingBlock.PaddingPattern);
                                    }
                                }

                                // The whole channel is measured again after each step, so the
                                // accumulated error between encoding runs is included.
                                chLength = CalculateChannelLengthAfterEncoding(sequence, subBlocks[i]);
                                if ((int)Math.Round(chLength) % m_Constraints.BlockLengthGranularity == 0)
                                    bitsUntilNextPatternBoundary = 0;
                                else
                                    bitsUntilNextPatternBoundary = m_Constraints.BlockLengthGranularity - ((int)Math.Round(chLength) % m_Constraints.BlockLengthGranularity);
                                bitsUntilNextBlockBoundary = (int)Math.Round(maxLengthWithMinimum - chLength);
                            }

                            // Only the last padding marker of a channel is used in one trial.
                            break;
                        }
                    }
                }
                if (!needToPad)
                    return;
                if (subBlocks.Count > 0)
                {
                    // Channel 0's length is truncated to int before it is compared with the other
                    // channels' double lengths.
                    int firstChannelLength = (int)CalculateChannelLengthAfterEncoding(sequence, subBlocks[0]);
                    bool allSame = true;
                    for (int i = 1; i < subBlocks.Count; i++)
                    {
                        if (firstChannelLength != CalculateChannelLengthAfterEncoding(sequence, subBlocks[i]))
                        {
                            allSame = false;
                            break;
                        }
                    }
                    if (allSame)
                        return;
                }
            }
        }

        /// <summary>
        /// Adds up the encoded length of the pattern sub-blocks up to maxIndex inclusive.
        /// Consecutive pattern sub-blocks with equal encodings are measured together by one
        /// encoder, and each encoder starts with the previous one's accumulated error. ExcessBits
        /// are subtracted; non-pattern sub-blocks are skipped without ending a run. Ten and six
        /// bits at rate A followed by four bits at rate B are measured as 16 bits, then 4.
        /// </summary>
        private double CalculateChannelLengthAfterEncoding(PatternSequence sequence, List<SubBlock> subBlocks, int maxIndex = int.MaxValue)
        {
            decimal accumulativeError = 0;
            double length = 0;
            if (maxIndex >= subBlocks.Count)
                maxIndex = subBlocks.Count - 1;
            SubBlockEncoding lastEncoding = null;
            int lastEncodableLength = 0;

            for (int i = 0; i <= maxIndex; i++)
            {
                if (subBlocks[i] is PatternSubBlock)
                {
                    PatternSubBlock pattern = (PatternSubBlock)subBlocks[i];
                    // On the first pattern sub-block lastEncoding is null and Equals returns
                    // false, but nothing is measured yet because the run is still empty.
                    if (!pattern.Encoding.Equals(lastEncoding) && lastEncodableLength > 0)
                    {
                        PatternEncoder encoder = CreatePatternEncoder(sequence, lastEncoding);
                        encoder.AccumulatedError = accumulativeError;
                        length += encoder.CalculateEncodedLength(lastEncodableLength);
                        accumulativeError = encoder.AccumulatedError;
                        lastEncodableLength = 0;
                    }

                    lastEncodableLength += pattern.GetPatternLength();
                    lastEncoding = pattern.Encoding;
                    length -= pattern.ExcessBits;
                }
            }
            if (lastEncoding != null && lastEncodableLength > 0)
            {
                PatternEncoder encoder = CreatePatternEncoder(sequence, lastEncoding);
                encoder.AccumulatedError = accumulativeError;
                length += encoder.CalculateEncodedLength(lastEncodableLength);
            }

            return length;
        }

        /// <summary>
        /// Replaces symbol sub-blocks with the 10-bit codes from CodingTable8b10b, tracking running
        /// disparity per channel from the tracker's value. A symbol's own non-zero disparity
        /// overrides it, FlipDisparity markers negate it, and DispReset markers set it. Plain
        /// pattern sub-blocks are fed to the tracker, whose result becomes the running disparity;
        /// encoded symbols are not fed to it.
        /// </summary>
        private void Process8b10bEncoding(PatternSequence sequence, List<List<SubBlock>> subBlocks)
        {
            if (subBlocks.Count <= 0) return;

            for (int channel = 0; channel < subBlocks.Count; channel++)
            {
                int runningDisparity = m_DisparityTrackers[channel].CurrentRunningDisparity;

                for (int i = 0; i < subBlocks[channel].Count; i++)
                {
                    if (subBlocks[channel][i] is SymbolSubBlock)
                    {
                        // replace symbols by 10b/Vpattern sequences
                        string[] convertedSymbols = new string[((SymbolSubBlock)subBlocks[channel][i]).Symbol.Repetitions];
                        if (((SymbolSubBlock)subBlocks[channel][i]).Symbol.Disparity != 0)
                            runningDisparity = ((SymbolSubBlock)subBlocks[channel][i]).Symbol.Disparity;
                        for (int j = 0; j < ((SymbolSubBlock)subBlocks[channel][i]).Symbol.Repetitions; j++)
                        {
                            convertedSymbols[j] = CodingTable8b10b.Get10bBinary(((SymbolSubBlock)subBlocks[channel][i]).Symbol.SymbolName, ref runningDisparity);
                            // An empty code means the symbol name is not in the table.
                            if (string.IsNullOrEmpty(convertedSymbols[j]))
                                throw new PlaintextScriptException("Script Post-Processor", "Invalid symbol name: \"" + ((SymbolSubBlock)subBlocks[channel][i]).Symbol.SymbolName + "\"");
                        }
                        // The replacement keeps the symbol's encoding and ExcessBits, so a padding
                        // overshoot is still trimmed later.
                        PatternSubBlock newSubBlock = new PatternSubBlock();
                        newSubBlock.Encoding = ((SymbolSubBlock)subBlocks[channel][i]).Encoding;
                        newSubBlock.ExcessBits = ((SymbolSubBlock)subBlocks[channel][i]).ExcessBits;
                        for (int j = 0; j < ((SymbolSubBlock)subBlocks[channel][i]).Symbol.Repetitions; j++)
                            newSubBlock.Data.Append(convertedSymbols[j]);
                        subBlocks[channel][i] = newSubBlock;
                    }
                    else if (subBlocks[channel][i] is ErrorSubBlock)
                    {
                        ErrorSubBlock error = (ErrorSubBlock)subBlocks[channel][i];
                        if (error.FlipDisparity)
                            runningDisparity = -runningDisparity;
                    }
                    else if (subBlocks[channel][i] is ResetDisparitySubBlock)
                    {
                        ResetDisparitySubBlock dispReset = (ResetDisparitySubBlock)subBlocks[channel][i];
                        runningDisparity = dispReset.Disparity;
                    }
                    else if (subBlocks[channel][i] is PatternSubBlock)
                    {
                        runningDisparity = GetPatternDisparity(((PatternSubBlock)subBlocks[channel][i]).Data.ToString(), channel);
                    }
                }
            }
        }

        /// <summary>
        /// Works in three passes. First, each non-empty pattern sub-block is encoded with its own
        /// encoding, passing the accumulated error from one sub-block to the next, and its encoding
        /// is reset to a default with neither flag set. Second, ExcessBits are trimmed from the
        /// end, keeping at least one bit. Third, while a channel's length misses the granularity,
        /// one bit is removed from the sub-block with the largest stored value.
        /// </summary>
        private void ProcessPatternEncoding(PatternSequence sequence, List<List<SubBlock>> subBlocks)
        {
            // spreading
            Dictionary<SubBlock, double> encodedLengthDict = new Dictionary<SubBlock, double>();
            for (int channel = 0; channel < subBlocks.Count; channel++)
            {
                decimal accumulateError = 0;
                for (int i = 0; i < subBlocks[channel].Count; i++)
                {
                    SubBlock subBlock = subBlocks[channel][i];
                    if (subBlock is PatternSubBlock && ((PatternSubBlock)subBlock).Data.Length > 0)
                    {
                        PatternEncoder encoder = CreatePatternEncoder(sequence, ((PatternSubBlock)subBlock).Encoding);
                        encoder.AccumulatedError = accumulateError;
                        ((PatternSubBlock)subBlock).Data = new StringBuilder(encoder.EncodePattern(((PatternSubBlock)subBlock).Data.ToString(), true));
                        ((PatternSubBlock)subBlock).Encoding = new SubBlockEncoding();
                        // The stored value is the encoder's accumulated error after this
                        // sub-block; the third pass uses it to choose which sub-block gives up a
                        // bit.
                        encodedLengthDict[subBlock] = (double)encoder.AccumulatedError;
                        accumulateError = encoder.AccumulatedError;
                    }
                }
            }

            // rounding down
            for (int channel = 0; channel < subBlocks.Count; channel++)
            {
                for (int i = 0; i < subBlocks[channel].Count; i++)
                {
                    if (subBlocks[channel][i] is PatternSubBlock)
                    {
                        PatternSubBlock subBlock = (PatternSubBlock)subBlocks[channel][i];
                        while (subBlock.ExcessBits > 0 && subBlock.Data.Length > 1) // note: do not remove entire subblock
                        {
                            subBlock.Data.Remove(subBlock.Data.Length - 1, 1);
                            subBlock.ExcessBits--;
                        }
                    }
                }
            }

            // re-adjust length
            for (int channel = 0; channel < subBlocks.Count; channel++)
            {
                // For example, 130 bits with granularity 64 need two bits removed. Each removal
                // lowers the chosen sub-block's stored value by one, and the backward scan with a
                // strict comparison picks the later of equal values. The loop stops early once no
                // stored value is above zero.
                int length = GetTotalSubBlocksLength(subBlocks[channel]);
                while ((length % m_Constraints.BlockLengthGranularity) != 0)
                {
                    int shortenBlockIndex = -1;
                    double highestEncodedLength = 0;
                    for (int i = subBlocks[channel].Count - 1; i >= 0; i--)
                    {
                        if (encodedLengthDict.ContainsKey(subBlocks[channel][i]) && encodedLengthDict[subBlocks[channel][i]] > highestEncodedLength)
                        {
                            shortenBlockIndex = i;
                            highestEncodedLength = encodedLengthDict[subBlocks[channel][i]];
                        }
                    }
                    if (shortenBlockIndex < 0)
                        break;
                    PatternSubBlock shortenBlock = (PatternSubBlock)subBlocks[channel][shortenBlockIndex];
                    shortenBlock.Data.Remove(shortenBlock.Data.Length - 1, 1);
                    encodedLengthDict[shortenBlock] = encodedLengthDict[shortenBlock] - 1;
                    length--;
                }
            }
        }

        /// <summary>
        /// Spreading gives a PatternSpreader from the encoding's rate to the highest rate of the
        /// sequence. PWM gives a PwmEncoder with all the PWM fields, and neither flag gives a plain
        /// PatternEncoder. A new encoder is made on every call, so callers set AccumulatedError to
        /// continue a run.
        /// </summary>
        private PatternEncoder CreatePatternEncoder(PatternSequence sequence, SubBlockEncoding encoding)
        {
            PatternEncoder encoder;
            if (encoding.ApplySpreading)
            {
                encoder = new PatternSpreader();
                ((PatternSpreader)encoder).SetParams(encoding.DataRate,
                    sequence.DataRates[sequence.GetHighestDataRateIndex()]);
            }
            else if (encoding.ApplyPwm)
            {
                encoder = new PwmEncoder();
                ((PwmEncoder)encoder).SetParams((double)encoding.DataRate,
                    (double)sequence.DataRates[sequence.GetHighestDataRateIndex()],
                    encoding.PwmZeroRatio, encoding.PwmMinActualDatarate, encoding.PwmMaxActualDatarate, encoding.PwmInverted,
                    encoding.PwmVariationSpeed, encoding.PwmMinVariation, encoding.PwmMaxVariation, encoding.PwmPatternGranularity);
            }
            else
            {
                encoder = new PatternEncoder();
            }

            return encoder;
        }

        /// <summary>
        /// Collects, for each channel, the first sync sub-block with the reference's SyncID;
        /// channels without one add nothing.
        /// </summary>
        private List<SubBlockPosition> GetCorrespondingSyncBlocks(List<List<SubBlock>> subBlocks, SyncSubBlock refSyncBlock)
        {
            List<SubBlockPosition> results = new List<SubBlockPosition>();
            for (int i = 0; i < subBlocks.Count; i++)
            {
                for (int j = 0; j < subBlocks[i].Count; j++)
                {
                    if (subBlocks[i][j] is SyncSubBlock && ((SyncSubBlock)subBlocks[i][j]).SyncID == refSyncBlock.SyncID)
                    {
                        results.Add(new SubBlockPosition(i, j, (SyncSubBlock)subBlocks[i][j]));
                        break;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Script macro that yields a hardware PRBS description for the whole block; both arguments
        /// must be positive.
        /// </summary>
        [ExclusiveMacro]
        [SolitudeMacro]
        [Macro]
        private PatternBlockDescription HardwarePRBS(int Order, int Length)
        {
            if (Order <= 0 || Length <= 0)
                throw new PlaintextScriptException("Script Post-Processor", "Invalid Arguments for HardwarePRBS(); must be two positive integers");

            return new HardwarePrbsDescription(Order, Length);
        }

        /// <summary>
        /// Script macro that yields a link training description for the whole block after checking
        /// both enum arguments.
        /// </summary>
        [Macro]
        [SolitudeMacro]
        [ExclusiveMacro]
        private PatternBlockDescription ILT(ILTDescription.LinkTrainingDirectionE Direction, ILTDescription.LinkTrainingBranchSourceE Source)
        {
            if (Direction != ILTDescription.LinkTrainingDirectionE.Up && Direction != ILTDescription.LinkTrainingDirectionE.Down)
                throw new PlaintextScriptException("Script Post-Processor", "Invalid Argument for ILT(); Direction must be 'Up' or 'Down'");
            if (Source != ILTDescription.LinkTrainingBranchSourceE.DetectState && Source != ILTDescription.LinkTrainingBranchSourceE.TargetState)
                throw new PlaintextScriptException("Script Post-Processor", "Invalid Argument for ILT(); Source must be 'DetectState' or 'TargetState'");

            return new ILTDescription(Direction, Source);
        }

        /// <summary>
        /// Exclusive counterparts of PauseIdle, Pause0, Pause1 and Fill under the same script
        /// names, used when the macro is a block's main macro. They fill the time by looping a
        /// short block through the referencing step's loop count, whereas the inline versions
        /// append every bit to the block.
        /// </summary>
        [ExclusiveMacro]
        [NoDoc]
        [Macro("PauseIdle")]
        private PatternBlockDescription SequencedPauseIdle(
            [UnitType(MacroUnitTypeE.duration)] double t)
        {
            return SequencedPause("PauseIdle", t, "E");
        }

        [ExclusiveMacro]
        [NoDoc]
        [Macro("Pause0")]
        private PatternBlockDescription SequencedPause0(
            [UnitType(MacroUnitTypeE.duration)] double t)
        {
            return SequencedPause("Pause0", t, "0");
        }

        [ExclusiveMacro]
        [NoDoc]
        [Macro("Pause1")]
        private PatternBlockDescription SequencedPause1(
            [UnitType(MacroUnitTypeE.duration)] double t)
        {
            return SequencedPause("Pause1", t, "1");
        }

        [ExclusiveMacro]
        [NoDoc]
        [Macro("Fill")]
        private PatternBlockDescription SequencedFill(
            [UnitType(MacroUnitTypeE.duration)] double t,
            RawdataDescription Pattern)
        {
            return SequencedPause("Fill", t, UnrollPattern(Pattern));
        }

        /// <summary>
        /// Requires exactly one referencing step, and it must be a counted pattern step. The time
        /// is turned into bits at the highest data rate times the loop count: 1 microsecond at 1e9
        /// with loop count 1 gives 1000 bits. The pattern is encoded repeatedly until the block is
        /// a granularity multiple, long enough for looping, and the needed repetitions fit the loop
        /// counter. The step's loop count is then replaced by those repetitions.
        /// </summary>
        private PatternBlockDescription SequencedPause(string macroName, double t, string unrolledPattern)
        {
            bool useAnalyzerSequence = m_Sequence.CustomAnalyzerSequence;
            SequenceStep[] referencingSteps = m_Sequence.GetReferencingSteps(m_CurrentBlockIndex, false, true, useAnalyzerSequence);
            if (referencingSteps.Length != 1 || !(referencingSteps[0] is PatternSequenceStep) || referencingSteps[0].LoopType != SequenceStepLoopE.Counted)
                throw new PlaintextScriptException("Script Post-Processor",
                    macroName + "() macro can only be placed in a block that is only referenced in one sequence step with an integer loop count");
            int loopCount = referencingSteps[0].LoopCount;

            long lengthToFill = (long)Math.Ceiling(t * (double)m_Sequence.DataRates[m_Sequence.GetHighestDataRateIndex()] * loopCount);
            if (lengthToFill / m_Constraints.MaxLoopCount > m_Constraints.ChannelMemorySize)
                throw new PlaintextScriptException("Script Post-Processor", macroName + "() macro with " +
                    new VFValue(t, UnitType.Time).ToFormattedNumberString() + " times " + loopCount.ToString() + " loops is too long for the hardware.");

            StringBuilder[] channelData = new StringBuilder[m_Constraints.NumberOfChannels];
            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
                channelData[i] = new StringBuilder();

            // Channel 0's encoding is used for all channels.
            PatternEncoder encoder = CreatePatternEncoder(m_Sequence, m_ChannelEncodings[0]);
            int blockLength = 0;
            long repetitions = 0;
            // Suppose each encode call yields 64 bits, with granularity 64 and a loop minimum of
            // 128. The first pass stops at 64, short of the minimum. The second gives 128 bits and
            // ceil(1000/128) = 8 repetitions, so 1024 bits are sent in all.
            do
            {
                string block = encoder.EncodePattern(unrolledPattern, false);

                for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
                {
                    channelData[i].Append(block);
                    if (i == 0)
                        blockLength += block.Length;
                }

                if (blockLength > m_Constraints.ChannelMemorySize)
                    throw new PlaintextScriptException("Script Post-Processor", macroName + "() macro with " +
                        new VFValue(t, UnitType.Time).ToFormattedNumberString() + " times " +
                        loopCount.ToString() + " loops is too long for the hardware.");

                repetitions = (long)Math.Ceiling((double)lengthToFill / (double)blockLength);
            }
            while (blockLength % m_Constraints.BlockLengthGranularity != 0 ||
                blockLength < m_Constraints.MinBlockLengthWithLoop ||
                repetitions > m_Constraints.MaxLoopCount);

            referencingSteps[0].LoopCount = (int)repetitions;

            MultiblockContainerDescription multiblock = new MultiblockContainerDescription();
            // Each channel's data goes through idle resolution as one sub-block, with the source
            // channel index also used as the output index.
            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
            {
                PatternSubBlock subBlock = new PatternSubBlock(new SubBlockEncoding());
                subBlock.Data.Append(channelData[i].ToString());

                char lastBitInChannel = m_LastBitInChannel[i];
                MultiblockChannelsDescription[] generatedChannels = CreateFinalDataWithElectricalIdle(
                    new List<SubBlock>(new SubBlock[] { subBlock }), i, i, ref lastBitInChannel);
                m_LastBitInChannel[i] = lastBitInChannel;

                multiblock.Channels.AddRange(generatedChannels);
            }

            return multiblock;
        }

        /// <summary>
        /// Adds n idle 'E' bits to every channel at its current encoding; n may be zero.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> Idle(
            int n)
        {
            VerifyArgumentRange("Idle", "n", n, true, 0, false, 0);

            List<List<SubBlock>> result = new List<List<SubBlock>>();
            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
            {
                PatternSubBlock sb = new PatternSubBlock(m_ChannelEncodings[i]);
                sb.Data.Append('E', n);
                List<SubBlock> l = new List<SubBlock>();
                l.Add(sb);
                result.Add(l);
            }
            return result;
        }

        [Macro]
        private List<List<SubBlock>> PauseIdle(
            [UnitType(MacroUnitTypeE.duration)] double t)
        {
            // t must be at least 1e-15.
            VerifyArgumentRange("PauseIdle", "t", t, true, 1e-15, false, 0);

            return PauseMacro(t, "E");
        }

        [Macro]
        private List<List<SubBlock>> Pause0(
            [UnitType(MacroUnitTypeE.duration)] double t)
        {
            VerifyArgumentRange("Pause0", "t", t, true, 1e-15, false, 0);

            return PauseMacro(t, "0");
        }

        [Macro]
        private List<List<SubBlock>> Pause1(
            [UnitType(MacroUnitTypeE.duration)] double t)
        {
            VerifyArgumentRange("Pause1", "t", t, true, 1e-15, false, 0);

            return PauseMacro(t, "1");
        }

        [Macro]
        private List<List<SubBlock>> Fill(
            [UnitType(MacroUnitTypeE.duration)] double t,
            RawdataDescription Pattern)
        {
            VerifyArgumentRange("Fill", "t", t, true, 1e-15, false, 0);

            return PauseMacro(t, UnrollPattern(Pattern));
        }

        /// <summary>
        /// Per channel, whole copies of the pattern are appended: ceil(t × channel rate / pattern
        /// length). 10 ns at 1e9 with pattern '01' gives 5 copies, 10 bits. The channel's own
        /// current rate is used rather than the highest rate, and the result must fit into channel
        /// memory.
        /// </summary>
        private List<List<SubBlock>> PauseMacro(double t, string unrolledPattern)
        {
            VerifyArgumentRange("Fill", "t", t, true, 1e-15, false, 0);

            List<List<SubBlock>> result = new List<List<SubBlock>>();
            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
            {
                long lengthToFill = (long)Math.Ceiling(t * (double)m_ChannelEncodings[i].DataRate / (double)unrolledPattern.Length);
                if (lengthToFill * unrolledPattern.Length > m_Constraints.ChannelMemorySize)
                    throw new PlaintextScriptException("Script Post-Processor", "Fill/Pause of " + t.ToString() +
                        " s is too long for the hardware. Try placing it on a separate block, so the sequence can be repeated.");

                PatternSubBlock sb = new PatternSubBlock(m_ChannelEncodings[i]);

                for (long j = 0; j < lengthToFill; j++)
                    sb.Data.Append(unrolledPattern);
                List<SubBlock> l = new List<SubBlock>();
                l.Add(sb);
                result.Add(l);
            }

            return result;
        }

        /// <summary>
        /// Pad markers that ProcessPad resolves later. PadIdle pads with idle bits and Pad0 and
        /// Pad1 with zeros and ones, all in Minimal mode.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> PadIdle()
        {
            return PadMacro("E", null, PaddingModeE.Minimal);
        }

        [Macro]
        private List<List<SubBlock>> Pad0()
        {
            return PadMacro("0", null, PaddingModeE.Minimal);
        }

        [Macro]
        private List<List<SubBlock>> Pad1()
        {
            return PadMacro("1", null, PaddingModeE.Minimal);
        }

        [Macro]
        private List<List<SubBlock>> Pad(SymbolDescription Symbol)
        {
            return PadMacro(null, Symbol, PaddingModeE.Minimal);
        }

        /// <summary>
        /// UseBlockData leaves both pattern and symbol null, which makes ProcessPad pad with the
        /// block's own data; when no pattern is given, '0' is used.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> Pad(RawdataDescription Pattern = null, bool UseBlockData = false, PaddingModeE Mode = PaddingModeE.Minimal)
        {
            if (UseBlockData)
                return PadMacro(null, null, Mode);

            if (Pattern == null)
                Pattern = new RawdataDescription("0", false, 1, false);

            return PadMacro(UnrollPattern(Pattern), null, Mode);
        }

        /// <summary>
        /// One padding marker per channel, each with a copy of the channel's current encoding; a
        /// symbol object is shared by all channels.
        /// </summary>
        private List<List<SubBlock>> PadMacro(string unrolledPattern, SymbolDescription symbol, PaddingModeE mode)
        {
            List<List<SubBlock>> ret = new List<List<SubBlock>>();
            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
            {
                SubBlock sb;
                if (symbol != null)
                    sb = new PaddingSubBlock(m_ChannelEncodings[i], symbol);
                else
                    sb = new PaddingSubBlock(m_ChannelEncodings[i], unrolledPattern, mode);

                List<SubBlock> l = new List<SubBlock>();
                l.Add(sb);

                ret.Add(l);
            }

            return ret;
        }

        /// <summary>
        /// The SyncData variants equalize channels at once while the block is read; the Sync
        /// variants leave markers for ProcessSync instead.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> SyncDataIdle()
        {
            return SyncDataMacro(null, "E");
        }

        [Macro]
        private List<List<SubBlock>> SyncData0()
        {
            return SyncDataMacro(null, "0");

        }
        [Macro]
        private List<List<SubBlock>> SyncData1()
        {
            return SyncDataMacro(null, "1");
        }

        [Macro]
        private List<List<SubBlock>> SyncData(RawdataDescription Pattern)
        {
            return SyncDataMacro(null, UnrollPattern(Pattern));
        }

        [Macro]
        private List<List<SubBlock>> SyncData(SymbolDescription Symbol)
        {
            return SyncDataMacro(Symbol, null);
        }
        /// <summary>
        /// Closes the open sub-blocks first. Then, per channel, it sums the raw length of non-empty
        /// pattern sub-blocks since the last SyncData call or block start, and takes the encoding
        /// of the last of them. Each channel is filled to the longest with whole patterns or
        /// symbols, and a gap that is not a multiple of the unit throws. Lengths are unencoded, and
        /// symbol sub-blocks count as zero because their Data is empty.
        /// </summary>
        private List<List<SubBlock>> SyncDataMacro(SymbolDescription symbol, string unrolledPattern)
        {
            List<List<SubBlock>> result = new List<List<SubBlock>>();

            FinishCurrentSubBlocks();
            int[] lengths = new int[m_SubBlocks.Count];
            SubBlockEncoding[] encodings = new SubBlockEncoding[m_SubBlocks.Count];
            for (int j = 0; j < lengths.Length; j++)
            {
                lengths[j] = 0;
                encodings[j] = new SubBlockEncoding();
            }

            int maxLength = 0;
            for (int i = 0; i < m_SubBlocks.Count; i++)
            {
                List<SubBlock> subblocks = m_SubBlocks[i];
                for (int j = m_LastSubBlockIndexSyncData[i]; j < subblocks.Count; j++)
                {
                    if (subblocks[j] is PatternSubBlock && ((PatternSubBlock)subblocks[j]).Data.Length > 0)
                    {
                        lengths[i] += ((PatternSubBlock)subblocks[j]).Data.Length;
                        encodings[i] = ((PatternSubBlock)subblocks[j]).Encoding;
                    }
                }
                if (lengths[i] > maxLength)
                    maxLength = lengths[i];
            }
            // The next measurement starts at the current list ends. The fill returned here is
            // appended after them, so it counts in the next measurement.
            for (int j = 0; j < m_SubBlocks.Count; j++)
                m_LastSubBlockIndexSyncData[j] = m_SubBlocks[j].Count;

            for (int i = 0; i < m_SubBlocks.Count; i++)
            {
                // Example: 40 and 24 bits with pattern '0101' give channel 1 a gap of 16, filled
                // with 4 copies; channel 0 gets an empty sub-block.
                int symbolsNeeded = maxLength - lengths[i];
                if (symbol != null)
                {
                    #region Symbol Sync

                    if (symbolsNeeded % 10 != 0)
                        throw new PlaintextScriptException("Cannot synchronize with 10b symbol: granularity is not ten bits");
                    result.Add(new List<SubBlock>());
                    SymbolDescription newSymbol = new SymbolDescription();
                    newSymbol.SymbolName = symbol.SymbolName;
                    newSymbol.Disparity = symbol.Disparity;
                    newSymbol.Repetitions = symbolsNeeded / 10;
                    result[i].Add(new SymbolSubBlock(newSymbol, encodings[i]));

                    #endregion
                }
                else if (unrolledPattern != null)
                {
                    #region Pattern Sync

                    if (symbolsNeeded % unrolledPattern.Length != 0)
                        throw new PlaintextScriptException("Cannot synchronize with data: synchronization pattern granularity not met");
                    result.Add(new List<SubBlock>());
                    PatternSubBlock newSubBlock = new PatternSubBlock();
                    newSubBlock.Encoding = encodings[i];
                    for (int j = 0; j < symbolsNeeded / unrolledPattern.Length; j++)
                        newSubBlock.Data.Append(unrolledPattern);
                    result[i].Add(newSubBlock);

                    #endregion
                }
                else
                {
                    throw new ArgumentException();
                }
            }

            // Distribution restarts at channel 0 once the channels are aligned.
            m_BitsOnDistributionChannel = 0;
            m_CurrentDistributionChannel = 0;

            return result;
        }

        /// <summary>
        /// Sync markers that ProcessSync resolves after the block is read.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> SyncIdle()
        {
            return SyncMacro("E", null, PaddingModeE.Minimal);
        }

        [Macro]
        private List<List<SubBlock>> Sync0()
        {
            return SyncMacro("0", null, PaddingModeE.Minimal);
        }

        [Macro]
        private List<List<SubBlock>> Sync1()
        {
            return SyncMacro("1", null, PaddingModeE.Minimal);
        }

        [Macro]
        private List<List<SubBlock>> Sync(SymbolDescription Symbol)
        {
            return SyncMacro(null, Symbol, PaddingModeE.Minimal);
        }

        [Macro]
        private List<List<SubBlock>> Sync(RawdataDescription Pattern, PaddingModeE Mode = PaddingModeE.Minimal)
        {
            return SyncMacro(UnrollPattern(Pattern), null, Mode);
        }

        /// <summary>
        /// Takes one new sync ID for all channels of this call and restarts distribution at channel
        /// 0.
        /// </summary>
        private List<List<SubBlock>> SyncMacro(string unrolledPattern, SymbolDescription symbol, PaddingModeE mode)
        {
            m_CurrentDistributionChannel = 0;
            m_BitsOnDistributionChannel = 0;

            List<List<SubBlock>> ret = new List<List<SubBlock>>();
            m_CurrentSyncId++;

            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
            {
                SubBlock sb;
                if (symbol != null)
                    sb = new SyncSubBlock(m_ChannelEncodings[i], symbol, m_CurrentSyncId);
                else
                    sb = new SyncSubBlock(m_ChannelEncodings[i], unrolledPattern, mode, m_CurrentSyncId);

                List<SubBlock> l = new List<SubBlock>();
                l.Add(sb);

                ret.Add(l);
            }

            return ret;
        }

        /// <summary>
        /// NoExtraZero is rejected; PRBN covers that case.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> PRBS(bool Invert, bool Reverse, uint? Order = null, uint? Length = null, uint? Polynomial = null, [LegacyParam]bool NoExtraZero = false,
            bool Distribute = false)
        {
            if (NoExtraZero)
                throw new PlaintextScriptException("Script Post-Processor", "The argument 'NoExtraZero' for the macro 'PRBS()' is no longer supported. The macro 'PRBS()' always generates a " +
                    "2^n-1 PRBS; use the 'PRBN()' macro for a 2^n PRBS");

            return PRBS(Order, Invert, Reverse, Length, Polynomial, false, Distribute);
        }

        [Macro]
        private List<List<SubBlock>> PRBN(bool Invert, bool Reverse, uint? Order = null, uint? Length = null, uint? Polynomial = null, bool Distribute = false)
        {
            return PRBS(Order, Invert, Reverse, Length, Polynomial, true, Distribute);
        }
        /// <summary>
        /// Without an order, the order is the polynomial's highest set bit index plus one, so bits
        /// 5 and 6 set give 7. Orders 3 to 23 are accepted, and 7 is the default. PRBN inserts one
        /// '0' in front of the first run of order-minus-one zeros, or appends one when there is
        /// none. Bits are then inverted and reversed as requested. Length defaults to the generated
        /// string's length: bits per channel for simultaneous output, total bits when distributed.
        /// </summary>
        private List<List<SubBlock>> PRBS(uint? order, bool inverted, bool reverse, uint? length, uint? polynomial, bool makePrbn, bool distribute)
        {
            if (!order.HasValue && polynomial.HasValue)
            {
                for (int i = 0; i <= 31; i++)
                {
                    if ((polynomial & (1u << i)) != 0 || (polynomial.HasValue == false))
                        order = (uint)i + 1;
                }
            }

            if (order.HasValue && (order < 3 || order > 23))
                throw new PlaintextScriptException("Script Post-Processor", "PRBS order must be in the range 3 to 23, but is " + order);
            int evaluatedOrder = (order.HasValue ? ((int)order) : 7);
            uint evaluatedPolynomial = (polynomial.HasValue ? (uint)polynomial : 0);
            string prbsString = VFMath.GeneratePrbs(evaluatedOrder, ref evaluatedPolynomial, 1);

            if (makePrbn)
            {
                // makeNonZero algorithm
                StringBuilder lookup = new StringBuilder();
                // For order 3 the run searched for is '00', so '1001110' becomes '10001110'.
                lookup.Append('0', evaluatedOrder - 1);
                int index = prbsString.IndexOf(lookup.ToString());
                if (index != -1)
                    prbsString = prbsString.Insert(index, "0");
                else
                    prbsString += "0";
            }
            if (inverted)
            {
                StringBuilder invertedBits = new StringBuilder(prbsString.Length);
                for (int i = 0; i < prbsString.Length; i++)
                    invertedBits.Append(prbsString[i] == '0' ? '1' : '0');
                prbsString = invertedBits.ToString();
            }
            if (reverse)
            {
                StringBuilder reversedBits = new StringBuilder(prbsString.Length);
                for (int i = prbsString.Length - 1; i >= 0; i--)
                    reversedBits.Append(prbsString[i]);
                prbsString = reversedBits.ToString();
            }

            int desiredLengthWithRepetitions;
            if (length == null)
                desiredLengthWithRepetitions = prbsString.Length;
            else
                desiredLengthWithRepetitions = (int)length;

            StringBuilder[] channelData = DistributeData(prbsString, desiredLengthWithRepetitions, !distribute);

            List<List<SubBlock>> ret = new List<List<SubBlock>>();
            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
            {
                PatternSubBlock sb = new PatternSubBlock(m_ChannelEncodings[i]);
                sb.Data.Append(channelData[i]);

                List<SubBlock> l = new List<SubBlock>();
                l.Add(sb);

                ret.Add(l);
            }
            return ret;
        }

        /// <summary>
        /// Hidden macro that always throws a script exception.
        /// </summary>
        [NoDoc]
        [Macro]
        private List<List<SubBlock>> HowAreYouGentlemen()
        {
            throw new PlaintextScriptException("Script Post-Processor", "All Your Base Are Belong To Us");
        }

        /// <summary>
        /// Same script name as HardwarePRBS but without gate attributes; it always throws the
        /// placement error.
        /// </summary>
        [NoDoc]
        [Macro("HardwarePRBS")]
        private List<List<SubBlock>> HardwarePrbsInline(int Order, int Length)
        {
            throw new PlaintextScriptException("Script Post-Processor", "The HardwarePRBS() macro must be placed as the only macro in the block, since it cannot be mixed with memory-based patterns");
        }

        /// <summary>
        /// Puts a disparity reset marker with +1 or -1 on every channel; any other value throws.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> DispReset(int Disparity = 1)
        {
            if (Disparity != -1 && Disparity != 1)
                throw new PlaintextScriptException("Script Post-Processor", "Argument for DispReset() must be +1 or -1, but is " + Disparity);

            List<List<SubBlock>> ret = new List<List<SubBlock>>();
            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
            {
                List<SubBlock> l = new List<SubBlock>();
                l.Add(new ResetDisparitySubBlock(Disparity));

                ret.Add(l);
            }
            return ret;
        }

        /// <summary>
        /// Indices are 1-based: 'max' maps to the highest index plus one and 'default' to the
        /// block's index plus one, while 2 selects DataRates[1]. Every channel switches to
        /// spreading at that rate. The returned empty sub-block carries the new encoding.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> Rate(IntegerOrOptionArgument Datarate)
        {
            int dr;
            if (Datarate.IsOption)
            {
                if (Datarate.OptionValue == "max")
                {
                    dr = m_Sequence.GetHighestDataRateIndex() + 1;
                }
                else if (Datarate.OptionValue == "default")
                {
                    dr = m_Sequence.Blocks[m_CurrentBlockIndex].DataRate + 1;
                }
                else
                {
                    throw new PlaintextScriptException("Script Post-Processor", "Argument for Rate() must a numeric data rate index, the keyword 'max' or the keyword 'default'");
                }
            }
            else
            {
                dr = Datarate.IntegerValue;
            }

            if (dr < 1 || dr > m_Sequence.DataRates.Length)
                throw new PlaintextScriptException("Script Post-Processor", "Argument for Rate() out of range");

            List<List<SubBlock>> ret = new List<List<SubBlock>>();
            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
            {
                SubBlockEncoding encoding = new SubBlockEncoding();
                encoding.ApplySpreading = true;
                encoding.DataRate = m_Sequence.DataRates[dr - 1];
                m_ChannelEncodings[i] = new SubBlockEncoding(encoding);
                SubBlock sb = new PatternSubBlock(encoding);

                List<SubBlock> l = new List<SubBlock>();
                l.Add(sb);

                ret.Add(l);
            }

            // Called after the channel encodings change, so the open sub-blocks close under their
            // old encoding, whether or not they hold data.
            FinishCurrentSubBlocks();

            return ret;
        }

        /// <summary>
        /// Like Rate, but with the rate given directly; it must lie between 1 and the highest rate
        /// of the sequence.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> CustomRate(
            [UnitType(MacroUnitTypeE.datarate)] decimal Datarate)
        {
            decimal maxDR = m_Sequence.DataRates[m_Sequence.GetHighestDataRateIndex()];
            VerifyArgumentRange("CustomRate", "datarate", Datarate, true, 1, true, maxDR);

            List<List<SubBlock>> ret = new List<List<SubBlock>>();
            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
            {
                SubBlockEncoding encoding = new SubBlockEncoding();
                encoding.ApplySpreading = true;
                encoding.DataRate = Datarate;
                m_ChannelEncodings[i] = new SubBlockEncoding(encoding);
                SubBlock sb = new PatternSubBlock(encoding);

                List<SubBlock> l = new List<SubBlock>();
                l.Add(sb);

                ret.Add(l);
            }

            FinishCurrentSubBlocks();

            return ret;
        }

        /// <summary>
        /// Missing arguments fall back to the static defaults, except the deviations, which default
        /// to -1 and +1. Deviations are fractions of the rate: 100e6 with -0.1 and 0.2 allows 90e6
        /// to 120e6, and the defaults allow 0 to twice the rate. minDeviation must be at most 0 and
        /// maxDeviation at least 0.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> PWM(
            [UnitType(MacroUnitTypeE.datarate)] double? Datarate = null, double? ZeroRatio = null, bool? Inverted = null, double? MinDeviation = null, double? MaxDeviation = null,
            double? VariationSpeed = null, double? MinVariation = null, double? MaxVariation = null)
        {
            double d = Datarate ?? m_DefaultPwmDataRate;
            double z = ZeroRatio ?? m_DefaultPwmRatio;
            bool i =           Inverted ?? m_DefaultPwmInversion;
            double mind =  MinDeviation ?? -1;
            double maxd =  MaxDeviation ?? +1;
            double varspeed = VariationSpeed ?? m_DefaultPwmVariationSpeed;
            double minvariation = MinVariation ?? m_DefaultPwmMinVariation;
            double maxvariation = MaxVariation ?? m_DefaultPwmMaxVariation;

            VerifyArgumentRange("PWM", "datarate", d, true, 1, false, 0);
            VerifyArgumentRange("PWM", "minDeviation", mind, false, 0, true, 0);
            VerifyArgumentRange("PWM", "maxDeviation", maxd, true, 0, false, 0);

            List<List<SubBlock>> ret = new List<List<SubBlock>>();
            for (int iChannel = 0; iChannel < m_Constraints.NumberOfChannels; iChannel++)
            {
                SubBlockEncoding encoding = new SubBlockEncoding();
                encoding.ApplyPwm = true;
                encoding.DataRate = (decimal)d;
                encoding.PwmInverted = i;
                encoding.PwmMaxActualDatarate = d * (1 + maxd);
                encoding.PwmMinActualDatarate = d * (1 + mind);
                encoding.PwmZeroRatio = z;
                encoding.PwmVariationSpeed = varspeed;
                encoding.PwmMinVariation = minvariation;
                encoding.PwmMaxVariation = maxvariation;
                encoding.PwmPatternGranularity = m_Constraints.BlockLengthGranularity;
                m_ChannelEncodings[iChannel] = new SubBlockEncoding(encoding);
                SubBlock sb = new PatternSubBlock(encoding);

                List<SubBlock> l = new List<SubBlock>();
                l.Add(sb);

                ret.Add(l);
            }

            FinishCurrentSubBlocks();

            return ret;
        }

        /// <summary>
        /// Sets the chunk size for distributed data; with 8b/10b on, it must be a multiple of ten.
        /// Restarts distribution at channel 0.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> SetDistri(int Granularity)
        {
            if (Granularity <= 0)
                throw new PlaintextScriptException("Script Post-Processor", "The argument for SetDistri() must be a positive number");
            if (m_EncodeTo8b10b && Granularity % 10 != 0)
                throw new PlaintextScriptException("Script Post-Processor", "Invalid call to SetDistri(); only 10 bit granularity allowed when 8b/10b encoding is enabled");

            m_DistributionGranularity = Granularity;
            m_CurrentDistributionChannel = 0;
            m_BitsOnDistributionChannel = 0;

            return null;
        }

        /// <summary>
        /// Turns on 8b/10b for the rest of the block, so raw data becomes byte symbols, and sets
        /// the chunk to one symbol width.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> ConvertTo8b10b()
        {
            m_EncodeTo8b10b = true;
            m_DistributionGranularity = 10;
            m_CurrentDistributionChannel = 0;
            m_BitsOnDistributionChannel = 0;

            return null;
        }

        /// <summary>
        /// Leaves the distribution granularity at its current value.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> Disable8b10b()
        {
            m_EncodeTo8b10b = false;

            return null;
        }

        /// <summary>
        /// Accepts only a single K-character without disparity or S flag. It then stores in every
        /// channel's tracker the codes obtained with starting disparity +1 and -1.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> DefineAlignSymbol(SymbolDescription AlignSymbol)
        {
            Exception ex = new PlaintextScriptException("Script Post-Processor", "The argument for DefineAlignSymbol() must be a K-character (no disparity, no repetition)");
            if (AlignSymbol.Disparity != 0 || AlignSymbol.Repetitions != 1 || AlignSymbol.Simultaneous)
                throw ex;
            int symbol = CodingTable8b10b.GetKCode(AlignSymbol.SymbolName, CodingTable8b10b.KCodeType.Both);
            if (symbol == -1)
                throw ex;

            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
            {
                int pd = 1;
                m_DisparityTrackers[i].PositiveAlignSymbol = CodingTable8b10b.Get10bBinaryKCode((byte)symbol, ref pd);

                int nd = -1;
                m_DisparityTrackers[i].NegativeAlignSymbol = CodingTable8b10b.Get10bBinaryKCode((byte)symbol, ref nd);
            }

            return null;
        }

        /// <summary>
        /// A null channel places a bit-flip marker on every channel; otherwise only that channel
        /// gets one and the others get empty lists. The range check passes for null because lifted
        /// comparisons with null are false.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> FlipNextBit(int? Channel = null)
        {
            if (Channel < 0 || Channel >= m_Constraints.NumberOfChannels)
                throw new PlaintextScriptException("Script Post-Processor", "Invalid channel number");

            List<List<SubBlock>> ret = new List<List<SubBlock>>();
            for (int i = 0; i < this.m_Constraints.NumberOfChannels; i++)
            {
                List<SubBlock> l = new List<SubBlock>();
                if (!Channel.HasValue || Channel == i)
                    l.Add(new ErrorSubBlock(true, false));

                ret.Add(l);
            }

            return ret;
        }

        /// <summary>
        /// Same channel selection as FlipNextBit, but with a disparity flip marker.
        /// </summary>
        [Macro]
        private List<List<SubBlock>> FlipDisparity(int? Channel = null)
        {
            if (Channel < 0 || Channel >= m_Constraints.NumberOfChannels)
                throw new PlaintextScriptException("Script Post-Processor", "Invalid channel number");

            List<List<SubBlock>> ret = new List<List<SubBlock>>();
            for (int i = 0; i < this.m_Constraints.NumberOfChannels; i++)
            {
                List<SubBlock> l = new List<SubBlock>();
                if (!Channel.HasValue || Channel == i)
                    l.Add(new ErrorSubBlock(false, true));

                ret.Add(l);
            }

            return ret;
        }

        /// <summary>
        /// Processes each channel group of a nested multiblock with a child instance that is not
        /// top level, then maps the results back to this block's channels. A group index of -1 gets
        /// a fresh tracker, encoder and spreading encoding at the block's rate. Indices at or above
        /// the channel count are left out.
        /// </summary>
        private List<List<SubBlock>> HandleMultiBlock(MultiblockContainerDescription descr)
        {
            List<List<List<SubBlock>>> listOfChannelSubBlocks = new List<List<List<SubBlock>>>();
            List<PatternEncoder[]> intialEncoders = new List<PatternEncoder[]>();
            List<SubBlockEncoding[]> intialEncodings = new List<SubBlockEncoding[]>();
            List<DisparityTracker[]> intialDisparityTrackers = new List<DisparityTracker[]>();
            List<List<int>> indexList = new List<List<int>>();

            // for all MultiblockChannelsDescriptions
            foreach (MultiblockChannelsDescription channelDescr in descr.Channels)
            {
                if (channelDescr != null)
                {
                    List<DisparityTracker> disparityTrackers = new List<DisparityTracker>();
                    List<PatternEncoder> encoders = new List<PatternEncoder>();
                    List<SubBlockEncoding> encodings = new List<SubBlockEncoding>();
                    int numFoundChannels = 0;
                    List<int> currentIndexList = new List<int>();
                    // for this MultiblockChannelsDescription, fill along channel table
                    for (int i = 0; i < channelDescr.ChannelIndices.Count; i++)
                    {
                        int channel = channelDescr.ChannelIndices[i];
                        if (channel == -1)
                        {
                            currentIndexList.Add(-1);
                            DisparityTracker disp = new DisparityTracker();
                            disp.DoExactTracking = m_DoExactDisparityTracking;
                            disparityTrackers.Add(disp);
                            encoders.Add(new PatternEncoder());
                            SubBlockEncoding encoding = new SubBlockEncoding();
                            encoding.ApplySpreading = true;
                            encoding.DataRate = m_Sequence.DataRates[m_Sequence.Blocks[m_CurrentBlockIndex].DataRate];
                            encodings.Add(encoding);
                            numFoundChannels++;
                        }
                        else
                        {
                            if (channel < m_Constraints.NumberOfChannels)
                            {
                                currentIndexList.Add(channel);
                                disparityTrackers.Add(m_DisparityTrackers[channel]);
                                encoders.Add(m_ChannelEncoders[channel]);
                                encodings.Add(m_ChannelEncodings[channel]);
                                numFoundChannels++;
                            }
                        }
                    }
                    if (numFoundChannels > 0)
                    {
                        indexList.Add(currentIndexList);

                        // The child shares this object's constraints, so NumberOfChannels is set
                        // to the group size for the call and restored afterwards.
                        int numChannelsBackup = m_Constraints.NumberOfChannels;

                        SequencePostprocessor spp = new SequencePostprocessor();
                        spp.m_Constraints = this.m_Constraints;
                        spp.m_Constraints.NumberOfChannels = numFoundChannels;
                        // Before processing the sub-blocks, we need to prepare the Multiblock's descendant's data members:
                        spp.m_DisparityTrackers = disparityTrackers.ToArray();
                        spp.m_ChannelEncodings = encodings.ToArray();
                        spp.m_ChannelEncoders = encoders.ToArray();
                        spp.m_CurrentDistributionChannel = 0;
                        spp.m_BitsOnDistributionChannel = 0;
                        spp.m_DistributionGranularity = m_DistributionGranularity;
                        spp.m_Sequence = this.m_Sequence;
                        spp.m_CurrentBlockIndex = m_CurrentBlockIndex;
                        spp.m_EncodeTo8b10b = m_EncodeTo8b10b;
                        // The child receives new arrays holding the same tracker, encoder and
                        // encoding objects, and its arrays are read back after the call.
                        List<List<SubBlock>> currentChannelSubBlocks = spp.ProcessBlock(false, channelDescr.Descriptions);
                        m_Constraints.NumberOfChannels = numChannelsBackup;
                        listOfChannelSubBlocks.Add(currentChannelSubBlocks);
                        intialEncoders.Add(spp.m_ChannelEncoders);
                        intialEncodings.Add(spp.m_ChannelEncodings);
                        intialDisparityTrackers.Add(spp.m_DisparityTrackers);
                    }
                }
            }

            // For each channel, the last group that lists it by index wins; a group with -1 is
            // used only if no group lists it. Groups [0,1] and [-1] on three channels map channel
            // 2 to the second group. Matched channels also take over the group's final encoder,
            // encoding and tracker, and unmatched channels get an empty list. Channels mapped to
            // the same -1 slot share one list.
            List<List<SubBlock>> res = new List<List<SubBlock>>();
            for (int i = 0; i < m_Constraints.NumberOfChannels; i++)
            {
                // find current index
                bool found = true;
                int current = -1;
                int current_index = -1;
                for (int j = 0; j < indexList.Count; j++)
                {
                    List<int> tempindex = indexList[j];
                    for (int k = 0; k < tempindex.Count; k++)
                    {
                        int temp_curr = tempindex[k];
                        if (temp_curr == i)
                        {
                            current = j;
                            current_index = k;
                            found = false;
                        }
                        else if (temp_curr == -1)
                        {
                            if (found)
                            {
                                current = j;
                                current_index = k;
                            }
                        }
                    }
                }

                if (current != -1 && current_index != -1)
                {
                    res.Add(listOfChannelSubBlocks[current][current_index]);
                    m_ChannelEncoders[i] = intialEncoders[current][current_index];
                    m_ChannelEncodings[i] = intialEncodings[current][current_index];
                    m_DisparityTrackers[i] = intialDisparityTrackers[current][current_index];
                }
                else
                {
                    res.Add(new List<SubBlock>());
                }
            }

            return res;
        }

        /// <summary>
        /// Raw length of all pattern sub-blocks together.
        /// </summary>
        private int GetTotalSubBlocksLength(IEnumerable<SubBlock> subBlocks)
        {
            int res = 0;
            foreach (SubBlock subBlock in subBlocks)
                if (subBlock is PatternSubBlock)
                    res += ((PatternSubBlock)subBlock).Data.Length;
            return res;
        }

        /// <summary>
        /// Removes all <see cref="PatternBlock"/>s from the sequence that are not used anywhere, including the analyzer sequence. 
        /// </summary>
        public void RemoveUnreferencedBlocks(PatternSequence sequence)
        {
            // Works on a copy of the block array. After block i is removed, every step that points
            // past it is decremented and i is visited again. alreadyHandledSteps stops a step
            // object reachable from both sequences from being decremented twice. Blocks A, B, C
            // with only A and C referenced leave A and C, and steps to C go from 2 to 1.
            List<PatternBlock> newBlockList = new List<PatternBlock>();
            foreach (PatternBlock block in sequence.Blocks)
                newBlockList.Add(block);

            SequenceStep[] analyzerSequence = sequence.GetAnalyzerSequence();
            for (int i = 0; i < newBlockList.Count; i++)
            {
                if (!IsBlockReferenced(i, sequence.Sequence) && !IsBlockReferenced(i, analyzerSequence))
                {
                    newBlockList.RemoveAt(i);

                    List<SequenceStep> alreadyHandledSteps = new List<SequenceStep>();
                    AdjustSequenceAfterBlockRemoved(i, sequence.Sequence, alreadyHandledSteps);
                    AdjustSequenceAfterBlockRemoved(i, analyzerSequence, alreadyHandledSteps);

                    i--;
                }
            }

            sequence.Blocks = newBlockList.ToArray();
        }

        /// <summary>
        /// Searches pattern steps at any loop depth.
        /// </summary>
        private bool IsBlockReferenced(int blockIndex, SequenceStep[] sequence)
        {
            foreach (SequenceStep step in sequence)
            {
                if (step is PatternSequenceStep)
                {
                    if (((PatternSequenceStep)step).BlockIndex != blockIndex)
                        continue;
                    return true;
                }

                if ((step is LoopSequenceStep) && IsBlockReferenced(blockIndex, ((LoopSequenceStep)step).SubSequence))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Decrements block indices above the removed one, recursing into loops.
        /// </summary>
        private void AdjustSequenceAfterBlockRemoved(int removedBlockIndex, SequenceStep[] sequence, List<SequenceStep> alreadyHandledSteps = null)
        {
            foreach (SequenceStep step in sequence)
            {
                if (step is PatternSequenceStep)
                {
                    if (((PatternSequenceStep)step).BlockIndex > removedBlockIndex && !alreadyHandledSteps.Contains(step))
                    {
                        alreadyHandledSteps.Add(step);
                        ((PatternSequenceStep)step).BlockIndex--;
                    }
                }
                if (step is LoopSequenceStep)
                    AdjustSequenceAfterBlockRemoved(removedBlockIndex, ((LoopSequenceStep)step).SubSequence, alreadyHandledSteps);
            }
        }

        /// <summary>
        /// Bounds are inclusive and compared through CompareTo; a violation throws a script
        /// exception naming the macro and the parameter. For example, PWM checks maxDeviation
        /// against only a lower bound of 0.
        /// </summary>
        private void VerifyArgumentRange<T>(string macroName, string parameterName, T value, bool hasMin, T min, bool hasMax, T max) where T : IComparable
        {
            string errorText = null;

            if (hasMin && hasMax)
            {
                if (value.CompareTo(min) < 0 || value.CompareTo(max) > 0)
                    errorText = "Argument '" + parameterName + "' for macro '" + macroName + "'() must be in the range " + min + " to " + max;
            }
            else if (hasMin)
            {
                if (value.CompareTo(min) < 0)
                    errorText = "Argument '" + parameterName + "' for macro '" + macroName + "'() must be greater than or equal to " + min;
            }
            else if (hasMax)
            {
                if (value.CompareTo(max) > 0)
                    errorText = "Argument '" + parameterName + "' for macro '" + macroName + "'() must be less than or equal to " + max;
            }

            if (errorText != null)
                throw new PlaintextScriptException("Script Post-Processor", errorText);
        }

        /// <summary>
        /// Returns a string made of n copies of the given character.
        /// </summary>
        private string GetManyChars(char chr, int n)
        {
            StringBuilder ret = new StringBuilder(n);
            ret.Append(chr, n);
            return ret.ToString();
        }

        #endregion
    }
}
