/*
 * Builds the argument list for the SetM8000Param macro from a set of optional flags, so callers
 * state only the settings they want changed. GetM8000Macro is the only member; it returns a
 * MacroDescription whose arguments are name/value string pairs.
 */
using System.Collections.Generic;
using Antlr.Runtime;


namespace TelbeRen.ValiFrame.Instruments
{
    public class MacroProcessor
    {
        /// <summary>
        /// A null flag leaves its argument out entirely rather than sending false, so only settings
        /// the caller gives reach the macro. Example: GetM8000Macro(mask: true, dcBalancing: false)
        /// yields two arguments, Mask = "true" then DcBalancing = "false".
        /// </summary>
        protected MacroDescription GetM8000Macro(bool? mask = null, bool? resetScrambler = null, bool? pauseScrambler = null, bool? bypassScrambler = null, bool? bypassByte0Scrambler = null,
                                                 bool? dcBalancing = null, bool? resetDcBalance = null, bool? sendScramblerState = null, bool? resetParity = null,
                                                 bool? pauseParity = null, bool? startOfFrame = null)
        {
            // Arguments are appended in the fixed parameter order below, not in the order the
            // caller names them; with every flag null the list stays empty and the macro is still
            // returned.
            List<MacroArgumentDescription> argList = new List<MacroArgumentDescription>();

            if (mask != null)
            {
                // The value is written as the lowercase text "true" or "false", not through
                // bool.ToString, which would give "True".
                argList.Add(new MacroArgumentDescription("Mask", (mask == true) ? "true" : "false"));
            }

            if (resetScrambler != null)
            {
                argList.Add(new MacroArgumentDescription("ResetScrambler", (resetScrambler == true) ? "true" : "false"));
            }

            if (pauseScrambler != null)
            {
                argList.Add(new MacroArgumentDescription("PauseScrambler", (pauseScrambler == true) ? "true" : "false"));
            }

            if (bypassScrambler != null)
            {
                argList.Add(new MacroArgumentDescription("BypassScrambler", (bypassScrambler == true) ? "true" : "false"));
            }

            if (bypassByte0Scrambler != null)
            {
                argList.Add(new MacroArgumentDescription("BypassByte0Scrambler", (bypassByte0Scrambler == true) ? "true" : "false"));
            }

            if (dcBalancing != null)
            {
                argList.Add(new MacroArgumentDescription("DcBalancing", (dcBalancing == true) ? "true" : "false"));
            }

            if (resetDcBalance != null)
            {
                argList.Add(new MacroArgumentDescription("ResetDcBalance", (resetDcBalance == true) ? "true" : "false"));
            }

            if (sendScramblerState != null)
            {
                argList.Add(new MacroArgumentDescription("SendScramblerState", (sendScramblerState == true) ? "true" : "false"));
            }

            if (resetParity != null)
            {
                argList.Add(new MacroArgumentDescription("ResetParity", (resetParity == true) ? "true" : "false"));
            }

            if (pauseParity != null)
            {
                argList.Add(new MacroArgumentDescription("PauseParity", (pauseParity == true) ? "true" : "false"));
            }

            if (startOfFrame != null)
            {
                argList.Add(new MacroArgumentDescription("StartOfFrame", (startOfFrame == true) ? "true" : "false"));
            }

            return new MacroDescription("SetM8000Param", argList);
        }
    }
}
