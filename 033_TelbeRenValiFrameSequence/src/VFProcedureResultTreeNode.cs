/*
 * Shows one procedure result as a tree node. The node's text is the run's start time, plus the
 * user label if there is one. Its icon shows passed, failed or incomplete, whether the result came
 * from the current run, and whether it is older than the product's history window. Init links the
 * result and the node both ways and then calls SetIcon. SetIcon reads the result back from Tag, so
 * Tag must be set before SetIcon runs; it also moves itself onto the tree view's UI thread when
 * needed.
 */
using System;
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Sequence;

namespace TelbeRen.ValiFrame.Sequence
{
    public class VFProcedureResultTreeNode : VFSequenceTargetTreeNode
    {
        public VFProcedureResultTreeNode()
        {
            this.CheckBoxType = TreeNodeCheckBoxType.NeverChecked;
        }

        public void Init(VFProcedureResult procedureResult, VFSequenceTreeView sequenceTreeView)
        {
            // Without a tree view the node is left untouched, with no Tag and no text.
            if (sequenceTreeView == null) return;
            this.SequenceTreeView = sequenceTreeView;

            // With a null result only SequenceTreeView is set and Tag stays empty.
            if (procedureResult == null) return;
            if (procedureResult.TreeNodeState == null) procedureResult.TreeNodeState = new VFTreeNodeState();
            // Creating the state on demand lets the result find its node later, for example to
            // refresh its icon.
            procedureResult.TreeNodeState.Node = this;
            this.Tag = procedureResult;
            this.Nodes.Clear();
            // This call has to come after Tag is assigned, because SetIcon casts Tag to get the
            // result.
            SetIcon();

            this.Text = procedureResult.StartTime.ToString();
            if (procedureResult.SequenceInfo.UserLabel.Length > 0) this.Text += "    " + procedureResult.SequenceInfo.UserLabel;
        }

        public override void SetIcon()
        {
            if (this.TreeView != null && this.TreeView.InvokeRequired)
            {
                // The call runs again on the UI thread through the synchronous Invoke, and this
                // call then returns without touching the node.
                MethodInvoker d = new MethodInvoker(() => { this.SetIcon(); });
                this.TreeView.Invoke(d);
                return;
            }

            VFProcedureResult procedureResult = (VFProcedureResult)this.Tag;

            // White stays the icon for any result value that the switch below does not match.
            this.ImageIndex = (int)SequenceIconType.White;
            this.SelectedImageIndex = this.ImageIndex;
            switch (procedureResult.Value)
            {
                case ProcedureResultType.Passed:
                    if (procedureResult.GeneratedInCurrentRunTime)
                    {
                        this.ImageIndex = (int)SequenceIconType.ProcedurePassed;
                    }
                    else if (procedureResult.IsOffline())
                    {
                        // Only passed results have a separate offline history icon.
                        this.ImageIndex = (int)SequenceIconType.ProcedurePassedOfflineHistory;
                    }
                    else
                    {
                        this.ImageIndex = (int)SequenceIconType.ProcedurePassedHistory;
                    }
                    break;
                case ProcedureResultType.Failed:
                    if (procedureResult.GeneratedInCurrentRunTime)
                    {
                        this.ImageIndex = (int)SequenceIconType.ProcedureFailed;
                    }
                    else
                    {
                        this.ImageIndex = (int)SequenceIconType.ProcedureFailedHistory;
                    }
                    break;
                case ProcedureResultType.Incomplete:
                    if (procedureResult.GeneratedInCurrentRunTime)
                    {
                        this.ImageIndex = (int)SequenceIconType.ProcedureIncomplete;
                    }
                    else
                    {
                        this.ImageIndex = (int)SequenceIconType.ProcedureIncompleteHistory;
                    }
                    break;
            }
            VFProcedure p = procedureResult.Procedure;
            if (p != null)
            {
                VFProduct pr = p.Product;
                // A history window of zero or less turns off the age check.
                if (pr != null && pr.AccountedResultHistoryInDays > 0)
                {
                    TimeSpan sp = DateTime.Now - procedureResult.StartTime;
                    // For example, with 2 days the limit is 2880 minutes, so a result started 3
                    // days ago (4320 minutes) gets the too-old icon in place of the one chosen
                    // above.
                    if (sp.TotalMinutes > pr.AccountedResultHistoryInDays * 24 * 60)
                    {
                        switch (procedureResult.Value)
                        {
                            case ProcedureResultType.Passed:
                                this.ImageIndex = (int)SequenceIconType.ProcedurePassedButTooOld;
                                break;
                            case ProcedureResultType.Failed:
                                this.ImageIndex = (int)SequenceIconType.ProcedureFailedButTooOld;
                                break;
                            case ProcedureResultType.Incomplete:
                                this.ImageIndex = (int)SequenceIconType.ProcedureIncompleteButTooOld;
                                break;
                        }
                    }
                }
            }

            // Set again so a selected node shows the same icon as an unselected one.
            this.SelectedImageIndex = this.ImageIndex;
        }
    }
}
