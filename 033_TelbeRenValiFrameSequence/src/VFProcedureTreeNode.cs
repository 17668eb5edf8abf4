/*
 * Builds the tree node of one procedure, with one child node per stored result, and keeps its icon
 * in line with the procedure's state. Init links node and procedure through the procedure's
 * tree-node state and carries over a saved check mark. It then rebuilds the result nodes from the
 * result history. SetIcon picks an icon for each procedure state and falls back to a white icon.
 * Both methods re-run themselves through Invoke when the tree view belongs to another thread.
 */
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Sequence
{
	public class VFProcedureTreeNode : VFSequenceTargetTreeNode
	{
		public VFProcedureTreeNode()
		{
			CheckBoxType = TreeNodeCheckBoxType.BiState;
			// Procedure nodes start checked; Init replaces this only when the procedure already
			// had a saved node state.
			CheckBoxState = TreeNodeCheckBoxStateType.Checked;
		}

		public void Init(VFProcedure procedure, VFSequenceTreeView sequenceTreeView)
		{
		  if (TreeView != null && TreeView.InvokeRequired)
		  {
			MethodInvoker invoker = delegate { this.Init(procedure, sequenceTreeView); };
			TreeView.Invoke(invoker);
			return;
		  }

		  if (sequenceTreeView == null)
			return;
		  SequenceTreeView = sequenceTreeView;

		  if (procedure == null)
			return;

		  // Create state of tree node, which describes it
		  // and is saved together with the procedure instance
		  bool stateExisted = procedure.TreeNodeState != null;
		  // The check mark is read before a new state can be created, so a fresh state is never
		  // mistaken for a saved one.
		  bool wasChecked = stateExisted && procedure.TreeNodeState.Checked;
		  if (procedure.TreeNodeState == null)
		  {
			procedure.TreeNodeState = new VFTreeNodeState();
		  }

		  // The procedure's saved node state points back at this node, so this node is the one
		  // state changes reach; a rebuilt node takes over the check mark of the state.
		  procedure.TreeNodeState.Node = this;
		  // A newly created state leaves the constructor's Checked default in place.
		  if (stateExisted)
		  {
			CheckBoxState = wasChecked ? TreeNodeCheckBoxStateType.Checked : TreeNodeCheckBoxStateType.UnChecked;
		  }

		  // Link this node to the procedure
		  SequenceTarget = procedure;

		  // Remove existing nodes
		  Nodes.Clear();

		  // Set Icon
		  SetIcon();

		  // Procedure Name
		  Text = procedure.Name;

		  // Create result nodes
		  int nrOfResults = procedure.ResultHistory.Count;
		  // Remove result, since it will later be added as history
		  if (procedure.Result == null)
		  {
			nrOfResults--;
		  }

		  // Entries are taken from the front and each is inserted at index 0, so the last one
		  // taken ends up first. With 3 history entries and no current result, entries 0 and 1 get
		  // nodes and entry 1 is shown on top. With an empty history and no result the count is
		  // -1, and no node is made.
		  for(int nrResult = 0; nrResult < nrOfResults; nrResult++)
		  {
			VFProcedureResult procedureResult = procedure.ResultHistory[nrResult] as VFProcedureResult;
			// History entries that are not VFProcedureResult objects get no node.
			if (procedureResult != null)
			{
			  VFProcedureResultTreeNode procedureResultTreeNode = new VFProcedureResultTreeNode();
			  procedureResultTreeNode.Init(procedureResult, SequenceTreeView);
			  Nodes.Insert(0, procedureResultTreeNode);
			}
		  }
		}

		public override void SetIcon()
		{
			if (TreeView != null && TreeView.InvokeRequired)
			{
				MethodInvoker invoker = delegate { this.SetIcon(); };
				TreeView.Invoke(invoker);
				return;
			}

			// SequenceTarget must hold a VFProcedure, or this cast throws.
			VFProcedure procedure = (VFProcedure) SequenceTarget;

			//default
			ImageIndex = (int)SequenceIconType.White;
			SelectedImageIndex = ImageIndex;

			// Each listed state maps to the procedure icon of the same name. The too-old states
			// get icons of their own here, while the subset's CompileState counts them as not run.
			switch(procedure.State)
			{
				case SequenceTargetStateE.Passed:
					ImageIndex = (int)SequenceIconType.ProcedurePassed;
					break;

				case SequenceTargetStateE.PassedHistory:
					ImageIndex = (int)SequenceIconType.ProcedurePassedHistory;
					break;

				case SequenceTargetStateE.PassedOfflineHistory:
					ImageIndex = (int)SequenceIconType.ProcedurePassedOfflineHistory;
					break;

				case SequenceTargetStateE.PassedButUncertainHistory:
					ImageIndex = (int)SequenceIconType.ProcedurePassedButUncertainHistory;
					break;

				case SequenceTargetStateE.PassedButIncompleteHistory:
					ImageIndex = (int)SequenceIconType.ProcedurePassedButIncompleteHistory;
					break;

				case SequenceTargetStateE.PassedButFailedHistory:
					ImageIndex = (int)SequenceIconType.ProcedurePassedButFailedHistory;
					break;

				case SequenceTargetStateE.LastRunPassedButUncertainHistory:
					ImageIndex = (int)SequenceIconType.ProcedureLastRunPassedButUncertainHistory;
					break;

				case SequenceTargetStateE.LastRunPassedButIncompleteHistory:
					ImageIndex = (int)SequenceIconType.ProcedureLastRunPassedButIncompleteHistory;
					break;

				case SequenceTargetStateE.LastRunPassedButFailedHistory:
					ImageIndex = (int)SequenceIconType.ProcedureLastRunPassedButFailedHistory;
					break;

				case SequenceTargetStateE.Failed:
					ImageIndex = (int)SequenceIconType.ProcedureFailed;
					break;

				case SequenceTargetStateE.FailedHistory:
					ImageIndex = (int)SequenceIconType.ProcedureFailedHistory;
					break;

				case SequenceTargetStateE.FailedButUncertainHistory:
					ImageIndex = (int)SequenceIconType.ProcedureFailedButUncertainHistory;
					break;

				case SequenceTargetStateE.FailedButIncompleteHistory:
					ImageIndex = (int)SequenceIconType.ProcedureFailedButIncompleteHistory;
					break;

				case SequenceTargetStateE.FailedButPassedHistory:
					ImageIndex = (int)SequenceIconType.ProcedureFailedButPassedHistory;
					break;

				case SequenceTargetStateE.LastRunFailedButUncertainHistory:
					ImageIndex = (int)SequenceIconType.ProcedureLastRunFailedButUncertainHistory;
					break;

				case SequenceTargetStateE.LastRunFailedButIncompleteHistory:
					ImageIndex = (int)SequenceIconType.ProcedureLastRunFailedButIncompleteHistory;
					break;

				case SequenceTargetStateE.LastRunFailedButPassedHistory:
					ImageIndex = (int)SequenceIconType.ProcedureLastRunFailedButPassedHistory;
					break;


				case SequenceTargetStateE.Incomplete:
					ImageIndex = (int)SequenceIconType.ProcedureIncomplete;
					break;

				case SequenceTargetStateE.IncompleteHistory:
					ImageIndex = (int)SequenceIconType.ProcedureIncompleteHistory;
					break;

				case SequenceTargetStateE.IncompleteButUncertainHistory:
					ImageIndex = (int)SequenceIconType.ProcedureIncompleteButUncertainHistory;
					break;

				case SequenceTargetStateE.IncompleteButFailedHistory:
					ImageIndex = (int)SequenceIconType.ProcedureIncompleteButFailedHistory;
					break;

				case SequenceTargetStateE.IncompleteButPassedHistory:
					ImageIndex = (int)SequenceIconType.ProcedureIncompleteButPassedHistory;
					break;

				case SequenceTargetStateE.LastRunIncompleteButUncertainHistory:
					ImageIndex = (int)SequenceIconType.ProcedureLastRunIncompleteButUncertainHistory;
					break;

				case SequenceTargetStateE.LastRunIncompleteButFailedHistory:
					ImageIndex = (int)SequenceIconType.ProcedureLastRunIncompleteButFailedHistory;
					break;

				case SequenceTargetStateE.LastRunIncompleteButPassedHistory:
					ImageIndex = (int)SequenceIconType.ProcedureLastRunIncompleteButPassedHistory;
					break;

				case SequenceTargetStateE.NotRun:
					ImageIndex = (int)SequenceIconType.ProcedureNotRun;
					break;

				case SequenceTargetStateE.PassedButTooOld:
					ImageIndex = (int)SequenceIconType.ProcedurePassedButTooOld;
					break;

				case SequenceTargetStateE.FailedButTooOld:
					ImageIndex = (int)SequenceIconType.ProcedureFailedButTooOld;
					break;

				case SequenceTargetStateE.IncompleteButTooOld:
					ImageIndex = (int)SequenceIconType.ProcedureIncompleteButTooOld;
					break;

				// Running has its own procedure icon, while subset nodes have none for it.
				case SequenceTargetStateE.Running:
					ImageIndex = (int)SequenceIconType.ProcedureRunning;
					break;
			}
			SelectedImageIndex = ImageIndex;
		}
	}
}
