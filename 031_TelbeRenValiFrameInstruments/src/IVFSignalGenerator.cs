namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Signal generator with sinusoidal jitter modulation.
  /// </summary>
  public interface IVFSignalGenerator : IVFStimulus, IVFInstrument
  {
    void SetSJitter(double amplitudePeakPeak, double frequency);
  }
}
