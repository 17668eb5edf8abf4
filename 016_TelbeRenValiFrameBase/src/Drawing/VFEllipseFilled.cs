/*
 * Ellipse that is filled and then outlined over the shape's absolute bounds, normalized because
 * rotation or mirroring can leave a negative width or height.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	[Serializable()]
	public class VFEllipseFilled : VFDrawingObject
	{
		public VFEllipseFilled(string name)
			: base(name)
		{
		}

		public VFEllipseFilled()
			: base("Ellipse Filled")
		{
		}

		public VFEllipseFilled(RectangleF bounds)
			: base("Ellipse Filled")
		{
			m_Location = bounds.Location;
			m_Size = bounds.Size;
		}

		public VFEllipseFilled(string name, RectangleF bounds)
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
				g.FillEllipse(new SolidBrush(GetDrawingFillColor()), rect);
				// The outline is drawn after the fill so it stays on top; the pen uses the
				// unscaled line width.
				g.DrawEllipse(new Pen(GetDrawingLineColor(), m_LineWidth), rect);
			}
		}
	}
}
