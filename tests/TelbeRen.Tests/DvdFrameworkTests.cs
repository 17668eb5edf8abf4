/*
 * Runs the D-PHY framework VFAgU7238A end to end against an in-process ScpiDeviceServer scope and
 * a Keysight or Agilent RemoteAte application. The tests cover connecting, configuring, running
 * tests, repeated runs with statistics, saving and loading projects, prompts, lost connections and
 * nested virtual runs. Each test opens a scope and an application in using blocks, connects the
 * framework through the scope's socket port and disposes both when it ends. Dialogs the framework
 * raises reach Answer through the shared VFDialogManager event. Answer records each one and closes
 * it with m_Answer as the operator's reply.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using ScpiDevice;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.UserInterface;
using Xunit;
using A = Agilent.Infiniium.AppFW.Remote;
using K = Keysight.DigitalTestApps.Framework.Remote;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Parts 028 and 014: the D-PHY compliance application VFAgU7238A (a VFDvdFramework) against the
	/// scope (ScpiDevice) and the application's remote API stand-in, served in-process on
	/// 127.0.0.1:9950. The dialogs the framework opens go through VFDialogManager,
	/// where the test answers them as the operator. Fixed remoting ports and the dialog manager are
	/// static, hence the collection.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class DvdFrameworkTests : IDisposable
	{
		/// <summary>
		/// A folder unique to each test instance, given to RemoteAte as its disk; Dispose removes
		/// it with everything in it.
		/// </summary>
		private readonly string m_Disk = Path.Combine(Path.GetTempPath(), "DvdFrameworkTests_" + Guid.NewGuid().ToString("N"));
		private readonly List<Form> m_Dialogs = new List<Form>();
		/// <summary>
		/// The reply every dialog gets; a test changes it before a prompt that should be refused,
		/// for example to No.
		/// </summary>
		private DialogResult m_Answer = DialogResult.OK;

		/// <summary>
		/// VFDialogManager is a singleton, so this handler stays attached until Dispose removes it
		/// and would otherwise keep taking dialogs meant for later tests.
		/// </summary>
		public DvdFrameworkTests() { VFDialogManager.GetInstance().ShowDialogEvent += Answer; }

		public void Dispose()
		{
			VFDialogManager.GetInstance().ShowDialogEvent -= Answer;
			// The check is needed because Directory.Delete throws when the folder does not exist.
			if (Directory.Exists(m_Disk))
				Directory.Delete(m_Disk, true);
		}

		/// <summary>The operator: types the lane into a data prompt and answers with m_Answer.</summary>
		private void Answer(object sender, Form dialog, bool modal)
		{
			// Kept so tests can assert how many dialogs reached the operator and of which type.
			m_Dialogs.Add(dialog);
			// Every text box gets "0", which the data prompt test reads back as prompt.Data.
			foreach (TextBox entry in dialog.Controls.OfType<TextBox>())
				entry.Text = "0";
			// Setting DialogResult on the form is the whole answer; no window input is involved.
			dialog.DialogResult = m_Answer;
		}

		private K.RemoteAte StartApplication(string name)
		{
			K.RemoteAte app = new K.RemoteAte(name, new Version(3, 10, 0, 0), m_Disk);
			// The tests set the config named VODHS and read that value back as the measurement, so
			// 0.2 passes within 0.14 to 0.27 and 0.3 fails.
			app.AddTest(1000, "Data HS Differential Voltage", "MIPI D-PHY CTS 1.1 Test 1.3.1", "VODHS", "V", 0.14, 0.27);
			// The value 2E-09 set later lies inside the 0.8 ns to 12.5 ns limits.
			app.AddTest(1001, "Data HS UI instantaneous", "MIPI D-PHY CTS 1.1 Test 1.4.1", "UIinst", "s", 0.8e-9, 12.5e-9);
			return app;
		}

		private static VFAgU7238A Connect(ScpiDeviceServer device, string prefix)
		{
			VFAgU7238A framework = new VFAgU7238A(false);
			// The library is chosen before Connect; the Agilent test shows it cannot be changed
			// once connected.
			framework.RemoteLibCompanyName = VFDvdFramework.RemoteLibCompanyNameE.Keysight;
			// The prefix is "" or "NOCHECK", and "NOCHECK" connects even when the application's
			// name does not match.
			framework.Connect(prefix + "TCPIP0::127.0.0.1::" + device.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
			return framework;
		}

		private static ScpiDeviceServer Scope()
		{
			// Port 0 is passed here, and the framework is always connected through the port the
			// server reports in device.Port.
			return new ScpiDeviceServer("Keysight Technologies,DSO91304A,MY1234,05.71.0000", 0);
		}

		// Job 2: connect, configure, run a test, repeat it with statistics, save and load a project, answer a prompt
		[Fact]
		public void Job_ConnectsConfiguresRunsTestsKeepsProjectsAndAnswersAPrompt()
		{
			using (ScpiDeviceServer device = Scope())
			using (K.RemoteAte app = StartApplication("MIPI D-PHY Test App"))
			{
				VFAgU7238A framework = Connect(device, "");
				Assert.True(framework.Connected);
				Assert.Equal("3.10.0.0", framework.DriverRevision);

				framework.SetConfig("VODHS", "0.2");
				Assert.Equal("0.2", framework.GetConfig("VODHS"));
				IVFDvdMeasurementResult result;
				Assert.True(framework.RunTest(1000, "lane 0", out result));
				// Compared as arrays so that one failure shows all four fields at once.
				Assert.Equal(new object[] { 1000, 0.2, true, "V" }, new object[] { result.TestId, result.ActualValue, result.Passed, result.Units });
				// The image path belongs to the application; the file is fetched as a stream and
				// decoded to check its width is 400.
				using (FileStream file = framework.GetRemoteFile(result.ImageFiles[0]))
				using (Bitmap image = new Bitmap(file))
					Assert.Equal(400, image.Width);
				Assert.Contains("<TestID>1000</TestID>", framework.GetResultXml());

				framework.SetConfig("UIinst", "2E-09");
				VFMeasurementStatSummary summary;
				// Three runs at a constant config give Count 3 and a Mean, Min and Max of 2e-9,
				// held in a single stats entry for the one test.
				Assert.True(framework.RunTestRepeated(1001, 3, out summary));
				VFMeasurementStats stats = (VFMeasurementStats)summary.ResultsAsArrayList.Cast<object>().Single();
				// TestID is compared as the string "1001", while result.TestId is an int.
				Assert.Equal(new object[] { "1001", 3.0, 2e-9, 2e-9, 2e-9 }, new object[] { stats.TestID, stats.Count, stats.Mean, stats.Min, stats.Max });

				// Saving, changing and then loading shows that the load restores 0.2, not that the
				// value merely stayed unchanged.
				framework.SaveSetting(@"C:\Projects\job2.proj");
				framework.SetConfig("VODHS", "9");
				framework.LoadSetting(@"C:\Projects\job2.proj");
				Assert.Equal("0.2", framework.GetConfig("VODHS"));

				// Every run ends with "All selected tests complete.", answered without the operator.
				Assert.Empty(m_Dialogs);
				// DataRequired makes the framework open a VFScopeDataInputDialog, and Answer types
				// "0" into it and replies OK.
				K.MessageEventArgs prompt = app.ShowMessage(new K.MessageEventArgs { Caption = "[Remote]Lane", Message = "Enter the lane number", DataRequired = true, Buttons = MessageBoxButtons.OKCancel });
				Assert.IsType<VFScopeDataInputDialog>(m_Dialogs.Single());
				Assert.Equal(DialogResult.OK, prompt.Response);
				Assert.Equal("0", prompt.Data);
				framework.Disconnect();
			}
		}

		// The callback port takes the prompts the application sends, and refuses an object passed by reference.
		[Fact]
		public void CallbackPort_TakesPromptsAndRefusesObjectReferences()
		{
			using (ScpiDeviceServer device = Scope())
			using (K.RemoteAte app = StartApplication("MIPI D-PHY Test App"))
			{
				Connect(device, "");
				// Port 9946 is used only after Connect; the proxy reaches the RemoteAte the
				// framework serves there.
				K.RemoteAte viaCallbackPort = (K.RemoteAte)Activator.GetObject(typeof(K.RemoteAte), "tcp://127.0.0.1:9946/" + typeof(K.RemoteAte).FullName);
				// This known caption is answered Yes automatically, even though its default button
				// is the second one, No.
				K.MessageEventArgs prompt = viaCallbackPort.ShowMessage(new K.MessageEventArgs { Caption = "[Remote]Continue and Delete Results?", Message = "Results exist.", Buttons = MessageBoxButtons.YesNo, DefaultButton = MessageBoxDefaultButton.Button2 });
				Assert.Equal(DialogResult.Yes, prompt.Response);
				// Passing an AteEventSink through the proxy must raise SecurityException, so the
				// port takes no object references.
				Assert.Throws<SecurityException>(() => viaCallbackPort.SetMessageSink(new K.Advanced.AteEventSink(app)));
			}
		}

		[Fact]
		public void Results_WithoutTheTestRunOrWithUnexpectedTestsGiveNoResult()
		{
			using (ScpiDeviceServer device = Scope())
			using (K.RemoteAte app = StartApplication("MIPI D-PHY Test App"))
			{
				VFAgU7238A framework = Connect(device, "");
				IVFDvdMeasurementResult result;
				// Test 4242 was never added, so the run returns false and leaves result null.
				Assert.False(framework.RunTest(4242, "", out result));
				Assert.Null(result);
				framework.SetConfig("VODHS", "0.2");
				// The return value is ignored; the run only puts test 1000's results in place.
				framework.RunTest(1000, "", out result);
				// The results held now are test 1000's only: none of the test asked for.
				Assert.False(framework.RunTest(4242, "", out result));
				Assert.Null(result);
				// The trailing ids list the tests whose results may be present: with 1000 and 1001
				// listed the run succeeds, but listing only 1001 makes test 1000's result
				// unexpected, so it fails.
				Assert.True(framework.RunTest(1001, "", out result, 1000, 1001));
				Assert.Equal(1001, result.TestId);
				Assert.False(framework.RunTest(1001, "", out result, 1001));
			}
		}

		[Fact]
		public void Prompts_KnownOnesAreAnsweredUnknownOnesGoToTheOperatorOrToTheCompletionHandler()
		{
			using (ScpiDeviceServer device = Scope())
			using (K.RemoteAte app = StartApplication("MIPI D-PHY Test App"))
			{
				VFAgU7238A framework = Connect(device, "");
				// A known caption is answered without any dialog, so m_Dialogs stays empty.
				K.MessageEventArgs prompt = app.ShowMessage(new K.MessageEventArgs { Caption = "[Remote]Continue and Delete Results?", Message = "Results exist.", Buttons = MessageBoxButtons.YesNo, DefaultButton = MessageBoxDefaultButton.Button2 });
				Assert.Equal(DialogResult.Yes, prompt.Response);
				Assert.Empty(m_Dialogs);

				// An unknown caption goes to the operator as a VFMessageBox whose Text drops the
				// "[Remote]" prefix, and the No set here becomes the response.
				m_Answer = DialogResult.No;
				prompt = app.ShowMessage(new K.MessageEventArgs { Caption = "[Remote]Question", Message = "Something the code does not know?", Buttons = MessageBoxButtons.YesNo });
				Assert.Equal(DialogResult.No, prompt.Response);
				VFMessageBox box = Assert.IsType<VFMessageBox>(m_Dialogs.Single());
				Assert.Equal("Question", box.Text);

				// Once a ScopeCompleteEventHandler is attached, the unknown prompt goes to it
				// instead of the operator, so the dialog count stays at one.
				framework.ScopeCompleteEventHandler += (src, args) => args.Response = DialogResult.Ignore;
				prompt = app.ShowMessage(new K.MessageEventArgs { Caption = "[Remote]Question", Message = "Something the code does not know?", Buttons = MessageBoxButtons.AbortRetryIgnore });
				Assert.Equal(DialogResult.Ignore, prompt.Response);
				Assert.Single(m_Dialogs);
			}
		}

		[Fact]
		public void LostConnection_RunGivesNoResult()
		{
			using (ScpiDeviceServer device = Scope())
			{
				VFAgU7238A framework;
				// The application is disposed at the end of the inner block, while the framework
				// object outlives it.
				using (K.RemoteAte app = StartApplication("MIPI D-PHY Test App"))
				{
					framework = Connect(device, "");
					framework.SetConfig("VODHS", "0.2");
				}
				IVFDvdMeasurementResult result;
				// A run after the application is gone returns false with a null result instead of
				// throwing.
				Assert.False(framework.RunTest(1000, "", out result));
				Assert.Null(result);
			}
		}

		[Fact]
		public void Connect_ToAnotherApplicationLaunchesOursAndFailsUnlessTheNameCheckIsOff()
		{
			using (ScpiDeviceServer device = Scope())
			using (K.RemoteAte app = StartApplication("SATA Test App"))
			{
				VFAgU7238A framework = new VFAgU7238A(false);
				framework.RemoteLibCompanyName = VFDvdFramework.RemoteLibCompanyNameE.Keysight;
				// The application answers as "SATA Test App", so Connect throws and the framework
				// stays disconnected.
				Assert.Throws<VFInstrumentConnectionException>(() => framework.Connect("TCPIP0::127.0.0.1::" + device.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false));
				Assert.False(framework.Connected);
				// Queried directly, the scope reports which application the framework asked it to
				// launch.
				VFAgDso scope = new VFAgDso();
				scope.Connect("TCPIP0::127.0.0.1::" + device.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
				Assert.Equal("\"MIPI D-PHY Test\"", scope.QueryString(":SYSTEM:LAUNCH?"));

				Assert.True(Connect(device, "NOCHECK").Connected);
			}
		}

		[Fact]
		public void AgilentLibrary_IsTakenWhenNoneIsChosenAndCannotBeChangedWhenConnected()
		{
			using (ScpiDeviceServer device = Scope())
			using (A.RemoteAte app = new A.RemoteAte("MIPI D-PHY Test App", new Version(3, 10, 0, 0), m_Disk))
			{
				app.AddTest(1000, "Data HS Differential Voltage", "", "VODHS", "V", 0.14, 0.27);
				VFAgU7238A framework = new VFAgU7238A(false);
				framework.Connect("TCPIP0::127.0.0.1::" + device.Port + "::SOCKET", TimeSpan.FromSeconds(5), true, false);
				framework.SetConfig("VODHS", "0.3");
				IVFDvdMeasurementResult result;
				Assert.True(framework.RunTest(1000, "", out result));
				// 0.3 lies above the 0.27 limit, so the test fails.
				Assert.Equal(new object[] { 0.3, false }, new object[] { result.ActualValue, result.Passed });
				// Each config is written as "name; value, " followed by CRLF.
				Assert.Equal("VODHS; 0.3, \r\n", framework.GetAllConfigs());
				Assert.Throws<NotSupportedException>(() => framework.RemoteLibCompanyName = VFDvdFramework.RemoteLibCompanyNameE.Keysight);
				framework.Disconnect();
			}
		}

		// Nested virtual runs: the application completes once, when the outer one ends.
		[Fact]
		public void VirtualRuns_NestedOnesCompleteOnceAtTheOuterEnd()
		{
			using (ScpiDeviceServer device = Scope())
			using (K.RemoteAte app = StartApplication("MIPI D-PHY Test App"))
			{
				VFAgU7238A framework = Connect(device, "");
				int completions = 0;
				// Counts the completions the application reports.
				framework.ScopeCompleteEventHandler += (src, args) => completions++;
				framework.StartVirtualRun();
				framework.StartVirtualRun();
				framework.EndVirtualRun();
				// The inner EndVirtualRun alone completes nothing; only the outer one does.
				Assert.Equal(0, completions);
				framework.EndVirtualRun();
				Assert.Equal(1, completions);
			}
		}
	}
}
