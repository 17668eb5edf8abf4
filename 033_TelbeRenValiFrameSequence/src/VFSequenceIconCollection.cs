using System;
using System.Collections;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Sequence
{
	/// <summary>
	/// This class handles all icons references by the valiframe framework. Access them as follows...
	/// 
	/// To obtain a hashtable which references the icons based on their status, just call the Icons property
	/// (see below)
	/// 
	/// To obtain a reference to the imagelist associated with the icons, just call IconsAsImageList. The images
	/// can then be indexed by enumeration of the iconTypes
	/// 
	/// </summary>
	public class VFSequenceIconCollection
	{
		private static Hashtable m_icons;
		private static ImageList m_iconsAsImageList;
		private static bool m_firstAccess = true;

		/// <summary>
		/// Obtain a hashtable of the icons together with their references. Since the icon is the value and the
		/// enumeration of icons is the reference, this returns only enumerator references... icon purposes are
		/// defined in the SequenceIconType enumeration..
		/// </summary>
		public static Hashtable Icons
		{
			get
			{
				// The cache is static and filled on first access; two threads entering at once can
				// both build it, and the second Add of a key throws.
				if (m_firstAccess)
				{
					m_icons = new Hashtable();
					Assembly a = Assembly.GetAssembly(typeof(VFSequenceIconCollection));
					foreach (SequenceIconType iconType in Enum.GetValues(typeof(SequenceIconType)))
					{
						// Every enum member needs an embedded resource named
						// "TelbeRen.ValiFrame.Sequence.<member>.ico"; a missing one gives a null
						// stream, and the Icon constructor then throws.
						m_icons.Add(iconType, new Icon(a.GetManifestResourceStream(string.Format("TelbeRen.ValiFrame.Sequence.{0}.ico", iconType))));
					}
					// Set only after all icons load, so a failure leaves the flag true and the
					// next access rebuilds from an empty table.
					m_firstAccess = false;
				}
				return m_icons;
			}
		}

		/// <summary>
		/// Obtain the same icons, but as an imagelist (mainly interesting when incorporating into treeviews)
		/// The references to the images are the enumerations of the types, ie. the respective uriconNamei
		/// </summary>
		public static ImageList IconsAsImageList
		{
			get
			{
				if (m_iconsAsImageList == null)
				{
					m_iconsAsImageList = new ImageList();
					foreach (SequenceIconType iconType in Enum.GetValues(typeof(SequenceIconType)))
					{
						// Images are added in enum value order, so the image index matches an icon
						// type's position in that order, which is its numeric value only if the
						// enum runs 0, 1, 2 without gaps.
						m_iconsAsImageList.Images.Add((Icon)Icons[iconType]);
					}
				}
				return m_iconsAsImageList;
			}
		}

	}
}
