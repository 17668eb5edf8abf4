/*
 * Models a pattern generator and analyzer run as data blocks plus a tree of steps.
 * PatternSequenceStep plays one block, indexed into Blocks. LoopSequenceStep repeats a nested
 * sub-sequence. PatternSequence keeps a generator sequence and an optional analyzer sequence, both
 * set through SetSequence; when no analyzer sequence was given, GetAnalyzerSequence derives a
 * one-step sequence from the generator tree. Most query methods walk the step tree recursively,
 * descending into each LoopSequenceStep's SubSequence, to find loops, referencing steps, block
 * order, trigger outputs and loop statistics.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.CodeDom;
using System.CodeDom.Compiler;

namespace TelbeRen.ValiFrame.Instruments
{
    public class PatternBlock
        : PatternDescriptionContainer
    {
        public int DataRate;

        public string Name = "";
    }

    /// <summary>
    /// Common base for both step kinds; LoopType and LoopCount together say how often the step
    /// repeats. AnalyzeSequence treats a Counted step with a count of 1 or less as not looping.
    /// </summary>
    public abstract class SequenceStep
    {
        public int LoopCount;
        public SequenceStepLoopE LoopType;

        protected SequenceStep()
        {
        }
    }

    public class PatternSequenceStep
        : SequenceStep
    {
        public int OriginalStepNumber;
        /// <summary>
        /// Index into PatternSequence.Blocks; GetUnreferencedBlockIndices compares it against 0 to
        /// Blocks.Length - 1.
        /// </summary>
        public int BlockIndex;
        
        public bool Sync;
        public bool TriggerOut;
        
        public string BranchCondition;
        public int BranchTarget;

        public PatternSequenceStep(
            int stepNumber,
            int blockIndex,
            SequenceStepLoopE loopType,
            int loopCount,
            bool sync,
            bool triggerOut)
        {
            OriginalStepNumber = stepNumber;
            
            BlockIndex = blockIndex;
            LoopType = loopType;
            LoopCount = loopCount;

            Sync = sync;
            TriggerOut = triggerOut;
            // Without a branch, the condition is null and the target 0.
            BranchCondition = null;
            BranchTarget = 0;
        }

        public PatternSequenceStep(
            int stepNumber,
            int blockIndex,
            SequenceStepLoopE loopType,
            int loopCount,
            bool sync,
            bool triggerOut,
            string branchCondition,
            int branchTarget)
        {
            OriginalStepNumber = stepNumber;
            
            BlockIndex = blockIndex;
            LoopType = loopType;
            LoopCount = loopCount;

            Sync = sync;
            TriggerOut = triggerOut;
            BranchCondition = branchCondition;
            BranchTarget = branchTarget;
        }
    }

    public class LoopSequenceStep
        : SequenceStep
    {
        /// <summary>
        /// Replaced by the constructor argument; the empty array default only holds before
        /// construction.
        /// </summary>
        public  SequenceStep[] SubSequence = new SequenceStep[0];

        public LoopSequenceStep(
            SequenceStep[] subSequence,
            SequenceStepLoopE loopType,
            int loopCount)
        {
            SubSequence = subSequence;
            LoopType = loopType;
            LoopCount = loopCount;
        }
    }

    public class PatternSequence
    {
        public decimal[] DataRates = new decimal[0];

        public PatternBlock[] Blocks = new PatternBlock[0];

        private SequenceStep[] m_GeneratorSequence;
        private SequenceStep[] m_AnalyzerSequence;

        /// <summary>
        /// True only when SetSequence received a non-null analyzer sequence; it decides whether
        /// GetAnalyzerSequence returns that array or derives one.
        /// </summary>
        private bool m_CustomAnalyzerSequence = false;
        
        public PatternEncodingE GeneratorBlocksEncoding;
        public PatternEncodingE AnalyzerBlocksEncoding;

        /// <summary>
        /// Returns the generator sequence, which stays null until SetSequence is called.
        /// </summary>
        public SequenceStep[] Sequence
        {
            get
            {
                return m_GeneratorSequence;
            }
        }
        
        public bool CustomAnalyzerSequence
        {
            get
            {
                return m_CustomAnalyzerSequence;
            }
        }
        
        /// <summary>
        /// Both sequences are replaced together, so leaving out the analyzer argument drops any
        /// custom analyzer sequence set earlier.
        /// </summary>
        public void SetSequence(SequenceStep[] generatorSequence, SequenceStep[] analyzerSequence = null)
        {
            m_GeneratorSequence = generatorSequence;
            m_AnalyzerSequence = analyzerSequence;
            m_CustomAnalyzerSequence = analyzerSequence != null;
        }
        
        /// <summary>
        /// Derives the analyzer sequence when none was given. For example, with generator [Loop A
        /// Infinite { Loop B Infinite { ... } }] the innermost infinite loop is B; because B is not
        /// generator step 0, the result is [B]. Requires SetSequence to have been called with a
        /// non-empty generator sequence, since the final fallback indexes the last element.
        /// </summary>
        public SequenceStep[] GetAnalyzerSequence()
        {
            if (m_CustomAnalyzerSequence)
            {
                return m_AnalyzerSequence;
            }
            
            var generatorSequence = m_GeneratorSequence;
            var innerMostInfiniteLoop = FindInmostLoop(
                generatorSequence, SequenceStepLoopE.Infinite);
            
            if (innerMostInfiniteLoop != null)
            {
                // This is a reference comparison: it holds only when the innermost infinite loop
                // is itself the first top-level step, meaning nothing deeper matched inside it.
                if (innerMostInfiniteLoop == m_GeneratorSequence[0])
                {
                    var lastNoncountedLooped = FindLastNoncountedLooped(
                        m_GeneratorSequence,
                        SequenceStepLoopE.Manual, SequenceStepLoopE.Triggered);

                    if (lastNoncountedLooped != null)
                    {
                        return new SequenceStep[] { lastNoncountedLooped };
                    }
                }

                return new SequenceStep[] { innerMostInfiniteLoop };
            }

            // With no infinite loop anywhere, the last top-level generator step is what the
            // analyzer gets.
            return new SequenceStep[] { m_GeneratorSequence[m_GeneratorSequence.Length-1] };
        }

        /// <summary>
        /// Returns the matching step with the highest LoopType value. On equal values the later one
        /// in depth-first order wins, because the comparison is &gt;=; a loop's own type is checked
        /// before the steps in its sub-sequence.
        /// </summary>
        private SequenceStep FindLastNoncountedLooped(
            SequenceStep[] sequence,
            params SequenceStepLoopE[] loopTypes)
        {
            var types = new List<SequenceStepLoopE>(loopTypes);
                    
            SequenceStep loopStep = null;
            
            foreach (var step in sequence)
            {
                if (step is PatternSequenceStep)
                {
                    if (types.Contains(step.LoopType) &&
                        ((loopStep == null) || (step.LoopType >= loopStep.LoopType)))
                    {
                        loopStep = step;
                    }
                }
                else if (step is LoopSequenceStep)
                {
                    if (types.Contains(step.LoopType))
                    {
                        if ((loopStep == null) || (step.LoopType >= loopStep.LoopType))
                        {
                            loopStep = step;
                        }
                    }
                    
                    var subLoopedStep = FindLastNoncountedLooped(
                        ((LoopSequenceStep) step).SubSequence, loopTypes);
                    
                    if (subLoopedStep != null)
                    {            
                        if (types.Contains(subLoopedStep.LoopType))
                        {
                            if ((loopStep == null) ||
                                (subLoopedStep.LoopType >= loopStep.LoopType))
                            {
                                loopStep = subLoopedStep;
                            }
                        }
                    }
                }
            }

            return loopStep;
        }

        /// <summary>
        /// Depth-first: for each top-level loop, a matching loop in its subtree is preferred over
        /// the loop itself, and the search stops at the first top-level loop whose subtree gives
        /// any match. Pattern steps are skipped. Returns null if no loop type matches.
        /// </summary>
        public LoopSequenceStep FindInmostLoop(
            SequenceStep[] sequence, params SequenceStepLoopE[] loopTypes)
        {
            var types = new List<SequenceStepLoopE>(loopTypes);
                    
            foreach (var step in sequence)
            {
                if (step is LoopSequenceStep)
                {
                    var loopStep = (LoopSequenceStep) step;
                    LoopSequenceStep subLoopedStep = null;
                    
                    var subInmostLoop = FindInmostLoop(loopStep.SubSequence, loopTypes);

                    if (subInmostLoop != null)
                    {
                        subLoopedStep = subInmostLoop;
                    }
                    
                    if (subLoopedStep != null)
                    {
                        return subLoopedStep;
                    }
                    
                    if (types.Contains(loopStep.LoopType))
                    {
                        return loopStep;
                    }
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Collects matches from the generator sequence and then the analyzer sequence into one
        /// list. Steps found in both appear twice, because there is no de-duplication.
        /// </summary>
        public SequenceStep[] GetReferencingSteps(
            int blockIndex, bool includeLoops, bool inGeneratorSequence, bool inAnalyzerSequence)
        {
            var referencingSteps = new List<SequenceStep>();

            if (inGeneratorSequence)
            {
                GetReferencingSteps(blockIndex, includeLoops, Sequence, referencingSteps);
            }
            
            if (inAnalyzerSequence)
            {
                GetReferencingSteps(
                    blockIndex, includeLoops, GetAnalyzerSequence(), referencingSteps);
            }

            return referencingSteps.ToArray();
        }

        /// <summary>
        /// The return value reports only pattern steps matched directly in this sequence. As a
        /// result, with includeLoops true, only the loop whose own sub-sequence holds the matching
        /// step is added, not loops further out. Each added loop follows the steps found inside it.
        /// </summary>
        private bool GetReferencingSteps(
            int blockIndex,
            bool includeLoops,
            SequenceStep[] sequence,
            List<SequenceStep> referencingSteps)
        {
            bool referenced = false;
            
            foreach (var step in sequence)
            {
                if (step is PatternSequenceStep)
                {
                    if (((PatternSequenceStep) step).BlockIndex == blockIndex)
                    {
                        referencingSteps.Add(step);
                        referenced = true;
                    }
                }
                else if (step is LoopSequenceStep)
                {
                    var loopStep = (LoopSequenceStep) step;
                    
                    if (GetReferencingSteps(blockIndex, includeLoops, loopStep.SubSequence, referencingSteps))
                    {
                        if (includeLoops)
                        {
                            referencingSteps.Add(step);
                        }
                    }
                }
            }

            return referenced;
        }

        /// <summary>
        /// Block indices in first-use order, each listed once even when generator and analyzer both
        /// use it, since both walks share one list.
        /// </summary>
        public int[] GetBlockIndicesInOrder(bool inGeneratorSeqence, bool inAnalyzerSequence)
        {
            var indices = new List<int>();
            
            if (inGeneratorSeqence)
            {
                GetBlockIndicesInOrder(m_GeneratorSequence, indices);
            }
            
            if (inAnalyzerSequence)
            {
                GetBlockIndicesInOrder(GetAnalyzerSequence(), indices);
            }
            
            return indices.ToArray();
        }
        
        /// <summary>
        /// Returns every index from 0 to Blocks.Length - 1 that no step in the chosen sequences
        /// uses; indices in steps outside that range have no effect.
        /// </summary>
        public int[] GetUnreferencedBlockIndices(bool inGeneratorSeqence, bool inAnalyzerSequence)
        {
            var referencedIndices = new List<int>();
            
            if (inGeneratorSeqence)
            {
                GetBlockIndicesInOrder(m_GeneratorSequence, referencedIndices);
            }
            
            if (inAnalyzerSequence)
            {
                GetBlockIndicesInOrder(GetAnalyzerSequence(), referencedIndices);
            }
            
            var unreferencedIndices = new List<int>();
            
            for (int i = 0; i < Blocks.Length; i++)
            {
                if (!unreferencedIndices.Contains(i) && !referencedIndices.Contains(i))
                {
                    unreferencedIndices.Add(i);
                }
            }
            
            return unreferencedIndices.ToArray();
        }
        
        private void GetBlockIndicesInOrder(SequenceStep[] sequence, List<int> indices)
        {
            foreach (var step in sequence)
            {
                if (step is PatternSequenceStep)
                {
                    var blockIndex = ((PatternSequenceStep) step).BlockIndex;
                    
                    if (!indices.Contains(blockIndex))
                    {
                        indices.Add(blockIndex);
                    }
                }
                else if (step is LoopSequenceStep)
                {
                    var  loopStep = (LoopSequenceStep) step;
                    GetBlockIndicesInOrder(loopStep.SubSequence, indices);
                }
            }
        }
        
        /// <summary>
        /// Returns the first index holding the largest rate, because only a strictly greater value
        /// moves it; an empty DataRates array gives 0.
        /// </summary>
        public int GetHighestDataRateIndex()
        {
            int highestIndex = 0;
            
            for (int i = 0; i < DataRates.Length; i++)
            {
                if (DataRates[i] > DataRates[highestIndex])
                {
                    highestIndex = i;
                }
            }
            
            return highestIndex;
        }
        
        /// <summary>
        /// Resets the counters and walks the tree from the top level. For example, [Loop Infinite {
        /// P Counted 3 }] gives loopLevels 1, totalBlocks 1, totalLoops 1: a single top-level
        /// infinite loop counts as neither a loop nor a level, but the counted step inside does
        /// count as both.
        /// </summary>
        public void AnalyzeSequence(
            SequenceStep[] sequence,
            bool countMainLoopToLevels,
            out int loopLevels,
            out int totalBlocks,
            out int totalLoops)
        {
            loopLevels = 0;
            totalBlocks = 0;
            totalLoops = 0;
            
            AnalyzeSequence(
                sequence,
                countMainLoopToLevels,
                true,
                ref loopLevels,
                ref totalBlocks,
                ref totalLoops);
        }

        private void AnalyzeSequence(
            SequenceStep[] sequence,
            bool countMainLoopToLevels,
            bool isTopLevel,
            ref int loopLevels,
            ref int totalBlocks,
            ref int totalLoops)
        {
            // Deepest nesting found among this sequence's steps; only the maximum is added to
            // loopLevels, so sibling loops do not add up.
            int maxSubLevels = 0;

            foreach (var step in sequence)
            {
                if (step is PatternSequenceStep)
                {
                    ++totalBlocks;
                    
                    // A block step counts as a loop, and as one level, unless it is Counted with a
                    // count of 1 or less.
                    if (step.LoopType != SequenceStepLoopE.Counted || step.LoopCount > 1)
                    {
                        ++totalLoops;

                        if (maxSubLevels < 1)
                        {
                            maxSubLevels = 1;
                        }
                    }
                }
                else if (step is LoopSequenceStep)
                {
                    var loopStep = (LoopSequenceStep) step;

                    // A loop that is the only top-level step is not counted in totalLoops.
                    if (!isTopLevel || sequence.Length != 1)
                    {
                        ++totalLoops;
                    }
                    
                    int levels = 0;

                    // A loop adds its own level unless it is an infinite loop standing alone at
                    // the top level; it then passes levels into the recursion, which adds the
                    // depth of its contents.
                    if (!isTopLevel ||
                        loopStep.LoopType != SequenceStepLoopE.Infinite ||
                        sequence.Length > 1)
                    {
                        levels = 1;
                    }

                    AnalyzeSequence(
                        loopStep.SubSequence,
                        countMainLoopToLevels,
                        false,
                        ref levels,
                        ref totalBlocks,
                        ref totalLoops);
                    
                    if (maxSubLevels < levels)
                    {
                        maxSubLevels = levels;
                    }
                }
            }

            loopLevels += maxSubLevels;
        }

        /// <summary>
        /// Checks only the generator sequence, including nested loops; the analyzer sequence is not
        /// searched.
        /// </summary>
        public bool HasAnyTriggerOut()
        {
            return HasAnyTriggerOut(Sequence);
        }
        
        private bool HasAnyTriggerOut(SequenceStep[] sequence)
        {
            foreach (var step in sequence)
            {
                if (step is PatternSequenceStep)
                {
                    if (((PatternSequenceStep) step).TriggerOut)
                    {
                        return true;
                    }
                }
                else if (step is LoopSequenceStep)
                {
                    if (HasAnyTriggerOut(((LoopSequenceStep) step).SubSequence))
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }
    }
}
