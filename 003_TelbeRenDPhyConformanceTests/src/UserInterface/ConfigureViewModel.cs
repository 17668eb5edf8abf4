#region Using directives
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;

using TelbeRen.ValiFrame.Base;

using Microsoft.Practices.Prism.Commands;

using Agilent.SeriesM80XX.Api;
using Agilent.SeriesM80XX.Api.Presentation;
using Agilent.SeriesM80XX.Api.Presentation.Service;
using Agilent.SeriesM80XX.Api.Presentation.ViewModels;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.InstrumentState;

using TelbeRen.DPhyConformanceTests.ConfigureModel;

#endregion

namespace TelbeRen.DPhyConformanceTests.UserInterface
{
    /// <summary>
    /// Business Rules that operate on the View
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class ConfigureViewModel : NotifyPropertyChanged
    {
        #region private fields
        /// <summary>
        /// Every field is set once in the constructor from the main view model's plug-in model.
        /// </summary>
        private DPhyMainViewModel m_MainViewModel;
        private List<VFObject> m_PanelProperties;
        private List<string> m_PanelPropertiesCategories;
        private IPropertyProxyProvider m_ProxyProvider;
        private ConfigureModel.ConfigureModel m_ConfigureModel;
        #endregion

        #region public Properties

        /// <summary>
        /// This is a plain value, not a proxy. It is read from the configure model on each get, and
        /// this class raises no change notice for it.
        /// </summary>
        public bool EnableBerReaderSelection
        {
            get { return m_ConfigureModel.EnableBerReaderSelection; }
        }

        /// <summary>
        /// Gets the OfflineMode proxy of the configure model
        /// </summary>
        public IProxy OfflineMode
        {
            get { return m_ConfigureModel.OfflineMode; }
        }

        /// <summary>
        /// Gets the AwgModel proxy of the configure model
        /// </summary>
        public IProxy AwgModel
        {
            get { return m_ConfigureModel.AwgModel; }
        }

        /// <summary>
        /// Gets the NumberOfAwgs proxy of the configure model
        /// </summary>
        public IProxy NumberOfAwgs
        {
            get { return m_ConfigureModel.NumberOfAwgs; }
        }

        /// <summary>
        /// Gets the AwgHostIpAddress proxy of the configure model
        /// </summary>
        public IProxy AwgHostIpAddress
        {
            get { return m_ConfigureModel.AwgHostIpAddress; }
        }

        /// <summary>
        /// Gets the ClockSyncHiSlip proxy of the configure model
        /// </summary>
        public IProxy ClockSyncHiSlip
        {
            get { return m_ConfigureModel.ClockSyncHiSlip; }
        }

        /// <summary>
        /// Gets the AwgOneHiSlip proxy of the configure model
        /// </summary>
        public IProxy AwgOneHiSlip
        {
            get { return m_ConfigureModel.AwgOneHiSlip; }
        }

        /// <summary>
        /// Gets the AwgTwoHiSlip proxy of the configure model
        /// </summary>
        public IProxy AwgTwoHiSlip
        {
            get { return m_ConfigureModel.AwgTwoHiSlip; }
        }

        /// <summary>
        /// Gets the AwgThreeHiSlip proxy of the configure model
        /// </summary>
        public IProxy AwgThreeHiSlip
        {
            get { return m_ConfigureModel.AwgThreeHiSlip; }
        }

        /// <summary>
        /// Gets the OscilloscopeOffline proxy of the configure model
        /// </summary>
        public IProxy OscilloscopeOffline
        {
            get { return m_ConfigureModel.OscilloscopeOffline; }
        }

        /// <summary>
        /// Gets the OscilloscopeAddress proxy of the configure model
        /// </summary>
        public IProxy OscilloscopeAddress
        {
            get { return m_ConfigureModel.OscilloscopeAddress; }
        }

        /// <summary>
        /// Gets the TestMode proxy of the configure model
        /// </summary>
        public IProxy TestMode
        {
            get { return m_ConfigureModel.TestMode; }
        }

        /// <summary>
        /// Gets the SpecVersion proxy of the configure model
        /// </summary>
        public IProxy SpecVersion
        {
            get { return m_ConfigureModel.SpecVersion; }
        }

        /// <summary>
        /// Gets the NumberOfDataLanes proxy of the configure model
        /// </summary>
        public IProxy NumberOfDataLanes
        {
            get { return m_ConfigureModel.NumberOfDataLanes; }
        }

        /// <summary>
        /// Gets the ManualDeskew proxy of the configure model
        /// </summary>
        public IProxy ManualDeskew
        {
            get { return m_ConfigureModel.ManualDeskew; }
        }

        /// <summary>
        /// Gets the TriggeredStart proxy of the configure model
        /// </summary>
        public IProxy TriggeredStart
        {
            get { return m_ConfigureModel.TriggeredStart; }
        }

        /// <summary>
        /// Gets the AllDataLanesSimultaneously proxy of the configure model
        /// </summary>
        public IProxy AllDataLanesSimultaneously
        {
            get { return m_ConfigureModel.AllDataLanesSimultaneously; }
        }

        /// <summary>
        /// Gets the RestartSequenceAfterReset proxy of the configure model
        /// </summary>
        public IProxy RestartSequenceAfterReset
        {
            get { return m_ConfigureModel.RestartSequenceAfterReset; }
        }

        /// <summary>
        /// Gets the RestartSequenceBeforeReset proxy of the configure model
        /// </summary>
        public IProxy RestartSequenceBeforeReset
        {
            get { return m_ConfigureModel.RestartSequenceBeforeReset; }
        }

        /// <summary>
        /// Gets the PatternMode proxy of the configure model
        /// </summary>
        public IProxy PatternMode
        {
            get { return m_ConfigureModel.PatternMode; }
        }

        /// <summary>
        /// Gets the HsModeDataFile proxy of the configure model
        /// </summary>
        public IProxy HsModeDataFile
        {
            get { return m_ConfigureModel.HsModeDataFile; }
        }

        /// <summary>
        /// Gets the HsModeSequenceFile proxy of the configure model
        /// </summary>
        public IProxy HsModeSequenceFile
        {
            get { return m_ConfigureModel.HsModeSequenceFile; }
        }

        /// <summary>
        /// Gets the HsModeFileName proxy of the configure model
        /// </summary>
        public IProxy HsModeFileName
        {
            get { return m_ConfigureModel.HsModeFileName; }
        }

        /// <summary>
        /// Gets the LpModeDataFile proxy of the configure model
        /// </summary>
        public IProxy LpModeDataFile
        {
            get { return m_ConfigureModel.LpModeDataFile; }
        }

        /// <summary>
        /// Gets the LpModeSequenceFile proxy of the configure model
        /// </summary>
        public IProxy LpModeSequenceFile
        {
            get { return m_ConfigureModel.LpModeSequenceFile; }
        }

        /// <summary>
        /// Gets the LpModeFileName proxy of the configure model
        /// </summary>
        public IProxy LpModeFileName
        {
            get { return m_ConfigureModel.LpModeFileName; }
        }

        /// <summary>
        /// Gets the UlpModeSequenceFile proxy of the configure model
        /// </summary>
        public IProxy UlpModeSequenceFile
        {
            get { return m_ConfigureModel.UlpModeSequenceFile; }
        }

        /// <summary>
        /// Gets the UlpModeFileName proxy of the configure model
        /// </summary>
        public IProxy UlpModeFileName
        {
            get { return m_ConfigureModel.UlpModeFileName; }
        }

        /// <summary>
        /// Gets the BehavioralSequenceFile proxy of the configure model
        /// </summary>
        public IProxy BehavioralSequenceFile
        {
            get { return m_ConfigureModel.BehavioralSequenceFile; }
        }

        /// <summary>
        /// Gets the BehavioralSequenceFileName proxy of the configure model
        /// </summary>
        public IProxy BehavioralSequenceFileName
        {
            get { return m_ConfigureModel.BehavioralSequenceFileName; }
        }

        /// <summary>
        /// Gets the HsDataRate proxy of the configure model
        /// </summary>
        public IProxy HsDataRate
        {
            get { return m_ConfigureModel.HsDataRate; }
        }

        /// <summary>
        /// Gets the LpDataRate proxy of the configure model
        /// </summary>
        public IProxy LpDataRate
        {
            get { return m_ConfigureModel.LpDataRate; }
        }

        /// <summary>
        /// Gets the SyncWord proxy of the configure model
        /// </summary>
        public IProxy SyncWord
        {
            get { return m_ConfigureModel.SyncWord; }
        }

        /// <summary>
        /// Gets the LsbFirst proxy of the configure model
        /// </summary>
        public IProxy LsbFirst
        {
            get { return m_ConfigureModel.LsbFirst; }
        }

        /// <summary>
        /// Gets the BerReader proxy of the configure model
        /// </summary>
        public IProxy BerReader
        {
            get { return m_ConfigureModel.BerReader; }
        }

        /// <summary>
        /// Gets the BerReaderAddress proxy of the configure model
        /// </summary>
        public IProxy BerReaderAddress
        {
            get { return m_ConfigureModel.BerReaderAddress; }
        }

        /// <summary>
        /// Gets the BerLimit proxy of the configure model
        /// </summary>
        public IProxy BerLimit
        {
            get { return m_ConfigureModel.BerLimit; }
        }

        /// <summary>
        /// Must be assigned before the apply command can do anything. While it is null, the command
        /// returns without showing any message.
        /// </summary>
        public IPluginModelWithChildModels Model { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// Gets the command that applies the configuration
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public ICommand ApplyConfigurationCommand { get; private set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureViewModel"/> class.
        /// </summary>
        public ConfigureViewModel(DPhyMainViewModel viewModel)
        {
            // viewModel.PluginModel must be a DPhyMainModel that also implements
            // IHasPublicStateCore. Otherwise the as-casts yield null and the following member
            // access throws NullReferenceException.
            m_MainViewModel = viewModel;
            // The lists are taken by reference, so changes made through the main model show here
            // too.
            m_PanelProperties = (viewModel.PluginModel as DPhyMainModel).PanelProperties;
            m_PanelPropertiesCategories = (viewModel.PluginModel as DPhyMainModel).ConfigurePropertyGridCategories;
            m_ProxyProvider = (viewModel.PluginModel as IHasPublicStateCore).PublicStateCore.PropertyProxies;
            // The explicit cast throws InvalidCastException if the held configure model is of
            // another type.
            m_ConfigureModel = (ConfigureModel.ConfigureModel)(viewModel.PluginModel as DPhyMainModel).ConfigureModel;
            if (m_MainViewModel != null)
            {
                // Built with no can-execute predicate, so the command always reports that it can
                // run.
                this.ApplyConfigurationCommand = new DelegateCommand(ExecuteApplyConfiguration);
            }

        }

        /// <summary>
        /// No exception ever leaves this method. A failed state shows a warning, and any exception
        /// shows its message as an error.
        /// </summary>
        private void ExecuteApplyConfiguration()
        {
            try
            {
                if (Model == null) return;
                Agilent.SeriesM80XX.Api.Errors.IExecutionState state;
                state = Model.Configure();
                // Only IsOk is checked, so the details held in the state are not shown to the
                // user.
                if (state.IsOk == false)
                {
                    UserMessage.Show("Configure", "Could not configure", UserMessageIcon.Warning);
                }
            }
            catch (Exception e)
            {
                // Catches everything thrown by Configure so that nothing reaches the WPF command
                // caller.
                UserMessage.Show("Exception", e.Message, UserMessageIcon.Error);
            }
        }
    }
}
