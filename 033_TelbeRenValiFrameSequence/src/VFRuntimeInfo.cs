using System;
using System.Runtime.Serialization;
using TelbeRen.ValiFrame.Base;


namespace TelbeRen.ValiFrame.Sequence
{

	#region VFRuntimeInfo
	/// <summary>
	/// VFRuntimeInfo object which contains global information about a test run.
	/// </summary>
	[Serializable()]
	public class VFRuntimeInfo : VFObjectList, IVFRuntimeInfo, ISerializable
	{
		// Member variables
		private VFInteger m_runtimeID = new VFInteger("Runtime ID", 0);
		private VFInteger m_stationID = new VFInteger("Station ID", 0);
		private VFString m_userName = new VFString("User Name", "Unknown User");
		private VFString m_testSoftwareVersion = new VFString("Testsoftware Version", "Unknown Testsoftware Version");


		/// <summary>
		/// Constructor
		/// </summary>
		public VFRuntimeInfo()
			: base("Runtime Info")
		{
			// Adding the wrapped values to the list makes them part of this object list; the
			// properties below read and write the same instances, so list entries and properties
			// stay in step.
			Add(m_runtimeID);
			Add(m_stationID);
			Add(m_userName);
			Add(m_testSoftwareVersion);
		}

		/// <summary>
		/// Constructors for serialization
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public VFRuntimeInfo(SerializationInfo info, StreamingContext context)
			: this()
		{
			// Restore serialized values to all members of VFRuntimeInfo

			RuntimeID = info.GetInt32("RuntimeID");
			// Keys must match those written in GetObjectData exactly, including "TestSW_Version";
			// renaming one on either side breaks reading of previously serialized data.
			UserName = info.GetString("UserName");
			StationID = info.GetInt32("StationID");
			TestSoftwareVersion = info.GetString("TestSW_Version");
		}

		/// <summary>
		/// RuntimeID property
		/// </summary>
		public int RuntimeID
		{
			get { return m_runtimeID.Value; }
			set { m_runtimeID.Value = value; }
		}


		/// <summary>
		/// StationID property
		/// </summary>
		public virtual int StationID
		{
			get { return m_stationID.Value; }
			set { m_stationID.Value = value; }
		}


		/// <summary>
		/// UserName property
		/// </summary>
		public string UserName
		{
			get { return m_userName.Value; }
			set { m_userName.Value = value; }
		}

		/// <summary>
		/// TestSoftwareVersion property
		/// </summary>
		public string TestSoftwareVersion
		{
			get { return m_testSoftwareVersion.Value; }
			set { m_testSoftwareVersion.Value = value; }
		}

		/// <summary>
		/// Serialize all members of VFRuntimeInfo
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Only the four values are written under fixed keys; the list contents themselves are
			// not serialized here, and the deserializing constructor rebuilds the values from
			// these keys alone.
			info.AddValue("RuntimeID", RuntimeID);
			info.AddValue("UserName", UserName);
			info.AddValue("StationID", StationID);
			info.AddValue("TestSW_Version", TestSoftwareVersion);
		}
	}
	#endregion

}
