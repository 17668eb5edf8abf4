using System;

namespace TelbeRen.ValiFrame.Attributes
{
    /// <summary>Marks a driver method as an operation that a user interface can list and call.</summary>
    /// <remarks>Operations are listed in ascending order.</remarks>
    [AttributeUsage(AttributeTargets.Method)]
    public class VFOperationAttribute : Attribute
    {
        /// <summary>How the operation is used.</summary>
        public enum AccessTypes
        {
            /// <summary>The operation is executed (called).</summary>
            Execute
        }

        /// <summary>Initializes a new instance of the <see cref="VFOperationAttribute" /> class.</summary>
        /// <param name="order">Position of the operation in a list of operations.</param>
        public VFOperationAttribute(int order)
        {
            Order = order;
        }

        /// <summary>Position of the operation in a list of operations.</summary>
        public int Order { get; private set; }

        /// <summary>How the operation is used.</summary>
        public AccessTypes AccessType { get; set; }
    }
}
