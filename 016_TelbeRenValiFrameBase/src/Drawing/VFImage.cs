/*
 * Holds a bitmap, loads it from a file path or from serialized bytes, and paints it stretched into
 * its final bounds, with a red cross as a placeholder when no image is available. The ImagePath
 * setter loads the file at once except while the deserialization flag is set. Only the
 * parameterless constructor sets that flag, and the first Draw clears it. Size reports the stored
 * pixel size times xFactor and yFactor, so resizing changes the factors rather than the stored
 * size. An odd Rotation value swaps the bitmap's width and height through Tilt, and WriteCode
 * emits statements that restore the path, reload the file and re-tilt.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.IO;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	#region class VFImage

	/// <summary>
	/// A VFImage contains an image.
	/// </summary>
	[Serializable()]
	[XmlInclude(typeof(Bitmap))]
	public class VFImage : VFDrawingObject
	{
		#region member variables

		/// <summary>
		/// The bitmap that is drawn; when null, Draw retries LoadImage and otherwise paints the
		/// placeholder.
		/// </summary>
		protected Image m_Image = null;
		protected string m_ImagePath = null;
		/// <summary>
		/// While true, ImagePath stores the path without loading the file, and Size stores the
		/// value directly instead of deriving scale factors.
		/// </summary>
		protected bool m_IsBeingDeserialized = false;
		public bool IsTilted;

		public static bool m_SaveMode = false;

		#endregion member variables

		#region construction and initialization

		public VFImage(string name, Image image)
			: base(name)
		{
			this.m_Image = image;
			m_Size = m_Image.Size;
		}

		public VFImage(string name)
			: base(name)
		{
		}

		public VFImage(Image image)
			: this("VFImage", image)
		{
		}

		/// <summary>
		/// The 10x10 placeholder gives m_Size a non-zero value until deserialized values replace
		/// it.
		/// </summary>
		public VFImage()
			: this("VFImage", new Bitmap(10, 10))
		{
			m_IsBeingDeserialized = true;
		}

		#endregion construction and initialization

		#region public properties

		[Category("Advanced")]
		[DisplayName("Path")]
		[Editor(typeof(ImageFileNameEditor), typeof(UITypeEditor))]
		public virtual string ImagePath
		{
			get
			{
				if (m_ImagePath != null)
					return m_ImagePath;
				else return "";
			}
			set
			{
				// Null or empty values are ignored and the old path stays. Outside deserialization
				// a failed load throws, but m_ImagePath already holds the new absolute path.
				if (value != null && value != "")
				{
					m_ImagePath = Path.GetFullPath(value);
					if (!m_IsBeingDeserialized)
					{
						if (!LoadImage())
						{
							throw new ArgumentException("Could not load file!");
						}
					}
				}
			}
		}

		[XmlIgnore]
		public override SizeF Size
		{
			// Example: a 100x50 image with factors 2 and 0.5 reports 200x25.
			get { return new SizeF(m_Size.Width * xFactor, m_Size.Height * yFactor); }
			set
			{
				if (m_IsBeingDeserialized)
					m_Size = value;
				else
				{
					// Example: setting 200x25 on a stored size of 100x50 gives xFactor 2 and
					// yFactor 0.5.
					xFactor = value.Width / m_Size.Width;
					yFactor = value.Height / m_Size.Height;
				}

				OnMoveOrResize();
			}
		}

		[Browsable(false)]
		[XmlElement("m_Image")]
		public byte[] PictureByteArray
		{
			get
			{
				if (m_Image != null)
				{
					// The image is turned into bytes by its TypeConverter, and the setter rebuilds
					// a Bitmap from those bytes, so the picture itself is stored in the XML as
					// element m_Image.
					TypeConverter tc = TypeDescriptor.GetConverter(m_Image.GetType());
					return ((byte[])tc.ConvertTo(m_Image, typeof(byte[])));
				}
				return null;
			}
			set
			{
				if (value != null)
					m_Image = new Bitmap(new MemoryStream(value));
				else
					m_Image = null;
			}
		}

		[XmlIgnore, Browsable(false)]
		public override Color LineColor
		{
			get { return base.LineColor; }
		}

		[Browsable(false)]
		[XmlIgnore]
		public override string LineColorString
		{
			get { return base.LineColorString; }
			set { base.LineColorString = value; }
		}

		[XmlIgnore, Browsable(false)]
		public override Color FillColor
		{
			get { return m_FillColor; }
		}

		[XmlIgnore, Browsable(false)]
		public override string FillColorString
		{
			get { return base.FillColorString; }
			set { base.FillColorString = value; }
		}

		[XmlIgnore, Browsable(false)]
		public override float LineWidth
		{
			get { return 0.0f; }
		}

		#endregion public properties

		#region public methods

		private string ConvertToAbsolutePath(string relativePath, string referencePath)
		{
			if (relativePath.StartsWith("." + Path.DirectorySeparatorChar))
			{
				string trimmedPath = referencePath.Trim(Path.DirectorySeparatorChar);
				// Example with a backslash separator: "C:\data\" becomes "C:\data", and
				// ".\pics\a.png" loses its leading ".\" through Substring(2), giving
				// "C:\data\pics\a.png".
				return trimmedPath + Path.DirectorySeparatorChar + relativePath.Trim(Path.DirectorySeparatorChar).Substring(2);
			}
			else
				return relativePath;
		}

		public bool LoadImage()
		{
			if (m_ImagePath == null)
				return false;

			// When the stored path does not exist and holds the [CommonAppData] token, the token
			// is replaced by the common application data folder and the path is made absolute
			// before the file is loaded below.
			if (!File.Exists(ImagePath) && ImagePath.Contains("[CommonAppData]"))
			{
				m_ImagePath = Path.GetFullPath(m_ImagePath.Replace("[CommonAppData]", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar));
			}

			if (File.Exists(ImagePath))
			{
				try
				{
					FileStream pFileStream = new FileStream(ImagePath, FileMode.Open, FileAccess.Read);
					// The picture is copied into a new Bitmap before the stream is closed, because
					// a GDI+ image read from a stream depends on that stream. m_Size then becomes
					// the file's pixel size, while the scale factors are left as they are.
					m_Image = new Bitmap(Image.FromStream(pFileStream));
					pFileStream.Close();
					m_Size = m_Image.Size;
					return true;
				}
				catch (Exception e)
				{
					// On a read failure the error goes to the console, the image is cleared and
					// false is returned.
					Console.WriteLine("Could not read image file " + ImagePath + "\nError message:\n" + e.ToString());
					m_Image = null;
				}
			}
			return false;
		}

		public override void Draw(System.Drawing.Graphics g)
		{
			// The first Draw ends deserialization mode, so later ImagePath and Size assignments
			// load the file and compute scale factors.
			m_IsBeingDeserialized = false;
			if (!m_Visible)
				return;
			// A missing image is retried on every Draw, so a file that appears later gets shown.
			if (m_Image == null)
				LoadImage();

			PointF pos = FinalLocation;
			SizeF size = FinalSize;

			// q0 is top-left, q1 top-right, q2 bottom-left and q3 bottom-right; the cross joins
			// the two diagonals.
			PointF q0 = new PointF(pos.X, pos.Y);
			PointF q1 = new PointF(pos.X + size.Width, pos.Y);
			PointF q2 = new PointF(pos.X, pos.Y + size.Height);
			PointF q3 = new PointF(pos.X + size.Width, pos.Y + size.Height);

			if (m_Image == null)
			{
				// draw red cross
				Pen DummyPen = new Pen(Color.Red, 2.0f);
				g.DrawLine(DummyPen, q0, q3);
				g.DrawLine(DummyPen, q1, q2);

				// draw rectangle outline
				DummyPen.Color = Color.DarkGray;
				g.DrawLine(DummyPen, q0, q1);
				g.DrawLine(DummyPen, q0, q2);
				DummyPen.Color = Color.LightGray;
				g.DrawLine(DummyPen, q1, q3);
				g.DrawLine(DummyPen, q2, q3);
			}
			else
			{
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;

				g.DrawImage(m_Image, new RectangleF(pos, size));
			}

			if (IsGroupSelected)
			{
				// draw selection frame
				Pen pen = new Pen(SelectionColor);
				g.DrawLine(pen, q0, q1);
				g.DrawLine(pen, q0, q2);
				g.DrawLine(pen, q1, q3);
				g.DrawLine(pen, q2, q3);
			}

		}

		public virtual void ResetSize()
		{
			// With both factors at 1, the size goes back to the image's own pixel size.
			m_XFactor = 1.0f;
			m_YFactor = 1.0f;

			OnMoveOrResize();
		}

		public override void WriteCode(CodeGenerator code)
		{
			base.WriteCode(code);

			// ImagePath is emitted before LoadImage. Tilting comes last because Tilt does nothing
			// while no image is loaded.
			code.BeginStatement(this);
			code.Append("ImagePath = ");
			code.AppendString(ImagePath);
			code.EndStatement();

			code.BeginStatement(this);
			code.Append("LoadImage()");
			code.EndStatement();

			if (IsTilted)
			{
				code.BeginStatement(this);
				code.Append("TiltAfterCodeInit()");
				code.EndStatement();
			}
		}

		public override void Transform(RectangleF topOwnerBounds, VFTransformActions transformActions, List<VFDrawingObject> transformedObjects)
		{
			// Non-standalone instruments and connection points keep their bitmap unchanged.
			if ((int)transformActions.Rotation % 2 == 1)
			{
				if ((!(this is VFDrawingInstrument)) || (this as VFDrawingInstrument).IsStandalone)
				{
					if (!(this is VFConnectionPoint))
					{
						IsTilted = !IsTilted;
						Tilt();
					}
				}
			}
			base.Transform(topOwnerBounds, transformActions, transformedObjects);
		}

		public void TiltAfterCodeInit()
		{
			// This sets IsTilted to true instead of toggling it, because the freshly loaded image
			// is untilted.
			IsTilted = true;
			Tilt();
		}

		private void Tilt()
		{
			if (m_Image == null)
				return;
			// Example: a 100x50 image becomes a 50x100 bitmap. The three destination points send
			// the source's top-left corner to (0,0), its top-right corner to (0,100) and its
			// bottom-left corner to (50,0), so a source pixel at (x, y) lands at (y, x).
			int oldHeight = m_Image.Height;
			int oldWidth = m_Image.Width;
			Bitmap tmpimage = new Bitmap(oldHeight, oldWidth);
			Graphics gr = Graphics.FromImage(tmpimage);
			gr.Clear(Color.Transparent);
			gr.SmoothingMode = SmoothingMode.HighQuality;
			gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
			gr.PixelOffsetMode = PixelOffsetMode.HighQuality;
			gr.DrawImage(m_Image, new PointF[]{new PointF(0, 0), new PointF(0, Math.Abs(m_Image.Width)), new PointF(Math.Abs(m_Image.Height), 0)});
			m_Image = tmpimage;
		}

		#endregion public methods
	}

	#endregion class VFImage
}
