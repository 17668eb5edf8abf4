using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	/// <summary>
	/// Fill-only rectangle: line colour and width are hidden from the editor and XML, and
	/// LineWidth always reads 0.
	/// </summary>
	[Serializable()]
	public class VFRectangleArea : VFDrawingObject
	{
		[Browsable(false)]
		[XmlIgnore]
		public override Color LineColor
		{
			get
			{
				return base.LineColor;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public override string LineColorString
		{
			get
			{
				return base.LineColorString;
			}
			set
			{
				base.LineColorString = value;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public override float LineWidth
		{
			get
			{
				return 0f;
			}
		}

		public VFRectangleArea(string name)
			: base(name)
		{
		}

		public VFRectangleArea()
			: base("Rectangle Area")
		{
		}

		public VFRectangleArea(RectangleF bounds)
			: base("Rectangle Area")
		{
			m_Location = bounds.Location;
			m_Size = bounds.Size;
		}

		public VFRectangleArea(string name, RectangleF bounds)
			: base(name)
		{
			m_Location = bounds.Location;
			m_Size = bounds.Size;
		}

		public override void Draw(Graphics g)
		{
			if (m_Visible)
			{
				// FillRectangle draws nothing for negative sizes, so normalise first.
				RectangleF rect = VFDrawingHelper.makeRectangleSizePositive(new RectangleF(FinalLocation, FinalSize));
				g.FillRectangle(new SolidBrush(GetDrawingFillColor()), rect);
			}
		}
	}
}
