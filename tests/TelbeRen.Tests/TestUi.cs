using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelbeRen.Tests
{
	/// <summary>
	/// The one UI thread of the test process (Mono's Windows Forms deadlocks with several): an off-screen main window run
	/// with Application.Run, started on first use, where VFDialogManager shows the dialogs as on the program's main window.
	/// While Operator is set, a timer there hands it every other visible form every 200 ms, to answer or close it.
	/// </summary>
	public static class TestUi
	{
		private static readonly Lazy<Form> s_Main = new Lazy<Form>(Start);

		public static Action<Form> Operator;

		public static Form Main { get { return s_Main.Value; } }

		public static void Invoke(Action action) { Invoke<object>(() => { action(); return null; }); }

		// Runs the action under a culture with a decimal comma (de-DE) and gives the thread its culture back.
		public static void InCommaCulture(Action action)
		{
			System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try { action(); }
			finally { Thread.CurrentThread.CurrentCulture = culture; }
		}

		public static T Invoke<T>(Func<T> func)
		{
			if (!Main.InvokeRequired) return func();
			IAsyncResult call = Main.BeginInvoke(func);
			if (!call.AsyncWaitHandle.WaitOne(120000)) throw new TimeoutException("the UI thread did not answer");
			return (T)Main.EndInvoke(call);
		}

		[DllImport("libX11.so.6")]
		private static extern int XInitThreads();

		// The program's viewer windows run on threads of their own: before the first window, Xlib is made safe for
		// threads and Mono's X input method (whose event filter crashed with several threads) is turned off.
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void InitX()
		{
			XInitThreads();
			Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
		}

		private static Form Start()
		{
			Form main = null;
			ManualResetEvent shown = new ManualResetEvent(false);
			Thread ui = new Thread(() =>
			{
				main = new Form { Text = "Main", ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(-2000, -2000, 200, 100) };
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
				// Forms of other threads (the viewer's) come and go meanwhile: a failed tick is left to the next.
				timer.Tick += (s, e) =>
				{
					Form[] forms;
					try { forms = Application.OpenForms.Cast<Form>().Where(f => f != main && f.Visible).ToArray(); } catch (Exception) { return; }
					foreach (Form f in forms)
						try { Operator?.Invoke(f); } catch (Exception) { }
				};
				timer.Start();
				main.Shown += (s, e) => shown.Set();
				Application.Run(main);
			}) { IsBackground = true, Name = "Test UI" };
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			if (!shown.WaitOne(30000)) throw new TimeoutException("the test UI thread did not start");
			return main;
		}
	}
}

namespace System.Runtime.CompilerServices
{
	internal sealed class ModuleInitializerAttribute : Attribute { }
}
