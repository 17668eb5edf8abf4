using System;
using System.Collections;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Graph of the ValiFrame2 data package: an x-axis, a y1-axis, an optional y2-axis and the plots
  /// on the two y-axes. Plots and axes are shared between the graphs of one table, so each kind
  /// sits in its own list; when the table is loaded, shared objects come back by their ID.
  /// </summary>
  public class VFGraphData : VFObjectList
  {
    //========
    // Member
    //========
    private VFObjectList m_xAxisList = new VFObjectList("X Axis");
    private VFObjectList m_y1AxisList = new VFObjectList("Y1 Axis");
    private VFObjectList m_y2AxisList = new VFObjectList("Y2 Axis");
    private VFObjectList m_y1PlotList = new VFObjectList("Y1 Plot List");
    private VFObjectList m_y2PlotList = new VFObjectList("Y2 Plot List");
    private VFTableData m_tableData;

    //==============
    // Constructors
    //==============
    /// <summary>
    /// Creates an empty graph.
    /// </summary>
    /// <param name="name">Graph name, e.g. "Main".</param>
    public VFGraphData(string name) : base(name)
    {
      // The loaders create list items by name only, so every list gets a factory for its type.
      m_xAxisList.CreateItem = CreateAxis;
      m_y1AxisList.CreateItem = CreateAxis;
      m_y2AxisList.CreateItem = CreateAxis;
      m_y1PlotList.CreateItem = CreatePlot;
      m_y2PlotList.CreateItem = CreatePlot;
      Add(m_xAxisList);
      Add(m_y1AxisList);
      Add(m_y2AxisList);
      Add(m_y1PlotList);
      Add(m_y2PlotList);
    }

    /// <summary>
    /// Table the graph belongs to; changes made through the graph are passed on to its view.
    /// </summary>
    public VFTableData TableData
    {
      get { return m_tableData; }
      set { m_tableData = value; }
    }

    #region Axes
    public VFAxisData XAxis { get { return GetAxis(m_xAxisList); } }
    public VFAxisData Y1Axis { get { return GetAxis(m_y1AxisList); } }
    public VFAxisData Y2Axis { get { return GetAxis(m_y2AxisList); } }

    /// <summary>
    /// The axes that are set, in the order x, y1, y2.
    /// </summary>
    public ArrayList AxisList
    {
      get
      {
        ArrayList axes = new ArrayList();
        axes.AddRange(m_xAxisList);
        axes.AddRange(m_y1AxisList);
        axes.AddRange(m_y2AxisList);
        return axes;
      }
    }

    public void SetXAxis(VFAxisData axis)
    {
      SetAxis(m_xAxisList, axis);
    }
    public void SetY1Axis(VFAxisData axis)
    {
      SetAxis(m_y1AxisList, axis);
    }
    public void AddY2Axis(VFAxisData axis)
    {
      SetAxis(m_y2AxisList, axis);
    }

    private VFAxisData GetAxis(VFObjectList axisList)
    {
      if (axisList.Count == 0) return null;
      return axisList[0] as VFAxisData;
    }
    private void SetAxis(VFObjectList axisList, VFAxisData axis)
    {
      // Each axis list holds one axis at most.
      axisList.Clear();
      if (axis != null) axisList.Add(axis);
    }
    #endregion

    #region Plots
    public VFObjectList Y1PlotList { get { return m_y1PlotList; } }
    public VFObjectList Y2PlotList { get { return m_y2PlotList; } }

    public void AddPlotOnY1Axis(VFPlotData plotData)
    {
      m_y1PlotList.Add(plotData);
    }
    public void AddPlotOnY2Axis(VFPlotData plotData)
    {
      m_y2PlotList.Add(plotData);
    }

    /// <summary>
    /// Finds a plot by name, y1 plots first.
    /// </summary>
    private VFPlotData GetPlot(string plotName)
    {
      foreach (VFPlotData plotData in m_y1PlotList)
        if (plotData.Name == plotName) return plotData;
      foreach (VFPlotData plotData in m_y2PlotList)
        if (plotData.Name == plotName) return plotData;
      Log(VFLogSeverityTypeE.Critical, "Plot \"{0}\" does not exist in graph \"{1}\"", plotName, Name);
      return null;
    }

    private IVFGraphTableView View
    {
      get { return m_tableData == null ? null : m_tableData.View; }
    }
    #endregion

    #region Add data
    /// <summary>
    /// Adds the next common x value. All y plots of a graph with one x column share that column,
    /// so the value is added once, through the first plot.
    /// </summary>
    public bool SetX(VFValue x)
    {
      VFPlotData plotData = (m_y1PlotList.Count > 0 ? m_y1PlotList[0] : (m_y2PlotList.Count > 0 ? m_y2PlotList[0] : null)) as VFPlotData;
      if (plotData == null)
      {
        Log(VFLogSeverityTypeE.Critical, "Graph \"{0}\" has no plot to set an x value for", Name);
        return false;
      }
      if (!plotData.SetX(x)) return false;
      if (View != null && !View.SetX(x)) Log(VFLogSeverityTypeE.Info, "Could not set x value in graph table view");
      return true;
    }

    /// <summary>
    /// Adds a y value to the named plot.
    /// </summary>
    public bool AddY(string plotName, VFValue y)
    {
      VFPlotData plotData = GetPlot(plotName);
      if (plotData == null || !plotData.AddY(y)) return false;
      if (View != null && !View.AddY(plotData.PlotID, y)) Log(VFLogSeverityTypeE.Info, "Could not add y value to graph table view");
      return true;
    }

    public bool AddYdY(string plotName, VFUncertainValue y)
    {
      VFPlotData plotData = GetPlot(plotName);
      if (plotData == null || !plotData.AddYdY(y)) return false;
      if (View != null && !View.AddYdY(plotData.PlotID, y)) Log(VFLogSeverityTypeE.Info, "Could not add uncertain y value to graph table view");
      return true;
    }

    /// <summary>
    /// Adds an (x,y) pair to the named plot, which has its own x column.
    /// </summary>
    public bool AddXY(string plotName, VFValue x, VFValue y)
    {
      VFPlotData plotData = GetPlot(plotName);
      if (plotData == null || !plotData.AddXY(x, y)) return false;
      if (View != null && !View.AddXY(plotData.PlotID, x, y)) Log(VFLogSeverityTypeE.Info, "Could not add (x,y) pair to graph table view");
      return true;
    }

    public bool AddXYdY(string plotName, VFValue x, VFUncertainValue y)
    {
      VFPlotData plotData = GetPlot(plotName);
      if (plotData == null || !plotData.AddXYdY(x, y)) return false;
      if (View != null && !View.AddXYdY(plotData.PlotID, x, y)) Log(VFLogSeverityTypeE.Info, "Could not add (x,uncertain y) pair to graph table view");
      return true;
    }
    #endregion

    #region CreateXXX
    private VFObject CreateAxis(string name)
    {
      return new VFAxisData(name, UnitType.NoUnit);
    }
    private VFObject CreatePlot(string name)
    {
      return new VFPlotData(name);
    }
    #endregion
  }
}
