/*
 * Property-change event arguments that carry the new boolean value with the property name, so
 * handlers can read the value from the event itself.
 */
using System.ComponentModel;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.ConformanceTestsPlugInFramework.Utilities
{
    class CustomPropertyChangedEventArgs : System.ComponentModel.PropertyChangedEventArgs
        {
        private readonly bool m_Value;

        public bool Value
        {
            get { return m_Value; }
        }
        public CustomPropertyChangedEventArgs(string propertyName, bool value)
            : base(propertyName)
        {
            m_Value = value;
        }
    }
}
