/*
 * Abstract base for drawable shapes that can sit under an instrument owner. Each shape keeps its
 * location in owner-relative coordinates and is scaled by factors multiplied up the owner chain.
 * The Final* properties walk that chain to give absolute location, size, scale and visibility,
 * which subclasses use in Draw. Colors and raw size go to XML through mirror properties, and
 * ReviveAfterDeserialization restores owner links from OwnerName afterwards. WriteCode and the
 * static name table emit statements that rebuild an object, and ResetCodeNames clears the table
 * between runs. Transform rotates or mirrors a shape in place, and selection state blends drawing
 * colors toward yellow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	[Serializable()]
	[XmlInclude(typeof(VFRectangleFilled)),XmlInclude(typeof(VFDrawingInstrument)),XmlInclude(typeof(VFConnectionPoint)),XmlInclude(typeof(VFRectangleOutline)),XmlInclude(typeof(VFText)),XmlInclude(typeof(VFArrow)),XmlInclude(typeof(VFConnection)),XmlInclude(typeof(VFDrawingObject)),XmlInclude(typeof(VFEllipseArea)),XmlInclude(typeof(VFEllipseFilled)),XmlInclude(typeof(VFEllipseOutline)),XmlInclude(typeof(VFImage)),XmlInclude(typeof(VFLine)),XmlInclude(typeof(VFLinePath)),XmlInclude(typeof(VFPoint)),XmlInclude(typeof(VFRectangleArea))]
	public abstract class VFDrawingObject : CodeWriteable, IComparable<VFDrawingObject>
	{
		/// <summary>
		/// Static, so one flag covers every drawing object.
		/// </summary>
		protected static bool m_EditMode = true;
		public static readonly Color SelectionColor = Color.Yellow;
        /// <summary>
        /// One pen shared by all instances, built once from SelectionColor.
        /// </summary>
        public static readonly Pen SelectionColorPen = new Pen(SelectionColor);

		/// <summary>
		/// Maps each object to its generated variable name for emitted code. It is static, so names
		/// persist across objects and calls until ResetCodeNames clears it.
		/// </summary>
		private static IDictionary<VFDrawingObject, string> names = new Dictionary<VFDrawingObject, string>();

		public static bool EditMode
		{
			get
			{
				return m_EditMode;
			}
			set
			{
				m_EditMode = value;
			}
		}
		#region Properties


		protected string m_Name;

		protected PointF m_Location = new PointF(0f, 0f);

		/// <summary>
		/// Unscaled size; the visible size is this times FinalXFactor and FinalYFactor.
		/// </summary>
		protected SizeF m_Size = new SizeF(50f, 50f);

		protected float m_LineWidth = 1f;

		protected Color m_LineColor = Color.Black;

		protected Color m_FillColor = Color.White;

		protected bool m_Visible = true;

		protected VFDrawingInstrument m_Owner;

		/// <summary>
		/// Local scale relative to the owner; it becomes negative after a mirror.
		/// </summary>
		protected float m_XFactor = 1f;

		protected float m_YFactor = 1f;

		protected int m_Zindex;

		/// <summary>
		/// Blend factor toward SelectionColor. 0 means the object defers to its owner's value, and
		/// only values in (0, 1] tint the colors.
		/// </summary>
		private double m_UseSelectionColor;

		protected VFDrawingObject()
		{
		}

		protected VFDrawingObject(string name)
		{
			m_Name = name;
		}

		[Category("Appearance")]
		[Description("Determines whether the DrawingObject is visible or hidden.")]
		public bool Visible
		{
			get
			{
				return m_Visible;
			}
			set
			{
				m_Visible = value;
			}
		}

		[Description("The DrawingObject's Name.")]
		[Category("Advanced")]
		public virtual string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
				// Changes through this setter raise NameChanged, while SetName changes the name
				// silently.
				if (NameChanged != null)
				{
					NameChanged(this, EventArgs.Empty);
				}
			}
		}

		[Category("Appearance")]
		[DisplayName("Z-Index")]
		[Description("This will set the index of the Z-Axis and thus allows to bring objects to the front or send to the back.")]
		public virtual int Zindex
		{
			get
			{
				return m_Zindex;
			}
			set
			{
				m_Zindex = value;
			}
		}

		[TypeConverter(typeof(VFSizeFConverter))]
		[XmlIgnore]
		[Description("The Size of the DrawingObject can also be changed by dragging the mouse with right mouse button held.")]
		[Category("Advanced")]
		public virtual SizeF Size
		{
			get
			{
				// Scaled by the whole owner chain. For example, a stored 50x50 with own factor 2
				// under an owner with factor 1.5 reads as 150x150.
				return new SizeF(m_Size.Width * FinalXFactor, m_Size.Height * FinalYFactor);
			}
			set
			{
				// An unowned object stores the size directly. An owned one keeps its stored size
				// and expresses the change as its own factors, e.g. stored 50x50 set to 100x25
				// gives xFactor 2 and yFactor 0.5. A zero stored width or height makes the factor
				// infinite or NaN.
				if (Owner == null)
				{
					m_Size = value;
				}
				else
				{
					xFactor = value.Width / m_Size.Width;
					yFactor = value.Height / m_Size.Height;
				}
				OnMoveOrResize();
			}
		}

		[TypeConverter(typeof(VFPointFConverter))]
		[Description("The Location of the DrawingObject can also be changed by dragging the mouse with left mouse button held or with Ctrl + Arrow Keys, where holding Shift will use smaller steps.")]
		[Category("Advanced")]
		public virtual PointF Location
		{
			get
			{
				return m_Location;
			}
			set
			{
				m_Location = value;
				OnMoveOrResize();
			}
		}

		[DisplayName("Line Width")]
		[Category("Appearance")]
		public virtual float LineWidth
		{
			get
			{
				return m_LineWidth;
			}
			set
			{
				m_LineWidth = value;
			}
		}

		[DisplayName("Line Color")]
		[XmlIgnore]
		[Category("Appearance")]
		public virtual Color LineColor
		{
			get
			{
				return m_LineColor;
			}
			set
			{
				m_LineColor = value;
			}
		}

		[Category("Appearance")]
		[XmlIgnore]
		[DisplayName("Fill Color")]
		public virtual Color FillColor
		{
			get
			{
				return m_FillColor;
			}
			set
			{
				m_FillColor = value;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public double UseSelectionColor
		{
			get
			{
				// A nonzero own factor wins. Zero, with an owner present, falls back up the owner
				// chain, so a group's factor tints its members.
				if (m_UseSelectionColor != 0.0 || m_Owner == null)
				{
					return m_UseSelectionColor;
				}
				return m_Owner.UseSelectionColor;
			}
			set
			{
				m_UseSelectionColor = value;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public bool FinalVisible
		{
			get
			{
				// Hidden if this object or any owner above it is hidden.
				if (Owner != null)
				{
					return m_Visible && Owner.FinalVisible;
				}
				return m_Visible;
			}
		}

		[Browsable(false)]
		public virtual float xFactor
		{
			get
			{
				return m_XFactor;
			}
			set
			{
				m_XFactor = value;
			}
		}

		[Browsable(false)]
		public float FinalXFactor
		{
			get
			{
				// Product of this factor and every owner's factor up to the top.
				if (m_Owner != null)
				{
					return xFactor * m_Owner.FinalXFactor;
				}
				return xFactor;
			}
		}

		[Browsable(false)]
		public virtual float yFactor
		{
			get
			{
				return m_YFactor;
			}
			set
			{
				m_YFactor = value;
			}
		}

		[Browsable(false)]
		public float FinalYFactor
		{
			get
			{
				if (m_Owner != null)
				{
					return yFactor * m_Owner.FinalYFactor;
				}
				return yFactor;
			}
		}

		/// <summary>
		/// Serialized as Size and holds the raw unscaled size, because Size itself is XML-ignored
		/// and returns the scaled value.
		/// </summary>
		[XmlElement("Size")]
		[Browsable(false)]
		public SizeF SerialisationSize
		{
			get
			{
				return m_Size;
			}
			set
			{
				m_Size = value;
			}
		}

		[Browsable(false)]
		public virtual PointF FinalLocation
		{
			get
			{
				// The own location lives in the owner's local space, so it is scaled by the
				// owner's final factors and offset by the owner's final location. For example,
				// owner at (10, 20) with factor 2 and location (5, 5) gives (20, 30).
				if (Owner != null)
				{
					PointF finalLocation = Owner.FinalLocation;
					return new PointF(finalLocation.X + Location.X * m_Owner.FinalXFactor, finalLocation.Y + Location.Y * m_Owner.FinalYFactor);
				}
				return Location;
			}
		}

		[Browsable(false)]
		public virtual SizeF FinalSize
		{
			get
			{
				return new SizeF(m_Size.Width * FinalXFactor, m_Size.Height * FinalYFactor);
			}
		}

		[XmlElement("LineColor")]
		[Browsable(false)]
		public virtual string LineColorString
		{
			get
			{
				// Color itself is XML-ignored, so colors round-trip as ColorConverter strings.
				ColorConverter colorConverter = new ColorConverter();
				return colorConverter.ConvertToString(m_LineColor);
			}
			set
			{
				ColorConverter colorConverter = new ColorConverter();
				m_LineColor = (Color)colorConverter.ConvertFromString(value);
			}
		}

		[XmlElement("FillColor")]
		[Browsable(false)]
		public virtual string FillColorString
		{
			get
			{
				ColorConverter colorConverter = new ColorConverter();
				return colorConverter.ConvertToString(m_FillColor);
			}
			set
			{
				ColorConverter colorConverter = new ColorConverter();
				m_FillColor = (Color)colorConverter.ConvertFromString(value);
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public virtual VFDrawingInstrument Owner
		{
			get
			{
				return m_Owner;
			}
			set
			{
				// Keeps OwnerName in step so the link can be serialized by name; a null owner
				// gives an empty name.
				m_Owner = value;
				OwnerName = ((value == null) ? "" : value.Name);
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public virtual VFDrawingInstrument FinalOwner
		{
			get
			{
				// Null for an unowned object; otherwise the answer comes from the owner's own
				// FinalOwner.
				if (m_Owner == null)
				{
					return null;
				}
				return m_Owner.FinalOwner;
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		public virtual RectangleF Bounds
		{
			get
			{
				// Local location with the scaled size, flipped to a positive width and height.
				return VFDrawingHelper.makeRectangleSizePositive(new RectangleF(Location, Size));
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public RectangleF FinalBounds
		{
			get
			{
				// Not normalized, so width or height can be negative after rotation or mirroring;
				// the Draw methods normalize it themselves.
				return new RectangleF(FinalLocation, FinalSize);
			}
		}

		[Browsable(false)]
		public string OwnerName;

		[XmlIgnore]
		[Browsable(false)]
		public bool IsGroupSelected;
		#endregion

		#region Methods
		public event NameChangedEventHandler NameChanged;

		public abstract void Draw(Graphics g);

		/// <summary>
		/// The location is set, and OnMoveOrResize fired, before the size is stored, so the hook
		/// sees the old size. SetSize itself fires no hook.
		/// </summary>
		public void SetBounds(float x, float y, float width, float height)
		{
			SetLocation(x, y);
			SetSize(width, height);
		}

		public void SetBounds(RectangleF bounds)
		{
			SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
		}

		public void SetLocation(float x, float y)
		{
			m_Location = new PointF(x, y);
			OnMoveOrResize();
		}

		public void SetLocation(PointF location)
		{
			SetLocation(location.X, location.Y);
		}

		public void SetSize(float width, float height)
		{
			m_Size = new SizeF(width, height);
		}

		public void SetSize(SizeF size)
		{
			SetSize(size.Width, size.Height);
		}

		/// <summary>
		/// Multiplies the local factors and line width only. The location stays, so the shape grows
		/// from its stored corner.
		/// </summary>
		public virtual void Scale(float scaleFactor)
		{
			m_XFactor *= scaleFactor;
			m_YFactor *= scaleFactor;
			m_LineWidth *= scaleFactor;
		}

		public override string ToString()
		{
			return Name;
		}

		public virtual double DistanceTo(PointF p)
		{
			// Measured against the local location with the scaled size, not against FinalBounds.
			return VFDrawingHelper.distanceFromPointToRectangle(p, new RectangleF(Location, Size));
		}

		public virtual void ReviveAfterDeserialization(Dictionary<string, VFDrawingInstrument> instruments)
		{
			// Owner is XML-ignored, so after deserialization the link is rebuilt from OwnerName.
			// An empty or null name means no owner, and a name missing from the dictionary throws
			// KeyNotFoundException. This writes m_Owner directly and leaves OwnerName as read.
			m_Owner = ((OwnerName == null || OwnerName == "") ? null : instruments[OwnerName]);
		}

		public virtual void RemovedOwner(VFDrawingInstrument owner)
		{
			// Expects Owner to be cleared already. It converts the local location and factors into
			// the removed owner's parent space using that owner's own location and factors. For
			// example, local (5, 5) under an owner at (10, 20) with factor 2 becomes (20, 30), and
			// the own factors double.
			if (Owner == null)
			{
				m_Location = new PointF(m_Location.X * owner.xFactor + owner.Location.X, m_Location.Y * owner.yFactor + owner.Location.Y);
				m_XFactor *= owner.xFactor;
				m_YFactor *= owner.yFactor;
			}
		}

		public virtual void AddedOwner(VFDrawingInstrument owner)
		{
			// Inverse of RemovedOwner, run only when Owner already equals this owner. For example,
			// (20, 30) under an owner at (10, 20) with factor 2 becomes (5, 5), and the own
			// factors halve; an owner factor of 0 yields infinite values.
			if (Owner != null && Owner.Equals(owner))
			{
				m_Location = new PointF((m_Location.X - owner.Location.X) / owner.xFactor, (m_Location.Y - owner.Location.Y) / owner.yFactor);
				m_XFactor /= owner.xFactor;
				m_YFactor /= owner.yFactor;
			}
		}

		public int CompareTo(VFDrawingObject other)
		{
			// Orders by Name using culture-sensitive string comparison; a null Name on this object
			// throws.
			return Name.CompareTo(other.Name);
		}

		public virtual void WriteCode(CodeGenerator code)
		{
			code.RequireCreated(this, Owner);
			// Reflection on the runtime type skips a property whose declaration there carries
			// XmlIgnore. Subclasses that hide a property, as VFEllipseArea does for
			// LineColorString and LineWidth, therefore emit no statement for it.
			if (GetType().GetProperty("FillColorString").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0)
			{
				code.BeginStatement(this);
				code.Append("FillColorString = \"");
				code.Append(FillColorString);
				code.Append("\"");
				code.EndStatement();
			}
			if (GetType().GetProperty("LineColorString").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0)
			{
				code.BeginStatement(this);
				code.Append("LineColorString = \"");
				code.Append(LineColorString);
				code.Append("\"");
				code.EndStatement();
			}
			if (GetType().GetProperty("LineWidth").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0)
			{
				code.BeginStatement(this);
				code.Append("LineWidth = ");
				code.Append(LineWidth);
				code.EndStatement();
			}
			// Bounds are written from the raw stored location and size; the scale is emitted
			// separately as xFactor and yFactor.
			code.BeginStatement(this);
			code.Append("SetBounds(");
			code.Append(m_Location.X, m_Location.Y, m_Size.Width, m_Size.Height);
			code.Append(")");
			code.EndStatement();
			code.BeginStatement(this);
			code.Append("Name = ");
			code.AppendString(Name);
			code.EndStatement();
			// Owner is written before OwnerName, which repeats the owner's name as text.
			code.BeginStatement(this);
			code.Append("Owner = ");
			code.AppendName(Owner);
			code.EndStatement();
			code.BeginStatement(this);
			code.Append("OwnerName = ");
			code.AppendString((Owner == null) ? "" : Owner.Name);
			code.EndStatement();
			code.BeginStatement(this);
			code.Append("Visible = ");
			code.Append(Visible);
			code.EndStatement();
			if (GetType().GetProperty("xFactor").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0)
			{
				code.BeginStatement(this);
				code.Append("xFactor = ");
				code.Append(xFactor);
				code.EndStatement();
			}
			if (GetType().GetProperty("yFactor").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0)
			{
				code.BeginStatement(this);
				code.Append("yFactor = ");
				code.Append(yFactor);
				code.EndStatement();
			}
			if (GetType().GetProperty("Zindex").GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length == 0)
			{
				code.BeginStatement(this);
				code.Append("Zindex = ");
				code.Append(Zindex);
				code.EndStatement();
			}
		}

		private Color makeColorWithFactor(Color color1, Color color2, double factor)
		{
			// Factors outside (0, 1] return color1 unchanged. Inside, each RGB channel blends
			// linearly and alpha becomes opaque, e.g. black with yellow at 0.5 gives (127, 127,
			// 0).
			if (factor <= 0.0 || factor > 1.0)
			{
				return color1;
			}
			return Color.FromArgb((int)(color2.R * factor + color1.R * (1.0 - factor)), (int)(color2.G * factor + color1.G * (1.0 - factor)), (int)(color2.B * factor + color1.B * (1.0 - factor)));
		}

		public virtual void Transform(RectangleF topOwnerBounds, VFTransformActions transformActions, List<VFDrawingObject> transformedObjects)
		{
			// Connections are left untouched.
			if (this is VFConnection)
			{
				return;
			}
			// obj is half the scaled size and obj2 the center; they let unowned shapes turn about
			// their own center.
			PointF obj = new PointF(Size.Width / 2f, Size.Height / 2f);
			PointF point = Location;
			PointF obj2 = new PointF(point.X + Size.Width / 2f, Location.Y + Size.Height / 2f);
			// Odd rotation values are the quarter turns. Width and height swap with one sign
			// flipped, and the two factors swap.
			if ((int)transformActions.Rotation % 2 == 1)
			{
				if (transformActions.Rotation == VFRotateAction.TiltRight)
				{
					m_Size = new SizeF(0f - m_Size.Height, m_Size.Width);
					// Owned shapes rotate their location about the owner's origin, while unowned
					// ones move the corner so the center stays. For example, location (0, 0) and
					// size 40x20 become location (30, -10) and size -20x40, which normalizes to
					// (10, -10, 20, 40) around the same center (20, 10).
					m_Location = ((m_Owner != null) ? new PointF(0f - m_Location.Y, m_Location.X) : new PointF(obj2.X + obj.Y, obj2.Y - obj.X));
				}
				else if (transformActions.Rotation == VFRotateAction.TiltLeft)
				{
					m_Size = new SizeF(m_Size.Height, 0f - m_Size.Width);
					m_Location = ((m_Owner != null) ? new PointF(m_Location.Y, 0f - m_Location.X) : new PointF(obj2.X - obj.Y, obj2.Y + obj.X));
				}
				float xFactor = m_XFactor;
				m_XFactor = m_YFactor;
				m_YFactor = xFactor;
			}
			else if (transformActions.Rotation == VFRotateAction.Rotate180)
			{
				m_Size = new SizeF(0f - m_Size.Width, 0f - m_Size.Height);
				// Negating both extents and moving to the opposite corner keeps the same
				// normalized rectangle for an unowned shape.
				m_Location = ((m_Owner != null) ? new PointF(0f - m_Location.X, 0f - m_Location.Y) : new PointF(obj2.X + obj.X, obj2.Y + obj.Y));
			}
			if (transformActions.Mirroring == VFMirrorAction.MirrorLeftRight)
			{
				// Mirroring applies only to unowned shapes. The location moves by the scaled width
				// and the x factor is negated, so the normalized area stays in place.
				if (m_Owner == null)
				{
					m_Location = new PointF(Size.Width + m_Location.X, m_Location.Y);
					m_XFactor *= -1f;
				}
			}
			else if (transformActions.Mirroring == VFMirrorAction.MirrorTopBottom && m_Owner == null)
			{
				m_Location = new PointF(m_Location.X, Size.Height + m_Location.Y);
				m_YFactor *= -1f;
			}
		}

		public void Transform(VFTransformActions transformActions)
		{
			List<VFDrawingObject> list = new List<VFDrawingObject>();
			list.Add(this);
			// Single-object form, using this object's own bounds and a list holding only itself.
			Transform(Bounds, transformActions, list);
		}

		public void SetName(string newName)
		{
			// Unlike the Name setter, this raises no NameChanged.
			m_Name = newName;
		}

		protected Color GetDrawingLineColor()
		{
			// Group selection overrides blending with the full selection color.
			if (IsGroupSelected)
			{
				return SelectionColor;
			}
			// Goes through UseSelectionColor, so an owner's factor also tints the line.
			return makeColorWithFactor(m_LineColor, SelectionColor, UseSelectionColor);
		}

		protected Color GetDrawingFillColor()
		{
			if (IsGroupSelected)
			{
				return SelectionColor;
			}
			// Reads the object's own field, so, unlike the line color, an owner's factor does not
			// tint the fill.
			return makeColorWithFactor(m_FillColor, SelectionColor, m_UseSelectionColor);
		}

		/// <summary>
		/// Hook called after the Location and Size setters and after SetLocation or SetBounds
		/// change placement.
		/// </summary>
		public virtual void OnMoveOrResize()
		{
		}

		public static string CodeName(VFDrawingObject obj)
		{
			if (!names.ContainsKey(obj))
			{
				// The name is the count before adding, followed by a literal 1. The first object
				// gets obj01, the second obj11 and the eleventh obj101.
				names.Add(obj, "obj" + names.Count.ToString("D") + 1);
			}
			return names[obj];
		}

		public static void ResetCodeNames()
		{
			names.Clear();
		}

		public static void EnsureCodeObjectDeclared(StringBuilder code, string tabs, VFDrawingObject obj)
		{
			// The table is checked before CodeName registers the object, so the declaration line
			// is emitted only the first time an object is seen after ResetCodeNames.
			if (!names.ContainsKey(obj))
			{
				code.Append(tabs);
				code.Append(obj.GetType().FullName);
				code.Append(' ');
				code.Append(CodeName(obj));
				code.Append(" = new ");
				code.Append(obj.GetType().FullName);
				code.AppendLine("();");
			}
		}

		public static void EnsureCodeObjectsDeclared(StringBuilder code, string tabs, params VFDrawingObject[] objs)
		{
			VFDrawingObject[] array = objs;
			foreach (VFDrawingObject obj in array)
			{
				EnsureCodeObjectDeclared(code, tabs, obj);
			}
		}
		#endregion
	}
}
