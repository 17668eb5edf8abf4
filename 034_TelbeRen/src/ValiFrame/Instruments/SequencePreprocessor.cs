/*
 * Flattens a pattern sequence's block descriptions in place and, when enabled, first enforces size
 * limits taken from a ScriptConstraints instance. ProcessSequence checks loop depth, step count
 * and step-plus-loop count for the main sequence and, if it is custom, the analyzer sequence. It
 * also checks whether the analyzer may be sequenced, throwing PlaintextScriptException at the
 * first violation. It then hands each block's description list to the recursive
 * ProcessDescriptions, which replaces repetitions, block references and file references with their
 * contents and descends into container descriptions.
 */
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Instruments {
    public class SequencePreprocessor {
        private ScriptConstraints m_Constraints;
        /// <summary>
        /// When false, ProcessSequence skips every limit check and goes straight to expanding
        /// descriptions.
        /// </summary>
        private bool m_CheckRestrictions;

        public ScriptConstraints Constraints {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        public bool CheckRestrictions {
            get { return m_CheckRestrictions; }
            set { m_CheckRestrictions = value; }
        }

        /// <summary>
        /// Defaults to a fresh ScriptConstraints with checks enabled, so the properties must be set
        /// before ProcessSequence for other limits to apply.
        /// </summary>
        public SequencePreprocessor() {
            m_Constraints = new ScriptConstraints();
            m_CheckRestrictions = true;
        }

        /// <summary>
        /// Process script to conform with new file format and check restrictions.
        /// Block referenced in sequences from other blocks are expanded to their final description, similarly to repetition and multiblock descriptions, which are also expanded,
        /// because the verification part of the firmware does not account for these descriptions.
        /// </summary>
        public void ProcessSequence(PatternSequence sequence) {
            // A sequence missing blocks or steps is left untouched without any error.
            if (sequence == null) return;
            if (sequence.Blocks == null) return;
            if (sequence.Sequence == null) return;

            if (m_CheckRestrictions) {
                // check loop level restrictions
                int maxLoopLevel, numSequenceSteps, numLoops;
                // AnalyzeSequence reports depth, step count and loop count through out parameters.
                // Whether an outer infinite loop adds a level depends on the constraint flag.
                sequence.AnalyzeSequence(sequence.Sequence, m_Constraints.OuterInfiniteLoopCountsAsLoopLevel, out maxLoopLevel, out numSequenceSteps, out numLoops);
                if (maxLoopLevel > m_Constraints.MaxLoopLevels) throw new PlaintextScriptException("Script Pre-Processor", "Max loop level of " + m_Constraints.MaxLoopLevels.ToString() + " exceeded", null);
                if (numSequenceSteps > m_Constraints.MaxSequenceSteps) throw new PlaintextScriptException("Script Pre-Processor", "Max number of sequence steps of " + m_Constraints.MaxSequenceSteps.ToString() + " exceeded", null);
                // The sum is tested separately, so for example 10 steps plus 5 loops fails a limit
                // of 14 even when 10 steps alone passes the step limit.
                if (numSequenceSteps + numLoops > m_Constraints.MaxSequenceStepsPlusLoops) throw new PlaintextScriptException("Script Pre-Processor", "Max number of sequence steps plus loops of " + m_Constraints.MaxSequenceSteps.ToString() + " exceeded", null);
                if (sequence.CustomAnalyzerSequence) {
                    // The same three limits are applied to the analyzer sequence, reusing the out
                    // variables.
                    sequence.AnalyzeSequence(sequence.GetAnalyzerSequence(), m_Constraints.OuterInfiniteLoopCountsAsLoopLevel, out maxLoopLevel, out numSequenceSteps, out numLoops);
                    if (maxLoopLevel > m_Constraints.MaxLoopLevels) throw new PlaintextScriptException("Script Pre-Processor", "Max loop level of " + m_Constraints.MaxLoopLevels.ToString() + " exceeded in analyzer sequence", null);
                    if (numSequenceSteps > m_Constraints.MaxSequenceSteps) throw new PlaintextScriptException("Script Pre-Processor", "Max number of sequence steps of " + m_Constraints.MaxSequenceSteps.ToString() + " exceeded in analyzer sequence", null);
                    if (numSequenceSteps + numLoops > m_Constraints.MaxSequenceStepsPlusLoops) throw new PlaintextScriptException("Script Pre-Processor", "Max number of sequence steps plus loops of " + m_Constraints.MaxSequenceSteps.ToString() + " exceeded in analyzer sequence", null);
                }

                // check restriction that analyzer sequence must not be sequenced
                if (m_Constraints.SequencedAnalyzer == false) {
                    SequenceStep[] analyzerSequence = sequence.GetAnalyzerSequence();
                    // An analyzer sequence of zero or one step, or one whose first step is not a
                    // loop, passes. A leading loop passes only if it wraps exactly one pattern
                    // step.
                    if (analyzerSequence.Length > 1 && analyzerSequence[0] is LoopSequenceStep) {
                        LoopSequenceStep analyzerSequenceLoop = (LoopSequenceStep)analyzerSequence[0];
                        if (analyzerSequenceLoop.SubSequence.Length == 1) {
                            if (!(analyzerSequenceLoop.SubSequence[0] is PatternSequenceStep)) {
                                throw new PlaintextScriptException("Script Pre-Processor", "Analyzer pattern must not be sequenced.", null);
                            }
                        }
                        else {
                            throw new PlaintextScriptException("Script Pre-Processor", "Analyzer pattern must not be sequenced.", null);
                        }
                    }
                }
            }

            // analyze patternblocks, expand referenced patterns
            int[] blockIndices = sequence.GetBlockIndicesInOrder(true, true);
            for (int i = 0; i < blockIndices.Length; i++) {
                // Referenced blocks are expanded first, in the order the sequence returns them.
                // Expansion rewrites each block's description list in place.
                ProcessDescriptions(sequence, blockIndices[i], sequence.Blocks[blockIndices[i]].Descriptions);
            }

            // process unreferenced blocks
            blockIndices = sequence.GetUnreferencedBlockIndices(true, true);
            for (int i = 0; i < blockIndices.Length; i++) {
                // Blocks no sequence step references are expanded afterwards so their lists are
                // flattened too.
                ProcessDescriptions(sequence, blockIndices[i], sequence.Blocks[blockIndices[i]].Descriptions);
            }
        }


        /// <summary>
        /// analyze the given description list contained in the block blockIndex
        /// replace all block references by their descriptions
        /// expand repetitions
        /// </summary>
        private void ProcessDescriptions(PatternSequence sequence, int blockIndex, List<PatternBlockDescription> descriptions) {
            // k advances manually because entries are removed and inserted during the walk. Every
            // branch either steps past the current entry or past whatever replaced it, so inserted
            // content is not visited again here.
            for (int k = 0; k < descriptions.Count; ) {
                PatternBlockDescription description = descriptions[k];
                // The multiblock entry itself stays in the list; only each channel's own list is
                // expanded.
                if (description is MultiblockContainerDescription) {
                    // expand recursively into multiblock descriptions
                    MultiblockContainerDescription multiblock = (MultiblockContainerDescription)description;
                    foreach (MultiblockChannelsDescription channel in multiblock.Channels) {
                        ProcessDescriptions(sequence, blockIndex, channel.Descriptions);
                    }
                    k++;
                }
                else if (description is RepetitionDescription) {
                    // expand repetition
                    RepetitionDescription repetition = (RepetitionDescription)description;
                    // Nested content is flattened before copying, so the inserted entries need no
                    // further pass.
                    if (repetition.Descriptions != null) ProcessDescriptions(sequence, blockIndex, repetition.Descriptions);
                    descriptions.RemoveAt(k);
                    if (repetition.Descriptions != null) {
                        // The body is inserted Repetitions times at k. For example, a body of [A,
                        // B] with 3 repetitions becomes A, B, A, B, A, B, and k moves on by 6.
                        // With 0 repetitions or a null body, the repetition simply disappears.
                        for (int i = 1; i <= repetition.Repetitions; i++) {
                            descriptions.InsertRange(k, repetition.Descriptions);
                            k += repetition.Descriptions.Count;
                        }
                    } 
                }
                else if (description is BlockReferenceDescription) {
                    // first expand the referenced block
                    BlockReferenceDescription reference = (BlockReferenceDescription)description;
                    // If no block matches the name, the index stays -1 and an error is raised.
                    int otherBlockIndex = -1;
                    // The first block with a matching name wins; later blocks with the same name
                    // are never chosen.
                    for (int l = 0; l < sequence.Blocks.Length; l++) {
                        if (sequence.Blocks[l].Name == reference.ReferencedBlockName) {
                            otherBlockIndex = l;
                            break;
                        }
                    }
                    if (otherBlockIndex < 0) throw new PlaintextScriptException("Script Pre-Processor", "Referenced block " + reference.ReferencedBlockName + " is not defined", null);
                    // Only blocks at lower indices may be referenced, which also rejects a block
                    // referencing itself. A block at index 2 may use index 0 or 1 but not 2 or 3.
                    if (blockIndex <= otherBlockIndex) throw new PlaintextScriptException("Script Pre-Processor", "A block can only reference block that are defined before the referencing block", null);
                    PatternBlock otherBlock = sequence.Blocks[otherBlockIndex];
                    // then copy it over
                    descriptions.RemoveAt(k);
                    if (otherBlock.Descriptions != null) {
                        // The referenced block's own list is expanded in place before its entries
                        // are copied. Nested references inside it are checked against the
                        // referencing block's index.
                        ProcessDescriptions(sequence, blockIndex, otherBlock.Descriptions);
                        // A block with null descriptions contributes nothing, and the reference is
                        // just removed.
                        descriptions.InsertRange(k, otherBlock.Descriptions);
                        k += otherBlock.Descriptions.Count;
                    }
                }
                else if (description is FileReferenceDescription) {
                    FileReferenceDescription fileref = (FileReferenceDescription)description;
                    descriptions.RemoveAt(k);
                    // The parsed file content is inserted as returned and is not itself expanded.
                    // Any references or repetitions it holds stay as they are.
                    List<PatternBlockDescription> refdescr = SequenceParser.ParsePatternFile(fileref.Filename);
                    for (int i = 0; i < refdescr.Count; i++) {
                        if (refdescr[i] != null) {
                            // For example, a parse result of [X, null, Y] inserts X and Y and
                            // advances k by 2.
                            descriptions.Insert(k, refdescr[i]);
                            k++;
                        }
                    }
                    // k has moved past exactly the inserted entries; null entries are dropped.
                }
                else if (description is IPatternDescriptionContainer) {
                    // find and insert blocks in other container descriptions
                    ProcessDescriptions(sequence, blockIndex, ((IPatternDescriptionContainer)description).Descriptions);
                    k++;
                }
                else {
                    // Any other description is kept unchanged.
                    k++;
                }
            }
        }
    }
}
