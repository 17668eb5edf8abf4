using System;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using System.Windows.Forms;
using System.Data;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// A specification (or spec for short) defines a range of number where a test passes or fails. The result of a specification is not commutative, i.e. a spec has an orientation.
    /// A spec's boundaries are defined by absolute values and by a relative percentage of another value :
    /// MinAbsolute + SetValue * MinRelative
    /// </summary>
    public class VFSpecification : VFPropertyOwner
    {
        private VFValue m_minAbsolute = null;
        private VFValue m_maxAbsolute = null;
        private VFValue m_minRelative = null;
        private VFValue m_maxRelative = null;

        /// <summary>
        /// Constructor that creates a new symmetrical (same upper and lower limit) specification
        /// </summary>
        /// <param name="name">The name of this specification</param>
        /// <param name="absolute">The symmetrical absolute part of the limits, set this to null if only a relative limit is required</param>
        /// <param name="relative">The symmetrical relative part of the limits, set this to null if only an absolute limit is required</param>
        public VFSpecification(string name, VFValue absolute, VFValue relative)
            : base(name)
        {
            // A null absolute part becomes 0.0 with unit uNone, so it adds nothing to the limits
            // and skips the unit check in IsWithin.
            if (absolute != null) m_minAbsolute = new VFValue(absolute); else m_minAbsolute = new VFValue(0.0, UnitType.NoUnit);
            // The symmetrical constructor stores the lower limit as the negated copy of the given
            // value. For example, an absolute value of 0.5 gives limits of -0.5..0.5.
            m_minAbsolute.Value = -m_minAbsolute.Value;
            m_minAbsolute.Name = "Minimum Absolute";
            if (absolute != null) m_maxAbsolute = new VFValue(absolute); else m_maxAbsolute = new VFValue(0.0, UnitType.NoUnit);
            m_maxAbsolute.Name = "Maximum Absolute";

            // Relative parts are always stored in per-unit, so any percentage given is converted
            // here. The limit formulas multiply by this value directly.
            if (relative != null) m_minRelative = relative.ConvertTo("Minimum Relative", UnitType.Ratio); else m_minRelative = new VFValue("Minimum Relative", 0.0, UnitType.Ratio);
            // The negation happens after conversion, so the lower relative limit is the mirror
            // image of the upper one.
            m_minRelative.Value = -m_minRelative.Value;
            if (relative != null) m_maxRelative = relative.ConvertTo("Maximum Relative", UnitType.Ratio); else m_maxRelative = new VFValue("Maximum Relative", 0.0, UnitType.Ratio);

            // The same objects held in the fields are added as properties, so changing them
            // through Properties changes the limits used by IsWithin.
            this.Properties.Add(m_minAbsolute);
            this.Properties.Add(m_maxAbsolute);
            this.Properties.Add(m_minRelative);
            this.Properties.Add(m_maxRelative);
        }

        /// <summary>
        /// Constructor to create a free-style specification, where the min. and max. absolute and relative limits can be freely chosen
        /// </summary>
        /// <param name="name">The name of this specification</param>
        /// <param name="minAbsolute">The minimum absolute value, set to null if not needed</param>
        /// <param name="maxAbsolute">The maximum absolute value, may not be null and needs to be larger than the minimum absolute value</param>
        /// <param name="minRelative">The minimum relative value, set to null if not needed, unit must be UnitTypePu or UnitTypePercent</param>
        /// <param name="maxRelative">The maximum relative value, may not be null and needs to be larger than the minimum relative value, unit must be UnitTypePu or UnitTypePercent</param>
        public VFSpecification(string name, VFValue minAbsolute, VFValue maxAbsolute, VFValue minRelative, VFValue maxRelative)
            : base(name)
        {
            // Unlike the symmetrical constructor, no value is negated here. The caller must pass
            // the lower limits with their sign already set, for example -0.5 rather than 0.5.
            if (minAbsolute != null) m_minAbsolute = new VFValue(minAbsolute); else m_minAbsolute = new VFValue(0.0, UnitType.NoUnit);
            m_minAbsolute.Name = "Minimum Absolute";
            if (maxAbsolute != null) m_maxAbsolute = new VFValue(maxAbsolute); else m_maxAbsolute = new VFValue(0.0, UnitType.NoUnit);
            m_maxAbsolute.Name = "Maximum Absolute";

            // Relative values are converted to per-unit, as in the symmetrical constructor. A null
            // relative value yields 0.0 pu, which leaves only the absolute limit.
            if (minRelative != null) m_minRelative = minRelative.ConvertTo("Minimum Relative", UnitType.Ratio); else m_minRelative = new VFValue("Minimum Relative", 0.0, UnitType.Ratio);
            if (maxRelative != null) m_maxRelative = maxRelative.ConvertTo("Maximum Relative", UnitType.Ratio); else m_maxRelative = new VFValue("Maximum Relative", 0.0, UnitType.Ratio);

            this.Properties.Add(m_minAbsolute);
            this.Properties.Add(m_maxAbsolute);
            this.Properties.Add(m_minRelative);
            this.Properties.Add(m_maxRelative);
        }

        /// <summary>
        /// Checks whether a measurement is within spec. This method assumes that the specification does not contain a relative part.
        /// </summary>
        /// <param name="measValue">The value measured</param>
        /// <returns>True if the measured value is within the spec, false otherwise</returns>
        public bool IsWithin(VFUncertainValue measValue) { return IsWithin(measValue, (VFValue)null); }
        /// <summary>
        /// Checks whether a measurement is within spec. This method assumes that the specification does not contain a relative part.
        /// </summary>
        /// <param name="measValue">The value measured</param>
        /// <returns>True if the measured value is within the spec, false otherwise</returns>
        public bool IsWithin(VFValue measValue) { return IsWithin(new VFUncertainValue(measValue.Name, measValue.Value, 0.0, measValue.Unit), (VFValue)null); }

        /// <summary>
        /// Checks whether a measurement is within spec
        /// </summary>
        /// <param name="measValue">The value measured</param>
        /// <param name="setValue">The set value</param>
        /// <returns>True if the measured value is within the spec, false otherwise</returns>
        public bool IsWithin(VFValue measValue, VFValue setValue) { return IsWithin(new VFUncertainValue(measValue.Name, measValue.Value, 0.0, measValue.Unit), setValue); }
        /// <summary>
        /// Checks whether a measurement is within spec
        /// </summary>
        /// <param name="measValue">The value measured</param>
        /// <param name="setValue">The set value</param>
        /// <returns>True if the measured value is within the spec, false otherwise</returns>
        public bool IsWithin(VFValue measValue, double setValue) { return IsWithin(new VFUncertainValue(measValue.Name, measValue.Value, 0.0, measValue.Unit), new VFValue(setValue, measValue.Unit)); }
        /// <summary>
        /// Checks whether a measurement is within spec
        /// </summary>
        /// <param name="measValue">The measured value</param>
        /// <param name="uncertainty">The uncertainty in which the measured value should be checked</param>
        /// <param name="setValue">The set value</param>
        /// <returns>True if the measured value is within the spec, false otherwise</returns>
        public bool IsWithin(double measValue, double uncertainty, double setValue) { return IsWithin(new VFUncertainValue("dummy", measValue, uncertainty, UnitType.NoUnit), new VFValue(setValue, UnitType.NoUnit)); }
        /// <summary>
        /// Checks whether a measurement is within spec
        /// </summary>
        /// <param name="measValue">The value measured</param>
        /// <param name="uncertainty">The uncertainty in which the measured value should be checked</param>
        /// <param name="setValue">The set value</param>
        /// <returns>True if the measured value is within the spec, false otherwise</returns>
        public bool IsWithin(double measValue, double uncertainty, VFValue setValue) { return IsWithin(new VFUncertainValue("dummy", measValue, uncertainty, setValue.Unit), setValue); }

        /// <summary>
        /// Checks whether a measurement is within spec
        /// </summary>
        /// <param name="measValue">The value measured</param>
        /// <param name="setValue">The set value</param>
        /// <returns>True if the measured value is within the spec, false otherwise</returns>
        public bool IsWithin(VFUncertainValue measValue, VFValue setValue)
        {
            // Unit mismatches are only logged; the check still goes on and compares the plain
            // numbers.
            if ((setValue != null) && (measValue.Unit != setValue.Unit)) this.Log(VFLogSeverityTypeE.Critical, "Unit mismatch between set value and measured value");
            // A spec limit with unit uNone, such as the default created for a null argument, is
            // never compared for units.
            if ((measValue.Unit != this.MinAbsolute.Unit) && (this.MinAbsolute.Unit != UnitType.NoUnit)) this.Log(VFLogSeverityTypeE.Critical, "Unit mismatch between spec min absolute value and value to be checked");
            if ((measValue.Unit != this.MaxAbsolute.Unit) && (this.MaxAbsolute.Unit != UnitType.NoUnit)) this.Log(VFLogSeverityTypeE.Critical, "Unit mismatch between spec max absolute value and value to be checked");

            // Infinite or NaN readings always fail, whatever the limits are.
            if (Double.IsInfinity(measValue.Value)) return false;
            if (Double.IsNaN(measValue.Value)) return false;

            double min, max;
            if (setValue != null)
            {
                // The relative part scales with the magnitude of the set value, so a negative set
                // point gets as wide a band as a positive one. For example, with MinAbsolute
                // -0.01, MinRelative -0.001 pu and a set value of -10, min = -0.01 + 10 * -0.001 =
                // -0.02.
                min = this.MinAbsolute.Value + Math.Abs(setValue.Value) * MinRelative.Value;
                max = this.MaxAbsolute.Value + Math.Abs(setValue.Value) * MaxRelative.Value;
            }
            else
            {
                min = this.MinAbsolute.Value;
                max = this.MaxAbsolute.Value;
            }
            // A NaN uncertainty would turn min and max into NaN, and every comparison below would
            // then be false, so the check would report a pass. Rejecting it here prevents that.
            if (Double.IsNaN(measValue.Uncertainty)) return false;
            // The uncertainty is applied as a guard band that narrows the allowed range from both
            // sides. For example, a band of -0.02..0.02 with an uncertainty of 0.005 becomes
            // -0.015..0.015, so a value is only accepted if its whole uncertainty interval fits.
            min += measValue.Uncertainty;
            max -= measValue.Uncertainty;
            double setV = 0.0;
            if (setValue != null) setV = setValue.Value;
            // The limits are compared against the deviation from the set value, not the raw
            // reading. Without a set value, setV stays 0.0, so the raw measured value itself is
            // compared to the absolute limits.
            if ((measValue.Value - setV < min) || (measValue.Value - setV > max)) return false;
            return true;
        }

        /// <summary>
        /// Checks whether a measurement is within spec
        /// </summary>
        /// <param name="measValue">The value measured</param>
        /// <param name="setValue">The set value</param>
        /// <returns>True if the measured value is within the spec, false otherwise</returns>
        public bool IsWithin(VFUncertainValue measValue, double setValue)
        {
            // The set value takes the unit of the measured value, so no unit mismatch is logged
            // for it.
            return IsWithin(measValue, new VFValue(setValue, measValue.Unit));
        }

        /// <summary>
        /// The minimum absolute value of this spec
        /// </summary>
        public VFValue MinAbsolute { get { return m_minAbsolute; } }
        /// <summary>
        /// The maximum absolute value of this spec
        /// </summary>
        public VFValue MaxAbsolute { get { return m_maxAbsolute; } }

        /// <summary>
        /// The center absolute value of this spec (mean of min and max absolute)
        /// </summary>
        public VFValue CenterAbsolute { get { return new VFValue("Center Absolute", ((m_minAbsolute.Value + m_maxAbsolute.Value) / 2.0), m_maxAbsolute.Unit); } }

        /// <summary>
        /// The minimum relative value of this spec
        /// </summary>
        public VFValue MinRelative { get { return m_minRelative; } }
        /// <summary>
        /// The maximum relative value of this spec
        /// </summary>
        public VFValue MaxRelative { get { return m_maxRelative; } }

        /// <summary>
        /// Gets the upper spec limit for a given setting
        /// </summary>
        /// <param name="setValue">The setting used for this condition</param>
        /// <returns>The upper spec limit</returns>
        public double GetUpperLimit(VFValue setValue)
        {
            // This uses the same formula as IsWithin but without the uncertainty guard band.
            // setValue must not be null here.
            return this.MaxAbsolute.Value + Math.Abs(setValue.Value) * MaxRelative.Value;
        }

        /// <summary>
        /// Gets the lower spec limit for a given setting
        /// </summary>
        /// <param name="setValue">The setting used for this condition</param>
        /// <returns>The lower spec limit</returns>
        public double GetLowerLimit(VFValue setValue)
        {
            // This uses the same formula as IsWithin but without the uncertainty guard band.
            // setValue must not be null here.
            return this.MinAbsolute.Value + Math.Abs(setValue.Value) * MinRelative.Value;
        }

        /// <summary>
        /// Creates a new data table where a spec can be saved to
        /// </summary>
        /// <returns>Returns an unused data table with the necessary columns for a spec</returns>
        public static DataTable GetNewDataTable()
        {
            DataTable table = new DataTable("VFSpecification");
            // Every limit column is stored as a string, so each value keeps its unit text
            // alongside the number.
            table.Columns.Add("Name", Type.GetType("System.String"));
            table.Columns.Add("Description", Type.GetType("System.String"));
            table.Columns.Add("MinAbsolute", Type.GetType("System.String"));
            table.Columns.Add("MaxAbsolute", Type.GetType("System.String"));
            table.Columns.Add("MinRelative", Type.GetType("System.String"));
            table.Columns.Add("MaxRelative", Type.GetType("System.String"));
            return table;
        }
        /// <summary>
        /// Saves this spec to a data table
        /// </summary>
        /// <param name="table">The data table to save to</param>
        public void SaveToDataTable(DataTable table)
        {
            DataRow row = table.NewRow();
            row["Name"] = this.Name;
            row["Description"] = this.Description;
            // LoadFromDataTable reads these strings back through VFValue.Parse, so this text
            // format and the parser have to match.
            row["MinAbsolute"] = m_minAbsolute.ToString();
            row["MaxAbsolute"] = m_maxAbsolute.ToString();
            row["MinRelative"] = m_minRelative.ToString();
            row["MaxRelative"] = m_maxRelative.ToString();
            table.Rows.Add(row);
        }
        /// <summary>
        /// Create a new spec instance from a given data table
        /// </summary>
        /// <param name="table">The table to load from</param>
        /// <param name="row">The row in the table to load from</param>
        /// <returns>A newly instantiated spec object, or null if the table contains an error</returns>
        public static VFSpecification LoadFromDataTable(DataTable table, int row)
        {
            // Returns null for a null table or a row index past the end, instead of throwing.
            if ((table == null) || (row >= table.Rows.Count)) return null;
            DataRow dataRow = table.Rows[row];
            string name = (string)dataRow["Name"];
            // Loading always uses the free-style constructor. The stored minimum values already
            // carry their sign, so nothing is negated a second time.
            VFValue minA = VFValue.Parse((string)dataRow["MinAbsolute"]);
            VFValue maxA = VFValue.Parse((string)dataRow["MaxAbsolute"]);
            VFValue minRel = VFValue.Parse((string)dataRow["MinRelative"]);
            VFValue maxRel = VFValue.Parse((string)dataRow["MaxRelative"]);

            // Description is not a constructor argument, so it is set afterwards with an object
            // initializer.
            return new VFSpecification(name, minA, maxA, minRel, maxRel) { Description = (string)dataRow["Description"] };
        }
        public string ToFormattedNumberString()
        {
            // Derived classes are rejected, since this method formats only the four limits of this
            // class.
            if (this.GetType() != typeof(VFSpecification)) throw new ApplicationException("Calling 'ToFormattedNumberString' is not implemented so far for classes derived from 'VFSpec'");
            string absText = "";
            // Equal and opposite absolute limits are shown as a single ± value. A zero limit is
            // shown as no text at all.
            if (this.MaxAbsolute.Value == -this.MinAbsolute.Value)
            {
                if (this.MaxAbsolute.Value != 0.0) absText = String.Format("±{0}{1}", VFNumber.ToFormattedNumberString(this.MaxAbsolute.Value), VFValue.UnitText(this.MaxAbsolute.Unit));
            }
            else
            {
                // A zero bound leaves its side of the " to " text empty.
                if (this.MinAbsolute.Value != 0.0) absText = String.Format("{0}{1}", VFNumber.ToFormattedNumberString(this.MinAbsolute.Value), VFValue.UnitText(this.MinAbsolute.Unit));
                absText += " to ";
                if (this.MaxAbsolute.Value != 0.0) absText += String.Format("{0}{1}", VFNumber.ToFormattedNumberString(this.MaxAbsolute.Value), VFValue.UnitText(this.MaxAbsolute.Unit));
            }
            string relText = "";
            // The relative part uses the same symmetry test as the absolute part.
            if (this.MaxRelative.Value == -this.MinRelative.Value)
            {
                if (this.MaxRelative.Value != 0.0)
                {
                    // The constructors always store relative values in uPu, so this branch only
                    // matters if a property's unit is changed afterwards.
                    if (this.MaxRelative.Unit == UnitType.Percentage)
                    {
                        if (Math.Abs(this.MaxRelative.Value) >= 0.1) relText = String.Format("±{0}%", this.MaxRelative.Value);
                        else relText = String.Format("±{0}ppm", this.MaxRelative.Value * 100.0);
                    }
                    else if (this.MaxRelative.Unit == UnitType.Ratio)
                    {
                        // Per-unit values are shown as percent from 0.001 upward, and as ppm below
                        // that. For example, 0.002 gives "±0.2%" and 0.0005 gives "±500ppm".
                        if (Math.Abs(this.MaxRelative.Value) >= 0.001) relText = String.Format("±{0}%", this.MaxRelative.Value * 100.0);
                        else relText = String.Format("±{0}ppm", this.MaxRelative.Value * 1e6);
                    }
                    else throw new ApplicationException(String.Format("I don't know how to format unit type '{0}' as relative part of a spec", this.MaxRelative.Unit.ToString()));
                }
            }
            else
            {
                // An asymmetric relative part is always written out, even when both ends are zero.
                relText = "and ";
                if (this.MinRelative.Unit == UnitType.Percentage)
                {
                    if (Math.Abs(this.MinRelative.Value) >= 0.1) relText += String.Format("{0}%", this.MinRelative.Value);
                    else relText += String.Format("{0}ppm", this.MinRelative.Value * 100.0);
                }
                else if (this.MinRelative.Unit == UnitType.Ratio)
                {
                    if (Math.Abs(this.MinRelative.Value) >= 0.001) relText += String.Format("{0}%", this.MinRelative.Value * 100.0);
                    else relText += String.Format("{0}ppm", this.MinRelative.Value * 1e6);
                }
                else throw new ApplicationException(String.Format("I don't know how to format unit type '{0}' as min. relative part of a spec", this.MinRelative.Unit.ToString()));
                relText += " to ";
                if (this.MaxRelative.Unit == UnitType.Percentage)
                {
                    if (Math.Abs(this.MaxRelative.Value) >= 0.1) relText += String.Format("{0}%", this.MaxRelative.Value);
                    else relText += String.Format("{0}ppm", this.MaxRelative.Value * 100.0);
                }
                else if (this.MaxRelative.Unit == UnitType.Ratio)
                {
                    if (Math.Abs(this.MaxRelative.Value) >= 0.001) relText += String.Format("{0}%", this.MaxRelative.Value * 100.0);
                    else relText += String.Format("{0}ppm", this.MaxRelative.Value * 1e6);
                }
                else throw new ApplicationException(String.Format("I don't know how to format unit type '{0}' as max. relative part of a spec", this.MaxRelative.Unit.ToString()));
            }
            // The two parts are always joined with a space, even when one of them is empty.
            return (absText + " " + relText);
        }
    }
}
