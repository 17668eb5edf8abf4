/*
 * Histogram contract: setters for axis, mode, limits, display and source, alongside statistics
 * getters. The limits read back as double arrays.
 */
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFHistogram
  {
    HistogramAxisE GetHistogramAxis();
    void SetHistogramAxis(HistogramAxisE axis);
    /// <summary>
    /// Vertical limits are passed high first and then low, while horizontal limits are passed start
    /// and then end. This contract does not fix the order of values in the returned arrays.
    /// </summary>
    void SetHistogramVerticalLimits( double highValue, double lowValue);
    double[] GetHistogramVerticalLimits();
    void SetHistogramHorizontalLimits(double startValue, double endValue);
    double[] GetHistogramHorizontalLimits();
    int GetHistogramPeakHits();
    int GetHistogramHits();
    double GetHistogramWidthPP();
    double GetHistogramMin();
    double GetHistogramMax();
    double GetHistogramMostFrequentlyValue();
    double GetHistogramStandardDeviation();
    double GetHistogramMedian();
    double GetHistogramMean();
    HistogramModeE GetHistogramMode();
    void SetHistogramMode( HistogramModeE mode );
    void SetHistogramDisplay(bool isDisplayed);
    void SetHistogramSource(HistogramSourceE source, int number);
  }
}
