using System;
using Antlr.Runtime;
using Hashtable = System.Collections.Hashtable;
using IList 		= System.Collections.IList;
using ArrayList 	= System.Collections.ArrayList;
using Stack 		= Antlr.Runtime.Collections.StackList; 

using IDictionary	= System.Collections.IDictionary;
using DictionaryEntry = System.Collections.DictionaryEntry;

namespace  TelbeRen.ValiFrame.Instruments 
{
public partial class SequenceParser : Parser {
    /// <summary>
    /// Display names indexed by token type: entry i names token type i in error messages. The array
    /// is static and its elements can be overwritten, so a change made through AddNamedTokens is
    /// seen by every parser instance and by the TokenNames property.
    /// </summary>
    public static readonly string[] tokenNames = new string[] {
        "<invalid>", "<EOR>", "<DOWN>", "<UP>", "DATARATEKEYWORD", "COMMA", "SEMI", "BLOCKSKEYWORD", "SEQUENCEKEYWORD", "GENSEQKEYWORD", "ANASEQKEYWORD", "COLON", "RSPAREN", "LSPAREN", "INTRANGE", "LPAREN", "RPAREN", "NAME", "AT", "LCPAREN", "RCPAREN", "FILENAME", "EQUALS", "ANYDATA", "UINT", "SINT", "FLOAT", "SHORTHEXALPHA", "MICRO", "OLDHEXINT", "ORDINALINT", "SYMBOL", "LONGHEX", "SHORTHEXNUM", "BINPAT", "COMMENT", "WS", "DIGIT", "FSIGN", "FINTEGER", "FMANTISSA", "FEXPONENT", "HEX", "SYMBOLNAME", "INVALID"
    };


        /// <summary>
        /// Runs once for the type, before the first DFA25 object can read these tables, so every
        /// DFA25 instance shares one set of unpacked arrays instead of decoding them per parser.
        /// </summary>
        static SequenceParser() { 
		// Assigned before anything else because DFA25_transition is unpacked from this array at
		// the end of this constructor; reordering those two statements would unpack a null array.
		DFA25_transitionS = new string[] { "", "", "\u0001\u0008", "", "\u0001\u0008", "", "", "", "", "" };
		DFA25_eot = DFA.UnpackEncodedString("\n\uFFFF");
		DFA25_eof = DFA.UnpackEncodedString("\n\uFFFF");
		// Min and max bounds are unpacked to char arrays and the other tables to short arrays,
		// matching the types of the static fields they fill and of the DFA members that DFA25
		// later points at them.
		DFA25_min = DFA.UnpackEncodedStringToUnsignedChars(DFA25_minS);
		DFA25_max = DFA.UnpackEncodedStringToUnsignedChars(DFA25_maxS);
		DFA25_accept = DFA.UnpackEncodedString(DFA25_acceptS);
		DFA25_special = DFA.UnpackEncodedString(DFA25_specialS);
		DFA25_transition = DFA.UnpackEncodedStringArray(DFA25_transitionS);
	}

	/// <summary>
	/// Hands the token stream to the base Parser, which keeps it as input and creates the shared
	/// state used by every rule below.
	/// </summary>
	public SequenceParser( ITokenStream input ) 
		: base(input) {
		// Called after the base constructor has stored the stream, so whatever OnCreated does can
		// already read input and state.
		OnCreated();
	}
		/// <summary>
		/// Returns the static array itself, not a copy, so names changed through AddNamedTokens
		/// appear here at once.
		/// </summary>
		override public string[] TokenNames {
		get { return SequenceParser.tokenNames; }
	}
	/// <summary>
	/// Fixed grammar file name reported to the base recognizer; it does not depend on the input
	/// being parsed.
	/// </summary>
	override public string GrammarFileName {
		get { return "Sequence.g"; }
	}



	/// <summary>
	/// Invariant culture, so any number formatted or parsed with it reads the same regardless of
	/// the machine's regional settings.
	/// </summary>
	private static System.Globalization.CultureInfo ParserCulture = System.Globalization.CultureInfo.InvariantCulture;
	/// <summary>
	/// Static list, so one instance is shared by every parser and every thread; it starts empty.
	/// </summary>
	private static System.Collections.Generic.List<string> m_ValidSymbolNames = new System.Collections.Generic.List<string>();
	/// <summary>
	/// Static flag starting false; as with the other static settings, changing it affects every
	/// parser instance, not just one.
	/// </summary>
	private static bool m_SupportLegacyHexInt = false;
	/// <summary>
	/// Static one-element array; the field is not readonly, so both the array and its single
	/// element can be replaced for all instances at once.
	/// </summary>
	private static decimal[] m_DefaultDatarates = { 1000000000 };
	/// <summary>
	/// Static flag starting true, shared by every parser instance.
	/// </summary>
	private static bool m_AllowBranching = true;
	/// <summary>
	/// Per-instance counter starting at 0, unlike the static settings above, so each parser keeps
	/// its own value.
	/// </summary>
	private int m_GenSeqIdx = 0;

	/// <summary>
	/// Builds channel text by formatting the index into the brackets of a fixed prefix; e.g. index
	/// 3 yields text ending in [3], and a negative index such as -1 is formatted as-is, giving
	/// [-1].
	/// </summary>
	private string NamedChannel( int index )
	{
		return string.Format( "Allegro.Channel[{0}]", index );
	}

	
	#region Hack to add named tokens to the tokentable
	/// <summary>
	/// Renames entries of the static tokenNames table from a hashtable that maps name text to token
	/// type, so later error messages show those names.
	/// </summary>
	public void AddNamedTokens( Hashtable tlbl )
	{
		// Hashtable enumeration order is unspecified, so if two keys map to the same token type,
		// which name ends up in the table is not defined.
		foreach( DictionaryEntry de in tlbl )
		{
			// Skips keys that are not strings and strings of length 0 or 1; e.g. a key "x" is
			// ignored while a key "xy" is applied.
			if( de.Key is string && (de.Key as string).Length > 1 )
			{
				// The value must be a boxed int within the array bounds: any other boxed type
				// throws InvalidCastException and an index past the end throws
				// IndexOutOfRangeException, possibly after some entries were already changed. E.g.
				// key "xy" with value 5 replaces "COMMA" at index 5.
				tokenNames[(int)(de.Value)] = (de.Key as string);
			}
		}
	}
	#endregion
	// $ANTLR start "basestruct"
	// Sequence.g:57:1: public basestruct : ( dataratearea )+ ( blockarea )+ ( singleseqarea | mixedseqarea ) EOF ;
	public void basestruct() // throws RecognitionException [1]
	{   
		// Parses the whole top-level input in four steps: the data-rate loop, the block loop, one
		// sequence section and EOF. A RecognitionException thrown by any step lands in the catch
		// below, and the method then returns normally.
		try 
		{
			// Sequence.g:57:19: ( ( dataratearea )+ ( blockarea )+ ( singleseqarea | mixedseqarea ) EOF )
			// Sequence.g:57:21: ( dataratearea )+ ( blockarea )+ ( singleseqarea | mixedseqarea ) EOF
			{
				// Sequence.g:57:21: ( dataratearea )+
				int cnt1 = 0;
				// A one-or-more loop: cnt1 counts completed passes so the default branch can tell
				// a normal end, after at least one area, from input that has none at all.
				do 
				{
					int alt1 = 2;
					// LA(1) only peeks at the next token type without consuming it;
					// DATARATEKEYWORD is the only token that starts another dataratearea.
					int LA1_0 = input.LA(1);

					if ( (LA1_0 == DATARATEKEYWORD) )
					{
						alt1 = 1;
					}


					switch (alt1) 
					{
					case 1 :
						// Sequence.g:57:21: dataratearea
						{
							// Pushes the set of tokens that may come after dataratearea so error
							// recovery inside it can resynchronize; the decrement right after the
							// call pops it again, keeping the follow stack balanced with the call
							// depth.
							PushFollow(FOLLOW_dataratearea_in_basestruct111);
							dataratearea();
							state.followingStackPointer--;

						}
						break;

					default:
						// Leaves the loop once at least one area was read; e.g. one
						// DATARATEKEYWORD ... SEMI followed by BLOCKSKEYWORD exits here with cnt1
						// equal to 1.
						if ( cnt1 >= 1 ) goto loop1;
						
						// While backtracking, failure is signalled through state.failed and an
						// early return instead of an exception, so a speculative caller can rewind
						// without unwinding a catch.
						if (state.backtracking > 0) {state.failed = true; return ;}
						// No DATARATEKEYWORD at all: the one-or-more requirement fails with
						// decision number 1, and the catch below recovers.
						EarlyExitException eee1 =
							new EarlyExitException(1, input);
						throw eee1;
					}
					cnt1++;
				} while (true);

				loop1:
					;	// Stops C# compiler whinging that label 'loop1' has no statements

				// Sequence.g:58:21: ( blockarea )+
				int cnt2 = 0;
				// Same one-or-more pattern for block areas; the loop stops at the first token that
				// is not BLOCKSKEYWORD, and that token must then open the sequence part.
				do 
				{
					int alt2 = 2;
					int LA2_0 = input.LA(1);

					if ( (LA2_0 == BLOCKSKEYWORD) )
					{
						alt2 = 1;
					}


					switch (alt2) 
					{
					case 1 :
						// Sequence.g:58:21: blockarea
						{
							PushFollow(FOLLOW_blockarea_in_basestruct114);
							blockarea();
							state.followingStackPointer--;

						}
						break;

					default:
						if ( cnt2 >= 1 ) goto loop2;
						
						if (state.backtracking > 0) {state.failed = true; return ;}
						EarlyExitException eee2 =
							new EarlyExitException(2, input);
						throw eee2;
					}
					cnt2++;
				} while (true);

				loop2:
					;	// Stops C# compiler whinging that label 'loop2' has no statements

				// Sequence.g:59:21: ( singleseqarea | mixedseqarea )
				int alt3 = 2;
				// A single token decides the sequence form: SEQUENCEKEYWORD selects singleseqarea,
				// and any token type numbered from GENSEQKEYWORD through ANASEQKEYWORD selects
				// mixedseqarea.
				int LA3_0 = input.LA(1);

				if ( (LA3_0 == SEQUENCEKEYWORD) )
				{
					alt3 = 1;
				}
				else if ( ((LA3_0 >= GENSEQKEYWORD && LA3_0 <= ANASEQKEYWORD)) )
				{
					// An ANASEQKEYWORD also lands here; mixedseqarea begins with genseqarea, whose
					// first Match expects GENSEQKEYWORD, so the mismatch is reported there rather
					// than here.
					alt3 = 2;
				}
				else 
				{
					// Neither form fits: NoViableAltException for decision 3, state 0, unless the
					// parser is backtracking.
					if ( state.backtracking > 0 ) {state.failed = true; return ;}
					NoViableAltException nvae_d3s0 =
						new NoViableAltException("", 3, 0, input);

					throw nvae_d3s0;
				}
				switch (alt3) 
				{
				case 1 :
					// Sequence.g:59:21: singleseqarea
					{
						PushFollow(FOLLOW_singleseqarea_in_basestruct117);
						singleseqarea();
						state.followingStackPointer--;

					}
					break;
				case 2 :
					// Sequence.g:60:21: mixedseqarea
					{
						PushFollow(FOLLOW_mixedseqarea_in_basestruct119);
						mixedseqarea();
						state.followingStackPointer--;

					}
					break;

				}

				// EOF has to follow the sequence part, so trailing tokens after it are reported
				// instead of being silently ignored; the state.failed test only returns early when
				// Match has flagged a failure while backtracking.
				Match(input,EOF,FOLLOW_EOF_in_basestruct122); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			// Only Recover runs here: it skips input tokens until one fits the follow sets on the
			// stack, and the rule then returns as though it had succeeded, so the caller continues
			// after the error.
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "basestruct"


	// $ANTLR start "dataratearea"
	// Sequence.g:62:1: public dataratearea : DATARATEKEYWORD datarate ( COMMA datarate )* SEMI ;
	public void dataratearea() // throws RecognitionException [1]
	{   
		// Reads DATARATEKEYWORD, one or more comma-separated datarate values and a closing SEMI;
		// e.g. DATARATEKEYWORD UINT COMMA FLOAT SEMI makes two datarate calls.
		try 
		{
			// Sequence.g:62:20: ( DATARATEKEYWORD datarate ( COMMA datarate )* SEMI )
			// Sequence.g:62:22: DATARATEKEYWORD datarate ( COMMA datarate )* SEMI
			{
				Match(input,DATARATEKEYWORD,FOLLOW_DATARATEKEYWORD_in_dataratearea131); if (state.failed) return ;
				PushFollow(FOLLOW_datarate_in_dataratearea133);
				datarate();
				state.followingStackPointer--;

				// Sequence.g:62:44: ( COMMA datarate )*
				do 
				{
					// A zero-or-more loop, so unlike the one-or-more loops it keeps no counter and
					// raises no early-exit error: any token other than COMMA simply ends it.
					int alt4 = 2;
					int LA4_0 = input.LA(1);

					if ( (LA4_0 == COMMA) )
					{
						alt4 = 1;
					}


					switch (alt4) 
					{
					case 1 :
						// Sequence.g:62:45: COMMA datarate
						{
							// The COMMA is consumed before the next datarate is read, so a
							// trailing comma just before SEMI makes datarate see SEMI and fail.
							Match(input,COMMA,FOLLOW_COMMA_in_dataratearea136); if (state.failed) return ;
							PushFollow(FOLLOW_datarate_in_dataratearea138);
							datarate();
							state.followingStackPointer--;

						}
						break;

					default:
						goto loop4;
					}
				} while (true);

				loop4:
					;	// Stops C# compiler whinging that label 'loop4' has no statements

				// SEMI closes the list; if it is missing, the mismatch is reported at whatever
				// token stands here, typically the keyword of the next area.
				Match(input,SEMI,FOLLOW_SEMI_in_dataratearea142); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "dataratearea"


	// $ANTLR start "blockarea"
	// Sequence.g:64:1: public blockarea : BLOCKSKEYWORD ( block )+ ;
	public void blockarea() // throws RecognitionException [1]
	{   
		// BLOCKSKEYWORD followed by one or more block definitions; the section ends at the first
		// token that cannot start another block.
		try 
		{
			// Sequence.g:64:17: ( BLOCKSKEYWORD ( block )+ )
			// Sequence.g:64:19: BLOCKSKEYWORD ( block )+
			{
				Match(input,BLOCKSKEYWORD,FOLLOW_BLOCKSKEYWORD_in_blockarea151); if (state.failed) return ;
				// Sequence.g:64:33: ( block )+
				int cnt5 = 0;
				do 
				{
					int alt5 = 2;
					int LA5_0 = input.LA(1);

					// NAME, LCPAREN and SYMBOLNAME are the tokens that keep the loop going; each
					// pass then hands the token to block, which starts with blockname.
					if ( (LA5_0 == NAME || LA5_0 == LCPAREN || LA5_0 == SYMBOLNAME) )
					{
						alt5 = 1;
					}


					switch (alt5) 
					{
					case 1 :
						// Sequence.g:64:35: block
						{
							PushFollow(FOLLOW_block_in_blockarea153);
							block();
							state.followingStackPointer--;

						}
						break;

					default:
						// At least one block is required: BLOCKSKEYWORD with nothing usable after
						// it raises EarlyExitException for decision 5.
						if ( cnt5 >= 1 ) goto loop5;
						
						if (state.backtracking > 0) {state.failed = true; return ;}
						EarlyExitException eee5 =
							new EarlyExitException(5, input);
						throw eee5;
					}
					cnt5++;
				} while (true);

				loop5:
					;	// Stops C# compiler whinging that label 'loop5' has no statements

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "blockarea"


	// $ANTLR start "singleseqarea"
	// Sequence.g:66:1: public singleseqarea : SEQUENCEKEYWORD ( sequenceitem )+ ;
	public void singleseqarea() // throws RecognitionException [1]
	{   
		// SEQUENCEKEYWORD followed by one or more sequence items, each of which is a sequencestep
		// followed by a loopto clause.
		try 
		{
			// Sequence.g:66:21: ( SEQUENCEKEYWORD ( sequenceitem )+ )
			// Sequence.g:66:23: SEQUENCEKEYWORD ( sequenceitem )+
			{
				Match(input,SEQUENCEKEYWORD,FOLLOW_SEQUENCEKEYWORD_in_singleseqarea163); if (state.failed) return ;
				// Sequence.g:66:39: ( sequenceitem )+
				int cnt6 = 0;
				do 
				{
					int alt6 = 2;
					int LA6_0 = input.LA(1);

					// Continues on any token in the listed single types and ranges, so the loop
					// ends only at a token outside them, which within basestruct must be EOF; a
					// token inside them that cannot start a step is left for sequenceitem to
					// report.
					if ( ((LA6_0 >= DATARATEKEYWORD && LA6_0 <= SEMI) || (LA6_0 >= BLOCKSKEYWORD && LA6_0 <= NAME) || LA6_0 == AT || LA6_0 == FILENAME || (LA6_0 >= UINT && LA6_0 <= SINT) || (LA6_0 >= OLDHEXINT && LA6_0 <= ORDINALINT) || LA6_0 == SYMBOL || (LA6_0 >= LONGHEX && LA6_0 <= BINPAT) || LA6_0 == SYMBOLNAME) )
					{
						alt6 = 1;
					}


					switch (alt6) 
					{
					case 1 :
						// Sequence.g:66:40: sequenceitem
						{
							PushFollow(FOLLOW_sequenceitem_in_singleseqarea165);
							sequenceitem();
							state.followingStackPointer--;

						}
						break;

					default:
						if ( cnt6 >= 1 ) goto loop6;
						
						// A keyword with no usable item after it raises EarlyExitException for
						// decision 6.
						if (state.backtracking > 0) {state.failed = true; return ;}
						EarlyExitException eee6 =
							new EarlyExitException(6, input);
						throw eee6;
					}
					cnt6++;
				} while (true);

				loop6:
					;	// Stops C# compiler whinging that label 'loop6' has no statements

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "singleseqarea"


	// $ANTLR start "mixedseqarea"
	// Sequence.g:68:1: public mixedseqarea : genseqarea anaseqarea ;
	public void mixedseqarea() // throws RecognitionException [1]
	{   
		// Two sections in fixed order, genseqarea then anaseqarea, with no loop and no
		// alternative; input with the sections swapped fails at the first keyword Match.
		try 
		{
			// Sequence.g:68:20: ( genseqarea anaseqarea )
			// Sequence.g:68:22: genseqarea anaseqarea
			{
				PushFollow(FOLLOW_genseqarea_in_mixedseqarea175);
				genseqarea();
				state.followingStackPointer--;

				PushFollow(FOLLOW_anaseqarea_in_mixedseqarea177);
				anaseqarea();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "mixedseqarea"


	// $ANTLR start "genseqarea"
	// Sequence.g:70:1: public genseqarea : GENSEQKEYWORD ( sequenceitem )+ ;
	public void genseqarea() // throws RecognitionException [1]
	{
		// GENSEQKEYWORD followed by one or more sequence items, using the same item rule and loop
		// test as singleseqarea.
		try 
		{
			// Sequence.g:70:19: ( GENSEQKEYWORD ( sequenceitem )+ )
			// Sequence.g:70:21: GENSEQKEYWORD ( sequenceitem )+
			{
				Match(input,GENSEQKEYWORD,FOLLOW_GENSEQKEYWORD_in_genseqarea186); if (state.failed) return ;
				// Sequence.g:70:35: ( sequenceitem )+
				int cnt7 = 0;
				do 
				{
					int alt7 = 2;
					int LA7_0 = input.LA(1);

					// The same wide continue test as singleseqarea; the loop ends at the first
					// token outside the listed types and ranges.
					if ( ((LA7_0 >= DATARATEKEYWORD && LA7_0 <= SEMI) || (LA7_0 >= BLOCKSKEYWORD && LA7_0 <= NAME) || LA7_0 == AT || LA7_0 == FILENAME || (LA7_0 >= UINT && LA7_0 <= SINT) || (LA7_0 >= OLDHEXINT && LA7_0 <= ORDINALINT) || LA7_0 == SYMBOL || (LA7_0 >= LONGHEX && LA7_0 <= BINPAT) || LA7_0 == SYMBOLNAME) )
					{
						alt7 = 1;
					}


					switch (alt7) 
					{
					case 1 :
						// Sequence.g:70:36: sequenceitem
						{
							PushFollow(FOLLOW_sequenceitem_in_genseqarea188);
							sequenceitem();
							state.followingStackPointer--;

						}
						break;

					default:
						// Leaves the loop after at least one item; with none, EarlyExitException
						// for decision 7 is raised unless the parser is backtracking.
						if ( cnt7 >= 1 ) goto loop7;
						
						if (state.backtracking > 0) {state.failed = true; return ;}
						EarlyExitException eee7 =
							new EarlyExitException(7, input);
						throw eee7;
					}
					cnt7++;
				} while (true);

				loop7:
					;	// Stops C# compiler whinging that label 'loop7' has no statements

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "genseqarea"


	// $ANTLR start "anaseqarea"
	// Sequence.g:72:1: public anaseqarea : ANASEQKEYWORD ( sequenceitem )+ ;
	public void anaseqarea() // throws RecognitionException [1]
	{
		// ANASEQKEYWORD followed by one or more sequence items; within basestruct, EOF must come
		// right after its last item.
		try 
		{
			// Sequence.g:72:19: ( ANASEQKEYWORD ( sequenceitem )+ )
			// Sequence.g:73:3: ANASEQKEYWORD ( sequenceitem )+
			{
				Match(input,ANASEQKEYWORD,FOLLOW_ANASEQKEYWORD_in_anaseqarea203); if (state.failed) return ;
				// Sequence.g:74:3: ( sequenceitem )+
				int cnt8 = 0;
				do 
				{
					int alt8 = 2;
					int LA8_0 = input.LA(1);

					// Identical continue test to the other sequence sections, so all three accept
					// the same item shapes.
					if ( ((LA8_0 >= DATARATEKEYWORD && LA8_0 <= SEMI) || (LA8_0 >= BLOCKSKEYWORD && LA8_0 <= NAME) || LA8_0 == AT || LA8_0 == FILENAME || (LA8_0 >= UINT && LA8_0 <= SINT) || (LA8_0 >= OLDHEXINT && LA8_0 <= ORDINALINT) || LA8_0 == SYMBOL || (LA8_0 >= LONGHEX && LA8_0 <= BINPAT) || LA8_0 == SYMBOLNAME) )
					{
						alt8 = 1;
					}


					switch (alt8) 
					{
					case 1 :
						// Sequence.g:74:4: sequenceitem
						{
							PushFollow(FOLLOW_sequenceitem_in_anaseqarea205);
							sequenceitem();
							state.followingStackPointer--;

						}
						break;

					default:
						// An ANASEQKEYWORD with no items raises EarlyExitException for decision 8.
						if ( cnt8 >= 1 ) goto loop8;
						
						if (state.backtracking > 0) {state.failed = true; return ;}
						EarlyExitException eee8 =
							new EarlyExitException(8, input);
						throw eee8;
					}
					cnt8++;
				} while (true);

				loop8:
					;	// Stops C# compiler whinging that label 'loop8' has no statements

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "anaseqarea"


	// $ANTLR start "datarate"
	// Sequence.g:77:1: public datarate : fpoint ;
	public void datarate() // throws RecognitionException [1]
	{   
		// A datarate is only an fpoint, a number with an optional unit token; this rule adds no
		// check of its own, so any value the lexer yields as a number is accepted.
		try 
		{
			// Sequence.g:77:18: ( fpoint )
			// Sequence.g:77:20: fpoint
			{
				PushFollow(FOLLOW_fpoint_in_datarate217);
				fpoint();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "datarate"


	// $ANTLR start "block"
	// Sequence.g:79:1: public block : blockname COLON ( blockelement )+ ( COMMA ( blockelement )+ )? datarateref ? SEMI ;
	public void block() // throws RecognitionException [1]
	{   
		// Parses blockname COLON, one or more block elements, an optional COMMA-led second run of
		// elements, an optional datarateref and a closing SEMI; e.g. NAME COLON LONGHEX COMMA
		// BINPAT SEMI reads one element in each run and no datarateref.
		try 
		{
			// Sequence.g:79:15: ( blockname COLON ( blockelement )+ ( COMMA ( blockelement )+ )? datarateref ? SEMI )
			// Sequence.g:79:17: blockname COLON ( blockelement )+ ( COMMA ( blockelement )+ )? datarateref ? SEMI
			{
				PushFollow(FOLLOW_blockname_in_block237);
				blockname();
				state.followingStackPointer--;

				// COLON is matched directly rather than through a sub-rule, so no follow set is
				// pushed for it; a missing COLON goes through Match's own mismatch handling.
				Match(input,COLON,FOLLOW_COLON_in_block239); if (state.failed) return ;
				// Sequence.g:79:33: ( blockelement )+
				int cnt9 = 0;
				do 
				{
					int alt9 = 2;
					int LA9_0 = input.LA(1);

					// Continues on any token in these sets; which kind of element follows is
					// decided inside blockelement, with up to three tokens of lookahead.
					if ( ((LA9_0 >= BLOCKSKEYWORD && LA9_0 <= AT) || (LA9_0 >= ANYDATA && LA9_0 <= SINT) || (LA9_0 >= OLDHEXINT && LA9_0 <= ORDINALINT) || LA9_0 == SYMBOL || (LA9_0 >= LONGHEX && LA9_0 <= BINPAT) || LA9_0 == LCPAREN || LA9_0 == FILENAME || LA9_0 == SYMBOLNAME) )
					{
						alt9 = 1;
					}


					switch (alt9) 
					{
					case 1 :
						// Sequence.g:79:35: blockelement
						{
							PushFollow(FOLLOW_blockelement_in_block241);
							blockelement();
							state.followingStackPointer--;

						}
						break;

					default:
						// Leaves the loop after at least one element; an empty element list after
						// COLON raises EarlyExitException for decision 9.
						if ( cnt9 >= 1 ) goto loop9;
						
						if (state.backtracking > 0) {state.failed = true; return ;}
						EarlyExitException eee9 =
							new EarlyExitException(9, input);
						throw eee9;
					}
					cnt9++;
				} while (true);

				loop9:
					;	// Stops C# compiler whinging that label 'loop9' has no statements

				// Sequence.g:79:49: ( COMMA ( blockelement )+ )?
				int alt11 = 2;
				int LA11_0 = input.LA(1);

				// A single COMMA opens the optional second run; the rule has no loop around it, so
				// only one such run is allowed per block.
				if ( (LA11_0 == COMMA) )
				{
					alt11 = 1;
				}
				switch (alt11) 
				{
				case 1 :
					// Sequence.g:79:51: COMMA ( blockelement )+
					{
						Match(input,COMMA,FOLLOW_COMMA_in_block244); if (state.failed) return ;
						// Sequence.g:79:57: ( blockelement )+
						int cnt10 = 0;
						do 
						{
							int alt10 = 2;
							int LA10_0 = input.LA(1);

							if ( ((LA10_0 >= BLOCKSKEYWORD && LA10_0 <= AT) || (LA10_0 >= ANYDATA && LA10_0 <= SINT) || (LA10_0 >= OLDHEXINT && LA10_0 <= ORDINALINT) || LA10_0 == SYMBOL || (LA10_0 >= LONGHEX && LA10_0 <= BINPAT) || LA10_0 == LCPAREN || LA10_0 == FILENAME || LA10_0 == SYMBOLNAME) )
							{
								alt10 = 1;
							}


							switch (alt10) 
							{
							case 1 :
								// Sequence.g:79:59: blockelement
								{
									PushFollow(FOLLOW_blockelement_in_block246);
									blockelement();
									state.followingStackPointer--;

								}
								break;

							default:
								// After the COMMA at least one element is required, so COMMA
								// followed straight by SEMI raises EarlyExitException for decision
								// 10.
								if ( cnt10 >= 1 ) goto loop10;
								
								if (state.backtracking > 0) {state.failed = true; return ;}
								EarlyExitException eee10 =
									new EarlyExitException(10, input);
								throw eee10;
							}
							cnt10++;
						} while (true);

						loop10:
							;	// Stops C# compiler whinging that label 'loop10' has no statements

					}
					break;

				}

				// Sequence.g:79:76: ( datarateref )?
				int alt12 = 2;
				int LA12_0 = input.LA(1);

				// AT is the only token that opens a datarateref; a block without one goes straight
				// to the SEMI match.
				if ( (LA12_0 == AT) )
				{
					alt12 = 1;
				}
				switch (alt12) 
				{
				case 1 :
					// Sequence.g:0:0: datarateref
					{
						PushFollow(FOLLOW_datarateref_in_block250);
						datarateref();
						state.followingStackPointer--;

					}
					break;

				}

				// SEMI ends the block; blockarea then peeks at the next token to decide whether
				// another block follows.
				Match(input,SEMI,FOLLOW_SEMI_in_block253); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "block"


	// $ANTLR start "multiblock"
	// Sequence.g:81:1: public multiblock : multiblockstart multiblockpart ( SEMI multiblockpart )* RSPAREN ;
	public void multiblock() // throws RecognitionException [1]
	{   
		// Bracketed form: LSPAREN, one multiblockpart, further parts each preceded by SEMI, then
		// RSPAREN; e.g. LSPAREN UINT COLON BINPAT SEMI UINT COLON BINPAT RSPAREN holds two parts.
		try 
		{
			// Sequence.g:81:19: ( multiblockstart multiblockpart ( SEMI multiblockpart )* RSPAREN )
			// Sequence.g:81:21: multiblockstart multiblockpart ( SEMI multiblockpart )* RSPAREN
			{
				PushFollow(FOLLOW_multiblockstart_in_multiblock267);
				multiblockstart();
				state.followingStackPointer--;

				PushFollow(FOLLOW_multiblockpart_in_multiblock269);
				multiblockpart();
				state.followingStackPointer--;

				// Sequence.g:81:53: ( SEMI multiblockpart )*
				do 
				{
					int alt13 = 2;
					int LA13_0 = input.LA(1);

					// SEMI separates parts here, whereas a COMMA inside a part introduces that
					// part's second element run, so the two separators never compete for the same
					// decision.
					if ( (LA13_0 == SEMI) )
					{
						alt13 = 1;
					}


					switch (alt13) 
					{
					case 1 :
						// Sequence.g:81:55: SEMI multiblockpart
						{
							Match(input,SEMI,FOLLOW_SEMI_in_multiblock272); if (state.failed) return ;
							PushFollow(FOLLOW_multiblockpart_in_multiblock274);
							multiblockpart();
							state.followingStackPointer--;

						}
						break;

					default:
						goto loop13;
					}
				} while (true);

				loop13:
					;	// Stops C# compiler whinging that label 'loop13' has no statements

				// RSPAREN closes the bracket; if it is missing, the mismatch is reported at
				// whatever token stands here.
				Match(input,RSPAREN,FOLLOW_RSPAREN_in_multiblock278); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "multiblock"


	// $ANTLR start "multiblockstart"
	// Sequence.g:83:1: multiblockstart : LSPAREN ;
	private void multiblockstart() // throws RecognitionException [1]
	{   
		// Matches the single opening LSPAREN; keeping it as its own rule lets multiblock push a
		// follow set around it like any other sub-rule.
		try 
		{
			// Sequence.g:83:17: ( LSPAREN )
			// Sequence.g:83:19: LSPAREN
			{
				Match(input,LSPAREN,FOLLOW_LSPAREN_in_multiblockstart292); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "multiblockstart"


	// $ANTLR start "multiblockpart"
	// Sequence.g:85:1: multiblockpart : channel COLON ( blockelement )+ ( COMMA ( blockelement )+ )? ;
	private void multiblockpart() // throws RecognitionException [1]
	{   
		// A part is a channel selector, COLON, one or more block elements and an optional
		// COMMA-led second run, the same shape as a block body but without a name, datarateref or
		// SEMI.
		try 
		{
			// Sequence.g:85:16: ( channel COLON ( blockelement )+ ( COMMA ( blockelement )+ )? )
			// Sequence.g:85:18: channel COLON ( blockelement )+ ( COMMA ( blockelement )+ )?
			{
				PushFollow(FOLLOW_channel_in_multiblockpart306);
				channel();
				state.followingStackPointer--;

				Match(input,COLON,FOLLOW_COLON_in_multiblockpart308); if (state.failed) return ;
				// Sequence.g:85:32: ( blockelement )+
				int cnt14 = 0;
				do 
				{
					int alt14 = 2;
					int LA14_0 = input.LA(1);

					// This continue set differs from the one in block: it lists ANYDATA and MICRO
					// singly and does not include NAME, so a NAME token ends the element run of a
					// part.
					if ( (LA14_0 == ANYDATA || LA14_0 == MICRO || (LA14_0 >= UINT && LA14_0 <= SINT) || (LA14_0 >= OLDHEXINT && LA14_0 <= ORDINALINT) || LA14_0 == SYMBOL || (LA14_0 >= LONGHEX && LA14_0 <= BINPAT) || LA14_0 == LCPAREN || LA14_0 == FILENAME || LA14_0 == SYMBOLNAME) )
					{
						alt14 = 1;
					}


					switch (alt14) 
					{
					case 1 :
						// Sequence.g:85:34: blockelement
						{
							PushFollow(FOLLOW_blockelement_in_multiblockpart310);
							blockelement();
							state.followingStackPointer--;

						}
						break;

					default:
						// Leaves after at least one element; a channel and COLON with no element
						// after them raise EarlyExitException for decision 14.
						if ( cnt14 >= 1 ) goto loop14;
						
						if (state.backtracking > 0) {state.failed = true; return ;}
						EarlyExitException eee14 =
							new EarlyExitException(14, input);
						throw eee14;
					}
					cnt14++;
				} while (true);

				loop14:
					;	// Stops C# compiler whinging that label 'loop14' has no statements

				// Sequence.g:85:48: ( COMMA ( blockelement )+ )?
				int alt16 = 2;
				int LA16_0 = input.LA(1);

				if ( (LA16_0 == COMMA) )
				{
					alt16 = 1;
				}
				switch (alt16) 
				{
				case 1 :
					// Sequence.g:85:50: COMMA ( blockelement )+
					{
						Match(input,COMMA,FOLLOW_COMMA_in_multiblockpart313); if (state.failed) return ;
						// Sequence.g:85:56: ( blockelement )+
						int cnt15 = 0;
						do 
						{
							int alt15 = 2;
							int LA15_0 = input.LA(1);

							// Same continue set as the first run of this part, so both runs accept
							// the same element starts.
							if ( (LA15_0 == ANYDATA || LA15_0 == MICRO || (LA15_0 >= UINT && LA15_0 <= SINT) || (LA15_0 >= OLDHEXINT && LA15_0 <= ORDINALINT) || LA15_0 == SYMBOL || (LA15_0 >= LONGHEX && LA15_0 <= BINPAT) || LA15_0 == LCPAREN || LA15_0 == FILENAME || LA15_0 == SYMBOLNAME) )
							{
								alt15 = 1;
							}


							switch (alt15) 
							{
							case 1 :
								// Sequence.g:85:58: blockelement
								{
									PushFollow(FOLLOW_blockelement_in_multiblockpart315);
									blockelement();
									state.followingStackPointer--;

								}
								break;

							default:
								// COMMA with no element after it raises EarlyExitException for
								// decision 15.
								if ( cnt15 >= 1 ) goto loop15;
								
								if (state.backtracking > 0) {state.failed = true; return ;}
								EarlyExitException eee15 =
									new EarlyExitException(15, input);
								throw eee15;
							}
							cnt15++;
						} while (true);

						loop15:
							;	// Stops C# compiler whinging that label 'loop15' has no statements

					}
					break;

				}


			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "multiblockpart"


	// $ANTLR start "channel"
	// Sequence.g:87:1: channel : ( channeldefault | channelitem );
	private void channel() // throws RecognitionException [1]
	{   
		// Picks the channel form from one token: NAME selects channeldefault, while INTRANGE or an
		// integer or pattern-like token selects a comma-separated list of channelitem entries.
		try 
		{
			// Sequence.g:87:10: ( channeldefault | channelitem )
			int alt17 = 2;
			int LA17_0 = input.LA(1);

			if ( (LA17_0 == NAME) )
			{
				alt17 = 1;
			}
			else if ( (LA17_0 == INTRANGE || (LA17_0 >= UINT && LA17_0 <= SINT) || (LA17_0 >= OLDHEXINT && LA17_0 <= ORDINALINT) || LA17_0 == SYMBOL || (LA17_0 >= LONGHEX && LA17_0 <= BINPAT)) )
			{
				alt17 = 2;
			}
			else 
			{
				// Any other first token is a NoViableAltException for decision 17, state 0, unless
				// the parser is backtracking.
				if ( state.backtracking > 0 ) {state.failed = true; return ;}
				NoViableAltException nvae_d17s0 =
					new NoViableAltException("", 17, 0, input);

				throw nvae_d17s0;
			}
			switch (alt17) 
			{
			case 1 :
				// Sequence.g:87:12: channeldefault
				{
					PushFollow(FOLLOW_channeldefault_in_channel332);
					channeldefault();
					state.followingStackPointer--;

				}
				break;
			case 2 :
				// Sequence.g:87:29: channelitem ( COMMA channelitem )*
				{
					// E.g. INTRANGE COMMA UINT reads a range item and then an index item; the list
					// ends at the first token that is not COMMA, normally the COLON that
					// multiblockpart matches next.
					PushFollow(FOLLOW_channelitem_in_channel337);
					channelitem();
					state.followingStackPointer--;

					// Sequence.g:87:41: ( COMMA channelitem )*
					do 
					{
						int alt18 = 2;
						int LA18_0 = input.LA(1);

						if ( (LA18_0 == COMMA) )
						{
							alt18 = 1;
						}


						switch (alt18) 
						{
						case 1 :
							// Sequence.g:87:42: COMMA channelitem
							{
								Match(input,COMMA,FOLLOW_COMMA_in_channel340); if (state.failed) return ;
								PushFollow(FOLLOW_channelitem_in_channel342);
								channelitem();
								state.followingStackPointer--;

							}
							break;

						default:
							goto loop18;
						}
					} while (true);

					loop18:
						;	// Stops C# compiler whinging that label 'loop18' has no statements

				}
				break;

			}
		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "channel"


	// $ANTLR start "channeldefault"
	// Sequence.g:89:1: channeldefault : defaultkeyword ;
	private void channeldefault() // throws RecognitionException [1]
	{   
		// Accepts any NAME through defaultkeyword; which word it is is not compared here.
		try 
		{
			// Sequence.g:89:16: ( defaultkeyword )
			// Sequence.g:89:18: defaultkeyword
			{
				PushFollow(FOLLOW_defaultkeyword_in_channeldefault359);
				defaultkeyword();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "channeldefault"


	// $ANTLR start "channelitem"
	// Sequence.g:91:1: channelitem : ( channelrange | channelindex );
	private void channelitem() // throws RecognitionException [1]
	{   
		// INTRANGE selects channelrange, and UINT or the other listed types select channelindex; a
		// SINT admitted by channel's own test ends in the NoViableAltException below.
		try 
		{
			// Sequence.g:91:14: ( channelrange | channelindex )
			int alt19 = 2;
			int LA19_0 = input.LA(1);

			if ( (LA19_0 == INTRANGE) )
			{
				alt19 = 1;
			}
			else if ( (LA19_0 == UINT || (LA19_0 >= OLDHEXINT && LA19_0 <= ORDINALINT) || LA19_0 == SYMBOL || (LA19_0 >= LONGHEX && LA19_0 <= BINPAT)) )
			{
				// channelindex goes through integer, whose set test has the final say; tokens
				// chosen here but outside that set are rejected inside integer with
				// MismatchedSetException.
				alt19 = 2;
			}
			else 
			{
				if ( state.backtracking > 0 ) {state.failed = true; return ;}
				NoViableAltException nvae_d19s0 =
					new NoViableAltException("", 19, 0, input);

				throw nvae_d19s0;
			}
			switch (alt19) 
			{
			case 1 :
				// Sequence.g:91:16: channelrange
				{
					PushFollow(FOLLOW_channelrange_in_channelitem373);
					channelrange();
					state.followingStackPointer--;

				}
				break;
			case 2 :
				// Sequence.g:91:31: channelindex
				{
					PushFollow(FOLLOW_channelindex_in_channelitem375);
					channelindex();
					state.followingStackPointer--;

				}
				break;

			}
		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "channelitem"


	// $ANTLR start "channelrange"
	// Sequence.g:93:1: channelrange : INTRANGE ;
	private void channelrange() // throws RecognitionException [1]
	{   
		// A whole range arrives as one INTRANGE token, so the bounds are not split or checked
		// here.
		try 
		{
			// Sequence.g:93:15: ( INTRANGE )
			// Sequence.g:93:17: INTRANGE
			{
				Match(input,INTRANGE,FOLLOW_INTRANGE_in_channelrange384); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "channelrange"


	// $ANTLR start "channelindex"
	// Sequence.g:95:1: channelindex : integer ;
	private void channelindex() // throws RecognitionException [1]
	{   
		// Wraps integer so that a channel index gets its own follow set during recovery.
		try 
		{
			// Sequence.g:95:14: ( integer )
			// Sequence.g:95:16: integer
			{
				PushFollow(FOLLOW_integer_in_channelindex398);
				integer();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "channelindex"


	// $ANTLR start "patternfile"
	// Sequence.g:99:1: public patternfile : fileelement ( COMMA fileelement )* EOF ;
	public void patternfile() // throws RecognitionException [1]
	{   
		// Separate entry rule for a list of file elements separated by COMMA and ended by EOF;
		// e.g. LONGHEX COMMA NAME BINPAT EOF reads a raw pattern, then a keyword element that
		// takes BINPAT as its optional follower.
		try 
		{
			// Sequence.g:99:18: ( fileelement ( COMMA fileelement )* EOF )
			// Sequence.g:100:3: fileelement ( COMMA fileelement )* EOF
			{
				PushFollow(FOLLOW_fileelement_in_patternfile414);
				fileelement();
				state.followingStackPointer--;

				// Sequence.g:100:15: ( COMMA fileelement )*
				do 
				{
					int alt20 = 2;
					int LA20_0 = input.LA(1);

					// Only COMMA continues the list; any other token drops through to the EOF
					// match, which rejects trailing input.
					if ( (LA20_0 == COMMA) )
					{
						alt20 = 1;
					}


					switch (alt20) 
					{
					case 1 :
						// Sequence.g:100:17: COMMA fileelement
						{
							Match(input,COMMA,FOLLOW_COMMA_in_patternfile417); if (state.failed) return ;
							PushFollow(FOLLOW_fileelement_in_patternfile419);
							fileelement();
							state.followingStackPointer--;

						}
						break;

					default:
						goto loop20;
					}
				} while (true);

				loop20:
					;	// Stops C# compiler whinging that label 'loop20' has no statements

				// EOF is required, so this entry consumes the whole token stream or reports an
				// error.
				Match(input,EOF,FOLLOW_EOF_in_patternfile423); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "patternfile"


	// $ANTLR start "fileelement"
	// Sequence.g:102:1: fileelement : ( rawpattern | rawsymbol | filekeyword ( rawpattern | rawsymbol | filekeyword )? );
	private void fileelement() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:102:13: ( rawpattern | rawsymbol | filekeyword ( rawpattern | rawsymbol | filekeyword )? )
			int alt22 = 3;
			// Decided by one or two tokens: a numeric or pattern token is a raw pattern at once,
			// while NAME, SYMBOLNAME and SYMBOL need the second token before a branch is chosen.
			switch ( input.LA(1) ) 
			{
			case UINT:
			case SINT:
			case OLDHEXINT:
			case ORDINALINT:
			case LONGHEX:
			case SHORTHEXNUM:
			case BINPAT:
				{
				alt22 = 1;
				}
				break;
			case NAME:
				{
				// Both accepted sets give 3; the second token is read only to reject a NAME
				// followed by something no element can use.
				int LA22_2 = input.LA(2);

				if ( (LA22_2 == EOF || LA22_2 == COMMA || LA22_2 == NAME) )
				{
					alt22 = 3;
				}
				else if ( ((LA22_2 >= UINT && LA22_2 <= SINT) || (LA22_2 >= OLDHEXINT && LA22_2 <= ORDINALINT) || LA22_2 == SYMBOL || (LA22_2 >= LONGHEX && LA22_2 <= BINPAT)) )
				{
					alt22 = 3;
				}
				else 
				{
					if ( state.backtracking > 0 ) {state.failed = true; return ;}
					NoViableAltException nvae_d22s2 =
						new NoViableAltException("", 22, 2, input);

					throw nvae_d22s2;
				}
				}
				break;
			case SYMBOLNAME:
				{
				// For SYMBOLNAME the second token picks the branch: pattern-like types give 1,
				// SYMBOLNAME or SYMBOL give 2, and NAME, EOF or COMMA give 3.
				switch ( input.LA(2) ) 
				{
				case UINT:
				case SINT:
				case OLDHEXINT:
				case ORDINALINT:
				case LONGHEX:
				case SHORTHEXNUM:
				case BINPAT:
					{
					alt22 = 1;
					}
					break;
				case SYMBOLNAME:
				case SYMBOL:
					{
					alt22 = 2;
					}
					break;
				case NAME:
				case EOF:
				case COMMA:
					{
					alt22 = 3;
					}
					break;
				default:
					if ( state.backtracking > 0 ) {state.failed = true; return ;}
					NoViableAltException nvae_d22s5 =
						new NoViableAltException("", 22, 5, input);

					throw nvae_d22s5;
				}

				}
				break;
			case SYMBOL:
				{
				// SYMBOL followed by EOF, COMMA or another symbol token is a raw symbol; followed
				// by NAME it is routed to the keyword branch.
				int LA22_4 = input.LA(2);

				if ( (LA22_4 == EOF || LA22_4 == COMMA || LA22_4 == SYMBOL || LA22_4 == SYMBOLNAME) )
				{
					alt22 = 2;
				}
				else if ( (LA22_4 == NAME) )
				{
					alt22 = 3;
				}
				else 
				{
					if ( state.backtracking > 0 ) {state.failed = true; return ;}
					NoViableAltException nvae_d22s4 =
						new NoViableAltException("", 22, 4, input);

					throw nvae_d22s4;
				}
				}
				break;
			default:
				if ( state.backtracking > 0 ) {state.failed = true; return ;}
				NoViableAltException nvae_d22s0 =
					new NoViableAltException("", 22, 0, input);

				throw nvae_d22s0;
			}

			switch (alt22) 
			{
			case 1 :
				// Sequence.g:102:15: rawpattern
				{
					PushFollow(FOLLOW_rawpattern_in_fileelement433);
					rawpattern();
					state.followingStackPointer--;

				}
				break;
			case 2 :
				// Sequence.g:103:5: rawsymbol
				{
					PushFollow(FOLLOW_rawsymbol_in_fileelement435);
					rawsymbol();
					state.followingStackPointer--;

				}
				break;
			case 3 :
				// Sequence.g:104:5: filekeyword ( rawpattern | rawsymbol | filekeyword )?
				{
					// A keyword element may carry one optional follower, which is a pattern, a
					// symbol or another keyword.
					PushFollow(FOLLOW_filekeyword_in_fileelement437);
					filekeyword();
					state.followingStackPointer--;

					// Sequence.g:105:5: ( rawpattern | rawsymbol | filekeyword )?
					int alt21 = 4;
					// alt21 starts at 4, a value no case below handles, so any other token, such
					// as COMMA or EOF, leaves the keyword without a follower.
					switch ( input.LA(1) ) 
					{
						case UINT:
						case SINT:
						case OLDHEXINT:
						case ORDINALINT:
						case LONGHEX:
						case SHORTHEXNUM:
						case BINPAT:
							{
							alt21 = 1;
							}
							break;
						case SYMBOLNAME:
						case SYMBOL:
							{
							alt21 = 2;
							}
							break;
						case NAME:
							{
							alt21 = 3;
							}
							break;
					}

					switch (alt21) 
					{
						case 1 :
							// Sequence.g:105:6: rawpattern
							{
								PushFollow(FOLLOW_rawpattern_in_fileelement445);
								rawpattern();
								state.followingStackPointer--;

							}
							break;
						case 2 :
							// Sequence.g:106:3: rawsymbol
							{
								PushFollow(FOLLOW_rawsymbol_in_fileelement447);
								rawsymbol();
								state.followingStackPointer--;

							}
							break;
						case 3 :
							// Sequence.g:107:4: filekeyword
							{
								PushFollow(FOLLOW_filekeyword_in_fileelement449);
								filekeyword();
								state.followingStackPointer--;

							}
							break;

					}

				}
				break;

			}
		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "fileelement"


	// $ANTLR start "filekeyword"
	// Sequence.g:109:1: filekeyword : fileskeywords ;
	private void filekeyword() // throws RecognitionException [1]
	{   
		// Only wraps fileskeywords, so that a follow set for the keyword as a whole is pushed
		// here.
		try 
		{
			// Sequence.g:109:13: ( fileskeywords )
			// Sequence.g:112:3: fileskeywords
			{
				PushFollow(FOLLOW_fileskeywords_in_filekeyword461);
				fileskeywords();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "filekeyword"


	// $ANTLR start "fileskeywords"
	// Sequence.g:114:1: fileskeywords : ( skeyword | ukeyword );
	private void fileskeywords() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:114:15: ( skeyword | ukeyword )
			int alt23 = 2;
			int LA23_0 = input.LA(1);

			// Both alternatives are a single NAME, so the second token decides: EOF, COMMA or NAME
			// selects ukeyword, and a numeric or pattern token selects skeyword. E.g. NAME LONGHEX
			// gives skeyword and NAME COMMA gives ukeyword.
			if ( (LA23_0 == NAME) )
			{
				int LA23_1 = input.LA(2);

				if ( (LA23_1 == EOF || LA23_1 == COMMA || LA23_1 == NAME) )
				{
					alt23 = 2;
				}
				else if ( ((LA23_1 >= UINT && LA23_1 <= SINT) || (LA23_1 >= OLDHEXINT && LA23_1 <= ORDINALINT) || LA23_1 == SYMBOL || (LA23_1 >= LONGHEX && LA23_1 <= BINPAT)) )
				{
					alt23 = 1;
				}
				else 
				{
					if ( state.backtracking > 0 ) {state.failed = true; return ;}
					NoViableAltException nvae_d23s1 =
						new NoViableAltException("", 23, 1, input);

					throw nvae_d23s1;
				}
			}
			else 
			{
				// A first token other than NAME fails with decision 23, state 0.
				if ( state.backtracking > 0 ) {state.failed = true; return ;}
				NoViableAltException nvae_d23s0 =
					new NoViableAltException("", 23, 0, input);

				throw nvae_d23s0;
			}
			switch (alt23) 
			{
			case 1 :
				// Sequence.g:114:17: skeyword
				{
					PushFollow(FOLLOW_skeyword_in_fileskeywords475);
					skeyword();
					state.followingStackPointer--;

				}
				break;
			case 2 :
				// Sequence.g:114:28: ukeyword
				{
					PushFollow(FOLLOW_ukeyword_in_fileskeywords477);
					ukeyword();
					state.followingStackPointer--;

				}
				break;

			}
		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "fileskeywords"


	// $ANTLR start "compoundarg"
	// Sequence.g:117:1: public compoundarg[int channel, int first] : compoundargtype ( COMMA compoundargtype )* EOF ;
	public void compoundarg( int channel,  int first ) // throws RecognitionException [1]
	{   
		// Entry rule for a comma-separated argument list ended by EOF; e.g. NAME LPAREN RPAREN
		// COMMA FILENAME EOF reads a macro with empty parentheses and then a file reference.
		try 
		{
			// Sequence.g:117:42: ( compoundargtype ( COMMA compoundargtype )* EOF )
			// Sequence.g:118:3: compoundargtype ( COMMA compoundargtype )* EOF
			{
				PushFollow(FOLLOW_compoundargtype_in_compoundarg488);
				compoundargtype();
				state.followingStackPointer--;

				// Sequence.g:119:3: ( COMMA compoundargtype )*
				do 
				{
					int alt24 = 2;
					int LA24_0 = input.LA(1);

					// Only COMMA continues; anything else falls through to the EOF match, which
					// rejects trailing tokens.
					if ( (LA24_0 == COMMA) )
					{
						alt24 = 1;
					}


					switch (alt24) 
					{
					case 1 :
						// Sequence.g:120:5: COMMA compoundargtype
						{
							Match(input,COMMA,FOLLOW_COMMA_in_compoundarg491); if (state.failed) return ;
							PushFollow(FOLLOW_compoundargtype_in_compoundarg493);
							compoundargtype();
							state.followingStackPointer--;

						}
						break;

					default:
						goto loop24;
					}
				} while (true);

				loop24:
					;	// Stops C# compiler whinging that label 'loop24' has no statements

				Match(input,EOF,FOLLOW_EOF_in_compoundarg497); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "compoundarg"


	// $ANTLR start "compoundargtype"
	// Sequence.g:124:1: compoundargtype : ( rawpattern | rawsymbol | fileref | compoundargmacro | compoundargname );
	private void compoundargtype() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:124:18: ( rawpattern | rawsymbol | fileref | compoundargmacro | compoundargname )
			int alt25 = 5;
			// One token decides most cases: numeric or pattern types go to rawpattern, SYMBOLNAME
			// or SYMBOL to rawsymbol, and FILENAME to fileref; NAME needs the second token.
			switch ( input.LA(1) ) 
			{
			case UINT:
			case SINT:
			case OLDHEXINT:
			case ORDINALINT:
			case LONGHEX:
			case SHORTHEXNUM:
			case BINPAT:
				{
				alt25 = 1;
				}
				break;
			case SYMBOLNAME:
			case SYMBOL:
				{
				alt25 = 2;
				}
				break;
			case NAME:
				{
				// For NAME, LPAREN next means a macro with empty parentheses (5), RPAREN, EOF or
				// COMMA means a bare name (6), and a numeric or pattern token sends it to
				// rawpattern (1).
				int LA25_3 = input.LA(2);

				if ( (LA25_3 == LPAREN) )
				{
					alt25 = 5;
				}
				else if ( (LA25_3 == RPAREN || LA25_3 == EOF || LA25_3 == COMMA) )
				{
					alt25 = 6;
				}
				else if ( ((LA25_3 >= UINT && LA25_3 <= SINT) || (LA25_3 >= OLDHEXINT && LA25_3 <= ORDINALINT) || LA25_3 == SYMBOL || (LA25_3 >= LONGHEX && LA25_3 <= BINPAT)) )
				{
					alt25 = 1;
				}
				else 
				{
					if ( state.backtracking > 0 ) {state.failed = true; return ;}
					NoViableAltException nvae_d25s3 =
						new NoViableAltException("", 25, 3, input);

					throw nvae_d25s3;
				}
				}
				break;
			case FILENAME:
				{
				alt25 = 4;
				}
				break;
			default:
				// Any other first token is a NoViableAltException for decision 25, state 0.
				if ( state.backtracking > 0 ) {state.failed = true; return ;}
				NoViableAltException nvae_d25s0 =
					new NoViableAltException("", 25, 0, input);

				throw nvae_d25s0;
			}

			switch (alt25) 
			{
			case 1 :
				// Sequence.g:124:20: rawpattern
				{
					PushFollow(FOLLOW_rawpattern_in_compoundargtype508);
					rawpattern();
					state.followingStackPointer--;

				}
				break;
			case 2 :
				// Sequence.g:125:5: rawsymbol
				{
					PushFollow(FOLLOW_rawsymbol_in_compoundargtype510);
					rawsymbol();
					state.followingStackPointer--;

				}
				break;
			case 3 :
				// Sequence.g:126:6: rawpattern ( rawsymbol )?
				{
					PushFollow(FOLLOW_rawpattern_in_compoundargtype517);
					rawpattern();
					state.followingStackPointer--;

					// Sequence.g:127:3: ( rawsymbol )?
					int alt26 = 2;
					int LA26_0 = input.LA(1);

					if ( (LA26_0 == SYMBOLNAME || LA26_0 == SYMBOL) )
					{
						alt26 = 1;
					}
					switch (alt26) 
					{
					case 1 :
						// Sequence.g:0:0: rawsymbol
						{
							PushFollow(FOLLOW_rawsymbol_in_compoundargtype519);
							rawsymbol();
							state.followingStackPointer--;

						}
						break;

					}

				}
				break;
			case 4 :
				// Sequence.g:130:7: fileref
				{
					PushFollow(FOLLOW_fileref_in_compoundargtype527);
					fileref();
					state.followingStackPointer--;

				}
				break;
			case 5 :
				// Sequence.g:132:7: compoundargmacro
				{
					PushFollow(FOLLOW_compoundargmacro_in_compoundargtype531);
					compoundargmacro();
					state.followingStackPointer--;

				}
				break;
			case 6 :
				// Sequence.g:134:7: compoundargname
				{
					PushFollow(FOLLOW_compoundargname_in_compoundargtype535);
					compoundargname();
					state.followingStackPointer--;

				}
				break;

			}
		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "compoundargtype"


	// $ANTLR start "compoundargmacro"
	// Sequence.g:136:1: compoundargmacro : macroname LPAREN RPAREN ;
	private void compoundargmacro() // throws RecognitionException [1]
	{   
		// A macro reference with nothing between the parentheses; macroname also accepts
		// SYMBOLNAME and SYMBOL, but compoundargtype only routes NAME here.
		try 
		{
			// Sequence.g:136:18: ( macroname LPAREN RPAREN )
			// Sequence.g:136:20: macroname LPAREN RPAREN
			{
				PushFollow(FOLLOW_macroname_in_compoundargmacro543);
				macroname();
				state.followingStackPointer--;

				Match(input,LPAREN,FOLLOW_LPAREN_in_compoundargmacro545); if (state.failed) return ;
				Match(input,RPAREN,FOLLOW_RPAREN_in_compoundargmacro547); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "compoundargmacro"


	// $ANTLR start "compoundargname"
	// Sequence.g:138:1: compoundargname : NAME ;
	private void compoundargname() // throws RecognitionException [1]
	{   
		// A bare NAME argument, chosen when the NAME is followed by RPAREN, EOF or COMMA.
		try 
		{
			// Sequence.g:138:17: ( NAME )
			// Sequence.g:138:19: NAME
			{
				Match(input,NAME,FOLLOW_NAME_in_compoundargname561); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "compoundargname"


	// $ANTLR start "blockelement"
	// Sequence.g:142:1: public blockelement : ( fileref | rawpatterns | macro | blockref | repetition | multiblock ) ;
	public void blockelement() // throws RecognitionException [1]
	{   
		// Picks one element kind using up to three tokens of lookahead and calls that rule once;
		// block, multiblockpart and repetition loop around this rule to read several elements.
		try 
		{
			// Sequence.g:142:20: ( ( fileref | rawpatterns | macro | blockref | repetition | multiblock ) )
			// Sequence.g:143:3: ( fileref | rawpatterns | macro | blockref | repetition | multiblock )
			{
				// Sequence.g:143:3: ( fileref | rawpatterns | macro | blockref | repetition | multiblock )
				int alt27 = 6;
				int LA27_0 = input.LA(1);

				// FILENAME always means a file reference.
				if ( (LA27_0 == FILENAME) )
				{
					alt27 = 1;
				}
				else if ( (LA27_0 == ANYDATA || LA27_0 == UINT || LA27_0 == SINT || (LA27_0 >= OLDHEXINT && LA27_0 <= ORDINALINT) || LA27_0 == SYMBOL || (LA27_0 >= LONGHEX && LA27_0 <= BINPAT) || LA27_0 == MICRO || LA27_0 == SYMBOLNAME) )
				{
					// These token types select rawpatterns, which then reads as many consecutive
					// patterns as follow.
					alt27 = 2;
				}
				else if ( (LA27_0 == NAME) )
				{
					// NAME may start a macro call or a block reference, so the second token
					// decides: LPAREN means macro, a numeric or pattern token means blockref. E.g.
					// NAME LPAREN ... is a macro and NAME UINT is a blockref followed by another
					// element.
					int LA27_28 = input.LA(2);

					if ( (LA27_28 == LPAREN) )
					{
						alt27 = 3;
					}
					else if ( ((LA27_28 >= UINT && LA27_28 <= SINT) || (LA27_28 >= OLDHEXINT && LA27_28 <= ORDINALINT) || LA27_28 == SYMBOL || (LA27_28 >= LONGHEX && LA27_28 <= BINPAT)) )
					{
						alt27 = 4;
					}
					else 
					{
						// A NAME followed by anything else fails with decision 27, state 28.
						if ( state.backtracking > 0 ) {state.failed = true; return ;}
						NoViableAltException nvae_d27s28 =
							new NoViableAltException("", 27, 28, input);

						throw nvae_d27s28;
					}
				}
				else if ( (LA27_0 == SYMBOLNAME) )
				{
					switch ( input.LA(2) ) 
					{
					case ANYDATA:
					case UINT:
					case SINT:
					case OLDHEXINT:
					case ORDINALINT:
					case SYMBOL:
					case LONGHEX:
					case SHORTHEXNUM:
					case BINPAT:
					case MICRO:
					case SYMBOLNAME:
						{
						alt27 = 2;
						}
						break;
					case NAME:
						{
						int LA27_29 = input.LA(3);

						if ( (LA27_29 == LPAREN) )
						{
							alt27 = 3;
						}
						else if ( ((LA27_29 >= UINT && LA27_29 <= SINT) || (LA27_29 >= OLDHEXINT && LA27_29 <= ORDINALINT) || LA27_29 == SYMBOL || (LA27_29 >= LONGHEX && LA27_29 <= BINPAT)) )
						{
							alt27 = 4;
						}
						else 
						{
							if ( state.backtracking > 0 ) {state.failed = true; return ;}
							NoViableAltException nvae_d27s29 =
								new NoViableAltException("", 27, 29, input);

							throw nvae_d27s29;
						}
						}
						break;
					case LCPAREN:
						{
						alt27 = 6;
						}
						break;
					default:
						if ( state.backtracking > 0 ) {state.failed = true; return ;}
						NoViableAltException nvae_d27s27 =
							new NoViableAltException("", 27, 27, input);

						throw nvae_d27s27;
					}

				}
				else if ( (LA27_0 == LCPAREN) )
				{
					// LCPAREN selects multiblock.
					alt27 = 6;
				}
				else 
				{
					// Any other token is a NoViableAltException for decision 27, state 0.
					if ( state.backtracking > 0 ) {state.failed = true; return ;}
					NoViableAltException nvae_d27s0 =
						new NoViableAltException("", 27, 0, input);

					throw nvae_d27s0;
				}
				switch (alt27) 
				{
				case 1 :
					// Sequence.g:143:6: fileref
					{
						PushFollow(FOLLOW_fileref_in_blockelement584);
						fileref();
						state.followingStackPointer--;

					}
					break;
				case 2 :
					// Sequence.g:144:6: rawpatterns
					{
						PushFollow(FOLLOW_rawpatterns_in_blockelement592);
						rawpatterns();
						state.followingStackPointer--;

					}
					break;
				case 3 :
					// Sequence.g:145:6: macro
					{
						PushFollow(FOLLOW_macro_in_blockelement596);
						macro();
						state.followingStackPointer--;

					}
					break;
				case 4 :
					// Sequence.g:146:6: blockref
					{
						PushFollow(FOLLOW_blockref_in_blockelement588);
						blockref();
						state.followingStackPointer--;

					}
					break;
				case 5 :
					// Sequence.g:148:6: repetition
					{
						PushFollow(FOLLOW_repetition_in_blockelement600);
						repetition();
						state.followingStackPointer--;

					}
					break;
				case 6 :
					// Sequence.g:149:6: multiblock
					{
						PushFollow(FOLLOW_multiblock_in_blockelement604);
						multiblock();
						state.followingStackPointer--;

					}
					break;

				}


			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "blockelement"


	// $ANTLR start "datarateref"
	// Sequence.g:153:1: datarateref : AT integer ;
	private void datarateref() // throws RecognitionException [1]
	{ 
		// AT followed by an integer; block calls this rule only when AT is the next token.
		try 
		{
			// Sequence.g:153:13: ( AT integer )
			// Sequence.g:153:15: AT integer
			{
				Match(input,AT,FOLLOW_AT_in_datarateref613); if (state.failed) return ;
				PushFollow(FOLLOW_integer_in_datarateref615);
				integer();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "datarateref"


	// $ANTLR start "blockref"
	// Sequence.g:175:1: blockref : blockname ;
	private void blockref() // throws RecognitionException [1]
	{
		// A reference is just a blockname, so it is checked against the same token set as the name
		// of a block definition.
		try 
		{
			// Sequence.g:175:11: ( blockname )
			// Sequence.g:175:13: blockname
			{
				PushFollow(FOLLOW_blockname_in_blockref633);
				blockname();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "blockref"


	// $ANTLR start "repetition"
	// Sequence.g:181:1: repetition : repetitioncount LCPAREN blockelement ( COMMA blockelement )* RCPAREN ;
	private void repetition() // throws RecognitionException [1]
	{   
		// Parses a count, LCPAREN, one or more comma-separated block elements and RCPAREN; e.g.
		// UINT LCPAREN LONGHEX COMMA BINPAT RCPAREN holds two elements. Elements are read through
		// blockelement, so nesting is bounded only by the call stack.
		try 
		{
			// Sequence.g:181:14: ( repetitioncount LCPAREN blockelement ( COMMA blockelement )* RCPAREN )
			// Sequence.g:181:16: repetitioncount LCPAREN blockelement ( COMMA blockelement )* RCPAREN
			{
				PushFollow(FOLLOW_repetitioncount_in_repetition647);
				repetitioncount();
				state.followingStackPointer--;

				// LCPAREN has to follow the count directly.
				Match(input,LCPAREN,FOLLOW_LCPAREN_in_repetition649); if (state.failed) return ;
				PushFollow(FOLLOW_blockelement_in_repetition651);
				blockelement();
				state.followingStackPointer--;

				// Sequence.g:181:54: ( COMMA blockelement )*
				do 
				{
					int alt28 = 2;
					int LA28_0 = input.LA(1);

					// Only COMMA continues the element list; any other token goes on to the
					// RCPAREN match.
					if ( (LA28_0 == COMMA) )
					{
						alt28 = 1;
					}


					switch (alt28) 
					{
					case 1 :
						// Sequence.g:181:56: COMMA blockelement
						{
							Match(input,COMMA,FOLLOW_COMMA_in_repetition654); if (state.failed) return ;
							PushFollow(FOLLOW_blockelement_in_repetition656);
							blockelement();
							state.followingStackPointer--;

						}
						break;

					default:
						goto loop28;
					}
				} while (true);

				loop28:
					;	// Stops C# compiler whinging that label 'loop28' has no statements

				// RCPAREN closes the repetition; if it is missing, the mismatch is reported at
				// whatever token stands here.
				Match(input,RCPAREN,FOLLOW_RCPAREN_in_repetition660); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "repetition"


	// $ANTLR start "repetitioncount"
	// Sequence.g:183:1: repetitioncount : integer ;
	private void repetitioncount() // throws RecognitionException [1]
	{   
		// The count is any token integer accepts and its value is never checked, so zero or a
		// signed count passes syntactically.
		try 
		{
			// Sequence.g:183:17: ( integer )
			// Sequence.g:183:19: integer
			{
				PushFollow(FOLLOW_integer_in_repetitioncount674);
				integer();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "repetitioncount"


	// $ANTLR start "fileref"
	// Sequence.g:187:1: fileref : FILENAME ;
	private void fileref() // throws RecognitionException [1]
	{ 
		// Matches one FILENAME token; blockelement and compoundargtype both reach it.
		try 
		{
			// Sequence.g:187:9: ( FILENAME )
			// Sequence.g:188:3: FILENAME
			{
				Match(input,FILENAME,FOLLOW_FILENAME_in_fileref689); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "fileref"


	// $ANTLR start "rawpatterns"
	// Sequence.g:200:1: rawpatterns : ( rawpattern )+ ;
	private void rawpatterns() // throws RecognitionException [1]
	{   
		// One or more raw patterns back to back with no separators; e.g. LONGHEX BINPAT LONGHEX
		// makes a single element of three patterns.
		try 
		{
			// Sequence.g:200:13: ( ( rawpattern )+ )
			// Sequence.g:200:15: ( rawpattern )+
			{
				// Sequence.g:200:15: ( rawpattern )+
				int cnt29 = 0;
				do 
				{
					int alt29 = 2;
					int LA29_0 = input.LA(1);

					// Continues on the listed types; each pass hands the token to rawpattern, and
					// pattern then picks the hex or binary form.
					if ( (LA29_0 == UINT || LA29_0 == SINT || (LA29_0 >= OLDHEXINT && LA29_0 <= ORDINALINT) || LA29_0 == SYMBOL || (LA29_0 >= LONGHEX && LA29_0 <= BINPAT) || LA29_0 == SYMBOLNAME) )
					{
						alt29 = 1;
					}


					switch (alt29) 
					{
					case 1 :
						// Sequence.g:200:15: rawpattern
						{
							PushFollow(FOLLOW_rawpattern_in_rawpatterns704);
							rawpattern();
							state.followingStackPointer--;

						}
						break;

					default:
						// Leaves after at least one pattern; if the first token cannot start one,
						// EarlyExitException for decision 29.
						if ( cnt29 >= 1 ) goto loop29;
						
						if (state.backtracking > 0) {state.failed = true; return ;}
						EarlyExitException eee29 =
							new EarlyExitException(29, input);
						throw eee29;
					}
					cnt29++;
				} while (true);

				loop29:
					;	// Stops C# compiler whinging that label 'loop29' has no statements

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "rawpatterns"


	// $ANTLR start "rawpattern"
	// Sequence.g:204:1: rawpattern : pattern ;
	private void rawpattern() // throws RecognitionException [1]
	{   
		// Wraps pattern so that a follow set is pushed around each single pattern.
		try 
		{
			// Sequence.g:204:12: ( pattern )
			// Sequence.g:204:14: pattern
			{
				PushFollow(FOLLOW_pattern_in_rawpattern727);
				pattern();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "rawpattern"


	// $ANTLR start "rawsymbol"
	// Sequence.g:208:1: rawsymbol : symbol ;
	private void rawsymbol() // throws RecognitionException [1]
	{   
		// Wraps symbol, which reads a two-token symbol.
		try 
		{
			// Sequence.g:208:11: ( symbol )
			// Sequence.g:208:13: symbol
			{
				PushFollow(FOLLOW_symbol_in_rawsymbol741);
				symbol();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "rawsymbol"


	// $ANTLR start "macro"
	// Sequence.g:218:1: macro : macroname LPAREN macroarg ( COMMA macroarg )* RPAREN ;
	private void macro() // throws RecognitionException [1]
	{   
		// macroname, LPAREN, at least one argument, further arguments each after COMMA, then
		// RPAREN; e.g. NAME LPAREN NAME EQUALS UINT RPAREN has one named argument. Unlike
		// compoundargmacro, empty parentheses are not accepted here.
		try 
		{
			// Sequence.g:218:8: ( macroname LPAREN macroarg ( COMMA macroarg )* RPAREN )
			// Sequence.g:218:10: macroname LPAREN macroarg ( COMMA macroarg )* RPAREN
			{
				PushFollow(FOLLOW_macroname_in_macro758);
				macroname();
				state.followingStackPointer--;

				// LPAREN has to follow the name directly; blockelement only chose this rule after
				// seeing it.
				Match(input,LPAREN,FOLLOW_LPAREN_in_macro760); if (state.failed) return ;
				PushFollow(FOLLOW_macroarg_in_macro763);
				macroarg();
				state.followingStackPointer--;

				// Sequence.g:218:36: ( COMMA macroarg )*
				do 
				{
					int alt30 = 2;
					int LA30_0 = input.LA(1);

					// Only COMMA continues the argument list; any other token goes on to the
					// RPAREN match.
					if ( (LA30_0 == COMMA) )
					{
						alt30 = 1;
					}


					switch (alt30) 
					{
					case 1 :
						// Sequence.g:218:38: COMMA macroarg
						{
							Match(input,COMMA,FOLLOW_COMMA_in_macro766); if (state.failed) return ;
							PushFollow(FOLLOW_macroarg_in_macro768);
							macroarg();
							state.followingStackPointer--;

						}
						break;

					default:
						goto loop30;
					}
				} while (true);

				loop30:
					;	// Stops C# compiler whinging that label 'loop30' has no statements

				// RPAREN closes the call; if it is missing, the mismatch is reported at whatever
				// token stands here.
				Match(input,RPAREN,FOLLOW_RPAREN_in_macro775); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "macro"


	// $ANTLR start "macroarg"
	// Sequence.g:220:1: macroarg : ( plainmacroarg | namedmacroarg );
	private void macroarg() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:220:10: ( plainmacroarg | namedmacroarg )
			int alt31 = 2;
			int LA31_0 = input.LA(1);

			// A NAME needs a second look: EQUALS after it makes a named argument, and a token
			// numbered NAME through FILENAME makes it a plain value.
			if ( (LA31_0 == NAME) )
			{
				int LA31_1 = input.LA(2);

				if ( (LA31_1 == EQUALS) )
				{
					alt31 = 2;
				}
				else if ( ((LA31_1 >= NAME && LA31_1 <= FILENAME)) )
				{
					alt31 = 1;
				}
				else 
				{
					// A NAME followed by anything else fails with decision 31, state 1.
					if ( state.backtracking > 0 ) {state.failed = true; return ;}
					NoViableAltException nvae_d31s1 =
						new NoViableAltException("", 31, 1, input);

					throw nvae_d31s1;
				}
			}
			else if ( ((LA31_0 >= ANYDATA && LA31_0 <= FILENAME)) )
			{
				// Other first tokens in the ANYDATA through FILENAME range go straight to the
				// plain form.
				alt31 = 1;
			}
			else 
			{
				if ( state.backtracking > 0 ) {state.failed = true; return ;}
				NoViableAltException nvae_d31s0 =
					new NoViableAltException("", 31, 0, input);

				throw nvae_d31s0;
			}
			switch (alt31) 
			{
			case 1 :
				// Sequence.g:220:12: plainmacroarg
				{
					PushFollow(FOLLOW_plainmacroarg_in_macroarg789);
					plainmacroarg();
					state.followingStackPointer--;

				}
				break;
			case 2 :
				// Sequence.g:221:5: namedmacroarg
				{
					PushFollow(FOLLOW_namedmacroarg_in_macroarg791);
					namedmacroarg();
					state.followingStackPointer--;

				}
				break;

			}
		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "macroarg"


	// $ANTLR start "plainmacroarg"
	// Sequence.g:223:1: plainmacroarg : macroargvalue ;
	private void plainmacroarg() // throws RecognitionException [1]
	{   
		// A plain argument is only a value; it shares macroargvalue with the named form.
		try 
		{
			// Sequence.g:223:15: ( macroargvalue )
			// Sequence.g:223:17: macroargvalue
			{
				PushFollow(FOLLOW_macroargvalue_in_plainmacroarg800);
				macroargvalue();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "plainmacroarg"


	// $ANTLR start "namedmacroarg"
	// Sequence.g:225:1: namedmacroarg : macroargname EQUALS macroargvalue ;
	private void namedmacroarg() // throws RecognitionException [1]
	{   
		// name EQUALS value, where the value side uses the same macroargvalue choice as a plain
		// argument.
		try 
		{
			// Sequence.g:225:16: ( macroargname EQUALS macroargvalue )
			// Sequence.g:225:18: macroargname EQUALS macroargvalue
			{
				PushFollow(FOLLOW_macroargname_in_namedmacroarg814);
				macroargname();
				state.followingStackPointer--;

				Match(input,EQUALS,FOLLOW_EQUALS_in_namedmacroarg816); if (state.failed) return ;
				PushFollow(FOLLOW_macroargvalue_in_namedmacroarg818);
				macroargvalue();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "namedmacroarg"


	// $ANTLR start "macroargvalue"
	// Sequence.g:227:1: macroargvalue : ( NAME | fpoint | FILENAME | ANYDATA | oldhexint | rawdataarg );
	private void macroargvalue() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:228:3: ( NAME | fpoint | FILENAME | ANYDATA | oldhexint | rawdataarg )
			int alt32 = 6;
			// Each case maps one token type to a value form: NAME, FILENAME and ANYDATA are single
			// tokens, UINT, SINT and FLOAT are numbers with an optional unit, OLDHEXINT goes to
			// oldhexint, and the remaining pattern and symbol types go to rawdataarg.
			switch ( input.LA(1) ) 
			{
			case NAME:
				{
				alt32 = 1;
				}
				break;
			case UINT:
			case SINT:
			// UINT and SINT are taken as numbers here, so a plain integer argument is read by
			// fpoint and may carry a unit token after it.
			case FLOAT:
				{
				alt32 = 2;
				}
				break;
			case FILENAME:
				{
				alt32 = 3;
				}
				break;
			case ANYDATA:
				{
				alt32 = 4;
				}
				break;
			case OLDHEXINT:
				{
				alt32 = 5;
				}
				break;
			case ORDINALINT:
			case SYMBOL:
			case LONGHEX:
			case SHORTHEXNUM:
			case BINPAT:
			case SYMBOLNAME:
				{
				alt32 = 6;
				}
				break;
			default:
				if ( state.backtracking > 0 ) {state.failed = true; return ;}
				NoViableAltException nvae_d32s0 =
					new NoViableAltException("", 32, 0, input);

				// Any other token is a NoViableAltException for decision 32, state 0.
				throw nvae_d32s0;
			}

			switch (alt32) 
			{
			case 1 :
				// Sequence.g:229:5: NAME
				{
					Match(input,NAME,FOLLOW_NAME_in_macroargvalue832); if (state.failed) return ;

				}
				break;
			case 2 :
				// Sequence.g:230:6: fpoint
				{
					PushFollow(FOLLOW_fpoint_in_macroargvalue843);
					fpoint();
					state.followingStackPointer--;

				}
				break;
			case 3 :
				// Sequence.g:231:6: FILENAME
				{
					Match(input,FILENAME,FOLLOW_FILENAME_in_macroargvalue848); if (state.failed) return ;

				}
				break;
			case 4 :
				// Sequence.g:232:6: ANYDATA
				{
					Match(input,ANYDATA,FOLLOW_ANYDATA_in_macroargvalue852); if (state.failed) return ;

				}
				break;
			case 5 :
				// Sequence.g:233:6: oldhexint
				{
					PushFollow(FOLLOW_oldhexint_in_macroargvalue856);
					oldhexint();
					state.followingStackPointer--;

				}
				break;
			case 6 :
				// Sequence.g:234:6: rawdataarg
				{
					PushFollow(FOLLOW_rawdataarg_in_macroargvalue860);
					rawdataarg();
					state.followingStackPointer--;

				}
				break;

			}
		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "macroargvalue"


	// $ANTLR start "rawdataarg"
	// Sequence.g:237:1: rawdataarg : ( symbol | pattern ) ;
	private void rawdataarg() // throws RecognitionException [1]
	{   
		// SYMBOLNAME or SYMBOL start a symbol, and the numeric and pattern types start a pattern;
		// anything else is a NoViableAltException for decision 33.
		try 
		{
			// Sequence.g:238:3: ( ( symbol | pattern ) )
			// Sequence.g:238:5: ( symbol | pattern )
			{
				// Sequence.g:238:5: ( symbol | pattern )
				int alt33 = 2;
				int LA33_0 = input.LA(1);

				if ( (LA33_0 == SYMBOLNAME || LA33_0 == SYMBOL) )
				{
					alt33 = 1;
				}
				else if ( (LA33_0 == UINT || LA33_0 == SINT || (LA33_0 >= OLDHEXINT && LA33_0 <= ORDINALINT) || (LA33_0 >= LONGHEX && LA33_0 <= BINPAT)) )
				{
					alt33 = 2;
				}
				else 
				{
					if ( state.backtracking > 0 ) {state.failed = true; return ;}
					NoViableAltException nvae_d33s0 =
						new NoViableAltException("", 33, 0, input);

					throw nvae_d33s0;
				}
				switch (alt33) 
				{
				case 1 :
					// Sequence.g:239:44: symbol
					{
						PushFollow(FOLLOW_symbol_in_rawdataarg870);
						symbol();
						state.followingStackPointer--;

					}
					break;
				case 2 :
					// Sequence.g:240:44: pattern
					{
						PushFollow(FOLLOW_pattern_in_rawdataarg872);
						pattern();
						state.followingStackPointer--;

					}
					break;

				}


			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "rawdataarg"


	// $ANTLR start "sequenceitem"
	// Sequence.g:243:1: sequenceitem : sequencestep loopto ;
	private void sequenceitem() // throws RecognitionException [1]
	{  
		// Each item is a step followed by a loopto clause, both mandatory; e.g. NAME SEMI NAME
		// UINT SEMI reads NAME SEMI as the step, then a NAME keyword, an integer and SEMI as
		// loopto.
		try 
		{
			// Sequence.g:243:13: ( sequencestep loopto )
			// Sequence.g:243:15: sequencestep loopto
			{
				PushFollow(FOLLOW_sequencestep_in_sequenceitem885);
				sequencestep();
				state.followingStackPointer--;

				PushFollow(FOLLOW_loopto_in_sequenceitem887);
				loopto();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "sequenceitem"


	// $ANTLR start "sequencestep"
	// Sequence.g:261:1: sequencestep : ( sequencenumber )? sequenceblock ( COMMA seqBranchDef )? ( COMMA seqLoopDef )? ( COMMA seqTrigOutDef )? ( COMMA seqSyncDef )? SEMI ;
	private void sequencestep() // throws RecognitionException [1]
	{  
		// An optional leading number, a block name, up to four optional comma clauses in fixed
		// order (seqBranchDef, seqLoopDef, seqTrigOutDef, seqSyncDef), then SEMI.
		try 
		{
			// Sequence.g:274:3: ( ( sequencenumber )? sequenceblock ( COMMA seqBranchDef )? ( COMMA seqLoopDef )? ( COMMA seqTrigOutDef )? ( COMMA seqSyncDef )? SEMI )
			// Sequence.g:274:5: ( sequencenumber )? sequenceblock ( COMMA seqBranchDef )? ( COMMA seqLoopDef )? ( COMMA seqTrigOutDef )? ( COMMA seqSyncDef )? SEMI
			{
				// Sequence.g:274:5: ( sequencenumber )?
				int alt34 = 2;
				int LA34_0 = input.LA(1);

				// UINT, OLDHEXINT or ORDINALINT at the start is taken as the step number, but
				// sequencenumber goes through ordinal, whose Match passes only ORDINALINT.
				if ( (LA34_0 == UINT || LA34_0 == OLDHEXINT || LA34_0 == ORDINALINT) )
				{
					alt34 = 1;
				}
				switch (alt34) 
				{
				case 1 :
					// Sequence.g:0:0: sequencenumber
					{
						PushFollow(FOLLOW_sequencenumber_in_sequencestep896);
						sequencenumber();
						state.followingStackPointer--;

					}
					break;

				}

				PushFollow(FOLLOW_sequenceblock_in_sequencestep898);
				sequenceblock();
				state.followingStackPointer--;

				// Sequence.g:275:3: ( COMMA seqBranchDef )?
				int alt35 = 2;
				// Each optional clause is committed only after looking past its COMMA;
				// seqBranchDef needs LPAREN or NAME as the second token.
				int LA35_0 = input.LA(1);

				if ( (LA35_0 == COMMA) )
				{
					int LA35_1 = input.LA(2);

					if ( (LA35_1 == LPAREN || LA35_1 == NAME) )
					{
						// seqBranchDef is tested first and accepts NAME as the second token, so
						// the first COMMA NAME after the block name is always read as a branch
						// clause; the later tests only see what follows it.
						alt35 = 1;
					}
				}
				switch (alt35) 
				{
				case 1 :
					// Sequence.g:276:5: COMMA seqBranchDef
					{
						Match(input,COMMA,FOLLOW_COMMA_in_sequencestep902); if (state.failed) return ;
						PushFollow(FOLLOW_seqBranchDef_in_sequencestep904);
						seqBranchDef();
						state.followingStackPointer--;

					}
					break;

				}

				// Sequence.g:279:3: ( COMMA seqLoopDef )?
				int alt36 = 2;
				// seqLoopDef is chosen when COMMA, NAME and then a numeric or pattern token
				// follow, which needs three tokens of lookahead.
				int LA36_0 = input.LA(1);

				if ( (LA36_0 == COMMA) )
				{
					int LA36_1 = input.LA(2);

					if ( (LA36_1 == NAME) )
					{
						int LA36_3 = input.LA(3);

						if ( ((LA36_3 >= UINT && LA36_3 <= SINT) || (LA36_3 >= OLDHEXINT && LA36_3 <= ORDINALINT) || LA36_3 == SYMBOL || (LA36_3 >= LONGHEX && LA36_3 <= BINPAT)) )
						{
							alt36 = 1;
						}
					}
				}
				switch (alt36) 
				{
				case 1 :
					// Sequence.g:280:5: COMMA seqLoopDef
					{
						Match(input,COMMA,FOLLOW_COMMA_in_sequencestep911); if (state.failed) return ;
						PushFollow(FOLLOW_seqLoopDef_in_sequencestep913);
						seqLoopDef();
						state.followingStackPointer--;

					}
					break;

				}

				// Sequence.g:283:3: ( COMMA seqTrigOutDef )?
				int alt37 = 2;
				// seqTrigOutDef is chosen when COMMA and NAME are followed by SEMI, INTRANGE, or a
				// numeric or pattern token.
				int LA37_0 = input.LA(1);

				if ( (LA37_0 == COMMA) )
				{
					int LA37_1 = input.LA(2);

					if ( (LA37_1 == NAME) )
					{
						int LA37_3 = input.LA(3);

						if ( (LA37_3 == SEMI || LA37_3 == INTRANGE || (LA37_3 >= UINT && LA37_3 <= SINT) || (LA37_3 >= OLDHEXINT && LA37_3 <= ORDINALINT) || LA37_3 == SYMBOL || (LA37_3 >= LONGHEX && LA37_3 <= BINPAT)) )
						{
							alt37 = 1;
						}
					}
				}
				switch (alt37) 
				{
				case 1 :
					// Sequence.g:284:5: COMMA seqTrigOutDef
					{
						Match(input,COMMA,FOLLOW_COMMA_in_sequencestep920); if (state.failed) return ;
						PushFollow(FOLLOW_seqTrigOutDef_in_sequencestep922);
						seqTrigOutDef();
						state.followingStackPointer--;

					}
					break;

				}

				// Sequence.g:287:3: ( COMMA seqSyncDef )?
				int alt38 = 2;
				// seqSyncDef uses the seqTrigOutDef test plus COMMA as an allowed third token;
				// since the tests run in order, an input matching both is claimed by
				// seqTrigOutDef.
				int LA38_0 = input.LA(1);

				if ( (LA38_0 == COMMA) )
				{
					int LA38_1 = input.LA(2);

					if ( (LA38_1 == NAME) )
					{
						int LA38_3 = input.LA(3);

						if ( (LA38_3 == SEMI || LA38_3 == COMMA || LA38_3 == INTRANGE || (LA38_3 >= UINT && LA38_3 <= SINT) || (LA38_3 >= OLDHEXINT && LA38_3 <= ORDINALINT) || LA38_3 == SYMBOL || (LA38_3 >= LONGHEX && LA38_3 <= BINPAT)) )
						{
							alt38 = 1;
						}
					}
				}
				switch (alt38) 
				{
				case 1 :
					// Sequence.g:288:5: COMMA seqSyncDef
					{
						Match(input,COMMA,FOLLOW_COMMA_in_sequencestep929); if (state.failed) return ;
						PushFollow(FOLLOW_seqSyncDef_in_sequencestep931);
						seqSyncDef();
						state.followingStackPointer--;

					}
					break;

				}


				// SEMI ends the step; loopto follows immediately within sequenceitem.
				Match(input,SEMI,FOLLOW_SEMI_in_sequencestep936); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "sequencestep"


	// $ANTLR start "sequencenumber"
	// Sequence.g:340:1: sequencenumber : ordinal ;
	private void sequencenumber() // throws RecognitionException [1]
	{    
		// Wraps ordinal, which matches ORDINALINT only.
		try 
		{
			// Sequence.g:353:3: ( ordinal )
			// Sequence.g:353:5: ordinal
			{
				PushFollow(FOLLOW_ordinal_in_sequencenumber950);
				ordinal();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "sequencenumber"


	// $ANTLR start "sequenceblock"
	// Sequence.g:355:1: sequenceblock : blockname ;
	private void sequenceblock() // throws RecognitionException [1]
	{
		// The step's block is named with the same token set as a block definition.
		try 
		{
			// Sequence.g:357:3: ( blockname )
			// Sequence.g:357:5: blockname
			{
				PushFollow(FOLLOW_blockname_in_sequenceblock959);
				blockname();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "sequenceblock"


	// $ANTLR start "loopto"
	// Sequence.g:359:1: loopto : looptokeyword integer ( COMMA seqLoopDef )? SEMI ;
	private void loopto() // throws RecognitionException [1]
	{   
		// A NAME keyword whose text is not compared, an integer, an optional COMMA seqLoopDef, and
		// SEMI; e.g. NAME UINT COMMA UINT NAME SEMI includes the optional clause.
		try 
		{
			// Sequence.g:359:9: ( looptokeyword integer ( COMMA seqLoopDef )? SEMI )
			// Sequence.g:359:11: looptokeyword integer ( COMMA seqLoopDef )? SEMI
			{
				PushFollow(FOLLOW_looptokeyword_in_loopto969);
				looptokeyword();
				state.followingStackPointer--;

				PushFollow(FOLLOW_integer_in_loopto971);
				integer();
				state.followingStackPointer--;

				// Sequence.g:360:3: ( COMMA seqLoopDef )?
				int alt39 = 2;
				int LA39_0 = input.LA(1);

				// A single COMMA is enough to commit to seqLoopDef here, unlike sequencestep,
				// which looks further ahead.
				if ( (LA39_0 == COMMA) )
				{
					alt39 = 1;
				}
				switch (alt39) 
				{
				case 1 :
					// Sequence.g:361:5: COMMA seqLoopDef
					{
						Match(input,COMMA,FOLLOW_COMMA_in_loopto975); if (state.failed) return ;
						PushFollow(FOLLOW_seqLoopDef_in_loopto977);
						seqLoopDef();
						state.followingStackPointer--;

					}
					break;

				}

				// SEMI closes the loopto clause and with it the whole sequence item.
				Match(input,SEMI,FOLLOW_SEMI_in_loopto982); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "loopto"


	// $ANTLR start "seqBranchDef"
	// Sequence.g:401:1: seqBranchDef : ifkeyword LPAREN NAME RPAREN ;
	private void seqBranchDef() // throws RecognitionException [1]
	{
		// ifkeyword, LPAREN, NAME, RPAREN; e.g. NAME LPAREN NAME RPAREN. The keyword's text is not
		// compared, only its token type.
		try 
		{
			// Sequence.g:403:3: ( ifkeyword LPAREN NAME RPAREN )
			// Sequence.g:403:5: ifkeyword LPAREN NAME RPAREN
			{
				PushFollow(FOLLOW_ifkeyword_in_seqBranchDef996);
				ifkeyword();
				state.followingStackPointer--;

				Match(input,LPAREN,FOLLOW_LPAREN_in_seqBranchDef998); if (state.failed) return ;
				Match(input,NAME,FOLLOW_NAME_in_seqBranchDef1000); if (state.failed) return ;
				Match(input,RPAREN,FOLLOW_RPAREN_in_seqBranchDef1002); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "seqBranchDef"


	// $ANTLR start "seqLoopDef"
	// Sequence.g:404:1: seqLoopDef : integer ( NAME )? ;
	private void seqLoopDef() // throws RecognitionException [1]
	{   
		// An integer with an optional NAME after it; the NAME is taken whenever it is the very
		// next token.
		try 
		{
			// Sequence.g:408:3: ( integer ( NAME )? )
			// Sequence.g:408:5: integer ( NAME )?
			{
				PushFollow(FOLLOW_integer_in_seqLoopDef1018);
				integer();
				state.followingStackPointer--;

				// Sequence.g:409:3: ( NAME )?
				int alt40 = 2;
				int LA40_0 = input.LA(1);

				// A NAME here is always consumed, so a following clause cannot start with NAME.
				if ( (LA40_0 == NAME) )
				{
					alt40 = 1;
				}
				switch (alt40) 
				{
				case 1 :
					// Sequence.g:0:0: NAME
					{
						Match(input,NAME,FOLLOW_NAME_in_seqLoopDef1020); if (state.failed) return ;

					}
					break;

				}


			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "seqLoopDef"


	// $ANTLR start "seqTrigOutDef"
	// Sequence.g:415:1: seqTrigOutDef : NAME ;
	private void seqTrigOutDef() // throws RecognitionException [1]
	{ 
		// One NAME token; its text is not checked here.
		try 
		{
			// Sequence.g:415:15: ( NAME )
			// Sequence.g:415:17: NAME
			{
				Match(input,NAME,FOLLOW_NAME_in_seqTrigOutDef1030); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "seqTrigOutDef"


	// $ANTLR start "seqSyncDef"
	// Sequence.g:418:1: seqSyncDef : NAME ;
	private void seqSyncDef() // throws RecognitionException [1]
	{ 
		// One NAME token, the same shape as seqTrigOutDef; only sequencestep's lookahead tells the
		// two apart.
		try 
		{
			// Sequence.g:418:13: ( NAME )
			// Sequence.g:418:15: NAME
			{
				Match(input,NAME,FOLLOW_NAME_in_seqSyncDef1040); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "seqSyncDef"


	// $ANTLR start "integer"
	// Sequence.g:421:1: integer : ( SINT | UINT | ordinalint );
	private void integer() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:422:3: ( SINT | UINT | ordinalint )
			{
				// Set match: any token numbered UINT through SINT or OLDHEXINT through ORDINALINT
				// is consumed without a follow set, and its value is never checked, so no range or
				// sign limits are applied here.
				if ( (input.LA(1) >= UINT && input.LA(1) <= SINT) || (input.LA(1) >= OLDHEXINT && input.LA(1) <= ORDINALINT) ) 
				{
					// Consume, then clear errorRecovery and failed, so that the next mismatch
					// after a good token is reported again instead of being suppressed.
					input.Consume();
					state.errorRecovery = false;state.failed = false;
				}
				else 
				{
					if (state.backtracking > 0) {state.failed = true; return ;}
					// MismatchedSetException carries a null set; the catch below turns it into a
					// Recover call.
					MismatchedSetException mse = new MismatchedSetException(null,input);
					throw mse;
				}


			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "integer"


	// $ANTLR start "fpoint"
	// Sequence.g:427:1: public fpoint : fpointtext ;
	public void fpoint() // throws RecognitionException [1]
	{   
		// Public wrapper around fpointtext; datarate, macroargvalue and the speculative fragment
		// all read numbers through it.
		try 
		{
			// Sequence.g:427:8: ( fpointtext )
			// Sequence.g:428:3: fpointtext
			{
				PushFollow(FOLLOW_fpointtext_in_fpoint1065);
				fpointtext();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "fpoint"


	// $ANTLR start "fpointtext"
	// Sequence.g:430:1: fpointtext : ( FLOAT | SINT | UINT ) ( unit )? ;
	private void fpointtext() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:431:5: ( ( FLOAT | SINT | UINT ) ( unit )? )
			// Sequence.g:432:7: ( FLOAT | SINT | UINT ) ( unit )?
			{
				// Any token numbered UINT through FLOAT is the number itself.
				if ( (input.LA(1) >= UINT && input.LA(1) <= FLOAT) ) 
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

				// Sequence.g:432:28: ( unit )?
				int alt41 = 2;
				int LA41_0 = input.LA(1);

				// Any token numbered NAME through MICRO right after the number is taken as its
				// unit; e.g. UINT NAME is a number with a unit and UINT SEMI a number without one.
				if ( ((LA41_0 >= NAME && LA41_0 <= MICRO)) )
				{
					alt41 = 1;
				}
				switch (alt41) 
				{
				case 1 :
					// Sequence.g:0:0: unit
					{
						PushFollow(FOLLOW_unit_in_fpointtext1084);
						unit();
						state.followingStackPointer--;

					}
					break;

				}


			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "fpointtext"


	// $ANTLR start "unit"
	// Sequence.g:435:1: unit : unittext ;
	private void unit() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:435:5: ( unittext )
			// Sequence.g:436:3: unittext
			{
				// Wraps unittext so a follow set is pushed around the unit.
				PushFollow(FOLLOW_unittext_in_unit1095);
				unittext();
				state.followingStackPointer--;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "unit"


	// $ANTLR start "unittext"
	// Sequence.g:438:1: unittext : ( NAME | MICRO ) ;
	private void unittext() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:439:3: ( ( NAME | MICRO ) )
			// Sequence.g:439:5: ( NAME | MICRO )
			{
				// Set match over the NAME through MICRO range, the same range fpointtext uses to
				// decide that a unit is present.
				if ( (input.LA(1) >= NAME && input.LA(1) <= MICRO) ) 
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
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "unittext"


	// $ANTLR start "oldhexint"
	// Sequence.g:448:1: oldhexint : OLDHEXINT ;
	private void oldhexint() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:448:11: ( OLDHEXINT )
			// Sequence.g:448:13: OLDHEXINT
			{
				// Matches OLDHEXINT only; macroargvalue reaches it when that token starts an
				// argument value.
				Match(input,OLDHEXINT,FOLLOW_OLDHEXINT_in_oldhexint1126); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "oldhexint"


	// $ANTLR start "ordinal"
	// Sequence.g:451:1: ordinal : ORDINALINT ;
	private void ordinal() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:451:9: ( ORDINALINT )
			// Sequence.g:452:3: ORDINALINT
			{
				// Matches ORDINALINT only, so other integer-like tokens fail here with a mismatch.
				Match(input,ORDINALINT,FOLLOW_ORDINALINT_in_ordinal1136); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "ordinal"


	// $ANTLR start "blockname"
	// Sequence.g:454:1: blockname : ( NAME | LCPAREN | SYMBOLNAME );
	private void blockname() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:455:3: ( NAME | LCPAREN | SYMBOLNAME )
			{
				// Accepts NAME, LCPAREN, or any token numbered SYMBOLNAME through SYMBOL.
				if ( input.LA(1) == NAME || input.LA(1) == LCPAREN || (input.LA(1) >= SYMBOLNAME && input.LA(1) <= SYMBOL) ) 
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
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "blockname"


	// $ANTLR start "macroname"
	// Sequence.g:461:1: macroname : NAME ;
	private void macroname() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:461:10: ( NAME )
			// Sequence.g:461:12: NAME
			{
				// Wider than its rule comment: NAME, SYMBOLNAME and SYMBOL are all accepted as a
				// macro name.
				if ( input.LA(1) == NAME || input.LA(1) == SYMBOLNAME || input.LA(1) == SYMBOL ) 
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
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "macroname"


	// $ANTLR start "macroargname"
	// Sequence.g:464:1: macroargname : NAME ;
	private void macroargname() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:464:15: ( NAME )
			// Sequence.g:465:3: NAME
			{
				// Accepts NAME only; it uses the set-match form, so a mismatch throws directly
				// instead of going through Match's single-token recovery.
				if ( input.LA(1) == NAME ) 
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
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "macroargname"


	// $ANTLR start "symbol"
	// Sequence.g:474:1: symbol : symbolname SYMBOL ;
	private void symbol() // throws RecognitionException [1]
	{   
		// symbolname followed by a SYMBOL token, so every symbol spans two tokens, e.g. SYMBOLNAME
		// SYMBOL.
		try 
		{
			// Sequence.g:474:8: ( symbolname SYMBOL )
			// Sequence.g:475:3: symbolname SYMBOL
			{
				PushFollow(FOLLOW_symbolname_in_symbol1181);
				symbolname();
				state.followingStackPointer--;

				Match(input,SYMBOL,FOLLOW_SYMBOL_in_symbol1183); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "symbol"


	// $ANTLR start "symbolname"
	// Sequence.g:477:1: symbolname : ( SYMBOLNAME | SYMBOL );
	private void symbolname() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:478:3: ( SYMBOLNAME | SYMBOL )
			{
				// Set match over the SYMBOLNAME through SYMBOL range.
				if ( (input.LA(1) >= SYMBOLNAME && input.LA(1) <= SYMBOL) ) 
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
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "symbolname"


	// $ANTLR start "pattern"
	// Sequence.g:484:1: pattern : ( hexpattern | binpattern );
	private void pattern() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:484:8: ( hexpattern | binpattern )
			int alt42 = 2;
			int LA42_0 = input.LA(1);

			// The numeric and hex types go to hexpattern, and BINPAT goes to binpattern.
			if ( (LA42_0 == UINT || LA42_0 == SINT || (LA42_0 >= OLDHEXINT && LA42_0 <= ORDINALINT) || (LA42_0 >= LONGHEX && LA42_0 <= SHORTHEXNUM)) )
			{
				alt42 = 1;
			}
			else if ( (LA42_0 == BINPAT) )
			{
				alt42 = 2;
			}
			else 
			{
				if ( state.backtracking > 0 ) {state.failed = true; return ;}
				NoViableAltException nvae_d42s0 =
					new NoViableAltException("", 42, 0, input);

				throw nvae_d42s0;
			}
			switch (alt42) 
			{
			case 1 :
				// Sequence.g:485:3: hexpattern
				{
					PushFollow(FOLLOW_hexpattern_in_pattern1212);
					hexpattern();
					state.followingStackPointer--;

				}
				break;
			case 2 :
				// Sequence.g:486:3: binpattern
				{
					PushFollow(FOLLOW_binpattern_in_pattern1214);
					binpattern();
					state.followingStackPointer--;

				}
				break;

			}
		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "pattern"


	// $ANTLR start "hexpattern"
	// Sequence.g:488:1: hexpattern : ( longhexpattern | shorthexpattern );
	private void hexpattern() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:488:11: ( longhexpattern | shorthexpattern )
			int alt43 = 2;
			int LA43_0 = input.LA(1);

			// LONGHEX and the integer-like types go to longhexpattern, whose Match accepts LONGHEX
			// only; SHORTHEXNUM goes to shorthexpattern.
			if ( (LA43_0 == UINT || LA43_0 == SINT || (LA43_0 >= OLDHEXINT && LA43_0 <= ORDINALINT) || LA43_0 == LONGHEX) )
			{
				alt43 = 1;
			}
			else if ( (LA43_0 == SHORTHEXNUM) )
			{
				alt43 = 2;
			}
			else 
			{
				if ( state.backtracking > 0 ) {state.failed = true; return ;}
				NoViableAltException nvae_d43s0 =
					new NoViableAltException("", 43, 0, input);

				throw nvae_d43s0;
			}
			switch (alt43) 
			{
			case 1 :
				// Sequence.g:489:3: longhexpattern
				{
					PushFollow(FOLLOW_longhexpattern_in_hexpattern1223);
					longhexpattern();
					state.followingStackPointer--;

				}
				break;
			case 2 :
				// Sequence.g:490:3: shorthexpattern
				{
					PushFollow(FOLLOW_shorthexpattern_in_hexpattern1225);
					shorthexpattern();
					state.followingStackPointer--;

				}
				break;

			}
		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "hexpattern"


	// $ANTLR start "longhexpattern"
	// Sequence.g:492:1: longhexpattern : LONGHEX ;
	private void longhexpattern() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:492:15: ( LONGHEX )
			// Sequence.g:493:3: LONGHEX
			{
				// A single LONGHEX token; any other token type here is a mismatch.
				Match(input,LONGHEX,FOLLOW_LONGHEX_in_longhexpattern1236); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "longhexpattern"


	// $ANTLR start "shorthexpattern"
	// Sequence.g:495:1: shorthexpattern : SHORTHEXNUM ;
	private void shorthexpattern() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:495:16: ( SHORTHEXNUM )
			// Sequence.g:496:3: SHORTHEXNUM
			{
				// A single SHORTHEXNUM, matched with the set form rather than Match.
				if ( input.LA(1) == SHORTHEXNUM ) 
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
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "shorthexpattern"


	// $ANTLR start "binpattern"
	// Sequence.g:502:1: binpattern : BINPAT ;
	private void binpattern() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:502:11: ( BINPAT )
			// Sequence.g:503:3: BINPAT
			{
				// A single BINPAT token.
				Match(input,BINPAT,FOLLOW_BINPAT_in_binpattern1266); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "binpattern"


	// $ANTLR start "looptokeyword"
	// Sequence.g:585:1: looptokeyword : NAME ;
	private void looptokeyword() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:585:14: ( NAME )
			// Sequence.g:585:16: NAME
			{
				// Any NAME; the keyword's text is not compared with anything.
				Match(input,NAME,FOLLOW_NAME_in_looptokeyword1283); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "looptokeyword"


	// $ANTLR start "defaultkeyword"
	// Sequence.g:586:1: defaultkeyword : NAME ;
	private void defaultkeyword() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:586:16: ( NAME )
			// Sequence.g:586:18: NAME
			{
				// Any NAME, so channeldefault accepts every word in this position.
				Match(input,NAME,FOLLOW_NAME_in_defaultkeyword1299); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "defaultkeyword"


	// $ANTLR start "skeyword"
	// Sequence.g:587:1: skeyword : NAME ;
	private void skeyword() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:587:10: ( NAME )
			// Sequence.g:587:12: NAME
			{
				// Any NAME; fileskeywords has already chosen this rule from the token after it.
				Match(input,NAME,FOLLOW_NAME_in_skeyword1315); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "skeyword"


	// $ANTLR start "ukeyword"
	// Sequence.g:588:1: ukeyword : NAME ;
	private void ukeyword() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:588:10: ( NAME )
			// Sequence.g:588:12: NAME
			{
				// Any NAME, chosen when EOF, COMMA or NAME follows it.
				Match(input,NAME,FOLLOW_NAME_in_ukeyword1331); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "ukeyword"


	// $ANTLR start "ifkeyword"
	// Sequence.g:589:1: ifkeyword : NAME ;
	private void ifkeyword() // throws RecognitionException [1]
	{   
		try 
		{
			// Sequence.g:589:11: ( NAME )
			// Sequence.g:589:13: NAME
			{
				// Any NAME; the branch clause's structure comes from the LPAREN NAME RPAREN after
				// it.
				Match(input,NAME,FOLLOW_NAME_in_ifkeyword1347); if (state.failed) return ;

			}

		}
		catch (RecognitionException re) 
		{
			Recover(input,re);
		}
		finally 
		{
		}
		return ;
	}
	// $ANTLR end "ifkeyword"

	// $ANTLR start "synpred1_Sequence"
	public void synpred1_Sequence_fragment() {   
		// Sequence.g:188:3: ( fpoint )
		// Sequence.g:188:5: fpoint
		{
			// Tries fpoint at the current position; synpred1_Sequence runs this only while
			// backtracking is raised.
			PushFollow(FOLLOW_fpoint_in_synpred1_Sequence838);
			fpoint();
			state.followingStackPointer--;
			// Stops early once fpoint has flagged a failure, so the caller sees state.failed still
			// set.
			if (state.failed) return ;

		}
	}
	// $ANTLR end "synpred1_Sequence"

	override public void ReportError(RecognitionException e)
	{
		// Lets the base recognizer report the error first, then writes TraceDebugString to
		// standard output.
		base.ReportError(e);
		Console.WriteLine( TraceDebugString );
	}
   
   public bool hasError()
   {
   		// True once the shared state has counted at least one error; since each rule catches and
   		// recovers, this count is where errors stay visible after a parse returns.
   		return this.state.errorCount != 0;
   }

	// Delegated rules
	public bool synpred1_Sequence() 
	{
		// Raising backtracking makes every rule report failure through state.failed instead of
		// throwing, and Mark records the position to come back to.
		state.backtracking++;
		int start = input.Mark();
		try 
		{
			// While backtracking the rules return with state.failed set rather than throwing, so
			// the catch below is not expected to run.
			synpred1_Sequence_fragment(); // can never throw exception
		}
		catch (RecognitionException re) 
		{
			Console.Error.WriteLine("impossible: "+re.ToString());
		}
		// Read before the reset below, because state.failed is cleared afterwards.
		bool success = !state.failed;
		// Rewinding to the mark undoes whatever the fragment consumed, so a successful test does
		// not move the input.
		input.Rewind(start);
		state.backtracking--;
		// Clears the flag so the next real parse step does not start out looking failed.
		state.failed = false;
		return success;
	}


	#region DFA

	/// <summary>
	/// Stays null until InitDFAs runs.
	/// </summary>
	protected DFA25 dfa25;
	protected virtual void InitDFAs()
	{
		// Binds the DFA to this parser as its recognizer; the tables it uses are the static ones
		// filled by the static constructor.
		this.dfa25 = new DFA25(this);
	}

	/// <summary>
	/// Static tables shared by all DFA25 instances, filled once in the static constructor.
	/// </summary>
	private static readonly string[] DFA25_transitionS;
	private static readonly short[] DFA25_eot;
	private static readonly short[] DFA25_eof;
	private static readonly char[] DFA25_min;
	private static readonly char[] DFA25_max;
	private static readonly short[] DFA25_accept;
	private static readonly short[] DFA25_special;
	private static readonly short[][] DFA25_transition;

	#region Nested class
	/// <summary>
	/// Wires the static tables into the runtime DFA base class as decision 25.
	/// </summary>
	protected class DFA25 : DFA
	{
		/// <summary>
		/// Points the base DFA fields at the shared static arrays, not copies, so every instance
		/// reads the same tables.
		/// </summary>
		public DFA25(BaseRecognizer recognizer)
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

		#region DFA25 Members

		/// <summary>
		/// Text the runtime shows for this decision in its messages.
		/// </summary>
		override public string Description { get { return "189:1: filekeyword : ( skeyword | ukeyword );"; } }

		#endregion



	}
	#endregion

	#endregion

	#region Follow sets
	/// <summary>
	/// Each follow set is a BitSet over token types built from two 64-bit words; PushFollow puts it
	/// on the follow stack before the rule call it is named for, so Recover can skip to a token
	/// that may legally come next.
	/// </summary>
	private static readonly BitSet FOLLOW_dataratearea_in_basestruct111 = new BitSet(new ulong[]{128UL, 0UL});
	private static readonly BitSet FOLLOW_blockarea_in_basestruct114 = new BitSet(new ulong[]{768UL, 0UL});
	private static readonly BitSet FOLLOW_singleseqarea_in_basestruct117 = new BitSet(new ulong[]{0UL, 0UL});
	private static readonly BitSet FOLLOW_mixedseqarea_in_basestruct119 = new BitSet(new ulong[]{0UL, 0UL});
	private static readonly BitSet FOLLOW_EOF_in_basestruct122 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_DATARATEKEYWORD_in_dataratearea131 = new BitSet(new ulong[]{117440512UL, 0UL});
	private static readonly BitSet FOLLOW_datarate_in_dataratearea133 = new BitSet(new ulong[]{96UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_dataratearea136 = new BitSet(new ulong[]{117440512UL, 0UL});
	private static readonly BitSet FOLLOW_datarate_in_dataratearea138 = new BitSet(new ulong[]{96UL, 0UL});
	private static readonly BitSet FOLLOW_SEMI_in_dataratearea142 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_BLOCKSKEYWORD_in_blockarea151 = new BitSet(new ulong[]{134348800UL, 0UL});
	private static readonly BitSet FOLLOW_block_in_blockarea153 = new BitSet(new ulong[]{134348802UL, 0UL});
	private static readonly BitSet FOLLOW_SEQUENCEKEYWORD_in_singleseqarea163 = new BitSet(new ulong[]{1073872896UL, 0UL});
	private static readonly BitSet FOLLOW_sequenceitem_in_singleseqarea165 = new BitSet(new ulong[]{1073872898UL, 0UL});
	private static readonly BitSet FOLLOW_genseqarea_in_mixedseqarea175 = new BitSet(new ulong[]{1024UL, 0UL});
	private static readonly BitSet FOLLOW_anaseqarea_in_mixedseqarea177 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_GENSEQKEYWORD_in_genseqarea186 = new BitSet(new ulong[]{1073872896UL, 0UL});
	private static readonly BitSet FOLLOW_sequenceitem_in_genseqarea188 = new BitSet(new ulong[]{1073872898UL, 0UL});
	private static readonly BitSet FOLLOW_ANASEQKEYWORD_in_anaseqarea203 = new BitSet(new ulong[]{1073872896UL, 0UL});
	private static readonly BitSet FOLLOW_sequenceitem_in_anaseqarea205 = new BitSet(new ulong[]{1073872898UL, 0UL});
	private static readonly BitSet FOLLOW_fpoint_in_datarate217 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_blockname_in_block237 = new BitSet(new ulong[]{2048UL, 0UL});
	private static readonly BitSet FOLLOW_COLON_in_block239 = new BitSet(new ulong[]{32399040512UL, 0UL});
	private static readonly BitSet FOLLOW_blockelement_in_block241 = new BitSet(new ulong[]{262240UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_block244 = new BitSet(new ulong[]{32399040512UL, 0UL});
	private static readonly BitSet FOLLOW_blockelement_in_block246 = new BitSet(new ulong[]{262240UL, 0UL});
	private static readonly BitSet FOLLOW_datarateref_in_block250 = new BitSet(new ulong[]{64UL, 0UL});
	private static readonly BitSet FOLLOW_SEMI_in_block253 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_multiblockstart_in_multiblock267 = new BitSet(new ulong[]{50479104UL, 0UL});
	private static readonly BitSet FOLLOW_multiblockpart_in_multiblock269 = new BitSet(new ulong[]{4160UL, 0UL});
	private static readonly BitSet FOLLOW_SEMI_in_multiblock272 = new BitSet(new ulong[]{50479104UL, 0UL});
	private static readonly BitSet FOLLOW_multiblockpart_in_multiblock274 = new BitSet(new ulong[]{4160UL, 0UL});
	private static readonly BitSet FOLLOW_RSPAREN_in_multiblock278 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_LSPAREN_in_multiblockstart292 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_channel_in_multiblockpart306 = new BitSet(new ulong[]{2048UL, 0UL});
	private static readonly BitSet FOLLOW_COLON_in_multiblockpart308 = new BitSet(new ulong[]{32399040512UL, 0UL});
	private static readonly BitSet FOLLOW_blockelement_in_multiblockpart310 = new BitSet(new ulong[]{34UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_multiblockpart313 = new BitSet(new ulong[]{32399040512UL, 0UL});
	private static readonly BitSet FOLLOW_blockelement_in_multiblockpart315 = new BitSet(new ulong[]{34UL, 0UL});
	private static readonly BitSet FOLLOW_channeldefault_in_channel332 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_channelitem_in_channel337 = new BitSet(new ulong[]{34UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_channel340 = new BitSet(new ulong[]{50479104UL, 0UL});
	private static readonly BitSet FOLLOW_channelitem_in_channel342 = new BitSet(new ulong[]{34UL, 0UL});
	private static readonly BitSet FOLLOW_defaultkeyword_in_channeldefault359 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_channelrange_in_channelitem373 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_channelindex_in_channelitem375 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_INTRANGE_in_channelrange384 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_integer_in_channelindex398 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_fileelement_in_patternfile414 = new BitSet(new ulong[]{32UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_patternfile417 = new BitSet(new ulong[]{32363380736UL, 0UL});
	private static readonly BitSet FOLLOW_fileelement_in_patternfile419 = new BitSet(new ulong[]{32UL, 0UL});
	private static readonly BitSet FOLLOW_EOF_in_patternfile423 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_rawpattern_in_fileelement433 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_rawsymbol_in_fileelement435 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_filekeyword_in_fileelement437 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_rawpattern_in_fileelement445 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_rawsymbol_in_fileelement447 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_filekeyword_in_fileelement449 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_fileskeywords_in_filekeyword461 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_skeyword_in_fileskeywords475 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_ukeyword_in_fileskeywords477 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_compoundargtype_in_compoundarg488 = new BitSet(new ulong[]{32UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_compoundarg491 = new BitSet(new ulong[]{32365477888UL, 0UL});
	private static readonly BitSet FOLLOW_compoundargtype_in_compoundarg493 = new BitSet(new ulong[]{32UL, 0UL});
	private static readonly BitSet FOLLOW_EOF_in_compoundarg497 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_rawpattern_in_compoundargtype508 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_rawsymbol_in_compoundargtype510 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_rawpattern_in_compoundargtype517 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_rawsymbol_in_compoundargtype519 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_fileref_in_compoundargtype527 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_compoundargmacro_in_compoundargtype531 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_compoundargname_in_compoundargtype535 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_macroname_in_compoundargmacro543 = new BitSet(new ulong[]{32768UL, 0UL});
	private static readonly BitSet FOLLOW_LPAREN_in_compoundargmacro545 = new BitSet(new ulong[]{65536UL, 0UL});
	private static readonly BitSet FOLLOW_RPAREN_in_compoundargmacro547 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_NAME_in_compoundargname561 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_fileref_in_blockelement584 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_blockref_in_blockelement588 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_rawpatterns_in_blockelement592 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_macro_in_blockelement596 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_repetition_in_blockelement600 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_multiblock_in_blockelement604 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_AT_in_datarateref613 = new BitSet(new ulong[]{50331648UL, 0UL});
	private static readonly BitSet FOLLOW_integer_in_datarateref615 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_blockname_in_blockref633 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_repetitioncount_in_repetition647 = new BitSet(new ulong[]{524288UL, 0UL});
	private static readonly BitSet FOLLOW_LCPAREN_in_repetition649 = new BitSet(new ulong[]{32399040512UL, 0UL});
	private static readonly BitSet FOLLOW_blockelement_in_repetition651 = new BitSet(new ulong[]{1048608UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_repetition654 = new BitSet(new ulong[]{32399040512UL, 0UL});
	private static readonly BitSet FOLLOW_blockelement_in_repetition656 = new BitSet(new ulong[]{1048608UL, 0UL});
	private static readonly BitSet FOLLOW_RCPAREN_in_repetition660 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_integer_in_repetitioncount674 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_FILENAME_in_fileref689 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_rawpattern_in_rawpatterns704 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_rawsymbol_in_rawpatterns706 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_rawpattern_in_rawpatterns713 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_rawsymbol_in_rawpatterns715 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_pattern_in_rawpattern727 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_symbol_in_rawsymbol741 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_macroname_in_macro758 = new BitSet(new ulong[]{32768UL, 0UL});
	private static readonly BitSet FOLLOW_LPAREN_in_macro760 = new BitSet(new ulong[]{33011466240UL, 0UL});
	private static readonly BitSet FOLLOW_macroarg_in_macro763 = new BitSet(new ulong[]{65568UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_macro766 = new BitSet(new ulong[]{33011400704UL, 0UL});
	private static readonly BitSet FOLLOW_macroarg_in_macro768 = new BitSet(new ulong[]{65568UL, 0UL});
	private static readonly BitSet FOLLOW_RPAREN_in_macro775 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_plainmacroarg_in_macroarg789 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_namedmacroarg_in_macroarg791 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_macroargvalue_in_plainmacroarg800 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_macroargname_in_namedmacroarg814 = new BitSet(new ulong[]{4194304UL, 0UL});
	private static readonly BitSet FOLLOW_EQUALS_in_namedmacroarg816 = new BitSet(new ulong[]{33011400704UL, 0UL});
	private static readonly BitSet FOLLOW_macroargvalue_in_namedmacroarg818 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_NAME_in_macroargvalue832 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_fpoint_in_macroargvalue843 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_FILENAME_in_macroargvalue848 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_ANYDATA_in_macroargvalue852 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_oldhexint_in_macroargvalue856 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_rawdataarg_in_macroargvalue860 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_symbol_in_rawdataarg870 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_pattern_in_rawdataarg872 = new BitSet(new ulong[]{32363380738UL, 0UL});
	private static readonly BitSet FOLLOW_sequencestep_in_sequenceitem885 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_loopto_in_sequenceitem887 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_sequencenumber_in_sequencestep896 = new BitSet(new ulong[]{134348800UL, 0UL});
	private static readonly BitSet FOLLOW_sequenceblock_in_sequencestep898 = new BitSet(new ulong[]{96UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_sequencestep902 = new BitSet(new ulong[]{131072UL, 0UL});
	private static readonly BitSet FOLLOW_seqBranchDef_in_sequencestep904 = new BitSet(new ulong[]{96UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_sequencestep911 = new BitSet(new ulong[]{50462720UL, 0UL});
	private static readonly BitSet FOLLOW_seqLoopDef_in_sequencestep913 = new BitSet(new ulong[]{96UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_sequencestep920 = new BitSet(new ulong[]{131072UL, 0UL});
	private static readonly BitSet FOLLOW_seqTrigOutDef_in_sequencestep922 = new BitSet(new ulong[]{96UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_sequencestep929 = new BitSet(new ulong[]{131072UL, 0UL});
	private static readonly BitSet FOLLOW_seqSyncDef_in_sequencestep931 = new BitSet(new ulong[]{64UL, 0UL});
	private static readonly BitSet FOLLOW_SEMI_in_sequencestep936 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_ordinal_in_sequencenumber950 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_blockname_in_sequenceblock959 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_looptokeyword_in_loopto969 = new BitSet(new ulong[]{50331648UL, 0UL});
	private static readonly BitSet FOLLOW_integer_in_loopto971 = new BitSet(new ulong[]{96UL, 0UL});
	private static readonly BitSet FOLLOW_COMMA_in_loopto975 = new BitSet(new ulong[]{50462720UL, 0UL});
	private static readonly BitSet FOLLOW_seqLoopDef_in_loopto977 = new BitSet(new ulong[]{64UL, 0UL});
	private static readonly BitSet FOLLOW_SEMI_in_loopto982 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_ifkeyword_in_seqBranchDef996 = new BitSet(new ulong[]{32768UL, 0UL});
	private static readonly BitSet FOLLOW_LPAREN_in_seqBranchDef998 = new BitSet(new ulong[]{131072UL, 0UL});
	private static readonly BitSet FOLLOW_NAME_in_seqBranchDef1000 = new BitSet(new ulong[]{65536UL, 0UL});
	private static readonly BitSet FOLLOW_RPAREN_in_seqBranchDef1002 = new BitSet(new ulong[]{50331650UL, 0UL});
	private static readonly BitSet FOLLOW_integer_in_seqBranchDef1006 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_integer_in_seqLoopDef1018 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_NAME_in_seqLoopDef1020 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_NAME_in_seqTrigOutDef1030 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_NAME_in_seqSyncDef1040 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_set_in_integer1052 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_fpointtext_in_fpoint1065 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_set_in_fpointtext1076 = new BitSet(new ulong[]{402784258UL, 0UL});
	private static readonly BitSet FOLLOW_unit_in_fpointtext1084 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_unittext_in_unit1095 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_set_in_unittext1106 = new BitSet(new ulong[]{402784258UL, 0UL});
	private static readonly BitSet FOLLOW_OLDHEXINT_in_oldhexint1126 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_ORDINALINT_in_ordinal1136 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_set_in_blockname1146 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_set_in_macroname1157 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_set_in_macroargname1168 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_symbolname_in_symbol1181 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_SYMBOL_in_symbol1183 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_set_in_symbolname1196 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_hexpattern_in_pattern1212 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_binpattern_in_pattern1214 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_longhexpattern_in_hexpattern1223 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_shorthexpattern_in_hexpattern1225 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_LONGHEX_in_longhexpattern1236 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_set_in_shorthexpattern1249 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_BINPAT_in_binpattern1266 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_NAME_in_looptokeyword1283 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_NAME_in_defaultkeyword1299 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_NAME_in_skeyword1315 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_NAME_in_ukeyword1331 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_NAME_in_ifkeyword1347 = new BitSet(new ulong[]{2UL, 0UL});
	private static readonly BitSet FOLLOW_fpoint_in_synpred1_Sequence838 = new BitSet(new ulong[]{2UL, 0UL});
	#endregion


}
}
