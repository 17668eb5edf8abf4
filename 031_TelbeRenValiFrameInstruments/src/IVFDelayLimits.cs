/*
 * Read-only minimum, maximum and resolution for delay, each as a VFValue.
 */
using TelbeRen.ValiFrame.Base;
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFDelayLimits
  {
    VFValue MinDelay { get; }
    VFValue MaxDelay { get; }
    VFValue DelayResolution { get; }
  }
}
