/*
 * Builds and refreshes the tree-view node for one product. Init links the node and the product
 * both ways and labels the node with the current procedure set. For a configured product it also
 * adds one initialized child node for each child procedure subset. SetIcon picks the image from
 * the product's configuration and run state, and it can be called from any thread.
 */
namespace TelbeRen.ValiFrame.Sequence
{
using System.Windows.Forms;
using TelbeRen.ValiFrame.Base;

	public class VFProductTreeNode : VFSequenceTargetTreeNode
	{
		public VFProductTreeNode()
		{
			CheckBoxType = TreeNodeCheckBoxType.TriState;
			CheckBoxState = TreeNodeCheckBoxStateType.UnChecked;
		}

		/// <summary>
		/// Returns early with nothing changed if no view is given, and with only the view stored if
		/// no product is given. SequenceTarget must be set before SetIcon runs, because SetIcon
		/// casts it to VFProduct.
		/// </summary>
		public void Init(VFProduct product, VFSequenceTreeView sequenceTreeView) 
		{
			if (sequenceTreeView == null)
			{
				return;
			}
			SequenceTreeView = sequenceTreeView;
			if (product == null)
			{
				return;
			}
			if (product.TreeNodeState == null)
			{
				product.TreeNodeState = new VFTreeNodeState();
			}
			product.TreeNodeState.Node = this;
			SequenceTarget = product;

			// Existing children are dropped so that repeated calls rebuild the subtree instead of
			// appending to it.
			this.Nodes.Clear();
			SetIcon();
			if (product.ProcedureSets.Count > 0)
			{
				this.Text = product.Name + "   -   " + product.CurrentProcedureSet.Name;
			}
			else
			{
				this.Text = product.Name + "   -   not configured";
			}
			if (product.Configured)
			{
				VFProcedureSubset procedureSubset = product.CurrentProcedureSet;
				VFProcedureSubsetTreeNode subsetTreeNode;
				foreach (VFProcedureSubset childProcedureSubset in procedureSubset.Children)
				{
					subsetTreeNode = new VFProcedureSubsetTreeNode();
					subsetTreeNode.Init(childProcedureSubset, SequenceTreeView);
				    this.Nodes.Add(subsetTreeNode);
				}
			}
		}

		public override void SetIcon()
		{
			if (TreeView != null && TreeView.InvokeRequired)
			{
				// Re-runs this method on the thread that owns the tree view, and the images are
				// changed only there.
				TreeView.Invoke(new MethodInvoker(() => this.SetIcon()));
				return;
			}

			VFProduct product = (VFProduct)SequenceTarget;
			if (product.Configured)
			{
				// A state other than these three leaves ImageIndex unchanged, and
				// SelectedImageIndex then copies that old value.
				switch (product.State)
				{
					case SequenceTargetStateE.NotRun: 
						ImageIndex = (int)SequenceIconType.ProductNotRun;
						break;
					case SequenceTargetStateE.Incomplete: 
						ImageIndex = (int)SequenceIconType.ProductIncomplete;
						break;
					case SequenceTargetStateE.Passed: 
						ImageIndex = (int)SequenceIconType.ProductPassed;
						break;
				}
			}
			else
			{
				ImageIndex = (int)SequenceIconType.ProductNotConfigured;
			}

			SelectedImageIndex = ImageIndex;
		}
	}
}
