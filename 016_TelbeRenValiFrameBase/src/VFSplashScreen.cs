/*
 * Shows a borderless start window on its own background STA thread with its own message loop,
 * while any thread sets its four texts. Each setter stores its text and, once Load has put the
 * form in m_Form, posts UpdateLabels to the window thread with BeginInvoke. m_Lock guards m_Form,
 * which Close and FormClosed clear. Show blocks until Load, or a failure in Run, signals the
 * event.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// The start window. It runs on its own thread between Show and Close. The setters may be
	/// called from any thread at any time; without a shown window they only keep the text.
	/// </summary>
	public class VFSplashScreen
	{
		private static VFSplashScreen m_Instance = new VFSplashScreen();

		private object m_Lock = new object();
		private Form m_Form = null;
		private Label m_ProgramNameLabel, m_ProductVersionLabel, m_StationNameLabel, m_StatusMessageLabel;
		private string m_ProgramName = "";
		private string m_ProductVersion = "";
		private string m_StationName = "";
		private string m_StatusMessage = "";

		private VFSplashScreen()
		{
		}

		public static VFSplashScreen Instance
		{
			get { return m_Instance; }
		}

		public void SetProgramName(string programName)
		{
			m_ProgramName = programName;
			UpdateWindow();
		}

		public void SetProductVersion(string productVersion)
		{
			m_ProductVersion = productVersion;
			UpdateWindow();
		}

		public void SetStationName(string stationName)
		{
			m_StationName = stationName;
			UpdateWindow();
		}

		public void SetStatusMessage(string statusMessage)
		{
			m_StatusMessage = statusMessage;
			UpdateWindow();
		}

		/// <summary>
		/// Opens the window on its own thread and returns once it is shown. A second Show while
		/// the window is open does nothing.
		/// </summary>
		public void Show()
		{
			lock (m_Lock)
			{
				if (m_Form != null)
				{
					return;
				}
			}
			ManualResetEvent loaded = new ManualResetEvent(false);
			Thread t = new Thread(() => Run(loaded));
			t.Name = "SplashScreen";
			// A background thread does not keep the process alive, and Windows Forms needs a
			// single-threaded apartment.
			t.IsBackground = true;
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
			// Returns once Load has registered the form, or once Run has ended through its finally
			// block if building the form failed.
			loaded.WaitOne();
		}

		public void Close()
		{
			lock (m_Lock)
			{
				if (m_Form != null)
				{
					// The form may only be closed on its own thread, so Close is posted there;
					// m_Form is cleared at once so later setters stop posting updates.
					m_Form.BeginInvoke(new MethodInvoker(m_Form.Close));
					m_Form = null;
				}
			}
		}

		private void Run(ManualResetEvent loaded)
		{
			try
			{
				Form f = new Form();
				f.FormBorderStyle = FormBorderStyle.None;
				f.StartPosition = FormStartPosition.CenterScreen;
				f.ShowInTaskbar = false;
				f.Size = new Size(420, 160);
				f.BackColor = Color.White;
				f.Icon = (Icon)VFBaseIconCollection.Icons[BaseIconType.Eye];
				m_StatusMessageLabel = AddLabel(f, 8.25f, FontStyle.Regular);
				m_StationNameLabel = AddLabel(f, 9.75f, FontStyle.Regular);
				m_ProductVersionLabel = AddLabel(f, 9.75f, FontStyle.Regular);
				// Top-docked labels added later sit above earlier ones, so the program name ends
				// up first; the status label is then moved to the bottom.
				m_ProgramNameLabel = AddLabel(f, 12f, FontStyle.Bold);
				m_StatusMessageLabel.Dock = DockStyle.Bottom;
				f.Load += (sender, e) =>
				{
					lock (m_Lock)
					{
						// Set only here, when the window handle exists, so BeginInvoke in the
						// setters has a target; UpdateLabels then shows any texts set before Show.
						m_Form = f;
					}
					UpdateLabels();
					loaded.Set();
				};
				f.FormClosed += (sender, e) =>
				{
					lock (m_Lock)
					{
						if (m_Form == f)
						{
							m_Form = null;
						}
					}
				};
				Application.Run(f);
			}
			catch (Exception e)
			{
				VFLog2.Instance.Log(e);
			}
			finally
			{
				loaded.Set();
			}
		}

		private static Label AddLabel(Form f, float size, FontStyle style)
		{
			Label label = new Label();
			label.Dock = DockStyle.Top;
			label.Height = 34;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Font = new Font(FontFamily.GenericSansSerif, size, style);
			f.Controls.Add(label);
			return label;
		}

		private void UpdateWindow()
		{
			lock (m_Lock)
			{
				if (m_Form != null)
				{
					m_Form.BeginInvoke(new MethodInvoker(UpdateLabels));
				}
			}
		}

		private void UpdateLabels()
		{
			m_ProgramNameLabel.Text = m_ProgramName;
			m_ProductVersionLabel.Text = m_ProductVersion;
			m_StationNameLabel.Text = m_StationName;
			m_StatusMessageLabel.Text = m_StatusMessage;
		}
	}
}
