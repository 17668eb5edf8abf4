using TelbeRen.ValiFrame.Base;
namespace TelbeRen.ValiFrame.Instruments
{
  /// <summary>
  /// Clock source contract; the setters return bool to report success, and the limits come from the
  /// inherited interfaces.
  /// </summary>
  public interface IVFClockSource : IVFFrequencyLimits, IVFPowerLimits
  {
    bool SetFrequency( VFValue frequency );
    VFValue Frequency { get; }
    bool SetPeriod( VFValue period );
    VFValue Period { get; }
    bool SetPower( VFValue power );
    VFValue Power { get; }
    bool Start();
    bool Stop();
  }
}
