// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.RunStatus (not served):
// state of a runnable model.
namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public enum RunStatus
    {
        Idle,
        Running,
        Stopping,
        Complete,
        Failed,
        Aborted
    }
}
