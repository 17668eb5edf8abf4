/*
 * Declares a channel type that adds no members and passes the parent, identifier and group flag
 * unchanged to the base channel constructor.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    public class VFAgM8000SimulationChannel : VFAgM8000Channel
    {
        // Constructor
        public VFAgM8000SimulationChannel(VFAgM8000 parent, string identifier, bool isGroup = false)
            : base(parent, identifier, isGroup)
        {
        }
    }
}
