using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Shows each message window on its own thread, like VFProgressBar. Windows are looked up by
	/// the id returned from Show; an unknown id (such as -1) is ignored.
	/// </summary>
	public static class VFMessageWindow
	{
		private static object m_lock = new object();
		private static Hashtable m_messageWindows = new Hashtable();
		private static Hashtable m_textBoxes = new Hashtable();
		private static long m_messageWindowIDCounter = -1;

		/// <summary>
		/// Returns the id of the new window once it is shown. If the window could not be opened, the
		/// id is unknown to the other methods.
		/// </summary>
		public static long Show(string caption)
		{
			long id;
			lock (m_lock)
			{
				m_messageWindowIDCounter += 1;
				id = m_messageWindowIDCounter;
			}
			ManualResetEvent shown = new ManualResetEvent(false);
			Thread t = new Thread(() => Run(id, caption, shown));
			t.Name = String.Format("MessageWindow{0}", id);
			t.IsBackground = true;
			t.Start();
			shown.WaitOne();
			return id;
		}

		private static void Run(long id, string caption, ManualResetEvent shown)
		{
			try
			{
				Form f = new Form();
				f.Icon = (Icon)VFBaseIconCollection.Icons[BaseIconType.Eye];
				f.Text = caption;
				f.StartPosition = FormStartPosition.CenterScreen;
				f.Width = 400;
				f.Height = 250;
				TextBox t = new TextBox();
				t.Parent = f;
				t.Dock = DockStyle.Fill;
				t.Multiline = true;
				t.ReadOnly = true;
				t.ScrollBars = ScrollBars.Vertical;
				t.BackColor = Color.LightYellow;
				f.Load += (sender, e) =>
				{
					lock (m_lock)
					{
						m_messageWindows[id] = f;
						m_textBoxes[id] = t;
					}
					shown.Set();
				};
				f.FormClosed += (sender, e) =>
				{
					lock (m_lock)
					{
						m_messageWindows.Remove(id);
						m_textBoxes.Remove(id);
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
				shown.Set();
			}
		}

		/// <summary>
		/// Appends the text as it is; callers end lines with "\n" themselves.
		/// </summary>
		public static void AppendText(long messageWindowID, string text)
		{
			lock (m_lock)
			{
				TextBox t = m_textBoxes[messageWindowID] as TextBox;
				if (t != null)
				{
					t.BeginInvoke(new MethodInvoker(() => t.AppendText(text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine))));
				}
			}
		}

		public static void Hide(long messageWindowID)
		{
			lock (m_lock)
			{
				Form f = m_messageWindows[messageWindowID] as Form;
				if (f != null)
				{
					f.BeginInvoke(new MethodInvoker(f.Close));
				}
			}
		}

		public static void HideAll()
		{
			lock (m_lock)
			{
				foreach (Form f in m_messageWindows.Values)
				{
					f.BeginInvoke(new MethodInvoker(f.Close));
				}
			}
		}
	}
}
