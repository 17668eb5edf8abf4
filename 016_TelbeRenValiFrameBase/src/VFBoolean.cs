/*
 * Wraps a named bool as a VFParameter, copies its value and default into another VFBoolean, and
 * parses text into the value.
 */
using System;
using System.Data;

namespace TelbeRen.ValiFrame.Base
{
	[Serializable]
	public class VFBoolean : VFParameter<bool>
	{
		public VFBoolean(string name, bool boolean) : base(name, boolean)
		{
		}
			
		public VFBoolean(string name, bool boolean, string description) : base(name, boolean, description)
		{	
		}

		public VFBoolean(VFBoolean boolean) : base(boolean.Name, boolean.Value, boolean.Default, boolean.Description)
		{
		}
			
		/// <summary>
		/// Only the "Name" and "Value" entries are read back here.
		/// </summary>
		protected VFBoolean(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info.GetString("Name"), info.GetBoolean("Value"))
		{    
		}

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);

			((VFBoolean)obj).Value = this.Value;
			((VFBoolean)obj).Default = this.Default;
		}

		protected override string ToString(bool value)
		{
			return value.ToString();
		}

		public override bool FromString(string str)
		{
			// The match ignores case, so "TRUE" or "Yes" gives true. Any other text, such as "1",
			// gives false, and the method still returns true. A null string throws on ToLower.
			if((str.ToLower() == "true") || (str.ToLower() == "yes"))
			{
				this.Value = true;
			}
			else
			{
				this.Value = false;
			}

			return true;
		}
	}
}
