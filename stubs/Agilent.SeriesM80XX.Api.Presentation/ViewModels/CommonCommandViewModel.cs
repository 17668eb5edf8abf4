// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.CommonCommandViewModel
// (not served): a command of a plug-in's command bar.
using System.Windows.Input;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public class CommonCommandViewModel
    {
        public CommonCommandViewModel(string name, string toolTip, ICommand command, string iconKey)
        {
            Name = name;
            ToolTip = toolTip;
            Command = command;
            IconKey = iconKey;
        }

        public string Name { get; private set; }

        public string ToolTip { get; private set; }

        public ICommand Command { get; private set; }

        public string IconKey { get; private set; }
    }
}
