// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.IPluginHistoryViewModel
// (not served): the host's list of a model's finished runs.
using System;
using System.ComponentModel;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public interface IPluginHistoryViewModel : INotifyPropertyChanged, IDisposable
    {
        IPluginModel ActiveModel { get; set; }

        IPluginModel SelectedPluginModel { get; set; }

        void RefreshPluginModelList();
    }
}
