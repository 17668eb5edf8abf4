/*
 * Builds a new CPhyProduct, registers its module version with the shared VFVersions instance, and
 * reports true once both steps finish.
 */
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.CPhy
{
  public class VFInstanceCreator : VFComponent
  {
    public override bool CreateInstance(out IVFComponentClass instance)
    {
      instance = new CPhyProduct();
      VFVersions.GetInstance().AddModuleVersion(instance);
      return true;
    }
  }
}
