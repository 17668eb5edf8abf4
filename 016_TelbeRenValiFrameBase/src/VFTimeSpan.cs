/*
 * Stores a named TimeSpan parameter, serialized as "Name" and "TimeSpan" entries and read from
 * text with TimeSpan.Parse.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
    [Serializable()]
    public class VFTimeSpan : VFParameter<TimeSpan>, ISerializable
    {
        /// <summary>
        /// The stored value also becomes the default.
        /// </summary>
        protected VFTimeSpan(SerializationInfo info, StreamingContext context)
            : base("default", new TimeSpan())
        {
            Name = info.GetString("Name");
            m_Value = (TimeSpan)info.GetValue("TimeSpan", typeof(TimeSpan));
            m_Default = m_Value;
        }

        public VFTimeSpan(string name, TimeSpan value)
            : base(name, value)
        {
            
        }

        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFTimeSpan)obj).Value = Value;
        }

        /// <summary>
        /// Short spans print as "00:00:00." plus three millisecond digits, so 250 ms gives
        /// "00:00:00.250"; longer ones use the standard form, such as "00:00:01.5000000".
        /// </summary>
        protected override string ToString(TimeSpan value)
        {
            if (value > TimeSpan.FromSeconds(0.9985))
                return value.ToString();
            else
                return "00:00:00." + value.Milliseconds.ToString("D3");
        }

        /// <summary>
        /// Text that Parse rejects is logged and false is returned, with the old value kept.
        /// </summary>
        public override bool FromString(string str)
        {
            try
            {
                m_Value = TimeSpan.Parse(str);
            }
            catch (Exception e)
            {
                Log(e);
                Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a TimeSpan object", str);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the same two keys that the protected constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("TimeSpan", m_Value);
        }
    }
}
