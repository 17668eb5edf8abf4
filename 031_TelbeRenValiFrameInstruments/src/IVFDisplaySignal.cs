/*
 * Combines five limit contracts with setup and signal definition. Display has four overloads: no
 * argument, a reference time, a reference time with start and end, or a window.
 */
using TelbeRen.ValiFrame.Base;
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFDisplaySignal : IVFDelayLimits, IVFTimeBaseLimits, IVFFrequencyLimits, IVFLevelLimits, IVFPowerLimits
  {
    bool Setup( VFTimeDomainSetup setup );
    void DefineSignal( VFSignal signal );
    bool Display();
    bool Display( VFValue referenceTime );
    bool Display( VFValue referenceTime, double start, double end );
    bool Display(VFTimeDomainWindow window);
  }
}
