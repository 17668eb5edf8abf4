/*
 * Fixed identifiers for the C-PHY plug-in: its assembly name, the full type names of its main view
 * and view model, the display and kind strings, an icon brush key and the help-map file name.
 */
namespace TelbeRen.CPhyConformanceTests
{
    public static class CPhyConformanceTestsConstants
    {
        public const string AssemblyName = "TelbeRen.CPhyConformanceTests";
        public const string MainViewModelName = "TelbeRen.CPhyConformanceTests.UserInterface.CPhyMainViewModel";
        public const string MainViewName = "TelbeRen.CPhyConformanceTests.UserInterface.CPhyMainView";
        public const string MainViewDisplayName = "MIPI C-PHY CTS";
        public const string PluginKind = "MIPI C-PHY CTS";
        public const string MainViewIconKey = "EyeModeAveragePowerIconBrush";
        public const string HelpMapFileName = "CPhyConformanceTests";
    }
}
