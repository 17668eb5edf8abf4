// Stands in for the host API's
// Agilent.SeriesM80XX.Api.Presentation.ViewModels.ToolBar.IPluginHierarchicalModelToolBar (not
// served): the host's tool bar of a model with child models.
using System;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;

namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels.ToolBar
{
    public interface IPluginHierarchicalModelToolBar : IDisposable
    {
        bool IsVisible { get; set; }

        IPluginChildModel SelectedHistoryModel { get; set; }

        void Attach(IPluginModelWithChildModels model);
    }
}
