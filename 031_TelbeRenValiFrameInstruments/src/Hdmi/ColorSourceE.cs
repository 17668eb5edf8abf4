/*
 * Pattern sources are numbered 0 to 13 in declaration order, so default(ColorSourceE) is
 * Parametric, not Default.
 */
namespace TelbeRen.ValiFrame.Instruments.Hdmi {
	public enum ColorSourceE {
		Parametric,
		Default,
		Bitmap,
		Function,
		Table,
		ColorBar,
		RangeMarker,
		ChessBoard,
		MultiformatColorBar,
		YCbCrTestImage,
		YCbCrTestColorBar7,
		YCbCrTestBlackWhite,
		AspectRatioTestImage,
		Mhl3AvLinkBistPrbs,
	}
}
