/*
 * Defines the error types raised while parsing and post-processing pattern scripts, and turns them
 * into one user-facing exception type. The parser-level types extend the ANTLR
 * RecognitionException and carry the offending text next to the position the base class takes from
 * the input stream; InvalidMacroArgumentsException carries only a macro name and its argument
 * text. ExceptionTranslator.TranslateException maps each of these, and ANTLR's own recognition
 * errors, to a PlaintextScriptException whose Plaintext holds a short message with a one-based
 * line and column. ShortenString keeps quoted input in those messages to a bounded length.
 */
using System;
using Antlr.Runtime;


namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Raised for a data rate name that has no definition; DataRate keeps the text as written so
    /// the translated message can quote it.
    /// </summary>
    public class UndefinedDataRateException : RecognitionException
    {
        private string m_DataRate;

        public string DataRate { get { return m_DataRate; } }

        public UndefinedDataRateException(IIntStream input, string dataRate)
            : base(input)
        {
            m_DataRate = dataRate;
        }
    }


    /// <summary>
    /// Raised for a reference to a block that has not been defined; the translator quotes the block
    /// name, shortened to 40 characters.
    /// </summary>
    public class UndefinedBlockReferenceException : RecognitionException
    {
        private string m_BlockName;

        public string BlockName { get { return m_BlockName; } }

        public UndefinedBlockReferenceException(IIntStream input, string blockName)
            : base(input)
        {
            m_BlockName = blockName;
        }
    }


    /// <summary>
    /// Holds the sequence number text exactly as written, which the translator quotes in full
    /// without shortening.
    /// </summary>
    public class InvalidSequenceNumberException : RecognitionException
    {
        private string m_Number;

        public string Number { get { return m_Number; } }

        public InvalidSequenceNumberException(IIntStream input, string number)
            : base(input)
        {
            m_Number = number;
        }
    }


    public class UndefinedSequenceReferenceException : RecognitionException
    {
        private string m_Number;

        public string Number { get { return m_Number; } }

        public UndefinedSequenceReferenceException(IIntStream input, string number)
            : base(input)
        {
            m_Number = number;
        }
    }


    /// <summary>
    /// Unlike the other script errors this extends Exception, so it carries no line or column; it
    /// is reported by macro name and argument text only.
    /// </summary>
    public class InvalidMacroArgumentsException : Exception
    {
        private string m_MacroName;
        private string m_MacroArguments;

        public string MacroName { get { return m_MacroName; } }
        public string MacroArguments { get { return m_MacroArguments; } }

        public InvalidMacroArgumentsException(string macroName, string arguments)
            : base()
        {
            m_MacroName = macroName;
            m_MacroArguments = arguments;
        }
    }


    /// <summary>
    /// Raised when a script defines a block under a reserved name; the translated message quotes
    /// the name in full.
    /// </summary>
    public class ReservedBlockNameException : RecognitionException
    {
        private string m_BlockName;

        public string BlockName { get { return m_BlockName; } }

        public ReservedBlockNameException(IIntStream input, string blockName)
            : base(input)
        {
            m_BlockName = blockName;
        }
    }


    /// <summary>
    /// Exception.Message is built from the untrimmed inputs, while Plaintext is trimmed of
    /// whitespace and of leading and trailing periods so callers can add their own punctuation; for
    /// example " Bad value. " becomes "Bad value".
    /// </summary>
    public class PlaintextScriptException : Exception
    {
        private string m_ThrowBy;
        private string m_Plaintext;

        public string ThrownBy { get { return m_ThrowBy; } }
        public string Plaintext { get { return m_Plaintext; } }

        public PlaintextScriptException(string thrownBy, string plaintext, IToken originalToken, Exception innerException = null)
            : base("Error in " + thrownBy + ": " + plaintext, innerException)
        {
            m_ThrowBy = thrownBy.Trim();

            if (originalToken == null)
                m_Plaintext = plaintext.Trim().Trim('.');
            else
                m_Plaintext = plaintext.Trim().Trim('.') + " (line " + originalToken.Line + ", col " + (originalToken.CharPositionInLine + 1) + ")";
        }


        /// <summary>
        /// Here line and col are appended exactly as passed, with no adjustment, so callers must
        /// already supply a one-based column.
        /// </summary>
        public PlaintextScriptException(string thrownBy, string plaintext, int line, int col, Exception innerException = null)
            : base("Error in " + thrownBy + ": " + plaintext, innerException)
        {
            m_ThrowBy = thrownBy.Trim();
            m_Plaintext = plaintext.Trim().Trim('.') + " (line " + line + ", col " + col + ")";
        }


        public PlaintextScriptException(string thrownBy, string plaintext, Exception innerException = null)
            : base("Error in " + thrownBy + ": " + plaintext, innerException)
        {
            m_ThrowBy = thrownBy.Trim();
            m_Plaintext = plaintext.Trim().Trim('.');
        }


        /// <summary>
        /// For errors with no named source: ThrownBy is fixed to "Parser" and Message starts with
        /// "Syntax error: ".
        /// </summary>
        public PlaintextScriptException(string plaintext, Exception innerException = null)
            : base("Syntax error: " + plaintext, innerException)
        {
            m_ThrowBy = "Parser";
            m_Plaintext = plaintext.Trim().Trim('.');
        }


    }


    public static class ExceptionTranslator
    {
        /// <summary>
        /// Throws the given exception inside a try block so the catch clauses pick the translation
        /// by runtime type. The order matters because the ANTLR cases and most custom types derive
        /// from RecognitionException, whose general clause must follow them; the final clause
        /// returns any other exception unchanged. Columns are made one-based by adding one to
        /// CharPositionInLine.
        /// </summary>
        public static Exception TranslateException(Exception exception, string thrownBy)
        {
            Exception e;

            try
            {
                throw exception;
            }
            catch (NoViableAltException ex)
            {
                if (ex.Line == 0)
                    e = new PlaintextScriptException(thrownBy, "The document has an invalid structure", ex);
                else
                {
                    if (ex.Token == null)
                        e = new PlaintextScriptException(thrownBy, "Unrecognized input in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
                    else
                        e = new PlaintextScriptException(thrownBy, "Unrecognized input at/near \"" + ShortenString(ex.Token.Text) + "\" in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
                }
            }
            catch (MismatchedTokenException ex)
            {
                if (ex.Line == 0)
                    e = new PlaintextScriptException(thrownBy, "Invalid document format", ex);
                else if (ex.Token != null)
                    e = new PlaintextScriptException(thrownBy, "Unexpected input \"" + ShortenString(ex.Token.Text) + "\" in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
                else
                    e = new PlaintextScriptException(thrownBy, "Unexpected input in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
            }
            catch (EarlyExitException ex)
            {
                if (ex.Token != null)
                    e = new PlaintextScriptException(thrownBy, "Syntax is incomplete at/near \"" + ShortenString(ex.Token.Text) + "\" in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
                else
                    e = new PlaintextScriptException(thrownBy, "Syntax is incomplete in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
            }
            catch (UndefinedDataRateException ex)
            {
                e = new PlaintextScriptException(thrownBy, "Undefined data rate \"" + ShortenString(ex.DataRate) + "\" in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
            }
            catch (UndefinedBlockReferenceException ex)
            {
                e = new PlaintextScriptException(thrownBy, "Undefiend block reference \"" + ShortenString(ex.BlockName) + "\" in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
            }
            catch (UndefinedSequenceReferenceException ex)
            {
                e = new PlaintextScriptException(thrownBy, "Undefiend sequence reference \"" + ShortenString(ex.Number) + "\" in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
            }
            catch (InvalidSequenceNumberException ex)
            {
                e = new PlaintextScriptException(thrownBy, "Invalid sequence number \"" + ex.Number + "\" in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
            }
            catch (ReservedBlockNameException ex)
            {
                e = new PlaintextScriptException(thrownBy, "Cannot define a block with reserved name \"" + ex.BlockName + "\" in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
            }
            catch (FailedPredicateException ex)
            {
                e = new PlaintextScriptException(thrownBy, "Invalid context-sensitive construct in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
            }
            catch (MismatchedRangeException ex)
            {
                if (ex.Token != null)
                    e = new PlaintextScriptException(thrownBy, "Unexpected input \"" + ShortenString(ex.Token.Text) + "\" in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
                else
                    e = new PlaintextScriptException(thrownBy, "Unexpected input in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
            }
            catch (MismatchedSetException ex)
            {
                if (ex.Token != null)
                    e = new PlaintextScriptException(thrownBy, "Unexpected input \"" + ShortenString(ex.Token.Text) + "\" in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
                else
                    e = new PlaintextScriptException(thrownBy, "Unexpected input in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
            }
            catch (RecognitionException ex)
            {
                e = new PlaintextScriptException(thrownBy, "Syntax error in line " + ex.Line + ", column " + (ex.CharPositionInLine + 1), ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                e = new PlaintextScriptException(thrownBy, "Numeric value \"" + ShortenString(ex.ParamName) + "\" is out of range", ex);
            }
            catch (InvalidMacroArgumentsException ex)
            {
                throw new PlaintextScriptException(thrownBy, "Macro \"" + ShortenString(ex.MacroName) + "\" was called with invalid arguments \"" + ShortenLongString(ex.MacroArguments) + "\"", ex);
            }
            catch (Exception ex)
            {
                e = ex;
            }

            return e;
        }

        /// <summary>
        /// Cuts str to at most maxLength characters by keeping its start, inserting "..." and
        /// optionally keeping charactersAtEnd characters from its end; shorter strings come back
        /// unchanged. Example: maxLength 20, charactersAtEnd 5 and a 30-character string give its
        /// first 12 characters, "..." and its last 5.
        /// </summary>
        public static string ShortenString(string str, int maxLength, int charactersAtEnd)
        {
            // These limits keep at least one leading character: maxLength - charactersAtEnd - 3 is
            // at least 1 whenever charactersAtEnd is at most maxLength - 4.
            if (maxLength < 5 || charactersAtEnd < 0 || charactersAtEnd > (maxLength - 4))
                throw new ArgumentException();

            if (str.Length > maxLength)
                if (charactersAtEnd == 0)
                    return str.Substring(0, maxLength - 3) + "...";
                else
                    return str.Substring(0, maxLength - charactersAtEnd - 3) + "..." + str.Substring(str.Length - charactersAtEnd);
            else
                return str;
        }

        /// <summary>
        /// Forty characters with nothing kept from the end: a 50-character token is shown as its
        /// first 37 characters followed by "...".
        /// </summary>
        private static string ShortenString(string str)
        {
            return ShortenString(str, 40, 0);
        }

        /// <summary>
        /// Same rule with a 160-character limit, used for macro argument lists.
        /// </summary>
        private static string ShortenLongString(string str)
        {
            return ShortenString(str, 160, 0);
        }
    }
}
