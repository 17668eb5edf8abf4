/*
 * Binds a WPF plugin view to a D-PHY plugin model. Most properties forward to the model, either as
 * plain values or as IProxy objects the view binds to. A few turn model flags into Visibility
 * values, button text or a connection diagram image. The host must assign PluginModel before any
 * of these are read; that setter registers this view model, feeds the property grid, adds Trigger
 * and Restart toolbar commands and subscribes to model change events, which are re-raised under
 * the same names. Commands built in the constructor either call model operations and pass the
 * resulting execution state to the model's logger, or open file dialogs that write the chosen path
 * into a proxy. One lock object guards the model reference, construction and the disposed flag.
 */
using TelbeRen.DPhyEditor.DPhy.Model;
using Microsoft.Practices.Prism.Commands;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Presentation;
using Agilent.SeriesM80XX.Api.Presentation.Service;
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;
using System.Windows.Forms;
using TelbeRen.DPhyEditor.Properties;

namespace TelbeRen.DPhyEditor.DPhy.UserInterface
{
    /// <summary>
    /// NonShared makes MEF create a separate instance for each import, so each docked view gets its
    /// own view model, model reference and lock.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewModelExport("TelbeRen.DPhyEditor.DPhyMainViewModel",
      DisplayName = "MIPI D-PHY Editor",
      Location = ViewLocation.DockedRight,
      IconResourceKey = "EyeModeAveragePowerIconBrush",
      ResolvePluginModelKind = "MIPI D-PHY Editor",
      AddDeveloperViewMenu = true,
      Category = "Measurements")]
    public class DPhyPluginViewModel : ViewModel, IPluginViewModel, IUserInteractionAware, IDisposable
    {
        /// <summary>
        /// Set only by the PluginModel setter and null until then, so every pass-through getter
        /// below needs that setter to have run first.
        /// </summary>
        private DPhyPluginModel m_PluginModel;
        /// <summary>
        /// Supplied by the constructor, initialised with this view model when a model is assigned,
        /// and disposed in Dispose(true).
        /// </summary>
        private IPluginCommands m_MeasurementCommands;
        /// <summary>
        /// Guards construction, the model reference and the disposed flag. C# locks are re-entrant
        /// on the same thread, so the PluginModel setter can call UnregisterEvents, which reads
        /// PluginModel and takes this lock again, without deadlocking.
        /// </summary>
        private readonly object m_LockObject = new object();
        private bool m_Disposed;

        /// <summary>
        /// The PluginModel setter passes this provider to the property grid, so the grid lists the
        /// model's proxied properties.
        /// </summary>
        public IPropertyProxyProvider PluginPropertyProxyProvider 
        { 
            get 
            {   
                return m_PluginModel.PublicStateCore.PropertyProxies; 
            } 
        }

        public Visibility ShowConnectionView 
        { 
            get 
            {
                if (m_PluginModel.ShowConnectionView == true)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
            // Visible maps to true and Hidden to false, while any other value, such as Collapsed,
            // falls to the default and also sets true. Assigning Collapsed therefore shows the
            // connection view.
            set
            {
                switch (value)
                {
                    case Visibility.Visible:
                        m_PluginModel.ShowConnectionView = true;
                        break;
                    case Visibility.Hidden:
                        m_PluginModel.ShowConnectionView = false;
                        break;
                    default:
                        m_PluginModel.ShowConnectionView = true;
                        break;
                }
            }
        }

        public BitmapImage ConnectionDiagram 
        { 
            get 
            {   
                // The M8190 set-up has one diagram, the other AWGs one with the clock on a module
                // of its own and one with clock and data on the same module.
                System.Drawing.Bitmap bitmap = (AwgModelType)m_PluginModel.AwgModel.Value == AwgModelType.M8190 ? Resources.D_PHY_Receiver_AWG_ConnectionDiagrams
                    : (bool)m_PluginModel.ClockSeparated.Value ? Resources.DPhyM8195AConfiguration_clockSeparate : Resources.DPhyM8195AConfiguration_clockDataSameModule;
                // Each read builds a new image. The bitmap is encoded as PNG into a memory stream
                // and rewound to position 0 so the decoder reads from the start. OnLoad decodes
                // the whole stream during EndInit, so the returned image holds its pixels once the
                // getter returns.
                BitmapImage image = new BitmapImage();
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                image.BeginInit();
                image.StreamSource = stream;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                return image;
            } 
        }

        public Visibility ShowGoBackButton
        {
            get
            {
                // Hidden rather than Collapsed keeps the button's layout space when it is not
                // shown. The button is visible only while connected and not in the middle of
                // disconnecting.
                return (m_PluginModel.IsConnected == true && m_PluginModel.IsDisconnecting == false) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public bool ShowAbortButton
        {
            get
            {
                return m_PluginModel.ShowAbortButton;
            }
        }

        public string ConnectDisconnectButtonText
        {
            get
            {
                // IsDisconnecting is consulted only while connected and IsConnecting only while
                // not connected. For example, IsConnected false with IsConnecting true gives
                // "Connecting...", and IsConnected true with IsDisconnecting false gives
                // "Disconnect".
                string text = "";
                if (m_PluginModel.IsConnected == true)
                {
                    if (m_PluginModel.IsDisconnecting == true)
                    {
                        text = "Disconnecting...";
                    }
                    else
                    {
                        text = "Disconnect";
                    }
                }
                else
                {
                    if (m_PluginModel.IsConnecting == true)
                    {
                        text = "Connecting...";
                    }
                    else
                    {
                        text = "Connect";
                    }
                }

                return text;
            }
        }

        public bool IsConnected
        {
            get
            {
                return m_PluginModel.IsConnected;
            }
        }

        public bool IsConnecting
        {
            get
            {
                return m_PluginModel.IsConnecting;
            }
        }

        public bool IsDisconnecting
        {
            get
            {
                return m_PluginModel.IsDisconnecting;
            }
        }

        public bool IsCalibrated
        {
            get
            {
                return m_PluginModel.IsCalibrated;
            }
        }

        public bool IsCalibrationInProgress
        {
            get
            {
                return m_PluginModel.IsCalibrationInProgress;
            }
        }

        public bool IsCalculationInProgress
        {
            get
            {
                return m_PluginModel.IsCalculationInProgress;
            }
        }

        /// <summary>
        /// From here on, each proxy getter hands back the model's own IProxy object. Writes made
        /// through the view (e.g. HsDataFile.Value in the file dialogs) therefore land directly in
        /// the model.
        /// </summary>
        public IProxy OfflineMode
        {
            get
            {
                return m_PluginModel.OfflineMode;
            }
        }

        public IProxy CalibratedValues
        {
            get
            {
                return m_PluginModel.CalibratedValues;
            }
        }

        public IProxy NumberOfLanes
        {
            get
            {
                return m_PluginModel.NumberOfLanes;
            }
        }

        public IProxy AwgModel
        {
            get
            {
                return m_PluginModel.AwgModel;
            }
        }

        public IProxy ClockSeparated
        {
            get
            {
                return m_PluginModel.ClockSeparated;
            } 
        }

        public IProxy AwgHostIpAddress
        {
            get
            {
                return m_PluginModel.AwgHostIpAddress;
            }
        }

        public IProxy AwgClockSyncHiSlip
        {
            get
            {
                return m_PluginModel.AwgClockSyncHiSlip;
            }
        }

        public IProxy AwgOneHiSlip
        {
            get
            {
                return m_PluginModel.AwgOneHiSlip;
            }
        }

        public IProxy AwgTwoHiSlip
        {
            get
            {
                return m_PluginModel.AwgTwoHiSlip;
            }
        }

        public IProxy AwgThreeHiSlip
        {
            get
            {
                return m_PluginModel.AwgThreeHiSlip;
            }
        }

        public IProxy OscilloscopeOfflineMode
        {
            get
            {
                return m_PluginModel.OscilloscopeOfflineMode;
            }
        }

        public IProxy OscilloscopeVisaAddress
        {
            get
            {
                return m_PluginModel.OscilloscopeVisaAddress;
            }
        }

        public IProxy DataMode
        {
            get
            {
                return m_PluginModel.DataMode;
            }
        }

        public IProxy ManualLpFraming
        {
            get
            {
                return m_PluginModel.ManualLpFraming;
            }
        }

        public IProxy HsSync
        {
            get
            {
                return m_PluginModel.HsSync;
            }
        }

        public IProxy HsSyncLsbFirst
        {
            get
            {
                return m_PluginModel.HsSyncLsbFirst;
            }
        }

        public IProxy HsData
        {
            get
            {
                return m_PluginModel.HsData;
            }
        }

        public IProxy HsDataFile
        {
            get
            {
                return m_PluginModel.HsDataFile;
            }
        }

        public IProxy HsDataBits
        {
            get
            {
                return m_PluginModel.HsDataBits;
            }
        }

        public IProxy LpData
        {
            get
            {
                return m_PluginModel.LpData;
            }
        }

        public IProxy LpDataFile
        {
            get
            {
                return m_PluginModel.LpDataFile;
            }
        }

        public IProxy LpDataBits
        {
            get
            {
                return m_PluginModel.LpDataBits;
            }
        }

        public IProxy TriggeredStart
        {
            get
            {
                return m_PluginModel.TriggeredStart;
            }
        }

        public IProxy SequenceStartBlock
        {
            get
            {
                return m_PluginModel.SequenceStartBlock;
            }
        }

        public IProxy LpDataRate
        {
            get
            {
                return m_PluginModel.LpDataRate;
            }
        }

        public IProxy LpTtc
        {
            get
            {
                return m_PluginModel.LpTtc;
            }
        }

        public IProxy LpDataRateCalculated
        {
            get
            {
                return m_PluginModel.LpDataRateCalculated;
            }
        }

        public IProxy LpDataRateEffective
        {
            get
            {
                return m_PluginModel.LpDataRateEffective;
            }
        }

        public IProxy TLpx
        {
            get
            {
                return m_PluginModel.TLpX;
            }
        }

        public IProxy HsDataRate
        {
            get
            {
                return m_PluginModel.HsDataRate;
            }
        }

        public IProxy HsTtc
        {
            get
            {
                return m_PluginModel.HsTtc;
            }
        }

        public IProxy HsDataRateCalculated
        {
            get
            {
                return m_PluginModel.HsDataRateCalculated;
            }
        }

        public IProxy HsDataRateEffective
        {
            get
            {
                return m_PluginModel.HsDataRateEffective;
            }
        }

        /// <summary>
        /// Gets the current visibility of the burst field panel fields
        /// </summary>
        /// <value> Indicates whether input fields for burst modul should be shown or hidden.</value>
        public Visibility BurstFieldsVisibility
        {
            get
            {
                // The cast unboxes DataMode.Value, so the proxy must hold a PatternModeType.
                // Collapsed removes the burst panel from the layout for every mode except Burst
                // and BCHClock.
                PatternModeType mode = (PatternModeType)m_PluginModel.DataMode.Value;
                return (mode == PatternModeType.Burst || mode == PatternModeType.BCHClock) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the current visibility of the TriggeredStart field panel fields
        /// </summary>
        /// <value> Indicates whether input fields for triggered start should be shown or hidden.</value>
        public Visibility TriggeredStartFieldsVisibility
        {
            get
            {
                // The TriggeredStart proxy value must be a boxed bool, or the cast throws.
                return ((bool)m_PluginModel.TriggeredStart.Value) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Get the current visibility of the Data_1 HiSLIP Fields
        /// </summary>
        /// <value> Indicates whether the first data HiSLIP fields shall be displayed</value>
        /// <returns> Visibility for Data_1 HiSLIP fields (true == Visible) </returns>
        public bool DisplayData1HiSlipFields
        {
            get
            {
                return m_PluginModel.DisplayData1HiSlipFields;
            }
        }

        /// <summary>
        /// Get the current visibility of the Data_2 HiSLIP Fields
        /// </summary>
        /// <value> Indicates whether the second data HiSLIP fields shall be displayed</value>
        /// <returns> Visibility for Data_2 HiSLIP fields (true == Visible) </returns>
        public bool DisplayData2HiSlipFields
        {
            get
            {
                return m_PluginModel.DisplayData2HiSlipFields;
            }
        }

        /// <summary>
        /// Get the current visibility of the Data_3 HiSLIP Fields
        /// </summary>
        /// <value> Indicates whether the third data HiSLIP fields shall be displayed</value>
        /// <returns> Visibility for Data_3 HiSLIP fields (true == Visible) </returns>
        public bool DisplayData3HiSlipFields
        {
            get
            {
                return m_PluginModel.DisplayData3HiSlipFields;
            }
        }

        public IProxy SequenceFileName
        {
            get
            {
                return m_PluginModel.SequenceFileName;
            }
        }

        public IProxy IsiSParameterFileName
        {
            get
            {
                return m_PluginModel.IsiSParameterFileName;
            }
        }

        public IProxy IsiEnabled
        {
            get
            {
                return m_PluginModel.IsiEnabled;
            }
        }

        public PropertiesFilterType PropertiesFilter
        {
            get
            {
                return m_PluginModel.PropertiesFilter;
            }

            // Stores the filter in the model first, because GetGroupPropertiesFilter reads it back
            // from there. The grid is then re-filtered by the group name appended to the fixed
            // pattern prefix; for example ISI yields the prefix followed by "Intersymbol
            // Interference". IsiFileVisibility is raised here as well, since it is derived from
            // the same filter.
            set
            {
                m_PluginModel.PropertiesFilter = value;

                PropertyGridViewModel.FilterPropertyGridByGroupName("^*.[.].*.[.]" + GetGroupPropertiesFilter());
                RaisePropertyChanged("PropertiesFilter");
                RaisePropertyChanged("IsiFileVisibility");
            }
        }

        public Visibility IsiFileVisibility
        {
            get
            {
                // Only the ISI filter shows the S-parameter file controls. Every other filter
                // collapses them.
                if (m_PluginModel.PropertiesFilter == PropertiesFilterType.ISI)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public string DetailedStatus
        {
            get
            {
                return m_PluginModel.DetailedStatus;
            }
        }

        /// <summary>
        /// The commands below are created once in the constructor under the lock. No can-execute
        /// predicate is supplied, so the view can invoke them at any time.
        /// </summary>
        public ICommand ConnectDisconnectInstruments { get; private set; }

        public ICommand CloseConnectionView { get; private set; }

        public ICommand Apply { get; private set; }

        public ICommand Abort { get; private set; }

        public ICommand OpenHsDataFileDialog { get; private set; }

        public ICommand OpenLpDataFileDialog { get; private set; }

        public ICommand OpenSequenceFileDialog { get; private set; }

        public ICommand OpenIsiSParameterFileDialog { get; private set; }

        public ICommand Calibrate { get; private set; }

        [ImportingConstructor]
        public DPhyPluginViewModel(IPluginEnvironment pluginEnvironment, IPropertyGridViewModel propertyGridViewModel, IPluginCommands measurementCommands)
        {
            // All three services are required, and each is checked before any field is written. A
            // null argument therefore leaves no half-built state.
            if (pluginEnvironment == null)
            {
                throw new ArgumentNullException("pluginEnvironment");
            }

            if (propertyGridViewModel == null)
            {
                throw new ArgumentNullException("propertyGridViewModel");
            }

            if (measurementCommands == null)
            {
                throw new ArgumentNullException("measurementCommands");
            }

            lock (m_LockObject)
            {
                this.PluginEnvironment = pluginEnvironment;
                this.PropertyGridViewModel = propertyGridViewModel;
                m_MeasurementCommands = measurementCommands;

                ConnectDisconnectInstruments = new DelegateCommand(ExecuteConnectDisconnectInstruments);
                Apply = new DelegateCommand(ExecuteApply);
                Abort = new DelegateCommand(ExecuteAbort);
                CloseConnectionView = new DelegateCommand(ExecuteCloseConnectionView);
                OpenHsDataFileDialog = new DelegateCommand(ExecuteOpenHsDataFileDialog);
                OpenLpDataFileDialog = new DelegateCommand(ExecuteOpenLpDataFileDialog);
                OpenSequenceFileDialog = new DelegateCommand(ExecuteOpenSequenceFileDialog);
                OpenIsiSParameterFileDialog = new DelegateCommand(ExecuteOpenIsiSParameterFileDialog);
                Calibrate = new DelegateCommand(ExecuteCalibrate);
            }
        }

        private void ExecuteConnectDisconnectInstruments()
        {
            // Goes through the locked PluginModel getter. The as-cast yields null before a model
            // is assigned or for a different model type, and then the command does nothing.
            DPhyPluginModel pluginModel = PluginModel as DPhyPluginModel;
            // The state starts as Ok and absorbs the model's result. The combined state is always
            // handed to the model's Logger.Error; Apply, Abort, Calibrate, RestartSequence and
            // SendTrigger follow the same pattern.
            IExecutionState state = ExecutionState.Ok();
            
            if (pluginModel != null)
            {
                state.Append(pluginModel.ConnectDisconnectInstruments());
                pluginModel.Logger.Error(state);
            }
        }

        private void ExecuteApply()
        {
            DPhyPluginModel pluginModel = PluginModel as DPhyPluginModel;
            IExecutionState state = ExecutionState.Ok();

            if (pluginModel != null)
            {
                state.Append(pluginModel.Apply());
                pluginModel.Logger.Error(state);
            }
        }

        private void ExecuteAbort()
        {
            DPhyPluginModel pluginModel = PluginModel as DPhyPluginModel;
            IExecutionState state = ExecutionState.Ok();

            if (pluginModel != null)
            {
                state.Append(pluginModel.Abort());
                pluginModel.Logger.Error(state);
            }
        }

        void ExecuteCloseConnectionView()
        {
            // Goes through the ShowConnectionView setter, which writes false into the model. Views
            // bound to ShowConnectionView refresh only if the model raises that name, which
            // PluginModel_PropertyChanged then forwards.
            this.ShowConnectionView = System.Windows.Visibility.Hidden;
        }

        void ExecuteOpenHsDataFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Data files (*.dat)|*.dat|All files (*.*)|*.*";
            // If the dialog is cancelled, the file proxy keeps its previous value. The same holds
            // for the three dialogs that follow.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                HsDataFile.Value = openFileDialog.FileName;
            }
        }

        void ExecuteOpenLpDataFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Data files (*.dat)|*.dat|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                LpDataFile.Value = openFileDialog.FileName;
            }
        }

        void ExecuteOpenSequenceFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Sequence files (*.seq)|*.seq|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                m_PluginModel.SequenceFileName.Value = openFileDialog.FileName;
            }
        }

        void ExecuteOpenIsiSParameterFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Unlike the other dialogs, this filter offers no "All files" entry, so only .s2p
            // files can be picked.
            openFileDialog.Filter = "S-Parameter files (*.s2p)|*.s2p";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                m_PluginModel.IsiSParameterFileName.Value = openFileDialog.FileName;
            }
        }

        private void ExecuteCalibrate()
        {
            DPhyPluginModel pluginModel = this.PluginModel as DPhyPluginModel;            
            IExecutionState state = ExecutionState.Ok();

            if (pluginModel != null)
            {
                // With the oscilloscope offline, no calibration is attempted. The user is warned,
                // and the grid switches to the Delay group through the PropertiesFilter setter,
                // which also re-filters and raises change events.
                if ((bool)OscilloscopeOfflineMode.Value == true)
                {
                    ShowOscillospeOfflineWarning();
                    PropertiesFilter = PropertiesFilterType.Delay;
                }
                else
                {
                    state.Append(pluginModel.Calibrate());
                    pluginModel.Logger.Error(state);
                }
            }            
        }

        public IExecutionState ShowOscillospeOfflineWarning()
        {
            // Always returns Ok after the message box closes. ExecuteCalibrate ignores the
            // returned state.
            IExecutionState returnValue = ExecutionState.Ok();

            string title = "Oscilloscope Not Connected";
            string message = Resources.OscilloscopeOfflineWarningMessage;
            UserMessage.Show(title, message, UserMessageIcon.Warning);

            return returnValue;
        }

        /// <summary>
        /// Enables the Restart toolbar command only when a model is present, neither calibration
        /// nor calculation is running, and a sequence has been applied. The command parameter is
        /// ignored.
        /// </summary>
        private bool RestartSequencePossible(object obj)
        {
            bool returnValue = false;

            DPhyPluginModel pluginModel = PluginModel as DPhyPluginModel;
            if ((pluginModel != null) && (!pluginModel.IsCalibrationInProgress) && (!pluginModel.IsCalculationInProgress) && (pluginModel.IsSequenceApplied))
            {
                returnValue = true;
            }

            return returnValue;
        }

        private void RestartSequence(object obj)
        {
            IExecutionState state = ExecutionState.Ok();

            DPhyPluginModel pluginModel = PluginModel as DPhyPluginModel;
            if (pluginModel != null)
            {
                state.Append(pluginModel.RestartSequence());
                pluginModel.Logger.Error(state);
            }
        }

        /// <summary>
        /// Enables Trigger only when all five conditions hold: a model exists, it is Running, its
        /// sequence was applied with a trigger, no trigger has been sent yet, and the AWGs are
        /// running.
        /// </summary>
        private bool SendTriggerPossible(object obj)
        {
            bool returnValue = false;

            DPhyPluginModel pluginModel = PluginModel as DPhyPluginModel;
            if ((pluginModel != null) && (pluginModel.RunStatus == RunStatus.Running) && (pluginModel.IsSequenceAppliedWithTrigger) && (!pluginModel.WasTriggerSent) && (pluginModel.AreAwgsRunning))
            {
                returnValue = true;
            }

            return returnValue;
        }

        private void SendTrigger(object obj)
        {
            IExecutionState state = ExecutionState.Ok();

            DPhyPluginModel pluginModel = PluginModel as DPhyPluginModel;
            if (pluginModel != null)
            {
                state.Append(pluginModel.SendTrigger());
                pluginModel.Logger.Error(state);
            }
        }

        #region IPluginViewModel Members

        public IPluginEnvironment PluginEnvironment { get; private set; }

        public IPropertyGridViewModel PropertyGridViewModel { get; private set; }

        #endregion

        #region IUserInteractionAware Members

        private IUserInteractionContext InteractionContext { get; set; }

        /// <summary>
        /// Keeps the context so that PluginModelDeleted can close the view later. Initiated must
        /// therefore run before PluginModelDeleted.
        /// </summary>
        public void Initiated(IUserInteractionContext context, object parameter)
        {
            this.InteractionContext = context;
        }

        #endregion

        #region IPluginViewModel Members

        public IPluginModel PluginModel
        {
            get
            {
                lock (m_LockObject)
                {
                    return m_PluginModel;
                }
            }
            set
            {
                lock (m_LockObject)
                {
                    // Detaches handlers from the previous model while m_PluginModel still refers
                    // to it. On the first assignment the field is null, and UnregisterEvents does
                    // nothing.
                    this.UnregisterEvents();

                    // The direct cast throws InvalidCastException for any model that is not a
                    // DPhyPluginModel.
                    m_PluginModel = (DPhyPluginModel)value;
                    this.PluginEnvironment.PluginAdministration.Register(this.m_PluginModel, this);
                    // The proxy provider has to be set before the group filter on the next line,
                    // so the filter applies to this model's properties.
                    this.PropertyGridViewModel.SetPropertyProxyProvider(this.PluginPropertyProxyProvider);
                    PropertyGridViewModel.FilterPropertyGridByGroupName("^*.[.].*.[.]" + GetGroupPropertiesFilter());
                    // The measurement commands are initialised before the toolbar commands are
                    // inserted into them. Handlers are attached last, once everything is wired to
                    // the new model.
                    m_MeasurementCommands.Initialize(this);
                    this.AddToolbarCommands();
                    this.RegisterEvents();
                }
            }
        }

        string GetGroupPropertiesFilter()
        {
            string propertiesFilter;

            // Maps each filter value to a property-grid group name. Timings and any unlisted value
            // both give "Protocol Timings". This reads m_PluginModel directly, so a model must
            // already be assigned.
            switch (m_PluginModel.PropertiesFilter)
            {
                case PropertiesFilterType.Disturbances:
                    propertiesFilter = "Disturbances";
                    break;
                case PropertiesFilterType.Interference:
                    propertiesFilter = "Signal Interference";
                    break;
                case PropertiesFilterType.ISI:
                    propertiesFilter = "Intersymbol Interference";
                    break;
                case PropertiesFilterType.Jitter:
                    propertiesFilter = "Jitter";
                    break;
                case PropertiesFilterType.SignalLevels:
                    propertiesFilter = "Signal Levels";
                    break;
                case PropertiesFilterType.Timings:
                    propertiesFilter = "Protocol Timings";
                    break;
                case PropertiesFilterType.Skew:
                    propertiesFilter = "Skew";
                    break;
                case PropertiesFilterType.Delay:
                    propertiesFilter = "Delay";
                    break;
                default:
                    propertiesFilter = "Protocol Timings";
                    break;
            }

            return propertiesFilter;
        }

        private void AddToolbarCommands()
        {
            // Trigger is inserted after "Start" before Restart is inserted after "Trigger".
            // Restart's anchor therefore exists when it is added, giving the order Start, Trigger,
            // Restart.
            DelegateCommand<object> sendTriggerCommand = new DelegateCommand<object>(SendTrigger, SendTriggerPossible);
            this.m_MeasurementCommands.InsertCommandAfter("Start", new CommonCommandViewModel("Trigger"
                                                                                   , "Trigger: Breaks from LP Stop state into waveform playback."
                                                                                   , sendTriggerCommand
                                                                                   , "SequenceBreaktIcon"));

            DelegateCommand<object> restartSequenceCommand = new DelegateCommand<object>(RestartSequence, RestartSequencePossible);
            this.m_MeasurementCommands.InsertCommandAfter("Trigger", new CommonCommandViewModel("Restart"
                                                                                   , "Restarts the sequence without sequence reprogramming."
                                                                                   , restartSequenceCommand
                                                                                   , "SequenceResetIcon"));
        }

        #endregion

        #region IPluginViewModel Members

        /// <summary>
        /// Same locked reference as PluginModel, but typed as DPhyPluginModel, so callers do not
        /// have to cast.
        /// </summary>
        public DPhyPluginModel DPhyPluginModel
        {
            get
            {
                lock (m_LockObject)
                {
                    return m_PluginModel;
                }
            }
        }

        public void PluginModelDeleted()
        {
            // Relies on Initiated having stored the context.
            this.InteractionContext.Close();
        }

        /// <summary>
        /// re-implement ViewModelTitle because no property is implemented in abstract base class
        /// </summary>
        public string ViewModelTitle
        {
            get
            {
                return this.Title;
            }
            set
            {
                this.Title = value;
            }
        }
        
        public IPluginCommands PluginCommands
        {
            get
            {
                return m_MeasurementCommands;
            }
        }

        #endregion

        /// <summary>
        /// Subscribes to both the model's abstraction layer and, if it implements
        /// INotifyPropertyChanged, the model itself. UnregisterEvents removes exactly these two
        /// handlers; removing a handler that was never added is a no-op for .NET events.
        /// </summary>
        private void RegisterEvents()
        {
            if (m_PluginModel != null)
            {
                m_PluginModel.DPhyPluginModuleAbstractionLayer.PropertyChanged += PluginModuleAbstractionLayer_PropertyChanged;
                INotifyPropertyChanged notifiableModel = PluginModel as INotifyPropertyChanged;
                if (notifiableModel != null)
                {
                    notifiableModel.PropertyChanged += PluginModel_PropertyChanged;
                }
            }
        }

        private void UnregisterEvents()
        {
            if (m_PluginModel != null)
            {
                m_PluginModel.DPhyPluginModuleAbstractionLayer.PropertyChanged -= PluginModuleAbstractionLayer_PropertyChanged;
                INotifyPropertyChanged notifiableModel = PluginModel as INotifyPropertyChanged;
                if (notifiableModel != null)
                {
                    notifiableModel.PropertyChanged -= PluginModel_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Event handler which reacts to changes of properties in DPhy module abstraction layer.
        /// </summary>
        /// <param name="sender">Specifies the sender of the event</param>
        /// <param name="e">Specifies the event data</param>
        private void PluginModuleAbstractionLayer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        private void PluginModel_PropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Re-raises under the model's property name, so bindings to this view model's
            // pass-through property of the same name, such as IsConnected, refresh.
            RaisePropertyChanged(eventArgs.PropertyName);
        }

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
        /// Throws ObjectDisposedException named after the runtime type once Dispose has completed.
        /// </summary>
        protected void CheckDisposed()
        {
            if (Disposed == true)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        public void Dispose()
        {
            // Under the lock, a second Dispose call finds m_Disposed true and does nothing.
            // SuppressFinalize stops the finalizer from running Dispose(false) after this path.
            lock (m_LockObject)
            {
                if (m_Disposed == false)
                {
                    Dispose(true);
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Unregistering from the plugin administration runs on both the Dispose path and the
        /// finalizer path. It is skipped when no model has been assigned.
        /// </summary>
        protected virtual void Dispose(bool disposeManagedResources)
        {
            if (disposeManagedResources == true)
            {
                // Managed cleanup runs only from Dispose(): handlers are detached first, then the
                // measurement commands are disposed.
                UnregisterEvents();
                m_MeasurementCommands.Dispose();
            }

            if (m_PluginModel != null)
            {
                m_PluginModel.Environment.PluginAdministration.Unregister(this.m_PluginModel, this);
            }
        }

        ~DPhyPluginViewModel()
        {
            // Reached only when Dispose() was never called. It passes false, so only the
            // administration unregistration in Dispose(bool) runs.
            Dispose(false);
        }
    }
}
