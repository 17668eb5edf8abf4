/*
 * Holds a link to another VFObject and records that object's runtime id, type name and name, so
 * the link can be written as "id;type;name" and rebuilt after loading. FromString fills only the
 * recorded fields. ConnectLoadedReferences then looks up each loaded reference's id first in
 * LoadedObjectsHashTable and then through VFObject.GetObject, and sets Value only when both the
 * type and the name match.
 */
using System;
using System.Collections;
using TelbeRen.ValiFrame.Log2;


namespace TelbeRen.ValiFrame.Base
{
	public class VFReference: VFObject
	{
		private VFObject m_value;
		private long m_referencedUniqueRuntimeID;
		private string m_referencedType;
		private string m_referencedName;

		public VFReference(string name, VFObject reference)
			:base(name)
		{
			// The constructor assigns the field directly and bypasses the Value setter, so the
			// recorded id, type and name stay unset until Value is assigned.
			m_value = reference;
		}

		public override void CopyTo(VFObject obj)
		{
			// This only logs an entry with Exception severity; nothing is copied and base.CopyTo
			// is not called.
			Log(VFLogSeverityTypeE.Exception, "CopyTo(..) is not allowed for objects of type VFReference");
		}

		public VFObject Value 
		{
			get { return m_value; }
			set 
			{ 
				m_value = value; 
				// Assigning null clears the link but keeps the previously recorded id, type and
				// name.
				if (m_value != null)
				{
					m_referencedUniqueRuntimeID = m_value.UniqueRuntimeID;
					m_referencedType = m_value.GetType().ToString();
					m_referencedName = m_value.Name;
				}
			}
		}

		public long ReferencedUniqueRuntimeID
		{
			get { return m_referencedUniqueRuntimeID; }
		}

		public string ReferencedType
		{
			get { return m_referencedType; }
		}

		public string ReferencedName
		{
			get { return m_referencedName; }
		}

		public override string ToString()
		{

			if (Value == null)
			{
				//does not reference anything
				return "0;no type;no name";
			}
			// The text is built from the live Value, not from the recorded fields.
			return String.Format("{0};{1};{2}", Value.UniqueRuntimeID.ToString(), Value.GetType(), Value.Name );						
		}

		public override bool FromString(string str)
		{
			try
			{
				int firstIndex = str.IndexOf(';');
				int secondIndex = str.IndexOf(';', firstIndex + 1);

				// The name takes everything after the second ';', so it may contain more ';'.
				// Without any ';' this throws before any field changes. With only one ';', the id
				// is already set when reading the type throws.
				m_referencedUniqueRuntimeID = System.Convert.ToInt64(str.Substring(0, firstIndex));
				m_referencedType = str.Substring(firstIndex + 1, secondIndex - firstIndex - 1);
				m_referencedName = str.Substring( secondIndex + 1);
			}
			catch (Exception e)
			{
				Log(e);
				Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into a reference description", str);
				
				return false;
			}
			return true;
		}

		/// <summary>
		/// This static table is shared by every reference and is not cleared here. Lookups use the
		/// long id as the key, so entries stored under an int key of the same number are not found.
		/// </summary>
		private static Hashtable m_loadedObjectsHashTable = new Hashtable();

		public static Hashtable LoadedObjectsHashTable
		{
			get { return m_loadedObjectsHashTable; }
		}

		public static void ConnectLoadedReferences()
		{
			foreach (object o in LoadedObjectsHashTable.Values)
			{
				VFReference reference = o as VFReference;
				if (reference != null)
				{
					VFObject referencedObject = LoadedObjectsHashTable[reference.ReferencedUniqueRuntimeID] as VFObject;
					bool connected = false;
					if (referencedObject != null)
					{
						if (referencedObject.GetType().ToString() == reference.ReferencedType &&
							referencedObject.Name == reference.ReferencedName)
						{
							reference.Value = referencedObject;
							connected = true;
						}
					}
					if (!connected)
					{
						// When the table has no match, the global object registry is tried, again
						// accepting the object only when the type and name match.
						referencedObject = VFObject.GetObject(reference.ReferencedUniqueRuntimeID);
						if (referencedObject != null)
						{
							if (referencedObject.GetType().ToString() == reference.ReferencedType &&
							referencedObject.Name == reference.ReferencedName)
							{
								reference.Value = referencedObject;
							}
						}
					}
					
				}
			}
		}
		
	}
}
