namespace TelbeRen.DPhyConformanceTests.UserInterface
{
    /// <summary>
    /// Static class for naming the view associated with this <see cref="ConformanceApplication{T}"/>.
    /// </summary>
    internal static class ToolViews
    {
        #region Public Fields

        /// <summary>
        /// The name of the view to use for the <see cref="UI.ToolViewModelBase"/>
        /// </summary>
        public const string History = "HistoryView";

        /// <summary>
        /// The name of the view to use for the <see cref="UI.ToolViewModelBase"/>
        /// </summary>
        public const string ParametersView = "ParametersView";

        /// <summary>
        /// The name of the view to use for the <see cref="UI.ToolViewModelBase"/>
        /// </summary>
        public const string LoggerView = "LoggerView";

        #endregion
    }
}
