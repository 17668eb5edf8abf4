/*
 * Creates a CPhyEditor as the component instance and adds it to the shared VFVersions module list.
 */
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
    {
    public class VFInstanceCreator :  VFComponent
        {
        public override bool CreateInstance(out IVFComponentClass instance)
            {
            instance = new CPhyEditor();
            VFVersions.GetInstance().Modules.Add(instance);            
            // Creation never fails here.
            return true;
            }
        }
    }
