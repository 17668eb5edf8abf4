/*
 * Loads every UIIconType icon from the assembly's embedded .ico resources, each named after its
 * enum member, and caches them statically. Icons maps each enum value to its Icon.
 * IconsAsImageList builds its list from Icons, loading the icons first if needed.
 */
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
    public class VFUIIconCollection
    {
        static Hashtable m_icons = null;
        static ImageList m_iconsAsImageList = null;

        public static Hashtable Icons
        {
            get
            {
                // Filled on first access only; VFSequenceResultDialog indexes this table with the
                // passed and failed values to pick its row icons.
                if (m_icons == null)
                {
                    m_icons = new Hashtable();
                    Assembly instrumentUIAssembly = Assembly.GetAssembly(typeof(VFUIIconCollection));
                    foreach (UIIconType type in System.Enum.GetValues(typeof(UIIconType)))
                    {
                        m_icons.Add(type, new System.Drawing.Icon(instrumentUIAssembly.GetManifestResourceStream(string.Format("TelbeRen.ValiFrame.UserInterface.{0}.ico", type))));
                    }
                }
                return m_icons;
            }
        }

        public static ImageList IconsAsImageList
        {
            get
            {
                if (m_iconsAsImageList == null)
                {
                    m_iconsAsImageList = new ImageList();
                    foreach (UIIconType type in System.Enum.GetValues(typeof(UIIconType)))
                    {
                        // Same ordering as the bitmap list: each index follows the Enum.GetValues
                        // order of UIIconType.
                        m_iconsAsImageList.Images.Add((System.Drawing.Icon)Icons[type]);
                    }
                }
                return m_iconsAsImageList;
            }
        }
    }
}
