using System;
using System.Text;
using System.Collections;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Container object for a measurement result
	/// </summary>
	public class VFMeasurementResult : VFUncertainValue
	{
		/// <summary>Convert from a double</summary>
		public static implicit operator VFMeasurementResult(double d) 
		{ 
			// A plain number becomes a result with zero uncertainty, unit Unknown and a fixed
			// name. Its Min and Max equal the number.
			return new VFMeasurementResult("dummy", d, 0.0, UnitType.Unknown); 
		} 

		/// <summary>Constructor.</summary>
		/// <param name="name">Name of the measurement result.</param>
		/// <param name="number">Support point number of this measurement result.</param>
		/// <param name="uncertainty">Uncertainy related to the support point number.</param>
		/// <param name="unit">Unit of the measurement result</param>
		/// <include file="Documentation/NspDoc.xml" path="Members/Member[@MemberName='constructorVFMeasurementResult']/*" />
		public VFMeasurementResult(string name, 
			double number, 
			double uncertainty, 
			UnitType unit
			) : base(number, uncertainty, unit)
		{
			Name = name;
			// Min and Max both start at the value, so a single value gives a range of zero width.
			m_min = number;
			m_max = number;
			m_sigma = 0.0;
			m_peakPeak = 0.0;
			m_relInstrumentSpec = 0.0;
			m_absInstrumentSpec = 0.0;
			// A new result counts its uncertainty as valid until a caller sets otherwise.
			m_uncertaintyIsValid = true;
		}

		/// <summary>Make a copy of self and place it at the target</summary>
		/// <param name="obj">Target object</param>
		/// <include file="Documentation/NspDoc.xml" path="Members/Member[@MemberName='methodCopyTo']/*" />
		public override void CopyTo(VFObject obj)
		{
			// The base fields are copied first. The casts throw InvalidCastException if the target
			// is not a VFMeasurementResult.
			base.CopyTo(obj);
			((VFMeasurementResult)obj).Min = Min;
			((VFMeasurementResult)obj).Max = Max;
			((VFMeasurementResult)obj).Sigma = Sigma;
			((VFMeasurementResult)obj).PeakPeak = PeakPeak;
			((VFMeasurementResult)obj).RelInstrumentSpec = RelInstrumentSpec;
			((VFMeasurementResult)obj).AbsInstrumentSpec = AbsInstrumentSpec;
			((VFMeasurementResult)obj).UncertaintyIsValid = UncertaintyIsValid;
		}

		/// <summary>
		/// Contains lowest value found
		/// </summary>
		public double Min
		{
			get { return m_min; }
			set { m_min = value; }
		}

		/// <summary>
		/// Contains highest value found
		/// </summary>
		public double Max
		{
			get { return m_max; }
			set { m_max = value; }
		}
		/// <summary>
		/// Sigma value
		/// </summary>
		public double Sigma
		{
			get { return m_sigma; }
			set { m_sigma = value; }
		}
		/// <summary>
		/// Peak-peak value
		/// </summary>
		public double PeakPeak
		{
			get { return m_peakPeak; }
			set { m_peakPeak = value; }
		}
		/// <summary>
		/// Relative instrument spec
		/// </summary>
		public double RelInstrumentSpec
		{
			get { return m_relInstrumentSpec; }
			set { m_relInstrumentSpec = value; }
		}
		/// <summary>
		/// Absolute instrument spec
		/// </summary>
		public double AbsInstrumentSpec
		{
			get { return m_absInstrumentSpec; }
			set { m_absInstrumentSpec = value; }
		}
		/// <summary>
		/// The uncertainty is valid if the number of samples is sufficient
		/// </summary>
		public bool UncertaintyIsValid
		{
			get { return m_uncertaintyIsValid; }
			set { m_uncertaintyIsValid = value; }
		}

		/// <summary>Returns a string object representing this object</summary>
		/// <include file="Documentation/NspDoc.xml" path="Members/Member[@MemberName='methodToString']/*" />
		public override string ToString()
		{
			// Fields are appended in the same order FromString reads them; both must change
			// together.
			StringBuilder data = new StringBuilder(base.ToString());
			data.Append(string.Format(";{0}", Min));
			data.Append(string.Format(";{0}", Max));
			data.Append(string.Format(";{0}", Sigma));
			data.Append(string.Format(";{0}", PeakPeak));
			data.Append(string.Format(";{0}", RelInstrumentSpec));
			data.Append(string.Format(";{0}", AbsInstrumentSpec));
			data.Append(string.Format(";{0}", UncertaintyIsValid));
			return data.ToString();
		}

		/// <summary>Sets self from a string</summary>
		/// <param name="str">Input string</param>
		/// <include file="Documentation/NspDoc.xml" path="Members/Member[@MemberName='methodFromString']/*" />
		public override bool FromString(string str)
		{
			try
			{
				// Find ";"'s in str and their positions
				ArrayList semiColons = new ArrayList();
				// The -1 sentinel makes the first field start at index 0, so every field is read
				// the same way: the text between two neighbouring entries.
				semiColons.Add(-1);
				int pos = str.IndexOf(';');
				while(pos > 0)
				{
					semiColons.Add(pos);
					pos = str.IndexOf(';', (int)semiColons[semiColons.Count-1] + 1);
				}
				// str.Length closes the last field, so a trailing field needs no terminating
				// semicolon.
				semiColons.Add(str.Length);

				// Get base string
				string baseStr = str.Substring((int)semiColons[0]+1, (int)semiColons[1]-(int)semiColons[0]-1);
				if(!base.FromString(baseStr))
				{
					Log(Log2.VFLogSeverityTypeE.Critical, "Could not extract uncertain value from \"{0}\"", str);
					return false;
				}
				// Dropping the front entry moves the window one field along. For "v;1;2" the
				// positions go from [-1,1,3,5] to [1,3,5], and the next field is "2".
				semiColons.RemoveAt(0);

				// Get min
				if(semiColons.Count == 0)
				{
					Log(Log2.VFLogSeverityTypeE.Critical, "No min found in string \"{0}\"", str);
					return false;
				}
				// If a field is missing, semiColons[1] is out of range and throws; the catch below
				// logs it and returns false. A field left before a failure keeps its new value.
				Min = Convert.ToDouble(str.Substring((int)semiColons[0]+1, (int)semiColons[1]-(int)semiColons[0]-1));
				semiColons.RemoveAt(0);

				// Get max
				if(semiColons.Count == 0)
				{
					Log(Log2.VFLogSeverityTypeE.Critical, "No max found in string \"{0}\"", str);
					return false;
				}
				Max = Convert.ToDouble(str.Substring((int)semiColons[0]+1, (int)semiColons[1]-(int)semiColons[0]-1));
				semiColons.RemoveAt(0);

				// Get sigma
				if(semiColons.Count == 0)
				{
					Log(Log2.VFLogSeverityTypeE.Critical, "No sigma found in string \"{0}\"", str);
					return false;
				}
				Sigma = Convert.ToDouble(str.Substring((int)semiColons[0]+1, (int)semiColons[1]-(int)semiColons[0]-1));
				semiColons.RemoveAt(0);

				// Get peak peak
				if(semiColons.Count == 0)
				{
					Log(Log2.VFLogSeverityTypeE.Critical, "No peak-peak found in string \"{0}\"", str);
					return false;
				}
				PeakPeak = Convert.ToDouble(str.Substring((int)semiColons[0]+1, (int)semiColons[1]-(int)semiColons[0]-1));
				semiColons.RemoveAt(0);

				// Get relative instrument spec
				if(semiColons.Count == 0)
				{
					Log(Log2.VFLogSeverityTypeE.Critical, "No relative instrument spec found in string \"{0}\"", str);
					return false;
				}
				RelInstrumentSpec = Convert.ToDouble(str.Substring((int)semiColons[0]+1, (int)semiColons[1]-(int)semiColons[0]-1));
				semiColons.RemoveAt(0);

				// Get absolute instrument spec
				if(semiColons.Count == 0)
				{
					Log(Log2.VFLogSeverityTypeE.Critical, "No absolute instrument spec found in string \"{0}\"", str);
					return false;
				}
				AbsInstrumentSpec = Convert.ToDouble(str.Substring((int)semiColons[0]+1, (int)semiColons[1]-(int)semiColons[0]-1));
				semiColons.RemoveAt(0);
				
				// Get uncertainty is valid
				if(semiColons.Count == 0)
				{
					Log(Log2.VFLogSeverityTypeE.Critical, "No flag found for whether uncertainty is valid in string \"{0}\"", str);
					return false;
				}
				// Convert.ToBoolean accepts the "True"/"False" text that bool formatting writes.
				UncertaintyIsValid = Convert.ToBoolean(str.Substring((int)semiColons[0]+1, (int)semiColons[1]-(int)semiColons[0]-1));
				semiColons.RemoveAt(0);
			}

			catch(Exception e)
			{
				Log(e);
				Log(Log2.VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a measurement result object", str);
				return false;
			}

			return true;
		}

		private double m_min;
		private double m_max;
		private double m_sigma;
		private double m_peakPeak;
		private double m_relInstrumentSpec;
		private double m_absInstrumentSpec;
		private bool m_uncertaintyIsValid;
	}
}
