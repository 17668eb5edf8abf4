namespace TelbeRen.ValiFrame.Base
{
    using System;

    /// <summary>
    /// Summary description for UnitType.
    /// </summary>
    [Serializable]
    public class UnitType
    {
        /// <summary>
        /// Unit codes are plain ints, so any int can be stored in a UnitType, including values not
        /// listed here.
        /// </summary>
        public const int NoUnit                      = 0;
        public const int Ratio                       = 1;
        public const int Percentage                  = 2;
        public const int Decibel                     = 3;
        public const int Length                      = 4;
        public const int Time                        = 5;
        public const int Frequency                   = 6;
        public const int PhaseNoise                  = 7;
        public const int Voltage                     = 8;
        public const int Current                     = 9;
        public const int Resistance                  = 10;
        public const int Power                       = 11;
        public const int LogPower                    = 12;
        public const int DataRate                    = 13;
        public const int Temperature                 = 14;
        public const int UnitInterval                = 15;
        public const int Angle                       = 16;
        public const int BER                         = 17;
        public const int TBit                        = 18;
        public const int PartsPerMillion             = 19;
        public const int VoltSec                     = 20;
        public const int SampleRate                  = 21;
        public const int Points                      = 22;
        public const int LogVoltageMilliVolt         = 23;
        public const int PartsPerMillionPerMicroSecond = 24;
        /// <summary>
        /// Not yet known; unlike NoUnit it matches any unit.
        /// </summary>
        public const int Unknown                     = 25;

        int m_unit;

        //
        // Constructor
        //
        public UnitType(int unit)
        {
            // The unit code is not validated, so out-of-range values are kept as given.
            m_unit = unit;
        }

        //
        // Properties
        //
        // Get the unit value as an integer
        public int Value
        {
            get
            {
                return m_unit;
            }
        }

        //
        // Conversion operators
        //
        // Implicitly convert a integer to a UnitType, cannot be explicit
        public static implicit operator UnitType(int unit)
        {
            // Implicit conversion lets an int constant be passed wherever a UnitType is expected,
            // such as UnitType.NoUnit.
            return new UnitType(unit);
        }

        //
        // Comparison operators
        //
        public static bool operator ==(UnitType val1, UnitType val2)
        {
            // Checking for null with ReferenceEquals avoids calling this operator again
            // recursively. Two nulls are equal, and one null against a value is not.
            if (Object.ReferenceEquals(val1, null) || Object.ReferenceEquals(val2, null))
            {
                return Object.ReferenceEquals(val1, val2);
            }
            return (val1.Value == val2.Value);
        }

        // Compare two values to each other and see if there are any differences
        // Check for null, since operator == would otherwise return false if one value is null and the other is not
        public static bool operator ==(UnitType val1, int val2)
        {
            // A null UnitType never equals any int, even 0.
            if (Object.ReferenceEquals(val1, null)) return false;
            return (val1.Value == val2);
        }

        // Compare two values to each other and see if there are any differences
        // Check for null, since operator == would otherwise return false if one value is null and the other is not
        public static bool operator ==(int val1, UnitType val2)
        {
            if (Object.ReferenceEquals(val2, null)) return false;
            return (val1 == val2.Value);
        }

        /// <summary>
        /// Equals treats a boxed int as equal to a UnitType with the same code, which matches the
        /// operators.
        /// </summary>
        public override bool Equals(object item)
        {
            if (item == null)
            {
                return false;
            }
            // The exact type is matched, so subclasses are never equal.
            if (item.GetType() == typeof(UnitType))
            {
                return (this == (UnitType)item);
            }
            else if (item.GetType() == typeof(int))
            {
                return (this == (int)item);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Returning the code keeps equal values hashing alike, including when compared with a
            // boxed int.
            return this.Value;
        }

        // Compare two values to each other and see if there are any differences
        public static bool operator !=(UnitType val1, UnitType val2)
        {
            return !(val1 == val2);
        }

        // Compare two values to each other and see if there are any differences
        public static bool operator !=(UnitType val1, int val2)
        {
            return !(val1 == val2);
        }

        // Compare two values to each other and see if there are any differences
        public static bool operator !=(int val1, UnitType val2)
        {
            return !(val1 == val2);
        }
    }
}
