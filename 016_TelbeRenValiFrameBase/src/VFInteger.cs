using System;
using System.Runtime.Serialization;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// An integer parameter with optional limits; FromString refuses text outside them.
	/// Deserialisation restores only the name and value.
	/// </summary>
	[Serializable]
	public class VFInteger : VFParameter<int>
	{
		protected VFInteger(SerializationInfo info, StreamingContext context)
			: base(info.GetString("Name"), info.GetInt32("Value"))
		{
		}

		public VFInteger(string name, int value)
			: base(name, value)
		{
		}

		public VFInteger(string name, int value, int minLimit, int maxLimit)
			: base(name, value)
		{
			this.m_MinLimit = minLimit;
			this.m_MaxLimit = maxLimit;
		}

		public VFInteger(string name, int value, int minLimit, int maxLimit, string description)
			: base(name, value, description)
		{
			this.m_MinLimit = minLimit;
			this.m_MaxLimit = maxLimit;
		}

		public int MinLimit
		{
			get
			{
				return this.m_MinLimit;
			}

			set
			{
				this.m_MinLimit = value;
			}
		}

		public int MaxLimit
		{
			get
			{
				return this.m_MaxLimit;
			}

			set
			{
				this.m_MaxLimit = value;
			}
		}

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFInteger)obj).Value = this.Value;
		}

		protected override string ToString(int value)
		{
			return value.ToString();
		}

		/// <summary>
		/// Returns false and logs, instead of throwing, when the text is no 32-bit integer or lies
		/// outside the limits. The current value is left unchanged in that case.
		/// </summary>
		public override bool FromString(string str)
		{
			int value;
			try
			{
				value = Convert.ToInt32(str);
			}
			catch(Exception ex)
			{
				this.Log(ex);
				this.Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into an integer", str);
				return false;
			}

			if((value < this.MinLimit) || (value > this.MaxLimit))
			{
				this.Log(VFLogSeverityTypeE.Critical, "Value {0} of \"{1}\" is outside the allowed range {2} to {3}", value, this.Name, this.MinLimit, this.MaxLimit);
				return false;
			}

			this.Value = value;
			return true;
		}

		private int m_MinLimit = int.MinValue;
		private int m_MaxLimit = int.MaxValue;
	}
}
