/*
 * Holds a flat list of calibration values with no axes and converts it to and from two text forms:
 * a compact parenthesized string with hex header fields, then value entries, then name:value
 * parameters, and a labeled multi-line text file. FromString and ImportFromTextFile first clear
 * values and parameters. They then fill the header properties, reject any type whose basic type is
 * not CalTable0dim, read the stated number of entries into m_x and finally read the parameters.
 * ToString and ExportToTextFile write the same fields in the same order. Index-based accessors
 * share CheckIndex, which logs and returns false instead of throwing.
 */
using System;
using System.Text;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using System.Xml.Schema;

using TelbeRen.ValiFrame.Log2;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
public class VFCalTable0dim : VFCalTable
{
  /// <summary>
  /// Backing list for every value; Count is its length.
  /// </summary>
  protected VFNumberArray1D m_x = new VFNumberArray1D("X");
  
  /// <summary>
  /// Only stored and written back; Append and Insert do not compare against it.
  /// </summary>
  private   VFInteger       m_maxSize = new VFInteger("Max Size",0);
  
  public VFCalTable0dim(string externalCalTableName) : base(externalCalTableName)
  {
    SetupTableType();
  }
  
  public VFCalTable0dim(string externalCalTableName, VFInstrumentManager instrumentManager) : base(externalCalTableName,instrumentManager)
  {
    SetupTableType();
  }

  private void SetupTableType()
  {
    // Both constructors start as FLOAT_VALUES; FromString and ImportFromTextFile overwrite the
    // type from their input.
    TableType = CalTableType.FLOAT_VALUES;
  }

  #region Dymanic properties...

  public int MaxSize
  {
    get
    {
      return m_maxSize.Value;
    }

    set
    {
      m_maxSize.Value = value;
    }
  }
  #endregion
  #region public methods...

  public override bool FromString(string str)
  {
    string[] entries;
    int size;
    int i;
    int xStartNr;

    try
    {
      Clear();
      ClearParameters();
      
      // Entry layout: 0 name, 1 type, 2 reserved, 3 max size, 4 value count, then the values, then
      // parameters; with a count of 2 the values sit at 5 and 6 and parameters start at 7.
      entries = GetEntries(str);
      // Both names come from the same entry.
      InternalCalTableName  = CalTableStringToString(entries[0]);
      ExternalCalTableName  = CalTableStringToString(entries[0]);
      TableType             = (CalTableType)CalTableHexToInt(entries[1]);

      CalTableBasicType type = GetCalTableBasicType(TableType);
      // The type is checked before any further field is read, so a rejected string leaves the
      // table empty.
      if (type!=CalTableBasicType.CalTable0dim)
      {
        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,"Cal table type \"{0}\" not supported",TableType.ToString());
        return false;
      }

      Reserved   = CalTableHexToInt(entries[2]);
      MaxSize    = CalTableHexToInt(entries[3]);
      size       = CalTableHexToInt(entries[4]);
      xStartNr   = 5;
      
      // Too few entries makes the indexing throw, which the catch turns into false, with values
      // read so far left in m_x.
      for (i=xStartNr;i<xStartNr+size;i++)
      {
        switch (TableType)
        {
          case CalTableType.INT_VALUES: 
            // Integer entries are stored as doubles like the float ones.
            m_x.Add((double)CalTableHexToInt(entries[i]));
            break;
          case CalTableType.FLOAT_VALUES: 
            m_x.Add(CalTableFloatToDouble(entries[i])); 
            break;
          // Reached only when size is above zero, so a 0dim table of another type with no values
          // is accepted.
          default:
            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,"Cal table type \"{0}\" not yet implemented",TableType.ToString());
            return false;
        }
      }
      
      for (i=xStartNr+size;i<entries.Length;i++)
      {
        // Splits on every colon, so a value keeps only the text up to its next colon; an entry
        // without a colon throws and the method returns false.
        string[] keyNameAndValue = entries[i].Split(':');
        string   keyName         = keyNameAndValue[0];
        string   valueStr        = keyNameAndValue[1];
        m_ParameterList.Add(new VFString(keyName,valueStr));
      }
    }
    catch (Exception e)
    {
      VFLog2.Instance.Log(e);
      VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,"Could not initialize cal table from string \"{0}\"",str);
      return false;
    }

    return true;
  }

  public override string ToString()
  {
    // An empty table is only logged; the header with count 0 and the closing bracket are still
    // produced.
    if (Count<1)
    {
      VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,"Cal table does not contain any elements");
    }

    StringBuilder sb = new StringBuilder();
    // Header numbers are lowercase hex, e.g. MaxSize 16 and Count 3 give "#H10u,#H3u".
    sb.AppendFormat("(\"{0}\",#H{1:x}u,#H{2:x}u,#H{3:x}u,#H{4:x}u",InternalCalTableName,(int)TableType,Reserved,MaxSize,Count);
    for (int i=0;i<Count;i++)
    {
      switch (TableType)
      {
        case CalTableType.INT_VALUES: 
          // The stored double is converted back to an integer through VFMath.DoubleToInt before
          // writing.
          sb.AppendFormat(",#H{0:x}u",VFMath.DoubleToInt(m_x[i]));
          break;

        case CalTableType.FLOAT_VALUES: 
          // Invariant culture keeps '.' as the decimal separator; the float cast drops precision
          // beyond single.
          sb.AppendFormat(CultureInfo.InvariantCulture,",{0}f",(float)m_x[i]);
          break;
            
        default:
          VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,"Cal table type \"{0}\" not yet implemented",TableType.ToString());
          // Returns null rather than a partly built string.
          return null;
      }
    }
    foreach (VFString parameter in m_ParameterList)
    {
      // Written as name:value so FromString can split it on ':' again.
      sb.Append(","+parameter.Name+":"+parameter.Value);
    }
    sb.Append(")");
    
    return sb.ToString();
  }
  
  public override bool ExportToTextFile(string fileName)
  {
    try
    {
      StreamWriter s = new StreamWriter(fileName);
      DateTime     now;
      
      // The write time is also stored in TimeStamp.
      now = DateTime.Now;
      
      s.WriteLine(now.ToString());
      TimeStamp = now;
      
      s.WriteLine("External cal table name:");
      s.WriteLine(ExternalCalTableName);
      
      s.WriteLine("External cal table number:");
      s.WriteLine(ExternalCalTableNumber.ToString());
      
      s.WriteLine("Internal cal table name:");
      s.WriteLine(InternalCalTableName);
      
      s.WriteLine("");
      s.WriteLine("ID:");
      // ImportFromTextFile reads only the first two characters of this line as the type number.
      s.WriteLine(string.Format("{0} (\"{1}\")",(int)TableType,TableType.ToString()));
      
      s.WriteLine("Reserved value:");
      s.WriteLine(Reserved.ToString());
      
      s.WriteLine("Max size:");
      s.WriteLine(MaxSize.ToString());
      
      s.WriteLine("Used size:");
      s.WriteLine(Count.ToString());

      s.WriteLine("");
      s.WriteLine("Values:");
      
      for (int i=0;i<Count;i++)
      {
        switch (TableType)
        {
          case CalTableType.INT_VALUES: 
            s.WriteLine(VFMath.DoubleToInt(m_x[i]).ToString());
            break;

          case CalTableType.FLOAT_VALUES: 
            s.WriteLine(m_x[i].ToString());
            break;
          default:
            VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,"Cal table type \"{0}\" not yet implemented",TableType.ToString());
            // The writer is closed before the early return.
            s.Close();
            return false;
        }
      }
      s.WriteLine("");
      s.WriteLine("Parameters:");
      foreach (VFString parameter in m_ParameterList)
      {
        s.WriteLine(parameter.Name+": "+parameter.Value);
      }

      s.Close();

      s.Close();
      
      // File rights are changed only after writing succeeded.
      VFDirectories.ChangeFileRightsToEveryone(fileName); 
    }
    catch(Exception e)
    {
      VFLog2.Instance.Log(e);
      VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,"Could not export cal table to text file \"{0}\"",fileName);
      return false;
    }
    
    return true;
  }

  public override bool ImportFromTextFile(string fileName)
  {
    Clear();
    ClearParameters();
    
    try
    {
      StreamReader s = new StreamReader(fileName);
      string       tempLine;

      // An unparseable first line falls back to the file's last write time.
      string       timeStamp = s.ReadLine();
      DateTime     nowFromText;

      if (DateTime.TryParse(timeStamp,out nowFromText))
      {
        TimeStamp = nowFromText;
      }
      else
      {
        TimeStamp = new FileInfo(fileName).LastWriteTime; 
      }
    
      // Each field follows a label line, mirroring ExportToTextFile: the label is skipped, the
      // next line is read.
      s.ReadLine();
      tempLine             = s.ReadLine();
      // The external name line is assigned to Name.
      Name                 = tempLine;
      s.ReadLine();
      tempLine             = s.ReadLine();
      ExternalCalTableNumber = Convert.ToInt64(tempLine);
      s.ReadLine();
      tempLine             = s.ReadLine();
      InternalCalTableName = tempLine;
      // Skips the blank line and the "ID:" label.
      s.ReadLine();
      s.ReadLine();
      tempLine             = s.ReadLine();
      TableType            = (CalTableType)Convert.ToInt32(tempLine.Substring(0,2));
      
      CalTableBasicType type = GetCalTableBasicType(TableType);
      if (type != CalTableBasicType.CalTable0dim)
      {
        VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,"Cal table type \"{0}\" not supported",TableType.ToString());
        s.Close();
        return false;
      }
      s.ReadLine();
      tempLine          = s.ReadLine();
      Reserved          = Convert.ToInt32(tempLine);
      s.ReadLine();
      tempLine          = s.ReadLine();
      MaxSize            = Convert.ToInt32(tempLine);
      s.ReadLine();
      tempLine          = s.ReadLine();
      int countFromFile = Convert.ToInt32(tempLine);
      // Skips the blank line and the "Values:" label.
      s.ReadLine();
      s.ReadLine();
      
      for (int i=0;i<countFromFile;i++)
      {
        tempLine = s.ReadLine(); 
        // Every value is parsed as double whatever the type; integers written by ExportToTextFile
        // parse the same way.
        m_x.Add(Convert.ToDouble(tempLine));
      }
      
      // Skips the blank line before the parameters section.
      s.ReadLine();
      tempLine = s.ReadLine();
      // A file without a parameters section is still accepted.
      if ((tempLine!=null) && (tempLine.Contains("Parameters:")))
      {
        while (!s.EndOfStream)
        {
          tempLine = s.ReadLine();
          if ((tempLine!="") && (tempLine.Contains(": ")))
          {
            string[] parts = tempLine.Split(new string[] {": "},StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length>=2)
            {
              // The value is the line with each "key: " occurrence removed, e.g. "Gain: 1.5" gives
              // key "Gain" and value "1.5".
              AddParameter(parts[0],tempLine.Replace(parts[0]+": ",""));
            }
          }
        }
      }
      
      s.Close();
    }
    catch (Exception e)
    {
      // Header fields and values read before the failure stay set.
      VFLog2.Instance.Log(e);
      VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,"Could not import cal table from text file \"{0}\"",fileName);
      return false;
    }

    return true;
  }

#region - Specific methods -
  public bool Get(int i, out double x)
  {
    // -99 is what the caller sees when the index is rejected.
    x=-99;
    
    if (!CheckIndex(i))
    {
      return false;
    }
    
    x=m_x[i];
    
    return true;
  }
  
  public bool Set(int i, double x)
  {
    if (!CheckIndex(i))
    {
      return false;
    }
    
    m_x[i]=x;

    return true;
  }

  public bool Insert(int i, double x)
  {
    // Only 0 to Count-1 are accepted, so inserting at the end needs Append.
    if (!CheckIndex(i))
    {
      return false;
    }

    m_x.Insert(i,x);
    
    return true;
  }

  public bool Append(double x)
  {
    m_x.Add(x);
    
    return true;
  }

  public bool RemoveAt(int i)
  {
    if (!CheckIndex(i))
    {
      return false;
    }

    m_x.RemoveAt(i);
    return true;
  }
  
  /// <summary>
  /// Removes only the values; parameters are cleared separately by ClearParameters.
  /// </summary>
  public override void Clear()
  {
    m_x.Clear();
  }
  
  public int Count
  {
    get
    {
      return m_x.Count; 
    }
  }

  private bool CheckIndex(int i)
  {
    // With Count 3 valid indexes are 0 to 2; index 3 logs "(0...2)", and an empty table logs
    // "(0...-1)".
    if ((i<0) || (i>=Count))
    {
      VFLog2.Instance.Log(VFLogSeverityTypeE.Critical,"Index {0} out of range (0...{1})",i,Count-1);
      return false;
    }

    return true;
  }

  public override bool ContainsData()
  {
    return (m_x.Count>0);
  }

  /// <summary>
  /// Same test as ContainsData.
  /// </summary>
  public override bool ContainsInitialData()
  {
    return (m_x.Count>0);
  }

  /// <summary>
  /// returns setup minimum
  /// </summary>
  public bool GetMin(out double min)
  {
    double val;

    // Starts at MaxValue so any value replaces it; values 4, 2, 7 give 2, and an empty table
    // returns false with min left at MaxValue.
    min = double.MaxValue;
    bool retValue = false;

    for (int i = 0; i < Count; i++)
    {
      if (Get(i,out val))
      {
        retValue = true;
        if (val < min)
        {
          min = val;
        }
      }
    }
    return retValue;
  }

  /// <summary>
  /// returns setup maximum
  /// </summary>
  public bool GetMax(out double max)
  {
    double val;

    // Mirrors GetMin; an empty table returns false with max left at MinValue.
    max = double.MinValue;
    bool retValue = false;

    for (int i = 0; i < Count; i++)
    {
      if (Get(i,out val))
      {
        retValue = true;
        if (val > max)
        {
          max = val;
        }
      }
    }
    return retValue;
  }

  #endregion
#endregion
}
}
