using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	/// <summary>
	/// An open polyline. Its points are relative to the location and unscaled, like m_Size; they
	/// are drawn at the final location times the final factors, so a path in a group is moved
	/// and scaled with it.
	/// </summary>
	[Serializable]
	public class VFLinePath : VFLine
	{
		protected List<PointF> m_Points = new List<PointF>();

		public VFLinePath(string name)
			: base(name)
		{
		}

		public VFLinePath()
			: this("Line Path")
		{
		}

		[Browsable(false)]
		public List<PointF> Points
		{
			get { return m_Points; }
			set { m_Points = value; }
		}

		/// <summary>
		/// Box around the points, so the path is never clipped when the list is rendered.
		/// Without points it is the location.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public override RectangleF Bounds
		{
			get
			{
				PointF[] points = GetPoints(Location, FinalXFactor, FinalYFactor);
				if (points.Length == 0)
					return new RectangleF(Location, SizeF.Empty);
				float xmin = float.MaxValue, ymin = float.MaxValue, xmax = float.MinValue, ymax = float.MinValue;
				foreach (PointF p in points)
				{
					xmin = Math.Min(xmin, p.X);
					xmax = Math.Max(xmax, p.X);
					ymin = Math.Min(ymin, p.Y);
					ymax = Math.Max(ymax, p.Y);
				}
				return new RectangleF(xmin, ymin, xmax - xmin, ymax - ymin);
			}
		}

		private PointF[] GetPoints(PointF origin, float xFactor, float yFactor)
		{
			PointF[] points = new PointF[m_Points.Count];
			for (int i = 0; i < points.Length; i++)
				points[i] = new PointF(origin.X + m_Points[i].X * xFactor, origin.Y + m_Points[i].Y * yFactor);
			return points;
		}

		public override void Draw(Graphics g)
		{
			if (!m_Visible || m_Points.Count < 2) return;
			Pen p = new Pen(GetDrawingLineColor(), m_LineWidth);
			p.DashStyle = m_DashStyle;
			p.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
			g.DrawLines(p, GetPoints(FinalLocation, FinalXFactor, FinalYFactor));
		}

		/// <summary>
		/// Smallest distance to any segment, measured on the drawn points.
		/// </summary>
		public override double DistanceTo(PointF p)
		{
			PointF[] points = GetPoints(FinalLocation, FinalXFactor, FinalYFactor);
			if (points.Length == 0)
				return double.MaxValue;
			if (points.Length == 1)
				return VFDrawingHelper.distanceBetween(p, points[0]);
			double ret = double.MaxValue;
			for (int i = 1; i < points.Length; i++)
				ret = Math.Min(ret, VFDrawingHelper.distanceFromPointToSegment(p, points[i - 1], points[i]));
			return ret;
		}

		/// <summary>
		/// Quarter turns also turn the points about the location: a right tilt maps (x, y) to
		/// (-y, x), matching the swapped factors and size of the base. Mirroring needs nothing
		/// here, as the base negates a factor.
		/// </summary>
		public override void Transform(RectangleF topOwnerBounds, VFTransformActions transformActions, List<VFDrawingObject> transformedObjects)
		{
			for (int i = 0; i < m_Points.Count; i++)
			{
				PointF p = m_Points[i];
				if (transformActions.Rotation == VFRotateAction.TiltRight)
					m_Points[i] = new PointF(-p.Y, p.X);
				else if (transformActions.Rotation == VFRotateAction.TiltLeft)
					m_Points[i] = new PointF(p.Y, -p.X);
				else if (transformActions.Rotation == VFRotateAction.Rotate180)
					m_Points[i] = new PointF(-p.X, -p.Y);
			}
			base.Transform(topOwnerBounds, transformActions, transformedObjects);
		}

		public override void WriteCode(CodeGenerator code)
		{
			base.WriteCode(code);
			foreach (PointF p in m_Points)
			{
				code.BeginStatement(this);
				code.Append("Points.Add(new System.Drawing.PointF(");
				code.Append(p.X, p.Y);
				code.Append("))");
				code.EndStatement();
			}
		}
	}
}
