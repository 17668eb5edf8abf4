using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Hold version information of modules and instruments.
	/// Modules can automatically update VFVersions when created.
	/// Instruments must call AddInstrumentVersion("InstrumentName");
	/// </summary>
	public class VFVersions
	{
		private static VFVersions instance = null;

		/// <summary>
		/// Singleton access to VFVersions.
		/// </summary>
		public static VFVersions GetInstance()
		{
			// Created on the first call; all callers then share this one record.
			if (instance == null)
			{
				instance = new VFVersions();
			}
			return instance;
		}

		//List of modules
		private List<IVFComponentClass> m_Modules = new List<IVFComponentClass>();
		private List<IVFComponentClass> m_Instruments = new List<IVFComponentClass>();

		//ValiFrame Version
		private VFVersion m_ValiFrameVersion = new VFVersion(0, 0, DateTime.Now, "NOT SET");

		/// <summary>
		/// Private singleton construction
		/// </summary>
		private VFVersions()
		{
		}

		/// <summary>
		/// Function to add version information about a module. This is typecally put within a Module constructor.
		/// </summary>
		/// <param name="component">
		///		Reference to a version holder of a module. This serial of a module has this custom stamped on.
		///		The version is added to the log for debugging.
		/// </param>
		public void AddModuleVersion(IVFComponentClass component)
		{
			// Reference check first; a different object with a name already listed is also
			// rejected below, so each module name is recorded and logged only once. Later
			// duplicates are dropped without a log entry.
			if (m_Modules.Contains(component))
			{
				return;
			}
			foreach (IVFComponentClass a in m_Modules)
			{
				if (a.Name == component.Name)
				{
					return;
				}
			}

			m_Modules.Add(component);
			AddVersionToLog(component.Name + " Version: " + component.GetVersion());
		}

		/// <summary>
		/// Function to add version information of an instrument. This is typecally called once from VFM for all instruments.
		/// </summary>
		/// <param name="component">
		///		Reference to a version holder of an instrument. This version is stamped on that instrument.
		///		The version is added to the log for debugging.
		/// </param>
		public void AddInstrumentVersion(IVFComponentClass component)
		{
			// Unlike modules, instruments are matched by reference only, and the version is logged
			// on every call, even when the instrument is already listed.
			if (m_Instruments.Contains(component) == false)
			{
				m_Instruments.Add(component);
			}
			AddVersionToLog(component.Name + " Version: " + component.GetVersion());
		}

		/// <summary>
		/// Empty the list of instrument versions.
		/// This is typically called before a new test is performed.
		/// </summary>
		public void ClearInstrumentVersions()
		{
			// Only instruments are cleared; recorded modules stay for the life of the process.
			m_Instruments.Clear();
		}

		public List<IVFComponentClass> Instruments
		{
			get
			{
				// Returns the live list, so changes made by a caller alter the shared record.
				return m_Instruments;
			}
		}

		public List<IVFComponentClass> Modules
		{
			get
			{
				return m_Modules;
			}
		}

		/// <summary>
		/// Stores global stamps of ValiFrame (the engine itsel).
		/// </summary>
		public VFVersion ValiFrameVersion
		{
			get
			{
				return m_ValiFrameVersion;
			}
			set
			{
				m_ValiFrameVersion = value;
				// Every assignment is logged, including assigning the same value again.
				AddVersionToLog("ValiFrame Version: " + ValiFrameVersion);
			}
		}

		private void AddVersionToLog(String version)
		{
			VFLog2.Instance.Log(VFLogSeverityTypeE.Internal, version);
		}
	}
}
