/*
 * Creates a new DPhyEditor as this component's instance, adds it to the shared VFVersions module
 * list, and reports success.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFInstanceCreator : VFComponent
    {
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            instance = new DPhyEditor();
            VFVersions.GetInstance().Modules.Add(instance);
            return true;
        }
    }
}
