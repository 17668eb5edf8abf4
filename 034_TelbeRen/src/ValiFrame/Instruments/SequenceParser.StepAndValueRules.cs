// $ANTLR 3.4.1 SequenceParser.g

// The variable 'variable' is assigned but its value is never used.
#pragma warning disable 219

// Unreachable code detected.
#pragma warning disable 162

namespace TelbeRen.ValiFrame.Instruments
{
	using System.Collections.Generic;
	using Antlr.Runtime;
	using IList 		= System.Collections.IList;
	using ArrayList 	= System.Collections.ArrayList;
	
	using Antlr.Runtime.Tree;
	using ITree 		= Antlr.Runtime.Tree.ITree;

public partial class SequenceParser : Parser {
    // $ANTLR start "sequencestep"
    // sequencestep : sequencenumber sequenceblock ( COMMA seqBranchDef )? ( COMMA seqLoopDef )? ( COMMA seqTrigOutDef )? ( COMMA seqSyncDef )? SEMI ;
    public void sequencestep() // throws RecognitionException [1]
    {   
        // The return scopes are kept so the exact source text of each part can be sliced out by
        // its start and stop tokens once the semicolon has matched.
        SequenceParser.sequencenumber_return sequencenumber1 = default(SequenceParser.sequencenumber_return);

        SequenceParser.sequenceblock_return sequenceblock2 = default(SequenceParser.sequenceblock_return);

        SequenceParser.seqBranchDef_return seqBranchDef3 = default(SequenceParser.seqBranchDef_return);

        SequenceParser.seqLoopDef_return seqLoopDef4 = default(SequenceParser.seqLoopDef_return);

        SequenceParser.seqTrigOutDef_return seqTrigOutDef5 = default(SequenceParser.seqTrigOutDef_return);

        SequenceParser.seqSyncDef_return seqSyncDef6 = default(SequenceParser.seqSyncDef_return);


        try 
    	{
            // sequencenumber sequenceblock ( COMMA seqBranchDef )? ( COMMA seqLoopDef )? ( COMMA seqTrigOutDef )? ( COMMA seqSyncDef )? SEMI
            {
            	// Each subrule call pushes its follow set for error recovery and pops it straight
            	// after. The push and the pop must stay paired. The failed check returns early
            	// while backtracking, where errors are signalled by the flag instead of by an
            	// exception.
            	PushFollow(FOLLOW_sequencenumber_in_sequencestep896);
            	sequencenumber1 = sequencenumber();
            	state._fsp--;
            	if (state.failed) return ;

            	PushFollow(FOLLOW_sequenceblock_in_sequencestep898);
            	sequenceblock2 = sequenceblock();
            	state._fsp--;
            	if (state.failed) return ;

            	// ( COMMA seqBranchDef )?
            	int alt10 = 2;
            	int LA10_0 = input.LA(1);

            	// A branch is chosen only when the next three tokens are COMMA, NAME and LPAREN. A
            	// loop or trigger part also starts with COMMA NAME, so checking LPAREN is the only
            	// thing that keeps ", Count" from being read as a branch.
            	if ( (LA10_0 == COMMA) )
            	{
            	    int LA10_1 = input.LA(2);

            	    if ( (LA10_1 == NAME) )
            	    {
            	        int LA10_3 = input.LA(3);

            	        if ( (LA10_3 == LPAREN) )
            	        {
            	            alt10 = 1;
            	        }
            	    }
            	}
            	switch (alt10) 
            	{
            	    case 1 :
            	        // COMMA seqBranchDef
            	        {
            	        	Match(input,COMMA,FOLLOW_COMMA_in_sequencestep902); if (state.failed) return ;
            	        	PushFollow(FOLLOW_seqBranchDef_in_sequencestep904);
            	        	seqBranchDef3 = seqBranchDef();
            	        	state._fsp--;
            	        	if (state.failed) return ;

            	        }
            	        break;

            	}

            	// ( COMMA seqLoopDef )?
            	int alt11 = 2;
            	int LA11_0 = input.LA(1);

            	// A loop part is taken when the comma is followed by a NAME or by any token whose
            	// type lies from UINT to SINT. This range test depends on those integer token
            	// types being numbered next to each other.
            	if ( (LA11_0 == COMMA) )
            	{
            	    int LA11_1 = input.LA(2);

            	    // Because a NAME here is taken as the loop part, a step with a single trailing
            	    // name and no loop count reads that name as the loop part, not as the trigger
            	    // output. A trigger output is only reached after a loop part has already been
            	    // read.
            	    if ( (LA11_1 == NAME||(LA11_1 >= UINT && LA11_1 <= SINT)) )
            	    {
            	        alt11 = 1;
            	    }
            	}
            	switch (alt11) 
            	{
            	    case 1 :
            	        // COMMA seqLoopDef
            	        {
            	        	Match(input,COMMA,FOLLOW_COMMA_in_sequencestep911); if (state.failed) return ;
            	        	PushFollow(FOLLOW_seqLoopDef_in_sequencestep913);
            	        	seqLoopDef4 = seqLoopDef();
            	        	state._fsp--;
            	        	if (state.failed) return ;

            	        }
            	        break;

            	}

            	// ( COMMA seqTrigOutDef )?
            	int alt12 = 2;
            	int LA12_0 = input.LA(1);

            	// The trigger part is taken only for COMMA followed by NAME. Any other token after
            	// the comma is left for the sync part.
            	if ( (LA12_0 == COMMA) )
            	{
            	    int LA12_1 = input.LA(2);

            	    if ( (LA12_1 == NAME) )
            	    {
            	        alt12 = 1;
            	    }
            	}
            	switch (alt12) 
            	{
            	    case 1 :
            	        // COMMA seqTrigOutDef
            	        {
            	        	Match(input,COMMA,FOLLOW_COMMA_in_sequencestep920); if (state.failed) return ;
            	        	PushFollow(FOLLOW_seqTrigOutDef_in_sequencestep922);
            	        	seqTrigOutDef5 = seqTrigOutDef();
            	        	state._fsp--;
            	        	if (state.failed) return ;

            	        }
            	        break;

            	}

            	// ( COMMA seqSyncDef )?
            	int alt13 = 2;
            	int LA13_0 = input.LA(1);

            	// The sync part is taken on a bare comma with no deeper look. Whatever follows
            	// must then be a NAME, or seqSyncDef fails.
            	if ( (LA13_0 == COMMA) )
            	{
            	    alt13 = 1;
            	}
            	switch (alt13) 
            	{
            	    case 1 :
            	        // COMMA seqSyncDef
            	        {
            	        	Match(input,COMMA,FOLLOW_COMMA_in_sequencestep929); if (state.failed) return ;
            	        	PushFollow(FOLLOW_seqSyncDef_in_sequencestep931);
            	        	seqSyncDef6 = seqSyncDef();
            	        	state._fsp--;
            	        	if (state.failed) return ;

            	        }
            	        break;

            	}

            	// Every step must end with a semicolon. A trailing comma with nothing after it
            	// fails inside seqSyncDef before this point.
            	Match(input,SEMI,FOLLOW_SEMI_in_sequencestep936); if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{

            	    		  FoundSequenceStep(
            	    					(sequencenumber1 != null ? input.ToString(sequencenumber1.Start,sequencenumber1.Stop) : null), (sequencenumber1 != null ? ((IToken)sequencenumber1.Start) : null),
            	    					(sequenceblock2 != null ? input.ToString(sequenceblock2.Start,sequenceblock2.Stop) : null), (sequenceblock2 != null ? ((IToken)sequenceblock2.Start) : null),
            	    					(seqBranchDef3 != null ? input.ToString(seqBranchDef3.Start,seqBranchDef3.Stop) : null), 
            	    					(seqLoopDef4 != null ? input.ToString(seqLoopDef4.Start,seqLoopDef4.Stop) : null),
            	    					(seqTrigOutDef5 != null ? input.ToString(seqTrigOutDef5.Start,seqTrigOutDef5.Stop) : null),
            	    					(seqSyncDef6 != null ? input.ToString(seqSyncDef6.Start,seqSyncDef6.Stop) : null)
            	    					);
            	    }

            }

        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "sequencestep"


#if false // built from SequenceParser.ReturnScopes.cs
    public class sequencenumber_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "sequencenumber"
    // sequencenumber : ordinal ;
    public SequenceParser.sequencenumber_return sequencenumber() // throws RecognitionException [1]
    {   
        SequenceParser.sequencenumber_return retval = new SequenceParser.sequencenumber_return();
        // Start is the first token of the rule and Stop is the last one consumed.
        // input.ToString(Start, Stop) in the caller depends on both being set.
        retval.Start = input.LT(1);

        try 
    	{
            // ordinal
            {
            	PushFollow(FOLLOW_ordinal_in_sequencenumber950);
            	ordinal();
            	state._fsp--;
            	if (state.failed) return retval;

            }

            // LT(-1) is the token just consumed, so Stop marks the end of the ordinal.
            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "sequencenumber"


#if false // built from SequenceParser.ReturnScopes.cs
    public class sequenceblock_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "sequenceblock"
    // sequenceblock : blockname ;
    public SequenceParser.sequenceblock_return sequenceblock() // throws RecognitionException [1]
    {   
        SequenceParser.sequenceblock_return retval = new SequenceParser.sequenceblock_return();
        retval.Start = input.LT(1);

        try 
    	{
            // blockname
            {
            	PushFollow(FOLLOW_blockname_in_sequenceblock959);
            	blockname();
            	state._fsp--;
            	if (state.failed) return retval;

            }

            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "sequenceblock"



    // $ANTLR start "loopto"
    // loopto : looptokeyword integer ( COMMA seqLoopDef )? SEMI ;
    public void loopto() // throws RecognitionException [1]
    {   
        SequenceParser.integer_return integer7 = default(SequenceParser.integer_return);

        SequenceParser.seqLoopDef_return seqLoopDef8 = default(SequenceParser.seqLoopDef_return);


        try 
    	{
            // looptokeyword integer ( COMMA seqLoopDef )? SEMI
            {
            	PushFollow(FOLLOW_looptokeyword_in_loopto969);
            	looptokeyword();
            	state._fsp--;
            	if (state.failed) return ;

            	PushFollow(FOLLOW_integer_in_loopto971);
            	integer7 = integer();
            	state._fsp--;
            	if (state.failed) return ;

            	// ( COMMA seqLoopDef )?
            	int alt14 = 2;
            	int LA14_0 = input.LA(1);

            	// Any comma after the target integer commits to a loop part. A comma not followed
            	// by an integer or a name then fails.
            	if ( (LA14_0 == COMMA) )
            	{
            	    alt14 = 1;
            	}
            	switch (alt14) 
            	{
            	    case 1 :
            	        // COMMA seqLoopDef
            	        {
            	        	Match(input,COMMA,FOLLOW_COMMA_in_loopto975); if (state.failed) return ;
            	        	PushFollow(FOLLOW_seqLoopDef_in_loopto977);
            	        	seqLoopDef8 = seqLoopDef();
            	        	state._fsp--;
            	        	if (state.failed) return ;

            	        }
            	        break;

            	}

            	Match(input,SEMI,FOLLOW_SEMI_in_loopto982); if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{
            	    // Reported only when not backtracking. The loop argument is null when no ",
            	    // loop" part was given. The target integer is passed both as text and as its
            	    // token, so a handler can report the position.
            	    FoundLoopTo(
            	    					(integer7 != null ? input.ToString(integer7.Start,integer7.Stop) : null), (integer7 != null ? ((IToken)integer7.Start) : null),
            	    					(seqLoopDef8 != null ? input.ToString(seqLoopDef8.Start,seqLoopDef8.Stop) : null)
            	    				);
            	}

            }

        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "loopto"


#if false // built from SequenceParser.ReturnScopes.cs
    public class seqBranchDef_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "seqBranchDef"
    // seqBranchDef : ifkeyword LPAREN NAME RPAREN ( integer )? ;
    public SequenceParser.seqBranchDef_return seqBranchDef() // throws RecognitionException [1]
    {   
        SequenceParser.seqBranchDef_return retval = new SequenceParser.seqBranchDef_return();
        retval.Start = input.LT(1);

        try 
    	{
            // ifkeyword LPAREN NAME RPAREN ( integer )?
            {
            	PushFollow(FOLLOW_ifkeyword_in_seqBranchDef996);
            	ifkeyword();
            	state._fsp--;
            	if (state.failed) return retval;

            	// A branch condition is one NAME in parentheses after the if keyword, optionally
            	// followed by an integer.
            	Match(input,LPAREN,FOLLOW_LPAREN_in_seqBranchDef998); if (state.failed) return retval;
            	Match(input,NAME,FOLLOW_NAME_in_seqBranchDef1000); if (state.failed) return retval;
            	Match(input,RPAREN,FOLLOW_RPAREN_in_seqBranchDef1002); if (state.failed) return retval;
            	// ( integer )?
            	int alt15 = 2;
            	int LA15_0 = input.LA(1);

            	// The trailing integer is optional. It is recognised by the UINT to SINT token
            	// range, which also covers OLDHEXINT.
            	if ( ((LA15_0 >= UINT && LA15_0 <= SINT)) )
            	{
            	    alt15 = 1;
            	}
            	switch (alt15) 
            	{
            	    case 1 :
            	        // integer
            	        {
            	        	PushFollow(FOLLOW_integer_in_seqBranchDef1006);
            	        	integer();
            	        	state._fsp--;
            	        	if (state.failed) return retval;

            	        }
            	        break;

            	}

            }

            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "seqBranchDef"


#if false // built from SequenceParser.ReturnScopes.cs
    public class seqLoopDef_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "seqLoopDef"
    // seqLoopDef : ( integer | NAME );
    public SequenceParser.seqLoopDef_return seqLoopDef() // throws RecognitionException [1]
    {   
        SequenceParser.seqLoopDef_return retval = new SequenceParser.seqLoopDef_return();
        retval.Start = input.LT(1);

        try 
    	{
            // ( integer | NAME )
            int alt16 = 2;
            int LA16_0 = input.LA(1);

            // An integer token is tried first, then a NAME. Anything else is an error, or only a
            // failure flag while backtracking.
            if ( ((LA16_0 >= UINT && LA16_0 <= SINT)) )
            {
                alt16 = 1;
            }
            else if ( (LA16_0 == NAME) )
            {
                alt16 = 2;
            }
            else 
            {
                if (state.backtracking > 0) {state.failed = true; return retval;}
                NoViableAltException nvae_d16s0 =
                    new NoViableAltException("", HEX, 0, input);

                throw nvae_d16s0;
            }
            switch (alt16) 
            {
                case 1 :
                    // integer
                    {
                    	PushFollow(FOLLOW_integer_in_seqLoopDef1018);
                    	integer();
                    	state._fsp--;
                    	if (state.failed) return retval;

                    }
                    break;
                case 2 :
                    // NAME
                    {
                    	Match(input,NAME,FOLLOW_NAME_in_seqLoopDef1020); if (state.failed) return retval;

                    }
                    break;

            }
            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "seqLoopDef"


#if false // built from SequenceParser.ReturnScopes.cs
    public class seqTrigOutDef_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "seqTrigOutDef"
    // seqTrigOutDef : NAME ;
    public SequenceParser.seqTrigOutDef_return seqTrigOutDef() // throws RecognitionException [1]
    {   
        SequenceParser.seqTrigOutDef_return retval = new SequenceParser.seqTrigOutDef_return();
        retval.Start = input.LT(1);

        try 
    	{
            // NAME
            {
            	Match(input,NAME,FOLLOW_NAME_in_seqTrigOutDef1030); if (state.failed) return retval;

            }

            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "seqTrigOutDef"


#if false // built from SequenceParser.ReturnScopes.cs
    public class seqSyncDef_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "seqSyncDef"
    // seqSyncDef : NAME ;
    public SequenceParser.seqSyncDef_return seqSyncDef() // throws RecognitionException [1]
    {   
        SequenceParser.seqSyncDef_return retval = new SequenceParser.seqSyncDef_return();
        retval.Start = input.LT(1);

        try 
    	{
            // NAME
            {
            	Match(input,NAME,FOLLOW_NAME_in_seqSyncDef1040); if (state.failed) return retval;

            }

            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "seqSyncDef"


#if false // built from SequenceParser.ReturnScopes.cs
    public class integer_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "integer"
    // integer : ( UINT | OLDHEXINT | SINT );
    public SequenceParser.integer_return integer() // throws RecognitionException [1]
    {   
        SequenceParser.integer_return retval = new SequenceParser.integer_return();
        retval.Start = input.LT(1);

        try 
    	{
            // ( UINT | OLDHEXINT | SINT )
            {
            	// Accepts any token type from UINT to SINT in one set test, so a new token type
            	// numbered inside that range would also be taken as an integer.
            	if ( (input.LA(1) >= UINT && input.LA(1) <= SINT) ) 
            	{
            	    input.Consume();
            	    // A successful match clears error recovery mode, so later mismatches are
            	    // reported again.
            	    state.errorRecovery = false;state.failed = false;
            	}
            	else 
            	{
            	    // While backtracking, the mismatch only sets the failed flag. No exception is
            	    // thrown, so the enclosing speculative parse can try another path.
            	    if (state.backtracking > 0) {state.failed = true; return retval;}
            	    MismatchedSetException mse = new MismatchedSetException(null,input);
            	    throw mse;
            	}


            }

            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "integer"


#if false // built from SequenceParser.ReturnScopes.cs
    public class fpoint_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "fpoint"
    // fpoint : fpointtext ;
    public SequenceParser.fpoint_return fpoint() // throws RecognitionException [1]
    {   
        SequenceParser.fpoint_return retval = new SequenceParser.fpoint_return();
        retval.Start = input.LT(1);

        SequenceParser.fpointtext_return fpointtext9 = default(SequenceParser.fpointtext_return);


        try 
    	{
            // fpointtext
            {
            	PushFollow(FOLLOW_fpointtext_in_fpoint1065);
            	fpointtext9 = fpointtext();
            	state._fsp--;
            	if (state.failed) return retval;
            	// Spacing is checked only outside backtracking, so a speculative pass never
            	// reports the same number twice.
            	if ( (state.backtracking==0) )
            	{

            	    		    VerifyFpointSpacing((fpointtext9 != null ? input.ToString(fpointtext9.Start,fpointtext9.Stop) : null), (fpointtext9 != null ? ((IToken)fpointtext9.Start) : null));
            	    		  
            	}

            }

            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "fpoint"


#if false // built from SequenceParser.ReturnScopes.cs
    public class fpointtext_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "fpointtext"
    // fpointtext : ( UINT | FLOAT ) ( unit )? ;
    public SequenceParser.fpointtext_return fpointtext() // throws RecognitionException [1]
    {   
        SequenceParser.fpointtext_return retval = new SequenceParser.fpointtext_return();
        retval.Start = input.LT(1);

        try 
    	{
            // ( UINT | FLOAT ) ( unit )?
            {
            	// Accepts any token type from UINT to FLOAT, so plain integers are valid numbers
            	// here as well.
            	if ( (input.LA(1) >= UINT && input.LA(1) <= FLOAT) ) 
            	{
            	    input.Consume();
            	    state.errorRecovery = false;state.failed = false;
            	}
            	else 
            	{
            	    if (state.backtracking > 0) {state.failed = true; return retval;}
            	    MismatchedSetException mse = new MismatchedSetException(null,input);
            	    throw mse;
            	}

            	// ( unit )?
            	int alt17 = 2;
            	int LA17_0 = input.LA(1);

            	// A unit is taken when the next token is a NAME or lies from SHORTHEXALPHA to
            	// MICRO. A number directly followed by a name therefore always takes that name as
            	// its unit.
            	if ( (LA17_0 == NAME||(LA17_0 >= SHORTHEXALPHA && LA17_0 <= MICRO)) )
            	{
            	    alt17 = 1;
            	}
            	switch (alt17) 
            	{
            	    case 1 :
            	        // unit
            	        {
            	        	PushFollow(FOLLOW_unit_in_fpointtext1084);
            	        	unit();
            	        	state._fsp--;
            	        	if (state.failed) return retval;

            	        }
            	        break;

            	}

            }

            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "fpointtext"



    // $ANTLR start "unit"
    // unit : unittext ;
    public void unit() // throws RecognitionException [1]
    {   
        SequenceParser.unittext_return unittext10 = default(SequenceParser.unittext_return);


        try 
    	{
            // unittext
            {
            	PushFollow(FOLLOW_unittext_in_unit1095);
            	unittext10 = unittext();
            	state._fsp--;
            	if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{
            	    // The unit is checked as the combined text of all its tokens, from the first
            	    // to the last, not token by token.
            	    VerifyUnit((unittext10 != null ? input.ToString(unittext10.Start,unittext10.Stop) : null), (unittext10 != null ? ((IToken)unittext10.Start) : null));
            	}

            }

        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "unit"


#if false // built from SequenceParser.ReturnScopes.cs
    public class unittext_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "unittext"
    // unittext : ( NAME | SHORTHEXALPHA | MICRO )+ ;
    public SequenceParser.unittext_return unittext() // throws RecognitionException [1]
    {   
        SequenceParser.unittext_return retval = new SequenceParser.unittext_return();
        retval.Start = input.LT(1);

        try 
    	{
            // ( NAME | SHORTHEXALPHA | MICRO )+
            {
            	// Counts the unit tokens read. At least one is needed, and reading stops at the
            	// first token that is not a NAME, SHORTHEXALPHA or MICRO type.
            	int cnt18 = 0;
            	bool more18 = true;
            	do 
            	{
            	    int alt18 = 2;
            	    int LA18_0 = input.LA(1);

            	    if ( (LA18_0 == NAME||(LA18_0 >= SHORTHEXALPHA && LA18_0 <= MICRO)) )
            	    {
            	        alt18 = 1;
            	    }


            	    switch (alt18) 
            		{
            			case 1 :
            			    {
            			    	if ( input.LA(1) == NAME || (input.LA(1) >= SHORTHEXALPHA && input.LA(1) <= MICRO) ) 
            			    	{
            			    	    input.Consume();
            			    	    state.errorRecovery = false;state.failed = false;
            			    	}
            			    	else 
            			    	{
            			    	    if (state.backtracking > 0) {state.failed = true; return retval;}
            			    	    MismatchedSetException mse = new MismatchedSetException(null,input);
            			    	    throw mse;
            			    	}


            			    }
            			    break;

            			default:
            			    // Ends the loop once one or more tokens have been read. With none, the
            			    // rule fails with an early exit error.
            			    if ( cnt18 >= 1 ) { more18 = false; break; }
            			    if (state.backtracking > 0) {state.failed = true; return retval;}
            		            EarlyExitException eee = new EarlyExitException(INVALID, input);
            		            throw eee;
            	    }
            	    cnt18++;
            	} while (more18);


            }

            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "unittext"



    // $ANTLR start "oldhexint"
    // oldhexint : { SupportLegacyHexInt() }? OLDHEXINT ;
    public void oldhexint() // throws RecognitionException [1]
    {   
        try 
    	{
            // { SupportLegacyHexInt() }? OLDHEXINT
            {
            	// A legacy hex integer is accepted only while SupportLegacyHexInt() returns true.
            	// Otherwise the rule fails before any token is consumed.
            	if ( !((SupportLegacyHexInt())) ) 
            	{
            	    if (state.backtracking > 0) {state.failed = true; return ;}
            	    throw new FailedPredicateException(input, "oldhexint", "SupportLegacyHexInt()");
            	}

            	Match(input,OLDHEXINT,FOLLOW_OLDHEXINT_in_oldhexint1126); if (state.failed) return ;

            }

        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "oldhexint"



    // $ANTLR start "ordinal"
    // ordinal : ORDINALINT ;
    public void ordinal() // throws RecognitionException [1]
    {   
        try 
    	{
            // ORDINALINT
            {
            	Match(input,ORDINALINT,FOLLOW_ORDINALINT_in_ordinal1136); if (state.failed) return ;

            }

        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "ordinal"


#if false // built from SequenceParser.ReturnScopes.cs
    public class blockname_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "blockname"
    // blockname : ( NAME | SHORTHEXALPHA );
    public SequenceParser.blockname_return blockname() // throws RecognitionException [1]
    {   
        SequenceParser.blockname_return retval = new SequenceParser.blockname_return();
        retval.Start = input.LT(1);

        try 
    	{
            // ( NAME | SHORTHEXALPHA )
            {
            	// Block, macro and macro argument names accept a SHORTHEXALPHA token as well as a
            	// NAME, because a name made only of hex letters is lexed as hex.
            	if ( input.LA(1) == NAME || input.LA(1) == SHORTHEXALPHA ) 
            	{
            	    input.Consume();
            	    state.errorRecovery = false;state.failed = false;
            	}
            	else 
            	{
            	    if (state.backtracking > 0) {state.failed = true; return retval;}
            	    MismatchedSetException mse = new MismatchedSetException(null,input);
            	    throw mse;
            	}


            }

            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "blockname"


#if false // built from SequenceParser.ReturnScopes.cs
    public class macroname_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "macroname"
    // macroname : ( NAME | SHORTHEXALPHA );
    public SequenceParser.macroname_return macroname() // throws RecognitionException [1]
    {   
        SequenceParser.macroname_return retval = new SequenceParser.macroname_return();
        retval.Start = input.LT(1);

        try 
    	{
            // ( NAME | SHORTHEXALPHA )
            {
            	if ( input.LA(1) == NAME || input.LA(1) == SHORTHEXALPHA ) 
            	{
            	    input.Consume();
            	    state.errorRecovery = false;state.failed = false;
            	}
            	else 
            	{
            	    if (state.backtracking > 0) {state.failed = true; return retval;}
            	    MismatchedSetException mse = new MismatchedSetException(null,input);
            	    throw mse;
            	}


            }

            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "macroname"


#if false // built from SequenceParser.ReturnScopes.cs
    public class macroargname_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "macroargname"
    // macroargname : ( NAME | SHORTHEXALPHA );
    public SequenceParser.macroargname_return macroargname() // throws RecognitionException [1]
    {   
        SequenceParser.macroargname_return retval = new SequenceParser.macroargname_return();
        retval.Start = input.LT(1);

        try 
    	{
            // ( NAME | SHORTHEXALPHA )
            {
            	if ( input.LA(1) == NAME || input.LA(1) == SHORTHEXALPHA ) 
            	{
            	    input.Consume();
            	    state.errorRecovery = false;state.failed = false;
            	}
            	else 
            	{
            	    if (state.backtracking > 0) {state.failed = true; return retval;}
            	    MismatchedSetException mse = new MismatchedSetException(null,input);
            	    throw mse;
            	}


            }

            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "macroargname"


#if false // built from SequenceParser.ReturnScopes.cs
    public class symbol_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "symbol"
    // symbol : ( symbolname | SYMBOL );
    public SequenceParser.symbol_return symbol() // throws RecognitionException [1]
    {   
        SequenceParser.symbol_return retval = new SequenceParser.symbol_return();
        retval.Start = input.LT(1);

        try 
    	{
            // ( symbolname | SYMBOL )
            int alt19 = 2;
            int LA19_0 = input.LA(1);

            // A NAME or SHORTHEXALPHA counts as a symbol only when IsValidSymbol accepts its text.
            // If it is rejected and the token is not a SYMBOL, the rule fails with no viable
            // alternative.
            if ( ((LA19_0 == NAME || LA19_0 == SHORTHEXALPHA) && (IsValidSymbol(input.LT(1).Text))) )
            {
                alt19 = 1;
            }
            else if ( (LA19_0 == SYMBOL) )
            {
                alt19 = 2;
            }
            else 
            {
                if (state.backtracking > 0) {state.failed = true; return retval;}
                NoViableAltException nvae_d19s0 =
                    new NoViableAltException("", 45, 0, input);

                throw nvae_d19s0;
            }
            switch (alt19) 
            {
                case 1 :
                    // symbolname
                    {
                    	PushFollow(FOLLOW_symbolname_in_symbol1181);
                    	symbolname();
                    	state._fsp--;
                    	if (state.failed) return retval;

                    }
                    break;
                case 2 :
                    // SYMBOL
                    {
                    	Match(input,SYMBOL,FOLLOW_SYMBOL_in_symbol1183); if (state.failed) return retval;

                    }
                    break;

            }
            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "symbol"



    // $ANTLR start "symbolname"
    // symbolname : { IsValidSymbol(input.LT(1).Text) }? ( NAME | SHORTHEXALPHA ) ;
    public void symbolname() // throws RecognitionException [1]
    {   
        try 
    	{
            // { IsValidSymbol(input.LT(1).Text) }? ( NAME | SHORTHEXALPHA )
            {
            	// The same IsValidSymbol check is repeated here, so symbolname also holds when it
            	// is called without going through symbol.
            	if ( !((IsValidSymbol(input.LT(1).Text))) ) 
            	{
            	    if (state.backtracking > 0) {state.failed = true; return ;}
            	    throw new FailedPredicateException(input, "symbolname", "IsValidSymbol(input.LT(1).Text)");
            	}

            	if ( input.LA(1) == NAME || input.LA(1) == SHORTHEXALPHA ) 
            	{
            	    input.Consume();
            	    state.errorRecovery = false;state.failed = false;
            	}
            	else 
            	{
            	    if (state.backtracking > 0) {state.failed = true; return ;}
            	    MismatchedSetException mse = new MismatchedSetException(null,input);
            	    throw mse;
            	}


            }

        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "symbolname"


#if false // built from SequenceParser.ReturnScopes.cs
    public class pattern_return : ParserRuleReturnScope
	{
	};
#endif


    // $ANTLR start "pattern"
    // pattern : ( hexpattern | binpattern );
    public SequenceParser.pattern_return pattern() // throws RecognitionException [1]
    {   
        SequenceParser.pattern_return retval = new SequenceParser.pattern_return();
        retval.Start = input.LT(1);

        try 
    	{
            // ( hexpattern | binpattern )
            int alt20 = 2;
            int LA20_0 = input.LA(1);

            // A UINT or SHORTHEXALPHA token is read as a hex pattern, so a digits-only or
            // letters-only value is never taken as binary. Only a BINPAT token selects the binary
            // form.
            if ( (LA20_0 == UINT || LA20_0 == SHORTHEXALPHA || (LA20_0 >= LONGHEX && LA20_0 <= SHORTHEXNUM)) )
            {
                alt20 = 1;
            }
            else if ( (LA20_0 == BINPAT) )
            {
                alt20 = 2;
            }
            else 
            {
                if (state.backtracking > 0) {state.failed = true; return retval;}
                NoViableAltException nvae_d20s0 =
                    new NoViableAltException("", 46, 0, input);

                throw nvae_d20s0;
            }
            switch (alt20) 
            {
                case 1 :
                    // hexpattern
                    {
                    	PushFollow(FOLLOW_hexpattern_in_pattern1212);
                    	hexpattern();
                    	state._fsp--;
                    	if (state.failed) return retval;

                    }
                    break;
                case 2 :
                    // binpattern
                    {
                    	PushFollow(FOLLOW_binpattern_in_pattern1214);
                    	binpattern();
                    	state._fsp--;
                    	if (state.failed) return retval;

                    }
                    break;

            }
            retval.Stop = input.LT(-1);


    						
    		  
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return retval;
    }
    // $ANTLR end "pattern"



    // $ANTLR start "hexpattern"
    // hexpattern : ( longhexpattern | shorthexpattern );
    public void hexpattern() // throws RecognitionException [1]
    {   
        try 
    	{
            // ( longhexpattern | shorthexpattern )
            int alt21 = 2;
            int LA21_0 = input.LA(1);

            // LONGHEX takes the long form. UINT, SHORTHEXALPHA and SHORTHEXNUM all take the short
            // form, which checks the length.
            if ( (LA21_0 == LONGHEX) )
            {
                alt21 = 1;
            }
            else if ( (LA21_0 == UINT || LA21_0 == SHORTHEXALPHA || LA21_0 == SHORTHEXNUM) )
            {
                alt21 = 2;
            }
            else 
            {
                if (state.backtracking > 0) {state.failed = true; return ;}
                NoViableAltException nvae_d21s0 =
                    new NoViableAltException("", 47, 0, input);

                throw nvae_d21s0;
            }
            switch (alt21) 
            {
                case 1 :
                    // longhexpattern
                    {
                    	PushFollow(FOLLOW_longhexpattern_in_hexpattern1223);
                    	longhexpattern();
                    	state._fsp--;
                    	if (state.failed) return ;

                    }
                    break;
                case 2 :
                    // shorthexpattern
                    {
                    	PushFollow(FOLLOW_shorthexpattern_in_hexpattern1225);
                    	shorthexpattern();
                    	state._fsp--;
                    	if (state.failed) return ;

                    }
                    break;

            }
        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "hexpattern"



    // $ANTLR start "longhexpattern"
    // longhexpattern : LONGHEX ;
    public void longhexpattern() // throws RecognitionException [1]
    {   
        IToken LONGHEX11 = null;

        try 
    	{
            // LONGHEX
            {
            	LONGHEX11=(IToken)Match(input,LONGHEX,FOLLOW_LONGHEX_in_longhexpattern1236); if (state.failed) return ;
            	if ( (state.backtracking==0) )
            	{
            	 // Overwrites the token text with the result of FixHexLength. Any later reader of
            	 // this token sees the adjusted text, not the source text.
            	 LONGHEX11.Text = FixHexLength((LONGHEX11 != null ? LONGHEX11.Text : null), LONGHEX11);   
            	}

            }

        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "longhexpattern"



    // $ANTLR start "shorthexpattern"
    // shorthexpattern : ( UINT | SHORTHEXALPHA | SHORTHEXNUM ) ;
    public void shorthexpattern() // throws RecognitionException [1]
    {   
        IToken HEX12 = null;

        try 
    	{
            // ( UINT | SHORTHEXALPHA | SHORTHEXNUM )
            {
            	// The token is captured before Consume, because after that LT(1) points at the
            	// next token.
            	HEX12 = input.LT(1);
            	if ( input.LA(1) == UINT || input.LA(1) == SHORTHEXALPHA || input.LA(1) == SHORTHEXNUM ) 
            	{
            	    input.Consume();
            	    state.errorRecovery = false;state.failed = false;
            	}
            	else 
            	{
            	    if (state.backtracking > 0) {state.failed = true; return ;}
            	    MismatchedSetException mse = new MismatchedSetException(null,input);
            	    throw mse;
            	}

            	if ( (state.backtracking==0) )
            	{
            	 // Length is checked on the raw token text, only outside backtracking.
            	 VerifyHexLength((HEX12 != null ? HEX12.Text : null), HEX12);   
            	}

            }

        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "shorthexpattern"



    // $ANTLR start "binpattern"
    // binpattern : BINPAT ;
    public void binpattern() // throws RecognitionException [1]
    {   
        try 
    	{
            // BINPAT
            {
            	Match(input,BINPAT,FOLLOW_BINPAT_in_binpattern1266); if (state.failed) return ;

            }

        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "binpattern"



    // $ANTLR start "looptokeyword"
    // looptokeyword : { input.LT(1).Text == \"LoopTo\" }? NAME ;
    public void looptokeyword() // throws RecognitionException [1]
    {   
        try 
    	{
            // { input.LT(1).Text == \"LoopTo\" }? NAME
            {
            	// The keyword is recognised by exact, case-sensitive text on a NAME token. Any
            	// other spelling fails the predicate before anything is consumed.
            	if ( !((input.LT(1).Text == "LoopTo")) ) 
            	{
            	    if (state.backtracking > 0) {state.failed = true; return ;}
            	    throw new FailedPredicateException(input, "looptokeyword", "(input.LT(1).Text == \"LoopTo\")");
            	}

            	Match(input,NAME,FOLLOW_NAME_in_looptokeyword1283); if (state.failed) return ;

            }

        }
        catch (RecognitionException re) 
    	{
            throw re;
        }
        finally 
    	{
        }
        return ;
    }
    // $ANTLR end "looptokeyword"

}
}
