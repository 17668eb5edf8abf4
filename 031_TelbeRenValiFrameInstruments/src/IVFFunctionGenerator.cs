/*
 * Function generator on the stimulus and instrument contracts. It selects the waveform, sets
 * triangle symmetry, takes user data as floats, and sets up and enables a frequency sweep.
 */
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFFunctionGenerator : IVFStimulus, IVFInstrument
  {
    void SetFunction(SignalFunctionE function);
    void SetTriangleSymmetry(double sym);
    SignalFunctionE GetFunction();
    void SetUserFunctionData(float[] data);
    /// <summary>
    /// The two overloads differ only in their last argument: an int multiplier or an explicit
    /// second frequency.
    /// </summary>
    void SetSJitterByWaveform(double amplitude1, double frequency1, double amplitude2, int freqMultiplier);
    void SetSJitterByWaveform(double amplitude1, double frequency1, double amplitude2, double frequency2);
    void SetupFrequencySweep(double startFrequ, double stopFrequ, double sweeptime, bool logarithmic);
    void EnableFrequencySweep(bool enable);
  }
}
