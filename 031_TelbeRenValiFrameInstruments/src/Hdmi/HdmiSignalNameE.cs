/*
 * Clk is 0, and each data signal's value is one more than its digit, so D2 is 3.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public enum HdmiSignalNameE {
		Clk = 0,
		D0 = 1,
		D1 = 2,
		D2 = 3
	}
}
