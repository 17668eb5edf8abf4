/*
 * Plug-in entry point: builds the SerialBusFamily component, registers its version with VFVersions
 * and always reports success.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily
{
    public class VFInstanceCreator : VFComponent
    {
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            instance = new SerialBusFamily();
            VFVersions.GetInstance().AddModuleVersion(instance);
            return true;
        }
    }
}
