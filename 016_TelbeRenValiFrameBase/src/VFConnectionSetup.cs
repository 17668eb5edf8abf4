using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Xml;

using System.IO;

using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Log2;


namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// This class defines how the connection setup shell be visually represented.
    /// </summary>
    [System.Serializable]
    public class VFConnectionSetup
    {
        protected string m_Name;
        protected string m_Description;
        protected string m_ImageName;
        protected VFDrawingObjectList m_DrawingObjects;
        protected int m_TextHeight = 0;
        /// <summary>
        /// The list starts with one empty entry, not zero entries, so any consumer sees one blank
        /// line until it is replaced.
        /// </summary>
        protected VFList<string> m_AdditionalDescriptions = new VFList<string>("Additional Descriptions", new List<string>() { "" });

        /// <summary>
        /// Multiplied by Scale and reset to 1 whenever new drawing objects are set, so scaling
        /// never carries over to a new set.
        /// </summary>
        protected float m_BitmapScalingFactor = 1;
        protected int m_PicturePadding = 10;

        /// <summary>
        /// ctor of non trivial Connection setup
        /// </summary>
        /// <param name="name">Name of ...</param>
        /// <param name="description">Description of</param>
        /// <param name="imageName">Image file name without path</param>
        public VFConnectionSetup(string name, string description, string imageName)
        {
            this.m_Name = name;
            this.m_Description = description;
            this.m_ImageName = imageName;
        }

        public VFConnectionSetup(string name, string description, string imageName, string drawingObjectsPath)
        {
            this.m_Name = name;
            this.m_Description = description;
            this.m_ImageName = imageName;

            this.SetObjects(drawingObjectsPath);
        }
        /// <summary>
        /// ctor for trivial Connection setup
        /// </summary>
        public VFConnectionSetup()
        {
        }

        /// <summary>
        /// copy ctor
        /// </summary>
        /// <param name="s"></param>
        public VFConnectionSetup(VFConnectionSetup s)
        {
            // The copy keeps only the name, the image name and a copy of the drawing objects.
            // Description, padding, text height and scaling factor keep their defaults.
            this.Name = s.m_Name;
            this.m_ImageName = s.ImageName;

            this.m_DrawingObjects = s.m_DrawingObjects != null ? s.m_DrawingObjects.Copy() : null;
        }

        /// <summary>
        /// Normal filename for images source. 
        /// </summary>
        public string ImageName
        {
            get { return this.m_ImageName; }
            set { this.m_ImageName = value; }
        }

        /// <summary>
        /// Height of a text line, is used for layout calculation
        /// </summary>
        public int TextHeight
        {
            get { return m_TextHeight; }
            set { m_TextHeight = value; }
        }

        /// <summary>
        /// Returns the bounds of all drawing objects. If the drawing objects haven't been drawn yet, this returns
        /// the default value (like 600x200 pixels) because nothing is known about the size of the drawing objects.
        /// The return value includes a padding of 1 pixel on each side which is used to avoid that already drawn elements
        /// are continued to draw when the drawing objects are drawn repeatedly. This is not a total protection against this
        /// behavior which may exist due to incorrectly drawn lines for example.
        /// </summary>
        public Size DrawingObjectsBounds
        {
            get
            {
                // Without drawing objects this renders the full picture just to read its size.
                // That includes padding and may return the 600x200 fallback plus padding.
                if (m_DrawingObjects == null)
                    return this.Picture.Size;
                else
                {
                    SizeF bounds = m_DrawingObjects.GetBounds().Size;
                    // Adds one pixel on each side; for bounds of 100.7 x 40.2 the result is 102 x
                    // 42, because the cast truncates first.
                    return new Size((int)bounds.Width + 2, (int)bounds.Height + 2);
                }
            }
        }

        /// <summary>
        /// Padding of the picture, default is 10 pixels
        /// </summary>
        public int PicturePadding
        {
            get { return m_PicturePadding; }
            set { this.m_PicturePadding = value; }
        }

        /// <summary>
        /// Read only property to draw the connectionSetup
        /// </summary>
        public Bitmap Picture
        {
            get
            {
                return GetPicture();
            }
        }

        /// <summary>
        /// Sets the drawing Objects
        /// </summary>
        /// <param name="drawingObjects">A list of objects that cal Draw Themselfes</param>
        public void SetObjects(VFDrawingObjectList drawingObjects)
        {
            this.m_BitmapScalingFactor = 1;
            this.m_DrawingObjects = drawingObjects;
        }

        /// <summary>
        /// Sets the drawing Objects
        /// </summary>
        /// <param name="drawingObjects">A list of objects that cal Draw Themselfes</param>
        public void SetObjects(IList<VFDrawingObject> drawingObjects)
        {
            m_BitmapScalingFactor = 1;
            this.m_DrawingObjects = new VFDrawingObjectList(drawingObjects);
        }

        public void SetObjects(string path)
        {
            this.m_BitmapScalingFactor = 1;

            // Relative paths resolve under the Images folder of the Root directory, the same rule
            // GetBitmap uses for image names.
            if (!Path.IsPathRooted(path))
            {
                string imagesDirectoryPath = Path.Combine(VFDirectories.GetDirectory("Root"), "Images");
                path = Path.Combine(imagesDirectoryPath, path);
            }
            VFDrawingObjectList items = VFDrawingObjectList.Load(path);
            this.SetObjects(items);
        }

        /// <summary>
        /// This function creates the desired picture based upon the image of the connector and the drawing Objects
        /// If no image is present and no DrawingObjects this function will return the default picture with a size of 600x200
        /// </summary>
        /// <returns></returns>
        public Bitmap GetPicture()
        {
            try
            {
                Bitmap image = GetBitmap();
                // Rendering order: with a background image, the image is scaled and the objects
                // are drawn on it. With no image, the objects render alone, or a blank 600x200
                // bitmap is used. Padding is added last.
                if (image == null)
                {
                    if (m_DrawingObjects != null)
                        image = m_DrawingObjects.ToImage();
                    else
                        image = new Bitmap(600, 200);
                }
                else
                {
                    // For a 400x300 image and factor 1.5 the target is 600x450. Drawing objects
                    // are drawn unscaled by this step, as they carry their own scale.
                    Bitmap bmp = new Bitmap((int)Math.Round(image.Width * m_BitmapScalingFactor),
                                            (int)Math.Round(image.Height * m_BitmapScalingFactor),
                                            System.Drawing.Imaging.PixelFormat.Format24bppRgb
                                            );
                    Graphics g = Graphics.FromImage(bmp);

                    g.DrawImage(image,
                                new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height));

                    if (m_DrawingObjects != null)
                        foreach (VFDrawingObject obj in m_DrawingObjects)
                        {
                            obj.Draw(g);
                        }
                    g.Dispose();
                    image.Dispose();
                    image = bmp;
                }

                if (m_PicturePadding > 0)
                {
                    // Grows each side by the padding. A 600x200 image with the default 10 becomes
                    // 620x220, with the original drawn at offset (10,10).
                    Bitmap btmp = new Bitmap(image.Width + 2 * m_PicturePadding, image.Height + 2 * m_PicturePadding);
                    using (Graphics g = Graphics.FromImage(btmp))
                    {
                        g.DrawImage(image,
                                    new System.Drawing.Rectangle(m_PicturePadding, m_PicturePadding, image.Width, image.Height));
                    }
                    image.Dispose();
                    image = btmp;
                }
                return image;
            }
            catch (Exception exception)
            {
                // Any drawing failure is logged and yields null instead of a picture, so callers
                // must handle null.
                VFLog2.Instance.Log(exception);
                return null;
            }
        }

        protected Bitmap GetBitmap()
        {
            if (string.IsNullOrEmpty(m_ImageName))
                return null;
            else
            {
                try
                {
                    string str = m_ImageName;
                    if (!Path.IsPathRooted(str))
                    {
                        string imagesDirectoryPath = Path.Combine(VFDirectories.GetDirectory("Root"), "Images");
                        str = Path.Combine(imagesDirectoryPath, str);
                    }


                    return new Bitmap(str);
                }
                catch
                {
                    // A missing or unreadable image file is treated like no image, which falls
                    // back to the drawing objects or the blank bitmap.
                    return null;
                }
            }
        }

        /// <summary>
        /// Scales the complete setup. WARNING: This does only work if the object once was drawn! Else it has no Scale, and will not change the size
        /// </summary>
        /// <param name="scalingFactor">the Scaling Factor</param>
        public void Scale(float scalingFactor)
        {
            // The objects scale themselves; the factor is kept for the background bitmap and is
            // applied on the next GetPicture.
            if (m_DrawingObjects != null)
                m_DrawingObjects.Scale(scalingFactor);

            this.m_BitmapScalingFactor *= scalingFactor;
        }

        /// <summary>
        /// Gets/Sets the Name. Including the names of the Drawingobjects. 
        /// </summary>
        [XmlIgnore]
        public string Name
        {
            get
            {
                string name = m_Name;

                // Appends ";" and then each object name with no separator, so the name changes
                // whenever the object list changes.
                if (m_DrawingObjects != null)
                {
                    name += ";";
                    foreach (VFDrawingObject obj in m_DrawingObjects)
                    {
                        name += obj.Name;
                    }
                }
                return name;
            }
            set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// The Name without the names of the Drawingobjects
        /// </summary>
        [XmlElement(ElementName="Name")]
        public string PureName
        {
            // This is the XML "Name" element, written and read back by XmlSerializer.
            get { return m_Name; }
            set { m_Name = value; }
        }

        [XmlElement(ElementName = "Description")]
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        [XmlElement(Type = typeof(VFList<string>), ElementName = "AdditionalDescriptions")]
        public VFList<string> AdditionalDescriptions
        {
            get { return m_AdditionalDescriptions; }
            set { m_AdditionalDescriptions = value; }
        }

        /// <summary>
        /// Drawing Objects, this object contains all drawing and text elements
        /// </summary>
        [XmlElement(Type = typeof(VFDrawingObjectList), ElementName = "DrawingObjects")]
        public VFDrawingObjectList DrawingObjects
        {
            get { return m_DrawingObjects; }
            set { m_DrawingObjects = value; }
        }
    }
}
