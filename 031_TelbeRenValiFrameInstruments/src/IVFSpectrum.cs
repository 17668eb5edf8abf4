namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Spectrum analysis.
  /// </summary>
  public interface IVFSpectrum
  {
  }
}
