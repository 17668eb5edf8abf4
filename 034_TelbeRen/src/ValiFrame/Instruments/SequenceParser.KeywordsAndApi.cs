#pragma warning disable 168, 219
#pragma warning disable 162

using System;
using System.Collections.Generic;
using System.Linq;


using System.Collections;
using Antlr.Runtime;
using Hashtable = System.Collections.Hashtable;






using System.Text.RegularExpressions;
using System.IO;

namespace TelbeRen.ValiFrame.Instruments
{
public partial class SequenceParser : Parser
{
    public void defaultkeyword() // throws RecognitionException [1]
    {
    try {
            // PlugInSequenceParser/Sequence.g:458:4: ( {...}? NAME )
            // PlugInSequenceParser/Sequence.g:458:6: {...}? NAME
            {
            	// The keyword is an ordinary NAME token accepted only when its text matches.
            	// "default" and "if" are case sensitive, while "s" and "u" are compared in lower
            	// case.
            	if (!((input.LT(1).Text == "default")))
            	{
            	    if ( state.backtracking > 0 ) {state.failed = true; return ;}
            	    throw new FailedPredicateException(input, "defaultkeyword", "(input.LT(1).Text == \"default\")");
            	}
            	Match(input,NAME,FOLLOW_NAME_in_defaultkeyword1299); if (state.failed) return ;

            }

        }
        catch (RecognitionException e) 
    	{
    	    throw e;
    	}
        finally 
        {
        }
        return ;
    }
    // $ANTLR end "defaultkeyword"


    // $ANTLR start "skeyword"
    // PlugInSequenceParser/Sequence.g:461:1: skeyword : {...}? NAME ;
    public void skeyword() // throws RecognitionException [1]
    {
    		
    try {
            // PlugInSequenceParser/Sequence.g:463:4: ( {...}? NAME )
            // PlugInSequenceParser/Sequence.g:463:6: {...}? NAME
            {
            	if (!((input.LT(1).Text.ToLower() == "s")))
            	{
            	    if ( state.backtracking > 0 ) {state.failed = true; return ;}
            	    throw new FailedPredicateException(input, "skeyword", "(input.LT(1).Text.ToLower() == \"s\")");
            	}
            	Match(input,NAME,FOLLOW_NAME_in_skeyword1315); if (state.failed) return ;

            }

        }
        catch (RecognitionException e) 
    	{
    	    throw e;
    	}
        finally 
        {
        }
        return ;
    }
    // $ANTLR end "skeyword"


    // $ANTLR start "ukeyword"
    // PlugInSequenceParser/Sequence.g:466:1: ukeyword : {...}? NAME ;
    public void ukeyword() // throws RecognitionException [1]
    {
    		
    try {
            // PlugInSequenceParser/Sequence.g:468:4: ( {...}? NAME )
            // PlugInSequenceParser/Sequence.g:468:6: {...}? NAME
            {
            	if (!((input.LT(1).Text.ToLower() == "u")))
            	{
            	    if ( state.backtracking > 0 ) {state.failed = true; return ;}
            	    throw new FailedPredicateException(input, "ukeyword", "(input.LT(1).Text.ToLower() == \"u\")");
            	}
            	Match(input,NAME,FOLLOW_NAME_in_ukeyword1331); if (state.failed) return ;

            }

        }
        catch (RecognitionException e) 
    	{
    	    throw e;
    	}
        finally 
        {
        }
        return ;
    }
    // $ANTLR end "ukeyword"


    // $ANTLR start "ifkeyword"
    // PlugInSequenceParser/Sequence.g:471:1: ifkeyword : {...}? NAME ;
    public void ifkeyword() // throws RecognitionException [1]
    {
    try {
            // PlugInSequenceParser/Sequence.g:473:4: ({...}? NAME )
            // PlugInSequenceParser/Sequence.g:473:6: {...}? NAME
            {
            	if (!((input.LT(1).Text == "if")))
            	{
            	    if ( state.backtracking > 0 ) {state.failed = true; return ;}
            	    throw new FailedPredicateException(input, "ifkeyword", "(input.LT(1).Text == \"if\")");
            	}
            	Match(input,NAME,FOLLOW_NAME_in_ifkeyword1347); if (state.failed) return ;

            }

        }
        catch (RecognitionException e) 
    	{
    	    throw e;
    	}
        finally 
        {
        }
        return ;
    }
    // $ANTLR end "ifkeyword"

    // $ANTLR start synpred1_Sequence
    public void synpred1_Sequence_fragment() {
        // PlugInSequenceParser/Sequence.g:827:6: ( fpoint )
        // PlugInSequenceParser/Sequence.g:827:7: fpoint
        {
        	PushFollow(FOLLOW_fpoint_in_synpred1_Sequence838);
        	fpoint();
        	state._fsp--;
        	if (state.failed) return ;

        }
    }
    // $ANTLR end synpred1_Sequence

    // Delegated rules

   	public bool synpred1_Sequence() 
   	{
   	    // This is a trial parse of fpoint. The input is marked and rewound, and the failed flag is
   	    // reset, so the only effect is the returned success value.
   	    state.backtracking++;
   	    int start = input.Mark();
   	    try 
   	    {
   	        synpred1_Sequence_fragment(); // can never throw exception
   	    }
   	    catch (RecognitionException re) 
   	    {
   	        Console.Error.WriteLine("impossible: "+re);
   	    }
   	    bool success = !state.failed;
   	    input.Rewind(start);
   	    state.backtracking--;
   	    state.failed = false;
   	    return success;
   	}


	private void InitializeCyclicDFAs()
	{
    this.dfa25 = new DFA25(this, new SpecialStateTransitionHandler(DFA25_SpecialStateTransition));
	}

	protected internal int DFA25_SpecialStateTransition(DFA dfa, int s, IIntStream _input) //throws NoViableAltException
	{
			ITokenStream input = (ITokenStream)_input;
		int _s = s;
		switch ( s )
		{
               	case 0 : 
		        int LA25_3 = input.LA(1);
		        
		         
		        // Semantic predicates look at the token text, so the stream is rewound and then
		        // sought back to the saved index. The prediction consumes no input whatever the
		        // outcome.
		        int index25_3 = input.Index;
		        input.Rewind();
		        s = -1;
		        // An opening parenthesis wins first, then a defined block name, then a symbol. In
		        // state 1 the symbol branch is unconditional, so it never fails.
		        if ( (LA25_3 == LPAREN) ) { s = 8; }
		        
		        else if ( (IsBlockDefined(input.LT(1).Text)) ) { s = 9; }
		        
		        else if ( (IsValidSymbol(input.LT(1).Text)) ) { s = 3; }
		        
		         
		        input.Seek(index25_3);
		        if ( s >= 0 ) return s;
		        break;
               	case 1 : 
		        int LA25_5 = input.LA(1);
		        
		         
		        int index25_5 = input.Index;
		        input.Rewind();
		        s = -1;
		        if ( (LA25_5 == LPAREN) ) { s = 8; }
		        
		        else if ( (IsBlockDefined(input.LT(1).Text)) ) { s = 9; }
		        
		        else if ( (true) ) { s = 3; }
		        
		         
		        input.Seek(index25_5);
		        if ( s >= 0 ) return s;
		        break;
		}
		// While backtracking, a failure is only flagged, not thrown, so the syntactic predicate
		// can try another path.
		if (state.backtracking > 0) {state.failed = true; return -1;}
		NoViableAltException nvae25 =
		    new NoViableAltException(dfa.Description, 25, _s, input);
		dfa.Error(nvae25);
		throw nvae25;
	}
    
	/** Call this method before using the static parser functions */
	static public void InitializeSyntax(SequenceParserConfig config)
	{
		// These settings are static and shared by every parse. Call this before any parse;
		// changing it while another parse runs affects that parse.
		m_ValidSymbolNames = new List<string>(config.Known8b10bAliases);
		m_DefaultDatarates = config.DefaultDatarates;
		m_SupportLegacyHexInt = config.SupportLegacyHexInt;
		m_AllowBranching = config.AllowBranching;
	}

	/** Parse a pattern sequence, can throw exceptions */
	public static PatternSequence ParseSequenceFromString(string input)
	{
		return ParseSequenceFromStream(new ANTLRStringStream(input));
	}
	
	/** Parse a pattern sequence, can throw exceptions */
	public static PatternSequence ParseSequenceFromFile(string fileName)
	{
		return ParseSequenceFromStream(new ANTLRFileStream(fileName));
	}
	
	/** Parse a pattern sequence, can throw exceptions */
	public static PatternSequence ParseSequenceFromStream(ICharStream stream)
	{
		SequenceParser parser = null;
		SequenceLexer lexer = null;
		CommonTokenStream tokenStream = null;
		PatternSequence seq = null;
		
		try 
		{
			lexer = new SequenceLexer(stream);
			tokenStream = new CommonTokenStream(lexer);
			parser = new SequenceParser(tokenStream);
			parser.InitDataStructures();
			
			parser.basestruct();
			 
			// Add default datarates if none have been specified
			if (parser.m_DataRates == null || parser.m_DataRates.Count == 0)
				parser.m_DataRates.AddRange(m_DefaultDatarates);
			
			if (parser.m_Blocks != null && parser.m_DataRates != null)
			{
				seq = new PatternSequence();
				seq.Blocks = parser.m_Blocks.ToArray();
				seq.DataRates = parser.m_DataRates.ToArray();
					
				// If no generator loop sequence wrapper exists, create one
				SequenceStep[] sequence;
				// If the script ended with an infinite LoopTo, the steps are used as they are.
				// Otherwise the whole list is wrapped in one infinite loop, so the generator
				// always repeats forever.
				if (parser.m_InfiniteLoopInGeneratorSequence)
					sequence = parser.m_SequenceSteps.ToArray();
				else
					sequence = new SequenceStep[1] { new LoopSequenceStep(parser.m_SequenceSteps.ToArray(), SequenceStepLoopE.Infinite, 1) };
				
				// If no analyzer loop sequence wrapper exists, create one
				SequenceStep[] analyzerSequence = null;
				// The analyzer sequence is optional and stays null unless the script entered it.
				// It gets the same infinite-loop wrapping as the generator.
				if (parser.m_InAnalyzerSequence)
				{
					if (parser.m_InfiniteLoopInAnalyzerSequence)
						analyzerSequence = parser.m_AnalyzerSequenceSteps.ToArray();
					else
						analyzerSequence = new SequenceStep[1] { new LoopSequenceStep(parser.m_AnalyzerSequenceSteps.ToArray(), SequenceStepLoopE.Infinite, 1) };
				}
				
				// Resolve sequence step indices of implicit branch targets before
				// assigning sequence to pattern sequence object
				ResolveImplicitBranchTargets(sequence);
				if (analyzerSequence != null)
					ResolveImplicitBranchTargets(analyzerSequence);
					
				// Create the sequence
				seq.SetSequence(sequence, analyzerSequence);
			}
		}
		finally
		{
			// State is cleared even when parsing throws. The parser instance is not reused, and
			// the nulled fields make later Found* callbacks return early.
			if (parser != null)
				parser.FinalizeDataStructures(); 
		}
		
		return seq;
	}
	
	/** Parse a pattern sequence, can throw exceptions */
	public static void VerifySequenceStringSyntax(string input)
	{
		SequenceParser parser = null;
		SequenceLexer lexer = null;
		CommonTokenStream tokenStream = null;
		ICharStream stream = new ANTLRStringStream(input);
		
		try 
		{
			lexer = new SequenceLexer(stream);
			tokenStream = new CommonTokenStream(lexer);
			parser = new SequenceParser(tokenStream);
			parser.InitDataStructures();
			
			parser.basestruct();
		}
		finally
		{
			if (parser != null)
				parser.FinalizeDataStructures(); 
		}
	}
	
	/** 
	 * Replaces all occurrences of macro descriptions that are file 
	 * references by the contents of the actual pattern file, by recursively
	 * invoking ParsePatternFile on the referenced file names.
	 */
	public static void ExpandPatternFiles(List<PatternBlockDescription> descriptions)
	{
		int i = 0;
		// The index moves past the inserted contents, so descriptions from a referenced file are
		// not expanded again here. Nested file references are handled by the recursive parse of
		// that file. A file that references itself recurses without end.
		while (i < descriptions.Count)
		{
			if (descriptions[i] is FileReferenceDescription)
			{
				string fileName = (descriptions[i] as FileReferenceDescription).Filename;
				
				// Parse the referenced file. Blocks defined within a from a
				// file reference inside macros are considered local blocks. So opening
				// a new file scope (for blocks defined inside the file we are about to parse)
				// is what we want		
				List<PatternBlockDescription> fileDescriptions = ParsePatternFile(fileName);
				
				// Replace the file reference with the parsed blocks
				descriptions.RemoveAt(i);
				// The file's descriptions take the exact place of the reference, which keeps their
				// order within the macro.
				descriptions.InsertRange(i, fileDescriptions);
				
				// Skip past the parsed macro descriptions
				i += fileDescriptions.Count;
			}
			else
				++i;
		}
	}
	
	/** Parse a string containing pattern descriptions, can throw exceptions */
	public static List<PatternBlockDescription> ParsePatternString(string input)
	{
		return ParsePatternStream(new ANTLRStringStream(input), null);
	}
	
	/** Parse a file containing pattern descriptions, can throw exceptions */
	public static List<PatternBlockDescription> ParsePatternFile(string fileName)
	{
		return ParsePatternStream(new ANTLRFileStream(fileName), Path.GetFileName(fileName));
	}
	
	/** Parse a stream containing pattern descriptions, can throw exceptions */
	static List<PatternBlockDescription> ParsePatternStream(ICharStream stream, string originalFileName)
	{
		SequenceParser parser = null;
		SequenceLexer lexer = null;
		CommonTokenStream tokenStream = null; 
		List<PatternBlockDescription> descriptions = new List<PatternBlockDescription>();
		
		try 
		{
			lexer = new SequenceLexer(stream);
			tokenStream = new CommonTokenStream(lexer);
			parser = new SequenceParser(tokenStream);
			parser.InitDataStructures();
			
			// Errors are rewrapped so the message names the referenced file, or says it came from
			// a pattern string when there is no file name.
			try { parser.patternfile(); }
			catch (Exception e) 
			{
				Exception translated = ExceptionTranslator.TranslateException(e, "Pattern file parser");
				if (translated is PlaintextScriptException)
				{
					if (originalFileName != null)
						throw new PlaintextScriptException("In referenced file \"" + originalFileName + "\": " + (translated as PlaintextScriptException).Plaintext);
					else
						throw new PlaintextScriptException("In referenced pattern string: " + (translated as PlaintextScriptException).Plaintext);
				}
				throw translated;
			}
			
			// Get the blocks from the current block. Most likely it will have 
			// no parent (and our descriptions list will be empty)
			if (parser.m_CurrentBlock != null)
				descriptions.AddRange(parser.m_CurrentBlock.Descriptions);
		}
		finally
		{
			if (parser != null)
				parser.FinalizeDataStructures(); 
		}
		return descriptions;
	}
	
	/** Verify the syntax of a pattern file, can throw exceptions */
	public static void VerifyPatternFileSyntax(string fileName)
	{
		SequenceParser parser = null;
		SequenceLexer lexer = null;
		CommonTokenStream tokenStream = null;
		ICharStream stream = new ANTLRFileStream(fileName);
		
		try 
		{
			lexer = new SequenceLexer(stream);
			tokenStream = new CommonTokenStream(lexer);
			parser = new SequenceParser(tokenStream);
			parser.InitDataStructures();
			
			parser.patternfile();
		}
		finally
		{
			if (parser != null)
				parser.FinalizeDataStructures(); 
		}
	}
	
	/** Parse an argument given on the command line (used externally) */
	public static List<PatternBlockDescription> ParsePatternArgument(string argument)
	{
		SequenceParser parser = null;
		SequenceLexer lexer = null;
		CommonTokenStream tokenStream = null; 
		List<PatternBlockDescription> descriptions = new List<PatternBlockDescription>();
		
		try 
		{
			lexer = new SequenceLexer(new ANTLRStringStream(argument));
			tokenStream = new CommonTokenStream(lexer);
			parser = new SequenceParser(tokenStream);
			parser.InitDataStructures();
			
			parser.compoundarg();
			
			// Get the blocks from the current block. Most likely it will have 
			// no parent (and our descriptions list will be empty)
			if (parser.m_CurrentBlock != null)
				descriptions.AddRange(parser.m_CurrentBlock.Descriptions);
		}
		finally
		{
			if (parser != null)
				parser.FinalizeDataStructures(); 
		}
		return descriptions;
	}


	#region Internal implementation -----------------------------------------

	/** Called to initialize data structures prior to parsing */
	private void InitDataStructures()
	{
		m_Blocks = new List<PatternBlock>();
		m_BlockDescriptionStack = new Stack<PatternBlockDescription>();
		m_Arguments = new List<MacroArgumentDescription>();
		
		m_DataRates = new List<decimal>();
	
		m_CurrentBlock = new PatternBlock();
		// -1 marks "no rate given". When the block closes, it is replaced by the index of the
		// highest data rate.
		m_CurrentBlock.DataRate = -1;
		
		m_SequenceSteps = new List<SequenceStep>();
		m_AnalyzerSequenceSteps = new List<SequenceStep>();
		m_InAnalyzerSequence = false;
		m_InfiniteLoopInGeneratorSequence = false;
		m_InfiniteLoopInAnalyzerSequence = false;
		
		m_SequenceNumbers = new List<int>();
		
		m_CurrentMultiBlockIndices = new List<int>();
		m_DefinedMultiBlockIndices = new Stack<List<int>>();
	}
	
	/** Called after parsing is done */
	private void FinalizeDataStructures()
	{
		m_Blocks = null;
		m_BlockDescriptionStack = null;
		m_Arguments = null;
		m_DataRates = null;
		m_CurrentBlock = null;
		m_SequenceSteps = null;
		m_AnalyzerSequenceSteps = null;
		m_SequenceNumbers = null;
		m_CurrentMultiBlockIndices = null;
		m_DefinedMultiBlockIndices = null;
	}
	
    /** Called when a repeated subblock begins */
    private void FoundRepetitionBlockStart(string quantifier)
    {
    	if (m_BlockDescriptionStack == null)
    		return;
    	int count;
		if (quantifier == null)
			count = 1;
		else
			count = ParseInteger(quantifier);
		// A missing quantifier means one repetition. The body is gathered while this entry stays
		// on the stack.
		m_BlockDescriptionStack.Push(new RepetitionDescription(count, new PatternBlockDescription[0]));
    }
    
    /** Called when a repeated subblock ends */
	private void FoundRepetitionBlockEnd()
	{
		if (m_BlockDescriptionStack == null)
    		return;
		RepetitionDescription reptDesc = m_BlockDescriptionStack.Pop() as RepetitionDescription;
		// Zero repetitions drop the whole repeated block, including its contents.
		if (reptDesc.Repetitions >= 1)
			AddToTree(reptDesc);
	}
    
    /** Called when a raw data element is found */
    private void FoundRawData(string data, IToken startToken)
    {
    	if (data == null)
    		return;
    		
    	// Remove whitespace from data
    	data = Regex.Replace(data, "\\s", "");
    	
    	// Split into hex/bin value and simultaneous/repetitions element
    	string repValue = "";
    	// A trailing nN or sN suffix is split off only when the value part has hex or binary
    	// characters alone. For example "0xFFn4" gives data "0xFF" repeated 4 times.
    	Match spaceMatch = Regex.Match(data, "^([xb0-9a-fA-F\\s]+)([nNsS][0-9]+)$");
    	if (spaceMatch.Success)
    	{
    		data = spaceMatch.Groups[1].Value;
    		repValue = spaceMatch.Groups[2].Value;
    	}
    	
    	// Get simultaneous/repetitions
    	int repetitions = 1;
    	bool simultaneous = false;
    	if (repValue.ToLower().StartsWith("n"))
    		repetitions = Int32.Parse(repValue.Substring(1), ParserCulture);
    	if (repValue.ToLower().StartsWith("s"))
    	{
    		simultaneous = true;
    		repetitions = Int32.Parse(repValue.Substring(1), ParserCulture);
    	}
    	
    	// A count of zero from n0 or s0 drops the element silently instead of reporting an error.
    	if (repetitions < 1)
    		return;
    	
    	// A 0b prefix marks binary. Any other input is taken as hex, with an optional 0x prefix. A
    	// bare "0x" or "0b" keeps its prefix as data.
    	if (data.ToLower().StartsWith("0b") && data.Length > 2)
    	{
    		data = data.Substring(2);
			RawdataDescription desc = new RawdataDescription(data, false, repetitions, simultaneous);
			desc.TokenLine = startToken.Line;
        	// Columns are stored 1-based, while the token position is 0-based.
        	desc.TokenCol = startToken.CharPositionInLine + 1;
			AddToTree(desc);
    	}
    	else
    	{
    		if (data.ToLower().StartsWith("0x") && data.Length > 2)
    			data = data.Substring(2);
    		RawdataDescription desc = new RawdataDescription(data, true, repetitions, simultaneous);
    		desc.TokenLine = startToken.Line;
        	desc.TokenCol = startToken.CharPositionInLine + 1;
    		AddToTree(desc);
    	}
    }
    
    /** Called when a 8b10b symbol name is found */
    private void FoundSymbolName(string symbol)
    {
    	if (symbol == null)
    		return;
    		
    	SymbolDescription desc = new SymbolDescription();
    	
    	string repValue = "";
    	// Coded names such as K28.5 are tried first, then identifier aliases. An optional + or -
    	// sets disparity to 1 or -1. Input that matches neither form is ignored without an error.
    	Match match = Regex.Match(symbol, "^([KD0-9\\.]+)([\\+-])?([nNsS][0-9]+)?$");
    	if (match.Success)
    	{
    		desc.SymbolName = match.Groups[1].Value;
    		if (match.Groups[2].Value == "+")
    			desc.Disparity = 1;
    		else if (match.Groups[2].Value == "-")
    			desc.Disparity = -1;
    		repValue = match.Groups[3].Value;
    	}
    	else
    	{
    		// The lazy quantifier with at least two characters means a trailing n or s followed by
    		// digits is read as the repetition suffix, not as part of the name.
    		match = Regex.Match(symbol, "^([_a-zA-Z][_a-zA-Z0-9]+?)([\\+-])?([nNsS][0-9]+)?$");
    		if (match.Success)
    		{
    			desc.SymbolName = match.Groups[1].Value;
    			if (match.Groups[2].Value == "+")
    				desc.Disparity = 1;
    			else if (match.Groups[2].Value == "-")
    				desc.Disparity = -1;
    			repValue = match.Groups[3].Value;
    		}
    		else
    			return;
    	}
    	
    	// Get simultaneous/repetitions
    	if (repValue.ToLower().StartsWith("n"))
    		desc.Repetitions = Int32.Parse(repValue.Substring(1), ParserCulture);
    	if (repValue.ToLower().StartsWith("s"))
    	{
    		desc.Simultaneous = true;
    		desc.Repetitions = Int32.Parse(repValue.Substring(1), ParserCulture);
    	}

    	if (desc.Repetitions < 1)
    		return;
    	
    	AddToTree(desc);
    }
    
    /** Called when a name alias for a pattern is found */
	private void FoundName(string name)
	{
		if (name == null)
			return;
		NameDescription desc = new NameDescription(name);
		AddToTree(desc);
	}
	
	/** Called when a data rate definition is found */
    private void FoundDataRateDefinition(string rate, IToken token)
    {
    	if (m_DataRates == null)
    		return;
    		
    	// StripUnitOff removes the bps unit and returns its multiplier. For example, if "2.5G"
    	// maps to a multiplier of 1e9, the stored rate is 2.5e9.
    	decimal mult = StripUnitOff(ref rate, "bps", token);
    	m_DataRates.Add(mult * ParseDecimal(rate));
    }
    
    /** Called when a block's datarate is set */
    private void FoundBlockDataRate(string rate, IToken token)
    {
    	if (m_CurrentBlock == null)
    		return;
    	if (m_DataRates == null || m_DataRates.Count == 0)
			m_DataRates.AddRange(m_DefaultDatarates);
		// Rate numbers in the script start at 1 and are stored as 0-based indices. For example
		// rate 1 becomes index 0, and it must be lower than the number of defined rates.
		int rateIndex = ParseInteger(rate) - 1;
		if (rateIndex < 0 || rateIndex >= m_DataRates.Count)
			throw new PlaintextScriptException("Script Parser", "Invalid data rate \"" + rate + "\"", token);
    	m_CurrentBlock.DataRate = rateIndex;
    }
    
    /** Create a new macro with the specified name based on the
     *  description list in m_BlockDescriptionStack */
    private void FoundMacroEnd(string macroName, IToken startToken)
    {
    	MacroDescription macro = new MacroDescription(macroName, m_Arguments);
    	macro.TokenLine = startToken.Line;
        macro.TokenCol = startToken.CharPositionInLine + 1;
		AddToTree(macro);
		// A new list starts for the next macro, because the finished macro still holds the old
		// one.
		m_Arguments = new List<MacroArgumentDescription>();
    }
    
    /** Add the name value argument combination to the current list of macro arguments */
    private void FoundMacroArgument(string name, string value)
    {
    	// Make macro argument description, replace starting '$' with '0x'
    	// if the value is a hex value
    	if (value.StartsWith("$"))
    		value = "0x" + value.Substring(1);
		m_Arguments.Add(new MacroArgumentDescription(name, value));
    }
    
    /** Called when a reference to a pattern file is found */
    private void FoundFileReference(string fileNameArg)
    {
    	// Remove quotes from file name
    	fileNameArg = fileNameArg.Trim(new char[] { '"' } );
    	AddToTree(new FileReferenceDescription(fileNameArg));
    }
    
    /** Called when a block reference within the current scope is found */
    private void FoundBlockReference(string referencedBlockName)
    {
    	AddToTree(new BlockReferenceDescription(referencedBlockName));
    }
    
    /** Called when a block is finished -- the description list on the description stack
     *  is put into a new block with the specified name, which is added to the 
     *  list of known blocks */
    private void FoundBlockEnd(string name, IToken token)
    {
    	if (m_CurrentBlock == null || m_Blocks == null)
    		return;
    		
    	// Make sure the name is not a pre-defined symbol name
    	if (IsValidSymbol(name))
    		throw new PlaintextScriptException("Script Parser", "The block name \"" + name + "\" cannot be used because it is a symbol name", token);

    	// Make sure the name is not been used by another pattern
		foreach (PatternBlock block in m_Blocks)
			if (block.Name == name)
				throw new PlaintextScriptException("Script Parser", "The block name \"" + name + "\" is already defined", token);
    		
    	// Apply name
    	m_CurrentBlock.Name = name;
    	
    	// If no rate specified, use highest rate specified globally
    	if (m_CurrentBlock.DataRate == -1)
    		m_CurrentBlock.DataRate = GetHighestDataRate();
    		
    	// Add to list of known patterns, and open scope for next
		m_Blocks.Add(m_CurrentBlock);
		// A fresh block opens at once, so the descriptions that follow go into the next block.
		m_CurrentBlock = new PatternBlock();
    	m_CurrentBlock.DataRate = -1;
    }

    /** Called when a multiblock is finished */
    private void FoundMultiBlockEnd()
    {
    	if (m_DefinedMultiBlockIndices == null)
    		return;
    	if (m_BlockDescriptionStack == null)
    		return;
    	// The indices used in this multiblock are dropped, so channel numbers may be reused in a
    	// sibling multiblock.
    	m_DefinedMultiBlockIndices.Pop();
    	AddToTree(m_BlockDescriptionStack.Pop());
    }
    
    /** Called when a multiblock is started */
    private void FoundMultiBlockStart()
    {
    	if (m_DefinedMultiBlockIndices == null)
    		return;
    	if (m_BlockDescriptionStack == null)
    		return;
    	m_DefinedMultiBlockIndices.Push(new List<int>());
    	m_BlockDescriptionStack.Push(new MultiblockContainerDescription());
    }
    
    /** Called when a multiblock index in a specified range is found */
    private void FoundMultiBlockChannelIndexRange(string range, IToken token)
    {
    	int startIndex = ParseInteger(range.Substring(0, range.IndexOf("-")));
    	int endIndex = ParseInteger(range.Substring(range.IndexOf("-") + 1));
    	if (startIndex > endIndex)
    		throw new PlaintextScriptException("Script Parser", "Invalid range: \"" + range + "\"", token);
    	// Each index is registered one by one, so a range that overlaps an earlier index fails
    	// like a single duplicate. "3-5" adds 3, 4 and 5.
    	for (int i = startIndex; i <= endIndex; i++)
    		FoundMultiBlockChannelIndex(i.ToString(), null);
    }

    /** Called when a multiblock index is found */
    private void FoundMultiBlockChannelIndex(string strIndex, IToken token)
    {
    	if (m_CurrentMultiBlockIndices == null)
    		return;
    	if (m_DefinedMultiBlockIndices == null || m_DefinedMultiBlockIndices.Count == 0)
    		return;
    	int index = ParseInteger(strIndex);

    	// Check that the index has not been defined for the current loop
    	// or on an outer loop
    	foreach (int x in m_CurrentMultiBlockIndices)
    		if (x == index)
    		{
    			if (index == -1)
    				throw new PlaintextScriptException("Script Parser", "Cannot multiply define the default multiblock channel", token);
    			else
    				throw new PlaintextScriptException("Script Parser", "Cannot multiply define multiblock channel \"" + strIndex + "\"", token);
    		}
    	List<int> list = m_DefinedMultiBlockIndices.Peek();
    	foreach (int x in list)
    		if (x == index)
    		{
    			if (index == -1)
    				throw new PlaintextScriptException("Script Parser", "Cannot multiply define the default multiblock channel", token);
    			else
    				throw new PlaintextScriptException("Script Parser", "Cannot multiply define multiblock channel \"" + strIndex + "\"", token);
    		}
    	m_CurrentMultiBlockIndices.Add(index);
    }

    /** Called when a multiblock channel list is started */
    private void FoundMultiBlockChannelStart()
    {
    	if (m_CurrentMultiBlockIndices == null)
    		return;
    	if (m_DefinedMultiBlockIndices == null)
    		return;
    	
    	// Add indices to multiblock channel description
    	MultiblockChannelsDescription desc = new MultiblockChannelsDescription();
    	
    	// Add current indices to set of defined indices for this loop level
    	List<int> list = m_DefinedMultiBlockIndices.Peek();
    	// The pending indices become used at this level before the list is cleared for the next
    	// channel group.
    	foreach (int x in m_CurrentMultiBlockIndices)
    		list.Add(x);
    	
    	desc.ChannelIndices.AddRange(m_CurrentMultiBlockIndices);
    	m_CurrentMultiBlockIndices.Clear();
    	m_BlockDescriptionStack.Push(desc);
    }
    
    /** Called when a multiblock channel list is ended */
    private void FoundMultiBlockChannelEnd()
    {
    	if (m_BlockDescriptionStack == null)
    		return;
    		
    	PatternBlockDescription desc = m_BlockDescriptionStack.Pop();
    	AddToTree(desc);
    }
    
    /** Called when a sequence step is found */
	private void FoundSequenceStep(string number, IToken numberToken, string block, IToken blockToken, string branchArgument, string argument1, string argument2, string argument3)
    {
    	if (m_SequenceSteps == null || m_Blocks == null)
    		return;

    	// If we are currently parsing the analyzer/trigger sequence, the following restrictions do *not* apply ...
    	if (!m_InAnalyzerSequence)
    	{
	    	// If we are in a generator sequence, only branchable sequences allow there to be steps after an infinite loop
	    	if (m_InfiniteLoopInGeneratorSequence)
	    	{
	    		if (!m_AllowBranching)
	    			throw new PlaintextScriptException("Script Parser", "Cannot place sequence step after infinite loop", numberToken);
	    	}
    	}
    	else
    	{
    		if (m_InfiniteLoopInAnalyzerSequence)
    			throw new PlaintextScriptException("Script Parser", "Cannot place analyzer sequence step after infinite loop", numberToken);
    	}

    	// Parse arguments
    	SequenceStepLoopE loopType = SequenceStepLoopE.Counted;
    	int loopCount = 1;
    	bool isSynced = false;
    	bool triggerOutLoop = false;
    	string branchCondition = null;
    	int branchTarget = 0;
    	
    	if (branchArgument != null)
    	{
    		Match branchMatch = Regex.Match(branchArgument, "^if\\s*\\(\\s*([_a-zA-Z][_a-zA-Z0-9]*)\\s*\\)\\s*(\\d+)?\\s*$");
    		if (!branchMatch.Success && branchMatch.Groups.Count >= 3)
    			throw new PlaintextScriptException("Script Parser", "Invalid branch condition in sequence step " + number.ToString(), numberToken);

    		branchCondition = branchMatch.Groups[1].Value;
    		// Without an explicit target number, the branch target is -1.
    		// ResolveImplicitBranchTargets replaces it later, after all steps are known.
    		if (String.IsNullOrEmpty(branchMatch.Groups[2].Value))
    			branchTarget = -1;
    		else
    			branchTarget = ParseInteger(branchMatch.Groups[2].Value);
    	}
    	
    	List<string> arguments = new List<string>();
    	if (!String.IsNullOrEmpty(argument1))
    		arguments.Add(argument1);
		if (!String.IsNullOrEmpty(argument2))
    		arguments.Add(argument2);
		if (!String.IsNullOrEmpty(argument3))
    		arguments.Add(argument3);
    		
    	// Only the first argument may set the loop type: manual break, loop until trigger, or a
    	// count. The trigger-out keyword and then the sync keyword may follow, only in that order.
    	// Any other token left over is reported as invalid.
    	if (arguments.Count > 0)
    	{
			if (arguments[0] == ManualBreakKeyword)
			{
				loopType = SequenceStepLoopE.Manual;
				arguments.RemoveAt(0);
			}
			else if (arguments[0] == LoopUntilTriggerKeyword || arguments[0] == LoopUntilTriggerAltKeyword)
			{
				loopType = SequenceStepLoopE.Triggered;
				arguments.RemoveAt(0);
			}
			else if (Regex.IsMatch(arguments[0], "^[0-9]+$"))
			{
	    		// The regex has already guaranteed digits, so only zero fails the following check.
	    		// For example "0" is rejected and "3" repeats three times.
	    		loopCount = ParseInteger(arguments[0] ?? "1");
	    		if (loopCount < 1)
        			throw new PlaintextScriptException("Script Parser", "Invalid argument in sequence step " + number.ToString(), numberToken);
    			arguments.RemoveAt(0);
			}
    	}
    	
    	if (arguments.Count > 0 && arguments[0] == TriggerOutLoopKeyword)
    	{
    		triggerOutLoop = true;
    		arguments.RemoveAt(0);
    	}
    	if (arguments.Count > 0 && arguments[0] == SyncBlockKeyword)
    	{
    		isSynced = true;
    		arguments.RemoveAt(0);
    	}
    	if (arguments.Count > 0)
    		throw new PlaintextScriptException("Script Parser", "Invalid argument \"" + arguments[0] + "\" in sequence step " + number.ToString(), numberToken);
    	

    	// Check step number monotonicity and uniqueness
    	int stepNumber = ParseInteger(number.Remove(number.Length - 1));
    	// Numbers are compared with every earlier step in both the generator and analyzer lists,
    	// because they share one list. Steps must strictly increase across the whole script, so
    	// 1,2,5 is accepted and 1,5,2 or 1,1 are rejected.
    	foreach (int n in m_SequenceNumbers)
    	{
    		if (stepNumber < n)
    			throw new PlaintextScriptException("Script Parser", "Non-monotonic step numbering in sequence step " + number.ToString(), numberToken);
    		if (stepNumber == n)
    			throw new PlaintextScriptException("Script Parser", "Duplicate step number sequence step " + number.ToString(), numberToken);
    	}

    	// Find block
    	for (int i = 0; i < m_Blocks.Count; i++)
    	{
    		PatternBlock pb = m_Blocks[i] as PatternBlock;
    		if (pb.Name == block)
    		{
    			// found block -- can create new element!
    			m_SequenceNumbers.Add(stepNumber);
    			// The block is stored by its index in m_Blocks, not by name. m_Blocks must
    			// therefore never be reordered after steps refer to it.
    			PatternSequenceStep elem = new PatternSequenceStep(stepNumber, i, loopType, loopCount, isSynced, triggerOutLoop, branchCondition, branchTarget);
    			
    			// Add to sequence list (or sequence list of analyzer sequence)
    			if (!m_InAnalyzerSequence)
    				m_SequenceSteps.Add(elem);
    			else
    				m_AnalyzerSequenceSteps.Add(elem);
    			return;
    		}
    	}
    	throw new PlaintextScriptException("Script Parser", "Undefined block \"" + block + "\" referenced in sequence step " + number.ToString(), blockToken);
    }
    
    /** Called when a LoopTo is found */
    private void FoundLoopTo(string number, IToken token, string loops)
    {
    	if (m_SequenceSteps == null || m_Blocks == null)
    		return;
    	SequenceStepLoopE loopType = SequenceStepLoopE.Infinite;
    	int loopCount = 1;
    	if (loops == ManualBreakKeyword)
    	{
			if (m_InAnalyzerSequence)
				throw new PlaintextScriptException("Script Parser", "Manual-break loops are not allwed in the analyzer sequence", token);
				
    		loopType = SequenceStepLoopE.Manual;
    	}
		else if (loops == LoopUntilTriggerKeyword || loops == LoopUntilTriggerAltKeyword)
		{
			if (m_InAnalyzerSequence)
				throw new PlaintextScriptException("Script Parser", "Triggered loops are not allwed in the analyzer sequence", token);
			
			loopType = SequenceStepLoopE.Triggered;
		}
    	else if (loops != null)
    	{
    		loopType = SequenceStepLoopE.Counted;
    		loopCount = ParseInteger(loops ?? "1");
    	}
    	
    	// Prevent more than one loop after an infinite loop
    	if (m_InAnalyzerSequence)
    	{
    		if (m_InfiniteLoopInAnalyzerSequence)
				throw new PlaintextScriptException("Script Parser", "Loop around or after infinite loop found in analyzer sequence", token);
			else if (loopType == SequenceStepLoopE.Infinite)
	    		m_InfiniteLoopInAnalyzerSequence = true;
    	}
    	else
    	{
    		// With branching allowed, the generator sequence may hold more loops after an infinite
    		// one. The analyzer sequence never allows this.
    		if (m_InfiniteLoopInGeneratorSequence && !m_AllowBranching)
				throw new PlaintextScriptException("Script Parser", "Loop around or after infinite loop found in sequence", token);
			else if (loopType == SequenceStepLoopE.Infinite)
	    		m_InfiniteLoopInGeneratorSequence = true;
    	}

    	if (loopCount < 1)
    		throw new PlaintextScriptException("Script Parser", "Invalid loop count in LoopTo", token);
    		
    	// Find step with matching step index
    	int startFindIndex = ParseInteger(number);
    	List<SequenceStep> sequence = m_SequenceSteps;
    	if (m_InAnalyzerSequence)
    		sequence = m_AnalyzerSequenceSteps;

    	for (int i = 0; i < sequence.Count; i++)
    	{
    		SequenceStep step = sequence[i] as SequenceStep;
    		
    		// Previous step or steps may already be loop steps, traverse those
    		// branches as well
    		while (step is LoopSequenceStep)
    		{
    			LoopSequenceStep loopStep = step as LoopSequenceStep;
    			
    			// This loop sequence is empty...
    			if (loopStep.SubSequence.Length < 1)
    				break;
    			
    			// Get first element of sub-sequence
    			step = loopStep.SubSequence[0];
    		}
    		
    		// Found step with matching step number?
    		if (step is PatternSequenceStep)
    		{
	    		PatternSequenceStep pstep = step as PatternSequenceStep;
    			if (pstep.OriginalStepNumber == startFindIndex)
    			{
    				// Replace all subsequent steps with loop sequence step
    				List<SequenceStep> loopedSteps = new List<SequenceStep>();
    				// Everything from the matched step to the end of the current list moves into
    				// one loop step, so a LoopTo always wraps a tail of the sequence. Earlier
    				// LoopTo wrappers inside that tail become nested loops. For example, steps
    				// 1,2,3 with LoopTo 2 become 1, Loop(2,3).
    				while (sequence.Count > i)
    				{
    					loopedSteps.Add(sequence[i]);
    					sequence.RemoveAt(i);
    				}
    				sequence.Add(new LoopSequenceStep(loopedSteps.ToArray(), loopType, loopCount));
    				return;
    			}
    		}
    	}
    	// Only the current list level is searched. A step number buried inside a loop other than
    	// at its first position cannot be a LoopTo target.
    	throw new PlaintextScriptException("Script Parser", "Invalid loop definition in sequence; step number " + startFindIndex + " not found in current loop level", token);
    }
    
    #endregion
}
}
