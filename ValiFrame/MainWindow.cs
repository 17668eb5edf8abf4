/*
 * Builds the main window around a sequence tree, a tab control with a property grid and the
 * station's configuration panel, a log list and a menu. Every command is wired to the ValiFrame
 * instance the window is given. The tree is handed to ValiFrame wrapped in a VFSequenceTreeView.
 * After each action that can change check states, the window walks the tree again so that Mono
 * draws them. Status text arrives from the sequencer thread and is posted to the window's thread,
 * and menu commands that act on one product use the first product of the family.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Main window: sequence tree, properties of the selected node, station configuration panel,
	/// log list and the commands of the ValiFrame class. The compact variant hides the panes
	/// beside the tree.
	/// </summary>
	public class MainWindow : Form
	{
		#region Fields
		private ValiFrame m_ValiFrame;
		private VFTreeView m_TreeView = new VFTreeView();
		private VFPropertyGrid m_PropertyGrid = new VFPropertyGrid();
		private ToolStripStatusLabel m_StatusLabel = new ToolStripStatusLabel();
		#endregion

		#region Construction
		public MainWindow(ValiFrame valiFrame, bool compact)
		{
			m_ValiFrame = valiFrame;
			Text = "ValiFrame - " + valiFrame.Station.Name;
			Width = 1000;
			Height = 700;

			// With compact set, both splits collapse their second panel, hiding the log pane and
			// the tab control, so only the tree remains.
			SplitContainer logSplit = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, SplitterDistance = 450, Panel2Collapsed = compact };
			SplitContainer treeSplit = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 450, Panel2Collapsed = compact };
			TabControl tabs = new TabControl { Dock = DockStyle.Fill };
			m_TreeView.Dock = m_PropertyGrid.Dock = DockStyle.Fill;
			m_TreeView.AfterSelect += OnTreeViewAfterSelect;
			// Check states are redrawn after every mouse click in the tree, since a click may
			// toggle a checkbox.
			m_TreeView.MouseClick += (s, e) => ShowCheckStates(m_TreeView.Nodes);
			tabs.TabPages.Add("Properties");
			tabs.TabPages[0].Controls.Add(m_PropertyGrid);
			// The Station Configuration tab exists only when the station has a panel; otherwise
			// the tab control holds just Properties.
			if (valiFrame.Station.ConfigurationPanel != null)
			{
				tabs.TabPages.Add("Station Configuration");
				valiFrame.Station.ConfigurationPanel.Dock = DockStyle.Fill;
				tabs.TabPages[1].Controls.Add(valiFrame.Station.ConfigurationPanel);
			}
			treeSplit.Panel1.Controls.Add(m_TreeView);
			treeSplit.Panel2.Controls.Add(tabs);
			logSplit.Panel1.Controls.Add(treeSplit);
			if (!compact)
			{
				// Not in the hidden pane: Mono's ListView throws when it scrolls with no height.
				logSplit.Panel2.Controls.Add(new VFLogListView { Dock = DockStyle.Fill });
			}
			Controls.Add(logSplit);

			StatusStrip statusStrip = new StatusStrip();
			statusStrip.Items.Add(m_StatusLabel);
			Controls.Add(statusStrip);
			Controls.Add(CreateMenu());

			// The products exist since CreateFamily; ConfigureProduct needs the tree.
			valiFrame.SetSequencTreeView(new VFSequenceTreeView(m_TreeView), valiFrame.Station);
			valiFrame.StatusChanged += OnStatusChanged;
			VFDialogManager.GetInstance();
		}

		private MenuStrip CreateMenu()
		{
			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("File");
			file.DropDownItems.Add("Load Configuration or Project...", null, (s, e) => LoadFile());
			// A configuration is saved from the first product only, the same product LoadFile
			// loads into.
			file.DropDownItems.Add("Save Configuration...", null, (s, e) => SaveFile("ValiFrame configuration (*.vfc)|*.vfc", f => m_ValiFrame.SaveConfiguration(f, FirstProduct)));
			file.DropDownItems.Add("Save Project...", null, (s, e) => SaveFile("ValiFrame project (*.vfp)|*.vfp", m_ValiFrame.SaveProjectFile));
			file.DropDownItems.Add("Print Report...", null, (s, e) => FirstProduct.OnProductPrintReport(s, e));
			file.DropDownItems.Add("Report Print Preview...", null, (s, e) => FirstProduct.OnProductShowReportPrintPreview(s, e));
			file.DropDownItems.Add("Exit", null, (s, e) => Close());

			ToolStripMenuItem sequence = new ToolStripMenuItem("Sequence");
			// Configure and New Product both end with ShowCheckStates, since they can change which
			// procedures are checked.
			sequence.DropDownItems.Add("Configure...", null, (s, e) => { m_ValiFrame.ConfigureProduct(true); ShowCheckStates(m_TreeView.Nodes); });
			sequence.DropDownItems.Add("New Product", null, (s, e) => { m_ValiFrame.NewProduct(); m_ValiFrame.SequenceTreeView.Init(m_ValiFrame.Station); ShowCheckStates(m_TreeView.Nodes); });
			sequence.DropDownItems.Add("Start", null, (s, e) => m_ValiFrame.Start());
			sequence.DropDownItems.Add("Abort", null, (s, e) => m_ValiFrame.Abort());
			ToolStripMenuItem pause = new ToolStripMenuItem("Pause") { CheckOnClick = true };
			// CheckOnClick flips Checked on each click, and every change calls PauseOn or
			// PauseOff, so the tick shows the pause state last requested from this menu.
			pause.CheckedChanged += (s, e) => { if (pause.Checked) m_ValiFrame.PauseOn(); else m_ValiFrame.PauseOff(); };
			ToolStripMenuItem virtualRun = new ToolStripMenuItem("Virtual Run") { CheckOnClick = true };
			virtualRun.CheckedChanged += (s, e) => { if (virtualRun.Checked) m_ValiFrame.StartVirtualRun(); else m_ValiFrame.EndVirtualRun(); };
			sequence.DropDownItems.Add(pause);
			sequence.DropDownItems.Add(virtualRun);
			sequence.DropDownItems.Add("Result Summary...", null, (s, e) => ShowResultSummary());
			sequence.DropDownItems.Add("Start Delay...", null, (s, e) => EditStartDelay());
			sequence.DropDownItems.Add("Result Comment...", null, (s, e) => EditResultComment());

			ToolStripMenuItem station = new ToolStripMenuItem("Station");
			station.DropDownItems.Add("Connection...", null, (s, e) => m_ValiFrame.Station.Show());

			ToolStripMenuItem help = new ToolStripMenuItem("Help");
			help.DropDownItems.Add("Log File...", null, (s, e) => { VFLogFileViewer viewer = new VFLogFileViewer(); viewer.LoadLogFile(VFLog2.Instance.Filename, -1); viewer.Show(); });
			help.DropDownItems.Add("Licence...", null, (s, e) => new VFLicensingDialog().ShowDialog(this));
			// Passes null as the exception, because here the support information is saved on
			// request and not after a crash.
			help.DropDownItems.Add("Save Support Information...", null, (s, e) => SaveFile("Zip file (*.zip)|*.zip", f => Program.SaveSupportInformation(null, f)));

			menu.Items.AddRange(new ToolStripItem[] { file, sequence, station, help });
			return menu;
		}
		#endregion

		#region Handlers
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// At first display the virtual run is ended and the product configuration runs before
			// the check states are drawn; the Virtual Run item starts unticked to match.
			m_ValiFrame.EndVirtualRun();
			m_ValiFrame.ConfigureProduct(true);
			ShowCheckStates(m_TreeView.Nodes);
		}

		/// <summary>
		/// Windows draws a node's Checked with the state images 0 and 1 of VFTreeView, Mono only
		/// the StateImageIndex: it follows Checked here (2 stays for a partly checked node).
		/// </summary>
		private void ShowCheckStates(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				VFTreeNode vfNode = node as VFTreeNode;
				// Example: a partly checked VFTreeNode gets image 2 whatever Checked says; any
				// other node gets 1 when checked and 0 when not. The call then recurses into the
				// children, so the whole subtree is updated.
				node.StateImageIndex = (vfNode != null && vfNode.CheckBoxState == TreeNodeCheckBoxStateType.PartiallyChecked) ? 2 : (node.Checked ? 1 : 0);
				ShowCheckStates(node.Nodes);
			}
		}

		private void OnTreeViewAfterSelect(object sender, TreeViewEventArgs e)
		{
			VFSequenceTargetTreeNode node = e.Node as VFSequenceTargetTreeNode;
			// A node that is not a sequence target, or has no target, leaves the grid showing the
			// previous selection.
			if (node != null && node.SequenceTarget != null)
			{
				m_PropertyGrid.SetProperties(node.SequenceTarget);
			}
		}

		// Raised on the sequencer thread "Sequence".
		private void OnStatusChanged(object sender, string description)
		{
			if (IsHandleCreated)
			{
				// BeginInvoke posts the update without making the sequencer thread wait. Before
				// the window has a handle, the status is dropped.
				BeginInvoke(new MethodInvoker(() => m_StatusLabel.Text = description));
			}
		}

		private VFProduct FirstProduct
		{
			// Program starts the main window only when the family has at least one product, so
			// index 0 exists.
			get { return (VFProduct)m_ValiFrame.Family.Products[0]; }
		}

		private void LoadFile()
		{
			OpenFileDialog dialog = new OpenFileDialog { Filter = "ValiFrame configuration or project (*.vfc;*.vfp)|*.vfc;*.vfp|All files|*.*" };
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				// The check states are redrawn after loading, since the file can change which
				// procedures are selected.
				m_ValiFrame.LoadConfigurationOrProjectFile(dialog.FileName, FirstProduct);
				ShowCheckStates(m_TreeView.Nodes);
			}
		}

		private void SaveFile(string filter, Action<string> save)
		{
			SaveFileDialog dialog = new SaveFileDialog { Filter = filter };
			// Cancelling the dialog saves nothing.
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				save(dialog.FileName);
			}
		}

		/// <summary>
		/// The pauses before the first and before further starts of the selected product, subset or procedure.
		/// </summary>
		private void EditStartDelay()
		{
			VFSequenceTargetTreeNode node = m_TreeView.SelectedNode as VFSequenceTargetTreeNode;
			if (node == null || node.SequenceTarget == null)
			{
				return;
			}
			VFSequenceTarget target = node.SequenceTarget;
			// The dialog starts with the target's current pauses and writes them back only on OK.
			// Without a selected sequence target, nothing opens.
			VFStartDelayEditDialog dialog = new VFStartDelayEditDialog { PauseFirstStart = target.PauseFirstStart, PauseFurtherStarts = target.PauseFurtherStarts };
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				target.PauseFirstStart = dialog.PauseFirstStart;
				target.PauseFurtherStarts = dialog.PauseFurtherStarts;
			}
		}

		/// <summary>
		/// The comment of the selected procedure result, kept on the result and stored in the database.
		/// </summary>
		private void EditResultComment()
		{
			// Only a node whose Tag holds a VFProcedureResult opens the dialog.
			VFProcedureResult result = m_TreeView.SelectedNode == null ? null : m_TreeView.SelectedNode.Tag as VFProcedureResult;
			if (result == null)
			{
				return;
			}
			VFProcedureResultCommentDialog dialog = new VFProcedureResultCommentDialog(result.Comment);
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				// The comment is set before UpdateComment, so the new text is the one stored.
				result.Comment = dialog.Comment;
				result.UpdateComment();
			}
		}

		/// <summary>
		/// A product passed when every procedure with a result passed.
		/// </summary>
		private void ShowResultSummary()
		{
			Hashtable names = new Hashtable();
			Hashtable results = new Hashtable();
			for (int i = 0; i < m_ValiFrame.Family.Products.Count; i++)
			{
				VFProduct product = (VFProduct)m_ValiFrame.Family.Products[i];
				bool passed = true;
				foreach (VFProcedure procedure in product.Procedures)
				{
					// Procedures without a result do not count. Example: results Passed, none and
					// Failed give false; a product whose procedures have no result, or that has no
					// procedures, gives true.
					passed &= procedure.Result == null || procedure.Result.Value == ProcedureResultType.Passed;
				}
				// Both tables are keyed by the product's index, so names[i] and results[i] belong
				// to the same product.
				names[i] = product.Name;
				results[i] = passed;
			}
			new VFSequenceResultDialog(names, results).ShowDialog(this);
		}
		#endregion
	}
}
