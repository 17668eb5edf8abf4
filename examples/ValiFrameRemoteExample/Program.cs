using System;
using System.Linq;
using TelbeRen.ValiFrame.ValiFrameRemote;

namespace ValiFrameRemoteExample
{
	/// <summary>
	/// Drives the program as a host does: list the applications, initialise one, list and select
	/// procedures, run two of them, print the XML results; dialogs are answered with their default.
	/// Argument: the application ("CPhy", "DPhy"); default the first one found.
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

				int[] ids;
				string[] names;
				remote.GetProcedures(out ids, out names);
				for (int i = 0; i < ids.Length; i++)
				{
					Console.WriteLine("{0}: {1}", ids[i], names[i]);
				}

				remote.SetXmlResultFormat(ResultFormatE.Version2);
				string[] results;
				remote.RunProcedures(ids.Take(2).ToArray(), out results);
				foreach (string result in results)
				{
					Console.WriteLine(result);
				}
			}
			return 0;
		}
	}
}
