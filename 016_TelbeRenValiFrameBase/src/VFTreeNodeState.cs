/*
 * Keeps the selected, expanded and checked flags and the icon indices of a tree node. While Node
 * is set, getters refresh the cached fields from it and setters push the new value onto it; while
 * it is null they only read or write the cache. Assigning Node does not copy the cached values
 * onto the node; only later setter calls do.
 */
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base
{
    public class VFTreeNodeState
    {
        private bool m_selected;
        private bool m_expanded;
        private bool m_checked;

        /// <summary>
        /// Icon indices start at -1 until they are set or read from a node.
        /// </summary>
        private int m_iconIndex =-1;
        private int m_selectedIconIndex = -1;
        private TreeNode m_node;
	
	    public VFTreeNodeState()
	    {
	    }
        /// <summary>
        /// Read-only: with no node it returns the last value read, which is false at first.
        /// </summary>
        public bool Selected
        {
            get
            {
                if (Node != null)
                {
                    m_selected = Node.IsSelected;
                }
                return m_selected;
            }
        }
        public bool Expanded 
        {
            get
            {
                if (Node != null)
                {
                    m_expanded = Node.IsExpanded;
                }
                return m_expanded;
            }
            // Goes through Expand and Collapse because TreeNode.IsExpanded cannot be set.
            set
            {
                m_expanded = value;
                if (Node != null)
                {
                    if (m_expanded)
                    {
                        Node.Expand();
                    }
                    else
                    {
                        Node.Collapse();
                    }
                }
            }

        }
        public bool Checked 
        {
            get
            {
                if (Node != null)
                {
                    m_checked = Node.Checked;
                }
                return m_checked;
            }
            // A VFTreeNode is set through CheckBoxState so its own check-state handling applies;
            // any other node gets Checked directly.
            set
            {
                m_checked = value;
                VFTreeNode vfNode = Node as VFTreeNode;
                if (vfNode != null)
                {
                    vfNode.CheckBoxState = (m_checked) ? TreeNodeCheckBoxStateType.Checked : TreeNodeCheckBoxStateType.UnChecked;
                }
                else if (Node != null)
                {
                    Node.Checked = m_checked;
                }
            }
        }
        /// <summary>
        /// Returns the node's ImageIndex while a node is attached, so a value set on the node
        /// elsewhere replaces the cached one.
        /// </summary>
        public int IconIndex
        {
            get 
            {
                if (Node != null)
                {
                    m_iconIndex = Node.ImageIndex;
                }
                return m_iconIndex;
            }
            set
            {
                m_iconIndex = value;
                if (Node != null)
                {
                    Node.ImageIndex = m_iconIndex;
                }
            }
        }
        public int SelectedIconIndex
        {
            get 
            {
                if (Node != null)
                {
                    m_selectedIconIndex = Node.SelectedImageIndex;
                }
                return m_selectedIconIndex;
            }
            set
            {
                m_selectedIconIndex = value;
                if (Node != null)
                {
                    Node.SelectedImageIndex = m_selectedIconIndex;
                }
            }
        }
        public TreeNode Node
        {
            get 
            { 
                return m_node;
            }
            set
            {
                m_node = value;
            }
        }

        /// <summary>
        /// Null when there is no node; otherwise whatever TreeNode.TreeView returns, which is null
        /// for a node outside a tree.
        /// </summary>
        public TreeView View
        {
            get
            {
                if (Node != null)
                {
                    return Node.TreeView;
                }
                return null;
            }
        }
    }
}
