/*
 * Declares what a main view must provide: two chart plotter views and two result table views, each
 * with its own show and hide method, and the dispatcher of the view's UI thread.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using Agilent.SeriesM80XX.Api.Presentation;
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;
using Agilent.SeriesM80XX.Api.Presentation.Views;
using System.Windows.Threading;

using System.Windows;

namespace TelbeRen.ValiFrame.PlugInGraphTableViewer
{
    public interface IVFMainView
    {
        IChartPlotterView PrimaryChartPlotterView { get; set; }
        IChartPlotterView SecondaryChartPlotterView { get; set; }

        PlugInTableView PrimaryResultsTableView { get; set; }
        PlugInTableView SecondaryResultsTableView { get; set; }

        void HidePrimaryChartPlotter();
        void HideSecondaryChartPlotter();

        void HidePrimaryTableData();
        void HideSecondaryTableData();

        void ShowPrimaryChartPlotter();
        void ShowSecondaryChartPlotter();

        void ShowPrimaryTableData();
        void ShowSecondaryTableData();

        /// <summary>
        /// Gives callers the dispatcher so that work started on another thread can be run on the
        /// thread that owns the view.
        /// </summary>
        System.Windows.Threading.Dispatcher GetDispatcher();
    }
}
