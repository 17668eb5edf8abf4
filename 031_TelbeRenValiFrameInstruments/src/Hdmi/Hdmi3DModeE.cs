/*
 * _2D is set to 0xA while FramePacking restarts at 0, so a default value is FramePacking, the
 * later members run 1 to 9, and Reserverd0111 is 7.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public enum Hdmi3DModeE {
		_2D=0xA,
		FramePacking=0x0,
		FieldAlternative,
		LineAlternative,
		SideBySide_Full,
		L_Depth,
		L_Depth_G_GDepth,
		TopBottom,
		Reserverd0111,
		SideBySide_Half,
		Reserved
	}
}
