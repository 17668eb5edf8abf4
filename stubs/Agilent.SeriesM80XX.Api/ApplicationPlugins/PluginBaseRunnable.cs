// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.PluginBaseRunnable (not
// served): base of models that run a measurement. Start runs the runnable module abstraction
// layer on a thread of its own: DoInit, DoStep while it asks again (after the time it asks for),
// DoEnd and AfterEnd. RunStatus is Running meanwhile and ends Complete, Failed or Aborted, with
// Progress at exactly 1.0. With copy to history on, each finished run's saved state is added to
// the model's history.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.Errors.Plugin;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public abstract class PluginBaseRunnable : PluginBase, IRunnable
    {
        private volatile RunStatus m_RunStatus = RunStatus.Idle;
        private double m_Progress;
        private bool m_CopyToHistory;
        private volatile bool m_StopRequested;
        private ManualResetEvent m_AbortEvent;
        private Thread m_RunThread;

        public virtual bool IsBreakContinuePossible
        {
            get { return false; }
        }

        public RunStatus RunStatus
        {
            get { return m_RunStatus; }
            set
            {
                m_RunStatus = value;
                OnPropertyChanged("RunStatus");
            }
        }

        public double Progress
        {
            get { return Interlocked.CompareExchange(ref m_Progress, 0, 0); }
            set
            {
                Interlocked.Exchange(ref m_Progress, value);
                OnPropertyChanged("Progress");
            }
        }

        public IExecutionState EnableCopyToHistory(bool enable)
        {
            m_CopyToHistory = enable;
            return ExecutionState.Ok();
        }

        public override IExecutionState ResetMeasurement()
        {
            if (m_RunStatus == RunStatus.Running || m_RunStatus == RunStatus.Stopping) return Measurement.InvalidRunnableOperation();
            Progress = 0;
            RunStatus = RunStatus.Idle;
            return ExecutionState.Ok();
        }

        public IExecutionState Start()
        {
            PluginApplicationModuleAbstractionLayerRunnable layer = PluginApplicationModuleAbstractionLayer as PluginApplicationModuleAbstractionLayerRunnable;
            if (layer == null || m_RunStatus == RunStatus.Running || m_RunStatus == RunStatus.Stopping)
            {
                return Measurement.InvalidRunnableOperation();
            }
            m_StopRequested = false;
            m_AbortEvent = new ManualResetEvent(false);
            Progress = 0;
            RunStatus = RunStatus.Running;
            m_RunThread = new Thread(() => Run(layer, m_AbortEvent)) { IsBackground = true, Name = IdName + " run" };
            m_RunThread.Start();
            return ExecutionState.Ok();
        }

        public void Stop()
        {
            if (m_RunStatus != RunStatus.Running) return;
            m_StopRequested = true;
            RunStatus = RunStatus.Stopping;
            m_AbortEvent.Set();
        }

        private void Run(PluginApplicationModuleAbstractionLayerRunnable layer, ManualResetEvent abortEvent)
        {
            IExecutionState state = ExecutionState.Ok();
            try
            {
                TimeSpan next;
                bool again;
                Stopwatch clock = Stopwatch.StartNew();
                state.Append(layer.DoInit(out next, out again, abortEvent, new List<string>()));
                if (state.IsOk)
                {
                    while (again && state.IsOk && !m_StopRequested)
                    {
                        if (abortEvent.WaitOne(next)) break;
                        double progress;
                        state.Append(layer.DoStep(clock.Elapsed, out next, out again, out progress));
                        Progress = progress;
                    }
                    state.Append(layer.DoEnd());
                    state.Append(layer.AfterEnd());
                }
            }
            catch (Exception e)
            {
                state.Append(-300, Measurement.InvalidRunnableOperationCode, e.Message);
            }
            Logger.Error(state);
            Progress = 1.0;
            RunStatus = m_StopRequested ? RunStatus.Aborted : state.IsOk ? RunStatus.Complete : RunStatus.Failed;
            PluginAdministration administration = Environment == null ? null : Environment.PluginAdministration as PluginAdministration;
            if (m_CopyToHistory && administration != null)
            {
                administration.AddHistory(this, SavePluginModel());
            }
        }
    }
}
