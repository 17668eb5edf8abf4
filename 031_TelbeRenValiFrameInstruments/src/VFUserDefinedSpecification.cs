using System;
using System.Collections;
using System.Data;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Defines a one dimensional specification of a single quantity.
    /// The z_specification defines the minimum and maximum values for which the measurement
    /// is accepted. The x-values corresponds to the quantity of interest - such as
    /// temperature, or frequency etc.
    /// The z-specification is interpolated by piecewise linear lines between x-values.
    /// </summary>
	public class VFUserDefinedSpecification : VFPropertyOwner
    {
        VFNumberArray1D m_x;
        VFNumberArray1D m_minSpec;
        VFNumberArray1D m_maxSpec;

        /// <summary>
        /// Constructs a 1 dimensional specification
        /// </summary>
        /// <param name="name">Name of specification</param>
		/// <param name="x">x-values</param>
		/// <param name="minSpec">Minimum specification for each x-value</param>
		/// <param name="maxSpec">Maximum specification for each x-value</param>
		public VFUserDefinedSpecification(string name, double[] x, double[] minSpec, double[] maxSpec)
            : base(name)
        {
            // All three arrays must have one entry per x-value, because interpolation reads the
            // same index from each. Empty arrays pass this check, and a later lookup at index 0
            // then has nothing to read.
            if (x.Length != minSpec.Length || x.Length != maxSpec.Length)
            {
                throw new System.ApplicationException("Array length mismatch");
            }
            // The doubles are copied into new lists, so changing the caller's arrays afterwards
            // does not alter the specification.
            m_x = new VFNumberArray1D("X Values", new ArrayList(x));
            m_minSpec = new VFNumberArray1D("Min Spec Values", new ArrayList(minSpec));
            m_maxSpec = new VFNumberArray1D("Max Spec Values", new ArrayList(maxSpec));
            Properties.Add(m_x);
            Properties.Add(m_minSpec);
            Properties.Add(m_maxSpec);
        }

        /// <summary>
        /// Constructs a 1 dimensional specification
        /// </summary>
        /// <param name="name">Name of specification</param>
        /// <param name="x">x-values</param>
        /// <param name="minSpec">Minimum specification for each x-value</param>
        /// <param name="maxSpec">Maximum specification for each x-value</param>
        public VFUserDefinedSpecification(string name, VFNumberArray1D x, VFNumberArray1D minSpec, VFNumberArray1D maxSpec)
            : base(name)
        {
            // This is the same length rule as the array constructor. It is also the path taken
            // when loading from a data table, so rows whose three lists differ in length throw
            // here.
            if (x.Count != minSpec.Count || x.Count != maxSpec.Count)
            {
                throw new System.ApplicationException("Array length mismatch");
            }
            // Each array is wrapped in a new VFNumberArray1D and renamed, so the property names
            // stay fixed whatever names the caller used.
            m_x = new VFNumberArray1D( x );
            m_x.Name = "X Values";
            m_minSpec = new VFNumberArray1D( minSpec );
            m_minSpec.Name = "Min Spec Values";
            m_maxSpec = new VFNumberArray1D( maxSpec );
            m_maxSpec.Name = "Max Spec Values";
            Properties.Add(m_x);
            Properties.Add(m_minSpec);
            Properties.Add(m_maxSpec);
        }

        /// <summary>
        /// Handle on x-values
        /// </summary>
        public VFNumberArray1D XValueList
        {
            // This returns the stored array itself, so edits through this handle change the
            // specification directly.
            get { return m_x; }
        }

        /// <summary>
        /// Handle on minimum specification values
        /// </summary>
        public VFNumberArray1D MinSpecList
        {
            get { return m_minSpec; }
        }

        /// <summary>
        /// Handle on maximum specification values
        /// </summary>
        public VFNumberArray1D MaxSpecList
        {
            get { return m_maxSpec; }
        }

        /// <summary>
        /// Indicates if a value is within the specification for the specified x-value
        /// Designed for measurements without an uncertainty
        /// Also returns false if the measuement or the x-value is Infinity or NaN,
        /// </summary>
        /// <param name="measValue">the measured value</param>
        /// <param name="xValue">X-value to be used</param>
        /// <returns>True if within specification</returns>
        public bool IsWithin( VFValue measValue, VFValue xValue )
        {
            // The measurement is given an uncertainty of 0, so the full interpolated min/max range
            // applies.
            return IsWithin(new VFUncertainValue(measValue.Name, measValue.Value, 0, measValue.Unit), xValue);
        }

        /// <summary>
        /// Indicates if a value is within the specification for the specified x-value
        /// Designed for measurements without an uncertainty
        /// The uncertainty of the specification is 0.
        /// Also returns false if the measuement or the x-value is Infinity or NaN,
        /// </summary>
        /// <param name="measValue">the measured value</param>
        /// <param name="xValue">X-value to be used</param>
        /// <returns>True if within specification</returns>
        public bool IsWithin( VFValue measValue, double xValue )
        {
            return IsWithin(new VFUncertainValue(measValue.Name, measValue.Value, 0, measValue.Unit), new VFValue(xValue, UnitType.NoUnit));
        }

        /// <summary>
        /// Indicates if a value is within the specification for the specified x-value
        /// The uncertainty of the specification is 0.
        /// Also returns false if the measuement or the x-value is Infinity or NaN,
        /// </summary>
        /// <param name="measValue">the measured value</param>
        /// <param name="uncertainty">the uncertainty of the measured value</param>
        /// <param name="xValue">X-value to be used</param>
        /// <returns>True if within specification</returns>
        public bool IsWithin(double measValue, double uncertainty, double xValue )
        {
            // Only the number is checked, so the name and unit given here play no part in the
            // result.
            return IsWithin(new VFUncertainValue("dummy", measValue, uncertainty, UnitType.NoUnit), new VFValue(xValue, UnitType.NoUnit));
        }

        /// <summary>
        /// Indicates if a value is within the specification for the specified x-value
        /// The uncertainty of the specification is 0.
        /// Also returns false if the measuement or the x-value is Infinity or NaN,
        /// </summary>
        /// <param name="measValue">the measured value</param>
        /// <param name="uncertainty">the uncertainty of the measured value</param>
        /// <param name="xValue">X-value to be used</param>
        /// <returns>True if within specification</returns>
        public bool IsWithin(double measValue, double uncertainty, VFValue xValue)
        {
            return IsWithin(new VFUncertainValue("dummy", measValue, uncertainty, UnitType.NoUnit), xValue);
        }

        /// <summary>
        /// Indicates if a value is within the specification for the specified x-value
        /// Also returns false if the measuement or the x-value is Infinity or NaN,
        /// </summary>
        /// <param name="measValue">the measured value</param>
        /// <param name="xValue">X-value to be used</param>
        /// <returns>True if within specification</returns>
        public bool IsWithin(VFUncertainValue measValue, double xValue)
        {
            return IsWithin(measValue, new VFValue(xValue, UnitType.NoUnit));
        }

        /// <summary>
        /// Indicates if a value is within the specification for the specified x-value
        /// Also returns false if the measuement or the x-value is Infinity or NaN,
        /// </summary>
        /// <param name="measValue">the measured value</param>
        /// <param name="xValue">X-value to be used</param>
        /// <returns>True if within specification</returns>
        public bool IsWithin(VFUncertainValue measValue, VFValue xValue)
        {
            // Infinity is rejected before any interpolation, so an infinite measurement fails even
            // at an x-value where the limits are infinite.
            if (Double.IsInfinity(measValue.Value))
            {
                // +/- Infinity always fails, independent of the uncertainty.
                return false;
            }
            if (Double.IsNaN(measValue.Value))
            {
                return false;
            }
            
            double minSpec;
            double maxSpec;
            // With a single x-value the specification is constant, and the limits at index 0 apply
            // to every x. With more than one, the limits are interpolated between the two
            // neighbouring x-values.
            if (m_x.Value.Count > 1)
            {
                int index1 = -99;
                int index2 = -99;
                // When no bracketing pair is found, for example for an x outside the tabulated
                // range, the measurement counts as outside the specification rather than raising
                // an error.
                if (!VFMath.FindNextNeighbors(xValue.Value, (double[])m_x.Value.ToArray(typeof(double)), out index1, out index2))
                {
                    return false;
                }
                if (!VFMath.LinearInterpolation(m_x[index1], m_x[index2], xValue.Value, m_minSpec[index1], m_minSpec[index2], out minSpec))
                {
                    return false;
                }
                if (!VFMath.LinearInterpolation(m_x[index1], m_x[index2], xValue.Value, m_maxSpec[index1], m_maxSpec[index2], out maxSpec))
                {
                    return false;
                }
            }
            else
            {
                // An empty specification reaches this line, because a count of 0 is not greater
                // than 1.
                minSpec = m_minSpec[0];
                maxSpec = m_maxSpec[0];
            }
            // The measured uncertainty narrows the accepted range: the minimum is raised and the
            // maximum is lowered by the uncertainty of the measurement.
            if (Double.IsNaN(measValue.Uncertainty))
            {
                return false;
            }
            // Example: limits 0 to 10 with an uncertainty of 1 accept only values from 1 to 9. If
            // the uncertainty is at least half the span, no value passes.
            minSpec = minSpec + measValue.Uncertainty;
            maxSpec = maxSpec - measValue.Uncertainty;
            // Special case: we are testing corrected for the measurement uncertainty. i.e. the test is as close 
            // to the specification limits that we dare without exceeding the specification if any uncertainty
            // components are hidden.
            // OBSERVE!!!!: The specification includes ALL uncertainty components.
            if (measValue.Value < minSpec || measValue.Value > maxSpec)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Evaluates if indicated value exceeds specification
        /// Uses linear interpolaton of specification
        /// NOTE: Observe, that this simply compares a measurement with a specification. All uncertainties must have been handled prior to the call.
        /// </summary>
        /// <param name="xValue"></param>
        /// <returns>Minimum value of specification at specified x-value</returns>
        public double MinAbsolute( VFValue xValue )
        {
            double minSpec;
            if (m_x.Value.Count > 1)
            {
                int index1 = -99;
                int index2 = -99;
                if (!VFMath.FindNextNeighbors(xValue.Value, (double[])m_x.Value.ToArray(typeof(double)), out index1, out index2))
                {
                    // On failure this returns -99, which cannot be told apart from a genuine limit
                    // of -99.
                    return -99;
                }
                if (!VFMath.LinearInterpolation(m_x[index1], m_x[index2], xValue.Value, m_minSpec[index1], m_minSpec[index2], out minSpec))
                {
                    return -99;
                }
            }
            else
            {
                // With a single x-value the limit is the same for any x.
                minSpec = m_minSpec[0];
            }
            return minSpec;
        }

        /// <summary>
        /// Evaluates if indicated value exceeds specification
        /// Uses linear interpolaton of specification
        /// NOTE: Observe, that this simply compares a measurement with a specification. All uncertainties must have been handled prior to the call.
        /// </summary>
        /// <param name="xValue"></param>
        /// <returns>Maximum value of specification at specified x-value</returns>
        public double MaxAbsolute( VFValue xValue )
        {
            double maxSpec;
            if (m_x.Value.Count > 1)
            {
                int index1 = -99;
                int index2 = -99;
                if (!VFMath.FindNextNeighbors(xValue.Value, (double[])m_x.Value.ToArray(typeof(double)), out index1, out index2))
                {
                    // On failure this returns -99, which cannot be told apart from a genuine limit
                    // of -99.
                    return -99;
                }
                if (!VFMath.LinearInterpolation(m_x[index1], m_x[index2], xValue.Value, m_maxSpec[index1], m_maxSpec[index2], out maxSpec))
                {
                    return -99;
                }
            }
            else
            {
                // With a single x-value the limit is the same for any x.
                maxSpec = m_maxSpec[0];
            }
            return maxSpec;
        }

        #region Database access

        /// <summary>
        /// Provides the columns for a datatable- for saving 1 dimensional specifications
        /// </summary>
        /// <returns>new Datatable</returns>
        public static DataTable GetNewDataTable()
        {
            DataTable result = new DataTable("VF1DimSpecification");
            // The three value lists are stored as strings from VFNumberArray1D.ToString and read
            // back with FromString in LoadFromDataTable.
            result.Columns.Add("Name", System.Type.GetType("System.String"));
            result.Columns.Add("Description", System.Type.GetType("System.String"));
            result.Columns.Add("X_Values", System.Type.GetType("System.String"));
            result.Columns.Add("MinSpecValues", System.Type.GetType("System.String"));
            result.Columns.Add("MaxSpecValues", System.Type.GetType("System.String"));
            return result;
        }

        /// <summary>
        /// Saves a copy of the Signal specification in a table
        /// </summary>
        /// <param name="table">The table to save into</param>
        /// <remarks>Assumes, a sufficent column structure is in place</remarks>
        public void SaveToDataTable(DataTable table)
        {
            DataRow row = table.NewRow();
            row["Name"] = Name;
            row["Description"] = Description;
            row["X_Values"] = m_x.ToString();
            row["MinSpecValues"] = m_minSpec.ToString();
            row["MaxSpecValues"] = m_maxSpec.ToString();
            table.Rows.Add(row);
        }

        /// <summary>
        /// Loads a signalspecification from an entry in a given table
        /// </summary>
        /// <param name="table">the table to load from</param>
        /// <param name="row">the entry in the table to load from</param>
        /// <returns>the loaded signal specification</returns>
        /// <remarks>Assumes a sufficent column structure is in place</remarks>
        public static VFUserDefinedSpecification LoadFromDataTable(DataTable table, int row)
        {
            // Returns null when there is no table or the row is past the end. A negative row is
            // not caught here, so the Rows indexer throws instead.
            if (table == null || row >= table.Rows.Count)
            {
                return null;
            }
            DataRow dataRow = table.Rows[row];
            // These casts expect string cells. A DBNull cell throws an InvalidCastException.
            string name = (string)dataRow["Name"];
            VFNumberArray1D x = new VFNumberArray1D("x");
            x.FromString((string)dataRow["X_Values"]);
            VFNumberArray1D minSpec = new VFNumberArray1D("minSpec");
            minSpec.FromString((string)dataRow["MinSpecValues"]);
            VFNumberArray1D maxSpec = new VFNumberArray1D("maxSpec");
            maxSpec.FromString((string)dataRow["MaxSpecValues"]);

            // The constructor's length check also applies to loaded data.
            VFUserDefinedSpecification newObj = new VFUserDefinedSpecification(name, x, minSpec, maxSpec);
            // Description is set after construction because no constructor takes it.
            newObj.Description = (string)dataRow["Description"];
            return newObj;
        }

        #endregion
    }
}
