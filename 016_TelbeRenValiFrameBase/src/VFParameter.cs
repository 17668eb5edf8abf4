using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Base of all typed parameters: a value with its default, shown and edited as text through
	/// StringValue. Derived classes supply the text form with ToString(T) and FromString.
	/// </summary>
	[Serializable]
	public abstract class VFParameter<T> : VFObject, IVFParameter, ISerializable
	{
		#region Constructors
		/// <summary>
		/// The value is also the default.
		/// </summary>
		public VFParameter(string name, T value) : base(name)
		{
			this.m_Value = value;
			this.m_Default = value;
		}

		public VFParameter(string name, T value, string description) : this(name, value)
		{
			this.Description = description;
		}

		public VFParameter(string name, T value, T defaultValue, string description) : base(name)
		{
			this.m_Value = value;
			this.m_Default = defaultValue;
			this.Description = description;
		}

		/// <summary>
		/// Takes over name, value, default and description; reference values are shared, not
		/// cloned.
		/// </summary>
		public VFParameter(VFParameter<T> parameter) : this(parameter.Name, parameter.Value, parameter.Default, parameter.Description)
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Setting a value that differs from the current one raises ValueChanged.
		/// </summary>
		public virtual T Value
		{
			get
			{
				return this.m_Value;
			}

			set
			{
				bool changed = !EqualityComparer<T>.Default.Equals(this.m_Value, value);
				this.m_Value = value;
				if(changed && (this.ValueChanged != null))
				{
					this.ValueChanged(this, EventArgs.Empty);
				}
			}
		}

		public T Default
		{
			get
			{
				return this.m_Default;
			}

			set
			{
				this.m_Default = value;
			}
		}

		/// <summary>
		/// Text form of the value, as shown in the property grid.
		/// </summary>
		[XmlIgnore]
		public virtual string StringValue
		{
			get
			{
				return this.ToString(this.Value);
			}

			set
			{
				this.FromString(value);
			}
		}

		public string StringDefault
		{
			get
			{
				return this.ToString(this.m_Default);
			}
		}

		public virtual bool IsDefaultValue
		{
			get
			{
				return this.StringValue == this.StringDefault;
			}
		}

		/// <summary>
		/// Values offered in the property grid drop-down; null for free input.
		/// </summary>
		public string[] AllowedValues
		{
			get
			{
				return this.m_AllowedValues;
			}

			set
			{
				this.m_AllowedValues = value;
			}
		}
		#endregion

		#region Methods
		public virtual void SetToDefault()
		{
			this.Value = this.m_Default;
		}

		public virtual void SetValueAndDefault(T value)
		{
			this.Value = value;
			this.m_Default = value;
		}

		protected abstract string ToString(T value);

		public override string ToString()
		{
			return this.ToString(this.Value);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Name", this.Name);
			info.AddValue("Value", this.m_Value);
		}

		public static implicit operator T(VFParameter<T> parameter)
		{
			return parameter.Value;
		}
		#endregion

		public event EventHandler ValueChanged;

		#region Members
		protected T m_Value;
		protected T m_Default;
		private string[] m_AllowedValues;
		#endregion
	}
}
