namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Output channel of a stimulus instrument.
  /// </summary>
  public interface IVFStimulusChannel
  {
  }
}
