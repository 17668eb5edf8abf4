/*
 * Counter on the common instrument contract; MeasureTimeInterval uses one average by default.
 */
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFFrequencyCounter : IVFInstrument
  {
    double MeasFrequency();
    double MeasFrequencyRatio();
    double MeasureTimeInterval( int averages = 1 );
  }
}
