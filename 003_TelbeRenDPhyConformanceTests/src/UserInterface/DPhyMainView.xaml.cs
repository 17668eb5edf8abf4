/*
 * A WPF control that lays out the D-PHY plug-in's docked panes and keeps them in step with its
 * view model. The host first calls ConfigureLayout to declare named tool and document panes, then
 * Compose to fill those panes with the imported views and keep the dock host. Every later lookup
 * uses the same name strings, so a name changed in one place must be changed in all. When
 * DataContext becomes a DPhyMainViewModel, SyncWithCurrentViewModel wires the child view models,
 * subscribes to the view model's events and registers the view with the remote station. Each event
 * handler first moves onto the UI thread through the Dispatcher, then opens, closes or recolours
 * panes, or loads the connection diagram.
 */
namespace TelbeRen.DPhyConformanceTests.UserInterface {
	using System;
	using System.Reflection;
	using System.Windows.Controls;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Threading;
	using Agilent.SeriesM80XX.Api.Presentation.Views;
	using Agilent.SeriesM80XX.Api.Presentation;
	using Agilent.SeriesM80XX.Api.Presentation.ViewModels;
	using System.ComponentModel.Composition;
	using System.IO;
	using TelbeRen.ConformanceTestsPlugInFramework.MainModel;
	using TelbeRen.ConformanceTestsPlugInFramework.UserInterface;
	using TelbeRen.ValiFrame.PlugInGraphTableViewer;
	using System.Windows.Documents;
	using System.Drawing.Imaging;
	using System.Windows.Media.Imaging;

	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Obfuscation(Feature = "renaming", Exclude = true)]
	[ViewExport(DPhyConformanceTestsConstants.MainViewName, ViewModelName = DPhyConformanceTestsConstants.MainViewModelName,
				IconResourceKey = DPhyConformanceTestsConstants.MainViewIconKey)]
	[ContextSensitiveHelp(DPhyConformanceTestsConstants.HelpMapFileName)]
	public partial class DPhyMainView : UserControl, IContainsDockingViews, IVFMainView {

		/// <summary>
		/// The view model whose events are currently subscribed, kept so the handlers can be
		/// detached when DataContext changes.
		/// </summary>
		private DPhyMainViewModel m_ViewModel;
		/// <summary>
		/// Set only in Compose; every pane lookup goes through it, so it is null until Compose has
		/// run.
		/// </summary>
		private IDockingViewsHost m_DockHost;
		private InitialDockingLayoutArgs m_DockingLayout;
		/// <summary>
		/// Unlike the other panes, the table views are created in the constructor rather than
		/// imported, and are placed into their panes in Compose.
		/// </summary>
		private PlugInTableView m_PrimaryResultsTableView;
		private PlugInTableView m_SecondaryResultsTableView;

		[Import]
		public IParametersView ParametersView { get; set; }

		[Import]
		public IPluginHistoryView HistoryView { get; set; }

		/// <summary>
		/// Lazy, so the view is built on first access to Value, which happens in Compose or
		/// SyncWithCurrentViewModel, whichever runs first.
		/// </summary>
		[Import]
		public Lazy<DPhyConfigureView> ConfigureView { get; set; }

		[Import]
		public Lazy<ConnectionDiagramView> ConnectionDiagramView { get; set; }

		[Import]
		public IChartPlotterView PrimaryChartPlotterView { get; set; }

		[Import]
		public IChartPlotterView SecondaryChartPlotterView { get; set; }

		public PlugInTableView PrimaryResultsTableView {
			get {
				return m_PrimaryResultsTableView;
			}
			set {
				m_PrimaryResultsTableView = value;
			}
		}

		public PlugInTableView SecondaryResultsTableView {
			get {
				return m_SecondaryResultsTableView;
			}
			set {
				m_SecondaryResultsTableView = value;
			}
		}


		[Import]
		public ILoggerView LoggerView { get; set; }

		/// <summary>
		/// View model wiring is not done here but each time the host assigns DataContext, through
		/// the handler subscribed below.
		/// </summary>
		public DPhyMainView () {
			InitializeComponent();
			m_PrimaryResultsTableView = new PlugInTableView();
			m_SecondaryResultsTableView = new PlugInTableView();

			this.DataContextChanged += View_DataContextChanged;
		}

		/// <summary>
		/// Gets the dispatcher.
		/// </summary>
		/// <returns>The dispatcher.</returns>
		public Dispatcher GetDispatcher () {
			return this.Dispatcher;
		}

		/// <summary>
		/// Declares the pane names that Compose and every handler look up later; panes not listed
		/// here cannot be found by those lookups.
		/// </summary>
		public void ConfigureLayout (InitialDockingLayoutArgs args) {
			if (args == null) {
				throw new ArgumentNullException("args");
			}

			args.AddInitialLeftToolViews("HistoryView");
			args.AddInitialRightToolViews("ParametersView");
			args.AddInitialBottomToolViews("LoggerView");
			args.AddInitialDocumentViews("Configure", "Diagram", "PrimaryChart", "PrimaryTableData", "SecondaryChart", "SecondaryTableData");
			args.IsBottomViewsDocked = true;

			m_DockingLayout = args;
		}

		public void Compose (IDockingViewsHost dock) {
			if (dock == null) {
				throw new ArgumentNullException("dock");
			}

			// If dock is not a UIElement, the cast gives null and no dock is shown, although the
			// panes are still filled.
			this.dockingViewsBorder.Child = dock as UIElement;

			IToolView toolView;
			// Each TryGet guard skips a pane the host did not create, so a missing name leaves
			// that view unplaced rather than throwing.
			if (dock.TryGetToolView("HistoryView", out toolView)) {
				toolView.Content = HistoryView;
				toolView.Title = "Measurement History";
			}

			if (dock.TryGetToolView("ParametersView", out toolView)) {
				toolView.Content = ParametersView;
				toolView.Title = "Parameters";
			}

			IDocumentView docView;
			if (dock.TryGetDocumentView("Configure", out docView)) {
				docView.Content = ConfigureView.Value;
				docView.Title = "Configuration";
			}

			if (dock.TryGetDocumentView("Diagram", out docView)) {
				docView.Content = ConnectionDiagramView.Value;
				docView.Title = "Connection Diagram";
			}

			if (dock.TryGetDocumentView("PrimaryTableData", out docView)) {
				docView.Content = PrimaryResultsTableView;
				docView.Title = "Results - Table";
			}

			if (dock.TryGetDocumentView("SecondaryTableData", out docView)) {
				docView.Content = SecondaryResultsTableView;
				docView.Title = "Results - Table";
			}

			if (dock.TryGetDocumentView("PrimaryChart", out docView)) {
				docView.Content = PrimaryChartPlotterView;
				docView.Title = "Results - Graph";
			}

			if (dock.TryGetDocumentView("SecondaryChart", out docView)) {
				docView.Content = SecondaryChartPlotterView;
				docView.Title = "Results - Graph";
			}

			IToolView toolView2;
			if (dock.TryGetToolView("LoggerView", out toolView2)) {
				toolView2.Content = LoggerView;
				toolView2.Title = "Logger";
			}

			// Stored last; handlers and the Show and Hide methods rely on it being set.
			this.m_DockHost = dock;
		}

		private void View_DataContextChanged (object sender, DependencyPropertyChangedEventArgs e) {
			SyncWithCurrentViewModel();
		}

		/// <summary>
		/// Detaching from the previous view model first stops it from calling into this view, and
		/// stops a reassigned view model from firing each handler twice.
		/// </summary>
		private void SyncWithCurrentViewModel () {
			if (m_ViewModel != null) {
				m_ViewModel.ViewModeChanged -= OnDisplayModeChanged;
				m_ViewModel.ConnDiagramChanged -= ChangeConnDiagram;
				m_ViewModel.TestStateChanged -= OnTestStateChanged;
				m_ViewModel.TestResultChanged -= OnTestResultChanged;
				m_ViewModel.SetVfRemoteView -= SetVfRemoteView;
			}

			// Any other DataContext gives null, which leaves the view with no subscriptions.
			this.m_ViewModel = this.DataContext as DPhyMainViewModel;


			if (m_ViewModel != null) {
				m_ViewModel.MainView = this;
				ParametersView.ViewModel = m_ViewModel.PropertyGridViewModel;
				HistoryView.ViewModel = m_ViewModel.PluginHistoryViewModel;
				PrimaryChartPlotterView.ViewModel = m_ViewModel.PrimaryChartPlotterViewModel;
				SecondaryChartPlotterView.ViewModel = m_ViewModel.SecondaryChartPlotterViewModel;
				this.LoggerView.ViewModel = m_ViewModel.LoggerViewModel;
				// Reading Value creates the configure view if needed; the model is cast with as,
				// so it is null for a plug-in model of another type.
				ConfigureView.Value.DataContext = new ConfigureViewModel(m_ViewModel) {
					Model = m_ViewModel.PluginModel as DPhyMainModel
				};
				ConnectionDiagramView.Value.DataContext = new ConnectionDiagramViewModel();

				// Applies the current mode before subscribing, so the panes match the view model
				// even if no change event follows; this needs m_DockHost from Compose.
				SyncCurrentViewMode(m_ViewModel.DisplayMode);
				m_ViewModel.ViewModeChanged += OnDisplayModeChanged;
				m_ViewModel.ConnDiagramChanged += ChangeConnDiagram;
				m_ViewModel.TestStateChanged += OnTestStateChanged;
				m_ViewModel.TestResultChanged += OnTestResultChanged;
				m_ViewModel.SetVfRemoteView += SetVfRemoteView;

				// A direct cast, so a plug-in model that is not a DPhyMainModel throws
				// InvalidCastException here.
				var vfRemote = ((DPhyMainModel)m_ViewModel.PluginModel).VFRemote;
				if (vfRemote.Station != null) {
					vfRemote.Station.SetPlugInView(this);// register PlugIn GUI 
				}

				// Replays the running state for a view attached mid-test, since state and result
				// events raised earlier were missed: history closes and tabs turn SteelBlue.
				if (m_ViewModel.IsTestRunning) {
					OnTestStateChanged(this, true);
					OnTestResultChanged(this, Colors.SteelBlue);
				}
			}
		}

		/// <summary>
		/// Registers this view with the remote station again each time the view model raises
		/// SetVfRemoteView.
		/// </summary>
		private void SetVfRemoteView (object sender, EventArgs args) {
			var vfRemote = ((DPhyMainModel)m_ViewModel.PluginModel).VFRemote;
			vfRemote.Station.SetPlugInView(this);// register PlugIn GUI 
		}

		/// <summary>
		/// Off the UI thread, BeginInvoke queues the same call without waiting; there CheckAccess
		/// succeeds and the else branch runs.
		/// </summary>
		private void OnDisplayModeChanged (object sender, ViewMode e) {
			if (!this.Dispatcher.CheckAccess()) {
				this.Dispatcher.BeginInvoke(
					(Action)(() => OnDisplayModeChanged(sender, e))
					);
			} else {
				SyncCurrentViewMode(e);
			}
		}

		/// <summary>
		/// True means a test is running: the history pane is closed for the run and reopened when
		/// state turns false.
		/// </summary>
		private void OnTestStateChanged (object sender, bool state) {
			if (!this.Dispatcher.CheckAccess()) {
				this.Dispatcher.BeginInvoke(
					(Action)(() => OnTestStateChanged(sender, state))
				);
			} else {
				if (state) {
					m_DockHost.GetToolView("HistoryView").Close();
				} else {
					m_DockHost.GetToolView("HistoryView").Open();
				}
			}
		}


		/// <summary>
		/// One brush built from the given colour is shared as the tab foreground of all four result
		/// panes.
		/// </summary>
		private void OnTestResultChanged (object sender, Color color) {
			if (!this.Dispatcher.CheckAccess()) {
				this.Dispatcher.BeginInvoke(
					(Action)(() => OnTestResultChanged(sender, color))
					);
			} else {
				SolidColorBrush tabHeaderBackground = new SolidColorBrush();
				tabHeaderBackground.Color = color;
				m_DockHost.GetDocumentView("PrimaryTableData").TabForeground = tabHeaderBackground;
				m_DockHost.GetDocumentView("PrimaryChart").TabForeground = tabHeaderBackground;
				m_DockHost.GetDocumentView("SecondaryTableData").TabForeground = tabHeaderBackground;
				m_DockHost.GetDocumentView("SecondaryChart").TabForeground = tabHeaderBackground;
			}
		}

		/// <summary>
		/// Brings the diagram forward, closes the result panes and clears their tables and charts,
		/// so no earlier results stay visible beside a new diagram.
		/// </summary>
		private void ChangeConnDiagram (object sender, ConnDiagramArgs connDiagramArgs) {
			if (!GetDispatcher().CheckAccess()) {
				GetDispatcher().BeginInvoke(
					(Action)(() => ChangeConnDiagram(sender, connDiagramArgs))
				);
			} else {
				var diagramview = m_DockHost.GetDocumentView("Diagram");
				diagramview.Activate();
				m_DockHost.GetDocumentView("PrimaryTableData").Close();
				m_DockHost.GetDockingView("SecondaryTableData").Close();
				m_DockHost.GetDocumentView("PrimaryChart").Close();
				m_DockHost.GetDockingView("SecondaryChart").Close();

				//clear extra views
				this.PrimaryResultsTableView.ClearContent();
				this.PrimaryChartPlotterView.ViewModel.ClearGraphics();
				this.SecondaryResultsTableView.ClearContent();
				this.SecondaryChartPlotterView.ViewModel.ClearGraphics();
				if (connDiagramArgs.ConnDiagram != null) {
					// The image is saved as PNG into memory and read back as a WPF BitmapImage;
					// Position is reset because Save leaves the stream at its end.
					using (var pngStream = new MemoryStream()) {
						connDiagramArgs.ConnDiagram.Save(pngStream, ImageFormat.Png);
						pngStream.Position = 0;
						var src = new BitmapImage();
						src.BeginInit();
						src.StreamSource = pngStream;
						// OnLoad makes EndInit read the whole stream at once, so the image
						// survives the stream being disposed by the using block.
						src.CacheOption = BitmapCacheOption.OnLoad;
						src.EndInit();
						this.ConnectionDiagramView.Value.ConnDiagram.Source = src;
					}
				}

				// Null text leaves the current text as it is; an empty string only clears it; any
				// other text is loaded as RTF at font size 13.
				if (connDiagramArgs.ConnDiagramText != null) {
					this.ConnectionDiagramView.Value.ConnDiagramText.Document.Blocks.Clear();
					if (connDiagramArgs.ConnDiagramText != string.Empty) {
						var connDiagramText = this.ConnectionDiagramView.Value.ConnDiagramText;
						var tr = new TextRange(connDiagramText.Document.ContentStart, connDiagramText.Document.ContentEnd);
						using (var ms = new MemoryStream()) {
							// Flush moves the written text into the memory stream before it is
							// rewound and parsed; without it the range could load nothing.
							using (var sw = new StreamWriter(ms)) {
								sw.Write(connDiagramArgs.ConnDiagramText);
								sw.Flush();
								ms.Seek(0, SeekOrigin.Begin);
								tr.Load(ms, DataFormats.Rtf);
								tr.ApplyPropertyValue(TextBlock.FontSizeProperty, 13.0);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Show and Hide methods for each result pane by name; each needs Compose to have set
		/// m_DockHost.
		/// </summary>
		public void ShowPrimaryTableData () {
			var troughputTable = m_DockHost.GetDocumentView("PrimaryTableData");
			troughputTable.Open();
		}

		public void HidePrimaryTableData () {
			var troughputTable = m_DockHost.GetDocumentView("PrimaryTableData");
			troughputTable.Close();
		}

		public void ShowSecondaryTableData () {
			var troughputTable = m_DockHost.GetDocumentView("SecondaryTableData");
			troughputTable.Open();
		}

		public void HideSecondaryTableData () {
			var troughputTable = m_DockHost.GetDocumentView("SecondaryTableData");
			troughputTable.Close();
		}

		/// <summary>
		/// Besides closing the chart, focus moves to the primary table pane.
		/// </summary>
		public void HidePrimaryChartPlotter () {
			var troughputTable = m_DockHost.GetDocumentView("PrimaryChart");
			troughputTable.Close();
			m_DockHost.GetDocumentView("PrimaryTableData").Activate();
		}

		public void HideSecondaryChartPlotter () {
			var troughputTable = m_DockHost.GetDockingView("SecondaryChart");
			troughputTable.Close();
		}

		/// <summary>
		/// Only the primary chart is also activated on opening; the secondary chart is just opened.
		/// </summary>
		public void ShowPrimaryChartPlotter () {
			var troughputTable = m_DockHost.GetDocumentView("PrimaryChart");
			troughputTable.Open();
			troughputTable.Activate();
		}

		public void ShowSecondaryChartPlotter () {
			var troughputTable = m_DockHost.GetDocumentView("SecondaryChart");
			troughputTable.Open();
		}

		/// <summary>
		/// Configuration shows only the Configure document. Any other mode shows the diagram,
		/// history and logger panels and hides Configure.
		/// </summary>
		private void SyncCurrentViewMode (ViewMode mode) {
			// The logger pane is left as it was here, and is opened in every other mode.
			if (mode == ViewMode.Configuration) {
				m_DockHost.GetToolView("HistoryView").Close();
				m_DockHost.GetDocumentView("Diagram").Close();
				m_DockHost.GetDocumentView("PrimaryTableData").Close();
				m_DockHost.GetDocumentView("SecondaryTableData").Close();
				m_DockHost.GetDocumentView("PrimaryChart").Close();
				m_DockHost.GetDocumentView("SecondaryChart").Close();
				m_DockHost.GetDocumentView("Configure").Open();
			} else {
				m_DockHost.GetDocumentView("Diagram").Open();
				m_DockHost.GetDocumentView("Configure").Close();
				m_DockHost.GetDocumentView("Diagram").Activate();
				m_DockHost.GetToolView("HistoryView").Open();
				m_DockHost.GetToolView("LoggerView").Open();
			}
		}
	}
}
