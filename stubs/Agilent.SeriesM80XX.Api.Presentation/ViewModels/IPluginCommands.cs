// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.IPluginCommands (not
// served): the host's command bar of a plug-in view.
using System;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public interface IPluginCommands : IDisposable
    {
        void Initialize(IPluginViewModel pluginViewModel);

        void InsertCommandAfter(string existingCommandName, CommonCommandViewModel command);
    }
}
