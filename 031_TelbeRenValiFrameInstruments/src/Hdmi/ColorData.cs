/*
 * Holds three integer components; as a struct it is copied on assignment, and a default instance
 * has all three at zero.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public struct ColorData {
		
		public int d0;
		public int d1;
		public int d2;
	}	
}
