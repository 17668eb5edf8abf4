/*
 * Draws only the border of a rectangle. The constructors store the given bounds in m_Location and
 * m_Size, and Draw, while m_Visible is set, outlines the rectangle from FinalLocation and
 * FinalSize with the line colour and m_LineWidth.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	[Serializable()]
	public class VFRectangleOutline : VFDrawingObject
	{
		/// <summary>
		/// Since no fill is painted, FillColor reports the line colour and is hidden from the
		/// property grid and from XML, like FillColorString.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public override Color FillColor
		{
			get
			{
				return m_LineColor;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public override string FillColorString
		{
			get
			{
				return base.FillColorString;
			}
			set
			{
				base.FillColorString = value;
			}
		}

		public VFRectangleOutline(string name)
			: base(name)
		{
		}

		public VFRectangleOutline()
			: base("Rectangle Outline")
		{
		}

		public VFRectangleOutline(RectangleF bounds)
			: base("Rectangle Outline")
		{
			m_Location = bounds.Location;
			m_Size = bounds.Size;
		}

		public VFRectangleOutline(string name, RectangleF bounds)
			: base(name)
		{
			m_Location = bounds.Location;
			m_Size = bounds.Size;
		}

		public override void Draw(Graphics g)
		{
			if (m_Visible)
			{
				RectangleF rect = VFDrawingHelper.makeRectangleSizePositive(new RectangleF(FinalLocation, FinalSize));
				g.DrawRectangle(new Pen(GetDrawingLineColor(), m_LineWidth), rect.X, rect.Y, rect.Width, rect.Height);
			}
		}
	}
}
