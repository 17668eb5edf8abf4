/*
 * String names for six document views: a configuration view, primary and secondary charts, a
 * diagram, and primary and secondary data tables.
 */
namespace TelbeRen.CPhyConformanceTests.UserInterface
{
    static class DocumentViews
    {
        public const string Configure = "Configure";
        public const string PrimaryChart = "PrimaryChart";
        public const string SecondaryChart = "SecondaryChart";
        public const string Diagram = "Diagram";
        public const string PrimaryTableData = "PrimaryTableData";
        public const string SecondaryTableData = "SecondaryTableData";
    }
}
