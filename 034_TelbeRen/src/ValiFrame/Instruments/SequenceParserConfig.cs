/*
 * Holds parser options, with arrays defaulting to empty rather than null and branching allowed by
 * default.
 */
using System.Xml.Schema;


namespace TelbeRen.ValiFrame.Instruments
{
    public class SequenceParserConfig
    {
        public bool SupportLegacyHexInt = false;
        public decimal[] DefaultDatarates = new decimal[0];
        public string[] Known8b10bAliases = new string[0];
        public bool AllowBranching = true;
    }
}
