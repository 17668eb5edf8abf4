namespace TelbeRen.ValiFrame.Data
{
  /// <summary>
  /// Line thickness of a plot. VFLineThickness writes the value as Int16 into result files and the
  /// database, so the numbers must not change.
  /// </summary>
  public enum LineThicknessType
  {
    Thin = 0,
    Normal = 1,
    Thick = 2,
    VeryThick = 3,
    Extra_Thick = 4,
  }
}
