/*
 * Object list that starts with a child list named "Properties" and shares one process-wide XML
 * settings document. The document gets a "ValiFrame" root on the first Settings access. Loading
 * replaces its content from ValiFrame.xml or a given path, saving writes it to ValiFrame.xml, and
 * ClearSettings empties it so the next access adds a fresh root.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{	
	public class VFPropertyOwner : VFBidirectionalLinkedList
	{		
		public VFPropertyOwner(string name) : base (name)
		{			
			this.Properties.Name = "Properties";
			// Going through the linked-list Add makes this owner the Parent of the Properties
			// list, so that list's ObjectPath starts with this owner's name.
			this.Add(this.m_properties);
		}
		
		public VFObjectList Properties
		{
			get
			{
				return this.m_properties;
			}
		}

		public static bool LoadSettingsFile()
		{	
			try
			{
				// A missing file is not treated as a failure: a message box tells the user, true
				// is returned, and the current settings stay as they are.
				if(!System.IO.File.Exists(m_settingsFileName))
				{
					string text = "Could not find the file ValiFrame.xml. Starting with default settings.";
					MessageBox.Show(text, "File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return true;
				}

				// With a null resolver, external resources referenced by the file are not fetched
				// while it loads.
				Settings.XmlResolver = null;
				// Reading Settings may first append the root, but Load then replaces all content
				// with the file's.
				Settings.Load(VFPropertyOwner.m_settingsFileName);
			}
			catch(Exception e)
			{
				VFLog2.Instance.Log(e);
				VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Failed to load settings file {0}", VFPropertyOwner.m_settingsFileName);
				return false;
			}

			return true;
		}

		public static bool LoadSettingsFile(string path)
		{	
			try
			{
				if(!System.IO.File.Exists(path))
				{
					string text = "Could not find the file " + path + ". Starting with default settings.";
					MessageBox.Show(text, "File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return true;
				}

				Settings.XmlResolver = null;
				Settings.Load(path);
			}
			catch(Exception e)
			{
				VFLog2.Instance.Log(e);
				VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Failed to load settings file {0}", path);
				return false;
			}

			return true;
		}

		public static XmlDocument Settings
		{
			get 
			{
				if(m_firstAccess)
				{		
					m_firstAccess = false;
					m_settings.AppendChild(m_settings.CreateElement("ValiFrame"));
				}
				return(m_settings);
			}
		}

		public static void ClearSettings()
		{
			// RemoveAll drops the root as well, and resetting the flag makes the next Settings
			// access append a new "ValiFrame" root.
			m_settings.RemoveAll();
			m_firstAccess = true;
		}

		public static bool SaveSettingsFile()
		{
			try
			{
                // Always writes to the fixed file name, even when the settings were loaded from
                // another path.
                VFPropertyOwner.Settings.Save(VFPropertyOwner.m_settingsFileName);
			}
			catch(Exception e)
			{
				VFLog2.Instance.Log(e);
				VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Failed to save settings file {0}", VFPropertyOwner.m_settingsFileName);
				return false;
			}

			return true;
		}

		/// <summary>
		/// The name has no folder, so it is resolved against the process's current directory.
		/// </summary>
		private const string m_settingsFileName = "ValiFrame.xml";
		private static XmlDocument m_settings = new XmlDocument();
		private static bool m_firstAccess = true;
		private VFObjectListForPropertyGrid m_properties = new VFObjectListForPropertyGrid();
	}
}
