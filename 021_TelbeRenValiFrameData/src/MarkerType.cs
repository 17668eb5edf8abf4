namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Marker of a plot. VFMarker writes the value as Int16 into result files and the database, so
  /// the numbers must not change.
  /// </summary>
  public enum MarkerType
  {
    NoMarker = 0,
    Square = 1,
    Circle = 2,
    Triangle = 3,
    TriangleDown = 4,
    Cross = 5,
    Star = 6,
    Asterisk = 7,
    Horizontal = 8,
  }
}
