/*
 * Models a drawing instrument that is either standalone or composite. A standalone instrument is
 * one image plus connection points read from a ".vfi" XML file. A composite instrument is a nested
 * list of drawing objects, which may include further instruments and connection points. Each
 * instrument keeps its own points and connections, and also the aggregated points and connections
 * of its descendants. Connections are pushed up the owner chain as they are registered. Renames
 * ripple down through SetOwnership and the point name handlers. Drawing, naming lookups,
 * flattening and code generation all recurse through the nested DrawingObjects lists.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Globalization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	[Serializable]
	public class VFDrawingInstrument : VFImage
    {
        /// <summary>
        /// Connection points that belong directly to this instrument. GetUniqueConnectionPointName
        /// checks names only against this list.
        /// </summary>
        protected List<VFConnectionPoint> m_Points;
        /// <summary>
        /// Own points plus points registered from descendant instruments.
        /// RegisterChildConnectionPoint keeps each point here at most once.
        /// </summary>
        protected List<VFConnectionPoint> m_AllPoints;
        string m_XmlFileName;

        /// <summary>
        /// Connections added directly to this instrument through AddConnection.
        /// </summary>
        protected List<VFConnection> m_Connections;
        /// <summary>
        /// Own connections plus every connection registered by descendants, because
        /// RegisterChildConnection forwards each one to all ancestors.
        /// </summary>
        protected List<VFConnection> m_AllConnections;

        protected string m_Type;
        bool m_IsStandalone;

        /// <summary>
        /// Child drawing objects of a composite instrument. A standalone instrument also adds its
        /// points here through AddConnectionPoint.
        /// </summary>
        protected VFDrawingObjectList m_DrawingObjects;

        /// <summary>
        /// Shared across all instances. GetAllDrawingObjectsInHierarchy uses it as the root list
        /// when the root instrument belongs to it.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public static VFDrawingObjectList TopLevelDOList = null;
        
		/// <summary>
		/// Creates the empty lists that the other constructors rely on, and links the drawing list
		/// back to this instrument as its owner.
		/// </summary>
		public VFDrawingInstrument() : base()
		{
            m_Connections = new List<VFConnection>();
            m_AllConnections = new List<VFConnection>();
            DrawingObjects = new VFDrawingObjectList();
            DrawingObjects.Owner = this;
            m_Points = new List<VFConnectionPoint>();
            m_AllPoints = new List<VFConnectionPoint>();
        }

        public VFDrawingInstrument(string name)
            : this()
        {
            m_Name = name;
        }

		/// <summary>
		/// Loads an instrument from XML. A ".vfi" extension means a standalone image with points,
		/// and any other extension means a serialized drawing object list. A relative xml path is
		/// resolved against root.
		/// </summary>
		public VFDrawingInstrument(string xml, string root) : this()
		{
            m_Points = new List<VFConnectionPoint>();

            // With no root given, a relative xml path is used as it is.
            if (root == string.Empty || root == null)
                root = string.Empty;

            if (Path.IsPathRooted(xml))
                XmlFileName = xml;
            else
                XmlFileName = Path.Combine(root, xml);

            // From here on root is the directory of the resolved XML file, so the image path
            // inside the file is taken relative to that file rather than to the caller's root.
            root = Path.GetDirectoryName(XmlFileName);

            // The extension test ignores case, so "A.VFI" is also loaded as standalone.
            IsStandalone = Path.GetExtension(XmlFileName).Equals(".vfi", StringComparison.OrdinalIgnoreCase);

            // using standalone structure
            if (IsStandalone)
            {
                // read xml file
                XmlTextReader reader = new XmlTextReader(XmlFileName);
                // Turning off the resolver stops the reader from fetching external DTDs or
                // entities named in the file.
                reader.XmlResolver = null;
                while (!reader.EOF)
                {
                    // MoveToContent skips whitespace, comments and declarations. Elements other
                    // than name, path and points are stepped over with Read so the loop keeps
                    // advancing.
                    if (reader.MoveToContent() == XmlNodeType.Element)
                    {
                        if (reader.Name == "name")
                        {
                            m_Type = reader.ReadElementString();
                        }
                        else if (reader.Name == "path")
                        {
                            ImagePath = Path.Combine(root, reader.ReadElementString());
                        }
                        else if (reader.Name == "points")
                        {
                            // ReadSubtree limits the inner loop to the points element. Its "point"
                            // children are consumed one by one with ReadElementString.
                            XmlReader subtree = reader.ReadSubtree();
                            while (!subtree.EOF)
                            {
                                if (subtree.MoveToContent() == XmlNodeType.Element && subtree.Name == "point")
                                {
                                    string pName = "VFConnectionPoint";
                                    // A point element without attributes keeps the default name.
                                    // AddConnectionPoint then makes that name unique with a "#"
                                    // index.
                                    if (subtree.HasAttributes)
                                        pName = subtree["name"];
                                    string val = subtree.ReadElementString();
                                    // Point text is "x|y". Parsing uses the invariant culture, so
                                    // "12.5|40" reads the same whatever the decimal separator of
                                    // the system.
                                    string[] coords = val.Split(new char[] { '|' });
                                    float x = float.Parse(coords[0], CultureInfo.InvariantCulture);
                                    float y = float.Parse(coords[1], CultureInfo.InvariantCulture);

                                    // Each parsed point is registered through AddConnectionPoint,
                                    // which sets its owner, makes its name unique and adds it to
                                    // the drawing list.
                                    VFConnectionPoint cp = new VFConnectionPoint(new PointF(x, y), pName);
                                    AddConnectionPoint(cp);
                                }
                                else
                                    subtree.Read();
                            }
                        }
                        else
                            reader.Read();
                    }
                    else
                        reader.Read();
                }

                reader.Close();

                // Any failure to open or decode the image is caught and dropped, which leaves
                // m_Image null and selects the 1x1 default size below.
                try
                {
                    string ipath = m_ImagePath;
                    if (!Path.IsPathRooted(ipath))
                        ipath = Path.Combine(Path.GetDirectoryName(m_XmlFileName), ipath);

                    FileStream fs = new FileStream(ipath, FileMode.Open, FileAccess.Read);
                    // The decoded image is copied into a new Bitmap. GDI+ images made by
                    // FromStream need their stream kept open, so the copy lets the file be closed
                    // on the next line.
                    m_Image = new Bitmap(Image.FromStream(fs));
                    fs.Close();
                }
                catch { }

                // The natural size comes from the image in pixels. Without an image it is 1x1, so
                // the Size setter still has a nonzero base to compute scale factors from.
                if (m_Image == null)
                    // default image
                    m_Size = new SizeF(1.0f, 1.0f);
                else
                    m_Size = m_Image.Size;
            }
            // using substructures
            else
            {
                // read
                DrawingObjects = VFDrawingObjectList.LoadOnly(XmlFileName);
                // The loaded list needs its owner set before Setup and before
                // ReadOwnConnectionPointsFromList, which walks this list.
                DrawingObjects.Owner = this;
                DrawingObjects.Setup(this);

                // type = file name
                m_Type = Path.GetFileNameWithoutExtension(xml);

                // determine own points
                ReadOwnConnectionPointsFromList();

                // calculate size from bounds
                OnMoveOrResize();
                m_Size = (this.DrawingObjects.GetBounds().Size);

            }

            // The instrument starts out named after its type. The name handler is attached only
            // after this first assignment.
            Name = Type;
            NameChanged += new NameChangedEventHandler(OnInstrumentNameChanged);
		}


        /// <summary>
        /// Returns the loaded image if there is one. Otherwise it renders the drawing objects, and
        /// falls back to a 1x1 bitmap when rendering yields nothing.
        /// </summary>
        private Image GetImage()
        {
            if (m_Image != null)
                return m_Image;

            Image img = DrawingObjects.ToImage();
            if (img == null)
                img = new Bitmap(1, 1);

            return img;
        }

		/// <summary>
		/// Wraps an existing object list. SetOwnership detaches each object from its previous
		/// owner's list and renames dotted names under this instrument's name before the size is
		/// taken from the bounds.
		/// </summary>
		public VFDrawingInstrument(VFDrawingObjectList objects) : this()
		{
            DrawingObjects = objects;
            DrawingObjects.Owner = this;

            SetOwnership();

            m_Size = DrawingObjects.GetBounds().Size;
            OnMoveOrResize();
		}

        [Browsable(false), XmlIgnore]
        public string XmlFileName
        {
            get { return m_XmlFileName; }
            private set { m_XmlFileName = value; }
        }

        [Browsable(false)]
        public string Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        [XmlIgnore, Browsable(false)]
        public Image Image
        {
            get { return GetImage(); }
            // Assigning an image also resets the natural size to its pixel size. Any current scale
            // factors are kept.
            set
            {
                m_Image = value;
                m_Size = value.Size;
            }
        }
        [XmlIgnore]
        public override SizeF Size
        {
            // The reported size is the natural size times the scale factors. For example, a
            // natural size of 100x50 with xFactor 2 reports 200x50.
            get
            {
                return new SizeF(m_Size.Width * xFactor, m_Size.Height * yFactor);
            }
            set
            {
                // While m_Points is still null the value is stored as the natural size itself.
                // Afterwards a new size only changes the factors.
                if (m_Points == null)
                {
                    m_Size = value;
                    return;
                }
                // The factors are always relative to the natural size. Setting 200x50 on a natural
                // 100x50 gives xFactor 2 and yFactor 1. The children are then repositioned.
                xFactor = value.Width / m_Size.Width;
                yFactor = value.Height / m_Size.Height;
                OnMoveOrResize();
            }
        }

        [Browsable(false), XmlIgnore]
        public virtual IList<VFConnectionPoint> OwnConnectionPoints 
        {
            get
            {
                // Returns a copy of the list, so callers can't add or remove points in the
                // instrument's own list. The points themselves are shared.
                return new List<VFConnectionPoint>(m_Points);
            }
        }

        [Browsable(false), XmlIgnore]
        public virtual IList<VFConnectionPoint> AllConnectionPoints
        {
            get
            {
                return new List<VFConnectionPoint>(m_AllPoints);
            }
        }

        [XmlIgnore, Browsable(false)]
        public override string ImagePath
        {
            get
            {
                return base.ImagePath;
            }
            set
            {
                base.ImagePath = value;
            }
        }

        [XmlIgnore, Browsable(false)]
        public virtual VFDrawingObjectList DrawingObjects
        {
            get
            {
                return m_DrawingObjects;
            }
            set
            {
                m_DrawingObjects = value;
            }
        }

        /// <summary>
        /// Exposes the raw list to XmlSerializer. The setter wraps the items in a new list without
        /// an owner, and ReviveAfterDeserialization restores that owner afterwards.
        /// </summary>
        [XmlElement("DrawingObjects"), Browsable(false)]
        public virtual List<VFDrawingObject> DrawingObjectsForXml
        {
            get
            {
                return m_DrawingObjects.DrawingObjects;
            }
            set
            {
                m_DrawingObjects = new VFDrawingObjectList(value);
            }
        }

        [Browsable(false)]
        public bool IsStandalone
        {
            get { return m_IsStandalone; }
            set { m_IsStandalone = value; }
        }

        [Browsable(false), XmlIgnore]
        public IList<VFConnection> OwnConnections
        {
            get
            {
                // Returns the live list, unlike the point properties, so callers that change it
                // bypass the propagation done by AddConnection and RemoveConnection.
                return m_Connections;
            }
        }

        [Browsable(false), XmlIgnore]
        public IList<VFConnection> AllConnections
        {
            get { return m_AllConnections; }
        }


        [Browsable(false), XmlIgnore]
        public override VFDrawingInstrument FinalOwner
        {
            // Follows the owner chain to the outermost instrument. An instrument without an owner
            // is its own final owner.
            get
            {
                if (m_Owner == null)
                    return this;
                else
                    return m_Owner.FinalOwner;
            }
        }

        /// <summary>
        /// Returns the point's name unchanged when it is non-empty and no other point in m_Points
        /// uses it. Otherwise it returns the text before the first "#" plus "#" and the lowest free
        /// index.
        /// </summary>
        public string GetUniqueConnectionPointName(VFConnectionPoint point)
        {
            string baseName = point.Name;
            bool unique = baseName == "";

            for (int i = 0; i < m_Points.Count && !unique; i++)
            {
                if (m_Points[i].Name == baseName && !m_Points[i].Equals(point))
                    unique = true;
            }

            if (!unique)
                return baseName;

            int index = 0;
            if (baseName == "")
                baseName = "VFConnectionPoint";

            // Appending "#" before cutting at the first "#" works whether or not the name already
            // has a suffix. "Out#3" becomes "Out", and "Out" also stays "Out", before "#" is added
            // again.
            baseName += "#";
            baseName = baseName.Substring(0, baseName.IndexOf('#'));
            baseName += "#";

            // The scan restarts from the start each time the candidate is taken. With "Out#0" and
            // "Out#1" present, the index climbs to 2 and "Out#2" is returned.
            for (int i = 0; i < m_Points.Count; i++)
            {
                if (m_Points[i].Name == baseName + index && !m_Points[i].Equals(point))
                {
                    index++;
                    i = -1;
                }
            }

            return baseName + index;
        }

        /// <summary>
        /// Collects the own points plus the nearest point found recursively in each nested
        /// instrument, then picks the one whose FinalLocation is closest to p. It returns null when
        /// there are no points anywhere.
        /// </summary>
        public virtual VFConnectionPoint GetNearestPointTo(PointF p)
        {
            double min = double.MaxValue;

            List<VFConnectionPoint> points = new List<VFConnectionPoint>(m_Points);

            foreach(VFDrawingObject dObj in DrawingObjects)
            {
                if (dObj is VFDrawingInstrument)
                {
                    VFConnectionPoint np = (dObj as VFDrawingInstrument).GetNearestPointTo(p);
                    if(np!=null)
                        points.Add(np);
                }
            }

            if (points.Count == 0)
                return null;

            // Starting from the first candidate and comparing with a strict less-than means that,
            // on equal distances, the earlier point wins.
            VFConnectionPoint nearest = points[0];
            foreach (VFConnectionPoint cp in points)
            {
                double distance = VFDrawingHelper.distanceBetween(cp.FinalLocation, p);

                if (distance < min)
                {
                    min = distance;
                    nearest = cp;
                }
            }

            return nearest;
        }

        /// <summary>
        /// Resolves a point name. An exact match on the part after the last "." is returned at
        /// once. Otherwise the result is the single near match whose name starts with the part
        /// before "#".
        /// </summary>
        public virtual VFConnectionPoint GetPointFromName(string connName)
        {
            string iName = connName.Contains("#") ? connName.Remove(connName.IndexOf('#')) : connName;

            IList<VFConnectionPoint> nearMatches = new List<VFConnectionPoint>();

            foreach (VFConnectionPoint cp in m_Points)
            {
                string baseName = cp.Name.Contains(".") ? cp.Name.Substring(cp.Name.LastIndexOf('.') + 1) : cp.Name;
                if (baseName.Equals(connName))
                    return cp;

                // A near match must either have no "#" or have it right after the prefix. For
                // "Out#2", both "Out#0" and "Out" qualify, but "Outer#1" does not.
                if (cp.Name.StartsWith(iName))
                {
                    if (!cp.Name.Contains("#") || cp.Name.IndexOf('#') == iName.Length)
                        nearMatches.Add(cp);
                }
            }

            // also search contained instruments
            if (DrawingObjects != null)
            {
                foreach (VFDrawingObject dObj in DrawingObjects)
                {
                    if (dObj is VFDrawingInstrument)
                    {
                        VFConnectionPoint result = (dObj as VFDrawingInstrument).GetPointFromName(connName);
                        if (result != null)
                        {
                            // A nested exact match on the full name wins at once. Other nested
                            // results only count as near matches.
                            if (result.Name == connName)
                                return result;
                            else
                                nearMatches.Add(result);
                        }
                    }
                }
            }

            // Two or more near matches are ambiguous and give null, as does having none. For
            // example, "Out#5" with points "Out#0" and "Out#1" returns null.
            if (nearMatches.Count == 1)
                return nearMatches[0];

            return null;
        }

        public override void Draw(Graphics g)
        {
            DrawInstrument(g);
        }

        /// <summary>
        /// Draws the instrument and returns the connection points it contains, so the outermost
        /// instrument can paint all of them last, above every shape.
        /// </summary>
        internal virtual List<VFConnectionPoint> DrawInstrument(Graphics g)
        {
            List<VFConnectionPoint> list = new List<VFConnectionPoint>();
            if (!m_Visible)
                return list;

            if (!IsStandalone)
            {
                // Children are drawn in z-index order. Nested instruments are drawn through
                // DrawInstrument rather than Draw, so their points are collected instead of being
                // drawn early.
                foreach (VFDrawingObject obj in DrawingObjects.DrawingObjectsSortedUsingZIndex())
                {
                    if (obj is VFDrawingInstrument)
                        list.AddRange((obj as VFDrawingInstrument).DrawInstrument(g));
                    else
                        obj.Draw(g);

                }
                if (IsGroupSelected)
                {
                    PointF location = this.FinalLocation;
                    SizeF size = this.FinalSize;
                    g.DrawRectangle(SelectionColorPen, VFDrawingHelper.makeRectangleSizePositiveInteger(FinalBounds));
                }
            }
            else
            {
                // A standalone instrument draws its points and then its image through the base
                // class.
                list.AddRange(m_Points);
                foreach (VFConnectionPoint cp in m_Points)
                {
                    cp.DrawInstrument(g);
                }
                base.Draw(g);
            }

            // draw all owned connection points if this is the very bottom level
            if (m_Owner == null)
            {
                foreach (VFConnectionPoint cp in list)
                {
                    cp.DrawInstrument(g);
                }
            }

            return list;
        }

        /// <summary>
        /// Rebuilds m_Points from the connection points among the direct children. Each is passed
        /// through AddConnectionPoint, so its name is made unique and it is registered in
        /// m_AllPoints.
        /// </summary>
        public void ReadOwnConnectionPointsFromList()
        {
            m_Points.Clear();
            foreach (VFDrawingObject obj in DrawingObjects)
            {
                if (obj is VFConnectionPoint)
                {
                    AddConnectionPoint(obj as VFConnectionPoint);
                }
            }
        }

        public void ReadPossibleConnections()
        {
            foreach (VFDrawingObject obj in DrawingObjects)
            {
                if (obj is VFConnectionPoint)
                {
                    (obj as VFConnectionPoint).ReadPossibleConnections(DrawingObjects);
                }
            }
        }

        public void UpdateXmlPossibleConnectionsNames()
        {
            foreach (VFDrawingObject obj in DrawingObjects)
            {
                if (obj is VFConnectionPoint)
                {
                    (obj as VFConnectionPoint).UpdatePossibleConnectionsForXml();
                }
            }
        }

        /// <summary>
        /// Walks up the owners of the list's owner. The list is accepted only if this instrument is
        /// on that chain, including when it owns the list directly. Otherwise an ArgumentException
        /// is thrown.
        /// </summary>
        public void ReadConnectionPointsFromList(VFDrawingObjectList list)
        {
            // check if there really is no yet undiscovered link in given list
            VFDrawingInstrument owner = list.Owner;
            while (owner != this && owner != null)
            {
                owner = owner.Owner;
            }

            if (owner == null)
                throw new ArgumentException("List was not a child DrawingObjectList!", "list");

            // this list is legit - add the items
            ReadConnectionPointsFromList_NoCheck(list);
        }

        /// <summary>
        /// Registers, depth first, every point found in the list and in nested instruments' lists,
        /// as well as their AllConnectionPoints. Duplicates are absorbed by
        /// RegisterChildConnectionPoint.
        /// </summary>
        private void ReadConnectionPointsFromList_NoCheck(VFDrawingObjectList list)
        {
            foreach (VFDrawingObject obj in list)
            {
                if (obj is VFConnectionPoint)
                {
                    RegisterChildConnectionPoint(obj as VFConnectionPoint);
                }
                else if (obj is VFDrawingInstrument)
                {
                    // if there are subitems in this instrument, also use them
                    ReadConnectionPointsFromList_NoCheck((obj as VFDrawingInstrument).DrawingObjects);
                    // also read all their points
                    foreach (VFConnectionPoint cp in (obj as VFDrawingInstrument).AllConnectionPoints)
                    {
                        this.RegisterChildConnectionPoint(cp);
                    }
                }
            }
        }

        /// <summary>
        /// Adopts a point and returns its final name. The point is renamed when its name collides,
        /// stored once in m_Points and m_AllPoints, repositioned, and added to the drawing list if
        /// it isn't already there.
        /// </summary>
        public string AddConnectionPoint(VFConnectionPoint p)
        {
            p.Owner = this;
            string oldName = p.Name;
            string actualName = GetUniqueConnectionPointName(p);

            // rename point if necessary
            if (actualName != oldName)
            {
                p.Name = actualName;
                // Connection ends that referred to the old name are rewritten to the new one. The
                // loop stops at the first connection where neither end carries the old name.
                foreach (VFConnection c in p.OwnConnections)
                {
                    if (c.Start.ConnPtName == oldName)
                    {
                        c.Start = new VFConnectionStartEnd(p.Name, p.Name);
                    }
                    else if (c.End.ConnPtName == oldName)
                    {
                        c.End = new VFConnectionStartEnd(p.Name, p.Name);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            if (!m_Points.Contains(p))
                m_Points.Add(p);

            RegisterChildConnectionPoint(p);

            p.Owner = this;
            p.NameChanged += p.OnConnectionPointNameChanged;
            p.OnMoveOrResize();

            if (m_DrawingObjects != null && !m_DrawingObjects.DrawingObjects.Contains(p))
                m_DrawingObjects.Add(p);

            return p.Name;
        }

        public void RegisterChildConnectionPoint(VFConnectionPoint p)
        {
            if (!m_AllPoints.Contains(p))
            {
                m_AllPoints.Add(p);
            }
        }

        /// <summary>
        /// Adds the connection to this instrument and, through RegisterChildConnection, to the
        /// aggregated list of this instrument and of every ancestor.
        /// </summary>
        public virtual void AddConnection(VFConnection c)
        {
            m_Connections.Add(c);
            RegisterChildConnection(c);
        }

        public virtual void RemoveConnection(VFConnection c)
        {
            m_Connections.Remove(c);
            UnregisterChildConnection(c);
        }

        /// <summary>
        /// Recurses up the owner chain, so each ancestor's AllConnections holds the connection. No
        /// duplicate check is made, so registering twice stores it twice.
        /// </summary>
        public void RegisterChildConnection(VFConnection connection)
        {
            AllConnections.Add(connection);
            if (Owner != null)
                Owner.RegisterChildConnection(connection);
        }

        /// <summary>
        /// List.Remove takes out only the first matching entry at each level of the chain.
        /// </summary>
        public void UnregisterChildConnection(VFConnection connection)
        {
            AllConnections.Remove(connection);
            if (Owner != null)
                Owner.UnregisterChildConnection(connection);
        }

        /// <summary>
        /// Takes every child into this instrument. It removes the child from another owner's list,
        /// sets the owner and re-prefixes dotted names, and then recurses into nested instruments.
        /// </summary>
        public void SetOwnership()
        {
            if (DrawingObjects == null)
                return;

            foreach (VFDrawingObject obj in m_DrawingObjects)
            {
                if (obj.Owner != null && obj.Owner != this)
                    obj.Owner.DrawingObjects.RemoveFromList(obj);

                obj.Owner = this;

                // check for name on SetOwnership (necessary after move between instruments)
                if (obj.Name.Contains("."))
                {
                    // Only the text up to the first "." is replaced by the new owner's name. For
                    // example "Old.R1" under "Amp" becomes "Amp.R1", and "Old.Sub.R1" becomes
                    // "Amp.Sub.R1".
                    obj.Name = obj.Name.Substring(obj.Name.IndexOf(".") + 1);
                    obj.Name = obj.Owner.Name + "." + obj.Name;
                }

                if (obj is VFDrawingInstrument)
                {
                    (obj as VFDrawingInstrument).SetOwnership();
                }
            }
        }

        /// <summary>
        /// Restores the state that XML serialization drops: the list owner link, the name handler
        /// and m_Points. It then revives each child with the same instrument lookup.
        /// </summary>
        public override void ReviveAfterDeserialization(Dictionary<string, VFDrawingInstrument> instruments)
        {
            base.ReviveAfterDeserialization(instruments);

            if (DrawingObjects.Owner == null)
                DrawingObjects.Owner = this;

            NameChanged += new NameChangedEventHandler(OnInstrumentNameChanged);
            ReadOwnConnectionPointsFromList();
            foreach (VFDrawingObject o in DrawingObjects)
            {
                o.ReviveAfterDeserialization(instruments);
            }
        }

        /// <summary>
        /// Climbs to the root instrument. There the top-level list is flattened if it contains the
        /// root; otherwise that result is discarded. The root's own descendants that are not
        /// already present are then appended.
        /// </summary>
        public List<VFDrawingObject> GetAllDrawingObjectsInHierarchy()
        {
            if (m_Owner == null)
            {
                List<VFDrawingObject> result = new List<VFDrawingObject>();

                if (TopLevelDOList != null)
                {
                    foreach (VFDrawingObject obj in TopLevelDOList.DrawingObjects)
                    {
                        result.Add(obj);
                        if (obj is VFDrawingInstrument)
                            result.AddRange((obj as VFDrawingInstrument).GetAllDrawingObjects());
                    }

                    if (!result.Contains(this))
                        result = new List<VFDrawingObject>();
                }

                List<VFDrawingObject> list = GetAllDrawingObjects();

                foreach (VFDrawingObject obj in list)
                {
                    if (!result.Contains(obj))
                        result.Add(obj);
                }

                return result;
            }

            return m_Owner.GetAllDrawingObjectsInHierarchy();
        }

        /// <summary>
        /// Flattens the drawing objects depth first in pre-order, so each instrument precedes its
        /// own children. An empty or missing list gives an empty result.
        /// </summary>
        public List<VFDrawingObject> GetAllDrawingObjects()
        {
            List<VFDrawingObject> list = new List<VFDrawingObject>();

            if (DrawingObjects == null || DrawingObjects.Count == 0)
                return list;

            foreach (VFDrawingObject obj in DrawingObjects)
            {
                list.Add(obj);
                // The obj != this test keeps an instrument that appears in its own list from
                // recursing forever at this level.
                if (obj is VFDrawingInstrument && obj != this)
                    list.AddRange((obj as VFDrawingInstrument).GetAllDrawingObjects());
            }

            return list;
        }

        public void CheckDrawingObjectNames()
        {
            if (DrawingObjects == null || DrawingObjects.Count == 0)
                return;

            DrawingObjects.Owner = this;
            DrawingObjects.CheckDrawingObjectNames();
        }

        public override void WriteCode(CodeGenerator code)
        {
            WriteCode(code, null);
        }
        /// <summary>
        /// Emits C# statements that rebuild this instrument. When filePath is given, a composite
        /// instrument is recreated by loading that XML file instead of writing out its children.
        /// </summary>
        public void WriteCode(CodeGenerator code, string filePath)
        {
            // do zvlášť načtených instrumentů přidej cestu k xml souboru
            if (filePath != null && !IsStandalone)
            {
                // The generated call passes an empty root, so filePath must be usable as written
                // when the code runs.
                code.Create(this, "new " + typeof(VFDrawingInstrument).FullName + "(@\"" + filePath + "\", \"\")");
            }

            base.WriteCode(code);

            code.BeginStatement(this);
            code.Append("Type = ");
            code.AppendString(Type);
            code.EndStatement();

            code.BeginStatement(this);
            code.Append("IsStandalone = ");
            code.Append(IsStandalone);
            code.EndStatement();

            if (IsStandalone)
            {
                code.BeginStatement(this);
                // The point statements are enclosed between Editing set to true and back to false
                // on the drawing list.
                code.Append("DrawingObjects.Editing = true");
                code.EndStatement();

                // vlastní body
                foreach (VFConnectionPoint p in this.OwnConnectionPoints)
                {
                    code.BeginStatement(this);
                    code.Append("AddConnectionPoint(new " + typeof(VFConnectionPoint).FullName + "(new ");
                    code.Append(typeof(PointF).FullName + "(");
                    // Only the local Location and the name are written. The owner is restored by
                    // AddConnectionPoint when the generated code runs.
                    code.Append(p.Location.X, p.Location.Y);
                    code.Append("), ");
                    code.AppendString(p.Name);
                    code.Append("))");
                    code.EndStatement();
                }

                code.BeginStatement(this);
                code.Append("DrawingObjects.Editing = false");
                code.EndStatement();
            }
            else
            {
                // list drawing objects
                if (DrawingObjects != null && filePath == null)
                {
                    // The object list must be written before it is referenced here. SetOwnership
                    // and OnMoveOrResize are then emitted so the restored children get this
                    // instrument as owner and correct positions.
                    code.RequireWritten(DrawingObjects);

                    code.BeginStatement(this);
                    code.Append("DrawingObjects = ");
                    code.AppendName(DrawingObjects);
                    code.EndStatement();

                    code.BeginStatement(this);
                    code.Append("SetOwnership()");
                    code.EndStatement();

                    code.BeginStatement(this);
                    code.Append("OnMoveOrResize()");
                    code.EndStatement();
                }
            }
        }


        /// <summary>
        /// Children are transformed before the instrument itself, using the same top owner bounds
        /// and the same shared list of transformed objects.
        /// </summary>
        public override void Transform(RectangleF topOwnerBounds, VFTransformActions transformActions, List<VFDrawingObject> transformedObjects)
        {
            foreach (VFDrawingObject obj in DrawingObjects)
            {
                obj.Transform(topOwnerBounds, transformActions, transformedObjects);
            }

            base.Transform(topOwnerBounds, transformActions, transformedObjects);
        }
        /// <summary>
        /// Ensures m_Points exists, then refreshes every child object and every own connection. Any
        /// exception raised during these refreshes is caught here and goes no further.
        /// </summary>
        public override void OnMoveOrResize()
        {
            try
            {
                if (m_Points == null)
                    m_Points = new List<VFConnectionPoint>();

                foreach (VFDrawingObject obj in DrawingObjects)
                {
                    obj.OnMoveOrResize();
                }

                foreach (VFConnection conn in OwnConnections)
                {
                    conn.OnMoveOrResize();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The base class applies the scale first. Children and connections are then refreshed
        /// against the new geometry.
        /// </summary>
        public override void Scale(float scaleFactor)
        {
            base.Scale(scaleFactor);
            OnMoveOrResize();
        }

        /// <summary>
        /// Callback member function for handling name change of the instrument
        /// to keep all connection points' vfname in the name tree going
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnInstrumentNameChanged(object sender, EventArgs e)
        {
            // this will also trigger child instrument connections rename
            foreach (VFConnectionPoint point in m_Points)
            {
                // First each point's own name handler runs. That also updates connections in
                // nested instruments.
                point.OnConnectionPointNameChanged(this, EventArgs.Empty);
            }

            // handle connection points, remember name changes
            foreach (VFConnectionPoint p in m_Points)
            {
                // add callback for function changed
                p.NameChanged += p.OnConnectionPointNameChanged;

                // process
                string oldName = p.Name;
                string actualName = GetUniqueConnectionPointName(p);

                if (actualName != oldName)
                {
                    p.Name = actualName;
                    foreach (VFConnection c in p.OwnConnections)
                    {
                        if (c.Start.ConnPtName == oldName)
                        {
                            // When the end's instrument name equals the old point name, it becomes
                            // the new point name. Otherwise it becomes this instrument's current
                            // Name.
                            c.Start = new VFConnectionStartEnd(c.Start.InstIntName == oldName ? p.Name : Name, p.Name);
                        }
                        else if (c.End.ConnPtName == oldName)
                        {
                            c.End = new VFConnectionStartEnd(c.End.InstIntName == oldName ? p.Name : Name, p.Name);
                        }
                        else
                        {
                            break;
                        }
                        c.OnMoveOrResize();
                    }
                }
            }

            // Finally the dotted names of all children are re-prefixed with the new instrument
            // name.
            SetOwnership();
        }

        /// <summary>
        /// The notification is forwarded recursively to nested instruments only. Plain drawing
        /// objects and points are not notified here.
        /// </summary>
        public override void RemovedOwner(VFDrawingInstrument owner)
        {
            base.RemovedOwner(owner);

            // pass on to children
            foreach (VFDrawingObject o in DrawingObjects)
            {
                if (o is VFDrawingInstrument)
                    (o as VFDrawingInstrument).RemovedOwner(owner);
            }
        }

        public override void AddedOwner(VFDrawingInstrument owner)
        {
            base.AddedOwner(owner);

            // pass on to children
            foreach (VFDrawingObject o in DrawingObjects)
            {
                if (o is VFDrawingInstrument)
                    (o as VFDrawingInstrument).AddedOwner(owner);
            }
        }

        /// <summary>
        /// Recomputes the natural size from the loaded image for a standalone instrument, or from a
        /// fresh rendering of the children for a composite one. The size is left unchanged when no
        /// image results, before the base class resets.
        /// </summary>
        public override void ResetSize()
        {

            Image img = m_Image;
            if (!m_IsStandalone)
            {
                img = m_DrawingObjects.ToImage();
            }

            if (img != null)
                m_Size = img.Size;

            base.ResetSize();
        }

    }
}
