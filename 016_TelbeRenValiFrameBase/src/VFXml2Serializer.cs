using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base
{
	/// <summary>
	/// Settings file of the XmlDocument2 mode, kept in the settings document of VFPropertyOwner.
	/// Key parts and lists are Folder elements and parameters are Property elements, each with
	/// its name in the attribute "name", e.g.
	/// &lt;Folder name="Instrument0"&gt;&lt;Property name="Offline"&gt;True&lt;/Property&gt;&lt;/Folder&gt;.
	/// Any name can be stored, so keys are not changed.
	/// </summary>
	public class VFXml2Serializer : VFXmlSerializer
	{
		#region Singleton
		private VFXml2Serializer()
		{
		}

		public static new VFXml2Serializer Instance
		{
			get
			{
				return m_instance;
			}
		}

		private static VFXml2Serializer m_instance = new VFXml2Serializer();
		#endregion

		#region Settings file
		/// <summary>
		/// Loads the settings file that SaveSettingFile writes back: ValiFrame.xml for an empty
		/// path, the given file, or for a station DLL name such as "CPhyStation.dll" the file of
		/// that station ("CPhyStation.xml"). A file that does not exist leaves the settings as
		/// they are.
		/// </summary>
		public override void LoadSettingFile(string path)
		{
			if(path.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
			{
				path = Path.ChangeExtension(Path.GetFileName(path), ".xml");
			}
			if(path == "")
			{
				path = "ValiFrame.xml";
			}

			this.m_settingFileName = path;
			if(File.Exists(path))
			{
				VFPropertyOwner.LoadSettingsFile(path);
			}
			else
			{
				VFLog2.Instance.Log(VFLogSeverityTypeE.Warning, "Settings file {0} not found, the current settings are kept", path);
			}
		}

		public void SaveSettingFile()
		{
			try
			{
				VFPropertyOwner.Settings.Save(this.m_settingFileName);
			}
			catch(Exception e)
			{
				VFLog2.Instance.Log(e);
				VFLog2.Instance.Log(VFLogSeverityTypeE.Critical, "Failed to save settings file {0}", this.m_settingFileName);
			}
		}
		#endregion

		/// <summary>
		/// Adds one entry per instrument folder below registryParentKey ("...\Instruments") to the
		/// lists: its DLL ("not defined" if missing), offline flag (true if missing), settings key
		/// (for IVFInstrument.GetSettings) and description.
		/// </summary>
		public void LoadInstruments(string registryParentKey, ref IList<string> dllFileNames, ref IList<bool> offlineFlags, ref IList<string> registryKeyNames, ref IList<string> descriptions)
		{
			XmlNode instrumentsNode = this.GetNode(registryParentKey, false);
			if(instrumentsNode == null)
			{
				return;
			}

			foreach(XmlNode node in instrumentsNode.ChildNodes)
			{
				XmlElement instrumentNode = node as XmlElement;
				if((instrumentNode == null) || (instrumentNode.Name != "Folder"))
				{
					continue;
				}

				registryKeyNames.Add(registryParentKey + "\\" + instrumentNode.GetAttribute("name"));
				dllFileNames.Add(this.GetPropertyText(instrumentNode, "Dll", "not defined"));
				offlineFlags.Add(this.GetPropertyText(instrumentNode, "Offline", "true").ToLower() == "true");
				descriptions.Add(this.GetPropertyText(instrumentNode, "Description", ""));
			}
		}

		protected override XmlNode GetChild(XmlNode parentNode, string name, bool isFolder, bool create)
		{
			string elementName = isFolder ? "Folder" : "Property";
			foreach(XmlNode node in parentNode.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if((element != null) && (element.Name == elementName) && (element.GetAttribute("name") == name))
				{
					return element;
				}
			}

			if(!create)
			{
				return null;
			}

			XmlElement newElement = parentNode.OwnerDocument.CreateElement(elementName);
			newElement.SetAttribute("name", name);
			return parentNode.AppendChild(newElement);
		}

		private string GetPropertyText(XmlNode folderNode, string name, string defaultText)
		{
			XmlNode propertyNode = this.GetChild(folderNode, name, false, false);
			return (propertyNode != null) ? propertyNode.InnerText : defaultText;
		}

		private string m_settingFileName = "ValiFrame.xml";
	}
}
