/*
 * Lexer of the pattern sequence script language. The parser (SequenceParser, written as partial
 * classes from the combined grammar Sequence.g) numbers its tokens as Sequence.tokens lists
 * them; rules that can match the same text are resolved in the order they are written here.
 * Generate SequenceLexer.cs with Debian's antlr3, in this folder: antlr3 SequenceLexer.g
 */
lexer grammar SequenceLexer;

options {
	language=CSharp3;
	tokenVocab=Sequence;
}

@namespace { TelbeRen.ValiFrame.Instruments }

@members {
	// Errors are thrown to the caller of the parser, where ExceptionTranslator words them.
	public override void ReportError(RecognitionException e)
	{
		throw e;
	}
}

DATARATEKEYWORD	: 'Datarates:' ;
BLOCKSKEYWORD	: 'Blocks:' ;
SEQUENCEKEYWORD	: 'Sequence:' ;
GENSEQKEYWORD	: 'Generatorsequence:' ;
ANASEQKEYWORD	: 'Analyzersequence:' ;

COMMA	: ',' ;
SEMI	: ';' ;
COLON	: ':' ;
LSPAREN	: '[' ;
RSPAREN	: ']' ;
LPAREN	: '(' ;
RPAREN	: ')' ;
LCPAREN	: '{' ;
RCPAREN	: '}' ;
AT	: '@' ;
EQUALS	: '=' ;
MICRO	: '\u00B5' ;

// "pattern.txt": a pattern file; 'text': a text or pattern argument of a macro
FILENAME	: '"' ~('"'|'\r'|'\n')* '"' ;
ANYDATA	: '\'' ~('\'')* '\'' ;

// 0xFF00, 0b0011, each with an optional repetition (n4) or simultaneous (s4) count
LONGHEX	: '0x' HEX+ (('n'|'N'|'s'|'S') DIGIT+)? ;
BINPAT	: '0b' ('0'|'1')+ (('n'|'N'|'s'|'S') DIGIT+)? ;
// $1F: legacy hexadecimal integer
OLDHEXINT	: '$' HEX+ ;

// 3-5: a range of multiblock channels; 12.: a sequence step number
INTRANGE	: DIGIT+ '-' DIGIT+ ;
ORDINALINT	: DIGIT+ '.' ;
FLOAT	: FSIGN? FMANTISSA FEXPONENT? | FSIGN? FINTEGER FEXPONENT ;
SINT	: FSIGN DIGIT+ ;
// 1234: an integer (UINT) or hexadecimal data; 12AB: hexadecimal data that starts with a digit.
// A count is taken only where a digit follows, so 12ns is 12 and a unit.
SHORTHEXNUM	: DIGIT HEX* ((('n'|'N'|'s'|'S') DIGIT)=> ('n'|'N'|'s'|'S') DIGIT+)?
		{ if (System.Text.RegularExpressions.Regex.IsMatch(Text, "^[0-9]+$")) $type = UINT; } ;
// ABCD: hexadecimal data, or a name, made of hex letters only
SHORTHEXALPHA	: ('A'..'F')+ (('n'|'N'|'s'|'S') DIGIT+)? ;
NAME	: ('_'|'a'..'z'|'A'..'Z') ('_'|'a'..'z'|'A'..'Z'|'0'..'9')* ;
// K28.5, D21.5-, K28.5+n4, IDLE+s2: an 8b10b symbol or alias with disparity and count
SYMBOL	: SYMBOLNAME ('+'|'-')? (('n'|'N'|'s'|'S') DIGIT+)? ;

COMMENT	: ('//' ~('\r'|'\n')* | '/*' (options {greedy=false;} : .)* '*/') { $channel = Hidden; } ;
WS	: (' '|'\t'|'\r'|'\n'|'\f')+ { $channel = Hidden; } ;

fragment DIGIT	: '0'..'9' ;
fragment FSIGN	: '+'|'-' ;
fragment FINTEGER	: DIGIT+ ;
fragment FMANTISSA	: DIGIT+ '.' DIGIT+ | '.' DIGIT+ ;
fragment FEXPONENT	: 'e' FSIGN? DIGIT+ ;
fragment HEX	: DIGIT | 'A'..'F' ;
fragment SYMBOLNAME	: ('K'|'D') DIGIT+ '.' DIGIT | ('_'|'a'..'z'|'A'..'Z') ('_'|'a'..'z'|'A'..'Z'|'0'..'9')* ;

// Any other character: the parser reports it where it stands
INVALID	: . ;
