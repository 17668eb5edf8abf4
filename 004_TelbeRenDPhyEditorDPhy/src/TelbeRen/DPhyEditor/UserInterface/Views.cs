namespace TelbeRen.DPhyEditor.UserInterface
{
    /// <summary>
    /// URIs for various prism regions.
    /// </summary>
    static class Views
    {
        /// <summary>
        /// The URI name for the Parameters window.
        /// </summary>
        public const string Parameters = "ParametersWindow";
        /// <summary>
        /// Title and description shown for the Parameters panel, kept beside its region name.
        /// </summary>
        public const string ParametersViewTitle = "Parameters";
        public const string ParametersViewDescription = "System Parameters";
        /// <summary>
        /// Region name for the settings panel.
        /// </summary>
        public const string SettingsView = "SettingsPanel"; 
    }
}
