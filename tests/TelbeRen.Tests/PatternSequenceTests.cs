/*
 * Runs pattern sequence scripts through the same path a driver uses: SequenceParser turns the text
 * into blocks, data rates and sequence steps, then SequencePreprocessor and SequencePostprocessor
 * apply ScriptConstraints and leave one multiblock per block holding each channel's raw data. The
 * helpers render descriptions and steps back into script-like strings, so most assertions compare
 * one string. Error cases go through ExceptionTranslator and compare the plaintext message. The
 * parser syntax is static state: the constructor sets it before each test, and one test replaces
 * it partway through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 034: pattern sequence scripts are parsed, pre-processed and post-processed into the
	/// per-channel raw data that the BERT drivers (008, 011) read from PatternSequence.
	/// </summary>
	public class PatternSequenceTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so this reset runs before each one. It
		/// undoes the branching and legacy-hex syntax that
		/// Sequence_BranchingAllowsStepsAfterTheInfiniteLoopAndResolvesTargets switches on.
		/// </summary>
		public PatternSequenceTests()
		{
			// The parser's configuration is static; every test starts from the same one.
			SequenceParser.InitializeSyntax(new SequenceParserConfig {
				Known8b10bAliases = new[] { "COM" }, DefaultDatarates = new[] { 1e9m }, AllowBranching = false });
		}

		#region Helpers

		// Parse, pre-process and post-process, as a driver prepares a script for the instrument.
		static PatternSequence Process(string script, ScriptConstraints constraints = null, Action<PatternSequence> beforeProcessing = null)
		{
			// Both processors get the same constraints object, so they check against the same
			// instrument limits.
			constraints = constraints ?? new ScriptConstraints();
			PatternSequence seq = SequenceParser.ParseSequenceFromString(script);
			// This hook runs after parsing and before any processing, so a test can insert
			// descriptions the script syntax has no notation for. Job2 uses it to insert a mask
			// macro.
			beforeProcessing?.Invoke(seq);
			// Preprocessing must run before postprocessing; only the postprocessed block has the
			// single multiblock that Channel and Bits unwrap.
			new SequencePreprocessor { Constraints = constraints }.ProcessSequence(seq);
			new SequencePostprocessor { Constraints = constraints, CheckRestrictions = true }.ProcessSequence(seq);
			return seq;
		}

		static string ErrorOf(string script, ScriptConstraints constraints = null)
		{
			// Record.Exception captures what processing throws. Assert.IsType then requires the
			// translated exception to be exactly PlaintextScriptException, whose Plaintext is the
			// message the tests compare.
			Exception e = ExceptionTranslator.TranslateException(Record.Exception(() => Process(script, constraints)), "Script Parser");
			return Assert.IsType<PlaintextScriptException>(e).Plaintext;
		}

		// A processed block holds one multiblock; 011 reads a channel's raw data and macros from it.
		static List<PatternBlockDescription> Channel(PatternSequence seq, int block, int channel = 0)
		{
			// Single() and the cast both throw unless the block holds exactly one
			// MultiblockContainerDescription. The channel is picked by its position in Channels,
			// not by its channel number.
			return ((MultiblockContainerDescription)seq.Blocks[block].Descriptions.Single()).Channels[channel].Descriptions;
		}

		static string Bits(PatternSequence seq, int block, int channel = 0)
		{
			// Only raw data contributes bits; macros and other descriptions add nothing. For
			// example, raw 0x0F followed by 0b1 gives "000011111".
			return string.Concat(Channel(seq, block, channel).OfType<RawdataDescription>().Select(r => r.GetBinData()));
		}

		// x^7 + x^6 + 1 over one whole period
		static bool IsPrbs7(string s)
		{
			// A full PRBS7 period is 127 bits with 64 ones. Each bit from index 7 through 126 must
			// equal s[n-6] XOR s[n-7]: it is '0' when those two bits are equal and '1' otherwise.
			return s.Length == 127 && s.Count(c => c == '1') == 64 && Enumerable.Range(7, 120).All(n => s[n] == (s[n - 6] == s[n - 7] ? '0' : '1'));
		}

		static string Count(bool simultaneous, int repetitions)
		{
			// Simultaneous repetitions print as "s3". Plain repetitions print as "n2" only when
			// there is more than one, and a single occurrence adds nothing.
			return simultaneous ? "s" + repetitions : repetitions > 1 ? "n" + repetitions : "";
		}

		// Descriptions written back in script notation
		static string D(PatternBlockDescription d)
		{
			switch (d) {
				// Whole nibbles print as hex, anything else as binary. So 0b0101n2 comes back as
				// "0x5n2", as Job1 expects.
				case RawdataDescription r: return (r.LengthInBits % 4 == 0 ? "0x" + r.GetHexData() : "0b" + r.GetBinData()) + Count(r.Simultaneous, r.Repetitions);
				case SymbolDescription s: return s.SymbolName + (s.Disparity > 0 ? "+" : s.Disparity < 0 ? "-" : "") + Count(s.Simultaneous, s.Repetitions);
				// A positional argument has no name, so it prints as its bare value, for example
				// "Idle(8)".
				case MacroDescription m: return m.MacroName + "(" + string.Join(", ", m.Arguments.Select(a => (string.IsNullOrEmpty(a.ArgumentName) ? "" : a.ArgumentName + "=") + a.ArgumentValue)) + ")";
				case BlockReferenceDescription b: return b.ReferencedBlockName;
				case FileReferenceDescription f: return "\"" + f.Filename + "\"";
				case RepetitionDescription rp: return rp.Repetitions + "{" + string.Join(", ", rp.Descriptions.Select(D)) + "}";
				// Channel indices are joined with commas. The default channel appears as -1, as
				// Job1's "[0,1: 0x0F; -1: 0xF0]" shows.
				case MultiblockContainerDescription mb: return "[" + string.Join("; ", mb.Channels.Select(c => string.Join(",", c.ChannelIndices) + ": " + string.Join(", ", c.Descriptions.Select(D)))) + "]";
				default: return d.GetType().Name;
			}
		}

		static string Loop(SequenceStep s)
		{
			// Counted loops print as " x5". Other loop types print their enum name, for example "
			// Infinite" or " Manual".
			return s.LoopType == SequenceStepLoopE.Counted ? " x" + s.LoopCount : " " + s.LoopType;
		}

		static string S(SequenceStep s)
		{
			// A step that is not a pattern step is treated as a loop step. Its subsequence is
			// rendered recursively inside parentheses, followed by the loop's own suffix.
			PatternSequenceStep p = s as PatternSequenceStep;
			if (p == null)
				return "(" + string.Join(" ", ((LoopSequenceStep)s).SubSequence.Select(S)) + ")" + Loop(s);
			// A step prints as OriginalStepNumber.BlockIndex. For example, "3.2 x5 trig" is script
			// step 3 playing block index 2 five times with trigger out.
			return p.OriginalStepNumber + "." + p.BlockIndex + Loop(p) + (p.TriggerOut ? " trig" : "") + (p.Sync ? " sync" : "")
				+ (p.BranchCondition != null ? " if " + p.BranchCondition + " " + p.BranchTarget : "");
		}

		static string Blocks(PatternSequence seq)
		{
			// DataRate is a zero-based index into DataRates, while "@2" in a script names the
			// second rate. So Body, written with "@2", prints as "Body@1".
			return string.Join("; ", seq.Blocks.Select(b => b.Name + "@" + b.DataRate + ": " + string.Join(", ", b.Descriptions.Select(D))));
		}

		static string Steps(SequenceStep[] steps)
		{
			return string.Join(" ", steps.Select(S));
		}

		#endregion

		#region Jobs

		[Fact]
		public void Job1_ScriptBecomesBlocksLoopsAndRates()
		{
			// "1234" and "FF" have byte granularity, so they parse as hex data. "0b0101n2" is four
			// bits repeated twice.
			PatternSequence seq = SequenceParser.ParseSequenceFromString(
				"Datarates: 2 Gbps, 1 Gbps;\nBlocks:\n  Idle: 0x00n4;\n  Header: 0xAB, 0b0101n2, 1234, FFn2;\n" +
				"  Body: Header, 2{0xFF, 0b1}, [0-1: 0x0F; default: 0xF0] @2;\n" +
				"Sequence:\n  1. Idle, 10;\n  2. Header;\n  3. Body, 5, triggerOut;\n  LoopTo 2, 3;\n  4. Idle, manual, sync;\n  LoopTo 1;\n");

			Assert.Equal(new[] { 2e9m, 1e9m }, seq.DataRates);
			Assert.Equal("Idle@0: 0x00n4; Header@0: 0xAB, 0x5n2, 0x1234, 0xFFn2; Body@1: Header, 2{0xFF, 0b1}, [0,1: 0x0F; -1: 0xF0]", Blocks(seq));
			Assert.Equal("(1.0 x10 (2.1 x1 3.2 x5 trig) x3 4.0 Manual sync) Infinite", Steps(seq.Sequence));
			// Without an analyzer sequence the analyzer takes the last manual step
			Assert.Equal("4.0 Manual sync", Steps(seq.GetAnalyzerSequence()));

			// No constraints are set here, so processing uses the processors' own defaults.
			new SequencePreprocessor().ProcessSequence(seq);
			new SequencePostprocessor().ProcessSequence(seq);
			// Header expands to 0xAB, 0x5 twice, 0x1234, then 0xFF twice.
			string header = "10101011" + "01010101" + "0001001000110100" + "1111111111111111";
			// Idle is 0x00 repeated four times, which gives 32 zero bits.
			Assert.Equal(new string('0', 32), Bits(seq, 0));
			Assert.Equal(header, Bits(seq, 1));
			// Body runs at 1 Gb/s and is spread to the highest rate, 2 Gb/s
			Assert.Equal(string.Concat((header + "111111111" + "111111111" + "00001111").Select(c => new string(c, 2))), Bits(seq, 2));
			// The body doubles every bit because 2 Gb/s divided by 1 Gb/s is 2. After spreading,
			// the block is moved to rate index 0.
			Assert.Equal(0, seq.Blocks[2].DataRate);
		}

		/// <summary>
		/// Deriving from MacroProcessor lets the test reach GetM8000Macro and build a mask macro
		/// directly.
		/// </summary>
		class M8000Flags : MacroProcessor
		{
			public MacroDescription Mask() { return GetM8000Macro(mask: true); }
		}

		[Fact]
		public void Job2_MacrosExpandUnderM8000Constraints()
		{
			ScriptConstraints m8000 = new ScriptConstraints();
			// The arguments set one channel, M8000 idle and 80-bit granularity, the granularity
			// named in the M8000 error messages.
			m8000.LoadM8000Constraints(1, ElectricalIdleMethodE.M8000Idle, 80);
			PatternSequence seq = Process(
				"Datarates: 8 Gbps;\nBlocks:\n  Prbs: HardwarePRBS(Order=7, Length=127);\n  Gap: PauseIdle(t=1us);\n" +
				"  Data: Idle(8), PRBS(Order=7), 2{0x0F}, PadIdle();\nSequence:\n  1. Prbs, 3;\n  2. Gap, 2;\n  3. Data;\n",
				m8000, s => s.Blocks[2].Descriptions.Insert(0, new M8000Flags().Mask()));

			// HardwarePRBS stays the only description of block 0; it is not turned into a
			// multiblock.
			HardwarePrbsDescription prbs = Assert.IsType<HardwarePrbsDescription>(seq.Blocks[0].Descriptions.Single());
			Assert.Equal(new[] { 7, 127 }, new[] { prbs.Order, prbs.Length });
			// 1 us twice at 8 Gb/s: one squelched 80 bit vector, looped 200 times
			Assert.Equal("SetM8000Param(Squelch=true), 0x00000000000000000000", string.Join(", ", Channel(seq, 1).Select(D)));
			// 1 us at 8 Gb/s is 8000 bits, and two repetitions make 16000 bits. At 80 bits per
			// vector that is a loop count of 200 for step 2.
			Assert.Equal("(1.0 x3 2.1 x200 3.2 x1) Infinite", Steps(seq.Sequence));

			// Squelch is on for the 8 idle bits, off for 127 PRBS bits plus 16 data bits (143),
			// then on again for 9 pad bits. The total is 8 + 143 + 9 = 160 bits, or two 80-bit
			// vectors.
			Assert.Equal("SetM8000Param(Mask=true) SetM8000Param(Squelch=true) 8 SetM8000Param(Squelch=false) 143 SetM8000Param(Squelch=true) 9",
				string.Join(" ", Channel(seq, 2).Select(d => d is RawdataDescription r ? r.LengthInBits.ToString() : D(d))));
			string bits = Bits(seq, 2);
			// The PRBS starts right after the 8 idle bits.
			Assert.True(IsPrbs7(bits.Substring(8, 127)));
			Assert.Equal(new string('0', 8) + bits.Substring(8, 127) + "0000111100001111" + new string('0', 9), bits);
		}

		[Fact]
		public void Job3_8b10bKeepsRunningDisparityAndPwmStretchesBits()
		{
			// PWM at 250 Mb/s inside a 2.5 Gb/s block gives 10 output bits per input bit.
			PatternSequence seq = Process(
				"Datarates: 2.5 Gbps;\nBlocks:\n  Enc: ConvertTo8b10b(), K28.5, K28.5, D21.5, 0xBC, DispReset(-1), K28.5;\n" +
				"  Pwm: PWM(Datarate=250 Mbps, ZeroRatio=0.75), 0b0110;\nSequence:\n  1. Enc;\n  2. Pwm;\n");

			// K28.5 alternates its forms, neutral D21.5 and D28.5 (0xBC) keep the disparity, DispReset forces RD-
			Assert.Equal("1100000101" + "0011111010" + "1010101010" + "0011101010" + "0011111010", Bits(seq, 0));
			// 10 output bits per PWM bit: a zero is 8 low and 2 high, a one 2 low and 8 high
			Assert.Equal("0000000011" + "0011111111" + "0011111111" + "0000000011", Bits(seq, 1));
		}

		[Fact]
		public void FlipDisparity_CodesTheNextSymbolWithTheOtherDisparityAndFlipsNoBit()
		{
			// In block A the second K28.5 gets the same form as the first, which is forced to its
			// RD- form. In block B, FlipDisparity comes after raw data, so 0xFF is left unchanged.
			PatternSequence seq = Process("Blocks:\n  A: K28.5-, FlipDisparity(), K28.5;\n  B: 0xFF, FlipDisparity();\nSequence:\n  1. A;\n  2. B;\n");
			Assert.Equal("0011111010" + "0011111010", Bits(seq, 0));
			Assert.Equal("11111111", Bits(seq, 1));
		}

		[Fact]
		public void PwmWithAVariationSpeedKeepsTheLastBit()
		{
			// The first two values give the input and output rates; 2.5e9 / 250e6 gives 10 output
			// bits per input bit.
			PwmEncoder pwm = new PwmEncoder();
			pwm.SetParams(250e6, 2.5e9, 0.75, 0, 500e6, false, 20, 1, 1, 1);
			Assert.Equal("0000000011" + "0011111111" + "0011111111" + "0000000011", pwm.EncodePattern("0110"));
			// Four input bits at 10 output bits each gives 40.
			Assert.Equal(40, pwm.CalculateEncodedLength(4));
		}

		[Theory]
		[InlineData("Blocks:\n  A: 0xFF, 0x12 # 0x34;\nSequence:\n  1. A;\n", "Unexpected input \"#\" in line 2, column 17")]
		[InlineData("Blocks:\n  A: 0xFF,\nSequence:\n  1. A;\n", "Unrecognized input at/near \"Sequence:\" in line 3, column 1")]
		[InlineData("Blocks:\n  A: 0xFF,\n     0xG1;\nSequence:\n  1. A;\n", "Syntax is incomplete in line 3, column 8")]
		[InlineData("Blocks:\n  A: 0xFF, \"open;\nSequence:\n  1. A;\n", "Unexpected input in line 2, column 18")]
		[InlineData("Blocks:\n  A: 0xFF;\nSequence:\n  1. A;\n  2. Missing, 3;\n", "Undefined block \"Missing\" referenced in sequence step 2 (line 5, col 6)")]
		[InlineData("Datarates: 1 Gbps;\nBlocks:\n  A: 0xFF @2;\nSequence:\n  1. A;\n", "Invalid data rate \"2\" (line 3, col 12)")]
		[InlineData("Blocks:\n  A: ABC;\nSequence:\n  1. A;\n", "Hexadecimal data must either be preceded by '0x' or be given in byte-granularity (line 2, col 6)")]
		[InlineData("Blocks:\n  A: [0: 0x0F; 1, 0: 0xF0];\nSequence:\n  1. A;\n", "Cannot multiply define multiblock channel \"0\" (line 2, col 19)")]
		[InlineData("Blocks:\n  A: 0xFF;\nSequence:\n  1. A;\n  LoopTo 5;\n", "Invalid loop definition in sequence; step number 5 not found in current loop level (line 5, col 10)")]
		[InlineData("Blocks:\n  A: Idle(16), Nope(3);\nSequence:\n  1. A;\n", "Macro Nope() is not defined (line 2, col 16)")]
		[InlineData("Blocks:\n  A: Idle(n=abc);\nSequence:\n  1. A;\n", "Macro Idle() invoked with invalid arguments (line 2, col 6)")]
		[InlineData("Blocks:\n  A: ConvertTo8b10b(), 0b101;\nSequence:\n  1. A;\n", "Cannot encode raw data to 8b/10b because raw data is not in 8-bit granularity (line 2, col 24)")]
		public void Job4_ErrorNamesLineAndColumn(string script, string message)
		{
			// Messages are compared exactly, including the 1-based line and column.
			Assert.Equal(message, ErrorOf(script));
		}

		[Fact]
		public void Job5_ScriptMakerOutputParsesBackToTheSameSequence()
		{
			PatternSequence seq = SequenceParser.ParseSequenceFromString(
				"Datarates: 3.125 Gbps, 1.5 Gbps;\nBlocks:\n  Idle: 0x00n4;\n" +
				"  Data: 0xABCD, 0b101s3, K28.5+, D21.5n2, COM-, PRBS(Order=7, Length=100), \"pat.txt\", DispReset(-1),\n" +
				"        Fill(10ns, Pattern='0xF0 0x0F'), 0x0123456789ABCDEF, 0xFEDCBA9876543210;\n" +
				"  Multi: [0, 2: 0x0F, 2{0x33}; default: 0xF0] @2;\n" +
				"Generatorsequence:\n  1. Idle, 10;\n  2. Data, if (ready) 4, triggerOut;\n  3. Multi, untilTrigger, sync;\n  LoopTo 2, 3;\n" +
				"  4. Data, manual;\n  LoopTo 1;\nAnalyzersequence:\n  1. Data;\n");

			// The round trip is checked through the rendered strings rather than by comparing
			// objects.
			PatternSequence back = SequenceParser.ParseSequenceFromString(new SequenceScriptMaker().GenerateSequenceScript(seq));

			Assert.Equal(seq.DataRates, back.DataRates);
			Assert.Equal(Blocks(seq), Blocks(back));
			Assert.Equal(Steps(seq.Sequence), Steps(back.Sequence));
			// This flag is set because the script has its own Analyzersequence section.
			Assert.True(back.CustomAnalyzerSequence);
			Assert.Equal(Steps(seq.GetAnalyzerSequence()), Steps(back.GetAnalyzerSequence()));
		}

		#endregion

		#region Rules the jobs rest on

		[Fact]
		public void Parser_TellsBlockReferencesSymbolsMacrosAndHexApart()
		{
			// A name is a block reference once that block is defined, hex data or a symbol otherwise;
			// a number before '{' repeats, a count of 0 or less drops the repetition.
			PatternSequence seq = SequenceParser.ParseSequenceFromString(
				"Blocks:\n  AB: 0x00, ABCD, DEAD(), 1234, -1{0x11}, 0{0x22}, 3{AB, 2{K28.5}};\n" +
				"  C: AB, COM, K28.5- 0x01 AB, FEED, 12n2, \"p.txt\", [0: CD];\nSequence:\n  1. C;\n");

			// "DEAD()" is a macro and the negative and zero repetitions are gone. "K28.5- 0x01 AB"
			// separated by spaces becomes three descriptions, and "12n2" is hex.
			Assert.Equal("AB@0: 0x00, 0xABCD, DEAD(), 0x1234, 3{0xAB, 2{K28.5}}; " +
				"C@0: AB, COM, K28.5-, 0x01, 0xAB, 0xFEED, 0x12n2, \"p.txt\", [0: 0xCD]", Blocks(seq));
		}

		[Fact]
		public void Sequence_BranchingAllowsStepsAfterTheInfiniteLoopAndResolvesTargets()
		{
			const string script = "Blocks:\n  A: Idle($10), 0xFF;\n  B: A, 0x00;\nSequence:\n" +
				"  1. A, if (ready);\n  2. B, if (err) 1, 2;\n  3. A;\n  LoopTo 1;\n  4. B;\n";
			// "$10" becomes 16 so that only the step placed after the infinite LoopTo is rejected
			// under the default syntax.
			Assert.Equal("Cannot place sequence step after infinite loop (line 9, col 3)", ErrorOf(script.Replace("$10", "16")));

			// This replaces the static syntax for the rest of this test only; the constructor sets
			// it again before the next test.
			SequenceParser.InitializeSyntax(new SequenceParserConfig { DefaultDatarates = new[] { 1e9m }, AllowBranching = true, SupportLegacyHexInt = true });
			PatternSequence seq = SequenceParser.ParseSequenceFromString(script);

			// With legacy hex integers on, "$10" is read as hex and prints as 0x10.
			Assert.Equal("A@0: Idle(0x10), 0xFF; B@0: A, 0x00", Blocks(seq));
			// Step 1 branches to the step after it when no target is given
			Assert.Equal("(1.0 x1 if ready 2 2.1 x2 if err 1 3.0 x1) Infinite 4.1 x1", Steps(seq.Sequence));
		}

		[Theory]
		[InlineData("jbert", "Blocks:\n  A: 0xA5, Pad0();\nSequence:\n  1. A;\n  LoopTo 1, 3;\n  2. A;\n  LoopTo 1, 2;\n", "Max loop level of 1 exceeded")]
		[InlineData("jbert", "Blocks:\n  A: [0: 0x0F; 1: 0xF0F0];\nSequence:\n  1. A;\n",
			"Channel 1 of the block \"A\" has a different length than the first channel; a Pad0() macro could fix this, current length is 16 bit (after encoding)")]
		[InlineData("jbert", "Blocks:\n  A: FlipNextBit(Channel=2), 0xFF, Pad0();\nSequence:\n  1. A;\n", "Invalid channel number (line 2, col 6)")]
		[InlineData("m8000", "Blocks:\n  A: 0xFF;\nSequence:\n  1. A, 2;\n",
			"Channel 0 of the block \"A\" has no 80 bit granularity; a Pad0() macro could fix this, current length is 8 bit (after encoding)")]
		[InlineData("m8000", "Blocks:\n  G: PauseIdle(t=1us);\nSequence:\n  1. G, manual;\n",
			"PauseIdle() macro can only be placed in a block that is only referenced in one sequence step with an integer loop count")]
		[InlineData("m8000", "Blocks:\n  P: HardwarePRBS(Order=7, Length=127), 0xFF;\nSequence:\n  1. P;\n",
			"The HardwarePRBS() macro must be placed as the only macro in the block, since it cannot be mixed with memory-based patterns (line 2, col 6)")]
		public void Constraints_RejectWhatTheInstrumentCannotPlay(string instrument, string script, string message)
		{
			// JBert constraints use two channels with static-zero idle. Their granularity is the
			// 512 bits the padding tests rely on.
			ScriptConstraints constraints = new ScriptConstraints();
			if (instrument == "jbert")
				constraints.LoadJBertConstraints(2, ElectricalIdleMethodE.StaticZero);
			else
				constraints.LoadM8000Constraints(1, ElectricalIdleMethodE.M8000Idle, 80);
			Assert.Equal(message, ErrorOf(script, constraints));
		}

		[Fact]
		public void JBert_DistributesBytesOverChannelsFlipsABitAndPadsTo512()
		{
			ScriptConstraints jbert = new ScriptConstraints();
			jbert.LoadJBertConstraints(2, ElectricalIdleMethodE.StaticZero);
			PatternSequence seq = Process("Datarates: 5 Gbps;\nBlocks:\n  D: SetDistri(Granularity=8), 0x0102, FlipNextBit(Channel=1), 0xFFFF, PRBS(Order=7), Pad0();\n" +
				"Sequence:\n  1. D;\n", jbert);

			// With 8-bit distribution, channel 0 gets the bytes 0x01 and 0xFF and channel 1 gets
			// 0x02 and 0xFF; the PRBS follows on both.
			string prbs = Bits(seq, 0).Substring(16, 127);
			Assert.True(IsPrbs7(prbs));
			// Padding fills to 512 bits: 512 - 16 - 127 = 369 zeros.
			string pad = new string('0', 512 - 16 - 127);
			Assert.Equal("00000001" + "11111111" + prbs + pad, Bits(seq, 0));
			// FlipNextBit inverts the first bit that follows on channel 1
			Assert.Equal("00000010" + "01111111" + prbs + pad, Bits(seq, 0 , 1));
		}

		[Fact]
		public void SymbolSync_PadsEachChannelWithItsOwnNumberOfSymbols()
		{
			// Channel 0 needs three K28.5 to reach channel 2, channel 1 needs two
			PatternSequence seq = Process("Blocks:\n  A: [0: D21.5; 1: D21.5n2; 2: D21.5n4], Sync(K28.5);\nSequence:\n  1. A;\n",
				new ScriptConstraints { NumberOfChannels = 3 });
			// Every channel ends at 4 symbols of 10 bits: 1 + 3, 2 + 2 and 4 + 0.
			Assert.Equal(new[] { 40, 40, 40 }, Enumerable.Range(0, 3).Select(c => Bits(seq, 0, c).Length));
		}

		[Fact]
		public void PadWithBlockData_RepeatsASymbolOfSeveralRepetitionsWholeAndKeepsItInTheBlock()
		{
			ScriptConstraints jbert = new ScriptConstraints();
			jbert.LoadJBertConstraints(1, ElectricalIdleMethodE.StaticZero);
			PatternSequence seq = Process("Blocks:\n  A: K28.5s3, D21.5, Pad(UseBlockData=true);\nSequence:\n  1. A;\n", jbert);

			// K28.5 alternates its forms, D21.5 keeps the disparity: the block and its padding
			// repeat three K28.5 and one D21.5 up to a multiple of the 512 bit granularity
			string k = "1100000101", kk = "0011111010", d = "1010101010";
			string bits = Bits(seq, 0);
			Assert.Equal(0, bits.Length % 512);
			// The eight symbols k, kk, k, d, kk, k, kk, d come to 80 bits. The expected string
			// repeats them at least far enough and cuts to the padded length.
			Assert.Equal(string.Concat(Enumerable.Repeat(k + kk + k + d + kk + k + kk + d, bits.Length / 80 + 1)).Substring(0, bits.Length), bits);
		}

		[Fact]
		public void SymbolOfSeveralRepetitions_KeepsItsCountInEveryRepetitionAndReference()
		{
			// 3{D21.5n2} is six symbols; B and C reuse A's descriptions
			PatternSequence seq = Process("Blocks:\n  A: 3{D21.5n2};\n  B: A, K28.5n2;\n  C: B, B;\nSequence:\n  1. A;\n  2. C;\n");
			// 3 × 2 D21.5 symbols × 10 bits gives 60.
			Assert.Equal(60, Bits(seq, 0).Length);
			// B is A's 60 bits plus two K28.5 (20 bits), and C holds B twice, giving 160. The
			// block is found by name.
			Assert.Equal(2 * (60 + 20), Bits(seq, Array.FindIndex(seq.Blocks, b => b.Name == "C")).Length);
		}

		#endregion
	}
}
