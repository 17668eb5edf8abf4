using System;
using System.Drawing;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	/// <summary>
	/// Property-grid converter for VFDrawingObject.Size: text "width; height" and the expandable
	/// Width and Height entries, as System.Drawing.SizeFConverter provides them.
	/// </summary>
	public class VFSizeFConverter : SizeFConverter
	{
	}
}
