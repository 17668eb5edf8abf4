using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.CompilerServices;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Shows each progress window on its own thread with its own dialog loop, so the calling thread
	/// can keep working while the bar is visible. Windows are looked up by the id returned from
	/// Show.
	/// </summary>
	public class VFProgressBar:VFObject
	{
		public VFProgressBar()
		{

		}
		private static bool m_running = false;

		private static Hashtable m_progressBarWindows = new Hashtable();
		private static Hashtable m_progressBars = new Hashtable();
		private static long m_progressBarIDCounter = -1;

		private static string m_caption="";

		[MethodImpl(MethodImplOptions.Synchronized)]
		public static long Show(string caption)
		{
			m_running = false;
			try
			{
				
				// The id is bumped before the thread starts, and Run reads the counter to pick its
				// id. Show is synchronized, so only one call at a time bumps and hands out an id.
				Thread t = new Thread(new ThreadStart(Run));
				
				m_progressBarIDCounter += 1; 
				t.Name = String.Format("ProgressBar{0}", m_progressBarIDCounter);
				m_caption = caption;

				t.Start();
				// Busy-waits until Run has registered the form and bar, so the returned id can be
				// used right away. If Run throws before setting the flag, this loop never ends.
				while (!m_running)
				{
					Thread.Sleep(1);
				}

			}
			catch(Exception e)
			{
				VFLog2.Instance.Log(e);
				return -1;
			}
			// Returns -1 only when starting the thread fails; otherwise it returns the id shared
			// with Run.
			return m_progressBarIDCounter;
		}

		/// <summary>
		/// Marshals the value onto the progress thread that owns the bar.
		/// Progress outside 0..100 is clamped, and an unknown id is ignored.
		/// </summary>
		public static void UpdateProgress(long progressBarID, int progress)
		{
			ProgressBar p = m_progressBars[progressBarID] as ProgressBar;
			if(progress < 0)
			{
				progress = 0;
			}
			else if(progress > 100)
			{
				progress = 100;
			}
			if(p != null)
			{
				if (p.InvokeRequired)
				{
					p.Invoke(new MethodInvoker(() => p.Value = progress));
				}
				else
				{
					p.Value = progress;
				}
			}
		}

		/// <summary>
		/// Marshals both the caption and the value onto the window's own thread. Progress is
		/// clamped to 0..100, e.g. 150 becomes 100.
		/// </summary>
		public static void UpdateProgress(long progressBarID, string caption, int progress)
		{
			Form f = m_progressBarWindows[progressBarID] as Form;
			if (f != null)
			{
				if (f.InvokeRequired)
				{
					f.Invoke(new MethodInvoker(() => f.Text = caption));
				}
				else
				{
					f.Text = caption;
				}
				
			}

			

			ProgressBar p = m_progressBars[progressBarID] as ProgressBar;
			if (progress < 0)
			{
				progress = 0;
			}
			else if (progress > 100)
			{
				progress = 100;
			}
			if (p != null)
			{
				if (p.InvokeRequired)
				{
					p.Invoke(new MethodInvoker(() => p.Value = progress));
				}
				else
				{
					p.Value = progress;
				}

				
			}
		}
		
		private static void Run()
		{
			long id = m_progressBarIDCounter;
			Form f = new Form();
			
			m_progressBarWindows.Add(id, f);
			
			f.Icon = (Icon)VFBaseIconCollection.Icons[BaseIconType.Eye];
			f.Text = m_caption;
			f.StartPosition = FormStartPosition.CenterScreen;
			f.Width = 250;
			f.Height = 50;
			f.Left = 320;
			f.Top = 200;
			f.BackColor = Color.LightYellow;
			ProgressBar p = new ProgressBar();
			p.Parent = f;
			p.Dock = DockStyle.Fill;
			p.Minimum = 0;
			p.Maximum = 100;
			p.Step = 1;
			p.Value = 0;
			m_progressBars.Add(id, p);
			m_running = true;
			// Blocks this thread until the window closes. The entries are removed only afterwards,
			// so IsActive stays true for the whole time the dialog is shown.
			f.ShowDialog();
			
			m_progressBarWindows.Remove(id);
			m_progressBars.Remove(id);
		}

		public static bool IsActive(long progressBarID)
		{
			Form f = m_progressBarWindows[progressBarID] as Form;
			if (f == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The 200 ms pause keeps a briefly shown bar visible before it closes. An unknown id does
		/// nothing.
		/// </summary>
		public static void Hide(long progressBarID)
		{
			try
			{
				Form f = m_progressBarWindows[progressBarID] as Form;
				Thread.Sleep(200);
				if (f != null)
				{
					if (f.InvokeRequired)
					{
						f.Invoke(new MethodInvoker(() => f.Close()));
					}
					else
					{
						f.Close();
					}
				}
			}
            catch(System.Exception e)
			{

				VFLog2.Instance.Log(e);
			}


		}

		/// <summary>
		/// Closes each window on its own thread, then clears both tables. Any Run threads still
		/// ending will try to remove ids that are already gone, which a Hashtable allows.
		/// </summary>
		public static void HideAll()
		{
			try
			{
				Thread.Sleep(200);
				foreach (Form f in new ArrayList(m_progressBarWindows.Values))
				{
					if (f != null)
					{
						if (f.InvokeRequired)
						{
							f.Invoke(new MethodInvoker(() => f.Close()));
						}
						else
						{
							f.Close();
						}
					}
				}
				m_progressBarWindows.Clear();
				m_progressBars.Clear();
			}
			catch (System.Exception e)
			{

				VFLog2.Instance.Log(e);
			}
		}

	}
}
