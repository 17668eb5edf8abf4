/*
 * Null through GamutMetaData run from 0x00 to 0x0A; VendorSpecific restarts the count at 0x81, so
 * MpegInfo is 0x85.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public enum DataPacketE {
		Null = 0x00,
		AudioClock,
		AudioSample,
		GeneralControl,
		ACP,
		ISRC1,
		ISRC2,
		OneBitAudio,
		DST,
		HBR,
		GamutMetaData,
		VendorSpecific = 0x81,
		AviInfo,
		SPD,
		AudioInfo,
		MpegInfo,
		/// <summary>
		/// Arbitrary and NotDefined are above 0xFF, so neither can equal any one-byte code above.
		/// </summary>
		Arbitrary = 0xffe,
		NotDefined = 0xfff
	
	}
}
