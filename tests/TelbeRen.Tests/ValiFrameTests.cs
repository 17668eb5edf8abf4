/*
 * Exercises the process-wide ValiFrame core: Init's error logging, saving and loading
 * configuration and project files, and, with the D-PHY station started through DPhy, product
 * configuration, the sequence tree, a virtual run and main window menu items. Every test works on
 * ValiFrameCore.Instance, so DPhy repeats the whole start each time and tests put back what they
 * change in finally blocks. Log output is caught by subscribing to VFLog2 around the call under
 * test. Work on controls goes through TestUi.Invoke, and dialogs are answered through
 * TestUi.Operator, which is set to null again after each use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.ProductFamilies.SerialBusFamily;
using TelbeRen.ValiFrame.Sequence;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.UserInterface;
using Xunit;
using ValiFrameCore = TelbeRen.ValiFrame.UserInterface.ValiFrame;

namespace TelbeRen.Tests
{
	/// <summary>
	/// Part 038 without a station: the error paths of the start, and configuration files.
	/// </summary>
	[Collection("TelbeRen static state")]
	public class ValiFrameTests
	{
		[Fact]
		public void InitWithMissingSettingsFileAndWrongStationDllLogsAndCheckInitSaysSo()
		{
			ValiFrameCore valiFrame = ValiFrameCore.Instance;
			List<string> messages = new List<string>();
			EventHandler<VFLogEntryEventArgs> collect = (s, e) => { lock (messages) messages.Add(e.LogEntry.Text); };
			// Captured before Init so the test can show that a failed start leaves the current
			// station in place.
			VFStation before = valiFrame.Station;
			VFLog2.Instance.NewLogEntryInsert += collect;
			try
			{
				valiFrame.XmlSettingFilePath = Path.Combine(Path.GetTempPath(), "NoSuchSettings.xml");
				valiFrame.ExplicitStationDll = "NoSuchStation.dll";
				valiFrame.Init();
			}
			finally
			{
				VFLog2.Instance.NewLogEntryInsert -= collect;
				// Cleared even if Init throws, so a later Init does not pick up the missing file.
				valiFrame.XmlSettingFilePath = "";
			}

			// The missing settings file is only reported; Init goes on to the station, which fails.
			Assert.Contains(messages, m => m.Contains("NoSuchSettings.xml"));
			Assert.Contains(messages, m => m.Contains("NoSuchStation.dll"));
			// The station of an earlier start in this process stays; alone there is none, and CheckInit says so.
			Assert.Same(before, valiFrame.Station);
			// Checked only when no earlier test in this process has created a station, since test
			// order is not fixed.
			if (before == null) Assert.Equal("Station not accessible", Assert.Throws<Exception>(() => valiFrame.CheckInit()).Message);
		}

		[Fact]
		public void SavedConfigurationLoadsBackIntoAnotherProduct()
		{
			SerialBusProduct saved = NewProduct();
			saved.ProductInfo.SerialNumber = "SN 42";
			saved.ProductInfo.Comment = "checked";
			saved.ProductInfo.ExpertMode = true;
			saved.ComplianceMode = false;
			// A GUID-named .vfc in the temp folder, deleted in finally whether or not the asserts
			// pass.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vfc");
			try
			{
				ValiFrameCore.Instance.SaveConfiguration(file, saved);
				SerialBusProduct loaded = NewProduct();
				// Loaded into a second, fresh product, so every value asserted below must have
				// come through the file.
				ValiFrameCore.Instance.LoadConfigurationOrProjectFile(file, loaded);

				Assert.Equal("SN 42", loaded.ProductInfo.SerialNumber);
				Assert.Equal("checked", loaded.ProductInfo.Comment);
				Assert.True(loaded.ProductInfo.ExpertMode);
				Assert.Equal(saved.ProductInfo.CreationDate, loaded.ProductInfo.CreationDate);
				Assert.False(loaded.ComplianceMode);
			}
			finally
			{
				File.Delete(file);
			}
		}

		// The D-PHY station as the program starts it: explicit DLL and settings, tree on the UI thread.
		private static ValiFrameCore DPhy()
		{
			ValiFrameCore valiFrame = ValiFrameCore.Instance;
			string settings = Path.Combine(Path.GetTempPath(), "ValiFrameTests_DPhyStation.xml");
			// Minimal settings that only turn "Use Graphics" off for the D-Phy Station.
			File.WriteAllText(settings, "<ValiFrame><Folder name=\"Stations\"><Folder name=\"D-Phy Station\"><Folder name=\"Properties\"><Property name=\"Use Graphics\">False</Property></Folder></Folder></Folder></ValiFrame>");
			valiFrame.XmlSettingFilePath = settings;
			valiFrame.ExplicitStationDll = "DPhyStation.dll";
			// Init comes first, then CheckInit, which throws if no station is reachable, then
			// station and family are created; the tree view is built last, on the UI thread, since
			// it is handed the station.
			valiFrame.Init();
			valiFrame.CheckInit();
			Assert.True(valiFrame.CreateStation() && valiFrame.CreateFamily());
			TestUi.Invoke(() => valiFrame.SetSequencTreeView(new VFSequenceTreeView(new VFTreeView()), valiFrame.Station));
			return valiFrame;
		}

		private static VFProduct Configured(ValiFrameCore valiFrame)
		{
			// Fails the test unless configuring succeeds, then returns the family's first product.
			Assert.True(valiFrame.ConfigureProduct(false));
			return (VFProduct)valiFrame.Family.Products[0];
		}

		[Fact]
		public void StartsTheDPhyStationAndShowsTheConfiguredProductInTheTree()
		{
			ValiFrameCore valiFrame = DPhy();
			VFProduct product = Configured(valiFrame);
			Assert.True(product.Configured);
			Assert.Contains(product.Procedures.Cast<VFProcedure>(), p => p.ProcedureID == 5000100);
			// The configured product is the target of the tree's first node.
			Assert.Same(product, ((VFSequenceTargetTreeNode)valiFrame.SequenceTreeView.View.Nodes[0]).SequenceTarget);
		}

		[Fact]
		public void VirtualRunOfTwoCheckedProceduresShowsStatusUntilAbort()
		{
			ValiFrameCore valiFrame = DPhy();
			VFProduct product = Configured(valiFrame);
			List<string> status = new List<string>();
			ManualResetEvent stepping = new ManualResetEvent(false), complete = new ManualResetEvent(false);
			// A status containing " Step " shows the run has reached a procedure; "Complete" marks
			// its end after the abort.
			StatusChangedHandler collect = (s, d) => { lock (status) status.Add(d); if (d.Contains(" Step ")) stepping.Set(); if (d == "Complete") complete.Set(); };
			TestUi.Invoke(() =>
			{
				((VFTreeNode)product.TreeNodeState.Node).RecursiveChecked = false;
				foreach (VFProcedure procedure in product.Procedures.Cast<VFProcedure>().Where(p => p.ProcedureID == 5000100 || p.ProcedureID == 5000110))
					for (VFSequenceTarget target = procedure; target != null; target = target.SequenceParent)
						if (target.TreeNodeState != null) target.TreeNodeState.Checked = true;
			});
			// Every dialog shown during the run is answered with OK.
			TestUi.Operator = f => f.DialogResult = DialogResult.OK;
			valiFrame.StatusChanged += collect;
			try
			{
				// The virtual run is entered before Start and left in finally, after each wait of
				// up to 180 s has ended.
				valiFrame.StartVirtualRun();
				valiFrame.Start();
				Assert.True(stepping.WaitOne(180000));
				valiFrame.Abort();
				Assert.True(complete.WaitOne(180000));
			}
			finally
			{
				valiFrame.StatusChanged -= collect;
				TestUi.Operator = null;
				valiFrame.EndVirtualRun();
			}
			Assert.Contains("Procedure Test 2.3.1 Vcmrx Tolerance Clock Step 0", status);
			// No status may name Skew Calibration.
			Assert.DoesNotContain(status, d => d.Contains("Skew Calibration"));
		}

		[Fact]
		public void SavedProjectLoadsBackAValueWithUnitAndTheSelection()
		{
			ValiFrameCore valiFrame = DPhy();
			VFProduct product = Configured(valiFrame);
			VFValue timeout = (VFValue)product.Properties.GetProperty("Trigger Timeout");
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vfp");
			try
			{
				VFProcedure unselected = product.Procedures.First();
				timeout.Value = 20;
				// The checkbox is changed on the UI thread; saving happens with value 20 and the
				// first procedure unchecked, then both are changed before loading back.
				TestUi.Invoke(() => unselected.TreeNodeState.Checked = false);
				valiFrame.SaveProjectFile(file);
				timeout.Value = 10;
				TestUi.Invoke(() => unselected.TreeNodeState.Checked = true);
				valiFrame.LoadConfigurationOrProjectFile(file, product);
				Assert.Equal(20, timeout.Value);
				Assert.False(TestUi.Invoke(() => unselected.TreeNodeState.Checked));
			}
			finally
			{
				// Put back to 10 so later tests see the product as configured.
				timeout.Value = 10;
				File.Delete(file);
			}
		}

		[Fact]
		public void ConfigureProductWithoutProductsReturnsFalse()
		{
			ValiFrameCore valiFrame = DPhy();
			VFObjectList products = valiFrame.Family.Products;
			VFObject[] saved = products.Cast<VFObject>().ToArray();
			// Emptied to make ConfigureProduct fail, then refilled in finally in the same order,
			// so Products[0] stays the same product for later tests.
			products.Clear();
			try
			{
				Assert.False(valiFrame.ConfigureProduct(false));
			}
			finally
			{
				foreach (VFObject product in saved) products.Add(product);
			}
		}

		[Fact]
		public void InitWithoutTheFamilyDllBesideTheStationLogsIt()
		{
			ValiFrameCore valiFrame = ValiFrameCore.Instance;
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
			List<string> messages = new List<string>();
			EventHandler<VFLogEntryEventArgs> collect = (s, e) => { lock (messages) messages.Add(e.LogEntry.Text + e.LogEntry.Details); };
			// Built from the current DllFolder before it is pointed at an empty folder, so only
			// the family DLL beside the station is then missing; messages join text and details
			// because the path may appear in either.
			valiFrame.ExplicitStationDll = Path.Combine(VFComponentLoader.DllFolder, "DPhyStation.dll");
			VFComponentLoader.DllFolder = folder;
			VFLog2.Instance.NewLogEntryInsert += collect;
			try
			{
				valiFrame.Init();
			}
			finally
			{
				VFLog2.Instance.NewLogEntryInsert -= collect;
				VFComponentLoader.DllFolder = null;
				// A non-recursive delete, which works because nothing was written into the folder.
				Directory.Delete(folder);
				DPhy(); // the next tests need a family
			}
			Assert.Contains(messages, m => m.Contains(Path.Combine(folder, "SerialBusFamily.dll")));
		}

		// The main window of the program, not shown, and one of its menu items clicked on the UI thread.
		private static MainWindow Window(ValiFrameCore valiFrame)
		{
			// The product is configured before the window is built on the UI thread.
			Configured(valiFrame);
			return TestUi.Invoke(() => new MainWindow(valiFrame, true));
		}

		private static void Click(MainWindow window, string item)
		{
			// Looks through the drop-down items of each top-level menu for exactly one item with
			// that text; the click blocks until its action returns, so any modal dialog it opens
			// must be closed by the Operator.
			TestUi.Invoke(() => window.Controls.OfType<MenuStrip>().Single().Items.Cast<ToolStripMenuItem>()
				.SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Text == item).PerformClick());
		}

		// The operator answers each new dialog of type T once.
		private static void Answer<T>(Action<T> answer) where T : Form
		{
			// The Tag marks a form as handled, so the answer runs once per form even though the
			// timer offers it again every 200 ms.
			TestUi.Operator = f => { if (f is T && f.Tag == null) { f.Tag = "seen"; answer((T)f); } };
		}

		[Fact]
		public void FileMenuPrintsAndPreviewsTheProductReport()
		{
			MainWindow window = Window(DPhy());
			List<string> headers = new List<string>();
			// Cancel at the header dialog ends each report; one header is expected per menu item.
			Answer<VFReportHeaderDialog>(f => { headers.Add(f.Text); f.DialogResult = DialogResult.Cancel; });
			try
			{
				Click(window, "Print Report...");
				Click(window, "Report Print Preview...");
			}
			finally
			{
				TestUi.Operator = null;
			}
			Assert.Equal(2, headers.Count);
			Assert.All(headers, h => Assert.Contains(" for DPhy", h));
		}

		[Fact]
		public void HelpMenuSavesTheSupportInformationWithoutAnException()
		{
			MainWindow window = Window(DPhy());
			string zip = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
			// Mono's file dialog: the file name typed into its editable combo box, then Save.
			Answer<Form>(f =>
			{
				// Recursively lists every control inside the form, since the file dialog nests its
				// combo box and buttons.
				System.Func<Control, IEnumerable<Control>> all = null;
				all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
				all(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = zip;
				all(f).OfType<Button>().Single(b => b.Text == "Save").PerformClick();
			});
			try
			{
				Click(window, "Save Support Information...");
			}
			finally
			{
				TestUi.Operator = null;
			}
			using (ZipFile archive = ZipFile.Read(zip))
			{
				// The three named entries must all be in the archive; other entries are allowed.
				Assert.Subset(new HashSet<string>(archive.Entries.Select(e => e.FileName)), new HashSet<string> { "ExceptionInfo.txt", "System_Information.txt", "Version_Information.txt" });
			}
			File.Delete(zip);
		}

		[Fact]
		public void ResultCommentOfTheSelectedResultIsKeptAndShownAgain()
		{
			ValiFrameCore valiFrame = DPhy();
			MainWindow window = Window(valiFrame);
			VFProcedure procedure = ((VFProduct)valiFrame.Family.Products[0]).Procedures.First();
			VFProcedureResult result = new VFProcedureResult("Result");
			TestUi.Invoke(() =>
			{
				// The result node is added under the first procedure and selected, so the menu
				// item acts on it.
				VFProcedureResultTreeNode node = new VFProcedureResultTreeNode();
				node.Init(result, valiFrame.SequenceTreeView);
				((TreeNode)procedure.TreeNodeState.Node).Nodes.Add(node);
				valiFrame.SequenceTreeView.View.SelectedNode = node;
			});
			// The first dialog opens empty and gets "Cable replaced"; the second shows that
			// comment and gets an empty text, which clears it.
			Queue<string> typed = new Queue<string>(new[] { "Cable replaced", "" });
			List<string> shown = new List<string>();
			Answer<VFProcedureResultCommentDialog>(f =>
			{
				TextBox text = f.Controls.OfType<TextBox>().Single();
				shown.Add(text.Text);
				text.Text = typed.Dequeue();
				f.Controls.OfType<Button>().Single().PerformClick();
			});
			try
			{
				Click(window, "Result Comment...");
				Assert.Equal("Cable replaced", result.Comment);
				Click(window, "Result Comment...");
			}
			finally
			{
				TestUi.Operator = null;
			}
			Assert.Equal(new[] { "", "Cable replaced" }, shown);
			Assert.Equal("", result.Comment);
		}

		[Fact]
		public void StartDelayOfTheSelectedNodeIsSetOnItsTarget()
		{
			ValiFrameCore valiFrame = DPhy();
			MainWindow window = Window(valiFrame);
			VFProduct product = (VFProduct)valiFrame.Family.Products[0];
			TimeSpan shown = TimeSpan.Zero;
			// Set beforehand so the test can check that the dialog shows it; both pauses are reset
			// to zero afterwards.
			product.PauseFurtherStarts = TimeSpan.FromMinutes(2);
			TestUi.Invoke(() => valiFrame.SequenceTreeView.View.SelectedNode = (TreeNode)product.TreeNodeState.Node);
			Answer<VFStartDelayEditDialog>(f => { shown = f.PauseFurtherStarts; f.PauseFirstStart = TimeSpan.FromMinutes(1); f.DialogResult = DialogResult.OK; });
			try
			{
				Click(window, "Start Delay...");
			}
			finally
			{
				TestUi.Operator = null;
				product.PauseFurtherStarts = TimeSpan.Zero;
			}
			Assert.Equal(TimeSpan.FromMinutes(2), shown);
			Assert.Equal(TimeSpan.FromMinutes(1), product.PauseFirstStart);
			product.PauseFirstStart = TimeSpan.Zero;
		}

		private static SerialBusProduct NewProduct()
		{
			// Compiles the product info and adds one empty procedure subset.
			SerialBusProduct product = new SerialBusProduct("Product");
			product.CompileProductInfo();
			product.ProcedureSets.Add(new VFProcedureSubset("Procedures"));
			return product;
		}
	}
}
