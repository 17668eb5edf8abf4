/*
 * Each colour-space name joins a sampling form (4:4:4, 4:2:2 or 4:2:0), a 601 or 709 matrix where
 * one applies, and full or limited range. Values are implicit, 0 to 20 in declaration order, so a
 * zeroed value is RGB_full_range.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi 
{
	public enum ColorSpaceE {
		RGB_full_range,
		RGB_limited_range,
		YCbCr422_709_limited_range,
		YCbCr444_709_limited_range,
		YCbCr422_601_limited_range,
		YCbCr444_601_limited_range,
		xvYCbCr444_709_limited_range,
		xvYCbCr444_601_limited_range,
		YCbCr422_709_full_range,
		YCbCr444_709_full_range,
		YCbCr422_601_full_range,
		YCbCr444_601_full_range,
		xvYCbCr444_709_full_range,
		xvYCbCr444_601_full_range,
		sYCbCr_601_full_range,
		AdobeYCbCr_601_full_range,
		AdobeRGB_full_range,
		/// <summary>
		/// The 4:2:0 members come after all the others and take values 17 to 20, so the numbers of
		/// the earlier members are unchanged by them.
		/// </summary>
		YCbCr420_601_full_range,
		YCbCr420_601_limited_range,
		YCbCr420_709_full_range,
		YCbCr420_709_limited_range,
	}
}
