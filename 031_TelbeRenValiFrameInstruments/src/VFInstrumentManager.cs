/*
 * Keeps the program's instruments in two lists: every instrument created from stored settings, and
 * the subset picked for the current run. LoadInstruments reads driver file names, offline flags
 * and settings keys from the registry or from one of two settings-file formats, creates each
 * instrument and appends it; SaveInstruments writes the list back in whichever mode SettingsMode
 * selects. Lookups by class, by Type value or by model return the n-th match in list order, and
 * AddInstrumentInUse copies chosen instruments into the in-use list. ConnectInstruments,
 * DisconnectInstruments and CheckInstrumentRevisions act only on the in-use list, so callers load,
 * then select, then connect. The m_InstrumentsLoaded flag makes a successful load happen once per
 * manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using Microsoft.Win32;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFInstrumentManager : VFComponentClass 
    { 
        /// <summary>
        /// Set by each settings reader once its lists are filled, and by LoadInstruments on
        /// success; while it is true every load call returns at once. It is reset only when
        /// instrument creation fails.
        /// </summary>
        bool m_InstrumentsLoaded;

        /// <summary>
        /// Read only by the settings-file-2 reader: when it is true, the offline-only feature does
        /// not force the instruments offline.
        /// </summary>
        bool m_PlugInMode;

        public VFInstrumentManager()
            : base("Instrument Manager")
        {
            // Every construction adds the manager to the module versions of the shared VFVersions
            // instance.
            VFVersions.GetInstance().AddModuleVersion(this);
        }

        public override VFVersion GetVersion()
        {
            return new VFVersion(1, 0, GetBuildDateTime(), "");
        }

        public bool PlugInMode {
            get { return m_PlugInMode; }
            set { m_PlugInMode = value; }
        }

        /// <summary>
        /// Holds every created instrument in load order. The list position is the storage index the
        /// save methods use (Instrument0, Instrument1, ...) and the order in which sub-index
        /// lookups count matches.
        /// </summary>
        List<IVFInstrument> m_instrumentList = new List<IVFInstrument>();

        /// <summary>
        /// Returns the live list, not a copy, so changes made by callers affect later lookups,
        /// replacements and saves.
        /// </summary>
        public List<IVFInstrument> InstrumentList 
        {
            get
            {
              return m_instrumentList;
            }
        }

        /// <summary>
        /// Instruments chosen for the current run; connecting, disconnecting and revision checks
        /// walk only this list.
        /// </summary>
        List<IVFInstrument> m_InstrumentInUseList = new List<IVFInstrument>();

        public List<IVFInstrument> InstrumentInUseList
        {
            get
            {
                return m_InstrumentInUseList;
            }
        }

        /// <summary>
        /// Returns the first instrument, in list order, whose class is instrumentType or derives
        /// from or implements it, so an interface or base type matches every driver built on it.
        /// Logs and throws ApplicationException when nothing matches.
        /// </summary>
        public IVFInstrument GetInstrument(Type instrumentType)
        {
            foreach (IVFInstrument instrument in InstrumentList)
            {
                if (instrumentType.IsAssignableFrom(instrument.GetType()))
                    return instrument;
            }
            Log(VFLogSeverityTypeE.Critical, "Could not find an instrument of type '{0}'.", instrumentType);
            throw new ApplicationException("Could not find an instrument of type '" + instrumentType + "'.");
        }

        /// <summary>
        /// Counts no down on each match and reports true when the match with zero-based position no
        /// exists. For example, with two matches, no = 1 gives true and no = 2 gives false. A
        /// negative no never reaches zero, so it gives false.
        /// </summary>
        public bool IsInstrumentAvailable(Type instrumentType, int no)
        {
            foreach (IVFInstrument instrument in InstrumentList)
            {
                if (instrumentType.IsAssignableFrom(instrument.GetType()))
                {
                    if( no == 0 )
                        return true;

                    no--;
                }
            }
            return false;
        }

        /// <summary>
        /// Skips the first subIndex matches and returns the next one. For example, with a list of
        /// scope A, generator, scope B and a scope type, subIndex 1 returns scope B. A negative
        /// subIndex acts like 0, and it throws when fewer than subIndex + 1 instruments match.
        /// </summary>
        public IVFInstrument GetInstrument(Type instrumentType, int subIndex)
        {
            int no = 0;
            foreach (IVFInstrument instrument in InstrumentList)
            {
                if (instrumentType.IsAssignableFrom(instrument.GetType())){
                    if (no < subIndex)
                    {
                        no++;
                        continue;
                    }
                    return instrument;
                }
            }
            Log(VFLogSeverityTypeE.Warning, "Could not find an instrument of type '{0}' and index {1}.", instrumentType.ToString(),subIndex);
            throw new ApplicationException("Could not find an instrument of type '" + instrumentType + "' and index "+subIndex+".");
        }

        /// <summary>
        /// Matches on equality of the instrument's Type property, not on its class. Failure is
        /// reported by returning false with a null out value instead of throwing.
        /// </summary>
        public virtual bool GetInstrument(InstrumentType instrumentType, out IVFInstrument instrument)
        {
            instrument = null;
            foreach (IVFInstrument ae in InstrumentList)
            {
                if (ae.Type == instrumentType)
                {
                    instrument = ae;
                    break;
                }
            }
            if (instrument == null)
            {
                Log(VFLogSeverityTypeE.Critical, "Could not find an instrument of type \"{0}\"", instrumentType.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same counting as the class overload: the (subIndex+1)-th instrument whose Type
        /// equals instrumentType, or false and null when there are fewer.
        /// </summary>
        public virtual bool GetInstrument(InstrumentType instrumentType, int subIndex, out IVFInstrument instrument)
        {
            instrument = null;
            int no = 0;
            foreach (IVFInstrument ae in InstrumentList)
            {
                if (ae.Type == instrumentType)
                {
                    if (no < subIndex)
                    {
                        no++;
                        continue;
                    }
                    instrument = ae;
                    break;
                }
            }
            if (instrument == null)
            {
                Log(VFLogSeverityTypeE.Warning, "Could not find an instrument of type \"{0}\" and index {1}", instrumentType.ToString(), subIndex);
                return false;
            }
            return true;
        }



        /// <summary>
        /// String == is an ordinal, case-sensitive comparison, so only an exactly equal Model
        /// matches; the first one in list order wins.
        /// </summary>
        public virtual bool GetInstrument(string instrumentModel, out IVFInstrument instrument)
        {
            instrument = null;
            foreach (IVFInstrument ae in InstrumentList)
            {
                if (ae.Model == instrumentModel)
                {
                    instrument = ae;
                    break;
                }
            }
            if (instrument == null)
            {
                Log(VFLogSeverityTypeE.Warning, "Could not find an instrument of model \"{0}\"", instrumentModel);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks the (subIndex+1)-th instrument with exactly this Model, e.g. subIndex 0 for the
        /// first of two identical units and 1 for the second.
        /// </summary>
        public virtual bool GetInstrument(string instrumentModel, int subIndex, out IVFInstrument instrument)
        {
            instrument = null;
            int no = 0;
            foreach (IVFInstrument ae in InstrumentList)
            {
                if (ae.Model == instrumentModel)
                {
                    if (no < subIndex)
                    {
                        no++;
                        continue;
                    }
                    instrument = ae;
                    break;
                }
            }
            if (instrument == null)
            {
                Log(VFLogSeverityTypeE.Warning, "Could not find an instrument of model \"{0}\" with index {1}", instrumentModel,subIndex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Also clears the instrument entries of the shared version list, which keeps it in step
        /// with the in-use list that AddInstrumentInUse fills.
        /// </summary>
        public virtual void ClearInstrumentInUseList()
        {
            m_InstrumentInUseList.Clear();
            VFVersions.GetInstance().ClearInstrumentVersions();
        }

        /// <summary>
        /// Any failure of the lookup, including its own ApplicationException, is replaced by a new
        /// ApplicationException after a second warning. The list has no duplicate check, so adding
        /// one instrument twice makes it appear twice for connecting, disconnecting and revision
        /// checks.
        /// </summary>
        public virtual void AddInstrumentInUse(Type instrumentType, int subIndex)
        {
            try 
            {
                IVFInstrument instrument = GetInstrument(instrumentType, subIndex);
                m_InstrumentInUseList.Add(instrument); 
                if (instrument is IVFComponentClass) VFVersions.GetInstance().AddInstrumentVersion((IVFComponentClass)instrument);
            }
            catch
            {
                Log(VFLogSeverityTypeE.Warning, "Could not find an instrument of type '{0}' and index {1} and could not add it to instrument in use list.", instrumentType.ToString(),subIndex);
                throw new ApplicationException("Could not find an instrument of type '" + instrumentType + "' and index "+subIndex+" could not add it to instrument in use list.");
            }
        }

        /// <summary>
        /// Adds the given instrument as it is, without a lookup; only instruments that are also
        /// IVFComponentClass get a version entry.
        /// </summary>
        public virtual void AddInstrumentInUse(IVFInstrument instrument)
        {
            m_InstrumentInUseList.Add(instrument);
            if (instrument is IVFComponentClass) VFVersions.GetInstance().AddInstrumentVersion((IVFComponentClass)instrument);
        }

        /// <summary>
        /// SettingsMode selects the writer. Only the registry writer gets the RegistryRootKey
        /// prefix; the two settings-file writers get registryParentKey alone. Any exception, such
        /// as a list entry that is not a VFBaseInstrument, is logged and returned as false.
        /// </summary>
        public virtual bool SaveInstruments(string registryParentKey)
        {
            try
            {
                String registryKeyString = RegistryRootKey.ToString() + "\\" + registryParentKey.ToString();

                if (SettingsMode == SettingsModeE.Registry)
                {
                    SaveInstrumentsToRegistry(registryKeyString);
                }
                else if (SettingsMode == SettingsModeE.XmlDocument)
                {
                    SaveInstrumentsToSettingFile(registryParentKey);
                }
                else
                {
                    SaveInstrumentsToSettingFile2(registryParentKey);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
                Log(VFLogSeverityTypeE.Critical, "Could not get instrument dll filenames from registry");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores each instrument under a slash-separated path that ends in Instrument plus its
        /// list index, e.g. parent/Instruments/Instrument2 for the third entry.
        /// </summary>
        private void SaveInstrumentsToSettingFile2(string registryParentKey)
        {
             for (int i = 0; i < m_instrumentList.Count; i++)
                {
                    VFBaseInstrument instrument = (VFBaseInstrument)m_instrumentList[i];
                    instrument.StoreSettings(registryParentKey + "/" + "Instruments" + "/" + "Instrument" + i);
                }
        }

        /// <summary>
        /// When the parent node is missing, nothing is written and SaveInstruments still reports
        /// success.
        /// </summary>
        private void SaveInstrumentsToSettingFile(string registryParentKey)
        {
            XmlNode rootNode = Settings.SelectSingleNode(GetSettingsNodePath(registryParentKey));

            if (rootNode != null)
            {
                XmlNode InstrumentsNode = rootNode.SelectSingleNode("Instruments");
                // An existing Instruments node is emptied with RemoveAll, which drops its children
                // and attributes, so entries from an earlier, longer list do not remain.
                if (InstrumentsNode == null)
                {
                    InstrumentsNode = Settings.CreateElement(GetSettingsNodeName("Instruments"));
                    rootNode.AppendChild(InstrumentsNode);
                }
                else InstrumentsNode.RemoveAll();

                for (int i = 0; i < m_instrumentList.Count; i++)
                {
                    VFBaseInstrument instrument = (VFBaseInstrument)m_instrumentList[i];
                    // The per-instrument key uses backslash separators and the same
                    // Instrument-plus-index numbering as the empty element appended just before
                    // Save.
                    String newRegistry = registryParentKey + "\\" + "Instruments" + "\\" + "Instrument" + i;
                    XmlNode newNode = Settings.CreateElement(GetSettingsNodeName("Instrument" + i));
                    InstrumentsNode.AppendChild(newNode);
                    instrument.Save(newRegistry);
                }
            }
        }

        private void SaveInstrumentsToRegistry(String registryKeyString)
        {
        // The whole Instruments subtree is deleted before it is rewritten, so keys from a longer
        // earlier list disappear; going from five instruments to three removes Instrument3 and
        // Instrument4.
        if (Registry.LocalMachine.OpenSubKey(registryKeyString + "\\Instruments") != null)
                Registry.LocalMachine.DeleteSubKeyTree(registryKeyString + "\\Instruments");

            RegistryKey instrumentsRoot = Registry.LocalMachine.CreateSubKey(registryKeyString + "\\Instruments");
            if (instrumentsRoot != null)
            {
                for (int i = 0; i < m_instrumentList.Count; i++)
                {
                    VFBaseInstrument instrument = (VFBaseInstrument)m_instrumentList[i];
                    RegistryKey InstrumentRoot = instrumentsRoot.CreateSubKey(("Instrument" + i));
                    InstrumentRoot.SetValue("Address", instrument.Address);
                    InstrumentRoot.SetValue("Description", instrument.Description);
                    InstrumentRoot.SetValue("Dll", instrument.DllName);
                    // Written as True or False; the registry reader lower-cases the value before
                    // comparing it, so either case reads back correctly.
                    if (instrument.Offline)
                        InstrumentRoot.SetValue("Offline", "True");
                    else InstrumentRoot.SetValue("Offline", "False");
                    InstrumentRoot.SetValue("Timeout", instrument.TimeOut.ToString());
                    InstrumentRoot.Close();
                }
            }
            instrumentsRoot.Close();
        }

        /// <summary>
        /// Wraps the output of each instrument in a single Instruments element, in list order.
        /// </summary>
        public virtual bool SaveInstruments(StreamWriter file)
        {
            try
            {

                file.WriteLine("<Instruments>");
                // The flush is needed because each instrument writes to BaseStream directly, past
                // the writer's buffer; without it the opening tag could land after the instrument
                // data.
                file.Flush();
                
                for (int i = 0; i < m_instrumentList.Count; i++)
                {
                    VFBaseInstrument instrument = (VFBaseInstrument)m_instrumentList[i];
                    instrument.SaveTo(file.BaseStream);
                }
                // The closing tag goes through the writer again and is not flushed by this method.
                file.WriteLine("</Instruments>");

            }
            catch (Exception ex)
            {
                Log(ex);
                Log(VFLogSeverityTypeE.Critical, "Could not get instrument dll filenames from registry");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Swaps the (subIndex+1)-th instrument assignable to instrumentType for one created from
        /// dllFileName. The new one keeps the old one's description, offline state, timeout,
        /// address and list position, so index-based lookups and saves find it in the same slot.
        /// </summary>
        public virtual bool ReplaceInstrument(Type instrumentType, int subIndex, string dllFileName)
        {
            int no = 0;
            int i;
            // The loop stops at the first match once subIndex earlier matches have been counted;
            // if it runs to the end, i equals Count and the else branch throws.
            for (i = 0; i < InstrumentList.Count; i++)
            {
                if (!instrumentType.IsAssignableFrom(InstrumentList[i].GetType()))
                    continue;
                if (no >= subIndex) 
                    break;
                no++;
            }
            if (i < InstrumentList.Count)
            {
                IVFInstrument instrumentOld = InstrumentList[i];
                VFComponentLoader loader = new VFComponentLoader();
                Log(VFLogSeverityTypeE.Info, "Loading \"{0}\"", dllFileName);
                VFComponent dllFile;
                if (!loader.Load(dllFileName, out dllFile))
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not load instrument assembly \"{0}\"", dllFileName);
                    return false;
                }

                IVFComponentClass instrumentNew;
                // The new driver is created online or offline to match the one it replaces.
                if (!instrumentOld.Offline)
                    dllFile.CreateInstance(out instrumentNew);
                else dllFile.CreateOfflineInstance(out instrumentNew);

                IVFInstrument instrument = instrumentNew as IVFInstrument;
                if (instrument != null)
                {
                    instrument.DllName = dllFileName;
                    instrument.Description = instrumentOld.Description;
                    instrument.Offline = instrumentOld.Offline;
                    instrument.TimeOut = instrumentOld.TimeOut;
                    instrument.Address = instrumentOld.Address;
                    // Only InstrumentList changes here; InstrumentInUseList and the version list
                    // are not touched.
                    InstrumentList.Remove(instrumentOld);
                    InstrumentList.Insert(i, instrument);
                }
                else
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not create instrument from \"{0}\"", dllFileName);
                    return false;
                }

            }
            else
            {
                Log(VFLogSeverityTypeE.Warning, "Could not find an instrument of type '{0}' and index {1}.", instrumentType.ToString(), subIndex);
                throw new ApplicationException("Could not find an instrument of type '" + instrumentType + "' and index " + subIndex + ".");
            }
            return true;
        }

        /// <summary>
        /// Returns true at once after an earlier success. Each reader fills parallel lists, and the
        /// creation loop reads dllFileNames, offlineFlags and registryKeyNames by the same index i,
        /// so they must stay equal in length and order. An exception from a reader becomes a false
        /// return, with no further logging here.
        /// </summary>
        public virtual bool LoadInstruments(String registryParentKey)
        {

            if (m_InstrumentsLoaded)
                return true;

            IList<String> dllFileNames = new List<String>();
            IList<bool> offlineFlags = new List<bool>();
            IList<string> registryKeyNames = new List<string>();
            IList<string> descriptions = new List<string>();

            if (SettingsMode == SettingsModeE.Registry)
            {
                try
                {
                    LoadInstrumentsFromRegistry(registryParentKey, ref dllFileNames, ref  offlineFlags, ref registryKeyNames, ref descriptions);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else if (SettingsMode == SettingsModeE.XmlDocument)
            {
                try
                {
                    LoadInstrumentsFromSettingFile(registryParentKey, ref dllFileNames, ref  offlineFlags, ref registryKeyNames, ref descriptions);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                try
                {
                    LoadInstrumentsFromSettingFile2(registryParentKey, ref dllFileNames, ref  offlineFlags, ref registryKeyNames, ref descriptions);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // Records where this call's instruments start, so a failure removes only what this
            // call appended and keeps any instruments added earlier.
            int firstLoaded = InstrumentList.Count;
            try
            {
                VFComponentLoader loader = new VFComponentLoader();
                for (int i = 0; i < dllFileNames.Count; i++)
                {
                    string dllFileName = dllFileNames[i];
                    bool offline = offlineFlags[i];

                    Log(VFLogSeverityTypeE.Info, "Loading \"{0}\"", dllFileName);
                    VFComponent dllFile;
                    // A driver that fails to load is skipped, so later instruments shift down one
                    // index; any failure to read settings aborts the whole load, takes the earlier
                    // instruments back out and clears the loaded flag, so a later call starts over.
                    if (!loader.Load(dllFileName, out dllFile))
                    {
                        Log(VFLogSeverityTypeE.Critical, "Could not load instrument assembly \"{0}\"", dllFileName);
                        continue;
                    }

                    IVFComponentClass instrument;
                    if (!offline)
                        dllFile.CreateInstance(out instrument);
                    else dllFile.CreateOfflineInstance(out instrument);

                    // A created class that is not an IVFInstrument is skipped without a log entry,
                    // and the loop goes on.
                    IVFInstrument ae = instrument as IVFInstrument;
                    if (ae != null)
                    {
                        ae.DllName = dllFileName;
                        // Settings are read from the stored key of this entry, e.g.
                        // parent\Instrument2 when it comes from the registry reader.
                        if (!ae.GetSettings(registryKeyNames[i]))
                        {
                            Log(VFLogSeverityTypeE.Critical, "Could not get settings from registry for instrument {0}", i);
                            InstrumentList.RemoveRange(firstLoaded, InstrumentList.Count - firstLoaded);
                            m_InstrumentsLoaded = false;
                            return false;
                        }

                        // Applied after GetSettings, so a driver created offline always ends with
                        // Offline true; online drivers keep whatever GetSettings left.
                        if (offline)
                            ae.Offline = true;
                        InstrumentList.Add(ae);
                    }
                }
             }
            catch (Exception ex)
            {
                Log(ex);
                Log(VFLogSeverityTypeE.Critical, "Could not load all instrument dlls");
                InstrumentList.RemoveRange(firstLoaded, InstrumentList.Count - firstLoaded);
                m_InstrumentsLoaded = false;
                return false;
            }
 
            m_InstrumentsLoaded = true;               
            
            return true;
        }

        /// <summary>
        /// Like the other loaders it marks the data as loaded, so LoadInstruments skips them on
        /// later calls unless creating the instruments then fails.
        /// </summary>
        private void LoadInstrumentsFromSettingFile2(string registryParentKey, ref IList<string> dllFileNames, ref IList<bool> offlineFlags, ref IList<string> registryKeyNames, ref IList<string> descriptions)
        {
            if (m_InstrumentsLoaded)
                return;

            // Fills the lists through the shared VFXml2Serializer instance.
            VFXml2Serializer.Instance.LoadInstruments(registryParentKey, ref dllFileNames, ref offlineFlags, ref registryKeyNames, ref descriptions);
            
            // Here the offline-only forcing applies only outside plug-in mode. The flags are
            // overwritten after reading, so every instance LoadInstruments then creates comes from
            // the offline factory.
            if (!m_PlugInMode && VFFeatureManager.Instance.FeatureAvailable(VFFeatureE.OfflineOnly))
            {
                Log(VFLogSeverityTypeE.Warning, "You are running a ValiFrame offline only version, all instruments stay offline!");
                for (int i=0; i<offlineFlags.Count; i++)
                    offlineFlags[i]=true;
            }
            
            m_InstrumentsLoaded = true;

        }

        /// <summary>
        /// Each child of the parent node describes one instrument, and its first child is the
        /// instrument node. The settings key joins the parent key, the child's name and the
        /// instrument node's name with backslashes. This reader never applies the offline-only
        /// feature.
        /// </summary>
        private void LoadInstrumentsFromSettingFile(string registryParentKey, ref IList<string> dllFileNames, ref IList<bool> offlineFlags, ref IList<string> registryKeyNames, ref IList<string> descriptions)
        {
            if (m_InstrumentsLoaded)
                return;

            // A missing parent node leaves rootNode null, and a child without children leaves
            // instrumentNode null. The next access then throws, the exception is logged and
            // rethrown, and LoadInstruments returns false.
            XmlNode rootNode = Settings.SelectSingleNode(GetSettingsNodePath(registryParentKey));

            try
            {
                foreach (XmlNode childNode in rootNode.ChildNodes)
                {
                    string resultKeyString = registryParentKey + "\\" + childNode.Name;
                    XmlNode instrumentNode = childNode.ChildNodes[0];
                    registryKeyNames.Add(resultKeyString + "\\" + instrumentNode.Name);
                    // Dll and Offline are looked up in the instrument node first, then in the
                    // child node above it.
                    XmlNode dllNode = instrumentNode.SelectSingleNode("Dll");
                    if (dllNode == null)
                        dllNode = childNode.SelectSingleNode("Dll");
                    // A missing Dll still adds the text not defined, which keeps dllFileNames
                    // aligned with offlineFlags and registryKeyNames.
                    if (dllNode != null)
                    {
                        String dllName = dllNode.InnerText;
                        // A name starting with BF has those two letters replaced by VF, e.g.
                        // BFx.dll becomes VFx.dll.
                        if (dllName.StartsWith("BF") == true)
                            dllName = "VF" + dllName.Substring(2);
                        dllFileNames.Add(dllName);
                    }
                    else dllFileNames.Add("not defined");

                    XmlNode offlineNode = instrumentNode.SelectSingleNode("Offline");
                    if (offlineNode == null)
                        offlineNode = childNode.SelectSingleNode("Offline");
                    // The Offline text is compared case-insensitively with true; a missing Offline
                    // node makes the instrument offline.
                    if (offlineNode != null)
                        offlineFlags.Add(offlineNode.InnerText.ToLower() == "true");
                    else offlineFlags.Add(true);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
                Log(VFLogSeverityTypeE.Critical, "Could not get instrument dll filenames from registry");
                throw ex;
            }


            m_InstrumentsLoaded = true;
        }

        /// <summary>
        /// Reads the InstrumentN subkeys under RegistryRootKey\registryParentKey in numeric order.
        /// A missing parent key leaves the lists empty, which LoadInstruments treats as success
        /// with no instruments.
        /// </summary>
        private void LoadInstrumentsFromRegistry(string registryParentKey, ref IList<string> dllFileNames, ref IList<bool> offlineFlags, ref IList<string> registryKeyNames, ref IList<string> descriptions)
        {
            if (m_InstrumentsLoaded)
                return;

            try
            {
                RegistryKey instrumentsKey = Registry.LocalMachine.OpenSubKey(RegistryRootKey + "\\" + registryParentKey);
                if (instrumentsKey != null)
                {
                    string[] SubKeys = instrumentsKey.GetSubKeyNames();
                    uint s1 = 0;
                    List<uint> nums = new List<uint>();
                    for( int i=0; i< SubKeys.Length; i++ )
                    {
                        try
                        {
                            // Strips the word Instrument and parses the rest, e.g. Instrument12
                            // gives 12.
                            s1 = uint.Parse(SubKeys[i].Replace("Instrument", ""));
                            
                        }
                        catch
                        {
                        }
                        nums.Add(s1);
                    }
                    // Sorting numbers instead of strings puts Instrument10 after Instrument2. The
                    // names are rebuilt from the sorted numbers, so list order matches the index
                    // the registry writer used.
                    nums.Sort();
                    int j = 0;
                    foreach (uint num in nums)
                    {
                        SubKeys[j++] = "Instrument" + num;
                    } 




                    bool offlineOnlyVersion = false;
                    // In this reader the offline-only feature forces every flag true, whatever
                    // PlugInMode is.
                    if (VFFeatureManager.Instance.FeatureAvailable(VFFeatureE.OfflineOnly))
                    {
                        Log(VFLogSeverityTypeE.Warning, "You are running a ValiFrame offline only version, all instruments stay offline!");
                        offlineOnlyVersion = true;
                    }

                    foreach( string subKey in SubKeys )
                    {
                        string resultKeyString = registryParentKey + "\\" + subKey;

                        RegistryKey instrumentKey = Registry.LocalMachine.OpenSubKey(RegistryRootKey + "\\" + resultKeyString);
                        // A subkey that cannot be opened is skipped in all three lists at once,
                        // which keeps them aligned.
                        if (instrumentKey != null)
                        {
                            registryKeyNames.Add(resultKeyString);
                            // A subkey without a Dll value, or without an Offline value when the
                            // version is not offline-only, throws here and aborts the whole read.
                            string dllName = instrumentKey.GetValue("Dll").ToString();
                            dllFileNames.Add(dllName);
                            if (offlineOnlyVersion)
                                offlineFlags.Add(true);
                            else offlineFlags.Add(((string)instrumentKey.GetValue("Offline")).ToLower() == "true");
                            instrumentKey.Close();
                        }
                    }
                    instrumentsKey.Close();
                }
            }
            catch (Exception ex)
            {
                Log(ex);
                Log(VFLogSeverityTypeE.Critical, "Could not get instrument dll filenames from registry");
                throw ex;
            }

            
            m_InstrumentsLoaded = true;
        }

        /// <summary>
        /// Creates a standalone instrument that is not added to any list; returns null when the
        /// driver file cannot be loaded or the created class is not an IVFInstrument.
        /// </summary>
        public IVFInstrument GetInstrumentFromDllFileName(String dllName, bool offline)
        {
            VFComponentLoader loader = new VFComponentLoader();
            Log(VFLogSeverityTypeE.Info, "Loading \"{0}\"", dllName);
            VFComponent dllFile;
            if (!loader.Load(dllName, out dllFile))
            {
                Log(VFLogSeverityTypeE.Critical, "Could not load instrument assembly \"{0}\"", dllName);
                return null;
            }
            IVFComponentClass instrument;

            // Makes the same choice between the online and offline factory as LoadInstruments, but
            // no settings are read; only DllName is set.
            if (!offline)
                dllFile.CreateInstance(out instrument);
            else dllFile.CreateOfflineInstance(out instrument);

            IVFInstrument result = instrument as IVFInstrument;
            if (result != null)
            {
                result.DllName = dllName;
            }
            return result;
        }

        /// <summary>
        /// First closes every in-use connection and returns false if any close failed, so
        /// connecting always begins from a disconnect pass. Offline instruments only get status and
        /// log messages; online ones connect with their stored address and timeout.
        /// </summary>
        public virtual bool ConnectInstruments()
        {

            Log(VFLogSeverityTypeE.Info, "Instrument Connections");
            try
            {
                if( !DisconnectInstruments() )
                    return false;

                Log(VFLogSeverityTypeE.Info, "Connecting instruments");
                for (int i = 0; i < InstrumentInUseList.Count; i++)
                {
                    IVFInstrument instrument = InstrumentInUseList[i];
                    VFSplashScreen.Instance.SetStatusMessage(string.Format("Opening {0} connection to {1} at {2}", instrument.Offline ? "offline" : "online", instrument.Model, instrument.Address));
                    Log(VFLogSeverityTypeE.Info, string.Format("Opening {0} connection to\n{1} at {2}\n", instrument.Offline ? "offline" : "online", instrument.Model, instrument.Address));
                    try
                    {
                        if (!instrument.Offline)
                            instrument.Connect(instrument.Address, instrument.TimeOut, true, true);
                    }
                    catch (Exception e)
                    {
                        // On failure a topmost message box offers a retry until the connection
                        // succeeds. Cancel returns false at once, leaving earlier instruments in
                        // the list connected and later ones untouched.
                        bool connected = false;
                        while (!connected)
                        {
                            Form form = new Form();
                            form.TopMost = true;
                            DialogResult res = MessageBox.Show(form, "Could not connect to instrument " + instrument.Model
                                + " at " + instrument.Address
                                + "! Please make sure that the instrument is powered on! Retry?\r\nAdditional information: " + e.Message,
                                "Error",
                                MessageBoxButtons.RetryCancel,
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button1);
                            if (res == DialogResult.Cancel)
                                return false;
                            try
                            {
                                instrument.Connect(instrument.Address, instrument.TimeOut, true, true);
                                connected = true;
                            }
                            catch
                            {
                                // A failed retry calls Disconnect before the next prompt; if
                                // Disconnect throws, the outer catch logs it and returns false.
                                instrument.Disconnect();
                            }

                        }
                    }
                    
                    // SerialNumber and InstrumentRevision are read for offline instruments as
                    // well.
                    Log(VFLogSeverityTypeE.Info, "Connecting {0} at {1}, SN {2}, Firmware {3}", instrument.Model, instrument.Address, instrument.SerialNumber, instrument.InstrumentRevision);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
                Log(VFLogSeverityTypeE.Critical, "Could not connect all instruments");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps going after a failed close, so every in-use instrument gets a Disconnect call; the
        /// result is false if any of them threw.
        /// </summary>
        public virtual bool DisconnectInstruments()
        {

            Log(VFLogSeverityTypeE.Info, "Closing instrument connections");
            bool retVal = true;
            for (int i = 0; i < InstrumentInUseList.Count; i++)
            {
                IVFInstrument instrument = InstrumentInUseList[i];
                Log(VFLogSeverityTypeE.Info, "Closing connection to {0} at {1}", instrument.Model, instrument.Address);
                try
                {
                    instrument.Disconnect();
                }
                catch (Exception)
                {
                    Log(VFLogSeverityTypeE.Critical, "Could not close connection to instrument {0} at {1}", i, instrument.Address);
                    retVal = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Wraps the revisions in a RevisionInfo with an empty Model.
        /// </summary>
        public virtual void AddRequiredRevisions(Type instrumentType, int subindex, string[] requiredRevisions)
        {
            RevisionInfo requiredRevisionsInfo = new RevisionInfo();
            requiredRevisionsInfo.Model = "";
            requiredRevisionsInfo.SupportedRevisions = requiredRevisions;
            AddRequiredRevisions(instrumentType, subindex, requiredRevisionsInfo);
        }

        public virtual void AddRequiredRevisions(Type instrumentType, int subindex, string model, string[] requiredRevisions)
        {
            RevisionInfo requiredRevisionsInfo = new RevisionInfo();
            requiredRevisionsInfo.Model = model;
            requiredRevisionsInfo.SupportedRevisions = requiredRevisions;
            AddRequiredRevisions(instrumentType, subindex, requiredRevisionsInfo);

        }

        /// <summary>
        /// GetInstrument throws when nothing matches, so a wrong type or sub-index surfaces as
        /// ApplicationException. Entries accumulate in RequiredRevisions until
        /// ClearRequiredRevisions empties them.
        /// </summary>
        public virtual void AddRequiredRevisions(Type instrumentType, int subindex, RevisionInfo requiredRevisions)
        {
            IVFInstrument instrument = GetInstrument(instrumentType, subindex);
            if (instrument != null)
            {
                instrument.RequiredRevisions.Add(requiredRevisions);
            }
        }


        public virtual void ClearRequiredRevisions(Type instrumentType, int subindex)
        {
            IVFInstrument instrument = GetInstrument(instrumentType, subindex);
            if (instrument != null)
            {
                instrument.RequiredRevisions.Clear();
            }
        }

        /// <summary>
        /// Checks every in-use instrument instead of stopping at the first failure, and joins each
        /// failure text with a trailing newline; errorMsg stays empty when all of them pass.
        /// </summary>
        public virtual bool CheckInstrumentRevisions(out string errorMsg)
        {
            bool revErrors = false;
            errorMsg = "";
            String tmp;


            foreach (IVFInstrument instrument in InstrumentInUseList)
            {
                if (!instrument.CheckInstrumentRevision(true, out tmp))
                {
                    errorMsg += tmp + "\n";
                    revErrors = true;
                }
            }
            if (revErrors)
                return false;

            return true;
        }
    }
}
