using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// This class represents an electrical or physical Value with
    /// a certain connected with it.
    /// The class allows to create and use a Value without thinking about the physical 
    /// (SI or fancy) unit and how to      use prefices.
    /// 
    /// </summary>
    [TypeConverter(typeof(VFValueTypeConverter))]
    public class VFValue : VFNumber, IComparable<VFValue>
    {
        #region Protected field

        protected UnitType m_unit = UnitType.NoUnit;

        #endregion Protected field

        #region Create and Copy

        /// <summary>
        /// Constructor for a Value variable
        /// </summary>
        /// <param name="number">Number of the Value variable</param>
        /// <param name="unit">Unit Type of the Value variable</param>
        public VFValue(double number, UnitType unit)
            : base("Value", number)
        {
            // Every constructor without explicit limits keeps -1000 to 1E+12 as bounds that are not
            // marked as set, so no limit applies until a caller assigns one. Only this constructor
            // derives Name from the unit.
            m_unit = unit;
            m_MinLimit = -1000.0;
            m_MaxLimit = 1000000000000;
            switch (Unit.Value)
            {
                case (int)UnitType.NoUnit:
                    Name = "Value without Unit"; break;
                case (int)UnitType.Ratio:
                    Name = "Ratio Value"; break;
                case (int)UnitType.Percentage:
                    Name = "Percentage Value"; break;
                case (int)UnitType.Decibel:
                    Name = "Decibel Value"; break;
                case (int)UnitType.Length:
                    Name = "Length Value"; break;
                case (int)UnitType.Time:
                    Name = "Time Value"; break;
                case (int)UnitType.Frequency:
                    Name = "Frequency Value"; break;
                case (int)UnitType.PhaseNoise:
                    Name = "Phase Noise Value"; break;
                case (int)UnitType.Voltage:
                    Name = "Voltage Value"; break;
                case (int)UnitType.Current:
                    Name = "Current Value"; break;
                case (int)UnitType.Resistance:
                    Name = "Resistance Value"; break;
                case (int)UnitType.Power:
                    Name = "Power Value"; break;
                case (int)UnitType.LogPower:
                    Name = "Logarithmic Power Value"; break;
                case (int)UnitType.DataRate:
                    Name = "Data Rate Value"; break;
                case (int)UnitType.Temperature:
                    Name = "Temperature Value"; break;
                case (int)UnitType.UnitInterval:
                    Name = "Unit Interval Value"; break;
                case (int)UnitType.Angle:
                    Name = "Angle Value"; break;
                case (int)UnitType.BER:
                    Name = "Bit Error Rate Value"; break;
                case (int)UnitType.TBit:
                    Name = "TBit Value"; break;
                case (int)UnitType.PartsPerMillion:
                    Name = "Parts Per Million"; break;
                case (int)UnitType.VoltSec:
                    Name = "Volt sec"; break;
                case (int)UnitType.SampleRate:
                    Name = "Sample Rate"; break;
                case (int)UnitType.Points:
                    Name = "Points"; break;
                default:
                    Name = "Value with unknown unit"; break;
            }
        }

        /// <summary>
        /// Constructor for a Value
        /// </summary>
        /// <param name="name">Name and origin of the number. Normally it's the name of the Parameter uncertainty itself.</param>
        /// <param name="number">Defines the Value new</param>
        /// <param name="unit">Defines the Unit of the new Value</param>
        public VFValue(String name, double number, UnitType unit)
            : base(name, number)
        {
            m_unit = unit;
            m_MinLimit = -1000.0;
            m_MaxLimit = 1000000000000;
        }

        /// <summary>
        /// Constructor for a Value
        /// </summary>
        /// <param name="name">Name and origin of the number. Normally it's the name of the Parameter uncertainty itself.</param>
        /// <param name="number">Defines the Value new</param>
        /// <param name="unit">Defines the Unit of the new Value</param>
        /// <param name="minLimit">Defines the minimum value that the Value can have later</param>
        /// <param name="maxLimit">Defines the maximum value that the Value can have later</param>

        public VFValue(String name, double number, double minLimit, double maxLimit, UnitType unit)
            : base(name, number)
        {
            m_unit = unit;
            MinLimit = minLimit;
            MaxLimit = maxLimit;
        }

        /// <summary>
        /// Constructor for a Value
        /// </summary>
        /// <param name="name">Name and origin of the number. Normally it's the name of the Parameter uncertainty itself.</param>
        /// <param name="number">Defines the Value new</param>
        /// <param name="unit">Defines the Unit of the new Value</param>
        /// <param name="minLimit">Defines the minimum value that the Value can have later</param>
        /// <param name="maxLimit">Defines the maximum value that the Value can have later</param>
        /// <param name="description">General description of this variable/probe</param>

        public VFValue(String name, double number, double minLimit, double maxLimit, UnitType unit, string description)
            : base(name, number)
        {
            m_unit = unit;
            MinLimit = minLimit;
            MaxLimit = maxLimit;
            Description = description;
        }


        /// <summary>
        /// Basic copy method
        /// </summary>
        /// <param name="val"></param>
        public VFValue(VFValue val)
            : base(val)
        {
            // The limits are copied only when set on the source, so unset limits stay unset here
            // and are not replaced by defaults.
            m_Value = val.Value;
            m_unit = val.Unit;
            if (val.MinLimitSet) 
                MinLimit = val.MinLimit;
            if (val.MaxLimitSet) 
                MaxLimit = val.MaxLimit;
        }

        /// <summary>
        /// Parses text such as "10 mV" with the default limits and throws ArgumentException if
        /// FromString fails.
        /// </summary>
        public VFValue(string value)
            : base("",0)
        {
            m_MinLimit = -1000.0;
            m_MaxLimit = 1000000000000;
            if (!FromString(value))
                throw new System.ArgumentException("Could not parse " + value + "!");
        }

        #endregion Create and Copy

        #region Setter functions

        public virtual VFValue SetValue(double value)
        {
            Value = value;
            return this;
        }

        /// <summary>
        /// Writes the field directly, so the Value setter and its limit checks do not run.
        /// </summary>
        public virtual VFValue SetDefault(double value)
        {
            m_Default = value;
            return this;
        }

        public virtual VFValue SetMinimum(double min)
        {
            MinLimit = min;
            return this;
        }
        
        public virtual VFValue SetMaximum(double max)
        {
            MaxLimit = max;
            return this;
        }

        #endregion Setter functions

        #region Getter functions

        /// <summary>
        /// Passes straight through to VFNumber, so the base class applies any limit checks.
        /// </summary>
        public override double Value 
        { 
            get 
            {
                return base.Value;
            } 
            set 
            {
                base.Value = value;
            }
        }

        /// <summary>
        /// The target must be a VFValue. Limits that are not set on this object keep the target's
        /// own values.
        /// </summary>
        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            var val = obj as VFValue;
            val.m_unit = Unit;
            if (MinLimitSet)
                val.MinLimit = MinLimit;
            if (MaxLimitSet)
                val.MaxLimit = MaxLimit;
        }

        #endregion Getter functions

        #region Calculation operators

        /// <summary>
        /// operator+ is available ONLY FOR clases that are exactly of the 'VFValue' type.
        /// Calculations for classes derived from VFValue are forbidden!
        /// </summary>
        /// <param name="val1">First argument of operator+</param>
        /// <param name="val2">Second argument of operator+</param>
        /// <returns></returns>
        public static VFValue operator +(VFValue val1, VFValue val2)
        {
            if (val1.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'+' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
            if (val2.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'+' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
            if (val1.Unit != val2.Unit)
                throw new System.ApplicationException(String.Format("Different unit types ('{0}' and '{1}') used for '+' operation of two VFValue's", val1.Unit.ToString(), val2.Unit.ToString()));
            return new VFValue(val1.Name, val1.Value + val2.Value, val1.Unit);
        }

        /// <summary>
        /// operator+ is available ONLY FOR clases that are exactly of the 'VFValue' type.
        /// Calculations for classes derived from VFValue are forbidden!
        /// </summary>
        /// <param name="val1">First argument of operator+</param>
        /// <param name="val2">Second argument of operator+</param>
        /// <returns></returns>
        public static VFValue operator +(VFValue val1, double val2)
        {
            if (val1.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'+' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
            return new VFValue(val1.Name, val1.Value + val2, val1.Unit);
        }

        /// <summary>
        /// operator+ is available ONLY FOR clases that are exactly of the 'VFValue' type.
        /// Calculations for classes derived from VFValue are forbidden!
        /// </summary>
        /// <param name="val1">First argument of operator+</param>
        /// <param name="val2">Second argument of operator+</param>
        /// <returns></returns>
        public static VFValue operator +(double val1, VFValue val2)
        {
            if (val2.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'+' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
            return new VFValue(val2.Name, val1 + val2.Value, val2.Unit);
        }

        /// <summary>
        /// operator- is available ONLY FOR clases that are exactly of the 'VFValue' type.
        /// Calculations for classes derived from VFValue are forbidden!
        /// </summary>
        /// <param name="val1">First argument of operator-</param>
        /// <param name="val2">Second argument of operator-</param>
        /// <returns></returns>
        public static VFValue operator -(VFValue val1, VFValue val2)
        {
            if (val1.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'-' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
            if (val2.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'-' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
            if (val1.Unit != val2.Unit)
                throw new System.ApplicationException(String.Format("Different unit types ('{0}' and '{1}') used for '-' operation of two VFValue's", val1.Unit.ToString(), val2.Unit.ToString()));
            return new VFValue(val1.Name, val1.Value - val2.Value, val1.Unit);
        }

        /// <summary>
        /// operator- is available ONLY FOR clases that are exactly of the 'VFValue' type.
        /// Calculations for classes derived from VFValue are forbidden!
        /// </summary>
        /// <param name="val1">First argument of operator-</param>
        /// <param name="val2">Second argument of operator-</param>
        /// <returns></returns>
        public static VFValue operator -(VFValue val1, double val2)
        {
            if (val1.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'-' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
            return new VFValue(val1.Name, val1.Value - val2, val1.Unit);
        }

        /// <summary>
        /// operator- is available ONLY FOR clases that are exactly of the 'VFValue' type.
        /// Calculations for classes derived from VFValue are forbidden!
        /// </summary>
        /// <param name="val1">First argument of operator-</param>
        /// <param name="val2">Second argument of operator-</param>
        /// <returns></returns>
        public static VFValue operator -(double val1, VFValue val2)
        {
            if (val2.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'-' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
            return new VFValue(val2.Name, val1 - val2.Value, val2.Unit);
        }

        /// <summary>
        /// operator* is available ONLY FOR clases that are exactly of the 'VFValue' type.
        /// Calculations for classes derived from VFValue are forbidden!
        /// </summary>
        /// <param name="val1">First argument of operator+</param>
        /// <param name="val2">Second argument of operator+</param>
        /// <returns></returns>
        public static VFValue operator *(VFValue val1, double val2)
        {
            if (val1.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'*' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
            return new VFValue(val1.Name, val1.Value * val2, val1.Unit);
        }

        /// <summary>
        /// operator* is available ONLY FOR clases that are exactly of the 'VFValue' type.
        /// Calculations for classes derived from VFValue are forbidden!
        /// </summary>
        /// <param name="val1">First argument of operator+</param>
        /// <param name="val2">Second argument of operator+</param>
        /// <returns></returns>
        public static VFValue operator *(double val1, VFValue val2)
        {
            if (val2.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'*' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
            return new VFValue(val2.Name, val1 * val2.Value, val2.Unit);
        }

        /// <summary>
        /// operator/ is available ONLY FOR clases that are exactly of the 'VFValue' type.
        /// Calculations for classes derived from VFValue are forbidden!
        /// 
        /// The result is a ratio.
        /// </summary>
        /// <param name="val1">First argument of operator+</param>
        /// <param name="val2">Second argument of operator+</param>
        /// <returns>Ratio result of operands division</returns>
        public static VFValue operator /(VFValue val1, VFValue val2)
        {
            if (val1.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'/' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
            if (val2.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'/' operator is not allowed for second operand's type '{0}'", val2.GetType().ToString()));
            if (val1.Unit != val2.Unit)
                throw new System.ApplicationException(String.Format("Different unit types ('{0}' and '{1}') used for '/' operation of two VFValue's", val1.Unit.ToString(), val2.Unit.ToString()));
            // Dividing two values of the same unit removes the unit, so the result is always
            // Ratio. For example, 10 V / 2 V gives 5 x/x.
            return new VFValue(val1.Name, val1.Value / val2.Value, UnitType.Ratio);
        }

        /// <summary>
        /// operator/ is available ONLY FOR clases that are exactly of the 'VFValue' type.
        /// Calculations for classes derived from VFValue are forbidden!
        /// </summary>
        /// <param name="val1">First argument of operator+</param>
        /// <param name="val2">Second argument of operator+</param>
        /// <returns></returns>
        public static VFValue operator /(VFValue val1, double val2)
        {
            if (val1.GetType() != typeof(VFValue))
                throw new System.ApplicationException(String.Format("'/' operator is not allowed for first operand's type '{0}'", val1.GetType().ToString()));
            return new VFValue(val1.Name, val1.Value / val2, val1.Unit);
        }

        /// <summary>
        /// Compares only the numbers and ignores the unit, so 1 V and 1 A compare as equal.
        /// </summary>
        public virtual int CompareTo(VFValue other)
        {
            return Value.CompareTo(other.Value);
        }
        #endregion Calculation operators

        #region Formatting / prefix helper functions

        public static string UnitText(UnitType unit)
        {
            return m_unitText[unit.Value];
        }

        public override string ToFormattedNumberString()
        {
            return ToFormattedNumberString(m_unit, m_Value);
        }

        /// <summary>
        /// First rounds with VFMath.Round to digits+1 places, then the mask shows at most "digits"
        /// decimals. The sentinel checks run on the rounded number, so they match only if rounding
        /// leaves a sentinel unchanged.
        /// </summary>
        public static string ToFormattedNumberString(UnitType unitType, double theValue, int digits=4)
        {
            double roundValue = VFMath.Round(theValue, digits + 1, MidpointRounding.AwayFromZero);

            String mask = "0:##0.";
            for (int i = 0; i < digits; i++) mask += "#";
            
            if (roundValue == VFNumber.Invalid) 
                return "Invalid";
            if (roundValue == VFNumber.NotApplicable) 
                return "N/A";
            if (roundValue == VFNumber.EmptyString) 
                return "";

            // NoUnit values get the default double text, with no mask and no prefix.
            if (unitType == UnitType.NoUnit)
                return Convert.ToString(roundValue);

            String prefix, exp;
            double newValue;

            if (unitType == UnitType.BER)
            {
                VFValue.FindSuitableUnitExponent(roundValue, out exp, out newValue);
                return String.Format("{" + mask + "}{1}{2}", newValue, exp, UnitText(unitType));
            }

            // Percent and ppm never get an SI prefix, so 0.5 % stays "0.5 %".
            if (unitType == UnitType.Percentage || unitType == UnitType.PartsPerMillion)
                return String.Format("{" + mask + "} {1}", roundValue, VFValue.UnitText(unitType));
            // Time below 1 s gets a prefix ("5 ns"). Larger times stay in plain seconds, so 3600 s
            // is never shown with a "k" prefix.
            if (unitType == UnitType.Time)
            {
                if (roundValue < 1)
                {
                    VFValue.FindSuitableUnitPrefix(roundValue, out prefix, out newValue);
                    return String.Format("{" + mask + "} {1}{2}", newValue, prefix, VFValue.UnitText(unitType));
                }
                else
                    return String.Format("{" + mask + "} {1}", roundValue, VFValue.UnitText(unitType));
            }
            VFValue.FindSuitableUnitPrefix(roundValue, out prefix, out newValue);
            return String.Format("{" + mask + "} {1}{2}", newValue, prefix, VFValue.UnitText(unitType));
        }

        public string ToFormattedNumberString(int digits)
        {
            return ToFormattedNumberString(m_unit, m_Value, digits);
        }


        /// <summary>
        /// Unrounded counterpart of ToFormattedNumberString. Here Decibel and Temperature also skip
        /// prefixes.
        /// </summary>
        protected override string ToString(double value)
        {
            if (value == VFNumber.Invalid)
                return "Invalid";
            if (value == VFNumber.NotApplicable)
                return "N/A";
            if (value == VFNumber.EmptyString)
                return "";

            if (m_unit == UnitType.NoUnit)
                return Convert.ToString(value);

            String prefix, exp;
            double newValue;

            if (m_unit == UnitType.BER)
            {
                VFValue.FindSuitableUnitExponent(value, out exp, out newValue);
                // Bit error rates get exponent text, such as "1E-12 ".
                return String.Format("{0}{1}{2}", newValue, exp, UnitText(Unit));
            }

            if (m_unit == UnitType.PartsPerMillion ||m_unit == UnitType.Percentage||
                Unit == UnitType.Decibel|| Unit == UnitType.Temperature)
                return String.Format("{0} {1}", value, VFValue.UnitText(Unit));

            if (m_unit == UnitType.Time)
            {
                if (value < 1)
                {
                    VFValue.FindSuitableUnitPrefix(value, out prefix, out newValue);
                    return String.Format("{0} {1}{2}", newValue, prefix, VFValue.UnitText(Unit));
                }
                else
                    return String.Format("{0} {1}", value, VFValue.UnitText(Unit));
            }
            VFValue.FindSuitableUnitPrefix(value, out prefix, out newValue);
            return String.Format("{0} {1}{2}", newValue, prefix, VFValue.UnitText(Unit));
        }


        /// <summary>
        /// Gives a loose numeric read of text such as "4.7k", which yields 4700. Only the first
        /// prefix letter in this fixed order counts, and only when it is not the first character.
        /// Trailing unit letters and spaces are trimmed before parsing. Text that cannot be parsed
        /// gives 0 and does not throw.
        /// </summary>
        public static double ParseDimValue(string sValue)
        {
            char[] chars = new char[] { 'k', 'm', 'n', 'p', 'M', 'G', 'H', 'z', 'd', 'B', 'i', 't', '/', 's', 'u', 'µ', 'U', 'I', 'V', 'O', '%', ' ' };

            double multFac = 1.0;
            double dValue = 0.0;
            if (sValue.IndexOf("k") > 0)
                multFac = 1e3;
            else if (sValue.IndexOf("m") > 0)
                multFac = 0.001;
            else if (sValue.IndexOf("M") > 0)
                multFac = 1e6;
            else if (sValue.IndexOf("G") > 0)
                multFac = 1e9;
            else if (sValue.IndexOf("p") > 0)
                multFac = 0.000000000001;
            else if (sValue.IndexOf("n") > 0)
                multFac = 0.000000001;
            else if (sValue.IndexOf("µ") > 0)
                multFac = 0.000001;
            // TrimEnd removes only trailing characters from the set, so a prefix or unit letter in
            // the middle stays and makes Double.Parse fail.
            sValue = sValue.TrimEnd(chars);
            try
            {
                dValue = Double.Parse(sValue);
            }
            catch (FormatException)
            {
            }
            return dValue * multFac;
        }

        public override bool FromString(System.String str)
        {
            int indexLastNumber = str.LastIndexOfAny(m_digits);
            if (indexLastNumber < 0)
            {
                Log(VFLogSeverityTypeE.Internal,"Could not find any digits in string \"{0}\"", str);
                return false;
            }
            String leftPart = str.Substring(0,indexLastNumber+1);
            String rightPart = str.Substring(indexLastNumber + 1).Trim();

            double prefixFactor;
            UnitType unit;
            if (!UnitFromString(rightPart, out prefixFactor, out unit))
            {
                Log(VFLogSeverityTypeE.Internal, "Could not extract prefix and unit from string \"{0}\"", rightPart);
                return false;
            }
            try
            {
                Value = Convert.ToDouble(leftPart) * prefixFactor;
                if (unit != UnitType.NoUnit)
                    m_unit = unit;
            }
            catch (VFOutOfRangeException e) //outofrange gets thrown further
            {
                throw e;
            }
            catch
            {
                Log(VFLogSeverityTypeE.Internal, "Could not convert string \"{0}\" into a value", str);
                return false;
            }
            // A parsed value that almost equals the default is switched to the default state, so
            // it counts as a default value afterwards.
            if (!IsDefaultValue && VFMath.AlmostEqual(Default, Value))
            {
                SetToDefault();
            }
            return true;
        }

        /// <summary>
        /// Splits unit text into an SI prefix factor and a UnitType. An exact unit name is tried
        /// first, so names such as "meter" or "ppm" are not read as prefix "m" or "p" plus a
        /// remainder. Only then is a leading prefix character removed and the rest matched again.
        /// Unit names match case-insensitively, but the prefix match is case-sensitive ("m" gives
        /// 1E-3, "M" gives 1E+6). For example, "ms" gives 1E-3 and Time. Empty text gives NoUnit
        /// with factor 1.
        /// </summary>
        public static bool UnitFromString(string str, out double prefixFactor, out UnitType unit)
        {
            prefixFactor = 1;

            // "Tpixel" is read as TBit scaled by 10, both with and without a prefix.
            if (str.Equals("Tpixel"))
            {
                str = "TBit";
                prefixFactor *= 10.0;
            }

            // do we have an version of the unit without a prefix?
            for (int i = 0; i < m_unitText.Length; i++)
            {
                if (str.Equals(UnitText((UnitType)i), StringComparison.OrdinalIgnoreCase))
                {
                    unit = (UnitType)i;
                    return true;
                }
            }
            unit = UnitType.NoUnit;
            if (str.Length == 0)
            {
                return true;
            }
            string newStr;

            string prefix = str.Substring(0, 1);
            // The micro sign is mapped to "u", the only form stored in m_prefix.
            if (prefix == "µ")
                prefix = "u";
            if (prefix.IndexOfAny(m_prefixCharacters) == 0)
            {
                if (!GetUnitPrefixFactor(prefix, out prefixFactor))
                {
                    // A prefix character missing from m_prefix fails here, and prefixFactor then
                    // holds -1 from GetUnitPrefixFactor.
                    return false;
                }
                newStr = str.Substring(1);
                // A bare prefix such as "k" is accepted as NoUnit with factor 1E+3.
                if (newStr.Length == 0)
                {
                    return true;
                }
            }
            else
            {
                newStr = str;
            }
            // now we can have a versio of the unit WITH prefix
            if (newStr.Equals("Tpixel"))
            {
                newStr = "TBit";
                prefixFactor *= 10.0;
            }
            for (int i = 0; i < m_unitText.Length; i++)
            {
                if (newStr.Equals(UnitText((UnitType)i), StringComparison.OrdinalIgnoreCase))
                {
                    unit = (UnitType)i;
                    return true;
                }
            }
            // The caller may see a prefix factor already set even though this returns false.
            return false;
        }

        /// <summary>
        /// Finds the last digit in the text, builds the value from the unit text after it, and then
        /// reparses the whole string with FromString. The result of the unit parse is not checked,
        /// so an unknown unit leaves the unit as NoUnit. Text without digits is handled by the
        /// special words below.
        /// </summary>
        public static VFValue Parse(string str)
        {
            VFValue val;
            int indexLastNumber=-1;
            UnitType unit;
            double prefixFactor;

            int nextNumber = -1;
            do
            {
                nextNumber = str.IndexOfAny(m_digits, nextNumber + 1);
                if (nextNumber >= 0)
                    indexLastNumber = nextNumber;
            } while (nextNumber >= 0);
            if (indexLastNumber < 0)
            {
                if (str.StartsWith("Infinity"))
                {
                    // The substring starts one character past the word, so a single separator such
                    // as a space is skipped. For example, "Infinity V" leaves "V".
                    indexLastNumber = "Infinity".Length;
                    string right = str.Substring(Math.Min(indexLastNumber + 1, str.Length)).Trim();
                    VFValue.UnitFromString(right, out prefixFactor, out unit);
                    val = new VFValue(double.PositiveInfinity, unit);
                }
                else if (str.StartsWith("-Infinity"))
                {
                    indexLastNumber = "-Infinity".Length;
                    string right = str.Substring(Math.Min(indexLastNumber + 1, str.Length)).Trim();
                    VFValue.UnitFromString(right, out prefixFactor, out unit);
                    val = new VFValue(double.NegativeInfinity, unit);
                }
                else if (str.StartsWith("Invalid"))
                {
                    indexLastNumber = "Invalid".Length;
                    val = new VFValue(double.NaN, UnitType.NoUnit);
                } else
                {
                    // Text with no digits and no special word becomes 0 in whatever unit the text
                    // names. A bare "V", for example, gives 0 V.
                    VFValue.UnitFromString(str, out prefixFactor, out unit);
                    val = new VFValue(0.0, unit);
                }
            }
            else
            {
                string right = str.Substring(indexLastNumber + 1).Trim();
                VFValue.UnitFromString(right, out prefixFactor, out unit);
                val = new VFValue(0.0, unit);
                val.FromString(str);
            }
            return val;
        }
        #endregion Formatting / prefix helper function
        
        #region Setter / Getter

        public UnitType Unit
        {
            get { return m_unit; }
            set { m_unit = value; }
        }

        /// <summary>
        /// The array contain suitable names for all unit labes that are implemented in the class and used
        /// by the coder. If you like to introduce a new unit, then you must extend this array as last 
        /// array entry!
        /// </summary>
        private static String[] m_unitText = { "", "x/x", "%", "dB", "meter", "s", "Hz", "dBc/Hz", "V", "A", 
            "Ohm", "W","dBm", "Bit/s", "°C", "UI", "°", " ", "TBit", "ppm", "Vs", "Sa/s", "pts", "dBmV", "ppm/us", ""};

        protected static char[] m_digits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};

        #endregion Setter / Getter

        #region Additional Support methods

        /// <summary>
        /// Same search as FindSuitableUnitPrefix, but it yields exponent text such as "E+6" instead
        /// of a letter. Bit error rates use it.
        /// </summary>
        public static void FindSuitableUnitExponent(double number, out string exponent, out double newNumber)
        {
            if (number == 0)
            {
                exponent = "";
                newNumber = 0;
                return;
            }
            for (int i = 0; i < m_numPrefixes - 1; i++)
            {
                if (Math.Abs(number) < 0.999999999999 * m_prefixFactor[i+1])
                {
                    exponent = m_prefixExponent[i];
                    newNumber = number / m_prefixFactor[i];
                    return;
                }
            }
            exponent = m_prefixExponent[m_numPrefixes-1];
            newNumber = number / m_prefixFactor[m_numPrefixes-1];
        }

        /// <summary>
        /// Picks the largest prefix that keeps the magnitude at 1 or above. For example, 0.0047
        /// gives "m" and 4.7, and 1500 gives "k" and 1.5. The factor 0.999999999999 sends values
        /// just under a boundary, such as 999.9999999999999, to the next prefix, so they show as 1k
        /// and not 1000. Magnitudes below 1E-15 always use "a", and those from about 1E+15 up
        /// always use "P". Zero returns "" and 0, because no prefix fits it.
        /// </summary>
        public static void FindSuitableUnitPrefix(double number, out string prefix, out double newNumber)
        {
            if(number == 0)
            {
                prefix = ""; 
                newNumber = 0;
                return;
            }
            for (int i = 0; i < m_numPrefixes - 1; i++)
            {
                if (Math.Abs(number) < 0.999999999999 * m_prefixFactor[i+1])
                {
                    prefix = m_prefix[i];
                    newNumber = number / m_prefixFactor[i];
                    return;
                }
            }
            prefix = m_prefix[m_numPrefixes - 1];
            newNumber = number / m_prefixFactor[m_numPrefixes - 1];
        }

        /// <summary>
        /// Must equal the length of m_prefixFactor, m_prefix and m_prefixExponent. Those three
        /// arrays are parallel and sorted by ascending factor.
        /// </summary>
        private static int m_numPrefixes = 12;
        private static double[] m_prefixFactor = { 1E-18, 1E-15, 1E-12, 1E-9, 1E-6, 1E-3, 1, 1E+3, 1E+6, 1E+09, 1E+12, 1E+15 };
        private static string[] m_prefix = { "a", "f", "p", "n", "u", "m", "", "k", "M", "G", "T", "P" };
        private static string[] m_prefixExponent = { "E-18", "E-15", "E-12", "E-9", "E-6", "E-3", "", "E+3", "E+6", "E+9", "E+12", "E+15" };
        /// <summary>
        /// The prefix letters accepted when parsing. These are the entries of m_prefix without the
        /// empty one.
        /// </summary>
        private static char[] m_prefixCharacters = { 'a', 'f', 'p', 'n', 'u', 'm', 'k', 'M', 'G', 'T', 'P'};

        /// <summary>
        /// Exact, case-sensitive lookup in m_prefix. The empty string matches the unit entry with
        /// factor 1. When nothing matches, this returns false with factor -1.
        /// </summary>
        public static bool GetUnitPrefixFactor(string unitPrefix, out double factor)
        {
            factor = -1;
            for (int i = 0; i < m_numPrefixes; i++)
                if (unitPrefix == m_prefix[i])
                {
                    factor = m_prefixFactor[i];
                    return true;
                }
            return false;
        }
        #endregion Additional Support methods
        #region Unit conversion methods

        /// <summary>
        /// Converts a value to another unit.
        /// </summary>
        /// <param name="name">Name for the new object</param>
        /// <param name="unit">New unit for the new object</param>
        /// <returns>New object with new unit</returns>
        public VFValue ConvertTo(string name, UnitType unit)
        {
            VFValue retVal = null;
            if (unit.Value == this.Unit.Value)
            {
                // A copy keeps the limits only where the source has them set.
                retVal = new VFValue(this);
                retVal.Name = name;
            }
            else
            {
                switch (Unit.Value)
                {
                    case (int)UnitType.Length:
                    case (int)UnitType.PhaseNoise:
                    case (int)UnitType.Resistance:
                    case (int)UnitType.BER:
                        break;
                    case (int)UnitType.NoUnit:
                        if (unit.Value == (int)UnitType.Ratio)
                            retVal = new VFValue(name, Value, unit);
                        else if (unit.Value == (int)UnitType.Percentage)
                            retVal = new VFValue(name, Value * 100, unit);
                        else if (unit.Value == (int)UnitType.Decibel && Value > 0.0)
                            retVal = new VFValue(name, 20 * Math.Log10(Value), unit);
                        break;
                    case (int)UnitType.Ratio:
                        if (unit.Value == (int)UnitType.NoUnit)
                            retVal = new VFValue(name, Value, unit);
                        else if (unit.Value == (int)UnitType.Percentage)
                            retVal = new VFValue(name, Value * 100, unit);
                        else if (unit.Value == (int)UnitType.Decibel && Value > 0.0)
                            retVal = new VFValue(name, 20 * Math.Log10(Value), unit);
                        break;
                    case (int)UnitType.Percentage:
                        if (unit.Value == (int)UnitType.NoUnit)
                            retVal = new VFValue(name, Value / 100.0, unit);
                        else if (unit.Value == (int)UnitType.Ratio)
                            retVal = new VFValue(name, Value / 100.0, unit);
                        else if (unit.Value == (int)UnitType.Decibel && Value > 0.0)
                            retVal = new VFValue(name, 20 * Math.Log10(Value/100.0), unit);
                        break;
                    case (int)UnitType.Decibel:
                        if (unit.Value == (int)UnitType.NoUnit)
                            retVal = new VFValue(name, Math.Pow(10.0, Value / 20.0), unit);
                        else if (unit.Value == (int)UnitType.Ratio)
                            retVal = new VFValue(name, Math.Pow(10.0, Value / 20.0), unit);
                        else if (unit.Value == (int)UnitType.Percentage)
                            retVal = new VFValue(name, 100 * Math.Pow(10.0, Value / 20.0), unit);
                        break;
                    case (int)UnitType.Time:
                        if (unit.Value == (int)UnitType.Frequency && Value > 0.0)
                            retVal = new VFValue(name, 1 / Value, unit);
                        break;
                    case (int)UnitType.Frequency:
                        if (unit.Value == (int)UnitType.Time && Value > 0.0)
                            retVal = new VFValue(name, 1 / Value, unit);
                        break;
                    // Ohmsche Gleichungen
                    case (int)UnitType.Voltage:
                        if (unit.Value == (int)UnitType.Current)
                            retVal = new VFValue(name, Value / 50.0, unit);
                        else if (unit.Value == (int)UnitType.Power)
                            retVal = new VFValue(name, Value * Value / 50.0, unit);
                        break;
                    case (int)UnitType.Current:
                        if (unit.Value == (int)UnitType.Voltage)
                            retVal = new VFValue(name, Value * 50.0, unit);
                        else if (unit.Value == (int)UnitType.Power)
                            retVal = new VFValue(name, Value * Value * 50.0, unit);
                        break;
                    case (int)UnitType.Power:
                        if (unit.Value == (int)UnitType.Voltage && Value >= 0.0)
                            retVal = new VFValue(name, Math.Sqrt(Value * 50.0), unit);
                        else if (unit.Value == (int)UnitType.Current && Value >= 0.0)
                            retVal = new VFValue(name, Math.Sqrt(Value / 50.0), unit);
                        else if (unit.Value == (int)UnitType.LogPower && Value > 0.0)
                            retVal = new VFValue(name, 10 * Math.Log10(Value), unit);
                        break;
                    case (int)UnitType.LogPower:
                        if (unit.Value == (int)UnitType.Power)
                            retVal = new VFValue(name, Math.Pow(10.0, Value / 10.0), unit);
                        break;
                    // fall through
                    default:
                        retVal = new VFValue(name, Value, unit);
                        break;
                }
            }


            return retVal;
        }
        #endregion Unit conversion methods
    }

    /// <summary>
    /// This class represents an electrical or physical Value, like Voltage, Timing, etc., with
    /// uncertainty. The value type class VFValue does not hold uncertainty.
    /// 
    /// The class allows to create and use a Value without thinking about the physical 
    /// (SI or fancy) unit and how to      use prefices.
    /// </summary>
    /// 
    public class VFUncertainValue : VFValue
    {
        #region Constructors

        /// <summary>
        /// A plain double converts into a value with NoUnit and zero uncertainty.
        /// </summary>
        static public implicit operator VFUncertainValue(double d)
        {
            return new VFUncertainValue(d, 0, UnitType.NoUnit);
        }
        /// <summary>
        /// Constructor for a Value variable
        /// </summary>
        /// <param name="number">Number of the Value variable</param>
        /// <param name="uncertainty">Initial and default uncertainty of the Value variable</param>
        /// <param name="unit">Unit Type of the Value variable</param>
        public VFUncertainValue(double number, double uncertainty, UnitType unit)
            : base(number, unit)
        {
            Uncertainty = uncertainty;
            Name = "Uncertain " + Name;
        }

        /// <summary>
        /// Constructor for a Value variable
        /// </summary>
        /// <param name="name">Name of the Value variable</param>
        /// <param name="number">Number of the Value variable</param>
        /// <param name="uncertainty">Initial and default uncertainty of the Value variable</param>
        /// <param name="unit">Unit Type of the Value variable</param>
        public VFUncertainValue(String name, double number, double uncertainty, UnitType unit)
            : base(name, number, unit)
        {
            Uncertainty = uncertainty;
        }

        /// <summary>
        /// Basic copy method
        /// </summary>
        /// <param name="uncertainValue"></param>
        public VFUncertainValue(VFUncertainValue uncertainValue)
            : base(uncertainValue)
        {
            Uncertainty=uncertainValue.Uncertainty;
        }
        #endregion Constructors

        #region Getter

        public override void CopyTo(VFObject obj)
        {
            base.CopyTo(obj);
            (obj as VFUncertainValue).Uncertainty = Uncertainty;
        }

        /// <summary>
        /// Formated output string of Probe Value
        /// </summary>
        /// <returns></returns>
        public sealed override string ToFormattedNumberString()
        {
            // Sealed, and allowed only on the exact type. The output joins the value, the unit,
            // "±", the uncertainty and the unit again.
            if(GetType()!=typeof(VFUncertainValue))
                throw new System.ApplicationException("Calling 'ToFormattedNumberString' is not implemented so far for classes derived from 'VFUncertainValue'");
            return String.Format("{0}{2}±{1}{2}", VFNumber.ToFormattedNumberString(Value), VFNumber.ToFormattedNumberString(Uncertainty), VFValue.UnitText(Unit));
        }
        /// <summary>
        /// 
        /// String output with value and uncertainty
        /// </summary>
        /// <returns></returns>
        protected override string ToString(double value)
        {
            String left, right;
            double valLeft, valRight;

            // The value and the uncertainty each get their own prefix. For example, 0.0015 with
            // uncertainty 2E-6 in s gives "1.5ms+-2us".
            VFValue.FindSuitableUnitPrefix(value, out left, out valLeft);
            VFValue.FindSuitableUnitPrefix(Uncertainty, out right, out valRight);

            return String.Format("{0}{1}{4}+-{2}{3}{4}", valLeft, left, valRight, right, VFValue.UnitText(Unit));
        }
        #endregion Getter

        #region Parsing

        /// <summary>
        /// Parses "value+-uncertainty", for example "1.5mV+-0.1mV". The loop finds a '+' directly
        /// followed by '-'. Here '+' is at 5 and '-' at 6, so lastPosition is 7, the value text is
        /// "1.5mV" and the uncertainty text is "0.1mV". With no "+-", the whole text is the value
        /// and the uncertainty becomes 0.
        /// </summary>
        public override bool FromString(System.String str)
        {
            int lastPlus = -1;
            int lastMinus = -1;
            int lastPosition = -1;
            do
            {
                lastPlus = str.IndexOf('+', lastPlus + 1);
                lastMinus = str.IndexOf('-', lastPlus + 1);
                if (lastMinus == (lastPlus + 1) && lastMinus > 0)
                {
                    lastPosition = lastMinus + 1;
                    lastPlus = -1;
                }
            } while (lastPlus >= 0);

            String valStr, uncertainStr;
            if (lastPosition > 1)
            {
                valStr = str.Substring(0, lastPosition - 2);
                uncertainStr = str.Substring(lastPosition);
            }
            else
            {
                valStr = str;
                uncertainStr = "";
            }
            if (valStr.Length == 0 && uncertainStr.Length == 0)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not extract value and uncertainty from string \"{0}\"", str);
                return (false);
            }
            UnitType unit = UnitType.NoUnit;
            // The uncertainty is parsed first. Its unit is then used when the value part is empty,
            // as in "+-0.1mV", which gives value 0 in mV.
            if (uncertainStr.Length > 0)
            {
                VFValue val = new VFValue(0.0, UnitType.NoUnit);
                if (!val.FromString(uncertainStr))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not initialize uncertainty from string \"{0}\"", uncertainStr);
                    return false;
                }
                Uncertainty = val.Value;
                unit = val.Unit;
            }
            if (valStr.Length > 0)
            {
                if (!base.FromString(valStr))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not initialize value from string \"{0}\"", valStr);
                    return false;
                }
            }
            else
            {
                Value = 0.0;
                m_unit = unit;
            }
            if (uncertainStr.Length == 0)
                Uncertainty = 0.0;

            // When both parts are given, their units must agree. If they do not, false is
            // returned, but Value and Uncertainty have already been changed.
            if ((valStr.Length > 0) && (uncertainStr.Length > 0) && (Unit != unit))
            {
                Log(VFLogSeverityTypeE.Critical, "Unit mismatch between value and uncertainty for \"{0}\"", str);
                return false;
            }
            return true;
        }
        #endregion Parsing

        #region Setters

        /// <summary>
        /// Adds a Gaussian distributed number to the value.
        /// This method implements the variation generation using the inverse
        /// integral function. 
        /// 
        /// The randomness is good enough to generate a good gaussian distributed
        /// Gaussian distributed variation of the value.
        /// 
        /// </summary>
        public void ApplyGaussianDistribution()
        {
            double random = m_random.NextDouble();

            // Maps NextDouble's [0,1) onto about [0.000999,1), so Math.Log never sees 0. The
            // largest offset is then sqrt(-ln 0.000999), about 2.63 times the uncertainty.
            random = (random + 0.001) / 1.001; // Avoid extreme values and 0.

            // The magnitude comes from sqrt(-ln r) times the absolute uncertainty. A second draw
            // picks the sign, with about equal odds. Math.Sign of exactly 0 gives no change.
            Value += Math.Sqrt(-Math.Log(random)) * Math.Abs(Uncertainty) * Math.Sign(m_random.NextDouble() - 0.5);
        }
        #endregion

        #region Getters / Setters

        /// <summary>
        /// Returns the current uncertainty for the value.
        /// </summary>
        public double Uncertainty
        {
            get { return m_uncertainty; }
            // Stored as a magnitude, so a negative input such as -0.2 is kept as 0.2.
            set { m_uncertainty = Math.Abs(value); }
        }
        #endregion

        #region Member

        /// <summary>
        /// Random number generator for Value variables
        /// </summary>
        private static Random m_random = new Random();

        /// <summary>
        /// Value for Uncertainty.
        /// The default value is the uncertainty for the Variable
        /// </summary>
        private Double m_uncertainty;
        #endregion
    }

    /// <summary>
    /// General user exception class
    /// This class is thrown in the case of a general user exception occurring
    /// </summary>
    public class VFUserException : VFException
    {
        /// <summary>
        /// Creates a new user exception with the specified error message.
        /// </summary>
        /// <param name="message">The message text to be displayed.</param>
        public VFUserException(System.String message)
            : base(message)
        { }

        /// <summary>
        /// Creates a new user exception (empty message).
        /// </summary>
        public VFUserException()
            : base("User Exception")
        { }

        public VFUserException(System.String message, Exception innerException)
            : base(message, innerException)
        { }
    }

    /// <summary>
    /// Special VFUserException class
    /// 
    /// This class is thrown to indicate that the execution has been stopped on
    /// user request and the the execution trace should be stopped.
    /// For example it indicated by this class that the execution should be 
    /// stopped (Abort)
    /// devices are reserved
    /// </summary>
    public class VFUserAbortException : VFUserException
    {
        /// <summary>
        /// Creates a new user AbortException with the specified error message.
        /// </summary>
        /// <param name="message">The message text to be displayed.</param>
        public VFUserAbortException(System.String message)
            : base(message)
        { }

        /// <summary>
        /// Creates a new VFUserAbortException (empty message).
        /// </summary>
        public VFUserAbortException()
            : base("User Abort Exception")
        { }

        public VFUserAbortException(System.String message, Exception innerException)
            : base(message, innerException)
        { }
    }       
}
