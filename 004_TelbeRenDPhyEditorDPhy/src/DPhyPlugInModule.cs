/*
 * Sets up the MIPI D-PHY editor plug-in when the host's module system loads it. The importing
 * constructor stores the plug-in environment and the menu service, and Initialize then uses them
 * in a fixed order. It adds a window-menu entry that opens the main view model, reports two groups
 * of M8085A licenses, and limits that view to one open instance. Last, it registers the plug-in's
 * state declaration and plug-in kind against DPhyPluginModel. The plug-in kind is registered only
 * if the state declaration succeeded, and failures are logged instead of thrown.
 */
using Microsoft.Practices.Prism.Modularity;
using Agilent.SeriesM80XX.Api.Presentation.Shell;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.Enums;
using Microsoft.Practices.Prism.MefExtensions.Modularity;


namespace TelbeRen.DPhyEditor.DPhy
{
    /// <summary>
    /// Module interface for plug-in DLLs
    /// Exports: IModule
    /// </summary>
    [ModuleExport(typeof(DPhyPlugInModule))]
    public class DPhyPlugInModule : IModule
    {
        private IPluginEnvironment m_pluginEnvironment;
        private IMenuService _menuService;
        
        /// <summary>
        /// The host supplies both services through this constructor; they are only stored here and
        /// are first used in Initialize.
        /// </summary>
        [ImportingConstructor]
        public DPhyPlugInModule(
            IPluginEnvironment pluginEnvironment,
            IMenuService menuService)
        {
            this.m_pluginEnvironment = pluginEnvironment;
            _menuService = menuService;            
        }

        /// <summary>
        /// Called to allow the module to initialize
        /// </summary>
        public void Initialize()
        {
            #region WINDOW MENU
            this._menuService.RegisterViewOpenMenu(
                new MenuEntry("DPhy", "APP", "MIPI D-PHY Editor", "2350")
                {
                    IconImageSourceKey = "EyeModeAveragePowerIconBrush"
                },
                new OpenViewArgs("TelbeRen.DPhyEditor.DPhyMainViewModel"));
            #endregion

            #region LICENSING

            // Both ReportLicenses calls below are given this same list.
            List<ILicenseReporting> reports = new List<ILicenseReporting>();
            # region M8085A

            reports.Add(new LicenseReporting("1.0", "DT1", "MIPI D-PHY Editor for M819xA AWG, Transportable, Perpetual License", LicenseType.Transportable));
            reports.Add(new LicenseReporting("1.0", "DN1", "MIPI D-PHY Editor for M819xA AWG, Network/Floating, Perpetual License", LicenseType.Floating));
            reports.Add(new LicenseReporting("1.0", "DD1", "MIPI D-PHY Editor for M819xA AWG, 30 Day Trial License", LicenseType.Trial30Day));

            this.m_pluginEnvironment.ReportLicenses("M8085A", "DT1", reports, true);

            // The list is not cleared after the first report, so the second call receives all six
            // entries: the three editor licenses plus these three.
            reports.Add(new LicenseReporting("1.0", "DTA", "MIPI D-PHY Calibration, Conformance and Characterization Procedures for M819xA AWG, Transportable, Perpetual License", LicenseType.Transportable));
            reports.Add(new LicenseReporting("1.0", "DNA", "MIPI D-PHY Calibration, Conformance and Characterization Procedures for M819xA AWG, Network/Floating, Perpetual License", LicenseType.Floating));
            reports.Add(new LicenseReporting("1.0", "DDA", "MIPI D-PHY Calibration, Conformance and Characterization Procedures for M819xA AWG, 30 Day Trial License", LicenseType.Trial30Day));

            this.m_pluginEnvironment.ReportLicenses("M8085A", "DTA", reports, true);
            #endregion

            #endregion
            
            #region VIEW OPEN VALIDATION
            // Uses the same view-model name string as the OpenViewArgs of the menu entry above, so
            // that view can only be open once.
            this._menuService.RegisterViewOpenValidation("TelbeRen.DPhyEditor.DPhyMainViewModel",
                new ViewOpenValidation(singleInstance: true));
            #endregion


            #region REGISTER PLUGIN
            IExecutionState executionState = null;
            // Declares the state core from DPhyPluginModel and the named component definition, and
            // logs through the shared API logger.
            executionState = m_pluginEnvironment.RegisterStateCoreDeclaration(
                typeof(Model.DPhyPluginModel),
                Agilent.SeriesM80XX.Api.Logging.LogManager.GetLogger(),
                "TelbeRen.DPhyEditor",
                "DPhyPluginComponentDefinition");

            if (!(executionState.IsOk))
            {
                Agilent.SeriesM80XX.Api.Logging.LogManager.GetLogger().Error(
                    "TelbeRen.DPhyEditor: RegisterStateCoreDeclaration failed with " + executionState.ListAllMessages());
                // Returning here skips the plug-in kind registration, because that registration
                // depends on a successful state declaration.
                return;
            }

            executionState = m_pluginEnvironment.PluginAdministration.RegisterPluginKind("MIPI D-PHY Editor", typeof(Model.DPhyPluginModel), "DPHYplugin");

            // This failure is only logged, and Initialize returns normally in either case.
            if (!(executionState.IsOk))
            {
                Agilent.SeriesM80XX.Api.Logging.LogManager.GetLogger().Error(
                    "TelbeRen.DPhyEditor: RegisterPluginKind failed with " + executionState.ListAllMessages());
            }
            #endregion
        }
    }
}
