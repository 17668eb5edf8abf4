using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.ValiFrame.ValiFrameRemote;

namespace ValiFrameRemoteExample
{
	/// <summary>
	/// Drives the program as a host does: list the applications, initialise one, list and select
	/// procedures, run two of them, print the XML results; dialogs are answered with their default.
	/// Arguments: the application ("CPhy", "DPhy"; default the first one found), then the IDs of
	/// the procedures to run (default the first two).
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			using (ValiFrameRemote remote = new ValiFrameRemote())
			{
				string[] applications = remote.GetApplications();
				Console.WriteLine("Applications: " + string.Join(", ", applications));
				string application = args.Length > 0 ? args[0] : applications[0];

				remote.StatusChanged += (sender, description) => Console.WriteLine("Status: " + description);
				remote.DialogPopUp += (sender, dialog) =>
				{
					Console.WriteLine("Dialog ({0}): {1}", dialog.DialogType, dialog.DialogText);
					dialog.DialogResult = dialog.DefaultDialogResult;
				};
				try
				{
					if (!remote.InitApplication(application))
					{
						Console.WriteLine("Application " + application + " could not be created.");
						return 1;
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("Application " + application + " could not be initialised: " + e.Message);
					return 1;
				}

				remote.ConfigureProductNoDialog();
				int[] ids;
				string[] names;
				remote.GetProcedures(out ids, out names);
				for (int i = 0; i < ids.Length; i++)
				{
					Console.WriteLine("{0}: {1}", ids[i], names[i]);
				}

				remote.SetXmlResultFormat(ResultFormatE.Version2);
				string[] results = null;
				int[] selected = args.Length > 1 ? args.Skip(1).Select(int.Parse).ToArray() : ids.Take(2).ToArray();
				// RunProcedures blocks; the sequencer updates the tree of this thread meanwhile,
				// so this thread keeps handling its messages as a host's UI thread does.
				Thread run = new Thread(() => remote.RunProcedures(selected, out results));
				run.Start();
				while (run.IsAlive)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				foreach (string result in results)
				{
					Console.WriteLine(result);
				}
			}
			return 0;
		}
	}
}
