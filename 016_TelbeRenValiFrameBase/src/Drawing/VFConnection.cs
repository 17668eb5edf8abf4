/*
 * Models an editable connector between connection points of two drawing instruments, drawn as a
 * polyline or a Bezier curve through a list of bend points. A connection is built in one of two
 * ways: the validating constructors create it complete, or it is built in steps. In the
 * step-by-step way, AddOwner fixes the start, SetFixedPoint2 moves a rubber-band end that Draw
 * shows as a straight preview, and a second AddOwner completes it. Once complete, the mouse
 * handlers insert, drag, snap and delete bend points, DistanceTo serves hit testing, and Bounds,
 * Zindex and Transform derive layout from the ends and bend points. Bend points hold coordinates
 * relative to a container while one is set, and OnMoveOrResize, RemovedOwner and AddedOwner
 * convert between relative and absolute forms. After XML loading, ReviveAfterDeserialization
 * rebinds owners and points by name from the Start/End descriptors, and WriteCode emits statements
 * that rebuild the same state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.CodeDom;
using System.ComponentModel.Design;
using System.Collections.ObjectModel;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    //---------------------------------------------------
    [Serializable]
    public class VFConnection : VFLine
    {
        #region private data

        // no private fields are being serialized

        private const Byte straightTolerance = 10;
        /// <summary>
        /// Snapping thresholds for dragged bend points: straightTolerance is the coordinate gap
        /// (10) within which OnMouseMove aligns X or Y with a neighbour, and diagonalTolerance is
        /// how far |dx/dy| may stray from 1 before the 45-degree snap is skipped, e.g. a ratio of
        /// 0.8 snaps, 0.7 does not.
        /// </summary>
        private const double diagonalTolerance = 0.25;

        /// <summary>
        /// Name pairs (instrument, connection point) for each end; they are public and not excluded
        /// from XML, and ReviveAfterDeserialization resolves the live owners and points from them.
        /// </summary>
        private VFConnectionStartEnd m_Start;
        private VFConnectionStartEnd m_End;

        /// <summary>
        /// Free end of the preview line while only the first end is fixed; AddOwner seeds it with
        /// FixedPoint1, SetFixedPoint2 moves it, and it is set to (-1,-1) when the connection
        /// completes.
        /// </summary>
        private PointF m_SettableFixedPoint2;

        /// <summary>
        /// Live ends of the connection; an owner is the instrument holding the point, or the point
        /// itself when it has no Owner (see AddOwner). Their public properties are excluded from
        /// XML and ReviveAfterDeserialization rebuilds them from Start and End.
        /// </summary>
        private VFDrawingInstrument m_Owner1;
        private VFDrawingInstrument m_Owner2;
        private VFConnectionPoint m_Point1;
        private VFConnectionPoint m_Point2;

        /// <summary>
        /// m_Complete is set once both ends are attached; until then hit testing, mouse editing and
        /// auto z-ordering treat the connection as a preview. m_HasFirstOwner tells AddOwner
        /// whether the next call fixes the start or the end.
        /// </summary>
        private bool m_Complete = false;
        private bool m_HasFirstOwner = false;

        /// <summary>
        /// Intermediate bend points in drawing order between FixedPoint1 and FixedPoint2. The
        /// editing code expects each point's IndexOnConnection to equal its list position;
        /// PointBefore/PointAfter and the insert and remove paths rely on that.
        /// </summary>
        private List<VFPoint> m_Points = null;

        /// <summary>
        /// Bend point being dragged by OnMouseMove; set by OnMouseDown or by an OnMouseMove that
        /// inserts a point, and cleared when a click misses the line.
        /// </summary>
        private VFPoint m_SelectedPointForDragging = null;
        private bool m_IsSelected;

        /// <summary>
        /// Pending request, set through the ConnectsIndependentInstruments setter, to make bend
        /// points relative to a container when AddedOwner sees both ends under it; cleared after
        /// that one conversion.
        /// </summary>
        private bool m_NeedToCorrectConnectionPoints = false;
        /// <summary>
        /// Guards ReviveAfterDeserialization so owners and point registrations are resolved only
        /// once.
        /// </summary>
        private bool m_IsRevived = false;
        private bool m_Smooth;

        #endregion
        //---------------------------------------------------
        #region constructor

        public VFConnection()
            : this("VFConnection")
        {
        }

        /// <summary>
        /// private member to handle Z-index setting
        /// </summary>
        private bool m_AutoZindex = true;

        /// <summary>
        /// standard constructor 
        /// </summary>
        /// <param name="name">name of the object</param>
        public VFConnection(String name)
            : base(name)
        {
            // determine if first owner is defined
            m_Complete = false;
            m_HasFirstOwner = false;

            // Default pen width for new connections; Construct sets the same value.
            LineWidth = 2;

            // Bounds, Draw and DistanceTo enumerate this list directly, so it must exist from
            // construction on.
            m_Points = new List<VFPoint>();
            m_FillColor = Color.Black;
        }

        // ===================================================

        private bool m_RoundStart = true, m_RoundEnd = true;

        // ===================================================

        public VFConnection(VFConnectionPoint p1, VFConnectionPoint p2)
        {
            // p1.Owner and p2.Owner are taken as the instruments, so each point needs an owner
            // that can find it by name, or Construct throws.
            this.Construct(p1.Owner, p1, p2.Owner, p2);
        }
        public VFConnection(VFDrawingInstrument i1, VFConnectionPoint p1, VFDrawingInstrument i2, VFConnectionPoint p2)
        {
            this.Construct(i1, p1, i2, p2);
        }

        /// <summary>
        /// Validates before changing anything: the two points must differ and each instrument must
        /// find its point by name, otherwise ArgumentException. Only then does it register this
        /// connection on both points and fill owners, points, name and the Start/End descriptors,
        /// marking the connection complete.
        /// </summary>
        private void Construct(VFDrawingInstrument i1, VFConnectionPoint p1, VFDrawingInstrument i2, VFConnectionPoint p2)
        {
            if (p1 == p2)
                throw new ArgumentException("It doesn´t make sense to make a Connection connecting one point to itself", "p1 + p2");
            if (i1.GetPointFromName(p1.Name) == null)
                throw new ArgumentException("Instrument " + i1.Name + " does not contain the Connection Point " + p1.Name + "!", "i1 + p1");
            if (i2.GetPointFromName(p2.Name) == null)
                throw new ArgumentException("Instrument " + i2.Name + " does not contain the Connection Point " + p2.Name + "!", "i2 + p2");

            m_Owner1 = i1;
            p1.AddConnection(this);
            m_Owner2 = i2;
            p2.AddConnection(this);

            m_Point1 = p1;
            m_Point2 = p2;
            m_Name = "Connection from " + i1.Name + " to " + i2.Name;

            Start = new VFConnectionStartEnd(i1.Name, p1.Name);
            End = new VFConnectionStartEnd(i2.Name, p2.Name);

            m_Complete = true;
            // These constructors chain to the base default constructor rather than
            // VFConnection(String), so the bend list and line width have to be set up here.
            m_Points = new List<VFPoint>();
            LineWidth = 2;
        }

        #endregion // constructor

        #region public properties

        [Browsable(false)]
        [XmlIgnore]
        public PointF FixedPoint1
        {
            // End positions come from the connection points' FinalLocation; without a point the
            // origin (0,0) is returned.
            get { return (m_Point1 != null ? m_Point1.FinalLocation : new PointF()); }
        }

        [Browsable(false)]
        [XmlIgnore]
        public PointF FixedPoint2
        {
            get { return (m_Point2 != null ? m_Point2.FinalLocation : new PointF()); }
        }

        [Browsable(false)]
        [XmlIgnore]
        public VFDrawingInstrument Owner1
        {
            get { return m_Owner1; }
            set { m_Owner1 = value; }
        }

        [Browsable(false)]
        [XmlIgnore]
        public VFDrawingInstrument Owner2
        {
            get { return m_Owner2; }
            set { m_Owner2 = value; }
        }

        [Browsable(false)]
        [XmlIgnore]
        public VFConnectionPoint Point1
        {
            get { return m_Point1; }
            set { m_Point1 = value; }
        }

        [Browsable(false)]
        [XmlIgnore]
        public VFConnectionPoint Point2
        {
            get { return m_Point2; }
            set { m_Point2 = value; }
        }

        [Browsable(false)]
        [XmlIgnore]
        public ReadOnlyCollection<VFPoint> Points
        {
            // Read-only wrapper over the live list; changes made through PointsForXml or the
            // editing methods show through it.
            get { return m_Points.AsReadOnly(); }
        }

        [Browsable(false)]
        [XmlElement("Points")]
        public List<VFPoint> PointsForXml
        {
            // Hands XmlSerializer the live list under the element name Points; the setter replaces
            // the list wholesale on load.
            get { return m_Points; }
            set { m_Points = value; }
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; }
        }

        [Browsable(false)]
        public VFConnectionStartEnd Start
        {
            get { return m_Start; }
            set { m_Start = value; }
        }

        [Browsable(false)]
        public VFConnectionStartEnd End
        {
            get { return m_End; }
            set { m_End = value; }
        }

        [Browsable(false)]
        public bool Complete
        {
            get { return m_Complete; }
            set { m_Complete = value; }
        }

        #endregion // public properties

        #region overwrote properties

        [Browsable(false)]
        [XmlIgnore]
        public override SizeF Size
        {
            // Size and Location are computed from Bounds, so assignments are ignored and the shape
            // always follows its ends and bend points.
            get { return Bounds.Size; }
            set { }
        }

        [Browsable(false)]
        [XmlIgnore]
        public override PointF Location
        {
            get { return Bounds.Location; }
            set { }
        }

        #region AutoZindex

        /// <summary>
        /// z-index code is copied from inherit from ValiFrame
        /// and adapted for connections to vary the zindex along the
        /// zindex from the owner instruments
        /// you can prevent autoZindex using the AutoZindex-property.
        /// </summary>
        /// <remarks>
        /// copied from vali-Frame and modified to use the owner with lower z-index
        /// since if not, than instruments would be blocked by a conntection
        /// when using auto Z-Indexing
        /// </remarks>
        [XmlIgnore, Browsable(true)]
        public override int Zindex
        {
            get
            {
                // With AutoZindex on, the stored m_Zindex is ignored; an incomplete preview
                // returns int.MaxValue so it stays on top while being drawn.
                if (m_AutoZindex)
                {
                    if (m_Complete)
                    {
                        // One level above the higher of the two outermost containers' z-indexes,
                        // e.g. 3 and 7 give 8, so the line paints over both instruments;
                        // int.MaxValue is returned unchanged because adding 1 would wrap to a
                        // negative value.
                        int ret = Math.Max(m_Owner1.FinalOwner.Zindex, m_Owner2.FinalOwner.Zindex);
                        if (ret == int.MaxValue)
                            return ret;	// forbid overflow
                        else
                            return ret + 1;

                    }
                    else
                        return int.MaxValue;
                }
                else
                    return m_Zindex;
            }
            set
            {
                // The value is stored even while AutoZindex is on; it takes effect only after
                // AutoZindex is turned off.
                m_Zindex = value;
            }
        }

        [global::System.ComponentModel.Description("This will set the index of the Z-Axis and thus allows to bring objects to the front or send to the back.")]
        [global::System.ComponentModel.DisplayName("Auto Z-Index")]
        [Category("Appearance")]
        public bool AutoZindex
        {
            get { return m_AutoZindex; }
            set { m_AutoZindex = value; }
        }

        #endregion

        #region Line Start and End

        [Description("Sets the connection line start round.")]
        [DisplayName("Round Start")]
        [Category("Appearance")]
        public bool RoundStart
        {
            // Chooses a round or flat cap for the path's first end in Draw; RoundEnd does the same
            // for the last end.
            get { return m_RoundStart; }
            set { m_RoundStart = value; }
        }
        
        [Description("Sets the connection line end round.")]
        [DisplayName("Round End")]
        [Category("Appearance")]
        public bool RoundEnd
        {
            get { return m_RoundEnd; }
            set { m_RoundEnd = value; }
        }

        #endregion

        #endregion // overwrote properties

        #region overwritten methods

        /// <summary>
        /// Axis-aligned box over both fixed points and every bend point, e.g. ends (10,20) and
        /// (50,5) with a bend at (30,40) give x 10..50 and y 5..40, i.e. RectangleF(10,5,40,35).
        /// </summary>
        public override RectangleF Bounds
        {
            get
            {
                // The limits start at opposite extremes so the first point processed sets all
                // four.
                float xmin = float.MaxValue;
                float xmax = float.MinValue;
                float ymin = float.MaxValue;
                float ymax = float.MinValue;

                // first, make a list of points containing all the points this
                // connection conists of.
                var pointList = new List<PointF>();

                if (Point1 != null)
                {
                    pointList.Add(new PointF(
                        Point1.FinalLocation.X,
                        Point1.FinalLocation.Y));
                }
                if (Point2 != null)
                {
                    pointList.Add(new PointF(
                        Point2.FinalLocation.X,
                        Point2.FinalLocation.Y));
                }
                foreach (var p in m_Points)
                {
                    pointList.Add(p);
                }

                // now, find min and max in x and y direction of all the points.
                foreach (var p in pointList)
                {
                    xmin = Math.Min(xmin, p.X);
                    xmax = Math.Max(xmax, p.X);
                    ymin = Math.Min(ymin, p.Y);
                    ymax = Math.Max(ymax, p.Y);                    
                }

                var r = new RectangleF(xmin, ymin, xmax - xmin, ymax - ymin);
                // Each read also caches the box into m_Location and m_Size and resets the scale
                // factors to 1, so the inherited location, size and factor fields mirror the
                // current points.
                m_Location = r.Location;
                m_Size = r.Size;
                m_XFactor = m_YFactor = 1f;
                return r;
            }
        }

        [Browsable(false)]
        public bool ConnectsIndependentInstruments
        {
            // The getter reports whether the ends live under different outermost containers; the
            // setter leaves that result alone and instead arms m_NeedToCorrectConnectionPoints for
            // AddedOwner.
            get { return m_Owner1.FinalOwner != m_Owner2.FinalOwner; }
            set { m_NeedToCorrectConnectionPoints = value; }
        }

        [Description("Determines whether the path is drawn as a smooth curve or as straight elements.")]
        [Category("Appearance")]
        public bool Smooth
        {
            // Affects only rendering and dragging: smooth connections are drawn as a Bezier curve,
            // and their dragged bend points skip straight and diagonal snapping.
            get { return m_Smooth; }
            set { m_Smooth = value; }
        }

        /// <summary>
        /// Nothing is drawn when this connection or its first owner is hidden, or when a complete
        /// connection's second owner is missing or hidden; an incomplete preview needs only the
        /// first owner.
        /// </summary>
        public override void Draw(Graphics g)
        {
            // Stop if there are no two owners.
            if (!this.m_Visible || this.m_Owner1 == null || !this.m_Owner1.FinalVisible || ((this.m_Owner2 == null || !this.m_Owner2.FinalVisible) && this.m_Complete))
                return;

            Pen p;
            VFDrawingInstrument final;
            if (this.Owner == null)
                p = new Pen(this.GetDrawingLineColor(), this.m_LineWidth);
            else
            {
                final = this.FinalOwner;
                // Inside a container the pen scales by the smaller of its x and y factors, e.g.
                // width 2 with factors 1.5 and 0.5 gives 1; Abs keeps the width positive if a
                // factor is negative.
                p = new Pen(GetDrawingLineColor(), Math.Abs(m_LineWidth * Math.Min(final.xFactor, final.yFactor)));
            }

            p.StartCap = m_RoundStart ? System.Drawing.Drawing2D.LineCap.Round : System.Drawing.Drawing2D.LineCap.Flat;
            p.EndCap = m_RoundEnd ? System.Drawing.Drawing2D.LineCap.Round : System.Drawing.Drawing2D.LineCap.Flat;
            p.LineJoin = LineJoin.Round;
            p.DashStyle = m_DashStyle;
            
            // If no second point is selected yet, fake it.
            if (!this.m_Complete)
            {
                // Only a connection whose start is fixed shows the rubber-band segment; either way
                // the full path below is skipped.
                if (this.m_HasFirstOwner)
                    g.DrawLine(p, this.FixedPoint1, this.m_SettableFixedPoint2);
                return;
            }

            // Draw a connection;
            Pen p2 = new Pen(Color.White, m_LineWidth * 2);
            // A white pen twice as wide is drawn first and the coloured pen on top, leaving a
            // white border on each side of the line where it crosses other drawing; this white
            // width is not scaled by the container factors.
            p2.StartCap = p.StartCap;
            p2.EndCap = p.EndCap;
            p2.LineJoin = p.LineJoin;

            GraphicsPath gpath = new GraphicsPath();
            // make a list of all points defining the path:
            PointF[] path = new PointF[m_Points.Count + 2];
            // The array has bend count + 2 slots: FixedPoint1, each bend point in list order, then
            // FixedPoint2 at the slot the loop stops on.
            path[0] = FixedPoint1;
            int i;
            for (i = 0; i < m_Points.Count; i++)
            {
                path[i + 1] = m_Points[i];
            }
            path[i + 1] = FixedPoint2;
            gpath.AddLines(path);
            if (m_Smooth)
            {
                // In smooth mode the path points act as control points of one Bezier curve,
                // sampled by GetSmoothPoints and handed to DrawCurve; the curve passes through
                // both ends but in general not through the bend points.
                g.DrawCurve(p2, GetSmoothPoints(gpath.PathPoints));
                g.DrawCurve(p, GetSmoothPoints(gpath.PathPoints));
            }
            else
            {
                g.DrawPath(p2, gpath);
                g.DrawPath(p, gpath);
            }

            // draw the selectable points themselves:
            if (this.IsSelected && EditMode)
            {
                // Bend-point handles appear only for a selected connection in edit mode, each
                // repainted in this connection's fill colour.
                foreach (VFPoint point in m_Points)
                {
                    point.FillColor = this.FillColor;
                    point.Draw(g);
                }
            }
        }

        private PointF[] GetSmoothPoints(PointF[] points)
        {
            var ret = new List<PointF>();

            // Uses points.Length*5 intervals, so Length*5+1 parameters from 0 to 1 inclusive; e.g.
            // 3 path points give 15 intervals and 16 samples at 0, 1/15, ..., 1.
            var sparsity = points.Length * 5;
            for (var pos = 0; pos <= sparsity; pos++)
            {
                var d = (double)pos / sparsity;
                ret.Add(GetSmoothPoint(
                    points, 
                    points.Length - 1, 
                    0, 
                    d));
            }

            return ret.ToArray();
        }

        /// <summary>
        /// De Casteljau evaluation of the Bezier curve of degree n over points[i..i+n] at the given
        /// position: each level blends two results of the level below linearly. For A, B, C at 0.5
        /// this yields A/4 + B/2 + C/4. Shared sub-results are recomputed, so the calls per sample
        /// double with each extra path point.
        /// </summary>
        private PointF GetSmoothPoint(PointF[] points, int n, int i, double position)
        {
            if (n == 0)
                return points[i];

            var a = GetSmoothPoint(points, n - 1, i, position);
            var b = GetSmoothPoint(points, n - 1, i + 1, position);
            return new PointF(
                (float)(((1 - position) * a.X) + (position * b.X)),
                (float)(((1 - position) * a.Y) + (position * b.Y)));
        }

        /// <summary>
        /// Builds the connection in two steps from the editor: the first call fixes the start, the
        /// second the end; once complete, every call returns true and changes nothing. The owner
        /// taken is the point's Owner, or the point itself when it has none.
        /// </summary>
        public bool AddOwner(string connectionPointName, VFDrawingInstrument i)
        {
            if (m_Complete)
                return true;

            var p = i.GetPointFromName(connectionPointName);

            if (m_HasFirstOwner)
            {
                m_Owner2 = (p.Owner == null ? p : p.Owner);
                m_Point2 = p;
                m_Point2.AddConnection(this);

                // Completion hides the preview end and names the connection after both owners with
                // a #1 suffix, before End is recorded for the self-loop check.
                m_SettableFixedPoint2 = new PointF(-1, -1);
                m_Complete = true;
                Name = "Connection from " + m_Owner1.Name + " to " + m_Owner2.Name + "#1";

                End = new VFConnectionStartEnd(m_Owner2.Name, connectionPointName);
                // A connection whose end is its start is rejected. The point is unhooked for both
                // ends, and false tells the caller to discard the connection.
                if (End.Equals(Start))
                {
                    m_Point1.RemoveConnection(this);
                    m_Point2.RemoveConnection(this);
                    return false;
                }
            }
            else
            {
                m_Owner1 = (p.Owner == null ? p : p.Owner);
                m_Point1 = p;
                m_Point1.AddConnection(this);

                Start = new VFConnectionStartEnd(m_Owner1.Name, connectionPointName);

                m_HasFirstOwner = true;
                // The preview end starts on the fixed start, so Draw shows a zero-length line
                // until SetFixedPoint2 moves it.
                m_SettableFixedPoint2 = FixedPoint1;
            }

            return true;
        }

        #region OnMoveOrResize

        /// <summary>
        /// Keeps bend points in step with the connection's container. With an Owner, points not yet
        /// owned get the owner's location subtracted from OrigX/OrigY, and every point receives the
        /// owner's offset and factors before SetDesiredFinalLocation recomputes its position.
        /// Without an Owner, owned points are turned back into absolute coordinates.
        /// </summary>
        public override void OnMoveOrResize()
        {
            // Any exception raised while updating is caught and dropped, so the loop can stop part
            // way with earlier points already changed.
            try
            {
                if (this.Owner != null)
                {
                    PointF owners = this.Owner.FinalLocation;
                    foreach (VFPoint point in m_Points)
                    {
                        if (!point.HasOwner)
                        {
                            point.OrigX -= owners.X;
                            point.OrigY -= owners.Y;
                        }

                        point.OwnerX = owners.X;
                        point.OwnerY = owners.Y;
                        point.OwnerXFactor = (float)this.Owner.FinalXFactor;
                        point.OwnerYFactor = (float)this.Owner.FinalYFactor;

                        point.SetDesiredFinalLocation();
                    }
                }
                else
                {
                    foreach (VFPoint point in m_Points)
                    {
                        if (point.HasOwner)
                        {
                            // set absolute possition based on relatives and remove ownership info.
                            point.OrigX *= point.OwnerXFactor;
                            point.OrigY *= point.OwnerYFactor;
                            point.OrigX += point.OwnerX;
                            point.OrigY += point.OwnerY;
                            point.OwnerX = point.OwnerY = 0;
                            point.OwnerXFactor = point.OwnerYFactor = 1;
                            point.HasOwner = false;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion // OnMoveOrResize

        /// <summary>
        /// Returns the bend point with the smallest distanceBetween result below 5*5, the same 25
        /// that OnMouseDown uses for segment hits; null when none qualifies, and on a tie the
        /// earlier point wins because the comparison is strict.
        /// </summary>
        private VFPoint ConnectionPointNextToMouseClick(PointF p)
        {
            VFPoint result = null;
            double best = 5 * 5;
            double dist;
            foreach (VFPoint point in m_Points)
            {
                dist = VFDrawingHelper.distanceBetween(p, point);
                if (dist < best)
                {
                    best = dist;
                    result = point;
                }
            }
            return result;
        }

        /// <summary>
        /// An incomplete connection reports double.MaxValue so it is never picked; otherwise the
        /// result is the minimum over every segment of FixedPoint1, the bend points and
        /// FixedPoint2.
        /// </summary>
        public override double DistanceTo(PointF p)
        {
            if (!m_Complete)
                return double.MaxValue;

            // without bendpoints the distance to the straight line
            // between both fixed points is sufficient.
            if (m_Points.Count == 0)
                return VFDrawingHelper.distanceFromPointToStraightLine(p, this.FixedPoint1, this.FixedPoint2, true);

            // establish the distance from the reference point to the connections
            // first bendpoint.
            double ret = VFDrawingHelper.distanceFromPointToStraightLine(p, this.FixedPoint1, this.m_Points[0], true);
            // After the loop i equals the bend count, so m_Points[i - 1] is the last bend point,
            // the one joined to FixedPoint2.
            int i;
            // determine the distances between each bendpoint (or endpoints)
            // and return the minimum distance.
            for (i = 1; i < m_Points.Count; i++)
                ret = Math.Min(ret, VFDrawingHelper.distanceFromPointToStraightLine(p, m_Points[i - 1], m_Points[i], true));

            // return the distance to the final bendpoint
            ret = Math.Min(ret, VFDrawingHelper.distanceFromPointToStraightLine(p, m_Points[i - 1], this.FixedPoint2, true));

            return ret;
        }

        #region Last / First line helpers

        /// <summary>
        /// Neighbour before the bend point with the given IndexOnConnection: index 0 maps to
        /// FixedPoint1, index k to m_Points[k-1], and anything past the list to FixedPoint2; e.g.
        /// with three bend points, index 1 gives m_Points[0].
        /// </summary>
        private PointF PointBefore(int index)
        {
            if (index >= m_Points.Count + 1)
                return this.FixedPoint2;
            if (index <= 0)
                return this.FixedPoint1;

            return m_Points[index - 1];
        }

        /// <summary>
        /// Neighbour after it: index Count-1 or beyond maps to FixedPoint2, otherwise
        /// m_Points[index+1]; e.g. with three bend points, index 1 gives m_Points[2] and index 2
        /// gives FixedPoint2.
        /// </summary>
        private PointF PointAfter(int index)
        {
            if (index >= m_Points.Count - 1)
                return this.FixedPoint2;
            if (index <= -2)
                return this.FixedPoint1;

            return m_Points[index + 1];
        }

        #endregion // Last / First lines

        /// <summary>
        /// Looks up owners by the instrument names in Start and End (the Dictionary indexer throws
        /// KeyNotFoundException for an unknown name) and then the points by connection point name.
        /// A point that already lists this connection is not registered again, so no duplicates
        /// arise. AddedOwner with the first end's outermost container then applies any pending
        /// correction.
        /// </summary>
        public override void ReviveAfterDeserialization(Dictionary<string, VFDrawingInstrument> instruments)
        {
            if (!m_IsRevived)
            {
                m_Owner1 = instruments[Start.InstIntName];
                m_Owner2 = instruments[End.InstIntName];

                m_Point1 = m_Owner1.GetPointFromName(Start.ConnPtName);
                m_Point2 = m_Owner2.GetPointFromName(End.ConnPtName);
                
                if(!m_Point1.OwnConnections.Contains(this))
                    m_Point1.AddConnection(this);
                if (!m_Point2.OwnConnections.Contains(this))
                    m_Point2.AddConnection(this);
                    
                AddedOwner(m_Owner1.FinalOwner);

                m_IsRevived = true;
            }
        }

        /// <summary>
        /// When the ends sit under different outermost containers, every bend point is converted to
        /// absolute coordinates and its owner offset and factors are reset; HasOwner is left
        /// unchanged here, unlike in OnMoveOrResize.
        /// </summary>
        public override void RemovedOwner(VFDrawingInstrument owner)
        {
            if (!m_Owner1.FinalOwner.Equals(m_Owner2.FinalOwner))
                foreach (VFPoint point in m_Points)
                {
                    point.OrigX *= point.OwnerXFactor;
                    point.OrigY *= point.OwnerYFactor;
                    point.OrigX += point.OwnerX;
                    point.OrigY += point.OwnerY;

                    point.OwnerX = 0;
                    point.OwnerY = 0;

                    point.OwnerXFactor = 1;
                    point.OwnerYFactor = 1;
                }
        }

        /// <summary>
        /// Runs the one-shot correction only when both ends share an outermost container, that
        /// container is the one just added, and the correction is armed; OnMoveOrResize then makes
        /// the bend points relative to it. With either end missing it does nothing.
        /// </summary>
        public override void AddedOwner(VFDrawingInstrument owner)
        {
            if (m_Owner1 == null || m_Owner2 == null)
                return;

            // check if the connection is the final owner
            var owner1 = m_Owner1.FinalOwner;
            if (owner1.Equals(m_Owner2.FinalOwner)
                && owner1.Equals(owner)
                && m_NeedToCorrectConnectionPoints)
            {
                // perform the initial OnReisizeorMove to correct the connection points
                // to the new absolute position
                OnMoveOrResize();
                m_NeedToCorrectConnectionPoints = false;
            }
        }

        /// <summary>
        /// Emits statements that rebuild this connection in order: base properties, the Start/End
        /// descriptors, the points looked up by name on their owners, the owners, Complete, the
        /// registrations on both points, each bend point, IsSelected and
        /// ConnectsIndependentInstruments.
        /// </summary>
        public override void WriteCode(CodeGenerator code)
        {
            base.WriteCode(code);

            // Both owners must be written before this connection, because the generated lines call
            // GetPointFromName on them and pass their names.
            code.RequireWritten(new CodeWriteable[] { Owner1, Owner2 });

            code.BeginStatement(this);
            code.Append("Start = new TelbeRen.ValiFrame.Base.Drawing.VFConnectionStartEnd(");
            // and here we want properly escaped strings, unlike what we could do if
            // we used .Append(Start.InstIntName) ...
            code.AppendString(Start.InstIntName, Start.ConnPtName);
            code.Append(")"); // should be pretty much mandatory...
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("End = new TelbeRen.ValiFrame.Base.Drawing.VFConnectionStartEnd(");
            code.AppendString(End.InstIntName, End.ConnPtName);
            code.Append(")");
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("Point1 = ");
            code.AppendNameAndPeriod(Owner1);
            code.Append("GetPointFromName(");
            code.AppendString(Point1.Name);
            code.Append(")");
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("Point2 = ");
            code.AppendNameAndPeriod(Owner2);
            code.Append("GetPointFromName(");
            code.AppendString(Point2.Name);
            code.Append(")");
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("Owner1 = ");
            code.AppendName(Owner1);
            code.EndStatement();
            code.BeginStatement(this);
            code.Append("Owner2 = ");
            code.AppendName(Owner2);
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("Complete = ");
            code.Append(Complete);
            code.EndStatement();

            // The registration is emitted on the owner instrument when the point is one of its own
            // connection points, and on the point object otherwise.
            code.BeginStatement(Point1.Owner != null && Point1.Owner.OwnConnectionPoints.Contains(Point1) ? (CodeWriteable)Owner1 : Point1);
            code.Append("AddConnection(");
            code.AppendName(this);
            code.Append(")");
            code.EndStatement();

            code.BeginStatement(Point2.Owner != null && Point2.Owner.OwnConnectionPoints.Contains(Point2) ? (CodeWriteable)Owner2 : Point2);
            code.Append("AddConnection(");
            code.AppendName(this);
            code.Append(")");
            code.EndStatement();

            // Each bend point is replayed through AddPointAt with its OrigX/OrigY and
            // IndexOnConnection; AddPointAt appends, so the list order comes from the write order
            // and not from the index.
            foreach (VFPoint point in m_Points)
            {
                code.BeginStatement(this);
                code.Append("AddPointAt(");
                code.Append(new float[] { point.OrigX, point.OrigY });
                code.Append(", ");
                code.Append(new int[] { point.IndexOnConnection });
                code.Append(")");
                code.EndStatement();
            }

            code.BeginStatement(this);
            code.Append("IsSelected = ");
            code.Append(IsSelected);
            code.EndStatement();

            // On replay this goes through the setter, which arms the bend-point correction if the
            // ends were under different containers; AddedOwner later uses that flag.
            code.BeginStatement(this);
            code.Append("ConnectsIndependentInstruments = ");
            code.Append(ConnectsIndependentInstruments);
            code.EndStatement();

            return;
        }

        public override void Transform(RectangleF topOwnerBounds, VFTransformActions transformActions, List<VFDrawingObject> transformedObjects)
        {
            // Bend points are moved only when both end instruments are in the same transformation;
            // otherwise they keep their places and only the base transform runs.
            if (transformedObjects.Contains(Owner1) && transformedObjects.Contains(Owner2))
            {
                // Rotation and mirroring pivot around the centre of the top owner's bounds.
                var rotationCenter = new PointF(topOwnerBounds.Width / 2 + topOwnerBounds.X, topOwnerBounds.Height / 2 + topOwnerBounds.Y);

                foreach (var point in m_Points)
                {
                    // Desired positions start from the current ones, so a point that no branch
                    // changes keeps its place.
                    point.DesiredFinalX = point.X;
                    point.DesiredFinalY = point.Y;
                }

                // Each branch maps the offset (dx, dy) from the centre: TiltRight to (-dy, dx),
                // TiltLeft to (dy, -dx), Rotate180 to (-dx, -dy). With centre (50,50) and point
                // (60,50), TiltRight gives (50,60), TiltLeft (50,40) and Rotate180 (40,50).
                if (transformActions.Rotation == VFRotateAction.TiltRight)
                {
                    float xDiff, yDiff;
                    foreach (var point in m_Points)
                    {
                        xDiff = point.DesiredFinalX - rotationCenter.X;
                        yDiff = point.DesiredFinalY - rotationCenter.Y;
                        point.DesiredFinalX = rotationCenter.X - yDiff;
                        point.DesiredFinalY = rotationCenter.Y + xDiff;
                    }
                }
                else if (transformActions.Rotation == VFRotateAction.TiltLeft)
                {
                    float xDiff, yDiff;
                    foreach (var point in m_Points)
                    {
                        xDiff = point.DesiredFinalX - rotationCenter.X;
                        yDiff = point.DesiredFinalY - rotationCenter.Y;
                        point.DesiredFinalX = rotationCenter.X + yDiff;
                        point.DesiredFinalY = rotationCenter.Y - xDiff;
                    }
                }
                else if (transformActions.Rotation == VFRotateAction.Rotate180)
                {
                    float xDiff, yDiff;
                    foreach (var point in m_Points)
                    {
                        xDiff = point.DesiredFinalX - rotationCenter.X;
                        yDiff = point.DesiredFinalY - rotationCenter.Y;
                        point.DesiredFinalX = rotationCenter.X - xDiff;
                        point.DesiredFinalY = rotationCenter.Y - yDiff;
                    }
                }

                // Mirroring applies after rotation and reflects DesiredFinalX about the centre's x
                // (or DesiredFinalY about its y), e.g. x 60 around 50 becomes 40.
                if (transformActions.Mirroring == VFMirrorAction.MirrorLeftRight)
                {
                    float xDiff;
                    foreach (var point in m_Points)
                    {
                        xDiff = rotationCenter.X - point.DesiredFinalX;
                        point.DesiredFinalX = rotationCenter.X + xDiff;
                    }
                }
                else if (transformActions.Mirroring == VFMirrorAction.MirrorTopBottom)
                {
                    float yDiff;
                    foreach (var point in m_Points)
                    {
                        yDiff = rotationCenter.Y - point.DesiredFinalY;
                        point.DesiredFinalY = rotationCenter.Y + yDiff;
                    }
                }
            }

            base.Transform(topOwnerBounds, transformActions, transformedObjects);
        }

        #endregion // overwritten methods

        #region new methods

        /// <summary>
        /// On a complete connection, a right click deletes the bend point under the cursor, and a
        /// left click on a bend point picks it for dragging. A click within reach of a segment
        /// inserts a new bend point there and picks it.
        /// </summary>
        public void OnMouseDown(MouseEventArgs e, PointF correctMouseLocation)
        {
            // return if there is yet no connection
            if (!m_Complete)
                return;

            // get the connection point
            VFPoint connectionPoint = ConnectionPointNextToMouseClick(correctMouseLocation);

            // if the connection point is a right click and at least one control point exits
            if (e.Button.Equals(MouseButtons.Right) && m_Points.Count > 0)
            {
                // With no point under the cursor, Remove(null) finds nothing and the list stays as
                // it is; after a removal the indices are rewritten to list positions so
                // PointBefore/PointAfter stay valid. A right click with no bend points falls
                // through to the insertion code below.
                int index = m_Points.IndexOf(connectionPoint);
                m_Points.Remove(connectionPoint);
                // reindex
                foreach (VFPoint point in m_Points)
                    point.IndexOnConnection = m_Points.IndexOf(point);

                return;
            }

            // if there is an existing control point next to the clicked location
            // select that control point
            if (connectionPoint != null)
            {
                // The picked point jumps to the cursor at once, so the drag starts from the click
                // position.
                m_SelectedPointForDragging = connectionPoint;
                m_SelectedPointForDragging.X = correctMouseLocation.X;
                m_SelectedPointForDragging.Y = correctMouseLocation.Y;
                connectionPoint = null;

                return;
            }

            // if there are some control points, calculate nearest control line,
            // otherwise calculate distance from the connection
            if (m_Points.Count > 0)
            {
                double tmp;
                bool betweenCPAndPoint2 = false;
                double minDist;
                // Segment 0 runs from FixedPoint1 to m_Points[0] and segment i from m_Points[i-1]
                // to m_Points[i], so the nearest segment's number is the list position for the new
                // point; the last segment, to FixedPoint2, is handled by appending. Strict
                // comparisons keep the earlier segment on ties.
                int index = 0;

                // distance from fixed point 1 to point in old list
                minDist = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, FixedPoint1, m_Points[0]);

                int i = 1;

                // determine the minimum distance between every 2 control points
                for (i = 1; i < m_Points.Count; i++)
                {
                    tmp = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, m_Points[i - 1], m_Points[i]);
                    if (tmp < minDist)
                    {
                        minDist = tmp;
                        index = i;
                    }
                }

                // distance between last point list and fixed point 2
                tmp = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, m_Points[i - 1], FixedPoint2);
                if (tmp < minDist)
                {
                    index = i;
                    betweenCPAndPoint2 = true;
                    minDist = tmp;
                }

                // the distance to the connection is the minimum while clicking
                if (minDist > 25.0) // = 5^2
                {
                    // A click farther than the threshold from every segment clears the drag
                    // selection instead of inserting.
                    m_SelectedPointForDragging = null;
                    return;
                }

                connectionPoint = new VFPoint(correctMouseLocation.X, correctMouseLocation.Y, index, m_FillColor); // no need to call OnMoveOrResize here...
                if (!betweenCPAndPoint2)
                    m_Points.Insert(index, connectionPoint);
                else
                    m_Points.Add(connectionPoint);

                // Later points shift up one index: with bends P0, P1 and a click on the P0-P1
                // segment, the insert lands at 1, giving P0, new, P1 with P1's index raised from 1
                // to 2; an appended point has nothing after it to shift.
                for (i = index + 1; i < m_Points.Count; i++)
                    m_Points[i].IndexOnConnection++;
            }
            else
            {
                if (VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, FixedPoint1, FixedPoint2) > 25.0)
                {
                    m_SelectedPointForDragging = null;
                    return;
                }
                // Without bend points, the click is tested against the straight line between the
                // ends, and the new point gets index 0.
                connectionPoint = new VFPoint(correctMouseLocation.X, correctMouseLocation.Y, 0, m_FillColor); // no need to call OnMoveOrResize here...
                m_Points.Add(connectionPoint);
            }

            m_SelectedPointForDragging = connectionPoint;
        }

        #region OnMouseMove

        /// <summary>
        /// Right-button moves are ignored. With a point picked, that point follows the cursor with
        /// snapping; without one, the move itself inserts a bend point and picks it, so the
        /// following moves drag it.
        /// </summary>
        public void OnMouseMove(MouseEventArgs e, PointF correctMouseLocation)
        {
            if (e.Button.Equals(MouseButtons.Right))
                return;

            if (m_SelectedPointForDragging != null)
            {
                PointF last = this.PointBefore(m_SelectedPointForDragging.IndexOnConnection);
                PointF next = this.PointAfter(m_SelectedPointForDragging.IndexOnConnection);

                // In straight mode each coordinate snaps to a neighbour's when within
                // straightTolerance, the previous neighbour being tested first, e.g. a previous x
                // of 100 and a cursor x of 106 yield 100.
                if (!m_Smooth && Math.Abs(last.X - correctMouseLocation.X) < straightTolerance)
                    m_SelectedPointForDragging.X = last.X;
                else if (!m_Smooth && Math.Abs(next.X - correctMouseLocation.X) < straightTolerance)
                    m_SelectedPointForDragging.X = next.X;
                else
                    m_SelectedPointForDragging.X = correctMouseLocation.X;

                if (!m_Smooth && Math.Abs(last.Y - correctMouseLocation.Y) < straightTolerance)
                    m_SelectedPointForDragging.Y = last.Y;
                else if (!m_Smooth && Math.Abs(next.Y - correctMouseLocation.Y) < straightTolerance)
                    m_SelectedPointForDragging.Y = next.Y;
                else
                    m_SelectedPointForDragging.Y = correctMouseLocation.Y;

                PointF p;
                int mult;

                // 45-degree snap against the previous neighbour, else against the next one: p
                // holds coordinates on an exact diagonal through that neighbour. With neighbour
                // (0,0) and point (10,12), |1 - 10/12| is about 0.17, mult is 1 and p is (12,10);
                // both gaps are 2, so X becomes 12 and the point lands at (12,12). When dy is 0
                // the ratio is infinite or NaN, so the test fails and no snap happens.
                if (!m_Smooth
                    && Math.Abs(1 - Math.Abs((m_SelectedPointForDragging.X - last.X) / (m_SelectedPointForDragging.Y - last.Y))) < diagonalTolerance)
                {
                    mult = Math.Sign((m_SelectedPointForDragging.X - last.X) / (m_SelectedPointForDragging.Y - last.Y));
                    p = new PointF();
                    p.X = ((m_SelectedPointForDragging.Y - last.Y) * mult + last.X);
                    p.Y = ((m_SelectedPointForDragging.X - last.X) * mult + last.Y);

                    if (Math.Abs(p.X - m_SelectedPointForDragging.X) < Math.Abs(p.Y - m_SelectedPointForDragging.Y))
                        m_SelectedPointForDragging.Y = p.Y;
                    else
                        m_SelectedPointForDragging.X = p.X;
                }
                else if (!m_Smooth
                    && Math.Abs(1 - Math.Abs((m_SelectedPointForDragging.X - next.X) / (m_SelectedPointForDragging.Y - next.Y))) < diagonalTolerance)
                {
                    mult = Math.Sign((m_SelectedPointForDragging.X - next.X) / (m_SelectedPointForDragging.Y - next.Y));
                    p = new PointF();
                    p.X = ((m_SelectedPointForDragging.Y - next.Y) * mult + next.X);
                    p.Y = ((m_SelectedPointForDragging.X - next.X) * mult + next.Y);

                    if (Math.Abs(p.X - m_SelectedPointForDragging.X) < Math.Abs(p.Y - m_SelectedPointForDragging.Y))
                        m_SelectedPointForDragging.Y = p.Y;
                    else
                        m_SelectedPointForDragging.X = p.X;
                }
            }
            else
            {
                // With no drag in progress, the nearest segment is found as in OnMouseDown but
                // with no distance limit, so any non-right-button move inserts a bend point
                // wherever the cursor is.
                VFPoint connectionPoint;
                // do for every case the normal thing...
                if (m_Points.Count > 0)
                {
                    double tmp;
                    bool betweenCPAndPoint2 = false;
                    double minDist;
                    int index = 0;

                    // distance from fixed point 1 to point in old list
                    minDist = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, FixedPoint1, m_Points[0]);

                    int i = 1;
                    for (i = 1; i < m_Points.Count; i++)
                    {
                        tmp = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, m_Points[i - 1], m_Points[i]);
                        if (tmp < minDist)
                        {
                            minDist = tmp;
                            index = i;
                        }
                    }

                    // distance between last point list and fixed point 2
                    tmp = VFDrawingHelper.distanceFromPointToSegment(correctMouseLocation, m_Points[i - 1], FixedPoint2);
                    if (tmp < minDist)
                    {
                        index = i;
                        betweenCPAndPoint2 = true;
                        minDist = tmp;
                    }

                    connectionPoint = new VFPoint(correctMouseLocation.X, correctMouseLocation.Y, index, m_FillColor); // no need to call OnMoveOrResize here...
                    if (!betweenCPAndPoint2)
                        m_Points.Insert(index, connectionPoint);
                    else
                        m_Points.Add(connectionPoint);

                    for (i = index + 1; i < m_Points.Count; i++)
                        m_Points[i].IndexOnConnection++;
                }
                else
                {
                    connectionPoint = new VFPoint(correctMouseLocation.X, correctMouseLocation.Y, 0, m_FillColor); // no need to call OnMoveOrResize here...
                    m_Points.Add(connectionPoint);
                }

                m_SelectedPointForDragging = connectionPoint;
            }
        }

        #endregion // OnMouseMove

        /// <summary>
        /// Owner chain from the direct owner outward, e.g. i inside A inside B gives [A, B]; empty
        /// when i has no owner.
        /// </summary>
        public static List<VFDrawingInstrument> GetAllOwnersOf(VFDrawingInstrument i)
        {
            List<VFDrawingInstrument> result = new List<VFDrawingInstrument>();
            if (i.Owner != null)
            {
                result.Add(i.Owner);
                result.AddRange(GetAllOwnersOf(i.Owner));
            }
            return result;
        }

        public override void Scale(float scaleFactor)
        {
            base.Scale(scaleFactor);
            // For a connection without a container, the bend points' owner factors are multiplied
            // by scaleFactor after the base scaling.
            if (this.Owner == null) {
                foreach (VFPoint point in m_Points) {
                    point.OwnerXFactor *= scaleFactor;
                    point.OwnerYFactor *= scaleFactor;
                }
            }
        }

        public void AppendPointAt(float X, float Y)
        {
            // The index equals the current count, which matches the position where the point is
            // appended.
            AddPointAt(X, Y, m_Points.Count);
        }
        /// <summary>
        /// Records the container's offset and factors when the connection has one, then appends the
        /// point; indexOnConnection is only stored and does not choose the list position.
        /// </summary>
        public void AddPointAt(float X, float Y, int indexOnConnection)
        {
            VFPoint point = new VFPoint(X, Y, indexOnConnection);
            if (Owner != null)
            {
                PointF owner = Owner.FinalLocation;
                point.OwnerX = owner.X;
                point.OwnerY = owner.Y;
                point.OwnerXFactor = Owner.FinalXFactor;
                point.OwnerYFactor = Owner.FinalYFactor;
            }
            m_Points.Add(point);
        }

        /// <summary>
        /// Moves the preview end; ignored once the connection is complete.
        /// </summary>
        public void SetFixedPoint2(PointF point)
        {
            if (!m_Complete)
                m_SettableFixedPoint2 = point;
        }

        /// <summary>
        /// Appends a bend point at a corner of the current Bounds: 0 is top right, 1 bottom right,
        /// 2 bottom left, 3 top left, and other values add nothing. The list is first sorted with
        /// the first point as comparer, and the new index is one past the last point's, or 0 when
        /// the list is empty.
        /// </summary>
        public void AddCornerPoint(int corner)
        {
            // convenience sorting...
            if (m_Points.Count > 0)
                m_Points.Sort(m_Points[0]);

            // variables are set to last point coords or defaults if they do not exist
            int index = m_Points.Count > 0 ? m_Points[m_Points.Count - 1].IndexOnConnection + 1 : 0;
            PointF lastPt = m_Points.Count > 0 ? m_Points[m_Points.Count - 1] : this.m_Point1.FinalLocation;
            // Bounds covers the ends and existing bend points, so an empty connection with ends
            // (0,0) and (100,50) and corner 0 gets a point at (100,0).
            RectangleF myBounds = this.Bounds;
            switch (corner)
            {
                case 0:
                    m_Points.Add(new VFPoint(myBounds.Right, myBounds.Top, index)); // top right
                    break;
                case 1:
                    m_Points.Add(new VFPoint(myBounds.Right, myBounds.Bottom, index)); // bottom right
                    break;
                case 2:
                    m_Points.Add(new VFPoint(myBounds.Left, myBounds.Bottom, index)); // bottom left
                    break;
                case 3:
                    m_Points.Add(new VFPoint(myBounds.Left, myBounds.Top, index)); // top left
                    break;
            }
        }

        /// <summary>
        /// Appends one elbow point turning the path toward Point2: with useLastPointX it takes the
        /// last point's x and Point2's y, otherwise Point2's x and the last point's y. The last
        /// point falls back to Point1, so ends (0,0) and (100,50) with an empty list and true give
        /// (0,50): down first, then across.
        /// </summary>
        public void AddEdgePoint(bool useLastPointX)
        {
            // convenience sorting...
            if (m_Points.Count > 0)
                m_Points.Sort(m_Points[0]);

            // variables are set to last point coords or defaults if they do not exist
            int index = m_Points.Count > 0 ? m_Points[m_Points.Count - 1].IndexOnConnection + 1 : 0;
            PointF lastPt = m_Points.Count > 0 ? m_Points[m_Points.Count - 1] : this.m_Point1.FinalLocation;

            if (useLastPointX)
                m_Points.Add(new VFPoint(lastPt.X, this.Point2.FinalLocation.Y, index));
            else
                m_Points.Add(new VFPoint(this.Point2.FinalLocation.X, lastPt.Y, index));
        }
        /// <summary>
        /// Same elbow, with the free coordinate given by position instead of taken from Point2,
        /// e.g. last point (0,0) with true and 30 gives (0,30).
        /// </summary>
        public void AddEdgePoint(bool useLastPointX, float position)
        {
            // convenience sorting...
            if (m_Points.Count > 0)
                m_Points.Sort(m_Points[0]);

            // variables are set to last point coords or defaults if they do not exist
            int index = m_Points.Count > 0 ? m_Points[m_Points.Count - 1].IndexOnConnection + 1 : 0;
            PointF lastPt = m_Points.Count > 0 ? m_Points[m_Points.Count - 1] : this.m_Point1.FinalLocation;

            if (useLastPointX)
                m_Points.Add(new VFPoint(lastPt.X, position, index));
            else
                m_Points.Add(new VFPoint(position, lastPt.Y, index));
        }

        /// <summary>
        /// Appends two points forming a step. In horizontal mode the path runs across to x =
        /// position at the last point's y, then to Point2's y; vertical swaps the roles of x and y.
        /// With Point1 (0,0), Point2 (100,50), an empty list, horizontal and 50, the points are
        /// (50,0) and (50,50), indexed index and index+1.
        /// </summary>
        public void AddBendPoints(bool horizontal, float position)
        {
            // convenience sorting...
            if (m_Points.Count > 0)
                m_Points.Sort(m_Points[0]);

            // variables are set to last point coords or defaults if they do not exist
            int index = m_Points.Count > 0 ? m_Points[m_Points.Count - 1].IndexOnConnection + 1 : 0;
            PointF lastPt = m_Points.Count > 0 ? m_Points[m_Points.Count - 1] : this.m_Point1.FinalLocation;

            if (horizontal)
            {
                m_Points.Add(new VFPoint(position, lastPt.Y, index));
                m_Points.Add(new VFPoint(position, this.Point2.FinalLocation.Y, index + 1));
            }
            else
            {
                m_Points.Add(new VFPoint(lastPt.X, position, index));
                m_Points.Add(new VFPoint(this.Point2.FinalLocation.X, position, index + 1));
            }
        }
        /// <summary>
        /// Places the step halfway between the two ends, e.g. ends at x 0 and 100 give position 50
        /// for a horizontal step.
        /// </summary>
        public void AddBendPoints(bool horizontal)
        {
            if (horizontal)
                AddBendPoints(horizontal, (this.Point1.FinalLocation.X + this.Point2.FinalLocation.X) / 2f);
            else
                AddBendPoints(horizontal, (this.Point1.FinalLocation.Y + this.Point2.FinalLocation.Y) / 2f);
        }

        #endregion
    }
}
