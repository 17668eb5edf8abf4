/*
 * Builds the tree node of a procedure subset and, recursively, the nodes of its procedures and
 * nested subsets. Init links node and subset both ways, through the subset's tree-node state and
 * the node's SequenceTarget, then rebuilds the child nodes from scratch. SetIcon maps the subset's
 * compiled state to an icon. Both methods re-run themselves on the tree view's thread when called
 * from another thread.
 */
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.Sequence
{
    public class VFProcedureSubsetTreeNode : VFSequenceTargetTreeNode
    {
        public VFProcedureSubsetTreeNode()
        {
            this.CheckBoxType = TreeNodeCheckBoxType.BiState;
            // Subset nodes start unchecked, while procedure nodes start checked.
            this.CheckBoxState = TreeNodeCheckBoxStateType.UnChecked;
        }

        public void Init(VFProcedureSubset procedureSubset, VFSequenceTreeView sequenceTreeView)
        {
            // When the tree view needs invoking, the same call is repeated on its thread and this
            // call returns.
            if (this.TreeView != null && this.TreeView.InvokeRequired)
            {
                MethodInvoker d = new MethodInvoker(() => { this.Init(procedureSubset, sequenceTreeView); });
                this.TreeView.Invoke(d);
                return;
            }

            // Without a tree view nothing is set up; without a subset only the tree view is
            // stored.
            if (sequenceTreeView == null) return;
            this.SequenceTreeView = sequenceTreeView;

            if (procedureSubset == null) return;
            if (procedureSubset.TreeNodeState == null) procedureSubset.TreeNodeState = new VFTreeNodeState();
            procedureSubset.TreeNodeState.Node = this;
            this.SequenceTarget = procedureSubset;

            // Existing child nodes are dropped, so repeated Init calls do not duplicate them.
            this.Nodes.Clear();

            SetIcon();

            this.Text = procedureSubset.Name;
            foreach (VFSequenceTarget st in procedureSubset.Children)
            {
                if (st is VFProcedure)
                {
                    VFProcedureTreeNode nd = new VFProcedureTreeNode();
                    nd.Init((VFProcedure)st, this.SequenceTreeView);
                    this.Nodes.Add(nd);
                }
                else
                {
                    // Any child that is not a procedure is cast to a subset, so other target types
                    // would throw here.
                    VFProcedureSubsetTreeNode nd = new VFProcedureSubsetTreeNode();
                    nd.Init((VFProcedureSubset)st, this.SequenceTreeView);
                    this.Nodes.Add(nd);
                }
            }
        }

        public override void SetIcon()
        {
            if (this.TreeView != null && this.TreeView.InvokeRequired)
            {
                MethodInvoker d = new MethodInvoker(() => { this.SetIcon(); });
                this.TreeView.Invoke(d);
                return;
            }

            VFProcedureSubset procedureSubset = (VFProcedureSubset)this.SequenceTarget;
            // Only four states have subset icons; any other state, such as Running, leaves the
            // previous ImageIndex in place.
            switch (procedureSubset.State)
            {
                case SequenceTargetStateE.NotRun:
                    this.ImageIndex = (int)SequenceIconType.ProcedureSubsetNotRun;
                    break;
                case SequenceTargetStateE.Incomplete:
                    this.ImageIndex = (int)SequenceIconType.ProcedureSubsetIncomplete;
                    break;
                case SequenceTargetStateE.PassedButUncertainHistory:
                    this.ImageIndex = (int)SequenceIconType.ProcedureSubsetPassedButUncertainHistory;
                    break;
                case SequenceTargetStateE.Passed:
                    this.ImageIndex = (int)SequenceIconType.ProcedureSubsetPassed;
                    break;
            }
            // The selected image always follows the normal one.
            this.SelectedImageIndex = this.ImageIndex;
        }

    }
}
