/*
 * Creates the plug-in's entry instance: CreateInstance builds a PlugInGraphTableViewerFactory,
 * adds it to the VFVersions singleton's module versions, calls its OnCreate and then returns true.
 */
using TelbeRen.ValiFrame.Base;

using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using Agilent.SeriesM80XX.Api;

namespace TelbeRen.ValiFrame.PlugInGraphTableViewer
{
    public class VFInstanceCreator : VFComponent
    {
        public VFInstanceCreator()
            : base()
        {
        }

        public override bool CreateInstance(out IVFComponentClass instance)
        {
            instance = new PlugInGraphTableViewerFactory();

            VFVersions.GetInstance().AddModuleVersion(instance);

            instance.OnCreate();
            return (true);
        }
    }
}
