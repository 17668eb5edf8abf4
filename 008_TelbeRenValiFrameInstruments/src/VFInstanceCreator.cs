/*
 * Creates a VFAg81200 for the framework, runs its OnCreate, then registers its version with the
 * shared VFVersions instance; online and offline creation follow identical steps and always report
 * success.
 */
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFInstanceCreator : VFComponent
    {
        public VFInstanceCreator()
        {

        }

        public override bool CreateInstance(out IVFComponentClass instance)
        {
            instance = new VFAg81200();
            instance.OnCreate();
            // Registration runs after OnCreate, on the same object that is returned through the
            // out parameter.
            VFVersions.GetInstance().AddInstrumentVersion(instance);

            return true;
        }

        public override bool CreateOfflineInstance(out IVFComponentClass instance)
        {
            instance = new VFAg81200();
            instance.OnCreate();
            VFVersions.GetInstance().AddInstrumentVersion(instance);

            return true;
        }
    }
}
