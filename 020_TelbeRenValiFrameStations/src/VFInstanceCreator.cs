/*
 * Supplies this component's instance by constructing a fresh CPhyStation on every request, always
 * reporting success.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Stations
{
    public class VFInstanceCreator : VFComponent
    {
      public override bool CreateInstance(out IVFComponentClass instance)
        {
            instance = new CPhyStation();
            return true;
        }
    }
}
