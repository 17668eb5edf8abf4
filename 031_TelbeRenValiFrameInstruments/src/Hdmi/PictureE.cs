/*
 * Members are numbered 0 to 3, so a zeroed value is single.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public enum PictureE {
		single, left, right, activeBlanking
	}
}
