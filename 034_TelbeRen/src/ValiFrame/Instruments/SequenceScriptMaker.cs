/*
 * Turns a PatternSequence back into plain-text script: a Datarates line, a Blocks section, then
 * either one Sequence section or separate Generatorsequence and Analyzersequence sections.
 * GenerateSequenceScript drives the run and resets the shared state. GenPatternBlockScript walks
 * nested description containers recursively, and EmitSequence walks nested loop steps recursively.
 * Block text goes through AddToLine and StartNewLine, which share the builder, the current line
 * length and the indent. While writing, the code tallies statistics and a memory estimate that
 * becomes null as soon as an item's size cannot be known.
 */
using System;
using System.Globalization;
using System.Text;

namespace TelbeRen.ValiFrame.Instruments {
    /// <summary>
    /// All working state lives in fields that each GenerateSequenceScript call sets up, so one
    /// instance produces one script at a time.
    /// </summary>
    public class SequenceScriptMaker {
        /// <summary>
        /// A soft limit: lines are only wrapped at ", " separators, so a single long token can
        /// exceed it.
        /// </summary>
        private const int MaxLineLength = 100;

        /// <summary>
        /// Kept so EmitSequence can turn a step's BlockIndex into the block name it writes.
        /// </summary>
        private PatternSequence m_Sequence;
        /// <summary>
        /// Every writer appends to this buffer, and its final text is the return value of
        /// GenerateSequenceScript.
        /// </summary>
        private StringBuilder m_Lines;
        /// <summary>
        /// Spaces written after each line break; GenPatternBlockScript adds 2 on entry and removes
        /// 2 on exit, so wrapped lines of a block start at column 2 and those inside a multiblock
        /// channel at column 4.
        /// </summary>
        private int m_NewlineIndenation;

        /// <summary>
        /// Only AddToLine and StartNewLine update this, so text appended straight to m_Lines
        /// (headings, data rates, sequence lines) is not counted toward wrapping.
        /// </summary>
        private int m_CurrentLineLength;

        /// <summary>
        /// The same object is updated on every run and handed out by the property below.
        /// </summary>
        private SequenceScriptStats m_SequenceScriptStatistics;
        public SequenceScriptStats SequenceScriptStatistics {
            get { return m_SequenceScriptStatistics; }
        }
        /// <summary>
        /// Null means the total cannot be known statically; nullable arithmetic keeps it null once
        /// any unsized item is seen.
        /// </summary>
        private int? m_MemoryConsumption = 0;

        /// <summary>
        /// Only raw data items check this; symbols, macros and other items are written the same
        /// either way.
        /// </summary>
        private bool m_BinaryPatternsOnly;
        /// <summary>
        /// use b instead of x for pattern data
        /// </summary>
        public bool BinaryPatternsOnly {
            get { return m_BinaryPatternsOnly; }
            set { m_BinaryPatternsOnly = value; }
        }

        /// <summary>
        /// When set, the two sequence headings are written even if the analyzer sequence is not
        /// custom.
        /// </summary>
        private bool m_EnforceSeparateSequences;
        public bool EnforceSeparateSequences {
            get { return m_EnforceSeparateSequences; }
            set { m_EnforceSeparateSequences = value; }
        }

        /// <summary>
        /// Only the statistics object is created here; the builder, line state and sequence are set
        /// per call.
        /// </summary>
        public SequenceScriptMaker() {
            m_SequenceScriptStatistics = new SequenceScriptStats();
        }

        /// <summary>
        /// Writes the sections in a fixed order: data rates, blocks, then sequences. It throws
        /// PlaintextScriptException when the sequence or its block list is null.
        /// </summary>
        public string GenerateSequenceScript(PatternSequence sequence) {
            m_Sequence = sequence;
            if (m_Sequence == null || m_Sequence.Blocks == null) throw new PlaintextScriptException("Script Generator", "Cannot generate plain-text script from empty sequence", null);

            
            // NumberOfBlocks and NumberOfSequenceSteps are not reset, so they accumulate across
            // calls on the same instance.
            m_SequenceScriptStatistics.NumberOfPatterns = 0;
            m_SequenceScriptStatistics.NumberOfPatternBits = 0;
            m_SequenceScriptStatistics.NumberOfSymbols = 0;
            m_SequenceScriptStatistics.NumberOfMacros = 0;
            m_SequenceScriptStatistics.NumberOfMacroArguments = 0;
            m_MemoryConsumption = 0;

            // A fresh buffer and zeroed line state keep earlier output and wrap positions out of
            // this script.
            m_Lines = new StringBuilder();
            m_CurrentLineLength = 0;
            m_NewlineIndenation = 0;

            // The one-based " @n" suffix written after each block indexes into this list.
            m_Lines.Append("Datarates: ");
            for (int d = 0; d < m_Sequence.DataRates.Length; d++) {
                if (d > 0) m_Lines.Append(", ");
                m_Lines.Append(FormatNumber(m_Sequence.DataRates[d]));
            }
            m_Lines.AppendLine(";");

            m_Lines.AppendLine("");
            m_Lines.AppendLine("Blocks:");
            foreach (PatternBlock block in m_Sequence.Blocks) {
                // Every block is counted here, including blocks with null Descriptions, which
                // write no text.
                m_SequenceScriptStatistics.NumberOfBlocks++;

                if (block.Descriptions != null) {
                    GenPatternBlockScript(block);
                    // Ends the block's ";" line; the indent is back to 0 here, so the next block
                    // starts at column 0.
                    StartNewLine();
                }
            }

            m_Lines.AppendLine("");
            // Separate headings are written when the analyzer sequence differs or when forced;
            // otherwise one shared sequence serves both.
            if (m_Sequence.CustomAnalyzerSequence || m_EnforceSeparateSequences) {
                m_Lines.AppendLine("Generatorsequence:");
                EmitSequence(m_Sequence.Sequence);
                m_Lines.AppendLine("");
                m_Lines.AppendLine("Analyzersequence:");
                EmitSequence(m_Sequence.GetAnalyzerSequence());
            }
            else {
                m_Lines.AppendLine("Sequence:");
                EmitSequence(m_Sequence.Sequence);
            }

            return m_Lines.ToString();
        }

        /// <summary>
        /// Writes depth-first, one line per pattern step and one LoopTo line per loop. For Loop(1,
        /// Loop(2, 3)) the output is "1.", "2.", "3.", then "LoopTo 2" and finally "LoopTo 1".
        /// These lines go straight to m_Lines with no wrapping or indentation.
        /// </summary>
        private void EmitSequence(SequenceStep[] sequence) {
            for (int s = 0; s < sequence.Length; s++) {
                SequenceStep step = sequence[s];
                if (step is PatternSequenceStep) {
                    PatternSequenceStep patternStep = (PatternSequenceStep)step;
                    m_SequenceScriptStatistics.NumberOfSequenceSteps++;
                    // The original step number is written rather than the array position, so
                    // LoopTo targets match the numbering of the source script.
                    m_Lines.Append(patternStep.OriginalStepNumber.ToString(SequenceParser.ParserCulture) + ". " + m_Sequence.Blocks[patternStep.BlockIndex].Name);

                    // Condition and target are written as stored, giving for example ", if (X) 3".
                    if (patternStep.BranchCondition != null) {
                        m_Lines.Append(", if (" + patternStep.BranchCondition + ") " + patternStep.BranchTarget);
                    }

                    // Only Manual, Triggered and Counted are accepted for a pattern step; Infinite
                    // or the unset value 0 reaches the throw below.
                    if (patternStep.LoopType == SequenceStepLoopE.Manual) {
                        m_Lines.Append(", manual");
                    }
                    else if (patternStep.LoopType == SequenceStepLoopE.Triggered) {
                        m_Lines.Append(", untilTrigger");
                    }
                    else if (patternStep.LoopType == SequenceStepLoopE.Counted) {
                        // A count of 1 is the default and is omitted from the output.
                        if (patternStep.LoopCount != 1) {
                            m_Lines.Append(", " + patternStep.LoopCount.ToString(SequenceParser.ParserCulture));
                        }
                    }
                    else {
                        throw new Exception("Internal error: invalid sequence step definition");
                    }

                    // Flags always follow the loop part, triggerOut before sync, as in "2. B, 5,
                    // triggerOut, sync;".
                    if (patternStep.TriggerOut) {
                        m_Lines.Append(", triggerOut");
                    }

                    if (patternStep.Sync) {
                        m_Lines.Append(", sync");
                    }
                    m_Lines.AppendLine(";");
                }
                else if (step is LoopSequenceStep) {
                    LoopSequenceStep loopStep = (LoopSequenceStep)step;
                    // The loop body is written first, then a LoopTo line pointing back to its
                    // first pattern step.
                    EmitSequence(loopStep.SubSequence);

                    // -1 means not found yet. The scan keeps the first pattern step it reaches, so
                    // a leading empty nested loop is passed over for the next step.
                    int sequenceStep = -1;
                    for (int i = 0; i < loopStep.SubSequence.Length; i++) {
                        SequenceStep subStep = loopStep.SubSequence[i];
                        // Descends through nested loops via their first step to find the pattern
                        // step where the body begins.
                        while (subStep is LoopSequenceStep) {
                            LoopSequenceStep subLoopStep = (LoopSequenceStep)subStep;
                            if (subLoopStep.SubSequence.Length < 1) break;
                            subStep = subLoopStep.SubSequence[0];
                        }
                        if (subStep is PatternSequenceStep && sequenceStep < 0) sequenceStep = ((PatternSequenceStep)subStep).OriginalStepNumber;
                    }
                    // A loop whose body contains no pattern step at any depth cannot be expressed
                    // as LoopTo.
                    if (sequenceStep < 0) throw new Exception("Internal error: invalid sequence");

                    m_Lines.Append("LoopTo " + sequenceStep.ToString(SequenceParser.ParserCulture));

                    // Unlike a pattern step, a counted loop writes its count even when it is 1.
                    // Any other loop type adds nothing after the target instead of throwing.
                    if (loopStep.LoopType == SequenceStepLoopE.Manual) {
                        m_Lines.Append(", manual");
                    }
                    else if (loopStep.LoopType == SequenceStepLoopE.Triggered) {
                        m_Lines.Append(", untilTrigger");
                    }
                    else if (loopStep.LoopType == SequenceStepLoopE.Counted) {
                        m_Lines.Append(", " + loopStep.LoopCount.ToString(SequenceParser.ParserCulture));
                    }

                    m_Lines.AppendLine(";");
                }
            }
        }

        private void GenPatternBlockScript(IPatternDescriptionContainer block) {
            if (block == null || block.Descriptions == null) throw new PlaintextScriptException("Script Generator", "Cannot generate plain-text script from empty block", null);
            // The raised indent applies only to wrapped or new lines started inside this
            // container.
            m_NewlineIndenation += 2;

            if (block is PatternBlock) {
                AddToLine((block as PatternBlock).Name + ": ");
            }

            if (block.Descriptions != null) {
                for (int i = 0; i < block.Descriptions.Count; i++) {
                    // The separator is passed as its own token because it is the only text at
                    // which AddToLine may wrap.
                    if (i > 0) {
                        AddToLine(", ");
                    }
                    if (block.Descriptions[i] is MacroDescription) {
                        // Macro call
                        m_SequenceScriptStatistics.NumberOfMacros++;
                        MacroDescription descr = (MacroDescription)block.Descriptions[i];
                        AddToLine(descr.MacroName + "(");
                        for (int a = 0; a < descr.Arguments.Count; a++) {
                            m_SequenceScriptStatistics.NumberOfMacroArguments++;
                            MacroArgumentDescription arg = descr.Arguments[a];
                            if (a != 0) AddToLine(", ");

                            // A null or empty name writes only the value, so arguments look like
                            // "M(rate=5, 3)".
                            if (arg.ArgumentName != null && arg.ArgumentName != "") AddToLine(arg.ArgumentName + "=");
                            AddToLine(arg.ArgumentValue);
                        }
                        AddToLine(")");
                        // M8000 macro can modify memory parameters
                        if (descr.MacroName != "SetM8000Param") m_MemoryConsumption = null;
                    }
                    else if (block.Descriptions[i] is RawdataDescription) {
                        // Rawdata
                        m_SequenceScriptStatistics.NumberOfPatterns++;
                        RawdataDescription descr = (RawdataDescription)block.Descriptions[i];
                        m_SequenceScriptStatistics.NumberOfPatternBits += descr.LengthInBits;
                        // Bits are counted before this check, so the statistics already include
                        // the rejected item when it throws.
                        if (descr.LengthInBits <= 0) throw new Exception("Internal exception: null data");
                        // Hex is only possible for whole bytes; e.g. 12 bits is written as binary,
                        // 16 bits as four hex digits.
                        if (descr.LengthInBits % 8 == 0 && m_BinaryPatternsOnly == false) {
                            AddToLine("0x" + descr.GetHexData());
                        }
                        else {
                            AddToLine("0b" + descr.GetBinData());
                        }

                        // Simultaneous repetition always writes its count, even when it is 1.
                        if (descr.Simultaneous) {
                            AddToLine("s" + descr.Repetitions);
                        }
                        else if (descr.Repetitions > 1) {
                            AddToLine("n" + descr.Repetitions);
                        }
                        // For example, 16 bits with 4 repetitions adds 64 bits.
                        m_MemoryConsumption += descr.LengthInBits * descr.Repetitions;
                    }
                    else if (block.Descriptions[i] is FileReferenceDescription) {
                        // File reference
                        FileReferenceDescription descr = (FileReferenceDescription)block.Descriptions[i];
                        // The file name is written inside double quotes; its size is unknown here,
                        // so the estimate becomes null.
                        AddToLine("\"" + descr.Filename + "\"");
                        m_MemoryConsumption = null;
                    }
                    else if (block.Descriptions[i] is BlockReferenceDescription) {
                        // Block reference
                        BlockReferenceDescription descr = (BlockReferenceDescription)block.Descriptions[i];
                        // Only the name is written and the referenced block's size is not looked
                        // up, so the estimate becomes null.
                        AddToLine(descr.ReferencedBlockName);
                        m_MemoryConsumption = null;
                    }
                    else if (block.Descriptions[i] is HardwarePrbsDescription) {
                        // hardware PRBS
                        HardwarePrbsDescription descr = (HardwarePrbsDescription)block.Descriptions[i];
                        // Hardware PRBS and ILT items leave the memory estimate unchanged.
                        AddToLine("HardwarePRBS(order=" + descr.Order + ", length=" + descr.Length + ")");
                    }
                    else if (block.Descriptions[i] is ILTDescription) {
                        // ILT
                        ILTDescription descr = (ILTDescription)block.Descriptions[i];
                        AddToLine("ILT(length=" + descr.Length + ", direction=" + descr.Direction + ", source=" + descr.Source + ")");
                    }
                    else if (block.Descriptions[i] is MultiblockContainerDescription) {
                        // Multiblock description
                        MultiblockContainerDescription descr = (MultiblockContainerDescription)block.Descriptions[i];
                        // Output shape is "[0, 1: items; default: items]"; ";" separates channels,
                        // and none follows the last one.
                        AddToLine("[");
                        for (int mc = 0; mc < descr.Channels.Count; mc++) {
                            // With several channels each gets its own line; a single channel stays
                            // inline.
                            if (descr.Channels.Count > 1) StartNewLine();

                            MultiblockChannelsDescription channel = descr.Channels[mc];
                            // Indices go through AddToLine one token at a time, so a long index
                            // list can wrap at its commas.
                            for (int ci = 0; ci < channel.ChannelIndices.Count; ci++) {
                                if (ci != 0) AddToLine(", ");

                                // Channel index -1 denotes the default channel.
                                if (channel.ChannelIndices[ci] == -1) AddToLine("default");
                                else AddToLine(channel.ChannelIndices[ci].ToString());
                            }
                            AddToLine(": ");
                            // A channel is not a PatternBlock, so it gets no name or rate suffix,
                            // only the items and a deeper indent.
                            GenPatternBlockScript(channel);
                            if (mc < descr.Channels.Count - 1) AddToLine(";");
                        }
                        AddToLine("]");
                    }
                    else if (block.Descriptions[i] is RepetitionDescription) {
                        // Repetition
                        RepetitionDescription descr = (RepetitionDescription)block.Descriptions[i];
                        // Three repetitions of A, B give "3{A, B}". Inner items are visited and
                        // counted once, and the estimate then becomes null.
                        AddToLine(descr.Repetitions + "{");
                        GenPatternBlockScript(descr);
                        AddToLine("}");
                        m_MemoryConsumption = null;
                    }
                    else if (block.Descriptions[i] is SymbolDescription) {
                        // Symbol
                        m_SequenceScriptStatistics.NumberOfSymbols++;
                        SymbolDescription descr = (SymbolDescription)block.Descriptions[i];
                        AddToLine(descr.SymbolName);

                        // Only 1 and -1 add a sign; any other disparity, such as 0, adds nothing.
                        if (descr.Disparity == 1) {
                            AddToLine("+");
                        }
                        else if (descr.Disparity == -1) {
                            AddToLine("-");
                        }

                        if (descr.Simultaneous) {
                            AddToLine("s" + descr.Repetitions);
                        }
                        else if (descr.Repetitions > 1) {
                            AddToLine("n" + descr.Repetitions);
                        }
                        // Each symbol is counted as 10 bits per repetition; e.g. 4 repetitions add
                        // 40.
                        m_MemoryConsumption += descr.Repetitions * 10;
                    }
                    else {
                        throw new Exception("Internal Error - Unknown Description Type Found");
                    }
                }
            }
            if (block is PatternBlock) {
                // Data rate indices are zero-based internally but written one-based; index 0
                // becomes "@1".
                AddToLine(" @" + ((block as PatternBlock).DataRate + 1).ToString());
                // The ";" ends the block entry; GenerateSequenceScript then starts the next line.
                AddToLine(";");
            }
            // Restores the caller's indent so that sibling containers wrap at the same column.
            m_NewlineIndenation -= 2;
        }

        /// <summary>
        /// An unconditional break without a comma, used between blocks and before each channel of a
        /// multi-channel multiblock; the line length restarts at the indent.
        /// </summary>
        private void StartNewLine() {
            m_Lines.Append(Environment.NewLine);
            m_Lines.Append(' ', m_NewlineIndenation);
            m_CurrentLineLength = m_NewlineIndenation;
        }

        /// <summary>
        /// Appends one token and tracks the line length. At length 98, ", " gives 100, which is
        /// within the limit, so it is appended; at 99 it gives 101 and the line wraps.
        /// </summary>
        private void AddToLine(string textToAdd) {
            int nextLength = textToAdd.Length;

            // Only a separator triggers a wrap: the comma ends the line and the following space is
            // replaced by the indent.
            if (m_CurrentLineLength + nextLength > MaxLineLength && textToAdd == ", ") {
                m_Lines.Append(",");
                m_Lines.Append(Environment.NewLine);
                m_Lines.Append(' ', m_NewlineIndenation);
                // The skipped space is still counted, so the length runs one character ahead after
                // a wrap.
                m_CurrentLineLength = m_NewlineIndenation + nextLength;
                return;
            }

            m_Lines.Append(textToAdd);
            m_CurrentLineLength += nextLength;
        }

        /// <summary>
        /// With a unit, the value is scaled by a G, M, k, m, µ or n prefix and always uses plain
        /// digits. For example, 2.5e9 with "Hz" gives "2.5GHz". Zero and negative values fall into
        /// the n branch, so 0 with "s" gives "0ns". Without a unit, 0.01 itself and 0 use exponent
        /// form.
        /// </summary>
        public static string FormatNumber(double value, string unit = null) {
            string unitPrefix = "";
            bool useFixedFormat = true;
            if (unit != null) {
                useFixedFormat = false;

                if (value >= 1e9) { value /= 1e9; unitPrefix = "G" + unit; }
                else if (value >= 1e6) { value /= 1e6; unitPrefix = "M" + unit; }
                else if (value >= 1e3) { value /= 1e3; unitPrefix = "k" + unit; }
                else if (value < 1e-6) { value /= 1e-9; unitPrefix = "n" + unit; }
                else if (value < 1e-3) { value /= 1e-6; unitPrefix = "µ" + unit; }
                else if (value < 1) { value /= 1e-3; unitPrefix = "m" + unit; }
                else { useFixedFormat = true; unitPrefix = unit; }
            }
            // Without a unit, values outside 0.01 to 1000 use exponent notation; e.g. 2.5e9
            // becomes "2.5e9".
            if (value > 0.01 && value < 1e3 || !useFixedFormat) {
                return value.ToString("0.########", CultureInfo.InvariantCulture) + unitPrefix;
            }
            else {
                return value.ToString("0.########e0", CultureInfo.InvariantCulture) + unitPrefix;
            }
        }

        /// <summary>
        /// Uses the same prefix steps as the double overload, with up to 15 decimals. For example,
        /// 0.0025 with "s" becomes 2.5 milli, giving "2.5ms".
        /// </summary>
        public static string FormatNumber(decimal value, string unit = null) {
            string unitPrefix = "";
            if (unit != null) {
                if (value >= 1000000000) { value /= 1000000000; unitPrefix = "G" + unit; }
                else if (value >= 1000000) { value /= 1000000; unitPrefix = "M" + unit; }
                else if (value >= 1000) { value /= 1000; unitPrefix = "k" + unit; }
                else if (value < 0.000001m) { value /= 0.000000001m; unitPrefix = "n" + unit; }
                else if (value < 0.001m) { value /= 0.000001m; unitPrefix = "µ" + unit; }
                else if (value < 1) { value /= 0.001m; unitPrefix = "m" + unit; }
                else { unitPrefix = unit; }
            }
            // The decimal overload never uses exponent notation; e.g. 1500 with unit "Hz" gives
            // "1.5kHz".
            return value.ToString("0.###############", CultureInfo.InvariantCulture) + unitPrefix;
        }

        /// <summary>
        /// Public counters with no logic, read through SequenceScriptStatistics after a run.
        /// </summary>
        public class SequenceScriptStats {
            public int NumberOfBlocks;
            /// <summary>
            /// Incremented once per pattern step written, including steps inside loops; LoopTo
            /// lines are not counted.
            /// </summary>
            public int NumberOfSequenceSteps;
            /// <summary>
            /// Counts raw data items only, once each, even inside a repetition.
            /// </summary>
            public int NumberOfPatterns;
            /// <summary>
            /// The sum of LengthInBits over raw data items, ignoring their repetition counts.
            /// </summary>
            public int NumberOfPatternBits;
            /// <summary>
            /// Counted once per symbol item, not once per repetition.
            /// </summary>
            public int NumberOfSymbols;
            public int NumberOfMacros;
            /// <summary>
            /// Counts every argument of every macro call, whether named or not.
            /// </summary>
            public int NumberOfMacroArguments;
        }
    }
}
