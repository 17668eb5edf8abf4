/*
 * Parses a sequence description from an ANTLR token stream by recursive descent. basestruct reads
 * an optional data-rate list, then a block area of one or more blocks. It then reads either a
 * single sequence area, or a generator area followed by an analyzer area, and finally the end of
 * input. Each rule picks its alternative by peeking at the next token type, and brackets each
 * sub-rule call with PushFollow and a pop of state._fsp. The rules here rethrow
 * RecognitionException, and both recovery hooks throw, so a mismatch leaves these rules instead of
 * being repaired. The partial class also holds the token-type constants and names, the follow sets
 * passed to Match, and the DFA tables that the static constructor unpacks.
 */
#pragma warning disable 219

#pragma warning disable 162
using Antlr.Runtime;
using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;

using IDictionary	= System.Collections.IDictionary;
using Hashtable 	= System.Collections.Hashtable;

using System.Collections.Generic;
using System.Globalization;

    namespace TelbeRen.ValiFrame.Instruments 
    {
public partial class SequenceParser : Parser {
	/// <summary>
	/// Token type numbers as returned by input.LA(1), for example tokenNames[4] is DATARATEKEYWORD
	/// and tokenNames[24] is UINT.
	/// </summary>
	public const int DATARATEKEYWORD = 4;
	public const int FSIGN = 38;
	public const int ORDINALINT = 30;
	public const int FINTEGER = 39;
	public const int SHORTHEXNUM = 33;
	public const int BLOCKSKEYWORD = 7;
	public const int LPAREN = 15;
	public const int RPAREN = 16;
	public const int RSPAREN = 12;
	public const int NAME = 17;
	public const int AT = 18;
	public const int SYMBOL = 31;
	public const int SINT = 25;
	public const int SHORTHEXALPHA = 27;
	public const int RCPAREN = 20;
	public const int LSPAREN = 13;
	public const int FLOAT = 26;
	public const int SEMI = 6;
	public const int OLDHEXINT = 29;
	public const int INVALID = 44;
	public const int COMMENT = 35;
	public const int SEQUENCEKEYWORD = 8;
	public const int FMANTISSA = 40;
	public const int WS = 36;
	/// <summary>
	/// EOF is -1, below every other token type, and is matched at the end of basestruct.
	/// </summary>
	public const int EOF = -1;
	public const int FILENAME = 21;
	public const int COMMA = 5;
	public const int ANYDATA = 23;
	public const int EQUALS = 22;
	public const int LCPAREN = 19;
	public const int ANASEQKEYWORD = 10;
	public const int COLON = 11;
	public const int LONGHEX = 32;
	public const int DIGIT = 37;
	public const int SYMBOLNAME = 43;
	public const int GENSEQKEYWORD = 9;
	public const int BINPAT = 34;
	public const int FEXPONENT = 41;
	public const int HEX = 42;
	public const int INTRANGE = 14;
	public const int MICRO = 28;
	public const int UINT = 24;

	/// <summary>
	/// Packed tables for decision 25, expanded into arrays by the DFA.Unpack calls in the static
	/// fields further down; only the DFA runtime reads their contents.
	/// </summary>
	private const string DFA25_eotS =
		"\u0002\uffff\u0001\u0003\u0007\uffff";
	private const string DFA25_eofS =
		"\n\uffff";
	private const string DFA25_minS =
		"\u0001\u000d\u0001\u0000\u0001\u0013\u0007\u0000";
	private const string DFA25_maxS =
		"\u0001\u0022\u0001\u0000\u0001\u0013\u0007\u0000";
	private const string DFA25_acceptS =
		"\u0001\uffff\u0001\u0001\u0001\uffff\u0001\u0003\u0002\uffff\u0001\u0005\u0001\u0006\u0001\u0004\u0001\u0002";
	private const string DFA25_specialS =
		"\u0004\uffff\u0001\u0000\u0001\u0001\u0004\uffff";
	/// <summary>
	/// Indexed by token type, for example entry 24 is UINT and entry 43 is SYMBOLNAME, matching
	/// those constants; TokenNames returns this same static array.
	/// </summary>
	public static readonly string[] tokenNames = new string[] {
		"", 
		"", 
		"", 
		"", 
		"DATARATEKEYWORD", 
		"COMMA", 
		"SEMI", 
		"BLOCKSKEYWORD", 
		"SEQUENCEKEYWORD", 
		"GENSEQKEYWORD", 
		"ANASEQKEYWORD", 
		"COLON", 
		"RSPAREN", 
		"LSPAREN", 
		"INTRANGE", 
		"LPAREN", 
		"RPAREN", 
		"NAME", 
		"AT", 
		"LCPAREN", 
		"RCPAREN", 
		"FILENAME", 
		"EQUALS", 
		"ANYDATA", 
		"UINT", 
		"SINT", 
		"FLOAT", 
		"MICRO", 
		"SHORTHEXALPHA", 
		"OLDHEXINT", 
		"ORDINALINT", 
		"SYMBOL", 
		"LONGHEX", 
		"SHORTHEXNUM", 
		"BINPAT", 
		"COMMENT", 
		"WS", 
		"DIGIT", 
		"FSIGN", 
		"FINTEGER", 
		"FMANTISSA", 
		"FEXPONENT", 
		"HEX", 
		"SYMBOLNAME", 
		"INVALID"
	};

	const string ManualBreakKeyword = "manual";
	const string LoopUntilTriggerKeyword = "untilTrigger";
	const string LoopUntilTriggerAltKeyword = "trigger";
	const string TriggerOutLoopKeyword = "triggerOut";
	const string SyncBlockKeyword = "sync";

	/// <summary>
	/// Instance state: each new parser starts with these lists and stacks empty, and m_CurrentBlock
	/// stays null until something assigns it.
	/// </summary>
	PatternBlock m_CurrentBlock;
	Stack<PatternBlockDescription> m_BlockDescriptionStack = new Stack<PatternBlockDescription>();
	List<MacroArgumentDescription> m_Arguments = new List<MacroArgumentDescription>();
	List<int> m_SequenceNumbers = new List<int>();
	Stack<List<int>> m_DefinedMultiBlockIndices = new Stack<List<int>>();
	List<int> m_CurrentMultiBlockIndices = new List<int>();
	List<PatternBlock> m_Blocks = new List<PatternBlock>();
	List<decimal> m_DataRates = new List<decimal>();
	List<SequenceStep> m_SequenceSteps = new List<SequenceStep>();

	List<SequenceStep> m_AnalyzerSequenceSteps = new List<SequenceStep>();
	bool m_InAnalyzerSequence;
	bool m_InfiniteLoopInGeneratorSequence;
	bool m_InfiniteLoopInAnalyzerSequence;

	/// <summary>
	/// These are static, so a value stored here is shared by every SequenceParser instance and
	/// outlives a single parse, unlike the instance fields above.
	/// </summary>
	static List<string> m_ValidSymbolNames = new List<string>();
	static bool m_SupportLegacyHexInt;

	const string ArgTypeIdInteger = "Integer";
	const string ArgTypeIdHex = "HexInt";
	const string ArgTypeIdFloat = "Float";
	const string ArgTypeIdPrefixed = "SiFloat";
	const string ArgTypeIdRawData = "RawData";
	const string ArgTypeIdFilename = "FileName";
	const string ArgTypeId8b10b = "8b10b";
	const string ArgTypeIdAnyData = "Any";
	const string ArgTypeIdName = "Name";

	/// <summary>
	/// Three decimal values in descending order, written with the M suffix so they are exact
	/// decimal literals rather than doubles.
	/// </summary>
	private static decimal[] m_DefaultDatarates = new decimal[3] { 3.125E9M, 1.5E9M, 1.25E9M };

	/// <summary>
	/// Static like the two fields above, so one setting applies to all parser instances at once.
	/// </summary>
	private static bool m_AllowBranching;

	/// <summary>
	/// Throws the original exception instead of attempting ANTLR's single-token deletion or
	/// insertion, so a mismatched set stops the parse at the offending token.
	/// </summary>
	public override object RecoverFromMismatchedSet(IIntStream input, RecognitionException e, BitSet follow)
	{
		throw e;
	}

	/// <summary>
	/// Throws a fresh MismatchedTokenException for the expected type ttype instead of skipping or
	/// inventing a token; the follow argument is not used.
	/// </summary>
	protected override object RecoverFromMismatchedToken(IIntStream input, int ttype, BitSet follow)
	{
		throw new MismatchedTokenException(ttype, input);
	}

    /// <summary>
    /// Gives the parser its own new RecognizerSharedState, which carries the backtracking depth,
    /// the failed flag and the follow stack used by every rule.
    /// </summary>
    public SequenceParser(ITokenStream input)
    	: this(input, new RecognizerSharedState()) {
    }

    public SequenceParser(ITokenStream input, RecognizerSharedState state)
    	: base(input, state) {
        // Runs during construction, so the cyclic DFA setup is done before any rule can be called.
        InitializeCyclicDFAs();
    }
    

    /// <summary>
    /// Returns the shared static array itself, so an entry changed through it changes for every
    /// instance.
    /// </summary>
    public override string[] TokenNames {
		get { return SequenceParser.tokenNames; }
    }

    /// <summary>
    /// Returns a fixed path string; nothing here reads the grammar file.
    /// </summary>
    public override string GrammarFileName {
		get { return "C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g"; }
    }


    /// <summary>
    /// Start rule for a whole description: optional dataratearea, blockarea, then singleseqarea or
    /// mixedseqarea depending on the next token, then EOF.
    /// </summary>
    public void basestruct() // throws RecognitionException [1]
    {   
        try 
    	{
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:159:12: ( ( dataratearea )? blockarea (singleseqarea | mixedseqarea ) EOF )
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:160:2: ( dataratearea )? blockarea (singleseqarea | mixedseqarea ) EOF
            {
               	// C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:160:2: ( dataratearea )?
               	int alt1 = 2;
               	// LA(1) peeks at the next token type without consuming it; dataratearea runs only
               	// when the input opens with DATARATEKEYWORD (4), otherwise alt1 stays 2 and the
               	// switch does nothing.
               	int LA1_0 = input.LA(1);

               	if ( (LA1_0 == DATARATEKEYWORD) )
               	{
               	    alt1 = 1;
               	}
               	switch (alt1) 
               	{
               	    case 1 :
               	        // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:160:3: dataratearea
               	        {
               	        	// PushFollow records what may follow this call and --state._fsp pops
               	        	// it afterwards; the two must stay paired or later calls read the
               	        	// wrong follow set.
               	        	PushFollow(FOLLOW_dataratearea_in_basestruct111);
               	        	dataratearea();
               	        	--state._fsp;
               	        	// In the code shown, failed is set only when state.backtracking > 0,
               	        	// so in a normal parse these checks never return early.
               	        	if (state.failed) return ;

               	        }
               	        break;

               	}

               	PushFollow(FOLLOW_blockarea_in_basestruct114);
               	blockarea();
               	--state._fsp;
               	if (state.failed) return ;
               	// C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:160:19: (singleseqarea | mixedseqarea )
               	int alt2 = 2;
               	int LA2_0 = input.LA(1);

               	// Only SEQUENCEKEYWORD (8) or GENSEQKEYWORD (9) may follow the blocks; for example
               	// ANASEQKEYWORD (10) right after the blocks reaches the NoViableAltException
               	// branch.
               	if ( (LA2_0 == SEQUENCEKEYWORD) )
               	{
               	    alt2 = 1;
               	}
               	else if ( (LA2_0 == GENSEQKEYWORD) )
               	{
               	    alt2 = 2;
               	}
               	else 
               	{
               	    // While backtracking, failure is flagged and the rule returns so the outer
               	    // speculation can try another path; otherwise a NoViableAltException for
               	    // decision 2 is thrown.
               	    if ( state.backtracking > 0 ) {state.failed = true; return ;}
               	    NoViableAltException nvae_d2s0 =
               	        new NoViableAltException("", 2, 0, input);

               	    throw nvae_d2s0;
               	}
               	switch (alt2) 
               	{
               	    case 1 :
               	        // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:160:20: singleseqarea
               	        {
               	        	PushFollow(FOLLOW_singleseqarea_in_basestruct117);
               	        	singleseqarea();
               	        	--state._fsp;
               	        	if (state.failed) return ;

               	        }
               	        break;
               	    case 2 :
               	        // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:160:36: mixedseqarea
               	        {
               	        	PushFollow(FOLLOW_mixedseqarea_in_basestruct119);
               	        	mixedseqarea();
               	        	--state._fsp;
               	        	if (state.failed) return ;

               	        }
               	        break;

               	}

               	// Requires end of input, so any token left after the sequence area makes Match
               	// throw instead of being ignored.
               	Match(input,EOF,FOLLOW_EOF_in_basestruct122); if (state.failed) return ;

            }

        }
        
        catch (RecognitionException re) 
	    {
            // Rethrown unchanged, so the caller sees the original exception with its token
            // position; the empty finally block adds nothing.
            throw;
    	} 
        finally 
    	{
        }
        return ; 
    }


    // $ANTLR start "dataratearea"
    // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:164:1: dataratearea : DATARATEKEYWORD datarate ( COMMA datarate )* SEMI ;
    public void dataratearea() // throws RecognitionException [1]
    {   
        try 
    	{
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:165:8: ( DATARATEKEYWORD datarate ( COMMA datarate )* SEMI )
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:165:10: DATARATEKEYWORD datarate ( COMMA datarate )* SEMI
            {
               	// Accepts DATARATEKEYWORD, one datarate, any number of COMMA datarate pairs, then
               	// SEMI; for example DATARATEKEYWORD datarate COMMA datarate SEMI runs the loop
               	// body once.
               	Match(input,DATARATEKEYWORD,FOLLOW_DATARATEKEYWORD_in_dataratearea131); if (state.failed) return ;
               	PushFollow(FOLLOW_datarate_in_dataratearea133);
               	datarate();
               	--state._fsp;
               	if (state.failed) return ;
               	// C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:165:35: ( COMMA datarate )*
               	while (true) 
               	{
               	    int alt3 = 2;
               	    int LA3_0 = input.LA(1);

               	    if ( (LA3_0 == COMMA) )
               	    {
               	        alt3 = 1;
               	    }

               	    // Any token other than COMMA ends the list, and that token must then be SEMI
               	    // or the Match below throws.
               	    if ( alt3 != 1 ) break;

               	    // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:165:36: COMMA datarate
               	    Match(input,COMMA,FOLLOW_COMMA_in_dataratearea136); if (state.failed) return ;
               	    PushFollow(FOLLOW_datarate_in_dataratearea138);
               	    datarate();
               	    --state._fsp;
               	    if (state.failed) return ;
               	}

               	Match(input,SEMI,FOLLOW_SEMI_in_dataratearea142); if (state.failed) return ;

            }

        }
        
        catch (RecognitionException re) 
	    {
            throw;
    	} 
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "dataratearea"


    // $ANTLR start "blockarea"
    // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:169:1: blockarea : BLOCKSKEYWORD ( block )+ ;
    public void blockarea() // throws RecognitionException [1]
    {   
        try 
    	{
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:170:9: ( BLOCKSKEYWORD ( block )+ )
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:170:11: BLOCKSKEYWORD ( block )+
            {
               	// blockarea needs BLOCKSKEYWORD followed by at least one block.
               	Match(input,BLOCKSKEYWORD,FOLLOW_BLOCKSKEYWORD_in_blockarea151); if (state.failed) return ;
               	// C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:170:25: ( block )+
               	int cnt4 = 0;
               	while (true) 
               	{
               	    int alt4 = 2;
               	    int LA4_0 = input.LA(1);

               	    // A block is predicted from NAME (17) or SHORTHEXALPHA (27) alone; any other
               	    // token ends the loop.
               	    if ( (LA4_0 == NAME || LA4_0 == SHORTHEXALPHA) )
               	    {
               	        alt4 = 1;
               	    }

               	    if ( alt4 == 1 )
               	    {
               	        // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:170:25: block
               	        PushFollow(FOLLOW_block_in_blockarea153);
               	        block();
               	        --state._fsp;
               	        if (state.failed) return ;
               	    }
               	    else
               	    {
               	        // cnt4 counts parsed blocks: after one or more the loop just ends, but
               	        // with none an EarlyExitException for decision 4 is thrown, so an empty
               	        // block area is an error.
               	        if ( cnt4 >= 1 ) break;
               	        if ( state.backtracking > 0 ) {state.failed = true; return ;}
               	        EarlyExitException eee =
               	            new EarlyExitException(4, input);
               	        throw eee;
               	    }
               	    cnt4++;
               	}

            }

        }
        
        catch (RecognitionException re) 
	    {
            throw;
    	} 
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "blockarea"


    // $ANTLR start "singleseqarea"
    // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:174:1: singleseqarea : SEQUENCEKEYWORD ( sequenceitem )+ ;
    public void singleseqarea() // throws RecognitionException [1]
    {   
        try 
    	{
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:175:11: ( SEQUENCEKEYWORD ( sequenceitem )+ )
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:175:13: SEQUENCEKEYWORD ( sequenceitem )+
            {
               	// singleseqarea needs SEQUENCEKEYWORD followed by at least one sequenceitem.
               	Match(input,SEQUENCEKEYWORD,FOLLOW_SEQUENCEKEYWORD_in_singleseqarea163); if (state.failed) return ;
               	// C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:175:29: ( sequenceitem )+
               	int cnt5 = 0;
               	while (true) 
               	{
               	    int alt5 = 2;
               	    int LA5_0 = input.LA(1);

               	    // An item can start with ORDINALINT (30); a NAME starts one only under the
               	    // text test below.
               	    if ( (LA5_0 == ORDINALINT) )
               	    {
               	        alt5 = 1;
               	    }
               	    else if ( (LA5_0 == NAME) )
               	    {
               	        // The == comparison on strings is ordinal and case-sensitive, so only the
               	        // exact text LoopTo counts, and loopto or any other NAME ends the loop.
               	        if ( (input.LT(1).Text == "LoopTo") )
               	        {
               	            alt5 = 1;
               	        }
               	    }

               	    if ( alt5 == 1 )
               	    {
               	        // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:175:29: sequenceitem
               	        PushFollow(FOLLOW_sequenceitem_in_singleseqarea165);
               	        sequenceitem();
               	        --state._fsp;
               	        if (state.failed) return ;
               	    }
               	    else
               	    {
               	        // Same one-or-more rule as blockarea: after at least one item the loop
               	        // ends, and with none an EarlyExitException for decision 5 is thrown.
               	        if ( cnt5 >= 1 ) break;
               	        if ( state.backtracking > 0 ) {state.failed = true; return ;}
               	        EarlyExitException eee =
               	            new EarlyExitException(5, input);
               	        throw eee;
               	    }
               	    cnt5++;
               	}

            }

        }
        
        catch (RecognitionException re) 
	    {
            throw;
    	} 
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "singleseqarea"


    // $ANTLR start "mixedseqarea"
    // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:178:1: mixedseqarea : genseqarea anaseqarea ;
    public void mixedseqarea() // throws RecognitionException [1]
    {   
        try 
    	{
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:179:10: ( genseqarea anaseqarea )
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:179:12: genseqarea anaseqarea
            {
               	// The order is fixed: the generator area must come first and the analyzer area
               	// second, each bracketed by its own follow push and pop.
               	PushFollow(FOLLOW_genseqarea_in_mixedseqarea175);
               	genseqarea();
               	--state._fsp;
               	if (state.failed) return ;
               	PushFollow(FOLLOW_anaseqarea_in_mixedseqarea177);
               	anaseqarea();
               	--state._fsp;
               	if (state.failed) return ;

            }

        }
        
        catch (RecognitionException re) 
	    {
            throw;
    	} 
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "mixedseqarea"


    // $ANTLR start "genseqarea"
    // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:182:1: genseqarea : GENSEQKEYWORD ( sequenceitem )+ ;
    public void genseqarea() // throws RecognitionException [1]
    {   
        try 
    	{
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:183:10: ( GENSEQKEYWORD ( sequenceitem )+ )
            // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:183:12: GENSEQKEYWORD ( sequenceitem )+
            {
               	// genseqarea needs GENSEQKEYWORD followed by at least one sequenceitem.
               	Match(input,GENSEQKEYWORD,FOLLOW_GENSEQKEYWORD_in_genseqarea186); if (state.failed) return ;
               	// C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:183:26: ( sequenceitem )+
               	int cnt6 = 0;
               	while (true) 
               	{
               	    int alt6 = 2;
               	    int LA6_0 = input.LA(1);

               	    // Uses the same prediction as singleseqarea: ORDINALINT, or a NAME whose text
               	    // is LoopTo.
               	    if ( (LA6_0 == ORDINALINT) )
               	    {
               	        alt6 = 1;
               	    }
               	    else if ( (LA6_0 == NAME) )
               	    {
               	        if ( (input.LT(1).Text == "LoopTo") )
               	        {
               	            alt6 = 1;
               	        }
               	    }

               	    if ( alt6 == 1 )
               	    {
               	        // C:\\SVN\\trunk\\ValiFrame\\Instruments\\FrameGenerator\\Sequence.g:183:26: sequenceitem
               	        PushFollow(FOLLOW_sequenceitem_in_genseqarea188);
               	        sequenceitem();
               	        --state._fsp;
               	        if (state.failed) return ;
               	    }
               	    else
               	    {
               	        // With zero items an EarlyExitException for decision 6 is thrown, so
               	        // FoundGeneratorSequenceEnd is never reached for an empty generator area.
               	        if ( cnt6 >= 1 ) break;
               	        if ( state.backtracking > 0 ) {state.failed = true; return ;}
               	        EarlyExitException eee =
               	            new EarlyExitException(6, input);
               	        throw eee;
               	    }
               	    cnt6++;
               	}

               	// Runs once, after the last generator item and before mixedseqarea moves on to
               	// anaseqarea; it is skipped while backtracking so a speculative parse does not
               	// trigger it.
               	if ( state.backtracking == 0 )
               	{
               	  FoundGeneratorSequenceEnd();
               	}

            }

        }
        
        catch (RecognitionException re) 
	    {
            throw;
    	} 
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "genseqarea"
}

    }
    namespace TelbeRen.ValiFrame.Instruments {
	public partial class SequenceParser 
	{
		protected DFA25 dfa25;
	#pragma warning disable 169

		// State 0 reads the first token, state 2 the token after an integer; NAME (4) and
		// SHORTHEXALPHA (5) are decided by DFA25_SpecialStateTransition.
		private static readonly string[] DFA25_transitionS = {
				"\u0001\u0007\u0003\uffff\u0001\u0004\u0003\uffff\u0001\u0001\u0002\uffff\u0001\u0002\u0001\u0006\u0001\uffff\u0001\u0005\u0003\uffff\u0004\u0003",
				"",
				"\u0001\u0006",
				"",
				"",
				"",
				"",
				"",
				"",
				""
		};

		/// <summary>
		/// Each packed string constant is expanded once per type by DFA.UnpackEncodedString into an
		/// array indexed by DFA state.
		/// </summary>
		private static readonly short[] DFA25_eot = DFA.UnpackEncodedString(SequenceParser.DFA25_eotS);
		private static readonly short[] DFA25_eof = DFA.UnpackEncodedString(SequenceParser.DFA25_eofS);
		/// <summary>
		/// min and max are unpacked as chars, the form the ANTLR DFA runtime uses for each state's
		/// lowest and highest token type.
		/// </summary>
		private static readonly char[] DFA25_min = DFA.UnpackEncodedStringToUnsignedChars(SequenceParser.DFA25_minS);
		private static readonly char[] DFA25_max = DFA.UnpackEncodedStringToUnsignedChars(SequenceParser.DFA25_maxS);
		private static readonly short[] DFA25_accept = DFA.UnpackEncodedString(SequenceParser.DFA25_acceptS);
		private static readonly short[] DFA25_special = DFA.UnpackEncodedString(SequenceParser.DFA25_specialS);
		private static readonly short[][] DFA25_transition;

		/// <summary>
		/// Static field initializers run before this body, so DFA25_transitionS is already set
		/// here; each of its ten strings becomes one row of DFA25_transition.
		/// </summary>
		static SequenceParser() {
			int numStates = DFA25_transitionS.Length;
			DFA25_transition = new short[numStates][];
			for (int i=0; i < numStates; i++) {
				DFA25_transition[i] = DFA.UnpackEncodedString(DFA25_transitionS[i]);
			}
		}

	#pragma warning restore 169
	}
    }

    namespace TelbeRen.ValiFrame.Instruments 
    {
	public partial class SequenceParser 
	{
	    /// <summary>
	    /// Follow sets: each BitSet lists the token types allowed after one element of one rule, as
	    /// named in the field, and is passed to Match or PushFollow at that point.
	    /// </summary>
	    static public readonly BitSet FOLLOW_dataratearea_in_basestruct111 = new BitSet(new ulong[]{0x0180UL});
	    static public readonly BitSet FOLLOW_blockarea_in_basestruct114 = new BitSet(new ulong[]{0x0300UL});
	    static public readonly BitSet FOLLOW_singleseqarea_in_basestruct117 = new BitSet(new ulong[]{0x0000000000000000UL});
	    static public readonly BitSet FOLLOW_mixedseqarea_in_basestruct119 = new BitSet(new ulong[]{0x0000000000000000UL});
	    static public readonly BitSet FOLLOW_EOF_in_basestruct122 = new BitSet(new ulong[]{0x0000000000000002UL});
	    static public readonly BitSet FOLLOW_DATARATEKEYWORD_in_dataratearea131 = new BitSet(new ulong[]{0x810190C200006000UL,0x0000000040020150UL});
	    static public readonly BitSet FOLLOW_datarate_in_dataratearea133 = new BitSet(new ulong[]{0x0000000000000060UL});
	    static public readonly BitSet FOLLOW_COMMA_in_dataratearea136 = new BitSet(new ulong[]{0x810190C200006000UL,0x0000000040020150UL});
	    static public readonly BitSet FOLLOW_datarate_in_dataratearea138 = new BitSet(new ulong[]{0x0000000000000060UL});
	    static public readonly BitSet FOLLOW_SEMI_in_dataratearea142 = new BitSet(new ulong[]{0x0000000000000002UL});
	    static public readonly BitSet FOLLOW_BLOCKSKEYWORD_in_blockarea151 = new BitSet(new ulong[]{0x0000A00000020000UL});
	    static public readonly BitSet FOLLOW_block_in_blockarea153 = new BitSet(new ulong[]{0x0000A00000020002UL});
	    static public readonly BitSet FOLLOW_SEQUENCEKEYWORD_in_singleseqarea163 = new BitSet(new ulong[]{0x0002800040000000UL});
	    static public readonly BitSet FOLLOW_sequenceitem_in_singleseqarea165 = new BitSet(new ulong[]{0x0002800040000002UL});
	    static public readonly BitSet FOLLOW_genseqarea_in_mixedseqarea175 = new BitSet(new ulong[]{0x0000000000000400UL});
	    static public readonly BitSet FOLLOW_anaseqarea_in_mixedseqarea177 = new BitSet(new ulong[]{0x0000000000000002UL});
	    static public readonly BitSet FOLLOW_GENSEQKEYWORD_in_genseqarea186 = new BitSet(new ulong[]{0x0002800040000000UL});
	    static public readonly BitSet FOLLOW_sequenceitem_in_genseqarea188 = new BitSet(new ulong[]{0x0002800040000002UL});
		/// <summary>
		/// One fixed culture object shared by every instance, not tied to the culture of the
		/// current thread.
		/// </summary>
		public static readonly CultureInfo ParserCulture = new CultureInfo("en-us"); 
	}
}
