using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// A named, selectable edge type (rising, falling, ...).
    /// </summary>
    public class VFTransition : VFEnum<TransitionType>
    {
        public VFTransition(string name, TransitionType value)
            : base(name, value)
        {
        }
    }
}
