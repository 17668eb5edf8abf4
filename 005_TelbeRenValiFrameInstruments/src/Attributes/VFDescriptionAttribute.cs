using System;

namespace TelbeRen.ValiFrame.Attributes
{
    /// <summary>Text that describes an operation to the user.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class VFDescriptionAttribute : Attribute
    {
        /// <summary>Initializes a new instance of the <see cref="VFDescriptionAttribute" /> class.</summary>
        /// <param name="description">Description of the operation.</param>
        public VFDescriptionAttribute(string description)
        {
            Description = description;
        }

        /// <summary>Description of the operation.</summary>
        public string Description { get; private set; }
    }
}
