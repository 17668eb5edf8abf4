/*
 * Defines rotation choices numbered 0 to 3, mirror choices numbered 0, 2 and 3, and a
 * change-handler signature taking a sender and EventArgs.
 */
#region Usings
using System;
using TelbeRen.ValiFrame.Base.Drawing;
using TelbeRen.ValiFrame.Log2;
using DataFormats = System.Windows.Forms.DataFormats;
#endregion

namespace TelbeRen.ValiFrame.Base.Drawing
{
	public enum VFRotateAction
	{
		DontRotate = 0,
		TiltRight = 1,
		Rotate180 = 2,
		TiltLeft = 3,
	}

	public enum VFMirrorAction
	{
		DontMirror = 0,
		MirrorLeftRight = 2,
		MirrorTopBottom = 3,
	}


	public delegate void ChangedEventHandler(object sender, EventArgs e);
}
