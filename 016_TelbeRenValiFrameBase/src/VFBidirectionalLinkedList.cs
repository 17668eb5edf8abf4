/*
 * Keeps an object list whose linkable items point back to it. Each add, insert or indexed set
 * stores the item, and when the item is a VFLinkableListItem its Parent becomes this list.
 */
namespace TelbeRen.ValiFrame.Base
{
	public class VFBidirectionalLinkedList : VFObjectList
	{
		public VFBidirectionalLinkedList(string name) : base(name)
		{
		}

		public override int Add(object item)
		{
			VFLinkableListItem linkableItem = item as VFLinkableListItem;
			if(linkableItem != null)
			{
				// Parent is held as a weak reference, so the item does not keep this list alive.
				linkableItem.Parent = this;
			}
			
			return(base.Add (item));
		}

		public override object this[int index]
		{
			get
			{
				return(this.ObjectList[index]);
			}

			set
			{
				this.ObjectList[index] = value;

				VFLinkableListItem linkableItem = this.ObjectList[index] as VFLinkableListItem;
				if(linkableItem != null)
				{
					linkableItem.Parent = this;
				}
			}
		}

		public override void Insert(int index, object item)
		{
			VFLinkableListItem linkableItem = item as VFLinkableListItem;
			if(linkableItem != null)
			{
				linkableItem.Parent = this;
			}

			this.ObjectList.Insert (index, item);
		}
	}
}
