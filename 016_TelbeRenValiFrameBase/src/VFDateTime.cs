namespace TelbeRen.ValiFrame.Base
{
	using System;
	using System.Globalization;
	using System.Threading;

	/// <summary>
	/// An VFDateTime is the data type to store and access the VFDateTime value inside VFLog file
	/// The reason for this class is necessity to create a fixed format for storing dates in the VFLog file, when translong inta string.
	/// </summary>
	[Serializable]
	public class VFDateTime : VFParameter <DateTime>, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="name"></param>
		/// <param name="dateTime"></param>
		public VFDateTime(string name, DateTime dateTime) : base(name, dateTime){}				
		/// <summary>
		/// Copyconstructor
		/// </summary>
		/// <param name="dateTime"></param>
		public VFDateTime(VFDateTime dateTime) : base(dateTime.Name, dateTime.Value, dateTime.Default, dateTime.Description){}

		/// <summary>
		/// Deserializer
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected VFDateTime(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info.GetString("Name"), (DateTime)info.GetValue("DateTime", typeof(DateTime)))
        {            
        }

		#region VFParameter overrides
		/// <summary>
		/// Copys the content of this to obj
		/// </summary>
		/// <param name="obj">The target object</param>
		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFDateTime) obj).Value = this.Value;
		}

		/// <summary>
		/// Converts the Value to a string
		/// </summary>
		/// <param name="value">The Value</param>
		/// <returns>The converted Value</returns>
		protected override string ToString(DateTime value)
		{
			// The en-US general format gives a fixed text such as "3/4/2021 2:05:00 PM" regardless
			// of the user's locale.
			return value.ToString(new CultureInfo("en-US", false));
		}

		/// <summary>
		/// Converts a string into the strogly typed type
		/// </summary>
		/// <param name="str">The string source</param>
		/// <returns>True if this was succesfull</returns>
		public override bool FromString(string str)
		{
			// Parsing uses the same en-US culture as ToString so that the text round-trips.
			try
			{
				this.Value = Convert.ToDateTime(str, new CultureInfo("en-US", false));
			}
            catch (Exception e)
            {
                Log(e);
                // On failure Value is left unchanged and false is returned after logging the
                // exception.
                Log(Log2.VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a DateTime object", str);
				return false;
			}
			return true;
		}
		#endregion
	}
}
