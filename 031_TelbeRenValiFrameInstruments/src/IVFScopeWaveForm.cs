namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Waveform transfer of an oscilloscope.
  /// </summary>
  public interface IVFScopeWaveForm
  {
  }
}
