/*
 * Declares the per-rule result objects and one prediction automaton for the sequence-grammar
 * parser, as one part of a partial class. Each *_return class carries only what
 * ParserRuleReturnScope supplies: the start and stop tokens a rule matched, which give callers the
 * source span of that match. The EnterRule/LeaveRule hooks let another part of the class observe
 * the fileskeywords rule. DFA25 picks among six alternatives at decision 25, using state tables
 * assigned in its constructor.
 */
namespace TelbeRen.ValiFrame.Instruments {
	using Antlr.Runtime;
	using Antlr.Runtime.Debug;
	using IToken = Antlr.Runtime.IToken;
	using Stack = System.Collections.Stack;
	using ArrayList = System.Collections.ArrayList;

	using System.Collections.Generic;
	using Antlr.Runtime.Tree;
	using System.Numerics;

	public partial class SequenceParser : Parser {
		/// <summary>
		/// Empty subclass, so a rule returning this exposes only its Start and Stop tokens.
		/// </summary>
		public class fileskeywords_return : ParserRuleReturnScope<IToken> {
			public fileskeywords_return()
			{
			}
		};
		public class macroargvalue_return : ParserRuleReturnScope<IToken> {
			public macroargvalue_return()
			{
			}
		};
		public class sequencenumber_return : ParserRuleReturnScope<IToken> {
			public sequencenumber_return()
			{
			}
		};
		public class sequenceblock_return : ParserRuleReturnScope<IToken> {
			public sequenceblock_return()
			{
			}
		};
		public class seqBranchDef_return : ParserRuleReturnScope<IToken> {
			public seqBranchDef_return()
			{
			}
		};
		public class seqLoopDef_return : ParserRuleReturnScope<IToken> {
			public seqLoopDef_return()
			{
			}
		};
		public class seqTrigOutDef_return : ParserRuleReturnScope<IToken> {
			public seqTrigOutDef_return()
			{
			}
		};
		public class seqSyncDef_return : ParserRuleReturnScope<IToken> {
			public seqSyncDef_return()
			{
			}
		};
		public class integer_return : ParserRuleReturnScope<IToken> {
			public integer_return()
			{
			}
		};
		public class fpoint_return : ParserRuleReturnScope<IToken> {
			public fpoint_return()
			{
			}
		};
		public class fpointtext_return : ParserRuleReturnScope<IToken> {
			public fpointtext_return()
			{
			}
		};
		public class unittext_return : ParserRuleReturnScope<IToken> {
			public unittext_return()
			{
			}
		};
		public class blockname_return : ParserRuleReturnScope<IToken> {
			public blockname_return()
			{
			}
		};
		public class macroname_return : ParserRuleReturnScope<IToken> {
			public macroname_return()
			{
			}
		};
		public class macroargname_return : ParserRuleReturnScope<IToken> {
			public macroargname_return()
			{
			}
		};
		public class symbol_return : ParserRuleReturnScope<IToken> {
			public symbol_return()
			{
			}
		};
		public class pattern_return : ParserRuleReturnScope<IToken> {
			public pattern_return()
			{
			}
		};

		// $ANTLR start "fileskeywords"
		// Scripts/SequenceGrammar.g:68:1: fileskeywords : ( 'globalvars' | 'global' | 'schematics' );
		partial void EnterRule_fileskeywords();
		/// <summary>
		/// A partial method with no body in any other part of the class has its calls removed, so
		/// these hooks cost nothing unless implemented.
		/// </summary>
		partial void LeaveRule_fileskeywords();

		#region DFA
		protected class DFA25 : DFA {
			/// <summary>
			/// Passes the special-state handler to the base DFA, which invokes it for states whose
			/// transitions are decided by runtime checks rather than by the tables.
			/// </summary>
			public DFA25(BaseRecognizer recognizer, SpecialStateTransitionHandler specialStateTransition)
				: base(specialStateTransition)
			{
				this.recognizer = recognizer;
				this.decisionNumber = 25;
				this.eot = DFA25_eot;
				this.eof = DFA25_eof;
				this.min = DFA25_min;
				this.max = DFA25_max;
				this.accept = DFA25_accept;
				this.special = DFA25_special;
				this.transition = DFA25_transition;
			}
			/// <summary>
			/// Text reported when prediction fails, giving the grammar position and the six
			/// alternatives this automaton chooses between.
			/// </summary>
			public override string Description {
				get {
					return "134:16: ( fileref | blockref | rawpatterns | macro | repetition | multiblock )";
				}
			}
		}
		#endregion
	}
}
