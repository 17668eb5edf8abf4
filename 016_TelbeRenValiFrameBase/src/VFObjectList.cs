using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Reflection;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{		
	[Serializable]
	public class VFObjectList : VFLinkableListItem, IVFRange, IList, ISerializable
	{	
		public VFObjectList()
		{
			// The type table is filled once per process by whichever list is constructed first,
			// through either public constructor.
			if(m_firstObjectList)
			{
				m_firstObjectList = false;
				this.SubscribeTypes();
			}
		}	

		/// <summary>
		/// This constructor does not subscribe types, so a list restored only by serialization
		/// leaves the type table unfilled.
		/// </summary>
		public VFObjectList(SerializationInfo info,StreamingContext context)
		{
			this.m_objectList = (ArrayList)info.GetValue("ObjectList", this.m_objectList.GetType());	
			this.CreateItem = (CreateItemDelegate)info.GetValue("CreateItem", typeof(CreateItemDelegate));
		}

		public VFObjectList(string name) : base(name)
		{
			if(m_firstObjectList)
			{
				m_firstObjectList = false;
				this.SubscribeTypes();
			}
		}

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo (obj);

			VFObjectList list = (VFObjectList)obj;

			// Equal counts copy item by item in place, so the targets must already have matching
			// types at each index.
			if(list.Count == this.Count)
			{	
				// Same number of items in both lists, copy each object
				for(int i = 0; i < this.Count; ++i)
				{
					((VFObject)this[i]).CopyTo((VFObject)list[i]);
				}
			}
			else
			{	
				// Number of items in one list different from other, so
				// use easier copying via dataset
				if(!list.FromDataSet(this.ToDataSet()))
				{
					this.Log(VFLogSeverityTypeE.Exception, "Object list copy for list \"{0}\" via dataset failed", this.Name);
				}
			}
		}

		protected ArrayList ObjectList
		{
			get
			{
				return this.m_objectList;
			}
		}

		public void Sort()
		{
			this.ObjectList.Sort();
		}

		public ListStorageModeType ListStorageMode
		{
			get                
			{
				return this.m_listStorageMode;
			}

			set
			{
				this.m_listStorageMode = value;
			}
		}

		#region ICollection members
		public IEnumerator GetEnumerator()
		{
			return(this.ObjectList.GetEnumerator());
		}

		public int Count
		{
			get
			{
				return(this.ObjectList.Count);
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return(this.ObjectList.IsSynchronized);
			}

			set
			{
				if(value == true)
				{
					// Each of these setters replaces the inner list with a wrapper or a fresh
					// copy, so references to the previous ArrayList no longer see later changes.
					this.m_objectList = ArrayList.Synchronized (this.ObjectList);
				}
				else
				{
					// Passing false copies the items into a new plain ArrayList, which also drops
					// any fixed-size or read-only wrapper set before.
					this.m_objectList = new ArrayList(this.ObjectList);
				}
			}
		}

		public object SyncRoot
		{
			get
			{
				return(this.ObjectList.SyncRoot);
			}
		}

		public void CopyTo(Array objectList, int index)
		{
			this.ObjectList.CopyTo(objectList, index);
		}
		#endregion
		
		#region IList members
		public bool IsFixedSize
		{
			get
			{
				return(this.ObjectList.IsFixedSize);
			}

			set
			{
				if(value == true)
				{
					this.m_objectList = ArrayList.FixedSize(this.ObjectList);
				}
				else
				{
					this.m_objectList = new ArrayList(this.ObjectList);
				}
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return(this.ObjectList.IsReadOnly);
			}

			set
			{
				if(value == true)
				{
					this.m_objectList = ArrayList.ReadOnly(this.ObjectList);
				}
				else
				{
					this.m_objectList = new ArrayList(this.ObjectList);
				}
			}
		}

		public virtual object this[int index]
		{
			get
			{
				return(this.ObjectList[index]);
			}

			set
			{
				// Validation runs before assignment, so a rejected item leaves the slot unchanged.
				this.CheckItem(value, index);
				this.ObjectList[index] = value;
			}
		}

		private void CheckItem(object item, int index)
		{
			if(item != null)
			{
				// Check if only a certain type of object is allowed to be added to this list
				if(this.AllowedObjectTypes.Count > 0)
				{
					bool allowedTypeFound = false;
					foreach(Type type in this.AllowedObjectTypes)
					{
						if(type.IsInstanceOfType(item))
						{
							allowedTypeFound = true;
						}
					}

					if(!allowedTypeFound)
					{
						throw new ApplicationException(string.Format("Add for objects of {0} type to object lists of {1} type not allowed.", item.GetType(), this.GetType()));
					}
				}
								
				if(this.UniqueItemNames)
				{
					// Check if all names within this list are unique (only valid
					// if this object only stores VFParameters; will not crash if
					// object is not of VFParameter type
					VFObject obj = item as VFObject;
					if(obj != null)
					{
						foreach(object o in this)
						{
							VFObject element = o as VFObject;
							if(element != null)
							{
								bool throwNameError = false;
								// With a real index, the element already stored at that slot is
								// skipped, so replacing an item under its own name is allowed.
								if(index >= 0)
								{
									// If currently inserting a newly created object at index position, then
									// check if there is another object with the same name in the list.
									if(this.IndexOf(o) != index)
									{
										if(element.Name == obj.Name)
										{
											throwNameError = true;
										}
									}
								}
								else
								{
									if(element.Name == obj.Name)
									{
										throwNameError = true;
									}
								}

								if(throwNameError)
								{
									throw new ApplicationException(string.Format("{0} object name \"{1}\" is not unique in the {2} object list.", obj.GetType(), obj.Name, this.GetType()));
								}
							}
						}
					}
				}
			}
		}

		public bool UniqueItemNames
		{
			get
			{
				return this.m_uniqueItemNames;
			}

			set
			{
				this.m_uniqueItemNames = value;
			}
		}
 
		public virtual int Add(object item)
		{
			// Index -1 compares the name against every element, so adding an item already in the
			// list fails when names are unique.
			this.CheckItem(item, -1);
			
			return(this.ObjectList.Add (item));
		}

		public virtual int AddRange(object[] items)
		{
			if(items == null)
			{	
				// A null array returns -1, as does an empty one; otherwise the index of the last
				// added item is returned. A failing item throws and leaves earlier items added.
				return(-1);
			}

			int index = -1;
			for(int i = 0; i < items.Length; ++i)
			{
				index = this.Add(items[i]);
			}

			return(index);
		}

		public virtual int Add(VFObject item, string description)
		{
			item.Description = description;

			return(this.Add(item));
		}

		public virtual void Clear()
		{
			this.ObjectList.Clear();
		}
        
		public bool Contains(object obj)
		{
			return(this.ObjectList.Contains(obj));
		}

		public bool ContainsRecursive(object obj)
		{
			if(this.Contains(obj))
			{
				return(true);
			}

			foreach(object o in this)
			{
				VFObjectList list = o as VFObjectList;
				if((list != null) && list.ContainsRecursive(obj))
				{	
					return(true);
				}
			}

			return(false);
		}

		public bool ContainsType(Type type)
		{
			foreach(object o in this)
			{
				if((o != null) && type.IsInstanceOfType(o))
				{
					return(true);
				}
			}

			return(false);
		}

		public bool ContainsTypeRecursive(Type type)
		{
			if(this.ContainsType(type))
			{
				return(true);
			}

			foreach(object o in this)
			{
				VFObjectList list = o as VFObjectList;
				if((list != null) && list.ContainsTypeRecursive(type))
				{	
					return(true);
				}
			}

			return(false);
		}
		
		public int IndexOf(object item)
		{
			return(this.ObjectList.IndexOf(item));
		}

		public virtual void Insert(int index, object item)
		{
			// Insert checks with -1 like Add, so no existing element is exempt from the name
			// check.
			this.CheckItem(item, -1);
			this.ObjectList.Insert (index, item);
		}

		public void Remove(object item)
		{
			this.ObjectList.Remove (item);
		}
	
		public void RemoveAt(int index)
		{
			this.ObjectList.RemoveAt (index);
		}
		#endregion

		public ArrayList AllowedObjectTypes
		{
			get
			{
				return this.m_allowedObjectTypes;
			}
		}
		
		public override void AppendTo(DataTable dataTable, long parentID)
		{
			if(dataTable == null)
			{
				this.Log(VFLogSeverityTypeE.Exception, "Data table reference is null");
			}

			base.AppendTo (dataTable, parentID);

			foreach(object o in this)
			{
				// this if clause is necessary because for external properties only VFParameters
				// may not be saved, everything else must be saved
				VFObject item = o as VFObject;
				if(item != null)
				{
					bool cancelSaving = false;
					// In external-properties mode, children marked not to save are skipped, except
					// the child named "Properties", which is always written.
					if((this.ListStorageMode == ListStorageModeType.ExternalProperties) && (item.SaveProperty == false) && (item.Name != "Properties"))
					{
						cancelSaving = true;
					}

					if(cancelSaving == false)
					{
						// Children are written with this list's runtime ID as parent ID, which the
						// loaders use to find where the children end.
						item.AppendTo(dataTable, this.UniqueRuntimeID);
					}
				}
			}		
		}

		public override void AppendTo(BinaryWriter binaryWriter, long parentID)
		{
			base.AppendTo (binaryWriter, parentID);

			foreach(object o in this)
			{
				// this if clause is necessary because for external properties only VFParameters
				// may not be saved, everything else must be saved
				VFObject item = o as VFObject;
				if(item != null)
				{
					bool cancelSaving = false;
					if((this.ListStorageMode == ListStorageModeType.ExternalProperties) && (item.SaveProperty == false) && (item.Name != "Properties"))
					{
						cancelSaving = true;
					}

					if(cancelSaving == false)
					{
						item.AppendTo(binaryWriter, this.UniqueRuntimeID);
					}
				}
			}		
		}

		public override bool ToRegistry(string registryParentKey)
		{
			try
			{
				VFRegistrySerializer.Instance.Save(this, registryParentKey);
			}
			catch(Exception e)
			{
				this.Log(e);
				return(false);
			}

			return(true);
		}

		public override bool ToSettingsFile(string parentKeyName)
		{
			try
			{
				VFXmlSerializer.Instance.Save(this, parentKeyName);
			}
			catch(Exception e)
			{
				this.Log(e);
				return(false);
			}

			return(true);
		}

		public override bool FromRegistry(string totalRegistryParentKeyName)
		{
			try
			{
				VFRegistrySerializer.Instance.Load(this, totalRegistryParentKeyName);
			}
			catch(Exception e)
			{
				this.Log(e);
				return(false);
			}

			return(true);
		}

		public override bool FromSettingsFile(string parentKeyName)
		{
			try
			{
				VFXmlSerializer.Instance.Load(this, parentKeyName);
			}
			catch(Exception e)
			{
				this.Log(e);
				return(false);
			}

			return(true);
		}
		
		public override bool FromDataTable(DataTable dataTable, ref int index)
		{	
			// Past the last row there is nothing to read, and this counts as success.
			if(index >= dataTable.Rows.Count)
			{
				return true;
			}
			DataRow row = dataTable.Rows[index];
			long loadedObjectID = Convert.ToInt64(row["ID"].ToString());

			// Call base class to read own VFObject parameters
			if(!base.FromDataTable (dataTable, ref index))
			{
				this.Log(VFLogSeverityTypeE.Critical, "Could not load list of type \"{0}\" with ID {1} from data table", this.GetType().ToString(), loadedObjectID);
				return false;
			}

			// Now iterate over the rows which have this object as the parent object
			// and which hence are the child objects of this object
			while(index < dataTable.Rows.Count)
			{
				row = dataTable.Rows[index];
				long parentObjectID = Convert.ToInt64(row["PID"].ToString());
				// Children must follow their parent in consecutive rows; the first row with
				// another parent ends this list.
				if(parentObjectID != loadedObjectID)
				{	
					// If the next object in the data table is not attached to the same
					// parent as in the previous iteration of this loop, then break out
					// of this loop because the last child object of this parent must
					// have been processed already
					break;
				}

				long unqiueChildObjectID = Convert.ToInt64(row["ID"].ToString());
				string childTypeName = (string)row["T"];
				string childName = (string)row["N"];

				VFObject childObject = null;	
				// See if an object with the same name already exists in the list (e.g., one of
				// the list elements which have been created when the list was initialized)
				foreach(object o in this)
				{
					VFObject obj = o as VFObject;
					if((obj != null) && (obj.Name == childName))
					{	// Fill newly created sub-object (otherwise there is nothing to do
						// because the child object has already been completely loaded
						childObject = obj;
						break;
					}
				}
					
				// If object does not already exist in the list, then see if there
				// is already an object with the same ID in the loaded objects,
				// thus a link is already existing and we only have to retrieve this object
				// with its ID from the dictionary
				if(childObject == null)
				{
					// An object already loaded under this ID is shared by reference rather than
					// created again.
					childObject = VFReference.LoadedObjectsHashTable[unqiueChildObjectID] as VFObject;
					if(childObject != null)
					{	// Add found linked object to list and the continue to next object to process
						this.Add(childObject);
					}
				}
	
				// If there is no child object in dictionary, then try to create it with the
				// reflection mechanism and then call its FromDataTable() method
				if(childObject == null)
				{
					childObject = this.CreateObject(childName, childTypeName);
					if(childObject != null)
					{
						this.Add(childObject);
					}
				}

				// Let the child object read in its own parameters from the data table
				if(childObject != null)
				{
					// The child's own loader advances index over its row and its descendants.
					if(!childObject.FromDataTable(dataTable, ref index))
					{
						this.Log(VFLogSeverityTypeE.Critical, "Could not load child object \"{0}\" (data table ID {1}) from data table", childName, unqiueChildObjectID);
					}
				}
				else
				{	// If child object could not be created then continue with next data table row
					// A stand-in list that is not kept reads the row and the rows of its children,
					// so the loop still moves on to the next child when no object can be made for it.
					new VFObjectList(childName).FromDataTable(dataTable, ref index);
					VFReference.LoadedObjectsHashTable.Remove(unqiueChildObjectID);
				}
			}

			return true;
		}
		
		public override bool FromBinaryReader(BinaryReader binaryReader, out long loadedID)
		{
			loadedID = -1;
			try
			{
				// Check if not already all data was read from binary reader 
				if(binaryReader.BaseStream.Position >= binaryReader.BaseStream.Length)
				{
					return true;
				}
				long loadedObjectID;

				// Call base class to read own VFObject parameters
				if(!base.FromBinaryReader(binaryReader, out loadedObjectID))
				{
					this.Log(VFLogSeverityTypeE.Critical, "Could not load list of type \"{0}\" with ID {1} from data table", this.GetType().ToString(), loadedID);
					return false;
				}
				loadedID = loadedObjectID;

				long childPosition;

				// Now iterate over the rows which have this object as the parent object
				// and which hence are the child objects of this object
				while(true)
				{	
					// First check if the binary reader has any more data to read, return otherwise
					if(binaryReader.BaseStream.Position >= binaryReader.BaseStream.Length)
					{	
						return true;
					}

					// First read the header data of an object, but not every piece of data but since
					// we do not yet know which object type we have to look up it up, we can already 
					// read its ID and the parent ID
					childPosition = binaryReader.BaseStream.Position;
					long unqiueChildObjectID	= binaryReader.ReadInt64();	
					long parentObjectID		= binaryReader.ReadInt64();			
					// Reading the two IDs moved the stream past a record that belongs to an
					// ancestor; the rewind after the loop restores it.
					if(parentObjectID != loadedObjectID)
					{	// If the next object in the data table is not attached to the same
						// parent as in the previous iteration of this loop, then break out
						// of this loop because the last child object of this parent must
						// have been processed already
						break;
					}
					
					// Parse the whole header
					int typeID = binaryReader.ReadInt32();
					string childName = ReadStringFromBinaryReader(binaryReader);

					// If object does not already exist in the list, then see if there
					// is already an object with the same ID in the loaded objects,
					// thus a link is already existing and we only have to retrieve this object
					// with its ID from the dictionary
                    VFObject childObject = null;
					// See if an object with the same name already exists in the list (e.g., one of
					// the list elements which have been created when the list was initialized)
					foreach(object o in this)
					{
						VFObject obj = o as VFObject;
						if((obj != null) && (obj.Name == childName))
						{	// Fill newly created sub-object (otherwise there is nothing to do
							// because the child object has already been completely loaded
							childObject = obj;
							break;
						}
					}

					if(childObject == null)
					{
						childObject = VFReference.LoadedObjectsHashTable[unqiueChildObjectID] as VFObject;
						if(childObject != null)
						{	// Add found linked object to list and the continue to next object to process
							this.Add(childObject);
						}
					}
	
					// If there is no child object in dictionary, then try to create it with the
					// reflection mechanism and then call its FromDataTable() method
					if(childObject == null)
					{
						// Type IDs map to names through the table filled by SubscribeTypes; an
						// unknown ID aborts the whole list.
						string childObjectType = VFObject.TypeNameHashTable[typeID] as string;
						if(childObjectType == null)
						{
							this.Log(VFLogSeverityTypeE.Critical, "Cannot create a child object with type ID {0}", typeID);
							return false;
						}

						childObject = this.CreateObject(childName, childObjectType);						

						if(childObject != null)
						{	// If able to create an object of the given type, add it to the list
							this.Add(childObject);
						}
						else
						{	// Since there is no object in the list and we were not able to create one,
							// only a warning is logged
							this.Log(VFLogSeverityTypeE.Warning, "Could not create a child object of type \"{0}\" for the object list \"{1}\" (data table ID {2}) which corresponds to the loaded child data \"{3}\" (data table ID {4})", childObjectType, this.Name, loadedID, childName, unqiueChildObjectID);
						}
					}

					// Let the child object read in its own parameters from the data table
					if(childObject != null)
					{
						// The child loader expects to read its header itself, so the stream goes
						// back to the start of the record.
						binaryReader.BaseStream.Position = childPosition;
						long childLoadedID;
						if(!childObject.FromBinaryReader(binaryReader, out childLoadedID))
						{
							this.Log(VFLogSeverityTypeE.Critical, "Could not load child object \"{0}\" (data table ID {1}) from data table", childName, unqiueChildObjectID);
						}
					}
					else
					{
						// If no child object exists, a stand-in that is not kept reads the record, so
						// that the loop goes on at the next one: a list reads its children, any other
						// object the string that ToBinary writes.
						this.Log(VFLogSeverityTypeE.Warning, "There is either no object in the object list \"{0}\" (data table ID {1}) which corresponds to the loaded child data \"{2}\" (data table ID {3}) or this object could not be created", this.Name, loadedID, childName, unqiueChildObjectID);
						Type childType = null;
						foreach(Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
						{
							childType = childType ?? assembly.GetType((string)VFObject.TypeNameHashTable[typeID]);
						}
						VFObject standIn = typeof(VFObjectList).IsAssignableFrom(childType) ? new VFObjectList(childName) : new VFObject(childName);
						binaryReader.BaseStream.Position = childPosition;
						long standInID;
						standIn.FromBinaryReader(binaryReader, out standInID);
						VFReference.LoadedObjectsHashTable.Remove(unqiueChildObjectID);
					}
				}

				// Reset the binary reader to the start of the child object; if we do not do this,
				// then some children might be skipped because we already read in their header
				binaryReader.BaseStream.Position = childPosition;
			}
			catch(Exception e)
			{
				this.Log(e);
				this.Log(VFLogSeverityTypeE.Critical, "Could not import object list {0} from binary reader", this.Name);
				return false;
			}

			return true;
		}

		private VFObject CreateObject(string name, string typeName)
		{
			VFObject item = null;

			// Check if the database row indicates what type of object this row represents
			// maybe it is one of the following default objects
			if(typeName == typeof(VFBoolean).ToString())
			{
				item = new VFBoolean(name, false);
			}
			else if(typeName == typeof(VFInteger).ToString())
			{
				item = new VFInteger(name, 0);
			}
			else if(typeName == typeof(VFLongInteger).ToString())
			{
				item = new VFLongInteger(name, 0);
			}
			else if(typeName == typeof(VFNumber).ToString())
			{
				item = new VFNumber(name, 0);
			}
			else if(typeName == typeof(VFValue).ToString())
			{
				item = new VFValue(name, 0, UnitType.NoUnit);
			}			
			else if(typeName == typeof(VFValueArray1D).ToString())
			{
				item = new VFValueArray1D(name, UnitType.NoUnit);
			}	
			else if(typeName == typeof(VFUncertainValue).ToString())
			{
				item = new VFUncertainValue(name, 0, 0, UnitType.NoUnit);
			}
			else if(typeName == typeof(VFString).ToString())
			{
				item = new VFString(name, "");
			}
			else if(typeName == typeof(VFObject).ToString())
			{
				item = new VFObject(name);
			}	
			else if(typeName == typeof(VFLinkableListItem).ToString())
			{
				item = new VFLinkableListItem(name);
			}
			else if(typeName == typeof(VFObjectList).ToString())
			{
				item = new VFObjectList(name);
			}
			else if(typeName == typeof(VFObjectListForPropertyGrid).ToString())
			{
				item = new VFObjectListForPropertyGrid(name);
			}
			else if(typeName == typeof(VFBidirectionalLinkedList).ToString())
			{
				item = new VFBidirectionalLinkedList(name);
			}
			else if(typeName == typeof(VFRange).ToString())
			{
				item = new VFRange(name);
			}	
			else if(typeName == typeof(VFColor).ToString())
			{
				// These two types have no constructor taking a name, so the name is set after
				// construction.
				item = new VFColor(System.Drawing.Color.Black);
				item.Name = name;
			}			
			else if(typeName == typeof(VFScale).ToString())
			{
				item = new VFScale(ScaleType.Linear);
				item.Name = name;
			}
			else if(typeName == typeof(VFRectangle).ToString())
			{
				item = new VFRectangle(name, new System.Drawing.Rectangle(0,0,1,1));
			}	
			else if(typeName == typeof(VFReference).ToString())	
			{
				item = new VFReference(name, null);
			}	
			else if(typeName == typeof(VFDateTime).ToString())
			{
				item = new VFDateTime(name, System.DateTime.Now);
			}
			else if(typeName == typeof(VFTimeSpan).ToString())
			{
				item = new VFTimeSpan(name, new TimeSpan(1));
			}
			else if(typeName == typeof(VFStringArray1D).ToString())
			{
				item = new VFStringArray1D(name);
			}
			else if(typeName == typeof(VFGenericEnum).ToString())
			{
				item = new VFGenericEnum(name, "", "");
			}		
			else if(typeName == typeof(VFGenericList).ToString())
			{
				item = new VFGenericList(name, "", "");
			}		
			else if(typeName == typeof(VFNumberArray2D).ToString())
			{
				item = new VFNumberArray2D(name);
			}	
			else if(typeName == typeof(VFNumberArray1D).ToString())
			{
				item = new VFNumberArray1D(name);
			}	
			else if(this.CreateItem != null)
			{
				item = this.CreateItem(name);
			}

			return item;
		}
		
		private void SubscribeTypes()
		{
			// These IDs are part of the binary format; changing a number breaks reading of data
			// already written.
			this.SubscribeType(0, typeof(VFBoolean).ToString());
			this.SubscribeType(1, typeof(VFInteger).ToString());
			this.SubscribeType(2, typeof(VFLongInteger).ToString());
			this.SubscribeType(3, typeof(VFNumber).ToString());
			this.SubscribeType(4, typeof(VFValue).ToString());
			this.SubscribeType(5, typeof(VFUncertainValue).ToString());
			this.SubscribeType(6, typeof(VFString).ToString());
			this.SubscribeType(7, typeof(VFObject).ToString());
			this.SubscribeType(8, typeof(VFLinkableListItem).ToString());
			this.SubscribeType(9, typeof(VFObjectList).ToString());
			this.SubscribeType(10, typeof(VFBidirectionalLinkedList).ToString());
			this.SubscribeType(11, typeof(VFRange).ToString());
			this.SubscribeType(12, typeof(VFColor).ToString());
			this.SubscribeType(13, typeof(VFScale).ToString());
			this.SubscribeType(14, typeof(VFRectangle).ToString());
			this.SubscribeType(15, typeof(VFReference).ToString());
			this.SubscribeType(16, typeof(VFDateTime).ToString());
			this.SubscribeType(17, typeof(VFTimeSpan).ToString());
			this.SubscribeType(18, typeof(VFObjectListForPropertyGrid).ToString());
			this.SubscribeType(19, typeof(VFGenericEnum).ToString());
			this.SubscribeType(20, typeof(VFGenericList).ToString());
		}

		public override void ToBinary(BinaryWriter binaryWriter)
		{            			
			// We do not save our own data here, only the data of our child objects
		}

		public override bool FromBinary(BinaryReader binaryReader)
		{
			return true;
		}
		
		/// <summary>
		/// Returns object list contents as an array. This is basically just a wrapper around
		/// ArrayList.CopyTo()
		/// </summary>
		/// <returns>Array with object references</returns>
		public VFObject[] ToArray()
		{
			VFObject[] objectArray = new VFObject[this.Count];
			// Throws if any element is not a VFObject, since the target array is typed.
			this.CopyTo(objectArray, 0);
			
			return objectArray;
		}
		
		public bool GetFirst(out object step)
		{
			step = null;

			// Return false if list contains no elements
			if(this.Count == 0)
			{
				return false;
			}

			this.CurrentIndex = 0;
			step = this[this.CurrentIndex];			

			return true;
		}
		
		public bool GetNext(out object step)
		{
			step = null;

			// Moving past either end is clamped by CurrentIndex to -1 or Count, so a later call in
			// the other direction comes back to the last or first item.
			this.CurrentIndex += 1;
			if(this.CheckIndex (this.CurrentIndex) == false)
			{
				return false;
			}
			step = this[this.CurrentIndex];
		
			return true;
		}

		public bool GetLast(out object step)		
		{
			step = null;

			// Return false if list contains no elements
			if(this.Count == 0)
			{
				return false;
			}

			this.CurrentIndex = this.Count - 1;
			step = this[this.CurrentIndex];
			
			return true;
		}	
		
		public bool GetPrevious(out object step)
		{
			step = null;

			this.CurrentIndex -= 1;
			if(this.CheckIndex (this.CurrentIndex) == false)
			{
				return false;
			}
			step = this[this.CurrentIndex];

			return true;
		}
		
		public VFObject GetProperty(string name)
		{
			// Every element is cast to VFObject, so an element of another type throws; null is
			// returned when no name matches.
			foreach(VFObject property in this)
			{
				if(property.Name == name)
				{
					return property;
				}
			}
			return null;
		}
		
		public int CurrentIndex
		{
			get
			{
				return(this.m_currentIndex);
			}

			set
			{
				// Values are clamped to the range -1..Count, the one-step positions just outside
				// the list that the cursor methods use.
				if(value < -1)
				{
					this.m_currentIndex = -1;
				}
				else if(value > this.Count)
				{
					this.m_currentIndex = this.Count;
				}
				else
				{
					this.m_currentIndex = value;
				}
			}
		}
		
		protected bool CheckIndex(int index)
		{
			if((index < 0) || (index >= this.Count))
			{
				return false;
			}

			return true;
		}

		public VFObjectList.CreateItemDelegate CreateItem
		{
			get
			{
				return(m_createItem);
			}
			set
			{
				m_createItem = value;
			}
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("ObjectList", this.m_objectList);
			info.AddValue("CreateItem", this.m_createItem);
		}

		public delegate VFObject CreateItemDelegate(string name);

		private ListStorageModeType m_listStorageMode;
		private ArrayList m_objectList = new ArrayList();
		private int m_currentIndex;
	
		private static bool m_firstObjectList = true;
		private bool m_uniqueItemNames = true;
		private ArrayList m_allowedObjectTypes = new ArrayList();
		private CreateItemDelegate m_createItem;
	}
}
