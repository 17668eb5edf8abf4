/*
 * Holds the data of one table that may also drive graphs: typed columns of string, link or number
 * entries, named parameters, column and parameter bunches, graphs, colours and attached images.
 * Columns, bunches and graphs are each kept twice, once in a VFObjectList registered as a child
 * with the base owner and once in a Hashtable keyed by name for fast lookup. After loading from a
 * DataTable or a binary reader, the hash tables are rebuilt from the lists. Public entry methods
 * find a column by name or by ID and pass it to private overloads, which check the column type and
 * the row and then update the column's EntryList. Once AttachViewer has stored a view, each entry
 * add or set and each SetParameter is also pushed to that view. The setters for title, subtitle
 * and caption, and AddColumn and AddParameter, log a Critical message once a view or viewer
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Log2;
using System.Drawing;
using System.IO;
using System.Data;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Settings such as title, caption and window position go into Properties, while lists and
  /// columns are registered as children through Add. The hash tables, images and table ID are plain
  /// fields outside both.
  /// </summary>
  public class VFTableData : VFPropertyOwner, IVFTableData
  {
    /// <summary>
    /// Static, so it is shared by every instance and SubscribeTypes runs only inside the first
    /// VFTableData constructed in the process.
    /// </summary>
    private static bool m_firstTableData = true;
    /// <summary>
    /// Index into GraphList set through ActiveGraphIndex; Graph clamps it again on read, since
    /// GraphList can change after the index was set.
    /// </summary>
    private int m_activeGraphIndex = 0;
    /// <summary>
    /// Set by AttachViewer or the View setter; while it is non-null, entry and parameter changes
    /// are forwarded to it.
    /// </summary>
    private IVFGraphTableView m_view;
    private IVFGraphTableViewer m_viewer;
    /// <summary>
    /// One flag covers every kind of failed forward to the view, so only the first failure of any
    /// kind is logged for this instance, and the flag is never reset.
    /// </summary>
    private bool m_firstWarning = true;

    /// <summary>
    /// Stored in a VFInteger that the constructor registers as a child, unlike m_tableID.
    /// </summary>
    private VFInteger m_controlMask = new VFInteger("Control Mask", 0);
    private VFBoolean m_useGraph = new VFBoolean("Use Graph", false);
    private VFBoolean m_showTable = new VFBoolean("Show Table", true);
    private VFString m_title = new VFString("Title", "Title");
    private VFString m_subTitle = new VFString("Subtitle", "Subtitle");
    private VFString m_caption = new VFString("Caption", "Caption");
    /// <summary>
    /// Plain field, registered neither in Properties nor as a child, unlike the settings above it.
    /// </summary>
    private int m_tableID = -1;
    private VFObjectList m_columnList = new VFObjectList("Column List");
    /// <summary>
    /// Name index over m_columnList. Every add path calls Remove before Add because Hashtable.Add
    /// throws on a duplicate key, so the latest column with a given name wins here while the list
    /// keeps both.
    /// </summary>
    private Hashtable m_columnHashTable = new Hashtable();
    private VFObjectList m_graphList = new VFObjectList("Graph List");
    private Hashtable m_graphHashTable = new Hashtable();
    /// <summary>
    /// Receives packed RGB values from the coloured AddEntry overload; the constructor gives it no
    /// CreateItem factory and does not add it as a child.
    /// </summary>
    private VFObjectList m_colourList = new VFObjectList("Colour List");
    private Hashtable m_colourHashTable = new Hashtable();
    private VFObjectList m_columnsBunchList = new VFObjectList("Columns Bunch List");
    private Hashtable m_columnsBunchHashTable = new Hashtable();
    private VFRectangle m_windowPosition = new VFRectangle("Window Position", new Rectangle(0, 0, 320, 200));
    /// <summary>
    /// Together with m_parameterName this forms a pair of parallel lists: the name at index i
    /// belongs to the value at index i, and SetParameter relies on both having equal counts.
    /// </summary>
    private VFColumnData m_parameterValue = new VFColumnData("Parameter Value");
    private VFColumnData m_colourValue = new VFColumnData("Colour value");
    private VFColumnData m_parameterName = new VFColumnData("Parameter Name");
    /// <summary>
    /// Maps each parameter name to its string value; UpdateHashTables rebuilds it from the two
    /// parallel lists.
    /// </summary>
    private Hashtable m_parameterHashTable = new Hashtable();
    private VFObjectList m_parameterBunchList = new VFObjectList("Parameter Bunch List");
    private Hashtable m_parameterBunchHashTable = new Hashtable();

    /// <summary>
    /// Sum of the pixel heights of all images in m_Images, kept in step by AddImageFilename and
    /// RemoveFilenameAt.
    /// </summary>
    private int m_ImageHeight = 0;
    // lista med filnamn till alla bitmappar
    private ArrayList m_imageFilenames = new ArrayList();
    
    // lista med alla bitmappar
    private ArrayList m_Images = new ArrayList();

    /// <summary>
    /// The graph and show-table flags are set first. The CreateItem factories are assigned before
    /// the lists are registered, so each list is given a way to build items of its own type from a
    /// name.
    /// </summary>
    public VFTableData(string name, bool useGraph, bool showTable)
      : base(name)
    {
      m_useGraph.Value = useGraph;
      this.ShowTable = showTable;
      // Only the first instance passes the type codes to SubscribeType; later instances skip it
      // because m_firstTableData is static.
      if (m_firstTableData)
      {
        m_firstTableData = false;
        this.SubscribeTypes();
      }

      m_columnList.CreateItem = CreateColumn;
      m_columnsBunchList.CreateItem = CreateColumnsBunch;
      m_parameterBunchList.CreateItem = CreateParameterBunch;
      m_graphList.CreateItem = CreateGraph;

      // Columns, the parameter name and value lists, the bunch lists, graphs, the control mask and
      // the colour value become children, while caption, titles, window position and the two flags
      // go into Properties below.
      this.Add(m_columnList);
      this.Add(m_parameterName);
      this.Add(m_parameterValue);
      this.Add(m_columnsBunchList);
      this.Add(m_graphList);
      this.Add(m_parameterBunchList);
      this.Add(m_controlMask);
      this.Add(m_colourValue);

      Properties.Add(m_caption);
      Properties.Add(m_title);
      Properties.Add(m_subTitle);
      Properties.Add(m_windowPosition);
      Properties.Add(m_useGraph);
      Properties.Add(m_showTable);
    }

    public int ControlMask
    {
      get { return m_controlMask.Value; }
      set { m_controlMask.Value = value; }
    }

    /// <summary>
    /// Passes each of the codes 1000 to 1005 together with the full type name of one element class,
    /// from columns through parameter bunches.
    /// </summary>
    private void SubscribeTypes()
    {
      SubscribeType(1000, typeof(VFColumnData).ToString());
      SubscribeType(1001, typeof(VFColumnsBunchData).ToString());
      SubscribeType(1002, typeof(VFGraphData).ToString());
      SubscribeType(1003, typeof(VFAxisData).ToString());
      SubscribeType(1004, typeof(VFPlotData).ToString());
      SubscribeType(1005, typeof(VFParameterBunchData).ToString());

    }

    #region Table properties
    public bool UseGraph { get { return m_useGraph.Value; } }
    public bool ShowTable
    {
      get { return m_showTable.Value; }
      set { m_showTable.Value = value; }
    }
    public string Title
    {
      get { return m_title.Value; }
      set
      {
        // This only logs; the new value is still stored, and the attached view is not told about
        // the change.
        if (this.View != null)  Log(VFLogSeverityTypeE.Critical, "Set title is not allowed after a view has been attached");
        m_title.Value = value;
      }
    }
    public string SubTitle
    {
      get { return m_subTitle.Value; }
      set
      {
        if (this.View != null) Log(VFLogSeverityTypeE.Critical, "Set subtitle is not allowed after a view has been attached");
        m_subTitle.Value = value;
      }
    }
    public string Caption
    {
      get { return m_caption.Value; }
      set
      {
        if (this.View != null) Log(VFLogSeverityTypeE.Critical, "Set caption is not allowed after a view has been attached");
        m_caption.Value = value;
      }
    }
    public int TableID
    {
      get { return m_tableID; }
      set { m_tableID = value; }
    }
    public VFObjectList ColumnList { get { return m_columnList; } }
    public Hashtable ColumnHashTable { get { return m_columnHashTable; } }
    public VFObjectList GraphList { get { return m_graphList; } }
    public Hashtable GraphHashTable { get { return m_graphHashTable; } }
    public VFObjectList ColourList { get { return m_colourList; } }
    public Hashtable ColourHashTable { get { return m_colourHashTable; } }
    public VFObjectList ColumnsBunchList { get { return m_columnsBunchList; } }
    public Hashtable ColumnsBunchHashTable { get { return m_columnsBunchHashTable; } }
    public Rectangle WindowPosition
    {
      get { return m_windowPosition.Value; }
      set
      {
        m_windowPosition.Value = value;
        // The value is stored first and then the stored rectangle is pushed to an attached view,
        // so both hold the same position.
        if (View != null) View.WindowPosition = this.WindowPosition;
      }
    }

    public VFGraphData Graph
    {
      get
      {
        if (UseGraph && GraphList.Count != 0)
        {
          // Clamps the stored index into 0..Count-1, so index 5 with three graphs gives graph 2.
          // The method returns null when graphs are disabled or none exist.
          return (VFGraphData)GraphList[Math.Max(0, Math.Min(ActiveGraphIndex, GraphList.Count - 1))];
        }
        else
          return null;
      }
    }

    public int ActiveGraphIndex
    {
      get
      {
        return m_activeGraphIndex;
      }
      set
      {
        // Clamps at the moment of setting: with four graphs, -3 gives 0 and 9 gives 3. With an
        // empty GraphList any value from 0 up stores -1, which Graph tolerates because it returns
        // null for an empty list.
        if (value < 0)
          m_activeGraphIndex = 0;
        else if (value >= GraphList.Count)
          m_activeGraphIndex = GraphList.Count - 1;
        else
          m_activeGraphIndex = value;
      }
    }
    #endregion

    #region Add parameter
    /// <summary>
    /// Add a parameter to select graph/table functionality, i.e. parameters for X-axis and Y-axis
    /// returns the index in the parameter value table
    /// </summary>
    /// <param name="parameterName"></param>
    /// <param name="parameterValue"></param>
    /// <returns></returns>
    public int AddParameter(string parameterName, string parameterValue)
    {
      // Checks Viewer rather than View and only logs, so the parameter is still added.
      if (Viewer != null) Log(VFLogSeverityTypeE.Critical, "Add Parameter is not allowed after graph/table initialization");
      // An exception while adding the name is caught and ignored, and the value is added anyway,
      // so the name and value lists can end up with different counts.
      try
      {
        m_parameterName.EntryList.Add(parameterName);
      }
      catch (Exception)
      {
      }
      // The returned position is the index in the value list. Adding names A, B, A gives positions
      // 0, 1 and 2, while the hash table keeps only the last value given for A.
      int newPosition = m_parameterValue.EntryList.Add(parameterValue);
      m_parameterHashTable.Remove(parameterName);
      m_parameterHashTable.Add(parameterName, parameterValue);
      return newPosition;
    }
    /// <summary>
    /// Set a parameter to select graph/table functionality, i.e. parameters for X-axis and Y-axis after graph/table is initialized
    /// </summary>
    /// <param name="parameterName">name of the parameter</param>
    /// <param name="parameterValue">string value of the parameter</param>
    /// <returns>true if ok, false if parameter not found</returns>
    public bool SetParameter(string parameterName, string parameterValue)
    {
      // Guards the parallel-list rule, because with unequal counts the index found below would not
      // point at the matching value.
      if (ParameterNameList.Count != m_parameterValue.EntryList.Count)
      {
        Log(VFLogSeverityTypeE.Warning, "Number of parameter names does not match the number of parameter values");
        return false;
      }
      int lookUp = -1;
      // Linear search using string equality, which is ordinal and case-sensitive. With a
      // duplicated name only the first occurrence is updated: for names A, B, A with values 1, 2,
      // 3, setting A to 9 gives values 9, 2, 3.
      for (int i = 0; i < ParameterNameList.Count; i++)
        if (parameterName == (string)ParameterNameList[i])
        {
          lookUp = i;
          break;
        }

      if (lookUp < 0)
      {
        Log(VFLogSeverityTypeE.Warning, "No parameter with name \"{0}\" found", parameterName);
        return false;
      }

      m_parameterValue.EntryList[lookUp] = parameterValue;
      ParameterHashTable.Remove(parameterName);
      ParameterHashTable.Add(parameterName, parameterValue);

      // A view that refuses the value does not make the call fail; the local list and hash table
      // are already updated and true is returned.
      if (View != null)
      {
        if (!View.SetParameter(parameterName, parameterValue))
        {
          if (m_firstWarning)
          {
            m_firstWarning = false;
            Log(VFLogSeverityTypeE.Info, "Could not set parameter in graph table view");
          }
        }
      }
      
      return true;
    }

    public ArrayList ParameterNameList { get { return m_parameterName.EntryList; } }
    public Hashtable ParameterHashTable { get { return m_parameterHashTable; } }

    public VFObjectList ParameterBunchList { get { return m_parameterBunchList; } }
    public Hashtable ParameterBunchHashTable { get { return m_parameterBunchHashTable; } }


    /// <summary>
    /// Refused when the table was built without graph support. The back reference is set before
    /// storing, so every graph in GraphList added here points to this table.
    /// </summary>
    public bool AddGraph(VFGraphData graphData)
    {
      if (!UseGraph)
      {
        Log(VFLogSeverityTypeE.Warning, "This table data does not support graph data");
        return false;
      }
      if (graphData == null)
      {
        Log(VFLogSeverityTypeE.Warning, "Graph data reference is null");
        return false;
      }
      graphData.TableData = this;
      GraphList.Add(graphData);
      GraphHashTable.Remove(graphData.Name);
      GraphHashTable.Add(graphData.Name, graphData);
      return true;
    }
    public bool AddColumnsBunch(VFColumnsBunchData columnsBunchData)
    {
      if (columnsBunchData == null)
      {
        Log(VFLogSeverityTypeE.Warning, "Columns bunch data reference is null");
        return false;
      }
      // A null reference is refused above; a repeated name adds a second list item and replaces
      // the hash table entry.
      ColumnsBunchList.Add(columnsBunchData);
      ColumnsBunchHashTable.Remove(columnsBunchData.Name);
      ColumnsBunchHashTable.Add(columnsBunchData.Name, columnsBunchData);
      return true;
    }
    public bool AddParameterBunch(VFParameterBunchData parameterBunchData)
    {
      if (parameterBunchData == null)
      {
        Log(VFLogSeverityTypeE.Warning, "Parameter bunch data reference is null");
        return false;
      }
      // Same duplicate handling as the other add methods: the list keeps both items and the name
      // index holds the newest.
      ParameterBunchList.Add(parameterBunchData);
      ParameterBunchHashTable.Remove(parameterBunchData.Name);
      ParameterBunchHashTable.Add(parameterBunchData.Name, parameterBunchData);
      return true;
    }
    #endregion

    #region Add columns
    public long AddColumn(VFColumnData column)
    {
      // This only logs; the column is still added. The method returns the column's own ColumnID,
      // which the ID-based entry overloads accept.
      if (View != null) Log(VFLogSeverityTypeE.Critical, "Add column is not allowed after a view has been attached");

      ColumnList.Add(column);
      ColumnHashTable.Remove(column.Name);
      ColumnHashTable.Add(column.Name, column);
      return column.ColumnID;
    }

    #region Add entry
    /// <summary>
    /// Add string entry row in the column designated by name
    /// </summary>
    /// <param name="columnName">column name</param>
    /// <param name="entry">string value</param>
    /// <returns></returns>
    public bool AddEntry(string columnName, string entry)
    {
      // Hashtable's indexer returns null for an unknown name, which the as-cast and null check
      // turn into a logged warning and a false result.
      VFColumnData myColumn = this.ColumnHashTable[columnName] as VFColumnData;
      if (myColumn != null)
      {
        if (!this.AddEntry(myColumn, entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with name \"{0}\" does not exist", columnName);
        return false;
      }
      return true;
    }

    public bool AddEntry(string columnName, string entry, int Red, int Green, int Blue)
    {
      // The packed colour is appended before the column is looked up, so it stays in ColourList
      // even when the column is missing or has the wrong type.
      ColourList.Add(RGB(Red, Green, Blue));
      VFColumnData myColumn = this.ColumnHashTable[columnName] as VFColumnData;
      if (myColumn != null)
      {
        if (!this.AddEntry(myColumn, entry, Red, Green, Blue)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with name \"{0}\" does not exist", columnName);
        return false;
      }
      return true;
    }

    private int RGB(int red, int green, int blue)
    {
      // Packs red into the low byte, green into the next byte and blue into the third: red 255,
      // green 128, blue 0 gives 32768 + 255 = 33023. Components are not masked, so red 256 adds
      // the same 256 as green 1.
      return ((blue << 16) + ((green << 8)) + red);

    }
    /// <summary>
    /// Add string entry row in the column designated by ID
    /// </summary>
    /// <param name="columnID">column ID</param>
    /// <param name="entry">string value</param>
    /// <returns></returns>
    public bool AddEntry(long columnID, string entry)
    {
      // Resolved through VFObject.GetObject rather than this table's name index, so the column
      // found need not be in ColumnList.
      VFColumnData myColumn = VFObject.GetObject(columnID) as VFColumnData;
      if (myColumn != null)
      {
        if (!this.AddEntry(myColumn, entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with ID {0} does not exist", columnID);
        return false;
      }
      return true;
    }

    private bool AddEntry(VFColumnData column, string entry)
    {
      // Link columns are treated exactly like string columns on every string path.
      if (column.EntryType != ColumnEntryType.String && column.EntryType != ColumnEntryType.Link)
      {
        Log(VFLogSeverityTypeE.Warning, "Column {0} is not a string or link column", column.Name);
        return false;
      }
      // The entry is stored locally before the view is told; if the view refuses it, this is
      // logged once and the method still returns true.
      column.EntryList.Add(entry);
      if (View != null)
      {
        if (!View.AddEntry(column.ColumnID, entry))
        {
          if (m_firstWarning)
          {
            m_firstWarning = false;
            Log(VFLogSeverityTypeE.Info, "Could not add string entry to graph table view");
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Same checks as the plain string overload, but the colour components go only to the view; the
    /// column's EntryList gets the bare string.
    /// </summary>
    private bool AddEntry(VFColumnData column, string entry, int Red, int Green, int Blue)
    {
      if (column.EntryType != ColumnEntryType.String && column.EntryType != ColumnEntryType.Link)
      {
        Log(VFLogSeverityTypeE.Warning, "Column {0} is not a string or link column", column.Name);
        return false;
      }
      column.EntryList.Add(entry);
      if (View != null)
      {
        if (!View.AddEntry(column.ColumnID, entry,Red,Green,Blue))
        {
          if (m_firstWarning)
          {
            m_firstWarning = false;
            Log(VFLogSeverityTypeE.Info, "Could not add string entry to graph table view");
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Add numeric entry row in the column designated by name
    /// </summary>
    /// <param name="columnName">column name</param>
    /// <param name="entry">numeric value</param>
    /// <returns></returns>
    public bool AddEntry(string columnName, VFValue entry)
    {
      VFColumnData myColumn = this.ColumnHashTable[columnName] as VFColumnData;
      if (myColumn != null)
      {
        if (!this.AddEntry(myColumn, entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with name \"{0}\" does not exist", columnName);
        return false;
      }
      return true;
    }
    /// <summary>
    /// Add numeric entry row in the column designated by ID
    /// </summary>
    /// <param name="columnID">column ID</param>
    /// <param name="entry">numeric value</param>
    /// <returns></returns>
    public bool AddEntry(long columnID, VFValue entry)
    {
      VFColumnData myColumn = VFObject.GetObject(columnID) as VFColumnData;
      if (myColumn != null)
      {
        if (!this.AddEntry(myColumn, entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with ID {0} does not exist", columnID);
        return false;
      }
      return true;
    }

    private bool AddEntry(VFColumnData column, VFValue entry)
    {
      if (column.EntryType != ColumnEntryType.Number)
      {
        Log(VFLogSeverityTypeE.Warning, "Column {0} is not a number column", column.Name);
        return false;
      }
      // An entry with unit NoUnit or Unknown is accepted into any number column and takes the column's unit. A
      // different explicit unit is refused and no conversion is done.
      if ((entry.Unit != column.Unit) && (entry.Unit != UnitType.NoUnit) && (entry.Unit != UnitType.Unknown))
      {
        Log(VFLogSeverityTypeE.Warning, "Column unit differs from new entry unit");
        return false;
      }
      // Only the number is stored and the unit is not kept; on read, GetEntry pairs the number
      // with the column's unit again.
      column.EntryList.Add(entry.Value);
      if (View != null)
      {
        if (!View.AddEntry(column.ColumnID, entry))
        {
          if (m_firstWarning)
          {
            m_firstWarning = false;
            Log(VFLogSeverityTypeE.Info, "Could not add number entry to graph table view");
          }
        }
      }
      return true;
    }
    #endregion

    #region Set entry
    /// <summary>
    /// Set string entry in designated column at designated row
    /// </summary>
    /// <param name="columnName">column name</param>
    /// <param name="rowNumber">row number 0..n-1</param>
    /// <param name="entry">string value</param>
    /// <returns></returns>
    public bool SetEntry(string columnName, int rowNumber, string entry)
    {
      VFColumnData myColumn = this.ColumnHashTable[columnName] as VFColumnData;
      if (myColumn != null)
      {
        if (!this.SetEntry(myColumn, rowNumber, entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with name \"{0}\" does not exist", columnName);
        return false;
      }
      return true;
    }
    /// <summary>
    /// Set string entry in designated column at designated row
    /// </summary>
    /// <param name="columnID">column ID</param>
    /// <param name="rowNumber">row number 0..n-1</param>
    /// <param name="entry">string value</param>
    /// <returns></returns>
    public bool SetEntry(long columnID, int rowNumber, string entry)
    {
      VFColumnData myColumn = VFObject.GetObject(columnID) as VFColumnData;
      if (myColumn != null)
      {
        if (!this.SetEntry(myColumn, rowNumber, entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with ID {0} does not exist", columnID);
        return false;
      }
      return true;
    }
    private bool SetEntry(VFColumnData column, int rowNumber, string entry)
    {
      if (column.EntryType != ColumnEntryType.String && column.EntryType != ColumnEntryType.Link)
      {
        Log(VFLogSeverityTypeE.Warning, "Column {0} is not a string or link column", column.Name);
        return false;
      }
      // Rows are zero-based and must already exist, so SetEntry never grows a column: a column
      // with 3 entries accepts rows 0 to 2.
      if (rowNumber < 0 || rowNumber >= column.EntryList.Count)
      {
        Log(VFLogSeverityTypeE.Warning, "Row {0} does not exist in the string column {1}", rowNumber, column.Name);
        return false;
      }
      column.EntryList[rowNumber] = entry;
      if (View != null)
      {
        if (!View.SetEntry(column.ColumnID, rowNumber, entry))
        {
          if (m_firstWarning)
          {
            m_firstWarning = false;
            Log(VFLogSeverityTypeE.Info, "Could not overwrite string entry in graph table view");
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Set numeric entry in designated column at designated row
    /// </summary>
    /// <param name="columnName">column name</param>
    /// <param name="rowNumber">row number 0..n-1</param>
    /// <param name="entry">numeric value</param>
    /// <returns></returns>
    public bool SetEntry(string columnName, int rowNumber, VFValue entry)
    {
      VFColumnData myColumn = this.ColumnHashTable[columnName] as VFColumnData;
      if (myColumn != null)
      {
        if (!this.SetEntry(myColumn, rowNumber, entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with name \"{0}\" does not exist", columnName);
        return false;
      }
      return true;
    }
    /// <summary>
    /// Set numeric entry in designated column at designated row
    /// </summary>
    /// <param name="columnID">column ID</param>
    /// <param name="rowNumber">row number 0..n-1</param>
    /// <param name="entry">numeric value</param>
    /// <returns></returns>
    public bool SetEntry(long columnID, int rowNumber, VFValue entry)
    {
      VFColumnData myColumn = VFObject.GetObject(columnID) as VFColumnData;
      if (myColumn != null)
      {
        if (!this.SetEntry(myColumn, rowNumber, entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with ID {0} does not exist", columnID);
        return false;
      }
      return true;
    }

    private bool SetEntry(VFColumnData column, int rowNumber, VFValue entry)
    {
      if (column.EntryType != ColumnEntryType.Number)
      {
        Log(VFLogSeverityTypeE.Warning, "Column {0} is not a number column", column.Name);
        return false;
      }
      if (rowNumber < 0 || rowNumber >= column.EntryList.Count)
      {
        Log(VFLogSeverityTypeE.Warning, "Row {0} does not exist in the number column {1}", rowNumber, column.Name);
        return false;
      }
      // No unit comparison is made on this path; only entry.Value is stored, replacing the old
      // number.
      column.EntryList[rowNumber] = entry.Value;
      if (View != null)
      {
        if (!View.SetEntry(column.ColumnID, rowNumber, entry))
        {
          if (m_firstWarning)
          {
            m_firstWarning = false;
            Log(VFLogSeverityTypeE.Info, "Could not overwrite number entry in graph table view");
          }
        }
      }
      return true;
    }
    #endregion

    #region Get entry
    /// <summary>
    /// Get string entry of designated column at designated row
    /// </summary>
    /// <param name="columnName">column name</param>
    /// <param name="rowNumber">row number 0..n-1</param>
    /// <param name="entry">out string value</param>
    /// <returns></returns>
    public bool GetEntry(string columnName, int rowNumber, out string entry)
    {
      // The out value is set to an empty string first, so callers get a defined value on every
      // failure path.
      entry = "";
      VFColumnData myColumn = this.ColumnHashTable[columnName] as VFColumnData;
      if (myColumn != null)
      {
        if (!this.GetEntry(myColumn, rowNumber, out entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with name \"{0}\" does not exist", columnName);
        return false;
      }
      return true;
    }
    /// <summary>
    /// Get string entry of designated column at designated row
    /// </summary>
    /// <param name="columnID">column ID</param>
    /// <param name="rowNumber">row number 0..n-1</param>
    /// <param name="entry">out string value</param>
    /// <returns></returns>
    public bool GetEntry(long columnID, int rowNumber, out string entry)
    {
      entry = "";
      VFColumnData myColumn = VFObject.GetObject(columnID) as VFColumnData;
      if (myColumn != null)
      {
        if (!this.GetEntry(myColumn, rowNumber, out entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with ID {0} does not exist", columnID);
        return false;
      }
      return true;
    }
    private bool GetEntry(VFColumnData column, int rowNumber, out string entry)
    {
      entry = "";
      if (column.EntryType != ColumnEntryType.String && column.EntryType != ColumnEntryType.Link)
      {
        Log(VFLogSeverityTypeE.Warning, "Column {0} is not a string or link column", column.Name);
        return false;
      }
      if (rowNumber < 0 || rowNumber >= column.EntryList.Count)
      {
        Log(VFLogSeverityTypeE.Warning, "Row {0} does not exist in the string column {1}", rowNumber, column.Name);
        return false;
      }
      // The cast expects the stored object to be a string, as the string add and set paths store
      // it.
      entry = (string)column.EntryList[rowNumber];
      return true;
    }

    /// <summary>
    /// Get numeric entry of designated column at designated row
    /// </summary>
    /// <param name="columnName">column name</param>
    /// <param name="rowNumber">row number 0..n-1</param>
    /// <param name="entry">out numeric value</param>
    /// <returns></returns>
    public bool GetEntry(string columnName, int rowNumber, out VFValue entry)
    {
      // entry stays null on every failure, so callers must check the return value before using it.
      entry = null;
      VFColumnData myColumn = this.ColumnHashTable[columnName] as VFColumnData;
      if (myColumn != null)
      {
        if (!this.GetEntry(myColumn, rowNumber, out entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with name \"{0}\" does not exist", columnName);
        return false;
      }
      return true;
    }
    /// <summary>
    /// Get numeric entry of designated column at designated row
    /// </summary>
    /// <param name="columnID">column ID</param>
    /// <param name="rowNumber">row number 0..n-1</param>
    /// <param name="entry">out numeric value</param>
    /// <returns></returns>
    public bool GetEntry(long columnID, int rowNumber, out VFValue entry)
    {
      entry = null;
      VFColumnData myColumn = VFObject.GetObject(columnID) as VFColumnData;
      if (myColumn != null)
      {
        if (!this.GetEntry(myColumn, rowNumber, out entry)) return false;
      }
      else
      {
        Log(VFLogSeverityTypeE.Warning, "Column with ID {0} does not exist", columnID);
        return false;
      }
      return true;
    }
    private bool GetEntry(VFColumnData column, int rowNumber, out VFValue entry)
    {
      entry = null;
      if (column.EntryType != ColumnEntryType.Number)
      {
        Log(VFLogSeverityTypeE.Warning, "Column {0} is not a number column", column.Name);
        return false;
      }
      if (rowNumber < 0 || rowNumber >= column.EntryList.Count)
      {
        Log(VFLogSeverityTypeE.Warning, "Row {0} does not exist in the number column {1}", rowNumber, column.Name);
        return false;
      }
      // Unboxing requires each stored entry to be a double. The unit comes from the column, not
      // from the entry that was added, so an entry added with NoUnit reads back with the column's
      // unit.
      entry = new VFValue((double)column.EntryList[rowNumber], column.Unit);
      return true;
    }
    #endregion

    #endregion

    #region Attach/detach viewer
    public bool AttachViewer(IVFGraphTableViewer viewer, bool exportColumnData, out IVFGraphTableView view)
    {
      // The viewer is stored before anything can fail, so after a failure Viewer stays set and
      // AddParameter keeps logging. Passing null clears both the viewer and the view and returns
      // true.
      m_viewer = viewer;
      view = null;
      if (m_viewer != null)
      {
        m_view = Viewer.CreateView();
        if (View == null)
        {
          Log(VFLogSeverityTypeE.Warning, "Could not create empty graph table view");
          return false;
        }
        // If Init fails, m_view still holds the uninitialised view, so later adds and sets are
        // forwarded to it, while the out parameter stays null.
        if (!View.Init(this, exportColumnData))
        {
          Log(VFLogSeverityTypeE.Warning, "Could not initialize graph table view");
          return false;
        }
        view = View;
      }
      else
      {
        m_view = null;
      }
      return true;
    }

    /// <summary>
    /// Builds and initialises a separate view, always with column data exported, without storing it
    /// or the viewer, so no later changes reach it. A null viewer gives true with a null view.
    /// </summary>
    public bool CreateView (IVFGraphTableViewer viewer, out IVFGraphTableView view)
    {
      view = null;
      if (viewer != null)
      {
        view = viewer.CreateView();
        if (view == null)
        {
          Log(VFLogSeverityTypeE.Warning, "Could not create empty graph table view");
          return false;
        }
        if (!view.Init(this, true))
        {
          Log(VFLogSeverityTypeE.Warning, "Could not initialize graph table view");
          return false;
        }
      }
      else
      {
        view = null;
      }
      return true;
    }

    public bool DetachViewer()
    {
      // Both references are dropped without notifying the view; afterwards adds and sets touch
      // only local data and the after-attach warnings stop.
      m_viewer = null;
      m_view = null;
      return true;
    }
    /// <summary>
    /// The public setter bypasses AttachViewer, so a view set here receives forwards even though
    /// this class never called Init on it.
    /// </summary>
    public IVFGraphTableView View
    {
      get { return m_view; }
      set { m_view = value; }
    }
    public IVFGraphTableViewer Viewer
    {
      get { return m_viewer; }
      set { m_viewer = value; }
    }
    #endregion


    #region FromBinaryXXX

    public override bool FromDataTable(DataTable dataTable, ref int index)
    {
      // The lists are emptied first so the base load fills them instead of appending to old items.
      // The parameter name and value lists are not cleared here.
      this.ColumnList.Clear();
      this.ColumnsBunchList.Clear();
      this.ParameterBunchList.Clear();
      this.GraphList.Clear();
      this.ColourList.Clear();
      
      if (!base.FromDataTable(dataTable, ref index)) return false;

      // The name indexes are not registered with the base, so they are rebuilt from the freshly
      // loaded lists.
      UpdateHashTables();
      return true;
    }


    public override bool FromBinaryReader(BinaryReader binaryReader, out long loadedID)
    {
      this.ColumnList.Clear();
      this.ColumnsBunchList.Clear();
      this.ParameterBunchList.Clear();
      this.GraphList.Clear();
      this.ColourList.Clear();

      // Same clear, load and rebuild order as FromDataTable. If the base load fails, the hash
      // tables are not rebuilt and still hold the entries from before the call.
      if (!base.FromBinaryReader(binaryReader, out loadedID)) return false;

      UpdateHashTables();
      return true;
    }

    private void UpdateHashTables()
    {
      // Each index is cleared and refilled in list order, with Remove before Add, so the last item
      // of a duplicated name wins.
      this.ColourHashTable.Clear();
      foreach (VFColumnData column in ColourList)
      {
        this.ColourHashTable.Remove(column.Name);
        this.ColourHashTable.Add(column.Name, column);
      }
      this.ColumnHashTable.Clear();
      foreach (VFColumnData column in ColumnList)
      {
        this.ColumnHashTable.Remove(column.Name);
        this.ColumnHashTable.Add(column.Name, column);
      }
      this.ColumnsBunchHashTable.Clear();
      foreach (VFColumnsBunchData columnsBunch in ColumnsBunchList)
      {
        this.ColumnsBunchHashTable.Remove(columnsBunch.Name);
        this.ColumnsBunchHashTable.Add(columnsBunch.Name, columnsBunch);
      }

      this.ParameterBunchHashTable.Clear();
      foreach (VFParameterBunchData parameterBunch in ParameterBunchList)
      {
        this.ParameterBunchHashTable.Remove(parameterBunch.Name);
        this.ParameterBunchHashTable.Add(parameterBunch.Name, parameterBunch);
      }

      this.GraphHashTable.Clear();
      foreach (VFGraphData graph in GraphList)
      {
        this.GraphHashTable.Remove(graph.Name);
        this.GraphHashTable.Add(graph.Name, graph);
      }


      ParameterHashTable.Clear();
      // Pairs only as many entries as the shorter list holds: 3 names and 2 values give 2
      // parameters, so unequal lists cannot throw here.
      int numberOfElements = Math.Min(this.ParameterNameList.Count, m_parameterValue.EntryList.Count);
      for (int index = 0; index < numberOfElements; index++)
      {
        string key = (string)ParameterNameList[index];
        string value = (string)m_parameterValue.EntryList[index];
        this.ParameterHashTable.Remove(key);
        this.ParameterHashTable.Add(key, value);
      }
    }
    #endregion
    #region CreateXXX

    /// <summary>
    /// The factories given to the lists in the constructor each build only an empty object of their
    /// type under the given name.
    /// </summary>
    private VFObject CreateColumn(string name)
    {
      return new VFColumnData(name);
    }
    private VFObject CreateColumnsBunch(string name)
    {
      return new VFColumnsBunchData(name);
    }
    private VFObject CreateParameterBunch(string name)
    {
      return new VFParameterBunchData(name);
    }
    private VFObject CreateGraph(string name)
    {
      return new VFGraphData(name);
    }

    #endregion

    #region AddImageFilename to be able to insert pictures in tables
    public ArrayList ImageFilenames { get { return m_imageFilenames; } }
    public ArrayList Images { get { return m_Images; } }
    public int ImageHeight { get { return m_ImageHeight; } }
    /// <summary>
    /// Adds a filename to the private image filename list and add also the image to the private image list
    /// </summary>
    /// <param name="filename"></param>
    public void AddImageFilename(string filename) 
    {
      Bitmap image;
      // A Bitmap opened from a file keeps that file locked until it is disposed, so the image is
      // copied and the temporary is disposed. The copy kept in the list is no longer tied to the
      // file.
      using (Bitmap tempImage = new Bitmap(filename))
      {
        image = new Bitmap(tempImage);
      }
      // Running total of all image heights, for example 100 and 250 pixel images give 350. The
      // file must exist and be a readable image, or the Bitmap constructor throws before the name
      // is added.
      m_ImageHeight += image.Height;
      m_imageFilenames.Add(filename);
      m_Images.Add(image);
    }

    /// <summary>
    /// Get all the images in a Bitmap arrayformat
    /// </summary>
    /// <returns>Bitmap array with all images</returns>
    public Bitmap[] GetImageList()
    {
      // Returns a new array, but its Bitmap objects are the same instances held in m_Images, so
      // disposing one affects this table.
      return (Bitmap[])(m_Images.ToArray(typeof(Bitmap)));
    }

    /// <summary>
    /// Get all the filesnames (in correct order) to the images in a string array
    /// </summary>
    /// <returns>String array with all filenames</returns>
    public string[] GetImageFilenameList()
    {
      return (string[])(m_imageFilenames.ToArray(typeof(string)));
    }
    /// <summary>
    /// Get a sringle filename to an image
    /// </summary>
    /// <param name="position">position in the filename list to get the filename from</param>
    /// <returns>The filename in the position</returns>
    public string GetImageFilenameAt(int position)
    {
      string imageFilenames;
      // Only an empty list is special-cased and gives an empty string; on a non-empty list an
      // out-of-range position throws ArgumentOutOfRangeException from ArrayList.
      if (m_imageFilenames.Count > 0)
        imageFilenames = (string)m_imageFilenames[position];
      else
        imageFilenames = "";
      return imageFilenames;
    }
    /// <summary>
    /// Get a single image out from the private image list
    /// </summary>
    /// <param name="position">position to get the image from</param>
    /// <returns>the image in the position</returns>
    public Bitmap GetImageAt(int position)
    {
      Bitmap Images;
      // Empty list gives null; on a non-empty list an out-of-range position throws from ArrayList,
      // and the returned Bitmap is the stored instance, not a copy.
      if (m_Images.Count > 0)
        Images = (Bitmap)m_Images[position];
      else
        Images = null;
      return Images;
    }

    /// <summary>
    /// Gets the number of filenames in the list of filenames
    /// </summary>
    /// <returns>number of filenames</returns>
    public int NumberOfFilenamesInList()
    {
      // Counts filenames only; m_Images has the same count because both lists are changed
      // together.
      return m_imageFilenames.Count;
    }
    /// <summary>
    /// Removes a single filename from the list of filenames
    /// </summary>
    /// <param name="position">the postition to remove from</param>
    public void RemoveFilenameAt(int position)
    {
      // The name is read before removal because the height is computed from the file. If opening
      // the file throws, the entry is already gone from both lists while ImageHeight keeps the old
      // total.
      string filename = (string)m_imageFilenames[position];
      m_imageFilenames.RemoveAt(position);
      m_Images.RemoveAt(position);
      // The height is found by opening the file again, so the file must still exist at this point.
      // The image at the same position is removed from the Images list as well.
      Bitmap image = new Bitmap(filename);
      m_ImageHeight -= image.Height;
    }

    public override bool SaveBinaryTo(Stream stream)
    {
      // Delegates to the base with no extra data written by this override.
      return base.SaveBinaryTo(stream);
    }


    #endregion
  }

}
