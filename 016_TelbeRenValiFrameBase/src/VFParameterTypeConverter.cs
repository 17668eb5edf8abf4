using System.ComponentModel;

namespace TelbeRen.ValiFrame.Base {
	/// <summary>
	/// This type converter restricts the allowed values which are shown in the drop down box to the allowed values of a parameter.
	/// </summary>
	public class VFParameterTypeConverter : StringConverter {
		IVFParameter m_Parameter;
		
		/// <summary>
		/// The constructor is used for the AllowedValues array of the object
		/// </summary>
		/// <param name="obj">Input object</param>
		public VFParameterTypeConverter(IVFParameter obj) : base() {
			m_Parameter = obj;
		}

		/// <summary>
		///  ovveridden, used for propertygrid callback
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			// Returning true for both standard values and exclusivity turns the grid cell into a
			// fixed drop-down of AllowedValues.
			return true;
		}

		/// <summary>
		/// Overidden, used for propertygrid callback
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			// AllowedValues is read each time the grid asks, so changes to it show up in the next
			// drop-down.
			return new StandardValuesCollection(m_Parameter.AllowedValues);
		}

		/// <summary>
		///  Overridden, used for propertygrid callback
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
			// no free text
			return true;
		}
	}
}
