namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Horizontal (time base) control of an oscilloscope.
  /// </summary>
  public interface IVFTimeBase
  {
  }
}
