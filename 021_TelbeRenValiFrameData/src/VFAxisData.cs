using System;
using System.Globalization;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Axis of a graph of the ValiFrame2 data package. Start and End are the range shown first,
  /// MinStart and MaxEnd the widest range the axis may show.
  /// </summary>
  public class VFAxisData : VFObject
  {
    //========
    // Member
    //========
    private UnitType m_unit;
    private int m_exponent = 0;
    private ScaleType m_scale = ScaleType.Linear;
    private VFValue m_start;
    private VFValue m_end;
    private VFValue m_minStart;
    private VFValue m_maxEnd;

    //==============
    // Constructors
    //==============
    /// <summary>
    /// Creates a linear axis from 0 to 1.
    /// </summary>
    /// <param name="name">Axis name, shown as its title.</param>
    /// <param name="unit">Unit of the axis values.</param>
    public VFAxisData(string name, UnitType unit)
      : base(name)
    {
      m_unit = unit;
      m_start = new VFValue(0, unit);
      m_end = new VFValue(1, unit);
      m_minStart = new VFValue(0, unit);
      m_maxEnd = new VFValue(1, unit);
    }

    #region Axis properties
    public UnitType Unit { get { return m_unit; } }
    /// <summary>
    /// Title of the axis: the name followed by the displayed unit, e.g. "Time [ns]".
    /// </summary>
    public string Label { get { return VFColumnData.GetLabel(Name, Unit, Exponent); } }
    /// <summary>
    /// Power of ten the values are displayed in, e.g. -9 shows seconds as ns.
    /// </summary>
    public int Exponent
    {
      get { return m_exponent; }
      set { m_exponent = value; }
    }
    /// <summary>
    /// Factor from the stored value to the displayed one: 10^-Exponent.
    /// </summary>
    public double Multiplier { get { return Math.Pow(10, -m_exponent); } }
    public ScaleType Scale
    {
      get { return m_scale; }
      set { m_scale = value; }
    }
    public VFValue Start
    {
      get { return m_start; }
      set { m_start = value; }
    }
    public VFValue End
    {
      get { return m_end; }
      set { m_end = value; }
    }
    public VFValue MinStart
    {
      get { return m_minStart; }
      set { m_minStart = value; }
    }
    public VFValue MaxEnd
    {
      get { return m_maxEnd; }
      set { m_maxEnd = value; }
    }
    #endregion

    #region Convertion to/from string
    /// <summary>
    /// "unit;exponent;scale;start;end;minStart;maxEnd", numbers invariant and exact.
    /// </summary>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3:R};{4:R};{5:R};{6:R}", m_unit.Value, m_exponent, (int)m_scale,
        m_start.Value, m_end.Value, m_minStart.Value, m_maxEnd.Value);
    }

    public override bool FromString(string str)
    {
      try
      {
        string[] parts = str.Split(';');
        m_unit = int.Parse(parts[0], CultureInfo.InvariantCulture);
        m_exponent = int.Parse(parts[1], CultureInfo.InvariantCulture);
        m_scale = (ScaleType)int.Parse(parts[2], CultureInfo.InvariantCulture);
        m_start = new VFValue(double.Parse(parts[3], CultureInfo.InvariantCulture), m_unit);
        m_end = new VFValue(double.Parse(parts[4], CultureInfo.InvariantCulture), m_unit);
        m_minStart = new VFValue(double.Parse(parts[5], CultureInfo.InvariantCulture), m_unit);
        m_maxEnd = new VFValue(double.Parse(parts[6], CultureInfo.InvariantCulture), m_unit);
      }
      catch (Exception e)
      {
        Log(e);
        Log(VFLogSeverityTypeE.Critical, "Could not convert string \"{0}\" into the axis \"{1}\"", str, Name);
        return false;
      }
      return true;
    }
    #endregion
  }
}
