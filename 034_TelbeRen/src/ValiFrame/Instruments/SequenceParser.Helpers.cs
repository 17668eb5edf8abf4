/*
 * Helpers for the sequence parser: they check and normalise lexical pieces of a script (hex
 * literals, numbers with SI prefixes and units, symbol names, spacing between tokens), turn text
 * into numbers, and build the pattern description tree. AddToTree relies on m_CurrentBlock and
 * m_BlockDescriptionStack already being set, and it attaches each description to the innermost
 * open container. Script errors raise PlaintextScriptException with "Script Parser" as the source,
 * and some of these carry the offending token. The low-level number parsers throw
 * ArgumentOutOfRangeException instead. Once a sequence is complete, ResolveImplicitBranchTargets
 * fills in branch targets that were left unset.
 */
namespace TelbeRen.ValiFrame.Instruments {
using System;
using System.Collections.Generic;
using Antlr.Runtime;

public partial class SequenceParser : Parser {
    /// <summary>
    /// Switches into analyzer-sequence mode and starts an empty sequence-number list, which
    /// discards any numbers collected earlier.
    /// </summary>
    void FoundGeneratorSequenceEnd() {
        m_InAnalyzerSequence = true;
        m_SequenceNumbers = new List<int>();
    }
    /// <summary>
    /// Maps a pattern-file keyword to a macro regardless of case: "s" adds ConvertTo8b10b and "u"
    /// adds Disable8b10b. A null keyword is ignored, and any other text throws.
    /// </summary>
    void FoundFileKeyword(string keyword) {
        if (keyword == null)
            return;
        if (keyword.ToLower() == "s") {
            AddToTree(new MacroDescription("ConvertTo8b10b"));
            return;
        }
        else if (keyword.ToLower() == "u") {
            AddToTree(new MacroDescription("Disable8b10b"));
            return;
        }
        throw new PlaintextScriptException(
                "Script Parser",
                "Invalid keyword in pattern file: \"" + keyword + "\"");
    }
    bool SupportLegacyHexInt() {
        return m_SupportLegacyHexInt;
    }
    bool IsBlockDefined(string name) {
        if (m_Blocks == null)
            return false;
        // Linear search by exact, case-sensitive name. It returns false while no block list
        // exists.
        foreach (PatternBlock block in m_Blocks)
            if (block.Name == name)
                return true;
        return false;
    }
    /// <summary>
    /// Pads an odd digit count with a leading zero and always returns the "0x" form, keeping any
    /// n/s count suffix: "ABC" becomes "0x0ABC" and "0xABCs4" becomes "0x0ABCs4". Only upper-case
    /// digits match, so other text is returned unchanged. Whitespace inside the digits counts
    /// toward the length.
    /// </summary>
    string FixHexLength(string hex, IToken token) {
        System.Text.RegularExpressions.Match match =
                System.Text.RegularExpressions.Regex.Match(
                        hex,
                        "^(0x)?([0-9A-F\\s]+)([nNsS][0-9]+)?$");
        if (match.Success) {
            // fix length to byte-level
            string hexNum = match.Groups[2].Value;
            string hexSpec = match.Groups[3].Value;
            if (hexNum.Length % 2 != 0)
                hexNum = "0" + hexNum;
            return "0x" + hexNum + hexSpec;
        }
        return hex;
    }
    /// <summary>
    /// Unlike FixHexLength, this rejects an odd digit count without a "0x" prefix instead of padding it. Whitespace
    /// inside the digits is counted in the length.
    /// </summary>
    void VerifyHexLength(string hex, IToken token) {
        System.Text.RegularExpressions.Match match =
                System.Text.RegularExpressions.Regex.Match(
                        hex,
                        "^(0x)?([0-9A-F\\s]+)([nNsS][0-9]+)?$");
        if (match.Success) {
            // check hex number length
            string hexNum = match.Groups[2].Value;
            // "ABC" throws here, while "0xABC" and "ABCD" pass.
            if (!match.Groups[1].Success && (hexNum.Length & 1) != 0)
                throw new PlaintextScriptException(
                        "Script Parser",
                        "Hexadecimal data must either be preceded by '0x' or be given in byte-granularity",
                        token);
        }
    }
    /// <summary>
    /// Attaches a description to the current block when no container is open, and otherwise to the
    /// top of the stack. It does nothing while either field is null.
    /// </summary>
    void AddToTree(PatternBlockDescription descr) {
        if (m_BlockDescriptionStack == null || m_CurrentBlock == null)
            return;
        if (m_BlockDescriptionStack.Count == 0) {
            m_CurrentBlock.Descriptions.Add(descr);
        }
        else {
            // The description-container test comes first, so a stack top that passes it accepts
            // any description. A multiblock container accepts only channel descriptions, and any
            // other pairing throws a plain Exception.
            if (m_BlockDescriptionStack.Peek() is IPatternDescriptionContainer)
                ((IPatternDescriptionContainer)m_BlockDescriptionStack.Peek()).Descriptions.Add(descr);
            else if (m_BlockDescriptionStack.Peek() is MultiblockContainerDescription &&
                 descr is MultiblockChannelsDescription)
                ((MultiblockContainerDescription)m_BlockDescriptionStack.Peek()).Channels.Add((MultiblockChannelsDescription)descr);
            else
                throw new Exception();
        }
    }
    /// <summary>
    /// Returns the index of the largest rate, not the rate itself. Because the comparison is
    /// strict, the first of several equal maxima wins: [2.5, 10, 10] gives 1. A null or empty list
    /// gives 0.
    /// </summary>
    int GetHighestDataRate() {
        if (m_DataRates == null)
            return 0;
        int highestIndex = 0;
        // Starting below zero lets index 0 win for any non-negative rate.
        decimal highestRate = -1L;
        for (int dataRateIndex = 0;
                 dataRateIndex < m_DataRates.Count;
                 dataRateIndex += 1) {
            if (m_DataRates[dataRateIndex] > highestRate) {
                highestRate = m_DataRates[dataRateIndex];
                highestIndex = dataRateIndex;
            }
        }
        return highestIndex;
    }
    /// <summary>
    /// Splits a number from its unit and returns the SI prefix factor, rewriting numberString to
    /// the bare number only on success. Example: "2.5 GHz" with acceptedUnit "Hz" gives suffix
    /// "GHz", which loses "Hz", leaving "G"; that returns 1e9 and numberString becomes "2.5".
    /// </summary>
    public static decimal StripUnitOff(ref string numberString, string acceptedUnit = null, IToken originalToken = null) {
        try {
            // The pattern is anchored only at the start, so text with no leading number gives an
            // empty match and all of the text becomes the suffix.
            System.Text.RegularExpressions.Match match =
                    System.Text.RegularExpressions.Regex.Match(
                            numberString,
                            @"^[\+-]?[0-9\.]+([eE][\+-]?[0-9]+)?",
                            System.Text.RegularExpressions.RegexOptions.Singleline);
            string suffix = numberString.Substring(match.Value.Length).Trim();
            if (!String.IsNullOrEmpty(acceptedUnit)) {
                if (suffix == acceptedUnit) {
                    numberString = match.Value;
                    return 1.0m;
                }
                // Leaves only the prefix, so "mV" with unit "V" becomes "m". A suffix not ending
                // in the unit reaches the prefix table unchanged.
                if (suffix.EndsWith(acceptedUnit))
                    suffix = suffix.Substring(0, suffix.Length - acceptedUnit.Length);
            }
            // Names and factors pair up by position. Both "u" and "µ" mean 1e-6, and matching is
            // case-sensitive, so "m" is milli and "M" is mega.
            string[] multiplierNames =
                    new string[] { "a", "f", "p", "n", "u", "µ", "m", "k", "M", "G", "T", "P", "E" };
            decimal[] multiplierPowers =
                    new decimal[] {
                            1.0e-18m,
                            1.0e-15m,
                            1.0e-12m,
                            1.0e-9m,
                            1.0e-6m,
                            1.0e-6m,
                            1.0e-3m,
                            (decimal)(1e3),
                            (decimal)(1e6),
                            (decimal)(1e9),
                            (decimal)(1e12),
                            (decimal)(1e15),
                            (decimal)(1e18) };
            for (int i = 0; i < multiplierNames.Length; i += 1) {
                if (suffix == multiplierNames[i]) {
                    numberString = match.Value;
                    return multiplierPowers[i];
                }
            }
            if (suffix.Length == 0) {
                numberString = match.Value;
                return 1.0m;
            }
            // An unknown suffix ends up in the catch below, as does any exception from the steps
            // above. The message shows numberString as it was passed in, because it is only
            // reassigned just before a return.
            throw new Exception();
        }
        catch {
            throw new PlaintextScriptException(
                    "Script Parser",
                    "Invalid numeric value: \""
                    + numberString + "\"; allowed optional unit is \"" + acceptedUnit + "\"",
                    originalToken);
        }
    }
    /// <summary>
    /// Splits at the first E or e, scales the mantissa by repeated multiplication or division by
    /// 10, and returns it. "1.5e3" gives 1.5 × 10 × 10 × 10 = 1500, and "25e-2" gives 0.25.
    /// Multiplying past the decimal range throws OverflowException.
    /// </summary>
    public static decimal ParseDecimal(string decimalString) {
        string decimalStringU = decimalString.ToUpper();
        int exponentPos = decimalStringU.IndexOfAny(new char[] { 'E' });
        if (exponentPos == -1) {
            decimal ret;
            if (!decimal.TryParse(
                         decimalString,
                         System.Globalization.NumberStyles.Float,
                         ParserCulture,
                         out ret))
                throw new ArgumentOutOfRangeException(decimalString);
            return ret;
        }
        decimal mantissa;
        if (!decimal.TryParse(
                     decimalString.Substring(0, exponentPos),
                     System.Globalization.NumberStyles.Float,
                     ParserCulture,
                     out mantissa))
            throw new ArgumentOutOfRangeException(decimalString);
        int exponent;
        // The exponent may carry its own sign, as in "-2" or "+3".
        if (!int.TryParse(
                    decimalString.Substring(exponentPos + 1, decimalString.Length - exponentPos - 1),
                    System.Globalization.NumberStyles.Integer,
                    ParserCulture,
                    out exponent))
            throw new ArgumentOutOfRangeException(decimalString);
        if (exponent >= 0) {
            for (int i = 1; i <= exponent; i += 1)
                mantissa *= 10;
        }
        else {
            for (int i = 1; i <= -exponent; i += 1)
                mantissa /= 10;
        }
        return mantissa;
    }
    /// <summary>
    /// One leading "-" is removed by hand and put back afterwards, so a second sign that leaves the
    /// value negative, as in "--5", throws. The accepted range is -2147483647 to 2147483647,
    /// because "2147483648" overflows int once the minus is removed.
    /// </summary>
    static int ParseInteger(string integerString) {
        int ret;
        bool neg = false;
        if (integerString.StartsWith("-")) {
            integerString = integerString.Substring(1);
            neg = true;
        }
        if (!int.TryParse(integerString,
                     System.Globalization.NumberStyles.Integer,
                     ParserCulture,
                     out ret))
            throw new ArgumentOutOfRangeException(integerString);
        if (ret < 0)
            throw new ArgumentOutOfRangeException(integerString);
        if (neg)
            return -ret;
        return ret;
    }
    /// <summary>
    /// Same scheme as ParseInteger over the long range, so the smallest accepted value is
    /// -9223372036854775807.
    /// </summary>
    static long ParseLongInteger(string integerString) {
        long ret;
        bool neg = false;
        if (integerString.StartsWith("-")) {
            integerString = integerString.Substring(1);
            neg = true;
        }
        if (!long.TryParse(integerString,
                     System.Globalization.NumberStyles.Integer,
                     ParserCulture,
                     out ret))
            throw new ArgumentOutOfRangeException(integerString);
        if (ret < 0)
            throw new ArgumentOutOfRangeException(integerString);
        if (neg)
            return -ret;
        return ret;
    }
    static bool IsValidSymbol(string symbol) {
        if (symbol == null)
            return false;
        System.Text.RegularExpressions.Match match =
                System.Text.RegularExpressions.Regex.Match(
                        symbol,
                        @"^([_a-zA-Z][_a-zA-Z0-9]+)[\+-]?([nNsS][0-9]+)?$");
        // First shape: a name of two or more characters, then an optional sign and count suffix.
        // The name group is greedy, so "abcs3" is captured whole and fails here even when "abc" is
        // a valid name.
        if (match.Success && m_ValidSymbolNames.Contains(match.Groups[1].Value))
            return true;
        // Second shape: cuts a trailing n/s count off the end and looks up the rest, so "abcs3"
        // yields "abc". This also covers one-letter names such as "xs3".
        match = System.Text.RegularExpressions.Regex.Match(
                        symbol,
                        @"[nNsS][0-9]+?$");
        if (match.Success &&
            m_ValidSymbolNames.Contains(
                    symbol.Substring(0, symbol.Length - match.Value.Length)))
            return true;
        // Third shape: 8b10b code names such as "K28.5", with an optional sign and count suffix,
        // looked up in the K and D name lists of the coding table.
        match =
            System.Text.RegularExpressions.Regex.Match(
                    symbol,
                    @"^([DK][0-9]+\.[0-9])([\+-])?([nNsS][0-9]+)?$");
        if (match.Success) {
            string acode = match.Groups[1].Value;
            foreach (string codeName in TelbeRen.ValiFrame.Base.CodingTable8b10b.KCodeNames)
                if (codeName == acode)
                    return true;
            foreach (string codeName in TelbeRen.ValiFrame.Base.CodingTable8b10b.DCodeNames)
                if (codeName == acode)
                    return true;
        }
        return false;
    }
    /// <summary>
    /// Stricter than VerifyHexLength: after whitespace, a leading "0x" and a trailing count suffix
    /// are removed, the digit count must be even even with the prefix. "0xABC s2" leaves "ABC" and
    /// throws.
    /// </summary>
    static void VerifyHex(IToken token) {
        string hex = token.Text;
        hex = System.Text.RegularExpressions.Regex.Replace(hex, @"\s", "");
        hex = System.Text.RegularExpressions.Regex.Replace(hex, @"^0x", "");
        hex = System.Text.RegularExpressions.Regex.Replace(hex, @"[nNsS]\d+$", "");
        bool ok = hex.Length % 2 == 0;
        if (!ok)
            throw new PlaintextScriptException(
                    "Script Parser",
                    "Hexadecimal data with non-byte granularity not allowed",
                    token);
    }
    /// <summary>
    /// Requires one or more letters or µ, so empty text throws.
    /// </summary>
    static void VerifyUnit(string unitString, IToken token) {
        if (!System.Text.RegularExpressions.Regex.IsMatch(
                    unitString,
                    @"^[a-zA-Zµ]+$",
                    System.Text.RegularExpressions.RegexOptions.Singleline))
            throw new PlaintextScriptException(
                    "Script Parser",
                    "Invalid unit: \"" + unitString + "\"",
                    token);
    }
    static void VerifyFpointSpacing(string fpointString, IToken token) {
        // Accepts number characters, then at most one space, then optional unit letters. "1.5 GHz"
        // passes, while "1.5  GHz" with two spaces and "1E3" throw, since upper-case E is not in
        // the number class.
        if (System.Text.RegularExpressions.Regex.IsMatch(
                    fpointString,
                    @"^[0-9e.+-]+( )?([a-zA-Zµ]+)?$",
                    System.Text.RegularExpressions.RegexOptions.Singleline))
            return;
        throw new PlaintextScriptException(
                "Script Parser",
                "Invalid float or value: \"" + fpointString + "\"",
                token);
    }
    /// <summary>
    /// True when at least one character lies between the previous token and the next lookahead
    /// token. StopIndex is inclusive, so stop 9 and start 10 are adjacent (false) and start 11
    /// gives true. Any token that is not a CommonToken, or is missing, gives false.
    /// </summary>
    public bool CheckTokenSeparation(ITokenStream input) {
        IToken token1 = input.LT(-1);
        IToken token2 = input.LT(1);
        if (!(token1 is CommonToken) || !(token2 is CommonToken))
            return false;
        CommonToken c1 = (CommonToken)token1;
        CommonToken c2 = (CommonToken)token2;
        if (c2.StartIndex > c1.StopIndex + 1)
            return true;
        return false;
    }
    /// <summary>
    /// Throws when a conditional step at the very end has no later pattern step to target.
    /// </summary>
    static void ResolveImplicitBranchTargets(SequenceStep[] sequence) {
        PatternSequenceStep unres = null;
        ResolveImplicitBranchTargets(sequence, ref unres);
        if (unres != null)
            throw new PlaintextScriptException(
                    "Script Parser",
                    "Could not resolve branch targets in sequence" +
                    "; make sure every branch condition has a valid target defined");
    }
    /// <summary>
    /// Walks pattern steps in order, going depth-first into loop bodies. A conditional step with a
    /// negative BranchTarget gets the OriginalStepNumber of the next pattern step, and the ref
    /// carries this across loop boundaries. Example: a conditional step 1 followed by a loop whose
    /// first step is 2 gets target 2.
    /// </summary>
    static void ResolveImplicitBranchTargets(SequenceStep[] sequence, ref PatternSequenceStep nextStepToFix) {
        foreach (SequenceStep step in sequence) {
            if (step is PatternSequenceStep) {
                PatternSequenceStep s = (PatternSequenceStep)step;
                // The pending step is fixed before s is tested, so s can then become pending
                // itself. Consecutive unresolved steps therefore each point to the one after.
                if (nextStepToFix != null) {
                    nextStepToFix.BranchTarget =
                            s.OriginalStepNumber;
                    nextStepToFix = null;
                }
                if (s.BranchCondition != null && s.BranchTarget < 0)
                    nextStepToFix = s;
            } else if (step is LoopSequenceStep) {
                ResolveImplicitBranchTargets(
                        ((LoopSequenceStep)step).SubSequence,
                        ref nextStepToFix);
            }
        }
    }
}
}
