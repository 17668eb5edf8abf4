/*
 * Builds a small station, family, product and procedure tree, shows it in a WinForms tree on the
 * test UI thread, and drives a VFSequencer through whole runs, checking the events, procedure
 * calls, results, saved files and dialogs that come out. Build wires the objects and subscribes to
 * StatusChanged, which records each event as text and sets m_Complete when a Complete without a
 * target arrives. Run clears that record, begins the sequence and blocks on the signal. OnLog and
 * AnswerForm collect the side effects: log texts, and every form the UI raises, which AnswerForm
 * confirms or closes so that modal dialogs never stall a run. Build must come before Run, Ui
 * asserts on the tree and any use of m_Sequencer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Data;
using TelbeRen.ValiFrame.Instruments;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;
using Xunit;
using Action = System.Action;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 033 (TelbeRen.ValiFrame.Sequence): its six jobs and the sequencer's error paths, with a small
	/// station, family, product and procedures of the test's own (the real ones come with 019/020/026/027). The tree
	/// lives in a form on the test UI thread, where the operator answers dialogs. The report preview needs an installed
	/// printer (CI starts cupsd with a PDF queue).
	/// </summary>
	[Collection("TelbeRen static state")]
	public class SequenceTests : IDisposable
	{
		/// <summary>
		/// A fresh folder per test instance, so runs never see each other's stored results; Dispose
		/// deletes it.
		/// </summary>
		private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "SequenceTests_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Captured before the constructor changes the mode, so Dispose can put the shared static
		/// state back for the other tests of the collection.
		/// </summary>
		private readonly SettingsModeE m_OldMode = VFComponent.SettingsMode;
		private readonly string m_OldSettings = VFPropertyOwner.Settings.OuterXml;
		/// <summary>
		/// Filled from the log event, which can fire on the sequencer's thread while the test
		/// thread reads, hence every access is locked.
		/// </summary>
		private readonly List<string> m_Log = new List<string>();
		/// <summary>
		/// One entry per form, as type name and title, added the first time AnswerForm sees it.
		/// </summary>
		private readonly List<string> m_Forms = new List<string>();
		/// <summary>
		/// Each entry is the change type plus the target's name when there is one, e.g. "Init Test
		/// Station" or plain "Complete"; Run clears it.
		/// </summary>
		private readonly List<string> m_Events = new List<string>();
		private readonly ManualResetEvent m_Complete = new ManualResetEvent(false);
		/// <summary>
		/// A per-run hook called from the StatusChanged handler, where the abort, pause and skip
		/// tests act at a chosen step.
		/// </summary>
		private Action<VFSequenceEventArgs> m_OnEvent;
		private TestStation m_Station;
		private TestProduct m_Product;
		private VFSequencer m_Sequencer;
		private Form m_Form;
		private TreeView m_Tree;

		public SequenceTests()
		{
			Directory.CreateDirectory(Path.Combine(m_Dir, "Root"));
			Directory.CreateDirectory(Path.Combine(m_Dir, "Temp"));
			VFComponent.SettingsMode = SettingsModeE.Run;
			// Root and Temp point into the test folder, so result worksheets and the files CleanUp
			// stores land there; ReloadResults and Job4 search Temp.
			Assert.True(VFDirectories.SetDirectory("Root", Path.Combine(m_Dir, "Root")));
			Assert.True(VFDirectories.SetDirectory("Temp", Path.Combine(m_Dir, "Temp")));
			// 030's templates, as an installation has them in Root, for the result worksheets.
			foreach (string pattern in new[] { "*.html", "StyleSheet.css", "jscript.js", "logo*.png" })
				foreach (string file in Directory.GetFiles(VFComponentLoader.DllFolder, pattern))
					File.Copy(file, Path.Combine(m_Dir, "Root", Path.GetFileName(file)));
			// Lets Logged check for messages written anywhere during a run.
			VFLog2.Instance.NewLogEntryInsert += OnLog;
		}

		public void Dispose()
		{
			// Cleared first, so no form is answered while the test form is being closed.
			TestUi.Operator = null;
			if (m_Form != null) Ui(m_Form.Close);
			VFLog2.Instance.NewLogEntryInsert -= OnLog;
			VFComponent.SettingsMode = m_OldMode;
			// Settings are emptied before the snapshot is loaded back, so nothing a test added
			// survives.
			VFPropertyOwner.ClearSettings();
			VFPropertyOwner.Settings.LoadXml(m_OldSettings);
			// A file still held open must not fail the test, so the delete error is ignored.
			try { Directory.Delete(m_Dir, true); } catch (IOException) { }
		}

		private void OnLog(object sender, VFLogEntryEventArgs e)
		{
			lock (m_Log) m_Log.Add(e.LogEntry.Text);
		}

		/// <summary>
		/// Substring match against any entry logged so far.
		/// </summary>
		private bool Logged(string text)
		{
			lock (m_Log) return m_Log.Any(l => l.Contains(text));
		}

		#region Test station, family, product and procedures

		private class TestStation : VFStation
		{
			/// <summary>
			/// The viewer assembly named here is the one whose VFHtmlForm windows Job4 waits for.
			/// </summary>
			public TestStation() : base("Test Station") { ViewerDll.Value = "VFHtmlGraphTableViewer.dll"; }
		}

		private class TestFamily : VFFamily
		{
			public TestFamily() : base("Test Family") { }
		}

		private class TestProduct : VFProduct
		{
			private readonly BaseProc[] m_Procs;
			public TestProduct(params BaseProc[] procs) : base("TP-1") { m_Procs = procs; }
			/// <summary>
			/// Adds one procedure set, "Standard", and files each procedure under its group path,
			/// where "-&gt;" opens a subgroup, as Job1's "Group A-&gt;Sub 1" shows.
			/// </summary>
			public override bool PreInit()
			{
				if (!base.PreInit()) return false;
				AddProcedureSet("Standard");
				foreach (BaseProc p in m_Procs) AddProcedure(p, p.Group);
				Configured = true;
				return true;
			}
			/// <summary>
			/// Exposes the product's specification list for the Job5 test.
			/// </summary>
			public void AddSpec(VFSpecification spec) { m_Specs.Add(spec); }
			public int SpecCount { get { return m_Specs.Count; } }
		}

		private class BaseProc : VFProcedure
		{
			public readonly List<string> Calls = new List<string>();
			public readonly string Group;
			public BaseProc(int id, string name, string group) : base(id) { Name = name; Group = group; }
			/// <summary>
			/// Every procedure gets one graph table, "Sweep", with a voltage X column and one
			/// current Y plot, so Row has somewhere to write.
			/// </summary>
			protected override bool Init()
			{
				if (!base.Init()) return false;
				VFGraphTable g = new VFGraphTable("Sweep");
				g.PassFailColumn = PassFailColumnType.OneForAllY;
				g.DefineXAxis("Voltage", new VFValue(0, UnitType.Voltage), new VFValue(1, UnitType.Voltage), 0, ScaleType.Linear);
				g.DefineY1Axis("Current", new VFValue(0, UnitType.Current), new VFValue(0.1, UnitType.Current), -3, ScaleType.Linear);
				g.AddXColumn("Voltage", 3, 12);
				g.AddY1Plot("Current", 3, 12, false);
				return InitTableData(g);
			}
			/// <summary>
			/// Calls records Start, Step and Conclude with their counters, for the order checks in
			/// Job2.
			/// </summary>
			protected override bool StartIteration(VFSequenceStepInfo i) { Calls.Add("Start " + i.IterationCount); return true; }
			protected override bool ConcludeIteration(VFSequenceStepInfo i) { Calls.Add("Conclude " + i.IterationCount); return true; }
			/// <summary>
			/// The &amp;&amp; chain stops at the first failing call, so a row with a rejected X
			/// gets no Y or result.
			/// </summary>
			protected bool Row(double x, double y, bool pass) { return SetX("Sweep", x) && AddY("Sweep", "Current", y) && AddResult("Sweep", pass); }
			protected bool Passed() { Result.Value = ProcedureResultType.Passed; return true; }
			// A file-backed product reloads the result tables from the file CleanUp stored in Temp.
			public override bool ReloadResults()
			{
				// The stored file's name carries product number, serial and procedure ID; for
				// TP-1, SN1 and ID 1 the pattern is ValiFrame_TP-1_SN1_1_*, the one Job4 asserts.
				string[] files = Directory.GetFiles(VFDirectories.GetDirectory("Temp"), string.Format("ValiFrame_{0}_{1}_{2}_*", Product.ProductNumber, Product.ProductInfo.SerialNumber, ProcedureID));
				// Tables already in memory, or no stored file, leave nothing to do and count as
				// success.
				if (Result.ResultData.Count > 0 || files.Length == 0) return true;
				DataSet ds = new DataSet();
				// Only the first matching file is read.
				ds.ReadXml(files[0]);
				VFProcedureResult stored = new VFProcedureResult("Stored");
				if (!stored.FromDataSet(ds)) return false;
				// The stored tables are moved into the live result, so callers see them as if the
				// procedure had just run.
				foreach (VFTableData t in stored.ResultData) Result.ResultData.Add(t);
				return true;
			}
		}

		private class PassProc : BaseProc
		{
			public PassProc(int id, string group) : base(id, "Pass Proc " + id, group) { }
			/// <summary>
			/// A single step, since it never requests the next one, writing rows x = 0, 0.1, 0.2
			/// with y = 0, 0.01, 0.02, all passing; Job4 reads 0.02 back from row 2.
			/// </summary>
			protected override bool Step(VFSequenceStepInfo i) { Calls.Add("Step " + i.StepCount); for (int k = 0; k < 3; k++) Row(0.1 * k, 0.01 * k, true); return Passed(); }
		}

		// Two iterations of three steps each, every row out of spec.
		private class StepsProc : BaseProc
		{
			public StepsProc(int id, string group) : base(id, "Steps Proc", group) { }
			/// <summary>
			/// StepCount restarts each iteration while TotalStepCount runs on, giving 0/0, 1/1, 2/2
			/// then 0/3, 1/4, 2/5 in Job2.
			/// </summary>
			protected override bool Step(VFSequenceStepInfo i)
			{
				Calls.Add("Step " + i.StepCount + "/" + i.TotalStepCount);
				Row(i.TotalStepCount, 0.001, false);
				// Steps 0 and 1 ask for a next step, step 2 does not, so each iteration has three
				// steps.
				if (i.StepCount < 2) FireNextStepRequest();
				Result.Value = ProcedureResultType.Failed;
				return true;
			}
			/// <summary>
			/// Only iteration 0 asks for another, so there are exactly two iterations.
			/// </summary>
			protected override bool ConcludeIteration(VFSequenceStepInfo i) { base.ConcludeIteration(i); if (i.IterationCount < 1) FireNextIterationRequest(); return true; }
		}

		private class FailingProc : BaseProc
		{
			public FailingProc(int id, string group) : base(id, "Failing Proc", group) { }
			/// <summary>
			/// Returning false from Step leaves the result Incomplete, as Job2 asserts.
			/// </summary>
			protected override bool Step(VFSequenceStepInfo i) { Calls.Add("Step " + i.StepCount); return false; }
		}

		private class ThrowProc : BaseProc
		{
			public ThrowProc(int id, string group) : base(id, "Throw Proc", group) { }
			protected override bool Step(VFSequenceStepInfo i) { Calls.Add("Step " + i.StepCount); throw new InvalidOperationException("failure in Step"); }
		}

		// Eight slow steps, time enough to abort, pause or skip.
		private class SlowProc : BaseProc
		{
			public SlowProc(int id, string group) : base(id, "Slow Proc", group) { }
			/// <summary>
			/// Steps 0 to 6 request the next step and step 7 sets Passed, so an undisturbed run
			/// makes eight steps of 100 ms each.
			/// </summary>
			protected override bool Step(VFSequenceStepInfo i)
			{
				Calls.Add("Step " + i.StepCount);
				Thread.Sleep(100);
				if (i.StepCount < 7) FireNextStepRequest(); else Passed();
				return true;
			}
			public int Steps { get { return Calls.Count(c => c.StartsWith("Step")); } }
		}

		#endregion

		#region Wiring, as the program joins the parts

		/// <summary>
		/// The order matters: each object is added to its parent before OnCreate, and the static
		/// VFSequenceTarget.Sequencer is set before the tree view is built.
		/// </summary>
		private TestProduct Build(params BaseProc[] procs)
		{
			m_Station = new TestStation();
			Assert.True(m_Station.OnCreate());
			TestFamily family = new TestFamily();
			m_Station.Families.Add(family);
			Assert.True(family.OnCreate());
			m_Product = new TestProduct(procs);
			family.Products.Add(m_Product);
			Assert.True(m_Product.OnCreate());
			Assert.True(m_Product.Configure());
			m_Sequencer = new VFSequencer();
			VFSequenceTarget.Sequencer = m_Sequencer;
			m_Sequencer.StatusChanged += (s, e) =>
			{
				lock (m_Events) m_Events.Add(e.ChangeType + (e.Target != null ? " " + e.Target.Name : ""));
				m_OnEvent?.Invoke(e);
				// Per-target Complete events such as "Complete Test Station" come first; only the
				// target-less one ends the run.
				if (e.ChangeType == ChangeType.Complete && e.Target == null) m_Complete.Set();
			};
			ShowTree();
			return m_Product;
		}

		private List<string> Run(Action<VFSequenceEventArgs> onEvent = null)
		{
			lock (m_Events) m_Events.Clear();
			m_Complete.Reset();
			m_OnEvent = onEvent;
			m_Sequencer.Begin(m_Station);
			// One minute at most, so a stalled sequence fails the test instead of hanging it.
			Assert.True(m_Complete.WaitOne(60000), "sequence did not complete");
			// Gives handler calls and tree updates still under way after the signal time to finish
			// before the events are copied.
			Thread.Sleep(200);
			lock (m_Events) return m_Events.ToList();
		}

		// A form with a plain TreeView (as 039 passes one) on the UI thread, and the tree view of the station; the
		// operator ticks the product.
		private void ShowTree()
		{
			// Set before the form is shown, so any dialog from here on is answered.
			TestUi.Operator = AnswerForm;
			Ui(() =>
			{
				m_Form = new Form { ShowInTaskbar = false };
				m_Tree = new TreeView { Dock = DockStyle.Fill };
				m_Form.Controls.Add(m_Tree);
				m_Form.Show();
				new VFSequenceTreeView(m_Tree).Init(m_Station);
				((VFTreeNode)m_Tree.Nodes[0]).RecursiveChecked = true;
			});
		}

		/// <summary>
		/// Every tree and form access goes through this, since WinForms controls belong to the UI
		/// thread.
		/// </summary>
		private static void Ui(Action action) { TestUi.Invoke(action); }

		// The operator: OK in the report header dialog, closes the print preview and the viewer windows; anything
		// else (a message box) is recorded and closed.
		private void AnswerForm(Form f)
		{
			// The test's own tree form stays open.
			if (f == m_Form) return;
			// The Tag marks a form as recorded, so it is listed once however often it is handed
			// in.
			if (f.Tag as string != "seen")
			{
				f.Tag = "seen";
				lock (m_Forms) m_Forms.Add(f.GetType().Name + ": " + f.Text);
				// The OK click is posted with BeginInvoke so it runs after this call returns
				// rather than inside it.
				if (f is VFReportHeaderDialog)
					f.BeginInvoke(new Action(() => ((Button)f.Controls.Find("ButtonOK", true)[0]).PerformClick()));
			}
			// Closed again on every tick while open: a close sent while a message box is modal can be lost.
			if (!(f is VFReportHeaderDialog))
				f.BeginInvoke(new Action(f.Close));
		}

		/// <summary>
		/// Prefix match on the recorded type name, e.g. "VFHtmlForm".
		/// </summary>
		private string[] Forms(string prefix) { lock (m_Forms) return m_Forms.Where(f => f.StartsWith(prefix)).ToArray(); }

		/// <summary>
		/// The procedure's node image shows its state; Job2 expects 0, 8 and 16 for passed, failed
		/// and incomplete.
		/// </summary>
		private static int Icon(VFProcedure p) { return ((TreeNode)p.TreeNodeState.Node).ImageIndex; }

		#endregion

		[Fact]
		public void Job1_TreeFromProcedureSetsShownWithCheckBoxes()
		{
			PassProc a = new PassProc(1, "Group A"), sub = new PassProc(2, "Group A->Sub 1"), b = new PassProc(3, "Group B");
			TestProduct product = Build(a, sub, b);
			VFProcedureSubset set = product.CurrentProcedureSet;
			Assert.Equal("Standard", set.Name);
			Assert.Equal(new[] { "Group A", "Group B" }, set.Children.Cast<VFSequenceTarget>().Select(c => c.Name));
			// Sub 1 is found by a search of the tree and is the same object as Group A's second
			// child.
			Assert.Same(product.FindProcedureSubset(set.Children, "Sub 1"), product.FindProcedureSubset(set.Children, "Group A").Children[1]);
			Assert.True(new[] { a, sub, b }.All(p => p.Product == product && p.Station == m_Station));

			Ui(() =>
			{
				Assert.True(m_Tree.CheckBoxes);
				Assert.Equal(40, m_Tree.ImageList.Images.Count);
				TreeNode root = m_Tree.Nodes.Cast<TreeNode>().Single();
				Assert.IsType<VFProductTreeNode>(root);
				Assert.Equal("TP-1   -   Standard", root.Text);
				Assert.Equal((int)SequenceIconType.ProductNotRun, root.ImageIndex);
				Assert.Equal(2, root.Nodes.Count);
				Assert.Equal(24, Icon(a));
				Assert.True(root.Checked && product.Checked && a.Checked && sub.Checked && b.Checked);
				((VFTreeNode)root).RecursiveChecked = false;
				Assert.False(((TreeNode)sub.TreeNodeState.Node).Checked || a.Checked);
			});
		}

		[Fact]
		public void Job2_CheckedProceduresRunIntoResultsHistoryAndTreeState()
		{
			PassProc pass = new PassProc(1, "Group A");
			StepsProc steps = new StepsProc(2, "Group A->Sub 1");
			FailingProc failing = new FailingProc(3, "Group B");
			PassProc unchecked_ = new PassProc(4, "Group B");
			Build(pass, steps, failing, unchecked_);
			// Unchecked before the run, so the sequencer skips it and its state stays NotRun.
			unchecked_.TreeNodeState.Checked = false;

			List<string> events = Run();
			Assert.Equal(new[] { "Start", "Init Test Station", "Init Test Family", "Init TP-1", "Init Standard" }, events.Take(5));
			Assert.Equal(new[] { "CleanUp Test Station", "Complete Test Station", "Complete" }, events.Skip(events.Count - 3));
			// The two iterations of three steps each, traced in StepsProc.
			Assert.Equal("Start 0,Step 0/0,Step 1/1,Step 2/2,Conclude 0,Start 1,Step 0/3,Step 1/4,Step 2/5,Conclude 1", string.Join(",", steps.Calls));
			Assert.Equal(6, events.Count(e => e == "Step Steps Proc"));
			Assert.Empty(unchecked_.Calls);
			Assert.Equal("Passed,Failed,Incomplete", string.Join(",", new VFProcedure[] { pass, steps, failing }.Select(p => p.Result.Value)));
			Assert.Equal("Passed,Failed,Incomplete,NotRun", string.Join(",", new VFProcedure[] { pass, steps, failing, unchecked_ }.Select(p => p.State)));
			Assert.Equal(SequenceTargetStateE.Incomplete, m_Product.State);

			// After a second run, each procedure that ran holds exactly one earlier result in its
			// history.
			Run();
			Assert.True(new VFProcedure[] { pass, steps, failing }.All(p => p.ResultHistory.Count == 1));
			Ui(() =>
			{
				Assert.Equal(new[] { 0, 8, 16 }, new VFProcedure[] { pass, steps, failing }.Select(Icon));
				Assert.IsType<VFProcedureResultTreeNode>(((TreeNode)pass.TreeNodeState.Node).Nodes.Cast<TreeNode>().Single());
			});
		}

		[Fact]
		public void Job3_AbortPauseAndSkipDuringRun()
		{
			SlowProc slow = new SlowProc(1, "Group A");
			Build(slow);

			// The abort is asked for during step 2, so steps 0, 1 and 2 run: three in all.
			List<string> events = Run(e => { if (e.ChangeType == ChangeType.Step && e.SequenceStepInfo.StepCount == 2) m_Sequencer.RequestAbort(); });
			Assert.Equal(3, slow.Steps);
			Assert.Contains("Abort", events);
			Assert.Contains("CleanUp Test Station", events);
			Assert.True(slow.Abort);
			Assert.Equal(ProcedureResultType.Incomplete, slow.Result.Value);

			slow.Calls.Clear();
			events = Run(e =>
			{
				// Pause is requested at step 1; the resume comes from a separate thread after 300
				// ms, so the handler returns and the sequencer can reach its paused state.
				if (e.ChangeType == ChangeType.Step && e.SequenceStepInfo.StepCount == 1) m_Sequencer.OnPauseOnRequest(null, EventArgs.Empty);
				if (e.ChangeType == ChangeType.Pause)
					new Thread(() => { Thread.Sleep(300); m_Sequencer.OnPauseOffRequest(null, EventArgs.Empty); m_Sequencer.OnContinueRequest(null, EventArgs.Empty); }).Start();
			});
			Assert.True(events.IndexOf("Continue") > events.IndexOf("Pause") && events.Contains("Pause"));
			Assert.Equal(8, slow.Steps);
			Assert.Equal(ProcedureResultType.Passed, slow.Result.Value);

			slow.Calls.Clear();
			// Skip during step 3 leaves four steps, and the procedure's CleanUp still runs.
			events = Run(e => { if (e.ChangeType == ChangeType.Step && e.SequenceStepInfo.StepCount == 3) m_Sequencer.RequestSkipProcedure(); });
			Assert.Equal(4, slow.Steps);
			Assert.Contains("CleanUp Slow Proc", events);
			Assert.Equal(ProcedureResultType.Incomplete, slow.Result.Value);
		}

		[Fact]
		public void Job4_ResultsSavedReloadedAndShownInViewer()
		{
			PassProc pass = new PassProc(1, "Group A");
			Build(pass);
			// The serial becomes part of the stored file's name checked below.
			m_Product.ProductInfo.SerialNumber = "SN1";
			Run();
			string temp = Path.Combine(m_Dir, "Temp");
			Assert.Single(Directory.GetFiles(temp, "ValiFrame_TP-1_SN1_1_*"));
			Assert.NotEmpty(Directory.GetFiles(Path.Combine(temp, "Results", "Test Station")));
			int viewers = Forms("VFHtmlForm").Length;

			// With the tables cleared, showing results can only succeed by reading the stored file
			// back through ReloadResults.
			pass.Result.ResultData.Clear();
			Ui(() => pass.OnProcedureShowResults(null, EventArgs.Empty));
			VFTableData table = (VFTableData)pass.Result.ResultData.Cast<object>().Single();
			VFValue current;
			Assert.True(table.GetEntry("Current", 2, out current));
			Assert.Equal(0.02, current.Value, 12);
			// Polls for up to five seconds, since the viewer window opens asynchronously.
			for (int i = 0; i < 50 && Forms("VFHtmlForm").Length == viewers; i++) Thread.Sleep(100);
			Assert.True(Forms("VFHtmlForm").Length > viewers);
		}

		[Fact]
		public void Job4_ResultDataAssignedAnewIsSaved()
		{
			VFProcedureResult result = new VFProcedureResult("Result");
			VFObjectList tables = new VFObjectList("Result Data");
			tables.Add(new VFTableData("Eye", false, false));
			// The list is replaced as a whole rather than filled in place, and SaveTo must still
			// write its table.
			result.TableDataList = tables;
			string file = Path.Combine(m_Dir, "result.xml");
			Assert.True(result.SaveTo(file));
			DataSet ds = new DataSet();
			ds.ReadXml(file);
			VFProcedureResult loaded = new VFProcedureResult("Loaded");
			Assert.True(loaded.FromDataSet(ds));
			Assert.Equal("Eye", ((VFTableData)loaded.ResultData.Cast<object>().Single()).Name);
		}

		[Fact]
		public void Job5_SpecificationsSavedAndLoaded()
		{
			TestProduct product = new TestProduct();
			product.AddSpec(new VFSpecification("Swing", new VFValue("Min", 0.1, UnitType.Voltage), new VFValue("Max", 0.3, UnitType.Voltage), new VFValue("RMin", -5, UnitType.Percentage), new VFValue("RMax", 5, UnitType.Percentage)));
			product.AddSpec(new VFSpecification("Skew", new VFValue("Abs", 1e-12, UnitType.Time), new VFValue("Rel", 2, UnitType.Percentage)));
			string file = Path.Combine(m_Dir, "spec.xml");
			product.SaveSpec(file);

			TestProduct loaded = new TestProduct();
			loaded.LoadSpec(file);
			Assert.Equal(2, loaded.SpecCount);
			Assert.Equal(0.3, loaded.GetSpec("Swing").MaxAbsolute.Value);
			// A spec given one absolute value loads with a minimum that is its negation: 1e-12
			// gives -1e-12.
			Assert.Equal(-1e-12, loaded.GetSpec("Skew").MinAbsolute.Value);
			loaded.LoadSpec(file);   // loading again merges by name
			Assert.Equal(2, loaded.SpecCount);
			Assert.Throws<ApplicationException>(() => loaded.GetSpec("Unknown"));
		}

		[Fact]
		public void Job6_ReportHeaderDialogAndPrintPreviewOfRunResults()
		{
			// Two procedures and a serial so the report has results and a header to title.
			Build(new PassProc(1, "Group A"), new StepsProc(2, "Group B"));
			m_Product.ProductInfo.SerialNumber = "SN1";
			Run();
			Ui(() => m_Product.OnProductShowReportPrintPreview(null, EventArgs.Empty));
			Assert.True(Forms("VFReportHeaderDialog").Single().EndsWith(" for TP-1 SN SN1"));
			Assert.Single(Forms("PrintPreviewDialog"));
			// Only the header dialog and the preview appeared, so no message box was raised.
			Assert.Equal(2, m_Forms.Count(f => !f.StartsWith("VFHtmlForm")));   // no message box
			Assert.False(Logged("Could not print product report"));
		}

		[Fact]
		public void Report_WithoutResultsIsRefusedAndLogged()
		{
			// No run, so there are no results to report.
			Build(new PassProc(1, "Group A"));
			Ui(() => m_Product.OnProductShowReportPrintPreview(null, EventArgs.Empty));
			Assert.Single(Forms("VFReportHeaderDialog"));
			Assert.Empty(Forms("PrintPreviewDialog"));
			Assert.True(Logged("No procedure results selected for product report.") && Logged("Could not print product report"));
		}

		[Fact]
		public void ProcedureThrowingInStep_IsLoggedSkippedAndTheRunGoesOn()
		{
			ThrowProc thrower = new ThrowProc(1, "Group A");
			PassProc next = new PassProc(2, "Group A");
			Build(thrower, next);
			List<string> events = Run();
			Assert.True(Logged("failure in Step") && Logged("Skipping procedure"));
			// Step ran once before throwing; the exception ends the procedure, and the run then
			// goes on to the next one.
			Assert.Equal(new[] { "Step 0" }, thrower.Calls.Where(c => c.StartsWith("Step")));
			Assert.Contains("CleanUp Throw Proc", events);
			Assert.Equal("Incomplete,Passed", thrower.State + "," + next.State);
		}

		[Fact]
		public void EmptyTreeRuns_AndDuplicateProcedureIdThrows()
		{
			// A product without procedures still gives a tree node and a run that completes.
			TestProduct product = Build();
			Ui(() => Assert.Empty(m_Tree.Nodes[0].Nodes));
			Assert.Equal("Complete", Run().Last());
			product.AddProcedure(new PassProc(1, "Group A"), "Group A");
			// A second procedure with ID 1 is refused even under another group.
			Assert.Throws<VFAutomationException>(() => product.AddProcedure(new PassProc(1, "Group B"), "Group B"));
		}

		[Fact]
		public void AbortBeforeStart_FlagIsResetByBegin_AbortInStartRunsNothing()
		{
			SlowProc slow = new SlowProc(1, "Group A");
			Build(slow);
			// Requested before Begin; Begin clears the flag, so all eight steps still run.
			m_Sequencer.RequestAbort();
			Run();
			Assert.Equal(8, slow.Steps);

			slow.Calls.Clear();
			// An abort at Start stops the run before any procedure call, yet Complete still
			// arrives last.
			List<string> events = Run(e => { if (e.ChangeType == ChangeType.Start) m_Sequencer.RequestAbort(); });
			Assert.Empty(slow.Calls);
			Assert.Equal("Complete", events.Last());
		}

		[Fact]
		public void VirtualRun_SkipsStationInitAndCleanUpUntilEnded()
		{
			PassProc pass = new PassProc(1, "Group A");
			Build(pass);
			// In a virtual run the station is initialised on the first run only and is not cleaned
			// up until EndVirtualRun, while the procedure set is set up and cleaned up on every
			// run.
			m_Sequencer.StartVirtualRun();
			Assert.Contains("Init Test Station", Run());
			List<string> events = Run();
			Assert.DoesNotContain("Init Test Station", events);
			Assert.DoesNotContain("CleanUp Test Station", events);
			Assert.Contains("Init Standard", events);
			Assert.Contains("CleanUp Standard", events);
			Assert.Equal(2, pass.Calls.Count(c => c == "Step 0"));
			m_Sequencer.EndVirtualRun();
			Assert.Contains("Init Test Station", Run());
		}

		[Fact]
		public void NoConnectionChosenFirst_IsTheActiveConnection()
		{
			TestStation station = new TestStation();
			// Choosing no connection returns null yet still makes it the active one.
			Assert.Null(station.SetActiveConnection(VFStation.NOCONNECTION));
			Assert.Equal(VFStation.NOCONNECTION, station.ActiveConnection);
		}

		[Fact]
		public void SearchDownwardsWalksEveryStepAndEndsOnTheStopValue()
		{
			List<double> tried = new List<double>();
			// LinearUp from 10 to 0 in five points steps by (0 - 10) / 4 = -2.5, trying 10, 7.5,
			// 5, 2.5, 0; since every value passes, the result is the stop value 0.
			VFSearch search = new VFSearch(AlgorithmE.LinearUp, new PassProc(1, "Group A")) { TestFunction = v => { tried.Add(v); return true; } };
			Assert.Equal(0, search.FindLimit(10, 0, 5, StepParameterE.NumberOfSteps));
			Assert.Equal(new[] { 10, 7.5, 5, 2.5, 0 }, tried);
			search = new VFSearch(AlgorithmE.LogarithmicUp, new PassProc(2, "Group A")) { TestFunction = v => true };
			// With factor 0.3 from 100 towards 1 and every value passing, the search again ends on
			// its stop value 1.
			Assert.Equal(1, search.FindLimit(100, 1, 0.3, StepParameterE.StepSizeOrFactor));
		}
	}
}
