/*
 * Parses a boolean expression written with C# operators into reverse Polish notation once, at
 * construction, and evaluates that postfix form against a dictionary of variable values. The text
 * goes through three steps: tokenize splits the string into names, operator runs and parentheses;
 * CSharp2Rpn orders the tokens with a shunting-yard pass that uses precedence; Evaluate runs the
 * result on a stack. The original string is kept so ToString can return it unchanged. GetNames
 * reports the variables the caller must supply to Evaluate.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    public class CSharpBooleanExpression : IBooleanExpression
    {
        /// <summary>
        /// Contains on this string is a substring test, so any token found inside it counts as an
        /// operator (for example "&amp;", "&amp;&amp;", "=="), and it is then handed to precedence.
        /// </summary>
        private const string normalOperators = "&&||^!==";
        /// <summary>
        /// Same as normalOperators plus parentheses; GetNames uses it so that no operator or
        /// parenthesis is reported as a name.
        /// </summary>
        private const string allOperators = "&&||^!==()";

        /// <summary>
        /// Categories allowed for the first character of a variable name; underscore and digits are
        /// not among them.
        /// </summary>
        private static List<UnicodeCategory> variableStarts
            = new List<UnicodeCategory>
            {
                UnicodeCategory.UppercaseLetter,
                UnicodeCategory.LowercaseLetter,
                UnicodeCategory.TitlecaseLetter,
                UnicodeCategory.ModifierLetter,
                UnicodeCategory.OtherLetter,
                UnicodeCategory.LetterNumber
            };

        /// <summary>
        /// Categories allowed after the first character; the static constructor appends every start
        /// category, so letters are valid here too.
        /// </summary>
        private static List<UnicodeCategory> variableParts
            = new List<UnicodeCategory>
            {
                UnicodeCategory.NonSpacingMark,
                UnicodeCategory.SpacingCombiningMark,
                UnicodeCategory.DecimalDigitNumber,
                UnicodeCategory.ConnectorPunctuation,
                UnicodeCategory.Format
            };

        static CSharpBooleanExpression()
        {
            variableParts.AddRange(variableStarts);
        }

        private readonly string m_CSharpExpression;
        /// <summary>
        /// Postfix tokens without parentheses, with "&amp;&amp;" and "||" rewritten to "&amp;" and
        /// "|".
        /// </summary>
        private readonly List<string> m_RpnExpression;

        public CSharpBooleanExpression(string expression)
        {
            m_CSharpExpression = expression;
            m_RpnExpression = CSharp2Rpn(expression);
        }

        /// <summary>
        /// Returns one entry per occurrence, so "a &amp;&amp; a" yields "a" twice; callers must
        /// remove duplicates themselves.
        /// </summary>
        public ICollection<string> GetNames()
        {
            var names = new List<string>();
            foreach (var token in m_RpnExpression)
                if (!allOperators.Contains(token))
                    names.Add(token);
            return names;
        }

        /// <summary>
        /// Operands are pushed and each operator pops its operands. With a=false, b=true, c=true
        /// and RPN "a b c &amp; |", the stack goes f,t,t then f,t then t. Every name in the RPN,
        /// including the words true and false, must be a key in values.
        /// </summary>
        public bool Evaluate(IDictionary<string, bool> values)
        {
            if (m_RpnExpression.Count == 0)
                throw new ArgumentException("Empty expression!");
            var stack = new Stack<bool>();
            try
            {
                foreach (var t in m_RpnExpression)
                {
                    if (t == "!")
                        stack.Push(!stack.Pop());
                    else if (t == "==")
                        stack.Push(stack.Pop() == stack.Pop());
                    else if (t == "&" || t == "&&")
                        stack.Push(stack.Pop() & stack.Pop());
                    else if (t == "^")
                        stack.Push(stack.Pop() ^ stack.Pop());
                    else if (t == "|" || t == "||")
                        stack.Push(stack.Pop() | stack.Pop());
                    else
                        stack.Push(values[t]);
                }
            }
            catch (InvalidOperationException)
            {
                // Stack.Pop on an empty stack throws InvalidOperationException, which means an
                // operator found fewer operands than it needs.
                throw new ArgumentException("Too many operators!");
            }
            // A well-formed expression leaves exactly one value; extra values mean operands were
            // never combined, as in "a b".
            if (stack.Count > 1)
                throw new ArgumentException("Too few operators!");
            if (stack.Count < 1)
                throw new ArgumentException("Too many operators!");
            return stack.Pop();
        }

        /// <summary>
        /// The language match ignores case. The RPN form joins tokens with single spaces, for
        /// example "a b &amp;".
        /// </summary>
        public string ToString(string language = "C#")
        {
            switch (language.ToLowerInvariant())
            {
                case "c#":
                case "csharp":
                case "c-sharp":
                case "c♯":
                    return m_CSharpExpression;
                case "reverse polish notation":
                case "rpn":
                    return string.Join(" ", m_RpnExpression.ToArray());
                default:
                    throw new ArgumentException("Unknown language \"" + language + "\"!");
            }
        }

        /// <summary>
        /// Higher numbers bind tighter and follow C# ordering, with "==" above "&amp;" and the
        /// non-short-circuit operators above "&amp;&amp;" and "||".
        /// </summary>
        private static int precedence(string op)
        {
            switch (op)
            {
                case "!":
                    return 7;
                case "==":
                    return 6;
                case "&":
                    return 5;
                case "^":
                    return 4;
                case "|":
                    return 3;
                case "&&":
                    return 2;
                case "||":
                    return 1;
                default:
                    throw new ArgumentException("Unknown operator!");
            }
        }

        /// <summary>
        /// Shunting-yard conversion. "a || b &amp;&amp; c" becomes "a b c &amp;&amp; ||", because
        /// "&amp;&amp;" (2) outranks "||" (1) and stays on the stack; the final step rewrites it to
        /// "a b c &amp; |".
        /// </summary>
        private static List<string> CSharp2Rpn(string expression)
        {
            var output = new List<string>();
            var operators = new Stack<string>();
            foreach (var token in tokenize(expression))
                if (token == "(")
                    operators.Push(token);
                else if (token == ")")
                {
                    try
                    {
                        // Pops operators back to the matching "("; if the stack runs empty, Peek
                        // throws and the parentheses are reported as mismatched.
                        while (operators.Peek() != "(")
                            output.Add(operators.Pop());
                    }
                    catch (InvalidOperationException)
                    {
                        throw new ArgumentException("Mismatched parentheses!");
                    }
                    operators.Pop();
                }
                else if (normalOperators.Contains(token))
                {
                    // Pops operators of equal or higher precedence first, which makes binary
                    // operators left-associative; the loop stops at a "(" because it is not in
                    // normalOperators.
                    while (operators.Count > 0 && normalOperators.Contains(operators.Peek()) &&
                           precedence(token) <= precedence(operators.Peek()))
                        output.Add(operators.Pop());
                    operators.Push(token);
                }
                else
                {
                    // Name rules are enforced here rather than in tokenize, which can accept a run
                    // that starts with a digit after an operator.
                    var exc = new ArgumentException("Illegal variable name!");
                    if (!variableStarts.Contains(char.GetUnicodeCategory(token, 0)))
                        throw exc;
                    foreach (var ch in token)
                        if (!variableParts.Contains(char.GetUnicodeCategory(ch)))
                            throw exc;
                    output.Add(token);
                }
            // Any parenthesis still on the stack had no partner.
            while (operators.Count > 0)
            {
                if (operators.Peek() == "(" || operators.Peek() == ")")
                    throw new ArgumentException("Mismatched parentheses!");
                output.Add(operators.Pop());
            }
            return output.ConvertAll(input =>
            {
                switch (input)
                {
                    case "&&":
                        return "&";
                    case "||":
                        return "|";
                    default:
                        return input;
                }
            });
        }

        /// <summary>
        /// State machine: foundVariable null means between tokens, true means reading a name, false
        /// means reading a run of operator characters. "a&amp;&amp;(b|c)" yields a, &amp;&amp;, (,
        /// b, |, c, ). Consecutive operator characters merge into one token, so "&amp;&amp;" and
        /// "==" come out whole.
        /// </summary>
        private static IEnumerable<string> tokenize(string input)
        {
            var tokenEnd = "";
            bool? foundVariable = null;
            for (var i = 0; i < input.Length; i++)
            {
                var curChar = input[i];
                var curCharStr = new string(curChar, 1);
                if (char.IsWhiteSpace(curChar))
                {
                    // Whitespace ends the current token and returns to the neutral state.
                    if (tokenEnd != "")
                        yield return tokenEnd;
                    tokenEnd = "";
                    foundVariable = null;
                    continue;
                }
                if (foundVariable != null)
                {
                    if (foundVariable == true)
                    {
                        if (normalOperators.Contains(curCharStr))
                        {
                            yield return tokenEnd;
                            tokenEnd = curCharStr;
                            foundVariable = false;
                        }
                        else if (variableParts.Contains(char.GetUnicodeCategory(curChar)))
                            tokenEnd += curChar;
                        else if ((curChar == '(') || (curChar == ')'))
                        {
                            yield return tokenEnd;
                            yield return curCharStr;
                            tokenEnd = "";
                            foundVariable = null;
                        }
                        else
                            throw new ArgumentException("Illegal character in token!");
                    }
                    else
                    {
                        // In this state any variableParts character starts a name, including a
                        // digit; CSharp2Rpn rejects such names later.
                        if (variableParts.Contains(char.GetUnicodeCategory(curChar)))
                        {
                            yield return tokenEnd;
                            tokenEnd = curCharStr;
                            foundVariable = true;
                        }
                        else if (normalOperators.Contains(curCharStr))
                            tokenEnd += curChar;
                        else if ((curChar == '(') || (curChar == ')'))
                        {
                            yield return tokenEnd;
                            yield return curCharStr;
                            tokenEnd = "";
                            foundVariable = null;
                        }
                        else
                            throw new ArgumentException("Illegal character in token!");
                    }
                    continue;
                }
                if (normalOperators.Contains(curCharStr))
                {
                    tokenEnd = curCharStr;
                    foundVariable = false;
                    continue;
                }
                if (variableStarts.Contains(char.GetUnicodeCategory(curChar)))
                {
                    tokenEnd = curCharStr;
                    foundVariable = true;
                    continue;
                }
                // Parentheses are always single-character tokens and never start a run.
                if ((curChar == '(') || (curChar == ')'))
                {
                    yield return curCharStr;
                    continue;
                }
                throw new ArgumentException(
                    "Token did not start with either an operator or a valid variable name start!");
            }
            // Flushes a name or operator run that reaches the end of the input.
            if (tokenEnd != "" && foundVariable != null)
                yield return tokenEnd;
        }
    }
}
