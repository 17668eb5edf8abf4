namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Oscilloscope driver.
  /// </summary>
  public interface IVFOscilloscope
  {
  }
}
