// Stands in for the host's instrument state core behind the API's IPublicStateCoreProvider (not
// served). It is built from a component definition: <MAL><Type ClassName Assembly/></MAL> names the
// module abstraction layer, and each <ComponentTemplates><General identifier template/> names a
// component template (a file or resource, or a HAL element inside General) whose identifier is the
// group of its properties. A template's <Properties><Property> elements become the properties (a
// General may give another location than the model's). The elements in the template's
// <BehaviourDefinition> collections (EvalHandler, HardwareDriver, CommandAction, LimitHandler, each
// with Name, ExecutionOrder and <Type ClassName AssemblyName/>) become the state handlers.
// Every command runs as one transaction: after its writes, the handlers attached to changed
// properties run (limit handlers, eval handlers, hardware drivers, each by its execution order,
// each once), and again for what they changed. A command action runs when its command (from
// GetCommandActionCommand) is executed. Commands run one at a time when
// queued or posted; a cancel command runs at once and cancels the running command.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.Logging;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    public class InstrumentStateCore : IPublicStateCoreProvider, IPropertyProxyProvider, ICommandExecution, ICommandQueue,
        ICommandFactory, IClientTracking, ICommandActionLookup
    {
        public const int DefinitionNotFoundCode = 58100;
        public const int PropertyNotFoundCode = 58101;
        public const int UnknownClientCode = 58102;
        public const int UnknownCommandCode = 58104;
        public const int ReadOnlyCode = -221;
        public const int OutOfRangeCode = -222;
        public const int IllegalValueCode = -224;

        private class Transaction
        {
            public StateCoreTransactionMode Mode;
            public HashSet<StateProperty> Changed = new HashSet<StateProperty>();
            public HashSet<StateProperty> Next = new HashSet<StateProperty>();
            public HashSet<GroupHandler> Ran = new HashSet<GroupHandler>();
        }

        private readonly IPluginEnvironment m_Environment;
        private readonly ILogger m_Logger;
        private readonly string m_Location;
        private readonly object m_ExecutionLock = new object();
        private readonly List<StateProperty> m_Properties = new List<StateProperty>();
        private readonly Dictionary<XElement, StateProperty> m_PropertiesByElement = new Dictionary<XElement, StateProperty>();
        private readonly Dictionary<StateProperty, PropertyProxy> m_Proxies = new Dictionary<StateProperty, PropertyProxy>();
        private readonly List<GroupHandler> m_Handlers = new List<GroupHandler>();
        private readonly Dictionary<string, Guid> m_Clients = new Dictionary<string, Guid>();
        private readonly HashSet<StateProperty> m_Pending = new HashSet<StateProperty>();
        private Transaction m_Transaction;
        private volatile ICommandBase m_ActiveCommand;
        private object m_ModuleAbstractionLayer;

        public InstrumentStateCore(IPluginEnvironment environment, ILogger logger, string location)
        {
            m_Environment = environment;
            m_Logger = logger;
            m_Location = location;
        }

        public ILogger Logger
        {
            get { return m_Logger; }
        }

        /// <summary>
        /// When set, a setting of a property that the definition does not hold adds the property,
        /// of the type of the value set (a plain plug-in that keeps what it is given).
        /// </summary>
        public bool KeepsAnyProperty { get; set; }

        #region Definition

        /// <summary>
        /// Text of a resource of the named assembly: a manifest resource ending in the name (or the
        /// name plus ".xml"), or a string entry of that name in one of its .resources.
        /// </summary>
        public static string ReadResourceText(string assemblyName, string name)
        {
            Assembly assembly;
            try
            {
                assembly = Assembly.Load(assemblyName);
            }
            catch (Exception e) when (e is IOException || e is ArgumentException)
            {
                return null;
            }
            foreach (string resource in assembly.GetManifestResourceNames())
            {
                if (resource == name || resource.EndsWith("." + name) || resource.EndsWith("." + name + ".xml"))
                {
                    using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
                        return reader.ReadToEnd();
                }
            }
            foreach (string resource in assembly.GetManifestResourceNames().Where(r => r.EndsWith(".resources")))
            {
                using (ResourceReader reader = new ResourceReader(assembly.GetManifestResourceStream(resource)))
                {
                    foreach (DictionaryEntry entry in reader)
                    {
                        if ((string)entry.Key == name && entry.Value is string) return (string)entry.Value;
                    }
                }
            }
            return null;
        }

        public static XDocument ReadDefinitionResource(string assemblyName, string name)
        {
            string text = string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(name) ? null : ReadResourceText(assemblyName, name);
            return text == null ? null : XDocument.Parse(text);
        }

        private static XElement Child(XElement element, string localName)
        {
            return element == null ? null : element.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
        }

        private static object CreateInstance(XElement type, IExecutionState state)
        {
            string className = (string)type.Attribute("ClassName");
            string assemblyName = (string)type.Attribute("AssemblyName") ?? (string)type.Attribute("Assembly");
            try
            {
                return Activator.CreateInstance(Assembly.Load(assemblyName).GetType(className, true), true);
            }
            catch (Exception e) when (e is IOException || e is TypeLoadException || e is ArgumentException || e is MissingMethodException || e is TargetInvocationException)
            {
                state.Append(-300, DefinitionNotFoundCode, "Cannot create " + className + " of " + assemblyName + ": " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// The module abstraction layer the definition names, or null when it names none.
        /// </summary>
        public PluginApplicationModuleAbstractionLayer CreateModuleAbstractionLayer(XDocument definition, IExecutionState state)
        {
            XElement type = Child(Child(definition.Root, "MAL"), "Type");
            m_ModuleAbstractionLayer = type == null ? null : CreateInstance(type, state);
            return m_ModuleAbstractionLayer as PluginApplicationModuleAbstractionLayer;
        }

        /// <summary>
        /// Builds properties and handlers from the definition's templates (or from the definition
        /// itself when it is a template), then initializes the handlers' behaviours.
        /// </summary>
        public IExecutionState Load(XDocument definition, Func<string, XDocument> readTemplate)
        {
            IExecutionState state = ExecutionState.Ok();
            List<KeyValuePair<GroupHandler, XElement>> created = new List<KeyValuePair<GroupHandler, XElement>>();
            if (definition.Root.Name.LocalName == "HAL")
            {
                LoadTemplate(definition.Root, m_Location, (string)definition.Root.Attribute("Name"), created, state);
            }
            foreach (XElement general in definition.Root.Elements().Where(e => e.Name.LocalName == "ComponentTemplates").Elements())
            {
                string template = (string)general.Attribute("template");
                XElement hal = Child(general, "HAL");
                if (hal == null && template != null)
                {
                    XDocument document = readTemplate(template);
                    hal = document == null ? null : document.Root;
                }
                if (hal == null)
                {
                    state.Append(-300, DefinitionNotFoundCode, "Component template " + template + " not found.");
                    continue;
                }
                LoadTemplate(hal, (string)general.Attribute("location") ?? m_Location, (string)general.Attribute("identifier"), created, state);
            }
            foreach (KeyValuePair<GroupHandler, XElement> handler in created)
            {
                state.Append(handler.Key.InitializeBehaviour(handler.Value, handler.Value.Name.Namespace));
            }
            return state;
        }

        private void LoadTemplate(XElement hal, string location, string group, List<KeyValuePair<GroupHandler, XElement>> created, IExecutionState state)
        {
            foreach (XElement element in hal.Elements().Where(e => e.Name.LocalName == "Properties").Elements().Where(e => e.Name.LocalName == "Property"))
            {
                StateProperty property = new StateProperty(element, location, group);
                m_Properties.Add(property);
                m_PropertiesByElement.Add(element, property);
            }
            foreach (XElement element in hal.Elements().Where(e => e.Name.LocalName == "BehaviourDefinition").Elements().Elements())
            {
                BehaviourKind kind;
                XElement type = Child(element, "Type");
                if (!Enum.TryParse(element.Name.LocalName, out kind) || type == null)
                {
                    state.Append(-300, DefinitionNotFoundCode, "Unknown behaviour " + element.Name.LocalName + ".");
                    continue;
                }
                object behaviour = CreateInstance(type, state);
                if (behaviour == null) continue;
                XElement nameElement = Child(element, "Name");
                XElement orderElement = Child(element, "ExecutionOrder");
                int order;
                GroupHandler handler = new GroupHandler(this, kind, nameElement != null ? nameElement.Value.Trim() : (string)type.Attribute("ClassName"),
                    orderElement != null && int.TryParse(orderElement.Value, out order) ? order : 0, location, behaviour);
                m_Handlers.Add(handler);
                created.Add(new KeyValuePair<GroupHandler, XElement>(handler, element));
            }
        }

        #endregion

        #region Properties

        internal StateProperty FindProperty(string location, string group, string functionalBlock, string name)
        {
            return m_Properties.FirstOrDefault(p => p.Matches(location, group, functionalBlock, name));
        }

        internal List<StateProperty> FindProperties(string location, string functionalBlockRegex, string nameRegex)
        {
            // The location may also be a pattern of location.group; a null pattern matches any.
            return m_Properties.Where(p => (p.Matches(location, null, null, null) || Regex.IsMatch(p.Location + "." + p.Group, "^(?:" + location + ")$"))
                && Regex.IsMatch(p.FunctionalBlock ?? "", "^(?:" + (functionalBlockRegex ?? ".*") + ")$")
                && Regex.IsMatch(p.Name ?? "", "^(?:" + (nameRegex ?? ".*") + ")$")).ToList();
        }

        internal StateProperty Property(XElement element)
        {
            StateProperty property;
            if (element == null || !m_PropertiesByElement.TryGetValue(element, out property))
            {
                throw new ArgumentException("The element is no property of this instrument state.", "element");
            }
            return property;
        }

        private StateProperty Resolve(PropertySetting setting)
        {
            StateProperty property;
            if (setting.PpnEntry != null)
            {
                return m_PropertiesByElement.TryGetValue(setting.PpnEntry, out property) ? property : null;
            }
            property = FindProperty(setting.Location, setting.Group, setting.FunctionalBlock, setting.Name);
            if (property != null) setting.PpnEntry = property.Element;
            return property;
        }

        private StateProperty AddProperty(PropertySetting setting)
        {
            XElement element = new XElement("Property", new XElement("FunctionalBlock", setting.FunctionalBlock), new XElement("Name", setting.Name),
                new XElement("Value", new XAttribute("type", setting.Value == null ? "System.String" : setting.Value.GetType().FullName)));
            StateProperty property = new StateProperty(element, m_Location, setting.Group);
            m_Properties.Add(property);
            m_PropertiesByElement.Add(element, property);
            setting.PpnEntry = element;
            return property;
        }

        internal object ReadValue(StateProperty property, PropertyReadingType readingType)
        {
            lock (property) return readingType == PropertyReadingType.Default ? property.Default : property.Value;
        }

        /// <summary>
        /// Writes a value converted to the property's type. Writes of commands (checked) are refused
        /// for read-only properties and for numbers outside the limits. The change joins the running
        /// transaction, or waits for the next one.
        /// </summary>
        internal IExecutionState WriteValue(StateProperty property, object value, bool check)
        {
            IExecutionState state = ExecutionState.Ok();
            object converted;
            if (!StateProperty.TryConvert(value, property.ValueType, out converted))
            {
                state.Append(IllegalValueCode, IllegalValueCode, "Illegal value " + value + " for " + property.FullName + ".");
                return state;
            }
            if (check && property.ReadOnly)
            {
                state.Append(ReadOnlyCode, ReadOnlyCode, property.FullName + " is read-only.");
                return state;
            }
            if (check && converted != null && !converted.GetType().IsEnum && converted is IConvertible && !(converted is string) && !(converted is bool))
            {
                double number = Convert.ToDouble(converted, System.Globalization.CultureInfo.InvariantCulture);
                GroupHandler limits = m_Handlers.FirstOrDefault(h => h.Kind == BehaviourKind.LimitHandler && h.Limits.Property == property && h.Limits.HasRanges);
                bool allowed = limits != null ? limits.Limits.Allows(number)
                    : (!property.Minimum.HasValue || number >= property.Minimum.Value) && (!property.Maximum.HasValue || number <= property.Maximum.Value);
                if (!allowed)
                {
                    state.Append(OutOfRangeCode, OutOfRangeCode, "Value " + value + " out of range for " + property.FullName + ".");
                    return state;
                }
            }
            lock (property)
            {
                property.LastValue = property.Value;
                property.Value = converted;
            }
            MakePending(property);
            return state;
        }

        internal void MakePending(StateProperty property)
        {
            lock (m_Pending)
            {
                Transaction transaction = m_Transaction;
                if (transaction != null)
                {
                    transaction.Changed.Add(property);
                    transaction.Next.Add(property);
                }
                else
                {
                    m_Pending.Add(property);
                }
            }
        }

        internal bool IsChanged(StateProperty property)
        {
            lock (m_Pending)
            {
                Transaction transaction = m_Transaction;
                return transaction != null && transaction.Changed.Contains(property);
            }
        }

        internal StateCoreTransactionMode ExecutionMode
        {
            get
            {
                Transaction transaction = m_Transaction;
                return transaction == null ? StateCoreTransactionMode.Normal : transaction.Mode;
            }
        }

        internal object GetModuleAbstractionLayer(string location)
        {
            bool matches = location == null || m_Location == null || location == m_Location || location.StartsWith(m_Location + ".");
            return matches ? m_ModuleAbstractionLayer : null;
        }

        #endregion

        #region Execution

        /// <summary>
        /// Executes a command as one transaction, or as part of the running one when a handler
        /// executes it.
        /// </summary>
        public IExecutionState Execute(ICommandBase command)
        {
            ICommandCancelOverlappedCommand cancel = command as ICommandCancelOverlappedCommand;
            if (cancel != null)
            {
                return Cancel(cancel);
            }
            lock (m_ExecutionLock)
            {
                IExecutionState state = ExecutionState.Ok();
                bool outer = m_Transaction == null;
                if (outer)
                {
                    lock (m_Pending)
                    {
                        m_Transaction = new Transaction();
                        m_Transaction.Mode = command is ICommandSetToDefault ? StateCoreTransactionMode.Default_Values : StateCoreTransactionMode.Normal;
                        m_Transaction.Changed.UnionWith(m_Pending);
                        m_Transaction.Next.UnionWith(m_Pending);
                        m_Pending.Clear();
                    }
                    m_ActiveCommand = command;
                }
                try
                {
                    state.Append(Run(command));
                    if (outer) state.Append(ResolveChanges());
                }
                catch (Exception e)
                {
                    state.Append(-300, GroupHandler.BehaviourFailedCode, e.Message);
                }
                finally
                {
                    if (outer)
                    {
                        lock (m_Pending) m_Transaction = null;
                        m_ActiveCommand = null;
                    }
                }
                return state;
            }
        }

        private IExecutionState Run(ICommandBase command)
        {
            IExecutionState state = ExecutionState.Ok();
            ICommandSetProperty set = command as ICommandSetProperty;
            ICommandGetProperty get = command as ICommandGetProperty;
            CommandActionCommand action = command as CommandActionCommand;
            CustomCommandBase custom = command as CustomCommandBase;
            if (set != null)
            {
                foreach (PropertySetting setting in set.ChangeSet)
                {
                    StateProperty property = Resolve(setting) ?? (KeepsAnyProperty ? AddProperty(setting) : null);
                    if (property == null) state.Append(-300, PropertyNotFoundCode, "Property " + setting.FunctionalBlock + "." + setting.Name + " not found.");
                    else state.Append(WriteValue(property, setting.Value, true));
                }
            }
            else if (get != null)
            {
                foreach (PropertyReading reading in get.QuerySet)
                {
                    StateProperty property = Resolve(reading);
                    if (property == null) state.Append(-300, PropertyNotFoundCode, "Property " + reading.FunctionalBlock + "." + reading.Name + " not found.");
                    else reading.Value = ReadValue(property, reading.ReadingType);
                }
            }
            else if (command is ICommandSetToDefault)
            {
                foreach (StateProperty property in m_Properties)
                {
                    state.Append(WriteValue(property, property.Default, false));
                }
            }
            else if (action != null)
            {
                m_Transaction.Ran.Add(action.Handler);
                state.Append(action.Handler.Go());
            }
            else if (custom != null)
            {
                state.Append(custom.Go());
            }
            else
            {
                state.Append(-300, UnknownCommandCode, "Command " + command + " is not supported.");
            }
            return state;
        }

        /// <summary>
        /// Runs the handlers attached to the changed properties, round after round, until nothing
        /// new changed; each handler runs at most once in a transaction.
        /// </summary>
        private IExecutionState ResolveChanges()
        {
            IExecutionState state = ExecutionState.Ok();
            while (true)
            {
                List<StateProperty> round;
                lock (m_Pending)
                {
                    round = m_Transaction.Next.ToList();
                    m_Transaction.Next.Clear();
                }
                if (round.Count == 0) return state;
                foreach (GroupHandler handler in m_Handlers.Where(h => h.Kind != BehaviourKind.CommandAction && !m_Transaction.Ran.Contains(h) && h.IsAttachedToAny(round))
                    .OrderBy(h => h.Kind).ThenBy(h => h.Order).ToList())
                {
                    m_Transaction.Ran.Add(handler);
                    state.Append(handler.Go());
                }
            }
        }

        private IExecutionState Cancel(ICommandCancelOverlappedCommand cancel)
        {
            ICommandBase active = m_ActiveCommand;
            if (cancel.AbortActiveCommandExecution && active != null)
            {
                IOverlappedCommand overlapped = active as IOverlappedCommand;
                CommandActionCommand action = active as CommandActionCommand;
                IAbortableCommandActionBehavior abortable = action == null ? null : action.Handler.Behaviour as IAbortableCommandActionBehavior;
                if (overlapped != null) overlapped.Cancel();
                if (abortable != null) abortable.Cancel();
            }
            return ExecutionState.Ok();
        }

        #endregion

        #region IPublicStateCoreProvider and its parts

        public IPropertyProxyProvider PropertyProxies
        {
            get { return this; }
        }

        public ICommandExecution CommandExecution
        {
            get { return this; }
        }

        public ICommandActionLookup CommandActionHandler
        {
            get { return this; }
        }

        public IClientTracking Clients
        {
            get { return this; }
        }

        public ICommandQueue CommandQ
        {
            get { return this; }
        }

        public ICommandFactory CommandFactory
        {
            get { return this; }
        }

        public IList<IPropertyProxy> GetPropertyProxiesByFullName(string fullNameRegex)
        {
            lock (m_Proxies)
            {
                List<IPropertyProxy> proxies = new List<IPropertyProxy>();
                foreach (StateProperty property in m_Properties.Where(p => Regex.IsMatch(p.FullName, fullNameRegex)))
                {
                    PropertyProxy proxy;
                    if (!m_Proxies.TryGetValue(property, out proxy)) m_Proxies[property] = proxy = new PropertyProxy(this, property);
                    proxies.Add(proxy);
                }
                return proxies;
            }
        }

        public T GetCommand<T>() where T : class, ICommandBase
        {
            foreach (ICommandBase command in new ICommandBase[] { new SetPropertyCommand(), new GetPropertyCommand(), new SetToDefaultCommand(), new CancelOverlappedCommand() })
            {
                if (command is T) return (T)command;
            }
            throw new NotSupportedException("The instrument state makes no command " + typeof(T).Name + ".");
        }

        public void Enqueue(Guid ticket, ICommandBase command, CommandExecutionSynchronization synchronization)
        {
            bool known;
            lock (m_Clients) known = m_Clients.ContainsValue(ticket);
            synchronization.Complete(known ? Execute(command) : new ExecutionState(-300, UnknownClientCode, "No client with ticket " + ticket + "."));
        }

        public IReadOnlyDictionary<string, ICommandBase> GetCommandActionCommand(string location, string group, string functionalBlock, string name)
        {
            Dictionary<string, ICommandBase> commands = new Dictionary<string, ICommandBase>();
            foreach (StateProperty property in m_Properties.Where(p => p.Matches(location, group, functionalBlock, name)))
            {
                foreach (GroupHandler handler in m_Handlers.Where(h => h.Kind == BehaviourKind.CommandAction && h.IsAttachedTo(property)))
                {
                    if (!commands.ContainsKey(handler.Name)) commands.Add(handler.Name, new CommandActionCommand(handler));
                }
            }
            return new ReadOnlyDictionary<string, ICommandBase>(commands);
        }

        public IExecutionState RegisterClient(string name)
        {
            lock (m_Clients)
            {
                if (m_Clients.ContainsKey(name)) return new ExecutionState(-300, UnknownClientCode, "Client " + name + " is already registered.");
                m_Clients.Add(name, Guid.NewGuid());
                return ExecutionState.Ok();
            }
        }

        public Guid GetTicket(string name)
        {
            Guid ticket;
            lock (m_Clients) return m_Clients.TryGetValue(name, out ticket) ? ticket : Guid.Empty;
        }

        public IExecutionState UnregisterClient(Guid ticket)
        {
            lock (m_Clients)
            {
                string name = m_Clients.FirstOrDefault(c => c.Value == ticket).Key;
                if (name == null) return new ExecutionState(-300, UnknownClientCode, "No client with ticket " + ticket + ".");
                m_Clients.Remove(name);
                return ExecutionState.Ok();
            }
        }

        #endregion
    }
}
