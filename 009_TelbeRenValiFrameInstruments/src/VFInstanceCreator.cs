/*
 * Factory that builds VFAgDso components for online or offline use. Each path constructs the
 * object, records its version in the shared VFVersions singleton, and then calls OnCreate. Both
 * methods return true.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFInstanceCreator : VFComponent
    {
#region Properties

#endregion

#region Constructors

        public VFInstanceCreator()
        {
        }

#endregion //Constructors

#region Methods

        public override bool CreateInstance(out IVFComponentClass instance)
        {
            instance = new VFAgDso();
            // Registration happens before OnCreate runs, so the instance is listed with VFVersions
            // before its own setup.
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            instance.OnCreate();
            return true;
        }

        public override bool CreateOfflineInstance(out IVFComponentClass instance)
        {
            instance = new VFAgDso();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            instance.OnCreate();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            return true;
        }
#endregion //Methods

#region Events

#endregion //Events

    }
}
