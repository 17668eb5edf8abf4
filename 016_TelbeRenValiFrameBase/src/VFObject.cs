using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Root of every ValiFrame object: a name with description, category and visibility, a unique
	/// runtime ID, logging, and storage in the registry, the settings files, data sets and binary
	/// streams. The data table and binary formats are shared with VFObjectList, which adds the
	/// children after its own row or record.
	/// </summary>
	[Serializable]
	public class VFObject : IVFObject
	{
		#region Constructors
		public VFObject()
		{
		}

		public VFObject(string name)
		{
			this.m_name = name;
		}
		#endregion

		#region Identity
		public string Name
		{
			get
			{
				return this.m_name;
			}

			set
			{
				this.m_name = value;
			}
		}

		public virtual string Description
		{
			get
			{
				return this.m_description;
			}

			set
			{
				this.m_description = value;
			}
		}

		public string Category
		{
			get
			{
				return this.m_category;
			}

			set
			{
				this.m_category = value;
			}
		}

		public VFVisibilityE Visibility
		{
			get
			{
				return this.m_visibility;
			}

			set
			{
				this.m_visibility = value;
			}
		}

		/// <summary>
		/// Only read by lists in ExternalProperties storage mode, which skip items where this is
		/// false.
		/// </summary>
		public bool SaveProperty
		{
			get
			{
				return this.m_saveProperty;
			}

			set
			{
				this.m_saveProperty = value;
			}
		}

		public DateTime TimeStamp
		{
			get
			{
				return this.m_timeStamp;
			}

			set
			{
				this.m_timeStamp = value;
			}
		}

		/// <summary>
		/// Key under which Save() and Load() without argument store the object.
		/// </summary>
		public string RegistryParentKey
		{
			get
			{
				return this.m_registryParentKey;
			}

			set
			{
				this.m_registryParentKey = value;
			}
		}

		public string NameWithoutSpecialCharacters
		{
			get
			{
				return ReplaceSpecialCharacters(this.Name);
			}
		}

		/// <summary>
		/// The list holding this object; only linkable list items know their list, so for all other
		/// objects this is null.
		/// </summary>
		[XmlIgnore]
		public VFObjectList Parent
		{
			get
			{
				VFLinkableListItem item = this as VFLinkableListItem;
				return (item != null) ? item.Parent : null;
			}
		}

		/// <summary>
		/// Unique within the process. The object is entered in the registry read by GetObject the
		/// first time its ID is handed out, because only an ID that was read can be looked up.
		/// </summary>
		public long UniqueRuntimeID
		{
			get
			{
				if(!this.m_registered)
				{
					lock(m_objects)
					{
						// Entries of collected objects are dropped whenever the registry has doubled
						// since the last clean-up.
						if(m_objects.Count >= m_objectsCleanUpLimit)
						{
							List<long> deadIDs = new List<long>();
							foreach(KeyValuePair<long, WeakReference> entry in m_objects)
							{
								if(!entry.Value.IsAlive)
								{
									deadIDs.Add(entry.Key);
								}
							}
							foreach(long id in deadIDs)
							{
								m_objects.Remove(id);
							}
							m_objectsCleanUpLimit = Math.Max(1000, 2 * m_objects.Count);
						}
						m_objects[this.m_uniqueRuntimeID] = new WeakReference(this);
					}
					this.m_registered = true;
				}

				return this.m_uniqueRuntimeID;
			}
		}
		#endregion

		#region Statics
		/// <summary>
		/// Returns the live object with this runtime ID, or null once it has been collected.
		/// </summary>
		public static VFObject GetObject(long uniqueRuntimeID)
		{
			lock(m_objects)
			{
				WeakReference reference;
				if(m_objects.TryGetValue(uniqueRuntimeID, out reference))
				{
					return reference.Target as VFObject;
				}
			}

			return null;
		}

		/// <summary>
		/// Type ID -> type name, for the type IDs of the binary format.
		/// </summary>
		public static Hashtable TypeNameHashTable
		{
			get
			{
				return m_typeNameHashTable;
			}
		}

		/// <summary>
		/// Binds a type name to a type ID of the binary format. The IDs are part of stored data.
		/// </summary>
		protected void SubscribeType(int typeID, string typeName)
		{
			lock(m_typeNameHashTable)
			{
				m_typeNameHashTable[typeID] = typeName;
				m_typeIDHashTable[typeName] = typeID;
			}
		}

		/// <summary>
		/// Replaces every character other than an ASCII letter, digit, '-' or '_' by '_', e.g.
		/// "Eye Width 1.5" gives "Eye_Width_1_5", so the result can be used in file names.
		/// </summary>
		public static string ReplaceSpecialCharacters(string text)
		{
			StringBuilder result = new StringBuilder(text);
			for(int i = 0; i < result.Length; ++i)
			{
				char c = result[i];
				if((c >= 128) || !(char.IsLetterOrDigit(c) || (c == '-') || (c == '_')))
				{
					result[i] = '_';
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Converts a backslash (or slash) separated key into the XPath of its node in the settings
		/// document, e.g. "Stations\CPhy Station" gives "/*/Stations/CPhy_Station".
		/// </summary>
		protected internal static string GetSettingsNodePath(string key)
		{
			string path = "/*";
			foreach(string folder in key.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				path += "/" + GetSettingsNodeName(folder);
			}

			return path;
		}

		/// <summary>
		/// Legal XML element name for a name: special characters become '_', and a name not starting
		/// with a letter gets a leading '_'. Legal names stay unchanged.
		/// </summary>
		protected internal static string GetSettingsNodeName(string name)
		{
			string nodeName = ReplaceSpecialCharacters(name);
			if((nodeName.Length == 0) || !(char.IsLetter(nodeName[0]) || (nodeName[0] == '_')))
			{
				nodeName = "_" + nodeName;
			}

			return nodeName;
		}

		protected static string ReadStringFromBinaryReader(BinaryReader binaryReader)
		{
			return binaryReader.ReadString();
		}

		protected static void WriteStringToBinaryWriter(BinaryWriter binaryWriter, string text)
		{
			binaryWriter.Write(text ?? "");
		}

		/// <summary>
		/// Storage mode of all objects, kept by VFComponent.
		/// </summary>
		public static SettingsModeE SettingsMode
		{
			get
			{
				return VFComponent.SettingsMode;
			}
		}

		/// <summary>
		/// HKEY_LOCAL_MACHINE key below which all registry keys of ValiFrame lie.
		/// </summary>
		public const string RegistryRootKey = @"SOFTWARE\TelbeRen\ValiFrame";
		#endregion

		#region Logging
		public void Log(Exception exception)
		{
			VFLog2.Instance.Log(exception);
		}

		public void Log(string text)
		{
			VFLog2.Instance.Log(text);
		}

		public void Log(string format, params object[] args)
		{
			VFLog2.Instance.Log(VFLogSeverityTypeE.Info, format, args);
		}

		public void Log(VFLogSeverityTypeE severity, string format, params object[] args)
		{
			VFLog2.Instance.Log(severity, format, args);
		}
		#endregion

		#region Value
		/// <summary>
		/// Copies the content of this object to obj; the base object has none.
		/// </summary>
		public virtual void CopyTo(VFObject obj)
		{
		}

		/// <summary>
		/// Sets the value from text; the base object has no value and accepts any text.
		/// </summary>
		public virtual bool FromString(string str)
		{
			return true;
		}

		public override string ToString()
		{
			return this.Name;
		}
		#endregion

		#region Data table and binary storage
		/// <summary>
		/// Adds the row ID, PID (parent ID), T (type name), N (name), V (ToString()).
		/// </summary>
		public virtual void AppendTo(DataTable dataTable, long parentID)
		{
			DataRow row = dataTable.NewRow();
			row["ID"] = this.UniqueRuntimeID;
			row["PID"] = parentID;
			row["T"] = this.GetType().ToString();
			row["N"] = this.Name ?? "";
			row["V"] = this.ToString() ?? "";
			dataTable.Rows.Add(row);
		}

		/// <summary>
		/// Reads the row at index, advances index past it and registers this object under the
		/// loaded ID.
		/// </summary>
		public virtual bool FromDataTable(DataTable dataTable, ref int index)
		{
			DataRow row = dataTable.Rows[index];
			VFReference.LoadedObjectsHashTable[Convert.ToInt64(row["ID"].ToString())] = this;
			this.Name = row["N"].ToString();
			++index;

			// A data set read back from XML has no V column when every value was empty.
			return this.FromString(dataTable.Columns.Contains("V") ? row["V"].ToString() : "");
		}

		/// <summary>
		/// Writes the record header Int64 ID, Int64 parent ID, Int32 type ID (-1 for a type without
		/// ID), name, then the data of ToBinary.
		/// </summary>
		public virtual void AppendTo(BinaryWriter binaryWriter, long parentID)
		{
			object typeID = m_typeIDHashTable[this.GetType().ToString()];

			binaryWriter.Write(this.UniqueRuntimeID);
			binaryWriter.Write(parentID);
			binaryWriter.Write((typeID != null) ? (int)typeID : -1);
			WriteStringToBinaryWriter(binaryWriter, this.Name);
			this.ToBinary(binaryWriter);
		}

		/// <summary>
		/// Reads a record written by AppendTo, header included, and registers this object under the
		/// loaded ID.
		/// </summary>
		public virtual bool FromBinaryReader(BinaryReader binaryReader, out long loadedID)
		{
			loadedID = binaryReader.ReadInt64();
			binaryReader.ReadInt64();
			binaryReader.ReadInt32();
			this.Name = ReadStringFromBinaryReader(binaryReader);
			VFReference.LoadedObjectsHashTable[loadedID] = this;

			return this.FromBinary(binaryReader);
		}

		public virtual void ToBinary(BinaryWriter binaryWriter)
		{
			WriteStringToBinaryWriter(binaryWriter, this.ToString());
		}

		public virtual bool FromBinary(BinaryReader binaryReader)
		{
			return this.FromString(ReadStringFromBinaryReader(binaryReader));
		}

		/// <summary>
		/// One table with the columns ID, PID, T, N and V: this object, then its children.
		/// </summary>
		public DataSet ToDataSet()
		{
			DataSet dataSet = new DataSet();
			DataTable dataTable = dataSet.Tables.Add("VFObject");
			dataTable.Columns.Add("ID", typeof(long));
			dataTable.Columns.Add("PID", typeof(long));
			dataTable.Columns.Add("T", typeof(string));
			dataTable.Columns.Add("N", typeof(string));
			dataTable.Columns.Add("V", typeof(string));
			this.AppendTo(dataTable, -1);

			return dataSet;
		}

		public bool FromDataSet(DataSet dataSet)
		{
			try
			{
				int index = 0;
				VFReference.LoadedObjectsHashTable.Clear();
				bool result = this.FromDataTable(dataSet.Tables[0], ref index);
				VFReference.ConnectLoadedReferences();
				return result;
			}
			catch(Exception e)
			{
				this.Log(e);
				this.Log(VFLogSeverityTypeE.Critical, "Could not load \"{0}\" from data set", this.Name);
				return false;
			}
		}

		/// <summary>
		/// Writes the data set of this object as XML without declaration, so it can stand inside
		/// another XML document.
		/// </summary>
		public bool SaveTo(Stream stream)
		{
			try
			{
				byte[] data = Encoding.UTF8.GetBytes(this.ToDataSet().GetXml());
				stream.Write(data, 0, data.Length);
			}
			catch(Exception e)
			{
				this.Log(e);
				return false;
			}

			return true;
		}

		public virtual bool SaveTo(string fileName)
		{
			try
			{
				using(FileStream stream = new FileStream(fileName, FileMode.Create))
				{
					return this.SaveTo(stream);
				}
			}
			catch(Exception e)
			{
				this.Log(e);
				this.Log(VFLogSeverityTypeE.Critical, "Could not save \"{0}\" to file {1}", this.Name, fileName);
				return false;
			}
		}

		/// <summary>
		/// Writes the length of the binary records as Int64, then the records. With the length the
		/// reader stops at the end of the data, even when the stream holds more after it.
		/// </summary>
		public virtual bool SaveBinaryTo(Stream stream)
		{
			try
			{
				MemoryStream data = new MemoryStream();
				BinaryWriter dataWriter = new BinaryWriter(data);
				this.AppendTo(dataWriter, -1);
				dataWriter.Flush();

				BinaryWriter writer = new BinaryWriter(stream);
				writer.Write(data.Length);
				writer.Write(data.GetBuffer(), 0, (int)data.Length);
				writer.Flush();
			}
			catch(Exception e)
			{
				this.Log(e);
				return false;
			}

			return true;
		}

		public virtual bool LoadBinaryFrom(Stream stream)
		{
			try
			{
				BinaryReader reader = new BinaryReader(stream);
				long length = reader.ReadInt64();
				BinaryReader dataReader = new BinaryReader(new MemoryStream(reader.ReadBytes((int)length)));

				long loadedID;
				VFReference.LoadedObjectsHashTable.Clear();
				bool result = this.FromBinaryReader(dataReader, out loadedID);
				VFReference.ConnectLoadedReferences();
				return result;
			}
			catch(Exception e)
			{
				this.Log(e);
				this.Log(VFLogSeverityTypeE.Critical, "Could not load \"{0}\" from binary stream", this.Name);
				return false;
			}
		}
		#endregion

		#region Registry and settings files
		public virtual bool ToRegistry(string registryParentKey)
		{
			return this.Serialize(VFRegistrySerializer.Instance, registryParentKey, true);
		}

		public virtual bool FromRegistry(string totalRegistryParentKeyName)
		{
			return this.Serialize(VFRegistrySerializer.Instance, totalRegistryParentKeyName, false);
		}

		public virtual bool ToSettingsFile(string parentKeyName)
		{
			return this.Serialize(VFXmlSerializer.Instance, parentKeyName, true);
		}

		public virtual bool FromSettingsFile(string parentKeyName)
		{
			return this.Serialize(VFXmlSerializer.Instance, parentKeyName, false);
		}

		public bool Save()
		{
			return this.Save(this.RegistryParentKey);
		}

		/// <summary>
		/// Stores the object under parentKey in the store chosen by SettingsMode: the registry, the
		/// settings file of VFXml2Serializer, or for every other mode the XML settings document.
		/// </summary>
		public bool Save(string parentKey)
		{
			switch(SettingsMode)
			{
				case SettingsModeE.Registry:
					return this.ToRegistry(parentKey);
				case SettingsModeE.XmlDocument2:
					return this.Serialize(VFXml2Serializer.Instance, parentKey, true);
				default:
					return this.ToSettingsFile(parentKey);
			}
		}

		public bool Load()
		{
			return this.Load(this.RegistryParentKey);
		}

		/// <summary>
		/// Values missing in the store leave the object unchanged and still count as loaded.
		/// </summary>
		public bool Load(string parentKey)
		{
			switch(SettingsMode)
			{
				case SettingsModeE.Registry:
					return this.FromRegistry(parentKey);
				case SettingsModeE.XmlDocument2:
					return this.Serialize(VFXml2Serializer.Instance, parentKey, false);
				default:
					return this.FromSettingsFile(parentKey);
			}
		}

		private bool Serialize(IVFSerializer serializer, string parentKey, bool save)
		{
			try
			{
				if(save)
				{
					serializer.Save(this, parentKey);
				}
				else
				{
					serializer.Load(this, parentKey);
				}
			}
			catch(Exception e)
			{
				this.Log(e);
				return false;
			}

			return true;
		}
		#endregion

		#region Members
		private string m_name = "";
		private string m_description = "";
		private string m_category = "";
		private VFVisibilityE m_visibility = VFVisibilityE.Editable;
		private bool m_saveProperty;
		private DateTime m_timeStamp = DateTime.Now;
		private string m_registryParentKey = "";
		private long m_uniqueRuntimeID = Interlocked.Increment(ref m_lastUniqueRuntimeID);
		[NonSerialized]
		private bool m_registered;

		private static long m_lastUniqueRuntimeID;
		private static Dictionary<long, WeakReference> m_objects = new Dictionary<long, WeakReference>();
		private static int m_objectsCleanUpLimit = 1000;
		private static Hashtable m_typeNameHashTable = new Hashtable();
		private static Hashtable m_typeIDHashTable = new Hashtable();
		#endregion
	}
}
