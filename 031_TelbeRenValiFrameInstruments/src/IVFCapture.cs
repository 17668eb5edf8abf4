namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Capture takes a length and a holdoff and returns the captured bits as a string.
  /// </summary>
  public interface IVFCapture
  {
    void SetCaptureMode(CaptureModeE mode);
    void SetCaptureTriggerPattern(string pattern);
    string Capture(int length, int holdoff);
  }
}
