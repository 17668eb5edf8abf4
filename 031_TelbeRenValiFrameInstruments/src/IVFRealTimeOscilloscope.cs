namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Real-time oscilloscope driver.
  /// </summary>
  public interface IVFRealTimeOscilloscope
  {
  }
}
