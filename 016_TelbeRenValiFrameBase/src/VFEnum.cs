namespace TelbeRen.ValiFrame.Base
{
	using System;
	using System.Collections.Generic;
    using Log2;

	/// <summary>
	/// An VFEnum is a VFParameter used for .NET enums.
	/// </summary>
	[Serializable]
	public class VFEnum<Enum> : VFParameter<Enum>, IVFEnumValue
	{
		/// <summary>
		/// Maps every enum value to its visibility. Visibility is filled by every constructor;
		/// the copy constructor takes over the visibility of the source.
		/// </summary>
		private Dictionary<Enum, bool> m_Visibility = new Dictionary<Enum, bool>();

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public VFEnum(string name, Enum value)
			: base(name, value)
		{
			Initialize();
		}

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		/// <param name="description"></param>
		public VFEnum(string name, Enum value, string description)
			: base(name, value, description)
		{
			Initialize();
		}

		private void Initialize()
		{
			if (m_Visibility.Count == 0)
				foreach (Enum enumVal in System.Enum.GetValues(typeof(Enum)))
					m_Visibility[enumVal] = true;
		}

		/// <summary>
		/// Copy ctor
		/// </summary>
		/// <param name="obj"></param>
		public VFEnum(VFEnum<Enum> obj)
			: base(obj.Name, obj.Value, obj.Default, obj.Description)
		{
			Initialize();
			foreach (KeyValuePair<Enum, bool> entry in obj.m_Visibility)
				m_Visibility[entry.Key] = entry.Value;
		}

		/// <summary>
		/// Deserializer
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected VFEnum(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info.GetString("Name"), (Enum)info.GetValue("Value", typeof(Enum)))
		{			
			Initialize();
		}

		#region VFParameter overrides

		/// <summary>
		/// Copys the content of this to obj
		/// </summary>
		/// <param name="obj">The target object</param>
		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFEnum<Enum>) obj).Value = this.Value;
			((VFEnum<Enum>) obj).Default = this.Default;
		}

		/// <summary>
		/// Converts the Value to a string
		/// </summary>
		/// <param name="value">The Value</param>
		/// <returns>The converted Value</returns>
		protected override string ToString(Enum value)
		{
			// Underscores become spaces for display; ParseStringValue reverses this.
			return value.ToString().Replace('_', ' ');
		}

		#endregion VFParameter overrides
		
		/// <summary>
		/// Sets the value of the VFEnum.
		/// </summary>
		/// <param name="value">Value of enum.</param>
		/// <returns>Reference to the instance on which this method was called.</returns>
		public virtual VFEnum<Enum> SetValue(Enum value)
		{
			this.Value = value;
			return this;
		}

		/// <summary>
		/// Sets the default value of the VFEnum.
		/// </summary>
		/// <param name="value">Value of enum.</param>
		/// <returns>Reference to the instance on which this method was called.</returns>
		public virtual VFEnum<Enum> SetDefault(Enum value)
		{
			m_Default = value;
			return this;
		}

		/// <summary>
		/// Returns a string with the default value
		/// </summary>
		/// <returns></returns>
		public string GetDefaultValue()
		{
			return Default.ToString().Replace('_', ' ');
		}

		/// <summary>
		/// Sets the value representation of this instance to the string representation of the specified enumeration value.
		/// </summary>
		/// <param name="value">A string containing the name of one or more enumeration value.</param>
		/// <remarks>
		/// A parameter specifies multiple enumeration values by using a comma-separated list. 
		/// Value-name strings can be separated by commas and/or white-space characters; provided
		/// that at least one delimiter is present in that case.
		/// 
		/// Leading and trailing white-space characters are ignored. Value-name strings must match 
		/// their corresponding enumeration constant values. The System.Enum.Parse method can parse 
		/// the strings "Red, Green, Blue","Red,Green,Blue" and "Red,Green, Blue"; other white-space 
		/// is not allowed.
		/// </remarks>
		public void ParseStringValue(string value)
		{
			try
			{
				// Spaces, except those after commas, turn back into underscores. On failure a leading
				// underscore is tried, so "5 V" can match a member named "_5_V". A second failure throws.
				Value = (Enum)System.Enum.Parse(Value.GetType(), value.Replace(", ", ",").Replace(' ', '_'));
			}
			catch (ArgumentException)
			{
                Value = (Enum)System.Enum.Parse(Value.GetType(), "_" + value.Replace(", ", ",").Replace(' ', '_'));
			}
		}

		/// <summary>
		/// Abstract function which shell carry out a convertion from a string in the specific VFDataType. This is intented to be implemented by derived Classes.
		/// </summary>
		/// <param name="str">A string which contain the desired value.</param>
		/// <returns>True if successful else false.</returns>
		public override bool FromString(string str)
		{
			try
			{
				ParseStringValue(str);
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Converts the VFEnum to a VFGenericEnum
		/// </summary>
		/// <returns></returns>
		public VFGenericEnum ToVFGenericEnum()
		{
			// The enum type stored is this VFEnum's own type name, which FromVFGenericEnum
			// compares against.
			return new VFGenericEnum(Name, GetType().ToString(), Value.ToString());
		}

		/// <summary>
		/// Converts the VFEnum from a VFGenericEnum. Does nothing if the EnumType does not match GetType()
		/// </summary>
		/// <param name="genEnum"></param>
		/// <returns></returns>
		public bool FromVFGenericEnum(VFGenericEnum genEnum)
		{
			if (GetType().ToString() != genEnum.EnumType)
				return false;
			try
			{
				ParseStringValue(genEnum.Value);
			}
			catch
            {
                return false;
            }
			return true;
		}

		/// <summary>
		/// Retrieves all value names of the VFEnum.
		/// </summary>
		/// <returns></returns>
		public string[] GetEnumValues()
		{
			string[] values = System.Enum.GetNames(Value.GetType());
			for (int i = 0; i < values.Length; ++i)
			{
				values[i] = values[i].Replace('_', ' ');
			}
			return values;
		}

		/// <summary>
		/// Retrieves the visible values
		/// </summary>
		/// <returns></returns>
		public string[] GetVisibleEnumValues()
		{
			List<string> values = new List<string>();
			
			foreach (Enum enumVal in System.Enum.GetValues(typeof(Enum)))
				if(m_Visibility[enumVal])
					values.Add(System.Enum.GetName(typeof(Enum), enumVal).Replace('_', ' '));
			
			return values.ToArray();
		}

        /// <summary>
        /// Only the specified values will be visible
        /// </summary>
        /// <param name="visibleValues"></param>
		public void SetVisibleEnumValues(List<Enum> visibleValues)
		{
			// Hides every value first, then shows only the listed ones; an empty list leaves
			// nothing visible.
			foreach (Enum enumVal in System.Enum.GetValues(typeof(Enum)))
				m_Visibility[enumVal] = false;
			foreach (Enum visibleValue in visibleValues)
				m_Visibility[visibleValue] = true;
		}

        /// <summary>
        /// All but the ones specified will be visible
        /// </summary>
        /// <param name="invisibleValues"></param>
		public void SetInvisibleEnumValues(List<Enum> invisibleValues)
        {
            foreach (Enum enumVal in System.Enum.GetValues(typeof(Enum)))
                m_Visibility[enumVal] = true;
            foreach (Enum invisibleValue in invisibleValues)
                m_Visibility[invisibleValue] = false;
        }

	} // class VFEnum
} // namespace TelbeRen.ValiFrame.Base
