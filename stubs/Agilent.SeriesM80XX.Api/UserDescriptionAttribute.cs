// Stands in for the host API's Agilent.SeriesM80XX.Api.UserDescriptionAttribute (not served): the
// description the host shows for an enum field.
using System;

namespace Agilent.SeriesM80XX.Api
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Enum)]
    public class UserDescriptionAttribute : Attribute
    {
        public UserDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }
}
