namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Trigger control of an oscilloscope.
  /// </summary>
  public interface IVFTrigger
  {
  }
}
