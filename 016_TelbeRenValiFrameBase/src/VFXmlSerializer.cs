using System;
using System.Xml;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Stores objects in the XML settings document of VFPropertyOwner (ValiFrame.xml). A key such
	/// as "Stations\CPhy" is a path of elements below the root; a parameter is an element named
	/// after it (see VFObject.GetSettingsNodeName) holding its text form, and a list is an element
	/// holding its items.
	/// </summary>
	public class VFXmlSerializer : IVFSerializer
	{
		#region Singleton
		protected VFXmlSerializer()
		{
		}

		public static VFXmlSerializer Instance
		{
			get
			{
				return m_instance;
			}
		}

		private static VFXmlSerializer m_instance = new VFXmlSerializer();
		#endregion

		#region IVFSerializer members
		public void Save(VFObject obj, string parentKeyName)
		{
			this.Write(obj, this.GetNode(parentKeyName, true));
		}

		/// <summary>
		/// Nodes missing in the document leave the object unchanged.
		/// </summary>
		public void Load(VFObject obj, string parentKeyName)
		{
			XmlNode parentNode = this.GetNode(parentKeyName, false);
			if(parentNode != null)
			{
				this.Read(obj, parentNode);
			}
		}

		/// <summary>
		/// Loads the settings document from path, or from ValiFrame.xml when path is empty.
		/// </summary>
		public virtual void LoadSettingFile(string path)
		{
			if(path == "")
			{
				VFPropertyOwner.LoadSettingsFile();
			}
			else
			{
				VFPropertyOwner.LoadSettingsFile(path);
			}
		}
		#endregion

		/// <summary>
		/// Node of a backslash (or slash) separated key below the document root; created if asked.
		/// </summary>
		protected XmlNode GetNode(string key, bool create)
		{
			XmlNode node = VFPropertyOwner.Settings.DocumentElement;
			foreach(string folder in key.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				node = this.GetChild(node, folder, true, create);
				if(node == null)
				{
					return null;
				}
			}

			return node;
		}

		/// <summary>
		/// Child node of parentNode standing for name, either a folder (key part or list) or a
		/// parameter; null if it does not exist and create is false.
		/// </summary>
		protected virtual XmlNode GetChild(XmlNode parentNode, string name, bool isFolder, bool create)
		{
			string nodeName = VFObject.GetSettingsNodeName(name);
			XmlNode node = parentNode.SelectSingleNode(nodeName);
			if((node == null) && create)
			{
				node = parentNode.AppendChild(parentNode.OwnerDocument.CreateElement(nodeName));
			}

			return node;
		}

		/// <summary>
		/// As in VFObjectList.AppendTo: in ExternalProperties mode only items marked with
		/// SaveProperty, and the item "Properties", are stored.
		/// </summary>
		internal static bool IsStored(VFObjectList list, VFObject item)
		{
			return (item != null) && ((list.ListStorageMode != ListStorageModeType.ExternalProperties) || item.SaveProperty || (item.Name == "Properties"));
		}

		private void Write(VFObject obj, XmlNode parentNode)
		{
			VFObjectList list = obj as VFObjectList;
			XmlNode node = this.GetChild(parentNode, obj.Name, list != null, true);
			if(list == null)
			{
				node.InnerText = obj.ToString();
				return;
			}

			foreach(object item in list)
			{
				if(IsStored(list, item as VFObject))
				{
					this.Write((VFObject)item, node);
				}
			}
		}

		private void Read(VFObject obj, XmlNode parentNode)
		{
			VFObjectList list = obj as VFObjectList;
			XmlNode node = this.GetChild(parentNode, obj.Name, list != null, false);
			if(node == null)
			{
				return;
			}

			if(list == null)
			{
				obj.FromString(node.InnerText);
				return;
			}

			foreach(object item in list)
			{
				if(item is VFObject)
				{
					this.Read((VFObject)item, node);
				}
			}
		}
	}
}
