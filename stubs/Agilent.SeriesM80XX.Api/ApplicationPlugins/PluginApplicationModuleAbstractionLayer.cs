// Stands in for the host API's
// Agilent.SeriesM80XX.Api.ApplicationPlugins.PluginApplicationModuleAbstractionLayer (not served):
// base of a model's module abstraction layer, the part that talks to the hardware. Inventory holds
// what the plug-in shares between its state handlers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    /// <summary>
    /// Initialize stores the environment and a model-info callback and returns ok; ModelIdName
    /// calls that callback on every read and is null before Initialize.
    /// </summary>
    public abstract class PluginApplicationModuleAbstractionLayer : IDisposable
    {
        private readonly Dictionary<string, object> m_Inventory = new Dictionary<string, object>();
        private Func<PluginModelInfo> m_GetModelInfo;

        public event PropertyChangedEventHandler PropertyChanged;

        public IDictionary<string, object> Inventory
        {
            get { return m_Inventory; }
        }

        public IPluginEnvironment Environment { get; private set; }

        public string ModelIdName
        {
            get { return m_GetModelInfo == null ? null : m_GetModelInfo().IdName; }
        }

        public virtual IExecutionState Initialize(IPluginEnvironment environment, Func<PluginModelInfo> getModelInfo, object configurationContext)
        {
            Environment = environment;
            m_GetModelInfo = getModelInfo;
            return ExecutionState.Ok();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManagedResources)
        {
        }
    }
}
