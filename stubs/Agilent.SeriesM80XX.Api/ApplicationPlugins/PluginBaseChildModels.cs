// Stands in for the host API's Agilent.SeriesM80XX.Api.ApplicationPlugins.PluginBaseChildModels (not
// served): base of models that are configured into child models. The model's own state is saved as
// its configuration, written and read by the derived model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.Utilities;

namespace Agilent.SeriesM80XX.Api.ApplicationPlugins
{
    public abstract class PluginBaseChildModels : PluginBase, IPluginModelWithChildModels
    {
        private readonly Dictionary<string, IPluginChildModel> m_ChildModels = new Dictionary<string, IPluginChildModel>();
        private readonly List<string> m_MessageLog = new List<string>();
        private IPluginChildModel m_SelectedChildModel;
        private string m_Kind;

        public event EventHandler SelectedChildModelChanged;

        public event EventHandler ConfigurationChanged;

        public IDictionary<string, IPluginChildModel> ChildModels
        {
            get { return m_ChildModels; }
        }

        public IEnumerable<IPluginChildModel> Children
        {
            get { return m_ChildModels.Values; }
        }

        public IList<string> MessageLog
        {
            get { return m_MessageLog; }
        }

        public string Kind
        {
            get { return m_Kind; }
        }

        public virtual bool HasSingleStep
        {
            get { return true; }
        }

        public IPluginChildModel SelectedChildModel
        {
            get { return m_SelectedChildModel; }
            set
            {
                if (ReferenceEquals(m_SelectedChildModel, value)) return;
                m_SelectedChildModel = value;
                EventHandler handler = SelectedChildModelChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        protected IExecutionState Initialize(IPluginEnvironment environment, bool createState, string kind, string idName, StorageSchema storageSchema)
        {
            m_Kind = kind;
            return base.Initialize(environment, idName);
        }

        public IExecutionState SelectChildModel(string idName)
        {
            IExecutionState state = ExecutionState.Ok();
            IPluginChildModel child;
            if (idName != null && m_ChildModels.TryGetValue(idName, out child))
            {
                SelectedChildModel = child;
            }
            else
            {
                state.Append(-300, PluginAdministration.ModelNotRegisteredCode, "No child model " + idName + ".");
            }
            return state;
        }

        /// <summary>
        /// Runs the derived configuration; when it succeeds the configuration is frozen and
        /// ConfigurationChanged raised.
        /// </summary>
        public IExecutionState Configure()
        {
            IExecutionState state = DoConfigure();
            if (state.IsOk)
            {
                DoFreezeConfiguration();
                EventHandler handler = ConfigurationChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
            else
            {
                foreach (ErrorEntry entry in state.ErrorMessages) m_MessageLog.Add(entry.Message);
            }
            return state;
        }

        protected abstract IExecutionState DoConfigure();

        protected abstract void DoFreezeConfiguration();

        protected abstract IExecutionState SerializeConfiguration(XmlWriter writer);

        protected abstract IExecutionState DeserializeConfiguration(XmlReader reader);

        protected internal override string SavePluginModel()
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("Configuration");
                SerializeConfiguration(writer);
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        protected internal override IExecutionState OpenPluginModel(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.ReadStartElement("Configuration");
                return DeserializeConfiguration(reader);
            }
        }

        public static IExecutionState SaveChildModel(IPluginChildModel child, out string xml)
        {
            IExecutionState state = ExecutionState.Ok();
            PluginBase model = child as PluginBase;
            xml = model == null ? null : model.SavePluginModel();
            if (model == null) state.Append(-300, PluginAdministration.ModelNotRegisteredCode, "The child model cannot be saved.");
            return state;
        }

        public IExecutionState OpenChildModel(IPluginChildModel child, string xml)
        {
            PluginBase model = child as PluginBase;
            if (model == null) return new ExecutionState(-300, PluginAdministration.ModelNotRegisteredCode, "The child model cannot be opened.");
            return model.OpenPluginModel(xml);
        }
    }
}
