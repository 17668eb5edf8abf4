// Stands in for the instrument host's "C-Phy Frame Generator" plug-in model (Agilent.SeriesM80XX.Mipi.CPhy, not
// served and in no part) as a plain plug-in: its state core keeps every property set on it, its command actions
// (trigger sequence start, calibrate) are accepted, and generating the frames takes no time: Start runs it with
// Progress 1.0 until Stop. A host offers it once the kind is registered:
// RegisterPluginKind("C-Phy Frame Generator", typeof(FrameGeneratorModel), null).
using System.Collections.Generic;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace Agilent.SeriesM80XX.Mipi.CPhy
{
    public class FrameGeneratorModel : PluginBase, IHasPublicStateCore, IPublicStateCoreProvider, ICommandActionLookup, IRunnable
    {
        private class AcceptedCommand : CustomCommandBase
        {
            public override IExecutionState Go()
            {
                return ExecutionState.Ok();
            }
        }

        private InstrumentStateCore m_StateCore;

        public override IExecutionState Initialize(IPluginEnvironment environment, string idName)
        {
            m_StateCore = new InstrumentStateCore(environment, Logger, null) { KeepsAnyProperty = true };
            return base.Initialize(environment, idName);
        }

        IPublicStateCoreProvider IHasPublicStateCore.PublicStateCore
        {
            get { return this; }
        }

        public IPropertyProxyProvider PropertyProxies
        {
            get { return m_StateCore.PropertyProxies; }
        }

        public ICommandExecution CommandExecution
        {
            get { return m_StateCore.CommandExecution; }
        }

        public ICommandActionLookup CommandActionHandler
        {
            get { return this; }
        }

        /// <summary>
        /// The plug-in's command actions, by their functional block and name.
        /// </summary>
        public IReadOnlyDictionary<string, ICommandBase> GetCommandActionCommand(string location, string group, string functionalBlock, string name)
        {
            Dictionary<string, ICommandBase> commands = new Dictionary<string, ICommandBase>();
            if (functionalBlock == "AWG Setup" && name == "TriggerSequenceStart") commands.Add("CPHY1.AWG Setup.TriggerSequenceStart", new AcceptedCommand());
            if (functionalBlock == "Calibration" && name == "Calibrate") commands.Add("CPHY1.Link.CalibrateCommand", new AcceptedCommand());
            return commands;
        }

        public RunStatus RunStatus { get; private set; }

        public double Progress { get; private set; }

        public IExecutionState Start()
        {
            Progress = 1.0;
            RunStatus = RunStatus.Running;
            return ExecutionState.Ok();
        }

        public void Stop()
        {
            RunStatus = RunStatus.Idle;
        }
    }
}
