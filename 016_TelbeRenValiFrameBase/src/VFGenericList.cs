namespace TelbeRen.ValiFrame.Base
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// A list of random values, retrievable as a string. Opposed to the VFList class however has no methods for getting or setting single items.
    /// </summary>
    public class VFGenericList : VFParameter<string>
    {
        public string ListType
        {
            get { return m_ListType; }
            set { m_ListType = value; }
        }

        private string m_ListType = "";

        public VFGenericList(string name, string listType, string value)
            : base(name, value)
        {
            ListType = listType;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="genList"></param>
        public VFGenericList(VFGenericList genList)
            : base(genList.Name, genList.Value, genList.Default, genList.Description)
        {
            ListType = genList.ListType;
        }

        /// <summary>
        /// Deserializer
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected VFGenericList(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info.GetString("Name"), info.GetString("Value"))
        {
            ListType = info.GetString("ListType");
        }

        #region VFParameter overrides

        /// <summary>
        /// Copys the content of this to obj
        /// </summary>
        /// <param name="obj">The target object</param>
        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFGenericList)obj).ListType = this.ListType;
            ((VFGenericList)obj).Value = this.Value;
        }

        /// <summary>
        /// Converts the Value to a string
        /// </summary>
        /// <param name="value">The Value</param>
        /// <returns>The converted Value =-)</returns>
        protected override string ToString(string value)
        {
            // Stored form is "<ListType> <value>", and FromString splits it at the first space.
            return ListType + " " + value;
        }

		/// <summary>
		/// Converts the string to VFGenericList parameter
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
        public override bool FromString(string str)
        {
            // set GenericListType and Value
            string[] tokens = str.Split(new char[] { ' ' }, 2);
            // Split always returns at least one token. With no space the whole string becomes
            // ListType and Value is not changed.
            if (tokens.Length > 0)
            {
                ListType = tokens[0];
            }
            if (tokens.Length > 1)
            {
                // Cuts the type and one space. For "Int 1 2 3" this gives ListType "Int" and Value
                // "1 2 3".
                Value = str.Remove(0, ListType.Length + 1);
            }
            return true;
        }

        /// <summary>
        /// Causes serialization to write the data that is required to serialize the current 
        /// instance of the VFGenericList class.
        /// </summary>
        /// <param name="info">The serialization data of the VFGenericList.</param>
        /// <param name="context">The destination.</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("ListType", ListType);
            info.AddValue("Value", Value);
        }
        #endregion
    }
}
