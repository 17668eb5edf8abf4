/*
 * Exercises the user interface library by driving it as an operator would. Controls are built and
 * read on the shared UI thread through OnUI. Dialogs are shown from Task.Run or other threads, and
 * the test thread polls Application.OpenForms with Await until the expected form is visible, then
 * sets fields and presses buttons. Done then waits on the showing task to read what the dialog
 * returned. Each instance owns a temporary directory made in the constructor and removed in
 * Dispose, which also asks forms left open to close.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.UserInterface;
using Xunit;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 037 (TelbeRen.ValiFrame.UserInterface): its jobs. Dialogs are opened from a "sequence" thread and
	/// answered from the test thread like an operator would; every wait ends after a timeout.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class UserInterfaceTests : IDisposable
	{
		/// <summary>
		/// Only the value type of the VFEnum row in the grid test, so that setting an enum by its
		/// name can be checked.
		/// </summary>
		private enum Slope { Rising, Falling }

		/// <summary>
		/// Reading TestUi.Main starts the shared UI thread on first use; the field lets Dispose
		/// leave that window open while closing the rest.
		/// </summary>
		private readonly Form m_Main = TestUi.Main;
		/// <summary>
		/// A GUID without hyphens gives each test instance its own folder for log and settings
		/// files.
		/// </summary>
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "UserInterfaceTests_" + Guid.NewGuid().ToString("N"));

		public UserInterfaceTests()
		{
			Directory.CreateDirectory(m_Dir);
		}

		public void Dispose()
		{
			// Without waiting: a form another class left open may belong to a thread that no longer takes messages, and a
			// blocking Invoke onto it waits for ever under Mono (a CI run hung here).
			foreach (Form f in OnUI(() => Application.OpenForms.Cast<Form>().Where(f => f != m_Main).ToArray()))
				f.BeginInvoke((Action)f.Close);
			// Recursive, because tests write files such as logs and LicenseInformation.txt into
			// the folder.
			Directory.Delete(m_Dir, true);
		}

		/// <summary>
		/// Runs f on the UI thread and blocks until its result is back, or runs it directly when
		/// already there.
		/// </summary>
		private static T OnUI<T>(Func<T> f) { return TestUi.Invoke(f); }

		/// <summary>
		/// A failed assert here means the dialog shown by the task was never closed within 20 s;
		/// otherwise Result is what the dialog returned.
		/// </summary>
		private static T Done<T>(Task<T> sequence) { Assert.True(sequence.Wait(20000), "the sequence thread is still waiting"); return sequence.Result; }

		/// <summary>
		/// Polls up to 200 times, 50 ms apart, for the first visible open form of type T. The
		/// optional ready check also runs on the UI thread, so it may read the form's controls and
		/// wait for its contents, not only its appearance.
		/// </summary>
		private T Await<T>(Func<T, bool> ready = null) where T : Form
		{
			for (int i = 0; i < 200; i++)
			{
				T form = OnUI(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible));
				if (form != null && (ready == null || OnUI(() => ready(form))))
					return form;
				Thread.Sleep(50);
			}
			throw new TimeoutException(typeof(T).Name + " not shown");
		}

		/// <summary>
		/// Depth first, each child followed by its descendants, so controls inside panels and group
		/// boxes are found too; it reads Controls, so callers run it inside OnUI.
		/// </summary>
		private static Control[] All(Control c) { return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k))).ToArray(); }

		/// <summary>
		/// First throws when nothing matches, which fails the test at that point.
		/// </summary>
		private static T Get<T>(Form f, Func<T, bool> which) where T : Control { return OnUI(() => All(f).OfType<T>().First(which)); }

		/// <summary>
		/// The button is matched by its exact text and clicked through PerformClick on the UI
		/// thread, so the form's own click handlers run.
		/// </summary>
		private static void Click(Form f, string text) { Button b = Get<Button>(f, x => x.Text == text); TestUi.Invoke(b.PerformClick); }

		/// <summary>
		/// The grid is placed in a new, shown form so its PropertyGridControl exists before
		/// SetProperties fills it; Dispose closes that form.
		/// </summary>
		private VFPropertyGrid ShowGrid(VFPropertyOwner owner)
		{
			return OnUI(() => { Form f = new Form(); VFPropertyGrid g = new VFPropertyGrid { Dock = DockStyle.Fill }; f.Controls.Add(g); g.SetProperties(owner); f.Show(); return g; });
		}

		[Fact]
		public void Job1_PropertyGridEditsValuesEnumsAndBooleansAndRefusesWrongText()
		{
			VFPropertyOwner owner = new VFPropertyOwner("Scope Setup");
			VFValue amplitude = new VFValue("Amplitude", 0.5, 0, 1, UnitType.Voltage, "");
			VFEnum<Slope> slope = new VFEnum<Slope>("Trigger Slope", Slope.Rising, "");
			VFBoolean output = new VFBoolean("Output Enabled", true, "");
			owner.Properties.AddRange(new object[] { amplitude, slope, output });
			VFPropertyGrid grid = ShowGrid(owner);
			// Rows are taken from the grid's SelectedObject through TypeDescriptor, the same
			// descriptors the grid itself edits.
			PropertyDescriptorCollection rows = OnUI(() => TypeDescriptor.GetProperties(grid.PropertyGridControl.SelectedObject));
			// Sets a row from text, as typing into the grid would; the 0 is returned only because
			// OnUI needs a result.
			Action<string, string> edit = (name, text) => OnUI(() => { rows.Cast<PropertyDescriptor>().First(p => p.DisplayName == name).SetValue(grid.PropertyGridControl.SelectedObject, text); return 0; });
			Assert.Equal(new[] { "Amplitude", "Trigger Slope", "Output Enabled" }, rows.Cast<PropertyDescriptor>().Select(p => p.DisplayName));
			// Within the 0 to 1 range: the millivolt prefix is applied, so the value becomes 0.7.
			edit("Amplitude", "700 mV");
			edit("Trigger Slope", "Falling");
			edit("Output Enabled", "false");
			// Text that is no number: the asserts below show Amplitude still holds 0.7.
			edit("Amplitude", "abc");
			Assert.Equal(0.7, amplitude.Value, 12);
			Assert.Equal(Slope.Falling, slope.Value);
			Assert.False(output.Value);
		}

		[Fact]
		public void PropertyGridIsRefreshedWhenTheProgramChangesAValueOnAnotherThread()
		{
			VFPropertyOwner owner = new VFPropertyOwner("Owner");
			VFValue level = new VFValue("Level", 1, UnitType.Voltage);
			owner.Properties.Add(level);
			VFPropertyGrid grid = ShowGrid(owner);
			// The selected grid item before the change; a different item object afterwards shows
			// the grid was rebuilt.
			GridItem before = OnUI(() => grid.PropertyGridControl.SelectedGridItem);
			// Set from the test thread, off the UI thread, as the program would from a sequence.
			level.Value = 2;
			Assert.NotSame(before, OnUI(() => grid.PropertyGridControl.SelectedGridItem));
		}

		/// <summary>
		/// The viewer holds exactly one text box, and the highlighted entry is its selection.
		/// </summary>
		private string SelectedLogLine(VFLogFileViewer viewer) { return OnUI(() => All(viewer).OfType<TextBox>().Single().SelectedText); }

		[Fact]
		public void Job2_LogFileViewerLoadsALogAndHighlightsTheEntry()
		{
			string file = Path.Combine(m_Dir, "ValiFrame.log");
			// Entries go through VFLogEntry.ToString, so the file has the line format the viewer
			// parses.
			using (VFLogFileWriter writer = new VFLogFileWriter(file, false))
				foreach (string text in new[] { "Station created", "Procedure 5010005 needs calibration", "Procedure 5010030 passed" })
					writer.WriterLine(new VFLogEntry(null, text, VFLogSeverityTypeE.Info).ToString());
			VFLogFileViewer viewer = OnUI(() => new VFLogFileViewer());
			// The number is the entry to find; the returned flag says whether loading succeeded.
			Assert.True(OnUI(() => viewer.LoadLogFile(file, 5010005)));
			// TrimEnd drops any line end taken into the selection before matching the end of the
			// entry.
			Assert.EndsWith("Info: Procedure 5010005 needs calibration,", SelectedLogLine(viewer).TrimEnd());
		}

		[Fact]
		public void LogFileViewerHighlightsTheEntryNotItsDigitsInAnEarlierTimeStampOrId()
		{
			string file = Path.Combine(m_Dir, "digits.log");
			// The first line holds 17 inside 5010017 and in its time stamp, so a plain text search
			// would stop there; the test expects the second line.
			File.WriteAllText(file, "12/17/2026 06:04:12> Info: Procedure 5010017 passed, Seq\n12/17/2026 06:04:13> Info: Procedure 17 needs calibration, Seq\n");
			VFLogFileViewer viewer = OnUI(() => new VFLogFileViewer());
			Assert.True(OnUI(() => viewer.LoadLogFile(file, 17)));
			Assert.Contains("Procedure 17 needs calibration", SelectedLogLine(viewer));
		}

		[Fact]
		public void LogFileViewerWithoutEntrySelectsTheLastLineAlsoInCrLfFiles()
		{
			string file = Path.Combine(m_Dir, "windows.log");
			// Windows line ends: the expected selection includes the last line's trailing \r\n.
			File.WriteAllText(file, "first 1\r\nsecond 2\r\nlast 3\r\n");
			VFLogFileViewer viewer = OnUI(() => new VFLogFileViewer());
			// -1 names no entry, which the test name says selects the last line.
			OnUI(() => viewer.LoadLogFile(file, -1));
			Assert.Equal("last 3\r\n", SelectedLogLine(viewer));
		}

		[Fact]
		public void Job3_MessageBoxFromTheSequenceIsAnsweredByTheOperator()
		{
			// Show blocks on this thread-pool thread until the operator answers.
			Task<DialogResult> sequence = Task.Run(() => VFMessageBox.Show("Connect the DUT.", "Tx Switch Calibration", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1));
			// Cancel is pressed though Button1 is the default, so the result shows which button
			// was used.
			Click(Await<VFMessageBox>(), "Cancel");
			Assert.Equal(DialogResult.Cancel, Done(sequence));
		}

		[Fact]
		public void Job3_UserInputReturnsTheEnteredText()
		{
			VFUserInputDialog input = new VFUserInputDialog();
			input.SetLabelText("S/N");
			input.PredefineValue("DUT-");
			// In this dialog ShowDialog returns the entered text, not a DialogResult.
			Task<string> sequence = Task.Run(() => input.ShowDialog());
			VFUserInputDialog shown = Await<VFUserInputDialog>();
			// Enabled picks the input field among the form's text boxes.
			TextBox field = Get<TextBox>(shown, t => t.Enabled);
			Assert.Equal("DUT-", OnUI(() => field.Text));
			TestUi.Invoke(() => field.Text = "DUT-0042");
			Click(shown, "OK");
			Assert.Equal("DUT-0042", Done(sequence));
		}

		[Fact]
		public void Job3_ScopeDataInputRefusesAnEmptyEntry()
		{
			VFScopeDataInputDialog dialog = new VFScopeDataInputDialog("Data", "Lane count:");
			Task<DialogResult> sequence = Task.Run(() => dialog.ShowDialog());
			VFScopeDataInputDialog shown = Await<VFScopeDataInputDialog>();
			// OK with an empty field: 300 ms later the showing task must still be waiting.
			Click(shown, "OK");
			Thread.Sleep(300);
			Assert.False(sequence.IsCompleted);
			TestUi.Invoke(() => Get<TextBox>(shown, t => true).Text = "4");
			Click(shown, "OK");
			Assert.Equal(DialogResult.OK, Done(sequence));
			// InputData is read after the dialog closed and still holds the entry.
			Assert.Equal("4", dialog.InputData);
		}

		[Fact]
		public void Job3_ActionFormReleasesTheWaitingProcedureWhenAnsweredFromAnotherThread()
		{
			AutoResetEvent clicked = new AutoResetEvent(false);
			VFSynchronizedUserActionForm form = new VFSynchronizedUserActionForm(clicked);
			form.SetText("Set Marker B to the Term Enable signal");
			form.SetButtonText("Done");
			// Shown on a background thread of its own, so the click below comes from a thread
			// other than the one running the form.
			new Thread(() => form.ShowDialog()) { IsBackground = true }.Start();
			Await<VFSynchronizedUserActionForm>();
			// Called straight from the test thread; the event given to the constructor is what a
			// waiting procedure blocks on.
			form.PerformActionButtonClick();
			Assert.True(clicked.WaitOne(10000));
			// The form hides itself after the click.
			Assert.False(OnUI(() => form.Visible));
		}

		[Fact]
		public void Job3_DecisionFormReportsTheButtonAndCanBeAskedAgain()
		{
			ButtonE pressed = ButtonE.None;
			// The callback runs on each answer, so pressed is overwritten by the second round.
			VFSynchronizedUserDecisionForm form = new VFSynchronizedUserDecisionForm(b => pressed = b);
			form.SetNotOkButtonText("&Bit Errors");
			Task<DialogResult> first = Task.Run(() => form.ShowDialog());
			Await<VFSynchronizedUserDecisionForm>();
			// Pressed programmatically; the first Done only waits for the dialog to close.
			form.PerformClick(ButtonE.Red);
			Done(first);
			Assert.Equal(ButtonE.Red, pressed);
			form.SetText("Was the test data received without errors?");
			Task<DialogResult> second = Task.Run(() => form.ShowDialog());
			// Waits until the text box shows the new question, so OK reaches the second showing
			// and not the closing first one.
			Click(Await<VFSynchronizedUserDecisionForm>(f => f.Controls.OfType<TextBox>().Single().Text.StartsWith("Was")), "OK");
			Done(second);
			Assert.Equal(ButtonE.Green, pressed);
		}

		[Fact]
		public void HostSubscribedToShowDialogEventAnswersInsteadOfAWindow()
		{
			// The handler sets the result itself, Yes when modal and No otherwise, and Show is
			// expected to return it without opening a window.
			VFDialogHandler host = (sender, dialog, modal) => dialog.DialogResult = modal ? DialogResult.Yes : DialogResult.No;
			VFDialogManager.GetInstance().ShowDialogEvent += host;
			try
			{
				Assert.Equal(DialogResult.Yes, Done(Task.Run(() => VFMessageBox.Show("Continue?", "Host", MessageBoxButtons.YesNo, MessageBoxIcon.Question))));
				Assert.Empty(OnUI(() => Application.OpenForms.OfType<VFMessageBox>().ToArray()));
			}
			finally
			{
				// Removed in finally because the instance from GetInstance serves every other
				// test's dialogs too.
				VFDialogManager.GetInstance().ShowDialogEvent -= host;
			}
		}

		[Fact]
		public void ConnectionSetupShowsTheRtfDescriptionAndCancelReturnsCancel()
		{
			// RTF: \par breaks the line and {\b ... \b0} marks bold; the shown text keeps the
			// space before each \b0 and the one before the arrow, hence two spaces.
			VFConnectionSetup setup = new VFConnectionSetup("Receiver Test", @"Connect:\par {\b AWG Channel 1 \b0} -> {\b Scope Channel 4 \b0}", null);
			ConnectionSetupDialog dialog = new ConnectionSetupDialog(setup, null);
			Task<DialogResult> procedure = Task.Run(() => VFDialogManager.GetInstance().ShowDialog(dialog));
			ConnectionSetupDialog shown = Await<ConnectionSetupDialog>();
			string text = OnUI(() => Get<RichTextBox>(shown, r => true).Text);
			Assert.Contains("AWG Channel 1  -> Scope Channel 4", text);
			Assert.DoesNotContain("\\b", text);
			Click(shown, "Cancel");
			Assert.Equal(DialogResult.Cancel, Done(procedure));
		}

		[Fact]
		public void Job4_SequenceResultDialogShowsPassedAndFailedIcons()
		{
			// Both tables share the keys: 1 passed, 2 failed.
			Hashtable names = new Hashtable { { 1, "DUT 1" }, { 2, "DUT 2" } };
			Hashtable results = new Hashtable { { 1, true }, { 2, false } };
			VFSequenceResultDialog dialog = OnUI(() => { VFSequenceResultDialog d = new VFSequenceResultDialog(names, results); d.Show(); return d; });
			// A row's icon is the picture box at the same Top as the name's text box; pixel (16,
			// 6) of its background image is sampled.
			Func<string, Color> iconCentre = name => OnUI(() =>
			{
				TextBox row = All(dialog).OfType<TextBox>().Single(t => t.Text == name);
				PictureBox icon = All(dialog).OfType<PictureBox>().Single(p => p.Top == row.Top);
				return ((Bitmap)icon.BackgroundImage).GetPixel(16, 6);
			});
			Assert.True(iconCentre("DUT 1").G > 120 && iconCentre("DUT 1").R < 100, "passed is green");
			Assert.True(iconCentre("DUT 2").R > 150 && iconCentre("DUT 2").G < 100, "failed is red");
		}

		[Fact]
		public void Job4_StartDelayDialogKeepsHoursAndMinutes()
		{
			// 25 hours, more than one day, must come back whole from both properties.
			VFStartDelayEditDialog dialog = OnUI(() => { VFStartDelayEditDialog d = new VFStartDelayEditDialog { PauseFirstStart = new TimeSpan(25, 37, 0), PauseFurtherStarts = new TimeSpan(1, 5, 0) }; d.Show(); return d; });
			Assert.Equal(new TimeSpan(25, 37, 0), OnUI(() => dialog.PauseFirstStart));
			Assert.Equal(new TimeSpan(1, 5, 0), OnUI(() => dialog.PauseFurtherStarts));
		}

		[Fact]
		public void StartDelayOfHundredHoursIsRefused()
		{
			VFStartDelayEditDialog dialog = new VFStartDelayEditDialog();
			// No form needs showing: the setter itself throws.
			Assert.Throws<ArgumentOutOfRangeException>(() => dialog.PauseFirstStart = new TimeSpan(100, 0, 0));
		}

		[Fact]
		public void Job4_ResultCommentIsTakenWhenTheButtonIsPressed()
		{
			VFProcedureResultCommentDialog dialog = OnUI(() => { VFProcedureResultCommentDialog d = new VFProcedureResultCommentDialog("Cable replaced"); d.Show(); return d; });
			// Typed with Windows line ends.
			TestUi.Invoke(() => Get<TextBox>(dialog, t => true).Text = "Cable replaced\r\nretest ok");
			Click(dialog, "Update Comment in Database");
			// The comment taken at the button press keeps only \n between lines.
			Assert.Equal("Cable replaced\nretest ok", dialog.Comment);
		}

		[Fact]
		public void Job5_LicensingDialogShowsNoLicenceAndWritesTheLicenceInformation()
		{
			// Settings mode and settings XML are global; they are saved here and restored in
			// finally so later tests see them unchanged.
			SettingsModeE oldMode = VFComponent.SettingsMode;
			string oldSettings = VFPropertyOwner.Settings.OuterXml;
			VFComponent.SettingsMode = SettingsModeE.XmlDocument;
			try
			{
				// Root points at the test folder, where the dialog writes LicenseInformation.txt.
				Assert.True(VFDirectories.SetDirectory("Root", m_Dir));
				VFLicensingDialog dialog = OnUI(() => { VFLicensingDialog d = new VFLicensingDialog(); d.Show(); return d; });
				// Without a licence the written information is only ", ".
				Assert.Equal(", ", File.ReadAllText(Path.Combine(m_Dir, "LicenseInformation.txt")).TrimEnd('\r', '\n'));
				// Every visible text box is empty and the Demo Mode group is hidden.
				Assert.All(OnUI(() => All(dialog).OfType<TextBox>().Where(t => t.Visible).Select(t => t.Text).ToArray()), Assert.Empty);
				Assert.False(OnUI(() => All(dialog).OfType<GroupBox>().Single(g => g.Text == "Demo Mode").Visible));
			}
			finally
			{
				VFComponent.SettingsMode = oldMode;
				// Settings are cleared before the saved XML is loaded back, so nothing added
				// during the test remains.
				VFPropertyOwner.ClearSettings();
				VFPropertyOwner.Settings.LoadXml(oldSettings);
			}
		}
	}
}
