// Stands in for a property of the host's instrument state (not served), built from a Property
// element of a component template: location, group (the template's identifier), functional block,
// name, value type, value, last value, default, min/max and the read-only and editable flags.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Agilent.SeriesM80XX.Api.InstrumentState
{
    internal class StateProperty
    {
        public StateProperty(XElement element, string location, string group)
        {
            Element = element;
            Location = location;
            Group = group;
            FunctionalBlock = Text(element, "FunctionalBlock");
            Name = Text(element, "Name");
            XElement value = Child(element, "Value");
            ValueType = value == null ? typeof(string) : ResolveType((string)value.Attribute("type"), (string)value.Attribute("AssemblyName"));
            object converted;
            Default = value != null && TryConvert((string)value.Attribute("default"), ValueType, out converted) ? converted : null;
            Value = value != null && value.Value.Length > 0 && TryConvert(value.Value, ValueType, out converted) ? converted : Default;
            LastValue = Value;
            Minimum = Number(value, "min");
            Maximum = Number(value, "max");
            ReadOnly = Flag(element, "IsReadOnly", false);
            Editable = Flag(element, "IsEditable", !ReadOnly);
        }

        public XElement Element { get; private set; }

        public string Location { get; private set; }

        public string Group { get; private set; }

        public string FunctionalBlock { get; private set; }

        public string Name { get; private set; }

        public string FullName
        {
            get { return Location + "." + Group + "." + FunctionalBlock + "." + Name; }
        }

        public Type ValueType { get; private set; }

        public object Value { get; set; }

        public object LastValue { get; set; }

        public object Default { get; private set; }

        public double? Minimum { get; private set; }

        public double? Maximum { get; private set; }

        public bool ReadOnly { get; set; }

        public bool Editable { get; set; }

        /// <summary>
        /// Location matches the physical location or location.group; null matches any, as do null
        /// group, functional block and name.
        /// </summary>
        public bool Matches(string location, string group, string functionalBlock, string name)
        {
            return (location == null || location == Location || location == Location + "." + Group)
                && (group == null || group == Group)
                && (functionalBlock == null || functionalBlock == FunctionalBlock)
                && (name == null || name == Name);
        }

        private static XElement Child(XElement element, string localName)
        {
            return element.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
        }

        private static string Text(XElement element, string localName)
        {
            XElement child = Child(element, localName);
            return child == null ? null : child.Value.Trim();
        }

        private static bool Flag(XElement element, string localName, bool otherwise)
        {
            bool flag;
            return bool.TryParse(Text(element, localName), out flag) ? flag : otherwise;
        }

        private static double? Number(XElement value, string attribute)
        {
            double number;
            return value != null && double.TryParse((string)value.Attribute(attribute), NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : (double?)null;
        }

        private static Type ResolveType(string typeName, string assemblyName)
        {
            if (string.IsNullOrEmpty(typeName)) return typeof(string);
            Type type = Type.GetType(typeName);
            if (type == null && !string.IsNullOrEmpty(assemblyName))
            {
                try { type = Assembly.Load(assemblyName).GetType(typeName); }
                catch (System.IO.IOException) { }
            }
            if (type == null)
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
            }
            return type ?? typeof(string);
        }

        /// <summary>
        /// Converts a value to the property's type: enums from their names or numbers, everything
        /// else in the invariant culture.
        /// </summary>
        public static bool TryConvert(object value, Type type, out object converted)
        {
            converted = value;
            if (value == null || type.IsInstanceOfType(value)) return true;
            try
            {
                if (type.IsEnum)
                {
                    converted = value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value);
                }
                else
                {
                    converted = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
            {
                return false;
            }
        }
    }
}
