// Stands in for the instrument host's plug-in administration behind
// Agilent.SeriesM80XX.Api.ApplicationPlugins.IPluginAdministration (not served): keeps the
// registered plug-in kinds, the models created of them, their registered clients (view models or
// unique names) and their run history.
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public class PluginAdministration : IPluginAdministration
    {
        public const int KindNotRegisteredCode = 58200;
        public const int ModelNotRegisteredCode = 58201;

        private readonly IPluginEnvironment m_Environment;
        private readonly Dictionary<string, Type> m_Kinds = new Dictionary<string, Type>();
        private readonly Dictionary<string, IPluginModel> m_Models = new Dictionary<string, IPluginModel>();
        private readonly Dictionary<IPluginModel, List<object>> m_Clients = new Dictionary<IPluginModel, List<object>>();
        private readonly Dictionary<IPluginModel, List<string>> m_History = new Dictionary<IPluginModel, List<string>>();

        public PluginAdministration(IPluginEnvironment environment)
        {
            m_Environment = environment;
        }

        private static string Key(string kind, string idName)
        {
            return kind + "/" + idName;
        }

        public IExecutionState RegisterPluginKind(string kind, Type model, string scpiRoot)
        {
            IExecutionState state = ExecutionState.Ok();
            lock (m_Kinds)
            {
                if (m_Kinds.ContainsKey(kind))
                {
                    state.Append(-300, KindNotRegisteredCode, "Plug-in kind " + kind + " is already registered.");
                }
                else
                {
                    m_Kinds.Add(kind, model);
                }
            }
            return state;
        }

        public ICollection<string> ListPluginKinds()
        {
            lock (m_Kinds) return m_Kinds.Keys.ToList();
        }

        public IPluginModel GetPluginModel(string kind, string idName)
        {
            IPluginModel model;
            lock (m_Models) m_Models.TryGetValue(Key(kind, idName), out model);
            return model;
        }

        /// <summary>
        /// Creates a model of a registered kind and initializes it with the environment and its id
        /// name. An unknown kind gives an error and no model.
        /// </summary>
        public IExecutionState CreateNewPluginModel(string kind, string idName, out IPluginModel model)
        {
            IExecutionState state = ExecutionState.Ok();
            model = null;
            Type type;
            lock (m_Kinds) m_Kinds.TryGetValue(kind, out type);
            if (type == null)
            {
                state.Append(-300, KindNotRegisteredCode, "Plug-in kind " + kind + " is not registered.");
                return state;
            }
            PluginBase created = (PluginBase)Activator.CreateInstance(type);
            state.Append(created.Initialize(m_Environment, idName));
            model = created;
            lock (m_Models) m_Models[Key(kind, idName)] = created;
            return state;
        }

        public IExecutionState Register(IPluginModel model, object client)
        {
            IExecutionState state = ExecutionState.Ok();
            if (model == null)
            {
                state.Append(-300, ModelNotRegisteredCode, "No plug-in model to register.");
                return state;
            }
            lock (m_Clients)
            {
                List<object> clients;
                if (!m_Clients.TryGetValue(model, out clients)) m_Clients[model] = clients = new List<object>();
                clients.Add(client);
            }
            return state;
        }

        public IExecutionState Unregister(IPluginModel model, object client)
        {
            IExecutionState state = ExecutionState.Ok();
            lock (m_Clients)
            {
                List<object> clients;
                if (model == null || !m_Clients.TryGetValue(model, out clients) || !clients.Remove(client))
                {
                    state.Append(-300, ModelNotRegisteredCode, "The client is not registered with this plug-in model.");
                }
            }
            return state;
        }

        /// <summary>
        /// Clients registered with a model.
        /// </summary>
        public IList<object> GetClients(IPluginModel model)
        {
            lock (m_Clients)
            {
                List<object> clients;
                return m_Clients.TryGetValue(model, out clients) ? clients.ToArray() : new object[0];
            }
        }

        /// <summary>
        /// Saved states of a model's finished runs.
        /// </summary>
        public IList<string> GetHistory(IPluginModel model)
        {
            lock (m_History)
            {
                List<string> history;
                return m_History.TryGetValue(model, out history) ? history.ToArray() : new string[0];
            }
        }

        internal void AddHistory(IPluginModel model, string savedState)
        {
            lock (m_History)
            {
                List<string> history;
                if (!m_History.TryGetValue(model, out history)) m_History[model] = history = new List<string>();
                history.Add(savedState);
            }
        }

        /// <summary>
        /// Drops the history of the model and of its child models.
        /// </summary>
        public void CloseAllHistory(IPluginModel model)
        {
            lock (m_History)
            {
                m_History.Remove(model);
                IPluginModelWithChildModels parent = model as IPluginModelWithChildModels;
                if (parent != null)
                {
                    foreach (IPluginChildModel child in parent.Children) m_History.Remove(child);
                }
            }
        }
    }
}
