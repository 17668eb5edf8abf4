using System;
using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Named selection of table columns of the ValiFrame2 data package, e.g. the columns of the
  /// "Essential" view of a table.
  /// </summary>
  public class VFColumnsBunchData : VFObjectList
  {
    //==============
    // Constructors
    //==============
    /// <summary>
    /// Creates an instance of the VFColumnsBunchData class.
    /// </summary>
    /// <param name="name">Name of the columns bunch.</param>
    public VFColumnsBunchData(string name) : base(name)
    {
      // Only VFString items are allowed in this list.
      AllowedObjectTypes.Add(typeof(VFString));
    }

    /// <summary>
    /// Adds a column by its name.
    /// </summary>
    /// <param name="columnName">Name of the table column.</param>
    public void AddColumn(string columnName)
    {
      // The item name uses the current Count, like VFParameterBunchData: "Column 0", "Column 1", ...
      Add(new VFString(string.Format("Column {0}", Count), columnName));
    }
  }
}
