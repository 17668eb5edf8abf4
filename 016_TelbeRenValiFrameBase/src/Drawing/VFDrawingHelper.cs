using System;
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	/// <summary>
	/// Geometry for drawing and hit testing. The distance functions return the squared
	/// distance, so callers compare against squared limits (25.0 for 5 units).
	/// </summary>
	public static class VFDrawingHelper
	{
		public static double distanceBetween(PointF p1, PointF p2)
		{
			double dx = p2.X - p1.X;
			double dy = p2.Y - p1.Y;
			return dx * dx + dy * dy;
		}

		/// <summary>
		/// Zero inside the rectangle, else the squared distance to its nearest edge. The
		/// rectangle may have a negative size.
		/// </summary>
		public static double distanceFromPointToRectangle(PointF p, RectangleF rect)
		{
			rect = makeRectangleSizePositive(rect);
			PointF nearest = new PointF(Math.Max(rect.Left, Math.Min(p.X, rect.Right)), Math.Max(rect.Top, Math.Min(p.Y, rect.Bottom)));
			return distanceBetween(p, nearest);
		}

		public static double distanceFromPointToSegment(PointF p, PointF start, PointF end)
		{
			return distanceFromPointToStraightLine(p, start, end, true);
		}

		/// <summary>
		/// Squared distance from p to the line through start and end; with onlySegment the
		/// nearest point is kept between start and end.
		/// </summary>
		public static double distanceFromPointToStraightLine(PointF p, PointF start, PointF end, bool onlySegment)
		{
			double dx = end.X - start.X;
			double dy = end.Y - start.Y;
			double length = dx * dx + dy * dy;
			if (length == 0.0)
				return distanceBetween(p, start);

			// t is the position of the foot of the perpendicular, 0 at start and 1 at end.
			double t = ((p.X - start.X) * dx + (p.Y - start.Y) * dy) / length;
			if (onlySegment)
				t = Math.Max(0.0, Math.Min(1.0, t));
			return distanceBetween(p, new PointF((float)(start.X + t * dx), (float)(start.Y + t * dy)));
		}

		/// <summary>
		/// Rotation and mirroring leave negative sizes; this moves the location to the top left
		/// corner and makes width and height positive.
		/// </summary>
		public static RectangleF makeRectangleSizePositive(RectangleF rect)
		{
			if (rect.Width < 0f)
			{
				rect.X += rect.Width;
				rect.Width = -rect.Width;
			}
			if (rect.Height < 0f)
			{
				rect.Y += rect.Height;
				rect.Height = -rect.Height;
			}
			return rect;
		}

		public static Rectangle makeRectangleSizePositiveInteger(RectangleF rect)
		{
			return Rectangle.Round(makeRectangleSizePositive(rect));
		}
	}
}
