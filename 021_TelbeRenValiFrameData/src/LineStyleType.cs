namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Line style of a plot. VFLineStyle writes the value as Int16 into result files and the
  /// database, so the numbers must not change.
  /// </summary>
  public enum LineStyleType
  {
    NoLine = 0,
    Continuous = 1,
    Dashed = 2,
    Dot = 3,
    DashDot = 4,
    DashDotDot = 5,
  }
}
