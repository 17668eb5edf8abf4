/*
 * An object that can sit in an object list and knows that list through a weak reference, so an
 * item never keeps its list alive. The depth and path properties walk up the parent chain
 * recursively, one Parent read per level.
 */
using System;

namespace TelbeRen.ValiFrame.Base
{
	public class VFLinkableListItem : VFObject
	{
		public VFLinkableListItem()
		{
		}

		public VFLinkableListItem(string name) : base(name)
		{
		}
			
		public VFObjectList Parent
		{
			get
			{
				VFObjectList parentList = null;

				if(this.m_parent != null)
				{
					parentList = this.m_parent.Target as VFObjectList;
				}

				return(parentList);
			}

			set
			{
				// Setting null still stores a WeakReference with a null Target, which Parent reads
				// back as null. A list that has been collected also reads as null.
				this.m_parent = new WeakReference(value);
			}
		}

		public int NumberOfParentLevels
		{
			get
			{
				int no = 0;
				VFObjectList parent = this.Parent;
				if(parent != null)
				{
					// For example, an item in list B, which sits in top-level list A, gives 1 + (1
					// + 0) = 2.
					no = 1 + parent.NumberOfParentLevels;
				}

				return(no);
			}
		}

		public int NumberOfParentLevelsWithSameType
		{
			get
			{
				int no = 0;
				VFObjectList parent = this.Parent;
				if(parent != null)
				{
					// Each level compares only itself with its direct parent, so counting stops at
					// the first pair whose runtime types differ.
					if(this.GetType() == parent.GetType())
					{
						no = 1 + parent.NumberOfParentLevelsWithSameType;
					}
				}

				return(no);
			}
		}

		public string ObjectPath
		{
			get
			{
				string path;

				VFObjectList parent = this.Parent;
				if(parent != null)
				{
					// Names are joined with a backslash, for example "Root\Child\Item".
					path = parent.ObjectPath + "\\" + this.Name;
				}
				else
				{
					path = this.Name;
				}
	
				return(path);
			}
		}

		public string PathWithSameType
		{
			get
			{
				string path;
                
				VFObjectList parent = this.Parent;
				if(parent != null)
				{
					// When the types match, the parent's full ObjectPath is used, not a same-type
					// path.
					if(parent.GetType() == this.GetType())
					{
						path = parent.ObjectPath + "\\" + this.Name;
					}
					else
					{
						path = this.Name;
					}
				}
				else
				{
					path = this.Name;
				}
	
				return(path);
			}
		}
        
		private WeakReference m_parent;		
	}
}
