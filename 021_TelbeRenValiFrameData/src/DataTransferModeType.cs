namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// How a graph/table view takes over the data of its table: at once with every change, when it
  /// pulls the table itself, or periodically.
  /// </summary>
  public enum DataTransferModeType
  {
    Instantaneous = 0,
    Pull = 1,
    UpdatePeriodical = 2,
  }
}
