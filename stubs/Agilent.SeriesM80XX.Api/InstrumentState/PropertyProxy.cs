// Stands in for the host's property proxy behind the API's IPropertyProxy (not served): reads the
// property's value; writing runs a set-property command and throws when the state core refuses it.
using System;
using Agilent.SeriesM80XX.Api.Errors;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    internal class PropertyProxy : IPropertyProxy
    {
        private readonly InstrumentStateCore m_Core;
        private readonly StateProperty m_Property;

        public PropertyProxy(InstrumentStateCore core, StateProperty property)
        {
            m_Core = core;
            m_Property = property;
        }

        public string FullName
        {
            get { return m_Property.FullName; }
        }

        public object Value
        {
            get { return m_Core.ReadValue(m_Property, PropertyReadingType.Value); }
            set
            {
                SetPropertyCommand command = new SetPropertyCommand();
                command.ChangeSet.Add(new PropertySetting(m_Property.Element, value));
                IExecutionState state = m_Core.Execute(command);
                if (!state.IsOk) throw new InvalidOperationException(state.ListAllMessages());
            }
        }
    }
}
