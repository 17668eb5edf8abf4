namespace TelbeRen.ValiFrame.Base
{
    using System;

    /// <summary>
    /// The value of an enum parameter as plain text together with the name of its enum type, so it
    /// can be stored and loaded without knowing the enum type. See VFEnum.ToVFGenericEnum.
    /// </summary>
    [Serializable]
    public class VFGenericEnum : VFParameter<string>
    {
        public string EnumType
        {
            get { return m_EnumType; }
            set { m_EnumType = value; }
        }

        private string m_EnumType = "";

        public VFGenericEnum(string name, string enumType, string value)
            : base(name, value)
        {
            EnumType = enumType;
        }

        /// <summary>
        /// Deserializer
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected VFGenericEnum(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info.GetString("Name"), info.GetString("Value"))
        {
            EnumType = info.GetString("EnumType");
        }

        #region VFParameter overrides

        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFGenericEnum)obj).EnumType = this.EnumType;
            ((VFGenericEnum)obj).Value = this.Value;
        }

        /// <summary>
        /// Stored form is the enum type, a space and the value; FromString splits it at the first space.
        /// </summary>
        protected override string ToString(string value)
        {
            return EnumType + " " + value;
        }

        /// <summary>
        /// Sets EnumType from the text up to the first space and Value from the rest. Without a
        /// space only EnumType is set.
        /// </summary>
        public override bool FromString(string str)
        {
            string[] tokens = str.Split(new char[] { ' ' }, 2);
            EnumType = tokens[0];
            if (tokens.Length > 1)
            {
                Value = tokens[1];
            }
            return true;
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("EnumType", EnumType);
            info.AddValue("Value", Value);
        }
        #endregion
    }
}
