/*
 * Declares the main view model that the framework pairs with DPhyMainView, since its export name
 * is the ViewModelName that the view's ViewExport gives, and whose plug-in model is resolved by
 * the PluginKind constant. It adds no behaviour of its own: the constructor passes every imported
 * service to the MainViewModel base.
 */
namespace TelbeRen.DPhyConformanceTests.UserInterface {
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Composition;
	using System.Windows.Controls;
	using Agilent.SeriesM80XX.Api;
	using Agilent.SeriesM80XX.Api.ApplicationPlugins;
	using Agilent.SeriesM80XX.Api.Presentation;
	using Agilent.SeriesM80XX.Api.Presentation.ViewModels;
	using Agilent.SeriesM80XX.Api.Presentation.ViewModels.ToolBar;
	using TelbeRen.ConformanceTestsPlugInFramework.MainModel;
	using TelbeRen.ConformanceTestsPlugInFramework.UserInterface;
	using TelbeRen.ValiFrame.PlugInGraphTableViewer;

	/// <summary>
	/// NonShared makes the container build a new instance for each import rather than reuse one.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ViewModelExport(DPhyConformanceTestsConstants.MainViewModelName, DisplayName = DPhyConformanceTestsConstants.MainViewDisplayName, ResolvePluginModelKind = DPhyConformanceTestsConstants.PluginKind, AddDeveloperViewMenu = true,
				 Category = "Measurements", Location = ViewLocation.Design,
				 IconResourceKey = DPhyConformanceTestsConstants.MainViewIconKey)]
	public class DPhyMainViewModel : MainViewModel {

		/// <summary>
		/// Initializes a new instance of the <see cref="DPhyMainViewModel"/> class.
		/// </summary>
		/// <param name="pluginEnvironment">The Plug-In Environment.</param>
		/// <param name="propertyGridViewModel">Initialization of the propertyGridViewModel.</param>
		/// <param name="toolBarViewModel">Initialization of the toolBarViewModel.</param>
		/// <param name="childSelectionViewModel">Initialization of the childSelectionViewModel.</param>
		/// <param name="primaryChartPlotterViewModel"/> 
		/// <param name="secondaryChartPlotterViewModel"/> 
		/// <param name="pluginHistoryViewModel">Initialization of the pluginHistoryViewModel.</param>
		/// <param name="loggerViewModel">Initialization of the CLogger.</param>
		[ImportingConstructor]
		public DPhyMainViewModel (
			IPluginEnvironment pluginEnvironment,
			IPropertyGridViewModel propertyGridViewModel,
			IPluginHierarchicalModelToolBar toolBarViewModel,
			IChildModelSelectionViewModel childSelectionViewModel,
			IChartPlotterViewModel primaryChartPlotterViewModel,
			IChartPlotterViewModel secondaryChartPlotterViewModel,
			IPluginHistoryViewModel pluginHistoryViewModel,
			ILoggerViewModel loggerViewModel)
			: base(pluginEnvironment, propertyGridViewModel, toolBarViewModel,
				childSelectionViewModel, primaryChartPlotterViewModel,
				secondaryChartPlotterViewModel, pluginHistoryViewModel,
				loggerViewModel) {
		}
	}
}
