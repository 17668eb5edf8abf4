/*
 * Builds a WinForms tree of nodes from a VFObjectList hierarchy. The Init overload that takes a
 * view stores it in the static PropertyTreeView of both this class and VFPropertyTreeNode, builds
 * the tree, and adds the root node to the view. The other Init overload rebuilds a node
 * recursively. Lists become owner nodes, plain objects become VFPropertyTreeNode leaves, and in
 * owners-only mode lists that are not owners are flattened or skipped.
 */
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Base
{
	public class VFPropertyOwnerTreeNode : VFTreeNode
    {
        /// <summary>
        /// This field is static, so every node shares one view, and the last Init that receives a
        /// view replaces it.
        /// </summary>
        private static VFPropertyTreeView m_propertyTreeView;

        public VFPropertyOwnerTreeNode()
        {
            CheckBoxType = TreeNodeCheckBoxType.TriState;
            CheckBoxState = TreeNodeCheckBoxStateType.Checked;
        }
    
			public void Init(VFObjectList list, VFPropertyTreeView propertyTreeView)
			{
				if (propertyTreeView == null)
				{
					return;
				}
				PropertyTreeView = propertyTreeView;
				VFPropertyTreeNode.PropertyTreeView = propertyTreeView;

			Init(list, true);
			PropertyTreeView.View.Nodes.Add(this);
				
		}

		/// <summary>
		/// Calling this again rebuilds the node's children from scratch and tags the node with the
		/// list.
		/// </summary>
		public void Init(VFObjectList list, bool propertyOwnersOnly)
		{
			if (list == null)
			{
				return;
			}

			Tag = list;

			Nodes.Clear();
			
			ImageIndex = 0;
			SelectedImageIndex = ImageIndex;

			Text = list.Name;

			int starts;

			//Add child properties
			VFPropertyOwner po = list as VFPropertyOwner;
			if(po != null)
			{
				foreach (VFObject child in po.Properties)
				{
					VFObjectList coll = child as VFObjectList;
					if (coll != null)
					{
						VFPropertyOwnerTreeNode node = new VFPropertyOwnerTreeNode();
						// Lists found among Properties are built with propertyOwnersOnly false, so
						// everything beneath them is shown.
						node.Init(coll, false);
						Nodes.Add(node);
					}
					else
					{
						VFPropertyTreeNode node = new VFPropertyTreeNode();
						node.Init(child);
						Nodes.Add(node);
					}

				}
				// For a property owner, the child loop starts at index 1, so element 0 of the list
				// is not added as a child.
				starts = 1;
			}
			else
			{
				starts = 0;
			}
			//Add childs
			for (int i = starts; i < list.Count; i++)
			{
				object o = list[i];
				VFObjectList coll = o as VFObjectList;
				if (coll != null)
				{
					if (coll.Name == "Families")
					{
						// This return ends the whole loop, so siblings that come after a list
						// named "Families" are not added either.
						return;
					}

					if (coll is VFPropertyOwner || !propertyOwnersOnly)
					{
						VFPropertyOwnerTreeNode node = new VFPropertyOwnerTreeNode();
						node.Init(coll, propertyOwnersOnly);
						Nodes.Add(node);
					}
					else
					{
						// In owners-only mode a list that is not an owner gets no node of its own.
						// When it contains an owner somewhere below, its direct list items are
						// added instead, stopping at the first item that is not a list.
						if (coll.ContainsTypeRecursive(typeof(VFPropertyOwner)))
						{
							for (int k=0; k < coll.Count; k++)
							{
								VFObjectList innerList = coll[k] as VFObjectList;
								if (innerList == null)
								{
									break;
								}
								VFPropertyOwnerTreeNode node = new VFPropertyOwnerTreeNode();
								node.Init(innerList, true);
								Nodes.Add(node);
							}
						}
					}
				}
			}
		}

		public static VFPropertyTreeView PropertyTreeView
		{
			get { return m_propertyTreeView; }
			set { m_propertyTreeView = value; }
		}
	}
}
