/*
 * Holds HDMI output content settings and supports copying and custom serialization. Enum fields
 * are written as their member names and read back with Enum.Parse, so renaming an enum member
 * stops older stored data from loading; booleans are stored directly.
 */
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
	[System.Serializable]
	public class ContentInformation : ISerializable
	{
		public ColorSpaceE Mode;
		public bool DviMode;
		public Hdmi3DModeE _3DMode;
		public ContentE Content;
		public bool AudioEnabled;
		public bool FillWithNullPackets;

		/// <summary>
		/// Defaults describe plain 2D RGB limited-range HDMI output with no audio or null-packet
		/// fill.
		/// </summary>
		public ContentInformation()
		{
			_3DMode = Hdmi3DModeE._2D;
			DviMode = false;
			Content = ContentE.NotSpecified;
			AudioEnabled = false;
			FillWithNullPackets = false;
			Mode = ColorSpaceE.RGB_limited_range;
		}

		/// <summary>
		/// Copies every field from ci, which must not be null.
		/// </summary>
		public ContentInformation(ContentInformation ci)
		{
			Mode = ci.Mode;
			DviMode = ci.DviMode;
			_3DMode = ci._3DMode;
			Content = ci.Content;
			AudioEnabled = ci.AudioEnabled;
			FillWithNullPackets = ci.FillWithNullPackets;
		}

		public ContentInformation(SerializationInfo info, StreamingContext context)
		{
			Mode = (ColorSpaceE)System.Enum.Parse(typeof(ColorSpaceE), info.GetString("Mode"));
			DviMode = info.GetBoolean("DviMode");
			// Key "3DMode" drops the field's leading underscore and must match the key written in
			// GetObjectData.
			_3DMode = (Hdmi3DModeE)System.Enum.Parse(typeof(Hdmi3DModeE), info.GetString("3DMode"));
			Content = (ContentE)System.Enum.Parse(typeof(ContentE), info.GetString("Content"));
			AudioEnabled = info.GetBoolean("AudioEnabled");
			FillWithNullPackets = info.GetBoolean("FillWithNullPackets");
		}

		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("Mode", Mode.ToString());
			info.AddValue("DviMode", DviMode);
			info.AddValue("3DMode", _3DMode.ToString());
			info.AddValue("Content", Content.ToString());
			info.AddValue("AudioEnabled", AudioEnabled);
			info.AddValue("FillWithNullPackets", FillWithNullPackets);
		}
	}
}
