using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame;
using TelbeRen.ValiFrame.Base.Drawing;
using System.Xml;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Used instead of IVFSwitchSupport
	/// </summary>
	public class SwitchConnection
	{
		public string Connection1Name;
		public string Connection2Name;

		public SwitchConnection(string name1, string name2)
		{
			Connection1Name = name1;
			Connection2Name = name2;
		}
	}

	/// <summary>
	/// represents an instrument with its connectors and its possible connections
	/// </summary>
	public class InstrumentStruct
	{
		/// <summary>
		/// name of the instrument
		/// </summary>
		public string Name;
		/// <summary>
		/// all conctors of this instrument
		/// </summary>
		public string[] Connectors;
		/// <summary>
		/// all possible connections of this instrument
		/// </summary>
		public List<SwitchConnection> PossibleSwitchConnectionsList = new List<SwitchConnection>();
	}
	/// <summary>
	/// represents a connection between two instruments or switches
	/// </summary>
	public class ConnectionStruct
	{
		/// <summary>
		/// instrument or switch that will be connected
		/// </summary>
		public string StartInstrument;
		/// <summary>
		/// instrument or switch connector that will be connected
		/// </summary>
		public string StartConnector;
		/// <summary>
		/// instrument or switch to that will be connected
		/// </summary>
		public string EndInstrument;
		/// <summary>
		/// instrument or switch connector to that will be connected
		/// </summary>
		public string EndConnector;
	}

	/// <summary>
	/// provides all methods to control a switch system.
	/// can load the switch configuration from an xml file, adds connections, add instruments, etc.
	/// The difference of this class to the IVFSwitchSupport class is, that this class reads the
	/// instruments and his connections automatically
	/// </summary>
	public class SwitchSupport
	{
		#region Fields (5)

		private List<InstrumentStruct> m_InstrumentList;

		private List<ConnectionStruct> m_ConnectionList;

		private List<SwitchPath> m_SwitchPathList;

		/// <summary>
		/// only needed for the unit test to see what Switchpaths into the VFSwitch are made
		/// </summary>
		private List<string> m_SwitchPathStrings;

		protected IVFSwitch m_SwitchSystem;

		#endregion Fields

		#region Constructors (1)

		public SwitchSupport()
		{
			m_InstrumentList = new List<InstrumentStruct>();
			m_ConnectionList = new List<ConnectionStruct>();
			m_SwitchPathList = new List<SwitchPath>();

			m_SwitchPathStrings = new List<string>();
		}
		#endregion Constructors

		#region Properties (1)

		public string[] SwitchPathStrings
		{
			get { return m_SwitchPathStrings.ToArray(); }
		}

		#endregion Properties

		#region Methods (18)

		#region Public methods (11)

		/// <summary>
		/// read the switch connections and instruments from the drawingobjectlist
		/// </summary>
		/// <param name="objectList"></param>
		public void UpdateSwitchListsNew(VFDrawingObjectList objectList)
		{
			// Both lists are collected recursively, so nested instruments and their connections
			// are included.
			List<VFConnection> connList = LookForAllConnectionsIn(objectList);
			List<VFDrawingInstrument> instList = LookForAllInstrumentsIn(objectList);
			InstrumentStruct aInstrumentList;
			ConnectionStruct aConnectionList;

			// All three lists are replaced, so anything added before by ReadConfigFile or
			// AddInstrument is dropped.
			m_InstrumentList = new List<InstrumentStruct>();
			m_ConnectionList = new List<ConnectionStruct>();
			m_SwitchPathList = new List<SwitchPath>();

			foreach (VFDrawingInstrument inst in instList)
			{
				// Connection points and instruments without own connectors are skipped; they
				// cannot be switch endpoints.
				if (!(inst is VFConnectionPoint) && inst.OwnConnectionPoints.Count > 0)
				{
					aInstrumentList = new InstrumentStruct();
					aInstrumentList.Name = inst.Name;
					aInstrumentList.Connectors = new string[inst.OwnConnectionPoints.Count];

					// read the instruments names and all his connectors
					for (int i = 0; i < inst.OwnConnectionPoints.Count; i++)
					{
						aInstrumentList.Connectors[i] = inst.OwnConnectionPoints[i].Name;
					}

					aInstrumentList.PossibleSwitchConnectionsList = new List<SwitchConnection>();
					// add the instruments possible connections
					foreach (VFConnectionPoint conn in inst.AllConnectionPoints)
					{
						foreach (VFConnectionPoint possibleConn in conn.PossibleConnections)
						{
							aInstrumentList.PossibleSwitchConnectionsList.Add(
								new SwitchConnection(conn.Name, possibleConn.Name));
						}
					}

					// add the instument to the list
					m_InstrumentList.Add(aInstrumentList);
				}
			}

			// add all switch connections
			foreach (VFConnection conn in connList)
			{
				aConnectionList = new ConnectionStruct();

				aConnectionList.StartInstrument = conn.Point1.OwnerName;
				aConnectionList.StartConnector = conn.Point1.Name;
				aConnectionList.EndInstrument = conn.Point2.OwnerName;
				aConnectionList.EndConnector = conn.Point2.Name;
				m_ConnectionList.Add(aConnectionList);
			}
		}

		/// <summary>
		/// read the switch connections and instruments from a config file
		/// </summary>
		/// <param name="file"></param>
		public void ReadConfigFile(String file)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			// XmlResolver is null so external entities and DTDs are not fetched while loading.
			doc.Load(file);

			// read all instruments and connections
			XmlNodeList instruments = doc.GetElementsByTagName("ArrayOfInstruments");
			// Expects at least one ArrayOfInstruments element; only the first is read, and a
			// missing one throws on the index.
			XmlNodeList instrumentList = ((XmlElement)instruments[0]).GetElementsByTagName("Instrument");

			InstrumentStruct aInstrumentList;
			foreach (XmlElement instrumentTag in instrumentList)
			{
				aInstrumentList = new InstrumentStruct();

				// read the instruments names and all his connectors
				XmlNodeList names = instrumentTag.GetElementsByTagName("Name");
				aInstrumentList.Name = names[0].InnerText;

				// GetElementsByTagName searches all descendants, so Name elements under connectors
				// would also match the instrument Name lookup; only the first match is used.
				XmlNodeList connectors = instrumentTag.GetElementsByTagName("Connector");
				int i = 0;
				aInstrumentList.Connectors = new string[connectors.Count];
				foreach (XmlElement connector in connectors)
				{
					names = connector.GetElementsByTagName("Name");
					aInstrumentList.Connectors[i] = names[0].InnerText;
					i++;
				}

				// add all all possible connections of the instrument 
				XmlNodeList conns = instrumentTag.GetElementsByTagName("PossibleConnection");
				SwitchConnection switchConn;
				foreach (XmlElement elm in conns)
				{
					switchConn = new SwitchConnection("", "");

					names = elm.GetElementsByTagName("Conn1");
					switchConn.Connection1Name = names[0].InnerText;

					names = elm.GetElementsByTagName("Conn2");
					switchConn.Connection2Name = names[0].InnerText;

					aInstrumentList.PossibleSwitchConnectionsList.Add(switchConn);
				}

				// add the instument to the list
				m_InstrumentList.Add(aInstrumentList);
			}

			// add all switch connections
			{
				XmlNodeList switchConnections = doc.GetElementsByTagName("ArrayOfConnections");
				{
					XmlNodeList connectionList = ((XmlElement)switchConnections[0]).GetElementsByTagName("Connection");
					ConnectionStruct aConnectionList;
					XmlNodeList connInstruments;
					XmlNodeList connectors;
					foreach (XmlElement connectionTag in connectionList)
					{
						aConnectionList = new ConnectionStruct();
						connInstruments = connectionTag.GetElementsByTagName("InstrumentOrSwitch");
						connectors = connectionTag.GetElementsByTagName("InstrumentOrSwitchConnector");

						aConnectionList.StartInstrument = connInstruments[0].InnerText;
						aConnectionList.StartConnector = connectors[0].InnerText;

						// Each Connection needs at least two InstrumentOrSwitch and two
						// InstrumentOrSwitchConnector elements; the first pair is the start, the
						// second the end.
						aConnectionList.EndInstrument = connInstruments[1].InnerText;
						aConnectionList.EndConnector = connectors[1].InnerText;
						m_ConnectionList.Add(aConnectionList);
					}
				}
			}
		}
		/// <summary>
		/// checks if the connection is defined in the connectionlist
		/// </summary>
		/// <param name="startInstrument"></param>
		/// <param name="startConnector"></param>
		/// <param name="endInstrument"></param>
		/// <param name="endConnector"></param>
		public void MakeConnectionNew(
		string startInstrument,
		string startConnector,
		string endInstrument,
		string endConnector
		)
		{
			// Checking the route also records the switch paths it needs in m_SwitchPathList as a
			// side effect; those are only sent to hardware by EndTransaction.
			if (!CheckConnection(startInstrument, startConnector, endInstrument, endConnector))
			{
				throw new Exception("MakeConnection of: " + startInstrument + ", "
							+ startConnector + ", " + endInstrument + ", " + endConnector
							+ " not found in the SwitchSupport lists");
			}
		}

		/// <summary>
		/// Prepare a sequence of connections before they are acutally made
		/// with EndTransaction(). This simplifies the configuration if different
		/// switches effect each other.
		/// This method could be used if you want to configure a connection
		/// several times within the transaction. Only the last path
		/// setting is used (except if different paths are set for
		/// the same connection it will throw an error!).
		/// </summary>
		public void BeginTransaction()
		{
			// Only pending switch paths are cleared; the instrument and connection lists are kept.
			m_SwitchPathList.Clear();
		}

		/// <summary>
		/// This method writes the connection configuration (made through MakeConnection())
		/// to the switch hardware
		/// </summary>
		public void EndTransaction()
		{
			// make sure that only one path setting is set for each switch
			CheckConfiguration();

			m_SwitchPathStrings.Clear();

			// Each pass sets one slot and removes every entry for it, so the loop ends when the
			// list is empty.
			while (m_SwitchPathList.Count > 0)
			{
				int slotNr = m_SwitchPathList[0].SlotNo;
				int path;
				// A nonzero switch number means several switches share the slot and are combined
				// into one bit mask.
				if (m_SwitchPathList[0].SwitchNo > 0)
				{
					// multiple switches on one slot
					// first check if other paths for this slot exist
					byte slotPathByte = 0;
					// Iterates backwards so RemoveAt does not shift entries not yet visited.
					for (int i = m_SwitchPathList.Count - 1; i >= 0; i--)
					{
						if (m_SwitchPathList[i].SlotNo == slotNr)
						{
							// exist -> add the path to the path byte of the if it is 2 
							// (path 1 is represented by a zero bit in the byte)
							if (m_SwitchPathList[i].Path == 2)
							{
								// Switch numbers start at 1, so switch 1 is bit 0; e.g. switches 1
								// and 3 on path 2 give mask 0b101 = 5. Any path other than 2
								// leaves the bit at zero.
								int switchNumber = m_SwitchPathList[i].SwitchNo - 1;
								slotPathByte = (byte)((int)slotPathByte | 1 << switchNumber);
							}
							// remove the added path
							m_SwitchPathList.RemoveAt(i);
						}
					}
					path = (int)slotPathByte;
				}
				else
				{
					// one switch on one slot
					path = m_SwitchPathList[0].Path;
					m_SwitchPathList.RemoveAt(0);
				}
				// The driver slot index is zero based, while slot numbers parsed from names start
				// at 1.
				m_SwitchSystem.SetSwitch(slotNr - 1, path);

				// Records what was sent, e.g. "Slot 3; Path 5", for reading back through
				// SwitchPathStrings.
				m_SwitchPathStrings.Add("Slot " + slotNr + "; Path " + path);
			}
		}

		/// <summary>
		/// removes a connection from the connection list
		/// </summary>
		public void RemoveConnection(
			string startInstrument,
			string startConnector,
			string endInstrument,
			string endConnector)
		{
			// Matches only in the given direction and removes only the first match.
			for (int i = 0; i < m_ConnectionList.Count; i++)
			{
				if (m_ConnectionList[i].StartInstrument == startInstrument
					&& m_ConnectionList[i].StartConnector == startConnector
					&& m_ConnectionList[i].EndInstrument == endInstrument
					&& m_ConnectionList[i].EndConnector == endConnector)
				{
					m_ConnectionList.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// adds a connected edge to the connection list
		/// throws an exception, if the instrument or one of the connectors are not defined
		/// </summary>
		public void AddConnection(
			string startInstrument,
			string startConnector,
			string endInstrument,
			string endConnector)
		{
			// Both ends must name a known instrument and one of its connectors, otherwise an
			// exception is thrown and nothing is added.
			CheckConnectorIsDefined(startInstrument, startConnector);
			CheckConnectorIsDefined(endInstrument, endConnector);

			ConnectionStruct conn = new ConnectionStruct();
			conn.StartInstrument = startInstrument;
			conn.StartConnector = startConnector;
			conn.EndInstrument = endInstrument;
			conn.EndConnector = endConnector;
			m_ConnectionList.Add(conn);
		}

		/// <summary>
		/// add an instrument to the instrument list
		/// </summary>
		public void AddInstrument(
			string instrumentName,
			string[] connectorNames,
			List<SwitchConnection> possibleConnectionList)
		{
			InstrumentStruct inst = new InstrumentStruct();
			inst.Name = instrumentName;
			// The arrays and list are stored as given, not copied, so later changes by the caller
			// show up here.
			inst.Connectors = connectorNames;
			inst.PossibleSwitchConnectionsList = possibleConnectionList;
			m_InstrumentList.Add(inst);
		}
		/// <summary>
		/// remove an instrument to the instrument list
		/// </summary>
		public void RemoveInstrument(string instrumentName)
		{
			for (int i = 0; i < m_InstrumentList.Count; i++)
			{
				if (m_InstrumentList[i].Name == instrumentName)
				{
					m_InstrumentList.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// adds a connection to the connection list
		/// if a connection already exist for the given start instrument and connector,
		/// it will be changed to the new end instrument and connector
		/// </summary>
		public void ChangeConnection(
						string startInstrumentName,
						string startConnector,
						string newEndInstrument,
						string newEndConnector)
		{
			CheckConnectorIsDefined(startInstrumentName, startConnector);
			CheckConnectorIsDefined(newEndInstrument, newEndConnector);

			// try to find the connection with the startInstrumentName and startConnector

			int i = 0;
			// A connection may be stored in either direction, so both its start and its end are
			// checked against the start connector.
			for (i = 0; i < m_ConnectionList.Count; i++)
			{
				if (m_ConnectionList[i].StartInstrument == startInstrumentName && m_ConnectionList[i].StartConnector == startConnector)
				{
					m_ConnectionList[i].EndInstrument = newEndInstrument;
					m_ConnectionList[i].EndConnector = newEndConnector;
					break;
				}

				// if not found look for a connection with endInstrument and endConnector
				if (m_ConnectionList[i].EndInstrument == startInstrumentName && m_ConnectionList[i].EndConnector == startConnector)
				{
					m_ConnectionList[i].StartInstrument = newEndInstrument;
					m_ConnectionList[i].StartConnector = newEndConnector;
					break;
				}
			}

			// add a new connection to the connectionList
			if (i == m_ConnectionList.Count)
			{
				ConnectionStruct conn = new ConnectionStruct();
				conn.StartInstrument = startInstrumentName;
				conn.StartConnector = startConnector;
				conn.EndInstrument = newEndInstrument;
				conn.EndConnector = newEndConnector;
				m_ConnectionList.Add(conn);
			}
		}

		/// <summary>
		/// sets the VFSwitch to be configured 
		/// </summary>
		public void SetSwitch(IVFSwitch switchDriver)
		{
			m_SwitchSystem = switchDriver;
		}

		#endregion Public methods

		#region Private methods (7)

		/// <summary>
		/// recursive method to check if a connection between start instrument and connector
		/// and end instrument and connector exists
		/// </summary>
		/// <param name="inInstrument"></param>
		/// <param name="inConnector"></param>
		/// <param name="endInstrument"></param>
		/// <param name="endConnector"></param>
		/// <returns></returns>
		private bool CheckConnection(string inInstrument,
								string inConnector,
								string endInstrument,
								string endConnector)
		{
			string otherInstrument = null;
			string otherConnector = null;

			// look for a connection with the given instrument and connector
			foreach (ConnectionStruct conn in m_ConnectionList)
			{
				// Only the first connection touching this connector is followed; further cables on
				// the same connector are ignored.
				if (conn.StartInstrument == inInstrument && conn.StartConnector == inConnector)
				{
					otherInstrument = conn.EndInstrument;
					otherConnector = conn.EndConnector;
					break;
				}
				else if (conn.EndInstrument == inInstrument && conn.EndConnector == inConnector)
				{
					otherInstrument = conn.StartInstrument;
					otherConnector = conn.StartConnector;
					break;
				}
			}

			// no connection with the given instrument and connector
			if (otherInstrument == null)
			{
				return false;
			}

			// found a connection with the instrument and connector
			if (otherInstrument == endInstrument && otherConnector == endConnector)
			{
				return true;
			}

			// need to configure the switch instrument 
			InstrumentStruct instrument = new InstrumentStruct();
			// find the other/switch instrument information
			foreach (InstrumentStruct instr in m_InstrumentList)
			{
				if (instr.Name == otherInstrument)
				{
					instrument = instr;
					break;
				}
			}

			if (instrument.Name != null)
			{

				// find the connector on  other instrument
				foreach (SwitchConnection sc in instrument.PossibleSwitchConnectionsList)
				{
					// An empty string means this possible connection does not involve the reached
					// connector.
					string connected = "";
					if (sc.Connection1Name == otherConnector)
					{
						connected = sc.Connection2Name;
					}
					else if (sc.Connection2Name == otherConnector)
					{
						connected = sc.Connection1Name;
					}

					// The search has no visited set, so a loop of possible connections through
					// switches can recurse without end.
					if (connected != "" && CheckConnection(instrument.Name, connected, endInstrument, endConnector))
					{
						AddSwitchPath(instrument, sc);
						return true;
					}
				}
			}
			else
			{
				return false;
			}

			return false;
		}

		private void AddSwitchPath(InstrumentStruct i, SwitchConnection psc)
		{

			#region Slot Number
			int slotNr = 0;
			try
			{
				// Takes the single character after the last "Slot" in the instrument name, so only
				// slots 1 to 9 are supported; e.g. "MySlot3" gives 3. A name without "Slot" makes
				// LastIndexOf return -1 and reads the character at index 3.
				slotNr = Convert.ToInt32(i.Name.Substring(i.Name.LastIndexOf("Slot") + 4, 1));
			}
			catch
			{
				throw new Exception("Wrong definition of the Switch");
			}


			#endregion

			string switchConnector1 = psc.Connection1Name;
			string switchConnector2 = psc.Connection2Name;

			#region Path and Switch Numbers determination
			// Examples connector names for switch system
			// MD200_1#OCh_1.m_2 -> Path 2, Switch 1
			// MD200_1#Och_2,m_1 -> Path 1, Switch 2
			int path = 0;
			int switchNumber = 0;

			// remove all dots in the ConnectorNames
			if (switchConnector1.Contains("."))
			{
				// Only the part after the last dot is kept, e.g. "MD200_1#OCh_1.m_2" becomes
				// "m_2".
				switchConnector1 = switchConnector1.Substring(switchConnector1.LastIndexOf(".") + 1);
			}
			if (switchConnector2.Contains("."))
			{
				switchConnector2 = switchConnector2.Substring(switchConnector2.LastIndexOf(".") + 1);
			}

			string switchConnectorString = switchConnector1;

			// The path connector must start with a lower case "o"; the other side of the possible
			// connection is ignored for the path.
			if (switchConnector1.StartsWith("o"))
			{
				switchConnectorString = switchConnector1.Substring(1);
			}
			else if (switchConnector2.StartsWith("o"))
			{
				switchConnectorString = switchConnector2.Substring(1);
			}
			else
			{
				throw new Exception("Wrong definition of the Switch");
			}

			// remove all #xx strings
			if (switchConnectorString.Contains("#"))
			{
				// Everything from the first "#" on is cut off before parsing numbers.
				switchConnectorString = switchConnectorString.Substring(0, switchConnectorString.IndexOf("#"));

			}

			// with underscore?
			if (switchConnectorString.IndexOf("_") == -1)
			{
				// No
				try
				{
					path = Convert.ToInt32(switchConnectorString);
				}
				catch
				{
					throw new Exception("Wrong definition of the Switch");
				}
				switchNumber = 0;
			}
			else
			{
				// Yes
				try
				{
					path = Convert.ToInt32(switchConnectorString.Substring(0, switchConnectorString.IndexOf("_")));
				}
				catch
				{
					throw new Exception("Wrong definition of the Switch");
				}

				switchConnectorString = switchConnectorString.Substring(switchConnectorString.IndexOf("_") + 1);
				try
				{
					switchNumber = Convert.ToInt32(switchConnectorString.Substring(0));
				}
				catch
				{
					throw new Exception("Wrong definition of the Switch");
				}
			}
			#endregion

			SwitchPath sp;

			sp.SlotNo = slotNr;
			sp.SwitchNo = switchNumber;
			sp.Path = path;

			// Duplicate entries are allowed here; conflicts are only detected later in
			// CheckConfiguration.
			m_SwitchPathList.Add(sp);
		}

		private void CheckConfiguration()
		{
			// Compares each entry with all later ones only; i counts the outer position so each
			// pair is checked once.
			int i = 1;
			foreach (SwitchPath sp in m_SwitchPathList)
			{
				for (int j = i; j < m_SwitchPathList.Count; j++)
				{
					// Equal repeats of the same slot, switch and path are accepted; only different
					// paths for one switch throw.
					if (sp.SlotNo == m_SwitchPathList[j].SlotNo &&
						sp.SwitchNo == m_SwitchPathList[j].SwitchNo &&
						sp.Path != m_SwitchPathList[j].Path)
					{
						throw new Exception("The Switch in the slot number "
							+ sp.SlotNo + " was already set to another path");
					}
				}
			}
		}

		/// <summary>
		/// throws an exception if one of the connectors or the instrument are not defined
		/// </summary>
		private void CheckConnectorIsDefined(string instrumentName, string connectorName)
		{
			foreach (InstrumentStruct ins in m_InstrumentList)
			{
				if (ins.Name == instrumentName)
				{
					// Instrument names are assumed unique: the first match decides, and a missing
					// connector on it throws even if a later instrument of the same name has it.
					foreach (String conn in ins.Connectors)
					{
						if (conn == connectorName)
						{
							return;
						}
					}

					throw new Exception("The Connector " + connectorName + " in the instrument " +
						instrumentName + " is not defined");
				}
			}
			throw new Exception("The instrument " + instrumentName + " is not defined");
		}

		/// <summary>
		/// collects all instruments
		/// </summary>
		private List<VFDrawingInstrument> LookForAllInstrumentsIn(VFDrawingObjectList drawingObjectList)
		{
			List<VFDrawingInstrument> outList = new List<VFDrawingInstrument>();

			foreach (VFDrawingObject drawingObject in drawingObjectList.DrawingObjects)
			{
				if (drawingObject is VFDrawingInstrument)
				{
					outList.Add(drawingObject as VFDrawingInstrument);
					// Nested instruments are added after their parent, depth first.
					foreach (VFDrawingInstrument drawingInstrument
						in LookForAllInstrumentsIn((drawingObject as VFDrawingInstrument).DrawingObjects))
					{
						outList.Add(drawingInstrument);
					}
				}
			}
			return outList;
		}
		/// <summary>
		/// collects all connections
		/// </summary>
		private List<VFConnection> LookForAllConnectionsIn(VFDrawingObjectList drawingObjectList)
		{
			List<VFConnection> outList = new List<VFConnection>();

			foreach (VFDrawingObject drawingObject in drawingObjectList.DrawingObjects)
			{
				if (drawingObject is VFConnection)
				{
					outList.Add(drawingObject as VFConnection);
				}
				else if (drawingObject is VFDrawingInstrument)
				{
					outList.AddRange(LookForAllConnectionsIn((drawingObject as VFDrawingInstrument).DrawingObjects));
				}
			}
			return outList;
		}
		#endregion Private methods

		#endregion Methods
	}
}
