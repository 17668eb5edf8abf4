/*
 * Supplies the framework with a new DPhyStation through the component factory override.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Stations
{
    public class VFInstanceCreator : VFComponent
    {
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            instance = new DPhyStation();
            // Success is unconditional, since this method has no failure path.
            return true;
        }
    }
}
