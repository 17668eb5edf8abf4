using System;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base {
	/// <summary>
	/// VFNumber, is the base for all number based classes
	/// </summary>
	public class VFNumber:VFParameter<double> {
		/// <summary>
		/// Invalid number, which is used in the Measurement Memory Item
		/// </summary>
		public static double Invalid = double.MaxValue;
		/// <summary>
		/// Non-valid number for STM
		/// </summary>
		public static double NotApplicable = double.MinValue;
		/// <summary>
		/// This value means that the control is showing an empty string!
		/// </summary>
		public static double EmptyString = -1e300;
		/// <summary>
		/// Implicit convertion from double number to VFNumber class
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		public static implicit operator VFNumber(double d) {
			return new VFNumber("", d);
		}
		#region members
		/// <summary>
		/// Holds minimum user limit
		/// </summary>
		protected double m_MinLimit;
		/// <summary>
		/// True if the user set a minimum limit for this number
		/// </summary>
		protected VFBoolean m_MinLimitSet = new VFBoolean("Minimum Value Set",false);
		/// <summary>
		/// Holds maximum user limit
		/// </summary>
		protected double m_MaxLimit;
		/// <summary>
		/// True if the user set a maximum limit for this number
		/// </summary>
		protected VFBoolean m_MaxLimitSet = new VFBoolean("Maximum Value Set", false);
		#endregion
		/// <summary>
		/// All constructors take the initial value as argument. 
		/// </summary>
		/// <param name="name"></param>
		/// <param name="number"></param>
		public VFNumber(string name, double number) : base(name,number) {            
            // Every new number starts with default bounds that are not marked as set, so
            // CheckMinLimit and CheckMaxLimit apply only once a caller assigns a limit.
            m_MinLimit = -1000;
            m_MaxLimit = 1e12;
        }
		/// <summary>
		/// This copyconstructor can be used in case you need to assign parameter variables to exemplary variables.
		/// </summary>
		/// <param name="number"></param>
		public VFNumber(VFNumber number) : base(number.Name,number.Value,number.Default,number.Description) { 
            // The copy does not take over the source limits; it gets the same -1000 and 1e12
            // bounds as a freshly built number.
            m_MinLimit = -1000;
            m_MaxLimit = 1e12;
        }
		/// <summary>
		/// All VFNumber classes use this copy
		/// </summary>
		/// <param name="obj"></param>
		public override void CopyTo(VFObject obj) {
			base.CopyTo(obj);
			((VFNumber)obj).Value = Value;
			((VFNumber)obj).Default = Default;
		}

		/// <summary>
		/// Converts the value into its display string, special values are shown as text
		/// </summary>
		protected override string ToString(double value) {
            // The special markers are compared exactly, so only the exact stored constants are
            // shown as text; a value that is merely close prints as a number.
            if (value == Invalid) {
                return "Invalid";
            }
            if (value == NotApplicable) {
                return "N/A";                
            }
            if (value == EmptyString) {
                return "";                
            }
			return value.ToString();
		}
		/// <summary>
		/// Converts a string to a number or string value
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public override bool FromString(string str) {
			// Out-of-range errors are passed on to the caller, while any other conversion failure
			// is logged and reported as false.
			try {
				Value = Convert.ToDouble(str);
			}
			catch (VFOutOfRangeException ex) {
				throw ex;
			}
			catch (Exception ex) {
				Log(ex);
				Log(VFLogSeverityTypeE.Critical,"Could not convert string \"{0}\" into a number",str);
				return false;
			}
			return true;
		}
		static int m_numPrefixes = 12;
		static double[] m_prefixFactor = new double[] {
			                              1e-18, 1e-15, 1e-12, 1e-9, 1e-6, 1e-3,
			                              1e0,
			                              1e3, 1e6, 1e9, 1e12, 1e15
		                              };
		static string[] m_prefixExponent = new string[] {
			                              "E-18", "E-15", "E-12", "E-9", "E-6", "E-3",
			                              "",
			                              "E+3", "E+6", "E+9", "E+12", "E+15"
		                              };
		
		/// <summary>
		/// Converts a double value in a format exponent+unit. Strips digits after the decimal dot, so only the three first digits after the decimal dot remain!
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static string ToFormattedNumberString (double val) {
			if (val == 0)
				return "0";
			
			double num = -99;
			string exp = "";
			VFValue.FindSuitableUnitExponent(val,out exp, out num);
			
			// Rounding to three decimals can carry a value up to 1000, for example 999.9996
			// becomes 1000.000. The value is then rebuilt from that rounded mantissa and its
			// exponent factor so that it moves to the next prefix.
			if (System.Math.Abs(num) + 0.0005 >= 1000) {
				double factor = -99;
				GetExponentFactor(exp, out factor);
				// Taking Floor of the absolute value and restoring the sign afterwards makes
				// negative numbers round half away from zero, the same as positive ones.
				VFValue.FindSuitableUnitExponent (System.Math.Floor(System.Math.Abs(num) * 1000 + 0.5) / 1000 * factor * System.Math.Sign(num), out exp, out num);
			}
			return string.Format("{0:##0.###}{1}",num,exp);
		}
		/// <summary>
		/// Converts a double value into an exponent+unit string. The number of digits can be chosen by the user.
		/// Throws away digits which are not used!
		/// </summary>
		/// <param name="val"></param>
		/// <param name="digits"></param>
		/// <returns></returns>
		public static string ToFormattedNumberString (double val, int digits) {
			if (val == 0)
				return "0";
			
			double num = -99;
			string exp = "";
			VFValue.FindSuitableUnitExponent(val,out exp, out num);

			// This uses a fixed three-decimal threshold no matter how many digits were requested.
			if (System.Math.Abs(num) + 0.0005 >= 1000) {
				double factor = -99;
				GetExponentFactor(exp, out factor);
				VFValue.FindSuitableUnitExponent (System.Math.Floor(System.Math.Abs(num) * 1000 + 0.5) / 1000 * factor * System.Math.Sign(num), out exp, out num);
			}
			// With digits = 2 the format becomes "{0:##0.##}{1}", so 12.3456 with exponent "E-3"
			// is printed as "12.35E-3".
			string s = "0:##0.";
            for (int i = 0; i < digits; i++) {
                s += "#";
            }

            return string.Format("{" + s + "}{1}", num, exp);
		}
		/// <summary>
		/// Returns true if the exponent string is known, e.g. returns 1e-3 for 'E-3'
		/// </summary>
		/// <param name="Exponent"></param>
		/// <param name="factor"></param>
		/// <returns></returns>
		public static bool GetExponentFactor (string Exponent, out double factor)
		{
			// When no entry matches, the out value stays -1 and the method returns false.
			factor = -1;
			// m_prefixExponent and m_prefixFactor are parallel arrays, so the same index must give
			// the matching string and factor in both, and both must keep m_numPrefixes entries.
			for (int i = 0; i < m_numPrefixes; i++) {
				if (Exponent == m_prefixExponent [i]) {
					factor = m_prefixFactor [i];
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Prints the value in exponent+unit format with up to three digits after the decimal dot
		/// </summary>
		/// <returns></returns>
		public virtual string ToFormattedNumberString () {
			return ToFormattedNumberString(Value);
		}				
		/// <summary>
		/// You can set a minimum limit for this number, the limits are not checked by the property grid
		/// </summary>
		public double MinLimit {			
			get {
				return m_MinLimit;
			}
			set {
				// Assigning any value, including the current one, marks the limit as set; there is
				// no way to unset it here.
				m_MinLimitSet.Value = true;
				m_MinLimit = value;
			}
		}
		/// <summary>
		/// Returns true if the user has set a minimum limit
		/// </summary>
		public bool MinLimitSet
		{
			get {
				return m_MinLimitSet.Value;
			}
		}
		/// <summary>
		/// This method returns false if the user has set a minimum limit and the number violates this limit
		/// </summary>
		/// <returns></returns>
		public bool CheckMinLimit () {
            if (MinLimitSet) {
                // A zero limit cannot be used as a divisor for the relative test, so it falls back
                // to a plain sign check.
                if (MinLimit==0) {
                    if (Value < 0)
                        return false;
                } else if ((MinLimit - Value)/Math.Abs(MinLimit)> 1e-7) 
				// value shouldn't be lower than min limit
				return false;
            }
			return true;
		}
		/// <summary>
		/// Here the user can set a maximum limit for this number. The limits are not checked when using the PropertyGrid.
		/// </summary>
		public double MaxLimit {			
			get {
				return m_MaxLimit;
			}
			set {
				m_MaxLimitSet.Value = true;
				m_MaxLimit = value;
			}
		}
		
		/// <summary>
		/// Returns true if the user has set a maximum limit
		/// </summary>
		public bool MaxLimitSet
		{
			get {
				return m_MaxLimitSet.Value;
			}
		}
		/// <summary>
		/// Returns false if the number is above a user defined m_MaxLimit
		/// </summary>
		public bool CheckMaxLimit () {
            if (MaxLimitSet) {
                if (MaxLimit==0) {
                    if (Value > 0)
                        return false;
                }
                else if ((Value - MaxLimit)/Math.Abs(MaxLimit) > 1e-7) {
				    // Value should be below MaxLimit
				    return false;
                }
            }
			return true;
		}
		/// <summary>
		/// Returns false if one limit is violated
		/// </summary>
		/// <returns></returns>
		public bool CheckLimits () {
			if (!CheckMaxLimit() || !CheckMinLimit())
				return false;
			return true;
		}
		/// <summary>
		/// Overrides the StringValue which is used by the PropertyGrid. Similar to the ToString() function...
		/// </summary>
		public override string StringValue {
			get {
				return base.StringValue;
			}
			set {
				// The value is stored before the limits are checked, so a violating entry is first
				// written, then clamped to the limit, and then the exception is thrown.
				base.StringValue = value;
				CheckVFNumberLimits();
			}
		}
		/// <summary>
		/// Checks the limits for all VFNumber based classes, only called by the StringValue writer.
		/// </summary>
		/// <returns>The value is returned, but ignored in this class because its already written!!!</returns>
		private double CheckVFNumberLimits() {
			// VFValue numbers format the limit with their unit in the message, while other numbers
			// print the bare double.
			if (this is VFValue) {
				VFValue valobj = (VFValue)this;
				
				if (!CheckMinLimit()) {
					string msg = "The entered value ("+valobj.ToString() + ") is below the minimum allowed value ("  + new VFValue(MinLimit, valobj.Unit) + ") for this property.\r\n"+
						"The value has been set to the minimum allowed value!";
					// The clamp must happen before the throw so that the parameter is already left
					// inside its limits when the exception reaches the property grid.
					Value = MinLimit;
					throw new VFOutOfRangeException(msg);
				}
				if (!CheckMaxLimit()) {
					string msg = "The entered value ("+valobj.ToString() + ") is above the maximum allowed value ("  + new VFValue(MaxLimit, valobj.Unit) + ") for this property.\r\n"+
						"The value has been set to the maximum allowed value!";
					Value = MaxLimit;
					throw new VFOutOfRangeException(msg);
				}
				
			}
			else {
                if (!CheckMinLimit()) {
				    string msg = "The entered value ("+ToString() + ") is below the minimum allowed value ("  + MinLimit + ") for this property.\r\n"+
					    "The value has been set to the minimum allowed value!";
				    Value=MinLimit;
					throw new VFOutOfRangeException(msg);
                }
                if (!CheckMaxLimit()) {
				    string msg = "The entered value ("+ToString() + ") is above the maximum allowed value ("  + MaxLimit + ") for this property.\r\n"+
					    "The value has been set to the maximum allowed value!";
					Value=MaxLimit;
					throw new VFOutOfRangeException(msg);
				}
			}
			return Value;
		}
	}
}
