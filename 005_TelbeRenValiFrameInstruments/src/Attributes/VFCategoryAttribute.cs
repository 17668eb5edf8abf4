using System;

namespace TelbeRen.ValiFrame.Attributes
{
    /// <summary>Names the group ("Basic", "Settings", ...) under which an operation is listed.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class VFCategoryAttribute : Attribute
    {
        /// <summary>Initializes a new instance of the <see cref="VFCategoryAttribute" /> class.</summary>
        /// <param name="category">Name of the group.</param>
        public VFCategoryAttribute(string category)
        {
            Category = category;
        }

        /// <summary>Name of the group.</summary>
        public string Category { get; private set; }
    }
}
