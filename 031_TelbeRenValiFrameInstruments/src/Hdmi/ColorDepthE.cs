/*
 * Each member's value equals the number in its name, so casting gives 24, 30, 36 or 48;
 * default(ColorDepthE) is 0, which matches no member.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public enum ColorDepthE {
		_24_bit = 24,
		_30_bit = 30,
		_36_bit = 36,
		_48_bit = 48
	}
}
