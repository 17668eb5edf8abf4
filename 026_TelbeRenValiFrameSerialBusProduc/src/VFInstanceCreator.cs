using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.SerialBusProducts.Mipi
{
    /// <summary>
    /// Instance creator for the MIPI product.
    /// </summary>
    public class VFInstanceCreator : VFComponent
    {
        /// <summary>
        /// Creates an instance of the DPhyProduct.
        /// </summary>
        /// <param name="instance">The product instance.</param>
        /// <returns>True on success.</returns>
        public override bool CreateInstance(out IVFComponentClass instance)
        {
            // Every creation also registers the product instance with the module version list.
            instance = new MipiProduct();
            VFVersions.GetInstance().AddModuleVersion(instance);
            return true;
        }
    }
}
