/*
 * Holds three integer components, as ColorData does, plus an integer Repetition; every field is
 * zero in a default instance.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public struct ColorTableData {

		public int D0;
		public int D1;
		public int D2;
		public int Repetition;

	}
}
