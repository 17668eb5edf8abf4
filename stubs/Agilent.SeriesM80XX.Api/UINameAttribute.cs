// Stands in for the host API's Agilent.SeriesM80XX.Api.UINameAttribute (not served): the name the
// host shows for an enum field.
using System;

namespace Agilent.SeriesM80XX.Api
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Enum)]
    public class UINameAttribute : Attribute
    {
        public UINameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
