using System;
// TelbeRen.ValiFrame.Sequence declares an Action of its own; this file means System's.
using Action = System.Action;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Practices.Prism.Commands;

using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Presentation;
using Agilent.SeriesM80XX.Api.Presentation.Service;
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;
using Agilent.SeriesM80XX.Api.Presentation.ViewModels.ToolBar;

using TelbeRen.ValiFrame.Sequence;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ConformanceTestsPlugInFramework.MainModel;
using TelbeRen.ConformanceTestsPlugInFramework.TestModel;
using TelbeRen.ConformanceTestsPlugInFramework.Utilities;

using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace TelbeRen.ConformanceTestsPlugInFramework.UserInterface
{
	/// <summary>
	/// The base class for <see cref="IPluginViewModel"/> that have a common UI strucure based on the plugin configuration.
	/// </summary>
	public abstract class MainViewModel : ViewModel, IPluginViewModel, IUserInteractionAware, IDisposable
	{
		#region constructors

		/// <summary>
		/// Constructor of the class
		/// </summary>
		/// <param name="pluginEnvironment"> the plugin environment </param>
		/// <param name="propertyGridViewModel"> property grid </param>
		/// <param name="toolBarViewModel"> tool bar </param>
		/// <param name="childSelectionViewModel"> configuration tree </param>
		/// <param name="primaryChartPlotterViewModel"> first part of the main output view </param>
		/// <param name="secondaryChartPlotterViewModel"> second part of the main output view </param>
		/// <param name="pluginHistoryViewModel"> view of the history tree </param>
		/// <param name="loggerViewModel"> Logger view</param>
		public MainViewModel([JetBrains.Annotations.NotNull] IPluginEnvironment pluginEnvironment, [JetBrains.Annotations.NotNull] IPropertyGridViewModel propertyGridViewModel, [JetBrains.Annotations.NotNull] IPluginHierarchicalModelToolBar toolBarViewModel, [JetBrains.Annotations.NotNull] IChildModelSelectionViewModel childSelectionViewModel, [JetBrains.Annotations.NotNull] IChartPlotterViewModel primaryChartPlotterViewModel, [JetBrains.Annotations.NotNull] IChartPlotterViewModel secondaryChartPlotterViewModel, [JetBrains.Annotations.NotNull] IPluginHistoryViewModel pluginHistoryViewModel, [JetBrains.Annotations.NotNull] ILoggerViewModel loggerViewModel)
		{
			if (pluginEnvironment == null)
			{
				throw new ArgumentNullException("pluginEnvironment");
			}

			if (propertyGridViewModel == null)
			{
				throw new ArgumentNullException("propertyGridViewModel");
			}

			if (pluginHistoryViewModel == null)
			{
				throw new ArgumentNullException("pluginHistoryViewModel");
			}

			if (toolBarViewModel == null)
			{
				throw new ArgumentNullException("toolBarViewModel");
			}
			
			if (loggerViewModel == null)
			{
				throw new ArgumentNullException("loggerViewModel");
			}

			// ShowContentForViewMode uses ToolBarViewModel, so it must come after that assignment.
			lock (m_LockObject)
			{
				PluginEnvironment = pluginEnvironment;
				PropertyGridViewModel = propertyGridViewModel;
				PrimaryChartPlotterViewModel = primaryChartPlotterViewModel;
				SecondaryChartPlotterViewModel = secondaryChartPlotterViewModel;
				PluginHistoryViewModel = pluginHistoryViewModel;
				LoggerViewModel = loggerViewModel;
				ToolBarViewModel = toolBarViewModel;
				ChildSelectionViewModel = childSelectionViewModel;
				ShowContentForViewMode(m_DisplayMode);
			}
			TestModuleAbstractionLayer.DialogHost = new WpfDialogHost();
		}

		~MainViewModel()
		{
			// Finalizer calls Dispose(false).
			Dispose(false);
		}
		#endregion

		/// <summary>
		/// The environment of the ValiFrame components.
		/// </summary>
        public IPluginEnvironment PluginEnvironment { get; private set; }

		/// <summary>
		/// The <see cref="Model"/> containing the state and (application) logic of this ViewModel.
		/// </summary>
		/// <value> The instance providing the state and (application) logic. </value>
		public IPluginModel PluginModel
		{
			// Order matters. Handlers come off the previous model before the field is replaced, so
			// its events stop reaching this view model. They are added again only after the grid,
			// logger, toolbar, tree and history are attached. SyncWithModelConfiguration runs last
			// because it picks the selected child and the view mode from the new model. The value
			// must be a non-null MainModel.MainModel: the cast throws otherwise, and
			// InitializeParametersGrid reads its SelectedChildModel.
			set
			{
				lock (m_LockObject)
				{
					UnregisterEvents();
					m_PluginModel = (MainModel.MainModel) value;
                    PluginEnvironment.PluginAdministration.Register(m_PluginModel, this);
					InitializeParametersGrid();
					InitializeLoggerView();
					ToolBarViewModel.Attach(m_PluginModel);
					ChildSelectionViewModel.Attach(m_PluginModel);
					PluginHistoryViewModel.ActiveModel = m_PluginModel;
					PluginHistoryViewModel.RefreshPluginModelList();
					RegisterEvents();
					SyncWithModelConfiguration();
				}
			}
			get
			{
				lock (m_LockObject)
				{
					return m_PluginModel;
				}
			}
		}

		/// <summary>
		/// The plug-in <see cref="IPluginViewModel"/>'s interaction context
		/// </summary>
		private IUserInteractionContext InteractionContext { get; set; }

		/// <summary>
		/// This view model could require an <see cref="IPropertyGridViewModel"/> instance to show the selected child model parameters.
		/// This property provides this mechanism, but clients should choose whether to implement it or not.
		/// </summary>
		public IPropertyGridViewModel PropertyGridViewModel { get; private set; }

		/// <summary>
		/// The client should include and import an <see cref="IRunnableProgressBar"/> instance to show the overall progress of the <see cref="RunnableTask"/> execution. 
		/// This could be a progress bar or, in general, any other <see cref="System.Windows.Controls.Control"/>. 
		/// </summary>
		[Import]
		public IRunnableProgressBar ProgressBarViewModel { get; set; }

		/// <summary>
		/// The client may include and import an <see cref="IPluginHistoryViewModel"/> instance to show the <see cref="IPluginModelWithChildModels"/> execution history. 
		/// This view model could be a log or, in general, any output <see cref="System.Windows.Controls.Control"/>.
		/// </summary>
		public IPluginHistoryViewModel PluginHistoryViewModel { get; private set; }

		/// <summary>
		/// View model of a toolbar to provide the users with a set of shortcut commands relevant to the <see cref="IPluginModel"/>.
		/// </summary>
		public IPluginHierarchicalModelToolBar ToolBarViewModel { get; private set; }

		/// <summary>
		/// This view model could require an <see cref="IChildModelSelectionViewModel"/> instance to create and select  <see cref="IPluginChildModel">children model instances</see>.
		/// This property provides this mechanism, but clients should choose whether to implement it or not.
		/// </summary>
		public IChildModelSelectionViewModel ChildSelectionViewModel { get; private set; }

		private ViewMode m_DisplayMode;
		/// <summary>
		///   <see cref="ViewMode"/> provides with a straightness way to show different UI when a <see cref="MainViewModel"/> is in configuration or in test selection mode.
		/// </summary>
		public ViewMode DisplayMode
		{
			get { return m_DisplayMode; }
			private set
			{
				// The setter acts only on a real change, so assigning the current mode raises
				// nothing and does not rebind the grid. IsConfigurationMode is derived from the
				// same field and is notified with it. Entering Configuration points the grid back
				// at the main model's parameters.
				if (m_DisplayMode != value)
				{
					m_DisplayMode = value;
					RaisePropertyChanged(() => DisplayMode);
					RaisePropertyChanged(() => IsConfigurationMode);
					if (m_DisplayMode == ViewMode.Configuration)
					{
						ConnectParametersToMainModel();
					}					
					OnViewModeChanged();
				}
			}
		}

		private ICommand m_ShowConfigureCommand;
		/// <summary>
		/// A command to change the <see cref="DisplayMode"/> view mode to Configuration.
		/// </summary>
		public ICommand ShowConfigureCommand
		{
			get
			{
				if (m_ShowConfigureCommand == null)
				{
					m_ShowConfigureCommand = new DelegateCommand(ExecuteShowConfigure);
				}
				return m_ShowConfigureCommand;
			}
		}

		/// <summary>
		/// Provides whether the <see cref="DisplayMode"/> is <see cref="ViewMode.Configuration">Configuration</see> mode or not. 
		/// </summary>
		public bool IsConfigurationMode
		{
			get { return m_DisplayMode == ViewMode.Configuration; }
		}
		private bool m_IsTestRunning;
		/// <summary>
		/// Provides whether a <see cref="RunnableTask"/> instance is running or not. 
		/// </summary>
		public bool IsTestRunning
		{
			get { return  m_IsTestRunning; }
		}


		/// <summary>
		/// Sets the detail status message of the progress bar.
		/// </summary>
		public string StepMessage 
        {
            set
            {
                // ProgressBarViewModel is set by MEF import, not by the constructor, so the import
                // must be satisfied before a step message arrives or a child is selected.
                ProgressBarViewModel.DetailStatusMessage = value;
            }
        }

		/// <summary>
		/// Whether the model is configured or not. It implies that there is at least one child  <see cref="IPluginChildModel">model</see>.
		/// </summary>
		public bool IsConfigured
		{
			get { return m_IsConfigured; }
			set
			{
				m_IsConfigured = value;
				RaisePropertyChanged(() => IsConfigured);
			}
		}
		private bool m_IsConfigured;

		/// <summary>
		/// The model currently selected <see cref="IPluginChildModel"/>
		/// </summary>
		public IPluginChildModel SelectedModel
		{
			get { return m_SelectedModel; }
			set
			{
				// m_SelectedModel is stored before SelectChildModel is called, so if the model
				// answers with SelectedChildModelChanged and OnSelectedChildModelChanged sets the
				// same child back, this inequality check ends the re-entry. A failed selection
				// only shows a message; the new value stays selected here.
				if (m_SelectedModel != value)
				{
					m_SelectedModel = value;

					if (m_SelectedModel != null && m_PluginModel.SelectedChildModel != m_SelectedModel)
					{
						IExecutionState executionState = m_PluginModel.SelectChildModel(m_SelectedModel.IdName);
						if (!executionState.IsOk)
						{
							UserMessage.Show("Error", "Error occured while selecting child model", UserMessageIcon.Error);
						}
					}
					InitializeParametersGrid();
					
					PluginHistoryViewModel.ActiveModel = m_SelectedModel;
					PluginHistoryViewModel.RefreshPluginModelList();

					ProgressBarViewModel.Runnable = m_SelectedModel as IRunnable;

					// This must follow RefreshPluginModelList, because the toolbar takes the
					// history view's selection as it stands after the refresh.
					ToolBarViewModel.SelectedHistoryModel = PluginHistoryViewModel.SelectedPluginModel as IPluginChildModel;
					RaisePropertyChanged(() => SelectedModel);
				}
			}
		}

		private IPluginChildModel m_SelectedModel;

		/// <summary>
		/// Allows this view model to set the window title.
		/// </summary>
		public string ViewModelTitle
		{
			get { return Title; }
			set { Title = value; }
		}
		
		/// <summary>
		/// The primary viewer.
		/// </summary>
		public IChartPlotterViewModel PrimaryChartPlotterViewModel { get; private set; }

		/// <summary>
		/// The secondary viewer.
		/// </summary>
		public IChartPlotterViewModel SecondaryChartPlotterViewModel { get; private set; }

		/// <summary>
		/// The client should include an <see cref="ILoggerViewModel"/> instance to show the envinment log messages. 
		/// This could be a log or, in general, any output <see cref="Control"/>. 
		/// </summary>
		public ILoggerViewModel LoggerViewModel { get; private set; }

		private void InitializeLoggerView()
		{
			LoggerViewModel.Attach(m_PluginModel.Logger, m_PluginModel.MessageLog);
		}

		private void ExecuteShowConfigure()
		{
			// UserResponse.One is the first button, "Continue". History is closed and the children
			// disposed before the mode changes, so the switch to Configuration binds the grid to
			// the main model and not to a disposed child.
			UserResponse response = UserMessage.GetResponse("Confirm Configuration Change", "All previous tests results will be deleted. Do you want to continue changing the configuration?", "Continue", "Cancel", UserMessageIcon.Question);
			if (response == UserResponse.One)
			{
				PluginEnvironment.PluginAdministration.CloseAllHistory(m_PluginModel);
				DisposeChildModels();
				DisplayMode = ViewMode.Configuration;
			}
		}

		/// <summary>
		/// Dispose all the <see cref="PluginModel"/> child models.
		/// </summary>
		protected void DisposeChildModels()
		{
			// Iterate the dictionary in a foreach as it seem to be the common recommendation.
			foreach (KeyValuePair<string, IPluginChildModel> child in m_PluginModel.ChildModels)
			{
				var disposableChild = child.Value as IDisposable;
				if (disposableChild != null)
				{
					disposableChild.Dispose();
				}
			}
			// The dictionary is cleared after the loop, because changing it inside the foreach
			// would throw. The field is cleared rather than the property, so no SelectChildModel
			// call and no property change happen here.
			m_PluginModel.ChildModels.Clear();
			m_SelectedModel = null;
		}


		private void OnConfigurationChanged(object sender, EventArgs e)
		{
			SyncWithModelConfiguration();
		}

		private void OnSelectedChildModelChanged(object sender, EventArgs e)
		{
			SelectedModel = m_PluginModel.SelectedChildModel;
		}

		private void ConnDiagramChangedRequest(object sender, EventArgs e)
		{
			var args = new ConnDiagramArgs();
			{
				args.ConnDiagram = m_PluginModel.ConnDiagram;
				args.ConnDiagramText = m_PluginModel.ConnDiagramDescription;
			}
			if (ConnDiagramChanged != null)
			{
				ConnDiagramChanged(this, args);
			}
		}

		private void SelectedPluginModelChangedRequest(object sender, EventArgs args)
		{
			ConnDiagramArgs connInfo = new ConnDiagramArgs();
			if (m_PluginModel.VFRemote != null)
			{
				m_PluginModel.VFRemote.GetConnectionInfo((PluginHistoryViewModel.SelectedPluginModel as TestModel.TestModel).ProcedureID, out connInfo.ConnDiagramText, out connInfo.ConnDiagram);
				if (ConnDiagramChanged != null)
				{
					ConnDiagramChanged(this, connInfo);
				}
			}
		}

		private void SetVfRemoteViewRequest(object sender, EventArgs args)
		{
			if (SetVfRemoteView != null)
			{
				SetVfRemoteView(this, args);
			}
		}

		private void TestStateChangedRequest(object sender, EventArgs args)
		{
			// args must be a CustomPropertyChangedEventArgs, or the cast throws. SteelBlue is sent
			// only when a run starts; the final colour arrives through TestFinalStatusChanged and
			// OnTestResultChanged.
			m_IsTestRunning = ((CustomPropertyChangedEventArgs)args).Value;
			RaisePropertyChanged(((CustomPropertyChangedEventArgs)args).PropertyName);

			if (TestStateChanged != null)
			{
				TestStateChanged(this, m_IsTestRunning);
			}
			if (TestResultChanged != null && m_IsTestRunning)
			{
				TestResultChanged(this, Colors.SteelBlue);
			}
		}

		private void StepMessageChangedRequest(object sender, EventArgs args)
		{
			// args must be a CustomPropertyChangedEventStringArgs, or the cast throws.
			StepMessage = ((CustomPropertyChangedEventStringArgs)args).Value;
		}

		void PluginHistoryViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "SelectedPluginModel":
					OnHistorySelectedModelChanged();
					break;
				default:
					break;
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="TBC")]
		private void OnHistorySelectedModelChanged()
		{
			// This method updates a view through the modification the underlying view model. It should be on the UI thread!!!
			if (!Application.Current.Dispatcher.CheckAccess())
			{
				Application.Current.Dispatcher.BeginInvoke(new Action(() => OnHistorySelectedModelChanged()));
			}
			else
			{
				// Removing and then re-adding leaves each handler subscribed exactly once,
				// whatever the earlier state was, because removing an absent handler does nothing
				// while adding twice would double every event.
				UnregisterEvents();
				RegisterEvents();
				ToolBarViewModel.SelectedHistoryModel = PluginHistoryViewModel.SelectedPluginModel as IPluginChildModel;
                if (ToolBarViewModel.SelectedHistoryModel is TestModel.TestModel && (ToolBarViewModel.SelectedHistoryModel as TestModel.TestModel).XmlResults != null)
				{
					// The stored XmlResults are prefixed with this declaration before conversion.
					// Only the first converted result is shown, and its TableDataList is taken
					// from the history model.
					string xml = "<?xml version=\"1.0\" encoding=\"utf-16\"?>";
					VFProcedureResultXmlConverter converter = new VFProcedureResultXmlConverter();
					VFProcedureResult[] resultSelect = converter.ConvertXmlToProcedureResult(xml + (ToolBarViewModel.SelectedHistoryModel as TestModel.TestModel).XmlResults);
					if (resultSelect != null && resultSelect.Length > 0)
					{
						resultSelect[0].TableDataList = (ToolBarViewModel.SelectedHistoryModel as TestModel.TestModel).TableList;
						IVFPlugInGraphViewer plugInViewer = m_PluginModel.VFRemote.GetProcedure((ToolBarViewModel.SelectedHistoryModel as TestModel.TestModel).ProcedureID).ViewerFactory as IVFPlugInGraphViewer;
						// If the procedure's viewer factory is not an IVFPlugInGraphViewer, the
						// stored result is not pushed to the viewer. The result colour and the
						// parameter grid are still updated.
						if (plugInViewer != null)
						{
							plugInViewer.SetMainView(m_MainView);
							m_PluginModel.VFRemote.SetResult(resultSelect[0]);
						}
					}

					ProcedureResultE resultState = (ToolBarViewModel.SelectedHistoryModel as TestModel.TestModel).ResultState;
					OnTestResultChanged(this, resultState);

					ConnectParametersToHistoryModel();
				}
				else
				{
					// A history entry without stored results only refreshes the connection
					// diagram, and only while at least one child model exists.
					if (m_PluginModel.ChildModels.Count > 0)
					{
						m_PluginModel.RaiseConnDiagramChanged("Connection Diagram");
					}
				}
			}
		}

		private void OnTestResultChanged(object sender, ProcedureResultE result)
		{
			if (TestResultChanged != null)
			{
				// A default Color has all channels at zero. Any result not listed below, for
				// example one not yet decided, is sent in that colour.
				Color color = new Color();
				switch (result)
				{
					case ProcedureResultE.FailOnline:
						color = Colors.Red;
						break;
					case ProcedureResultE.FailOffline:
						color = Colors.DarkRed;
						break;
					case ProcedureResultE.PassedOnline:
						color = Colors.Green;
						break;
					case ProcedureResultE.PassedOffline:
						color = Colors.DarkGreen;
						break;
					case ProcedureResultE.Incomplete:
						color = Colors.OrangeRed;
						break;
				}
				TestResultChanged(this, color);
			}
		}

		/// <summary>
		/// Called when a <see cref="IPluginModel"/> instance has been deleted, after it has been unregistered throughout the ValiFrame environment.
		/// </summary>
		public void PluginModelDeleted()
		{
			// InteractionContext is set only in Initiated, so Initiated must have been called
			// first.
			InteractionContext.Close();
		}

		private void OnViewModeChanged()
		{
			ShowContentForViewMode(m_DisplayMode);
			PublishViewModeChanged();
		}

		private void SyncWithModelConfiguration()
		{
			// A child is selected only when ChildModels is non-empty. The model's own selection is
			// kept if it has one, otherwise the first child is used.
			IsConfigured = m_PluginModel != null && m_PluginModel.ChildModels.Count > 0;
			if (IsConfigured)
			{
				if (m_PluginModel.SelectedChildModel == null)
				{
					SelectedModel = m_PluginModel.Children.First();
				}
				else
				{
					SelectedModel = m_PluginModel.SelectedChildModel;
				}
				DisplayMode = ViewMode.SelectedTest;
			}
			else
			{
				SelectedModel = null;
				DisplayMode = ViewMode.Configuration;
			}

			// When a model that is already running is attached, the running state is replayed so
			// that IsTestRunning, TestStateChanged and the running colour match it.
			if (m_PluginModel != null && m_PluginModel.SelectedChildModel is TestModel.TestModel && (m_PluginModel.SelectedChildModel as TestModel.TestModel).RunStatus == RunStatus.Running)
			{
				TestStateChangedRequest(this,new CustomPropertyChangedEventArgs("IsTestRunning", true));
			}
		}

		private void ConnectParametersToMainModel()
		{
			IHasPublicStateCore hasPublicParamsCore = m_PluginModel;
			SetParametersProvider(hasPublicParamsCore);
		}

		private void ConnectParametersToHistoryModel()
		{
			IHasPublicStateCore hasPublicParamsCore = PluginHistoryViewModel.SelectedPluginModel as IHasPublicStateCore;
			SetParametersProvider(hasPublicParamsCore);
		}

		private void PublishViewModeChanged()
		{
			if (ViewModeChanged != null)
			{
				ViewModeChanged(this, m_DisplayMode);
			}
		}

		/// <summary>
		/// The functionality that must take place when this ViewModel gets a <see cref="IUserInteractionContext"/>.
		/// </summary>
		/// <param name="context">The context <see cref="IUserInteractionContext"/></param>
		/// <param name="parameter">Is this context associated with a business object in a particular state?, e.g. domain object IdName, etc.</param>
		public void Initiated(IUserInteractionContext context, object parameter)
		{
			InteractionContext = context;
		}

		private void RegisterEvents()
		{
			PluginHistoryViewModel.PropertyChanged += PluginHistoryViewModel_PropertyChanged;
			if (m_PluginModel != null)
			{
				m_PluginModel.ConfigurationChanged += OnConfigurationChanged;
				m_PluginModel.SelectedChildModelChanged += OnSelectedChildModelChanged;
				m_PluginModel.ConnDiagramChanged += ConnDiagramChangedRequest;
				m_PluginModel.TestStateChanged += TestStateChangedRequest;
				m_PluginModel.SetVfRemoteView += SetVfRemoteViewRequest;
				m_PluginModel.StepMessageChanged += StepMessageChangedRequest;
				m_PluginModel.TestFinalStatusChanged += OnTestResultChanged;
			}
		}

		private void UnregisterEvents()
		{
			PluginHistoryViewModel.PropertyChanged -= PluginHistoryViewModel_PropertyChanged;

			if (m_PluginModel != null)
			{
				m_PluginModel.ConfigurationChanged -= OnConfigurationChanged;
				m_PluginModel.SelectedChildModelChanged -= OnSelectedChildModelChanged;
				m_PluginModel.ConnDiagramChanged -= ConnDiagramChangedRequest;
				m_PluginModel.TestStateChanged -= TestStateChangedRequest;
				m_PluginModel.SetVfRemoteView -= SetVfRemoteViewRequest;
				m_PluginModel.StepMessageChanged -= StepMessageChangedRequest;
				m_PluginModel.TestFinalStatusChanged -= OnTestResultChanged;
			}
		}

		private void ShowContentForViewMode(ViewMode viewMode)
		{
			// The toolbar is visible only in SelectedTest mode.
			ToolBarViewModel.IsVisible = viewMode == ViewMode.SelectedTest;
		}

		private void InitializeParametersGrid()
		{
			// With no child selected, the main model's parameters are shown. A child that is not
			// an IHasPublicStateCore yields null, and SetParametersProvider then leaves the grid
			// unchanged.
			var publicParamsCore = m_PluginModel.SelectedChildModel == null ? m_PluginModel : m_PluginModel.SelectedChildModel as IHasPublicStateCore;
			SetParametersProvider(publicParamsCore);
		}

		private void SetParametersProvider(IHasPublicStateCore model)
		{
			if (model != null)
			{
				IPropertyProxyProvider propertyProxyProvider = model.PublicStateCore.PropertyProxies;
				PropertyGridViewModel.SetPropertyProxyProvider(propertyProxyProvider);
				// Test models open with locations collapsed, but only in Configuration mode. Every
				// other case expands them.
				if (DisplayMode == ViewMode.Configuration)
				{
					if (model is TestModel.TestModel)
					{
						PropertyGridViewModel.IsLocationsExpanded = false;					
					}
					else
					{
						PropertyGridViewModel.IsLocationsExpanded = true;
					}
				}
				else
				{
					PropertyGridViewModel.IsLocationsExpanded = true;
				}
				// As a regular expression, "^.*" matches every group name, so no group is filtered
				// out.
				PropertyGridViewModel.FilterPropertyGridByGroupName("^.*");
			}
		}
		#region Event

		/// <summary>
		/// Raised when the view changes from configuration mode to test selection.
		/// </summary>
		public event EventHandler<ViewMode> ViewModeChanged;

		/// <summary>
		/// Raised when the <see cref="IPluginChildModel"/> is connected. That means that the conenction diagram canvas must be updated.
		/// </summary>
		public event EventHandler<ConnDiagramArgs> ConnDiagramChanged;

		/// <summary>
		/// Raised when the test result changes before and after performing.
		/// </summary>
		public event EventHandler<Color> TestResultChanged;

		/// <summary>
		/// Raised when the test state changes between running and not running.
		/// </summary>
		public event EventHandler<bool> TestStateChanged;

		/// <summary>
		/// Raised when the viewer has to be showed.
		/// </summary>        
        public event EventHandler<EventArgs> SetVfRemoteView;
		#endregion

		#region IDisposable methods

		/// <summary>
		/// Provides whether the <see cref="MainViewModel"/> has already been disposed or not.
		/// </summary>
		protected bool Disposed
		{
			get
			{
				lock (m_LockObject)
				{
					return m_Disposed;
				}
			}
		}
		
		/// <summary>
		/// Release all unmanaged resources on finalization. 
		/// </summary>
		/// <param name="disposeManagedResources">
		/// A boolean flag indicating whether to release both managed and unmanaged resources or free unmanaged resources only.
		/// </param>
		protected virtual void Dispose(bool disposeManagedResources)
		{
			// Managed parts are released only when called from Dispose(). The unregistration from
			// the plugin administration runs on both paths and pairs with the Register call in the
			// PluginModel setter.
			if (disposeManagedResources)
			{
				UnregisterEvents();
				PluginHistoryViewModel.Dispose();
				ToolBarViewModel.Dispose();
				ChildSelectionViewModel.Dispose();
				PrimaryChartPlotterViewModel.Dispose();
				SecondaryChartPlotterViewModel.Dispose();
				LoggerViewModel.Dispose();
			}
			if (m_PluginModel != null)
			{
				m_PluginModel.Environment.PluginAdministration.Unregister(m_PluginModel, this);
			}
		}

		#endregion

		private object m_LockObject = new object();

		private MainModel.MainModel m_PluginModel;

		private bool m_Disposed;
        private UserControl m_MainView;
        public UserControl MainView
        {
            set { m_MainView = value; }
        }
        #region IPluginViewModel

        #region IDisposable


        /// <summary>
		/// Public implementation of Dispose pattern callable by consumers.
		/// See https://msdn.microsoft.com/en-us/library/b1yfkh5e(v=vs.110).aspx.
		/// </summary>
		public void Dispose()
		{
			lock (m_LockObject)
			{
				// Repeat calls do nothing. m_Disposed is set only after Dispose(true) returns, so
				// if that throws, the flag stays false and finalization is not suppressed.
				if (!m_Disposed)
				{
					Dispose(true);
					m_Disposed = true;
					GC.SuppressFinalize(this);
				}		
			}
		}

        #endregion

        #endregion

    }
}
