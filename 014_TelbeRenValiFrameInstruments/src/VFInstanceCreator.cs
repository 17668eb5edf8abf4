using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Class for create instance
    /// </summary>
    public class VFInstanceCreator : VFComponent
    {
        /// <summary>
        /// Create instance
        /// </summary>
        /// <param name="instance">instance</param>
        /// <returns>boolean</returns>
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            // Each call builds a new online instance and records its version before returning it.
            instance = new VFAgU7238A(false);
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            // Creation never reports failure here.
            return true;
        }

        /// <summary>
        /// Create Offline instance
        /// </summary>
        /// <param name="instance">instance</param>
        /// <returns>boolean</returns>
        public override bool CreateOfflineInstance(out IVFComponentClass instance)
        {
            // Offline instances are registered the same way, so both modes report their versions.
            instance = new VFAgU7238A(true);
            VFVersions.GetInstance().AddInstrumentVersion(instance);
            return true;
        }
    }
}
