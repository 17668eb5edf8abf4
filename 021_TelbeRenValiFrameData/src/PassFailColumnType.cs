namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Pass/fail columns that VFTableDataFactory adds to a table. Every value except
  /// NoPassFailColumn adds the column "Result"; the Y1/Y2 value also adds "Result 1" and
  /// "Result 2", and the each-Y value adds "Result &lt;plot name&gt;" for every plot.
  /// </summary>
  public enum PassFailColumnType
  {
    NoPassFailColumn = 0,
    OneForAllY = 1,
    OneForAllYPlusOneForAllY1PlusOneForAllY2 = 2,
    OneForAllYPlusOneForEachY = 3,
  }
}
