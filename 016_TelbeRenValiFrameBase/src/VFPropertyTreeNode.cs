/*
 * Makes the leaf node for a single VFObject: image 1, its text as name plus value, and one child
 * with image 2 that can never be checked and shows the value again. Both nodes are tagged with the
 * property, and PropertyTreeView is a static field shared by all leaves.
 */
using System;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base
{
	public class VFPropertyTreeNode: VFTreeNode
    {
        private static VFPropertyTreeView m_propertyTreeView;

		public VFPropertyTreeNode()
		{
			CheckBoxType = TreeNodeCheckBoxType.TriState;
			CheckBoxState = TreeNodeCheckBoxStateType.Checked;
		}

		public void Init(VFObject property)
		{
			if (property == null)
			{
				return;
			}
			Tag = property;

			Nodes.Clear();


			ImageIndex = 1;
			SelectedImageIndex = ImageIndex;

			// For example, Name "Gain" with value "5" shows as "Gain   (5)".
			Text = String.Format("{0}   ({1})", property.Name, property.ToString());

			VFTreeNode node = new VFTreeNode();
			node.ImageIndex = 2;
			node.SelectedImageIndex = node.ImageIndex;
			node.CheckBoxType = TreeNodeCheckBoxType.NeverChecked;
			node.Tag = property;
			node.Text = property.ToString();

			Nodes.Add(node);
		}

		public static VFPropertyTreeView PropertyTreeView
		{
			get { return m_propertyTreeView; }
			set { m_propertyTreeView = value; }
		}
	}

}
