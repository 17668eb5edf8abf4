namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Time base range an instrument supports.
  /// </summary>
  public interface IVFTimeBaseLimits
  {
  }
}
