using System;
using Microsoft.Win32;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Stores objects below HKEY_LOCAL_MACHINE\SOFTWARE\TelbeRen\ValiFrame\&lt;key&gt;: a parameter
	/// is a value named after it holding its text form, a list is a subkey holding its items.
	/// </summary>
	internal class VFRegistrySerializer : IVFSerializer
	{
		#region Singleton
		private VFRegistrySerializer()
		{
		}

		public static VFRegistrySerializer Instance
		{
			get
			{
				return m_instance;
			}
		}

		private static VFRegistrySerializer m_instance = new VFRegistrySerializer();
		#endregion

		#region IVFSerializer members
		public void Save(VFObject obj, string parentKeyName)
		{
			using(RegistryKey key = Registry.LocalMachine.CreateSubKey(GetKeyName(parentKeyName)))
			{
				this.Write(obj, key);
			}
		}

		/// <summary>
		/// Keys and values missing in the registry leave the object unchanged.
		/// </summary>
		public void Load(VFObject obj, string parentKeyName)
		{
			using(RegistryKey key = Registry.LocalMachine.OpenSubKey(GetKeyName(parentKeyName)))
			{
				if(key != null)
				{
					this.Read(obj, key);
				}
			}
		}

		/// <summary>
		/// The registry needs no file, so there is nothing to load.
		/// </summary>
		public void LoadSettingFile(string path)
		{
		}
		#endregion

		private static string GetKeyName(string parentKeyName)
		{
			return (VFObject.RegistryRootKey + "\\" + parentKeyName).TrimEnd('\\');
		}

		private void Write(VFObject obj, RegistryKey key)
		{
			VFObjectList list = obj as VFObjectList;
			if(list == null)
			{
				key.SetValue(obj.Name, obj.ToString());
				return;
			}

			using(RegistryKey listKey = key.CreateSubKey(obj.Name))
			{
				foreach(object item in list)
				{
					if(VFXmlSerializer.IsStored(list, item as VFObject))
					{
						this.Write((VFObject)item, listKey);
					}
				}
			}
		}

		private void Read(VFObject obj, RegistryKey key)
		{
			VFObjectList list = obj as VFObjectList;
			if(list == null)
			{
				object value = key.GetValue(obj.Name);
				if(value != null)
				{
					obj.FromString(value.ToString());
				}
				return;
			}

			using(RegistryKey listKey = key.OpenSubKey(obj.Name))
			{
				if(listKey != null)
				{
					foreach(object item in list)
					{
						if(item is VFObject)
						{
							this.Read((VFObject)item, listKey);
						}
					}
				}
			}
		}
	}
}
