// Stands in for the host API's
// Agilent.SeriesM80XX.Api.Presentation.ViewModels.IChildModelSelectionViewModel (not served): the
// host's selector of a model's child models.
using System;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public interface IChildModelSelectionViewModel : IDisposable
    {
        void Attach(IPluginModelWithChildModels model);
    }
}
