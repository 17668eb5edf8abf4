/*
 * Frequency-domain contract: setup and signal definition, after which MeasFrequency returns a bool
 * and delivers the result through an out parameter.
 */
using TelbeRen.ValiFrame.Base;
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFFrequency : IVFFrequencyLimits, IVFPowerLimits
  {
    bool Setup( VFFrequencyDomainSetup setup );
    void DefineSignal( VFSignal signal );
    bool MeasFrequency( out VFMeasurementResult frequency );
  }
}
