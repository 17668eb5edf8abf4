/*
 * Read-only frequency and period bounds as VFValue, inherited by the clock, display and frequency
 * contracts.
 */
using TelbeRen.ValiFrame.Base;
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFFrequencyLimits
  {
    VFValue MinFrequency { get; }
    VFValue MaxFrequency { get; }
    VFValue MinPeriod { get; }
    VFValue MaxPeriod { get; }
  }
}
