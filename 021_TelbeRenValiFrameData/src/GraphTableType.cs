namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Kind of graph a graph table describes. VFGraphTable derives it from the plots that were
  /// defined: pairs of x and y columns give XYPairs, y plots over one common x column give
  /// OneXMultipleY, and no plots give a plain table.
  /// </summary>
  public enum GraphTableType
  {
    NoPlots = 0,
    OneXMultipleY = 1,
    XYPairs = 2,
  }
}
