/*
 * Draws a straight line from FinalLocation to FinalLocation plus FinalSize, so the size acts as an
 * offset vector that may run in any direction. For example, location (10,20) and size (30,-5) give
 * an end point of (40,15). The fill color always equals the line color, the default width is 5,
 * and hit testing measures the distance to that same segment.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    [Serializable]
    public class VFLine : VFDrawingObject
    {
        protected DashStyle m_DashStyle;
        public VFLine(string name) : base(name) {
            m_LineWidth = 5;
        }
        public VFLine() : this("Line")
        { }

        [XmlIgnore()]
        [Browsable(false)]
        public override Color FillColor
        {
            // A line has no fill area, so the line color is reported instead.
            get { return m_LineColor; }
        }
        [XmlIgnore()]
        [Browsable(false)]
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

        [DisplayName("Dash Style")]
        [Category("Appearance")]
        [Description("The dash style. \"Custom\" is not allowed.")]
        public DashStyle DashStyle
        {
            get
            {
                return m_DashStyle;
            }
            set
            {
                // Custom is rejected silently; the previous dash style remains in effect.
                if(value != DashStyle.Custom)
                    m_DashStyle = value;
            }
        }

        public override void Draw(Graphics g)
        {
            // Invisible lines draw nothing.
            if (!m_Visible) return;
            Pen p = new Pen(GetDrawingLineColor(), m_LineWidth);
            p.DashStyle = m_DashStyle;
            PointF p1 = FinalLocation;
            SizeF p2 = FinalSize;
            g.DrawLine(p, p1, new PointF(p1.X + p2.Width, p1.Y + p2.Height));
        }
        public override double DistanceTo(PointF p)
        {
            PointF p1 = FinalLocation;
            SizeF p2 = FinalSize;
            // The end point is computed the same way as in Draw, so hit testing matches the drawn
            // line.
            return VFDrawingHelper.distanceFromPointToStraightLine(p, p1, new PointF(p1.X + p2.Width, p1.Y + p2.Height), true);
        }
    }
}
