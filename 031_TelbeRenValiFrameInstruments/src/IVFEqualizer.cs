/*
 * Equalizer contract with setters for the source, DC gain, data rate, three poles plus a pole
 * count, a zero, vertical scaling and whether the display is shown.
 */
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFEqualizer
  {
    void SetEqualCtleSource(ScopeSourceE ctleSource);
    void SetEqualCtleDcGain(double dcGain);
    void SetEqualCtleDataRate(double dataRate);
    void SetEqualCtlePole1(double pole1);
    void SetEqualCtlePole2(double pole2);
    void SetEqualCtlePole3(double pole3);
    void SetEqualCtleNumberOfPoles(int nPoles);
    void SetEqualCtleZero(double zero);
    void SetEqualCtleVerticalMode(VerticalScaleModeE mode);
    void SetEqualCtleVerticalOffset(double offset);
    void SetEqualCtleVerticalRange(double range);
    /// <summary>
    /// Vertical range is the only equalizer value that this contract lets callers read back.
    /// </summary>
    double GetEqualCtleVerticalRange();
    void SetEqualCtleDisplay(bool display);
  }
}
