namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Vertical setup of an oscilloscope input channel or function.
  /// </summary>
  public interface IVFScopeInputChannel
  {
    double GetScale();
    void SetScale(double scale);
    double GetOffset();
    void SetOffset(double offset);
    double GetDisplayScale();
    void SetDisplayScale(double scale);
    double GetDisplayOffset();
    void SetDisplayOffset(double offset);
    bool GetDisplay();
    void SetDisplay(bool display);
    bool GetDifferential();
    void SetDifferential(bool differential);
  }
}
