/*
 * Extends TreeView with drawn check-box state images and check handling for VFTreeNode items. A
 * click in the check-box area toggles Checked and sets a flag so that OnAfterCheck treats the
 * change as a user one. OnAfterCheck then forces AlwaysChecked and NeverChecked nodes back and
 * copies Checked into CheckBoxState. For BiState and TriState nodes it also passes the state to
 * the children and asks the parent to update. SelectedNode is read on the UI thread when called
 * from another thread.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base
{
    public class VFTreeView : TreeView
    {

        #region constructor
        public VFTreeView() 
        {
            InitStateImageList();

            MouseClick += new MouseEventHandler(VFTreeView_MouseClick);

        }
        #endregion

        #region variables
        private ImageList m_InternalStateImageList;
        /// <summary>
        /// Set by the click handler just before it toggles Checked, and cleared in OnAfterCheck.
        /// Changes made in code arrive with TreeViewAction.Unknown, so this flag marks the
        /// click-driven ones.
        /// </summary>
        private bool m_TriStateCheck = false;
        #endregion

        #region interface implementataion
        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            VFTreeNode vfNode = e.Node as VFTreeNode;
            if (vfNode != null)
            {
                // AlwaysChecked nodes are forced back to checked when cleared, and NeverChecked nodes
                // are forced back to unchecked when set.
                if (vfNode.CheckBoxType == TreeNodeCheckBoxType.AlwaysChecked)
                {
                    if (!e.Node.Checked)
                    {
                        vfNode.CheckBoxState = TreeNodeCheckBoxStateType.Checked;
                    }
                }
                else if (vfNode.CheckBoxType == TreeNodeCheckBoxType.NeverChecked)
                {
                    if (e.Node.Checked)
                    {
                        vfNode.CheckBoxState = TreeNodeCheckBoxStateType.UnChecked;
                    }
                }
            }
            // The flag is cleared before propagating, so check events raised during propagation
            // are not treated as clicks unless they carry a user action.
            if (e.Action != TreeViewAction.Unknown || m_TriStateCheck)
            {
                m_TriStateCheck = false;
                if (vfNode != null)
                {
                    if (e.Node.Checked)
                    {
                        vfNode.CheckBoxState = TreeNodeCheckBoxStateType.Checked;
                    }
                    else
                    {
                        vfNode.CheckBoxState = TreeNodeCheckBoxStateType.UnChecked;
                    }
                    if ((vfNode.CheckBoxType == TreeNodeCheckBoxType.BiState) || 
                        (vfNode.CheckBoxType == TreeNodeCheckBoxType.TriState))
                    {
                        UpdateCheckBoxStates(e.Node);
                    }
                }
            }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Only direct VFTreeNode children get RecursiveChecked, and only a VFTreeNode parent gets
        /// UpdateCheckBoxState; other node types are skipped.
        /// </summary>
        protected void UpdateCheckBoxStates(TreeNode actualNode)
        {
            VFTreeNode childNode;
            foreach (TreeNode node in actualNode.Nodes)
            {
                childNode = node as VFTreeNode;
                if (childNode != null)
                {
                    childNode.RecursiveChecked = actualNode.Checked;
                }
            }
            VFTreeNode parentNode = actualNode.Parent as VFTreeNode;
            if (parentNode != null)
            {
                parentNode.UpdateCheckBoxState();
            }
        }


        /// <summary>
        /// Selected Node from the Treeview
        /// </summary>
        public new TreeNode SelectedNode
        {
            get
            {
                // From a non-UI thread, Invoke runs GetSelectedNode on the UI thread, which reads
                // this property again there and takes the base value. The setter does no such
                // marshalling. Being new rather than override, this only applies through a
                // VFTreeView reference.
                if (this.InvokeRequired)
                {
                    VfTreeNodeDelegate getInvokeFromUIContext = new VfTreeNodeDelegate(GetSelectedNode);
                    TreeNode node = this.Invoke(getInvokeFromUIContext) as TreeNode;
                    return node;
                }
                else
                {
                    return base.SelectedNode;
                }
            }
            set
            {
                base.SelectedNode = value;
            }
        }
        private TreeNode GetSelectedNode()
        {
            return SelectedNode;
        }
        #endregion

        #region event handlers
        private void VFTreeView_MouseClick(object sender, MouseEventArgs e)
        {

            TreeNode actualNode = GetNodeAt(e.X, e.Y);
            if (actualNode != null)
            {
                Point relativeLocation = GetRelativeLocation(actualNode, e.Location);
                // The check box counts as hit when both relative coordinates lie strictly between
                // 0 and 13.
                if ((relativeLocation.X < 13) && (relativeLocation.X > 0) && (relativeLocation.Y > 0) && (relativeLocation.Y < 13))
                {
                    m_TriStateCheck = true;
                    actualNode.Checked = !actualNode.Checked;
                }
            }
        }
        #endregion


        #region helper image and list creation
        /// <summary>
        /// Maps the click into the node's check-box area: X is measured from 16 pixels for the
        /// state image plus the icon width left of the node bounds. Example: bounds X 60, icon 16
        /// and click X 30 give 2 + 30 - 28 = 4.
        /// </summary>
        private Point GetRelativeLocation(TreeNode node, Point location)
        {
            Point p = node.Bounds.Location;
            Point tPoint = new Point();

            int imageSize = 16;
            // A missing ImageList or an invalid ImageIndex throws here, and the width stays 16.
            try
            {
                imageSize = this.ImageList.Images[node.ImageIndex].Size.Width;
            }
            catch (Exception)
            { 
            }
            tPoint.X = 2 + location.X - (p.X - 16 - imageSize);
            tPoint.Y = location.Y - p.Y;
            return tPoint;
        }
    
    
        /// <summary>
        /// Centres the glyph in a 16 by 16 bitmap, so a 13 by 13 glyph is drawn at (1, 1).
        /// </summary>
        private static Image GetStateImage(System.Windows.Forms.VisualStyles.CheckBoxState state, Size imageSize)
        {
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                Point p = new Point((16 - imageSize.Width) / 2, (16 - imageSize.Height) / 2);
                CheckBoxRenderer.DrawCheckBox(g, p, state);
            }
            return bmp;
        }
    
    
        /// <summary>
        /// The add order sets the state image indices: 0 unchecked, 1 checked, 2 mixed, then 3 to 5
        /// their disabled forms.
        /// </summary>
        private void InitStateImageList()
        {
            // Built only once; later calls keep the existing list.
            if (m_InternalStateImageList != null) return;
    
            m_InternalStateImageList = new ImageList();
    
            using (Graphics g = this.CreateGraphics())
            {
                Size size = CheckBoxRenderer.GetGlyphSize(g, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                m_InternalStateImageList.Images.Add(GetStateImage(System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal, size));
                m_InternalStateImageList.Images.Add(GetStateImage(System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal, size));
                m_InternalStateImageList.Images.Add(GetStateImage(System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal, size));
    
                m_InternalStateImageList.Images.Add(GetStateImage(System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled, size));
                m_InternalStateImageList.Images.Add(GetStateImage(System.Windows.Forms.VisualStyles.CheckBoxState.CheckedDisabled, size));
                m_InternalStateImageList.Images.Add(GetStateImage(System.Windows.Forms.VisualStyles.CheckBoxState.MixedDisabled, size));
            }
            this.StateImageList = m_InternalStateImageList;
        }

        #endregion
    
    }
}
