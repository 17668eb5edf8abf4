/*
 * Holds the drawing objects of one diagram level. An object that is a VFDrawingInstrument carries
 * its own nested list, so lookups, renames, searches and text replacement can recurse through that
 * tree. Edits go through Add, Remove and the connection methods, which keep names unique, keep
 * connection endpoints registered with their owning instruments and refresh the owning
 * instrument's image and size. They then call TryInvokeEvent, which raises Changed and marks the
 * list unsaved when a handler is attached, while batch methods suppress it and raise it once at
 * the end. Save writes through one shared XmlSerializer and verifies the file by reading it back
 * through Load, and Load and Copy deserialize and then call Setup to rebuild ownership and links
 * between instruments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.ComponentModel;

namespace TelbeRen.ValiFrame.Base.Drawing
{
    /// <summary>
    /// This class represents tha class containing the drawing objects.
    /// </summary>
    public class VFDrawingObjectList : CodeWriteable, System.Collections.Generic.IEnumerable<VFDrawingObject>
    {
        /// <summary>
        /// This event is called when the list changes.
        /// </summary>
        public event ChangedEventHandler Changed;
        
        /// <summary>
        /// This list contains the drawing objects.
        /// </summary>
        private List<VFDrawingObject> m_DrawingObjects = new List<VFDrawingObject>();

        /// <summary>
        /// This property represents the collection of the drawing objects of the list.
        /// </summary>
        public List<VFDrawingObject> DrawingObjects
        {
            // Hands out the live backing list, so code that adds or removes through it skips Add's
            // renaming, ownership and Changed notification.
            get { return m_DrawingObjects; }
            // Swapping in another list raises no event and leaves the saved and editing flags as
            // they were.
            set { m_DrawingObjects = value; }
        }
        /// <summary>
        /// The XmlSerializer used for serializing/deserializing this class.
        /// </summary>
        private static XmlSerializer serializer
            = new XmlSerializer(typeof(List<VFDrawingObject>));
        /// <summary>
        /// Determines whether the event invocation is enabled.
        /// </summary>
        private bool m_InvokeEventEnable = true;

        /// <summary>
        /// Backing flag for IsSaved: set true once Save has verified its file, and set false each
        /// time TryInvokeEvent actually raises Changed.
        /// </summary>
        private bool m_IsSaved = true;

        /// <summary>
        /// This list's own editing flag; the Editing getter can also report true because of an
        /// enclosing list.
        /// </summary>
        private bool m_IsEditing = false;

        /// <summary>
        /// Initializes a new instance of the VFDrawingObjectList class.
        /// </summary>
        public VFDrawingObjectList()
        {
        }

        /// <summary>
        /// Initializes a new instance of the VFDrawingObjectList class from a calling object.
        /// </summary>
        /// <param name="objectList">List with objects.</param>
        public VFDrawingObjectList(IList<VFDrawingObject> objectList)
        {
            // AddRange bypasses Add, so the given objects are taken as they are, with no renaming,
            // no Owner assignment and no Changed event. LoadOnly and Copy use this to wrap freshly
            // deserialized objects before Setup runs.
            this.DrawingObjects.AddRange(objectList);
        }

        /// <summary>
        /// The instrument whose contents this list holds, or null for a top-level list; it is left
        /// out of the XML, so a deserialized list starts without an owner.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public VFDrawingInstrument Owner = null;

        public bool IsDissolving;

        [XmlIgnore]
        public bool IsSaved
        {
            // An empty list reports saved regardless of m_IsSaved.
            get { return m_IsSaved || DrawingObjects.Count == 0; }
            set { m_IsSaved = value; }
        }

        public int Count
        {
            get { return m_DrawingObjects.Count; }
        }

        /// <summary>
        /// Batch methods store this value, set it false, and later restore the stored value rather
        /// than true, so a suppression set by an outer caller stays in force through nested calls.
        /// </summary>
        public bool InvokeEventEnable
        {
            get { return m_InvokeEventEnable; }
            set { m_InvokeEventEnable = value; }
        }

        /// <summary>
        /// Whether or not the drawing objects in this list are being edited.
        /// </summary>
        public bool Editing
        {
            // Also true while the list reached through Owner.Owner.DrawingObjects is editing, so a
            // nested list follows that enclosing list without being told; when Owner or
            // Owner.Owner is null only m_IsEditing counts.
            get { return m_IsEditing || (Owner != null && Owner.Owner != null && Owner.Owner.DrawingObjects.Editing); }
            set
            {
                // The value is pushed down to every nested instrument's list inside the loop, so
                // when it is false each nested list sanitizes itself before this list does.
                m_IsEditing = value;
                foreach (VFDrawingObject d in m_DrawingObjects)
                    if (d is VFDrawingInstrument)
                        (d as VFDrawingInstrument).DrawingObjects.Editing = value;
                // Clearing Editing runs the renaming, owner image and size refresh, and connection
                // point reading that Add skipped while editing was on.
                if (!value)
                    sanitize();
            }
        }
        /// <summary>
        /// Adds the specified VFDrawingObject to the list.
        /// </summary>
        /// <param name="obj">The VFDrawingObject to add to the list.</param>
        public void Add(VFDrawingObject obj)
        {
            // Null and objects already in the list are ignored without an event; Contains compares
            // with Equals.
            if (obj == null || m_DrawingObjects.Contains(obj))
                return;

            // Connection points get their own name-change handler attached before any renaming
            // below.
            if (obj is VFConnectionPoint)
                obj.NameChanged += (obj as VFConnectionPoint).OnConnectionPointNameChanged;

            // Renaming runs before obj.Owner is set below, so GetUniqueDrawingObjectName sees the
            // object's previous Owner when it picks between a '#n' suffix and an owner-name
            // prefix. Example: a new 'Label' with obj.Owner null, while another 'Label' exists and
            // no 'Label#n' does, becomes 'Label#1'.
            if (!Editing)
            {
                string name = GetUniqueDrawingObjectName(obj);
                if (name != obj.Name)
                    obj.Name = name;
            }
            m_DrawingObjects.Add(obj);
            
            // An added instrument also has the names inside it made unique, which recurses through
            // its nested instruments.
            if (obj is VFDrawingInstrument && !Editing)
            {
                (obj as VFDrawingInstrument).CheckDrawingObjectNames();
            }

            obj.Owner = this.Owner;

            // While Editing is true the owner refresh below is skipped; sanitize does it once
            // editing ends.
            if (!Editing)
                if (Owner != null)
                {
                    // The owning instrument is handed the added instrument's nested list to read
                    // connection points from.
                    if (obj is VFDrawingInstrument)
                        Owner.ReadConnectionPointsFromList((obj as VFDrawingInstrument).DrawingObjects);
                    
                    // A non-standalone owner shows this list as its picture, so it is re-rendered
                    // and resized to the new bounds after each add made outside editing.
                    if (!Owner.IsStandalone)
                    {
                        Owner.Image = this.ToImage();
                        RectangleF size = this.GetBounds();
                        Owner.SetSize(size.Width, size.Height);
                    }
                }
            TryInvokeEvent();
        }

        /// <summary>
        /// Walks the list in order, giving each object a name that is unique across the comparison
        /// set and recursing into nested instruments. Example: two top-level objects named 'Probe'
        /// with no owner: the first is checked against the second and becomes 'Probe#1', after
        /// which the second keeps 'Probe'.
        /// </summary>
        public void CheckDrawingObjectNames()
        {
            string unique;
            foreach (VFDrawingObject d in m_DrawingObjects)
            {
                unique = GetUniqueDrawingObjectName(d);
                if (unique != d.Name)
                    d.Name = unique;

                if (d is VFDrawingInstrument)
                {
                    (d as VFDrawingInstrument).CheckDrawingObjectNames();
                }
            }
        }

        /// <summary>
        /// Catch-up work run when Editing is cleared: names are made unique, a non-standalone owner
        /// is re-rendered and resized unless the list is empty, and the owner rereads its own
        /// connection points.
        /// </summary>
        private void sanitize()
        {
            CheckDrawingObjectNames();
            if (Owner != null && !Owner.IsStandalone && m_DrawingObjects.Count > 0)
            {
                Owner.Image = this.ToImage();
                RectangleF size = this.GetBounds();
                Owner.SetSize(size.Width, size.Height);
            }
            if (Owner != null)
                Owner.ReadOwnConnectionPointsFromList();
        }

        /// <summary>
        /// Adds the specified VFDrawingObjects to the list.
        /// </summary>
        /// <param name="objects">The array of the VFDrawingObjects to add to the list.</param>
        public void AddObjects(params VFDrawingObject[] objects)
        {
            // Events are suppressed during the loop so the batch raises one Changed at the end
            // instead of one per object, even if the array was empty or every object was skipped.
            bool b = this.InvokeEventEnable;
            this.InvokeEventEnable = false;
            foreach (VFDrawingObject obj in objects)
            {
                Add(obj);
            }
            this.InvokeEventEnable = b;
            TryInvokeEvent();
        }
        /// <summary>
        /// Removes the specified VFDrawingObject from the list.
        /// </summary>
        /// <param name="obj">The VFDrawingObject to remove from the list.</param>
        public void Remove(VFDrawingObject obj)
        {
            // Connections and instruments take dedicated paths that first unregister connections
            // from their endpoint owners; any other object is simply dropped from the list.
            if (obj is VFConnection)
                RemoveConnection(obj as VFConnection);
            else if (obj is VFDrawingInstrument)
                RemoveInstrument(obj as VFDrawingInstrument);
            else
            {
                m_DrawingObjects.Remove(obj);
                TryInvokeEvent();
            }
        }
        /// <summary>
        /// Removes the VFDrawingObject with the specified name from the list.
        /// </summary>
        /// <param name="name">The name of the VFDrawingObject to remove from the list.</param>
        public void Remove(string name)
        {
            // If no object carries the name, the lookup yields null, nothing is removed, and
            // Changed is still raised once the suppression is lifted.
            bool b = m_InvokeEventEnable;
            m_InvokeEventEnable = false;
            Remove(GetVFDrawingObject(name));
            m_InvokeEventEnable = b;
            TryInvokeEvent();
        }
        /// <summary>
        /// Unregisters objects from the list without actually removing them.
        /// </summary>
        /// <param name="obj"></param>
        public void RemoveFromList(VFDrawingObject obj)
        {
            // Unlike Remove, this does not detach connections from their endpoints or remove an
            // instrument's connections.
            m_DrawingObjects.Remove(obj);
            TryInvokeEvent();
        }
        public void RemoveFromList(string name)
        {
            // Removes the first object with that name at this level only; an unknown name removes
            // nothing but still raises Changed.
            m_DrawingObjects.Remove(GetVFDrawingObject(name));
            TryInvokeEvent();
        }

        /// <summary>
        /// Gets the first occurrence of the VFDrawingObject with the specified name in the list.
        /// </summary>
        /// <param name="name">The name of the VFDrawingObject to return.</param>
        /// <returns>The found VFDrawingObject or null if it does not exist.</returns>
        public VFDrawingObject GetVFDrawingObject(string name)
        {
            // Linear search of this level only, in list order; the first exact, case-sensitive
            // name match wins.
            foreach (VFDrawingObject obj in m_DrawingObjects)
            {
                if (obj.Name == name)
                    return obj;
            }
            return null;
        }
        
        public VFDrawingObject GetVFDrawingObjectNested(string name)
        {
            // This level is searched first; only when nothing matches does the search descend into
            // each instrument in list order, depth-first, stopping at the first hit.
            VFDrawingObject obj = GetVFDrawingObject(name);
            if (obj == null)
            {
                foreach (VFDrawingObject o in m_DrawingObjects)
                {
                    if (o is VFDrawingInstrument)
                    {
                        if ((obj = (o as VFDrawingInstrument).DrawingObjects.GetVFDrawingObjectNested(name)) != null)
                            break;
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// Lazily yields matches in list order; an object that is itself a T is yielded but its
        /// nested list is not searched, while other instruments are searched recursively.
        /// </summary>
        public IEnumerable<T> FindAllNested<T>() where T : VFDrawingObject
        {
            foreach (VFDrawingObject obj in this.m_DrawingObjects)
            {
                if (obj is T)
                    yield return obj as T;
                else if (obj is VFDrawingInstrument)
                    foreach (var subObj in (obj as VFDrawingInstrument).DrawingObjects.FindAllNested<T>())
                        yield return subObj;
            }
        }

        public void Save(string path)
        {
            #region instrument map to Xml
            // Instruments and then connection points refresh the names they store for XML before
            // serializing; these loops visit objects at this level only.
            foreach (VFDrawingObject dObj in DrawingObjects)
            {
                if (dObj is VFDrawingInstrument)
                {
                    (dObj as VFDrawingInstrument).UpdateXmlPossibleConnectionsNames();
                }
            }
            #endregion
            #region connectionPoint map to Xml
            foreach (VFDrawingObject dObj in DrawingObjects)
            {
                if (dObj is VFConnectionPoint)
                {
                    (dObj as VFConnectionPoint).UpdatePossibleConnectionsForXml();
                }
            }
            #endregion instrument map to Xml

            // The drawing is shifted so its bounds start at (0,0), and the shift stays on the
            // in-memory objects as well.
            MoveTo(new PointF(0.0f, 0.0f));



            // Serializing and reading the file back both run with VFImage.m_SaveMode set, the retry
            // too; each read-back clears it when it ends. Only a read-back that succeeds marks the
            // list saved.
            VFImage.m_SaveMode = true;

            using (StreamWriter sw = new StreamWriter(path))
            {
                serializer.Serialize(sw, DrawingObjects);
                // The writer is closed before reading back so the serialized text is flushed to
                // disk; the reloaded list only serves as a check and is discarded.
                sw.Close();

                try
                {
                    Load(path);
                }
                catch (Exception ex)
                {
                    if (MessageBox.Show("The created save file is corrupt! Retry saving?"
                        , "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                    {
                        // XmlSerializer reports content it cannot deserialize with
                        // InvalidOperationException, so in that case the user is offered a rename
                        // of all objects before the second attempt.
                        if (ex is InvalidOperationException)
                            if (MessageBox.Show("It seems some drawing objects' names are wrong. Do you want the Connection Diagram Editor to rename your drawing objects? (Custom names will usually not be lost.)", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                this.CheckDrawingObjectNames();

                        VFImage.m_SaveMode = true;
                        using (StreamWriter swNew = new StreamWriter(path))
                        {
                            serializer.Serialize(swNew, DrawingObjects);
                            swNew.Close();
                            try
                            {
                                Load(path);
                            }
                            catch
                            {
                                if (MessageBox.Show("Saving failed again. Should the corrupt save file be deleted?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    try { File.Delete(path); }
                                    catch { }
                                }
                                // A second failure ends the save here; an error while deleting the
                                // file is swallowed.
                                return;
                            }
                            MessageBox.Show("Saving succeeded.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    else
                    {
                        // Declining the retry also ends the save, with the file optionally
                        // deleted.
                        if (MessageBox.Show("Should the corrupt save file be deleted?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            try { File.Delete(path); }
                            catch { }
                        }
                        return;
                    }
                   
                }
                VFImage.m_SaveMode = false;
                // This is reached only after a read-back succeeded, so a valid file exists when
                // the list is marked saved.
                m_IsSaved = true;
            }
        }
        private void MoveTo(PointF newOrigin)
        {
            // One offset from the current bounds' top-left to newOrigin is applied to every
            // object's Location. Example: bounds at (5, 20) and newOrigin (0, 0) give dx = -5 and
            // dy = -20.
            RectangleF size = GetBounds();
            float dx = (newOrigin.X - size.X);
            float dy = (newOrigin.Y - size.Y);
            if (dx == 0.0f && dy == 0.0f)
                return;
            foreach (VFDrawingObject d in m_DrawingObjects)
            {
                d.Location = new PointF(d.Location.X + dx, d.Location.Y + dy);
                // A connection's routing points are shifted separately from its Location, and
                // moving also deselects the connection.
                if (d is VFConnection)
                {
                    foreach (VFPoint p in (d as VFConnection).Points)
                    {
                        p.X += dx;
                        p.Y += dy;
                    }
                    (d as VFConnection).IsSelected = false;
                }
            }
        }

        internal static VFDrawingObjectList LoadOnly(string path)
        {
            // Deserialization runs with VFImage.m_SaveMode set; the finally block clears it even
            // when Deserialize throws, and the exception itself reaches the caller.
            VFImage.m_SaveMode = true;

            StreamReader sr = new StreamReader(path);
            try
            {
                // The result has no Owner and no rebuilt links; Load and Copy follow with Setup.
                VFDrawingObjectList doList = new VFDrawingObjectList(
                    (List<VFDrawingObject>)serializer.Deserialize(sr));

                return doList;
            }
            finally
            {
                sr.Close();
                VFImage.m_SaveMode = false;
            }
        }

        public void Setup(VFDrawingInstrument owner)
        {
            // Instruments read their own connection points and possible connections before the
            // connection points at this level read theirs against this list.
            foreach (VFDrawingObject d in DrawingObjects)
            {
                if (d is VFDrawingInstrument)
                {
                    (d as VFDrawingInstrument).ReadOwnConnectionPointsFromList();
                    (d as VFDrawingInstrument).ReadPossibleConnections();
                }
            }
            foreach (VFDrawingObject d in DrawingObjects)
            {
                if (d is VFConnectionPoint)
                {
                    (d as VFConnectionPoint).ReadPossibleConnections(this);
                }
            }

            // The map handed to ReviveAfterDeserialization holds every instrument in the tree by
            // name, plus the owner when it is given and not already present.
            Dictionary<string, VFDrawingInstrument> instrumentMap = LookForAllInstrumentsIn(this);
            if(owner != null)
            {
                owner.SetOwnership();
                if (!instrumentMap.ContainsValue(owner))
                    instrumentMap.Add(owner.Name, owner);
            }
            // Ownership is set on the owner and on every top-level instrument before anything is
            // revived.
            foreach (VFDrawingObject d in m_DrawingObjects)
            {
                if (d is VFDrawingInstrument)
                    (d as VFDrawingInstrument).SetOwnership();
            }
            // With an owner, revival is left to the owner's ReviveAfterDeserialization; without
            // one, every object in this list revives itself with the shared map.
            if (owner != null)
            {
                owner.ReviveAfterDeserialization(instrumentMap);
            }
            else
            {
                foreach (VFDrawingObject d in DrawingObjects)
                {
                    if (owner != null)
                        d.Owner = owner;
                    d.ReviveAfterDeserialization(instrumentMap);
                }
            }
            // For a list just created by Load or Copy no handler is attached yet, so nothing fires
            // and the saved flag is untouched.
            TryInvokeEvent();
        }

        public static VFDrawingObjectList Load(string path)
        {
            // Reading errors propagate to the caller, which is how Save detects a corrupt file.
            VFDrawingObjectList doList = LoadOnly(path);
            doList.Setup(null);
            doList.IsSaved = true;
            return doList;
        }

        public static Dictionary<string, VFDrawingInstrument> LookForAllInstrumentsIn(VFDrawingObjectList dolist)
        {
            // Names are the keys, so when two instruments share a name the first one met wins; an
            // instrument is met before its nested instruments, and those before its later
            // siblings.
            Dictionary<string, VFDrawingInstrument> map = new Dictionary<string, VFDrawingInstrument>();
            foreach (VFDrawingObject o in dolist.DrawingObjects)
            {
                if (o is VFDrawingInstrument)
                {
                    if (!map.ContainsKey(o.Name))
                        map.Add(o.Name, o as VFDrawingInstrument);
                    foreach (VFDrawingInstrument i in LookForAllInstrumentsIn((o as VFDrawingInstrument).DrawingObjects).Values)
                        if (!map.ContainsKey(i.Name))
                            map.Add(i.Name, i);
                }
            }
            return map;
        }

        public static List<VFConnection> LookForAllConnectionsIn(VFDrawingObjectList dolist)
        {
            // Collects connections depth-first across nested instruments in list order, with no
            // duplicate filtering.
            List<VFConnection> list = new List<VFConnection>();
            foreach (VFDrawingObject o in dolist.DrawingObjects)
            {
                if (o is VFConnection)
                    list.Add(o as VFConnection);
                else if (o is VFDrawingInstrument)
                    list.AddRange(LookForAllConnectionsIn((o as VFDrawingInstrument).DrawingObjects));
            }
            return list;
        }
        
        public List<VFDrawingObject> DrawingObjectsSortedUsingZIndex()
        {
            // Sorts a copy, leaving the list's own order unchanged; ascending Zindex puts lower
            // values first so later drawing paints over them. List.Sort is unstable, so objects
            // with equal Zindex may come out in any order, and a null entry compares as equal to
            // everything.
            List<VFDrawingObject> list = new List<VFDrawingObject>(this.m_DrawingObjects);
            list.Sort((x, y) =>
            {
                if (x != null && y != null)
                    return x.Zindex.CompareTo(y.Zindex);
                else
                    return 0;
            });
            return list;
        }

        public Bitmap ToImage()
        {
            try
            {
                // An empty list returns null rather than a blank bitmap, and any exception during
                // rendering also yields null.
                if (m_DrawingObjects.Count > 0)
                {
                    RectangleF size = GetBounds();
                    // The drawing is temporarily moved so its bounds start at (0,0) and drawn with
                    // EditMode off; both are restored after drawing.
                    this.MoveTo(PointF.Empty);
                    bool b = VFDrawingObject.EditMode;
                    VFDrawingObject.EditMode = false;
                    // The float size is truncated and padded by 2 pixels; bounds of 35.7 by 20.2
                    // give a 37 by 22 bitmap.
                    Bitmap bitmap = new Bitmap((int)size.Width + 2, (int)size.Height + 2);
                    Graphics g = Graphics.FromImage(bitmap);
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.CompositingQuality = CompositingQuality.HighQuality;


                    g.Clear(Color.White);
                    // Objects draw in ascending Zindex over a white background, and connection
                    // points are left out of the image.
                    foreach (VFDrawingObject d in this.DrawingObjectsSortedUsingZIndex())
                        if (!(d is VFConnectionPoint))
                            d.Draw(g);
                    VFDrawingObject.EditMode = b;
                    this.MoveTo(size.Location);
                    return bitmap;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        
        public Bitmap ToImage(float scaleFactor)
        {
            // Example: factor 2 doubles every size and location, the image is rendered, and a
            // factor of 0.5 then halves them again.
            this.Scale(scaleFactor);
            Bitmap image = ToImage();
            this.Scale(1f / scaleFactor);
            return image;
        }
        /// <summary>
        /// Gets an object containing the X, Y, Height and Width properties of the
        /// DrawingObjects in this list.
        /// </summary>
        /// <returns></returns>
        public RectangleF GetBounds()
        {
            // X and Y start at Single.MaxValue so the first object sets them, and the second pass
            // measures right and bottom edges from the final left and top. Example: bounds
            // (10,20,30,40) and (5,50,10,10) give X 5, Y 20, width 35 and height 40. An empty list
            // yields an empty rectangle at (0,0).
            if (m_DrawingObjects.Count > 0)
            {
                RectangleF rect = new RectangleF(
                    Single.MaxValue, Single.MaxValue, Single.Epsilon, Single.Epsilon);
                foreach (VFDrawingObject obj in m_DrawingObjects)
                {
                    RectangleF uportLeft = obj.Bounds;
                    rect.X = Math.Min(rect.X, uportLeft.X);
                    rect.Y = Math.Min(rect.Y, uportLeft.Y);
                }
                foreach (VFDrawingObject obj in m_DrawingObjects)
                {
                    RectangleF uportRight = obj.Bounds;
                    rect.Width = Math.Max(rect.Width, uportRight.Right - rect.X);
                    rect.Height = Math.Max(rect.Height, uportRight.Bottom - rect.Y);
                }
                return rect;
            }
            else
                return new RectangleF(0, 0, 0, 0);
        }
        public VFConnection AddConnection(VFDrawingInstrument i1, VFConnectionPoint p1,
                                          VFDrawingInstrument i2, VFConnectionPoint p2)
        {
            // A point with no owner is accepted for any instrument, while a point owned by another
            // instrument throws. The connection is added directly, without Add's renaming or owner
            // assignment.
            if (p1.Owner != null && p1.Owner != i1)
                throw new ArgumentException("The instrument " + i1.Name + " does not contain the Connection Point " + p1.Name + "!", "i1 + p1");
            if (p2.Owner != null && p2.Owner != i2)
                throw new ArgumentException("The instrument " + i2.Name + " does not contain the Connection Point " + p2.Name + "!", "i2 + p2");

            VFConnection c = new VFConnection(i1, p1, i2, p2);
            m_DrawingObjects.Add(c);
            TryInvokeEvent();
            return c;
        }
        public VFConnection AddConnection(string i1Name, string p1Name,
                                          string i2Name, string p2Name)
        {
            VFDrawingInstrument i1 = this.GetVFDrawingObject(i1Name) as VFDrawingInstrument;
            VFDrawingInstrument i2 = this.GetVFDrawingObject(i2Name) as VFDrawingInstrument;
            VFConnectionPoint p1 = null;
            VFConnectionPoint p2 = null;

            // Both instruments are looked up at this level only, and only their own connection
            // points are searched; with no break, the last point carrying the name is used.
            foreach(VFConnectionPoint cp in i1.OwnConnectionPoints)
                if (cp.Name == p1Name)
                    p1 = cp;
            foreach (VFConnectionPoint cp in i2.OwnConnectionPoints)
                if (cp.Name == p2Name)
                    p2 = cp;
            
            if (p1 == null)
                throw new ArgumentException("Instrument " + i1.Name + " does not contain the Connection Point " + p1Name + "!", "i1 + p1");
            if (p2 == null)
                throw new ArgumentException("Instrument " + i2.Name + " does not contain the Connection Point " + p2Name + "!", "i2 + p2");

            return AddConnection(i1, p1, i2, p2);
        }
        public VFConnection AddConnectionNested(string i1Name, string p1Name,
                                          string i2Name, string p2Name)
        {
            // All four names are resolved through the whole tree, and the checks of the
            // four-object overload apply to what is found.
            VFDrawingInstrument i1 = this.GetVFDrawingObjectNested(i1Name) as VFDrawingInstrument;
            VFDrawingInstrument i2 = this.GetVFDrawingObjectNested(i2Name) as VFDrawingInstrument;
            VFConnectionPoint p1 = this.GetVFDrawingObjectNested(p1Name) as VFConnectionPoint;
            VFConnectionPoint p2 = this.GetVFDrawingObjectNested(p2Name) as VFConnectionPoint;

            return AddConnection(i1, p1, i2, p2);
        }
        public VFConnection AddConnection(VFConnectionPoint p1, VFConnectionPoint p2)
        {
            // A point with no owner stands as its own endpoint owner.
            VFConnection c = new VFConnection(p1.Owner == null ? p1 : p1.Owner, p1,
                                              p2.Owner == null ? p2 : p2.Owner, p2);
            m_DrawingObjects.Add(c);
            TryInvokeEvent();
            return c;
        }
        public void RemoveConnection(VFDrawingInstrument i1, VFConnectionPoint p1,
                                     VFDrawingInstrument i2, VFConnectionPoint p2)
        {
            if (p1.Owner != null && p1.Owner != i1)
                throw new ArgumentException("The instrument " + i1.Name + " does not contain the Connection Point " + p1.Name + "!", "i1 + p1");
            if (p2.Owner != null && p2.Owner != i2)
                throw new ArgumentException("The instrument " + i2.Name + " does not contain the Connection Point " + p2.Name + "!", "i2 + p2");

            bool b = m_InvokeEventEnable;
            m_InvokeEventEnable = false;

            // Only connections held by p1 that run from i1.p1 to i2.p2 in that direction, matched
            // by name, are removed; one recorded the other way round stays. The filter loop walks
            // a second copy because it removes from the first.
            List<VFConnection> list = new List<VFConnection>(p1.OwnConnections);
            foreach (VFConnection c in new List<VFConnection>(list))
                if (c.Start.InstIntName != i1.Name || c.Start.ConnPtName != p1.Name
                    || c.End.InstIntName != i2.Name || c.End.ConnPtName != p2.Name)
                    list.Remove(c);
            for (int i = 0; i < list.Count; ++i)
                RemoveConnection(list[i]);
            m_InvokeEventEnable = b;
            TryInvokeEvent();
        }
        public void RemoveConnection(string i1Name, string p1Name,
                                     string i2Name, string p2Name)
        {
            // Lookups are at this level only; a name that is missing or names the wrong type
            // throws ArgumentException before anything changes.
            VFDrawingObject i1 = GetVFDrawingObject(i1Name);
            VFDrawingObject i2 = GetVFDrawingObject(i2Name);
            VFDrawingObject p1 = GetVFDrawingObject(p1Name);
            VFDrawingObject p2 = GetVFDrawingObject(p2Name);
            if (!(i1 is VFDrawingInstrument))
                throw new ArgumentException(i1Name + " is not a VFDrawingInstrument!");
            if (!(i2 is VFDrawingInstrument))
                throw new ArgumentException(i2Name + " is not a VFDrawingInstrument!");
            if (!(p1 is VFConnectionPoint))
                throw new ArgumentException(p1Name + " is not a VFConnectionPoint!");
            if (!(p2 is VFConnectionPoint))
                throw new ArgumentException(p2Name + " is not a VFConnectionPoint!");
            RemoveConnection(i1 as VFDrawingInstrument, p1 as VFConnectionPoint,
                             i2 as VFDrawingInstrument, p2 as VFConnectionPoint);
        }
        public void RemoveConnectionNested(string i1Name, string p1Name,
                                     string i2Name, string p2Name)
        {
            // Names are resolved across the whole tree before the checked overload runs.
            VFDrawingInstrument i1 = this.GetVFDrawingObjectNested(i1Name) as VFDrawingInstrument;
            VFDrawingInstrument i2 = this.GetVFDrawingObjectNested(i2Name) as VFDrawingInstrument;
            VFConnectionPoint p1 = this.GetVFDrawingObjectNested(p1Name) as VFConnectionPoint;
            VFConnectionPoint p2 = this.GetVFDrawingObjectNested(p2Name) as VFConnectionPoint;
            RemoveConnection(i1, p1, i2, p2);
        }
        public void RemoveConnection(VFConnection c)
        {
            // Both endpoint owners drop the connection before it leaves the list, so Owner1 and
            // Owner2 must be set.
            c.Owner1.UnregisterChildConnection(c);
            c.Owner2.UnregisterChildConnection(c);
            m_DrawingObjects.Remove(c);
            TryInvokeEvent();
        }
        public void RemoveInstrument(VFDrawingInstrument i)
        {
            bool b = m_InvokeEventEnable;
            m_InvokeEventEnable = false;

            // AllConnections is copied before the loop so the removals cannot disturb its
            // enumeration.
            foreach (VFConnection c in new List<VFConnection>(i.AllConnections))
                RemoveConnection(c);
            m_DrawingObjects.Remove(i);

            m_InvokeEventEnable = b;
            TryInvokeEvent();
        }
        public void MoveConnection(VFConnection c, VFConnectionPoint from, VFConnectionPoint to)
        {
            // The start is checked first, so a connection whose start and end both use from's name
            // moves only its start. to.Owner must be set, since its name goes into the new
            // endpoint.
            if (c.Start.ConnPtName == from.Name)
            {
                from.RemoveConnection(c);
                to.AddConnection(c);
                c.Start = new VFConnectionStartEnd(to.Owner.Name, to.Name);
                c.Owner1 = to.Owner;
                // This branch raises Changed through TryInvokeEvent, so it marks the list unsaved.
                TryInvokeEvent();
            }
            else if (c.End.ConnPtName == from.Name)
            {
                from.RemoveConnection(c);
                to.AddConnection(c);
                c.End = new VFConnectionStartEnd(to.Owner.Name, to.Name);
                c.Owner2 = to.Owner;
                TryInvokeEvent();
            }
            else
                throw new ArgumentException("The specified VFConnection does neither start nor end at the specified VFConnectionPoint", "from");
        }
        public void MoveConnection(VFConnectionPoint constant, VFConnectionPoint from, VFConnectionPoint to)
        {
            // Each of constant's connections is tried; those not touching from throw
            // ArgumentException and are counted off. Example: three connections with one touching
            // from leave success at 1, so nothing is thrown; if none match it reaches 0 and
            // throws.
            List<VFConnection> list = new List<VFConnection>(constant.OwnConnections);
            int success = list.Count;
            bool b = m_InvokeEventEnable;
            m_InvokeEventEnable = false;
            for (int i = 0; i < list.Count; ++i)
                try
                {
                    MoveConnection(list[i], from, to);
                }
                catch (ArgumentException)
                {
                    success--;
                }
            m_InvokeEventEnable = b;
            if (success == 0)
                throw new ArgumentException("A connection between the specified ConnectionPoints does not exist!", "constant + from");
            TryInvokeEvent();
        }
        public void ReplaceText(string oldText, string newText, bool lookIntoText)
        {
            List<VFText> list = new List<VFText>();
            // Only VFText objects at this level are changed; ReplaceTextNested covers the whole
            // tree.
            foreach (VFDrawingObject d in m_DrawingObjects)
                if (d is VFText)
                    list.Add(d as VFText);
            // With lookIntoText every occurrence inside a text is replaced, otherwise only texts
            // equal to oldText. Example: for oldText 'R1' and newText 'R2', 'R1 out' becomes 'R2
            // out' only with lookIntoText. String.Replace throws on an empty oldText. Changed is
            // raised even if nothing matched.
            if (lookIntoText)
                foreach (VFText vft in list)
                    vft.Text = vft.Text.Replace(oldText, newText);
            else
                foreach (VFText vft in list)
                    if (vft.Text == oldText)
                        vft.Text = newText;
            TryInvokeEvent();
        }

        public void ReplaceTextNested(string oldText, string newText, bool lookIntoText)
        {
            // Same two modes as ReplaceText, over every VFText that FindAllNested finds.
            if (lookIntoText)
                foreach (VFText vft in this.FindAllNested<VFText>())
                    vft.Text = vft.Text.Replace(oldText, newText);
            else
                foreach (VFText vft in this.FindAllNested<VFText>())
                    if (vft.Text == oldText)
                        vft.Text = newText;
            TryInvokeEvent();
        }

        public string GetUniqueDrawingObjectName(VFDrawingObject obj)
        {
            string name = obj.Name;
            // An empty name is replaced by 'VFDrawingObject' before the uniqueness check.
            if (name == "")
                name = "VFDrawingObject";
            // Make a list of all drawing objects in this instrument + all drawing objects in the environment
            List<VFDrawingObject> list;
            // Without an owner the comparison set is this list plus everything inside its
            // instruments; with one it is the owner's whole hierarchy. The object itself is then
            // removed so it cannot clash with itself.
            if (Owner == null)
            {
                list = new List<VFDrawingObject>();
                if (this.m_DrawingObjects != null && this.m_DrawingObjects.Count > 0)
                {
                    foreach (VFDrawingObject vfdo in m_DrawingObjects)
                    {
                        if (vfdo is VFDrawingInstrument)
                            list.AddRange((vfdo as VFDrawingInstrument).GetAllDrawingObjects());
                        list.Add(vfdo);
                    }
                }
            }
            else
                list = Owner.GetAllDrawingObjectsInHierarchy();

            list.Remove(obj);

            List<string> names = new List<string>();
            {
                bool b = false;
                foreach (VFDrawingObject o in list)
                    if (name == o.Name)
                    {
                        b = true;
                        break;
                    }
                if (b)
                {
                    int mexnum;
                    int pos = name.LastIndexOf('#');
                    // With no obj.Owner, any '#' suffix after the first character is cut and the
                    // smallest free number from 1 is appended. Example: with 'Probe#1' and
                    // 'Probe#2' taken, a clashing 'Probe' becomes 'Probe#3', and so does a
                    // clashing 'Probe#2'. With an owner, the owner's name and a dot are prefixed
                    // instead, as in 'Amp.Probe'.
                    if (obj.Owner == null)
                    {
                        name = name.Substring(0, pos < 1 ? name.Length : pos) + '#';

                        mexnum = 1;

                        foreach (VFDrawingObject o in list)
                            if (o.Name.StartsWith(name) && !names.Contains(o.Name))
                                names.Add(o.Name);
                        while (names.Contains(name + mexnum)) mexnum++;
                        name += mexnum;
                    }
                    else
                        name = obj.Owner.Name + '.' + name;
                }
                return name;
            }
        }

        /// <summary>
        /// Create a deep copy of this instance.
        /// </summary>
        /// <returns></returns>
        public VFDrawingObjectList Copy()
        {
            // The deep copy comes from serializing to a temporary file and reading it back through
            // the same stream after rewinding; the file is deleted afterwards.
            string tempFilePath = Path.GetTempFileName();
            FileStream fileStream = new FileStream(tempFilePath, FileMode.Create);
            serializer.Serialize(fileStream, DrawingObjects);
            fileStream.Seek(0, SeekOrigin.Begin);
            VFDrawingObjectList copy = new VFDrawingObjectList(
                (List<VFDrawingObject>)serializer.Deserialize(fileStream));
            fileStream.Close();
            File.Delete(tempFilePath);

            // The copy is set up against this list's owner and takes over the saved state, while
            // its own Owner field stays null.
            copy.Setup(this.Owner);
            copy.IsSaved = this.IsSaved;

            return copy;
        }

        public void TryInvokeEvent()
        {
            // Changed only fires with events enabled and at least one handler, and only then is
            // the list marked unsaved.
            if (m_InvokeEventEnable && Changed != null)
            {
                Changed(this, new EventArgs());
                m_IsSaved = false;
            }
        }

        public void Scale(float scaleFactor)
        {
            // Each object scales itself and its location is multiplied, so positions scale about
            // (0,0). Example: a location of (10, 4) with factor 2 becomes (20, 8).
            foreach (VFDrawingObject vfdo in m_DrawingObjects)
            {
                vfdo.Scale(scaleFactor);
                vfdo.Location = new PointF(vfdo.Location.X * scaleFactor, vfdo.Location.Y * scaleFactor);
            }
        }

        public void WriteCode(CodeGenerator code)
        {
            // An empty list writes nothing. Otherwise the generated code first sets Editing, then
            // for each object registers a callback that writes an Add for it after that object's
            // own code, and then requests that the object be written.
            if (this.DrawingObjects.Count > 0)
            {
                code.BeginStatement(this);
                code.Append("Editing = true");
                code.EndStatement();

                foreach (VFDrawingObject obj in this.DrawingObjects)
                {
                    code.AfterWritten(obj, () =>
                    {
                        code.BeginStatement(this);
                        code.Append("Add(");
                        code.AppendName(obj);
                        code.Append(")");
                        code.EndStatement();
                    });
                    code.RequireWritten(obj);
                }
            }
        }

        public IEnumerator<VFDrawingObject> GetEnumerator()
        {
            // Enumerates the backing list directly, so adding or removing during a foreach over
            // this list throws InvalidOperationException.
            return m_DrawingObjects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_DrawingObjects.GetEnumerator();
        }

        public void MergeObjects(VFDrawingObjectList newDrawingObjects)
        { 
            // Each object goes through Add, with its renaming, owner assignment and one Changed
            // per object; objects already present are skipped, and the source list keeps its
            // references.
            foreach (VFDrawingObject o in newDrawingObjects.DrawingObjects)
                this.Add(o);
        }
    }
}
