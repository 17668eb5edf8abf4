using TelbeRen.ValiFrame.Base;
using System;
using System.Drawing;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Manager of the graph/table view of the graph/table viewer of the ValiFrame2 data package.
  /// </summary>
  public class VFGraphTableViewManager : VFObject, IVFGraphTableView
  {
    //========
    // Member
    //========
    int m_Index;
    /// <summary>
    /// Set by the viewer thread when the queued create command runs; null before that.
    /// </summary>
    IVFGraphTableView m_View;
    VFGraphTableViewerManager m_ViewerManager;


    //==============
    // Constructors
    //==============
    /// <summary>
    /// Creates an instance of the VFGraphTableViewManager class.
    /// </summary>
    /// <param name="index">Graph view index.</param>
    /// <param name="viewerManager">Graph table viewer manager.</param>
    public VFGraphTableViewManager(int index, VFGraphTableViewerManager viewerManager)
    {
      // Must equal this manager's position in the viewer manager's view list.
      m_Index = index;
      m_ViewerManager = viewerManager;
    }
    //=============
    // Graph Index
    //=============
    /// <summary>
    /// Gets the index.
    /// </summary>
    /// <value>The index.</value>
    public int Index
    {
      get { return m_Index; }
    }

    //==========
    // Graph view
    //==========

    /// <summary>
    /// Gets or sets the view.
    /// </summary>
    /// <value>The view.</value>
    public IVFGraphTableView View
    {
      get { return m_View; }
      set { m_View = value; }
    }

    /// <summary>
    /// Gets the viewer manager.
    /// </summary>
    /// <value>The viewer manager.</value>
    public VFGraphTableViewerManager ViewerManager
    {
      get { return m_ViewerManager; }
    }
 
    /// <summary>
    /// Initializes a graph/table view from the given table data.
    /// </summary>
    /// <param name="table">VFTableData.</param>
    /// <param name="importColumnData">Specifies if column data should be imported.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c></returns>
    public bool Init(VFTableData table, bool importColumnData)
    {
      if (ViewerManager == null)
        return false;
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewInit, new object[] { Index, table, importColumnData });
      ViewerManager.CommandList.Add(command);
      return true;
    }
 
    //------------
    //Window Position
    /// <summary>
    /// Gets or sets the window position.
    /// </summary>
    /// <value>The window position.</value>
    public Rectangle WindowPosition
    {
      // Goes straight to the view on the calling thread, not through the queue, and throws while
      // View is still null.
      set { View.WindowPosition = value; }
      get { return View.WindowPosition; }
    }

    //================
    //Print Data to File
    //================
    /// <summary>
    /// Prints the view.
    /// </summary>
    /// <param name="printGraph">Specifies if the graph data should be printed.</param>
    /// <param name="printTable">Specifies if the table data should be printed.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool Print(bool printGraph, bool printTable)
    {
      if (ViewerManager == null)
        return false;
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewPrint, new object[] { Index, printGraph, printTable });
      ViewerManager.CommandList.Add(command);
      return true;
    }

    /// <summary>
    /// Gets or sets the mode on how to transfer data from the current worksheet to the graph table viewer.
    /// </summary>
    public DataTransferModeType DataTransferMode
    {
      set 
      {
        // Also called directly on the calling thread; while View is null, setting does nothing and
        // reading returns Instantaneous.
        if (View != null)
          View.DataTransferMode = value;
      }
      get
      {
        if (View != null)
          return View.DataTransferMode;
        return DataTransferModeType.Instantaneous;
      }
    }
    
    /// <summary>
    /// Adds a string entry to the current table row.
    /// </summary>
    /// <param name="columnID">Table column id.</param>
    /// <param name="entry">String entry to add.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool AddEntry(long columnID, string entry)
    {
      if (ViewerManager == null)
        return false;
      // Throws on a null entry before anything is queued.
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewAddEntry, new object[] { Index, columnID, entry.ToString() });
      ViewerManager.CommandList.Add(command);
      return true;
    }

    ///<summary>
    /// Add a coloured string entry to the current table row.
    /// </summary>
    /// <param name="columnID">Number of the column were data should be entered. Numbering starts at Column 1.</param>
    /// <param name="entry">Text that has to be shown in the cell.</param>
    /// <param name="Red">Red value of the cell colouring. Red value has to be between 0-255.</param>
    /// <param name="Green">Green value of the cell colouring. Green value has to be between 0-255.</param>
    /// <param name="Blue">Blue value of the cell colouring. Blue value has to be between 0-255.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool AddEntry(long columnID, string entry, int Red, int Green, int Blue)
    {
      if (ViewerManager == null)
        return false;
      // Parameters 3 to 5 hold the colour values; the viewer thread passes them on to the view.
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewAddEntry, new object[] { Index, columnID, entry.ToString(), Red, Green, Blue });
      ViewerManager.CommandList.Add(command);
      return true;
    }
    /// <summary>
    /// Adds a numeric entry to the current table row.
    /// </summary>
    /// <param name="columnID">Table column id.</param>
    /// <param name="entry">Numeric entry to add.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool AddEntry(long columnID, VFValue entry)
    {
      if (ViewerManager == null)
        return false;
      // A copy is queued so later changes to the caller's value do not affect what the viewer
      // thread adds.
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewAddEntry, new object[] { Index, columnID, new VFValue(entry) });
      ViewerManager.CommandList.Add(command);
      return true;
    }

    /// <summary>
    /// Sets a string entry of the table at the given row and column position.
    /// </summary>
    /// <param name="columnID">Table column id.</param>
    /// <param name="rowNumber">Table row number.</param>
    /// <param name="entry">String entry to set.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool SetEntry(long columnID, int rowNumber, string entry)
    {
      if (ViewerManager == null)
        return false;
      // Throws on a null entry before anything is queued.
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewSetEntry, new object[] { Index, columnID, rowNumber, entry.ToString() });
      ViewerManager.CommandList.Add(command);
      return true;
    }
    /// <summary>
    /// Sets a number entry of the table at the given row and column position.
    /// </summary>
    /// <param name="columnID">Table column id.</param>
    /// <param name="rowNumber">Table row number.</param>
    /// <param name="entry">Numeric entry to set.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool SetEntry(long columnID, int rowNumber, VFValue entry)
    {
      if (ViewerManager == null)
        return false;
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewSetEntry, new object[] { Index, columnID, rowNumber, new VFValue(entry) });
      ViewerManager.CommandList.Add(command);
      return true;
    }
    /// <summary>
    /// Sets the common x value.
    /// </summary>
    /// <param name="x">Common x value to set.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool SetX(VFValue x)
    {
      if (ViewerManager == null)
        return false;
      // Copied so later changes by the caller are not seen by the viewer thread.
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewSetX, new object[] { Index, new VFValue(x) });
      ViewerManager.CommandList.Add(command);
      return true;
    }
    /// <summary>
    /// Adds a y to the most recent x.
    /// </summary>
    /// <param name="plotID">Rabel of the data serie for which the value should be added.</param>
    /// <param name="y">Y value to add.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool AddY(long plotID, VFValue y)
    {
      if (ViewerManager == null)
        return false;
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewAddY, new object[] { Index, plotID, new VFValue(y) });
      ViewerManager.CommandList.Add(command);
      return true;
    }
    /// <summary>
    /// Adds a uncertain y to the most recent x.
    /// </summary>
    /// <param name="plotID">Rabel of the data serie for which the value should be added.</param>
    /// <param name="y">Uncertain y value to add.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool AddYdY(long plotID, VFUncertainValue y)
    {
      if (ViewerManager == null)
        return false;
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewAddYdY, new object[] { Index, plotID, new VFUncertainValue(y) });
      ViewerManager.CommandList.Add(command);
      return true;
    }
    /// <summary>
    /// Adds a y to the given x.
    /// </summary>
    /// <param name="plotID">Rabel of the data serie for which the value should be added.</param>
    /// <param name="x">X value for recent y.</param>
    /// <param name="y">Y value to add.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool AddXY(long plotID, VFValue x, VFValue y)
    {
      if (ViewerManager == null)
        return false;
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewAddXY, new object[] { Index, plotID, new VFValue(x), new VFValue(y)});
      ViewerManager.CommandList.Add(command);
      return true;
    }
    /// <summary>
    /// Adds an uncertain y to the given x.
    /// </summary>
    /// <param name="plotID">Rabel of the data serie for which the value should be added.</param>
    /// <param name="x">X value for recent uncertain y.</param>
    /// <param name="y">Uncertain y value to add.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool AddXYdY(long plotID, VFValue x, VFUncertainValue y)
    {
      if (ViewerManager == null)
        return false;
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewAddXYdY, new object[] { Index, plotID, new VFValue(x), new VFUncertainValue(y) });
      ViewerManager.CommandList.Add(command);
      return true;
    }
    //-------------
    //Setting parameter
    /// <summary>
    /// Sets a graph parameter.
    /// </summary>
    /// <param name="parameterName">Parameter name.</param>
    /// <param name="parameterValue">Parameter value.</param>
    /// <returns>If successful <c>true</c>, otherwise <c>false</c>.</returns>
    public bool SetParameter(string parameterName, string parameterValue)
    {
      if (ViewerManager == null)
        return false;
      // Throws if either name or value is null.
      VFViewerCommand command = new VFViewerCommand(ViewerCommandType.ViewSetParameter, new object[] { Index, parameterName.ToString(), parameterValue.ToString() });
      ViewerManager.CommandList.Add(command);
      return true;
    }
  }
}
