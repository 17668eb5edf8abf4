/*
 * Ellipse drawn as an outline only. Its fill color reports the line color, and the fill color
 * string is hidden from the property grid and XML, so WriteCode emits no fill statement.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	[Serializable()]
	public class VFEllipseOutline : VFDrawingObject
	{
		[XmlIgnore]
		[Browsable(false)]
		public override Color FillColor
		{
			get
			{
				// Returns the line color, so the stored fill color is not read here.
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

		public VFEllipseOutline(string name)
			: base(name)
		{
		}

		public VFEllipseOutline()
			: base("Ellipse Outline")
		{
		}

		public VFEllipseOutline(RectangleF bounds)
			: base("Ellipse Outline")
		{
			m_Location = bounds.Location;
			m_Size = bounds.Size;
		}

		public VFEllipseOutline(string name, RectangleF bounds)
			: base(name)
		{
			m_Location = bounds.Location;
			m_Size = bounds.Size;
		}

		public override void Draw(Graphics g)
		{
			if (m_Visible)
			{
				PointF finalLocation = FinalLocation;
				SizeF finalSize = FinalSize;
				RectangleF rect = new RectangleF(finalLocation, finalSize);
				rect = VFDrawingHelper.makeRectangleSizePositive(rect);
				// Only the outline is drawn, using the unscaled line width.
				g.DrawEllipse(new Pen(GetDrawingLineColor(), m_LineWidth), rect);
			}
		}
	}
}
