namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Marks the table data classes of the ValiFrame2 data package.
  /// </summary>
  public interface IVFTableData
  {
  }
}
