/*
 * Sets a target address as a string, then activates modes or deactivates them all.
 */
namespace TelbeRen.ValiFrame.Instruments
{
  public interface IVFHeacCecController
  {
    void SetDutAddress(string address);
    void ActivateMode(HeacCecModeE mode);
    void DeactivateAllModes();
  }
}
