// Stands in for Prism's Microsoft.Practices.Prism.MefExtensions.Modularity.ModuleExportAttribute
// (not served): exports a module class to MEF under the IModule contract.
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
            if (moduleType == null) throw new ArgumentNullException("moduleType");
            ModuleName = moduleType.Name;
            ModuleType = moduleType;
        }

        public string ModuleName { get; private set; }

        public Type ModuleType { get; private set; }
    }
}
