using System;
using System.Collections;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Description of a result table of the ValiFrame2 data package: titles, axes, x column, plots,
  /// further columns and parameters. A procedure fills it in, and VFTableDataFactory builds the
  /// VFTableData from it through the Get... readers, whose lists run in parallel (entry i of every
  /// list describes the same item).
  /// </summary>
  public class VFGraphTable : VFObject
  {
    //========
    // Member
    //========
    private string m_caption = "";
    private string m_title = "";
    private string m_subTitle = "";
    private PassFailColumnType m_passFailColumn = PassFailColumnType.NoPassFailColumn;
    private ScaleType m_axisGridScaleType = ScaleType.Linear;
    private bool m_useForCustomerShipmentReport = false;
    private int m_productNumberControlMaskForCustomerShipmentReport = 0;
    private bool m_lowerSpecY1 = false;
    private bool m_upperSpecY1 = false;
    private bool m_lowerSpecY2 = false;
    private bool m_upperSpecY2 = false;
    private bool m_customerLowerSpecY1 = false;
    private bool m_customerUpperSpecY1 = false;

    // Axes; an axis that is not defined reads as a linear, unit-less axis from 0 to 1.
    private VFAxisData m_xAxis = new VFAxisData("", UnitType.NoUnit);
    private VFAxisData m_y1Axis = new VFAxisData("", UnitType.NoUnit);
    private VFAxisData m_y2Axis = new VFAxisData("", UnitType.NoUnit);

    // Common x column of the y plots; without a name it is named after the x-axis.
    private string m_xColumnName = null;
    private int m_xColumnPrecision = 3;
    private int m_xColumnCharLimit = 12;

    // Y1 plots over the common x column
    private ArrayList m_y1PlotName = new ArrayList();
    private ArrayList m_y1PlotPrecision = new ArrayList();
    private ArrayList m_y1PlotCharLimit = new ArrayList();
    private ArrayList m_y1PlotWithUncertainty = new ArrayList();
    private ArrayList m_y1PlotVisibleInEssential = new ArrayList();

    // XY1 plots, each with its own x column
    private ArrayList m_xy1PlotXName = new ArrayList();
    private ArrayList m_xy1PlotXPrecision = new ArrayList();
    private ArrayList m_xy1PlotXCharLimit = new ArrayList();
    private ArrayList m_xy1PlotYName = new ArrayList();
    private ArrayList m_xy1PlotYPrecision = new ArrayList();
    private ArrayList m_xy1PlotYCharLimit = new ArrayList();
    private ArrayList m_xy1PlotWithUncertainty = new ArrayList();
    private ArrayList m_xy1PlotVisibleInEssential = new ArrayList();

    // Further number columns
    private ArrayList m_columnName = new ArrayList();
    private ArrayList m_columnUnit = new ArrayList();
    private ArrayList m_columnExponent = new ArrayList();
    private ArrayList m_columnPrecision = new ArrayList();
    private ArrayList m_columnCharLimit = new ArrayList();
    private ArrayList m_columnIsEssential = new ArrayList();
    private ArrayList m_columnOrder = new ArrayList();

    // Further string columns
    private ArrayList m_strColumnName = new ArrayList();
    private ArrayList m_strColumnCharLimit = new ArrayList();
    private ArrayList m_strColumnIsEssential = new ArrayList();
    private ArrayList m_strColumnOrder = new ArrayList();
    private ArrayList m_strColumnDefaultAsEmpty = new ArrayList();

    // Parameters
    private ArrayList m_parameterName = new ArrayList();
    private ArrayList m_parameterValue = new ArrayList();
    private ArrayList m_parameterIsEssential = new ArrayList();

    //==============
    // Constructors
    //==============
    /// <summary>
    /// Creates an empty description.
    /// </summary>
    /// <param name="name">Table name, also the name of the table data built from it.</param>
    public VFGraphTable(string name)
      : base(name)
    {
    }

    #region Table properties
    public string Caption
    {
      get { return m_caption; }
      set { m_caption = value; }
    }
    public string Title
    {
      get { return m_title; }
      set { m_title = value; }
    }
    public string SubTitle
    {
      get { return m_subTitle; }
      set { m_subTitle = value; }
    }
    /// <summary>
    /// XYPairs as soon as an (x,y) plot is defined, else OneXMultipleY when a y plot is defined,
    /// else NoPlots.
    /// </summary>
    public GraphTableType Type
    {
      get
      {
        if (m_xy1PlotYName.Count > 0) return GraphTableType.XYPairs;
        if (m_y1PlotName.Count > 0) return GraphTableType.OneXMultipleY;
        return GraphTableType.NoPlots;
      }
    }
    public PassFailColumnType PassFailColumn
    {
      get { return m_passFailColumn; }
      set { m_passFailColumn = value; }
    }
    /// <summary>
    /// Scale that a procedure may pass to DefineXAxis/DefineY1Axis for its axes.
    /// </summary>
    public ScaleType AxisGridScaleType
    {
      get { return m_axisGridScaleType; }
      set { m_axisGridScaleType = value; }
    }
    public bool UseForCustomerShipmentReport
    {
      get { return m_useForCustomerShipmentReport; }
      set { m_useForCustomerShipmentReport = value; }
    }
    public int ProductNumberControlMaskForCustomerShipmentReport
    {
      get { return m_productNumberControlMaskForCustomerShipmentReport; }
      set { m_productNumberControlMaskForCustomerShipmentReport = value; }
    }
    /// <summary>
    /// The spec flags add the plots "Internal Min Spec", "Internal Max Spec" (y1), "Internal Min
    /// Spec 2", "Internal Max Spec 2" (y2) and the customer specs "Min Spec", "Max Spec" (y1).
    /// </summary>
    public bool LowerSpecY1
    {
      get { return m_lowerSpecY1; }
      set { m_lowerSpecY1 = value; }
    }
    public bool UpperSpecY1
    {
      get { return m_upperSpecY1; }
      set { m_upperSpecY1 = value; }
    }
    public bool LowerSpecY2
    {
      get { return m_lowerSpecY2; }
      set { m_lowerSpecY2 = value; }
    }
    public bool UpperSpecY2
    {
      get { return m_upperSpecY2; }
      set { m_upperSpecY2 = value; }
    }
    public bool CustomerLowerSpecY1
    {
      get { return m_customerLowerSpecY1; }
      set { m_customerLowerSpecY1 = value; }
    }
    public bool CustomerUpperSpecY1
    {
      get { return m_customerUpperSpecY1; }
      set { m_customerUpperSpecY1 = value; }
    }
    /// <summary>
    /// Y1 plots over the common x column plus (x,y1) plots.
    /// </summary>
    public int Y1PlotCount { get { return m_y1PlotName.Count + m_xy1PlotYName.Count; } }
    /// <summary>
    /// No y2 plots are defined through this description.
    /// </summary>
    public int Y2PlotCount { get { return 0; } }
    public int FurtherColumnsCount { get { return m_columnName.Count + m_strColumnName.Count; } }
    #endregion

    #region Define axes, x column and plots
    public bool DefineXAxis(string name, VFValue start, VFValue end, int exponent, ScaleType scale)
    {
      m_xAxis = CreateAxis(name, start, end, exponent, scale);
      return true;
    }

    public bool DefineY1Axis(string name, VFValue start, VFValue end, int exponent, ScaleType scale)
    {
      m_y1Axis = CreateAxis(name, start, end, exponent, scale);
      return true;
    }

    /// <summary>
    /// Copies the values, so neither the caller's objects nor this description change when the
    /// other side does; the widest range equals the given one.
    /// </summary>
    private VFAxisData CreateAxis(string name, VFValue start, VFValue end, int exponent, ScaleType scale)
    {
      VFAxisData axis = new VFAxisData(name, start.Unit);
      axis.Start = new VFValue(start);
      axis.End = new VFValue(end);
      axis.MinStart = new VFValue(start);
      axis.MaxEnd = new VFValue(end);
      axis.Exponent = exponent;
      axis.Scale = scale;
      return axis;
    }

    public bool AddXColumn(string name)
    {
      m_xColumnName = name;
      return true;
    }

    public bool AddXColumn(string name, int displayedPrecision, int displayedCharactersLimit)
    {
      m_xColumnName = name;
      m_xColumnPrecision = displayedPrecision;
      m_xColumnCharLimit = displayedCharactersLimit;
      return true;
    }

    /// <summary>
    /// Adds a plot over the common x column; its column takes the unit of the y1-axis.
    /// </summary>
    public bool AddY1Plot(string name, int displayedPrecision, int displayedCharactersLimit, bool withUncertainty)
    {
      m_y1PlotName.Add(name);
      m_y1PlotPrecision.Add(displayedPrecision);
      m_y1PlotCharLimit.Add(displayedCharactersLimit);
      m_y1PlotWithUncertainty.Add(withUncertainty);
      m_y1PlotVisibleInEssential.Add(true);
      return true;
    }

    /// <summary>
    /// Adds a plot with the default format (3 digits in 12 characters). The plot column takes the
    /// unit of the y1-axis, which the given unit is expected to match.
    /// </summary>
    public bool AddY1Plot(string name, UnitType unit, bool withUncertainty)
    {
      return AddY1Plot(name, 3, 12, withUncertainty);
    }

    /// <summary>
    /// Adds a plot of (x,y) pairs; the x column takes the unit of the x-axis, the y column that of
    /// the y1-axis.
    /// </summary>
    public bool AddXY1Plot(string xName, int xDisplayedPrecision, int xDisplayedCharactersLimit, string yName, int yDisplayedPrecision, int yDisplayedCharactersLimit, bool withUncertainty)
    {
      m_xy1PlotXName.Add(xName);
      m_xy1PlotXPrecision.Add(xDisplayedPrecision);
      m_xy1PlotXCharLimit.Add(xDisplayedCharactersLimit);
      m_xy1PlotYName.Add(yName);
      m_xy1PlotYPrecision.Add(yDisplayedPrecision);
      m_xy1PlotYCharLimit.Add(yDisplayedCharactersLimit);
      m_xy1PlotWithUncertainty.Add(withUncertainty);
      m_xy1PlotVisibleInEssential.Add(true);
      return true;
    }
    #endregion

    #region Further columns
    /// <summary>
    /// Adds a number column after the plot columns. Further columns keep the order they are
    /// added in, number and string columns mixed.
    /// </summary>
    public bool AddFurtherColumn(string name, UnitType unit, int exponent, int displayedPrecision, int displayedCharactersLimit, bool isEssential)
    {
      m_columnOrder.Add(FurtherColumnsCount);
      m_columnName.Add(name);
      m_columnUnit.Add(unit);
      m_columnExponent.Add(exponent);
      m_columnPrecision.Add(displayedPrecision);
      m_columnCharLimit.Add(displayedCharactersLimit);
      m_columnIsEssential.Add(isEssential);
      return true;
    }

    public bool AddFurtherColumn(string name, UnitType unit, int exponent, int displayedPrecision, int displayedCharactersLimit)
    {
      return AddFurtherColumn(name, unit, exponent, displayedPrecision, displayedCharactersLimit, false);
    }

    public bool AddFurtherColumn(string name, UnitType unit, int exponent, int displayedPrecision)
    {
      return AddFurtherColumn(name, unit, exponent, displayedPrecision, 12, false);
    }

    /// <summary>
    /// Adds a string column after the plot columns.
    /// </summary>
    public bool AddFurtherColumn(string name, int displayedCharactersLimit, bool isEssential)
    {
      m_strColumnOrder.Add(FurtherColumnsCount);
      m_strColumnName.Add(name);
      m_strColumnCharLimit.Add(displayedCharactersLimit);
      m_strColumnIsEssential.Add(isEssential);
      m_strColumnDefaultAsEmpty.Add(false);
      return true;
    }

    public bool AddFurtherColumn(string name, int displayedCharactersLimit)
    {
      return AddFurtherColumn(name, displayedCharactersLimit, false);
    }
    #endregion

    #region Parameters
    public bool AddParameter(string name, string value)
    {
      m_parameterName.Add(name);
      m_parameterValue.Add(value);
      m_parameterIsEssential.Add(false);
      return true;
    }

    /// <summary>
    /// Adds a line of text without a value.
    /// </summary>
    public bool AddParameter(string name)
    {
      return AddParameter(name, "");
    }

    /// <summary>
    /// Adds a value under its name, formatted with its unit.
    /// </summary>
    public bool AddParameter(VFValue parameter, bool isEssential)
    {
      m_parameterName.Add(parameter.Name);
      m_parameterValue.Add(parameter.ToString());
      m_parameterIsEssential.Add(isEssential);
      return true;
    }
    #endregion

    #region Readers
    public void GetParameters(out ArrayList name, out ArrayList value, out ArrayList isEssential)
    {
      name = m_parameterName;
      value = m_parameterValue;
      isEssential = m_parameterIsEssential;
    }

    public void GetXAxis(out string name, out VFValue start, out VFValue end, out VFValue minStart, out VFValue maxEnd, out int exponent, out ScaleType scale)
    {
      GetAxis(m_xAxis, out name, out start, out end, out minStart, out maxEnd, out exponent, out scale);
    }

    public void GetY1Axis(out string name, out VFValue start, out VFValue end, out VFValue minStart, out VFValue maxEnd, out int exponent, out ScaleType scale)
    {
      GetAxis(m_y1Axis, out name, out start, out end, out minStart, out maxEnd, out exponent, out scale);
    }

    public void GetY2Axis(out string name, out VFValue start, out VFValue end, out VFValue minStart, out VFValue maxEnd, out int exponent, out ScaleType scale)
    {
      GetAxis(m_y2Axis, out name, out start, out end, out minStart, out maxEnd, out exponent, out scale);
    }

    /// <summary>
    /// Hands out copies: the factory orders the bounds in place.
    /// </summary>
    private void GetAxis(VFAxisData axis, out string name, out VFValue start, out VFValue end, out VFValue minStart, out VFValue maxEnd, out int exponent, out ScaleType scale)
    {
      name = axis.Name;
      start = new VFValue(axis.Start);
      end = new VFValue(axis.End);
      minStart = new VFValue(axis.MinStart);
      maxEnd = new VFValue(axis.MaxEnd);
      exponent = axis.Exponent;
      scale = axis.Scale;
    }

    public void GetXColumn(out string name, out int displayedPrecision, out int displayedCharactersLimit)
    {
      name = m_xColumnName != null ? m_xColumnName : m_xAxis.Name;
      displayedPrecision = m_xColumnPrecision;
      displayedCharactersLimit = m_xColumnCharLimit;
    }

    public void GetY1Plots(out ArrayList name, out ArrayList displayedPrecision, out ArrayList displayedCharactersLimit, out ArrayList withUncertainty, out ArrayList visibleInEssentialGraph)
    {
      name = m_y1PlotName;
      displayedPrecision = m_y1PlotPrecision;
      displayedCharactersLimit = m_y1PlotCharLimit;
      withUncertainty = m_y1PlotWithUncertainty;
      visibleInEssentialGraph = m_y1PlotVisibleInEssential;
    }

    public void GetY2Plots(out ArrayList name, out ArrayList displayedPrecision, out ArrayList displayedCharactersLimit, out ArrayList withUncertainty)
    {
      name = new ArrayList();
      displayedPrecision = new ArrayList();
      displayedCharactersLimit = new ArrayList();
      withUncertainty = new ArrayList();
    }

    public void GetXY1Plots(out ArrayList xName, out ArrayList xDisplayedPrecision, out ArrayList xDisplayedCharactersLimit, out ArrayList yName, out ArrayList yDisplayedPrecision, out ArrayList yDisplayedCharactersLimit, out ArrayList withUncertainty, out ArrayList visibleInEssentialGraph)
    {
      xName = m_xy1PlotXName;
      xDisplayedPrecision = m_xy1PlotXPrecision;
      xDisplayedCharactersLimit = m_xy1PlotXCharLimit;
      yName = m_xy1PlotYName;
      yDisplayedPrecision = m_xy1PlotYPrecision;
      yDisplayedCharactersLimit = m_xy1PlotYCharLimit;
      withUncertainty = m_xy1PlotWithUncertainty;
      visibleInEssentialGraph = m_xy1PlotVisibleInEssential;
    }

    public void GetXY2Plots(out ArrayList xName, out ArrayList xDisplayedPrecision, out ArrayList xDisplayedCharactersLimit, out ArrayList yName, out ArrayList yDisplayedPrecision, out ArrayList yDisplayedCharactersLimit, out ArrayList withUncertainty)
    {
      xName = new ArrayList();
      xDisplayedPrecision = new ArrayList();
      xDisplayedCharactersLimit = new ArrayList();
      yName = new ArrayList();
      yDisplayedPrecision = new ArrayList();
      yDisplayedCharactersLimit = new ArrayList();
      withUncertainty = new ArrayList();
    }

    /// <summary>
    /// Number columns; order holds each column's position among all further columns.
    /// </summary>
    public void GetFurtherColumns(out ArrayList name, out ArrayList unit, out ArrayList exponent, out ArrayList displayedPrecision, out ArrayList displayedCharactersLimit, out ArrayList isEssential, out ArrayList order)
    {
      name = m_columnName;
      unit = m_columnUnit;
      exponent = m_columnExponent;
      displayedPrecision = m_columnPrecision;
      displayedCharactersLimit = m_columnCharLimit;
      isEssential = m_columnIsEssential;
      order = m_columnOrder;
    }

    /// <summary>
    /// String columns; order holds each column's position among all further columns.
    /// </summary>
    public void GetFurtherColumns(out ArrayList name, out ArrayList displayedCharactersLimit, out ArrayList isEssential, out ArrayList order, out ArrayList defaultAsEmpty)
    {
      name = m_strColumnName;
      displayedCharactersLimit = m_strColumnCharLimit;
      isEssential = m_strColumnIsEssential;
      order = m_strColumnOrder;
      defaultAsEmpty = m_strColumnDefaultAsEmpty;
    }
    #endregion
  }
}
