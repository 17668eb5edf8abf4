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

using TelbeRen.CPhyConformanceTests.ConfigureModel;

#endregion

namespace TelbeRen.CPhyConformanceTests.UserInterface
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
        private CPhyMainViewModel m_MainViewModel;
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
        /// Gets the Offline mode proxy instance that contains the state for the Offline Mode property to indicate simulation/hardware mode
        /// </summary>
        public IProxy OfflineMode
        {
            get { return m_ConfigureModel.OfflineMode; }
        }

        /// <summary>
        /// Gets the AWG Model proxy instance that contains the state for the AWG Model property
        /// </summary>
        public IProxy AwgModel
        {
            get { return m_ConfigureModel.AwgModel; }
        }
        /// <summary>
        /// Gets the Number of AWGs ( 1 or 2 are valid options) proxy instance that contains the state for the # of AWGs property
        /// </summary>
        public IProxy NumberOfAwgs
        {
            get { return m_ConfigureModel.NumberOfAwgs; }
        }

        /// <summary>
        /// Gets the Awg host IP address proxy instance that contains the state for the AWG Host IP Address  property
        /// </summary>
        public IProxy AwgHostIpAddress
        {
            get { return m_ConfigureModel.AwgHostIpAddress; }
        }

        /// <summary>
        /// Forwarded unchanged from the configure model, like the other proxy properties.
        /// </summary>
        public IProxy ClockSyncHiSlip
        {
            get { return m_ConfigureModel.ClockSyncHiSlip; }
        }

        public IProxy AwgOneHiSlip
        {
            get { return m_ConfigureModel.AwgOneHiSlip; }
        }

        public IProxy AwgTwoHiSlip
        {
            get { return m_ConfigureModel.AwgTwoHiSlip; }
        }

        public IProxy AwgThreeHiSlip
        {
            get { return m_ConfigureModel.AwgThreeHiSlip; }
        }
        /// <summary>
        /// Gets the Oscilloscope Offline mode proxy instance that contains the state for the Oscilloscope Offline Mode property to indicate simulation/hardware mode
        /// </summary>
        public IProxy OscilloscopeOffline
        {
            get { return m_ConfigureModel.OscilloscopeOffline; }
        }

        /// <summary>
        /// Gets the Instrument address proxy instance that contains the state for the Instrument address property
        /// </summary>
        public IProxy OscilloscopeAddress
        {
            get { return m_ConfigureModel.OscilloscopeAddress; }
        }

        /// <summary>
        /// Gets the Test Mode property proxy
        /// </summary>
        public IProxy TestMode
        {
            get { return m_ConfigureModel.TestMode; }
        }

        /// <summary>
        /// Gets the Test Spec Version property proxy
        /// </summary>
        public IProxy SpecVersion
        {
            get { return m_ConfigureModel.SpecVersion; }
        }

        /// <summary>
        /// Gets the HS Symbol Rate instance of the Proxy instance
        /// </summary>
        public IProxy HsSymbolRate
        {
            get { return m_ConfigureModel.HsSymbolRate; }
        }

        /// <summary>
        /// Gets the LP Data Rate instance of the Proxy instance
        /// </summary>
        public IProxy LpDataRate
        {
            get { return m_ConfigureModel.LpDataRate; }
        }

        /// <summary>
        /// Gets the Manual Deskew instance of the Proxy instance
        /// </summary>
        public IProxy ManualDeskew
        {
            get { return m_ConfigureModel.ManualDeskew; }
        }

        /// <summary>
        /// Gets the Triggered Start instance of the Proxy instance
        /// </summary>
        public IProxy TriggeredStart
        {
            get { return m_ConfigureModel.TriggeredStart; }
        }

        /// <summary>
        /// Gets the BER Reader instance of the Proxy instance
        /// </summary>
        public IProxy BerReader
        {
            get { return m_ConfigureModel.BerReader; }
        }

        /// <summary>
        /// Gets the BerLimit instance of the Proxy instance
        /// </summary>
        public IProxy BerLimit
        {
            get { return m_ConfigureModel.BerLimit; }
        }

        /// <summary>
        /// Gets the Ber internal Address instance of the Proxy instance
        /// </summary>
        public IProxy BerAddress
        {
            get { return m_ConfigureModel.BerAddress; }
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
        public ConfigureViewModel(CPhyMainViewModel viewModel)
        {
            // viewModel.PluginModel must be a CPhyMainModel that also implements
            // IHasPublicStateCore. Otherwise the as-casts yield null and the following member
            // access throws NullReferenceException.
            m_MainViewModel = viewModel;
            // The lists are taken by reference, so changes made through the main model show here
            // too.
            m_PanelProperties = (viewModel.PluginModel as CPhyMainModel).PanelProperties;
            m_PanelPropertiesCategories = (viewModel.PluginModel as CPhyMainModel).ConfigurePropertyGridCategories;
            m_ProxyProvider = (viewModel.PluginModel as IHasPublicStateCore).PublicStateCore.PropertyProxies;
            // The explicit cast throws InvalidCastException if the held configure model is of
            // another type.
            m_ConfigureModel = (ConfigureModel.ConfigureModel)(viewModel.PluginModel as CPhyMainModel).ConfigureModel;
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
