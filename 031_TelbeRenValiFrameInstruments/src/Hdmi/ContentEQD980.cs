/*
 * Has the same five content types in the same order as ContentE, so an int cast maps each member
 * to its counterpart.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public enum ContentEQD980 {
		NotSpecified,
		GRAPHICS,
		PHOTO,
		CINEMA,
		GAME
	}
}
