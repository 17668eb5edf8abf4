/*
 * Picks one of three colour channels; Red is 0, so a zeroed value selects Red.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public enum ColorChannelE {
		Red,
		Green,
		Blue
	}
}
