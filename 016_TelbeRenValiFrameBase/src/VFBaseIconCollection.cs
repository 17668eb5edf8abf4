/*
 * Caches one drawn icon per BaseIconType. Icons fills a Hashtable keyed by the enum value on first
 * read, and IconsAsImageList adds those same Icon objects to an ImageList in Enum.GetValues order,
 * so an image index follows that order.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Draws every BaseIconType once, then serves the same cached objects. No icon files were
	/// shipped, so the icons are drawn in code.
	/// </summary>
	public class VFBaseIconCollection
	{
		static Hashtable m_icons = null;
		static ImageList m_iconsAsImageList = null;

		public static Hashtable Icons
		{
			get
			{
				// The table is built once; every later read returns the same table.
				if (m_icons == null)
				{
					m_icons = new Hashtable();
					m_icons.Add(BaseIconType.Eye, DrawEye());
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
					foreach (BaseIconType type in System.Enum.GetValues(typeof(BaseIconType)))
					{
						m_iconsAsImageList.Images.Add((Icon)Icons[type]);
					}
				}
				return m_iconsAsImageList;
			}
		}

		private static Icon DrawEye()
		{
			Bitmap bitmap = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.Transparent);
				// The white eye with its grey rim is drawn first, then the iris and the pupil,
				// each later ellipse painted over the earlier ones.
				g.FillEllipse(Brushes.White, 0, 3, 15, 9);
				g.DrawEllipse(Pens.DimGray, 0, 3, 15, 9);
				g.FillEllipse(Brushes.SteelBlue, 4, 3, 8, 9);
				g.FillEllipse(Brushes.Black, 6, 5, 4, 5);
			}
			return Icon.FromHandle(bitmap.GetHicon());
		}
	}
}
