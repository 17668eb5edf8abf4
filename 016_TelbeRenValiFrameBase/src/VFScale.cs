/*
 * Wraps a ScaleType as a VFObject named "Scale" that can be copied and stored as text: ToString
 * gives the enum name, and FromString parses it back.
 */
using System;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Holds a ScaleType; stored as the name of the scale type.
	/// </summary>
	public class VFScale : VFObject
	{
		public VFScale(ScaleType scale)
		{
			this.Name = "Scale";
			this.Value = scale;
		}

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFScale)obj).Value = this.Value;
		}

		public ScaleType Value
		{
			get
			{
				return this.m_value;
			}

			set
			{
				this.m_value = value;
			}
		}

		public override string ToString()
		{
			return this.Value.ToString();
		}

		public override bool FromString(string str)
		{
			try
			{
				// Enum.Parse is case-sensitive and throws on null, empty or unknown text; the
				// catch logs, returns false and keeps the old Value.
				this.Value = (ScaleType)Enum.Parse(typeof(ScaleType), str);
			}
			catch(Exception e)
			{
				this.Log(e);
				this.Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a scale type", str);
				return false;
			}

			return true;
		}

		private ScaleType m_value;
	}
}
