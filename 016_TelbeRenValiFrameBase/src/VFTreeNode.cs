/*
 * A TreeNode with its own check-box model. CheckBoxType limits which CheckBoxState values a node
 * can hold, and setting the state also sets TreeNode.Checked and the colors. UpdateCheckBoxState
 * derives a node's state from its children and then repeats this for each parent up to the root.
 * DrawCheckBox picks a state image only for tri-state nodes.
 */
using System.Windows.Forms;
using System.Drawing;

namespace TelbeRen.ValiFrame.Base
{
	public class VFTreeNode:TreeNode
	{
		public VFTreeNode()
		{
			StateImageIndex = 0;
		}

		private TreeNodeCheckBoxStateType m_checkBoxState;
		private TreeNodeCheckBoxType m_checkBoxType = TreeNodeCheckBoxType.BiState;

		public TreeNodeCheckBoxType CheckBoxType
		{
			get { return m_checkBoxType; }
			set 
			{ 
				m_checkBoxType = value;
				// Applying the current state again forces it through the new type's rules; for
				// example, switching to NeverChecked turns Checked into UnChecked.
				CheckBoxState = m_checkBoxState;
			}
		}

		public TreeNodeCheckBoxStateType CheckBoxState
		{
			get { return m_checkBoxState; }
			set 
			{
				// AlwaysChecked and NeverChecked ignore the requested value, BiState turns
				// PartiallyChecked into Checked, and TriState keeps whatever value it is given.
				switch (CheckBoxType)
				{
					case TreeNodeCheckBoxType.AlwaysChecked:
						m_checkBoxState = TreeNodeCheckBoxStateType.Checked;
						break;
					case TreeNodeCheckBoxType.NeverChecked:
						m_checkBoxState = TreeNodeCheckBoxStateType.UnChecked;
						break;
					case TreeNodeCheckBoxType.BiState:
						if (value == TreeNodeCheckBoxStateType.UnChecked)
						{
							m_checkBoxState = TreeNodeCheckBoxStateType.UnChecked;
						}
						else
						{
							m_checkBoxState = TreeNodeCheckBoxStateType.Checked;
						}
						break;
					case TreeNodeCheckBoxType.TriState:
						m_checkBoxState = value;
						break;
				}
				switch (m_checkBoxState)
				{
					case TreeNodeCheckBoxStateType.UnChecked:
						if (Checked)
						{
							Checked = false;
						}
						BackColor = Color.Transparent;
						ForeColor = Color.Gray;
						break;
					case TreeNodeCheckBoxStateType.Checked:
						if (!Checked)
						{
							Checked = true;
						}
						BackColor = Color.Transparent;
						ForeColor = Color.Black;
						break;
					// A partially checked node still has Checked set to true, and only its gray
					// colors set it apart.
					case TreeNodeCheckBoxStateType.PartiallyChecked:
						if (!Checked)
						{
							Checked = true;
						}
						BackColor = Color.LightGray;
						ForeColor = Color.Gray;
						break;
				}
			}
		}

		public bool RecursiveChecked
		{
			set
			{
				if (value)
				{
					CheckBoxState = TreeNodeCheckBoxStateType.Checked;
				}
				else
				{
					CheckBoxState = TreeNodeCheckBoxStateType.UnChecked;
				}
				foreach (TreeNode n in Nodes)
				{
					VFTreeNode vn = n as VFTreeNode;
					if (vn != null)
					{
						// Children receive this node's resulting Checked, so for a NeverChecked
						// node set to true, its children are still unchecked.
						vn.RecursiveChecked = Checked;
					}
				}
			}
		}

		public virtual void UpdateCheckBoxState()
		{

			int countChecked = 0;
			int countUnchecked = 0;
			int countPartiallyChecked = 0;

			foreach (TreeNode child in Nodes)
			{
				VFTreeNode c = child as VFTreeNode;
				if (c != null)
				{

					// Children of type AlwaysChecked or NeverChecked are not counted, and plain
					// TreeNodes are counted by their Checked flag.
					if (c.CheckBoxType == TreeNodeCheckBoxType.BiState || c.CheckBoxType == TreeNodeCheckBoxType.TriState)
					{
						if (c.CheckBoxState == TreeNodeCheckBoxStateType.Checked)
						{
							countChecked++;
						}
						else if (c.CheckBoxState == TreeNodeCheckBoxStateType.UnChecked)
						{
							countUnchecked++;
						}
						else
						{
							countPartiallyChecked++;
						}
					}
				}
				else
				{
					if (child.Checked)
					{
						countChecked++;
					}
					else
					{
						countUnchecked++;
					}
				}
			}

			{
				// For example, 2 checked and 1 unchecked child give PartiallyChecked. With no
				// counted children, 0 equals 0 and the node becomes UnChecked.
				int countNodes = countChecked + countUnchecked + countPartiallyChecked;
				if (countUnchecked == countNodes)
				{
					CheckBoxState = TreeNodeCheckBoxStateType.UnChecked;
				}
				else if (countChecked == countNodes)
				{
					CheckBoxState = TreeNodeCheckBoxStateType.Checked;
				}
				else
				{
					CheckBoxState = TreeNodeCheckBoxStateType.PartiallyChecked;
				}
			

				DrawCheckBox();

				VFTreeNode node = Parent as VFTreeNode;
				if (node != null)
				{
					// Each ancestor counts its children again in turn, so a change spreads up to
					// the root.
					node.UpdateCheckBoxState();
				}
			}
		}

        private void DrawCheckBox()
        {
            if (CheckBoxType != TreeNodeCheckBoxType.TriState)
                return;

            // The image index is the state's enum value, and 3 is added when the TreeView is
            // disabled.
            base.StateImageIndex = (int)CheckBoxState;

            if (!TreeView.Enabled)
                base.StateImageIndex = base.StateImageIndex + 3;
        }

     }
}
