/*
 * Exposes one entry of a VFObjectListForPropertyGrid as a string-typed property for a
 * PropertyGrid-style consumer. Almost every member indexes the list with the stored index and
 * casts the item to IVFParameter to read its name, description, category, string value, default,
 * visibility and allowed values. The component argument passed to GetValue, SetValue and
 * ResetValue is ignored, since the entry always lives in the list. Edits go back through
 * StringValue, and when that fails for a reason other than an out-of-range value, the list slot is
 * overwritten with the raw value.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace TelbeRen.ValiFrame.Base
{
	public class VFPropertyDescriptor : PropertyDescriptor
	{
		private VFObjectListForPropertyGrid m_List;
		private int m_Index;
		private bool m_ExpertMode;

		/// <summary>
		/// The base name is "#" plus the index, so idx 3 gives "#3" and each index has its own
		/// name; the text the user sees comes from DisplayName.
		/// </summary>
		public VFPropertyDescriptor(VFObjectListForPropertyGrid list, int idx, bool expertMode)
			: base("#" + idx.ToString(), null)
		{
			m_List = list;
			m_Index = idx;
			m_ExpertMode = expertMode;
		}
		#region PropertyDescriptor specific

		public override string DisplayName
		{
			get
			{
				try
				{
					// When the item is not an IVFParameter, the cast throws and the catch shows
					// the item's ToString instead.
					return ((IVFParameter)m_List[m_Index]).Name;
				}
				catch
				{
					return m_List[m_Index].ToString();
				}

				
			}
		}

		public override string Description
		{
			get
			{
				string retStr = ((IVFParameter)m_List[m_Index]).Description;
				// Text from the first "|ß|" onward is dropped, so "Gain|ß|more" shows as "Gain".
				if (retStr.Contains("|ß|"))
					return retStr.Substring(0, retStr.IndexOf("|ß|"));
				else
					return retStr;						
			}
		}

		public override AttributeCollection Attributes
		{

			get
			{
				
				// There are two slots: index 0 holds the category and index 1 holds the default
				// value.
				Attribute[] attributes = new Attribute[2];

				CategoryAttribute category;
				string categoryString = "";
				try
				{
					categoryString = ((IVFParameter)m_List[m_Index]).Category;
					if (String.IsNullOrEmpty(categoryString))
					{
						// When no category is set, the entry is filed under the parent list's
						// name, prefixed with 20 zero-width spaces so that the visible text stays
						// the same.
						category = new CategoryAttribute(new String('\u200B',20) + m_List.Parent.Name);	
					}
					else
					{
						category = new CategoryAttribute(categoryString);	
					}
					
				}
				catch(NullReferenceException)
				{
					// This is reached when the item or the list's parent is null.
					category = new CategoryAttribute("General");
				}

				attributes[0] = category;
				
				DefaultValueAttribute defaultValue;
				try
				{
					defaultValue = new DefaultValueAttribute(GetDefaultValue());
				}
				catch(Exception)
				{
					// Any failure while reading the default leaves an empty-string default.
					defaultValue = new DefaultValueAttribute("");	
				}
				attributes[1] = defaultValue;

				AttributeCollection ac = new AttributeCollection(attributes);
				return ac;
			}

		} 

		/// <summary>
		/// Always allows a reset of the value to its default...
		/// </summary> 
		public override bool CanResetValue(object component) { 
			return true; 
		} 
		
		public override Type ComponentType
		{
			get
			{
                    return m_List.GetType();
			}
		}

		/// <summary>
		/// The value is read from the list entry, not from the component.
		/// </summary>
		public override object GetValue(object component)
		{
			return ((IVFParameter)m_List[m_Index]).StringValue;
		}

		public object GetDefaultValue()
		{
			try
			{
				return ((IVFParameter)m_List[m_Index]).StringDefault;
			}
			catch
			{
				// For an item that is not a parameter, the item itself serves as its default.
				return m_List[m_Index];
			}

            
		}

		public override bool IsReadOnly{
			get
			{
				// ReadOnly and Editable are fixed. The two expert-mode visibilities are editable
				// only when expert mode was passed to the constructor, and any other visibility is
				// read-only.
				if (((IVFParameter)m_List[m_Index]).Visibility == VFVisibilityE.ReadOnly)
				{
					return true; 
				
				}
				if (((IVFParameter)m_List[m_Index]).Visibility == VFVisibilityE.Editable)
				{
					return false; 
				}
				if (((IVFParameter)m_List[m_Index]).Visibility == VFVisibilityE.EditableInExpertMode && m_ExpertMode)
				{
					return false;
				}
                if (((IVFParameter)m_List[m_Index]).Visibility == VFVisibilityE.EditableInExpertModeButNotVisibleInReport && m_ExpertMode)
				{
					return false;
				}
				return true; 
			}
		} 
		
		public override Type PropertyType{
			get
			{
				// Values always travel as strings, and conversion happens inside the parameter's
				// StringValue.
				return typeof(string);
			}
		} 

		public override void ResetValue(object component) 
		{ 
			
			// Here `as` is used, so resetting an item that is not a parameter does nothing.
			IVFParameter param = m_List[m_Index] as IVFParameter;
			if (param != null)
			{
				param.SetToDefault();
			}
		} 

		public override void SetValue(object component, object value) 
		{ 
			try
			{
				((IVFParameter)m_List[m_Index]).StringValue = (string)value;
			}
			catch (VFOutOfRangeException e)
			{
				// An out-of-range value is reported to the user and not rethrown.
				MessageBox.Show(e.Message, "Value out of range", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch
			{
				// Any other failure, such as a non-parameter item or a non-string value, puts the
				// raw value into the list slot.
				m_List[m_Index] = value;
			}
			
		}

		public bool IsDefaultValue()
		{
			return ((IVFParameter)m_List[m_Index]).IsDefaultValue;
		}

		public override bool ShouldSerializeValue(object component)
		{
			// Only values that differ from their default count as needing to be kept.
			return !IsDefaultValue();
		}

		public override object GetEditor(Type editorBaseType)
		{
			return base.GetEditor(editorBaseType);
		}

		public override TypeConverter Converter   
		{
			get
			{
				// When a set of allowed values exists, a converter built on the parameter is
				// returned; otherwise the base string converter is used.
				if (((IVFParameter)m_List[m_Index]).AllowedValues != null)
				{
					return new VFParameterTypeConverter(((IVFParameter)m_List[m_Index]));
				}
				return base.Converter;
			}
		}

		public VFObject VFObject
		{
			get
			{
				return (VFObject)m_List[m_Index];
			}
		}
		#endregion
	}

}
