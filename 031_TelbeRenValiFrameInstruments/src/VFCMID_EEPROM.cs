/*
 * Stores identification data for an EEPROM record as a list of named value objects: a handle, an
 * assembly number, a revision, a manufacturer code, a date code, a serial number, an ID and a list
 * of user strings. The constructor registers each backing object in the inherited list. The typed
 * properties read and write the Value of those same objects, so a change made through a property
 * is also what the list holds. Revision starts at -9999, date code and assy ID at -1, the handle
 * at 0 and the strings empty.
 */
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

using System.Xml.Serialization;

namespace TelbeRen.ValiFrame.Instruments
{
  public class VFCMID_EEPROM : VFObjectList
  {
    private VFLongInteger           m_handleNumber = new VFLongInteger("Handle Number", 0);
    private VFString                m_assyNumber = new VFString("Assy Number", "");
    private VFInteger               m_revisionNumber = new VFInteger("Revision Number", -9999);
    private VFString                m_manufacturerCode = new VFString("Manufacturer Code", "");
    private VFInteger               m_dateCode = new VFInteger("Date Code", -1);
    private VFString                m_assySerialNumber = new VFString("Assy Serial Number", "");
    private VFInteger               m_assyID = new VFInteger("Assy ID", -1);
    private VFStringArray1D         m_userValuesList = new VFStringArray1D("User Values List");

    /// <summary>
    /// Adds all eight backing objects in declaration order. An object left out here would still
    /// work through its property but would be missing from the inherited list.
    /// </summary>
    public VFCMID_EEPROM(string name) : base(name)
    {
      Add(m_handleNumber);
      Add(m_assyNumber);
      Add(m_revisionNumber);
      Add(m_manufacturerCode);
      Add(m_dateCode);
      Add(m_assySerialNumber);
      Add(m_assyID);
      Add(m_userValuesList);
    }

    public long HandleNumber
    {
      get
      {
        return m_handleNumber.Value;
      } set 
      {
        m_handleNumber.Value = value;
      }
    }

    public string AssyNumber
    {
      get
      {
        return m_assyNumber.Value;
      }
      set
      {
        m_assyNumber.Value = value;
      }
    }

    public int RevisionNumber
    {
      get
      {
        return m_revisionNumber.Value;
      }
      set
      {
        m_revisionNumber.Value = value;
      }
    }

    public string ManufacturerCode
    {
      get
      {
        return m_manufacturerCode.Value;
      }
      set
      {
        m_manufacturerCode.Value = value;
      }
    }

    public int DateCode
    {
      get
      {
        return m_dateCode.Value;
      }
      set
      {
        m_dateCode.Value = value;
      }
    }

    public string AssySerialNumber
    {
      get
      {
        return m_assySerialNumber.Value;
      }
      set
      {
        m_assySerialNumber.Value = value;
      }
    }

    public int AssyID
    {
      get
      {
        return m_assyID.Value;
      }
      set
      {
        m_assyID.Value = value;
      }
    }

    /// <summary>
    /// Has no setter, so callers fill the list by editing the returned object, which is the same
    /// instance the constructor added to the inherited list.
    /// </summary>
    public VFStringArray1D UserValuesList
    {
      get
      {
        return m_userValuesList;
      }
    }
  }

}
