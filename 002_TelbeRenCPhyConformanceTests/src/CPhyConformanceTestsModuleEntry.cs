/*
 * Registers the MIPI C-PHY conformance plug-in as a Prism MEF module. The importing constructor
 * gets the plug-in environment and menu service, passes them to PlugInModuleEntry, and then fills
 * the base fields: SCPI root, menu id, assembly, main view name, view model type name, plug-in
 * kind, icon and main model type. ReportLicenses builds the license options the plug-in offers and
 * hands them to the environment.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Presentation.Shell;
using TelbeRen.ConformanceTestsPlugInFramework;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace TelbeRen.CPhyConformanceTests
{
	[ModuleExport(typeof(CPhyConformanceTestsModuleEntry))]
	public class CPhyConformanceTestsModuleEntry : PlugInModuleEntry
	{
		[ImportingConstructor]
		public CPhyConformanceTestsModuleEntry(IPluginEnvironment pluginEnvironment, IMenuService menuService) : base(pluginEnvironment, menuService)
		{
			// These base fields are set after the base constructor has run, so they hold their
			// C-PHY values only once this constructor body has finished.
			m_PlugInScpiRootName = "CPHYTests";
			m_MenuEntryId = "CPHYConformanceTests";
			m_AssemblyName = "TelbeRen.CPhyConformanceTests";
			m_MainViewDisplayName = "MIPI C-PHY CTS";
			// Equals the namespace-qualified name of CPhyMainViewModel as it is declared.
			m_MainViewModelName = "TelbeRen.CPhyConformanceTests.UserInterface.CPhyMainViewModel";
			m_PlugInKind = "MIPI C-PHY CTS";
			m_PlugInIconKey = "EyeModeAveragePowerIconBrush";
			m_PlugInMainModelType = typeof (CPhyMainModel);
		}

		protected override void ReportLicenses(IPluginEnvironment pluginEnvironment)
		{
			// Three options for the same procedures, each at "1.0": transportable ("CTA"),
			// network/floating ("CNA") and a 30-day trial ("CDA").
			var licenses = new List<ILicenseReporting>();
			//Add Perpetual License option    
			licenses.Add(new LicenseReporting("1.0", "CTA",
				"MIPI C-PHY Calibration, Conformance and Characterization Procedures for M819xA AWG, Transportable, Perpetual License", LicenseType.Transportable));
			//Add Floating License option
			licenses.Add(new LicenseReporting("1.0", "CNA",
				"MIPI C-PHY Calibration, Conformance and Characterization Procedures for M819xA AWG, Network/Floating, Perpetual License", LicenseType.Floating));
			//Add 30 Trial License option
			licenses.Add(new LicenseReporting("1.0", "CDA",
				"MIPI C-PHY Calibration, Conformance and Characterization Procedures for M819xA AWG, 30 Day Trial License", LicenseType.Trial30Day));

			// Report the licenses to instrument manager
			pluginEnvironment.ReportLicenses("M8085A", "CTA", licenses, true);
		}
	}
}
