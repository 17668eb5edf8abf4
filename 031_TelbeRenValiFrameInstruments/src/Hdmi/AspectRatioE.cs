/*
 * Names five aspect ratios, numbered 0 to 4 in declaration order, so A4_3 is the default value.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi{
	public enum AspectRatioE {
		A4_3,
		A16_9,
		A21_9,
		A64_27,
		A256_135
	}
}
