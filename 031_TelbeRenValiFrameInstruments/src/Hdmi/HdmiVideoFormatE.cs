/*
 * The values are fixed at 0, 1 and 2, so reordering the members leaves each number as it is.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	
	public enum HdmiVideoFormatE { 
		NoAdditionalFormat = 0,
		ExtraResolutionFormat = 1,
		_3DFormat = 2
	}
}
