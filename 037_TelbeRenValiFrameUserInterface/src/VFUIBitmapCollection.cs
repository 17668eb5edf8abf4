/*
 * Loads every UIBitmapType image from the assembly's embedded .bmp resources and keeps the images
 * in static caches for the rest of the process. Bitmaps maps each enum value to its Bitmap.
 * BitmapsAsImageList reads from Bitmaps, so the first use of either property loads all the images.
 */
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFUIBitmapCollection
    {
        static Hashtable m_bitmaps = null;
        static ImageList m_bitmapsAsImageList = null;

        public static Hashtable Bitmaps
        {
            get
            {
                // Built on first access only; after that every caller gets the same table and the
                // same Bitmap objects.
                if (m_bitmaps == null)
                {
                    m_bitmaps = new Hashtable();
                    // Resources are read from the assembly that defines this class, whichever
                    // assembly is calling.
                    Assembly instrumentUIAssembly = Assembly.GetAssembly(typeof(VFUIBitmapCollection));
                    foreach (UIBitmapType type in System.Enum.GetValues(typeof(UIBitmapType)))
                    {
                        // The resource name must match the enum member name, for example
                        // TelbeRen.ValiFrame.UserInterface.<member>.bmp. A missing resource makes
                        // the Bitmap constructor throw.
                        m_bitmaps.Add(type, new System.Drawing.Bitmap(instrumentUIAssembly.GetManifestResourceStream(string.Format("TelbeRen.ValiFrame.UserInterface.{0}.bmp", type))));
                    }
                }
                return m_bitmaps;
            }
        }
        public static ImageList BitmapsAsImageList
        {
            get
            {
                if (m_bitmapsAsImageList == null)
                {
                    m_bitmapsAsImageList = new ImageList();
                    // Adds the images in Enum.GetValues order, which is sorted by underlying
                    // value, so an image's ImageList index is the position of its enum value in
                    // that order, not necessarily the value itself.
                    foreach (UIBitmapType type in System.Enum.GetValues(typeof(UIBitmapType)))
                    {
                        m_bitmapsAsImageList.Images.Add((System.Drawing.Bitmap)Bitmaps[type]);
                    }
                }
                return m_bitmapsAsImageList;
            }
        }
    }
}
