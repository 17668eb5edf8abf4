namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Output levels of a channel and how its output is terminated.
  /// </summary>
  public struct VFLevels
  {
    public double OutDifferentialAmplitude;
    public double OutOffset;
    public TerminationModeE TerminationMode;
    public double TerminationVoltage;
  }
}
