// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ContextSensitiveHelpAttribute (not
// served): names the help map of a view.
using System;

namespace Agilent.SeriesM80XX.Api.Presentation
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ContextSensitiveHelpAttribute : Attribute
    {
        public ContextSensitiveHelpAttribute(string helpMapName)
        {
            HelpMapName = helpMapName;
        }

        public string HelpMapName { get; private set; }
    }
}
