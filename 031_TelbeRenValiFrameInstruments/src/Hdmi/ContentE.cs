/*
 * Content types numbered 0 to 4; NotSpecified comes first, so it is the default value.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public enum ContentE {
		NotSpecified,
		Graphics,
		Photo,
		Cinema,
		Game
	}
}
