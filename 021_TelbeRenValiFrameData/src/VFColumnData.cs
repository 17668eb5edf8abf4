using System;
using System.Collections;
using System.Globalization;
using System.Text;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Column of the ValiFrame2 data package. String and link columns hold strings, number columns
  /// hold doubles in the column unit; the unit is attached again when an entry is read back.
  /// </summary>
  public class VFColumnData : VFObject
  {
    //========
    // Member
    //========
    private ArrayList m_entryList = new ArrayList();
    private ColumnEntryType m_entryType = ColumnEntryType.String;
    private UnitType m_unit = UnitType.NoUnit;
    private int m_exponent = 0;
    private int m_displayedPrecision = 3;
    private int m_displayedCharactersLimit = 12;
    private bool m_defaultAsEmpty = false;

    //==============
    // Constructors
    //==============
    /// <summary>
    /// Creates a string column.
    /// </summary>
    /// <param name="name">Column name.</param>
    public VFColumnData(string name)
      : base(name)
    {
    }

    /// <summary>
    /// Creates a string column.
    /// </summary>
    /// <param name="name">Column name.</param>
    /// <param name="defaultAsEmpty">True if an entry that was not given stays empty.</param>
    public VFColumnData(string name, bool defaultAsEmpty)
      : base(name)
    {
      m_defaultAsEmpty = defaultAsEmpty;
    }

    /// <summary>
    /// Creates a number column.
    /// </summary>
    /// <param name="name">Column name.</param>
    /// <param name="unit">Unit of all entries.</param>
    public VFColumnData(string name, UnitType unit)
      : base(name)
    {
      m_entryType = ColumnEntryType.Number;
      m_unit = unit;
    }

    #region Column properties
    /// <summary>
    /// The runtime ID of this instance, so VFObject.GetObject finds the column by it.
    /// </summary>
    public long ColumnID { get { return UniqueRuntimeID; } }
    public ArrayList EntryList { get { return m_entryList; } }
    public ColumnEntryType EntryType { get { return m_entryType; } }
    public UnitType Unit { get { return m_unit; } }
    public bool DefaultAsEmpty { get { return m_defaultAsEmpty; } }
    /// <summary>
    /// Power of ten the entries are displayed in, e.g. -3 shows volts as mV.
    /// </summary>
    public int Exponent
    {
      get { return m_exponent; }
      set { m_exponent = value; }
    }
    /// <summary>
    /// Factor from the stored value to the displayed one: 10^-Exponent, e.g. 1000 for Exponent -3.
    /// </summary>
    public double Multiplier { get { return Math.Pow(10, -m_exponent); } }
    public int DisplayedPrecision
    {
      get { return m_displayedPrecision; }
      set { m_displayedPrecision = value; }
    }
    public int DisplayedCharactersLimit
    {
      get { return m_displayedCharactersLimit; }
      set { m_displayedCharactersLimit = value; }
    }
    /// <summary>
    /// Column heading: the name, for number columns followed by the displayed unit, e.g.
    /// "Level [mV]". A pass/fail column is labelled "Result".
    /// </summary>
    public string Label
    {
      get
      {
        if (EntryType != ColumnEntryType.Number) return Name;
        return GetLabel(Name, Unit, Exponent);
      }
    }

    /// <summary>
    /// Name plus the unit that a value scaled by 10^-exponent is shown in. Exponents that have no
    /// prefix letter are written as "E-1" and the like; without a unit the name stays as it is.
    /// </summary>
    internal static string GetLabel(string name, UnitType unit, int exponent)
    {
      string prefix;
      double rest;
      VFValue.FindSuitableUnitPrefix(Math.Pow(10, exponent), out prefix, out rest);
      if (Math.Abs(rest - 1) > 1e-9) prefix = string.Format("E{0} ", exponent);
      string unitText = (prefix + VFValue.UnitText(unit)).Trim();
      if (unitText == "") return name;
      return string.Format("{0} [{1}]", name, unitText);
    }
    #endregion

    #region Convertion to/from string
    /// <summary>
    /// Type, unit, exponent, precision, character limit, default-as-empty, the entry count and the
    /// entries, separated by ';'. Numbers are written invariant and round-trip exact; in text '%',
    /// ';' and line breaks are escaped as %25, %3B, %0D and %0A, so XML storage keeps them.
    /// </summary>
    public override string ToString()
    {
      StringBuilder str = new StringBuilder();
      str.AppendFormat(CultureInfo.InvariantCulture, "{0};{1};{2};{3};{4};{5};{6}", (int)m_entryType, m_unit.Value,
        m_exponent, m_displayedPrecision, m_displayedCharactersLimit, m_defaultAsEmpty, m_entryList.Count);
      foreach (object entry in m_entryList)
      {
        string text = (entry is double) ? ((double)entry).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(entry);
        str.Append(";" + text.Replace("%", "%25").Replace(";", "%3B").Replace("\r", "%0D").Replace("\n", "%0A"));
      }
      return str.ToString();
    }

    public override bool FromString(string str)
    {
      try
      {
        string[] parts = str.Split(';');
        m_entryType = (ColumnEntryType)int.Parse(parts[0], CultureInfo.InvariantCulture);
        m_unit = int.Parse(parts[1], CultureInfo.InvariantCulture);
        m_exponent = int.Parse(parts[2], CultureInfo.InvariantCulture);
        m_displayedPrecision = int.Parse(parts[3], CultureInfo.InvariantCulture);
        m_displayedCharactersLimit = int.Parse(parts[4], CultureInfo.InvariantCulture);
        m_defaultAsEmpty = bool.Parse(parts[5]);
        int count = int.Parse(parts[6], CultureInfo.InvariantCulture);
        m_entryList.Clear();
        for (int i = 7; i < 7 + count; i++)
        {
          string text = parts[i].Replace("%0A", "\n").Replace("%0D", "\r").Replace("%3B", ";").Replace("%25", "%");
          if (m_entryType == ColumnEntryType.Number)
            m_entryList.Add(double.Parse(text, CultureInfo.InvariantCulture));
          else
            m_entryList.Add(text);
        }
      }
      catch (Exception e)
      {
        Log(e);
        Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into the column \"{1}\"", str, Name);
        return false;
      }
      return true;
    }
    #endregion
  }
}
