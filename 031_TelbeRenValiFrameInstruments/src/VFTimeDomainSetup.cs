using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Time-domain acquisition settings handed to a display or measurement instrument.
    /// </summary>
    public class VFTimeDomainSetup : VFPropertyOwner
    {
        public VFTimeDomainSetup(string name)
            : base(name)
        {
        }
    }
}
