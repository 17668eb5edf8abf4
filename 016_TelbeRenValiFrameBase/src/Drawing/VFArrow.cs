using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	/// <summary>
	/// A VFLine with an arrow head at its end (location plus size). Hit testing is the line's.
	/// </summary>
	[Serializable]
	public class VFArrow : VFLine
	{
		public VFArrow(string name)
			: base(name)
		{
		}

		public VFArrow()
			: this("Arrow")
		{
		}

		public override void Draw(Graphics g)
		{
			if (!m_Visible) return;
			PointF start = FinalLocation;
			SizeF size = FinalSize;
			PointF end = new PointF(start.X + size.Width, start.Y + size.Height);
			double length = Math.Sqrt(size.Width * size.Width + size.Height * size.Height);
			if (length == 0.0) return;

			// The head is four line widths long and as wide; the line stops at its base so the
			// pen does not show beside the tip. A line shorter than the head is all head.
			float headLength = (float)Math.Min(4f * m_LineWidth, length);
			float ux = (float)(size.Width / length);
			float uy = (float)(size.Height / length);
			PointF headBase = new PointF(end.X - ux * headLength, end.Y - uy * headLength);
			float halfWidth = 2f * m_LineWidth;

			Pen p = new Pen(GetDrawingLineColor(), m_LineWidth);
			p.DashStyle = m_DashStyle;
			if (headLength < length)
				g.DrawLine(p, start, headBase);
			g.FillPolygon(new SolidBrush(GetDrawingLineColor()), new PointF[] {
				end,
				new PointF(headBase.X - uy * halfWidth, headBase.Y + ux * halfWidth),
				new PointF(headBase.X + uy * halfWidth, headBase.Y - ux * halfWidth) });
		}
	}
}
