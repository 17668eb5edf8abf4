// Stands in for the host API's
// Agilent.SeriesM80XX.Api.ApplicationPlugins.PluginApplicationModuleAbstractionLayerRunnable (not
// served): module abstraction layer of a runnable model; PluginBaseRunnable calls its steps.
using System;
using System.Collections.Generic;
using System.Threading;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public abstract class PluginApplicationModuleAbstractionLayerRunnable : PluginApplicationModuleAbstractionLayer
    {
        public abstract IExecutionState DoInit(out TimeSpan timeForNextCall, out bool again, ManualResetEvent abortEvent, IList<string> allPhysicalLocationsUsedByTheMeasurement);

        public abstract IExecutionState DoStep(TimeSpan timestamp, out TimeSpan timeForNextCall, out bool again, out double progress);

        public virtual IExecutionState DoEnd()
        {
            return ExecutionState.Ok();
        }

        public virtual IExecutionState AfterEnd()
        {
            return ExecutionState.Ok();
        }
    }
}
