/*
 * Draws a rectangle that is filled and outlined. The constructors store the given bounds in the
 * base fields m_Location and m_Size. Draw works only while m_Visible is set, and it builds its
 * rectangle from FinalLocation and FinalSize instead.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	[Serializable()]
	public class VFRectangleFilled : VFDrawingObject
	{
		public VFRectangleFilled(string name)
			: base(name)
		{
		}

		public VFRectangleFilled()
			: base("Rectangle Filled")
		{
		}

		public VFRectangleFilled(RectangleF bounds)
			: base("Rectangle Filled")
		{
			m_Location = bounds.Location;
			m_Size = bounds.Size;
		}

		public VFRectangleFilled(string name, RectangleF bounds)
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
				// Filling first lets the outline drawn next lie on top of the fill.
				g.FillRectangle(new SolidBrush(GetDrawingFillColor()), rect);
				g.DrawRectangle(new Pen(GetDrawingLineColor(), m_LineWidth), rect.X, rect.Y, rect.Width, rect.Height);
			}
		}
	}
}
