// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewExportAttribute (not served):
// exports a view to MEF under its name.
using System;
using System.ComponentModel.Composition;

namespace Agilent.SeriesM80XX.Api.Presentation
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ViewExportAttribute : ExportAttribute
    {
        public ViewExportAttribute(string viewName)
            : base(viewName, typeof(object))
        {
            ViewName = viewName;
        }

        public string ViewName { get; private set; }

        public ViewLocation Location { get; set; }

        public string ViewModelName { get; set; }

        public string IconResourceKey { get; set; }
    }
}
