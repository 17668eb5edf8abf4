/*
 * Property-change event arguments that carry the new string value with the property name, so
 * handlers can read the value from the event itself.
 */
using System.ComponentModel;
using Agilent.SeriesM80XX.Api.InstrumentState;

namespace TelbeRen.ConformanceTestsPlugInFramework.Utilities
{
    class CustomPropertyChangedEventStringArgs : System.ComponentModel.PropertyChangedEventArgs
        {
        private readonly string m_Value;

        public string Value
        {
            get { return m_Value; }
        }
        public CustomPropertyChangedEventStringArgs(string propertyName, string value)
            : base(propertyName)
        {
            m_Value = value;
        }
    }
}
