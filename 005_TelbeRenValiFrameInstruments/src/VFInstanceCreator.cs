using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>Instance creator class.</summary>
    /// <remarks>Creates a new instance of VFAgM8197A.</remarks>
    internal class VFInstanceCreator : VFComponent
    {
        /// <summary>Initializes a new instance of the <see cref="VFInstanceCreator" /> class.</summary>
        public VFInstanceCreator()
            : base()
        { }


        /// <summary>Creates a new instance of VFAgM8197A.</summary>
        /// <param name="instance">Instance created</param>
        /// <returns>Returns true</returns>
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            // OnCreate and the version registration must follow construction, so that every
            // created driver is initialised and listed before it is handed out.
            instance = new VFAgM8197A();
            instance.OnCreate();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            return true;
        }


        /// <summary>Creates an instance in OFFLINE mode of VFAgM8197A.</summary>
        /// <param name="instance">Instance created</param>
        /// <returns>Always returns true</returns>
        public override bool CreateOfflineInstance(out IVFComponentClass instance)
        {
            // The offline path builds the same object as the online path; the instance is offline
            // only because the constructor starts it offline.
            instance = new VFAgM8197A();
            instance.OnCreate();
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            return true;
        }
    }
}
