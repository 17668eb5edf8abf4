/*
 * Wraps a LevelType enum value as a VFObject named Level and converts it to and from text by the
 * enum member name.
 */
using System;
using System.Collections.Generic;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFSamplingScopeLevels : VFObject,IVFEnum
    {
        LevelType m_value;

        public VFSamplingScopeLevels(LevelType level)
        {
            Name = "Level";
            Value = level;
        }

        /// <summary>
        /// Copies the base fields and then Value; obj must be a VFSamplingScopeLevels, or the cast
        /// throws.
        /// </summary>
        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            ((VFSamplingScopeLevels)obj).Value = Value;
        }

        public LevelType Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Compares str exactly and case-sensitively with each member name; when nothing matches it
        /// returns false and leaves Value unchanged.
        /// </summary>
        public override bool FromString(string str)
        {
            foreach (LevelType trimPoint in Enum.GetValues(typeof(LevelType)))
            {
                if (str == trimPoint.ToString())
                {
                    Value = trimPoint;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Puts each member name on its own line after the heading, in the order Enum.GetValues
        /// returns them.
        /// </summary>
        public string AllowedValues
        {
            get
            {
                String allowed = "Allowed values:";
                foreach (LevelType trimPoint in Enum.GetValues(typeof(LevelType)))
                {
                    allowed += "\n" + trimPoint.ToString();
                }
                return allowed;
            }
        }
    }
}
