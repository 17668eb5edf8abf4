/*
 * Keeps an ordered list of shapes in unit coordinates (0 to 1, y upward) and paints them onto a
 * panel by scaling them to the panel's visible clip bounds; the same painting routine draws the
 * printed page. A left click hit-tests the shapes from topmost down and toggles one into a
 * selection list, raising SelectionChanged. Dragging and the mouse wheel turn into move, resize or
 * rotate requests that go to caller-supplied delegates and are retried with smaller steps when
 * refused. AddWaveForm fills the list with an oscilloscope-style grid, sample dots and text
 * labels. AutoUpdate decides whether each change triggers a redraw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Instruments;

namespace TelbeRen.ValiFrame.Base
{
	public class VFGraph : Form
	{
		/// <summary>
		/// Each delegate returns whether the request was accepted; the mouse handlers retry a
		/// refused request up to ten times with a reduced value.
		/// </summary>
		public delegate bool DelegateSelectionMove(double xDelta, double yDelta);
		public delegate bool DelegateSelectionResize(double factor);
		public delegate bool DelegateSelectionRotate(double alpha);

		private const string m_itemPrintText = "Print";
		protected System.Windows.Forms.Panel m_panelMenu;
		protected System.Windows.Forms.Panel m_panelMain;
		private System.ComponentModel.IContainer components;

		protected System.Windows.Forms.ContextMenu m_contextMenu;
		protected System.Windows.Forms.MenuItem m_itemPrint;

		/// <summary>
		/// Used only to add a random sideways term to refused move steps in OnMouseMove.
		/// </summary>
		private System.Random m_random = new System.Random();
		/// <summary>
		/// Holds objects from m_graphicObjectList whose Selected flag is set, in selection order;
		/// Select removes before adding, so there are no duplicates and the latest is last.
		/// </summary>
		private System.Collections.ArrayList m_selection = new System.Collections.ArrayList();
		/// <summary>
		/// Paint order: index 0 is drawn first (bottom) and the last entry on top; OnMouseDown
		/// walks it backwards so the topmost hit wins.
		/// </summary>
		private System.Collections.ArrayList m_graphicObjectList = new System.Collections.ArrayList();
		private bool m_autoUpdate = true;
		/// <summary>
		/// Backing field for SelectionChanged, null while nobody subscribes.
		/// </summary>
		private EventHandler m_selectionChanged;

		/// <summary>
		/// If a delegate is left null, dragging or wheeling changes no objects but still refreshes.
		/// </summary>
		public DelegateSelectionMove SelectionMove;
		public DelegateSelectionResize SelectionResize;
		public DelegateSelectionRotate SelectionRotate;

		/// <summary>
		/// Constructor.
		/// </summary>
		public VFGraph()
		{
			InitializeComponent();
			m_itemPrint = new System.Windows.Forms.MenuItem();
			m_itemPrint.Text = m_itemPrintText;
			m_itemPrint.Click += new System.EventHandler(this.OnItemPrintClick);
			m_contextMenu = new System.Windows.Forms.ContextMenu();
			m_contextMenu.Popup += new System.EventHandler(this.OnContextMenuPopup);
			m_contextMenu.MenuItems.Add(m_itemPrint);
			ContextMenu = m_contextMenu;
			// The form repaints on every resize and OnPaint forwards that to the panel, so shapes
			// are rescaled to the new size.
			ResizeRedraw = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFGraph));
			this.m_panelMenu = new System.Windows.Forms.Panel();
			this.m_panelMain = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// m_panelMenu
			// 
			this.m_panelMenu.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_panelMenu.Location = new System.Drawing.Point(0, 0);
			this.m_panelMenu.Name = "m_panelMenu";
			this.m_panelMenu.Size = new System.Drawing.Size(496, 24);
			this.m_panelMenu.TabIndex = 0;
			// 
			// m_panelMain
			// 
			this.m_panelMain.BackColor = System.Drawing.SystemColors.Window;
			this.m_panelMain.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_panelMain.Location = new System.Drawing.Point(0, 24);
			this.m_panelMain.Name = "m_panelMain";
			this.m_panelMain.Size = new System.Drawing.Size(496, 341);
			this.m_panelMain.TabIndex = 1;
			this.m_panelMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
			this.m_panelMain.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
			this.m_panelMain.Paint += new System.Windows.Forms.PaintEventHandler(this.OnMainPanelPaint);
			// 
			// VFGraph
			// 
			this.ClientSize = new System.Drawing.Size(496, 365);
			this.Controls.Add(this.m_panelMain);
			this.Controls.Add(this.m_panelMenu);
			this.Name = "VFGraph";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ValiFrame Graph";
			this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.OnMouseWheel);
			this.Click += new System.EventHandler(this.OnClick);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);

		}
		#endregion

		public Panel PanelMain
		{
			get { return m_panelMain; }
		}

		/// <summary>
		/// Resets the Selected flag on every object in the list, not only the selected ones, and
		/// always raises SelectionChanged, even when nothing was selected.
		/// </summary>
		public void ClearSelection()
		{
			foreach (GraphicObject gObj in m_graphicObjectList)
				gObj.Selected = false;
			m_selection.Clear();


			// Handlers are copied to a local first, so a concurrent removal cannot null the field between
			// the check and the call.
			EventHandler h = m_selectionChanged;
			if (h != null)
				h(this, new EventArgs());

        }

		/// <summary>
		/// An object not in m_graphicObjectList is ignored, but SelectionChanged is raised anyway;
		/// reselecting an object moves it to the end of the selection.
		/// </summary>
		public void Select(GraphicObject graphicObject)
		{
			if (m_graphicObjectList.Contains(graphicObject))
			{
				graphicObject.Selected = true;
				m_selection.Remove(graphicObject);
				m_selection.Add(graphicObject);
			}

			EventHandler h = m_selectionChanged;
			if (h != null)
				h(this, new EventArgs());
		}

		/// <summary>
		/// Raises SelectionChanged once after the loop rather than once for each object.
		/// </summary>
		public void Select(GraphicObject[] graphicObjects)
		{
			foreach (GraphicObject graphicObject in graphicObjects)
			{
				if (m_graphicObjectList.Contains(graphicObject))
				{
					graphicObject.Selected = true;
					m_selection.Remove(graphicObject);
					m_selection.Add(graphicObject);
				}
			}

			EventHandler h = m_selectionChanged;
			if (h != null)
				h(this, new EventArgs());
		}

		/// <summary>
		/// Objects not in the list are ignored; SelectionChanged is raised whether or not anything
		/// changed.
		/// </summary>
		public void Deselect(GraphicObject graphicObject)
		{
			if (m_graphicObjectList.Contains(graphicObject))
			{
				graphicObject.Selected = false;
				m_selection.Remove(graphicObject);
			}

			EventHandler h = m_selectionChanged;
			if (h != null)
				h(this, new EventArgs());
		}

		/// <summary>
		/// Same as the single form, with one event after the whole array is processed.
		/// </summary>
		public void Deselect(GraphicObject[] graphicObjects)
		{
			foreach (GraphicObject graphicObject in graphicObjects)
			{
				if (m_graphicObjectList.Contains(graphicObject))
				{
					graphicObject.Selected = false;
					m_selection.Remove(graphicObject);
				}
			}

			EventHandler h = m_selectionChanged;
			if (h != null)
				h(this, new EventArgs());
		}

		public event EventHandler SelectionChanged
		{
			add
			{
				// Lock-free add: the combined delegate is only stored if the field was not changed in
				// between; otherwise it retries with the new value.
				EventHandler h = m_selectionChanged;
				EventHandler previous;
				do
				{
					previous = h;
					EventHandler c = (EventHandler)System.Delegate.Combine(previous, value);
					// CompareExchange returns the value it found; when that equals previous the
					// swap happened and the loop ends.
					h = System.Threading.Interlocked.CompareExchange(ref m_selectionChanged, c, previous);
				} while (h != previous);
			}
			remove 
			{
				EventHandler h = m_selectionChanged;
				EventHandler previous;
				do
				{
					previous = h;
					EventHandler c = (EventHandler)System.Delegate.Remove(previous, value);
					// Same retry loop as add, storing the delegate with value removed.
					h = System.Threading.Interlocked.CompareExchange(ref m_selectionChanged, c, previous);
				} while (h != previous);
			}
		}

		private void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// Pixel to unit coordinates with y flipped so 0 is the bottom: on a 400x200 panel
				// a click at (100,50) gives x=0.25, y=0.75; Math.Max keeps a zero-size panel from
				// dividing by zero.
				double cursorX = (double)e.X / Math.Max(DrawAreaWidth,1);
				double cursorY = 1.0 - (double)e.Y / Math.Max(DrawAreaHeight,1);
				bool selectionHasChanged = false;
				if (e.Button == MouseButtons.Left)
				{
					bool addToSelection = false;
					if ( (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift)
						addToSelection = true;
					// Three pixels expressed in units of the smaller panel side: 3/200 = 0.015 on
					// a 400x200 panel.
					double uncertainty = 3.0 / Math.Max(Math.Min(DrawAreaWidth,DrawAreaHeight),1);

					// Without Shift, a click on an already selected object returns at once and
					// keeps the whole selection, so the following drag moves the group; no event
					// or refresh happens.
					foreach (GraphicObject graphicObject in m_selection)
					{
						if (graphicObject.IsHit(cursorX,cursorY,uncertainty) && !addToSelection)
							return;
					}

					// Without Shift the old selection is dropped first, so a click on empty space
					// leaves nothing selected and still raises the event.
					if (!addToSelection)
					{
						ClearSelection();
						selectionHasChanged = true;
					}

					// Only the topmost hit object is toggled per click. Without Shift it is always
					// added, because ClearSelection has just reset every flag. With Shift,
					// clicking a selected object removes it.
					for (int ii = m_graphicObjectList.Count-1; ii >= 0; ii--)
					{
						GraphicObject obj = (GraphicObject)m_graphicObjectList[ii];
						if (obj.IsHit(cursorX,cursorY,uncertainty))
						{
							if (obj.Selected)
							{
								obj.Selected = false;
								m_selection.Remove(obj);
							}
							else
							{
								obj.Selected = true;
								m_selection.Add(obj);
							}
							selectionHasChanged = true;
							break;
						}
					}	
					
					if (selectionHasChanged)
					{
						EventHandler h = m_selectionChanged;
						if (h != null)
							h(this, new EventArgs());    
					}
					if (AutoUpdate)
						Refresh();

				}
			}
			catch
			{
			}
		}

		private void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				double cursorX = (double)e.X / Math.Max(DrawAreaWidth,1);
				double cursorY = 1.0 - (double)e.Y / Math.Max(DrawAreaHeight,1);
				if (m_selection.Count > 0)
				{
					// Acts only while the left button is held and something is selected;
					// Control.MouseButtons reads the live button state.
					if ( (System.Windows.Forms.Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
					{
						double previousX = 0.0;
						double previousY = 0.0;
						// The reference point is the mean centre of the selected Circles. Other
						// selected objects add 0 to the sums but still count in the divisor.
						// Example: circles at (0.2,0.4) and (0.4,0.6) give (0.3,0.5); a cursor at
						// (0.35,0.5) asks for a move of (0.05,0).
						foreach (GraphicObject graphicObject in m_selection)
						{
							Circle circle = graphicObject as Circle;
							if (circle != null)
							{
								previousX += circle.X;
								previousY += circle.Y;
							}
						}

						previousX /= m_selection.Count;
						previousY /= m_selection.Count;

						double xDelta = cursorX - previousX;
						double yDelta = cursorY - previousY;
					
						if (SelectionMove != null)
						{
							// Each refusal halves the step and adds up to ±5% of the other
							// component at random, so a blocked move can slide sideways; yDelta
							// uses the already updated xDelta. From (0.1,0) the next try is 0.05
							// in x and at most ±0.0025 in y.
							for (int ii = 0; ii < 10; ii++)
							{
								if (SelectionMove(xDelta,yDelta))
									break;
								xDelta = 0.5 * xDelta - 0.1 * yDelta * (0.5 - m_random.NextDouble());
								yDelta = 0.5 * yDelta + 0.1 * xDelta * (0.5 - m_random.NextDouble());
							}
						}
						if (AutoUpdate)
							Refresh();

					}
				}
			}
			catch
			{
			}
		}

		private void OnMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// One wheel notch of 120 gives 0.12; with Shift it is divided by 50 to 0.0024.
				// Shift and Ctrl can be combined.
				double delta = ((double)e.Delta) / 1000.0;
				bool precise = false;
				if ( (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift)
					precise = true;

				bool rotate = false;
				if ( (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
					rotate = true;

				if (precise)
					delta /= 50.0;

				// Without a selection the wheel does nothing and nothing is redrawn.
				if (m_selection.Count > 0)
				{
					if (rotate)
					{
						// The value is handed unchanged to SelectionRotate, positive or negative
						// by wheel direction; each refusal halves it.
						double alpha = delta;
						if (SelectionRotate != null)
						{
							for (int ii = 0; ii < 10; ii++)
							{
								if (SelectionRotate(alpha))
									break;
								alpha /= 2;
							}
						}
					}
					else
					{
						// A notch up gives 1.12 and a notch down 0.88; the factor never drops
						// below 0.5. Each refusal takes the square root, moving toward 1: 0.88,
						// then about 0.938, then about 0.969.
						double factor = 1 + delta;
						if (factor < 0.5)
							factor = 0.5;
						if (SelectionResize != null)
						{
							for (int ii = 0; ii < 10; ii++)
							{
								if (SelectionResize(factor))
									break;
								factor = Math.Sqrt(factor);
							}
						}
					}

					if (AutoUpdate)
						Refresh();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns the live list itself; changing it directly skips the Selected flags and
		/// SelectionChanged.
		/// </summary>
		public System.Collections.ArrayList Selection
		{
			get { return m_selection; }
		}

		/// <summary>
		/// base.OnPaint is not called, so the form's own Paint event is not raised; painting
		/// happens only in the panel's Paint handler.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			m_panelMain.Invalidate();
		}

		/// <summary>
		/// Draws the same content once per page onto the printer Graphics, whose clip bounds scale
		/// the shapes to the page; HasMorePages is left unset, so one page is printed.
		/// </summary>
		private void OnPrintDocument(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			DoPage(e.Graphics);
		}

		/// <summary>
		/// Virtual so derived forms can change what a page shows. An exception in one object's Draw
		/// ends the loop, so the objects after it are not drawn.
		/// </summary>
		protected virtual void DoPage(Graphics graphics)
		{
			try
			{
				// Clear Backbuffer
				graphics.Clear(Color.White);

				foreach (GraphicObject graphicObject in m_graphicObjectList)
				{
					graphicObject.Draw(graphics);
				}
			}
			catch
			{
			}
		}

		public System.Collections.ArrayList GraphicObjectList
		{
			get { return m_graphicObjectList; }
		}

		/// <summary>
		/// Every base member does nothing and IsHit returns false, so only subclasses that override
		/// IsHit can be clicked; among the shown shapes only Circle overrides hit-testing, moving
		/// and resizing.
		/// </summary>
		public class GraphicObject
		{
			/// <summary>
			/// Shared by every subclass, so IDs are unique across all shape types and follow
			/// construction order from 0.
			/// </summary>
			private static long m_counter = 0;
			private long m_ID = -1;
			private bool m_selected = false;

			public GraphicObject()
			{
				m_ID = m_counter++;
			}

			public virtual void Draw(Graphics graphics)
			{
			}

			public long ID
			{
				get { return m_ID; }
			}

			public virtual bool IsHit(double x, double y, double uncertainty)
			{
				return false;
			}

			public bool Selected
			{
				get { return m_selected; }
				set { m_selected = value; }
			}

			public virtual void Move(double xDelta, double yDelta)
			{
			}

			public virtual void UndoLastMove()
			{
			}

			public virtual void Resize(double factor)
			{
			}

			public virtual void UndoLastResize()
			{
			}
		}

		/// <summary>
		/// An open polyline: consecutive points are joined, but the last point is not joined back
		/// to the first.
		/// </summary>
		public class Polygon : GraphicObject
		{
			private double[] m_x = null;
			private double[] m_y = null;
			private Color m_c = Color.Black;
			private float m_width = 1;

			public Polygon(double[] x, double[] y, Color c, float width) : base()
			{
				m_x = x;
				m_y = y;
				m_c = c;
				m_width = width;
			}

			public double[] X
			{
				get { return m_x; }
			}

			public double[] Y
			{
				get { return m_y; }
			}

			public Color C
			{
				get { return m_c; }
			}

			public float Width
			{
				get { return m_width; }
			}

			public override void Draw(Graphics graphics)
			{
				try
				{
					float left = graphics.VisibleClipBounds.Left;
					float width = graphics.VisibleClipBounds.Width;
					float bottom = graphics.VisibleClipBounds.Bottom;
					float height = graphics.VisibleClipBounds.Height;
					// Nothing is drawn unless there are at least two points and both arrays have
					// the same length.
					if ((X.Length > 1) && (X.Length == Y.Length))
					{
						Pen pen = new Pen(C,Width);

						// Unit to pixel: with clip bounds 400x200 at the origin, point (0.25,0.75)
						// lands at (100,50).
						float x0 = (float)(left + width  * X[0]);
						float y0 = (float)(bottom - height * Y[0]);
						for (int ii=1; ii<X.Length; ii++)
						{
							float x1 = (float)(left + width  * X[ii]);
							float y1 = (float)(bottom - height * Y[ii]);
							graphics.DrawLine(pen,x0,y0,x1,y1);
							x0 = x1;
							y0 = y1;
						}
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Drawn as a 0.1-pixel line whose round anchor start cap makes a blob about the pen width
		/// across. Dot does not override Move or IsHit, so clicking and dragging leave it alone.
		/// </summary>
		public class Dot : GraphicObject
		{
			private double m_x = 0;
			private double m_y = 0;
			private Color m_c = Color.Black;
			private float m_size = 1;

			public Dot(double x, double y, Color c, float size) : base()
			{
				m_x = x;
				m_y = y;
				m_c = c;
				m_size = size;
			}

			public double X
			{
				get { return m_x; }
				set { m_x = value; }
			}

			public double Y
			{
				get { return m_y; }
				set { m_y = value; }
			}

			public Color C
			{
				get { return m_c; }
			}

			public float Size
			{
				get { return m_size; }
			}

			public override void Draw(Graphics graphics)
			{
				try
				{
					float left = graphics.VisibleClipBounds.Left;
					float width = graphics.VisibleClipBounds.Width;
					float bottom = graphics.VisibleClipBounds.Bottom;
					float height = graphics.VisibleClipBounds.Height;
					Pen pen = new Pen(C,Size);
					pen.StartCap = System.Drawing.Drawing2D.LineCap.RoundAnchor;
					float x = (float)(left + width * X);
					float y = (float)(bottom - height * Y);
					graphics.DrawLine(pen,x,y,x+0.1f,y+0.1f);
					
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// (X,Y) is the lower-left corner in unit coordinates.
		/// </summary>
		public class Box : GraphicObject
		{
			private double m_x = 0;
			private double m_y = 0;
			private double m_width = 0;
			private double m_height = 0;
			private Color m_c = Color.Black;
			private bool m_filled = false;

			public Box(double x, double y, double width, double height, Color c, bool filled) : base()
			{
				m_x = x;
				m_y = y;
				m_width = width;
				m_height = height;
				m_c = c;
				m_filled = filled;
			}

			public double X
			{
				get { return m_x; }
			}

			public double Y
			{
				get { return m_y; }
			}

			public double Width
			{
				get { return m_width; }
			}

			public double Height
			{
				get { return m_height; }
			}

			public Color C
			{
				get { return m_c; }
			}

			public bool Filled
			{
				get { return m_filled; }
			}

			public override void Draw(Graphics graphics)
			{
				try
				{
					float left = graphics.VisibleClipBounds.Left;
					float width = graphics.VisibleClipBounds.Width;
					float bottom = graphics.VisibleClipBounds.Bottom;
					float height = graphics.VisibleClipBounds.Height;
					Pen pen = new Pen(C);
					float w = (float)(width*Width);
					float h = (float)(height*Height);
					float x = (float)(left + width * X);
					// GDI+ rectangles start at the top-left, so the height is subtracted: Y=0.5
					// and Height=0.25 on a 200-pixel-high area give a bottom at 100 and a top at
					// 50.
					float y = (float)(bottom - height * Y) - h;
					if (Filled)
						graphics.FillRectangle(pen.Brush,x,y,w,h);
					else
						graphics.DrawRectangle(pen,x,y,w,h);
					
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// The radius is scaled by width and by height separately, so on a non-square panel it is
		/// drawn as an ellipse, while IsHit measures round distance in unit coordinates.
		/// </summary>
		public class Circle : GraphicObject
		{
			private double m_x = 0.0;
			private double m_y = 0.0;
			private double m_radius = 0.0;
			private Color m_c = Color.Black;
			private bool m_filled = false;
			/// <summary>
			/// Single-level undo: only the values before the latest Move or Resize are kept. They
			/// start at -1, so an undo before any move puts the circle at (-1,-1).
			/// </summary>
			private double m_previousX = -1.0;
			private double m_previousY = -1.0;
			private double m_previousRadius = -1.0;

			public Circle(double x, double y, double radius, Color c, bool filled) : base()
			{
				m_x = x;
				m_y = y;
				m_radius = radius;
				m_c = c;
				m_filled = filled;
			}

			public double X
			{
				get { return m_x; }
				set { m_x = value; }
			}

			public double Y
			{
				get { return m_y; }
				set { m_y = value; }
			}

			public double Radius
			{
				get { return m_radius; }
				set { m_radius = value; }
			}

			public Color C
			{
				get { return m_c; }
			}

			public bool Filled
			{
				get { return m_filled; }
			}

			public override void Draw(Graphics graphics)
			{
				try
				{
					float left = graphics.VisibleClipBounds.Left;
					float width = graphics.VisibleClipBounds.Width;
					float bottom = graphics.VisibleClipBounds.Bottom;
					float height = graphics.VisibleClipBounds.Height;
					// Selected circles use a lighter colour, each channel 255 minus half the
					// original: red (255,0,0) becomes (128,255,255).
					Color colour = Selected ? Color.FromArgb(C.A,255-C.R/2,255-C.G/2,255-C.B/2) : C;
					Pen pen = new Pen(colour);
					pen.StartCap = System.Drawing.Drawing2D.LineCap.RoundAnchor;
					float x = (float)(left + width * X);
					float y = (float)(bottom - height * Y);
					float rX = (float)(width * Radius);
					float rY = (float)(height * Radius);
					if (Filled)
						graphics.FillEllipse(pen.Brush,x-rX,y-rY,2*rX,2*rY);
					else
						graphics.DrawEllipse(pen,x-rX,y-rY,2*rX,2*rY);
					
				}
				catch
				{
				}
			}

			/// <summary>
			/// A filled circle is hit anywhere inside Radius+uncertainty; an outline only in a band
			/// around its rim. With radius 0.1 and uncertainty 0.015, an outline is hit at
			/// distances between 0.085 and 0.115.
			/// </summary>
			public override bool IsHit(double x, double y, double uncertainty)
			{
				bool result = false;
				double distance = Math.Sqrt(Math.Pow(Math.Abs(x-X),2)+Math.Pow(Math.Abs(y-Y),2));
				if (Filled)
				{
					if (distance < (Radius + uncertainty))
						result = true;
				}
				else
				{
					if ((distance < (Radius + uncertainty)) && (distance > (Radius - uncertainty)))
						result = true;
				}
				return result;
			}

			public override void Move(double xDelta, double yDelta)
			{
				m_previousX = m_x;
				m_previousY = m_y;
				m_x += xDelta;
				m_y += yDelta;
			}

			public override void UndoLastMove()
			{
				m_x = m_previousX;
				m_y = m_previousY;
			}

			public override void Resize(double factor)
			{
				m_previousRadius = m_radius;
				m_radius *= factor;
			}

			public override void UndoLastResize()
			{
				m_radius = m_previousRadius;
			}
		}

        /// <summary>
        /// Inside VFGraph this name refers to this shape class, not the Windows Forms control.
        /// </summary>
        public class TextBox : GraphicObject
        {
            private string m_text = "";
            private double m_x = 0;
            private double m_y = 0;
            private double m_height = 0;
            private Color m_c = Color.Black;

            public TextBox(string text, double x, double y, double height, Color c)
                : base()
            {
                m_text = text;
                m_x = x;
                m_y = y;
                m_height = height;
                m_c = c;
            }

            public string Text
            {
                get { return m_text; }
            }

            public double X
            {
                get { return m_x; }
            }

            public double Y
            {
                get { return m_y; }
            }

            public double Height
            {
                get { return m_height; }
            }

            public Color C
            {
                get { return m_c; }
            }

            public override void Draw(Graphics graphics)
            {
                try
                {
                    float left = graphics.VisibleClipBounds.Left;
                    float width = graphics.VisibleClipBounds.Width;
                    float bottom = graphics.VisibleClipBounds.Bottom;
                    float height = graphics.VisibleClipBounds.Height;
                    Pen pen = new Pen(C);
                    Brush brush = pen.Brush;
                    float x = (float)(left + width * X);
                    // DrawString places text by its top-left corner, so (X,Y) is the top-left of
                    // the label, and y=1 puts it at the top edge.
                    float y = (float)(bottom - height * Y);
                    // The fraction of the clip height becomes the font size in points: 0.02 on a
                    // 300-pixel-high area gives 6.
                    float h = (float)(height * Height);
                    System.Drawing.Font font = new System.Drawing.Font(
                        System.Drawing.FontFamily.GenericSansSerif,h);
                    graphics.DrawString(Text, font, brush, x, y);
                }
                catch
                {
                }
            }
        }

		private void OnLoad(object sender, System.EventArgs e)
		{
		}

        /// <summary>
        /// Raised for clicks on the form itself; clicks on the main panel go to OnMouseDown.
        /// </summary>
        protected virtual void OnClick(object sender, System.EventArgs e)
		{
		}

		private void OnContextMenuPopup(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Prints straight to the default printer without a dialog; any printing error is
		/// discarded.
		/// </summary>
		private void OnItemPrintClick(object sender, System.EventArgs e)
		{
			try
			{
				System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
				pd.DocumentName = Text;
				pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.OnPrintDocument);
				pd.Print();
			}
			catch
			{
			}
		}

		private void OnMainPanelPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			DoPage(e.Graphics);
		}

		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		/// <summary>
		/// SelectionChanged is not raised and the removed objects' Selected flags are not reset.
		/// </summary>
		public void Clear()
		{
			try
			{
				// The selection is emptied with the drawing list, so no removed object stays
				// selected.
				m_graphicObjectList.Clear();
				m_selection.Clear();
				if (AutoUpdate)
					m_panelMain.Invalidate();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Goes through Deselect when the object is selected, so its flag is reset and
		/// SelectionChanged fires before it leaves the list.
		/// </summary>
		public void Remove(GraphicObject graphicObject)
		{
			try
			{
				if (m_selection.Contains(graphicObject))
					Deselect(graphicObject);
				m_graphicObjectList.Remove(graphicObject);
				if (AutoUpdate)
					m_panelMain.Invalidate();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Moving to the end draws the object last and makes it the first one hit; an object not
		/// yet in the list is appended.
		/// </summary>
		public void BringToFront(GraphicObject graphicObject)
		{
			try
			{
				m_graphicObjectList.Remove(graphicObject);
				m_graphicObjectList.Add(graphicObject);
				if (AutoUpdate)
					m_panelMain.Invalidate();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Index 0 is drawn first and hit-tested last; an object not yet in the list is inserted.
		/// </summary>
		public void SendToBack(GraphicObject graphicObject)
		{
			try
			{
				m_graphicObjectList.Remove(graphicObject);
				m_graphicObjectList.Insert(0,graphicObject);
				if (AutoUpdate)
					m_panelMain.Invalidate();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns null if construction or adding throws. Refresh redraws at once, once per added
		/// object; for many additions, set AutoUpdate to false first and back to true afterwards,
		/// and the setter then invalidates once.
		/// </summary>
		public Polygon AddPolygon(double[] x, double[] y, Color c, float width)
		{
			Polygon polygon = null;
			try
			{
				polygon = new Polygon(x,y,c,width);
				m_graphicObjectList.Add(polygon);
				if (AutoUpdate)
					Refresh();
			}
			catch
			{
			}
			return polygon;
		}

		public Dot AddDot(double x, double y, Color c, float size)
		{
			Dot dot = null;
			try
			{
				dot = new Dot(x,y,c,size);
				m_graphicObjectList.Add(dot);
				if (AutoUpdate)
					Refresh();
			}
			catch
			{
			}
			return dot;
		}

		public Box AddRectangle(double x, double y, double width, double height, Color c, bool filled)
		{
			Box box = null;
			try
			{
				box = new Box(x,y,width,height,c,filled);
				m_graphicObjectList.Add(box);
				if (AutoUpdate)
					Refresh();
			}
			catch
			{
			}
			return box;
		}

		public Circle AddCircle(double x, double y, double radius, Color c, bool filled)
		{
			Circle circle = null;
			try
			{
				circle = new Circle(x,y,radius,c,filled);
				m_graphicObjectList.Add(circle);
				if (AutoUpdate)
					Refresh();
			}
			catch
			{
			}
			return circle;
		}

        public TextBox AddText(string text, double x, double y, double height,
            Color c)
        {
            TextBox textBox = null;
            try
            {
                textBox = new TextBox(text, x, y, height, c);
                m_graphicObjectList.Add(textBox);
                if (AutoUpdate)
                    Refresh();
            }
            catch
            {
            }
            return textBox;
        }

        public void AddWaveForm(VFWaveFormData waveform, VFTimeDomainWindow window)
        {
            AddWaveForm(waveform, window, null);
        }

		/// <summary>
		/// Appends to the current list without clearing it, so call Clear first for a fresh
		/// display. The nine vertical lines fall at tenths of the time span and the seven
		/// horizontal lines at eighths of the level span, with the middle one of each set drawn two
		/// pixels wide.
		/// </summary>
		public void AddWaveForm(VFWaveFormData waveform, VFTimeDomainWindow window, 
            VFWaveFormParameters measurements)
		{
            int ii;
            double x0, y0;

            for (ii = 1; ii < 10; ii++)
            {
                double[] x = new double[2];
                x[0] = CalcX(window.StartTime.Value + 
                    (window.EndTime.Value - window.StartTime.Value)/10.0*ii,window);
                x[1] = x[0];
                double[] y = new double[2];
                y[0] = 0;
                y[1] = 1;
                if (ii != 5)
                    AddPolygon(x, y, Color.LightGray, 1);
                else 
                    AddPolygon(x, y, Color.LightGray, 2);
            }   

            for (ii = 1; ii < 8; ii++)
            {
                double[] x = new double[2];
                x[0] = 0;
                x[1] = 1;
                double[] y = new double[2];
                y[0] = CalcY(window.MinLevel.Value +
                    (window.MaxLevel.Value - window.MinLevel.Value) / 8 * ii, window);
                y[1] = y[0];
                if (ii != 4)
                    AddPolygon(x, y, Color.LightGray, 1);
                else
                    AddPolygon(x, y, Color.LightGray, 2);
            }   

            // Sample ii lies at StartTime + DeltaTime*ii; samples outside the window on either
            // axis are skipped. With a window from 0 to 1e-6 s, a waveform start of -1e-7 and a
            // step of 1e-8, sample 0 maps to x=-0.1 and is dropped, and sample 10 maps to x=0.
            for (ii=0; ii<waveform.Data.Count; ii++)
            {
                x0 = CalcX(waveform.StartTime.Value + waveform.DeltaTime.Value*ii,window);
                y0 = CalcY(waveform.Data[ii],window);
                if ((0<=x0 && x0<=1) && (0<=y0 && y0<=1))
                    AddDot(x0,y0,Color.Red,0);
            }

            Color sc = Color.Green;
            x0 = 0;
            y0 = 1;
            // Labels are 0.02 of the height and lines step down 1.5625*h = 0.03125, so the four
            // green labels sit at y 1, 0.96875, 0.9375 and 0.90625.
            double h = 0.02;
            AddText(string.Format("Delay (Center)   {0}s", VFNumber.ToFormattedNumberString(
                (window.EndTime.Value + window.StartTime.Value) / 2.0)),x0,y0,h,sc);
            x0 = 0; y0 -= 1.5625 * h;
            AddText(string.Format("{0}s/div", VFNumber.ToFormattedNumberString(
                (window.EndTime.Value - window.StartTime.Value) / 10.0)), x0, y0, h, sc);
            x0 = 0; y0 -= 1.5625 * h;
            AddText(string.Format("Offset   {0}V", VFNumber.ToFormattedNumberString(
                (window.MaxLevel.Value + window.MinLevel.Value) / 2.0)), x0, y0, h, sc);
            x0 = 0; y0 -= 1.5625 * h;
            AddText(string.Format("{0}V/div", VFNumber.ToFormattedNumberString(
                (window.MaxLevel.Value - window.MinLevel.Value) / 8.0)), x0, y0, h, sc);

            // The blue column starts at x=0.5. Only Amplitude resets y0 to 1; without it the next
            // line continues from the left column's last y0 and starts at 0.875. Both overshoot
            // lines follow MeasOverShoot, both jitter lines MeasRmsJitter, and both noise lines
            // MeasRmsNoise.
            if (measurements != null)
            {
                if (measurements.MeasAmplitude)
                {
                    x0 = 0.5; y0 = 1;
                    AddText(string.Format("Amplitude   {0}V", VFNumber.ToFormattedNumberString(
                        measurements.Amplitude.Value)), x0, y0, h, Color.Blue);
                }
                if (measurements.MeasOffset)
                {
                    x0 = 0.5; y0 -= 1.5625 * h;
                    AddText(string.Format("Offset   {0}V", VFNumber.ToFormattedNumberString(
                        measurements.Offset.Value)), x0, y0, h, Color.Blue);
                }
                if (measurements.MeasRisingTransitionTime)
                {
                    x0 = 0.5; y0 -= 1.5625 * h;
                    AddText(string.Format("RT   {0}s", VFNumber.ToFormattedNumberString(
                        measurements.RisingTransitionTime.Value)), x0, y0, h, Color.Blue);
                }
                if (measurements.MeasFallingTransitionTime)
                {
                    x0 = 0.5; y0 -= 1.5625 * h;
                    AddText(string.Format("FT   {0}s", VFNumber.ToFormattedNumberString(
                        measurements.FallingTransitionTime.Value)), x0, y0, h, Color.Blue);
                }
                if (measurements.MeasOverShoot)
                {
                    x0 = 0.5; y0 -= 1.5625 * h;
                    AddText(string.Format("Overshoot R   {0}%", VFNumber.ToFormattedNumberString(
                        measurements.OverShoot.Value)), x0, y0, h, Color.Blue);
                }
                if (measurements.MeasOverShoot)
                {
                    x0 = 0.5; y0 -= 1.5625 * h;
                    AddText(string.Format("Overshoot F   {0}%", VFNumber.ToFormattedNumberString(
                        measurements.OverShoot2.Value)), x0, y0, h, Color.Blue);
                }
                if (measurements.MeasRmsJitter)
                {
                    x0 = 0.5; y0 -= 1.5625 * h;
                    AddText(string.Format("RMS Jitter RE   {0}s", VFNumber.ToFormattedNumberString(
                        measurements.RmsJitter.Value)), x0, y0, h, Color.Blue);
                }
                if (measurements.MeasRmsJitter)
                {
                    x0 = 0.5; y0 -= 1.5625 * h;
                    AddText(string.Format("RMS Jitter FE   {0}s", VFNumber.ToFormattedNumberString(
                        measurements.RmsJitter2.Value)), x0, y0, h, Color.Blue);
                }
                if (measurements.MeasRmsNoise)
                {
                    x0 = 0.5; y0 -= 1.5625 * h;
                    AddText(string.Format("RMS Noise HIL   {0}V", VFNumber.ToFormattedNumberString(
                        measurements.RmsNoise.Value)), x0, y0, h, Color.Blue);
                }
                if (measurements.MeasRmsNoise)
                {
                    x0 = 0.5; y0 -= 1.5625 * h;
                    AddText(string.Format("RMS Noise LOL   {0}V", VFNumber.ToFormattedNumberString(
                        measurements.RmsNoise2.Value)), x0, y0, h, Color.Blue);
                }
            }
		}

		/// <summary>
		/// Maps StartTime to 0 and EndTime to 1, so 25e-9 in a window from 0 to 100e-9 gives 0.25.
		/// Equal bounds give an infinite or NaN double rather than an exception, and the range
		/// check in AddWaveForm then skips such samples.
		/// </summary>
		private double CalcX(double t, VFTimeDomainWindow window)
		{
			return (t - window.StartTime.Value) / (window.EndTime.Value - window.StartTime.Value);
		}

		/// <summary>
		/// Maps MinLevel to 0 (bottom) and MaxLevel to 1 (top) in the same way as CalcX.
		/// </summary>
		private double CalcY(double sample, VFTimeDomainWindow window)
		{
			return (sample - window.MinLevel.Value) / (window.MaxLevel.Value - window.MinLevel.Value);
		}

		public bool AutoUpdate
		{
			get { return m_autoUpdate; }
			// Turning updates back on invalidates once, so changes made while they were off
			// appear.
			set 
			{
				m_autoUpdate = value;
				if (value && m_panelMain != null)
					m_panelMain.Invalidate();
			}
		}

		/// <summary>
		/// The panel's outer size includes its 3D border, while painting scales to the clip bounds,
		/// so the mouse mapping and the painted mapping can differ by about the border width.
		/// </summary>
		public int DrawAreaWidth
		{
			get 
			{
				return m_panelMain.Width;
			}
		}

		public int DrawAreaHeight
		{
			get 
			{
				return m_panelMain.Height;
			}
		}
	}
}
