namespace TelbeRen.DPhyConformanceTests {
	/// <summary>
	/// The common constants definitions in the package.
	/// </summary>
	public static class DPhyConformanceTestsConstants {
		/// <summary>
		/// The name of assembly.
		/// </summary>
		public const string AssemblyName = "TelbeRen.DPhyConformanceTests";

		/// <summary>
		/// The name of main view model.
		/// </summary>
		public const string MainViewModelName = "TelbeRen.DPhyConformanceTests.UserInterface.DPhyMainViewModel";

		/// <summary>
		/// The name of main view.
		/// </summary>
		public const string MainViewName = "TelbeRen.DPhyConformanceTests.UserInterface.DPhyMainView";

		/// <summary>
		/// The display name for the Main View.
		/// </summary>
		public const string MainViewDisplayName = "MIPI D-PHY CTS";

		/// <summary>
		/// Kept identical to the display name. The view model export uses it to resolve its plug-in
		/// model, so it must match the kind the model registers.
		/// </summary>
		public const string PluginKind = "MIPI D-PHY CTS";

		/// <summary>
		/// A resource key taken from the host; its name says nothing about what this plug-in
		/// measures.
		/// </summary>
		public const string MainViewIconKey = "EyeModeAveragePowerIconBrush";

		/// <summary>
		/// Help map name used by the view's ContextSensitiveHelp attribute.
		/// </summary>
		public const string HelpMapFileName = "DPhyConformanceTests";
	}
}
