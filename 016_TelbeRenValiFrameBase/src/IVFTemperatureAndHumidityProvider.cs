/*
 * Exposes an editable user label and an array of VFString user parameters.
 */
namespace TelbeRen.ValiFrame.Base
{
  public interface IVFTemperatureAndHumidityProvider
  {
    string UserLabel { get; set; }
    VFString[] UserParameter { get; }
  }
}
