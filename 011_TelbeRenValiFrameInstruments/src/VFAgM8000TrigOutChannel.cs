namespace TelbeRen.ValiFrame.Instruments
{
    public class VFAgM8000TrigOutChannel : VFAgM8000OutChannel
    {
        // Constructor
        public VFAgM8000TrigOutChannel(VFAgM8000 parent, string identifier, bool isGroup = false) : base(parent, identifier, isGroup) { }

        /// <summary>
        /// Retrieves the trigger signal delay (clock cycles after trigger edge)
        /// </summary>
        /// <returns>Trigger output delay in seconds</returns>
        public double GetOutputTriggerDelay()
        {
            // Disconnected returns 0, which cannot be told apart from a real zero delay.
            if (!Connected) return 0;
            return QueryDouble("Output Trigger Delay", string.Format(":SOUR:PULS:DEL? '{0}'", Identifier));
        }

        /// <summary>
        /// Retrieves the clock divider used when in clock mode.
        /// A value of 1 is the same as the clock.
        /// </summary>
        /// <returns>Clock divider: 1,2,4,8 ...</returns>
        public int GetOutputTriggerDivider()
        {
            // Disconnected returns 0, never a valid divider, so callers can detect it.
            if (!Connected) return 0;
            return QueryInt("Output Trigger Divider", string.Format("OUTP:TRIG:DIV? '{0}'", Identifier));
        }

        public M8000OutTrigModeE GetOutputTriggerMode()
        {
            // Disconnected reads as clock mode, the same value a clock-mode instrument would
            // return.
            if (!Connected) return M8000OutTrigModeE.CLOCk;

            string mode = QueryString(string.Format("OUTP:TRIG:MODE? '{0}'", Identifier));
            // Matches the abbreviated reply, so "CLOC" and "CLOCK" both map to clock mode; any
            // other reply, including an empty one, counts as sequencer.
            if (mode.Contains("CLOC")) return M8000OutTrigModeE.CLOCk;
            else return M8000OutTrigModeE.SEQuencer;
        }

        public void SetOutputTriggerDelay(double delay)
        {
            // Command
            SendCommand(string.Format(System.Globalization.CultureInfo.InvariantCulture, ":SOUR:PULS:DEL '{0}',{1}", Identifier, delay));
        }

        public void SetOutputTriggerDivider(int divider)
        {
            // Command
            SendCommand(string.Format("OUTP:TRIG:DIV '{0}',{1}", Identifier, divider));
        }

        public void SetOutputTriggerMode(M8000OutTrigModeE mode)
        {
            // The enum name is sent as the mode text, so renaming a member changes the command.
            SendCommand(string.Format("OUTP:TRIG:MODE '{0}',{1}", Identifier, mode.ToString()));
        }
    }
}
