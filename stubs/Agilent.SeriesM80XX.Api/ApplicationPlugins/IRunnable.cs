// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.IRunnable (not served): a
// model that runs a measurement.
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public interface IRunnable
    {
        RunStatus RunStatus { get; }

        double Progress { get; }

        IExecutionState Start();

        void Stop();
    }
}
