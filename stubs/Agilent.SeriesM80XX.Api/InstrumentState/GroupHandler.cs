// Stands in for the host's state handler (not served) that the instrument state core creates for
// each behaviour of a component template. It serves every handler interface of the API; its kind
// (from the template) decides when its behaviour runs. It remembers the properties the behaviour
// attaches to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Agilent.SeriesM80XX.Api.Enums;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.Logging;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    internal class GroupHandler : IDependencyResolver, IHardwareDriver, ICommandActionHandler, IDynamicLimitHandler
    {
        public const int BehaviourFailedCode = 58103;

        private readonly InstrumentStateCore m_Core;
        private readonly HashSet<StateProperty> m_Attached = new HashSet<StateProperty>();
        private readonly DynamicLimits m_Limits = new DynamicLimits();
        private MethodInfo m_Initialize;
        private MethodInfo m_Go;

        public GroupHandler(InstrumentStateCore core, BehaviourKind kind, string name, int order, string location, object behaviour)
        {
            m_Core = core;
            Kind = kind;
            Name = name;
            Order = order;
            Location = location;
            Behaviour = behaviour;
            foreach (Type contract in behaviour.GetType().GetInterfaces())
            {
                if (contract.IsGenericType && contract.GetGenericTypeDefinition() == typeof(IGroupHandlerBehaviorProvider<>)
                    && contract.GetGenericArguments()[0].IsInstanceOfType(this))
                {
                    m_Initialize = contract.GetMethod("Initialize");
                    m_Go = contract.GetMethod("Go");
                }
            }
            if (m_Go == null && behaviour is IAbortableCommandActionBehavior)
            {
                m_Initialize = typeof(IAbortableCommandActionBehavior).GetMethod("Initialize");
                m_Go = typeof(IAbortableCommandActionBehavior).GetMethod("Go");
            }
        }

        public BehaviourKind Kind { get; private set; }

        public string Name { get; private set; }

        public int Order { get; private set; }

        public string Location { get; private set; }

        public object Behaviour { get; private set; }

        public bool IsAttachedToAny(ICollection<StateProperty> properties)
        {
            return m_Attached.Overlaps(properties);
        }

        public bool IsAttachedTo(StateProperty property)
        {
            return m_Attached.Contains(property);
        }

        public IExecutionState InitializeBehaviour(XElement definingElement, XNamespace xmlNamespace)
        {
            if (m_Initialize == null)
            {
                return new ExecutionState(-300, BehaviourFailedCode, Behaviour.GetType() + " is no behaviour of a " + Kind + ".");
            }
            return Invoke(m_Initialize, new object[] { this, definingElement, xmlNamespace });
        }

        public IExecutionState Go()
        {
            return Invoke(m_Go, null);
        }

        /// <summary>
        /// An exception of the behaviour becomes an error of the returned state.
        /// </summary>
        private IExecutionState Invoke(MethodInfo method, object[] arguments)
        {
            try
            {
                return (IExecutionState)method.Invoke(Behaviour, arguments) ?? ExecutionState.Ok();
            }
            catch (TargetInvocationException e)
            {
                return new ExecutionState(-300, BehaviourFailedCode, Name + ": " + e.InnerException.Message);
            }
        }

        #region IGroupHandler

        public StateCoreTransactionMode ExecutionMode
        {
            get { return m_Core.ExecutionMode; }
        }

        public ILogger Logger
        {
            get { return m_Core.Logger; }
        }

        public XElement AttachToProperty(string location, string functionalBlock, string name)
        {
            StateProperty property = m_Core.FindProperty(location, null, functionalBlock, name);
            Attach(property);
            return property == null ? null : property.Element;
        }

        public IList<XElement> AttachToMultipleProperties(string location, string functionalBlockRegex, string nameRegex)
        {
            List<StateProperty> properties = m_Core.FindProperties(location, functionalBlockRegex, nameRegex);
            properties.ForEach(Attach);
            return properties.Select(p => p.Element).ToList();
        }

        private void Attach(StateProperty property)
        {
            if (property == null) return;
            m_Attached.Add(property);
            if (m_Limits.Property == null) m_Limits.Property = property;
        }

        public XElement GetProperty(string location, string functionalBlock, string name)
        {
            StateProperty property = m_Core.FindProperty(location, null, functionalBlock, name);
            return property == null ? null : property.Element;
        }

        public IList<XElement> GetMultipleProperties(string location, string functionalBlockRegex, string nameRegex)
        {
            return m_Core.FindProperties(location, functionalBlockRegex, nameRegex).Select(p => p.Element).ToList();
        }

        public dynamic GetPropertyValue(XElement property)
        {
            return m_Core.ReadValue(m_Core.Property(property), PropertyReadingType.Value);
        }

        public dynamic GetPropertyLastValue(XElement property)
        {
            StateProperty known = m_Core.Property(property);
            lock (known) return known.LastValue;
        }

        public IExecutionState SetPropertyValue(XElement property, object value)
        {
            return m_Core.WriteValue(m_Core.Property(property), value, false);
        }

        public void MakePropertyPending(XElement property)
        {
            m_Core.MakePending(m_Core.Property(property));
        }

        public bool IsPropertyChanged(XElement property)
        {
            return m_Core.IsChanged(m_Core.Property(property));
        }

        public void SetReadOnly(XElement property, bool readOnly)
        {
            m_Core.Property(property).ReadOnly = readOnly;
        }

        public void SetEditable(XElement property, bool editable)
        {
            m_Core.Property(property).Editable = editable;
        }

        public bool IsPropertyEditable(XElement property)
        {
            return m_Core.Property(property).Editable;
        }

        public string GetPropertyName(XElement property)
        {
            return m_Core.Property(property).Name;
        }

        public string GetPropertyFunctionalBlock(XElement property)
        {
            return m_Core.Property(property).FunctionalBlock;
        }

        public object GetModuleAbstractionLayerData(string location)
        {
            return m_Core.GetModuleAbstractionLayer(location);
        }

        #endregion

        public object GetModuleAbstractionLayer(string physicalLocation)
        {
            return m_Core.GetModuleAbstractionLayer(physicalLocation);
        }

        public ICommandFactory CommandFactory
        {
            get { return m_Core; }
        }

        public IExecutionState PostCommandAndWait(ICommandBase command)
        {
            return m_Core.Execute(command);
        }

        public IExecutionState ExecuteCommand(ICommandBase command)
        {
            return m_Core.Execute(command);
        }

        public DynamicLimits Limits
        {
            get { return m_Limits; }
        }
    }
}
