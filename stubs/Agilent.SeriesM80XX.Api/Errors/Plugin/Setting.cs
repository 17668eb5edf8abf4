// Stands in for the host API's Agilent.SeriesM80XX.Api.Errors.Plugin.Setting (not served): the error
// a plug-in reports when recalling a saved setting failed.
namespace Agilent.SeriesM80XX.Api.Errors.Plugin
{
    public static class Setting
    {
        public const int Severity = -300;
        public const int RecallCode = 59100;

        public static IExecutionState ExceptionWhileRecallingSettingMightBeIncomplete(string setting, string message, string stackTrace)
        {
            return new ExecutionState(Severity, RecallCode,
                "Exception while recalling setting " + setting + ", the setting might be incomplete: " + message
                + System.Environment.NewLine + stackTrace);
        }
    }
}
