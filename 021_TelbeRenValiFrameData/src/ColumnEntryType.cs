namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Kind of the entries of a table column. String and Link columns hold strings, Number columns
  /// hold doubles, TextArea columns hold a paragraph that viewers insert as it is.
  /// </summary>
  public enum ColumnEntryType
  {
    String = 0,
    Link = 1,
    Number = 2,
    TextArea = 3,
  }
}
