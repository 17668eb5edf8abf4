/*
 * Creates VFAgE4438C signal generator objects for the component framework: both creation paths
 * build the instance, call OnCreate, register its version with the shared VFVersions object, and
 * return true.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFInstanceCreator : VFComponent
    {
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            instance = new VFAgE4438C();
            instance.OnCreate();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            return true;
        }

        public override bool CreateOfflineInstance(out IVFComponentClass instance)
        {
            // Same steps as CreateInstance; neither path opens an instrument connection.
            instance = new VFAgE4438C();
            instance.OnCreate();
            VFVersions.GetInstance().AddInstrumentVersion(instance);						
            return true;
        }
    }
}
