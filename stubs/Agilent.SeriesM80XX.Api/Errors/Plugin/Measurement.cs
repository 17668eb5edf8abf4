// Stands in for the host API's Agilent.SeriesM80XX.Api.Errors.Plugin.Measurement (not served): the
// error a runnable reports for an operation it cannot do in its present state.
namespace Agilent.SeriesM80XX.Api.Errors.Plugin
{
    public static class Measurement
    {
        public const int Severity = -300;
        public const int InvalidRunnableOperationCode = 59101;

        public static IExecutionState InvalidRunnableOperation()
        {
            return new ExecutionState(Severity, InvalidRunnableOperationCode, "Invalid runnable operation.");
        }
    }
}
