/*
 * Wraps a WinForms TreeView. Init clears the view, attaches the base icon list and builds the
 * whole tree from the root list through a VFPropertyOwnerTreeNode, which adds itself to
 * View.Nodes.
 */
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base
{
	public class VFPropertyTreeView : VFObject
	{
		private TreeView m_view;
		private VFObjectList m_root;

		public VFPropertyTreeView(TreeView view):base("Property Tree View")
		{
			m_view = view;
		}
		
		public TreeView View
		{
			get { return m_view; }
		}

		public void Init(VFObjectList root)
		{
			m_root = root;
			View.ImageList = VFBaseIconCollection.IconsAsImageList;
			View.Nodes.Clear();
			VFPropertyOwnerTreeNode node = new VFPropertyOwnerTreeNode();
			node.Init(m_root, this);
		}
	}
}
