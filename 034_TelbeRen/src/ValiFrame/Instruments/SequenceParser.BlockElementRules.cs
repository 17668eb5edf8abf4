/*
 * Parses block elements, repetitions, raw data runs, macro calls with their arguments, and
 * sequence items, as recursive-descent methods of the partial SequenceParser built on the ANTLR
 * runtime. Each method matches one rule by looking ahead one or two tokens, or by asking dfa25 in
 * blockelement's case, then calls the sub-rules it chose and reports what it recognised through
 * the class's Found... callback methods. All methods share the parser's token stream and its state
 * object. While state.backtracking is above zero the parse is speculative: errors set state.failed
 * instead of throwing and no callback runs, so every caller checks state.failed right after each
 * sub-rule. Many choices also depend on predicates such as IsValidSymbol, CheckTokenSeparation,
 * IsBlockDefined and SupportLegacyHexInt, so the same token kind can lead to different rules
 * depending on its text or context.
 */
using Antlr.Runtime;

namespace  TelbeRen.ValiFrame.Instruments 
{
public partial class SequenceParser : Parser
{
    /// <summary>
    /// Matches exactly one NAME token and, outside speculative parsing, hands its text to
    /// FoundName; there is no lookahead decision, so any other token type makes Match report a
    /// mismatch.
    /// </summary>
    public void compoundargname() //throws RecognitionException [1]
    {   
        IToken NAME165 = null;

        try 
    	{
            // Sequence.g:299:5: ( NAME )
            // Sequence.g:307:9: NAME
            {
            	// During backtracking, a mismatch makes Match set state.failed and return instead
            	// of throwing, and the early return keeps the callback from running for a token
            	// that was never matched.
            	NAME165=(IToken)Match(input,NAME,FOLLOW_NAME_in_compoundargname561); if (state.failed) return ;
            	// Callbacks run only when state.backtracking is zero, so a speculative pass
            	// through this rule leaves no side effects; the same guard sits in front of every
            	// Found... call in this file.
            	if ( (state.backtracking==0) )
            	{ 
            	          // The null check passes null to FoundName if Match produced no token.
            	          FoundName(NAME165 != null ? NAME165.Text : null);
            	      
            	}

            }

        }
        catch (RecognitionException e) 
    	{
            // Recognition errors go straight back to the caller; this rule does no recovery of its
            // own.
            throw e;
        }
        finally 
    	{
        }
        return ;
    }

    /// <summary>
    /// Parses exactly one block element, choosing among six forms with the prediction from dfa25,
    /// which may look past the first token to tell them apart. Each branch pushes the follow set
    /// for its sub-rule, calls the sub-rule, then pops the set with state._fsp--. The push and the
    /// pop must stay paired, or error recovery consults a wrong follow stack. Because repetition
    /// calls this rule for every element in its list, and repetition is one of the six choices
    /// here, repetitions can nest through this method.
    /// </summary>
    public void blockelement() //throws RecognitionException [1]
    {   
        try 
    	{
            int alt2 = 6;

            // The starting value 6 is only a placeholder; the alternative number returned by
            // Predict selects the case below.
            alt2 = dfa25.Predict(input);
            switch (alt2) 
            {
            	case 1 :
            	    // Sequence.g:392:9: fileref
            	    {
            	    	// The pushed follow set tells error recovery inside fileref which tokens
            	    	// may legally come after this element.
            	    	PushFollow(FOLLOW_fileref_in_blockelement584);
            	    	fileref();
            	    	state._fsp--;
            	    	// If the sub-rule failed while backtracking, the method returns at once
            	    	// and state.failed is still set, so the caller sees the failure as well.
            	    	if (state.failed) return ;

            	    }
            	    break;
            	case 2 :
            	    // Sequence.g:397:9: blockref
            	    {
            	    	PushFollow(FOLLOW_blockref_in_blockelement588);
            	    	blockref();
            	    	state._fsp--;
            	    	if (state.failed) return ;

            	    }
            	    break;
            	case 3 :
            	    // Sequence.g:402:9: rawpatterns
            	    {
            	    	PushFollow(FOLLOW_rawpatterns_in_blockelement592);
            	    	rawpatterns();
            	    	state._fsp--;
            	    	if (state.failed) return ;

            	    }
            	    break;
            	case 4 :
            	    // Sequence.g:407:9: macro
            	    {
            	    	PushFollow(FOLLOW_macro_in_blockelement596);
            	    	macro();
            	    	state._fsp--;
            	    	if (state.failed) return ;

            	    }
            	    break;
            	case 5 :
            	    // Sequence.g:412:9: repetition
            	    {
            	    	PushFollow(FOLLOW_repetition_in_blockelement600);
            	    	repetition();
            	    	state._fsp--;
            	    	if (state.failed) return ;

            	    }
            	    break;
            	case 6 :
            	    // Sequence.g:417:9: multiblock
            	    {
            	    	PushFollow(FOLLOW_multiblock_in_blockelement604);
            	    	multiblock();
            	    	state._fsp--;
            	    	if (state.failed) return ;

            	    }
            	    break;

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

    /// <summary>
    /// Parses AT followed by an integer and reports the integer to FoundBlockDataRate as both its
    /// source text and its first token. The text is taken from the token stream between the Start
    /// and Stop tokens returned by the integer rule, so an integer made of several tokens arrives
    /// as one string.
    /// </summary>
    public void datarateref() //throws RecognitionException [1]
    {   
        integer_return integer166 = default(integer_return);

        try 
    	{
            // Sequence.g:436:5: ( AT integer )
            // Sequence.g:437:9: AT integer
            {
            	// The AT token is consumed and discarded; only the integer reaches the callback.
            	Match(input,AT,FOLLOW_AT_in_datarateref613); if (state.failed) return ;
            	PushFollow(FOLLOW_integer_in_datarateref615);
            	integer166 = integer();
            	state._fsp--;
            	if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{ 
            	          // The Start token is passed together with the text, which gives the
            	          // callback the token's line and column.
            	          FoundBlockDataRate((integer166 != null ? input.ToString((IToken)(integer166.Start),(IToken)(integer166.Stop)) : null), (integer166 != null ? ((IToken)integer166.Start) : null));
            	      
            	}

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

    /// <summary>
    /// Accepts a block name only if IsBlockDefined approves the text of the next token, and checks
    /// this before anything is consumed; on success the full block name text goes to
    /// FoundBlockReference. If IsBlockDefined rejects the text, a normal parse throws
    /// FailedPredicateException naming this rule, while a speculative parse sets state.failed and
    /// returns without consuming input.
    /// </summary>
    public void blockref() //throws RecognitionException [1]
    {   
        blockname_return blockname167 = default(blockname_return);

        try 
    	{
            // Sequence.g:442:5: ({...}? blockname )
            // Sequence.g:446:9: {...}? blockname
            {
            	// The predicate sees only input.LT(1), the first token of blockname, even if
            	// blockname goes on to consume more tokens.
            	if ( !((IsBlockDefined(input.LT(1).Text))) ) 
            	{
            	    // While backtracking, a false predicate is a quiet failure, so the speculation
            	    // can try another path; only a real parse throws.
            	    if ( state.backtracking > 0 ) {state.failed = true; return ;}
            	    throw new FailedPredicateException(input, "blockref", " IsBlockDefined(input.LT(1).Text) ");
            	}
            	PushFollow(FOLLOW_blockname_in_blockref633);
            	blockname167 = blockname();
            	state._fsp--;
            	if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{ 
            	          FoundBlockReference((blockname167 != null ? input.ToString((IToken)(blockname167.Start),(IToken)(blockname167.Stop)) : null)); 
            	      
            	}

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

    /// <summary>
    /// Parses a count, then LCPAREN, then one or more block elements separated by COMMA, then
    /// RCPAREN. The count rule fires FoundRepetitionBlockStart before any element is parsed, the
    /// elements fire their own callbacks in source order, and FoundRepetitionBlockEnd fires only
    /// after RCPAREN matches, so listeners see start, elements and end in that order. Example:
    /// count, LCPAREN, fileref, COMMA, macro, RCPAREN yields the repetition start, the file
    /// reference, the macro end, then the repetition end. If any element fails, the end callback is
    /// never reached.
    /// </summary>
    public void repetition() //throws RecognitionException [1]
    {   
        try 
    	{
            // Sequence.g:454:5: ( repetitioncount LCPAREN blockelement ( COMMA blockelement )* RCPAREN )
            // Sequence.g:455:9: repetitioncount LCPAREN blockelement ( COMMA blockelement )* RCPAREN
            {
            	PushFollow(FOLLOW_repetitioncount_in_repetition647);
            	repetitioncount();
            	state._fsp--;
            	if (state.failed) return ;
            	Match(input,LCPAREN,FOLLOW_LCPAREN_in_repetition649); if (state.failed) return ;
            	PushFollow(FOLLOW_blockelement_in_repetition651);
            	// At least one element is required, because this call comes before the loop; an
            	// empty pair of braces therefore fails inside blockelement.
            	blockelement();
            	state._fsp--;
            	if (state.failed) return ;
            	// Sequence.g:456:11: ( COMMA blockelement )*
            	while (true) 
            	{
            	    // One token of lookahead drives the loop: a COMMA means another element
            	    // follows, and any other token ends the list, which must then be RCPAREN.
            	    int alt3 = 2;
            	    int LA3_0 = input.LA(1);

            	    if ( (LA3_0 == COMMA) )
            	    {
            	        alt3 = 1;
            	    }

            	    if ( alt3 != 1 ) break;

            	    // Sequence.g:457:13: COMMA blockelement
            	    Match(input,COMMA,FOLLOW_COMMA_in_repetition654); if (state.failed) return ;
            	    // Once a COMMA is matched, blockelement is called without any further check,
            	    // so the list cannot end on a COMMA.
            	    PushFollow(FOLLOW_blockelement_in_repetition656);
            	    blockelement();
            	    state._fsp--;
            	    if (state.failed) return ;
            	}

            	Match(input,RCPAREN,FOLLOW_RCPAREN_in_repetition660); if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{ 
            	          FoundRepetitionBlockEnd();
            	      
            	}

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

    /// <summary>
    /// Parses an integer and passes its source text to FoundRepetitionBlockStart. Since this runs
    /// as the first step of repetition, the start callback has already fired before LCPAREN is
    /// matched; a valid count followed by a missing LCPAREN therefore reports a start that never
    /// gets a matching end.
    /// </summary>
    public void repetitioncount() //throws RecognitionException [1]
    {   
        integer_return integer168 = default(integer_return);

        try 
    	{
            // Sequence.g:477:5: ( integer )
            // Sequence.g:481:9: integer
            {
            	PushFollow(FOLLOW_integer_in_repetitioncount674);
            	integer168 = integer();
            	state._fsp--;
            	if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{ 
            	          FoundRepetitionBlockStart(((integer168 != null) ? input.ToString(((IToken)(integer168.Start)), ((IToken)(integer168.Stop))) : null));
            	      
            	}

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

    /// <summary>
    /// Consumes one FILENAME token and reports its text, exactly as the token holds it, to
    /// FoundFileReference.
    /// </summary>
    public void fileref() //throws RecognitionException [1]
    {   
        IToken FILENAME169 = null;

        try 
    	{
            // Sequence.g:491:5: ( FILENAME )
            // Sequence.g:501:9: FILENAME
            {
            	FILENAME169=(IToken)Match(input,FILENAME,FOLLOW_FILENAME_in_fileref689); if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{ 
            	          FoundFileReference((FILENAME169 != null ? FILENAME169.Text : null));
            	      
            	}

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

    /// <summary>
    /// Parses a run of raw data items, each of them a pattern or a symbol. The first item is
    /// required, and each further item is taken only while CheckTokenSeparation(input) holds for
    /// the next token. Whether a token becomes a pattern or a symbol is decided here, not in the
    /// sub-rules. SYMBOL tokens and NAME tokens approved by IsValidSymbol become symbols, UINT and
    /// the hex or binary kinds become patterns, and a SHORTHEXALPHA token becomes a symbol exactly
    /// when IsValidSymbol accepts its text. The run ends at the first token that fails these
    /// checks, and that token is left for the caller.
    /// </summary>
    public void rawpatterns() //throws RecognitionException [1]
    {   
        try 
    	{
            // ( rawpattern | rawsymbol ) ( {...}? ( rawpattern | rawsymbol ) )*
            int alt6 = 2;

            // Range tests such as LONGHEX..BINPAT depend on the numeric order of the token type
            // constants; renumbering tokens changes which kinds fall inside these ranges.
            int LA6_0 = input.LA(1);

            if ( (LA6_0 == UINT || (LA6_0 >= LONGHEX && LA6_0 <= BINPAT)) )
            {
                alt6 = 1;
            }
            else if ( (LA6_0 == SHORTHEXALPHA) )
            {
                // A SHORTHEXALPHA token could be either a hex pattern or a symbol name, and
                // IsValidSymbol on its text settles the question: text it accepts goes to
                // rawsymbol, and any other text goes to rawpattern.
                int LA6_2 = input.LA(2);

                if ( (!(IsValidSymbol(input.LT(1).Text))) )
                {
                    alt6 = 1;
                }
                else if ( (IsValidSymbol(input.LT(1).Text)) )
                {
                    alt6 = 2;
                }
                else 
                {
                    if ( state.backtracking > 0 ) {state.failed = true; return ;}
                    NoViableAltException nvae_d6s2 =
                        new NoViableAltException("", 27, 2, input);

                    throw nvae_d6s2;
                }
            }
            else if ( (LA6_0 == NAME && IsValidSymbol(input.LT(1).Text)) )
            {
                alt6 = 2;
            }
            else if ( (LA6_0 == SYMBOL) )
            {
                alt6 = 2;
            }
            else 
            {
                // No raw item can start at this token: a normal parse throws NoViableAltException,
                // while a speculative parse only marks the failure.
                if ( state.backtracking > 0 ) {state.failed = true; return ;}
                NoViableAltException nvae_d6s0 =
                    new NoViableAltException("", 27, 0, input);

                throw nvae_d6s0;
            }
            switch (alt6) 
            {
            	case 1 :
            	    {
            	    	PushFollow(FOLLOW_rawpattern_in_rawpatterns704);
            	    	rawpattern();
            	    	state._fsp--;
            	    	if (state.failed) return ;

            	    }
            	    break;
            	case 2 :
            	    {
            	    	PushFollow(FOLLOW_rawsymbol_in_rawpatterns706);
            	    	rawsymbol();
            	    	state._fsp--;
            	    	if (state.failed) return ;

            	    }
            	    break;

            }
            // ( {...}? ( rawpattern | rawsymbol ) )*
            while (true) 
            {
                // Each pass first decides whether another item follows. The token must be one of
                // the raw item kinds, and CheckTokenSeparation(input) must hold; otherwise the
                // loop ends quietly and the items already parsed form the run. Example: pattern,
                // then a second pattern token for which the separation check is false, ends the
                // run after one item.
                int alt4 = 2;
                int LA4_0 = input.LA(1);

                if ( (LA4_0 == LONGHEX && CheckTokenSeparation(input)) )
                {
                    alt4 = 1;
                }
                else if ( (LA4_0 == SHORTHEXALPHA && ((CheckTokenSeparation(input) && IsValidSymbol(input.LT(1).Text)) || CheckTokenSeparation(input))) )
                {
                    alt4 = 1;
                }
                else if ( ((LA4_0 == UINT || (LA4_0 >= SHORTHEXNUM && LA4_0 <= BINPAT)) && CheckTokenSeparation(input)) )
                {
                    alt4 = 1;
                }
                else if ( (LA4_0 == NAME && CheckTokenSeparation(input) && IsValidSymbol(input.LT(1).Text)) )
                {
                    alt4 = 1;
                }
                else if ( (LA4_0 == SYMBOL && CheckTokenSeparation(input)) )
                {
                    alt4 = 1;
                }

                if ( alt4 != 1 ) break;

                // The separation predicate is evaluated again just before the item is consumed; if
                // it is false, a normal parse throws FailedPredicateException and a speculative
                // one sets state.failed.
                if ( !((CheckTokenSeparation(input))) ) 
                {
                    if ( state.backtracking > 0 ) {state.failed = true; return ;}
                    throw new FailedPredicateException(input, "rawpatterns", "CheckTokenSeparation(input)");
                }

                // The next item is classified as a pattern or a symbol by the same rules as the
                // first item.
                int alt5 = 2;
                int LA5_0 = input.LA(1);

                if ( (LA5_0 == UINT || (LA5_0 >= LONGHEX && LA5_0 <= BINPAT)) )
                {
                    alt5 = 1;
                }
                else if ( (LA5_0 == SHORTHEXALPHA) )
                {
                    int LA5_2 = input.LA(2);

                    if ( (!(IsValidSymbol(input.LT(1).Text))) )
                    {
                        alt5 = 1;
                    }
                    else if ( (IsValidSymbol(input.LT(1).Text)) )
                    {
                        alt5 = 2;
                    }
                    else 
                    {
                        if ( state.backtracking > 0 ) {state.failed = true; return ;}
                        NoViableAltException nvae_d5s2 =
                            new NoViableAltException("", 28, 2, input);

                        throw nvae_d5s2;
                    }
                }
                else if ( (LA5_0 == NAME && IsValidSymbol(input.LT(1).Text)) )
                {
                    alt5 = 2;
                }
                else if ( (LA5_0 == SYMBOL) )
                {
                    alt5 = 2;
                }
                else 
                {
                    if ( state.backtracking > 0 ) {state.failed = true; return ;}
                    NoViableAltException nvae_d5s0 =
                        new NoViableAltException("", 28, 0, input);

                    throw nvae_d5s0;
                }
                switch (alt5) 
                {
                	case 1 :
                	    {
                	    	PushFollow(FOLLOW_rawpattern_in_rawpatterns713);
                	    	rawpattern();
                	    	state._fsp--;
                	    	if (state.failed) return ;

                	    }
                	    break;
                	case 2 :
                	    {
                	    	PushFollow(FOLLOW_rawsymbol_in_rawpatterns715);
                	    	rawsymbol();
                	    	state._fsp--;
                	    	if (state.failed) return ;

                	    }
                	    break;

                }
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

    /// <summary>
    /// Parses a pattern and reports its full source text, together with its first token, to
    /// FoundRawData.
    /// </summary>
    public void rawpattern() //throws RecognitionException [1]
    {   
        pattern_return pattern170 = default(pattern_return);

        try 
    	{
            // Sequence.g:582:5: ( pattern )
            // Sequence.g:598:9: pattern
            {
            	PushFollow(FOLLOW_pattern_in_rawpattern727);
            	pattern170 = pattern();
            	state._fsp--;
            	if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{ 
            	          FoundRawData((pattern170 != null ? input.ToString((IToken)(pattern170.Start),(IToken)(pattern170.Stop)) : null), (pattern170 != null ? ((IToken)pattern170.Start) : null));
            	      
            	}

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

    /// <summary>
    /// Parses a symbol and reports only its text, with no token, to FoundSymbolName.
    /// </summary>
    public void rawsymbol() //throws RecognitionException [1]
    {   
        symbol_return symbol171 = default(symbol_return);

        try 
    	{
            // Sequence.g:613:5: ( symbol )
            // Sequence.g:633:8: symbol
            {
            	PushFollow(FOLLOW_symbol_in_rawsymbol741);
            	symbol171 = symbol();
            	state._fsp--;
            	if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{ 
            	          FoundSymbolName((symbol171 != null ? input.ToString((IToken)(symbol171.Start),(IToken)(symbol171.Stop)) : null));
            	      
            	}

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

    /// <summary>
    /// Parses a macro call: macroname, LPAREN, an optional comma-separated argument list, then
    /// RPAREN. Each argument reports itself through FoundMacroArgument as soon as it is parsed.
    /// FoundMacroEnd, which receives the macro name text and its first token, fires last, after
    /// RPAREN, so a listener receives every argument before it learns that the call is complete.
    /// For an empty list, LPAREN followed directly by RPAREN, no argument callback fires and only
    /// FoundMacroEnd is reported.
    /// </summary>
    public void macro() //throws RecognitionException [1]
    {   
        macroname_return macroname172 = default(macroname_return);

        try 
    	{
            // ( macroname LPAREN ( macroarg ( COMMA macroarg )* )? RPAREN )
            {
            	PushFollow(FOLLOW_macroname_in_macro758);
            	macroname172 = macroname();
            	state._fsp--;
            	if (state.failed) return ;
            	Match(input,LPAREN,FOLLOW_LPAREN_in_macro760); if (state.failed) return ;
            	// ( macroarg ( COMMA macroarg )* )?
            	int alt9 = 2;
            	// The argument list is entered only if the next token can start an argument, and
            	// OLDHEXINT counts only when SupportLegacyHexInt() returns true; if no test
            	// matches, the list is skipped and RPAREN must come next.
            	int LA9_0 = input.LA(1);

            	if ( (LA9_0 == NAME || LA9_0 == FILENAME || (LA9_0 >= ANYDATA && LA9_0 <= UINT)) )
            	{
            	    alt9 = 1;
            	}
            	else if ( (LA9_0 == OLDHEXINT && SupportLegacyHexInt()) )
            	{
            	    alt9 = 1;
            	}
            	else if ( ((LA9_0 >= SINT && LA9_0 <= SHORTHEXALPHA) || (LA9_0 >= SYMBOL && LA9_0 <= BINPAT)) )
            	{
            	    alt9 = 1;
            	}

            	if ( alt9 == 1 )
            	{
            	    PushFollow(FOLLOW_macroarg_in_macro763);
            	    macroarg();
            	    state._fsp--;
            	    if (state.failed) return ;

            	    // ( COMMA macroarg )*
            	    while (true) 
            	    {
            	        // A COMMA always commits to another argument, so the token after it must
            	        // parse as a macroarg.
            	        int alt10 = 2;
            	        int LA10_0 = input.LA(1);

            	        if ( (LA10_0 == COMMA) )
            	        {
            	            alt10 = 1;
            	        }

            	        if ( alt10 != 1 ) break;

            	        Match(input,COMMA,FOLLOW_COMMA_in_macro766); if (state.failed) return ;
            	        PushFollow(FOLLOW_macroarg_in_macro768);
            	        macroarg();
            	        state._fsp--;
            	        if (state.failed) return ;
            	    }
            	}

            	Match(input,RPAREN,FOLLOW_RPAREN_in_macro775); if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{ 
            	          // The name passed here is the text of the whole macroname span, read
            	          // after the arguments have been consumed; reading it this late is
            	          // possible because the span's Start and Stop were already fixed when
            	          // macroname returned.
            	          FoundMacroEnd((macroname172 != null ? input.ToString((IToken)(macroname172.Start),(IToken)(macroname172.Stop)) : null), (macroname172 != null ? ((IToken)macroname172.Start) : null));
            	      
            	}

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

    /// <summary>
    /// Decides between a plain value and a name=value argument by looking two tokens ahead. A NAME
    /// or SHORTHEXALPHA followed by EQUALS is a named argument; the same token followed by COMMA or
    /// RPAREN is a plain one. Examples: NAME, EQUALS, UINT is a named argument, and NAME, COMMA is
    /// a plain argument made of that name alone. Every other starting token can only begin a plain
    /// value.
    /// </summary>
    public void macroarg() //throws RecognitionException [1]
    {   
        try 
    	{
            // Sequence.g:676:5: ( plainmacroarg | namedmacroarg )
            int alt11 = 2;

            int LA11_0 = input.LA(1);

            if ( (LA11_0 == NAME) )
            {
                int LA11_1 = input.LA(2);

                // A NAME directly before COMMA or RPAREN is a complete plain argument by itself.
                if ( (LA11_1 == COMMA || LA11_1 == RPAREN) )
                {
                    alt11 = 1;
                }
                else if ( (LA11_1 == EQUALS) )
                {
                    alt11 = 2;
                }
                else if ( (LA11_1 == NAME || LA11_1 == UINT || LA11_1 == SHORTHEXALPHA || (LA11_1 >= SYMBOL && LA11_1 <= BINPAT)) )
                {
                    if ( (IsValidSymbol(input.LT(1).Text)) )
                    {
                        alt11 = 1;
                    }
                    else 
                    {
                        if ( state.backtracking > 0 ) {state.failed = true; return ;}
                        NoViableAltException nvae_d11s1 =
                            new NoViableAltException("", 32, 1, input);

                        throw nvae_d11s1;
                    }
                }
                else 
                {
                    if ( state.backtracking > 0 ) {state.failed = true; return ;}
                    NoViableAltException nvae_d11s1 =
                        new NoViableAltException("", 32, 1, input);

                    throw nvae_d11s1;
                }
            }
            else if ( (LA11_0 == FILENAME || (LA11_0 >= ANYDATA && LA11_0 <= UINT)) )
            {
                alt11 = 1;
            }
            else if ( (LA11_0 == OLDHEXINT && SupportLegacyHexInt()) )
            {
                alt11 = 1;
            }
            else if ( (LA11_0 == SHORTHEXALPHA) )
            {
                int LA11_4 = input.LA(2);

                // After SHORTHEXALPHA, the RPAREN..NAME range relies on the order of the token
                // constants, just like the other range tests.
                if ( (LA11_4 == COMMA || (LA11_4 >= RPAREN && LA11_4 <= NAME) || LA11_4 == UINT || LA11_4 == SHORTHEXALPHA || (LA11_4 >= SYMBOL && LA11_4 <= BINPAT)) )
                {
                    alt11 = 1;
                }
                else if ( (LA11_4 == EQUALS) )
                {
                    alt11 = 2;
                }
                else 
                {
                    if ( state.backtracking > 0 ) {state.failed = true; return ;}
                    NoViableAltException nvae_d11s4 =
                        new NoViableAltException("", 32, 4, input);

                    throw nvae_d11s4;
                }
            }
            else if ( ((LA11_0 >= SINT && LA11_0 <= FLOAT) || (LA11_0 >= SYMBOL && LA11_0 <= BINPAT)) )
            {
                alt11 = 1;
            }
            else 
            {
                if ( state.backtracking > 0 ) {state.failed = true; return ;}
                NoViableAltException nvae_d11s0 =
                    new NoViableAltException("", 32, 0, input);

                throw nvae_d11s0;
            }
            switch (alt11) 
            {
            	case 1 :
            	    // Sequence.g:677:9: plainmacroarg
            	    {
            	    	PushFollow(FOLLOW_plainmacroarg_in_macroarg789);
            	    	plainmacroarg();
            	    	state._fsp--;
            	    	if (state.failed) return ;

            	    }
            	    break;
            	case 2 :
            	    // Sequence.g:682:9: namedmacroarg
            	    {
            	    	PushFollow(FOLLOW_namedmacroarg_in_macroarg791);
            	    	namedmacroarg();
            	    	state._fsp--;
            	    	if (state.failed) return ;

            	    }
            	    break;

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

    /// <summary>
    /// Parses a value that has no name and reports it as FoundMacroArgument with null as the name
    /// and the value's source text as the value.
    /// </summary>
    public void plainmacroarg() //throws RecognitionException [1]
    {   
        macroargvalue_return macroargvalue173 = default(macroargvalue_return);

        try 
    	{
            // Sequence.g:687:5: ( macroargvalue )
            // Sequence.g:708:9: macroargvalue
            {
            	PushFollow(FOLLOW_macroargvalue_in_plainmacroarg800);
            	macroargvalue173 = macroargvalue();
            	state._fsp--;
            	if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{ 
            	          FoundMacroArgument(null, (macroargvalue173 != null ? input.ToString((IToken)(macroargvalue173.Start),(IToken)(macroargvalue173.Stop)) : null) );
            	      
            	}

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

    /// <summary>
    /// Parses macroargname, EQUALS and macroargvalue, then reports both texts to
    /// FoundMacroArgument; the EQUALS token belongs to neither text. The callback fires only after
    /// the value has parsed, so a name and EQUALS followed by a bad value report nothing.
    /// </summary>
    public void namedmacroarg() //throws RecognitionException [1]
    {   
        macroargname_return macroargname174 = default(macroargname_return);

        macroargvalue_return macroargvalue175 = default(macroargvalue_return);

        try 
    	{
            // Sequence.g:713:5: ( macroargname EQUALS macroargvalue )
            // Sequence.g:726:9: macroargname EQUALS macroargvalue
            {
            	PushFollow(FOLLOW_macroargname_in_namedmacroarg814);
            	macroargname174 = macroargname();
            	state._fsp--;
            	if (state.failed) return ;
            	Match(input,EQUALS,FOLLOW_EQUALS_in_namedmacroarg816); if (state.failed) return ;
            	PushFollow(FOLLOW_macroargvalue_in_namedmacroarg818);
            	macroargvalue175 = macroargvalue();
            	state._fsp--;
            	if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{ 
            	          FoundMacroArgument((macroargname174 != null ? input.ToString((IToken)(macroargname174.Start),(IToken)(macroargname174.Stop)) : null), (macroargvalue175 != null ? input.ToString((IToken)(macroargvalue175.Start),(IToken)(macroargvalue175.Stop)) : null)); 
            	      
            	}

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

    /// <summary>
    /// Parses one macro argument value and returns its token span. Start is set to the first
    /// lookahead token before any matching, and Stop is set to the last consumed token afterwards,
    /// so callers turn the span back into source text with input.ToString(Start, Stop). The value
    /// can be a bare NAME, a number through fpoint, a FILENAME, an ANYDATA token, a legacy hex
    /// integer, or a run of symbols and patterns.
    /// </summary>
    public macroargvalue_return macroargvalue() //throws RecognitionException [1]
    {   
        macroargvalue_return retval = new macroargvalue_return();
        // Start is recorded before the decision, so it covers whichever alternative is chosen.
        retval.Start = input.LT(1);

        try 
    	{
            // Sequence.g:731:5: ( NAME | fpoint | FILENAME | ANYDATA | oldhexint | rawdataarg )
            int alt12 = 6;
            int LA12_0 = input.LA(1);

            if ( (LA12_0 == NAME) )
            {
                int LA12_1 = input.LA(2);

                // A NAME that IsValidSymbol rejects is taken as a bare name. A NAME it accepts
                // starts a raw data run, which may go on to absorb following symbol and pattern
                // tokens; for example, an accepted NAME followed by UINT can become a single value
                // covering both tokens.
                if ( (!(IsValidSymbol(input.LT(1).Text))) )
                {
                    alt12 = 1;
                }
                else if ( (IsValidSymbol(input.LT(1).Text)) )
                {
                    alt12 = 6;
                }
                else 
                {
                    if ( state.backtracking > 0 ) {state.failed = true; return retval;}
                    NoViableAltException nvae_d12s1 =
                        new NoViableAltException("", 33, 1, input);

                    throw nvae_d12s1;
                }
            }
            else if ( (LA12_0 == UINT) )
            {
                // For UINT, the choice depends on synpred1_Sequence: if that syntactic predicate
                // succeeds the token is parsed through fpoint, and otherwise it is parsed as raw
                // data.
                int LA12_2 = input.LA(2);

                if ( (synpred1_Sequence()) )
                {
                    alt12 = 2;
                }
                else 
                {
                    alt12 = 6;
                }
            }
            else if ( (LA12_0 == FILENAME) )
            {
                alt12 = 3;
            }
            else if ( (LA12_0 == ANYDATA) )
            {
                alt12 = 4;
            }
            else if ( (LA12_0 == OLDHEXINT && SupportLegacyHexInt()) )
            {
                alt12 = 5;
            }
            else if ( (LA12_0 == SHORTHEXALPHA || (LA12_0 >= SYMBOL && LA12_0 <= BINPAT)) )
            {
                alt12 = 6;
            }
            else if ( ((LA12_0 >= SINT && LA12_0 <= FLOAT) && synpred1_Sequence()) )
            {
                alt12 = 2;
            }
            else 
            {
                if ( state.backtracking > 0 ) {state.failed = true; return retval;}
                NoViableAltException nvae_d12s0 =
                    new NoViableAltException("", 33, 0, input);

                throw nvae_d12s0;
            }

            switch (alt12) 
            {
            	case 1 :
            	    // Sequence.g:732:9: NAME
            	    {
            	    	Match(input,NAME,FOLLOW_NAME_in_macroargvalue832); if (state.failed) return retval;

            	    }
            	    break;
            	case 2 :
            	    // Sequence.g:737:9: fpoint
            	    {
            	    	PushFollow(FOLLOW_fpoint_in_macroargvalue843);
            	    	fpoint();
            	    	state._fsp--;
            	    	if (state.failed) return retval;

            	    }
            	    break;
            	case 3 :
            	    // Sequence.g:742:9: FILENAME
            	    {
            	    	Match(input,FILENAME,FOLLOW_FILENAME_in_macroargvalue848); if (state.failed) return retval;

            	    }
            	    break;
            	case 4 :
            	    // Sequence.g:747:9: ANYDATA
            	    {
            	    	Match(input,ANYDATA,FOLLOW_ANYDATA_in_macroargvalue852); if (state.failed) return retval;

            	    }
            	    break;
            	case 5 :
            	    // Sequence.g:752:9: oldhexint
            	    {
            	    	PushFollow(FOLLOW_oldhexint_in_macroargvalue856);
            	    	oldhexint();
            	    	state._fsp--;
            	    	if (state.failed) return retval;

            	    }
            	    break;
            	case 6 :
            	    // Sequence.g:757:9: rawdataarg
            	    {
            	    	PushFollow(FOLLOW_rawdataarg_in_macroargvalue860);
            	    	rawdataarg();
            	    	state._fsp--;
            	    	if (state.failed) return retval;

            	    }
            	    break;

            }
            // LT(-1) is the last consumed token, so Stop marks the end of the span; if the method
            // returns early after a failure, Stop is left unset.
            retval.Stop = input.LT(-1);

        }
        catch (RecognitionException e) 
    	{
            throw e;
        }
        finally 
    	{
        }
        return retval;
    }

    /// <summary>
    /// Parses one or more items, each a symbol or a pattern, and stops at the first token that
    /// cannot start either. The counter cnt13 enforces the at-least-one rule: if no item can start
    /// on the first pass, a normal parse throws EarlyExitException and a speculative one sets
    /// state.failed. Unlike rawpatterns, there is no separation check between items, so adjacent
    /// tokens keep being absorbed while their kinds fit.
    /// </summary>
    public void rawdataarg() //throws RecognitionException [1]
    {   
        try 
    	{
            // Sequence.g:762:5: ( ( symbol | pattern )+ )
            // Sequence.g:777:9: ( symbol | pattern )+
            {
            	// Sequence.g:777:9: ( symbol | pattern )+
            	int cnt13 = 0;
            	while (true) 
            	{
            	    int alt13 = 3;
            	    int LA13_0 = input.LA(1);

            	    if ( (LA13_0 == SHORTHEXALPHA) )
            	    {
            	        int LA13_2 = input.LA(2);

            	        // SHORTHEXALPHA is a symbol when IsValidSymbol accepts its text and a
            	        // pattern otherwise, so this token kind never ends the run.
            	        if ( (IsValidSymbol(input.LT(1).Text)) )
            	        {
            	            alt13 = 1;
            	        }
            	        else 
            	        {
            	            alt13 = 2;
            	        }
            	    }
            	    else if ( (LA13_0 == SYMBOL) )
            	    {
            	        alt13 = 1;
            	    }
            	    else if ( (LA13_0 == UINT || (LA13_0 >= LONGHEX && LA13_0 <= BINPAT)) )
            	    {
            	        alt13 = 2;
            	    }
            	    else if ( (LA13_0 == NAME && IsValidSymbol(input.LT(1).Text)) )
            	    {
            	        alt13 = 1;
            	    }

            	    // alt13 still holds 3 when no branch matched, which means the run is over;
            	    // this is an error only if nothing has been consumed yet.
            	    if ( alt13 == 3 )
            	    {
            	        if ( cnt13 >= 1 ) break;
            	        if ( state.backtracking > 0 ) {state.failed = true; return ;}
            	        EarlyExitException eee13 =
            	            new EarlyExitException(34, input);
            	        throw eee13;
            	    }

            	    switch (alt13) 
            		{
            			case 1 :
            			    // Sequence.g:778:13: symbol
            			    {
            			    	PushFollow(FOLLOW_symbol_in_rawdataarg870);
            			    	symbol();
            			    	state._fsp--;
            			    	if (state.failed) return ;

            			    }
            			    break;
            			case 2 :
            			    // Sequence.g:780:13: pattern
            			    {
            			    	PushFollow(FOLLOW_pattern_in_rawdataarg872);
            			    	pattern();
            			    	state._fsp--;
            			    	if (state.failed) return ;

            			    }
            			    break;
            	    }
            	    // The count grows after each item parsed, so the check above lets the loop end
            	    // cleanly only after at least one item.
            	    cnt13++;
            	}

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

    /// <summary>
    /// Chooses between a sequence step, which must start with an ORDINALINT token, and a loop-to
    /// item, which must start with a NAME whose text is exactly LoopTo. The C# string equality used
    /// here is ordinal and case-sensitive, so a NAME that differs only in letter case is not
    /// treated as a loop item and leads to NoViableAltException in a normal parse.
    /// </summary>
    public void sequenceitem() //throws RecognitionException [1]
    {   
        try 
    	{
            // Sequence.g:783:5: ( sequencestep | loopto )
            int alt14 = 2;

            int LA14_0 = input.LA(1);

            if ( (LA14_0 == ORDINALINT) )
            {
                alt14 = 1;
            }
            else if ( (LA14_0 == NAME && input.LT(1).Text == "LoopTo") )
            {
                alt14 = 2;
            }
            else 
            {
                // Any other first token fits neither item: a normal parse throws, while
                // backtracking only marks the failure.
                if ( state.backtracking > 0 ) {state.failed = true; return ;}
                NoViableAltException nvae_d14s0 =
                    new NoViableAltException("", 35, 0, input);

                throw nvae_d14s0;
            }
            switch (alt14) 
            {
            	case 1 :
            	    // Sequence.g:793:9: sequencestep
            	    {
            	    	PushFollow(FOLLOW_sequencestep_in_sequenceitem885);
            	    	sequencestep();
            	    	state._fsp--;
            	    	if (state.failed) return ;

            	    }
            	    break;
            	case 2 :
            	    // Sequence.g:795:9: loopto
            	    {
            	    	PushFollow(FOLLOW_loopto_in_sequenceitem887);
            	    	loopto();
            	    	state._fsp--;
            	    	if (state.failed) return ;

            	    }
            	    break;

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

}
}
