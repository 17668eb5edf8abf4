using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Sequence
{
	public class VFProcedureTreeNode : VFSequenceTargetTreeNode
	{
		public VFProcedureTreeNode()
		{
			CheckBoxType = TreeNodeCheckBoxType.BiState;
			CheckBoxState = TreeNodeCheckBoxStateType.Checked;
		}

		/// <summary>
		/// A call from a worker thread is re-sent to the UI thread and returns there. A null view
		/// or a null procedure stops the method early, leaving the node unlinked.
		/// </summary>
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
		  bool wasChecked = stateExisted && procedure.TreeNodeState.Checked;
		  if (procedure.TreeNodeState == null)
		  {
			procedure.TreeNodeState = new VFTreeNodeState();
		  }

		  // The procedure's saved node state points back at this node, so this node is the one
		  // state changes reach; a rebuilt node takes over the check mark of the state.
		  procedure.TreeNodeState.Node = this;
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
			// With no current result, the last history entry is left out here.
			nrOfResults--;
		  }

		  for(int nrResult = 0; nrResult < nrOfResults; nrResult++)
		  {
			VFProcedureResult procedureResult = procedure.ResultHistory[nrResult] as VFProcedureResult;
			if (procedureResult != null)
			{
			  VFProcedureResultTreeNode procedureResultTreeNode = new VFProcedureResultTreeNode();
			  procedureResultTreeNode.Init(procedureResult, SequenceTreeView);
			  // Inserting each entry at index 0 shows the newest history entry first.
			  Nodes.Insert(0, procedureResultTreeNode);
			}
		  }
		}

		/// <summary>
		/// Must run on the UI thread, so calls from other threads are marshalled. SequenceTarget
		/// has to be a VFProcedure.
		/// </summary>
		public override void SetIcon()
		{
			if (TreeView != null && TreeView.InvokeRequired)
			{
				MethodInvoker invoker = delegate { this.SetIcon(); };
				TreeView.Invoke(invoker);
				return;
			}

			VFProcedure procedure = (VFProcedure) SequenceTarget;

			//default
			ImageIndex = 38;
			SelectedImageIndex = ImageIndex;

			switch(procedure.State)
			{
				case SequenceTargetStateE.Passed:
					ImageIndex = 0;
					break;

				case SequenceTargetStateE.PassedHistory:
					ImageIndex = 1;
					break;

				case SequenceTargetStateE.PassedOfflineHistory:
					ImageIndex = 39;
					break;

				case SequenceTargetStateE.PassedButUncertainHistory:
					ImageIndex = 2;
					break;

				case SequenceTargetStateE.PassedButIncompleteHistory:
					ImageIndex = 3;
					break;

				case SequenceTargetStateE.PassedButFailedHistory:
					ImageIndex = 4;
					break;

				case SequenceTargetStateE.LastRunPassedButUncertainHistory:
					ImageIndex = 5;
					break;

				case SequenceTargetStateE.LastRunPassedButIncompleteHistory:
					ImageIndex = 6;
					break;

				case SequenceTargetStateE.LastRunPassedButFailedHistory:
					ImageIndex = 7;
					break;

				case SequenceTargetStateE.Failed:
					ImageIndex = 8;
					break;

				case SequenceTargetStateE.FailedHistory:
					ImageIndex = 9;
					break;

				case SequenceTargetStateE.FailedButUncertainHistory:
					ImageIndex = 10;
					break;

				case SequenceTargetStateE.FailedButIncompleteHistory:
					ImageIndex = 11;
					break;

				case SequenceTargetStateE.FailedButPassedHistory:
					ImageIndex = 12;
					break;

				case SequenceTargetStateE.LastRunFailedButUncertainHistory:
					ImageIndex = 13;
					break;

				case SequenceTargetStateE.LastRunFailedButIncompleteHistory:
					ImageIndex = 14;
					break;

				case SequenceTargetStateE.LastRunFailedButPassedHistory:
					ImageIndex = 15;
					break;


				case SequenceTargetStateE.Incomplete:
					ImageIndex = 16;
					break;

				case SequenceTargetStateE.IncompleteHistory:
					ImageIndex = 17;
					break;

				case SequenceTargetStateE.IncompleteButUncertainHistory:
					ImageIndex = 18;
					break;

				case SequenceTargetStateE.IncompleteButFailedHistory:
					ImageIndex = 19;
					break;

				case SequenceTargetStateE.IncompleteButPassedHistory:
					ImageIndex = 20;
					break;

				case SequenceTargetStateE.LastRunIncompleteButUncertainHistory:
					ImageIndex = 21;
					break;

				case SequenceTargetStateE.LastRunIncompleteButFailedHistory:
					ImageIndex = 22;
					break;

				case SequenceTargetStateE.LastRunIncompleteButPassedHistory:
					ImageIndex = 23;
					break;

				case SequenceTargetStateE.NotRun:
					ImageIndex = 24;
					break;

				case SequenceTargetStateE.PassedButTooOld:
					ImageIndex = 35;
					break;

				case SequenceTargetStateE.FailedButTooOld:
					ImageIndex = 36;
					break;

				case SequenceTargetStateE.IncompleteButTooOld:
					ImageIndex = 37;
					break;

				case SequenceTargetStateE.Running:
					ImageIndex = 33;
					break;
			}
			// The selected image is kept the same as the normal image, so selecting a node does
			// not change its status icon.
			SelectedImageIndex = ImageIndex;
		}
	}
}
