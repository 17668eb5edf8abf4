using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// The start of the stand-alone program: command line, splash screen, Init, station and family,
	/// then the main window.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Arguments: a station dll ("CPhyStation.dll"), a settings file ("x.xml") and the names of
		/// ValiFrameStartParameterE (AUTOMATIC, COMPACT_WINDOW).
		/// </summary>
		[STAThread]
		public static int Main(string[] args)
		{
			VFCulture.UseInvariantCulture();
			// An exception that nothing caught leaves the support information in Temp\SupportInformation.zip.
			AppDomain.CurrentDomain.UnhandledException += (s, e) => SaveSupportInformation(e.ExceptionObject, Path.Combine(VFDirectories.GetDirectory("Temp"), "SupportInformation.zip"));
			ValiFrame valiFrame = ValiFrame.Instance;
			foreach (string arg in args)
			{
				ValiFrameStartParameterE parameter;
				if (arg.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
				{
					valiFrame.ExplicitStationDll = arg;
				}
				else if (arg.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
				{
					valiFrame.XmlSettingFilePath = arg;
					valiFrame.StartParameter[(int)ValiFrameStartParameterE.XML_SETTING_MODE] = true;
				}
				else if (Enum.TryParse(arg, true, out parameter) && Enum.IsDefined(typeof(ValiFrameStartParameterE), parameter))
				{
					valiFrame.StartParameter[(int)parameter] = true;
				}
			}

			VFSplashScreen.Instance.Show();
			valiFrame.Init();
			// Init only logs its errors; CheckInit tells whether station and family are there.
			string error = null;
			try
			{
				valiFrame.CheckInit();
				if (!valiFrame.CreateStation() || !valiFrame.CreateFamily())
				{
					error = "Station or family could not be created.";
				}
				else if (valiFrame.Family.Products.Count == 0)
				{
					error = "The family loaded no product.";
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			// Closed before any other window opens, so that the main window is the first open
			// form, which VFDialogManager shows the dialogs of other threads on.
			VFSplashScreen.Instance.Close();
			if (error != null)
			{
				MessageBox.Show(error + Environment.NewLine + "Log file: " + VFLog2.Instance.Filename, "ValiFrame", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 1;
			}

			// The splash and the message windows close on their own threads. Mono WinForms copes
			// badly with windows of several threads, and VFDialogManager takes the first open form
			// for the UI thread: wait (at most 5 s) until they are gone.
			for (int i = 0; i < 500 && Application.OpenForms.Count > 0; i++)
			{
				Thread.Sleep(10);
			}
			Application.Run(new MainWindow(valiFrame, valiFrame.StartParameter[(int)ValiFrameStartParameterE.COMPACT_WINDOW]));

			valiFrame.SaveSettings();
			valiFrame.Close();
			valiFrame.Dispose();
			return 0;
		}

		/// <summary>
		/// Zips logs, system and version information, screenshots and the exception (null from the Help menu).
		/// </summary>
		public static void SaveSupportInformation(object exception, string zipFile)
		{
			new VFInformationCollector().SaveInformationToFiles(Path.Combine(VFDirectories.GetDirectory("Temp"), "SupportInformation"), exception, zipFile);
		}
	}
}
