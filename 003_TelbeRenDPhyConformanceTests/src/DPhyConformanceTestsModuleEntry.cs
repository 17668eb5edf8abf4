/*
 * Registers the plug-in module through Prism's MEF-based module loading and supplies the identity
 * values its base class needs. MEF calls the constructor with the plug-in environment and the menu
 * service. The constructor fills base-class fields for the SCPI root name, menu entry, assembly,
 * main view and view-model names, icon key and main model type. ReportLicenses overrides the base
 * hook to hand the environment three license options.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Presentation.Shell;
using TelbeRen.ConformanceTestsPlugInFramework;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace TelbeRen.DPhyConformanceTests
{
	[ModuleExport(typeof(DPhyConformanceTestsModuleEntry))]
	public class DPhyConformanceTestsModuleEntry : PlugInModuleEntry
	{
		/// <summary>
		/// MEF selects this constructor and supplies both arguments from its exports; the base
		/// constructor runs before the fields below are assigned.
		/// </summary>
		[ImportingConstructor]
		public DPhyConformanceTestsModuleEntry(IPluginEnvironment pluginEnvironment, IMenuService menuService) : base(pluginEnvironment, menuService)
		{
			m_PlugInScpiRootName = "DPHYTests";
			m_MenuEntryId = "DPHYConformanceTests";
			m_AssemblyName = "TelbeRen.DPhyConformanceTests";
			m_MainViewDisplayName = "MIPI D-PHY CTS";
			// The view model is named by its full type-name string, while the main model on the
			// last line is given directly as a Type.
			m_MainViewModelName = "TelbeRen.DPhyConformanceTests.UserInterface.DPhyMainViewModel";
			m_PlugInKind = "MIPI D-PHY CTS";
			m_PlugInIconKey = "EyeModeAveragePowerIconBrush";
			m_PlugInMainModelType = typeof (DPhyMainModel);
		}

		/// <summary>
		/// Builds three entries, each at version "1.0", one per license type (transportable,
		/// floating and 30-day trial), and reports them all in a single call.
		/// </summary>
		protected override void ReportLicenses(IPluginEnvironment pluginEnvironment)
		{
			var licenses = new List<ILicenseReporting>();
			//Add Perpetual License option    
			licenses.Add(new LicenseReporting("1.0", "DTA",
				"MIPI D-PHY Calibration, Conformance and Characterization Procedures for M819xA AWG, Transportable, Perpetual License", LicenseType.Transportable));
			//Add Floating License option
			licenses.Add(new LicenseReporting("1.0", "DNA",
				"MIPI D-PHY Calibration, Conformance and Characterization Procedures for M819xA AWG, Network/Floating, Perpetual License", LicenseType.Floating));
			//Add 30 Trial License option
			licenses.Add(new LicenseReporting("1.0", "DDA",
				"MIPI D-PHY Calibration, Conformance and Characterization Procedures for M819xA AWG, 30 Day Trial License", LicenseType.Trial30Day));

			// Report the licenses to instrument manager
			pluginEnvironment.ReportLicenses("M8085A", "DTA", licenses, true);
		}
	}
}
