namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Pattern search in an acquired waveform.
  /// </summary>
  public interface IVFPatternSearch
  {
  }
}
