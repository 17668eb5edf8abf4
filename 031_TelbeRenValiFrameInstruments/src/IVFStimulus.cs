namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Output levels and frequency of a signal source (a generator or one of its channels).
  /// </summary>
  public interface IVFStimulus
  {
    double GetAmplitude();
    void SetAmplitude(double amplitude);
    double GetMaxAmplitude();
    double GetMinAmplitude();
    double GetFrequency();
    void SetFrequency(double frequency);
    double GetMaxFrequency();
    double GetMinFrequency();
    double GetOffset();
    void SetOffset(double offset);
    double GetMaxOffset();
    double GetMinOffset();
    double GetTermination();
    void SetTermination(double termination);
    double GetMaxTermination();
    double GetMinTermination();
    void SetLevels(double amplitude, double offset);
    void SetLevels(double amplitude, double offset, double termination);
    void SetOutput(bool enable);
  }
}
