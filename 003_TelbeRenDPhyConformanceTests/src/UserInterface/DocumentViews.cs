namespace TelbeRen.DPhyConformanceTests.UserInterface
{
    /// <summary>
    /// Class that contains Strings describing the Document Views. <see cref="UI.DocumentViewModelBase"/>
    /// </summary>
    internal static class DocumentViews
    {
        #region Public Fields

        /// <summary>
        /// The name of the view to use for the <see cref="UI.DocumentViewModelBase"/>.
        /// </summary>
        public const string Configure = "Configure";

        /// <summary>
        /// The name of the view to use for the <see cref="UI.DocumentViewModelBase"/>.
        /// </summary>
        public const string PrimaryChart = "PrimaryChart";

        /// <summary>
        /// The name of the view to use for the <see cref="UI.DocumentViewModelBase"/>.
        /// </summary>
        public const string SecondaryChart = "SecondaryChart";

        /// <summary>
        /// The name of the view to use for the <see cref="UI.DocumentViewModelBase"/>.
        /// </summary>
        public const string Diagram = "Diagram";

        /// <summary>
        /// The name of the view to use for the <see cref="UI.DocumentViewModelBase"/>.
        /// </summary>
        public const string PrimaryTableData = "PrimaryTableData";
        /// <summary>
        /// The name of the view to use for the <see cref="UI.DocumentViewModelBase"/>.
        /// </summary>
        public const string SecondaryTableData = "SecondaryTableData";
        #endregion
    }
}
