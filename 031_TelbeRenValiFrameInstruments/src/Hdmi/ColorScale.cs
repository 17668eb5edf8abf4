/*
 * Produces the red, green and blue level of each pixel in a video test frame. ColorSource chooses
 * where the levels come from: a loaded color table, bitmaps, color bars, ramps, a chessboard, grey
 * markers or shift-register sequences. Callers ask for one pixel at a time through a GetColor
 * overload, which divides x by PixelRepetition and then hands off to a pattern helper; the stereo
 * overload also picks variants for the left or right eye. The shift-register sources keep state
 * between calls, so each line should be requested from x = 0 upward. Tables are loaded from text
 * files, settings can be copied or serialized, and GetPreviewScreen renders an 8-bit strip through
 * the same GetColor path.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Globalization;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
	#region Public Enums

	/// <summary>
	/// Serialized through ISerializable, so only the keys written by GetObjectData survive a round
	/// trip.
	/// </summary>
	[Serializable()]
	public class ColorScale : ISerializable
	{
		/// <summary>
		/// Seed for the Mhl3AvBist register, loaded at x = 0 and before any replay of the sequence.
		/// </summary>
		const uint Mhl3AvBistLfsrSeed = 0x800000;

		/// <summary>
		/// Bits per channel, 8 by default; ColorDepth exposes three times this value.
		/// </summary>
		private int m_ColorDepth;
		/// <summary>
		/// Equals 2^m_ColorDepth − 1, e.g. 255 at 8 bits or 1023 at 10; every constructor and the
		/// ColorDepth setter set it together with m_ColorDepth.
		/// </summary>
		private int m_MaxColorValue;
		/// <summary>
		/// Per-channel parameters used by the fallback ramp at the end of GetColor and rescaled by
		/// ConvertParametricLimits when the depth changes.
		/// </summary>
		private ColorParameter m_Red;
		private ColorParameter m_Green;
		private ColorParameter m_Blue;
		/// <summary>
		/// Active frame size in pixels. Patterns divide the width by PixelRepetition before laying
		/// out bars or ramps, and the table, chessboard and YCbCr sources split rows by the height.
		/// </summary>
		private Int32 m_HResolution;
		private Int32 m_VResolution;
		public ColorSourceE ColorSource;
		/// <summary>
		/// Picture[0] is the image for the Bitmap source; the stereo GetColor reads Picture[1] for
		/// the right eye when present.
		/// </summary>
		public Bitmap[] Picture;
		/// <summary>
		/// Rows of color-table entries, each with three channel values and a repetition count; with
		/// more than one row, the vertical resolution is split evenly between them.
		/// </summary>
		private ColorTableData[][] m_ColorTableData;
		/// <summary>
		/// Read only by the stereo GetColor overload, where it selects the two-pass table search.
		/// </summary>
		public Boolean RawTableData;
		/// <summary>
		/// Each source pixel is sent this many times: GetColor divides x by it, so with 2, x = 0
		/// and 1 both map to source pixel 0. It is a divisor, so it must not be 0.
		/// </summary>
		public Int32 PixelRepetition = 1;
		/// <summary>
		/// State of the Function source, reset to 1 at x = 0 and advanced once on every
		/// GetColorFromFunction call.
		/// </summary>
		public uint m_ShiftRegister;
		/// <summary>
		/// Bar level as a percentage of full scale; 75 gives 191 at 8 bits (255 × 0.75, truncated).
		/// </summary>
		public int ColorBarIntensity = 75;
		/// <summary>
		/// Selects the width of the central band in GetColorForAspectRatioTestImage.
		/// </summary>
		public AspectRatioE AspectRatio;
		/// <summary>
		/// These three fields cache state for GetColorForMhl3AvBistPrbs: the register after the
		/// last word produced, that word's x, and whether the cache holds anything yet.
		/// </summary>
		private uint m_Mhl3AvBistLfsrState = 0;
		private int m_Mhl3AvBistLastIndex;
		private bool m_Mhl3AvBistInitialized = false;

		public ColorScale()
			: this(8)
		{
		}

		/// <summary>
		/// Takes bits per channel, not per pixel as ColorDepth does. It sets a 640 × 480 frame and
		/// gives all three channels the same ColorParameter values.
		/// </summary>
		public ColorScale(Int32 colorDepth)
		{
			m_ColorDepth = colorDepth;
			m_HResolution = 640;
			m_VResolution = 480;
			m_MaxColorValue = (Int32)Math.Pow(2, m_ColorDepth) - 1;
			SetEndToMax();
			m_Red = new ColorParameter(0, m_MaxColorValue, 0xFFFF);
			m_Green = new ColorParameter(0, m_MaxColorValue, 0xFFFF);
			m_Blue = new ColorParameter(0, m_MaxColorValue, 0xFFFF);
		}

		/// <summary>
		/// Copies another instance's settings. The depth goes through the ColorDepth setter, which
		/// also sets m_MaxColorValue. The new Picture array holds the same Bitmap objects. Each
		/// table row is a new array of struct entries, so editing the copy's table leaves the
		/// source untouched. The PRBS cache is not copied and starts empty.
		/// </summary>
		public ColorScale(ColorScale cs)
		{
			this.ColorDepth = cs.ColorDepth;
			this.m_Red = cs.Red;
			this.m_Green = cs.Green;
			this.m_Blue = cs.Blue;
			this.m_HResolution = cs.HResolution;
			this.m_VResolution = cs.VResolution;
			if (cs.Picture != null)
			{
				this.Picture = new Bitmap[cs.Picture.Length];
				cs.Picture.CopyTo(this.Picture, 0);
			}
			this.RawTableData = cs.RawTableData;
			this.ColorSource = cs.ColorSource;
			if (cs.m_ColorTableData != null)
			{
				this.m_ColorTableData = new ColorTableData[cs.m_ColorTableData.GetLength(0)][];
				for (int i = 0; i < cs.m_ColorTableData.GetLength(0); ++i)
				{
					this.m_ColorTableData[i] = new ColorTableData[cs.m_ColorTableData[i].Length];
					cs.m_ColorTableData[i].CopyTo(this.m_ColorTableData[i], 0);
				}
			}
			this.ColorBarIntensity = cs.ColorBarIntensity;
			this.PixelRepetition = cs.PixelRepetition;
			this.m_ShiftRegister = cs.m_ShiftRegister;
			this.AspectRatio = cs.AspectRatio;
		}

		/// <summary>
		/// Color Depth per color in bits.
		/// </summary>
		public Int32 ColorDepth
		{
			// Returns bits per pixel, so 8 bits per channel reads as 24.
			get
			{
				return m_ColorDepth * 3;
			}
			set
			{
				// Divides bits per pixel by 3 with integer division, so both 30 and 32 give 10
				// bits per channel.
				Int32 newColorDepth = value / 3;
				if (m_ColorDepth == newColorDepth) return;
				// Existing start, end and mask values are rescaled by 2^(new − old) so ramps keep
				// their relative position; going from 8 to 10 bits multiplies by 4, turning an end
				// value of 255 into 1020.
				Int32 depthShiftFactor = newColorDepth - m_ColorDepth;
				m_ColorDepth = newColorDepth;
				m_MaxColorValue = (Int32)Math.Pow(2, m_ColorDepth) - 1;
				ConvertParametricLimits(depthShiftFactor);
			}
		}

		/// <summary>
		/// Casts the bits-per-pixel value to ColorDepthE; the setter goes through ColorDepth and
		/// its rescaling.
		/// </summary>
		public ColorDepthE Depth
		{
			get
			{
				return (ColorDepthE)(m_ColorDepth * 3);
			}
			set
			{
				this.ColorDepth = (Int32)value;
			}
		}

		/// <summary>
		/// Multiplies each channel's start, end and mask by 2^shiftFactor and rounds with
		/// Math.Round, which sends halves to the even neighbour. A negative shift divides, e.g. −2
		/// gives a factor of 0.25. A mask of 0xFFFF scaled by 4 becomes 0x3FFFC, so its two low
		/// bits are cleared.
		/// </summary>
		private void ConvertParametricLimits(Int32 shiftFactor)
		{
			Double factor = Math.Pow(2, shiftFactor);
			m_Red.StartValue = (Int32)Math.Round(m_Red.StartValue * factor);
			m_Green.StartValue = (Int32)Math.Round(m_Green.StartValue * factor);
			m_Blue.StartValue = (Int32)Math.Round(m_Blue.StartValue * factor);
			m_Red.EndValue = (Int32)Math.Round(m_Red.EndValue * factor);
			m_Green.EndValue = (Int32)Math.Round(m_Green.EndValue * factor);
			m_Blue.EndValue = (Int32)Math.Round(m_Blue.EndValue * factor);
			m_Red.BitMask = (uint)Math.Round(m_Red.BitMask * factor);
			m_Green.BitMask = (uint)Math.Round(m_Green.BitMask * factor);
			m_Blue.BitMask = (uint)Math.Round(m_Blue.BitMask * factor);
		}

		public ColorParameter Red
		{
			get { return m_Red; }
			set { m_Red = value; }
		}

		public ColorParameter Green
		{
			get { return m_Green; }
			set { m_Green = value; }
		}

		public ColorParameter Blue
		{
			get { return m_Blue; }
			set { m_Blue = value; }
		}

		public Int32 HResolution
		{
			get { return m_HResolution; }
			set { m_HResolution = value; }
		}

		public Int32 VResolution
		{
			get { return m_VResolution; }
			set { m_VResolution = value; }
		}

		#region Access functions
		/// <summary>
		/// Converts the pixel to an 8-bit Color by shifting each channel right by m_ColorDepth − 8
		/// and keeping the low byte; at 10 bits, 1023 becomes 255.
		/// </summary>
		public Color GetColor(int x, int y)
		{
			Int32 r;
			Int32 g;
			Int32 b;
			GetColor(x, y, out r, out g, out b);
			Int32 d = m_ColorDepth - 8;
			r = (r >> d) & 0xFF;
			g = (g >> d) & 0xFF;
			b = (b >> d) & 0xFF;
			return Color.FromArgb(r, g, b);
		}

		/// <summary>
		/// Function source. It emits the current register as red (bits 16–23), green (8–15) and
		/// blue (0–7), then shifts it left with feedback. Starting from 1 at x = 0, blue runs 1, 2,
		/// 4, 8, 16 and then 33, once bit 4 feeds a 1 back in. Each call advances m_ShiftRegister,
		/// so a line repeats only if its calls come in order from x = 0.
		/// </summary>
		public void GetColorFromFunction(int x, out int red, out int green, out int blue)
		{
			if (x == 0)
				m_ShiftRegister = (byte)1;
			red = (((int)m_ShiftRegister) & 0xff0000) >> 16;
			green = (((int)m_ShiftRegister) & 0x00ff00) >> 8;
			blue = (int)m_ShiftRegister & 0xff;
			// The XOR of bits 22 and 4 becomes the new bit 0. Masking with 0x7FFFFF before the
			// shift drops bit 23, so the register never holds more than 24 bits.
			if (((m_ShiftRegister & 0x400000) != 0u) ^ (((m_ShiftRegister & 0x10) == 0) ? false : true))
				m_ShiftRegister = ((m_ShiftRegister & 0x7FFFFF) << 1) | 1u;
			else
				m_ShiftRegister = ((m_ShiftRegister & 0x7FFFFF) << 1);
		}

		/// <summary>
		/// Draws seven equal bars at ColorBarIntensity: white, yellow, cyan, green, magenta, red
		/// and blue. Each bar is HResolution / 7 / PixelRepetition wide, and leftover pixels join
		/// the last bar; at 1920 pixels the bars are 274 wide and blue spans x = 1644 to 1919. The
		/// y argument is unused.
		/// </summary>
		public void GetColorForColorBar7(int x, int y, out int red, out int green, out int blue)
		{
			double intensity = (double)ColorBarIntensity / 100.0;
			int stepWidth = m_HResolution / 7 / PixelRepetition;
			if (x < stepWidth)
			{
				red = (int)(m_MaxColorValue * intensity);
				blue = (int)(m_MaxColorValue * intensity);
				green = (int)(m_MaxColorValue * intensity);
			}
			else if (x < 2 * stepWidth)
			{
				red = (int)(m_MaxColorValue * intensity);
				blue = 0;
				green = (int)(m_MaxColorValue * intensity);
			}
			else if (x < 3 * stepWidth)
			{
				red = 0;
				blue = (int)(m_MaxColorValue * intensity);
				green = (int)(m_MaxColorValue * intensity);
			}
			else if (x < 4 * stepWidth)
			{
				red = 0;
				blue = 0;
				green = (int)(m_MaxColorValue * intensity);
			}
			else if (x < 5 * stepWidth)
			{
				red = (int)(m_MaxColorValue * intensity);
				blue = (int)(m_MaxColorValue * intensity);
				green = 0;
			}
			else if (x < 6 * stepWidth)
			{
				red = (int)(m_MaxColorValue * intensity);
				blue = 0;
				green = 0;
			}
			else
			{
				red = 0;
				blue = (int)(m_MaxColorValue * intensity);
				green = 0;
			}
		}
		/// <summary>
		/// Repeats an eight-pixel period at full scale, ignoring ColorBarIntensity. In even groups
		/// of four only the first pixel is white; in odd groups only the first is black. So x = 0
		/// is white, 1–3 black, 4 black and 5–7 white.
		/// </summary>
		public void GetColorFor4PixelBlackWhite(int x, int y, out int red, out int green, out int blue)
		{
			int iStepWidth1 = 4;
			int iStepWidth2 = (x / iStepWidth1) % 2;
			int iStepWidth3 = x % iStepWidth1;
			if (iStepWidth2 == 0)
			{
				if (iStepWidth3 == 0)
				{
					red = m_MaxColorValue;
					blue = m_MaxColorValue;
					green = m_MaxColorValue;
				}
				else
				{
					red = 0;
					blue = 0;
					green = 0;
				}
			}
			else
			{
				if (iStepWidth3 == 0)
				{
					red = 0;
					blue = 0;
					green = 0;
				}
				else
				{
					red = m_MaxColorValue;
					blue = m_MaxColorValue;
					green = m_MaxColorValue;
				}
			}
		}

		/// <summary>
		/// Splits the line into a centre band and two side bands. The centre width is hres / W × H
		/// for the AspectRatio, dividing first; the centre is black and the sides get the
		/// ColorBarIntensity level. For A16_9 at 1920 pixels, the centre is 1920 / 16 × 9 = 1080
		/// and each side is 420.
		/// </summary>
		public void GetColorForAspectRatioTestImage(int x, int y, out int red, out int green, out int blue)
		{
			var intensity = (double)ColorBarIntensity / 100.0;
			var hres = m_HResolution / PixelRepetition;
			int white_width = 0;
			// AspectRatio values not listed here leave the centre width at 0, so only x = hres / 2
			// comes out black.
			switch (AspectRatio)
			{
				case Hdmi.AspectRatioE.A16_9:
					white_width = hres / 16 * 9;
					break;
				case Hdmi.AspectRatioE.A21_9:
					white_width = (hres / 21) * 9;
					break;
				case Hdmi.AspectRatioE.A256_135:
					white_width = hres / 256 * 135;
					break;
				case Hdmi.AspectRatioE.A4_3:
					white_width = hres / 4 * 3;
					break;
				case Hdmi.AspectRatioE.A64_27:
					white_width = hres / 64 * 27;
					break;
			}

			var black_width = (hres - white_width) / 2;

			// The right-hand test is strict, so x = black_width + white_width still counts as
			// centre, making the black band one pixel wider than white_width.
			if (x < black_width || x > black_width + white_width)
			{
				red = (int)(m_MaxColorValue * intensity);
				blue = (int)(m_MaxColorValue * intensity);
				green = (int)(m_MaxColorValue * intensity);
			}
			else
			{
				red = 0;
				blue = 0;
				green = 0;
			}

		}

		/// <summary>
		/// Single-image lookup. It zeroes the outputs, converts x to source pixels and dispatches
		/// on ColorSource; the first matching branch wins. Any source not matched, including Table
		/// or Bitmap without loaded data, ends in the per-channel ramp at the bottom.
		/// </summary>
		public void GetColor(int x, int y, out int red, out int green, out int blue)
		{
			red = 0;
			green = 0;
			blue = 0;
			x = x / PixelRepetition;
			if (m_ColorTableData != null && this.ColorSource == ColorSourceE.Table)
			{
				int n = 0;
				int iCount = 0;
				// With several table rows, the row index is n = (y × rows + 1) / VResolution; with
				// 4 rows at 480 lines, y = 0–119 gives row 0 and y = 120 gives row 1.
				if (m_ColorTableData.GetLength(0) > 1)
					n = (y * m_ColorTableData.GetLength(0) + 1) / m_VResolution;
				// The first pass totals the row width. Entries with Repetition > 0 count that many
				// pixels; the others count one pixel each.
				for (int i = 0; i < m_ColorTableData[n].Length; i++)
				{
					if (m_ColorTableData[n][i].Repetition > 0)
					{
						iCount += m_ColorTableData[n][i].Repetition;
					}
					else
						iCount++;
				}
				// Lines wider than the row repeat it: entries of 3, 0 and 2 pixels total 6, so x =
				// 7 reads as x = 1. An empty row totals 0 and leaves the pixel black.
				if (iCount > 0 && x >= iCount)
					x = x % iCount;

				iCount = 0;
				// The second pass picks the first entry whose running total exceeds x; in the row
				// above, x = 3 passes a total of 3 after the first entry and is hit by the total
				// of 4 at the second.
				for (int i = 0; i < m_ColorTableData[n].Length; i++)
				{
					if (m_ColorTableData[n][i].Repetition > 0)
					{
						iCount += m_ColorTableData[n][i].Repetition;
					}
					else
						iCount++;
					if (iCount > x)
					{
						red = m_ColorTableData[n][i].D0;
						green = m_ColorTableData[n][i].D1;
						blue = m_ColorTableData[n][i].D2;
						break;
					}
				}
			}
			else if (Picture != null && Picture[0] != null && this.ColorSource == ColorSourceE.Bitmap)
			{
				// Only x wraps around the bitmap width; y is used as given. Channels are
				// multiplied by m_MaxColorValue / 255 in integer arithmetic, so at 10 bits the
				// factor is 4 and 255 becomes 1020.
				Color col = Picture[0].GetPixel(x % Picture[0].Width, y);
				red = col.R;
				green = col.G;
				blue = col.B;
				red = red * (m_MaxColorValue / 255);
				green = green * (m_MaxColorValue / 255);
				blue = blue * (m_MaxColorValue / 255);
			}
			else if (this.ColorSource == ColorSourceE.Function)
			{
				// Uses the same integer scaling as the bitmap branch, applied to the
				// shift-register bytes.
				GetColorFromFunction(x, out red, out green, out blue);
				red = red * (m_MaxColorValue / 255);
				green = green * (m_MaxColorValue / 255);
				blue = blue * (m_MaxColorValue / 255);
			}
			else if (this.ColorSource == ColorSourceE.MultiformatColorBar)
			{
				GetColorForMultiformatColorBar(x, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.ColorBar)
			{
				// Draws eight bars, each HResolution / 8 / PixelRepetition wide: the seven of
				// GetColorForColorBar7 in the same order, then black. Leftover pixels also come
				// out black.
				int stepWidth = m_HResolution / 8 / PixelRepetition;
				double intensity = (double)ColorBarIntensity / 100.0;
				if (x < stepWidth)
				{
					red = (int)(m_MaxColorValue * intensity);
					blue = (int)(m_MaxColorValue * intensity);
					green = (int)(m_MaxColorValue * intensity);
				}
				else if (x < 2 * stepWidth)
				{
					red = (int)(m_MaxColorValue * intensity);
					blue = 0;
					green = (int)(m_MaxColorValue * intensity);
				}
				else if (x < 3 * stepWidth)
				{
					red = 0;
					blue = (int)(m_MaxColorValue * intensity);
					green = (int)(m_MaxColorValue * intensity);
				}
				else if (x < 4 * stepWidth)
				{
					red = 0;
					blue = 0;
					green = (int)(m_MaxColorValue * intensity);
				}
				else if (x < 5 * stepWidth)
				{
					red = (int)(m_MaxColorValue * intensity);
					blue = (int)(m_MaxColorValue * intensity);
					green = 0;
				}
				else if (x < 6 * stepWidth)
				{
					red = (int)(m_MaxColorValue * intensity);
					blue = 0;
					green = 0;
				}
				else if (x < 7 * stepWidth)
				{
					red = 0;
					blue = (int)(m_MaxColorValue * intensity);
					green = 0;
				}
				else
				{
					red = 0;
					blue = 0;
					green = 0;
				}
			}
			else if (this.ColorSource == ColorSourceE.ChessBoard)
			{
				GetColorForChessboard(x, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.Default)
			{
				// Grey ramp. If the line is narrower than the value range, the ramp stretches 0 to
				// m_MaxColorValue across the line; at 12 bits on 1920 pixels it is 4095 / 1919 ×
				// x, reaching 4095 at x = 1919.
				if ((m_HResolution / PixelRepetition) < m_MaxColorValue)
				{
					red = (int)(((Double)m_MaxColorValue / (Double)((m_HResolution / PixelRepetition) - 1)) * x + (Double)0);
					green = (int)(((Double)m_MaxColorValue / (Double)((m_HResolution / PixelRepetition) - 1)) * x + (Double)0);
					blue = (int)(((Double)m_MaxColorValue / (Double)((m_HResolution / PixelRepetition) - 1)) * x + (Double)0);
				}
				else
				{
					// Otherwise each level gets one pixel and the ramp repeats every
					// m_MaxColorValue + 1 pixels; at 8 bits on 640 pixels, x = 300 gives 44.
					Int32 color = x % (m_MaxColorValue + 1);
					red = color;
					green = color;
					blue = color;
				}
			}
			else if (this.ColorSource == ColorSourceE.RangeMarker)
			{
				GetColorForRangeMarker(x, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.YCbCrTestImage)
			{
				// The top half of the frame shows the seven bars and the bottom half the
				// four-pixel pattern; the split is at VResolution / 2.
				int stepWidth = m_VResolution / 2;
				if (y < stepWidth)
					GetColorForColorBar7(x, y, out red, out green, out blue);
				else
					GetColorFor4PixelBlackWhite(x, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.YCbCrTestColorBar7)
			{
				GetColorForColorBar7(x, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.YCbCrTestBlackWhite)
			{
				GetColorFor4PixelBlackWhite(x, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.AspectRatioTestImage)
			{
				GetColorForAspectRatioTestImage(x, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.Mhl3AvLinkBistPrbs)
			{
				GetColorForMhl3AvBistPrbs(x, out red, out green, out blue);
			}
			else
			{
				// Fallback ramp. Each channel runs from StartValue at x = 0 to EndValue at the
				// last source pixel, truncated toward zero, and is then ANDed with the channel's
				// BitMask. Start 0 and end 255 over 640 pixels give 255 at x = 639, and a mask of
				// 0xFC turns that into 252.
				red = (Int32)(((Double)(m_Red.EndValue - m_Red.StartValue) / (Double)((m_HResolution / PixelRepetition) - 1)) * x + m_Red.StartValue);
				green = (Int32)(((Double)(m_Green.EndValue - m_Green.StartValue) / (Double)((m_HResolution / PixelRepetition) - 1)) * x + m_Green.StartValue);
				blue = (Int32)(((Double)(m_Blue.EndValue - m_Blue.StartValue) / (Double)((m_HResolution / PixelRepetition) - 1)) * x + m_Blue.StartValue);
				// unchecked lets masks above int.MaxValue convert to int without an overflow
				// exception in a checked build.
				unchecked
				{
					red = (red & (int)m_Red.BitMask);
					green = (green & (int)m_Green.BitMask);
					blue = (blue & (int)m_Blue.BitMask);
				}
			}
		}

		/// <summary>
		/// Stereo variant: pictureType selects the left or right eye, and activeBlanking returns
		/// black. Apart from the differences noted below, it follows the single-image overload.
		/// </summary>
		public void GetColor(int x, int y, PictureE pictureType, out int red, out int green, out int blue)
		{
			red = 0;
			green = 0;
			blue = 0;
			if (pictureType == (PictureE.activeBlanking))
				return;
			x = x / PixelRepetition;
			if (m_ColorTableData != null && this.ColorSource == ColorSourceE.Table)
			{
				int n = 0;
				int iCount = 0;
				if (m_ColorTableData.GetLength(0) > 1)
					n = (y * m_ColorTableData.GetLength(0) + 1) / m_VResolution;
				// Both table paths give an entry without a repetition count an equal share of the
				// line, width / PixelRepetition / entry count, instead of one pixel. Four such
				// entries on 640 pixels are 160 wide each, so x = 170 reads entry 1.
				if (RawTableData)
				{
					// Raw mode searches at most twice. If the first pass runs past the row without
					// a hit, x is wrapped by the row total and the search repeats, which then hits
					// once x is below a positive total.
					for (int j = 0; j < 2; j++)
					{
						iCount = 0;
						for (int i = 0; i < m_ColorTableData[n].Length; i++)
						{
							if (m_ColorTableData[n][i].Repetition > 0)
							{
								iCount += m_ColorTableData[n][i].Repetition;
							}
							else
								iCount += m_HResolution / PixelRepetition / m_ColorTableData[n].Length;
							if (iCount > x)
							{
								red = m_ColorTableData[n][i].D0;
								green = m_ColorTableData[n][i].D1;
								blue = m_ColorTableData[n][i].D2;
								return;
							}
						}
						x = x % iCount;
					}
				}
				else
				{
					// Non-raw mode totals the row first, wraps x, then searches, which picks the
					// same entry as the raw path.
					for (int i = 0; i < m_ColorTableData[n].Length; i++)
					{
						if (m_ColorTableData[n][i].Repetition > 0)
						{
							iCount += m_ColorTableData[n][i].Repetition;
						}
						else
							iCount += m_HResolution / PixelRepetition / m_ColorTableData[n].Length;
					}
					x = x % iCount;

					iCount = 0;
					for (int i = 0; i < m_ColorTableData[n].Length; i++)
					{
						if (m_ColorTableData[n][i].Repetition > 0)
						{
							iCount += m_ColorTableData[n][i].Repetition;
						}
						else
							iCount += m_HResolution / PixelRepetition / m_ColorTableData[n].Length;
						if (iCount > x)
						{
							red = m_ColorTableData[n][i].D0;
							green = m_ColorTableData[n][i].D1;
							blue = m_ColorTableData[n][i].D2;
							break;
						}
					}
				}
			}
			else if (Picture != null && Picture[0] != null && this.ColorSource == ColorSourceE.Bitmap)
			{
				Color col;
				// The right eye reads Picture[1] when the array has a second image; otherwise both
				// eyes read Picture[0]. Here both x and y wrap around the bitmap size.
				if (pictureType == PictureE.right && Picture.Length > 1)
					col = Picture[1].GetPixel(x % Picture[1].Width, y % Picture[1].Height);
				else
					col = Picture[0].GetPixel(x % Picture[0].Width, y % Picture[0].Height);
				// Scales by (m_MaxColorValue + 1) / 256, which is 4 at 10 bits, so 255 becomes
				// 1020.
				int dstcolorpercolor = (m_MaxColorValue + 1) / 256;
				red = col.R * dstcolorpercolor;
				green = col.G * dstcolorpercolor;
				blue = col.B * dstcolorpercolor;
			}
			else if (this.ColorSource == ColorSourceE.Function)
			{
				// Unlike the single-image overload, this branch does not scale the shift-register
				// bytes to the channel depth.
				GetColorFromFunction(x, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.MultiformatColorBar)
			{
				GetColorForMultiformatColorBar(x, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.ColorBar)
			{
				// Same eight bars, but near some bar boundaries each eye turns a strip into the
				// neighbouring bar's color or black. The strip widths differ between the eyes and
				// are fixed fractions of the source width: at 1920 pixels, blueEdge is about 78.5,
				// greenEdge 52.4, tealEdge 45.8 and yellowEdge 19.6.
				int stepWidth = m_HResolution / PixelRepetition / 8;
				double intensity = (double)ColorBarIntensity / 100.0;
				double tealEdge = 2.3863636363636367 * m_HResolution / PixelRepetition / 100.0;
				double blueEdge = 4.09090909090909 * m_HResolution / PixelRepetition / 100.0;
				double yellowEdge = 1.0227272727272734 * m_HResolution / PixelRepetition / 100.0;
				double greenEdge = 2.7272727272727266 * m_HResolution / PixelRepetition / 100.0;
				if (x < stepWidth)
				{
					red = (int)(m_MaxColorValue * intensity);
					blue = (int)(m_MaxColorValue * intensity);
					green = (int)(m_MaxColorValue * intensity);
				}
				else if (x < 2 * stepWidth)
				{
					// In the yellow bar, the last blueEdge pixels (right eye) or greenEdge pixels
					// (left eye) turn cyan.
					if (pictureType == PictureE.right && x > 2 * stepWidth - blueEdge)
					{
						red = 0;
						blue = (int)(m_MaxColorValue * intensity);
						green = (int)(m_MaxColorValue * intensity);
					}
					else if (pictureType == PictureE.left && x > 2 * stepWidth - greenEdge)
					{
						red = 0;
						blue = (int)(m_MaxColorValue * intensity);
						green = (int)(m_MaxColorValue * intensity);
					}
					else
					{
						red = (int)(m_MaxColorValue * intensity);
						blue = 0;
						green = (int)(m_MaxColorValue * intensity);
					}
				}
				else if (x < 3 * stepWidth)
				{
					// In the cyan bar, the last tealEdge pixels (right eye) or yellowEdge pixels
					// (left eye) turn black.
					if (pictureType == PictureE.right && x > 3 * stepWidth - tealEdge)
					{
						red = 0;
						blue = 0;
						green = 0;
					}
					else if (pictureType == PictureE.left && x > 3 * stepWidth - yellowEdge)
					{
						red = 0;
						blue = 0;
						green = 0;
					}
					else
					{
						red = 0;
						blue = (int)(m_MaxColorValue * intensity);
						green = (int)(m_MaxColorValue * intensity);
					}
				}
				else if (x < 4 * stepWidth)
				{
					red = 0;
					blue = 0;
					green = (int)(m_MaxColorValue * intensity);
				}
				else if (x < 5 * stepWidth)
				{
					red = (int)(m_MaxColorValue * intensity);
					blue = (int)(m_MaxColorValue * intensity);
					green = 0;
				}
				else if (x < 6 * stepWidth)
				{
					// In the red bar, the first yellowEdge pixels (right eye) or tealEdge pixels
					// (left eye) are black.
					if (pictureType == PictureE.right && x < 5 * stepWidth + yellowEdge)
					{
						red = 0;
						blue = 0;
						green = 0;
					}
					else if (pictureType == PictureE.left && x < 5 * stepWidth + tealEdge)
					{
						red = 0;
						blue = 0;
						green = 0;
					}
					else
					{
						red = (int)(m_MaxColorValue * intensity);
						blue = 0;
						green = 0;
					}
				}
				else if (x < 7 * stepWidth)
				{
					// In the blue bar, the first blueEdge pixels (left eye) or greenEdge pixels
					// (right eye) stay red.
					if (pictureType == PictureE.left && x < 6 * stepWidth + blueEdge)
					{
						red = (int)(m_MaxColorValue * intensity);
						blue = 0;
						green = 0;
					}
					else if (pictureType == PictureE.right && x < 6 * stepWidth + greenEdge)
					{
						red = (int)(m_MaxColorValue * intensity);
						blue = 0;
						green = 0;
					}
					else
					{
						red = 0;
						blue = (int)(m_MaxColorValue * intensity);
						green = 0;
					}
				}
				else
				{
					red = 0;
					blue = 0;
					green = 0;
				}
			}
			else if (this.ColorSource == ColorSourceE.Default)
			{
				// The left eye runs the grey ramp backwards by replacing x with width − x.
				if (pictureType == PictureE.left)
				{
					x = (m_HResolution / PixelRepetition) - x;
				}
				if ((m_HResolution / PixelRepetition) < m_MaxColorValue)
				{
					red = (int)(((Double)m_MaxColorValue / (Double)((m_HResolution / PixelRepetition) - 1)) * x + (Double)0);
					green = (int)(((Double)m_MaxColorValue / (Double)((m_HResolution / PixelRepetition) - 1)) * x + (Double)0);
					blue = (int)(((Double)m_MaxColorValue / (Double)((m_HResolution / PixelRepetition) - 1)) * x + (Double)0);
				}
				else
				{
					Int32 color = x % (m_MaxColorValue + 1);
					red = color;
					green = color;
					blue = color;
				}
			}
			else if (this.ColorSource == ColorSourceE.RangeMarker)
			{
				GetColorForRangeMarker(x, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.ChessBoard)
			{
				GetColorForChessboard(x, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.YCbCrTestImage)
			{
				// Multiplies x back by PixelRepetition because the single-image overload divides
				// it again; that overload then picks bars or the four-pixel pattern by y.
				GetColor(x * PixelRepetition, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.YCbCrTestColorBar7)
			{
				GetColorForColorBar7(x, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.YCbCrTestBlackWhite)
			{
				GetColorFor4PixelBlackWhite(x, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.AspectRatioTestImage)
			{
				GetColorForAspectRatioTestImage(x, y, out red, out green, out blue);
			}
			else if (this.ColorSource == ColorSourceE.Mhl3AvLinkBistPrbs)
			{
				GetColorForMhl3AvBistPrbs(x, out red, out green, out blue);
			}
			else
			{
				red = (Int32)(((Double)(m_Red.EndValue - m_Red.StartValue) / (Double)((m_HResolution / PixelRepetition) - 1)) * x + m_Red.StartValue);
				green = (Int32)(((Double)(m_Green.EndValue - m_Green.StartValue) / (Double)((m_HResolution / PixelRepetition) - 1)) * x + m_Green.StartValue);
				blue = (Int32)(((Double)(m_Blue.EndValue - m_Blue.StartValue) / (Double)((m_HResolution / PixelRepetition) - 1)) * x + m_Blue.StartValue);
				unchecked
				{
					red = (red & (int)m_Red.BitMask);
					green = (green & (int)m_Green.BitMask);
					blue = (blue & (int)m_Blue.BitMask);
				}
			}
		}
		#endregion

		/// <summary>
		/// Sets every channel's end value to the current maximum, so the fallback ramp reaches full
		/// scale.
		/// </summary>
		public void SetEndToMax()
		{
			m_Red.EndValue = m_MaxColorValue;
			m_Green.EndValue = m_MaxColorValue;
			m_Blue.EndValue = m_MaxColorValue;
		}

		/// <summary>
		/// Does the same for one channel; ColorChannelE values other than Red, Green and Blue
		/// change nothing.
		/// </summary>
		public void SetEndToMax(ColorChannelE color)
		{
			switch (color)
			{
				case ColorChannelE.Red:
					m_Red.EndValue = m_MaxColorValue;

					break;
				case ColorChannelE.Green:
					m_Green.EndValue = m_MaxColorValue;
					break;
				case ColorChannelE.Blue:
					m_Blue.EndValue = m_MaxColorValue;
					break;
			}
		}

		/// <summary>
		/// Loads m_ColorTableData from a text file, one record per line. Fields split at every
		/// comma, semicolon or space, so two separators in a row leave an empty field that fails
		/// the format checks. A file whose name ends in "par" gives one table row per line; any
		/// other file gives a single row. The table is replaced only after the whole file parses;
		/// on an error the reader is closed, the exception is rethrown and the old table stays.
		/// </summary>
		public void LoadColorTableData(String filename)
		{
			FileInfo fi = new FileInfo(filename);
			TextReader reader = fi.OpenText();
			String s;
			List<ColorTableData> ctdList = new List<ColorTableData>();
			ctdList.Clear();
			Int32 iLineNo = 0;
			if (filename.EndsWith("par"))
			{
				List<ColorTableData[]> ctddList = new List<ColorTableData[]>();
				while ((s = reader.ReadLine()) != null)
				{
					iLineNo++;
					String[] values = s.Split(new Char[] { ',', ';', ' ' });
					ctdList.Clear();
					try
					{
						// Fields come in pairs of hex color and decimal repeat count, so every
						// line needs an even number of fields.
						for (int i = 0; i < values.Length; i = i + 2)
						{
							String h = values[i];
							int color_repeat = Int32.Parse(values[i + 1]);
							ColorTableData ctd;
							// Six hex digits give 8-bit channels and nine give 12-bit: "FF8000"
							// yields 255, 128, 0 and "FFF800000" yields 4095, 2048, 0. Values are
							// stored as parsed, without conversion to m_ColorDepth.
							if (h.Length == 6)
							{
								ctd.D0 = Int32.Parse(values[i].Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
								ctd.D1 = Int32.Parse(values[i].Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
								ctd.D2 = Int32.Parse(values[i].Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
							}
							else if (h.Length == 9)
							{
								ctd.D0 = Int32.Parse(values[i].Substring(0, 3), System.Globalization.NumberStyles.HexNumber);
								ctd.D1 = Int32.Parse(values[i].Substring(3, 3), System.Globalization.NumberStyles.HexNumber);
								ctd.D2 = Int32.Parse(values[i].Substring(6, 3), System.Globalization.NumberStyles.HexNumber);
							}
							else
								throw (new Exception("Wrong table format. Need Hex color values either 8bit/color or 12bit/color."));
							ctd.Repetition = color_repeat;
							ctdList.Add(ctd);
						}
						ColorTableData[] ctdd = ctdList.ToArray();
						ctddList.Add(ctdd);
					}
					catch (Exception e)
					{
						reader.Close();
						throw (e);
					}
				}
				reader.Close();
				m_ColorTableData = ctddList.ToArray();
			}
			else
			{
				while ((s = reader.ReadLine()) != null)
				{
					iLineNo++;
					String[] values = s.Split(new Char[] { ',', ';', ' ' });
					try
					{
						// Each line needs exactly five fields: three decimal channel values, a
						// repetition count and a flag. Only lines whose flag is exactly "1" are
						// kept; the others are checked for field count only.
						if (values.Length != 5)
							throw (new Exception("Wrong table format."));
						if (values[4] == "1")
						{
							ColorTableData ctd;
							ctd.D0 = Int32.Parse(values[0]);
							ctd.D1 = Int32.Parse(values[1]);
							ctd.D2 = Int32.Parse(values[2]);
							ctd.Repetition = Int32.Parse(values[3]);
							ctdList.Add(ctd);
						}
					}
					catch (Exception e)
					{
						reader.Close();
						throw (e);
					}
				}

				reader.Close();
				m_ColorTableData = new ColorTableData[1][];
				m_ColorTableData[0] = ctdList.ToArray();
			}
		}

		/// <summary>
		/// Renders an 8-bit preview strip HResolution wide and 75 rows high, pixel by pixel through
		/// GetColor(x, y). Because x runs over output pixels, PixelRepetition still applies. Each
		/// row is scanned from x = 0, which keeps the stateful sources in order.
		/// </summary>
		public Bitmap GetPreviewScreen()
		{
			Bitmap b = new Bitmap(m_HResolution, 75);
			if (this.ColorSource == ColorSourceE.YCbCrTestImage)
			{
				for (int y = 0; y < b.Height; y++)
				{
					for (int x = 0; x < b.Width; x++)
					{
						if (y < (b.Height / 2))
							b.SetPixel(x, y, this.GetColor(x, y));
						else
							b.SetPixel(x, y, this.GetColor(x, (m_VResolution / 2) - (b.Height / 2) + y));
					}
				}
			}
			else
			{
				for (int y = 0; y < b.Height; y++)
				{
					for (int x = 0; x < b.Width; x++)
					{
						b.SetPixel(x, y, this.GetColor(x, y));
					}
				}
			}
			return b;
		}
		#region Serialization

		/// <summary>
		/// Restores the depth, source, channel parameters, resolution, RawTableData and any saved
		/// table. Picture, PixelRepetition, ColorBarIntensity, AspectRatio and the shift registers
		/// are not in the stream, so they keep their field initializers (PixelRepetition 1,
		/// ColorBarIntensity 75) or type defaults.
		/// </summary>
		protected ColorScale(SerializationInfo info, StreamingContext context)
		{
			m_ColorDepth = info.GetInt32("ColorDepth");
			m_MaxColorValue = (Int32)Math.Pow(2, m_ColorDepth) - 1;
			// ColorSource is stored by enum name, so renaming a ColorSourceE member makes
			// Enum.Parse reject data saved earlier.
			ColorSource = (ColorSourceE)Enum.Parse(typeof(ColorSourceE), info.GetString("ColorSource"));
			m_Red.BitMask = info.GetUInt32("RedBitMask");
			m_Red.StartValue = info.GetInt32("RedStart");
			m_Red.EndValue = info.GetInt32("RedEnd");
			m_Green.BitMask = info.GetUInt32("GreenBitMask");
			m_Green.StartValue = info.GetInt32("GreenStart");
			m_Green.EndValue = info.GetInt32("GreenEnd");
			m_Blue.BitMask = info.GetUInt32("BlueBitMask");
			m_Blue.StartValue = info.GetInt32("BlueStart");
			m_Blue.EndValue = info.GetInt32("BlueEnd");
			this.HResolution = info.GetInt32("HResolution");
			this.VResolution = info.GetInt32("VResolution");
			this.RawTableData = info.GetBoolean("RawTableData");
			// The count entry only signals whether a table follows; the rows come back as one
			// jagged array.
			int iCount = info.GetInt32("ColorTableDataCount");
			if (iCount > 0)
				m_ColorTableData = info.GetValue("ColorTableData", typeof(ColorTableData[][])) as ColorTableData[][];
		}

		/// <summary>
		/// Writes the keys the constructor reads back. The depth is stored per channel as its
		/// decimal string and read back with GetInt32.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("ColorDepth", m_ColorDepth.ToString());
			info.AddValue("ColorSource", this.ColorSource.ToString());
			info.AddValue("RedBitMask", m_Red.BitMask);
			info.AddValue("RedStart", m_Red.StartValue);
			info.AddValue("RedEnd", m_Red.EndValue);
			info.AddValue("GreenBitMask", m_Green.BitMask);
			info.AddValue("GreenStart", m_Green.StartValue);
			info.AddValue("GreenEnd", m_Green.EndValue);
			info.AddValue("BlueBitMask", m_Blue.BitMask);
			info.AddValue("BlueStart", m_Blue.StartValue);
			info.AddValue("BlueEnd", m_Blue.EndValue);
			info.AddValue("HResolution", this.HResolution);
			info.AddValue("VResolution", this.VResolution);
			info.AddValue("RawTableData", this.RawTableData);
			// ColorTableDataCount is the number of rows, or 0 when no table is loaded.
			if (m_ColorTableData != null)
			{
				info.AddValue("ColorTableDataCount", m_ColorTableData.Length);
				info.AddValue("ColorTableData", m_ColorTableData);
			}
			else
				info.AddValue("ColorTableDataCount", 0);
		}

		/// <summary>
		/// Builds a banded test frame from the source width and VResolution. Rows split at 7/12,
		/// 8/12 and 9/12 of the height (630, 720 and 810 at 1080 lines). Columns keep a 1/8 border
		/// on each side, with 6/56-wide bars between 7/56 and 49/56. The top band has 40% grey
		/// borders around 75% white, yellow, cyan, green, magenta, red and blue; the next has full
		/// cyan, 75% white and full blue; the third full yellow, a grey ramp and full red; the
		/// bottom mixes black, full white and 15%, 2% and 4% greys.
		/// </summary>
		protected void GetColorForMultiformatColorBar(int x, int y, out int red, out int green, out int blue)
		{
			const double luma075 = 0.75;
			const double luma015 = 0.15;
			const double luma002 = 0.02;
			const double luma004 = 0.04;
			const double luma040 = 0.40;

			// At 8 bits the levels truncate to 102 (40%), 191 (75%), 38 (15%), 5 (2%) and 10 (4%).
			int maxLuminance = m_MaxColorValue;
			int stepWidth = m_HResolution / PixelRepetition;
			int stepHeight = m_VResolution;

			if (y < 7 * stepHeight / 12)
			{
				if (x < stepWidth / 8)
					red = green = blue = (int)(maxLuminance * luma040);
				else if (x < 13 * stepWidth / 56)
					red = green = blue = (int)(maxLuminance * luma075);
				else if (x < 19 * stepWidth / 56)
				{
					red = (int)(maxLuminance * luma075);
					green = (int)(maxLuminance * luma075);
					blue = 0;
				}
				else if (x < 25 * stepWidth / 56)
				{
					red = 0;
					green = (int)(maxLuminance * luma075);
					blue = (int)(maxLuminance * luma075);
				}
				else if (x < 31 * stepWidth / 56)
				{
					red = 0;
					green = (int)(maxLuminance * luma075);
					blue = 0;
				}
				else if (x < 37 * stepWidth / 56)
				{
					red = (int)(maxLuminance * luma075);
					green = 0;
					blue = (int)(maxLuminance * luma075);
				}
				else if (x < 43 * stepWidth / 56)
				{
					red = (int)(maxLuminance * luma075);
					green = 0;
					blue = 0;
				}
				else if (x < 7 * stepWidth / 8)
				{
					red = 0;
					green = 0;
					blue = (int)(maxLuminance * luma075);
				}
				else
					red = green = blue = (int)(maxLuminance * luma040);
			}
			else if (y < 8 * stepHeight / 12)
			{
				if (x < stepWidth / 8)
				{
					red = 0;
					green = maxLuminance;
					blue = maxLuminance;
				}
				else if (x < 13 * stepWidth / 56)
					red = green = blue = (int)(maxLuminance * luma075);
				else if (x < 7 * stepWidth / 8)
					red = green = blue = (int)(maxLuminance * luma075);
				else
				{
					red = 0;
					green = 0;
					blue = maxLuminance;
				}
			}
			else if (y < 9 * stepHeight / 12)
			{
				if (x < stepWidth / 8)
				{
					red = maxLuminance;
					green = maxLuminance;
					blue = 0;
				}
				else if (x < 7 * stepWidth / 8)
				{
					// The ramp rises from 0 at x = width / 8 to full scale at x = width / 8 + 0.75
					// × width − 1 and is clamped to [0, 1]; at 1920 pixels it runs from x = 240 to
					// 1679.
					double ramp = (x - stepWidth / 8) / (0.75 * stepWidth - 1.0);
					if (ramp < 0.0)
						ramp = 0.0;
					if (ramp > 1.0)
						ramp = 1.0;
					red = green = blue = (int)(maxLuminance * ramp);
				}
				else
				{
					red = maxLuminance;
					green = 0;
					blue = 0;
				}
			}
			else
			{
				if (x < stepWidth / 8)
					red = green = blue = (int)(maxLuminance * luma015);
				else if (x < 2 * stepWidth / 7)
					red = green = blue = 0;
				else if (x < stepWidth / 2)
					red = green = blue = maxLuminance;
				else if (x < 33 * stepWidth / 56)
					red = green = blue = 0;
				else if (x < 5 * stepWidth / 8)
					red = green = blue = 0;
				else if (x < 37 * stepWidth / 56)
					red = green = blue = 0;
				else if (x < 39 * stepWidth / 56)
					red = green = blue = (int)(maxLuminance * luma002);
				else if (x < 41 * stepWidth / 56)
					red = green = blue = 0;
				else if (x < 43 * stepWidth / 56)
					red = green = blue = (int)(maxLuminance * luma004);
				else if (x < 7 * stepWidth / 8)
					red = green = blue = 0;
				else
					red = green = blue = (int)(maxLuminance * luma015);
			}
		}

		/// <summary>
		/// Draws eight columns by six rows over the source width and VResolution. A square is white
		/// when column + row is even, so the top-left square is white. At 640 × 480, x = 100, y =
		/// 100 falls in column 1, row 1, which is white.
		/// </summary>
		private void GetColorForChessboard(int x, int y, out int red, out int green, out int blue)
		{
			const int maxNoOfRect = 8;
			int stepWidth = m_HResolution / PixelRepetition;
			int stepHeight = m_VResolution;
			if (((x * maxNoOfRect / stepWidth) + (y * 6 / stepHeight)) % 2 == 0)
			{
				red = m_MaxColorValue;
				blue = m_MaxColorValue;
				green = m_MaxColorValue;
			}
			else
			{
				red = 0;
				blue = 0;
				green = 0;
			}
		}

		/// <summary>
		/// Grey steps laid out in fifteenths of the width: mid grey for the first 3/15, then the
		/// 16, 0 and 16 levels, 3/15 of mid grey, the 235, full and 235 levels, and mid grey to the
		/// end. The 16 and 235 levels are scaled by 2^(depth − 8), so at 10 bits they are 64 and
		/// 940, and mid grey is 1023 / 2 = 511.
		/// </summary>
		private void GetColorForRangeMarker(int x, out int red, out int green, out int blue)
		{
			Int32 col_0 = 0;
			Int32 col_16 = (Int32)(16 * Math.Pow(2, this.m_ColorDepth - 8));
			Int32 col_128 = m_MaxColorValue / 2;
			Int32 col_235 = (Int32)(235 * Math.Pow(2, this.m_ColorDepth - 8));
			Int32 col_255 = m_MaxColorValue;
			int stepWidth = m_HResolution / PixelRepetition;
			if (x < 3 * stepWidth / 15)
				red = green = blue = col_128;
			else if (x < 4 * stepWidth / 15)
				red = green = blue = col_16;
			else if (x < 5 * stepWidth / 15)
				red = green = blue = col_0;
			else if (x < 6 * stepWidth / 15)
				red = green = blue = col_16;
			else if (x < 9 * stepWidth / 15)
				red = green = blue = col_128;
			else if (x < 10 * stepWidth / 15)
				red = green = blue = col_235;
			else if (x < 11 * stepWidth / 15)
				red = green = blue = col_255;
			else if (x < 12 * stepWidth / 15)
				red = green = blue = col_235;
			else
				red = green = blue = col_128;
		}

		/// <summary>
		/// Returns PRBS word number x. x = 0 restarts from the seed; x one past the previous call
		/// continues from the cached state; any other x, including a repeat of the last one,
		/// replays x + 1 words from the seed. In-order requests cost one step each, while repeated
		/// or out-of-order x costs x + 1 steps but yields the same word.
		/// </summary>
		private void GetColorForMhl3AvBistPrbs(int x, out int red, out int green, out int blue)
		{
			byte r = 0, g = 0, b = 0;
			if (x == 0)
			{
				m_Mhl3AvBistLfsrState = Mhl3AvBistLfsrSeed;
				GetNextMhl3AvBistPrbsWord(ref m_Mhl3AvBistLfsrState, out r, out g, out b);
			}
			else if (m_Mhl3AvBistInitialized && x == m_Mhl3AvBistLastIndex + 1)
			{
				GetNextMhl3AvBistPrbsWord(ref m_Mhl3AvBistLfsrState, out r, out g, out b);
			}
			else
			{
				m_Mhl3AvBistLfsrState = Mhl3AvBistLfsrSeed;
				for (int i = 0; i <= x; i++)
				{
					GetNextMhl3AvBistPrbsWord(ref m_Mhl3AvBistLfsrState, out r, out g, out b);
				}
			}
			// Recording the index on every path keeps the continue case valid for the next call.
			m_Mhl3AvBistLastIndex = x;
			m_Mhl3AvBistInitialized = true;
			red = r;
			green = g;
			blue = b;
		}

		/// <summary>
		/// Builds one 24-bit word from a local copy of the register, then advances the caller's
		/// register by a single step, so consecutive words come from states one step apart. The
		/// word takes bit 0 first, then bit 1 at each of 23 steps, so the first bit ends up at the
		/// top of red. From the seed 0x800000 the only set bit reaches bit 1 on the last step, so
		/// the first word is red 0, green 0, blue 1, and the register moves to 0x400000.
		/// </summary>
		private void GetNextMhl3AvBistPrbsWord(ref uint lfsr, out byte red, out byte green, out byte blue)
		{
			uint a = lfsr;
			uint b = a & 0x01;
			for (int i = 0; i < 23; i++)
			{
				b = (b << 1) | ((a & 0x02) >> 1);
				// Each step shifts right and XORs in a term that depends on the old bit 1.
				// Negating a uint yields a long in C#, so the mask is 0 or all ones and the term
				// is either 0 or 0x400010 << 1 = 0x800020; the cast back to uint keeps the low 32
				// bits.
				a = (uint)((a >> 1) ^ ((-(a >> 0x1 & 0x01)) & 0x400010u) << 0x01);
			}

			red = (byte)((b >> 16) & 0xFF);
			green = (byte)((b >> 8) & 0xFF);
			blue = (byte)(b & 0xFF);

			lfsr = (uint)((lfsr >> 1) ^ ((-(lfsr >> 0x1 & 0x01)) & 0x400010u) << 0x01);
		}
		#endregion
	}
	#endregion
}
