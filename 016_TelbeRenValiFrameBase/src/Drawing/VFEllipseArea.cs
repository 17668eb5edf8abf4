/*
 * Filled ellipse with no outline. Its line color, the color's string form and the line width are
 * hidden from the property grid and XML, and the width always reads 0. Draw fills the absolute,
 * normalized bounds with the fill color, tinted for selection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	[Serializable()]
	public class VFEllipseArea : VFDrawingObject
	{
		[Browsable(false)]
		[XmlIgnore]
		public override Color LineColor
		{
			get
			{
				// Only the getter is overridden, so setting still stores the base field.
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

		public VFEllipseArea(string name)
			: base(name)
		{
		}

		public VFEllipseArea()
			: base("Ellipse Area")
		{
		}

		public VFEllipseArea(RectangleF bounds)
			: base("Ellipse Area")
		{
			m_Location = bounds.Location;
			m_Size = bounds.Size;
		}

		public VFEllipseArea(string name, RectangleF bounds)
			: base(name)
		{
			m_Location = bounds.Location;
			m_Size = bounds.Size;
		}

		public override void Draw(Graphics g)
		{
			// Checks only this object's own flag, not FinalVisible.
			if (m_Visible)
			{
				PointF finalLocation = FinalLocation;
				SizeF finalSize = FinalSize;
				RectangleF rect = new RectangleF(finalLocation, finalSize);
				rect = VFDrawingHelper.makeRectangleSizePositive(rect);
				g.FillEllipse(new SolidBrush(GetDrawingFillColor()), rect);
			}
		}
	}
}
