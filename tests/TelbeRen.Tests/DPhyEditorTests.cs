/*
 * Tests that drive the "MIPI D-PHY Editor" plug-in through a host environment rooted in a fresh
 * temporary folder, with the plug-in module initialized against a menu that records what it
 * registers. Each test creates its own model of that kind and sets editor properties through the
 * state core's property proxies by full name. It then runs command actions either directly or by
 * queuing them as a remote client would, and follows background runs by polling the run status and
 * progress. The class sits in the "TelbeRen static state" collection, so xUnit does not run it in
 * parallel with other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Agilent.SeriesM80XX.Api.ApplicationPlugins;
using Agilent.SeriesM80XX.Api.Errors;
using Agilent.SeriesM80XX.Api.InstrumentState;
using Agilent.SeriesM80XX.Api.Presentation.Shell;
using TelbeRen.DPhyEditor.DPhy;
using TelbeRen.DPhyEditor.DPhy.Model;
using TelbeRen.ValiFrame.Instruments;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 004: the "MIPI D-PHY Editor" plug-in on the host API stand-in: the module registers the
	/// plug-in, the model's state core runs the editor's command actions.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class DPhyEditorTests : IDisposable
	{
		/// <summary>
		/// Records, in registration order, the text of each view-open menu entry and the view model
		/// name of each open validation, so Job 1 can compare the whole sequence.
		/// </summary>
		private class Menu : IMenuService
		{
			public readonly List<string> Entries = new List<string>();

			public void RegisterViewOpenMenu(MenuEntry menuEntry, OpenViewArgs openViewArgs)
			{
				Entries.Add(menuEntry.Text);
			}

			public void RegisterViewOpenValidation(string viewModelName, ViewOpenValidation validation)
			{
				Entries.Add(viewModelName);
			}
		}

		/// <summary>
		/// The "N" format gives 32 hex digits without dashes, so each test instance gets its own
		/// folder; Dispose deletes it recursively.
		/// </summary>
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "DPhyEditorTests" + Guid.NewGuid().ToString("N"));
		private readonly PluginEnvironment m_Environment;
		private readonly Menu m_Menu = new Menu();

		public DPhyEditorTests()
		{
			m_Environment = new PluginEnvironment(m_Dir);
			// Initialize has to run before Model(), because CreateNewPluginModel looks the plug-in
			// up by the kind name the module registers.
			new DPhyPlugInModule(m_Environment, m_Menu).Initialize();
		}

		public void Dispose()
		{
			Directory.Delete(m_Dir, true);
		}

		private DPhyPluginModel Model()
		{
			IPluginModel model;
			// A new instance name on each call lets one test create several models, as the cancel
			// test does.
			IExecutionState state = m_Environment.PluginAdministration.CreateNewPluginModel("MIPI D-PHY Editor", "DPHY" + Guid.NewGuid().ToString("N"), out model);
			Assert.True(state.IsOk, state.ListAllMessages());
			return (DPhyPluginModel)model;
		}

		private static void Set(DPhyPluginModel model, string key, object value)
		{
			// The key becomes "^DPHY1.<key>$", and Single() fails unless exactly one proxy
			// matches. Assigning Value throws when the state core refuses the value, which the
			// lane and HsTtc limit tests rely on.
			model.PublicStateCore.PropertyProxies.GetPropertyProxiesByFullName("^DPHY1." + key + "$").Single().Value = value;
		}

		private static object Get(DPhyPluginModel model, string key)
		{
			return model.PublicStateCore.PropertyProxies.GetPropertyProxiesByFullName("^DPHY1." + key + "$").Single().Value;
		}

		private static void Ok(IExecutionState state)
		{
			Assert.True(state.IsOk, state.ListAllMessages());
		}

		/// <summary>
		/// The M8195 model with offline mode is what lets the connection succeed without
		/// instruments; the same model without offline mode fails to connect, as
		/// Connect_FailingInstrumentsLeaveTheEditorDisconnected shows. ConnectDisconnectInstruments
		/// toggles, so a second call disconnects.
		/// </summary>
		private static DPhyPluginModel ConnectOffline(DPhyPluginModel model)
		{
			Set(model, "Link.AWG Setup.AwgModel", AwgModelType.M8195);
			Set(model, "Link.AWG Setup.OfflineMode", true);
			Ok(model.ConnectDisconnectInstruments());
			Assert.True(model.IsConnected);
			return model;
		}

		// Job 1
		[Fact]
		public void Module_RegistersKindStateCoreAndLicences()
		{
			Assert.Contains("MIPI D-PHY Editor", m_Environment.PluginAdministration.ListPluginKinds());
			Assert.Equal(new[] { "MIPI D-PHY Editor", "TelbeRen.DPhyEditor.DPhyMainViewModel" }, m_Menu.Entries);
			// Distinct keeps the first-seen order of the reported options, so both the order and
			// the set are checked.
			Assert.Equal(new[] { "DT1", "DN1", "DD1", "DTA", "DNA", "DDA" }, m_Environment.ReportedLicenses.Select(l => l.Value.Option).Distinct());
			DPhyPluginModel model = Model();
			// The defaults are the M8190 model, one lane and seven voltage levels.
			Assert.Equal(AwgModelType.M8190, model.AwgModel.Value);
			Assert.Equal(NumberOfLanesType.LANE1, model.NumberOfLanes.Value);
			Assert.Equal(7, model.DPhyPluginModuleAbstractionLayer.VoltageLevels.Count);
		}

		/// <summary>Runs a command action of the state core as a remote client (024) does.</summary>
		private static IExecutionState Post(DPhyPluginModel model, string functionalBlock, string name, string action)
		{
			// Registering "test" on every call lets Post be used more than once on the same model.
			model.PublicStateCore.CommandExecution.Clients.RegisterClient("test");
			using (CommandExecutionSynchronization sync = new CommandExecutionSynchronization())
			{
				// The indexer picks the named command out of those returned for the block and
				// action name, and the command is queued under the client's ticket like a remote
				// request.
				model.PublicStateCore.CommandExecution.CommandQ.Enqueue(model.PublicStateCore.CommandExecution.Clients.GetTicket("test"),
					model.PublicStateCore.CommandActionHandler.GetCommandActionCommand(null, null, functionalBlock, name)[action], sync);
				// Waiting at most 10 s turns a command that never signals into a failed assertion
				// rather than a hung test.
				Assert.True(sync.SyncEvent.WaitOne(10000));
				return sync.ExecState;
			}
		}

		private static void WaitForRunEnd(DPhyPluginModel model)
		{
			// Polls at most 200 times at 50 ms, about 10 s. It stops early only once the run has
			// left Running and Progress has reached 1; on timeout it returns quietly and the
			// following asserts report the state.
			for (int i = 0; i < 200 && (model.RunStatus == RunStatus.Running || model.Progress != 1); i++)
				System.Threading.Thread.Sleep(50);
		}

		// Job 2
		[Fact]
		public void CommandActions_ConnectCalibrateStartTriggerModifyBlockAndCalibrationTables()
		{
			DPhyPluginModel model = ConnectOffline(Model());
			// A minimal sequence with HS rate 1e9, LP rate 10e6 and a single block named Init,
			// used once in the sequence.
			File.WriteAllText(Path.Combine(m_Dir, "seq.txt"), "HsFreq: 1e9\nLpFreq: 10e6\nBlocks:\nInit: LP11N20, LP110100;\nSequence:\n1.Init,1;\n");
			Set(model, "Data.Pattern.SequenceFileName", Path.Combine(m_Dir, "seq.txt"));
			MipiPatternGenerator generator = model.DPhyPluginModuleAbstractionLayer.DPhyFrameGenerator;
			Assert.Equal("Init", generator.Sequence.Blocks.Single().Name);
			// The M8195A step response the generator de-embeds, shipped with the calibration data.
			generator.CalibrationTablePath = m_Dir;
			// A header line and 301 samples at 20 ps steps, covering 0 to 6 ns, of
			// 0.5·(1+tanh((t−3 ns)/0.4 ns)). For example, i = 150 gives t = 3 ns and the value
			// 0.5. The "R" format with the invariant culture writes doubles that read back
			// exactly. The file goes into CalibrationTablePath, set just before, and must exist
			// before the calibration runs.
			File.WriteAllLines(Path.Combine(m_Dir, "Mipi_M8195ADeembedding.dat"), new[] { "#Version=1.0" }.Concat(Enumerable.Range(0, 301).Select(i =>
				(i * 20e-12).ToString("R", CultureInfo.InvariantCulture) + " " + (0.5 * (1 + Math.Tanh((i * 20e-12 - 3e-9) / 4e-10))).ToString("R", CultureInfo.InvariantCulture))));
			Set(model, "Data.Pattern.ModifyBlockPayload", "Data;Init;LP110000");
			Ok(model.ExecuteCommandAction("Pattern", "ExecuteModifyBlockPayload"));

			// Calibrate is queued as a remote client would send it, so the returned state only
			// covers the command itself; the run is then awaited and must end Complete.
			Ok(Post(model, "System", "Calibrate", "DPhyCalibrateCommandScpi"));
			WaitForRunEnd(model);
			Assert.Equal(RunStatus.Complete, model.RunStatus);
			Assert.True(model.IsCalibrated);

			// Start, a trigger and Stop must each succeed offline, leaving the AWGs stopped.
			Ok(model.ExecuteCommandAction("System", "Start"));
			Ok(model.SendTrigger());
			Ok(model.ExecuteCommandAction("System", "Stop"));
			Assert.False(model.AreAwgsRunning);

			Set(model, "Link.Calibration.Channel", "Clock");
			Ok(model.ExecuteCommandAction("Calibration", "GetCalibrationTable"));
			// The content holds several tables joined by '$'; the first begins with
			// DiffAmplitudeCalibrationHs, and only that one is saved.
			string tables = (string)Get(model, "Link.Calibration.Content");
			Assert.StartsWith("(\"DiffAmplitudeCalibrationHs", tables);
			Set(model, "Link.Save Calibration.TableContent", tables.Split('$')[0]);
			Set(model, "Link.Save Calibration.TablePath", m_Dir);
			Ok(model.ExecuteCommandAction("Save Calibration", "SaveCalibration"));
			// Offline mode saves under the Offline subfolder of the table path, and exactly one
			// such file is expected there.
			Assert.Single(Directory.GetFiles(Path.Combine(m_Dir, "Offline"), "DiffAmplitudeCalibrationHs*.txt"));

			Ok(model.ConnectDisconnectInstruments());
			Assert.False(model.IsConnected);
		}

		// Job 3
		[Fact]
		public void Apply_RefusedWithoutLicenceWhileDataRatesStillComputeThePattern()
		{
			DPhyPluginModel model = ConnectOffline(Model());
			// Apply as a command action is refused with a licence message. Calling model.Apply()
			// directly is accepted, but its run ends Failed, with no sequence applied and no
			// licence.
			IExecutionState state = model.ExecuteCommandAction("System", "Apply");
			Assert.Contains(state.ErrorMessages, e => e.Message.Contains("license is missing"));
			Ok(model.Apply());
			WaitForRunEnd(model);
			Assert.Equal(RunStatus.Failed, model.RunStatus);
			Assert.False(model.IsSequenceApplied || model.LicenseAvailable);

			Set(model, "Link.High Speed Mode.DataRate", 2e9);
			Set(model, "Link.Low Power Mode.DataRate", 20e6);
			Assert.Equal(2e9, Get(model, "Link.High Speed Mode.HsDataRateCalculated"));
			Assert.Equal(20e6, Get(model, "Link.Low Power Mode.LpDataRateCalculated"));
			// 20e6 gives an LP bit of 50 ns, and the expected pulse width of 25 ns is half of
			// that; the comparison is to 15 decimal places.
			Assert.Equal(25e-9, (double)Get(model, "Lane.Disturbances.LpPulseWidth"), 15);
		}
	
		[Fact]
		public void ConnectionProperties_M8190KeepsOneLaneOthersTakeMore()
		{
			DPhyPluginModel model = Model();
			// On the M8190 model a second lane is refused with a message and the lane count stays
			// at one; once the model is M8195, two lanes are accepted.
			Exception refused = Assert.ThrowsAny<Exception>(() => Set(model, "Link.AWG Setup.Lanes", NumberOfLanesType.LANE2));
			Assert.Contains("More than one Data lane", refused.Message);
			Assert.Equal(NumberOfLanesType.LANE1, model.NumberOfLanes.Value);
			Set(model, "Link.AWG Setup.AwgModel", AwgModelType.M8195);
			Set(model, "Link.AWG Setup.Lanes", NumberOfLanesType.LANE2);
			Assert.Equal(NumberOfLanesType.LANE2, model.NumberOfLanes.Value);
		}

		[Fact]
		public void HsTtcLimit_60psForM8190And20psForM8195()
		{
			DPhyPluginModel model = Model();
			Set(model, "Link.High Speed Mode.HsTtc", 100e-12);
			// On the M8190 model 30 ps is refused while 100 ps is accepted; after switching to
			// M8195, 90 ps and then 30 ps are both accepted.
			Assert.ThrowsAny<Exception>(() => Set(model, "Link.High Speed Mode.HsTtc", 30e-12));
			Set(model, "Link.AWG Setup.AwgModel", AwgModelType.M8195);
			Set(model, "Link.High Speed Mode.HsTtc", 90e-12);
			Set(model, "Link.High Speed Mode.HsTtc", 30e-12);
			Assert.Equal(30e-12, model.HsTtc.Value);
		}

		[Fact]
		public void Commands_RefusedWithoutConnection()
		{
			DPhyPluginModel model = Model();
			Assert.Contains("not established", model.ExecuteCommandAction("System", "Calibrate").ListAllMessages());
			Assert.Contains("Please click the connect button", model.ExecuteCommandAction("System", "Apply").ListAllMessages());
			Assert.False(model.IsCalibrated || model.IsSequenceApplied);
		}

		[Fact]
		public void Connect_FailingInstrumentsLeaveTheEditorDisconnected()
		{
			DPhyPluginModel model = Model();
			Set(model, "Link.AWG Setup.AwgModel", AwgModelType.M8195);
			// M8195 without offline mode finds no instruments, so the editor ends neither
			// connected nor connecting and keeps showing the connection view.
			IExecutionState state = model.ConnectDisconnectInstruments();
			Assert.Contains("Failed to connect to instruments", state.ListAllMessages());
			Assert.False(model.IsConnected || model.IsConnecting);
			Assert.True(model.ShowConnectionView);
		}

		/// <summary>Cancels the command that runs now from another thread, as the host's abort does.</summary>
		private static void CancelFromAnotherThread(DPhyPluginModel model)
		{
			ICommandExecution execution = model.PublicStateCore.CommandExecution;
			ICommandCancelOverlappedCommand cancel = execution.CommandFactory.GetCommand<ICommandCancelOverlappedCommand>();
			// The flag makes the queued cancel command abort whatever command is executing at that
			// moment.
			cancel.AbortActiveCommandExecution = true;
			execution.Clients.RegisterClient("abort");
			// The enqueue runs on a pool thread because the caller sits inside an event raised by
			// the running command. The task waits only until Enqueue returns, not for the cancel
			// to finish.
			Task.Run(() =>
			{
				using (CommandExecutionSynchronization sync = new CommandExecutionSynchronization())
					execution.CommandQ.Enqueue(execution.Clients.GetTicket("abort"), cancel, sync);
			}).Wait();
		}

		/// <summary>The status of the inner command that a System command action runs, as the host reads it.</summary>
		private static OverlappedCommandState InnerStatus(DPhyPluginModel model, string name, string field)
		{
			// The action key is built as "DPhy" + name + "Command", e.g. "DPhyApplyCommand". The
			// chain then goes Handler → Behaviour → the named private field, and any missing
			// member makes this throw.
			object action = model.PublicStateCore.CommandActionHandler.GetCommandActionCommand(null, null, "System", name)["DPhy" + name + "Command"];
			object handler = action.GetType().GetProperty("Handler").GetValue(action);
			object behaviour = handler.GetType().GetProperty("Behaviour").GetValue(handler);
			return ((IOverlappedCommand)behaviour.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(behaviour)).Status;
		}

		[Fact]
		public void Cancel_WhileACommandRunsStaysCancelled()
		{
			DPhyPluginModel model = ConnectOffline(Model());
			// Setting the licence lets Apply get past its licence check and reach the generator.
			model.LicenseAvailable = true;
			File.WriteAllText(Path.Combine(m_Dir, "seq.txt"), "HsFreq: 1e9\nLpFreq: 10e6\nBlocks:\nInit: LP11N20, LP110100;\nSequence:\n1.Init,1;\n");
			Set(model, "Data.Pattern.SequenceFileName", Path.Combine(m_Dir, "seq.txt"));
			// Apply is cancelled at the generator's first progress report, before its abort checks.
			bool cancelled = false;
			model.DPhyPluginModuleAbstractionLayer.DPhyFrameGenerator.Progress += (sender, e) =>
			{
				// The flag keeps later progress reports from queuing further cancels.
				if (!cancelled) CancelFromAnotherThread(model);
				cancelled = true;
			};
			// The outer command action still reports success; only the inner command's status
			// shows the cancel.
			Ok(model.ExecuteCommandAction("System", "Apply"));
			Assert.Equal(OverlappedCommandState.Cancelled, InnerStatus(model, "Apply", "m_IscApplyCommand"));

			// A reset cancelled while it writes the defaults is not followed by an apply, which
			// would report the missing licence here.
			model = ConnectOffline(Model());
			cancelled = false;
			model.PropertyChanged += (sender, e) =>
			{
				// A second, fresh model, so that the reset starts from a connected and uncancelled
				// state.
				if (e.PropertyName == "PropertiesEditable" && !cancelled) CancelFromAnotherThread(model);
				cancelled = true;
			};
			Ok(model.ExecuteCommandAction("System", "ResetToDefault"));
			Assert.Equal(OverlappedCommandState.Cancelled, InnerStatus(model, "ResetToDefault", "m_IscResetToDefaultCommand"));
		}
	}
}
