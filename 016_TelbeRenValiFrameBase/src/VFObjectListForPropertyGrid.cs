using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace TelbeRen.ValiFrame.Base {
	/// <summary>
	/// This class implements the property grid manager which can create a PropertyGrid for an object list
	/// </summary>
	[Serializable]
	public class VFObjectListForPropertyGrid:VFObjectList, ICustomTypeDescriptor {
		/// <summary>
		/// Inidicates expert mode. This can control the visibility of hidden parameters.
		/// </summary>
		private bool m_ExpertMode = false;
		/// <summary>
		/// Set/get expert mode property.
		/// </summary>
		public bool ExpertMode {
			get {
				return m_ExpertMode;
			}
			set {
				m_ExpertMode = value;
			}
		}

		
		#region constructors		
		/// <summary>
		/// Default constructor
		/// </summary>
		public VFObjectListForPropertyGrid():base() {
        }	

		/// <summary>
		/// Name is primary argument to show in the property grid
		/// </summary>
		/// <param name="name"></param>
		public VFObjectListForPropertyGrid(string name):base(name) {
		}
		#endregion

		#region ICustomTypeDescriptor Members
		/// <summary>
		/// Returns the attributes for the object list
		/// </summary>
		/// <returns></returns>
		public AttributeCollection GetAttributes() {
			// The true argument skips the custom descriptor, which avoids calling back into this
			// class recursively.
			return TypeDescriptor.GetAttributes (this, true);
		}
		/// <summary>
		/// Returns the name of the object list type
		/// </summary>
		/// <returns></returns>
		public string GetClassName() {
			return TypeDescriptor.GetClassName (this, true);
		}
		/// <summary>
		/// Returns the name of the object list instance
		/// </summary>
		/// <returns></returns>
		public string GetComponentName() {
			return TypeDescriptor.GetComponentName(this, true);
		}
		/// <summary>
		/// Returns the converter of the object list instance
		/// </summary>
		/// <returns></returns>
		public TypeConverter GetConverter() {
			return TypeDescriptor.GetConverter (this, true);
		}
		/// <summary>
		/// Returns the default event of the object list instance
		/// </summary>
		/// <returns></returns>
		public EventDescriptor GetDefaultEvent() {
			return TypeDescriptor.GetDefaultEvent (this, true);
		}
		/// <summary>
		/// Returns the default property of the object list instance
		/// </summary>
		/// <returns></returns>
		public PropertyDescriptor GetDefaultProperty() {
			return TypeDescriptor.GetDefaultProperty (this, true);
		}
		/// <summary>
		/// Returns the editor of the object list instance
		/// </summary>
		/// <param name="editorBaseType"></param>
		/// <returns></returns>
		public object GetEditor(Type editorBaseType) {
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}
		/// <summary>
		/// Returns the events of the object list instance
		/// </summary>
		/// <param name="attributes"></param>
		/// <returns></returns>
		public EventDescriptorCollection GetEvents(Attribute[] attributes) {
			return TypeDescriptor.GetEvents (this, attributes, true);
		}
		/// <summary>
		/// Returns the events of the object list instance
		/// </summary>
		/// <returns></returns>
		public EventDescriptorCollection GetEvents() {
			return TypeDescriptor.GetEvents (this, true);
		}

		/// <summary>
		/// PropertyDescriptorCollection contains description of all properties for PropertyGrid.
		/// Called internally
		/// </summary>
		/// <param name="attributes"></param>
		/// <returns></returns>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
			// The attribute filter is ignored; visibility is decided only by each parameter's
			// Visibility setting.
			return GetProperties();
		}
		/// <summary>
		/// PropertyDescriptorCollection contains description of all properties for PropertyGrid.
		/// </summary>
		/// <returns></returns>
		public PropertyDescriptorCollection GetProperties() {
			// Every item of ObjectList must implement IVFParameter, or the cast throws while the
			// grid is being built.
			PropertyDescriptorCollection col = new PropertyDescriptorCollection(null);
			for (int i=0;i<ObjectList.Count;i++) {	
				// Parameters with VFVisibilityE.NotVisible or Internal are always left out; ExpertMode is handed to
				// each descriptor to decide the remaining cases.
				if (((IVFParameter)ObjectList[i]).Visibility != VFVisibilityE.NotVisible && ((IVFParameter)ObjectList[i]).Visibility != VFVisibilityE.Internal) {
					// Each descriptor refers to its parameter by list index, so reordering
					// ObjectList while the grid is showing points descriptors at other items.
					VFPropertyDescriptor prop = new VFPropertyDescriptor (this,i,m_ExpertMode);
					col.Add(prop);
				}
			}
			return col;
		}

		/// <summary>
		/// Returns the owner of a property object, which is always the list itself
		/// </summary>
		/// <param name="pd"></param>
		/// <returns></returns>
		public object GetPropertyOwner(PropertyDescriptor pd) {
			// Returning the list makes the property grid use it as the target object for every
			// descriptor.
			return this;
		}
		#endregion
	}
}
