/*
 * String names of the history, parameters and logger tool views.
 */
namespace TelbeRen.CPhyConformanceTests.UserInterface
{
    static class ToolViews
    {
        public const string History = "HistoryView";
        public const string ParametersView = "ParametersView";
        public const string LoggerView = "LoggerView";
    }
}
