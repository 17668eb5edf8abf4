/*
 * Recognizes the block, multi-block, channel, pattern-file and compound-argument parts of the
 * sequence grammar by recursive descent over a token stream. Each rule picks its branch from one
 * or two tokens of lookahead, plus text checks such as IsValidSymbol and CheckTokenSeparation.
 * Rules call each other in nesting order: block into blockelement; multiblock into
 * multiblockstart, multiblockpart, channel and the channel item rules; patternfile into
 * fileelement; compoundarg into compoundargtype. What is recognized is reported through Found*
 * callbacks, so callback order follows the input from the inside out. All rules share the
 * inherited state object: while state.backtracking is above zero, a mismatch sets state.failed and
 * returns instead of throwing, each caller checks state.failed after every step, and Found*
 * callbacks are suppressed so speculative parses leave no trace.
 */
namespace TelbeRen.ValiFrame.Instruments {
  using Antlr.Runtime;

  public partial class SequenceParser : Parser {

    /// <summary>
    /// Matches ANASEQKEYWORD and then one or more sequence items, each starting with an ORDINALINT
    /// token or a NAME whose text is exactly "LoopTo" (case-sensitive). The keyword alone is an
    /// error: with cnt7 still 0, the default branch throws EarlyExitException, or only sets
    /// state.failed while backtracking. For example, the keyword, one item and then a SEMI parses
    /// that one item and stops at SEMI, leaving it unconsumed for the caller.
    /// </summary>
    public void anaseqarea() {
      try {
        Match(input, ANASEQKEYWORD, FOLLOW_ANASEQKEYWORD_in_anaseqarea203);
        // Under backtracking, Match reports a mismatch through state.failed and returns instead of
        // throwing, so every step must test the flag before reading further input.
        if (state.failed)
          return;

        // Counts completed items, so the loop can tell a normal end (at least one item) from an
        // empty area.
        int cnt7=0;
        bool more7 = true;
        while (more7) {
          int alt7 = 2;
          int LA7_0 = input.LA(1);
          // One token of lookahead plus its text decides whether another item follows; any other
          // token ends the loop.
          if ((LA7_0 == ORDINALINT || (LA7_0 == NAME && input.LT(1).Text == "LoopTo"))) {
            alt7 = 1;
          }

          switch (alt7) {
        	case 1 :
        	  {
        	    PushFollow(FOLLOW_sequenceitem_in_anaseqarea205);
        	    sequenceitem();
        	    // Pops the follow set pushed just before the call, before state.failed is tested,
        	    // so the follow stack stays balanced when a speculative sub-rule fails; every
        	    // PushFollow in these rules is paired this way.
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;

        	default:
        	  if (cnt7 >= 1) {
        	    more7 = false;
        	    break;
        	  }

        	  if (state.backtracking > 0) {state.failed = true; return;}
                      EarlyExitException eee7 =
                          new EarlyExitException(7, input);
                      throw eee7;
          }
          // Also runs after the default branch's break, which only leaves the switch; the loop
          // then ends because more7 is false.
          cnt7++;
        }

      }
      catch (RecognitionException e) {
        // RecognitionException goes to the caller unchanged, so no recovery happens inside these
        // rules.
        throw;
      }

      return ;
    }


    /// <summary>
    /// Parses a floating-point value through fpoint and passes the exact source text it spanned
    /// (from its Start to its Stop token) and its Start token to FoundDataRateDefinition.
    /// </summary>
    public void datarate() {
      SequenceParser.fpoint_return fpoint2 = default(SequenceParser.fpoint_return);

      try {
        PushFollow(FOLLOW_fpoint_in_datarate217);
        fpoint2 = fpoint();
        state._fsp--;
        if (state.failed)
          return;

        // Callbacks run only when not backtracking, so a speculative attempt that is later undone
        // reports nothing.
        if (state.backtracking == 0)   {
           // When fpoint returns null, both the text and the token arguments become null instead
           // of throwing.
           FoundDataRateDefinition (((fpoint2 != null) ? input.ToString((IToken)fpoint2.Start, (IToken)fpoint2.Stop) : null), ((fpoint2 != null) ? (IToken)fpoint2.Start : null));
        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Recognizes blockname COLON blockelement, then any number of COMMA blockelement pairs, an
    /// optional datarateref introduced by an AT token, and a closing SEMI. FoundBlockEnd fires
    /// last, after every nested rule has returned, with the block name's source text and its first
    /// token.
    /// </summary>
    public void block() {
      SequenceParser.blockname_return blockname3 = default(SequenceParser.blockname_return);

      try {
        PushFollow(FOLLOW_blockname_in_block237);
        blockname3 = blockname();
        state._fsp--;
        if (state.failed)
          return;

        Match(input, COLON, FOLLOW_COLON_in_block239);
        if (state.failed)
          return;

        PushFollow(FOLLOW_blockelement_in_block241);
        blockelement();
        state._fsp--;
        if (state.failed)
          return;

        // Although written as do-while, the first pass exits at once when the next token is not
        // COMMA, so the list after the first element may be empty.
        bool more9 = true;
        do {
          int alt9 = 2;
          int LA9_0 = input.LA(1);
          if ((LA9_0 == COMMA)) {
            alt9 = 1;
          }


          switch (alt9) {
        	case 1 :
        	  {
        	    Match(input, COMMA, FOLLOW_COMMA_in_block244);
        	    if (state.failed)
        	      return;

        	    PushFollow(FOLLOW_blockelement_in_block246);
        	    blockelement();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;

        	default:
        	  more9 = false;
        	  break;

          }
        } while (more9);

        int alt10 = 2;
        int LA10_0 = input.LA(1);
        // The data-rate reference is taken only when the next token is AT; otherwise control goes
        // straight to the SEMI match, which then rejects any unexpected token.
        if ((LA10_0 == AT)) {
          alt10 = 1;
        }
        switch (alt10) {
        	case 1 :
        	  {
        	    PushFollow(FOLLOW_datarateref_in_block250);
        	    datarateref();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;

        }


        // SEMI is required; a block that lacks it fails here after its elements were parsed, and
        // FoundBlockEnd is then not raised.
        Match(input, SEMI, FOLLOW_SEMI_in_block253);
        if (state.failed)
          return;

        if (state.backtracking == 0)   {
           FoundBlockEnd (((blockname3 != null) ? input.ToString((IToken)blockname3.Start, (IToken)blockname3.Stop) : null), ((blockname3 != null) ? (IToken)blockname3.Start : null));
        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Recognizes a bracketed group of channel-specific parts: LSPAREN, one or more multiblockpart
    /// entries separated by SEMI, then RSPAREN. Callbacks arrive as FoundMultiBlockStart, then for
    /// each part its channel and element reports ending with FoundMultiBlockChannelEnd, and finally
    /// FoundMultiBlockEnd, so handlers see start and end bracketing all parts.
    /// </summary>
    public void multiblock() {
      try {
        PushFollow(FOLLOW_multiblockstart_in_multiblock267);
        multiblockstart();
        state._fsp--;
        if (state.failed)
          return;

        PushFollow(FOLLOW_multiblockpart_in_multiblock269);
        multiblockpart();
        state._fsp--;
        if (state.failed)
          return;

        bool more11 = true;
        do {
          int alt11 = 2;
          int LA11_0 = input.LA(1);
          // SEMI separates parts here, whereas in block it terminates; a SEMI directly before
          // RSPAREN makes the rule expect another part, and channel then rejects RSPAREN.
          if ((LA11_0 == SEMI)) {
            alt11 = 1;
          }


          switch (alt11) {
        	case 1 :
        	  {
        	    Match(input, SEMI, FOLLOW_SEMI_in_multiblock272);
        	    if (state.failed)
        	      return;

        	    PushFollow(FOLLOW_multiblockpart_in_multiblock274);
        	    multiblockpart();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;

        	default:
        	  more11 = false;
        	  break;

          }
        } while (more11);


        Match(input, RSPAREN, FOLLOW_RSPAREN_in_multiblock278);
        if (state.failed)
          return;

        if (state.backtracking == 0)   {
           FoundMultiBlockEnd ();
        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Consumes only the opening LSPAREN and raises FoundMultiBlockStart, so the start event
    /// precedes everything inside the brackets.
    /// </summary>
    public void multiblockstart() {
      try {
        Match(input, LSPAREN, FOLLOW_LSPAREN_in_multiblockstart292);
        if (state.failed)
          return;

        if (state.backtracking == 0)   {
           FoundMultiBlockStart ();
        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Parses one channel-qualified part: a channel selector, COLON, then one or more
    /// comma-separated block elements, closed by FoundMultiBlockChannelEnd. Unlike block, there is
    /// no datarateref or SEMI here; the enclosing multiblock consumes the SEMI between parts.
    /// </summary>
    public void multiblockpart() {
      try {
        PushFollow(FOLLOW_channel_in_multiblockpart306);
        channel();
        state._fsp--;
        if (state.failed)
          return;

        Match(input, COLON, FOLLOW_COLON_in_multiblockpart308);
        if (state.failed)
          return;

        PushFollow(FOLLOW_blockelement_in_multiblockpart310);
        blockelement();
        state._fsp--;
        if (state.failed)
          return;

        bool more13 = true;
        do {
          int alt13 = 2;
          int LA13_0 = input.LA(1);
          if ((LA13_0 == COMMA)) {
            alt13 = 1;
          }


          switch (alt13) {
        	case 1 :
        	  {
        	    Match(input, COMMA, FOLLOW_COMMA_in_multiblockpart313);
        	    if (state.failed)
        	      return;

        	    PushFollow(FOLLOW_blockelement_in_multiblockpart315);
        	    blockelement();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;

        	default:
        	  more13 = false;
        	  break;

          }
        } while (more13);


        if (state.backtracking == 0)   {
           FoundMultiBlockChannelEnd ();
        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Chooses between the default selector and an explicit list of channel items from the first
    /// token. A NAME counts only when its text is exactly "default" (case-sensitive); INTRANGE, or
    /// any token type from UINT through SINT as the constants are numbered, starts a list. Any
    /// other token throws NoViableAltException, or sets state.failed while backtracking.
    /// FoundMultiBlockChannelStart fires after the items, so their index callbacks reach the
    /// handler before the start event.
    /// </summary>
    public void channel() {
      try {
        int alt15 = 2;
        int LA15_0 = input.LA(1);
        if ((LA15_0 == NAME) && (input.LT(1).Text == "default")) {
          alt15 = 1;
        }
        else if ((LA15_0 == INTRANGE || (LA15_0 >= UINT && LA15_0 <= SINT))) {
          alt15 = 2;
        }
        else {
          if (state.backtracking > 0) {state.failed = true; return;}
          NoViableAltException nvae15 =
              new NoViableAltException("", 15, 0, input);

          throw nvae15;
        }
        switch (alt15) {
        	case 1 :
        	  {
        	    PushFollow(FOLLOW_channeldefault_in_channel332);
        	    channeldefault();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;
        	case 2 :
        	  {
        	    PushFollow(FOLLOW_channelitem_in_channel337);
        	    channelitem();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	    // Comma-separated items; for example, an integer, a COMMA and an INTRANGE token
        	    // raise FoundMultiBlockChannelIndex and then FoundMultiBlockChannelIndexRange
        	    // before the channel start.
        	    bool more14 = true;
        	    do {
        	      int alt14 = 2;
        	      int LA14_0 = input.LA(1);
        	      if ((LA14_0 == COMMA)) {
        	        alt14 = 1;
        	      }


        	      switch (alt14) {
        	    	case 1 :
        	    	  {
        	    	    Match(input, COMMA, FOLLOW_COMMA_in_channel340);
        	    	    if (state.failed)
        	    	      return;

        	    	    PushFollow(FOLLOW_channelitem_in_channel342);
        	    	    channelitem();
        	    	    state._fsp--;
        	    	    if (state.failed)
        	    	      return;

        	    	  }
        	    	  break;

        	    	default:
        	    	  more14 = false;
        	    	  break;

        	      }
        	    } while (more14);

        	  }
        	  break;

        }

        if (state.backtracking == 0)   {
           FoundMultiBlockChannelStart ();
        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Consumes the default keyword through defaultkeyword and reports it as channel index "-1"
    /// with a null token, so the index handler receives -1 for the default selector and must cope
    /// with a null token.
    /// </summary>
    public void channeldefault() {
      try {
        PushFollow(FOLLOW_defaultkeyword_in_channeldefault359);
        defaultkeyword();
        state._fsp--;
        if (state.failed)
          return;

        if (state.backtracking == 0)   {
           FoundMultiBlockChannelIndex ("-1", null);
        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Dispatches on the token type alone: INTRANGE goes to channelrange and the UINT through SINT
    /// types go to channelindex. It raises no callback of its own.
    /// </summary>
    public void channelitem() {
      try {
        int alt16 = 2;
        int LA16_0 = input.LA(1);
        if ((LA16_0 == INTRANGE)) {
          alt16 = 1;
        }
        else if ((LA16_0 >= UINT && LA16_0 <= SINT)) {
          alt16 = 2;
        }
        else {
          if (state.backtracking > 0) {state.failed = true; return;}
          NoViableAltException nvae16 =
              new NoViableAltException("", 16, 0, input);

          throw nvae16;
        }
        switch (alt16) {
        	case 1 :
        	  {
        	    PushFollow(FOLLOW_channelrange_in_channelitem373);
        	    channelrange();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;
        	case 2 :
        	  {
        	    PushFollow(FOLLOW_channelindex_in_channelitem375);
        	    channelindex();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;

        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Passes the INTRANGE token text, unparsed, together with the token itself to
    /// FoundMultiBlockChannelIndexRange.
    /// </summary>
    public void channelrange() {
      IToken INTRANGE4 = null;

      try {
        INTRANGE4 = (IToken)Match(input, INTRANGE, FOLLOW_INTRANGE_in_channelrange384);
        if (state.failed)
          return;

        if (state.backtracking == 0)   {
           FoundMultiBlockChannelIndexRange (((INTRANGE4 != null) ? INTRANGE4.Text : null), INTRANGE4);
        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Reports a single channel index as the source text spanned by the integer rule plus its first
    /// token; channeldefault uses the same callback with "-1".
    /// </summary>
    public void channelindex() {
      SequenceParser.integer_return integer5 = default(SequenceParser.integer_return);

      try {
        PushFollow(FOLLOW_integer_in_channelindex398);
        integer5 = integer();
        state._fsp--;
        if (state.failed)
          return;

        if (state.backtracking == 0)   {
           FoundMultiBlockChannelIndex (((integer5 != null) ? input.ToString((IToken)integer5.Start, (IToken)integer5.Stop) : null), ((integer5 != null) ? (IToken)integer5.Start : null));
        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Top-level rule for a pattern file: one or more fileelement entries separated by COMMA and
    /// followed by EOF. A trailing token that fits neither form makes the whole parse fail rather
    /// than being ignored.
    /// </summary>
    public void patternfile() {
      try {
        PushFollow(FOLLOW_fileelement_in_patternfile414);
        fileelement();
        state._fsp--;
        if (state.failed)
          return;

        bool more17 = true;
        do {
          int alt17 = 2;
          int LA17_0 = input.LA(1);
          if ((LA17_0 == COMMA)) {
            alt17 = 1;
          }


          switch (alt17) {
        	case 1 :
        	  {
        	    Match(input, COMMA, FOLLOW_COMMA_in_patternfile417);
        	    if (state.failed)
        	      return;

        	    PushFollow(FOLLOW_fileelement_in_patternfile419);
        	    fileelement();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;

        	default:
        	  more17 = false;
        	  break;

          }
        } while (more17);

        Match(input, EOF, FOLLOW_EOF_in_patternfile423);
        if (state.failed)
          return;

      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Parses a run of one or more adjacent items, each a raw pattern, a raw symbol or a u/s file
    /// keyword. The run continues while CheckTokenSeparation(input) holds and the next token can
    /// start an item, so one comma-separated entry of patternfile may hold several items. For the
    /// first item, numeric and pattern-like tokens go to rawpattern, SYMBOL goes to rawsymbol, and
    /// SHORTHEXALPHA or NAME tokens are resolved by their text.
    /// </summary>
    public void fileelement() {
      try {
        int alt19 = 3;
        int LA19_0 = input.LA(1);
        if ((LA19_0 == UINT || (LA19_0 >= LONGHEX && LA19_0 <= BINPAT))) {
          alt19 = 1;
        }
        else if ((LA19_0 == SHORTHEXALPHA)) {
          int LA19_2 = input.LA(2);
          // A SHORTHEXALPHA token is ambiguous: text that IsValidSymbol accepts is treated as a
          // symbol, and anything else as a pattern.
          if (( !IsValidSymbol(input.LT(1).Text) )) {
            alt19 = 1;
          }
          else if ((IsValidSymbol(input.LT(1).Text))) {
            alt19 = 2;
          }
          else {
            if (state.backtracking > 0) {state.failed = true; return;}
            NoViableAltException nvae19 =
                new NoViableAltException("", 19, 2, input);

            throw nvae19;
          }
        }
        else if ((LA19_0 == NAME) && (input.LT(1).Text.ToLower() == "u" || input.LT(1).Text.ToLower() == "s" || IsValidSymbol(input.LT(1).Text) )) {
          int LA19_5 = input.LA(2);
          if (( IsValidSymbol(input.LT(1).Text) )) {
            alt19 = 2;
          }
          else if ((input.LT(1).Text.ToLower() == "u" || input.LT(1).Text.ToLower() == "s" )) {
            alt19 = 3;
          }
          else {
            if (state.backtracking > 0) {state.failed = true; return;}
            NoViableAltException nvae19 =
                new NoViableAltException("", 19, 3, input);

            throw nvae19;
          }
        }
        else if ((LA19_0 == SYMBOL)) {
          alt19 = 2;
        }
        else {
          if (state.backtracking > 0) {state.failed = true; return;}
          NoViableAltException nvae19 =
              new NoViableAltException("", 19, 0, input);

          throw nvae19;
        }
        switch (alt19) {
        	case 1 :
        	  {
        	    PushFollow(FOLLOW_rawpattern_in_fileelement433);
        	    rawpattern();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;
        	case 2 :
        	  {
        	    PushFollow(FOLLOW_rawsymbol_in_fileelement435);
        	    rawsymbol();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;
        	case 3 :
        	  {
        	    PushFollow(FOLLOW_filekeyword_in_fileelement437);
        	    filekeyword();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;

        }

        // Continuation loop: the same three-way choice as above, but each candidate also needs
        // CheckTokenSeparation(input) to be true. When it is false, or the token cannot start an
        // item (COMMA, EOF, or a NAME that is neither a symbol nor u/s), the run ends and control
        // returns to patternfile.
        bool more21 = true;
        do {
          int alt21 = 2;
          int LA21_0 = input.LA(1);
          if ((LA21_0 == LONGHEX) && ( CheckTokenSeparation(input) )) {
            alt21 = 1;
          }
          else if ((LA21_0 == SHORTHEXALPHA)) {
            int LA21_2 = input.LA(2);
            if (( CheckTokenSeparation(input) && IsValidSymbol(input.LT(1).Text) )) {
              alt21 = 1;
            }
            else if ((CheckTokenSeparation(input))) {
              alt21 = 1;
            }
          }
          else if ((LA21_0 == UINT || (LA21_0 >= SHORTHEXNUM && LA21_0 <= BINPAT))) {
            int LA21_3 = input.LA(2);
            if (( CheckTokenSeparation(input) )) {
              alt21 = 1;
            }
          }
          else if ((LA21_0 == NAME)) {
            int LA21_4 = input.LA(2);
            // The u and s tests compare lower-cased text, so U and S are accepted as keywords too.
            if (( CheckTokenSeparation(input) && IsValidSymbol(input.LT(1).Text) ) || ( CheckTokenSeparation(input) && input.LT(1).Text.ToLower() == "u" ) || ( CheckTokenSeparation(input) && input.LT(1).Text.ToLower() == "s" )) {
              alt21 = 1;
            }
          }
          else if ((LA21_0 == SYMBOL) && ( CheckTokenSeparation(input) )) {
            alt21 = 1;
          }


          switch (alt21) {
        	case 1 :
        	  {
        	    // The predicate is tested again before consuming; if it fails, a
        	    // FailedPredicateException naming this rule is thrown, or state.failed is set
        	    // while backtracking.
        	    if ( !(CheckTokenSeparation(input)) ) {
        	      if (state.backtracking > 0) {state.failed = true; return;}
        	      throw new FailedPredicateException(input, "fileelement", "CheckTokenSeparation(input)");
        	    }

        	    // Repeats the first-item choice, because each item of the run can be of a
        	    // different kind.
        	    int alt20 = 3;
        	    int LA20_0 = input.LA(1);
        	    if ((LA20_0 == UINT || (LA20_0 >= LONGHEX && LA20_0 <= BINPAT))) {
        	      alt20 = 1;
        	    }
        	    else if ((LA20_0 == SHORTHEXALPHA)) {
        	      int LA20_2 = input.LA(2);
        	      if (( !IsValidSymbol(input.LT(1).Text) )) {
        	        alt20 = 1;
        	      }
        	      else if ((IsValidSymbol(input.LT(1).Text))) {
        	        alt20 = 2;
        	      }
        	      else {
        	        if (state.backtracking > 0) {state.failed = true; return;}
        	        NoViableAltException nvae20 =
        	            new NoViableAltException("", 20, 2, input);

        	        throw nvae20;
        	      }
        	    }
        	    else if ((LA20_0 == NAME) && (input.LT(1).Text.ToLower() == "u" || input.LT(1).Text.ToLower() == "s" || IsValidSymbol(input.LT(1).Text) )) {
        	      int LA20_6 = input.LA(2);
        	      if (( IsValidSymbol(input.LT(1).Text) )) {
        	        alt20 = 2;
        	      }
        	      else if ((input.LT(1).Text.ToLower() == "u" || input.LT(1).Text.ToLower() == "s" )) {
        	        alt20 = 3;
        	      }
        	      else {
        	        if (state.backtracking > 0) {state.failed = true; return;}
        	        NoViableAltException nvae20 =
        	            new NoViableAltException("", 20, 3, input);

        	        throw nvae20;
        	      }
        	    }
        	    else if ((LA20_0 == SYMBOL)) {
        	      alt20 = 2;
        	    }
        	    else {
        	      if (state.backtracking > 0) {state.failed = true; return;}
        	      NoViableAltException nvae20 =
        	          new NoViableAltException("", 20, 0, input);

        	      throw nvae20;
        	    }
        	    switch (alt20) {
        	    	case 1 :
        	    	  {
        	    	    PushFollow(FOLLOW_rawpattern_in_fileelement445);
        	    	    rawpattern();
        	    	    state._fsp--;
        	    	    if (state.failed)
        	    	      return;

        	    	  }
        	    	  break;
        	    	case 2 :
        	    	  {
        	    	    PushFollow(FOLLOW_rawsymbol_in_fileelement447);
        	    	    rawsymbol();
        	    	    state._fsp--;
        	    	    if (state.failed)
        	    	      return;

        	    	  }
        	    	  break;
        	    	case 3 :
        	    	  {
        	    	    PushFollow(FOLLOW_filekeyword_in_fileelement449);
        	    	    filekeyword();
        	    	    state._fsp--;
        	    	    if (state.failed)
        	    	      return;

        	    	  }
        	    	  break;

        	    }


        	  }
        	  break;

        	default:
        	  more21 = false;
        	  break;

          }
        } while (more21);

      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Sends the source text of a u or s keyword, as spanned by fileskeywords, to FoundFileKeyword.
    /// The text keeps its original case because it comes from the token span, not from the
    /// lower-cased comparison.
    /// </summary>
    public void filekeyword() {
      SequenceParser.fileskeywords_return fileskeywords6 = default(SequenceParser.fileskeywords_return);

      try {
        PushFollow(FOLLOW_fileskeywords_in_filekeyword461);
        fileskeywords6 = fileskeywords();
        state._fsp--;
        if (state.failed)
          return;

        if (state.backtracking == 0)   {
           FoundFileKeyword (((fileskeywords6 != null) ? input.ToString((IToken)fileskeywords6.Start, (IToken)fileskeywords6.Stop) : null));
        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Returns the token span of the keyword: Start is the lookahead token at entry and Stop is the
    /// last consumed token, LT(-1), which callers turn into text with input.ToString(Start, Stop).
    /// A NAME is required; s or S selects skeyword and u or U selects ukeyword. On a failed path
    /// the returned object has Start set but Stop left unset.
    /// </summary>
    public SequenceParser.fileskeywords_return fileskeywords() {
      SequenceParser.fileskeywords_return retval = new SequenceParser.fileskeywords_return();
      retval.Start = input.LT(1);

      try {
        int alt22 = 2;
        int LA22_0 = input.LA(1);
        if ((LA22_0 == NAME) && (input.LT(1).Text.ToLower() == "u" || input.LT(1).Text.ToLower() == "s" )) {
          int LA22_2 = input.LA(2);
          if ((input.LT(1).Text.ToLower() == "s" )) {
            alt22 = 1;
          }
          else if ((input.LT(1).Text.ToLower() == "u" )) {
            alt22 = 2;
          }
          else {
            if (state.backtracking > 0) {state.failed = true; return retval;}
            NoViableAltException nvae22 =
                new NoViableAltException("", 22, 1, input);

            throw nvae22;
          }
        }
        else {
          // Any token other than such a NAME ends here; fileelement calls filekeyword only after
          // checking the same text, so that path does not reach this branch.
          if (state.backtracking > 0) {state.failed = true; return retval;}
          NoViableAltException nvae22 =
              new NoViableAltException("", 22, 0, input);

          throw nvae22;
        }
        switch (alt22) {
        	case 1 :
        	  {
        	    PushFollow(FOLLOW_skeyword_in_fileskeywords475);
        	    skeyword();
        	    state._fsp--;
        	    if (state.failed)
        	      return retval;

        	  }
        	  break;
        	case 2 :
        	  {
        	    PushFollow(FOLLOW_ukeyword_in_fileskeywords477);
        	    ukeyword();
        	    state._fsp--;
        	    if (state.failed)
        	      return retval;

        	  }
        	  break;

        }

        retval.Stop = input.LT(-1);

      }
      catch (RecognitionException e) {
        throw;
      }

      return retval;
    }


    /// <summary>
    /// Top-level rule for a compound argument: comma-separated compoundargtype entries that must
    /// run to EOF. As with patternfile, at least one entry is needed and any unparsed trailing
    /// token is an error.
    /// </summary>
    public void compoundarg() {
      try {
        PushFollow(FOLLOW_compoundargtype_in_compoundarg488);
        compoundargtype();
        state._fsp--;
        if (state.failed)
          return;

        bool more23 = true;
        do {
          int alt23 = 2;
          int LA23_0 = input.LA(1);
          if ((LA23_0 == COMMA)) {
            alt23 = 1;
          }


          switch (alt23) {
        	case 1 :
        	  {
        	    Match(input, COMMA, FOLLOW_COMMA_in_compoundarg491);
        	    if (state.failed)
        	      return;

        	    PushFollow(FOLLOW_compoundargtype_in_compoundarg493);
        	    compoundargtype();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;

        	default:
        	  more23 = false;
        	  break;

          }
        } while (more23);

        Match(input, EOF, FOLLOW_EOF_in_compoundarg497);
        if (state.failed)
          return;

      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Selects one of four entry forms: a run of raw patterns and symbols, a file reference
    /// (FILENAME), a macro call (a name followed by LPAREN), or a plain name. Two tokens of
    /// lookahead separate macros from the rest. Unlike fileelement, there is no u/s keyword form
    /// here.
    /// </summary>
    public void compoundargtype() {
      try {
        int alt24 = 4;
        int LA24_0 = input.LA(1);
        if ((LA24_0 == UINT || (LA24_0 >= SYMBOL && LA24_0 <= BINPAT))) {
          alt24 = 1;
        }
        else if ((LA24_0 == SHORTHEXALPHA)) {
          int LA24_2 = input.LA(2);
          // For SHORTHEXALPHA, the second token must be EOF, COMMA or another token that can start
          // an item, which makes it a pattern or symbol; LPAREN makes it a macro, and anything
          // else is rejected outright.
          if ((LA24_2 == EOF || LA24_2 == COMMA || LA24_2 == NAME || LA24_2 == UINT || LA24_2 == SHORTHEXALPHA || (LA24_2 >= SYMBOL && LA24_2 <= BINPAT))) {
            alt24 = 1;
          }
          else if ((LA24_2 == LPAREN)) {
            alt24 = 3;
          }
          else {
            if (state.backtracking > 0) {state.failed = true; return;}
            NoViableAltException nvae24 =
                new NoViableAltException("", 24, 2, input);

            throw nvae24;
          }
        }
        else if ((LA24_0 == NAME)) {
          // A NAME followed by LPAREN is a macro even when it is a valid symbol; otherwise a valid
          // symbol starts a pattern run and any other NAME becomes a compound argument name.
          // Example: NAME LPAREN RPAREN goes to compoundargmacro, while the same NAME followed by
          // COMMA goes to rawsymbol or compoundargname depending on IsValidSymbol.
          int LA24_3 = input.LA(2);
          if ((LA24_3 == LPAREN)) {
            alt24 = 3;
          }
          else if ((IsValidSymbol(input.LT(1).Text))) {
            alt24 = 1;
          }
          else {
            alt24 = 4;
          }
        }
        else if ((LA24_0 == FILENAME)) {
          alt24 = 2;
        }
        else {
          if (state.backtracking > 0) {state.failed = true; return;}
          NoViableAltException nvae24 =
              new NoViableAltException("", 24, 0, input);

          throw nvae24;
        }

        switch (alt24) {
        	case 1 :
        	  {
        	    // SHORTHEXALPHA splits by IsValidSymbol as in fileelement; a NAME reaches this
        	    // point only when IsValidSymbol has already accepted it.
        	    int alt25 = 2;
        	    int LA25_0 = input.LA(1);
        	    if ((LA25_0 == UINT || (LA25_0 >= LONGHEX && LA25_0 <= BINPAT))) {
        	      alt25 = 1;
        	    }
        	    else if ((LA25_0 == SHORTHEXALPHA)) {
        	      int LA25_2 = input.LA(2);
        	      if (( !IsValidSymbol(input.LT(1).Text) )) {
        	        alt25 = 1;
        	      }
        	      else if ((IsValidSymbol(input.LT(1).Text))) {
        	        alt25 = 2;
        	      }
        	      else {
        	        if (state.backtracking > 0) {state.failed = true; return;}
        	        NoViableAltException nvae25 =
        	            new NoViableAltException("", 25, 2, input);

        	        throw nvae25;
        	      }
        	    }
        	    else if ((LA25_0 == NAME) && ( IsValidSymbol(input.LT(1).Text) )) {
        	      alt25 = 2;
        	    }
        	    else if ((LA25_0 == SYMBOL)) {
        	      alt25 = 2;
        	    }
        	    else {
        	      if (state.backtracking > 0) {state.failed = true; return;}
        	      NoViableAltException nvae25 =
        	          new NoViableAltException("", 25, 0, input);

        	      throw nvae25;
        	    }
        	    switch (alt25) {
        	    	case 1 :
        	    	  {
        	    	    PushFollow(FOLLOW_rawpattern_in_compoundargtype508);
        	    	    rawpattern();
        	    	    state._fsp--;
        	    	    if (state.failed)
        	    	      return;

        	    	  }
        	    	  break;
        	    	case 2 :
        	    	  {
        	    	    PushFollow(FOLLOW_rawsymbol_in_compoundargtype510);
        	    	    rawsymbol();
        	    	    state._fsp--;
        	    	    if (state.failed)
        	    	      return;

        	    	  }
        	    	  break;

        	    }

        	    // Extends the run while CheckTokenSeparation(input) holds, as in fileelement but
        	    // without keywords. A NAME joins only if it is a valid symbol, so a following
        	    // non-symbol NAME ends the run and is then rejected by compoundarg, which expects
        	    // COMMA or EOF.
        	    bool more27 = true;
        	    do {
        	      int alt27 = 2;
        	      int LA27_0 = input.LA(1);
        	      if ((LA27_0 == LONGHEX) && ( CheckTokenSeparation(input) )) {
        	        alt27 = 1;
        	      }
        	      else if ((LA27_0 == SHORTHEXALPHA)) {
        	        int LA27_2 = input.LA(2);
        	        if (( CheckTokenSeparation(input) && IsValidSymbol(input.LT(1).Text) )) {
        	          alt27 = 1;
        	        }
        	        else if ((CheckTokenSeparation(input))) {
        	          alt27 = 1;
        	        }
        	      }
        	      else if ((LA27_0 == UINT || (LA27_0 >= SHORTHEXNUM && LA27_0 <= BINPAT))) {
        	        int LA27_3 = input.LA(2);
        	        if (( CheckTokenSeparation(input) )) {
        	          alt27 = 1;
        	        }
        	      }
        	      else if ((LA27_0 == NAME) && ( CheckTokenSeparation(input) && IsValidSymbol(input.LT(1).Text) )) {
        	        alt27 = 1;
        	      }
        	      else if ((LA27_0 == SYMBOL) && ( CheckTokenSeparation(input) )) {
        	        alt27 = 1;
        	      }


        	      switch (alt27) {
        	    	case 1 :
        	    	  {
        	    	    // Same re-check as in fileelement; a failure throws a
        	    	    // FailedPredicateException naming compoundargtype, or sets state.failed
        	    	    // while backtracking.
        	    	    if ( !(CheckTokenSeparation(input)) ) {
        	    	      if (state.backtracking > 0) {state.failed = true; return;}
        	    	      throw new FailedPredicateException(input, "compoundargtype", "CheckTokenSeparation(input)");
        	    	    }

        	    	    int alt26 = 2;
        	    	    int LA26_0 = input.LA(1);
        	    	    if ((LA26_0 == UINT || (LA26_0 >= LONGHEX && LA26_0 <= BINPAT))) {
        	    	      alt26 = 1;
        	    	    }
        	    	    else if ((LA26_0 == SHORTHEXALPHA)) {
        	    	      int LA26_2 = input.LA(2);
        	    	      if (( !IsValidSymbol(input.LT(1).Text) )) {
        	    	        alt26 = 1;
        	    	      }
        	    	      else if ((IsValidSymbol(input.LT(1).Text))) {
        	    	        alt26 = 2;
        	    	      }
        	    	      else {
        	    	        if (state.backtracking > 0) {state.failed = true; return;}
        	    	        NoViableAltException nvae26 =
        	    	            new NoViableAltException("", 26, 2, input);

        	    	        throw nvae26;
        	    	      }
        	    	    }
        	    	    else if ((LA26_0 == NAME) && ( IsValidSymbol(input.LT(1).Text) )) {
        	    	      alt26 = 2;
        	    	    }
        	    	    else if ((LA26_0 == SYMBOL)) {
        	    	      alt26 = 2;
        	    	    }
        	    	    else {
        	    	      if (state.backtracking > 0) {state.failed = true; return;}
        	    	      NoViableAltException nvae26 =
        	    	          new NoViableAltException("", 26, 0, input);

        	    	      throw nvae26;
        	    	    }
        	    	    switch (alt26) {
        	    	    	case 1 :
        	    	    	  {
        	    	    	    PushFollow(FOLLOW_rawpattern_in_compoundargtype517);
        	    	    	    rawpattern();
        	    	    	    state._fsp--;
        	    	    	    if (state.failed)
        	    	    	      return;

        	    	    	  }
        	    	    	  break;
        	    	    	case 2 :
        	    	    	  {
        	    	    	    PushFollow(FOLLOW_rawsymbol_in_compoundargtype519);
        	    	    	    rawsymbol();
        	    	    	    state._fsp--;
        	    	    	    if (state.failed)
        	    	    	      return;

        	    	    	  }
        	    	    	  break;

        	    	    }


        	    	  }
        	    	  break;

        	    	default:
        	    	  more27 = false;
        	    	  break;

        	      }
        	    } while (more27);

        	  }
        	  break;
        	case 2 :
        	  {
        	    PushFollow(FOLLOW_fileref_in_compoundargtype527);
        	    fileref();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;
        	case 3 :
        	  {
        	    PushFollow(FOLLOW_compoundargmacro_in_compoundargtype531);
        	    compoundargmacro();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;
        	case 4 :
        	  {
        	    PushFollow(FOLLOW_compoundargname_in_compoundargtype535);
        	    compoundargname();
        	    state._fsp--;
        	    if (state.failed)
        	      return;

        	  }
        	  break;

        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }


    /// <summary>
    /// Accepts only an empty argument list: macroname, LPAREN, then RPAREN immediately, so any
    /// token between the parentheses fails the RPAREN match. FoundMacroEnd then receives the macro
    /// name's source text and its first token.
    /// </summary>
    public void compoundargmacro() {
      SequenceParser.macroname_return macroname7 = default(SequenceParser.macroname_return);

      try {
        PushFollow(FOLLOW_macroname_in_compoundargmacro543);
        macroname7 = macroname();
        state._fsp--;
        if (state.failed)
          return;

        Match(input, LPAREN, FOLLOW_LPAREN_in_compoundargmacro545);
        if (state.failed)
          return;

        Match(input, RPAREN, FOLLOW_RPAREN_in_compoundargmacro547);
        if (state.failed)
          return;

        if (state.backtracking == 0)   {
           FoundMacroEnd (((macroname7 != null) ? input.ToString((IToken)macroname7.Start, (IToken)macroname7.Stop) : null), ((macroname7 != null) ? (IToken)macroname7.Start : null));
        }
      }
      catch (RecognitionException e) {
        throw;
      }

      return ;
    }
 	}
}
