namespace TelbeRen.ValiFrame.Base
{
    using System;
    using System.Collections.Generic;
    using Log2;

    /// <summary>
    /// A list of values as one parameter. Its text form joins the items with '|', so an item
    /// containing '|' is read back as several items. XmlSerializer stores it through the public
    /// parameterless constructor and the Value and Default lists.
    /// </summary>
    public class VFList<T> : VFParameter<List<T>>, IVFList
    {
        public VFList()
            : base("", new List<T>())
        {
            m_Default = new List<T>();
        }

        /// <summary>
        /// The default is a copy of the value, so later changes of the value leave it unchanged.
        /// </summary>
        public VFList(string name, List<T> value)
            : base(name, value)
        {
            m_Default = new List<T>(value);
        }

        public string GetDefaultValue()
        {
            return ToString(Default);
        }

        /// <summary>
        /// The list type stored is this list's own type name, which FromVFGenericList compares
        /// against.
        /// </summary>
        public VFGenericList ToVFGenericList()
        {
            return new VFGenericList(Name, GetType().ToString(), ToString(Value));
        }

        public bool FromVFGenericList(VFGenericList genList)
        {
            if (GetType().ToString() != genList.ListType)
                return false;
            return FromString(genList.Value);
        }

        protected override string ToString(List<T> value)
        {
            return string.Join("|", value);
        }

        /// <summary>
        /// Empty text gives one empty item. On a failed conversion the value is left unchanged.
        /// </summary>
        public override bool FromString(string str)
        {
            List<T> list = new List<T>();
            try
            {
                foreach (string item in str.Split('|'))
                {
                    list.Add((T)Convert.ChangeType(item, typeof(T)));
                }
            }
            catch (Exception e)
            {
                Log(e);
                Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a list", str);
                return false;
            }
            Value = list;
            return true;
        }
    }
}
