namespace TelbeRen.ValiFrame.Instruments
{
    using TelbeRen.ValiFrame.Base;

    /// <summary>
    /// Factory for the driver; both the online and the offline paths build the same instrument type
    /// and register its version.
    /// </summary>
    internal class VFInstanceCreator : VFComponent
    {

        /// <summary>
        /// Creates an instance and returns it.
        /// Has only to be called once per driver. Call only in "create instance" mode.
        /// </summary>
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            instance = new VFAgM8190A();
            // OnCreate runs before registration, so the version is recorded only for an instance
            // that is already set up.
            instance.OnCreate();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            return true;
        }

        /// <summary>
        /// Creates an offline instance and returns it. 
        /// Has only to be called once per driver. Call only in "create instance" mode.
        /// Used for test purposes only.
        /// </summary>
        public override bool CreateOfflineInstance(out IVFComponentClass instance)
        {
            instance = new VFAgM8190A();
            instance.OnCreate();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            return true;
        }
    }

}
