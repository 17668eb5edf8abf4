/*
 * A named System.Drawing.Rectangle that converts to and from text as "x;y;width;height". Through
 * ISerializable it stores Name, X, Y, Width and "Hight", and the deserialization constructor reads
 * those same keys back.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using TelbeRen.ValiFrame.Log2;


namespace TelbeRen.ValiFrame.Base
{
	[Serializable]
	public class VFRectangle: VFObject, ISerializable
	{
		private System.Drawing.Rectangle m_value;

		public VFRectangle(string name, System.Drawing.Rectangle rectangle)
		{
			Name = name;
			Value = rectangle;
		}

		protected VFRectangle(SerializationInfo info, StreamingContext context)
		{
			int x = info.GetInt32("X");
			int y = info.GetInt32("Y");
			// This key must stay identical to the one written in GetObjectData, or data that is
			// already stored can no longer be read.
			int height = info.GetInt32("Hight");
			int width = info.GetInt32("Width");
			Value = new System.Drawing.Rectangle(x, y, width, height);
			Name = info.GetString("Name");
		}

		public override void CopyTo(VFObject obj)
		{
			// The cast throws when the target is not a VFRectangle.
			base.CopyTo(obj);
			((VFRectangle)obj).Value = Value;
		}

		public System.Drawing.Rectangle Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		public override string ToString()
		{
			return String.Format("{0};{1};{2};{3}", Value.X, Value.Y, Value.Width, Value.Height);
		}

		public override bool FromString(string str)
		{
			string[] values = str.Split(new char[] { ';' });
			// Exactly four parts are required. For example, "10;20;300;40" gives X 10, Y 20, width
			// 300 and height 40.
			if (values.Length != 4)
			{
				Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a rectangle", str);
				
				return false;
			}
			try
			{
				int x = System.Convert.ToInt32(values[0]);
				int y = System.Convert.ToInt32(values[1]);
				int width = System.Convert.ToInt32(values[2]);
				int height = System.Convert.ToInt32(values[3]);
				// The rectangle is replaced only after all four numbers have converted, so a bad
				// or overflowing part leaves the old value in place.
				m_value = new Rectangle(x, y, width, height);
			}
			catch (Exception e)
			{
				Log(e);
				Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a rectangle", str);
				
				return false;
			}
			return true;
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Name", Name);
			info.AddValue("X", Value.X);
			info.AddValue("Y", Value.Y);
			info.AddValue("Width", Value.Width);
			info.AddValue("Hight", Value.Height);
		}
		
		
	}
}
