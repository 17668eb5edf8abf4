// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModelExportAttribute (not
// served): exports a view model to MEF under its name.
using System;
using System.ComponentModel.Composition;

namespace Agilent.SeriesM80XX.Api.Presentation
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ViewModelExportAttribute : ExportAttribute
    {
        public ViewModelExportAttribute(string viewModelName)
            : base(viewModelName, typeof(object))
        {
            ViewModelName = viewModelName;
        }

        public string ViewModelName { get; private set; }

        public string DisplayName { get; set; }

        public string ResolvePluginModelKind { get; set; }

        public bool AddDeveloperViewMenu { get; set; }

        public string Category { get; set; }

        public ViewLocation Location { get; set; }

        public string IconResourceKey { get; set; }
    }
}
