/*
 * Wraps a WinForms TreeView and fills it from a station. Init moves itself onto the UI thread when
 * needed, resets the view, and adds one expanded product node for each product of the station's
 * current family. For each product whose current procedure set exists, it then walks that set's
 * procedure subsets recursively and expands every node they have stored in their tree node state.
 */
using System.Windows.Forms;

using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Sequence
{
    public class VFSequenceTreeView : VFObject
    {
        public VFSequenceTreeView(TreeView view)
        {
            Name = "Sequence Tree View";
            m_view = view;
        }

        private TreeView m_view;
        public TreeView View { get { return m_view; } }

        private bool m_dynamic = true;
        public bool Dynamic { get { return m_dynamic; } set { m_dynamic = value; } }

        private VFStation m_station;
        public void Init(VFStation station)
        {
            // Control.Invoke runs Init again on the UI thread, and the early return stops the
            // calling thread from also touching the view.
            if (View.InvokeRequired)
            {
                View.Invoke(new StationDelegate(Init), station);
                return;
            }

            m_station = station;
            View.BeginUpdate();

            View.ImageList = VFSequenceIconCollection.IconsAsImageList;

            View.Nodes.Clear();
            // Checkboxes are turned on only when no state image list has been assigned, so an
            // existing state image setup is left as is.
            if (View.StateImageList == null) View.CheckBoxes = true;
            
            View.EndUpdate();
            // The current family is picked by index from the station's Families list, and only its
            // products are shown.
            VFFamily family = (VFFamily)station.Families[station.CurrentFamilyIndex];
            VFObjectList products = family.Products;
            foreach (VFProduct product in products)
            {
                VFProductTreeNode productNode = new VFProductTreeNode();
                productNode.Init(product, this);
                View.Nodes.Add(productNode);
                productNode.Expand();

                if (product.ProcedureSets.Count > 0)
                {
                    VFProcedureSubset procedureSet = product.CurrentProcedureSet;
                    // Expansion needs at least one procedure set and a non-null current set.
                    // Otherwise the product node stays expanded at one level only.
                    if (procedureSet != null) ExpandProcedureSets(procedureSet);
                }
            }
        }

        /// <summary>
        /// Recurses depth first. Only children that are VFProcedureSubset are descended into, and a
        /// subset with no node state or no node is skipped but its children are still visited.
        /// </summary>
        private void ExpandProcedureSets(VFProcedureSubset procedureSet)
        {
            VFTreeNodeState state = procedureSet.TreeNodeState;
            if (state != null)
            {
                TreeNode node = procedureSet.TreeNodeState.Node;
                if (node != null)
                {
                    node.Expand();
                    node.ExpandAll();
                }
            }
            foreach (VFSequenceTarget child in procedureSet.Children)
            {
                if (child is VFProcedureSubset) ExpandProcedureSets((VFProcedureSubset)child);
            }
        }
    }
}
