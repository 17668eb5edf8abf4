/*
 * Builds the HTML graph table viewer factory for the component system, records its module version,
 * then calls OnCreate before handing it back.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;

namespace TelbeRen.ValiFrame.HtmlGraphTableViewer
{
    public class VFInstanceCreator : VFComponent
    {
        public VFInstanceCreator()
        {
        }

        public override bool CreateInstance(out IVFComponentClass instance)
        {
            instance = new VFHtmlGraphTableViewerFactory();
            VFVersions.GetInstance().AddModuleVersion(instance);
            instance.OnCreate();
            // No path here returns false.
            return true;
        }
    }
}
