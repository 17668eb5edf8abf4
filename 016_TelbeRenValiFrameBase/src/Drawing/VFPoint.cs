using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Base.Drawing
{
	/// <summary>
	/// A bend point of a VFConnection. OrigX/OrigY are relative to the owner location
	/// OwnerX/OwnerY and scaled by the owner factors; X and Y give the final position
	/// OrigX * OwnerXFactor + OwnerX. Without an owner the owner values are 0 and 1, so Orig is
	/// absolute. Points sort by their IndexOnConnection.
	/// </summary>
	[Serializable()]
	public class VFPoint : VFDrawingObject, IComparer<VFPoint>
	{
		#region member variables

		protected float m_OrigX;
		protected float m_OrigY;
		protected float m_OwnerX;
		protected float m_OwnerY;
		protected float m_OwnerXFactor = 1f;
		protected float m_OwnerYFactor = 1f;
		protected bool m_HasOwner;
		protected int m_IndexOnConnection;

		/// <summary>
		/// NaN while no final location is pending.
		/// </summary>
		protected float m_DesiredFinalX = float.NaN;
		protected float m_DesiredFinalY = float.NaN;

		#endregion member variables

		#region construction

		public VFPoint()
			: this(0f, 0f, 0)
		{
		}

		public VFPoint(float x, float y, int indexOnConnection)
			: base("Point")
		{
			m_OrigX = x;
			m_OrigY = y;
			m_IndexOnConnection = indexOnConnection;
		}

		public VFPoint(float x, float y, int indexOnConnection, Color fillColor)
			: this(x, y, indexOnConnection)
		{
			m_FillColor = fillColor;
		}

		#endregion construction

		#region public properties

		/// <summary>
		/// Final x position; setting it keeps the owner values and changes OrigX.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public float X
		{
			get { return m_OrigX * m_OwnerXFactor + m_OwnerX; }
			set { m_OrigX = (value - m_OwnerX) / m_OwnerXFactor; }
		}

		[XmlIgnore]
		[Browsable(false)]
		public float Y
		{
			get { return m_OrigY * m_OwnerYFactor + m_OwnerY; }
			set { m_OrigY = (value - m_OwnerY) / m_OwnerYFactor; }
		}

		[Browsable(false)]
		public float OrigX
		{
			get { return m_OrigX; }
			set { m_OrigX = value; }
		}

		[Browsable(false)]
		public float OrigY
		{
			get { return m_OrigY; }
			set { m_OrigY = value; }
		}

		/// <summary>
		/// Setting any owner value marks the point as owned; HasOwner = false afterwards clears
		/// it again.
		/// </summary>
		[Browsable(false)]
		public float OwnerX
		{
			get { return m_OwnerX; }
			set { m_OwnerX = value; m_HasOwner = true; }
		}

		[Browsable(false)]
		public float OwnerY
		{
			get { return m_OwnerY; }
			set { m_OwnerY = value; m_HasOwner = true; }
		}

		[Browsable(false)]
		public float OwnerXFactor
		{
			get { return m_OwnerXFactor; }
			set { m_OwnerXFactor = value; m_HasOwner = true; }
		}

		[Browsable(false)]
		public float OwnerYFactor
		{
			get { return m_OwnerYFactor; }
			set { m_OwnerYFactor = value; m_HasOwner = true; }
		}

		/// <summary>
		/// Declared after the owner values, so loading from XML restores the saved flag after
		/// their setters have set it.
		/// </summary>
		[Browsable(false)]
		public bool HasOwner
		{
			get { return m_HasOwner; }
			set { m_HasOwner = value; }
		}

		[Browsable(false)]
		public int IndexOnConnection
		{
			get { return m_IndexOnConnection; }
			set { m_IndexOnConnection = value; }
		}

		/// <summary>
		/// Final position to take on the next SetDesiredFinalLocation, after a transform has
		/// moved the owners.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public float DesiredFinalX
		{
			get { return m_DesiredFinalX; }
			set { m_DesiredFinalX = value; }
		}

		[XmlIgnore]
		[Browsable(false)]
		public float DesiredFinalY
		{
			get { return m_DesiredFinalY; }
			set { m_DesiredFinalY = value; }
		}

		#endregion public properties

		#region public methods

		/// <summary>
		/// Moves the point to the pending final location under the current owner values, once;
		/// without a pending location nothing changes.
		/// </summary>
		public void SetDesiredFinalLocation()
		{
			if (!float.IsNaN(m_DesiredFinalX))
			{
				X = m_DesiredFinalX;
				m_DesiredFinalX = float.NaN;
			}
			if (!float.IsNaN(m_DesiredFinalY))
			{
				Y = m_DesiredFinalY;
				m_DesiredFinalY = float.NaN;
			}
		}

		/// <summary>
		/// Drawn as a dot of radius 5, the distance within which a click grabs the point.
		/// </summary>
		public override void Draw(Graphics g)
		{
			if (m_Visible)
			{
				g.FillEllipse(new SolidBrush(GetDrawingFillColor()), X - 5f, Y - 5f, 10f, 10f);
			}
		}

		public int Compare(VFPoint p1, VFPoint p2)
		{
			return p1.IndexOnConnection.CompareTo(p2.IndexOnConnection);
		}

		public static implicit operator PointF(VFPoint p)
		{
			return new PointF(p.X, p.Y);
		}

		#endregion public methods
	}
}
