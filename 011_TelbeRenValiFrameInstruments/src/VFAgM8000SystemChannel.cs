namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Contains general instrument functions
    /// grouped by the logical 'system' identifier.
    /// 
    /// Some functions do not have dedicated ValiFrame
    /// interface counterparts and are thus placed in
    /// this separate class.
    /// </summary>
    public class VFAgM8000SystemChannel : VFAgM8000Channel
    {
        // Constructor
        public VFAgM8000SystemChannel(VFAgM8000 parent, string identifier, bool isGroup = false)
            : base(parent, identifier, isGroup)
        {
        }

        /// <summary>
        /// Global jitter on/off switch.
        /// </summary>
        /// <param name="enable">True: Enable global jitter output</param>
        public void SetGlobalJitterState(bool enable)
        {
            // Identifier is quoted in the command, so it must not contain a single quote.
            SendCommand(string.Format(":SOUR:JITT:GLOB '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
        }

        /// <summary>
        /// Global Jitter state query 
        /// </summary>
        /// <returns>True: Global jitter enabled</returns>
        public bool GetGlobalJitterState()
        {
            // Without a connection no query is sent and jitter is reported as off, not as unknown.
            if (!Connected) return false;

            return QueryBool("Global Jitter State", string.Format(":SOUR:JITT:GLOB? '{0}'", Identifier));
        }

        /// <summary>
        /// Global output on/off switch.
        /// </summary>
        /// <param name="enable">True: Enable global outputs</param>
        public void SetGlobalOutputState(bool enable)
        {
            // Sends without a connection check, unlike the jitter state query above.
            SendCommand(string.Format(":OUTP:GLOB '{0}',{1}", Identifier, enable ? "ON" : "OFF"));
        }
    }
}
