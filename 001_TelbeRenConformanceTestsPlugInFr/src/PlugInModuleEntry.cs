/*
 * Base Prism module entry for a plug-in. Initialize adds an APP menu entry that opens the main
 * view, asks the derived class to report licenses, and registers a view-open validation. It then
 * registers the state-core declaration and, only if that succeeds, the plug-in kind with its main
 * model type and SCPI root name.
 */
using System;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Presentation.Shell;
using Microsoft.Practices.Prism.Modularity;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.Logging;

namespace TelbeRen.ConformanceTestsPlugInFramework
{
    public abstract class PlugInModuleEntry : IModule
    {
        /// <summary>
        /// The protected fields other than the two constructor arguments are never assigned here,
        /// so derived constructors must set them before Initialize.
        /// </summary>
        protected IPluginEnvironment m_PluginEnvironment;
        protected IMenuService m_MenuService;
        protected string m_PlugInScpiRootName;
        protected string m_MenuEntryId;
        protected string m_AssemblyName;
        protected string m_MainViewDisplayName;
        protected string m_MainViewModelName;
        protected string m_PlugInKind;
        protected string m_PlugInIconKey;
        protected Type m_PlugInMainModelType;

        /// <summary>
        /// Called during Initialize, after the menu entry is registered and before the state-core
        /// registration.
        /// </summary>
        protected abstract void ReportLicenses(IPluginEnvironment pluginEnvironment);

        public PlugInModuleEntry(IPluginEnvironment pluginEnvironment, IMenuService menuService)
        {
            m_PluginEnvironment = pluginEnvironment;
            m_MenuService = menuService;
        }

        public void Initialize()
        {
            LogManager.GetLogger().Debug(this.m_MainViewDisplayName + ": Loading Plugin");
            // The entry is placed under "APP" with the order key "2500" and opens
            // m_MainViewModelName.
            m_MenuService.RegisterViewOpenMenu(new MenuEntry(m_MenuEntryId, "APP", m_MainViewDisplayName, "2500") { IconImageSourceKey = m_PlugInIconKey }, new OpenViewArgs(m_MainViewModelName, true));

            this.ReportLicenses(this.m_PluginEnvironment);

            //--- This is for simple report the view's major states!
            m_MenuService.RegisterViewOpenValidation(m_MainViewModelName, new ViewOpenValidation(true));

            IExecutionState executionState = this.m_PluginEnvironment.RegisterStateCoreDeclaration(this.m_PlugInMainModelType,
                                                                                                   LogManager.GetLogger(),
                                                                                                   m_AssemblyName,
                                                                                                   "ComponentDefinitionConfiguration");
            // A failed state-core registration is logged, and plug-in kind registration is
            // skipped.
            if (!executionState.IsOk)
            {
                LogManager.GetLogger().Error(m_AssemblyName + ": RegisterStateCoreDeclaration failed with " + executionState.ListAllMessages());
                return;
            }

            // Registers the kind name together with its main model type and SCPI root name; a
            // failure is only logged.
            executionState = this.m_PluginEnvironment.PluginAdministration.RegisterPluginKind(this.m_PlugInKind,
                                                                                              this.m_PlugInMainModelType,
                                                                                              this.m_PlugInScpiRootName);
            if (!executionState.IsOk)
            {
                LogManager.GetLogger().Error(m_AssemblyName + ": RegisterPluginKind failed with " + executionState.ListAllMessages());
            }
        }
    }
}
