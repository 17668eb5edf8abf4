using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	/// <summary>
	/// A text drawing object.
	/// </summary>
	[Serializable()]
	public class VFText : VFDrawingObject
	{
		private bool m_Deserialized;
		private SizeF m_OldFinalSize;
		private StringFormat m_StringFormat;
		/// <summary>
		/// Font used for drawing the text.
		/// </summary>
		protected Font m_Font = new Font("Arial",13);
		/// <summary>
		/// Display text of the text object.
		/// </summary>
		protected string m_Text = "";
		/// <summary>
		/// Gets or sets the text alignment.
		/// </summary>
		protected System.Drawing.StringAlignment m_Align = System.Drawing.StringAlignment.Center;


		/// <summary>
		/// Creates a new VFText object.
		/// </summary>
		public VFText()
		{
			m_Deserialized = true;
			InitializeStringFormat();
		}

		/// <summary>
		/// Creates a new VFText object.
		/// </summary>
		/// <param name="name"></param>
		public VFText(string name) : base(name)
		{
			m_Deserialized = false;
			InitializeStringFormat();
			InitializeSize();
		}

		/// <summary>
		/// Creates a new VFText object.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="text"></param>
		public VFText(string name, string text) : base(name)
		{
			m_Deserialized = false;
			m_Text = text;
			InitializeStringFormat();
			InitializeSize();
		}

		/// <summary>
		/// Creates a new VFText object.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="font"></param>
		public VFText(string name, Font font) : base(name)
		{
			m_Deserialized = false;
			m_Font = font;
			InitializeStringFormat();
			InitializeSize();
		}

		/// <summary>
		/// Creates a new VFText object.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="text"></param>
		/// <param name="font"></param>
		public VFText(string name, Font font, string text) : base(name)
		{
			m_Deserialized = false;
			m_Font = font;
			m_Text = text;
			InitializeStringFormat();
			InitializeSize();
		}

		private void InitializeStringFormat()
		{
            m_StringFormat = new StringFormat();
			m_StringFormat.Trimming = StringTrimming.None;
			m_StringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
			m_StringFormat.Alignment = m_Align;
			// NoClip lets glyphs extend past the layout box, and OnMoveOrResize rebuilds these
			// flags when adding right-to-left.
			m_StringFormat.FormatFlags = StringFormatFlags.NoClip | StringFormatFlags.FitBlackBox;
			
		}

		/// <summary>
		/// Gets or sets the text alignment.
		/// </summary>
		[Category("Appearance")]
		[Description("Specifies the alignment of the Text.")]
		public StringAlignment Align
		{
			get
			{
				return m_Align;
			}
			set
			{
				m_Align = value;
				m_StringFormat.Alignment = m_Align;
			}
		}

		/// <summary>
		/// Gets the line width.
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		public override float LineWidth
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Gets the fill color of the Text
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		public override Color FillColor
		{
			get
			{
				return m_LineColor;
			}
		}

		/// <summary>
		/// Gets the fill color of the object.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore()]
		public override string FillColorString
		{
			get
			{
				return base.FillColorString;
			}
			set
			{
				base.FillColorString = value;
			}
		}

		/// <summary>
		/// Sets or returns the font that will be used for drawing the text object. Text size will be increased when font size is increased.
		/// </summary>
		[Description("The font that will be used for text rendering. Font size will change when resizing the Text.")]
		[XmlIgnore()]
		[Category("Appearance")]
		public Font Font
		{
			get
			{
				return m_Font;
			}
			set
			{
				m_Font = value;
				InitializeSize();
			}
		}

		/// <summary>
		/// Sets or returns the font as a string.
		/// </summary>
		[XmlElement("Font")]
		[Browsable(false)]
		public string FontString
		{
			get
			{
				return new FontConverter().ConvertToString(m_Font);
			}
			set
			{
				m_Font = (Font)new FontConverter().ConvertFromString(value);
				// During deserialization the stored size is kept; measuring here would overwrite
				// the size restored for the object.
				if (!m_Deserialized) InitializeSize();
			}
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		[Description("The text of the Text object. Line breaks will be inserted automatically.")]
		[Category("Advanced")]
		public string Text
		{
			get
			{
				return m_Text;
			}
			set
			{
				m_Text = value;
				if (!m_Deserialized) InitializeSize();
			}
		}

		private void InitializeSize()
		{
			// The size is measured on a one-pixel bitmap because no canvas Graphics is available
			// here; this replaces any size set earlier.
			m_Size = Graphics.FromImage(new Bitmap(1, 1)).MeasureString(m_Text, m_Font);
		}

		/// <summary>
		/// Draws the object onto a given <see cref="System.Drawing.Graphics">Graphics</see> object.
		/// </summary>
		/// <param name="g">Graphics object used for drawing</param>
		public override void Draw(System.Drawing.Graphics g)
		{
			if(!m_Visible) return;
			if (m_Font == null) m_Font = Font.FromHdc(g.GetHdc());
			// A negative width or height means the box was dragged past its anchor, so the origin
			// moves to the opposite corner and the size is made positive below.
			PointF location = new PointF(FinalSize.Width >= 0 ? FinalLocation.X : FinalLocation.X + FinalSize.Width, FinalSize.Height >= 0 ? FinalLocation.Y : FinalLocation.Y + FinalSize.Height);
			SizeF size = new SizeF(Math.Abs(FinalSize.Width), Math.Abs(FinalSize.Height));
			g.SmoothingMode = SmoothingMode.HighSpeed;
			g.InterpolationMode = InterpolationMode.Low;
			g.PixelOffsetMode = PixelOffsetMode.HighSpeed;
			
			// Four white copies, offset one pixel up, right, down and left, form an outline behind
			// the coloured text; they are drawn at high speed because the final pass covers them.
			g.DrawString(m_Text, m_Font, new SolidBrush(Color.White), new RectangleF(new PointF(location.X+0, location.Y-1), size), m_StringFormat);
			g.DrawString(m_Text, m_Font, new SolidBrush(Color.White), new RectangleF(new PointF(location.X+1, location.Y+0), size), m_StringFormat);
			g.DrawString(m_Text, m_Font, new SolidBrush(Color.White), new RectangleF(new PointF(location.X+0, location.Y+1), size), m_StringFormat);
			g.DrawString(m_Text, m_Font, new SolidBrush(Color.White), new RectangleF(new PointF(location.X-1, location.Y+0), size), m_StringFormat);
			// Quality settings are raised only for the final pass, which draws the text in the
			// line colour on top of the outline.
			g.SmoothingMode = SmoothingMode.HighQuality;
			g.InterpolationMode = InterpolationMode.HighQualityBilinear;
			g.PixelOffsetMode = PixelOffsetMode.HighQuality;
			g.DrawString(m_Text, m_Font, new SolidBrush(GetDrawingLineColor()), new RectangleF(location, size), m_StringFormat);
		}


		public override void WriteCode(CodeGenerator code)
		{
			// Align is written before Text, and FontString is used because Font itself is not
			// serialized.
			base.WriteCode(code);
			code.BeginStatement(this);
			code.Append("Align = (StringAlignment)");
			code.Append((int)Align);
			code.EndStatement();

			code.BeginStatement(this);
			code.Append("FontString = ");
			code.AppendString(this.FontString);
			code.EndStatement();

			code.BeginStatement(this);
			code.Append("Text = ");
			code.AppendString(Text);
			code.EndStatement();
		}

		public override void ReviveAfterDeserialization(Dictionary<string, VFDrawingInstrument> instruments)
		{
			base.ReviveAfterDeserialization (instruments);

			// Rescaling on resize starts only from here, using the revived final size as the
			// baseline so the loaded font is not scaled again.
			m_Deserialized = false;
			m_OldFinalSize = FinalSize;
		}

		public override void OnMoveOrResize()
		{
			// While the flag is set (after the parameterless constructor and until revival), moves
			// and resizes do not rescale the font or reset the baseline size.
			if (m_Deserialized)
				return;

			var fsize = FinalSize;
			if (fsize != m_OldFinalSize)
			{
			    var oldArea = m_OldFinalSize.Width*m_OldFinalSize.Height;
			    var newArea = fsize.Width*fsize.Height;

                // Font size scales with the square root of the area ratio, so it follows linear
                // size; doubling both width and height turns a 10pt font into 20pt. Abs keeps the
                // ratio positive after a mirror flips one side negative. A zero old area is
                // skipped to avoid dividing by zero, so the font stays unchanged on the first
                // resize from an empty box.
                if (oldArea != 0 && newArea != 0)
                    m_Font = new Font(m_Font.FontFamily, m_Font.Size * (float)Math.Sqrt(Math.Abs(newArea / oldArea)), m_Font.Style);

                // Only a change of sign in the width (a horizontal mirror) switches the text
                // direction; a resize that keeps the sign leaves the format flags as they are.
                if (m_OldFinalSize.Width < 0 != fsize.Width < 0)
                    m_StringFormat.FormatFlags = StringFormatFlags.NoClip | StringFormatFlags.FitBlackBox | (fsize.Width < 0 ? StringFormatFlags.DirectionRightToLeft : (StringFormatFlags)0);

                // The new size becomes the baseline, so each scale step is relative to the last
                // size and not to the size at creation.
                m_OldFinalSize = fsize;
			}

			base.OnMoveOrResize();
		}
	}
}
