/*
 * Holds the identity and history of one product. Its numbers, IDs, version, serial, comment, dates
 * and certificate type are kept in typed value objects, most of which the constructor adds to this
 * object list, and the properties read and write those objects' Value. A separate hashtable holds
 * free-form keyed product properties and remembers which keys were removed, so a consumer can
 * learn what to delete. Custom serialization writes a fixed subset of values by name, and the
 * protected constructor rebuilds an instance from exactly those entries, leaving everything else
 * at its defaults.
 */
namespace TelbeRen.ValiFrame.Sequence
{
using System;
using System.Text;
using System.Collections;
using TelbeRen.ValiFrame.Base;
using System.Runtime.Serialization;

	[Serializable()]
	public class VFProductInfo : VFObjectList, IVFProductInfo, ISerializable
	{
		/// <summary>
		/// Control mask and shipment info are plain fields rather than entries of the list, and
		/// GetObjectData does not write them.
		/// </summary>
		private int					m_controlMask;
		private VFShipmentInfo		m_shipmentInfo;

		VFInteger					m_productID = new VFInteger("Product ID", -1);
		VFInteger					m_productionID = new VFInteger("Production ID", -1);
		VFString					m_productNumber = new VFString("Product Number", "Unknown Product");
		VFStringArray1D				m_bungeeProductNumberList = new VFStringArray1D("Bungee Product Number List");
		VFObjectList				m_assyList = new VFObjectList("Assy List");
		VFString					m_softwareVersion = new VFString("Software Version", "");
		VFString					m_serialNumber = new VFString("Serial Number", "");
		VFString					m_comment = new VFString("Comment", "");
		VFBoolean					m_expertMode = new VFBoolean("Expert Mode", true);
		VFString					m_productDescription = new VFString("Product Description", "");
		VFString					m_documentationReference = new VFString("Documentation Reference", "");
		VFInteger					m_certificateType = new VFInteger("Type of certificate", 0);
		VFStringArray1D				m_option = new VFStringArray1D("Options");
		VFDateTime					m_creationDate = new VFDateTime("Creation Date", DateTime.Now);
		VFDateTime					m_lastChangeDate = new VFDateTime("Last Change Date", DateTime.Now);
		/// <summary>
		/// Final production and issue dates start at zero ticks, the earliest DateTime, whereas
		/// creation and last-change dates start at construction time.
		/// </summary>
		VFDateTime					m_finalProductionDate = new VFDateTime("Final Production Date", new DateTime(0));
		VFDateTime					m_issueDate = new VFDateTime("Issue Date", new DateTime(0));
		VFProductPropertiesHashTable m_productProperties = new VFProductPropertiesHashTable();

		/// <summary>
		/// Runs the name constructor first so that every value object exists and is added, then
		/// overwrites the eight entries GetObjectData wrote; every other value keeps its default.
		/// </summary>
		protected VFProductInfo(SerializationInfo info, StreamingContext context) : this(info.GetString("Name"))
		{
			SerialNumber = info.GetString("SerialNumber");
            Name = info.GetString("Name");
			Comment = info.GetString("Comment");

			// CreationDate comes back as six comma-separated integers: year, month, day, hour,
			// minute, second, matching GetObjectData. The sub-second part was never written. A
			// missing part makes the array index throw, and a non-numeric part makes int.Parse
			// throw.
			string[] dates = info.GetString("CreationDate").Split(',');
			CreationDate = new DateTime(int.Parse(dates[0]), int.Parse(dates[1]), int.Parse(dates[2]), int.Parse(dates[3]), int.Parse(dates[4]), int.Parse(dates[5]));

			ProductionID = info.GetInt32("ProductionID");
			ProductID = info.GetInt32("ProductID");
			ProductNumber = info.GetString("ProductNumber");
			ProductDescription = info.GetString("ProductDescription");
		}

		/// <summary>
		/// The list holds the same value objects that back the properties below, so a change made
		/// through either path is seen by both.
		/// </summary>
		public VFProductInfo(string name) : base(name)
		{		
			Add(m_productID);	
			Add(m_productionID);	
			Add(m_productNumber);	
			Add(m_bungeeProductNumberList);
			Add(m_softwareVersion);	
			Add(m_serialNumber);	
			Add(m_comment);	
			Add(m_creationDate);	
			Add(m_lastChangeDate);
			Add(m_finalProductionDate);
			Add(m_issueDate);
			Add(m_documentationReference);
			Add(m_certificateType);
			Add(m_option);
			Add(m_productDescription);
			Add(m_assyList);
		}

		private VFObject CreateAssyInfo(string name)
		{
			return new VFAssyInfo(name);
		}

				#region IVFProductInfo Members
		public int ProductID
		{
			get
			{
				return m_productID.Value;
			}
			set
			{
				m_productID.Value = value;
			}
		}
		public int ProductionID
		{
			get
			{
				return m_productionID.Value;
			}
			set
			{
				m_productionID.Value = value;
			}
		}
		public string ProductNumber
		{
			get
			{
				return m_productNumber.Value;
			}
			set
			{
				m_productNumber.Value = value;
			}
		}
		public VFStringArray1D BungeeProductNumberList
		{
			get
			{
				return m_bungeeProductNumberList;
			}
		}
		public VFObjectList AssyList
		{
			get
			{
				return m_assyList;
			}
		}
		public string SoftwareVersion
		{
			get
			{
				return m_softwareVersion.Value;
			}
			set
			{
				m_softwareVersion.Value = value;
			}
		}
		public string SerialNumber
		{
			get
			{
				return m_serialNumber.Value;
			}
			set
			{
				m_serialNumber.Value = value;
			}
		}
		public string Comment
		{
			get
			{
				return m_comment.Value;
			}
			set
			{
				m_comment.Value = value;
			}
		}
		public bool ExpertMode
		{
			get
			{
				return m_expertMode.Value;
			}
			set
			{
				m_expertMode.Value = value;
			}
		}
		public string ProductDescription
		{
			get
			{
				return m_productDescription.Value;
			}
			set
			{
				m_productDescription.Value = value;
			}
		}
		public string DocumentationReference
		{
			get
			{
				return m_documentationReference.Value;
			}
			set
			{
				m_documentationReference.Value = value;
			}
		}
		public TypeOfCertificate CertificateType
		{
			get
			{
				// The value is stored as an int, so any integer is accepted here, including one
				// with no named TypeOfCertificate member. The default 0 maps to whichever member
				// has that value.
				return (TypeOfCertificate)m_certificateType.Value;
			}
			set
			{
				m_certificateType.Value = (int)value;
			}
		}
		public VFStringArray1D Option
		{
			get
			{
				return m_option;
			}
		}
		public DateTime CreationDate
		{
			get
			{
				return m_creationDate.Value;
			}
			set
			{
				m_creationDate.Value = value;
			}
		}
		public DateTime LastChangeDate
		{
			get
			{
				return m_lastChangeDate.Value;
			}
			set
			{
				m_lastChangeDate.Value = value;
			}
		}
		public DateTime FinalProductionDate
		{
			get
			{
				return m_finalProductionDate.Value;
			}
			set
			{
				m_finalProductionDate.Value = value;
			}
		}
		public DateTime IssueDate
		{
			get
			{
				return m_issueDate.Value;
			}
			set
			{
				m_issueDate.Value = value;
			}
		}
		/// <summary>
		/// Stored in ProductProperties under the key CM_ID rather than in its own value object.
		/// Reading a missing key gives an empty string. Setting null or an empty string does
		/// nothing, so clearing the value takes ProductProperties.Remove, which also records the
		/// key for removal.
		/// </summary>
		public string ContractManufacturerID
		{
			get
			{
				if (!this.ProductProperties.ContainsKey("CM_ID"))
				{
					return "";
				}
				return ProductProperties["CM_ID"].ToString();
			}
			set
			{
				if (value != "" && value != null)
				{
					this.ProductProperties["CM_ID"] = value;
				}
			}
		}
		public Hashtable ProductProperties
		{
			get
			{
				return m_productProperties;
			}
		}

		/// <summary>
		/// Hashtable that records deleted keys in a second table. Remove and Clear add keys there,
		/// and Add and the indexer setter take a key back out. For example, adding CM_ID and then
		/// removing it leaves PropertiesToRemove holding CM_ID; setting CM_ID again through the
		/// indexer empties it again.
		/// </summary>
		public class VFProductPropertiesHashTable : Hashtable
		{
			Hashtable m_propertiesToRemove = new Hashtable();

			public string[] PropertiesToRemove
			{
				get 
				{
					// Copies the recorded keys into a new string array on each read, in the
					// Hashtable's enumeration order, which is not defined.
					ArrayList list = new ArrayList();
					foreach (string key in m_propertiesToRemove.Keys)
					{
						list.Add(key);
					}

					return (string[])(list.ToArray(typeof(string)));
					
				}
			}
			public override void Remove(object key)
			{
				base.Remove (key);
				m_propertiesToRemove[key] = key;
			}
			public override void Clear()
			{
				// Keys are recorded before the base clear, because afterwards the table is empty
				// and there is nothing left to enumerate.
				foreach (string key in this.Keys)
				{
					m_propertiesToRemove[key] = key;
				}
				base.Clear ();
			}
			public override void Add(object key, object value)
			{
				base.Add (key, value);
				m_propertiesToRemove.Remove(key);
			}
			public override object this[object key]
			{
				get 
				{
					return base[key];
				}
				set 
				{
					base[key] = value;
					m_propertiesToRemove.Remove(key);
				}
			}
		}

		public int ControlMask
		{
			get
			{ 
				return m_controlMask;
			}
			set
			{ 
				m_controlMask = value;
			}
		}
		public VFShipmentInfo ShipmentInfo
		{
			get
			{ 
				return m_shipmentInfo;
			}
			set
			{ 
				m_shipmentInfo = value;
			}
		}

		#endregion

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Writes the same eight names that the protected constructor reads. CreationDate is
			// flattened into a comma-separated string rather than stored as a DateTime.
			info.AddValue("Name", this.Name);
			info.AddValue("SerialNumber", this.SerialNumber);
			info.AddValue("ProductNumber", this.ProductNumber);
			info.AddValue("CreationDate", CreationDate.Year.ToString()+','+CreationDate.Month.ToString()
				+','+CreationDate.Day.ToString()+','+CreationDate.Hour.ToString()+','+CreationDate.Minute.ToString()+','+CreationDate.Second.ToString());
			info.AddValue("Comment", Comment);
			info.AddValue("ProductID", ProductID);
			info.AddValue("ProductionID", ProductionID);
			info.AddValue("ProductDescription", ProductDescription); 
		}
	}
}
