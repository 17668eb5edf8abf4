/*
 * Holds a named string parameter whose text form is the string itself, so FromString accepts any
 * input and always reports success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
    [Serializable()]
    public class VFString : VFParameter<string>
    {
        public VFString(string name, string str)
            : base(name, str)
        {
        }

        public VFString(string name, string str, string description)
            : base(name, str, description)
        {
        }

        public VFString(VFString str)
            : base(str.Name, str.Value, str.Default, str.Description)
        {
        }

        /// <summary>
        /// Only the "Name" and "Value" entries are read back; other state is left as the
        /// two-argument base constructor sets it.
        /// </summary>
        protected VFString(SerializationInfo info, StreamingContext context)
            : base(info.GetString("Name"), info.GetString("Value"))
        {
        }
        /// <summary>
        /// obj must be a VFString or the casts throw.
        /// </summary>
        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFString)obj).Value = Value;
            ((VFString)obj).Default = Default;
        }

        protected override string ToString(string value)
        {
            return value;
        }

        public override bool FromString(string str)
        {
            Value = str;
            return true;
        }
    }
}
