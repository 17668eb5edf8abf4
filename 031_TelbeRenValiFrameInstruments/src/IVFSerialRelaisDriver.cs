namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Relay board with sequencer state indicator lamps.
  /// </summary>
  public interface IVFSerialRelaisDriver
  {
  }
}
