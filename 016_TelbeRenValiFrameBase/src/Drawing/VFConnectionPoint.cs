/*
 * Represents a single connection point that connections attach to, drawn as a cross and circle
 * only in edit mode. Adding or removing a connection either forwards it to the owner, when the
 * owner lists this point among its own connection points, or registers it as a child connection.
 * The Name setter records the previous name, and after deserialization a NameChanged handler uses
 * it to rewrite the start or end of affected connections. Possible connections are stored as
 * object references at runtime and as names for XML; UpdatePossibleConnectionsForXml must run
 * before saving and ReadPossibleConnections after loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    [Serializable]
    public class VFConnectionPoint : VFDrawingInstrument, IComparable<VFConnectionPoint>
    {
        #region private members

        /// <summary>
        /// Name before the latest rename, used by OnConnectionPointNameChanged to find connections
        /// that still refer to it.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        private string m_OldName = null;
        //wird im XML-Format verwendet, da die m_PossibleConnections-Liste im XML-Format nicht gespeichert wird
        private List<string> m_PossibleConnectionsForXml = new List<string>();

        #endregion// private members

        #region constructors

        private event GetDrawingListEvent m_GetDrawingList;
        /// <summary>
        /// Raised by the property editor to obtain the drawing list offered in the
        /// possible-connections dialog.
        /// </summary>
        public event GetDrawingListEvent GetDrawingList
        {
            add
            {
                m_GetDrawingList += value;
            }
            remove
            {
                m_GetDrawingList -= value;
            }
        }
        /// <summary>
        /// Default constructor.
        /// </summary>
        public VFConnectionPoint()
            : this(PointF.Empty, "VFConnectionPoint")
        {
        }

        public VFConnectionPoint(string name)
            : this(PointF.Empty, name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ConnectionPoint class with the specified coordinates.
        /// </summary>
        /// <param name="p">The PointF structure that contains the location of the VFConnectionPoint.</param>
        public VFConnectionPoint(PointF point, string name)
            : base(name)
        {
            m_Location = point;
            m_OldName = name;
            m_Type = "VFConnectionPoint";
            m_LineColor = Color.Red;
            m_Zindex = int.MaxValue;//connectionpoints liegen immer oben
        }

        #endregion //constructors

        #region public properties

        public override string Name
        {
            get { return (base.Name); }
            set
            {
                //feuert den NameChanged; im Event wird am Ende als zu setzender Name das m_OldName verwendet!
                m_OldName = Name;
                // m_OldName must be set before the base setter, because the rename handler reads
                // it.
                base.Name = value;
            }
        }

        [Browsable(false)]
        [XmlIgnore()]
        public override SizeF Size
        {
            // A point has no extent, so the size is reset to zero on every read.
            get
            {
                m_Size = new SizeF(0, 0);
                return m_Size;
            }
        }

        [XmlIgnore()]
        [Browsable(false)]
        public override float xFactor
        {
            get { return 1.0f; }
            // Scaling does not apply to a point; assigned values are discarded and 1 is always
            // returned.
            set { ; }
        }

        [Browsable(false)]
        [XmlIgnore()]
        public override float yFactor
        {
            get { return 1.0f; }
            set { ; }
        }

        [Browsable(false)]
        [XmlIgnore]
        public override string ImagePath
        {
            get
            {
                return "";
            }
        }

        [XmlIgnore()]
        [Editor(typeof(StringEditor), typeof(UITypeEditor))]
        public List<VFConnectionPoint> PossibleConnections
        {
            get { return m_PossibleConnections; }
            set { m_PossibleConnections = value; }
        }

        [Browsable(false)]
        public List<string> PossibleConnectionForXml
        {
            get { return m_PossibleConnectionsForXml; }
            set { m_PossibleConnectionsForXml = value; }
        }

        [Browsable(false)]
        [Obsolete("ConnectionPoints don't have drawing objects of their own.")]
        public override VFDrawingObjectList DrawingObjects
        {
            get
            {
                return base.DrawingObjects;
            }
            set
            {
                base.DrawingObjects = value;
            }
        }

        [XmlIgnore()]
        [Obsolete("ConnectionPoints don't have drawing objects of their own.")]
        [Browsable(false)]
        public override List<VFDrawingObject> DrawingObjectsForXml
        {
            get
            {
                return base.DrawingObjectsForXml;
            }
            set
            {
                base.DrawingObjectsForXml = value;
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public override IList<VFConnectionPoint> OwnConnectionPoints
        {
            // A new one-element list holding only this point is built on each read.
            get { return new List<VFConnectionPoint>() { this }; }
        }
        [Browsable(false)]
        [XmlIgnore]
        public override IList<VFConnectionPoint> AllConnectionPoints
        {
            get { return OwnConnectionPoints; }
        }
        #endregion //public properties

        #region public operators

        public static implicit operator PointF(VFConnectionPoint p)
        {
            PointF inst = p.Location;
            return new PointF(inst.X, p.Location.Y);
        }
        #endregion // public operators

        #region public methods

        public override void AddConnection(VFConnection c)
        {
            m_Connections.Add(c);
            // The Contains check separates points that act as the owner's connectors, whose
            // connections are also tracked by the owner, from points that are not.
            if (Owner != null && Owner.OwnConnectionPoints.Contains(this))
            {
                //subsystem anschlüsse, die Owner-Logik ist sonst ValiFrame verdorben
                m_AllConnections.Add(c);
                Owner.AddConnection(c);
            }
            else
            {
                RegisterChildConnection(c);
            }
        }

        public override void RemoveConnection(VFConnection c)
        {
            m_Connections.Remove(c);
            if (Owner != null && Owner.OwnConnectionPoints.Contains(this))
            {
                m_AllConnections.Remove(c);
                Owner.RemoveConnection(c);//subsystem connectors
            }
            else
            {
                UnregisterChildConnection(c);
            }
        }

        /// <summary>
        /// Returns a list holding only this point; in edit mode it draws two 20-pixel lines
        /// crossing at FinalLocation plus a circle of diameter 10, in the current line color.
        /// </summary>
        internal override List<VFConnectionPoint> DrawInstrument(Graphics g)
        {
            //Points don't have a shape, simply draw a cross
            List<VFConnectionPoint> l = new List<VFConnectionPoint>();
            l.Add(this);

            if (EditMode)
            {
                PointF loc = FinalLocation;
                Pen p = new Pen(GetDrawingLineColor());
                g.DrawLine(p, loc.X - 10, loc.Y, loc.X + 10, loc.Y);
                g.DrawLine(p, loc.X, loc.Y - 10, loc.X, loc.Y + 10);
                g.DrawEllipse(p, loc.X - 5, loc.Y - 5, 10, 10);
            }
            foreach (VFConnection c in OwnConnections)
            {
                // Only the point that is Owner1 of a connection draws it, so a connection is not
                // drawn a second time from its other end.
                if (c.Owner1.Equals(this))
                {
                    c.Draw(g);
                }
            }
            return l;
        }

        public override VFConnectionPoint GetNearestPointTo(PointF p)
        {
            return this;//we are the only connectionpoint, even connections have no points
        }

        /// <summary>
        /// Exact, case-sensitive match against this point's own name; any other name gives null.
        /// </summary>
        public override VFConnectionPoint GetPointFromName(string connName)
        {
            if (connName == Name)
                return this;
            else
                return null;
        }

        /// <summary>
        /// Culture-sensitive string comparison, so points sort by name.
        /// </summary>
        public int CompareTo(VFConnectionPoint other)
        {
            return String.Compare(Name, other.Name);
        }

        public override void ReviveAfterDeserialization(Dictionary<string, VFDrawingInstrument> instruments)
        {
            base.ReviveAfterDeserialization(instruments);
            // The rename handler is attached here so that renames made after loading update the
            // stored connections.
            NameChanged += OnConnectionPointNameChanged;
        }

        /// <summary>
        /// For each connection whose start or end still names the old point and whose matching
        /// owner is this point's owner (or the point itself when there is no owner), the endpoint
        /// is rebuilt from the owner's current name and the new point name, and the connection is
        /// re-laid out.
        /// </summary>
        public void OnConnectionPointNameChanged(Object sender, EventArgs e)
        {
            VFDrawingInstrument ownerOrThis = (Owner == null ? this : Owner);
            foreach (VFConnection conn in ownerOrThis.OwnConnections)
            {
                if (conn.Start.ConnPtName == m_OldName && conn.Owner1 == ownerOrThis)
                {
                    conn.Start = new VFConnectionStartEnd(ownerOrThis.Name, Name);
                    // Replace substitutes every occurrence of the old name, e.g. renaming "In1" to
                    // "In2" turns "In1_Out1" into "In2_Out1"; the name is only reassigned when it
                    // actually changed.
                    string newConnName = conn.Name.Replace(m_OldName, m_Name).Replace(conn.Start.InstIntName, ownerOrThis.Name);
                    if (newConnName != conn.Name)
                    {
                        conn.Name = newConnName;
                    }
                    conn.OnMoveOrResize();
                }
                else if (conn.End.ConnPtName == m_OldName && conn.Owner2 == ownerOrThis)
                {
                    conn.End = new VFConnectionStartEnd(ownerOrThis.Name, Name);
                    string newConnName = conn.Name.Replace(m_OldName, m_Name).Replace(conn.End.InstIntName, ownerOrThis.Name);
                    if (newConnName != conn.Name)
                    {
                        conn.Name = newConnName;
                    }
                    conn.OnMoveOrResize();
                }
            }
            // Stores the current name as the old name, so the next rename searches for it.
            m_OldName = m_Name;
        }


        /// <summary>
        /// Called by ValiFrame on moving of this or any other connectionpoint's surroundings.
        /// Redraws all connections connected at this time.
        /// </summary>
        public override void OnMoveOrResize()
        {
            // Called when the point or its surroundings move; each attached connection recomputes
            // its own geometry.
            foreach (VFConnection x in OwnConnections)
            {
                x.OnMoveOrResize();
            }
        }

        public void UpdatePossibleConnectionsForXml()
        {
            // Rebuilds the name list from the live references; the XML form keeps only names.
            m_PossibleConnectionsForXml.Clear();
            foreach (VFConnectionPoint conn in m_PossibleConnections)
            {
                m_PossibleConnectionsForXml.Add(conn.Name);
            }
        }

        /// <summary>
        /// Resolves the stored names against a drawing list after loading; every point whose name
        /// is in the list is appended, without clearing the existing references.
        /// </summary>
        public void ReadPossibleConnections(VFDrawingObjectList list)
        {
            foreach(VFDrawingObject inst in list) {
                if(inst is VFConnectionPoint) {
                    VFConnectionPoint conn = inst as VFConnectionPoint;
                    if(m_PossibleConnectionsForXml.Contains(conn.Name))
                    m_PossibleConnections.Add(conn);
                }
            }
        }

        #endregion // public methods

        #region private classes

        protected List<VFConnectionPoint> m_PossibleConnections = new List<VFConnectionPoint>();
        
        /// <summary>
        /// Property-grid editor for PossibleConnections that opens a modal dialog instead of inline
        /// text editing.
        /// </summary>
        private class StringEditor : UITypeEditor
        {
            /// <summary>
            /// Holt die Art des UI-Editors.
            /// </summary>
            /// <param name="context">Ein Kontext, mit dem der aufrufende Prozess über den
            /// zu bearbeitenden Wert verfügen kann.</param>
            /// <returns>Die Art des UI-Editors, die von der
            /// EditValue-Methode verwendet wird.</returns>
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            /// <summary>
            /// Bearbeitet den angegebenen Wert mit dem UI-Editor, der für dieses
            /// UITypeEditor verfügbar gemacht wird.
            /// </summary>
            /// <param name="context">Ein Kontext, mit dem der aufrufende Prozess über den zu bearbeitenden Wert verfügen kann.</param>
            /// <param name="provider">Der Dienstanbieter, mit dem der aufrufende Prozess
            /// die normale Editor-Präsentationsoberfläche anfordern kann.</param>
            /// <param name="value">Der zu bearbeitende Wert.</param>
            /// <returns>Der unveränderte Wert.</returns>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Mit diesem Dienstanbieter kann der Editor (ähnlich wie ein modaler Dialog)
                // angezeigt werden.
                IWindowsFormsEditorService editorService;

                editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                // Das aktuelle Instrument holen.
                VFConnectionPoint inst = (VFConnectionPoint)context.Instance;

                // Den modalen PossibleSwitchConnectionsDialog ausführen.
                // Dabei interessiert weniger der Rückgabewert von ShowDialog();
                VFDrawingObjectList list = inst.m_GetDrawingList(inst);
                // Without an editor service, for example outside a property grid, no dialog is
                // shown.
                if (editorService != null)
                {
                    editorService.ShowDialog(new PossibleSwitchConnectionsDialog(inst, list));
                }


                // The original value object is handed back to the property grid.
                return value;
            }
        }

        #endregion//private classes
    }
}
